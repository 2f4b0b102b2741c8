/*
 * Boots the game and then serves as its central application object. It also owns the per-game
 * systems, the three audio sources and the translucent-mask bookkeeping, and it routes scene
 * changes. The initialize override seeds randomness, creates GameDataManager and Mit2DSystem and
 * checks connectivity. It then starts InitializeNormalGame, which reads config, language, DB files
 * and resources strictly in order, builds the message queue, server handlers, systems, states,
 * client commands and audio, and finally moves to LoginState. Every state change by name passes
 * through LoadingState, which holds the target state, scene and parameter. Update pumps the
 * message queue, drives the background-music repeat cycle and logs out after ten minutes without a
 * primary-button press.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using Holoville.HOTween;

using GameFramework;

public class Project2App : NetGameApplication
{
    /// <summary>
    /// Holds UI flags; the left/right menu flag starts as open (true) for every new instance.
    /// </summary>
    public class S_UIStatus
    {
        public bool m_LeftRightMenuOpen;

        public S_UIStatus()
        {
            m_LeftRightMenuOpen = true;
        }

        /// <summary>
        /// Wraps the public field without adding checks, so callers may write either the property
        /// or the field.
        /// </summary>
        public bool IsLeftRightMenuOpen
        {
            get { return m_LeftRightMenuOpen; }
            set { m_LeftRightMenuOpen = value; }
        }
    }
    // 參數設定檔案讀取
    private Project2ConfigReader m_ConfigReader = new Project2ConfigReader();

    /// <summary>
    /// Set true only at the very end of InitializeNormalGame, after every system and state exists;
    /// it stays false when initialize stops at the connectivity check.
    /// </summary>
    [HideInInspector]
    public bool InitializeOK = false;

    public TalkingDataManager m_TalkingDataManager;
    /// <summary>
    /// Start overwrites this and the next two managers with GetComponent on this same GameObject,
    /// which yields null when that component is not attached there.
    /// </summary>
    public BrabeRix m_TextureManager;  // 放在Managers GameObject
    public CharacterResourceManager m_CharacterResourcesManager;  // 放在Managers GameObject
    public SoundResourceManager m_SoundResourcesManager;  // 放在Managers GameObject
    public bool m_firstLogin = false; //這個裝置,有沒有登入過

    // BG音樂相關
    private AudioSource AudioSource_BackMusic;
    private AudioSource AudioSource_BackSound;
    private AudioSource AudioSource_SoundEffect;

    /// <summary>
    /// Seconds of silence between background-music repeat cycles; zero or negative makes
    /// Update_BGMousic do nothing, and exactly -1 also makes SetBGMusic loop the clip.
    /// </summary>
    private float BackMusicCoolDown;
    /// <summary>
    /// Counts down by Time.deltaTime while the cool-down pause is running; greater than zero means
    /// the music is currently waiting.
    /// </summary>
    private float BackMusicCoolDownTimer;
    /// <summary>
    /// How many times the current clip has played in this cycle, 1 or 2; Update_BGMousic replays
    /// once when it is 1.
    /// </summary>
    private int BackMusicPlayerTimes;

    public BroadcastMessage m_BroadcastMessage;     // 十連鐵匠獲得物品

    // 讓顯示物件地方縮放的
    [HideInInspector]
    public float m_MitHUDScale = 1.0f;

    public S_UIStatus m_UIStatus = new S_UIStatus();

    // 目前顯示一個TranslicentMask的物件
    private List<GameObject> ShowTranslucentMaskMenuList = new List<GameObject>();

    private bool m_AutoReConnect = true;

	/// <summary>
	/// Casts the base class's static _instance with as, so it is null when that instance is not a
	/// Project2App; the static helpers below dereference it without checking.
	/// </summary>
	public static Project2App instance
	{
		get { return GameApplication._instance as Project2App; }
    }
	
    public RoleSystem roleSystem { get; private set; }
    public Mit2DSystem mit2DSystem { get; private set; }
    public MapManager mapManager { get; set; }          // MapManager
    public CombatManager combatManager { get; private set; }    // CombatManager
    public PKManager pkManager { get; set; }
    public CombatHistoryManager m_CombatHistoryManager { get; private set; }
    public ItemMallManager m_ItemMallManager { get; private set; }
    public GameDataManager m_GameDataManager { get; private set; }
    public FacebookSystem FacebookSys { get; private set; }

    /// <summary> 公會系統 </summary>
    public GuildSystem m_GuildSystem { get; private set; }
    
    /// <summary> 排行榜 </summary>
    public RankSystem m_RankSystem { get; private set; }

    public ItemmallSystem itemmallSystem { get; private set; }
    public VisitSystem m_VisitSystem { get; private set; }

    public ChannelSystem m_ChannelSystem { get; private set; }

    /// <summary>
    /// Returns null until InitGameSystem has run inside InitializeNormalGame.
    /// </summary>
    public static RoleSystem GetRoleSystem()
    {
        return instance.roleSystem;
    }

    /// <summary>
    /// m_GameDataManager is created in initialize before the connectivity check, so
    /// CheckInternetConnect can already call this.
    /// </summary>
    public static GameSystemData GetGameSystemData()
    {
        return instance.m_GameDataManager.m_GameSystemData;
    }

    /// <summary>
    /// Nothing in this file assigns it after the declaration, so GameVersion returns this value and
    /// the non-Taiwan test in InitGameSystem then depends only on BindedOpenID.
    /// </summary>
    static private ENUM_GameVersion m_GameVersion = ENUM_GameVersion.ENUM_GameVersion_Australia;

    public DateTime RequestNowTime { get; set; }
    public TimeSpan CorrectionTime { get; set; }
    /// <summary>
    /// Adds the measured offset and the whole-hour zone to UTC: for example, at 02:00:00 UTC with
    /// CorrectionTime +30 s and m_ServerTimeZone 8, it returns 10:00:30.
    /// </summary>
    public DateTime ServerTimeNow
    {
        get 
        {
            return DateTime.UtcNow + CorrectionTime + (new TimeSpan(m_ServerTimeZone, 0, 0));
        }
    }

    /// <summary>
    /// Whole hours east of UTC, applied as a TimeSpan of that many hours in ServerTimeNow.
    /// </summary>
    [HideInInspector]
    public int m_ServerTimeZone = 0;    // 時區

    /// <summary> 遊戲系統每天更新時間 </summary>
    [HideInInspector]
    public int m_GameSysDailyResetHour = 0;    

    public bool isShowDebugMessage = false;

    /// <summary>
    /// realtimeSinceStartup of the last primary mouse press or tap; starting at 0 means the first
    /// idle timeout is measured from startup.
    /// </summary>
    private float m_LastInputTime = 0.0f;

    /// <summary>下一次進入的關卡場景</summary>
    private ENUM_Level m_NextLevel;
    public ENUM_Level NextLevel
    {
        get { return m_NextLevel; }
        set { m_NextLevel = value; }
    }

    /// <summary>
    /// Created at the end of initialize, and only when the connectivity check passes, so it is null
    /// before that; the property hands out the list itself.
    /// </summary>
    private List<int> m_BuildingCompleteDuringCombat;
    public List<int> BuildingCompleteDuringCombat { get { return m_BuildingCompleteDuringCombat; } }

    public bool m_GameLevelUpFlag = false;

    /// <summary>
    /// 是否剛從 管理 場景 換地圖 到 拜訪
    /// </summary>
    private bool m_MapExpandTransferFlag = false;
    public bool MapExpandTransferFlag { get { return m_MapExpandTransferFlag; } set { m_MapExpandTransferFlag = value; } }

    /// <summary> Combat Scene 是否有進去過一次，如果有得話，Release Asset Bundle 的時候要最後再解CombatResource </summary>
    private bool m_EnteredCombatScene = false;
    public bool EnteredCombatScene { get { return m_EnteredCombatScene; } set { m_EnteredCombatScene = value; } }

    /// <summary> 是哪一個原因被踢下線 </summary>
    public ENUM_DisconnectType m_DisconnectType;

    private bool m_DePauseFlag = false;
    /// <summary>
    /// True for one second after the app resumes from pause; ResetDePauseFlag clears it.
    /// </summary>
    public bool DePauseFlag { get { return m_DePauseFlag; } } 

    // 使用者背景圖片的資源名稱
    private string m_BackgroundTextureName = null;
    public string BackgroundTextureName { get { return m_BackgroundTextureName; } set { m_BackgroundTextureName = value; } }
    private bool m_DuplicateLoginFlag = false;
    public bool DuplicateLoginFlag { get { return m_DuplicateLoginFlag; } set { m_DuplicateLoginFlag = value; } }

    private bool m_iOSReviewFlag = false;
    public bool iOSReviewFlag { get { return m_iOSReviewFlag; } set { m_iOSReviewFlag = value; } }

    public ENUM_GameVersion GameVersion
    {
        get { return m_GameVersion; }        
    }

    /// <summary>
    /// realtimeSinceStartup when the app was last paused, compared against the time on resume.
    /// </summary>
    private float m_OnApplicationPauseTime;
    public float m_GUIOkCancelBoxZ;
        
	/// <summary>
	/// base.Start runs first; the three managers are then read from this GameObject.
	/// </summary>
	void Start()
	{
        base.Start();
		m_TextureManager = GetComponent<BrabeRix>();
        m_CharacterResourcesManager = GetComponent<CharacterResourceManager>();
        m_SoundResourcesManager = GetComponent<SoundResourceManager>();
	}
	// override this method
	public override void Update()
    {
        // Base update runs before the front-end message queue is pumped, once per frame.
        base.Update();
        // front-end event handle
        MessageQueueSystem.getInstance().update();

        Update_BGMousic();

        // Auto Logout when idle 10 minutes
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            // Only KeyCode.Mouse0 resets the idle timer; other keys and buttons do not.
            m_LastInputTime = Time.realtimeSinceStartup;
        }

        // With the last press at 100 s, this fires once realtime passes 700 s; resetting the timer
        // to now keeps it from firing again on the next frame, and GameLogOut(false) disconnects
        // without restarting.
        if (Time.realtimeSinceStartup > m_LastInputTime + (60.0f * 10.0f))
        {
            m_LastInputTime = Time.realtimeSinceStartup;
            m_AutoReConnect = false;
            GameLogOut(false);
        }
	}

    void OnDestroy()
    {
    }

    /// <summary>
    /// Disconnects the game server and then the chat server when serverSevice exists, then lets
    /// LocalNotificationSys react to the quit.
    /// </summary>
    void OnApplicationQuit()
    {
        Debug.Log("Quit Game");

        // 通知 Server 這場遊戲停止
        if (serverSevice != null)
        {
            serverSevice.DisconnectGameServer();
            serverSevice.DisconnectChatServer();
        }

        LocalNotificationSys.OnApplicationQuit();
    }

	/// <summary>
	/// On pause the time is stored; on resume, a gap over 90 s restarts the game unless
	/// itemmallSystem reports an order in progress. For example, paused at 200 s and resumed at 291
	/// s gives 91, which restarts.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{
        base.OnApplicationPause(pauseStatus);

        if (pauseStatus)
        {
            m_OnApplicationPauseTime = Time.realtimeSinceStartup;
        }
        else
        {
            // 背景待超過1.5分鐘(90s)，重新登入
            if (Time.realtimeSinceStartup - m_OnApplicationPauseTime > 90.0f)
            {
                // 訂單處理中，就不要re-login
                if (instance.itemmallSystem == null ||
                    (instance.itemmallSystem != null && !instance.itemmallSystem.CheckIfMakingOrder()))
                {
                    GameReStart();
                }
            }

            // Set on every resume, including one that restarts; Invoke finds ResetDePauseFlag by
            // its string name, so renaming that method stops the reset.
            m_DePauseFlag = true;
            Invoke("ResetDePauseFlag", 1f);
        }
	}

    private void ResetDePauseFlag()
    {
        m_DePauseFlag = false;
    }

    private void GameResume()
    {
    }
    #region 關閉遊戲功能

    /// <summary>
    /// Disconnects the game and chat servers when serverSevice exists; only restartGame true goes
    /// on to GameReStart.
    /// </summary>
    public void GameLogOut(bool restartGame)
    {
        Debug.Log("GameLogOut");

        // 通知 Server 這場遊戲已經結束
        if (serverSevice != null)
        {
            serverSevice.DisconnectGameServer();
            serverSevice.DisconnectChatServer();
        }

        if (restartGame)
        {
            GameReStart();
        }
    }

    /// <summary>
    /// Saves game data first, while the manager is still alive, then tears down. It destroys the
    /// GameObject named Application, kills all HOTween tweens, releases every asset bundle, unloads
    /// unused assets, collects garbage, releases the GUI manager and loads the scene named Start.
    /// </summary>
    public void GameReStart()
    {
        Debug.Log("GameReStart");

        m_GameDataManager.SaveData();

        GameObject game = GameObject.Find("Application");
        Destroy(game);

        HOTween.Kill();

        // Release AssetBundle
        ResourceMgr.ReleaseAssetBundleAll();
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        guiManager.Release();

        Application.LoadLevel("Start");
    }
    #endregion

    override protected void initialize()
    {
        // Base initialization runs before anything here uses serverSevice, messageService or
        // guiManager.
        base.initialize();

        // 遊戲初始化
        // 初始亂數 Random
        UnityEngine.Random.seed = System.DateTime.Now.Hour *
                                System.DateTime.Now.Minute *
                                System.DateTime.Now.Second +
                                (int)System.DateTime.Now.Ticks;

        // Turns on tween recycling and safe mode and logs only errors; HOTween.Kill elsewhere
        // affects HOTween tweens, not these.
        DG.Tweening.DOTween.Init(true, true, DG.Tweening.LogBehaviour.ErrorsOnly);

        m_GameDataManager = new GameDataManager();
        mit2DSystem = new Mit2DSystem();
        // Passes whatever GameObject.Find returns for the name tk2dCamera, which is null when no
        // such object exists.
        mit2DSystem.SetGUICamera(GameObject.Find("tk2dCamera"));

        // When offline, a message box is shown and initialization ends here; the loading
        // coroutine, frame-rate cap and combat-building list are never set, and its OK button
        // restarts the game.
        if (!this.CheckInternetConnect())
        {
            return;
        }

        // StartCoroutine returns at the coroutine's first yield, so the next two lines run long
        // before loading finishes.
        StartCoroutine(InitializeNormalGame());

        Application.targetFrameRate = 30;
        m_BuildingCompleteDuringCombat = new List<int>();
    }

    // 以前的版本跟現在差異很大..所以跳過原始初始化工作
    private IEnumerator InitializeNormalGame()
    {
        // Each yield return StartCoroutine waits for the nested coroutine to finish. Config,
        // resource paths, language, DB files and resource download therefore complete one after
        // another before any system is created.
        Debug.Log("Initialize Normal Game Mode");

        Project2App_UI.InitUI(guiManager);
            

        ResourceMgr.Init();

        // Must finish before the packing-info check and before LoadAllResourcePath, which reads
        // settings through m_ConfigReader.
        yield return StartCoroutine(m_ConfigReader.ReadConfig());

        // 刪除不需要的GameData
        m_GameDataManager.CheckDetelableGameData();

        // 確認包裝後，開啟TalkingData
        if (PackingInfoMgr.GetNowPackingInfo().TalkingDataID != string.Empty)
        {
            // Started only when the current packing info carries a non-empty TalkingDataID.
            m_TalkingDataManager.StartTalkingData();
        }

        

        ResourceMgr.ResetResourceDB();

        if ( C_ResourceControl.NowResourceType == ENUM_ResourceType.RunTime )
        {
            // Web resource paths are loaded only when resources are of the RunTime type; other
            // types skip straight to language loading.
            yield return StartCoroutine( ResourceWebPathMgr.LoadAllResourcePath(m_ConfigReader) );
        }

        // 讀取語言
        yield return StartCoroutine(ReadLanguage());

        // 讀取DB檔
        yield return StartCoroutine(ReadGameDB(ENUM_GameDB_Lv.All));


        // 初始化Resource System
        yield return StartCoroutine(InitResourceSystem());

        // 第一次Patch的完成EventTrack
        if ( m_GameDataManager.m_GameSystemData.IsFirstPatched == false )
        {
            // Sends the event with a single placeholder entry, then sets IsFirstPatched and saves,
            // so the event is sent once per stored game data.
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("None", 0);
            instance.m_TalkingDataManager.OnEvent("FirstPatchCompleted", dic);

            m_GameDataManager.m_GameSystemData.IsFirstPatched = true;
            m_GameDataManager.SaveData();
        }

        // Sounds are preloaded only after the resource download above has finished.
        m_SoundResourcesManager.PreLoadAllSound();

        InitMessageQueue();

        // Server handlers are registered before InitGameSystem hands serverSevice to RoleSystem.
        InitServerEventHandler();

        InitGameSystem();

        InitGameState();

        InitClientCommand();

        // Comes after DB loading because it ends with PlayBGMusicByGUID, which reads
        // GameDataDB.SoundDB.
        InitBackSound();

        InitializeOK = true;

        Singleton<GUILoading>.instance.Close();

        // Closes the loading UI and reaches LoginState by way of LoadingState, so InitGameState
        // must already have registered both.
        ChangeStateByLoading("LoginState");

        // 轉換 DB v1/v2 to v3
        Mit2DUtility.ConvertTrapDBToUnitDB();
    }

    // 取得config檔的server設定
    public PolicyServerSetting GetPolicyServerSetting()
    {
        // These three getters return what ReadConfig produced, so they are meaningful only after
        // that step of InitializeNormalGame.
        return m_ConfigReader.GetPolicyServerSetting();
    }

    public ServerSetting GetServerSetting()
    {
        return m_ConfigReader.GetServerConfig();
    }

    public WebServerSetting GetWebServerSetting()
    {
        return m_ConfigReader.GetWebServerConfig();
    }

    private IEnumerator ReadGameDB(ENUM_GameDB_Lv Lv)
    {
        // Clears any existing DBInfos before InitGameDB. It then preloads the DBF resources before
        // LoadDBF parses them, with the loading screen set to each step at progress 0.
        if ( GameDataDB.DBInfos != null )
        {
            GameDataDB.DBInfos.Clear();
        }
        GameDataDB.InitGameDB();

        Debug.Log("載入所有DBF檔");
        Singleton<GUILoading>.instance.SetStep(ENUM_ResourceStep.DownLoadDBF, 0);
        yield return StartCoroutine(ResourceMgr.PreLoadResource(ENUM_GameResourceType.DBF));
        Singleton<GUILoading>.instance.SetStep(ENUM_ResourceStep.InitDBF, 0);
        yield return StartCoroutine(GameDataDB.LoadDBF(Lv));
    }

    private IEnumerator ReadLanguage()
    {
        Debug.Log("載入所有Language檔");
        // Preloads language resources, then loads them synchronously; the final yield only ends
        // the coroutine one frame later.
        yield return StartCoroutine(ResourceMgr.PreLoadResource(ENUM_GameResourceType.Language));
        GameDataDB.LoadLanguage();
        yield return true;
    }

    // 從 Web 去取得資源
    private IEnumerator ReadGameDB_FromUrl(ENUM_GameDB_Lv Lv)
    {
        // 讀取DBF檔
        yield return StartCoroutine(GameDataDB.LoadDBF_FromUrl(Lv));

        // Loads DBF files from the web first, then language, each finishing before the next
        // starts.
        yield return StartCoroutine(GameDataDB.LoadLanguage_FromUrl());
    }

    public void ReloadObjc_FromUrl()
    {
        // Fire-and-forget: the caller gets no signal when the reload completes.
        StartCoroutine(ReloadObjc_Yield());
    }

    private IEnumerator ReloadObjc_Yield()
    {
        yield return StartCoroutine(GameDataDB.LoadDBF_FromUrl(ENUM_GameDB_Lv.All));
        yield return StartCoroutine(GameDataDB.LoadLanguage_FromUrl());
    }

    // 重新讀取決定Game Object的資料
    public void ReloadObjc()
    {
        // Reloads from local resources rather than from the web.
        ReloadObjc_FromResource();
    }

    private void ReloadObjc_FromResource()
    {
        // The DBF coroutine is started but not awaited, so LoadLanguage runs right after its first
        // step rather than after DBF loading finishes.
        StartCoroutine(GameDataDB.LoadDBF(ENUM_GameDB_Lv.All));
        GameDataDB.LoadLanguage();
    }

    /// <summary> 初始化遊戲系統. </summary>
    private void InitGameSystem()
    {
        // RoleSystem receives serverSevice, which the base initialization set up.
        roleSystem = new RoleSystem();
        roleSystem.Initialize(serverSevice);

        combatManager = new CombatManager();
        combatManager.Initialize();

        m_VisitSystem = new VisitSystem();

        m_CombatHistoryManager = new CombatHistoryManager();
        m_ItemMallManager = new ItemMallManager();

        // Combat history is filled from saved game data after its manager exists.
        m_CombatHistoryManager.LoadDataFromGameData();

        // 初始化 FB 功能
        FacebookSys = new FacebookSystem();
        FacebookSys.Initialize();
        // The Facebook initialization step runs only outside the Taiwan version and when
        // BindedOpenID is 0; the flag set first suppresses OnLogged for that automatic login.
        if (instance.GameVersion != ENUM_GameVersion.ENUM_GameVersion_Taiwan && m_GameDataManager.m_GameSystemData.BindedOpenID == 0)
        {
            FacebookSys.SetNotAutoLoginAfterInit(true);//自动登录的这一次不执行OnLogged方法
            FacebookLogin.FBInit();
        }

        // 初始化 Guild 系統
        m_GuildSystem = new GuildSystem();

		// 初始化 RankSystem
		m_RankSystem = new RankSystem();

        itemmallSystem = new ItemmallSystem();
        // 初始化 IAP (商品清單取自已讀入的 ItemMall 表)
        itemmallSystem.InitIAP();

        m_ChannelSystem = new ChannelSystem();
    }

    /// <summary>
    /// The names registered here are the keys that ChangeState and ChangeStateByLoading look up;
    /// LoadingState must be present for every by-loading change. It returns true in every case.
    /// </summary>
    private bool InitGameState()
    {
        Debug.Log("initGameState");

        AddGameState(new LoadingState("LoadingState", "Loading", this)); // 加入Loading State
        AddGameState(new LoginState("LoginState", "Login", this));       // 加入Login State
        AddGameState(new LobbyState("LobbyState", "Lobby", this));       // 加入Lobby State
        AddGameState(new MainState("MainState", "Main", this));          // 加入Main State
        AddGameState(new DisconnectState("DisconnectState", "Disconnect", this));// 加入斷線 State
        AddGameState(new FightState("FightState", "Fight", this));       // 加入遊戲戰鬥 State        
        AddGameState(new SceneTransferState("SceneTransferState", "Transfer", this));

        return true;
    }

    private void InitMessageQueue()
    {
        Debug.Log("initMessageQueue");
        // The queue is bound to messageService, and an empty-queue message pops the current state
        // through MessageIsEmptyHandler.
        MessageQueueSystem.getInstance().initialize(messageService);

        messageService.RegisterListener(ENUM_MessageID.MESSAGE_QUEUE_SHOW_MESSAGE, ShowMessageHandler);
        messageService.RegisterListener(ENUM_MessageID.MESSAGE_QUEUE_IS_EMPTY, MessageIsEmptyHandler);
    }

    private void InitServerEventHandler()
    {
        Debug.Log("initServerEventHandler");
        // Registers nineteen JSON slot handlers, each given this application.
        serverReceiveHandlers.Add(new JsonSlot_AccountManager(this));
        serverReceiveHandlers.Add(new JsonSlot_Achievement(this));
        serverReceiveHandlers.Add(new JsonSlot_ClientLogin(this));
        serverReceiveHandlers.Add(new JsonSlot_Common(this));
        serverReceiveHandlers.Add(new JsonSlot_Combat(this));
        serverReceiveHandlers.Add(new JsonSlot_Event(this));
        serverReceiveHandlers.Add(new JsonSlot_Farm(this));
        serverReceiveHandlers.Add(new JsonSlot_Friend(this));
        serverReceiveHandlers.Add(new JsonSlot_Guild(this));
        serverReceiveHandlers.Add(new JsonSlot_ItemMall(this));
        serverReceiveHandlers.Add(new JsonSlot_PingCheck(this));
        serverReceiveHandlers.Add(new JsonSlot_PK(this));
        serverReceiveHandlers.Add(new JsonSlot_Pve(this));
        serverReceiveHandlers.Add(new JsonSlot_PvpChart(this));
        serverReceiveHandlers.Add(new JsonSlot_Quest(this));
        serverReceiveHandlers.Add(new JsonSlot_LoginBonus(this));
        serverReceiveHandlers.Add(new JsonSlot_Mail(this));
        serverReceiveHandlers.Add(new JsonSlot_RoleSync(this));
        serverReceiveHandlers.Add(new JsonSlot_SystemCmd(this));
    }

    private void InitClientCommand()
    {
        ClientCommand.RegCommand();
    }

    private void InitQualitySetting()
    {
        // Looks up the level named Fantastic by name; if no level has that name, the quality stays
        // unchanged and both logs show the same level.
        string NowLevel = QualitySettings.names[QualitySettings.GetQualityLevel()];
        Debug.Log("Init Quality Level:" + NowLevel);

        int QualityCount = QualitySettings.names.Length;

        for (int i = 0; i < QualityCount; ++i)
        {
            if ( QualitySettings.names[i] == "Fantastic" )
            {
                QualitySettings.SetQualityLevel(i);
                break;
            }
        }

        NowLevel = QualitySettings.names[QualitySettings.GetQualityLevel()];
        Debug.Log("Now Quality Level:" + NowLevel);        
    }

    /// <summary>
    /// Maps 0 to Fastest, 1 to Simple, 2 to Good and 3 to Fantastic; any other value, for example
    /// 5, keeps Good. When no level has the chosen name, the current level stays and is logged.
    /// </summary>
    public void SetQualitySetting( int Level )
    {
        string NowLevel = "Good";

        switch (Level)
        {
            case 0:
                NowLevel = "Fastest";
                break;
            case 1:
                NowLevel = "Simple";
                break;
            case 2:
                NowLevel = "Good";
                break;
            case 3:
                NowLevel = "Fantastic";
                break;
        }

        int QualityCount = QualitySettings.names.Length;

        for (int i = 0; i < QualityCount; ++i)
        {
            if (QualitySettings.names[i] == NowLevel)
            {
                QualitySettings.SetQualityLevel(i);
                break;
            }
        }

        NowLevel = QualitySettings.names[QualitySettings.GetQualityLevel()];
        Debug.Log("Now Quality Level:" + NowLevel);
    }

    private void InitDebugSetting()
    {
    }
    private IEnumerator InitResourceSystem()
    {
        Debug.Log("ResourceSystem init");
        // Builds the resource DB, then waits for DownloadNewResource to compare it with local
        // downloads and fetch updates.
        ResourceMgr.InitResourceDB();
        // 對照現有本機下載過的資料庫，進行必要的版本判斷與下載更新 , 重建 ResourceDB
        yield return StartCoroutine(DownloadNewResource());
    }

    public void ExitApplication()
    {
        Application.Quit();
    }

    /// <summary>
    /// 從 Web Server 下載，方法回傳文字型資料
    /// </summary>
    /// <param name="URL">要下載的頁面</param>
    /// <param name="PostField">passValue</param>
    /// <param name="PostData">passValue的值</param>
    /// <param name="pCB">回呼函式</param>
    public void LoadDataFromWebServer(string URL, string PostField, string PostData, LoadUrlDone pCB)
    {
        // Null or empty ServerURL logs a warning and returns without calling pCB, so the caller's
        // callback never runs.
        string WebAdress = instance.GetWebServerSetting().ServerURL;
        if ( WebAdress == null || WebAdress.Length == 0 )
        {
            Debug.LogWarning("LoadDataFromWebServer:沒有WebServer的設定資訊");
            return;
        }

        WebAdress += URL;
        WebAdress = WebAdress.Replace("//", "/").Replace("http:/", "http://");

        if ( WebAdress.IndexOf("http://") < 0 )
			WebAdress = "http://" + WebAdress;

        LoadURL(WebAdress, PostField, PostData, pCB);
    }

    public void LoadURL(string URL, string PostField, string PostData, LoadUrlDone pCB)
    {
        Debug.Log("LoadURL:" + URL);
        StartCoroutine(DoLoadURL(URL, PostField, PostData, pCB));
    }

    /// <summary>
    /// An empty or null PostField sends a plain GET; otherwise a form with that single field is
    /// posted. pCB receives (true, text) on success or (false, error message) otherwise, and a null
    /// pCB is skipped.
    /// </summary>
    private IEnumerator DoLoadURL(string URL, string PostField, string PostData, LoadUrlDone pCB)
    {
        WWW www = null;

        if (PostField == null || PostField.Length == 0)
        {
            www = new WWW(URL);
        }
        else
        {
            WWWForm form = new WWWForm();
            form.AddField(PostField, PostData);
            www = new WWW(URL, form);
        }

        yield return www;

        if (www.isDone)
        {
            if (www.error == null)
            {
                if (pCB != null)
                {
                    pCB(true, www.text);
                }
            }
            else
            {
                if ( pCB != null )
                {
                    pCB(false, www.error);
                }

                Debug.LogError("LoadURL [" + URL + "] error =>" + www.error);
            }
        }
        else
        {
            if (pCB != null)
            {
                pCB(false, "www not done");
            }
        }
    }
    /// <summary>
    /// 從 Web Server 下載，方法回傳Texture
    /// </summary>
    /// <param name="URL">要下載的頁面</param>
    /// <param name="pCB">回呼函式</param>
    public void LoadTextureURL(string URL, LoadTextureUrlDone pCB)
    {
        Debug.Log("LoadTextureURL:" + URL);
        StartCoroutine(DoLoadTextureURL(URL, pCB));
    }

    /// <summary>
    /// Gives pCB the texture on success and null on any failure, then unloads unused assets after
    /// every request whatever the result.
    /// </summary>
    private IEnumerator DoLoadTextureURL(string URL, LoadTextureUrlDone pCB)
    {
        WWW www = new WWW(URL);

        yield return www;

        if (www.isDone)
        {
            if (www.error == null)
            {
                if (pCB != null)
                {
                    pCB(true, www.texture);
                }
            }
            else
            {
                if (pCB != null)
                {
                    pCB(false, null);
                }

                Debug.LogError("LoadURL error =>" + www.error);
            }
        }
        else
        {
            if (pCB != null)
            {
                pCB(false, null);
            }
        }

        Resources.UnloadUnusedAssets();        
    }
    /// <summary>
    /// Drops everything before the first brace: "ok{\"a\":1}" becomes "{\"a\":1}"; text without a
    /// brace gives an empty string and a warning, and null Text throws.
    /// </summary>
    public string GetJsonString(string Text)
    {
        int Temp = Text.IndexOf("{");

        if (Temp == -1)
        {
            Debug.LogWarning("傳回的資料非json結構");
            return string.Empty;
        }

        return Text.Substring(Temp);
    }

    public void DownloadAssertBundle(AssetBundleLoader pLoader, string Name, string URL, int Version, DownLoadData pLoadData)
    {
        // Runs the loader's cached-download coroutine on this MonoBehaviour, so it ends if this
        // object is destroyed.
        StartCoroutine(pLoader.DoDownLoad_UnityCache(Name, URL, Version, pLoadData));
    }

    /// <summary>
    /// 把當下的State換成指定的state
    /// 原本的State資訊會被丟到stack
    /// 指定的場景會透過loadingscene間接去讀取
    /// </summary>
    /// <param name="stateName"></param>
    public void ChangeStateByLoading(string stateName)
    {
        // 取得state要連線的場景名稱
        SceneState Temp = GetGameStateByName(stateName) as SceneState;
        // stateName must name a registered SceneState; otherwise the as cast yields null and
        // getSceneName throws.
        string sceneName = Temp.getSceneName();

        ChangeStateByLoading(stateName, sceneName);
    }

    /// <summary>
    /// 把當下的State換成指定的state
    /// 原本的State資訊會被丟到stack
    /// 指定的場景會透過loadingscene間接去讀取
    /// </summary>
    /// <param name="stateName">切換的State名稱</param>
    /// <param name="sceneName">切換的場景名稱</param>
    public void ChangeStateByLoading(string stateName, string sceneName)
    {
        ChangeStateByLoading(stateName, sceneName, null);
    }

    public void ChangeStateByLoading(string stateName, string sceneName, object Param)
    {
        // Every by-loading change goes through LoadingState. All HOTween tweens are killed and the
        // mask list cleared first, then the target state, scene and Param are stored before
        // switching.
        string ntateName = "LoadingState";
        LoadingState t_LoadingState = GetGameStateByName(ntateName) as LoadingState;

        if (t_LoadingState != null)
        {
            HOTween.Kill();
            ClearShowTranslucentMaskMenuList();

            t_LoadingState.SetNextSceneState(stateName, sceneName, Param);
            ChangeState(ntateName);
        }
        else
        {
            Debug.LogError("Can't find state name = " + ntateName);
        }
    }

    /// <summary> 初始化背景音樂 </summary>
    public void InitBackSound()
    {
        // Adds three new AudioSources to this GameObject on each call; when GameSystemData is null
        // they stay at default volume and no music starts.
        AudioSource_BackMusic = gameObject.AddComponent<AudioSource>();
        AudioSource_BackSound = gameObject.AddComponent<AudioSource>();
        AudioSource_SoundEffect = gameObject.AddComponent<AudioSource>();

        GameSystemData Temp = instance.m_GameDataManager.m_GameSystemData;
        if (Temp == null)
        {
            return;
        }

        SetBGMusicMute(Temp.bMusicMute);
        SetBGMusicVolume(Temp.MusicVol);
        SetBGSoundMute(Temp.bSoundMute);
        SetBGSoundVolume(Temp.SoundVol);

        SoundEffect.SetSoundEffectAudioSource(AudioSource_SoundEffect);
        SetEffectSoundMute(Temp.bSoundMute);
        SetEffectSoundVolume(Temp.SoundVol);
        Inittk2dUIAudioManager();

        // Back music starts non-looping here, but PlayBGMusicByGUID with -1 makes SetBGMusic
        // switch it to looping; the back-sound source always loops.
        AudioSource_BackMusic.minDistance = 500f;
        AudioSource_BackMusic.loop = false;

        AudioSource_BackSound.minDistance = 500f;
        AudioSource_BackSound.loop = true;
        instance.PlayBGMusicByGUID(10010, -1f);
    }

    /// <summary> 初始化tk2d UI音效(Button) </summary>
    public static void Inittk2dUIAudioManager()
    {
        // Copies the saved sound mute and volume onto the tk2d UI audio so button sounds follow
        // the effect settings.
        GameSystemData Temp = instance.m_GameDataManager.m_GameSystemData;
        if (Temp == null)
        {
            return;
        }

        tk2dUIAudioManager.Instance.audio.mute = Temp.bSoundMute;
        tk2dUIAudioManager.Instance.audio.volume = Temp.SoundVol;
    }

    /// <summary>
    /// With CoolDown 30, SetBGMusic plays once and sets the count to 1. When the clip stops, it is
    /// replayed and the count becomes 2. After that stops the timer is set to 30, counts down by
    /// deltaTime and then plays again with the count reset to 1: two plays, then 30 s of silence.
    /// </summary>
    public void Update_BGMousic()
    {
        if (AudioSource_BackMusic == null || AudioSource_BackMusic.clip == null)
        {
            return;
        }

        if (BackMusicCoolDown <= 0.0f)
        {
            return;
        }

        if (BackMusicCoolDownTimer > 0.0f)
        {
            BackMusicCoolDownTimer -= Time.deltaTime;

            if (BackMusicCoolDownTimer <= 0.0f)
            {
                BackMusicCoolDownTimer = 0.0f;
                AudioSource_BackMusic.Play();
                BackMusicPlayerTimes = 1;
            }
        }
        else
        {
            if (AudioSource_BackMusic.isPlaying == false)
            {
                if (BackMusicPlayerTimes == 1)
                {
                    AudioSource_BackMusic.Play();
                    BackMusicPlayerTimes = 2;
                }
                else
                {
                    BackMusicCoolDownTimer = BackMusicCoolDown;
                }
            }
        }
    }

    public AudioSource GetAudioSource_BackMusic()
    {
        return AudioSource_BackMusic;
    }

    /// <summary>
    /// A missing DB row or a null SoundName leaves the current music playing; the default -1 makes
    /// the clip loop.
    /// </summary>
    public void PlayBGMusicByGUID(int GUID, float CoolDown = -1f)
    {
        S_Sound_Tmp tmpData = GameDataDB.SoundDB.GetData(GUID);
        if (tmpData == null)
        {
            return;
        }

        string tmpSoundName = tmpData.SoundName;
        if (tmpSoundName == null)
        {
            return;
        }
        PlayBGMusic(tmpSoundName, CoolDown);
    }
    public void PlayBGMusic(string SoundName, float CoolDown)
    {
        // No clip found leaves the current music alone, and the same clip already playing is not
        // restarted.
        AudioClip Clip = SoundClipGenerator.GetClip(SoundName);
        if (Clip)
        {
            AudioSource Temp = GetAudioSource_BackMusic();
            if (Temp.clip == Clip && Temp.isPlaying == true)
            {
                // 重複同樣的歌
            }
            else
            {
                SetBGMusic(Clip, CoolDown);
            }
        }
    }

    /// <summary>
    /// Stops the music and clears the cool-down before the null check, so a null Clip leaves
    /// silence with the repeat cycle disabled. Only exactly -1 loops; other negative values play
    /// once because Update_BGMousic ignores them.
    /// </summary>
    public void SetBGMusic(AudioClip Clip, float CoolDown)
    {
        Debug.Log("SetBGMusic:" + Clip);
        AudioSource_BackMusic.Stop();
        BackMusicCoolDown = 0;

        if (Clip == null)
        {
            return;
        }

        if (CoolDown == -1.0f)
        {
            AudioSource_BackMusic.loop = true;
        }
        else
        {
            AudioSource_BackMusic.loop = false;
        }
        BackMusicCoolDown = CoolDown;
        AudioSource_BackMusic.clip = Clip;
        AudioSource_BackMusic.Play();
        BackMusicPlayerTimes = 1;
    }

    public static void PlaySoundEffectOneShotByGUID(int GUID)
    {
        // Plays nothing when the DB row or its SoundName is missing.
        S_Sound_Tmp tmpData = GameDataDB.SoundDB.GetData(GUID);
        if (tmpData == null)
        {
            return;
        }
        string tmpSoundName = tmpData.SoundName;
        if (tmpSoundName == null)
        {
            return;
        }

        SoundEffect.PlayOneShot(tmpSoundName);
    }

    public static void PlaySoundEffectDelayedByGUID(int GUID)
    {
        S_Sound_Tmp tmpData = GameDataDB.SoundDB.GetData(GUID);
        if (tmpData == null)
        {
            return;
        }
        string tmpSoundName = tmpData.SoundName;
        if (tmpSoundName == null)
        {
            return;
        }

        // Loop values 0 and 1 set the looping of SoundEffect's source; any other value keeps
        // whatever an earlier call left there.
        if (tmpData.Loop == 0)
        {
            SoundEffect.GetAudioSource().loop = false;
        }
        else if (tmpData.Loop == 1)
        {
            SoundEffect.GetAudioSource().loop = true;
        }

        // DelayTime is in milliseconds: 1500 becomes a 1.5 s delay.
        SoundEffect.PlayDelayed(tmpSoundName, tmpData.DelayTime * 0.001f);
    }

    public static void PlaySoundEffectLoopByGUID(int GUID)
    {
        S_Sound_Tmp tmpData = GameDataDB.SoundDB.GetData(GUID);
        if (tmpData == null)
        {
            return;
        }
        string tmpSoundName = tmpData.SoundName;
        if (tmpSoundName == null)
        {
            return;
        }

        // Looping stays on for that source after this call until another call changes it.
        SoundEffect.GetAudioSource().loop = true;
        SoundEffect.PlayDelayed(tmpSoundName, 0f);
    }

    public static void PlaySkillSoundEffectOneShotByGUID(int GUID, ENUM_SkillSoundType emType)
    {
        S_Skill_Tmp tmpData = GameDataDB.SkillDB.GetData(GUID);
        if (tmpData == null)
        {
            return;
        }

        string tmpSoundName = string.Empty;
        // A type outside the three cases leaves the empty string, which passes the null check
        // below and is handed to PlayOneShot.
        switch (emType)
        {
            case ENUM_SkillSoundType.MissileSound:
                tmpSoundName = tmpData.Missile_Sound;
                break;
            case ENUM_SkillSoundType.TouchSound:
                tmpSoundName = tmpData.Touch_Sound;
                break;
            case ENUM_SkillSoundType.EffectSound:
                tmpSoundName = tmpData.Effect_Sound;
                break;
            default:
                break;
        }

        if (tmpSoundName == null)
        {
            return;
        }

        SoundEffect.PlayOneShot(tmpSoundName);
    }

    public static void PlaySkillSoundEffectDelayedByGUID(int GUID, ENUM_SkillSoundType emType)
    {
        S_Skill_Tmp tmpData = GameDataDB.SkillDB.GetData(GUID);
        if (tmpData == null)
        {
            return;
        }

        string tmpSoundName = string.Empty;
        // Each type uses its own delay column in milliseconds, for example 250 gives 0.25 s; a
        // type outside the three cases plays nothing.
        switch (emType)
        {
            case ENUM_SkillSoundType.MissileSound:
                tmpSoundName = tmpData.Missile_Sound;
                if (tmpSoundName == null)
                {
                    return;
                }
                SoundEffect.PlayDelayed(tmpSoundName, tmpData.Missile_Sound_Delay * 0.001f);
                break;
            case ENUM_SkillSoundType.TouchSound:
                tmpSoundName = tmpData.Touch_Sound;
                if (tmpSoundName == null)
                {
                    return;
                }
                SoundEffect.PlayDelayed(tmpSoundName, tmpData.Touch_Sound_Delay * 0.001f);
                break;
            case ENUM_SkillSoundType.EffectSound:
                tmpSoundName = tmpData.Effect_Sound;
                if (tmpSoundName == null)
                {
                    return;
                }
                SoundEffect.PlayDelayed(tmpSoundName, tmpData.Effect_Sound_Delay * 0.001f);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// This setter and the ones below assume InitBackSound has already added the AudioSources;
    /// before that the fields are null.
    /// </summary>
    public void SetBGMusicMute(bool mute)
    {
        AudioSource_BackMusic.mute = mute;
    }

    public void SetBGMusicVolume(float vol)
    {
        AudioSource_BackMusic.volume = vol;
    }

    public AudioSource GetAudioSource_BackSound()
    {
        return AudioSource_BackSound;
    }

    /// <summary>
    /// Stops the current back sound first, so a null Clip leaves it silent.
    /// </summary>
    public void SetBGSound(AudioClip Clip)
    {
        Debug.Log("SetBGSound:" + Clip);
        AudioSource_BackSound.Stop();
        if (Clip == null)
        {
            return;
        }

        AudioSource_BackSound.clip = Clip;
        AudioSource_BackSound.Play();
    }

    public void SetBGSoundMute(bool mute)
    {
        AudioSource_BackSound.mute = mute;
    }

    public void SetBGSoundVolume(float vol)
    {
        AudioSource_BackSound.volume = vol;
    }

    public void SetEffectSoundMute(bool mute)
    {
        AudioSource_SoundEffect.mute = mute;
    }

    public void SetEffectSoundVolume(float vol)
    {
        AudioSource_SoundEffect.volume = vol;
    }

    private void ShowMessageHandler(Message message)
    {
    }

    /// <summary>
    /// Reacts to the queue's empty message by popping the current game state.
    /// </summary>
    private void MessageIsEmptyHandler(Message message)
    {
        Debug.Log("messageIsEmptyHandler");
        PopState();
    }

    public delegate void CallBackForCommon(List<object> parms);
    /// <summary> common callback for asynchronous coroutine method with infinitude amount parameters, control by list<object> </summary>
    /// <param name="pCB">callback method</param>
    /// <param name="waitTime">waiting time, default value: 0</param>
    /// <param name="parms">parameters, "null" is avaliable</param>
    public void StartCoroutineForCommon(CallBackForCommon pCB, List<object> parms, float waitTime = 0f) 
    {
        // With waitTime 0 or less, DoForCommon calls pCB immediately, inside this StartCoroutine
        // call; with 2 it runs two scaled seconds later. pCB must not be null.
        StartCoroutine(DoForCommon(pCB, parms, waitTime));
    }

    private IEnumerator DoForCommon(CallBackForCommon pCB, List<object> parms, float waitTime = 0f)
    {
        if ( waitTime > 0f )
        {
            yield return new WaitForSeconds(waitTime);
        }

        pCB(parms);
    }

    string debugStr = String.Empty;

	private void ShowClientDebug()
	{
		// Uses immediate-mode GUI calls, which Unity accepts only while OnGUI is running; the
		// top-right button quits the application.
		if (UnityEngine.GUI.Button (new Rect ((Screen.width - 60), 0, 60, 40), "QUIT")) {
			instance.ExitApplication();
		}

		string s = String.Empty;
		if (isOpenDebug) {
			s = "-Debug";
		} else {
			s = "+Debug";
		}
		// Toggles the collected log text area on and off.
		if (UnityEngine.GUI.Button (new Rect ((Screen.width - 60), Screen.height - 200 - 20, 60, 20), s)) {
			isOpenDebug = !isOpenDebug;
		}

		if (isOpenDebug) {
			UnityEngine.GUI.TextArea(new Rect(Screen.width-200, Screen.height-200, 300, 200), debugStr);
		}
		
    }

	private void ShowDebugLogCallback (string condition, string stackTrace, LogType type) {
		// Matches Unity's log callback signature and appends each message with its LogType but
		// without the stack trace.
		debugStr += "[" + type.ToString() + "]" + condition + "\n";
	}

	private bool isOpenDebug = false;


    public void OnTimeOut()
    {
    }

    #region 半透明畫面管理

    /// <summary>
    /// 清空每次進入MenuManage必定顯示的TranslicentMask
    /// </summary>
    public void ClearShowTranslucentMaskMenuList()
    {
        // Only the list is cleared; the mask stays open or closed as it was.
        ShowTranslucentMaskMenuList.Clear();
    }

    /// <summary>
    /// 加入GameObject，該GameObject進入顯示狀態時，顯示TranslicentMask
    /// </summary>    
    public void AddShowTranslucentMaskMenuList(GameObject aGameobject)
    {
        // Null and already-listed objects are ignored; every new addition reopens the mask because
        // Count is then at least 1.
        if (aGameobject == null)
        {
            return;
        }

        if (ShowTranslucentMaskMenuList.Contains(aGameobject) == true)
        {
            return;
        }

        ShowTranslucentMaskMenuList.Add(aGameobject);

        if (ShowTranslucentMaskMenuList.Count > 0)
        {
            // 顯示TranslicentMask            
            ShowTranslucentMask();
        }
    }
    /// <summary>
    /// 設定TranslicentMask的Z軸
    /// </summary>
    public void SetTranslucentMaskZValue(float zValue)
    {
        Singleton<GUITranslucentMask>.instance.SetZValue(zValue);
    }
    /// <summary>
    /// UI離開顯示狀態時，幫GameObject移除TranslicentMask的遮罩記錄
    /// </summary>
    public void RemoveShowTranslucentMaskMenuList(GameObject aGameobject)
    {
        // Resets the mask collider color to opaque white before any check, so even a null or
        // unlisted object resets it; the mask closes only when the last listed object is removed.
        Singleton<GUITranslucentMask>.instance.m_InputMaskCollider.color = new Color(1f, 1f, 1f, 1f);
        if (aGameobject == null)
        {
            return;
        }

        if (ShowTranslucentMaskMenuList.Contains(aGameobject) == false)
        {
            return;
        }

        ShowTranslucentMaskMenuList.Remove(aGameobject);

        if (ShowTranslucentMaskMenuList.Count == 0)
        {
            // 關閉TranslicentMask
            HideTranslucentMask();
        }
    }
    /// <summary>
    /// 還原GUITranslucentMask的Z軸
    /// </summary>
    public void ResetTranslucentMaskZValue()
    {
        Singleton<GUITranslucentMask>.instance.ResetZValue();
    }

    public void ShowTranslucentMask()
    {
        Singleton<GUITranslucentMask>.instance.Open();
    }

    public void HideTranslucentMask()
    {
        Singleton<GUITranslucentMask>.instance.Close();
    }
    #endregion

    public bool CheckInternetConnect()
    {
        // Offline devices get a message box in the saved language, falling back to English, and
        // the method returns false; its OK button restarts the game.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            string errTitle = string.Empty;
            string errMsg = string.Empty;
            string confirmBtn = string.Empty;
            switch (GetGameSystemData().languageType)
            {
                case ENUM_LanguageType.ENUM_LanguageType_EN:
                    errTitle = "Connection Problem";
                    errMsg = "You can not log in because your device does'nt connect with Internet or the signal is not good here!";
                    confirmBtn = "Confirm";
                    break;
                case ENUM_LanguageType.ENUM_LanguageType_ZHTW:
                    errTitle = "連線問題";
                    errMsg = "尚未連接網路或是訊號不良，無法登入。";
                    confirmBtn = "確認";
                    break;
                case ENUM_LanguageType.ENUM_LanguageType_ZHCN:
                    errTitle = "连线问题";
                    errMsg = "尚未连接网路或是讯号不良，无法登入。";
                    confirmBtn = "确认";
                    break;
                default:
                    errTitle = "Connection Problem";
                    errMsg = "You can not log in because your device does'nt connect with Internet or the signal is not good here!";
                    confirmBtn = "Confirm";
                    break;
            }
            Singleton<GUIMessageBox>.instance.Show(errMsg, errTitle, ENUM_MessageBoxType.OK, OnReconnectOKClick);
            Singleton<GUIMessageBox>.instance.SetOKButtonText(confirmBtn);
            return false;
        }

        return true;
    }

    public void OnReconnectOKClick(tk2dUIItem uiItem)
    {
        GameReStart();
    }

    // 切換到戰鬥場景
    public void TransferToCombatScene()
    {
        // Deletes citizens and agent prefabs, starts the fade-out, releases character bundles and
        // collects garbage. Invoke then calls DoTransfer by name 0.33 s later.
        if (instance.mapManager != null)
        {
            if (instance.mapManager.AgentManager != null)
            {
                instance.mapManager.AgentManager.DeleteAllCitizens();
                instance.mapManager.AgentManager.ReleaseAllAgentPrefab();
            }
            
            instance.mapManager.SceneFadeOut();
        }

        // 刪除角色AssetBundle
        ResourceMgr.ReleaseAssetBundle(ENUM_GameResourceType.Character);
        System.GC.Collect();

        instance.NextLevel = ENUM_Level.ENUM_Level_Combat;
        Invoke("DoTransfer", 0.33f);
    }

    // 切換到管理場景
    public void TransferToManageScene()
    {
        // Releases combat citizen prefabs and character bundles; unlike the other paths, there is
        // no garbage collection here.
        instance.combatManager.ReleaseAllCitizenPrefab();
        ResourceMgr.ReleaseAssetBundle(ENUM_GameResourceType.Character);

        if (instance.mapManager != null)
        {
            instance.mapManager.SceneFadeOut();
        }

        instance.NextLevel = ENUM_Level.ENUM_Level_Manage;
        Invoke("DoTransfer", 0.33f);
    }

    // 切換到拜訪場景
    public void TransferToVisitScene()
    {
        // Deletes citizens but keeps agent prefabs and character bundles loaded, unlike the combat
        // path.
        if (instance.mapManager != null)
        {
            if (instance.mapManager.AgentManager != null)
            {
                instance.mapManager.AgentManager.DeleteAllCitizens();
            }

            instance.mapManager.SceneFadeOut();
        }

        System.GC.Collect();

        instance.NextLevel = ENUM_Level.ENUM_Level_Manage;
        Invoke("DoTransfer", 0.33f);
    }

    // 切換到管理場景(from 拜訪場景)
    public void VisitToManageScene()
    {
        // Deletes citizens, releases character bundles and collects garbage before the delayed
        // transfer.
        if (instance.mapManager != null)
        {
            if (instance.mapManager.AgentManager != null)
            {
                instance.mapManager.AgentManager.DeleteAllCitizens();                
            }

            instance.mapManager.SceneFadeOut();
        }

        // 刪除角色AssetBundle
        ResourceMgr.ReleaseAssetBundle(ENUM_GameResourceType.Character);
        System.GC.Collect();

        instance.NextLevel = ENUM_Level.ENUM_Level_Manage;
        Invoke("DoTransfer", 0.33f);
    }

    private void DoTransfer()
    {
        // Goes through LoadingState to SceneTransferState; NextLevel was set just before the
        // Invoke.
        instance.ChangeStateByLoading("SceneTransferState");
    }

    public void PreLoadCharacter(string characterResourceName, CharacterResourceManager.CharacterLoaded callback)
    {
        // Runs the character preload as a coroutine on this object, passing 0 for the last two
        // arguments.
        StartCoroutine(m_CharacterResourcesManager.PreLoadCharacter(characterResourceName, callback,0,0));
    }

    public void RateUs(tk2dUIItem uiItem)
    {
        // The achievement is completed before the store page opens.
        JsonSlot_Achievement.CompleteAchievement(ENUM_AchievementType.ENUM_Achievement_Platform5Score);
        Application.OpenURL("market://details?id=com.example.game");
    }

    private IEnumerator DownloadNewResource()
    {
        // All ten coroutines start at once and run side by side; each yield waits only if that one
        // is still running, so the total wait lasts until the slowest finishes.
        ResourceMgr.PrepareDownloadNewResource();
        Coroutine Coroutine1 = StartCoroutine(ResourceMgr.DownloadNewResourceCoroutine1());
        Coroutine Coroutine2 = StartCoroutine(ResourceMgr.DownloadNewResourceCoroutine2());
        Coroutine Coroutine3 = StartCoroutine(ResourceMgr.DownloadNewResourceCoroutine3());
        Coroutine Coroutine4 = StartCoroutine(ResourceMgr.DownloadNewResourceCoroutine4());
        Coroutine Coroutine5 = StartCoroutine(ResourceMgr.DownloadNewResourceCoroutine5());
        Coroutine Coroutine6 = StartCoroutine(ResourceMgr.DownloadNewResourceCoroutine6());
        Coroutine Coroutine7 = StartCoroutine(ResourceMgr.DownloadNewResourceCoroutine7());
        Coroutine Coroutine8 = StartCoroutine(ResourceMgr.DownloadNewResourceCoroutine8());
        Coroutine Coroutine9 = StartCoroutine(ResourceMgr.DownloadNewResourceCoroutine9());
        Coroutine Coroutine10 = StartCoroutine(ResourceMgr.DownloadNewResourceCoroutine10());
        yield return Coroutine1;
        yield return Coroutine2;
        yield return Coroutine3;
        yield return Coroutine4;
        yield return Coroutine5;
        yield return Coroutine6;
        yield return Coroutine7;
        yield return Coroutine8;
        yield return Coroutine9;
        yield return Coroutine10;

        yield return true;
    }
}
