//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_SummonType
{
    Soul = 0,
    Gem = 1,
    Ticket = 2,
    Max,
    /// <summary>
    /// MAX is an alias of Max, and both are 3, the count of summon kinds.
    /// </summary>
    MAX = Max
}
