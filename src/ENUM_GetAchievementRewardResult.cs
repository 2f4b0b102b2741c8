//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_GetAchievementRewardResult
{
    /// <summary>
    /// Success is 1, so a zero result matches no member of this enum.
    /// </summary>
    ENUM_GetAchievementRewardRs_Success = 1,
}
