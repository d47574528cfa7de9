/*
 * Draws a centred panel the size of its background texture with exit, repeat and next buttons in
 * one row. Each button is sized from its style's normal background texture. The row is centred
 * horizontally in the panel and each button is centred vertically. The buttons load backScene,
 * reload the current scene or load nextScene directly with Application.LoadLevel.
 */
using UnityEngine;

public class LevelMenu : MonoBehaviour
{
	public GUISkin buttonSkin;
	public Texture2D background;
	
	public string exitStyleName;
	public string repeatStyleName;
	public string nextStyleName;
	
	public float marginX = 0.0f;
	
	public int depth = 0;
	
	public string backScene;
	public string nextScene;
	
	void OnGUI()
	{
		Rect screenRect = new Rect(
			(Screen.width / 2 - background.width / 2), 
			(Screen.height / 2 - background.height / 2), 
			background.width, 
			background.height);

		GUI.depth = depth;
		GUI.skin = buttonSkin;
		
		GUI.BeginGroup(screenRect);
			GUI.DrawTexture(new Rect(0.0f, 0.0f, screenRect.width, screenRect.height), background);
			
			Texture2D exitBtBgTex = GUI.skin.GetStyle(exitStyleName).normal.background;
			Texture2D repeatBtBgTex = GUI.skin.GetStyle(repeatStyleName).normal.background;
			Texture2D nextBtBgTex = GUI.skin.GetStyle(nextStyleName).normal.background;
			
			// With buttons 100, 80 and 100 wide, marginX 10 and a 400-wide background, the row is
			// 300 wide and starts at x = 50.
			float btTotalWidth = exitBtBgTex.width + repeatBtBgTex.width + nextBtBgTex.width + marginX * 2;
			float startOffsetX = (background.width - btTotalWidth) / 2.0f;
			
			if(GUI.Button(new Rect(startOffsetX, (screenRect.height / 2.0f) - (exitBtBgTex.height / 2), exitBtBgTex.width, exitBtBgTex.height), string.Empty, GUI.skin.GetStyle(exitStyleName)))
			{
				Application.LoadLevel(backScene);
			}
			
			if(GUI.Button(new Rect(startOffsetX + exitBtBgTex.width + marginX, (screenRect.height / 2.0f) - (repeatBtBgTex.height / 2), repeatBtBgTex.width, repeatBtBgTex.height), string.Empty, GUI.skin.GetStyle(repeatStyleName)))
			{
				Application.LoadLevel(Application.loadedLevel);
			}
			
			if(GUI.Button(new Rect(startOffsetX + exitBtBgTex.width + repeatBtBgTex.width + marginX * 2.0f, (screenRect.height / 2.0f) - (nextBtBgTex.height / 2), nextBtBgTex.width, nextBtBgTex.height), string.Empty, GUI.skin.GetStyle(nextStyleName)))
			{
				Application.LoadLevel(nextScene);
			}
		GUI.EndGroup();
	}
}
