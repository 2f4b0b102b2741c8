//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_GodPowerUpgradeCancelResult
{
    /// <summary>
    /// Success is 1 and no other result is declared, so failure codes remain plain numbers.
    /// </summary>
    ENUM_GodPowerUpgradeCancelRs_Success = 1,
}
