//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_TouchTargetIndex
{
    /// <summary>
    /// ItSelf is 0, Bottom 1 and Top 2, counting up in declaration order.
    /// </summary>
    ENUM_TouchTargetIndex_ItSelf = 0,
    ENUM_TouchTargetIndex_Bottom,
    ENUM_TouchTargetIndex_Top,
}
