/// <summary>
/// 與Server Ping封包(C)
/// </summary>
public class JSONPG_CtoS_PingBack
{
    /// <summary>
    /// The client's reply to a server ping, carrying the auth code it received.
    /// </summary>
    public int        PKID = 31;

    public string        AuthCode;                 // PingBack用密碼
}
