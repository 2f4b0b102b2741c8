//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------

public enum ENUM_QuestFinishType
{
    // ChangeValue用比較復雜主要是為了給server一個AddValue(>0)的順序。
    //ChangeValue要按照由小到大的順序去add 還原。
    // Pve導致的Special daily quest type，不計入這個范圍
    ENUM_QFType_Pve = 1,                                // 解關

    // Quests from KillCitizen00 up to (not including) ClearStageHard show a progress bar.
    ENUM_QFType_KillCitizen00 = 100,

    /// <summary>
    /// Config files refer to these values, so they must not change. The counters after Pve use 500
    /// to 512.
    /// </summary>
    ENUM_QFType_GoldGrab = 500,
    ENUM_QFType_SPGrab = 501,
    ENUM_QFType_Prepaid = 502,
    ENUM_QFType_ItemmallPointUse = 503,
    ENUM_QFType_Gacha = 504,
    ENUM_QFType_PvpExp = 505,

    ENUM_QFType_PvpTimes = 506,                         // 對戰競技場
    ENUM_QFType_PvpWinTimesA = 507,                     // 在競技場對任意防守者獲得勝利
    ENUM_QFType_PvpWinTimesB = 508,
    ENUM_QFType_GetVisitorGift = 509,                   // 領取旅行者送的特效禮物

    ENUM_QFType_CitizenLevelUp = 510,                           // 角精英升等 （配置表的ParmeterB指現在等1-on-1合成時增加的exp）
    ENUM_QFType_BuildingUpgrade = 511,                          // 每升一級不看建築類型都是增加一 
    ENUM_QFType_PveNewPass = 512,                               // 從進入Pve關卡動作開始,經過New才有的過關動作
    ENUM_QFType_ClearStageHard = 513,

    /// <summary>
    /// From 1000 on, codes are spaced by group: 1000 to 1002 for PVP and god power, 1100 for
    /// invites, and 1200 for a specific citizen. This enum has no Max.
    /// </summary>
    ENUM_QFType_PvpWinLast = 1000,                      // 對戰競技場
    ENUM_QFType_PvpWinFast = 1001,                      // 對戰競技場 
    ENUM_QFType_UseGodPower = 1002,                     // 使用神力 
    ENUM_QFType_InviteFriend = 1100,                    // 邀請新手玩家
    ENUM_QFType_PvpSpecCitizen = 1200,                  // 競技場對方或是自己上陣角民是QuestTable.Parameter指定的某精英NPC

    //嚴禁不補上一欄，就增加枚舉值。會影響配置檔讀取
}
