//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_ClearDebugMarkType
{
    /// <summary>
    /// All is 0, and the single marker kinds follow as 1 to 3.
    /// </summary>
    All = 0,
    DebugStarPoint,
    DebugEndPoint,
    DebugLocateMarker,
}
