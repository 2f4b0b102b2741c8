/// <summary>
/// Result codes for claiming a slot bonus, with zero as an unset default, one as success, and
/// failures numbered from ten.
/// </summary>
public enum ENUM_GetSlotBonusResult
{
    ENUM_GetSlotBonusRs_NULL = 0,
    ENUM_GetSlotBonusRs_Success = 1,
    ENUM_GetSlotBonusRs_GetRoleFail = 10,
    ENUM_GetSlotBonusRs_ArgumentError = 11,
    ENUM_GetSlotBonusRs_StateError = 12,
    ENUM_GetSlotBonusRs_GiveRewardFail = 13,
    ENUM_GetSlotBonusRs_NotEnoughIMMoney = 14,
    ENUM_GetSlotBonusRs_ProgressError = 100,

    ENUM_GetSlotBonusRs_Max
}
