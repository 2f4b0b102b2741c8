//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_CompleteAchievementResult
{
    /// <summary>
    /// Only success is named, at 1; the default value 0 matches no member.
    /// </summary>
    ENUM_CompleteAchievementRs_Success = 1,
}
