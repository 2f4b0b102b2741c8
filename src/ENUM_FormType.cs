//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_FormType
{
    /// <summary>
    /// Ground is 0, Air 1 and All 2, counting up in declaration order.
    /// </summary>
    ENUM_FormType_Ground = 0,
    ENUM_FormType_Air,
    ENUM_FormType_All,
}
