/*
 * Drives a character that moves along x at a set speed and turns back when it meets a steep
 * surface or stays stuck against a moving body. It resets the game when it leaves the level
 * bounds. Level start and reset arrive as startItem and resetItem calls: startItem records the
 * start position and speed, and resetItem restores them. Trigger and collision contacts collect
 * items into a list, and that list gates RequireCollectedItem objects. Touching a House-tagged
 * object raises OnHouseReached.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Bounds checked every frame by CharacterController2D.Update; yMax acts as a lower limit, so
/// falling below it resets the game.
/// </summary>
public class EnvironmentData : MonoBehaviour
{
	public float xMin;
	public float xMax;
	public float yMax;
}

[RequireComponent(typeof(Rigidbody))]
public class CharacterController2D : MonoBehaviour, IResettableItem
{
	public delegate void CharacterController2DEventHandler(CharacterController2D sender);
    public event CharacterController2DEventHandler OnCharacterFlip;
	public event CharacterController2DEventHandler OnHouseReached;

	public EnvironmentData LevelLimits;
	public StartButton sandBox;

    public Vector2 velocity;    // Persistance velocity
    private Vector2 fixedInitialVelocity;

    /// <summary>
    /// The target the velocity is blended back to while grounded; its x sign follows every turn,
    /// while fixedInitialVelocity keeps the original for resets.
    /// </summary>
    private Vector2 initialVelocity;
    public bool   isTouchingTheGround;	
	
	/// <summary>
	/// Angle in degrees between the averaged contact normal and the character's up axis above which
	/// a collision makes it turn back.
	/// </summary>
	public float threesoldBeforeTurnBack = 45.0f;
	
	public Vector2 thresholdToDetectStuck = new Vector2(0.01f, 0.01f);
	public Vector3 lastVelocity;
	
	private Vector3 lastPosition;
	private Vector3 initialPosition;
	
	private IList<GameObject> collectedItems = new List<GameObject>();

	public IList<GameObject> CollectedItems
	{
        get
        {
            return collectedItems;
        }
    }

	// Use this for initialization
	void Start()
	{
		initialVelocity = velocity;
        fixedInitialVelocity = velocity;
	}
	
	public int GetMovingDirection()
	{
		// Mathf.Sign returns 1 for zero, so a character with zero x speed reports 1.
		float sign = Mathf.Sign(velocity.x);
		return (int)sign;
	}
	
	private bool IsStuck()
	{
		// Squared lengths are compared to avoid a square root; with the default threshold (0.01,
		// 0.01) the character counts as stuck if it moved at most about 0.014 units since the last
		// contact update.
		float len = (lastPosition - transform.position).sqrMagnitude;
		return len <= thresholdToDetectStuck.sqrMagnitude;
	}

	private void UpdateLastPosition()
	{
		lastPosition = transform.position;
	}

    void Update()
    {
        // Blends velocity toward initialVelocity with LanreTec.Math.Lerp and a factor of 1.2 ×
        // deltaTime, only while grounded.
        if (isTouchingTheGround)
            velocity = LanreTec.Math.Lerp(velocity, initialVelocity, Time.deltaTime * 1.2f);

		// Leaving the horizontal limits or dropping below yMax resets the level through the start
		// button.
		if(transform.position.x < LevelLimits.xMin
			|| transform.position.x > LevelLimits.xMax
			|| transform.position.y < LevelLimits.yMax)
		{
			sandBox.ResetGame();
		}
    }
	
	void FixedUpdate()
	{
		// Applies exactly the velocity change that sets the body's x velocity to velocity.x while
		// keeping its current y velocity, so gravity still acts vertically.
		rigidbody.AddForce(new Vector3(velocity.x, rigidbody.velocity.y, 0) - rigidbody.velocity, ForceMode.VelocityChange);	
	}

	/// <summary>
	/// Reverses both the current and the target x speed, so the blending in Update does not pull
	/// the character back the other way, then notifies listeners.
	/// </summary>
	void Turn()
	{
		velocity.x = -velocity.x;
        initialVelocity.x = -initialVelocity.x;
        RaiseOnCharacterFlip();
	}

    /// <summary>
    /// Unlike Turn, leaves the current velocity untouched and flips lastVelocity instead.
    /// </summary>
    void FlipCharacter()
    {
        initialVelocity.x = -initialVelocity.x;
        lastVelocity.x = -lastVelocity.x;
        RaiseOnCharacterFlip();
    }

	/// <summary>
	/// Only contact with non-kinematic bodies counts: if the character has not moved since the
	/// previous such contact it turns, then the reference position is refreshed.
	/// </summary>
	void OnCollisionStay(Collision c)
	{
		if(c.rigidbody != null && !c.rigidbody.isKinematic)
		{
			if(IsStuck())
				Turn();
			
			UpdateLastPosition();
		}
	}
	
	void OnTriggerEnter(Collider c)
	{
		CollectItem(c.gameObject);
	}

	bool CollectItem(GameObject obj)
	{
		CollectibleItem ci = obj.GetComponent<CollectibleItem>();
		// Only enabled CollectibleItem components are taken; the object is added to the list
		// before Collected() is called on it.
		if(ci != null && ci.enabled)
		{
			Debug.Log("Collected: " + ci.gameObject.name);
			collectedItems.Add(ci.gameObject);
			ci.Collected();
			return true;
		}
		return false;
	}

	void OnCollisionEnter(Collision c)
    {
		if (c.gameObject.CompareTag("House"))
		{
			Debug.Log("House reached");
			RaiseOnHouseReached();
		}
		else if(c.gameObject.CompareTag("Ground"))
			isTouchingTheGround = true;
		
		// A collected object ends handling here, so it never causes a turn.
		if(CollectItem(c.gameObject))
			return;
		
		RequireCollectedItem item = c.gameObject.GetComponent<RequireCollectedItem>();
		// Requirements are checked against everything collected since the last reset; an approved
		// object also ends handling.
		if(item != null && item.enabled && item.CheckRequirement(collectedItems))
		{
			Debug.Log("Approved: " + item.gameObject.name);
			item.Approve();
			return;
		}

		// Pushable bodies are left to the stuck check in OnCollisionStay instead of the angle test
		// below.
		if(c.rigidbody != null && !c.rigidbody.isKinematic)
			return;

		// Compute avg normal
		Vector3 avgNormal = (c.contacts.Select(n => n.normal).Aggregate((n,m) => n + m)) / c.contacts.Length;
		// Acos of the dot product gives the angle to up. A floor gives about 0° and a vertical
		// wall 90°, which exceeds the default 45 and turns the character.
		float angle = Mathf.Acos(Vector3.Dot(avgNormal, transform.up)) * Mathf.Rad2Deg;
		if(Mathf.Abs(angle) > threesoldBeforeTurnBack)
		{
			// Respawn-tagged objects turn the character only when the bottom of its collider is
			// lower than theirs.
			if(c.gameObject.tag != "Respawn")
			{
				Turn();
				lastVelocity.x = -lastVelocity.x;
			}
			else if(collider.bounds.min.y < c.collider.bounds.min.y)
			{
				Turn();
				lastVelocity.x = -lastVelocity.x;
			}
		}
    }

	void OnCollisionExit(Collision c)
	{
		if(c.gameObject.CompareTag("Ground"))
			isTouchingTheGround = false;
	}

	void RaiseOnCharacterFlip()
	{
		RaiseEvent(OnCharacterFlip);
	}

	void RaiseOnHouseReached()
	{
		RaiseEvent(OnHouseReached);
	}

	void RaiseEvent(CharacterController2DEventHandler evt)
	{
		if(evt != null)
			evt(this);
	}

	#region IResettableItem

	/// <summary>
	/// Captures the start position and restores the original speed; resetItem moves the character
	/// back to the position recorded here.
	/// </summary>
	public void startItem()
	{
		 velocity = fixedInitialVelocity;
		lastVelocity = velocity;
		initialPosition = transform.position;
	}

	public void resetItem()
	{
		// Speed is restored only when a Sprite component is present, while position and collected
		// items are always reset.
		Sprite sprite = GetComponent<Sprite>();
		if(sprite != null)
		{
	        initialVelocity = fixedInitialVelocity;
	        velocity = fixedInitialVelocity;
		}
		transform.position = initialPosition;
        collectedItems.Clear();
	}	
	#endregion
}
