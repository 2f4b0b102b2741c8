//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_GetSerialRewardResult
{
    /// <summary>
    /// Success is 1; failure codes 10 to 16 are each set explicitly, so reordering members leaves
    /// every value unchanged.
    /// </summary>
    ENUM_GetSerialRewardRs_Success = 1,
    ENUM_GetSerialRewardRs_GetRoleFail = 10,
    ENUM_GetSerialRewardRs_SerialError = 11,
    ENUM_GetSerialRewardRs_QueryError = 12,
    ENUM_GetSerialRewardRs_GiftBoxIDNotExist = 13,
    ENUM_GetSerialRewardRs_UpdateDBFail = 14,
    ENUM_GetSerialRewardRs_AddMailFail = 15,
    ENUM_GetSerialRewardRs_SerialNotExist = 16,
    /// <summary>
    /// HasReceived is 17 and GroupHasReceived 18, two distinct failure codes ending the list.
    /// </summary>
    ENUM_GetSerialRewardRs_HasReceived = 17,
    ENUM_GetSerialRewardRs_GroupHasReceived = 18,
}
