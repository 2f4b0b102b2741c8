/*
 * Drives account login for the Login scene through a polling update and static entry points for
 * each login step. begin resets all flags. When the opening battle has not played, begin also
 * marks the login UI as opened so it stays closed while the battle runs. update opens the account
 * login UI once that UI has deactivated itself. After a Game Server login, update polls the role
 * data until its game state leaves Null, then closes the loading screen. The static
 * s_IsLoginStarted flag is set when a login starts, cleared on failure, and checked before the UI
 * opens.
 */
using UnityEngine;
using System.Collections.Generic;
using GameFramework;

/// <summary>
/// 登入狀態(Login 場景)：
/// 新存檔(開場戰鬥還沒播過)先播放開場戰鬥，播完後登出再回到登入狀態(CombatManager.EndCombat)，之後：
/// 1. 開啟帳號登入介面(有存檔時自動登入；設定檔有帳號時用設定檔的帳號)
/// 2. 連線 Policy Server 送出登入(PKID 5)，Policy Server 回傳 Game Server 資訊(PKID 51)
/// 3. 比對版本後連線 Game Server 並登入，等待角色資料同步(RoleSync_Done)
/// 之後由 GUILogin 載入 Main 場景，MapManager 建好地圖後切換到 MainState
/// </summary>
public class LoginState : SceneState
{
	// 自動建立帳號的密碼(SwdServerService.SetPolicyServerAutoCreateAccount)
	private const string AUTO_CREATE_PASSWORD = "1234";

	// Game Server 登入成功(之後斷線要進入斷線狀態)
	public bool m_IsLoginSucess = false;

	// 這次進入登入狀態後，是否已經開始登入
	private static bool s_IsLoginStarted = false;

	/// <summary>
	/// Set once the UI has been opened, or while the opening battle plays, so update opens the UI
	/// at most once per begin.
	/// </summary>
	private bool m_IsLoginUIOpened = false;
	/// <summary>
	/// Keeps the role-sync completion work in update from running more than once.
	/// </summary>
	private bool m_IsRoleSyncDone = false;

	#region property
	protected Project2App gameApplication
	{
		get { return qn as Project2App; }
	}
	#endregion

	public LoginState(string name, string sceneName, GameApplication gameApplication)
	: base(name, sceneName, gameApplication)
	{
	}

	protected override List<string> getRequireMusics()
	{
		return null;
	}

	public override void suspend()
	{
		Debug.Log("LoginState.suspend");
		base.suspend();
	}

	public override void resume()
	{
		Debug.Log("LoginState.resume");
		base.resume();
	}

	public override void begin()
	{
		base.begin();
		Debug.Log("LoginState.begin");

		// The same state object is entered again after the opening battle, so every flag,
		// including the static one, is reset here.
		m_IsLoginSucess = false;
		m_IsLoginUIOpened = false;
		m_IsRoleSyncDone = false;
		s_IsLoginStarted = false;

		Project2App.Inittk2dUIAudioManager();

		// 第一次執行：登入前先播放開場戰鬥，播完後登出再回到登入(CombatManager.EndCombat)
		if (Project2App.GetGameSystemData().IsOpenningBattlePlayed == false)
		{
			m_IsLoginUIOpened = true;
			gameApplication.combatManager.LoadOpenningBattleData();
			gameApplication.combatManager.Replay(true);
		}
	}

	public override void update()
	{
		base.update();

		// 帳號登入介面在 Start 時把自己關閉，之後才能開啟
		if (!m_IsLoginUIOpened && GUIAccountLogin.instance != null && !GUIAccountLogin.instance.gameObject.activeSelf)
		{
			// The flag is set first so the UI is not opened again on later frames; OpenLoginUI
			// still does nothing if a login has already started.
			m_IsLoginUIOpened = true;
			OpenLoginUI();
		}

		// 角色資料同步完成(RoleSync_Done 設定了遊戲狀態)
		if (m_IsLoginSucess && !m_IsRoleSyncDone &&
			gameApplication.roleSystem.GetRoleData().tempRoleData.gameState != ENUM_RoleGameState.ENUM_RoleGameState_Null)
		{
			// Runs once: marks the role system as synced, shows the final loading step and then
			// closes the loading screen.
			m_IsRoleSyncDone = true;
			gameApplication.roleSystem.SetRoleSyncDone(true);
			Singleton<GUILoading>.instance.ShowForLoginServer(ENUM_ShowLoginStep.GameServer_RoleDataFinish, null);
			Singleton<GUILoading>.instance.Close();
			Debug.Log("角色資料同步完成 角色[" + gameApplication.roleSystem.GetRoleData().baseRoleData.roleName + "] 狀態[" + gameApplication.roleSystem.GetRoleData().tempRoleData.gameState + "]");
		}
	}

	public override void end()
	{
		Debug.Log("LoginState.end");
		Singleton<GUILoading>.instance.Close();
		base.end();
	}

