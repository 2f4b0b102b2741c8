public enum ENUM_PrepareEventGameResult
{
	/// <summary>
	/// Failures run 10 to 19, the gate server uses 100 and 101, the time check is 110, and the
	/// start condition is 200.
	/// </summary>
	ENUM_PrepareEventGameRs_NULL = 0,
    ENUM_PrepareEventGameRs_Success = 1,

    ENUM_PrepareEventGameRs_GetRoleFail = 10,
    ENUM_PrepareEventGameRs_ArgumentError = 11,
    ENUM_PrepareEventGameRs_GameStateError = 12,
    ENUM_PrepareEventGameRs_GetTmpFail = 13,
    ENUM_PrepareEventGameRs_CheckProgressFail = 14,
    ENUM_PrepareEventGameRs_GetEventRoleFail = 15,
    ENUM_PrepareEventGameRs_ChargeFail = 16,
    ENUM_PrepareEventGameRs_SetCombatDataFail = 17,
    ENUM_PrepareEventGameRs_CombatDataExist = 18,
    ENUM_PrepareEventGameRs_FoodNotEnough = 19,

    // The failures before the game starts, GetRoleFail to FoodNotEnough, show their number.
    ENUM_PrepareEventGameRs_PreFailed = ENUM_PrepareEventGameRs_GetRoleFail,

    //Gate Server
    ENUM_PrepareEventGameRs_SysShutdown = 100,
    ENUM_PrepareEventGameRs_SysReset = 101,

    ENUM_PrepareEventGameRs_CheckTimeFail = 110,

    ENUM_PrepareEventGameRs_CheckStartCondFail = 200,

	/// <summary>
	/// Max is 201, one past CheckStartCondFail.
	/// </summary>
	ENUM_PrepareEventGameRs_Max
};
