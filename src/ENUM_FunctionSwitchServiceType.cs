//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// FunctionSwitch table GUIDs; the IM gacha progress ones follow Gacha_IMProgress_1 by gacha level.
/// </summary>
public enum ENUM_FunctionSwitchServiceType
{
    ENUM_FSService_Gacha_IMProgress_1 = 100,
}
