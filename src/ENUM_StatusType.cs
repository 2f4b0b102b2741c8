//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_StatusType
{
    /// <summary>
    /// HP is 0 through Soul at 4, and Max at 5 is the count.
    /// </summary>
    HP = 0,
    Attack,
    Defense,
    Gold,
    Soul,
    Max
}
