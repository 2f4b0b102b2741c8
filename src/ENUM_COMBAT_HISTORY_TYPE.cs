//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Combat history type (RoleCombatHistory iType); attack is 1 as in a shared record.
/// </summary>
public enum ENUM_COMBAT_HISTORY_TYPE
{
    ATTACK = 1,
    DEFENCE = 2,
}
