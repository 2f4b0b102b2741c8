//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_ResourceIconAnimateType
{
    /// <summary>
    /// Type_1 is 0, so each suffix is one more than its value.
    /// </summary>
    ENUM_ResourceIconAnimateType_1 = 0,
    ENUM_ResourceIconAnimateType_2,
    ENUM_ResourceIconAnimateType_3,
    /// <summary>
    /// Max is 3, the count.
    /// </summary>
    ENUM_ResourceIconAnimateType_Max,
};
