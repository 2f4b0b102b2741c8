/*
 * Runs the ranking menu, which shows the player's own rank, a server-wide list and a friend list,
 * and a row of trophy slots that marks the player's current stage. Awake wires the tab group,
 * buttons and trophy tip buttons. OpenEX builds the lists and slots once, then applies the
 * selected tab. Open refreshes rank, stage and list scroll and registers the menu with GUIRoot, so
 * a click on empty background closes it; Close undoes that registration. Clicking a player's row
 * offers a visit command, and a trophy tip button fills a popup with gift box and event rewards
 * for that stage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

[PrefabAttribute("Prefabs/HUD/Menu/RankMenu")]
public class GUIRankMenu : Singleton<GUIRankMenu>
{

    public GameObject					m_InputMaskCollider;
    
    public tk2dUIItem					m_CloseButton;

    public tk2dUIToggleButtonGroup		m_ToggleButtonGroupTag;
    public TextMesh						m_PersonalRankTitleText;
    public TextMeshPro					m_PersonalRankText;
    public TextMesh						m_NowStage;
    public tk2dSprite					m_NowStageArrow;
    public tk2dUIItem					m_MyRankButton;

    /// <summary>
    /// Slot order follows PvpLvDB record order: slot i shows record i and string 3905+i, and
    /// UpdateRankStage expects the slot count to equal the record count.
    /// </summary>
    public cUI_RankTrophySlot[]			m_TrophySlots		= new cUI_RankTrophySlot[1];
    public GameObject					m_TrophyTip;
    public TextMesh						m_LoginRewardTitle;
    /// <summary>
    /// Holds six entries because OnClickTrophyTipbutton fills exactly six gift box lines.
    /// </summary>
    public TextMesh[]					m_LoginRewardText	= new TextMesh[6];
    public tk2dSprite					m_TrophyTipArrow;
    public TextMesh						m_EventRewardTitle;
    /// <summary>
    /// Used in pairs: entry 2k holds an event name and entry 2k+1 its bonus line, so six entries
    /// show at most three events.
    /// </summary>
    public TextMesh[]					m_EventRewardText	= new TextMesh[6];
    public List<tk2dUIItem>				m_TrophyTipButton	= new List<tk2dUIItem>();
    private int[]						m_TrophyAmount		= new int[] { 0, 200, 400, 600, 800, 1000, 1200 };

    public ServerRankListController		m_ServerRankListController;
    public FriendRankListController		m_FriendRankListController;
	 
    //For 訪問
    public GUIGuildMemberCommand	m_CommandButton;
    /// <summary>
    /// Stays -1 until OnClickRankSlot picks another player; OnClickVisitButton sends whatever value
    /// is stored here.
    /// </summary>
    private int             		m_VisitRoleDBID     = -1;

    /// <summary>
    /// Makes OpenEX call InitUI only on the first opening, so list graphics and trophy slots are
    /// not created twice.
    /// </summary>
    private bool						m_DidInitUI;

    private RankSystem                  m_RankSystem;

    protected virtual void Awake()
    {
        m_RankSystem = Project2App.instance.m_RankSystem;
        m_ToggleButtonGroupTag.OnChange += OnPressTagBtn;
        m_MyRankButton.OnClickUIItem += OnMyRankButtonClick;
        m_CloseButton.OnClickUIItem += OnCloseButtonClick;
        m_CommandButton.m_VisitButton.OnClickUIItem += OnClickVisitButton;
        // Selecting index 0 shows the server list on the first OpenEX, which applies this index
        // through OnPressTagBtn.
        m_ToggleButtonGroupTag.SelectedIndex = 0; //伺服器排行榜是被選中預設
        m_NowStage.text = GameDataDB.StrID(3912); //目前段位 id 3912
        // Every tip button shares one handler, which uses the button's position in this list as
        // the stage index.
        for (int i = 0; i < m_TrophyTipButton.Count; i++)
        {
            tk2dUIItem ui_item = m_TrophyTipButton[i];
            ui_item.OnClickUIItem += OnClickTrophyTipbutton;
        }
    }

    private void Start()
    {
        InitPos();
        InitToogleTagTitle();

        // The count is fixed at six, matching the size of m_LoginRewardText, which
        // OnClickTrophyTipbutton also fills six at a time.
        for (int i = 0; i < 6; i++)
        {
            m_LoginRewardText[i].text = string.Empty;
        }
        for (int i = 0; i < m_EventRewardText.Length; i++)
        {
            m_EventRewardText[i].text = string.Empty;
        }
	}

    private void Update()
    {
        // Closes the visit command popup on a mouse press unless the press lands on the popup's
        // own buttons.
        if (m_CommandButton.GetShow() == true && Input.GetKeyDown(KeyCode.Mouse0) == true &&
            m_CommandButton.IfClickOnButton(Input.mousePosition) == false)
        {
            m_CommandButton.SetHide();
        }

        // Any mouse press hides the trophy tip, including a press on the tip itself.
        if (m_TrophyTip.activeInHierarchy && Input.GetKeyDown(KeyCode.Mouse0))
        {
            m_TrophyTip.SetActive(false);
        }
    }

    public void InitToogleTagTitle()
    {
        // Tab i gets string 3914+i, so the four tabs read strings 3914 to 3917.
        for (int i = 0; i < 4; i++)// 4 個 toggleButton 上面的文字在此設定
        {
            m_ToggleButtonGroupTag.ToggleBtns[i].transform.Find("Text").GetComponent<TextMesh>().text = GameDataDB.StrID(3914 + i);
        }
    }

    public override void OpenEX()
    {
        gameObject.SetActive(true);

        if (m_DidInitUI == false)
        {
            // Builds the list graphics and trophy slots on the first opening only, then sets the
            // flag so later openings skip this step.
            InitUI();
            m_DidInitUI = true;
        }

        // Reapplies the saved tab state, so the same list is shown each time the menu reopens.
        OnPressTagBtn(m_ToggleButtonGroupTag);

        base.OpenEX();
    }

    public override void Open()
    {
        base.Open();
        // Moving the hierarchy to the GUI layer makes it touchable again after CloseEX moved it to
        // TouchDisabled.
        Mit2DUtility.ChangeLayersRecursively(transform, "GUI");

        Project2App.instance.AddShowTranslucentMaskMenuList(gameObject);
        Project2App.instance.mapManager.AddLockInputMenuList(gameObject);

        UpdatePersonalRank();
        UpdateRankStage();

        // Resets both lists to the top scroll position and redraws them, so each opening starts at
        // the first rank.
        m_ServerRankListController.m_ScrollableArea.Value = 0.0f;
        m_ServerRankListController.UpdateListGraphics();
        m_ServerRankListController.RefreshAllListObject();

        m_FriendRankListController.m_ScrollableArea.Value = 0.0f;
        m_FriendRankListController.UpdateListGraphics();
        m_FriendRankListController.RefreshAllListObject();

        // Once registered, a click on empty background lets GUIRoot close this menu through
        // CloseEX.
        GUIRoot.instance.AddOpenUI(this);
    }

    public override void OpenDone()
    {
    }

    public override void Close()
    {
        base.Close();

        // Restores the scale to 1 so the next opening does not start at a scale left behind by the
        // hide animation.
        gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        Project2App.instance.RemoveShowTranslucentMaskMenuList(gameObject);
        Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);

        GUIRoot.instance.RemoveOpenUI(this);
    }

    public override void CloseEX()
    {
        base.CloseEX();
        // Moving the closed menu to the TouchDisabled layer keeps its colliders from taking input.
        Mit2DUtility.ChangeLayersRecursively(transform, "TouchDisabled");
    }

    void OnEnable()
    {
        // Subscribed here and removed in OnDisable, so each enable cycle adds exactly one scroll
        // handler per list.
        m_ServerRankListController.m_ScrollableArea.OnScroll += m_ServerRankListController.OnScroll;
        m_FriendRankListController.m_ScrollableArea.OnScroll += m_FriendRankListController.OnScroll;
    }

    void OnDisable()
    {
        m_ServerRankListController.m_ScrollableArea.OnScroll -= m_ServerRankListController.OnScroll;
        m_FriendRankListController.m_ScrollableArea.OnScroll -= m_FriendRankListController.OnScroll;
    }

    public void InitUI()
    {
        //前五十List
        m_ServerRankListController.InitList();
        m_ServerRankListController.CreateListGraphics();
        m_ServerRankListController.UpdateListGraphics();
        m_ServerRankListController.RefreshAllListObject();

        //好友List
        m_FriendRankListController.InitList();
        m_FriendRankListController.CreateListGraphics();
        m_FriendRankListController.UpdateListGraphics();
        m_FriendRankListController.RefreshAllListObject();

        //Text
        m_PersonalRankTitleText.text = GameDataDB.StrID(3904);    //廉貞

        //目前段位
        Vector3 tempPos = m_NowStageArrow.transform.localPosition;
        // Puts the arrow 10 units past the horizontal half-width of the rendered stage label.
        tempPos.x = m_NowStage.renderer.bounds.extents.x + 10;
        m_NowStageArrow.transform.localPosition = tempPos;

        //上方勳章
        TrophyData tempData = new TrophyData();
        int count = m_TrophySlots.Length;
        for (int i = 0; i < count; i++)
        {

            S_PvpLv_Tmp tempTrophy = GameDataDB.PvpLvDB.GetData(i);
            if (tempTrophy == null)
            {

                tempData.m_Amount = 0;
            }
            else
            {
                // The slot shows the level's Score plus one; for example, a record with Score 199
                // shows 200, and a missing record shows 0.
                tempData.m_Amount = tempTrophy.Score+1;
            }
            tempData.m_Index = i;
            tempData.m_Name = GameDataDB.StrID(3905+i);
            cUI_RankTrophySlot trophySlot = m_TrophySlots[i];
            trophySlot.SetData(tempData);
        }
    }

    public void UpdatePersonalRank()
    {

        m_PersonalRankText.text = m_RankSystem.m_MyRank.ToString();

        // Ranks 1, 2 and 3 each get their own gradient, and every other value, including 0 or a
        // negative, gets the normal one.
        switch (m_RankSystem.m_MyRank)
        {
            case 1:
                m_PersonalRankText.colorGradient = RankGradient.GetFirstGradient();
                break;
            case 2:
                m_PersonalRankText.colorGradient = RankGradient.GetSecondGradient();
                break;
            case 3:
                m_PersonalRankText.colorGradient = RankGradient.GetThirdGradient();
                break;
            default:
                m_PersonalRankText.colorGradient = RankGradient.GetNormalGradient();
                break;
        }
        // Top-three ranks use font size 470 and all others 280; for example, rank 3 uses 470 and
        // rank 4 uses 280.
        if (m_RankSystem.m_MyRank >= 1 && m_RankSystem.m_MyRank <= 3)
        {
            m_PersonalRankText.fontSize = 470;
        }
        else
        {
            m_PersonalRankText.fontSize = 280;
        }
    }

    

    public void UpdateRankStage()
    {
        //處理段位
        int roleRankScore = Project2App.instance.roleSystem.GetRoleData().baseRoleData.pvpExp;
        int index = 0;

        // A count mismatch is only logged, and the method still goes on with the slots it has.
        if (m_TrophySlots.Length != GameDataDB.PvpLvDB.GetDataSize())
        {
            Mit2DUtility.DebugErrorLogForUnityEditor("數量不符!!");
        }

        // Every slot is lowered first, so only the current stage's slot stays raised after
        // MoveUpContentPos.
        for (index = 0; index < m_TrophySlots.Length; index++)
        {
            m_TrophySlots[index].ResetContentPos();
        }

        index = Mit2DUtility.GetTrophyIndex(roleRankScore);
        m_TrophySlots[index].MoveUpContentPos();

        // "目前段位" TextMesh 與 tk2dSprite
        Vector3 tempPos;
        float targetX = m_TrophySlots[index].transform.localPosition.x;
        tempPos = m_NowStage.transform.localPosition;
        // Places the stage label 8 units left of the current slot's local x.
        tempPos.x = targetX - 8;
        m_NowStage.transform.localPosition = tempPos;
    }

    #region Base Button

    private void OnCloseButtonClick(tk2dUIItem uiItem)
    {
        //隱藏動畫
        CloseEX();
    }

    private void OnPressTagBtn(tk2dUIToggleButtonGroup toggleButtonGroup)
    {
       
        for (int i = 0; i < 4; i++)
        {
            // Only the first two tabs are recolored: the selected one gets the light color and the
            // other one gets the grey color.
            if (i >= 2)
            {
                continue;
            }
            if (i != toggleButtonGroup.SelectedIndex)
            {
               toggleButtonGroup.ToggleBtns[i].transform.Find("Text").GetComponent<TextMesh>().color = Mit2DUtility.ConvertRGBToColor(130, 145, 150);

            }
            else
            {
                toggleButtonGroup.ToggleBtns[i].transform.Find("Text").GetComponent<TextMesh>().color = Mit2DUtility.ConvertRGBToColor(235, 230, 220);
            }
        }

        // Both lists are hidden before the switch, so tabs 2 and 3 show no list at all.
        m_ServerRankListController.m_ScrollableArea.gameObject.SetActive(false);
        m_FriendRankListController.m_ScrollableArea.gameObject.SetActive(false);
        switch (toggleButtonGroup.SelectedIndex)
        {
            case 0:
                m_ServerRankListController.m_ScrollableArea.gameObject.SetActive(true);
                break;
            case 1:
                // The friend list is rebuilt every time its tab is selected, while the server list
                // keeps its data.
                m_FriendRankListController.InitList();
                m_FriendRankListController.m_ScrollableArea.gameObject.SetActive(true);
                break;
            case 2:
                break;
            case 3:
                break;
            default:
                break;
        }
    }

    private void OnMyRankButtonClick(tk2dUIItem uiItem)
    {
        // Finds the player's own entry by matching rank values in the server list, then scrolls to
        // it.
        int index = m_RankSystem.m_RankList.FindIndex(x => x.rank.Equals(m_RankSystem.m_MyRank));
        m_ServerRankListController.ScrollToIndex(index);
    }


    #endregion


    #region 訪問

    //For 訪問
    public void OnClickRankSlot(int roleDBID, Vector3 pos)
    {
        // Clears the target first, so clicking one's own row leaves no target and shows no command
        // popup.
        m_VisitRoleDBID     = -1;

        //點擊的角色ID是否為自己
        if (roleDBID != Project2App.instance.roleSystem.GetRoleData().roleDBID)
        {
            m_CommandButton.ShowByType(ENU_GUILD_MEMBER_COMMAND.SAME_TITLE, pos);
            m_VisitRoleDBID = roleDBID;
        }
    }

    public void OnClickVisitButton(tk2dUIItem uiItem)
    {
        // The wait indicator is shown and state is stored only when the visit request is sent.
        if (JsonSlot_Farm.VisitSomeone(m_VisitRoleDBID, string.Empty) == true)
        {
            GUIWaitServerResponse.instance.Show();
            Project2App.instance.m_VisitSystem.m_VisitFrom = ENUM_VISIT_FROM.RANK;
            // Stores the origin and the current tab, so the rank menu can come back on the same
            // tab.
            Project2App.instance.m_VisitSystem.m_TagIndex = m_ToggleButtonGroupTag.SelectedIndex;  //保留目前的 tag 狀態
            // Taken off GUIRoot's open list without being closed, so background clicks no longer
            // close it while the visit request is pending.
            GUIRoot.instance.RemoveOpenUI(this);
        }
    }

    public void OnClickTrophyTipbutton(tk2dUIItem uiItem)
    {
        //獎章排名要獲得的獎勵名字 StrID 1010 
        m_LoginRewardTitle.text = string.Format("-{0}-", GameDataDB.StrID(1010));

        //取得目前排名
        int roleRankScore = Project2App.instance.roleSystem.GetRoleData().baseRoleData.pvpExp;
        int index = 0;
        index = Mit2DUtility.GetTrophyIndex(roleRankScore);

        // Replaces the score-based index with the clicked button's position, so the popup
        // describes the chosen stage, not the player's own.
        index = m_TrophyTipButton.FindIndex(x => x.Equals(uiItem));
        // Each stage has a block of 100 IDs; for example, button 2 reads gift boxes 70200 to
        // 70205.
        int firstGiftBoxID = 70000 + index * 100;
      
        for (int i = 0; i < 6; i++)
        {
            S_GiftBox_Tmp tmp =GameDataDB.GiftBoxDB.GetData(firstGiftBoxID + i);
            if (tmp == null)
            {
                // A missing gift box only blanks its line, and the loop goes on to the next ID.
                Mit2DUtility.DebugErrorLogForUnityEditor("取 giftbox 樣板錯誤, GUID:"+i.ToString());
                m_LoginRewardText[i].text = string.Empty;
                continue;
            } 
            m_LoginRewardText[i].text = tmp.Name_CH;
        }

        // id 3918; 賽季事件冒險
        m_EventRewardTitle.text = string.Format("-{0}-", GameDataDB.StrID(3918));
        
        //取得活動(GUID 尾數為段位 index 且 showOnTip = 1)
        for (int i = 0; i < m_EventRewardText.Length; i++)
        {
            m_EventRewardText[i].text = string.Empty;
        }
        // The event table is read in order through its cursor, which has to be reset before the
        // walk.
        GameDataDB.EventDB.ResetByOrder();
        int size = GameDataDB.EventDB.GetDataSize();
        int eventTipIndex = 0;
        for (int i = 0; i < size; i++)
        {
            S_Event_Tmp eventTmp = GameDataDB.EventDB.GetDataByOrder();
            // Matches events whose GUID ends in the stage index and that are flagged for tips; for
            // example, GUID 4052 matches stage 2.
            if (eventTmp.GetGUID() % 10 == index && eventTmp.ShowOnTip == 1)
            {
                m_EventRewardText[eventTipIndex *2].text = eventTmp.Name_CH;
                //id 3919; SP:獎勵x(int)條:恢復x(int)
                //sp值與GOLDBonus值
                m_EventRewardText[eventTipIndex * 2+1].text = string.Format(GameDataDB.StrID(3919),eventTmp.GoldBonus_All,eventTmp.SPBonus_All);
                eventTipIndex++;
            }
            // Stops after m_EventRewardText.Length / 2 events, which is three for six text lines,
            // since each event uses two lines.
            if (eventTipIndex >= m_EventRewardText.Length/2)
            {
                break;
            }
        }

        //設定箭頭位置
        Vector3 tempPos = m_TrophyTipArrow.transform.position;
        // Aligns the arrow in world space with the tip sprite of the chosen stage's slot.
        tempPos.x = m_TrophySlots[index].m_TipSprite.transform.position.x;
        m_TrophyTipArrow.transform.position = tempPos;
        m_TrophyTip.SetActive(true);


    }
    #endregion
}
