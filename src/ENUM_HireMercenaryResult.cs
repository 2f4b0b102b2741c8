//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_HireMercenaryResult
{
    /// <summary>
    /// Success is 1; FeeError is 10, the only failure code named here.
    /// </summary>
    ENUM_HireMercenaryRs_Success = 1,
    ENUM_HireMercenaryRs_FeeError = 10,
}
