//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_StartPveGameResult
{
    /// <summary>
    /// NULL is 0, the default value, and Success is 1.
    /// </summary>
    ENUM_StartPveGameRs_NULL = 0,
    ENUM_StartPveGameRs_Success = 1,

    /// <summary>
    /// Failures run 10 to 17 without gaps.
    /// </summary>
    ENUM_StartPveGameRs_GetRoleFail = 10,
    ENUM_StartPveGameRs_ArgumentError = 11,
    ENUM_StartPveGameRs_GameStateError = 12,
    ENUM_StartPveGameRs_GetTemplateFail = 13,
    ENUM_StartPveGameRs_GetPveLevelDataFail = 14,
    ENUM_StartPveGameRs_LoadPveRoleFail = 15,
    ENUM_StartPveGameRs_ConditionFail = 16,
    ENUM_StartPveGameRs_ChargeFail = 17,

    //Gate Server:
    ENUM_StartPveGameRs_SysShutdown = 100,
    ENUM_StartPveGameRs_SysReset = 101,

    /// <summary>
    /// NotInOpenTime at 110 stands outside the gate server pair of 100 and 101.
    /// </summary>
    ENUM_StartPveGameRs_NotInOpenTime = 110,

    /// <summary>
    /// Max follows NotInOpenTime and so is 111.
    /// </summary>
    ENUM_StartPveGameRs_Max
};
