/*
 * Renders one compact citizen card with a barrack slot number and two stat groups, battle (HP,
 * attack, defense) and manage (gold, soul); the list's show type decides which group is visible.
 * Init binds children by path once and sets placeholder texts. SetData refreshes the card from a
 * citizen record, the role's cached attributes, the map's buildings and the list screen's show
 * type. It returns early without touching the visuals if the template, cached attributes or role
 * data are missing. SetEmpty clears the bound citizen and hides the selection highlights.
 */
using UnityEngine;
using System;

public class cUI_CitizenListNew_MiniSlot {
	
	public tk2dUIItem 		m_Base;							// 按鈕 物件
	public tk2dTextMesh		m_SlotNumText;
	public GameObject 		m_MainContent;
	public tk2dSprite 		m_frame;		
	public tk2dSprite		m_CitizenIcon;
	public tk2dSprite		m_StarIcon;
	public TMPro.TextMeshPro	m_LVText;
	/// <summary>
	/// Work-status icons: 0 barrack, 1 bunker, 2 business with a gold or soul sprite.
	/// </summary>
	public tk2dSprite[]		m_StatusIcon = new tk2dSprite[3];
	public tk2dTextMesh		m_DebugGUIDText;
	
	/// <summary>
	/// Selection highlights: 0 is the manage highlight, while Init binds both 1 and 2 to the battle
	/// highlight object.
	/// </summary>
	public GameObject[]		m_SelectContent = new GameObject[3];

	public GameObject		m_BattleStatusContent;	
	public TextMesh			m_HPText;
	public tk2dSprite		m_HPQuilitySprite;
	public TextMesh			m_AttackText;
	public tk2dSprite		m_AttackQuilitySprite;
	public TextMesh			m_DefenseText;
	public tk2dSprite		m_DefenseQuilitySprite;

	public GameObject		m_ManageStatusContent;	
	public TextMesh			m_FoodText;
	public tk2dSprite		m_FoodQuilitySprite;
	public TextMesh			m_EntertainmentText;
	public tk2dSprite		m_EntertainmentQuilitySprite;

	
	public tk2dSlicedSprite	m_LockIcon;	
	public TextMesh			m_NameText;
	
	/// <summary>
	/// Set by SetData before its lookups, so they can point to a citizen whose visuals were never
	/// drawn. SetEmpty sets them to null and -1.
	/// </summary>
	public S_CitizenData 	m_CitizenData;
	public int				m_GUID;		
		
