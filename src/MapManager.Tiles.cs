/*
 * Handles tile lookup, unit placement and the moving state, and the unit editor panel's OK and
 * cancel handling for buildings, traps and road editing; it also covers the expanded map region,
 * the arena map and its roads, debug markers and background textures. A unit's footprint runs
 * SpaceX by SpaceY tiles from its main tile toward smaller coordinates, and placement, fit checks
 * and the moving bounds all use that rule. A move or new build lives in m_MovingBuilding together
 * with the moving and new-unit GUIDs and template IDs. PlaceUnit drops that object on its tiles,
 * and EndMoving resets the state and relocks moving. In road edit mode, OK applies the pending
 * roads in m_NewRoads or removes the marked ones, and the A* path map is updated for the 2x2
 * square each road covers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// MapManager: 地塊存取、單位放置、搬移鎖、編輯面板 OK/取消、地圖擴建、競技場地圖、除錯標記、
/// 背景貼圖與深度常數。
/// </summary>
public partial class MapManager : MonoBehaviour
{
	#region 常數

	/// <summary>
	/// 一格地塊的高度 (像素)
	/// </summary>
	public const float ONE_TILE_HEIGHT = 48.0f;
	/// <summary>
	/// 同一地塊上各層 (地面、道路、建築) 之間的深度差
	/// </summary>
	public const float ONE_TILE_Z = 0.05f;
	/// <summary>
	/// 深度計算的 y 基準: 與地塊配置相同，z = (y + 半格 - 10000) * 0.00001
	/// </summary>
	public const float MAP_MIN_Y = 10000.0f;
	/// <summary>
	/// 每像素 y 的深度
	/// </summary>
	public const float BASE_Z_BASE = 0.00001f;

	/// <summary>
	/// 競技場地圖邊長 (地塊)
	/// </summary>
	private const int ARENA_SIZE = 16;
	/// <summary>
	/// 競技場地圖的位置 (與 PK 戰鬥地塊一致)
	/// </summary>
	private const int ARENA_ORIGIN_X = 8192;
	/// <summary>
	/// Template ID for every arena road. LayoutArenaRoad keeps its first three digits and appends a
	/// four-digit neighbour mask to choose the road variant.
	/// </summary>
	private const int ARENA_ROAD_TEMPLETE_ID = 2001010;

	#endregion

	#region 地塊

	/// <summary>
	/// 依索引取地塊 (超出範圍為 null)
	/// </summary>
	public Tile GetTile(uint index)
	{
		// Stays null until the tile array exists. The index is unsigned, so only the upper bound
		// needs checking.
		if (m_Tiles == null || index >= m_Tiles.Length)
			return null;
		return m_Tiles[index];
	}

	/// <summary>
	/// 依座標取地塊 (超出範圍為 null)
	/// </summary>
	public Tile GetTile(uint x, uint y)
	{
		// Callers such as PlaceUnit pass x - i as an unsigned value. Near the low edge of the map
		// that wraps to a huge number, which fails this check and gives null.
		if (x >= m_MapSizeX || y >= m_MapSizeY)
			return null;
		return GetTile(TileIndex(x, y));
	}

	public GameObject GetTileObject(uint x, uint y)
	{
		// Also gives null before the tile objects exist.
		if (m_TilesObject == null || x >= m_MapSizeX || y >= m_MapSizeY)
			return null;
		return m_TilesObject[TileIndex(x, y)];
	}

	public GameObject GetClearTilePrefab()
	{
		return m_ClearTilePrefab;
	}

	/// <summary>
	/// v 在 [min, max) 之間
	/// </summary>
	private bool IsInsideMM(uint v, uint min, uint max)
	{
		return v >= min && v < max;
	}

	#endregion

	#region 單位放置

	/// <summary>
	/// 把單位放到以 (x, y) 為主體的範圍 (往座標較小的方向延伸 SpaceX x SpaceY)，並記錄座標。
	/// 正在搬移或新建的單位時，沿用搬移中的物件並結束搬移狀態。
	/// </summary>
	public void PlaceUnit(int guid, int templeteID, uint x, uint y)
	{
		S_Unit_Tmp unitTemplete = GameDataDB.UnitDB.GetData(templeteID);
		if (unitTemplete == null)
		{
			Debug.LogError("PlaceUnit: 樣板不存在 " + templeteID);
			return;
		}

		Tile mainTile = GetTile(x, y);
		if (mainTile == null)
		{
			Debug.LogError("PlaceUnit: 座標超出地圖 (" + x + ", " + y + ")");
			return;
		}

		// The carried object goes onto the tile when the placed unit is the one being moved or a
		// new unit being confirmed; Tile.PlaceUnit reuses it while a move is in progress.
		bool isMovedUnit = m_MovingBuilding != null && !m_IsMovingTrap && unitTemplete.Type != ENUM_UnitType.ENUM_UnitType_Road &&
			(guid == m_MovingBuildingGUID || guid == m_NewUnitGUID);
		if (isMovedUnit)
		{
			// A new unit being confirmed is recorded as the moving unit as well, so from here on
			// both cases go the same way.
			m_MovingBuildingGUID = guid;
		}

		// Covered tiles first, the main tile last, so the unit sees its whole footprint set.
		for (uint i = 0; i < unitTemplete.SpaceX; i++)
		{
			// Example: SpaceX 3 and SpaceY 2 at (10, 7) cover x 8..10 and y 6..7, and every
			// covered tile gets the main tile's object as its owner.
			for (uint j = 0; j < unitTemplete.SpaceY; j++)
			{
				// (0, 0) is the main tile itself, which is written after the loop.
				if (i == 0 && j == 0)
					continue;
				// A footprint part that wraps past the map edge gives a null tile and is skipped,
				// not placed.
				Tile tile = GetTile(x - i, y - j);
				if (tile != null)
					tile.PlaceUnit(guid, templeteID, mainTile.gameObject, unitTemplete.Type);
			}
		}
		mainTile.PlaceUnit(guid, templeteID, mainTile.gameObject, unitTemplete.Type);

		// 記錄座標
		if (unitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Road)
		{
			// Only a GUID already in the dictionary has its coordinates updated, in place. A GUID
			// with no entry is put on the tiles but not recorded.
			if (m_RoadData != null && m_RoadData.ContainsKey(guid))
			{
				m_RoadData[guid].x = (int)x;
				m_RoadData[guid].y = (int)y;
			}
		}
		else if (m_BuildingData != null && m_BuildingData.ContainsKey(guid))
		{
			m_BuildingData[guid].x = (int)x;
			m_BuildingData[guid].y = (int)y;
		}

		if (isMovedUnit)
		{
			// Must come last. It clears m_MovingBuilding and the moving GUIDs that the isMovedUnit
			// test above relied on.
			EndMoving();
		}
	}

	/// <summary>
	/// 結束搬移: 清除搬移中的物件與標記，回到可操作狀態。
	/// </summary>
	private void EndMoving()
	{
		m_MovingBuilding = null;
		if (m_LocatingMark != null)
			m_LocatingMark.SetActive(false);
		if (m_TileSelector != null)
			m_TileSelector.SetActive(false);
		// The grid stays visible while road editing is on.
		if (m_MapGrid != null && !m_RoadEditMode)
			m_MapGrid.SetActive(false);
		if (m_Teleport != null)
			m_Teleport.HideLocationLV();

		// -1 means no new unit. UnitEditorOKButtonPressed, UnitEditorCancelButtonPressed and
		// WithinUnitBounds all test for it.
		m_NewUnitGUID = -1;
		m_NewUnitTempleteID = 0;
		m_MovingBuildingGUID = -1;
		m_MovingBuildingTempleteID = 0;
		m_IsMovingTrap = false;

		// Back to locked: a new move can begin.
		SetMoveLock(true);

		MainState mainState = Project2App.instance.GetGameStateByName("MainState") as MainState;
		if (mainState != null)
			mainState.SetIsCameraMovingFlag(false);
	}

	/// <summary>
	/// 以 (x, y) 為主體放置 templeteID 的單位是否可行 (範圍內都是空地且在已擴建的區域內)
	/// </summary>
	public bool CanPlacement(uint x, uint y, int templeteID)
	{
		S_Unit_Tmp unitTemplete = GameDataDB.UnitDB.GetData(templeteID);
		if (unitTemplete == null)
			return false;

		int minX = 0, minY = 0, maxX = 0, maxY = 0;
		GetMapExpandedRegion(ref minX, ref minY, ref maxX, ref maxY);
		// Both region ends are inclusive. The lowest covered column is x - SpaceX + 1, so with
		// minX 10 and SpaceX 3, x = 12 passes (covers 10..12) and x = 11 fails (8 < 9).
		if ((int)x - unitTemplete.SpaceX < minX - 1 || (int)x > maxX ||
			(int)y - unitTemplete.SpaceY < minY - 1 || (int)y > maxY)
		{
			return false;
		}

		for (uint i = 0; i < unitTemplete.SpaceX; i++)
		{
			for (uint j = 0; j < unitTemplete.SpaceY; j++)
			{
				Tile tile = GetTile(x - i, y - j);
				// Every footprint tile must be bare landform. A missing or wrapped tile also
				// rejects the placement.
				if (tile == null || tile.GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform)
					return false;
			}
		}
		return true;
	}

	#endregion

	#region 搬移

	public uint GetMovingTileIndex()
	{
		return m_MovingTileIndex;
	}

	public int GetNewUnitGUID()
	{
		return m_NewUnitGUID;
	}

	/// <summary>
	/// true: 可以開始搬移 (鎖定在原位)；false: 搬移中，跟著手指
	/// </summary>
	public void SetMoveLock(bool moveLock)
	{
		m_MoveLock = moveLock;
	}

	public bool GetMoveLock()
	{
		return m_MoveLock;
	}

	/// <summary>
	/// 地塊是否在搬移中單位 (新建或搬移) 目前所佔的範圍內
	/// </summary>
	public bool WithinUnitBounds(uint index)
	{
		// A moving trap always takes a 2x2 footprint, with no template lookup.
		int spaceX = 2;
		int spaceY = 2;
		if (!m_IsMovingTrap)
		{
			// Uses the new unit's template while a new unit exists, otherwise the moved building's
			// template.
			S_Unit_Tmp unitTemplete = GameDataDB.UnitDB.GetData(m_NewUnitGUID != -1 ? m_NewUnitTempleteID : m_MovingBuildingTempleteID);
			if (unitTemplete == null)
				return false;
			spaceX = unitTemplete.SpaceX;
			spaceY = unitTemplete.SpaceY;
		}

		int x = (int)TileX(index);
		int y = (int)TileY(index);
		int mainX = (int)TileX(m_MovingTileIndex);
		int mainY = (int)TileY(m_MovingTileIndex);
		// Signed values keep the subtraction from wrapping. With main tile (10, 7) and a 2x2
		// footprint, x 9..10 and y 6..7 are inside.
		return x <= mainX && x > mainX - spaceX && y <= mainY && y > mainY - spaceY;
	}

	/// <summary>
	/// 游標是否在介面上: 有鎖住輸入的選單開著，或按在單位編輯面板 (OK/取消) 上
	/// </summary>
	public bool IsCursorInsideHUD()
	{
		if (IsLockInputMenuOpen())
			return true;

		// Only checked while the panel is shown and a main camera exists.
		if (m_UnitEditorPanel != null && m_UnitEditorPanel.activeInHierarchy && Project2App.instance.mit2DSystem.GetMainCamera() != null)
		{
			Ray ray = Project2App.instance.mit2DSystem.GetMainCamera().camera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			// Only the OK and cancel colliders count. A press elsewhere on the panel still reaches
			// the map.
			tk2dUIItem[] buttons = new tk2dUIItem[] { m_btnUnitEditorOK, m_btnUnitEditorCancel };
			for (int i = 0; i < buttons.Length; i++)
			{
				if (buttons[i] == null)
					continue;
				BoxCollider col = buttons[i].GetComponent<BoxCollider>();
				// Each collider is ray-tested on its own, so other objects in front of it do not
				// block the hit.
				if (col != null && col.Raycast(ray, out hit, Mathf.Infinity))
					return true;
			}
		}
		return false;
	}

	#endregion

	#region 單位編輯面板

	/// <summary>
	/// 編輯面板 OK: 道路編輯時套用新建/拆除的道路；否則確認放置新建、倉庫中的建築或陷阱。
	/// </summary>
	public void UnitEditorOKButtonPressed(tk2dUIItem uiItem)
	{
		// Build mode is tested before clear mode, so build mode wins if both flags are set. Both
		// road paths apply only while no new unit is being placed.
		if (m_RoadEditMode && m_BuildRoadMode && m_NewUnitGUID == -1)
		{
			ApplyNewRoads();
			return;
		}

		if (m_RoadEditMode && m_ClearRoadMode && m_NewUnitGUID == -1)
		{
			ApplyClearRoads();
			return;
		}

		// The remaining paths need both a new unit GUID and a carried object. Otherwise the press
		// does nothing.
		if (m_NewUnitGUID == -1 || m_MovingBuilding == null)
			return;

		if (m_IsMovingTrap)
		{
			// If the trap does not fit at the moving tile, the press is ignored and the trap stays
			// carried.
			if (CanPlacementTrap(m_MovingTileIndex, false))
				PlaceSotrageTrapConfirm();
			return;
		}

		if (!CanPlacement(m_MovingTileIndex, false))
			return;

		// A unit returned from storage during road editing skips the worker check. Outside road
		// editing, the new building goes through it.
		if (m_RoadEditMode)
		{
			PlaceSotrageUnitConfirm();
			// 同放回陷阱: 城堡與傳送門相連 (且建築都放回) 才能確認
			GUIHUD.instance.SwitchRCConfirmButton(CheckCastleTeleportConnect(false, -1, -1));
		}
		else
			CheckLeftWorkerAndBulidNewBuildingConfirm();
	}

	/// <summary>
	/// 編輯面板取消: 放棄新建的道路或拆除標記，或取消搬移/新建中的單位。
	/// </summary>
	public void UnitEditorCancelButtonPressed(tk2dUIItem uiItem)
	{
		// Discards the pending roads or removal marks, but leaves road edit mode on.
		if (m_RoadEditMode && m_NewUnitGUID == -1 && (m_BuildRoadMode || m_ClearRoadMode))
		{
			if (m_BuildRoadMode)
			{
				// Each pending road loses its fake road and leaves m_TempRoads, so
				// GenerateRoadGUID stops counting it.
				for (int i = 0; i < m_NewRoads.Count; i++)
				{
					Tile tile = GetTile((uint)m_NewRoads[i].x, (uint)m_NewRoads[i].y);
					if (tile != null)
						tile.ClearFakeRoad();
					m_TempRoads.Remove(m_NewRoads[i]);
				}
				m_NewRoads.Clear();
			}
			// Removal marks are dropped in both modes.
			ClearRoadLocatingMarker();
			m_UnitEditorPanel.SetActive(false);
			UpdateRoadInfo();
			EnableRoadEditCancelButton();
			return;
		}

		// The panel rides on the carried object, which the cancel destroys.
		m_UnitEditorPanel.transform.parent = Project2App.instance.transform;
		m_UnitEditorPanel.SetActive(false);

		if (m_IsMovingTrap)
			CancelMovingTrap();
		else
			CancelMovingBuilding();

		// Turns the build button back on after a cancelled move or build.
		GUIHUD.instance.m_BuildButton.enabled = true;
	}

	/// <summary>
	/// 有空閒工人 (或是佈置物) 就確認新建；沒有則詢問是否以鑽石立即完成一個建造中的建築。
	/// </summary>
	public void CheckLeftWorkerAndBulidNewBuildingConfirm()
	{
		S_Unit_Tmp buildingTemplete = GameDataDB.UnitDB.GetData(m_NewUnitTempleteID);
		if (buildingTemplete == null || m_MovingBuilding == null)
			return;

		// Decorations never need a worker.
		if (buildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Deco ||
			Project2App.instance.roleSystem.GetRoleData().tempRoleData.leftWorkerCount > 0)
		{
			BulidNewBuildingConfirm();
			return;
		}

		// The construction or upgrade with the least time left is offered for instant completion
		// with premium currency, as GUIInfoAndUpgrade offers it for an upgrade.
		m_UpgradeingBuildingGUID = GUIBuildNew.GetUpgradeingLessTimeBuilding();
		S_BuildingData tempData = null;
		// If that GUID is not in the role's building data, no dialog opens and the new building
		// stays carried.
		Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(m_UpgradeingBuildingGUID, out tempData);
		if (tempData == null)
			return;

		S_Unit_Tmp buildingTmp = GameDataDB.UnitDB.GetData(tempData.tmpID);
		if (buildingTmp == null)
			return;

		TimeSpan leftTime = GUIBuildNew.GetBuildingUpgradeingLeftTimeByGUID(m_UpgradeingBuildingGUID);
		int needItemCount = 0;
		// The price is filled in through the ref argument, from the remaining time in whole
		// seconds.
		C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, (int)leftTime.TotalSeconds, ref needItemCount);
		Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(107));
		Singleton<GUIItemMallConfirmBox>.instance.SetMessage(String.Format(GameDataDB.StrID(1514), needItemCount, GameDataDB.StrID(903), buildingTmp.Name_CH));
		// The OK button goes to OnCompleteAndBulidNewConfirmConfirmBoxOK. Cancelling leaves the
		// carried building as it is.
		Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnCompleteAndBulidNewConfirmConfirmBoxOK);
		Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, needItemCount);
	}

	/// <summary>
	/// 新建的道路成為正式道路 (打開路徑地圖)
	/// </summary>
	private void ApplyNewRoads()
	{
		for (int i = 0; i < m_NewRoads.Count; i++)
		{
			S_RoadData road = m_NewRoads[i];
			// The fake road is removed whether or not the road is applied.
			Tile tile = GetTile((uint)road.x, (uint)road.y);
			if (tile != null)
				tile.ClearFakeRoad();

			// A pending road whose spot is no longer clear is dropped from both m_NewRoads and
			// m_TempRoads.
			if (!IsClear(road.tmpID, (uint)road.x, (uint)road.y))
			{
				m_TempRoads.Remove(road);
				continue;
			}

			// The entry is added before PlaceUnit is called. PlaceUnit records coordinates only
			// for GUIDs already in m_RoadData.
			m_RoadData[road.guid] = road;
			PlaceUnit(road.guid, road.tmpID, (uint)road.x, (uint)road.y);
			// A road with main tile (x, y) covers x-1..x and y-1..y. Its four path cells are set
			// to 0, and ApplyClearRoads sets them back to 1.
			m_pAStar.SetPathMap(road.x, road.y, 0);
			m_pAStar.SetPathMap(road.x - 1, road.y, 0);
			m_pAStar.SetPathMap(road.x, road.y - 1, 0);
			m_pAStar.SetPathMap(road.x - 1, road.y - 1, 0);
		}
		m_NewRoads.Clear();

		ClearRoadLocatingMarker();
		m_UnitEditorPanel.SetActive(false);
		UpdateRoadInfo();
		GUIHUD.instance.SwitchRCConfirmButton(CheckCastleTeleportConnect(false, -1, -1));
		EnableRoadEditCancelButton();
	}

	/// <summary>
	/// 放下第一條新道路或拆除標記時關掉的取消鈕 (DisableRoadEditButton)，道路放好、拆除或放棄後打開
	/// </summary>
	private void EnableRoadEditCancelButton()
	{
		GUIHUD.instance.m_RCCancelButton.enabled = true;
		GUIHUD.instance.m_RCCancelButtonGraphics.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	}

	/// <summary>
	/// 拆除有標記的道路: 上面的陷阱回倉庫，守衛離開，相鄰道路重新連接。
	/// </summary>
	private void ApplyClearRoads()
	{
		// The marked indices are copied so the loop does not depend on the marker list that
		// ClearRoadLocatingMarker works on.
		List<uint> indices = new List<uint>(m_RoadLocatingMarkerIndices);
		ClearRoadLocatingMarker();

		for (int i = 0; i < indices.Count; i++)
		{
			uint x = TileX(indices[i]);
			uint y = TileY(indices[i]);

			int roadGUID = -1;
			// Linear search for a road whose main tile sits on the mark. A mark on any other tile
			// finds none and is skipped.
			foreach (KeyValuePair<int, S_RoadData> pair in m_RoadData)
			{
				if (pair.Value.x == (int)x && pair.Value.y == (int)y)
				{
					roadGUID = pair.Key;
					break;
				}
			}
			if (roadGUID == -1)
				continue;

			Tile tile = GetTile(x, y);
			// A trap on the road goes back to storage before the tile is cleared.
			if (tile.GetTrapGUID() != -1)
				StorageTrap(tile);
			BunkerOnRoadDelete((int)indices[i]);

			tile.Clear(true);
			m_RoadData.Remove(roadGUID);

			m_pAStar.SetPathMap((int)x, (int)y, 1);
			m_pAStar.SetPathMap((int)x - 1, (int)y, 1);
			m_pAStar.SetPathMap((int)x, (int)y - 1, 1);
			m_pAStar.SetPathMap((int)x - 1, (int)y - 1, 1);

			// Road main tiles are two apart, so these are the left, up, right and down neighbours.
			// The same order is used for the mask in LayoutArenaRoad.
			Tile[] neighbours = new Tile[] { GetTile(x - 2, y), GetTile(x, y + 2), GetTile(x + 2, y), GetTile(x, y - 2) };
			for (int n = 0; n < neighbours.Length; n++)
			{
				// Only a neighbour's main tile redraws its connections, so each road updates once.
				if (neighbours[n] != null && neighbours[n].GetTileType() == ENUM_UnitType.ENUM_UnitType_Road && neighbours[n].IsMainPart())
					neighbours[n].UpdateRoadConnect();
			}
		}

		m_UnitEditorPanel.SetActive(false);
		UpdateRoadInfo();
		GUIHUD.instance.SwitchRCConfirmButton(CheckCastleTeleportConnect(false, -1, -1));
		EnableRoadEditCancelButton();
	}

	/// <summary>
	/// 新道路的 GUID: 現有與編輯中道路的最大值加一
	/// </summary>
	private int GenerateRoadGUID()
	{
		// Example: road keys {0, 3, 5} plus a temp road with GUID 6 give 7. With no roads the
		// result is 0. Gaps are never reused.
		int guid = 0;
		foreach (KeyValuePair<int, S_RoadData> pair in m_RoadData)
		{
			if (pair.Key >= guid)
				guid = pair.Key + 1;
		}
		for (int i = 0; i < m_TempRoads.Count; i++)
		{
			if (m_TempRoads[i].guid >= guid)
				guid = m_TempRoads[i].guid + 1;
		}
		return guid;
	}

	#endregion

	#region 地圖擴建

	/// <summary>
	/// 已擴建的區域 (地塊座標)
	/// </summary>
	public void GetMapExpandedRegion(ref int minX, ref int minY, ref int maxX, ref int maxY)
	{
		// A level of 0 or below is read as level 1.
		GetMapOpenAxis(m_MapExpandLv > 0 ? m_MapExpandLv : 1, ref minX, ref minY, ref maxX, ref maxY);
	}

	/// <summary>
	/// 依目前模式的角色資料更新擴建等級與擴建區域的圖。
	/// </summary>
	private void UpdateMapExpand()
	{
		C_RoleDataEx roleData = null;
		// Each mode has its own role data. In any other mode the level is left as it was.
		switch (m_GameMode)
		{
			case ENUM_GameMode.ENUM_GameMode_Manage:
				roleData = Project2App.instance.roleSystem.GetRoleData();
				break;
			case ENUM_GameMode.ENUM_GameMode_Visit:
				roleData = Project2App.instance.m_VisitSystem.HostRoleData;
				break;
			case ENUM_GameMode.ENUM_GameMode_Combat:
				roleData = Project2App.instance.combatManager.DefenseSideRoleData;
				break;
		}
		if (roleData != null)
		{
			MapExpandLv = roleData.baseRoleData.mapExpandLv;
		}
		if (m_MapExpandLv <= 0)
		{
			// Raised to at least 1, the same floor GetMapExpandedRegion uses.
			m_MapExpandLv = 1;
		}

		// Graphics index 0 is level 2; a level's land shows once the map reaches it.
		if (m_MapExpandGraphics != null)
		{
			for (int i = 0; i < m_MapExpandGraphics.Length; i++)
			{
				if (m_MapExpandGraphics[i] != null)
					m_MapExpandGraphics[i].SetActive(m_MapExpandLv >= i + 2);
			}
		}

		if (m_MapExpandDeco != null)
		{
			for (int i = 0; i < m_MapExpandDeco.Length; i++)
			{
				if (m_MapExpandDeco[i] == null || m_MapExpandDeco[i].element == null)
					continue;
				for (int j = 0; j < m_MapExpandDeco[i].element.Length; j++)
				{
					if (m_MapExpandDeco[i].element[j] != null)
						m_MapExpandDeco[i].element[j].SetActive(m_MapExpandLv >= i + 2);
				}
			}
		}
	}

	/// <summary>
	/// 擴建等級改變後更新地圖
	/// </summary>
	public void ShowMapExpand()
	{
		UpdateMapExpand();
	}

	#endregion

	#region 競技場地圖

	/// <summary>
	/// 建立競技場的地塊 (16x16，在 x=8192 附近，與 PK 戰鬥地塊對齊)
	/// </summary>
	public void CreateArenaMap()
	{
		// Built only once. Later calls keep the existing arena tiles.
		if (m_ArenaTileObjects != null)
			return;

		if (m_TilePrefab == null)
			m_TilePrefab = Resources.Load("Prefabs/Mit2D/Tile") as GameObject;

		// GetArenaTile accepts 0..16 on both axes with a stride of 16, so the arrays reach index
		// 16 + 16 * 16; only the 16x16 grid holds tiles.
		m_ArenaTileObjects = new GameObject[ARENA_SIZE * (ARENA_SIZE + 1) + 1];
		m_ArenaTiles = new Tile[ARENA_SIZE * (ARENA_SIZE + 1) + 1];

		for (int y = 0; y < ARENA_SIZE; y++)
		{
			for (int x = 0; x < ARENA_SIZE; x++)
			{
				int index = x + y * ARENA_SIZE;
				// Isometric layout: each step in x moves 35 px left and 24 px down. Tile (0, 0)
				// sits at (8192, 360), and tile (15, 15) has y = -360.
				int pixelX = ARENA_ORIGIN_X + (y * 35) - (x * 35);
				int pixelY = (ARENA_SIZE - 1 - (y + x)) * 24;
				// Uses the MAP_MIN_Y depth rule with half a tile of 24. Tile (0, 0) gets (384 -
				// 10000) * 0.00001 = -0.09616.
				float zValue = (pixelY + 24 - 10000) * 0.00001f;

				GameObject tileObject = GameObject.Instantiate(m_TilePrefab, new Vector3(pixelX, pixelY, zValue), Quaternion.identity) as GameObject;
				tileObject.transform.parent = m_tilesParent.transform;
				tileObject.name = "ArenaTile" + index.ToString();

				Tile tile = tileObject.GetComponent<Tile>();
				tile.Init((uint)index, (uint)x, (uint)y, this, m_TileSelector, m_LocatingMark);
				// The tile's on-top depth is 0.2 less than its own z.
				tile.SetOnTopZ(zValue - 0.2f);

				m_ArenaTileObjects[index] = tileObject;
				m_ArenaTiles[index] = tile;
			}
		}
	}

	/// <summary>
	/// 競技場的道路: 整片鋪滿 2x2 道路 (主體在偶數 x、奇數 y，與道路編輯的對齊相同)
	/// </summary>
	public void CreateArenaRoadData()
	{
		// Replaces any previous arena road data.
		m_ArenaRoadData = new Dictionary<int, S_RoadData>();
		int guid = 0;
		// Main tiles at odd y 1..15 and even x 2..14 give 8 x 7 = 56 roads with GUIDs 0..55. They
		// cover rows 0..15 and columns 1..14.
		for (int y = 1; y < ARENA_SIZE; y += 2)
		{
			for (int x = 2; x < ARENA_SIZE; x += 2)
			{
				S_RoadData road = new S_RoadData();
				road.guid = guid;
				road.tmpID = ARENA_ROAD_TEMPLETE_ID;
				road.x = x;
				road.y = y;
				m_ArenaRoadData.Add(guid, road);
				guid++;
			}
		}
	}

	/// <summary>
	/// 在競技場地塊上擺出道路圖 (連接方式依相鄰的競技場道路決定)
	/// </summary>
	public void LayoutArenaRoad()
	{
		if (m_ArenaTiles == null || m_ArenaRoadData == null)
			return;

		// Uses the loaded road tile resource if there is one, otherwise loads the prefab.
		GameObject roadPrefab = m_RoadTileResObj != null ? m_RoadTileResObj : Resources.Load("Prefabs/Tiles/RoadTile") as GameObject;

		foreach (KeyValuePair<int, S_RoadData> pair in m_ArenaRoadData)
		{
			S_RoadData road = pair.Value;
			Tile mainTile = GetArenaTile((uint)road.x, (uint)road.y);
			if (mainTile == null)
				continue;

			for (uint i = 0; i < 2; i++)
			{
				for (uint j = 0; j < 2; j++)
				{
					// Marks the road's whole 2x2 square as road. Arena road x is at least 2, so
					// the unsigned subtraction never wraps.
					Tile tile = GetArenaTile((uint)road.x - i, (uint)road.y - j);
					if (tile != null)
						tile.SetTileType(ENUM_UnitType.ENUM_UnitType_Road);
				}
			}

			// Same neighbour mask as Tile.PlaceUnit: left, up, right, down.
			string mask = (IsArenaRoad(road.x - 2, road.y) ? "1" : "0")
				+ (IsArenaRoad(road.x, road.y + 2) ? "1" : "0")
				+ (IsArenaRoad(road.x + 2, road.y) ? "1" : "0")
				+ (IsArenaRoad(road.x, road.y - 2) ? "1" : "0");
			// Example: road (2, 1) has neighbours up (2, 3) and right (4, 1), giving mask 0110 and
			// an ID made of tmpID's first three digits followed by 0110. An isolated road keeps
			// tmpID.
			int templeteID = mask != "0000" ? Convert.ToInt32(road.tmpID.ToString().Substring(0, 3) + mask) : road.tmpID;

			GameObject roadObject = Instantiate(roadPrefab) as GameObject;
			roadObject.name = "ArenaRoad" + road.guid.ToString();
			// The road object sits at the main tile's position, as its child.
			roadObject.transform.parent = mainTile.transform;
			roadObject.transform.localPosition = Vector3.zero;

			S_Unit_Tmp unitTemplete = GameDataDB.UnitDB.GetData(templeteID);
			tk2dSprite sprite = roadObject.GetComponent<tk2dSprite>();
			if (sprite != null && unitTemplete != null)
				sprite.SetSprite(unitTemplete.UnitResID);
		}
	}

	private bool IsArenaRoad(int x, int y)
	{
		// Linear scan. Coordinates outside the grid just give false.
		foreach (KeyValuePair<int, S_RoadData> pair in m_ArenaRoadData)
		{
			if (pair.Value.x == x && pair.Value.y == y)
				return true;
		}
		return false;
	}

	#endregion

	#region 除錯標記

	public void ShowDebugMarker(uint x, uint y, string spriteName)
	{
		// Coordinates off the map are ignored.
		Tile tile = GetTile(x, y);
		if (tile != null)
			tile.ShowDebugMarker(spriteName);
	}

	public void ClearDebugMarker(uint x, uint y)
	{
		Tile tile = GetTile(x, y);
		if (tile != null)
			tile.ClearDebugMarker();
	}

	#endregion

	#region 背景

	private void SetBackBackgroundTexture(Texture texture)
	{
		SetBackgroundTexture("Back", texture);
	}

	private void SetFrontBackgroundTexture(Texture texture)
	{
		SetBackgroundTexture("Front", texture);
	}

	private void SetSpaceBackgroundTexture(Texture texture)
	{
		SetBackgroundTexture("Space", texture);
	}

	/// <summary>
	/// 把貼圖放到背景物件的子物件 (Back / Front / Space) 上
	/// </summary>
	private void SetBackgroundTexture(string partName, Texture texture)
	{
		// Does nothing without a background object or texture, or (below) without the named child
		// and its sprite component.
		if (m_Background == null || texture == null)
			return;

		Transform part = m_Background.transform.Find(partName);
		if (part == null)
			return;

		tk2dSpriteFromTexture sprite = part.GetComponent<tk2dSpriteFromTexture>();
		if (sprite != null)
			sprite.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1), texture, tk2dBaseSprite.Anchor.MiddleCenter);
	}

	#endregion
}
