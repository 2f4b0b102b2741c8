/*
 * Guild data records: a set of boolean option flags, the guild's base profile, per-member and
 * per-message rows, and S_GuildData, which joins a base record with member and message lists. The
 * flag set has a reflection-based Init that clears every option.
 */
using System;
using System.Collections.Generic;

public class S_GuildFlag
{
   // 包括階級要求(起始階級是盟主，盟主可以做任何事和調降其他人階級；)
    // 1.加入設定(Member)
    public bool JoinOpen;//自動加入功能
    public bool option_2;

    // 2.局部資訊
    public bool Permanent;
    public bool option_3;
    // 3.村莊資訊
    public bool option_4;
    public bool option_5;
    public bool option_6;
    public bool option_7;
    public bool option_8;

    // 4.任務系統
    public bool option_9;
    public bool option_10;
    public bool option_11;
    public bool option_12;
    // 5.留言系統
    public bool option_13;
    public bool option_14;
    public bool option_15;
    public bool option_16;
    // 6.頻道系統
    public bool option_17;
    public bool option_18;
    public bool option_19;
    public bool option_20;
    // 7.其他
    public bool option_21;
    public bool option_22;
    public bool option_23;
    public bool option_24;
    public bool option_25;
    public bool option_26;
    public bool option_27;
    public bool option_28;
    public bool option_29;
    public bool option_30;
    public bool option_31;
    public bool option_32;
    /// <summary>
    /// New instances already have every flag false, so Init matters when an existing flag set is
    /// reused.
    /// </summary>
    public void Init()
    {
        // GetFields() returns the public fields, all of them bool here, so SetValue(this, false)
        // clears each one. A public field of another type would make SetValue throw
        // ArgumentException.
        foreach (var item in this.GetType().GetFields())
        {
            item.SetValue(this, false);
        }
    }
}

public class S_GuildBaseData
{
    public int worldID;
    public int guildDBID;//RoleID
    public uint guildPublicID;//顯示給外面的編號
    public string guildName;//Name
    public int chiefRoleDBID;
    public string chiefRoleName;
    public DateTime createTime;
    // 族群人數
    public int memberSize;
	// 族群宣言
	public string slogan;	
    // 族群旗幟
    public S_GuildFlag guildFlag = new S_GuildFlag();
	// 族群Icon
	public int icon1;
	public int icon2;
	public int icon3;
    // 族群開放加入限制 
    public int joinLimit_PvpExp;
	// 族群等級
	public int lv;
	// 族群科技升級分數
	public int score;
	// 族群戰力
	public int power;
	// 族群經驗
	public int exp;
	// 族群族群籌碼A(需大量捐贈族員奠基和解放市民累積)
	public int chipA;
}
public class S_GuildMemberData
{
    //基本公加資料
    public int roleDBID;//RoleDBID
    public string roleName;
    public string openID;   //還沒放資料庫
    public DateTime joinTime;
    public DateTime lastLoginTime;
    public int gameLv;
    public int pvpExp;

    //族群相關
    public Enum_MemberTitle title;
    // 貢獻分數 
    public int score;
    // 已獲得族群比例加乘
    public int mcBonus_Got;
    // 可獲得族群比例加乘(需累積score)
    public int mcBonus_Can;

    //關聯雇傭市民的外觀屬性
    public int citizenGUID;
    public int tmpID;
    //表格屬性
    public int normalLV;
    public int maxHP;
    public int attack;
    public int defense;
    //優良度屬性
    public int quility_MaxHP;
    public int quility_Attack;
    public int quility_Defense;
}
public class S_GuildMessageData
{
    public int roleDBID;
    public DateTime CreateTime;
    public string content;
}

public class S_GuildData
{
    private S_GuildBaseData baseData = new S_GuildBaseData();
    //List那邊用後來才刷新db的陣列方式
    public List<S_GuildMemberData> memberData = new List<S_GuildMemberData>();
    public List<S_GuildMessageData> messageData = new List<S_GuildMessageData>();
}
