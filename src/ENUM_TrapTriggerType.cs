//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_TrapTriggerType
{
    /// <summary>
    /// Values are implicit: Interval is 0 and Touch_CD is 1, with no Max member.
    /// </summary>
    ENUM_TrapTriggerType_Interval,   //interval
    ENUM_TrapTriggerType_Touch_CD,    //touchtime
};
