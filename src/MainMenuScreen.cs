/*
 * Draws the main menu. A full-viewport background is drawn first. Inside a group placed at
 * contentRect, a play button loads subMenuSceneName and an exit button quits. Rectangles are given
 * through ConvertViewportToScreenCoordinates before drawing.
 */
using UnityEngine;

public class MainMenuScreen : MonoBehaviour
 {
	 public GUISkin skin;
	 public Texture2D gameMenuBackground;
	 public Rect contentRect;
	 public float contentElementWidth;
	 public float space;
	 public string subMenuSceneName;
	 public LevelLoader levelLoader;
	 
	 void OnGUI()
	 {
		 GUI.skin = skin;
		 GUI.DrawTexture(LanreTec.Conversions.ConvertViewportToScreenCoordinates(new Rect(0.0f, 0.0f, 1.0f, 1.0f)), gameMenuBackground);
		 
		 GUI.BeginGroup(LanreTec.Conversions.ConvertViewportToScreenCoordinates(contentRect));
		 
			GUIButton(0.0f, "PlayButton", OnPlayButtonClicked);
			GUIButton(space, "ExitButton", OnExitButtonClicked);
		 
		 GUI.EndGroup();
	 }
	 
	 delegate void OnButtonClickedHandler();
	 void GUIButton(float offsetY, string buttonStyleName, OnButtonClickedHandler onButtonClicked)
	 {
		 GUIStyle playBtStyle = GUI.skin.GetStyle(buttonStyleName);
		 Texture2D playBackgroundTexture = playBtStyle.normal.background;
		 
		 // The height comes from GetHeightFromRatio with the element width and the style texture's
		 // width and height.
		 float playButtonHeight = LanreTec.Math.GetHeightFromRatio(contentElementWidth, playBackgroundTexture.width, playBackgroundTexture.height);
		 
		 if(GUI.Button(LanreTec.Conversions.ConvertViewportToScreenCoordinates(new Rect(0.0f, offsetY, contentElementWidth, playButtonHeight)), string.Empty, playBtStyle))
		 {
			onButtonClicked();
		 }
	 }
	 
	 void OnPlayButtonClicked()
	 {
		 levelLoader.LoadLevel(subMenuSceneName);
	 }
	 
	 void OnExitButtonClicked()
	 {
		 Application.Quit();
	 }
 }
