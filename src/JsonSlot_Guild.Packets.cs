/*
 * Plain data classes for the guild and mercenary protocol, each holding a PKID field set to its
 * packet number. The static methods of JsonSlot_Guild fill and send the requests (CtoS). Each
 * reply (StoC) takes the next number, such as 3000 and 3001, and carries an emResult code. The
 * matching handler turns that code into a success call or an error message. Several replies echo
 * request fields, such as a target role ID or a slot position, so the handler can act on them
 * without keeping request state.
 */
using GameFramework;

//以下是帮会相关的协议

public class JSONPG_CtoS_FindGuild
{
    public uint uiGuildPublicID;
    public int PKID = 3000;
}

public class JSONPG_StoC_FindGuildResult
{
    public ENUM_FindGuildResult emResult;
    public int iGuildDBID;
    public int PKID = 3001;
}

public class JSONPG_CtoS_GetGuildList
{
    public int PKID = 3002;
}

public class JSONPG_StoC_GetGuildListResult
{
    public ENUM_GetGuildListResult emResult;
    public int PKID = 3003;
}

public class JSONPG_CtoS_GetGuildMemberData
{
    public int iGuildDBID;
    public int PKID = 3004;
}

public class JSONPG_StoC_GetGuildMemberDataResult
{
    public ENUM_GetGuildMemberDataResult emResult;
    public int iGuildDBID;
    public int PKID = 3005;
}

public class JSONPG_CtoS_CreateGuild
{
    public string strGuildName;
    /// <summary>
    /// Packed from the S_GuildFlag struct by FlagConvertor.BitToInt in CreateGuild.
    /// </summary>
    public int iGuildFlagValue;
    public string strSlogan;
    public int iIcon1;
    public int iIcon2;
    public int iIcon3;
    public int iJoinLimit_PvpExp;//此会由于vip不同则会取不同的值
    public int PKID = 3020;
}

public class JSONPG_StoC_CreateGuildResult
{
    public ENUM_CreateGuildResult emResult;
    public int iGuildDBID;
    public int PKID = 3021;
}

public class JSONPG_CtoS_JoinGuild
{
    public int iGuildDBID;
    public int PKID = 3022;
}

public class JSONPG_StoC_JoinGuildResult
{
    public ENUM_JoinGuildResult emResult;
    public int iGuildDBID;
    public int PKID = 3023;
}

public class JSONPG_CtoS_LeaveGuild
{
    public int iTargetRoleDBID;//若此数值不为自己RoleDBID，则为"踢掉"功能，仅会长与副会长才作用
    public int PKID = 3024;
}

public class JSONPG_StoC_LeaveGuildResult
{
    public ENUM_LeaveGuildResult emResult;
    /// <summary>
    /// The result handler compares this with the player's own role ID to tell leaving the guild
    /// apart from removing another member.
    /// </summary>
    public int iTargetRoleDBID;
    public int PKID = 3025;
}

public class JSONPG_CtoS_DismissGuild
{
    public int PKID = 3026;
}

public class JSONPG_StoC_DismissGuildResult
{
    public ENUM_DismissGuildResult emResult;
    public int PKID = 3027;
}

public class JSONPG_CtoS_SetMemberTitle
{
    public int iTargetRoleDBID;
    public Enum_MemberTitle emTitle;
    public int PKID = 3028;
}

public class JSONPG_StoC_SetMemberTitleResult
{
    public ENUM_SetMemberTitleResult emResult;
    public int iTargetRoleDBID;
    public Enum_MemberTitle emTitle;
    public int PKID = 3029;
}

public class JSONPG_CtoS_ModifySetting
{
    public int iFlagValue;
    public string strSlogan;
    public int iIcon1;
    public int iIcon2;
    public int iIcon3;
    /// <summary>
    /// ModifySetting refuses values outside 0 to 99999 before sending.
    /// </summary>
    public int iJoinLimit_PvpExp;
    public int PKID = 3030;
}

public class JSONPG_StoC_ModifySettingResult
{
    public ENUM_ModifySettingResult emResult;
    public int PKID = 3031;
}

public class JSONPG_CtoS_SendGuildMsg
{
    public string strContent;
    public int PKID = 3032;
}

public class JSONPG_StoC_SendGuildMsgResult
{
    public ENUM_SendGuildMsgResult emResult;
    public int PKID = 3033;
}

public class JSONPG_CtoS_SetupMercenaryOut
{
    public int iGUID;
    public int PKID = 3050;
}

public class JSONPG_StoC_SetupMercenaryOutResult
{
    public ENUM_SetupMercenaryOutResult emResult;
    public int iGUID;
    public int PKID = 3051;
}


public class JSONPG_CtoS_HireMercenary
{
    public int iFromRoleDBID;
    public int iPos;
    /// <summary>
    /// Computed on the client by CalMercenaryFee in HireMercenary; zero or less is never sent.
    /// </summary>
    public int iFee;
    public int PKID = 3052;
}

public class JSONPG_StoC_HireMercenaryResult
{
    public ENUM_HireMercenaryResult emResult;
    /// <summary>
    /// On success this role ID is added to the hire history.
    /// </summary>
    public int iFromRoleDBID;
    /// <summary>
    /// On success the mercenary slot at this position is redrawn.
    /// </summary>
    public int iPos;
    public int PKID = 3053;
}

public class JSONPG_CtoS_SetMercenaryPos
{
    public int iOrgPos;
    public int iNewPos;
    public int PKID = 3054;
}

public class JSONPG_StoC_SetMercenaryPosResult
{
    public ENUM_SetMercenaryPosResult emResult;
    public int iOrgPos;
    public int iNewPos;
    public int PKID = 3055;
}

public class JSONPG_CtoS_GetMercenaryBonus
{
    public int PKID = 3056;
}

public class JSONPG_StoC_GetMercenaryBonusResult
{
    public ENUM_GetMercenaryBonusResult emResult;
    public int PKID = 3057;
}
