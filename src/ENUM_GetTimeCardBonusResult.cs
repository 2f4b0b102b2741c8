/// <summary>
/// Result codes for claiming a time card bonus: zero is unset, one is success, the 10s are lookup
/// and gift box failures, and 20 is shutdown.
/// </summary>
public enum ENUM_GetTimeCardBonusResult
{
    ENUM_GetTimeCardBonusRs_NULL = 0,
    ENUM_GetTimeCardBonusRs_Success = 1,
    ENUM_GetTimeCardBonusRs_GetRoleFail = 10,
    ENUM_GetTimeCardBonusRs_GetItemTmpFail = 11,
    ENUM_GetTimeCardBonusRs_GetGiftBoxTmpFail = 12,
    ENUM_GetTimeCardBonusRs_CheckGiftBoxTmpFail = 13,
    ENUM_GetTimeCardBonusRs_CheckStateFail = 14,
    ENUM_GetTimeCardBonusRs_OpenGiftBoxFail = 15,

    ENUM_GetTimeCardBonusRs_SysShutdown = 20,

    ENUM_GetTimeCardBonusRs_Max
}
