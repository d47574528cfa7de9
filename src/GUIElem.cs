/*
 * Lays out a GUI element whose size and anchor are fractions of its parent, or of the screen when
 * it has no parent, and returns its pixel rectangle. GetViewportGUIRect works in fractions: it
 * applies the aspect-ratio lock, clamps to the min and max limits, then shifts the rect so the
 * anchor point lands on the chosen edge or centre. GetGUIRect maps that into the parent's pixel
 * rectangle and caches it. Children read the cached rectangle and compute it on demand only if it
 * was never set.
 */
using UnityEngine;
using LanreTec;

[System.Serializable]
public class GUIElem {

    [System.Serializable]
    public class AnchorData
    {
        /// <summary>
        /// Anchor point in parent fractions; (0.5, 0.5) is the parent's centre.
        /// </summary>
        public Vector2 vAnchor = new Vector2(0.5f,0.5f);
        public AnchorTypeHor horizontalAnchorType = AnchorTypeHor.Center;
        public AnchorTypeVer verticalAnchorType = AnchorTypeVer.Center;                
    }

    public enum RatioType
    {
        Width,
        Height,
        ScreenDependency
    }

    [System.Serializable]
    public class Limit
    {
        public bool useLimit;
        public bool useTextureLimit;
        /// <summary>
        /// Pixel bound used when useTextureLimit is off; when it is on, the texture's own pixel
        /// size is the bound.
        /// </summary>
        public float pixelLimitValue;

        public Limit()
        {
        }
    }

    [System.Serializable]
    public class VectorLimit
    {
        public Limit x;
        public Limit y;

        public VectorLimit()
        {
        }
    }

    public enum AnchorTypeHor
    {
        Left,
        Center,
        Right
    }

    public enum AnchorTypeVer
    {
        Top,
        Center,
        Bottom
    }

    public Vector2 vSize = new Vector2(0.2f,0.2f);

    public GUIElem.AnchorData anchorData;

    public bool keepRatio = true;
    public bool keepRatioFromTexture = true;
    public RatioType ratioLock;

    public Texture2D texture;
    public Texture2D[] textureAux;

    public VectorLimit min;
    public VectorLimit max;

    public GUIElem Parent { get; set; }        

    /// <summary>
    /// Cached pixel rect read by children; it holds whatever the most recent GetGUIRect produced,
    /// not necessarily this frame's result.
    /// </summary>
    bool lastScreenRectInitialized;
    Rect lastScreenRect;


    public Rect GetGUIRect()
    {
        Rect viewportRect = GetViewportGUIRect();
        Rect parentRect = GetScreenParentRect();
        // A viewport rect (0.8, 0.8, 0.2, 0.2) in an 800x600 parent at the origin gives (640, 480,
        // 160, 120).
        lastScreenRect = new Rect(parentRect.x + viewportRect.x * parentRect.width,
                        parentRect.y + viewportRect.y * parentRect.height,
                        viewportRect.width * parentRect.width,
                        viewportRect.height * parentRect.height
                        );
        lastScreenRectInitialized = true;       

        return lastScreenRect;

    }

    public Rect GetViewportGUIRect()
    {
        Vector2 anchor = anchorData.vAnchor;
        Vector2 size = vSize;
        if (keepRatio)
        {
            Vector2 vRatio = GetRatio();
            switch (ratioLock)
            {
                case RatioType.ScreenDependency:
                    // Landscape screens keep the width and derive the height; portrait screens do
                    // the reverse.
                    if (Screen.width > Screen.height)
                    {
                        size.y = Math.GetHeightFromRatio(size.x, vRatio.x, vRatio.y);
                    }
                    else
                    {
                        size.x = Math.GetWidthFromRatio(size.y, vRatio.x, vRatio.y);
                    }
                    break;
                case RatioType.Width:
                    size.y = Math.GetHeightFromRatio(size.x, vRatio.x, vRatio.y);
                    break;
                case RatioType.Height:
                    size.x = Math.GetWidthFromRatio(size.y, vRatio.x, vRatio.y);
                    break;
            }
        }
       
        // Limits come after the ratio lock, so they can override the size it produced.
        size = ApplyVLimits(size);
        
        Rect viewportRect = new Rect(anchor.x, anchor.y, size.x, size.y);
        switch (anchorData.horizontalAnchorType)
        {
            case AnchorTypeHor.Center:
                // Centre alignment: anchor x 0.5 with width 0.2 puts the left edge at 0.4.
                viewportRect.x -= viewportRect.width / 2;
                break;
            case AnchorTypeHor.Right:
                // Right alignment ends the rect at the anchor: anchor x 1 with width 0.2 starts at
                // 0.8.
                viewportRect.x -= viewportRect.width;
                break;
        }
        switch (anchorData.verticalAnchorType)
        {
            case AnchorTypeVer.Center:
                viewportRect.y -= viewportRect.height / 2;
                break;
            case AnchorTypeVer.Bottom:
                viewportRect.y -= viewportRect.height;
                break;
        }

        return viewportRect;
    }

