//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_TrapTriggerableUnit
{
    /// <summary>
    /// All is 0, then Ground is 1 and Air is 2, numbered implicitly.
    /// </summary>
    ENUM_TrapTriggerableUnit_All = 0,   //煙幕
    ENUM_TrapTriggerableUnit_Ground,    //狙擊
    ENUM_TrapTriggerableUnit_Air,       //對空
};
