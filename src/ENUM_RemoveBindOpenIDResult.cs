//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_RemoveBindOpenIDResult
{
    ENUM_RemoveBindOpenIDRs_Null = 0,

    /// <summary>
    /// Success is implicit and takes 1, right after Null.
    /// </summary>
    ENUM_RemoveBindOpenIDRs_Success,

    ENUM_RemoveBindOpenIDRs_AccountNotBinded = 10,
    ENUM_RemoveBindOpenIDRs_BindedError = 11,

    /// <summary>
    /// Max follows BindedError at 11 and so equals 12.
    /// </summary>
    ENUM_RemoveBindOpenIDRs_Max
};
