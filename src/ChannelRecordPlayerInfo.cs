/// <summary>
/// Holds one player's channel record: names, platform ID, level, combat power, and guild emblem
/// parts plus guild name.
/// </summary>
public struct ChannelRecordPlayerInfo
{
    public string roleName; // 角色名字
    public string openID;   // 平台角色ID
    public int gameLv;      // 角色等级
    public int pvpExp;      // 角色战力

    public int guildIcon1;  // 角色工会的会徽ID。特别注意：如果角色没有公会，则这些值均是-1
    public int guildIcon2;
    public int guildIcon3;
    public string guildName;    // 角色工会的名字。特别注意：如果角色没有公会，名字是空字符串！
}
