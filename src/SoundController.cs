/*
 * Keeps one persistent music player across scene loads. The first instance survives each load and
 * switches its clip to the one listed for the newly loaded scene, while any further copy destroys
 * its own object. Every frame the volume follows SoundsSettings.Instance.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(AudioSource))]
public class SoundController : MonoBehaviour
{
    [Serializable]
    public class SoundData
    {
        public string sceneName;
        public AudioClip audio;
    }

    public SoundData[] musics;

	// Use this for initialization
	void Start ()
    {
        UnityEngine.Object[] objs = UnityEngine.Object.FindSceneObjectsOfType(typeof(SoundController));
        Debug.Log("Nb objects : " + objs.Length);
        // The count includes this object, so more than one means another controller already exists
        // and this copy removes itself.
        if (objs.Length > 1)
        {
            Destroy(this.gameObject);
        }
        else
        {
            Initialize();
        }
	}

    private void Initialize()
    {
        SoundsSettings.Instance.Initialize();
        DontDestroyOnLoad(this);
        SetNewMusic();
        audio.Play();
    }
    void SetNewMusic()
    {
        for (int i = 0; i < musics.Length; ++i)
        {
            if (musics[i].sceneName == Application.loadedLevelName)
            {
                // Playback restarts only when the scene's clip differs from the current one, so
                // scenes that share a clip play on without a break. A scene with no entry leaves
                // the current music as it is.
                bool clipChanged = audio.clip != musics[i].audio;
                audio.clip = musics[i].audio;
                if(clipChanged)
                    audio.Play();
            }
        }
    }
    void OnApplicationQuit()
    {
        SoundsSettings.Instance.DeInitialize();
    }

    void OnLevelWasLoaded(int level)
    {
        SetNewMusic();
    }

    void Update()
    {
        audio.volume = SoundsSettings.Instance.Volume;
    }
}
