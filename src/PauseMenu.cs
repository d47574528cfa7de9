/*
 * Pause overlay shown while its object is active: enabling it sets Time.timeScale to 0 and
 * disabling it sets it back to 1. It draws a tinted backdrop and a panel with continue, reset and
 * exit buttons. Continue only raises OnPauseMenuClosed, so a listener such as GameMenu must
 * deactivate the menu.
 */
using UnityEngine;
using LanreTec;

public class PauseMenu : MonoBehaviour
{
	public delegate void PauseMenuHandler(PauseMenu p);
	
	public event PauseMenuHandler OnPauseMenuClosed;

	public GUISkin skin;
	public int depth = -10;
	public Color backgroundColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	public LevelLoader levelLoader;

	private Texture2D backgroundPixelColor;

	public GUIElem menuBackground;

	public GUIElem continueButton;
	public GUIElem resetButton;
	public GUIElem exitButton;
	

	// Use this for initialization
	void Start()
	{
		backgroundPixelColor = LanreTec.Unity.CreateColoredTexture(backgroundColor);
		
		continueButton.Parent = menuBackground;
		resetButton.Parent = menuBackground;
		exitButton.Parent = menuBackground;
	}
	
	void OnEnable()
	{
		Time.timeScale = 0.0f;
	}
	
	void OnDisable()
	{
		Time.timeScale = 1.0f;
	}
	
	void OnGUI()
	{
		GUI.depth = depth;
		GUI.DrawTexture(new Rect(0.0f, 0.0f, Screen.width, Screen.height), backgroundPixelColor);
		GUI.DrawTexture(menuBackground.GetGUIRect(), menuBackground.texture);
		
		// Button styles are read from skin directly, because this OnGUI never assigns GUI.skin.
		if(GUI.Button(continueButton.GetGUIRect(), string.Empty, skin.GetStyle("ContinueButton")))
		{
			OnContinueButtonClicked();	
		}
		
		if(GUI.Button(resetButton.GetGUIRect(), string.Empty, skin.GetStyle("ResetButton")))
		{
			OnResetButtonClicked();
		}
		
		if(GUI.Button(exitButton.GetGUIRect(), string.Empty, skin.GetStyle("BackToMenuButton")))
		{
			OnExitButtonClicked();	
		}
	}
	
	void OnContinueButtonClicked()
	{
		RaiseOnPauseMenuClosed();
	}
	
	void OnResetButtonClicked()
	{
		levelLoader.LoadLevel(Application.loadedLevel);
	}
	
	void OnExitButtonClicked()
	{
		levelLoader.LoadLevel("LevelChoice");
	}

	void RaiseOnPauseMenuClosed()
	{
		if(OnPauseMenuClosed != null)
			OnPauseMenuClosed(this);
	}
}
