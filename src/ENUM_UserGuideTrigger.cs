//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// User guide record GUIDs (0 to 63, a bit in the user guide flags).
/// </summary>
public enum ENUM_UserGuideTrigger
{
    ENUM_UserGuideTrigger_EventGoldOverflow = 54,
}
