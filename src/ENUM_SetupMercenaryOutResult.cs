/// <summary>
/// Null is 0 and Success is 1, lookup failures for role, guild, member and citizen run 10 to 13,
/// and Max is 14.
/// </summary>
public enum ENUM_SetupMercenaryOutResult
{
    ENUM_SetupMCOutRs_Null = 0,
    ENUM_SetupMCOutRs_Success = 1,

    ENUM_SetupMCOutRs_GetRoleFail = 10,
    ENUM_SetupMCOutRs_GetGuildFail = 11,
    ENUM_SetupMCOutRs_GetMemberFail = 12,
    ENUM_SetupMCOutRs_GetCitizenFail = 13,

    ENUM_SetupMCOutRs_Max
}
