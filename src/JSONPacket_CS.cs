/// <summary>
/// Message payload classes, each with public data fields and a PKID preset to a distinct number
/// (20, 22 to 26) naming the message kind. Payloads carry a command string, a time integer, a
/// message type enum with text or integer arguments, or a role's ID, name, send time and content.
/// </summary>
public class JSONPG_CtoS_GMCommand
{
    public string CMCommand;

    public int PKID = 20;
}

public class JSONPG_CtoS_GetServerNowTime
{
    public int PKID = 22;
}

public class JSONPG_StoC_ServerNowTime
{
    public int iNowTime;
    public int PKID = 23;
}

public class JSONPG_StoC_SystemMsg
{
    public ENUM_SystemMsgType emType;
    public string SystemMsg;
    public int PKID = 24;
}

public class JSONPG_StoC_FixSystemMsg
{
    public ENUM_FixSystemMsgType emType;
    public string str1;
    public string str2;
    public string str3;

    public int iArgu1;
    public int iArgu2;
    public int iArgu3;

    public int PKID = 25;
}

public class JSONPG_StoC_ZoneMsg
{
    public int iRoleDBID;
    public string strRoleName;
    public string SendTime;
    public string strContent;
    public int PKID = 26; // Zone世界相關聊天訊息
}
