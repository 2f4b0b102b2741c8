/*
 * Defines the three mercenary slot states and a citizen slot that shows a hired mercenary. SetData
 * fills the portrait, star, level and frame, and SetSlotType switches the visible parts and the
 * button state.
 */
using UnityEngine;

public enum ENUM_BARRACK_MERCENARY_SLOT_TYPE
{
	//鎖住
	LOCK,
	//添加軍團
	ADD,
	//僱用軍團
	HIRED
}

public class cUI_BarrackMercenarySlot : cUI_CitizenSlot
{
	public tk2dSprite m_AddIcon;
	public TextMesh m_LockText;
	
	public ENUM_BARRACK_MERCENARY_SLOT_TYPE m_SlotType{get; private set;}
	public int m_RoleDBID;
	
	protected virtual void Awake()
	{
	}
	
	//設置傭兵的欄位3個版型的公共屬性
	public void SetData(S_MercenaryIn mercenaryData)
	{
		string resString = null;
		S_Citizen_Tmp citizenTmpData = GameDataDB.CitizenDB.GetData(mercenaryData.tmpID);
		// A missing template returns before anything changes, leaving the slot's earlier content
		// and m_RoleDBID.
		if (citizenTmpData == null)
			return;
		
		m_RoleDBID = mercenaryData.fromRoleDBID;
		if (!m_IconSprite.SetSprite(citizenTmpData.ResID))
		{
			Debug.LogWarning("Resources can't find! CitizenTempleteID: " + citizenTmpData.GUID + ", ResID: " + citizenTmpData.ResID);
		}
		
		resString = "Icon_Star" + citizenTmpData.StarLV;
		m_StarIcon.SetSprite(resString);
		
		//等級
		m_LVText.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), mercenaryData.normalLV);
		
		resString = "Frame1_Star" + citizenTmpData.StarLV;
		m_Frame.SetSprite(resString);
		
		m_DebugText.text = string.Empty;
		m_DebugText.gameObject.SetActive(false);
	}
	
	public void SetSlotType(ENUM_BARRACK_MERCENARY_SLOT_TYPE emType)
	{		
		m_SlotType = emType;

		//初始化
		m_MainContent.SetActive(false);
		m_AddIcon.gameObject.SetActive(false);
		m_LockText.gameObject.SetActive(false);
		m_Frame.color = Color.white;
		// SetSlotType replaces the frame with Frame1_new, so calling it after SetData discards the
		// star frame SetData chose.
		m_Frame.SetSprite("Frame1_new");
		m_ItemButton.enabled = false;
		
		switch (emType)
		{
			case ENUM_BARRACK_MERCENARY_SLOT_TYPE.ADD:
				m_AddIcon.gameObject.SetActive(true);
				m_ItemButton.enabled = true;
				// ADD and LOCK clear m_RoleDBID to -1, while HIRED keeps the value SetData stored.
				m_RoleDBID = -1;
				break;
			case ENUM_BARRACK_MERCENARY_SLOT_TYPE.LOCK:
				m_LockText.gameObject.SetActive(true);
				Color color = m_Frame.color;
				// Halves the alpha of the white frame, from 1 to 0.5, to dim a locked slot.
				color.a /= 2;
				m_Frame.color = color;
				m_RoleDBID = -1;
				break;
			case ENUM_BARRACK_MERCENARY_SLOT_TYPE.HIRED:
				m_MainContent.SetActive(true);
				m_ItemButton.enabled = true;
				break;
		}		
	}
	
	public void SetLockTextLv(int Lv)
	{
		m_LockText.text = string.Format(GameDataDB.StrID(3562), Lv);
	}

}
