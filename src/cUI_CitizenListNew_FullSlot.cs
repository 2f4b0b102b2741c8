/*
 * Renders one full-size citizen card: portrait, star frame, level, work-status icons, stat values
 * with quality badges, lock, name and a rotating flare for newly summoned high-star citizens. Init
 * must be called once on the card object. It binds children by path, writes placeholder texts and
 * creates a paused yoyo rotation tween keyed by a per-card name. SetData refreshes everything from
 * a citizen record plus the role's cached attributes, the map's buildings and the list screen's
 * sort setting. SetEmpty clears the bound citizen and hides the selection, new marker and flares.
 */
using UnityEngine;
using System;

public class cUI_CitizenListNew_FullSlot {
	
	public tk2dUIItem 		m_Base;							// 按鈕 物件
	public GameObject 		m_MainContent;
	public tk2dSprite 		m_frame;		
	public tk2dSprite		m_CitizenIcon;
	public tk2dSprite		m_StarIcon;
	public TMPro.TextMeshPro	m_LVText;
	/// <summary>
	/// Three work-status icons: index 0 marks a barrack slot, 1 a bunker, and 2 a business, which
	/// shows a gold or a soul sprite.
	/// </summary>
	public tk2dSprite[]		m_StatusIcon = new tk2dSprite[3];
	public tk2dSprite 		m_NewSprite;	
	public tk2dTextMesh		m_DebugGUIDText;
	

	public GameObject 		m_SelectContent;
	public GameObject		m_StatusContent;	
	public TextMesh			m_HPText;
	public tk2dSprite		m_HPQuilitySprite;
	public TextMesh			m_AttackText;
	public tk2dSprite		m_AttackQuilitySprite;
	public TextMesh			m_DefenseText;
	public tk2dSprite		m_DefenseQuilitySprite;
	public TextMesh			m_FoodText;
	public tk2dSprite		m_FoodQuilitySprite;
	public TextMesh			m_EntertainmentText;
	public tk2dSprite		m_EntertainmentQuilitySprite;	
	public tk2dSlicedSprite	m_LockIcon;	
	public TextMesh			m_NameText;

	public GameObject		m_FlareContent;
	public tk2dSprite		m_YellowFlareSprite;
	public tk2dSprite		m_BlueFlareSprite;
	
	/// <summary>
	/// Citizen and GUID last given to SetData, or null and -1 after SetEmpty.
	/// </summary>
	public S_CitizenData 	m_CitizenData;
	public int				m_GUID;		

	/// <summary>
	/// Tween id built from the card and flare object names; the card's flare rotation is paused and
	/// restarted through this id.
	/// </summary>
	public string           m_RotateAniName;
	Quaternion              m_FlareOriLocalRotation;

