/*
 * Turns drag movement read from AInput into scroll amounts. Each frame the button is held, the
 * position change is added to running totals. Reading xScroll or yScroll returns the total since
 * the last read and resets it to zero, and both totals also reset whenever the button is up.
 */
using UnityEngine;

public class InputScrollingCtrl : MonoBehaviour
{
	public AInput InputCtrl;
	public bool isScrolling {get; private set;}

	private bool wasScrolling;

	private Vector2 _mousePrevPos;
	private Vector2 _mousePos;
	
	private float _xScrollInstantValue;
	private float _yScrollInstantValue;
	private float _xScrollTotalValue;
	private float _yScrollTotalValue;

	public float xScroll
	{
		get
		{
			// Read-and-clear: two reads in the same frame return the amount and then 0, so only
			// one consumer should read each frame.
			float result = _xScrollTotalValue;
			_xScrollTotalValue = 0; // double get  avoid
			return result;
		}
	}
	
	public float yScroll
	{
		get
		{
			float result = _yScrollTotalValue;
			_yScrollTotalValue = 0; // same for y
			return result;
		}
	}

	// Use this for initialization
	void Start () 
	{
		if(InputCtrl == null) // set AInput
			InputCtrl = gameObject.GetComponent<AInput>();
		
		wasScrolling	= false;
		isScrolling		= false;
		
		_xScrollInstantValue = 0.0f;
		_xScrollTotalValue	 = 0.0f;
		_yScrollInstantValue = 0.0f;
		_yScrollTotalValue	 = 0.0f;
	}
	
	// Update is called once per frame
	void Update () 
	{
		wasScrolling = isScrolling;
		if((isScrolling = InputCtrl.MainClickState))
		{
			// On the first held frame the previous position equals the current one, so a new drag
			// starts at zero movement instead of jumping from where the last drag ended.
			if(wasScrolling) _mousePrevPos = _mousePos;
			else _mousePrevPos = InputCtrl.Finger1Position;
			
			_mousePos = InputCtrl.Finger1Position;
			_xScrollInstantValue = (_mousePos.x - _mousePrevPos.x);
			_xScrollTotalValue += _xScrollInstantValue;
			
			_yScrollInstantValue = (_mousePos.y - _mousePrevPos.y);
			_yScrollTotalValue += _yScrollInstantValue;
		}
		else
		{
			_xScrollTotalValue = 0; // because each time we start scrolling and end=
			_yScrollTotalValue = 0;
		}
	}
}
