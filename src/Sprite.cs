/*
 * Draws one frame of a horizontal sprite sheet over a world object through IMGUI, sized and
 * rotated to follow the object's transform as a camera sees it. Start measures the frame size and
 * the pixels per world unit, then optionally starts playback. Update advances a timer that an
 * animation curve maps to a frame index, and OnGUI draws that frame. When the same object has a
 * CharacterController2D, its flip event sets the facing direction. The left direction is drawn by
 * mirroring the texture coordinates.
 */
using UnityEngine;

using LanreTec;

public class Sprite : MonoBehaviour {

    public enum eDirection
    {
        Right,
        Left
    }

    public Camera viewer;
    public Texture2D spriteSheet;
    public eDirection direction;
    public int depth;

    /// <summary>
    /// Frames lie side by side across the sheet, each width / spriteNumber pixels wide.
    /// </summary>
    public int spriteNumber = 1;
    public Vector2 tile = Vector2.one;

    public float animationTime;
    public bool autoPlay;
    public bool loop;

    public AnimationCurve animationCurve;

    public Color color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    public bool debugMode;

    /// <summary>
    /// Index of the frame drawn next; public, so other code can set it while playback is stopped.
    /// </summary>
    public int CurrentSpriteIdx;
    float timer;

    public bool IsPlaying { get; set; }

    public Rect DisplayRect { get; private set; }
    public Matrix4x4 DisplayMatrix { get; private set; }

    public eDirection Direction
    {
        get { return direction; }
        set { direction = value; }
    }

    Rect spriteRect;
    Vector2 spriteGUISize;
    float worldToScreenScale;
    bool initialized;

    CharacterController2D characterController;
    Texture2D debugSpriteAreaTex;

    void Awake ()
    {
        initialized = false;
        IsPlaying = false;
        timer = 0.0f;
        CurrentSpriteIdx = 0;
        if(viewer == null)
        {
            viewer = Camera.main;
        }
	}

    void Start()
    {
        // Integer division: a 100-pixel sheet with 3 frames gives 33-pixel frames.
        spriteRect = new Rect(0.0f, 0.0f, (float)(spriteSheet.width / spriteNumber), (float)spriteSheet.height);
        // Repeat wrapping makes texture coordinates outside 0..1, as produced when tile exceeds
        // one, wrap around the sheet.
        spriteSheet.wrapMode = TextureWrapMode.Repeat;

        CalculateWorldSize();
 
        if (autoPlay)
        {
            Play();
        }

        InitializeCharacterController();
    }

    void OnEnable()
    {
        // On the first enable Start has not yet run, so characterController is still null here and
        // InitializeCharacterController subscribes instead; later re-enables resubscribe here.
        if (characterController != null)
        {
            characterController.OnCharacterFlip += OnCharacterControllerFlip;

        }
    }

    void OnDisable()
    {
        if (characterController != null)
        {
            characterController.OnCharacterFlip -= OnCharacterControllerFlip;
        }
    }

    void InitializeCharacterController()
    {
        characterController = GetComponent<CharacterController2D>();
        if (characterController != null)
        {
            characterController.OnCharacterFlip += OnCharacterControllerFlip;
        }
    }

    void OnCharacterControllerFlip(CharacterController2D sender)
    {
        // A zero moving direction leaves the current facing unchanged.
        if (sender.GetMovingDirection() > 0)
        {
            direction = eDirection.Right;
        }
        else if(sender.GetMovingDirection() < 0)
        {
            direction = eDirection.Left;
        }
    }

    void Update ()
    {
        if (IsPlaying)
        {
            UpdateAnimation();
        }
    }

