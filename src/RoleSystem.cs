/*
 * Keeps the local player's role data (a C_RoleDataEx created by Initialize and replaced by
 * ResetData) and applies field-by-field updates to it, then refreshes whichever GUI panels are
 * awake or active. Methods that take a roleDBID change the player's data only when that ID equals
 * the player's own roleDBID. Many dictionary and account updates send a non-matching ID elsewhere:
 * to the visited host's role data while m_VisitSystem.BeginReciveDataFlag is set, or else to
 * combatManager.DefenseSideRoleData. The Add* helpers compute clamped totals and pass them through
 * the same Update* methods, and ChkUpdate advances quests and reports the changed ones through
 * JsonSlot_Quest.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// 角色系統. 負責登入/登出與相關的 Global 設定. 
/// </summary>
public class RoleSystem
{
    /// <summary>
    /// Service handed in by Initialize.
    /// </summary>
    SwdServerService m_ServerService = null;
    /// <summary>
    /// Account name and password are kept here only after both pass the non-empty check in
    /// SetRoleNameAndPassword. GetAccountName and GetPassword return them, and ResetData does not
    /// clear them.
    /// </summary>
    string m_AccountName = null;
    string m_Password = null;
    string m_SID = null;
    /// <summary>
    /// Starts false and changes only through SetRoleSyncDone.
    /// </summary>
    bool m_RoleSyncDone = false;

    /// <summary>
    /// The single role object that every Update* method below writes into. It is null until
    /// Initialize runs, and ResetData swaps in a fresh instance. A caller that cached an earlier
    /// reference keeps the old object, so fetch it again through GetRoleData after a reset.
    /// </summary>
    public C_RoleDataEx m_PlayerRoleData { get; private set; }

    /// <summary>
    /// 系統初始化. 
    /// 參數 serverService 請帶 ServerService 進來. 
    /// </summary>
    /// <param name="serverService"></param>
    public void Initialize( SwdServerService serverService )
    {
        // Initialize must run before any other method. Nearly every method dereferences
        // m_PlayerRoleData, which stays null until the next line creates it.
        m_ServerService = serverService;
        m_PlayerRoleData = new C_RoleDataEx();
    }

    /// <summary>
    /// 重設資料
    /// </summary>
    public void ResetData()
    {
        Debug.Log("角色系統ResetData");
        // Replaces the whole role object, including accountData and every dictionary. The
        // m_AccountName and m_Password fields are left as they were, so the getters still return
        // the last credentials while the new object's accountData starts empty.
        m_PlayerRoleData = new C_RoleDataEx();
    }

    public void Update()
    { 
    }

    /// <summary>
    /// 取得角色資料.
    /// </summary>
    /// <returns></returns>
    public C_RoleDataEx GetRoleData()
    {
        // Returns the current instance, not a copy. Writes through it change the same data that
        // the Update* methods maintain.
        return m_PlayerRoleData;
    }

    /// <summary>
    /// 設定角色是否Ready
    /// </summary>
    /// <returns></returns>
    public void SetRoleSyncDone(bool bValue)
    {
        m_RoleSyncDone = bValue;
    }

    /// <summary>
    /// 取得帳號.
    /// </summary>
    public string GetAccountName()
    {
        return m_AccountName;
    }

    /// <summary>
    /// 取得密碼.
    /// </summary>
    public string GetPassword()
    {
        return m_Password;
    }

    /// <summary>
    /// 取得世界ID
    /// </summary>
    public int GetWorldID()
    {
        return 1;
    }

    /// <summary>
    /// 設定名稱、密碼
    /// </summary>
    public bool SetRoleNameAndPassword(string accountName, string password)
    {
        Debug.Log("開始登入");

        // A null or empty name or password rejects the call and returns false before anything is
        // stored. Example: ("abc", "") returns false and leaves both fields and accountData
        // untouched.
        if (accountName == null || accountName == String.Empty ||
            password == null || password == String.Empty)
        {
            return false;
        }

        m_AccountName = accountName;
        m_Password = password;
        // The credentials are mirrored into the role object's accountData as well as the fields,
        // so code that reads accountData sees the same values as GetAccountName and GetPassword.
        m_PlayerRoleData.accountData.accountName = m_AccountName;
        m_PlayerRoleData.accountData.password = m_Password;

        return true;
    }

    /// <summary>
    /// 給登入畫面使用的單獨角色資料更新
    /// </summary>
    public void UpdateRoleSimpleData(int accountDBID, int roleDBID, string roleName, int worldID)
    {
        // This match uses accountDBID rather than roleDBID, because roleDBID is the value being
        // filled in here. The role ID and name are written only when the update is for the
        // logged-in account.
        if (m_PlayerRoleData.accountData.accountDBID == accountDBID)
        {
            m_PlayerRoleData.roleDBID = roleDBID;
            m_PlayerRoleData.baseRoleData.roleName = roleName;
        }
    }

    public void UpdateRoleName(string roleName)
    {
        m_PlayerRoleData.baseRoleData.roleName = roleName;
    }

    public void UpdateRoleOpenID(int roleDBID, string openID)
    {
        // Routes the openID. If the ID matches the player's role, the player's accountData is
        // updated and the guild member entry is updated too. Otherwise the value goes to the
        // visited host while visit data is being received, or else to the combat defender while
        // combat data exists. Any other case is dropped.
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.accountData.openID = openID;
            Project2App.instance.m_GuildSystem.UpdateMyMemberOpenID(openID);
        }
        else if (Project2App.instance.m_VisitSystem.BeginReciveDataFlag)
        {
            // HostRoleData can be null even while the receive flag is set, so it is checked before
            // writing.
            C_RoleDataEx pRole = Project2App.instance.m_VisitSystem.HostRoleData;
            if (pRole != null)
            {
                pRole.accountData.openID = openID;
            }             
        }
        else if (Project2App.instance.combatManager.GetCombatData() != null)
        {
            // This branch is reached only when the ID is not the player's and no visit is
            // receiving. The defender's data is then null-checked before its openID is written.
            C_RoleDataEx pRole = Project2App.instance.combatManager.DefenseSideRoleData;
            if (pRole != null)
            {
                pRole.accountData.openID = openID;
            }
        }
    }

    public void UpdateRoleLastDailyResetTime(int roleDBID, string lastDailyResetTime)
    {
        // Same guard pattern as most methods below: an update for another role ID is ignored
        // rather than applied to the local player.
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            // DateTime.Parse reads the server string with the current culture. A null string or an
            // unparseable one throws, and in that case the stored time is left unchanged.
            m_PlayerRoleData.baseRoleData.lastDailyResetTime = DateTime.Parse(lastDailyResetTime);
        }
    }

    public void UpdateRoleLastRefreshDailyRTime(int roleDBID, string lastRefreshDailyRTime)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.lastRefreshDailyRTime = DateTime.Parse(lastRefreshDailyRTime);
        }
    }

    public void UpdateRoleProtectEndTime(int roleDBID, string protectEndTime)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.protectEndTime = DateTime.Parse(protectEndTime);
            // The HUD's protection timer is re-armed after the new end time is stored, so it
            // schedules from the updated value.
            GUIHUD.instance.SetInvokeCombatProtectTime();
        }
    }

    public void UpdateRoleProtectCD(int roleDBID, string protectCD)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.protectCD = DateTime.Parse(protectCD);
            // The cooldown change also re-arms the HUD protection timer, the same way the
            // protection end time does.
            GUIHUD.instance.SetInvokeCombatProtectTime();
        }
    }

    public void UpdateRolePvpRivalListCD(int roleDBID, string pvpRivalListCD)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.pvpRivalListCD = DateTime.Parse(pvpRivalListCD);
        }
    }

    public void UpdateRoleRefreshRivalListCount(int roleDBID, int refreshRivalListCount)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.refreshRivalListCount = refreshRivalListCount;
        }
    }

    public void UpdateRoleRefreshRivalListCount_IM(int roleDBID, int refreshRivalListCount_IM)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.refreshRivalListCount_IM = refreshRivalListCount_IM;
        }
    }

    public void UpdateRoleZoneMsgFreeCount(int roleDBID, int zoneMsgFreeCount)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.zoneMsgFreeCount = zoneMsgFreeCount;
        }
    }

    public void UpdateRoleJoinGuildCD(int roleDBID, string joinGuildCD)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.joinGuildCD = DateTime.Parse(joinGuildCD);
        }
    }

    public void UpdateRoleGuildDBID(int guildDBID)
    {
        m_PlayerRoleData.baseRoleData.guildDBID = guildDBID;
    }

    public void UpdateRoleOptionFlag(int roleDBID, int optionValue)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            // IntToBit unpacks the packed integer into the optionFlag structure by reference, so
            // each flag field is overwritten from its bit in optionValue.
            FlagConvertor.IntToBit<S_RoleOptionFlag>(optionValue, ref m_PlayerRoleData.baseRoleData.optionFlag);
        }
    }

    public void UpdateRoleItemMallPointP(int roleDBID, int itemMallPointP)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            //Old數值小於New數值則表示有增加寶石
            if (m_PlayerRoleData.baseRoleData.itemMallPointP < itemMallPointP)
            {
                // The sound plays only when the new value is larger than the stored one. Example:
                // stored 30 and new 45 plays it; stored 45 and new 30 plays nothing but still
                // stores 30.
                Project2App.PlaySoundEffectOneShotByGUID(20032);
            }
            m_PlayerRoleData.baseRoleData.itemMallPointP = itemMallPointP;

            // Called after the store so that GetItemMallPoint, which every panel receives, already
            // includes the new value.
            UpdateUIItemMallPoint();
        }
    }

    public void UpdateRoleItemMallPointPSum(int roleDBID, int itemMallPointPSum)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.itemMallPointPSum = itemMallPointPSum;
        }
    }

    public void UpdateRoleItemMallPointG(int roleDBID, int itemMallPointG)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            if (itemMallPointG > m_PlayerRoleData.baseRoleData.itemMallPointG)
            {
                // Only increases are reported to m_TalkingDataManager.OnReward, as the difference.
                // Example: stored 100 and new 150 report 50; a drop to 80 reports nothing.
                Project2App.instance.m_TalkingDataManager.OnReward(itemMallPointG -  m_PlayerRoleData.baseRoleData.itemMallPointG, "");
            }

            m_PlayerRoleData.baseRoleData.itemMallPointG = itemMallPointG;

            // Called after itemMallPointG is stored so that the panels show the updated total.
            UpdateUIItemMallPoint();
        }        
    }

    /// <summary>
    /// Pushes one total, GetItemMallPoint, to the HUD and to each panel whose m_IsAwake flag is
    /// set. Some panels are also required to be active in the hierarchy before they are touched.
    /// </summary>
    private void UpdateUIItemMallPoint() 
    {
        if (GUIHUD.instance != null)
        {
            GUIHUD.instance.UpdateItemMallPointNumber(m_PlayerRoleData.GetItemMallPoint());
        }
        if (GUIPVP.m_IsAwake == true)
        {
            GUIPVP.instance.UpdateItemMallPointNumber(m_PlayerRoleData.GetItemMallPoint());
        }
        if (GUIPVE.m_IsAwake == true)
        {
            GUIPVE.instance.UpdateItemMallPointNumber(m_PlayerRoleData.GetItemMallPoint());
        }
        if (GUITemple.m_IsAwake == true)
        {
            GUITemple.instance.UpdateItemMallPointNumber(m_PlayerRoleData.GetItemMallPoint());
            // The temple panel also rebuilds its contents, but only while it is actually shown.
            if (GUITemple.instance.gameObject.activeInHierarchy)
            {
                GUITemple.instance.RefreshDataAll();
            }
        }
        // The summon panel is skipped while m_ContinuousSummon is set, so its number is not
        // changed in the middle of a continuous summon.
        if ((GUISummon.m_IsAwake == true) && (GUISummon.instance.gameObject.activeInHierarchy) && (!GUISummon.instance.m_ContinuousSummon))
        {
            GUISummon.instance.UpdateItemMallPointNumber(m_PlayerRoleData.GetItemMallPoint());
        }
        if (GUICitizenEvolution.m_IsAwake == true)
        {
            GUICitizenEvolution.instance.UpdateItemMallPointNumber(m_PlayerRoleData.GetItemMallPoint());
        }
        if ((GUICitizenIntensify.m_IsAwake == true) && (GUICitizenIntensify.instance.gameObject.activeInHierarchy))
        {
            GUICitizenIntensify.instance.UpdateItemMallPointNumber(m_PlayerRoleData.GetItemMallPoint());
        }
    }

    public void UpdateRoleItemMallPointGSum(int roleDBID, int itemMallPointGSum)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.itemMallPointGSum = itemMallPointGSum;
        }
    }

    public void UpdateRoleBonusPoint(int roleDBID, int bonusPoint)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.bonusPoint = bonusPoint;
        }
    }

    public void UpdateRoleStarChip(int roleDBID, int starChip)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.starChip = starChip;

            // The new star chip count goes to the citizen list and intensify panels only when
            // their m_IsAwake flag is set.
            if (GUICitizenListNew_Full.m_IsAwake == true)
            {
                GUICitizenListNew_Full.instance.UpdateStarDebrisPointNumber(m_PlayerRoleData.baseRoleData.starChip);
            }
            if (GUICitizenIntensify.m_IsAwake == true)
            {
                GUICitizenIntensify.instance.UpdateStarDebrisPointNumber(m_PlayerRoleData.baseRoleData.starChip);
            }
        }
    }

    public void UpdateRoleGold(int roleDBID, int gold, bool notShowHud)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            // Nothing happens when the gold value is unchanged, so repeated syncs of the same
            // amount do not refresh any UI.
            if (m_PlayerRoleData.baseRoleData.gold != gold)
            {
                // The HUD is updated before the store and receives the new value directly.
                // notShowHud lets the caller suppress only the HUD update; the stored value and
                // the other panels still change.
                if (GUIHUD.instance != null && notShowHud == false)
                {
                    GUIHUD.instance.UpdateGoldNumber(gold);
                }

                m_PlayerRoleData.baseRoleData.gold = gold;

                if (GUIPVP.m_IsAwake == true)
                {
                    GUIPVP.instance.UpdateGoldNumber(m_PlayerRoleData.baseRoleData.gold);
                }
                if (GUIPVE.m_IsAwake == true)
                {
                    GUIPVE.instance.UpdateGoldNumber(m_PlayerRoleData.baseRoleData.gold);
                }
                if ((GUIBuildNew.m_IsAwake == true) && (GUIBuildNew.instance.gameObject.activeInHierarchy))
                {
                    // The build panel redraws all its slots instead of just a number, presumably
                    // because affordability depends on gold. It does this only while it is shown.
                    GUIBuildNew.instance.RefreshSlotAll();
                }
                if (GUICitizenIntensify.m_IsAwake == true)
                {
                    GUICitizenIntensify.instance.UpdateGoldNumber(m_PlayerRoleData.baseRoleData.gold);
                }
                if (GUICitizenListNew_Full.m_IsAwake == true)
                {
                    GUICitizenListNew_Full.instance.UpdateGoldNumber(m_PlayerRoleData.baseRoleData.gold);
                }
                if (GUICitizenEvolution.m_IsAwake == true)
                {
                    GUICitizenEvolution.instance.UpdateGoldNumber(m_PlayerRoleData.baseRoleData.gold);
                }
                // 公會減碼及IMgetWorker，取得金幣時無法使用UpdateGoldWithAnimation，故增加update超過量動畫
                if ((GUIGuildMenu.m_IsAwake == true) && (GUIGuildMenu.instance.gameObject.activeInHierarchy))
                {
                    GUIGuildMenu.instance.UpdateGoldWithAnimation(m_PlayerRoleData.baseRoleData.gold);
                }
            }
        }
    }

    public void UpdateRoleSP(int roleDBID, int sp, bool notShowHud)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            // Same flow as UpdateRoleGold: skip if unchanged, optionally update the HUD with the
            // new value, store it, then notify the awake panels.
            if (m_PlayerRoleData.baseRoleData.sp != sp)
            {
                if (GUIHUD.instance != null && notShowHud == false)
                {
                    GUIHUD.instance.UpdateSPNumber(sp);
                }

                m_PlayerRoleData.baseRoleData.sp = sp;

                if (GUIPVP.m_IsAwake == true)
                {
                    GUIPVP.instance.UpdateSPNumber(m_PlayerRoleData.baseRoleData.sp);
                }
                if (GUIPVE.m_IsAwake == true)
                {
                    GUIPVE.instance.UpdateSPNumber(m_PlayerRoleData.baseRoleData.sp);
                }
                if (GUITemple.m_IsAwake == true)
                {
                    GUITemple.instance.UpdateSPNumber(m_PlayerRoleData.baseRoleData.sp);
                    // The temple panel is rebuilt after an SP change as well, but only while it is
                    // shown.
                    if (GUITemple.instance.gameObject.activeInHierarchy)
                    {
                        GUITemple.instance.RefreshDataAll();
                    }
                }
                // The summon panel is skipped during a continuous summon, as in
                // UpdateUIItemMallPoint.
                if ( GUISummon.m_IsAwake == true && GUISummon.instance.gameObject.activeInHierarchy && !GUISummon.instance.m_ContinuousSummon )
                {
                    GUISummon.instance.UpdateSPNumber(m_PlayerRoleData.baseRoleData.sp);
                }
            }
        }
    }

    public void UpdateRoleEvolutionPoint(int roleDBID, ENUM_RoleSyncType type, int value)
    {
        // The array slot is the offset of type from ENUM_RoleSyncType_HitBlueKing. Example: a type
        // two entries after HitBlueKing gives index 2, which is written to evolutionPoint[2].
        int index = (int)type - (int)ENUM_RoleSyncType.ENUM_RoleSyncType_HitBlueKing;

        // The check runs before the roleDBID test. Types before HitBlueKing, or at or beyond
        // ENUM_VocationType_Count entries past it, are ignored.
        if (index < 0 || index >= (int)ENUM_VocationType.ENUM_VocationType_Count)
        { return; }

        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.evolutionPoint[index] = value;
        }
    }

    /// <summary>
    /// 幸運洗牌: 第 index 格的獎勵已領取 (狀態 2)
    /// </summary>
    public void SetRoleSlotBonusData_state(int index)
    {
        // The index is checked against the state array's own length. Out-of-range values return
        // silently instead of throwing.
        if (index < 0 || index >= m_PlayerRoleData.slotBonusData.state.Length)
            return;
        m_PlayerRoleData.slotBonusData.state[index] = 2;
    }

    public void UpdateRoleMapExpandLv(int roleDBID, int mapExpandLv)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.mapExpandLv = mapExpandLv;
            // Changing the expand level makes the map manager show the expansion immediately.
            Project2App.instance.mapManager.ShowMapExpand();
        }
    }

    public void UpdateRoleGameLv(int roleDBID, int gameLv)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.gameLv = gameLv;

            // The level-up display needs MainState and an initialized map. When either is missing,
            // only m_GameLevelUpFlag is set and the HUD is not touched. Example: a level sync that
            // arrives during loading sets the flag and skips the effect.
            if ((!Project2App.instance.GetCurrentGameState().name.Equals("MainState"))  || 
                (Project2App.instance.GetCurrentGameState().name.Equals("MainState") && 
                !Project2App.instance.mapManager.IsMapInitialed))
            {
                //遊戲狀態還不是MainState或是遊戲的MAP大地圖還尚未建立時則先設定標記
                Project2App.instance.m_GameLevelUpFlag = true;
            }
            else
            {
                if (GUIHUD.instance != null)
                {
                    GUIHUD.instance.UpdatePlayerLevel(m_PlayerRoleData.baseRoleData.gameLv);
                    // The level-up effect is suppressed while the map is in road edit mode. The
                    // level number and the experience bar still update.
                    if (Project2App.instance.mapManager != null && Project2App.instance.mapManager.RoadEditMode == false)
                    {
                        GUIHUD.instance.ShowGameLevelUpEffect();
                    }
                    GUIHUD.instance.UpdatePlayerExp();
                }
            }

            // These two calls run in both branches, so the guild entry and m_TalkingDataManager
            // learn the new level even when the HUD update was deferred.
            Project2App.instance.m_GuildSystem.UpdateMyMemberGameLv(gameLv);
            Project2App.instance.m_TalkingDataManager.SetLevel(gameLv);
        }
    }

    public void UpdateRoleGameExp(int roleDBID, int gameExp)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.gameExp = gameExp;

            // Only the HUD experience bar is refreshed. It reads gameExp after the store above.
            if (GUIHUD.instance != null)
            {
                GUIHUD.instance.UpdatePlayerExp();
            }
        }
    }

    public void UpdateRolePvpLv(int roleDBID, int pvpLv)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.pvpLv = pvpLv;
        }
    }

    public void UpdateRolePvpExp(int roleDBID, int pvpExp)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            if (GUIHUD.instance != null)
            {
                // The HUD receives the old pvpExp, still stored at this point, together with the
                // new one. Moving the store above this call would pass the new value twice.
                GUIHUD.instance.UpdatePlayerPvpExp(m_PlayerRoleData.baseRoleData.pvpExp, pvpExp);
            }
            m_PlayerRoleData.baseRoleData.pvpExp = pvpExp;

            if (GUIPVP.m_IsAwake == true)
            {
                GUIPVP.instance.UpdatePVPScoreNumber(pvpExp);
            }            
            if (GUIPVE.m_IsAwake == true)
            {
                GUIPVE.instance.UpdatePVPScoreNumber(pvpExp);
            }
            // The guild member copy of pvpExp is kept in step with the role's value.
            Project2App.instance.m_GuildSystem.UpdateMyMemberPvpExp(pvpExp);
        }
    }

    public void UpdateRoleLanguageType(ENUM_LanguageType languageType)
    {
        m_PlayerRoleData.baseRoleData.languageType = languageType;
    }

    public void UpdateRolePlatform(ENUM_GamePlatform platform)
    {
        m_PlayerRoleData.baseRoleData.platform = platform;
    }

    public void UpdateRoleOrgFBFriendInGame(int roleDBID, int value)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.orgFBFriendInGame = value;
        }
    }

    public void UpdateRoleGachaLv_IM(int roleDBID, int value)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.gachaLv_IM = value;

            // 如果dirty則進行gachaLv_IM設定
            Mit2DUtility.UpdateGachaLvItemmallSavedata(value);
        }
    }

    public void UpdateRoleGachaExp_IM(int roleDBID, int value)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.gachaExp_IM = value;
        }
    }

    public void UpdateRoleGachaLv_SP(int roleDBID, int value)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.gachaLv_SP = value;
        }
    }

    public void UpdateRoleGachaScore_IM(int roleDBID, ENUM_RoleSyncType type, int value)
    {
        // The score slot is the offset from ENUM_RoleSyncType_TotalPoints_IM. Example: the type
        // three entries after TotalPoints_IM writes gachaScore_IM[3]. Types before TotalPoints_IM
        // give a negative index and are ignored.
        int index = (int)type - (int)ENUM_RoleSyncType.ENUM_RoleSyncType_TotalPoints_IM;

        if (index < 0 || index > (int)ENUM_GachaRewardTypeIM.ENUM_GachaRewardTypeIM_MAX)
        {
            return;
        }

        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.gachaScore_IM[index] = value;
        }
    }

    public void UpdateRoleGachaScore_SP(int roleDBID, ENUM_RoleSyncType type, int value)
    {
        // Same derivation for the SP scores, measured from ENUM_RoleSyncType_TotalPoints_SP and
        // bounded by ENUM_GachaRewardType_MAX.
        int index = (int)type - (int)ENUM_RoleSyncType.ENUM_RoleSyncType_TotalPoints_SP;

        if (index < 0 || index > (int)ENUM_GachaRewardType.ENUM_GachaRewardType_MAX)
        {
            return;
        }

        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.gachaScore_SP[index] = value;
        }
    }

    public void UpdateRoleVisitorGift_Total(int roleDBID, int value)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.visitorGift_Total = value;
        }
    }

    public void UpdateRoleVisitorGift_IM(int roleDBID, int value)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.visitorGift_IM = value;
        }
    }

    public void UpdateRoleVisitorEmployTmpID(int roleDBID, int value)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.visitorEmployTmpID = value;
            // A value of -1 also resets the temporary visitor record's tmpID to -1, so the base
            // and temp data agree.
            if (value == -1)
            {
                m_PlayerRoleData.tempRoleData.visitorData.tmpID = -1;
            }
        }
    }

    public void UpdateRoleResGoldMax(int roleDBID, int value)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.resGoldMax = value;
            if (GUIHUD.instance != null)
            {
                // The HUD redraws the gold number straight from the data, which now holds the new
                // maximum.
                GUIHUD.instance.DirectUpdateGoldNumber();
            }
        }
    }

    public void UpdateRoleResSPMax(int roleDBID, int value)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.baseRoleData.resSPMax = value;
            if (GUIHUD.instance != null)
            {
                // The HUD redraws the SP number straight from the data, which now holds the new SP
                // maximum.
                GUIHUD.instance.DirectUpdateSPNumber();
            }
        }        
    }

    public void UpdateRoleSpaceExpand(int roleDBID, ENUM_ResourceMaxType emType, int newValue)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            // The expansion values live in GetBuildingData_Castle().castle. The whole update is
            // skipped unless buildingData has key 0.
            if (m_PlayerRoleData.buildingData.ContainsKey(0) == true)
            {
                switch (emType)
                {
                    case ENUM_ResourceMaxType.ENUM_ResourceMax_Worker:
                        // The worker change is derived from the maximum before and after the new
                        // value is stored, so the read must come first. Example: a maximum of 3
                        // before and 5 after gives 2 extra workers; 5 before and 4 after gives -1.
                        int iWorkerCountBefore = m_PlayerRoleData.GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Worker);
                        m_PlayerRoleData.GetBuildingData_Castle().castle.spaceExpand_Worker = newValue;
                        int iWorkerCountAfter = m_PlayerRoleData.GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Worker);
                        int iWorkerCount = iWorkerCountAfter - iWorkerCountBefore;
                        //建造工人數量更新.
                        if ( GUIHUD.instance != null )
                        {
                            // The HUD gets the current left-worker count and that count plus the
                            // change, before leftWorkerCount itself is updated on the next
                            // statements.
                            GUIHUD.instance.UpdateWorkerNumber( m_PlayerRoleData.tempRoleData.leftWorkerCount,
                                m_PlayerRoleData.tempRoleData.leftWorkerCount + iWorkerCount );
                        }

                        //角色總會處理工人數量為負時的反應, 所以不再另外處理. 
                        if (Project2App.instance.mapManager.AgentManager != null)
                        {
                            // AddWorkers runs only when an AgentManager exists, but
                            // leftWorkerCount is adjusted by the same change either way, including
                            // negative changes.
                            Project2App.instance.mapManager.AgentManager.AddWorkers(iWorkerCount);
                        } m_PlayerRoleData.tempRoleData.leftWorkerCount += iWorkerCount;
                        
                        break;
                    case ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen:
                        m_PlayerRoleData.GetBuildingData_Castle().castle.spaceExpand_Citizen = newValue;
                        break;
                    case ENUM_ResourceMaxType.ENUM_ResourceMax_Road:
                        m_PlayerRoleData.GetBuildingData_Castle().castle.spaceExpand_Road = newValue;
                        break;
                    case ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackStarLv:
                        m_PlayerRoleData.GetBuildingData_Castle().castle.spaceExpand_BarrackStarLv = newValue;
                        break;
                    default:
                        break;
                }

                // This second switch handles only the UI. Worker and citizen changes need no panel
                // refresh here, while road and barrack star level both redraw the build slots.
                switch (emType)
                {
                    case ENUM_ResourceMaxType.ENUM_ResourceMax_Worker: //工人數量真的畫面上看不到, 離開工人就新增了!
                        break;
                    case ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen: //市民數量畫面上看不到.
                        break;
                    case ENUM_ResourceMaxType.ENUM_ResourceMax_Road:
                    case ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackStarLv:
                        // The refresh happens only in normal game mode with the build panel shown,
                        // since the slot limits shown there depend on these expansion values.
                        if ( Project2App.instance.mapManager != null && Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Normal &&
                            GUIBuildNew.instance.gameObject.activeInHierarchy)
                        {   //建造用的間接更新.
                            GUIBuildNew.instance.RefreshSlotAll();
                        }
                        break;
                    default:
                        break;
                }
            }
        }
    }

    //更新新手免費鈴鐺抽卡進度
    public void UpdateRoleGachaNewbieFreeProgress(int roleDBID, int value)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.tempRoleData.gachaNewbieFreeProgress = value;
        }
    }

    public void UpdateBaseRoleData(int roleDBID, S_BaseRoleData baseRoleData)
    {
        // There are three targets. The player's own ID is used outside practise mode. Otherwise
        // the visited host is used while visit data arrives, and otherwise the combat defender
        // whose defRoleDBID matches. In practise mode the player's own ID falls through to the
        // later branches.
        if (m_PlayerRoleData.roleDBID == roleDBID && !Project2App.instance.combatManager.IsPractiseMode())
        {
            m_PlayerRoleData.baseRoleData = baseRoleData;
            
            // After taking the server's base data, a language that differs from the local game
            // system setting is pushed back with RoleSetValue, so the server copy follows the
            // client's choice.
            if (m_PlayerRoleData.baseRoleData.languageType != Project2App.GetGameSystemData().languageType)
            {
                JsonSlot_RoleSync.RoleSetValue(ENUM_RoleSyncType.ENUM_RoleSyncType_LanguageType, (int)Project2App.GetGameSystemData().languageType);
            }
        }
        else if ( Project2App.instance.m_VisitSystem.BeginReciveDataFlag )
        {
            C_RoleDataEx pRole = Project2App.instance.m_VisitSystem.HostRoleData ;
            if (pRole != null)
            {
                pRole.baseRoleData = baseRoleData;
            }
            
        }
        else if (roleDBID == Project2App.instance.combatManager.GetCombatData().defRoleDBID)
        {
            // The defender's base data is written both to the live defense-side role and to the
            // replay record, so a replay uses the same values as the fight.
            Project2App.instance.combatManager.DefenseSideRoleData.baseRoleData = baseRoleData;
            Project2App.instance.combatManager.ReplayData.defenseSideBaseRoleData = baseRoleData;
        }
    }

    public void UpdateRoleBarrackData(int roleDBID, S_BarrackData barrackData)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID )
        {
            m_PlayerRoleData.barrackData = barrackData;
        }
        else if (Project2App.instance.m_VisitSystem.BeginReciveDataFlag)
        {
            C_RoleDataEx pRole = Project2App.instance.m_VisitSystem.HostRoleData;
            if (pRole != null)
            {
                pRole.barrackData = barrackData;
            }
        }
        else
        {
            if (Project2App.instance.combatManager.GetCombatData() != null)
            {
                // UsePveBarrackFlag is set only while combat data exists. The defender's barrack
                // data is then overwritten in either case.
                Project2App.instance.combatManager.UsePveBarrackFlag = true;
            }

            Project2App.instance.combatManager.DefenseSideRoleData.barrackData = barrackData;
        }
    }

    public void UpdateRoleBarrackDataByPos(int roleDBID, int index, int citizenGUID)
    {
        // The position must lie within ENUM_BarrackPos_MAX. An out-of-range index is ignored
        // instead of writing past citizenGUID.
        if (m_PlayerRoleData.roleDBID == roleDBID  && index >=0 && index < (int)ENUM_BarrackPos.ENUM_BarrackPos_MAX)
        {
            m_PlayerRoleData.barrackData.citizenGUID[index] = citizenGUID;
        }
    }

    public void UpdateRoleAchievement_All(int roleDBID, S_Achievement achievement)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.achievement = achievement;
        }

        // The scan runs even when the ID did not match and reads the player's current achievement
        // data. Each type whose rewardStage differs from its finishStage gets a message. Example:
        // reward stage 1 with finish stage 2 posts a message for that type.
        for (int i = 0; i < (int)ENUM_AchievementType.ENUM_AchievementType_MAX; ++i)
        {
            if (m_PlayerRoleData.achievement.rewardStage[i] != m_PlayerRoleData.achievement.finishStage[i])
            {
                GUIMessageUnderBar.AddAchievementMessage(i);
            }
        }
    }

    public void UpdateRoleAchievementByPos(int roleDBID, int index, int rewardStage, int finishStage, int value)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID && index >= 0 && index < (int)ENUM_AchievementType.ENUM_AchievementType_MAX)
        {
            // The three arrays are written together for one achievement type, after the same range
            // check used for other per-position updates.
            m_PlayerRoleData.achievement.rewardStage[index] = rewardStage;
            m_PlayerRoleData.achievement.finishStage[index] = finishStage;
            m_PlayerRoleData.achievement.value[index] =  value;

            if (GUIMissionListMenu.m_IsAwake == true && GUIMissionListMenu.instance.gameObject.activeInHierarchy)
            {
                // The mission list is rebuilt with -1 only while it is visible, and the HUD unread
                // count is recalculated after it.
                GUIMissionListMenu.instance.InitAchievementList(-1);
            }

            // MISSION&ACHIEVEMENT 數量計算
            if (GUIHUD.instance != null && GUIHUD.instance.gameObject.activeInHierarchy)
            {
                GUIHUD.instance.UpdateUnreadAchievementCount();
            }

            // Only the updated achievement is checked here. A pending reward, meaning the reward
            // stage lags the finish stage, posts one message for this index.
            if (m_PlayerRoleData.achievement.rewardStage[index] != m_PlayerRoleData.achievement.finishStage[index])
            {
                GUIMessageUnderBar.AddAchievementMessage(index);
            }
        }
    }

    public void UpdateRolePveData_All(int roleDBID, S_PveData pveData)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.pveData = pveData;
        }
    }

    public void UpdateRolePveDataByPos(int roleDBID, int index, int hardLv)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID && index >= 0 && index < (int)ENUM_PVEType.ENUM_PVEType_MAX)
        {
            // The PVE type index must lie within ENUM_PVEType_MAX before hardLv is written.
            m_PlayerRoleData.pveData.hardLv[index] =  hardLv;
        }
    }

    public void UpdateRoleEventData_All(int roleDBID, S_EventData eventData)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.eventData = eventData;
        }

        // Every event slot with a non-negative tmpID is passed to RemoveNewEvent with its end
        // time. Slots with a negative tmpID are skipped. Like the achievement scan, this runs
        // whether or not the ID matched.
        for (int i = 0; i < (int)ENUM_EventSlot.ENUM_EventSlot_MAX; ++i)
        {
            if (m_PlayerRoleData.eventData.tmpID[i] >= 0)
            {
                //將剛登入取得的EventData中的活動ID放入系統中.
                Project2App.instance.m_GameDataManager.m_GameSystemData.RemoveNewEvent(m_PlayerRoleData.eventData.tmpID[i], m_PlayerRoleData.eventData.endTime[i]);
            }
        }
    }

    public void UpdateRoleEventDataByPos(int roleDBID, int index, int tmpID, string EndTime, int progress)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID && index >= 0 && index < (int)ENUM_EventSlot.ENUM_EventSlot_MAX)
        {
            m_PlayerRoleData.eventData.tmpID[index] = tmpID;
            // The end time is parsed from the server string, so a malformed value throws before
            // progress is stored.
            m_PlayerRoleData.eventData.endTime[index] = DateTime.Parse(EndTime);
            m_PlayerRoleData.eventData.progress[index] = progress;

            // The event list is refreshed only while its menu is awake and visible.
            if (GUIEventMenu.m_IsAwake == true && GUIEventMenu.instance.gameObject.activeInHierarchy)
            {
                GUIEventMenu.instance.UpdateEventList();
            }
        }
    }

    public void UpdateRoleLoginBonusData_All(int roleDBID, int dayUpdate, int weekUpdate, S_LoginBonusData loginBonusData)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.loginBonusData = loginBonusData;
        }

        // The week and day flags act even when the role ID did not match. A value of 1 triggers
        // the effect and any other value does nothing.
        if (weekUpdate == 1)
        {
            GUILoginReward.instance.SetShowUpdateMsg();
        }

        if (dayUpdate == 1)
        {
            // On a new day m_firstLogin is set and the game system data's ad state is reset.
            Project2App.instance.m_firstLogin = true;

            Project2App.instance.m_GameDataManager.m_GameSystemData.ResetAD();
        }
    }

    public void UpdateRoleLoginBonusData_progress(int roleDBID, int progress)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.loginBonusData.progress = progress;
        }
    }

    public void UpdateRoleLoginBonusData_state(int index, int state)
    {
        // No role ID check is made here, only the range check against ENUM_LoginBonusState_MAX.
        if (index >= 0 && index < (int)ENUM_LoginBonusState.ENUM_LoginBonusState_MAX)
        {
            m_PlayerRoleData.loginBonusData.state[index] = state;
        }
    }

    public void UpdateRoleRoadData(int roleDBID, int index, S_RoadData roadData)
    {
        // The player's own road map is used outside practise mode, then the visited host, then the
        // combat defender, in that order.
        if (m_PlayerRoleData.roleDBID == roleDBID && (Project2App.instance.combatManager.IsPractiseMode() == false))
        {
            if (m_PlayerRoleData.roadData.ContainsKey(index))
            {
                // A tmpID of -1 removes an existing entry. For a key not yet present, the entry is
                // added even when its tmpID is -1.
                if (roadData.tmpID == -1)
                {
                    m_PlayerRoleData.roadData.Remove(index);
                }
                else
                {
                    m_PlayerRoleData.roadData[index] = roadData;
                }
            }
            else
            {
                m_PlayerRoleData.roadData.Add(index, roadData);
            }
        }
        else if (Project2App.instance.m_VisitSystem.BeginReciveDataFlag)
        {
            C_RoleDataEx pRole = Project2App.instance.m_VisitSystem.HostRoleData;
            if (pRole != null)
            {
                if (pRole.roadData.ContainsKey(index))
                {
                    // The host and defender copies are only inserted or overwritten, never removed
                    // on -1.
                    pRole.roadData[index] = roadData;
                }
                else
                {
                    pRole.roadData.Add(index, roadData);
                }
            }
        }
        else if (roleDBID == Project2App.instance.combatManager.GetCombatData().defRoleDBID)
        {
            if (Project2App.instance.combatManager.DefenseSideRoleData.roadData.ContainsKey(index))
            {
                Project2App.instance.combatManager.DefenseSideRoleData.roadData[index] = roadData;
            }
            else
            {
                Project2App.instance.combatManager.DefenseSideRoleData.roadData.Add(index, roadData);
            }
        }
    }

    public void UpdateRoleBuildingData(int roleDBID, int index, S_BuildingData buildingData)
    {
        // Buildings follow the same routing as roads. Each branch also keeps a tempBuildingData
        // entry under the same key as buildingData.
        if (m_PlayerRoleData.roleDBID == roleDBID && (Project2App.instance.combatManager.IsPractiseMode() == false))
        {
            if (m_PlayerRoleData.buildingData.ContainsKey(index))
            {
                if (buildingData.tmpID == -1)
                {
                    m_PlayerRoleData.buildingData.Remove(index);
                    // Removing from both dictionaries keeps their keys in step. Dictionary.Add
                    // below throws if a stale temp entry with the same key remains.
                    m_PlayerRoleData.tempBuildingData.Remove(index);
                }
                else
                {
                    m_PlayerRoleData.buildingData[index] = buildingData;
                }
            }
            else
            {
                m_PlayerRoleData.buildingData.Add(index, buildingData);

                // A new building gets a blank temp record whose nested attribute objects are
                // allocated up front, so later attribute calculations find non-null table and
                // final parts.
                S_TempBuildingData tempBuildingData = new S_TempBuildingData();
                tempBuildingData.buildAttr = new S_BuildAttr();
                tempBuildingData.buildAttr.table = new S_BuildAttr_Table();
                tempBuildingData.buildAttr.final = new S_BuildAttr_Final();

                m_PlayerRoleData.tempBuildingData.Add(index, tempBuildingData);
            }
        }
        else if (Project2App.instance.m_VisitSystem.BeginReciveDataFlag)
        {
            C_RoleDataEx pRole = Project2App.instance.m_VisitSystem.HostRoleData;
            if (pRole != null)
            {
                if (pRole.buildingData.ContainsKey(index))
                {
                    pRole.buildingData[index] = buildingData;
                }
                else
                {
                    // The host's building and its temp record are added together, the same way as
                    // for the player.
                    pRole.buildingData.Add(index, buildingData);

                    S_TempBuildingData tempBuildingData = new S_TempBuildingData();
                    tempBuildingData.buildAttr = new S_BuildAttr();
                    tempBuildingData.buildAttr.table = new S_BuildAttr_Table();
                    tempBuildingData.buildAttr.final = new S_BuildAttr_Final();

                    pRole.tempBuildingData.Add(index, tempBuildingData);
                }
            }
        }
        else if (roleDBID == Project2App.instance.combatManager.GetCombatData().defRoleDBID)
        {
            if (Project2App.instance.combatManager.DefenseSideRoleData.buildingData.ContainsKey(index))
            {
                Project2App.instance.combatManager.DefenseSideRoleData.buildingData[index] = buildingData;
            }
            else
            {
                // The combat defender's building is added with a matching temp record, the same
                // way as for the player.
                Project2App.instance.combatManager.DefenseSideRoleData.buildingData.Add(index, buildingData);

                S_TempBuildingData tempBuildingData = new S_TempBuildingData();
                tempBuildingData.buildAttr = new S_BuildAttr();
                tempBuildingData.buildAttr.table = new S_BuildAttr_Table();
                tempBuildingData.buildAttr.final = new S_BuildAttr_Final();

                Project2App.instance.combatManager.DefenseSideRoleData.tempBuildingData.Add(index, tempBuildingData);
            }
        }
    }

    public void UpdateRoleDecoData(int roleDBID, int index, S_DecoData decoData)
    {
        // Decorations are stored only for the player outside practise mode. Other IDs are ignored
        // here.
        if (m_PlayerRoleData.roleDBID == roleDBID && (Project2App.instance.combatManager.IsPractiseMode() == false))
        {
            if (m_PlayerRoleData.decoData.ContainsKey(index))
            {
                if (decoData.tmpID == -1)
                {
                    m_PlayerRoleData.decoData.Remove(index);
                }
                else
                {
                    m_PlayerRoleData.decoData[index] = decoData;
                }
            }
            else
            {
                m_PlayerRoleData.decoData.Add(index, decoData);
            }
        }
    }

    public void UpdateRoleCitizenData(int roleDBID, int index, S_CitizenData citizenData)
    {
        // Tracks whether this call removed the citizen, so the attribute step at the end is not
        // run for a citizen that no longer exists.
        bool bRemoveData = false;

        if (m_PlayerRoleData.roleDBID == roleDBID && (Project2App.instance.combatManager.IsPractiseMode() == false))
        {
            if (m_PlayerRoleData.citizenData.ContainsKey(index))
            {
                if (citizenData.tmpID == -1)
                {
                    // The citizen and its temp record are removed together so that the two
                    // dictionaries keep the same keys.
                    m_PlayerRoleData.citizenData.Remove(index);
                    m_PlayerRoleData.tempCitizenData.Remove(index);
                    bRemoveData = true;
                }
                else
                {
                    m_PlayerRoleData.citizenData[index] = citizenData;
                }
            }
            else
            {
                m_PlayerRoleData.citizenData.Add(index, citizenData);

                // A new citizen gets a temp record with allocated attribute parts, just as a new
                // building does.
                S_TempCitizenData tempCitizenData = new S_TempCitizenData();
                tempCitizenData.citizenAttr = new S_CharAttr();
                tempCitizenData.citizenAttr.table = new S_CharAttr_Table();
                tempCitizenData.citizenAttr.final = new S_CharAttr_Final();

                m_PlayerRoleData.tempCitizenData.Add(index, tempCitizenData);
            }
        }
        else if (Project2App.instance.m_VisitSystem.BeginReciveDataFlag)
        {
            C_RoleDataEx pRole = Project2App.instance.m_VisitSystem.HostRoleData;
            if (pRole != null)
            {
                if (pRole.citizenData.ContainsKey(index))
                {
                    pRole.citizenData[index] = citizenData;
                }
                else
                {
                    pRole.citizenData.Add(index, citizenData);

                    S_TempCitizenData tempCitizenData = new S_TempCitizenData();
                    tempCitizenData.citizenAttr = new S_CharAttr();
                    tempCitizenData.citizenAttr.table = new S_CharAttr_Table();
                    tempCitizenData.citizenAttr.final = new S_CharAttr_Final();

                    pRole.tempCitizenData.Add(index, tempCitizenData);
                }
            }
        }
        else if (roleDBID == Project2App.instance.combatManager.GetCombatData().defRoleDBID)
        {
            if (Project2App.instance.combatManager.DefenseSideRoleData.citizenData.ContainsKey(index))
            {
                Project2App.instance.combatManager.DefenseSideRoleData.citizenData[index] = citizenData;
            }
            else
            {
                Project2App.instance.combatManager.DefenseSideRoleData.citizenData.Add(index, citizenData);

                S_TempCitizenData tempCitizenData = new S_TempCitizenData();
                tempCitizenData.citizenAttr = new S_CharAttr();
                tempCitizenData.citizenAttr.table = new S_CharAttr_Table();
                tempCitizenData.citizenAttr.final = new S_CharAttr_Final();

                Project2App.instance.combatManager.DefenseSideRoleData.tempCitizenData.Add(index, tempCitizenData);
            }
        }

        // This runs after all three branches, but only for the player's own non-removed citizen
        // outside practise mode. It sets the citizen's attributes by its guid.
        if (bRemoveData == false && m_PlayerRoleData.roleDBID == roleDBID && (Project2App.instance.combatManager.IsPractiseMode() == false))
        {
            //設定角色市民到第0個guid所指到的位置(要先設CitizenAttr才能算Troop)
            Project2App.instance.roleSystem.GetRoleData().SetCitizenAttr(citizenData.guid, false);                       
        }
    }

    public void UpdateRoleCombatHistory(int roleDBID, int type, int index, S_CombatHistory combatHistory)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            // Only defense history entries are stored. Other history types are accepted and
            // ignored.
            if ((ENUM_CombatHistoryType)type == ENUM_CombatHistoryType.ENUM_CombatHistoryType_Defense)
            {
                if (m_PlayerRoleData.combatHistoryDef.ContainsKey(index))
                {
                    m_PlayerRoleData.combatHistoryDef[index] = combatHistory;
                }
                else
                {
                    m_PlayerRoleData.combatHistoryDef.Add(index, combatHistory);
                }
            }
        }
    }

    public void UpdateRoleQuestData(int roleDBID, int index, S_QuestData questData)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            // A closed quest with a real template ID is recorded as newly accepted and switched to
            // in progress before it is stored. A tmpID of -1 skips this step.
            if (questData.state == ENUM_QuestState.ENUM_QuestState_Closed && questData.tmpID != -1)//任務預設是不開啟的，以表格中的開放條件保護
            {
                //開啟的任務會記錄一個已接任務的標記，直到任務領取後才會移除
                Project2App.instance.m_GameDataManager.m_GameSystemData.AddNewQuest(questData.tmpID);

                //任務預設第一狀態關閉，開啟後設為0
                questData.state = ENUM_QuestState.ENUM_QuestState_InProgress;
            }

            // An incoming tmpID of -1 deletes an existing quest slot. A new slot is added whatever
            // its tmpID.
            if (m_PlayerRoleData.questData.ContainsKey(index))
            {
                if (questData.tmpID == -1)
                {
                    m_PlayerRoleData.questData.Remove(index);
                }
                else
                {
                    m_PlayerRoleData.questData[index] = questData;
                }
            }
            else
            {
                m_PlayerRoleData.questData.Add(index, questData);
            }

            // The mission list is rebuilt only while it is shown, and the HUD unread count is
            // refreshed after it.
            if (GUIMissionListMenu.m_IsAwake == true && GUIMissionListMenu.instance.gameObject.activeInHierarchy)
            {
                GUIMissionListMenu.instance.InitMissionList(false);
            }

            // MISSION&ACHIEVEMENT 數量計算
            if (GUIHUD.instance != null && GUIHUD.instance.gameObject.activeInHierarchy)
            {
                GUIHUD.instance.UpdateUnreadAchievementCount();
            }

            // A quest arriving in the finish state posts a message by its template ID. This check
            // runs after the store and the UI refresh.
            if (questData.state == ENUM_QuestState.ENUM_QuestState_Finish)
            {
                GUIMessageUnderBar.AddMissionMessage(questData.tmpID);
            }
        }
    }

    public void UpdateRoleItemData(int roleDBID, int index, S_ItemData itemData)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            // When a stack shrinks, the drop is reported as item use through m_TalkingDataManager,
            // keyed by the item mall template's GUID. Example: a stored count of 5 updated to 3
            // reports 2.
            if (m_PlayerRoleData.itemData.ContainsKey(index))
            {
                //判斷道具減少數量
                if (m_PlayerRoleData.itemData[index].count > itemData.count )
                {
                    S_ItemMall_Tmp  pItemData = GameDataDB.ItemMallDB.GetData((int)itemData.itemDBFID );
                    if (pItemData != null)
                    {
                        int iUseCount = m_PlayerRoleData.itemData[index].count - itemData.count;
                        Project2App.instance.m_TalkingDataManager.OnItemUse(pItemData.GUID.ToString(), iUseCount);
                    }
                }

                //更新資料
                m_PlayerRoleData.itemData[index] = itemData;
            }
            else
            {
                // A new index is added without reporting use, and counts that grow are stored
                // without any report.
                m_PlayerRoleData.itemData.Add(index, itemData);
            }
        }
    }

    /// <summary>
    /// 關卡解鎖
    /// </summary>
    /// <param name="roleDBID"></param>
    /// <param name="index"></param>
    /// <param name="pveLevelData"></param>
    public void UpdateRolePveLevelData(int roleDBID, int index, S_PveLevelData pveLevelData)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            // Upsert: an existing key is overwritten and a missing one is added. Entries are never
            // removed here.
            if (m_PlayerRoleData.pveLevelData.ContainsKey(index) == true)
            {
                m_PlayerRoleData.pveLevelData[index] = pveLevelData;
            }
            else
            {
                m_PlayerRoleData.pveLevelData.Add(index, pveLevelData);
            }
        }
    }

    public void UpdateRoleGodPower(int roleDBID, int index, S_GodPower godPower)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            // Same upsert pattern for god powers, limited to the player's own role.
            if (m_PlayerRoleData.godPower.ContainsKey(index))
            {
                m_PlayerRoleData.godPower[index] = godPower;
            }
            else
            {
                m_PlayerRoleData.godPower.Add(index, godPower);
            }
        }
    }

    public void UpdateRolePvpRivalData(int roleDBID, int index, S_PvpRivalData pvpRivalData)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            if (m_PlayerRoleData.pvpRivalData.ContainsKey(index))
            {
                m_PlayerRoleData.pvpRivalData[index] = pvpRivalData;
            }
            else
            {
                m_PlayerRoleData.pvpRivalData.Add(index, pvpRivalData);
            }
        }
    }

    public void UpdateRolePKDefCitizen(int roleDBID, int index, S_PKDefCitizen pkDefCitizen)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            // For the player, the defense citizen is upserted by index. For any other role ID the
            // citizen is handed to pkManager as opponent data, but only when a pkManager exists.
            if (m_PlayerRoleData.pkDefCitizen.ContainsKey(index))
            {
                m_PlayerRoleData.pkDefCitizen[index] = pkDefCitizen;
            }
            else
            {
                m_PlayerRoleData.pkDefCitizen.Add(index, pkDefCitizen);
            }
        }
        else
        {
            //判斷如果pkManager已經被初始化完成,並且是防守方的市民則加入pkCitizenList. 跟其他人比對. 
            if (Project2App.instance.pkManager != null)
            {
                Project2App.instance.pkManager.AddPKOpponentCitizenData(pkDefCitizen);
            }
        }
    }

	public void UpdateRoleMercenaryIn(int roleDBID, int index, S_MercenaryIn mercenaryIn)
	{
		// Mercenaries are upserted for the player, or for the visited host while visit data is
		// arriving. No defender branch exists, so other IDs are dropped.
		if (m_PlayerRoleData.roleDBID == roleDBID)
		{
			if (m_PlayerRoleData.mercenaryIn.ContainsKey(index))
			{
				m_PlayerRoleData.mercenaryIn[index] = mercenaryIn;
			}
			else
			{
				m_PlayerRoleData.mercenaryIn.Add(index, mercenaryIn);
			}
		}
		else if (Project2App.instance.m_VisitSystem.BeginReciveDataFlag)
		{
			C_RoleDataEx pRole = Project2App.instance.m_VisitSystem.HostRoleData;
			if (pRole != null)
			{
				if (pRole.mercenaryIn.ContainsKey(index))
				{
					pRole.mercenaryIn[index] = mercenaryIn;
				}
				else
				{
					pRole.mercenaryIn.Add(index, mercenaryIn);
				}
			}
		}
	}

    public void UpdateRoleMailData(int roleDBID, int index, S_MailData mailData)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            if (m_PlayerRoleData.mailData.ContainsKey(index))
            {
                if (mailData.mailDBID == -1)
                {
                    // The removed mail's own ID is read before Remove. The incoming mailData
                    // carries -1, so that value cannot identify which new-mail mark to clear.
                    int targetMailDBID = m_PlayerRoleData.mailData[index].mailDBID;

                    m_PlayerRoleData.mailData.Remove(index);

                    //刪除沒有附件的信件時，如果狀態為新信件則移除
                    if (Project2App.instance.m_GameDataManager.m_GameSystemData.CheckIfNewMail(targetMailDBID))
                    {
                        Project2App.instance.m_GameDataManager.m_GameSystemData.RemoveNewMail(targetMailDBID);
                    }
                }
                else
                {
                    m_PlayerRoleData.mailData[index] = mailData;
                }
            }
            else
            {
                m_PlayerRoleData.mailData.Add(index, mailData);
            }

            // A stored mail with a closed attachment state is added to the new-mail set. This runs
            // for both new and replaced entries.
            if (mailData.mailDBID != -1 && mailData.attachState == (int)ENUM_AttachStateType.ENUM_AttachState_Closed)//信件預設是不開啟的，以信件中的附件狀態，是否為未開過或無開啟來決定
            {
                //開啟的信件會記錄一個新信件的標記，直到附件領取後才會移除
                Project2App.instance.m_GameDataManager.m_GameSystemData.AddNewMail(mailData.mailDBID);

                //信件預設第一狀態關閉，開啟後設為未開啟
                mailData.attachState = (int)ENUM_AttachStateType.ENUM_AttachState_NotOpen;
            }            
        }
    }

    public void UpdateRoleFriendData(int roleDBID, int index, S_FriendData friendData)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            if (m_PlayerRoleData.friendData.ContainsKey(index))
            {
                // An accountDBID of 0 on an existing slot deletes the friend. A new slot is added
                // even with 0.
                if (friendData.accountDBID == 0)
                {
                    m_PlayerRoleData.friendData.Remove(index);
                }
                else
                {
                    m_PlayerRoleData.friendData[index] = friendData;
                }
            }
            else
            {
                m_PlayerRoleData.friendData.Add(index, friendData);
            }
        }
    }

    public void UpdateRoleTrapData(int roleDBID, int index, S_TrapData trapData)
    {
        // Traps are stored for the player outside practise mode, otherwise for the combat defender
        // whose ID matches. There is no visit branch here.
        if (m_PlayerRoleData.roleDBID == roleDBID && (Project2App.instance.combatManager.IsPractiseMode() == false) )
        {
            if (m_PlayerRoleData.trapData.ContainsKey(index))
            {
                m_PlayerRoleData.trapData[index] = trapData;
            }
            else
            {
                m_PlayerRoleData.trapData.Add(index, trapData);
            }
        }
        else if (roleDBID == Project2App.instance.combatManager.GetCombatData().defRoleDBID)
        {
            if (Project2App.instance.combatManager.DefenseSideRoleData.trapData.ContainsKey(index))
            {
                Project2App.instance.combatManager.DefenseSideRoleData.trapData[index] = trapData;
            }
            else
            {
                Project2App.instance.combatManager.DefenseSideRoleData.trapData.Add(index, trapData);
            }
        }
    }

    /// <summary>
    /// 每天0時重置
    /// </summary>
    public void DailyReset(int iWeekUpdate)
    {
        // The daily free zone message count comes from Value1 of the zone function switch. It
        // falls back to 0 when that entry is missing.
        int zoneMsgMaxCount = 0;
        S_FunctionSwitch_Tmp pFunctionData = GameDataDB.FunctionSwitchDB.GetData((int)ENUM_FixedFunctionType.ENUM_FixFunc_Zone);
        if (pFunctionData != null)
        {
            zoneMsgMaxCount = pFunctionData.Value1;
        }

        // Login bonus data is advanced with the week flag before the counters below are reset.
        m_PlayerRoleData.LoginBonusUpdate(iWeekUpdate);
        // These resets go through the update methods with the player's own roleDBID, so their ID
        // guard passes.
        this.UpdateRoleRefreshRivalListCount_IM(m_PlayerRoleData.roleDBID, 0);
        this.UpdateRoleZoneMsgFreeCount(m_PlayerRoleData.roleDBID, zoneMsgMaxCount);
        m_PlayerRoleData.baseRoleData.visitorGift_Total = 0;
        m_PlayerRoleData.baseRoleData.visitorGift_IM = 0;

        // The daily pvpExp decay is 2%, truncated toward zero. Example: 1234 * 0.02 = 24.68, which
        // becomes 24, leaving 1210. Values under 50 lose nothing.
        int minuValue = (int)(m_PlayerRoleData.baseRoleData.pvpExp * 0.02f);
        m_PlayerRoleData.baseRoleData.pvpExp -=  minuValue;

		//如此判斷加入公會才需要reset
		if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.guildDBID > 0) 
        {
			// Hire history and the guild bonus-got value are reset only when the role belongs to a
			// guild, meaning guildDBID is above 0.
			Project2App.instance.m_GuildSystem.ResetHireHistory ();
			Project2App.instance.m_GuildSystem.UpdateGuildMemberMcBonus_Got(GetRoleData().roleDBID, 0);
		}

        //記錄是否使用過報名浪人
        if (Project2App.GetGameSystemData().IsRoninIntroduced)
        {
            // The saved flag is cleared and written to disk only when it was set, to avoid a save
            // on days when nothing changed.
            Project2App.GetGameSystemData().IsRoninIntroduced = false;
            Project2App.instance.m_GameDataManager.SaveData();
        }

        //更新每日登入獎勵紅色數量
        if (GUIHUD.instance != null)
        {
            GUIHUD.instance.UpdateLoginRewardNotify();
        }

        // After the resets, the HUD login-reward badge is refreshed, item mall gacha activity is
        // checked again, and the guild channel button is updated when it is shown.
        Mit2DUtility.CheckNewGachaItemmallActivity();

        //更新區域訊息頻道的免費次數
        if (GUIGuildChannel.m_IsAwake == true && GUIGuildChannel.instance.gameObject.activeInHierarchy)
        {
            GUIGuildChannel.instance.UpdateZoneChannelButton();
        }

        // The summon panel is redrawn only while it is shown and not in a continuous summon,
        // matching the other summon checks.
        if ((GUISummon.m_IsAwake == true) && (GUISummon.instance.gameObject.activeInHierarchy) && (!GUISummon.instance.m_ContinuousSummon) )
        {
            GUISummon.instance.RefreshSlotAll();
            GUISummon.instance.RefreshDescAndButtom();
        }
    }

    /// <summary>
    /// 更新角色離線的完成建築
    /// </summary>
    /// <param name="offlineFinishBuildings"></param>
    public void UpdateRoleOfflineFinishBuildings(int[] offlineFinishBuildings)
    {
        // The input must hold at least MAX_UPGRADE_DO_IN_PARALLEL entries. Each entry is copied
        // in, and negative entries mark empty slots that are skipped.
        for (int i = 0; i < GameConst.MAX_UPGRADE_DO_IN_PARALLEL; ++i)
        {
            m_PlayerRoleData.offlineFinishBuildings[i] = offlineFinishBuildings[i];
            if (m_PlayerRoleData.offlineFinishBuildings[i] < 0)
            {
                continue;
            }

            // Each listed entry is a buildingData key. The indexer throws if that key is missing,
            // and the unit template is looked up from the building's tmpID.
            S_Unit_Tmp pData = GameDataDB.UnitDB.GetData(m_PlayerRoleData.buildingData[m_PlayerRoleData.offlineFinishBuildings[i]].tmpID);
            if (pData == null)
            {
                // A missing template stops the whole loop, so later entries are neither copied nor
                // healed.
                break;
            }
            //修正完成訓練建築的血量
            m_PlayerRoleData.buildingData[m_PlayerRoleData.offlineFinishBuildings[i]].hp = pData.Attr.MaxHP;
        }
    }

    /// <summary>
    /// 加金幣
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public bool AddGold(int value, bool notShowHud)
    {
        // A total that would drop below zero is rejected before anything changes, and the method
        // returns false.
        if (false == CheckAddGold(value))
        { return false; }

        int newValue =  m_PlayerRoleData.baseRoleData.gold + value;

        //添加金幣時判斷最大金幣量
        if (newValue > Project2App.instance.roleSystem.GetRoleData().baseRoleData.resGoldMax)
        {
            // Only the upper bound is applied here. Example: gold 500 plus 300 with resGoldMax 700
            // gives 800, clamped to 700. Spending 600 from 500 was already refused by
            // CheckAddGold.
            newValue = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resGoldMax;
        }

        // The clamped total goes through UpdateRoleGold, so the HUD and panels update there.
        UpdateRoleGold(m_PlayerRoleData.roleDBID, newValue, notShowHud);
        return true;
    }

    /// <summary>
    /// 加治療卷
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public bool AddSP(int value, bool notShowHud)
    {
        // SP follows the same rule as gold: a result below zero is refused and the method returns
        // false.
        if (false == CheckAddSP(value))
        { return false; }

        int newValue =  m_PlayerRoleData.baseRoleData.sp + value;

        //添加治療卷時判斷最大治療卷量
        if (newValue > Project2App.instance.roleSystem.GetRoleData().baseRoleData.resSPMax)
        {
            // The total is clamped to resSPMax. Example: SP 90 plus 20 with resSPMax 100 stores
            // 100.
            newValue = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resSPMax;
        }

        UpdateRoleSP(m_PlayerRoleData.roleDBID, newValue, notShowHud);
        return true;
    }

    /// <summary>
    /// 新增玩家等級
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public bool AddGameLv( int value )
    {
        int newValue = m_PlayerRoleData.baseRoleData.gameLv + value;
        // The level is capped at 100. Example: level 97 plus 5 gives 102, stored as 100. The
        // method returns true even when clamped.
        newValue = Math.Min( newValue, 100 );
        UpdateRoleGameLv( m_PlayerRoleData.roleDBID, newValue );
        return true;
    }

    /// <summary>
    /// 新增玩家經驗值
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public bool AddGameExp( int value )
    {
        int newValue =  m_PlayerRoleData.baseRoleData.gameExp + value;
        // Experience is capped at 1000000000 before it goes through UpdateRoleGameExp.
        newValue = Math.Min( newValue, 1000000000 );
        UpdateRoleGameExp( m_PlayerRoleData.roleDBID, newValue );
        return true;
    }

    /// <summary>
    /// 更設定臨時的工人數量
    /// </summary>
    /// <param name="bAdd"></param>
    public void SetTemp_leftWorkerCount(bool bAdd)
    {
        // Computes the left-worker count plus or minus one. The count is not bounded, so repeated
        // decrements can go below zero.
        int iLeftWorkCount = 0;
        if (bAdd == true)
        {
            iLeftWorkCount =  m_PlayerRoleData.tempRoleData.leftWorkerCount + 1;
        }
        else
        {
            iLeftWorkCount =  m_PlayerRoleData.tempRoleData.leftWorkerCount - 1;
        }

        // The HUD receives the old and new counts, so the stored count must change only after this
        // call.
        GUIHUD.instance.UpdateWorkerNumber( m_PlayerRoleData.tempRoleData.leftWorkerCount, iLeftWorkCount );
        
        m_PlayerRoleData.tempRoleData.leftWorkerCount = iLeftWorkCount;
    }

    /// <summary>
    /// 更設定角色狀態
    /// </summary>
    /// <param name="rolegameState"></param>
    public void SetTemp_GameState(int roleDBID, ENUM_RoleGameState gameState)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.tempRoleData.gameState = gameState;
        }
    }

    /// <summary>
    /// PK對手關弟ID
    /// </summary>
    public void SetTemp_PveTmpID()
    {
        // The defender's accountName must contain an underscore and at least two dashes after it,
        // with numbers between them. Otherwise Substring or ToInt32 throws.
        string accountName = Project2App.instance.combatManager.DefenseSideRoleData.accountData.accountName;

        int len = accountName.Length;

        //取得第一段值
        int index = accountName.IndexOf("_") + 1; //取得fromIndex
        int index2 = accountName.IndexOf("-"); //取得toIndex
        // Example with a name ending in "_3-2-6": the first number starts after "_" and ends at
        // the first "-", giving 3.
        string split = accountName.Substring(index, index2 - index);
        int mainType = System.Convert.ToInt32(split); //1-1-6 裡的1

        //取得第二段值
        index = accountName.IndexOf("-") + 1; //除了第一段的"-"之外的字串
        // Everything after the first "-" is taken, here "2-6", and cut at its first "-", giving
        // difficulty 2.
        split = accountName.Substring(index, len - index);
        index2 = split.IndexOf("-");
        split = split.Substring(0, index2);
        int difficulty = System.Convert.ToInt32(split); //1-1-6 裡的1

        // The combined ID is (3 - 1) * 10 + (2 - 1) = 21, so each main type spans ten difficulty
        // slots.
        int pveTmpID = (mainType - 1) * 10 + (difficulty - 1);
        Project2App.instance.combatManager.DefenseSideRoleData.tempRoleData.pveTmpID = pveTmpID;
    }

    /// <summary>
    /// 取得PvE等級數值代入PVP使用
    /// </summary>
    public void SetTemp_PveHardLv()
    {
        // This must follow SetTemp_PveTmpID. Dividing the stored ID by 10 recovers the zero-based
        // main type, so 21 reads the player's hardLv[2].
        int index = Project2App.instance.combatManager.DefenseSideRoleData.tempRoleData.pveTmpID / 10;
        int temp_PveHardLv =  m_PlayerRoleData.pveData.hardLv[index];
        Project2App.instance.combatManager.DefenseSideRoleData.tempRoleData.pveHardLv = temp_PveHardLv;
    }

    public void SetTemp_VisitorData(int roleDBID, S_CitizenData citizenData)
    {
        if (m_PlayerRoleData.roleDBID == roleDBID)
        {
            m_PlayerRoleData.tempRoleData.visitorData = citizenData;
        }
    }

    /// <summary>
    /// 檢查是否能扣除
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static bool CheckAddItemMallPoint(int value)
    {
        // These static checks read the role through Project2App.instance.roleSystem rather than
        // this instance. Item mall points must end between 0 and 10000000. Example: a total of 50
        // with -60 is refused.
        int totalCount = Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint();
        int checkValue = totalCount + value;
        if (checkValue < 0 || checkValue > 10000000)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 檢查是否能扣除
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static bool CheckAddGold(int value)
    {
        // Only the lower bound is checked here. AddGold applies the resGoldMax cap separately.
        int totalCount = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold;
        int checkValue = totalCount + value;
        if (checkValue < 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 檢查是否能扣除
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static bool CheckAddSP(int value)
    {
        // Only the lower bound is checked for SP as well. AddSP applies the resSPMax cap
        // separately.
        int totalCount = Project2App.instance.roleSystem.GetRoleData().baseRoleData.sp;
        int checkValue = totalCount + value;
        if (checkValue < 0)
        {
            return false;
        }

        return true;
    }

    public void UpdateAccountData(int accountDBID, ENUM_AccountType emAccountType, string accountName, uint supportCode, int maxRoleCount, int roleSize, int mainPlayer)
    {
        // A mainPlayer value of 1 selects the local account. Otherwise the visited host is used
        // while visit data arrives, and in every remaining case the combat defender is used.
        if (mainPlayer == 1)
        {
            m_PlayerRoleData.accountData.accountDBID = accountDBID;
            m_PlayerRoleData.accountData.accountType = emAccountType;
            m_PlayerRoleData.accountData.accountName = accountName;
            m_PlayerRoleData.accountData.supportCode = supportCode;
            // For the local account the login screen's support code label is also set and its
            // outlined font is refreshed.
            GUILogin.instance.m_SupportCodeText.text = "Support Code:" + supportCode.ToString();
            GUILogin.instance.m_SupportCodeText.GetComponent<MitOutlineText>().UpdateFont();
            m_PlayerRoleData.accountData.maxRoleCount = maxRoleCount;
            m_PlayerRoleData.accountData.roleSize = roleSize;
        }
        else if( Project2App.instance.m_VisitSystem.BeginReciveDataFlag )
        {
            C_RoleDataEx pRole = Project2App.instance.m_VisitSystem.HostRoleData ;
            if (pRole != null)
            {
                // The host's account fields are filled with the same set as the local account,
                // minus the label update.
                pRole.accountData.accountDBID = accountDBID;
                pRole.accountData.accountType = emAccountType;
                pRole.accountData.accountName = accountName;
                pRole.accountData.supportCode = supportCode;
                pRole.accountData.maxRoleCount = maxRoleCount;
                pRole.accountData.roleSize = roleSize;
            }
            
        }
        else
        {
            // The last branch has no null check on the defender and receives the same account
            // fields.
            Project2App.instance.combatManager.DefenseSideRoleData.accountData.accountDBID = accountDBID;
            Project2App.instance.combatManager.DefenseSideRoleData.accountData.accountType = emAccountType;
            Project2App.instance.combatManager.DefenseSideRoleData.accountData.accountName = accountName;
            Project2App.instance.combatManager.DefenseSideRoleData.accountData.supportCode = supportCode;
            Project2App.instance.combatManager.DefenseSideRoleData.accountData.maxRoleCount = maxRoleCount;
            Project2App.instance.combatManager.DefenseSideRoleData.accountData.roleSize = roleSize;
        }
    }

    public void OnBindOpenIDSuccess()
    {
        // The bound OpenID type is recorded and saved to disk before any UI or follow-up action
        // runs.
        Project2App.instance.m_GameDataManager.m_GameSystemData.BindedOpenID = ENUM_OpenIDType.ENUM_OpenID_Facebook;
        Project2App.instance.m_GameDataManager.SaveData();

        //如果在Option介面中更新按鈕觸發
        if (GUIOption.instance.gameObject.activeInHierarchy == true)
        {
            GUIOption.instance.UpdateFbButton();
        }

        // 成功綁定的同時進行邀請朋友
        if (Mit2DUtility.m_InviteAfterBindFlag == true)
        {
            // A pending invite request from before the binding is carried out now, and its flag is
            // cleared so it runs once.
            GUILoginReward.instance.OnInviteButtonClick(null);
            Mit2DUtility.m_InviteAfterBindFlag = false;
        }

        // 通知TalkingData
        Project2App.instance.m_TalkingDataManager.SetAccountType(AccountType.TYPE1);

        // TalkingData 註冊事件
        Dictionary<String, object> registerEventDic = new Dictionary<String, object>();
        // The event payload carries the role's game level as a string under the key "Level".
        registerEventDic.Add("Level", Project2App.instance.roleSystem.GetRoleData().baseRoleData.gameLv.ToString());
        Project2App.instance.m_TalkingDataManager.OnEvent("BindedFacebook", registerEventDic);
    }

    public void OnRemoveBindOpenIDSuccess()
    {
        // Unbinding reverses the bind steps: it clears the bound type, saves, and logs out through
        // FacebookSys.
        Project2App.instance.m_GameDataManager.m_GameSystemData.BindedOpenID = ENUM_OpenIDType.ENUM_OpenID_NULL;
        Project2App.instance.m_GameDataManager.SaveData();
        Project2App.instance.FacebookSys.FBLogoutFacebook();

        //如果在Option介面中更新按鈕觸發
        if (GUIOption.instance.gameObject.activeInHierarchy == true)
        {
            GUIOption.instance.UpdateFbButton();
        }
        // 通知TalkingData
        Project2App.instance.m_TalkingDataManager.SetAccountType(AccountType.ANONYMOUS);
    }

    public void OnRetrieveAccountSuccess(tk2dUIItem uiItem)
    {
        //設定參數
        Project2App.instance.m_GameDataManager.m_GameSystemData.BindedOpenID = ENUM_OpenIDType.ENUM_OpenID_Facebook;
        Project2App.instance.m_GameDataManager.m_GameSystemData.IsOpenningBattlePlayed = true;
        // The retrieved account name and a fixed password are written into the saved game system
        // data, and the opening battle is marked as played. The time scale is then set back to 1
        // and GameLogOut(true) is called.
        Project2App.instance.m_GameDataManager.m_GameSystemData.AccountName = m_PlayerRoleData.tempRoleData.retrievedAccountName;
        Project2App.instance.m_GameDataManager.m_GameSystemData.Password = "1234";

        //將時間流動率恢復
        UnityEngine.Time.timeScale = 1.0f;

        //直接登出本機
        Project2App.instance.GameLogOut(true);

        //通知TalkingData
        Project2App.instance.m_TalkingDataManager.SetAccountType(AccountType.TYPE1);

        // Both the success and the cancel handler move the OK/Cancel box to the message box's x
        // and y, with the configured z depth.
        GUIOKCancelBox.instance.transform.position = new Vector3( GUIMessageBox.instance.transform.position.x, GUIMessageBox.instance.transform.position.y, Project2App.instance.m_GUIOkCancelBoxZ );
    }

    public void OnRetrieveAccountCancel(tk2dUIItem uiItem)
    {
        GUIOKCancelBox.instance.transform.position = new Vector3(GUIMessageBox.instance.transform.position.x, GUIMessageBox.instance.transform.position.y, Project2App.instance.m_GUIOkCancelBoxZ);
    }

    public void LoadBillBoardFromServer()
    {
        // Requests the billboard from the web server. The reply arrives asynchronously in
        // CB_LoadBillBoardFromServer.
        Project2App.instance.LoadDataFromWebServer("/billboard/getbillboard.php", string.Empty,string.Empty, CB_LoadBillBoardFromServer);
    }

    private void CB_LoadBillBoardFromServer(bool bResult, string Text)
    {
        // On success the raw reply is passed through GetJsonString. On failure the reply text is
        // logged as a warning.
        if (bResult == true)
        {
            Text = Project2App.instance.GetJsonString(Text);
        }
        else
        {
            Debug.LogWarning("載入佈告欄內失敗:" + Text);
        }
    }

    /// <summary>
    /// 成就、任務狀態更新
    /// </summary>
    /// <param name="emType"></param>
    /// <param name="value"></param>
    public void ChkUpdate(ENUM_QuestFinishType emType, int iValue1, int iValue2)
    {
        // Scans every quest. Entries are skipped when they have no template, a different finish
        // type, or a state other than closed or in progress. The matching helper then decides
        // whether the quest changed.
        foreach (KeyValuePair<int, S_QuestData> data in m_PlayerRoleData.questData)
        {
            S_QuestData questData = data.Value;
            S_Quest_Tmp questTmp = GameDataDB.QuestDB.GetData(questData.tmpID);

            if (questTmp == null)
            {
                continue;
            }
            if (questTmp.FinishType != emType)
            {
                continue;
            }
            if (questData.state != ENUM_QuestState.ENUM_QuestState_Closed && questData.state != ENUM_QuestState.ENUM_QuestState_InProgress)
            {
                continue;
            }

            bool bUpdateState = false;

            switch (emType)
            {
                case ENUM_QuestFinishType.ENUM_QFType_PvpWinLast:
                    bUpdateState = ChkUpdate_PvpWinLast(questData, questTmp, iValue1);
                    break;
                case ENUM_QuestFinishType.ENUM_QFType_PvpWinFast:
                    bUpdateState = ChkUpdate_PvpWinFast(questData, questTmp, iValue1);
                    break;
                case ENUM_QuestFinishType.ENUM_QFType_UseGodPower:
                    bUpdateState = ChkUpdate_UseGodPower(questData, questTmp, iValue1, iValue2);
                    break;
                case ENUM_QuestFinishType.ENUM_QFType_InviteFriend:
                    bUpdateState = ChkUpdate_Trigger(questData, questTmp);
                    break;
                case ENUM_QuestFinishType.ENUM_QFType_PvpSpecCitizen:
                    bUpdateState = ChkUpdate_Match(questData, questTmp, iValue1, iValue2);
                    break;

                default:
                    // Finish types without a helper leave the quest alone and move on to the next
                    // one.
                    continue;
            }
            if (bUpdateState)
            {
                // Only quests whose helper returned true are sent, with their slot key and the
                // progress and state the helper set.
                JsonSlot_Quest.UpdateQuestData(data.Key, questData.progress, questData.state);
            }
        }
    }

    private bool ChkUpdate_Trigger(S_QuestData pQuest, S_Quest_Tmp pQuestTmp)
    {
        if (pQuest == null || pQuestTmp == null)
        {
            return false;
        }

        // Trigger quests finish on the first matching event, with no conditions.
        pQuest.state = ENUM_QuestState.ENUM_QuestState_Finish;
        return true;
    }

    private bool ChkUpdate_Match(S_QuestData pQuest, S_Quest_Tmp pQuestTmp, int iValue1, int iValue2)
    {
        if (pQuest == null || pQuestTmp == null)
        {
            return false;
        }

        // Both finish conditions must equal the two event values exactly. Example: FinishCond1 4
        // and FinishCond2 7 finish only for (4, 7).
        if (pQuestTmp.FinishCond1 != iValue1 || pQuestTmp.FinishCond2 != iValue2)
        {
            return false;
        }

        pQuest.state = ENUM_QuestState.ENUM_QuestState_Finish;

        return true;
    }

    private bool ChkUpdate_Accumulate(S_QuestData pQuest, S_Quest_Tmp pQuestTmp, int iValue)
    {
        if (pQuest == null || pQuestTmp == null)
        {
            return false;
        }
        if (iValue <= 0)
        {
            return false;
        }

        // Progress grows by positive amounts and is clamped at the goal when reached. Example:
        // progress 7 plus 5 with FinishCond1 10 gives 12, so the quest finishes with progress 10.
        pQuest.progress += iValue;
        if (pQuest.progress >= pQuestTmp.FinishCond1)
        {
            pQuest.state = ENUM_QuestState.ENUM_QuestState_Finish;
            pQuest.progress = pQuestTmp.FinishCond1;
        }

        return true;
    }

    private bool ChkUpdate_PvpWinLast(S_QuestData pQuest, S_Quest_Tmp pQuestTmp, int iValue)
    {
        if (pQuest == null || pQuestTmp == null)
        {
            return false;
        }
        if (iValue <= 0)
        {
            return false;
        }

        // A positive value finishes the quest when it is at most FinishCond1. Example: with a
        // limit of 60, 45 finishes and 61 does not.
        if (iValue > pQuestTmp.FinishCond1)
        {
            return false;
        }

        pQuest.state = ENUM_QuestState.ENUM_QuestState_Finish;

        return true;
    }

    private bool ChkUpdate_PvpWinFast(S_QuestData pQuest, S_Quest_Tmp pQuestTmp, int iValue)
    {
        if (pQuest == null || pQuestTmp == null)
        {
            return false;
        }
        if (iValue <= 0)
        {
            return false;
        }

        // This is the opposite bound. A value must exceed FinishCond1. Example: with 60, 61
        // finishes while 60 and 45 do not.
        if (iValue <= pQuestTmp.FinishCond1)
        {
            return false;
        }

        pQuest.state = ENUM_QuestState.ENUM_QuestState_Finish;
        return true;
    }

    private bool ChkUpdate_UseGodPower(S_QuestData pQuest, S_Quest_Tmp pQuestTmp, int iValue1, int iValue2)
    {
        if (pQuest == null || pQuestTmp == null)
        {
            return false;
        }
        if (iValue1 <= 0)
        {
            return false;
        }
        // The event's second value must match FinishCond2. Only then is iValue1 added, and
        // progress is clamped at FinishCond1. Example: progress 2 plus 3 with goal 4 finishes at
        // 4.
        if (pQuestTmp.FinishCond2 != iValue2)
        {
            return false;
        }

        pQuest.progress += iValue1;
        if (pQuest.progress >= pQuestTmp.FinishCond1)
        {
            pQuest.state = ENUM_QuestState.ENUM_QuestState_Finish;
            pQuest.progress = pQuestTmp.FinishCond1;
        }

        return true;
    }

    /// <summary>
    /// 首次登入檢查
    /// </summary>
    /// <param name="platform"></param>
    public void CheckRolePlatform(ENUM_GamePlatform platform)
    {
        bool requireChange = false;
        ENUM_GamePlatform targetPlat = ENUM_GamePlatform.ENUM_GamePlatform_PC;
        // Compares the stored platform with the running one. The Windows player and the Windows
        // editor both count as PC, and stored values outside the three cases never trigger a
        // change.
        switch (platform)
        {
            case ENUM_GamePlatform.ENUM_GamePlatform_Android:
                if (Application.platform != RuntimePlatform.Android)
                {
                    requireChange = true;
                }
                break;
            case ENUM_GamePlatform.ENUM_GamePlatform_iOS:
                if (Application.platform != RuntimePlatform.IPhonePlayer)
                {
                    requireChange = true;
                }
                break;
            case ENUM_GamePlatform.ENUM_GamePlatform_PC:
                if (Application.platform != RuntimePlatform.WindowsPlayer && Application.platform != RuntimePlatform.WindowsEditor)
                {
                    requireChange = true;
                }
                break;
            default:
                break;
        }
        if (requireChange == true)
        {
            // A mismatch picks the running platform as the target. A device outside the listed
            // ones falls back to PC. Example: stored iOS on an Android device sends Android.
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    targetPlat = ENUM_GamePlatform.ENUM_GamePlatform_Android;
                    break;
                case RuntimePlatform.IPhonePlayer:
                    targetPlat = ENUM_GamePlatform.ENUM_GamePlatform_iOS;
                    break;
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsEditor:
                    targetPlat = ENUM_GamePlatform.ENUM_GamePlatform_PC;
                    break;
                default:
                    break;
            }

            // Only a mismatch sends the corrected platform to the server. The local
            // baseRoleData.platform is not changed here.
            JsonSlot_RoleSync.RoleSetValue(ENUM_RoleSyncType.ENUM_RoleSyncType_Platform, (int)targetPlat);
        }
    }
}