	public void Init(GameObject GameObjectParent)
	{			
		// 按鈕 物件		
		m_Base = GameObjectParent.GetComponent<tk2dUIItem>();

		m_frame = GameObjectParent.transform.Find("ButtonGraphic/MainContent/Frame").GetComponent<tk2dSprite>();		
		m_CitizenIcon = GameObjectParent.transform.Find("ButtonGraphic/MainContent/SpriteIcon").GetComponent<tk2dSprite>();
		m_StarIcon = GameObjectParent.transform.Find("ButtonGraphic/MainContent/SpriteStar").GetComponent<tk2dSprite>();
		m_LVText = GameObjectParent.transform.Find("ButtonGraphic/MainContent/LvText").GetComponent<TMPro.TextMeshPro>();
		for(int i=0; i<3; ++i)
		{
			m_StatusIcon[i] = GameObjectParent.transform.Find("ButtonGraphic/MainContent/StatusContent/StatusIcon" + i).GetComponent<tk2dSprite>();
		}

		m_NewSprite = GameObjectParent.transform.Find("ButtonGraphic/MainContent/NewSprite").GetComponent<tk2dSprite>();	

		m_DebugGUIDText = GameObjectParent.transform.Find("ButtonGraphic/MainContent/TextDebugGUID").GetComponent<tk2dTextMesh>();		
		m_DebugGUIDText.text = "GUID 0";


		m_SelectContent = GameObjectParent.transform.Find("ButtonGraphic/SelectContent").gameObject;
		m_SelectContent.SetActive(false);
		m_StatusContent = GameObjectParent.transform.Find("ButtonGraphic/StatusContent").gameObject;
		m_HPText = m_StatusContent.transform.Find("HPBGSprite/HPText").GetComponent<TextMesh>();	
		m_HPText.text = "0";
		m_HPQuilitySprite = m_StatusContent.transform.Find("HPBGSprite/QuilitySprite").GetComponent<tk2dSprite>();
		m_AttackText = m_StatusContent.transform.Find("AttackBGSprite/AttackText").GetComponent<TextMesh>(); 
		m_AttackText.text = "0";
		m_AttackQuilitySprite = m_StatusContent.transform.Find("AttackBGSprite/QuilitySprite").GetComponent<tk2dSprite>();
		
		m_DefenseText = m_StatusContent.transform.Find("DefenseBGSprite/DefenseText").GetComponent<TextMesh>(); 
		m_DefenseText.text = "0";
		m_DefenseQuilitySprite = m_StatusContent.transform.Find("DefenseBGSprite/QuilitySprite").GetComponent<tk2dSprite>();
		
		m_FoodText = m_StatusContent.transform.Find("FoodBGSprite/FoodText").GetComponent<TextMesh>();	
		m_FoodText.text = "0";
		m_FoodQuilitySprite = m_StatusContent.transform.Find("FoodBGSprite/QuilitySprite").GetComponent<tk2dSprite>();
		
		m_EntertainmentText = m_StatusContent.transform.Find("EntertainmentBGSprite/EntertainmentText").GetComponent<TextMesh>();
		m_EntertainmentText.text = "0";
		m_EntertainmentQuilitySprite = m_StatusContent.transform.Find("EntertainmentBGSprite/QuilitySprite").GetComponent<tk2dSprite>();
		m_LockIcon = GameObjectParent.transform.Find("ButtonGraphic/NameContent/LockSprite").GetComponent<tk2dSlicedSprite>();
		m_LockIcon.gameObject.SetActive(false);		
		
		m_NameText = GameObjectParent.transform.Find("ButtonGraphic/NameContent/NameText").GetComponent<TextMesh>();
		m_NameText.text = "一二三四五\n六七八九十";

		m_FlareContent = GameObjectParent.transform.Find("ButtonGraphic/FlareContent").gameObject;
		
		// Rotation is captured before the tween is created and serves as the base of its yoyo
		// target.
		m_FlareOriLocalRotation = m_FlareContent.transform.localRotation;

		m_YellowFlareSprite = m_FlareContent.transform.Find("YellowFlareSprite").GetComponent<tk2dSprite>();
		m_BlueFlareSprite = m_FlareContent.transform.Find("BlueFlareSprite").GetComponent<tk2dSprite>();

		// partical rotation
		m_RotateAniName     = string.Format("{0}+{1}", m_Base.name, m_FlareContent.name);
		
		Quaternion    rotatedir = new Quaternion(m_FlareOriLocalRotation.x, m_FlareOriLocalRotation.y, (m_FlareOriLocalRotation.z + 180.0f), m_FlareOriLocalRotation.w);
		// The tween is created once here and paused at once. SetData restarts it only for new
		// high-star citizens and pauses it on every other refresh.
		SpriteHelper.RotateToYoyo(m_FlareContent.transform,rotatedir,1.0f,0.0f, m_RotateAniName);
		Holoville.HOTween.HOTween.Pause(m_RotateAniName);
		
	}
	
