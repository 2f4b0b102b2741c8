/*
 * Defines the JSON messages for account creation, account retrieval by OpenID, login and server
 * change, each carrying its own PKID, plus a handler that wires three server replies to client
 * code. Each send method builds a request, sends it to either the policy server (SendToPolicy) or
 * the game server (send), and then shows the wait panel. Each registered reply handler closes that
 * panel first, casts the payload to its message type, and routes the result to LoginState, message
 * boxes or the role system.
 */
using UnityEngine;

public class JSONPG_CtoS_CreateAccount
{
	public string AccontName ;							// 帳號名稱
	public string Password ;							// 帳號密碼
	public int PKID = 1 ;		// 測試用
}

public class JSONPG_StoC_CreateAccountResult
{
	/// <summary>
	/// Sent as a plain int; _JSONPG_StoC_CreateAccountResult casts it to ENUM_CreateAccount_Result.
	/// </summary>
	public int emCreateAccountResult ;							// 是否建立帳號成功
	public string AccountName ;
	public int PKID = 2 ;			// 測試用
}

public class JSONPG_CtoS_RetrieveAccount
{
	public ENUM_OpenIDType emOpenIDType ;							// OpenID 類型
	public string strOpenID ;										// OpenID
	public int PKID = 3 ;						// 測試用
}

public class JSONPG_StoC_RetrieveAccountResult
{
	public ENUM_RetrieveAccount_Result emResult ;					// 找回此OpenID的帳號結果
	public string strAccountName ;									// 若找回成功，這裡是帳號名稱
	public string strRoleName ;										// 若有角色，此為角色名稱
	public int	iCastleLv ;											// 角色的主城等級，若無角色此值會是0
	public int PKID = 4 ;						// 測試用
}

public class JSONPG_CtoS_RequestLogin
{
	public string Account ;							// 帳號名稱
	public string Password ;						// 帳號密碼
	public string SID ;								// Session ID , Server 將此SID 回應給Client端 驗證Client 的合法性
	public ENUM_LoginType emLoginType ;				// Player 的登入類型
	/// <summary>
	/// LoginToGameServer fills this with the pattern "yyyy-MM-dd H:mm:ss", so the hour has no
	/// leading zero (9 o'clock is written as 9, not 09).
	/// </summary>
	public string LastDefCHTime;					// 上次防禦戰鬥歷程時間, 若為新創] , Server會回應120天前的資料 [防禦戰鬥歷程取120天前與90天前的Notify Data]
	public int PKID = 5 ;		// 測試用
}

public class JSONPG_StoC_LoginResult
{
	/// <summary>
	/// Sent as an int; _JSONPG_StoC_LoginResult casts it to ENUM_PlayerLogin_Result to choose
	/// between the success path and the fault path.
	/// </summary>
	public int LoginResult ;							// Login 的結果
	public int PKID = 6 ;			// 測試用
}

public class JSONPG_StoC_ChangeServer
{
	public string AuthCode;
	public string IP;
	public int Port;
	public int PKID = 10;
}

public class JSONPG_CtoS_ChangeServerLogin
{
	public string AccountName;
	public string AuthCode;
	public int RoleDBID;
	public int PKID = 11;
}

public class JSONPG_StoC_ChangeServerLoginResult
{
	public int LoginResult;
	public int PKID = 12;
}

public class JsonSlot_ClientLogin : BaseHandler 
{

	public JsonSlot_ClientLogin(GameFramework.NetGameApplication gameApplication): base(gameApplication)
	{
	}

	/// <summary>
	/// Each registration binds a packet ID to the type passed for its payload and to the method
	/// that receives it. Only these three replies are handled by this class.
	/// </summary>
	protected override void initServerHandler()
	{
		registerServerListener( PacketID.ENUM_JSONPG_StoC_CreateAccountResult , 
								typeof(JSONPG_StoC_CreateAccountResult),
								_JSONPG_StoC_CreateAccountResult ) ;

		registerServerListener( PacketID.ENUM_JSONPG_StoC_RetrieveAccountResult , 
								typeof(JSONPG_StoC_RetrieveAccountResult),
								_JSONPG_StoC_RetrieveAccountResult ) ;

		registerServerListener( PacketID.ENUM_JSONPG_StoC_LoginResult , 
								typeof(JSONPG_StoC_LoginResult),
								_JSONPG_StoC_LoginResult ) ;
	}

