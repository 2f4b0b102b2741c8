/*
 * Runs the lifecycle of buildings on the city map: placing a new building, moving an existing one,
 * confirming or cancelling that placement, finishing construction early with mall points, and
 * destroying or cancelling buildings with refunds and citizen release. A new placement runs
 * BulidNewBuilding, then BeginMoveBuilding, then UpdateMovingBuilding as the pointer moves, and
 * ends in BulidNewBuildingConfirm or CancelMovingBuilding. These steps share m_MovingBuilding (the
 * single object being dragged) and m_MovingTileIndex. m_NewUnitGUID and m_MovingBuildingGUID use
 * -1 for idle, and which one is set tells a new placement from a move of an existing building. The
 * rest finds buildings, allocates GUIDs, picks a free spot near the camera, finds castle doors for
 * citizens and enters deploy mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class MapManager : MonoBehaviour
{
	//****************************************************
	void OnCompleteAndBulidNewConfirmConfirmBoxOK(tk2dUIItem uiItem)
	{
		// Finishes the building being upgraded, identified by m_UpgradeingBuildingGUID;
		// TryGetValue leaves the record null for an unknown GUID, and the method then quietly does
		// nothing.
		S_BuildingData pBuildingData;
		Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(m_UpgradeingBuildingGUID, out pBuildingData);
		
		if (pBuildingData == null)
		{
			return;
		}
		// Only buildings under construction or upgrade can be finished early; any other state gets
		// a message box and no purchase.
		if (pBuildingData.state != ENUM_BuildingState.ENUM_BuildingState_Build && pBuildingData.state != ENUM_BuildingState.ENUM_BuildingState_Upgrade)
		{
			Singleton<GUIMessageBox>.instance.Show( GameDataDB.StrID(178), GameDataDB.StrID(3215) , ENUM_MessageBoxType.OK );
			return;
		}
		
		S_Unit_Tmp pOriUnitTempleteID = GameDataDB.UnitDB.GetData(pBuildingData.tmpID);
		
		if (pOriUnitTempleteID == null)
		{
			return;
		}
		
		// The remaining time is truncated to whole seconds before pricing, so 90.7 seconds left is
		// priced as 90; the same truncated value is passed to the purchase below.
		TimeSpan BuildingLeftTime = GUIBuildNew.GetBuildingUpgradeingLeftTimeByGUID(m_UpgradeingBuildingGUID);
		
		int resourcePrice = 0;
		C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, (int)BuildingLeftTime.TotalSeconds, ref resourcePrice);
		int spenditemMallPoint = resourcePrice;
		
		// A price of zero or less ends the method without any purchase request or message.
		if (spenditemMallPoint > 0)
		{
			// Too few mall points opens an OK/Cancel box whose buttons go to the item mall
			// handlers; all callbacks are set before OpenEX shows it.
			if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < spenditemMallPoint)
			{
				Singleton<GUIOKCancelBox>.instance.SetTitle( string.Format(GameDataDB.StrID(144)) );
				Singleton<GUIOKCancelBox>.instance.SetMessage( string.Format(GameDataDB.StrID(1419)) );
				Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick( Singleton<GUIItemMall>.instance.OnGoToIAPOKClick );
				Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick( Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick );
				Singleton<GUIOKCancelBox>.instance.OpenEX();
				
				return;
			}
			else
			{
				// Hands the GUID and remaining seconds to the item mall manager with this use
				// type; the building's state is not changed in this method.
				Project2App.instance.m_ItemMallManager.AddUseDataAndItemMallBuy(2100, 1, m_UpgradeingBuildingGUID, (int)BuildingLeftTime.TotalSeconds, ENUM_ItemMallUseType.BuildingCompleteThenBulidNewConfirm);
			}
		}
	}
	
	//****************************************************
	public void BulidNewBuilding(int templeteID)
	{
		// Only one building can be dragged at a time, because m_MovingBuilding holds the single
		// object being moved or placed.
		if(m_MovingBuilding!=null)
			return;
		// Clears any current selection so that its tile highlight does not stay up during
		// placement.
		Unit unit = GetOnSelectUnit();
		if (unit != null)
		{
			unit.LocatedTile.DeSelect();
		}
		S_Unit_Tmp buildingTemplete = GameDataDB.UnitDB.GetData(templeteID);
		// Decorations take GUIDs from 1000 upward through GenerateDecoGUID, and other units take
		// them from 0 upward through GenerateBuildingGUID; both scan m_BuildingData.
		if(buildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Deco) {
			m_NewUnitGUID = GenerateDecoGUID();
			m_NewUnitTempleteID = templeteID;
		} else {
			m_NewUnitGUID = GenerateBuildingGUID();
			m_NewUnitTempleteID = templeteID;
		}
		
		// Creates the object that follows the pointer; it becomes the real building on confirm or
		// is destroyed on cancel.
		m_MovingBuilding = Instantiate(m_BuildingTileResObj) as GameObject;
		m_MovingBuilding.AddComponent("Building");
		tk2dSpriteAnimator animator = m_MovingBuilding.GetComponent<tk2dSpriteAnimator>();
		if (animator != null && buildingTemplete.UnitResID != null)
		{
			if(buildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Deco) {
				animator.SetDecorationSpriteAnimator(buildingTemplete.UnitResID);
			}
			else {
				animator.SetBuildingSpriteAnimator(buildingTemplete.UnitResID);
			}
			
			// Stops the animation so the object shows a still sprite while it is placed.
			animator.Stop();
		}
		
		m_MovingBuilding.GetComponent<Building>().InitForNew(m_NewUnitTempleteID);
		m_MovingBuilding.GetComponent<Building>().IsMoving = true;
		m_UnitEditorPanel.SetActive(true);
		m_UnitEditorPanel.transform.parent = m_MovingBuilding.transform;
		// The OK/Cancel panel is parented to the object so it moves with it, 20 units above the
		// sprite's untrimmed height.
		m_UnitEditorPanel.transform.localPosition = new Vector3(0, (animator.Sprite.GetUntrimmedBounds().size.y) + 20, -0.1f);
		m_btnUnitEditorCancel.enabled = true;
		m_btnUnitEditorOK.enabled = true;
		
		// Until user guide entry 35 has been played, Cancel is disabled and the HUD menu is off,
		// so placement can only be confirmed.
		if(!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(35))
		{
			m_btnUnitEditorCancel.enabled = false;
			m_btnUnitEditorCancel.transform.Find("DisableGraphic").gameObject.SetActive(true);
			GUIHUD.instance.EnableHUDMenu(false);
		}
		
		// BulidNewBuildingConfirm turns this button back on.
		GUIHUD.instance.m_BuildButton.enabled = false;
		
		m_TileSelector.SetActive(true);
		
		S_Unit_Tmp unitTmp = GameDataDB.UnitDB.GetData(m_NewUnitTempleteID);
		// The selector is sized from the template's SpaceX only.
		m_TileSelector.GetComponent<TileSelector>().SetSelector(unitTmp.SpaceX);
		
		// Starts the drag at a free spot near the camera. Passing isNew true leaves
		// m_MovingBuildingGUID untouched and keeps the new object instead of taking one from a
		// tile.
		S_coor pos = FindDefaultLocation();
		BeginMoveBuilding((uint)TileIndex((uint)pos.x, (uint)pos.y), m_NewUnitGUID, m_NewUnitTempleteID, true);
	}
	
	//****************************************************
	void BulidNewBuildingConfirm()
	{
		// Commits the new building at m_MovingTileIndex. It needs the GUID, template and object
		// that BulidNewBuilding set up.
		S_Unit_Tmp buildingTemplete = GameDataDB.UnitDB.GetData(m_NewUnitTempleteID);
		if (buildingTemplete == null)
		{
			Debug.LogError("buildingTemplete == null!");
			return;
		}
		
		S_BuildingData newBuilding = new S_BuildingData();
		newBuilding.guid = m_NewUnitGUID;
		newBuilding.tmpID = m_NewUnitTempleteID;
		newBuilding.x = (int)TileX(m_MovingTileIndex);
		newBuilding.y = (int)TileY(m_MovingTileIndex);
		newBuilding.hp = buildingTemplete.Attr.MaxHP;
		// The creation time is UTC shifted by the app's CorrectionTime, so construction timers use
		// the corrected clock.
		newBuilding.createTime = System.DateTime.UtcNow + Project2App.instance.CorrectionTime;
		newBuilding.state = ENUM_BuildingState.ENUM_BuildingState_Build;
		// Epoch timestamps are the "not set" value for the buff end and business start times.
		newBuilding.buffEndTime = new System.DateTime(1970,1,1);
		
		// Each citizen and defence slot starts at -1, meaning empty; DestroyBuilding skips -1
		// slots when releasing citizens.
		newBuilding.business.citizenGUID[0] = -1;
		newBuilding.business.citizenGUID[1] = -1;
		newBuilding.business.citizenGUID[2] = -1;
		newBuilding.business.startTime = new System.DateTime(1970,1,1);
		
		newBuilding.bunker.citizenGUID[0] = -1;
		newBuilding.bunker.citizenGUID[1] = -1;
		newBuilding.bunker.citizenGUID[2] = -1;
		newBuilding.bunker.defPosIndex[0] = -1;
		newBuilding.bunker.defPosIndex[1] = -1;
		newBuilding.bunker.defPosIndex[2] = -1;
		
		// The record goes into role data before SetBuildAttr is called with its GUID.
		Project2App.instance.roleSystem.UpdateRoleBuildingData(Project2App.instance.roleSystem.GetRoleData().roleDBID,  m_NewUnitGUID, newBuilding);
		Project2App.instance.roleSystem.m_PlayerRoleData.SetBuildAttr( newBuilding.guid);
		
		// The dragged object becomes the real building: Init binds it to its tile under the new
		// GUID, and IsMoving turns off dragging.
		Building building = m_MovingBuilding.GetComponent<Building>();
		building.Init(m_NewUnitGUID, GetTile((uint)m_MovingTileIndex), true);
		building.IsMoving = false;
		// Detaches the editor panel from the building so it no longer follows it.
		m_UnitEditorPanel.transform.parent = Project2App.instance.transform;
		
		JsonSlot_Farm.UnitCreate( buildingTemplete.Type, m_NewUnitGUID, m_NewUnitTempleteID, (int)TileX(m_MovingTileIndex),(int)TileY(m_MovingTileIndex));
		
		int tmpGUID = m_NewUnitGUID;
		
		PlaceUnit(m_NewUnitGUID, m_NewUnitTempleteID, TileX(m_MovingTileIndex),TileY(m_MovingTileIndex));
		
		// Decorations are completed at once. Other units stay in Build state, take a worker from
		// the free worker count, and get a worker sent to them.
		if(buildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Deco) {
			building.BuildingComplete();
		} else {
			Project2App.instance.roleSystem.SetTemp_leftWorkerCount(false);
			Project2App.instance.mapManager.AgentManager.SendWorkerToWorking(FindBuilding(tmpGUID), true);
		}
		
		// Charges the template's full Cost; DestroyBuilding refunds half of it while the building
		// is still in Build state.
		Project2App.instance.roleSystem.AddGold(-GameDataDB.UnitDB.GetData(newBuilding.tmpID).Cost, false);
		
		m_UnitEditorPanel.SetActive(false);
		GUIHUD.instance.UpdateUnbuildBuildingCount();
		GUIHUD.instance.m_BuildButton.enabled = true;
		
		GetTile((uint)m_MovingTileIndex).OnSelect();
		
		// On the guided first placement, this restores the HUD and camera and moves on to the next
		// guide entry; entry 35 itself is not marked as played here.
		if(!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(35))
		{
			m_btnUnitEditorOK.transform.Find("DisableGraphic").gameObject.SetActive(false);
			Singleton<GUIUserGuide>.instance.ShowUserGuide(355);
			Singleton<GUIUserGuide>.instance.ResumeCheckFlagUserGuide();
			GUIHUD.instance.EnableHUDMenu(true);
			Project2App.instance.mit2DSystem.UnLockMainCamera();
		}
		
		// The first Temple and the first Guild each mark their guide entry as played and show it,
		// so each shows only once.
		if(!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(34) &&  buildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Temple) {
			m_btnUnitEditorOK.transform.Find("DisableGraphic").gameObject.SetActive(false);
			Singleton<GUIUserGuide>.instance.SetUserGuidePlayed(34);
			Singleton<GUIUserGuide>.instance.ShowUserGuide(1014);
			Singleton<GUIUserGuide>.instance.ResumeCheckFlagUserGuide();
		}
		
		if(!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(37) && buildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Guild) {
			m_btnUnitEditorOK.transform.Find("DisableGraphic").gameObject.SetActive(false);
			Singleton<GUIUserGuide>.instance.SetUserGuidePlayed(37);
			Singleton<GUIUserGuide>.instance.ShowUserGuide(1024);
			Singleton<GUIUserGuide>.instance.ResumeCheckFlagUserGuide();
		}
	}
	
	//****************************************************
	public void BeginMoveBuilding(uint mainPartTile, int buildingGUID, int templeteID, bool isNew)
	{
		// Shared by new placements and moves of existing buildings; isNew picks which state is
		// taken from the map.
		S_Unit_Tmp unitTmp = GameDataDB.UnitDB.GetData(templeteID);
		
		if(!isNew)
			m_MovingBuildingGUID = buildingGUID;
		
		m_MovingBuildingTempleteID = templeteID;
		m_BeginMoveTileIndex = mainPartTile;
		m_IsMovingTrap = false;
		
		// An existing building's object is taken from its tile's layer 1 and reparented to the app
		// so it can move apart from the tile.
		if(!isNew) {
			m_MovingBuilding = GetTile(mainPartTile).GetLayer1();
			m_MovingBuilding.transform.parent = Project2App.instance.transform;
		}
		
		m_LocatingMark.SetActive(true);
		if(C_RoleDataEx.IsBizBuildingUnit(unitTmp.Type))
		{
			m_Teleport.ShowLocationLV();
		}
		
		m_MapGrid.SetActive(true);
		
		// Picks the locating mark sprite by footprint; for example SpaceX 3 and SpaceY 3 give
		// "LocatingMark3x3".
		string spaceName = unitTmp.SpaceX.ToString() + "x" + unitTmp.SpaceY.ToString();
		m_MarkSpriteName = "LocatingMark" + spaceName;
		
		UpdateMovingBuilding(mainPartTile);
		bool canPlace = CanPlacement(mainPartTile, true);
		
		// Moving an existing business building stops its citizens and tells shoppers that target
		// it.
		if(C_RoleDataEx.IsBizBuildingUnit(unitTmp.Type) && !isNew)
		{
			Building tmpBuilding = FindBuilding( buildingGUID );
			m_AgentManager.StopCitizen(tmpBuilding);
			m_AgentManager.NotifyShoppingTargetUpdate(buildingGUID);
		}
		
		if(!isNew) {
			Building building = FindBuilding(buildingGUID);
			// A building under construction or upgrade loses its worker while it is moved.
			if (building.State == ENUM_BuildingState.ENUM_BuildingState_Build || building.State == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
			{
				m_AgentManager.StopWorker(building);
			}
		}
	}
	
	//****************************************************
	public void CancelMovingBuilding()
	{
		// Does nothing unless a move or a new placement is in progress.
		if (m_MovingBuildingGUID != -1 || m_NewUnitGUID != -1)
		{
			// For a move, the building is first put back at its starting tile through PlaceUnit. A
			// new building has no recorded data yet, so only its object is destroyed.
			if(m_NewUnitGUID == -1)
			{
				int temp = m_MovingBuildingGUID;
				PlaceUnit(m_MovingBuildingGUID, m_MovingBuildingTempleteID, TileX(m_BeginMoveTileIndex),TileY(m_BeginMoveTileIndex));
			}
			m_UnitEditorPanel.transform.parent = Project2App.instance.transform;
			Destroy(m_MovingBuilding);
			m_MovingBuilding = null;
			m_LocatingMark.SetActive(false);
			m_TileSelector.SetActive(false);
			m_Teleport.HideLocationLV();
			
			// After a cancelled move, the original tile is selected again, with m_OnSelectUnit
			// cleared first.
			if(m_NewUnitGUID == -1)
			{
				m_OnSelectUnit = null;
				GetTile((uint)m_BeginMoveTileIndex).OnSelect();
			}
			
			m_MapGrid.SetActive(false);
			
			// Resetting the sentinels makes IsBuildingMoving false and turns a second cancel into
			// a no-op.
			m_NewUnitGUID = -1;
			m_NewUnitTempleteID = 0;
			
			m_MovingBuildingGUID = -1;
			m_MovingBuildingTempleteID = 0;
			m_IsMovingTrap = false;
			
			MainState tmpMainState = Project2App.instance.GetGameStateByName("MainState") as MainState;
			tmpMainState.SetIsCameraMovingFlag(false);
			
			if(m_RoadEditMode)
				GUIHUD.instance.SwitchRCButton(true);
		}
	}
	
	//****************************************************
	public void UpdateMovingBuilding(uint index)
	{
		// Stores the index that BulidNewBuildingConfirm will read. A z of -101 draws the object in
		// front, and the mark and selector sit just behind it.
		m_MovingTileIndex = index;
		Tile tile = m_Tiles[index];
		if (tile)
		{
			m_MovingBuilding.transform.position = new Vector3(tile.transform.position.x, tile.transform.position.y, -101);
			m_LocatingMark.transform.position = new Vector3(m_MovingBuilding.transform.position.x, m_MovingBuilding.transform.position.y, m_MovingBuilding.transform.position.z + 0.0002f);
			
			if (m_IsMovingTrap == false)
			{
				S_Unit_Tmp unitTemplate = GameDataDB.UnitDB.GetData(m_MovingBuildingTempleteID);
				// Raises the selector by half the footprint in 48-unit tiles, so SpaceY 3 gives 72
				// units; traps use a fixed 48.
				m_TileSelector.transform.position = new Vector3(m_MovingBuilding.transform.position.x, m_MovingBuilding.transform.position.y + (unitTemplate.SpaceY/2f * 48), m_MovingBuilding.transform.position.z + 0.0001f);
			}
			else
			{
				m_TileSelector.transform.position = new Vector3(m_MovingBuilding.transform.position.x, m_MovingBuilding.transform.position.y + 48, m_MovingBuilding.transform.position.z + 0.0001f);
			}
		}
	}
	
	/// <summary>
	/// Records the destruction for any type, but roads are only recorded and are not removed from
	/// the map here.
	/// </summary>
	public void DestroyBuildingForUtility(int iGUID)
	{
		S_BuildingData pCurrentBuildingForData = Project2App.instance.roleSystem.GetRoleData().buildingData[iGUID];
		S_Unit_Tmp pCurrentBuildingForTemplate = GameDataDB.UnitDB.GetData(pCurrentBuildingForData.tmpID);
		
		JsonSlot_Farm.UnitDestroy( pCurrentBuildingForTemplate.Type, iGUID);
		if(pCurrentBuildingForTemplate.Type != ENUM_UnitType.ENUM_UnitType_Road) {
			if(Singleton<GUIBuilding>.instance.m_UnitGUID == iGUID) {
				Singleton<GUIBuilding>.instance.Close();
			}
			DestroyBuilding(iGUID);
		}
	}
	
	/// <summary>
	/// Records a construction cancel, closes the building GUI if it shows this unit, then removes
	/// the building the same way as a destroy.
	/// </summary>
	public void BuildingCancel(int iGUID)
	{
		S_BuildingData pCurrentBuildingForData = Project2App.instance.roleSystem.GetRoleData().buildingData[iGUID];
		S_Unit_Tmp pCurrentBuildingForTemplate = GameDataDB.UnitDB.GetData(pCurrentBuildingForData.tmpID);
		
		if(Singleton<GUIBuilding>.instance.m_UnitGUID == iGUID) {
			Singleton<GUIBuilding>.instance.Close();
		}
		
		JsonSlot_Farm.UnitCreateCancel(pCurrentBuildingForTemplate.Type, iGUID);
		DestroyBuilding(iGUID);
	}
	
	//****************************************************
	public void DestroyBuilding(int GUID)
	{
		// Aborts with a log entry on a missing record or template, on a unit that is neither a
		// building nor a decoration, or when CantEdit is 1.
		S_BuildingData building = Project2App.instance.roleSystem.GetRoleData().buildingData[GUID];
		if (building == null)
		{
			Debug.LogError("buildingData == null!!");
			return;
		}
		
		S_Unit_Tmp buildingTemplete = GameDataDB.UnitDB.GetData(building.tmpID);
		if (buildingTemplete == null)
		{
			Debug.LogError("buildingTemplete == null!!");
			return;
		}
		
		if( !C_RoleDataEx.IsBuildingUnit(buildingTemplete.Type) && buildingTemplete.Type != ENUM_UnitType.ENUM_UnitType_Deco)
		{
			Debug.LogWarning("IsBuildingUnit() == false!!");
			return;
		}
		
		if(buildingTemplete.CantEdit == 1)
		{
			Debug.LogWarning("This building cant edit!!");
			return;
		}
		
		// A building past construction is set to Disable, and the citizens in its three slots are
		// released: bunker slots clear bunkerGUID, business slots clear bizGUID.
		if (building.state != ENUM_BuildingState.ENUM_BuildingState_Build)
		{
			building.state = ENUM_BuildingState.ENUM_BuildingState_Disable;
			
			if (buildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Bunker)
			{
				for (int i = 0; i < 3; i++)
				{
					if( building.bunker.citizenGUID[i] != -1)
					{
						S_CitizenData citizen = Project2App.instance.roleSystem.GetRoleData().citizenData[building.bunker.citizenGUID[i]];
						if (citizen == null)
						{
							Debug.LogError("citizenData == null!!");
							return;
						}
						citizen.bunkerGUID = -1;
					}
				}
			}
			else if( C_RoleDataEx.IsBizBuildingUnit(buildingTemplete.Type))
			{
				for (Int32 i = 0; i < 3; i++)
				{
					if (building.business.citizenGUID[i] != -1)
					{
						S_CitizenData citizen = Project2App.instance.roleSystem.GetRoleData().citizenData[building.business.citizenGUID[i]];
						if (citizen == null)
						{
							Debug.LogError("citizenData == null!!");
							return;
						}
						citizen.bizGUID = -1;
					}
				}
			}
		}
		
		// A building still under construction returns its worker and refunds half its Cost with
		// integer division, so Cost 125 refunds 62; if AddGold fails, a message box is shown.
		if (building.state == ENUM_BuildingState.ENUM_BuildingState_Build)
		{
			Project2App.instance.roleSystem.SetTemp_leftWorkerCount(true);
			Int32 addGold = buildingTemplete.Cost / 2;
			if (!Project2App.instance.roleSystem.AddGold(addGold, false))
			{
				Singleton<GUIMessageBox>.instance.Show( GameDataDB.StrID(151), GameDataDB.StrID(1516) , ENUM_MessageBoxType.OK );
			}
		}
		
		Building tmpBuilding = FindBuilding(GUID);
		if (tmpBuilding == null)
		{
			Debug.LogError("building == null!!");
			return;
		}
		
		if (tmpBuilding.LocatedTile.IsOnSelect == true)
		{
			m_TileSelector.SetActive(false);
		}
		
		// Clears the footprint counting down from the anchor tile. Anchor (10,10) with a 2x2
		// footprint clears (10,10), (10,9), (9,10) and (9,9), so the anchor is the highest x and y
		// corner.
		for (int i = 0; i < buildingTemplete.SpaceX; ++i)
		{
			for (int j = 0; j < buildingTemplete.SpaceY; ++j)
			{
				GetTile(tmpBuilding.LocatedTile.GetX() - (uint)i, tmpBuilding.LocatedTile.GetY() - (uint)j).ClearUnit();
			}
		}
		
		// Removes the map-side records only; the role data entry stays, with its state changed
		// above.
		m_BuildingData.Remove(GUID);
		m_TempBuildingData.Remove(GUID);
	}
	
	//****************************************************
	public bool IsBuildingMoving()
	{
		// True only while an existing building is moved; new placements leave m_MovingBuildingGUID
		// at -1.
		if (m_MovingBuildingGUID != -1)
		{
			return true;
		}
		return false;
	}
	
	//****************************************************
	public void CheckBuildingRoadConnect()
	{
		// The path map is refreshed first so that road checks see the current roads.
		UpdateAStarPathMap();
		foreach (KeyValuePair<int, S_BuildingData> kp in m_BuildingData)
		{
			// Coordinates of -1 mean the building is not on the map, and it is skipped. A missing
			// tile, layer or component logs an error and ends the loop, so later buildings are not
			// checked.
			if (kp.Value.x != -1 && kp.Value.y != -1)
			{
				Tile tile = GetTile((uint)kp.Value.x, (uint)kp.Value.y);
				if (tile == null)
				{
					Debug.LogError("tile == null!! " + kp.Value.x + " " + kp.Value.y);
					break;
				}
				GameObject layer = tile.GetLayer1();
				if (layer == null)
				{
					Debug.LogError("layer == null!! " + kp.Value.x + " " + kp.Value.y);
					break;
				}
				Building building = layer.GetComponent<Building>();
				if (building == null)
				{
					Debug.LogError("building == null!! " + kp.Value.x + " " + kp.Value.y);
					break;
				}
				building.CheckRoadConnect();
			}
		}
	}
	
	//****************************************************
	public int GenerateBuildingGUID()
	{
		// Returns the smallest non-negative GUID that is free by walking the sorted list: {0,1,3}
		// gives 2, and {0,1,2} gives 3.
		List<int> GUIDList = new List<int>();
		foreach (KeyValuePair<int, S_BuildingData> kp in m_BuildingData)
		{
			GUIDList.Add(kp.Value.guid);
		}
		GUIDList.Sort();
		
		int newGUID = 0;
		foreach (int guid in GUIDList)
		{
			if (newGUID < guid)
			{
				break;
			}
			++newGUID;
		}
		return newGUID;
	}
	
	//****************************************************
	public int GenerateDecoGUID()
	{
		// Same walk starting at 1000 over GUIDs of 1000 or more: {1000,1002} gives 1001, and an
		// empty list gives 1000.
		List<int> GUIDList = new List<int>();
		foreach (KeyValuePair<int, S_BuildingData> kp in m_BuildingData)
		{
			if(kp.Value.guid >= 1000)
				GUIDList.Add(kp.Value.guid);
		}
		GUIDList.Sort();
		
		int newGUID = 1000;
		foreach (int guid in GUIDList)
		{
			if (newGUID < guid)
			{
				break;
			}
			++newGUID;
		}
		return newGUID;
	}
	
	//****************************************************
	public Building FindBuilding(int GUID)
	{
		// Looks up the position in m_BuildingData, then reads the Building component on that
		// tile's layer 1; it returns null for an unknown GUID, a missing tile or an empty layer.
		if (m_BuildingData.ContainsKey(GUID))
		{
			Tile tile = GetTile((uint)m_BuildingData[GUID].x, (uint)m_BuildingData[GUID].y);
			if (tile == null)
			{
				return null;
			}
			GameObject layer = GetTile((uint)m_BuildingData[GUID].x, (uint)m_BuildingData[GUID].y).GetLayer1();
			if (layer != null)
			{
				return layer.GetComponent<Building>();
			}
			return null;
		}
		return null;
	}
	
	//****************************************************
	public Dictionary<int, S_BuildingData> GetBuildingData()
	{
		return m_BuildingData;
	}

	public S_BuildingData GetBuildingData(int GUID)
	{
		if (m_BuildingData.ContainsKey(GUID))
		{
			return m_BuildingData[GUID];
		}
		return null;
	}
	
	//****************************************************
	public S_BuildingData GetBuildingDataCopy(int GUID)
	{
		// Reads m_BuildingDataCopy, a dictionary separate from m_BuildingData.
		if (m_BuildingDataCopy.ContainsKey(GUID))
		{
			return m_BuildingDataCopy[GUID];
		}
		return null;
	}
	
	/// <summary>
	/// Matches on unit type only, so any template of the same type counts.
	/// </summary>
	public bool CheckHaveBuildingType(S_Unit_Tmp unitTmp)
	{
		foreach (KeyValuePair<int, S_BuildingData> kv in m_BuildingData)
		{
			S_Unit_Tmp t = GameDataDB.UnitDB.GetData(kv.Value.tmpID);
			if( unitTmp.Type == t.Type )
				return true;
		}
		
		return false; 
	}
	
	public int GetTowerCount()
	{
		int TowerCount = 0;
		foreach (KeyValuePair<int, S_BuildingData> kv in m_BuildingData)
		{
			S_Unit_Tmp t = GameDataDB.UnitDB.GetData(kv.Value.tmpID);
			if( t.Type == ENUM_UnitType.ENUM_UnitType_Tower )
				++TowerCount;
		}
		
		return TowerCount;
	}
	
	//****************************************************
	public int GetBuildingCount()
	{
		return m_BuildingData.Count;
	}
	
	//****************************************************
	public int GetMovingBuildingGUID()
	{
		return m_MovingBuildingGUID;
	}

	public void SetMovingBuildingGUID(int buildingGUID)
	{
		m_MovingBuildingGUID = buildingGUID;
	}

	public void SetMovingBuilding(GameObject gameObject)
	{
		m_MovingBuilding = gameObject;
	}

	public int GetMovingBuildingTempleteID()
	{
		return m_MovingBuildingTempleteID;
	}
	public Unit GetOnSelectUnit()
	{
		return m_OnSelectUnit;
	}

	public void SetOnSelectUnit(Unit unit)
	{
		m_OnSelectUnit = unit;
	}

	public int GetLastOperateTileNo()
	{
		return m_LastOperateTileNo;
	}

	public void SetLastOperateTileNo(int no)
	{
		m_LastOperateTileNo = no;
	}

	//****************************************************
	public void BuildingMove(Building building, uint x, uint y)
	{
		// Clears the current tile, then places the same GUID and template at (x, y).
		building.LocatedTile.Clear(true);
		PlaceUnit(building.m_GUID, building.m_BuildingTemplete.GUID,x,y);
	}
	
	//****************************************************
	public void DeSelectSelectingUnit()
	{
		Unit unit = GetOnSelectUnit();
		if (unit != null)
		{
			unit.LocatedTile.DeSelect();
		}
	}
	
	//****************************************************
	public S_coor FindDefaultLocation()
	{
		// Searches square rings around the camera center tile for a spot where CanPlacement holds,
		// with up to 8 rings. Ring i starts at (cx+i, cy+i) and walks down, left, up and right,
		// taking 2i+1 steps each way. Ring 0 visits (cx,cy-1), (cx-1,cy-1), (cx-1,cy) and (cx,cy).
		// If nothing fits, the center itself is returned.
		uint xOffset, yOffset;
		uint x, y;
		
		S_coor cameraCenterTile = new S_coor();
		cameraCenterTile = FindCameraCenterTile();
		xOffset = (uint)cameraCenterTile.x;
		yOffset = (uint)cameraCenterTile.y;
		
		bool canPlace = false;
		
		x = xOffset;
		y = yOffset;
		for (int i = 0 ; i < 8 ; ++i)
		{
			x = xOffset + (uint)i;
			y = yOffset + (uint)i;
			for(int j = 1 ; j < i * 2 + 2 ; ++j)
			{
				y--;
				canPlace = CanPlacement(TileIndex(x,y), false);
				if (canPlace == true)
				{
					break;
				}
			}
			if (canPlace == true)
			{
				break;
			}
			for(int j = 1 ; j < i * 2 + 2 ; ++j)
			{
				x--;
				canPlace = CanPlacement(TileIndex(x,y), false);
				if (canPlace == true)
				{
					break;
				}
			}
			if (canPlace == true)
			{
				break;
			}
			for(int j = 1 ; j < i * 2 + 2 ; ++j)
			{
				y++;
				canPlace = CanPlacement(TileIndex(x,y), false);
				if (canPlace == true)
				{
					break;
				}
			}
			if (canPlace == true)
			{
				break;
			}
			for(int j = 1 ; j < i * 2 + 2 ; ++j)
			{
				x++;
				canPlace = CanPlacement(TileIndex(x,y), false);
				if (canPlace == true)
				{
					break;
				}
			}
			if (canPlace == true)
			{
				break;
			}
		}
		
		if (canPlace == false)
		{
			x = xOffset;
			y = yOffset;
		}
		S_coor pos = new S_coor();
		pos.x = (int)x;
		pos.y = (int)y;
		return pos;
	}
	
	/// <summary>
	/// Samples the screen center, then four points inset 102 by 76 pixels from the corners. The
	/// first floored world point that hits a BaseTile collider gives the tile; with no hit, tile
	/// (31,15) is used.
	/// </summary>
	S_coor FindCameraCenterTile()
	{
		int temp_x_High;
		int temp_y_High;
		
		Vector3[] screenPositions = new Vector3[5];
		screenPositions[0] = new Vector3(Screen.width/2, Screen.height/2, 0);
		screenPositions[1] = new Vector3(Screen.width-102, Screen.height-76, 0);
		screenPositions[2] = new Vector3(102, Screen.height-76, 0);
		screenPositions[3] = new Vector3(102, 76, 0);
		screenPositions[4] = new Vector3(Screen.width-102, 76, 0);
		
		Collider2D col = null;
		
		for (int i = 0 ; i < 5 ; i++)
		{
			Vector3 worldPos =
				Project2App.instance.mit2DSystem.GetMainCamera().camera.ScreenToWorldPoint(screenPositions[i]);
			Vector2 tilePos = new Vector2(Mathf.FloorToInt(worldPos.x), Mathf.FloorToInt(worldPos.y));
			col = Physics2D.OverlapPoint(tilePos,1 << LayerMask.NameToLayer("BaseTile"));
			if (col != null)
				break;
		}
		if (col == null)
		{
			temp_x_High = 31;
			temp_y_High = 15;
		}
		else
		{
			// The tile index is parsed from everything after the first four characters of the
			// collider object's name.
			uint index = System.Convert.ToUInt32(col.gameObject.transform.name.Substring(4,col.gameObject.transform.name.Length-4));
			temp_x_High = (int)TileX(index);
			temp_y_High = (int)TileY(index);
		}
		
		S_coor cameraCenterTile = new S_coor();
		cameraCenterTile.x = temp_x_High;
		cameraCenterTile.y = temp_y_High;
		
		return cameraCenterTile;
	}
	
	//****************************************************
	public void OnCastleUpgradeComplete()
	{
		// Refreshes the barrack and build GUIs only if they are open. The analytics calls close
		// the previous level and open the current one, so level 3 completes "Castle2" and begins
		// "Castle3".
		if (Singleton<GUIBarrack>.instance.gameObject.activeInHierarchy == true)
		{
			Singleton<GUIBarrack>.instance.RefreshSlot();
		}
		if (Singleton<GUIBuildNew>.instance.gameObject.activeInHierarchy == true)
		{
			Singleton<GUIBuildNew>.instance.RefreshSlotAll();
		}
		GUIHUD.instance.UpdateUnbuildBuildingCount();
		
		m_AgentManager.OnCastleUpgradeComplete();
		Project2App.instance.m_TalkingDataManager.OnMissionCompleted("Castle" + (Project2App.instance.roleSystem.GetRoleData().GetCastleLv() - 1).ToString());
		Project2App.instance.m_TalkingDataManager.OnMissionBegin("Castle" + Project2App.instance.roleSystem.GetRoleData().GetCastleLv().ToString());
	}
	
	//---------------------------------------Methods about citizen
	
	//****************************************************
	public void GetCastleDoorAndEntry()
	{
		// Rebuilds both lists from scratch. Mode 0 uses the player's own castle; any other mode
		// uses the visited host's castle.
		m_CastleDoor.Clear();
		m_CastleEntry.Clear();
		S_BuildingData castle = null;
		if(m_GameMode==0)//MainCityMode
			castle = Project2App.instance.roleSystem.GetRoleData().GetBuildingData_Castle();
		else//VisitCity
			castle = Project2App.instance.m_VisitSystem.HostRoleData.GetBuildingData_Castle();
		
		int x = castle.x;
		int y = castle.y;
		
		// Each side of the castle checks three door tiles 2 apart, and each door is paired with
		// the tile 2 further out. The pair is added only if that tile is a road, so index k of
		// m_CastleDoor matches index k of m_CastleEntry.
		for (int i = 0; i < 3; ++i)
		{
			int temp_x = x - i * 2;
			int temp_y = y;
			Tile doorTile = Project2App.instance.mapManager.GetTile((uint)temp_x, (uint)temp_y);
			int temp_x2 = temp_x;
			int temp_y2 = temp_y + 2;
			
			Tile entryTile = Project2App.instance.mapManager.GetTile((uint)temp_x2, (uint)temp_y2);
			if (entryTile != null && entryTile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
			{
				m_CastleDoor.Add(doorTile);
				m_CastleEntry.Add(entryTile);
			}
		}
		
		// With the castle at (20,20), this side checks doors (16,20), (16,18) and (16,16) against
		// entries at x 14.
		for (int i = 0; i < 3; ++i)
		{
			int temp_x = x - 4;
			int temp_y = y - i * 2;
			Tile doorTile = Project2App.instance.mapManager.GetTile((uint)temp_x, (uint)temp_y);
			int temp_x2 = temp_x - 2;
			int temp_y2 = temp_y;
			Tile entryTile = Project2App.instance.mapManager.GetTile((uint)temp_x2, (uint)temp_y2);
			if (entryTile != null && entryTile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
			{
				m_CastleDoor.Add(doorTile);
				m_CastleEntry.Add(entryTile);
			}
		}
		
		for (int i = 0; i < 3; ++i)
		{
			int temp_x = x - i * 2;
			int temp_y = y - 4;
			
			Tile doorTile = Project2App.instance.mapManager.GetTile((uint)temp_x, (uint)temp_y);
			
			int temp_x2 = temp_x;
			int temp_y2 = temp_y - 2;
			Tile entryTile = Project2App.instance.mapManager.GetTile((uint)temp_x2, (uint)temp_y2);
			if (entryTile != null && entryTile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
			{
				m_CastleDoor.Add(doorTile);
				m_CastleEntry.Add(entryTile);
			}
		}
		
		// This side's doors share the castle's x, with entries 2 tiles further in x; corner doors
		// can appear on two sides with different entries.
		for (int i = 0; i < 3; ++i)
		{
			int temp_x = x;
			int temp_y = y - i * 2;
			Tile doorTile = Project2App.instance.mapManager.GetTile((uint)temp_x, (uint)temp_y);
			int temp_x2 = temp_x + 2;
			int temp_y2 = temp_y;
			Tile entryTile = Project2App.instance.mapManager.GetTile((uint)temp_x2, (uint)temp_y2);
			if (entryTile != null && entryTile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
			{
				m_CastleDoor.Add(doorTile);
				m_CastleEntry.Add(entryTile);
			}
		}
	}
	
	//****************************************************
	public void EnterDeployMode(int unitGUID, bool alreadyInMode)
	{
		m_DeployMode = true;
		
		// Hide tower attack region
		m_UnitManager.ShowTowerAttackRange(false);
		
		// Find and show all deploy able region
		m_UnitManager.ShowBunkerDeployInfo(unitGUID);
		
		// Toggle deploy button state
		Singleton<GUIBuilding>.instance.m_DeployButtonText.text = GameDataDB.StrID(1024);
		Singleton<GUIBuilding>.instance.m_DeployButtonText.GetComponent<MitShadowText>().UpdateFont();
		
		// Hide some buttons
		GUIHUD.instance.DisableHUDForDeploy();
		
		// Send all farmers into buildings
		m_AgentManager.EnterDeployMode();
		
		// The pre-deploy zoom is saved only on first entry, so repeated calls do not overwrite it
		// with a deploy zoom.
		if (! alreadyInMode)
			m_CameraZoomFactorBeforeDeploy = Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor;
		// Do camera zoom to see all deploy able area
		ShowDeployInfo(unitGUID);
		
		Singleton<GUIBuilding>.instance.SwitchGuardButton(false);
	}
}
