//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// User guide record GUIDs (0 to 63, a bit in the user guide flags).
/// </summary>
public enum E_USERGUIDE_TYPE
{
    ENUM_USERGUIDE_TYPE_PVP2 = 50,
    ENUM_USERGUIDE_TYPE_SHOW_FANFAGE,
    ENUM_USERGUIDE_TYPE_SHOW_RATE_US,
    ENUM_USERGUIDE_TYPE_RESOURCE_SPACE_NOT_ENOUGH,
}
