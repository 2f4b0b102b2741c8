/*
 * Shows an account registration form with an e-mail account and a password typed twice. Tab cycles
 * focus across the three inputs, and Ctrl+V appends clipboard text to the focused one. The
 * register button validates the inputs and stores the credentials in the role system. It then
 * points the server service at the policy server with a create-account request, connects and
 * closes. The back button returns to the account login box.
 */
using UnityEngine;
using System.Text.RegularExpressions;

#region using
#endregion

[PrefabAttribute( "Prefabs/HUD/Menu/LoginAccountRegisterMenu" )]
public class GUILoginAccountRegister : Singleton< GUILoginAccountRegister >
{
	////////////////////////////////////////////////////////////
	#region Member
	#endregion
	
	#region UI
	public GameObject	m_InputMaskCollider	= null;
	public TextMesh		m_TitleText			= null;
	public TextMesh		m_AccountText		= null;
	public TextMesh		m_PasswordText		= null;
	public TextMesh		m_CheckPasswordText	= null;
	public tk2dUITextInput	m_AccountInput		= null;
	public tk2dUITextInput	m_PasswordInput		= null;
	public tk2dUITextInput	m_PasswordCheckInput= null;
	public tk2dUIItem	m_OKButton			= null;
	public TextMesh		m_OKButtonText		= null;
	public tk2dUIItem	m_BackButton		= null;
	public TextMesh		m_BackButtonText	= null;
	#endregion
	
	#region Function
	////////////////////////////////////////////////////////////
	
	#region Init
	protected virtual void Awake()
	{
		m_OKButton.OnClickUIItem += OnRegisterBtn_Click;
		m_BackButton.OnClickUIItem += OnBackBtn_Click;

		// 文字
		m_TitleText.text = GameDataDB.StrID( 701 );
		m_AccountText.text = GameDataDB.StrID( 702 );
		m_PasswordText.text = GameDataDB.StrID( 703 );
		m_CheckPasswordText.text = GameDataDB.StrID( 704 );
		m_OKButtonText.text = GameDataDB.StrID( 175 );
		m_BackButtonText.text = GameDataDB.StrID( 176 );
	}
	
	void Start () 
	{
		InitPos(); 
	}

	void OnGUI()
	{
		// Ctrl+V appends the clipboard to the end of the focused field's text rather than
		// inserting at a caret.
		Event e = Event.current;
		if( m_AccountInput.IsFocus )
		{
			if( e.type == EventType.keyDown && e.control && e.keyCode == KeyCode.V )
			{
				string a_clipBoardData = ClipboardHelper.clipBoard;
				m_AccountInput.Text = m_AccountInput.Text + a_clipBoardData;
			}
		}
		else if( m_PasswordInput.IsFocus )
		{
			if( e.type == EventType.keyDown && e.control && e.keyCode == KeyCode.V )
			{
				string a_clipBoardData = ClipboardHelper.clipBoard;
				m_PasswordInput.Text = m_PasswordInput.Text + a_clipBoardData;
			}
		}
		else if( m_PasswordCheckInput.IsFocus )
		{
			if( e.type == EventType.keyDown && e.control && e.keyCode == KeyCode.V )
			{
				string a_clipBoardData = ClipboardHelper.clipBoard;
				m_PasswordCheckInput.Text = m_PasswordCheckInput.Text + a_clipBoardData;
			}
		}
	}

	void Update () 
	{	
		// Prevent the Tab trigger while other GUI is displaying.
		if( Singleton< GUIMessageBox >.instance == null || Singleton< GUIMessageBox >.instance.gameObject.activeInHierarchy == true ) return;

		// Tab 切換
		if( m_AccountInput.IsFocus == true )
		{
			if( Input.GetKeyDown( KeyCode.Tab ) == true )
			{
				m_AccountInput.SetFocus(false);
				m_PasswordInput.SetFocus();
			}
		}
		else if( m_PasswordInput.IsFocus == true )
		{
			if( Input.GetKeyDown( KeyCode.Tab ) == true )
			{
				m_PasswordInput.SetFocus(false);
				m_PasswordCheckInput.SetFocus();
			}
		}
		else if( m_PasswordCheckInput.IsFocus == true )
		{
			if( Input.GetKeyDown( KeyCode.Tab ) == true )
			{
				m_PasswordCheckInput.SetFocus(false);
				m_AccountInput.SetFocus();
			}
		}
	}
	
