/*
 * Launches bodies that enter its trigger along its local up axis. Each object counts once until it
 * leaves: its vertical velocity is zeroed, and an impulse of ejectionForce is applied in the next
 * FixedUpdate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpringFlower : MonoBehaviour
{
	private IList<GameObject> objects = new List<GameObject>();

	public float thresholdToJump = 1.0f;

	public float ejectionForce = 10f;

	List<Rigidbody> rigidbodyToEject;

	void Awake() {
		rigidbodyToEject = new List<Rigidbody>();
	}

	void OnTriggerEnter(Collider c) {
		OnTriggerStay(c);
	}

	void OnTriggerExit(Collider c) {
		if (objects.Contains(c.gameObject)) objects.Remove(c.gameObject);
	}

	void OnTriggerStay(Collider c) {
		// Enter forwards to Stay, so this guard stops an object from being queued twice while it
		// stays inside.
		if (c.rigidbody != null && !objects.Contains(c.gameObject)) {
			objects.Add(c.gameObject);

			if (!c.rigidbody.isKinematic) {
				c.rigidbody.velocity = new Vector3(c.rigidbody.velocity.x,0f);
			}
			rigidbodyToEject.Add(c.rigidbody);

			CharacterController2D playerController = c.GetComponent<CharacterController2D>();
			Debug.Log ("COllision with : "+c.collider.name);

			if (playerController != null) {
				// The horizontal push is added to the current x, while y is replaced. Example:
				// with up (0,1), force 10 and velocity x 3, the result is (3,10).
				playerController.velocity = new Vector2(this.transform.up.x * ejectionForce + playerController.velocity.x,this.transform.up.y * ejectionForce);
			}
		}
	}

	void FixedUpdate() {
		rigidbodyToEject.ForEach(obj => {
			obj.AddForce(this.transform.up*ejectionForce, ForceMode.Impulse);
		});
		rigidbodyToEject.Clear();
	}
}
