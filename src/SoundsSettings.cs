/// <summary>
/// Keeps one shared volume value, created on first access to Instance. Initialize loads it from the
/// XML file in the persistent data folder or falls back to the 0.1 default, and DeInitialize saves
/// it to the same path. Until Initialize runs, Volume reads 0.
/// </summary>
public class SoundsSettings
{
    private static string filename = "sound.conf";

    private static float defaultVolume = 0.1f;
    private float volume;
    public float Volume
    {
        get
        {
            return volume;
        }

        set
        {
            volume = value;
        }
    }

    private static SoundsSettings instance;

    public static SoundsSettings Instance
    {
        get
        {
            if (instance == null)
                instance = new SoundsSettings();
            return instance;
        }
        // Setting null makes the next read create a fresh instance whose volume is 0.
        set
        {
            instance = value;
        }
    }

    public void Initialize()
    {
        string path = UnityEngine.Application.persistentDataPath + "/" + filename;
        if (System.IO.File.Exists(path))
        {
            bool success;
            string message;
            volume = LanreTec.Archiver.LoadXml<float>(path, out success, out message);
            // Any value returned by a failed load is discarded.
            if(!success)
            {
                volume = defaultVolume;
            }
        }
        else
        {
            volume = defaultVolume;
        }
    }

    public void DeInitialize()
    {
        LanreTec.Archiver.SaveXml(volume, UnityEngine.Application.persistentDataPath + "/" + filename);
    }
}
