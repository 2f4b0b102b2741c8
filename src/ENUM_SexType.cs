//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_SexType
{
    /// <summary>
    /// Null is 0, the default; Male is 1 and Female is 2, and Max at 3 is one past the last.
    /// </summary>
    ENUM_SexType_Null = 0,
    ENUM_SexType_Male = 1,
    ENUM_SexType_Female = 2,
    ENUM_SexType_Max = 3
};
