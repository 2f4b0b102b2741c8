/*
 * Keeps each account's attack and defence combat histories in two dictionaries keyed by account
 * name. These are shared with the deletable game data by reference and saved through the game data
 * manager. UpdateRoleCombatHistory merges incoming entries for the current role, capping attacks
 * at 30 and tracking new defence entries for the unread count, while SaveToPlayerRoleData pushes
 * stored entries back through the role system. The trimming and replay-flag passes change the
 * lists in place and then save, and several methods read the current role's account name, so a
 * role must be loaded first.
 */
using UnityEngine;
using System.Collections.Generic;
using MsgPack.Serialization;
using System;

public class CombatHistoryManager
{
    /// <summary>
    /// Pairs an entry's list index with its createTime so replay ranking can sort without
    /// reordering the history list itself.
    /// </summary>
    public struct HistorySortData
    {
        public int dataIndex;
        public DateTime createTime;
    }
    //存放每個帳號的戰鬥歷程
    public Dictionary<string, List<S_CombatHistory>> m_ClientAccountDataCombatHistoryAtk = new Dictionary<string, List<S_CombatHistory>>();
    public Dictionary<string, List<S_CombatHistory>> m_ClientAccountDataCombatHistoryDef = new Dictionary<string, List<S_CombatHistory>>();
    /// <summary>
    /// Highest combatDBID in the account's attack history, read through the app-wide manager
    /// instance; 0 when the account has none.
    /// </summary>
    public ulong GetLatestAtkDBID(string accountName)
    {
        ulong latestDBID = 0;
        List<S_CombatHistory> historyList;
        Project2App.instance.m_CombatHistoryManager.m_ClientAccountDataCombatHistoryAtk.TryGetValue(accountName, out historyList);
        if (historyList != null)
        {
            foreach (var data in historyList)
            {
                if (data.combatDBID > latestDBID)
                {
                    latestDBID = data.combatDBID;
                }
            }
        }
        return latestDBID;
    }

    /// <summary>
    /// The same scan over the defence history.
    /// </summary>
    public ulong GetLatestDefDBID(string accountName)
    {
        ulong latestDBID = 0;
        List<S_CombatHistory> historyList;
        Project2App.instance.m_CombatHistoryManager.m_ClientAccountDataCombatHistoryDef.TryGetValue(accountName, out historyList);
        if (historyList != null)
        {
            foreach (var data in historyList)
            {
                if (data.combatDBID > latestDBID)
                {
                    latestDBID = data.combatDBID;
                }
            }
        }
        return latestDBID;
    }

    /// <summary>
    /// Latest createTime in the account's defence history; it starts from DateTime.MinValue, which
    /// is returned when there is none.
    /// </summary>
    public DateTime GetLatestDefTime(string accountName)
    {
        DateTime latestCreateTime;
        latestCreateTime = new DateTime();
        List<S_CombatHistory> historyList;
        Project2App.instance.m_CombatHistoryManager.m_ClientAccountDataCombatHistoryDef.TryGetValue(accountName, out historyList);
        if (historyList != null)
        {
            foreach (var data in historyList)
            {
                if (data.createTime > latestCreateTime)
                {
                    latestCreateTime = data.createTime;
                }
            }
        }
        return latestCreateTime;
    }

    /// <summary>
    /// Looks up the DBID in the current account's defence list; logs an error and returns null when
    /// the list or the entry is missing.
    /// </summary>
    public S_CombatHistory GetDefHistoryByDBID(ulong DBID)
    {
        S_CombatHistory nowHistory = null;
        List<S_CombatHistory> historyList;
        string accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;
        Project2App.instance.m_CombatHistoryManager.m_ClientAccountDataCombatHistoryDef.TryGetValue(accountName, out historyList);
        if (historyList != null)
        {
            int index = historyList.FindIndex(x => x.combatDBID.Equals(DBID));

            if (index >= 0)
            {
                nowHistory = historyList[index];
            }
            else
            {
                Debug.LogError(string.Format("取不到防守歷程,DBID:{0}" , DBID));
            }
        }
        else
        {
            Debug.LogError(string.Format("沒有防守歷程資料"));
        }
        return nowHistory;
    }

    /// <summary>
    /// Sets the Revenge flag in place on the found entry; no save follows here.
    /// </summary>
    public void SetDefHistoryRevenged(ulong DBID)
    {
        S_CombatHistory data = GetDefHistoryByDBID(DBID);
        if (data != null)
        {
            data.flag.Revenge = true;
        }
    }

