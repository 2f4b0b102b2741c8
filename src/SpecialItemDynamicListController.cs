/*
 * Shows the special item-mall entries in a scrolling list and tracks which entry is selected. The
 * base list controller creates the pooled content items. CreateListGraphics hooks up each item's
 * button and records its slot, CustomizeListObject fills a slot whenever it shows a data index,
 * and UpdateListGraphics shows or hides the scroll arrows. A click maps the pressed cached item
 * back to a data index through m_FirstCachedItem, stores it in m_NowClickID, moves the highlight
 * and asks GUIItemMall to scale its button.
 */
using UnityEngine ;
using System.Collections.Generic ;


[System.Serializable]
public class SpecialItemDynamicListController : DynamicListController
{
	#region Data
	
	public tk2dSprite m_Arrow_L;
	public tk2dSprite m_Arrow_R;
	
	/// <summary>
	/// Slots are kept in the order the pooled items were found. Other methods find a slot by its
	/// transform or by its type, not by its position in this list.
	/// </summary>
	public List<cUI_ItemMallSpecialItemSlot> m_SlotList = new List<cUI_ItemMallSpecialItemSlot>() ;
	public List<ItemMallSpecialItemData> m_DisplayData =new List<ItemMallSpecialItemData>();
	
	/// <summary>
	/// Index into m_DisplayData of the selected entry. It starts at 0, so the first entry is
	/// highlighted before any click.
	/// </summary>
	public int m_NowClickID {get; private set;}
	public int m_NowClickGUID{get;private set;}
	
	#endregion
	
	#region Function
	
	public SpecialItemDynamicListController()
	{
		m_NowClickID = 0;
		m_NowClickGUID = -1;

		// Field initializers run before this body, so m_DisplayData already exists when it is
		// filled here.
		InitDisplayData();
	}
	
	public void InitClickGUID()
	{
		if(null == m_DisplayData || m_DisplayData.Count == 0)
		{
			return ;
		}
		if(m_NowClickID >= m_DisplayData.Count)
		{
			m_NowClickID = 0;
		}
		m_NowClickGUID = -1;
	}

	public void InitDisplayData()
	{
		// Runs for i = 1 to 4 and gives four entries with types 1 to 4. For i = 1 the name is
		// string 1432 and the description is string 1442. Entries are appended, so a second call
		// adds four more.
		for( int i = 1 ; i < 5 ; ++i)
		{
			ItemMallSpecialItemData data = new ItemMallSpecialItemData() ;
			data.m_Type = i ;
			data.m_Name = GameDataDB.StrID(1431 + i);
			data.m_Description = GameDataDB.StrID(1441 + i);		
			m_DisplayData.Add(data);
		}//for
	}


	public override int GetDisplayDataCount()
	{
		return m_DisplayData.Count ;
	}

	public override void CreateListGraphics()
	{
		base.CreateListGraphics();

		int unusedContentItemsCount = 0;
		// Depends on the base call having filled m_UnusedContentItems. Each item must carry a
		// cUI_ItemMallSpecialItemSlot, and its button is routed to OnSlotButtonClick.
		foreach (Transform contentItem in this.m_UnusedContentItems)
		{
			cUI_ItemMallSpecialItemSlot slot = contentItem.GetComponent<cUI_ItemMallSpecialItemSlot>();

			slot.m_ItemButton.OnClickUIItem += OnSlotButtonClick;
			
			m_SlotList.Add(slot);
			unusedContentItemsCount++;
		}

	}

	protected override void CustomizeListObject( Transform contentRoot , int itemId )
	{
		base.CustomizeListObject(contentRoot,itemId);

		// Pooled items are reused for different indices, so the slot is found by its transform. A
		// root that CreateListGraphics did not record is skipped.
		int index = m_SlotList.FindIndex(r => r.transform.Equals(contentRoot));
		if(index < 0)
		{
			return ;
		}

		m_SlotList[index].SetData(m_DisplayData[itemId]);
		// The highlight is cleared first because a recycled slot may still show the previous
		// selection.
		m_SlotList[index].m_SelectContent.SetActive(false);

		//setup select status
		if(  m_NowClickID != -1  && itemId == m_NowClickID)
		{
			m_SlotList[index].m_SelectContent.SetActive(true);
		}


	}//CustomizeListObject




