//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_RefreshPvpRivalListResult
{
    /// <summary>
    /// NULL is 0, the default value.
    /// </summary>
    ENUM_RefreshPvpRivalListRs_NULL = 0,

    ENUM_RefreshPvpRivalListRs_Success = 1,

    // Sec:
    ENUM_RefreshPvpRivalListRs_GetRoleFail = 10,
    /// <summary>
    /// Failures run from 10 to 13, and gate server codes start at 100.
    /// </summary>
    ENUM_RefreshPvpRivalListRs_ParamError = 11,
    ENUM_RefreshPvpRivalListRs_CheckCountFail = 12,
    ENUM_RefreshPvpRivalListRs_GetRivalFail = 13,

    // Gate Server:
    ENUM_RefreshPvpRivalListRs_SysShutdown = 100,
    ENUM_RefreshPvpRivalListRs_SysReset = 101,

    /// <summary>
    /// Max follows SysReset, so it is 102, not the count of codes.
    /// </summary>
    ENUM_RefreshPvpRivalListRs_Max
};
