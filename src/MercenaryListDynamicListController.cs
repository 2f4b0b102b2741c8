/*
 * Feeds mercenary entries into a pooled, scrollable list and tracks which entry the player picked.
 * m_DisplayData is the sorted list supplied by GUIMercenaryListMenu, and the base
 * DynamicListController calls CustomizeListObject to fill each visible slot from it. m_NowClickID
 * indexes m_DisplayData, not the slots, so highlighting is redone whenever a slot is refilled.
 * Clicks, drags and drops on slot buttons update the selection, the menu's add button, or the
 * GUIExchangeInfo drag state.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MercenaryListDynamicListController : DynamicListController
{
    public tk2dSprite m_Arrow_L;
    public tk2dSprite m_Arrow_R;

    /// <summary>
    /// Every slot created by CreateListGraphics, in creation order; its size does not follow the
    /// data count.
    /// </summary>
    public List<cUI_GuildMercenaryListSlot> m_SlotList = new List<cUI_GuildMercenaryListSlot>();
    public List<MercenaryData> m_DisplayData = new List<MercenaryData>();

    List<int> m_TipCitizenList = new List<int>();

    /// <summary>
    /// Index into m_DisplayData of the picked entry, or -1 when nothing has been picked.
    /// </summary>
    public int m_NowClickID { get; private set; }
    public int m_NowClickRoleDBID { get; private set; }
    public MercenaryListDynamicListController()
    {
        m_NowClickID = -1;
        m_NowClickRoleDBID = -1;
    }

    /// <summary>
    /// Does nothing on empty data; otherwise resets an out-of-range pick to entry 0 and stores that
    /// entry's role id.
    /// </summary>
    public void InitCitizenGUID()
    {
        if (m_DisplayData == null || m_DisplayData.Count == 0)
            return;

        if (m_NowClickID < 0 || m_NowClickID >= m_DisplayData.Count)
            m_NowClickID = 0;

        MercenaryData data = m_DisplayData[m_NowClickID];

        if (data == null)
            return;

        m_NowClickRoleDBID = data.roleDBID;

    }

    public override int GetDisplayDataCount()
    {
        return m_DisplayData.Count;
    }

    public override void CreateListGraphics()
    {
        base.CreateListGraphics();

        // Hooks click, drag and drop once for each pooled slot, right after the base class creates
        // them.
        foreach (Transform createdObj in m_UnusedContentItems)
        {
            cUI_GuildMercenaryListSlot obj = createdObj.GetComponent<cUI_GuildMercenaryListSlot>();
            obj.m_ItemButton.OnClickUIItem += OnSlotButtonClick;
            obj.m_ItemButton.OnDragUIItem += OnSlotButtonDrag;
            obj.m_ItemButton.OnDropUIItem += OnSlotButtonDrop;
            m_SlotList.Add(obj);
        }
    }

    public override void UpdateListGraphics()
    {
        base.UpdateListGraphics();

        m_Arrow_L.gameObject.SetActive(true);
        m_Arrow_R.gameObject.SetActive(true);

        // Both arrows are hidden when the content fits. Otherwise the left arrow is hidden at the
        // start (Value 0 or less) and the right at the end (Value 1 or more), and both show in
        // between.
        if (m_ScrollableArea.ContentLength <= m_ScrollableArea.VisibleAreaLength)
        {
            m_Arrow_L.gameObject.SetActive(false);
            m_Arrow_R.gameObject.SetActive(false);
        }
        else if (m_ScrollableArea.Value <= 0)
        {
            m_Arrow_L.gameObject.SetActive(false);
        }
        else if (m_ScrollableArea.Value >= 1)
        {
            m_Arrow_R.gameObject.SetActive(false);
        }
    }

    protected override void CustomizeListObject(Transform contentRoot, int itemId)
    {
        base.CustomizeListObject(contentRoot, itemId);

        cUI_GuildMercenaryListSlot slotComponent = contentRoot.gameObject.GetComponent<cUI_GuildMercenaryListSlot>();
        slotComponent.SetData(m_DisplayData[itemId]);

        // This slot is cleared each time it is filled, and then highlighted again only if it shows
        // the selected data index, because pooled slots get reused for other entries.
        slotComponent.m_SelectContent.SetActive(false);

        if (m_NowClickID != -1)
        {

            // Looks up this content root in m_SlotList, because a pooled root's position there is
            // not its data index.
            int slotId = m_SlotList.FindIndex(r => r.transform.Equals(contentRoot));

            if (itemId == m_NowClickID && slotId >= 0)
                m_SlotList[slotId].m_SelectContent.SetActive(true);
        }
    }

    protected override void ClearListObject(Transform contentRoot)
    {
    }


    public void UnselectAll()
    {
        foreach (cUI_GuildMercenaryListSlot slot in m_SlotList)
            slot.m_SelectContent.SetActive(false);
    }

    /// <summary>
    /// Resets the index only when it is past the end, then highlights at most one slot.
    /// </summary>
    public void RefreshSelectContent()
    {
        if (m_DisplayData == null || m_DisplayData.Count == 0)
            return;

        if (m_NowClickID >= m_DisplayData.Count)
            m_NowClickID = 0;

        MercenaryData data = m_DisplayData[m_NowClickID];

        if (data == null)
            return;

        int slotId;
        // Matches the slot by role id rather than by position, because a pooled slot shows
        // whichever entry was last written into it.
        slotId = m_SlotList.FindIndex(r => r.m_roleDBID.Equals(data.roleDBID));

        if (slotId < 0 || slotId >= m_SlotList.Count)
            return;

        UnselectAll();
        m_SlotList[slotId].m_SelectContent.SetActive(true);
    }

    private void OnSlotButtonClick(tk2dUIItem uiItem)
    {
        int i = 0;
        int cachedContentItemIndex = -1;
        // Finds which cached content item holds the clicked button; adding m_FirstCachedItem turns
        // that position into a data index, so first cached entry 4 and position 2 give entry 6.
        foreach (Transform item in m_CachedContentItems)
        {
            if (uiItem.transform.IsChildOf(item))
            {
                cachedContentItemIndex = i;
                break;
            }

            i++;
        }

        m_NowClickID = m_FirstCachedItem + cachedContentItemIndex;

        if (m_NowClickID < 0 || m_NowClickID >= m_DisplayData.Count)
        {
            return;
        }

        MercenaryData data = m_DisplayData[m_NowClickID];
        if (data == null)
            return;

        m_NowClickRoleDBID = data.roleDBID;

        RefreshSelectContent();

        // The add button pulses only while it is visible in the hierarchy.
        if(Singleton<GUIMercenaryListMenu>.instance.m_AddButton.gameObject.activeInHierarchy)
            Singleton<GUIMercenaryListMenu>.instance.ScalemAddButton();

    }


    private void OnSlotButtonDrag(tk2dUIItem uiItem)
    {
        int i = 0;
        int cachedContentItemIndex = -1;
        foreach (Transform item in m_CachedContentItems)
        {
            if (uiItem.transform.IsChildOf(item))
            {
                cachedContentItemIndex = i;
                break;
            }

            i++;
        }

        // Dragging leaves the selection unchanged and passes the role id and data index to
        // GUIExchangeInfo.
        int nowClickID = m_FirstCachedItem + cachedContentItemIndex;

        if (nowClickID < 0 || nowClickID >= m_DisplayData.Count)
        {
            return;
        }

        MercenaryData data = m_DisplayData[nowClickID];
        if (data == null)
            return;

        S_ExchangeData tmpData = new S_ExchangeData();
        tmpData.m_From_type = ENUM_EXCHANGE_TYPE.MERCENARY_LIST;
        tmpData.m_RoleDBID = data.roleDBID;
        tmpData.m_SlotID = nowClickID;

        if (Singleton<GUIExchangeInfo>.instance != null)
            Singleton<GUIExchangeInfo>.instance.Drag(tmpData);
    }

    private void OnSlotButtonDrop(tk2dUIItem uiItem)
    {
        // Ignores drops when no drag is in progress; both remaining branches end the drag the same
        // way.
        if (Singleton<GUIExchangeInfo>.instance.m_Info.m_From_type == ENUM_EXCHANGE_TYPE.NULL)
            return;

        if (uiItem == null)
        {
            Singleton<GUIExchangeInfo>.instance.Drop();
            return;
        }

        Singleton<GUIExchangeInfo>.instance.Drop();

    }

    public int GetNowClickMercenaryRoleDBID()
    {
        // Returns the picked entry's role id, or -1 when nothing has been picked.
        int result = -1;

        if (m_NowClickID != -1)
        {
            result = m_DisplayData[m_NowClickID].roleDBID;
        }

        return result;
    }
}
