/*
 * Marks an object as collected, turns off its collider and plays a scale punch. resetItem undoes
 * this by destroying any running iTween components and restoring the scale captured in Start.
 */
using UnityEngine;

public class CollectibleItem : MonoBehaviour, IResettableItem {

	public bool catched;
	private Vector3 startScale;

	// Use this for initialization
	void Start () {
		startScale = transform.localScale;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	internal void Collected()
	{
		catched = true;
		collider.enabled = false;
		Animate();
	}

	protected virtual void Animate()
	{
		// The punch starts from zero scale, with an amount four times the current scale.
		Vector3 to = transform.localScale*4;
		transform.localScale = Vector3.zero;
		iTween.PunchScale(gameObject,to,1.5f);
	}

	#region IResettableItem implementation

	public void startItem(){

	}

	public void resetItem()
	{
		this.catched = false;

		foreach (iTween tween in GetComponents<iTween>()) {
			Destroy(tween);
		}


		this.collider.enabled = true;
		transform.localScale = startScale;
	}

	#endregion

}