    //存到外部檔
    public void SaveDataToGameData()
    {
        // The game data receives the same dictionary instances, so later edits to these lists are
        // visible there before the next save.
        DeletableGameData deleteData = Project2App.instance.m_GameDataManager.m_DeletableGameData;
        deleteData.ClientCombatHistoryAtk = m_ClientAccountDataCombatHistoryAtk;
        deleteData.ClientCombatHistoryDef = m_ClientAccountDataCombatHistoryDef;
        Project2App.instance.m_GameDataManager.SaveData();
    }

    //開啟遊戲時，讀取GameData的資訊
    public void LoadDataFromGameData()
    {
        // Takes the dictionary instances held by the game data, replacing the current ones.
        DeletableGameData deleteData = Project2App.instance.m_GameDataManager.m_DeletableGameData;
        m_ClientAccountDataCombatHistoryAtk = deleteData.ClientCombatHistoryAtk;
        m_ClientAccountDataCombatHistoryDef = deleteData.ClientCombatHistoryDef;
    }

    //存戰鬥紀錄，一定要在遊戲正常起來之後再存
    public void SaveToPlayerRoleData()
    {
        // Returns quietly when no role is loaded yet.
        if (Project2App.instance.roleSystem == null || Project2App.instance.roleSystem.GetRoleData() == null)
        {
            return;
        }

        string accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;
        int roleDBID = Project2App.instance.roleSystem.GetRoleData().accountData.accountDBID;

        // Attack
        List<S_CombatHistory> atkCombath;
        Project2App.instance.m_CombatHistoryManager.m_ClientAccountDataCombatHistoryAtk.TryGetValue(accountName, out atkCombath);
        if (atkCombath != null)
        {
            // Each entry is sent with its list position as the index, attack entries first and
            // then defence.
            int index = 0;
            foreach (var data in atkCombath)
            {
                Project2App.instance.roleSystem.UpdateRoleCombatHistory(roleDBID, (int)ENUM_COMBAT_HISTORY_TYPE.ATTACK, index, data);
                index++;
            }
        }

        // Defence
        List<S_CombatHistory> defCombatH;
        Project2App.instance.m_CombatHistoryManager.m_ClientAccountDataCombatHistoryDef.TryGetValue(accountName, out defCombatH);
        if (defCombatH != null)
        {
            int index = 0;
            foreach (var data in defCombatH)
            {
                Project2App.instance.roleSystem.UpdateRoleCombatHistory(roleDBID, (int)ENUM_COMBAT_HISTORY_TYPE.DEFENCE, index, data);
                index++;
            }
        }
    }

    /// <summary>
    /// Stores entries only for the current role; any other roleDBID still reaches the save at the
    /// end, while a missing role returns before it.
    /// </summary>
    public void UpdateRoleCombatHistory(int roleDBID, int type, int index, S_CombatHistory combatHistory)
    {
        C_RoleDataEx myRoleData = Project2App.instance.roleSystem.GetRoleData();

        // 自己才存
        if (myRoleData == null)
        {
            return;
        }

        if (myRoleData.roleDBID == roleDBID)
        {
            if (type == (int)ENUM_COMBAT_HISTORY_TYPE.ATTACK)
            {
                List<S_CombatHistory> CombatHistory = null;

                m_ClientAccountDataCombatHistoryAtk.TryGetValue(myRoleData.accountData.accountName, out CombatHistory);

                if (CombatHistory == null)
                {
                    CombatHistory = new List<S_CombatHistory>();
                    m_ClientAccountDataCombatHistoryAtk.Add(myRoleData.accountData.accountName, CombatHistory);
                }

                // Every stored attack entry gets bonusTmpID -2 before it is appended.
                combatHistory.bonusTmpID = -2;

                CombatHistory.Add(combatHistory);

                // Attack entries are appended whatever the index, and the oldest is dropped beyond
                // 30, so adding a 31st removes entry 0.
                if (CombatHistory.Count > 30)
                {
                    CombatHistory.RemoveAt(0);
                }
            }
            else if (type == (int)ENUM_COMBAT_HISTORY_TYPE.DEFENCE)
            {
                List<S_CombatHistory> CombatHistory = null;

                m_ClientAccountDataCombatHistoryDef.TryGetValue(myRoleData.accountData.accountName, out CombatHistory);

                if (CombatHistory == null)
                {
                    CombatHistory = new List<S_CombatHistory>(30);
                    m_ClientAccountDataCombatHistoryDef.Add(myRoleData.accountData.accountName, CombatHistory);
                }

                bool hasNewHistory = false;

                // Defence entries are stored by slot. An in-range index overwrites and counts as
                // new only if the DBID changed, while an index past the end appends; e.g. index 5
                // on a 3-entry list lands at position 3.
                if (CombatHistory.Count > index)
                {
                    if (CombatHistory[index].combatDBID != combatHistory.combatDBID)
                    {
                        hasNewHistory = true;
                    }

                    CombatHistory[index] = combatHistory;
                }
                else
                {
                    CombatHistory.Add(combatHistory);
                    hasNewHistory = true;
                }

                

                if(hasNewHistory)
                {
                    // New defence DBIDs are recorded for the unread counter, and the HUD refreshes
                    // it when present.
                    Project2App.instance.m_GameDataManager.m_GameSystemData.AddNewDefenseHistory(combatHistory.combatDBID);
                    if (GUIHUD.instance != null)
                    {
                        GUIHUD.instance.UpdateUnreadMessageCount();
                    }
                }
            }
        }
        SaveDataToGameData();
    }

