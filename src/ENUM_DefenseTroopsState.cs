//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_DefenseTroopsState
{
    /// <summary>
    /// Seeking is 0 and so the default; each later state is one more, in the listed order.
    /// </summary>
    ENUM_DefenseTroopsState_Seeking = 0,
    ENUM_DefenseTroopsState_MoveToDeployPoint,
    ENUM_DefenseTroopsState_MoveToTargetTroops,
    ENUM_DefenseTroopsState_AttackTargetTroops,
    ENUM_DefenseTroopsState_SeekingPartner,
    ENUM_DefenseTroopsState_MoveToCombatCenter,
    ENUM_DefenseTroopsState_Pause,
    /// <summary>
    /// Dead is the last state, at 7.
    /// </summary>
    ENUM_DefenseTroopsState_Dead,
}
