/*
 * At startup scales the orthographic size by the ideal width for this screen height divided by the
 * actual width, and sets the camera's y to -(1 - d) × 3.
 */
using UnityEngine;
using LanreTec;

public class ScreenResolutionLocker : MonoBehaviour
{
	public Vector2 resolution;

	// Use this for initialization
	void Start()
	{
		float correctIdealWidth = Math.GetWidthFromRatio(Screen.height, resolution.x, resolution.y);
		float d = correctIdealWidth / Screen.width;
		float cameraSize = camera.orthographicSize;
		camera.orthographicSize = cameraSize * d;

		Vector3 pos = transform.position;
		pos.y = -(1.0f - d) * 3.0f;
		transform.position = pos;
	}
}
