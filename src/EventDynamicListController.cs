/*
 * Drives a scrolling list of event slots. SetListToShow supplies the data and keeps the selection
 * in range, CustomizeListObject fills each visible slot and marks the selected one, and slot
 * clicks are mapped back to a data index and passed to m_CallBackFunc. Only a window of slots
 * exists at a time, so both click handling and CheckIfShowNew compute a data index as a position
 * in m_CachedContentItems plus m_FirstCachedItem.
 */
using UnityEngine;

using System.Collections.Generic;

using System;

[Serializable]
public class EventDynamicListController : DynamicListController
{
    public tk2dSprite m_ArrowTop;
    public tk2dSprite m_ArrowBottom;
    // 控制項的 callback function
    public Action<int> m_CallBackFunc;
    /// <summary>
    /// Data behind the list; GetDisplayDataCount and every slot lookup read it, so SetListToShow
    /// must run before the list is drawn.
    /// </summary>
    private List<EventSlotData> m_DataToShow;

    public EventDynamicListController()
    {
        m_NowClickID = 0;
    }

    /// <summary>
    /// Data index of the selected slot, or -1 when the list is empty; it starts at 0 and survives
    /// new lists while still in range.
    /// </summary>
    public int m_NowClickID { get; private set; }

    public void SetListToShow(List<EventSlotData> list)
    {
        m_DataToShow = list;

        // Example: a selection of 4 with a new 3-item list resets to 0, a selection of 1 is kept,
        // and an empty list gives -1.
        if (m_DataToShow.Count == 0)
            m_NowClickID = -1;
        else if (m_NowClickID < 0 || m_NowClickID >= m_DataToShow.Count )
            m_NowClickID = 0;
    }

    public override void CreateListGraphics()
    {
        base.CreateListGraphics();

        foreach (Transform content in m_UnusedContentItems)
        {
            cUI_EventListSlot slot = content.GetComponent<cUI_EventListSlot>();
            // 登錄 callback 
            slot.m_ItemButton.OnClickUIItem += OnSlotButtonClick;
        }
    }

    protected override void CustomizeListObject(Transform contentRoot, int itemId)
    {
        base.CustomizeListObject(contentRoot, itemId);
        cUI_EventListSlot slot = contentRoot.gameObject.GetComponent<cUI_EventListSlot>();
        slot.SetData( m_DataToShow[ itemId ]);

        if (itemId == m_NowClickID)
        {
            slot.SetSelected(true);
        }
        else
        {
            slot.SetSelected(false);
        }        
    }

    protected override void ClearListObject(Transform contentRoot)
    {
        base.ClearListObject(contentRoot);

        // Do nothing
    }

    public override void UpdateListGraphics()
    {
        base.UpdateListGraphics();

        // 處理 Arrow 
        m_ArrowTop.gameObject.SetActive(true);
        m_ArrowBottom.gameObject.SetActive(true);

        // Content that fits needs no arrows; otherwise Value 0 means scrolled to the start and 1
        // to the end, hiding only that edge's arrow.
        if (m_ScrollableArea.ContentLength <= m_ScrollableArea.VisibleAreaLength)
        {
            m_ArrowTop.gameObject.SetActive(false);
            m_ArrowBottom.gameObject.SetActive(false);
        }
        else if (m_ScrollableArea.Value <= 0.0f)
        {
            m_ArrowTop.gameObject.SetActive(false);
        }
        else if (m_ScrollableArea.Value >= 1.0f)
        {
            m_ArrowBottom.gameObject.SetActive(false);
        }
    }

    public override int GetDisplayDataCount()
    {
        return m_DataToShow.Count;
    }

    //-------------[ Call Back function ]-------------

    // 按下按鈕，選擇活動
    public void OnSlotButtonClick(tk2dUIItem uiItem)
    {
        // 找出是哪一個 slot
        int tmpcnt = 0;
        int i = -1;

        // Every visible slot is deselected; the clicked one is not re-marked here, so its
        // highlight appears once the slot is customized again.
        foreach (Transform content in m_CachedContentItems)
        {
            cUI_EventListSlot tmpslot = content.GetComponent<cUI_EventListSlot>();
            tmpslot.SetSelected(false);
        }

        foreach (Transform content in m_CachedContentItems)
        {
            if (uiItem.transform.IsChildOf(content))
            {
                i = tmpcnt;
                break;
            }
            ++tmpcnt;
        }

        // Example: m_FirstCachedItem 4 and a click in the third cached slot (i = 2) give data
        // index 6; a click matched by no slot leaves i at -1.
        m_NowClickID = i + m_FirstCachedItem;

        if (m_NowClickID < 0 || m_NowClickID >= m_DataToShow.Count)
        {
            return;
        }

        m_CallBackFunc( m_NowClickID );
    }

    public void CheckIfShowNew( tk2dUIScrollableArea scrollableArea )
    {
        Bounds slotAreaBound = scrollableArea.gameObject.GetComponent<BoxCollider>().bounds;
        int tmpcnt = 0;
        foreach (Transform content in m_CachedContentItems)
        {
            // 根據 cnt 找到 slot data
            EventSlotData tmpslotdata = m_DataToShow[tmpcnt + m_FirstCachedItem];
            // 如果 new 就消除
            if (Project2App.instance.m_GameDataManager.m_GameSystemData.CheckIfNewEvent(tmpslotdata.m_TmpID))
            {
                // The Background position is moved onto the collider's depth so only its x and y
                // decide whether it lies inside the scroll area.
                Transform tmparea = content.FindChild("Background").transform;
                Vector3 tmppos = new Vector3(tmparea.position.x, tmparea.position.y, slotAreaBound.center.z);
                if (slotAreaBound.Contains(tmppos))
                {
                    // 呼叫消除
                    Project2App.instance.m_GameDataManager.m_GameSystemData.AddNewEvent(tmpslotdata.m_TmpID, tmpslotdata.m_EndTime);
                    Project2App.instance.m_GameDataManager.SaveData();
                }
            }
            
            ++tmpcnt;
        }
    }

}
