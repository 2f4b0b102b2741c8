/// <summary>
/// 連線的伺服器類型
/// </summary>
public enum ConnectServerType
{
	None = 0,
	PolicyServer,
	GameServer,
	ChatServer,
}
