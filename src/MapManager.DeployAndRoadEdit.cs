/*
 * Runs two editing modes on the farm map. Deploy mode lets a bunker's three guard slots be placed
 * on road tiles inside a radius indicator's collider. ShowDeployInfo positions the indicator and
 * gathers overlapping road tiles into deployTiles. ShowDeployPoint then shows markers and guard
 * models, and every chosen tile index is written to the bunker's defPosIndex and persisted through
 * JsonSlot_Farm.SetBunkerDefPos. FindEmptyDeployPoint, OnBunkerMove and BunkerOnRoadDelete
 * reassign guards using a second hidden indicator and an A* search. Road edit mode backs up road,
 * trap and building data on entry, and RoadEditCancel rebuilds the map from those backups before
 * leaving through ExitRoadEditMode.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public partial class MapManager : MonoBehaviour
{
	/// <summary>
	/// 退出佈兵模式
	/// </summary>
	public void ExitDeployMode()
	{		
		// The bunker GUID is read first because HideDeployInfo resets operateBunkerGUID to -1, and
		// the bunker's range still has to be hidden afterwards.
		int bunkerGUID = operateBunkerGUID;
		// HideDeployInfo must run before ClearDeployInfo: it hides markers by walking deployTiles,
		// which ClearDeployInfo empties.
		HideDeployInfo();		
		ClearDeployInfo();
		GUIHUD.instance.EnableHUDForDeploy();
		// 隱藏碉保攻擊範圍
		m_UnitManager.HideBunkerDeployInfo(bunkerGUID);
		// 隱藏砲台攻擊範圍
		m_UnitManager.HideTowerAttackRange();
		
		// Puts the deploy button's label back to its string-table text and refreshes the shadow
		// font so the new text renders.
		Singleton<GUIBuilding>.instance.m_DeployButtonText.text = GameDataDB.StrID(1014); // 佈兵
		Singleton<GUIBuilding>.instance.m_DeployButtonText.GetComponent<MitShadowText>().UpdateFont();
		m_AgentManager.ExitDeployMode();
		deployCitizens.Clear();
		// Returns the camera to the zoom stored in m_CameraZoomFactorBeforeDeploy, undoing the 1.5
		// zoom applied in ShowDeployInfo.
		Mit2DCamera.ZoomTo(m_CameraZoomFactorBeforeDeploy, 0.5f);
		m_DeployMode = false;
		
		Singleton<GUIBuilding>.instance.SwitchGuardButton(true);
	}
	
	/// <summary>
	/// 是否正在佈兵模式
	/// </summary>
	public bool IsDeployMode()
	{
		return m_DeployMode;
	}
	
	
	/// <summary>
	/// 顯示佈兵模式提示資訊，進入佈兵模式
	/// </summary>
	/// <param name="unitGUID">碉堡GUID</param>
	public void ShowDeployInfo(int unitGUID)
	{
		// Resets press and drag tracking so an input begun before entering deploy mode is not
		// treated as a guard drag.
		mouseDownCitizenButton = null;
		mouseDownTime = 0.0f;
		m_DragingBunkerCitizen = false;
		
		// 紀錄要佈兵的碉堡GUID
		operateBunkerGUID = unitGUID;
		// SetRadiusIndicator must come before GetDeployPoint, because the tile gathering tests
		// points against the indicator collider at the position set here.
		m_TileSelector.SetActive(false);
		SetRadiusIndicator(unitGUID);
		
		GetDeployPoint();
		ShowDeployPoint();
		Mit2DCamera.ZoomTo(1.5f, 0.5f);
		Mit2DCamera.MoveToBuilding(unitGUID, null);
	}
	
	
	/// <summary>
	/// 隱藏佈兵模式提示資訊
	/// </summary>
	public void HideDeployInfo()
	{
		// The tile selector is only turned back on when m_HoldDeployMode is false.
		if (m_HoldDeployMode == false)
			m_TileSelector.SetActive(true);
		
		// 清除佈兵防禦者模型
		
		S_BuildingData buildingData;
		// In normal mode the player's own role data is read; in any other mode the visited host's
		// data is read, so the same removal works while visiting.
		if ((int)m_GameMode == (int)ENUM_GameMode.ENUM_GameMode_Normal)
			buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[operateBunkerGUID];
		else
			buildingData = Project2App.instance.m_VisitSystem.HostRoleData.buildingData[operateBunkerGUID];
		
		// A bunker has three guard slots; a slot is skipped when it has no citizen (-1) or no
		// placed tile (-1).
		for (int i = 0; i < 3; i++)
		{
			if (buildingData.bunker.citizenGUID[i] == -1 || buildingData.bunker.defPosIndex[i] == -1)
				continue;
			
			Transform tileTransform = GetTile((uint)(buildingData.bunker.defPosIndex[i])).transform;
			// Guards are found by the name "Guard" plus citizen GUID under the marker clone,
			// matching the names given in CreateGuard and PutCitizenOnDeployPoint.
			Transform guardTransform = tileTransform.Find("DeployMarker(Clone)/Guard" + buildingData.bunker.citizenGUID[i]);
			if (guardTransform != null)
				GameObject.Destroy(guardTransform.gameObject);
		}
		operateBunkerGUID = -1;
		operateBunkerSlot = -1;
		
		for (int i = 0; i < deployTiles.Count; i++)
		{
			deployTiles[i].GetDeployMarker().SetActive(false);
		}
	}
	
	/// <summary>
	/// Places the deploy-range indicator over a bunker; the collider of that indicator is what
	/// GetDeployPoint tests against.
	/// </summary>
	public void SetRadiusIndicator(int unitGUID)
	{
		if (m_BuildingData.ContainsKey(unitGUID) == false)
			return;
		
		GameObject buildingObject = GetTile((uint)(m_BuildingData[unitGUID].x), (uint)m_BuildingData[unitGUID].y).GetLayer1();
		S_Unit_Tmp buildingTmp = GameDataDB.UnitDB.GetData(m_BuildingData[unitGUID].tmpID);
		// Radius is half the template's SpaceY times 48; for SpaceY 4 that gives 4/2*48 = 96, and
		// the indicator is raised by that many units above the building.
		int radius = (int)(buildingTmp.SpaceY/2.0f*48f);
		
		// 顯示佈兵範圍
		m_RadiusIndicator.SetActive(true);
		m_RadiusIndicator.transform.position = new Vector3(buildingObject.transform.position.x, 
													buildingObject.transform.position.y + radius,
													m_RadiusIndicator.transform.position.z);
		// Scale and red tint are set here only; GetAllDeployPoint's copy keeps whatever it
		// inherited from this object.
		m_RadiusIndicator.transform.localScale = new Vector3(0.75f, 0.75f, 1.0f);
		m_RadiusIndicator.GetComponent<tk2dSprite>().color = new Color32(255, 0, 0, 255);
		
		// 關閉複合材質圖
		m_RadiusIndicator.renderer.enabled = false;		
	}
	
	
	
	
	
	/// <summary>
	/// Hides the indicator and forgets the gathered deploy tiles; markers are not hidden here.
	/// </summary>
	public void ClearDeployInfo()
	{
		m_RadiusIndicator.SetActive(false);
		deployTiles.Clear();
	}
	
	/// <summary>
	/// 取得可佈兵的點
	/// </summary>
	public void GetDeployPoint()
	{
		// Rebuilt from scratch each time so tiles from an earlier bunker do not remain.
		deployTiles.Clear();	
		
		// 取得佈兵範圍內的道路，來取得可佈兵的點
		foreach(KeyValuePair<int, S_RoadData> item in m_RoadData)
		{
			// Each road entry covers a 2x2 block ending at its (x, y): (x-1..x, y-1..y), the same
			// block RoadEditCancel marks in the A* map.
			for (int x = 0; x < 2; x++)
			{
				for (int y = 0; y < 2; y++)
				{					
					Tile tile = GetTile(TileIndex((uint)(item.Value.x - x), (uint)(item.Value.y - y)));
					Vector2 tileCenter = new Vector2(tile.gameObject.transform.position.x, tile.gameObject.transform.position.y);
					// The test point is raised 24 units above the tile's position before checking
					// whether the indicator collider contains it.
					tileCenter.y += 24f;
					if (m_RadiusIndicator.collider2D.OverlapPoint(tileCenter))
					{
						deployTiles.Add(tile);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// 顯示可佈兵點
	/// </summary>
	public void ShowDeployPoint()
	{
		// Each marker is made fully opaque white and its collider enabled so it can receive clicks
		// or drops.
		for (int i = 0; i < deployTiles.Count; i++)
		{
			GameObject marker = deployTiles[i].GetDeployMarker();
			marker.SetActive(true);
			marker.GetComponent<tk2dSprite>().color = new Color(1, 1, 1, 1);
			marker.GetComponent<PolygonCollider2D>().enabled = true;
		}
		
		// 佈兵守衛
		S_BuildingData buildingData;
		if ((int)m_GameMode == (int)ENUM_GameMode.ENUM_GameMode_Normal)
			buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[operateBunkerGUID];
		else
			buildingData = Project2App.instance.m_VisitSystem.HostRoleData.buildingData[operateBunkerGUID];
		
		for (int i = 0; i < 3; i++)
		{
			// Only slots holding a citizen get a guard model; empty slots are left without one.
			if (buildingData.bunker.citizenGUID[i] == -1)
				continue;
			
			bool bFound = false;
			for (int j = 0; j < deployTiles.Count; j++)
			{
				// 檢查已佈兵的點是否在可佈兵範圍內
				if ((int)deployTiles[j].GetIndex() == buildingData.bunker.defPosIndex[i])
				{
					// The saved tile is still inside the current range, so the guard is drawn
					// where it already stands.
					CreateGuard(buildingData, i, deployTiles[j]);
					bFound = true;
					break;
				}
			}
			
			// 找不到已佈兵的點的可用佈兵點
			if (bFound == false)
			{
				// The saved tile is outside the range, so the closest free tile by A* path length
				// is chosen. When the result is -1 or not in deployTiles, no guard is created and
				// the slot keeps its old index.
				int defPosIndex = FindEmptyDeployPoint(operateBunkerGUID);
				// 搜尋最接近碉堡的佈兵點
				for (int j = 0; j < deployTiles.Count; j++)
				{
					if ((int)deployTiles[j].GetIndex() == defPosIndex)
					{
						// The new index goes into the map's building data and is persisted for
						// this slot.
						m_BuildingData[operateBunkerGUID].bunker.defPosIndex[i] = defPosIndex;
						JsonSlot_Farm.SetBunkerDefPos(operateBunkerGUID, i, defPosIndex);
						CreateGuard(buildingData, i, deployTiles[j]);
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Builds a display-only copy of a citizen that follows the camera while it is being dragged.
	/// It returns early when the citizen, its template or its temp data is null, and always reads
	/// the player's own role data.
	/// </summary>
	public void CreateDragedCitizen(int GUID)
	{
		S_CitizenData citizenData = Project2App.instance.roleSystem.GetRoleData().citizenData[GUID];
		if (citizenData == null) return;
		S_Citizen_Tmp citizenTmp = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
		if (citizenTmp == null) return;
		
		S_TempCitizenData tempCitizenData = Project2App.instance.roleSystem.GetRoleData().tempCitizenData[GUID];
		if (tempCitizenData == null) return;
		
		// Agent prefabs are looked up by "B_" plus the template's ResID in the preloaded table.
		string resName = "B_" + citizenTmp.ResID;
		GameObject goPrefab = m_AgentManager.PreLoadedAgentPrefab[resName];
		if (goPrefab == null)
		{
			Debug.LogError("找不到角色資源: " + resName);
			return;
		}
		
		dragedCitizen = UnityEngine.Object.Instantiate(goPrefab) as GameObject;
		Citizen citizen = dragedCitizen.GetComponent(typeof(Citizen)) as Citizen;
		citizen.Init(GUID);
		citizen.Show();
		// Parented to the tk2d camera at local origin, so the copy moves with the view rather than
		// the map.
		dragedCitizen.transform.parent = m_tk2dCamera.transform;
		dragedCitizen.transform.localScale = new Vector3(1, 1, 1);
		dragedCitizen.transform.localPosition = new Vector3(0, 0, 0.0f);
		dragedCitizen.name = "DragedMember" + GUID;
		dragedCitizen.GetComponent<tk2dSpriteAnimator>().Play("nIdle-BR");
		citizen.attackRangeCollider.SetActive(true);
		// The Citizen component is removed after setup, leaving only visuals and the attack-range
		// collider on the dragged copy.
		GameObject.Destroy(citizen);
	}
	
	/// <summary>
	/// 將角色放到指定的佈兵點
	/// </summary>
	void PutCitizenOnDeployPoint(int index)
	{
		// index refers to an entry of deployTiles, and operateBunkerSlot is the slot being placed;
		// the citizen GUID and defPosIndex arrays are read per slot.
		S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[operateBunkerGUID];		
		
		for (int i = 0; i < 3; i++)
		{
			// This looks for a slot whose guard already stands on the target tile.
			if (buildingData.bunker.citizenGUID[i] != -1 &&
				buildingData.bunker.defPosIndex[i] == (int)deployTiles[index].GetIndex())
			{
				// 移動目標已有其他角色，將目標角色與要放置的角色交換位置
				if (m_BuildingData[operateBunkerGUID].bunker.defPosIndex[operateBunkerSlot] != -1)
				{
					// 移動目標角色
					GameObject occupiedGuardObject = GetTile((uint)(buildingData.bunker.defPosIndex[i])).transform.Find("DeployMarker(Clone)/Guard" + buildingData.bunker.citizenGUID[i]).gameObject;
					occupiedGuardObject.transform.parent = GetTile((uint)(m_BuildingData[operateBunkerGUID].bunker.defPosIndex[operateBunkerSlot])).GetDeployMarker().transform;
					occupiedGuardObject.transform.localPosition = new Vector3(0, -66f, -0.001f);
					occupiedGuardObject.transform.localScale = new Vector3(1, 1, 1);
					
					m_BuildingData[operateBunkerGUID].bunker.defPosIndex[i] = m_BuildingData[operateBunkerGUID].bunker.defPosIndex[operateBunkerSlot];
					JsonSlot_Farm.SetBunkerDefPos(operateBunkerGUID, i, m_BuildingData[operateBunkerGUID].bunker.defPosIndex[operateBunkerSlot]);
				}
				// 保留原來的佈兵點
				else
				{
					// The placing slot has no tile yet, so the target stays with its occupant and
					// nothing is placed.
					return;
				}
			}
		}
		
		// 目標地點是空的
		GameObject guardObject = UnityEngine.Object.Instantiate(dragedCitizen) as GameObject;
		// Named after the placing slot's citizen so later lookups by "Guard"+GUID find it.
		guardObject.name = "Guard" + buildingData.bunker.citizenGUID[operateBunkerSlot];
		guardObject.transform.parent = deployTiles[index].GetDeployMarker().transform;
		guardObject.transform.localPosition = new Vector3(0, 0, -0.001f);
		guardObject.transform.localScale = new Vector3(1, 1, 1);
		// The final world x and y come from the dragged copy, overriding the local offset above; z
		// comes from GetBuildingZ for correct depth sorting.
		guardObject.transform.position = new Vector3(dragedCitizen.transform.position.x, dragedCitizen.transform.position.y, GetBuildingZ(dragedCitizen.transform.position.y, 1));
		guardObject.GetComponent<tk2dSpriteAnimator>().Play("nIdle-BR");
		newGuardObject = guardObject;
		deployCitizens.Add(guardObject);
		
		S_TempCitizenData tempCitizenData = Project2App.instance.roleSystem.GetRoleData().tempCitizenData[buildingData.bunker.citizenGUID[operateBunkerSlot]];
		GameObject attackRangeCollider = guardObject.transform.Find("AP_Feet/AttackRangeCollider").gameObject;
		attackRangeCollider.SetActive(true);
		attackRangeCollider.transform.localPosition = new Vector3(attackRangeCollider.transform.localPosition.x, 
														   attackRangeCollider.transform.localPosition.y, 
														   0.0001f);
		// The range collider scales with the citizen's final attack range divided by 8;
		// attackRange 16 gives a scale of 2.
		attackRangeCollider.transform.localScale = new Vector3((float)tempCitizenData.citizenAttr.final.attackRange/8f,
															   (float)tempCitizenData.citizenAttr.final.attackRange/8f,
															   1);
		
		// The slot's new tile is stored in the map data and persisted.
		m_BuildingData[operateBunkerGUID].bunker.defPosIndex[operateBunkerSlot] = (int)deployTiles[index].GetIndex();
		JsonSlot_Farm.SetBunkerDefPos(operateBunkerGUID, operateBunkerSlot, (int)(deployTiles[index].GetIndex()));
		
		// The temporary guard shown during the drag is destroyed and dropped from deployCitizens,
		// so ExitDeployMode does not have to clean it up.
		GameObject.Destroy(tempGuardObject);
		deployCitizens.Remove(tempGuardObject);
	}
	
	/// <summary>
	/// 尋找可用佈兵點
	/// </summary>
	public int FindEmptyDeployPoint(int bunkerGUID)
	{
		// Returns the tile index of the free deploy tile with the shortest A* path to the bunker,
		// or -1 when no tile has a free, reachable path.
		int result = -1;
		List<Tile> usableTile = new List<Tile>();
		usableTile = GetAllDeployPoint(bunkerGUID);
		
		S_BuildingData buildingData;
		if ((int)m_GameMode == (int)ENUM_GameMode.ENUM_GameMode_Normal)
			buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[bunkerGUID];
		else
			buildingData = Project2App.instance.m_VisitSystem.HostRoleData.buildingData[bunkerGUID];
		
		if (buildingData == null)
		{
			Debug.LogError("buildingData is null!");
			return result;
		}
		
		UpdateAStarMapData(buildingData.tmpID, buildingData.x, buildingData.y, 0);
		
		int shortestPathCount = 99999;
		
		for (int i = 0; i < usableTile.Count; i++)
		{
			// 檢查該點是否已有其他守衛
			if (IsGuardOnTile((int)(usableTile[i].GetIndex()), -1))
				continue;
			
			// 從目標點回碉堡做A*路徑搜尋
			bool bPathFound = AStarFindPath((int)(usableTile[i].GetX()),
											(int)(usableTile[i].GetY()),
											buildingData.x, buildingData.y, true);
			if (bPathFound)
			{
				// m_AStarPath includes the start tile; a 5-node path counts as 4 steps.
				int currPathCount = m_AStarPath.Count-1; // 由於搜尋路徑時將起始點加入，須扣掉起始點才會是正確的路徑距離
				// 檢查該路徑是否比之前的短
				if (currPathCount < shortestPathCount)
				{
					shortestPathCount = currPathCount;
					result = (int)(usableTile[i].GetIndex());
				}
			}
		}
		
		UpdateAStarMapData(buildingData.tmpID, buildingData.x, buildingData.y, 1);
		// The hidden indicator copy used by GetAllDeployPoint is turned off once the search ends.
		radiusIndicatorForCD.SetActive(false);
		if (result == -1)
		{
			Debug.LogWarning("找不到可用的佈兵點!");
		}
		return result;
	}
	
	/// <summary>
	/// 搜尋所有可佈兵的點
	/// </summary>
	public List<Tile> GetAllDeployPoint(int bunkerGUID)
	{
		// Collects the road tiles inside a bunker's range without touching deployTiles or the
		// visible indicator, so it can run whether or not deploy mode is showing. It returns null
		// when the bunker is not on the map.
		if (m_BuildingData.ContainsKey(bunkerGUID) == false)
			return null;
		
		// A single clone of the radius indicator is created lazily and reused on later calls.
		if (radiusIndicatorForCD == null)
			radiusIndicatorForCD = UnityEngine.Object.Instantiate(m_RadiusIndicator) as GameObject;
		
		List<Tile> result = new List<Tile>();		
		
		GameObject buildingObject = GetTile((uint)(m_BuildingData[bunkerGUID].x), (uint)m_BuildingData[bunkerGUID].y).GetLayer1();
		S_Unit_Tmp buildingTmp = GameDataDB.UnitDB.GetData(m_BuildingData[bunkerGUID].tmpID);
		int radius = (int)(buildingTmp.SpaceY/2.0f*48f);
		
		// 顯示佈兵範圍
		radiusIndicatorForCD.SetActive(true);
		// Placed the same way as SetRadiusIndicator (raised by SpaceY/2*48), with z taken from the
		// original indicator.
		radiusIndicatorForCD.transform.position = new Vector3(buildingObject.transform.position.x, 
													buildingObject.transform.position.y + radius,
													m_RadiusIndicator.transform.position.z);
		
		radiusIndicatorForCD.renderer.enabled = false;
		
		// 取得佈兵範圍內的道路，來取得可佈兵的點
		foreach(KeyValuePair<int, S_RoadData> item in m_RoadData)
		{
			// Same 2x2-per-road scan and 24-unit raised test point as GetDeployPoint, tested
			// against the clone's collider.
			for (int x = 0; x < 2; x++)
			{
				for (int y = 0; y < 2; y++)
				{					
					Tile tile = GetTile(TileIndex((uint)(item.Value.x - x), (uint)(item.Value.y - y)));
					Vector2 tileCenter = new Vector2(tile.gameObject.transform.position.x, tile.gameObject.transform.position.y);
					tileCenter.y += 24f;
					if (radiusIndicatorForCD.collider2D.OverlapPoint(tileCenter))
					{
						result.Add(tile);
					}
				}
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// 檢查該佈兵點是否已有守衛
	/// excludeBunker 要略過檢查的碉保
	/// </summary>
	bool IsGuardOnTile(int tileIndex, int excludeBunker)
	{
		// Returns true as soon as any bunker other than excludeBunker has an occupied slot whose
		// defPosIndex equals tileIndex.
		bool result = false;
		
		foreach(KeyValuePair<int, S_BuildingData> item in m_BuildingData)
		{
			if (item.Value.guid == excludeBunker)
				continue;
			
			S_Unit_Tmp unitTmp = GameDataDB.UnitDB.GetData(item.Value.tmpID);
			// Non-bunker buildings are ignored because only bunkers hold guard positions.
			if (unitTmp.Type != ENUM_UnitType.ENUM_UnitType_Bunker)
				continue;
			
			// 在碉堡上檢查,slot0~2
			for (int i = 0; i < 3; i++)
			{
				if (item.Value.bunker.citizenGUID[i] != -1
					&& item.Value.bunker.defPosIndex[i] == tileIndex)
				{
					result = true;
					break;
				}
			}
			
			if (result)
				break;
		}

		return result;
	}
	
	/// <summary>
	/// 當碉堡移動後檢查已佈兵的點是否超出佈兵範圍
	/// </summary>
	public void OnBunkerMove(int bunkerGUID, int oldPos)
	{
		S_BuildingData bunkerBuilding;
		// Player or visited-host data is chosen by game mode, the same way as elsewhere in this
		// class.
		if ((int)m_GameMode == (int)ENUM_GameMode.ENUM_GameMode_Normal)
			bunkerBuilding = Project2App.instance.roleSystem.GetRoleData().buildingData[bunkerGUID];
		else
			bunkerBuilding = Project2App.instance.m_VisitSystem.HostRoleData.buildingData[bunkerGUID];
		
		if (bunkerBuilding == null)
		{
			Debug.LogError("buildingData is null!");
			return;
		}
		Tile bunkerTile = GetTile((uint)(bunkerBuilding.x), (uint)(bunkerBuilding.y));
		if (bunkerTile == null)
		{
			Debug.LogError("buildingTile is null!");
			return;
		}
		
		// 位置相同則不處理
		if ((int)bunkerTile.GetIndex() == oldPos)
			return;
		
		List<Tile> usableTile = new List<Tile>();
		usableTile = GetAllDeployPoint(bunkerGUID);
		
		for (int i = 0; i < 3; i++)
		{
			// 未佈兵則略過
			if (bunkerBuilding.bunker.citizenGUID[i] == -1)
				continue;
			
			// 原地點保留的
			if (bunkerBuilding.bunker.defPosIndex[i] != -1)
			{
				// 嘗試保留原佈兵點
				bool bKeepOldPOS = false;
				// A guard keeps the same index offset from the bunker. If oldPos is 100 and the
				// guard is at 90, the offset is 10; after a move to 200, tile 190 is taken when it
				// is in range and free.
				int offsetDefIndex = oldPos - bunkerBuilding.bunker.defPosIndex[i];
				
				foreach (Tile tile in usableTile)
				{
					int tileOffset = (int)(bunkerTile.GetIndex()-tile.GetIndex());
					if (tileOffset == offsetDefIndex)
					{
						// 檢查該點是否已有其他守衛
						if (IsGuardOnTile((int)tile.GetIndex(), -1))
							continue;
						
						// 是可用的佈兵點
						m_BuildingData[bunkerGUID].bunker.defPosIndex[i] = (int)(tile.GetIndex());
						JsonSlot_Farm.SetBunkerDefPos(bunkerGUID, i, (int)(tile.GetIndex()));
						bKeepOldPOS = true;
						break;
					}
				}
				
				// 無法保留原佈兵點
				if (bKeepOldPOS == false)
				{
					// 搜尋可用佈兵位置
					int defPosIndex = FindEmptyDeployPoint(bunkerGUID);
					m_BuildingData[bunkerGUID].bunker.defPosIndex[i] = defPosIndex;
					JsonSlot_Farm.SetBunkerDefPos(bunkerGUID, i, defPosIndex);
				}
			}
			// 原地點不保留
			else
			{
				// 尋找空的佈兵點
				int defPosIndex = FindEmptyDeployPoint(bunkerGUID);
				m_BuildingData[bunkerGUID].bunker.defPosIndex[i] = defPosIndex;
				JsonSlot_Farm.SetBunkerDefPos(bunkerGUID, i, defPosIndex);
			}
		}
	}
	
	/// <summary>
	/// 當刪除道路時碉堡佈兵點的為道路區塊
	/// </summary>
	public void BunkerOnRoadDelete(int roadTileIndex)
	{
		// The deleted road's index is split into x and y so the same 2x2 block it covered can be
		// checked.
		int roadX = (int)TileX((uint)roadTileIndex);
		int roadY = (int)TileY((uint)roadTileIndex);
		
		// 取得刪除道路範圍內的index list
		for (int i = 0; i < 2; i++)
		{
			for (int j = 0; j < 2; j++)
			{
				int idx = (int)TileIndex((uint)(roadX - i), (uint)(roadY - j));
				
				// For each covered tile, only the first bunker slot standing on it is moved; the
				// building loop stops after that match.
				foreach(KeyValuePair<int, S_BuildingData> item in m_BuildingData)
				{					
					S_Unit_Tmp unitTmp = GameDataDB.UnitDB.GetData(item.Value.tmpID);
					if (unitTmp.Type != ENUM_UnitType.ENUM_UnitType_Bunker)
						continue;
					
					bool breakIter = false;
					// 在碉堡上檢查,slot0~2
					for (int k = 0; k < 3; k++)
					{
						if (item.Value.bunker.citizenGUID[k] != -1
							&& item.Value.bunker.defPosIndex[k] == idx)
						{
							// The displaced guard goes to the nearest free tile by path length,
							// which may be -1, and the result is persisted.
							int defPosIndex = FindEmptyDeployPoint(item.Value.guid);
							m_BuildingData[item.Value.guid].bunker.defPosIndex[k] = defPosIndex;
							JsonSlot_Farm.SetBunkerDefPos(item.Value.guid, k, defPosIndex);
							breakIter = true;
							break;
						}
					}
					
					if (breakIter)
						break;
				}
			}
		}
		
	}
	
	/// <summary>
	/// 建立粉色守衛模型
	/// </summary>
	void CreateGuard(S_BuildingData buildingData, int index, Tile deployTile)
	{
		// Citizen data comes from the player's or the visited host's role data, depending on game
		// mode.
		S_CitizenData citizenData;
		
		if ((int)m_GameMode == (int)ENUM_GameMode.ENUM_GameMode_Normal)
			citizenData = Project2App.instance.roleSystem.GetRoleData().citizenData[buildingData.bunker.citizenGUID[index]];
		else
			citizenData = Project2App.instance.m_VisitSystem.HostRoleData.citizenData[buildingData.bunker.citizenGUID[index]];
		
		S_Citizen_Tmp citizenTmp = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
		
		string resName = "B_" + citizenTmp.ResID;
		GameObject goPrefab = m_AgentManager.PreLoadedAgentPrefab[resName];
		if (goPrefab == null)
		{
			Debug.LogError("找不到角色資源: " + resName);
			return;
		}
		
		GameObject guardObject = UnityEngine.Object.Instantiate(goPrefab) as GameObject;
		Citizen citizen = guardObject.GetComponent(typeof(Citizen)) as Citizen;
		citizen.Init(citizenData.guid);
		citizen.Show();
		// The "Guard"+GUID name is what HideDeployInfo and PutCitizenOnDeployPoint search for
		// under the marker.
		guardObject.name = "Guard" + buildingData.bunker.citizenGUID[index];
		guardObject.transform.parent = deployTile.GetDeployMarker().transform;
		// Sits 54 units below the marker; z is then recomputed from the world y so the guard sorts
		// correctly against buildings.
		guardObject.transform.localPosition = new Vector3(0, -54f, -0.001f);
		guardObject.transform.localScale = new Vector3(1, 1, 1);
		guardObject.transform.position = new Vector3(guardObject.transform.position.x, guardObject.transform.position.y, GetBuildingZ(guardObject.transform.position.y, 1));
		guardObject.GetComponent<tk2dSpriteAnimator>().Play("nIdle-BR");
		
		citizen.attackRangeCollider.SetActive(true);
		citizen.attackRangeCollider.GetComponent<tk2dSprite>().color = new Color32(255, 0, 0, 255);
		// Tracked in deployCitizens alongside dragged placements.
		deployCitizens.Add(guardObject);
	}
	
	
	//--------------------------------FOR Road Edit Begin--------------------------------
	
	/// <summary>
	/// 進入道路編輯模式
	/// </summary>
	public void EnterRoadEditMode()
	{
		// Re-entering is blocked: the backups use Dictionary.Add, which throws on keys left from a
		// previous entry, and only ExitRoadEditMode clears them.
		if (m_RoadEditMode)
			return;
		
		m_RoadEditMode = true;
		// Tourists, the ronin and moving agents are removed or stopped so no agent walks roads
		// while they change; ExitRoadEditMode brings them back.
		m_AgentManager.DestroyAllTourist();
		m_AgentManager.DestroyAllPlayerTourist();
		m_AgentManager.DestroyRonin();
		m_AgentManager.StopAllCitizens();
		m_AgentManager.StopAllWorkers();
		GUIHUD.instance.CloseBuildingMenu();
		GUIHUD.instance.ToogleManageMenu(false);
		GUIHUD.instance.RefreshCombatProtectVisible();
		GUIHUD.instance.m_BuildButton.enabled = false;
		
		Unit selectedUnit = GetOnSelectUnit();
		if (selectedUnit != null)
			selectedUnit.LocatedTile.DeSelect();
		
		GUIHUD.instance.m_RoadConstructionBottomPanel.SetActive(true);
		GUIHUD.instance.m_RoadConstructionLeftPanel.SetActive(true);
		GUIHUD.instance.m_RoadConstructionRightPanel.SetActive(true);
		GUIHUD.instance.m_RCMessage.transform.parent.gameObject.SetActive(false);
		GUIHUD.instance.m_RCMessage.text = string.Empty;
		
		GUIHUD.instance.m_RCCancelButton.gameObject.SetActive(true);
		GUIHUD.instance.m_RCRoadCountText.transform.parent.gameObject.SetActive(true);
		GUIHUD.instance.m_RoadConstructionCaption.gameObject.SetActive(true);
		
		Singleton<GUIBuildingStorage>.instance.OpenEX();
		
		// 保留道路資料之備分
		foreach(KeyValuePair<int, S_RoadData> item in m_RoadData)
		{
			// Each road is copied into a new object so edits to the live entries do not alter the
			// backup.
			S_RoadData roadData = new S_RoadData();
			roadData.guid = item.Value.guid;
			roadData.tmpID = item.Value.tmpID;
			roadData.x = item.Value.x;
			roadData.y = item.Value.y;
			m_RoadDataCopy.Add(roadData.guid, roadData);
		}
		
		// 保留陷阱資料之備分
		m_TrapDataCopy = new Dictionary<int, S_TrapData>();
		foreach(KeyValuePair<int, S_TrapData> item in m_TrapData)
		{
			S_TrapData trapData = new S_TrapData();
			trapData.guid = item.Value.guid;
			trapData.tmpID = item.Value.tmpID;
			trapData.roadGUID = item.Value.roadGUID;
			m_TrapDataCopy.Add(trapData.guid, trapData);
		}
		
		// 保留除了裝飾物外的建築物資料之備分
		m_NoneDecoCountBefore = 0;
		foreach(KeyValuePair<int, S_BuildingData> item in m_BuildingData)
		{
			// Buildings are copied field by field, with the business and bunker slot arrays copied
			// per element, so RoadEditCancel can restore guard positions and business staff.
			S_BuildingData buildingData = new S_BuildingData();
			buildingData.guid = item.Value.guid;
			buildingData.tmpID = item.Value.tmpID;
			buildingData.x = item.Value.x;
			buildingData.y = item.Value.y;
			buildingData.hp = item.Value.hp;
			buildingData.createTime = item.Value.createTime;
			buildingData.roadConnect = item.Value.roadConnect;
			buildingData.state = item.Value.state;
			buildingData.buffEndTime = item.Value.buffEndTime;
			buildingData.castle.spaceExpand_Worker = item.Value.castle.spaceExpand_Worker;
			buildingData.castle.spaceExpand_Citizen = item.Value.castle.spaceExpand_Citizen;
			buildingData.castle.spaceExpand_Road = item.Value.castle.spaceExpand_Road;
			buildingData.castle.spaceExpand_BarrackStarLv = item.Value.castle.spaceExpand_BarrackStarLv;
			for (int i = 0; i < 3; i++)
			{
				buildingData.business.citizenGUID[i] = item.Value.business.citizenGUID[i];
			}
			buildingData.business.startTime = item.Value.business.startTime;
			for (int i = 0; i < 3; i++)
			{
				buildingData.bunker.citizenGUID[i] = item.Value.bunker.citizenGUID[i];
				buildingData.bunker.defPosIndex[i] = item.Value.bunker.defPosIndex[i];
			}
			m_BuildingDataCopy.Add(buildingData.guid, buildingData);
			
			S_Unit_Tmp unitTmp = GameDataDB.UnitDB.GetData(item.Value.tmpID);
			// Counts buildings other than decorations before editing, kept in
			// m_NoneDecoCountBefore.
			if (unitTmp.Type != ENUM_UnitType.ENUM_UnitType_Deco)
			{
				++m_NoneDecoCountBefore;
			}
		}
		
		PlaceAllTrap();
		UpdateRoadInfo();
		
		// The main camera is locked when user guide step 3 has not been played yet.
		if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(3))
		{
			Project2App.instance.mit2DSystem.LockMainCamera();
		}
	}
	
	/// <summary>
	/// 退出道路編輯模式
	/// </summary>
	public void ExitRoadEditMode()
	{
		// All road edit sub-mode flags are cleared before road connections and teleport links are
		// recomputed for the edited layout.
		m_RoadEditMode = false;
		m_ClearRoadMode = false;
		m_BuildRoadMode = false;
		m_IsRoadEditModeDetermine = false;
		CheckBuildingRoadConnect();
		CheckRoadTeleportConnect();
		
		GetCastleDoorAndEntry();
		
		// Agents removed or stopped on entry are set up again on the final roads.
		m_AgentManager.InitAllTourists();
		m_AgentManager.InitAllPlayerTourist();
		m_AgentManager.InitRonin();
		m_AgentManager.UpdateAllWorkers();
		
		ClearAllTrap();
		
		GUIHUD.instance.m_BuildButton.enabled = true;
		GUIHUD.instance.m_RoadConstructionBottomPanel.SetActive(false);
		GUIHUD.instance.m_RoadConstructionLeftPanel.SetActive(false);
		GUIHUD.instance.m_RoadConstructionRightPanel.SetActive(false);
		GUIHUD.instance.m_RCCancelButton.gameObject.SetActive(false);
		GUIHUD.instance.m_RCRoadCountText.transform.parent.gameObject.SetActive(false);
		GUIHUD.instance.m_RoadConstructionCaption.gameObject.SetActive(false);
		GUIHUD.instance.OnPlayerDataPanelFadeOutComplete();
		Singleton<GUIBuildingStorage>.instance.CloseEX();
		Singleton<GUIBuildingStorage>.instance.ClearBuildingData();
		GUIHUD.instance.ToogleManageMenu(true);
		GUIHUD.instance.RefreshCombatProtectVisible();
		
		// The backups are emptied so the next EnterRoadEditMode can add them again without
		// duplicate keys.
		m_RoadDataCopy.Clear();
		m_TrapDataCopy.Clear();
		m_BuildingDataCopy.Clear();
		
		// 移除磚塊按鈕遮罩
		GUIHUD.instance.m_RCBuildRoadButtonMask.gameObject.SetActive(false);
		GUIHUD.instance.m_RCClearRoadButtonMask.gameObject.SetActive(false);
		
		// Buildings listed in BuildingCompleteDuringCombat and still found on the map get
		// StorageBuildingComplete, then the list is emptied.
		for (int i = 0; i < Project2App.instance.BuildingCompleteDuringCombat.Count; i++)
		{
			Building tempBuilding = Project2App.instance.mapManager.FindBuilding(Project2App.instance.BuildingCompleteDuringCombat[i]);
			if(tempBuilding != null)
				tempBuilding.StorageBuildingComplete();
		}
		Project2App.instance.BuildingCompleteDuringCombat.Clear();
	}
	
	/// <summary>
	/// 取消道路編輯
	/// </summary>
	public void RoadEditCancel()
	{
		// 清除陷阱與道路
		foreach (KeyValuePair<int, S_TrapData> item in m_TrapData)
		{
			// Traps are cleared first because each trap's tile is found through its road's
			// coordinates in m_RoadData, which is emptied next.
			if (item.Value.roadGUID != -1)
				GetTile(TileIndex((uint)(m_RoadData[item.Value.roadGUID].x), (uint)(m_RoadData[item.Value.roadGUID].y))).ClearTrap(bDelete: true);
		}
		m_TrapData.Clear();
		
		foreach (KeyValuePair<int, S_RoadData> item in m_RoadData)
		{
			GetTile((uint)(item.Value.x), (uint)(item.Value.y)).Clear(bDelete: true);
		}
		m_RoadData.Clear();
		
		// 清除建築物(編輯的狀態中所有被清除的建築物座標都是-1, -1)
		foreach(KeyValuePair<int, S_BuildingData> item in m_BuildingData)
		{
			// Buildings taken off the map during editing sit at (-1, -1) and have no tile to
			// clear.
			if (item.Value.x != -1 && item.Value.y != -1)
				GetTile((uint)(item.Value.x), (uint)(item.Value.y)).Clear(bDelete: true);
		}
		m_BuildingData.Clear();
		
		// The path map is reset so the restored roads below are the only ones marked.
		m_pAStar.ResetPathMap();
		
		// 還原道路
		foreach (KeyValuePair<int, S_RoadData> item in m_RoadDataCopy)
		{
			// The backup objects themselves go back into the live dictionaries; ExitRoadEditMode
			// later empties only the backup dictionaries.
			m_RoadData.Add(item.Value.guid, item.Value);
		}
		
		// 還原陷阱
		foreach (KeyValuePair<int, S_TrapData> item in m_TrapDataCopy)
		{
			m_TrapData.Add(item.Value.guid, item.Value);
		}
		
		// 還原建築物
		foreach (KeyValuePair<int, S_BuildingData> item in m_BuildingDataCopy)
		{
			m_BuildingData.Add(item.Value.guid, item.Value);
		}
		
		// 放置道路
		foreach (KeyValuePair<int, S_RoadData> item in m_RoadData)
		{
			// Roads are placed before buildings, and each placed road marks its 2x2 block in the
			// A* map with 0.
			if (IsClear(item.Value.tmpID, (uint)(item.Value.x), (uint)(item.Value.y)))
			{
				PlaceUnit(item.Value.guid, item.Value.tmpID, (uint)(item.Value.x), (uint)(item.Value.y));
				m_pAStar.SetPathMap(item.Value.x,   item.Value.y,   0);
				m_pAStar.SetPathMap(item.Value.x-1, item.Value.y,   0);
				m_pAStar.SetPathMap(item.Value.x,   item.Value.y-1, 0);
				m_pAStar.SetPathMap(item.Value.x-1, item.Value.y-1, 0);
			}
			else
			{
				Debug.LogError("道路編號: " + item.Value.guid + "在座標(" + item.Value.x + ", " + item.Value.y + ")放置失敗, 可能指定位置已有建物或超出範圍!");
			}
		}
		
		// 放置建築物
		foreach (KeyValuePair<int, S_BuildingData> item in m_BuildingData)
		{
			if (item.Value.x != -1 && item.Value.y != -1)
			{
				S_Unit_Tmp itemBuilding = GameDataDB.UnitDB.GetData(item.Value.tmpID);
				
				// A building is placed only when its area is clear and its type is a building unit
				// or a decoration; anything else is logged as a placement failure.
				if (IsClear(item.Value.tmpID, (uint)(item.Value.x), (uint)(item.Value.y)) && 
					(C_RoleDataEx.IsBuildingUnit(itemBuilding.Type) || itemBuilding.Type == ENUM_UnitType.ENUM_UnitType_Deco))
				{
					PlaceUnit(item.Value.guid, item.Value.tmpID, (uint)(item.Value.x), (uint)(item.Value.y));
				}
				else
				{
					Debug.LogError("建築物編號: " + item.Value.guid + "在座標(" + item.Value.x + ", " + item.Value.y + ")放置失敗, 可能指定位置已有建物或超出範圍!");
				}
			}
		}
		
		SetupAllBizLocationLv();
		CheckBuildingRoadConnect();
		
		// Leaving through ExitRoadEditMode recomputes connections, restores agents and the HUD,
		// and clears the backups.
		ExitRoadEditMode();
	}
	//-----------------------------FOR Road Edit End-----------------------------
}
