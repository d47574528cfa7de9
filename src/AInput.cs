/*
 * Samples the primary mouse button once per frame and turns it into press, release and click
 * events, plus positions and drag deltas. Each Update first copies the current position into the
 * previous one if the button was held last frame, then reads the new state and raises events in
 * the order click, press, release. Positions refresh only while the button is down, so after a
 * release they keep the last held location.
 */
using UnityEngine;

public class AInput : MonoBehaviour
{
    public delegate void OnClickHandler();
    public delegate void OnMainButtonPressedHandler();
    public delegate void OnMainButtonReleasedHandler();
    public delegate void OnMultiFingerDetectedHandler();
    public delegate void OnMultiFingerLostHandler();



    private const int mainButtonIndex = 0;
    /// <summary>
    /// Click tolerance as a fraction of screen width: with 0.02 on a 1000-pixel-wide screen, a
    /// release within 20 pixels of the press point counts as a click.
    /// </summary>
    public float deltaMaxForAClick;
    public float deltaMaxForAClickMobile = 10.0f;

    public event OnMultiFingerDetectedHandler OnMultiFingerDetected;
    public event OnMultiFingerLostHandler OnMultiFingerLost;
    public event OnMainButtonReleasedHandler OnMainButtonReleased;
    public event OnMainButtonPressedHandler OnMainButtonPressed;
    public event OnClickHandler OnClick;

    public bool MainClickState { get; private set;}
    public Vector2 Finger1Position { get { return MousePosition; } }
    public Vector2 Finger2Position { get; private set; }
    public Vector2 PreviousFinger1Position { get {return PreviousMousePosition;} }
    public Vector2 PreviousFinger2Position { get; private set; }
    public bool PreviousFinger2PositionAvailable { get; private set; }
    public bool MultiFingerDetected { get; private set; }
    public Touch[] Touches { get; private set; }
    public int TouchCount { get { return Touches.Length; } }

    public bool FirstMousePositionAvailable { get; private set; }
    public Vector2 FirstMousePosition { get; private set; }
    /// <summary>
    /// Shares its backing field with DeltaAvailable; it is true only when the button was held in
    /// the previous frame.
    /// </summary>
    public bool PreviousMousePositionAvailable { get { return previousClickAvailable; } private set { previousClickAvailable = value; } }
    public Vector2 PreviousMousePosition { get; private set; }
    public Vector2 MousePosition { get; private set; }
    public bool DeltaAvailable { get { return previousClickAvailable; } private set { previousClickAvailable = value; } }
    public bool DeltaFinger2Available { get { return PreviousFinger2PositionAvailable; } }
    /// <summary>
    /// Meaningful only while DeltaAvailable is true; otherwise PreviousMousePosition may still hold
    /// a point from an earlier drag.
    /// </summary>
    public Vector2 Delta { get { return MousePosition - PreviousMousePosition;} }
    public float DeltaLength { get { return Delta.magnitude;} }
    public Vector2 DeltaTotal { get { return MousePosition - FirstMousePosition; } }
    public float DeltaTotalLength { get { return DeltaTotal.magnitude; } }
    public Vector2 DeltaFinger1 { get { return Delta; } }
    public Vector2 DeltaFinger2 { get { return Finger2Position - PreviousFinger2Position; } }
    public float DeltaFinger2Length { get { return DeltaFinger2.magnitude; } }
    private bool previousClickAvailable;
    
    void Awake ()
    {
        MainClickState = false;
        MousePosition = Vector2.zero;
        previousClickAvailable = false;
        PreviousFinger2PositionAvailable = false;
    }
    
    void Update ()
    {
        // Last frame's state is kept before sampling, so press and release edges can be detected.
        bool wasClicked = MainClickState;

        // Runs before the new sample, so PreviousMousePosition holds last frame's position
        // whenever the button was held then.
        if(MainClickState)
        {
            previousClickAvailable = true;
            PreviousMousePosition = MousePosition;
        }
        else previousClickAvailable = false;

        MainClickState = Input.GetMouseButton(mainButtonIndex);
        
        if(MainClickState)
        {
            // On the release frame this is not refreshed, so the click test measures the drag only
            // up to the last held position.
            MousePosition = Input.mousePosition;
        }
        // Fires on the release frame (held last frame, up now) when the distance from press point
        // to last held point is within tolerance. DeltaAvailable is always true at that moment,
        // because it was just set from last frame's held state.
        if(OnClick != null && DeltaAvailable && wasClicked && !MainClickState && DeltaTotalLength <= deltaMaxForAClick * Screen.width)
        {
            OnClick();
        }
        // Press edge: records the start point used by DeltaTotal, then notifies.
        if(!wasClicked && MainClickState)
        {
            FirstMousePosition = MousePosition;
            FirstMousePositionAvailable = true;
            if(OnMainButtonPressed != null) OnMainButtonPressed();
        }
        // Release edge, raised after OnClick within the same frame.
        if(wasClicked && !MainClickState)
        {
            if(OnMainButtonReleased != null) OnMainButtonReleased();
            FirstMousePositionAvailable = false;
        }
    }
}
