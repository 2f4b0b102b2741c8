//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_GetLoginBonusResult
{
    /// <summary>
    /// Success is 1; failure codes start at 10, leaving 2 to 9 unnamed.
    /// </summary>
    ENUM_GetLoginBonusRs_Success = 1,
    ENUM_GetLoginBonusRs_ProgressError = 10,
}
