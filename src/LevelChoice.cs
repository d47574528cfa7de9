/*
 * Draws the level-select screen. Levels are shown one per button while score data exists, and
 * locked levels are tinted and cannot be clicked. Each unlocked level gets an apple row showing
 * nAppleGot out of maxApple, and a command bar holds back and credits buttons. Score data is read
 * once in Start.
 */
using UnityEngine;

public class LevelChoice : MonoBehaviour
{
	public GUISkin skin;
	public Texture2D background;
	public GUIElem commandBar;
	public GUIElem backButton;
	public GUIElem creditsButton;
	public Vector2 offset;
	public int nbLevelPerLine;
	public Vector2 space;
	public Vector2 margin;
	public GUIElem[] levelButtons;
	public string levelToLoadFormat;
 	public ScoreManager scoreManager;
	public Color lockedLevelColor;
	public GUIElem apple;
	public Rect vAppleRect;
	public float vAppleSpace;
	public Texture2D appleFullTex;
	public Texture2D appleEmptyTex;
	public int maxApple;
	public LevelLoader levelLoader;

	private ScoreManager.Datas scoreDataList;
	
	// Use this for initialization
	void Start()
	{
		scoreDataList = scoreManager.ScoreList;
		backButton.Parent = commandBar;
		creditsButton.Parent = commandBar;
	}
	
	void OnGUI()
	{
		GUI.skin = skin;
		
		GUI.DrawTexture(new Rect(0.0f, 0.0f, Screen.width, Screen.height), background);
		
		DisplayLevels();
		DisplayCommandBar();
	}
	
	void DisplayLevels()
	{
		for(int i = 0 ; i < levelButtons.Length ; ++i)
		{
			ScoreManager.ScoreData data = scoreDataList.FindByLevelIdx(i);
			if(data == null)
				break;

			if(data.bUnlocked)
			{
				GUIStyle buttonStyle = GUI.skin.GetStyle("Button");
				// GetStyle returns the skin's own Button style, so its background is reassigned
				// before every button to give each level its own texture.
				buttonStyle.normal.background = levelButtons[i].texture;
				
				Rect rect = levelButtons[i].GetGUIRect();
				
				if(GUI.Button(rect, string.Empty))
				{
					// Scene names count from 1, so index 0 fills the format with 1.
					string levelToLoad = string.Format(levelToLoadFormat, i+1);
					Debug.Log("Load level : " + levelToLoad);
					levelLoader.LoadLevel(levelToLoad);
				}
				
				// The single apple element is re-parented to the current button so its rectangle
				// follows that level.
				apple.Parent = levelButtons[i];
				
				DisplayApples(data.nAppleGot, rect);
			}
			else
			{
				Color col = GUI.color;
				GUI.color = lockedLevelColor;
				GUI.DrawTexture(levelButtons[i].GetGUIRect(), levelButtons[i].texture);
				GUI.color = col;
			}
		}
	}
	
	void DisplayApples(int nApple, Rect parentRect)
	{
		Rect drawRect = apple.GetGUIRect();
		
		for(int i = 0 ; i < maxApple ; ++i)
		{
			if(i < nApple)
				GUI.DrawTexture(drawRect, appleFullTex);
			else
				GUI.DrawTexture(drawRect, appleEmptyTex);
			
			// Each apple advances by its width plus vAppleSpace widths: with width 20 and spacing
			// 0.5, x steps by 30.
			drawRect.x += (vAppleSpace + 1.0f) * drawRect.width;
		}
	}
	
	void DisplayCommandBar()
	{
		Rect vCommandBarRect = commandBar.GetGUIRect();
		
		GUI.DrawTexture(vCommandBarRect, commandBar.texture);
		
		if(GUI.Button(backButton.GetGUIRect(), string.Empty, GUI.skin.GetStyle("ButtonExit")))
		{
			levelLoader.LoadLevel(0);
		}
		
		if(GUI.Button(creditsButton.GetGUIRect(), string.Empty, GUI.skin.GetStyle("CreditsButton")))
		{
			levelLoader.LoadLevel("Credits");
		}
	}
}
