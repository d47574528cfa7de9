/*
 * When RequireCollectedItem raises OnApprove, the door turns off its box collider and plays its
 * sprite; resetItem turns the collider back on but leaves the sprite as it is.
 */
using UnityEngine;

[RequireComponent(typeof(RequireCollectedItem))]
public class Door : MonoBehaviour, IResettableItem {
	// Use this for initialization
	void Start () {
		GetComponent<RequireCollectedItem>().OnApprove += Door_OnApprove;
	}

	void Door_OnApprove ()
	{
		GetComponent<BoxCollider>().enabled = false;
		GetComponent<Sprite>().Play();
	}

	#region IResettableItem implementation

	public void startItem(){

	}

	public void resetItem()
	{
		Debug.Log("resetting door");
		gameObject.GetComponent<BoxCollider>().enabled = true;

	}


	#endregion
}
