//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_OffenseTroopsState
{
    /// <summary>
    /// Values run 0 to 8 without explicit numbers, so inserting a member shifts every later one.
    /// Max equals the count, 9.
    /// </summary>
    ENUM_OffenseTroopsState_MoveToBuilding = 0,
    ENUM_OffenseTroopsState_AttackBuilding,
    ENUM_OffenseTroopsState_MoveToTargetTroops,
    ENUM_OffenseTroopsState_AttackTargetTroops,
    ENUM_OffenseTroopsState_SeekingPartner,
    ENUM_OffenseTroopsState_Stop,
    ENUM_OffenseTroopsState_Dead,
    ENUM_OffenseTroopsState_Polymorph, // 封存時使用
    ENUM_OffenseTroopsState_MoveToCombatCenter,
    ENUM_OffenseTroopsState_Max
};
