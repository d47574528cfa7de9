/*
 * Draws a panel docked to the right screen edge that slides between a folded state, where only its
 * handle strip shows, and an open state listing placeable items with a remaining count for each.
 * Counts live in itemsToPlaceIndexed, filled from itemToPlace in Start and raised by AddItem.
 * Update handles auto open and close, spawning, the slide animation and scrolling, while OnGUI
 * draws the panel, runs the handle drag and records which item button was pressed. Pressing an
 * item button and leaving the panel with the mouse held spawns that item at the cursor, lowers its
 * count, closes the panel and hands the object to the ItemModifier.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Sweetband : MonoBehaviour {

    #region public inspector
    public ItemDefLinks[]   itemToPlace;
    public InputScrollingCtrl _scrollCtrl;
    public float            foldSpeed = 2;
    public GUISkin          skin;
    public Texture2D        sweetbandTex;
    public Texture2D        arrowLeft;
    public Texture2D        arrowRight;
    public bool             isUnfold;
    public float            folderAreaWidth;
    public float            arrowMargin;
    public Vector2          contentMargin;
    public bool             debugMode;
    public bool             autoCloseOnMouseOutsideClick = true;
    public bool             autoCloseOnMouseExit;
    public bool             autoOpenOnMouseEnter;
    public GameObject       itemModifierItem;
    #endregion public

    #region private gui

    /// <summary>
    /// Panel rectangle in GUI coordinates with the origin at the top left; its x changes while
    /// folding and dragging.
    /// </summary>
    private Rect            sweetbandArea;
    private Rect            foldButtonArea;
    private Rect            contentArea;
    /// <summary>
    /// Scrollable list inside contentArea; its y is the scroll offset, 0 at the top and negative
    /// when scrolled down.
    /// </summary>
    private Rect            panelContentElemList;

    private Texture2D       debugFoldAreaTex;
    private Texture2D       debugContentAreaTex;

    #endregion private gui


    #region internal state

    private bool            isFolding;
    #endregion internal state

    /// <summary>
    /// Remaining count per item definition; an item at 0 stays as a key but gets no button.
    /// </summary>
    IDictionary<ItemDefLinks, int>  itemsToPlaceIndexed = new Dictionary<ItemDefLinks, int>();
    GUIStyle btStyle;
    #region private best practice

    void CheckItemCreation()
    {
        // Fires only while an item button was pressed, the left button is still held and the
        // cursor has left the panel; clearing itemDrag makes it fire once per press.
        if (itemDrag != null 
            && Input.GetMouseButton(0) 
            && !IsMouseInSweetband())
        {
            GameObject newItem = CreateItem(itemDrag);
            itemDrag = null;

            CloseSweetband();
            if (itemModifierItem != null)
            {
                ItemModifier itemMod = itemModifierItem.GetComponent<ItemModifier>();
                if (itemMod != null)
                {
                    itemMod.SetSelectedItem(newItem);
                }
            }
        }
    }

    GameObject CreateItem(ItemDefLinks item)
    {
        // Spawns the prefab at the cursor's world position, parented under itemModifierItem when
        // one is set.
        GameObject clone = (GameObject)Instantiate(item.itemPlacedPrefab, GetCurrentMousePosition(), Quaternion.identity);

        if (itemModifierItem != null)
        {
            clone.transform.parent = itemModifierItem.transform;
        }

        iTween.PunchScale(clone, clone.transform.localScale * 2, 1);

        // A count that drops to 0 removes the item's button on the next OnGUI pass.
        itemsToPlaceIndexed[item]--;
        return clone;
    }
    /// <summary>
    /// True from a press on the handle strip until the mouse button is released.
    /// </summary>
    bool dragSweetband;
    /// <summary>
    /// The last two distinct cursor positions; their x order gives the drag direction used to snap
    /// open or closed.
    /// </summary>
    Vector3 lastMousePosition;
    Vector3 lastMousePosition2;
    /// <summary>
    /// Offset from the panel's left edge to the cursor at press time, so the grab point stays under
    /// the cursor while dragging.
    /// </summary>
    Vector3 mouseClickDiff;

    #endregion private best practice

    #region inherited

    void Start()
    {
        // Each entry adds one to its count, so a definition listed twice starts at 2.
        foreach(var item in itemToPlace)
        {
            AddItem(item);
        }
    }
    /// <summary>
    /// The panel starts at x = Screen.width and moves left by the full texture width when open or
    /// by only the handle width when folded; with a 1024 px screen, a 300 px texture and a 40 px
    /// handle, x is 724 open and 984 folded.
    /// </summary>
    void Awake()
    {
        isFolding = false;

        //Create sweetband area and check bounds
        sweetbandArea = new Rect(Screen.width, 0, Mathf.Min(Screen.width, sweetbandTex.width), Mathf.Min(Screen.height, sweetbandTex.height));

        //set sweetband x position depending of
        sweetbandArea.x -= this.isUnfold ? sweetbandTex.width : folderAreaWidth;
    }
    void Update()
    {
        // Input checks run before the fold step, so an open or close requested this frame starts
        // moving in the same frame.
        HandleMouseOver();
        HandleCloseOnClick();
        CheckItemCreation();
        UpdateFolding();
        UpdateContentSlide();
    }

    private void UpdateContentSlide()
    {
        // The clamp below runs on every scrolling frame, even when the cursor is outside the list.
        if (_scrollCtrl != null && _scrollCtrl.isScrolling)
        {
            float diff = _scrollCtrl.yScroll;
            // contentArea is relative to the panel, so the panel offset is added to test the
            // cursor in screen space with y flipped.
            var mouseZone = new Rect(contentArea.xMin + sweetbandArea.xMin, contentArea.yMin + sweetbandArea.yMin, contentArea.width, contentArea.height);
            if (mouseZone.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y)))
            {
                panelContentElemList.y -= diff;
            }

            // Keeps the list between its top and its bottom edge; with a 1200 px list and a 400 px
            // area, y stays within -800 to 0.
            if (panelContentElemList.y > 0)
            {
                panelContentElemList.y = 0;
            }
            else if(panelContentElemList.y < -(panelContentElemList.height) + contentArea.height)
            {
                panelContentElemList.y = -(panelContentElemList.height - contentArea.height);
            }
        }
    }

    void UpdateFolding()
    {
        if (isFolding)
        {
            // Moves foldSpeed pixels per frame, left when opening and right when closing, held
            // between the open and folded positions; a 260 px travel at speed 2 takes 130 frames.
            int fold = isUnfold ? -1 : 1;
            sweetbandArea.x = Mathf.Clamp(sweetbandArea.x + foldSpeed * fold, Screen.width - sweetbandTex.width, Screen.width - folderAreaWidth);

            if ((isUnfold && sweetbandArea.x == Screen.width - sweetbandTex.width)
                || !isUnfold && sweetbandArea.x == Screen.width - folderAreaWidth)
            {
                isFolding = false;
            }
        }
    }

    #endregion inherited

    #region public

    /// <summary>
    /// Screen y grows upward and GUI y downward, so y is flipped before the test.
    /// </summary>
    public bool IsInSweetband(Vector3 worldPos)
    {
        Vector3 screenPos = Camera.main.WorldToScreenPoint(worldPos);
        return sweetbandArea.Contains(new Vector2(screenPos.x, Screen.height - screenPos.y));
    }

    public bool IsMouseInSweetband()
    {
        return sweetbandArea.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
    }

    #endregion public

    #region actions
    void HandleMouseOver()
    {
        // The full-screen rectangle is symmetric, so the unflipped position only checks that the
        // cursor is on screen.
        if(new Rect(0, 0, Screen.width, Screen.height).Contains(Input.mousePosition))
        {
            if(autoOpenOnMouseEnter && !isUnfold && IsMouseInSweetband())
            {
                OpenSweetband();
            }
            else if(autoCloseOnMouseExit && isUnfold && !IsMouseInSweetband())
            {
                CloseSweetband();
            }
        }
    }
    void HandleCloseOnClick()
    {
        if(autoCloseOnMouseOutsideClick && isUnfold && Input.GetMouseButtonDown(0) && !IsMouseInSweetband())
        {
            CloseSweetband();
        }
    }
    #endregion actions

    #region GUI
    void OnGUI()
    {
        GUISweetband();
        GUIDebug();
    }

    void GUISweetband()
    {
        GUI.skin = skin;
        // The object's z sets the GUI draw order; lower depth draws on top.
        GUI.depth = Mathf.RoundToInt(transform.position.z);

        GUI.BeginGroup(sweetbandArea);
        //BG
        GUI.DrawTexture(new Rect(0, 0, sweetbandArea.width, sweetbandArea.height), sweetbandTex);

        GUIArrow();

        GUISweetbandContent();
        

        GUI.EndGroup();
    }


    void GUIArrow()
    {
        Texture2D arrowTex = isUnfold ? arrowRight : arrowLeft;
        float arIconW = arrowTex.width - arrowMargin * 2;
        float arIconH = LanreTec.Math.GetHeightFromRatio(arIconW, arrowTex.width, arrowTex.height);

        GUI.DrawTexture(new Rect(folderAreaWidth / 2 - arIconW / 2, sweetbandArea.height / 2 - arIconH / 2, arIconW, arIconH), arrowTex);

        foldButtonArea = new Rect(0, 0, folderAreaWidth, sweetbandArea.height);


        // A press on the handle starts a drag and saves the fold state from before it, which the
        // button below toggles from.
        if (Event.current.type == EventType.MouseDown && foldButtonArea.Contains(Event.current.mousePosition))
        {
            beforeUnfold = isUnfold;
            dragSweetband = true;
            mouseClickDiff = Input.mousePosition - new Vector3(sweetbandArea.x, sweetbandArea.y);
        }
        else if (dragSweetband && !Input.GetMouseButton(0))
        {
            // On release the panel snaps open if the cursor last moved left and closed if it last
            // moved right.
            dragSweetband = false;
            isFolding = true;
            isUnfold = lastMousePosition.x < lastMousePosition2.x;
        }

        if (dragSweetband)
        {
            sweetbandArea.x = Mathf.Clamp(Input.mousePosition.x - mouseClickDiff.x, Screen.width - sweetbandTex.width, Screen.width - folderAreaWidth);
        }

        // A click toggles from the state saved at press time, so a release over the handle acts as
        // a toggle even after a drag.
        if (GUI.Button(foldButtonArea, string.Empty, GUI.skin.GetStyle("NoImage")))
        {
            isFolding = true;
            this.isUnfold = !beforeUnfold;
        }

        if (Input.mousePosition.x != lastMousePosition.x)
        {
            lastMousePosition2 = lastMousePosition;
            lastMousePosition = Input.mousePosition;
        }
    }
    private void CloseSweetband()
    {
        isUnfold = false;
        isFolding = true;
    }

    private void OpenSweetband()
    {
        isUnfold = true;
        isFolding = true;
    }
    private void ToggleSweetband()
    {
        isFolding = true;
        isUnfold = !isUnfold;
    }

    bool beforeUnfold;

    public void AddItem(GameObject item)
    {
        // Unity names instances after their prefab followed by "(Clone)", so a placed object is
        // matched to its definition by that prefix; objects with no match are ignored.
        var _item = itemToPlace.FirstOrDefault(n => n.itemPlacedPrefab != null && item.name.StartsWith(n.itemPlacedPrefab.name + "("));
        if(_item != null)
        {
            AddItem(_item);
        }
    }

    public void AddItem(ItemDefLinks item)
    {
        if (!itemsToPlaceIndexed.ContainsKey(item))
        {
            itemsToPlaceIndexed.Add(item, 0);
        }
        itemsToPlaceIndexed[item]++;
    }

    ItemDefLinks itemDrag;

    void GUISweetbandContent()
    {
        GUIStyle styleContentText = GUI.skin.GetStyle("SweetbandContentText");
        GUIStyle styleContentCount = GUI.skin.GetStyle("SweetbandContentCounter");

        btStyle = GUI.skin.GetStyle("Button");

        contentArea = new Rect(foldButtonArea.width + contentMargin.x, contentMargin.y, sweetbandArea.width - foldButtonArea.width - contentMargin.x, sweetbandArea.height - contentMargin.y*2);
        GUI.BeginGroup(contentArea);

        // Sized once on the first draw: one square slot of content width per item, with room for
        // at least 4.
        if (panelContentElemList.width == 0)
        {
            panelContentElemList = new Rect(0, 0, contentArea.width, contentArea.width * Mathf.Max(4, itemsToPlaceIndexed.Count));
        }

        float bandWidth = panelContentElemList.width;

        GUI.BeginGroup(panelContentElemList);

        List<ItemDefLinks> items = new List<ItemDefLinks>(itemsToPlaceIndexed.Keys);
        int j = -1;
        foreach ( var _item in items)
        {
            // Zero-count items are skipped without advancing j, so the remaining buttons close up.
            if(itemsToPlaceIndexed[_item] == 0)
            {
                continue;
            }
            j++;
            btStyle.normal.background = _item.btTextureOut;
            btStyle.hover.background = btStyle.active.background = _item.btTextureOn;

            // Slot j is bandWidth high; the button's height comes from its texture and it is
            // centred vertically in the slot.
            Rect btPos = new Rect(0, bandWidth * j, bandWidth, 0);
            btPos.height = LanreTec.Math.GetHeightFromRatio(btPos.width, _item.btTextureOn.width, _item.btTextureOn.height);

            //center element
            btPos.y += (bandWidth - btPos.height) / 2;

            // mousePosition here is relative to the innermost group, matching btPos; a press arms
            // itemDrag and a release over the button cancels it.
            if (btPos.Contains(Event.current.mousePosition))
            {
                if(Event.current.type == EventType.MouseDown)
                {
                    itemDrag = _item;
                }
                else if(Event.current.type == EventType.MouseUp)
                {
                    itemDrag = null;
                }
            }

            if(GUI.Button(btPos, string.Empty, btStyle) )
            {
                // A plain click spawns only when the ItemModifier has nothing selected.
                if(itemModifierItem != null)
                {
                    Debug.Log("ItemModifierItem : " + itemModifierItem.name);
                    ItemModifier itemMod = itemModifierItem.GetComponent<ItemModifier>();

                    if(itemMod.GetSelectedItem() == null)
                    {
                        CreateItem(_item);
                        CloseSweetband();
                    }
                }
                
            }

            Rect infoPos = new Rect(btPos.x, btPos.y + btPos.height, btPos.width, btPos.height);
            GUI.Label(infoPos, _item.inGameName, styleContentText);

            // The count box sits 16 px in from the slot's right edge.
            Rect elemCountPos = new Rect(btPos.x + btPos.width - 48, btPos.y, 32, 32);
            GUI.Box(elemCountPos, itemsToPlaceIndexed[_item].ToString(), styleContentCount);
        }

        GUI.EndGroup();

        GUI.EndGroup();
    }

    void GUIDebug()
    {
        if (!debugMode)
        {
            return;
        }

        if (debugFoldAreaTex == null)
        {
            debugFoldAreaTex = LanreTec.Unity.CreateColoredTexture(new Color(0, 1, 0, 0.25f));
        }

        if(debugContentAreaTex == null)
        {
            debugContentAreaTex = LanreTec.Unity.CreateColoredTexture(new Color(1, 0, 0, 0.25f));
        }

        // Green marks the handle strip and red the content area, both in panel coordinates.
        GUI.BeginGroup(sweetbandArea);
        GUI.DrawTexture(foldButtonArea, debugFoldAreaTex);
        GUI.DrawTexture(contentArea, debugContentAreaTex);
        GUI.EndGroup();
    }
    #endregion GUI

    private Vector3 GetCurrentMousePosition()
    {
        // The depth is the camera's distance to the z = 0 plane, so with the camera at z = -10
        // facing +z the item lands at z = 0.
        return Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, -Camera.main.transform.position.z));
    }
}