	public void Init(GameObject GameObjectParent)
	{			
		// 按鈕 物件		
		m_Base = GameObjectParent.GetComponent<tk2dUIItem>();
		
		m_SlotNumText = GameObjectParent.transform.Find("ButtonGraphic/TextSlotNum").GetComponent<tk2dTextMesh>();
		// Placeholder text until SetData sets or hides the number.
		m_SlotNumText.text = "No.99";

		m_frame = GameObjectParent.transform.Find("ButtonGraphic/MainContent/Frame").GetComponent<tk2dSprite>();		
		m_CitizenIcon = GameObjectParent.transform.Find("ButtonGraphic/MainContent/SpriteIcon").GetComponent<tk2dSprite>();
		m_StarIcon = GameObjectParent.transform.Find("ButtonGraphic/MainContent/SpriteStar").GetComponent<tk2dSprite>();
		m_LVText = GameObjectParent.transform.Find("ButtonGraphic/MainContent/LvText").GetComponent<TMPro.TextMeshPro>();
		for(int i=0; i<3; ++i)
		{
			m_StatusIcon[i] = GameObjectParent.transform.Find("ButtonGraphic/MainContent/StatusContent/StatusIcon" + i).GetComponent<tk2dSprite>();
		}
				

		m_DebugGUIDText = GameObjectParent.transform.Find("ButtonGraphic/MainContent/TextDebugGUID").GetComponent<tk2dTextMesh>();		
		m_DebugGUIDText.text = "GUID 0";
		
		
		m_SelectContent[0] = GameObjectParent.transform.Find("ButtonGraphic/ManageSelectContent").gameObject;
		m_SelectContent[0].SetActive(false);
		
		m_SelectContent[1] = GameObjectParent.transform.Find("ButtonGraphic/BattleSelectContent").gameObject;
		m_SelectContent[1].SetActive(false);
		
		m_SelectContent[2] = GameObjectParent.transform.Find("ButtonGraphic/BattleSelectContent").gameObject;
		m_SelectContent[2].SetActive(false);
		
		m_BattleStatusContent = GameObjectParent.transform.Find("ButtonGraphic/BattleStatusContent").gameObject;		
		m_HPText = m_BattleStatusContent.transform.Find("HPBGSprite/HPText").GetComponent<TextMesh>();	
		m_HPText.text = "0";
		m_HPQuilitySprite = m_BattleStatusContent.transform.Find("HPBGSprite/QuilitySprite").GetComponent<tk2dSprite>();
		m_AttackText = m_BattleStatusContent.transform.Find("AttackBGSprite/AttackText").GetComponent<TextMesh>(); 
		m_AttackText.text = "0";
		m_AttackQuilitySprite = m_BattleStatusContent.transform.Find("AttackBGSprite/QuilitySprite").GetComponent<tk2dSprite>();		
		m_DefenseText = m_BattleStatusContent.transform.Find("DefenseBGSprite/DefenseText").GetComponent<TextMesh>(); 
		m_DefenseText.text = "0";
		m_DefenseQuilitySprite = m_BattleStatusContent.transform.Find("DefenseBGSprite/QuilitySprite").GetComponent<tk2dSprite>();

		
		m_ManageStatusContent = GameObjectParent.transform.Find("ButtonGraphic/ManageStatusContent").gameObject;		
		// The manage group starts hidden; SetData later shows one group per show type.
		m_ManageStatusContent.SetActive(false);
		
		m_FoodText = m_ManageStatusContent.transform.Find("FoodBGSprite/FoodText").GetComponent<TextMesh>();	
		m_FoodText.text = "0";
		m_FoodQuilitySprite = m_ManageStatusContent.transform.Find("FoodBGSprite/QuilitySprite").GetComponent<tk2dSprite>();		
		m_EntertainmentText = m_ManageStatusContent.transform.Find("EntertainmentBGSprite/EntertainmentText").GetComponent<TextMesh>();
		m_EntertainmentText.text = "0";
		m_EntertainmentQuilitySprite = m_ManageStatusContent.transform.Find("EntertainmentBGSprite/QuilitySprite").GetComponent<tk2dSprite>();		
		
		
		m_LockIcon = GameObjectParent.transform.Find("ButtonGraphic/NameContent/LockSprite").GetComponent<tk2dSlicedSprite>();
		m_LockIcon.gameObject.SetActive(false);		
		
		m_NameText = GameObjectParent.transform.Find("ButtonGraphic/NameContent/NameText").GetComponent<TextMesh>();
		m_NameText.text = "一二三四五\n六七八九十";
	}
	
	public void SetData(S_CitizenData sData)
	{		
		if( sData == null)
			return;		
		
		m_GUID = sData.guid;		
		m_CitizenData = sData;
		
		S_Citizen_Tmp tmp = GameDataDB.CitizenDB.GetData(sData.tmpID);
		if(tmp == null)
			return;
		
		S_TempCitizenData citizenTempData = null;
		Project2App.instance.roleSystem.GetRoleData().tempCitizenData.TryGetValue(sData.guid, out citizenTempData);
		
		if(citizenTempData == null)
		{
			Debug.Log("GUID: "+ sData.guid +"S_TempCitizenData not Find!");
			return;
		}
		
		C_RoleDataEx  roleData		=	Project2App.instance.roleSystem.GetRoleData();
		if (roleData == null)
			return;
		
		//設定編號
		int position = roleData.GetPosInBarrack(sData.guid);
		// Barrack position is 0-based and shown 1-based, e.g. position 0 gives No.1. A negative
		// position, including the -1 for no barrack, hides the number.
		if( position >= 0)
		{	
			m_SlotNumText.text = "No." + (position + 1);
			m_SlotNumText.gameObject.SetActive(true);
		}
		else
		{
			m_SlotNumText.text = string.Empty;
			m_SlotNumText.gameObject.SetActive(false);
		}
		
		if(m_CitizenIcon.SetSprite(tmp.ResID) == false)
		{	
			Debug.LogWarning("Resources can't find! CitizenTempleteID: " + tmp.GUID + ", ResID: " + tmp.ResID);
		}
		string spriteName = "Frame1_Star" + tmp.StarLV.ToString();
		m_frame.SetSprite(spriteName);
		//貼到星星欄ICONm_StarIcon
		spriteName = "Icon_Star" + tmp.StarLV.ToString();
		m_StarIcon.SetSprite(spriteName);
		
		// The level is prefixed by string table entry 164 wrapped in a sub tag.
		m_LVText.text = string.Format("<sub>{0}</sub>{1}",GameDataDB.StrID(164), sData.normalLV);
		
		//市民的人力狀態顯示
		int position2 = roleData.GetPosInBarrack(m_CitizenData.guid);
		
		// Icons are cleared first, then each placement (barrack, bunker, business) turns on its
		// own icon, so several can show together; -1 means not placed.
		if( m_CitizenData.bizGUID == -1 &&  m_CitizenData.bunkerGUID == -1 && position2 == -1 )//是否在保留
		{
			
			for(int i=0; i<3; ++i)
				m_StatusIcon[i].gameObject.SetActive(false);
			
		} 
		else 
		{
			
			for(int i=0; i<3; ++i)
			{
				m_StatusIcon[i].gameObject.SetActive(false);
			}
			
			if(position2 != -1)//部隊內
			{
				m_StatusIcon[0].gameObject.SetActive(true);
			}
			
			if( m_CitizenData.bunkerGUID != -1)//地堡內
			{
				m_StatusIcon[1].gameObject.SetActive(true);
			}
			

			if(m_CitizenData.bizGUID != -1)//商家內 
			{
				// A gold-type building template picks the gold sprite, and every other type picks
				// the soul sprite.
				S_Unit_Tmp	bizdata = Project2App.instance.mapManager.FindBuilding(m_CitizenData.bizGUID).m_BuildingTemplete;
				
				if(bizdata.Type == ENUM_UnitType.ENUM_UnitType_Gold)
					m_StatusIcon[2].SetSprite("Icon_GoldProductionStatus");
				else
					m_StatusIcon[2].SetSprite("Icon_SoulProductionStatus");
				
				m_StatusIcon[2].gameObject.SetActive(true);
			}
		
		}
		
		m_DebugGUIDText.text = string.Empty;
		m_DebugGUIDText.gameObject.SetActive(false);
		
		// Attr Value
		m_HPText.text = string.Format("{0:N0}", citizenTempData.citizenAttr.final.maxHP);
		m_HPQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(m_CitizenData.quility_MaxHP));
		
