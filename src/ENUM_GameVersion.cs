//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Game version of the build. Version 0 shows the debug lines in GUIOption, so Development is 0.
/// </summary>
public enum ENUM_GameVersion
{
    GameVersion_Development = 0,
    ENUM_GameVersion_Test,
    ENUM_GameVersion_Taiwan,
    ENUM_GameVersion_Australia,
}
