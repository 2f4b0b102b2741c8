//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Same numbers as ENUM_COMBAT_HISTORY_TYPE.
/// </summary>
public enum ENUM_CombatHistoryType
{
    ENUM_CombatHistoryType_Defense = 2,
}
