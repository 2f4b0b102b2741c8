//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// JSONPG_StoC_PvpChart iType.
/// </summary>
public enum ENUM_PvpChart
{
    /// <summary>
    /// Normal is 0 and is the only iType value this enum names.
    /// </summary>
    ENUM_PvpChart_Normal = 0,
}
