//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_RetrieveAccount_Result
{
    /// <summary>
    /// NULL is 0, the default value, and Success is 1.
    /// </summary>
    ENUM_RetrieveAccount_NULL = 0,
    ENUM_RetrieveAccount_Success = 1,

    /// <summary>
    /// Checks fail at 10 to 14, while RetrieveFail sits apart at 20.
    /// </summary>
    ENUM_RetrieveAccount_GetClientFail = 10,
    ENUM_RetrieveAccount_CheckFrequentlyFail = 11,  // 時間未超過限制
    ENUM_RetrieveAccount_OpenIDError = 12,
    ENUM_RetrieveAccount_TypeError = 13,
    ENUM_RetrieveAccount_RetrieveRoleInfoFail = 14,

    ENUM_RetrieveAccount_RetrieveFail = 20,

    /// <summary>
    /// Max follows RetrieveFail and so equals 21.
    /// </summary>
    ENUM_RetrieveAccount_Max
};
