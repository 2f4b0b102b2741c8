/*
 * Handles the two ping exchanges with the server. When the server sends JSONPG_StoC_Ping carrying
 * an AuthCode, the handler echoes that code back through PingBack. PingServer sends a client time
 * value, and when JSONPG_StoC_PingCheckBack arrives, GUIPingCheck is notified through ServerBack.
 * Neither send path shows the wait dialog.
 */
using UnityEngine;
using GameFramework;

/// <summary>
/// 網路連線反應時間PingBack 與 網路連線反應時間測量 相關功能 処理Server端回應與送出需求
/// </summary>
public class JsonSlot_PingCheck : BaseHandler
{
    public JsonSlot_PingCheck(NetGameApplication gameApplication)
        :	base( gameApplication )
    {
    }

    protected override void initServerHandler()
    {
        registerServerListener(PacketID.ENUM_JSONPG_StoC_Ping          , typeof(JSONPG_StoC_Ping            ) , new VeldavelServerService.ReceivedDataDelegate(_JSONPG_StoC_Ping            ));           
        registerServerListener(PacketID.ENUM_JSONPG_StoC_PingCheckBack , typeof(JSONPG_StoC_PingCheckBack   ) , new VeldavelServerService.ReceivedDataDelegate(_JSONPG_StoC_PingCheckBack   ));        
    }

    /// <summary>
    /// [JSONPG_StoC_Ping] 與Server Ping_從Server開始
    /// </summary>
    private void _JSONPG_StoC_Ping( object data ) 
    {
        JSONPG_StoC_Ping jsonOB = data as JSONPG_StoC_Ping;
        
        // 取得AuthCode時回應PingBack
        if(jsonOB.AuthCode != null && jsonOB.AuthCode.Length > 0)
        {
            // Reached only for a non-null, non-empty AuthCode. Otherwise the server's ping gets no
            // reply.
            PingBack(jsonOB.AuthCode);
        }
    }

    /// <summary>
    /// [JSONPG_StoC_PingCheckBack] 回到Client後，回傳網路反應時間 
    /// </summary>
    private void _JSONPG_StoC_PingCheckBack( object data ) 
    {
        JSONPG_StoC_PingCheckBack jsonOB = data as JSONPG_StoC_PingCheckBack;

        // The returned PingTime is not read here. GUIPingCheck is only told that a reply came
        // back.
        GUIPingCheck.instance.ServerBack();
    }

    /// <summary>
    /// [Client端需求]PingBack
    /// </summary>
    static public void PingBack(string AuthCode)
    {
        JSONPG_CtoS_PingBack req = new JSONPG_CtoS_PingBack();
        
        req.AuthCode = AuthCode;                        // 取得AuthCode時回應PingBack

        // Sent with no local checks and no wait dialog.
        VeldavelServerService.send(req);
    }
    
    /// <summary>
    /// [JSONPG_CtoS_PingCheck]Client端送出Ping確認
    /// </summary>
    static public void PingServer(float PingTime)
    {
        JSONPG_CtoS_PingCheck req = new JSONPG_CtoS_PingCheck();

        req.PingTime = PingTime;                        // 送出Client端初始時間
        
        // Fire-and-forget: the method returns without waiting for the reply.
        VeldavelServerService.send(req);
    }
}