    void UpdateAnimation()
    {
        timer += Time.deltaTime;

        // The curve is sampled over keyTime 0..2 across one animationTime: with animationTime 1
        // and timer 0.25, keyTime is 0.5.
        float keyTime = timer / (animationTime / 2.0f);

        // The curve value scales to a frame index: 0.5 with 4 frames gives 1.5, which
        // Mathf.RoundToInt rounds to 2. A NaN result keeps the previous frame.
        float spriteIdx = animationCurve.Evaluate(keyTime) * (spriteNumber-1);
        if (!float.IsNaN(spriteIdx)) CurrentSpriteIdx = Mathf.RoundToInt(spriteIdx);

        // Without loop the timer keeps growing and the curve is evaluated past the end of its
        // range.
        if(loop && timer >= animationTime)
        {
            timer = 0.0f;
        }       
    }

    void OnGUI()
    {
        DisplaySprite();
    }

    void DisplaySprite()
    {
        GUI.depth = depth;
        GUI.color = color;

        Vector3 screenPoint = viewer.WorldToScreenPoint(transform.position);
        // Screen points have their origin at the bottom-left and GUI coordinates at the top-left,
        // so y is flipped.
        screenPoint.y = Screen.height - screenPoint.y;

        // The pixel size is the transform scale times pixels per world unit, recomputed on every
        // draw so scale changes show at once.
        spriteGUISize = new Vector2(worldToScreenScale * transform.localScale.x, worldToScreenScale * transform.localScale.y);

        Rect guiSpriteRect = new Rect(screenPoint.x - spriteGUISize.x / 2.0f, screenPoint.y - spriteGUISize.y / 2.0f, spriteGUISize.x, spriteGUISize.y);
        DisplayRect = guiSpriteRect;

        Matrix4x4 m = GUI.matrix;
        // The angle is negated because the GUI y axis points down; the pivot is the sprite's
        // centre, so it turns in place.
        GUIUtility.RotateAroundPivot(-transform.rotation.eulerAngles.z, screenPoint);

        DisplayMatrix = GUI.matrix;

        Rect uvRect;
        // Droite
        if (direction == eDirection.Right)
        {
            // Facing right, u starts at the frame's left edge: frame 1 of 4 gives u 0.25 and width
            // 0.25.
            uvRect = new Rect((float)CurrentSpriteIdx / (float)spriteNumber, 
                        0.0f, 
                        ( (1.0f / (float)spriteNumber) * tile.x),
                        tile.y);
        }
        // Gauche
        else
        {
            // Facing left, u starts at the frame's right edge with a negative width, so frame 1 of
            // 4 samples from 0.5 back to 0.25 and draws the same frame mirrored.
            uvRect = new Rect((float)(CurrentSpriteIdx+1) / (float)spriteNumber,
                        0.0f,
                        ((1.0f / (float)spriteNumber) * tile.x) * -1.0f,
                        tile.y);
        }
        GUI.DrawTextureWithTexCoords(guiSpriteRect, spriteSheet, uvRect);
        // Restores the matrix saved before rotation so later GUI drawing is not rotated.
        GUI.matrix = m;
        
        DisplayDebug(guiSpriteRect);        
    }

    void DisplayDebug(Rect guispriteRect)
    {
        if (!debugMode) return;

        // Created on the first debug draw and reused after that.
        if (debugSpriteAreaTex == null)
        {
            debugSpriteAreaTex = Unity.CreateColoredTexture(new Color(0,0,1, 0.25f));
        }
        GUI.DrawTexture(guispriteRect, debugSpriteAreaTex);
    }

    public void Play()
    {
        IsPlaying = true;
        timer = 0.0f;
    }

    public void Pause()
    {
        IsPlaying = false;
    }

    public void Stop()
    {
        IsPlaying = false;
        timer = 0.0f;
    }

    public void Resume()
    {
        IsPlaying = true;
    }

    public void CalculateWorldSize()
    {
        var meshFilter = GetComponent<MeshFilter>();
        Bounds boundsMesh = meshFilter.mesh.bounds;

        // Pixels covered by one world unit along x, taken as the screen distance between two
        // points one unit apart.
        worldToScreenScale = viewer.WorldToScreenPoint(Vector3.right).x - viewer.WorldToScreenPoint(Vector3.zero).x;

        spriteGUISize = new Vector2(worldToScreenScale * transform.localScale.x, worldToScreenScale * transform.localScale.y);
    }
}
