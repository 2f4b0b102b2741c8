//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_GetMailAttachmentResult
{
    /// <summary>
    /// Success is 1; failures run 10 to 13 (GetRoleFail, ParamError, NoAttachment,
    /// GetAttachmentFail), each value set explicitly.
    /// </summary>
    ENUM_GetMailAttachmentRs_Success = 1,
    ENUM_GetMailAttachmentRs_GetRoleFail = 10,
    ENUM_GetMailAttachmentRs_ParamError = 11,
    ENUM_GetMailAttachmentRs_NoAttachment = 12,
    ENUM_GetMailAttachmentRs_GetAttachmentFail = 13,
}
