/*
 * Runs the build menu. Awake gathers level-1 buildable unit templates once, then RefreshSlotAll
 * filters them by the selected tab into a scrolling slot list, which the nested
 * BuilingListDynamicListController manages. Open refreshes that list and the per-tab unbuilt-count
 * badges, and registers the menu with the app's translucent-mask, input-lock and open-UI lists;
 * Close removes it from all three. A slot click is routed by unit type to map expansion, road
 * expansion, a trap purchase or a new building. Each path is confirmed through
 * GUIItemMallConfirmBox, paid in gold or, when gold is short, in gems. The confirm callbacks
 * re-read the chosen entry through m_NowClickID, so that index must not change until the player
 * answers.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[PrefabAttribute("Prefabs/HUD/Menu/BuildNewMenu")]
public class GUIBuildNew : Singleton<GUIBuildNew>
{
	public GUIBuildNew()
	{
	}

	protected virtual void Awake()
	{
		// Step order matters here. InitTag sets the initial tab before OnChange is subscribed, so
		// that first selection does not run OnTagToggleButtonGroupChange. CollectUnit fills the
		// template cache before the slot graphics are created.
		InitPos();

		m_CloseButton.OnClickUIItem += OnCloseButtonClick;

		InitTag();

		m_TagToggleButtonGroup.OnChange += OnTagToggleButtonGroupChange;

		CollectUnit();
		// Builds one cUI_BuildNewSlot per pooled content item and wires its click handlers. It
		// reaches GUIBuildNew through the singleton, so the singleton instance must already
		// resolve while Awake is running.
		m_BuilingListDynamicListController.CreateListGraphics();

	}

	private void Start()
	{
		// Stretches the input mask collider to the full UI screen size, so the raycast in Update
		// can catch a click anywhere on screen.
		BoxCollider collider = m_InputMaskCollider.GetComponent< BoxCollider >();
		collider.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1f);
	}
	
	private void Update()
	{
		// While a tip is shown, a left click that hits the full-screen mask collider hides it. The
		// ray is cast from the GUI camera so that it matches UI coordinates.
		if (m_tipScript.GetShow() &&
			Input.GetKeyDown(KeyCode.Mouse0))
		{
			Ray ray = Project2App.instance.mit2DSystem.GetGUICamera().camera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (m_InputMaskCollider.GetComponent< BoxCollider >().Raycast(ray, out hit, Mathf.Infinity))
			{
				m_tipScript.SetHide();
			}
		}
	}

	private void OnEnable()
	{
		// The scroll subscription follows the enabled state, so a hidden menu does not handle
		// scroll events. OnDisable removes exactly the handler added here.
		m_BuilingListDynamicListController.m_ScrollableArea.OnScroll += m_BuilingListDynamicListController.OnScroll;
	}
	private void OnDisable()
	{
		m_BuilingListDynamicListController.m_ScrollableArea.OnScroll -= m_BuilingListDynamicListController.OnScroll;
	}

	public override void Open()
	{
		// These registrations are undone in Close. Opening twice without closing would register
		// the menu twice with each list.
		Project2App.instance.AddShowTranslucentMaskMenuList(gameObject);
		Project2App.instance.mapManager.AddLockInputMenuList(gameObject);

		// The list and the badges are refreshed before base.Open runs, so the menu appears with
		// current data.
		RefreshSlotAll();

		Singleton< GUIRoot >.instance.AddOpenUI(this);

		UpdateCountContent();


		base.Open();
	}

	public override void Close()
	{
		base.Close();
		
		// CloseEX disables the close button. Re-enabling it here lets the button work again the
		// next time the menu opens.
		m_CloseButton.enabled = true;
		Project2App.instance.RemoveShowTranslucentMaskMenuList(gameObject);
		Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);
		Singleton< GUIRoot >.instance.RemoveOpenUI(this);
	}

	public override void CloseEX()
	{
		base.CloseEX();
		m_CloseButton.enabled = false;
	}

	/// <summary>
	/// Decides whether an expansion entry may be bought, and shows a message box explaining any
	/// refusal when bMessage is true. An entry with no item mall record is refused for every type,
	/// roads included. Road entries are always allowed. Map expansion needs the castle level to
	/// reach EnableLv and mapExpandLv to be below 6. Road expansion compares EnableLv with
	/// mapExpandLv and needs the purchasable road level from GetCanBuySpaceExpandLv to be below 20.
	/// Any other unit type is allowed.
	/// </summary>
	public static bool CheckCanBuyExpand(S_Unit_Tmp unitTemplete, bool bMessage)
	{
		if (unitTemplete == null)
		{
			return false;
		}

		int GUID = unitTemplete.GUID;
		S_ItemMall_Tmp itemMallTemplete = GameDataDB.ItemMallDB.GetData(GUID);
		if (itemMallTemplete == null)
		{
			return false;
		}

		int MaxMapExpandLv = 0;
		int mapExpandLv = 0;

		if (unitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Road)
		{
			return true;
		}
		else if (unitTemplete.Type == ENUM_UnitType.ENUM_UnitType_MapExpand)
		{
			if (unitTemplete.EnableLv > Project2App.instance.roleSystem.GetRoleData().GetCastleLv())
			{
				if (bMessage)
				{
					Singleton< GUIMessageBox >.instance.Show(GameDataDB.StrID(147),
															 GameDataDB.StrID(137),
															 ENUM_MessageBoxType.OK)
					;
				}
				return false;
			}

			MaxMapExpandLv = 6;
			mapExpandLv = Project2App.instance.roleSystem.GetRoleData().baseRoleData.mapExpandLv;
			if (mapExpandLv >= MaxMapExpandLv)
			{
				if (bMessage)
				{
					Singleton< GUIMessageBox >.instance.Show(GameDataDB.StrID(152),
															 GameDataDB.StrID(137),
															 ENUM_MessageBoxType.OK);
				}
				return false;
			}

			return true;
		}
		else if (unitTemplete.Type == ENUM_UnitType.ENUM_UnitType_RoadExpand)
		{
			// The road expansion gate is checked against the map expansion level read from
			// baseRoleData, not against a separate road level.
			int RoadExpandLv = Project2App.instance.roleSystem.GetRoleData().baseRoleData.mapExpandLv;

			if (unitTemplete.EnableLv > RoadExpandLv)
			{
				if (bMessage)
				{
					Singleton< GUIMessageBox >.instance.Show(GameDataDB.StrID(153),
															 GameDataDB.StrID(137),
															 ENUM_MessageBoxType.OK)
					;
				}
				return false;
			}

			MaxMapExpandLv = 20;
			mapExpandLv = GetCanBuySpaceExpandLv(ENUM_ResourceMaxType.ENUM_ResourceMax_Road);
			if (mapExpandLv >= MaxMapExpandLv)
			{
				if (bMessage)
				{
					Singleton< GUIMessageBox >.instance.Show(GameDataDB.StrID(152),
															 GameDataDB.StrID(137),
															 ENUM_MessageBoxType.OK)
					;
				}
				return false;
			}
			
			return true;
		}

		return true;
	}

	/// <summary>
	/// Finds the next purchasable expansion level for a resource type by walking that type's item
	/// mall ID range and subtracting each entry's Count from the castle's expansion total. Missing
	/// IDs are skipped. The walk stops as soon as the total goes negative. Example for roads, with
	/// spaceExpand_Road 25 and each Count 10: ID 2300 leaves 15 and gives 2, ID 2301 leaves 5 and
	/// gives 3, ID 2302 goes to -5 and stops, so the result is 3.
	/// </summary>
	public static int GetCanBuySpaceExpandLv(ENUM_ResourceMaxType emType)
	{
		// The result is 1 when there is no castle data, when the type is not handled by the switch
		// (its range stays 0..0), or when the first entry already overdraws the total.
		int ret = 1;
		S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().GetBuildingData_Castle();

		if (buildingData == null)
		{
			return ret;
		}

		int SpaceExpand = 0;

		int BeginExpandBaseID = 0;
		int EndExpandBaseID = 0;

		switch (emType)
		{
			case ENUM_ResourceMaxType.ENUM_ResourceMax_Worker:
				{
					SpaceExpand = buildingData.castle.spaceExpand_Worker;
					BeginExpandBaseID = 1000;
					EndExpandBaseID = 1002;
				}
				break;
			case ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen:
				{
					SpaceExpand = buildingData.castle.spaceExpand_Citizen;
					BeginExpandBaseID = 1100;
					EndExpandBaseID = 1109;
				}
				break;
			case ENUM_ResourceMaxType.ENUM_ResourceMax_Road:
				{
					SpaceExpand = buildingData.castle.spaceExpand_Road;
					BeginExpandBaseID = 2300;
					EndExpandBaseID = 2318;
				}
				break;
			case ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackStarLv:
				{
					SpaceExpand = buildingData.castle.spaceExpand_BarrackStarLv;
					BeginExpandBaseID = 1200;
					EndExpandBaseID = 1217;
				}
				break;
			default:
				break;
		}

		for (int i = BeginExpandBaseID; i <= EndExpandBaseID; i++)
		{
			S_ItemMall_Tmp itemMallTemplete = GameDataDB.ItemMallDB.GetData(i);
			if (itemMallTemplete == null)
			{
				continue;
			}

			SpaceExpand -= itemMallTemplete.Count;

			if (SpaceExpand < 0)
			{
				break;
			}

			// The level is the entry's offset in the range plus 2. The first ID maps to 2, because
			// level 1 is the starting level before any purchase.
			int calcCntIndex = ((i - BeginExpandBaseID) + 1) + 1;
			ret = calcCntIndex;
		}

		return ret;
	}

	/// <summary>
	/// Same computation as GetCanBuySpaceExpandLv(ENUM_ResourceMax_Road), with the road ID range
	/// 2300 to 2318 fixed in place.
	/// </summary>
	public static int GetCanBuySpaceExpand_RoadLv()
	{
		int ret = 1;
		S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().GetBuildingData_Castle();

		if (buildingData == null)
		{
			return ret;
		}

		int SpaceExpand = 0;

		int BeginExpandBaseID = 2300;
		int EndExpandBaseID = 2318;

		SpaceExpand = buildingData.castle.spaceExpand_Road;

		for (int i = BeginExpandBaseID; i <= EndExpandBaseID; i++)
		{
			S_ItemMall_Tmp itemMallTemplete = GameDataDB.ItemMallDB.GetData(i);
			if (itemMallTemplete == null)
			{
				continue;
			}

			SpaceExpand -= itemMallTemplete.Count;

			if (SpaceExpand < 0)
			{
				break;
			}

			int calcCntIndex = ((i - BeginExpandBaseID) + 1) + 1;
			ret = calcCntIndex;
		}

		return ret;
	}

	/// <summary>
	/// Returns the guid of the building in Create or Upgrade state that has the least remaining
	/// time, or -1 when no building qualifies. A building whose unit template is missing is
	/// ignored.
	/// </summary>
	public static int GetUpgradeingLessTimeBuilding()
	{
		int ret = -1;
		TimeSpan nowLessSpan = new TimeSpan(0);

		foreach (KeyValuePair<int, S_BuildingData> kvp in Project2App.instance.roleSystem.GetRoleData().buildingData)
		{
			S_BuildingData buildingData = kvp.Value;
			if ((buildingData.state != ENUM_BuildingState.ENUM_BuildingState_Create) &&
				(buildingData.state != ENUM_BuildingState.ENUM_BuildingState_Upgrade))
			{
				continue;
			}

			S_Unit_Tmp unitTemplete = GameDataDB.UnitDB.GetData(buildingData.tmpID);
			if (unitTemplete == null)
			{
				continue;
			}

			TimeSpan buildSpan = Mit2DUtility.CacluLeftTime(buildingData.createTime, new TimeSpan(0, 0, unitTemplete.BuildTime));
			// Because ret is still -1, the first candidate is always taken, even though
			// nowLessSpan starts at zero. After that, a building replaces the current pick only
			// when its remaining seconds are strictly smaller, so on a tie the earlier one in
			// dictionary order stays.
			if (ret == -1 ||
				buildSpan.TotalSeconds < nowLessSpan.TotalSeconds)
			{
				nowLessSpan = buildSpan;
				ret = buildingData.guid;
			}
		}

		return ret;
	}

	/// <summary>
	/// Returns the remaining build time of one building. The result is a zero TimeSpan when the
	/// guid is not in the role's building data or its unit template is missing.
	/// </summary>
	public static TimeSpan GetBuildingUpgradeingLeftTimeByGUID(int buildingGUID)
	{
		TimeSpan ret = new TimeSpan(0);

		S_BuildingData buildingData = null;

		Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(buildingGUID, out buildingData);
		if (buildingData == null)
		{
			return ret;
		}

		S_Unit_Tmp unitTemplete = GameDataDB.UnitDB.GetData(buildingData.tmpID);
		if (unitTemplete == null)
		{
			return ret;
		}

		// TimeSpan(0, 0, BuildTime) reads the template's BuildTime as seconds.
		ret = Mit2DUtility.CacluLeftTime(buildingData.createTime, new TimeSpan(0, 0, unitTemplete.BuildTime));
		return ret;
	}

	/// <summary>
	/// Fills the template cache only once; after the first successful fill, later calls return at
	/// once. Iteration uses UnitDB's ordered cursor, so ResetByOrder must come before the
	/// GetDataByOrder loop. An entry is kept only if it is level 1, not the castle, and a building,
	/// trap or decoration type. Units with GUID at or above 13000000 are kept only for event-type
	/// accounts.
	/// </summary>
	public void CollectUnit()
	{
		if (m_CollectUnitTemplete.Count > 0)
		{
			return;
		}

		S_Unit_Tmp unitTemplete = null;
		int count = GameDataDB.UnitDB.GetDataSize();

		GameDataDB.UnitDB.ResetByOrder();

		for (int index = 0; index < count; ++index)
		{
			unitTemplete = GameDataDB.UnitDB.GetDataByOrder();

			if (unitTemplete.Level != 1)
			{
				continue;
			}
			if (unitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle)
			{
				continue;
			}
			if ((C_RoleDataEx.IsBuildingUnit(unitTemplete.Type) == false) &&
				(unitTemplete.Type != ENUM_UnitType.ENUM_UnitType_Trap) &&
				(unitTemplete.Type != ENUM_UnitType.ENUM_UnitType_Deco))
			{
				continue;
			}

			if (unitTemplete.GUID >= 13000000 &&
				Project2App.instance.roleSystem.GetRoleData().accountData.accountType != ENUM_AccountType.ENUM_AccountType_Event)
			{
				continue;
			}
			
			m_CollectUnitTemplete.Add(unitTemplete);
		}
	}

	private void InitTag()
	{
		// Starts on tab 6. The seven tab labels use string IDs 1501 to 1507, one per tab in index
		// order.
		m_TagToggleButtonGroup.SelectedIndex = 6;
		for (int index = 0; index < 7; ++index)
		{
			m_TagTextMeshGroup[index].text = GameDataDB.StrID(1501 + (index));
		}
	}

	/// <summary>
	/// Re-sorts the cache by Order, filters it into m_TempUnitTemplete for the current tab, and
	/// redraws the list. When m_SwitchType is set, the scroll position returns to the start and
	/// slot order resets first.
	/// </summary>
	public void RefreshSlotAll()
	{
		Mit2DUtility.InsertionSort(m_CollectUnitTemplete, new TopPriorityComparer().Compare);

		// 再照篩選條件挑令
		GetUnitTempleteByTypeFilter(m_CollectUnitTemplete, ref m_TempUnitTemplete, m_TypeFilter);

		// The controller is given the same list object that the filter clears and refills. Later
		// filter calls therefore change its display data directly, without reassigning it.
		m_BuilingListDynamicListController.m_DisplayData = m_TempUnitTemplete;

		if (m_SwitchType)
		{
			// Scroll 初始化成最左邊
			m_BuilingListDynamicListController.m_ScrollableArea.Value = 0f;

			m_BuilingListDynamicListController.ResetSlotByNameOrder();
		}
		m_BuilingListDynamicListController.UpdateListGraphics();
		m_BuilingListDynamicListController.RefreshAllListObject();
	}
	
	/// <summary>
	/// Clears OutData and appends the InData entries that match the filter's tab. For the Road tab
	/// it also appends at most one generated road-expansion entry and at most one generated
	/// map-expansion entry. Each is built from item mall data and is never in UnitDB.
	/// </summary>
	public static void GetUnitTempleteByTypeFilter(List<S_Unit_Tmp> InData,
												   ref List<S_Unit_Tmp> OutData,
												   S_BuildNewTypeFilter Filter)
	{
		OutData.Clear();

		foreach (S_Unit_Tmp unitTemplete in InData)
		{
			if (CheckBuildNewType(Filter.m_Type, unitTemplete.Type) == false)
			{	
				continue;
			}
			OutData.Add(unitTemplete);
		}


		if (Filter.m_Type == ENUM_BuildNewType.Road)
		{
			C_RoleDataEx roleData = Project2App.instance.roleSystem.GetRoleData();
			int mapExpandLv = roleData.baseRoleData.mapExpandLv;

			int CanBuySpcLv = GUIBuildNew.GetCanBuySpaceExpandLv(ENUM_ResourceMaxType.ENUM_ResourceMax_Road);

			// 硬碼道路 Slot
			for (int i = 2300; i <= 2318; i++)
			{
				S_ItemMall_Tmp itemMallTemplete = GameDataDB.ItemMallDB.GetData(i);
				if (itemMallTemplete == null)
				{
					continue;
				}

				if (itemMallTemplete.ServiceType != ENUM_ItemMallServiceType.ENUM_IMService_AddMax_Road)
				{
					continue;
				}

				int MaxBuyLv = 20;
				// For each ID, the level is (i - 2300) + 2. Levels up to the purchasable level are
				// skipped, except the last one (20), which is always shown. Example with
				// CanBuySpcLv 3: IDs 2300 and 2301 (levels 2 and 3) are skipped, and 2302 (level
				// 4) is added. The loop then stops.
				int calcCntIndex = ((i - 2300) + 1) + 1;
				if ((calcCntIndex <= CanBuySpcLv) &&
					(calcCntIndex != MaxBuyLv))
				{
					continue;
				}

				// Generated entries store the item mall ID in both GUID and Order. TipGUID is set
				// to -1, so the slot's name tip is disabled for them.
				S_Unit_Tmp roadExpandUnitTemplete = new S_Unit_Tmp();
				roadExpandUnitTemplete.GUID = i;
				roadExpandUnitTemplete.Name_CH = itemMallTemplete.Name_CH;
				roadExpandUnitTemplete.Name_EN = itemMallTemplete.Name_EN;
				roadExpandUnitTemplete.Type = ENUM_UnitType.ENUM_UnitType_RoadExpand;
				roadExpandUnitTemplete.Order = i;
				roadExpandUnitTemplete.TipGUID = -1;
				roadExpandUnitTemplete.EnableLv = itemMallTemplete.RequireLV;
				roadExpandUnitTemplete.Cost = itemMallTemplete.Price;
				roadExpandUnitTemplete.BuildTime = 0;
				roadExpandUnitTemplete.SpaceX = 0;
				roadExpandUnitTemplete.SpaceY = 0;
				roadExpandUnitTemplete.UnitResID = "RoadExpansion_lv01";

				OutData.Add(roadExpandUnitTemplete);

				break;
			}

			for (int i = 2350; i <= 2354; i++)
			{
				S_ItemMall_Tmp itemMallTemplete = GameDataDB.ItemMallDB.GetData(i);
				if (itemMallTemplete == null)
				{
					continue;
				}

				if (itemMallTemplete.ServiceType != ENUM_ItemMallServiceType.ENUM_IMService_MapExpand)
				{
					continue;
				}

				// Map expansion uses the same pattern over 2350 to 2354 with the player's
				// mapExpandLv. Example with mapExpandLv 2: ID 2350 (level 2) is skipped and 2351
				// (level 3) is added. Level 6 is never skipped.
				int MaxBuyLv = 6;
				int calcCntIndex = ((i - 2350) + 1) + 1;
				if ((calcCntIndex <= mapExpandLv) &&
					(calcCntIndex != MaxBuyLv))
				{
					continue;
				}

				S_Unit_Tmp roadExpandUnitTemplete = new S_Unit_Tmp();
				roadExpandUnitTemplete.GUID = i;
				roadExpandUnitTemplete.Name_CH = itemMallTemplete.Name_CH;
				roadExpandUnitTemplete.Name_EN = itemMallTemplete.Name_EN;
				roadExpandUnitTemplete.Type = ENUM_UnitType.ENUM_UnitType_MapExpand;
				roadExpandUnitTemplete.Order = i;
				roadExpandUnitTemplete.TipGUID = -1;
				roadExpandUnitTemplete.EnableLv = itemMallTemplete.RequireLV;
				roadExpandUnitTemplete.Cost = itemMallTemplete.Price;
				roadExpandUnitTemplete.BuildTime = 0;
				roadExpandUnitTemplete.SpaceX = 0;
				roadExpandUnitTemplete.SpaceY = 0;
				roadExpandUnitTemplete.UnitResID = "MapExpansion_lv01";

				OutData.Add(roadExpandUnitTemplete);

				break;
			}
		}
	}

	/// <summary>
	/// Maps a tab type to the unit types it accepts. Defense and Function defer to the C_RoleDataEx
	/// classifiers. Any other tab value, Road included, matches no unit type, so the Road tab shows
	/// only the generated expansion entries.
	/// </summary>
	public static bool CheckBuildNewType(ENUM_BuildNewType BuildNewType, ENUM_UnitType UnitType)
	{
		switch (BuildNewType)
		{
			case ENUM_BuildNewType.Gold:
				{
					if (UnitType == ENUM_UnitType.ENUM_UnitType_Gold)
					{
						return true;
					}
				}
				break;
			case ENUM_BuildNewType.Soul:
				{
					if (UnitType == ENUM_UnitType.ENUM_UnitType_SP)
					{
						return true;
					}
				}
				break;
			case ENUM_BuildNewType.Defense:
				{
					if (C_RoleDataEx.IsDefBuildingUnit(UnitType))
					{
						return true;
					}
				}
				break;
			case ENUM_BuildNewType.Function:
				{
					if (C_RoleDataEx.IsFunctionBuildingUnit(UnitType))
					{
						return true;
					}
				}
				break;
			case ENUM_BuildNewType.Trap:
				{
					if (UnitType == ENUM_UnitType.ENUM_UnitType_Trap)
					{
						return true;
					}
				}
				break;
			case ENUM_BuildNewType.Decoration:
				{
					if (UnitType == ENUM_UnitType.ENUM_UnitType_Deco)
					{
						return true;
					}
				}
				break;
			default:
				break;
		}

		return false;
	}

	private void OnCloseButtonClick(tk2dUIItem uiItem)
	{
		CloseEX();
	}

	private void OnTagToggleButtonGroupChange(tk2dUIToggleButtonGroup toggleButtonGroup)
	{
		// Indices outside 0 to 6 are ignored. A valid index is cast directly to ENUM_BuildNewType,
		// so tab order must match the enum order.
		int index = toggleButtonGroup.SelectedIndex;
		if (index < 0 || index >= 7)
		{
			return;
		}

		if (m_TypeFilter.m_Type != (ENUM_BuildNewType)toggleButtonGroup.SelectedIndex)
		{
			m_TypeFilter.m_Type = (ENUM_BuildNewType)toggleButtonGroup.SelectedIndex;
			// m_SwitchType is raised only for a real tab change, so the scroll reset happens then.
			// It is cleared right after the refresh that uses it.
			m_SwitchType = true;
		}

		RefreshSlotAll();

		m_SwitchType = false;

		// Selects the first entry of the new tab. If the info panel is open, it is updated with
		// the template of slot 0.
		m_BuilingListDynamicListController.SetNowClickID(0);
		m_BuilingListDynamicListController.RefreshSelectContent();

		S_Unit_Tmp unitTemplete = m_BuilingListDynamicListController.m_SlotList[m_BuilingListDynamicListController.m_NowClickID].m_UnitTemplete;
		if (unitTemplete != null && GUIInfoAndUpgrade.instance.gameObject.activeInHierarchy)
		{
			GUIInfoAndUpgrade.instance.SetDataByUnitTempleteID(unitTemplete.GUID);
		}
	}

	/// <summary>
	/// Shows a building's tip only when no tip is already visible. Update then hides the tip on the
	/// next click on the mask. The slot is found by matching the clicked name item, and the tip
	/// text is wrapped at width 999 before display.
	/// </summary>
	public void OnBuildingNameClick(tk2dUIItem uiItem)
	{
		if (m_tipScript.GetShow() == false)
		{
			cUI_BuildNewSlot tmpSlot = m_BuilingListDynamicListController.m_SlotList.Find(r => r.m_BuildingNameUIItem.Equals(uiItem));
			S_Tip_Tmp tipTemplete = GameDataDB.TipDB.GetData(tmpSlot.m_UnitTemplete.TipGUID);

			string wordWarp = TextMeshHelper.WarpWord(tipTemplete.TipText, 999);

			m_tipScript.ShowTip(wordWarp, uiItem.transform.position);
		}
	}
	
	/// <summary>
	/// Badges cover tab indices 0 to 4 only. A badge is shown with its number when the count is
	/// above zero and hidden otherwise.
	/// </summary>
	private void UpdateCountContent()
	{
		int notBuiltCount = 0;
		for (int index = 0; index <= 4; ++index)
		{
			notBuiltCount = GetNotBuiltCount((ENUM_BuildNewType)index);
			if (notBuiltCount > 0)
			{
				m_countContent[index].gameObject.SetActive(true);
				m_countText[index].text = string.Format("{0}", notBuiltCount);
			}
			else
			{
				m_countContent[index].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Adds up the remaining placements for every cached template on the given tab. Traps use the
	/// bought count and other types use the built count. Passing Max counts every type except
	/// decorations.
	/// </summary>
	public int GetNotBuiltCount(ENUM_BuildNewType buildingType)
	{
		int notBuiltCount = 0;
		foreach (S_Unit_Tmp unitTemplete in m_CollectUnitTemplete)
		{
			if (buildingType == ENUM_BuildNewType.Max)
			{
				if (CheckBuildNewType(ENUM_BuildNewType.Decoration,
				                      unitTemplete.Type) == false)
				{
					if (unitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Trap)
					{
						notBuiltCount += GetTrapNotBoughtCount(unitTemplete);
					}
					else
					{
						notBuiltCount += GetBuildingNotBuiltCount(unitTemplete);
					}
				}
			}
			else 
			{
				if (CheckBuildNewType(buildingType, unitTemplete.Type))
				{
					if (unitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Trap)
					{
						notBuiltCount += GetTrapNotBoughtCount(unitTemplete);
					}
					else
					{
						notBuiltCount += GetBuildingNotBuiltCount(unitTemplete);
					}
				}
			}
		}

		return notBuiltCount;
	}

	/// <summary>
	/// Trap allowance comes from MaxCount indexed by castle level minus one, clamped at 0. Example:
	/// castle level 3 reads MaxCount[2]; with 4 allowed and 1 owned, the result is 3. A negative
	/// result is logged in the editor and still returned.
	/// </summary>
	private int GetTrapNotBoughtCount(S_Unit_Tmp unitTemplete)
	{
		int iMaxLv = Mathf.Max(Project2App.instance.roleSystem.GetRoleData().GetCastleLv() - 1, 0);
		int totalCount = unitTemplete.MaxCount[iMaxLv];
		totalCount -= Project2App.instance.roleSystem.GetRoleData().GetTrapCount_ByTmpID(unitTemplete.GetGUID());

		if (totalCount < 0)
			Mit2DUtility.DebugErrorLogForUnityEditor("GetTrapNotBoughtCount 回傳值錯誤:" + totalCount.ToString());

		return totalCount;
	}

	/// <summary>
	/// Same calculation as the trap version, but subtracts the decorations counted by
	/// GetDecoCount_ByTmpID.
	/// </summary>
	private int GetDecoNotBoughtCount(S_Unit_Tmp unitTemplete)
	{
		int iMaxLv = Mathf.Max(Project2App.instance.roleSystem.GetRoleData().GetCastleLv() - 1, 0);
		int totalCount = unitTemplete.MaxCount[iMaxLv];
		totalCount -= Project2App.instance.roleSystem.GetRoleData().GetDecoCount_ByTmpID(unitTemplete.GetGUID());

		if (totalCount < 0)
			Mit2DUtility.DebugErrorLogForUnityEditor("GetDecoNotBoughtCount 回傳值錯誤:" + totalCount.ToString());

		return totalCount;
	}

	/// <summary>
	/// Remaining building placements are the castle-level allowance minus the number of this
	/// building already counted by GetSpecBuildingCount. The result may be negative and is returned
	/// as is.
	/// </summary>
	private int GetBuildingNotBuiltCount(S_Unit_Tmp unitTemplete)
	{
		int iMaxLv = 0;
		int totalCount = 0;
		int nowCount = 0;
		int notBuiltCount = 0;

		iMaxLv = Mathf.Max(Project2App.instance.roleSystem.GetRoleData().GetCastleLv() - 1, 0);
		totalCount = unitTemplete.MaxCount[iMaxLv];
		nowCount = Project2App.instance.roleSystem.GetRoleData().GetSpecBuildingCount(unitTemplete);
		notBuiltCount = totalCount - nowCount;

		return notBuiltCount;
	}

	/// <summary>
	/// After a trap purchase, the list, the tab badges and the HUD unbuilt count are refreshed so
	/// they show the new trap count.
	/// </summary>
	public void BuyTrapSuccess()
	{
		RefreshSlotAll();

		UpdateCountContent();

		// HUD建築未蓋数量Tip
		GUIHUD.instance.UpdateUnbuildBuildingCount();

		Singleton<GUIMessageFadeBar>.instance.ShowMessage(GameDataDB.StrID(1517));
	}

	[System.Serializable]
	public class BuilingListDynamicListController : DynamicListController
	{
		/// <summary>
		/// Time of the last accepted slot click. Zero means no click has been accepted yet, which
		/// turns off the debounce for the first click.
		/// </summary>
		private float m_LastSlotButtonClickTime = 0f;
		/// <summary>
		/// One wrapper per pooled content item, added in creation order; each wrapper's m_SlotGUID
		/// is its index in this list.
		/// </summary>
		public List< cUI_BuildNewSlot > m_SlotList = new List< cUI_BuildNewSlot >();
	
		public BuilingListDynamicListController()
		{
			m_NowClickID = 0;
		}

		/// <summary>
		/// Index into m_DisplayData of the current selection. The confirm callbacks read it again
		/// when the player answers, so it must stay the same between the slot click and the OK
		/// press.
		/// </summary>
		public int m_NowClickID { get; private set; }

		public void SetNowClickID(int ClickID)
		{
			// Negative indices are ignored and the old selection is kept. No upper bound is
			// checked here.
			if (ClickID < 0)
			{
				return;
			}
			m_NowClickID = ClickID;
		}
	
		// override function
		public List< S_Unit_Tmp > m_DisplayData = new List< S_Unit_Tmp >();

		public override int GetDisplayDataCount()
		{
			return m_DisplayData.Count;
		}
		public tk2dSprite m_Arrow_L;
		public tk2dSprite m_Arrow_R;

		public override void CreateListGraphics()
		{
			base.CreateListGraphics();

			int slotGUID = 0;
			// Slots are wrapped only for the items in m_UnusedContentItems at this moment,
			// numbered from 0 in that order.
			foreach (Transform contentRoot in m_UnusedContentItems)
			{
				cUI_BuildNewSlot slot = new cUI_BuildNewSlot();
				slot.Init(contentRoot.gameObject);

				slot.m_SlotGUID = slotGUID;
				slot.m_Base.OnClickUIItem += OnSlotButtonClick;
				slot.m_BuildingNameUIItem.OnClickUIItem += Singleton< GUIBuildNew >.instance.OnBuildingNameClick;
				m_SlotList.Add(slot);
				slotGUID++;
			}
		}

		protected override void CustomizeListObject(Transform contentRoot, int itemId)
		{
			base.CustomizeListObject(contentRoot, itemId);

			// The pooled transform is mapped back to its slot wrapper. A transform with no wrapper
			// gets only the base customisation.
			int slotGUID = m_SlotList.FindIndex(r => r.m_Base.transform.Equals(contentRoot));
			if (slotGUID < 0)
			{
				return;
			}

			m_SlotList[slotGUID].SetData(m_DisplayData[itemId]);

			// The name tip is enabled only for entries with a real tip. Generated expansion
			// entries use -1 and so have no tip.
			if (m_DisplayData[itemId].TipGUID == -1)
			{
				m_SlotList[slotGUID].m_BuildingNameUIItem.enabled = false;
			}
			else
			{
				m_SlotList[slotGUID].m_BuildingNameUIItem.enabled = true;
			}
		}

		protected override void ClearListObject(Transform contentRoot)
		{
			base.ClearListObject(contentRoot);
			
			int slotGUID = m_SlotList.FindIndex(r => r.m_Base.transform.Equals(contentRoot));
			if (slotGUID < 0)
			{
				return;
			}
			m_SlotList[slotGUID].SetEmpty();
		}

		public override void UpdateListGraphics()
		{
			base.UpdateListGraphics();
			// Both arrows are shown first, then hidden by case. Both are hidden when the content
			// fits in view. Only the left arrow is hidden at scroll value 0 or less, and only the
			// right arrow at 1 or more.
			m_Arrow_L.gameObject.SetActive(true);
			m_Arrow_R.gameObject.SetActive(true);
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

		public void RefreshSelectContent()
		{
			if (m_DisplayData == null ||
			    m_DisplayData.Count == 0)
			{
				return;
			}

			S_Unit_Tmp pUnitTemplete = m_DisplayData[m_NowClickID];
			if (pUnitTemplete == null)
			{
				return;
			}

			int SlotGUID = m_SlotList.FindIndex(r => r.m_GUID.Equals(pUnitTemplete.GUID));
			if (SlotGUID < 0 || SlotGUID >= m_SlotList.Count)
			{
				return;
			}
		}

		private void OnSlotButtonClick(tk2dUIItem uiItem)
		{	
			// Clicks that come sooner than cSingleton.m_BlockDoubleClickTime after the last
			// accepted click are dropped. The time is recorded only for clicks that pass this
			// check.
			float CurrClickTime = Time.realtimeSinceStartup;
			if (m_LastSlotButtonClickTime != 0)
			{
				if (CurrClickTime - m_LastSlotButtonClickTime < cSingleton.m_BlockDoubleClickTime)
				{
					return;
				}
			}

			m_LastSlotButtonClickTime = CurrClickTime;
			
			// The index of the cached content item that was clicked.
			
			Debug.Log("GUIBuildNew::OnSlotButtonClick()");
			int i = 0;
			int ClickedCachedIndex = -1;
			// Finds which cached content item holds the clicked element. Adding m_FirstCachedItem
			// turns that position into a display index; for example, first cached item 5 and
			// position 2 give 7. If no item matches, the position stays -1, and the range check
			// below rejects any result outside the list.
			foreach (Transform contentRoot in m_CachedContentItems)
			{
				if (uiItem.transform.IsChildOf(contentRoot))
				{
					ClickedCachedIndex = i;
					break;
				}
				
				++i;
			}
			
			m_NowClickID = m_FirstCachedItem + ClickedCachedIndex;

			if (m_NowClickID < 0 || m_NowClickID >= m_DisplayData.Count)
			{
				return;
			}
			
			RefreshSelectContent();
			
			S_Unit_Tmp selUnitTemplete = m_DisplayData[m_NowClickID];
			if (selUnitTemplete == null)
			{
				return;
			}
			
			// 判斷是地圖擴充
			if (selUnitTemplete.Type == ENUM_UnitType.ENUM_UnitType_MapExpand)
			{
				int id = selUnitTemplete.GUID;
				S_ItemMall_Tmp itemMallTemplete = GameDataDB.ItemMallDB.GetData(id);
				if (itemMallTemplete == null)
				{
					return;
				}

				// Passing true makes CheckCanBuyExpand show its own refusal message, so this path
				// returns without any message of its own.
				if (!GUIBuildNew.CheckCanBuyExpand(selUnitTemplete, true))
				{
					return;
				}

				int price = itemMallTemplete.Price;

				// With enough gold, the player confirms a gold purchase. Otherwise the gold
				// shortfall is converted to a gem price by GetResourceBuyPrice, and the player is
				// asked to pay that many gems instead. Each branch registers the matching OK
				// callback.
				if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold >= price)
				{
					// 有足夠的金錢
					GUIItemMallConfirmBox.instance.SetTitle(GameDataDB.StrID(1511));
					GUIItemMallConfirmBox.instance.SetMessage(string.Format(GameDataDB.StrID(1509), price, GameDataDB.StrID(901), itemMallTemplete.Name_CH));
					GUIItemMallConfirmBox.instance.SetOKButtonOnClick(OnMapExpandOKClick);
					GUIItemMallConfirmBox.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_Gold, price);
				}
				else
				{
					// 金錢不足, 提問是否要購買
					int lackGoldCnt = price - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
					GUIItemMallConfirmBox.instance.SetTitle(GameDataDB.StrID(1511));
					
					int lackGemCnt = 0;
					C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, lackGoldCnt, ref lackGemCnt);
					GUIItemMallConfirmBox.instance.SetMessage(string.Format(GameDataDB.StrID(1510), lackGoldCnt, GameDataDB.StrID(901),
					                                                        lackGemCnt, GameDataDB.StrID(903),
					                                                        itemMallTemplete.Name_CH));
					
					GUIItemMallConfirmBox.instance.SetOKButtonOnClick(OnMapExpandByGemOKClick);
					GUIItemMallConfirmBox.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, lackGemCnt);
				}

				return;
			}
			else if (selUnitTemplete.Type == ENUM_UnitType.ENUM_UnitType_RoadExpand)
			{
				int id = selUnitTemplete.GUID;
				S_ItemMall_Tmp itemMallTemplete = GameDataDB.ItemMallDB.GetData(id);
				if (itemMallTemplete == null)
				{
					return;
				}

				if (!GUIBuildNew.CheckCanBuyExpand(selUnitTemplete, true))
				{
					return;
				}

				int price = itemMallTemplete.Price;
				
				if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold >= price)
				{
					// 有足夠的金錢
					GUIItemMallConfirmBox.instance.SetTitle(GameDataDB.StrID(1512));
					GUIItemMallConfirmBox.instance.SetMessage(string.Format(GameDataDB.StrID(1509), price, GameDataDB.StrID(901), itemMallTemplete.Name_CH));
					GUIItemMallConfirmBox.instance.SetOKButtonOnClick(OnRoadExpandOKClick);
					GUIItemMallConfirmBox.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_Gold, price);
				}
				else
				{
					// 金錢不足, 提問是否要購買
					int lackGoldCnt = price - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
					GUIItemMallConfirmBox.instance.SetTitle(GameDataDB.StrID(1512));
					
					int lackGemCnt = 0;
					C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, lackGoldCnt, ref lackGemCnt);
					GUIItemMallConfirmBox.instance.SetMessage(string.Format(GameDataDB.StrID(1510), lackGoldCnt, GameDataDB.StrID(901),
					                                                        lackGemCnt, GameDataDB.StrID(903),
					                                                        itemMallTemplete.Name_CH));
					
					GUIItemMallConfirmBox.instance.SetOKButtonOnClick(OnRoadExpandByGemOKClick);
					GUIItemMallConfirmBox.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, lackGemCnt);
				}
				
				return;
			}
			else if (selUnitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Trap)
			{
				// 判斷是陷阱
				TrapSlotButtonClick();
			}
			else
			{
				// Every entry that is not an expansion or a trap is handled as a normal building,
				// looked up again by its template GUID.
				SlotButtonClick(selUnitTemplete.GetGUID());
			}
		}

		/// <summary>
		/// Checks that the castle level reaches the building's EnableLv and that the number built
		/// is below the castle-level allowance. Then it either places the building at once with
		/// gold or asks to cover the gold shortfall with gems. Decorations are counted with
		/// Mit2DUtility.GetDecoBuiltCount and other buildings with GetSpecBuildingCount.
		/// </summary>
		public void SlotButtonClick(int BuildingTemplateID)
		{
			S_Unit_Tmp selUnitTemplete = GameDataDB.UnitDB.GetData(BuildingTemplateID);
			if (selUnitTemplete == null)
			{
				return;
			}
			
			if (selUnitTemplete.EnableLv > Project2App.instance.roleSystem.GetRoleData().GetCastleLv())
			{
				Singleton< GUIMessageBox >.instance.Show(GameDataDB.StrID(147),
				                                         GameDataDB.StrID(137),
				                                         ENUM_MessageBoxType.OK)
				;
				return;
			}
			
			int iMaxLv = Mathf.Max(Project2App.instance.roleSystem.GetRoleData().GetCastleLv() - 1, 0);
			int MaxBuildingCount = selUnitTemplete.MaxCount[iMaxLv];
			int BuildingCount = 0;
			if (selUnitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Deco)
			{
				BuildingCount = Mit2DUtility.GetDecoBuiltCount(selUnitTemplete);
			}
			else
			{
				BuildingCount = Project2App.instance.roleSystem.m_PlayerRoleData.GetSpecBuildingCount(selUnitTemplete);
			}
			
			if (BuildingCount >= MaxBuildingCount)
			{
				Singleton< GUIMessageBox >.instance.Show(GameDataDB.StrID(152),
				                                         GameDataDB.StrID(137),
				                                         ENUM_MessageBoxType.OK)
				;
				return;
			}
			
			if (selUnitTemplete.Cost > Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold)
			{
				// 金錢不足, 提問是否要購買
				int lackGoldCnt = selUnitTemplete.Cost - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
				GUIItemMallConfirmBox.instance.SetTitle(GameDataDB.StrID(1001));
				
				int lackGemCnt = 0;
				C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, lackGoldCnt, ref lackGemCnt);
				GUIItemMallConfirmBox.instance.SetMessage(string.Format(GameDataDB.StrID(1508), lackGoldCnt, GameDataDB.StrID(901), 
				                                                        lackGemCnt, GameDataDB.StrID(903), 
				                                                        selUnitTemplete.Name_CH));
				
				GUIItemMallConfirmBox.instance.SetOKButtonOnClick(OnBulidNewBuildingByGemOKClick);
				GUIItemMallConfirmBox.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, lackGemCnt);
			}
			else
			{
				// Placement is handed to the map manager and the menu closes through CloseEX.
				Project2App.instance.mapManager.BulidNewBuilding(selUnitTemplete.GUID);
				Singleton<GUIBuildNew>.instance.CloseEX();
			}
		}

		/// <summary>
		/// Trap purchases use the entry at m_NowClickID, so the caller must set that index first.
		/// The price is read from the trap template's Cost array, indexed by the number of this
		/// trap already bought. For example, with 2 owned the price is Cost[2]. The count check
		/// above keeps that index below the castle-level allowance.
		/// </summary>
		public void TrapSlotButtonClick()
		{
			S_Unit_Tmp TrapTemplete = m_DisplayData[m_NowClickID];
			
			if (TrapTemplete.EnableLv > Project2App.instance.roleSystem.GetRoleData().GetCastleLv())
			{
				Singleton< GUIMessageBox >.instance.Show(GameDataDB.StrID(147),
				                                         GameDataDB.StrID(137),
				                                         ENUM_MessageBoxType.OK)
				;
				return;
			}
			
			int iMaxLv = Mathf.Max(Project2App.instance.roleSystem.GetRoleData().GetCastleLv() - 1, 0);
			int MaxBuildingCount = TrapTemplete.MaxCount[iMaxLv];
			int BuildingCount = Project2App.instance.roleSystem.GetRoleData().GetTrapCount_ByTmpID(TrapTemplete.GetGUID());
			if (BuildingCount >= MaxBuildingCount)
			{
				Singleton< GUIMessageBox >.instance.Show(GameDataDB.StrID(152),
				                                         GameDataDB.StrID(137),
				                                         ENUM_MessageBoxType.OK)
				;
				return;
			}
			
			S_Trap_Tmp trapTemplete = GameDataDB.TrapDB.GetData(TrapTemplete.GetGUID());
			if (trapTemplete == null)
			{
				Mit2DUtility.DebugErrorLogForUnityEditor("取得陷阱樣板失敗");
				return;
			}
			
			int BoughtCount = Project2App.instance.roleSystem.GetRoleData().GetTrapCount_ByTmpID(TrapTemplete.GetGUID());
			int buyCost = trapTemplete.Cost[BoughtCount];
			
			if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold >= buyCost)
			{
				// 有足夠的金錢
				GUIItemMallConfirmBox.instance.SetTitle(GameDataDB.StrID(1518));
				GUIItemMallConfirmBox.instance.SetMessage(string.Format(GameDataDB.StrID(1509), buyCost, GameDataDB.StrID(901), trapTemplete.Name_CH));
				GUIItemMallConfirmBox.instance.SetOKButtonOnClick(OnBuyTrapOKClick);
				GUIItemMallConfirmBox.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_Gold, buyCost);
			}
			else
			{
				// 金錢不足, 提問是否要購買
				int lackGoldCnt = buyCost - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
				GUIItemMallConfirmBox.instance.SetTitle(GameDataDB.StrID(1518));
				
				int lackGemCnt = 0;
				C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, lackGoldCnt, ref lackGemCnt);
				GUIItemMallConfirmBox.instance.SetMessage(string.Format(GameDataDB.StrID(1510), lackGoldCnt, GameDataDB.StrID(901), 
				                                                        lackGemCnt, GameDataDB.StrID(903), 
				                                                        trapTemplete.Name_CH));
				
				GUIItemMallConfirmBox.instance.SetOKButtonOnClick(OnBuyTrapByGemOKClick);
				GUIItemMallConfirmBox.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, lackGemCnt);
				return;
			}
		}

		
		/// <summary>
		/// Selects the clicked entry the same way as OnSlotButtonClick, but without the debounce.
		/// It then opens the info panel if it is not already active and loads that unit into it.
		/// </summary>
		private void OnSlotInfoButtonClick(tk2dUIItem uiItem)
		{	
			int i = 0;
			int ClickedCachedIndex = -1;
			foreach (Transform contentRoot in m_CachedContentItems)
			{
				if (uiItem.transform.IsChildOf(contentRoot))
				{
					ClickedCachedIndex = i;
					break;
				}
				
				++i;
			}
			
			m_NowClickID = m_FirstCachedItem + ClickedCachedIndex;

			if (m_NowClickID < 0 || m_NowClickID >= m_DisplayData.Count)
			{
				return;
			}
			
			S_Unit_Tmp selUnitTemplete = m_DisplayData[m_NowClickID];
			if (selUnitTemplete == null)
			{
				return;
			}
			
			RefreshSelectContent();
			
			// 開啟詳細內容
			if (GUIInfoAndUpgrade.instance.gameObject.activeInHierarchy == false)
			{
				Singleton< GUIInfoAndUpgrade >.instance.CustomOpen(false, ENUM_InfoAndUpgradeShowType.Normal);
			}
			Singleton< GUIInfoAndUpgrade >.instance.SetDataByUnitTempleteID(selUnitTemplete.GUID);
		}

		/// <summary>
		/// Runs when the player confirms a gold map expansion. It looks up the item mall entry by
		/// Order, which holds the item mall ID for generated entries. Gold is checked again before
		/// the purchase request; if gold has dropped below the price, nothing happens.
		/// </summary>
		private void OnMapExpandOKClick(tk2dUIItem uiItem)
		{
			if (m_DisplayData == null ||
			    m_DisplayData.Count == 0)
			{
				return;
			}
			
			S_Unit_Tmp selUnitTemplete = m_DisplayData[m_NowClickID];
			if (selUnitTemplete == null)
			{
				return;
			}
			
			int id = selUnitTemplete.Order;
			S_ItemMall_Tmp itemMallTemplete = GameDataDB.ItemMallDB.GetData(id);
			if (itemMallTemplete == null)
			{
				return;
			}

			int price = itemMallTemplete.Price;
			
			if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold >= price)
			{
				JsonSlot_ItemMall.ItemMallBuy(id, 1, 0, 0, 0, 0);
			}
		}
		
		/// <summary>
		/// Runs when the player confirms paying for a map expansion with gems. The gem price is
		/// recomputed from the current gold shortfall. If the player's item mall points are too
		/// low, this menu is registered to close with the item mall, and an OK/Cancel box offers
		/// the in-app purchase route. Otherwise the purchase request is sent.
		/// </summary>
		private void OnMapExpandByGemOKClick(tk2dUIItem uiItem)
		{
			if (m_DisplayData == null ||
			    m_DisplayData.Count == 0)
			{
				return;
			}
			
			S_Unit_Tmp selUnitTemplete = m_DisplayData[m_NowClickID];
			if (selUnitTemplete == null)
			{
				return;
			}
			
			int id = selUnitTemplete.Order;
			S_ItemMall_Tmp itemMallTemplete = GameDataDB.ItemMallDB.GetData(id);
			if (itemMallTemplete == null)
			{
				return;
			}

			int price = itemMallTemplete.Price;
			int lackGoldCnt = price - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
			int lackGemCnt = 0;
			C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, lackGoldCnt, ref lackGemCnt);
			int needGemCnt = lackGemCnt;
			if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < needGemCnt)
			{
				// 檢查鑽石不足
				Singleton< GUIItemMall >.instance.m_WaitCloseUIList.Add(GUIBuildNew.instance);
				Singleton< GUIOKCancelBox >.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
				Singleton< GUIOKCancelBox >.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
				Singleton< GUIOKCancelBox >.instance.SetOKButtonOnClick(Singleton< GUIItemMall >.instance.OnGoToIAPOKClick);
				Singleton< GUIOKCancelBox >.instance.SetCancelButtonOnClick(Singleton< GUIItemMall >.instance.OnGoToIAPCancelClick);
				Singleton< GUIOKCancelBox >.instance.OpenEX();
			}
			else
			{
				JsonSlot_ItemMall.ItemMallBuy(id, 1, 0, 0, 0, 0);
			}
		}
		
		/// <summary>
		/// Same as the map-expansion gold confirm, but the item mall entry is looked up by GUID.
		/// Gold is checked again before the purchase request is sent.
		/// </summary>
		private void OnRoadExpandOKClick(tk2dUIItem uiItem)
		{
			if (m_DisplayData == null ||
			    m_DisplayData.Count == 0)
			{
				return;
			}
			
			S_Unit_Tmp selUnitTemplete = m_DisplayData[m_NowClickID];
			if (selUnitTemplete == null)
			{
				return;
			}
			
			int id = selUnitTemplete.GUID;
			S_ItemMall_Tmp itemMallTemplete = GameDataDB.ItemMallDB.GetData(id);
			if (itemMallTemplete == null)
			{
				return;
			}

			int price = itemMallTemplete.Price;
			
			if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold >= price)
			{
				JsonSlot_ItemMall.ItemMallBuy(id, 1, 0, 0, 0, 0);
			}
		}
		
		/// <summary>
		/// Same flow as the map-expansion gem confirm, applied to the road-expansion entry.
		/// </summary>
		private void OnRoadExpandByGemOKClick(tk2dUIItem uiItem)
		{
			if (m_DisplayData == null ||
			    m_DisplayData.Count == 0)
			{
				return;
			}
			
			S_Unit_Tmp selUnitTemplete = m_DisplayData[m_NowClickID];
			if (selUnitTemplete == null)
			{
				return;
			}
			
			int id = selUnitTemplete.GUID;
			S_ItemMall_Tmp itemMallTemplete = GameDataDB.ItemMallDB.GetData(id);
			if (itemMallTemplete == null)
			{
				return;
			}
			
			int price = itemMallTemplete.Price;
			int lackGoldCnt = price - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
			int lackGemCnt = 0;
			C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, lackGoldCnt, ref lackGemCnt);
			int needGemCnt = lackGemCnt;
			if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < needGemCnt)
			{
				// 檢查鑽石不足
				Singleton< GUIItemMall >.instance.m_WaitCloseUIList.Add(GUIBuildNew.instance);
				Singleton< GUIOKCancelBox >.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
				Singleton< GUIOKCancelBox >.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
				Singleton< GUIOKCancelBox >.instance.SetOKButtonOnClick(Singleton< GUIItemMall >.instance.OnGoToIAPOKClick);
				Singleton< GUIOKCancelBox >.instance.SetCancelButtonOnClick(Singleton< GUIItemMall >.instance.OnGoToIAPCancelClick);
				Singleton< GUIOKCancelBox >.instance.OpenEX();
			}
			else
			{
				JsonSlot_ItemMall.ItemMallBuy(id, 1, 0, 0, 0, 0);
			}
		}
		
		/// <summary>
		/// Recomputes the gem cost of the gold shortfall. If item mall points are too low, it
		/// offers the in-app purchase route. Otherwise it places the building exactly as the gold
		/// path does and closes the menu.
		/// </summary>
		private void OnBulidNewBuildingByGemOKClick(tk2dUIItem uiItem)
		{
			if (m_DisplayData == null ||
			    m_DisplayData.Count == 0)
			{
				return;
			}
			
			S_Unit_Tmp selUnitTemplete = m_DisplayData[m_NowClickID];
			if (selUnitTemplete == null)
			{
				return;
			}
			
			int lackGoldCnt = selUnitTemplete.Cost - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
			int lackGemCnt = 0;
			C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, lackGoldCnt, ref lackGemCnt);
			int needGemCnt = lackGemCnt;
			if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < needGemCnt)
			{
				// 檢查鑽石不足
				Singleton< GUIItemMall >.instance.m_WaitCloseUIList.Add(GUIBuildNew.instance);
				Singleton< GUIOKCancelBox >.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
				Singleton< GUIOKCancelBox >.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
				Singleton< GUIOKCancelBox >.instance.SetOKButtonOnClick(Singleton< GUIItemMall >.instance.OnGoToIAPOKClick);
				Singleton< GUIOKCancelBox >.instance.SetCancelButtonOnClick(Singleton< GUIItemMall >.instance.OnGoToIAPCancelClick);
				Singleton< GUIOKCancelBox >.instance.OpenEX();
			}
			else
			{
				Project2App.instance.mapManager.BulidNewBuilding(selUnitTemplete.GUID);
				Singleton<GUIBuildNew>.instance.CloseEX();
			}
		}
		
		private void OnBuyTrapOKClick(tk2dUIItem uiItem)
		{
			S_Unit_Tmp TrapTemplete = m_DisplayData[m_NowClickID];
			if (TrapTemplete == null)
			{
				return;
			}
			
			S_Trap_Tmp trapTemplete = GameDataDB.TrapDB.GetData(TrapTemplete.GetGUID());
			if (trapTemplete == null)
			{
				Mit2DUtility.DebugErrorLogForUnityEditor("取得陷阱樣板失敗");
				return;
			}
			
			// No gold check is made here; the price shown in the confirmation box is assumed to
			// still hold.
			BuyTrap(trapTemplete.GetGUID());
		}
		
		private void OnBuyTrapByGemOKClick(tk2dUIItem uiItem)
		{
			if (m_DisplayData == null ||
			    m_DisplayData.Count == 0)
			{
				return;
			}
			
			S_Unit_Tmp TrapTemplete = m_DisplayData[m_NowClickID];
			if (TrapTemplete == null)
			{
				return;
			}
			
			S_Trap_Tmp trapTemplete = GameDataDB.TrapDB.GetData(TrapTemplete.GetGUID());
			if (trapTemplete == null)
			{
				Mit2DUtility.DebugErrorLogForUnityEditor("取得陷阱樣板失敗");
				return;
			}
			
			int BoughtCount = Project2App.instance.roleSystem.GetRoleData().GetTrapCount_ByTmpID(TrapTemplete.GetGUID());
			// The price is recomputed from the current bought count, so the gem amount matches the
			// price of the next trap.
			int buyCost = trapTemplete.Cost[BoughtCount];
			
			int lackGoldCnt = buyCost - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
			int lackGemCnt = 0;
			C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, lackGoldCnt, ref lackGemCnt);
			int needGemCnt = lackGemCnt;
			if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < needGemCnt)
			{
				// 檢查鑽石不足
				Singleton< GUIItemMall >.instance.m_WaitCloseUIList.Add(GUIBuildNew.instance);
				Singleton< GUIOKCancelBox >.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
				Singleton< GUIOKCancelBox >.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
				Singleton< GUIOKCancelBox >.instance.SetOKButtonOnClick(Singleton< GUIItemMall >.instance.OnGoToIAPOKClick);
				Singleton< GUIOKCancelBox >.instance.SetCancelButtonOnClick(Singleton< GUIItemMall >.instance.OnGoToIAPCancelClick);
				Singleton< GUIOKCancelBox >.instance.OpenEX();
			}
			else
			{
				BuyTrap(trapTemplete.GetGUID());
			}
		}
		
		/// <summary>
		/// The trap is added to local role data only when JsonSlot_Farm.TrapCreate returns true. If
		/// the generated guid is already present, its entry is replaced instead of being added
		/// twice. When the call fails, nothing changes locally and no success message is shown.
		/// </summary>
		private void BuyTrap(int tmpGUID)
		{
			int trapGUID = Mit2DUtility.GenerateTrapGUID();
			if (JsonSlot_Farm.TrapCreate(trapGUID, tmpGUID) == true)
			{
				S_TrapData trapData = new S_TrapData();
				trapData.guid = trapGUID;
				trapData.tmpID = tmpGUID;
				trapData.roadGUID = -1;	// 起始值為-1，表示待檢查，是否由伺服器放置
				
				if (Project2App.instance.roleSystem.GetRoleData().trapData.ContainsKey(trapGUID))
				{
					Project2App.instance.roleSystem.GetRoleData().trapData[trapGUID] = trapData;
				}
				else
				{
					Project2App.instance.roleSystem.GetRoleData().trapData.Add(trapGUID, trapData);
				}
					
				Singleton<GUIBuildNew>.instance.BuyTrapSuccess();
			}
		}

	}

	/// <summary>
	/// Sorts templates by ascending Order. After the final negation, a larger x.Order returns 1, so
	/// x is placed after y. Templates missing from UnitDB compare as equal to everything, and a
	/// null on either side compares both Orders as 0.
	/// </summary>
	public class TopPriorityComparer : IComparer<S_Unit_Tmp>
	{
		public int Compare(S_Unit_Tmp x, S_Unit_Tmp y)
		{
			int ret = 0;
			double _X = 0;
			double _Y = 0;
			
			if ((x != null) && (x is S_Unit_Tmp) &&
			    (y != null) && (y is S_Unit_Tmp) )
			{
				if (GameDataDB.UnitDB.GetData(x.GUID) == null || GameDataDB.UnitDB.GetData(y.GUID) == null)
				{
					return 0;
				}
				_X = x.Order;
				_Y = y.Order;
			}

			if (_X > _Y)
			{
				ret = -1;
			}
			else if (_X < _Y)
			{
				ret = 1;
			}
			else
			{
				ret = 0;
			}

			ret = -ret; // 反向排序, _X < _Y is big
			
			return ret;
		}
    }


	public const int m_RoadUnit_TmpGUID = 2000001;
	
	/// <summary>
	/// Set only during a tab change, so RefreshSlotAll resets the scroll position and slot order
	/// just for that refresh.
	/// </summary>
	private bool m_SwitchType = false;

	public tk2dUIItem m_CloseButton;

	public GameObject m_InputMaskCollider;

	public tk2dUIToggleButtonGroup m_TagToggleButtonGroup;
	/// <summary>
	/// One label per tab; InitTag fills indices 0 to 6.
	/// </summary>
	public TextMesh[] m_TagTextMeshGroup = new TextMesh[ 7 ];

	/// <summary>
	/// Level-1 template cache, filled once by CollectUnit and sorted again in place on every
	/// refresh.
	/// </summary>
	private List< S_Unit_Tmp > m_CollectUnitTemplete = new List< S_Unit_Tmp >();
	/// <summary>
	/// Filtered list for the current tab. The list controller uses this same object as its
	/// m_DisplayData.
	/// </summary>
	private List< S_Unit_Tmp > m_TempUnitTemplete = new List< S_Unit_Tmp >();
	
	private S_BuildNewTypeFilter m_TypeFilter = new S_BuildNewTypeFilter();

	public GUITipSprite m_tipScript;
	
	/// <summary>
	/// Badge sprites and count texts are indexed by tab. UpdateCountContent reads indices 0 to 4 of
	/// both arrays.
	/// </summary>
	public tk2dSlicedSprite[] m_countContent = new tk2dSlicedSprite[ 1 ];
	public TMPro.TextMeshPro[] m_countText = new TMPro.TextMeshPro[ 1 ];

	public BuilingListDynamicListController m_BuilingListDynamicListController;
}