	public void SetData(S_CitizenData sData)
	{		
		if( sData == null)
			return;		
		
		// GUID and data are stored before the template and attribute lookups. An early return
		// below therefore leaves them pointing at the new citizen while the visuals still show the
		// previous one.
		m_GUID = sData.guid;		
		m_CitizenData = sData;
		
		S_Citizen_Tmp tmp = GameDataDB.CitizenDB.GetData(sData.tmpID);
		if(tmp == null)
			return;
		
		cGameData m_GameData = Project2App.instance.m_GameDataManager;
		
		S_TempCitizenData citizenTempData = null;
		// Cached attributes are keyed by citizen GUID. Without an entry the card logs and stops,
		// because every stat text below reads from it.
		Project2App.instance.roleSystem.GetRoleData().tempCitizenData.TryGetValue(sData.guid, out citizenTempData);
		
		if(citizenTempData == null)
		{
			Debug.Log("GUID: "+ sData.guid +"S_TempCitizenData not Find!");
			return;
		}
		
		C_RoleDataEx  roleData		=	Project2App.instance.roleSystem.GetRoleData();
		
		if (roleData == null)
			return;

		if(m_CitizenIcon.SetSprite(tmp.ResID) == false)
		{
			Debug.LogWarning("Resources can't find! CitizenTempleteID: " + tmp.GUID + ", ResID: " + tmp.ResID);
		}
		string spriteName = "Frame1_Star" + tmp.StarLV.ToString();
		m_frame.SetSprite(spriteName);
		//貼到星星欄ICONm_StarIcon
		spriteName = "Icon_Star" + tmp.StarLV.ToString();
		m_StarIcon.SetSprite(spriteName);

		m_LVText.text = string.Format("<sub>{0}</sub>{1}",GameDataDB.StrID(164), sData.normalLV);
		
		//市民的人力狀態
		int position = roleData.GetPosInBarrack(m_CitizenData.guid);
		
		// For barrack position, bunker GUID and business GUID alike, -1 means not placed. Icons
		// are hidden first, then each placement turns on its own icon, so a citizen in both a
		// barrack and a bunker shows two icons. With no placement all three stay hidden.
		if( m_CitizenData.bizGUID == -1 &&  m_CitizenData.bunkerGUID == -1 && position == -1 )//是否在保留
		{
			
			for(int i=0; i<3; ++i)
				m_StatusIcon[i].gameObject.SetActive(false);

		} else {
			
			for(int i=0; i<3; ++i)
				m_StatusIcon[i].gameObject.SetActive(false);
			
			if(position != -1)//部隊內
			{
				m_StatusIcon[0].gameObject.SetActive(true);
			}
			
			if( m_CitizenData.bunkerGUID != -1)//地堡內
			{
				m_StatusIcon[1].gameObject.SetActive(true);
			}
			
			if(m_CitizenData.bizGUID != -1)//商家內
			{
				// The business icon follows the building template type: gold-type buildings get
				// the gold sprite, and any other type gets the soul sprite.
				S_Unit_Tmp	bizdata = Project2App.instance.mapManager.FindBuilding(m_CitizenData.bizGUID).m_BuildingTemplete;
				
				if(bizdata.Type == ENUM_UnitType.ENUM_UnitType_Gold)
					m_StatusIcon[2].SetSprite("Icon_GoldProductionStatus");
				else
					m_StatusIcon[2].SetSprite("Icon_SoulProductionStatus");
				
				m_StatusIcon[2].gameObject.SetActive(true);
			}
			
		}
		
		m_NewSprite.gameObject.SetActive(false);
		
		// The marker was hidden just above, so a reused card drops it unless this citizen is in
		// the game system's new-summon set.
		if(m_GameData.m_GameSystemData.IsInNewSummonCitizen(sData.guid))
		{
			m_NewSprite.gameObject.SetActive(true);
		}
		
		m_DebugGUIDText.text = string.Empty;
		m_DebugGUIDText.gameObject.SetActive(false);
		
		// A max HP of 0 or less shows -- and hides the quality badge. Otherwise N0 formats the
		// value as a whole number with culture group separators, e.g. 12345.6 shows as 12,346
		// under en-US.
		if(citizenTempData.citizenAttr.final.maxHP <= 0d)
		{
			m_HPText.text = "--";
			m_HPQuilitySprite.gameObject.SetActive(false);
		}
		else
		{
			m_HPText.text = string.Format("{0:N0}", citizenTempData.citizenAttr.final.maxHP);
			m_HPQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(m_CitizenData.quility_MaxHP));
			m_HPQuilitySprite.gameObject.SetActive(true);
		}
		
