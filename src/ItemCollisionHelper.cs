/*
 * Counts contacts with objects outside its own hierarchy and keeps the last pose the object held
 * while it was not colliding. ItemModifier uses that pose to place a ghost copy and to send held
 * items back.
 */
using UnityEngine;
using System.Linq;

public class ItemCollisionHelper : MonoBehaviour {

	
	private Vector3 lastPosition;
	private Quaternion lastRotation;
	private Vector3 fixedPosition;
	private Quaternion fixedRotation;
	
	private int collisions;

	// Use this for initialization
	void Start () {
		collisions = 0;
	}
	
	void FixedUpdate() {
		if (!IsColliding()) {
			// The pose is copied before this step's sample is taken, so the good pose lags one
			// physics step and never includes the step in which contact began.
			lastPosition = fixedPosition;
			lastRotation = fixedRotation;
		}
		
		fixedPosition = transform.position;
		fixedRotation = transform.rotation;
	}
	
	public bool HasLastGood() {
		return lastPosition != default(Vector3) && lastRotation != default(Quaternion);
	}
	
	public Vector3 GetLastGoodPosition() { 
		return lastPosition; 
	}
	
	public Quaternion GetLastGoodRotation() { 
		return lastRotation; 
	}
	
	public bool IsColliding() {
		// This object's own helper is filtered out. With no child helpers, All returns true, so
		// the result is simply collisions > 0.
		return (collisions > 0 && GetComponentsInChildren<ItemCollisionHelper>().Where(n=>(n.gameObject!=this.gameObject)).All(n=>n.IsColliding()));
	}
	
	public void OnTriggerEnter(Collider other) {
		if (!(other.transform.IsChildOf(this.transform)))
			collisions++;
	}
	
	public void OnCollisionEnter(Collision other) {
		if (!(other.transform.IsChildOf(this.transform)))
			collisions++;
	}
	
	public void OnTriggerExit(Collider other) {
		if (!(other.transform.IsChildOf(this.transform)))
			collisions--;
	}
	
	public void OnCollisionExit(Collision other) {
		if (!(other.transform.IsChildOf(this.transform)))
			collisions--;
	}

	public void Reset() {
		collisions = 0;	
	}
}
