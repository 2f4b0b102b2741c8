//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_FindGuildResult
{
    /// <summary>
    /// Success is 1 and failure codes start at 10; GuildNotExist_CS is the only failure named here.
    /// </summary>
    ENUM_FindGuildRs_Success = 1,
    ENUM_FindGuildRs_GuildNotExist_CS = 10,
}
