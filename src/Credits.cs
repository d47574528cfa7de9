/*
 * Draws the credits screen on every GUI pass: a full-screen background, a back button to the
 * LevelChoice scene, and name images placed inside a parent rectangle.
 */
using UnityEngine;

public class Credits : MonoBehaviour
{
	public GUISkin skin;
	public LevelLoader levelLoader;
	public Texture2D background;
	public GUIElem backButton;
	public GUIElem creditsRect;
	public GUIElem[] names;

	void Awake()
	{
		// The parents are assigned once in Awake, before any OnGUI pass lays the names out.
		for(int i = 0 ; i < names.Length ; ++i)
		{
			names[i].Parent = creditsRect;
		}
    }

	void OnGUI()
	{
		GUI.skin = skin;
		GUI.DrawTexture(new Rect(0.0f, 0.0f, Screen.width, Screen.height), background);
		
		if(GUI.Button(backButton.GetGUIRect(), string.Empty, GUI.skin.GetStyle("BackButton")))
		{
			levelLoader.LoadLevel("LevelChoice");
		}
		
		DisplayNames();
	}

	void DisplayNames()
	{
		// Refreshes the parent rectangle that the names are laid out in.
		creditsRect.GetGUIRect();

		for(int i = 0 ; i < names.Length ; ++i)
		{
			GUI.DrawTexture(names[i].GetGUIRect(), names[i].texture);
		}
	}
}
