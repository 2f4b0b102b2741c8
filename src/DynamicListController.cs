/*
 * Shows a long scrolling list with a small pool of slot objects copied from a template, so only
 * the data items near the visible window have a live slot. CreateListGraphics must run first: it
 * sets the item stride and pool size and fills the unused pool. UpdateListGraphics, which OnScroll
 * calls, then turns the scroll value into a range of data indices, resizes the content to fit the
 * data count, and moves slots between the unused pool and the cached list. The cached list holds
 * consecutive data indices starting at m_FirstCachedItem. Subclasses supply the data count and
 * fill each slot through CustomizeListObject and ClearListObject.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class DynamicListController
{
    public float m_SpacingX = 14;
    public float m_SpacingY = 14;

    /// <summary>
    /// Extra length added after the last item when the content length is computed from the data
    /// count.
    /// </summary>
    public float m_SpacingBuffer = 14;

    /// <summary>
    /// Item extent along the scroll axis plus that axis's spacing; UpdateListGraphics,
    /// CustomizeListObject and ScrollToIndex all rely on it, so it is only meaningful after
    /// CreateListGraphics.
    /// </summary>
    protected float m_ItemStride = 0;

    public bool m_Created = false;

    public tk2dUIScrollableArea m_ScrollableArea;

    public GameObject m_SlotRefObj;

    /// <summary>
    /// Active slots in display order; element k shows data index m_FirstCachedItem + k.
    /// </summary>
    protected List<Transform> m_CachedContentItems = new List<Transform>();

    /// <summary>
    /// Inactive slots waiting for reuse; slots are always taken from index 0.
    /// </summary>
    protected List<Transform> m_UnusedContentItems = new List<Transform>();

    /// <summary>
    /// Data index of the first cached slot, or -1 when none are cached, which makes the next update
    /// refill from scratch.
    /// </summary>
    protected int m_FirstCachedItem = -1;

    protected int m_MaxVisibleItems;

    /// <summary>
    /// Subclasses override this; with the base value of 0 the list shows no items.
    /// </summary>
    public virtual int GetDisplayDataCount()
    {
        return 0;
    }

    public float GetItemStride()
    {
        return m_ItemStride;
    }

    /// <summary>
    /// Returns every slot to the pool hidden and sorts the pool by name, so later reuse follows
    /// name order; the -1 below forces a full refill on the next update.
    /// </summary>
    public void ResetSlotByNameOrder()
    {
        // Cleanup current list
        for (int i = 0; i < m_CachedContentItems.Count; ++i)
        {
            m_UnusedContentItems.Add(m_CachedContentItems[i]);
        }
        m_CachedContentItems.Clear();

        for (int i = 0; i < m_UnusedContentItems.Count; ++i)
        {
            m_UnusedContentItems[i].gameObject.SetActive(false);
        }

        m_UnusedContentItems.Sort(delegate (Transform x, Transform y) 
        {
            return x.name.CompareTo(y.name);
        });

        m_FirstCachedItem = -1;
    }

    /// <summary>
    /// Single point through which every show or hide goes, so subclasses can change how visibility
    /// is toggled.
    /// </summary>
    protected virtual void DoSetActive(Transform t, bool state)
    {
        t.gameObject.SetActive(state);
    }

    public virtual void CreateListGraphics()
    {
        //prepare to create list controller
        DoSetActive(m_SlotRefObj.transform, false);

        // The template must carry a BoxCollider; its size gives the item extent used for the
        // stride.
        Vector3 itemSize = m_SlotRefObj.GetComponent<BoxCollider>().size;

        Vector3 originalPos = m_SlotRefObj.transform.localPosition;

        Vector3 currentPosition = new Vector3();

        // Horizontal lists lay items out to the right, all other axes lay them downward with
        // decreasing y.
        if (m_ScrollableArea.scrollAxes == tk2dUIScrollableArea.Axes.XAxis)
        {
            //scroll horizontaly
            m_ItemStride = itemSize.x + m_SpacingX;

            currentPosition.x = originalPos.x;
        }
        else
        {
            //scroll verticaly
            m_ItemStride = itemSize.y + m_SpacingY;

            currentPosition.y = originalPos.y;
        }
        currentPosition.z = originalPos.z;

        //Calculate maximum instance need to be creating
        m_MaxVisibleItems = Mathf.CeilToInt(m_ScrollableArea.VisibleAreaLength / m_ItemStride) + 1;
        // Pool size: a visible length of 300 and a stride of 64 give CeilToInt(4.69) + 1 = 6
        // slots, one extra to cover partly visible items at both edges.
        for (int i = 0; i < m_MaxVisibleItems; ++i)
        {
            GameObject myItem = UnityEngine.Object.Instantiate(m_SlotRefObj) as GameObject;
            myItem.transform.name = m_SlotRefObj.name + i;
            // Parenting to the content container makes the slots move with the scrolled content.
            myItem.transform.parent = m_ScrollableArea.contentContainer.transform;
            myItem.transform.localPosition = currentPosition;
            myItem.transform.localScale = new Vector3(1, 1, 1);
            DoSetActive(myItem.transform, false);

            m_UnusedContentItems.Add(myItem.transform);

            //change our position for next creating
            if (m_ScrollableArea.scrollAxes == tk2dUIScrollableArea.Axes.XAxis)
            {
                currentPosition.x += m_ItemStride;
            }
            else
            {
                currentPosition.y -= m_ItemStride;
            }
        }

        m_Created = true;
    }

    public virtual void UpdateListGraphics()
    {
        //0 calculate our preffered scroll bar value
        float preferredScrollBarValue = m_ScrollableArea.Value * (m_ScrollableArea.ContentLength - m_ScrollableArea.VisibleAreaLength);

        //1 calculate first left item index
        int firstLeftSlot = Mathf.FloorToInt(preferredScrollBarValue / m_ItemStride);

        // Offset example: Value 0.5, content 1000, visible 300 gives 350, and 350 / 64 floors to
        // slot 5; a negative offset is clamped to slot 0.
        if (firstLeftSlot < 0)
        {
            firstLeftSlot = 0;
        }

        //2 re-calculate our content length area based on this displayed data count
        float theoterticContentLength = GetDisplayDataCount() * m_ItemStride + m_SpacingBuffer;
        // Content length is rewritten only when the data count implies a different length.
        if (!Mathf.Approximately(theoterticContentLength, m_ScrollableArea.ContentLength))
        {
            // When all items fit in the view, scrolling resets and every slot goes back to the
            // pool, so the list is rebuilt from index 0.
            if (theoterticContentLength < m_ScrollableArea.VisibleAreaLength)
            {
                m_ScrollableArea.Value = 0;
                // cleanup current items
                for (int i = 0; i < m_CachedContentItems.Count; ++i)
                {
                    DoSetActive(m_CachedContentItems[i], false);
                    ClearListObject(m_CachedContentItems[i]);
                    m_UnusedContentItems.Add(m_CachedContentItems[i]);
                }

                m_CachedContentItems.Clear();
                m_FirstCachedItem = -1;
                firstLeftSlot = 0;
            }

            m_ScrollableArea.ContentLength = theoterticContentLength;
            if (m_ScrollableArea.ContentLength > 0)
            {
                if (Mathf.Approximately(m_ScrollableArea.ContentLength, m_ScrollableArea.VisibleAreaLength))
                {
                    m_ScrollableArea.Value = 0;
                }
                else
                {
                    // Rescales Value so the same pixel offset is kept under the new length; the
                    // equal-length case above sets 0 because this divisor would be zero.
                    m_ScrollableArea.Value = preferredScrollBarValue / (m_ScrollableArea.ContentLength - m_ScrollableArea.VisibleAreaLength);
                }
            }
        }

        //3 calculate last left item index that will be exist after update
        int lastLeftSlot = Mathf.Min(firstLeftSlot + m_MaxVisibleItems, GetDisplayDataCount());

        //3 if firstLeftSlot > mFirstCacheItem -> remove cached items that have index smaller than firstLeftSlot 
        while (m_FirstCachedItem >= 0 && m_FirstCachedItem < firstLeftSlot)
        {
            // Drops slots from the front while the first cached index lies before the first
            // visible one.
            m_FirstCachedItem += 1;
            //remove first cached items
            DoSetActive(m_CachedContentItems[0], false);
            ClearListObject(m_CachedContentItems[0]);
            m_UnusedContentItems.Add(m_CachedContentItems[0]);
            m_CachedContentItems.RemoveAt(0);

            if (m_CachedContentItems.Count == 0)
            {
                m_FirstCachedItem = -1;
            }
        }

        //5 remove last extra cached items
        while (m_FirstCachedItem >= 0 && m_FirstCachedItem + m_CachedContentItems.Count > lastLeftSlot)
        {
            // Drops slots from the back until the cached range ends at lastLeftSlot, which is
            // exclusive.
            try
            {
                DoSetActive(m_CachedContentItems[m_CachedContentItems.Count - 1], false);
            }
            catch (System.ArgumentOutOfRangeException ex)
            {
                // Logs the list state before rethrowing the exception.
                Debug.LogError(string.Format("m_FirstCachedItem:{0}", m_FirstCachedItem));
                Debug.LogError(string.Format("m_CachedContentItems.Count:{0}", m_CachedContentItems.Count));
                Debug.LogError(string.Format("m_CachedContentItems.Capacity:{0}", m_CachedContentItems.Capacity));
                Debug.LogError(string.Format("lastVisibleItem:{0}", lastLeftSlot));
                Debug.LogError(m_CachedContentItems);
                throw ex;
            }
            ClearListObject(m_CachedContentItems[m_CachedContentItems.Count - 1]);
            m_UnusedContentItems.Add(m_CachedContentItems[m_CachedContentItems.Count - 1]);
            m_CachedContentItems.RemoveAt(m_CachedContentItems.Count - 1);

            if (m_CachedContentItems.Count == 0)
            {
                m_FirstCachedItem = -1;
            }
        }

        // Nothing is cached, so the whole range is filled from the pool in order.
        if (m_FirstCachedItem < 0)
        {
            //this is the first time that we update our list
            m_FirstCachedItem = firstLeftSlot;

            for (int i = m_FirstCachedItem, len = Mathf.Min(m_FirstCachedItem + m_MaxVisibleItems, GetDisplayDataCount()); i < len; ++i)
            {
                Transform item = m_UnusedContentItems[0];
                m_CachedContentItems.Add(item);
                m_UnusedContentItems.RemoveAt(0);
                CustomizeListObject(item, i);
                DoSetActive(item, true);
            }
        }
        else
        {

            //6 if there are missing leftward item, add as many missing leftward item
            while (m_FirstCachedItem > firstLeftSlot)
            {
                // Prepends earlier indices one by one so the cached range stays contiguous.
                m_FirstCachedItem -= 1;

                Transform item = m_UnusedContentItems[0];
                m_UnusedContentItems.RemoveAt(0);
                m_CachedContentItems.Insert(0, item);
                CustomizeListObject(item, m_FirstCachedItem);
                DoSetActive(item, true);
            }



            //7 if there are missing rightward item, add as many missing rightward item
            while (m_FirstCachedItem + m_CachedContentItems.Count < lastLeftSlot)
            {
                // Appends later indices until the cached range reaches lastLeftSlot.
                Transform item = m_UnusedContentItems[0];
                m_UnusedContentItems.RemoveAt(0);
                CustomizeListObject(item, m_FirstCachedItem + m_CachedContentItems.Count);
                m_CachedContentItems.Add(item);

                DoSetActive(item, true);
            }
        }
    }

    /// <summary>
    /// Refills each cached slot with its current index, for when the data changes without a scroll.
    /// </summary>
    public virtual void RefreshAllListObject()
    {
        int j = 0;

        foreach (Transform itemTransform in m_CachedContentItems)
        {
            int currentItemId = (m_FirstCachedItem + j);

            CustomizeListObject(itemTransform, currentItemId);

            j++;
        }
    }

    /// <summary>
    /// Places a slot at the template position shifted by itemId strides, keeping the slot's own z;
    /// for example itemId 3 with stride 64 in a vertical list gives y = template y - 192.
    /// </summary>
    protected virtual void CustomizeListObject(Transform contentRoot, int itemId)
    {
        Vector3 currentPosition = new Vector3();

        currentPosition = m_SlotRefObj.transform.localPosition;

        if (m_ScrollableArea.scrollAxes == tk2dUIScrollableArea.Axes.XAxis)
        {
            //scroll horizontaly
            currentPosition.x += itemId * m_ItemStride;
        }
        else
        {
            //scroll verticaly
            currentPosition.y -= itemId * m_ItemStride;
        }
        currentPosition.z = contentRoot.localPosition.z;

        contentRoot.localPosition = currentPosition;
    }

    /// <summary>
    /// This will be called then list object will be cached
    /// </summary>
    protected virtual void ClearListObject(Transform contentRoot)
    {
    }

    /// <summary>
    /// Callback for the scrollable area's scroll event; it recomputes which slots are shown.
    /// </summary>
    public virtual void OnScroll(tk2dUIScrollableArea scrollableArea)
    {
        UpdateListGraphics();
    }

    public void ScrollToIndex(int index)
    {
        // Aims to centre the item: index 10, stride 64, visible 300, content 1000 gives 640 - 150
        // = 490, then 490 / 700 = 0.7; the result is not clamped here.
        float scrollToValue = index * m_ItemStride;

        // Whole pixel parts are compared, so any content that fits the view scrolls to 0.
        if (Mathf.Approximately(m_ScrollableArea.ContentLength, m_ScrollableArea.VisibleAreaLength)
            || ((int)m_ScrollableArea.ContentLength < (int)m_ScrollableArea.VisibleAreaLength))
        {
            m_ScrollableArea.Value = 0;
        }
        else
        {
            scrollToValue -= ((m_ScrollableArea.VisibleAreaLength / m_ItemStride) / 2f) * m_ItemStride;
            m_ScrollableArea.Value = scrollToValue / (m_ScrollableArea.ContentLength - m_ScrollableArea.VisibleAreaLength);
        }
    }
}
