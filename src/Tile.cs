/*
 * Each map cell carries this component, which holds stacked sprite layers (ground, unit, trap,
 * road-edit markers, debug), the unit and trap IDs bound to the cell, and turns mouse input into
 * selection, dragging and road-editing calls on the shared map manager. UpdateByManager takes the
 * cursor's world position and returns whether it falls inside this tile's collider. When it does,
 * it branches on game mode and edit state and reads and writes manager state (moving building,
 * move lock, selection offset, road-edit flags) to start, follow and finish moves. A multi-cell
 * unit is placed by calling PlaceUnit on each covered tile with the same main object. Only the
 * main tile builds sprites; the rest point to it through m_MainPartTile, which OnSelect,
 * BeginMove, Clear and the trap methods act on. Road sprites come from a four-digit neighbour mask
 * appended to the template prefix, and placing or clearing a road makes neighbouring roads
 * recompute theirs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;


/// <summary>
/// Needs a Collider2D on the same GameObject, because UpdateByManager hit-tests the cursor with it.
/// Many methods read the main tile's layers through m_MainPartTile, so a tile that has not had
/// PlaceUnit or PlaceArenaRoad called since Init or ClearUnit has no main tile to follow.
/// </summary>
public class Tile : MonoBehaviour
{
    /// <summary>
    /// Used directly as the argument to mapManager.GetTile, and the manager's selection offset is
    /// added to it to find where a dragged unit's main tile should land.
    /// </summary>
    uint m_Index;           //單位放置地點的INDEX
    /// <summary>
    /// Neighbouring road anchors sit two apart on this doubled grid, so road code looks at x±2 and
    /// y±2, and the road snapping below uses even x with odd y.
    /// </summary>
    uint m_x;               //在地圖上的2倍X座標
    uint m_y;               //在地圖上的2倍Y座標
    ENUM_UnitType m_Type;   //單位類型 (土地/奇景)
    /// <summary>
    /// Copied from the unit template's CantEdit in PlaceUnit and forced to 1 in PlaceArenaRoad.
    /// </summary>
    int m_CantEdit;//暫時只有主基地會用到
    GameObject m_Layer0;    //單位底層(地面)
    GameObject m_Layer1;    //單位上層 (建物)
    /// <summary>
    /// Cached tk2dSprite of m_Layer1, set only on the road paths. UpdateRoadConnect,
    /// UpdateFakeRoadConnect and ChageRoadOccupied change its sprite directly.
    /// </summary>
    tk2dSprite m_Layer1Sprite;    //單位上層 (建物)
    GameObject m_Layer2;//單位上層 (trap)
    GameObject m_Layer7;    //路建前定位用圖層
    GameObject m_Layer8;    //路建前道路圖層
    GameObject m_Layer9;    //除錯用圖層最上層
    GameObject m_DeployMarker;      //佈署範圍覆蓋圖片
    /// <summary>
    /// Every tile covered by one unit gets the same GUID from PlaceUnit, and -1 means empty. In the
    /// move-finish path, GUID 0 is the one sent to UnitMove as ENUM_UnitType_Castle.
    /// </summary>
    int m_UnitGUID;         //單位資料綁定的GUID
    int m_TempleteID;       //單位模板ID
    GameObject m_MainPart;  //單位主體(基準體)
    /// <summary>
    /// Same Tile as m_MainPart.GetComponent&lt;Tile&gt;(), cached so sub-tiles can reach the main
    /// tile's layers, trap IDs and selection flag without another lookup.
    /// </summary>
    Tile m_MainPartTile;    //主體Tile ，方便呼叫
    int m_TrapGUID;     //陷阱資料綁定的GUID
    int m_TrapTempleteID;//陷阱模板ID
    GameObject m_TileSelector;  //選擇框動畫
    GameObject m_LocatingMark;  //定位道路的圖片
    float m_SelectorZ;//把選擇框的Z 調整避免蓋在Tile上
    /// <summary>
    /// Time.time of the last qualifying press, set in the default input branch. Holding for more
    /// than 0.5 s after it triggers the long-press select-and-move path.
    /// </summary>
    float m_MouseDownTime;//這項永遠只會是空土地//為了有第二次的加速，用時間換算解決。
    bool m_IsOnSelect;  //是否正被點選
    static Dictionary<string, int> rm;
    /// <summary>
    /// Screen-pixel position of the latest left press. It is compared with the release position for
    /// the click tolerance, and with the held position for the long-press no-movement test.
    /// </summary>
    int m_MouseDownX;
    int m_MouseDownY;
    /// <summary>
    /// Z of this tile's topmost unit sprite, set in PlaceUnit and PlaceArenaRoad (0.1 in front of a
    /// road's Layer1) and exposed through GetOnTopZ and SetOnTopZ.
    /// </summary>
    float m_OnTopZ;
    /// <summary>
    /// Set true by SetRoadOccupied and read through IsRoadOccupied. Init resets it to false;
    /// ClearUnit and Clear leave it as it is.
    /// </summary>
    bool m_IsOccupied;//道路被襲擊

    public bool IsOnSelect
    {
        get { return m_IsOnSelect; }
        set { m_IsOnSelect = value; }
    }

    /// <summary>
    /// Despite the name, this returns a bool: true when this tile's own m_TrapGUID is not -1.
    /// GetTrapGUID reads the main tile's value instead.
    /// </summary>
    public bool TrapGUID
    {
        get { return m_TrapGUID != -1; }
    }
    
    // 初始化
    public void Init(uint index, uint x, uint y, MapManager mapManager,GameObject selector,GameObject locatingMark)
    {
        // Init stores the grid identity and the selector and locating-mark objects that are passed
        // in, then puts every unit and trap field back to empty (-1 IDs, null layers, Landform
        // type).
        m_Index = index;
        m_x = x;
        m_y = y;

        m_TileSelector = selector;//取得外部傳入的選擇器
        m_LocatingMark = locatingMark;

        m_Type = ENUM_UnitType.ENUM_UnitType_Landform;
        m_Layer0 = null;
        m_Layer1 = null;
        m_Layer1Sprite = null;
        m_UnitGUID = -1;
        m_TempleteID = -1;
        m_MainPart = null;
        m_MainPartTile = null;
        m_TrapGUID = -1;
        m_TrapTempleteID = -1;
        m_MouseDownTime = 0.0f;
        m_IsOnSelect = false;
        m_OnTopZ = 0.0f;

        // Scales with map size, e.g. MapSize() of 100 gives -0.1.
        m_SelectorZ = (float)(Project2App.instance.mapManager.MapSize()) * -0.001f;
        m_IsOccupied = false;
    }
    
    //檢視滑鼠是不是放在自己上面，如果是覆蓋範圍則進入選取流程
    public bool UpdateByManager(Vector2 mouseWorldPos)
    {
        // The press pixel is recorded before the overlap test, so this tile keeps a reference
        // position for the click tolerance and long-press checks even when the press starts on it.
        if (Input.GetMouseButtonDown(0))
        {
            m_MouseDownX = (int)Input.mousePosition.x;
            m_MouseDownY = (int)Input.mousePosition.y;
        }
        //強迫移動的時候
        if (GetComponent<Collider2D>().OverlapPoint(mouseWorldPos))
        {
            // Combat preview: a release selects the tile's unit, or clears the selection for
            // empty, landform, decoration and teleport tiles. Input is ignored while the fight HUD
            // is taking it.
            if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Combat && (Project2App.instance.combatManager.GetCombatData().isPreview ))
            {


                if (Input.GetMouseButtonUp(0)/*滑鼠放開*/ && !GUIHUDFight.instance.IsOnEatInputCollider())//HUD輸入檢查
                {


                    // Null, Landform, Deco and Teleport tiles are not selectable here, so
                    // releasing on them clears the current selection instead.
                    if (m_Type != ENUM_UnitType.ENUM_UnitType_Null && m_Type != ENUM_UnitType.ENUM_UnitType_Landform &&
                        m_Type != ENUM_UnitType.ENUM_UnitType_Deco && m_Type != ENUM_UnitType.ENUM_UnitType_Teleport)
                    {
                        OnSelect();
                    }
                    else
                    {
                        DeSelect();
                    }
                }
            }
            else if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Visit)
            {
                // Visit mode is less strict than combat preview: only Null and Landform tiles
                // deselect, so decorations and teleports can be selected.
                if (Input.GetMouseButtonUp(0)/*滑鼠放開*/ && !Project2App.instance.mapManager.IsCursorInsideHUD()&&!GUIHUD.instance.EatInput())
                {
                    if (m_Type != ENUM_UnitType.ENUM_UnitType_Null && m_Type != ENUM_UnitType.ENUM_UnitType_Landform)
                    {
                        OnSelect();
                    }
                    else
                    {
                        DeSelect();
                    }
                }
            }
            // 掃除漂流模式
            else if (Project2App.instance.mapManager.RoadEditMode &&
                Project2App.instance.mapManager.IsClearRoadMode() &&
                    Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(3))
            {
                // Road-clearing mode, which needs guide 3 to have been played. It works while the
                // button is held, so dragging across tiles marks one road after another.
                if (m_Type != ENUM_UnitType.ENUM_UnitType_Null &&
                    !Project2App.instance.mapManager.IsCursorInsideHUD() &&
                    !GUIHUD.instance.EatInput() &&
                    Input.GetMouseButton(0))//滑鼠按著時
                {

                    uint roadX;//如果被點到場地的偶數座標的話，位移把座標校正為奇數
                    // The tile's position is snapped to the road anchor grid, which has even x and
                    // odd y. For example, tile (5,4) becomes road (6,5), while (6,5) stays as it
                    // is. This lets any cell of a road's footprint address the same road.
                    if (m_x % 2 == 1)
                        roadX = m_x + 1;
                    else
                        roadX = m_x;

                    uint roadY;//如果被點到場地的偶數座標的話，位移把座標校正為奇數
                    if (m_y % 2 == 0)
                        roadY = m_y + 1;
                    else
                        roadY = m_y;

                    if (Project2App.instance.mapManager.IsRoadExist(roadX, roadY))//只在這座標有路的時候產生效果
                    {
                        // The first hit in a clearing session marks the road, refreshes road info,
                        // leaves the before-edit state and hides the HUD message. Later hits go to
                        // the else branch.
                        if (Project2App.instance.mapManager.m_BeforeRoadEditFlag)
                        {
                            Project2App.instance.mapManager.ShowRoadLocatingMarker(roadX, roadY, false);//顯示一個標記
                            Project2App.instance.mapManager.UpdateRoadInfo();
                            Project2App.instance.mapManager.m_BeforeRoadEditFlag = false;//改為路建中的模式，這個移動指定也會清除定位標記
                            GUIHUD.instance.m_RCMessage.transform.parent.gameObject.SetActive(false);
                            GUIHUD.instance.m_RCMessage.text = string.Empty;
                        }
                        else
                        {
                            //道路編輯中，按下修正的 路建模式取消，不需再
                            if (Project2App.instance.mapManager.IsRoadLocatingMarkerExist(roadX, roadY))
                            {
                                // Pressing on a road that already has a locating marker sets
                                // m_RoadEditingFlag. After that, roads without a marker that the
                                // drag passes over get marked as well.
                                Project2App.instance.mapManager.m_RoadEditingFlag = true;
                            }
                            else if (Project2App.instance.mapManager.m_RoadEditingFlag)//路建中沒按到
                            {
                                Project2App.instance.mapManager.ShowRoadLocatingMarker(roadX, roadY, false);//顯示一個標記
                                Project2App.instance.mapManager.UpdateRoadInfo();
                            }
                        }
                    }
                }


            }
            else if (Project2App.instance.mapManager.RoadEditMode && Project2App.instance.mapManager.IsBuildRoadMode() &&
                    Project2App.instance.mapManager.GetTempRoadCount() <Project2App.instance.mapManager.GetMaxRoadCount())//開啟路建編輯的時候
            {
                // Road-building mode is active only while the temporary road count is below the
                // maximum. RoadTutorialCheck limits building to the tutorial tiles until guide 3
                // has been played.
                if (m_Type != ENUM_UnitType.ENUM_UnitType_Null &&
                    !Project2App.instance.mapManager.IsCursorInsideHUD() &&
                    !GUIHUD.instance.EatInput() &&
                    RoadTutorialCheck() &&
                    Input.GetMouseButton(0))//滑鼠按著時
                {
                    uint roadX;//如果被點到場地的偶數座標的話，位移把座標校正為奇數
                    if (m_x % 2 == 1)
                        roadX = m_x + 1;
                    else
                        roadX = m_x;

                    uint roadY;//如果被點到場地的偶數座標的話，位移把座標校正為奇數
                    if (m_y % 2 == 0)
                        roadY = m_y + 1;
                    else
                        roadY = m_y;


                    // A snapped position gets a fake road only if no temporary road is already
                    // there and CanPlacement accepts template 2001010 at it.
                    if (Project2App.instance.mapManager.m_BeforeRoadEditFlag)
                    {
                        if (!Project2App.instance.mapManager.IsTempRoadExist(roadX, roadY)&&
                            Project2App.instance.mapManager.CanPlacement(roadX, roadY, 2001010))
                        {
                            Project2App.instance.mapManager.ShowRoadLocatingMarker(roadX, roadY, true);//顯示一個標記
                            // When the manager's PlaceFakeRoad returns false, the before-edit
                            // state ends and the HUD message is hidden. When it returns true, the
                            // before-edit state continues.
                            if (!Project2App.instance.mapManager.PlaceFakeRoad(roadX, roadY))
                            {
                                Project2App.instance.mapManager.m_BeforeRoadEditFlag = false;
                                GUIHUD.instance.m_RCMessage.transform.parent.gameObject.SetActive(false);
                                GUIHUD.instance.m_RCMessage.text = string.Empty;
                            }

                        }
                    }
                    else
                    {
                        //道路編輯中，按下修正的 路建模式取消，不需再放置路了
                        if (Project2App.instance.mapManager.IsRoadLocatingMarkerExist(roadX, roadY))
                        {
                            // As in clearing mode, pressing on a marked road turns on continuous
                            // editing. Unmarked, unoccupied positions then get a marker and a fake
                            // road as the drag passes over them.
                            Project2App.instance.mapManager.m_RoadEditingFlag = true;
                        }
                        else if (Project2App.instance.mapManager.m_RoadEditingFlag &&
                            !Project2App.instance.mapManager.IsTempRoadExist(roadX, roadY) &&
                            Project2App.instance.mapManager.CanPlacement(roadX, roadY, 2001010))//路建中沒按到
                        {
                            Project2App.instance.mapManager.ShowRoadLocatingMarker(roadX, roadY, true);//顯示一個標記
                            Project2App.instance.mapManager.PlaceFakeRoad(roadX, roadY);

                        }
                    }



                }
            }
            else
            {
                // Default (manage-style) branch. A press on a real unit records the press time for
                // the long-press check. Plain roads are skipped unless their main tile carries a
                // trap.
                if (Input.GetMouseButtonDown(0)
                    && !Project2App.instance.mapManager.IsCursorInsideHUD()
                    && !GUIHUD.instance.EatInput()
                    && m_Type != ENUM_UnitType.ENUM_UnitType_Null
                    && m_Type != ENUM_UnitType.ENUM_UnitType_Landform)
                {
                    //如果是浮動靜態拉長的話...//改成長按啟動搬移//6/3 改為只有按下後立即搬移
                    //移動時不會真的關閉//先這裡只開著，到時MouseUp再關閉(或是防禦上的東西才關閉)

                    if (m_Type != ENUM_UnitType.ENUM_UnitType_Road || (m_Type == ENUM_UnitType.ENUM_UnitType_Road &&
                        m_MainPartTile.GetTrapGUID() != -1))
                    {
                        // Only this timestamp arms the long-press path below. Presses on empty
                        // land or plain roads leave it unchanged.
                        m_MouseDownTime = Time.time;
                    }
                }


                // On release there are three cases, in this order: a newly created unit is still
                // pending, an existing unit is being moved, or the release is an ordinary click.
                if (Input.GetMouseButtonUp(0))//滑鼠放開
                {
                    // A new unit that has not been dragged to a valid spot stays pending.
                    // Reopening the move lock and clearing the moving GUID lets the next press
                    // pick it up again.
                    if (Project2App.instance.mapManager.GetNewUnitGUID() != -1)//表示剛創造還沒移動到有效位置
                    {
                        //設定移動鎖為開啟(可移動的意思)
                        Project2App.instance.mapManager.SetMoveLock(true);
                        Project2App.instance.mapManager.SetMovingBuildingGUID(-1);
                    }
                    else if (Project2App.instance.mapManager.IsBuildingMoving())//取消移動狀態
                    {
                        //Trap和Building都是有Unit底層類別的~~莫名感動~~
                        if ((Project2App.instance.mapManager.GetOnSelectUnit() as Building) != null)
                        {
                            // The drag is over, so the building leaves its moving state before
                            // placement is checked.
                            Project2App.instance.mapManager.m_MovingBuilding.GetComponent<Building>().IsMoving = false;
                            // The target is this tile's index plus the offset stored when the drag
                            // began. For example, if the press was at index 498 on a unit whose
                            // main tile is 500, the offset is 2, so a release over 530 targets
                            // 532.
                            Tile checkingTile = Project2App.instance.mapManager.GetTile(m_Index + Project2App.instance.mapManager.m_SelectingToMainPartOffset);
                            if (checkingTile)
                            {
                                bool isValidCheck = Project2App.instance.mapManager.CanPlacement(checkingTile.m_Index, false);
                                if (isValidCheck)//檢查是否可以放置
                                {
                                    int tmp_BGUID = Project2App.instance.mapManager.GetMovingBuildingGUID();
                                    //wall point上城牆
                                    if (tmp_BGUID == 0 && !Project2App.instance.mapManager.RoadEditMode)
                                    {
                                        //檢查上城牆後的連線狀態是否不變，判定線設false後
                                        //若路線不變則正常移動城堡
                                        //否則退回路建模式並重設可移動城堡，同時註冊當上城牆後轉移模式用的dictionary
                                        //並且設定路線破壞註冊表，當下次路的連線更新的時候，判定是不是因為上牆過去的。
                                        bool tf = Project2App.instance.mapManager.CheckCastleTeleportConnect(false, (int)checkingTile.m_x, (int)checkingTile.m_y);


                                        // The move is saved through UnitMove and placed only if
                                        // CheckCastleTeleportConnect returns true for the new
                                        // coordinates.
                                        if (tf)
                                        {
                                            JsonSlot_Farm.UnitMove(ENUM_UnitType.ENUM_UnitType_Castle, Project2App.instance.mapManager.GetMovingBuildingGUID(), (int)checkingTile.m_x, (int)checkingTile.m_y);
                                            Project2App.instance.mapManager.PlaceUnit(tmp_BGUID, Project2App.instance.mapManager.GetMovingBuildingTempleteID(), checkingTile.m_x, checkingTile.m_y);
                                            if (Project2App.instance.mapManager.RoadEditMode)
                                            {
                                                checkingTile.m_IsOnSelect = false;
                                            }
                                            else
                                                checkingTile.m_IsOnSelect = true;
                                        }
                                        else
                                        {//走傳送點模式，移掉安全的
                                            // Otherwise the map switches to road edit mode, and
                                            // the castle object is registered again as the moving
                                            // building before it is placed. No UnitMove is sent on
                                            // this path.
                                            int tmp_MTIndex = Project2App.instance.mapManager.GetMovingBuildingTempleteID();
                                            GameObject mCastle = Project2App.instance.mapManager.m_MovingBuilding;
                                            Project2App.instance.mapManager.EnterRoadEditMode();
                                            Project2App.instance.mapManager.MovingBuildingGUID = 0;
                                            Project2App.instance.mapManager.SetMovingBuilding(mCastle);
                                            Project2App.instance.mapManager.PlaceUnit(tmp_BGUID, tmp_MTIndex, checkingTile.m_x, checkingTile.m_y);
                                            checkingTile.m_IsOnSelect = false;
                                        }

                                    }
                                    else
                                    {
                                        //在學習時沒有保存學習坐標在外部獨立的變數裡...
                                        //方法是放置單位時檢查一下坐標是不是跟現坐標一樣...
                                        if (checkingTile.m_x != Project2App.instance.mapManager.GetBuildingData(Project2App.instance.mapManager.GetMovingBuildingGUID()).x ||
                                            checkingTile.m_y != Project2App.instance.mapManager.GetBuildingData(Project2App.instance.mapManager.GetMovingBuildingGUID()).y)
                                        {
                                            // The move is saved only when the target differs from
                                            // the stored building coordinates and road edit mode
                                            // is off. Dropping a building back where it was places
                                            // it without sending anything.
                                            if (!Project2App.instance.mapManager.RoadEditMode)
                                            {
                                                S_Unit_Tmp tmp_stmp = GameDataDB.UnitDB.GetData(Project2App.instance.mapManager.GetMovingBuildingTempleteID());
                                                JsonSlot_Farm.UnitMove(tmp_stmp.Type, Project2App.instance.mapManager.GetMovingBuildingGUID(), (int)checkingTile.m_x, (int)checkingTile.m_y);
                                            }
                                        }
                                        // Placement runs on the target tile even when nothing was
                                        // saved. The target stays selected afterwards except in
                                        // road edit mode.
                                        Project2App.instance.mapManager.PlaceUnit(tmp_BGUID, Project2App.instance.mapManager.GetMovingBuildingTempleteID(), checkingTile.m_x, checkingTile.m_y);
                                        if (Project2App.instance.mapManager.RoadEditMode)
                                        {
                                            checkingTile.m_IsOnSelect = false;
                                        }
                                        else
                                            checkingTile.m_IsOnSelect = true;
                                    }
                                }
                                else
                                    Project2App.instance.mapManager.CancelMovingBuilding();
                            }

                            //點選不置放，點在中央處icon上的話，就要顯示中央icon
                            if (C_RoleDataEx.IsBuildingUnit(m_Type) || m_Type == ENUM_UnitType.ENUM_UnitType_Deco)
                            {
                                // A release on a building or decoration whose main tile shows a
                                // resource icon also triggers that icon. This runs whether or not
                                // the drop was accepted.
                                if (m_MainPartTile.m_Layer1.GetComponent<Building>().IsResourceIconActive())
                                {
                                    m_MainPartTile.m_Layer1.GetComponent<Building>().OnClickResourceIcon(null);
                                }
                            }
                        }
                        else if ((Project2App.instance.mapManager.GetOnSelectUnit() as Trap) != null)
                        {
                            Tile checkingTile;
                            checkingTile = Project2App.instance.mapManager.GetTile(m_Index + Project2App.instance.mapManager.m_SelectingToMainPartOffset);
                            if (checkingTile)
                            {
                                bool isValidCheck;
                                // Traps have their own placement rule. If it is rejected, the trap
                                // goes back through CancelMovingTrap instead of being placed.
                                isValidCheck = Project2App.instance.mapManager.CanPlacementTrap(checkingTile.m_Index, false);
                                if (isValidCheck)//檢查是否可以放置
                                {
                                    Project2App.instance.mapManager.PlaceTrap(Project2App.instance.mapManager.GetMovingBuildingGUID(), checkingTile.m_Index);
                                    checkingTile.m_IsOnSelect = false;
                                }
                                else
                                    Project2App.instance.mapManager.CancelMovingTrap();
                            }
                        }
                    }
                    else if (!Project2App.instance.mapManager.DragingBunkerCitizen &&
                    !Project2App.instance.mapManager.IsCursorInsideHUD() &&
                    !GUIHUD.instance.EatInput())//一般點選
                    {
                        // A release counts as a click only if it is within TouchFT pixels of the
                        // press on both axes. With TouchFT 10, a press at (100,200) and release at
                        // (108,195) is a click, but a release at (112,200) is not.
                        if (Mathf.Abs(m_MouseDownX - (int)Input.mousePosition.x) <= Project2App.instance.mit2DSystem.TouchFT)
                            if (Mathf.Abs(m_MouseDownY - (int)Input.mousePosition.y) <= Project2App.instance.mit2DSystem.TouchFT)
                            {
                                // Clicking empty land, landform or a plain road clears any
                                // selected building or trap and turns off HoldDeployMode. A road
                                // that carries a trap is selected instead.
                                if (m_Type == ENUM_UnitType.ENUM_UnitType_Null ||
                                    m_Type == ENUM_UnitType.ENUM_UnitType_Landform ||
                                    m_Type == ENUM_UnitType.ENUM_UnitType_Road)
                                {
                                    if (m_Type == ENUM_UnitType.ENUM_UnitType_Road &&
                                        m_MainPartTile.GetTrapGUID() != -1)//如果是軍備點可以做選取
                                    {
                                        OnSelect();
                                    }
                                    else if ((Project2App.instance.mapManager.GetOnSelectUnit() as Building) != null ||
                                       (Project2App.instance.mapManager.GetOnSelectUnit() as Trap) != null)
                                    {
                                        Project2App.instance.mapManager.HoldDeployMode = false;
                                        DeSelect();
                                    }
                                }
                                else
                                {
                                    //點選不置放，點在中央處icon上的話，就要顯示中央icon
                                    if (C_RoleDataEx.IsBuildingUnit(m_Type) || m_Type == ENUM_UnitType.ENUM_UnitType_Deco)
                                    {
                                        // When the clicked building's main tile shows an active
                                        // resource icon, the icon click takes the place of
                                        // selection. Without the icon, the building is selected.
                                        if (m_MainPartTile.m_Layer1.GetComponent<Building>().IsResourceIconActive())
                                        {
                                            m_MainPartTile.m_Layer1.GetComponent<Building>().OnClickResourceIcon(null);
                                        }
                                        else
                                            OnSelect();
                                    }
                                    else
                                        OnSelect();
                                }
                            }
                    }
                }


                // While the button is held, the code may start dragging a pending new unit, start
                // moving the selected unit, trigger the long-press select-and-move, and move
                // whatever is currently being dragged so it follows the cursor.
                if (Input.GetMouseButton(0))//滑鼠按著時
                {
                    Tile mainTile;
                    // Sub-tiles defer to their main tile's selection flag, so pressing anywhere on
                    // a selected unit's footprint counts as pressing the selected unit.
                    if (m_MainPart == null)
                        mainTile = this;
                    else
                        mainTile = m_MainPartTile;

                    // A pending new unit starts following the cursor as soon as the press lands
                    // inside its bounds. Closing the move lock switches on the follow step at the
                    // end of this block.
                    if (Project2App.instance.mapManager.GetMoveLock() && //表示可以搬移
                        Project2App.instance.mapManager.GetNewUnitGUID() != -1 &&  //表示是正在搬移新建立的
                        Project2App.instance.mapManager.WithinUnitBounds(m_Index) &&
                        !Project2App.instance.mapManager.IsCursorInsideHUD() &&
                        !GUIHUD.instance.EatInput())
                    {
                        Project2App.instance.mapManager.SetMovingBuildingGUID(Project2App.instance.mapManager.GetNewUnitGUID());
                        Project2App.instance.mapManager.SetMoveLock(false);
                        // Storing main-tile index minus pressed index keeps the grabbed point at
                        // the same place relative to the unit while it is dragged.
                        Project2App.instance.mapManager.m_SelectingToMainPartOffset = Project2App.instance.mapManager.GetMovingTileIndex() - m_Index;
                    }
                    // Dragging an already selected unit starts a move straight away, unless
                    // something is already moving, deploy mode is on or the HUD is taking input.
                    if (mainTile.m_IsOnSelect &&
                        Project2App.instance.mapManager.GetMovingBuildingGUID() == -1 &&
                        !Project2App.instance.mapManager.IsDeployMode() &&
                        !Project2App.instance.mapManager.IsCursorInsideHUD() &&
                        !GUIHUD.instance.EatInput())
                    {
                        if (m_Type != ENUM_UnitType.ENUM_UnitType_Road)
                        {
                            // An active resource icon is triggered before the move starts.
                            if (C_RoleDataEx.IsBuildingUnit(m_Type) &&
                                m_MainPartTile.m_Layer1.GetComponent<Building>().IsResourceIconActive())
                            {
                                m_MainPartTile.m_Layer1.GetComponent<Building>().OnClickResourceIcon(null);
                            }

                            //建物搬移功能
                            if (BeginMove())
                            {
                                Project2App.instance.mapManager.SetMoveLock(false);//表示在這次的瞬間搬移後可移動
                                                                                   //和搬移計算圖塊座標偏差的地方
                                Project2App.instance.mapManager.m_SelectingToMainPartOffset = Project2App.instance.mapManager.GetMovingTileIndex() - m_Index;
                            }
                        }
                        else
                        {
                            // Plain roads cannot be moved; only a road whose main tile carries a
                            // trap starts a trap move.
                            if (m_MainPartTile.GetTrapGUID() != -1)//如果是軍備點可以做搬動
                            {
                                if (BeginMove())
                                {
                                    Project2App.instance.mapManager.SetMoveLock(false);//表示在這次的瞬間搬移後可移動
                                                                                       //和搬移計算圖塊座標偏差的地方
                                    Project2App.instance.mapManager.m_SelectingToMainPartOffset = Project2App.instance.mapManager.GetMovingTileIndex() - m_Index;
                                }
                            }
                        }
                    }


                    //長按時 瞬間啟動強制點選模式的，有效的點也不設定為可移動
                    if (Time.time - m_MouseDownTime > 0.5f &&
                       (Project2App.instance.mapManager.GetOnSelectUnit() as Building) == null &&
                       (Project2App.instance.mapManager.GetOnSelectUnit() as Trap) == null &&
                        Project2App.instance.mapManager.GetNewUnitGUID() == -1)
                    {
                        //建物長按選中，並且啟動搬移
                        if (m_Type != ENUM_UnitType.ENUM_UnitType_Road ||
                            (m_Type == ENUM_UnitType.ENUM_UnitType_Road &&
                            m_MainPartTile.GetTrapGUID() != -1))//如果是軍備點可以做選取
                        {
                            //表示有效點
                            if (!Project2App.instance.mapManager.IsCursorInsideHUD() &&
                                !GUIHUD.instance.EatInput() &&
                            m_Type != ENUM_UnitType.ENUM_UnitType_Null && m_Type != ENUM_UnitType.ENUM_UnitType_Landform)
                            {
                                //檢查長按過程中有沒有移動


                                if (m_MouseDownX == (int)Input.mousePosition.x)
                                    if (m_MouseDownY == (int)Input.mousePosition.y)
                                    {

                                        // This point is reached after a hold of more than 0.5 s
                                        // with nothing selected and no new unit pending, on a
                                        // valid unit tile, with the cursor still on the exact
                                        // press pixel. Any drift cancels the long press.
                                        if (m_Type != ENUM_UnitType.ENUM_UnitType_Road &&
                                            C_RoleDataEx.IsBuildingUnit(m_Type) &&
                                            m_MainPartTile.m_Layer1.GetComponent<Building>().IsResourceIconActive())
                                        {
                                            m_MainPartTile.m_Layer1.GetComponent<Building>().OnClickResourceIcon(null);
                                        }

                                        // The long press selects the unit first, so BeginMove
                                        // starts from a selected state, the same as a drag on an
                                        // already selected unit.
                                        OnSelect();


                                        // BeginMove returns false for CantEdit templates. In that
                                        // case the unit stays selected, and the move lock and
                                        // offset are left unchanged.
                                        if (BeginMove())
                                        {
                                            Project2App.instance.mapManager.SetMoveLock(false);//表示在這次的瞬間搬移後可移動
                                                                                               //和搬移計算圖塊座標偏差的地方
                                            Project2App.instance.mapManager.m_SelectingToMainPartOffset = Project2App.instance.mapManager.GetMovingTileIndex() - m_Index;

                                        }
                                    }
                            }
                        }
                    }

                    //判定搬動建築物在過去mousedown後不會超出界線的地方
                    if (!Project2App.instance.mapManager.GetMoveLock())//判定現在不能搬動
                    {
                        //根據偏差座標，更新新的定位。
                        Tile TileNewPos = Project2App.instance.mapManager.GetTile(m_Index + Project2App.instance.mapManager.m_SelectingToMainPartOffset);
                        // The target is this index plus the stored offset. When that index has no
                        // tile, the moving object stays where it was this frame.
                        if (TileNewPos)
                        {
                            // The moving object is updated to the target first, then placement is
                            // checked there. Buildings also go into their moving state, while
                            // traps use the trap placement check.
                            Project2App.instance.mapManager.UpdateMovingBuilding(TileNewPos.m_Index);//更新被搬動的物件型態
                            if (!Project2App.instance.mapManager.IsMovingTrap)
                            {
                                Project2App.instance.mapManager.CanPlacement(TileNewPos.m_Index, true);
                                //指示要移動的物件更新移動狀態(初步判斷)
                                Project2App.instance.mapManager.m_MovingBuilding.GetComponent<Building>().IsMoving = true;
                            }
                            else
                            {
                                Project2App.instance.mapManager.CanPlacementTrap(TileNewPos.m_Index, true);
                            }
                        }
                    }
                }
            }
            return true;
        }
        return false;
    }



    /// <summary>
    /// Called for each tile of a unit's footprint with the same main object. Only the tile that is
    /// the main object builds Layer1 (and Layer0 for buildings). Every tile gets the type and IDs.
    /// </summary>
    public void PlaceUnit(int unitGUID, int templeteID, GameObject main, ENUM_UnitType type)
    {
        //初始化共通部分
        m_Type = type;
        // The unit template is read once here and used for sprites, footprint size and CantEdit.
        // For roads, the sprite is picked from the template ID after the neighbour mask adjusts
        // it.
        S_Unit_Tmp data = GameDataDB.UnitDB.GetData(templeteID);

        //Road有特別的單一lv2圖，其餘的根據種類決定最底是5個habit底圖或海底圖
        //子單位都是無底圖

        if (type == ENUM_UnitType.ENUM_UnitType_Road)
        {
            //以ID放置單位第一層
            if (main == gameObject)//主體的時候放置圖片
            {
                //檢視上下左右都1格位置
                Tile temptile;
                string roadstr = string.Empty;
                string temp;
                //檢查是否有鄰近道路，有的話則順便請那區連道路刷新型態
                temptile = Project2App.instance.mapManager.GetTile(m_x - 2, m_y);
                // Neighbours are checked in the order x-2, y+2, x+2, y-2, and each adds one digit
                // to the mask. Every road neighbour found is also told to recompute its own mask,
                // since this new road changes its connections.
                if (temptile != null && temptile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
                {
                    roadstr += "1";
                    // UpdateRoadConnect only reads its neighbours and never calls back into them,
                    // so this one-level refresh cannot recurse.
                    temptile.UpdateRoadConnect();
                }
                else
                    roadstr += "0";
                temptile = Project2App.instance.mapManager.GetTile(m_x, m_y + 2);
                if (temptile != null && temptile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
                {
                    roadstr += "1";
                    temptile.UpdateRoadConnect();
                }
                else
                    roadstr += "0";
                temptile = Project2App.instance.mapManager.GetTile(m_x + 2, m_y);
                if (temptile != null && temptile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
                {
                    roadstr += "1";
                    temptile.UpdateRoadConnect();
                }
                else
                    roadstr += "0";
                temptile = Project2App.instance.mapManager.GetTile(m_x, m_y - 2);
                if (temptile != null && temptile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
                {
                    roadstr += "1";
                    temptile.UpdateRoadConnect();
                }
                else
                    roadstr += "0";

                if (roadstr != "0000")//表示他有別的東西互連
                {
                    // The first three digits of the template are kept and the mask replaces the
                    // rest. For example, 2001010 with a road only at y+2 gives mask 0100 and
                    // template 2000100. When there are no neighbours, the template ID passed in is
                    // kept.
                    temp = templeteID.ToString().Substring(0, 3) + roadstr;
                    templeteID = Convert.ToInt32(temp);
                }

                // During a move, the road object already being dragged becomes Layer1 again.
                // Otherwise any old Layer1 is destroyed and a new road object is made from the
                // shared road prefab.
                if (Project2App.instance.mapManager.IsBuildingMoving())//轉移模式
                {
                    m_Layer1 = Project2App.instance.mapManager.m_MovingBuilding;
                }
                else//建造模式
                {
                    //如果存在Layer1 刪除舊的
                    Destroy(m_Layer1);
                    m_Layer1 = null;
                    m_Layer1 = Instantiate(Project2App.instance.mapManager.m_RoadTileResObj) as GameObject;
                }

                // Alpha goes back to 1 because the same prefab is shown at 0.7 alpha for fake
                // roads.
                m_Layer1Sprite = m_Layer1.GetComponent<tk2dSprite>();
                string UnitResID = GameDataDB.UnitDB.GetData(templeteID).UnitResID;
                m_Layer1Sprite.SetSprite(UnitResID);
                m_Layer1Sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);//顏色修正

                m_Layer1.transform.parent = transform;
                m_Layer1.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                // Roads report a top Z 0.1 in front of their sprite.
                m_OnTopZ = m_Layer1.transform.position.z - 0.1f;

            }

            //遙控器部分
            if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage ||
                Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Visit)
            {
                // Every road tile in Manage or Visit mode gets a hidden deploy marker. It sits 24
                // units up in local space, and its world z is 0.0001 in front of the main object's
                // z.
                m_DeployMarker = Instantiate(Project2App.instance.mapManager.m_DeployMarkerPrefab) as GameObject;
                m_DeployMarker.transform.parent = transform;
                m_DeployMarker.transform.localPosition = new Vector3(0.0f, 24.0f, 0.0f);
                m_DeployMarker.transform.position = new Vector3(m_DeployMarker.transform.position.x,
                                                                m_DeployMarker.transform.position.y,
                                                                main.transform.position.z - 0.0001f);
                m_DeployMarker.SetActive(false);
            }

        }
        else if (C_RoleDataEx.IsBuildingUnit(type) || type == ENUM_UnitType.ENUM_UnitType_Deco)
        {
            //以ID放置單位第一層
            if (main == gameObject)//主體的時候放置圖片
            {
                // A moved building keeps its GameObject and components. It is only told its new
                // tile, and workers are notified to rework.
                if (Project2App.instance.mapManager.IsBuildingMoving())//轉移模式
                {
                    m_Layer1 = Project2App.instance.mapManager.m_MovingBuilding;
                    Building mbtmp = m_Layer1.GetComponent<Building>() as Building;
                    mbtmp.LocatedTile = this;
                    Project2App.instance.mapManager.AgentManager.NotifyWorkerReWork(mbtmp);
                }
                else//建造模式
                {
                    StringBuilder sbUnitName = new StringBuilder();
                    // The object name is built from the template's English name and the GUID, e.g.
                    // Name_EN Farm with GUID 12 gives Unit_Farm12.
                    m_Layer1 = Instantiate(Project2App.instance.mapManager.m_BuildingTileResObj) as GameObject;

                    sbUnitName.Append("Unit_");
                    sbUnitName.Append(data.Name_EN);
                    sbUnitName.Append(unitGUID.ToString());
                    m_Layer1.name = sbUnitName.ToString();

                    tk2dSpriteAnimator udSprite = m_Layer1.GetComponent<tk2dSpriteAnimator>();
                    if (udSprite != null && data.UnitResID != null)
                    {
                        // Decorations and other buildings use different animator setup helpers.
                        // Setup is skipped when the prefab has no animator or the template has no
                        // resource ID.
                        if (data.Type == ENUM_UnitType.ENUM_UnitType_Deco)
                        {
                            SpriteHelper.SetDecorationSpriteAnimator(udSprite, data.UnitResID);
                        }
                        else
                        {
                            SpriteHelper.SetBuildingSpriteAnimator(udSprite, data.UnitResID);
                        }
                    }

                    // The component added depends on the type: Tower gets UnitTower, Bunker gets
                    // UnitBunker, a Castle with Attack above 0 gets UnitTower, and everything else
                    // gets Building. Each one is initialised with this tile as its location.
                    switch (m_Type)
                    {
                        case ENUM_UnitType.ENUM_UnitType_Tower:
                            {
                                m_Layer1.AddComponent("UnitTower");
                                m_Layer1.GetComponent<UnitTower>().Init(unitGUID, this, false);
                            }
                            break;

                        case ENUM_UnitType.ENUM_UnitType_Bunker://注意:這個的實際專用state只有8~10而已...其餘都是alert
                            {
                                m_Layer1.AddComponent("UnitBunker");
                                m_Layer1.GetComponent<UnitBunker>().Init(unitGUID, this, false);
                            }
                            break;

                        default:
                            {
                                if (m_Type == ENUM_UnitType.ENUM_UnitType_Castle && data.Attr.Attack > 0)
                                {
                                    m_Layer1.AddComponent("UnitTower");
                                    m_Layer1.GetComponent<UnitTower>().Init(unitGUID, this, false);   
                                }
                                else
                                {
                                    m_Layer1.AddComponent("Building");
                                    m_Layer1.GetComponent<Building>().Init(unitGUID, this, false);
                                }
                            }
                            break;
                    }

                }
                // After parenting, the world z comes from the unit's top edge. For y 480 and
                // SpaceY 2, the result is (480 + 48 − 10000) × 0.00001 − 0.1 = −0.19472, so depth
                // follows map height.
                m_Layer1.transform.parent = transform;
                //要考慮多型態比例問題
                m_Layer1.transform.position = new Vector3(transform.position.x, transform.position.y,
                    (transform.position.y + (data.SpaceY / 2 * 48) - 10000.0f) * 0.00001f - 0.1f);

                //habitat環境
                //建造模式，到真正建立單位的時候，才產生單位環境
                if (data.Type != ENUM_UnitType.ENUM_UnitType_Deco)
                {

                    // The ground layer is built for every non-decoration building, except on Event
                    // accounts, where only GUID 0 gets one. The account checked is the local role
                    // in Manage, the defending side in Combat and the host in Visit. Other modes
                    // build no ground layer.
                    switch (Project2App.instance.mapManager.GameMode)
                    {
                        case ENUM_GameMode.ENUM_GameMode_Manage:
                            {
                                //特選為活動的使用".EventTheme"，驗證江函示失敗的話就用自故障態
                                if (Project2App.instance.roleSystem.GetRoleData().accountData.accountType != ENUM_AccountType.ENUM_AccountType_Event)
                                    CreateLayer0(templeteID);
                                else if (unitGUID == 0)
                                {
                                    CreateLayer0(templeteID);
                                }
                            }
                            break;
                        case ENUM_GameMode.ENUM_GameMode_Combat:
                            {
                                if (Project2App.instance.combatManager.DefenseSideRoleData.accountData.accountType != ENUM_AccountType.ENUM_AccountType_Event)
                                {

                                    CreateLayer0(templeteID);
                                }
                                else if (unitGUID == 0)
                                {
                                    CreateLayer0(templeteID);
                                }
                            }
                            break;
                        case ENUM_GameMode.ENUM_GameMode_Visit:
                            {
                                if (Project2App.instance.m_VisitSystem.HostRoleData.accountData.accountType != ENUM_AccountType.ENUM_AccountType_Event)
                                {
                                    CreateLayer0(templeteID);
                                }
                                else if (unitGUID == 0)
                                {
                                    CreateLayer0(templeteID);
                                }
                            }
                            break;
                    }
                }

                // Buildings report their sprite's z as the top Z, with no extra offset.
                m_OnTopZ = m_Layer1.transform.position.z;
                // This runs after placement, so the road connection check sees the building at its
                // new tile.
                m_Layer1.GetComponent<Building>().CheckRoadConnect();
            }
        }



        //綁定屬性
        m_CantEdit = data.CantEdit;
        // These assignments run for every footprint tile, including sub-tiles that skipped all the
        // sprite work above. That is how each cell gets the shared GUID and its link to the main
        // tile.
        m_UnitGUID = unitGUID;
        m_TempleteID = templeteID;
        m_MainPart = main;
        // The main object must carry a Tile, because all later main-tile lookups go through this
        // reference.
        m_MainPartTile = m_MainPart.GetComponent<Tile>();
    }

    /// <summary>
    /// Builds this tile's ground sprite. It starts from the manager's clear-tile prefab. An Event
    /// account with an event template switches to that theme's prefab. Otherwise the sprite is
    /// chosen from the unit's footprint size.
    /// </summary>
    private void CreateLayer0(int templeteID)
    {
        GameObject prefab = null;
        bool isEventTheme = false;
        prefab = Project2App.instance.mapManager.GetClearTilePrefab();

        // In Manage or Visit mode the account type comes from the local role or the host. Any
        // other mode checks the combat defender instead.
        if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage || Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Visit)
        {

            ENUM_AccountType tmpTimeMA = ENUM_AccountType.ENUM_AccountType_Null;

            if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
                tmpTimeMA = Project2App.instance.roleSystem.GetRoleData().accountData.accountType;
            else
                tmpTimeMA = Project2App.instance.m_VisitSystem.HostRoleData.accountData.accountType;

            if (tmpTimeMA == ENUM_AccountType.ENUM_AccountType_Event)
            {
                //每回檢查switch*
                S_Event_Tmp tmpEventTmp = Project2App.instance.roleSystem.GetRoleData().GetEventTmp();
                if (tmpEventTmp != null)
                {
                    // The theme prefab path is built from the event theme name, e.g. theme Winter
                    // loads Prefabs/Tiles/WinterBaseTile.
                    prefab = Resources.Load("Prefabs/Tiles/" + tmpEventTmp.Theme + "BaseTile") as GameObject;
                }
                isEventTheme = true;
            }
        }
        else
        {
            if (Project2App.instance.combatManager.DefenseSideRoleData.accountData.accountType == ENUM_AccountType.ENUM_AccountType_Event)
            {
                S_Event_Tmp tmpEventTmp = Project2App.instance.combatManager.DefenseSideRoleData.GetEventTmp();
                if (tmpEventTmp != null)
                {
                    prefab = Resources.Load("Prefabs/Tiles/" + tmpEventTmp.Theme + "BaseTile") as GameObject;
                }
                isEventTheme = true;
            }
        }

        S_Unit_Tmp data = GameDataDB.UnitDB.GetData(templeteID);




        // The ground layer sits at the tile's own origin, while the building above it is offset by
        // its footprint height.
        m_Layer0 = Instantiate(prefab) as GameObject;
        m_Layer0.transform.parent = transform;
        m_Layer0.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

        // On Event accounts the sprite is never changed here, so the ground shows whatever sprite
        // the chosen prefab already has.
        if (!isEventTheme)// 特殊關卡與活動會用自己的圖
        {
            if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Combat && data.Type == ENUM_UnitType.ENUM_UnitType_Tower)
            {
                // The sprite name encodes the footprint. A 3×3 tower in Combat uses Defend_3x3,
                // and any other 3×3 unit uses Base_3x3.
                m_Layer0.GetComponent<tk2dSprite>().SetSprite("Defend_" + data.SpaceX.ToString() + "x" + data.SpaceY.ToString());
            }
            else
            {
                m_Layer0.GetComponent<tk2dSprite>().SetSprite("Base_" + data.SpaceX.ToString() + "x" + data.SpaceY.ToString());
            }
        }
    }

    /// <summary>
    /// Recomputes this road's mask and sprite after a neighbouring road changes. It uses the same
    /// neighbour order and template rule as PlaceUnit but does not notify neighbours.
    /// </summary>
    public void UpdateRoadConnect()
    {
        //靠近這區域的TILE也會直接變更Level*

        Tile temptile;
        string roadstr = string.Empty;
        string temp;
        //檢查是否有鄰近道路，有的話則順便請那區連道路刷新型態
        temptile = Project2App.instance.mapManager.GetTile(m_x - 2, m_y);
        if (temptile != null && temptile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
        {
            roadstr += "1";
        }
        else
            roadstr += "0";
        temptile = Project2App.instance.mapManager.GetTile(m_x, m_y + 2);
        if (temptile != null && temptile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
        {
            roadstr += "1";
        }
        else
            roadstr += "0";
        temptile = Project2App.instance.mapManager.GetTile(m_x + 2, m_y);
        if (temptile != null && temptile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
        {
            roadstr += "1";
        }
        else
            roadstr += "0";
        temptile = Project2App.instance.mapManager.GetTile(m_x, m_y - 2);
        if (temptile != null && temptile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
        {
            roadstr += "1";
        }
        else
            roadstr += "0";

        // When the mask is 0000, the template, sprite and sub-tile GUIDs are all left unchanged.
        if (roadstr != "0000")//表示他有別的東西互連
        {
            temp = m_TempleteID.ToString().Substring(0, 3) + roadstr;
            // The stored template is updated, so the next recomputation starts from the new ID;
            // only its first three digits are reused.
            m_TempleteID = Convert.ToInt32(temp);

            string UnitResID = GameDataDB.UnitDB.GetData(m_TempleteID).UnitResID;
            m_Layer1Sprite.SetSprite(UnitResID);
            m_Layer1Sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

            // The tiles at (x-1,y), (x,y-1) and (x-1,y-1) are given this road's GUID.
            Project2App.instance.mapManager.GetTile(m_x - 1, m_y).SetUnitID(m_UnitGUID);
            Project2App.instance.mapManager.GetTile(m_x, m_y - 1).SetUnitID(m_UnitGUID);
            Project2App.instance.mapManager.GetTile(m_x - 1, m_y - 1).SetUnitID(m_UnitGUID);
        }

    }

    /// <summary>
    /// Shows a translucent preview road on Layer8 from temporary-road data, without changing this
    /// tile's type or IDs. It returns the template ID chosen for the preview.
    /// </summary>
    public int PlaceFakeRoad()
    {
        //檢視上下左右都1格位置
        string roadstr = string.Empty;
        //檢查是否有鄰近道路，有的話則順便請那區連道路刷新型態
        if (Project2App.instance.mapManager.IsTempRoadExist(m_x - 2, m_y))
        {
            roadstr += "1";
            // Neighbouring temporary roads redraw their previews so they connect to this new one.
            Project2App.instance.mapManager.GetTile(m_x - 2, m_y).UpdateFakeRoadConnect();
        }
        else
            roadstr += "0";
        if (Project2App.instance.mapManager.IsTempRoadExist(m_x, m_y + 2))
        {
            roadstr += "1";
            Project2App.instance.mapManager.GetTile(m_x, m_y + 2).UpdateFakeRoadConnect();
        }
        else
            roadstr += "0";
        if (Project2App.instance.mapManager.IsTempRoadExist(m_x + 2, m_y))
        {
            roadstr += "1";
            Project2App.instance.mapManager.GetTile(m_x + 2, m_y).UpdateFakeRoadConnect();
        }
        else
            roadstr += "0";
        if (Project2App.instance.mapManager.IsTempRoadExist(m_x, m_y - 2))
        {
            roadstr += "1";
            Project2App.instance.mapManager.GetTile(m_x, m_y - 2).UpdateFakeRoadConnect();
        }
        else
            roadstr += "0";


        int templeteID;
        if (roadstr != "0000")//表示他有別的東西互連
        {
            // Preview templates always use the prefix 200. For example, temporary roads at x-2 and
            // x+2 give mask 1010, so the template is 2001010. With no neighbours the code also
            // picks 2001010.
            templeteID = Convert.ToInt32("200" + roadstr);
        }
        else
            templeteID = 2001010;

        //--到這邊已經有決定route的templeteID，放第二層的圖上去就好~

        //建造模式
        m_Layer8 = Instantiate(Project2App.instance.mapManager.m_RoadTileResObj) as GameObject;

        tk2dSprite sprite8 = m_Layer8.GetComponent<tk2dSprite>();

        string UnitResID = GameDataDB.UnitDB.GetData(templeteID).UnitResID;
        sprite8.SetSprite(UnitResID);
        // An alpha of 0.7 keeps the preview visibly different from finished roads, which PlaceUnit
        // sets back to full alpha.
        sprite8.color = new Color(1.0f, 1.0f, 1.0f, 0.7f);

        m_Layer8.transform.parent = transform;
        m_Layer8.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

        return templeteID;
    }

    /// <summary>
    /// Redraws this tile's road for the current temporary-road neighbours. A preview on Layer8 uses
    /// prefix 200; a finished road keeps its own template prefix on Layer1.
    /// </summary>
    public void UpdateFakeRoadConnect()
    {
        //靠近這區域的TILE也會直接變更Level*

        //檢視上下左右都1格位置
        string roadstr= string.Empty;
        //檢查是否有鄰近道路，有的話則順便請那區連道路刷新型態
        if (Project2App.instance.mapManager.IsTempRoadExist((uint)m_x - 2, m_y))
            roadstr += "1";
        else
            roadstr += "0";
        if (Project2App.instance.mapManager.IsTempRoadExist((uint)m_x, m_y + 2))
            roadstr += "1";
        else
            roadstr += "0";
        if (Project2App.instance.mapManager.IsTempRoadExist((uint)m_x + 2, m_y))
            roadstr += "1";
        else
            roadstr += "0";
        if (Project2App.instance.mapManager.IsTempRoadExist((uint)m_x, m_y - 2))
            roadstr += "1";
        else
            roadstr += "0";

        // With mask 0000 nothing is redrawn, so the previous sprite stays.
        if (roadstr != "0000")//表示他有別的東西互連
        {
            int templeteID;
            if (m_Layer8 != null)//路建中的路
            {
                templeteID = Convert.ToInt32("200" + roadstr);
                tk2dSprite sprite = m_Layer8.GetComponent<tk2dSprite>();
                string UnitResID = GameDataDB.UnitDB.GetData(templeteID).UnitResID;
                sprite.SetSprite(UnitResID);
                sprite.color = new Color(1.0f, 1.0f, 1.0f, 0.7f);
            }
            else//已完成的路
            {
                // The new template is used only to pick the sprite. Unlike UpdateRoadConnect,
                // m_TempleteID is not overwritten here.
                templeteID = Convert.ToInt32(m_TempleteID.ToString().Substring(0, 3) + roadstr);

                string UnitResID = GameDataDB.UnitDB.GetData(templeteID).UnitResID;
                m_Layer1Sprite.SetSprite(UnitResID);
                m_Layer1Sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }
        }

    }

    /// <summary>
    /// Resets this tile alone to empty landform, destroying its Layer1 and Layer0. Trap, marker,
    /// preview, debug and deploy-marker objects stay as they are.
    /// </summary>
    public void ClearUnit()
    {
        m_Type = ENUM_UnitType.ENUM_UnitType_Landform;

        if (m_Layer1 != null)
        {
            Destroy(m_Layer1);
            m_Layer1 = null;
        }

        if (m_Layer0 != null)
        {
            Destroy(m_Layer0);
            m_Layer0 = null;
        }

        m_UnitGUID = -1;
        m_TempleteID = -1;
        m_TrapGUID = -1;
        m_TrapTempleteID = -1;

        m_MainPart = null;
        m_MainPartTile = null;
        m_IsOnSelect = false;

    }

    public void OnSelect()
    {
        // The unit to select is the Building on the main tile's Layer1 when there is no trap, and
        // the Trap on Layer2 when there is one. Selecting the unit that is already selected does
        // nothing.
        Unit curSelect = Project2App.instance.mapManager.GetOnSelectUnit();
        Unit tmp;
        //軍備點統一性處理
        if(m_MainPartTile.GetTrapGUID()==-1)
            tmp = m_MainPartTile.m_Layer1.GetComponent<Building>();
        else
            tmp = m_MainPartTile.m_Layer2.GetComponent<Trap>();
        if (curSelect == tmp)
            return;

        if (m_MainPartTile.GetTrapGUID() == -1)
        {
            Building building = tmp as Building;
            // In Manage mode destroyed buildings cannot be selected. Tiles whose Layer1 has no
            // Building component cannot be selected in any mode.
            if ((building == null) ||
                (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage &&
                building.State == ENUM_BuildingState.ENUM_BuildingState_Destroyed))
                return;
        }

        // The previous selection is cleared through its own DeSelect and then this tile's
        // DeSelect, so the selector and the manager's selection are reset before the new unit is
        // selected.
        if (curSelect != null)
        {
            if (curSelect as Building)
            {
                (curSelect as Building).DeSelect();
            }
            else if (curSelect as Trap)
            {
                (curSelect as Trap).DeSelect();
            }
            else
                curSelect.DeSelect();
            DeSelect();
        }

        // Only the building path registers the unit with SetOnSelectUnit here. The trap path calls
        // only Trap.OnSelect.
        if (tmp != null && tmp != curSelect)
        {
            //軍備點的統一化處裡
            if (m_MainPartTile.GetTrapGUID() == -1)
            {
                (tmp as Building).OnSelect();
                Project2App.instance.mapManager.SetOnSelectUnit(tmp as Building);
            }
            else
                (tmp as Trap).OnSelect();
            if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
            {
                if (m_MainPartTile.GetTrapGUID() == -1)
                {
                    S_Unit_Tmp data = GameDataDB.UnitDB.GetData(m_TempleteID);
                    // The selector stays hidden for CantEdit templates, and for GUID 0 outside
                    // road edit mode.
                    if (data.CantEdit == 1 ||
                        (!Project2App.instance.mapManager.RoadEditMode && m_UnitGUID == 0))
                        m_TileSelector.SetActive(false);
                    else
                    {
                        //暫時把選取器這個東西修改成這樣//應該要自己成為 LayerX?
                        if (!Project2App.instance.mapManager.IsDeployMode())
                        {
                            m_TileSelector.SetActive(true);
                        }

                        // The selector is sized by footprint width and lifted half the footprint
                        // height. For SpaceY 3 that is 3 / 2.0 × 48 = 72 units, with z 0.0001
                        // behind Layer1.
                        m_TileSelector.GetComponent<TileSelector>().SetSelector(data.SpaceX);
                        // The selector is anchored on the ground layer when there is one, and on
                        // the building sprite otherwise.
                        if (m_MainPartTile.m_Layer0 != null)
                        {
                            m_TileSelector.transform.position = new Vector3(
                                    m_MainPartTile.m_Layer0.transform.position.x,
                                        m_MainPartTile.m_Layer0.transform.position.y + data.SpaceY / 2.0f * 48.0f,
                                            m_MainPartTile.m_Layer1.transform.position.z + 0.0001f);
                        }
                        else
                        {
                            m_TileSelector.transform.position = new Vector3(
                                    m_MainPartTile.m_Layer1.transform.position.x,
                                        m_MainPartTile.m_Layer1.transform.position.y + data.SpaceY / 2.0f * 48.0f,
                                            m_MainPartTile.m_Layer1.transform.position.z + 0.0001f);
                        }
                    }
                }
                //軍備點的統一化處裡
                else
                {
                    //暫時把選取器這個東西修改成這樣//應該要自己成為 LayerX?
                    m_TileSelector.SetActive(true);
                    // Trap selectors always use size 2 and a lift of 48 units above Layer2.
                    m_TileSelector.GetComponent<TileSelector>().SetSelector(2);
                    m_TileSelector.transform.position = new Vector3(
                            m_MainPartTile.m_Layer2.transform.position.x,
                                m_MainPartTile.m_Layer2.transform.position.y + 1.0f  * 48.0f,
                                    m_MainPartTile.m_Layer2.transform.position.z + 0.0001f);

                }
            }


            // Only the main tile's flag is set. The drag check reads it through the main tile, so
            // any cell of the footprint counts as selected.
            m_MainPartTile.m_IsOnSelect = true;

            // Main index minus clicked index is positive, since the main tile has the highest
            // index in its footprint (see Clear). For example, main 500 clicked at 435 gives 65.
            // The drag code adds this offset back.
            Project2App.instance.mapManager.m_SelectingToMainPartOffset = m_MainPartTile.GetIndex() - m_Index;
        }
    }

    /// <summary>
    /// Clears whichever unit the manager holds as selected and then empties the selection.
    /// Map-expansion tiles use the base Unit path, while other tiles try the Building path first
    /// and then the Trap path.
    /// </summary>
    public void DeSelect()
    {
        //選取顯視關閉
        if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
        {
            m_TileSelector.SetActive(false);
        }

        if (m_Type == ENUM_UnitType.ENUM_UnitType_MapExpand)
        {
            //膨脹單位的話那個驅唯一，其餘除錯
            Unit curSelect = Project2App.instance.mapManager.GetOnSelectUnit();
            if (curSelect != null)
            {
                //迭代主體與子體
                curSelect.DeSelect();
            }
            Project2App.instance.mapManager.SetOnSelectUnit(null);
        }
        else
        {
            //開始解開選取
            Building curSelect = Project2App.instance.mapManager.GetOnSelectUnit() as Building;
            if (curSelect != null)
            {
                //迭代主體與子體
                if (!curSelect.DeSelect())//有錯誤資料，檢查狀態是對的話...檢查失敗時
                {
                    // When a building refuses to deselect (its DeSelect returns false), deploy
                    // hold is turned off and the building's own tile selects it again.
                    Project2App.instance.mapManager.HoldDeployMode = false;
                    curSelect.LocatedTile.OnSelect();
                }
            }
            else
            {
                //軍備點的統一化
                Trap curTrap = Project2App.instance.mapManager.GetOnSelectUnit() as Trap;
                //迭代主體與子體
                if (curTrap != null)
                    curTrap.DeSelect();
            }
            // This runs after both branches, so the manager's selection is always empty when
            // DeSelect returns.
            Project2App.instance.mapManager.SetOnSelectUnit(null);
        }
    }

    /// <summary>
    /// Starts moving this tile's unit, or its trap if the main tile has one. The trap path always
    /// returns true. The building path returns false and changes nothing when the template is
    /// CantEdit.
    /// </summary>
    public bool BeginMove()
    {
        if (m_MainPartTile.GetTrapGUID() != -1)
        {
            Project2App.instance.mapManager.BeginMoveTrap(m_MainPartTile.m_Index, m_MainPartTile.m_TrapGUID,
                m_MainPartTile.m_TrapTempleteID, false);
            // The trap is handed to the manager first and then cleared without deletion, so its
            // GameObject survives. PlaceTrap reuses it as the moving object.
            m_MainPartTile.ClearTrap(false/*破壞Layer1*/);
        }
        else
        {
            // CantEdit is read from the local role's building data, looked up by this tile's GUID.
            // Sub-tiles share that GUID, so a press on any cell finds the same record.
            S_Unit_Tmp tmp_BD = GameDataDB.UnitDB.GetData(Project2App.instance.roleSystem.GetRoleData().buildingData[m_UnitGUID].tmpID);
            if (tmp_BD.CantEdit == 1)
            {
                return false;
            }

            Project2App.instance.mapManager.BeginMoveBuilding(m_MainPartTile.m_Index, m_MainPartTile.m_UnitGUID,
                m_MainPartTile.m_TempleteID, false);
            // Same order as for traps: register the move, then Clear(false). The Layer1 object
            // survives as the manager's moving building, and PlaceUnit picks it up again.
            m_MainPartTile.Clear(false/*破壞Layer1*/);
        }
        return true;
    }

    /// <summary>
    /// Empties a unit's whole footprint, starting from its main tile. Tile types go back to
    /// Landform, the sprite layers are dropped, and road neighbours are refreshed if the unit was a
    /// road. It returns true in every case.
    /// </summary>
    public bool Clear(bool bDelete)
    {
        S_Unit_Tmp data = GameDataDB.UnitDB.GetData(m_TempleteID);
        // The type is captured before the reset, because the road handling at the end depends on
        // the old type.
        ENUM_UnitType TempType = m_MainPartTile.GetTileType();
        //判斷要清除的範圍並且清除設置為habitat

        m_MainPartTile.SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);


        // The footprint extends from the main index toward lower indices: subtracting 1 steps one
        // row and subtracting MapSizeY steps one column. Sizes not listed here reset only the main
        // tile.
        switch (data.SpaceX.ToString() + "x" + data.SpaceY.ToString())
        {
            case "1x1":
                break;
            // For example, with MapSizeY 64 and main index 500, a 2×2 unit resets 500 (above),
            // 499, 436 and 435.
            case "2x2":
                //y增加方向往xy減少方向(右往左)(下往上)

                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - 1).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY()).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() - 1).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);

                break;
            case "3x3":
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - 1).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - 2).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY()).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() - 1).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() - 2).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 2).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 2 - 1).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 2 - 2).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                break;
            case "4x4":
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - 1).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - 2).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - 3).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY()).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() - 1).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() - 2).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() - 3).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 2).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 2 - 1).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 2 - 2).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 2 - 3).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 3).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 3 - 1).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 3 - 2).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 3 - 3).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                break;
            case "6x6":
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - 1).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - 2).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - 3).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - 4).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - 5).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY()).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() - 1).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() - 2).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() - 3).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() - 4).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() - 5).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);

                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 2).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 2 - 1).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 2 - 2).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 2 - 3).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 2 - 4).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 2 - 5).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);

                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 3).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 3 - 1).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 3 - 2).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 3 - 3).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 3 - 4).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 3 - 5).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);

                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 4).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 4 - 1).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 4 - 2).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 4 - 3).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 4 - 4).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 4 - 5).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);

                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 5).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 5 - 1).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 5 - 2).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 5 - 3).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 5 - 4).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                Project2App.instance.mapManager.GetTile(m_MainPartTile.m_Index - Project2App.instance.mapManager.MapSizeY() * 5 - 5).SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
                break;
        }



        // With bDelete false the object is not destroyed, but the main tile still drops its
        // reference, so a moving building is owned only by the manager.
        if (bDelete)
        {
            Destroy(m_MainPartTile.m_Layer1);
        }
        m_MainPartTile.m_Layer1 = null;

        //Layer1比較像主枝幹，Layer0 則是混合起來的結果，根基
        if (m_MainPartTile.m_Layer0 != null)
        {
            Destroy(m_MainPartTile.m_Layer0);
        }


        // When a road is removed, each remaining road neighbour recomputes its mask, and building
        // road connectivity is checked again. The road's deploy marker is also destroyed.
        if (TempType == ENUM_UnitType.ENUM_UnitType_Road)
        {
            m_MainPartTile.SetTileType(ENUM_UnitType.ENUM_UnitType_Landform);
            Tile temptile = Project2App.instance.mapManager.GetTile(m_MainPartTile.m_x - 2, m_MainPartTile.m_y);
            if (temptile != null && temptile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
                temptile.UpdateRoadConnect();
            temptile = Project2App.instance.mapManager.GetTile(m_MainPartTile.m_x, m_MainPartTile.m_y + 2);
            if (temptile != null && temptile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
                temptile.UpdateRoadConnect();
            temptile = Project2App.instance.mapManager.GetTile(m_MainPartTile.m_x + 2, m_MainPartTile.m_y);
            if (temptile != null && temptile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
                temptile.UpdateRoadConnect();
            temptile = Project2App.instance.mapManager.GetTile(m_MainPartTile.m_x, m_MainPartTile.m_y - 2);
            if (temptile != null && temptile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
                temptile.UpdateRoadConnect();

            Project2App.instance.mapManager.CheckBuildingRoadConnect();
            Destroy(m_DeployMarker);
        }

        //綁定屬性
        m_MainPartTile.m_UnitGUID = -1;
        m_MainPartTile.m_TempleteID = -1;
        m_MainPartTile.m_TrapGUID = -1;
        m_MainPartTile.m_TrapTempleteID = -1;
        m_MainPartTile.m_IsOnSelect = false;

        return true;
    }


    /// <summary>
    /// Creates the debug layer from the DebugMarkerTile prefab on first use and names it after the
    /// first sprite requested. Later calls only change the sprite.
    /// </summary>
    public void ShowDebugMarker(string spriteName)
    {
        if (m_Layer9 == null)
        {
            GameObject prefab = Resources.Load("Prefabs/Tiles/DebugMarkerTile") as GameObject;
            m_Layer9 = Instantiate(prefab) as GameObject;
            m_Layer9.transform.parent = transform;
            m_Layer9.name = spriteName;
        }

        tk2dSprite sprite = m_Layer9.GetComponent<tk2dSprite>() as tk2dSprite;
        sprite.transform.localPosition = new Vector3(0.0f, 0.0f, -0.2f);
        sprite.SetSprite(spriteName);
    }

    public void ClearDebugMarker()
    {
        Destroy(m_Layer9);
        m_Layer9 = null;
    }

    //這顆板子是定位用的
    public void ShowRoadLocatingMarker(bool isValid)
    {
        // Uses the same prefab as the debug layer, but on Layer7. The object's name doubles as the
        // sprite name, so the two marker names must exist as sprites.
        if (m_Layer7 == null)
        {
            GameObject prefab = Resources.Load("Prefabs/Tiles/DebugMarkerTile") as GameObject;
            m_Layer7 = Instantiate(prefab) as GameObject;
            m_Layer7.transform.parent = transform;
        }

        tk2dSprite sprite = m_Layer7.GetComponent<tk2dSprite>() as tk2dSprite;
        sprite.transform.localPosition = new Vector3(0.0f, 0.0f, -0.2f);
        if (isValid)
        {
            m_Layer7.name = "RoadLocatingMarkValid";
        }
        else
        {
            m_Layer7.name = "RoadLocatingMarkInvalid";
        }
        // The sprite is changed on every call, so one marker object can switch between valid and
        // invalid.
        sprite.SetSprite(m_Layer7.name);
    }

    public void ClearRoadLocatingMarker()
    {
        Destroy(m_Layer7);
        m_Layer7 = null;
    }

    public void ClearFakeRoad()
    {
        Destroy(m_Layer8);
        m_Layer8 = null;
    }

    public uint GetIndex()
    {
        return m_Index;
    }

    //單位類型功能
    public ENUM_UnitType GetTileType()
    {
        return m_Type;
    }

    public void SetTileType(ENUM_UnitType type)
    {
        m_Type = type;
    }

    public GameObject GetLayer0()
    {
        return m_Layer0;
    }

    public GameObject GetLayer1()
    {
        return m_Layer1;
    }

    public GameObject GetLayer2()
    {
        return m_Layer2;
    }

    //做範圍設定時，提高條件限制，並且在載入與初始化時，應被改為主要單位
    public bool IsMainPart()
    {
        // True only on the tile whose GameObject was passed as main to PlaceUnit or
        // PlaceArenaRoad.
        if (m_MainPart == this.gameObject)
            return true;
        return false;
    }

    public GameObject GetMainPart()
    {
        return m_MainPart;
    }

    public Tile GetMainPartTile()
    {
        return m_MainPartTile;
    }

    public int GetUnitGUID()
    {
        return m_UnitGUID;
    }

    public void SetUnitGUID(int guid)
    {
        m_UnitGUID = guid;
    }

    public int GetUnitTempleteID()
    {
        return m_TempleteID;
    }

    public uint GetX()
    {
        return m_x;
    }

    public uint GetY()
    {
        return m_y;
    }

    public float GetPosX()
    {
        return gameObject.transform.position.x;
    }

    public float GetPosY()
    {
        return gameObject.transform.position.y;
    }

    public GameObject GetLayer9()
    {
        return m_Layer9;
    }

    public GameObject GetDeployMarker()
    {
        return m_DeployMarker;
    }

    public void SetUnitID(int unitGUID)
    {
        m_UnitGUID = unitGUID;
    }

    /// <summary>
    /// Holds the z value computed by the placement methods, or whatever SetOnTopZ last wrote.
    /// </summary>
    public float GetOnTopZ()
    {
        return m_OnTopZ;
    }

    public void SetOnTopZ(float z)
    {
        m_OnTopZ = z;
    }

    public void SetMainPartTile(Tile tile)
    {
        m_MainPartTile = tile;
    }

    public void SetIsOnSelect(bool value)
    {
        m_IsOnSelect = value;
    }
    public void DelaySetRoadOccupied(float delay)
    {
        // Invoke looks up the method by name, so renaming SetRoadOccupied would silently stop this
        // delayed call.
        Invoke("SetRoadOccupied", delay);
    }

    /// <summary>
    /// Plays the occupation effect: it hides the road, spawns the effect 0.1 in front of it for 3
    /// seconds, marks the road occupied and plays a sound. After 0.7 s the road reappears with its
    /// occupied sprite.
    /// </summary>
    public void SetRoadOccupied()
    {
        m_Layer1.SetActive(false);

        GameObject roadOccupiedEffect = Instantiate(Project2App.instance.mapManager.m_RoadOccupiedEffect) as GameObject;
        roadOccupiedEffect.transform.position = new Vector3(m_Layer1.transform.position.x, m_Layer1.transform.position.y, m_Layer1.transform.position.z - 0.1f);
        Destroy(roadOccupiedEffect, 3);

        m_IsOccupied = true;

        // Like the call above, this relies on the method's exact name, ChageRoadOccupied.
        Invoke("ChageRoadOccupied", 0.7f);
        Project2App.PlaySoundEffectOneShotByGUID(20210);
    }
    public void ChageRoadOccupied()
    {
        m_Layer1.SetActive(true);
        // The current sprite's name is kept and looked up in the occupied collection, so that
        // collection must contain a definition with the same name for every road mask.
        m_Layer1Sprite.SetSprite(Project2App.instance.mapManager.m_RoadOccupied.Collection, m_Layer1Sprite.GetCurrentSpriteDef().name);
    }
    public bool IsRoadOccupied()
    {
        return m_IsOccupied;
    }

    /// <summary>
    /// Road building is allowed on any tile once guide 3 has been played. Before that it is allowed
    /// only on the tutorial tiles.
    /// </summary>
    private bool RoadTutorialCheck()
    {
        if (Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(3))
            return true;

        if (IsRoadTutorialTile(m_Index))
            return true;

        return false;
    }

    public static bool IsRoadTutorialTile(uint index)
    {
        // There are 16 fixed indices in four runs: 923–926, 929–932, 987–990 and 993–996.
        if (index == 923 || index == 924 || index == 925 || index == 926 ||
            index == 929 || index == 930 || index == 931 || index == 932 ||
            index == 987 || index == 988 || index == 989 || index == 990 ||
            index == 993 || index == 994 || index == 995 || index == 996)
            return true;
        else
            return false;
    }

    //競技場道路置入
    public void PlaceArenaRoad(int unitGUID, int templeteID, GameObject main, GameObject roadPrefab)
    {
        //綁定屬性
        m_Type = ENUM_UnitType.ENUM_UnitType_Road;
        // Arena roads are always marked uneditable and bound like PlaceUnit's result, but no
        // neighbour mask is computed. The template passed in decides the sprite directly.
        m_CantEdit = 1;
        m_UnitGUID = unitGUID;
        m_TempleteID = templeteID;
        m_MainPart = main;
        m_MainPartTile = m_MainPart.GetComponent<Tile>();


        //若GameObject 為mainpart
        if (main == gameObject)
        {
            // The road prefab comes from the caller instead of the manager's shared road object.
            m_Layer1 = Instantiate(roadPrefab) as GameObject;
            m_Layer1Sprite = m_Layer1.GetComponent<tk2dSprite>();
            string UnitResID = GameDataDB.UnitDB.GetData(templeteID).UnitResID;
            m_Layer1Sprite.SetSprite(UnitResID);
            m_Layer1.transform.parent = transform;
            m_Layer1.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

            m_OnTopZ = m_Layer1.transform.position.z - 0.1f;
        }
    }

    //放置軍備點陷阱用 傳入軍備點GUID
    public void PlaceTrap(int trapGUID)
    {
        // Puts a trap on this tile by GUID and reads its template from the manager's trap data. If
        // a trap move is in progress, the moving object is reused as Layer2; otherwise a new one
        // is built.
        m_TrapGUID = trapGUID;
        m_TrapTempleteID = Project2App.instance.mapManager.GetTrapData()[m_TrapGUID].tmpID;
        // Both checks are needed, because the manager's moving object can also be a building.
        if (Project2App.instance.mapManager.IsBuildingMoving() &&
            Project2App.instance.mapManager.IsMovingTrap)//轉移模式 這個條件代表要把軍備點搬過去。
        {
            m_Layer2 = Project2App.instance.mapManager.m_MovingBuilding;
            Trap mbtmp = m_Layer2.GetComponent<Trap>() as Trap;
            mbtmp.LocatedTile = this;
        }
        else//建造模式
        {
            // The new object is named Trap_ + English name + GUID. Its animator is set to the Idle
            // animation and stopped at once.
            S_Trap_Tmp data = GameDataDB.TrapDB.GetData(Project2App.instance.mapManager.GetTrapData()[trapGUID].tmpID);

            StringBuilder sbUnitName = new StringBuilder();
            m_Layer2 = Instantiate(Project2App.instance.mapManager.m_TrapTileResObj) as GameObject;

            sbUnitName.Append("Trap_");
            sbUnitName.Append(data.Name_EN);
            sbUnitName.Append(trapGUID.ToString());
            m_Layer2.name = sbUnitName.ToString();

            tk2dSpriteAnimator udSprite = m_Layer2.GetComponent<tk2dSpriteAnimator>();
            if (udSprite != null && data.UnitResID != null)
            {
                SpriteHelper.SetTrapSpriteAnimator(udSprite, data.UnitResID, "Idle");
                udSprite.Stop();
            }
            m_Layer2.AddComponent("Trap");
            m_Layer2.GetComponent<Trap>().Init(trapGUID, this);
        }
        m_Layer2.transform.parent = transform;
        // The trap is placed 0.0001 lower in z than Layer1, so this tile must already have a
        // Layer1 object, such as a road's main sprite.
        m_Layer2.transform.position = new Vector3(m_Layer1.transform.position.x, m_Layer1.transform.position.y, m_Layer1.transform.position.z - 0.0001f);
    }

    public void ClearTrap(bool bDelete)
    {
        // Trap data always lives on the main tile. With bDelete false the Layer2 object is kept
        // alive so a move can reuse it.
        if (bDelete && m_MainPartTile.m_Layer2 != null)
        {
            UnityEngine.Object.Destroy(m_MainPartTile.m_Layer2);
            m_MainPartTile.m_Layer2 = null;
        }
        //綁定屬性
        m_MainPartTile.m_TrapGUID = -1;
        // IDs and the selection flag are reset whether or not the object was destroyed.
        m_MainPartTile.m_TrapTempleteID = -1;
        m_MainPartTile.m_IsOnSelect = false;
    }

    /// <summary>
    /// 獲得這塊Tile 里的TrapGUID
    /// </summary>
    public int GetTrapGUID()
    {
        // Reads the main tile's trap GUID, so every cell of a footprint reports the same trap. It
        // needs m_MainPartTile to be set.
        return m_MainPartTile.m_TrapGUID;
    }
}
