/*
 * Drives a recycled scrolling list of strings used as the language drop-down. m_NowClickID holds
 * the selected index as an ENUM_LanguageType value, so list order has to match that enum.
 * CustomizeListObject fills each recycled slot and highlights the one at m_NowClickID. A click
 * finds the slot among the cached items, turns it into a data index, writes that back to GUIOption
 * and closes the drop-down.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ScrollListDynamicListController : DynamicListController
{
    public int m_NowClickID
    {
        get;
        private set;
    }

    public void InitNowClickID()
    {
        // The enum value is taken as the list index.
        this.m_NowClickID = (int)Singleton<GUIOption>.instance.LanguageType;
    }
    
    public void SetListToShow( List<string> list )
    {
        this.m_DataToShow = list;

        // An empty list sets -1 so no slot is highlighted; an out-of-range index falls back to 0,
        // so with 3 items an index of 5 becomes 0.
        if( m_DataToShow.Count == 0 )
        {
            m_NowClickID = -1;
        }
        else if( m_NowClickID < 0 || m_NowClickID >= m_DataToShow.Count )
        {
            m_NowClickID = 0;
        }
    }

    public tk2dSprite m_ArrowTop;
    public tk2dSprite m_ArrowBottom;
    public tk2dUIMask m_MaskButtom;
    public tk2dSlicedSprite m_ScrollBarBG;

    List<string> m_DataToShow;


    public override void CreateListGraphics()
    {
        base.CreateListGraphics();

        foreach (Transform a in this.m_UnusedContentItems)
        {
            cUI_ScrollDownMenuSlot a2 = a.GetComponent<cUI_ScrollDownMenuSlot>();
            a2.SetSelected(false);
            // Each slot is hooked up once here; slots are recycled later, not created again.
            a2.m_BG_Button.OnClickUIItem += this.OnClickSlot;

        }

        Vector3 itemSize = m_SlotRefObj.GetComponent<BoxCollider>().size;
        float slotHeight = itemSize.y;
        
    }

    protected override void CustomizeListObject(Transform contentRoot, int itemId)
    {
        base.CustomizeListObject(contentRoot, itemId);

        var btn = contentRoot.gameObject.GetComponent<cUI_ScrollDownMenuSlot>();

        btn.SetData(m_DataToShow[itemId]);

        // Recycled slots are re-customized, so the highlight is set in both directions here to
        // clear stale state.
        if (itemId == m_NowClickID)
        {
            btn.SetSelected(true);
        }
        else
        {
            btn.SetSelected(false);
        }
    }

    protected override void ClearListObject(Transform contentRoot)
    {
        base.ClearListObject(contentRoot);
    }

    public override void UpdateListGraphics()
    {
        base.UpdateListGraphics();

        m_ArrowTop.gameObject.SetActive(true);
        m_ArrowBottom.gameObject.SetActive(true);

        // Both arrows show by default; content that fits hides both, and at the top (Value 0) or
        // bottom (Value 1) only that end's arrow is hidden.
        if (m_ScrollableArea.ContentLength <= m_ScrollableArea.VisibleAreaLength)
        {
            m_ArrowTop.gameObject.SetActive(false);
            m_ArrowBottom.gameObject.SetActive(false);
        }
        else if (m_ScrollableArea.Value <= 0)
        {
            m_ArrowTop.gameObject.SetActive(false);
        }
        else if (m_ScrollableArea.Value >= 1)
        {
            m_ArrowBottom.gameObject.SetActive(false);
        }
    }

    public override int GetDisplayDataCount()
    {
        return m_DataToShow.Count;
    }

    public void OnClickSlot( tk2dUIItem uiItem )
    {
        foreach (Transform a in this.m_CachedContentItems)
        {
            var btn = a.GetComponent<cUI_ScrollDownMenuSlot>();
            btn.SetSelected(false);
        }
        
        // IsChildOf also returns true for the same transform, so this finds the cached slot that
        // is the clicked button or lies under it.
        int clicked = m_CachedContentItems.FindIndex( ( x ) => { return x.IsChildOf( uiItem.transform ); } );

        var checkbox = m_CachedContentItems[clicked].GetComponent<cUI_ScrollDownMenuSlot>();

        checkbox.SetSelected(true);

        // Cached items cover only the visible window: with m_FirstCachedItem 4 and the third
        // cached slot clicked (index 2), the selection becomes 6.
        this.m_NowClickID = this.m_FirstCachedItem + clicked;

        Singleton<GUIOption>.instance.LanguageType = (ENUM_LanguageType)this.m_NowClickID;

        Singleton<GUIOption>.instance.m_LanguageScrollDownMenu.ShowList(false);
    }
    
    /// <summary>
    /// Makes the visible area taller by adjustY: the bottom arrow and bottom mask move down by it,
    /// and the scroll bar's x dimension, the visible length and the collider height each grow by
    /// it; with adjustY 40 each changes by 40.
    /// </summary>
    public void AdjustYPosition( float adjustY )
    {
        var bottomPos = m_ArrowBottom.transform.localPosition;
        bottomPos.y -= adjustY;
        m_ArrowBottom.transform.localPosition = bottomPos;

        bottomPos = m_MaskButtom.transform.localPosition;
        bottomPos.y -= adjustY;
        m_MaskButtom.transform.localPosition = bottomPos;

        Vector2 size = m_ScrollBarBG.dimensions;
        size.x += adjustY;
        m_ScrollBarBG.dimensions = size;

        m_ScrollableArea.VisibleAreaLength += adjustY;

        var newSize = m_ScrollableArea.GetComponent<BoxCollider>().size;
        newSize.y += adjustY;

        m_ScrollableArea.GetComponent<BoxCollider>().size = newSize;
    }
}