		// Attack text always comes from the list screen's DPS string. Only the badge depends on
		// the DPS value being above 0.
		m_AttackText.text = GUICitizenListNew_Full.GetCitizenAttackDPSString(m_GUID);
		if(GUICitizenListNew_Full.GetCitizenAttackDPS(m_GUID) <= 0){
			m_AttackQuilitySprite.gameObject.SetActive(false);
		}
		else{
			m_AttackQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(m_CitizenData.quility_Attack));
			m_AttackQuilitySprite.gameObject.SetActive(true);
		}
		
		if(citizenTempData.citizenAttr.final.defense <= 0d)
		{
			m_DefenseText.text = "--";
			m_DefenseQuilitySprite.gameObject.SetActive(false);
		}
		else
		{
			m_DefenseText.text =  string.Format("{0:N0}", citizenTempData.citizenAttr.final.defense);
			m_DefenseQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(m_CitizenData.quility_Defense));
			m_DefenseQuilitySprite.gameObject.SetActive(true);
		}
		
		
		// Gold and soul production are always written with their badges set; there is no -- case
		// for them.
		m_FoodText.text = Mit2DUtility.ConvertProduceAbility(citizenTempData.citizenAttr.final.gold);
		m_FoodQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(m_CitizenData.quility_Gold));
		m_EntertainmentText.text = Mit2DUtility.ConvertProduceAbility(citizenTempData.citizenAttr.final.sp);
		m_EntertainmentQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(m_CitizenData.quility_SP));
		
		// All five texts are reset to the base color, then the one matching the list's current
		// sort type is recolored. A sort type not in the switch leaves all five at the base color.
		SetStatusTextOribinalColor();
		
		Color col = Mit2DUtility.ConvertRGBToColor(191,205,219);
		
		
		switch(Singleton<GUICitizenListNew_Full>.instance.m_AttributeSort.sortType)
		{
		case ENUM_CitizenListNewAttributeSortType.HP:
			m_HPText.color = col;
			break;
		case ENUM_CitizenListNewAttributeSortType.Attack:
			m_AttackText.color = col;
			break;
		case ENUM_CitizenListNewAttributeSortType.Defense:
			m_DefenseText.color = col;
			break;
		case ENUM_CitizenListNewAttributeSortType.Gold:
			m_FoodText.color = col;
			break;
		case ENUM_CitizenListNewAttributeSortType.Soul:
			m_EntertainmentText.color = col;
			break;        
		}
		
		m_LockIcon.gameObject.SetActive(sData.optionFlag.StuffLock);
		
		
		// The name is looked up by name id and passed to WarpWord with a width of 10, replacing
		// the placeholder set in Init.
		m_NameText.text = TextMeshHelper.WarpWord(GUICitizenListNew_Full.GetCitizenName(sData.nameID), 10);


		// Both flares are hidden and the tween paused on every refresh, so a reused card does not
		// keep spinning. The yellow flare and its tween come back only for a new-summon citizen of
		// star level 4 or more; a new StarLV 3 citizen stays still.
		m_YellowFlareSprite.gameObject.SetActive(false);
		m_BlueFlareSprite.gameObject.SetActive(false);
		Holoville.HOTween.HOTween.Pause(m_RotateAniName);
		
		if(m_GameData.m_GameSystemData.IsInNewSummonCitizen(sData.guid))
		{
			if(tmp.StarLV >= 4){
				m_YellowFlareSprite.gameObject.SetActive(true);
				Holoville.HOTween.HOTween.Restart(m_RotateAniName);
			}
		}
	}
	
	//設定為原始文字顏色
	public void SetStatusTextOribinalColor()
	{
		// Same RGB value that SetData applies to the sorted column.
		Color col = Mit2DUtility.ConvertRGBToColor(191,205,219);
		
		m_HPText.color = col;
		m_AttackText.color = col;
		m_DefenseText.color = col;
		m_FoodText.color = col;
		m_EntertainmentText.color = col;
	}
	
	/// <summary>
	/// Clears the bound citizen and hides the selection, new marker and flares. Portrait, texts and
	/// status icons keep their last values, and the tween is not paused here.
	/// </summary>
	public void SetEmpty()
	{
		m_GUID = -1;
		m_CitizenData = null;
		m_SelectContent.SetActive(false);
		
		m_NewSprite.gameObject.SetActive(false);

		m_YellowFlareSprite.gameObject.SetActive(false);
		m_BlueFlareSprite.gameObject.SetActive(false);	
	}
	
}
