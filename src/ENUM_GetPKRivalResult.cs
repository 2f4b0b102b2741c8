//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_GetPKRivalResult
{
    /// <summary>
    /// Success is 1; the gate server code SysShutdown is set apart at 100.
    /// </summary>
    ENUM_GetPKRivalRs_Success = 1,

    //Gate Server
    ENUM_GetPKRivalRs_SysShutdown = 100,
}
