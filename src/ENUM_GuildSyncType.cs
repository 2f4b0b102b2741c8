//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Guild value synced by GuildSync_Value / GuildSync_String, in the order GuildSystem handles them.
/// </summary>
public enum ENUM_GuildSyncType
{
    ENUM_GuildSyncType_ChiefRoleDBID = 1,
    ENUM_GuildSyncType_MemberSize,
    ENUM_GuildSyncType_GuildFlag,
    ENUM_GuildSyncType_Icon1,
    ENUM_GuildSyncType_Icon2,
    ENUM_GuildSyncType_Icon3,
    ENUM_GuildSyncType_JoinLimit_PvpExp,
    ENUM_GuildSyncType_Lv,
    ENUM_GuildSyncType_Score,
    ENUM_GuildSyncType_Power,
    ENUM_GuildSyncType_Exp,
    ENUM_GuildSyncType_ChipA,

    // 成員
    ENUM_GuildSyncType_MemberTitle,
    ENUM_GuildSyncType_McBonus_Got,
    ENUM_GuildSyncType_McBonus_Can,

    // 字串 (GuildSync_String)
    ENUM_GuildSyncType_ChiefRoleName,
    ENUM_GuildSyncType_Slogan,
}
