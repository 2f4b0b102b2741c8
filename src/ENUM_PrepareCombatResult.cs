/// <summary>
/// Holds two enums: combat preparation modes numbered implicitly from NULL at 0 to GM at 4, and
/// result codes in which 1 is success, 10 to 16 and 20 to 25 are failures, 100 and 101 are gate
/// server codes, and 110 to 122 cover revenge and rival failures.
/// </summary>
public enum ENUM_PrepareCombatMode
{
    ENUM_PrepareCombatMode_NULL,
    ENUM_PrepareCombatMode_Normal,
    ENUM_PrepareCombatMode_Practice,
    ENUM_PrepareCombatMode_Revenge,

    ENUM_PrepareCombatMode_GM,

}

public enum ENUM_PrepareCombatResult
{
    ENUM_PrepareCombatRs_NULL = 0,
    ENUM_PrepareCombatRs_Success = 1,

    ENUM_PrepareCombatRs_GetRoleFail = 10,
    ENUM_PrepareCombatRs_ArgumentError = 11,
    ENUM_PrepareCombatRs_GameStateError = 12,
    ENUM_PrepareCombatRs_ChargeFail = 13,
    /// <summary>
    /// PracticeFail is 15 but is listed before NormalFail at 14; the explicit values mean line
    /// order does not change either number.
    /// </summary>
    ENUM_PrepareCombatRs_PracticeFail = 15,
    ENUM_PrepareCombatRs_NormalFail = 14,
    ENUM_PrepareCombatRs_FindRivalFail = 16,

    ENUM_PrepareCombatRs_Sec_GetSimpleDataFail = 20,
    ENUM_PrepareCombatRs_Sec_RivalDBIDError = 21,
    ENUM_PrepareCombatRs_Sec_BuildingDataError = 22,
    ENUM_PrepareCombatRs_Sec_GetPvpRivalDataFail = 23,
    ENUM_PrepareCombatRs_Sec_SetCombatDataFail = 24,
    ENUM_PrepareCombatRs_Sec_CombatDataExist = 25,

    //Gate Server
    ENUM_PrepareCombatRs_SysShutdown = 100,
    ENUM_PrepareCombatRs_SysReset = 101,

    ENUM_PrepareCombatRs_RevengeFail = 110,
    ENUM_PrepareCombatRs_InvalidRival_Online = 111,
    ENUM_PrepareCombatRs_InvalidRival_BeAttack = 112,
    ENUM_PrepareCombatRs_InvalidRival_Protect = 113,

    ENUM_PrepareCombatRs_Sec_RivalMiss_Normal = 120,
    ENUM_PrepareCombatRs_Sec_RivalMiss_Revenge = 121,
    ENUM_PrepareCombatRs_Sec_LoadRivalRoleError = 122,
    /// <summary>
    /// Max follows LoadRivalRoleError and is 123.
    /// </summary>
    ENUM_PrepareCombatRs_Max,
};
