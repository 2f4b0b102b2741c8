/*
 * Server-to-client guild data packets that JsonSlot_Guild converts or forwards. Base, member and
 * message records carry times as strings, which the handlers replace with a fixed date when empty
 * and then parse with DateTime.Parse. Hire history, sync and simple-data packets go to the guild
 * or visit system mostly as received. Each class fixes its packet number in PKID.
 */
using GameFramework;

//以下为帮会功能相关的结构体和JsonSlot_Guild里用到的结构体尽量少。

public class JSONPG_StoC_GuildBaseData
{
    public int iWorldID;
    public int iGuildDBID;
    public uint uiGuildPublicID;
    public string strGuildName;
    public int iChiefRoleDBID;
    public string strChiefRoleName;
    /// <summary>
    /// Parsed into a DateTime; an empty string is first replaced with a fixed early date.
    /// </summary>
    public string CreateTime;
    public int iMemberSize;
    /// <summary>
    /// Expanded into S_GuildFlag by FlagConvertor.IntToBit.
    /// </summary>
    public int iGuildFlagValue;
    public string strSlogan;
    public int iIcon1;
    public int iIcon2;
    public int iIcon3;
    public int iJoinLimit_PvpExp;
	public int iLv;
	public int iScore;
	public int iPower;
	public int iExp;
	public int iChipA;
    public int PKID = 3100;
}

public class JSONPG_StoC_GuildMemberData
{
    /// <summary>
    /// The handler treats 0 as a full-list entry, 1 as a single-member update, and any other value
    /// as a removal of iRoleDBID.
    /// </summary>
    public int iType; //1:General 2:雇佣	
    public int iGuildDBID;
    public int iRoleDBID;
    public string strRoleName;
    public string strOpenID;
    /// <summary>
    /// JoinTime and LastLoginTime both get the empty-string default before parsing.
    /// </summary>
    public string JoinTime;
    public string LastLoginTime;
    public int iGameLv;
    public int iPvpExp;
    public Enum_MemberTitle emTitle;
    public int iScore;
    public int iMcBonus_Got; //公会雇佣：对象已拿取之奖励
    public int iMcBonus_Can;  //公会雇佣：对象可拿取之奖励
    public int iCitizenGUID; //佣兵	
    public int iTmpID;
    public int iNormalLV;
    public int iMaxHP;
    public int iAttack;
    public int iDefense;
    public int iQuility_MaxHP;
    public int iQuility_Attack;
    public int iQuility_Defense;
    public int PKID = 3101;
}

public class JSONPG_StoC_GuildMessageData
{
    public int iIndex;
    public int iRoleDBID;
    /// <summary>
    /// Gets the same empty-string default and parsing as the other time fields.
    /// </summary>
    public string CreateTime;
    public string strContent;
    public int PKID = 3102;
}

public class JSONPG_StoC_GuildHireHistory
{
    /// <summary>
    /// Fifty role-ID slots, dbid_0 through dbid_49, passed whole to SetHireHistory.
    /// </summary>
    public int dbid_0;
    public int dbid_1;
    public int dbid_2;
    public int dbid_3;
    public int dbid_4;
    public int dbid_5;
    public int dbid_6;
    public int dbid_7;
    public int dbid_8;
    public int dbid_9;
    public int dbid_10;
    public int dbid_11;
    public int dbid_12;
    public int dbid_13;
    public int dbid_14;
    public int dbid_15;
    public int dbid_16;
    public int dbid_17;
    public int dbid_18;
    public int dbid_19;
    public int dbid_20;
    public int dbid_21;
    public int dbid_22;
    public int dbid_23;
    public int dbid_24;
    public int dbid_25;
    public int dbid_26;
    public int dbid_27;
    public int dbid_28;
    public int dbid_29;
    public int dbid_30;
    public int dbid_31;
    public int dbid_32;
    public int dbid_33;
    public int dbid_34;
    public int dbid_35;
    public int dbid_36;
    public int dbid_37;
    public int dbid_38;
    public int dbid_39;
    public int dbid_40;
    public int dbid_41;
    public int dbid_42;
    public int dbid_43;
    public int dbid_44;
    public int dbid_45;
    public int dbid_46;
    public int dbid_47;
    public int dbid_48;
    public int dbid_49;
    public int PKID = 3103;
}

public class JSONPG_StoC_SendGuildDataDone
{
    public int PKID = 3109;
}

public class JSONPG_StoC_GuildSync_Value
{
    /// <summary>
    /// The whole packet goes unchanged to m_GuildSystem.SyncValueData.
    /// </summary>
    public ENUM_GuildSyncType emType;
    public int iTargetDBID;
    public int iValue;
    public float fValue;
    public string tValue;
    public int PKID = 3110;
}

public class JSONPG_StoC_GuildSync_String
{
    public ENUM_GuildSyncType emType;
    public string strValue;
    public int PKID = 3111;
}

public class JSONPG_StoC_NoticeMercenaryOut
{
    /// <summary>
    /// This role's name is looked up in the player's guild member list for the chat notice, and the
    /// player's claimable bonus rises by one.
    /// </summary>
    public int iRoleDBID;
    public int PKID = 3112;
}

public class JSONPG_StoC_GuildSimpleData
{
    /// <summary>
    /// Copied into the visit system only while its receive flag is set.
    /// </summary>
    public string strGuildName;
    public int iIcon1;
    public int iIcon2;
    public int iIcon3;
    public int PKID = 3113;
}
