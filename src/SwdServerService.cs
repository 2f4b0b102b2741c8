/*
 * Provides the JSON transport for the game, chat and policy servers. The constructor creates the
 * three clients and fills the static fields (converter, listener table, clients) that the static
 * send methods and ReceiveServerDataHandler depend on, so it has to run before any of them.
 * Outgoing objects are serialized to JSON and sent as UTF-8 bytes. Incoming bytes are read as
 * UTF-8 and the "PKID" number is extracted with a regex. The listener registered for that ID then
 * deserializes the JSON into its type and receives the result.
 */
using System;
using System.Collections.Generic;
using GameFramework;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// JSON版的伺服器服務類別
/// </summary>
public class SwdServerService {
	private IMessageService m_MessageService;

	private class ServerMessageListener {		
		public ServerMessageListener( PacketID id,Type type,ReceivedDataDelegate handler ) {
			this.id			= id;			
			this.type		= type;
			this.handler	= handler;
		}
		public PacketID id {
			get;
			private set;
		}

		public Type type {
			get;
			private set;
		}

		public ReceivedDataDelegate handler {
			get;
			private set;
		}
	}

	public delegate void ReceivedDataDelegate( object data );

	/// <summary>
	/// Matches "PKID": followed directly by one or more digits. Whitespace after the colon would
	/// make the match fail.
	/// </summary>
	private const string ID_PATTERN = "\"PKID\":\\d{1,}";

	private const string END_STR = "\n\0";

	#region 變數宣告

	/// <summary>
	/// These are static so the static send methods can reach them, and each new instance of this
	/// service replaces them.
	/// </summary>
	private static GameClient		m_GameClient		= null;
	private static ChatClient		m_ChatClient		= null;
	private static PolicyClient		m_PolicyClient		= null;

	private static ConnectServerType m_CurrentServerType;
	
	// 轉換工具
	private static IConverter m_Covertor;
	private static bool m_IsShowJson;

		
	// 伺服器位址
	public string		hostName{ get;private set; }
	public int			port{ get;private set; }
           
	// 前端與後端命令的對應表
	private static Dictionary<PacketID,ServerMessageListener> m_Listeners;

	#endregion
	
	public SwdServerService( IMessageService messageService , IConverter covertor , bool isShowJson )
	{		
		m_MessageService= messageService;
		m_IsShowJson	= isShowJson;
		m_Covertor		= covertor;
		m_Listeners 	= new Dictionary<PacketID, ServerMessageListener>();

		m_GameClient	= new GameClient( m_MessageService );
		m_ChatClient	= new ChatClient( m_MessageService );
		m_PolicyClient	= new PolicyClient( m_MessageService );
	}	
	
	/// <summary>
	/// 註冊資訊監聽
	/// </summary>	
	public void registerListener( PacketID id , Type type , ReceivedDataDelegate handler )
	{
		// The first registration for an ID wins. Later ones only log a warning.
		if( m_Listeners.ContainsKey( id ) == true )
		{
			UnityEngine.Debug.LogWarning("封包編號已經註冊過:"+ id );
			return;
		}
		
		ServerMessageListener listener = new ServerMessageListener( id , type , handler );
		m_Listeners.Add( id , listener );		
	}

	/// <summary>
	/// 取得當前連線的伺服器類型
	/// </summary>
	/// <returns>
	/// The server type.
	/// </returns>
	public static ConnectServerType GetServerType()
	{
		return m_CurrentServerType;
	}

	#region Game Server
	public void SetGameServerConnectServerInfo( string hostName , int port , int delay )
	{
		// 設定可接收訊息的最大延遲時間
		m_GameClient.SetConnectServerInfo( "GameServer" , hostName , port , delay );		
	}
	public void SetGameServerNameAndPassword( string Name , string Password , string SID , int WorldID )
	{
		m_GameClient.SetNameAndPassword( Name , Password , SID , WorldID );
	}
	/// <summary>
	/// 連接伺服器
	/// </summary>	
	public void ConnectGameServer()
	{
		m_GameClient.Connect();
	}

	/// <summary>
	/// 斷開與伺服器的連線
	/// </summary>	
	public void DisconnectGameServer()
	{
		UnityEngine.Debug.Log("與Game Server斷線");
		m_GameClient.Disconnect();
	}
	public bool IsConnectToGameServer()
	{
		return m_GameClient.IsConnected();
	}

	
	public GameClient GetGameClient()
	{
		return m_GameClient;
	}

	/// <summary>
	/// Serializes with the shared converter and sends to the game server only. SendToCh and
	/// SendToPolicy do the same for the chat and policy clients.
	/// </summary>
	public static void send( object data )
	{
		// 轉換json
		string jsonStr = m_Covertor.serializeObject( data );
		
		byte[] result = System.Text.Encoding.UTF8.GetBytes( jsonStr );
		m_GameClient.Send( result );
	}
	#endregion
	
	#region Chat Server
	public void ConnectToChatServer( string hostName , int port )
	{
		m_ChatClient.SetConnectServerInfo( "ChatServer" , hostName , port , 0 );
		m_ChatClient.Connect ();
	}	
	public bool IsChatServerConnected()
	{
		return m_ChatClient.IsConnected();
	}
	public void DisconnectChatServer()
	{
		UnityEngine.Debug.Log("與Chat Server斷線");
		m_ChatClient.Disconnect();
	}	
	
