/// <summary>
/// 取得Ping值封包(C)
/// </summary>
public class JSONPG_CtoS_PingCheck
{
    /// <summary>
    /// A client-started latency probe; the server sends back the time it was given.
    /// </summary>
    public int   PKID = 32;

    public float PingTime;        // Client要求離開Server的時間，用於判斷Server反應時間
}
