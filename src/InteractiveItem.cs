using UnityEngine;

public class InteractiveItem : MonoBehaviour {

	public bool allowRotation;
	
	public bool selectable = true;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
