/*
 * Shows the player's PVP rivals, taken from the role data's pvpRivalData dictionary, as animated
 * ball slots. The player picks one, reads its details in a confirmation box, and starts a combat
 * request through JsonSlot_Combat. Start wires the button callbacks and sizes the screen-wide
 * colliders. Open refreshes the counters and either plays an all-clear effect or builds the slots,
 * and it starts repeating timers that Close cancels. CreateAllSlot rebuilds the slots from scratch
 * and places them at the reference sprites of one layout, picked by PVE_PlanType. The
 * m_RefershingRivalList flag blocks repeat refresh requests until ResetRefreshingFlag clears it,
 * and the static m_LastPvpGUID lets the next Open tell that the attacked list has run out.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using DG.Tweening;
using TMPro;


/// <summary>
/// Singleton menu loaded from the prefab path in the attribute. The static fields below keep their
/// values across openings and closings, unlike the instance fields, which Open and Close update.
/// </summary>
[PrefabAttribute("Prefabs/HUD/Menu/PVPMenu")]
public class GUIPVP : Singleton<GUIPVP> {
	/// <summary>
	/// One slot layout. The Nth sprite's local position places the Nth slot that CreateSlot makes,
	/// and its scale sizes that slot. The chosen layout therefore needs at least as many sprites as
	/// there are rival entries.
	/// </summary>
	[System.Serializable]
		public class S_RefPosContent
		{
			public List<tk2dSprite> m_RefPosList = new List<tk2dSprite>();
		}
	/// <summary>
	/// Ball sprite names collected in Awake, in numeric order. CreateSlot picks one per rival by
	/// rivalRoleDBID modulo this list's count.
	/// </summary>
	private List<string> m_RefBallNameList = new List<string> ();
	/// <summary>
	/// Available slot layouts. PVE_PlanType in the game system data indexes this list, so the saved
	/// value has to stay within 0 to Count-1.
	/// </summary>
	public List<S_RefPosContent> m_RefTypeList = new List<S_RefPosContent>();
	
	public tk2dUIItem m_CloseButton;
	
	public GameObject m_InputMaskCollider;
	
	public tk2dSlicedSprite m_BGSprite;
	public tk2dSpriteFromTexture m_BG;
	public tk2dSpriteFromTexture m_BGStar;
	
	public tk2dSlicedSprite m_Title1Sprite;
	
	/// <summary>
	/// PlayShootingStar restarts a random entry of this array every five seconds, so every entry
	/// has to be assigned.
	/// </summary>
	public GameObject[] m_ShootingStar = new GameObject[1];

	// PVP point UI
	public tk2dCameraAnchor m_CameraAnchorUpperLeft;


	public TextMesh m_NameText;
	public tk2dUIItem m_PVPPointUIItem;
	public TextMeshPro m_PVPPointText;
	public cUI_PvpExpIcon m_PvpPointIcon;
	/// <summary>
	/// Tooltip for the PVP point display. OnPVPPointClick shows it, and Update hides it on a later
	/// tap that hits the full-screen input mask collider.
	/// </summary>
	public GUITipSprite m_tipScript;
		
	public tk2dUIItem m_CombatProtect;
	public TextMeshPro m_CombatProtectTimeText;
	
	// Menu
	public tk2dCameraAnchor m_CameraAnchorUpperRight;
	
	// Resource UI
	public GameObject m_PropertyContent;
	/// <summary>
	/// Cached in Awake from m_PropertyContent. The gold, SP and diamond counter updates all go
	/// through it.
	/// </summary>
	private GUIPropertyContent m_PropContScript;
	
	// Pray all button
	public tk2dUIItem m_PrayAllButton;
	
	// Event UI
	public tk2dUIItem m_ActivityButton;
	public TextMeshPro m_ActivityText;
	public tk2dSprite m_ActivityIcon;
	public TextMeshPro m_ActivityRemainTime;
	
	public tk2dUIItem m_PVPPVEButton;
	public tk2dSprite m_PVPPVESprite;
	public TextMeshPro m_PVPPVEText;
	
	public tk2dCameraAnchor m_CameraAnchorLowerLeft;
	
	// Refresh button
	public tk2dUIItem m_FreeRefreshButton;
	public TextMeshPro m_FreeRefreshTimes;
	public TextMesh m_FreeRefreshText;
	public tk2dSlicedSprite m_TimeSprite;

	public tk2dSprite m_FreeRefreshDisableSprite;
	public GameObject m_GemRefreshContent;
	public tk2dUIItem m_GemRefreshButton;	
	
	public TextMeshPro m_GemRefreshNeedText;
	public TextMesh	m_GemRefreshText;
	public TextMesh m_FreeRefreshLeftTimeText;
	
	public tk2dCameraAnchor m_CameraAnchorMiddleCenter;
	
	/// <summary>
	/// AdjustAttackConfirmBoxPos compares this collider's center and size directly with the local
	/// positions of the slot and the confirm box, so all three are read as one coordinate space.
	/// </summary>
	public BoxCollider2D m_AppearRange;
	
	// Attack confim box
	public GameObject m_AttackConfirmBox;
	
	public tk2dUIItem m_BoxCloseButton;
	
	// Ok button	
	public tk2dUIItem m_BoxOKButton;
	public tk2dSlicedSprite m_BoxOKDisableSprite;
	public TextMesh m_AttackText;
	public TextMeshPro m_AttackNeedGoldText;
	
	// Preview button
	public tk2dUIItem m_BoxPreviewButton;
	public tk2dSlicedSprite m_BoxPreviewDisableSprite;
	public TextMesh m_PreviewText;
	
	public cUI_PvpExpIcon m_PlayerPVPIcon;
	public TextMeshPro m_PlayerPVPPointText;
	public TextMeshPro m_PlayerBuildLevelText;
	
	public UserHeadPicture m_HeadPicture;
	public TextMesh m_PlayerNameText;
		
	public GuildFlag m_GuildFlag;
	public TextMesh m_GuildName;
	
	public TextMeshPro m_PlayerGoldNumberText;
	public tk2dUIProgressBar m_PlayerGoldProgressBar;
	
	public TextMeshPro m_PlayerSPNumberText;
	public tk2dUIProgressBar m_PlayerSPProgressBar;

	// Choose ball
	public tk2dUIItem m_SlotRefObj;
	/// <summary>
	/// Live slots in creation order. HideAllBallSlotArrow and OnSlotButtonClick use list indices,
	/// so an index always refers to the Nth slot created since the last CreateAllSlot cleared the
	/// list.
	/// </summary>
	private List<cUI_PVPBallSlot> m_SlotList = new List<cUI_PVPBallSlot>();
	
	//CleaningMission
	public GameObject m_AllClearEffect;
	public tk2dUIItem m_AllClearCollider;

	public tk2dSprite m_DiamondRefreshHint;
	public TextMesh m_DiamondRefreshHintText;

	// Pvp Data
	private S_PvpRivalData m_NowPvpRivalData;

	// 是經由白天的戰鬥訊息競爭打開PVP
	private bool m_OpenByPVE = false;

	/// <summary>
	/// Set from outside before the menu opens. Open resets it and opens the event menu only if an
	/// event is available at that moment.
	/// </summary>
	public static bool m_OpenEventMenu;
	/// <summary>
	/// The rivalRoleDBID of the last rival a combat was prepared against, or -1. It is static, so
	/// it outlives this menu closing for the fight. Open uses it to decide on the all-clear effect
	/// and then resets it to -1, so the effect plays once per cleared list.
	/// </summary>
	private static int m_LastPvpGUID = -1;

	/// <summary>
	/// True while a rival list refresh request is outstanding. AutoRefreshPvpRivalList sends
	/// nothing while it is set, and only ResetRefreshingFlag sets it back to false.
	/// </summary>
	private bool m_RefershingRivalList = false;
	/// <summary>
	/// Records whether the diamond refresh hint has already faded in. ShowDiamondRefreshHint sets
	/// it. Refresh requests and HideDiamondRefreshHint clear it.
	/// </summary>
	private static bool m_ShowDiamondRefreshHint = false;

	// 切換pvp，pve的狀態
	private bool m_CloseBySwitch = false;

	/// <summary>
	/// Collects up to seven names, Button_PVP_Ball01 to Button_PVP_Ball07, that exist in the
	/// PVP/PVE sprite's collection, stopping at the first missing one. For example, if 04 is
	/// missing, only 01 to 03 are used even if 05 exists. Awake runs before Start and Open, so the
	/// list is filled before any slot is created.
	/// </summary>
	protected virtual void Awake()
	{
		for( int index =0 ; index < 7 ; index++ )
		{		
			// PadLeft(2,'0') turns index 0 into "01" and index 6 into "07".
			string sNowBallCollectionName=string.Format("Button_PVP_Ball{0}", (index + 1).ToString().PadLeft(2,'0'));
			int spriteID = m_PVPPVESprite.Collection.GetSpriteIdByName(sNowBallCollectionName);
			if( spriteID == -1 )
				break;
			m_RefBallNameList.Add(sNowBallCollectionName);
		}
		m_PropContScript = m_PropertyContent.GetComponent<GUIPropertyContent>();
	}

	// Use this for initialization
	void Start ()
	{
		InitPos ();
		
		// Every camera anchor in the menu follows the GUI screen camera, so the corner groups stay
		// pinned to the screen edges at any resolution.
		Camera MenuCamera = Project2App.instance.minoLinSystem.GetGUICamera().ScreenCamera;
		
		m_CameraAnchorUpperLeft.AnchorCamera = MenuCamera;
		
		m_NameText.text = GameDataDB.StrID ((int)E_STRING.ENUM_STRING_ID_Infernal);
		
		
		UpdatePVPScoreNumber(Project2App.instance.roleSystem.GetRoleData ().baseRoleData.pvpExp);
		
		m_CombatProtectTimeText.text = "0";
		
		
		m_CameraAnchorUpperRight.AnchorCamera = MenuCamera;
		
		m_CloseButton.OnClickUIItem += OnCloseButtonClick;
		
		m_ActivityButton.OnClickUIItem += OnActivityButtonClick;
		
		m_PVPPVEButton.OnClickUIItem += OnPVPPVEButtonClick;
		
		m_PVPPVEText.text = GameDataDB.StrID((int)E_STRING.ENUM_STRING_ID_PVE);
		
		
		m_ActivityText.text = GameDataDB.StrID((int)E_STRING.ENUM_STRING_ID_ACTIVITY);
		
		m_CameraAnchorLowerLeft.AnchorCamera = MenuCamera;
		
		m_FreeRefreshButton.OnClickUIItem += OnFreeRefreshButtonClick;
		
		m_GemRefreshButton.OnClickUIItem += OnGemRefreshButtonClick;
		m_GemRefreshText.text = GameDataDB.StrID((int)E_STRING.ENUM_STRING_ID_REFRESH);

		m_FreeRefreshText.text = string.Format(GameDataDB.StrID ((int)E_STRING.ENUM_STRING_ID_FREE_REFRESH));
		
		
		m_CameraAnchorMiddleCenter.AnchorCamera = MenuCamera;
		
		m_AttackText.text = GameDataDB.StrID((int)E_STRING.ENUM_STRING_ID_Attack);
		m_PreviewText.text = GameDataDB.StrID((int)E_STRING.ENUM_STRING_ID_Preview);
		
		m_BoxCloseButton.OnClickUIItem += OnAttackConfirmBoxCloseButtonClick;
		m_BoxOKButton.OnClickUIItem += OnAttackConfirmBoxOKButtonClick;
		m_BoxPreviewButton.OnClickUIItem += OnAttackConfirmBoxPreviewButtonClick;
		
		// Set the size of collider
		BoxCollider InputMaskColliderBoxCollider = m_InputMaskCollider.GetComponent<BoxCollider>();
		// Both colliders are stretched to the full UI screen size. Update raycasts against the
		// input mask to hide the tip, and the all-clear collider is switched on only while the
		// all-clear effect plays.
		InputMaskColliderBoxCollider.size = new Vector3(SpriteHelper.GetScreenWidthForUI(),
															SpriteHelper.GetScreenHeightForUI(),
															1);
		// CleaningMission 
		InputMaskColliderBoxCollider = m_AllClearCollider.GetComponent<BoxCollider>();
		InputMaskColliderBoxCollider.size = new Vector3(SpriteHelper.GetScreenWidthForUI(),SpriteHelper.GetScreenHeightForUI(),1);

		// The textures load in coroutines, and the two background sprites are built only in the
		// callbacks below. The backgrounds can therefore appear a few frames after the menu.
		StartCoroutine(Project2App.instance.m_TextureManager.PreLoadTexture("S_SpaceBackground", SetSpaceBackgroundTexture));		
		StartCoroutine(Project2App.instance.m_TextureManager.PreLoadTexture("S_SpaceBackgroundConstellation", SetSpaceBackgroundStarTexture));

		// The background fills the screen, and the title bar spans 80% of the screen width at its
		// original height. For example, a 1000-unit wide screen gives an 800-unit bar.
		m_BGSprite.dimensions = new Vector3 (SpriteHelper.GetScreenWidthForUI (), SpriteHelper.GetScreenHeightForUI ());
		m_Title1Sprite.dimensions = new Vector3 (SpriteHelper.GetScreenWidthForUI () * 0.8f, m_Title1Sprite.dimensions.y);

		// The confirm box stays hidden until a slot is clicked. The slot template is only a source
		// for Instantiate in CreateSlot and is kept inactive.
		m_AttackConfirmBox.SetActive(false);

		m_SlotRefObj.gameObject.SetActive(false);
		
		m_PVPPointUIItem.OnClickUIItem += OnPVPPointClick;

		m_PrayAllButton.OnClickUIItem += OnUpdatePrayAllButtonClick;

		m_DiamondRefreshHintText.text = GameDataDB.StrID(( int )E_STRING.ENUM_STRING_ID_CLICK_FREE_REFRESH);
		
		// Update event notify
		InvokeRepeating("UpdateEventStatus", 0.0f, 1.0f);
		// Both timers start immediately. The event remaining-time display updates every second,
		// and a shooting star fires every five seconds.
		InvokeRepeating("PlayShootingStar", 0.0f, 5.0f);
	}
	
	void SetSpaceBackgroundTexture(Texture texture)
	{		
		// Builds the sprite at one pixel per meter with a centered anchor, so the texture's pixel
		// size becomes the sprite size.
		m_BG.Create( tk2dSpriteCollectionSize.PixelsPerMeter(1), texture, tk2dBaseSprite.Anchor.MiddleCenter );
	}
		
	void SetSpaceBackgroundStarTexture(Texture texture)
	{		
		m_BGStar.Create( tk2dSpriteCollectionSize.PixelsPerMeter(1), texture, tk2dBaseSprite.Anchor.MiddleCenter );
	}

	/// <summary>
	/// Update is called once per frame.
	/// 用來偵測有沒有把打開戰鬥確認窗的點給關掉
	/// </summary>
	void Update()
	{
		// 全屏戰鬥確認窗
		if( m_AttackConfirmBox.activeInHierarchy )
		{
			// While a mall confirm box, an OK/Cancel box or the user guide is on screen, taps
			// belong to it, so the confirm box is left open.
			if(Singleton<GUIItemMallConfirmBox>.instance.gameObject.activeInHierarchy)
				return;

			if(Singleton<GUIOKCancelBox>.instance.gameObject.activeInHierarchy)
				return;
		
			if(Singleton<GUIUserGuide>.instance.gameObject.activeInHierarchy)
				return;
			
			// A tap closes the confirm box unless it lands on the box's own collider or on a UI
			// item whose parent's name contains the slot template's name, which is how slot clones
			// are named. A slot tap instead goes to OnSlotButtonClick, which moves and refills the
			// box.
			if( Input.GetKeyDown(KeyCode.Mouse0) )
			{
				// if we tap on component that is child of the menu
				Ray aRay = Project2App.instance.minoLinSystem.GetGUICamera().camera.ScreenPointToRay( Input.mousePosition );			
				RaycastHit aHit;
					
				bool bCloseMenu = true;
					
				if( m_AttackConfirmBox.GetComponent<BoxCollider>().Raycast(aRay, out aHit, Mathf.Infinity) )
				{
					bCloseMenu = false;
				}
		
				// Find which button we clicked
				tk2dUIItem tk2dClickedButton = GUIExchangeInfo.RaycastForUIItem();
					
				// If it not null
				if(tk2dClickedButton != null)
				{
					// Find if the sprite we click is one of the child of the slotRefObj
					int i = tk2dClickedButton.transform.parent.name.IndexOf(m_SlotRefObj.name);
					
					// If it is
					if(i >= 0)
					{
						bCloseMenu = false;
					}
				}
				
				// If we do not click on the windows, close the windows
				if(bCloseMenu)
				{
					CloseAttackConfirmBox();
				}
			}
		}
		
		// Any tap on the full-screen input mask hides an open PVP point tip.
		if(m_tipScript.GetShow() 
			&& Input.GetKeyDown(KeyCode.Mouse0) )
		{		
			Ray aRay = Project2App.instance.minoLinSystem.GetGUICamera().camera.ScreenPointToRay( Input.mousePosition );			
			RaycastHit aHit;
					
			if( m_InputMaskCollider.GetComponent<BoxCollider>().Raycast(aRay, out aHit, Mathf.Infinity) )
			{
				m_tipScript.SetHide();
			}
		}
	}
	
	
	/// <summary>
	/// Records whether the menu was reached by switching from PVE before running the normal Open.
	/// EnterSlot reads this value to decide whether to skip the slide-in animation during a fight.
	/// </summary>
	public void CustomOpen(bool bOpenByPVE)
	{
		m_OpenByPVE = bOpenByPVE;
		Open();
	}
	
	/// <summary>
	/// Plays the menu music, then registers the menu in the translucent-mask and input-lock lists
	/// so the lower menus are treated as behind it. It then decides how the slots appear, refreshes
	/// every counter and timer, calls base.Open, and finally runs the one-time prompts: the event
	/// menu, the user guide and the diamond hint.
	/// </summary>
	public override void Open ()
	{
		Project2App.instance.PlayBGMusicByGUID(10020);
		
		// Add to list
		// Means All menu behind (not include) the list will be close if we click on other gameobject in the hier
	
		Project2App.instance.AddShowTranslucentMaskMenuList(gameObject);
		Project2App.instance.mapManager.AddLockInputMenuList(gameObject);

		// The all-clear effect plays only after a combat was prepared from this menu and the list
		// now has no attackable entry. For example, if the last target was 57 and every remaining
		// entry has attackTimes -1, the effect plays and slot building moves to AllClearEffectEnd.
		if(m_LastPvpGUID != -1 && CheckPVPIsEmpty())
		{
			m_LastPvpGUID = -1;
			
			m_AllClearCollider.gameObject.SetActive(true);
			m_AllClearEffect.gameObject.SetActive(true);
			
			// Timed steps of the all-clear effect: one sound at 0.1 s, another at 0.4 s, and at
			// 3.15 s AllClearEffectEnd hides the effect and builds or refreshes the slots.
			Invoke("SwordFlyInSoundEffect", 0.1f);
			Invoke("AllClearWordStopSoundEffect", 0.4f);
			Invoke("AllClearEffectEnd", 3.15f);
		}
		else if(AutoRefreshPvpRivalList() == false)
			CreateAllSlot(true);
		// CreateAllSlot runs only when AutoRefreshPvpRivalList returns false, that is, when the
		// list is neither first-time nor empty. An empty list gets no slots here even when no
		// refresh could be sent because the free count is 0.
		UpdateRefreshButton();

		// 更新資源數字
		UpdatePropertyValue();

		UpdatePVPScoreNumber(Project2App.instance.roleSystem.GetRoleData ().baseRoleData.pvpExp);

		// 更新防守光環時間
		RefreshCombatProtectVisible();

		// Start the yoyo effect
		HOTween.Play(name + "SlotMoveToYoyo");
		HOTween.Play(name + "GiftMoveToYoyo");

		// The guard keeps a reopen from stacking a second one-second timer. Close cancels it.
		if (!IsInvoking ("UpdateCombatProtectTime"))
			InvokeRepeating ("UpdateCombatProtectTime", 0.0001f, 1.0f);

		// 這是在PVPPVE選單打開的資料
		Project2App.GetGameSystemData().SetLastOpenPVPPVE(ENUM_PVPPVEType.PVP);
		// Saves PVP as the last menu opened of the PVP/PVE pair.
		Project2App.instance.m_GameDataManager.SaveData();
		
		Singleton<GUIMessageUnderBar>.instance.isEnable = true;
		
		base.Open();

		if( m_OpenEventMenu )
		{
			m_OpenEventMenu = false;
			
			
			if( MinoLinUtility.CheckIfEventAvailable() )
			{
				OpenEventMenu();
			}
		}
		
		UpdateEventStatus();
		
        Project2App.instance.m_TalkingDataManager.OnEvent("EnterPvpMenu", new Dictionary<string, object> {				
				{"Level", Project2App.instance.roleSystem.GetRoleData().baseRoleData.gameLv.ToString()}
        });

		// Shows the second PVP guide once the castle level reaches 3, until that guide is marked
		// as played.
		if( Project2App.instance.roleSystem.GetRoleData().GetCastleLv() >= 3 && !Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID((int)E_USERGUIDE_TYPE.ENUM_USERGUIDE_TYPE_PVP2))
		{
			Singleton<GUIUserGuide>.instance.ShowUserGuide((int)E_ID_USERGUIDE.ENUM_ID_USERGUIDE_PVP2);	
		}
		
		// 更新祭拜按鈕
		UpdatePrayAllButton();
		
		// Called last, after the slot and refresh logic above, so the hint reflects the current
		// empty state and refresh count.
		ShowDiamondRefreshHint();
	}
	
	void SwordFlyInSoundEffect()
	{
		Project2App.PlaySoundEffectOneShotByGUID(20012);
	}
	
	void AllClearWordStopSoundEffect()
	{
		Project2App.PlaySoundEffectOneShotByGUID(20101);
	}
	
	void AllClearEffectEnd()
	{
		m_AllClearCollider.gameObject.SetActive(false);
		m_AllClearEffect.gameObject.SetActive(false);

		if(AutoRefreshPvpRivalList() == false)
			CreateAllSlot(true);
	}

	/// <summary>
	/// Deactivating and then reactivating the chosen star restarts its effect even if it was still
	/// active from an earlier call.
	/// </summary>
	void PlayShootingStar()
	{
		int rand = UnityEngine.Random.Range(0,m_ShootingStar.Length);
		m_ShootingStar[rand].SetActive(false);
		m_ShootingStar[rand].SetActive(true);
	}

	/// <summary>
	/// base.Close runs first. The close button is re-enabled because CloseEX disables it, the
	/// confirm box and every slot arrow are hidden, and the protection and refresh timers started
	/// by Open or UpdateRefreshButton are cancelled.
	/// </summary>
	public override void Close()
	{
		base.Close();
		
		m_CloseButton.enabled = true;
		
		CloseAttackConfirmBox();
		HideAllBallSlotArrow(-1);
		
		
		HOTween.Pause(this.name + "EnterSlotSlotMoveToYoyo");
		HOTween.Pause(this.name + "EnterSlotGiftMoveToYoyo");
		
		if (IsInvoking ("UpdateCombatProtectTime"))
			CancelInvoke ("UpdateCombatProtectTime");
		if (IsInvoking ("UpdateRefreshButton"))
			CancelInvoke ("UpdateRefreshButton");

			
		// Remove from list
		Project2App.instance.RemoveShowTranslucentMaskMenuList(gameObject);
		Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);

		// Open started the PVP music. The main-state music comes back only when the PVE menu is
		// not taking over, which is why OnPVPPVEButtonClick opens PVE before calling Close.
		if (! Singleton<GUIPVE>.instance.gameObject.activeInHierarchy)
		{
			if(Project2App.instance.GetCurrentGameState().name == "MainState")
				Project2App.instance.PlayBGMusicByGUID(10010);
		}
	}

	/// <summary>
	/// Disables the close button after the base close, so further clicks are ignored. Close sets it
	/// back to enabled.
	/// </summary>
	public override void CloseEX ()
	{
		base.CloseEX ();
		
		m_CloseButton.enabled = false;
	}

	/// <summary>
	/// When any event remaining time is found, shows the shortest one and turns the icon white.
	/// Otherwise it hides the text and greys the icon with RGB 95, 90, 85. It is called every
	/// second from Start and once from Open.
	/// </summary>
	void UpdateEventStatus()
	{
		string bestEventTimeLeft = string.Empty;
		
		if( MinoLinUtility.GetShortestEventRemainTime( ref bestEventTimeLeft ) )
		{
			m_ActivityRemainTime.gameObject.SetActive(true);
			
			m_ActivityRemainTime.text = bestEventTimeLeft;
			
			m_ActivityIcon.color = Color.white;
		}
		else
		{
			m_ActivityRemainTime.gameObject.SetActive(false);
			
			m_ActivityIcon.color = MinoLinUtility.ConvertRGBToColor(95,90,85);
			
		}
	}

	// 找出Free Refresh 的剩餘時間
	public TimeSpan GetFreeRefreshRemainTime()
	{		
		// Time left until pvpRivalListCD, measured against UTC now plus the app's correction
		// offset, with negative results clamped to zero. For example, a CD 90 seconds ahead gives
		// 1:30, and a CD 60 seconds in the past gives zero rather than minus one minute.
		TimeSpan laftTime = new TimeSpan ();
		
		DateTime current = (DateTime.UtcNow + Project2App.instance.CorrectionTime);
		DateTime cd = Project2App.instance.roleSystem.GetRoleData().baseRoleData.pvpRivalListCD;
		laftTime = cd - current;
	
		TimeSpan emptyTime = new TimeSpan (0);
		if (laftTime <= emptyTime) 
			laftTime = new TimeSpan (0);		
		return laftTime;
	}
	
	// 更新Free Refresh 的數字
	public void UpdateRefreshButton()
	{
		// 找出Free Refresh 的剩餘時間
		TimeSpan laftTime = GetFreeRefreshRemainTime ();
			
		// Update Refresh free credit
		
		int refreshLimit = Project2App.instance.roleSystem.GetRoleData().baseRoleData.refreshRivalListCount;
		// There are three cases by free refresh count. A full count of 3 shows the free button
		// without a timer. A count of 0 with fewer than 10 paid refreshes shows the gem button
		// with price and timer. Anything else, meaning 1 or 2, or 0 after ten paid refreshes,
		// shows the free button with a timer, disabled at 0 or less.
		if(refreshLimit == 3)	// 最多三次
		{
			m_FreeRefreshButton.gameObject.SetActive (true);
			m_FreeRefreshButton.enabled = true;
			
			m_FreeRefreshDisableSprite.gameObject.SetActive( false );
			m_GemRefreshContent.SetActive(false);
			// The string is filled with the current count and 3, for example 3 and 3 when full.
			m_FreeRefreshTimes.text = string.Format(GameDataDB.StrID ((int)E_STRING.ENUM_STRING_ID_REFRESH_TIME),refreshLimit,3);
			
			m_TimeSprite.gameObject.SetActive(false);
		}
		else if( refreshLimit == 0 && Project2App.instance.roleSystem.GetRoleData().baseRoleData.refreshRivalListCount_IM < 10 )
		{
			// Both non-full branches reschedule this method one second later, which is how the
			// countdown text ticks. Close cancels the pending call.
			if(!IsInvoking("UpdateRefreshButton"))
				Invoke ("UpdateRefreshButton", 1.0f);
			
			// Enough or not
			m_FreeRefreshButton.gameObject.SetActive( false );
			m_GemRefreshContent.SetActive(true);
			
			// The price comes from item mall entry 2106 through the role's refresh pricing. If
			// that entry is missing, the method returns here and skips the auto refresh check at
			// the end.
			S_ItemMall_Tmp itemData = GameDataDB.ItemMallDB.GetData(2106);
			
			if(itemData == null)
			{
				// Hard code 
				return;
			}
		
			int price = Project2App.instance.roleSystem.GetRoleData().CalIMPrice_RefreshPvpRivalList(itemData);

			// {0:N0} adds group separators with no decimals, so 1500 prints as 1,500 under an
			// English culture.
			m_GemRefreshNeedText.text = string.Format("{0:N0}",price);
			m_FreeRefreshLeftTimeText.text = string.Format(GameDataDB.StrID ((int)E_STRING.ENUM_STRING_ID_REFRESH_LEFT_TIME),MinoLinUtility.TimeSpanToString(laftTime));
			 
			m_TimeSprite.gameObject.SetActive(true);
		}
		else
		{	
			if(!IsInvoking("UpdateRefreshButton"))
				Invoke ("UpdateRefreshButton", 1.0f);
			
			m_FreeRefreshButton.gameObject.SetActive(true);
			m_GemRefreshContent.SetActive(false);
			
			m_FreeRefreshTimes.text = string.Format(GameDataDB.StrID ((int)E_STRING.ENUM_STRING_ID_REFRESH_TIME),refreshLimit,3);
			m_FreeRefreshLeftTimeText.text = string.Format(GameDataDB.StrID ((int)E_STRING.ENUM_STRING_ID_REFRESH_LEFT_TIME),MinoLinUtility.TimeSpanToString(laftTime));
			
			m_TimeSprite.gameObject.SetActive(true);
			
			// Enough or not
			if( refreshLimit <= 0 )
			{
				m_FreeRefreshButton.enabled = false;
					
				m_FreeRefreshDisableSprite.gameObject.SetActive( true );
			}
			else
			{
				m_FreeRefreshButton.enabled = true;
				m_FreeRefreshDisableSprite.gameObject.SetActive( false );
			}
		}

		// 如果目前slot裡面是空的，就擔在更新時順便填入slot

		if(m_AllClearCollider.gameObject.activeSelf == false)
		{
			// While the all-clear effect is showing, its end callback handles the refresh.
			// Otherwise each tick checks whether the list needs an automatic refresh.
			AutoRefreshPvpRivalList();
		}
	}
	
	/// <summary>
	/// Returns true when no rival entry is filled in, meaning none has an id of 0 or more, a
	/// non-empty name and a nonzero level. An empty dictionary also returns true.
	/// </summary>
	public bool CheckIsFirstTime()
	{
		bool bIsFirstTime = true;
		
		
		foreach(KeyValuePair<int,S_PvpRivalData> pvpRivalData in Project2App.instance.roleSystem.GetRoleData().pvpRivalData )
		{
			if(pvpRivalData.Value.rivalRoleDBID >= 0 &&  pvpRivalData.Value.roleName != string.Empty && pvpRivalData.Value.gameLv != 0)
			{
				bIsFirstTime = false;
				break;
			}
		}
		
		return bIsFirstTime;
	}

	// 檢查pvp是否為空，並且不能檢查到被攻打1次的資料，因為這是被打1次的資料要留著
	public bool CheckPVPIsEmpty()
	{
		// Same test as CheckIsFirstTime, but it also treats entries with attackTimes -1 as empty.
		// Those entries stay in the data while their slots are hidden. For example, three filled
		// entries that all have attackTimes -1 return true.
		bool isEmpty = true;
		
		foreach(KeyValuePair<int,S_PvpRivalData> pvpRivalData in Project2App.instance.roleSystem.GetRoleData().pvpRivalData )
		{
			if(pvpRivalData.Value.rivalRoleDBID >= 0 &&  pvpRivalData.Value.roleName != string.Empty 
				&& pvpRivalData.Value.gameLv != 0 && pvpRivalData.Value.attackTimes != -1)
			{
				isEmpty = false;
				break;
			}
		}
		
		return isEmpty;
	}
	
	/// <summary>
	/// Asks the server for a new list when the data is first-time or empty, but only when no
	/// request is outstanding and at least one free refresh remains. The return value says whether
	/// a refresh was needed, not whether one was sent, so callers skip CreateAllSlot for an empty
	/// list even at count 0.
	/// </summary>
	public bool AutoRefreshPvpRivalList()
	{
		bool refresh = CheckIsFirstTime();
		
		refresh |= CheckPVPIsEmpty();
		
		if(refresh == true && m_RefershingRivalList == false)
		{
			int refreshLimit = Project2App.instance.roleSystem.GetRoleData().baseRoleData.refreshRivalListCount;
			
			if(refreshLimit > 0)
			{
				// Setting the in-flight flag right after sending keeps the one-second
				// UpdateRefreshButton ticks from sending the same request again.
				JsonSlot_Combat.RefreshPvpRivalList();
				
				m_RefershingRivalList = true;

				m_ShowDiamondRefreshHint = false;
			}
		}
		return refresh;
	}
	
	
	/// <summary>
	/// Fills the confirm box from one rival entry. A null entry leaves the box showing its previous
	/// contents.
	/// </summary>
	public void SetAttackConfirmBoxData(S_PvpRivalData pvpRivalData)
	{
		if(pvpRivalData == null)
			return;
		
		m_AttackNeedGoldText.text = string.Format("{0:N0}", CombatManager.CalPrepareCombatFee(false));
		
		// colorGradient is a struct, so the copy is edited and then assigned back. The fee turns
		// red when the player's gold is below the fee from CalPrepareCombatFee, and white
		// otherwise.
		var grad = m_AttackNeedGoldText.colorGradient;
		if( Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold < CombatManager.CalPrepareCombatFee(false) )
		{
			// Set to red
			grad.topLeft = new Color32(254, 61, 29, 255);
			grad.topRight = new Color32(254, 61, 29, 255);
			grad.bottomLeft = new Color32(208, 25, 5, 255);
			grad.bottomRight = new Color32(208, 25, 5, 255);
			m_AttackNeedGoldText.colorGradient = grad;			
		}
		else
		{
			// Set to white
			grad.topLeft = new Color32(234, 234, 234, 255);
			grad.topRight = new Color32(255, 255, 255, 255);
			grad.bottomLeft = new Color32(157, 157, 157, 255);
			grad.bottomRight = new Color32(158, 158, 158, 255);
			m_AttackNeedGoldText.colorGradient = grad;			
		}
		
		
		m_BoxOKButton.enabled = true;
		m_BoxOKDisableSprite.gameObject.SetActive( false );
		
		m_PlayerPVPIcon.SetSpriteByExp(pvpRivalData.pvpExp);
		m_PlayerPVPPointText.text = string.Format("{0:N0}", pvpRivalData.pvpExp);
		m_PlayerBuildLevelText.text = string.Format("{0:N0}", pvpRivalData.gameLv);
		
		m_PlayerNameText.text = pvpRivalData.roleName;
		m_HeadPicture.SetFacebookID(MinoLinUtility.GetRealOpenID(pvpRivalData.openID));
		
		m_PlayerGoldNumberText.text = string.Format("{0:N0}", pvpRivalData.resGold);
		// Both bars are always set full. Only the number text reflects the rival's amount.
		m_PlayerGoldProgressBar.Value = 1f;
		
		m_PlayerSPNumberText.text = string.Format("{0:N0}", pvpRivalData.resSP);
		m_PlayerSPProgressBar.Value = 1f;
		
		// The guild flag is shown only when the rival has a non-empty guild name.
		if(!string.IsNullOrEmpty(pvpRivalData.guildName))
		{
			m_GuildFlag.SetFlag(pvpRivalData.guildIcon1, pvpRivalData.guildIcon2, pvpRivalData.guildIcon3);
			m_GuildName.text = pvpRivalData.guildName;
			
			m_GuildFlag.gameObject.SetActive(true);
		}
		else
		{
			m_GuildFlag.gameObject.SetActive(false);
		}
	}
		
	public void OpenAttackConfirmBox()
	{				
		m_AttackConfirmBox.SetActive(true);		
	}
	
	/// <summary>
	/// Places the box beside the slot, on the side facing the range's center, then clamps it inside
	/// appearRange. For example, a slot at x 200 with collider width 100, a box width of 300 and
	/// center 0 gives x = 200 - 50 - 150 = 0. The null checks make the method do nothing when any
	/// argument is missing.
	/// </summary>
	public static void AdjustAttackConfirmBoxPos(
								GameObject attackConfirmBox,
								cUI_BallBaseSlot slot,
								BoxCollider2D appearRange
								)
	{	
		if(attackConfirmBox == null)
			return;
		
		if(slot == null)
			return;
		
		if(appearRange == null)
			return;
		
		Vector3 ballBasePos = slot.m_Base.transform.localPosition;
		Vector3 ballBaseBoxColliderSize = slot.m_Base.GetComponent<BoxCollider>().size;
		Vector3 attackConfirmBoxColliderSize = attackConfirmBox.GetComponent<BoxCollider>().size;
		
		float attackConfirmBoxPosX = attackConfirmBox.transform.localPosition.x;
		float attackConfirmBoxPosY = attackConfirmBox.transform.localPosition.y;
		float attackConfirmBoxPosZ = attackConfirmBox.transform.localPosition.z;
		
		if( ballBasePos.x > appearRange.center.x )
		{
			attackConfirmBoxPosX = ballBasePos.x - ballBaseBoxColliderSize.x * 0.5f - attackConfirmBoxColliderSize.x * 0.5f;
		}
		else
		{
			attackConfirmBoxPosX = ballBasePos.x + ballBaseBoxColliderSize.x * 0.5f + attackConfirmBoxColliderSize.x * 0.5f;
		}
		
		float leftLimit = appearRange.center.x - appearRange.size.x * 0.5f;
		float rightLimit = appearRange.center.x + appearRange.size.x * 0.5f;
				
		// Horizontal clamp. For example, a center of 0 and a width of 800 give limits of -400 and
		// 400. A box at x -300 with width 300 has its left edge at -450, so it moves to x -250.
		if(attackConfirmBoxPosX - attackConfirmBoxColliderSize.x * 0.5f < leftLimit)
		{
			attackConfirmBoxPosX = leftLimit + attackConfirmBoxColliderSize.x * 0.5f;	
		}
		else if(attackConfirmBoxPosX + attackConfirmBoxColliderSize.x * 0.5f > rightLimit)
		{
			attackConfirmBoxPosX = rightLimit - attackConfirmBoxColliderSize.x * 0.5f;
		}
		
		
		float topLimit = appearRange.center.y + appearRange.size.y * 0.5f;
		float bottomLimit = appearRange.center.y - appearRange.size.y * 0.5f;
		
		// Vertically, the box centers on the slot's y and is pushed down or up only when its top
		// or bottom edge would leave the range. The z value is kept unchanged.
		attackConfirmBoxPosY = ballBasePos.y;
		
		if(ballBasePos.y + attackConfirmBoxColliderSize.y * 0.5f > topLimit)
		{
			attackConfirmBoxPosY = topLimit - attackConfirmBoxColliderSize.y * 0.5f;
		}
		else if(ballBasePos.y - attackConfirmBoxColliderSize.y * 0.5f < bottomLimit)
		{
			attackConfirmBoxPosY = bottomLimit + attackConfirmBoxColliderSize.y * 0.5f;
		}
		
		attackConfirmBox.transform.localPosition = new Vector3(	attackConfirmBoxPosX, attackConfirmBoxPosY, attackConfirmBoxPosZ);
	}
	
	public void CloseAttackConfirmBox()
	{		
		// Hide the attack confirm box
		m_AttackConfirmBox.SetActive(false);
		
		// Also hide all the ball silde's arrow content
		HideAllBallSlotArrow(-1);
	}


	/// <summary>
	/// With bOpen true, the old slot objects are destroyed at once. With bOpen false, each slot
	/// slides out through ExitSlot and is destroyed when its tween ends, and a new random layout
	/// index is saved. Either way the list is cleared and one slot is made per rival entry, in
	/// dictionary enumeration order.
	/// </summary>
	public void CreateAllSlot(bool bOpen)
	{
		Project2App.PlaySoundEffectDelayedByGUID(20007);
		
		if(bOpen)
		{
			foreach(cUI_PVPBallSlot slot in m_SlotList)
			{
				Destroy(slot.m_Base.gameObject);
			}
		}
		else
		{
			foreach(cUI_PVPBallSlot slot in m_SlotList)
			{
				// Create enter exit animation to each slot and destroy it
				ExitSlot(slot, name + "ExitSlot", true);		
			}		
			
			// Set the next slot format
			// Only pve call this
			Project2App.instance.m_GameDataManager.m_GameSystemData.PVE_PlanType = UnityEngine.Random.Range(0, m_RefTypeList.Count);
			
			Project2App.instance.m_GameDataManager.SaveData();
			
		}
		
		// Clear the list the clean all the reference to slot
		m_SlotList.Clear();
		
		// Create new list
		// Find which style to create
		int refPosIndex = Project2App.instance.m_GameDataManager.m_GameSystemData.PVE_PlanType;
		
		// PVE_PlanType has to be a valid index here. The random pick above stays within it, for
		// example 0 to 2 for three layouts.
		S_RefPosContent refPosContent = m_RefTypeList[refPosIndex];
		
		if(refPosContent == null)
			return;
		
		// For each enemy, create a slot
		foreach(KeyValuePair<int,S_PvpRivalData> pvpRivalData in Project2App.instance.roleSystem.GetRoleData().pvpRivalData )
		{
			
			// Create new ball
			CreateSlot(pvpRivalData.Value,
						refPosContent,
						bOpen);
		}
	}
	
	//打完一場戰鬥，把刷新的flag設回原本的狀態
	public void ResetRefreshingFlag()
	{
		// Clears the in-flight flag so that automatic and button refreshes can be requested again,
		// then adds one to the saved refresh counter.
		m_RefershingRivalList = false;
		
		int nPrevPVPRefreshTimes = Project2App.instance.m_GameDataManager.m_GameSystemData.GetPVPRefreshTimes();
		
		Project2App.instance.m_GameDataManager.m_GameSystemData.AddPVPRefreshTimes(1);
		Project2App.instance.m_GameDataManager.SaveData();
		 
		int nCurrPVPRefreshTimes = Project2App.instance.m_GameDataManager.m_GameSystemData.GetPVPRefreshTimes();
		
		// At the second counted refresh the fan page prompt appears, and at the third the rating
		// prompt appears. Each shows once, gated by its user-guide played flag.
		if( nCurrPVPRefreshTimes == 2 && !Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID((int)E_USERGUIDE_TYPE.ENUM_USERGUIDE_TYPE_SHOW_FANFAGE))
		{
			Singleton<GUIOKCancelBox>.instance.SetTitle( GameDataDB.StrID((int)E_STRING.ENUM_STRING_ID_FACEBOOK_FANPAGE_REWARD));
			Singleton<GUIOKCancelBox>.instance.SetMessage( GameDataDB.StrID((int)E_STRING.ENUM_STRING_ID_GO_TO_FACEBOOK_FANPAGE_MESSAGE));
			Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Project2App.instance.FacebookSys.FBOpenFanPage);
			Singleton<GUIOKCancelBox>.instance.OpenEX();

			Singleton<GUIUserGuide>.instance.SetUserGuidePlayed((int)E_USERGUIDE_TYPE.ENUM_USERGUIDE_TYPE_SHOW_FANFAGE);
		}
		else if(nCurrPVPRefreshTimes == 3 && !Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID((int)E_USERGUIDE_TYPE.ENUM_USERGUIDE_TYPE_SHOW_RATE_US))
		{
			Singleton<GUIOKCancelBox>.instance.SetTitle( GameDataDB.StrID((int)E_STRING.ENUM_STRING_ID_RATE_US));
			Singleton<GUIOKCancelBox>.instance.SetMessage( GameDataDB.StrID((int)E_STRING.ENUM_STRING_ID_RATE_US_MESSAGE));
			Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Project2App.instance.RateUs);

			Singleton<GUIUserGuide>.instance.SetUserGuidePlayed((int)E_USERGUIDE_TYPE.ENUM_USERGUIDE_TYPE_SHOW_RATE_US);

			Singleton<GUIOKCancelBox>.instance.OpenEX();
		}
	}

	
	/// <summary>
	/// Clones the hidden template and names the clone template name plus rivalRoleDBID, so
	/// OnSlotButtonClick can read the id back from the name. It uses the layout sprite whose index
	/// equals the current slot count, so calls have to follow a clear of m_SlotList, one per entry.
	/// </summary>
	public void CreateSlot(S_PvpRivalData pvpRivalData,
							S_RefPosContent refPosContent,
							bool bOpen)
	{
		if(pvpRivalData == null)
			return;
		
		// Create a Ball to match it
		tk2dUIItem tk2dRefObj = (Instantiate( m_SlotRefObj ) as tk2dUIItem);
		tk2dRefObj.name = m_SlotRefObj.name + pvpRivalData.rivalRoleDBID;
		tk2dRefObj.transform.parent = m_SlotRefObj.transform.parent;
		tk2dRefObj.transform.localScale = m_SlotRefObj.transform.localScale;
		
		// Find index to get the position
		int index = m_SlotList.Count;
		
		// The layout sprite's local x and y become the slot position, and its scale sets the
		// depth: z = -scale.x * 0.1, so a scale of 1.2 gives z -0.12. The same scale is applied to
		// the graphic and the arrow, and the PVP background's y offset is multiplied by scale.y.
		Vector3 localScale = refPosContent.m_RefPosList[index].transform.localPosition;
		Vector3 localPos = refPosContent.m_RefPosList[index].scale;
		tk2dRefObj.transform.localPosition = new Vector3(localScale.x, localScale.y, (-localPos.x * 0.1f));
		
		// Create a cUI_PVPBallSlot
		cUI_PVPBallSlot useSlot = new cUI_PVPBallSlot();
		useSlot.Init(tk2dRefObj);
		
		// Set the call back which will be triggered when the base is clicked
		useSlot.m_Base.OnClickUIItem += OnSlotButtonClick;
		
		useSlot.m_ButtonGraphic.transform.localScale = localPos;
		useSlot.m_ArrowContent.transform.localScale = localPos;

		useSlot.m_PVPBG.transform.localPosition = new Vector3(
			useSlot.m_PVPBG.transform.localPosition.x,
			useSlot.m_PVPBG.transform.localPosition.y * localPos.y,
			useSlot.m_PVPBG.transform.localPosition.z);
		
		
		// Set the Data of useSlot
		useSlot.SetData(pvpRivalData);
		
		// Picks a ball sprite by id modulo the name count, so id 23 with seven names gives index
		// 2. C# keeps the sign of the remainder, so a negative id gives a negative index that the
		// range check skips, and the template's sprite stays.
		int nTexIdx = (pvpRivalData.rivalRoleDBID % m_RefBallNameList.Count);
		if( nTexIdx >= 0 && nTexIdx < m_RefBallNameList.Count )
			useSlot.m_MainSprite.SetSprite(m_RefBallNameList[nTexIdx]);
		
		// 如果攻打次數為-1，這該slot不顯示，並且按鈕不能按
		if(pvpRivalData.attackTimes == -1)
		{
			// A hidden base also stops the slot from being clicked, yet the slot still takes a
			// layout position and a list index.
			useSlot.m_Base.gameObject.SetActive(false);
		}
		else
		{
			useSlot.m_Base.gameObject.SetActive(true);
		}

		// Create enter animation to this slot
		EnterSlot(useSlot, name + "EnterSlot", bOpen, m_OpenByPVE);
		
		// Push into list
		m_SlotList.Add(useSlot);
		
		// Refresh ball should be always invisible
		m_SlotRefObj.gameObject.SetActive(false);
	}

	/// <summary>
	/// Static so other menus can animate their own slots. The slot slides along a linear path from
	/// off screen, through a point three collider widths short of its target and half a height
	/// lower, to the target, and the target is stored in m_CurrectPos for ExitSlot. For example,
	/// target x 0, width 100, screen 1000, left to right gives -1100, then -300, then 0.
	/// </summary>
	public static void EnterSlot(cUI_BallBaseSlot pSlot, string idName, bool bOpen, bool bOpenByPVPPVE)
	{
		if(pSlot == null)
			return;

		float screenWidth = SpriteHelper.GetScreenWidthForUI();
		Vector3 boxColliderSize = pSlot.m_Base.GetComponent<BoxCollider>().size;
		Vector3 scale = pSlot.m_Base.transform.localPosition;		

		// Determine the begin and end position of the story

		Vector3 beginPos = Vector3.zero;
		Vector3 endPos = Vector3.zero;

		if( pSlot.m_RightToLeft )
		{
			beginPos = new Vector3(	scale.x + screenWidth + boxColliderSize.x, scale.y - boxColliderSize.y * 2.0f, scale.z);
			endPos = new Vector3(	scale.x + boxColliderSize.x * 3.0f, scale.y - boxColliderSize.y * 0.5f, scale.z);
		}
		else
		{
			beginPos = new Vector3(	scale.x - screenWidth - boxColliderSize.x, scale.y - boxColliderSize.y * 2.0f, scale.z);
			endPos = new Vector3(	scale.x - boxColliderSize.x * 3.0f, scale.y - boxColliderSize.y * 0.5f, scale.z);
		}

		pSlot.m_Base.transform.localPosition = beginPos;
		
		pSlot.m_CurrectPos = scale;
			
		List<Vector3> posPath = new List<Vector3>();
		posPath.Add(endPos);
		posPath.Add(scale);

		float totalTime = 1.0f;
		// A random 0 to 0.5 s start delay staggers the slots so they do not arrive together.
		float delayTime = UnityEngine.Random.Range(0.0f, 0.5f);
		
		// 戰鬥狀態中直接打開時不用動畫
		if(	Project2App.instance.GetCurrentGameState().name == "FightState" 
			&& bOpen 
			&& (bOpenByPVPPVE == false) )
		{
			totalTime = 0.0001f;
			delayTime = 0f;
		}

		// Create hover tween
		TweenParms parms = new TweenParms();
		parms.Id(idName);
		parms.Prop("localPosition", new PlugVector3Path(posPath.ToArray(), Holoville.HOTween.PathType.Linear));
		parms.Delay(delayTime);
		
		// 打開這會讓他移動完後每個slot會開始動画往上下動
		parms.OnComplete(SlotMoveToYoyo, pSlot, idName);
	
		// idName is both this tween's id and the base from which SlotMoveToYoyo builds its bobbing
		// tween ids.
		HOTween.To(pSlot.m_Base.transform, totalTime, parms);
	}

	/// <summary>
	/// OnComplete handler for EnterSlot. The parms array holds the slot and then the id. The
	/// animation content bobs 8 units up under the id plus "SlotMoveToYoyo", and the gift icon does
	/// the same under the id plus "GiftMoveToYoyo" when it exists. With this menu's ids, the result
	/// is the menu name plus "EnterSlotSlotMoveToYoyo".
	/// </summary>
	public static void SlotMoveToYoyo(TweenEvent tweenData)
	{
		if( ((object[])tweenData.parms)[0] == null )
			return;

		cUI_BallBaseSlot useSlot = (cUI_BallBaseSlot)((object[])tweenData.parms)[0];
		string id = (string)((object[])tweenData.parms)[1];

		Vector3 animPos = new Vector3(	useSlot.m_AnimContent.transform.localPosition.x,
										useSlot.m_AnimContent.transform.localPosition.y + 8,
										useSlot.m_AnimContent.transform.localPosition.z);		
		float delayTime = 0;
		SpriteHelper.MoveToYoyo(useSlot.m_AnimContent.transform, animPos,1.0f, delayTime, id + "SlotMoveToYoyo");
		
		if( useSlot.m_PVEGiftIcon != null )
		{
			animPos = new Vector3(	useSlot.m_PVEGiftIcon.transform.localPosition.x,
									useSlot.m_PVEGiftIcon.transform.localPosition.y + 8,
									useSlot.m_PVEGiftIcon.transform.localPosition.z);
			
			delayTime = 0;
			SpriteHelper.MoveToYoyo(useSlot.m_PVEGiftIcon.transform, animPos,1.0f, delayTime, id + "GiftMoveToYoyo");
		}
		
		// After a slot arrives, the PVE background route is shown, but only if the PVE singleton
		// is awake and visible.
		if(Singleton<GUIPVE>.m_IsAwake && Singleton<GUIPVE>.instance.gameObject.activeInHierarchy)
		{
			Singleton<GUIPVE>.instance.ShowBgRoute();
		}
	}

	/// <summary>
	/// Reverse of EnterSlot. The slide starts from the stored target and leaves toward the side
	/// that bRightToLeft selects, then DestroySlot removes the object. For example, right to left
	/// with x 0, width 100 and screen 1000 gives 0, then -300, then -1100.
	/// </summary>
	public static void ExitSlot(cUI_BallBaseSlot pSlot, string idName, bool bRightToLeft)
	{
		if(pSlot == null)
			return;

		float screenWidth = SpriteHelper.GetScreenWidthForUI();
		Vector3 boxColliderSize = pSlot.m_Base.GetComponent<BoxCollider>().size;
		Vector3 scale = pSlot.m_CurrectPos;

		// Determine the begin and end position of the story
		// Very important, may be different from the enter state, becauser there might be a RightToLeft thinkg
		Vector3 ReEnterPos = Vector3.zero;
		Vector3 leaveScreenPos = Vector3.zero;
		
		if( bRightToLeft )
		{
			ReEnterPos = new Vector3(		scale.x - boxColliderSize.x * 3.0f, scale.y - boxColliderSize.y * 0.5f, scale.z);
			leaveScreenPos = new Vector3(	scale.x - screenWidth - boxColliderSize.x, scale.y - boxColliderSize.y * 2.0f, scale.z);
		}
		else
		{
			ReEnterPos = new Vector3(		scale.x + boxColliderSize.x * 3.0f, scale.y - boxColliderSize.y * 0.5f, scale.z);
			leaveScreenPos = new Vector3(	scale.x + screenWidth + boxColliderSize.x, scale.y - boxColliderSize.y * 2.0f, scale.z);
		}
		
		
		List<Vector3> posPath = new List<Vector3>();
		
		// The target is the first path point only when the exit direction matches the slot's entry
		// flag. Otherwise the path starts at the pass-through point on the other side.
		if(bRightToLeft == pSlot.m_RightToLeft)
			posPath.Add(scale);
		
		posPath.Add(ReEnterPos);
		posPath.Add(leaveScreenPos);

		float totalTime = 0.8f;
		float delayTime = 0;
		
		// Create hover tween
		TweenParms parms = new TweenParms();
		parms.Id(idName);
		parms.Prop("localPosition", new PlugVector3Path(posPath.ToArray(), Holoville.HOTween.PathType.Linear));
		parms.Delay(delayTime);
		parms.OnComplete(DestroySlot, pSlot);
		
		HOTween.To(pSlot.m_Base.transform, totalTime, parms);
	}

	/// <summary>
	/// Destroys only the slot's base GameObject. The slot object itself is dropped from m_SlotList
	/// by CreateAllSlot's Clear.
	/// </summary>
	public static void DestroySlot(TweenEvent tweenData)
	{
		if( ((object[])tweenData.parms)[0] == null )
			return;
		
		cUI_BallBaseSlot useSlot = (cUI_BallBaseSlot)((object[])tweenData.parms)[0];
		
		Destroy(useSlot.m_Base.gameObject);
	}
	
	/// <summary>
	/// Sets gold, SP and diamonds without animation when the menu opens. The Update*Number methods
	/// below animate toward a new value instead.
	/// </summary>
	private void UpdatePropertyValue()
	{
		m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_GOLD, Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold);
		m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_SOUL, Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp);
		m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_DIAMOND,Project2App.instance.roleSystem.m_PlayerRoleData.GetItemMallPoint());
	}

	public void UpdateGoldNumber(int Value)
	{
		m_PropContScript.updateValueWithAnimation(ENU_PROPERTY.ENU_PROPERTY_GOLD, Value);
	}

	public void UpdateSPNumber(int value)
	{
		m_PropContScript.updateValueWithAnimation(ENU_PROPERTY.ENU_PROPERTY_SOUL, value);
	}

	public void UpdateItemMallPointNumber(int value)
	{
		m_PropContScript.updateValueWithAnimation(ENU_PROPERTY.ENU_PROPERTY_DIAMOND, value);
	}

	/// <summary>
	/// A barrack star level of 0 or less blocks fighting. With bShowMessage, this menu is added to
	/// the barrack menu's wait-close and wait-open lists, and a message box appears whose OK opens
	/// the barrack.
	/// </summary>
	public bool CheckCanFight(bool bShowMessage)
	{
		int NowLv = Project2App.instance.roleSystem.GetRoleData().GetBarrackNowStarLv();
	
		if( NowLv <= 0 )
		{
			if(bShowMessage)
			{
				Singleton<GUIBarrack>.instance.m_WaitCloseUIList.Add(Singleton<GUIPVP>.instance);
				Singleton<GUIBarrack>.instance.m_WaitOpenUIList.Add(Singleton<GUIPVP>.instance);
				Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID((int)E_STRING.ENUM_STRING_ID_BARRACK_UPGRADE_ERROR), 
																			GameDataDB.StrID((int)E_STRING.ENUM_STRING_ID_LOCK_WORD), ENUM_MessageBoxType.OK, 
																			Singleton<GUIBarrack>.instance.OnOpenButtonClick);
			}			
			return false;
		}
		
		return true;
	}

	public void UpdatePVPScoreNumber(int Value)
	{
		m_PVPPointText.text = string.Format("{0:N0}", Value);
		m_PvpPointIcon.SetSpriteByExp(Value);

	}

	/// <summary>
	/// Runs every second while the menu is open, as started in Open. It writes the remaining
	/// protection time, then updates the badge's visibility.
	/// </summary>
	public void UpdateCombatProtectTime()
	{
		// Find left time	
		TimeSpan lafCD = MinoLinUtility.RemainTime(Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.protectEndTime);

		// Set text
		m_CombatProtectTimeText.text = MinoLinUtility.TimeSpanToString(lafCD);
		
		RefreshCombatProtectVisible();
	}
	
	public void RefreshCombatProtectVisible()
	{
		// The badge is visible only while more than zero seconds of protection remain.
		if( MinoLinUtility.RemainTime(Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.protectEndTime).TotalSeconds > 0 )
		{
			m_CombatProtect.gameObject.SetActive(true);
		}
		else
		{
			m_CombatProtect.gameObject.SetActive(false);
		}
	}

	// Very useful function
	// Whenever we push the the slot, hide all the arrow and only show the arrow on the clicked one

	public void HideAllBallSlotArrow(int ExceptIndex)
	{
		// Hides the arrow of every slot except the one at ExceptIndex. Passing -1 matches no slot,
		// so all arrows are hidden. For example, ExceptIndex 2 leaves the third slot's arrow as it
		// is.
		int pos = 0;
		// Find all the slot's arrow content and set it to hide
		foreach(cUI_PVPBallSlot slot in m_SlotList)
		{
			if(ExceptIndex == pos)
			{
				pos += 1;
				continue;
			}
				
			slot.SetArrowContentVisible(false);
			
			pos += 1;
		}
	}

	/// <summary>
	/// Pops the box to 1.1 by 1.2 over 0.1 s, and then OnScaleComplete shrinks it back over another
	/// 0.1 s.
	/// </summary>
	public void ScaleButton()
	{
		iTween.ScaleTo(m_AttackConfirmBox, iTween.Hash("x", 1.1f, "y", 1.2f, "time", .1f, "easetype", iTween.EaseType.linear
			,"oncomplete", "OnScaleComplete", "oncompletetarget", gameObject));
	}

	/// <summary>
	/// Fills the box with the rival chosen last, so a box that was already open when another slot
	/// was clicked shows the new rival once the pop ends.
	/// </summary>
	public void OnScaleComplete()
	{
		iTween.ScaleTo(m_AttackConfirmBox, iTween.Hash("x", 1f, "y", 1f, "time", .1f, "easetype", iTween.EaseType.linear));
		SetAttackConfirmBoxData(m_NowPvpRivalData);
	}




	//--------------------------------------------------------------------------------------
	// Call back function
	
	void OnCloseButtonClick(tk2dUIItem uiItem)
	{
		// In the main state, the menu closes and the HUD event icon refreshes. In the fight state,
		// the fight HUD returns to the main state instead. In any other state, the click does
		// nothing.
		if( Project2App.instance.GetCurrentGameState().name == "MainState" )
		{
			// Disable all the component in the menu and close it and close it
			CloseEX();
			GUIHUD.instance.UpdateEventNotifyIcon();
		}
		else if( Project2App.instance.GetCurrentGameState().name == "FightState" )
		{
			GUIHUDFight.instance.BackToMainState();
		}
	}
	
	void OnItemMallAddButtonClick(tk2dUIItem uiItem)
	{
		Singleton<GUIItemMall>.instance.GoToIAP();
	}
	
	void OnActivityButtonClick(tk2dUIItem uiItem)
	{
		if( MinoLinUtility.CheckIfEventAvailable() )
		{
			OpenEventMenu();
		}
		else
		{
			Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID((int)E_STRING.ENUM_STRING_ID_NOT_AVAILABLE_YET), 
														GameDataDB.StrID((int)E_STRING.ENUM_STRING_ID_CHECK_OUT_WHEN_AVAILABLE), ENUM_MessageBoxType.OK);
		}
	}
	
	void OpenEventMenu()
	{
		Singleton<GUIEventMenu>.instance.m_Parent = this;
		Singleton<GUIEventMenu>.instance.OpenEX();
	}

	//PVP/PVE button is clicked
	void OnPVPPVEButtonClick(tk2dUIItem uiItem)
	{
		// 動畫是被往下移的效果
		foreach(cUI_PVPBallSlot slot in m_SlotList)
		{
			// Kills the slots' running position tweens so they stop moving once the switch starts.
			HOTween.Kill(slot.m_Base.transform);
		}

		// Switch to the PVE menu
		m_CloseBySwitch = true;
		
		// PVE opens before Close, so Close sees the PVE menu as visible and does not restart the
		// main-state music.
		Singleton<GUIPVE>.instance.CustomOpen(true);
		Close();
	}

	//Refresh button
	void OnFreeRefreshButtonClick(tk2dUIItem uiItem)
	{
        // Popup confirm box
        Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID((int)E_STRING.ENUM_STRING_ID_REFRESH),string.Empty));
        Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID((int)E_STRING.ENUM_STRING_ID_WANT_TO_DO),GameDataDB.StrID((int)E_STRING.ENUM_STRING_ID_REFRESH)));
        // The refresh is sent only on OK. Cancel does nothing.
        Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnFreeRefreshOKClick);
        Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(OnFreeRefreshCancelClick);
        Singleton<GUIOKCancelBox>.instance.OpenEX();
	}
	
	/// <summary>
	/// Sends the refresh, marks the request as in flight, clears the hint flag, and schedules
	/// UpdateRefreshButton one second later to show the new count and timer.
	/// </summary>
	protected void OnFreeRefreshOKClick(tk2dUIItem uiItem)
	{
		JsonSlot_Combat.RefreshPvpRivalList();

		m_RefershingRivalList = true;

		m_ShowDiamondRefreshHint = false;
		
		if(!IsInvoking("UpdateRefreshButton"))
			Invoke ("UpdateRefreshButton", 1.0f);
	}
	
	protected void OnFreeRefreshCancelClick(tk2dUIItem uiItem)
	{
		// Do nothing 			
	}

	/// <summary>
	/// Reads the same price that UpdateRefreshButton shows. If diamonds are short, the store prompt
	/// opens instead. Otherwise the player confirms the price, and OnGemRefreshOKClick carries out
	/// the purchase.
	/// </summary>
	void OnGemRefreshButtonClick(tk2dUIItem uiItem)
	{
		S_ItemMall_Tmp itemData = GameDataDB.ItemMallDB.GetData(2106);
		
		if(itemData == null)
		{
			// Hard code 
			return;
		}
		
		// Get the price of ItemMallPoint
		int price = Project2App.instance.roleSystem.GetRoleData().CalIMPrice_RefreshPvpRivalList(itemData);
		
		int realPrice = price;
		
		// A price of 0 or less skips the balance check and goes straight to confirmation.
		if(realPrice > 0 && Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < realPrice)
		{
			// Notice player: not enough item mall points
			// open messge box
			Singleton<GUIOKCancelBox>.instance.SetTitle( string.Format(GameDataDB.StrID((int)E_STRING.ENUM_STRING_ID_I_H_EXC)));
			Singleton<GUIOKCancelBox>.instance.SetMessage( string.Format(GameDataDB.StrID((int)E_STRING.ENUM_STRING_ID_GO_TO_IAP_MESSAGE)));
			Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
			Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
			Singleton<GUIOKCancelBox>.instance.OpenEX();
			return;
		}
		
		Singleton<GUIItemMallConfirmBox>.instance.SetTitle( GameDataDB.StrID((int)E_STRING.ENUM_STRING_ID_REFRESH));
		Singleton<GUIItemMallConfirmBox>.instance.SetMessage( string.Format(GameDataDB.StrID((int)E_STRING.ENUM_STRING_ID_REFRESH_WITH_DIAMOND_MESSAGE),realPrice,GameDataDB.StrID((int)E_STRING.ENUM_STRING_ID_DIAMOND_NAME)));
		Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnGemRefreshOKClick);
		Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, realPrice);
	}
	
	/// <summary>
	/// Buys one of item mall entry 2106 instead of calling the refresh request directly. The flag
	/// is set first, so AutoRefreshPvpRivalList does not send a free request while the purchase is
	/// pending.
	/// </summary>
	protected void OnGemRefreshOKClick(tk2dUIItem uiItem)
	{
		S_ItemMall_Tmp itemData = GameDataDB.ItemMallDB.GetData(2106);
		
		if(itemData == null)
			return;
		
		m_RefershingRivalList = true;
		
		JsonSlot_ItemMall.ItemMallBuy(2106,1,0,0,0,0);
		
		if(!IsInvoking("UpdateRefreshButton"))
			Invoke ("UpdateRefreshButton", 1.0f);
	}
	

	
	//Refresh button & slot
	void OnSlotButtonClick(tk2dUIItem uiItem)
	{
		// Get the id of the rival
		int rivalRoleDBID = System.Convert.ToInt32(uiItem.name.Substring(m_SlotRefObj.name.Length));
		
		// Find pvp data
		int nKey = Project2App.instance.roleSystem.GetRoleData().pvpRivalData.FirstOrDefault(x => x.Value.rivalRoleDBID == rivalRoleDBID).Key;
		// The rival id is the clone's name after the template-name prefix set in CreateSlot, so a
		// template named Slot and a clone named Slot57 give 57. The entry's dictionary key is then
		// found by that id.
		S_PvpRivalData pvpRivalData = null;
		Project2App.instance.roleSystem.GetRoleData().pvpRivalData.TryGetValue(nKey, out pvpRivalData);

		if( pvpRivalData == null )
			return;

		// Find which index we clicked -> slot
		int slotIndex = m_SlotList.FindIndex( r => r.m_PvpRivalData.rivalRoleDBID.Equals(rivalRoleDBID) );
		
		// The list index is what the arrow hiding below uses to keep this slot's arrow.
		if( slotIndex == -1 )
			return;

		// Hide all arrow arrow (in ball slot)
		HideAllBallSlotArrow(slotIndex);

		// Show our arrow (in ball slot)
		// We go to BallSlot's OnClickDown function, in that function it flip Arrow it content active
		cUI_PVPBallSlot currentSlot = m_SlotList[slotIndex];

		if(currentSlot == null)
			return;
		
		currentSlot.SetArrowContentVisible(true);

		m_NowPvpRivalData = pvpRivalData;
		
		// Replace the ball confirm box
		if(!m_AttackConfirmBox.activeInHierarchy)
		{
			// When the box is already open, it is refilled by OnScaleComplete after the pop rather
			// than here, so the old data stays visible during the pop.
			SetAttackConfirmBoxData(pvpRivalData);
		}

		// Open attack confirm menu
		AdjustAttackConfirmBoxPos(m_AttackConfirmBox, currentSlot, m_AppearRange);
		
		OpenAttackConfirmBox();

		ScaleButton();
	}
	
	void OnAttackConfirmBoxCloseButtonClick(tk2dUIItem uiItem)
	{
		CloseAttackConfirmBox();
	}
	
	void OnAttackConfirmBoxOKButtonClick(tk2dUIItem uiItem)
	{
		AttackConfirmBoxOKButtonClick(true);
	}
	
	/// <summary>
	/// The checks run in order: barrack level; then, when bCheckCombatProtect is set, active
	/// protection, whose prompt re-enters with false; then gold against the fee; then resource
	/// space. Only when all checks pass is a combat prepared, with mode value 1, against the
	/// rival's dictionary key, and the id is stored in m_LastPvpGUID.
	/// </summary>
	public void AttackConfirmBoxOKButtonClick(bool bCheckCombatProtect)
	{	
		if(!CheckCanFight(true))
		{
			return;
		}
		
		// check combat Protection
		if(bCheckCombatProtect)
		{
			TimeSpan castleProtectLeftTime = MinoLinUtility.RemainTime(Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.protectEndTime);
		
			if( castleProtectLeftTime.TotalSeconds > 0 )
			{
				// popup confirm box
				Singleton<GUIOKCancelBox>.instance.SetTitle( string.Format(GameDataDB.StrID((int)E_STRING.ENUM_STRING_ID_WANT_TO_DO),string.Empty));
				Singleton<GUIOKCancelBox>.instance.SetMessage( string.Format(GameDataDB.StrID((int)E_STRING.ENUM_STRING_ID_GIVE_UP_COMBAT_PROTECT),m_NowPvpRivalData.roleName));
				Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnGiveupCombatProtectOKClickForAttack);
				
				Singleton<GUIOKCancelBox>.instance.OpenEX();
				
				return;
			}
		}
		
		// Check if have enough gold
		int nAttackFee = CombatManager.CalPrepareCombatFee(false);
		// CalPrepareCombatFee is called again here, so the fee is current at click time, not at
		// the time the box was filled.
		bool bHaveEnoughResource = Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold >= nAttackFee;
		if( bHaveEnoughResource )
		{
			bool bHaveEnoughResourceSpace = CheckIfEnoughResourceSpace(m_NowPvpRivalData);
			
			if(bHaveEnoughResourceSpace)
			{
				int unitPos = Project2App.instance.roleSystem.GetRoleData().pvpRivalData.FirstOrDefault(x => x.Value.rivalRoleDBID == m_NowPvpRivalData.rivalRoleDBID).Key;
				// The rival's dictionary key is found by its id and sent with the id itself.
				JsonSlot_Combat.PrepareCombat(1, ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Normal, unitPos, m_NowPvpRivalData.rivalRoleDBID);
				
				m_LastPvpGUID = m_NowPvpRivalData.rivalRoleDBID;
				CloseAttackConfirmBox();
			}
			else
			{
				// Popup confirm box to let player know they may get hurt
				// You don't have enough Resource Space to collect all over the resource.This attack will cause a loss! Are you sure you want to attack? 
				Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID((int)E_STRING.ENUM_STRING_ID_RESOURCE_SPACE_NOT_ENOUGH_TITLE));
				Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID((int)E_STRING.ENUM_STRING_ID_RESOURCE_SPACE_NOT_ENOUGH_MESSAGE));
				Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(NoEnoughResourceSpaceAttackConfirm);
				Singleton<GUIOKCancelBox>.instance.OpenEX();
				
				if(!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID((int)E_USERGUIDE_TYPE.ENUM_USERGUIDE_TYPE_RESOURCE_SPACE_NOT_ENOUGH))
				{
					Singleton<GUIUserGuide>.instance.PlayByGUID((int)E_USERGUIDE_TYPE.ENUM_USERGUIDE_TYPE_RESOURCE_SPACE_NOT_ENOUGH);
				}
			}
		}
		else
		{
			// Shortfall example: a fee of 500 with 320 gold gives a lessGold of 180, which
			// GetResourceBuyPrice converts to a diamond cost.
			int lessGold = nAttackFee - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
			int buyCost = 0;
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold,lessGold, ref buyCost);// 查買需要的價錢
			// Popup confirm, "You need " + 金额m_Price + "more gold to attack", "Do you want to use Rubies to buy gold, and attack?" ,ok, cancel
			Singleton<GUIItemMallConfirmBox>.instance.SetTitle(string.Format(GameDataDB.StrID((int)E_STRING.ENUM_STRING_ID_WANT_TO_DO),string.Empty));
			Singleton<GUIItemMallConfirmBox>.instance.SetMessage(
										string.Format(GameDataDB.StrID((int)E_STRING.ENUM_STRING_ID_BUY_GOLD_THEN_PVP_MSG),
										lessGold,GameDataDB.StrID((int)E_STRING.ENUM_STRING_ID_GOLD_NAME),
										buyCost,
										GameDataDB.StrID((int)E_STRING.ENUM_STRING_ID_DIAMOND_NAME),
										// 當前敵人
										m_NowPvpRivalData.roleName));
			Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnBuyGoldThenPVPAttackConfirmOKClick);
			Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, buyCost);
		}
	}
	
	/// <summary>
	/// Same request as the normal attack path, but with no space check, since the player accepted
	/// the loss in the prompt.
	/// </summary>
	void NoEnoughResourceSpaceAttackConfirm(tk2dUIItem uiItem)
	{
		int unitPos = Project2App.instance.roleSystem.GetRoleData().pvpRivalData.FirstOrDefault(x => x.Value.rivalRoleDBID == m_NowPvpRivalData.rivalRoleDBID).Key;
		
		JsonSlot_Combat.PrepareCombat(1, ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Normal, unitPos, m_NowPvpRivalData.rivalRoleDBID);
		
		m_LastPvpGUID = m_NowPvpRivalData.rivalRoleDBID;
		CloseAttackConfirmBox();
	}
	
	/// <summary>
	/// Fails when gold after paying the fee plus the rival's gold exceeds the gold cap, or when SP
	/// plus the rival's SP exceeds the SP cap. For example, 800 gold, a fee of 100, a rival with
	/// 400 and a cap of 1000 give 1100, so the method returns false.
	/// </summary>
	bool CheckIfEnoughResourceSpace(S_PvpRivalData pvpRivalData)
	{
		int nAttackFee = CombatManager.CalPrepareCombatFee(false);
		
		int myGoldNum = Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
		int maxMyResGold = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resGoldMax;
		
		int mySPNum = Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp;
		int maxMySPNum = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resSPMax;
		
		if( pvpRivalData.resGold + myGoldNum - nAttackFee > maxMyResGold
			|| pvpRivalData.resSP + mySPNum > maxMySPNum)
		{
			return false;
		}
		
		return true;
	}

	
	void OnAttackConfirmBoxPreviewButtonClick(tk2dUIItem uiItem)
	{
		AttackConfirmBoxPreviewButtonClick(true);
	}
	
	/// <summary>
	/// Runs the same barrack check but no protection or gold check. It prepares a combat with mode
	/// value 0 and, like an attack, records the rival id and closes the box.
	/// </summary>
	public void AttackConfirmBoxPreviewButtonClick(bool bCheckCombatProtect)
	{
		if(!CheckCanFight(true))
		{
			return;
		}
		
		int unitPos = Project2App.instance.roleSystem.GetRoleData().pvpRivalData.FirstOrDefault(x => x.Value.rivalRoleDBID == m_NowPvpRivalData.rivalRoleDBID).Key;

		JsonSlot_Combat.PrepareCombat(0, ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Normal, unitPos, m_NowPvpRivalData.rivalRoleDBID);

		m_LastPvpGUID = m_NowPvpRivalData.rivalRoleDBID;
		CloseAttackConfirmBox();
	}
	
	protected void OnGiveupCombatProtectOKClickForAttack(tk2dUIItem uiItem)
	{
		AttackConfirmBoxOKButtonClick(false);
	}
	
	protected void OnGiveupCombatProtectOKClickForPreview(tk2dUIItem uiItem)
	{
		AttackConfirmBoxPreviewButtonClick(false);
	}
	
	/// <summary>
	/// Recomputes the shortfall and the diamond price when OK is pressed rather than reusing the
	/// values in the message. If diamonds are short, the store prompt opens and the box closes.
	/// Otherwise the attack is prepared.
	/// </summary>
	protected void OnBuyGoldThenPVPAttackConfirmOKClick(tk2dUIItem uiItem)
	{
		// Calculate the price
		int unitPos = Project2App.instance.roleSystem.GetRoleData().pvpRivalData.FirstOrDefault(x => x.Value.rivalRoleDBID == m_NowPvpRivalData.rivalRoleDBID).Key;
		S_PvpRivalData pvpRivalData = null;
		Project2App.instance.roleSystem.GetRoleData().pvpRivalData.TryGetValue(unitPos, out pvpRivalData);

		if(pvpRivalData == null)
			return;
		
		// Only attack
		int nAttackFee = CombatManager.CalPrepareCombatFee(false);

		// For example, a fee of 500 with 320 gold gives 180, the same shortfall the confirmation
		// message showed if gold has not changed since.
		int lessGold = nAttackFee - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
		
		int Price = 0;
        C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold,lessGold, ref Price);
		
		int realPrice = Price;

		if(realPrice > 0 && Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < realPrice)
		{
			// Notice player: not enough item mall points
			// open messge box
			Singleton<GUIOKCancelBox>.instance.SetTitle( string.Format(GameDataDB.StrID((int)E_STRING.ENUM_STRING_ID_I_H_EXC)));
			Singleton<GUIOKCancelBox>.instance.SetMessage( string.Format(GameDataDB.StrID((int)E_STRING.ENUM_STRING_ID_GO_TO_IAP_MESSAGE)));
			Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
			Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
			Singleton<GUIOKCancelBox>.instance.OpenEX();
			
			CloseAttackConfirmBox();
			
			return;
		}

		JsonSlot_Combat.PrepareCombat(1, ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Normal, unitPos, m_NowPvpRivalData.rivalRoleDBID);

		m_LastPvpGUID = m_NowPvpRivalData.rivalRoleDBID;
		CloseAttackConfirmBox();
	}

	/// <summary>
	/// Opens tip 30000 at the clicked item's position only when no tip is showing, so a second tap
	/// does not reposition it.
	/// </summary>
	void OnPVPPointClick(tk2dUIItem uiItem)
	{		
		if( m_tipScript.GetShow() == false )
		{
			S_Tip_Tmp pData = GameDataDB.TipDB.GetData(30000);
			string sTipString = TextMeshHelper.WarpWord(pData.TipText,999);					
			m_tipScript.ShowTip( sTipString , uiItem.transform.position );
		}
	}

	/// <summary>
	/// The first time the list is empty and no free refresh remains, the hint is shown, its sprite
	/// and text alpha are set to 0 and faded to 1 over 0.7 s, and the static flag is set.
	/// </summary>
	void ShowDiamondRefreshHint()
	{
		if( m_ShowDiamondRefreshHint == false )
		{
			if( CheckPVPIsEmpty() && Project2App.instance.roleSystem.GetRoleData().baseRoleData.refreshRivalListCount <= 0 )
			{
				m_DiamondRefreshHint.gameObject.SetActive( true );
				
				var clr = m_DiamondRefreshHint.color;
				clr.a = 0;
				m_DiamondRefreshHint.color = clr;
				DOTween.ToAlpha(() => m_DiamondRefreshHint.color,
					(x) =>
					{
						m_DiamondRefreshHint.color = x;
					},
					1,
					0.7f);
				
				clr = m_DiamondRefreshHintText.color;
				clr.a = 0;
				m_DiamondRefreshHintText.color = clr;
				DOTween.ToAlpha(() => m_DiamondRefreshHintText.color,
					(x) =>
				    {
						m_DiamondRefreshHintText.color = x;
					},
					1,
					0.7f);
				
				m_ShowDiamondRefreshHint = true;
			}
		}
		else
		{
			// A set flag means the fade already played on an earlier open, so the hint is simply
			// shown again without fading.
			m_DiamondRefreshHint.gameObject.SetActive( true );
		}
	}
	
	/// <summary>
	/// Clearing the flag lets the next empty list with no free refreshes play the fade again.
	/// </summary>
	public void HideDiamondRefreshHint()
	{
		m_DiamondRefreshHint.gameObject.SetActive( false );
		
		m_ShowDiamondRefreshHint = false;
	}
	

	
	// 更新祭拜按鈕
	public void UpdatePrayAllButton()
	{
    	// The button shows only when praying for all has a positive cost and the temple building
    	// is not in its disabled state.
    	S_BuildingData templeBuildingData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple);
		if(GUITemple.GetGodPowerCreateAllCost() > 0 && templeBuildingData.state != ENUM_FUNCTION_BUILDING_STATE.ENUM_FUNCTION_BUILDING_STATE_DISABLE)
		{
			m_PrayAllButton.gameObject.SetActive(true);
		}
		else
		{
			m_PrayAllButton.gameObject.SetActive(false);
		}
	}
	

	// click 全部+1
	private void OnUpdatePrayAllButtonClick(tk2dUIItem clickedUIItem)
	{
		// The confirmation message gives the cost in SP and the duration. OK is handled by the
		// temple menu's own handler.
		int cost = GUITemple.GetGodPowerCreateAllCost();
		int time = GUITemple.GetGodPowerCreateAllTime();
		Singleton<GUIOKCancelBox>.instance.SetTitle( GameDataDB.StrID((int)E_STRING.ENUM_STRING_ID_TEMPLE_BLESS_ALL_TITLE));
		Singleton<GUIOKCancelBox>.instance.SetMessage( string.Format(GameDataDB.StrID((int)E_STRING.ENUM_STRING_ID_TEMPLE_BLESS_ALL_MSG), 
    			cost,MinoLinUtility.GetMoneyStringByType(ENUM_MoneyType.ENUM_MoneyType_SP),MinoLinUtility.TimeSpanToString((long)time)));
		Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUITemple>.instance.OnPrayAllButtonClick);
		Singleton<GUIOKCancelBox>.instance.OpenEX();
	}
	//--------------------------------------------------------------------------------------
}
