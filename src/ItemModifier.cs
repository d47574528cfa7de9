/*
 * Lets the player pick items under the mouse, drag or rotate them, and shows whether the placement
 * overlaps something. On mouse down, Update calls GetObjectUnderMouse and SetSelectedItem.
 * SelectItem adds any missing rigidbody, collider and highlight, and appends an undo step for each
 * to deselectItem, which DeselectItem runs once. While an item is held, Update colours it from its
 * ItemCollisionHelper and LateUpdate spawns a ghost at the helper's last good pose. On release the
 * item either goes to the sweetband via RemoveItem or tweens back to the ghost. startItem and
 * resetItem turn selection off and on.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class ItemModifier : MonoBehaviour, IResettableItem {
	
	public int highlightEffectSize = 10;
	public bool complexHighlight = false;
	public Color goodColor;
	public Color badColor;
	
	public float animationTime = 0.3f;
	
	public GameObject rotationArrow;
	
	public GameObject sweetband;
	
	public int selectedSpriteDepth;
	
	public int movingSpriteDepth = -1;
	
	private bool isSelectable;
	
	private GameObject selectedItem;
	private Action deselectItem;
	private Texture2D originalTexture;
	
	/// <summary>
	/// Highlight textures are cached by the source texture's native ID and then by colour, so each
	/// spritesheet is processed once.
	/// </summary>
	private Dictionary<int, Dictionary<Color, Texture2D>> textures = new Dictionary<int, Dictionary<Color, Texture2D>>();

	/// <summary>
	/// A ghost copy marking where the held item will return. It exists while the item collides
	/// after a good pose was recorded, or during the return tween.
	/// </summary>
	private GameObject objAtGoodPosition;
	private GameObject objItemRotation;
	/// <summary>
	/// Set when the current drag started on the rotation arrow, so dragging rotates the item
	/// instead of moving it.
	/// </summary>
	private bool rotationFlag;
	private Quaternion lastRotation;
	private bool isAnimating;
	private Vector3 mouseOffset;
	private Vector3 selectedItemScale;
	private Vector3 mouseMovementOffset;
	private Vector3 originalPosition;
	
	public Vector2 speedUpLimit;
	public float speedUpFactor;
	
	public void startItem(){
		DeselectItem();
		isSelectable = false;
	}
	
	public void resetItem(){
		isSelectable = true;
	}
	
	void Start(){
		isSelectable = true;
	}

	private Texture2D CreateHighlight(Texture2D texture, Color color) {
		// Example: for a 512x512 texture with highlightEffectSize 10, the size is
		// (int)(1024/1000*10) = 10 and the distance is (int)(10*7/8f) = 8.
		int highlightSize = (int)((texture.width + texture.height) / 1000f * highlightEffectSize);
		int highlightDistance = (int)(highlightSize * 7 / 8f);
		return Texture2DTools.Highlight(Texture2DTools.Tint(texture, color), color, highlightSize, highlightDistance, 0.2f);
	}
	
	private void SelectItem(GameObject obj) {
		ItemCollisionHelper collHelper = obj.GetComponent<ItemCollisionHelper>();
		if (collHelper != null) {
			collHelper.enabled = true;
			// Undo steps are appended so that DeselectItem restores everything in one call. This
			// step sends the item toward a valid spot after the helper is switched off.
			deselectItem += () => {
				collHelper.enabled = false;
				MoveToValidPosition();
			};
		}

		Rigidbody rigidBody = obj.rigidbody;
		if (rigidBody == null) {
			// Unity reports trigger and collision contacts only when a rigidbody is involved. The
			// body is kinematic so the item is still moved by its transform, and it is destroyed
			// again on deselect.
			rigidBody = obj.AddComponent<Rigidbody>();
			rigidBody.isKinematic = true;
			deselectItem += () => Destroy(rigidBody);
		}
		else if (!rigidBody.isKinematic) {
			rigidBody.isKinematic = true;
			deselectItem += () => rigidBody.isKinematic = false;
		}

		if (obj.collider == null) {
			// A unit trigger box lets a collider-less item be hit by raycasts and register
			// overlaps.
			BoxCollider b = obj.AddComponent<BoxCollider>();
			b.size = Vector3.one;
			b.isTrigger = true;
			deselectItem += () => Destroy(obj.collider);
		}

		Sprite sprite = obj.GetComponent<Sprite>();
		if (sprite != null) {
			// Both colours are built on first use. If goodColor equals badColor, Dictionary.Add
			// throws on the duplicate key.
			if (complexHighlight && GetTextures(sprite.spriteSheet) == null) {
				Dictionary<Color, Texture2D> texturesByColor = new Dictionary<Color, Texture2D>();
				texturesByColor.Add(goodColor, CreateHighlight(sprite.spriteSheet, goodColor));
				texturesByColor.Add(badColor, CreateHighlight(sprite.spriteSheet, badColor));
				textures.Add(sprite.spriteSheet.GetNativeTextureID(), texturesByColor);
			}
			// Kept so that Update and LateUpdate can look up the cached highlights after
			// spriteSheet has been swapped.
			originalTexture = sprite.spriteSheet;

			int origDepth = sprite.depth;
			sprite.depth = selectedSpriteDepth;
			Color origColor = sprite.color;
			deselectItem += () => {
				sprite.depth = origDepth;
				sprite.spriteSheet = originalTexture;
				sprite.color = origColor;
			};
		}
		
		InteractiveItem interactiveItem = obj.GetComponent<InteractiveItem>();
		if (interactiveItem != null && interactiveItem.allowRotation)
		{
			if (rotationArrow == null)
			{
				Debug.Log("Set the rotate arrow object");
			}
			else
			{
				objItemRotation = (GameObject)Instantiate(rotationArrow, Vector3.zero, obj.transform.rotation);
				objItemRotation.transform.parent = obj.transform;
				// The arrow is raised above the item's pivot by its prefab's y scale. Its scale is
				// then reset so it takes on the item's scale.
				objItemRotation.transform.localPosition = new Vector3(0f,objItemRotation.transform.localScale.y);
				objItemRotation.transform.localScale = Vector3.one;
				objItemRotation.transform.localRotation = Quaternion.identity;
				objItemRotation.GetComponent<Sprite>().depth = selectedSpriteDepth;
				deselectItem += () => {
					Destroy(objItemRotation);
					objItemRotation = null;
				};
			}
		}

		if (sweetband != null) {
			Sweetband sw = sweetband.GetComponent<Sweetband>();
			// Auto open and close are forced on only while an item is held. On deselect, each is
			// turned off again only if this code turned it on.
			if (sw!=null && !sw.autoOpenOnMouseEnter) {
				sw.autoOpenOnMouseEnter = true;
				deselectItem += () => sw.autoOpenOnMouseEnter = false;
			}
			if (sw!=null && !sw.autoCloseOnMouseExit) {
				sw.autoCloseOnMouseExit = true;
				deselectItem += () => sw.autoCloseOnMouseExit = false;
			}
		}
		

		selectedItem = obj;
		// The scale is kept so the ghost created in LateUpdate gets the item's size at selection
		// time.
		selectedItemScale = obj.transform.localScale;
		originalPosition = obj.transform.position;
		mouseMovementOffset = Vector3.zero;
	}
	
	private void DeselectItem() {
		if (selectedItem != null) {
			if (deselectItem != null) {
				deselectItem();
				deselectItem = null;
			}
			
			// With a ghost present, any tween is stopped, the item jumps straight to the ghost's
			// pose and its contact count is zeroed, so it reads as free there.
			if (objAtGoodPosition != null) {
				isAnimating = false;
				iTween.Stop(selectedItem);
				selectedItem.transform.position = objAtGoodPosition.transform.position;
				selectedItem.transform.rotation = objAtGoodPosition.transform.rotation;
				selectedItem.GetComponent<ItemCollisionHelper>().Reset();
				Destroy(objAtGoodPosition);
			}
			
			selectedItem = null;
		}			
	}

	private Dictionary<Color, Texture2D> GetTextures(Texture2D tex) {
		if (textures.ContainsKey(tex.GetNativeTextureID())) {
			return textures[tex.GetNativeTextureID()];
		}
		return null;
	}
	
	private void MoveToValidPosition() {
		ItemCollisionHelper ich = selectedItem.GetComponent<ItemCollisionHelper>();
		if (ich !=null && ich.IsColliding() && !isAnimating && objAtGoodPosition!=null) {
			Vector3 pos = objAtGoodPosition.transform.position;
			Quaternion rot = objAtGoodPosition.transform.rotation;
			
			iTween.MoveTo(selectedItem, pos, animationTime);
			iTween.RotateTo(selectedItem,rot.eulerAngles,animationTime);
			isAnimating = true;
		}
		
	}

	void Update () {
		if (isAnimating && selectedItem!=null && objAtGoodPosition != null) {
			// The return counts as finished only on exact equality of both position and Euler
			// angles.
			if (selectedItem.transform.position == objAtGoodPosition.transform.position) {
				if (selectedItem.transform.rotation.eulerAngles == objAtGoodPosition.transform.rotation.eulerAngles)
					isAnimating = false;
			}

		}
		
		// Clicks are handled only while isSelectable is set, which is between resetItem and
		// startItem.
		if (isSelectable) {
			if (Input.GetMouseButtonDown(0)) {
				GameObject obj = GetObjectUnderMouse();
				SetSelectedItem(obj);
			} else if (Input.GetMouseButtonUp(0) && selectedItem != null) {
				// On release, the depth goes back from movingSpriteDepth to selectedSpriteDepth.
				Sprite s = selectedItem.GetComponent<Sprite>();
				if (s != null)
					s.depth = selectedSpriteDepth;
				if (objItemRotation != null)
					objItemRotation.GetComponent<Sprite>().depth = selectedSpriteDepth;
			}
		}

		if (selectedItem != null) {
			Sprite sprite = selectedItem.GetComponent<Sprite>();

			if (sprite != null) {
				// The held item must have an ItemCollisionHelper; the result is used without a
				// null check.
				bool isColliding = selectedItem.GetComponent<ItemCollisionHelper>().IsColliding();
				if (complexHighlight) {
					sprite.spriteSheet = GetTextures(originalTexture)[isColliding ? badColor : goodColor];
				} else {
					sprite.color = isColliding ? badColor : goodColor;
				}
			}
			if (Input.GetMouseButton(0)) {
				if (rotationFlag)
				{
					// The angle turns up toward the vector from the item to the mouse, and is
					// combined with lastRotation taken in SetSelectedItem. For example, a mouse
					// straight to the right gives -90 degrees about z.
					var rotation = Quaternion.FromToRotation(Vector3.up,
					                                         GetCurrentMousePosition()-new Vector3(selectedItem.transform.position.x,selectedItem.transform.position.y));
					selectedItem.transform.localRotation = lastRotation*rotation;
				} 
				else 
				{
					// mouseOffset keeps the point where the item was grabbed under the cursor.
					selectedItem.transform.position = GetCurrentMousePosition() - mouseOffset;
				}
			}
			else {
				
				bool inSweetband = (sweetband!=null)?sweetband.GetComponent<Sweetband>().IsInSweetband(GetCurrentMousePosition()):false;
				
				mouseMovementOffset = Vector3.zero;
				
				// Releasing over the sweetband, or holding an item with no recorded good pose,
				// removes it. Otherwise MoveToValidPosition runs every frame and starts a tween
				// only when its own conditions hold.
				if ((inSweetband && Input.GetMouseButtonUp(0)) || !selectedItem.GetComponent<ItemCollisionHelper>().HasLastGood())
				{
					RemoveItem();
				} 
				else 
				{
					MoveToValidPosition();
				}
			}
		}
	}
	
	/// <summary>
	/// Called by iTween's onComplete in RemoveItem, which passes in the removed item.
	/// </summary>
	public void DestroyObject(GameObject obj) {
		Debug.Log("destroying:"+obj.transform.name);
		Destroy(obj);
	}
	
	public void RemoveItem() {
		GameObject obj = selectedItem;
		DeselectItem();
		// The scale is zeroed and then punched by Vector3.one so the item pops before
		// DestroyObject runs. Removing InteractiveItem stops it from being picked again.
		obj.transform.localScale = Vector3.zero;
		Destroy(obj.GetComponent<InteractiveItem>());
		iTween.PunchScale(obj, iTween.Hash("amount", Vector3.one,"time",animationTime,"onComplete", "DestroyObject", "onCompleteTarget", this.gameObject, "onCompleteParams", obj ));
		if (sweetband != null) {
			sweetband.GetComponent<Sweetband>().AddItem(obj);
		}
	}
	
	public GameObject GetSelectedItem() { 
		return selectedItem; 
	}
	
	public void SetSelectedItem(GameObject item) {

		// Clicking the arrow keeps the current selection and only switches to rotate mode.
		if (objItemRotation != null && item == objItemRotation)
		{
			rotationFlag = true;
		}
		else 
		{
			rotationFlag = false;
			if (item != selectedItem) {
				DeselectItem();
				if (item != null) {
					SelectItem(item);
				}
			}

			if (item != null) {
				// By this point selectedItem is item, whether it was just selected or already
				// held.
				mouseOffset = GetCurrentMousePosition() - selectedItem.transform.position;
				Sprite s = item.GetComponent<Sprite>();
				if (s != null) {
					s.depth = movingSpriteDepth;
					if (objItemRotation != null)
						objItemRotation.GetComponent<Sprite>().depth = movingSpriteDepth;
				}

				// Grabbing the item during its return tween cancels the tween.
				if (isAnimating) {
					iTween.Stop(item);
					isAnimating = false;
				}
			}
		}
		if (rotationFlag) {
			lastRotation = transform.rotation;
		}
	}
	
	
	void LateUpdate() {
		if (selectedItem != null) {
			ItemCollisionHelper h = selectedItem.GetComponent<ItemCollisionHelper>();
			
			if (h.IsColliding()) {
				// The ghost is made once per spell of collision. The arrow is detached first so
				// Instantiate does not copy it, then reattached. The ghost's colliders are
				// destroyed so it cannot touch the item.
				if (objAtGoodPosition == null && h.HasLastGood()) {
					if (objItemRotation!=null) 
						objItemRotation.transform.parent = null;
					objAtGoodPosition = (GameObject)Instantiate(selectedItem, h.GetLastGoodPosition(), h.GetLastGoodRotation());
					objAtGoodPosition.transform.localScale = selectedItemScale;
					// Stops any tween copied over with the clone.
					iTween.Stop(objAtGoodPosition);
					Sprite sprite = objAtGoodPosition.GetComponent<Sprite>();

					if (sprite != null) {
						sprite.depth = selectedSpriteDepth;
						if (complexHighlight) {
							sprite.spriteSheet = GetTextures(originalTexture)[goodColor];
						} else {
							sprite.color = goodColor;
						}
					}
					if (objItemRotation!=null) 
						objItemRotation.transform.parent = selectedItem.transform;
					Collider[] cs = objAtGoodPosition.GetComponentsInChildren<Collider>();
					foreach(Collider c in cs) {
						Destroy(c);
					}

				}
			} else if (objAtGoodPosition != null && !isAnimating) {
				Destroy(objAtGoodPosition);
			}
		}
	}
	
	private GameObject GetObjectUnderMouse() {
		RaycastHit[] hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(new Vector3(Input.mousePosition.x,Input.mousePosition.y, -Camera.main.transform.position.z)));
		
		if (hits.Length == 0) {
			return null;
		}
		
		// The rotation arrow takes priority over any item in the same ray.
		if (hits.Any(n=>n.transform != null && n.transform.gameObject == objItemRotation))
		{
			return objItemRotation;
		}
		
		// RaycastAll returns hits in no set order. This takes the first hit whose object, or one
		// of its ancestors, carries a selectable InteractiveItem.
		RaycastHit hit = hits.FirstOrDefault(n => {
			if (n.transform != null) {
				Transform t = n.transform;
				InteractiveItem ii = null;
				while (ii == null && t != null) {
					ii = t.gameObject.GetComponent<InteractiveItem>();
					t = t.transform.parent;
				}
				return ii != null && ii.selectable;
			}
			return false;
		});
		
		// A default hit has a null transform when nothing matched. Otherwise the code climbs to
		// the object that owns the InteractiveItem.
		if (hit.transform != null) {
			Transform t = hit.transform;
			while (t.GetComponent<InteractiveItem>() == null) {
				t = t.parent;
			}
			return t.gameObject;
		}
		
		return null;
	}
	
	private Vector3 GetCurrentMousePosition() {
		// The depth equals the camera's distance to the z = 0 plane, so for a camera facing +z the
		// returned point lies on that plane.
		return Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x,Input.mousePosition.y, -Camera.main.transform.position.z));
	}
}
