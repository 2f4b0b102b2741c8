//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_GetReplayResult
{
    /// <summary>
    /// Success is 1 and GetDataFail is 10, so failure codes start at ten.
    /// </summary>
    ENUM_GetReplayRs_Success = 1,
    ENUM_GetReplayRs_GetDataFail = 10,
}
