/*
 * Replaces the attached camera's culling mask with the chosen layers once, at startup.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraLayerSwitcher : MonoBehaviour {

	public LayerMask layerToApplyDuringGame;
	
	// Use this for initialization
	void Start () {
		camera.cullingMask = layerToApplyDuringGame.value;
	}
}
