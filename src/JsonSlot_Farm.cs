/*
 * Carries the base-building and citizen traffic between this client and the game server.
 * initServerHandler registers one listener per result packet, and the static functions below check
 * local role data and unit, citizen or god-power templates before sending a JSON request through
 * VeldavelServerService. Several senders change local role data before the reply arrives, such as
 * upgrading a building, queuing or cancelling god powers, or refunding gold or SP. Failed unit,
 * building-upgrade, god-power, visitor-gift and trap results show a coded message and disconnect;
 * the other handlers only show a message. Senders and handlers are paired through
 * GUIWaitServerResponse: SetItemMallPointTransfer or Show on send, and LogItemMallPointTransfer or
 * CloseEX on reply.
 */
using GameFramework;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handler object for the farm packets. Its instance side only receives results. Its static side
/// sends requests and can be called from anywhere, including from inside a result handler, as
/// _JSONPG_StoC_BuildingAssignResult does with SetBunkerDefPos.
/// </summary>
public class JsonSlot_Farm : BaseHandler
{
    public JsonSlot_Farm(NetGameApplication gameApplication)
        : base(gameApplication)
    {

    }

    /// <summary>
    /// Each registration pairs a packet ID, the concrete packet class and the method that handles
    /// it. Every handler converts its object argument with `as` to that same class, so if a
    /// registration names a different class than its handler expects, sData becomes null and the
    /// first field access throws.
    /// </summary>
    override protected void initServerHandler()
    {
        registerServerListener(PacketID.ENUM_JSONPG_StoC_MultiEditResult, typeof(JSONPG_StoC_MultiEditResult), _JSONPG_StoC_MultiEditResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_UnitCreateResult, typeof(JSONPG_StoC_UnitCreateResult), _JSONPG_StoC_UnitCreateResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_UnitCreateCancelResult, typeof(JSONPG_StoC_UnitCreateCancelResult), _JSONPG_StoC_UnitCreateCancelResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_BuildingUpgradeResult, typeof(JSONPG_StoC_BuildingUpgradeResult), _JSONPG_StoC_BuildingUpgradeResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_BuildingUpgradeCancelRs, typeof(JSONPG_StoC_BuildingUpgradeCancelRs), _JSONPG_StoC_BuildingUpgradeCancelRs);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_GodPowerCreateResult, typeof(JSONPG_StoC_GodPowerCreateResult), _JSONPG_StoC_GodPowerCreateResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_GodPowerCreateCancelResult, typeof(JSONPG_StoC_GodPowerCreateCancelResult), _JSONPG_StoC_GodPowerCreateCancelResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_GodPowerUpgradeResult, typeof(JSONPG_StoC_GodPowerUpgradeResult), _JSONPG_StoC_GodPowerUpgradeResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_GodPowerUpgradeCancelRs, typeof(JSONPG_StoC_GodPowerUpgradeCancelRs), _JSONPG_StoC_GodPowerUpgradeCancelRs);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_GetVisitorGiftResult, typeof(JSONPG_StoC_GetVisitorGiftResult), _JSONPG_StoC_GetVisitorGiftResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_TrapCreateResult, typeof(JSONPG_StoC_TrapCreateResult), _JSONPG_StoC_TrapCreateResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_TrapSetupResult, typeof(JSONPG_StoC_TrapSetupResult), _JSONPG_StoC_TrapSetupResult);
        // Unlike the other registered packets, BuildingCompleted carries no emResult, so its
        // handler has no failure path and reacts to a completion type and a building GUID instead.
        registerServerListener(PacketID.ENUM_JSONPG_StoC_BuildingCompleted, typeof(JSONPG_StoC_BuildingCompleted), _JSONPG_StoC_BuildingCompleted);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_BuildingAssignResult, typeof(JSONPG_StoC_BuildingAssignResult), _JSONPG_StoC_BuildingAssignResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_SetBunkerDefPosResult, typeof(JSONPG_StoC_SetBunkerDefPosResult), _JSONPG_StoC_SetBunkerDefPosResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_CitizenIntensifyResult, typeof(JSONPG_StoC_CitizenIntensifyResult), _JSONPG_StoC_CitizenIntensifyResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_CitizenEvolutionResult, typeof(JSONPG_StoC_CitizenEvolutionResult), _JSONPG_StoC_CitizenEvolutionResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_SetCitizenStaffLockResult, typeof(JSONPG_StoC_SetCitizenStaffLockResult), _JSONPG_StoC_SetCitizenStaffLockResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_BarrackDeployResult, typeof(JSONPG_StoC_BarrackDeployResult), _JSONPG_StoC_BarrackDeployResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_VisitorEmployResult, typeof(JSONPG_StoC_VisitorEmployResult), _JSONPG_StoC_VisitorEmployResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_VisitSomeoneResult, typeof(JSONPG_StoC_VisitSomeoneResult), _JSONPG_StoC_VisitSomeoneResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_SendZoneMsgResult, typeof(JSONPG_StoC_SendZoneMsgResult), _JSONPG_StoC_SendZoneMsgResult);
    }

    #region ServerResult

    /// <summary>
    /// Reports a failed multi-unit edit and ends the session. On success nothing else happens here;
    /// MultiEdit keeps no pending state to clear.
    /// </summary>
    private void _JSONPG_StoC_MultiEditResult(object data)
    {
        JSONPG_StoC_MultiEditResult sData = data as JSONPG_StoC_MultiEditResult;

        // The warning joins a fixed prefix string with a second table string formatted with the
        // numeric result code. For example, an emResult whose integer value is 3 is passed as
        // argument {0} to StrID(7106). The other failure handlers in this class build their text
        // the same way, with only the prefix ID changing.
        if (sData.emResult != ENUM_MultiEditResult.ENUM_MultiEditRs_Success)
        {
            string warning = GameDataDB.StrID(7138) + string.Format(GameDataDB.StrID(7106), (int)sData.emResult);
            Singleton<GUIMessageBox>.instance.Show(warning, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            // After a rejected edit the handler leaves the local map as it is and disconnects from
            // the game server instead of rolling anything back.
            Project2App.instance.serverSevice.DisconnectGameServer();
            return;
        }
    }

    /// <summary>
    /// Same failure pattern as the multi-edit result: a coded warning, then a disconnect. On
    /// success it records the transfer started by SetItemMallPointTransfer in UnitCreate.
    /// </summary>
    private void _JSONPG_StoC_UnitCreateResult(object data)
    {
        JSONPG_StoC_UnitCreateResult sData = data as JSONPG_StoC_UnitCreateResult;

        if (sData.emResult != ENUM_UnitCreateResult.ENUM_UnitCreateRs_Success)
        {
            string warning = GameDataDB.StrID(7139) + string.Format(GameDataDB.StrID(7106), (int)sData.emResult);
            Singleton<GUIMessageBox>.instance.Show(warning, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            Project2App.instance.serverSevice.DisconnectGameServer();
            return;
        }

        // Reached only on success, because every failure branch returns first. UnitCreate and
        // BuildingUpgrade both log under code 2405.
        Singleton<GUIWaitServerResponse>.instance.LogItemMallPointTransfer(2405);
    }

    /// <summary>
    /// Cancel of a unit under construction. UnitCreateCancel does not call
    /// SetItemMallPointTransfer, so nothing is logged here on success.
    /// </summary>
    private void _JSONPG_StoC_UnitCreateCancelResult(object data)
    {
        JSONPG_StoC_UnitCreateCancelResult sData = data as JSONPG_StoC_UnitCreateCancelResult;

        if (sData.emResult != ENUM_UnitCreateCancelResult.ENUM_UnitCreateCancelRs_Success)
        {
            string warning = GameDataDB.StrID(7140) + string.Format(GameDataDB.StrID(7106), (int)sData.emResult);
            Singleton<GUIMessageBox>.instance.Show(warning, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            Project2App.instance.serverSevice.DisconnectGameServer();
            return;
        }
    }
    /// <summary>
    /// BuildingUpgrade has already run DataUpdateForUpgrade on the local building before sending. A
    /// failure therefore disconnects rather than reverting that change. Success logs code 2405, the
    /// same code as a unit creation.
    /// </summary>
    private void _JSONPG_StoC_BuildingUpgradeResult(object data)
    {
        JSONPG_StoC_BuildingUpgradeResult sData = data as JSONPG_StoC_BuildingUpgradeResult;

        if (sData.emResult != ENUM_BuildingUpgradeResult.ENUM_BuildingUpgradeRs_Success)
        {
            string warning = GameDataDB.StrID(7141) + string.Format(GameDataDB.StrID(7106), (int)sData.emResult);
            Singleton<GUIMessageBox>.instance.Show(warning, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            Project2App.instance.serverSevice.DisconnectGameServer();
            return;
        }

        Singleton<GUIWaitServerResponse>.instance.LogItemMallPointTransfer(2405);
    }

    /// <summary>
    /// BuildingUpgradeCancel has already refunded gold and rewound the building's tmpID, hp and
    /// createTime locally. This handler only reacts to a failure, by disconnecting.
    /// </summary>
    private void _JSONPG_StoC_BuildingUpgradeCancelRs(object data)
    {
        JSONPG_StoC_BuildingUpgradeCancelRs sData = data as JSONPG_StoC_BuildingUpgradeCancelRs;

        if (sData.emResult != ENUM_BuildingUpgradeCancelRs.ENUM_BuildingUpgradeCancelRs_Success)
        {
            string warning = GameDataDB.StrID(7142) + string.Format(GameDataDB.StrID(7106), (int)sData.emResult);
            Singleton<GUIMessageBox>.instance.Show(warning, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            Project2App.instance.serverSevice.DisconnectGameServer();
            return;
        }
    }

    /// <summary>
    /// GodPowerCreate has already raised waitCount and may have started a create timer locally.
    /// Success logs code 2406, failure disconnects.
    /// </summary>
    private void _JSONPG_StoC_GodPowerCreateResult(object data)
    {
        JSONPG_StoC_GodPowerCreateResult sData = data as JSONPG_StoC_GodPowerCreateResult;

        if (sData.emResult != ENUM_GodPowerCreateResult.ENUM_GodPowerCreateRs_Success)
        {
            string warning = GameDataDB.StrID(7143) + string.Format(GameDataDB.StrID(7106), (int)sData.emResult);
            Singleton<GUIMessageBox>.instance.Show(warning, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            Project2App.instance.serverSevice.DisconnectGameServer();
            return;
        }

        Singleton<GUIWaitServerResponse>.instance.LogItemMallPointTransfer(2406);
    }

    /// <summary>
    /// GodPowerCreateCancel has already refunded SP and lowered waitCount locally. No transfer log
    /// is made, because the cancel sender sets none.
    /// </summary>
    private void _JSONPG_StoC_GodPowerCreateCancelResult(object data)
    {
        JSONPG_StoC_GodPowerCreateCancelResult sData = data as JSONPG_StoC_GodPowerCreateCancelResult;

        if (sData.emResult != ENUM_GodPowerCreateCancelResult.ENUM_GodPowerCreateCancelRs_Success)
        {
            string warning = GameDataDB.StrID(7144) + string.Format(GameDataDB.StrID(7106), (int)sData.emResult);
            Singleton<GUIMessageBox>.instance.Show(warning, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            Project2App.instance.serverSevice.DisconnectGameServer();
            return;
        }
    }

    /// <summary>
    /// GodPowerUpgrade has already set upgradeTime locally. Success logs code 2406, the same code
    /// as god-power creation.
    /// </summary>
    private void _JSONPG_StoC_GodPowerUpgradeResult(object data)
    {
        JSONPG_StoC_GodPowerUpgradeResult sData = data as JSONPG_StoC_GodPowerUpgradeResult;

        if (sData.emResult != ENUM_GodPowerUpgradeResult.ENUM_GodPowerUpgradeRs_Success)
        {
            string warning = GameDataDB.StrID(7145) + string.Format(GameDataDB.StrID(7106), (int)sData.emResult);
            Singleton<GUIMessageBox>.instance.Show(warning, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            Project2App.instance.serverSevice.DisconnectGameServer();
            return;
        }

        Singleton<GUIWaitServerResponse>.instance.LogItemMallPointTransfer(2406);
    }

    /// <summary>
    /// GodPowerUpgradeCancel has already refunded half the upgrade cost and reset upgradeTime. Only
    /// a failure is acted on here.
    /// </summary>
    private void _JSONPG_StoC_GodPowerUpgradeCancelRs(object data)
    {
        JSONPG_StoC_GodPowerUpgradeCancelRs sData = data as JSONPG_StoC_GodPowerUpgradeCancelRs;

        if (sData.emResult != ENUM_GodPowerUpgradeCancelResult.ENUM_GodPowerUpgradeCancelRs_Success)
        {
            string warning = GameDataDB.StrID(7146) + string.Format(GameDataDB.StrID(7106), (int)sData.emResult);
            Singleton<GUIMessageBox>.instance.Show(warning, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            Project2App.instance.serverSevice.DisconnectGameServer();
            return;
        }
    }

    /// <summary>
    /// GetVisitorGift changes no local data before sending, so a successful reply needs no work in
    /// this handler.
    /// </summary>
    private void _JSONPG_StoC_GetVisitorGiftResult(object data)
    {
        JSONPG_StoC_GetVisitorGiftResult sData = data as JSONPG_StoC_GetVisitorGiftResult;

        if (sData.emResult != ENUM_GetVisitorGiftResult.ENUM_GetVisitorGiftRs_Success)
        {
            string warning = GameDataDB.StrID(7147) + string.Format(GameDataDB.StrID(7106), (int)sData.emResult);
            Singleton<GUIMessageBox>.instance.Show(warning, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            Project2App.instance.serverSevice.DisconnectGameServer();
            return;
        }
    }
    /// <summary>
    /// Same fatal failure pattern for trap purchases: a coded message, then a disconnect.
    /// TrapCreate changes no local data, so success does nothing here.
    /// </summary>
    private void _JSONPG_StoC_TrapCreateResult(object data)
    {
        JSONPG_StoC_TrapCreateResult sData = data as JSONPG_StoC_TrapCreateResult;

        if (sData.emResult != ENUM_TrapCreateResult.ENUM_TrapCreateRs_Success)
        {
            string warning = GameDataDB.StrID(7147) + string.Format(GameDataDB.StrID(7106), (int)sData.emResult);
            Singleton<GUIMessageBox>.instance.Show(warning, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            Project2App.instance.serverSevice.DisconnectGameServer();
            return;
        }
    }

    private void _JSONPG_StoC_TrapSetupResult(object data)
    {
        JSONPG_StoC_TrapSetupResult sData = data as JSONPG_StoC_TrapSetupResult;
    }


    /// <summary>
    /// Applies a building's construction or upgrade completion to the live map when it can, and
    /// otherwise queues the GUID in BuildingCompleteDuringCombat for later handling. Three
    /// completion types are dropped before anything is queued. The map is touched only in PVE mode
    /// once it has finished initialising. When road edit mode is on, the storage menu copy of the
    /// building is brought up to date as well.
    /// </summary>
    private void _JSONPG_StoC_BuildingCompleted(object data)
    {
        JSONPG_StoC_BuildingCompleted sData = data as JSONPG_StoC_BuildingCompleted;

        int iType = (int)sData.emType;
        int iGUID = sData.iGUID;

        // FlashDOne, Offline and OfflineRival completions return here without touching the map or
        // the deferred list, so nothing later in this method sees them.
        if (sData.emType == ENUM_BuildingCompletedType.ENUM_BuildingCompletedType_FlashDOne ||
            sData.emType == ENUM_BuildingCompletedType.ENUM_BuildingCompletedType_Offline ||
            sData.emType == ENUM_BuildingCompletedType.ENUM_BuildingCompletedType_OfflineRival)
        {
            return;
        }

        // Both conditions must hold. In any other mode, or before the map has initialised, the
        // GUID goes to the deferred list in the outer else.
        if (Project2App.instance.mapManager.GameMode == EditGameMode.PVE &&
            Project2App.instance.mapManager.IsMapInitialed == true)
        {
            Building building = Project2App.instance.mapManager.FindBuilding(iGUID);

            //國戰移動中不會用FindBuilding找到Building(因為移除Dictionary記錄)
            if (building == null)
            {
                //比對正在移動中的單位GUID
                if (Project2App.instance.mapManager.MovingBuildingGUID == iGUID)
                {
                    // Fallback for the case described above: if the GUID matches the building
                    // being moved, its Building component is used so the completion still lands on
                    // it.
                    building = Project2App.instance.mapManager.m_MovingBuilding.GetComponent<Building>();
                }
            }
            
            if (building != null)
            {
                // The building's current state decides which completion runs. A found building in
                // any other state is left unchanged and is not queued.
                if (building.State == ENUM_BuildingState.ENUM_BuildingState_Construction)
                {
                    building.BuildingComplete();
                }
                else if (building.State == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
                {
                    building.UpgradeComplete();
                }
            }
            else
            {
                // A building that is neither on the map nor being moved is remembered by GUID, the
                // same as when the map is not in PVE mode.
                Project2App.instance.BuildingCompleteDuringCombat.Add(iGUID);
            }

            //if build mod open, buildingStorage unit upgrade data need to change
            if (Project2App.instance.mapManager.RoadEditMode == true)
            {
                // This runs whether or not the building was found on the map above. It only acts
                // when the storage menu holds data for this GUID.
                bool rs = Singleton<GUIBuildingStorage>.instance.CheckHaveBuildingDataByGUID(iGUID);
                if (rs == true)
                {
                    // Only an Upgrade-state copy changes the storage slot data and redraws all
                    // slots. UnitInStorageMenuUpgradeComplete below runs for any state of a stored
                    // unit.
                    if (Project2App.instance.mapManager.GetBuildingDataCopy(iGUID).state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
                    {
                        Singleton<GUIBuildingStorage>.instance.UpgradeBuildingData(iGUID);
                        Singleton<GUIBuildingStorage>.instance.RefreshSlotAll();
                    }

                    Project2App.instance.mapManager.UnitInStorageMenuUpgradeComplete(iGUID);
                }
            }
        }
        else
        {
            // Not in PVE, or the map is not ready: defer the completion by GUID.
            Project2App.instance.BuildingCompleteDuringCombat.Add(iGUID);
        }
    }

    /// <summary>
    /// Applies a citizen assignment to a building after the server accepts it. It closes the wait
    /// dialog opened by BuildingAssign, reopens the building menu so it shows fresh data, and for a
    /// bunker chains a SetBunkerDefPos request. For other buildings it moves the citizen agents. It
    /// ends by updating citizen list selection and the user guide. A failure only shows a message;
    /// it does not disconnect.
    /// </summary>
    private void _JSONPG_StoC_BuildingAssignResult(object data)
    {
        // Closed before the result check, so the wait dialog goes away on failure too.
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        JSONPG_StoC_BuildingAssignResult sData = data as JSONPG_StoC_BuildingAssignResult;

        if (sData.emResult != ENUM_BuildingAssignResult.ENUM_BuildingAssignRs_Success)
        {
            string warning = GameDataDB.StrID(7148) + string.Format(GameDataDB.StrID(7106), (int)sData.emResult);
            Singleton<GUIMessageBox>.instance.Show(warning, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            return;
        }

        // Pairs with the "Before" logs in BuildingAssign, so the building state and business start
        // time can be compared across the request.
        Debug.Log("After emState:" + Project2App.instance.roleSystem.GetRoleData().buildingData[sData.iBuildingGUID].state);
        Debug.Log("After tStartTime:" + Project2App.instance.roleSystem.GetRoleData().buildingData[sData.iBuildingGUID].business.startTime);

        // Closing and reopening the menu with the same GUID rebuilds it from the updated building
        // data.
        if (GUIHUD.instance.IsBuildingMenuOpen() == true)
        {
            GUIHUD.instance.CloseBuildingMenu();
            GUIHUD.instance.OpenBuildingMenu(sData.iBuildingGUID);
        }

        // The same role-data entry already read by the debug logs above; the null check guards the
        // code that follows.
        S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[sData.iBuildingGUID];
        if (buildingData == null)
        {
            Debug.LogError("buildingData is null!");
            return;
        }

        S_Unit_Tmp buildingTemplete = GameDataDB.UnitDB.GetData(buildingData.tmpID);
        if (buildingTemplete == null)
        {
            Debug.LogError("buildingTemplete is null!");
            return;
        }

        Building building = Project2App.instance.mapManager.FindBuilding(sData.iBuildingGUID);

        // Bunkers take defenders at deploy points instead of workers. Throughout this class, -1 is
        // the empty-citizen value, so a real citizen GUID means one was placed in the slot.
        if (buildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Bunker)
        {
            if (sData.iCitizenGUID != -1)
            {
                // Picks a free deploy point for the new defender and sends that choice at once.
                // The reply arrives in _JSONPG_StoC_SetBunkerDefPosResult.
                int emptyPos = Project2App.instance.mapManager.FindEmptyDeployPoint(sData.iBuildingGUID);
                SetBunkerDefPos(sData.iBuildingGUID, sData.iPos, emptyPos);
            }

            // If the map is showing deploy points, they are shown again so the new assignment
            // appears.
            if (Project2App.instance.mapManager.IsDeployMode() == true)
            {
                Project2App.instance.mapManager.ShowDeployPoint();
            }
        }
        else
        {
            // For non-bunker buildings the new citizen is sent to work at the building and the
            // citizen it replaced, iOrgCitizenGUID, is dismissed. Both steps are skipped when
            // there is no AgentManager.
            if (Project2App.instance.mapManager.AgentManager != null)
            {
                Project2App.instance.mapManager.AgentManager.SendCitizenToWorking(sData.iCitizenGUID, Project2App.instance.mapManager.FindBuilding(sData.iBuildingGUID));
                Project2App.instance.mapManager.AgentManager.DismissCitizen(sData.iOrgCitizenGUID);
            }

        }

        // Moves the mini citizen list's selection to the assigned citizen, only while that list is
        // active.
        if (Singleton<GUICitizenListNew_Mini>.instance.gameObject.activeInHierarchy == true)
        {
            Singleton<GUICitizenListNew_Mini>.instance.m_CitizenListDynamicListController.SetSelectSlotIDByGUID(sData.iCitizenGUID);
        }

        if (Singleton<GUIBuilding>.instance.gameObject.activeInHierarchy == true)
        {
            //建築物選單進駐按鈕表框

            Singleton<GUIBuilding>.instance.SetSelectFrameOnAssignJobOrGuardButton(sData.iCitizenGUID);

            // When the building is a bunker, guide 16 has been played and guide 31 has not: guide
            // step 525 is shown if the building is not Disabled, and otherwise guide 31 is marked
            // as played without being shown.
            if (buildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Bunker && 
                Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(16) == true &&
                Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(31) == false)
            {
                if (buildingData.state != ENUM_BuildingState.ENUM_BuildingState_Disable)
                {
                    Singleton<GUIUserGuide>.instance.ShowUserGuide(525);
                }
                else
                {
                    Singleton<GUIUserGuide>.instance.SetUserGuidePlayed(31);
                }
            }
        }
    }

    /// <summary>
    /// Reports a rejected defender position with a coded message. There is no disconnect and no
    /// success action.
    /// </summary>
    private void _JSONPG_StoC_SetBunkerDefPosResult(object data)
    {
        JSONPG_StoC_SetBunkerDefPosResult sData = data as JSONPG_StoC_SetBunkerDefPosResult;

        if (sData.emResult != ENUM_SetBunkerDefPosResult.ENUM_SetBunkerDefPosRs_Success)
        {
            string warning = GameDataDB.StrID(7149) + string.Format(GameDataDB.StrID(7106), (int)sData.emResult);
            Singleton<GUIMessageBox>.instance.Show(warning, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            return;
        }
    }
    //----------------------------------特訓----------------------------------------
    private void _JSONPG_StoC_CitizenIntensifyResult(object data)
    {
        // Result of a training request. The wait dialog closes first in every case. Success runs
        // the intensify UI's success handling and logs code 2407, paired with
        // SetItemMallPointTransfer in CitizenIntensify. Any other result shows a coded message
        // without disconnecting.
        JSONPG_StoC_CitizenIntensifyResult sData = data as JSONPG_StoC_CitizenIntensifyResult;

        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        switch (sData.emResult)
        {
            case ENUM_CitizenIntensifyResult.ENUM_CitizenIntensifyRs_Success:
                Singleton<GUICitizenIntensify>.instance.IntensifySuccssProcess();
                Singleton<GUIWaitServerResponse>.instance.LogItemMallPointTransfer(2407);
                break;
            default:
                string warning = GameDataDB.StrID(7150) + string.Format(GameDataDB.StrID(7106), (int)sData.emResult);
                Singleton<GUIMessageBox>.instance.Show(warning, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
                break;
        }
    }

    private void _JSONPG_StoC_CitizenEvolutionResult(object data)
    {
        // Result of a star evolution. The wait dialog closes before the result check. Failure
        // shows a coded message and returns. Success hands off to the evolution UI, then logs code
        // 2408 for the transfer set by CitizenEvolution.
        JSONPG_StoC_CitizenEvolutionResult sData = data as JSONPG_StoC_CitizenEvolutionResult;

        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        if (sData.emResult != ENUM_CitizenEvolutionResult.ENUM_CitizenEvolutionRs_Success)
        {
            string warning = GameDataDB.StrID(7151) + string.Format(GameDataDB.StrID(7106), (int)sData.emResult);
            Singleton<GUIMessageBox>.instance.Show(warning, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            return;
        }

        Singleton<GUICitizenEvolution>.instance.EvolutionSuccess();
        Singleton<GUIWaitServerResponse>.instance.LogItemMallPointTransfer(2408);
    }

    /// <summary>
    /// On success it writes the lock flag into the local citizen data and refreshes whichever
    /// citizen lists and summon result view are awake and active. A failure shows a coded message.
    /// A GUID that is not in citizenData returns quietly without refreshing anything.
    /// </summary>
    private void _JSONPG_StoC_SetCitizenStaffLockResult(object data)
    {
        JSONPG_StoC_SetCitizenStaffLockResult sData = data as JSONPG_StoC_SetCitizenStaffLockResult;

        if (sData.emResult != ENUM_SetCitizenStaffLockResult.ENUM_SetCitizenStaffLockRs_Success)
        {
            string warning = GameDataDB.StrID(7152) + string.Format(GameDataDB.StrID(7106), (int)sData.emResult);
            Singleton<GUIMessageBox>.instance.Show(warning, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            return;
        }

        int iGUID = sData.iGUID;

        S_CitizenData citizenData = null;
        // TryGetValue leaves citizenData null for an unknown GUID, so the following check turns a
        // missing citizen into a silent return instead of an exception.
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(iGUID, out citizenData);
        if (citizenData == null)
        {
            return;
        }

        // Convert.ToBoolean on an int gives false for 0 and true for any other value, so iLock 1
        // or 2 both lock.
        citizenData.optionFlag.StuffLock = Convert.ToBoolean(sData.iLock);

        // m_IsAwake is tested first, and && short-circuits, so instance is not read for a
        // singleton that has not woken. The three blocks below use the same guard.
        if (Singleton<GUICitizenList_Min>.m_IsAwake == true && Singleton<GUICitizenList_Min>.instance.gameObject.activeInHierarchy == true)
        {
            Singleton<GUICitizenList_Min>.instance.UpdateRoleCitizenData(Project2App.instance.roleSystem.GetRoleData().roleDBID, citizenData);
        }

        if (Singleton<GUICitizenListNew_Mini>.m_IsAwake == true && Singleton<GUICitizenListNew_Mini>.instance.gameObject.activeInHierarchy == true)
        {
            Singleton<GUICitizenListNew_Mini>.instance.UpdateRoleCitizenData(Project2App.instance.roleSystem.GetRoleData().roleDBID, citizenData);
            Singleton<GUICitizenListNew_Mini>.instance.RefreshCitizenListAll();
        }

        if (Singleton<GUICitizenListNew_Full>.m_IsAwake == true && Singleton<GUICitizenListNew_Full>.instance.gameObject.activeInHierarchy == true)
        {
            Singleton<GUICitizenListNew_Full>.instance.UpdateRoleCitizenData(Project2App.instance.roleSystem.GetRoleData().roleDBID, citizenData);
            Singleton<GUICitizenListNew_Full>.instance.m_CitizenListDynamicListController.RefreshAllListObject();
            Singleton<GUICitizenListNew_Full>.instance.RefreshButton();
        }

        if (Singleton<GUISummonResult>.m_IsAwake == true && Singleton<GUISummonResult>.instance.gameObject.activeInHierarchy == true)
        {
            Singleton<GUISummonResult>.instance.RefreshSlotAll();
        }

    }

    /// <summary>
    /// Mirrors the server's barrack change into local role data by slot. Add and Switch both store
    /// iCitizenGUID at iPos, while Del stores -1 to empty the slot. Any other type changes no data
    /// but still refreshes the UI. A failure shows a coded message after the wait dialog is closed.
    /// </summary>
    private void _JSONPG_StoC_BarrackDeployResult(object data)
    {
        JSONPG_StoC_BarrackDeployResult sData = data as JSONPG_StoC_BarrackDeployResult;

        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        if (sData.emResult != ENUM_BarrackDeployResult.ENUM_BarrackDeployRs_Success)
        {
            string warning = GameDataDB.StrID(7153) + string.Format(GameDataDB.StrID(7106), (int)sData.emResult);
            Singleton<GUIMessageBox>.instance.Show(warning, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            return;
        }

        if (sData.emType == ENUM_BarrackDeployType.ENUM_BarrackDeployType_Add)
        {
            Project2App.instance.roleSystem.UpdateRoleBarrackDataByPos(Project2App.instance.roleSystem.GetRoleData().roleDBID, sData.iPos, sData.iCitizenGUID);
        }
        else if (sData.emType == ENUM_BarrackDeployType.ENUM_BarrackDeployType_Switch)
        {
            Project2App.instance.roleSystem.UpdateRoleBarrackDataByPos(Project2App.instance.roleSystem.GetRoleData().roleDBID, sData.iPos, sData.iCitizenGUID);
        }
        else if (sData.emType == ENUM_BarrackDeployType.ENUM_BarrackDeployType_Del)
        {
            Project2App.instance.roleSystem.UpdateRoleBarrackDataByPos(Project2App.instance.roleSystem.GetRoleData().roleDBID, sData.iPos, -1);
        }

        // The barrack UI is refreshed with no awake or active check, unlike the citizen list
        // below.
        Singleton<GUIBarrack>.instance.RefreshSlot();

        if (Singleton<GUICitizenListNew_Mini>.instance.gameObject.activeInHierarchy == true)
        {
            // 監獄居民可以移除
            Singleton<GUICitizenListNew_Mini>.instance.RefreshCitizenListAll();
            Singleton<GUICitizenListNew_Mini>.instance.ScalemRemoveButton();
        }
    }

    /// <summary>
    /// Result of hiring or dismissing the visiting mercenary. Both the wait dialog and the
    /// mercenary window close before the result is read, so they close on failure too. Two failure
    /// codes share one plain message with no number; every other failure gets the usual coded text.
    /// </summary>
    private void _JSONPG_StoC_VisitorEmployResult(object data)
    {
        JSONPG_StoC_VisitorEmployResult sData = data as JSONPG_StoC_VisitorEmployResult;

        Singleton<GUIWaitServerResponse>.instance.CloseEX();
        Singleton<GUIGuestMercenary>.instance.CloseEX();

        if (sData.emResult != ENUM_VisitorEmployResult.ENUM_VisitorEmployRs_Success)
        {
            string warning = string.Empty;

            switch (sData.emResult)
            {
                // CheckTmpIDFail and CheckPriceFail fall through to the same message, which has no
                // result code appended.
                case ENUM_VisitorEmployResult.ENUM_VisitorEmployRs_CheckTmpIDFail:
                case ENUM_VisitorEmployResult.ENUM_VisitorEmployRs_CheckPriceFail:
                    warning = GameDataDB.StrID(7155);
                    break;
                default:
                    warning = GameDataDB.StrID(7154) + string.Format(GameDataDB.StrID(7106), (int)sData.emResult);
                    break;
            }

            Singleton<GUIMessageBox>.instance.Show(warning, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            return;
        }

        // 放棄
        if (sData.iTmpID == -1)
        {
            Project2App.instance.mapManager.AgentManager.m_Ronin.SetGiveUp();
        }
        else
        {
            // A tmpID other than -1 means a hire. Only this branch logs code 2409, although
            // VisitorEmploy calls SetItemMallPointTransfer for give-ups as well.
            Project2App.instance.mapManager.AgentManager.m_Ronin.SetHire();
            Singleton<GUIWaitServerResponse>.instance.LogItemMallPointTransfer(2409);
        }
    }

    #endregion

    /// <summary>
    /// Ends a visit request begun by VisitSomeone. Success starts the visit; failure shows a
    /// message chosen by result code. In both cases EndReciveData is then told whether the request
    /// succeeded, which closes the StartReciveData call made when sending.
    /// </summary>
    private void _JSONPG_StoC_VisitSomeoneResult(object data)
    {
        JSONPG_StoC_VisitSomeoneResult sData = data as JSONPG_StoC_VisitSomeoneResult;

        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        if (sData.emResult == ENUM_VisitSomeoneResult.ENUM_VisitSomeoneRs_Success)
        {
            Project2App.instance.m_VisitSystem.StartVisit();
        }
        else
        {
            string warning = string.Empty;
            switch (sData.emResult)
            {
                case ENUM_VisitSomeoneResult.ENUM_VisitSomeoneRs_GetRoleFail:
                    warning = GameDataDB.StrID(0);
                    break;
                case ENUM_VisitSomeoneResult.ENUM_VisitSomeoneRs_OpenIDNotExit:
                    warning = GameDataDB.StrID(0);
                    break;
                case ENUM_VisitSomeoneResult.ENUM_VisitSomeoneRs_QueryFail:
                    warning = GameDataDB.StrID(0);
                    break;
                default:
                    warning = GameDataDB.StrID(0);
                    break;
            }
            Singleton<GUIMessageBox>.instance.Show(warning, GameDataDB.StrID(0), ENUM_MessageBoxType.OK);
        }


        // Runs after both branches, so the visit system's receive phase is always closed, with
        // true only for Success.
        Project2App.instance.m_VisitSystem.EndReciveData(sData.emResult == ENUM_VisitSomeoneResult.ENUM_VisitSomeoneRs_Success);
    }

    /// <summary>
    /// Closes the wait dialog, then either shows a coded failure message or tells the guild channel
    /// UI that the zone message was sent.
    /// </summary>
    private void _JSONPG_StoC_SendZoneMsgResult(object data)
    {
                JSONPG_StoC_SendZoneMsgResult sData = data as JSONPG_StoC_SendZoneMsgResult;

                Singleton<GUIWaitServerResponse>.instance.CloseEX();

                if (sData.emResult != ENUM_SendZoneMsgResult.ENUM_SendZoneMsgRs_Success)
                {
                    string warning = GameDataDB.StrID(7169) + string.Format(GameDataDB.StrID(7106), (int)sData.emResult);
                    Singleton<GUIMessageBox>.instance.Show(warning, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
                    return;
                }

                Singleton<GUIGuildChannel>.instance.SendZoneMessageSucceed();
    }

    #region  Json send function

    /// <summary>
    /// Sends a batch edit as three groups of arrays: the _R group carries GUIDs, template IDs and
    /// coordinates, while _B and _D carry GUIDs and coordinates only. Nothing is checked here, not
    /// even that arrays in one group have equal length. The reply is handled by
    /// _JSONPG_StoC_MultiEditResult, which disconnects on failure.
    /// </summary>
    public static void MultiEdit(int[] GUIDs_R, int[] TmpIDs_R, int[] Xs_R, int[] Ys_R, int[] GUIDs_B, int[] Xs_B, int[] Ys_B, int[] GUIDs_D, int[] Xs_D, int[] Ys_D)
    {
        VeldavelServerService.send(new JSONPG_CtoS_MultiEdit
        {
            GUIDs_R = GUIDs_R,
            TmpIDs_R = TmpIDs_R,
            Xs_R = Xs_R,
            Ys_R = Ys_R,

            GUIDs_B = GUIDs_B,
            Xs_B = Xs_B,
            Ys_B = Ys_B,

            GUIDs_D = GUIDs_D,
            Xs_D = Xs_D,
            Ys_D = Ys_D,
        });
    }

    /// <summary>
    /// Checks that the template exists, is editable and is unlocked at the current castle level,
    /// then sends the create with PKID 302. Deco GUIDs are shifted before sending. Each check that
    /// fails shows a debug box and returns false without sending. On success the mall-point
    /// transfer is set for the 2405 log in _JSONPG_StoC_UnitCreateResult.
    /// </summary>
    public static bool UnitCreate(ENUM_UnitType type, int guid, int tmpID, int x, int y)
    {

        S_Unit_Tmp unitTemplet = GameDataDB.UnitDB.GetData(tmpID);
        if (unitTemplet == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得場景單位樣版", "JSONPG_CtoS_UnitCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // The shift uses the template's type, not the type argument. For example, a deco with guid
        // 1005 is sent as 5. It runs before the CantEdit check, but guid is a local copy and only
        // affects the packet.
        if (unitTemplet.Type == ENUM_UnitType.ENUM_UnitType_Deco)
        {
            guid -= 1000;
        }

        if (unitTemplet.CantEdit == 1)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("此場景單位不可編輯", "JSONPG_CtoS_UnitCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // EnableLv above the castle level rejects the request; equal passes. For example, EnableLv
        // 5 against castle level 4 fails, and against level 5 it succeeds.
        int castleLv = Project2App.instance.roleSystem.GetRoleData().GetCastleLv();
        if (unitTemplet.EnableLv > castleLv)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("主堡等級不足", "JSONPG_CtoS_UnitCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // This packet, like UnitCancel, Destroy and Move, sets its PKID explicitly.
        VeldavelServerService.send(new JSONPG_CtoS_UnitCreate
        {
            PKID = 302,
            emType = type,
            iGUID = guid,
            iTmpID = tmpID,
            x = x,
            y = y
        });

        Singleton<GUIWaitServerResponse>.instance.SetItemMallPointTransfer();
        return true;
    }

    /// <summary>
    /// Cancels a unit that is still under construction. For building-type units the template comes
    /// from the building's data, and its state must be Construction. For any other type iTmpId
    /// stays -1, so the template lookup uses -1 and the request is rejected unless UnitDB holds
    /// such an entry. There is no wait dialog or transfer log.
    /// </summary>
    public static bool UnitCreateCancel(ENUM_UnitType type, int guid)
    {
        int iTmpId = -1;
        if (C_RoleDataEx.IsBuildingUnit(type) == true)
        {
            S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[guid];
            if (buildingData == null)
            {
                Singleton<GUIMessageBox>.instance.DebugShow("無法取得場景單位資料", "JSONPG_CtoS_UnitCreateCancel Failed!", ENUM_MessageBoxType.OK);
                return false;
            }

            // Only a building still under construction can be cancelled; upgrades have their own
            // cancel in BuildingUpgradeCancel.
            if (buildingData.state != ENUM_BuildingState.ENUM_BuildingState_Construction)
            {
                Singleton<GUIMessageBox>.instance.DebugShow("狀態不正確", "JSONPG_CtoS_UnitCreateCancel Failed!", ENUM_MessageBoxType.OK);
                return false;
            }
            iTmpId = buildingData.tmpID;
        }
        S_Unit_Tmp unitTemplet = GameDataDB.UnitDB.GetData(iTmpId);
        if (unitTemplet == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得場景單位樣版", "JSONPG_CtoS_UnitCreateCancel Failed!", ENUM_MessageBoxType.OK);
            return false;

        }
        if (unitTemplet.CantEdit == 1)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("此場景單位不可編輯", "JSONPG_CtoS_UnitCreateCancel Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        VeldavelServerService.send(new JSONPG_CtoS_UnitCreateCancel
        {
            PKID = 304,
            emType = type,
            iGUID = guid
        });

        return true;
    }

    /// <summary>
    /// Removes a road, building or deco. Roads take their template from roadData, and buildings and
    /// decos take theirs from buildingData. Any other type leaves iTmpId at 0, so template 0 is
    /// checked. Non-editable units are refused. PKID 306 is sent with no local change and no result
    /// listener in this class.
    /// </summary>
    public static bool UnitDestroy(ENUM_UnitType type, int guid)
    {
        int iTmpId = 0;
        if (type == ENUM_UnitType.ENUM_UnitType_Road)
        {
            S_RoadData roadData = Project2App.instance.roleSystem.GetRoleData().roadData[guid];
            if (roadData == null)
            {
                Singleton<GUIMessageBox>.instance.DebugShow("無法取得場景單位資料", "JSONPG_CtoS_UnitDestroy Failed!", ENUM_MessageBoxType.OK);
                return false;
            }

            iTmpId = roadData.tmpID;
        }
        else if (C_RoleDataEx.IsBuildingUnit(type) == true || type == ENUM_UnitType.ENUM_UnitType_Deco)
        {
            S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[guid];
            if (buildingData == null)
            {
                Singleton<GUIMessageBox>.instance.DebugShow("無法取得場景單位資料", "JSONPG_CtoS_UnitDestroy Failed!", ENUM_MessageBoxType.OK);
                return false;
            }

            iTmpId = buildingData.tmpID;
        }

        S_Unit_Tmp unitTemplet = GameDataDB.UnitDB.GetData(iTmpId);
        if (unitTemplet == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得場景單位樣版", "JSONPG_CtoS_UnitDestroy Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (unitTemplet.CantEdit == 1)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("此場景單位不可編輯", "JSONPG_CtoS_UnitCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // The deco shift here follows the type argument, after all checks, and only changes the
        // value placed in the packet (1005 becomes 1005 - 1000 = 5).
        if (type == ENUM_UnitType.ENUM_UnitType_Deco)
        {
            guid -= 1000;
        }

           

        VeldavelServerService.send(new JSONPG_CtoS_UnitDestroy
        {
            PKID = 306,
            emType = type,
            iGUID = guid
        });

        return true;
    }

    /// <summary>
    /// Moves a building or deco to new map coordinates. Roads and other types are not looked up, so
    /// their template ID stays 0. The coordinates are sent without any bounds or overlap check
    /// here. Like UnitCreate, the deco shift follows the template's type.
    /// </summary>
    public static bool UnitMove(ENUM_UnitType type, int guid, int newX, int newY)
    {
        int iTmpId = 0;
        if (C_RoleDataEx.IsBuildingUnit(type) == true || type == ENUM_UnitType.ENUM_UnitType_Deco)
        {
            S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[guid];
            if (buildingData == null)
            {
                Singleton<GUIMessageBox>.instance.DebugShow("無法取得場景單位資料", "JSONPG_CtoS_UnitMove Failed!", ENUM_MessageBoxType.OK);
                return false;
            }

            iTmpId = buildingData.tmpID;
        }

        S_Unit_Tmp unitTemplet = GameDataDB.UnitDB.GetData(iTmpId);
        if (unitTemplet == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得場景單位樣版", "JSONPG_CtoS_UnitMove Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (unitTemplet.CantEdit == 1)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("此場景單位不可編輯", "JSONPG_CtoS_UnitMove Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (unitTemplet.Type == ENUM_UnitType.ENUM_UnitType_Deco)
        {
            guid -= 1000;
        }

        VeldavelServerService.send(new JSONPG_CtoS_UnitMove
        {
            PKID = 308,
            emType = type,
            iGUID = guid,
            iNewX = newX,
            iNewY = newY
        });

        return true;
    }

    /// <summary>
    /// Starts an upgrade. The live Building object must pass its own two upgrade checks, and the
    /// next-level template must exist and be unlocked by the castle level. A castle also needs
    /// enough construction level. The building is switched to its upgrade data locally before the
    /// packet goes out; the result handler only disconnects on failure. FindBuilding's result is
    /// used without a null check.
    /// </summary>
    public static bool BuildingUpgrade(int guid)
    {
        Building building = Project2App.instance.mapManager.FindBuilding(guid);

        if (building.CanUpgradeNotCheckResources(true) == false)
        {
            return false;
        }
        if (building.CanFunctionBuildingUpgrade(true) == false)
        {
            return false;
        }

        S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[guid];
        if (buildingData == null)
        {
            Debug.LogWarning("buildingData == null");
            return false;
        }

        // Levels are consecutive template IDs: the next level is tmpID + 1, so a building at tmpID
        // 1203 upgrades to template 1204. A missing template marks the maximum level.
        S_Unit_Tmp unitTmp_New = GameDataDB.UnitDB.GetData(buildingData.tmpID + 1);
        if (unitTmp_New == null)
        {
            Debug.LogWarning("unitTmp_New == null");
            return false;
        }

        if (unitTmp_New.EnableLv > Project2App.instance.roleSystem.GetRoleData().GetCastleLv())
        {
            Singleton<GUIMessageBox>.instance.DebugShow("主堡等級不足", "DataUpdateForUpgrade Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // Castles are additionally limited by the role's gameLv against the new template's
        // BuildLimit; other building types skip this check.
        if (unitTmp_New.Type == ENUM_UnitType.ENUM_UnitType_Castle)
        {
            if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.gameLv < unitTmp_New.BuildLimit)
            {
                Singleton<GUIMessageBox>.instance.DebugShow("建設等級不足", "DataUpdateForUpgrade Failed!", ENUM_MessageBoxType.OK);
                return false;
            }
        }

        // The local data changes before the send and is not rolled back by anything in this class.
        building.DataUpdateForUpgrade();

        VeldavelServerService.send(new JSONPG_CtoS_BuildingUpgrade
        {
            iGUID = guid,
        });


        Singleton<GUIWaitServerResponse>.instance.SetItemMallPointTransfer();
        return true;
    }

    /// <summary>
    /// Cancels an upgrade in progress and reverts locally before sending. While upgrading, tmpID
    /// already holds the new level, so tmpID - 1 is the level to return to. Half the current
    /// level's Cost is refunded as gold. If AddGold fails, the request stops before any data is
    /// changed.
    /// </summary>
    public static bool BuildingUpgradeCancel(int guid)
    {
        S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[guid];
        if (buildingData == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得建築物資料", "BuildingUpgradeCancel Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_Unit_Tmp unitTmp_Now = GameDataDB.UnitDB.GetData(buildingData.tmpID);
        if (unitTmp_Now == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得場景單位樣版", "BuildingUpgradeCancel Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_Unit_Tmp unitTmp_Pre = GameDataDB.UnitDB.GetData(buildingData.tmpID - 1);
        if (unitTmp_Pre == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得場景單位樣版", "BuildingUpgradeCancel Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (buildingData.state != ENUM_BuildingState.ENUM_BuildingState_Upgrade)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("狀態不正確", "BuildingUpgradeCancel Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // Integer division rounds down: Cost 1001 refunds 500.
        int iReturnCost = unitTmp_Now.Cost / 2;
        if (Project2App.instance.roleSystem.AddGold(iReturnCost, false) == false)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("給予金幣失敗", "BuildingUpgradeCancel Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // tmpID, hp and createTime are reset to the previous level's template. The state field is
        // not touched here.
        buildingData.tmpID = unitTmp_Pre.GUID;
        buildingData.hp = unitTmp_Pre.Attr.MaxHP;
        buildingData.createTime = DateTime.UtcNow + Project2App.instance.CorrectionTime;

        VeldavelServerService.send(new JSONPG_CtoS_BuildingUpgradeCancel
        {
            iGUID = guid
        });

        return true;
    }

    /// <summary>
    /// Sends an empty repair request with no local checks and always returns true.
    /// </summary>
    public static bool BuildingRepair()
    {
        JSONPG_CtoS_BuildingRepair packet = new JSONPG_CtoS_BuildingRepair();
        VeldavelServerService.send(packet);

        return true;
    }

    /// <summary>
    /// Forwards the harvest count for one building unchanged. No local check or resource update is
    /// made here.
    /// </summary>
    public static bool BusinessHarvest(int buildingGUID, int count)
    {
        VeldavelServerService.send(new JSONPG_CtoS_BusinessHarvest
        {
            iBuildingGUID = buildingGUID,
            iCount = count
        });

        return true;
    }

    /// <summary>
    /// Queues god-power production. pos 0 to 4 picks one god power with the given count, and pos -1
    /// fills every owned god power up to its cap. The temple must exist and be neither under
    /// construction nor upgrading, and no god power may be upgrading. Local waitCounts change
    /// first, then the temple, HUD, PVE and PVP pray buttons refresh, and finally the packet goes
    /// out. Success pairs with the 2406 log.
    /// </summary>
    public static bool GodPowerCreate(int pos, int count)
    {
        // Valid input is pos in [-1, 4] and count in [1, 20]. For example, pos 5 or count 21 is
        // rejected.
        if (pos < -1 || pos >= 5 || count <= 0 || count > 20)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("參數不正確", "JSONPG_CtoS_GodPowerCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_BuildingData castleData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple);
        if (castleData == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得神殿建築物資料", "JSONPG_CtoS_GodPowerCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_Unit_Tmp castleTmp_New = GameDataDB.UnitDB.GetData(castleData.tmpID);
        if (castleTmp_New == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得神殿場景單位樣版", "JSONPG_CtoS_GodPowerCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (castleData.state == ENUM_BuildingState.ENUM_BuildingState_Construction || castleData.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("神殿狀態不正確", "JSONPG_CtoS_GodPowerCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerUpgrading() == true)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("神力升級時不可生產神力", "JSONPG_CtoS_GodPowerCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // Single god power: count is checked against its cap inside GodPowerCreateForClient, which
        // also raises waitCount.
        if (pos > -1)
        {
            if (GodPowerCreateForClient(pos, count, false) == false)
            {
                return false;
            }
        }
        else //pos==-1
        {
            // Fill-all: if one god power fails partway, the method returns false without sending,
            // and waitCounts already raised for earlier entries stay raised.
            foreach (KeyValuePair<int, S_GodPower> pair in Project2App.instance.roleSystem.GetRoleData().godPower)
            {
                // God powers the player does not own are skipped, as are those with no template or
                // already at their cap.
                bool rs = GUITemple.GetIsOwnGodPower(pair.Key);

                if (rs == false)
                {
                    continue;
                }

                S_GodPower_Tmp godPower_Tmp = GUITemple.GetGodPowerTemplate(pair.Key);
                if (godPower_Tmp == null)
                {
                    continue;
                }

                int iNowAmount = pair.Value.nowCount + pair.Value.waitCount;
                int iMaxHeap = Math.Min(godPower_Tmp.MaxHeap, 20);
                if (iNowAmount >= iMaxHeap)
                {
                    continue;
                }

                // The top-up amount is the room left under MaxHeap, capped at 20. With MaxHeap 10,
                // nowCount 4 and waitCount 3, 3 more are queued.
                int iDiffAmount = iMaxHeap - iNowAmount;
                if (GodPowerCreateForClient(pair.Key, iDiffAmount, true) == false)
                {
                    return false;
                }
            }
        }


        Singleton<GUITemple>.instance.GodPowerCreateProcessInvoke();

        if (Singleton<GUITemple>.m_IsAwake == true && Singleton<GUITemple>.instance.gameObject.activeInHierarchy == true)
        {
            Singleton<GUITemple>.instance.RefreshDataAll();

        }
        Singleton<GUITemple>.instance.RefreshBuildingTime();


        if (GUIHUD.instance != null)
        {
            GUIHUD.instance.UpdatePrayAllButton();
        }

        if (Singleton<GUIPVE>.m_IsAwake == true && Singleton<GUIPVE>.instance.gameObject.activeInHierarchy == true)
        {
            Singleton<GUIPVE>.instance.UpdatePrayAllButton();
        }

        if (Singleton<GUIPVP>.m_IsAwake == true && Singleton<GUIPVP>.instance.gameObject.activeInHierarchy == true)
        {
            Singleton<GUIPVP>.instance.UpdatePrayAllButton();
        }

        // The packet carries the caller's pos and count. For pos -1 the per-power amounts computed
        // above are not sent; count is still required to be in [1, 20].
        VeldavelServerService.send(new JSONPG_CtoS_GodPowerCreate
        {
            iPos = pos,
            iCount = count
        });

        Singleton<GUIWaitServerResponse>.instance.SetItemMallPointTransfer();
        return true;
    }


    /// <summary>
    /// Applies one production request to local data. It finds the god power's template from its
    /// slot and level, checks template times, temple level and capacity, then raises waitCount. It
    /// also gives the god power a queue order if it has none and starts its clock if it is first in
    /// that order. bCreateAll does not change any step here.
    /// </summary>
    private static bool GodPowerCreateForClient(int pos, int count, bool bCreateAll)
    {
        S_GodPower godPower = Project2App.instance.roleSystem.GetRoleData().GetGodPower_ByPos(pos);
        if (godPower == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得神力資料", "JSONPG_CtoS_GodPowerCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // Template IDs combine slot and level: slot 2 at level 3 gives (2 + 1) * 10 + 3 = 33. The
        // same formula appears in the cancel and upgrade paths.
        int godPowerTmp_ID = (pos + 1) * 10 + godPower.lv;
        S_GodPower_Tmp godPowerTmp_New = GameDataDB.GodPowerDB.GetData(godPowerTmp_ID);
        if (godPowerTmp_New == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得神力樣版", "JSONPG_CtoS_GodPowerCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // Templates whose CreateTime or UpgradeTime exceeds 1728000 are refused.
        if (godPowerTmp_New.CreateTime > 1728000 || godPowerTmp_New.UpgradeTime > 1728000)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("神力樣版資料錯誤", "JSONPG_CtoS_GodPowerCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_BuildingData castleData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple);
        if (castleData == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得神殿建築物資料", "JSONPG_CtoS_GodPowerCreateCancel Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        int castleEnableLv = Project2App.instance.roleSystem.GetRoleData().GetBuildingLv(castleData);
        if (godPowerTmp_New.EnableLv > castleEnableLv)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("神殿等級不足", "JSONPG_CtoS_GodPowerCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        int iMaxHeap = Math.Min(godPowerTmp_New.MaxHeap, 20);

        // Stored plus queued plus requested must not pass min(MaxHeap, 20). For example, nowCount
        // 4, waitCount 3 and count 5 give 12, which is rejected when MaxHeap is 10; count 3 gives
        // 10 and passes.
        int iTotalCount = godPower.nowCount + godPower.waitCount + count;
        if (iTotalCount > iMaxHeap)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("神力空間已滿", "JSONPG_CtoS_GodPowerCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        godPower.waitCount += count;
        // createOrder 0 means the god power is not in the production queue yet, so it takes the
        // next free order.
        if (godPower.createOrder == 0)
        {
            godPower.createOrder = Project2App.instance.roleSystem.GetRoleData().GetGPFreeCreateOrder();
        }
        // Only the god power at order 1 gets a running clock. createTime at or before 1970-01-01
        // is the "not started" value used throughout this class.
        if (godPower.createOrder == 1 && godPower.createTime <= new DateTime(1970, 1, 1))
        {
            godPower.createTime = DateTime.UtcNow + Project2App.instance.CorrectionTime;
        }

        return true;
    }

    /// <summary>
    /// Cancels queued production and refunds SP locally before sending. pos -1 refunds all queues
    /// and clears every create order. A single pos cancels count items and, when its queue empties,
    /// passes the running clock to the next god power in order. The input range matches
    /// GodPowerCreate, and at least one god power must be creating.
    /// </summary>
    public static bool GodPowerCreateCancel(int pos, int count)
    {
        if (pos < -1 || pos >= 5 || count <= 0 || count > 20)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("參數不正確", "JSONPG_CtoS_GodPowerCreateCancel Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple);
        if (buildingData == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得神殿建築物資料", "JSONPG_CtoS_GodPowerCreateCancel Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerCreating() == false)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("沒有可取消的神力", "JSONPG_CtoS_GodPowerCreateCancel Failed!", ENUM_MessageBoxType.OK);
            return false;
        }


        if (pos == -1)
        {
            int iTotalReturnSP = 0;
            int iGPCount;
            foreach (KeyValuePair<int, S_GodPower> pair in Project2App.instance.roleSystem.GetRoleData().godPower)
            {
                // Same slot-and-level template formula as creation; entries without a template are
                // skipped and earn no refund.
                int iGodPowerTmp_ID = (pair.Key + 1) * 10 + pair.Value.lv;
                S_GodPower_Tmp godPowerTmp = GameDataDB.GodPowerDB.GetData(iGodPowerTmp_ID);
                if (godPowerTmp == null)
                {
                    continue;
                }


                if (pair.Value.waitCount <= 0)
                {
                    continue;
                }
                else
                {
                    // Each queue refunds CreateCost per item for at most 20 items. For example,
                    // waitCount 25 with CreateCost 30 refunds 20 * 30 = 600.
                    iGPCount = Math.Min(pair.Value.waitCount, 20);
                    iTotalReturnSP = iTotalReturnSP + (godPowerTmp.CreateCost * iGPCount);
                }
            }

            if (iTotalReturnSP > 0)
            {
                // The AddSP result is not checked on this path; CancelAllGPCreating then runs in
                // every case.
                Project2App.instance.roleSystem.AddSP(iTotalReturnSP, false);
            }

            Project2App.instance.roleSystem.GetRoleData().CancelAllGPCreating();
        }
        else
        {
            S_GodPower godPower = Project2App.instance.roleSystem.GetRoleData().GetGodPower_ByPos(pos);
            if (godPower == null)
            {
                Singleton<GUIMessageBox>.instance.DebugShow("無法取得神力資料", "JSONPG_CtoS_GodPowerCreateCancel Failed!", ENUM_MessageBoxType.OK);
                return false;
            }

            int iGodPowerTmp_ID = (pos + 1) * 10 + godPower.lv;
            S_GodPower_Tmp godPowerTmp = GameDataDB.GodPowerDB.GetData(iGodPowerTmp_ID);
            if (godPowerTmp == null)
            {
                Singleton<GUIMessageBox>.instance.DebugShow("無法取得神力樣版", "JSONPG_CtoS_GodPowerCreateCancel Failed!", ENUM_MessageBoxType.OK);
                return false;
            }


            if (godPower.waitCount <= 0)
            {
                Singleton<GUIMessageBox>.instance.DebugShow("神力資料不正確", "JSONPG_CtoS_GodPowerCreateCancel Failed!", ENUM_MessageBoxType.OK);
                return false;
            }
            else
            {
                // Cancelling more than is queued is refused, so waitCount cannot go negative on
                // this path.
                if (count > godPower.waitCount)
                {
                    Singleton<GUIMessageBox>.instance.DebugShow("參數不正確", "JSONPG_CtoS_GodPowerCreateCancel Failed!", ENUM_MessageBoxType.OK);
                    return false;
                }
            }

            count = Math.Min(count, 20);
            // Refund is CreateCost times the cancelled count: 4 items at CreateCost 30 return 120
            // SP.
            int iReturnSP = godPowerTmp.CreateCost * count;
            if (iReturnSP > 0)
            {
                Project2App.instance.roleSystem.AddSP(iReturnSP, false);
            }

            godPower.waitCount -= count;

            // Once the queue is empty, its create order is released. If its clock was running, the
            // clock is reset to the 1970 value and the god power now highest in the order starts
            // its own clock from the current corrected time.
            if (godPower.waitCount <= 0)
            {
                Project2App.instance.roleSystem.GetRoleData().UpdateGPCreateOrder_CreateCancel(godPower.createOrder);

                if (godPower.createTime > new DateTime(1970, 1, 1))
                {
                    godPower.createTime = new DateTime(1970, 1, 1);

                    // A negative position means no other god power is queued, so no clock is
                    // started.
                    int iHighestPos = Project2App.instance.roleSystem.GetRoleData().GetGPHighestCreateOrderPos();
                    if (iHighestPos >= 0)
                    {
                        S_GodPower godPowerHighest = Project2App.instance.roleSystem.GetRoleData().GetGodPower_ByPos(iHighestPos);
                        if (godPowerHighest == null)
                        {
                            Singleton<GUIMessageBox>.instance.DebugShow("無法取得神力資料", "JSONPG_CtoS_GodPowerCreateCancel Failed!", ENUM_MessageBoxType.OK);
                            return false;
                        }

                        // This template is looked up only to confirm it exists; failing here
                        // returns after the refund and the waitCount change have already been
                        // made.
                        iGodPowerTmp_ID = (iHighestPos + 1) * 10 + godPowerHighest.lv;
                        S_GodPower_Tmp godPowerTmpHighest = GameDataDB.GodPowerDB.GetData(iGodPowerTmp_ID);
                        if (godPowerTmpHighest == null)
                        {
                            Singleton<GUIMessageBox>.instance.DebugShow("無法取得神力樣版", "JSONPG_CtoS_GodPowerCreateCancel Failed!", ENUM_MessageBoxType.OK);
                            return false;
                        }

                        godPowerHighest.createTime = DateTime.UtcNow + Project2App.instance.CorrectionTime;
                    }
                }
            }
        }

        // The UI refreshes before sending. Unlike creation, no mall-point transfer is set for
        // cancels.
        Singleton<GUITemple>.instance.GodPowerCreateProcessInvoke();

        if (Singleton<GUITemple>.m_IsAwake == true && Singleton<GUITemple>.instance.gameObject.activeInHierarchy == true)
        {
            Singleton<GUITemple>.instance.RefreshDataAll();
        }

        Singleton<GUITemple>.instance.RefreshBuildingTime();

        VeldavelServerService.send(new JSONPG_CtoS_GodPowerCreateCancel
        {
            iPos = pos,
            iCount = count
        });

        return true;
    }

    /// <summary>
    /// Starts a god-power level upgrade. pos must be 0 to 4, with no fill-all value. The temple
    /// must be idle, and no god power may be upgrading or producing. The current and next templates
    /// must exist, and the next one must be unlocked by the temple level. Setting upgradeTime to
    /// the corrected current time marks the upgrade locally before sending. Success pairs with the
    /// 2406 log.
    /// </summary>
    public static bool GodPowerUpgrade(int pos)
    {
        if (pos < 0 || pos >= 5)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("參數不正確", "JSONPG_CtoS_GodPowerUpgrade Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_BuildingData castleData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple);
        if (castleData == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得神殿建築物資料", "JSONPG_CtoS_GodPowerUpgrade Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_Unit_Tmp castleTmp_New = GameDataDB.UnitDB.GetData(castleData.tmpID);
        if (castleTmp_New == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得神殿場景單位樣版", "JSONPG_CtoS_GodPowerUpgrade Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (castleData.state == ENUM_BuildingState.ENUM_BuildingState_Construction || castleData.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("神殿狀態不正確", "JSONPG_CtoS_GodPowerUpgrade Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerUpgrading() == true)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("已有正在升級中的神力", "JSONPG_CtoS_GodPowerUpgrade Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerCreating() == true)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("神力生產時不可升級神力", "JSONPG_CtoS_GodPowerUpgrade Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_GodPower godPower = Project2App.instance.roleSystem.GetRoleData().GetGodPower_ByPos(pos);
        if (godPower == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得神力資料", "JSONPG_CtoS_GodPowerCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // Levels above 10 are refused; level 10 itself passes this check and then depends on a
        // next template existing.
        if (godPower.lv > 10)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("神力等級已達上限", "JSONPG_CtoS_GodPowerUpgrade Failed!", ENUM_MessageBoxType.OK);
            return false;
        }


        int godPowerTmp_ID = (pos + 1) * 10 + godPower.lv;
        S_GodPower_Tmp godPowerTmp_Now = GameDataDB.GodPowerDB.GetData(godPowerTmp_ID);
        if (godPowerTmp_Now == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得神力樣版", "JSONPG_CtoS_GodPowerUpgrade Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // The next level's template is the current ID + 1: template 33 upgrades to 34.
        S_GodPower_Tmp godPowerTmp_New = GameDataDB.GodPowerDB.GetData(godPowerTmp_ID + 1);
        if (godPowerTmp_New == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得神力樣版", "JSONPG_CtoS_GodPowerUpgrade Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (godPowerTmp_Now.CreateTime > 1728000 || godPowerTmp_Now.UpgradeTime > 1728000)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("神力樣版資料錯誤", "JSONPG_CtoS_GodPowerUpgrade Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (godPowerTmp_New.EnableLv > Project2App.instance.roleSystem.GetRoleData().GetBuildingLv(castleData))
        {
            Singleton<GUIMessageBox>.instance.DebugShow("神殿等級不足", "JSONPG_CtoS_GodPowerUpgrade Failed!", ENUM_MessageBoxType.OK);
            return false;
        }


        // A time after 1970-01-01 is what GodPowerUpgradeCancel checks to see that an upgrade is
        // running.
        godPower.upgradeTime = DateTime.UtcNow + Project2App.instance.CorrectionTime;

        Singleton<GUITemple>.instance.GodPowerUpgradeProcessInvoke();

        if (Singleton<GUITemple>.m_IsAwake == true && Singleton<GUITemple>.instance.gameObject.activeInHierarchy == true)
        {
            Singleton<GUITemple>.instance.RefreshDataAll();
        }
        Singleton<GUITemple>.instance.RefreshBuildingTime();

        VeldavelServerService.send(new JSONPG_CtoS_GodPowerUpgrade
        {
            iPos = pos
        });

        Singleton<GUIWaitServerResponse>.instance.SetItemMallPointTransfer();
        return true;
    }

    /// <summary>
    /// Cancels a running god-power upgrade: it requires upgradeTime to be set, refunds half the
    /// current template's UpgradeCost as SP, resets upgradeTime to the 1970 value, refreshes the
    /// temple UI and then sends. If AddSP fails, nothing is reset and nothing is sent.
    /// </summary>
    public static bool GodPowerUpgradeCancel(int pos)
    {
        if (pos < 0 || pos >= 5)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("參數不正確", "JSONPG_CtoS_GodPowerUpgradeCancel Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_BuildingData castleData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple);
        if (castleData == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得神殿建築物資料", "JSONPG_CtoS_GodPowerUpgradeCancel Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_Unit_Tmp castleTmp_New = GameDataDB.UnitDB.GetData(castleData.tmpID);
        if (castleTmp_New == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得神殿場景單位樣版", "JSONPG_CtoS_GodPowerUpgradeCancel Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_GodPower godPower = Project2App.instance.roleSystem.GetRoleData().GetGodPower_ByPos(pos);
        if (godPower == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得神力資料", "JSONPG_CtoS_GodPowerUpgradeCancel Failed!", ENUM_MessageBoxType.OK);
            return false;
        }


        int godPowerTmp_ID = (pos + 1) * 10 + godPower.lv;
        S_GodPower_Tmp godPowerTmp_Now = GameDataDB.GodPowerDB.GetData(godPowerTmp_ID);
        if (godPowerTmp_Now == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得神力樣版", "JSONPG_CtoS_GodPowerUpgradeCancel Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (godPower.upgradeTime <= new DateTime(1970, 1, 1))
        {
            Singleton<GUIMessageBox>.instance.DebugShow("神殿狀態不正確", "JSONPG_CtoS_GodPowerUpgradeCancel Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // Integer division rounds down: UpgradeCost 75 refunds 37 SP.
        int iReturnSP = godPowerTmp_Now.UpgradeCost / 2;
        if (Project2App.instance.roleSystem.AddSP(iReturnSP, false) == false)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("給予SP失敗", "JSONPG_CtoS_GodPowerUpgradeCancel Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        godPower.upgradeTime = new DateTime(1970, 1, 1);

        Singleton<GUITemple>.instance.GodPowerUpgradeProcessInvoke();

        if (Singleton<GUITemple>.m_IsAwake == true && Singleton<GUITemple>.instance.gameObject.activeInHierarchy == true)
        {
            Singleton<GUITemple>.instance.RefreshDataAll();
        }
        Singleton<GUITemple>.instance.RefreshBuildingTime();


        VeldavelServerService.send(new JSONPG_CtoS_GodPowerUpgradeCancel
        {
            iPos = pos
        });

        return true;
    }

    /// <summary>
    /// Claims one visitor gift. giftPos must be 0 to 10. The gift template is keyed by the
    /// castleLv_C the caller passes, not by the role's current castle level. The role's total
    /// claims must be below MaxCount_Total, and item-mall-point gifts also need visitorGift_IM
    /// below MaxCount_IM. No local counters change here.
    /// </summary>
    public static bool GetVisitorGift(int castleLv_C, int giftPos)
    {
        if (giftPos < 0 || giftPos >= 11)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("獎勵位置不正確", "JSONPG_CtoS_GetVisitorGift Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_VisitorGift_Tmp giftTemplet = GameDataDB.VisitorGiftDB.GetData(castleLv_C);
        if (giftTemplet == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得樣版", "JSONPG_CtoS_GetVisitorGift Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // The counter must be strictly below the cap: 3 claims against MaxCount_Total 3 is
        // refused.
        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.visitorGift_Total >= giftTemplet.MaxCount_Total)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法領取", "JSONPG_CtoS_GetVisitorGift Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (giftTemplet.Gifts[giftPos].Type == ENUM_VisitorGiftType.ENUM_VisitorGiftType_ItemmallPoint)
        {
            if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.visitorGift_IM >= giftTemplet.MaxCount_IM)
            {
                Singleton<GUIMessageBox>.instance.DebugShow("無法領取", "JSONPG_CtoS_GetVisitorGift Failed!", ENUM_MessageBoxType.OK);
                return false;
            }
        }

        VeldavelServerService.send(new JSONPG_CtoS_GetVisitorGift
        {
            iCastleLv_C = castleLv_C,
            iGiftPos = giftPos
        });

        return true;
    }

    /// <summary>
    /// Buys one more trap of a template. The owned count is clamped to [0, 5] and then used as an
    /// index into the template's EnableLv, so each extra copy can need a higher castle level. Five
    /// owned means the stack is full. An EnableLv entry of -1 marks a purchase that is not open.
    /// For example, with 2 owned, EnableLv[2] decides the third purchase.
    /// </summary>
    public static bool TrapCreate(int iGUID, int iTmpID)
    {
        S_Trap_Tmp trapTemplet = GameDataDB.TrapDB.GetData(iTmpID);
        if (trapTemplet == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得樣版", "JSONPG_CtoS_TrapCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        int trapCount = Project2App.instance.roleSystem.GetRoleData().GetTrapCount_ByTmpID(iTmpID);
        trapCount = Math.Min(trapCount, 5);
        trapCount = Math.Max(0, trapCount);

        // Because of the clamp, any count of 5 or more stops here, so the EnableLv index below is
        // at most 4.
        if (trapCount == 5)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("已達堆疊上限", "JSONPG_CtoS_TrapCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (trapTemplet.EnableLv[trapCount] == -1)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("未開放購買", "JSONPG_CtoS_TrapCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        int castleLv = Project2App.instance.roleSystem.GetRoleData().GetCastleLv();
        if (castleLv < trapTemplet.EnableLv[trapCount])
        {
            Singleton<GUIMessageBox>.instance.DebugShow("主堡等級不足", "JSONPG_CtoS_TrapCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        VeldavelServerService.send(new JSONPG_CtoS_TrapCreate
        {
            iGUID = iGUID,
            iTmpID = iTmpID
        });

        return true;
    }

    /// <summary>
    /// Sends trap and road GUID arrays for trap placement as given; nothing is checked and local
    /// data is not changed here.
    /// </summary>
    public static bool TrapSetup(int[] TrapGUIDs, int[] RoadGUIDs)
    {
        VeldavelServerService.send(new JSONPG_CtoS_TrapSetup
        {
            TrapGUIDs = TrapGUIDs,
            RoadGUIDs = RoadGUIDs
        });

        return true;
    }
    // 建築物指派居民---------------------------------------------------------
    public static bool BuildingAssign(int buildingGUID, int pos, int citizenGUID)
    {

        // Sends a citizen-to-building assignment after checking that the building exists, has a
        // template, is not under construction, accepts citizens by type and has the slot pos. The
        // citizen GUID is not checked here. These Before logs read the same entry again before the
        // null check and pair with the After logs in the result handler.
        Debug.Log("Before emState:" + Project2App.instance.roleSystem.GetRoleData().buildingData[buildingGUID].state);
        Debug.Log("Before tStartTime:" + Project2App.instance.roleSystem.GetRoleData().buildingData[buildingGUID].business.startTime);

        S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[buildingGUID];
        if (buildingData == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得建築物資料", "JSONPG_CtoS_BuildingAssign Failed!", ENUM_MessageBoxType.OK);
            return false;
        }
        S_Unit_Tmp buildingTemplet = GameDataDB.UnitDB.GetData(buildingData.tmpID);
        if (buildingTemplet == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得場景單位樣版", "JSONPG_CtoS_BuildingAssign Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (buildingData.state == ENUM_BuildingState.ENUM_BuildingState_Construction)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("建造中不可指派", "JSONPG_CtoS_BuildingAssign Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // Slots are capped at 3: MaxCitizen 5 allows pos 0 to 2, and MaxCitizen 0 rejects every
        // pos.
        int maxCitizen = Math.Min(buildingTemplet.MaxCitizen, 3);

        if (pos < 0 || pos >= maxCitizen)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("進駐位置錯誤", "JSONPG_CtoS_BuildingAssign Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (C_RoleDataEx.IsCanAssignCitizenBuildingUnit(buildingTemplet.Type) == false)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("單位類型錯誤", "JSONPG_CtoS_BuildingAssign Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        VeldavelServerService.send(new JSONPG_CtoS_BuildingAssign
        {
            iBuildingGUID = buildingGUID,
            iPos = pos,
            iCitizenGUID = citizenGUID
        });

        // Show opens the wait dialog that _JSONPG_StoC_BuildingAssignResult closes with CloseEX.
        Singleton<GUIWaitServerResponse>.instance.Show();
        return true;
    }

    /// <summary>
    /// Sends which deploy point a bunker defender uses. The building must be a finished bunker, pos
    /// must be within the first min(MaxCitizen, 3) slots, and that slot must hold a citizen, not
    /// -1. defPosIndex is passed through unchecked. The assign result handler calls this directly
    /// with the server's slot and an empty point from the map manager.
    /// </summary>
    public static bool SetBunkerDefPos(int buildingGUID, int pos, int defPosIndex)
    {
        S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[buildingGUID];
        if (buildingData == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得建築物資料", "JSONPG_CtoS_SetBunkerDefPos Failed!", ENUM_MessageBoxType.OK);
            return false;
        }
        S_Unit_Tmp buildingTemplet = GameDataDB.UnitDB.GetData(buildingData.tmpID);
        if (buildingTemplet == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得場景單位樣版", "JSONPG_CtoS_SetBunkerDefPos Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (buildingData.state == ENUM_BuildingState.ENUM_BuildingState_Construction)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("建造中不可設定堡壘居民防守位置", "JSONPG_CtoS_SetBunkerDefPos Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        int maxCitizen = Math.Min(buildingTemplet.MaxCitizen, 3);

        if (pos < 0 || pos >= maxCitizen)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("居民位置錯誤", "JSONPG_CtoS_SetBunkerDefPos Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (buildingTemplet.Type != ENUM_UnitType.ENUM_UnitType_Bunker)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("單位類型錯誤", "JSONPG_CtoS_SetBunkerDefPos Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (buildingData.bunker.citizenGUID[pos] == -1)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("居民位置錯誤", "JSONPG_CtoS_SetBunkerDefPos Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        VeldavelServerService.send(new JSONPG_CtoS_SetBunkerDefPos
        {
            iBuildingGUID = buildingGUID,
            iPos = pos,
            iDefPosIndex = defPosIndex
        });

        return true;
    }

    // 特訓
    public static bool CitizenIntensify(int guid, int[] sourceGUIDList)
    {
        // Sends a training request for one citizen using the listed source citizens. STUFF-type
        // targets are refused, as is a target at its maximum normal level or with exp of
        // 1000000000 or more. The source list is not checked here. After sending, the source
        // citizens are marked for deletion on the agent manager when there is one, and the
        // mall-point transfer is set for the 2407 log.
        S_CitizenData citizenData = Project2App.instance.roleSystem.GetRoleData().citizenData[guid];
        if (citizenData == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得居民資料", "JSONPG_CtoS_CitizenIntensify Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_Citizen_Tmp citizenTemplet = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
        if (citizenTemplet == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得居民樣版", "JSONPG_CtoS_CitizenIntensify Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (citizenTemplet.Type == ENUM_CitizenType.ENUM_CitizenType_STUFF)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("目標居民類型不正確", "JSONPG_CtoS_CitizenIntensify Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // Either limit alone blocks training: a citizen below its level cap but with exp
        // 1000000000 is refused.
        if ((citizenData.normalLV >= Project2App.instance.roleSystem.GetRoleData().GetCitizenMaxNormalLV(citizenData.tmpID)) || (citizenData.exp >= 1000000000))
        {
            Singleton<GUIMessageBox>.instance.DebugShow("已到最高等級,或經驗值已達上限", "JSONPG_CtoS_CitizenIntensify Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        VeldavelServerService.send(new JSONPG_CtoS_CitizenIntensify
        {
            iGUID = guid,
            SourceGUIDList = sourceGUIDList
        });
        // Marking happens after the send and does not wait for the result.
        if (Project2App.instance.mapManager.AgentManager != null)
        {
            Project2App.instance.mapManager.AgentManager.SetWillDeleteCitizenList(sourceGUIDList);
        }

        Singleton<GUIWaitServerResponse>.instance.SetItemMallPointTransfer();
        return true;
    }

    /// <summary>
    /// Sends a star evolution for a citizen at its maximum normal level. The next star is template
    /// tmpID + 1. The cost comes from the evolution template for the current StarLV, and an
    /// intensify template for the new star must exist. Evolution points for the citizen's type must
    /// cover ResourceCost, and the chosen payment must be affordable. type must be the Gold or
    /// Diamond pay value; anything else is refused.
    /// </summary>
    public static bool CitizenEvolution(int type, int guid)
    {
        S_CitizenData citizenData = Project2App.instance.roleSystem.GetRoleData().citizenData[guid];
        if (citizenData == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得居民資料", "JSONPG_CtoS_CitizenEvolution Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_Citizen_Tmp citizenTemplet = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
        if (citizenTemplet == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得居民樣版", "JSONPG_CtoS_CitizenEvolution Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (citizenTemplet.Type == ENUM_CitizenType.ENUM_CitizenType_STUFF)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("居民類型不正確", "JSONPG_CtoS_CitizenEvolution Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_Citizen_Tmp citizenTempletNew = GameDataDB.CitizenDB.GetData(citizenData.tmpID + 1);
        if (citizenTempletNew == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得居民樣版", "JSONPG_CtoS_CitizenEvolution Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_CitizenEvolution_Tmp evolutionTemplet = GameDataDB.CitizenEvolutionDB.GetData(citizenTemplet.StarLV);
        if (evolutionTemplet == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得居民升星樣版", "JSONPG_CtoS_CitizenEvolution Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (citizenData.normalLV < Project2App.instance.roleSystem.GetRoleData().GetCitizenMaxNormalLV(citizenData.tmpID))
        {
            Singleton<GUIMessageBox>.instance.DebugShow("等級不正確", "JSONPG_CtoS_CitizenEvolution Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // The intensify key is the new star times 100 plus the current level minus 1. For example,
        // new StarLV 3 at normalLV 40 gives 300 + 40 - 1 = 339.
        int intensifyTmpID = citizenTempletNew.StarLV * 100 + citizenData.normalLV - 1;

        S_Intensify_Tmp upgradeIntensifyTemplet = GameDataDB.IntensifyDB.GetData(intensifyTmpID);
        if (upgradeIntensifyTemplet == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得居民升級強化樣版", "JSONPG_CtoS_CitizenEvolution Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // evolutionPoint is indexed by the citizen type's integer value, so each type keeps its
        // own point pool.
        int index = (int)citizenTemplet.Type;
        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.evolutionPoint[index] < evolutionTemplet.ResourceCost)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("進化資源不足", "JSONPG_CtoS_CitizenEvolution Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // Only the selected currency is checked; the other is ignored. Nothing is deducted locally
        // before sending.
        if (type == (int)ENUM_CitizenEvolutionPay.ENUM_CitizenEvolutionPay_Gold)
        {
            if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold < evolutionTemplet.GoldCost)
            {
                Singleton<GUIMessageBox>.instance.DebugShow("金幣不足", "JSONPG_CtoS_CitizenEvolution Failed!", ENUM_MessageBoxType.OK);
                return false;
            }
        }
        else if (type == (int)ENUM_CitizenEvolutionPay.ENUM_CitizenEvolutionPay_Diamond)
        {
            if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < evolutionTemplet.ItemmallPointCost)
            {
                Singleton<GUIMessageBox>.instance.DebugShow("鑽石不足", "JSONPG_CtoS_CitizenEvolution Failed!", ENUM_MessageBoxType.OK);
                return false;
            }
        }
        else
        {
            Singleton<GUIMessageBox>.instance.DebugShow("參數錯誤", "JSONPG_CtoS_CitizenEvolution Failed!", ENUM_MessageBoxType.OK);
            return false;
        }


        VeldavelServerService.send(new JSONPG_CtoS_CitizenEvolution
        {
            iType = type,
            iGUID = guid
        });

        Singleton<GUIWaitServerResponse>.instance.SetItemMallPointTransfer();
        return true;
    }

    /// <summary>
    /// Sends a lock flag for one citizen after checking only that the citizen exists. setLock goes
    /// out as an int; the result handler stores it as a bool, where any nonzero value means locked.
    /// </summary>
    public static bool SetCitizenStaffLock(int guid, int setLock)
    {
        S_CitizenData citizenData = Project2App.instance.roleSystem.GetRoleData().citizenData[guid];
        if (citizenData == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得居民資料", "SetCitizenStaffLock Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        VeldavelServerService.send(new JSONPG_CtoS_SetCitizenStaffLock
        {
            iGUID = guid,
            iLock = setLock
        });

        return true;
    }

    /// <summary>
    /// Sends a barrack slot change after checking that the barrack exists, has a template and is
    /// not under construction. pos must be below the current barrack size. The citizen must exist
    /// and must not be STUFF type; this applies to Del requests as well. The deploy type itself is
    /// not checked. Local barrack data changes only in the result handler.
    /// </summary>
    public static bool BarrackDeploy(ENUM_BarrackDeployType type, int pos, int citizenGUID)
    {
        S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Barrack);
        if (buildingData == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得建築物資料", "JSONPG_CtoS_BarrackDeploy Failed!", ENUM_MessageBoxType.OK);
            return false;
        }
        S_Unit_Tmp buildingTemplet = GameDataDB.UnitDB.GetData(buildingData.tmpID);
        if (buildingTemplet == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得場景單位樣版", "JSONPG_CtoS_BarrackDeploy Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (buildingData.state == ENUM_BuildingState.ENUM_BuildingState_Construction)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("建築物狀態不正確", "JSONPG_CtoS_BarrackDeploy Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        int barrackLv = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackSize);
        // The size from GetResourceMaxNow is the slot count: size 4 allows pos 0 to 3.
        if (pos >= barrackLv || pos < 0)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("配置位置不正確", "JSONPG_CtoS_BarrackDeploy Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_CitizenData citizenData = Project2App.instance.roleSystem.GetRoleData().citizenData[citizenGUID];
        if (citizenData == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得居民資料", "JSONPG_CtoS_BarrackDeploy Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_Citizen_Tmp citizenTemplet = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
        if (citizenTemplet == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得居民樣版", "JSONPG_CtoS_BarrackDeploy Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (citizenTemplet.Type == ENUM_CitizenType.ENUM_CitizenType_STUFF)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("居民類型錯誤", "JSONPG_CtoS_BarrackDeploy Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        VeldavelServerService.send(new JSONPG_CtoS_BarrackDeploy
        {
            emType = type,
            iPos = pos,
            iCitizenGUID = citizenGUID
        });

        return true;
    }

    /// <summary>
    /// Sends a hire (tmpID of a visitor) or a give-up (tmpID -1) for the visiting mercenary. The
    /// only local refusal is a give-up when the role has no visitor to employ (visitorEmployTmpID
    /// -1). price is passed through unchecked. The transfer is set for both cases, while the result
    /// handler logs 2409 only for a hire.
    /// </summary>
    public static bool VisitorEmploy(int tmpID, int price)
    {
        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.visitorEmployTmpID == -1)
        {
            if (tmpID == -1)
            {
                Singleton<GUIMessageBox>.instance.DebugShow("已無可雇用遊客", "JSONPG_CtoS_VisitorEmploy Failed!", ENUM_MessageBoxType.OK);
                return false;
            }
        }

        VeldavelServerService.send(new JSONPG_CtoS_VisitorEmploy
        {
            iTmpID = tmpID,
            iPrice = price
        });

        Singleton<GUIWaitServerResponse>.instance.SetItemMallPointTransfer();
        return true;
    }

    /// <summary>
    /// Requests another player's base by role ID and open ID with no local checks. It opens the
    /// wait dialog and starts the visit system's receive phase; _JSONPG_StoC_VisitSomeoneResult
    /// closes the dialog and ends that phase with a success flag.
    /// </summary>
    public static bool VisitSomeone(int roleDBID, string openID)
    {
        VeldavelServerService.send(new JSONPG_CtoS_VisitSomeone
        {
            iRoleDBID = roleDBID,
            strOpenID = openID
        });

        Singleton<GUIWaitServerResponse>.instance.Show();
        Project2App.instance.m_VisitSystem.StartReciveData();

        return true;
    }

	/// <summary>
	/// Sends zone chat text as given. The result handler closes the wait dialog and, on success,
	/// tells the guild channel UI.
	/// </summary>
	public static bool SendZoneMsg(string content)
	{
		VeldavelServerService.send(new JSONPG_CtoS_SendZoneMsg{
			strContent = content
		});

		return true;
	}
    #endregion
}
