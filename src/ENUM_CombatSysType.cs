//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_CombatSysType
{
    ENUM_CombatSys_Pve = 0,
    ENUM_CombatSys_Pvp,
    ENUM_CombatSys_Event,
}
