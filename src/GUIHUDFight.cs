/*
 * Runs the battle HUD for one combat from the pre-battle confirm screen to the result screens.
 * Start calls Initialize, which reads the combat data from the combat manager and builds the
 * confirm menu, opponent panels, barrack rows, god-power and tactical buttons for whichever case
 * applies: preview, live battle, practice, replay or opening battle. BeginCombat starts repeating
 * timers for the clock, troop dispatch and server sync, and Update advances the cooldown bars each
 * frame while the state is Battling. Public methods such as SetGodPowerCasting, OnTroopsDead and
 * UpdateStar refresh the display when called from outside. BeforeEndCombat stops the timers and
 * locks input, and the summary menu then chains its star, chest and rank-up animations through
 * Invoke and tween callbacks before enabling its buttons. The static instance and the shared
 * m_CombatData tie these steps together, so Initialize must have run before any other method reads
 * that data.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System;
using DG.Tweening;
using DG.Tweening.Core;
using TMPro;

/// <summary>
/// The MonoBehaviour exposes itself through a static instance set in Awake. Most of its public
/// fields are scene references wired in the inspector, and the private lists are rebuilt by
/// Initialize for each combat.
/// </summary>
public class GUIHUDFight : MonoBehaviour
{
    /// <summary>
    /// Barrack slot s sits in row s / 8 and column s % 8, so slot 11 is row 1, column 3.
    /// OpenBarrackMenu, OnCitizenButtonClick and OnSendRowButtonClick all rely on this split.
    /// </summary>
    const int BARRACK_COL_SIZE = 8; // 兵營欄位每行長度
    const int BARRACK_ROW_SIZE = 1; // 每次戰鬥兵營行數  
    
    /// <summary>
    /// Awake assigns this field. If two HUDs ever wake, the last one to wake becomes the instance
    /// that every instance-qualified call in this class reaches.
    /// </summary>
    static protected GUIHUDFight _instance;
    public static GUIHUDFight instance { get { return _instance; } }

    /// <summary>
    /// This is the premium-point total spent on god powers during the current battle. BeginCombat
    /// resets it to zero and SetGodPowerCasting adds to it on each in-battle purchase.
    /// </summary>
    public int ItemMallPointUsed { get { return m_ItemMallPointUsed; } }

    /// <summary>
    /// The list holds the normal barrack rows in row order, then the mercenary row when there is
    /// one. Index m_BarrackRowSize is the mercenary row.
    /// </summary>
    public List<UIItemBarrackSubMenu> BarrackSubMenus { get { return m_BarrackSubMenus; } }

    public GUIHUDFight()
    {
        
    }

    /// <summary>
    /// The combat data is shared by almost every method. BackToMainState sets it to null, and
    /// Update, UpdateTimer and the opponent-resource callbacks check for null so that they stop
    /// quietly after the HUD leaves combat.
    /// </summary>
    private S_CombatData m_CombatData;
    /// <summary>
    /// Initialize loads this template only when the combat mode is PvE. It is read for the name,
    /// the head sprite, the guide checks and the PvP-point preview.
    /// </summary>
    private S_Pve_Tmp m_PVETemplete;
    /// <summary>
    /// Initialize loads this template only in Event mode, from the event slot at
    /// tempRoleData.eventPos.
    /// </summary>
    private S_Event_Tmp m_EventTemplete;   
    /// <summary>
    /// This counts how many stars have finished flying in on the combat summary. OnStarFlyIn
    /// compares it with starCounter to decide between the next star and the end of the sequence.
    /// </summary>
    private int m_StarFliedIn;   
    /// <summary>
    /// This holds the god power whose cast is being cancelled, so that the delayed
    /// DelayCancelGodPowerCast knows which button to restore. It is set back to Null once the
    /// cancel has run.
    /// </summary>
    private ENUM_GodPowerID m_CancelGodPowerID;
    /// <summary>
    /// This is a local copy of the premium-point balance taken in Initialize. In-battle purchases
    /// and the fill-up subtract from it, so the HUD shows the spent amount without another read
    /// from the role data.
    /// </summary>
    private int m_ItemMallPoint;
    private int m_ItemMallPointUsed;
    /// <summary>
    /// OnGodPowerFillUpButtonClick stores the fill-up cost here so that
    /// OnServerConfirmGodPowerFillUp can subtract the same amount once the server agrees.
    /// </summary>
    private int m_FillUpTotalCost;
    /// <summary>
    /// OnStarFlyEnd sets this flag when bonus chests were won. Update then waits for the next left
    /// mouse press to open the chest on the summary screen.
    /// </summary>
    private bool m_IsWaitForBoxOpen;
    /// <summary>
    /// This is the bonus gold from chest gifts, computed in ShowCombatSummaryMenu. After the chest
    /// opens it drives both the number of flying gold particles and the count-up target.
    /// </summary>
    private int m_GotedBonusGold;
    private int m_GotedBonusSP;
    private float m_LastReplaySpeed;
    /// <summary>
    /// OpenBarrackMenu sets this once at least one mercenary is placed. UpdateMercenaryProgressBar
    /// does nothing until it is true.
    /// </summary>
    private bool m_HaveMercenary;
    /// <summary>
    /// This is the new trophy index when the battle result crosses a rank boundary, and 0
    /// otherwise. A value above 0 schedules ShowRankUpgradePanel before the summary buttons are
    /// enabled.
    /// </summary>
    private int m_NewPvpLv;
    private int m_NewPvpPoint;
    
    /////////////////       local
    public GameObject m_MiddleCenterAnchor;
    public GameObject m_BattleConfirmMenu;
    public tk2dUIItem m_FightButton;
    public TextMeshPro m_FightCostText;
    public TextMesh m_FightButtonText;
    public tk2dSprite m_FightCostIcon;
    public tk2dUIItem m_BackToMapMenuButton;
    public TextMesh m_BackToMapMenuButtonText;
    public GameObject m_BattleConfirmTimerPanel;
    public TextMeshPro m_BattleConfirmTimerText;
    public TextMesh m_BattleConfirmTimerCaption;
    public GameObject m_PractiseTicketPanel;
    public TextMeshPro m_PractiseTicketNumberText;
    public tk2dSlicedSprite m_OpponentBaseDataMenu;    
    public TextMesh m_OpponentNameText;
    public UserHeadPicture m_OpponentPhoto;    
    public TextMeshPro m_OpponentLVText;
    public GuildFlag m_OpponentGuildFlag;
    public TextMesh m_OpponentGuildNameText;
    public TextMeshPro m_OpponentPVPPointText;
    public cUI_PvpExpIcon m_OpponentPVPPointIcon;
    public tk2dSlicedSprite m_PVEOpponentBaseDataMenu;
    public TextMesh m_PVEOpponentNameText;    
    public tk2dSprite m_PVEOpponentPhoto;
    public tk2dSlicedSprite m_EventOpponentBaseDataMenu;
    public TextMesh m_EventOpponentNameText;
    public tk2dSprite m_EventOpponentPhoto;
    public GameObject m_OpponentResourceDataMenu;
    public TextMeshPro m_OpponentGoldNumberText;
    public tk2dUIProgressBar m_OpponentGoldProgressBar;
    public TextMeshPro m_OpponentSPNumberText;
    public tk2dUIProgressBar m_OpponentSPProgressBar;
    public GameObject m_TreasureBoxPanel;
    public tk2dSprite m_TreasureBoxIcon;
    public TextMeshPro m_TreasureBoxNumberText;
    public GameObject m_AnimateTreasureBoxIcon;
    public GameObject m_PVPPointInfoPanel;
    public cUI_PvpExpIcon m_PVPPointIcon;
    public TextMeshPro m_WinPointText;
    public tk2dSprite m_PlayerItemMallIcon;
    public TextMeshPro m_PlayerItemMallNumberText;
    public GameObject m_StarMenu;
    /// <summary>
    /// Star arrays in this class hold three elements, one per star. They are indexed 0 to 2 by star
    /// order, with starCounter - 1 as the index of the newest star.
    /// </summary>
    public tk2dSprite[] m_StarPic = new tk2dSprite[3];
    public GameObject[] m_StarEffect = new GameObject[3];
    public TextMeshPro m_GotedPercentText;
    public GameObject m_ReplayStarMenu;
    public tk2dSprite[] m_ReplayStarPic = new tk2dSprite[3];
    public TextMeshPro m_ReplayGotedPercentText;
    /// <summary>
    /// This guard stops ScalePercentTextUp from starting a second pulse while one is still running.
    /// ScalePercentTextEnd clears it when the scale-down tween completes.
    /// </summary>
    private bool m_PlayingPercentTextEffect;
    public GameObject m_CountDownTimerMenu;
    public TextMeshPro m_TimerText;
    public tk2dUIItem m_EndBattleButton;
    public TextMesh m_EndBattleText;
    public GameObject m_BarrackMenu;
    public GameObject m_BarrackSubMenuRefObj;
    /// <summary>
    /// OpenBarrackMenu fills this list. Entries line up index for index with m_BarrackTabs, so row
    /// i is always shown and hidden together with tab i.
    /// </summary>
    private List<UIItemBarrackSubMenu> m_BarrackSubMenus;
    public GameObject m_BarrackTabRefObj;
    /// <summary>
    /// There is one tab per barrack row, plus the guild tab as the last entry when a mercenary row
    /// exists. Troop counts on a tab mirror leftTroops of the row at the same index.
    /// </summary>
    private List<UIItemBarrackTab> m_BarrackTabs;
    /// <summary>
    /// This is the number of normal barrack rows shown, always at least 1. Because the mercenary
    /// row is appended after them, it also serves as the index of the mercenary row and its tab.
    /// </summary>
    private int m_BarrackRowSize;
    public tk2dUIProgressBar m_EnergyBar;
    public TextMeshPro m_EnergyText;
    public GameObject m_BattleMessageMenu;
    public TextMesh m_BattleMessageText;
    public GameObject m_GodPowerButtonRefObj;
    /// <summary>
    /// The buttons are rebuilt by CreateGodPowerButton. Several handlers index this list with the
    /// god power position, so the list relies on buttons being stored in position order.
    /// </summary>
    private List<UIItemGodPower> m_GodPowerButtons = new List<UIItemGodPower>();
    public tk2dUIItem m_GodPowerFillUpButton;
    public TextMesh m_GodPowerFillUPText;
    public TextMeshPro m_GodPowerFillUPCostText;
    public BoxCollider2D m_GodPowerCancelArea;
    public TextMesh m_GodPowerCancelAreaText;
    public GameObject m_GodPowerCancelAreaMask;
    /// <summary>
    /// In the opening battle CreateGodPowerButton keeps its single scripted button here instead of
    /// in m_GodPowerButtons.
    /// </summary>
    public UIItemGodPower m_OBGodPowerButton;
    public GameObject m_TacticalButtonMenu;    
    public UIItemTacticalButton m_TargetingTacticalButton;
    public UIItemTacticalButton m_AdvanceTacticalButton;
    public TextMesh m_TraningModeText;
    public GameObject m_CombatSummaryMenu;
    public tk2dSprite m_CSMLoseWinPic;
    public TextMeshPro m_CSMPercentText;
    //CSMReward
    public tk2dSlicedSprite m_CSMPVPPointPanel;
    public cUI_PvpExpIcon m_CSMPVPPointIcon;
    public TextMeshPro m_CSMPVPPointText;
    public TextMeshPro m_CSMGetPVPPointText;
    public GameObject m_CSMResourceSummaryPanel;
    public TextMesh m_CSMResourceSummaryCaption;
    public TextMeshPro m_CSMGotGoldNumberText;
    public tk2dUIProgressBar m_CSMGotGoldProgressBar;        
    public TextMeshPro m_CSMGotBonusGoldNumberText;
    public tk2dSprite m_CSMGotGoldIcon;    
    public TextMeshPro m_CSMGotSPNumberText;
    public tk2dUIProgressBar m_CSMGotSPProgressBar;    
    public TextMeshPro m_CSMGotBonusSPNumberText;
    public tk2dSprite m_CSMGotSPIcon;
    public tk2dSprite[] m_CSMStarIcon = new tk2dSprite[3];
    public tk2dSprite[] m_CSMEmptyStarIcon = new tk2dSprite[3];
    public GameObject[] m_CSMStarIconEffect = new GameObject[3];
    public tk2dSprite[] m_CSMBonusIcon = new tk2dSprite[3];
    public TextMeshPro[] m_CSMBonusNumberText = new TextMeshPro[3];
    public GameObject[] m_CSMTreasureBoxItemEffect = new GameObject[3];
    public tk2dSprite[] m_CSMTreasureBoxItemIcon = new tk2dSprite[3];
    public GameObject[] m_SummaryBgEffect = new GameObject[3];
    public GameObject m_CSMTreasureBoxEffect;
    public GameObject m_CSMTreasureBoxOpenEffect;
    public GameObject m_CSMSandTroopsPanel;
    public TextMesh m_CSMSandTroopsCaption;
    public SandTroopsDynamicListController m_CSMSandTroopsList;
    public TextMesh m_CSMTotalSandTroopsText;
    public GameObject m_CSMButtonPanel;
    public tk2dUIItem m_CSMReplayButton;
    public TextMesh m_CSMReplayButtonText;
    public tk2dUIItem m_CSMBackToMapMenuButton;
    public TextMesh m_CSMBackToMapMenuButtonText;
    public GameObject m_RankUpgradePanel;
    public cUI_PvpExpIcon m_RankUpgradePVPIcon;
    public TextMeshPro m_RankUpgradeText;
    public TextMeshPro m_RankUpgradeRankText;
    public GameObject m_RankUpgradeEffect;
    public GameObject m_ReplaySummaryMenu;
    public TextMeshPro m_RSMPercentText;
    public GameObject m_RSMResourceSummaryPanel;
    public tk2dSprite[] m_RSMStarIcon = new tk2dSprite[3];
    public tk2dSprite[] m_RSMEmptyStarIcon = new tk2dSprite[3];
    public TextMeshPro m_RSMGotGoldNumberText;
    public tk2dUIProgressBar m_RSMGotGoldProgressBar;
    public TextMeshPro m_RSMGotBonusGoldNumberText;    
    public TextMeshPro m_RSMGotSPNumberText;
    public tk2dUIProgressBar m_RSMGotSPProgressBar; 
    public TextMeshPro m_RSMGotBonusSPNumberText;
    public GameObject m_RSMSandTroopsPanel;
    public TextMesh m_RSMSandTroopsCaption;
    public SandTroopsDynamicListController m_RSMSandTroopsList;
    public TextMesh m_RSMTotalSandTroopsText;
    public GameObject m_RSMButtonPanel;
    public tk2dUIItem m_RSMReplayButton;
    public TextMesh m_RSMReplayButtonText;
    public tk2dUIItem m_RSMBackToMapMenuButton;
    public TextMesh m_RSMBackToMapMenuButtonText;
    /// <summary>
    /// These effect arrays are indexed by god power position. SetGodPowerCasting and
    /// DelayCancelGodPowerCast turn the entry for the cast power off.
    /// </summary>
    public GameObject[] m_GodPowerUIEffectLeft;
    public GameObject[] m_GodPowerUIEffectRight;
    public GameObject m_TargetingTutorial;
    public tk2dUIItem m_TargetingTutorialStep1Button;
    public GameObject m_TargetingTutorialGuide1;
    public TextMesh m_TargetingTutorialGuide1Text;
    public tk2dUIItem m_TargetingTutorialStep2Button;
    public GameObject m_AdvanceTutorial;
    public tk2dUIItem m_AdvanceTutorialStep1Button;
    public GameObject m_AdvanceTutorialGuide1;
    public TextMesh m_AdvanceTutorialGuide1Text;
    public tk2dUIItem m_AdvanceTutorialStep2Button;
    public TextMesh m_ReplayTimerText;
    public tk2dUIItem m_ExitReplayButton;
    public TextMesh m_ExitReplayButtonText;    
    public tk2dUIItem m_ReplaySpeedUpButton;
    public TextMesh m_ReplaySpeedUpButtonText;
    /// <summary>
    /// This is the replay length in whole seconds, the last replay key time rounded down plus one.
    /// UpdateTimer counts down from it in replay mode.
    /// </summary>
    private int m_ReplayTotalTime;
    public tk2dUIItem m_GetSaveBackButton;
    public TextMesh m_GetSaveBackText;
    public tk2dUIItem m_SkipOpenningBattleButton;
    public TextMesh m_SkipOpenningBattleText;
    public GameObject m_OpenningBattleStory;
    /// <summary>
    /// Initialize creates this as a five-element array in the opening battle, one caption per child
    /// named Caption0 to Caption4.
    /// </summary>
    public TextMesh[] m_OpenningBattleStoryText;
    public GameObject m_TransferMask;
    public GameObject m_MapMask;
    public GameObject m_InputMaskCollider;
    public GameObject m_BuildingHPBarRefObj;
    /// <summary>
    /// Colliders listed here count as HUD for IsOnEatInputCollider, so a click on them is treated
    /// as UI input. Buttons add themselves as they are set up, and CreateGodPowerButton removes the
    /// old skill buttons before rebuilding.
    /// </summary>
    public List<BoxCollider> m_EatInputColliders;
    public List<BoxCollider2D> m_EatInputCollider2Ds;
    /// <summary>
    /// This saves the message box z before it is pulled forward to -500 for the save-back messages,
    /// so OnGetSaveBackMessageClose can put it back.
    /// </summary>
    private float m_GUIMessageBoxZ;    

    ////////////// MonoBehaviour

    protected virtual void Awake() {
        // Registering the instance in Awake makes it available before any Start runs, including
        // this object's own Initialize.
        _instance = this;
        // The combat summary list builds its graphics once here. The replay summary list builds
        // its graphics in ShowReplaySummaryMenu instead.
        m_CSMSandTroopsList.CreateListGraphics();
    }

    void Start () {
        // All HUD setup happens on the first frame. Initialize returns early when the combat
        // manager has no combat data.
        Initialize();        
    }
    	
    void Update () {
        // Per-frame work only runs while a combat is live, replaying or in the opening battle. The
        // chest-click check below runs whatever the state.
        if (m_CombatData != null) {
            if (m_CombatData.state == ENUM_CombatState.ENUM_CombatState_Battling ||
                m_CombatData.state == ENUM_CombatState.ENUM_CombatState_Replaying ||
                m_CombatData.state == ENUM_CombatState.ENUM_CombatState_OpenningBattle)
            {
                //測試版計算友軍反應時間
                if (Project2App.instance.GameVersion == ENUM_GameVersion.GameVersion_Development)
                {
                    // Time since the combat started, for the development-only timer. Example:
                    // 125.25 s gives minutes 2, seconds 5 and fraction digits "25", shown as
                    // "2:5:25".
                    float responseTime = Time.time - m_CombatData.combatStartTime;

                    string nonInteTime = Mathf.FloorToInt(responseTime % 60).ToString();
                    // The fraction prints as a string such as "0.25". The two Substring steps drop
                    // the leading "0." and keep at most three digits, so "0.4567" becomes "456". A
                    // fraction of 0 stays "0".
                    string miniSec = (responseTime - Mathf.Floor(responseTime)).ToString();
                    if (miniSec.Length > 2)
                        miniSec = miniSec.Substring(2);
                    if (miniSec.Length > 3)
                        miniSec = miniSec.Substring(0, 3);

                    string inteTime = (Mathf.FloorToInt(responseTime) / 60).ToString();
                    m_ReplayTimerText.text = inteTime + ":" + nonInteTime + ":" + miniSec;
                }
                // Cooldown bars advance only in the Battling state, so in replays and the opening
                // battle they stay where they were left.
                if (m_CombatData.state == ENUM_CombatState.ENUM_CombatState_Battling)
                {
                    UpdateGodPowerProgressBar();
                    UpdateTargetingTacticalProgressBar();
                    UpdateAdvanceTacticalProgressBar();
                    UpdateMercenaryProgressBar();
                }
            }
        }

        // The chest opens on the first left mouse press after OnStarFlyEnd sets the wait flag.
        // Clearing the flag straight away makes one press open it only once.
        if (m_IsWaitForBoxOpen && Input.GetKeyDown(KeyCode.Mouse0))
        {
            m_CSMTreasureBoxEffect.SetActive(false);
            m_IsWaitForBoxOpen = false;
            m_CSMTreasureBoxOpenEffect.SetActive(true);

            // Gold and soul particle bursts start only for a non-zero bonus.
            // BeginShowTreasureBoxGoldSPAnimation also returns on zero or less.
            if (m_GotedBonusGold > 0)
                BeginShowTreasureBoxGoldSPAnimation(0, m_GotedBonusGold);

            if (m_GotedBonusSP > 0)
                BeginShowTreasureBoxGoldSPAnimation(1, m_GotedBonusSP);

            // Bonus counts that ShowCombatSummaryMenu hid behind the chest on a win appear now.
            // Slots with empty text were never filled and stay hidden.
            for (int i = 0; i < 3; i++)
            {
                if (m_CSMBonusNumberText[i].text != string.Empty)
                    m_CSMBonusNumberText[i].gameObject.SetActive(true);
            }

            // With a rank-up the panel appears after 3 s and the summary buttons unlock after 6 s,
            // once the panel has scaled in, stayed and faded out. Without one the buttons unlock
            // after 2 s.
            if (m_NewPvpLv > 0)
            {
                Invoke("ShowRankUpgradePanel", 3.0f);
                Invoke("EnableCSMButton", 6.0f);
            }
            else                            
                Invoke("EnableCSMButton", 2.0f);                
        }

        // The Facebook system is pumped every frame only during the opening battle, where the
        // save-back button can start a Facebook login.
        if (m_CombatData != null && m_CombatData.state == ENUM_CombatState.ENUM_CombatState_OpenningBattle)
            Project2App.instance.FacebookSys.Update();
    }

    //---------------- battle confirm menu

    public void BeginBattleConfirm() {
        // The tiny first delay makes the countdown show almost at once. It then ticks every second
        // until EndBattleConfirm or BeginCombat cancels it.
        InvokeRepeating("UpdateBattleConfirmTimer", 0.0001f, 1.0f);
    }

    public void EndBattleConfirm() {
        CancelInvoke("UpdateBattleConfirmTimer");
    }

    ////////////////// in combat menu

    ///  begin combat
    public void BeginCombat()
    {
        // Starting the combat ends the confirm countdown and hides its panel first, so the two
        // timers never run together.
        EndBattleConfirm();
        m_BattleConfirmTimerPanel.SetActive(false);

        // A combat without a maximum time gets no clock updates, and its timer text keeps the
        // value set in Initialize.
        if (Project2App.instance.combatManager.GetCombatMaxTime() > 0)
            InvokeRepeating("UpdateTimer", 0.0001f, 1.0f);

        // Troops are released every 0.375 s in live play only. In a replay the recorded data
        // drives the troops.
        if (!Project2App.instance.combatManager.IsReplayMode)
            InvokeRepeating("SendTroops", 0.375f, 0.375f);

        // Server sync runs every 3 s in every mode, including replays. BeforeEndCombat and
        // BeforeEndReplay stop it by cancelling all invokes.
        InvokeRepeating("NotifyServerSendTroops", 0.0001f, 3.0f);
        // The premium spending for this battle starts from zero. SetGodPowerCasting adds to it
        // during the battle.
        m_ItemMallPointUsed = 0;
    }
    
    public void BeforeEndCombat() {
        // CancelInvoke without a name stops every pending Invoke and InvokeRepeating on this
        // component: the clock, troop sending, server sync and any pending auto-end check.
        CancelInvoke();
        
        Singleton<GUIOKCancelBox>.instance.CloseEX();
        // From here on every in-battle control is disabled, so no click can reach the combat
        // manager during the 2.5 s before the result is sent.
        m_EndBattleButton.enabled = false;

        for (int i = 0; i < m_GodPowerButtons.Count; i++)
            m_GodPowerButtons[i].skillButton.enabled = false;

        m_TargetingTacticalButton.button.enabled = false;
        m_AdvanceTacticalButton.button.enabled = false;

        for (int i = 0; i < m_BarrackSubMenus.Count; i++)
        {
            m_BarrackSubMenus[i].sendRowButton.enabled = false;

            for (int j = 0; j < m_BarrackSubMenus[i].citizenItems.Count; j++)
            {
                // Slots are guarded against a null button before being disabled.
                if (m_BarrackSubMenus[i].citizenItems[j].citizenButton != null)
                    m_BarrackSubMenus[i].citizenItems[j].citizenButton.enabled = false;
            }
        }

        // The delay gives the last battle effects time to play before the HUD closes and the end
        // result is reported.
        Invoke("NotifyServerEndCombat", 2.5f);        
    }        
    
    /// <summary>
    /// This starts the server-side combat for the current mode. The first argument is 1 in every
    /// call here, and the PvE and PvP calls pass the rival's last logout time from the combat
    /// manager.
    /// </summary>
    public void NotifyServerBeginCombat() {
        switch (m_CombatData.combatMode)
        {
            case ENUM_CombatSysType.ENUM_CombatSys_Pve:
                JsonSlot_Pve.StartPveGame(1, m_PVETemplete.GUID, Project2App.instance.combatManager.RivalLastLogoutTime);
                break;
            case ENUM_CombatSysType.ENUM_CombatSys_Pvp:
                JsonSlot_Combat.PrepareCombat(1, m_CombatData.mode, m_CombatData.rivalPos, m_CombatData.defRoleDBID, m_CombatData.combatDBID, Project2App.instance.combatManager.RivalLastLogoutTime);
                break;
            case ENUM_CombatSysType.ENUM_CombatSys_Event:
                // Event battles identify the target by the event slot index stored in the
                // temporary role data.
                JsonSlot_Event.PrepareEventGame(1, Project2App.instance.roleSystem.GetRoleData().tempRoleData.eventPos, 0);
                break;
        }
    }
    
    public void NotifyServerEndCombat() {
        // The in-combat panels are hidden before the result path runs, whichever branch follows.
        instance.CloseInCombatUI();

        // Practice battles skip the server and go straight to the local EndCombat, which shows the
        // summary. Other modes hand the ending to the combat manager.
        if (m_CombatData.mode != ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice)        
            Project2App.instance.combatManager.NotifyServerEndCombat();
        else
            instance.EndCombat();
    }
    
    public void EndCombat() {
        // 紀錄復仇攻擊結果
        if (m_CombatData.mode == ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Revenge)
        {
            string result = string.Empty;

            if (m_CombatData.starCounter > 0)
                result = "Win";
            else
                result = "Lose";

            Dictionary<string, object> eventPage = new Dictionary<string, object>();
            eventPage.Add("Result", result);
            Project2App.instance.m_TalkingDataManager.OnEvent("RevengeCompleted", eventPage); 
        }

        ShowCombatSummaryMenu();      
    }

    /// <summary>
    /// This hides every in-battle panel at once. Both the combat end and ShowReplaySummaryMenu call
    /// it so the summary screens start from a clear HUD.
    /// </summary>
    public void CloseInCombatUI()
    {
        m_EndBattleButton.gameObject.SetActive(false);
        m_CountDownTimerMenu.SetActive(false);
        m_OpponentBaseDataMenu.gameObject.SetActive(false);
        m_PVEOpponentBaseDataMenu.gameObject.SetActive(false);
        m_EventOpponentBaseDataMenu.gameObject.SetActive(false);
        m_OpponentResourceDataMenu.SetActive(false);
        m_PVPPointInfoPanel.SetActive(false);
        m_StarMenu.SetActive(false);	 
        m_ReplayStarMenu.SetActive(false);
        m_BarrackMenu.SetActive(false);
        m_EnergyBar.gameObject.SetActive(false);
        for (int i = 0; i < m_GodPowerButtons.Count; i++)
            m_GodPowerButtons[i].itemObject.SetActive(false);
        m_TacticalButtonMenu.SetActive(false);
        // The premium point icon's parent holds the whole balance display, so hiding the parent
        // hides both icon and number.
        m_PlayerItemMallIcon.transform.parent.gameObject.SetActive(false);
        m_TreasureBoxPanel.SetActive(false);
        m_ExitReplayButton.gameObject.SetActive(false);
    }

    //////////// confirm menu callback

    // 出征
    public void OnFightButtonClick(tk2dUIItem clickedUIItem) {      
        // Disabling the button blocks double submits while dialogs or requests are pending.
        // OnBuyGoldThenAttackConfirmCancelClick re-enables it when the player backs out.
        clickedUIItem.enabled = false;           

        switch (m_CombatData.combatMode)
        {
            case ENUM_CombatSysType.ENUM_CombatSys_Event:
            case ENUM_CombatSysType.ENUM_CombatSys_Pve:
                // Event and PvE battles have no protection check and go straight to the gold
                // check. The null argument stands in for the dialog button that would otherwise
                // call this method.
                IsGoldEnoughDoCombat(null);                
                break;
            case ENUM_CombatSysType.ENUM_CombatSys_Pvp:
                // Non-practice PvP first asks whether to give up protection. Practice sends the
                // prepare request directly, skipping the gold and storage checks, and passes 0
                // instead of the rival's logout time.
                if (m_CombatData.mode != ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice)
                    IsGiveUpCombatProtect();                
                else
                    JsonSlot_Combat.PrepareCombat(1, m_CombatData.mode, m_CombatData.rivalPos, m_CombatData.defRoleDBID, m_CombatData.combatDBID, 0);
                break;
            default:
                break;
        }
    }

    // 實作以下幾步驟的callback
    // 是否放棄戰鬥保護
    // 是否有足夠資源
    // 是否有足夠空間放資源
    private void IsGiveUpCombatProtect()
    {
        // The prompt is shown only while the player's protection end time still lies in the
        // future. Otherwise the chain moves on to the gold check with no dialog.
        if (Mit2DUtility.RemainTime(Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.protectEndTime).TotalSeconds > 0)
        {
            Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(103), ""));
            Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(4106), Project2App.instance.combatManager.DefenseSideRoleData.baseRoleData.roleName));
            // Confirming continues to the gold check and cancelling re-enables the fight button,
            // so each step of the chain is driven by dialog callbacks.
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(IsGoldEnoughDoCombat);
            Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(OnBuyGoldThenAttackConfirmCancelClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
        }
        else
            IsGoldEnoughDoCombat(null);        
    }        

    /// <summary>
    /// This takes a tk2dUIItem so it can be a dialog OK callback, but it ignores the argument.
    /// Enough gold leads on to the storage check, and too little opens the offer to buy the missing
    /// gold with premium points.
    /// </summary>
    private void IsGoldEnoughDoCombat(tk2dUIItem uiItem)
    {
        // 檢查是否足夠出征金錢
        int preparePrice = 0;
        if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Pve)
            preparePrice = CombatManager.CalPrepareCombatFee(true);
        else
            preparePrice = CombatManager.CalPrepareCombatFee(false);

        if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold >= preparePrice)
        {
            // The storage warning appears when the resources on offer would not fit. The player
            // can still confirm and fight through NoEnoughResourceSpaceAttackConfirm.
            bool isNoEnoughROSpace = !CheckIfEnoughResourceSpace();
            if (isNoEnoughROSpace)
            {
                Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(4115));
                Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(4116));
                Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(NoEnoughResourceSpaceAttackConfirm);
                Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(OnBuyGoldThenAttackConfirmCancelClick);
                Singleton<GUIOKCancelBox>.instance.OpenEX();

                // Guide 40 plays only on the first time this warning appears.
                if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(40))
                    Singleton<GUIUserGuide>.instance.PlayByGUID(40);
            }
            else
                NotifyServerBeginCombat();
        }
        else
        {
            // 金錢不足時會跳出購買金錢確認畫面

            int needBuyGold = preparePrice - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
            int price = 0;
            // The price comes back through the ref argument, so it stays 0 if the call does not
            // set it.
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, needBuyGold, ref price);

            Singleton<GUIItemMallConfirmBox>.instance.SetTitle(string.Format(GameDataDB.StrID(103), ""));

            switch (m_CombatData.combatMode)
            {
                case ENUM_CombatSysType.ENUM_CombatSys_Pve:                    
                    // The same confirmation string is used for all modes. Only the final argument
                    // changes: the PvE stage name, the defender's name or the event name.
                    Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(2008),
                        needBuyGold, GameDataDB.StrID(901), price,  // "#需要購買<use><use_white>金幣</use_white>，花費<price><pirce_lime>鑽石</pirce_lime>。\n是否購買並開始戰鬥?",
                        GameDataDB.StrID(903), m_PVETemplete.Name_CH)); // "<species_lime>挑戰地點：</species_lime><species>"
                    break;
                case ENUM_CombatSysType.ENUM_CombatSys_Pvp:                    
                    Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(2008),
                        needBuyGold, GameDataDB.StrID(901), price, // "#需要購買<use><use_white>金幣</use_white>，花費<price><pirce_lime>鑽石</pirce_lime>。\n是否購買並開始戰鬥?",
                        GameDataDB.StrID(903), Project2App.instance.combatManager.DefenseSideRoleData.baseRoleData.roleName)); // "<species_lime>挑戰地點：</species_lime><species>"                    
                    break;
                case ENUM_CombatSysType.ENUM_CombatSys_Event:
                    Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(2008),
                        needBuyGold, GameDataDB.StrID(901), price,  // "#需要購買<use><use_white>金幣</use_white>，花費<price><pirce_lime>鑽石</pirce_lime>。\n是否購買並開始戰鬥?",
                        GameDataDB.StrID(903), m_EventTemplete.Name_CH)); // "<species_lime>挑戰地點：</species_lime><species>"
                    break;
                default:
                    break;
            }            

            Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnBuyGoldThenAttackConfirmOKClick);
            Singleton<GUIItemMallConfirmBox>.instance.SetExitButtonOnClick(OnBuyGoldThenAttackConfirmCancelClick);
            // The purchase box is told the currency and price so it can show the cost. Its OK and
            // exit callbacks were set just above.
            Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, price);
        }
    }

    /// <summary>
    /// The fee and shortfall are worked out again at click time rather than carried over from the
    /// dialog, so the purchase matches the player's gold as it is now.
    /// </summary>
    private void OnBuyGoldThenAttackConfirmOKClick(tk2dUIItem uiItem)
    {
        // 計算所需金額
        int preparePrice = 0;
        if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Pve)
            preparePrice = CombatManager.CalPrepareCombatFee(true);
        else
            preparePrice = CombatManager.CalPrepareCombatFee(false);

        // 計算需購買的金額
        int needBuyGold = preparePrice - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
        int price = 0;
        C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, needBuyGold, ref price);

        // 檢查是否足夠消耗目標幣別
        int needBuyItemMallPoint = price; //需購買之目標幣別，這裡指的是鑽石
        // A price of 0 skips the balance check. Otherwise, if the player has fewer premium points
        // than the price, the dialog sends them to the store and no combat request is sent.
        if (needBuyItemMallPoint > 0 && Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < needBuyItemMallPoint)
        {
            // 鑽石不足，至IAP購買
            Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144))); // "@#00001アイテム購入"
            Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419))); // "@#00233ショッピングポイントが足りません。ショッピングポイントの購入画面へ移動します。"
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
            Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();            
        }
        else
        {
            // These requests match NotifyServerBeginCombat, mode for mode. The server is expected
            // to settle the gold purchase along with the start.
            switch (m_CombatData.combatMode)
            {
                case ENUM_CombatSysType.ENUM_CombatSys_Pve:                    
                    JsonSlot_Pve.StartPveGame(1, m_PVETemplete.GUID, Project2App.instance.combatManager.RivalLastLogoutTime);
                    break;
                case ENUM_CombatSysType.ENUM_CombatSys_Pvp:                    
                    JsonSlot_Combat.PrepareCombat(1, m_CombatData.mode, m_CombatData.rivalPos, m_CombatData.defRoleDBID, m_CombatData.combatDBID, Project2App.instance.combatManager.RivalLastLogoutTime);
                    break;
                case ENUM_CombatSysType.ENUM_CombatSys_Event:
                    JsonSlot_Event.PrepareEventGame(1, Project2App.instance.roleSystem.GetRoleData().tempRoleData.eventPos, 0);
                    break;
                default:
                    break;
            }
        }
    }

    private void OnBuyGoldThenAttackConfirmCancelClick(tk2dUIItem uiItem)
    {
        // Every cancel path in the pre-battle chain ends here, which gives the player back the
        // fight button that OnFightButtonClick disabled.
        m_FightButton.enabled = true;
    }

    public void OpenPVPPVEMenu() {
        // The menu that opens is whichever of PvP or PvE the game-system data records as last
        // opened. Any other value opens nothing.
        switch (Project2App.GetGameSystemData().GetLastOpenPVPPVE())
        {
            case ENUM_PVPPVEType.PVP:                                
                Singleton<GUIPVP>.instance.CustomOpen(false);
                break;
            case ENUM_PVPPVEType.PVE:                                
                Singleton<GUIPVE>.instance.CustomOpen(false);
                break;
            default:
                break;
        }        
    }

    public void BackToMainState() 
    {
        // Clearing the data first makes Update and the opponent-resource callbacks do nothing
        // during the scene change.
        m_CombatData = null;
        Project2App.instance.TransferToManageScene();    
    }

    //////////// CSM callback

    public void OnBackToMapMenuButtonClick(tk2dUIItem clickedUIItem)
    {        
        // The confirm menu's back button reuses the summary's back path, which exits the combat
        // and returns to a menu.
        OnCSMBackToMapMenuButtonClick(null);
    }
    
    //////////// state
    public void Initialize () {        
        // Per-combat flags are reset before anything else, so a HUD reused for a later combat does
        // not carry over a chest wait, bonuses or a rank-up.
        m_CancelGodPowerID = ENUM_GodPowerID.ENUM_GodPowerID_Null;        
        m_IsWaitForBoxOpen = false;
        m_GotedBonusGold = 0;
        m_GotedBonusSP = 0;
        m_HaveMercenary = false;
        m_NewPvpLv = 0;
        m_NewPvpPoint = 0;

        /////////////battle confirm menu        
        m_CombatData = Project2App.instance.combatManager.GetCombatData();
        // Without combat data the method stops here and leaves every panel as the scene placed it.
        if (m_CombatData == null)
            return;
        switch (m_CombatData.combatMode)
        {
            case ENUM_CombatSysType.ENUM_CombatSys_Pve:
                m_PVETemplete = GameDataDB.PveDB.GetData(m_CombatData.pveGuid);
                break;
            case ENUM_CombatSysType.ENUM_CombatSys_Event:
                // The event template is looked up through the role's event table at the slot the
                // player chose.
                m_EventTemplete = GameDataDB.EventDB.GetData(Project2App.instance.roleSystem.GetRoleData().eventData.tmpID[Project2App.instance.roleSystem.GetRoleData().tempRoleData.eventPos]);
                break;
            default:
                break;
        }
        // This snapshot is what the HUD spends from during the battle. Later changes to the role
        // data are not read back.
        m_ItemMallPoint = Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint();                

        // The confirm menu exists only in preview, before the player commits to the fight. The
        // buttons wired here are added to the input-eating colliders so the map ignores clicks on
        // them.
        if (m_CombatData.isPreview) {
            m_BattleConfirmMenu.SetActive(true);

            // 出征
            m_FightButton.OnClickUIItem += OnFightButtonClick;
            m_EatInputColliders.Add(m_FightButton.GetComponent<BoxCollider>());

            if (m_CombatData.mode != ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice)
            {
                int preparePrice = 0;
                if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Pve)
                    preparePrice = CombatManager.CalPrepareCombatFee(true);
                else
                    preparePrice = CombatManager.CalPrepareCombatFee(false);
                // The fee is shown with thousands separators and no decimals, for example 12000 as
                // "12,000".
                m_FightCostText.text = string.Format("{0:N0}", preparePrice);

                // The fee turns plain red when the player cannot afford it. The vertex gradient is
                // switched off first so the flat color shows.
                if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold < preparePrice)
                {
                    m_FightCostText.enableVertexGradient = false;
                    m_FightCostText.color = new Color(1, 0, 0);
                }
                else
                {
                    m_FightCostText.enableVertexGradient = true;
                    m_FightCostText.color = new Color(1, 1, 1);
                }

                m_FightButtonText.text = GameDataDB.StrID(5022); // "出征"
                m_FightButtonText.GetComponent<MitShadowText>().UpdateFont();
            }
            else
            {
                // Practice shows a cost of 1, with the icon of the item whose count the practise
                // ticket panel shows.
                m_FightCostText.text = "1";
                m_FightCostText.enableVertexGradient = true;
                m_FightCostText.color = new Color(1, 1, 1);

                m_FightButtonText.text = GameDataDB.StrID(1028); // "出陣"
                m_FightButtonText.GetComponent<MitShadowText>().UpdateFont();
                m_FightCostIcon.SetSprite("Icon13001");
            }

            m_BackToMapMenuButton.OnClickUIItem += OnBackToMapMenuButtonClick;
            m_BackToMapMenuButtonText.text = GameDataDB.StrID(5023); // "戻る";
            m_EatInputColliders.Add(m_BackToMapMenuButton.GetComponent<BoxCollider>());
        }
        else {
            m_BattleConfirmMenu.SetActive(false);
        }
        
        // The confirm countdown panel appears only for a live, non-preview, non-replay combat. Its
        // caption is set here and BeginBattleConfirm fills in the time.
        if (m_CombatData.isPreview || Project2App.instance.combatManager.IsReplayMode)
        {
            m_BattleConfirmTimerPanel.SetActive(false);
        }
        else {
            m_BattleConfirmTimerPanel.SetActive(true);            
            m_BattleConfirmTimerCaption.text = GameDataDB.StrID(5021); // "開戦まで";
        }

        if (m_CombatData.isPreview && m_CombatData.mode == ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice)
        {
            m_PractiseTicketPanel.SetActive(true);
            // The ticket count comes from the player's stack of item 13001, shown as "x" followed
            // by the count.
            S_ItemData itemData = Project2App.instance.roleSystem.GetRoleData().GetItemData_ByItemDBFID(13001);
            m_PractiseTicketNumberText.text = "x" + itemData.count.ToString();
        }            
        else
            m_PractiseTicketPanel.SetActive(false);

        //////////// opponentInfoMenu                    
        switch (m_CombatData.combatMode) {
            case ENUM_CombatSysType.ENUM_CombatSys_Pve:                
                m_OpponentBaseDataMenu.gameObject.SetActive(false);
                m_PVEOpponentBaseDataMenu.gameObject.SetActive(true);
                m_EventOpponentBaseDataMenu.gameObject.SetActive(false);

                string pveName = m_PVETemplete.Name_CH;
                // Only the text before the first "@" in the stage name is shown. Example:
                // "Forest@2" displays as "Forest". A name with no "@" is shown whole.
                int pveEndIndex = pveName.IndexOf("@");
                if (pveEndIndex >= 0)                
                    pveName = pveName.Substring(0, pveEndIndex);

                m_PVEOpponentNameText.text = pveName;
                m_PVEOpponentPhoto.gameObject.SetActive(true);                
                // The head sprite is chosen by tens of the stage id. Example: pveGuid 23 gives 23
                // / 10 + 1 = 3, so "Head_Pve3".
                m_PVEOpponentPhoto.SetSprite("Head_Pve" + (m_CombatData.pveGuid / 10 + 1).ToString());
                if (m_CombatData.isPreview)                
                    m_PVEOpponentBaseDataMenu.dimensions = new Vector2(m_PVEOpponentBaseDataMenu.dimensions.x, m_PVEOpponentBaseDataMenu.dimensions.y - 43);                    
                
                break;
            case ENUM_CombatSysType.ENUM_CombatSys_Pvp:  
                // The opening battle hides all opponent panels and offers the skip button instead,
                // with the save-back button outside development builds.
                if (m_CombatData.state != ENUM_CombatState.ENUM_CombatState_OpenningBattle)
                {
                    m_OpponentBaseDataMenu.gameObject.SetActive(true);
                    m_PVEOpponentBaseDataMenu.gameObject.SetActive(false);
                    m_EventOpponentBaseDataMenu.gameObject.SetActive(false);

                    m_OpponentNameText.text = Project2App.instance.combatManager.DefenseSideRoleData.baseRoleData.roleName;
                    m_OpponentNameText.GetComponent<MitShadowText>().UpdateFont();
                    m_OpponentPhoto.gameObject.SetActive(true);
                    
                    // The opponent photo is keyed by the real open id taken from the defender's
                    // account data.
                    m_OpponentPhoto.SetFacebookID(Mit2DUtility.GetRealOpenID(Project2App.instance.combatManager.DefenseSideRoleData.accountData.openID));
                    m_OpponentLVText.text = "<sub>Lv </sub>" + Project2App.instance.combatManager.DefenseSideRoleData.baseRoleData.gameLv.ToString();

                    // A defender in a guild shows the guild name and flag from the combat data.
                    // Otherwise both are hidden.
                    if (Project2App.instance.combatManager.DefenseSideRoleData.baseRoleData.guildDBID > 0)
                    {
                        m_OpponentGuildNameText.text = m_CombatData.defGName;
                        m_OpponentGuildFlag.SetFlag(m_CombatData.defGIcon1, m_CombatData.defGIcon2, m_CombatData.defGIcon3);                                  
                    }
                    else
                    {
                        m_OpponentGuildFlag.gameObject.SetActive(false);
                        m_OpponentGuildNameText.gameObject.SetActive(false);
                    }

                    m_OpponentPVPPointText.text = string.Format("{0:N0}", Project2App.instance.combatManager.DefenseSideRoleData.baseRoleData.pvpExp);
                    m_OpponentPVPPointIcon.SetSpriteByExp(Project2App.instance.combatManager.DefenseSideRoleData.baseRoleData.pvpExp);
                    // The height changes add up: preview removes 43 and replay removes 73.
                    // Practice then sets the height to a fixed 180, which overrides both.
                    if (m_CombatData.isPreview)
                    {
                        m_OpponentBaseDataMenu.dimensions = new Vector2(m_OpponentBaseDataMenu.dimensions.x, m_OpponentBaseDataMenu.dimensions.y - 43);                        
                    }
                    if (Project2App.instance.combatManager.IsReplayMode)
                    {
                        m_OpponentBaseDataMenu.dimensions = new Vector2(m_OpponentBaseDataMenu.dimensions.x, m_OpponentBaseDataMenu.dimensions.y - 73);
                    }
                    if (m_CombatData.mode == ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice)
                    {
                        m_OpponentBaseDataMenu.dimensions = new Vector2(m_OpponentBaseDataMenu.dimensions.x, 180);
                    }
                }
                else
                {
                    m_OpponentBaseDataMenu.gameObject.SetActive(false);
                    m_PVEOpponentBaseDataMenu.gameObject.SetActive(false);
                    m_EventOpponentBaseDataMenu.gameObject.SetActive(false);

                    // The save-back button appears only outside development builds.
                    if (Project2App.instance.GameVersion != ENUM_GameVersion.GameVersion_Development)
                    {
                        // 由開場戰鬥取回進度
                        m_GetSaveBackButton.gameObject.SetActive(true);
                        m_GetSaveBackButton.OnClickUIItem += OnGetSaveBackButtonClick;
                        m_GetSaveBackText.text = GameDataDB.StrID(1821);
                    }

                    m_SkipOpenningBattleButton.gameObject.SetActive(true);                    
                    m_SkipOpenningBattleButton.OnClickUIItem += OnSkipOpenningBattleButtonClick;
                    m_SkipOpenningBattleText.text = GameDataDB.StrID(5028); // "略過"
                }
                break;
            case ENUM_CombatSysType.ENUM_CombatSys_Event:                
                m_OpponentBaseDataMenu.gameObject.SetActive(false);
                m_PVEOpponentBaseDataMenu.gameObject.SetActive(false);
                m_EventOpponentBaseDataMenu.gameObject.SetActive(true);

                int hardLv = 1;
                int eventPos = Project2App.instance.roleSystem.GetRoleData().tempRoleData.eventPos;
                // Event difficulty shown is stored progress plus one, and a negative progress
                // shows as 1. Example: progress 2 displays as "3/Max", progress -1 as "1/Max".
                int defaultHardLv = Project2App.instance.roleSystem.GetRoleData().eventData.progress[eventPos];
                if (defaultHardLv < 0)
                    hardLv = 1;
                else
                    hardLv = defaultHardLv + 1;

                m_EventOpponentNameText.text = m_EventTemplete.Name_CH + " " + hardLv.ToString() + "/" + m_EventTemplete.MaxHardLv.ToString();
                m_EventOpponentPhoto.gameObject.SetActive(true);
                // The event head sprite is chosen by tens of the event id. Example: GUID 47 gives
                // "Head_Event5".
                m_EventOpponentPhoto.SetSprite("Head_Event" + (m_EventTemplete.GUID / 10 + 1).ToString());

                if (m_CombatData.isPreview)
                    m_EventOpponentBaseDataMenu.dimensions = new Vector2(m_EventOpponentBaseDataMenu.dimensions.x, m_EventOpponentBaseDataMenu.dimensions.y - 30);              
                                
                break;
            default:
                break;
        }

        // 開戰前隱藏人口數
        if (m_CombatData.mode != ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice && 
            m_CombatData.state != ENUM_CombatState.ENUM_CombatState_OpenningBattle)
        {
            // The opponent's resources start as full bars. UpdateOpponentGoldNumber and
            // UpdateOpponentSPNumber then tween the numbers down, with each bar as the current
            // value over the starting value.
            m_OpponentResourceDataMenu.SetActive(true);
            m_OpponentGoldNumberText.text = string.Format("{0:N0}", m_CombatData.resGold);
            m_OpponentGoldProgressBar.Value = 1;
            m_OpponentSPNumberText.text = string.Format("{0:N0}", m_CombatData.resSP);
            m_OpponentSPProgressBar.Value = 1;
        }
        else        
            m_OpponentResourceDataMenu.SetActive(false);            
        

        // The treasure box counter appears only in a real live battle. It starts at "x0", a format
        // ShowTreasureIconEffect relies on when it parses the count back.
        if (m_CombatData.isPreview || m_CombatData.mode == ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice ||
            Project2App.instance.combatManager.IsReplayMode || m_CombatData.state == ENUM_CombatState.ENUM_CombatState_OpenningBattle)
        {
            m_TreasureBoxPanel.SetActive(false);
        }
        else {
            m_TreasureBoxPanel.SetActive(true);
            m_TreasureBoxNumberText.text = "x" + "0";
        }
                 
        // The PvP point preview is hidden for events, replays and practice.
        if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Event || 
            Project2App.instance.combatManager.IsReplayMode || 
            m_CombatData.mode == ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice) {
            m_PVPPointInfoPanel.SetActive(false);
        }
        else {
            m_PVPPointInfoPanel.SetActive(true);
            m_PVPPointIcon.SetSpriteByExp(Project2App.instance.combatManager.OffenseSideRoleData.baseRoleData.pvpExp);            
            // The green gradient marks a positive gain. The grey gradient replaces it when the
            // preview is +0.
            m_WinPointText.colorGradient = new VertexGradient(new Color32(162,255,93,255), new Color32(162,255,93,255), new Color32(67,151,0,255), new Color32(67,151,0,255));            
            switch (m_CombatData.combatMode) 
            {
                case ENUM_CombatSysType.ENUM_CombatSys_Pve:                    
                    // A PvE stage with a score above 0 earns no further points, so the preview is
                    // +0 in grey.
                    if (Project2App.instance.combatManager.PveLevelData.score > 0)
                    {
                        m_WinPointText.text = "+0";
                        m_WinPointText.colorGradient = new VertexGradient(new Color32(255, 255, 255, 255), new Color32(255, 255, 255, 255), new Color32(157, 157, 157, 255), new Color32(157, 157, 157, 255));
                    }
                    else
                    {
                        // A first PvE clear earns 1 plus half the stage difficulty, truncated.
                        // Example: difficulty 5 gives 1 + 2 = 3, shown as "+3".
                        int pvpExp = 1 + (int)(Project2App.instance.combatManager.OffenseSideRoleData.GetPveHardLv(m_PVETemplete.GUID) * (float)0.5);
                        m_WinPointText.text = "+" + pvpExp.ToString();
                    }
                    break;
                case ENUM_CombatSysType.ENUM_CombatSys_Pvp:
                    int pvpExp1 = 0;
                    int pvpExp2 = 0;
                    // The PvP preview asks for the gain from a 3-star, 100 percent win against the
                    // defender's points. Only the first output is shown.
                    Project2App.instance.combatManager.CalPvpExp(3, 100, Project2App.instance.combatManager.OffenseSideRoleData.baseRoleData.pvpExp,
                        Project2App.instance.combatManager.DefenseSideRoleData.baseRoleData.pvpExp, ref pvpExp1, ref pvpExp2);
                    m_WinPointText.text = "+" + pvpExp1.ToString();                    
                    break;
                default:
                    break;
            }            

            if (m_CombatData.isPreview)
                m_PVPPointInfoPanel.transform.position = new Vector3(m_PVPPointInfoPanel.transform.position.x, m_PVPPointInfoPanel.transform.position.y + 43, m_PVPPointInfoPanel.transform.position.z);
        }
        m_PlayerItemMallNumberText.text = string.Format("{0:N0}", m_ItemMallPoint);
               
	 
        /////////// combat time menu
        if (m_CombatData.isPreview || Project2App.instance.combatManager.IsReplayMode) {
            m_EndBattleButton.gameObject.SetActive(false);
        }
        else {
            m_EndBattleButton.gameObject.SetActive(true);
            m_EndBattleButton.OnClickUIItem += OnEndBattleButtonClick;
            m_EatInputColliders.Add(m_EndBattleButton.GetComponent<BoxCollider>());
            m_EndBattleText.text = GameDataDB.StrID(5002); // "戦闘結果を見る"
            m_EndBattleText.GetComponent<MitShadowText>().UpdateFont();

            if (m_CombatData.mode == ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice)
            {
                m_EndBattleButton.transform.localPosition = new Vector3(
                    m_EndBattleButton.transform.localPosition.x,
                    -185,
                    m_EndBattleButton.transform.localPosition.z);
            }
            if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Event)
            {
                m_EndBattleButton.transform.localPosition = new Vector3(
                    m_EndBattleButton.transform.localPosition.x,
                    -300,
                    m_EndBattleButton.transform.localPosition.z);
            }
        }
 
        /////////////star menu
        if (Project2App.instance.combatManager.IsReplayMode) {
            m_StarMenu.SetActive(false);
            if(m_CombatData.state != ENUM_CombatState.ENUM_CombatState_OpenningBattle)
            {
                m_ReplayStarMenu.SetActive(true);
                m_ReplayStarPic[0].SetSprite("Pic_1StarEmpty_Medium");
                m_ReplayStarPic[1].SetSprite("Pic_1StarEmpty_Medium");
                m_ReplayStarPic[2].SetSprite("Pic_1StarEmpty_Medium");
                m_ReplayGotedPercentText.text = "0%";
            }
            else
                m_ReplayStarMenu.SetActive(false);
        }
        else {
            m_ReplayStarMenu.SetActive(false);
            if (m_CombatData.isPreview)
                m_StarMenu.SetActive(false);
            else {
                m_StarMenu.SetActive(true);
                for (int i = 0; i < m_StarPic.Length; i++) {
                    m_StarPic[i].SetSprite("Pic_1StarEmpty_Medium");
                    m_StarEffect[i].SetActive(false);
                }
                m_GotedPercentText.text = "0%";
                Vector3 vec = m_GotedPercentText.transform.localScale;
                // This sets the resting scale of 1 by 1.1 that ScalePercentTextDown returns the
                // text to after each pulse.
                vec.x = 1;
                vec.y = 1.1f;
                m_GotedPercentText.transform.localScale = vec;
                m_PlayingPercentTextEffect = false;
            }
        }

        ////////////// time menu
        m_CountDownTimerMenu.SetActive(true);
        m_TimerText.text = string.Empty;

        if (Project2App.instance.combatManager.IsReplayMode) {
            // The replay length is the last key's time rounded down plus one. Example: a last key
            // at 83.4 s gives 84 s, shown by TimeSpanToString.
            m_ReplayTotalTime = Mathf.FloorToInt(Project2App.instance.combatManager.ReplayData.replayKeyData[Project2App.instance.combatManager.ReplayData.replayKeyData.Count - 1].time) + 1;
            TimeSpan timeSpan = new TimeSpan(0, 0, m_ReplayTotalTime);
            m_TimerText.text = Mit2DUtility.TimeSpanToString(timeSpan);
        }
        else {
            // A live battle starts the clock at the combat's maximum time. UpdateTimer then counts
            // down from it.
            TimeSpan timeSpan = new TimeSpan(0, 0, Project2App.instance.combatManager.GetCombatMaxTime());
            m_TimerText.text = Mit2DUtility.TimeSpanToString(timeSpan);
        }

        ////////// barrack menu
        if (m_CombatData.isPreview || (Project2App.instance.combatManager.IsReplayMode && m_CombatData.state != ENUM_CombatState.ENUM_CombatState_OpenningBattle)) {
            m_BarrackMenu.SetActive(false);
        }
        else {
            // Fresh lists are made before OpenBarrackMenu fills them, so rows from an earlier call
            // are not kept.
            m_BarrackSubMenus = new List<UIItemBarrackSubMenu>();
            m_BarrackTabs = new List<UIItemBarrackTab>();
            OpenBarrackMenu();
        }
            
        ////////// troops progress bar
        if (m_CombatData.isPreview)            
            m_EnergyBar.gameObject.SetActive(false);            
        else {
            // Every 3 energy points fill one dispatch. Example: 7 initial energy shows "x2" and a
            // bar one third full.
            int initEngergy = Project2App.instance.roleSystem.GetRoleData().GetCombatInitialEnergy();                
            m_EnergyBar.gameObject.SetActive(true);
            m_EnergyBar.Value = (initEngergy % 3) / (float)3.0;
            m_EnergyText.text = "<sub>x</sub>" + (initEngergy / 3).ToString();
        }

        //////////////battle message
        m_BattleMessageMenu.SetActive(false);
        m_BattleMessageText.text = string.Empty;

        ////////////// combat summary menu
        m_CombatSummaryMenu.SetActive(false);
        for (int i = 0; i < m_CSMStarIcon.Length; i++)
            m_CSMStarIcon[i].gameObject.SetActive(false);
        for (int i = 0; i < m_CSMEmptyStarIcon.Length; i++)
            m_CSMEmptyStarIcon[i].gameObject.SetActive(true);
        for (int i = 0; i < m_CSMEmptyStarIcon.Length; i++)
            m_CSMStarIconEffect[i].gameObject.SetActive(false);
        for (int i = 0; i < m_SummaryBgEffect.Length; i++)
            m_SummaryBgEffect[i].SetActive(false);
        // The player's PvP points are written unformatted so ShowCombatSummaryMenu can parse them
        // back with Convert.ToInt32.
        m_CSMPVPPointText.text = Project2App.instance.combatManager.OffenseSideRoleData.baseRoleData.pvpExp.ToString();
        m_CSMGotGoldNumberText.text = string.Empty;
        m_CSMGotBonusGoldNumberText.text = string.Empty;
        m_CSMGotSPNumberText.text = string.Empty;
        m_CSMGotBonusSPNumberText.text = string.Empty;

        for (int i = 0; i < 3; i++)
        {
            m_CSMBonusIcon[i].gameObject.SetActive(true);
            m_CSMBonusNumberText[i].text = string.Empty;
            m_CSMTreasureBoxItemEffect[i].gameObject.SetActive(false);
        }

        // The summary list's scroll area calls the list's own scroll handler.
        m_CSMSandTroopsList.m_ScrollableArea.OnScroll += m_CSMSandTroopsList.OnScroll;
        m_CSMSandTroopsCaption.text = GameDataDB.StrID(5104); // "戦場の倍率"
        // Removing the handler before adding it keeps exactly one subscription even if Initialize
        // runs again on the same HUD.
        m_CSMReplayButton.OnClickUIItem -= OnCSMReplayButtonClick;
        m_CSMReplayButton.OnClickUIItem += OnCSMReplayButtonClick;
        m_CSMReplayButtonText.text = GameDataDB.StrID(5101); // "リプレイ"
        // Both summary buttons stay disabled until EnableCSMButton runs at the end of the summary
        // animations.
        m_CSMReplayButton.enabled = false;
        m_CSMBackToMapMenuButton.OnClickUIItem -= OnCSMBackToMapMenuButtonClick;
        m_CSMBackToMapMenuButton.OnClickUIItem += OnCSMBackToMapMenuButtonClick;
        m_CSMBackToMapMenuButtonText.text = GameDataDB.StrID(5102); // "戻る"
        m_CSMBackToMapMenuButton.enabled = false;

        m_ReplaySummaryMenu.SetActive(false);

        for (int i = 0; i < m_RSMStarIcon.Length; i++)
            m_RSMStarIcon[i].gameObject.SetActive(false);
        for (int i = 0; i < m_RSMEmptyStarIcon.Length; i++)
            m_RSMEmptyStarIcon[i].gameObject.SetActive(true);
        m_RSMReplayButton.OnClickUIItem -= OnCSMReplayButtonClick;
        m_RSMReplayButton.OnClickUIItem += OnCSMReplayButtonClick;
        m_RSMReplayButtonText.text = GameDataDB.StrID(5101); // "リプレイ"
        m_RSMBackToMapMenuButton.OnClickUIItem -= OnRSMReturnButtonClick;
        m_RSMBackToMapMenuButton.OnClickUIItem += OnRSMReturnButtonClick;
        m_RSMBackToMapMenuButtonText.text = GameDataDB.StrID(5102); // "戻る"
        

        //////////////god power ui
        CreateGodPowerButton();

        if (!m_CombatData.isPreview)
        {
            // In a live or replayed battle every built skill button is enabled, and buttons with
            // no uses left show their purchase button.
            EnableGodPowerButton();
            UpdateGodPowerButton();
        }
  
        m_GodPowerCancelArea.gameObject.SetActive(false);
        m_GodPowerCancelAreaText.text = GameDataDB.StrID(5013); // "キャンセル"

        ///////////// tactical ui
        if (m_CombatData.isPreview || (Project2App.instance.combatManager.IsReplayMode && m_CombatData.state != ENUM_CombatState.ENUM_CombatState_OpenningBattle))
        {
            m_TacticalButtonMenu.SetActive(false);
        }
        else {
            m_TacticalButtonMenu.SetActive(true);

            // Each tactical button wraps child objects found by fixed paths under the menu. A
            // renamed child makes Find return null and the setup fails.
            m_TargetingTacticalButton = new UIItemTacticalButton();
            m_TargetingTacticalButton.button = m_TacticalButtonMenu.transform.Find("TargetingTacticalButton/Button").gameObject.GetComponent<tk2dUIItem>();
            m_TargetingTacticalButton.button.OnClickUIItem += OnTargetingTacticalButtonClick;

            m_TargetingTacticalButton.disableGraphic = m_TacticalButtonMenu.transform.Find("TargetingTacticalButton/DisableGraphic").gameObject;
            m_TargetingTacticalButton.disableGraphic.SetActive(false);
            m_TargetingTacticalButton.buttonIcon = m_TacticalButtonMenu.transform.Find("TargetingTacticalButton/Button/ButtonGraphic/Icon").gameObject.GetComponent<tk2dSprite>();
            m_TargetingTacticalButton.buttonIcon.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            m_TargetingTacticalButton.caption = m_TacticalButtonMenu.transform.Find("TargetingTacticalButton/Button/ButtonGraphic/Caption").gameObject.GetComponent<TextMesh>();
            m_TargetingTacticalButton.caption.text = GameDataDB.StrID(5003); //"ゴッドレイ"
            m_TargetingTacticalButton.colddownProgressBar = m_TacticalButtonMenu.transform.Find("TargetingTacticalButton/ColddownProgressBar").gameObject.GetComponent<tk2dUIProgressBar>();
            m_TargetingTacticalButton.colddownProgressBar.Value = 0.0f;
            m_TargetingTacticalButton.colddownProgressBar.gameObject.SetActive(false);
            m_TargetingTacticalButton.messageObject = m_TacticalButtonMenu.transform.Find("TargetingTacticalButton/MessagePanel").gameObject;
            m_TargetingTacticalButton.messageObject.SetActive(false);
            m_TargetingTacticalButton.message = m_TacticalButtonMenu.transform.Find("TargetingTacticalButton/MessagePanel/Message").gameObject.GetComponent<TextMesh>();
            m_TargetingTacticalButton.message.text = GameDataDB.StrID(5005); // "魔王軍已方位"
            m_TargetingTacticalButton.castingTime = 0;
            m_TargetingTacticalButton.highlightMask = m_TacticalButtonMenu.transform.Find("TargetingTacticalButton/HightLightMask").gameObject;
            m_TargetingTacticalButton.highlightMask.SetActive(false);

            // In the opening battle the targeting button is built but disabled.
            if (m_CombatData.state == ENUM_CombatState.ENUM_CombatState_OpenningBattle)
            {
                m_TargetingTacticalButton.button.enabled = false;
            }

            m_AdvanceTacticalButton = new UIItemTacticalButton();
            m_AdvanceTacticalButton.button = m_TacticalButtonMenu.transform.Find("AdvanceTacticalButton/Button").gameObject.GetComponent<tk2dUIItem>();
            m_AdvanceTacticalButton.button.OnClickUIItem += OnAdvanceTacticalButtonClick;

            m_AdvanceTacticalButton.disableGraphic = m_TacticalButtonMenu.transform.Find("AdvanceTacticalButton/DisableGraphic").gameObject;
            // The advance button starts dimmed and disabled. It becomes usable only through the
            // cooldown in UpdateAdvanceTacticalProgressBar, a cancel, or its tutorial.
            m_AdvanceTacticalButton.disableGraphic.SetActive(true);
            m_AdvanceTacticalButton.buttonIcon = m_TacticalButtonMenu.transform.Find("AdvanceTacticalButton/Button/ButtonGraphic/Icon").gameObject.GetComponent<tk2dSprite>();
            m_AdvanceTacticalButton.buttonIcon.color = new Color(1.0f, 1.0f, 1.0f, 0.66f);
            m_AdvanceTacticalButton.caption = m_TacticalButtonMenu.transform.Find("AdvanceTacticalButton/Button/ButtonGraphic/Caption").gameObject.GetComponent<TextMesh>();
            m_AdvanceTacticalButton.caption.text = GameDataDB.StrID(5004); //"アドバンス"
            m_AdvanceTacticalButton.colddownProgressBar = m_TacticalButtonMenu.transform.Find("AdvanceTacticalButton/ColddownProgressBar").gameObject.GetComponent<tk2dUIProgressBar>();
            m_AdvanceTacticalButton.colddownProgressBar.Value = 0.0f;
            m_AdvanceTacticalButton.colddownProgressBar.gameObject.SetActive(false);
            m_AdvanceTacticalButton.messageObject = m_TacticalButtonMenu.transform.Find("AdvanceTacticalButton/MessagePanel").gameObject;
            m_AdvanceTacticalButton.messageObject.SetActive(false);
            m_AdvanceTacticalButton.message = m_TacticalButtonMenu.transform.Find("AdvanceTacticalButton/MessagePanel/Message").gameObject.GetComponent<TextMesh>();
            m_AdvanceTacticalButton.message.text = GameDataDB.StrID(5005); // "魔王軍已方位"
            m_AdvanceTacticalButton.castingTime = 0;
            m_AdvanceTacticalButton.button.enabled = false;
            m_AdvanceTacticalButton.highlightMask = m_TacticalButtonMenu.transform.Find("AdvanceTacticalButton/HightLightMask").gameObject;
            m_AdvanceTacticalButton.highlightMask.SetActive(false);

            if (m_CombatData.state == ENUM_CombatState.ENUM_CombatState_OpenningBattle)
            {
                m_AdvanceTacticalButton.button.enabled = false;
            }
        }

        m_TraningModeText.text = GameDataDB.StrID(5027); // "会話中はゲームスピードが低下します"
        m_TraningModeText.GetComponent<MitOutlineText>().UpdateFont();
        // When the combat uses the PvE barrack outside a replay, the notice panel slides to x -160
        // over 2.5 s.
        if (Project2App.instance.combatManager.UsePveBarrackFlag && !Project2App.instance.combatManager.IsReplayMode)
            m_TraningModeText.transform.parent.transform.DOLocalMoveX(-160, 2.5f);

        // Exit and speed buttons are added only for a normal replay. The speed label starts at
        // "1X" to match the cycle in OnReplaySpeedUpButtonClick.
        if (Project2App.instance.combatManager.IsReplayMode && m_CombatData.state != ENUM_CombatState.ENUM_CombatState_OpenningBattle) {
            m_ExitReplayButton.gameObject.SetActive(true);
            m_ExitReplayButton.OnClickUIItem += OnExitReplayButtonClick;
            m_EatInputColliders.Add(m_ExitReplayButton.GetComponent<BoxCollider>());
            m_ExitReplayButtonText.text = GameDataDB.StrID(5023); // "戻る"

            m_ReplaySpeedUpButton.gameObject.SetActive(true);
            m_ReplaySpeedUpButton.OnClickUIItem += OnReplaySpeedUpButtonClick;
            m_EatInputColliders.Add(m_ReplaySpeedUpButton.GetComponent<BoxCollider>());            
            m_ReplaySpeedUpButtonText.text = "1X";
            m_ReplaySpeedUpButtonText.GetComponent<MitShadowText>().UpdateFont();
        }
        else {
            m_ExitReplayButton.gameObject.SetActive(false);
            m_ReplaySpeedUpButton.gameObject.SetActive(false);
        }

        //測試版下顯示回合在時分秒
        if (Project2App.instance.GameVersion == ENUM_GameVersion.GameVersion_Development)
            m_ReplayTimerText.gameObject.SetActive(true);
        else        
            m_ReplayTimerText.gameObject.SetActive(false);
        
        
        // 鎖住操作滑鼠mask
        tk2dSprite transferMaskSprite = m_TransferMask.GetComponent<tk2dSprite>();
        // The transfer mask is scaled to the GUI camera's screen size divided by the sprite's
        // size, times 1.05. It overfills the screen by 5 percent, so no edge shows.
        transferMaskSprite.scale = new Vector3(((float)Project2App.instance.mit2DSystem.GetGUICamera().ScreenExtents.width / transferMaskSprite.GetCurrentSpriteDef().GetBounds().size.x) * 1.05f,
            ((float)Project2App.instance.mit2DSystem.GetGUICamera().ScreenExtents.height / transferMaskSprite.GetCurrentSpriteDef().GetBounds().size.y) * 1.05f, 1);
        m_TransferMask.SetActive(false);
        // 開戰前之黑幕
        tk2dSprite mapMaskSprite = m_MapMask.GetComponent<tk2dSprite>();
        // The map mask uses the same scaling with a 10 percent margin. It starts visible before
        // the battle begins.
        mapMaskSprite.scale = new Vector3(((float)Project2App.instance.mit2DSystem.GetGUICamera().ScreenExtents.width / mapMaskSprite.GetCurrentSpriteDef().GetBounds().size.x) * 1.1f,
            ((float)Project2App.instance.mit2DSystem.GetGUICamera().ScreenExtents.height / mapMaskSprite.GetCurrentSpriteDef().GetBounds().size.y) * 1.1f, 1);
        m_MapMask.SetActive(true);

        // 鎖住鼠標觸碰collider
        BoxCollider inputMaskColl = m_InputMaskCollider.GetComponent<BoxCollider>();
        // The input mask collider covers the whole UI screen.
        inputMaskColl.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1);
        
        //////////////開場設置
        if (!m_CombatData.isPreview && !Project2App.instance.combatManager.IsReplayMode)
        {
            switch (m_CombatData.combatMode)
            {
                case ENUM_CombatSysType.ENUM_CombatSys_Event:
                    int hardLv = 1;
                    int eventPos = Project2App.instance.roleSystem.GetRoleData().tempRoleData.eventPos;
                    int defaultHardLv = Project2App.instance.roleSystem.GetRoleData().eventData.progress[eventPos];
                    if (defaultHardLv < 0)
                        hardLv = 1;
                    else
                        hardLv = defaultHardLv + 1;

                    // The event label uses the English name with the difficulty shown to the
                    // player. Example: progress 0 gives "Name 1/Max".
                    string eventName = m_EventTemplete.Name_EN + " " + hardLv.ToString() + "/" + m_EventTemplete.MaxHardLv.ToString();
                    Dictionary<string, object> eventPage = new Dictionary<string, object>();
                    eventPage.Add("EventID", eventName);
                    Project2App.instance.m_TalkingDataManager.OnEvent("StartEventBattle", eventPage); 

                    break;

                case ENUM_CombatSysType.ENUM_CombatSys_Pvp:                    
                    
                    Dictionary<string, object> pvpPage = new Dictionary<string, object>();
                    // The logged value is the player's level minus the defender's, so a player at
                    // 20 against one at 23 logs -3.
                    pvpPage.Add("LevelDiff", Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gameLv - Project2App.instance.combatManager.DefenseSideRoleData.baseRoleData.gameLv);
                    Project2App.instance.m_TalkingDataManager.OnEvent("StartPvpBattle", pvpPage);

                    break;
            } 
                        
            
        }
         
        if (m_CombatData.state == ENUM_CombatState.ENUM_CombatState_OpenningBattle)
        {                     
            // The story prefab is made inactive and placed under the middle anchor.
            // PrepareStartReplay shows it and StartReplay destroys it.
            m_OpenningBattleStory = Instantiate(Resources.Load("Prefabs/Story/open_story") as GameObject) as GameObject;
            m_OpenningBattleStory.SetActive(false);
            m_OpenningBattleStory.transform.parent = m_MiddleCenterAnchor.transform;
            m_OpenningBattleStory.transform.localPosition = new Vector3(361, -180, 0);
            
            m_OpenningBattleStoryText = new TextMesh[5];
            for (int i = 0; i < m_OpenningBattleStoryText.Length; i++)
            {         
                m_OpenningBattleStoryText[i] = m_OpenningBattleStory.transform.Find("Caption" + i.ToString()).gameObject.GetComponent<TextMesh>();
                // Captions 0 to 4 take string ids 4210 to 4214 in order.
                m_OpenningBattleStoryText[i].text = GameDataDB.StrID(4210 + i);
                m_OpenningBattleStoryText[i].GetComponent<MitOutlineText>().UpdateFont();
            }
        }
        
        //////////////重播設置
        if (Project2App.instance.combatManager.IsReplayMode)                        
            PrepareStartReplay();
        
        /////////////
        if (!m_CombatData.isPreview)
        {
            // The camera stays locked for the PvE stage 1 and 2 guides until they are seen. The
            // tutorial finish handlers mark guides 13 and 36 as played and unlock it.
            if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Pve && m_PVETemplete.GUID == 1 && !Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(13))            
                Project2App.instance.mit2DSystem.LockMainCamera();            

            if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Pve && m_PVETemplete.GUID == 2 && !Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(36))
                Project2App.instance.mit2DSystem.LockMainCamera();
        }
    }
            
    ////////////// utility

    private void UpdateBattleConfirmTimer()
    {
        // The combat manager advances battleConfirmTimer. The label shows what is left of a
        // 60-second window.
        Project2App.instance.combatManager.UpdateBattleConfirmTimer();        
        // Example: a confirm timer at 12.6 leaves 47.4, which rounds to 47 and shows "47s".
        TimeSpan timeSpan = new TimeSpan(0, 0, (int)Math.Round((double)(60.0f - m_CombatData.battleConfirmTimer)));
        m_BattleConfirmTimerText.text = (timeSpan.Seconds.ToString() + "s");
    }

    /// <summary>
    /// This runs once a second from BeginCombat. The combat manager advances combatTimer and the
    /// label shows the time left.
    /// </summary>
    private void UpdateTimer() {        
        if (m_CombatData == null)
            return;
        Project2App.instance.combatManager.UpdateCombatTimer();

        TimeSpan timeSpan;
        if (Project2App.instance.combatManager.IsReplayMode)
            timeSpan = new TimeSpan(0, 0, (int)Math.Round((double)(m_ReplayTotalTime - m_CombatData.combatTimer)));
        else
            timeSpan = new TimeSpan(0, 0, (int)Math.Round((double)(Project2App.instance.combatManager.GetCombatMaxTime() - m_CombatData.combatTimer)));

        m_TimerText.text = Mit2DUtility.TimeSpanToString(timeSpan); // minutes + ":" + seconds;

        // At 30 s or less the timer turns red. Nothing here sets it back.
        if (timeSpan.TotalSeconds <= 30)
            m_TimerText.faceColor = new Color(1, 0, 0);
    }

    /// <summary>
    /// This is called as each star is earned, with starCounter already raised to 1, 2 or 3. Only
    /// the newest star is changed, and values outside 1 to 3 change no star.
    /// </summary>
    public void UpdateStar()
    {
        if (Project2App.instance.combatManager.IsReplayMode && m_CombatData.state != ENUM_CombatState.ENUM_CombatState_OpenningBattle)
        {
            if (m_CombatData.starCounter == 1)
            {
                m_ReplayStarPic[0].SetSprite("Pic_1StarSolid_Medium");
                // The newest replay star is filled in and pops from triple size down to normal
                // over 0.66 s.
                m_ReplayStarPic[0].transform.localScale = new Vector3(3, 3, 1);
                m_ReplayStarPic[0].transform.DOScale(new Vector3(1, 1, 1), 0.66f).SetEase(Ease.OutCubic);
            }
            else if (m_CombatData.starCounter == 2)
            {
                m_ReplayStarPic[1].SetSprite("Pic_1StarSolid_Medium");
                m_ReplayStarPic[1].transform.localScale = new Vector3(3, 3, 1);
                m_ReplayStarPic[1].transform.DOScale(new Vector3(1, 1, 1), 0.66f).SetEase(Ease.OutCubic);
            }
            else if (m_CombatData.starCounter == 3)
            {
                m_ReplayStarPic[2].SetSprite("Pic_1StarSolid_Medium");
                m_ReplayStarPic[2].transform.localScale = new Vector3(3, 3, 1);
                m_ReplayStarPic[2].transform.DOScale(new Vector3(1, 1, 1), 0.66f).SetEase(Ease.OutCubic);
            }
        }
        else {
            // In a live battle the newest star's effect turns on and the percent text pulses.
            if (m_CombatData.starCounter == 1)
            {
                m_StarEffect[0].SetActive(true);
            }
            else if (m_CombatData.starCounter == 2)
            {
                m_StarEffect[1].SetActive(true);
            }
            else if (m_CombatData.starCounter == 3)
            {
                m_StarEffect[2].SetActive(true);
            }
            ScalePercentTextUp();            
        }
    }

    private void ScalePercentTextUp()
    {
        // A pulse only starts when none is running, so rapid calls do not stack tweens.
        if (!m_PlayingPercentTextEffect)
        {
            m_PlayingPercentTextEffect = true;
            // The pulse grows the text to 4 by 4.4 in 0.05 s, then ScalePercentTextDown shrinks it
            // back to 1 by 1.1 in 0.15 s.
            m_GotedPercentText.transform.DOScaleX(4f, 0.05f);
            m_GotedPercentText.transform.DOScaleY(4.4f, 0.05f).OnComplete(ScalePercentTextDown);            
        }
    }

    private void ScalePercentTextDown()
    {        
        m_GotedPercentText.transform.DOScaleX(1.0f, 0.15f);
        // Only the y tween's completion clears the guard. Both tweens have the same length, so x
        // has finished by then.
        m_GotedPercentText.transform.DOScaleY(1.1f, 0.15f).OnComplete(ScalePercentTextEnd);
    }

    private void ScalePercentTextEnd()
    {     
        m_PlayingPercentTextEffect = false;
    }

    /// <summary>
    /// This builds the barrack UI from the chosen side's barrack data. The opening battle and PvE
    /// use the defender's barrack, and other battles use the player's. Normal rows come first, then
    /// tabs, then the optional mercenary row and guild tab.
    /// </summary>
    private void OpenBarrackMenu()
    {        
        int barrackSize = 0;
        // Replays show a fixed 16 slots, which is two rows.
        if (Project2App.instance.combatManager.IsReplayMode)        
            barrackSize = BARRACK_COL_SIZE * 2;        
        else
        {
            if (!Project2App.instance.combatManager.UsePveBarrackFlag)
                barrackSize = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackSize);
            else
                barrackSize = Project2App.instance.combatManager.DefenseSideRoleData.GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackSize);
        }        

        // 找出兵營幾行要出現
        m_BarrackRowSize = 1; // 兵營第0行一定出現
        // The row count is the row of the last occupied slot plus one. Example: 24 slots with the
        // last citizen in slot 17 give 17 / 8 + 1 = 3 rows. Trailing empty rows are dropped.
        for (int i = BARRACK_COL_SIZE; i < barrackSize; i++) //每行以 BARRACK_COL_SIZE 個兵營格子計算
        {
            if (!Project2App.instance.combatManager.UsePveBarrackFlag)
            {
                int citizenGUID = Project2App.instance.combatManager.OffenseSideRoleData.barrackData.citizenGUID[i];
                if (citizenGUID >= 0 && Project2App.instance.combatManager.OffenseSideRoleData.citizenData.ContainsKey(citizenGUID))
                {
                    m_BarrackRowSize = (i / BARRACK_COL_SIZE) + 1;
                }
            }
            else
            {
                int citizenGUID = Project2App.instance.combatManager.DefenseSideRoleData.barrackData.citizenGUID[i];
                if (citizenGUID >= 0 && Project2App.instance.combatManager.DefenseSideRoleData.citizenData.ContainsKey(citizenGUID))
                {
                    m_BarrackRowSize = (i / BARRACK_COL_SIZE) + 1;
                }
            }
        }
        int currentSlot = 0; //記錄目前的兵營格子數

        // 打開兵營選單
        m_BarrackMenu.SetActive(true);

        // 建立兵單行物件
        for (int j = 0; j < m_BarrackRowSize; j++)
        {
            var barrackRow = new UIItemBarrackSubMenu();
            barrackRow.itemObject = Instantiate(m_BarrackSubMenuRefObj) as GameObject;
            StringBuilder itemObjectName = new StringBuilder();
            itemObjectName.Append("BarrackRow");
            itemObjectName.Append(j.ToString());
            barrackRow.itemObject.name = itemObjectName.ToString();
            barrackRow.itemObject.transform.parent = m_BarrackSubMenuRefObj.transform.parent; // "BarrackSubMenu"
            barrackRow.itemObject.transform.localPosition = new Vector3(
                m_BarrackSubMenuRefObj.transform.localPosition.x,
                m_BarrackSubMenuRefObj.transform.localPosition.y,
                m_BarrackSubMenuRefObj.transform.localPosition.z);
            // Only row 0 starts visible, matching tab 0, which starts enabled.
            if (j > 0)
                barrackRow.itemObject.SetActive(false);
            else
                barrackRow.itemObject.SetActive(true);

            // 設置派兵按鈕
            barrackRow.sendRowButton = barrackRow.itemObject.transform.Find("SendRowButton").gameObject.GetComponent<tk2dUIItem>();
            barrackRow.sendRowButton.OnClickUIItem += OnSendRowButtonClick;
            // In the opening battle the send-row buttons are disabled. OpenSendRowButton can
            // enable them later.
            if (m_CombatData.state == ENUM_CombatState.ENUM_CombatState_OpenningBattle)
                barrackRow.sendRowButton.enabled = false;

            // 設置兵營格子
            barrackRow.citizenItems = new List<UIItemBarrackCitizen>();
            GameObject citizenItemRefObj = barrackRow.itemObject.transform.Find("CitizenItem").gameObject;

            for (int i = 0; i < BARRACK_COL_SIZE; i++) // barrack size
            {
                // The last row may be partial. Example: 20 slots give three rows, the third
                // holding slots 16 to 19 only.
                if (currentSlot < barrackSize)
                {
                    var citizenItem = new UIItemBarrackCitizen();
                    citizenItem.itemObject = Instantiate(citizenItemRefObj) as GameObject;
                    citizenItem.itemObject.name = "Slot" + currentSlot.ToString();
                    citizenItem.itemObject.transform.parent = barrackRow.itemObject.transform;
                    // Slots are 94 units apart and named "Slot" plus the overall slot index.
                    // OnCitizenButtonClick parses that name back.
                    citizenItem.itemObject.transform.localPosition = new Vector3(
                        citizenItemRefObj.transform.localPosition.x + i * 94,
                        citizenItemRefObj.transform.localPosition.y,
                        citizenItemRefObj.transform.localPosition.z);
                    citizenItem.citizenButton = citizenItem.itemObject.transform.Find("CitizenButton").gameObject.GetComponent<tk2dUIItem>();
                    citizenItem.citizenButton.OnClickUIItem += OnCitizenButtonClick;
                    citizenItem.buttonBackground = citizenItem.itemObject.transform.Find("CitizenButton/ButtonGraphic").gameObject.GetComponent<tk2dSprite>();
                    citizenItem.disableMask = citizenItem.itemObject.transform.Find("CitizenButton/DisableGraphic").gameObject.GetComponent<tk2dSprite>();
                    citizenItem.portrait = citizenItem.itemObject.transform.Find("CitizenButton/Portrait").gameObject.GetComponent<tk2dSprite>();
                    citizenItem.guidText = citizenItem.itemObject.transform.Find("CitizenButton/GUIDText").gameObject.GetComponent<TextMeshPro>();
                    citizenItem.starIcon = citizenItem.itemObject.transform.Find("CitizenButton/StarIcon").gameObject.GetComponent<tk2dSprite>();
                    citizenItem.levelText = citizenItem.itemObject.transform.Find("CitizenButton/LevelText").gameObject.GetComponent<TextMeshPro>();

                    int citizenGUID;
                    if (!Project2App.instance.combatManager.UsePveBarrackFlag)
                    {
                        citizenGUID = Project2App.instance.combatManager.OffenseSideRoleData.barrackData.citizenGUID[currentSlot];
                        // A barrack entry whose citizen record is missing is logged and treated as
                        // empty (-1), so no button points at missing data.
                        if (citizenGUID != -1 && !Project2App.instance.combatManager.OffenseSideRoleData.citizenData.ContainsKey(citizenGUID))
                        {
                            Debug.LogWarning("兵營中的居民資料找不到: " + citizenGUID);
                            citizenGUID = -1;
                        }
                    }
                    else
                    {
                        citizenGUID = Project2App.instance.combatManager.DefenseSideRoleData.barrackData.citizenGUID[currentSlot];
                        if (citizenGUID != -1 && !Project2App.instance.combatManager.DefenseSideRoleData.citizenData.ContainsKey(citizenGUID))
                        {
                            Debug.LogWarning("兵營中的居民資料找不到: " + citizenGUID);
                            citizenGUID = -1;
                        }
                    }
                    citizenItem.guid = citizenGUID;

                    // Empty slots keep the frame but disable the button and hide portrait, id
                    // text, star and level.
                    if (citizenGUID < 0)
                    {
                        citizenItem.citizenButton.enabled = false;
                        citizenItem.portrait.gameObject.SetActive(false);
                        citizenItem.guidText.gameObject.SetActive(false);
                        citizenItem.starIcon.gameObject.SetActive(false);
                        citizenItem.levelText.gameObject.SetActive(false);
                    }
                    else
                    {
                        // 設置圖示，星等
                        S_CitizenData citizenData = null;
                        if (!Project2App.instance.combatManager.UsePveBarrackFlag)
                            citizenData = Project2App.instance.combatManager.OffenseSideRoleData.citizenData[citizenGUID];
                        else
                            citizenData = Project2App.instance.combatManager.DefenseSideRoleData.citizenData[citizenGUID];
                        S_Citizen_Tmp citizenTemplete = GameDataDB.CitizenDB.GetData(citizenData.tmpID);

                        if (citizenTemplete == null)
                        {
                            Debug.LogError("citizenTemplete == null!");
                            // A missing template stops the whole build here. Later slots, rows,
                            // tabs and the mercenary row are not made.
                            return;
                        }

                        // A missing portrait sprite is only logged, and the rest of the slot is
                        // still filled in.
                        if (!citizenItem.portrait.SetSprite(citizenTemplete.ResID))
                            Debug.LogWarning("Resources can't find! CitizenTempleteID: " + citizenTemplete.GUID + ", ResID: " + citizenTemplete.ResID);
                        citizenItem.buttonBackground.SetSprite("Frame1_Star" + citizenTemplete.StarLV.ToString());
                        citizenItem.starIcon.SetSprite("Icon_Star" + citizenTemplete.StarLV.ToString());                        
                        citizenItem.levelText.text = "<sub>Lv </sub>" + citizenData.normalLV.ToString();

                        // leftTroops counts only filled slots. The tab shows it as "x" plus the
                        // count.
                        barrackRow.leftTroops += 1;

                        if (m_CombatData.state == ENUM_CombatState.ENUM_CombatState_OpenningBattle)
                        {
                            citizenItem.citizenButton.enabled = false;
                        }
                    }
                    barrackRow.citizenItems.Add(citizenItem);

                    currentSlot++;
                }
            }
            // The reference slot inside each cloned row is hidden once its copies exist.
            citizenItemRefObj.SetActive(false);

            m_BarrackSubMenus.Add(barrackRow);
        }                
        m_BarrackSubMenuRefObj.SetActive(false);

        // 建立兵營切頁物件
        for (int i = 0; i < m_BarrackRowSize; i++)
        {
            var barrackTab = new UIItemBarrackTab();

            // 設置項目名稱，位置
            barrackTab.itemObject = Instantiate(m_BarrackTabRefObj) as GameObject;
            StringBuilder itemObjectName = new StringBuilder();
            itemObjectName.Append("BarrackTab");
            itemObjectName.Append(i.ToString());
            barrackTab.itemObject.name = itemObjectName.ToString();
            barrackTab.itemObject.transform.parent = m_BarrackTabRefObj.transform.parent; // "BarrackTab"
            // Tabs are 252 units apart, named "BarrackTab" plus the row index. OnBarrackTabClick
            // parses that name back.
            barrackTab.itemObject.transform.localPosition = new Vector3(
                m_BarrackTabRefObj.transform.localPosition.x + i * 252,
                m_BarrackTabRefObj.transform.localPosition.y,
                m_BarrackTabRefObj.transform.localPosition.z);

            //切頁按鈕
            barrackTab.switchButton = barrackTab.itemObject.GetComponent<tk2dUIItem>();
            barrackTab.switchButton.OnClickUIItem += OnBarrackTabClick;

            //teamtext
            barrackTab.teamText = barrackTab.itemObject.transform.Find("TeamText").gameObject.GetComponent<TextMeshPro>();
            barrackTab.teamText.text = "Team" + (i + 1).ToString();

            //numnertext
            barrackTab.numberText = barrackTab.itemObject.transform.Find("NumberText").gameObject.GetComponent<TextMeshPro>();
            barrackTab.numberText.text = "x" + m_BarrackSubMenus[i].leftTroops.ToString();

            //enable
            barrackTab.disableGraphic = barrackTab.itemObject.transform.Find("DisableGraphic").gameObject;
            // Tab 0 starts enabled and the rest show their disabled graphic, matching which rows
            // are visible.
            if (i > 0)
                barrackTab.disableGraphic.SetActive(true);
            else
                barrackTab.disableGraphic.SetActive(false);

            m_BarrackTabs.Add(barrackTab);
            m_EatInputColliders.Add(barrackTab.itemObject.GetComponent<BoxCollider>());

            if (m_CombatData.state == ENUM_CombatState.ENUM_CombatState_OpenningBattle)
                barrackTab.switchButton.enabled = false;
        }
        m_BarrackTabRefObj.SetActive(false);


        // Mercenary
        int guildLv = Project2App.instance.roleSystem.GetRoleData().GetGuildLv();
        // The mercenary row is made only when the player's own barrack is used and at least one
        // mercenary is present.
        if (!Project2App.instance.combatManager.UsePveBarrackFlag && Project2App.instance.roleSystem.GetRoleData().mercenaryIn.Count > 0)
        {
            var barrackRow = new UIItemBarrackSubMenu();
            barrackRow.itemObject = Instantiate(m_BarrackSubMenuRefObj) as GameObject;
            barrackRow.itemObject.name = "MercenaryRow";
            barrackRow.itemObject.transform.parent = m_BarrackSubMenuRefObj.transform.parent; // "BarrackSubMenu"
            barrackRow.itemObject.transform.localPosition = new Vector3(
                m_BarrackSubMenuRefObj.transform.localPosition.x,
                m_BarrackSubMenuRefObj.transform.localPosition.y,
                m_BarrackSubMenuRefObj.transform.localPosition.z);
            // The mercenary row starts hidden. OnGuildTabClick shows it.
            barrackRow.itemObject.SetActive(false);

            // 設置派兵按鈕
            barrackRow.sendRowButton = barrackRow.itemObject.transform.Find("SendRowButton").gameObject.GetComponent<tk2dUIItem>();
            barrackRow.sendRowButton.OnClickUIItem += OnSendRowButtonClick;

            // 設置兵營格子
            barrackRow.citizenItems = new List<UIItemBarrackCitizen>();
            GameObject citizenItemRefObj = barrackRow.itemObject.transform.Find("CitizenItem").gameObject;

            for (int i = 0; i < guildLv; i++)
            {
                var citizenItem = new UIItemBarrackCitizen();
                // Each mercenary slot starts with guid -1 and a disabled button until a mercenary
                // fills it below.
                citizenItem.guid = -1;

                citizenItem.itemObject = Instantiate(citizenItemRefObj) as GameObject;
                citizenItem.itemObject.name = "MercenarySlot" + i.ToString();
                citizenItem.itemObject.transform.parent = barrackRow.itemObject.transform;
                citizenItem.itemObject.transform.localPosition = new Vector3(
                    citizenItemRefObj.transform.localPosition.x + i * 94,
                    citizenItemRefObj.transform.localPosition.y,
                    citizenItemRefObj.transform.localPosition.z);
                citizenItem.citizenButton = citizenItem.itemObject.transform.Find("CitizenButton").gameObject.GetComponent<tk2dUIItem>();
                citizenItem.citizenButton.OnClickUIItem += OnCitizenButtonClick;
                citizenItem.citizenButton.enabled = false;
                citizenItem.buttonBackground = citizenItem.itemObject.transform.Find("CitizenButton/ButtonGraphic").gameObject.GetComponent<tk2dSprite>();
                citizenItem.disableMask = citizenItem.itemObject.transform.Find("CitizenButton/DisableGraphic").gameObject.GetComponent<tk2dSprite>();
                citizenItem.portrait = citizenItem.itemObject.transform.Find("CitizenButton/Portrait").gameObject.GetComponent<tk2dSprite>();
                citizenItem.guidText = citizenItem.itemObject.transform.Find("CitizenButton/GUIDText").gameObject.GetComponent<TextMeshPro>();
                citizenItem.starIcon = citizenItem.itemObject.transform.Find("CitizenButton/StarIcon").gameObject.GetComponent<tk2dSprite>();
                citizenItem.levelText = citizenItem.itemObject.transform.Find("CitizenButton/LevelText").gameObject.GetComponent<TextMeshPro>();
                // Only mercenary slots get a cooldown bar. OnTroopsDead uses a non-null bar to
                // tell a mercenary slot from a barrack slot.
                citizenItem.colddownProgressBar = citizenItem.itemObject.transform.Find("CitizenButton/ColddownProgressBar").gameObject.GetComponent<tk2dUIProgressBar>();
                citizenItem.colddownProgressBar.Value = 0.0f;
                citizenItem.colddownProgressBar.gameObject.SetActive(false);
                citizenItem.deadTime = 0.0f;

                citizenItem.portrait.gameObject.SetActive(false);
                citizenItem.guidText.gameObject.SetActive(false);
                citizenItem.starIcon.gameObject.SetActive(false);
                citizenItem.levelText.gameObject.SetActive(false);

                barrackRow.citizenItems.Add(citizenItem);
            }
            citizenItemRefObj.SetActive(false);

            m_BarrackSubMenus.Add(barrackRow);

            // Each mercenary key is its slot index in the row, so every key must be below the
            // guild level to index citizenItems.
            foreach (var mercenaryIn in Project2App.instance.roleSystem.GetRoleData().mercenaryIn)
            {
                S_Citizen_Tmp citizenTemplete = GameDataDB.CitizenDB.GetData(mercenaryIn.Value.tmpID);

                if (citizenTemplete == null)
                {
                    Debug.LogError("citizenTemplete == null!");
                    return;
                }

                // Mercenary guids are the slot index plus 1000, which keeps them apart from
                // barrack citizen guids. Example: slot 2 becomes 1002.
                m_BarrackSubMenus[m_BarrackSubMenus.Count - 1].citizenItems[mercenaryIn.Key].guid = mercenaryIn.Key + 1000;

                if (!m_BarrackSubMenus[m_BarrackSubMenus.Count - 1].citizenItems[mercenaryIn.Key].portrait.SetSprite(citizenTemplete.ResID))
                    Debug.LogWarning("Resources can't find! CitizenTempleteID: " + citizenTemplete.GUID + ", ResID: " + citizenTemplete.ResID);
                m_BarrackSubMenus[m_BarrackSubMenus.Count - 1].citizenItems[mercenaryIn.Key].portrait.gameObject.SetActive(true);

                m_BarrackSubMenus[m_BarrackSubMenus.Count - 1].citizenItems[mercenaryIn.Key].buttonBackground.SetSprite("Frame1_Star" + citizenTemplete.StarLV.ToString());
                m_BarrackSubMenus[m_BarrackSubMenus.Count - 1].citizenItems[mercenaryIn.Key].buttonBackground.gameObject.SetActive(true);                

                m_BarrackSubMenus[m_BarrackSubMenus.Count - 1].citizenItems[mercenaryIn.Key].starIcon.SetSprite("Icon_Star" + citizenTemplete.StarLV.ToString());                    
                m_BarrackSubMenus[m_BarrackSubMenus.Count - 1].citizenItems[mercenaryIn.Key].starIcon.gameObject.SetActive(true);

                m_BarrackSubMenus[m_BarrackSubMenus.Count - 1].citizenItems[mercenaryIn.Key].levelText.text = "<sub>Lv </sub>" + mercenaryIn.Value.normalLV.ToString();
                m_BarrackSubMenus[m_BarrackSubMenus.Count - 1].citizenItems[mercenaryIn.Key].levelText.gameObject.SetActive(true);

                m_BarrackSubMenus[m_BarrackSubMenus.Count - 1].citizenItems[mercenaryIn.Key].citizenButton.enabled = true;

                m_BarrackSubMenus[m_BarrackSubMenus.Count - 1].leftTroops += 1;
                m_HaveMercenary = true;
            }
                        
            // The reference tab is shown just long enough to clone it, since a clone of an
            // inactive object starts inactive. It is hidden again after the guild tab is set up.
            m_BarrackTabRefObj.SetActive(true);            
            var barrackTab = new UIItemBarrackTab();
            // 設置項目名稱，位置
            barrackTab.itemObject = Instantiate(m_BarrackTabRefObj) as GameObject;
            barrackTab.itemObject.name = "GuildTab";
            barrackTab.itemObject.transform.parent = m_BarrackTabRefObj.transform.parent; // "BarrackTab"
            // The guild tab goes right after the last row tab, at the next 252-unit step.
            barrackTab.itemObject.transform.localPosition = new Vector3(
                m_BarrackTabRefObj.transform.localPosition.x + m_BarrackTabs.Count * 252,
                m_BarrackTabRefObj.transform.localPosition.y,
                m_BarrackTabRefObj.transform.localPosition.z);

            //切頁按鈕
            barrackTab.switchButton = barrackTab.itemObject.GetComponent<tk2dUIItem>();
            barrackTab.switchButton.OnClickUIItem += OnGuildTabClick;

            //teamtext
            barrackTab.teamText = barrackTab.itemObject.transform.Find("TeamText").gameObject.GetComponent<TextMeshPro>();
            barrackTab.teamText.text = GameDataDB.StrID(5012); // "ギルドからのお助け隊";

            //numnertext
            barrackTab.numberText = barrackTab.itemObject.transform.Find("NumberText").gameObject.GetComponent<TextMeshPro>();
            barrackTab.numberText.text = "x" + m_BarrackSubMenus[m_BarrackSubMenus.Count - 1].leftTroops.ToString();

            //enable
            barrackTab.disableGraphic = barrackTab.itemObject.transform.Find("DisableGraphic").gameObject;                        
            barrackTab.disableGraphic.SetActive(false);                       

            m_BarrackTabs.Add(barrackTab);
            m_EatInputColliders.Add(barrackTab.itemObject.GetComponent<BoxCollider>());
            m_BarrackTabRefObj.SetActive(false);
        }

        // The barrack background's collider is added to the input-eating colliders, so clicks on
        // it are not passed to the map.
        m_EatInputColliders.Add(m_BarrackMenu.GetComponent<BoxCollider>());
    }
    
    /////////////// barrack menu
    
    private void OnCitizenButtonClick(tk2dUIItem clickedUIItem)
    {
        // Slot clicks do nothing during the opening battle or after the combat has ended.
        if (Project2App.instance.combatManager.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_OpenningBattle)        
            return;        

        if (Project2App.instance.combatManager.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_End)        
            return;

        // A slot click during battle confirm starts the combat first, then dispatches.
        if (Project2App.instance.combatManager.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_BattleConfirm)        
            Project2App.instance.combatManager.BeginCombat();        

        // Slot objects are named "MercenarySlot…" or "Slot…", so the first three letters tell a
        // mercenary from a barrack citizen.
        if (clickedUIItem.gameObject.transform.parent.name.Substring(0, 3) == "Mer")
        {
            // The slot index follows the "MercenarySlot" prefix. Example: "MercenarySlot2" gives
            // id 2 and guid 1002.
            int id = Convert.ToInt32(clickedUIItem.gameObject.transform.parent.name.Substring("MercenarySlot".Length));
            int citizenGUID = id + 1000;
            Project2App.instance.combatManager.AddTroopsToWaitLine(citizenGUID, false);
            clickedUIItem.enabled = false;            

            // The mercenary row and its tab sit at index m_BarrackRowSize, right after the normal
            // rows.
            m_BarrackSubMenus[m_BarrackRowSize].citizenItems[id].disableMask.gameObject.SetActive(true);
            m_BarrackSubMenus[m_BarrackRowSize].leftTroops -= 1;
            m_BarrackTabs[m_BarrackRowSize].numberText.text = "x" + m_BarrackSubMenus[m_BarrackRowSize].leftTroops.ToString();            
        }
        else {
            // A barrack citizen needs at least 3 energy points. Mercenaries skip this check.
            if (Project2App.instance.combatManager.EnergyPoint < 3)   
                return;
            
            int slotId = Convert.ToInt32(clickedUIItem.gameObject.transform.parent.name.Substring("Slot".Length));
            int citizenGUID;
            if (!Project2App.instance.combatManager.UsePveBarrackFlag)
                citizenGUID = Project2App.instance.combatManager.OffenseSideRoleData.barrackData.citizenGUID[slotId];
            else
                citizenGUID = Project2App.instance.combatManager.DefenseSideRoleData.barrackData.citizenGUID[slotId];
            Project2App.instance.combatManager.AddTroopsToWaitLine(citizenGUID, true);

            // The slot index is split into row and column. Example: slot 11 is row 1, column 3.
            int rowId = slotId / BARRACK_COL_SIZE;
            int colId = slotId % BARRACK_COL_SIZE;
            clickedUIItem.enabled = false;            

            m_BarrackSubMenus[rowId].citizenItems[colId].disableMask.gameObject.SetActive(true);

            m_BarrackSubMenus[rowId].leftTroops -= 1;            
            m_BarrackTabs[rowId].numberText.text = "x" + m_BarrackSubMenus[rowId].leftTroops.ToString();
        }
        
    }

    /// <summary>
    /// Sending a whole row dispatches every ready troop in it. Mercenaries ignore energy, and
    /// barrack citizens stop when energy drops below 3.
    /// </summary>
    private void OnSendRowButtonClick(tk2dUIItem clickedUIItem)
    {
        if (Project2App.instance.combatManager.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_End)            
            return;
        
        if (Project2App.instance.combatManager.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_BattleConfirm)        
            Project2App.instance.combatManager.BeginCombat();        

        if (clickedUIItem.gameObject.transform.parent.name.Substring(0, 3) == "Mer")
        {
            // Every enabled mercenary slot with a guid of 1000 or more is sent. Empty slots keep
            // guid -1 and are skipped.
            for (int i = 0; i < m_BarrackSubMenus[m_BarrackRowSize].citizenItems.Count; i++)
            {
                int citizenGUID = m_BarrackSubMenus[m_BarrackRowSize].citizenItems[i].guid;
                if (citizenGUID >= 1000 && m_BarrackSubMenus[m_BarrackRowSize].citizenItems[i].citizenButton.enabled)
                {
                    Project2App.instance.combatManager.AddTroopsToWaitLine(citizenGUID, false);
                    m_BarrackSubMenus[m_BarrackRowSize].citizenItems[i].citizenButton.enabled = false;
                    
                    m_BarrackSubMenus[m_BarrackRowSize].citizenItems[i].disableMask.gameObject.SetActive(true);
                    m_BarrackSubMenus[m_BarrackRowSize].leftTroops -= 1;                    
                    m_BarrackTabs[m_BarrackRowSize].numberText.text = "x" + m_BarrackSubMenus[m_BarrackRowSize].leftTroops.ToString();                    
                }
            }
        }
        else {
            int sendCount = 0;
            int oldEnergy = Project2App.instance.combatManager.EnergyPoint;
            // The row index follows the "BarrackRow" prefix of the clicked button's parent.
            int rowId = Convert.ToInt32(clickedUIItem.gameObject.transform.parent.name.Substring("BarrackRow".Length));
            for (int i = 0; i < BARRACK_COL_SIZE; i++)
            {
                int citizenGUID;
                if (!Project2App.instance.combatManager.UsePveBarrackFlag)
                {
                    // An entry whose citizen record is missing becomes -1 and is skipped, as when
                    // the row was built.
                    citizenGUID = Project2App.instance.combatManager.OffenseSideRoleData.barrackData.citizenGUID[rowId * BARRACK_COL_SIZE + i];
                    if (!Project2App.instance.combatManager.OffenseSideRoleData.citizenData.ContainsKey(citizenGUID))
                        citizenGUID = -1;
                }
                else
                {
                    citizenGUID = Project2App.instance.combatManager.DefenseSideRoleData.barrackData.citizenGUID[rowId * BARRACK_COL_SIZE + i];
                    if (!Project2App.instance.combatManager.DefenseSideRoleData.citizenData.ContainsKey(citizenGUID))
                        citizenGUID = -1;
                }
                if (citizenGUID > -1 && m_BarrackSubMenus[rowId].citizenItems[i].citizenButton.enabled)
                {
                    // Dispatch stops when energy drops below 3, so later citizens in the row stay
                    // ready.
                    if (Project2App.instance.combatManager.EnergyPoint < 3)                    
                        break;                
                    Project2App.instance.combatManager.AddTroopsToWaitLine(citizenGUID, false);
                    sendCount += 1;
                    m_BarrackSubMenus[rowId].citizenItems[i].citizenButton.enabled = false;

                    m_BarrackSubMenus[rowId].citizenItems[i].disableMask.gameObject.SetActive(true);
                    m_BarrackSubMenus[rowId].leftTroops -= 1;
                    m_BarrackTabs[rowId].numberText.text = "x" + m_BarrackSubMenus[rowId].leftTroops.ToString();
                }
            }
            // The energy count tweens from the old to the new number of dispatches only when
            // something was sent. Example: 10 energy before and 4 after runs the count from 3 to
            // 1.
            if (sendCount > 0)
                instance.UpdateEnergyPoint(oldEnergy / 3, Project2App.instance.combatManager.EnergyPoint / 3);
        }        
    }

    /// <summary>
    /// Called with a dead troop's guid. A mercenary slot starts its 10 s cooldown and returns. A
    /// barrack slot is made ready again and its count goes up, then the auto-end check is
    /// scheduled.
    /// </summary>
    public void OnTroopsDead(int  guid)
    {
        for (int i = 0; i < m_BarrackSubMenus.Count; i++)
        {
            for (int j = 0; j < m_BarrackSubMenus[i].citizenItems.Count; j++)
            {
                if (m_BarrackSubMenus[i].citizenItems[j].guid == guid)
                {
                    if (m_BarrackSubMenus[i].citizenItems[j].colddownProgressBar != null)
                    {
                        m_BarrackSubMenus[i].citizenItems[j].colddownProgressBar.gameObject.SetActive(true);
                        m_BarrackSubMenus[i].citizenItems[j].deadTime = Time.time;                        
                        // Returning here also skips the auto-end check for a mercenary death.
                        return;
                    }
                    else
                    {
                        m_BarrackSubMenus[i].citizenItems[j].citizenButton.enabled = true;
                        m_BarrackSubMenus[i].citizenItems[j].disableMask.gameObject.SetActive(false);
                        m_BarrackSubMenus[i].leftTroops += 1;
                        m_BarrackTabs[i].numberText.text = "x" + m_BarrackSubMenus[i].leftTroops.ToString();
                    }                     
                }
            }
        }
        // Each barrack troop death schedules a check 3 s later. AutoEndBattleCheck lets only the
        // last of several close checks go ahead.
        Invoke("AutoEndBattleCheck", 3);
    }

    private void AutoEndBattleCheck()
    {
        // If another check is still pending, a later death will run it, so this one does nothing.
        if (!IsInvoking("AutoEndBattleCheck"))
        {
            // The battle ends on its own only outside replays, with no troops on the field or
            // waiting, less than 3 energy, and guide 34 not yet played.
            if (!Project2App.instance.combatManager.IsReplayMode &&
                Project2App.instance.combatManager.GetOffenseTroops().Count == 0 &&
                Project2App.instance.combatManager.GetWaitLineTroops().Count == 0 &&
                Project2App.instance.combatManager.EnergyPoint / 3 == 0 &&
                !Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(34))
            {
               Invoke("AutoEndBattle", 2); //Output Result                                    
            }
        }        
    }

    private void AutoEndBattle()
    {
        // The null argument stands in for a button, so the end-battle confirmation box appears as
        // if the player had clicked.
        OnEndBattleButtonClick(null);
    }
    
    private void OnBarrackTabClick(tk2dUIItem clickedUIItem)
    {
        // The tab index follows the "BarrackTab" prefix. The chosen row and tab become active and
        // all other normal rows are hidden.
        int tabId = Convert.ToInt32(clickedUIItem.gameObject.name.Substring("BarrackTab".Length));

        for (int i = 0; i < m_BarrackRowSize; i++) 
        {
            if (i == tabId)
            {
                m_BarrackTabs[i].disableGraphic.SetActive(false);
                m_BarrackSubMenus[i].itemObject.SetActive(true);
            }
            else
            {
                m_BarrackTabs[i].disableGraphic.SetActive(true);
                m_BarrackSubMenus[i].itemObject.SetActive(false);
            }
        }

        // A guild tab exists when there are more tabs than rows. It is dimmed and the mercenary
        // row hidden whenever a normal tab is chosen.
        if (m_BarrackTabs.Count > m_BarrackRowSize)
        {
            m_BarrackTabs[m_BarrackTabs.Count - 1].disableGraphic.SetActive(true);
            m_BarrackSubMenus[m_BarrackSubMenus.Count - 1].itemObject.SetActive(false);
        }
    }

    private void OnGuildTabClick(tk2dUIItem clickedUIItem)
    {        
        // Choosing the guild tab dims and hides every normal row, then shows the mercenary row
        // stored at index m_BarrackRowSize.
        for (int i = 0; i < m_BarrackRowSize; i++)
        {
            m_BarrackTabs[i].disableGraphic.SetActive(true);
            m_BarrackSubMenus[i].itemObject.SetActive(false);
        }            
        m_BarrackTabs[m_BarrackRowSize].disableGraphic.SetActive(false);
        m_BarrackSubMenus[m_BarrackRowSize].itemObject.SetActive(true);           
    }    

    //////////// troops progress bar

    public void UpdateEnergyPoint(int value) {
        // This is also the per-step target of the iTween ValueTo in UpdateEnergyPoint(int, int),
        // which calls it by name.
        m_EnergyText.text = "<sub>x</sub>" + value.ToString();
    }

    public void AddEnergyPoint() {
        // The label starts with "<sub>x</sub>", which is 12 characters, so Substring(12) leaves
        // the count to parse and raise by one.
        UpdateEnergyPoint(Convert.ToInt32(m_EnergyText.text.Substring(12)) + 1);
        iTween.ScaleTo(m_EnergyText.gameObject, iTween.Hash("x", 1.5f, "y", 1.5f, "time", 0.3f, "easetype", iTween.EaseType.easeInElastic, "oncomplete", "OnEnergyTextScaleComplete", "oncompletetarget", this.gameObject));        
        GameObject refObj = Resources.Load("Prefabs/Effect/UI_effect/Ui_GetArmyEnergy") as GameObject;
        GameObject gameObject = Instantiate(refObj) as GameObject;
        gameObject.transform.parent = m_EnergyText.transform;
        gameObject.transform.localPosition = new Vector3(0, 0, 0);
        // Effect objects made here are destroyed after 3 s, so repeated gains leave nothing
        // behind.
        Destroy(gameObject, 3.0f);
        Project2App.PlaySoundEffectOneShotByGUID(20200);        
    }    

    public void UpdateEnergyPoint(int oldNumber, int newNumber) {        
        // The number counts from old to new in 0.1 s through the onupdate callback while the label
        // pops to 1.5 scale.
        iTween.ValueTo(this.gameObject, iTween.Hash("from", oldNumber, "to", newNumber, "time", 0.1f, "onupdate", "UpdateEnergyPoint"));
        iTween.ScaleTo(m_EnergyText.gameObject, iTween.Hash("x", 1.5f, "y", 1.5f, "time", 0.3f, "easetype", iTween.EaseType.easeInElastic, "oncomplete", "OnEnergyTextScaleComplete", "oncompletetarget", this.gameObject));        
    }

    public void OnEnergyTextScaleComplete() {
        // Second half of the pop: the label eases back to normal size.
        iTween.ScaleTo(m_EnergyText.gameObject, iTween.Hash("x", 1.0f, "y", 1.0f, "time", 0.3f, "easetype", iTween.EaseType.easeOutElastic));        
    }

    public void ShowEnergySlotEffect(int slot) {
        // Each slot has its own effect prefab, named with the slot number.
        GameObject refObj = Resources.Load("Prefabs/Effect/UI_effect/Ui_GetArmyBarEnergy_0" + slot.ToString()) as GameObject;
        GameObject gameObject = Instantiate(refObj) as GameObject;
        gameObject.transform.parent = m_EnergyBar.transform;
        // Effects are placed 32 units apart from -64. Example: slot 0 at -64, slot 2 at 0, slot 4
        // at 64.
        gameObject.transform.localPosition = new Vector3(-64 + 32 * slot, 0, -0.3f);
        Destroy(gameObject, 3.0f);
        Project2App.PlaySoundEffectOneShotByGUID(20024);
    }

    public void InvokeResetEnergyBarValue() {
        // The 0.5 s delay lets the slot effects play before the bar snaps to its new value.
        Invoke("ResetEnergyBarValue", 0.5f);
    }
    
    public void ResetEnergyBarValue()
    {
        // 兵營一格3點
        int currentEnergy = Project2App.instance.combatManager.EnergyPoint % 3;
        // The bar shows the part of a dispatch filled so far. Example: 7 energy gives 1 / 3.
        float newValue = (float)currentEnergy / 3.0f;
        GUIHUDFight.instance.m_EnergyBar.Value = newValue;        
    }

    private void SendTroops()
    {
        // Called every 0.375 s by BeginCombat. The argument passed is always 0.
        Project2App.instance.combatManager.SendTroops(0.0f);
    }

    private void NotifyServerSendTroops()
    {
        Project2App.instance.combatManager.NotifyServerSendTroops();
    }

    /// <summary>
    /// This rebuilds the god power buttons from the player's temple. The opening battle gets one
    /// scripted button, no temple hides the whole bar, and otherwise there is one button for each
    /// of the five positions the temple level unlocks.
    /// </summary>
    public void CreateGodPowerButton()
    {        
        // remove all
        for (int i = 0; i < m_GodPowerButtons.Count; i++)
        {
            // Old buttons leave the input-eating list before they are destroyed, so it keeps no
            // dead colliders.
            m_EatInputColliders.Remove(m_GodPowerButtons[i].skillButton.GetComponent<BoxCollider>());
            Destroy(m_GodPowerButtons[i].itemObject);
        }
        m_GodPowerButtons.Clear();

        // 開場戰鬥特殊處理
        if(m_CombatData.state == ENUM_CombatState.ENUM_CombatState_OpenningBattle)
        {
            // The opening battle has one fixed button with 1 use shown as "1/6". It is kept apart
            // from m_GodPowerButtons and starts disabled.
            var godPower = new UIItemGodPower();
            godPower.count = 1;
            godPower.castingTime = 0;
            godPower.itemObject = Instantiate(m_GodPowerButtonRefObj) as GameObject;
            godPower.itemObject.name = "OpenningBattleGodPowerButton";
            godPower.itemObject.transform.parent = m_GodPowerButtonRefObj.transform.parent; // "GodPowerButtonRefObj"
            godPower.itemObject.transform.localPosition = m_GodPowerButtonRefObj.transform.localPosition;
            godPower.itemObject.SetActive(true);
            godPower.skillButton = godPower.itemObject.transform.Find("SkillButton").GetComponent<tk2dUIItem>();
            godPower.skillIcon = godPower.itemObject.transform.Find("SkillButton/ButtonGraphic/IconGraphic").GetComponent<tk2dSprite>();                                               
            godPower.skillIcon.SetSprite("Icon_PlayerSkill1_new");
            godPower.timesText = godPower.itemObject.transform.Find("SkillButton/ButtonGraphic/TimesBackground/TimesText").GetComponent<TextMeshPro>();
            godPower.timesText.text = godPower.count.ToString() + "<sub>/</sub>" + "6";
            godPower.colddownProgressBar = godPower.itemObject.transform.Find("ColddownProgressBar").GetComponent<tk2dUIProgressBar>();
            godPower.colddownProgressBar.Value = 1.0f;
            godPower.colddownProgressBar.gameObject.SetActive(false);
            godPower.itemMallButton = godPower.itemObject.transform.Find("ItemMallButton").GetComponent<tk2dUIItem>();
            godPower.itemMallButton.enabled = false;
            godPower.itemMallButton.gameObject.SetActive(false);
            godPower.priceText = godPower.itemObject.transform.Find("ItemMallButton/PriceText").GetComponent<TextMeshPro>();
            godPower.priceText.gameObject.SetActive(false);
            godPower.messageObject = godPower.itemObject.transform.Find("MessagePanel").gameObject;
            godPower.messageObject.SetActive(false);
            godPower.message = godPower.itemObject.transform.Find("MessagePanel/Message").GetComponent<TextMesh>();
            godPower.message.text = GameDataDB.StrID(5005); // "魔王軍已方位"
            godPower.highlightMask = godPower.itemObject.transform.Find("HightLightMask").gameObject;
            godPower.highlightMask.SetActive(false);
            godPower.skillButton.enabled = false;
            m_EatInputColliders.Add(godPower.skillButton.GetComponent<BoxCollider>());

            m_OBGodPowerButton = godPower;

            m_GodPowerButtonRefObj.SetActive(false);
            m_GodPowerFillUpButton.gameObject.SetActive(false);
            m_PlayerItemMallIcon.transform.parent.gameObject.SetActive(false);

            return;
        }

        // 沒有祭壇就不顯示
        S_BuildingData buildingData = Project2App.instance.combatManager.OffenseSideRoleData.GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple);
        // Without a temple the god power bar, fill-up button and premium balance are all hidden.
        if (buildingData == null)
        {
            m_GodPowerButtonRefObj.SetActive(false);
            m_GodPowerFillUpButton.gameObject.SetActive(false);
            m_PlayerItemMallIcon.transform.parent.gameObject.SetActive(false);
            return; // no temple        
        }                
        else 
        {
            m_PlayerItemMallIcon.transform.parent.gameObject.SetActive(true);
            if(m_CombatData.mode == ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice)
            {
                // Practice hides the premium balance even with a temple.
                m_PlayerItemMallIcon.transform.parent.gameObject.SetActive(false);
            }
        }

        int buildingLevel = GameDataDB.UnitDB.GetData(buildingData.tmpID).Level;
        // A temple in the Completed or Upgrade state counts one level lower than its template
        // level when unlock levels are checked.
        if (buildingData.state == ENUM_BuildingState.ENUM_BuildingState_Completed || buildingData.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
            buildingLevel -= 1;

        bool isShowGodPowerFillUp = false;
        // There are five god power positions. Position i's first-level record is id (i + 1) * 10 +
        // 1, and its enable level decides whether a button is made.
        for (int i = 0; i < 5; i++)
        {
            S_GodPower_Tmp godPowerTemplete = GameDataDB.GodPowerDB.GetData((i + 1) * 10 + 1);
            if (buildingLevel >= godPowerTemplete.EnableLv)
            {                
                var godPower = new UIItemGodPower();
                
                S_GodPower godPowerData = Project2App.instance.combatManager.OffenseSideRoleData.GetGodPower_ByPos(i);
                if (godPowerData != null)
                    godPower.count = godPowerData.nowCount;
                else
                    godPower.count = 0;
                   
                godPower.castingTime = 0;
                
                // This lookup uses the skill level of each unlocked position. A missing record
                // gets a count of 0 above and is read at level 1 here.
                S_GodPower_Tmp godPowerLvTemplete = GameDataDB.GodPowerDB.GetData((i + 1) * 10 + (godPowerData != null ? godPowerData.lv : 1));
                int godPowerMaxHeap = godPowerLvTemplete.MaxHeap;

                if (m_CombatData.mode == ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice)
                {
                    // Practice always starts with full uses, whatever the saved count.
                    godPower.count = godPowerMaxHeap;
                }
                
                godPower.itemObject = Instantiate(m_GodPowerButtonRefObj) as GameObject;
                godPower.itemObject.name = "GodPower" + (i + 1).ToString() + "Button";
                godPower.itemObject.transform.parent = m_GodPowerButtonRefObj.transform.parent; // "GodPowerButtonRefObj"
                godPower.itemObject.transform.localPosition = m_GodPowerButtonRefObj.transform.localPosition;
                // The button is moved to world y minus i times -86, so each later position sits 86
                // units higher than the one before. Position 2 is 172 units above the reference.
                godPower.itemObject.transform.position = new Vector3(godPower.itemObject.transform.position.x, 
                    godPower.itemObject.transform.position.y - i * -86, godPower.itemObject.transform.position.z);
                godPower.itemObject.SetActive(true);
                godPower.skillButton = godPower.itemObject.transform.Find("SkillButton").GetComponent<tk2dUIItem>();
                // Removing the handler before adding it keeps exactly one subscription on the new
                // button.
                godPower.skillButton.OnClickUIItem -= OnGodPowerButtonClick;
                godPower.skillButton.OnClickUIItem += OnGodPowerButtonClick;
                godPower.skillIcon = godPower.itemObject.transform.Find("SkillButton/ButtonGraphic/IconGraphic").GetComponent<tk2dSprite>();
                godPower.skillIcon.SetSprite("Icon_PlayerSkill" + (i + 1).ToString() + "_new");
                godPower.timesText = godPower.itemObject.transform.Find("SkillButton/ButtonGraphic/TimesBackground/TimesText").GetComponent<TextMeshPro>();
                godPower.timesText.text = godPower.count.ToString() + "<sub>/</sub>" + godPowerMaxHeap.ToString();
                godPower.colddownProgressBar = godPower.itemObject.transform.Find("ColddownProgressBar").GetComponent<tk2dUIProgressBar>();
                godPower.colddownProgressBar.Value = 1.0f;
                godPower.colddownProgressBar.gameObject.SetActive(false);
                godPower.itemMallButton = godPower.itemObject.transform.Find("ItemMallButton").GetComponent<tk2dUIItem>();
                godPower.itemMallButton.enabled = false;
                godPower.itemMallButton.gameObject.SetActive(false);

                int price = 0;
                // The price shown is for buying the first extra use. SetGodPowerCasting raises it
                // after each purchase.
                C_RoleDataEx.CalPrice_GPBuySingle(ref price, godPowerLvTemplete, 1);
                godPower.priceText = godPower.itemObject.transform.Find("ItemMallButton/PriceText").GetComponent<TextMeshPro>();
                godPower.priceText.text = price.ToString();
                godPower.messageObject = godPower.itemObject.transform.Find("MessagePanel").gameObject;
                godPower.messageObject.SetActive(false);
                godPower.message = godPower.itemObject.transform.Find("MessagePanel/Message").GetComponent<TextMesh>();
                godPower.message.text = GameDataDB.StrID(5005); // "魔王軍已方位"

                // 判斷是否可顯示 fillUp button
                if (godPower.count < godPowerLvTemplete.MaxHeap)
                    isShowGodPowerFillUp = true;

                godPower.highlightMask = godPower.itemObject.transform.Find("HightLightMask").gameObject;
                godPower.highlightMask.SetActive(false);
                // Buttons start disabled. EnableGodPowerButton turns them on outside preview.
                godPower.skillButton.enabled = false;
                m_GodPowerButtons.Add(godPower);
                m_EatInputColliders.Add(godPower.skillButton.GetComponent<BoxCollider>());
            }
        }

        // The fill-up button appears only in preview, and only when some power is below its
        // maximum.
        if (isShowGodPowerFillUp && m_CombatData.isPreview)
        {            
            int godpowerFillinstantDone = 0;
            Project2App.instance.roleSystem.GetRoleData().CalPrice_GPFillInstantDone(ref godpowerFillinstantDone);
            m_GodPowerFillUpButton.gameObject.SetActive(true);
            m_GodPowerFillUpButton.OnClickUIItem += OnGodPowerFillUpButtonClick;
            m_GodPowerFillUPText.text = GameDataDB.StrID(5020); //"一括補充";
            m_GodPowerFillUPCostText.text = godpowerFillinstantDone.ToString();
            m_EatInputColliders.Add(m_GodPowerFillUpButton.GetComponent<BoxCollider>());
        }
        else
        {
            m_GodPowerFillUpButton.gameObject.SetActive(false);
        }

        m_GodPowerButtonRefObj.SetActive(false);
    }

    private void OnGodPowerButtonClick(tk2dUIItem clickedUIItem)
    {
        // The opening-battle button has no handler setup and is ignored here in any case.
        if (clickedUIItem.gameObject.name == "OpenningBattleGodPowerButton")
            return;

        if (Project2App.instance.combatManager.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_BattleConfirm)        
            Project2App.instance.combatManager.BeginCombat();        

        // The position comes from the single digit after "GodPower" in the parent's name. Example:
        // "GodPower3Button" gives position 2. It is used directly as the list index.
        int godPowerId = Convert.ToInt32(clickedUIItem.gameObject.transform.parent.name.Substring("GodPower".Length, 1)) - 1;
        S_GodPower godPowerData = Project2App.instance.combatManager.OffenseSideRoleData.GetGodPower_ByPos(godPowerId);        

        // A power with no uses can still be bought, unless its price is above the local premium
        // balance. In that case a message box explains why and the cast does not start.
        if (m_GodPowerButtons[godPowerId].count <= 0 && Convert.ToInt32(m_GodPowerButtons[godPowerId].priceText.text) > m_ItemMallPoint)
        {
            //不足補充跳出                        
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(5025), GameDataDB.StrID(5026), ENUM_MessageBoxType.OK);
            return;
        }

        // The button stays locked while the cast is aimed. SetGodPowerCasting or
        // DelayCancelGodPowerCast ends that.
        m_GodPowerButtons[godPowerId].skillButton.enabled = false;
        m_GodPowerButtons[godPowerId].highlightMask.SetActive(true);
        m_GodPowerButtons[godPowerId].messageObject.SetActive(true);
        ShowBattleMessage(GameDataDB.StrID(5008)); // "左クリックで次元ポイントを設置"
        if (godPowerData == null)
            Project2App.instance.combatManager.StartCastGodPower(godPowerId, 1, null); //開場戰技
        else
            Project2App.instance.combatManager.StartCastGodPower(godPowerId, godPowerData.lv, null);
    }

    /// <summary>
    /// After a cast, each button fills its cooldown bar over 1 second and is then unlocked.
    /// </summary>
    private void UpdateGodPowerProgressBar() {
        for (int i = 0; i < m_GodPowerButtons.Count; i++) {
            if (m_GodPowerButtons[i].skillButton.enabled == false && m_GodPowerButtons[i].castingTime > 0) {
                m_GodPowerButtons[i].colddownProgressBar.Value = (Time.time - m_GodPowerButtons[i].castingTime) / 1.0f;

                if (m_GodPowerButtons[i].colddownProgressBar.Value >= 1.0f)
                {
                    m_GodPowerButtons[i].castingTime = 0;

                    // Outside practice the button unlocks even with no uses, showing the buy
                    // button. In practice it unlocks only while uses remain.
                    if (m_CombatData.mode != ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice) //不限制宏數量
                    {
                        m_GodPowerButtons[i].skillButton.enabled = true;
                        m_GodPowerButtons[i].skillIcon.SetSprite("Icon_PlayerSkill" + (i + 1).ToString() + "_new");
                        if (m_GodPowerButtons[i].count <= 0)                        
                            m_GodPowerButtons[i].itemMallButton.gameObject.SetActive(true);                                                                   
                    }
                    else if(m_GodPowerButtons[i].count > 0)
                    {
                        m_GodPowerButtons[i].skillButton.enabled = true;
                        m_GodPowerButtons[i].skillIcon.SetSprite("Icon_PlayerSkill" + (i + 1).ToString() + "_new");
                    }
                    m_GodPowerButtons[i].colddownProgressBar.gameObject.SetActive(false);                    
                }
            }
        }
    }

    /// <summary>
    /// Called when a god power is actually cast. A use is spent if one is left. Otherwise, outside
    /// practice, one is bought. Then the 1-second cooldown starts and the button is restored.
    /// </summary>
    public void SetGodPowerCasting(ENUM_GodPowerID godPowerID) {
        S_GodPower godPowerData = Project2App.instance.combatManager.OffenseSideRoleData.GetGodPower_ByPos((int)godPowerID);
        // The level template is keyed by position and level. Example: position 2 at level 3 uses
        // id 33.
        S_GodPower_Tmp godPowerLvTemplete = GameDataDB.GodPowerDB.GetData(((int)godPowerID + 1) * 10 + (godPowerData != null ? godPowerData.lv : 1));
        
        // Setting the cast time starts the cooldown that UpdateGodPowerProgressBar runs.
        m_GodPowerButtons[((int)godPowerID)].castingTime = Time.time;        
        if (m_GodPowerButtons[((int)godPowerID)].count > 0) {

            // Use is reported to the server only in live, non-practice battles. PvE reports it
            // with the PvP system type.
            if (!Project2App.instance.combatManager.IsReplayMode && m_CombatData.mode != ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice) 
            {
                if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Pve)
                    JsonSlot_Combat.UseGodPower(ENUM_CombatSysType.ENUM_CombatSys_Pvp, (int)godPowerID);                
                else
                    JsonSlot_Combat.UseGodPower(m_CombatData.combatMode, (int)godPowerID);                
            }            
            m_GodPowerButtons[((int)godPowerID)].count--;
            Project2App.instance.combatManager.UsedGodPowerCount += 1;
        }
        else if(m_CombatData.mode != ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice){
            int price = Convert.ToInt32(m_GodPowerButtons[((int)godPowerID)].priceText.text);

            if (!Project2App.instance.combatManager.IsReplayMode)
                JsonSlot_ItemMall.ItemMallBuy(2105, 1, (int)godPowerID, 0, 0, 0);

            // The local balance drops by the shown price. Outside replays, the balance display
            // tweens from old to new.
            int oldPoint = m_ItemMallPoint;
            m_ItemMallPoint -= price;
            m_ItemMallPointUsed += Convert.ToInt32(m_GodPowerButtons[((int)godPowerID)].priceText.text);

            if (!Project2App.instance.combatManager.IsReplayMode)
                UpdatePlayerItemMallPoint(oldPoint, m_ItemMallPoint);

            // The next price uses the count after this purchase. Example: after the first buy the
            // price is worked out for count 2.
            m_GodPowerButtons[(((int)godPowerID))].buyedCount++;
            int nextCount = m_GodPowerButtons[(((int)godPowerID))].buyedCount + 1;
            // Beyond 100 purchases the buy button is hidden and the skill button stays disabled.
            if (nextCount > 100) {
                m_GodPowerButtons[((int)godPowerID)].itemMallButton.gameObject.SetActive(false);
                m_GodPowerButtons[((int)godPowerID)].skillButton.enabled = false;
            }
            else {
                int nextPrice = 0;
                C_RoleDataEx.CalPrice_GPBuySingle(ref nextPrice, godPowerLvTemplete, nextCount);
                m_GodPowerButtons[((int)godPowerID)].priceText.text = nextPrice.ToString();
            }
            
        }
        // The uses label is shown as count over maximum for the power's current level.
        m_GodPowerButtons[((int)godPowerID)].timesText.text = m_GodPowerButtons[((int)godPowerID)].count.ToString() + "<sub>/</sub>" + godPowerLvTemplete.MaxHeap.ToString();
        m_GodPowerButtons[(int)godPowerID].messageObject.SetActive(false);
        HideBattleMessage();
        m_GodPowerButtons[(int)godPowerID].colddownProgressBar.gameObject.SetActive(true);        
        m_GodPowerButtons[(int)godPowerID].highlightMask.SetActive(false);
        // The disabled icon stays until UpdateGodPowerProgressBar restores the normal one at the
        // end of the cooldown.
        m_GodPowerButtons[(int)godPowerID].skillIcon.SetSprite("Icon_PlayerSkill" + ((int)godPowerID + 1).ToString() + "_Disable_new");

        m_GodPowerUIEffectLeft[(int)godPowerID].SetActive(false);
        m_GodPowerUIEffectRight[(int)godPowerID].SetActive(false);
    }
    
    public void CancelGodPowerCast(ENUM_GodPowerID godPowerID, float delay) {        
        HideBattleMessage();
        m_CancelGodPowerID = godPowerID;        
        // A zero delay restores the button right away. Otherwise the restore is delayed and
        // m_CancelGodPowerID remembers which button.
        if (delay == 0.0f)
            DelayCancelGodPowerCast();
        else
            Invoke("DelayCancelGodPowerCast", delay);
    }

    private void DelayCancelGodPowerCast()
    {
        // In a replay the button is not unlocked and the cast is not ended here. Only the effects
        // are cleared.
        if (!Project2App.instance.combatManager.IsReplayMode)
        {
            m_GodPowerButtons[((int)m_CancelGodPowerID)].skillButton.enabled = true;
            m_GodPowerButtons[(int)m_CancelGodPowerID].highlightMask.SetActive(false);
            m_GodPowerButtons[(int)m_CancelGodPowerID].messageObject.SetActive(false);
            Project2App.instance.combatManager.EndCastGodPower(-1); 
        }

        m_GodPowerUIEffectLeft[(int)m_CancelGodPowerID].SetActive(false);
        m_GodPowerUIEffectRight[(int)m_CancelGodPowerID].SetActive(false);
        m_CancelGodPowerID = ENUM_GodPowerID.ENUM_GodPowerID_Null;
    }
    
    /// <summary>
    /// True when the mouse ray from the GUI camera hits any god power skill button.
    /// </summary>
    public bool IsMouseOnGodPowerButtons() {
        for (int i = 0; i < m_GodPowerButtons.Count; i++)
            if (IsMouseOnButton(m_GodPowerButtons[i].skillButton))
                return true;
        return false;
    }

    private void OnGodPowerFillUpButtonClick(tk2dUIItem clickedUIItem)
    {        
        // The fill-up cost is read back from its label, which holds an unformatted integer.
        m_FillUpTotalCost = Convert.ToInt32(m_GodPowerFillUPCostText.text);

        if (m_FillUpTotalCost > m_ItemMallPoint)
        {            
            //不足補充跳出                        
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(5025), GameDataDB.StrID(5026), ENUM_MessageBoxType.OK);
            return;
        }

        // The remaining creation time for all powers is sent with the fill-up purchase. The
        // buttons change only once OnServerConfirmGodPowerFillUp runs.
        int totalCreateDuration = Project2App.instance.roleSystem.GetRoleData().CalTotalGPCreateRemainTime(1);               

        JsonSlot_ItemMall.ItemMallBuy(2104, 1, 0, totalCreateDuration, 0, 0);              
    }

    public void OnServerConfirmGodPowerFillUp()
    {
        // After the server confirms, every button and every saved god power record is set to its
        // template maximum, and the buy buttons are hidden.
        for (int i = 0; i < m_GodPowerButtons.Count; i++)
        {
            S_GodPower godPower = Project2App.instance.roleSystem.GetRoleData().GetGodPower_ByPos(i);
            S_GodPower_Tmp godPowerTemplete = GUITemple.GetGodPowerTemplate(i);
            m_GodPowerButtons[i].count = godPowerTemplete.MaxHeap;
            if (godPower != null)
                godPower.nowCount = godPowerTemplete.MaxHeap;
            m_GodPowerButtons[i].timesText.text = m_GodPowerButtons[i].count.ToString() + "<sub>/</sub>" + godPowerTemplete.MaxHeap.ToString();
            m_GodPowerButtons[i].itemMallButton.gameObject.SetActive(false);
        }

        int oldPoint = m_ItemMallPoint;
        // The cost stored when the button was clicked comes off the local balance and the display
        // tweens to the new value.
        m_ItemMallPoint -= m_FillUpTotalCost;
        UpdatePlayerItemMallPoint(oldPoint, m_ItemMallPoint);
        m_GodPowerFillUpButton.gameObject.SetActive(false);
    }

    private void EnableGodPowerButton()
    {
        for (int i = 0; i < m_GodPowerButtons.Count; i++)
        {            
            m_GodPowerButtons[i].skillButton.enabled = true;
        }
    }

    private void UpdateGodPowerButton()
    {
        for (int i = 0; i < m_GodPowerButtons.Count; i++)
        {
            // A button with no uses shows its buy button from the start.
            if (m_GodPowerButtons[i].count == 0)            
                m_GodPowerButtons[i].itemMallButton.gameObject.SetActive(true);            
        }
    }

    ///// targetingTactical

    private void OnTargetingTacticalButtonClick(tk2dUIItem clickedUIItem) {
        // Like other in-battle buttons, targeting starts the combat if it is still in battle
        // confirm.
        if (Project2App.instance.combatManager.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_BattleConfirm)
            Project2App.instance.combatManager.BeginCombat();
        
        m_TargetingTacticalButton.button.enabled = false;
        m_TargetingTacticalButton.highlightMask.SetActive(true);
        m_TargetingTacticalButton.messageObject.SetActive(true);
        // The button is locked and highlighted while a target is chosen.
        // SetTargetingTacticalCasting or the cancel path ends that.
        ShowBattleMessage(GameDataDB.StrID(5006)); // "左クリックで対象選択、^^Nを押せばキャンセルできます。"
        Project2App.instance.combatManager.StartCastTargetingTactical();
    }    
        
    ///// advanceTactical

    private void OnAdvanceTacticalButtonClick(tk2dUIItem clickedUIItem) {
        // The advance tactical starts aiming at once. There is no battle-confirm check, since this
        // button is disabled when it is built.
        m_AdvanceTacticalButton.button.enabled = false;
        m_AdvanceTacticalButton.highlightMask.SetActive(true);
        m_AdvanceTacticalButton.messageObject.SetActive(true);
        ShowBattleMessage(GameDataDB.StrID(5007)); // "左クリックで対象選択、^^Kを押せばキャンセルできます。"
        Project2App.instance.combatManager.StartCastAdvanceTactical();
    }     

    //////same for two tactical
    public bool IsMouseOnTargetingTacticalButton() {
        if (IsMouseOnButton(m_TargetingTacticalButton.button)) {
            return true;
        }
        return false;
    }

    public bool IsMouseOnAdvanceTacticalButton() {

        if (IsMouseOnButton(m_AdvanceTacticalButton.button)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The message hides at once and the button is restored 0.1 s later.
    /// </summary>
    public void CancelTargetingTacticalCast() {        
        HideBattleMessage();
        Invoke("DelayCancelTargetingTacticalCast", .1f);
    }

    public void DelayCancelTargetingTacticalCast()
    {
        m_TargetingTacticalButton.button.enabled = true;
        m_TargetingTacticalButton.highlightMask.SetActive(false);
        m_TargetingTacticalButton.messageObject.SetActive(false);

        Project2App.instance.combatManager.EndCastTactical(false);
    }

    public void CancelAdvanceTacticalCast() {        
        HideBattleMessage();
        Invoke("DelayCancelAdvanceTacticalCast", .1f);
    }

    public void DelayCancelAdvanceTacticalCast()
    {
        m_AdvanceTacticalButton.button.enabled = true;
        m_AdvanceTacticalButton.highlightMask.SetActive(false);
        m_AdvanceTacticalButton.messageObject.SetActive(false);

        Project2App.instance.combatManager.EndCastTactical(false);
    }

    /// <summary>
    /// The targeting tactical cooldown lasts 10 s. Example: 4 s after casting the bar is at 0.4. At
    /// 1.0 the button and full icon come back.
    /// </summary>
    private void UpdateTargetingTacticalProgressBar() {
        if (m_TargetingTacticalButton.button.enabled == false && m_TargetingTacticalButton.castingTime > 0) {
            m_TargetingTacticalButton.colddownProgressBar.Value = (Time.time - m_TargetingTacticalButton.castingTime) / 10.0f;
            if (m_TargetingTacticalButton.colddownProgressBar.Value >= 1.0f) {
                m_TargetingTacticalButton.castingTime = 0;
                m_TargetingTacticalButton.button.enabled = true;
                m_TargetingTacticalButton.disableGraphic.SetActive(false);
                m_TargetingTacticalButton.buttonIcon.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                m_TargetingTacticalButton.colddownProgressBar.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Called once the targeting tactical is cast. It starts the 10 s cooldown, dims the icon to 66
    /// percent alpha and clears the aiming highlight and messages.
    /// </summary>
    public void SetTargetingTacticalCasting() {
        m_TargetingTacticalButton.castingTime = Time.time;
        m_TargetingTacticalButton.colddownProgressBar.gameObject.SetActive(true);
        m_TargetingTacticalButton.highlightMask.SetActive(false);
        m_TargetingTacticalButton.disableGraphic.SetActive(true);
        m_TargetingTacticalButton.buttonIcon.color = new Color(1.0f, 1.0f, 1.0f, 0.66f);
        m_TargetingTacticalButton.messageObject.SetActive(false);

        HideBattleMessage();
    }

    /// <summary>
    /// Same 10 s cooldown as targeting, for the advance button.
    /// </summary>
    private void UpdateAdvanceTacticalProgressBar() {
        if (m_AdvanceTacticalButton.button.enabled == false && m_AdvanceTacticalButton.castingTime > 0) {
            m_AdvanceTacticalButton.colddownProgressBar.Value = (Time.time - m_AdvanceTacticalButton.castingTime) / 10.0f;
            if (m_AdvanceTacticalButton.colddownProgressBar.Value >= 1.0f) {
                m_AdvanceTacticalButton.castingTime = 0;
                m_AdvanceTacticalButton.button.enabled = true;
                m_AdvanceTacticalButton.disableGraphic.SetActive(false);
                m_AdvanceTacticalButton.buttonIcon.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                m_AdvanceTacticalButton.colddownProgressBar.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Advance counterpart of SetTargetingTacticalCasting.
    /// </summary>
    public void SetAdvanceTacticalCasting() {
        m_AdvanceTacticalButton.castingTime = Time.time;
        m_AdvanceTacticalButton.colddownProgressBar.gameObject.SetActive(true);
        m_AdvanceTacticalButton.highlightMask.SetActive(false);
        m_AdvanceTacticalButton.disableGraphic.SetActive(true);
        m_AdvanceTacticalButton.buttonIcon.color = new Color(1.0f, 1.0f, 1.0f, 0.66f);
        m_AdvanceTacticalButton.messageObject.SetActive(false);

        HideBattleMessage();
    }   
    
    /////// accounting
    public void UpdatePlayerItemMallPoint(int value)
    {
        // This is also the per-step target of the ValueTo tween in the two-argument overload.
        m_PlayerItemMallNumberText.text = string.Format("{0:N0}", value);
    }

    public void UpdatePlayerItemMallPoint(int oldNumber, int newNumber)
    {
        // The balance counts over 0.6 s while the icon pops to 1.2 scale and then settles at 0.9.
        iTween.ValueTo(this.gameObject, iTween.Hash("from", oldNumber, "to", newNumber, "time", 0.6f, "onupdate", "UpdatePlayerItemMallPoint"));
        iTween.ScaleTo(m_PlayerItemMallIcon.gameObject, iTween.Hash("x", 1.2f, "y", 1.2f, "time", 0.3f, "easetype", iTween.EaseType.easeInElastic, "oncomplete", "OnPlayerItemMallPointIconScaleComplete", "oncompletetarget", this.gameObject));
    }

    public void OnPlayerItemMallPointIconScaleComplete()
    {
        iTween.ScaleTo(m_PlayerItemMallIcon.gameObject, iTween.Hash("x", .9f, "y", .9f, "time", 0.3f, "easetype", iTween.EaseType.easeOutElastic));
    }

    public void UpdateTreasureBoxNumber(int Value)
    {
        // This is the per-step target of the chest count tween. The "x" prefix is what
        // ShowTreasureIconEffect strips before parsing.
        m_TreasureBoxNumberText.text = "x" + Value;
    }

    public void UpdateTreasureBoxNumber(int OldNumber, int NewNumber)
    {        
        // The chest count tweens over 0.2 s while the chest icon pops.
        iTween.ValueTo(this.gameObject, iTween.Hash("from", OldNumber, "to", NewNumber, "time", 0.2f, "onupdate", "UpdateTreasureBoxNumber"));
        iTween.ScaleTo(m_TreasureBoxIcon.gameObject, iTween.Hash("x", 1.2f, "y", 1.2f, "time", 0.2f, "easetype", iTween.EaseType.easeInElastic, "oncomplete", "OnTreasureBoxIconScaleComplete", "oncompletetarget", this.gameObject));
    }

    public void OnTreasureBoxIconScaleComplete()
    {
        iTween.ScaleTo(m_TreasureBoxIcon.gameObject, iTween.Hash("x", .9f, "y", .9f, "time", 0.2f, "easetype", iTween.EaseType.easeOutElastic));
    }
        
    /// <summary>
    /// A missing building ends this quietly. Otherwise a chest flies from the top of the building
    /// to the HUD chest icon, and ShowTreasureIconEffect runs on arrival.
    /// </summary>
    public void PlayTreasureBoxAnimation(int buildingGUID)
    {
        // 取得建築物位置
        Building building = Project2App.instance.mapManager.FindBuilding(buildingGUID);
        if (building == null)
            return;

        GameObject refObj = Resources.Load("Prefabs/Effect/TreasureBox") as GameObject;
        GameObject gameObject = Instantiate(refObj) as GameObject;
        // The chest starts above the building's centre by half its sprite height, at z -102.
        Vector3 position = new Vector3(building.transform.position.x,
            building.transform.position.y + building.GetComponent<tk2dSpriteAnimator>().Sprite.GetBounds().size.y / 2,
            -102.0f);
        // Integer Random.Range(-5, 5) picks -5 to 4, so several chests from one building do not
        // overlap exactly.
        position.x += UnityEngine.Random.Range(-5, 5);
        position.y += UnityEngine.Random.Range(-5, 5);
        gameObject.transform.position = position;                                
        gameObject.GetComponent<ResourceIconAnimator>().Init(m_TreasureBoxIcon.transform, 600.0f, true, ENUM_ResourceIconAnimateType.ENUM_ResourceIconAnimateType_1, instance.ShowTreasureIconEffect, true);
        gameObject.SetActive(true);
    }

    public void ShowTreasureIconEffect(bool first, int oldValue)
    {   
        GameObject refObj = Resources.Load("Prefabs/Effect/UI_effect/Ui_GetTreasureBox") as GameObject;
        GameObject gameObject = Instantiate(refObj) as GameObject;
        gameObject.transform.position = m_TreasureBoxIcon.transform.position;
        Destroy(gameObject, 3.0f);
        Project2App.PlaySoundEffectOneShotByGUID(20201);
        // The count is parsed from the label after its "x" and raised by one. Example: "x3" tweens
        // to 4.
        UpdateTreasureBoxNumber(Convert.ToInt32(m_TreasureBoxNumberText.text.Substring(1)), Convert.ToInt32(m_TreasureBoxNumberText.text.Substring(1)) + 1);
    }

    public void UpdateOpponentGoldNumber(int OldNumber, int NewNumber)
    {
        // The displayed opponent gold counts down over 1.5 s, one OnUpdateOpponentGoldNumber call
        // per step.
        iTween.ValueTo(this.gameObject, iTween.Hash("from", OldNumber, "to", NewNumber, "time", 1.5f, "onupdate", "OnUpdateOpponentGoldNumber"));
    }

    public void OnUpdateOpponentGoldNumber(int Value)
    {
        if (m_CombatData == null)
            return;

        m_OpponentGoldNumberText.text = string.Format("{0:N0}", Value);
        // The bar is the current value over the starting amount. Example: 3,000 of 12,000 gives
        // 0.25.
        m_OpponentGoldProgressBar.Value = (float)Value / (float)m_CombatData.resGold;
    }

    public void UpdateOpponentSPNumber(int OldNumber, int NewNumber)
    {
        iTween.ValueTo(this.gameObject, iTween.Hash("from", OldNumber, "to", NewNumber, "time", 1.5f, "onupdate", "OnUpdateOpponentSPNumber"));
    }

    public void OnUpdateOpponentSPNumber(int Value)
    {
        if (m_CombatData == null)
            return;

        m_OpponentSPNumberText.text = string.Format("{0:N0}", Value);
        m_OpponentSPProgressBar.Value = (float)Value / (float)m_CombatData.resSP;
    }

    /// <summary>
    /// Shows the result screen: win or lose art, star fly-in, PvP change, possible rank-up, troops
    /// and god powers used, resources taken and chest bonuses. Wins chain OnStarFlyIn, OnStarFlyEnd
    /// and the chest prompt, while losses fade in and enable the buttons at once.
    /// </summary>
    public void ShowCombatSummaryMenu()
    {
        m_StarFliedIn = 0;
        // The HUD object is registered with the app's translucent mask list before the menu opens.
        Project2App.instance.AddShowTranslucentMaskMenuList(this.gameObject);
        m_CombatSummaryMenu.SetActive(true);

        if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Event)
        {
            // Events move the win or lose art down 50 and hide the PvP panel.
            m_CSMLoseWinPic.transform.position = new Vector3(m_CSMLoseWinPic.transform.position.x, m_CSMLoseWinPic.transform.position.y - 50.0f, m_CSMLoseWinPic.transform.position.z);            
            m_CSMPVPPointPanel.gameObject.SetActive(false);
        }
        // Practice shifts the star row and percent down 100, the win or lose art down 150, and the
        // troops and buttons up 100. The PvP and resource panels are hidden.
        if (m_CombatData.mode == ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice)
        {
            m_CSMStarIcon[0].transform.parent.position = new Vector3(m_CSMStarIcon[0].transform.parent.position.x, m_CSMStarIcon[0].transform.parent.position.y - 100.0f, m_CSMStarIcon[0].transform.parent.position.z);
            m_CSMPercentText.transform.position = new Vector3(m_CSMPercentText.transform.position.x, m_CSMPercentText.transform.position.y - 100.0f, m_CSMPercentText.transform.position.z);
            m_CSMLoseWinPic.transform.position = new Vector3(m_CSMLoseWinPic.transform.position.x, m_CSMLoseWinPic.transform.position.y - 150.0f, m_CSMLoseWinPic.transform.position.z);

            m_CSMSandTroopsPanel.transform.position = new Vector3(m_CSMSandTroopsPanel.transform.position.x, m_CSMSandTroopsPanel.transform.position.y + 100, m_CSMSandTroopsPanel.transform.position.z);
            m_CSMButtonPanel.transform.position = new Vector3(m_CSMButtonPanel.transform.position.x, m_CSMButtonPanel.transform.position.y + 100, m_CSMButtonPanel.transform.position.z);

            m_CSMPVPPointPanel.gameObject.SetActive(false);
            m_CSMResourceSummaryPanel.SetActive(false);
        }
        if (m_CombatData.starCounter > 0) // win                    
            m_CSMLoseWinPic.SetSprite("Pic_Win_Big_new");
        else
        {
            m_CSMLoseWinPic.SetSprite("Pic_Lose_Big_new"); // lose
            Project2App.instance.PlayBGMusicByGUID(10024, 0.0f);
        }
        // The art starts fully transparent and FadeInCSMWinLoseInfo fades it in.
        m_CSMLoseWinPic.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        if (m_CombatData.starCounter > 0)
        {     
            m_CSMStarIcon[0].gameObject.SetActive(true);
            // The first star starts 150 left and 200 up and falls into place while shrinking from
            // double size. Its completion starts the fly-in chain.
            m_CSMStarIcon[0].transform.localPosition = new Vector3(m_CSMStarIcon[0].transform.localPosition.x - 150, 
                m_CSMStarIcon[0].transform.localPosition.y + 200, m_CSMStarIcon[0].transform.localPosition.z);            
            m_CSMStarIcon[0].transform.DOMove(new Vector3(m_CSMStarIcon[0].transform.position.x + 150,
                m_CSMStarIcon[0].transform.position.y - 200, m_CSMStarIcon[0].transform.position.z), 0.2f).SetEase(Ease.InCubic);
                

            m_CSMStarIcon[0].transform.localScale = new Vector3(2, 2, 1);
            m_CSMStarIcon[0].transform.DOScale(new Vector3(1, 1, 1), 0.2f).SetEase(Ease.InCubic).OnComplete(OnStarFlyIn);
            Project2App.PlaySoundEffectOneShotByGUID(20230);

            // The background effect matches the star count, index 0 to 2 for 1 to 3 stars.
            m_SummaryBgEffect[m_CombatData.starCounter - 1].SetActive(true);
        }
        m_CSMPercentText.text = m_CombatData.gotedPercent.ToString() + "%";
        m_CSMPercentText.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        m_CSMPercentText.gameObject.SetActive(false);

        // The PvP panel parts copy the transparent percent color so they fade in together.
        m_CSMPVPPointPanel.color = m_CSMPercentText.color;
        m_CSMPVPPointIcon.m_iconSprite.color = m_CSMPercentText.color;
        m_CSMPVPPointText.color = m_CSMPercentText.color;
        m_CSMGetPVPPointText.color = m_CSMPercentText.color;
        m_CSMGetPVPPointText.colorGradient = new VertexGradient(new Color32(50, 216, 0, 255), new Color32(50, 216, 0, 255), new Color32(0, 106, 5, 255), new Color32(0, 106, 5, 255));
        if (m_CombatData.mode != ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice)
            m_CSMPVPPointPanel.gameObject.SetActive(true);        

        switch (m_CombatData.combatMode)
        {
            case ENUM_CombatSysType.ENUM_CombatSys_Pve:
                // PvE earns nothing when the stage already has a score or the battle gave no
                // stars.
                if (Project2App.instance.combatManager.PveLevelData.score > 0 || m_CombatData.starCounter == 0)
                {
                    m_CSMGetPVPPointText.text = "+0";
                    m_CSMGetPVPPointText.colorGradient = new VertexGradient(new Color32(255, 255, 255, 255), new Color32(255, 255, 255, 255), new Color32(157, 157, 157, 255), new Color32(157, 157, 157, 255));
                }
                else
                {
                    int pvpExp = 1 + (int)(Project2App.instance.combatManager.OffenseSideRoleData.GetPveHardLv(m_PVETemplete.GUID) * (float)0.5);
                    m_CSMGetPVPPointText.text = "+" + pvpExp.ToString();
                }
                break;
            case ENUM_CombatSysType.ENUM_CombatSys_Pvp:
                int pvpExp1 = 0;
                int pvpExp2 = 0;
                // The actual PvP change uses the real stars and percent. Positive values show
                // green with "+", zero shows grey "+0", and negative values show red with the
                // minus sign.
                Project2App.instance.combatManager.CalPvpExp(m_CombatData.starCounter, m_CombatData.gotedPercent, 
                    Project2App.instance.combatManager.OffenseSideRoleData.baseRoleData.pvpExp,
                    Project2App.instance.combatManager.DefenseSideRoleData.baseRoleData.pvpExp, ref pvpExp1, ref pvpExp2);

                if (pvpExp1 > 0)
                    m_CSMGetPVPPointText.text = "+" + pvpExp1.ToString();
                else if (pvpExp1 == 0)
                {
                    m_CSMGetPVPPointText.text = "+0";
                    m_CSMGetPVPPointText.colorGradient = new VertexGradient(new Color32(255, 255, 255, 255), new Color32(255, 255, 255, 255), new Color32(157, 157, 157, 255), new Color32(157, 157, 157, 255));
                }
                else
                {
                    m_CSMGetPVPPointText.text = pvpExp1.ToString();
                    m_CSMGetPVPPointText.colorGradient = new VertexGradient(new Color32(255, 70, 39, 255), new Color32(255, 70, 39, 255), new Color32(193, 18, 0, 255), new Color32(193, 18, 0, 255));
                }
                break;
            case ENUM_CombatSysType.ENUM_CombatSys_Event:
                m_CSMPVPPointPanel.gameObject.SetActive(false);
                break;
            default:
                break;
        }

        // The rank-up check parses the PvP labels. The gain label must keep a one-character sign
        // in front: "+5" gives 5. A negative label like "-3" gives -3, so a loss is subtracted.
        int oriPvp = Convert.ToInt32(m_CSMPVPPointText.text);
        int oriPlusPvp = oriPvp + (m_CSMGetPVPPointText.text.StartsWith("-") ? -1 : 1) * Convert.ToInt32(m_CSMGetPVPPointText.text.Substring(1));
        m_CSMPVPPointIcon.SetSpriteByExp(oriPlusPvp);
        // Rank indexes before and after come from the trophy table. Only a rise is remembered, so
        // a rank drop shows no panel.
        int oriPvpLv = Mit2DUtility.GetTrophyIndex(oriPvp);
        int newPvpLv = Mit2DUtility.GetTrophyIndex(oriPlusPvp);

        if (newPvpLv > oriPvpLv)
        {
            m_NewPvpLv = newPvpLv;
            m_NewPvpPoint = oriPlusPvp;
        }

        //defense Troops
        List<SentTroops> sendTroops = Project2App.instance.combatManager.GetSentTroops();
        List<int> totalTroops = new List<int>();

        for (int j = 0; j < Project2App.instance.combatManager.UsedGodPower.Count; j++)
        {
            // God powers used go first in the troop list, each as 10,000 plus its guid, so the
            // list can tell them from citizens.
            totalTroops.Add(10000 + Project2App.instance.combatManager.UsedGodPower[j].guid);
        }

        for (int j = 0; j < sendTroops.Count; j++)
        {
            int citizenGUID = sendTroops[j].guid;
            totalTroops.Add(citizenGUID);
        }

        // The list is refreshed with god powers and then dispatched citizens, in sending order.
        m_CSMSandTroopsList.m_DisplayData = totalTroops;
        m_CSMSandTroopsList.UpdateListGraphics();
        m_CSMSandTroopsList.RefreshAllListObject();        
        m_CSMTotalSandTroopsText.text = GameDataDB.StrID(5105) + Project2App.instance.combatManager.SentTroopsCount.ToString() + GameDataDB.StrID(5106);
        
        // The resource caption changes text between a battle with no stars and one with at least
        // one star.
        if (m_CombatData.starCounter == 0)
            m_CSMResourceSummaryCaption.text = GameDataDB.StrID(5111);
        else                                
            m_CSMResourceSummaryCaption.text = GameDataDB.StrID(5108);
        
        m_CSMGotGoldNumberText.text = "x" + string.Format("{0:N0}", m_CombatData.gotedGold);        
        m_CSMGotGoldProgressBar.Value = 0.0f;
        // The gold bar fills over 1 s to the share taken. Example: 3,000 of 12,000 fills to 0.25.
        DOTween.To(() => { return m_CSMGotGoldProgressBar.Value; }, x => { m_CSMGotGoldProgressBar.Value = x; }, (float)m_CombatData.gotedGold / (float)m_CombatData.resGold, 1.0f).SetEase(Ease.Linear);

        m_CSMGotSPNumberText.text = "x" + string.Format("{0:N0}", m_CombatData.gotedSP);
        m_CSMGotSPProgressBar.Value = 0.0f;
        DOTween.To(() => { return m_CSMGotSPProgressBar.Value; }, x => { m_CSMGotSPProgressBar.Value = x; }, (float)m_CombatData.gotedSP / (float)m_CombatData.resSP, 1.0f).SetEase(Ease.Linear);        
        
        //bonus items
        S_Unit_Tmp templete = GameDataDB.UnitDB.GetData(Project2App.instance.combatManager.DefenseSideRoleData.buildingData[0].tmpID);
        int levelIn = templete.Level;
        int[] templeIDIn = new int[3];
        int[] itemCountIn = new int[3];
        if (Project2App.instance.combatManager.GotedAttackBonus.type1 > 0)
        {             
            switch (m_CombatData.combatMode)
            {
                case ENUM_CombatSysType.ENUM_CombatSys_Pve:
                    // The gift box id is a base for the mode and bonus type plus the level minus
                    // one. Example: level 4 in PvP for the first type gives 50003. Events use the
                    // event id times 10 plus the type index.
                    templeIDIn[0] = 50300 + levelIn - 1;                    
                    break;
                case ENUM_CombatSysType.ENUM_CombatSys_Pvp:
                    templeIDIn[0] = 50000 + levelIn - 1;                    
                    break;
                case ENUM_CombatSysType.ENUM_CombatSys_Event:
                    templeIDIn[0] = 200000 + m_EventTemplete.GUID * 10;                   
                    break;
                default:
                    break;
            }      
            itemCountIn[0] = Project2App.instance.combatManager.GotedAttackBonus.type1;
        }
        if (Project2App.instance.combatManager.GotedAttackBonus.type2 > 0)
        {
            switch (m_CombatData.combatMode)
            {
                case ENUM_CombatSysType.ENUM_CombatSys_Pve:
                    templeIDIn[1] = 50400 + levelIn - 1;                    
                    break;
                case ENUM_CombatSysType.ENUM_CombatSys_Pvp:
                    templeIDIn[1] = 50100 + levelIn - 1;
                    break;
                case ENUM_CombatSysType.ENUM_CombatSys_Event:
                    templeIDIn[1] = 200000 + m_EventTemplete.GUID * 10 + 1;
                    break;
                default:
                    break;
            }            
            itemCountIn[1] = Project2App.instance.combatManager.GotedAttackBonus.type2;
        }
        if (Project2App.instance.combatManager.GotedAttackBonus.type3 > 0)
        {
            switch (m_CombatData.combatMode)
            {
                case ENUM_CombatSysType.ENUM_CombatSys_Pve:
                    templeIDIn[2] = 50500 + levelIn - 1;                    
                    break;
                case ENUM_CombatSysType.ENUM_CombatSys_Pvp:
                    templeIDIn[2] = 50200 + levelIn - 1;
                    break;
                case ENUM_CombatSysType.ENUM_CombatSys_Event:
                    templeIDIn[2] = 200000 + m_EventTemplete.GUID * 10 + 2;
                    break;
                default:
                    break;
            }
            itemCountIn[2] = Project2App.instance.combatManager.GotedAttackBonus.type3;
        }
        
        // Non-gold, non-soul bonuses are packed into display slots from 0, so empty bonus types
        // leave no gaps.
        int showBonusPos = 0;        
        for (int k = 0; k < 3; k++)
        {
            if (itemCountIn[k] > 0)
            {
                S_GiftBox_Tmp giftBoxTmp = GameDataDB.GiftBoxDB.GetData(templeIDIn[k]);
                // Gold and soul gifts are not shown as slots. Their totals feed the chest particle
                // animation and the count-up instead.
                if(giftBoxTmp.Gifts[0].Type == ENUM_GiftType.ENUM_GiftType_Gold)
                {
                    m_CSMGotGoldNumberText.ForceMeshUpdate();                    
                    // The total is the count of chests times the gold per gift. Example: 2 chests
                    // of 500 gives 1,000.
                    m_GotedBonusGold = itemCountIn[k] * giftBoxTmp.Gifts[0].Count;
                }
                else if (giftBoxTmp.Gifts[0].Type == ENUM_GiftType.ENUM_GiftType_SP)
                {
                    m_CSMGotSPNumberText.ForceMeshUpdate();
                    m_GotedBonusSP = itemCountIn[k] * giftBoxTmp.Gifts[0].Count;
                }
                else
                {
                    // On a win the slot's icon and count are hidden until the chest prompt. On a
                    // loss there is no chest prompt, so they stay visible.
                    if (m_CombatData.starCounter > 0)
                    {
                        m_CSMBonusIcon[showBonusPos].renderer.enabled = false;
                        m_CSMBonusNumberText[showBonusPos].gameObject.SetActive(false); 
                    }
                    m_CSMTreasureBoxItemEffect[showBonusPos].gameObject.SetActive(true);
                    m_CSMBonusNumberText[showBonusPos].text = "x" + string.Format("{0:N0}", itemCountIn[k] * giftBoxTmp.Gifts[0].Count);
                    
                    switch (giftBoxTmp.Gifts[0].Type)
                    {                        
                        case ENUM_GiftType.ENUM_GiftType_ItemmallPoint:
                            m_CSMBonusIcon[showBonusPos].SetSprite("Icon_ItemMallPoint_new");                            
                            m_CSMTreasureBoxItemIcon[showBonusPos].SetSprite("Icon_ItemMallPoint_new");
                            break;
                        case ENUM_GiftType.ENUM_GiftType_GachaTicket:
                            m_CSMBonusIcon[showBonusPos].SetSprite("Icon_Ticket_new");                            
                            m_CSMTreasureBoxItemIcon[showBonusPos].SetSprite("Icon_Ticket_new");
                            break;
                        case ENUM_GiftType.ENUM_GiftType_Item:                            
                            S_ItemMall_Tmp itemMallTemplete = GameDataDB.ItemMallDB.GetData(giftBoxTmp.Gifts[0].ID);
                            // Item gifts take their icon from the item-mall collection by the
                            // item's icon id, drawn at half scale.
                            tk2dSpriteCollectionData itemMallUIIconCollection = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("ItemMallUIIconCollection");
                            m_CSMBonusIcon[showBonusPos].SetSprite(itemMallUIIconCollection, itemMallTemplete.IconResID);
                            m_CSMBonusIcon[showBonusPos].scale = new Vector3(0.5f, 0.5f, 1);

                            m_CSMTreasureBoxItemIcon[showBonusPos].SetSprite(itemMallUIIconCollection, itemMallTemplete.IconResID);
                            m_CSMTreasureBoxItemIcon[showBonusPos].scale = new Vector3(0.5f, 0.5f, 1);
                            break;
                        case ENUM_GiftType.ENUM_GiftType_EP_STR:
                            m_CSMBonusIcon[showBonusPos].SetSprite("Icon_StarChip0");                            
                            m_CSMTreasureBoxItemIcon[showBonusPos].SetSprite("Icon_StarChip0");
                            break;
                        case ENUM_GiftType.ENUM_GiftType_EP_AGI:
                            m_CSMBonusIcon[showBonusPos].SetSprite("Icon_StarChip1");                            
                            m_CSMTreasureBoxItemIcon[showBonusPos].SetSprite("Icon_StarChip1");
                            break;
                        case ENUM_GiftType.ENUM_GiftType_EP_INT:
                            m_CSMBonusIcon[showBonusPos].SetSprite("Icon_StarChip2");
                            m_CSMTreasureBoxItemIcon[showBonusPos].SetSprite("Icon_StarChip2");
                            break;
                        case ENUM_GiftType.ENUM_GiftType_EP_ETC:
                            m_CSMBonusIcon[showBonusPos].SetSprite("Icon_StarChip3");
                            m_CSMTreasureBoxItemIcon[showBonusPos].SetSprite("Icon_StarChip3");
                            break;
                        default:
                            break;
                    }
                    showBonusPos++;
                }
            }
        }
        
        // A battle without stars skips the fly-in chain. The info fades in and the buttons unlock
        // right away.
        if (m_CombatData.starCounter == 0)
        {
            FadeInCSMWinLoseInfo();
            EnableCSMButton();
        }
    }

    private void OnStarFlyIn()
    {        

        // The effect for the star that just landed turns on before the counter advances.
        m_CSMStarIconEffect[m_StarFliedIn].SetActive(true);        
        m_StarFliedIn += 1;
        // More stars are due after a 0.5 s pause. After the last, the chain ends 0.5 s later while
        // the win info fades in at once.
        if (m_StarFliedIn < m_CombatData.starCounter)
        {
            Invoke("FlyInNextStar", 0.5f);
        }
        else
        {
            Invoke("OnStarFlyEnd", 0.5f);            
            FadeInCSMWinLoseInfo();
        }
    }

    /// <summary>
    /// The percent, win or lose art and PvP panel fade to full opacity over 0.33 s.
    /// </summary>
    private void FadeInCSMWinLoseInfo()
    {
        // show
        m_CSMPercentText.gameObject.SetActive(true);
        DOTween.To(() => { return m_CSMPercentText.color; }, x => { m_CSMPercentText.color = x; }, new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.33f).SetEase(Ease.OutCubic);        
        DOTween.To(() => { return m_CSMLoseWinPic.color; }, x => { m_CSMLoseWinPic.color = x; }, new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.33f).SetEase(Ease.OutCubic);
        
        DOTween.To(() => { return m_CSMPVPPointPanel.color; }, x => { m_CSMPVPPointPanel.color = x; }, new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.33f).SetEase(Ease.OutCubic);
        DOTween.To(() => { return m_CSMPVPPointIcon.m_iconSprite.color; }, x => { m_CSMPVPPointIcon.m_iconSprite.color = x; }, new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.33f).SetEase(Ease.OutCubic);
        DOTween.To(() => { return m_CSMPVPPointText.color; }, x => { m_CSMPVPPointText.color = x; }, new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.33f).SetEase(Ease.OutCubic);
        DOTween.To(() => { return m_CSMGetPVPPointText.color; }, x => { m_CSMGetPVPPointText.color = x; }, new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.33f).SetEase(Ease.OutCubic);
    }
    
    private void FlyInNextStar()
    {
        if (m_StarFliedIn < m_CombatData.starCounter)
        {
            // start fly in
            m_CSMStarIcon[m_StarFliedIn].gameObject.SetActive(true);            
            m_CSMStarIcon[m_StarFliedIn].transform.localScale = new Vector3(2, 2, 1);
            m_CSMStarIcon[m_StarFliedIn].transform.DOScale(new Vector3(1, 1, 1), 0.2f).SetEase(Ease.InCubic).OnComplete(OnStarFlyIn);
            // The second star drops from 200 above and the third from 150 right and 200 above.
            // Each plays its own sound.
            switch (m_StarFliedIn)
            {
                case 1:
                    m_CSMStarIcon[m_StarFliedIn].transform.localPosition = new Vector3(m_CSMStarIcon[m_StarFliedIn].transform.localPosition.x,
                        m_CSMStarIcon[m_StarFliedIn].transform.localPosition.y + 200, m_CSMStarIcon[m_StarFliedIn].transform.localPosition.z);
                    m_CSMStarIcon[m_StarFliedIn].transform.DOMove(new Vector3(m_CSMStarIcon[m_StarFliedIn].transform.position.x,
                        m_CSMStarIcon[m_StarFliedIn].transform.position.y - 200, m_CSMStarIcon[m_StarFliedIn].transform.position.z), 0.2f).SetEase(Ease.InCubic);
                    Project2App.PlaySoundEffectOneShotByGUID(20231);
                    break;
                case 2:
                    m_CSMStarIcon[m_StarFliedIn].transform.localPosition = new Vector3(m_CSMStarIcon[m_StarFliedIn].transform.localPosition.x + 150,
                        m_CSMStarIcon[m_StarFliedIn].transform.localPosition.y + 200, m_CSMStarIcon[m_StarFliedIn].transform.localPosition.z);
                    m_CSMStarIcon[m_StarFliedIn].transform.DOMove(new Vector3(m_CSMStarIcon[m_StarFliedIn].transform.position.x - 150,
                        m_CSMStarIcon[m_StarFliedIn].transform.position.y - 200, m_CSMStarIcon[m_StarFliedIn].transform.position.z), 0.2f).SetEase(Ease.InCubic);
                    Project2App.PlaySoundEffectOneShotByGUID(20232);
                    break;
                default:
                    break;
            }
        }
    }

    private void OnStarFlyEnd()
    {
        // On a win the victory music plays once the stars are in.
        if (m_CombatData.starCounter > 0)
            Project2App.instance.PlayBGMusicByGUID(10023, 0.0f);

        // When any bonus chest was won, the chest appears and Update waits for a click. Otherwise
        // the rank-up or the buttons follow directly.
        if (Project2App.instance.combatManager.GotedAttackBonus.type1 > 0 ||
            Project2App.instance.combatManager.GotedAttackBonus.type2 > 0 ||
            Project2App.instance.combatManager.GotedAttackBonus.type3 > 0) // show chest and need player input to open          
        {            
            m_CSMTreasureBoxEffect.SetActive(true);
            m_CSMTreasureBoxEffect.transform.localScale = new Vector3(1.5f, 1.5f, 1);
            m_CSMTreasureBoxEffect.transform.DOScale(new Vector3(1.0f, 1.0f, 1), 0.2f).SetEase(Ease.InCubic);
            m_IsWaitForBoxOpen = true;                        
        }
        else // enable button
        {
            // check if there is pvpUpdate
            if (m_NewPvpLv > 0)
            {
                // Without a chest the rank-up panel comes after 2 s and the buttons after 5 s, 1 s
                // sooner than after a chest.
                Invoke("ShowRankUpgradePanel", 2.0f);
                Invoke("EnableCSMButton", 5.0f);
            }
            else
                EnableCSMButton();
        }
    }    

    private void BeginShowTreasureBoxGoldSPAnimation(int type, int income)
    {
        if (income <= 0)
            return;

        // The particle count grows with the square of log base 8 of the amount. Example: 4,096
        // gives 4 × 4 / 1.5 ≈ 10.7, so 10. It is clamped to 1 to 100.
        int effectSplit = (int)(Mathf.Log((float)income, 8) * (Mathf.Log((float)income, 8) / 1.5f));
        if (effectSplit <= 0)
            effectSplit = 1;
        else if (effectSplit > 100)
            effectSplit = 100;

        // The first particle is flagged so its arrival starts the count-up. The rest are staggered
        // 0.05 s apart.
        ShowTreasureBoxGoldSPAnimation(type, true);
        for (int i = 1; i < effectSplit; i++)
        {
            float time = (float)i * 0.05f;
            if (type == 0)
                Invoke("ShowTreasureBoxGoldAnimation", time);
            else if (type == 1)
                Invoke("ShowTreasureBoxSPAnimation", time);
        }        
    }

    private void ShowTreasureBoxGoldAnimation()
    {
        ShowTreasureBoxGoldSPAnimation(0, false);
    }

    private void ShowTreasureBoxSPAnimation()
    {
        ShowTreasureBoxGoldSPAnimation(1, false);
    }

    /// <summary>
    /// One gold or soul particle spawns at the open chest, with a little jitter, and flies to the
    /// gold or soul icon on the summary.
    /// </summary>
    public void ShowTreasureBoxGoldSPAnimation(int type, bool first)
    {
        GameObject refObj = null;
        if (type == 0)
            refObj = Resources.Load("Prefabs/Effect/Gold_PL_CSM") as GameObject;
        else if (type == 1)
            refObj = Resources.Load("Prefabs/Effect/Soul_PL_CSM") as GameObject;

        GameObject gameObject = Instantiate(refObj) as GameObject;

        Vector3 position = new Vector3(m_CSMTreasureBoxOpenEffect.transform.position.x,
            m_CSMTreasureBoxOpenEffect.transform.position.y,
            m_CSMTreasureBoxOpenEffect.transform.position.z - 1.0f);
        position.x += UnityEngine.Random.Range(-5, 5);
        position.y += UnityEngine.Random.Range(-5, 5);
        gameObject.transform.position = position;        

        ResourceIconAnimator iconAnim = gameObject.GetComponent<ResourceIconAnimator>();

        if (type == 0)
            gameObject.GetComponent<ResourceIconAnimator>().Init(m_CSMGotGoldIcon.transform, 600.0f, false, ENUM_ResourceIconAnimateType.ENUM_ResourceIconAnimateType_1, ShowCSMGoldIconEffect, true);        
        else if (type == 1)
            gameObject.GetComponent<ResourceIconAnimator>().Init(m_CSMGotSPIcon.transform, 600.0f, false, ENUM_ResourceIconAnimateType.ENUM_ResourceIconAnimateType_1, ShowCSMSPIconEffect, true);
        
        // The arrival callbacks run the count-up and icon pop only when their first argument is
        // true. Other particles only play the spark and sound.
        iconAnim.BoolAttrib = first;
        gameObject.SetActive(true);                        
    }

    public void ShowCSMGoldIconEffect(bool first, int oldValue)
    {
        GameObject refObj = Resources.Load("Prefabs/Effect/UI_effect/Ui_GetGold") as GameObject;
        GameObject gameObject = Instantiate(refObj) as GameObject;
        gameObject.transform.position = m_CSMGotGoldIcon.transform.position;
        Destroy(gameObject, 3.0f);
        Project2App.PlaySoundEffectOneShotByGUID(20020);

        if (first)
        {
            // The bonus gold label counts from 0 to the bonus over 0.6 s while the gold icon pops
            // and settles.
            DOTween.To(new DOSetter<float>(UpdateCSMBounsGoldTextWithAnimation), 0, m_GotedBonusGold, 0.6f);
            DOTween.Sequence()
                .Append(m_CSMGotGoldIcon.transform.DOScale(new Vector3(1.2f, 1.2f, 1), 0.3f).SetEase(Ease.InElastic, 0.3f, 0f))
                .Append(m_CSMGotGoldIcon.transform.DOScale(new Vector3(1.0f, 1.0f, 1), 0.3f).SetEase(Ease.OutElastic, 0.3f, 0f));            
        }        
    }

    public void ShowCSMSPIconEffect(bool first, int oldValue)
    {
        GameObject refObj = Resources.Load("Prefabs/Effect/UI_effect/Ui_GetSoul") as GameObject;
        GameObject gameObject = Instantiate(refObj) as GameObject;
        gameObject.transform.position = m_CSMGotSPIcon.transform.position;
        Destroy(gameObject, 3.0f);
        Project2App.PlaySoundEffectOneShotByGUID(20021);

        if (first)
        {
            DOTween.To(new DOSetter<float>(UpdateCSMBounsSPTextWithAnimation), 0, m_GotedBonusSP, 0.6f);
            DOTween.Sequence()
                .Append(m_CSMGotSPIcon.transform.DOScale(new Vector3(1.2f, 1.2f, 1), 0.3f).SetEase(Ease.InElastic, 0.3f, 0f))
                .Append(m_CSMGotSPIcon.transform.DOScale(new Vector3(1.0f, 1.0f, 1), 0.3f).SetEase(Ease.OutElastic, 0.3f, 0f));
        }
    }

    private void UpdateCSMBounsGoldTextWithAnimation(float value)
    {
        // The float is shown with no decimals, so 1234.6 shows as "+1,235".
        m_CSMGotBonusGoldNumberText.text = "+" + string.Format("{0:N0}", value);
    }

    private void UpdateCSMBounsSPTextWithAnimation(float value)
    {
        m_CSMGotBonusSPNumberText.text = "+" + string.Format("{0:N0}", value);
    }

    private void OnCSMReplayButtonClick(tk2dUIItem clickedUIItem) {
    }

    /// <summary>
    /// Leaves the summary: effects off, pending star invokes cancelled, combat exited. Revenge and
    /// practice return to the main scene, and others reopen the last PvP or PvE menu.
    /// </summary>
    private void OnCSMBackToMapMenuButtonClick(tk2dUIItem clickedUIItem)
    {
        for (int i = 0; i < 3; i++)
        {
            m_CSMTreasureBoxItemEffect[i].SetActive(false); //hide bonus icon effet
        }
        for (int i = 0; i < m_SummaryBgEffect.Length; i++)
        {
            m_SummaryBgEffect[i].SetActive(false);
        }

        // The confirm countdown is cancelled in case it is still running when the player backs out
        // from preview.
        EndBattleConfirm();

        for (int i = 0; i < m_CSMStarIcon.Length; i++)
        {
            iTween.Stop(m_CSMStarIcon[i].gameObject);
        }        
        // A pending OnStarFlyEnd is cancelled so the chest prompt and rank-up cannot appear after
        // leaving.
        if (IsInvoking("OnWaitEndStarFlyAgain"))
            CancelInvoke("OnWaitEndStarFlyAgain");
        if (IsInvoking("OnStarFlyEnd"))
            CancelInvoke("OnStarFlyEnd");
        
        Project2App.instance.combatManager.ExitCombat();        
        m_CombatSummaryMenu.SetActive(false);
        
        if (m_CombatData.mode == ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Revenge ||
            m_CombatData.mode == ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice) //暫時處理
            BackToMainState();
        else
            OpenPVPPVEMenu();
    }

    private void EnableCSMButton()
    {
        m_CSMReplayButton.enabled = true;
        m_CSMBackToMapMenuButton.enabled = true;
    }

    /// <summary>
    /// The rank-up panel scales in from triple size over 0.66 s. Its sound follows 0.33 s later and
    /// it fades out after 3 s.
    /// </summary>
    private void ShowRankUpgradePanel()
    {
        m_RankUpgradePanel.SetActive(true);
        m_RankUpgradePanel.transform.localScale = new Vector3(3f, 3f, 1);
        m_RankUpgradePanel.transform.DOScale(new Vector3(1f, 1f, 1), 0.66f).SetEase(Ease.InQuart);                        
        m_RankUpgradePVPIcon.SetSpriteByExp(m_NewPvpPoint);        
        m_RankUpgradeText.text = GameDataDB.StrID(5112);        
        // Rank names are stored one above the trophy index. Example: index 3 reads record 4.
        S_PvpLv_Tmp pvpLvTmp = GameDataDB.PvpLvDB.GetData(m_NewPvpLv + 1);
        m_RankUpgradeRankText.text = pvpLvTmp.Name_CH;        
        m_RankUpgradeEffect.SetActive(true);
        Invoke("FadeOutUpgradePanel", 3.0f);
        Invoke("PlayRankUpgradeSound", 0.33f);
    }

    private void PlayRankUpgradeSound()
    {
        Project2App.PlaySoundEffectOneShotByGUID(20234);
    }

    private void FadeOutUpgradePanel()
    {
        // The panel shrinks to nothing over 0.33 s, then deactivates.
        m_RankUpgradePanel.transform.DOScale(new Vector3(0f, 0f, 1), 0.33f).SetEase(Ease.InQuart).OnComplete(CloseOutUpgradePanel);
    }

    private void CloseOutUpgradePanel()
    {
        m_RankUpgradePanel.SetActive(false);
    }

    ///////// battle message


    public void ShowBattleMessage(string message) {
        m_BattleMessageMenu.SetActive(true);
        m_BattleMessageText.text = message;
    }

    public void HideBattleMessage() {
        m_BattleMessageMenu.SetActive(false);
    }

    ///////////////// endbattle button

    private void OnEndBattleButtonClick(tk2dUIItem clickedUIItem) {
        Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(5010)); // "戦闘を終了"
        Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(5011)); // "戦闘を終了しますか？"
        Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnEndBattleOKClick);
        Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(OnEndBattleCancelClick);
        Singleton<GUIOKCancelBox>.instance.OpenEX();
    }

    private void OnEndBattleOKClick(tk2dUIItem uiItem) {                
        Singleton<GUIOKCancelBox>.instance.CloseEX();
        Project2App.instance.combatManager.EndCombat();
    }

    private void OnEndBattleCancelClick(tk2dUIItem uiItem) {
        Singleton<GUIOKCancelBox>.instance.CloseEX();
    }

    public bool IsMouseOnEndBattleButton() {
        // True when the mouse ray from the GUI camera hits the end-battle button.
        if (IsMouseOnButton(m_EndBattleButton)) {
            return true;
        }
        return false;
    }

    ////////////// replay

    public void PrepareStartReplay() {
        // The opening battle waits 19 s for the story before replaying. Other replays wait 2 s.
        // Either waits on until the map is made and its replayer attached.
        if (m_CombatData.state == ENUM_CombatState.ENUM_CombatState_OpenningBattle) {
            //開戰前立刻播放開場劇情
            m_OpenningBattleStory.SetActive(true);

            //開場劇情scenario.Default.2; ±0 1 [open01上(5秒)] 2 [open02（6秒）] 3 [open03（5秒）] 4 [open04上（3秒）] 5 [open05（4秒）] 6 [open06上（5秒）]
            Invoke("StartReplay", 19f);
        }            
        else        
            Invoke("StartReplay", 2f);        
    }

    private void StartReplay() {                
        if (Project2App.instance.combatManager.CombatReplayer == null) { Invoke("StartReplay", 0f); return; }
        // The story object is removed once the replay itself starts.
        if (m_CombatData.state == ENUM_CombatState.ENUM_CombatState_OpenningBattle)
            Destroy(m_OpenningBattleStory);
        Project2App.instance.combatManager.CombatReplayer.Replay();
    }

    /////////////

    private void OnExitReplayButtonClick(tk2dUIItem clickedUIItem) {
        // Leaving a replay resets the game speed first so the main scene does not run at 2x or 4x.
        Time.timeScale = 1.0f;
        Project2App.instance.combatManager.StopAllAI();
        Project2App.instance.combatManager.ExitCombat();
        Project2App.instance.combatManager.CombatReplayer.Stop();
        BackToMainState();
    }

    private void OnReplaySpeedUpButtonClick(tk2dUIItem clickedUIItem) {        
        // The speed cycles 1x to 2x to 4x and back to 1x. Any other time scale is left alone and
        // only the font is refreshed.
        if (Time.timeScale == 1.0f)
        {
            Time.timeScale = 2.0f;
            m_ReplaySpeedUpButtonText.text = "2X";
        }            
        else if (Time.timeScale == 2.0f)
        {
            Time.timeScale = 4.0f;
            m_ReplaySpeedUpButtonText.text = "4X";
        }
        else if (Time.timeScale == 4.0f)
        {
            Time.timeScale = 1.0f;
            m_ReplaySpeedUpButtonText.text = "1X";
        }
        m_ReplaySpeedUpButtonText.GetComponent<MitShadowText>().UpdateFont();
    }

    /////////////

    public void BeforeEndReplay() {
        // Speed returns to normal and all invokes stop, then the replay summary opens after 2.5 s.
        Time.timeScale = 1.0f;
        CancelInvoke();        
        Invoke("ShowReplaySummaryMenu", 2.5f);
    }

    ////////////////

    public void ShowReplaySummaryMenu() {
        // The replay summary shows stars, percent, troops used and resources. Its win or lose art
        // and music follow the star count.
        CloseInCombatUI();

        Project2App.instance.AddShowTranslucentMaskMenuList(this.gameObject);
        m_ReplaySummaryMenu.SetActive(true);

        if (m_CombatData.starCounter > 0) { // win
            m_CSMLoseWinPic.SetSprite("Pic_Win_Big_new");
            Project2App.instance.PlayBGMusicByGUID(10023, 0.0f);
        }
        else {// lose
            m_CSMLoseWinPic.SetSprite("Pic_Lose_Big_new");
            Project2App.instance.PlayBGMusicByGUID(10024, 0.0f);
        }

        // One filled star appears for each star earned, from the left.
        for (int i = 0; i < m_CombatData.starCounter; i++)
            m_RSMStarIcon[i].gameObject.SetActive(true);

        m_RSMPercentText.text = m_CombatData.gotedPercent.ToString() + "%";

        // The replay list builds its graphics each time this menu opens, unlike the combat summary
        // list built once in Awake.
        m_RSMSandTroopsList.CreateListGraphics();
        m_RSMSandTroopsList.m_ScrollableArea.OnScroll += m_RSMSandTroopsList.OnScroll;
        m_RSMSandTroopsCaption.text = GameDataDB.StrID(5104); // "戦場の倍率"

        //defense Troops
        List<SentTroops> sendTroops = Project2App.instance.combatManager.GetSentTroops();
        List<int> totalTroops = new List<int>();

        for (int j = 0; j < Project2App.instance.combatManager.UsedGodPower.Count; j++)
        {
            totalTroops.Add(10000 + Project2App.instance.combatManager.UsedGodPower[j].guid);
        }

        for (int j = 0; j < sendTroops.Count; j++)
        {
            int citizenGUID = sendTroops[j].guid;
            totalTroops.Add(citizenGUID);
        }

        m_RSMSandTroopsList.m_DisplayData = totalTroops;
        m_RSMSandTroopsList.UpdateListGraphics();
        m_RSMSandTroopsList.RefreshAllListObject();
        m_RSMTotalSandTroopsText.text = GameDataDB.StrID(5105) + Project2App.instance.combatManager.SentTroopsCount.ToString() + GameDataDB.StrID(5106);

        m_RSMGotGoldNumberText.text = "x" + string.Format("{0:N0}", m_CombatData.gotedGold);
        m_RSMGotGoldProgressBar.Value = 0.0f;
        DOTween.To(() => { return m_RSMGotGoldProgressBar.Value; }, x => { m_RSMGotGoldProgressBar.Value = x; }, (float)m_CombatData.gotedGold / (float)m_CombatData.resGold, 1.0f).SetEase(Ease.Linear);

        m_RSMGotSPNumberText.text = "x" + string.Format("{0:N0}", m_CombatData.gotedSP);
        m_RSMGotSPProgressBar.Value = 0.0f;
        DOTween.To(() => { return m_RSMGotSPProgressBar.Value; }, x => { m_RSMGotSPProgressBar.Value = x; }, (float)m_CombatData.gotedSP / (float)m_CombatData.resSP, 1.0f).SetEase(Ease.Linear);        
    }
    
    public void OnRSMReturnButtonClick(tk2dUIItem clickedUIItem)
    {        
        // Returning from the replay summary always goes back to the main scene.
        Project2App.instance.combatManager.ExitCombat();        
        BackToMainState();        
    }

    /// <summary>
    /// Mercenary cooldowns last 10 s. Example: 4 s after dying the bar reads 0.4. At 1.0 the slot
    /// becomes ready and the guild tab count goes up.
    /// </summary>
    private void UpdateMercenaryProgressBar() {
        if (m_HaveMercenary) {
            for (int i = 0; i < m_BarrackSubMenus[m_BarrackSubMenus.Count - 1].citizenItems.Count; i++) {
                UIItemBarrackCitizen mercenaryCitizenItem = m_BarrackSubMenus[m_BarrackSubMenus.Count - 1].citizenItems[i];
                if (mercenaryCitizenItem.guid != -1 && mercenaryCitizenItem.citizenButton.enabled == false && mercenaryCitizenItem.deadTime > 0) {
                    mercenaryCitizenItem.colddownProgressBar.Value = (Time.time - mercenaryCitizenItem.deadTime) / 10.0f;
                    if (mercenaryCitizenItem.colddownProgressBar.Value >= 1.0f) {
                        mercenaryCitizenItem.deadTime = 0;
                        mercenaryCitizenItem.colddownProgressBar.gameObject.SetActive(false);
                        mercenaryCitizenItem.citizenButton.enabled = true;
                        mercenaryCitizenItem.disableMask.gameObject.SetActive(false);

                        m_BarrackSubMenus[m_BarrackSubMenus.Count - 1].leftTroops += 1;
                        // The guild tab sits at the same index as the last row, since tabs and
                        // rows line up.
                        m_BarrackTabs[m_BarrackSubMenus.Count - 1].numberText.text = "x" + m_BarrackSubMenus[m_BarrackSubMenus.Count - 1].leftTroops.ToString();
                    }
                }
            }
        }
    }
    
    /// 開場戰鬥
    private void OnGetSaveBackButtonClick(tk2dUIItem clickedUIItem)
    {        
        // 由開場戰鬥取回進度
        if (Project2App.instance.FacebookSys.IsLoggedIn())
        {
            FacebookRole roleProfile = FacebookLogin.GetPlayerProfile();

            if (roleProfile != null)
            {
                string FBId = roleProfile.Id;
                string FBName = roleProfile.Name;
                FacebookLoginSuccess(FBId, FBName);
            }
            else
            {
                Singleton<GUIMessageBox>.instance.Show("取得Facebook profile失敗, 無法取回進度.", "取得Facebook profile失敗", ENUM_MessageBoxType.OK, OnGetSaveBackMessageClose);
                // The old z is saved and the box is pulled to z -500 so it draws in front of the
                // battle HUD.
                m_GUIMessageBoxZ = Singleton<GUIMessageBox>.instance.transform.position.z;
                Singleton<GUIMessageBox>.instance.transform.position = new Vector3(Singleton<GUIMessageBox>.instance.transform.position.x, Singleton<GUIMessageBox>.instance.transform.position.y, -500);
            }
        }
        else
        {
            Project2App.instance.FacebookSys.FBLoginFacebook(FacebookLoginSuccess, FacebookLoginFail);
            Debug.Log("開始登入Facebook");
        }
    }

    private void OnGetSaveBackMessageClose(tk2dUIItem uiItem)
    {
        // Closing the message box puts its z back to the saved value.
        Singleton<GUIMessageBox>.instance.transform.localPosition = new Vector3(Singleton<GUIMessageBox>.instance.transform.localPosition.x, Singleton<GUIMessageBox>.instance.transform.localPosition.y, m_GUIMessageBoxZ);
    }

    /// <summary>
    /// Recovering the account connects to the policy server with the Facebook id as the account to
    /// retrieve. The name is not used.
    /// </summary>
    private void FacebookLoginSuccess(string facebookID, string facebookName)
    {
        PolicyServerSetting policyServer = Project2App.instance.GetPolicyServerSetting();

        Debug.Log("登入Policy Server IP[" + policyServer.ServerIP + "] Port[" + policyServer.ServerPort + "]");
        Project2App.instance.serverSevice.SetPolicyServerConnectServerInfo(policyServer.ServerIP, policyServer.ServerPort);
        Project2App.instance.serverSevice.SetPolicyRetrieveAccount(facebookID);
        Project2App.instance.serverSevice.ConnectToPolicyServer();
    }

    private void FacebookLoginFail()
    {
        // The message box is pulled in front as in the profile failure case, and its z is restored
        // when it closes.
        Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1829) /* 1829 失敗了 */, GameDataDB.StrID(1828) /* 1828 登入Facebook失敗 */, ENUM_MessageBoxType.OK, OnGetSaveBackMessageClose);
        m_GUIMessageBoxZ = Singleton<GUIMessageBox>.instance.transform.position.z;
        Singleton<GUIMessageBox>.instance.transform.position = new Vector3(Singleton<GUIMessageBox>.instance.transform.position.x, Singleton<GUIMessageBox>.instance.transform.position.y, -500);
    }

    private void OnSkipOpenningBattleButtonClick(tk2dUIItem clickedUIItem)
    {
        // Skipping ends the combat through the combat manager like a normal end, then logs an
        // analytics event.
        Project2App.instance.combatManager.EndCombat();

        // 記錄跳過開戰時間
        Dictionary<string, object> eventPage = new Dictionary<string, object>();
        eventPage.Add("None", 0);
        Project2App.instance.m_TalkingDataManager.OnEvent("SkipOpening", eventPage);
    }
    public void StartTargetingTutorial() {
        // The targeting tutorial opens 2.5 s after being asked for.
        Invoke("OpenTargetingTutorial", 2.5f);
    }
    
    private void OpenTargetingTutorial()
    {        
        m_TargetingTutorial = Instantiate(Resources.Load("Prefabs/HUD/UserGuideUI/UserGuide_TargetingToturial") as GameObject) as GameObject;
        m_TargetingTutorial.SetActive(true);
        m_TargetingTutorial.transform.parent = m_MiddleCenterAnchor.transform;
        m_TargetingTutorial.transform.localPosition = new Vector3(0.0f, 0.0f, -400.0f);

        tk2dCameraAnchor dialogBtnAnchor = m_TargetingTutorial.transform.Find("Anchor (LowerRight)").GetComponent<tk2dCameraAnchor>();
        // The tutorial's lower-right anchor follows the GUI camera, so its buttons stay in the
        // screen corner.
        dialogBtnAnchor.AnchorCamera = Project2App.instance.mit2DSystem.GetGUICamera().ScreenCamera;

        m_TargetingTutorialStep1Button = m_TargetingTutorial.transform.Find("Anchor (LowerRight)/Step1Button").GetComponent<tk2dUIItem>();
        m_TargetingTutorialStep2Button = m_TargetingTutorial.transform.Find("Step2Button").GetComponent<tk2dUIItem>();
        m_TargetingTutorialStep2Button.gameObject.SetActive(false);
        m_TargetingTutorialStep1Button.OnClickUIItem += OnTargetingTutorialStep1ButtonClick;
        m_TargetingTutorialStep2Button.OnClickUIItem += OnTargetingTutorialStep2ButtonClick;
        m_TargetingTutorialGuide1 = m_TargetingTutorial.transform.Find("Anchor (LowerRight)/Guide1").gameObject;
        m_TargetingTutorialGuide1Text = m_TargetingTutorial.transform.Find("Anchor (LowerRight)/Guide1/Desc").GetComponent<TextMesh>();
        m_TargetingTutorialGuide1Text.text = GameDataDB.StrID(4500);
        m_TargetingTutorialGuide1.SetActive(true);
        // Game time stops until step 2 is pressed.
        Time.timeScale = 0.0f;        
    }

    /// <summary>
    /// Step 1 hides its button and guide and shows the step 2 button.
    /// </summary>
    private void OnTargetingTutorialStep1ButtonClick(tk2dUIItem clickedUIItem) {        
        m_TargetingTutorialStep1Button.gameObject.SetActive(false); 
        m_TargetingTutorialGuide1.SetActive(false);
        m_TargetingTutorialStep2Button.gameObject.SetActive(true);        
    }

    /// <summary>
    /// Step 2 resumes time, casts the targeting tactical for the tutorial, marks guide 13 as played
    /// and unlocks the camera that Initialize locked for it.
    /// </summary>
    private void OnTargetingTutorialStep2ButtonClick(tk2dUIItem clickedUIItem) {
        Time.timeScale = 1.0f;
        m_TargetingTutorialStep2Button.gameObject.SetActive(false);
        
        TacticalTargeting tactical = Project2App.instance.combatManager.StartCastTargetingTactical();
        tactical.CastTacticalForToturial(2, null);
        
        Singleton<GUIUserGuide>.instance.SetUserGuidePlayed(13);
        Project2App.instance.mit2DSystem.UnLockMainCamera();
        Destroy(m_TargetingTutorial);
    }

    /// <summary>
    /// 教學: 以兵營格子的按鈕派出市民，與玩家按下相同
    /// </summary>
    public void DoDispatchCitizenTutorial(tk2dUIItem citizenButton)
    {
        // Tutorial dispatches go through the same state and energy checks as a player click.
        OnCitizenButtonClick(citizenButton);
    }

    /// <summary>
    /// 教學: 打開各兵營列的整列派兵按鈕
    /// </summary>
    public void OpenSendRowButton()
    {
        for (int i = 0; i < m_BarrackSubMenus.Count; i++)
        {
            // Rows without a send button are skipped. In the opening battle this re-enables the
            // buttons OpenBarrackMenu disabled.
            if (m_BarrackSubMenus[i].sendRowButton != null)
                m_BarrackSubMenus[i].sendRowButton.enabled = true;
        }
    }

    public void StartAdvanceTutorial() {
        // The first step of the advance tutorial runs 1.8 s after being asked for.
        Invoke("AdvanceTutorialStep1", 1.8f);
    }

    private void AdvanceTutorialStep1()
    {
        // Guide 215 is shown and game time stops until step 2 of the advance tutorial resumes it.
        Singleton<GUIUserGuide>.instance.ShowUserGuide(215);
        Time.timeScale = 0.0f;
    }               

    /// <summary>
    /// This builds the advance tutorial UI in the same way as the targeting tutorial, under the
    /// middle anchor at z -400.
    /// </summary>
    public void AdvanceTutorialStep2() {        
        m_AdvanceTutorial = Instantiate(Resources.Load("Prefabs/HUD/UserGuideUI/UserGuide_AdvanceToturial") as GameObject) as GameObject;
        m_AdvanceTutorial.SetActive(true);
        m_AdvanceTutorial.transform.parent = m_MiddleCenterAnchor.transform;
        m_AdvanceTutorial.transform.localPosition = new Vector3(0.0f, 0.0f, -400.0f);

        tk2dCameraAnchor dialogBtnAnchor = m_AdvanceTutorial.transform.Find("Anchor (LowerRight)").GetComponent<tk2dCameraAnchor>();
        dialogBtnAnchor.AnchorCamera = Project2App.instance.mit2DSystem.GetGUICamera().ScreenCamera;

        m_AdvanceTutorialStep1Button = m_AdvanceTutorial.transform.Find("Anchor (LowerRight)/Step1Button").GetComponent<tk2dUIItem>();
        m_AdvanceTutorialStep2Button = m_AdvanceTutorial.transform.Find("Step2Button").GetComponent<tk2dUIItem>();
        m_AdvanceTutorialStep2Button.gameObject.SetActive(false);
        m_AdvanceTutorialStep1Button.OnClickUIItem += OnAdvanceTutorialStep1ButtonClick;
        m_AdvanceTutorialStep2Button.OnClickUIItem += OnAdvanceTutorialStep2ButtonClick;
        m_AdvanceTutorialGuide1 = m_AdvanceTutorial.transform.Find("Anchor (LowerRight)/Guide1").gameObject;
        m_AdvanceTutorialGuide1Text = m_AdvanceTutorial.transform.Find("Anchor (LowerRight)/Guide1/Desc").GetComponent<TextMesh>();
        m_AdvanceTutorialGuide1Text.text = GameDataDB.StrID(4501);
        m_AdvanceTutorialGuide1.SetActive(true);
    }

    private void OnAdvanceTutorialStep1ButtonClick(tk2dUIItem clickedUIItem) {        
        m_AdvanceTutorialStep1Button.gameObject.SetActive(false);
        m_AdvanceTutorialGuide1.SetActive(false);
        m_AdvanceTutorialStep2Button.gameObject.SetActive(true);        
    }

    /// <summary>
    /// Step 2 resumes time, locks and highlights the advance button, casts the advance tactical on
    /// a fixed map tile, marks guide 36 as played and unlocks the camera.
    /// </summary>
    private void OnAdvanceTutorialStep2ButtonClick(tk2dUIItem clickedUIItem) {
        Time.timeScale = 1.0f;
        m_AdvanceTutorialStep2Button.gameObject.SetActive(false);
        instance.m_AdvanceTacticalButton.button.enabled = false;
        instance.m_AdvanceTacticalButton.highlightMask.SetActive(true);
        TacticalAdvance advanceTactical = Project2App.instance.combatManager.StartCastAdvanceTactical();
        advanceTactical.CastTactical(Project2App.instance.mapManager.GetTile(1122u));

        Singleton<GUIUserGuide>.instance.SetUserGuidePlayed(36);
        Project2App.instance.mit2DSystem.UnLockMainCamera();
        Destroy(m_AdvanceTutorial);
    }

    public float GetLocalScale() {
        return gameObject.transform.localScale.x;
    }
    
    /// <summary>
    /// True when the mouse is over any registered input-eating collider. 3D colliders are tested by
    /// a ray from the GUI camera, and 2D colliders by the mouse's world point.
    /// </summary>
    public bool IsOnEatInputCollider()
    {        
        Ray ray = Project2App.instance.mit2DSystem.GetGUICamera().camera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;

        for (int i = 0; i < m_EatInputColliders.Count; i++)
        {
            if (m_EatInputColliders[i].Raycast(ray, out hit, Mathf.Infinity))            
                return true;                            
        }

        for (int i = 0; i < m_EatInputCollider2Ds.Count; i++)
        {
            // The mouse position is turned into a GUI-camera world point and reduced to x and y
            // for the 2D test.
            bool result = m_EatInputCollider2Ds[i].OverlapPoint((Vector2)Project2App.instance.mit2DSystem.GetGUICamera().camera.ScreenToWorldPoint(Input.mousePosition));
            if (result)
                return result;
        }

        return false;
    }
            
    /// <summary>
    /// Only the god power, tactical and end-battle buttons count here. The barrack is checked by
    /// IsMouseOnBarrackUI.
    /// </summary>
    public bool IsMouseOnUI() {                
        if (instance.IsMouseOnGodPowerButtons() ||
            instance.IsMouseOnTargetingTacticalButton() ||
            instance.IsMouseOnAdvanceTacticalButton() ||
            instance.IsMouseOnEndBattleButton())
            return true;                
        return false;
    }

    /// <summary>
    /// True when the mouse ray hits the barrack background or any barrack tab, guild tab included.
    /// </summary>
    public bool IsMouseOnBarrackUI()
    {
        Ray ray = Project2App.instance.mit2DSystem.GetGUICamera().camera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        
        BoxCollider boxCollider = m_BarrackMenu.GetComponent<BoxCollider>();        
        if (boxCollider.Raycast(ray, out hit, Mathf.Infinity))
        {
            return true;
        }

        for (int i = 0; i < m_BarrackTabs.Count; i++)
        {
            boxCollider = m_BarrackTabs[i].itemObject.GetComponent<BoxCollider>();
            if (boxCollider.Raycast(ray, out hit, Mathf.Infinity))
            {
                return true;
            }
        }
        
        return false;
    }

    public bool IsMouseOnButton(tk2dUIItem button) {
        // Each call casts a ray from the GUI camera through the mouse against the button's own box
        // collider only.
        Ray ray = Project2App.instance.mit2DSystem.GetGUICamera().camera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;

        BoxCollider boxCollider = button.GetComponent<BoxCollider>();
        if (boxCollider.Raycast(ray, out hit, Mathf.Infinity))
            return true;
        return false;
    }

    /// <summary>
    /// Returns false when the opponent's resources would overflow storage after paying the fee.
    /// Example: 5,000 gold, 500 fee, 4,000 on offer against an 8,000 cap gives 8,500 and returns
    /// false. Soul has no fee to subtract.
    /// </summary>
    public bool CheckIfEnoughResourceSpace()
    {
        int curGold = Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
        int curGoldMax = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resGoldMax;
        int curSP = Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp;
        int curSPMax = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resSPMax;

        int preparePrice = 0;
        if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Pve)
            preparePrice = CombatManager.CalPrepareCombatFee(true);
        else
            preparePrice = CombatManager.CalPrepareCombatFee(false);

        if (m_CombatData.resGold + curGold - preparePrice > curGoldMax || m_CombatData.resSP + curSP > curSPMax)        
            return false;        
        else 
            return true;
    }

    private void NoEnoughResourceSpaceAttackConfirm(tk2dUIItem uiItem)
    {
        // Confirming the storage warning starts the combat anyway.
        NotifyServerBeginCombat();
    }

    /// <summary>
    /// Called when the battle moves on from preview. It hides the confirm and ticket panels, grows
    /// the PvE opponent panel by 30 in Event mode and 43 otherwise, and moves the PvP point panel
    /// down the 43 units Initialize raised it.
    /// </summary>
    public void SwitchToPrepare()
    {
        m_BattleConfirmMenu.SetActive(false);
        m_PractiseTicketPanel.SetActive(false);
        if(m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Event)
            m_PVEOpponentBaseDataMenu.dimensions = new Vector2(m_PVEOpponentBaseDataMenu.dimensions.x, m_PVEOpponentBaseDataMenu.dimensions.y + 30);
        else
            m_PVEOpponentBaseDataMenu.dimensions = new Vector2(m_PVEOpponentBaseDataMenu.dimensions.x, m_PVEOpponentBaseDataMenu.dimensions.y + 43);

        m_PVPPointInfoPanel.transform.position = new Vector3(m_PVPPointInfoPanel.transform.position.x, m_PVPPointInfoPanel.transform.position.y - 43, m_PVPPointInfoPanel.transform.position.z);
    }
}
