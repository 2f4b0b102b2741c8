//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_ItemMallBuyResult
{
    /// <summary>
    /// Success is 1; the gate server codes start separately at 100.
    /// </summary>
    ENUM_ItemMallBuyRs_Success = 1,

    //Gate Server
    ENUM_ItemMallBuyRs_CombatSysShutdown = 100,
    /// <summary>
    /// CombatSysReset is 101, right after CombatSysShutdown at 100.
    /// </summary>
    ENUM_ItemMallBuyRs_CombatSysReset = 101,
}
