/*
 * Sends pointer hits to callbacks registered per collider. On each AInput click, and every frame
 * while any EachFrame entry exists (or any EachFrameDuringClick entry while the button is held),
 * it casts a ray from the camera through the pointer and calls every callback of the collider hit.
 * Two counters record how many registrations need per-frame checks, so Update can skip the raycast
 * otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

public class RaycastManager : MonoBehaviour 
{
	public AInput input;
	public Camera view;
	public enum CheckType
	{
		AtEachClick,
		EachFrame,
		EachFrameDuringClick
	};

	public delegate void OnRaycastHitHandler(ref RaycastHit hitInfo);

	public class RaycastManagerData
	{
		public OnRaycastHitHandler func;
		public CheckType checkType;
        public RaycastManagerData() {}
		public RaycastManagerData(OnRaycastHitHandler func, CheckType checkType)
		{
			this.func = func;
			this.checkType = checkType;
		}
	}

	private Dictionary<Collider, List<RaycastManagerData>> entries;
    private int updateNecessaryCounter;
    private int updateNecessaryDuringClickCounter;

    private RaycastManager()
	{
		entries = new Dictionary<Collider, List<RaycastManagerData>>();
        updateNecessaryCounter = 0;
        updateNecessaryDuringClickCounter = 0;
    }
	public AInput Input { get { return input; } }

	/// <summary>
	/// Adding the same handler twice stores two entries, and the handler is then called twice per
	/// hit.
	/// </summary>
	public void AddRaycastHit(Collider collider, OnRaycastHitHandler orh, CheckType checkType = CheckType.AtEachClick)
	{
		if(collider == null) return;
		if(!entries.ContainsKey(collider))
		{
			entries.Add(collider, new List<RaycastManagerData>());
		}
        
        // AtEachClick entries change no counter; the OnClick subscription alone drives them.
        entries[collider].Add(new RaycastManagerData(orh, checkType));
        if(checkType == CheckType.EachFrame)
        {
            ++updateNecessaryCounter;
        }
		else if(checkType == CheckType.EachFrameDuringClick)
        {
            ++updateNecessaryDuringClickCounter;
        }
	}

	public void RemoveRaycastHit(Collider collider, OnRaycastHitHandler orh)
	{
		if(collider == null || !entries.ContainsKey(collider)) return;
		List<RaycastManagerData> rmds = entries[collider];
		// Each call removes only the first registration with a matching handler, and the counter
		// it adjusts follows that entry's check type.
		RaycastManagerData rmdd = rmds.Find(obj => obj.func == orh);
		if(rmdd == null) return;
        if(rmdd.checkType == CheckType.EachFrame)
        {
            --updateNecessaryCounter;
        }
        else if(rmdd.checkType == CheckType.EachFrameDuringClick)
        {
            --updateNecessaryDuringClickCounter;
        }

        entries[collider].Remove(rmdd);
		// Empty lists are dropped so the Count checks in Update and the click handler skip
		// raycasting once all entries are gone.
		if(entries[collider].Count == 0)
			entries.Remove(collider);
	}

	void OnEnable() 
	{
		input.OnClick += OnRaycastManagerClick;
	}
	void OnDisable()
	{
		input.OnClick -= OnRaycastManagerClick;
	}

	void OnRaycastManagerClick()
	{
		if(entries.Count == 0) return;
		CheckRaycast();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(entries.Count == 0) return;
		// A per-frame check that hits a collider calls all of its entries, including any
		// registered as AtEachClick.
		if(updateNecessaryCounter > 0 || (updateNecessaryDuringClickCounter > 0 && input.MainClickState))
        {
            CheckRaycast();
        }
	}

	private void CheckRaycast()
	{
		RaycastHit hitInfo;
		// Only the nearest hit collider is used; a hit on an unregistered collider dispatches
		// nothing, even when a registered one lies behind it.
		if(Physics.Raycast(view.ScreenPointToRay(input.MousePosition), out hitInfo)
		&& hitInfo.collider != null && entries.ContainsKey(hitInfo.collider))
		{
			DispatchEvent(ref hitInfo);
		}
	}

    private void DispatchEvent(ref RaycastHit hitInfo)
	{
		List<RaycastManagerData> fcts = entries[hitInfo.collider];
		for(int i = 0 ; i < fcts.Count ; ++i)
		{
			// The hit is passed by reference, so one callback can change the hitInfo that the next
			// one sees.
			fcts[i].func(ref hitInfo);
		}
	}
}
