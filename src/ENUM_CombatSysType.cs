//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_CombatSysType
{
    /// <summary>
    /// Pvp is 0 and therefore the default; Pve is 1 and Event is 2.
    /// </summary>
    ENUM_CombatSys_Pvp = 0,
    ENUM_CombatSys_Pve,
    ENUM_CombatSys_Event,
}
