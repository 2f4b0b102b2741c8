/*
 * Runs the client side of PVE combat: starting a level, receiving the server's battle data,
 * claiming the reward and raising a map's difficulty. StartPveGame is called with type 0 to
 * preview the rival, which stores combat data and the rival's last logout time. It is then called
 * with type 1 to enter combat, which either rebuilds the combat data when that time has changed or
 * reuses the preview data and switches to the prepare step. SendPveGameDataDone then adjusts the
 * defender's citizens and prepares the combat scene. The reward reply ends the combat HUD and
 * reports level completion to TalkingData. Each request shows GUIWaitServerResponse, which the
 * reply handlers close.
 */
using UnityEngine;
using GameFramework;

/// <summary>
/// PVE戰鬥相關功能 処理Server端回應與送出需求
/// </summary>
public class JsonSlot_Pve : BaseHandler
{	
    public JsonSlot_Pve(NetGameApplication gameApplication)
        :	base( gameApplication )
    {
    }

    protected override void initServerHandler()
    {
        // Registers the four PVE reply packets, each with its class type and handler.
        registerServerListener(PacketID.ENUM_JSONPG_StoC_StartPveGameResult           , typeof(JSONPG_StoC_StartPveGameResult            ) , new VeldavelServerService.ReceivedDataDelegate(_JSONPG_StoC_StartPveGameResult           ));           
        registerServerListener(PacketID.ENUM_JSONPG_StoC_SendPveGameDataDone          , typeof(JSONPG_StoC_SendPveGameDataDone           ) , new VeldavelServerService.ReceivedDataDelegate(_JSONPG_StoC_SendPveGameDataDone          ));           
        registerServerListener(PacketID.ENUM_JSONPG_StoC_GetPveGameBonusResult        , typeof(JSONPG_StoC_GetPveGameBonusResult         ) , new VeldavelServerService.ReceivedDataDelegate(_JSONPG_StoC_GetPveGameBonusResult        ));           
        registerServerListener(PacketID.ENUM_JSONPG_StoC_UpgradeHardLvResult          , typeof(JSONPG_StoC_UpgradeHardLvResult           ) , new VeldavelServerService.ReceivedDataDelegate(_JSONPG_StoC_UpgradeHardLvResult          ));           
    }

    /// <summary>
    /// [JSONPG_StoC_StartPveGameResult] 開始進行PVE戰鬥回復 
    /// </summary>
    private void _JSONPG_StoC_StartPveGameResult( object data ) 
    {
        JSONPG_StoC_StartPveGameResult jsonOB = data as JSONPG_StoC_StartPveGameResult;

        // Closed before the result check so the dialog also goes away on failure.
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        if (jsonOB.emResult != ENUM_StartPveGameResult.ENUM_StartPveGameRs_Success)
        {
            string msg = string.Empty;

            // Shutdown, reset and not-open-time each have their own string. Any other failure
            // shows string 7129 plus string 7106 formatted with the numeric code.
            switch(jsonOB.emResult)
            {
                case ENUM_StartPveGameResult.ENUM_StartPveGameRs_SysShutdown:    { msg = GameDataDB.StrID(7130); break; }
                case ENUM_StartPveGameResult.ENUM_StartPveGameRs_SysReset:       { msg = GameDataDB.StrID(7131); break; }
                case ENUM_StartPveGameResult.ENUM_StartPveGameRs_NotInOpenTime:  { msg = GameDataDB.StrID(7132); break; }
                default:                                                         { msg = GameDataDB.StrID(7129) + string.Format(GameDataDB.StrID(7106), (int)jsonOB.emResult); break; }                
            }

            Singleton<GUIMessageBox>.instance.Show(msg, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);   
            return;
        }

        // Server端已確認進入Pve戰鬥，進行下一階段準備
        S_CombatData cd = new S_CombatData();
        cd.combatMode = ENUM_CombatSysType.ENUM_CombatSys_Pve;
        // The level template ID from the reply becomes the combat's pveGuid, and the server's PVE
        // role DBID becomes the defender.
        cd.pveGuid = jsonOB.iTmpID;
        cd.defRoleDBID = jsonOB.iPveRoleDBID;

        // 預覽對手(進戰鬥前)
        if(jsonOB.iType == 0)
        {
            cd.isPreview = true;
            // In preview the combat data is marked isPreview before being handed to the combat
            // manager.
            Project2App.instance.combatManager.InitCombatData(cd, false);
            // Stored so the later type 1 reply can tell whether the rival changed since the
            // preview.
            Project2App.instance.combatManager.RivalLastLogoutTime = jsonOB.uiLastLogoutTime;
        }
        // 進入戰鬥
        else if(jsonOB.iType == 1)
        {
            // Pairs with SetItemMallPointTransfer, called when StartPveGame sent the request.
            Singleton<GUIWaitServerResponse>.instance.LogItemMallPointTransfer(2402);
            cd.isPreview = false;

            // 如果上次預覽資料和Server端抓到的不相同,則直接依照新的資料進入戰鬥防守方佈置畫面
            if(Project2App.instance.combatManager.RivalLastLogoutTime != jsonOB.uiLastLogoutTime)
            {
                // Example: the preview stored 1000 and the server now reports 1200, so the new
                // non-preview data replaces the old data and the method returns without
                // SwitchToPrepare.
                Project2App.instance.combatManager.InitCombatData(cd, false);
                return;
            }

            // The times match, so the combat data kept from the preview is reused with its preview
            // flag cleared, and the new cd is not used.
            Project2App.instance.combatManager.GetCombatData().isPreview = false; 
            Project2App.instance.combatManager.SwitchToPrepare();
        }                     
    }

