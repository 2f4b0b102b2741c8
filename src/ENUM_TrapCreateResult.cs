//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_TrapCreateResult
{
    /// <summary>
    /// NULL is 0, the default, and Success is 1.
    /// </summary>
    ENUM_TrapCreateRs_NULL = 0,
    ENUM_TrapCreateRs_Success = 1,

    // Sec:
    ENUM_TrapCreateRs_GetRoleFail = 10,
    /// <summary>
    /// Failure codes follow GetRoleFail at 10 one by one, up to ChargeFail at 17.
    /// </summary>
    ENUM_TrapCreateRs_GetTemplateFail = 11,
    ENUM_TrapCreateRs_CountLimit = 12,
    ENUM_TrapCreateRs_NotEnable = 13,
    ENUM_TrapCreateRs_CastleLvLimit = 14,
    ENUM_TrapCreateRs_GUIDError = 15,
    ENUM_TrapCreateRs_GetTrapDataFail = 16,
    ENUM_TrapCreateRs_ChargeFail = 17,

    /// <summary>
    /// Max is 18.
    /// </summary>
    ENUM_TrapCreateRs_Max
};
