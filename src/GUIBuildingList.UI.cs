/*
 * Drives the scrolling building list. A nested controller turns pooled content items into
 * cUI_BuildingListSlot wrappers, fills them from m_DisplayData as the DynamicListController base
 * recycles rows, and tracks which data row the player has picked. m_NowClickID is an index into
 * m_DisplayData, while m_NowClickBuildingGUID is the picked building's guid and stays -1 until a
 * row is resolved. CreateListGraphics must run before any customize, clear or click callback,
 * because those callbacks look slots up in m_SlotList. A slot click updates the selection, the
 * highlight and the info-and-upgrade panel, then pulses the outer menu's buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[PrefabAttribute("Prefabs/HUD/Menu/BuildingListMenu")]
public partial class GUIBuildingList : Singleton<GUIBuildingList>
{
	public tk2dUIItem m_CloseButton;
	public GameObject m_InputMaskCollider;					
	public tk2dUIItem m_MoreSortButton;						
	public tk2dUIItem m_GoButton;
	public tk2dUIItem m_InfoButton;
	
	public tk2dSlicedSprite[] m_StatusSprite_L = new tk2dSlicedSprite[5];
	public tk2dSlicedSprite[] m_StatusSprite_R = new tk2dSlicedSprite[5];
	
	public TextMesh[] m_TagTextMeshGroup = new TextMesh[6];
	
	public TextMesh m_MoreSortText;
	public TextMesh m_GoText;
	public TextMesh m_InfoText;
	
	public tk2dUIToggleButtonGroup m_TagToggleButtonGroup;
	
	public GameObject m_AttributeSortContent;				
	public TextMesh m_ReverseText;							
	public TextMesh[] m_AttributeText = new TextMesh[7];	
	public tk2dUIToggleButtonGroup m_ToggleButtonGroupSort; 
	public tk2dUIToggleControl m_ToggleControlAttributeReverse;
	
	public BuilingListDynamicListController m_BuilingListDynamicListController;
	
	[Serializable]
	public class BuilingListDynamicListController : DynamicListController
	{	
		/// <summary>
		/// One wrapper per pooled content item, filled in by CreateListGraphics; other methods find
		/// a slot by matching its base transform or its m_GUID.
		/// </summary>
		public List<cUI_BuildingListSlot> m_SlotList = new List<cUI_BuildingListSlot>();
		public List<S_BuildingData> m_DisplayData = new List<S_BuildingData>();
		
		public BuilingListDynamicListController()
		{
			m_NowClickID = 0;
			m_NowClickBuildingGUID = -1;
		}
		
		public int m_NowClickID { get; private set; }
		public int m_NowClickBuildingGUID { get; private set; }
		
		/// <summary>
		/// Negative IDs are ignored and the previous selection stays; no upper bound is checked
		/// here, but InitBuildingGUID and RefreshSelectContent fall back to row 0 when the index is
		/// past the end.
		/// </summary>
		public void SetNowClickID(int ClickID)
		{
			if(ClickID < 0)
			{
				return;
			}
			
			m_NowClickID = ClickID;
		}
		
		/// <summary>
		/// Turns the selected row index into a building guid; with empty data it returns early and
		/// the previous guid is kept.
		/// </summary>
		public void InitBuildingGUID()
		{
			if(m_DisplayData == null || m_DisplayData.Count == 0)
			{
				return;
			}
			
			if(m_NowClickID >= m_DisplayData.Count)
			{
				m_NowClickID = 0;
			}
			
			S_BuildingData tBuildingData = m_DisplayData[m_NowClickID];
			if(tBuildingData == null)
			{
				return;
			}
			
			m_NowClickBuildingGUID = tBuildingData.guid;
		}
		
		public override int GetDisplayDataCount()
		{
			return m_DisplayData.Count;
		}
		
		public override void CreateListGraphics()
		{	
			base.CreateListGraphics();
			
			int tSlotIndex = 0;
			foreach(Transform tContentItem in m_UnusedContentItems)
			{
				cUI_BuildingListSlot tSlot = new cUI_BuildingListSlot();
				// Each unused content item gets its own slot and click handler, so m_SlotList
				// holds one entry per pooled item.
				tSlot.Init(tContentItem.gameObject);
				
				tSlot.m_Base.OnClickUIItem += OnSlotButtonClick;
				
				m_SlotList.Add(tSlot);
				
				tSlotIndex++;
			}
		}
		
		protected override void CustomizeListObject(Transform contentRoot, int itemId)
		{
			base.CustomizeListObject(contentRoot, itemId);
			
			// Rows are recycled, so the slot is found by the transform the base class hands over
			// rather than by itemId.
			int tSlotIndex = m_SlotList.FindIndex(r=>r.m_Base.transform.Equals(contentRoot));
			if(tSlotIndex < 0)
			{
				return;
			}
			
			m_SlotList[tSlotIndex].SetData(m_DisplayData[itemId]);
			
			// The highlight is cleared first because a recycled slot may still show the selection
			// from the row it held before.
			m_SlotList[tSlotIndex].m_SelectContent.SetActive(false);
			
			if(m_NowClickID != -1 && itemId == m_NowClickID)
			{
				m_SlotList[tSlotIndex].m_SelectContent.SetActive(true);
			}
		}
		
		protected override void ClearListObject(Transform contentRoot)
		{
			base.ClearListObject(contentRoot);
			
			int tSlotIndex = m_SlotList.FindIndex(r=>r.m_Base.transform.Equals(contentRoot));
			if(tSlotIndex < 0)
			{
				return;
			}
			
			m_SlotList[tSlotIndex].SetEmpty();
		}
		
		public void RefreshSelectContent()
		{
			if(m_DisplayData == null || m_DisplayData.Count == 0)
			{
				return;
			}
			
			if(m_NowClickID >= m_DisplayData.Count)
			{
				m_NowClickID = 0;
			}
			
			S_BuildingData pBuildingData = m_DisplayData[m_NowClickID];
			if(pBuildingData == null)
			{
				return;
			}
			
			// Matches on guid, not row index, because only visible rows have slots; if the picked
			// building is not on screen, the highlights are left as they are.
			int tIndex = m_SlotList.FindIndex(r=>r.m_GUID.Equals(pBuildingData.guid));
			if(tIndex < 0 || tIndex >= m_SlotList.Count)
			{
				return;
			}
			
			foreach(cUI_BuildingListSlot tSlot in m_SlotList)
			{
				tSlot.m_SelectContent.SetActive(false);
			}
			
			m_SlotList[tIndex].m_SelectContent.SetActive(true);
		}
		
		private void OnSlotButtonClick(tk2dUIItem uiItem)
		{
			int tSlotIndex = 0;
			int tSelectIndex = -1;
			// The clicked item is located by which cached content item contains it; that position
			// plus m_FirstCachedItem gives the data row, e.g. first cached row 10 and the third
			// cached item (position 2) give row 12.
			foreach(Transform tContentItem in m_CachedContentItems)
			{
				if(uiItem.transform.IsChildOf(tContentItem) == true)
				{
					tSelectIndex = tSlotIndex;
					break;
				}
				
				tSlotIndex++;
			}
			
			m_NowClickID = m_FirstCachedItem + tSelectIndex;
			// When no cached item contains the click, the position stays -1 and the row becomes
			// m_FirstCachedItem - 1; the range check returns before anything reads m_DisplayData.
			if(m_NowClickID < 0 || m_NowClickID >= m_DisplayData.Count)
			{
				return;
			}
			
			S_BuildingData tBuildingData = m_DisplayData[m_NowClickID];
			if(tBuildingData == null)
			{
				return;
			}
			
			m_NowClickBuildingGUID = tBuildingData.guid;
			
			RefreshSelectContent();
			
			// Keeps the info-and-upgrade panel on the building just picked, then the outer menu
			// pulses its Go and Info buttons.
			Singleton<GUIInfoAndUpgrade>.instance.SetDataByBuildingGUID(tBuildingData.guid);
			
			
			Singleton<GUIBuildingList>.instance.ScaleButton();
		}
	}
}
