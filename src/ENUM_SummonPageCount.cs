//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Pages of the soul summon list.
/// </summary>
public enum ENUM_SummonPageCount
{
    ENUM_SummonPageCount_SoulGify = 2,
}
