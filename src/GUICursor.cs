/*
 * Animates an arrow by stepping through horizontal frames of one sprite-sheet texture, each
 * imageWidth pixels wide. It advances on an Alarm that is restarted after each frame and paused
 * while the component is disabled.
 */
using UnityEngine;

public class GUICursor : MonoBehaviour
{
	public Texture2D arrowTex;
	public int imageWidth;
	public float interval;
	public int depth;
	public Sprite.eDirection direction = Sprite.eDirection.Right;
	public Rect rect;
	
	private int currentIndex;
	private Alarm timer;
	
	// Use this for initialization
	void Start()
	{
		currentIndex = 0;
		
	    timer = new Alarm();
	    timer.OnWarn += NextSprite;
	    timer.Start(interval);
	}
	
	void OnEnable()
	{
		if(timer != null)
			timer.Resume();
	}
	
	void OnDisable()
	{
		if(timer != null)
			timer.Pause();
	}
	
	void NextSprite(object sender, System.EventArgs e)
	{
		currentIndex++;
		
		// Wraps when the next frame would run past the texture: with a 256-pixel sheet and
		// 64-pixel frames, the index goes 0 to 3.
		if((currentIndex + 1) * imageWidth > arrowTex.width)
		{
			currentIndex = 0;
		}
		
		timer.Start(interval);
	}
	
	// Update is called once per frame
	void Update()
	{
		timer.Update(Time.deltaTime);
	}
	
	void OnGUI()
	{
		GUI.depth = depth;
		// For any other direction the UV rectangle starts at the frame's right edge with a
		// negative width, which mirrors the frame horizontally.
		if(direction == Sprite.eDirection.Right)
			GUI.DrawTextureWithTexCoords(rect, arrowTex, new Rect((float)currentIndex*imageWidth / (float)arrowTex.width, 0.0f, (float)imageWidth / (float)arrowTex.width, 1.0f));
		else
			GUI.DrawTextureWithTexCoords(rect, arrowTex, new Rect((float)(currentIndex + 1) *imageWidth / (float)arrowTex.width, 0.0f, -1.0f*imageWidth / (float)arrowTex.width, 1.0f));
	}
}