	// 開啟帳號登入介面(GUIAccountLogin.AutoLogin：存檔的帳號，否則設定檔的帳號)
	private void OpenLoginUI()
	{
		// A login already under way, such as a quick login started earlier, keeps the account UI
		// closed.
		if (s_IsLoginStarted)
			return;

		GUIAccountLogin.instance.Open();
	}

	#region 登入流程
	/// <summary>
	/// 以帳號密碼登入：連線 Policy Server，連上後送出登入要求
	/// </summary>
	public static void LoginToPolicyServer(ENUM_LoginType emLoginType, string account, string password, bool bShowLoginStep)
	{
		Project2App app = Project2App.instance;

		// On false nothing is sent and s_IsLoginStarted keeps its value.
		if (!app.roleSystem.SetRoleNameAndPassword(account, password))
		{
			Debug.LogWarning("LoginToPolicyServer:帳號或密碼是空的");
			return;
		}

		// Set before connecting so OpenLoginUI will not open the account UI during the login.
		s_IsLoginStarted = true;

		if (bShowLoginStep)
		{
			Singleton<GUILoading>.instance.ShowForLoginServer(ENUM_ShowLoginStep.BeginLogin, null);
		}

		PolicyServerSetting policyServer = app.GetPolicyServerSetting();
		Debug.Log("登入帳號[" + account + "] Policy Server IP[" + policyServer.ServerIP + "] Port[" + policyServer.ServerPort + "]");

		app.serverSevice.SetPolicyServerConnectServerInfo(policyServer.ServerIP, policyServer.ServerPort);
		app.serverSevice.SetPolicyServerNameAndPassword(emLoginType, account, password);

		Singleton<GUILoading>.instance.ShowForLoginServer(ENUM_ShowLoginStep.Policy_Connect, null);
		// The server address and credentials are set before this connect call; the login request
		// is sent once the connection is made.
		app.serverSevice.ConnectToPolicyServer();
	}

	/// <summary>
	/// 快速登入：由 Policy Server 自動建立一個帳號，建立成功後以新帳號登入(OnRequestCreateAccountReturn)
	/// </summary>
	public static void StartLogin()
	{
		Project2App app = Project2App.instance;

		s_IsLoginStarted = true;
		if (GUIAccountLogin.instance != null)
		{
			GUIAccountLogin.instance.Close();
		}

		PolicyServerSetting policyServer = app.GetPolicyServerSetting();
		Debug.Log("快速登入(自動建立帳號) Policy Server IP[" + policyServer.ServerIP + "] Port[" + policyServer.ServerPort + "]");

		Singleton<GUILoading>.instance.ShowForLoginServer(ENUM_ShowLoginStep.BeginLogin, null);

		app.serverSevice.SetPolicyServerConnectServerInfo(policyServer.ServerIP, policyServer.ServerPort);
		// Auto-create mode replaces the name and password; OnRequestCreateAccountReturn later
		// checks this mode to pick the password.
		app.serverSevice.SetPolicyServerAutoCreateAccount();

		Singleton<GUILoading>.instance.ShowForLoginServer(ENUM_ShowLoginStep.Policy_Connect, null);
		app.serverSevice.ConnectToPolicyServer();
	}

	/// <summary>
	/// 建立帳號的結果(PKID 2)。成功就在同一條連線上以新帳號登入
	/// </summary>
	public static void OnRequestCreateAccountReturn(ENUM_CreateAccount_Result emResult, string accountName)
	{
		Project2App app = Project2App.instance;

		// 1 = 成功
		if ((int)emResult != 1)
		{
			Debug.LogWarning("建立帳號失敗[" + (int)emResult + "]");
			// On failure the Policy Server link is closed and s_IsLoginStarted is cleared, so the
			// account UI can open again after OK.
			app.serverSevice.DisconnectPolicyServer();
			s_IsLoginStarted = false;
			Singleton<GUILoading>.instance.Close();
			// The numeric result code fills the format placeholder in the localized error text.
			Singleton<GUIMessageBox>.instance.Show(string.Format(GameDataDB.StrID(7106), (int)emResult), GameDataDB.StrID(7101), ENUM_MessageBoxType.OK, OnLoginFailOKClick);
			return;
		}

		// Auto-created accounts use the fixed password; otherwise the password stored by
		// SetRoleNameAndPassword is reused.
		string password = app.serverSevice.IsPolicyServerAutoCreateAccount() ? AUTO_CREATE_PASSWORD : app.roleSystem.GetPassword();
		Debug.Log("建立帳號成功[" + accountName + "]");

		// 記住新帳號，下次自動登入
		if (GUIAccountLogin.instance != null)
		{
			GUIAccountLogin.instance.SetLoginData_ForNewCreateAccount(accountName, password);
			GUIAccountLogin.instance.ProcessSaveLoginSetting();
		}

		app.roleSystem.SetRoleNameAndPassword(accountName, password);
		app.serverSevice.SetPolicyServerNameAndPassword(ENUM_LoginType.ENUM_LoginType_Normal, accountName, password);
		// Logs in over the still-open Policy Server connection instead of reconnecting.
		app.serverSevice.LoginToPolicyServer();
	}

