//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_UserGuideType
{
    /// <summary>
    /// CheckFlag is 0; BuildingCompleted through FirstTimeFinishStage follow as 1 to 4.
    /// </summary>
    CheckFlag = 0,
    BuildingCompleted,
    FirstPreviewStage,
    FirstTimeEnterStage,
    FirstTimeFinishStage,
}