	public override void UpdateListGraphics()
	{
		base.UpdateListGraphics();

		m_Arrow_L.gameObject.SetActive(true);
		m_Arrow_R.gameObject.SetActive(true);

		// When all content fits, both arrows are hidden. Otherwise the left arrow hides at the
		// start (Value <= 0), the right arrow hides at the end (Value >= 1), and both stay visible
		// in between.
		if(m_ScrollableArea.ContentLength <= m_ScrollableArea.VisibleAreaLength)
		{
			m_Arrow_L.gameObject.SetActive(false);
			m_Arrow_R.gameObject.SetActive(false);
		}
		else
		{
			if(m_ScrollableArea.Value <= 0.0f)
			{
				m_Arrow_L.gameObject.SetActive(false);
				return ;
			}
			if(m_ScrollableArea.Value >= 1.0f)
			{
				m_Arrow_R.gameObject.SetActive(false);
				return ;
			}
		}
	}//UpdateListGraphics
	#region internal method
	
	public void SetClickIndex(int index)
	{
		m_NowClickID = index;
		// Scroll position grows with the index. With four entries, index 0 gives 0.25, index 1
		// gives 0.5 and index 3 gives 1.0.
		m_ScrollableArea.Value = (float)(index + 1) / (float)m_DisplayData.Count;
	}
	
	
	void RefreshSelectContent()
	{
		if(null == m_DisplayData || m_DisplayData.Count == 0)
		{
			return ;
		}
		// An out-of-range index falls back to the first entry instead of indexing past the list.
		if(m_NowClickID >= m_DisplayData.Count)
		{
			m_NowClickID = 0;
		}
		
		ItemMallSpecialItemData itemData = m_DisplayData[m_NowClickID];
		if(null == itemData)
		{
			Mit2DUtility.DebugErrorLogForUnityEditor("RefreshSelectContent - Get data error!");
			return ;
		}
		
		
		// The slot is matched by the entry's type, not by list position.
		int slotIndex = m_SlotList.FindIndex( r => r.m_Type.Equals(itemData.m_Type) );
		if( slotIndex < 0 || slotIndex >= m_SlotList.Count )
		{
			Mit2DUtility.DebugErrorLogForUnityEditor("RefreshSelectContent - Can't find slot");	
			return ;
		}
		
		// All highlights are cleared first so that only one slot ends up selected.
		foreach( cUI_ItemMallSpecialItemSlot slot in m_SlotList)
		{
			slot.m_SelectContent.SetActive(false);
		}
		m_SlotList[slotIndex].m_SelectContent.SetActive(true);

		
	}
	
	#endregion
	
	
	protected void OnSlotButtonClick( tk2dUIItem  uiItem )
	{		
		int slotIndex = 0;
		int clickedId = -1;
		// Cached items are walked in order, and the position of the one containing the clicked
		// button is added to m_FirstCachedItem. Example: with m_FirstCachedItem 2 and the third
		// cached item clicked, the index is 2 + 2 = 4, which RefreshSelectContent resets to 0 when
		// there are four entries. If no item matches, clickedId stays -1.
		foreach (Transform cachedContentItem in m_CachedContentItems)
		{

			if( uiItem.transform.IsChildOf(cachedContentItem) )
			{
				clickedId = slotIndex ;
				break;
			}
			slotIndex++;
		}
		m_NowClickID = m_FirstCachedItem + clickedId ;
		RefreshSelectContent();
		Singleton<GUIItemMall>.instance.ScaleButton();
	}

	public string GetDescription()
	{
		// m_NowClickID must already be a valid index here. Only InitClickGUID and
		// RefreshSelectContent clamp it.
		return m_DisplayData[m_NowClickID].m_Description;
	}

	
	
	#endregion
	
	

	
	
	
	

}