    private Vector2 ApplyVLimits(Vector2 vSize)
    {
        // Each clamp below re-derives the other axis when keepRatio is set. They apply in the
        // order min x, min y, max x, max y, so later ones win when they conflict.
        Vector2 vRatio = GetRatio();
        // min
        if (min.x.useLimit)
        {
            if (min.x.useTextureLimit)
            {
                // A texture limit is the texture's pixel size over the parent's size (the screen's
                // without a parent): a 64-pixel texture on an 800-pixel screen gives 0.08.
                vSize.x = Mathf.Max(vSize.x, texture.width / GetParentWidth());
            }
            else
            {
                vSize.x = Mathf.Max(vSize.x, min.x.pixelLimitValue / GetParentWidth());
            }
            if (keepRatio)
            {
                vSize.y = Math.GetHeightFromRatio(vSize.x, vRatio.x, vRatio.y);
            }
        }
        
        if (min.y.useLimit)
        {
            if (min.y.useTextureLimit)
            {
                vSize.y = Mathf.Max(vSize.y, texture.height / GetParentHeight());
            }
            else
            {
                vSize.y = Mathf.Max(vSize.y, min.y.pixelLimitValue / GetParentHeight());
            }
            if (keepRatio)
            {
                vSize.x = Math.GetWidthFromRatio(vSize.y, vRatio.x, vRatio.y);
            }
        }
        

        // max
        if (max.x.useLimit)
        {
            if (max.x.useTextureLimit)
            {
                vSize.x = Mathf.Min(vSize.x, texture.width / GetParentWidth());
            }
            else
            {
                vSize.x = Mathf.Min(vSize.x, max.x.pixelLimitValue / GetParentWidth());
            }
            if (keepRatio)
            {
                vSize.y = Math.GetHeightFromRatio(vSize.x, vRatio.x, vRatio.y);
            }
        }
        if (max.y.useLimit)
        {
            if (max.y.useTextureLimit)
            {
                vSize.y = Mathf.Min(vSize.y, texture.height / GetParentHeight());
            }
            else
            {
                vSize.y = Mathf.Min(vSize.y, max.y.pixelLimitValue / GetParentHeight());
            }
            if (keepRatio)
            {
                vSize.x = Math.GetWidthFromRatio(vSize.y, vRatio.x, vRatio.y);
            }
        }
      

        return vSize;
    }

    private Vector2 GetRatio()
    {
        if (keepRatioFromTexture)
        {
            // Crossing the parent dimensions turns the texture's pixel aspect into one in
            // fractions. A 64x32 texture on 800x600 gives (38400, 25600), so width 0.2 yields
            // height 0.133, which is 160 by 80 pixels, still 2:1.
            return new Vector2(texture.width * GetParentHeight(), texture.height * GetParentWidth());
        }
        // Without the texture, the configured vSize itself fixes the ratio.
        return new Vector2(vSize.x, vSize.y);
    }

    private float GetParentWidth()
    {
        if (Parent == null)
        {
            return Screen.width;
        }
        // Computes the parent's rect only if it has never been computed; otherwise the cached one
        // is reused.
        if (!Parent.lastScreenRectInitialized)
        {
            Parent.GetGUIRect();
        }
        return Parent.lastScreenRect.width;
    }

    private float GetParentHeight()
    {
        if (Parent == null)
        {
            return Screen.height;
        }
        if (!Parent.lastScreenRectInitialized)
        {
            Parent.GetGUIRect();
        }
        return Parent.lastScreenRect.height;
    }

    private Rect GetScreenParentRect()
    {
        if (Parent == null)
        {
            return new Rect(0, 0, Screen.width, Screen.height);
        }
        if (!Parent.lastScreenRectInitialized)
        {
            Parent.GetGUIRect();
        }
        return Parent.lastScreenRect;
    }
}
