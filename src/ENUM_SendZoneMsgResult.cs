/// <summary>
/// Success is 1, failures are 10 and 11, and Max is 12.
/// </summary>
public enum ENUM_SendZoneMsgResult
{
    ENUM_SendZoneMsgRs_NULL = 0,

    ENUM_SendZoneMsgRs_Success = 1,

    ENUM_SendZoneMsgRs_GetRoleFail = 10,
    ENUM_SendZoneMsgRs_ChargeFail = 11,

    ENUM_SendZoneMsgRs_Max
};
