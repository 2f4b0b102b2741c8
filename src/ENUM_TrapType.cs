//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_TrapType
{
    /// <summary>
    /// Values are implicit, Normal 0, Polymorph 1 and Banana 2, so member order fixes them.
    /// </summary>
    ENUM_TrapType_Normal,   //一般
    ENUM_TrapType_Polymorph,//變色龍
    ENUM_TrapType_Banana,   //香蕉皮
};
