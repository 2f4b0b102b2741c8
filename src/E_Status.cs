//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Rows of the GUISummonResult status panel; Num is the count.
/// </summary>
public enum E_Status
{
    HP = 0,
    DPS,
    DEF,
    MakeGold,
    MakeSP,
    Num,
}
