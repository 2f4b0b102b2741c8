/*
 * Manages the policy-server login. It stores pending credentials or a Facebook ID and, once the
 * connection succeeds, decides which request to send. Base-class connection callbacks become
 * asynchronous messages on the message service, and the listeners registered in the constructor
 * handle them later. A successful connection triggers the account request, an I/O error switches
 * the app to the disconnect state, and received bytes go to SwdServerService for JSON dispatch.
 * The setters have to be called before Connect, because the choice of request is made only when
 * the connected event is handled.
 */
using UnityEngine;
using GameFramework;

public class PolicyClient : BaseClient
{	
	/// <summary>
	/// Tells the connected handler to create an account instead of logging in. Set by
	/// SetCreateAccount and cleared by SetNameAndPassword.
	/// </summary>
	private bool m_bCreateAccount = false;
	/// <summary>
	/// Keeps whatever SetCreateAccount last set, because SetNameAndPassword does not reset it.
	/// </summary>
	private bool m_bAutoCreate = false;
	/// <summary>
	/// One-shot flag: the connected handler clears it after sending the retrieve request.
	/// </summary>
	private bool m_bRetrieveAccount = false;
	ENUM_LoginType m_emLoginType = ENUM_LoginType.ENUM_LoginType_Normal;
	string m_Name;
	string m_Password;
	string m_FacebookId;
	
	public PolicyClient(IMessageService pMessageService) : base( pMessageService )
	{
		// 設定監聽
		m_MessageService.RegisterListener( ENUM_MessageID.POLICYSERVER_CONNECTED_SUCCESS_EVENT, Handle_ConnectHandler );
		m_MessageService.RegisterListener( ENUM_MessageID.POLICYSERVER_CONNECTION_LOST_EVENT, Handle_GameServerConnectionLose );
		m_MessageService.RegisterListener( ENUM_MessageID.POLICYSERVER_IO_ERROR_EVENT, Handle_ConnectErrorHandler );
		m_MessageService.RegisterListener( ENUM_MessageID.POLICYSERVER_RECEIVED_DATA_EVENT, Handle_ReceiveServerDataHandler );
	}
	
	public override void Connect ()
	{
		base.Connect ();
	}

	public void SetNameAndPassword(ENUM_LoginType emLoginType, string Name , string Password )
	{
		// Clears only the create flag, so a pending retrieve request still takes priority on
		// connect.
		m_bCreateAccount = false;
		
		m_emLoginType = emLoginType;
		m_Name		= Name		;
		m_Password	= Password	;
	}

	public void SetCreateAccount( string Name , string Password )
	{
		SetCreateAccount( Name , Password , false );
	}
	public void SetCreateAccount( string Name , string Password , bool bAutoCreate )
	{
		m_bCreateAccount = true;
		m_bAutoCreate = bAutoCreate;		
		m_Name		= Name		;
		m_Password	= Password	;
	}

	public void SetRetrieveAccount( string facebookID )
	{
		m_bRetrieveAccount = true;
		m_FacebookId = facebookID;		
	}
	
	public bool IsAutoCreateAccount()
	{
		return m_bAutoCreate;
	}
	
	/// <summary>
	/// 建立要連線的資料
	/// </summary>	
	private void CreateAccounttoPolicyServer()
	{
		// 建立帳號
		JsonSlot_ClientLogin.CreateAccount( m_Name,m_Password);		
	}
	
	public void LoginToPolicyServer()
	{
		Debug.Log("登入Policy Server");
		// The login type is overwritten with Normal, so the MD5 branch below is the one taken
		// whatever type SetNameAndPassword stored.
		m_emLoginType = ENUM_LoginType.ENUM_LoginType_Normal;
		string password = string.Empty;
		
		switch( m_emLoginType )
		{
		case ENUM_LoginType.ENUM_LoginType_Normal:
			// The password is sent as GetMD5 of the name and password rather than as plain text.
			password = GetMD5( m_Name , m_Password );
			break;
		}

		SwdServerService.SendToPolicy( new JSONPG_CtoS_RequestLogin(){
			PKID		= 5,
			Password	= password,
			Account		= m_Name ,
			SID 		= string.Empty,
			emLoginType = m_emLoginType,
		});
	}
	


	protected override void OnConnection() 
	{
		// The success event is posted asynchronously, so the request is sent later by
		// Handle_ConnectHandler rather than inside this callback.
		base.OnConnection();
		
		ServerMessage netMsg = new ServerMessage( 
			ENUM_MessageID.POLICYSERVER_CONNECTED_SUCCESS_EVENT, this
		);
		m_MessageService.SendAsynMessage( netMsg );
	}
	#region 監聽伺服器事件

	void Handle_ConnectHandler( Message m )
	{
		Debug.Log("連線Policy Server成功");
		
		// Priority order on connect is retrieve, then create, then normal login.
		if( m_bRetrieveAccount )
		{
			JsonSlot_ClientLogin.RetrieveAccount_FromPolicyServer( ENUM_OpenIDType.ENUM_OpenID_Facebook , m_FacebookId );
			m_bRetrieveAccount = false;
			return;
		}
		
		if ( m_bCreateAccount )
		{
			CreateAccounttoPolicyServer();
		}
		else
		{
			LoginToPolicyServer();
		}
	}

	#endregion
	
	protected override void OnConnectionLost( string message )
	{
		base.OnConnectionLost( message );

	
		ServerMessage netMsg = new ServerMessage( 
			ENUM_MessageID.POLICYSERVER_CONNECTION_LOST_EVENT, this,message
			);
		m_MessageService.SendAsynMessage( netMsg );
	}
	#region 監聽伺服器事件
	void Handle_GameServerConnectionLose( Message m )
	{
	}
	#endregion


	protected override void OnConnectionError( string message )
	{
		base.OnConnectionError( message );

		ServerMessage netMsg = new ServerMessage( ENUM_MessageID.POLICYSERVER_IO_ERROR_EVENT, this, message );
		m_MessageService.SendAsynMessage( netMsg );
	}
	void Handle_ConnectErrorHandler( Message m )
	{
		// 設定錯誤
		Project2App.instance.m_DisconnectType = ENUM_DisconnectType.ENUM_DisconnectType_NoPolicyServer;
		// Records the reason before the state change so the disconnect state can see it.
		Project2App.instance.ChangeStateByLoading("DisconnectState");
	}	
	
	protected override void OnReceiveServerData( byte[] dataBuf )
	{
		// 複製陣列內容
		int size = dataBuf.Length;

		// The bytes are copied so that the queued message holds its own array, independent of the
		// buffer passed to this callback.
		byte[] receiveData = new byte[ size ];
		
		for ( int i = 0 ; i < size ; i++ )
		{
			receiveData[ i ] = dataBuf[ i ];
		}

		ServerMessage netMsg = new ServerMessage( ENUM_MessageID.POLICYSERVER_RECEIVED_DATA_EVENT, this, receiveData );
		m_MessageService.SendAsynMessage( netMsg );
	}
	
	void Handle_ReceiveServerDataHandler( Message m )
	{
		ServerMessage netMsg = m as ServerMessage;
		// All policy replies go through the same JSON dispatcher as game-server packets.
		SwdServerService.ReceiveServerDataHandler( netMsg.data );
	}
}
