/*
 * Holds the objects needed to pass and an OnApprove event. CheckRequirement is true when every
 * listed object is in the given list; a null or empty array always passes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class RequireCollectedItem : MonoBehaviour {

	public GameObject[] requiredItems;

	public event Action OnApprove;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

	}

	internal bool CheckRequirement(IList<GameObject> list)
	{
		if (requiredItems == null)
			return true;
		foreach(GameObject go in requiredItems)
		{
			if (!list.Contains(go))
			{
				return false;
			}
		}
		return true;
	}


	internal void Approve()
	{
		if (OnApprove != null) {
			OnApprove();		
		}
	}
}
