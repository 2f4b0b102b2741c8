/*
 * An options menu singleton. Its music and sound toggles and sliders act on the app's audio as
 * soon as they change, and their values are written to GameSystemData and saved on Close. It also
 * has a language dropdown, Facebook binding, support and store links, and logout. When GameVersion
 * is 0 it shows server and account details and the logout button. A language change is committed
 * only from the close button, which saves and logs the game out. Facebook binding asks for
 * confirmation through the shared GUIOKCancelBox and then polls Update until the bound ID turns
 * non-zero.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[PrefabAttribute("Prefabs/HUD/Menu/OptionMenu")]
public class GUIOption : Singleton<GUIOption>
{
    #region 儲存 UI 物件
    public tk2dUIItem m_CloseButton;
    public GameObject m_InputMaskCollider;
    
    public TextMesh m_MusicText;
    public tk2dUIToggleControl m_MusicToggleControl;
    public tk2dUIScrollbar m_MusicScrollbar;
    public tk2dUIProgressBar m_MusicProgressBar;

    public TextMesh m_SoundText;
    public tk2dUIToggleControl m_SoundToggleControl;
    public tk2dUIScrollbar m_SoundScrollbar;
    public tk2dUIProgressBar m_SoundProgressBar;

    public TextMesh m_LanguageText;
    public ScrollDownMenu m_LanguageScrollDownMenu;
    #region 好友系統
    public TextMesh m_SocialTitle;
    public tk2dUIItem m_FbButton;
    public tk2dSprite m_FbIcon;
    public tk2dSprite m_FbButtonSprite;
    public TextMesh m_FbStatusText;
    public SmartTextMesh m_SocialNoteText;
    #endregion
    #region 客服相關物件
    public tk2dUIItem m_PrivacyButton;
    public TextMesh m_PrivacyText;
    public tk2dUIItem m_CustomerServiceButton;
    public TextMesh m_CustomerServiceText;
    public tk2dUIItem m_FbFanButton;
    public TextMesh m_FbFanText;
    public tk2dUIItem m_MoreAppButton;
    public TextMesh m_MoreAppText;
    public UserHeadPicture headPicture;
    #endregion
    public tk2dUIItem m_LogOutButton;
    public TextMesh m_LogOutButtonText;
    public TextMesh m_serverName;
    public TextMesh m_IPAddress;
    public TextMesh m_account;
    public TextMesh m_DeviceID;
    #endregion
    #region 每種語系的類別
    /// <summary>
    /// Holds the language picked in the dropdown. It stays pending until the close button compares
    /// it with the saved language.
    /// </summary>
    ENUM_LanguageType m_Language;
    /// <summary>
    /// The setter also moves the dropdown selection to the enum's integer value, so menu index i
    /// must match that value.
    /// </summary>
    public ENUM_LanguageType LanguageType
    {
        get { return m_Language; }
        set
        {
            m_Language = value;
            m_LanguageScrollDownMenu.SetSelectedText((int)m_Language);
        }
    }
    #endregion
    List<string> m_LanguageList = new List<string>();


    #region 物件生命週期
    /// <summary>
    /// Fills the static labels and the three language names. Index i shows string 1810+i, which
    /// lines up with the index the LanguageType setter selects.
    /// </summary>
    protected virtual void Awake()
    {

            m_MusicText.text = GameDataDB.StrID(1801);
            m_SoundText.text = GameDataDB.StrID(1802);
            m_LanguageText.text = GameDataDB.StrID(1806);
            m_LogOutButtonText.text = GameDataDB.StrID(1803);
            for (int i = 0; i < 3; i++)
            {
                m_LanguageList.Add(GameDataDB.StrID(1810 + i));
            }
            m_LanguageScrollDownMenu.SetDataToShow(m_LanguageList);
            m_SocialTitle.text = GameDataDB.StrID(1807);
            m_FbStatusText.text = GameDataDB.StrID(1808);
            m_SocialNoteText.UnwrappedText = GameDataDB.StrID(1820);
            m_FbButton.OnClickUIItem += OnFbButtonClick;


            m_PrivacyButton.OnClickUIItem += OnPrivacyButtonClick;
            m_CustomerServiceButton.OnClickUIItem += OnCustomerServiceButtonClick;
            // The fan-page button calls the Facebook system directly, with no handler in this
            // class.
            m_FbFanButton.OnClickUIItem += Project2App.instance.FacebookSys.FBOpenFanPage;
            m_MoreAppButton.OnClickUIItem += OnMoreAppButtonClick;
            m_PrivacyText.text = GameDataDB.StrID(1840);
            m_PrivacyText.GetComponent<MitShadowText>().UpdateFont();
            m_CustomerServiceText.text = GameDataDB.StrID(1843);
            m_CustomerServiceText.GetComponent<MitShadowText>().UpdateFont();
            m_FbFanText.text = GameDataDB.StrID(1844);
            m_FbFanText.GetComponent<MitShadowText>().UpdateFont();
            m_MoreAppText.text = GameDataDB.StrID(1842);
            m_MoreAppText.GetComponent<MitShadowText>().UpdateFont();

    }

    void Start()
    {
        InitPos();
        m_CloseButton.OnClickUIItem += OnCloseButtonClick;
        m_LogOutButton.OnClickUIItem += OnLogOutButtonClick;

        m_MusicToggleControl.OnToggle += OnMusicToggleControlButtonToggle;
        m_SoundToggleControl.OnToggle += OnSoundToggleControlButtonToggle;

        m_MusicScrollbar.OnScroll += OnMusicScrollbarScroll;
        m_SoundScrollbar.OnScroll += OnSoundScrollbarScroll;

        BoxCollider tempBox = m_InputMaskCollider.GetComponent<BoxCollider>();
        tempBox.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1.0f);

        // GameVersion 0 shows the server, IP, account and device labels and the logout button; any
        // other value hides all five.
        if(Project2App.instance.GameVersion == 0)
        {
            m_serverName.gameObject.SetActive(true);
            m_IPAddress.gameObject.SetActive(true);
            m_account.gameObject.SetActive(true);
            m_DeviceID.gameObject.SetActive(true);
            m_LogOutButton.gameObject.SetActive(true);
        }
        else
        {
            m_serverName.gameObject.SetActive(false);
            m_IPAddress.gameObject.SetActive(false);
            m_account.gameObject.SetActive(false);
            m_DeviceID.gameObject.SetActive(false);
            m_LogOutButton.gameObject.SetActive(false);
        }

        //根據 GameSystemData 的語系內容改變現在選到的語系
        LanguageType = Project2App.GetGameSystemData().languageType;
        // The dropdown's click state is initialised after the saved language has been selected.
        m_LanguageScrollDownMenu.m_ScrollListDynamicListController.InitNowClickID();
    }
    /// <summary>
    /// Ticks the Facebook system. Besides Unity's per-frame call, this also runs every 0.1 s when
    /// started by OnFbButtonClickCallback. That repeating call is cancelled once BindedOpenID
    /// becomes non-zero.
    /// </summary>
    void Update()
    {
        Project2App.instance.FacebookSys.Update();
        if ((int)Project2App.instance.m_GameDataManager.m_GameSystemData.BindedOpenID != 0)
        {
            if (IsInvoking("Update"))
            {
                CancelInvoke("Update");
            }
        }
    }
    #endregion
    #region 介面
    /// <summary>
    /// The social note is marked for layout and forced to update before the base open, so its
    /// wrapping is current.
    /// </summary>
    public virtual void OpenEX()
    {
        gameObject.SetActive(true);
        m_SocialNoteText.NeedsLayout = true;
        m_SocialNoteText.ForceUpdate();
        base.OpenEX();
    }

    /// <summary>
    /// The audio controls are loaded from saved data and the server info is filled in before the
    /// base open. The Facebook button state is refreshed after it.
    /// </summary>
    public override void Open()
    {
        Project2App.instance.FacebookSys.Update();
        Project2App.instance.AddShowTranslucentMaskMenuList(gameObject);
        Project2App.instance.mapManager.AddLockInputMenuList(gameObject);
        InitFromSaveData();

        Singleton<GUIRoot>.instance.AddOpenUI(this);
        GetServerInfo();
        base.Open();
        UpdateFbButton();

        // The head picture is driven by the Facebook profile only when GameVersion is 0; otherwise
        // it is hidden.
        if (Project2App.instance.GameVersion == 0)
        {
            headPicture.SetFacebookID(FacebookLogin.GetPlayerProfile().Id);
        }
        else
        {
            headPicture.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Re-enables the close button that CloseEX disabled, then writes the audio settings back and
    /// saves them. It also collapses the language list and unregisters from GUIRoot and the mask
    /// and lock lists.
    /// </summary>
    public override void Close()
    {
        base.Close();
        m_CloseButton.enabled = true;
        Project2App.instance.RemoveShowTranslucentMaskMenuList(gameObject);
        Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);
        UIDataToSaveData();
        m_LanguageScrollDownMenu.ShowList(false);
        Singleton<GUIRoot>.instance.RemoveOpenUI(this);
    }
    public override void CloseEX()
    {
        base.CloseEX();
        m_CloseButton.enabled = false;
    }
    #endregion

    //將存放的 Console_Option 資訊帶入遊戲設定 GUI 中。
    public void InitFromSaveData()
    {
        //存取 GameSystemData 的音量大小來初始化
        GameSystemData gameSystemData = Project2App.instance.m_GameDataManager.m_GameSystemData;
        // With no system data the controls keep whatever values they already had.
        if (gameSystemData == null)
            return;

        // A toggle that is on means not muted. The scrollbar and the progress bar get the same
        // volume, so they start in sync.
        m_MusicToggleControl.IsOn = !gameSystemData.bMusicMute;
        m_MusicScrollbar.Value = gameSystemData.MusicVol;
        m_MusicProgressBar.Value = gameSystemData.MusicVol;

        m_SoundToggleControl.IsOn = !gameSystemData.bSoundMute;
        m_SoundScrollbar.Value = gameSystemData.SoundVol;
        m_SoundProgressBar.Value = gameSystemData.SoundVol;
    }
    //將 GUI 的遊戲設定資訊存入玩家的遊戲資料物件中
    public void UIDataToSaveData()
    {
        // Volumes are read only from the scrollbars, and SaveData persists the result right away.
        GameSystemData gameSystemData = Project2App.instance.m_GameDataManager.m_GameSystemData;
        if (gameSystemData == null)
            return;

        gameSystemData.bMusicMute = !m_MusicToggleControl.IsOn;
        gameSystemData.MusicVol = m_MusicScrollbar.Value;
        gameSystemData.bSoundMute = !m_SoundToggleControl.IsOn;
        gameSystemData.SoundVol = m_SoundScrollbar.Value;
        Project2App.instance.m_GameDataManager.SaveData();
    }

    /// <summary>
    /// A BindedOpenID of 0 means no account is bound, and the button shows the unbound icon and
    /// text. A non-zero ID shows the bound icon and text and disables the button.
    /// </summary>
    public void UpdateFbButton()
    {
        if ((int)Project2App.instance.m_GameDataManager.m_GameSystemData.BindedOpenID == 0)
        {
            m_FbButtonSprite.SetSprite("Icon_facebook_2");
            m_FbStatusText.text = GameDataDB.StrID(1809);
        }
        else
        {
            m_FbButtonSprite.SetSprite("Icon_facebook_shine");
            m_FbStatusText.text = GameDataDB.StrID(1808);
            m_FbButton.enabled = false;
        }
    }

    #region 介面元件事件
    /// <summary>
    /// CloseEX runs first. If the pending language differs from the saved one, the language is
    /// stored and saved, the audio settings are saved, and the game logs out so the new language is
    /// loaded. If it is unchanged, nothing more happens.
    /// </summary>
    void OnCloseButtonClick(tk2dUIItem uiItem)
    {
        CloseEX();
        if (m_Language != Project2App.GetGameSystemData().languageType)
        {
            Project2App.GetGameSystemData().languageType = m_Language;
            Project2App.instance.m_GameDataManager.SaveData();
            UIDataToSaveData();
            Project2App.instance.GameLogOut(true);            
        }
    }

    public void OnFbButtonClick(tk2dUIItem uiItem)
    {
        ShowBindFBMessage();
    }

    /// <summary>
    /// Only the OK handler is attached. The confirm box drops it again in its own Close.
    /// </summary>
    public void ShowBindFBMessage()
    {
        Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(1832));
        Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(1845));
        Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnFbButtonClickCallback);
        Singleton<GUIOKCancelBox>.instance.OpenEX();

    }

    /// <summary>
    /// Login starts only while no account is bound, so a second confirmation after binding does
    /// nothing.
    /// </summary>
    void ConfirmBindFB(tk2dUIItem uiItem)
    {
        if ((int)Project2App.instance.m_GameDataManager.m_GameSystemData.BindedOpenID == 0)
        {
            Project2App.instance.FacebookSys.FBLoginFacebook(new LoginFacebookSucces_Callback(FacebookLoginSuccess), new LoginFacebookFaile_Callback(FacebookLoginFail));
            Debug.Log("開始登入Facebook");
        }
    }
    /// <summary>
    /// Starts polling Update after 0.1 s and then every 0.1 s. The polling stops when the bound ID
    /// becomes non-zero or when the login fails.
    /// </summary>
    public void OnFbButtonClickCallback(tk2dUIItem uiItem)
    {
        ConfirmBindFB(null);
        
        
        InvokeRepeating("Update", 0.1f, 0.1f);
    }

    /// <summary>
    /// Opens the privacy policy page in the system browser.
    /// </summary>
    public void OnPrivacyButtonClick(tk2dUIItem uiItem)
    {
        Application.OpenURL("http://www.pelmevel.example/privacy_for_android.html");
    }

    /// <summary>
    /// Builds a support email. It gives up if there is no role data (with a warning) or no packing
    /// info (silently).
    /// </summary>
    public void OnCustomerServiceButtonClick(tk2dUIItem uiItem)
    {
        // 取得玩家的角色資訊
        S_RoleData playerData = Project2App.instance.roleSystem.GetRoleData();
        if (playerData == null)
        {
            Debug.LogWarning("無法取得玩家角色資訊");
            return;
        }

        // 取得玩家的版本資訊
        S_PackingInfo packingInfo = PackingInfoMgr.GetNowPackingInfo();
        if (packingInfo == null)
            return;
        
        // 問題主題
        VoxelBusters.NativePlugins.MailShareComposer m_MailShareComposer = new VoxelBusters.NativePlugins.MailShareComposer();
        m_MailShareComposer.Subject = GameDataDB.StrID(2501);
        // 問題內容
        m_MailShareComposer.Body = GameDataDB.StrID(2502);
        //RoleName
        m_MailShareComposer.Body += playerData.baseRoleData.roleName;
        m_MailShareComposer.Body += "\n";
        //帳號ID        
        m_MailShareComposer.Body += GameDataDB.StrID(2503);
        m_MailShareComposer.Body += playerData.accountData.supportCode;
        m_MailShareComposer.Body += "\n";
        //裝置OS、型號
        m_MailShareComposer.Body += GameDataDB.StrID(2504);
        m_MailShareComposer.Body += "\n";
        m_MailShareComposer.IsHTMLBody = false;
        // 設定收件人信箱
        m_MailShareComposer.ToRecipients = packingInfo.m_mailToRecipients;
        // The recipients come from the current packing info, and the native share view is shown
        // with no completion callback.
        NPBinding.Sharing.ShowView(m_MailShareComposer, null);
    }

    /// <summary>
    /// Opens a store search page.
    /// </summary>
    public void OnMoreAppButtonClick(tk2dUIItem uiItem)
    {
        Application.OpenURL("market://search?q=pub:Pelmevel XL");
    }

    /// <summary>
    /// Asks for confirmation through the shared box; only OK leads to OnLogOutOKClick.
    /// </summary>
    void OnLogOutButtonClick(tk2dUIItem uiItem)
    {
        Singleton<GUIOKCancelBox>.instance.SetTitle(String.Format(GameDataDB.StrID(1703)));
        Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(1805));
        Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnLogOutOKClick);
        Singleton<GUIOKCancelBox>.instance.OpenEX();
    }

    /// <summary>
    /// Turns off auto-login before logging out, so the next start does not sign straight back in.
    /// Facebook is logged out first when it is signed in.
    /// </summary>
    public void OnLogOutOKClick(tk2dUIItem uiItem)
    {
        Project2App.instance.m_GameDataManager.m_GameSystemData.bAutoLogin = false;
        // 判斷是否登入 FB 帳號, 若有先登出
        if (Project2App.instance.FacebookSys.IsLoggedIn())
        {
            Project2App.instance.FacebookSys.FBLogoutFacebook();
        }
        Project2App.instance.GameLogOut(true);
    }
    #region 背景音效
    void OnMusicToggleControlButtonToggle(tk2dUIToggleButton toggledUIToggleButton)
    {
        if (toggledUIToggleButton.IsOn == true)
        {
            Project2App.instance.SetBGMusicMute(false);
        }
        else
        {
            Project2App.instance.SetBGMusicMute(true);
        }
    }
    /// <summary>
    /// One toggle drives three outputs: background sound, effect sound, and the UI audio source.
    /// </summary>
    void OnSoundToggleControlButtonToggle(tk2dUIToggleButton toggledUIToggleButton)
    {
        if (toggledUIToggleButton.IsOn == true)
        {
            Project2App.instance.SetBGSoundMute(false);
            Project2App.instance.SetEffectSoundMute(false);
            tk2dUIAudioManager.Instance.audio.mute = false; //UIEvent的音效物件開啟
        }
        else
        {
            Project2App.instance.SetBGSoundMute(true);
            Project2App.instance.SetEffectSoundMute(true);
            tk2dUIAudioManager.Instance.audio.mute = true; // UIEvent的音效物件關閉
        }
    }
    /// <summary>
    /// The new volume is applied at once but saved only when the menu closes.
    /// </summary>
    void OnMusicScrollbarScroll(tk2dUIScrollbar scrollableBar)
    {
        Project2App.instance.SetBGMusicVolume(scrollableBar.Value);
    }
    /// <summary>
    /// One slider value sets background sound, effect sound and UI audio volume alike.
    /// </summary>
    void OnSoundScrollbarScroll(tk2dUIScrollbar scrollableBar)
    {
        Project2App.instance.SetBGSoundVolume(scrollableBar.Value);
        Project2App.instance.SetEffectSoundVolume(scrollableBar.Value);
        tk2dUIAudioManager.Instance.audio.volume = scrollableBar.Value;
    }
#endregion
    #endregion

    /// <summary>
    /// Reads the ConnectSetting XML resource with external resolution turned off. The text of
    /// ConnectSettingURL names the element to find under LoadFromWebServer, whose URL child is the
    /// server IP. If the resource or any checked node is missing, the method returns before
    /// writing, so all four labels keep their old text.
    /// </summary>
    void GetServerInfo()
    {
        TextAsset end = (TextAsset)Resources.Load("ConnectSetting", typeof(TextAsset));
        if (end == null)
            return;

        System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
        doc.XmlResolver = null;
        doc.LoadXml(end.text);
        System.Xml.XmlNode node = doc.SelectSingleNode("descendant::OperatorSetting");
        if (node == null)
            return;

        string operateString = node.SelectSingleNode("descendant::ConnectSettingURL").InnerText;

        node = doc.SelectSingleNode("descendant::LoadFromWebServer");
        if (node == null)
            return;

        System.Xml.XmlNode subNode = node.SelectSingleNode("descendant::" + operateString);
        if (subNode == null)
            return;

        string serverIP = subNode.SelectSingleNode("descendant::URL").InnerText;

        m_serverName.text = "伺服器:" + operateString;
        m_IPAddress.text = "IP位址:" + serverIP;
        m_account.text = "帳號:" + Project2App.instance.roleSystem.GetRoleData().accountData.accountName;
        m_DeviceID.text = "裝置ID:" + SystemInfo.deviceUniqueIdentifier;
    }

    /// <summary>
    /// Binds the Facebook ID to the account and stores it in the role's temp data. Polling
    /// continues here and stops only once Update sees a non-zero bound ID.
    /// </summary>
    private void FacebookLoginSuccess(string facebookID, string facebookName)
    {
        JsonSlot_AccountManager.BindOpenID(ENUM_OpenIDType.ENUM_OpenID_Facebook, facebookID);
        Project2App.instance.roleSystem.GetRoleData().tempRoleData.bindID = facebookID;
    }

    /// <summary>
    /// Shows an error box and stops the polling that OnFbButtonClickCallback started.
    /// </summary>
    private void FacebookLoginFail()
    {
        Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1830), GameDataDB.StrID(1828), ENUM_MessageBoxType.OK);
        if (IsInvoking("Update"))
        {
            CancelInvoke("Update");
        }
    }
}