	#endregion
	
	#region Open/Close
	public override void Open()
	{
		base.Open(); 
	}
	
	public override void Close()
	{
		base.Close();
	}
	
	public override void CloseEX()
	{
		base.CloseEX();
	}
	#endregion



	#region 檢查
	/// <summary>
	/// The account is checked first, so at most one error box appears per click.
	/// </summary>
	bool CheckInput()
	{
		if( !CheckInput_Account() ) return false;
		if( !CheckInput_Password() ) return false;
		return true;
	}
	bool CheckInput_Account()
	{
		string Account= m_AccountInput.Text;
		// An empty account fails silently with no message. An address that fails the pattern or is
		// longer than 250 characters shows error 705.
		if( Account.Length == 0 ) return false;
		if( !IsValidEmail(Account) || Account.Length > 250 )
		{
			GUIMessageBox.instance.Show( GameDataDB.StrID( 705 ), GameDataDB.StrID( 1701 ), ENUM_MessageBoxType.OK);
			return false;
		}
		return true;
	}

	/// <summary>
	/// The pattern accepts either a quoted local part or one made of letters, digits and listed
	/// symbols that starts and ends alphanumeric and has no two dots in a row. After the @ it takes
	/// either a bracketed dotted-number literal or dot-separated host labels ending in a 2 to 6
	/// letter suffix.
	/// </summary>
	static bool IsValidEmail(string strIn)
	{
		// Return true if strIn is in valid e-mail format.
		return Regex.IsMatch(strIn, 
			@"^(?("")("".+?""@)|(([0-9a-zA-Z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-zA-Z])@))" + 
			@"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,6}))$");
	}

	bool CheckInput_Password()
	{
		string Password= m_PasswordInput.Text;
		string CheckPassword= m_PasswordCheckInput.Text;
		// Leaving either password box empty fails without a message, and a mismatch shows error
		// 706. The two passwords are compared exactly, case included.
		if( Password.Length == 0 || CheckPassword.Length == 0 ) return false;
		if( Password != CheckPassword )
		{
			GUIMessageBox.instance.Show( GameDataDB .StrID( 706 ), GameDataDB.StrID( 1701 ), ENUM_MessageBoxType.OK);
			return false;
		}
		return true;
	}
	#endregion

	#region UI
	void OnRegisterBtn_Click( tk2dUIItem uiItem )
	{
		if( !CheckInput() ) return;

		// 連線 Policy Server 建立帳號(PKID 1)，成功後以新帳號登入(LoginState.OnRequestCreateAccountReturn)
		Project2App app = Project2App.instance;
		string Account = m_AccountInput.Text;
		string Password = m_PasswordInput.Text;
		// Credentials and server settings are all set before ConnectToPolicyServer. The form
		// closes right after, without waiting for a reply.
		app.roleSystem.SetRoleNameAndPassword( Account, Password );

		PolicyServerSetting policyServer = app.GetPolicyServerSetting();
		app.serverSevice.SetPolicyServerConnectServerInfo( policyServer.ServerIP, policyServer.ServerPort );
		app.serverSevice.SetPolicyServerCreateAccount( Account, Password );
		app.serverSevice.ConnectToPolicyServer();
		Close();
	}

	void OnBackBtn_Click( tk2dUIItem uiItem )
	{
		Close();
		GUIAccountLogin.instance.OpenEX();
	}
	#endregion
	
	////////////////////////////////////////////////////////////
	#endregion
}
