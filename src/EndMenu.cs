/*
 * Shows the level-complete menu. It stays disabled until the player raises OnHouseReached. It then
 * deactivates the listed game objects and draws a tinted full-screen overlay with exit, repeat and
 * next buttons. The overlay texture is built in Awake from backgroundColor, and the buttons are
 * parented to guiMenu in Start.
 */
using UnityEngine;
using LanreTec;

public class EndMenu : MonoBehaviour
{
	public GUISkin skin;
	public int depth = 0;
	public Color backgroundColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	public string nextLevelName;
	public CharacterController2D player;
	public LanreTec.Unity.GameObjectDatas[] gameObjectToDisable;
	public LevelLoader levelLoader;

	private Texture2D backgroundPixelColor;

	public Texture2D backgroundMenu;
	public GUIElem guiMenu;

	public GUIElem exitButton;
	public GUIElem nextButton;
	public GUIElem repeatButton;

	public string exitButtonStyleName = "ExitButton";
	public string nextButtonStyleName = "NextButton";
	public string repeatButtonStyleName = "RepeatButton";
	// Use this for initialization
	void Awake()
	{
		backgroundPixelColor = LanreTec.Unity.CreateColoredTexture(backgroundColor);
	}
	
	void Start()
	{
		exitButton.Parent = guiMenu;
		repeatButton.Parent = guiMenu;
		nextButton.Parent = guiMenu;

		player.OnHouseReached += OnLevelCompleted;

		// Disabling the component stops OnGUI, so nothing is drawn until OnLevelCompleted enables
		// it again.
		enabled = false;
	}

	void OnLevelCompleted(CharacterController2D sender)
	{
		enabled = true;
		LanreTec.Unity.EnableGameObjectsDatas(gameObjectToDisable, false);
	}

	void OnGUI()
	{
		GUI.depth = depth;
		GUI.skin = skin;

		Rect rMenu = guiMenu.GetGUIRect();
		Rect rExitButton = exitButton.GetGUIRect();
		Rect rNextButton = nextButton.GetGUIRect();
		Rect rRepeatButton = repeatButton.GetGUIRect();

		Rect rBackground = new Rect(0.0f, 0.0f, Screen.width, Screen.height);

		GUI.DrawTexture(rBackground, backgroundPixelColor);
		GUI.DrawTexture(rMenu, backgroundMenu);

		GUIStyle exitBt 	= GUI.skin.GetStyle(exitButtonStyleName);
		GUIStyle nextBt 	= GUI.skin.GetStyle(nextButtonStyleName);
		GUIStyle repeatBt 	= GUI.skin.GetStyle(repeatButtonStyleName);

		if(GUI.Button(rExitButton, string.Empty, exitBt))
		{
			// Exit loads build index 1, repeat reloads the current scene's index, and next loads
			// nextLevelName.
			levelLoader.LoadLevel(1);
		}

		if(GUI.Button(rRepeatButton, string.Empty, repeatBt))
		{
			levelLoader.LoadLevel(Application.loadedLevel);
		}

		if(GUI.Button(rNextButton, string.Empty, nextBt))
		{
			levelLoader.LoadLevel(nextLevelName);
		}

	}
}