    /// <summary>
    /// [JSONPG_StoC_SendPveGameDataDone] 開始進行PVE戰鬥回復
    /// </summary>
    private void _JSONPG_StoC_SendPveGameDataDone( object data ) 
    {
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        JSONPG_StoC_SendPveGameDataDone jsonOB = data as JSONPG_StoC_SendPveGameDataDone;
        // A reply for a different defender than the current combat is ignored, and the scene is
        // not prepared.
        if (jsonOB.iPveRoleDBID == Project2App.instance.combatManager.GetCombatData().defRoleDBID)
        {
            // Defender citizens are adjusted by difficulty and their attributes set before
            // PrepareCombatScene builds the scene.
            Project2App.instance.combatManager.DefenseSideRoleData.AdjustAllCitizenData_RefByHardLv(ENUM_AccountType.ENUM_AccountType_PVE);
            Project2App.instance.combatManager.DefenseSideRoleData.SetAllCitizenAttr(true);

            Project2App.instance.combatManager.PrepareCombatScene();
        }
    }

    /// <summary>
    /// [JSONPG_StoC_GetPveGameBonusResult] 取得進行PVE戰鬥的獎勵回復
    /// </summary>
    private void _JSONPG_StoC_GetPveGameBonusResult( object data ) 
    {
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        JSONPG_StoC_GetPveGameBonusResult jsonOB = data as JSONPG_StoC_GetPveGameBonusResult;

        // There is no return here, so after a failure message the combat end and tracking below
        // still run when in combat mode.
        if (jsonOB.emResult != ENUM_GetPveGameBonusResult.ENUM_GetPveGameBonusRs_Success)
        {   
            string msg = GameDataDB.StrID(7133) + string.Format(GameDataDB.StrID(7106), (int)jsonOB.emResult);                
            Singleton<GUIMessageBox>.instance.Show(msg, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);   
        }

        // 顯示UI_戰鬥結束
        if(Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Combat)
        {
            // Runs only while the map manager is in combat mode.
            GUIHUDFight.instance.EndCombat();

            // 通知 talkingdata SDK (正確通關關卡)
            int nHardLv = jsonOB.iTmpID / 10;
            // Example: iTmpID 37 reads hardLv[3], say 2, and reports mission "37_2".
            int nRealHardLv = Project2App.instance.roleSystem.GetRoleData().pveData.hardLv[nHardLv];
            Project2App.instance.m_TalkingDataManager.OnMissionCompleted(jsonOB.iTmpID.ToString() + "_" + nRealHardLv.ToString());
            // A last digit of 9 also reports the whole stage. For example, iTmpID 39 at difficulty
            // 2 gives "Stage4_2".
            if (jsonOB.iTmpID % 10 == 9)
            {
                Project2App.instance.m_TalkingDataManager.OnMissionCompleted("Stage" + (nHardLv + 1).ToString() + "_" + nRealHardLv.ToString());
            }
        }

    }

