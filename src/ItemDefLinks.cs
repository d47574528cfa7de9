/*
 * Holds the prefabs, display name and button textures for one item type; prefabName needs
 * itemPlacedPrefab to be assigned.
 */
using UnityEngine;
public class ItemDefLinks : MonoBehaviour {
	
	public GameObject itemSelectionPrefab;
	
	public GameObject itemPlacedPrefab;
	
	public string inGameName;
	
	public Texture2D btTextureOn;
	public Texture2D btTextureOut;

	public string prefabName { get { return itemPlacedPrefab.name; } }

}
