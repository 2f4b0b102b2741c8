//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_MissileType
{
    /// <summary>
    /// Piercing is 0; Cross, Chain and Donuts follow as 1, 2 and 3.
    /// </summary>
    ENUM_MissileType_Piercing = 0,
    ENUM_MissileType_Cross,
    ENUM_MissileType_Chain,
    ENUM_MissileType_Donuts,
}