	/// <summary>
	/// Policy Server 回傳 Game Server 的資訊(PKID 51)：比對版本，連線 Game Server 並登入
	/// </summary>
	public static void OnJson_CheckVersionAndLogin(string verAndroid, string verIOS, int worldId, string serverName, string ip, int port, string accountId, string sid)
	{
		Project2App app = Project2App.instance;

		Singleton<GUILoading>.instance.ShowForLoginServer(ENUM_ShowLoginStep.Policy_Version, null);

		// Only iPhone uses verIOS; every other platform, the editor included, is compared against
		// verAndroid. The comparison is exact text, so client 1.0 against server 1.0.0 counts as a
		// mismatch, and the app exits after OK.
		string serverVersion = (Application.platform == RuntimePlatform.IPhonePlayer) ? verIOS : verAndroid;
		Debug.Log("Client版本[" + Project2ConfigReader.ClientVersion + "] Server版本[" + serverVersion + "]");
		if (serverVersion != Project2ConfigReader.ClientVersion)
		{
			// 版本不同，不能登入
			app.serverSevice.DisconnectPolicyServer();
			s_IsLoginStarted = false;
			Singleton<GUILoading>.instance.Close();
			Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(7107), GameDataDB.StrID(7101), ENUM_MessageBoxType.OK, OnVersionErrorOKClick);
			return;
		}

		Singleton<GUILoading>.instance.ShowForLoginServer(ENUM_ShowLoginStep.Policy_WorldInfo, null);
		Debug.Log("Game Server[" + serverName + "] WorldID[" + worldId + "] IP[" + ip + "] Port[" + port + "]");

		// 已經取得 Game Server，不再需要 Policy Server
		app.serverSevice.DisconnectPolicyServer();

		app.serverSevice.SetGameServerConnectServerInfo(ip, port, 0);
		// The account name and password come from the role system, stored by LoginToPolicyServer
		// or OnRequestCreateAccountReturn; the session id and world come from the packet.
		app.serverSevice.SetGameServerNameAndPassword(app.roleSystem.GetAccountName(), app.roleSystem.GetPassword(), sid, worldId);

		Singleton<GUILoading>.instance.ShowForLoginServer(ENUM_ShowLoginStep.GameServer_Connect, null);
		app.serverSevice.ConnectGameServer();
	}

	/// <summary>
	/// 登入成功(PKID 6, LoginResult = 1)；從 Game Server 來的才算登入遊戲
	/// </summary>
	public void LoginSucessResultHandler()
	{
		// The same success result arrives from both servers. Only a Game Server login sets
		// m_IsLoginSucess, which update needs before it watches for role sync.
		if (gameApplication.serverSevice.IsConnectToGameServer())
		{
			Debug.Log("登入Game Server成功");
			m_IsLoginSucess = true;
			Singleton<GUILoading>.instance.ShowForLoginServer(ENUM_ShowLoginStep.GameServer_Success, null);
		}
		else
		{
			Debug.Log("登入Policy Server成功");
			Singleton<GUILoading>.instance.ShowForLoginServer(ENUM_ShowLoginStep.Policy_Success, null);
		}
	}

	/// <summary>
	/// 登入失敗：斷線，顯示錯誤碼，按確定後回到帳號登入介面
	/// </summary>
	public static void LoginResultFaultHandler(ENUM_PlayerLogin_Result emResult)
	{
		Project2App app = Project2App.instance;
		Debug.LogWarning("登入失敗[" + emResult + "]");

		// Both links are closed because the failure can come from either server.
		app.serverSevice.DisconnectPolicyServer();
		app.serverSevice.DisconnectGameServer();
		s_IsLoginStarted = false;

		// 不再用存檔的帳號自動登入，讓玩家重新輸入
		app.m_GameDataManager.m_GameSystemData.bAutoLogin = false;

		Singleton<GUILoading>.instance.Close();
		Singleton<GUIMessageBox>.instance.Show(string.Format(GameDataDB.StrID(7106), (int)emResult), GameDataDB.StrID(7101), ENUM_MessageBoxType.OK, OnLoginFailOKClick);
	}
	#endregion

	#region Button Callback
	/// <summary>
	/// Reopens account login only if its instance still exists.
	/// </summary>
	private static void OnLoginFailOKClick(tk2dUIItem uiItem)
	{
		if (GUIAccountLogin.instance != null)
		{
			GUIAccountLogin.instance.Open();
		}
	}

	private static void OnVersionErrorOKClick(tk2dUIItem uiItem)
	{
		Project2App.instance.ExitApplication();
	}
	#endregion
}
