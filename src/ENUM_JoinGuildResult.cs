//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_JoinGuildResult
{
    /// <summary>
    /// Success is 1; failures come in triples from 10, each a plain code followed by its CS and TG
    /// forms.
    /// </summary>
    ENUM_JoinGuildRs_Success = 1,
    ENUM_JoinGuildRs_GuildFull = 10,
    ENUM_JoinGuildRs_CS_GuildFull = 11,
    ENUM_JoinGuildRs_TG_GuildFull = 12,
    ENUM_JoinGuildRs_GuildNotOpen = 13,
    ENUM_JoinGuildRs_CS_GuildNotOpen = 14,
    ENUM_JoinGuildRs_TG_GuildNotOpen = 15,
    /// <summary>
    /// CheckQuilityFail starts the last triple at 16, with CS at 17 and TG at 18.
    /// </summary>
    ENUM_JoinGuildRs_CheckQuilityFail = 16,
    ENUM_JoinGuildRs_CS_CheckQuilityFail = 17,
    ENUM_JoinGuildRs_TG_CheckQuilityFail = 18,
}
