/*
 * Records the world transform in Start. startItem hands the body to physics and plays any sprite;
 * resetItem freezes the body, stops the sprite and restores position, rotation and scale.
 * Overrides of Start must call base.Start.
 */
using UnityEngine;

public class ItemGameCtrl : MonoBehaviour, IResettableItem {
	private LanreTec.Unity.TransformDatas _startTransform;

	protected virtual void Start () {
		_startTransform = LanreTec.Unity.TransformDatas.CreateFromWorldTransform(transform);
	}

	#region IResettableItem implementation
	public virtual void startItem ()
	{
		if (rigidbody != null) {
			rigidbody.useGravity = true;
			rigidbody.isKinematic = false;
		}
		var sprite = GetComponent<Sprite>();
		if (sprite != null) {
			sprite.Play();
		}
	}

	public virtual void resetItem ()
	{
		if (rigidbody != null) {
			rigidbody.useGravity = false;
			rigidbody.isKinematic = true;
		}

		var sprite = GetComponent<Sprite>();
		if (sprite != null) {
			sprite.Stop();
		}

		// This stays null if resetItem runs before Start.
		if (_startTransform != null) {
			transform.position = _startTransform.position;
			transform.rotation = _startTransform.rotation;
			transform.localScale = _startTransform.scale;
		}
	}
	#endregion


}
