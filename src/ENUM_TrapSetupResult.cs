//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_TrapSetupResult
{
    /// <summary>
    /// NULL is 0, the default, and Success is 1.
    /// </summary>
    ENUM_TrapSetupRs_NULL = 0,
    ENUM_TrapSetupRs_Success = 1,

    // Sec:
    ENUM_TrapSetupRs_GetRoleFail = 10,
    /// <summary>
    /// Failures follow GetRoleFail at 10 and end at GetRoadDataFail, which is 13.
    /// </summary>
    ENUM_TrapSetupRs_ArgumentError = 11,
    ENUM_TrapSetupRs_GetTrapDataFail = 12,
    ENUM_TrapSetupRs_GetRoadDataFail = 13,

    /// <summary>
    /// Max is 14.
    /// </summary>
    ENUM_TrapSetupRs_Max
};
