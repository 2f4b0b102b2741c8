//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_ResourceStep
{
    /// <summary>
    /// Steps 1 to 3 are explicit, and Max at 4 is one past the last step.
    /// </summary>
    DownLoadDBF = 1,
    InitDBF = 2,
    LoadUpdateResource = 3,
    Max = 4
}