	public static void SendToCh( object data )
	{
		// 轉換json
		string jsonStr = m_Covertor.serializeObject( data );
		
		byte[] result = System.Text.Encoding.UTF8.GetBytes( jsonStr );
		m_ChatClient.Send( result );
	}
	#endregion
	
	#region PolicyServer
	public void SetPolicyServerConnectServerInfo( string hostName , int port )
	{
		// 設定可接收訊息的最大延遲時間
		m_PolicyClient.SetConnectServerInfo( "Policy" , hostName , port , 0 );		
	}
	
	public void SetPolicyServerNameAndPassword(ENUM_LoginType emLoginType,  string Name , string Password )
	{
		m_PolicyClient.SetNameAndPassword( emLoginType , Name , Password );
	}
	
	public void SetPolicyRetrieveAccount( string facebookID )
	{
		m_PolicyClient.SetRetrieveAccount( facebookID );	
	}

	public void SetPolicyServerCreateAccount( string Name , string Password )
	{
		m_PolicyClient.SetCreateAccount( Name , Password );
	}
	
	public void SetPolicyServerAutoCreateAccount( )
	{
		// Auto-create uses a fixed name and password and sets the auto-create flag.
		m_PolicyClient.SetCreateAccount( "AUTO_CREATE" , "1234" , true );
	}
	
	public bool IsPolicyServerAutoCreateAccount( )
	{
		return m_PolicyClient.IsAutoCreateAccount();
	}
	
	public void ConnectToPolicyServer()
	{
		m_PolicyClient.Connect();
	}
	public void LoginToPolicyServer()
	{
		m_PolicyClient.LoginToPolicyServer();
	}
	public void DisconnectPolicyServer()
	{
		m_PolicyClient.Disconnect();
	}
	public bool IsConnectToPolicyServer()
	{
		return m_PolicyClient.IsConnected();
	}
	
	public static void SendToPolicy( object data )
	{
		// 轉換json
		string jsonStr = m_Covertor.serializeObject( data );
		
		byte[] result = System.Text.Encoding.UTF8.GetBytes( jsonStr );
		m_PolicyClient.Send( result );
	}
	#endregion
	
	
	private string ReplaceDotText( Match m )
	{
		string result = m.ToString();
		result = result.Replace(".","");
		
		return result;		
	}
	private static PacketID GetPackageID( string jsonStr )
	{
		PacketID id = (PacketID)0;
		Regex regex = new Regex( ID_PATTERN );
		// For input such as {"emResult":0,"PKID":111}, the first match is "PKID":111 and the
		// second regex takes 111 from it. If "PKID" appears more than once, the first occurrence
		// is used.
		Match m = regex.Match(jsonStr,0,jsonStr.Length);
		if(m.Success)
		{
			string pattern = @"\d{1,}";
			Regex regex2 = new Regex( pattern );
			Match m2 = regex2.Match(m.Value,0,m.Value.Length);
			
			id = (PacketID)( int.Parse(m2.Value) );
		}
		else
		{
			Debug.LogError("Json does not find id string !:"+jsonStr);
			// The exception leaves ReceiveServerDataHandler, so the listener lookup is never
			// reached for that packet.
			throw new Exception("Json does not find id!");
		}
		return id;
	}
	
	public static void ReceiveServerDataHandler( object server_data )
	{
		byte[] serverData = server_data as byte[];
		
		string jsonStr = string.Empty;
		
		// bDecode is a local false, so the raw bytes are always read as UTF-8 in the else branch.
		bool bDecode = false;//是否要解碼
		if( bDecode )
		{
			// 解碼封包(DesKey編碼)
			byte[] DecodePack = new byte[65535];
			int DecodeSize = PacketCodec._Decode_FromServer( serverData.Length , serverData , DecodePack );


			// A zero decode size for non-empty input is treated as a decode failure. The decoded
			// text also has to start with '{' to count as JSON.
			if( DecodeSize == 0 && serverData.Length > 0 )
			{
				Debug.LogError("解碼錯誤 DecodeSize["+ DecodeSize +"] DataBuffSize["+ serverData.Length +
				               "] ");
				return;
			}

			jsonStr = Encoding.UTF8.GetString( DecodePack , 0 , DecodeSize );

			if( jsonStr.Length == 0 || jsonStr[0] != '{' )
			{
				Debug.LogError("解碼錯誤,無法產生正確的jsonStr jsonStr.Length["+ jsonStr.Length +"] DecodeSize["+ DecodeSize +"] DataBuffSize["+ serverData.Length +"]  jsonStr:"+ jsonStr );
				return;
			}
		}
		else
		{
			jsonStr = Encoding.UTF8.GetString( serverData , 0 , serverData.Length );
		}

		if( m_IsShowJson )
		{
			Debug.Log("jsonStr:"+ jsonStr );
		}

		PacketID id = GetPackageID( jsonStr );
		
		// Lookup, deserialization and the handler call all run while m_Listeners is locked, so a
		// handler runs under this lock.
		lock( m_Listeners )
		{
			if( m_Listeners.ContainsKey( id ) == true )
			{
				ServerMessageListener listener = m_Listeners[ id ];
				
				object data = m_Covertor.deserializeObject( jsonStr , listener.type );


				// A null deserialization result is logged and the handler is not called.
				if( data != null )
				{

					listener.handler( data );
				}
				else
				{
					Debug.LogError("Can't not DeserializeObject! json =" + jsonStr);
				}
			}
			else
			{
				// A packet whose ID has no listener is logged and dropped.
				Debug.LogError("封包沒有對應的Handler id ="+ id );
			}
		}
		
	}	
}
