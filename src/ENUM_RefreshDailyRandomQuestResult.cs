//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_RefreshDailyRandomQuestResult
{
    /// <summary>
    /// NULL is 0, the default value, and Success is 1.
    /// </summary>
    ENUM_RefreshDRQuestRs_NULL = 0,
    ENUM_RefreshDRQuestRs_Success = 1,

    // Sec:
    ENUM_RefreshDRQuestRs_GetRoleFail = 10,
    /// <summary>
    /// Failures count up from GetRoleFail at 10 without gaps to GiveQuestFail at 15.
    /// </summary>
    ENUM_RefreshDRQuestRs_GetQuestDataFail = 11,
    ENUM_RefreshDRQuestRs_GetTemplateFail = 12,
    ENUM_RefreshDRQuestRs_TypeError = 13,
    ENUM_RefreshDRQuestRs_AlreadyRefresh = 14,
    ENUM_RefreshDRQuestRs_GiveQuestFail = 15,

    /// <summary>
    /// Max is 16, one past GiveQuestFail.
    /// </summary>
    ENUM_RefreshDRQuestRs_Max
};
