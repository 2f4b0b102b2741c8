/*
 * Friend entry: world, account and role IDs and openID, plus name, level, PVP experience, guild
 * name and three guild icon values.
 */
using UnityEngine;

public class S_FriendData 
{
    public int worldID;      //世界編號
    public int accountDBID;  //accountDBID
    public int roleDBID;     //roleDBID
    public string openID;     //facebook openID

    public string roleName;		//NOTE只能self query
    public int gameLv;

    public int pvpExp;

    public string guildName;
    public int guildIcon1;
    public int guildIcon2;
    public int guildIcon3;

    
}