    /// <summary>
    /// [JSONPG_StoC_UpgradeHardLvResult] 升級地圖難度回復
    /// </summary>
    private void _JSONPG_StoC_UpgradeHardLvResult( object data ) 
    {
        JSONPG_StoC_UpgradeHardLvResult jsonOB = data as JSONPG_StoC_UpgradeHardLvResult;
        // Closed before the result check, like the other handlers.
        Singleton<GUIWaitServerResponse>.instance.CloseEX();
        if (jsonOB.emResult != ENUM_UpgradeHardLvResult.ENUM_UpgradeHardLvRs_Success)
        {   
            string msg = GameDataDB.StrID(7134) + string.Format(GameDataDB.StrID(7106), (int)jsonOB.emResult);                
            Singleton<GUIMessageBox>.instance.Show(msg, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);   
            return;
        }

        // 清除該地圖關卡資料
        int nPosStart = jsonOB.iMapIndex * 10;
        // Eight positions per map are reset, from mapIndex*10 to mapIndex*10+7. For example, map 2
        // covers 20 to 27, and positions with no data are skipped.
        for (int ii = 0; ii < 8; ii++)
        {
            S_PveLevelData pveLevelData = Project2App.instance.roleSystem.GetRoleData().GetPveLevelData_ByPos(nPosStart + ii);
            if (pveLevelData == null) continue;
            // Done only after a successful upgrade, so the map's levels start fresh at the new
            // difficulty.
            pveLevelData.Reset();
        }

        // 開新難度等級UI(動畫)
        Singleton<GUIPVE>.instance.UpgradeDifficilitySucceed();
    }

    /// <summary>
    /// [Client端需求] 開始進行PVE戰鬥
    /// </summary>
    static public void StartPveGame(int type, int tmpID, uint lastLogoutTime)
    {
        // 取得Pve資料
        S_Pve_Tmp pveData = GameDataDB.PveDB.GetData(tmpID);
        // An unknown template ID stops the request before anything is sent.
        if (pveData == null) 
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得PVE關卡樣版", "JSONPG_CtoS_StartPveGame Failed!", ENUM_MessageBoxType.OK);
            return;
        }

