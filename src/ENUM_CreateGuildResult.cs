//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_CreateGuildResult
{
    /// <summary>
    /// Success is 1, GuildFull is 10 and GuildNameError is 11; other codes are unnamed.
    /// </summary>
    ENUM_CreateGuildRs_Success = 1,
    ENUM_CreateGuildRs_CS_GuildFull = 10,
    ENUM_CreateGuildRs_CS_GuildNameError = 11,
}
