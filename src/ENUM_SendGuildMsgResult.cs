//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_SendGuildMsgResult
{
    /// <summary>
    /// Null is 0, the default, and Success is 1.
    /// </summary>
    ENUM_SendGuildMsgRs_Null = 0,
    ENUM_SendGuildMsgRs_Success = 1,
    /// <summary>
    /// Failure codes start at 10.
    /// </summary>
    ENUM_SendGuildMsgRs_GetRoleFail = 10,
    ENUM_SendGuildMsgRs_GetGuildFail = 11,
    ENUM_SendGuildMsgRs_AddMessageFail = 12,

    /// <summary>
    /// Max follows AddMessageFail at 12 and equals 13.
    /// </summary>
    ENUM_SendGuildMsgRs_Max
};
