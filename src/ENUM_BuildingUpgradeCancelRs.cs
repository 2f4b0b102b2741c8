//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_BuildingUpgradeCancelRs
{
    /// <summary>
    /// Only success is named, at 1; the default value 0 matches no member.
    /// </summary>
    ENUM_BuildingUpgradeCancelRs_Success = 1,
}
