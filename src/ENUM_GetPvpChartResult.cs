//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_GetPvpChartResult
{
    /// <summary>
    /// Success is 1, while the gate server's SysShutdown code uses 100, far above it.
    /// </summary>
    ENUM_GetPvpChartRs_Success = 1,

    //Gate Server
    ENUM_GetPvpChartRs_SysShutdown = 100,
}
