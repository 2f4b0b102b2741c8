/// <summary>
/// Null is 0 and Success is 1, failures run 10 to 12, and Max is 13.
/// </summary>
public enum ENUM_SetMercenaryPosResult
{
    ENUM_SetMercenaryPosRs_Null = 0,
    ENUM_SetMercenaryPosRs_Success = 1,

    ENUM_SetMercenaryPosRs_GetRoleFail = 10,
    ENUM_SetMercenaryPosRs_OrgPosError = 11,
    ENUM_SetMercenaryPosRs_NewPosError = 12,

    ENUM_SetMercenaryPosRs_Max
}