        // 是否在開放時間
        if(Project2App.instance.roleSystem.GetRoleData().CheckPveOpenTime(pveData) == false)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("非開放時間", "JSONPG_CtoS_StartPveGame Failed!", ENUM_MessageBoxType.OK);
            return;
        }
                
        // 是否符合開放條件
        int hardLv = Project2App.instance.roleSystem.GetRoleData().GetPveHardLv(tmpID);         //current hardLv
        // The open condition is checked only while the level's current difficulty is 0 or below.
        // Once it is above 0 the condition is skipped.
        if (hardLv <=0 && Project2App.instance.roleSystem.GetRoleData().CheckPveOpenCondition(pveData) == false)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("開放條件不符", "JSONPG_CtoS_StartPveGame Failed!", ENUM_MessageBoxType.OK);
            return;
        }

        // talkingdata (玩家進入關卡)
        if (type == 1)
        {
            S_PveLevelData levelData = null;
            // TryGetValue leaves levelData null when the role has no record for this GUID.
            Project2App.instance.roleSystem.GetRoleData().pveLevelData.TryGetValue(pveData.GUID, out levelData);

            // A mission begin event is sent only for type 1 when the level has no record or its
            // score is -1. For example, GUID 40 at difficulty 1 reports "40_1".
            if (levelData == null || levelData.score == -1)
            {
                int nStageIdx = pveData.GUID / 10;
                int nStageHard = Project2App.instance.roleSystem.GetRoleData().pveData.hardLv[nStageIdx];
                Project2App.instance.m_TalkingDataManager.OnMissionBegin(pveData.GUID.ToString() + "_" + nStageHard.ToString());
                // A last digit of 0 also marks the start of a stage. For example, GUID 40 adds
                // "Stage5_1".
                if (pveData.GUID % 10 == 0)
                {
                    Project2App.instance.m_TalkingDataManager.OnMissionBegin("Stage" + (nStageIdx + 1).ToString() + "_" + nStageHard.ToString());
                }                
            }
        }

        JSONPG_CtoS_StartPveGame req = new JSONPG_CtoS_StartPveGame();
        req.iType = type;
        req.iTmpID = tmpID;
        req.uiLastLogoutTime = lastLogoutTime;
        // The request carries the caller's type and logout time unchanged, to be echoed in the
        // reply.
        VeldavelServerService.send(req);
        Singleton<GUIWaitServerResponse>.instance.Show();
        // Starts the item mall point transfer tracking that LogItemMallPointTransfer logs on a
        // type 1 reply.
        Singleton<GUIWaitServerResponse>.instance.SetItemMallPointTransfer();       
    }

    /// <summary>
    /// [Client端需求] 取得進行PVE戰鬥的獎勵
    /// </summary>
    static public void GetPveGameBonus(int tmpID, int score, int gold, int sp, int extraBonusA, int extraBonusB, int extraBonusC) 
    {
        // 取得Pve資料
        S_Pve_Tmp pveData = GameDataDB.PveDB.GetData(tmpID);
        if (pveData == null) 
        {
            // With no template, the extra-bonus limits below cannot be checked, so nothing is
            // sent.
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得PVE關卡樣版", "JSONPG_CtoS_GetPveGameBonus Failed!", ENUM_MessageBoxType.OK);
            return;
        }

        // 檢查參數
        if (score <= 0 || score > 3 || gold < 0 || sp < 0 ||
            extraBonusA < 0 || extraBonusA > pveData.MaxExtraBonusA ||
            extraBonusB < 0 || extraBonusB > pveData.MaxExtraBonusB ||
            extraBonusC < 0 || extraBonusC > pveData.MaxExtraBonusC ) 
        {
            // Reached when score is outside 1 to 3, gold or sp is negative, or any extra bonus is
            // negative or above its template maximum. For example, extraBonusA 5 with
            // MaxExtraBonusA 3 fails.
            Singleton<GUIMessageBox>.instance.DebugShow("參數不正確: score=" + score + ", gold="+gold + ", sp="+sp + ", extraBonusA="+extraBonusA + ", extraBonusB="+extraBonusB + ", extraBonusC="+extraBonusC,
                "JSONPG_CtoS_GetPveGameBonus Failed!", ENUM_MessageBoxType.OK);
            return;
        }
        

        // 取得Pve關卡資料
        S_PveLevelData pveLevelData = Project2App.instance.roleSystem.GetRoleData().GetPveLevelData_ByPos(tmpID);
        if (pveData == null) 
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得PVE關卡資料", "JSONPG_CtoS_GetPveGameBonus Failed!", ENUM_MessageBoxType.OK);
            return;
        }

        // 是否符合開放條件
        int hardLv = Project2App.instance.roleSystem.GetRoleData().GetPveHardLv(tmpID);         //current hardLv
        // Uses the same open-condition rule as StartPveGame: it applies only at difficulty 0 or
        // below.
        if (hardLv <= 0 && Project2App.instance.roleSystem.GetRoleData().CheckPveOpenCondition(pveData) == false)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("開放條件不符", "JSONPG_CtoS_GetPveGameBonus Failed!", ENUM_MessageBoxType.OK);
            return;
        }

        JSONPG_CtoS_GetPveGameBonus req = new JSONPG_CtoS_GetPveGameBonus();
        req.iTmpID = tmpID;
        req.iScore = score;
        req.iGold = gold;
        req.iSP = sp;
        req.iExtraBonusA = extraBonusA;
        req.iExtraBonusB = extraBonusB;
        req.iExtraBonusC = extraBonusC;
        // Sent only after all checks pass. The reply handler closes the wait dialog shown next.
        VeldavelServerService.send(req);
        Singleton<GUIWaitServerResponse>.instance.Show();
    }

    /// <summary>
    /// [Client端需求] 升級地圖難度
    /// </summary>
    static public void UpgradeHardLv(int mapIndex) 
    {
        // Only map indexes 0 through 9 are accepted.
        if (mapIndex < 0 || mapIndex >= 10) 
        {
            Singleton<GUIMessageBox>.instance.DebugShow("參數不正確",   "JSONPG_CtoS_UpgradeHardLv Failed!", ENUM_MessageBoxType.OK);
            return;
        }

        // 檢查難度等級是否達上限
        int posPveStart = mapIndex * 10;                // (※因為PveData會一次載入所有INDEX資料,所以用10的基底找)
        // Only this map's first template supplies MaxHardLv.
        S_Pve_Tmp pveData = GameDataDB.PveDB.GetData(posPveStart);
        if (pveData == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得PVE關卡樣版",   "JSONPG_CtoS_UpgradeHardLv Failed!", ENUM_MessageBoxType.OK);
            return;
        }
        // For example, stored difficulty 3 with MaxHardLv 3 is refused.
        if (Project2App.instance.roleSystem.GetRoleData().pveData.hardLv[mapIndex] >= pveData.MaxHardLv)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("難度等級已達上限",   "JSONPG_CtoS_UpgradeHardLv Failed!", ENUM_MessageBoxType.OK);
            return;
        }

        // 檢查符合條件
        if(Project2App.instance.roleSystem.GetRoleData().CheckCond_PveUpgradeHardLv(mapIndex) == false)
        {
            // CheckCond_PveUpgradeHardLv returned false for this map.
            Singleton<GUIMessageBox>.instance.DebugShow("條件不符",   "JSONPG_CtoS_UpgradeHardLv Failed!", ENUM_MessageBoxType.OK);
            return;
        }

        JSONPG_CtoS_UpgradeHardLv req = new JSONPG_CtoS_UpgradeHardLv();
        req.iMapIndex = mapIndex;        
        // The server's reply resets the map's level data and plays the upgrade animation.
        VeldavelServerService.send(req);
        Singleton<GUIWaitServerResponse>.instance.Show();
    }
}
