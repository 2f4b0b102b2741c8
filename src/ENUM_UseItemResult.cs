/// <summary>
/// 使用道具失败原因
/// </summary>
public enum ENUM_UseItemResult
{
    /// <summary>
    /// NULL at zero is the default value, kept apart from Success at one.
    /// </summary>
    ENUM_UseItemRs_NULL = 0,
    ENUM_UseItemRs_Success = 1,
    ENUM_UseItemRs_GetRoleFail = 10,
    ENUM_UseItemRs_GetDataFail = 11,
    ENUM_UseItemRs_GetItemTmpFail = 12,
    ENUM_UseItemRs_UseFail = 13,

    /// <summary>
    /// The value 20 stands apart from the failure codes in the 10s.
    /// </summary>
    ENUM_UseItemRs_SysShutdown = 20,

    ENUM_UseItemRs_Max
}
