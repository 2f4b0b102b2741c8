/// <summary>
/// 設定檔中的伺服器設定，以及登入帳號與密碼(設定了就用它自動登入)
/// </summary>
public struct ServerSetting
{
	public string ServerURL;
	public int ServerPort;
	// 接收訊息的最大延遲(ms)
	public int Delay;
	public int Connect;
	public int WorldID;

	public string ID;
	public string Password;
}

/// <summary>
/// Policy Server (帳號登入伺服器) 的位址
/// </summary>
public class PolicyServerSetting
{
	public string ServerIP = string.Empty;
	public int ServerPort = 0;
}

/// <summary>
/// Web Server 的網址(公告、IAP 收據驗證)
/// </summary>
public class WebServerSetting
{
	public string ServerURL = string.Empty;
}
