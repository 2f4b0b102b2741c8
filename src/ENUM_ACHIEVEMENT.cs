//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Achievement GUIDs (Achievement table).
/// </summary>
public enum ENUM_ACHIEVEMENT
{
    Twins = 1,
    AllUnitLeveling,
    Signin,
    Invitefriend,
    Watchvideo,
}
