/*
 * Receives server-to-client role synchronisation packets and copies them into the client's role
 * system, the combat replay buffers and any open UI panels. It also exposes static helpers that
 * send client-to-server role edits. initServerHandler binds each packet id to a payload type and a
 * private handler. Each handler casts the untyped payload back to that type, copies its flat,
 * numbered fields into the client's data structs, and hands them to
 * Project2App.instance.roleSystem or another shared subsystem. While a combat replay is loading,
 * several handlers send data for the replay's attacker or defender to ReplayData lists instead of
 * the live role. The Result handlers answer the static senders at the end, and the Done handler
 * acts on the whole synced role.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds no fields of its own: every handler reads and writes shared state through
/// Project2App.instance, Singleton&lt;T&gt;.instance or static GUI instances, so the order in which
/// packets arrive decides what that shared state looks like at any moment.
/// </summary>
public class JsonSlot_RoleSync : BaseHandler
{
    /// <summary>
    /// Only forwards the application object to BaseHandler; listener registration happens in
    /// initServerHandler, not here.
    /// </summary>
    public JsonSlot_RoleSync(Project2App gameApplication)
        : base(gameApplication)
    { }

    /// <summary>
    /// Each call pairs a packet id with the payload type and the handler for it. Every handler
    /// begins by casting its System.Object argument to exactly that type, so the type given here
    /// and the cast inside the handler must stay identical or the cast throws InvalidCastException.
    /// Adding a new packet means adding both a registration here and a handler below.
    /// </summary>
    protected override void initServerHandler()
    {
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_OpenID, typeof(JSONPG_StoC_RoleSync_OpenID), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_RoleSync_OpenID));
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_Value, typeof(JSONPG_StoC_RoleSync_Value), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_RoleSync_Value));

        // The whole base record of a role arrives in one packet; the single-value packet
        // registered just above patches individual fields of it later.
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_BaseRoleData, typeof(JSONPG_StoC_RoleSync_BaseRoleData), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_RoleSync_BaseRoleData));

        // Packets whose names end in _All carry every slot of a fixed-size array at once. Their
        // siblings without the suffix carry one slot plus an iIndex saying which slot to
        // overwrite.
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleBarrackData_All, typeof(JSONPG_StoC_RoleSync_RoleBarrackData_All), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_RoleSync_RoleBarrackData_All));
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleBarrackData, typeof(JSONPG_StoC_RoleSync_RoleBarrackData), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_RoleSync_RoleBarrackData));
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleAchievement_All, typeof(JSONPG_StoC_RoleSync_RoleAchievement_All), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_RoleSync_RoleAchievement_All));
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleAchievement, typeof(JSONPG_StoC_RoleSync_RoleAchievement), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_RoleSync_RoleAchievement));
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RolePveData_All, typeof(JSONPG_StoC_RoleSync_RolePveData_All), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_RoleSync_RolePveData_All));
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RolePveData, typeof(JSONPG_StoC_RoleSync_RolePveData), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_RoleSync_RolePveData));
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleEventData_All, typeof(JSONPG_StoC_RoleSync_RoleEventData_All), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_RoleSync_RoleEventData_All));
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleEventData, typeof(JSONPG_StoC_RoleSync_RoleEventData), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_RoleSync_RoleEventData));
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleLoginBonusData_All, typeof(JSONPG_StoC_RoleSync_RoleLoginBonusData_All), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_RoleSync_RoleLoginBonusData_All));

        // These packets each carry one entry keyed by iIndex. The road, building, deco, citizen,
        // trap and mercenary handlers also check the replay state before choosing where the entry
        // goes.
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleRoadData, typeof(JSONPG_StoC_RoleSync_RoleRoadData), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_RoleSync_RoleRoadData));
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleBuildingData, typeof(JSONPG_StoC_RoleSync_RoleBuildingData), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_RoleSync_RoleBuildingData));
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleDecoData, typeof(JSONPG_StoC_RoleSync_RoleDecoData), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_RoleSync_RoleDecoData));
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleCitizenData, typeof(JSONPG_StoC_RoleSync_RoleCitizenData), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_RoleSync_RoleCitizenData));
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleCombatHistory, typeof(JSONPG_StoC_RoleSync_RoleCombatHistory), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_RoleSync_RoleCombatHistory));
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleQuestData, typeof(JSONPG_StoC_RoleSync_RoleQuestData), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_RoleSync_RoleQuestData));
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleItemData, typeof(JSONPG_StoC_RoleSync_RoleItemData), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_RoleSync_RoleItemData));
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RolePveLevelData, typeof(JSONPG_StoC_RoleSync_RolePveLevelData), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_RoleSync_RolePveLevelData));
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleGodPower, typeof(JSONPG_StoC_RoleSync_RoleGodPower), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_RoleSync_RoleGodPower));
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RolePvpRivalData, typeof(JSONPG_StoC_RoleSync_RolePvpRivalData), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_RoleSync_RolePvpRivalData));
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RolePKDefCitizen, typeof(JSONPG_StoC_RoleSync_RolePKDefCitizen), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_RoleSync_RolePKDefCitizen));
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleMercenaryIn, typeof(JSONPG_StoC_RoleSync_RoleMercenaryIn), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_RoleSync_RoleMercenaryIn));
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleMailData, typeof(JSONPG_StoC_RoleSync_RoleMailData), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_RoleSync_RoleMailData));
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleFriendData, typeof(JSONPG_StoC_RoleSync_RoleFriendData), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_RoleSync_RoleFriendData));
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_RoleTrapData, typeof(JSONPG_StoC_RoleSync_RoleTrapData), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_RoleSync_RoleTrapData));

        // Registered separately because its handler acts on the role as a whole (game state,
        // analytics, loading UI, combat setup) rather than storing one field.
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSync_Done, typeof(JSONPG_StoC_RoleSync_Done), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_RoleSync_Done));

        // Standalone notifications that are not part of the role-sync group: an item mall point
        // popup, the daily reset, buildings finished while offline, and a visitor record.
        registerServerListener(PacketID.ENUM_JSONPG_StoC_ReceiveItemMallPoint, typeof(JSONPG_StoC_ReceiveItemMallPoint), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_ReceiveItemMallPoint));
        registerServerListener(PacketID.ENUM_JSONPG_StoC_DailyReset, typeof(JSONPG_StoC_DailyReset), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_DailyReset));
        registerServerListener(PacketID.ENUM_JSONPG_StoC_OfflineBuildingFinish, typeof(JSONPG_StoC_OfflineBuildingFinish), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_OfflineBuildingFinish));
        registerServerListener(PacketID.ENUM_JSONPG_StoC_VisitorData, typeof(JSONPG_StoC_VisitorData), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_VisitorData));

        // Replies to the static RoleSetValue and RoleSetString senders at the end of this class.
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSetValueResult, typeof(JSONPG_StoC_RoleSetValueResult), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_RoleSetValueResult));
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleSetStringResult, typeof(JSONPG_StoC_RoleSetStringResult), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_RoleSetStringResult));

        registerServerListener(PacketID.ENUM_JSONPG_StoC_CheckDBFMD5Result, typeof(JSONPG_StoC_CheckDBFMD5Result), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_CheckDBFMD5Result));

        registerServerListener(PacketID.ENUM_JSONPG_StoC_SetSocialFriendInGameResult, typeof(JSONPG_StoC_SetSocialFriendInGameResult), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_SetSocialFriendInGameResult));
    }

    #region [구현] ServerListener 함수
    /// <summary>
    /// Stores the role's OpenID string under its role DB id; no validation or UI work is done here.
    /// </summary>
    private void _JSONPG_StoC_RoleSync_OpenID(System.Object data)
    {
        JSONPG_StoC_RoleSync_OpenID st = (JSONPG_StoC_RoleSync_OpenID)data;
        Project2App.instance.roleSystem.UpdateRoleOpenID(st.iRoleDBID, st.strOpenID);
    }

    /// <summary>
    /// Patches one field of a role's base data. The packet carries both a time value (tValue) and
    /// an integer value (iValue), and the emType selects which of them is meaningful and which
    /// roleSystem setter receives it.
    /// </summary>
    private void _JSONPG_StoC_RoleSync_Value(System.Object data)
    {
        JSONPG_StoC_RoleSync_Value st = (JSONPG_StoC_RoleSync_Value)data;

        // Any emType not listed below matches no case and the packet is silently ignored, so a new
        // sync type needs a case here before the client applies it.
        switch (st.emType)
        {
            // The first group are time-based fields (reset times, protection end, cooldowns) and
            // pass st.tValue; counters and points further down pass st.iValue instead.
            case ENUM_RoleSyncType.ENUM_RoleSyncType_LastDailyResetTime:
                Project2App.instance.roleSystem.UpdateRoleLastDailyResetTime(st.iRoleDBID, st.tValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_LastRefreshDailyRTime:
                Project2App.instance.roleSystem.UpdateRoleLastRefreshDailyRTime(st.iRoleDBID, st.tValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_ProtectEndTime:
                Project2App.instance.roleSystem.UpdateRoleProtectEndTime(st.iRoleDBID, st.tValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_ProtectCD:
                Project2App.instance.roleSystem.UpdateRoleProtectCD(st.iRoleDBID, st.tValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_PvpRivalListCD:
                Project2App.instance.roleSystem.UpdateRolePvpRivalListCD(st.iRoleDBID, st.tValue);
                break;
            // From here the fields are integer counts and currency totals, so st.iValue is the
            // value that matters.
            case ENUM_RoleSyncType.ENUM_RoleSyncType_RefreshRivalListCount:
                Project2App.instance.roleSystem.UpdateRoleRefreshRivalListCount(st.iRoleDBID, st.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_RefreshRivalListCount_IM:
                Project2App.instance.roleSystem.UpdateRoleRefreshRivalListCount_IM(st.iRoleDBID, st.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_ZoneMsgFreeCount:
                Project2App.instance.roleSystem.UpdateRoleZoneMsgFreeCount(st.iRoleDBID, st.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_JoinGuildCD:
                Project2App.instance.roleSystem.UpdateRoleJoinGuildCD(st.iRoleDBID, st.tValue);
                break;

            case ENUM_RoleSyncType.ENUM_RoleSyncType_OptionFlag:
                Project2App.instance.roleSystem.UpdateRoleOptionFlag(st.iRoleDBID, st.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_ItemMallPointP:
                Project2App.instance.roleSystem.UpdateRoleItemMallPointP(st.iRoleDBID, st.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_ItemMallPointPSum:
                Project2App.instance.roleSystem.UpdateRoleItemMallPointPSum(st.iRoleDBID, st.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_ItemMallPointG:
                Project2App.instance.roleSystem.UpdateRoleItemMallPointG(st.iRoleDBID, st.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_ItemMallPointGSum:
                Project2App.instance.roleSystem.UpdateRoleItemMallPointGSum(st.iRoleDBID, st.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_BonusPoint:
                Project2App.instance.roleSystem.UpdateRoleBonusPoint(st.iRoleDBID, st.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_StarChip:
                Project2App.instance.roleSystem.UpdateRoleStarChip(st.iRoleDBID, st.iValue);
                break;

            // Gold and SP are the only setters in this switch that take an extra boolean, and both
            // receive false here.
            case ENUM_RoleSyncType.ENUM_RoleSyncType_Gold:
                Project2App.instance.roleSystem.UpdateRoleGold(st.iRoleDBID, st.iValue, false);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_SP:
                Project2App.instance.roleSystem.UpdateRoleSP(st.iRoleDBID, st.iValue, false);
                break;

            // The four evolution point types share one setter; emType is passed through unchanged
            // so roleSystem can choose which of the four slots to write.
            case ENUM_RoleSyncType.ENUM_RoleSyncType_EvolutionPoint0:
            case ENUM_RoleSyncType.ENUM_RoleSyncType_EvolutionPoint1:
            case ENUM_RoleSyncType.ENUM_RoleSyncType_EvolutionPoint2:
            case ENUM_RoleSyncType.ENUM_RoleSyncType_EvolutionPoint3:
                Project2App.instance.roleSystem.UpdateRoleEvolutionPoint(st.iRoleDBID, st.emType, st.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_MapExpandLv:
                Project2App.instance.roleSystem.UpdateRoleMapExpandLv(st.iRoleDBID, st.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_GameLv:
                Project2App.instance.roleSystem.UpdateRoleGameLv(st.iRoleDBID, st.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_GameExp:
                Project2App.instance.roleSystem.UpdateRoleGameExp(st.iRoleDBID, st.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_PvpLv:
                Project2App.instance.roleSystem.UpdateRolePvpLv(st.iRoleDBID, st.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_PvpExp:
                Project2App.instance.roleSystem.UpdateRolePvpExp(st.iRoleDBID, st.iValue);
                break;

            case ENUM_RoleSyncType.ENUM_RoleSyncType_GachaLv_IM:
                Project2App.instance.roleSystem.UpdateRoleGachaLv_IM(st.iRoleDBID, st.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_GachaExp_IM:
                Project2App.instance.roleSystem.UpdateRoleGachaExp_IM(st.iRoleDBID, st.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_GachaLv_SP:
                Project2App.instance.roleSystem.UpdateRoleGachaLv_SP(st.iRoleDBID, st.iValue);
                break;
            // As with evolution points, the five IM gacha score types share one setter and the
            // emType itself identifies the slot.
            case ENUM_RoleSyncType.ENUM_RoleSyncType_GachaScore_IM_0:
            case ENUM_RoleSyncType.ENUM_RoleSyncType_GachaScore_IM_1:
            case ENUM_RoleSyncType.ENUM_RoleSyncType_GachaScore_IM_2:
            case ENUM_RoleSyncType.ENUM_RoleSyncType_GachaScore_IM_3:
            case ENUM_RoleSyncType.ENUM_RoleSyncType_GachaScore_IM_4:
                Project2App.instance.roleSystem.UpdateRoleGachaScore_IM(st.iRoleDBID, st.emType, st.iValue);
                break;
            // Same pattern for the five SP gacha score types, handled by a separate setter from
            // the IM ones.
            case ENUM_RoleSyncType.ENUM_RoleSyncType_GachaScore_SP_0:
            case ENUM_RoleSyncType.ENUM_RoleSyncType_GachaScore_SP_1:
            case ENUM_RoleSyncType.ENUM_RoleSyncType_GachaScore_SP_2:
            case ENUM_RoleSyncType.ENUM_RoleSyncType_GachaScore_SP_3:
            case ENUM_RoleSyncType.ENUM_RoleSyncType_GachaScore_SP_4:
                Project2App.instance.roleSystem.UpdateRoleGachaScore_SP(st.iRoleDBID, st.emType, st.iValue);
                break;

            case ENUM_RoleSyncType.ENUM_RoleSyncType_VisitorGift_Total:
                Project2App.instance.roleSystem.UpdateRoleVisitorGift_Total(st.iRoleDBID, st.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_VisitorGift_IM:
                Project2App.instance.roleSystem.UpdateRoleVisitorGift_IM(st.iRoleDBID, st.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_VisitorEmployTmpID:
                Project2App.instance.roleSystem.UpdateRoleVisitorEmployTmpID(st.iRoleDBID, st.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_ResGoldMax:
                Project2App.instance.roleSystem.UpdateRoleResGoldMax(st.iRoleDBID, st.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_ResSPMax:
                Project2App.instance.roleSystem.UpdateRoleResSPMax(st.iRoleDBID, st.iValue);
                break;

            // The four space-expansion sync types are translated into the matching
            // ENUM_ResourceMaxType, so roleSystem sees a single setter keyed by resource kind
            // rather than four separate ones.
            case ENUM_RoleSyncType.ENUM_RoleSyncType_SpaceExpand_Worker:
                Project2App.instance.roleSystem.UpdateRoleSpaceExpand(st.iRoleDBID, ENUM_ResourceMaxType.ENUM_ResourceMax_Worker, st.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_SpaceExpand_Citizen:
                Project2App.instance.roleSystem.UpdateRoleSpaceExpand(st.iRoleDBID, ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen, st.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_SpaceExpand_Road:
                Project2App.instance.roleSystem.UpdateRoleSpaceExpand(st.iRoleDBID, ENUM_ResourceMaxType.ENUM_ResourceMax_Road, st.iValue);
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_SpaceExpand_BarrackStarLv:
                Project2App.instance.roleSystem.UpdateRoleSpaceExpand(st.iRoleDBID, ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackStarLv, st.iValue);
                break;

            case ENUM_RoleSyncType.ENUM_RoleSyncType_GachaNewbieFreeProgress:
                Project2App.instance.roleSystem.UpdateRoleGachaNewbieFreeProgress(st.iRoleDBID, st.iValue);
                break;
        }
    }

    /// <summary>
    /// Builds a complete S_BaseRoleData from the flat packet and replaces the role's stored base
    /// data in one call, then checks the role's platform.
    /// </summary>
    private void _JSONPG_StoC_RoleSync_BaseRoleData(System.Object data)
    {
        JSONPG_StoC_RoleSync_BaseRoleData st = (JSONPG_StoC_RoleSync_BaseRoleData)data;

        // DateTime.Parse throws a FormatException on an empty string, so each date field that
        // arrives empty is replaced by the fixed date "1900/01/01" before parsing. A role that has
        // never logged out, for example, ends up with lastLogoutTime of 1 January 1900 rather than
        // aborting the handler.
        if (st.CreateTime.Length == 0) st.CreateTime = "1900/01/01";
        if (st.LastLoginTime.Length == 0) st.LastLoginTime = "1900/01/01";
        if (st.LastLogoutTime.Length == 0) st.LastLogoutTime = "1900/01/01";
        if (st.LastRefreshDailyRTime.Length == 0) st.LastRefreshDailyRTime = "1900/01/01";
        if (st.ProtectEndTime.Length == 0) st.ProtectEndTime = "1900/01/01";
        if (st.ProtectCD.Length == 0) st.ProtectCD = "1900/01/01";
        if (st.PvpRivalListCD.Length == 0) st.PvpRivalListCD = "1900/01/01";
        if (st.JoinGuildCD.Length == 0) st.JoinGuildCD = "1900/01/01";
        if (st.LastDailyResetTime.Length == 0) st.LastDailyResetTime = "1900/01/01";

        // The indexed writes below assume the constructor gives evolutionPoint at least 4 entries
        // and gachaScore_IM and gachaScore_SP at least 5 each; otherwise they throw
        // IndexOutOfRangeException.
        S_BaseRoleData baseRoleData = new S_BaseRoleData();
        baseRoleData.roleName = st.strRoleName;
        baseRoleData.createTime = DateTime.Parse(st.CreateTime);
        baseRoleData.lastLoginTime = DateTime.Parse(st.LastLoginTime);
        baseRoleData.lastLogoutTime = DateTime.Parse(st.LastLogoutTime);
        // LastDailyResetTime gets the same empty-string default as the fields
        // above.
        baseRoleData.lastDailyResetTime = DateTime.Parse(st.LastDailyResetTime);
        baseRoleData.lastRefreshDailyRTime = DateTime.Parse(st.LastRefreshDailyRTime);
        baseRoleData.protectEndTime = DateTime.Parse(st.ProtectEndTime);
        baseRoleData.protectCD = DateTime.Parse(st.ProtectCD);
        baseRoleData.pvpRivalListCD = DateTime.Parse(st.PvpRivalListCD);
        baseRoleData.refreshRivalListCount = st.iRefreshRivalListCount;
        baseRoleData.refreshRivalListCount_IM = st.iRefreshRivalListCount_IM;
        baseRoleData.zoneMsgFreeCount = st.iZoneMsgFreeCount;
        baseRoleData.joinGuildCD = DateTime.Parse(st.JoinGuildCD);
        baseRoleData.guildDBID = st.iGuildDBID;
        // The option flags travel as a single int and are expanded into the S_RoleOptionFlag
        // struct by FlagConvertor; the single-value sync path instead hands the raw int to
        // UpdateRoleOptionFlag.
        FlagConvertor.IntToBit<S_RoleOptionFlag>(st.iOptionValue, ref baseRoleData.optionFlag);
        baseRoleData.itemMallPointP = st.iItemMallPointP;
        baseRoleData.itemMallPointPSum = st.iItemMallPointPSum;
        baseRoleData.itemMallPointG = st.iItemMallPointG;
        baseRoleData.itemMallPointGSum = st.iItemMallPointGSum;
        baseRoleData.bonusPoint = st.iBonusPoint;
        baseRoleData.starChip = st.iStarChip;
        baseRoleData.gold = st.iGold;
        baseRoleData.sp = st.iSP;
        // The four numbered evolution point fields map onto array slots 0 to 3 in order, matching
        // the four EvolutionPoint sync types handled in the single-value switch.
        baseRoleData.evolutionPoint[0] = st.iEvolutionPoint0;
        baseRoleData.evolutionPoint[1] = st.iEvolutionPoint1;
        baseRoleData.evolutionPoint[2] = st.iEvolutionPoint2;
        baseRoleData.evolutionPoint[3] = st.iEvolutionPoint3;
        baseRoleData.mapExpandLv = st.iMapExpandLv;
        baseRoleData.gameLv = st.iGameLv;
        baseRoleData.gameExp = st.iGameExp;
        baseRoleData.pvpLv = st.iPvpLv;
        baseRoleData.pvpExp = st.iPvpExp;
        baseRoleData.languageType = st.emLanguageType;
        baseRoleData.platform = st.emPlatform;
        baseRoleData.userGuideFlag1 = st.iUserGuideFlag1;
        baseRoleData.userGuideFlag2 = st.iUserGuideFlag2;
        baseRoleData.orgFBFriendInGame = st.iOrgFBFriendInGame;
        baseRoleData.gachaLv_IM = st.iGachaLv_IM;
        baseRoleData.gachaExp_IM = st.iGachaExp_IM;
        baseRoleData.gachaLv_SP = st.iGachaLv_SP;
        // The five IM and five SP gacha scores map onto slots 0 to 4 of their arrays, in the same
        // numbering as the GachaScore_IM_n and GachaScore_SP_n sync types.
        baseRoleData.gachaScore_IM[0] = st.iGachaScore_IM_0;
        baseRoleData.gachaScore_IM[1] = st.iGachaScore_IM_1;
        baseRoleData.gachaScore_IM[2] = st.iGachaScore_IM_2;
        baseRoleData.gachaScore_IM[3] = st.iGachaScore_IM_3;
        baseRoleData.gachaScore_IM[4] = st.iGachaScore_IM_4;
        baseRoleData.gachaScore_SP[0] = st.iGachaScore_SP_0;
        baseRoleData.gachaScore_SP[1] = st.iGachaScore_SP_1;
        baseRoleData.gachaScore_SP[2] = st.iGachaScore_SP_2;
        baseRoleData.gachaScore_SP[3] = st.iGachaScore_SP_3;
        baseRoleData.gachaScore_SP[4] = st.iGachaScore_SP_4;
        baseRoleData.visitorGift_Total = st.iVisitorGift_Total;
        baseRoleData.visitorGift_IM = st.iVisitorGift_IM;
        baseRoleData.visitorEmployTmpID = st.iVisitorEmployTmpID;
        baseRoleData.resGoldMax = st.iResGoldMax;
        baseRoleData.resSPMax = st.iResSPMax;
        baseRoleData.castleLv = st.iCastleLv;
        // The data is stored first and the platform check runs afterwards, on the platform value
        // from the freshly built record rather than on anything previously stored.
        Project2App.instance.roleSystem.UpdateBaseRoleData(st.iRoleDBID, baseRoleData);
        Project2App.instance.roleSystem.CheckRolePlatform(baseRoleData.platform);

    }

    /// <summary>
    /// Rebuilds all 16 barrack slots from numbered fields 0 to 15 and replaces the role's barrack
    /// data in one call; the single-slot packet below updates one position instead.
    /// </summary>
    private void _JSONPG_StoC_RoleSync_RoleBarrackData_All(System.Object data)
    {
        JSONPG_StoC_RoleSync_RoleBarrackData_All st = (JSONPG_StoC_RoleSync_RoleBarrackData_All)data;

        S_BarrackData barrackData = new S_BarrackData();
        barrackData.citizenGUID[0] = st.iCitizenGUID_0;
        barrackData.citizenGUID[1] = st.iCitizenGUID_1;
        barrackData.citizenGUID[2] = st.iCitizenGUID_2;
        barrackData.citizenGUID[3] = st.iCitizenGUID_3;
        barrackData.citizenGUID[4] = st.iCitizenGUID_4;
        barrackData.citizenGUID[5] = st.iCitizenGUID_5;
        barrackData.citizenGUID[6] = st.iCitizenGUID_6;
        barrackData.citizenGUID[7] = st.iCitizenGUID_7;
        barrackData.citizenGUID[8] = st.iCitizenGUID_8;
        barrackData.citizenGUID[9] = st.iCitizenGUID_9;
        barrackData.citizenGUID[10] = st.iCitizenGUID_10;
        barrackData.citizenGUID[11] = st.iCitizenGUID_11;
        barrackData.citizenGUID[12] = st.iCitizenGUID_12;
        barrackData.citizenGUID[13] = st.iCitizenGUID_13;
        barrackData.citizenGUID[14] = st.iCitizenGUID_14;
        barrackData.citizenGUID[15] = st.iCitizenGUID_15;

        Project2App.instance.roleSystem.UpdateRoleBarrackData(st.iRoleDBID, barrackData);
    }

    /// <summary>
    /// Overwrites one barrack slot: iIndex picks the position and iCitizenGUID is the citizen
    /// placed there.
    /// </summary>
    private void _JSONPG_StoC_RoleSync_RoleBarrackData(System.Object data)
    {
        JSONPG_StoC_RoleSync_RoleBarrackData st = (JSONPG_StoC_RoleSync_RoleBarrackData)data;

        Project2App.instance.roleSystem.UpdateRoleBarrackDataByPos(st.iRoleDBID, st.iIndex, st.iCitizenGUID);
    }

    /// <summary>
    /// Rebuilds 20 achievement entries; each index gets its reward stage, finish stage and current
    /// value in three parallel arrays, so entry 7, for example, is rewardStage[7], finishStage[7]
    /// and value[7] together.
    /// </summary>
    private void _JSONPG_StoC_RoleSync_RoleAchievement_All(System.Object data)
    {
        JSONPG_StoC_RoleSync_RoleAchievement_All st = (JSONPG_StoC_RoleSync_RoleAchievement_All)data;

        S_Achievement achv = new S_Achievement();
        achv.rewardStage[0] = st.iRewardStage_0;
        achv.finishStage[0] = st.iFinishStage_0;
        achv.value[0] = st.iValue_0;
        achv.rewardStage[1] = st.iRewardStage_1;
        achv.finishStage[1] = st.iFinishStage_1;
        achv.value[1] = st.iValue_1;
        achv.rewardStage[2] = st.iRewardStage_2;
        achv.finishStage[2] = st.iFinishStage_2;
        achv.value[2] = st.iValue_2;
        achv.rewardStage[3] = st.iRewardStage_3;
        achv.finishStage[3] = st.iFinishStage_3;
        achv.value[3] = st.iValue_3;
        achv.rewardStage[4] = st.iRewardStage_4;
        achv.finishStage[4] = st.iFinishStage_4;
        achv.value[4] = st.iValue_4;
        achv.rewardStage[5] = st.iRewardStage_5;
        achv.finishStage[5] = st.iFinishStage_5;
        achv.value[5] = st.iValue_5;
        achv.rewardStage[6] = st.iRewardStage_6;
        achv.finishStage[6] = st.iFinishStage_6;
        achv.value[6] = st.iValue_6;
        achv.rewardStage[7] = st.iRewardStage_7;
        achv.finishStage[7] = st.iFinishStage_7;
        achv.value[7] = st.iValue_7;
        achv.rewardStage[8] = st.iRewardStage_8;
        achv.finishStage[8] = st.iFinishStage_8;
        achv.value[8] = st.iValue_8;
        achv.rewardStage[9] = st.iRewardStage_9;
        achv.finishStage[9] = st.iFinishStage_9;
        achv.value[9] = st.iValue_9;
        achv.rewardStage[10] = st.iRewardStage_10;
        achv.finishStage[10] = st.iFinishStage_10;
        achv.value[10] = st.iValue_10;
        achv.rewardStage[11] = st.iRewardStage_11;
        achv.finishStage[11] = st.iFinishStage_11;
        achv.value[11] = st.iValue_11;
        achv.rewardStage[12] = st.iRewardStage_12;
        achv.finishStage[12] = st.iFinishStage_12;
        achv.value[12] = st.iValue_12;
        achv.rewardStage[13] = st.iRewardStage_13;
        achv.finishStage[13] = st.iFinishStage_13;
        achv.value[13] = st.iValue_13;
        achv.rewardStage[14] = st.iRewardStage_14;
        achv.finishStage[14] = st.iFinishStage_14;
        achv.value[14] = st.iValue_14;
        achv.rewardStage[15] = st.iRewardStage_15;
        achv.finishStage[15] = st.iFinishStage_15;
        achv.value[15] = st.iValue_15;
        achv.rewardStage[16] = st.iRewardStage_16;
        achv.finishStage[16] = st.iFinishStage_16;
        achv.value[16] = st.iValue_16;
        achv.rewardStage[17] = st.iRewardStage_17;
        achv.finishStage[17] = st.iFinishStage_17;
        achv.value[17] = st.iValue_17;
        achv.rewardStage[18] = st.iRewardStage_18;
        achv.finishStage[18] = st.iFinishStage_18;
        achv.value[18] = st.iValue_18;
        achv.rewardStage[19] = st.iRewardStage_19;
        achv.finishStage[19] = st.iFinishStage_19;
        achv.value[19] = st.iValue_19;

        Project2App.instance.roleSystem.UpdateRoleAchievement_All(st.iRoleDBID, achv);
    }

    /// <summary>
    /// Updates the three parallel achievement values at one index at once, keeping them consistent
    /// with the layout used by the full rebuild above.
    /// </summary>
    private void _JSONPG_StoC_RoleSync_RoleAchievement(System.Object data)
    {
        JSONPG_StoC_RoleSync_RoleAchievement st = (JSONPG_StoC_RoleSync_RoleAchievement)data;

        Project2App.instance.roleSystem.UpdateRoleAchievementByPos(st.iRoleDBID, st.iIndex, st.iRewardStage, st.iFinishStage, st.iValue);
    }

    /// <summary>
    /// Rebuilds the ten hardLv slots (0 to 9) of the role's PvE data and replaces it wholesale.
    /// </summary>
    private void _JSONPG_StoC_RoleSync_RolePveData_All(System.Object data)
    {
        JSONPG_StoC_RoleSync_RolePveData_All st = (JSONPG_StoC_RoleSync_RolePveData_All)data;

        S_PveData pveData = new S_PveData();
        pveData.hardLv[0] = st.iHardLv_0;
        pveData.hardLv[1] = st.iHardLv_1;
        pveData.hardLv[2] = st.iHardLv_2;
        pveData.hardLv[3] = st.iHardLv_3;
        pveData.hardLv[4] = st.iHardLv_4;
        pveData.hardLv[5] = st.iHardLv_5;
        pveData.hardLv[6] = st.iHardLv_6;
        pveData.hardLv[7] = st.iHardLv_7;
        pveData.hardLv[8] = st.iHardLv_8;
        pveData.hardLv[9] = st.iHardLv_9;

        Project2App.instance.roleSystem.UpdateRolePveData_All(st.iRoleDBID, pveData);
    }

    /// <summary>
    /// Overwrites only hardLv at iIndex, leaving the other nine slots unchanged.
    /// </summary>
    private void _JSONPG_StoC_RoleSync_RolePveData(System.Object data)
    {
        JSONPG_StoC_RoleSync_RolePveData st = (JSONPG_StoC_RoleSync_RolePveData)data;

        Project2App.instance.roleSystem.UpdateRolePveDataByPos(st.iRoleDBID, st.iIndex, st.iHardLv);
    }

    /// <summary>
    /// Rebuilds five event slots, each holding a template id, an end time and a progress value at
    /// the same index.
    /// </summary>
    private void _JSONPG_StoC_RoleSync_RoleEventData_All(System.Object data)
    {
        JSONPG_StoC_RoleSync_RoleEventData_All st = (JSONPG_StoC_RoleSync_RoleEventData_All)data;

        // Same empty-string defaulting as the base role data, because each EndTime is passed to
        // DateTime.Parse below.
        if (st.EndTime_0.Length == 0) st.EndTime_0 = "1900/01/01";
        if (st.EndTime_1.Length == 0) st.EndTime_1 = "1900/01/01";
        if (st.EndTime_2.Length == 0) st.EndTime_2 = "1900/01/01";
        if (st.EndTime_3.Length == 0) st.EndTime_3 = "1900/01/01";
        if (st.EndTime_4.Length == 0) st.EndTime_4 = "1900/01/01";

        S_EventData eventData = new S_EventData();
        eventData.tmpID[0] = st.iTmpID_0;
        eventData.endTime[0] = DateTime.Parse(st.EndTime_0);
        eventData.progress[0] = st.iProgress_0;
        eventData.tmpID[1] = st.iTmpID_1;
        eventData.endTime[1] = DateTime.Parse(st.EndTime_1);
        eventData.progress[1] = st.iProgress_1;
        eventData.tmpID[2] = st.iTmpID_2;
        eventData.endTime[2] = DateTime.Parse(st.EndTime_2);
        eventData.progress[2] = st.iProgress_2;
        eventData.tmpID[3] = st.iTmpID_3;
        eventData.endTime[3] = DateTime.Parse(st.EndTime_3);
        eventData.progress[3] = st.iProgress_3;
        eventData.tmpID[4] = st.iTmpID_4;
        eventData.endTime[4] = DateTime.Parse(st.EndTime_4);
        eventData.progress[4] = st.iProgress_4;

        Project2App.instance.roleSystem.UpdateRoleEventData_All(st.iRoleDBID, eventData);
    }

    /// <summary>
    /// Single event slot update. The end time is defaulted here but passed on as a string; parsing
    /// it is left to UpdateRoleEventDataByPos.
    /// </summary>
    private void _JSONPG_StoC_RoleSync_RoleEventData(System.Object data)
    {
        JSONPG_StoC_RoleSync_RoleEventData st = (JSONPG_StoC_RoleSync_RoleEventData)data;

        if (st.EndTime.Length == 0) st.EndTime = "1900/01/01";

        Project2App.instance.roleSystem.UpdateRoleEventDataByPos(st.iRoleDBID, st.iIndex, st.iTmpID, st.EndTime, st.iProgress);
    }

    /// <summary>
    /// Rebuilds login bonus data: pvpLv and progress plus six gift box slots, each pairing a gift
    /// box template id with a state at the same index.
    /// </summary>
    private void _JSONPG_StoC_RoleSync_RoleLoginBonusData_All(System.Object data)
    {
        JSONPG_StoC_RoleSync_RoleLoginBonusData_All st = (JSONPG_StoC_RoleSync_RoleLoginBonusData_All)data;

        S_LoginBonusData loginBonusData = new S_LoginBonusData();
        loginBonusData.pvpLv = st.iPvpLv;
        loginBonusData.progress = st.iProgress;
        loginBonusData.giftBoxTmpID[0] = st.iGiftBoxTmpID_0;
        loginBonusData.state[0] = st.iState_0;
        loginBonusData.giftBoxTmpID[1] = st.iGiftBoxTmpID_1;
        loginBonusData.state[1] = st.iState_1;
        loginBonusData.giftBoxTmpID[2] = st.iGiftBoxTmpID_2;
        loginBonusData.state[2] = st.iState_2;
        loginBonusData.giftBoxTmpID[3] = st.iGiftBoxTmpID_3;
        loginBonusData.state[3] = st.iState_3;
        loginBonusData.giftBoxTmpID[4] = st.iGiftBoxTmpID_4;
        loginBonusData.state[4] = st.iState_4;
        loginBonusData.giftBoxTmpID[5] = st.iGiftBoxTmpID_5;
        loginBonusData.state[5] = st.iState_5;

        // iDayUpdate and iWeekUpdate are not stored in the struct; they are passed alongside it as
        // separate arguments.
        Project2App.instance.roleSystem.UpdateRoleLoginBonusData_All(st.iRoleDBID, st.iDayUpdate, st.iWeekUpdate, loginBonusData);
    }

    /// <summary>
    /// Receives one road tile, either for the live role or, during a replay, for the replay's
    /// defending side.
    /// </summary>
    private void _JSONPG_StoC_RoleSync_RoleRoadData(System.Object data)
    {
        JSONPG_StoC_RoleSync_RoleRoadData st = (JSONPG_StoC_RoleSync_RoleRoadData)data;

        S_RoadData roadData = new S_RoadData();
        roadData.guid = st.iGUID;
        roadData.tmpID = st.iRoadID;
        roadData.x = st.x;
        roadData.y = st.y;

        // During a replay (m_ReplayFlag == 1), roads belonging to the defender role are appended
        // to the replay buffer, not stored on any live role. The list is created on first use, so
        // the first road of a replay finds it null.
        if (Project2App.instance.combatManager.m_ReplayFlag == 1 && Project2App.instance.combatManager.m_ReplayRoleDBID_Def == st.iRoleDBID)
        {
            if (Project2App.instance.combatManager.ReplayData.defenseSideRoadData == null)
            {
                Project2App.instance.combatManager.ReplayData.defenseSideRoadData = new List<S_RoadData>();
            }
            Project2App.instance.combatManager.ReplayData.defenseSideRoadData.Add(roadData);
        }
        else
        {
            // Outside a replay, or for any other role, the road is written into the role's road
            // array at iIndex.
            Project2App.instance.roleSystem.UpdateRoleRoadData(st.iRoleDBID, st.iIndex, roadData);
        }
    }

    /// <summary>
    /// Stores one building. The packet's generic iValue0 to iValue5 fields are interpreted
    /// according to the building's unit type, after which the record goes either to the replay
    /// buffer or to the live role, whose build attributes and UI are then refreshed.
    /// </summary>
    private void _JSONPG_StoC_RoleSync_RoleBuildingData(System.Object data)
    {
        JSONPG_StoC_RoleSync_RoleBuildingData st = (JSONPG_StoC_RoleSync_RoleBuildingData)data;
        // The unit template decides how the generic values are read; if iBuildingID has no
        // template in UnitDB the whole packet is dropped and nothing is stored.
        S_Unit_Tmp tmpData = GameDataDB.UnitDB.GetData(st.iBuildingID);
        if (tmpData == null)
            return;

        // Both dates are parsed below, so empty strings are replaced first to keep DateTime.Parse
        // from throwing.
        if (st.CreateTime.Length == 0) st.CreateTime = "1900/01/01";
        if (st.BuffEndTime.Length == 0) st.BuffEndTime = "1900/01/01";

        S_BuildingData buildingData = new S_BuildingData();
        buildingData.guid = st.iGUID;
        buildingData.tmpID = st.iBuildingID;
        buildingData.x = st.x;
        buildingData.y = st.y;
        buildingData.hp = st.iHP;
        buildingData.createTime = DateTime.Parse(st.CreateTime);
        // The road-connected flag arrives as an int; only exactly 1 counts as connected, and any
        // other value, including 2 or -1, becomes false.
        buildingData.roadConnect = (st.bRoadConnect == 1) ? true : false;
        buildingData.state = st.emState;
        buildingData.buffEndTime = DateTime.Parse(st.BuffEndTime);
        // Only one branch applies. Castles read iValue0 to iValue3 as the four space expansion
        // levels; business buildings read three citizen GUIDs and a start time; bunkers read three
        // citizen GUIDs and three defence position indices. Any other unit type leaves these
        // sub-records at their defaults.
        if (tmpData.Type == ENUM_UnitType.ENUM_UnitType_Castle)
        {
            buildingData.castle.spaceExpand_Worker = st.iValue0;
            buildingData.castle.spaceExpand_Citizen = st.iValue1;
            buildingData.castle.spaceExpand_Road = st.iValue2;
            buildingData.castle.spaceExpand_BarrackStarLv = st.iValue3;
        }
        else if (C_RoleDataEx.IsBizBuildingUnit(tmpData.Type))
        {
            buildingData.business.citizenGUID[0] = st.iValue0;
            buildingData.business.citizenGUID[1] = st.iValue1;
            buildingData.business.citizenGUID[2] = st.iValue2;
            // iValue3 is a count of seconds added to 1 January 1970. For example, 86400 gives a
            // start time of 2 January 1970 00:00. TimeSpan(0, 0, s) takes whole seconds, so any
            // fraction is lost.
            buildingData.business.startTime = new DateTime(1970, 1, 1) + new TimeSpan(0, 0, st.iValue3);
        }
        else if (tmpData.Type == ENUM_UnitType.ENUM_UnitType_Bunker)
        {
            buildingData.bunker.citizenGUID[0] = st.iValue0;
            buildingData.bunker.citizenGUID[1] = st.iValue1;
            buildingData.bunker.citizenGUID[2] = st.iValue2;
            buildingData.bunker.defPosIndex[0] = st.iValue3;
            buildingData.bunker.defPosIndex[1] = st.iValue4;
            buildingData.bunker.defPosIndex[2] = st.iValue5;
        }

        // Same replay routing as roads: during a replay, the defender's buildings are collected
        // into a lazily created buffer and none of the live-role or UI code below runs.
        if (Project2App.instance.combatManager.m_ReplayFlag == 1 && Project2App.instance.combatManager.m_ReplayRoleDBID_Def == st.iRoleDBID)
        {
            if (Project2App.instance.combatManager.ReplayData.defenseSideBuildingData == null)
            {
                Project2App.instance.combatManager.ReplayData.defenseSideBuildingData = new List<S_BuildingData>();
            }
            Project2App.instance.combatManager.ReplayData.defenseSideBuildingData.Add(buildingData);
        }
        else
        {
            Project2App.instance.roleSystem.UpdateRoleBuildingData(st.iRoleDBID, st.iIndex, buildingData);

            // The building's derived attributes are applied to whichever role object is currently
            // being filled. That is the player's own role when the packet is for the player
            // outside practice mode, the visited host while the visit system is receiving data,
            // and otherwise the combat defender.
            if (Project2App.instance.roleSystem.m_PlayerRoleData.roleDBID == st.iRoleDBID && Project2App.instance.combatManager.IsPractiseMode() == false)
            {
                Project2App.instance.roleSystem.GetRoleData().SetBuildAttr(buildingData.guid);
            }
            else if (Project2App.instance.m_VisitSystem.BeginReciveDataFlag)
            {
                Project2App.instance.m_VisitSystem.HostRoleData.SetBuildAttr(buildingData.guid);
            }
            else
            {
                Project2App.instance.combatManager.DefenseSideRoleData.SetBuildAttr(buildingData.guid);
            }

            // Build-menu panels are refreshed only for the player's own buildings while the map is
            // in build mode, and each panel only if it has been awakened and its GameObject is
            // active.
            if (Project2App.instance.roleSystem.m_PlayerRoleData.roleDBID == st.iRoleDBID &&
                Project2App.instance.mapManager != null &&
                Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Build)
            {
                if (GUIBuildNew.m_IsAwake && GUIBuildNew.instance.gameObject.activeInHierarchy)
                {
                    GUIBuildNew.instance.RefreshSlotAll();
                }

                if (GUISummon.m_IsAwake && GUISummon.instance.gameObject.activeInHierarchy)
                {
                    GUISummon.instance.RefreshSlotAllByBuildingLv();
                }
            }
        }
    }

    /// <summary>
    /// Stores one decoration slot. When the slot holds a decoration, a matching building record is
    /// also created so the deco takes part in the building data like any other unit.
    /// </summary>
    private void _JSONPG_StoC_RoleSync_RoleDecoData(System.Object data)
    {
        JSONPG_StoC_RoleSync_RoleDecoData st = (JSONPG_StoC_RoleSync_RoleDecoData)data;

        S_DecoData decoData = new S_DecoData();
        decoData.tmpID = st.iTmpID;
        decoData.x = st.x;
        decoData.y = st.y;

        // The deco slot is always written, including when iTmpID is -1, so an empty slot
        // overwrites whatever was stored at that index.
        Project2App.instance.roleSystem.UpdateRoleDecoData(st.iRoleDBID, st.iIndex, decoData);

        // A template id of -1 produces no building record; the deco slot update above is then the
        // only effect.
        if (st.iTmpID != -1)
        {
            S_BuildingData newBuild = new S_BuildingData();
            // The synthetic building's GUID is the deco index plus 1000. Deco index 3, for
            // example, becomes building GUID 1003, and the same value is used below as the
            // building index.
            newBuild.guid = st.iIndex + 1000;
            newBuild.tmpID = st.iTmpID;
            newBuild.x = st.x;
            newBuild.y = st.y;
            // The fields that the deco packet does not carry get fixed values: zero HP, 1970-01-01
            // for both times, not road-connected, and Normal state.
            newBuild.hp = 0;
            newBuild.createTime = new DateTime(1970, 1, 1);
            newBuild.roadConnect = false;
            newBuild.state = ENUM_BuildingState.ENUM_BuildingState_Normal;
            newBuild.buffEndTime = new DateTime(1970, 1, 1);

            // During a replay the synthetic building joins the defender's building buffer in the
            // same way as a real building packet.
            if (Project2App.instance.combatManager.m_ReplayFlag == 1 && Project2App.instance.combatManager.m_ReplayRoleDBID_Def == st.iRoleDBID)
            {
                if (Project2App.instance.combatManager.ReplayData.defenseSideBuildingData == null)
                {
                    Project2App.instance.combatManager.ReplayData.defenseSideBuildingData = new List<S_BuildingData>();
                }
                Project2App.instance.combatManager.ReplayData.defenseSideBuildingData.Add(newBuild);
            }
            else
            {
                // The building index passed here equals the GUID set above, so the deco's building
                // can be found under either key. Unlike a real building packet, SetBuildAttr is
                // not called for it.
                Project2App.instance.roleSystem.UpdateRoleBuildingData(st.iRoleDBID, st.iIndex + 1000, newBuild);
                if (Project2App.instance.roleSystem.m_PlayerRoleData.roleDBID == st.iRoleDBID &&
                    Project2App.instance.mapManager != null &&
                    Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Build)
                {
                    if (GUIBuildNew.m_IsAwake && GUIBuildNew.instance.gameObject.activeInHierarchy)
                    {
                        GUIBuildNew.instance.RefreshSlotAll();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stores one citizen record. During a replay it is diverted to the attacker or defender
    /// buffer, an index of -1 makes it a temporary visitor citizen, and otherwise it goes into the
    /// role's citizen array with citizen list panels refreshed.
    /// </summary>
    private void _JSONPG_StoC_RoleSync_RoleCitizenData(System.Object data)
    {
        JSONPG_StoC_RoleSync_RoleCitizenData st = (JSONPG_StoC_RoleSync_RoleCitizenData)data;
        S_CitizenData citizenData = new S_CitizenData();
        citizenData.guid = st.iGUID;
        citizenData.nameID = st.iNameID;
        citizenData.tmpID = st.iCitizenID;
        citizenData.normalLV = st.iNormalLV;
        citizenData.exp = st.iEXP;
        citizenData.bizGUID = st.iBizGUID;
        citizenData.bunkerGUID = st.iBunkerGUID;
        // As with role options, the citizen's option bits arrive packed in one int and are
        // expanded into S_CitizenOptionFlag.
        FlagConvertor.IntToBit<S_CitizenOptionFlag>(st.iOptionValue, ref citizenData.optionFlag);
        citizenData.maxHP = st.iMaxHP;
        citizenData.attack = st.iAttack;
        citizenData.defense = st.iDefense;
        citizenData.gold = st.iGold;
        citizenData.sp = st.iSP;

        citizenData.quility_MaxHP = st.iQuility_MaxHP;
        citizenData.quility_Attack = st.iQuility_Attack;
        citizenData.quility_Defense = st.iQuility_Defense;
        citizenData.quility_Gold = st.iQuility_Gold;
        citizenData.quility_SP = st.iQuility_SP;

        // The attacker check comes before the defender check, so when both replay ids equal
        // st.iRoleDBID the citizen is filed on the offence side only. Either branch returns, so
        // the visitor and live-role paths never see replay citizens.
        if (Project2App.instance.combatManager.m_ReplayFlag == 1)
        {
            if (Project2App.instance.combatManager.m_ReplayRoleDBID_Atk == st.iRoleDBID)
            {
                if (Project2App.instance.combatManager.ReplayData.offenseSideCitizenData == null)
                {
                    Project2App.instance.combatManager.ReplayData.offenseSideCitizenData = new List<S_CitizenData>();
                }
                Project2App.instance.combatManager.ReplayData.offenseSideCitizenData.Add(citizenData);
                return;
            }
            else if (Project2App.instance.combatManager.m_ReplayRoleDBID_Def == st.iRoleDBID)
            {
                if (Project2App.instance.combatManager.ReplayData.defenseSideCitizenData == null)
                {
                    Project2App.instance.combatManager.ReplayData.defenseSideCitizenData = new List<S_CitizenData>();
                }
                Project2App.instance.combatManager.ReplayData.defenseSideCitizenData.Add(citizenData);
                return;
            }
        }

        // An index of -1 marks a visitor citizen: it is kept as temporary visitor data and nothing
        // is written into the role's citizen array.
        if (st.iIndex == -1)
        {
            Project2App.instance.roleSystem.SetTemp_VisitorData(st.iRoleDBID, citizenData);
            return;
        }

        Project2App.instance.roleSystem.UpdateRoleCitizenData(st.iRoleDBID, st.iIndex, citizenData);

        // The three citizen list panels are only touched for the player's own role in build mode.
        // Each gets the new data pushed in first and is refreshed afterwards.
        if (Project2App.instance.roleSystem.m_PlayerRoleData.roleDBID == st.iRoleDBID &&
            Project2App.instance.mapManager != null &&
            Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Build)
        {
            GUICitizenListNew_Mini.instance.UpdateRoleCitizenData(st.iRoleDBID, citizenData);
            if (GUICitizenListNew_Mini.instance.gameObject.activeInHierarchy)
            {
                GUICitizenListNew_Mini.instance.RefreshCitizenListAll();
            }

            // Unlike the Mini and Min lists, the Full list is refreshed without checking whether
            // its GameObject is active, and none of the three instances is checked for being
            // awakened first.
            GUICitizenListNew_Full.instance.UpdateRoleCitizenData(st.iRoleDBID, citizenData);
            GUICitizenListNew_Full.instance.RefreshCitizenListAll();

            GUICitizenList_Min.instance.UpdateRoleCitizenData(st.iRoleDBID, citizenData);
            if (GUICitizenList_Min.instance.gameObject.activeInHierarchy)
            {
                GUICitizenList_Min.instance.RefreshCitizenListAll();
            }
        }
    }

    /// <summary>
    /// Stores one combat history entry, keyed by a type and an index, in both the role system and
    /// the combat history manager.
    /// </summary>
    private void _JSONPG_StoC_RoleSync_RoleCombatHistory(System.Object data)
    {
        JSONPG_StoC_RoleSync_RoleCombatHistory st = (JSONPG_StoC_RoleSync_RoleCombatHistory)data;

        S_CombatHistory combatHistory = new S_CombatHistory();

        // The create time is defaulted before the id check. A packet with an empty combat id is
        // then discarded entirely, because the id could not be parsed.
        if (st.CreateTime.Length == 0) st.CreateTime = "1900/01/01";

        if (st.uiCombatDBID.Length == 0) return;

        // The combat id travels as a decimal string and is parsed into a UInt64, so ids above the
        // int range survive the trip; text that is not a valid unsigned number would throw here.
        combatHistory.combatDBID = UInt64.Parse(st.uiCombatDBID);
        combatHistory.createTime = DateTime.Parse(st.CreateTime);
        combatHistory.score = st.iScore;
        combatHistory.damagePercent = st.iDamagePercent;
        combatHistory.gotGold = st.iGotGold;
        combatHistory.gotSP = st.iGotSP;
        combatHistory.gotPvpExp = st.iGotPvpExp;
        combatHistory.bonusTmpID = st.iBonusTmpID;
        // The ten attacking troop template ids fill slots 0 to 9 in order.
        combatHistory.atkTroopTmpID[0] = st.iAtkTroopTmpID0;
        combatHistory.atkTroopTmpID[1] = st.iAtkTroopTmpID1;
        combatHistory.atkTroopTmpID[2] = st.iAtkTroopTmpID2;
        combatHistory.atkTroopTmpID[3] = st.iAtkTroopTmpID3;
        combatHistory.atkTroopTmpID[4] = st.iAtkTroopTmpID4;
        combatHistory.atkTroopTmpID[5] = st.iAtkTroopTmpID5;
        combatHistory.atkTroopTmpID[6] = st.iAtkTroopTmpID6;
        combatHistory.atkTroopTmpID[7] = st.iAtkTroopTmpID7;
        combatHistory.atkTroopTmpID[8] = st.iAtkTroopTmpID8;
        combatHistory.atkTroopTmpID[9] = st.iAtkTroopTmpID9;
        // A packed int is expanded into the history's flag struct, in the same way as the role and
        // citizen option flags.
        FlagConvertor.IntToBit<S_CombatHistoryFlag>(st.iValue, ref combatHistory.flag);
        combatHistory.rivalRoleDBID = st.iRivalRoleDBID;
        combatHistory.rivalRoleName = st.strRivalRoleName;
        combatHistory.rivalOpenID = st.strRivalOpenID;
        combatHistory.rivalGuildName = st.strRivalGuildName;
        combatHistory.rivalGuildIcon1 = st.iRivalGuildIcon1;
        combatHistory.rivalGuildIcon2 = st.iRivalGuildIcon2;
        combatHistory.rivalGuildIcon3 = st.iRivalGuildIcon3;
        combatHistory.rivalGameLv = st.iRivalGameLv;
        combatHistory.rivalPvpExp = st.iRivalPvpExp;

        // The same history record goes to two places, the role data and the separate combat
        // history manager; code that reads history from either place expects both to be updated.
        Project2App.instance.roleSystem.UpdateRoleCombatHistory(st.iRoleDBID, st.iType, st.iIndex, combatHistory);

        Project2App.instance.m_CombatHistoryManager.UpdateRoleCombatHistory(st.iRoleDBID, st.iType, st.iIndex, combatHistory);
    }

    /// <summary>
    /// Writes one quest slot at iIndex with template id, progress and state; no UI is refreshed.
    /// </summary>
    private void _JSONPG_StoC_RoleSync_RoleQuestData(System.Object data)
    {
        JSONPG_StoC_RoleSync_RoleQuestData st = (JSONPG_StoC_RoleSync_RoleQuestData)data;

        S_QuestData questData = new S_QuestData();
        questData.tmpID = st.iTmpID;
        questData.progress = st.iProgress;
        questData.state = st.emState;

        Project2App.instance.roleSystem.UpdateRoleQuestData(st.iRoleDBID, st.iIndex, questData);
    }

    /// <summary>
    /// Writes one inventory slot at iIndex and refreshes the summon panel if it is showing.
    /// </summary>
    private void _JSONPG_StoC_RoleSync_RoleItemData(System.Object data)
    {
        JSONPG_StoC_RoleSync_RoleItemData st = (JSONPG_StoC_RoleSync_RoleItemData)data;

        S_ItemData itemData = new S_ItemData();

        // The create time is parsed below, so an empty value gets the 1900 default first.
        if (st.CreateTime.Length == 0) st.CreateTime = "1900/01/01";

        itemData.itemDBFID = st.iItemDBFID;
        itemData.createTime = DateTime.Parse(st.CreateTime);
        itemData.count = st.iCount;
        itemData.coolDown = st.iCoolDown;

        Project2App.instance.roleSystem.UpdateRoleItemData(st.iRoleDBID, st.iIndex, itemData);

        // The summon panel is refreshed only when it has been awakened, is active and is not in
        // continuous summon mode, so a running continuous summon does not redraw on every item
        // update.
        if (GUISummon.m_IsAwake && GUISummon.instance.gameObject.activeInHierarchy &&
            GUISummon.instance.m_ContinuousSummon == false)
        {
            GUISummon.instance.RefreshSlotAll();
            GUISummon.instance.RefreshDescAndButtom();
        }
    }

    /// <summary>
    /// Stores score and gained gold and SP for the PvE level at iIndex.
    /// </summary>
    private void _JSONPG_StoC_RoleSync_RolePveLevelData(System.Object data)
    {
        JSONPG_StoC_RoleSync_RolePveLevelData st = (JSONPG_StoC_RoleSync_RolePveLevelData)data;

        S_PveLevelData pveLevelData = new S_PveLevelData();
        pveLevelData.score = st.iScore;
        pveLevelData.gotGold = st.iGotGold;
        pveLevelData.gotSP = st.iGotSP;

        Project2App.instance.roleSystem.UpdateRolePveLevelData(st.iRoleDBID, st.iIndex, pveLevelData);
    }

    /// <summary>
    /// Stores one god power slot at iIndex, including its create and upgrade times, which are
    /// defaulted before parsing.
    /// </summary>
    private void _JSONPG_StoC_RoleSync_RoleGodPower(System.Object data)
    {
        JSONPG_StoC_RoleSync_RoleGodPower st = (JSONPG_StoC_RoleSync_RoleGodPower)data;

        S_GodPower godPowerData = new S_GodPower();

        if (st.CreateTime.Length == 0) st.CreateTime = "1900/01/01";
        if (st.UpgradeTime.Length == 0) st.UpgradeTime = "1900/01/01";

        godPowerData.lv = st.iLv;
        godPowerData.nowCount = st.iNowCount;
        godPowerData.waitCount = st.iWaitCount;
        godPowerData.createOrder = st.iCreateOrder;
        godPowerData.createTime = DateTime.Parse(st.CreateTime);
        godPowerData.upgradeTime = DateTime.Parse(st.UpgradeTime);

        Project2App.instance.roleSystem.UpdateRoleGodPower(st.iRoleDBID, st.iIndex, godPowerData);
    }

    /// <summary>
    /// Stores one PvP rival candidate at iIndex: identity, guild, resources, levels and how many
    /// times it has been attacked.
    /// </summary>
    private void _JSONPG_StoC_RoleSync_RolePvpRivalData(System.Object data)
    {
        JSONPG_StoC_RoleSync_RolePvpRivalData st = (JSONPG_StoC_RoleSync_RolePvpRivalData)data;

        S_PvpRivalData pvpRivalData = new S_PvpRivalData();
        pvpRivalData.rivalRoleDBID = st.iRivalRoleDBID;
        pvpRivalData.roleName = st.strRoleName;
        pvpRivalData.openID = st.strOpenID;
        pvpRivalData.guildName = st.strGuildName;
        pvpRivalData.guildIcon1 = st.iGuildIcon1;
        pvpRivalData.guildIcon2 = st.iGuildIcon2;
        pvpRivalData.guildIcon3 = st.iGuildIcon3;
        pvpRivalData.resGold = st.iResGold;
        pvpRivalData.resSP = st.iResSP;
        pvpRivalData.gameLv = st.iGameLv;
        pvpRivalData.pvpExp = st.iPvpExp;
        pvpRivalData.attackTimes = st.iAttackTimes;

        Project2App.instance.roleSystem.UpdateRolePvpRivalData(st.iRoleDBID, st.iIndex, pvpRivalData);
    }

    /// <summary>
    /// Stores one PK defence citizen at iIndex with its position and combat stats.
    /// </summary>
    private void _JSONPG_StoC_RoleSync_RolePKDefCitizen(System.Object data)
    {
        JSONPG_StoC_RoleSync_RolePKDefCitizen st = (JSONPG_StoC_RoleSync_RolePKDefCitizen)data;

        S_PKDefCitizen defCitizen = new S_PKDefCitizen();
        defCitizen.citizenGUID = st.iCitizenGUID;
        defCitizen.tmpID = st.iTmpID;
        defCitizen.defPos = st.iDefPos;
        defCitizen.normalLV = st.iNormalLV;
        defCitizen.maxHP = st.iMaxHP;
        defCitizen.attack = st.iAttack;
        defCitizen.defense = st.iDefense;

        Project2App.instance.roleSystem.UpdateRolePKDefCitizen(st.iRoleDBID, st.iIndex, defCitizen);
    }

    /// <summary>
    /// Stores one mercenary received from another role (fromRoleDBID). During a replay, the
    /// attacker's mercenaries are turned into ordinary citizen records and added to the offence
    /// buffer.
    /// </summary>
    private void _JSONPG_StoC_RoleSync_RoleMercenaryIn(System.Object data)
    {
        JSONPG_StoC_RoleSync_RoleMercenaryIn st = (JSONPG_StoC_RoleSync_RoleMercenaryIn)data;

        S_MercenaryIn citizenData = new S_MercenaryIn();
        citizenData.guid = st.iGUID;
        citizenData.fromRoleDBID = st.iFromRoleDBID;
        citizenData.tmpID = st.iTmpID;
        citizenData.normalLV = st.iNormalLV;
        citizenData.maxHP = st.iMaxHP;
        citizenData.attack = st.iAttack;
        citizenData.defense = st.iDefense;
        citizenData.quility_MaxHP = st.iQuility_MaxHP;
        citizenData.quility_Attack = st.iQuility_Attack;
        citizenData.quility_Defense = st.iQuility_Defense;

        // Only the replay attacker's mercenaries are diverted; mercenaries for any other role, or
        // outside a replay, go to the live role below.
        if (Project2App.instance.combatManager.m_ReplayFlag == 1 && Project2App.instance.combatManager.m_ReplayRoleDBID_Atk == st.iRoleDBID)
        {
            if (Project2App.instance.combatManager.ReplayData.offenseSideCitizenData == null)
            {
                Project2App.instance.combatManager.ReplayData.offenseSideCitizenData = new List<S_CitizenData>();
            }

            // The replay copy takes its GUID from the mercenary GUID plus 1000, so mercenary 5
            // becomes citizen 1005. Only template, level, max HP, attack and defence are copied;
            // the quility values and fromRoleDBID are not carried over.
            S_CitizenData replayCitizenData = new S_CitizenData();
            replayCitizenData.guid = citizenData.guid + 1000;
            replayCitizenData.tmpID = citizenData.tmpID;
            replayCitizenData.normalLV = citizenData.normalLV;
            replayCitizenData.maxHP = citizenData.maxHP;
            replayCitizenData.attack = citizenData.attack;
            replayCitizenData.defense = citizenData.defense;

            Project2App.instance.combatManager.ReplayData.offenseSideCitizenData.Add(replayCitizenData);
        }
        else
        {
            // Outside the replay case the full S_MercenaryIn record, with its quility values, is
            // stored at iIndex.
            Project2App.instance.roleSystem.UpdateRoleMercenaryIn(st.iRoleDBID, st.iIndex, citizenData);
        }
    }

    /// <summary>
    /// Stores one mail at iIndex, with send and valid times defaulted before parsing, and rebuilds
    /// the mail list if the message panel is showing.
    /// </summary>
    private void _JSONPG_StoC_RoleSync_RoleMailData(System.Object data)
    {
        JSONPG_StoC_RoleSync_RoleMailData st = (JSONPG_StoC_RoleSync_RoleMailData)data;

        if (st.SendTime.Length == 0) st.SendTime = "1900/01/01";
        if (st.ValidTime.Length == 0) st.ValidTime = "1900/01/01";

        S_MailData mailData = new S_MailData();
        mailData.mailDBID = st.iMailDBID;
        mailData.mailType = st.emMailType;
        mailData.sendTime = DateTime.Parse(st.SendTime);
        mailData.validTime = DateTime.Parse(st.ValidTime);
        mailData.senderName = st.strSenderName;
        mailData.title = st.strTitle;
        mailData.content = st.strContent;
        mailData.giftBoxID = st.iGiftBoxID;
        mailData.moneyType = st.emMoneyType;
        mailData.moneyCount = st.iMoneyCount;
        mailData.attachState = st.iAttachState;

        Project2App.instance.roleSystem.UpdateRoleMailData(st.iRoleDBID, st.iIndex, mailData);

        // InitMailList runs only if GUIMessage has been awakened and is active; otherwise the new
        // mail is seen the next time that panel builds its list.
        if (GUIMessage.m_IsAwake && GUIMessage.instance.gameObject.activeInHierarchy)
        {
            GUIMessage.instance.InitMailList();
        }
    }

    /// <summary>
    /// Stores one friend entry at iIndex. The friend's own role id arrives as iFRoleDBID, while
    /// iRoleDBID names the role that owns the list.
    /// </summary>
    private void _JSONPG_StoC_RoleSync_RoleFriendData(System.Object data)
    {
        JSONPG_StoC_RoleSync_RoleFriendData st = (JSONPG_StoC_RoleSync_RoleFriendData)data;

        S_FriendData friendData = new S_FriendData();
        friendData.worldID = st.iWorldID;
        friendData.accountDBID = st.iAccountDBID;
        friendData.roleDBID = st.iFRoleDBID;
        friendData.openID = st.strOpenID;
        friendData.roleName = st.strRoleName;
        friendData.gameLv = st.iGameLv;
        friendData.pvpExp = st.iPvpExp;
        friendData.guildName = st.strGuildName;
        friendData.guildIcon1 = st.iGuildIcon1;
        friendData.guildIcon2 = st.iGuildIcon2;
        friendData.guildIcon3 = st.iGuildIcon3;

        Project2App.instance.roleSystem.UpdateRoleFriendData(st.iRoleDBID, st.iIndex, friendData);
    }

    /// <summary>
    /// Stores one trap, routed to the defender's replay buffer during a replay or to the live role
    /// otherwise.
    /// </summary>
    private void _JSONPG_StoC_RoleSync_RoleTrapData(System.Object data)
    {
        JSONPG_StoC_RoleSync_RoleTrapData st = (JSONPG_StoC_RoleSync_RoleTrapData)data;

        S_TrapData trapData = new S_TrapData();
        // The trap's GUID is taken directly from its slot index; the packet has no separate GUID
        // field.
        trapData.guid = st.iIndex;
        trapData.tmpID = st.iTmpID;
        trapData.roadGUID = st.iRoadGUID;
        if (Project2App.instance.combatManager.m_ReplayFlag == 1 && Project2App.instance.combatManager.m_ReplayRoleDBID_Def == st.iRoleDBID)
        {
            if (Project2App.instance.combatManager.ReplayData.defenseSideTrapData == null)
            {
                Project2App.instance.combatManager.ReplayData.defenseSideTrapData = new List<S_TrapData>();
            }
            Project2App.instance.combatManager.ReplayData.defenseSideTrapData.Add(trapData);
        }
        else
        {
            Project2App.instance.roleSystem.UpdateRoleTrapData(st.iRoleDBID, st.iIndex, trapData);
        }
    }

    /// <summary>
    /// Acts on the role as a whole rather than storing a field. For the player's own role outside
    /// practice mode, it updates analytics, game state, loading UI and the data file check.
    /// Otherwise, for a combat defender while no visit is loading, it initialises building combat
    /// data for normal or event combat.
    /// </summary>
    private void _JSONPG_StoC_RoleSync_Done(System.Object data)
    {
        JSONPG_StoC_RoleSync_Done st = (JSONPG_StoC_RoleSync_Done)data;

        int iRoleDBID = st.iRoleDBID;

        // This branch uses GetRoleData(), while the build and citizen handlers compare against
        // m_PlayerRoleData; practice mode excludes it so a practice battle does not re-run login
        // work.
        if (Project2App.instance.roleSystem.GetRoleData().roleDBID == iRoleDBID && Project2App.instance.combatManager.IsPractiseMode() == false)
        {
            // Analytics identity is set from role data already synced earlier in the burst:
            // account name, role name, world id of the game client, and game level.
            if (st.emGameState == ENUM_RoleGameState.ENUM_RoleGameState_Farm)
            {
                Project2App.instance.m_TalkingDataManager.SetAccount(Project2App.instance.roleSystem.GetRoleData().accountData.accountName);
                Project2App.instance.m_TalkingDataManager.SetAccountName(Project2App.instance.roleSystem.GetRoleData().baseRoleData.roleName);
                Project2App.instance.m_TalkingDataManager.SetGameServer(Project2App.instance.serverSevice.GetGameClient().GetWorldID().ToString());
                Project2App.instance.m_TalkingDataManager.SetLevel(Project2App.instance.roleSystem.GetRoleData().baseRoleData.gameLv);
                
                // This reads tempRoleData.gameState before SetTemp_GameState further down
                // overwrites it, so it sees the previous state. Arriving in Farm right after a
                // Defense state cancels GUILogin's pending "WaitFightEnd" invoke. Moving this
                // after SetTemp_GameState would make the check see Farm and never cancel.
                if (Project2App.instance.roleSystem.m_PlayerRoleData.tempRoleData.gameState == ENUM_RoleGameState.ENUM_RoleGameState_Defense)
                {
                    if (GUILogin.instance.IsInvoking("WaitFightEnd"))
                    {
                        GUILogin.instance.CancelInvoke("WaitFightEnd");
                    }
                }

                // An OpenID that starts with "1_" makes the game system data record Facebook as
                // the bound OpenID type; an empty OpenID skips the check. Other prefixes leave
                // BindedOpenID unchanged.
                if (Project2App.instance.roleSystem.m_PlayerRoleData.accountData.openID != string.Empty &&
                    Project2App.instance.roleSystem.m_PlayerRoleData.accountData.openID.Substring(0, 2) == "1_")
                {
                    Project2App.instance.m_GameDataManager.m_GameSystemData.BindedOpenID = ENUM_OpenIDType.ENUM_OpenID_Facebook;
                }

                // Both update calls run only on entering Farm, after the history and mail sync
                // packets for this role have been handled.
                Project2App.instance.m_GameDataManager.m_GameSystemData.UpdateNewDefenseHistory();

                Project2App.instance.m_GameDataManager.m_GameSystemData.UpdateNewNewMailList();
            }

            // The new game state is stored first and the switch reads it back from tempRoleData,
            // so the switch always acts on the state just received.
            Project2App.instance.roleSystem.SetTemp_GameState(iRoleDBID, st.emGameState);
            switch (Project2App.instance.roleSystem.m_PlayerRoleData.tempRoleData.gameState)
            {
                case ENUM_RoleGameState.ENUM_RoleGameState_Null:
                    break;

                case ENUM_RoleGameState.ENUM_RoleGameState_Farm:
                    // In Farm the login screen shows a blank message and starts animating the
                    // loading bar (0.3 and 3.0 are passed to DynamicUpdateLoadingProgressBar), and
                    // the temple's god power create and upgrade processes are started.
                    GUILogin.instance.ShowMessage(" ", 0f);
                    GUILogin.instance.DynamicUpdateLoadingProgressBar(0.3f, 3.0f);

                    Singleton<GUITemple>.instance.GodPowerCreateProcessInvoke();
                    Singleton<GUITemple>.instance.GodPowerUpgradeProcessInvoke();

                    break;

                case ENUM_RoleGameState.ENUM_RoleGameState_Attack:
                    break;

                // Defense only changes the login message; Null and Attack do nothing here.
                case ENUM_RoleGameState.ENUM_RoleGameState_Defense:
                    GUILogin.instance.ShowMessage("  ", 0.1f);
                    break;
            }

            // The data file check runs after every Done for the player's own role, whatever the
            // game state, including Null.
            ClientCommand.DBFCheck(null);
        }
        else if (Project2App.instance.m_VisitSystem.BeginReciveDataFlag == false && Project2App.instance.combatManager.GetCombatData().defRoleDBID == st.iRoleDBID)
        {
            // Building combat data is initialised only when the combat mode is numeric 0 or the
            // Event mode; other modes skip it even for the defender's Done.
            if ((int)Project2App.instance.combatManager.GetCombatData().combatMode == 0 ||
                Project2App.instance.combatManager.GetCombatData().combatMode == ENUM_CombatSysType.ENUM_CombatSys_Event)
            {
                Project2App.instance.combatManager.InitBuildingCombatData_StoC();
            }
        }

    }

    /// <summary>
    /// Shows a popup telling the player how many item mall points they received and why. Nothing is
    /// shown while the map is in combat mode.
    /// </summary>
    private void _JSONPG_StoC_ReceiveItemMallPoint(System.Object data)
    {
        // The combat check comes before the cast, so a popup that arrives during combat is
        // discarded, not queued for later.
        if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Combat)
        {
            return;
        }

        JSONPG_StoC_ReceiveItemMallPoint st = (JSONPG_StoC_ReceiveItemMallPoint)data;

        string strUsage;
        // Each known service type picks a localised text id for the reason; the ids are looked up
        // in GameDataDB and are not interpreted here.
        switch (st.emType)
        {
            case ENUM_ItemMallServiceType.ENUM_IMService_MapExpandBonus:
                strUsage = GameDataDB.StrID(6001);
                break;
            case ENUM_ItemMallServiceType.ENUM_IMService_GameLvUpgradeBonus:
                strUsage = GameDataDB.StrID(6002);
                break;
            case ENUM_ItemMallServiceType.ENUM_IMService_PvpDefBonus:
                strUsage = GameDataDB.StrID(6003);
                break;
            case ENUM_ItemMallServiceType.ENUM_IMService_OpenGiftBox:
                strUsage = GameDataDB.StrID(6004);
                break;
            case ENUM_ItemMallServiceType.ENUM_IMService_GuildMercenary:
                strUsage = GameDataDB.StrID(6005);
                break;
            // Unrecognised service types return without showing anything.
            default:
                return;
        }

        // The count is inserted into a second localised format string and appended to the reason
        // text, which becomes the message box body; another string id supplies the title.
        strUsage += String.Format(GameDataDB.StrID(6009), st.iCount);

        Singleton<GUIMessageBox>.instance.Show(strUsage, GameDataDB.StrID(6010), ENUM_MessageBoxType.OK);
    }

    /// <summary>
    /// Delegates the whole daily reset to roleSystem, passing the week update value from the
    /// packet.
    /// </summary>
    private void _JSONPG_StoC_DailyReset(System.Object data)
    {
        JSONPG_StoC_DailyReset st = (JSONPG_StoC_DailyReset)data;

        Project2App.instance.roleSystem.DailyReset(st.iWeekUpdate);
    }

    /// <summary>
    /// Packs the five building GUIDs from the packet into an array in slot order and passes it to
    /// roleSystem in one call.
    /// </summary>
    private void _JSONPG_StoC_OfflineBuildingFinish(System.Object data)
    {
        JSONPG_StoC_OfflineBuildingFinish st = (JSONPG_StoC_OfflineBuildingFinish)data;

        int[] buildingGUID = { st.iBuildingGUID_0, st.iBuildingGUID_1, st.iBuildingGUID_2, st.iBuildingGUID_3, st.iBuildingGUID_4 };
        Project2App.instance.roleSystem.UpdateRoleOfflineFinishBuildings(buildingGUID);
    }

    /// <summary>
    /// Records a visitor in a rolling list of up to ten recent tourists, kept as two parallel lists
    /// of OpenIDs and role names.
    /// </summary>
    private void _JSONPG_StoC_VisitorData(System.Object data)
    {
        JSONPG_StoC_VisitorData st = (JSONPG_StoC_VisitorData)data;

        // A visit record for the player's own role is ignored, so the player never appears in
        // their own tourist list.
        if (Project2App.instance.roleSystem.GetRoleData().roleDBID == st.iRoleDBID)
        {
            return;
        }

        var PlayerTouristOpenIDs = Project2App.instance.m_GameDataManager.m_GameSystemData.PlayerTouristOpenIDs;
        var PlayerTouristNames = Project2App.instance.m_GameDataManager.m_GameSystemData.PlayerTouristNames;

        bool haveThisTourist = false;
        // Visitors are matched by OpenID only; a known OpenID arriving with a new role name leaves
        // the stored name unchanged.
        for (int i = 0; i < PlayerTouristOpenIDs.Count; i++)
        {
            if (PlayerTouristOpenIDs[i] == st.strOpenID)
            {
                haveThisTourist = true;
                break;
            }
        }

        if (haveThisTourist == false)
        {
            // When the list already holds ten entries, the oldest entry at index 0 is removed from
            // both lists before appending. For example, an eleventh distinct visitor evicts the
            // first and the count stays at 10. Both lists must change together, or names and
            // OpenIDs would fall out of step.
            if (PlayerTouristOpenIDs.Count >= 10)
            {
                PlayerTouristOpenIDs.RemoveAt(0);
                PlayerTouristNames.RemoveAt(0);
            }
            PlayerTouristOpenIDs.Add(st.strOpenID);
            PlayerTouristNames.Add(st.strRoleName);
        }
    }

    /// <summary>
    /// Handles the server's reply to RoleSetValue. Failure shows a debug message box. Success is
    /// applied locally only for language and platform; other types are confirmed but not stored
    /// here.
    /// </summary>
    private void _JSONPG_StoC_RoleSetValueResult(System.Object data)
    {
        JSONPG_StoC_RoleSetValueResult st = (JSONPG_StoC_RoleSetValueResult)data;

        // The failure box does not stop the switch below from running; each case checks iResult ==
        // 1 itself, so a failed change is never applied.
        if (st.iResult == 0)   // Failed
        {
            string strInfo = "RoleSetValue failed, Type=" + st.emType.ToString() + ", Value=" + st.iValue.ToString();

            Singleton<GUIMessageBox>.instance.DebugShow(strInfo, "_JSONPG_StoC_RoleSetValueResult Failed!", ENUM_MessageBoxType.OK);
        }

        switch (st.emType)
        {
            case ENUM_RoleSyncType.ENUM_RoleSyncType_LanguageType:
                if(st.iResult == 1)
                {
                    // The accepted integer is cast straight back to the enum; the server echoes
                    // the value in iValue, so the client applies what the server confirmed.
                    ENUM_LanguageType emLanguageType = (ENUM_LanguageType)st.iValue;
                    Project2App.instance.roleSystem.UpdateRoleLanguageType(emLanguageType);
                }                
                break;
            case ENUM_RoleSyncType.ENUM_RoleSyncType_Platform:
                if (st.iResult == 1)
                {
                    ENUM_GamePlatform emPlatform = (ENUM_GamePlatform)st.iValue;
                    Project2App.instance.roleSystem.UpdateRolePlatform(emPlatform);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Handles the server's reply to RoleSetString. The wait indicator is closed first whatever the
    /// outcome, then failures are reported and a role name change is applied and followed up.
    /// </summary>
    private void _JSONPG_StoC_RoleSetStringResult(System.Object data)
    {
        JSONPG_StoC_RoleSetStringResult st = (JSONPG_StoC_RoleSetStringResult)data;

        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        if (st.iResult == 0)   // Failed
        {
            string strInfo = "RoleSetString failed, Type=" + st.emType.ToString() + ", String=" + st.strContent;

            Singleton<GUIMessageBox>.instance.DebugShow(strInfo, "_JSONPG_StoC_RoleSetStringResult Failed!", ENUM_MessageBoxType.OK);
        }

        switch (st.emType)
        {
            case ENUM_RoleSyncType.ENUM_RoleSyncType_RoleName:
                // NameInput is told the result before the success check, so it receives failures
                // (iResult 0) as well as successes along with the submitted string.
                Singleton<NameInput>.instance.GetSetNameResult(st.iResult, st.strContent);
                if (st.iResult == 1)        // Success
                {
                    // On success the local role name is updated, then analytics logs a first-log
                    // event and a reward of 500 under "Initial", and the newbie gacha local
                    // notification is scheduled.
                    Project2App.instance.roleSystem.UpdateRoleName(st.strContent);

                    Project2App.instance.m_TalkingDataManager.FirstLog();
                    Project2App.instance.m_TalkingDataManager.OnReward(500, "Initial");
                    Project2App.instance.LocalNotificationSys.localNotificationData.NotificationForNewbieGacha();
                }
                break;
        }
    }
    
    /// <summary>
    /// Reply to CheckDBFMD5: a result of 0 shows a message box naming the file, built from two
    /// localised strings; any other result is silent.
    /// </summary>
    private void _JSONPG_StoC_CheckDBFMD5Result(System.Object data)
    {
        JSONPG_StoC_CheckDBFMD5Result st = (JSONPG_StoC_CheckDBFMD5Result)data;

        if (st.iResult == 0)
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1711) + " " + st.FileName, GameDataDB.StrID(1710), ENUM_MessageBoxType.OK);
        }
    }

    /// <summary>
    /// Reply to SetSocialFriendInGame. The wait indicator is closed first, and only a successful
    /// type 0 result updates the player's stored friend-in-game count; other types are confirmed
    /// but not stored.
    /// </summary>
    private void _JSONPG_StoC_SetSocialFriendInGameResult(System.Object data)
    {
        JSONPG_StoC_SetSocialFriendInGameResult st = (JSONPG_StoC_SetSocialFriendInGameResult)data;
        
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        if (st.iResult == 1)
        {
            if (st.iType == 0)  // OriginalFB
            {
                // The role id comes from the local player's role data, not from the packet, so the
                // count is always written to the player's own role.
                Project2App.instance.roleSystem.UpdateRoleOrgFBFriendInGame(Project2App.instance.roleSystem.GetRoleData().roleDBID, st.iCount);
            }
        }
    }

    #endregion [구현] ServerListener 함수

    #region [공개] 外部獨立功能
    /// <summary>
    /// Sends a request to change one integer role field. The true return only means the packet was
    /// handed to SwdServerService.send; the outcome arrives later through
    /// _JSONPG_StoC_RoleSetValueResult.
    /// </summary>
    public static bool RoleSetValue(ENUM_RoleSyncType type, int value)
    {
        SwdServerService.send(new JSONPG_CtoS_RoleSetValue()
        {
            emType = type,
            iValue = value
        });
        return true;
    }

    /// <summary>
    /// Sends a string role field change; the result arrives through
    /// _JSONPG_StoC_RoleSetStringResult, which also closes the GUIWaitServerResponse indicator, so
    /// a caller that opens that indicator relies on the reply to close it.
    /// </summary>
    public static bool RoleSetString(ENUM_RoleSyncType type, String content)
    {
        SwdServerService.send(new JSONPG_CtoS_RoleSetString()
        {
            emType = type,
            strContent = content
        });
        return true;
    }

    /// <summary>
    /// Sends a data file name with a code for the server to check; only a result of 0 produces a
    /// visible reply, from _JSONPG_StoC_CheckDBFMD5Result.
    /// </summary>
    public static void CheckDBFMD5(String FileName, String Code)
    {
        SwdServerService.send(new JSONPG_CtoS_CheckDBFMD5()
        {
            FileName = FileName,
            Code = Code
        });
    }

    /// <summary>
    /// Accepts flag ids 0 to 63 only; 64 or a negative id returns false without sending anything.
    /// </summary>
    public static bool SetUserGuideFlag(int flagID, bool value)
    {
        if (flagID < 0 || flagID >= 64)
            return false;

        // The boolean is sent as an int, 1 for true and 0 for false. No reply handler for this
        // request is registered in this class.
        SwdServerService.send(new JSONPG_CtoS_SetUserGuideFlag()
        {
            iFlagID = flagID,
            iValue = (value == false ? 0 : 1)
        });
        return true;
    }

    /// <summary>
    /// Sends a social friend count for a given type; the reply handler stores the count locally
    /// only for type 0, and only if the server reports success.
    /// </summary>
    public static bool SetSocialFriendInGame(int type, int count)
    {
        SwdServerService.send(new JSONPG_CtoS_SetSocialFriendInGame()
        {
            iType = type,
            iCount = count
        });
        return true;
    }

    #endregion [공개] 外部獨立功能
}
