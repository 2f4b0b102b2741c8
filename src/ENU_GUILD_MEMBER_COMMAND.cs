//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENU_GUILD_MEMBER_COMMAND
{
    /// <summary>
    /// SAME_TITLE is 0; the three title changes follow as 1, 2 and 3.
    /// </summary>
    SAME_TITLE = 0,
    ELDER_TO_MEMBER,
    CHIEF_TO_MEMBER,
    CHIEF_TO_ELDER,
}
