/*
 * Sends friend add and delete requests and handles their replies. AddFriend and DelFriend build
 * request packets, send them through SwdServerService and return true straight away. The two
 * result handlers registered in initServerHandler only close the GUIWaitServerResponse overlay.
 * Request and reply numbers pair up: 900 with 901, and 902 with 903.
 */
using GameFramework;

//与朋友数据相关的封包定义，写在这里：



public class JSONPG_CtoS_AddFriend
{
    public string[] OpenIDs;
    public int PKID = 900;
}

public class JSONPG_StoC_AddFriendResult
{
    public ENUM_AddFriendResult emResult;
    public int PKID = 901;
}

public class JSONPG_CtoS_DelFriend
{
    public int iPos;
    public int PKID = 902;
}

public class JSONPG_StoC_DelFriendResult
{
    public ENUM_DelFriendResult emResult;
    /// <summary>
    /// Echoes the position that DelFriend sent in iPos.
    /// </summary>
    public int iPos;
    public int PKID = 903;
}

//与朋友非常相关的BattleEntry、GuildBattleEntry、聊天相关请自行移步到相关模块

public class JsonSlot_Friend : BaseHandler
{
    public JsonSlot_Friend(NetGameApplication gameApplication) : base(gameApplication)
    {
    }

    /// <summary>
    /// Binds each reply packet ID to the type its payload is read as and to the handler that
    /// receives it.
    /// </summary>
    protected override void initServerHandler()
    {
        registerServerListener(PacketID.ENUM_JSONPG_StoC_AddFriendResult, typeof(JSONPG_StoC_AddFriendResult), _JSONPG_StoC_AddFriendResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_DelFriendResult, typeof(JSONPG_StoC_DelFriendResult), _JSONPG_StoC_DelFriendResult);
    }

    void _JSONPG_StoC_AddFriendResult(object data)
    {
        JSONPG_StoC_AddFriendResult p1 = data as JSONPG_StoC_AddFriendResult;
        GUIWaitServerResponse.instance.CloseEX();
    }

    void _JSONPG_StoC_DelFriendResult(object data)
    {
        JSONPG_StoC_DelFriendResult p1 = data as JSONPG_StoC_DelFriendResult;
        GUIWaitServerResponse.instance.CloseEX();
    }



    #region 客户端调用的函数，用于触发网络收发

    public static bool AddFriend(string[] openIDs)
    {
        // The reply is handled later by _JSONPG_StoC_AddFriendResult, so the true returned here
        // means only that the packet was handed off.
        SwdServerService.send(new JSONPG_CtoS_AddFriend() { OpenIDs = openIDs});
        return true;
    }

    public static bool DelFriend(int pos)
    {
        SwdServerService.send(new JSONPG_CtoS_DelFriend() { iPos = pos });
        return true;
    }
    #endregion



}
