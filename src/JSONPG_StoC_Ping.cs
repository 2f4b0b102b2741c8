/// <summary>
/// 與Server Ping封包(S)
/// </summary>
public class JSONPG_StoC_Ping
{
    /// <summary>
    /// Sent by the server; a non-empty auth code in it must be echoed back in a PingBack.
    /// </summary>
    public int PKID = 30;

    public string AuthCode;                 // PingBack用密碼
}
