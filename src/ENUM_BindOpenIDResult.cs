//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_BindOpenIDResult
{
    /// <summary>
    /// Success is 1 and OpenIDUsed is 10; no other code has a name in this enum.
    /// </summary>
    ENUM_BindOpenIDRs_Success = 1,
    ENUM_BindOpenIDRs_OpenIDUsed = 10,
}
