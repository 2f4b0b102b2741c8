//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_GodPowerCreateCancelResult
{
    /// <summary>
    /// Success is 1; this enum declares no other result, so other codes stay unnamed.
    /// </summary>
    ENUM_GodPowerCreateCancelRs_Success = 1,
}
