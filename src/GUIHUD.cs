/*
 * Drives the city-view heads-up display. In Start it wires the scene's tk2d buttons to handlers,
 * and it keeps counters, badges and timers in step with the role data held by
 * Project2App.instance, opening other singleton menus when asked. Start takes one of two paths:
 * the player's own city gets the full management HUD, while a visit hides it and shows the host's
 * data with two visit buttons. Update turns a press on either side-menu button into a drag that
 * slides both menus in opposite directions; on release it tweens them fully open or collapsed and
 * records the result in m_UIStatus. The road-edit, PK, tutorial and fade groups are called from
 * outside code; they mostly switch panels, buttons and masks and pass the real work to mapManager
 * or pkManager. Several steps are scheduled with Invoke or iTween by method name, so renaming
 * those methods silently stops the timers.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using DG.Tweening;

public class GUIHUD : MonoBehaviour {
	
	/// <summary>
	/// Set in Awake, so it stays null until this component has awakened. If a second GUIHUD awakes,
	/// it replaces the first one here.
	/// </summary>
	protected static GUIHUD _instance;
	public static GUIHUD instance{
		get{return _instance;}
	}
	/// <summary>
	/// Local x positions that the left and right side menus slide between. The collapse values are
	/// fixed in Start and the open values are read from the menus' scene positions, so the prefab
	/// layout defines the open state.
	/// </summary>
	private float m_LeftMenuCollapseX;
	private float m_LeftMenuOpenX;
	private float m_RightMenuCollapseX;
	private float m_RightMenuOpenX;
	//-1:Left 0:None 1:Right
	private int m_LeftRightMenuMouseDownFlag;
	/// <summary>
	/// Mouse x sampled on the previous frame of a side-menu drag. Update subtracts it from the
	/// current x to get the movement for one frame.
	/// </summary>
	private float m_LeftRightMenuMouseX;
	/// <summary>
	/// Set true only when a release in Update starts the open or collapse tween, and cleared by the
	/// tween completion callbacks. The open button's click handler ignores clicks while it is true.
	/// </summary>
	private bool m_LeftRightMenuMoving;
	
	//PlayerCombatStatusBar
	private float m_PVPScorePanelCollapseX;
	/// <summary>
	/// The open x is captured from the scene in Start. The combat protect panel is tweened to the
	/// same x values as the PVP score panel, so the two move together.
	/// </summary>
	private float m_PVPScorePanelOpenX;
	
	/// <summary>
	/// Start resizes its BoxCollider to the full UI screen size.
	/// </summary>
	public GameObject m_InputMaskCollider;
	
	/// <summary>
	/// Only stored and returned through IsCameraMoveInRoadEdit; this class never reads it itself.
	/// </summary>
	private bool m_CameraMoveInRoadEditFlag;

	public GameObject m_PlayerDataPanel;
	public TextMesh m_PlayerNameText;
	public TextMesh m_PlayerGuildNameText;
	public GuildFlag m_PlayerGuildFlag;
	public tk2dUIItem m_PlayerLevelButton;
	public TMPro.TextMeshPro m_PlayerLevelText;
	public tk2dSprite m_PlayerLevelIcon;
	public GameObject m_PlayerExpPanel;
	public tk2dUIProgressBar m_PlayerExpProgressBar;
	public TMPro.TextMeshPro m_PlayerExpText;
	public TextMesh m_PlayerExpCaption;
	public TextMesh m_RoadConstructionCaption;
	public GameObject m_PVPScorePanel;
	public cUI_PvpExpIcon m_PVPScoreIcon;
	public TMPro.TextMeshPro m_PVPScoreText;
	public GameObject m_CombatProtectPanel;
	public tk2dSprite m_CombatProtectIcon;
	public TMPro.TextMeshPro m_CombatProtectTimeText;
	public GameObject m_PKDefenseSidePanel;
	public TextMesh m_PKDefenseSidePlayerNameText;
	public TMPro.TextMeshPro m_PKDefenseSidePKScoreText;
	public GameObject m_PKDefenseSideCitizenPanel;
	public GameObject m_PKDefenseSideCitizenRefObj;
	/// <summary>
	/// Rebuilt on each RefreshPKDefenseSidePanel call: the previous slot objects are destroyed and
	/// one new slot is cloned per defending citizen.
	/// </summary>
	public List<UIItemPKDefenseSideCitizen> m_PKDefenseSideCitizenItems;
	public GameObject m_UpperCenterAnchor;
	public TMPro.TextMeshPro m_RCRoadCountText;
	public GameObject m_PKCountDownTimerMenu;
	public TMPro.TextMeshPro m_PKTimerText;
	public GameObject m_PropertyContent;
	/// <summary>
	/// The GUIPropertyContent on m_PropertyContent, cached in Awake. Every gold, soul and diamond
	/// counter update goes through it.
	/// </summary>
	private GUIPropertyContent m_PropContScript;
	public tk2dSprite m_WorkerIcon;
	public TMPro.TextMeshPro m_WorkerNumberText;
	public tk2dUIItem m_PrayAllButton;
	public tk2dUIItem m_RCCancelButton;
	[HideInInspector]
	public tk2dSprite m_RCCancelButtonGraphics;
	public tk2dUIItem m_PKDefenseExitButton;
	public tk2dUIItem m_PKAttackExitButton;
	public tk2dUIItem m_AdsButton;
	public tk2dUIItem m_BuildButton;
	public TMPro.TextMeshPro m_BuildText;
	public TMPro.TextMeshPro m_UnbuildBuildingCountText;
	public tk2dUIItem m_GMCommandButton;
	public GameObject m_LowerCenterAnchor;
	public GameObject m_RoadConstructionBottomPanel;
	public TextMesh m_RCMessage;
	public tk2dUIItem m_AttackButton;
	public TMPro.TextMeshPro m_AttackText;
	public GameObject m_EventNotifyIcon;
	public GameObject m_PKAttackSidePanel;
	public tk2dUIItem m_PKAttackSidePKButton;
	public TextMesh m_PKAttackSidePKButtonText;
	public tk2dSprite m_PKAttackSidePKButtonDisableMask;
	public tk2dUIItem m_PKAttackSideRefreshButton;
	public TextMesh m_PKAttackSideRefreshButtonText;
	public TextMesh m_PKAttackSideBPDescText;
	public TMPro.TextMeshPro m_PKAttackSidePKScoreText;
	public GameObject m_MiddleLeftAnchor;
	public GameObject m_LeftMenu;
	public tk2dUIItem m_LeftMenuOpenButton;
	public tk2dUIItem m_ChannelButton;
	public TMPro.TextMeshPro m_ChannelText;
	public GameObject m_ChannelNotify_ObjectA;
	public GameObject m_ChannelNotify_ObjectB;
	public tk2dUIItem m_RankingButton;
	public TMPro.TextMeshPro m_RankingText;
	public tk2dUIItem m_RoadEditModeButton;
	public TMPro.TextMeshPro m_RoadEditModeText;
	public tk2dUIItem m_ItemMallButton;
	public TMPro.TextMeshPro m_ItemMallText;
	public GameObject m_ItemMallOnSaleNotify_ObjectA;
	public GameObject m_ItemMallOnSaleNotify_ObjectB;
	public GameObject m_RoadConstructionLeftPanel;
	public tk2dUIItem m_RCBuildRoadButton;
	public tk2dSprite m_RCBuildRoadButtonMask;
	public GameObject m_RCBuildRoadButtonDisableMask;
	public TextMesh m_RCBuildRoadButtonText;
	public tk2dUIItem m_RCClearRoadButton;
	public tk2dSprite m_RCClearRoadButtonMask;
	public GameObject m_RCClearRoadButtonDisableMask;
	public TextMesh m_RCClearRoadButtonText;
	public tk2dUIItem m_RCClearAllRoadButton;
	public GameObject m_RCClearAllRoadButtonDisableMask;
	public TextMesh m_RCClearAllRoadButtonText;
	public GameObject m_MiddleCenterAnchor;
	public GameObject m_MiddleRightAnchor;
	public GameObject m_TransferMask;
	public GameObject m_MapMask;
	public PopMsgManager m_PopMsgManager;
	public GameObject m_PKSummaryPanel;
	public tk2dSprite m_PKSummaryLoseWinPic;
	public tk2dUIItem m_PKSummaryPKAgainButton;
	public TextMesh m_PKSummaryPKAgainButtonText;
	public tk2dUIItem m_PKSummaryExitButton;
	public TextMesh m_PKSummaryExitButtonText;
	public TextMesh m_PKSummaryBPDescText;
	public TMPro.TextMeshPro m_PKSummaryPKScoreText;
	public GameObject m_RightMenu;
	public tk2dUIItem m_RightMenuOpenButton;
	public tk2dUIItem m_AchievementButton;
	public TMPro.TextMeshPro m_AchievementText;
	public GameObject m_UnreadAchievementCount_ObjectA;
	public TMPro.TextMeshPro m_UnreadAchievementCount_TextA;
	public GameObject m_UnreadAchievementCount_ObjectB;
	public TMPro.TextMeshPro m_UnreadAchievementCount_TextB;
	public tk2dUIItem m_MessageButton;
	public TMPro.TextMeshPro m_MessageText;
	public GameObject m_UnreadMessageCount_ObjectA;
	public TMPro.TextMeshPro m_UnreadMessageCount_TextA;
	public GameObject m_UnreadMessageCount_ObjectB;
	public TMPro.TextMeshPro m_UnreadMessageCount_TextB;
	public tk2dUIItem m_OptionButton;
	public TMPro.TextMeshPro m_ConfigText;
	public tk2dUIItem m_LoginRewardButton;
	public TMPro.TextMeshPro m_LoginRewardText;
	public GameObject m_LoginRewardNotify_ObjectA;
	public GameObject m_LoginRewardNotify_ObjectB;
	public GameObject m_RoadConstructionRightPanel;
	public tk2dUIItem m_RCStorageAllButton;
	public GameObject m_RCStorageAllButtonDisableMask;
	public TextMesh m_RCStorageAllButtonText;
	public tk2dUIItem m_RCStorageButton;
	public GameObject m_RCStorageButtonDisableMask;
	public TextMesh m_RCStorageButtonText;
	public tk2dUIItem m_RCConfirmButton;
	public GameObject m_RCConfirmButtonDisableMask;
	public TextMesh m_RCConfirmButtonText;
	public GameObject m_CollectiableResourceIcon;
	public GameObject m_BuildingHPBar;
	public GameObject m_UnitEditorPanel;
	public tk2dUIItem m_UnitEditorCancelButton;
	public tk2dUIItem m_UnitEditorOKButton;
	public GameObject m_RoadTutorial;
	public tk2dSlicedSprite m_VisitHostBaseDataMenu;
	public TextMesh m_VisitHostNameText;
	public UserHeadPicture m_VisitHostPhoto;
	public TMPro.TextMeshPro m_VisitHostLVText;
	public TextMesh m_VisitHostGuildNameText;
	public GuildFlag m_VisitHostGuildFlag;
	public TMPro.TextMeshPro m_VisitHostPVPPointText;
	public cUI_PvpExpIcon m_VisitHostPVPPointIcon;
	public tk2dUIItem m_VisitBarrackButton;
	public TextMesh m_VisitBarrackButtonText;
	public tk2dUIItem m_VisitBackButton;
	public TextMesh m_VisitBackButtonText;
	/// <summary>
	/// Buttons whose colliders EatInput tests against the pointer. Start appends each interactive
	/// HUD button here after wiring its handler, so a button left out of this list is never
	/// reported by EatInput.
	/// </summary>
	public List<tk2dUIItem> m_EatInputUIItems;
	public tk2dSprite m_UpperLeftCornerPic;
	public tk2dSprite m_PlayerBuildLevelBackground;
	public tk2dSlicedSprite m_PlayerBuildExpBackground;
	public tk2dSprite m_BuildExpProgressBarBackground;
	public tk2dClippedSprite m_BuildExpProgressBarHighlight;
	public List<uint> m_TutorialRoads = new List<uint>();

	/// <summary>
	/// Registers the singleton and caches the property-content script before this component's
	/// Start, which relies on m_PropContScript through UpdatePropertyValue.
	/// </summary>
	protected virtual void Awake()
	{
		_instance = this;
		m_PropContScript = m_PropertyContent.GetComponent<GUIPropertyContent>();
	}

    /// <summary>
    /// Set by OpenBuildingMenu to the building the map manager finds for the opened guid.
    /// </summary>
    public Building m_OperateBuilding { get; private set; }

    public bool IsCameraMoveInRoadEdit
	{
		get { return m_CameraMoveInRoadEditFlag; }
		set { m_CameraMoveInRoadEditFlag = value; }
	}
	/// <summary>
	/// Points the shared mino system at the scene and HUD cameras, then builds one of two layouts
	/// depending on whether a visit is in progress. The own-city branch localises labels, hooks
	/// button events, registers buttons for EatInput, sizes the full-screen masks and restores the
	/// side-menu state. The visit branch hides the management HUD and fills in the host's name,
	/// level, guild and PVP points.
	/// </summary>
	void Start () {
		Project2App.instance.minoLinSystem.SetMainCamera (GameObject.Find ("tk2dCamera_Scene"));
		Project2App.instance.minoLinSystem.SetGUICamera (GameObject.Find ("tk2dCamera_HUD"));
		if(Project2App.instance.m_VisitSystem.Visiting == false)
		{
			BoxCollider inputMaskCol = m_InputMaskCollider.GetComponent<BoxCollider>();
			// Makes the input mask collider cover the whole UI screen.
			inputMaskCol.size = new Vector3(SpriteHelper.GetScreenWidthForUI(),SpriteHelper.GetScreenHeightForUI(),1);
			
			m_PlayerNameText.text = Project2App.instance.roleSystem.GetRoleData().baseRoleData.roleName;
			// The player's name stays hidden until user guide 0 has been played.
			if( Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(0) == false )
			{
				m_PlayerNameText.gameObject.SetActive(false);
			}

			m_PlayerNameText.GetComponent<MitShadowText>().UpdateFont();

			UpdatePlayerLevel( Project2App.instance.roleSystem.GetRoleData().baseRoleData.gameLv );
			m_PlayerLevelButton.OnClickUIItem += OnPlayerLevelButtonClick;
			m_EatInputUIItems.Add(m_PlayerLevelButton);
			
			// With guildDBID 0, the guild name and flag are hidden. Any other value fills them
			// from the guild system's own-guild data.
			if(Project2App.instance.roleSystem.GetRoleData().baseRoleData.guildDBID != 0)
			{
				m_PlayerGuildNameText.text = Project2App.instance.m_GuildSystem.m_MyGuildData.guildName;
				m_PlayerGuildFlag.SetFlag(Project2App.instance.m_GuildSystem.m_MyGuildData.icon1,Project2App.instance.m_GuildSystem.m_MyGuildData.icon2,Project2App.instance.m_GuildSystem.m_MyGuildData.icon3);		
			}
			else
			{
				m_PlayerGuildNameText.gameObject.SetActive(false);
				m_PlayerGuildFlag.gameObject.SetActive(false);
			}
			
			m_PlayerExpPanel.SetActive(false);
			m_PlayerExpCaption.text = GameDataDB.StrID(1022);
			UpdatePlayerExp();
			UpdatePlayerPvpExp( Project2App.instance.roleSystem.GetRoleData().baseRoleData.pvpExp );
			
			// The PVP panel's collapsed x is fixed at -92, while its open x is wherever the scene
			// placed it. The menu tweens later move this panel and the combat protect panel
			// between these two values.
			m_PVPScorePanelCollapseX = -92.0f;
			m_PVPScorePanelOpenX = m_PVPScorePanel.transform.localPosition.x;
			
			m_CombatProtectPanel.SetActive(false);
			m_CombatProtectTimeText.text = "0";
			// Starts the once-per-second protect countdown almost at once.
			// SetInvokeCombatProtectTime later stops it when both protect timers are over and
			// restarts it when one runs again.
			InvokeRepeating("UpdateCombatProtectTime",0.0001f,1.0f);
			
			m_RoadConstructionCaption.text = GameDataDB.StrID(1030);
			m_RoadConstructionCaption.gameObject.SetActive(false);
			m_RCRoadCountText.text = string.Empty;
			// Hides the road count text together with its parent object, not just the text.
			m_RCRoadCountText.transform.parent.gameObject.SetActive(false);
			
			UpdatePropertyValue();
			
			UpdatePrayAllButton();
			m_PrayAllButton.OnClickUIItem += OnUpdatePrayAllButtonClick;
			
			UpdateWorkerNumber(Project2App.instance.roleSystem.m_PlayerRoleData.tempRoleData.leftWorkerCount);
			
			m_RCCancelButton.OnClickUIItem += OnRoadConstructionCancelButtonClick;
			m_RCCancelButton.gameObject.SetActive(false);
			m_EatInputUIItems.Add(m_RCCancelButton);
			// Looked up by child name. If the prefab child is renamed, Find returns null and the
			// GetComponent call throws.
			m_RCCancelButtonGraphics = m_RCCancelButton.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>();
			
			m_PKDefenseExitButton.gameObject.SetActive(false);
			m_PKDefenseExitButton.OnClickUIItem += OnPKDefenseExitButtonClick;
			m_PKAttackExitButton.gameObject.SetActive(false);
			m_PKAttackExitButton.OnClickUIItem += OnPKAttackExitButtonClick;
			
			
			UpdateAdsButton();
			m_AdsButton.OnClickUIItem += OnAdsButtonClick;
			
			m_BuildButton.OnClickUIItem += OnBuildButtonClick;
			m_EatInputUIItems.Add(m_BuildButton);
			m_BuildText.text = GameDataDB.StrID(1001);
			UpdateUnbuildBuildingCount();
			
			//Test For Gm
			if( Project2App.instance.GameVersion == ENUM_GameVersion.ENUM_GameVersion_Test )
			{
				// The GM command button is shown and wired only in the test game version; every
				// other version hides it.
				m_GMCommandButton.gameObject.SetActive(true);
				m_GMCommandButton.OnClickUIItem += OnGMCommandButtonClick;
			}
			else
			{
				m_GMCommandButton.gameObject.SetActive(false);
			}
			
			
			m_AttackButton.OnClickUIItem += OnAttackButtonClick;
			m_EatInputUIItems.Add(m_AttackButton);
			m_AttackText.text = GameDataDB.StrID(1002);
			UpdateEventNotifyIcon();
			
			m_PKAttackSidePKButton.OnClickUIItem += OnPKButtonClick;
			m_PKAttackSidePKButtonText.text = GameDataDB.StrID(3705);
			m_PKAttackSideRefreshButton.OnClickUIItem += OnPKRefreshButtonClick;
			m_PKAttackSideRefreshButtonText.text = GameDataDB.StrID(3704);
			
			m_RoadConstructionBottomPanel.SetActive(false);
			m_RCMessage.transform.parent.gameObject.SetActive(false);
			
			// The left menu collapses to x -75 and the right menu to +75, and their open x values
			// are read from the scene. If m_UIStatus says the menus were closed, they are snapped
			// straight to the collapsed x without a tween.
			m_LeftMenuCollapseX = -75.0f;
			
			m_LeftMenuOpenX = m_LeftMenu.transform.localPosition.x;
			
			if(Project2App.instance.m_UIStatus.IsLeftRightMenuOpen == false)
			{
				m_LeftMenu.transform.localPosition = new Vector3(m_LeftMenuCollapseX, m_LeftMenu.transform.localPosition.y, m_LeftMenu.transform.localPosition.z);
			}
			
			// Each open button carries two handlers: the click toggles both menus, while the down
			// event starts the drag that Update follows.
			m_LeftMenuOpenButton.OnClickUIItem += OnLeftRightMenuOpenButtonClick;
			m_LeftMenuOpenButton.OnDownUIItem += OnLeftMenuOpenButtonDown;
			m_EatInputUIItems.Add(m_LeftMenuOpenButton);
			
			m_RankingButton.OnClickUIItem += OnRankingButtonClick;
			m_ChannelButton.OnClickUIItem += OnChannelButtonClick;
			m_RoadEditModeButton.OnClickUIItem += OnRoadEditModeButtonClick;
			m_ItemMallButton.OnClickUIItem += OnItemMallButtonClick;
			
			m_ChannelText.text = GameDataDB.StrID(1004);
			m_RankingText.text = GameDataDB.StrID(1003);
			m_ItemMallText.text = GameDataDB.StrID(1006);
			m_RoadEditModeText.text = GameDataDB.StrID(1005);
			m_EatInputUIItems.Add(m_RankingButton);
			m_EatInputUIItems.Add(m_ChannelButton);
			m_EatInputUIItems.Add(m_RoadEditModeButton);
			m_EatInputUIItems.Add(m_ItemMallButton);
			
			UpdateChannelNotify();
			UpdateItemMallOnSaleNotifyIcon();
			
			m_RoadConstructionLeftPanel.SetActive(false);
			m_RCBuildRoadButton.OnClickUIItem += OnBuildRoadButtonClick;
			m_EatInputUIItems.Add(m_RCBuildRoadButton);
			m_RCBuildRoadButtonMask.gameObject.SetActive(false);
			m_RCBuildRoadButtonText.text = GameDataDB.StrID(1039);
			m_RCBuildRoadButtonText.GetComponent<MitShadowText>().UpdateFont();
			
			m_RCClearRoadButton.OnClickUIItem += OnClearRoadButtonClick;
			m_EatInputUIItems.Add(m_RCClearRoadButton);
			m_RCClearRoadButtonMask.gameObject.SetActive(false);
			m_RCClearRoadButtonText.text = GameDataDB.StrID(1040);
			m_RCClearRoadButtonText.GetComponent<MitShadowText>().UpdateFont();
			
			m_RCClearAllRoadButton.OnClickUIItem += OnClearAllRoadButtonClick;
			m_EatInputUIItems.Add(m_RCClearAllRoadButton);
			m_RCClearAllRoadButtonText.text = GameDataDB.StrID(1041);
			m_RCClearAllRoadButtonText.GetComponent<MitShadowText>().UpdateFont();
			
			m_RightMenuCollapseX = 75.0f;
			
			m_RightMenuOpenX = m_RightMenu.transform.localPosition.x;
			
			if(Project2App.instance.m_UIStatus.IsLeftRightMenuOpen == false)
			{
				m_RightMenu.transform.localPosition = new Vector3(m_RightMenuCollapseX, m_RightMenu.transform.localPosition.y, m_RightMenu.transform.localPosition.z);
			}
			
			m_RightMenuOpenButton.OnClickUIItem += OnLeftRightMenuOpenButtonClick;
			m_RightMenuOpenButton.OnDownUIItem += OnRightMenuOpenButtonDown;
			m_EatInputUIItems.Add(m_RightMenuOpenButton);
			
			m_AchievementButton.OnClickUIItem += OnAchievementButtonClick;
			m_MessageButton.OnClickUIItem += OnMessageButtonClick;
			m_OptionButton.OnClickUIItem += OnOptionButtonDown;
			m_LoginRewardButton.OnClickUIItem += OnLoginRewardButtonDown;
			
			m_LoginRewardText.text = GameDataDB.StrID(1010);
			m_AchievementText.text = GameDataDB.StrID(1007);
			m_MessageText.text = GameDataDB.StrID(1008);
			m_ConfigText.text = GameDataDB.StrID(1009);
			m_EatInputUIItems.Add(m_AchievementButton);
			m_EatInputUIItems.Add(m_MessageButton);
			m_EatInputUIItems.Add(m_OptionButton);
			m_EatInputUIItems.Add(m_LoginRewardButton);
			
			UpdateLoginRewardNotify();
			UpdateUnreadAchievementCount();
			UpdateUnreadMessageCount();
			
			m_RoadConstructionRightPanel.SetActive(false);
			m_RCStorageAllButton.OnClickUIItem += OnStorageAllButtonClick;
			m_EatInputUIItems.Add(m_RCStorageAllButton);
			m_RCStorageAllButtonText.text = GameDataDB.StrID(1042);
			m_RCStorageAllButtonText.GetComponent<MitShadowText>().UpdateFont();
			
			m_RCStorageButton.OnClickUIItem += OnStorageButtonClick;
			m_EatInputUIItems.Add(m_RCStorageButton);
			m_RCStorageButtonText.text = GameDataDB.StrID(1043);
			m_RCStorageButtonText.GetComponent<MitShadowText>().UpdateFont();
			// The single-unit storage button starts disabled behind its mask. OnStorageButtonClick
			// and StorageAll disable it again after use.
			m_RCStorageButtonDisableMask.SetActive(true);
			m_RCStorageButton.enabled = false;
			
			m_RCConfirmButton.OnClickUIItem += OnRoadConstructionConfirmButtonClick;
			m_EatInputUIItems.Add(m_RCConfirmButton);
			m_RCConfirmButtonText.text = GameDataDB.StrID(175);
			m_RCConfirmButtonText.GetComponent<MitShadowText>().UpdateFont();
			
			
			tk2dSlicedSprite TransferSprite = m_TransferMask.GetComponent<tk2dSlicedSprite>();
			// Sizes the transfer mask sprite to the full UI screen.
			TransferSprite.dimensions = new Vector2(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI());
			
			//HUD Map Mask
			tk2dSprite MapSprite = m_MapMask.GetComponent<tk2dSprite>();
			// Scales the map mask to cover the GUI camera's screen extents with a 10 percent
			// margin. For example, extents 960 wide over a sprite 64 units wide give an x scale of
			// 960 / 64 × 1.1 = 16.5.
			MapSprite.scale = new Vector3(Project2App.instance.minoLinSystem.GetGUICamera().ScreenExtents.width / MapSprite.GetCurrentSpriteDef().GetBounds().size.x * 1.1f, Project2App.instance.minoLinSystem.GetGUICamera().ScreenExtents.height / MapSprite.GetCurrentSpriteDef().GetBounds().size.y * 1.1f,1.0f);
			m_MapMask.SetActive(true);
			
			m_PKSummaryPanel.SetActive(false);
			m_PKSummaryPKAgainButton.OnClickUIItem += OnPKAgainButtonClick;
			m_PKSummaryPKAgainButtonText.text = GameDataDB.StrID(3707);
			m_PKSummaryExitButton.OnClickUIItem += OnPKExitButtonClick;
			m_PKSummaryExitButtonText.text = GameDataDB.StrID(3706);
		}
		else
		{
			// In the visiting branch none of the own-city handlers are hooked, and of the buttons
			// Start wires, only the visit barrack and back buttons are added to the EatInput list.
			m_RCMessage.transform.parent.gameObject.SetActive(false);
			m_CombatProtectPanel.SetActive(false);
			CloseMessageCount();
			
			// Hides the own-city management panels and buttons.
			ToogleManageMenu(false);
			
			m_VisitHostBaseDataMenu.gameObject.SetActive(true);
			m_VisitHostNameText.text = Project2App.instance.m_VisitSystem.HostRoleData.baseRoleData.roleName;
			m_VisitHostNameText.GetComponent<MitShadowText>().UpdateFont();
			
			m_VisitHostPhoto.gameObject.SetActive(true);
			// The photo is set from the host account's open id after MinoLinUtility.GetRealOpenID
			// has processed it.
			m_VisitHostPhoto.SetFacebookID( MinoLinUtility.GetRealOpenID( Project2App.instance.m_VisitSystem.HostRoleData.accountData.openID ) );
			// The "<sub>Lv </sub>" prefix is TextMeshPro rich text that renders "Lv" as a
			// subscript before the level number.
			m_VisitHostLVText.text = "<sub>Lv </sub>" + Project2App.instance.m_VisitSystem.HostRoleData.baseRoleData.gameLv.ToString();
			
			if( Project2App.instance.m_VisitSystem.HostRoleData.baseRoleData.guildDBID > 0 )
			{
				m_VisitHostGuildNameText.text = Project2App.instance.m_VisitSystem.GuildName;
				m_VisitHostGuildFlag.SetFlag( Project2App.instance.m_VisitSystem.GuildIcon1, Project2App.instance.m_VisitSystem.GuildIcon2, Project2App.instance.m_VisitSystem.GuildIcon3);
			}
			else
			{
				m_VisitHostGuildNameText.gameObject.SetActive(false);
				m_VisitHostGuildFlag.gameObject.SetActive(false);
			}
			
			// N0 formats with the current culture's group separator and no decimals; for example,
			// 12345 becomes "12,345" under an English culture.
			m_VisitHostPVPPointText.text = string.Format ("{0:N0}", Project2App.instance.m_VisitSystem.HostRoleData.baseRoleData.pvpExp);
			m_VisitHostPVPPointIcon.SetSpriteByExp( Project2App.instance.m_VisitSystem.HostRoleData.baseRoleData.pvpExp );
			
			m_VisitBarrackButton.gameObject.SetActive(true);
			m_VisitBarrackButton.OnClickUIItem += OnVisitBarrackButtonClick;
			m_VisitBarrackButtonText.text = GameDataDB.StrID(1060);
			
			m_VisitBackButton.gameObject.SetActive(true);
			m_VisitBackButton.OnClickUIItem += OnVisitBackButtonClick;
			m_VisitBackButtonText.text = GameDataDB.StrID(176);
			
			m_EatInputUIItems.Add(m_VisitBarrackButton);
			m_EatInputUIItems.Add(m_VisitBackButton);
		}
	}
	

	/// <summary>
	/// Follows a press that started on a side-menu open button. While the button is held, each
	/// frame's horizontal mouse movement slides both menus in opposite directions, clamped between
	/// their open and collapsed x. On release, the movement of that last frame alone picks the
	/// outcome: open, collapse, or, when it is zero, a toggle of the stored open state.
	/// </summary>
	void Update () {

		// Zero means no drag. The open buttons' down handlers set the flag, and it is reset when
		// the mouse button is released.
		if(m_LeftRightMenuMouseDownFlag != 0)
		{
			float mouseXDelta = Input.mousePosition.x - m_LeftRightMenuMouseX;
			if(mouseXDelta != 0.0f)
			{
				
				// Dragging from the left button: moving right by d moves the left menu toward open
				// by d and the right menu left by d. Example: with the left menu at -75, an open x
				// of 10 and d = 30, the new x is -45; a d of 200 would give 125, which is clamped
				// to 10.
				if(m_LeftRightMenuMouseDownFlag == -1)
				{
					// Hides the collapsed-layout badges while the menus are in motion. They come
					// back only if a menu is clamped at its collapsed x.
					CloseMessageCount();
					
					float newLeftMenuX = m_LeftMenu.transform.localPosition.x + mouseXDelta;
					float newRightMenuX = m_RightMenu.transform.localPosition.x - mouseXDelta;
					
					if(newLeftMenuX > m_LeftMenuOpenX)
					{
						newLeftMenuX = m_LeftMenuOpenX;
					}
					else if(newLeftMenuX < m_LeftMenuCollapseX)
					{
						newLeftMenuX = m_LeftMenuCollapseX;
						// Reaching the collapsed limit restores the badges that apply, since the
						// menus are back in their closed layout.
						ShowMessageCount();
					}
					
					if(newRightMenuX > m_RightMenuCollapseX)
					{
						newRightMenuX = m_RightMenuCollapseX;
						ShowMessageCount();
					}
					else if(newRightMenuX < m_RightMenuOpenX)
					{
						newRightMenuX = m_RightMenuOpenX;
					}
					
					m_LeftMenu.transform.localPosition = new Vector3 (newLeftMenuX, m_LeftMenu.transform.localPosition.y, m_LeftMenu.transform.localPosition.z);
					m_RightMenu.transform.localPosition = new Vector3 (newRightMenuX, m_RightMenu.transform.localPosition.y, m_RightMenu.transform.localPosition.z);
				}
				else if(m_LeftRightMenuMouseDownFlag == 1)
				{
					CloseMessageCount();
					
					float newLeftMenuX = m_LeftMenu.transform.localPosition.x - mouseXDelta;
					float newRightMenuX = m_RightMenu.transform.localPosition.x + mouseXDelta;
					
					if(newLeftMenuX > m_LeftMenuOpenX)
					{
						newLeftMenuX = m_LeftMenuOpenX;
					}
					else if(newLeftMenuX < m_LeftMenuCollapseX)
					{
						newLeftMenuX = m_LeftMenuCollapseX;
						ShowMessageCount();
					}
					
					if(newRightMenuX > m_RightMenuCollapseX)
					{
						newRightMenuX = m_RightMenuCollapseX;
						ShowMessageCount();
					}
					else if(newRightMenuX < m_RightMenuOpenX)
					{
						newRightMenuX = m_RightMenuOpenX;
					}
					
					m_LeftMenu.transform.localPosition = new Vector3 (newLeftMenuX, m_LeftMenu.transform.localPosition.y, m_LeftMenu.transform.localPosition.z);
					m_RightMenu.transform.localPosition = new Vector3 (newRightMenuX, m_RightMenu.transform.localPosition.y, m_RightMenu.transform.localPosition.z);
				}
			}
			
			// Resampled every frame, so the next delta covers only one frame's movement and the
			// release branch sees only the last frame's motion.
			m_LeftRightMenuMouseX = Input.mousePosition.x;
			
			// Release settles the final state. Every branch tweens both menus, the PVP panel and
			// the combat protect panel at speed 600, writes IsLeftRightMenuOpen and marks the
			// menus as moving until a completion callback clears the mark.
			if(Input.GetMouseButtonUp(0))
			{
				if(m_LeftRightMenuMouseDownFlag == -1)
				{
					// For the left button, positive last-frame movement opens the menus and
					// negative movement collapses them. A release with no movement in that frame
					// toggles from the stored state, so a still tap acts like a click.
					if(mouseXDelta > 0.0f)
					{
						// The open tweens ease out and call OnLeftRightMenuOpenComplete on this
						// object. Both menu tweens name the same callback, so it runs once per
						// menu.
						iTween.MoveTo (m_LeftMenu, iTween.Hash( "x", m_LeftMenuOpenX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeOutSine, "oncomplete", "OnLeftRightMenuOpenComplete", "oncompletetarget", this.gameObject));
						iTween.MoveTo (m_RightMenu, iTween.Hash( "x", m_RightMenuOpenX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeOutSine, "oncomplete", "OnLeftRightMenuOpenComplete", "oncompletetarget", this.gameObject));
						iTween.MoveTo (m_PVPScorePanel, iTween.Hash( "x", m_PVPScorePanelOpenX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeOutSine ));
						iTween.MoveTo (m_CombatProtectPanel, iTween.Hash( "x", m_PVPScorePanelOpenX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeOutSine ));
						
						Project2App.instance.m_UIStatus.IsLeftRightMenuOpen = true;
						m_LeftRightMenuMoving = true;
						CloseMessageCount();
					}
					else if(mouseXDelta < 0.0f)
					{
						// The collapse tweens ease in and report to
						// OnLeftRightMenuCollapseComplete, which also brings the badges back.
						iTween.MoveTo (m_LeftMenu, iTween.Hash( "x", m_LeftMenuCollapseX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeInSine, "oncomplete", "OnLeftRightMenuCollapseComplete", "oncompletetarget", this.gameObject));
						iTween.MoveTo (m_RightMenu, iTween.Hash( "x", m_RightMenuCollapseX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeInSine, "oncomplete", "OnLeftRightMenuCollapseComplete", "oncompletetarget", this.gameObject));
						iTween.MoveTo (m_PVPScorePanel, iTween.Hash( "x", m_PVPScorePanelCollapseX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeInSine ));
						iTween.MoveTo (m_CombatProtectPanel, iTween.Hash( "x", m_PVPScorePanelCollapseX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeInSine ));
						
						Project2App.instance.m_UIStatus.IsLeftRightMenuOpen = false;
						m_LeftRightMenuMoving = true;
						CloseMessageCount();
					}
					else if(mouseXDelta == 0.0f)
					{
						if(Project2App.instance.m_UIStatus.IsLeftRightMenuOpen == false)
						{
							iTween.MoveTo (m_LeftMenu, iTween.Hash( "x", m_LeftMenuOpenX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeOutSine, "oncomplete", "OnLeftRightMenuOpenComplete", "oncompletetarget", this.gameObject));
							iTween.MoveTo (m_RightMenu, iTween.Hash( "x", m_RightMenuOpenX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeOutSine, "oncomplete", "OnLeftRightMenuOpenComplete", "oncompletetarget", this.gameObject));
							iTween.MoveTo (m_PVPScorePanel, iTween.Hash( "x", m_PVPScorePanelOpenX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeOutSine ));
							iTween.MoveTo (m_CombatProtectPanel, iTween.Hash( "x", m_PVPScorePanelOpenX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeOutSine ));
							Project2App.instance.m_UIStatus.IsLeftRightMenuOpen = true;
							m_LeftRightMenuMoving = true;
							CloseMessageCount();
						}
						else
						{
							iTween.MoveTo (m_LeftMenu, iTween.Hash( "x", m_LeftMenuCollapseX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeInSine, "oncomplete", "OnLeftRightMenuCollapseComplete", "oncompletetarget", this.gameObject));
							iTween.MoveTo (m_RightMenu, iTween.Hash( "x", m_RightMenuCollapseX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeInSine, "oncomplete", "OnLeftRightMenuCollapseComplete", "oncompletetarget", this.gameObject));
							iTween.MoveTo (m_PVPScorePanel, iTween.Hash( "x", m_PVPScorePanelCollapseX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeInSine ));
							iTween.MoveTo (m_CombatProtectPanel, iTween.Hash( "x", m_PVPScorePanelCollapseX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeInSine ));
							
							Project2App.instance.m_UIStatus.IsLeftRightMenuOpen = false;
							m_LeftRightMenuMoving = true;
							CloseMessageCount();
						}
					}
				}
				else if(m_LeftRightMenuMouseDownFlag == 1)
				{
					// For the right button the directions swap: leftward movement opens, rightward
					// movement collapses.
					if(mouseXDelta < 0.0f)
					{
						iTween.MoveTo (m_LeftMenu, iTween.Hash( "x", m_LeftMenuOpenX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeOutSine, "oncomplete", "OnLeftRightMenuOpenComplete", "oncompletetarget", this.gameObject));
						iTween.MoveTo (m_RightMenu, iTween.Hash( "x", m_RightMenuOpenX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeOutSine, "oncomplete", "OnLeftRightMenuOpenComplete", "oncompletetarget", this.gameObject));
						iTween.MoveTo (m_PVPScorePanel, iTween.Hash( "x", m_PVPScorePanelOpenX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeOutSine ));
						iTween.MoveTo (m_CombatProtectPanel, iTween.Hash( "x", m_PVPScorePanelOpenX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeOutSine ));
						
						Project2App.instance.m_UIStatus.IsLeftRightMenuOpen = true;
						m_LeftRightMenuMoving = true;
						CloseMessageCount();
					}
					else if(mouseXDelta > 0.0f)
					{
						iTween.MoveTo (m_LeftMenu, iTween.Hash( "x", m_LeftMenuCollapseX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeInSine, "oncomplete", "OnLeftRightMenuCollapseComplete", "oncompletetarget", this.gameObject));
						iTween.MoveTo (m_RightMenu, iTween.Hash( "x", m_RightMenuCollapseX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeInSine, "oncomplete", "OnLeftRightMenuCollapseComplete", "oncompletetarget", this.gameObject));
						iTween.MoveTo (m_PVPScorePanel, iTween.Hash( "x", m_PVPScorePanelCollapseX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeInSine ));
						iTween.MoveTo (m_CombatProtectPanel, iTween.Hash( "x", m_PVPScorePanelCollapseX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeInSine ));
						
						Project2App.instance.m_UIStatus.IsLeftRightMenuOpen = false;
						m_LeftRightMenuMoving = true;
						CloseMessageCount();
					}
					else if(mouseXDelta == 0.0f)
					{
						if(Project2App.instance.m_UIStatus.IsLeftRightMenuOpen == false)
						{
							iTween.MoveTo (m_LeftMenu, iTween.Hash( "x", m_LeftMenuOpenX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeOutSine, "oncomplete", "OnLeftRightMenuOpenComplete", "oncompletetarget", this.gameObject));
							iTween.MoveTo (m_RightMenu, iTween.Hash( "x", m_RightMenuOpenX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeOutSine, "oncomplete", "OnLeftRightMenuOpenComplete", "oncompletetarget", this.gameObject));
							iTween.MoveTo (m_PVPScorePanel, iTween.Hash( "x", m_PVPScorePanelOpenX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeOutSine ));
							iTween.MoveTo (m_CombatProtectPanel, iTween.Hash( "x", m_PVPScorePanelOpenX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeOutSine ));
							
							Project2App.instance.m_UIStatus.IsLeftRightMenuOpen = true;
							m_LeftRightMenuMoving = true;
							CloseMessageCount();
						}
						else
						{
							iTween.MoveTo (m_LeftMenu, iTween.Hash( "x", m_LeftMenuCollapseX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeInSine, "oncomplete", "OnLeftRightMenuCollapseComplete", "oncompletetarget", this.gameObject));
							iTween.MoveTo (m_RightMenu, iTween.Hash( "x", m_RightMenuCollapseX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeInSine, "oncomplete", "OnLeftRightMenuCollapseComplete", "oncompletetarget", this.gameObject));
							iTween.MoveTo (m_PVPScorePanel, iTween.Hash( "x", m_PVPScorePanelCollapseX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeInSine ));
							iTween.MoveTo (m_CombatProtectPanel, iTween.Hash( "x", m_PVPScorePanelCollapseX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeInSine ));
							
							Project2App.instance.m_UIStatus.IsLeftRightMenuOpen = false;
							m_LeftRightMenuMoving = true;
							CloseMessageCount();
						}
					}
				}
				
				// Ends the drag, so Update stops following the mouse and IsDragLeftRightMenu
				// returns false.
				m_LeftRightMenuMouseDownFlag = 0;
			}
		}
	}
	

	/// <summary>
	/// Shows or hides the whole management HUD at once. Turning it on re-evaluates the event icon,
	/// ads button and pray-all button from current data rather than forcing them visible; turning
	/// it off hides them. Badges are touched only while the menus are collapsed, and the GM button
	/// follows on only in the test version.
	/// </summary>
	public void ToogleManageMenu(bool on)
	{
		m_PlayerDataPanel.SetActive(on);
		m_PVPScorePanel.SetActive(on);
		m_PropertyContent.SetActive(on);
		m_BuildButton.gameObject.SetActive(on);
		m_AttackButton.gameObject.SetActive(on);
		m_LeftMenu.SetActive(on);
		m_RightMenu.SetActive(on);
		
		
		if(on == true)
		{
			UpdateEventNotifyIcon();
			UpdateAdsButton();
			UpdatePrayAllButton();
		}
		else
		{
			m_EventNotifyIcon.SetActive(false);
			m_AdsButton.gameObject.SetActive(false);
			m_PrayAllButton.gameObject.SetActive(false);
		}
		
		if(Project2App.instance.m_UIStatus.IsLeftRightMenuOpen == false)
		{
			if(on == true)
			{
				instance.ShowMessageCount();
			}
			else
			{
				instance.CloseMessageCount();
			}
		}
		
		//Test For Gm
		if( Project2App.instance.GameVersion == ENUM_GameVersion.ENUM_GameVersion_Test )
		{
			m_GMCommandButton.gameObject.SetActive(on);
		}
		else
		{
			m_GMCommandButton.gameObject.SetActive(false);
		}
	}
	
	//==========================================================
	//RoadConstruction
	//==========================================================
	
	private void RoadBuildButtonClick (tk2dUIItem clickedUIItem) {
		
		RoadBuild();
		
	}
	
	/// <summary>
	/// Toggles build-road mode on the map manager: ends it if it is active, begins it otherwise.
	/// The HUD masks are not updated here.
	/// </summary>
	public void RoadBuild()
	{
		if (Project2App.instance.mapManager.IsBuildRoadMode ()) {
			Project2App.instance.mapManager.EndBuildRoad ();
		} else {
			Project2App.instance.mapManager.BeginBuildRoad ();
		}
	}
	
	
	
	
	/// <summary>
	/// The result of RoadEditConfirm(true) decides whether the player is asked first. Either way
	/// the edit ends with RoadEditConfirm(false), called at once or from the dialog's OK button.
	/// </summary>
	public void OnRoadConstructionConfirmButtonClick(tk2dUIItem clickedUIItem)
	{
		if( Project2App.instance.mapManager.RoadEditConfirm(true) == true )
		{
			Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(1031));
			Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(1037));
			
			Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnRoadConstructionConfirmOK);
			
			Singleton<GUIOKCancelBox>.instance.OpenEX();
		}
		else
		{
			//建設道路的數量不變的話等同於取消變更
			Project2App.instance.mapManager.RoadEditConfirm(false);
		}
	}

	private void OnRoadConstructionConfirmOK(tk2dUIItem uiItem)
	{
		Project2App.instance.mapManager.RoadEditConfirm(false);
	}
	
	/// <summary>
	/// Same pattern as the confirm handler, but the final step is RoadEditCancel and the dialog
	/// message differs.
	/// </summary>
	public void OnRoadConstructionCancelButtonClick(tk2dUIItem clickedUIItem)
	{
		if( Project2App.instance.mapManager.RoadEditConfirm(true) == true )
		{
			Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(1031));
			Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(1036));
			
			Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnRoadConstructionCancelOK);
			
			Singleton<GUIOKCancelBox>.instance.OpenEX();
		}
		else
		{
			//建設道路的數量不變的話等同於取消變更
			Project2App.instance.mapManager.RoadEditCancel();
		}
	}

	private void OnRoadConstructionCancelOK(tk2dUIItem uiItem)
	{
		Project2App.instance.mapManager.RoadEditCancel();
	}
	
	/// <summary>
	/// The mask's active state serves as the build-road toggle. Turning it on ends clear-road mode
	/// if that is running, shows the build hint, begins building and sets the map manager's two
	/// edit flags. Turning it off hides the hint and ends building.
	/// </summary>
	public void OnBuildRoadButtonClick(tk2dUIItem clickedUIItem)
	{
		if(m_RCBuildRoadButtonMask.gameObject.activeInHierarchy)
		{
			m_RCMessage.transform.parent.gameObject.SetActive(false);
			Project2App.instance.mapManager.EndBuildRoad();
			m_RCBuildRoadButtonMask.gameObject.SetActive(false);
		}
		else
		{
			m_RCMessage.transform.parent.gameObject.SetActive(true);
			m_RCMessage.text = GameDataDB.StrID(1034);
			if(Project2App.instance.mapManager.IsClearRoadMode() == true)
			{
				Project2App.instance.mapManager.EndClearRoad();
				m_RCClearRoadButtonMask.gameObject.SetActive(false);
			}
			
			Project2App.instance.mapManager.BeginBuildRoad();
			Project2App.instance.mapManager.IsRoadEditModeDetermine = true;
			Project2App.instance.mapManager.m_BeforeRoadEditFlag = true;
			
			m_RCBuildRoadButtonMask.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Mirror of OnBuildRoadButtonClick for clear-road mode. The two modes are kept exclusive
	/// because each one ends the other and hides its mask before starting.
	/// </summary>
	public void OnClearRoadButtonClick(tk2dUIItem clickedUIItem)
	{
		if(m_RCClearRoadButtonMask.gameObject.activeInHierarchy)
		{
			m_RCMessage.transform.parent.gameObject.SetActive(false);
			Project2App.instance.mapManager.EndClearRoad();
			m_RCClearRoadButtonMask.gameObject.SetActive(false);
		}
		else
		{
			m_RCMessage.transform.parent.gameObject.SetActive(true);
			m_RCMessage.text = GameDataDB.StrID(1035);
			if(Project2App.instance.mapManager.IsBuildRoadMode() == true)
			{
				Project2App.instance.mapManager.EndBuildRoad();
				m_RCBuildRoadButtonMask.gameObject.SetActive(false);
			}
			
			Project2App.instance.mapManager.BeginClearRoad();
			Project2App.instance.mapManager.IsRoadEditModeDetermine = true;
			Project2App.instance.mapManager.m_BeforeRoadEditFlag = true;
			
			m_RCClearRoadButtonMask.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Ends whichever road mode is on and hides its mask before asking for confirmation, so the
	/// dialog opens with neither mode active.
	/// </summary>
	public void OnClearAllRoadButtonClick(tk2dUIItem clickedUIItem)
	{
		if(m_RCBuildRoadButtonMask.gameObject.activeInHierarchy)
		{
			m_RCMessage.transform.parent.gameObject.SetActive(false);
			Project2App.instance.mapManager.EndBuildRoad();
			m_RCBuildRoadButtonMask.gameObject.SetActive(false);
		}
		if(m_RCClearRoadButtonMask.gameObject.activeInHierarchy)
		{
			m_RCMessage.transform.parent.gameObject.SetActive(false);
			Project2App.instance.mapManager.EndClearRoad();
			m_RCClearRoadButtonMask.gameObject.SetActive(false);
		}
		
		Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(1044));
		Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(1045));
		
		Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(ClearAllRoad);
		
		Singleton<GUIOKCancelBox>.instance.OpenEX();
	}
	
	/// <summary>
	/// OnClearAllRoadButtonClick switched the clear mask off, so the OnClearRoadButtonClick call
	/// here turns clear-road mode on before every road is removed, and the editor stays in clear
	/// mode afterwards. Passing null is accepted because that handler never reads its argument.
	/// </summary>
	private void ClearAllRoad(tk2dUIItem uiItem)
	{
		OnClearRoadButtonClick(null);
		Project2App.instance.mapManager.ClearAllRoad();
	}


	public void OnStorageAllButtonClick(tk2dUIItem clickedUIItem)
	{
		Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(1046));
		Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(1047));
		
		Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(StorageAll);
		
		Singleton<GUIOKCancelBox>.instance.OpenEX();
	}
	
	/// <summary>
	/// Runs when the storage-all dialog is confirmed. It disables single storage and the confirm
	/// button, deselects the tile of any selected unit, then has the map manager store every unit.
	/// </summary>
	private void StorageAll(tk2dUIItem uiItem)
	{
		m_RCStorageButton.enabled = false;
		m_RCStorageButtonDisableMask.SetActive(true);
		SwitchRCConfirmButton(false);
		Unit OnSelectUnit = Project2App.instance.mapManager.GetOnSelectUnit();
		if(OnSelectUnit != null)
		{
			OnSelectUnit.LocatedTile.DeSelect();
		}
		Project2App.instance.mapManager.StorageAllUnit();
	}
	
	/// <summary>
	/// Stores whatever sits on the selected unit's tile, disabling the single storage button first.
	/// Afterwards the confirm button is re-evaluated through CheckRCBuildingCount.
	/// </summary>
	public void OnStorageButtonClick(tk2dUIItem clickedUIItem)
	{
		m_RCStorageButton.enabled = false;
		m_RCStorageButtonDisableMask.SetActive(true);
		Tile TargetTile = Project2App.instance.mapManager.GetOnSelectUnit().LocatedTile;
		// A trap GUID of -1 sends the tile to StorageUnit; any other value sends it to
		// StorageTrap.
		if(TargetTile.GetTrapGUID() == -1)
		{
			Project2App.instance.mapManager.StorageUnit(TargetTile);
		}
		else
		{
			Project2App.instance.mapManager.StorageTrap(TargetTile);
		}
		UpdateRCConfirmButton();
	}

	
	/// <summary>
	/// Switching off always disables the confirm button. Switching on enables it only if
	/// CheckRCBuildingCount passes; otherwise it returns without touching the button, so a disabled
	/// button stays disabled.
	/// </summary>
	public void SwitchRCConfirmButton(bool on)
	{
		if(on == true)
		{
			bool mark = Project2App.instance.mapManager.CheckRCBuildingCount();
			if(mark == false)
			{
				return;
			}
			m_RCConfirmButton.enabled = true;
			m_RCConfirmButtonDisableMask.SetActive(false);
		}
		else
		{
			m_RCConfirmButton.enabled = false;
			m_RCConfirmButtonDisableMask.SetActive(true);
		}
	}
	
	public void SwitchRCButton(bool on)
	{
		m_RoadConstructionLeftPanel.SetActive(on);
		m_RoadConstructionRightPanel.SetActive(on);
	}
	
	/// <summary>
	/// Unlike SwitchRCConfirmButton(true), this sets the confirm button both ways from the result
	/// of CheckRCBuildingCount.
	/// </summary>
	public void UpdateRCConfirmButton()
	{
		bool mark = Project2App.instance.mapManager.CheckRCBuildingCount();
		if(mark == false)
		{
			m_RCConfirmButton.enabled = false;
			m_RCConfirmButtonDisableMask.SetActive(true);
		}
		else
		{
			m_RCConfirmButton.enabled = true;
			m_RCConfirmButtonDisableMask.SetActive(false);
		}
	}
	
	//==========================================================
	//PlayerDataPanel
	//==========================================================
	
	public void UpdatePlayerLevel( int Value )
	{	
		// The single-value overload, which the tweened overload also names as its onupdate
		// callback.
		m_PlayerLevelText.text = string.Format ("{0:N0}", Value);
	}
	/// <summary>
	/// Counts the displayed level from OldNumber to NewNumber over one second through iTween
	/// onupdate messages. It also pulses the level icon's parent up to 1.2 scale, and
	/// OnPlayerLevelScaleComplete then eases it back to 1.
	/// </summary>
	public void UpdatePlayerLevel( int OldNumber, int NewNumber )
	{	
		iTween.ValueTo(this.gameObject, iTween.Hash(	"from" , OldNumber,
		                                            "to" ,  NewNumber,
		                                            "time" , 1.0f,
		                                            "onupdate" , "UpdatePlayerLevel"));
		
		iTween.ScaleTo( m_PlayerLevelIcon.transform.parent.gameObject, iTween.Hash("x",1.2f,
		                                                                           "y",1.2f,
		                                                                           "time",0.5f,
		                                                                           "easetype",iTween.EaseType.easeInElastic,
		                                                                           "oncomplete", "OnPlayerLevelScaleComplete",
		                                                                           "oncompletetarget", this.gameObject));
	}
	
	public void OnPlayerLevelScaleComplete()
	{
		iTween.ScaleTo( m_PlayerLevelIcon.transform.parent.gameObject, iTween.Hash("x",1.0f,"y",1.0f,"time",0.5f,"easetype",iTween.EaseType.easeOutElastic));
	}
	
	
	/// <summary>
	/// Loads the level-up effect prefab from Resources on each call, places a copy at the level
	/// icon and destroys it after 6 seconds, then plays sound GUID 20101 once.
	/// </summary>
	public void ShowGameLevelUpEffect()
	{
		GameObject effectObj = Resources.Load("Prefabs/Effect/UI_effect/Ui_ArchLvup") as GameObject;
		GameObject instantiateObj = Instantiate(effectObj) as GameObject;
		instantiateObj.transform.position = m_PlayerLevelIcon.transform.position;
		Destroy(instantiateObj,6.0f);
		
		Project2App.PlaySoundEffectOneShotByGUID(20101);	//星級升級:ding動畫內有音效
	}
	
	/// <summary>
	/// Has the same parameter shape as the callback passed to ResourceIconAnimator.Init. This
	/// version plays its effect and sound without touching any counter.
	/// </summary>
	public void ShowGameExpEffect(bool first,int oldValue)
	{		
		GameObject effectObj = Resources.Load("Prefabs/Effect/UI_effect/Ui_GetArchPoint") as GameObject;
		GameObject instantiateObj = Instantiate(effectObj) as GameObject;
		instantiateObj.transform.position = m_PlayerLevelIcon.transform.position;
		Destroy(instantiateObj,3.0f);
		
		Project2App.PlaySoundEffectOneShotByGUID(20024);	//建設資歷
	}
	
	/// <summary>
	/// Finds the building level by scanning level rows 1 to 100 for the first MaxLvExp above total
	/// experience. It then shows the experience still needed and the fraction of the current level
	/// done. Example: with MaxLvExp 100 for level 1, 250 for level 2 and 180 experience, the level
	/// is 2, preMaxExp is 100 and totalExp is 150, giving the text "70" and a bar value of 80 / 150
	/// ≈ 0.53.
	/// </summary>
	public void UpdatePlayerExp()
	{
		int numOfExp = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gameExp;
		int level = 0;
		for (int i = 1; i <= 100; i++)
		{
			if (numOfExp < GameDataDB.BuildLvDB.GetData(i).MaxLvExp)
			{
				level = i;
				break;
			}
		}
		
		// Level stays 0 only when experience reaches the level-100 row's MaxLvExp. A warning is
		// logged and the rest of the method still runs with level 0.
		if (level == 0)
		{
			Debug.LogWarning("總經驗值可能大於建設100級的上限，可能BuildLv建設等級表格有調整過，只能Client打resetAll或Server調整資料庫來處理!");
		}
		
		int preMaxExp = 0;
		// Level 1 has no previous row, so its range starts from 0 experience.
		if (level > 1)
		{
			preMaxExp = GameDataDB.BuildLvDB.GetData(level -1).MaxLvExp;
		}
		int nextMaxExp = GameDataDB.BuildLvDB.GetData(level).MaxLvExp;
		
		int totalExp = nextMaxExp - preMaxExp;
		int remainExp = nextMaxExp - numOfExp;
		
		m_PlayerExpText.text = string.Format ("{0:N0}",remainExp);
		// The float cast makes the division fractional; with integer division the bar would read 0
		// until the level is complete.
		m_PlayerExpProgressBar.Value = (float)(numOfExp - preMaxExp) / totalExp;
	}
	
	public void UpdatePlayerPvpExp( int value )
	{
		m_PVPScoreText.text = string.Format("{0:N0}", value);
		m_PVPScoreIcon.SetSpriteByExp(value);
	}
	
	/// <summary>
	/// Tweens the PVP score from old to new over 1.5 seconds and pulses the PVP icon to 1.2 scale,
	/// which OnPlayerPvpExpScaleComplete undoes. Because the onupdate target also calls
	/// SetSpriteByExp, the icon sprite is re-picked for each intermediate value.
	/// </summary>
	public void UpdatePlayerPvpExp( int OldNumber, int NewNumber )
	{	
		iTween.ValueTo(this.gameObject, iTween.Hash(	"from" , OldNumber,
		                                            "to" ,  NewNumber,
		                                            "time" , 1.5f,
		                                            "onupdate" , "UpdatePlayerPvpExp"));
		
		iTween.ScaleTo( m_PVPScoreIcon.gameObject, iTween.Hash("x",1.2f,
		                                               		"y",1.2f,
		                                               		"time",0.75f,
		                                               		"easetype",iTween.EaseType.easeInElastic,
		                                               		"oncomplete", "OnPlayerPvpExpScaleComplete",
		                                               	 	"oncompletetarget", this.gameObject ));
	}
	
	public void OnPlayerPvpExpScaleComplete()
	{
		iTween.ScaleTo( m_PVPScoreIcon.gameObject, iTween.Hash("x",1.0f,"y",1.0f,"time",0.75f,"easetype",iTween.EaseType.easeOutElastic));
	}
		
		
	
	/// <summary>
	/// Toggles the experience panel based on whether it is currently active.
	/// </summary>
	public void OnPlayerLevelButtonClick (tk2dUIItem clickedUIItem ) {
		
		if (m_PlayerExpPanel.activeInHierarchy == true ){
			HidePlayerExpPanel();
		} else {
			ShowPlayerExpPanel();
		}
		
		
	}
	
	/// <summary>
	/// Cancelling first restarts the 5-second auto-hide, so the panel stays up for 5 seconds after
	/// the latest show.
	/// </summary>
	public void ShowPlayerExpPanel () {
		
		m_PlayerExpPanel.SetActive(true);
		CancelInvoke("HidePlayerExpPanel");
		Invoke("HidePlayerExpPanel",5.0f);
	}
	
	public void HidePlayerExpPanel () {
		
		m_PlayerExpPanel.SetActive( false );
	}

	//==========================================================
	//PropertyContent
	//==========================================================
	private void UpdatePropertyValue()
	{
		//Normal
		m_PropContScript.updateValue( ENU_PROPERTY.ENU_PROPERTY_GOLD , Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold );
		// Soul and diamonds are set along with gold, without animation and straight from
		// m_PlayerRoleData. Start uses this so the counters open at the stored values.
		m_PropContScript.updateValue( ENU_PROPERTY.ENU_PROPERTY_SOUL , Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp );
		m_PropContScript.updateValue( ENU_PROPERTY.ENU_PROPERTY_DIAMOND , Project2App.instance.roleSystem.m_PlayerRoleData.GetItemMallPoint() );
	}
	
	/// <summary>
	/// The animated update. DirectUpdateGoldNumber below is the instant version and reads the value
	/// from role data itself.
	/// </summary>
	public void UpdateGoldNumber (int Value) {

		m_PropContScript.updateValueWithAnimation( ENU_PROPERTY.ENU_PROPERTY_GOLD , Value );
	}

	public void DirectUpdateGoldNumber()
	{
		int cacheGold = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold;
		m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_GOLD , cacheGold);
	}

	public Transform GetGoldIconTransform()
	{
		return m_PropContScript.m_GoldIcon.transform;
	}
		
	/// <summary>
	/// Plays the gold effect and sound at the gold icon. Only when first is true does it also
	/// animate the gold counter to the role's current gold.
	/// </summary>
	public void ShowGoldIconEffect(bool first,int oldValue)
	{
		GameObject effectObj = Resources.Load("Prefabs/Effect/UI_effect/Ui_GetGold") as GameObject;
		GameObject instantiateObj = Instantiate(effectObj) as GameObject;
		instantiateObj.transform.position = m_PropContScript.m_GoldIcon.transform.position;
		Destroy(instantiateObj,3.0f);

		Project2App.PlaySoundEffectOneShotByGUID(20020);	//金幣

		if(first == true)
		{
			UpdateGoldNumber(Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold);
		}
	}
	
	public void UpdateSPNumber (int value) {
		
		m_PropContScript.updateValueWithAnimation( ENU_PROPERTY.ENU_PROPERTY_SOUL , value );
	}

	public void DirectUpdateSPNumber()
	{
		int cacheSP = Project2App.instance.roleSystem.GetRoleData().baseRoleData.sp;
		m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_SOUL , cacheSP);
	}

	public Transform GetSoulIconTransform()
	{
		return m_PropContScript.m_SoulIcon.transform;
	}
	
	/// <summary>
	/// The soul counterpart of ShowGoldIconEffect, with its own prefab, sound and counter.
	/// </summary>
	public void ShowSPIconEffect(bool first,int oldValue)
	{		
		GameObject effectObj = Resources.Load("Prefabs/Effect/UI_effect/Ui_GetSoul") as GameObject;
		GameObject instantiateObj = Instantiate(effectObj) as GameObject;
		instantiateObj.transform.position = m_PropContScript.m_SoulIcon.transform.position;
		Destroy(instantiateObj,3.0f);
		
		Project2App.PlaySoundEffectOneShotByGUID(20021);	//靈魂
		
		if(first == true)
		{
			UpdateSPNumber(Project2App.instance.roleSystem.GetRoleData().baseRoleData.sp);
		}
	}
	
	/// <summary>
	/// Also pushes the new diamond value to the guild menu, but only if that singleton has awakened
	/// and its object is active in the hierarchy.
	/// </summary>
	public void UpdateItemMallPointNumber (int value) {
		
		m_PropContScript.updateValueWithAnimation( ENU_PROPERTY.ENU_PROPERTY_DIAMOND , value );
		if (Singleton<GUIGuildMenu>.m_IsAwake && Singleton<GUIGuildMenu>.instance.gameObject.activeInHierarchy == true) {
			Singleton<GUIGuildMenu>.instance.UpdateDiamondWithAnimation(value);
		}
	}


	public void DirectUpdateItemMallPointNumber(int value)
	{
		m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_DIAMOND , value);
	}
	
	/// <summary>
	/// An increase goes through the flying-diamond animation; an equal or lower value animates the
	/// counter directly.
	/// </summary>
	public void UpdateItemMallPointNumber (int OldNumber, int NewNumber) {
		
		if (NewNumber > OldNumber) {

			BeginShowItemMallAnimation(OldNumber,NewNumber);
		} else {
			
			UpdateItemMallPointNumber( NewNumber );	
		}
	}
			
	/// <summary>
	/// Turns the gain into a number of flying icons. A gain under 10 is used as is; from 10 up it
	/// becomes the whole part of log base 1.25 of the gain, and the result is then kept within
	/// 1..100. So gains of 5, 10, 100 and 1000 give 5, 10, 20 and 30 icons. The first icon spawns
	/// now carrying the old value, and the rest follow 0.06 seconds apart, so 20 icons take 1.14
	/// seconds.
	/// </summary>
	private void BeginShowItemMallAnimation( int oldNumber , int newNumber)
	{
		int addDiamondValue = (newNumber - oldNumber);
		if(addDiamondValue >= 10)
		{
			addDiamondValue = (int) Mathf.Log((float)addDiamondValue, 1.25f);
		}
		
		if(addDiamondValue <= 0)
		{
			addDiamondValue = 1;
		}
		else if(addDiamondValue > 100)
		{
			addDiamondValue = 100;
		}
		
		ShowItemMallAnimation(true, oldNumber);
		for(int i = 1 ; i < addDiamondValue ; i ++)
		{
			float time = i * 0.06f;
			// Invoke can only call parameterless methods, so the delayed icons go through the
			// no-argument overload.
			Invoke("ShowItemMallAnimation" , time);
		}
		
	}


	/// <summary>
	/// Plays the diamond effect at the diamond icon. When first is true, it also animates the
	/// counter to the role's current mall points.
	/// </summary>
	public void ShowItemMallIconEffect(bool first,int oldValue)
	{		
		GameObject effectObj = Resources.Load("Prefabs/Effect/UI_effect/Ui_GetItemMallPoint") as GameObject;
		GameObject instantiateObj = Instantiate(effectObj) as GameObject;
		instantiateObj.transform.position = m_PropContScript.m_DiamondIcon.transform.position;
		Destroy(instantiateObj,3.0f);

		Project2App.PlaySoundEffectOneShotByGUID(20022);	//讚石:點擊小工時會播放,因此讚石優先順序最高
		
		if(first == true)
		{
			UpdateItemMallPointNumber(Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint());
		}
	}

	public Transform GetItemMallIconTransform()
	{
		return m_PropContScript.m_DiamondIcon.transform;
	}
	
	/// <summary>
	/// Entry point for the delayed icons. It passes false and -1, so none of them is marked as
	/// first.
	/// </summary>
	private void ShowItemMallAnimation () {
		ShowItemMallAnimation(false,-1);
	}
	
	/// <summary>
	/// Spawns one flying diamond near the centre of the GUI camera's native resolution, jittered by
	/// -5 to 4 units on each axis (integer Random.Range excludes its upper bound), at z -951. The
	/// icon is set to fly to the diamond icon at speed 600, with ShowItemMallIconEffect as its
	/// callback.
	/// </summary>
	private void ShowItemMallAnimation (bool first , int  intAttrib) {
		
		GameObject effectObj = Resources.Load("Prefabs/Effect/Diamond") as GameObject;	
		GameObject instantiateObj = Instantiate(effectObj) as GameObject;
		
		Vector3 pos = new Vector3(Project2App.instance.minoLinSystem.GetGUICamera().nativeResolutionWidth/2f, Project2App.instance.minoLinSystem.GetGUICamera().nativeResolutionHeight/2f,0);
		pos.x += UnityEngine.Random.Range(-5,5);
		pos.y += UnityEngine.Random.Range(-5,5);
		pos.z = -951;
		
		instantiateObj.transform.position = pos;
		
		ResourceIconAnimator anim = instantiateObj.GetComponent<ResourceIconAnimator>();
		anim.Init(	m_PropContScript.m_DiamondIcon.transform ,
		          	600.0f,
		          	true,
		          	ENUM_ResourceIconAnimateType.ENUM_ResourceIconAnimateType_2, 
		          	instance.ShowItemMallIconEffect,
		         	true);
		anim.BoolAttrib = first;
		anim.IntAttrib = intAttrib;

		instantiateObj.SetActive(true);
	}



	/// <summary>
	/// Sends the player to the item mall's in-app purchase page.
	/// </summary>
	private void OnItemMallAddButtonClick( tk2dUIItem uiItem )
	{
		Singleton<GUIItemMall>.instance.GoToIAP();
	}
	
	//==========================================================
	//PlayerDataPanel
	//==========================================================
	
	public void UpdateWorkerNumber (int Value) {
		
		// Formats "current/max", reading max from the role's current worker cap; for example, 3
		// free workers under a cap of 5 show "3/5".
		StringBuilder bui = new StringBuilder();
		bui.Append( Value.ToString());
		bui.Append( "/" );
		int cacheInt = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Worker);
		bui.Append( cacheInt.ToString());
		m_WorkerNumberText.text = bui.ToString();
	}
	
	/// <summary>
	/// Counts the worker text from old to new over 1.5 seconds and pulses the worker icon. The cap
	/// part is re-read on every step.
	/// </summary>
	public void UpdateWorkerNumber (int OldNumber, int NewNumber) {
		
		iTween.ValueTo(this.gameObject, iTween.Hash(	"from" , OldNumber,
		                                            "to" ,  NewNumber,
		                                            "time" , 1.5f,
		                                            "onupdate" , "UpdateWorkerNumber"));
		
		iTween.ScaleTo( m_WorkerIcon.gameObject, iTween.Hash(	  "x" , 1.2f,
		                                                      	  "y" , 1.2f,
		                                                      	  "time" , 0.75f,
		                                                      	  "easetype" , iTween.EaseType.easeInElastic,
		                                                      	  "oncomplete", "OnWorkerIconScaleComplete",
		                                                      	  "oncompletetarget", this.gameObject));
	}
	
	public void OnWorkerIconScaleComplete()
	{
		iTween.ScaleTo( m_WorkerIcon.gameObject, iTween.Hash(	"x",1.0f,
		                                                      	"y",1.0f,
		                                                      	"time",0.75f,
		                                                      	"easetype",iTween.EaseType.easeOutElastic));
	}
	
	//==========================================================
	//CombatProtectIcon
	//==========================================================
	
	public void	SetInvokeCombatProtectTime()
	{
		// Keeps the 1-second protect countdown running while either the protect end time or the
		// protect cooldown has time left, and stops it once both are over. stateChange records a
		// start or a stop so that the item mall, if awake and active, can refresh its slots.
		bool stateChange = false;
		
		System.TimeSpan timespan_ProtectEndTime = MinoLinUtility.RemainTime( Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.protectEndTime );
		System.TimeSpan timespan_ProtectCD = MinoLinUtility.RemainTime( Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.protectCD );
		if( (timespan_ProtectEndTime.TotalSeconds > 0)	|| (timespan_ProtectCD.TotalSeconds > 0) )
		{
			// Checking IsInvoking keeps a second repeating schedule from stacking on the first.
			if( IsInvoking("UpdateCombatProtectTime") == false )
			{
				InvokeRepeating("UpdateCombatProtectTime",0.0001f,1.0f);
				stateChange = true;
			}
		}
		else
		{
			if( IsInvoking("UpdateCombatProtectTime") == true )
			{
				CancelInvoke("UpdateCombatProtectTime");
				stateChange = true;
			}
		}
		
		if( stateChange )
		{
			if(Singleton<GUIItemMall>.m_IsAwake && Singleton<GUIItemMall>.instance.gameObject.activeInHierarchy == true)
			{
				Singleton<GUIItemMall>.instance.RefreshSlotAll();
				Singleton<GUIItemMall>.instance.OnScaleButtonCompleteRefreshData();
			}	
		}
		
		RefreshCombatProtectVisible();
	}
	
	public void UpdateCombatProtectTime()
	{
		// Shows the remaining protect time, then re-checks whether the countdown should keep
		// repeating and whether the panel should be visible.
		System.TimeSpan timespans = MinoLinUtility.RemainTime( Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.protectEndTime );
		m_CombatProtectTimeText.text = MinoLinUtility.TimeSpanToString(timespans);
		
		SetInvokeCombatProtectTime();
		RefreshCombatProtectVisible();
	}
	
	
	/// <summary>
	/// The panel is hidden when there is no map manager or road edit mode is on. Otherwise it shows
	/// only while the protect end time lies ahead, whatever the cooldown says.
	/// </summary>
	public void RefreshCombatProtectVisible()
	{
		if(Project2App.instance.mapManager == null || Project2App.instance.mapManager.RoadEditMode)
		{
			m_CombatProtectPanel.SetActive(false);
			return;
		}
		
		System.TimeSpan timespan_ProtectEndTime = MinoLinUtility.RemainTime( Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.protectEndTime );
		if( timespan_ProtectEndTime.TotalSeconds > 0)
		{
			//HUD combat show
			m_CombatProtectPanel.SetActive(true);
		}
		else
		{
			//HUD combat hide
			m_CombatProtectPanel.SetActive(false);
		}
	}
	
	//==========================================================
	//LeftRightMenu
	//==========================================================
	private void	OnLeftRightMenuOpenButtonClick(tk2dUIItem clickedUIItem)
	{
		// Click handler shared by both open buttons. It tweens the menus and the two status panels
		// the opposite way from the stored state and flips IsLeftRightMenuOpen, unless a
		// release-driven tween is still marked as moving.
		if(m_LeftRightMenuMoving == false)
		{
			if(Project2App.instance.m_UIStatus.IsLeftRightMenuOpen == true)
			{
				iTween.MoveTo (m_LeftMenu, iTween.Hash( "x", m_LeftMenuCollapseX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeInSine, "oncomplete", "OnLeftRightMenuCollapseComplete", "oncompletetarget", this.gameObject));
				iTween.MoveTo (m_RightMenu, iTween.Hash( "x", m_RightMenuCollapseX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeInSine, "oncomplete", "OnLeftRightMenuCollapseComplete", "oncompletetarget", this.gameObject));
				iTween.MoveTo (m_PVPScorePanel, iTween.Hash( "x", m_PVPScorePanelCollapseX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeInSine ));
				iTween.MoveTo (m_CombatProtectPanel, iTween.Hash( "x", m_PVPScorePanelCollapseX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeInSine ));
			}
			else
			{
				iTween.MoveTo (m_LeftMenu, iTween.Hash( "x", m_LeftMenuOpenX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeOutSine, "oncomplete", "OnLeftRightMenuOpenComplete", "oncompletetarget", this.gameObject));
				iTween.MoveTo (m_RightMenu, iTween.Hash( "x", m_RightMenuOpenX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeOutSine, "oncomplete", "OnLeftRightMenuOpenComplete", "oncompletetarget", this.gameObject));
				iTween.MoveTo (m_PVPScorePanel, iTween.Hash( "x", m_PVPScorePanelOpenX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeOutSine ));
				iTween.MoveTo (m_CombatProtectPanel, iTween.Hash( "x", m_PVPScorePanelOpenX, "islocal", true, "speed",600.0f, "easetype", iTween.EaseType.easeOutSine ));
			}
			CloseMessageCount();
			// The flag is flipped after the tweens start, so while they run it describes the
			// target state.
			Project2App.instance.m_UIStatus.IsLeftRightMenuOpen = !Project2App.instance.m_UIStatus.IsLeftRightMenuOpen;
		}
	}
	
	
	/// <summary>
	/// Marks a drag from the left button and records the starting mouse x; Update takes over from
	/// the next frame.
	/// </summary>
	private void OnLeftMenuOpenButtonDown(tk2dUIItem clickedUIItem)
	{
		m_LeftRightMenuMouseDownFlag = -1;
		m_LeftRightMenuMouseX = Input.mousePosition.x;
	}
	
	
	/// <summary>
	/// Same as the left version but with flag 1, which reverses the drag direction in Update.
	/// </summary>
	private void OnRightMenuOpenButtonDown(tk2dUIItem clickedUIItem)
	{
		m_LeftRightMenuMouseDownFlag = 1;
		m_LeftRightMenuMouseX = Input.mousePosition.x;
	}
	
	private void	OnAchievementButtonClick(tk2dUIItem clickedUIItem)
	{
		Singleton<GUIMissionListMenu>.instance.OpenEX();
	}
	
	private void OnMessageButtonClick(tk2dUIItem clickedUIItem)
	{		
		Singleton<GUIMessage>.instance.OpenEX();
	}
	
	/// <summary>
	/// Opens the options menu. If the build is not the test version, the account is bound to
	/// Facebook and the Facebook session is not logged in, it also asks whether to remove that
	/// binding.
	/// </summary>
	private void	OnOptionButtonDown(tk2dUIItem clickedUIItem)
	{
		Singleton<GUIOption>.instance.OpenEX();
		
		//判斷是否綁定Facebook
		if( Project2App.instance.GameVersion != ENUM_GameVersion.ENUM_GameVersion_Test 
		    && Project2App.instance.m_GameDataManager.m_GameSystemData.BindedOpenID == ENUM_OpenIDType.ENUM_OpenID_Facebook 
		    && Project2App.instance.FacebookSys.IsLoggedIn() == false ) 
		{
			Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(1823));			
			Singleton<GUIOKCancelBox>.instance.SetMessage (GameDataDB.StrID(1841));
			Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnUnbindOKClick);
			Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(OnUnbindCancelClick);
			
			Singleton<GUIOKCancelBox>.instance.OpenEX();
		}
	}

	/// <summary>
	/// OK removes the bound open id through JsonSlot_AccountManager.
	/// </summary>
	private void OnUnbindOKClick(tk2dUIItem clickedUIItem)
	{
		JsonSlot_AccountManager.RemoveBindOpenID();
	}
	
	private void OnUnbindCancelClick(tk2dUIItem clickedUIItem)
	{
		//Do Nothing
	}
	
	private void	OnLoginRewardButtonDown(tk2dUIItem clickedUIItem)
	{
		Singleton<GUILoginReward>.instance.OpenEX();
	}
	
	/// <summary>
	/// True from a press on a side-menu button until Update handles the release.
	/// </summary>
	public bool IsDragLeftRightMenu()
	{
		if(m_LeftRightMenuMouseDownFlag == 0)
		{
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// iTween calls this by name on this object when an open tween ends.
	/// </summary>
	private void OnLeftRightMenuOpenComplete()
	{
		m_LeftRightMenuMoving = false;
	}
	
	/// <summary>
	/// A finished collapse brings back the badges that belong to the collapsed layout.
	/// </summary>
	private void OnLeftRightMenuCollapseComplete()
	{
		m_LeftRightMenuMoving = false;
		ShowMessageCount();
	}
	
	/// <summary>
	/// Hides the B copies of the three notify markers and the two unread counts, leaving the A
	/// copies as they are.
	/// </summary>
	public void CloseMessageCount()
	{
		m_ChannelNotify_ObjectB.SetActive(false);
		m_ItemMallOnSaleNotify_ObjectB.SetActive(false);
		m_LoginRewardNotify_ObjectB.SetActive(false);
		
		m_UnreadAchievementCount_ObjectB.SetActive(false);
		m_UnreadMessageCount_ObjectB.SetActive(false);
	}
	
	
	/// <summary>
	/// Restores each B marker whose A marker is active, and each B count whose text is non-empty. A
	/// count emptied to string.Empty by its Update method stays hidden.
	/// </summary>
	public void ShowMessageCount()
	{
		if(m_ChannelNotify_ObjectA.activeInHierarchy == true)
		{
			m_ChannelNotify_ObjectB.SetActive(true);
		}
		if(m_ItemMallOnSaleNotify_ObjectA.activeInHierarchy == true)
		{
			m_ItemMallOnSaleNotify_ObjectB.SetActive(true);
		}
		if(m_LoginRewardNotify_ObjectA.activeInHierarchy == true)
		{
			m_LoginRewardNotify_ObjectB.SetActive(true);
		}
		
		if(m_UnreadAchievementCount_TextB.text != string.Empty)
		{
			m_UnreadAchievementCount_ObjectB.SetActive(true);
		}
		if(m_UnreadMessageCount_TextB.text != string.Empty)
		{
			m_UnreadMessageCount_ObjectB.SetActive(true);
		}
	}
	
	/// <summary>
	/// A shows whenever there is a new channel message, and B joins it only while the side menus
	/// are collapsed. Both hide when there is no new message.
	/// </summary>
	public void UpdateChannelNotify()
	{
		bool mark = Project2App.instance.m_ChannelSystem.m_GotNewMessage;
		
		if(mark == true)
		{
			m_ChannelNotify_ObjectA.SetActive(true);
			if(Project2App.instance.m_UIStatus.IsLeftRightMenuOpen == false)
				m_ChannelNotify_ObjectB.SetActive(true);
			else
				m_ChannelNotify_ObjectB.SetActive(false);
		}
		else
		{
			m_ChannelNotify_ObjectA.SetActive(false);
			m_ChannelNotify_ObjectB.SetActive(false);
		}
	}
	
	/// <summary>
	/// Uses the same A/B rule as UpdateChannelNotify, driven by whether the item mall reports a
	/// discounted item.
	/// </summary>
	public void UpdateItemMallOnSaleNotifyIcon()
	{
		bool mark = Singleton<GUIItemMall>.instance.m_HaveDiscountItem;
		
		if(mark == true)
		{
			m_ItemMallOnSaleNotify_ObjectA.SetActive(true);
			if(Project2App.instance.m_UIStatus.IsLeftRightMenuOpen == false)
				m_ItemMallOnSaleNotify_ObjectB.SetActive(true);
			else
				m_ItemMallOnSaleNotify_ObjectB.SetActive(false);
		}
		else
		{
			m_ItemMallOnSaleNotify_ObjectA.SetActive(false);
			m_ItemMallOnSaleNotify_ObjectB.SetActive(false);
		}
	}
	
	public void UpdateLoginRewardNotify()
	{
		// The marker shows while the login reward has not been collected.
		bool mark = !Singleton<GUILoginReward>.instance.GetIfCollectLoginReward();
		
		if(mark == true)
		{
			m_LoginRewardNotify_ObjectA.SetActive(true);
			if(Project2App.instance.m_UIStatus.IsLeftRightMenuOpen == false)
				m_LoginRewardNotify_ObjectB.SetActive(true);
			else
				m_LoginRewardNotify_ObjectB.SetActive(false);
		}
		else
		{
			m_LoginRewardNotify_ObjectA.SetActive(false);
			m_LoginRewardNotify_ObjectB.SetActive(false);
		}
	}
	
	/// <summary>
	/// A count above zero fills both texts with the N0-formatted number and shows A, plus B when
	/// the menus are collapsed. Zero or less hides both and empties the texts, which
	/// ShowMessageCount reads to decide visibility.
	/// </summary>
	public void UpdateUnreadAchievementCount()
	{
		int count = Singleton<GUIMissionListMenu>.instance.GetUncollectedRewardCount();
		
		if( count > 0 )
		{
			m_UnreadAchievementCount_ObjectA.SetActive(true);
			m_UnreadAchievementCount_TextA.text = string.Format("{0:N0}",count);
			m_UnreadAchievementCount_TextB.text = string.Format("{0:N0}",count);
			if(Project2App.instance.m_UIStatus.IsLeftRightMenuOpen == false)
				m_UnreadAchievementCount_ObjectB.SetActive(true);
			else
				m_UnreadAchievementCount_ObjectB.SetActive(false);
		}
		else
		{
			m_UnreadAchievementCount_ObjectA.SetActive(false);
			m_UnreadAchievementCount_TextA.text = string.Empty;
			m_UnreadAchievementCount_TextB.text = string.Empty;
			m_UnreadAchievementCount_ObjectB.SetActive(false);
		}
	}

	public void UpdateUnreadMessageCount()
	{
		// The unread total is new defense history entries plus new mails.
		int totalUnReadMessageNumber = Project2App.instance.m_GameDataManager.m_GameSystemData.GetNewDefenseHistoryCount() + Project2App.instance.m_GameDataManager.m_GameSystemData.GetNewMailCount();
		
		//防止Invoke時啟動，而畫面不存在時的error
		if( m_UnreadMessageCount_ObjectA != null )
		{
			if( totalUnReadMessageNumber > 0)
			{
				m_UnreadMessageCount_ObjectA.SetActive(true);
				m_UnreadMessageCount_TextA.text = string.Format("{0:N0}",totalUnReadMessageNumber);
				m_UnreadMessageCount_TextB.text = string.Format("{0:N0}",totalUnReadMessageNumber);
				if(Project2App.instance.m_UIStatus.IsLeftRightMenuOpen == false)
					m_UnreadMessageCount_ObjectB.SetActive(true);
				else
					m_UnreadMessageCount_ObjectB.SetActive(false);
			}
			else
			{
				m_UnreadMessageCount_ObjectA.SetActive(false);
				m_UnreadMessageCount_TextA.text = string.Empty;
				m_UnreadMessageCount_TextB.text = string.Empty;
				m_UnreadMessageCount_ObjectB.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// If PVP is not available yet, a message box is shown. Otherwise rank data is downloaded and
	/// an "EnterRankMenu" event is recorded with the player's level as a string.
	/// </summary>
	private void	OnRankingButtonClick(tk2dUIItem clickedUIItem){	
		if( Singleton<GUIPVE>.instance.CheckCanUsePVP(false) == false)
		{
			Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1057),GameDataDB.StrID(1056),ENUM_MessageBoxType.OK);
		}
		else
		{
			Project2App.instance.m_RankSystem.DownLoadRankData();
			Dictionary<string, object> evtData = new Dictionary<string, object>();
			evtData.Add("Level",Project2App.instance.roleSystem.GetRoleData().baseRoleData.gameLv.ToString());
			Project2App.instance.m_TalkingDataManager.OnEvent("EnterRankMenu", evtData);
		}
	}
	
	private void OnChannelButtonClick(tk2dUIItem clickedUIItem)
	{
		// Opens the guild channel only when it is not already active, so repeated clicks do not
		// reopen it.
		if( !Singleton<GUIGuildChannel>.instance.gameObject.activeInHierarchy)
		{
			Singleton<GUIGuildChannel>.instance.Open();
		}
	}
	
	/// <summary>
	/// Enters road edit mode on the map and records an "AccessRoadEditing" event with the player's
	/// level.
	/// </summary>
	private void OnRoadEditModeButtonClick(tk2dUIItem clickedUIItem){
		Project2App.instance.mapManager.EnterRoadEditMode();
		Dictionary<string, object> evtData = new Dictionary<string, object>();
		evtData.Add("Level",Project2App.instance.roleSystem.GetRoleData().baseRoleData.gameLv.ToString());
		Project2App.instance.m_TalkingDataManager.OnEvent("AccessRoadEditing", evtData);
	
	}
	
	private void OnItemMallButtonClick(tk2dUIItem clickedUIItem){
		Singleton<GUIItemMall>.instance.OpenEX();
	}
	
	//==========================================================
	//ConstructionPanel
	//==========================================================
	private void OnBuildButtonClick (tk2dUIItem clickedUIItem) {
		
		Singleton<GUIBuildNew>.instance.OpenEX();
	}
	
	public void UpdateUnbuildBuildingCount()
	{
		// The count of unbuilt buildings, as GUIBuildNew reports it for ENUM_BuildNewType.Max. At
		// zero or below, the badge and its parent are hidden.
		int leftCount = Singleton<GUIBuildNew>.instance.GetNotBuiltCount(ENUM_BuildNewType.Max);
		
		if(leftCount > 0)
		{
			m_UnbuildBuildingCountText.transform.parent.gameObject.SetActive(true);
			m_UnbuildBuildingCountText.text = string.Format("{0:N0}",leftCount);
		}
		else
		{
			m_UnbuildBuildingCountText.transform.parent.gameObject.SetActive(false);
			m_UnbuildBuildingCountText.text = string.Empty;
		}
	}
	
	//Test For Gm
	private void OnGMCommandButtonClick(tk2dUIItem clickedUIItem)
	{
		// Opens the GM console only if it is not already active, then puts keyboard focus on its
		// text input.
		if (Singleton<GUIGMCommand>.instance.gameObject.activeSelf == false)
        {
			Singleton<GUIGMCommand>.instance.Open();
			Singleton<GUIGMCommand>.instance.m_TextInput.SetFocus();
		}
	}
	
	private void OnBarrackButtonClick (tk2dUIItem clickedUIItem) {
		Singleton<GUIBarrack>.instance.OpenEXWithRoleData(null);
	}
	
	private void OnAttackButtonClick (tk2dUIItem clickedUIItem) {
		
		// The attack button opens guide 1010 instead of a battle menu when all four hold: guide 34
		// has not been played, there is no temple, the castle is at level 3 or more, and at least
		// one worker is free.
		if(Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(34)==false
		   && GUIBuildingList.GetIfHaveBuildingType(ENUM_UnitType.ENUM_UnitType_Temple) == false
		   && Project2App.instance.roleSystem.GetRoleData().GetCastleLv() >= 3
		   && Project2App.instance.roleSystem.m_PlayerRoleData.tempRoleData.leftWorkerCount >0)
		{
			//打開神殿引導
			Singleton<GUIUserGuide>.instance.ShowUserGuide(1010);
		}
		else
		{
			// Otherwise reopens whichever of the PVP or PVE menu was opened last; any other stored
			// value does nothing.
			switch( Project2App.GetGameSystemData().GetLastOpenPVPPVE() )
			{
			case ENUM_PVPPVEType.PVP:
				Singleton<GUIPVP>.instance.OpenEX();
				break;
			case ENUM_PVPPVEType.PVE:
				Singleton<GUIPVE>.instance.OpenEX();
				break;
			default:
				break;
			}
		}
	}
	
	public void UpdateEventNotifyIcon()
	{
		if(MinoLinUtility.CheckIfEventAvailable())
		{
			m_EventNotifyIcon.gameObject.SetActive(true);
		}
		else
		{
			m_EventNotifyIcon.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Pray-all shows only when its cost is above zero, the temple is not under construction and no
	/// visit is in progress.
	/// </summary>
	public void UpdatePrayAllButton()
	{
		S_BuildingData templeData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple);
		if( GUITemple.GetGodPowerCreateAllCost() > 0 && templeData.state!=ENUM_BuildingState.ENUM_BuildingState_Construct && Project2App.instance.m_VisitSystem.Visiting == false)
		{
			m_PrayAllButton.gameObject.SetActive(true);
		}
		else
		{
			m_PrayAllButton.gameObject.SetActive(false);
		}
	}
	
	private void OnUpdatePrayAllButtonClick(tk2dUIItem clickedUIItem)
	{
		int cost = GUITemple.GetGodPowerCreateAllCost();
		int time = GUITemple.GetGodPowerCreateAllTime();
		
		Singleton<GUIOKCancelBox>.instance.SetTitle( GameDataDB.StrID(1050) );
		// The localised template is filled with the cost, the SP currency name and the duration
		// formatted from seconds.
		Singleton<GUIOKCancelBox>.instance.SetMessage( string.Format(GameDataDB.StrID(1051), cost , MinoLinUtility.GetMoneyStringByType( ENUM_MoneyType.ENUM_MoneyType_SP ) , MinoLinUtility.TimeSpanToString((long)time) ) );
		
		
		// The OK action is the temple menu's own pray-all handler.
		Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUITemple>.instance.OnPrayAllButtonClick);
		
		Singleton<GUIOKCancelBox>.instance.OpenEX();
	}
	
	/// <summary>
	/// Cancels both pending timers before rescheduling, so repeated calls never stack them. While
	/// an ad is due and the next one finishes in under 10 hours, the method reschedules itself one
	/// second after that moment and starts the button animation 10 minutes before it, or at once if
	/// less time remains. Example: with 3600 seconds left, the re-check runs at 3601 and the
	/// animation at 3000.
	/// </summary>
	public void UpdateAdsButton()
	{
		CancelInvoke("UpdateAdsButton");
		CancelInvoke("AnimateAdsButton");
		
		bool mark = MinoLinUtility.CheckIfShowAd();
		if(mark == true)
		{
			m_AdsButton.gameObject.SetActive(true);
			
			System.TimeSpan timespan =MinoLinUtility.GetNextAdFinishRemainTime();
			if(timespan.TotalSeconds > 0 && timespan.TotalSeconds < 36000)
			{
				Invoke("UpdateAdsButton" , (float)timespan.TotalSeconds + 1.0f);
				if( timespan.TotalSeconds > 600 )
				{
					Invoke("AnimateAdsButton" , (float)timespan.TotalSeconds - 600.0f);
				}
				else
				{
					AnimateAdsButton();
				}
			}
		}
		else
		{
			m_AdsButton.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Queues every ad from GetAdDataToShow into the ad box, then opens the box; an empty list
	/// still opens it.
	/// </summary>
	private void OnAdsButtonClick(tk2dUIItem clickedUIItem)
	{
		List<S_AD_Tmp> adsData = MinoLinUtility.GetAdDataToShow();
		for( int i=0 ; i < adsData.Count ; i++) {
			
			S_AD_Tmp ad = adsData[i];
			Singleton<GUIAdBox>.instance.AddShowData( ad );
		}
		
		Singleton<GUIAdBox>.instance.OpenEX();
	}
	
	/// <summary>
	/// Plays every tweener generated by the HOTweenComponent on the ads button.
	/// </summary>
	private void AnimateAdsButton()
	{
		HOTweenComponent hotweenCom = m_AdsButton.gameObject.GetComponent<HOTweenComponent>();
		List<Holoville.HOTween.Tweener> tweenList =  hotweenCom.generatedTweeners;
		for( int i=0; i < tweenList.Count ;i++)
		{
			tweenList[i].Play();
		}
	}
	
	/// <summary>
	/// Opens the building menu for guid and keeps the matching building, which other code reads
	/// through m_OperateBuilding.
	/// </summary>
	public void OpenBuildingMenu(int guid)
	{
		Singleton<GUIBuilding>.instance.Open(guid);
		m_OperateBuilding = Project2App.instance.mapManager.FindBuilding(guid);
	}
	
	public void CloseBuildingMenu()
	{
		Singleton<GUIBuilding>.instance.Close();
	}

	public void ReopenBuildingMenu()
	{
		Singleton<GUIBuilding>.instance.Reopen();
	}

	/// <summary>
	/// Reports the building menu as open when its object is active in the hierarchy.
	/// </summary>
	public bool IsBuildingMenuOpen()
	{
		return Singleton<GUIBuilding>.instance.transform.gameObject.activeInHierarchy;
	}

	public GameObject GetCollectiableResourceIcon()
	{
		return m_CollectiableResourceIcon;
	}
	
	public GameObject GetBuildingHPBar()
	{
		return m_BuildingHPBar;
	}
	
	
	//==========================================================
	//PKDefenseMenu
	//==========================================================
	public void OpenPKDefenseMenu()
	{
		// Hides the whole management HUD, the GM button and the building menu, leaving only the
		// defense exit button.
		m_PlayerDataPanel.SetActive(false);
		m_PVPScorePanel.SetActive(false);
		m_CombatProtectPanel.SetActive(false);
		m_LeftMenu.SetActive(false);
		m_RightMenu.SetActive(false);
		m_BuildButton.gameObject.SetActive(false);
		m_AttackButton.gameObject.SetActive(false);
		m_PropertyContent.SetActive(false);
		m_GMCommandButton.gameObject.SetActive(false);
		
		Singleton<GUIBuilding>.instance.gameObject.SetActive(false);
		
		m_PKDefenseExitButton.gameObject.SetActive(true);
	}
	
	public void ClosePKDefenseMenu()
	{
		// Restores the management HUD. The combat protect panel goes through
		// RefreshCombatProtectVisible, so it reappears only if protection is still active.
		m_PlayerDataPanel.SetActive(true);
		m_PVPScorePanel.SetActive(true);
		RefreshCombatProtectVisible();
		m_LeftMenu.SetActive(true);
		m_RightMenu.SetActive(true);
		m_BuildButton.gameObject.SetActive(true);
		m_AttackButton.gameObject.SetActive(true);
		m_PropertyContent.SetActive(true);
		
		m_PKDefenseExitButton.gameObject.SetActive(false);
	}
	

	
	public void OpenPKAttackMenu()
	{
		m_PlayerDataPanel.SetActive(false);
		m_PVPScorePanel.SetActive(false);
		m_CombatProtectPanel.SetActive(false);
		m_LeftMenu.SetActive(false);
		m_RightMenu.SetActive(false);
		m_BuildButton.gameObject.SetActive(false);
		m_AttackButton.gameObject.SetActive(false);
		m_PropertyContent.SetActive(false);
		m_GMCommandButton.gameObject.SetActive(false);
		
		Singleton<GUIBuilding>.instance.gameObject.SetActive(false);
		
		m_PKAttackExitButton.gameObject.SetActive(true);
		
		m_PKAttackSidePanel.gameObject.SetActive(true);
		// The PK button stays disabled behind its mask until RefreshPKDefenseSidePanel receives a
		// rival.
		m_PKAttackSidePKButton.enabled = false;
		m_PKAttackSidePKButtonDisableMask.gameObject.SetActive(true);
	}
	
	public void ClosePKAttackMenu()
	{
		m_PlayerDataPanel.SetActive(true);
		m_PVPScorePanel.SetActive(true);
		RefreshCombatProtectVisible();
		m_LeftMenu.SetActive(true);
		m_RightMenu.SetActive(true);
		m_BuildButton.gameObject.SetActive(true);
		m_AttackButton.gameObject.SetActive(true);
		m_PropertyContent.SetActive(true);
		
		m_PKAttackExitButton.gameObject.SetActive(false);
		
		m_PKAttackSidePanel.SetActive(false);
		m_PKDefenseSidePanel.SetActive(false);
		
		// Also hides both side panels and the countdown.
		ClosePKCountDownTimerMenu();
	}
	

	
	/// <summary>
	/// Shows the rival's name and score, enables the PK button, and rebuilds one slot per defending
	/// citizen by cloning the reference object. Each clone sits under the same parent, 92 units
	/// further right per index, so the third citizen lands at the reference x + 184. Frame and star
	/// sprites are named from the template's star level; for example, StarLV 3 picks "Frame1_Star3"
	/// and "Icon_Star3".
	/// </summary>
	public void RefreshPKDefenseSidePanel(JSONPG_StoC_GetPKRivalResult getPKRivalResult)
	{
		m_PKAttackSidePKButton.enabled = true;
		m_PKAttackSidePKButtonDisableMask.gameObject.SetActive(false);
		
		m_PKDefenseSidePanel.SetActive(true);
		m_PKDefenseSideCitizenPanel.SetActive(true);
		
		m_PKDefenseSidePlayerNameText.text = getPKRivalResult.strRoleName;
		m_PKDefenseSidePKScoreText.text = getPKRivalResult.iPKScore.ToString();
		
		if(m_PKDefenseSideCitizenItems != null)
		{
			for(int i = 0 ; i < m_PKDefenseSideCitizenItems.Count ; i ++)
			{
				// Destroys the previous round's slot objects before the list is replaced, so
				// clones do not pile up across refreshes.
				Destroy(m_PKDefenseSideCitizenItems[i].itemObject);
			}
		}
		
		m_PKDefenseSideCitizenItems = new List<UIItemPKDefenseSideCitizen>();
		int index = 0;
		foreach (var c in Project2App.instance.pkManager.DefenseSideCitizenData )
		{
			UIItemPKDefenseSideCitizen slot = new UIItemPKDefenseSideCitizen();
			slot.itemObject = Instantiate(m_PKDefenseSideCitizenRefObj) as GameObject;
			slot.itemObject.SetActive(true);
			slot.itemObject.name = "DefenseSideCitizen" + c.Value.citizenGUID;
			slot.itemObject.transform.parent = m_PKDefenseSideCitizenRefObj.transform.parent;
			slot.itemObject.transform.localPosition = new Vector3(m_PKDefenseSideCitizenRefObj.transform.localPosition.x + (index * 92), m_PKDefenseSideCitizenRefObj.transform.localPosition.y, m_PKDefenseSideCitizenRefObj.transform.localPosition.z);
			// These child paths must match the reference prefab; a missing child makes Find return
			// null and the GetComponent call throw.
			slot.citizenButton = slot.itemObject.transform.Find("CitizenButton").gameObject.GetComponent<tk2dUIItem>();
			slot.buttonBackground = slot.itemObject.transform.Find("CitizenButton/ButtonGraphic").gameObject.GetComponent<tk2dSprite>();
			slot.portrait = slot.itemObject.transform.Find("CitizenButton/Portrait").gameObject.GetComponent<tk2dSprite>();
			slot.guidText = slot.itemObject.transform.Find("CitizenButton/GUIDText").gameObject.GetComponent<TMPro.TextMeshPro>();
			slot.starIcon = slot.itemObject.transform.Find("CitizenButton/StarIcon").gameObject.GetComponent<tk2dSprite>();
			slot.levelText = slot.itemObject.transform.Find("CitizenButton/LevelText").gameObject.GetComponent<TMPro.TextMeshPro>();

			S_Citizen_Tmp citizenTemplete = GameDataDB.CitizenDB.GetData(c.Value.tmpID);
			// A citizen without a template logs an error and stops the rebuild at that point.
			if(citizenTemplete == null)
			{
				Debug.LogError("citizenTemplete == null!");
				return ;
			}
			else
			{
				if( slot.portrait.SetSprite( citizenTemplete.ResID ) == false )
				{
					Debug.LogWarning("Resources can't find! CitizenTempleteID: " + citizenTemplete.GUID + ", ResID: " + citizenTemplete.ResID );
				}
			}

			slot.buttonBackground.SetSprite("Frame1_Star" + citizenTemplete.StarLV.ToString());
			slot.starIcon.SetSprite("Icon_Star" + citizenTemplete.StarLV.ToString());
			slot.levelText.text = "<sub>Lv </sub>" + c.Value.normalLV.ToString();

			m_PKDefenseSideCitizenItems.Add(slot);
			index ++;
		}

		// Hides the reference object once cloning is done, so only the clones are visible.
		m_PKDefenseSideCitizenRefObj.SetActive(false);
	}
	
	private void OnPKDefenseExitButtonClick(tk2dUIItem clickedUIItem)
	{
		Project2App.instance.pkManager.ExitDefenseMode();
	}
	
	private void OnPKAttackExitButtonClick(tk2dUIItem clickedUIItem)
	{
		Project2App.instance.pkManager.ExitPK();
	}
	
	private void OnPKButtonClick(tk2dUIItem clickedUIItem)
	{
		Project2App.instance.pkManager.StartPK();
	}
	
	private void OnPKRefreshButtonClick(tk2dUIItem clickedUIItem)
	{
		Project2App.instance.pkManager.GetPKRival();
	}
	
	/// <summary>
	/// Hides the defense panel and the attack exit button, then shows the summary with a picture
	/// chosen by the PK result. It also registers the HUD in the app's translucent mask list, and
	/// ClosePKSummaryMenu removes that entry.
	/// </summary>
	public void OpenPKSummaryMenu()
	{
		m_PKDefenseSidePanel.SetActive(false);
		m_PKAttackExitButton.gameObject.SetActive(false);
		
		m_PKSummaryPanel.SetActive(true);
		
		if(Project2App.instance.pkManager.PKResult == ENUM_PKResult.ENUM_PKResult_Win)
		{
			m_PKSummaryLoseWinPic.SetSprite("Pic_Win_Big_new");
		}
		else if(Project2App.instance.pkManager.PKResult == ENUM_PKResult.ENUM_PKResult_Lose)
		{
			m_PKSummaryLoseWinPic.SetSprite("Pic_Lose_Big_new");
		}
		else if(Project2App.instance.pkManager.PKResult == ENUM_PKResult.ENUM_PKResult_Draw)
		{
			m_PKSummaryLoseWinPic.SetSprite("Icon_Troops");
		}
		
		Project2App.instance.AddShowTranslucentMaskMenuList(this.gameObject);
	}
	
	public void ClosePKSummaryMenu()
	{
		m_PKSummaryPanel.SetActive(false);
		
		Project2App.instance.RemoveShowTranslucentMaskMenuList(this.gameObject);
	}
	
	private void OnPKAgainButtonClick(tk2dUIItem clickedUIItem)
	{
		// Each summary button calls pkManager first, then closes the summary and its mask entry.
		Project2App.instance.pkManager.PKAgain();
		ClosePKSummaryMenu();
	}
	
	private void OnPKExitButtonClick(tk2dUIItem clickedUIItem)
	{
		Project2App.instance.pkManager.ExitPK();
		ClosePKSummaryMenu();
	}
	
	public void OpenPKCountDownTimerMenu()
	{
		m_PKCountDownTimerMenu.SetActive(true);
		// Starts the countdown text at 60 seconds, formatted by TimeSpanToString.
		System.TimeSpan ts = new System.TimeSpan(0,0,60);
		m_PKTimerText.text = MinoLinUtility.TimeSpanToString(ts);
	}
	
	public void ClosePKCountDownTimerMenu()
	{
		m_PKTimerText.text = string.Empty;
		m_PKCountDownTimerMenu.SetActive(false);
	}
	
	//==========================================================
	//RoadTutorial
	//==========================================================
	public void ShowRoadTutorial()
	{
		// Instantiates a new tutorial overlay from Resources under the middle-centre anchor at z
		// -400. It then locks the confirm, build, clear, clear-all, storage-all and cancel buttons
		// and dims the cancel graphic to a quarter brightness.
		m_RoadTutorial = (GameObject)Instantiate( Resources.Load("Prefabs/HUD/UserGuideUI/UserGuide_RoadToturial") ) ;
		m_RoadTutorial.SetActive(true);
		m_RoadTutorial.transform.parent = m_MiddleCenterAnchor.transform;
		m_RoadTutorial.transform.localPosition = new Vector3(0,0,-400.0f);
		
		SwitchRCConfirmButton(false);
		m_RCBuildRoadButton.enabled = false;
		m_RCClearRoadButton.enabled = false;
		m_RCClearRoadButtonDisableMask.SetActive(true);
		m_RCClearAllRoadButton.enabled = false;
		m_RCClearAllRoadButtonDisableMask.SetActive(true);
		m_RCStorageAllButton.enabled = false;
		m_RCStorageAllButtonDisableMask.SetActive(true);
		m_RCCancelButton.enabled = false;
		m_RCCancelButtonGraphics.color = new Color(0.25f,0.25f,0.25f,1);
	}
	
	public void EndRoadTutorial()
	{
		// Calls the map manager's unit-editor OK step with no item and clears m_RoadEditingFlag
		// before unlocking the buttons. The confirm button comes back only if the building count
		// check passes.
		Project2App.instance.mapManager.UnitEditorOKButtonPressed(null);
		Project2App.instance.mapManager.m_RoadEditingFlag = false;
		SwitchRCConfirmButton(true);
		m_RCBuildRoadButton.enabled = true;
		m_RCClearRoadButton.enabled = true;
		m_RCClearRoadButtonDisableMask.SetActive(false);
		m_RCClearAllRoadButton.enabled = true;
		m_RCClearAllRoadButtonDisableMask.SetActive(false);
		m_RCStorageAllButton.enabled = true;
		m_RCStorageAllButtonDisableMask.SetActive(false);
		m_RCCancelButton.enabled = true;
		m_RCCancelButtonGraphics.color = new Color(1,1,1,1);
		
		Singleton<GUIUserGuide>.instance.ShowUserGuide(144);
		
		// Destroys the overlay that ShowRoadTutorial created, after guide 144 has been requested.
		Destroy(m_RoadTutorial);
	}
	
	private void OnVisitBarrackButtonClick(tk2dUIItem clickedUIItem)
	{
		Singleton<GUIBarrack>.instance.OpenEXWithRoleData( Project2App.instance.m_VisitSystem.HostRoleData );
	}
	
	private void OnVisitBackButtonClick(tk2dUIItem clickedUIItem)
	{
		Project2App.instance.m_VisitSystem.EndVisit();
	}

	
	
	//==========================================================
	//EatInput
	//==========================================================
	
	public bool EatInput()
	{
		// Casts a ray from the GUI camera through the pointer. It returns true as soon as the ray
		// hits the BoxCollider of any button in m_EatInputUIItems, and false when none is hit or
		// the list is empty.
		Ray ray = Project2App.instance.minoLinSystem.GetGUICamera().camera.ScreenPointToRay( Input.mousePosition );
		for(int i = 0 ; i < m_EatInputUIItems.Count ; i ++)
		{
			RaycastHit hit;
			BoxCollider col = m_EatInputUIItems[i].GetComponent<BoxCollider>();
			if(col.Raycast( ray, out hit, Mathf.Infinity) == true)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Delays the end of a citizen drag by 0.1 seconds; EndDrag then clears the dragging flag and
	/// destroys the dragged citizen object.
	/// </summary>
	public void InvokeEndDrag()
	{
		Invoke("EndDrag" , 0.1f);
	}
	
	
	private void	EndDrag(){
		Project2App.instance.mapManager.DragingBunkerCitizen = false;
		Destroy(Project2App.instance.mapManager.dragedCitizen);
		
	}
	
	/// <summary>
	/// After 0.05 seconds, plays the "nWalk-BR" animation on the dragged citizen.
	/// </summary>
	public void InvokeUpdatDragedCitizenDirection()
	{
		Invoke("UpdatDragedCitizenDirection" , 0.05f);
	}
	
	private void	UpdatDragedCitizenDirection(){
		Project2App.instance.mapManager.dragedCitizen.GetComponent<tk2dSpriteAnimator>().Play("nWalk-BR");
		
	}
	
	public void InvokeUpdatNewGuardDirection()
	{
		Invoke("UpdatNewGuardDirection" , 0.05f);
	}
	
	/// <summary>
	/// Plays the same walk animation on the newly placed guard, then clears the map manager's
	/// reference to it.
	/// </summary>
	private void UpdatNewGuardDirection()
	{
		Project2App.instance.mapManager.newGuardObject.GetComponent<tk2dSpriteAnimator>().Play("nWalk-BR");
		
		Project2App.instance.mapManager.newGuardObject = null;
	}
	
	//==========================================================
	//DeployWarning
	//==========================================================
	public void DisableHUDForDeploy()
	{
		// Disables the build, GM, attack and ads buttons for deployment; EnableHUDForDeploy turns
		// the same four back on.
		m_BuildButton.enabled = false;
		m_GMCommandButton.enabled = false;
		m_AttackButton.enabled = false;
		m_AdsButton.enabled = false;
	}
	public	void	EnableHUDForDeploy(){
		
		m_BuildButton.enabled = true;
		m_GMCommandButton.enabled = true;
		m_AttackButton.enabled = true;
		m_AdsButton.enabled = true;
	}
	
	public void AddPopMessage( ENUM_GiftType giftType, int giftID, int amount)
	{
		//Instantiate Obj
		GameObject instantiateObj =(GameObject)Instantiate(Resources.Load("Prefabs/HUD/Menu/PopRewardMessage"));
		//Set MessageString
		PopRewardMessage popMessage = instantiateObj.transform.GetComponent<PopRewardMessage>();
		// The message object is set from the gift type, id and amount before PopMsgManager takes
		// it into its queue.
		popMessage.SetMessage( giftType, giftID, amount);
		//Add to Queue
		m_PopMsgManager.AddMsgObject(instantiateObj);
	}
	
	public void EnableHUDMenu(bool on)
	{
		// Enables or disables input on every main HUD button, including the diamond add button
		// inside the property content, without changing what is visible.
		m_PlayerLevelButton.enabled = on;
		m_PropContScript.m_DiamondAddBtn.enabled = on;
		m_PrayAllButton.enabled = on;
		
		
		m_LeftMenuOpenButton.enabled = on;
		m_RoadEditModeButton.enabled = on;
		m_LoginRewardButton.enabled = on;
		m_MessageButton.enabled = on;
		m_OptionButton.enabled = on;
		m_ItemMallButton.enabled = on;
		m_ChannelButton.enabled = on;
		m_RankingButton.enabled = on;
		m_RightMenuOpenButton.enabled = on;
		m_AchievementButton.enabled = on;
		
		
		m_BuildButton.enabled = on;
		m_AttackButton.enabled = on;
		m_AdsButton.enabled = on;
	}
	
	
	//================
	//For PlayerData
	//================
	public void	FadeInPlayerDataPanel()
	{
		// Shows the player data panel with the name and guild hidden and the experience panel
		// visible, and fades eight graphics and texts in from alpha 0 to 1 over 1.5 seconds. The
		// fade-out is scheduled 3.8 seconds after the start, so everything stays fully visible for
		// about 2.3 seconds.
		m_PlayerDataPanel.SetActive(true);
		m_PlayerNameText.gameObject.SetActive(false);
		m_PlayerGuildNameText.gameObject.SetActive(false);
		m_PlayerGuildFlag.m_Flag.gameObject.SetActive(false);
		m_PlayerGuildFlag.m_FlagIcon.gameObject.SetActive(false);
		m_PlayerGuildFlag.m_FlagFrame.gameObject.SetActive(false);
		m_PlayerExpPanel.SetActive(true);

		m_UpperLeftCornerPic.color = new Color(1,1,1,0);
		DOTween.To(() => m_UpperLeftCornerPic.color , x => m_UpperLeftCornerPic.color = x , new Color(1,1,1,1), 1.5f ).SetEase(Ease.Linear);
		
		m_PlayerBuildLevelBackground.color = new Color(1,1,1,0);
		DOTween.To(() => m_PlayerBuildLevelBackground.color , x => m_PlayerBuildLevelBackground.color = x , new Color(1,1,1,1), 1.5f ).SetEase(Ease.Linear);
		
		m_PlayerBuildExpBackground.color = new Color(1,1,1,0);
		DOTween.To(() => m_PlayerBuildExpBackground.color , x => m_PlayerBuildExpBackground.color = x , new Color(1,1,1,1), 1.5f ).SetEase(Ease.Linear);
		
		m_BuildExpProgressBarBackground.color = new Color(1,1,1,0);
		DOTween.To(() => m_BuildExpProgressBarBackground.color , x => m_BuildExpProgressBarBackground.color = x , new Color(1,1,1,1), 1.5f ).SetEase(Ease.Linear);
		
		m_BuildExpProgressBarHighlight.color = new Color(1,1,1,0);
		DOTween.To(() => m_BuildExpProgressBarHighlight.color , x => m_BuildExpProgressBarHighlight.color = x , new Color(1,1,1,1), 1.5f ).SetEase(Ease.Linear);
		
		
		m_PlayerLevelText.color = new Color(1,1,1,0);
		DOTween.To(() => m_PlayerLevelText.color , x => m_PlayerLevelText.color = x , new Color(1,1,1,1), 1.5f ).SetEase(Ease.Linear);
		
		m_PlayerExpText.color = new Color(1,1,1,0);
		DOTween.To(() => m_PlayerExpText.color , x => m_PlayerExpText.color = x , new Color(1,1,1,1), 1.5f ).SetEase(Ease.Linear);
		
		m_PlayerExpCaption.color = new Color(1,1,1,0);
		DOTween.To(() => m_PlayerExpCaption.color , x => m_PlayerExpCaption.color = x , new Color(1,1,1,1), 1.5f ).SetEase(Ease.Linear);
		
		
		// Cancelling first means a repeated fade-in pushes the fade-out back instead of scheduling
		// another one.
		CancelInvoke("FadeOutPlayerDataPanel");
		Invoke("FadeOutPlayerDataPanel", 3.8f);
	}
	
	public void	FadeOutPlayerDataPanel()
	{
		// Fades the same eight items from alpha 1 to 0 over 1.5 seconds and schedules
		// OnPlayerDataPanelFadeOutComplete for when that fade ends.
		m_UpperLeftCornerPic.color = new Color(1,1,1,1);
		DOTween.To(() => m_UpperLeftCornerPic.color , x => m_UpperLeftCornerPic.color = x , new Color(1,1,1,0), 1.5f ).SetEase(Ease.Linear);
		
		m_PlayerBuildLevelBackground.color = new Color(1,1,1,1);
		DOTween.To(() => m_PlayerBuildLevelBackground.color , x => m_PlayerBuildLevelBackground.color = x , new Color(1,1,1,0), 1.5f ).SetEase(Ease.Linear);
		
		m_PlayerBuildExpBackground.color = new Color(1,1,1,1);
		DOTween.To(() => m_PlayerBuildExpBackground.color , x => m_PlayerBuildExpBackground.color = x , new Color(1,1,1,0), 1.5f ).SetEase(Ease.Linear);
		
		m_BuildExpProgressBarBackground.color = new Color(1,1,1,1);
		DOTween.To(() => m_BuildExpProgressBarBackground.color , x => m_BuildExpProgressBarBackground.color = x , new Color(1,1,1,0), 1.5f ).SetEase(Ease.Linear);
		
		m_BuildExpProgressBarHighlight.color = new Color(1,1,1,1);
		DOTween.To(() => m_BuildExpProgressBarHighlight.color , x => m_BuildExpProgressBarHighlight.color = x , new Color(1,1,1,0), 1.5f ).SetEase(Ease.Linear);
		
		
		m_PlayerLevelText.color = new Color(1,1,1,1);
		DOTween.To(() => m_PlayerLevelText.color , x => m_PlayerLevelText.color = x , new Color(1,1,1,0), 1.5f ).SetEase(Ease.Linear);
		
		m_PlayerExpText.color = new Color(1,1,1,1);
		DOTween.To(() => m_PlayerExpText.color , x => m_PlayerExpText.color = x , new Color(1,1,1,0), 1.5f ).SetEase(Ease.Linear);
		
		m_PlayerExpCaption.color = new Color(1,1,1,1);
		DOTween.To(() => m_PlayerExpCaption.color , x => m_PlayerExpCaption.color = x , new Color(1,1,1,0), 1.5f ).SetEase(Ease.Linear);
		
		
		CancelInvoke("OnPlayerDataPanelFadeOutComplete");
		Invoke("OnPlayerDataPanelFadeOutComplete", 1.5f);
	}
	
	/// <summary>
	/// Clears both pending fade timers and hides the data and experience panels. It restores the
	/// name and, for a player in a guild, the guild name and the three flag parts. Every colour is
	/// then reset to opaque, so the next direct display does not inherit the faded alpha.
	/// </summary>
	public void	OnPlayerDataPanelFadeOutComplete()
	{
		CancelInvoke("FadeOutPlayerDataPanel");
		CancelInvoke("OnPlayerDataPanelFadeOutComplete");
		
		m_PlayerDataPanel.SetActive(false);
		m_PlayerNameText.gameObject.SetActive(true);
		
		if(Project2App.instance.roleSystem.GetRoleData().baseRoleData.guildDBID != 0)
		{
			m_PlayerGuildNameText.gameObject.SetActive(true);
			m_PlayerGuildFlag.m_Flag.gameObject.SetActive(true);
			m_PlayerGuildFlag.m_FlagIcon.gameObject.SetActive(true);
			m_PlayerGuildFlag.m_FlagFrame.gameObject.SetActive(true);
		}
		
		m_PlayerExpPanel.SetActive(false);

		m_UpperLeftCornerPic.color = new Color(1,1,1,1);
		m_PlayerBuildLevelBackground.color = new Color(1,1,1,1);
		m_PlayerBuildExpBackground.color = new Color(1,1,1,1);
		m_BuildExpProgressBarBackground.color = new Color(1,1,1,1);
		m_BuildExpProgressBarHighlight.color = new Color(1,1,1,1);
		
		m_PlayerLevelText.color = new Color(1,1,1,1);
		m_PlayerExpText.color = new Color(1,1,1,1);
		m_PlayerExpCaption.color = new Color(1,1,1,1);
	}
}
