/*
 * Loads scenes in two steps. LoadLevel records the target by index or name and deactivates every
 * scene object except this one and those named in exceptions. The next OnGUI pass then draws the
 * loading screen and starts the load. m_loadingType selects which stored target is used.
 */
using UnityEngine;
using System.Linq;

public class LevelLoader : MonoBehaviour
{
    public Texture2D loadingScreen;
    public string[] exceptions;

    private bool m_haveToLoadLevel;
    private string m_strLevelToLoad;
    private int m_iLevelToLoad;
 
    private enum LoadingType {
        Integer,
        Str,
    };
    private LoadingType m_loadingType;

    public void LoadLevel(int level)
    {
        m_iLevelToLoad = level;
        m_loadingType = LoadingType.Integer;

        // Deactivated objects stop running their scripts and GUI in the frames before the load
        // starts.
        EnableOtherGameObject(gameObject, false);

        m_haveToLoadLevel = true;
    }

    public void LoadLevel(string level)
    {
        m_strLevelToLoad = level;
        m_loadingType = LoadingType.Str;

        EnableOtherGameObject(gameObject, false);

        m_haveToLoadLevel = true;
    }

    void OnGUI()
    {
        if(m_haveToLoadLevel)
        {
            GUI.DrawTexture(new Rect(0.0f, 0.0f, Screen.width, Screen.height), loadingScreen);

            if(m_loadingType == LoadingType.Integer)
            {
                Debug.Log("Load level : " + m_iLevelToLoad);
                Application.LoadLevel(m_iLevelToLoad);
            }
            else
            {
                Debug.Log("Load level : " + m_strLevelToLoad);
                Application.LoadLevel(m_strLevelToLoad);
            }
        }
    }

    void EnableOtherGameObject(GameObject exception, bool enable)
    {
        Object[] objs = FindSceneObjectsOfType(typeof(GameObject));

        foreach (GameObject gameObject in objs)
        {
            // Null entries are skipped; exceptions are matched by exact object name.
            if (gameObject != null && gameObject != exception && !exceptions.Contains(gameObject.name))
            {
                gameObject.active = enable;
            }
        }
    }
}
