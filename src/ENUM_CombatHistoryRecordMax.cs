//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Combat records kept per account (attack records are capped at 30).
/// </summary>
public enum ENUM_CombatHistoryRecordMax
{
    VAL = 30,
}
