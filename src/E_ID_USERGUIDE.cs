//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// UserGuide table IDs (GUIUserGuide.ShowUserGuide).
/// </summary>
public enum E_ID_USERGUIDE
{
    ENUM_ID_USERGUIDE_PVP2 = 1020,
}
