/*
 * Keeps a sprite on a still frame until it is started. startItem plays it unless it is already
 * playing, and resetItem stops it and returns to stillSpriteIdx.
 */
using UnityEngine;

public class ResettableSprite : MonoBehaviour, IResettableItem {

	public int stillSpriteIdx;

	public void Start() {
		Sprite sprite = GetComponent<Sprite>();
		if (sprite != null && !sprite.IsPlaying) {
			sprite.CurrentSpriteIdx = stillSpriteIdx;
		}
	}

	#region IResettableItem implementation

	public void startItem() {
		Sprite sprite = GetComponent<Sprite>();
		if (sprite != null && !sprite.IsPlaying) {
			sprite.Play();
		}
	}

	public void resetItem() {
		Sprite sprite = GetComponent<Sprite>();
		if (sprite != null) {
			sprite.Stop();
			sprite.CurrentSpriteIdx = stillSpriteIdx;
		}
	}

	#endregion




}
