//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_MailType
{
    /// <summary>
    /// Sys_SerialReward is 1, so Sys_ReparationIAP follows at 2 and no mail type is 0.
    /// </summary>
    ENUM_MailType_Sys_SerialReward = 1,
    ENUM_MailType_Sys_ReparationIAP,
}
