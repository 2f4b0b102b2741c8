//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_DotType
{
    /// <summary>
    /// Real is 0; Area, RealScale and AreaScale follow as 1, 2 and 3 in declaration order.
    /// </summary>
    ENUM_DotType_Real = 0,
    ENUM_DotType_Area,
    ENUM_DotType_RealScale,
    ENUM_DotType_AreaScale,
}
