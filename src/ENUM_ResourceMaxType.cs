//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_ResourceMaxType
{
    /// <summary>
    /// Numbering starts at 2, so Citizen is 3 through Friend at 7, and 0, the default, names no
    /// member.
    /// </summary>
    ENUM_ResourceMax_Worker = 2,
    ENUM_ResourceMax_Citizen,
    ENUM_ResourceMax_Road,
    ENUM_ResourceMax_BarrackSize,
    ENUM_ResourceMax_BarrackStarLv,
    ENUM_ResourceMax_Friend
};
