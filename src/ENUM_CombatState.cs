//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_CombatState
{
    /// <summary>
    /// States count from 0 in order: BattlePreview 0, BattleConfirm 1, OpenningBattle 2, Battling
    /// 3, Replaying 4 and End 5.
    /// </summary>
    ENUM_CombatState_BattlePreview = 0,
    ENUM_CombatState_BattleConfirm,
    ENUM_CombatState_OpenningBattle,
    ENUM_CombatState_Battling,
    ENUM_CombatState_Replaying,
    ENUM_CombatState_End,
}
