/*
 * Sets up the map scene once the map has loaded, then drives per-frame map input and answers
 * placement queries. OnMapCreated prepares per-mode state: temporary road/building data, unit and
 * agent managers, menu popups, map-expansion graphics and buildings finished during combat. It
 * sets m_MapInitialed, which Update needs before manage-mode touches reach tiles. It also starts
 * the repeating CheckUIAnchorCreated and CheckUserGuide calls. Update pulses a moving building,
 * runs bunker-citizen dragging in deploy mode, routes touches to tiles unless LockInputMenuList
 * holds a menu, and commits road edits on release. IsClear and CanPlacement test whether a unit
 * footprint covers only landform tiles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
 
public partial class MapManager : MonoBehaviour {

    #region private function

    #region OnMapCreated
    /// <summary>
    /// Runs once the map is built and branches on m_GameMode; the shared tail (expansion graphics,
    /// scene cleanup, cameras, fade-in) runs for every mode.
    /// </summary>
    void OnMapCreated() {
        // Update needs this flag before it passes manage-mode touches to tiles, so it is set
        // before anything else here.
        m_MapInitialed = true;
        Project2App.instance.MapExpandTransferFlag = false;
        switch (this.m_GameMode) {
            case ENUM_GameMode.ENUM_GameMode_Manage: {
                    m_MapGrid.SetActive(false);

                    // Reset temporary data
                    m_RoadDataCopy = new Dictionary<int, S_RoadData>();
                    // The road and building copies, and the three road lists below, are rebuilt
                    // empty each time the manage map is created.
                    m_BuildingDataCopy = new Dictionary<int, S_BuildingData>();
                    // roadMaxCount is only the starting capacity of the three lists; they can
                    // still grow past it.
                    int roadMaxCount = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Road);
                    m_TempRoads = new List<S_RoadData>(roadMaxCount);
                    m_RoadLocatingMarkerIndices = new List<uint>(roadMaxCount);
                    m_NewRoads = new List<S_RoadData>(roadMaxCount);

                    //-- 01_UnitDeploy
                    m_UnitManager = this.gameObject.GetComponent<UnitManager>();
                    // m_UnitManager must be set before input starts, since Update calls its
                    // IsOnResourceIcon on manage-mode presses.
                    m_UnitManager.Initialize();                    

                    // Agent initialize
                    GetCastleDoorAndEntry();
                    // Visit mode runs the same door, teleport and agent setup; only manage mode
                    // adds player tourists and the ronin.
                    CheckRoadTeleportConnect();

                    m_AgentManager.Initialize();
                    m_AgentManager.UpdateAllCitizens();
                    m_AgentManager.UpdateAllWorkers();
                    m_AgentManager.InitAllTourists();
                    m_AgentManager.InitAllPlayerTourist();
                    m_AgentManager.InitRonin();

                    // The rank/guild popups below open only after the state switch to MainState.
                    Project2App.instance.ChangeState("MainState");

                    // Polls every 0.5 s after an initial 0.5 s delay; CheckUIAnchorCreated cancels
                    // itself once it has acted.
                    InvokeRepeating("CheckUIAnchorCreated", 0.5f, 0.5f);
                    // Starts 0.01 s after map creation and then repeats every second.
                    InvokeRepeating("CheckUserGuide", 0.01f, 1.0f);
                    Singleton<GUIMessageUnderBar>.instance.isEnable = true;

                    Mit2DUtility.CheckNewGachaItemmallActivity();
                    Project2App.instance.FacebookSys.RequestPlayedFriendsCount();

                    //-- VisitFlag 可能为其他玩家的拜访关卡, 此时要立刻拜访指定面版
                    if (Project2App.instance.m_VisitSystem.VisitToManageFlag) {
                        //-- 拜访标志完成
                        Project2App.instance.m_VisitSystem.VisitToManageFlag = false;

                        //-- 判断拜访目标
                        if (Project2App.instance.m_VisitSystem.m_VisitFrom == ENUM_VISIT_FROM.RANK) {
                            // Reopens the rank menu on the tab index stored by the visit system.
                            Singleton<GUIRankMenu>.instance.m_ToggleButtonGroupTag.SelectedIndex = Project2App.instance.m_VisitSystem.m_TagIndex;
                            Singleton<GUIRankMenu>.instance.OpenEX();
                        }
                        else if (Project2App.instance.m_VisitSystem.m_VisitFrom == ENUM_VISIT_FROM.GUILD) {
                            //-- 同工会的各个目标
                            if (Project2App.instance.m_VisitSystem.m_TagIndex == 0) {
                                // Tab index 0 means the visitor's own guild: the member list is
                                // built only if it does not exist yet, then the stored guild's
                                // detail is shown.
                                Singleton<GUIGuildMenu>.instance.m_ToggleButtonGroupTag.SelectedIndex = 0;
                                if (!Singleton<GUIGuildMenu>.instance.m_GuildDetail.m_MemberListController.m_Created) {
                                    Singleton<GUIGuildMenu>.instance.m_GuildDetail.m_MemberListController.CreateListGraphics();
                                }
                                Singleton<GUIGuildMenu>.instance.ShowGuildDetail(Project2App.instance.m_VisitSystem.m_GuildBaseData);
                            }

                            // The guild menu opens for every tab index; only tab 0 gets the detail
                            // panel first.
                            Singleton<GUIGuildMenu>.instance.OpenEX();
                        }
                    }

                    break;
                }
            // In combat the combat manager takes over map setup, and no temporary road data or
            // agents are created.
            case ENUM_GameMode.ENUM_GameMode_Combat: {
                    m_CombatManager = Project2App.instance.combatManager;
                    m_CombatManager.OnMapCreated();
                    Project2App.instance.EnteredCombatScene = true;

                    Project2App.instance.ChangeState("FightState");


                    // The camera target moves with the defender's expansion level: 70 units right
                    // and 48 units down per level above 1. Level 1 gives (140, 580); level 3 gives
                    // (280, 484).
                    int expLv = Project2App.instance.combatManager.DefenseSideRoleData.baseRoleData.mapExpandLv;
                    Mit2DCamera.MoveTo(
                        140 + 70 * (expLv - 1),
                        580 - 48 * (expLv - 1),
                        0.0f,
                        null);

                    break;
                }

            // Visit mode leaves the temporary road/building data unset and opens no popups.
            case ENUM_GameMode.ENUM_GameMode_Visit: {
                        m_MapGrid.SetActive(false);

                        // Unit manager from the same GameObject, as in manage mode.
                        m_UnitManager = this.gameObject.GetComponent<UnitManager>();
                        m_UnitManager.Initialize();

                        // Agent initialize
                        GetCastleDoorAndEntry();
                        CheckRoadTeleportConnect();

                        m_AgentManager.Initialize();
                        m_AgentManager.UpdateAllCitizens();
                        m_AgentManager.UpdateAllWorkers();
                        m_AgentManager.InitAllTourists();

                        Project2App.instance.ChangeState("MainState");
                        break;
                    }
        }

        //-- MapExpand
        this.m_MapExpandGraphics = new GameObject[5] {
            GameObject.Find("MapExpand").transform.Find("MapExpand_lv2").gameObject,
            GameObject.Find("MapExpand").transform.Find("MapExpand_lv3").gameObject,
            GameObject.Find("MapExpand").transform.Find("MapExpand_lv4").gameObject,
            GameObject.Find("MapExpand").transform.Find("MapExpand_lv5").gameObject,
            GameObject.Find("MapExpand").transform.Find("MapExpand_lv6").gameObject
        };
        // The five expansion graphics for levels 2–6 are looked up by name in every mode. Each
        // lookup chains .transform and .gameObject, so a missing object throws here.
        UpdateMapExpand();

        // 战斗中完成的建筑
        if (this.m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage && Project2App.instance.BuildingCompleteDuringCombat.Count > 0) {
            // Applies construction or upgrade completions that happened while the player was in
            // combat. Each recorded ID is looked up. A building still constructing gets
            // BuildingComplete; one upgrading gets UpgradeComplete. Missing buildings and
            // buildings in other states are skipped.
            for (int i = 0; i < Project2App.instance.BuildingCompleteDuringCombat.Count; i++) {
                Building building = Project2App.instance.mapManager.FindBuilding(Project2App.instance.BuildingCompleteDuringCombat[i]);
                if (building != null) {
                    if (building.State == ENUM_BuildingState.ENUM_BuildingState_Constructing) {
                        building.BuildingComplete();
                    }
                    else if (building.State == ENUM_BuildingState.ENUM_BuildingState_Upgrade) {
                        building.UpgradeComplete();
                    }
                }
            }
            // Cleared so the completions are not replayed on the next manage-map load; other modes
            // leave the list intact.
            Project2App.instance.BuildingCompleteDuringCombat.Clear();
        }

        // 清理未使用的场景对象
        GameObject tk2dCamera = GameObject.Find("tk2dCamera");
        // Destroys the scene's own tk2dCamera and GUI objects if present, before the app-wide
        // cameras are switched on.
        if (tk2dCamera != null) { DestroyObject(tk2dCamera); }
        GameObject gui = GameObject.Find("GUI");
        if (gui != null) { DestroyObject(GameObject.Find("GUI")); }

        // 激活摄像机
        Project2App.instance.mit2DSystem.GetMainCameraObject().SetActive(true);
        // Main and GUI cameras come from mit2DSystem and are enabled after the scene copies are
        // gone.
        Project2App.instance.mit2DSystem.GetGUICameraObject().SetActive(true);

        // Drops the static login GUI reference so the login screen can be collected by the
        // GC.Collect call that follows.
        GUILogin.instance = null; // 清空静态对象

        // 通知Mono垃圾回收
        System.GC.Collect();

        // The fade-in runs last, after mode setup, cleanup and camera activation.
        SceneFadeIn();
    }

    /// <summary>
    /// Polled every 0.5 s from manage mode. ServerCheckRedo runs on every poll. If this is not a
    /// first login and no ad is due, it cancels at once and enters the manage display. Otherwise it
    /// waits until the HUD middle-centre anchor exists, then shows ads or the login reward, and
    /// cancels.
    /// </summary>
    void CheckUIAnchorCreated(){
        Project2App.instance.itemmallSystem.ServerCheckRedo();

        // showAd decides whether the ad branch can run, though first login alone also leads into
        // the anchor wait.
        var showAd = Mit2DUtility.CheckIfShowAd();
        if (Project2App.instance.m_firstLogin || showAd) {
            if (GUIHUD.instance.m_MiddleCenterAnchor != null) {
                // Ads need the ad flag, an expired ad timer, and no combat scene entered since
                // startup. Failing any of these falls through to ShowLoginReward.
                if (showAd && Mit2DUtility.CheckIfShowAdTimeExpired()&& !Project2App.instance.EnteredCombatScene) {
                    if (!Singleton<GUIUserGuide>.instance.gameObject.activeInHierarchy
                        && !Singleton<GUIDialogue>.instance.gameObject.activeInHierarchy)
                    {
                        // Every ad returned is queued into the ad box before it opens, and the
                        // next show time is recorded so the timer check fails until it passes.
                        List<S_AD_Tmp> list = Mit2DUtility.GetAdDataToShow();
                        Singleton<GUIAdBox>.instance.m_CheckLoginReward = true;
                        for (int i = 0; i < list.Count; ++i) {
                            S_AD_Tmp data = list[i];
                            Singleton<GUIAdBox>.instance.AddShowData(data);
                        }

                        Singleton<GUIAdBox>.instance.OpenEX();
                        // If the user guide or a dialogue was visible, neither ads nor the login
                        // reward appear, yet polling still stops below.
                        Project2App.instance.m_GameDataManager.m_GameSystemData.SetNextAdShowTime();
                    }
                } else {
                    ShowLoginReward();
                }

                // Cancelled only once the anchor exists; while it is null the poll keeps running.
                CancelInvoke("CheckUIAnchorCreated");
            }
        } 
        else {
            // Neither first login nor ad due, so nothing to wait for.
            CancelInvoke("CheckUIAnchorCreated");
            Project2App.instance.mapManager.EnterManageModeShow();
        }
        
    }

    /// <summary>
    /// Offers the login reward at most once per first login. It falls back to EnterManageModeShow
    /// when it is not a first login or when the user guide or a dialogue is on screen.
    /// </summary>
    public void ShowLoginReward() {

        if (Project2App.instance.m_firstLogin) {
            // The flag is cleared before the visibility check, so a reward skipped because of a
            // guide or dialogue is not offered again.
            Project2App.instance.m_firstLogin = false;

            if (!Singleton<GUIUserGuide>.instance.gameObject.activeInHierarchy
                && !Singleton<GUIDialogue>.instance.gameObject.activeInHierarchy) {
                Singleton<GUILoginReward>.instance.OpenEX();
            } else {
                Project2App.instance.mapManager.EnterManageModeShow();
            }
        }
        else {
            Project2App.instance.mapManager.EnterManageModeShow();
        }
    }

    /// <summary>
    /// Called every second via InvokeRepeating from OnMapCreated.
    /// </summary>
    void CheckUserGuide() {
        Singleton<GUIUserGuide>.instance.ShowNextTypeCheckFlagGuide();
    }
    #endregion

    #region Update
    /// <summary>
    /// Per-frame work in order: moving-building animation, bunker deploy dragging, tile touch
    /// routing, then road-edit commit. The early return for agent/resource icons skips everything
    /// after it for that frame.
    /// </summary>
    public void Update() {

        #region Update when the building is moving

        // The colour pulse runs for as long as a building is being moved. It uses
        // sin(time·4)·0.5+1, so brightness swings between 0.5 and 1.5.
        if (m_MovingBuilding != null) {

            #region Selecting Building Animation
            // Color Animation
            m_SelectingColor = Mathf.Sin(Time.time * 4.0f) * 0.5f +
                  1.0f;
            m_MovingBuilding.GetComponent<tk2dSpriteAnimator>().Sprite.color = new Color(m_SelectingColor, m_SelectingColor, m_SelectingColor, 1.0f);
            // Scale Animation
            if (m_SelectingStartTime > 0.0f) {
                // One-shot scale pop: sin(t·15)·0.25+1 stays above 1 only for t < π/15 ≈ 0.21 s,
                // peaking at 1.25 around t ≈ 0.105 s.
                float currentSelectingTime = Time.time - m_SelectingStartTime;
                m_SelectingSize = Mathf.Sin(currentSelectingTime * 15.0f) * 0.25f + 1.0f;
                if (m_SelectingSize > 1.0f) {
                    m_MovingBuilding.GetComponent<tk2dSpriteAnimator>().Sprite.scale = new Vector3(m_SelectingSize, m_SelectingSize, 1.0f);
                }
                else {
                    // Once the curve drops to 1 or below, a negative start time stops the pop. The
                    // last scale above 1 is left on the sprite.
                    m_SelectingStartTime = -1.0f;
                }
            }
            #endregion Selecting Building Animation
        }
        #endregion

        // Unit Deploy
        if (m_DeployMode) {
            // GUI-button path: a citizen button was pressed. After 0.1 s the cursor is ray-cast
            // against that button's collider through the GUI camera, and the drag starts only if
            // the cursor is still over the button.
            if (mouseDownCitizenButton != null && !m_DragingBunkerCitizen) {
                if (Time.time - mouseDownTime > 0.1f) {
                    Ray ray = Project2App.instance.mit2DSystem.GetGUICamera().camera.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;
                    if (mouseDownCitizenButton.GetComponent<BoxCollider>().Raycast(ray, out hit, Mathf.Infinity)) {
                        // The citizen GUID is whatever follows the first 13 characters of the
                        // button name; a name shorter than 13 characters throws.
                        int citizenGUID = Convert.ToInt32(mouseDownCitizenButton.gameObject.name.Substring(13, mouseDownCitizenButton.gameObject.name.Length - 13));
                        CreateDragedCitizen(citizenGUID);
                        m_DragingBunkerCitizen = true;
                        // A bunker has three slots. The slot holding this citizen has its guard
                        // marker on the defence tile hidden while the drag copy is shown, and it
                        // is restored on release below.
                        S_BuildingData data = Project2App.instance.roleSystem.GetRoleData().buildingData[operateBunkerGUID];
                        for (int i = 0; i < 3; i++) {
                            if (data.bunker.citizenGUID[i] == citizenGUID) {
                                tempGuardObject = GetTile((uint)data.bunker.defPosIndex[i]).transform.
                                    Find("DeployMarker(Clone)/Guard" + citizenGUID).gameObject;
                                tempGuardObject.SetActive(false);
                                break;
                            }
                        }
                    }
                    // Press state is reset whether or not the raycast hit, so a missed hold needs
                    // a new press.
                    mouseDownTime = 0;
                    mouseDownCitizenButton = null;
                }
            } else {
                // Map-sprite path: on a fresh press not consumed by the HUD, the first deploy
                // citizen whose 2D collider contains the world point is recorded with the press
                // time.
                if (!m_DragingBunkerCitizen && Input.GetKeyDown(KeyCode.Mouse0) && !GUIHUD.instance.EatInput()) {
                    Vector3 mousePos = Project2App.instance.mit2DSystem.GetMainCamera().camera.ScreenToWorldPoint(Input.mousePosition);
                    for (int i = 0; i < deployCitizens.Count; i++) {
                        if (deployCitizens[i].GetComponent<BoxCollider2D>().
                            OverlapPoint(mousePos)) {
                            mouseDownCitizenSprite = deployCitizens[i];
                            mouseDownTime = Time.time;
                            // Sprite names carry the GUID after their first 5 characters, unlike
                            // the 13 used for GUI buttons.
                            int citizenGUID = Convert.ToInt32(mouseDownCitizenSprite.name.
                                Substring(5, mouseDownCitizenSprite.name.Length - 5));
                            // The bunker slot is looked up from GUIBuilding at press time.
                            operateBunkerSlot = Singleton<GUIBuilding>.instance.FindGuardOnSlot(citizenGUID);
                            break;
                        }           
                    }
                }
                if (mouseDownCitizenSprite != null && !m_DragingBunkerCitizen) {
                    // Sprites need a 0.2 s hold, twice the button threshold, before the drag copy
                    // is created and the guard marker hidden.
                    if (Time.time - mouseDownTime > 0.2f) {
                        int citizenGUID = Convert.ToInt32(mouseDownCitizenSprite.name.Substring(5, mouseDownCitizenSprite.name.Length - 5));
                        CreateDragedCitizen(citizenGUID);
                        m_DragingBunkerCitizen = true;
                        S_BuildingData data = Project2App.instance.roleSystem.GetRoleData().buildingData[operateBunkerGUID];
                        for (int i = 0; i < 3; i++) {
                            if (data.bunker.citizenGUID[i] == citizenGUID) {
                                tempGuardObject = GetTile((uint)data.bunker.defPosIndex[i]).transform.
                                    Find("DeployMarker(Clone)/Guard" + citizenGUID).gameObject;
                                tempGuardObject.SetActive(false);
                                break;
                            }
                        }
                        mouseDownTime = 0;
                        mouseDownCitizenSprite = null;
                    }   
                }
            }


            // While dragging, the copy sits 30 units below the cursor at z = −300. Overlap is
            // tested at a point 66 units above the copy, 36 above the cursor: a cursor at y = 500
            // puts the copy at 470 and the test point at 536.
            if (m_DragingBunkerCitizen) {
                Vector3 mousePos = Project2App.instance.mit2DSystem.GetMainCamera().camera.ScreenToWorldPoint(Input.mousePosition);
                mousePos.y -= 30;
                mousePos.z = -300;
                dragedCitizen.transform.position = mousePos;
                // The loop does not stop at the first match, so with overlapping markers the last
                // free one decides the snapped position.
                Vector2 dragedCitizenVec2 = new Vector2(dragedCitizen.transform.position.x, dragedCitizen.transform.position.y);
                dragedCitizenVec2.y += 66;
                for (int i = 0; i < deployTiles.Count; i++) {
                    if (deployTiles[i].GetDeployMarker().GetComponent<PolygonCollider2D>().
                           OverlapPoint(dragedCitizenVec2) && !IsGuardOnTile((int)deployTiles[i].GetIndex(), operateBunkerGUID)) {
                        dragedCitizen.transform.position = deployTiles[i].GetDeployMarker().transform.position;
                        // Snaps onto a free marker at marker y − 66 − 12 + 24 = marker y − 54, and
                        // 0.1 nearer the camera on z. Releasing there places the citizen on that
                        // deploy point.
                        dragedCitizen.transform.position = new Vector3(dragedCitizen.transform.position.x, 
                            dragedCitizen.transform.position.y - 66.0F - 12.0F + 24.0F, dragedCitizen.transform.position.z - 0.1F);
                        if (Input.GetKeyUp(KeyCode.Mouse0)) {
                            PutCitizenOnDeployPoint(i);
                        }

                    }
                }
                // Any release ends the drag through the HUD and restores the hidden guard marker,
                // whether or not the citizen was placed.
                if (Input.GetKeyUp(KeyCode.Mouse0)) {
                    GUIHUD.instance.InvokeEndDrag();
                    if (tempGuardObject != null) {
                        tempGuardObject.SetActive(true);
                        tempGuardObject = null;
                    }
                }
            }
           
        }
        // && binds tighter than ||, so tile input runs in three cases: manage mode with no lock
        // menus and the map initialised, combat during battle preview, or visit mode at any time.
        if (LockInputMenuList.Count == 0 && m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage && m_MapInitialed || 
            (m_GameMode == ENUM_GameMode.ENUM_GameMode_Combat && m_CombatManager != null && m_CombatManager.GetCombatData() != null &&
                m_CombatManager.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_BattlePreview)
            || m_GameMode == ENUM_GameMode.ENUM_GameMode_Visit) {
            // A manage-mode press on an agent or resource icon returns from Update, which also
            // skips the road-edit commit for this frame.
            if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage && Input.GetMouseButtonDown(0)) {
                if (m_AgentManager.IsOnAgentIcon() || m_UnitManager.IsOnResourceIcon()) {
                    return;
                }
            }

            if (Input.GetMouseButtonDown(0)) {
                Vector2 pos = Project2App.instance.mit2DSystem.GetMainCamera().camera.ScreenToWorldPoint(Input.mousePosition);
                // On press, every tile is scanned in order; the first one that handles the point
                // becomes the last operated tile.
                for (uint i = 0; i < m_MapSize; i++) {
                    if (m_Tiles[i].UpdateByManager(pos)) {
                        SetLastOperateTileNo((int)i);
                        break;
                    }
                }
            }
            else if (Input.GetMouseButtonUp(0)) {
                // On release, the first tile that handles the point resets the last operated tile
                // to −1.
                Vector2 pos = Project2App.instance.mit2DSystem.GetMainCamera().camera.ScreenToWorldPoint(Input.mousePosition);
                for (uint i = 0; i < m_MapSize; i++) {
                    if (m_Tiles[i].UpdateByManager(pos)) {
                        SetLastOperateTileNo(-1);
                        break;
                    }
                }
            }
            else if (Input.GetMouseButton(0)) {
                // While held, only a 17×17 window centred on the last operated tile is searched
                // (offsets −8 to 8). The first tile that handles the point becomes the new centre.
                Vector2 pos = Project2App.instance.mit2DSystem.GetMainCamera().camera.ScreenToWorldPoint(Input.mousePosition);
                // new for slide
                for (int i = -8; i < 9; i++) {
                    bool tag = false;
                    for (int j = -8; j < 9; j++) {
                        // Example: last tile at (10, 5) and i = −8 gives tileX = 2, with tileY
                        // running from −3 to 13. The negative rows fail the bounds test below, and
                        // the limits from MapMaxX/MapMaxY are inclusive.
                        int tileX = (int)TileX((uint)m_LastOperateTileNo) + i;
                        int tileY = (int)TileY((uint)m_LastOperateTileNo) + j;
                        // loose check
                        if (tileX >= 0 && tileX <= MapMaxX() && tileY >= 0 && tileY <= MapMaxY()) {
                            // Index of the tile at the offset position, which is then asked to
                            // handle the held point.
                            uint tileNo = TileIndex((uint)tileX, (uint)tileY);
                            if (m_Tiles[tileNo].UpdateByManager(pos)) {
                                tag = true;
                                SetLastOperateTileNo((int)tileNo);
                            }
                        }
                        if (tag) {
                            break;
                        }
                    }
                    if (tag) {
                        break;
                    }
                }
            }
        }

        // 新建道路
        if (m_RoadEditMode && Input.GetMouseButtonUp(0)) {
            // A release in road edit mode commits the edit the same way the editor OK button does.
            // Build mode needs new roads, a temp road count below the maximum, and user guide 3
            // already played. Clear mode needs at least one marker.
            if (m_BuildRoadMode) {
                if (m_NewRoads.Count > 0 && GetTempRoadCount() < GetMaxRoadCount() && 
                    Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(3)) {
                    UnitEditorOKButtonPressed(null);
                    m_RoadEditingFlag = false;
                }
            }
            else if (m_ClearRoadMode) {
                // Clear mode commits only when at least one road has been marked for removal.
                if (m_RoadLocatingMarkerIndices.Count > 0 ) {
                    UnitEditorOKButtonPressed(null);
                    m_RoadEditingFlag = false;
                }
            }
        }
    }
 
    /// <summary>
    /// Clearing the list re-enables manage-mode tile input in Update on the next frame, if the map
    /// is initialised.
    /// </summary>
    public void ClearLockInputMenuList() {
        LockInputMenuList.Clear();
    }
 
    /// <summary>
    /// Null and duplicate entries are ignored, so each menu is counted once and one removal
    /// releases it.
    /// </summary>
    public void AddLockInputMenuList(GameObject aGameobject) {
        if (aGameobject == null) { return; }
      
        if (LockInputMenuList.Contains(aGameobject)) {
            return;
        }
 
        LockInputMenuList.Add(aGameobject);
    }
 
    /// <summary>
    /// Null or absent menus are ignored, so removing twice is harmless.
    /// </summary>
    public void RemoveLockInputMenuList(GameObject aGameobject) {
        if (aGameobject == null) { return; }

        if (!LockInputMenuList.Contains(aGameobject)) {
            return;
        }
 
        LockInputMenuList.Remove(aGameobject);
    }
      
    /// <summary>
    /// True while any registered menu remains; Update blocks manage-mode tile input in that case.
    /// </summary>
    public bool IsLockInputMenuOpen() {
        if (LockInputMenuList.Count == 0) {
            return false;
        }
        return true;
    }
    #endregion

    #region IsClear
    /// <summary>
    /// The footprint grows from (x, y) toward lower coordinates: a 2×2 unit at (5, 5) checks (5,5),
    /// (5,4), (4,5) and (4,4). It returns false at the first tile that is not landform.
    /// </summary>
    public bool IsClear(int templeteID, uint x, uint y) {
        S_Unit_Tmp unitTemplete = GameDataDB.UnitDB.GetData(templeteID);
        for (uint i = 0; i < unitTemplete.SpaceX; i++) {
            for (uint j = 0; j < unitTemplete.SpaceY; j++) {
                // Coordinates are unsigned, so x − i and y − j must stay at or above zero for the
                // check to address real tiles.
                if (GetTile(x - i, y - j).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform) {
                    return false;
                }
            }
        }
        return true;
    }
    #endregion

    #region CanPlacement
    /// <summary>
    /// Returns whether the selected unit fits with its anchor at this tile index. When showMarker
    /// is set it also recolours the locating marker. While a new unit is being placed, it enables
    /// or disables the editor OK button.
    /// </summary>
    public bool CanPlacement(uint index, bool showMarker) {
        bool result = false;
        // Out-of-range index returns false before any marker or button change.
        if (index >= m_Tiles.Length) { return false; }
        Tile tempTile = m_Tiles[index];
        // Unity's bool conversion is false for a null or destroyed tile; the method then returns
        // false and leaves the marker and button untouched.
        if (tempTile) {
            int unitTempleteID;
            // m_NewUnitGUID of −1 means no new unit is being placed, so the moving building's
            // template is checked instead.
            if (this.m_NewUnitGUID != -1) {
                unitTempleteID = this.m_NewUnitTempleteID;
            } else {
                unitTempleteID = this.m_MovingBuildingTempleteID;
            }

            string tempString;
            int mapExpandMinX = 0;
            int mapExpandMinY = 0;
            int mapExpandMaxX = 0;
            int mapExpandMaxY = 0;
            // Fills the four bounds of the currently expanded region, which limit placement.
            GetMapExpandedRegion(ref mapExpandMinX, ref mapExpandMinY, ref mapExpandMaxX, ref mapExpandMaxY);
            S_Unit_Tmp tempTemplete = GameDataDB.UnitDB.GetData(unitTempleteID);
            // x − SpaceX ≥ minX − 1 keeps the lowest footprint column, x − SpaceX + 1, at or above
            // minX. With minX 10 and SpaceX 3, x must be 12 or more and the footprint covers
            // 10–12. The same rule holds for y, and the anchor itself must not exceed the maxima.
            if (tempTile.GetX() - tempTemplete.SpaceX >= mapExpandMinX - 1 && tempTile.GetX() <= mapExpandMaxX &&
                    tempTile.GetY() - tempTemplete.SpaceY >= mapExpandMinY - 1 && tempTile.GetY() <= mapExpandMaxY) {
                // The footprint is chosen by a "WxH" key such as "3x3". Only 1x1, 2x2, 3x3, 4x4
                // and 6x6 are handled; any other size leaves result false.
                tempString = tempTemplete.SpaceX.ToString() + "x" + tempTemplete.SpaceY.ToString();
                switch (tempString) {
                    case ("1x1"): {
                            // Single tile: only the anchor must be landform.
                            if (tempTile.GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform) { result = false; }
                            else {
                                result = true;
                            }
                            break;
                        }
                    case ("2x2"): {
                            // Checks index − k·MapSizeY() − m for k, m in 0..size−1, the same
                            // lower-corner footprint as IsClear. With index 100 and MapSizeY() 40,
                            // the 2×2 case checks 100, 99, 60 and 59.
                            if (tempTile.GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tempTile.GetIndex() - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tempTile.GetIndex() - MapSizeY()).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tempTile.GetIndex() - MapSizeY() - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform) {
                                result = false;
                            }
                            else {
                                result = true;
                            }
                            break;
                        }
                    case ("3x3"): {
                            if (tempTile.GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||

                                    GetTile(tempTile.GetIndex() - MapSizeY()).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - MapSizeY() - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - MapSizeY() - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||

                                    GetTile(tempTile.GetIndex() - MapSizeY() * 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - MapSizeY() * 2 - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - MapSizeY() * 2 - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform) {
                                result = false;
                            }
                            else {
                                result = true;
                            }
                            break;
                        }
                    case ("4x4"): {
                            if (tempTile.GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tempTile.GetIndex() - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tempTile.GetIndex() - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tempTile.GetIndex() - 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||

                                GetTile(tempTile.GetIndex() - MapSizeY()).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tempTile.GetIndex() - MapSizeY() - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tempTile.GetIndex() - MapSizeY() - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tempTile.GetIndex() - MapSizeY() - 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||

                                GetTile(tempTile.GetIndex() - MapSizeY() * 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tempTile.GetIndex() - MapSizeY() * 2 - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tempTile.GetIndex() - MapSizeY() * 2 - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tempTile.GetIndex() - MapSizeY() * 2 - 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||

                                GetTile(tempTile.GetIndex() - MapSizeY() * 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tempTile.GetIndex() - MapSizeY() * 3 - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tempTile.GetIndex() - MapSizeY() * 3 - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                GetTile(tempTile.GetIndex() - MapSizeY() * 3 - 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform) {
                                result = false;
                            }
                            else {
                                result = true;
                            }
                            break;
                        }
                    // The 6×6 case continues the same pattern over 36 tiles, six steps back by 1
                    // and six steps back by MapSizeY().
                    case ("6x6"): {
                            if (tempTile.GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - 4).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - 5).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||

                                    GetTile(tempTile.GetIndex() - MapSizeY()).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - MapSizeY() - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - MapSizeY() - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - MapSizeY() - 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - MapSizeY() - 4).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - MapSizeY() - 5).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||

                                    GetTile(tempTile.GetIndex() - MapSizeY() * 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - MapSizeY() * 2 - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - MapSizeY() * 2 - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - MapSizeY() * 2 - 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - MapSizeY() * 2 - 4).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - MapSizeY() * 2 - 5).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||

                                    GetTile(tempTile.GetIndex() - MapSizeY() * 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - MapSizeY() * 3 - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - MapSizeY() * 3 - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - MapSizeY() * 3 - 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - MapSizeY() * 3 - 4).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - MapSizeY() * 3 - 5).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||

                                    GetTile(tempTile.GetIndex() - MapSizeY() * 4).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - MapSizeY() * 4 - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - MapSizeY() * 4 - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - MapSizeY() * 4 - 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - MapSizeY() * 4 - 4).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - MapSizeY() * 4 - 5).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||

                                    GetTile(tempTile.GetIndex() - MapSizeY() * 5).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - MapSizeY() * 5 - 1).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - MapSizeY() * 5 - 2).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - MapSizeY() * 5 - 3).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - MapSizeY() * 5 - 4).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform ||
                                    GetTile(tempTile.GetIndex() - MapSizeY() * 5 - 5).GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform) {
                                result = false;
                            }
                            else {
                                result = true;
                            }
                            break;
                        }
                }
            }

            // The marker sprite is reset and tinted green when placement fits, red when it does
            // not, including when the anchor is outside the expanded region.
            if (showMarker) {
                m_LocatingMark.GetComponent<tk2dSprite>().SetSprite(m_MarkSpriteName);
                if (result) {
                    m_LocatingMark.GetComponent<tk2dSprite>().color = new Color32(145, 255, 0, 255);
                }
                else {
                    m_LocatingMark.GetComponent<tk2dSprite>().color = new Color32(255, 0, 0, 255);
                }
            }

            // Only new-unit placement gates the OK button; moving a building leaves it unchanged.
            // The DisableGraphic child is shown whenever the button is disabled.
            if (m_NewUnitGUID != -1) {
                if (result) {
                    m_btnUnitEditorOK.enabled = true;
                    m_btnUnitEditorOK.transform.Find("DisableGraphic").gameObject.SetActive(false);
                }
                else {
                    m_btnUnitEditorOK.enabled = false;
                    m_btnUnitEditorOK.transform.Find("DisableGraphic").gameObject.SetActive(true);
                }
            }
        }
        // False unless a handled footprint lies inside the expanded region and every tile in it is
        // landform.
        return result;
    }
    #endregion


    #endregion
}
