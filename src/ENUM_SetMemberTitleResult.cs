/// <summary>
/// Null is 0 and Success is 1; failures run 10 to 16, from GetRoleFail to ElderFull, and Max is 17.
/// </summary>
public enum ENUM_SetMemberTitleResult
{
    ENUM_SetMemberTitleRs_Null = 0,
    ENUM_SetMemberTitleRs_Success = 1,

    ENUM_SetMemberTitleRs_GetRoleFail = 10,
    ENUM_SetMemberTitleRs_GetGuildFail = 11,
    ENUM_SetMemberTitleRs_GetMemberFail = 12,
    ENUM_SetMemberTitleRs_ArgumentError = 13,
    ENUM_SetMemberTitleRs_FromLvError = 14,
    ENUM_SetMemberTitleRs_TargetLvError = 15,
    ENUM_SetMemberTitleRs_ElderFull = 16,

    ENUM_SetMemberTitleRs_Max
};