		m_AttackText.text = GUICitizenListNew_Full.GetCitizenAttackDPSString(m_GUID);		
		m_AttackQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(m_CitizenData.quility_Attack));
		
		m_DefenseText.text = string.Format("{0:N0}", citizenTempData.citizenAttr.final.defense);
		m_DefenseQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(m_CitizenData.quility_Defense));
		
		// Production values go through ConvertProduceAbility. Both stat groups are filled
		// whichever one is visible.
		m_FoodText.text = Mit2DUtility.ConvertProduceAbility(citizenTempData.citizenAttr.final.gold);
		m_FoodQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(m_CitizenData.quility_Gold));
				
		m_EntertainmentText.text = Mit2DUtility.ConvertProduceAbility(citizenTempData.citizenAttr.final.sp);
		m_EntertainmentQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(m_CitizenData.quility_SP));


		// Manage shows the gold and soul group, while Battle and Mercenary show HP, attack and
		// defense. Any other show type leaves both groups as they were.
		switch(Singleton<GUICitizenListNew_Mini>.instance.m_emShowType)
		{
		case ENUM_CitizenListNewShowType.Manage:
			m_ManageStatusContent.SetActive(true);
			m_BattleStatusContent.SetActive(false);			
			break;
		case ENUM_CitizenListNewShowType.Battle:
		case ENUM_CitizenListNewShowType.Mercenary:
			m_ManageStatusContent.SetActive(false);
			m_BattleStatusContent.SetActive(true);
			break;			
		}
		
		// Resets all five stat texts to the base color on each refresh.
		SetStatusTextOribinalColor();				
		
		m_LockIcon.gameObject.SetActive(sData.optionFlag.StuffLock);
		
		// The name is looked up by name id and wrapped by WarpWord with width 10, replacing the
		// placeholder set in Init.
		m_NameText.text = TextMeshHelper.WarpWord(GUICitizenListNew_Full.GetCitizenName(sData.nameID), 10);		
		
	}
	
	//設定為原始文字顏色
	public void SetStatusTextOribinalColor()
	{
		// Base stat color, the same one set on the full card's texts.
		Color col = Mit2DUtility.ConvertRGBToColor(191,205,219);
		
		m_HPText.color = col;
		m_AttackText.color = col;
		m_DefenseText.color = col;
		m_FoodText.color = col;
		m_EntertainmentText.color = col;
	}
	
	/// <summary>
	/// Clears the bound citizen and hides all three highlights. Slot number, portrait, texts and
	/// icons keep their last values.
	/// </summary>
	public void SetEmpty()
	{
		m_GUID = -1;
		m_CitizenData = null;
		for(int i=0; i<3; ++i)
			m_SelectContent[i].SetActive(false);
	}
	
}
