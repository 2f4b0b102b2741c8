/*
 * Manages trap placement on road tiles and the A* grid used for pathing, plus depth, scene-fade,
 * preload, tutorial and map-index helpers that share MapManager state. A trap placement starts in
 * PlaceStorageTrap (new trap from storage) or BeginMoveTrap (existing trap), which fill the moving
 * fields m_MovingBuilding, m_NewUnitGUID, m_MovingBuildingGUID and m_IsMovingTrap and show the
 * locating mark. CanPlacementTrap checks each candidate tile and enables or disables the OK
 * button, and PlaceSotrageTrapConfirm or CancelMovingTrap end the session; both go through
 * PlaceTrap, which resets every moving field. Pathing methods share m_pAStar and m_AStarPath: each
 * successful search overwrites m_AStarPath, and CalcuDirection turns it into m_PathNodes with a
 * facing for each step.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using DG.Tweening;

public partial class MapManager :  MonoBehaviour
{
    #region Map 
    /// <summary>
    /// Starts placing a stored trap: it spawns a floating trap object on the road nearest the
    /// camera centre, attaches the edit panel to it, and hands off to BeginMoveTrap with isNew set.
    /// It does nothing while another object is still being moved or when no road exists.
    /// </summary>
    public void PlaceStorageTrap(int guid)
    {
        // 還在移動建築物體中，結束前不可擺放新陷阱
        if (m_MovingBuilding != null)
            return;

        // FindDefaultRoad returns (-1,-1) only when m_RoadData is empty, so the check below means
        // there is no road to place on.
        S_coor pt = FindDefaultRoad();
        if (pt.x == -1 && pt.y == -1)
            return;

        //把被設為 OnSelectUnit 的 building 降回原來狀態.
        Unit Unit = GetOnSelectUnit();
        // Deselecting first means the selected unit's state is not left active while the new trap
        // is being placed.
        if (Unit != null)
            Unit.LocatedTile.DeSelect();


        S_Trap_Tmp TileTemplete = null;
        // The template comes from m_TrapDataCopy, not m_TrapData, so the guid must be a key there
        // or the indexer throws.
        TileTemplete = GameDataDB.TrapDB.GetData(m_TrapDataCopy[guid].tmpID);

        // m_NewUnitGUID other than -1 marks this session as a new placement; PlaceTrap and
        // CancelMovingTrap use it to decide whether to destroy the floating object.
        m_NewUnitGUID = guid;
        m_NewUnitTempleteID = TileTemplete.GUID;

        m_MovingBuilding = (GameObject)GameObject.Instantiate(m_TrapTileResObj) as GameObject;
        m_MovingBuilding.AddComponent("Trap");
        // Init gets a null tile because the trap is not on the map yet; PlaceSotrageTrapConfirm
        // calls Init again with the chosen tile.
        m_MovingBuilding.GetComponent<Trap>().Init(guid, null);
        tk2dSpriteAnimator animator = m_MovingBuilding.GetComponent<tk2dSpriteAnimator>();
        if (animator != null && TileTemplete.UnitResID != null)
        {
            // The idle animation is set so the sprite shows the trap's look, then stopped so it
            // stays on a still frame while dragged.
            SpriteHelper.SetTrapSpriteAnimator(animator, TileTemplete.UnitResID, "Idle");
            animator.Stop();
        }


        //---------------------------------------------------------
        // 打開建築物編輯面板
        //---------------------------------------------------------
        m_UnitEditorPanel.SetActive(true);
        // Parenting the panel to the floating object makes it follow the trap as it moves. The
        // panel must be reparented back before that object is destroyed, as
        // PlaceSotrageTrapConfirm and CancelMovingTrap do.
        m_UnitEditorPanel.transform.parent = m_MovingBuilding.transform;
        // The panel sits 66 units above the top of the untrimmed sprite, and slightly in front of
        // it on z (-0.1) so it draws over the trap.
        m_UnitEditorPanel.transform.localPosition = new Vector3(0, animator.Sprite.GetUntrimmedBounds().size.y + 66, -0.1f);

        m_btnUnitEditorCancel.enabled = true;
        m_btnUnitEditorOK.enabled = true;
        //---------------------------------------------------------

        //---------------------------------------------------------
        // 地塊選擇器
        //---------------------------------------------------------
        m_TileSelector.SetActive(true);
        // Selector mode 2 is passed as a raw value; its meaning is defined in TileSelector.
        m_TileSelector.GetComponent<TileSelector>().SetSelector(2);
        // The start tile index is built from the road coordinates, and the template GUID is passed
        // so later checks know what is being moved.
        BeginMoveTrap(TileIndex((uint)pt.x, (uint)pt.y), guid, TileTemplete.GUID, true);
        //---------------------------------------------------------

        GUIHUD.instance.SwitchRCButton(false);
    }
    /// <summary>
    /// 找出離在場景中間最近的公路
    /// </summary>
    /// <returns></returns>
    private S_coor FindDefaultRoad()
    {
        //------------------------------------------------------------
        //Camera 看的中心點
        //------------------------------------------------------------
        S_coor centerPt = new S_coor();
        centerPt = FindCameraCenterTile();
        //------------------------------------------------------------

        Vector2 ShortPt = new Vector2(-1, -1);
        Vector2 CenterPt = new Vector2(centerPt.x, centerPt.y);
        int Shortdist = 999999;
        foreach (KeyValuePair<int, S_RoadData> pair in m_RoadData)
        {
            Vector2 Pt = new Vector2(pair.Value.x, pair.Value.y);
            float newDist = Vector2.Distance(CenterPt, Pt);
            if (newDist < Shortdist)
            {
                ShortPt = Pt;
                Shortdist = (int)newDist;
            }
        }
        S_coor pt = new S_coor()
        {
            x = (int)ShortPt.x,
            y = (int)ShortPt.y
        };

        return pt;
    }

    /// <summary>
    /// 開始移動建築物
    /// </summary>
    /// <param name="mainPartTile"></param>
    /// <param name="trapGUID"></param>
    /// <param name="templeteID"></param>
    /// <param name="isNew"></param>
    public void BeginMoveTrap(uint mainPartTile, int trapGUID, int templeteID, bool isNew)
    {
        if (!isNew)
        {
            // m_MovingBuildingGUID stays -1 for new traps; CancelMovingTrap relies on that to tell
            // the two cases apart.
            m_MovingBuildingGUID = trapGUID;
        }

        m_MovingBuildingTempleteID = templeteID;

        // The start tile is kept so CancelMovingTrap can put an existing trap back where it came
        // from.
        m_BeginMoveTileIndex = mainPartTile;
        m_IsMovingTrap = true;

        if (!isNew)
        {
            // 不是創建新building即是移動building
            m_MovingBuilding = GetTile(mainPartTile).GetLayer2();
            // Reparenting to the app root detaches the object from the tile's hierarchy so it can
            // be moved freely over the map.
            m_MovingBuilding.transform.parent = Project2App.instance.transform;
        }


        m_LocatingMark.SetActive(true);
        //建築物體放置膛一聦	
        m_MapGrid.SetActive(true);
        // Traps use the 2x2 locating mark sprite; CanPlacementTrap applies this name to the mark
        // each time it shows it.
        m_MarkSpriteName = "LocatingMark2x2";
        UpdateMovingBuilding(mainPartTile);
        // The first check runs at once so the mark colour and OK button match the start tile
        // before the player moves anything.
        bool bRet = CanPlacementTrap(mainPartTile, true);
    }

    /// <summary>
    /// 判斷是否可把陷阱放到此地塊上<para></para>
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public bool CanPlacementTrap(uint index, bool showMarker)
    {
        bool Ret = false;

        // 沒超過 Map 範圍
        if (index >= m_Tiles.Length)
            return false;

        Tile tile = m_Tiles[index];
        if (tile != null)
        {
            //---------------------------------------------------------
            // 是路面主體部份,且沒有放置其他陷阱
            //---------------------------------------------------------
            if (tile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road 
                && tile.GetMainPartTile().GetIndex() == index
                && tile.GetTrapGUID() == -1)
            {
                Ret = true;
            }
            //---------------------------------------------------------
        }

        #region 顯示標記

        if (showMarker)
        {
            m_LocatingMark.GetComponent<tk2dSprite>().SetSprite(m_MarkSpriteName);
            if (Ret)
                m_LocatingMark.GetComponent<tk2dSprite>().color = new Color32(145, 255, 0, 255);
            else
                m_LocatingMark.GetComponent<tk2dSprite>().color = new Color32(255, 0, 0, 255);
        }

        #endregion

        if (Ret)
        {
            m_btnUnitEditorOK.enabled = true;
            // DisableGraphic is the greyed overlay on the OK button; it is shown exactly when the
            // button is disabled.
            m_btnUnitEditorOK.transform.Find("DisableGraphic").gameObject.SetActive(false);
        }
        else
        {
            m_btnUnitEditorOK.enabled = false;
            m_btnUnitEditorOK.transform.Find("DisableGraphic").gameObject.SetActive(true);
        }
        return Ret;
    }

    /// <summary>
    /// 放置陷阱確定
    /// </summary>
    public void PlaceSotrageTrapConfirm()
    {
        // Finishes a new-trap placement at m_MovingTileIndex: it commits it through PlaceTrap,
        // updates the castle-connection confirm button, and removes the trap from storage.
        Trap trap = m_MovingBuilding.GetComponent<Trap>();
        trap.Init(m_NewUnitGUID, GetTile(m_MovingTileIndex));
        // The panel is moved back to the app root before PlaceTrap destroys m_MovingBuilding;
        // otherwise the panel would be destroyed as its child.
        m_UnitEditorPanel.transform.parent = Project2App.instance.transform;

        // The GUID is copied now because PlaceTrap resets m_NewUnitGUID to -1, and the storage
        // removal below still needs it.
        int trapGUID = m_NewUnitGUID;
        PlaceTrap(m_NewUnitGUID, m_MovingTileIndex);
        // The confirm button is enabled only if the castle is still connected after this trap is
        // placed.
        if (CheckCastleTeleportConnect(false, -1, -1))
        {
            GUIHUD.instance.SwitchRCConfirmButton(true);
        }
        else
        {
            GUIHUD.instance.SwitchRCConfirmButton(false);
        }

        m_UnitEditorPanel.SetActive(false);

        Singleton<GUIBuildingStorage>.instance.RemoveTrapData(trapGUID);        
        Singleton<GUIBuildingStorage>.instance.RefreshSlotAll();


        GUIHUD.instance.SwitchRCButton(true);


        //---------------------------
        //依結果更新
        //---------------------------        
        m_IsMovingTrap = false;
    }

    /// <summary>
    /// 放置陷阱
    /// </summary>
    /// <param name="trapGUID"></param>
    /// <param name="tileIndex"></param>
    public void PlaceTrap(int trapGUID, uint tileIndex)
    {
        //不可放置的地塊
        Tile roadTile = GetTile(tileIndex);
        if (roadTile == null)
        {
            Debug.LogError("roadTile is null!!");
            return;
        }
        if (roadTile.GetTileType() != ENUM_UnitType.ENUM_UnitType_Road && !roadTile.IsMainPart())
        {
            Debug.LogError("不可將陷阱放置此地塊!!");
            return;
        }

        S_TrapData trapData = m_TrapData[trapGUID];
        // S_TrapData is a reference type (StorageTrap assigns a field through the dictionary
        // indexer, which the language allows only for classes), so this write updates the entry in
        // m_TrapData.
        trapData.roadGUID = roadTile.GetUnitGUID();

        GetTile(tileIndex).PlaceTrap(trapGUID);

        // 是否放置新的building
        if (m_NewUnitGUID != -1)
            Destroy(m_MovingBuilding);

        m_MovingBuilding = null;
        if (m_LocatingMark)
        {
            m_LocatingMark.SetActive(false);
        }
        if (m_MapGrid != null)
            m_MapGrid.SetActive(false);

        m_NewUnitGUID = -1;

        m_NewUnitTempleteID = 0;
        m_MovingBuildingGUID = -1;
        m_MovingBuildingTempleteID = 0;
        m_IsMovingTrap = false;

        //是否可移動
        SetMoveLock(true);

        MainState state = Project2App.instance.GetGameStateByName("MainState") as MainState;
        state.SetIsCameraMovingFlag(false);
        // The camera-moving flag and road-edit flag are cleared so normal camera and edit input
        // work again after placement.
        m_IsRoadEditModeDetermine = false;

        roadTile.DeSelect();
    }

    /// <summary>
    /// 取消移動建築物
    /// </summary>
    public void CancelMovingTrap()
    {
        if (m_MovingBuildingGUID != -1 || m_NewUnitGUID != -1)
        {
            // 放回原來位置
            if (m_NewUnitGUID == -1)
            {
                // PlaceTrap already nulls m_MovingBuilding and resets the GUIDs, so the Destroy
                // below gets null in this case and the reset lines after it repeat values
                // PlaceTrap already set.
                PlaceTrap(m_MovingBuildingGUID, m_BeginMoveTileIndex);
            }
            else
            {
                m_UnitEditorPanel.transform.parent = Project2App.instance.transform;
            }

            Destroy(m_MovingBuilding);
            m_MovingBuilding = null;
            m_LocatingMark.SetActive(false);
            m_TileSelector.SetActive(false);

            // 非新建築物，回復可被選擇狀態
            if (m_NewUnitGUID == -1)
            {
                // 清除父節點引用
                m_OnSelectUnit = null;
                // Selecting the start tile again returns the player to the selection they had
                // before the move began.
                GetTile(m_BeginMoveTileIndex).OnSelect();
            }
            // 隱藏建築物體放置格子背景
            m_MapGrid.SetActive(false);
            m_NewUnitGUID = -1;
            m_NewUnitTempleteID = 0;
            m_MovingBuildingGUID = -1;
            m_MovingBuildingTempleteID = 0;
            m_IsMovingTrap = false;

            MainState state = Project2App.instance.GetGameStateByName("MainState") as MainState;
            state.SetIsCameraMovingFlag(false);
            GUIHUD.instance.SwitchRCButton(true);
        }
    }

    /// <summary>
    /// 儲存陷阱
    /// </summary>
    public void StorageTrap(Tile tile) // 把建築物存到建築物儲存處用的
    {
        int trapGUID = tile.GetTrapGUID();

        Singleton<GUIBuildingStorage>.instance.AddTrapData(m_TrapData[trapGUID]);
        
        Singleton<GUIBuildingStorage>.instance.RefreshSlotAll();

        tile.DeSelect();
        // The trap is recorded in storage before the tile is cleared, so its data is captured
        // while it is still placed.
        tile.ClearTrap(true);

        m_TrapData[trapGUID].roadGUID = -1;
    }



    //---------------------------------------------------------------------
    // Trap
    //---------------------------------------------------------------------
    private void PlaceAllTrap()
    {
        foreach (KeyValuePair<int, S_TrapData> pair in m_TrapData)
        {
            if (pair.Value.roadGUID != -1)
            {
                uint tileIndex = TileIndex((uint)m_RoadData[pair.Value.roadGUID].x, (uint)m_RoadData[pair.Value.roadGUID].y);
                PlaceTrap(pair.Value.guid, tileIndex);
            }
        }
    }
    /// <summary>
    /// Reverse of PlaceAllTrap: clears the trap from each road tile that holds one but leaves
    /// m_TrapData untouched, so a later PlaceAllTrap can put them back.
    /// </summary>
    private void ClearAllTrap()
    {
        foreach (KeyValuePair<int, S_TrapData> pair in m_TrapData)
        {
            if (pair.Value.roadGUID != -1)
            {
                uint tileIndex = TileIndex((uint)m_RoadData[pair.Value.roadGUID].x, (uint)m_RoadData[pair.Value.roadGUID].y);
                GetTile(tileIndex).ClearTrap(true);
            }
        }
    }

    //---------------------------------------------------------------------
    // Trap
    //---------------------------------------------------------------------
    public Dictionary<int, S_TrapData> GetTrapData()
    {
        return m_TrapData;
    }
    /// <summary>
    /// Finds the live Trap component for a GUID by going from the trap's road to that road's tile
    /// and reading the tile's layer-2 object. Returns null for an unknown GUID or when the tile has
    /// no layer-2 object. The trap must be on a road, since its roadGUID is used as a key into
    /// m_RoadData.
    /// </summary>
    public Trap FindTrap(int GUID)
    {
        if (m_TrapData.ContainsKey(GUID))
        {
            uint tileIndex = TileIndex((uint)m_RoadData[m_TrapData[GUID].roadGUID].x, (uint)m_RoadData[m_TrapData[GUID].roadGUID].y);
            GameObject trap = GetTile(tileIndex).GetLayer2();
            if (trap != null)
                return trap.GetComponent<Trap>();
            else
                return null;
        }
        return null;
    }
    #endregion

    #region Building

    /// <summary>
    /// 
    /// debug用
    /// 
    /// </summary>
    public void SetupAllBizLocationLv()
    {
        foreach (KeyValuePair<int, S_BuildingData> pair in m_BuildingData)
        {
            S_Unit_Tmp data = GameDataDB.UnitDB.GetData(pair.Value.tmpID);

            if (!C_RoleDataEx.IsBizBuildingUnit(data.Type))
                continue;

            if (m_GameMode == ENUM_GameMode.GameMode_Combat)
            {
                Project2App.instance.roleSystem.GetRoleData().SetupBizLocationLv(pair.Value);                
            }
            else
            {
                Project2App.instance.m_VisitSystem.HostRoleData.SetupBizLocationLv(pair.Value);
            }
        }
    }

    /// <summary>
    /// debug用   消...可以了
    /// </summary>
    public void UpdateBizBuildingStateInfoPanel()
    {
        foreach (KeyValuePair<int, S_BuildingData> pair in m_BuildingData)
        {
            S_Unit_Tmp data = GameDataDB.UnitDB.GetData(pair.Value.tmpID);

            if (!C_RoleDataEx.IsBizBuildingUnit(data.Type))
                continue;

            Building building = FindBuilding(pair.Value.guid);
            building.UpdateStateInfoPanel();
        }
    }
    #endregion
    #region CameraZ Functions

    /// <summary>
    /// Depth for a tile base: it grows linearly with y measured from MAP_MIN_Y, and uses the tile's
    /// vertical centre (y + half a tile).
    /// </summary>
    public static float GetBaseZ(float y)
    {
        return ((y + ONE_TILE_HEIGHT / 2) - MAP_MIN_Y) * BASE_Z_BASE;
    }
    /// <summary>
    /// Road depth uses the tile's top edge (y + one tile) and then subtracts one tile step of z,
    /// which sets it apart from GetBaseZ at the same y.
    /// </summary>
    public static float GetRoadZ(float y)
    {
        return ((y + ONE_TILE_HEIGHT) - MAP_MIN_Y) * BASE_Z_BASE - ONE_TILE_Z;
    }
    /// <summary>
    /// Building depth uses the centre of a footprint 'space' tiles tall and subtracts two tile
    /// steps of z. Note that ONE_TILE_HEIGHT * space / 2 is evaluated left to right in float, so
    /// space 3 gives 1.5 tiles.
    /// </summary>
    public static float GetBuildingZ(float y, int space)
    {
        return ((y + ONE_TILE_HEIGHT * space / 2) - MAP_MIN_Y) * BASE_Z_BASE - ONE_TILE_Z * 2;
    }

    #endregion


    #region AStar Functions

    /// <summary>
    /// 設定 AStar 起始點
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    public void SetAStarStart(int x, int y)
    {
        m_pAStar.SetStart(x, y);
    }
    /// <summary>
    /// 設定 AStar 目標點
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    public void SetAStarTarget(int x, int y)
    {
        m_pAStar.SetTarget(x, y);
    }
    /// <summary>
    /// AStar 路徑搜尋
    /// </summary>
    /// <returns></returns>
    public void AStarFindPath()
    {
        int Ret = m_pAStar.FindPath();
        if (Ret == 1)
        {
            Debug.Log("AStar路徑搜尋成功,路徑數=" + m_AStarPath.Count);
        }
        else
        {
            Debug.Log("AStar路徑搜尋失敗");
        }
    }
    /// <summary>
    /// AStar 路徑搜尋
    /// 參數1:起始點 x,z
    /// 參數2:目標點 x,z
    /// 傳回值:搜尋失敗時=false 表示沒有路徑
    /// 参数3:若搜寻失败是否秀出警告讯息(以免滿頻繁失败时，影响debug)
    /// </summary>
    /// <returns></returns>
    public bool AStarFindPath(int StartX, int StartY, int TargetX, int TargetY, bool showWarning)
    {
        int Ret;
        m_pAStar.SetStart(StartX, StartY);
        m_pAStar.SetTarget(TargetX, TargetY);

        Ret = m_pAStar.FindPath();
        if (Ret == 1)
        {
            m_AStarPath = m_pAStar.GetPath();
            return true;
        }

        if (showWarning)
            Debug.LogWarning("沒有找到路徑!!! StartX:" + StartX + " StartY:" + StartY + " TargetX:" + TargetX + " TargetY:" + TargetY);
        
        return false;
    }
    /// <summary>
    /// AStar 路徑秀綠色地塊
    /// </summary>
    public void ShowAStarPath()
    {
        // The path's z component holds the map y coordinate, which is why the markers use .z for
        // the y argument.
        m_AStarPath = m_pAStar.GetPath();
        for (int i = 0; i < m_AStarPath.Count; i++)
            ShowDebugMarker((uint)m_AStarPath[i].x, (uint)m_AStarPath[i].z, "DebugMarkGreen");
    }
    /// <summary>
    /// 清除 AStar 路徑
    /// </summary>
    public void ClearAStarPath()
    {
        // Besides removing the markers, this resets the input state and both ready flags,
        // returning the start/target picking to its first step.
        for (int i = 0; i < m_AStarPath.Count; i++)
            ClearDebugMarker((uint)m_AStarPath[i].x, (uint)m_AStarPath[i].z);
        m_iAStarInputState = 0;
        m_IsAStarStartReady = false;
        m_IsAStarTargetReady = false;
        m_AStarPath.Clear();
    }

    /// <summary>
    /// Update AStar Path Map
    /// Block 的值=1,Path 的值=0
    /// </summary>
    public void UpdateAStarPathMap()
    {
        for (int i = 0; i < m_Tiles.Length; i++)
        {
            int x = (int)m_Tiles[i].GetX();
            int y = (int)m_Tiles[i].GetY();
            // Because a cell is reset to 1 when its own tile is visited, a 0 written earlier by
            // another road's 2x2 block survives only if that cell was visited before the road that
            // opened it, as (x-1) and (y-1) cells are when m_Tiles runs in increasing x and y.
            m_pAStar.SetPathMap(x, y, 1);    //全部先設為 block, tile 主體部份再改為 0

            if (m_Tiles[i].IsMainPart() && (m_Tiles[i].GetTileType() == ENUM_UnitType.ENUM_UnitType_Road))
            {
                m_pAStar.SetPathMap(x, y, 0);	//主體左下
                m_pAStar.SetPathMap(x - 1, y, 0);//主體左上
                m_pAStar.SetPathMap(x, y - 1, 0);	//主體右下
                m_pAStar.SetPathMap(x - 1, y - 1, 0);//主體右上
            }
        }
    }
    /// <summary>
    /// Update 建築地圖資訊
    /// 改寫時牽動有：
    /// 1.GameDataDB.cs(s_iBlockMap)
    /// 2.MapManager.cs(UpdateAStarMapData)
    /// </summary>
    public void UpdateAStarMapData(int iTmpID, int iX, int iY, short Val)
    {
        S_Unit_Tmp UnitTmp = GameDataDB.UnitDB.GetData(iTmpID);
        if (UnitTmp == null)
            return;

        int XStart = iX - (UnitTmp.SpaceX - 1);
        int YStart = iY - (UnitTmp.SpaceY - 1);
        int XEnd = iX;
        int YEnd = iY;
        for (int i = XStart; i <= XEnd; i++)
            for (int j = YStart; j <= YEnd; j++)
            {
                m_pAStar.SetPathMap(i, j, Val);
            }
    }


    /// <summary>
    /// 取得 AStar
    /// </summary>
    /// <returns></returns>
    public AStar GetAStar()
    {
        return m_pAStar;
    }
    /// <summary>
    /// 取得 Path
    /// </summary>
    /// <returns></returns>
    public List<S_Coor<int>> GetAStarPath()
    {
        return m_AStarPath;
    }
    public List<S_PathNode> GetPathNodes()
    {
        return m_PathNodes;
    }
    /// <summary>
    /// 依據搜尋路徑換算每一移動位置的方向.
    /// </summary>
    public void CalcuDirection()
    {
        if (m_AStarPath == null)
        {
            return;
        }

        // Capacity is one more than the path length; the loop adds Count-1 nodes and the end adds
        // one, so Count nodes in total.
        m_PathNodes = new List<S_PathNode>(m_AStarPath.Count + 1);
        Vector2 v2Ret;
        S_PathNode pnNode;

        pnNode = new S_PathNode();

        for (int i = 0; i < m_AStarPath.Count - 1; i++)
        {
            // Steps are one cell along a single axis, so each difference is -1, 0 or 1 on x and on
            // y (the path's z).
            v2Ret.x = m_AStarPath[i + 1].x - m_AStarPath[i].x;
            v2Ret.y = m_AStarPath[i + 1].z - m_AStarPath[i].z;

            pnNode.x = m_AStarPath[i].x;
            pnNode.y = m_AStarPath[i].z;
            pnNode.dir = Project2App.instance.mapManager.Vector2toDirection(v2Ret);
            m_PathNodes.Add(pnNode);
        }

        // 最後一點同起始點
        pnNode.x = m_AStarPath[m_AStarPath.Count - 1].x;
        pnNode.y = m_AStarPath[m_AStarPath.Count - 1].z;
        pnNode.dir = eDirection.INVALID_DIR;
        m_PathNodes.Add(pnNode);
    }
    /// <summary>
    /// Maps a unit step to a facing, checking x first: x -1 gives NE, x 1 gives SW, then y -1 gives
    /// NW and y 1 gives SE. A diagonal (1,1) gives SW because x wins, and (0,0) or any other value
    /// gives INVALID_DIR.
    /// </summary>
    public eDirection Vector2toDirection(Vector2 v2Value)
    {
        if (v2Value.x == -1)
            return eDirection.DIR_NE;
        else if (v2Value.x == 1)
            return eDirection.DIR_SW;
        if (v2Value.y == -1)
            return eDirection.DIR_NW;
        else if (v2Value.y == 1)
            return eDirection.DIR_SE;

        return eDirection.INVALID_DIR;
    }

    /// <summary>
    /// 尋找與 X,Y 最短距離的建築 GUID
    /// 傳回值:建築 GUID,若沒有建築,傳回 -1
    /// </summary>
    /// <returns></returns>
    public int FindShortestBuilding(int posX, int posY)
    {
        // This local shadows the m_BuildingData field, so the search runs over the defense side's
        // buildings from combatManager, not the map's own list.
        Dictionary<int, S_BuildingData> m_BuildingData = Project2App.instance.combatManager.DefenseSideRoleData.buildingData;
        int ShortPath = 99999;
        int RetGUID = -1;

        foreach (KeyValuePair<int, S_BuildingData> pair in m_BuildingData)
        {
            S_Unit_Tmp unitTmp = GameDataDB.UnitDB.GetData(pair.Value.tmpID);
            if (unitTmp == null)
            {
                Debug.Log("unitTmp == null!!");
                // A missing template ends the whole search with -1, even if a building was already
                // found. Footprints of earlier buildings were already closed again, so the grid is
                // left consistent.
                return -1; 
            }

            // 搜尋前暫時將建築所佔地塊改為可行走位置，搜尋後再改回
            UpdateAStarMapData(pair.Value.tmpID, pair.Value.x, pair.Value.y, 0);
            int xStart = pair.Value.x - (unitTmp.SpaceX - 1);
            int yStart = pair.Value.y - (unitTmp.SpaceY - 1);
            int xEnd = pair.Value.x;
            int yEnd = pair.Value.y;
            bool ret = false;
            for (int i = xStart; i <= xEnd; i++)
            {
                for (int j = yStart; j <= yEnd; j++)
                {
                    ret = AStarFindPath(posX, posY, i, j, true);
                    if (!ret)
                        continue;

                    // A path of 5 points gives 4 steps; the first point is the start cell, so it
                    // is left out of the count.
                    int shortPath = m_AStarPath.Count - 1;					// 不用算起始點

                    if (shortPath < ShortPath)
                    {
                        ShortPath = shortPath;
                        RetGUID = pair.Value.guid;
                    }
                }
            }

            // Closing the footprint again (1) assumes it was fully blocked before; any of those
            // cells that were open are now blocked.
            UpdateAStarMapData(pair.Value.tmpID, pair.Value.x, pair.Value.y, 1);
        }
        return RetGUID;
    }

    public void SetAStarInputState(int State)
    {
        m_iAStarInputState = State;
    }
    public int GetAStarInputState()
    {
        return m_iAStarInputState;
    }
    #endregion


    #region 地塊功能
    //---------------------------------------------------------------------
    // map functions
    //---------------------------------------------------------------------
    public void ClearDebugMarker(int Type)
    {
        for (uint x = 0; x < MapSizeX(); x++)
        {
            for (uint y = 0; y < MapSizeY(); y++)
            {
                Tile tile = GetTile(x, y);
                if (tile == null)
                    continue;
                GameObject Debug = tile.GetLayer9();
                if (Debug == null)
                    continue;
                if (Type == (int)ENUM_ClearDebugMarkType.All)
                    ClearDebugMarker(x, y);
                else if ((Type == (int)ENUM_ClearDebugMarkType.DebugStarPoint) && Debug.name == "DebugMarker_StartPoint")
                    ClearDebugMarker(x, y);
                else if ((Type == (int)ENUM_ClearDebugMarkType.DebugEndPoint) && Debug.name == "DebugMarker_EndPoint")
                    ClearDebugMarker(x, y);
                else if ((Type == (int)ENUM_ClearDebugMarkType.DebugLocateMarker) && Debug.name == "DebugMarkGreen")
                    ClearDebugMarker(x, y);
            }
        }
    }
    #endregion


    #region 場景轉接

    /// <summary>
    /// Only when a combat scene was entered: a fully opaque white overlay is shown at once, and one
    /// second later it fades out. The camera zoom runs after one second in every case. Invoke calls
    /// by method name, so renaming BackgroundFadeIn or CameraFadeIn silently stops these calls.
    /// </summary>
    public void SceneFadeIn()
    {
        if (Project2App.instance.EnteredCombatScene)
        {
            m_SceneFade.gameObject.SetActive(true);
            m_SceneFade.color = new Color(1, 1, 1, 1);
            Invoke("BackgroundFadeIn", 1.0f);
        }

        Invoke("CameraFadeIn", 1.0f);
    }

    void BackgroundFadeIn()
    {
        // Tweens the overlay alpha from its current value to 0 over 0.33 s with OutCubic easing,
        // then hides the overlay in SceneFadeInComplete.
        DOTween.To(() => m_SceneFade.color, x => m_SceneFade.color = x, new Color(1, 1, 1, 0), 0.33f)
            .SetEase(Ease.OutCubic).OnComplete(SceneFadeInComplete);
    }

    void SceneFadeInComplete()
    {
        m_SceneFade.gameObject.SetActive(false);
    }

    void CameraFadeIn()
    {
        MinoLinCamera.ZoomTo(1, 1);
    }

    /// <summary>
    /// Shows the overlay transparent and tweens it to opaque white over 0.33 s. Nothing hides it
    /// afterwards, so it stays covering the scene until a fade-in runs.
    /// </summary>
    public void SceneFadeOut()
    {
        m_SceneFade.gameObject.SetActive(true);
        m_SceneFade.color = new Color(1, 1, 1, 0);

        DOTween.To(() => m_SceneFade.color, x => m_SceneFade.color = x, new Color(1, 1, 1, 1), 0.33f)
            .SetEase(Ease.OutCubic);
    }

    /// <summary>
    /// Outside preview combats, loads the road-change effect, the occupied-road sprite and the
    /// destruction animation library, and parks them under m_TempContainer at local z 10. Event
    /// accounts whose event template exists use theme-prefixed resources: a Theme of "Snow" loads
    /// "SnowRoadTile", "Prefabs/Effect/RoadChange_Snow", "S_SnowRoadOccupied" and
    /// "Tilesets/S_SnowAnimation"; all other cases use the default names.
    /// </summary>
    public void PreloadCombatGameObject()
    {
        // 預先載入資源
        if (!Project2App.instance.combatManager.GetCombatData().isPreview)
        {
            string tilesetName = "";
            string prefabPath = "";
            string roadOccupyTilesetName = "";
            string desTilsetName = "";

            // 判別 theme
            if (Project2App.instance.combatManager.DefenseSideRoleData.accountData.accountType == ENUM_AccountType.ENUM_AccountType_Event)
            {
                S_Event_Tmp EventTmp = Project2App.instance.combatManager.DefenseSideRoleData.GetEventTmp();
                if (EventTmp == null)
                {
                    tilesetName = "RoadTile";
                    prefabPath = "Prefabs/Effect/RoadChange";
                    roadOccupyTilesetName = "OccupiedRoadTileset";
                    desTilsetName = "Tilesets/Destruction";
                }
                else
                {
                    tilesetName = EventTmp.Theme + "RoadTile";
                    prefabPath = "Prefabs/Effect/RoadChange_" + EventTmp.Theme;
                    roadOccupyTilesetName = "S_" + EventTmp.Theme + "RoadOccupied";
                    desTilsetName = "Tilesets/S_" + EventTmp.Theme + "Animation";
                }
            }
            else
            {
                tilesetName = "RoadTile";
                prefabPath = "Prefabs/Effect/RoadChange";
                roadOccupyTilesetName = "OccupiedRoadTileset";
                desTilsetName = "Tilesets/Destruction";
            }

            // 情境化專屬的 prefab,Tileset

            GameObject temp = Resources.Load(prefabPath) as GameObject;
            m_RoadOccupiedEffect = GameObject.Instantiate(temp) as GameObject;
            m_RoadOccupiedEffect.transform.parent = m_TempContainer.transform;

            GameObject roadTile = GameObject.Instantiate(Resources.Load("Prefabs/Tiles/" + tilesetName)) as GameObject;
            roadTile.transform.parent = m_TempContainer.transform;
            roadTile.transform.localPosition = new Vector3(0, 0, 10);

            m_RoadOccupied = roadTile.GetComponent<tk2dSprite>();
            tk2dSpriteCollectionData set = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>(roadOccupyTilesetName);
            // The occupied-road sprite is switched to the chosen occupied tileset starting on its
            // "RoadNW" frame.
            m_RoadOccupied.SetSprite(set, "RoadNW");

            GameObject buildingTile = (GameObject)GameObject.Instantiate(m_BuildingTileResObj) as GameObject;
            buildingTile.transform.parent = m_TempContainer.transform;
            buildingTile.transform.localPosition = new Vector3(0, 0, 10);

            // 建築物摧毀資源
            m_DestructionUnitAnimationLibrary = Resources.Load(desTilsetName, typeof(tk2dSpriteAnimation)) as tk2dSpriteAnimation;
            // The library is kept in m_DestructionUnitAnimationLibrary and also set on this
            // building tile, so it is in use once the preload finishes.
            buildingTile.GetComponent<tk2dSpriteAnimator>().Library = m_DestructionUnitAnimationLibrary;

            m_BuildingDestructionContainer.SetActive(true);
        }
    }

    /// <summary>
    /// 進入管理模式
    /// </summary>
    public void EnterManageModeShow()
    {
        //============================================
        // 離線升級處理
        //============================================
        if (m_GameMode == ENUM_GameMode.GameMode_Combat)
        {
            if (!Project2App.instance.EnteredCombatScene)
            {
                foreach (KeyValuePair<int, S_BuildingData> pair in m_BuildingData)
                {
                    Building building = FindBuilding(pair.Value.guid);
                    if (building != null && building.State == ENUM_BuildingState.ENUM_BuildingState_Destroyed)
                    {
                        // Buildings left destroyed start rebuilding as the manage view opens.
                        building.StartRebuilding();
                    }
                }

                //---------------------------
                //建築物升級完成
                //---------------------------
                for (int i = 0; i < 5; i++)
                {
                    if (Project2App.instance.roleSystem.m_PlayerRoleData.offlineFinishBuildings[i] != -1)
                    {
                        Building building = FindBuilding(Project2App.instance.roleSystem.m_PlayerRoleData.offlineFinishBuildings[i]);
                        if (building != null)
                        {
                            building.ShowBuildUpgradeCompleteEffect();
                            Project2App.instance.roleSystem.m_PlayerRoleData.offlineFinishBuildings[i] = -1;

                            // 離線升級城堡處理
                            if (building.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle)
                            {
                                // The castle level has already risen, so the previous level's
                                // mission is completed and the current one begun; at castle level
                                // 4 that completes "Castle3" and begins "Castle4".
                                Project2App.instance.m_TalkingDataManager.OnMissionCompleted("Castle" + (Project2App.instance.roleSystem.GetRoleData().GetCastleLv() - 1).ToString());
                                Project2App.instance.m_TalkingDataManager.OnMissionBegin("Castle" + Project2App.instance.roleSystem.GetRoleData().GetCastleLv().ToString());
                            }
                        }
                    }
                }
            }
            //---------------------------

            //---------------------------
            //噶哈的教學
            //---------------------------
            S_BuildingData pData = GetBuildingData(0);
            if (pData!=null)
            {
                if (pData.state != ENUM_BuildingState.ENUM_BuildingState_None &&
                    pData.state != ENUM_BuildingState.ENUM_BuildingState_Upgrade &&
                    !Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckCommon(ENUM_UserGuideType.BuildingCompleted, pData.tmpID))
                {
                    Singleton<GUIUserGuide>.instance.PlayByTypeAndCondition(ENUM_UserGuideType.BuildingCompleted, pData.tmpID);
                }
            }
            


            if (Project2App.instance.m_GameLevelUpFlag)
            {
                // The flag is cleared before the HUD check, so the level-up is shown at most once
                // and is dropped if the HUD is not present.
                Project2App.instance.m_GameLevelUpFlag = false;

                if (GUIHUD.instance != null)
                {
                    GUIHUD.instance.UpdatePlayerLevel(Project2App.instance.roleSystem.GetRoleData().baseRoleData.gameLv);
                    GUIHUD.instance.ShowGameLevelUpEffect();
                    GUIHUD.instance.UpdatePlayerExp();
                }
            }
        }        
    }
    #endregion

    #region 地圖參數設定
    //=====================================================================
    // 地圖參數設定
    //=====================================================================
    public bool GetMapOpenAxis(int expandLv, ref int startX, ref int startY, ref int endX, ref int endY)
    {
        if (expandLv > 6)
            return false;

        int OffsetXY = (expandLv - 1) * 2;
        startX = 21 - OffsetXY;
        startY = 0;
        endX = 42 + OffsetXY;
        endY = 31 + OffsetXY;
        return true;
    }

    /// <summary>
    /// 地圖尺寸 x
    /// </summary>
    public uint MapSizeX()
    {
        return m_MapSizeX;
    }
    /// <summary>
    /// 地圖尺寸 Y
    /// </summary>
    public uint MapSizeY()
    {
        return m_MapSizeY;
    }
    /// <summary>
    /// 地圖整體地塊數
    /// </summary>
    public uint MapSize()
    {
        // The total tile count, e.g. 4096 for a 64x64 map; MapMaxIndex is this minus 1.
        return m_MapSizeX * m_MapSizeY;
    }
    /// <summary>
    /// 最大X索引
    /// </summary>
    public uint MapMaxX()
    {
        return MapSizeX() - 1;
    }
    /// <summary>
    /// 最大Y索引
    /// </summary>
    public uint MapMaxY()
    {
        return MapSizeY() - 1;
    }
    /// <summary>
    /// 最大 tile 索引
    /// </summary>
    public uint MapMaxIndex()
    {
        return MapSize() - 1;
    }

    private uint MapLogX()
    {
        return m_MapLogX;
    }
    private uint MapLogY()
    {
        return m_MapLogY;
    }


    /// <summary>
    /// 計算 Tile 的 X 索引
    /// </summary>
    public uint TileX(uint tile)
    {
        return tile & MapMaxX();
    }
    /// <summary>
    /// 計算 Tile 的 Y 索引
    /// </summary>
    public uint TileY(uint tile)
    {
        return tile >> (int)(MapLogX());
    }
    /// <summary>
    /// 由 X,Y 計算 Tile 索引
    /// </summary>
    public uint TileIndex(uint x, uint y)
    {
        return x + m_MapSizeY * y;
    }
    #endregion

    #region Dead Method    
    /// <summary>
    /// 隨機取得一商業區
    /// </summary>
    public Building FindARandomStore()
    {
        List<int> storeList = new List<int>();

        foreach (KeyValuePair<int, S_BuildingData> pair in m_BuildingData)
        {
            if (pair.Value.tmpID > 203100 && pair.Value.tmpID < 204000)
            {
                storeList.Add(pair.Value.guid);
            }
        }
        if (storeList.Count > 0)
        {
            int ranNum = UnityEngine.Random.Range(0, storeList.Count);
            return GetTile((uint)m_BuildingData[storeList[ranNum]].x, (uint)m_BuildingData[storeList[ranNum]].y).GetLayer1().GetComponent<Building>();
        }

        return null;
    }
    #endregion

    #region 相機相關設定    
    //=====================================================================
    // 相機相關設定
    //========================================
    public void SetCamera(GameObject camera)
    {
        m_tk2dCamera = camera;
    }
    #endregion

    #region 教學引導相關方法
    /// <summary>
    /// 關閉所有生產型建築物教學動畫
    /// </summary>
    public void CloseAllProductiveToturialGraphics()
    {
        foreach (KeyValuePair<int, S_BuildingData> pair in m_BuildingData)
        {
            S_Unit_Tmp unit_tmp = GameDataDB.UnitDB.GetData(pair.Value.tmpID);

            if (unit_tmp.Type == ENUM_UnitType.ENUM_UnitType_Gold ||
                unit_tmp.Type == ENUM_UnitType.ENUM_UnitType_SP)
            {
                Building temp_building = FindBuilding(pair.Value.guid);
                if (temp_building == null)
                {
                    MinoLinUtility.DebugErrorLogForUnityEditor("取 building 錯誤, GUID:" + pair.Value.guid.ToString());
                    continue;
                }
                temp_building.CloseToturialGraphics();
            }
        }
    }

    /// <summary>
    /// 關閉所有碉堡教學動畫
    /// </summary>
    public void CloseAllBunkerToturialGraphics()
    {
        foreach (KeyValuePair<int, S_BuildingData> pair in m_BuildingData)
        {
            S_Unit_Tmp unit_tmp = GameDataDB.UnitDB.GetData(pair.Value.tmpID);

            if (unit_tmp.Type == ENUM_UnitType.ENUM_UnitType_Bunker)
            {
                Building temp_building = FindBuilding(pair.Value.guid);
                temp_building.CloseToturialGraphics();
            }
        }
    }

    /// <summary>
    /// 關閉教會教學動畫
    /// </summary>
    public void CloseTempleToturialGraphics()
    {
        foreach (KeyValuePair<int, S_BuildingData> pair in m_BuildingData)
        {
            S_Unit_Tmp unit_tmp = GameDataDB.UnitDB.GetData(pair.Value.tmpID);

            if (unit_tmp.Type == ENUM_UnitType.ENUM_UnitType_Temple)
            {
                Building temp_building = FindBuilding(pair.Value.guid);
                temp_building.CloseToturialGraphics();

                break;
            }
        }
    }

    /// <summary>
    /// 關閉公會教學動畫
    /// </summary>
    public void CloseGuildToturialGraphics()
    {
        foreach (KeyValuePair<int, S_BuildingData> pair in m_BuildingData)
        {
            S_Unit_Tmp unit_tmp = GameDataDB.UnitDB.GetData(pair.Value.tmpID);

            if (unit_tmp.Type == ENUM_UnitType.ENUM_UnitType_Guild)
            {
                Building temp_building = FindBuilding(pair.Value.guid);
                temp_building.CloseToturialGraphics();

                break;
            }
        }
    }

    #endregion

    #region 公會戰特別地圖處理    
    /// <summary>
    /// Arena tiles are stored row-major with 16 per row, so (3,2) reads index 3 + 2*16 = 35.
    /// Coordinates above 16 on either axis return null.
    /// </summary>
    public Tile GetArenaTile(uint x, uint y)
    {
        if (x > 16 || y > 16)
            return null;

        return m_ArenaTiles[x + y * 16];
    }
    /// <summary>
    /// Uses the same 16-per-row layout and bounds check as GetArenaTile, reading the tile's
    /// GameObject instead.
    /// </summary>
    public GameObject GetArenaTileObject(uint x, uint y)
    {
        if (x > 16 || y > 16)
            return null;

        return m_ArenaTileObjects[x + y * 16];
    }

    #endregion
}
