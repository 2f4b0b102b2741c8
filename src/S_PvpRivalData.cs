using UnityEngine;

/// <summary>
/// 對手列表使用結構（不存在資料庫中）
/// </summary>
public class S_PvpRivalData{
    /// <summary>
    /// A rivalRoleDBID of 0 means the rival is an NPC, so the player fields may be empty.
    /// </summary>
    public int rivalRoleDBID;   //對手的RoleDBID，若為0為NPC
    public string roleName;    //對手名稱
    public string openID;       //對手OpenID
    public string guildName;
    public int guildIcon1;
    public int guildIcon2;
    public int guildIcon3;
    public int resGold;
    public int resSP;
    public int gameLv;      //對手等級
    public int pvpExp;      //對手PVP Exp值
    public int attackTimes; //被攻擊次數
}
