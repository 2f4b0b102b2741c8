/*
 * Handles road editing, road pathing checks and moving buildings in and out of storage on the map.
 * RoadEditConfirm compares the live road, building and trap dictionaries against their copies
 * (m_RoadDataCopy, m_BuildingDataCopy, m_TrapDataCopy) and sends the differences through
 * JsonSlot_Farm, or, in query mode, only reports whether any exist. Build mode fills m_TempRoads
 * and m_NewRoads, clear mode fills m_RoadLocatingMarkerIndices, and UpdateRoadInfo counts from
 * whichever list applies. Each road occupies a 2x2 tile block reaching from (x,y) to (x-1,y-1) in
 * the shared m_pAStar map, and the path checks free building footprints with 0 before a search and
 * restore them with 1 afterwards.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MsgPack;
using MsgPack.Serialization;

public partial class MapManager : MonoBehaviour {

	/// <summary>
	/// With query true it returns whether any road, non-decoration building or decoration changed,
	/// and it returns before anything is sent, before traps are compared and without leaving edit
	/// mode. With query false it sends every change, repositions bunker defenders, exits road edit
	/// mode and always returns false.
	/// </summary>
	public bool RoadEditConfirm(bool query)
	{
		// tempEditedRoads gathers added, moved and deleted roads, and deleted ones are marked with
		// tmpID -1. tempAddGUID holds the guids of roads missing from the server copy, which may
		// later be renumbered into gaps.
		List<S_RoadData> tempEditedRoads = new List<S_RoadData>();
		List<int> tempAddGUID = new List<int>();

#region demo
		// Holds the old positions of moved roads and the positions of deleted roads, which are the
		// tiles a road left; added roads put nothing here. They are used after sending to notify
		// bunkers through BunkerOnRoadDelete.
		List<int> tempEditedX = new List<int>();
		List<int> tempEditedY = new List<int>();

		foreach (var road in m_RoadData)
		{
			Debug.Log("BeforeRoadGUID: " + road.Value.guid +  " x: " + road.Value.x + " y: " + road.Value.y);
		}
		// 已經存在的道路
		foreach (var road in m_RoadData)
		{
			// 如果伺服器原本就有這條道路
			if (m_RoadDataCopy.ContainsKey(road.Value.guid))
			{
				// 座標有變化，代表是修改過的道路吧
				if (road.Value.x != m_RoadDataCopy[road.Value.guid].x ||
				    road.Value.y != m_RoadDataCopy[road.Value.guid].y)
				{
					// A fresh object is built because S_RoadData is a reference type (its fields
					// are assigned through list and dictionary values). Renumbering this entry's
					// guid later therefore leaves the road stored in m_RoadData untouched.
					S_RoadData newRoad = new S_RoadData();
					
					newRoad.guid = road.Value.guid;
				 	newRoad.tmpID = road.Value.tmpID;
					newRoad.x = road.Value.x;
					newRoad.y = road.Value.y;
					
					tempEditedRoads.Add(newRoad);
					tempEditedX.Add(m_RoadDataCopy[road.Value.guid].x);
					tempEditedY.Add(m_RoadDataCopy[road.Value.guid].y);
					Debug.Log("ModifyRoadGUID: " + road.Value.guid + " x: " + road.Value.x + " y: " + road.Value.y);
				}
			}
			// 沒有這條道路
			else
			{
				S_RoadData newRoad = new S_RoadData();
				
				newRoad.guid = road.Value.guid;
			 	newRoad.tmpID = road.Value.tmpID;
				newRoad.x = road.Value.x;
				newRoad.y = road.Value.y;
				
				tempEditedRoads.Add(newRoad);
				tempAddGUID.Add(road.Value.guid);
				Debug.Log("AddRoadGUID: " + road.Value.guid + " x: " + road.Value.x + " y: " + road.Value.y);
			}
		}

		// 判斷是否為被刪除的道路
		foreach (var road in m_RoadDataCopy)
		{
			// A road that is in the copy but gone from the live data counts as deleted.
			if (!m_RoadData.ContainsKey(road.Value.guid))
			{
				S_RoadData newRoad = new S_RoadData();
				
				newRoad.guid = road.Value.guid;
				newRoad.tmpID = -1;
				newRoad.x = road.Value.x;
				newRoad.y = road.Value.y;
				
				tempEditedRoads.Add(newRoad);
				tempEditedX.Add(road.Value.x);
				tempEditedY.Add(road.Value.y);

				Debug.Log("DeleteRoadGUID: " + road.Value.guid + " x: " + road.Value.x + " y: " + road.Value.y);
			}
		}

		// 檢查GUID是否連號，不連號則進行補位
		if (tempEditedRoads.Count > 0)
		{
			// New guids are processed from largest to smallest, and each one is moved into the
			// lowest free guid. Example: live guids {0,1,3,5,6} with 5 and 6 new. For 6 the scan
			// finds the gap 2, so SetRoadGUID(6,2) runs. For 5 it then finds 4, giving
			// {0,1,2,3,4}.
			tempAddGUID.Sort();
			for (int i = tempAddGUID.Count - 1; i >= 0; i--)
			{
				// 取出當前道路資料的GUID
				List<int> tempGUID = new List<int>();
				foreach (var road in m_RoadData)
				{
					tempGUID.Add(road.Value.guid);
				}
				// 排序之
				tempGUID.Sort();
				// 用好笨的方式找出空缺的GUID
				int minGUID = 0;
				// Walks the sorted guids and counts up while they match 0,1,2,..., so minGUID ends
				// as the smallest missing non-negative guid. It equals tempGUID.Count when there
				// is no gap.
				for (int j = 0; j < tempGUID.Count; j++)
				{
					if (minGUID < tempGUID[j])
					{
						break;
					}
					minGUID++;
				}

				// 判斷這條道路的GUID是否太大，太大則進行補位
				if (minGUID < tempAddGUID[i])
				{
					// 透過更換道路GUID來降低道路GUID
					SetRoadGUID(tempAddGUID[i], minGUID);

					// An edited entry that already has minGUID can only be a deleted road, since
					// that guid is free in the live data. Dropping it leaves the renumbered road
					// as the entry sent for that guid.
					for (int j = 0; j < tempEditedRoads.Count; j++)
					{
						if (tempEditedRoads[j].guid == minGUID)
						{
							tempEditedRoads.Remove(tempEditedRoads[j]);
						}
					}
					
					// 把之前有編輯過道路GUID更新
					for (int j = 0; j < tempEditedRoads.Count; j++)
					{
						// Renames the pending entry that SetRoadGUID did not touch, because it is
						// a separate object from the one in m_RoadData.
						if (tempEditedRoads[j].guid == tempAddGUID[i])
						{
							tempEditedRoads[j].guid = minGUID;
							break;
						}
					}
					
					// 把新增道路同步更新
					tempAddGUID[i] = minGUID;
					
					// 但 tempAddGUID[i] 是合法的話，就跳出吧
				}
				else
				{
					// The guids at lower indices are smaller and still sorted, so once the largest
					// remaining one is not above the gap, none of the others are either.
					break;
				}
			}
			// 排序
			tempEditedRoads.Sort();
		}

		// 把道路資料丟到陣列裡面
		int[] roadsGUID		= new int[tempEditedRoads.Count];
		// These four arrays are parallel: index i describes the same road in each one.
		int[] roadsTmpID	= new int[tempEditedRoads.Count];
		int[] roadsNewX		= new int[tempEditedRoads.Count];
		int[] roadsNewY		= new int[tempEditedRoads.Count];

		for (int i = 0; i < tempEditedRoads.Count; i++)
		{
			roadsGUID[i]	= tempEditedRoads[i].guid;
			roadsTmpID[i]	= tempEditedRoads[i].tmpID;
			roadsNewX[i]	= tempEditedRoads[i].x;
			roadsNewY[i]	= tempEditedRoads[i].y;
			Debug.Log("SendToSever RoadGUID: " + roadsGUID[i] +  " TmpID: " + roadsTmpID[i] + " x: " + roadsNewX[i] + " y: " + roadsNewY[i]);
		}
		
		// deco_count always equals DecorationGUID.Count. It is kept separately for the change
		// checks below.
		int deco_count = 0;
		List<int> roadsBuildingGUID = new List<int>();
		List<int> roadsBuildingEditedX = new List<int>();
		List<int> roadsBuildingEditedY = new List<int>();

		List<int> DecorationGUID = new List<int>();
		List<int> DecorationEditedX = new List<int>();
		List<int> DecorationEditedY = new List<int>();

		List<int> bunkerCheckList = new List<int>();

		List<int> roadsBuildingStateList = new List<int>();
		// Indexes m_BuildingDataCopy by every live guid, so each live building must have a copy
		// entry or the lookup throws KeyNotFoundException.
		foreach (var bui in m_BuildingData)
		{
			S_Unit_Tmp bindingTmp = GameDataDB.UnitDB.GetData(bui.Value.tmpID);

			// 比較兩筆資料是否相同
			if (bui.Value.x != m_BuildingDataCopy[bui.Value.guid].x ||
			    bui.Value.y != m_BuildingDataCopy[bui.Value.guid].y)
			{
				if (bindingTmp.Type == ENUM_UnitType.ENUM_UnitType_Deco)
				{
					// Decoration guids are sent reduced by 1000, so guid 1005 is sent as 5.
					DecorationGUID.Add(bui.Value.guid-1000);
					DecorationEditedX.Add(bui.Value.x);
					DecorationEditedY.Add(bui.Value.y);
					deco_count++;
				}
				else
				{
					roadsBuildingGUID.Add(bui.Value.guid);
					roadsBuildingEditedX.Add(bui.Value.x);
					roadsBuildingEditedY.Add(bui.Value.y);
				}

				// 碉堡被移動後，需要重新調整防守點
				if (bindingTmp.Type == ENUM_UnitType.ENUM_UnitType_Bunker)
				{
					// Moved bunkers are collected here and get their defense points rechecked
					// after the send.
					bunkerCheckList.Add(bui.Value.guid);
				}
			}
			
			// 有狀態發生變化
			if (bui.Value.state != m_BuildingDataCopy[bui.Value.guid].state)
			{
				// For a business-type unit, switching to Disable harvests through the scene
				// Building, and switching to Normal resets the role's business data. A bunker that
				// switches to Normal is queued for defender repositioning.
				if (C_RoleDataEx.IsBizBuildingUnit(bindingTmp.Type))
				{
					// 開啟營運中
					if (bui.Value.state == ENUM_BuildingState.ENUM_BuildingState_Disable)
					{
						Building tempBuilding = FindBuilding(bui.Value.guid);
						tempBuilding.BusinessHarvest();
					}
					else if (bui.Value.state == ENUM_BuildingState.ENUM_BuildingState_Normal)
					{
						Project2App.instance.roleSystem.GetRoleData().ResetBizData(bui.Value.guid);
					}
				}
				else if (bindingTmp.Type == ENUM_UnitType.ENUM_UnitType_Bunker)
				{
					if (bui.Value.state == ENUM_BuildingState.ENUM_BuildingState_Normal)
					{
						roadsBuildingStateList.Add(bui.Value.guid);
					}
				}
			}
		}
		// 把道路建築資料丟到陣列裡面
		int[] roadsBuildingsGUID		= new int[roadsBuildingGUID.Count];
		int[] roadsBuildingsNewX		= new int[roadsBuildingGUID.Count];
		int[] roadsBuildingsNewY		= new int[roadsBuildingGUID.Count];
		for (int i = 0; i < roadsBuildingGUID.Count; i++)
		{
			roadsBuildingsGUID[i]	= roadsBuildingGUID[i];
			roadsBuildingsNewX[i]	= roadsBuildingEditedX[i];
			roadsBuildingsNewY[i]	= roadsBuildingEditedY[i];
		}

		// 把裝飾物資料丟到陣列裡面
		int[] DecorationsGUID	= new int[DecorationGUID.Count];
		int[] DecorationsNewX	= new int[DecorationEditedX.Count];
		int[] DecorationsNewY	= new int[DecorationEditedY.Count];

		for (int i = 0; i < DecorationGUID.Count; i++)
		{
			DecorationsGUID[i]	= DecorationGUID[i];
			DecorationsNewX[i]	= DecorationEditedX[i];
			DecorationsNewY[i]	= DecorationEditedY[i];
		}

		// Query mode stops here: nothing is sent and traps are not looked at.
		if (query)
		{
			if ((tempEditedRoads.Count > 0) || (roadsBuildingsGUID.Length > 0) || (deco_count > 0))
				return true;
			else
				return false;
		}

		if ((tempEditedRoads.Count > 0) || (roadsBuildingsGUID.Length > 0) || (deco_count > 0))
		{
			// One request carries roads, non-decoration buildings and decorations together. It is
			// made only when at least one of them changed.
			JsonSlot_Farm.MultiEdit(
				roadsGUID, roadsTmpID,
				roadsNewX, roadsNewY,
				roadsBuildingsGUID,
				roadsBuildingsNewX,roadsBuildingsNewY, DecorationsGUID, DecorationsNewX, DecorationsNewY);
			
			// Converts each vacated road position to a tile index for the bunker handler.
			for (int i = 0; i < tempEditedX.Count; i++)
			{
				BunkerOnRoadDelete((int)TileIndex((uint)tempEditedX[i], (uint)tempEditedY[i]));
			}
			
			// 重新調整防守點
			for (int i = 0; i < bunkerCheckList.Count; i++)
			{
				// Despite its name, guid holds the tile index of the bunker's position from the
				// copy, that is, where it stood before the move.
				int guid = (int)TileIndex((uint)(m_BuildingDataCopy[bunkerCheckList[i]].x), (uint)(m_BuildingDataCopy[bunkerCheckList[i]].y));
				OnBunkerMove(bunkerCheckList[i], guid);
			}

			// 重新調整暫停防守點
			for (int i = 0; i < roadsBuildingStateList.Count; i++)
			{
				// A bunker has three defender slots. Only occupied slots (citizenGUID not -1) get
				// a new deploy point, which is written locally and also sent with SetBunkerDefPos.
				for (int j = 0; j < 3; j++)
				{
					if (m_BuildingData[roadsBuildingStateList[i]].bunker.citizenGUID[j] != -1)
					{
						int pos = FindEmptyDeployPoint(roadsBuildingStateList[i]);
						m_BuildingData[roadsBuildingStateList[i]].bunker.defPosIndex[j] = pos;
						JsonSlot_Farm.SetBunkerDefPos(roadsBuildingStateList[i], j, pos);
					}
				}
			}

			foreach (var road in m_RoadData)
			{
				Debug.Log("AfterRoadGUID: " + road.Value.guid +  " x: " + road.Value.x + " y: " + road.Value.y);
			}
		}
#endregion

		// Trap changes are compared and sent even when no road or building changed. Each live trap
		// needs an entry in m_TrapDataCopy.
		List<int> trapGUID		= new List<int>();
		List<int> trapRoadGUID	= new List<int>();

		foreach (var trap in m_TrapData)
		{
			if (trap.Value.roadGUID != m_TrapDataCopy[trap.Value.guid].roadGUID)
			{
				trapGUID.Add(trap.Value.guid);
				trapRoadGUID.Add(trap.Value.roadGUID);
			}
		}

		int[] trapSetGUID		= new int[trapGUID.Count];
		int[] trapSetRoadGUID	= new int[trapRoadGUID.Count];
		for (int i = 0; i < trapGUID.Count; i++)
		{
			trapSetGUID[i]		= trapGUID[i];
			trapSetRoadGUID[i]	= trapRoadGUID[i];
		}
		if (trapGUID.Count > 0)
		{
			JsonSlot_Farm.TrapSetup(trapSetGUID, trapSetRoadGUID);
		}


		
		// The selected unit is deselected before edit mode is left.
		Unit unit = GetOnSelectUnit();
		if (unit != null)
			unit.LocatedTile.DeSelect();

		ExitRoadEditMode();

		return false;
	}
	
	#region 道路相關算法
	/// <summary>
	/// Returns false at once unless the tile two rows below the teleport is a road. It then
	/// rebuilds the path map, frees the castle and teleport footprints, searches between them and
	/// blocks both footprints again. When x and y are both not -1 they replace the castle's stored
	/// position, which allows a proposed castle spot to be tested.
	/// </summary>
	public bool CheckCastleTeleportConnect(bool isRoadEdit, int x, int y)
	{
		// 判斷城堡是否碰到道路，沒有則直接返回 false
		if (GetTile(m_Teleport.LocatedTile.GetX(), m_Teleport.LocatedTile.GetY() - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Road)
		{
			return false;
		}
		
		if (isRoadEdit)
		{
			// 先把目前的道路清除掉
			m_pAStar.ResetPathMap();
			// In road edit mode the map is rebuilt from the pending roads, not the saved ones,
			// opening each road's 2x2 block with 0, the same value used below to free footprints.
			for (int i = 0; i < m_TempRoads.Count; i++)
			{
				m_pAStar.SetPathMap(m_TempRoads[i].x, m_TempRoads[i].y, 0);
				m_pAStar.SetPathMap(m_TempRoads[i].x - 1, m_TempRoads[i].y, 0);
				m_pAStar.SetPathMap(m_TempRoads[i].x, m_TempRoads[i].y - 1, 0);
				m_pAStar.SetPathMap(m_TempRoads[i].x - 1, m_TempRoads[i].y - 1, 0);
			}	
		}
		else
		{
			// 重新設定 AStar 路徑地圖
			UpdateAStarPathMap();
		}

		S_BuildingData castle = null;
		if(m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
		{
			castle = Project2App.instance.roleSystem.GetRoleData().GetBuildingData_Castle();
		}
		else
		{
			castle = Project2App.instance.m_VisitSystem.HostRoleData.GetBuildingData_Castle();
		}

		int targetX;
		int targetY;
		// Both coordinates must be set; if only one is -1 the castle's own position is used.
		if (x != -1 && y != -1)
		{
			targetX = x;
			targetY = y;
		}
		else
		{
			targetX = castle.x;
			targetY = castle.y;
		}
		// 清除城堡阻斷
		UpdateAStarMapData(castle.tmpID, targetX, targetY, 0);
		// 清除傳送門阻斷
		UpdateAStarMapData(m_Teleport.m_BuildingTemplete.GUID, (int)m_Teleport.LocatedTile.GetX(), (int)m_Teleport.LocatedTile.GetY(), 0);

		// 搜尋城堡走到傳送門路徑 OR 傳送門走到城堡路徑是否有路徑可到達
		// 因為城堡體積比較大，所以是 城堡走到傳送門
		bool searchResult = AStarFindPath((int)m_Teleport.LocatedTile.GetX(), (int)m_Teleport.LocatedTile.GetY(), targetX, targetY, false);
		
		// 恢復城堡阻斷
		UpdateAStarMapData(castle.tmpID, targetX, targetY, 1);
		// 恢復傳送門阻斷
		UpdateAStarMapData(m_Teleport.m_BuildingTemplete.GUID, (int)m_Teleport.LocatedTile.GetX(), (int)m_Teleport.LocatedTile.GetY(), 1);
		
		return searchResult;
	}
	#endregion

	/// <summary>
	/// Clear mode subtracts marked roads from the saved count, so 20 roads with 3 marked shows 17.
	/// Build mode shows m_TempRoads, which already includes the existing roads copied in by
	/// BeginBuildRoad. Outside edit mode it shows the saved count.
	/// </summary>
	public void UpdateRoadInfo()
	{
		int maxRoad = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Road);
		int nowRoad;
		if (m_IsRoadEditModeDetermine)
		{
			if (m_ClearRoadMode)
			{
				nowRoad = m_RoadData.Count - m_RoadLocatingMarkerIndices.Count;
			}
			else
			{
				nowRoad = m_TempRoads.Count;
			}
		}
		else
		{
			nowRoad = m_RoadData.Count;
		}

		GUIHUD.instance.m_RCRoadCountText.text = nowRoad.ToString() + " / " + maxRoad.ToString();
	}

	#region Render Road
	/// <summary>
	/// Does nothing if oldGuid is absent. Dictionary.Add throws if newGuid is already a key, which
	/// RoadEditConfirm avoids by passing only free guids. All four tiles of the road's 2x2 block
	/// are retagged so tile lookups find the new guid.
	/// </summary>
	public void SetRoadGUID(int oldGuid, int newGuid)
	{
		if (m_RoadData.ContainsKey(oldGuid))
		{
			S_RoadData newData = new S_RoadData();
			newData.guid = newGuid;
			newData.tmpID = m_RoadData[oldGuid].tmpID;
			newData.x = m_RoadData[oldGuid].x;
			newData.y = m_RoadData[oldGuid].y;

			m_RoadData.Remove(oldGuid);
			m_RoadData.Add(newGuid, newData);

			// 重新指定路徑的GUID
			GetTile((uint)newData.x, (uint)newData.y).SetUnitGUID(newGuid);
			GetTile((uint)(newData.x - 1), (uint)newData.y).SetUnitGUID(newGuid);
			GetTile((uint)newData.x, (uint)(newData.y - 1)).SetUnitGUID(newGuid);
			GetTile((uint)(newData.x - 1), (uint)(newData.y - 1)).SetUnitGUID(newGuid);
		}
	}

	/// <summary>
	/// m_TempRoads receives the same road objects stored in m_RoadData, and it is emptied again
	/// only by EndBuildRoad.
	/// </summary>
	public void	BeginBuildRoad()
	{
		m_BuildRoadMode = true;

		foreach (var road in m_RoadData)
		{
			m_TempRoads.Add(road.Value);
		}

		m_MapGrid.SetActive(true);
	}
	
	public void EndBuildRoad()
	{
		m_BuildRoadMode = false;
		m_IsRoadEditModeDetermine = false;
		
		m_TempRoads.Clear();
		m_NewRoads.Clear();

		m_MapGrid.SetActive(false);
	}
	
	/// <summary>
	/// Attaches the OK/Cancel panel to the tile, raised by the panel collider's height plus 20 and
	/// set slightly forward on z. The same steps appear in ConfirmClearRoad.
	/// </summary>
	public void ConfirmBuildRoad(uint index)
	{
		m_UnitEditorPanel.SetActive(true);
		m_UnitEditorPanel.transform.parent = GetTile(index).transform;
		m_UnitEditorPanel.transform.localPosition = new Vector3(0, m_UnitEditorPanel.GetComponent<BoxCollider>().size.y + 20.0f, -0.1f);

		m_btnUnitEditorCancel.enabled = true;
		m_btnUnitEditorOK.enabled = true;
		GUIHUD.instance.m_BuildButton.enabled = false;
	}
	
	public bool IsBuildRoadMode()
	{
		return m_BuildRoadMode;
	}
	
	public int GetTempRoadCount()
	{
		int tempRoadCount = m_TempRoads.Count;
		return tempRoadCount;
	}
	
	// 是否有正在編輯中的道路
	public bool IsTempRoadExist(uint x, uint y)
	{
		bool isExist = false;
		
		foreach(var tr in m_TempRoads)
		{			
			if (tr.x == (int)x && tr.y == (int)y)
			{
				isExist = true;
				break;
			}
		}
		
		return isExist;
	}
	
	/// <summary>
	/// The road is added to both lists before the tile supplies its tmpID. Because both lists hold
	/// the same object, the placeholder 2001010 is replaced everywhere at once. The method returns
	/// true when this placement reaches the road limit.
	/// </summary>
	public bool PlaceFakeRoad(uint x, uint y)
	{
		bool tempRoadMax = false;

		uint index = TileIndex(x, y);

		S_RoadData road = new S_RoadData();
		road.guid = GenerateRoadGUID();
		road.tmpID = 2001010;
		road.x = (int)x;
		road.y = (int)y;
		
		m_TempRoads.Add(road);
		m_NewRoads.Add(road);
		
		road.tmpID = m_Tiles[index].PlaceFakeRoad();

		// Reaching the limit (for example the 30th road with a maximum of 30) shows a message,
		// presses OK automatically and records the mouse position in MainState.
		if (GetTempRoadCount() >= GetMaxRoadCount())
		{
			GUIHUD.instance.m_RCMessage.text = GameDataDB.StrID(1038);

			UnitEditorOKButtonPressed(null);
			m_RoadEditingFlag = false;

			// 已經放置到上限了，記錄目前按到的座標
			MainState mainState = Project2App.instance.GetGameStateByName("MainState") as MainState;
			mainState.SetMouseDown((int)Input.mousePosition.x, (int)Input.mousePosition.y);

			// 傳回有放滿的flag
			tempRoadMax = true;
		}

		// Editing buttons are disabled once the first new road is placed.
		if (m_NewRoads.Count == 1)
		{
			DisableRoadEditButton();
		}

		UpdateRoadInfo();

		// While guide 3 has not been played, road tutorial tiles are counted, and the fourth one
		// ends the tutorial and resets the list.
		if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(3) && Tile.IsRoadTutorialTile(index))
		{
			GUIHUD.instance.m_TutorialRoads.Add(index);
			if (GUIHUD.instance.m_TutorialRoads.Count == 4)
			{
				GUIHUD.instance.EndRoadTutorial();
				GUIHUD.instance.m_TutorialRoads.Clear();
			}
		}

		return tempRoadMax;
	}

	/// <summary>
	/// Same confirmation path as the automatic one in PlaceFakeRoad.
	/// </summary>
	private void OnMessageBoxRoadReachMaxOKClick(tk2dUIItem uiItem)
	{
		UnitEditorOKButtonPressed(null);
		m_RoadEditingFlag = false;
	}
	
	/// <summary>
	/// A tile that is already marked is skipped, so each index is listed once. An invalid first
	/// marker disables the editing buttons.
	/// </summary>
	public void ShowRoadLocatingMarker(uint x, uint y, bool isValid)
	{
		for (int i = 0; i < m_RoadLocatingMarkerIndices.Count; i++)
		{
			if (m_RoadLocatingMarkerIndices[i] == TileIndex(x, y))
			{
				return;
			}
		}
		m_Tiles[TileIndex(x, y)].ShowRoadLocatingMarker(isValid);
		m_RoadLocatingMarkerIndices.Add(TileIndex(x, y));

		if (!isValid && m_RoadLocatingMarkerIndices.Count == 1)
		{
			DisableRoadEditButton();
		}
	}
	
	/// <summary>
	/// Removes markers from the tiles before emptying the index list, since the tiles are found
	/// through that list.
	/// </summary>
	public void ClearRoadLocatingMarker()
	{
		for (int i = 0; i < m_RoadLocatingMarkerIndices.Count; i++)
		{
			m_Tiles[m_RoadLocatingMarkerIndices[i]].ClearRoadLocatingMarker();
		}
		m_RoadLocatingMarkerIndices.Clear();
	}
	
	public bool IsRoadLocatingMarkerExist(uint x, uint y)
	{
		for (int i = 0; i < m_RoadLocatingMarkerIndices.Count; i++)
		{
			if (m_RoadLocatingMarkerIndices[i] == TileIndex(x, y))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the live dictionary itself, so callers that change it change the map's road state.
	/// </summary>
	public Dictionary<int, S_RoadData> GetRoadData()
	{
		return m_RoadData;
	}
	
	public int GetRoadCount()
	{
		return m_RoadData.Count;
	}
	
	public int GetMaxRoadCount()
	{
		int maxRoadCount = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Road);
		return maxRoadCount;
	}
	#endregion
	
	#region 拆毀道路相關函數
	public void BeginClearRoad()
	{
		m_ClearRoadMode = true;
	}
	
	public void EndClearRoad()
	{
		m_ClearRoadMode = false;
		m_IsRoadEditModeDetermine = false;
	}
	
	public bool IsClearRoadMode()
	{
		return m_ClearRoadMode;
	}
	
	/// <summary>
	/// Linear scan of the saved roads by coordinates, without checking pending roads.
	/// </summary>
	public bool IsRoadExist(uint x, uint y)
	{
		bool isExist = false;
		
		foreach(KeyValuePair<int, S_RoadData> rd in m_RoadData)
		{			
			if (rd.Value.x == (int)x && rd.Value.y == (int)y)
			{
				isExist = true;
				break;
			}
		}
		
		return isExist;
	}
	#endregion
	
	public void ConfirmClearRoad(uint index)
	{
		m_UnitEditorPanel.SetActive(true);
		m_UnitEditorPanel.transform.parent = GetTile(index).transform;
		m_UnitEditorPanel.transform.localPosition = new Vector3(0, m_UnitEditorPanel.GetComponent<BoxCollider>().size.y + 20.0f, -0.1f);

		m_btnUnitEditorCancel.enabled = true;
		m_btnUnitEditorOK.enabled = true;
		GUIHUD.instance.m_BuildButton.enabled = false;
	}
	
	
	/// <summary>
	/// Only roads whose spot is clear are placed, and only those have their 2x2 block opened in the
	/// path map.
	/// </summary>
	public void RenderRoad()
	{
		foreach(var rd in m_RoadData)
		{
			if (IsClear(rd.Value.tmpID, (uint)rd.Value.x, (uint)rd.Value.y))
			{
				PlaceUnit(rd.Value.guid, rd.Value.tmpID, (uint)rd.Value.x, (uint)rd.Value.y);

				m_pAStar.SetPathMap(rd.Value.x, rd.Value.y, 0);
				m_pAStar.SetPathMap(rd.Value.x - 1, rd.Value.y, 0);
				m_pAStar.SetPathMap(rd.Value.x, rd.Value.y - 1, 0);
				m_pAStar.SetPathMap(rd.Value.x - 1, rd.Value.y - 1, 0);
			}
		}
	}

	/// <summary>
	/// The cancel button is tinted grey to show it is disabled.
	/// </summary>
	public void DisableRoadEditButton()
	{
		GUIHUD.instance.SwitchRCConfirmButton(false);
		GUIHUD.instance.m_RCCancelButton.enabled = false;
		GUIHUD.instance.m_RCCancelButtonGraphics.color = new Color(0.25f, 0.25f, 0.25f, 1.0f);
	}

	/// <summary>
	/// Runs a separate A* search for every road and stores the result on the road object.
	/// </summary>
	public void CheckRoadTeleportConnect()
	{
		foreach (var road in m_RoadData)
		{
			road.Value.roadConnect = IsRoadConnectToTeleport(GetTile((uint)road.Value.x, (uint)road.Value.y));
		}
	}
	
	/// <summary>
	/// Returns false for a null tile or a non-road tile. Otherwise it searches from the road to the
	/// teleport belonging to the current game mode's role, freeing the teleport footprint during
	/// the search and blocking it again afterwards; FindPath returning 1 counts as connected.
	/// </summary>
	public bool IsRoadConnectToTeleport(Tile roadTile)
	{
		bool teleport_lock = false;
		if (roadTile != null)
		{
			if( roadTile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
			{
				this.SetAStarStart((int)roadTile.GetX(), (int)roadTile.GetY() );
				
				S_BuildingData teleportBuildingData = null;
				switch (Project2App.instance.mapManager.GameMode)
				{
					case ENUM_GameMode.ENUM_GameMode_Manage:
						teleportBuildingData = Project2App.instance.roleSystem.GetRoleData().GetBuildingData_Teleport();
						break;
					case ENUM_GameMode.ENUM_GameMode_Combat:
						teleportBuildingData = Project2App.instance.combatManager.DefenseSideRoleData.GetBuildingData_Teleport();
						break;
					case ENUM_GameMode.ENUM_GameMode_Visit:
						teleportBuildingData = Project2App.instance.m_VisitSystem.HostRoleData.GetBuildingData_Teleport();
						break;
				}
				this.UpdateAStarMapData(teleportBuildingData.tmpID, teleportBuildingData.x, teleportBuildingData.y, 0);
				this.SetAStarTarget(teleportBuildingData.x, teleportBuildingData.y);
				if (m_pAStar.FindPath() == 1)
				{
					teleport_lock = true;
				}
				this.UpdateAStarMapData(teleportBuildingData.tmpID, teleportBuildingData.x, teleportBuildingData.y, 1);
			}
		}
		return teleport_lock;
	}

	/// <summary>
	/// Every saved road is marked for removal and the edit is then confirmed through the OK path,
	/// so all roads are cleared in one step.
	/// </summary>
	public void ClearAllRoad()
	{
		foreach (var road in m_RoadData)
		{
			ShowRoadLocatingMarker((uint)road.Value.x, (uint)road.Value.y, false);
		}

		UnitEditorOKButtonPressed(null);
		m_RoadEditingFlag = false;

		// 把message box關掉
		GUIHUD.instance.m_RCMessage.transform.parent.gameObject.SetActive(false);

		// 更新道路資訊
		Project2App.instance.mapManager.UpdateRoadInfo();
	}

	/// <summary>
	/// The tile's guid must be in m_BuildingData. Decorations stay in the dictionary with position
	/// (-1,-1) while other types are removed, and PlaceSotrageUnitConfirm rebuilds those from
	/// m_BuildingDataCopy.
	/// </summary>
	public void StorageUnit(Tile tile)
	{
		int guid = tile.GetUnitGUID();

		Singleton<GUIBuildingStorage>.instance.AddBuildingData(m_BuildingData[guid]);
		Singleton<GUIBuildingStorage>.instance.RefreshSlotAll();
		
		tile.DeSelect();
		tile.Clear(true);
		
		S_Unit_Tmp bindingTmp = GameDataDB.UnitDB.GetData(m_BuildingData[guid].tmpID);
		if (bindingTmp.Type == ENUM_UnitType.ENUM_UnitType_Deco)
		{
			m_BuildingData[guid].x = -1;
			m_BuildingData[guid].y = -1;
		}
		else
		{
			m_BuildingData.Remove(guid);
		}
	}

	/// <summary>
	/// Skips unplaced units (x or y is -1), the castle, the teleport and guid 0. Removal happens in
	/// a second loop because removing keys while enumerating a Dictionary throws
	/// InvalidOperationException.
	/// </summary>
	public void StorageAllUnit()
	{
		List<int> storageList = new List<int>();
		foreach (var data in m_BuildingData)
		{
			if (data.Value.x != -1 && data.Value.y != -1)
			{
				S_Unit_Tmp bindingTmp = GameDataDB.UnitDB.GetData(data.Value.tmpID);
				
				if (bindingTmp.Type == ENUM_UnitType.ENUM_UnitType_Castle ||
				    bindingTmp.Type == ENUM_UnitType.ENUM_UnitType_Teleport)
				{
					continue;
				}
				
				if (data.Value.guid != 0)
				{
					Singleton<GUIBuildingStorage>.instance.AddBuildingData(data.Value);
					GetTile((uint)data.Value.x, (uint)data.Value.y).Clear(true);
					storageList.Add(data.Value.guid);
				}
			}
		}
		
		for (int i = 0; i < storageList.Count; i++)
		{
			S_Unit_Tmp bindingTmp = GameDataDB.UnitDB.GetData(m_BuildingData[storageList[i]].tmpID);
			if (bindingTmp.Type == ENUM_UnitType.ENUM_UnitType_Deco)
			{
				m_BuildingData[storageList[i]].x = -1;
				m_BuildingData[storageList[i]].y = -1;
			}
			else
			{
				m_BuildingData.Remove(storageList[i]);
			}
		}
		
		Singleton<GUIBuildingStorage>.instance.RefreshSlotAll();
	}

	/// <summary>
	/// Counts every non-decoration building and returns true only when the count equals
	/// m_NoneDecoCountBefore.
	/// </summary>
	public bool CheckRCBuildingCount()
	{
		int count = 0;
		foreach (var data in m_BuildingData)
		{
			S_Unit_Tmp bindingTmp = GameDataDB.UnitDB.GetData(data.Value.tmpID);

			if (bindingTmp.Type != ENUM_UnitType.ENUM_UnitType_Deco)
			{
				count++;
			}
		}
		if (m_NoneDecoCountBefore == count)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Ignored while another building is already being moved. A unit stored mid-upgrade is shown
	/// with template tmpID-1 until UnitInStorageMenuUpgradeComplete sets it back to Normal. It then
	/// starts a move at FindDefaultLocation, with the selector sized to the template's SpaceX.
	/// </summary>
	public void PlaceStorageUnit(int guid)
	{
		if (m_MovingBuilding != null)
		{
			return;
		}
		
		Unit unit = GetOnSelectUnit();
		if (unit != null)
			unit.LocatedTile.DeSelect();
		
		S_Unit_Tmp tmp = null;
		if (m_BuildingDataCopy[guid].state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
		{
			tmp = GameDataDB.UnitDB.GetData(m_BuildingDataCopy[guid].tmpID-1);
		}
		else
		{
			tmp = GameDataDB.UnitDB.GetData(m_BuildingDataCopy[guid].tmpID);
		}
		m_NewUnitGUID = guid;
		m_NewUnitTempleteID = tmp.GUID;

		m_MovingBuilding = Instantiate(m_BuildingTileResObj) as GameObject;
		m_MovingBuilding.AddComponent("Building");
		m_MovingBuilding.GetComponent<Building>().InitForNew(tmp.GUID);
		m_MovingBuilding.GetComponent<Building>().IsMoving = true;

		tk2dSpriteAnimator sprite = m_MovingBuilding.GetComponent<tk2dSpriteAnimator>();
		if (sprite != null && tmp.UnitResID != null)
		{
			if (tmp.Type == ENUM_UnitType.ENUM_UnitType_Deco)
			{
				SpriteHelper.SetDecorationSpriteAnimator(sprite, tmp.UnitResID);
			}
			else
			{
				SpriteHelper.SetBuildingSpriteAnimator(sprite, tmp.UnitResID);
			}
			sprite.Stop();
		}
		
		m_UnitEditorPanel.SetActive(true);
		m_UnitEditorPanel.transform.parent = m_MovingBuilding.transform;
		m_UnitEditorPanel.transform.localPosition = new Vector3(0, sprite.Sprite.GetUntrimmedBounds().size.y + 20.0f, -0.1f);
		
		m_btnUnitEditorCancel.enabled = true;
		m_btnUnitEditorOK.enabled = true;
		
		m_TileSelector.SetActive(true);
		m_TileSelector.GetComponent<TileSelector>().SetSelector(tmp.SpaceX);
		
		S_coor coor = FindDefaultLocation();
		BeginMoveBuilding(TileIndex((uint)coor.x, (uint)coor.y), guid, tmp.GUID, true);
		
		GUIHUD.instance.SwitchRCButton(false);
	}
	
	/// <summary>
	/// Relies on m_NewUnitGUID, m_NewUnitTempleteID and m_MovingBuilding set by PlaceStorageUnit,
	/// and on m_MovingTileIndex from the move. Non-decoration buildings were removed on storage, so
	/// they are rebuilt from m_BuildingDataCopy field by field, including the three-slot business
	/// and bunker arrays.
	/// </summary>
	public void PlaceSotrageUnitConfirm()
	{
		S_Unit_Tmp tmp = GameDataDB.UnitDB.GetData(m_NewUnitTempleteID);
		if (tmp.Type != ENUM_UnitType.ENUM_UnitType_Deco)
		{
			S_BuildingData buildingData = new S_BuildingData();
			buildingData.guid			= m_BuildingDataCopy[m_NewUnitGUID].guid;
			buildingData.tmpID			= m_BuildingDataCopy[m_NewUnitGUID].tmpID;
			buildingData.x				= m_BuildingDataCopy[m_NewUnitGUID].x;
			buildingData.y				= m_BuildingDataCopy[m_NewUnitGUID].y;
			buildingData.hp				= m_BuildingDataCopy[m_NewUnitGUID].hp;
			buildingData.createTime		= m_BuildingDataCopy[m_NewUnitGUID].createTime;
			buildingData.roadConnect	= m_BuildingDataCopy[m_NewUnitGUID].roadConnect;
			buildingData.state			= m_BuildingDataCopy[m_NewUnitGUID].state;
			buildingData.buffEndTime	= m_BuildingDataCopy[m_NewUnitGUID].buffEndTime;

			buildingData.castle.spaceExpand_Worker			= m_BuildingDataCopy[m_NewUnitGUID].castle.spaceExpand_Worker;
			buildingData.castle.spaceExpand_Citizen			= m_BuildingDataCopy[m_NewUnitGUID].castle.spaceExpand_Citizen;
			buildingData.castle.spaceExpand_Road			= m_BuildingDataCopy[m_NewUnitGUID].castle.spaceExpand_Road;
			buildingData.castle.spaceExpand_BarrackStarLv	= m_BuildingDataCopy[m_NewUnitGUID].castle.spaceExpand_BarrackStarLv;
			
			for (int i = 0; i < 3; i++)
			{
				buildingData.business.citizenGUID[i] = m_BuildingDataCopy[m_NewUnitGUID].business.citizenGUID[i];
			}
			buildingData.business.startTime = m_BuildingDataCopy[m_NewUnitGUID].business.startTime;
			for (int i = 0; i < 3; i++)
			{
				buildingData.bunker.citizenGUID[i] = m_BuildingDataCopy[m_NewUnitGUID].bunker.citizenGUID[i];
				buildingData.bunker.defPosIndex[i] = m_BuildingDataCopy[m_NewUnitGUID].bunker.defPosIndex[i];
			}
			
			m_BuildingData.Add(m_NewUnitGUID, buildingData);
		}
		
		Building building = m_MovingBuilding.GetComponent<Building>();
		building.Init(m_NewUnitGUID, GetTile(m_MovingTileIndex), false);
		building.IsMoving = false;
		
		// The panel is moved back under the app object before being hidden, so it stays
		// independent of the placed building.
		m_UnitEditorPanel.transform.parent = Project2App.instance.transform;
		PlaceUnit(m_NewUnitGUID, m_NewUnitTempleteID, TileX(m_MovingTileIndex), TileY(m_MovingTileIndex));
		
		m_UnitEditorPanel.SetActive(false);
		
		Singleton<GUIBuildingStorage>.instance.RemoveBuildingData(building.m_GUID);
		Singleton<GUIBuildingStorage>.instance.RefreshSlotAll();
		
		GUIHUD.instance.SwitchRCButton(true);
	}

	/// <summary>
	/// Updates only the copy, which PlaceStorageUnit reads when choosing the template to show.
	/// </summary>
	public void UnitInStorageMenuUpgradeComplete(int guid)
	{
		m_BuildingDataCopy[guid].state = ENUM_BuildingState.ENUM_BuildingState_Normal;
	}
}
