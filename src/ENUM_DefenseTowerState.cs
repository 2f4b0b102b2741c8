//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_DefenseTowerState
{
    /// <summary>
    /// Seeking is 0 and so the default; AttackTargetTroops is 1.
    /// </summary>
    ENUM_DefenseTowerState_Seeking = 0,
    ENUM_DefenseTowerState_AttackTargetTroops,
}
