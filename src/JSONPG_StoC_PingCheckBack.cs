/// <summary>
/// 取得Ping值封包(S)
/// </summary>
public class JSONPG_StoC_PingCheckBack
{
    /// <summary>
    /// The handler reacts to the packet arriving by calling GUIPingCheck.instance.ServerBack.
    /// </summary>
    public int                        PKID = 33;

    public float                      PingTime;      // Client要求離開Server的時間，用於判斷Server反應時間
}
