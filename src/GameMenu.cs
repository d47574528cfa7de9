/*
 * Shows a menu button whose click activates the object's children and raises
 * OnGameMenuStateChanged. The button is hidden while the menu is open. Children start inactive,
 * and the close event of any PauseMenu child deactivates them again.
 */
using UnityEngine;

public class GameMenu : MonoBehaviour
{
	public delegate void GameMenuEventHandler(GameMenu gm, bool enabledMenu);

	public event GameMenuEventHandler OnGameMenuStateChanged;

	public GUISkin skin;
	public GUIElem button;
	public int depth = -10;
	
	private bool bMenuEnabled;

	// Use this for initialization
	void Start()
	{
		bMenuEnabled = false;
		// Subscribing here hooks up PauseMenu children even though they are deactivated in the
		// same pass.
		LanreTec.Unity.OnEachChild(transform, delegate(Transform child) { 
			child.gameObject.active = bMenuEnabled; 
			
			PauseMenu pm = child.GetComponent<PauseMenu>();
			if(pm != null)
			{
				pm.OnPauseMenuClosed += OnPauseMenuClosed;
			}
		}, true);
	}

	void OnPauseMenuClosed(PauseMenu p)
	{
		bMenuEnabled = false;
		EnablePauseMenu(bMenuEnabled);
	}

	void OnGUI()
	{
		if(bMenuEnabled)
			return;

		GUI.depth = depth;
		GUI.skin = skin;
		
		if(GUI.Button(button.GetGUIRect(), string.Empty, GUI.skin.GetStyle("MenuButton")))
		{
			OnGameMenuButtonClicked();
		}
	}

	void OnGameMenuButtonClicked()
	{
		bMenuEnabled = true;
		EnablePauseMenu(bMenuEnabled);
	}

	void EnablePauseMenu(bool enable)
	{
		LanreTec.Unity.OnEachChild(transform, delegate(Transform child) { 
			child.gameObject.active = enable; 
		}, true);
		
		RaiseOnGameMenuStateChanged(enable);
	}

	void RaiseOnGameMenuStateChanged(bool enabled)
	{
		if(OnGameMenuStateChanged != null)
			OnGameMenuStateChanged(this, enabled);
	}
}
