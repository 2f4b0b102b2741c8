//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_PKTroopsState
{
    /// <summary>
    /// Explicit values 0 to 6 keep states stable. Max is 7, the count.
    /// </summary>
    ENUM_PKTroopsState_Seeking = 0,

    ENUM_PKTroopsState_MoveToTargetTroops = 1,
    ENUM_PKTroopsState_AttackTargetTroops = 2,

    ENUM_PKTroopsState_SeekingPartner = 3,

    ENUM_PKTroopsState_Pause = 4,

    ENUM_PKTroopsState_Dead = 5,

    ENUM_PKTroopsState_MoveToCombatCenter = 6,

    ENUM_PKTroopsState_Max
};
