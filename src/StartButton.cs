/*
 * Toggles a level between setup and play. The button broadcasts startItem or resetItem to
 * lvlElemRoot and its children and flips isStarted. The Sweetband is enabled only while the level
 * is not started. ResetGame is also called by CharacterController2D when the character leaves the
 * level bounds.
 */
using UnityEngine;

public class StartButton : MonoBehaviour {
	
	public GUISkin skin;
	public int depth = -10;
	public GameObject lvlElemRoot;
	private bool isStarted;
	public GameObject sweetband;
	public GUIElem startButton;
	
	// Use this for initialization
	void Awake () {
		isStarted = false;
	}
	
	void OnGUI()
	{
		GUI.depth = depth;
		
		
		GUIStyle btStyle = skin.GetStyle("StartButton");
		if(!isStarted)
		{
			if(GUI.Button(startButton.GetGUIRect(), string.Empty, btStyle))
			{
				StartGame();
			}
		}
		else
		{
			if(GUI.Button(startButton.GetGUIRect(), string.Empty, skin.GetStyle("StopButton")))
			{
				ResetGame();
			}
		}
	}
	
	public void StartGame()
	{
		lvlElemRoot.BroadcastMessage("startItem");
		isStarted = !isStarted;
       
		UpdateSweetband();
	}
	
	public void ResetGame()
	{
		lvlElemRoot.BroadcastMessage("resetItem");
		isStarted = !isStarted;
       
		UpdateSweetband();
	}
	
	private void UpdateSweetband()
	{
		if(sweetband != null)
			sweetband.GetComponent<Sweetband>().enabled = !isStarted;
	}
}