    //刪除多餘的戰鬥歷程(30筆以外的舊紀錄)
    public void DelExpireCombatHistory()
    {
        // Drops entries from the front until each list fits ENUM_CombatHistoryRecordMax.VAL; each
        // removed defence entry is also taken out of the new-defence set.
        int count = 0;

        string accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;
        List<S_CombatHistory> atkCombath;
        m_ClientAccountDataCombatHistoryAtk.TryGetValue(accountName, out atkCombath);
        if (atkCombath != null)
        {
            count = atkCombath.Count;
            while (count > (int)ENUM_CombatHistoryRecordMax.VAL)
            {
                atkCombath.RemoveAt(0);
                count = atkCombath.Count;
            }
        }
        List<S_CombatHistory> defCombath;
        m_ClientAccountDataCombatHistoryDef.TryGetValue(accountName, out defCombath);
        if (defCombath != null)
        {
            count = defCombath.Count;
            while (count > (int)ENUM_CombatHistoryRecordMax.VAL)
            {
                S_CombatHistory rmData = defCombath[0];

                if( Project2App.instance.m_GameDataManager.m_GameSystemData.CheckIfNewDefenseHistory(rmData.combatDBID))
                {
                    Project2App.instance.m_GameDataManager.m_GameSystemData.RemoveNewDefenseHistory(rmData.combatDBID);
                }

                defCombath.RemoveAt(0);
                count = defCombath.Count;
            }
        }

        SaveDataToGameData();
    }

    //檢查防守紀錄中的replay flag (是否可以按replay按鈕)
    public void UpdateHistoryFlag()
    {
        // Applies the replay rule to both lists of the current account, then saves.
        string accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        List<S_CombatHistory> atkCombath;
        m_ClientAccountDataCombatHistoryAtk.TryGetValue(accountName, out atkCombath);
        if (atkCombath != null)
        {
            UpdateHistoryReplayFlag(atkCombath, true);
        }
        List<S_CombatHistory> defCombath;
        m_ClientAccountDataCombatHistoryDef.TryGetValue(accountName, out defCombath);
        if (defCombath != null)
        {
            UpdateHistoryReplayFlag(defCombath, false);
        }

        SaveDataToGameData();
    }

    /// <summary>
    /// Every entry older than three days loses replay, and the rest are marked replayable. When
    /// more than five remain, they are ranked newest first and only the top five keep replay.
    /// Example: seven entries within three days leave the two oldest with Replay false.
    /// </summary>
    private void UpdateHistoryReplayFlag(List<S_CombatHistory> combatHistoryList, bool checkRPFile)
    {
        int i = 0;
        int count = 0;
        int index = 0;
        DateTime limitTime;

        // The current time is UTC shifted by the app's CorrectionTime, and it is compared against
        // createTime plus three days.
        DateTime nowDate = DateTime.UtcNow + Project2App.instance.CorrectionTime;

        //for sorting
        List<HistorySortData> historyRpSortList = new List<HistorySortData>();

        //1.超過三天的設為false
        i = 0;
        foreach (var data in combatHistoryList)
        {
            limitTime = data.createTime.AddDays(3);  //戰鬥發生時間加上三天
            if (limitTime <= nowDate)
            {
                data.flag.Replay = false;
            }
            else  // 3天內，判斷是否要放入回放檔
            {
                data.flag.Replay = true;

                HistorySortData rpFlag;
                rpFlag.dataIndex = i;
                rpFlag.createTime = data.createTime;
                historyRpSortList.Add(rpFlag);
            }
            i ++;
        }
        count = historyRpSortList.Count;

        if (count > 5)
        {
            // 2-1. 依各紀錄時間的由新到舊做排序
            historyRpSortList.Sort((x, y) => -x.createTime.CompareTo(y.createTime));

            // 2-2. 只允許前5個紀錄replay, 超過的都變false 
            for (index = 5; index < count; index++)
            {
                // dataIndex maps a sorted rank back to the entry's position in the original list.
                combatHistoryList[historyRpSortList[index].dataIndex].flag.Replay = false;
            }
        }
    }
}
