//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_SetCitizenStaffLockResult
{
    /// <summary>
    /// NULL is 0, the default value, and Success is 1.
    /// </summary>
    ENUM_SetCitizenStaffLockRs_NULL = 0,
    ENUM_SetCitizenStaffLockRs_Success = 1,

    /// <summary>
    /// Failure codes start at 10.
    /// </summary>
    ENUM_SetCitizenStaffLockRs_GetRoleFail = 10,
    ENUM_SetCitizenStaffLockRs_ParamError = 11,

    /// <summary>
    /// Max follows ParamError at 11 and equals 12.
    /// </summary>
    ENUM_SetCitizenStaffLockRs_Max
};
