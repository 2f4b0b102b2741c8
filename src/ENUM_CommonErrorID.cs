/// <summary>
/// 工会接口返回码
/// </summary>
public enum ENUM_CommonErrorID
{
    /// <summary>
    /// Zero is the default value of this enum, so an uninitialized result reads as CD rather than
    /// Success.
    /// </summary>
    ENUM_CommonErrorID_CD = 0,
    ENUM_CommonErrorID_Success = 1,
    ENUM_CommonErrorID_GetRoleFail = 10,
    ENUM_CommonErrorID_GetGuildFail = 11,
    ENUM_CommonErrorID_GetMemberFail = 12,
    ENUM_CommonErrorID_GetCitizenFail = 13,

    /// <summary>
    /// Codes are grouped by range: the 10s for lookups, 40 and the 50s for saving or deleting, and
    /// 100 upward for guild-only cases.
    /// </summary>
    ENUM_CommonErrorID_SaveMapFail = 40,
    ENUM_CommonErrorID_SaveDBFail = 50,
    ENUM_CommonErrorID_DeleteDBFail = 51,
    ENUM_CommonErrorID_Guild_NoApplyForJoinList = 100,	//没有申请列表
    ENUM_CommonErrorID_Guild_PlayerNoApply = 101,	//玩家申请失效
    ENUM_CommonErrorID_Guild_GetCombatHistoryFail = 102,//战报获取失败
    ENUM_CommonErrorID_Guild_HasBeenShareCombat = 103,	//战报已经分享
    /// <summary>
    /// Max sits one above the highest code.
    /// </summary>
    ENUM_CommonErrorID_Max = 104,
}
