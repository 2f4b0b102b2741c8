/*
 * Builds and maintains the player's building list menu. Role buildings are gathered into
 * m_CollectShowUnit, and RefreshSlotAll sorts that list in place with TopPriorityComparer, filters
 * it by the selected tab into m_TempShowUnit and hands the result to the list controller. The
 * comparer reads the menu singleton's m_BuildingAttributeSort, so the sort tab and reverse toggle
 * take effect on the next refresh, which runs right after each change and once a second while the
 * menu is open. Static helpers compute attack rates and production figures from role data and unit
 * templates, returning 0 when a lookup fails. Button handlers open the info panel, move the camera
 * to the picked building or close the menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class GUIBuildingList : Singleton<GUIBuildingList>
{
	/// <summary>
	/// Holds the active tab; OnTagToggleButtonGroupChange writes m_Type and
	/// GetBuildingDataByTypeFilter reads it.
	/// </summary>
	private S_BuildingTypeFilter			m_BuildingTypeFilter = new S_BuildingTypeFilter();
	/// <summary>
	/// Public because TopPriorityComparer reads sortType and reverseSort through the singleton on
	/// every comparison.
	/// </summary>
	public S_BuildingAttributeSort			m_BuildingAttributeSort = new S_BuildingAttributeSort();
	
	/// <summary>
	/// All of the role's listable buildings in sorted order; m_TempShowUnit is the filtered view
	/// and is the same list object the controller displays, so it is cleared and refilled rather
	/// than replaced.
	/// </summary>
	private List<S_BuildingData>			m_CollectShowUnit = new List<S_BuildingData>();
	private List<S_BuildingData>			m_TempShowUnit = new List<S_BuildingData>();
	
	////////////////////////////////////////////////////////////////////////////
	// Unity default
	////////////////////////////////////////////////////////////////////////////
	protected virtual void Awake()
	{	
		// The slot pool is built first, since RefreshSlotAll and the slot callbacks look slots up
		// in m_SlotList.
		m_BuilingListDynamicListController.CreateListGraphics();
		
		InitAttributeSort();
		
		CollectShowUnit();
		
		InitTag();
		
		m_TagToggleButtonGroup.OnChange += OnTagToggleButtonGroupChange;
	}
	
	private void Start()
	{	
		InitPos();
		
		BoxCollider tGUIInputMaskCollider = m_InputMaskCollider.GetComponent<BoxCollider>();
		// Sizes the input mask to the full UI screen so it catches touches anywhere while the menu
		// is open.
		tGUIInputMaskCollider.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1.0f);
		
		// All status markers start hidden; the sort handler shows only the pair for the chosen
		// attribute.
		for(int i = 0; i < 5; i++)
		{	
			m_StatusSprite_L[i].gameObject.SetActive(false);
			m_StatusSprite_R[i].gameObject.SetActive(false);
		}
		
		m_MoreSortText.text = string.Format("{0}\n{1}", GameDataDB.StrID(123), GameDataDB.StrID(124));
		m_GoText.text = GameDataDB.StrID(1307);
		m_InfoText.text = GameDataDB.StrID(104);
		
		m_CloseButton.OnClickUIItem += OnCloseButtonClick;
		m_MoreSortButton.OnClickUIItem += OnMoreSortButtonClick;
		m_GoButton.OnClickUIItem += OnGoButtonClick;
		m_InfoButton.OnClickUIItem += OnInfoButtonClick;
		
		//排序方式切換
		m_ToggleButtonGroupSort.OnChange += OnSortToggleButtonGroupChange;
		
		//首次三血排序
		m_ToggleButtonGroupSort.SelectedIndex = 2;
		// Index 2 is assigned just before, so this assignment to 0 is a change from another value
		// and the sort handler subscribed above runs for the first attribute.
		m_ToggleButtonGroupSort.SelectedIndex = 0;
		
		//排序反轉
		m_ToggleControlAttributeReverse.IsOn = false;
		// The reverse toggle is switched off before its handler is attached, so this assignment
		// does not run OnAttributeReverseToggleButtonToggle.
		m_ToggleControlAttributeReverse.OnToggle += OnAttributeReverseToggleButtonToggle;
	}
	
	private void Update()
	{	
		// Closes the sort panel when a left click lands anywhere other than the panel or the
		// button that toggles it; the button is excluded so its own click handler alone decides
		// whether the panel opens or closes.
		if(m_AttributeSortContent.activeInHierarchy)
		{
			if(Input.GetKeyDown(KeyCode.Mouse0))
			{
				Ray tRay = Project2App.instance.mit2DSystem.GetGUICamera().camera.ScreenPointToRay(Input.mousePosition);
				
				RaycastHit tHitInfo;
				
				bool tRaycastIsOtherUI = true;
				
				if(m_AttributeSortContent.GetComponent<BoxCollider>().Raycast(tRay, out tHitInfo, Mathf.Infinity) == true)
				{
					tRaycastIsOtherUI = false;
				}
				
				if(m_MoreSortButton.GetComponent<BoxCollider>().Raycast(tRay, out tHitInfo, Mathf.Infinity) == true)
				{
					tRaycastIsOtherUI = false;
				}
						
				if(tRaycastIsOtherUI == true)
				{
					m_AttributeSortContent.SetActive(false);
				}
			}
		}
	}
	
	private void OnEnable()
	{	
		// Subscribed on enable and removed on disable so each enable cycle attaches the scroll
		// handler once.
		m_BuilingListDynamicListController.m_ScrollableArea.OnScroll += m_BuilingListDynamicListController.OnScroll;
	}
	
	private void OnDisable()
	{	
		m_BuilingListDynamicListController.m_ScrollableArea.OnScroll -= m_BuilingListDynamicListController.OnScroll;
	}
	
	/// <summary>
	/// Registers the menu for the translucent mask and the map input lock, and starts
	/// RefreshSlotAll after a tiny delay and then every second so production values in the slots
	/// keep moving; Close undoes each of these.
	/// </summary>
	public override void Open()
	{
		Project2App.instance.AddShowTranslucentMaskMenuList(this.gameObject);
		Project2App.instance.mapManager.AddLockInputMenuList(this.gameObject);
		
		// 定期更新 Slot 存取量
        InvokeRepeating("RefreshSlotAll", 0.0001f, 1.0f);
		
		Singleton<GUIRoot>.instance.AddOpenUI(this);
		
		base.Open();
	}
	
	public override void Close()
	{
		base.Close();
		
		// Re-enables the close button that CloseEX turned off, so the next opening accepts clicks
		// again.
		m_CloseButton.enabled = true;
		
		CancelInvoke("RefreshSlotAll");

		Project2App.instance.RemoveShowTranslucentMaskMenuList(this.gameObject);
		Project2App.instance.mapManager.RemoveLockInputMenuList(this.gameObject);
		
		Singleton<GUIRoot>.instance.RemoveOpenUI(this);
	}
	
	public override void CloseEX()
	{
		base.CloseEX();
		
		// 不接收任何按鈕事件
		m_CloseButton.enabled = false;
	}
	
	////////////////////////////////////////////////////////////////////////////
	// private
	////////////////////////////////////////////////////////////////////////////
	private void InitAttributeSort()
	{
		// Labels at most seven sort buttons, stopping at the end of the group's array; the loop
		// index is cast straight to the sort enum, so button order must follow the enum values,
		// and a type with no case here keeps its existing text.
		for(int i = 0; i < 7; i++)
		{
			if(i >= m_ToggleButtonGroupSort.ToggleBtns.Length)
			{
				break;
			}
			
			if(m_ToggleButtonGroupSort.ToggleBtns[i] == null)
			{
				continue;
			}
			
			var tToggleControlSort = m_ToggleButtonGroupSort.ToggleBtns[i].GetComponent<tk2dUIToggleControl>();
			
			switch((ENUM_BuildingListAttributeSortType)i)
			{
			case ENUM_BuildingListAttributeSortType.HP:			//血量
				m_AttributeText[i].text = GameDataDB.StrID(112);
				break;
			case ENUM_BuildingListAttributeSortType.Attack:		//攻擊力
				m_AttributeText[i].text = GameDataDB.StrID(113);
				break;
			case ENUM_BuildingListAttributeSortType.Defense:	//防禦力
				m_AttributeText[i].text = GameDataDB.StrID(114);
				break;
			case ENUM_BuildingListAttributeSortType.ProduceSpeed:	//生產速度
				m_AttributeText[i].text = GameDataDB.StrID(120);
				break;
			case ENUM_BuildingListAttributeSortType.Output:		//生產產量
				m_AttributeText[i].text = GameDataDB.StrID(121);
				break;
			case ENUM_BuildingListAttributeSortType.Level:		//目前等級
				m_AttributeText[i].text = GameDataDB.StrID(122);
				break;
			}
		}
	}
	
	///屬於我方的城鎮(不分城主)
	public void CollectShowUnit()
	{
		m_CollectShowUnit.Clear();
		
		int tCount = Project2App.instance.roleSystem.GetRoleData().buildingData.Count;
		
		// With no buildings the list is left empty.
		if(tCount <= 0)
		{
			return;
		}
		
		// Only buildings whose template exists in UnitDB are listed; null entries and unknown
		// templates are skipped. No sorting happens here, RefreshSlotAll does it.
		foreach(var tBuilding in Project2App.instance.roleSystem.GetRoleData().buildingData)
		{	
			if(tBuilding.Value == null)
			{
				continue;
			}
			
			S_Unit_Tmp tUnit = GameDataDB.UnitDB.GetData(tBuilding.Value.tmpID);
			if(tUnit == null)
			{
				continue;
			}
			
			m_CollectShowUnit.Add(tBuilding.Value);
		}
	}
	
	private void InitTag()
	{
		// Six tab labels come from consecutive string IDs 1501 to 1506, one per filter tab.
		for(int i = 0; i < 6; i++)
		{
			m_TagTextMeshGroup[i].text = GameDataDB.StrID(1501 + i);
		}
	}
	
	//更新建築資料
	public void UpdateBuildingData(int roleDBID, S_BuildingData buildingData, bool bDestroy)
	{	
		S_RoleData roleData = Project2App.instance.roleSystem.GetRoleData();
		
		// Changes for other roles are ignored. A known guid is removed when bDestroy is set or its
		// tmpID is -1 and is otherwise replaced in place; an unknown guid is appended. The new
		// order shows only after the next RefreshSlotAll.
		if(roleData.roleDBID == roleDBID)
		{	
			int tIndex = m_CollectShowUnit.FindIndex(r=>r.guid.Equals(buildingData.guid));
			
			if(tIndex != -1)
			{
				if(buildingData.tmpID == -1  || bDestroy == true)
				{
					m_CollectShowUnit.RemoveAt(tIndex);
				}
				else
				{
					m_CollectShowUnit[tIndex] = buildingData;
				}
			}
			else
			{
				m_CollectShowUnit.Add(buildingData);
			}
		}
	}
	
	public void RefreshSlotAll()
	{
		// Sorts the master list in place, then rebuilds the filtered list from it; filtering keeps
		// the sorted order.
		Mit2DUtility.InsertionSort(m_CollectShowUnit, new TopPriorityComparer().Compare);
		
		GetBuildingDataByTypeFilter(m_CollectShowUnit, ref m_TempShowUnit, m_BuildingTypeFilter);
			
		// Assigns the same list object each time, so the controller always reads the current
		// filtered result.
		m_BuilingListDynamicListController.m_DisplayData = m_TempShowUnit;
		
		m_BuilingListDynamicListController.UpdateListGraphics();
		m_BuilingListDynamicListController.RefreshAllListObject();
		
		// Runs after the rows are rebuilt so the stored guid follows whatever building now sits at
		// the selected row, falling back to row 0 if the list shrank.
		m_BuilingListDynamicListController.InitBuildingGUID();
	}
	
	public void ScaleButton()
	{
		// Grows both buttons to 1.1 by 1.2 over 0.1 s; only the Go button's tween calls
		// OnScaleComplete, which shrinks both back to 1, giving one short pulse.
		iTween.ScaleTo(m_GoButton.gameObject,
					   iTween.Hash("x", 1.1f,
							       "y", 1.2f,
							       "time", 0.1f,
							       "easetype", iTween.EaseType.linear,
							       "oncomplete", "OnScaleComplete",
							       "oncompletetarget", this.gameObject));
		
		iTween.ScaleTo(m_InfoButton.gameObject,
					   iTween.Hash("x", 1.1f,
							       "y", 1.2f,
							       "time", 0.1f,
							       "easetype", iTween.EaseType.linear));
	}
	
	public void OnScaleComplete()
	{
		iTween.ScaleTo(m_GoButton.gameObject,
					   iTween.Hash("x", 1.0f,
							       "y", 1.0f,
							       "time", 0.1f,
							       "easetype", iTween.EaseType.linear));
		
		iTween.ScaleTo(m_InfoButton.gameObject,
					   iTween.Hash("x", 1.0f,
							       "y", 1.0f,
							       "time", 0.1f,
							       "easetype", iTween.EaseType.linear));
	}
	
	/// <summary>
	/// Per-second damage from the building's final attack: attack times Effect_Power percent,
	/// scaled by 1000 over Touch_AttackDelay, e.g. attack 200, power 150 and delay 1500 give 200 *
	/// 1.5 * 1000 / 1500 = 200. A missing building, template or temp data yields 0, and a missing
	/// skill logs a warning and also yields 0.
	/// </summary>
	public static int GetBuildingAttackDPSByGUID(int buildingGUID)
	{
		S_BuildingData buildingData = null;
		Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(buildingGUID, out buildingData);
		if(buildingData == null)
		{
			return 0;
		}
		
		S_Unit_Tmp tUnitTmp = GUIInfoAndUpgrade.GetUnitTemplateByBuildingGUID(buildingGUID);
		if(tUnitTmp == null)
		{
			return 0;
		}
		
		S_TempBuildingData tbd = null;
		Project2App.instance.roleSystem.GetRoleData().tempBuildingData.TryGetValue(buildingGUID, out tbd);
		if(tbd == null)
		{
			Debug.Log(string.Format("S_TempBuildingData not Find!, GUID: {0}", buildingGUID));
			return 0;
		}
		
		int output = 0;
		
		S_Skill_Tmp tSkill = GameDataDB.SkillDB.GetData(tUnitTmp.SkillID_N);
		if(tSkill == null)
		{	
			Debug.LogWarning("S_Skill_Tmp can't find! UnitTempleteID: " + tUnitTmp.GUID + ", SkillID_N: " + tUnitTmp.SkillID_N);
		}
		else
		{	
			double fdmg = tbd.buildAttr.final.attack * tSkill.Effect_Power * (double)0.01f * 1000 / tSkill.Touch_AttackDelay;
			output = Mathf.RoundToInt((float)fdmg);
		}
		
		return output;
	}
	
	/// <summary>
	/// Same rate as GetBuildingAttackDPSByGUID but from the template's base Attack, so it needs no
	/// placed building.
	/// </summary>
	public static int GetBuildingAttackDPSByTempleteID(int TempleteGUID)
	{
		S_Unit_Tmp tUnitTmp = GameDataDB.UnitDB.GetData(TempleteGUID);  
		if(tUnitTmp == null)
		{
			Debug.Log(string.Format("S_Unit_Tmp not Find!, TmpID: {0}", TempleteGUID));
			return 0;
		}
		
		int output = 0;
		
		S_Skill_Tmp tSkill = GameDataDB.SkillDB.GetData(tUnitTmp.SkillID_N);
		if(tSkill == null)
		{	
			Debug.LogWarning("S_Skill_Tmp can't find! UnitTempleteID: " + tUnitTmp.GUID + ", SkillID_N: " + tUnitTmp.SkillID_N);
		}
		else
		{	
			double fdmg = tUnitTmp.Attr.Attack * tSkill.Effect_Power * 0.01f * 1000f / tSkill.Touch_AttackDelay;
			output = Mathf.RoundToInt((float)fdmg);
		}
		
		return output;
	}
	
	public static int GetCitizenBusinessPlus(int buildingGUID)
	{
		S_BuildingData buildingData = null;
		Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(buildingGUID, out buildingData);
		if(buildingData == null)
		{
			return 0;
		}
		
		S_Unit_Tmp tUnitTmp = GUIInfoAndUpgrade.GetUnitTemplateByBuildingGUID(buildingGUID);
		if(tUnitTmp == null)
		{
			return 0;
		}
		
		// Starts at 1000 so callers' factor of 0.001 turns it into a multiplier of 1.0; each of
		// the three assigned citizens adds its gold for a gold building or its sp for an SP
		// building, e.g. 50 and 30 gold give 1080, a 1.08 multiplier. Empty citizen slots are
		// skipped, and other unit types stay at 1000.
		int output = 1000;
		
		for(int i = 0; i < 3; i++)
		{	
			S_CitizenData citizen = null;
            Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(buildingData.business.citizenGUID[i], out citizen);
			if(citizen == null)
			{
				continue;
			}
			
			if(tUnitTmp.Type == ENUM_UnitType.ENUM_UnitType_Gold)
            {
				output += citizen.gold;
			}
			else if(tUnitTmp.Type == ENUM_UnitType.ENUM_UnitType_SP)
            {
				output += citizen.sp;
			}
		}
		
		return output;
	}
	
	public static float GetLocationBusinessPlus(int buildingGUID)
	{
		S_BuildingData buildingData = null;
		Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(buildingGUID, out buildingData);
		if(buildingData == null)
		{
			return 0;
		}
		
		S_TempBuildingData tempBuildingData = null;
		Project2App.instance.roleSystem.GetRoleData().tempBuildingData.TryGetValue(buildingData.guid, out tempBuildingData);
		if(tempBuildingData == null)
		{
			return 0;
		}
		
		S_Unit_Tmp unit = GUIInfoAndUpgrade.GetUnitTemplateByBuildingGUID(1);
		if(unit == null)
		{
			return 0;
		}
		
		// The location-level bonus is a percentage added to 100, e.g. a bonus of 15 returns 115,
		// which callers scale by 0.01 to 1.15.
		float percentage = C_RoleDataEx.CalLocationLvPlus( unit.Level, tempBuildingData.locationLv );
		percentage += 100;
		
		return percentage;
	}
	
	/// <summary>
	/// Applies both bonuses at the current level.
	/// </summary>
	public static int GetProduceOutputValuePerHour(int buildingGUID)
	{
		return GetProduceOutputValuePerHour(buildingGUID, true, false);
	}
	
	public static int GetProduceOutputValuePerHour(int buildingGUID, bool bPlus, bool bNextLv)
	{
		S_BuildingData buildingData = null;
		Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(buildingGUID, out buildingData);
		if(buildingData == null)
		{
			return 0;
		}
		
		S_Unit_Tmp unit = GUIInfoAndUpgrade.GetUnitTemplateByBuildingGUID(buildingGUID, bNextLv);
		if(unit == null)
		{
			return 0;
		}
		
		// With bPlus false both factors are 1, giving the bare template value; bNextLv only
		// changes which level's template is read.
		float CBBonusPercentage = bPlus == true ? GetCitizenBusinessPlus(buildingGUID) * 0.001f : 1.0f;
		float LBBonusPercentage = bPlus == true ? GetLocationBusinessPlus(buildingGUID) * 0.01f : 1.0f;
		
		// Sixty units an hour at one per minute, times price and both factors, floored, e.g. price
		// 10 with 1080 and 115 gives 60 * 10 * 1.08 * 1.15 = 745.2, so 745.
		float max = 60f * unit.ProductPrice * CBBonusPercentage * LBBonusPercentage ;
		
		return Mathf.FloorToInt(max);
	}
		
	public static int GetProduceOutputValue(int buildingGUID)
	{
		return GetProduceOutputValue(buildingGUID, true, false);
	}
	
	public static int GetProduceOutputValue(int buildingGUID, bool bPlus, bool bNextLv)
	{
		S_BuildingData buildingData = null;
		Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(buildingGUID, out buildingData);
		if(buildingData == null)
		{
			return 0;
		}
		
		S_Unit_Tmp unit = GUIInfoAndUpgrade.GetUnitTemplateByBuildingGUID(buildingGUID, bNextLv);
		if(unit == null)
		{
			return 0;
		}
		
		float CBBonusPercentage = bPlus == true ? GetCitizenBusinessPlus(buildingGUID) * 0.001f : 1.0f;
		float LBBonusPercentage = bPlus == true ? GetLocationBusinessPlus(buildingGUID) * 0.01f : 1.0f;
		
		// Units produced so far, from GetProduceOutput, valued at the same price and bonuses;
		// GetProduceOutput reads the current template whatever bNextLv is.
		float produceOutput = GUIBuildingList.GetProduceOutput(buildingGUID) * unit.ProductPrice * CBBonusPercentage * LBBonusPercentage ;
		
		return Mathf.FloorToInt(produceOutput);
	}
	
	public static int GetProduceMaxOutputValue(int buildingGUID)
	{
		return GetProduceMaxOutputValue(buildingGUID, true, false);
	}
	
	public static int GetProduceMaxOutputValue(int buildingGUID, bool bPlus, bool bNextLv)
	{
		S_BuildingData buildingData = null;
		Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(buildingGUID, out buildingData);
		if(buildingData == null)
		{
			return 0;
		}
		
		S_Unit_Tmp unit = GUIInfoAndUpgrade.GetUnitTemplateByBuildingGUID(buildingGUID, bNextLv);
		if(unit == null)
		{
			return 0;
		}
		
		float CBBonusPercentage = bPlus == true ? GetCitizenBusinessPlus(buildingGUID) * 0.001f : 1.0f;
		float LBBonusPercentage = bPlus == true ? GetLocationBusinessPlus(buildingGUID) * 0.01f : 1.0f;
		
		// Value of a full store: ProductMax units at price and bonuses, floored.
		float max = unit.ProductMax * unit.ProductPrice * CBBonusPercentage * LBBonusPercentage ;
		return Mathf.FloorToInt(max);
	}
	
	/// <summary>
	/// One unit per whole minute since business.startTime, capped at ProductMax; buildings not in
	/// the normal state produce 0.
	/// </summary>
	public static int GetProduceOutput(int buildingGUID)
	{
		S_BuildingData tBuildingData = null;
		Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(buildingGUID, out tBuildingData);
		if(tBuildingData == null)
		{
			return 0;
		}
		if(tBuildingData.state != ENUM_BuildingState.ENUM_BuildingState_Normal)
		{
			return 0;
		}
		
		S_Unit_Tmp tUnit = GUIInfoAndUpgrade.GetUnitTemplateByBuildingGUID(buildingGUID);
		if(tUnit == null)
		{
			return 0;
		}
		
		// Server-corrected current time; a start time still in the future gives 0, and e.g. 125 s
		// elapsed gives floor(2.08) = 2 units.
		DateTime tNow = DateTime.UtcNow + Project2App.instance.CorrectionTime;
		System.TimeSpan tTimeRange = tNow - tBuildingData.business.startTime;
		
		if(tTimeRange.TotalSeconds < 0)
		{
			return 0;
		}
		else
		{
			double tTotalMinute = tTimeRange.TotalSeconds / 60.0;
			int output = Mathf.Min(Mathf.FloorToInt((float)tTotalMinute), tUnit.ProductMax);
			return output;
		}
	}
	
	////////////////////////////////////////////////////////////////////////////
	// UIButtonMessage
	////////////////////////////////////////////////////////////////////////////
	private void OnCloseButtonClick(tk2dUIItem uiItem)
	{
		CloseEX();
	}
	
	private void OnMoreSortButtonClick(tk2dUIItem uiItem)
	{
		m_AttributeSortContent.SetActive(!m_AttributeSortContent.activeSelf);
	}
	
	public static int GetBuildingGUIDByTemplateID(int TemplateID)
    {
        // Returns the first match in dictionary enumeration order, or -1 when none of the role's
        // buildings uses the template.
        foreach(var buildingdata in Project2App.GetRoleSystem().GetRoleData().buildingData)
        {   
            if(buildingdata.Value.tmpID == TemplateID)
                return buildingdata.Value.guid;
        }
        
        return -1;
    }
	
	public static int GetDefenseSideBuildingGUIDByTemplateID(int TemplateID)
    {
        // Same search over the defending side's role data held by the combat manager.
        foreach(var buildingdata in Project2App.instance.combatManager.DefenseSideRoleData.buildingData)
        {   
            if(buildingdata.Value.tmpID == TemplateID)
                return buildingdata.Value.guid;
        }
        
        return -1;
    }
	
	public static bool GetIfHaveBuildingType(ENUM_UnitType type)
    {        
        foreach(var buildingdata in Project2App.GetRoleSystem().GetRoleData().buildingData)
        {   
            S_Unit_Tmp tUnitTmp = GameDataDB.UnitDB.GetData(buildingdata.Value.tmpID);
			// A building whose template is missing ends the search and returns false.
			if(tUnitTmp == null)
			{
				Mit2DUtility.DebugErrorLogForUnityEditor("GetIfHaveBuildingType - 無法取得單位樣版");
				return false;
			}
			
			if(tUnitTmp.Type == type)
            {
                return true;
            }
        }
        
        return false;
    }
	
	private void OnGoButtonClick(tk2dUIItem uiItem)
	{
		int tClickBuildingGUID = m_BuilingListDynamicListController.m_NowClickBuildingGUID;
		
		// Nothing happens when the selected guid has no building on the map.
		Building tSelectBuilding = Project2App.instance.mapManager.FindBuilding(tClickBuildingGUID);
		if(tSelectBuilding == null)
		{
			return;
		}
		
		// Selects the building's tile, moves the camera to it, then closes the menu by the same
		// path as the close button.
		tSelectBuilding.LocatedTile.OnSelect();
		
		Mit2DCamera.MoveToBuilding(tClickBuildingGUID, null);
		
		CloseEX();
	}
	
	private void OnInfoButtonClick(tk2dUIItem uiItem)
	{	
		int tClickBuildingGUID = m_BuilingListDynamicListController.m_NowClickBuildingGUID;
		
		// Opens the info panel first when it is hidden, so the data set next lands in a visible
		// panel.
		if(Singleton<GUIInfoAndUpgrade>.instance.gameObject.activeInHierarchy == false)
		{
			Singleton<GUIInfoAndUpgrade>.instance.CustomOpen(false, ENUM_InfoAndUpgradeShowType.Normal);
		}
		
		Singleton<GUIInfoAndUpgrade>.instance.SetDataByBuildingGUID(tClickBuildingGUID);
	}
	
	//篩選方式切換
	private void OnTagToggleButtonGroupChange(tk2dUIToggleButtonGroup toggleButtonGroup)
	{	
		int SeleceIndex = toggleButtonGroup.SelectedIndex;
		
		// Only tabs 0 to 5 map to filter types; the index is cast straight to the filter enum.
		if(SeleceIndex < 0 || SeleceIndex >= 6)
		{
			return;
		}
		
		m_BuildingTypeFilter.m_Type = (ENUM_BuildingListBuildingSortType)toggleButtonGroup.SelectedIndex;
		
		RefreshSlotAll();
		
		// After filtering, the selection goes back to the first row, the highlight follows it, and
		// the info panel shows the building held by slot 0.
		m_BuilingListDynamicListController.SetNowClickID(0);
		
		m_BuilingListDynamicListController.RefreshSelectContent();
		
		S_BuildingData tBuildingData = m_BuilingListDynamicListController.m_SlotList[m_BuilingListDynamicListController.m_NowClickID].m_BuildingData;
		if(tBuildingData == null)
		{
			return;
		}
		
		Singleton<GUIInfoAndUpgrade>.instance.SetDataByBuildingGUID(tBuildingData.guid);
	}
	
	//篩選切換
	private void OnTypeFilterToggleButtonToggle(tk2dUIToggleButton toggledUIToggleButton)
	{	
		// The toggle's index is the number after the CheckboxControlFilter prefix of its object
		// name, e.g. CheckboxControlFilter3 gives 3; a name without a numeric suffix makes
		// Convert.ToInt32 throw.
		int tIndex = System.Convert.ToInt32(toggledUIToggleButton.gameObject.name.Substring("CheckboxControlFilter".Length));
		
		if(tIndex < 0 || tIndex >= 6)
		{
			return;
		}
		
		if(toggledUIToggleButton.IsOn)
		{
			m_BuildingTypeFilter.type[tIndex] = true;
		}
		else
		{
			m_BuildingTypeFilter.type[tIndex] = false;
		}
		
		RefreshSlotAll();
	}
	
	//屬性排序種類切換
	private void OnSortToggleButtonGroupChange(tk2dUIToggleButtonGroup toggleButtonGroup)
	{
		int SelectIndex = toggleButtonGroup.SelectedIndex;
		
		// Seven sort types are accepted; the value is stored before refreshing because the
		// comparer reads it through the singleton.
		if(SelectIndex < 0 || SelectIndex >= 7)
		{
			return;
		}
		
		m_BuildingAttributeSort.sortType = (ENUM_BuildingListAttributeSortType)toggleButtonGroup.SelectedIndex;
		
		for(int i = 0; i < 5; i++)
		{	
			m_StatusSprite_L[i].gameObject.SetActive(false);
			m_StatusSprite_R[i].gameObject.SetActive(false);
		}
		
		// Only the first five sort types have status marker pairs, indexed by their enum value;
		// Level and any later types show none.
		switch(m_BuildingAttributeSort.sortType)
		{
		case ENUM_BuildingListAttributeSortType.HP:
		case ENUM_BuildingListAttributeSortType.Attack:
		case ENUM_BuildingListAttributeSortType.Defense:
		case ENUM_BuildingListAttributeSortType.ProduceSpeed:
		case ENUM_BuildingListAttributeSortType.Output:
			{
				m_StatusSprite_L[(int)m_BuildingAttributeSort.sortType].gameObject.SetActive(true);
				m_StatusSprite_R[(int)m_BuildingAttributeSort.sortType].gameObject.SetActive(true);
			}
			break;
		}
		
		RefreshSlotAll();
	}
	
	/// <summary>
	/// Flips the comparer's final result and shows the matching label before refreshing.
	/// </summary>
	private void OnAttributeReverseToggleButtonToggle(tk2dUIToggleButton toggledUIToggleButton)
	{
		if(toggledUIToggleButton.IsOn)
		{
			m_BuildingAttributeSort.reverseSort = true;
			m_ReverseText.text = GameDataDB.StrID(118);//反轉排序
		}
		else
		{
			m_BuildingAttributeSort.reverseSort = false;
			m_ReverseText.text = GameDataDB.StrID(117);//正常排序
		}
		
		RefreshSlotAll();
	}
	
	/// <summary>
	/// Orders buildings by the chosen attribute from their unit templates, larger values first,
	/// with ties broken by ascending template Order; reverseSort then flips the result.
	/// </summary>
	public class TopPriorityComparer : IComparer<S_BuildingData>
	{
		public int Compare(S_BuildingData x, S_BuildingData y)
		{
			int RetValue = 0;
			
			double tSortValue_X = 0, tSortValue_Y = 0;
			double tTmidOrder_X = 0, tTmidOrder_Y = 0;
			
			if(x != null && x is S_BuildingData && y != null && y is S_BuildingData)
			{
				// If either building lacks temp data, a template or template attributes, the pair
				// compares equal.
				if(Project2App.instance.roleSystem.GetRoleData().tempBuildingData.ContainsKey(x.guid) == false || Project2App.instance.roleSystem.GetRoleData().tempBuildingData.ContainsKey(y.guid) == false)
				{
					return 0;
				}
				
				S_Unit_Tmp tUnitX = GUIInfoAndUpgrade.GetUnitTemplateByBuildingGUID(x.guid);
				S_Unit_Tmp tUnitY = GUIInfoAndUpgrade.GetUnitTemplateByBuildingGUID(y.guid);
				if(tUnitX == null || tUnitY == null)
				{
					return 0;
				}
				
				S_BuildAttr_Table tUnitXAttr = tUnitX.Attr;
				S_BuildAttr_Table tUnitYAttr = tUnitY.Attr;
				if(tUnitXAttr == null || tUnitYAttr == null)
				{
					return 0;
				}
				
				tTmidOrder_X = tUnitX.Order;
				tTmidOrder_Y = tUnitY.Order;
				
				switch(Singleton<GUIBuildingList>.instance.m_BuildingAttributeSort.sortType)
				{
				case ENUM_BuildingListAttributeSortType.HP:
					{
						tSortValue_X = tUnitXAttr.MaxHP;
						tSortValue_Y = tUnitYAttr.MaxHP;
					}
					break;
				case ENUM_BuildingListAttributeSortType.Defense:
					{
						tSortValue_X = tUnitXAttr.Defense;
						tSortValue_Y = tUnitYAttr.Defense;
					}
					break;
				case ENUM_BuildingListAttributeSortType.Attack:
					{
						// Attack sorting ranks two towers by DPS; a tower comes before a non-tower
						// and two non-towers compare equal. These returns leave the method before
						// the Order tie-break and the reverse flip.
						if(tUnitX.Type == ENUM_UnitType.ENUM_UnitType_Tower && tUnitY.Type == ENUM_UnitType.ENUM_UnitType_Tower)
						{
							tSortValue_X = GetBuildingAttackDPSByGUID(x.guid);
							tSortValue_Y = GetBuildingAttackDPSByGUID(y.guid);
						}
						else if(tUnitX.Type == ENUM_UnitType.ENUM_UnitType_Tower && tUnitY.Type != ENUM_UnitType.ENUM_UnitType_Tower)
						{
							return -1;
						}
						else if(tUnitX.Type != ENUM_UnitType.ENUM_UnitType_Tower && tUnitY.Type == ENUM_UnitType.ENUM_UnitType_Tower)
						{
							return 1;
						}
						else
						{
							return 0;
						}
					}
					break;
				case ENUM_BuildingListAttributeSortType.ProduceSpeed:
					{
						// ProduceSpeed leaves both values at 0, so buildings are ordered by
						// template Order alone.
						tSortValue_X = 0;
						tSortValue_Y = 0;
					}
					break;
				case ENUM_BuildingListAttributeSortType.Output:
					{
						tSortValue_X = tUnitX.ProductPrice * tUnitX.ProductMax;
						tSortValue_Y = tUnitY.ProductPrice * tUnitY.ProductMax;
					}
					break;
				case ENUM_BuildingListAttributeSortType.Level:
					{
						tSortValue_X = tUnitX.Level;
						tSortValue_Y = tUnitY.Level;
					}
					break;
				
				case ENUM_BuildingListAttributeSortType.GUID:
					{
						tSortValue_X = x.guid;
						tSortValue_Y = y.guid;
					}
					break;
				}
			}
			
			// Higher value sorts first, e.g. MaxHP 500 against 300 gives -1, putting x ahead.
			if(tSortValue_X > tSortValue_Y)
			{
				RetValue = -1;
			}
			else if(tSortValue_X < tSortValue_Y)
			{
				RetValue = 1;
			}
			else
			{
				RetValue = 0;
			}
			
			//如果數值有相同的話，就要再排序第二優先的數值
			if(RetValue == 0)
			{
				if(tTmidOrder_X > tTmidOrder_Y)
				{
					RetValue = -1;
				}
				else if(tTmidOrder_X < tTmidOrder_Y)
				{
					RetValue = 1;
				}
				else
				{
					RetValue = 0;
				}
				
				// Negated so the tie-break runs the other way, lower Order first: Order 2 against
				// 5 gives 1 before negation and -1 after, so x comes first.
				RetValue = -RetValue;
			}
			
			if(Singleton<GUIBuildingList>.instance.m_BuildingAttributeSort.reverseSort == true)
			{
				RetValue = -RetValue;
			}
			
			return RetValue;
		}
	}
	
	/// <summary>
	/// Clears OutData and refills it in InData's order, dropping buildings with no template or
	/// outside the filter type.
	/// </summary>
	public void GetBuildingDataByTypeFilter(List<S_BuildingData> InData, ref List<S_BuildingData> OutData, S_BuildingTypeFilter TypeFilter)
	{
		OutData.Clear();
		
		foreach(S_BuildingData tBuildingData in InData)
		{	
			S_Unit_Tmp tUnitTmp = GUIInfoAndUpgrade.GetUnitTemplateByBuildingGUID(tBuildingData.guid);
			if(tUnitTmp == null)
			{
				continue;
			}
			
			if(CheckBuildNewType(TypeFilter.m_Type, tUnitTmp.Type) == false)
			{
				continue;
			}
			
			OutData.Add(tBuildingData);
		}
	}
	
	/// <summary>
	/// Filter values without a case here match no unit type.
	/// </summary>
	public static bool CheckBuildNewType(ENUM_BuildingListBuildingSortType BuildNewType, ENUM_UnitType UnitType)
	{
		switch(BuildNewType)
		{
		case ENUM_BuildingListBuildingSortType.Gold:
			{
				if(UnitType == ENUM_UnitType.ENUM_UnitType_Gold)
				{
					return true;
				}
			}
			break;
		case ENUM_BuildingListBuildingSortType.Soul:
			{
				if(UnitType == ENUM_UnitType.ENUM_UnitType_SP)
				{
					return true;
				}
			}
			break;
		case ENUM_BuildingListBuildingSortType.Defense:
			{
				if(C_RoleDataEx.IsDefBuildingUnit(UnitType))
				{
					return true;
				}
			}
			break;
		case ENUM_BuildingListBuildingSortType.Function:
			{
				if(C_RoleDataEx.IsFunctionBuildingUnit(UnitType))
				{
					return true;
				}
			}
			break;
		case ENUM_BuildingListBuildingSortType.Decoration:
			{
				if(UnitType == ENUM_UnitType.ENUM_UnitType_Deco)
				{
					return true;
				}
			}
			break;
		}
		
		return false;
	}
}