	// 回復 JSONPG_CtoS_CreateAccount
	private void _JSONPG_StoC_CreateAccountResult(object data)
	{ 
		// Runs first so that the wait panel shown by CreateAccount closes whatever the result is.
		Singleton<GUIWaitServerResponse>.instance.CloseEX();

		JSONPG_StoC_CreateAccountResult buf = data as JSONPG_StoC_CreateAccountResult;
		ENUM_CreateAccount_Result result = (ENUM_CreateAccount_Result)(buf.emCreateAccountResult) ;
		LoginState.OnRequestCreateAccountReturn(result , buf.AccountName);
	}

	// 回復 JSONPG_CtoS_RetrieveAccount
	private void _JSONPG_StoC_RetrieveAccountResult(object data)
	{
		Singleton<GUIWaitServerResponse>.instance.CloseEX();
		
		JSONPG_StoC_RetrieveAccountResult buf = data as JSONPG_StoC_RetrieveAccountResult ;

		// Any non-success result shows a message and returns early. RetrieveFail gets its own
		// text. Every other code is shown as its numeric enum value inserted into StrID(7106), so
		// code 3 appears as the number 3.
		if ( buf.emResult != ENUM_RetrieveAccount_Result.ENUM_RetrieveAccount_Success )
		{
			string msg = string.Empty ;
			
			if( buf.emResult == ENUM_RetrieveAccount_Result.ENUM_RetrieveAccount_RetrieveFail )
			{
				msg = GameDataDB.StrID(1824) ;
				Singleton<GUIMessageBox>.instance.Show(msg , GameDataDB.StrID(1823) , ENUM_MessageBoxType.OK) ;
			}
			else
			{
				msg = GameDataDB.StrID(7104) + string.Format(GameDataDB.StrID(7106) , (int)(buf.emResult)) ;
				Singleton<GUIMessageBox>.instance.Show(msg , GameDataDB.StrID(7101) , ENUM_MessageBoxType.OK) ;
			}
			
			// A failed retrieval also ends any active Facebook login.
			if ( Project2App.instance.FacebookSys.IsLoggedIn() ) 
			{
				Project2App.instance.FacebookSys.FBLogoutFacebook() ;
			}

			return ;
		}

		// 記錄取回的帳號名稱
		Project2App.instance.roleSystem.GetRoleData().tempRoleData.retrievedAccountName = buf.strAccountName ;

		Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(1821)));
		
		// This compares against string.Empty only, so a null name would also take this branch. The
		// other branch shows a no-role message and disconnects from the policy server.
		if ( buf.strRoleName != string.Empty )
		{
			Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1825) , buf.strRoleName , buf.iCastleLv.ToString() )) ;
		}
		else
		{
			Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(1822)) ;
			
			Project2App.instance.serverSevice.DisconnectPolicyServer() ;
		}

		// retrievedAccountName is stored above before the OK button is wired to
		// OnRetrieveAccountSuccess.
		Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick( Project2App.instance.roleSystem.OnRetrieveAccountSuccess ) ;

		// Records the box's current z before the box is opened and moved to -490.
		Project2App.instance.m_GUIOkCancelBoxZ = Singleton<GUIOKCancelBox>.instance.transform.position.z ;

		Singleton<GUIOKCancelBox>.instance.OpenEX() ;
		// Runs after OpenEX. Only z changes; x and y keep their current values.
		Singleton<GUIOKCancelBox>.instance.transform.position = new Vector3
			(
				Singleton<GUIOKCancelBox>.instance.transform.position.x,
				Singleton<GUIOKCancelBox>.instance.transform.position.y,
				-490
			) ;
	}
	
	// 回復 JSONPG_CtoS_RequestLogin
	private void _JSONPG_StoC_LoginResult(object data)
	{
		Debug.Log("_JSONPG_StoC_LoginResult Start");

		Singleton<GUIWaitServerResponse>.instance.CloseEX();

		JSONPG_StoC_LoginResult buf = data as JSONPG_StoC_LoginResult ;
		ENUM_PlayerLogin_Result result = (ENUM_PlayerLogin_Result)(buf.LoginResult) ;

		if( result == ENUM_PlayerLogin_Result.ENUM_PlayerLogin_Success)
		{
			// If the state is not found, the handler logs an error and returns. By then the wait
			// panel is already closed and no success handling runs.
			LoginState loginState = Project2App.instance.GetGameStateByName ( "LoginState") as LoginState;
			if( loginState== null)
			{
				Debug.LogError("loginState == null!");
				return;
			}
			
			loginState.LoginSucessResultHandler () ;

			// Combat history is saved into role data only while the game server connection is up.
			if ( Project2App.instance.serverSevice.IsConnectToGameServer() )
			{
				Project2App.instance.m_CombatHistoryManager.SaveToPlayerRoleData();
			}

		}
		else
		{
			LoginState.LoginResultFaultHandler(result) ;
		}

		Debug.Log("_JSONPG_StoC_LoginResult End");
	}

	/// <summary>
	/// Sends to the policy server. The wait panel it shows is closed by
	/// _JSONPG_StoC_CreateAccountResult.
	/// </summary>
	public static void CreateAccount( string AccontName , string Password )
	{
		JSONPG_CtoS_CreateAccount retrieveAccount = new JSONPG_CtoS_CreateAccount() ;
		retrieveAccount.AccontName = AccontName ;
		retrieveAccount.Password = Password ;
		
		SwdServerService.SendToPolicy( retrieveAccount ) ;	

		Singleton<GUIWaitServerResponse>.instance.Show() ;
	}

	// 回復 JSONPG_StoC_CreateAccountResult
	// 回復 JSONPG_StoC_RetrieveAccountResult_Success
	// 回復 JSONPG_StoC_RetrieveAccountResult_Fail
	public static void RetrieveAccount_FromPolicyServer( ENUM_OpenIDType openIDType , string openID )
	{
		JSONPG_CtoS_RetrieveAccount retrieveAccount = new JSONPG_CtoS_RetrieveAccount() ;
		retrieveAccount.emOpenIDType = openIDType ;
		retrieveAccount.strOpenID = openID ;
		
		SwdServerService.SendToPolicy( retrieveAccount ) ;	

		Singleton<GUIWaitServerResponse>.instance.Show() ;
	}

	public static void RetrieveAccount_FromGameServer( ENUM_OpenIDType openIDType , string openID )
	{
		JSONPG_CtoS_RetrieveAccount retrieveAccount = new JSONPG_CtoS_RetrieveAccount() ;
		retrieveAccount.emOpenIDType = openIDType ;
		retrieveAccount.strOpenID = openID ;
		
		SwdServerService.send( retrieveAccount ) ;	

		Singleton<GUIWaitServerResponse>.instance.Show() ;
	}

	/// <summary>
	/// The login type is always Normal. The last defence-history time is converted to text before
	/// sending.
	/// </summary>
	public static void LoginToGameServer(string name , string password , string sid , int worldid , System.DateTime lastDefCHTime)
	{
		Debug.Log("LoginToGameServer Start");

		JSONPG_CtoS_RequestLogin loginRequest = new JSONPG_CtoS_RequestLogin() ;
		loginRequest.Account = name ;
		loginRequest.Password = password ;
		loginRequest.SID = sid ;
		loginRequest.emLoginType =ENUM_LoginType.ENUM_LoginType_Normal;
		loginRequest.LastDefCHTime = lastDefCHTime.ToString("yyyy-MM-dd H:mm:ss");
		
		SwdServerService.send( loginRequest ) ;
		// Shows StrID(61) through GUILogin with 0.5 as its second argument, alongside the wait
		// panel shown next.
		GUILogin.instance.ShowMessage(GameDataDB.StrID(61) , 0.5f);

		Singleton<GUIWaitServerResponse>.instance.Show();

		Debug.Log("LoginToGameServer End");
	}

	/// <summary>
	/// Sends the account name, auth code and role DBID to the game server without showing the wait
	/// panel.
	/// </summary>
	public static void ChangeServerLogin(string AccountName , string AuthCode , int RoleDBID)
	{
		JSONPG_CtoS_ChangeServerLogin Request = new JSONPG_CtoS_ChangeServerLogin();
		Request.AccountName = AccountName;
		Request.AuthCode = AuthCode;
		Request.RoleDBID = RoleDBID;

		SwdServerService.send(Request);
	}

}
