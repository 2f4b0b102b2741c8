/*
 * Drives the account login panel. Awake registers the instance and sets button captions, Start
 * wires the input and button callbacks and hides the panel, and Open first tries an automatic
 * login before showing the panel. Credentials come from the two text inputs, a Facebook ID or the
 * server setting's ID and password, and go to LoginState.LoginToPolicyServer. After a UI or
 * Facebook login, ProcessSaveLoginSetting either writes the credentials into the shared
 * GameSystemData and saves them, or clears them, depending on the save-account toggle. Update and
 * OnGUI handle focus moves, Enter-to-login and Ctrl+V paste, while RefreshLoginButton enables the
 * login button only when both fields have text.
 */
using UnityEngine;

public class GUIAccountLogin : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recently awakened instance, so it stays null until some instance
    /// has run Awake.
    /// </summary>
    protected static GUIAccountLogin _instance;
    public static GUIAccountLogin instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// Cached in Awake and shared with GameDataManager; changes here only reach storage when
    /// GameDataManager.SaveData runs.
    /// </summary>
    private GameSystemData m_GameSystemData;

    /// <summary>
    /// Loaded from and saved to GameSystemData; AutoLogin_ByUserData only acts when this holds the
    /// Normal value.
    /// </summary>
    private ENUM_LoginType m_emLoginType;
    // 叫使用者輸入的帳號密碼
    private string m_strAccount;
    private string m_strPassword;

    private bool m_bFacebook_GameRuleReaded;

    // 帳號相關
    public TextMesh m_AccountButtonText = null;
    public TextMesh m_PasswordButtonText = null;
    public GUITextInput m_AccountInput = null;
    public GUITextInput m_PasswordInput = null;

    // 記住密碼
    public tk2dUIToggleControl m_SaveAccountToggleControl = null;
    public TextMesh m_SaveAccountText = null;

    // 按鈕
    public tk2dUIItem m_LoginButton = null;
    public TextMesh m_LoginButtonText = null;
    public tk2dSprite m_LoginDisableSprite = null;
    public tk2dUIItem m_InstantLoginButton = null;
    public TextMesh m_InstantLoginButtonText = null;
    public tk2dUIItem m_ExitButton = null;
    public TextMesh m_ExitButtonText = null;
    public tk2dSlicedSprite m_ExitDisableSprite = null;
    public tk2dUIItem m_RegisterButton = null;
    public TextMesh m_RegisterButtonText = null;
    public tk2dUIItem m_FBLoginButton = null;
    public TextMesh m_FBLoginButtonText = null;
    public tk2dUIItem m_AutoCreateButton = null;
    public TextMesh m_AutoCreateButtonText = null;

    public GameObject m_InputMaskCollider = null;

    protected virtual void Awake()
    {
        _instance = this;

        // Must be cached before Open runs, because AutoLogin and ProcessSaveLoginSetting read it.
        m_GameSystemData = Project2App.instance.m_GameDataManager.m_GameSystemData;

        // 設定預設值
        m_LoginButtonText.text = GameDataDB.StrID(48);
        m_InstantLoginButtonText.text = GameDataDB.StrID(50);
        m_AccountButtonText.text = GameDataDB.StrID(46);
        m_PasswordButtonText.text = GameDataDB.StrID(47);
        m_ExitButtonText.text = GameDataDB.StrID(90);
        m_RegisterButtonText.text = GameDataDB.StrID(700);
        m_FBLoginButtonText.text = string.Empty;
        m_AutoCreateButtonText.text = GameDataDB.StrID(719);
    }

    // Use this for initialization
    void Start()
    {
        BoxCollider BoxCollider = m_InputMaskCollider.GetComponent<BoxCollider>();
        // Sizes the input mask to cover the whole UI screen, with a depth of 1.
        BoxCollider.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1f);

        // The saved value is restored before OnToggle is subscribed, so setting IsOn here cannot
        // reach OnSaveAccountToggleButtonToggle and trigger a save.
        m_SaveAccountToggleControl.IsOn = Project2App.instance.m_GameDataManager.m_GameSystemData.bSaveAccountName;
        m_SaveAccountToggleControl.OnToggle += OnSaveAccountToggleButtonToggle;

        // 按鈕
        m_AccountInput.OnTextChange = OnAccountTextInputTextChange;
        m_PasswordInput.OnTextChange = OnPasswordInputTextChange;
        m_LoginButton.OnClickUIItem += OnLoginButtonClick;
        m_InstantLoginButton.OnClickUIItem += OnInstantLoginButtonClick;
        m_ExitButton.OnClickUIItem += OnExitButtonClick;
        m_RegisterButton.OnClickUIItem += OnRegisterButtonClick;
        m_FBLoginButton.OnClickUIItem += OnFacebookLogin_Click;
        m_AutoCreateButton.OnClickUIItem += OnAutoCreateBtn_Click;

        // The panel starts hidden and only becomes visible through Open or OpenEX.
        gameObject.SetActive(false);
    }

    // 由於 TextInput 部分有BUG，所以按貼上鍵時需要自己取得剪貼簿內容出來貼
    void OnGUI()
    {
        Event e = Event.current;

        // 帳號
        if (m_AccountInput.IsFocus == true)
        {
            // Ctrl + V 實作
            if (e.type == EventType.KeyDown && e.control == true && e.keyCode == KeyCode.V)
            {
                // Clipboard text is appended to the end of the field, not inserted at a caret. The
                // account field is checked first, so it is the only one pasted into if both report
                // focus.
                string s = ClipboardHelper.clipBoard;
                m_AccountInput.Text += s;                
            }
        }

        // 密碼
        else if (m_PasswordInput.IsFocus == true)
        {
            // Ctrl + V 實作
            if (e.type == EventType.KeyDown && e.control == true && e.keyCode == KeyCode.V)
            {
                string s = ClipboardHelper.clipBoard;
                m_PasswordInput.Text += s;
            }
        }
    }

    void Update()
    {
        // The Facebook system is ticked every frame while this panel is active, before the
        // message-box check, so it keeps updating while a dialog blocks keyboard handling.
        Project2App.instance.FacebookSys.Update();

        // Keyboard handling is skipped when no message box instance exists or one is showing, so
        // Enter cannot start a login behind a dialog.
        if (GUIMessageBox.instance == null || GUIMessageBox.instance.gameObject.activeInHierarchy)
        {
            return;
        }

        // 處理登入畫面的按鍵 Enter 事件
        // 如果 focus 是在帳號輸入框
        if (m_AccountInput.IsFocus == true)
        {
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) // 如果按輸入法的換行
            {
                // Enter and Tab both move focus from the account field to the password field.
                m_AccountInput.SetFocus(false);
                m_PasswordInput.SetFocus(true);
            }
            else if (Input.GetKeyDown(KeyCode.Tab)) // 如果按 tab，切換到密碼輸入框
            {
                m_AccountInput.SetFocus(false);
                m_PasswordInput.SetFocus(true);
            }
            else if (Input.anyKey || Input.GetKeyDown(KeyCode.Mouse0))
            {
                // Any other held key or a new left click rechecks the login button, since the
                // field text may have changed.
                RefreshLoginButton();
            }
        }

        // 如果 focus 是在密碼輸入框
        else if (m_PasswordInput.IsFocus == true)
        {
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) // 如果按輸入法的換行
            {
                // Enter in the password field sends focus back when the account is empty, does
                // nothing when the password is empty, and otherwise logs in.
                if (m_AccountInput.Text.Length == 0) // 如果帳號輸入框是空白的，切到帳號輸入框
                {
                    m_AccountInput.SetFocus(true);
                    m_PasswordInput.SetFocus(false);
                }
                else
                {
                    if (m_PasswordInput.Text.Length == 0) // 如果密碼輸入框是空白的，跳出來
                        return;

                    m_PasswordInput.SetFocus(false);

                    // 直接登入
                    LoingServer_ByUI();
                }
            }
            else if (Input.GetKeyDown(KeyCode.Tab))
            {
                // 如果按 tab，切換到帳號輸入框
                m_AccountInput.SetFocus(true);
                m_PasswordInput.SetFocus(false);
            }
            else if (Input.anyKey || Input.GetKeyDown(KeyCode.Mouse0))
            {
                RefreshLoginButton();
            }
        }

        // 如果都不是
        else
        {
            // 刷新
            if (Input.GetKeyDown(KeyCode.Mouse0))
            {
                // With no field focused, a click only refreshes the button, while Enter calls
                // LoingServer_ByUI directly without checking whether the login button is enabled.
                RefreshLoginButton();
            }

            // 如果按 enter
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                // 直接登入
                LoingServer_ByUI();
            }
        }
    }

    public virtual void Open()
    {
        // Returns early when the panel is already showing, because opening it a second time breaks
        // the display.
        if (gameObject.activeInHierarchy) return; // 如果已經開啟，再打開會造成畫面NG

        // 如果自動登入
        if (AutoLogin())
            return;

        // Reached only when AutoLogin started no login; refreshing before activation makes the
        // button state correct on the first shown frame.
        RefreshLoginButton();

        // 顯示主選單
        gameObject.SetActive(true);
    }

    public virtual void OpenEX()
    {
        if (gameObject.activeInHierarchy) return; // 如果已經開啟，再打開會造成畫面NG

        // The panel grows from 1.2 times its scale back to its current scale over 0.25 s. The
        // tween is set up before Open, even when AutoLogin then keeps the panel hidden.
        iTween.ScaleFrom(this.gameObject, iTween.Hash("x", 1.2f, "y", 1.2f, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuart));
        Open();
    }

    public void Close()
    {
        gameObject.SetActive(false); // Hide Menu
        // Undoes CloseEX: turns the collider back on and resets the scale that ScaleTo left at
        // 1.2, so the next OpenEX starts from normal size.
        m_LoginButton.GetComponent<BoxCollider>().enabled = true; // 開登入按鈕的碰撞判斷
        this.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
    }

    public void CloseEX()
    {
        m_LoginButton.GetComponent<BoxCollider>().enabled = false; // 關登入按鈕的碰撞判斷
        // The login button collider is turned off while the panel grows to 1.2 over 0.25 s. Close
        // then runs through oncomplete on this object.
        iTween.ScaleTo(this.gameObject, iTween.Hash("x", 1.2f, "y", 1.2f, "time", 0.25f, "easetype", iTween.EaseType.easeInQuart,
                                                    "oncomplete", "Close", "oncompletetarget", this.gameObject)); // hide Menu
    }

    public ENUM_LoginType GetLoginType()
    {
        return m_emLoginType;
    }

    #region 處理登入

    private void LoingServer_ByUI()
    {
        UnityEngine.Debug.Log("一般帳號登入...");

        // A UI login always uses Normal mode; the input text is copied into the fields that
        // SaveLoginSetting later persists.
        m_emLoginType = ENUM_LoginType.ENUM_LoginType_Normal;
        m_strAccount = m_AccountInput.Text;
        m_strPassword = m_PasswordInput.Text;

        // The request is sent before the settings are saved, so the saved credentials are the ones
        // just submitted.
        LoginState.LoginToPolicyServer(m_emLoginType, m_strAccount, m_strPassword, true);

        ProcessSaveLoginSetting();
    }

    /// <summary>
    /// 以 Facebook 登入成功
    /// </summary>
    private void LoginFacebook_Success(string FacebookID, string FacebookName)
    {
        UnityEngine.Debug.Log("使用Facebook帳號[" + FacebookID + "][" + FacebookName + "]登入");

        // The Facebook ID is used as both account and password. m_emLoginType is not changed here,
        // so whatever mode was last loaded or set is sent.
        m_strAccount = FacebookID;
        m_strPassword = FacebookID;

        LoginState.LoginToPolicyServer(m_emLoginType, m_strAccount, m_strPassword, true);
        ProcessSaveLoginSetting();
    }

    /// <summary>
    /// 以 Facebook 登入失敗
    /// </summary>
    private void LoginFacebook_Fail()
    {
        // A failure clears the password in the field and in storage, and saves at once.
        ClearPassWord();
    }

    private bool AutoLogin()
    {
        // The check short-circuits: the server setting is only tried when the saved user data
        // started no login.
        return AutoLogin_ByUserData() || AutoLogin_BySettingXML();
    }

    private bool AutoLogin_ByUserData()
    {
        if (m_GameSystemData.bAutoLogin)
        {
            UnityEngine.Debug.Log("自動登入");
        }

        // Copies the saved mode, account and password into the fields before they are checked.
        LoadLoginSetting();
        switch (m_emLoginType)
        {
            case ENUM_LoginType.ENUM_LoginType_Normal:
                {
                    if (m_GameSystemData.bSaveAccountName)
                    {
                        // The inputs are only prefilled when save-account is on. LoingServer_ByUI
                        // reads the inputs, not m_strAccount, so the login below sends whatever
                        // the fields hold.
                        m_AccountInput.Text = m_strAccount;
                        m_PasswordInput.Text = m_strPassword;
						RefreshLoginButton();
                    }

                    // 如果資料不夠，就不做了
                    if (m_strAccount.Length == 0 || m_strPassword.Length == 0)
                        return false;

                    // Returns true only when both stored strings are non-empty and bAutoLogin is
                    // set. For example, saved "abc" and "123" with bAutoLogin false returns false,
                    // and the panel opens prefilled.
                    if (m_GameSystemData.bAutoLogin)
                        LoingServer_ByUI();
                    else
                        return false;

                    return true;
                }
            default:
                break;
        }

        // Every non-Normal mode ends here and reports that no auto login started.
        UnityEngine.Debug.LogWarning("AutoLogin_ByUserData:未知的登入方式[" + m_emLoginType + "]");
        return false;
    }

    private bool AutoLogin_BySettingXML()
    {
        ServerSetting ServerSetting = Project2App.instance.GetServerSetting();

        // Both values must be non-empty. They are sent directly, without being copied into the
        // inputs or saved.
        if (ServerSetting.ID.Length > 0 && ServerSetting.Password.Length > 0)
        {
            LoginState.LoginToPolicyServer(ENUM_LoginType.ENUM_LoginType_Normal, ServerSetting.ID, ServerSetting.Password, true);
            return true;
        }

        return false;
    }


    /// <summary>
    /// 確認是否有存取被中止的資料
    /// </summary>
    public void CheckLogout()
    {
        CheckLogout(false);
    }

    public void CheckLogout(bool DirectShow)
    {
    }

    private void CB_Logout(tk2dUIItem uiItem)
    {
        Project2App.instance.ExitApplication();
    }
    #endregion

    public void ClearPassWord()
    {
        m_PasswordInput.Text = string.Empty;
        m_strPassword = string.Empty;
        // The emptied password is persisted at once, not only cleared on screen.
        SaveLoginSetting();
        RefreshLoginButton();
    }

    #region 處理
    public void ProcessSaveLoginSetting()
    {
        // bAutoLogin follows the toggle. With the toggle on, the next Open logs in from the saved
        // data; with it off, the stored credentials are wiped.
        if (m_GameSystemData.bSaveAccountName)
        {
            m_GameSystemData.bAutoLogin = true;
            SaveLoginSetting();
        }
        else
        {
            m_GameSystemData.bAutoLogin = false;
            ClearLoginSetting();
        }
    }
    #endregion

    #region SRC
    public void ClearLoginSetting()
    {
        // Resets the mode to Normal with empty strings and saves, so the next AutoLogin_ByUserData
        // finds empty strings and returns false.
        m_emLoginType = ENUM_LoginType.ENUM_LoginType_Normal;
        m_strAccount = string.Empty;
        m_strPassword = string.Empty;
        SaveLoginSetting();
    }

    public void SetLoginData_ForNewCreateAccount(string accountName, string password)
    {
        // A null name or password leaves everything unchanged, but empty strings are accepted. The
        // values go into the fields only; RefreshLoginButton still judges the input boxes, and
        // nothing is saved.
        if (accountName == null || password == null)
            return;

        m_strAccount = accountName;
        m_strPassword = password;

        RefreshLoginButton();
    }

    private void SaveLoginSetting()
    {
        // Copies the three fields into GameSystemData, then makes the manager write its data.
        m_GameSystemData.emLoginType = m_emLoginType;
        m_GameSystemData.AccountName = m_strAccount;
        m_GameSystemData.Password = m_strPassword;
        Project2App.instance.m_GameDataManager.SaveData();
    }

    private void LoadLoginSetting()
    {
        m_emLoginType = m_GameSystemData.emLoginType;
        m_strAccount = m_GameSystemData.AccountName;
        m_strPassword = m_GameSystemData.Password;
    }

    // 決定 Login 按鈕能不能按。條件是：帳號密碼輸入框兩個都不是空白字串
    private void RefreshLoginButton()
    {
        // A missing input counts as empty, and the short-circuit keeps Text from being read on a
        // null input. m_LoginButton and m_LoginDisableSprite must be assigned.
        if ( m_AccountInput == null
            || m_AccountInput.Text == string.Empty          
            || m_PasswordInput == null
            || m_PasswordInput.Text == string.Empty )
        {
            // Disables the button's click component and shows the overlay sprite, so the button
            // looks and acts disabled.
            m_LoginButton.enabled = false;
            m_LoginDisableSprite.gameObject.SetActive(true);
        }
        else
        {
            m_LoginButton.enabled = true;
            m_LoginDisableSprite.gameObject.SetActive(false);
        }
    }
    #endregion
    #region Button Callback
    private void OnSaveAccountToggleButtonToggle(tk2dUIToggleButton toggledUIToggleButton)
    {
        GameDataManager GameDataManager = Project2App.instance.m_GameDataManager;
        if (toggledUIToggleButton.IsOn)
        {
            GameDataManager.m_GameSystemData.bSaveAccountName = true;
        }
        else
        {
            GameDataManager.m_GameSystemData.bSaveAccountName = false;
        }
        // Each toggle change is saved at once, apart from any login.
        GameDataManager.SaveData();
    }

    private void OnAccountTextInputTextChange(GUITextInput uiItem)
    {
        RefreshLoginButton();
    }

    private void OnPasswordInputTextChange(GUITextInput uiItem)
    {
        RefreshLoginButton();
    }

    private void OnLoginButtonClick(tk2dUIItem uiItem)
    {
        LoingServer_ByUI();

        // Records the attempt time in real seconds since startup, unaffected by Time.timeScale,
        // after the login call has been made.
        GUILogin.instance.m_TimeStamp = Time.realtimeSinceStartup;
    }

    private void OnInstantLoginButtonClick(tk2dUIItem uiItem)
    {
        // Instant login skips the typed credentials and hands control straight to
        // LoginState.StartLogin.
        LoginState.StartLogin();

        GUILogin.instance.m_TimeStamp = Time.realtimeSinceStartup;
    }

    private void OnRegisterButtonClick(tk2dUIItem uiItem)
    {
        Close();
        // The login panel is hidden at once without its close tween before the register panel
        // animates open.
        GUILoginAccountRegister.instance.OpenEX();
    }

    private void OnGameRuleOk_Click_ForRegister(tk2dUIItem uiItem)
    {
        Close();
        GUILoginAccountRegister.instance.OpenEX();
    }

    public void OnFacebookLogin_Click(tk2dUIItem uiItem)
    {
        Project2App.instance.FacebookSys.FBLoginFacebook(LoginFacebook_Success, LoginFacebook_Fail);
    }

    private void OnGameRuleOk_Click_ForFaceook(tk2dUIItem uiItem)
    {
        m_bFacebook_GameRuleReaded = true;
        Project2App.instance.FacebookSys.FBLoginFacebook(LoginFacebook_Success, LoginFacebook_Fail);
    }

    public void OnAutoCreateBtn_Click(tk2dUIItem uiItem)
    {
    }

    private void OnGameRuleOk_Click_ForAutoCreate(tk2dUIItem uiItem)
    {
    }

    private void OnExitButtonClick(tk2dUIItem uiItem)
    {
        GUIOKCancelBox.instance.SetTitle(string.Format(GameDataDB.StrID(1703)));
        GUIOKCancelBox.instance.SetMessage(GameDataDB.StrID(7));
        GUIOKCancelBox.instance.SetOKButtonOnClick(OnExitOKClick);
        // Only the OK action is set here, and it exits the application through OnExitOKClick.
        GUIOKCancelBox.instance.OpenEX();
    }

    private void OnExitOKClick(tk2dUIItem uiItem)
    {
        Project2App.instance.ExitApplication();
    }
    #endregion
}
