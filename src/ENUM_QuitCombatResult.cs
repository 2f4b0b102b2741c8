/// <summary>
/// NULL is 0 and Success is 1, failures are 10 and 11, and Max is 12.
/// </summary>
public enum ENUM_QuitCombatResult
{
    ENUM_QuitCombatRs_NULL = 0,
    ENUM_QuitCombatRs_Success = 1,

    ENUM_QuitCombatRs_GetRoleFail = 10,
    ENUM_QuitCombatRs_Fail = 11,

    ENUM_QuitCombatRs_Max,
};
