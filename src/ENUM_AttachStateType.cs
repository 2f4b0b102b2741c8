//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Mail attachment state (S_MailData.attachState). A mail arrives Closed and is set to NotOpen.
/// </summary>
public enum ENUM_AttachStateType
{
    ENUM_AttachState_Closed = 0,
    ENUM_AttachState_NotOpen = 1,
}
