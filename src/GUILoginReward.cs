/*
 * Shows a six-day login reward panel built from the role's login bonus data and lets the player
 * claim the current day's gift. Awake caches that data and builds the reward tiles once. OpenEX
 * refreshes all labels and tiles through SetUI before the base open runs, and Open and Close add
 * and remove the panel from the app's mask, input-lock and open-UI lists. Clicking a tile either
 * claims at once or first shows a confirmation box chosen by gift type. The box's Citizen buttons
 * set flags that Open clears and Close acts on.
 */
using MiniJSON;
using UnityEngine;
using System.Collections.Generic;

[Prefab("Prefabs/HUD/Menu/GUILoginReward")]
public class GUILoginReward : Singleton<GUILoginReward>
{
    public tk2dUIItem m_closeButton;
	public tk2dUIItem m_RedeemButton;
	public TextMesh m_RedeemText;

    public BoxCollider m_inputMaskCollider;

    public TextMesh m_titleText;
    public TextMesh m_PVEScore;
    public TMPro.TextMeshPro m_updateDays;
    public TextMesh m_updateString;

    public GameObject m_itemContent;
    public tk2dUIItem m_rewardItemRef;

    public SmartTextMesh m_Note;

    /// <summary>
    /// Cached in Awake and re-read in GetIfCollectLoginReward; progress is a 1-based day number,
    /// while giftBoxTmpID and state are indexed from 0 by tile.
    /// </summary>
    private S_LoginBonusData m_loginBonusData;

    /// <summary>
    /// Tiles and their scripts are added together in CreateRewardItems, so one index refers to the
    /// same day in both lists and in the bonus data arrays.
    /// </summary>
    private List<tk2dUIItem> m_rewardItems = new List<tk2dUIItem>();
    private List<cUI_DailyRewardItem> m_rewardItemScripts = new List<cUI_DailyRewardItem>();

    public int m_itemGapX;
    public int m_itemGapY;

    public TextMesh m_InviteFriendText;
    public tk2dUIItem m_InviteButton;
    public TextMesh m_InviteText;

    public tk2dUIItem m_AchievementButton;
    public TextMesh m_AchievementText;

    public tk2dSprite m_LineSprite;

    /// <summary>
    /// Set by SetShowUpdateMsg while the panel is hidden, so OpenDone can show the level-change
    /// message once opening finishes.
    /// </summary>
    bool m_showUpdateMsg = false;
    bool m_haveShownUpdateMsg = false;

    /// <summary>
    /// Set by the Citizen confirmation buttons, reset in Open, and read in Close to decide which
    /// menu to open next.
    /// </summary>
    bool m_callStore = false;
    bool m_callCitizenList = false;

    /// <summary>
    /// Zero-based index of the last clicked tile; GetReward sends it plus one as the day number.
    /// </summary>
    int m_rewardIndex;

    protected virtual void Awake()
    {
        m_loginBonusData = Project2App.instance.roleSystem.GetRoleData().loginBonusData;
        // Tiles must exist before SetUI runs, since SetUI loops over m_rewardItemScripts.
        CreateRewardItems();
        m_haveShownUpdateMsg = false;

        m_Note.UnwrappedText = GameDataDB.StrID(7007);
        m_RedeemText.text = GameDataDB.StrID(7019);

        m_InviteFriendText.text = GameDataDB.StrID(7020);
        m_InviteText.text = GameDataDB.StrID(7021);

        m_AchievementText.text = GameDataDB.StrID(1714);
    }

    private void Start()
    {
        InitPos();

        BoxCollider tmpBoxCollider;
        tmpBoxCollider = m_inputMaskCollider.GetComponent<BoxCollider>();
        // Stretches the input mask collider to the full UI screen width and height, whatever the
        // resolution.
        tmpBoxCollider.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1F);

        m_closeButton.OnClickUIItem += OnCloseButtonClick;
		m_RedeemButton.OnClickUIItem += OnRedeemButtonClick;
        m_InviteButton.OnClickUIItem += OnInviteButtonClick;
        m_AchievementButton.OnClickUIItem += OnAchievementButtonClick;
    }

    private void Update()
    {
        // Drives the Facebook system each frame while this panel is active.
        Project2App.instance.FacebookSys.Update();
    }

    private void OnCloseButtonClick(tk2dUIItem uiItem)
    {
        // Moves the panel to the TouchDisabled layer before closing so no further clicks reach it;
        // Open restores the GUI layer.
        Mit2DUtility.ChangeLayersRecursively(transform, "TouchDisabled");
        CloseEX();
    }
	private void OnRedeemButtonClick(tk2dUIItem uiItem)
	{
		// Closes this panel first, then opens the redeem input.
		OnCloseButtonClick (null);
		Singleton<RedeemInput>.instance.OpenEX ();
	}
    private void OnAchievementButtonClick(tk2dUIItem uiItem)
    {
        Singleton<GUIMissionListMenu>.instance.OpenToFbFriendAchievement();
        OnCloseButtonClick(null);
    }
    private void CreateRewardItems()
    {
        // Lays out six tiles in rows of three: at i = 3 the column resets to 0 and the row becomes
        // 1, so tile 3 sits at (0, m_itemGapY) and tile 5 at (2 * m_itemGapX, m_itemGapY).
        int maxCountInARow = 3;
        int colIndex = 0;
        int rowIndex = 0;

        for (int i = 0; i < 6; ++i)
        {
            if (i != 0 && i % maxCountInARow == 0)
            {
                colIndex = 0;
                rowIndex = i / maxCountInARow;
            }

            tk2dUIItem reward;
            reward = Instantiate(m_rewardItemRef) as tk2dUIItem;

            Vector3 localPos;
            // Each clone starts from the template's local position, so only x and y change and z
            // is kept.
            localPos = m_rewardItemRef.transform.localPosition;

            reward.gameObject.transform.name = m_rewardItemRef.name + i;

            reward.gameObject.transform.parent = m_itemContent.transform;
            localPos.x = colIndex * m_itemGapX;
            localPos.y = rowIndex * m_itemGapY;
            reward.gameObject.transform.localPosition = localPos;


            reward.gameObject.SetActive(true);
            reward.OnClickUIItem += OnClickRewardItem;

            m_rewardItems.Add(reward);
            m_rewardItemScripts.Add(reward.GetComponent<cUI_DailyRewardItem>());

            colIndex++;
        }
    }

    private void OnClickRewardItem(tk2dUIItem uiItem)
    {
        // Maps the clicked tile back to its day index by looking it up in m_rewardItems.
        m_rewardIndex = m_rewardItems.FindIndex(r => r.Equals(uiItem));
        int giftBoxId = m_loginBonusData.giftBoxTmpID[m_rewardIndex];
        S_GiftBox_Tmp giftBoxTmpData = GameDataDB.GiftBoxDB.GetData(giftBoxId);

        // Only the first gift in the box decides which flow follows.
        S_GiftData giftData = giftBoxTmpData.Gifts[0];

        // When the limit check passes, the claim goes straight to the server; otherwise a
        // confirmation box is shown below, and gift types outside the listed cases do nothing.
        if(Mit2DUtility.CheckRewardLimitEnough(
            giftData.Type, 
            giftData.Count, 
            giftData.ID))
        {
            GetReward();
            return;
        }

        switch (giftData.Type)
        {
            case ENUM_GiftType.ENUM_GiftType_ItemmallPoint:
            case ENUM_GiftType.ENUM_GiftType_Gold:
            case ENUM_GiftType.ENUM_GiftType_SP:
            case ENUM_GiftType.ENUM_GiftType_EP_STR:
            case ENUM_GiftType.ENUM_GiftType_EP_AGI:
            case ENUM_GiftType.ENUM_GiftType_EP_INT:
            case ENUM_GiftType.ENUM_GiftType_EP_ETC:
                // For these types the box's OK button claims the reward through GetReward.
                Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(7015));
                Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(7017));
                Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(GetReward);
                Singleton<GUIOKCancelBox>.instance.OpenEX();
                // Gold and SP gifts also start user guide 40, but only if it has not played yet.
                if (giftData.Type == ENUM_GiftType.ENUM_GiftType_Gold ||
                    giftData.Type == ENUM_GiftType.ENUM_GiftType_SP)
                {
                    if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(40))
                    {
                        Singleton<GUIUserGuide>.instance.PlayByGUID(40);
                    }
                }
                break;
            // Citizen gifts are not claimed here: Cancel sets m_callStore and closes, OK sets
            // m_callCitizenList and closes, and Close then opens the item mall or the citizen
            // list.
            case ENUM_GiftType.ENUM_GiftType_Citizen:
                Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(7015));
                Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(7016));
                Singleton<GUIOKCancelBox>.instance.SetCancelButtonText(GameDataDB.StrID(1424));
                Singleton<GUIOKCancelBox>.instance.SetOKButtonText(GameDataDB.StrID(3601));
                Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(SetCallStore);
                Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(SetCallCitizenList);
                Singleton<GUIOKCancelBox>.instance.OpenEX();
                break;
            case ENUM_GiftType.ENUM_GiftType_GachaTicket:
            case ENUM_GiftType.ENUM_GiftType_Item:
                Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(7015));
                Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(7018));
                Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(GetReward);
                Singleton<GUIOKCancelBox>.instance.OpenEX();
                break;
        }
    }

    private void GetReward()
    {
        // Sends the 1-based day number (tile index 2 sends 3) and shows the wait box only when
        // GetLoginBonus returns true.
        if (JsonSlot_LoginBonus.GetLoginBonus(m_rewardIndex+1))
            Singleton<GUIWaitServerResponse>.instance.Show();
    }

    /// <summary>
    /// Overload with the tk2dUIItem callback signature that GUIOKCancelBox's OK button takes.
    /// </summary>
    private void GetReward(tk2dUIItem uiItem)
    {
        GetReward();
    }

    /// <summary>
    /// Takes a 1-based progress value: progress 2 turns tile index 1 to Past with its current
    /// state, then pops a HUD message for that box's first gift.
    /// </summary>
    public void SetRewardItemGot(int progress)
    {
        int rewardIndex = progress - 1;
        int giftBoxId = m_loginBonusData.giftBoxTmpID[rewardIndex];
        m_rewardItemScripts[rewardIndex].SetData(DailyRewardType.Past, 
                                                giftBoxId, 
                                                m_loginBonusData.state[rewardIndex]);

        S_GiftBox_Tmp giftBoxTmpData = GameDataDB.GiftBoxDB.GetData(giftBoxId);
        S_GiftData giftData = giftBoxTmpData.Gifts[0];
        GUIHUD.instance.AddPopMessage(giftData.Type, giftData.ID, giftData.Count);
    }

    public void SetCallStore(tk2dUIItem uiItem)
    {
        m_callStore = true;
        CloseEX();
    }

    public void SetCallCitizenList(tk2dUIItem uiItem)
    {
        m_callCitizenList = true;
        CloseEX();
    }

    public override void OpenEX()
    {
        // The object is activated and refreshed before the base open starts, so the text and tiles
        // are already current.
        gameObject.SetActive(true);
        SetUI();
        base.OpenEX();
    }

    public override void Open()
    {
        base.Open();

        // Restores the GUI layer that OnCloseButtonClick swapped to TouchDisabled.
        Mit2DUtility.ChangeLayersRecursively(transform, "GUI");
        Project2App.instance.AddShowTranslucentMaskMenuList(this.gameObject);
		Project2App.instance.mapManager.AddLockInputMenuList(this.gameObject);
        // Clears any redirect left from an earlier session, so Close only follows a choice made in
        // this one.
        m_callStore = false;
        m_callCitizenList = false;

        Singleton<GUIRoot>.instance.AddOpenUI(this);
    }

    public override void OpenDone()
    {
        base.OpenDone();

        // Shows a level-change message that was requested while the panel was hidden.
        if (m_showUpdateMsg)
        {
            ShowUpdateMsg();
        }
    }

    public void SetUIForUIItem(tk2dUIItem item)
    {
        SetUI();
    }

    private void SetUI()
    {
        m_Note.NeedsLayout = true;
        m_Note.ForceUpdate();


        int pvpLv = m_loginBonusData.pvpLv;
        S_PvpLv_Tmp pvpLvTmpData = GameDataDB.PvpLvDB.GetData(pvpLv);

        m_titleText.text = string.Format(GameDataDB.StrID(7001), pvpLvTmpData.Name_CH);
        m_titleText.GetComponent<MitShadowText>().UpdateFont();

        // The current level's Score is the top of its range and the bottom is the previous level's
        // Score plus one; for example, level 2 Score 99 and level 3 Score 199 give 100 to 199 for
        // level 3.
        int up = pvpLvTmpData.Score;
        int down = 0;
        if (pvpLv != 1)
        {
            down = GameDataDB.PvpLvDB.GetData(pvpLv - 1).Score + 1;
        }		

		string scoreRange;
        // Level 1 shows a prefix text with up + 1, level 7 shows down with a suffix text, and
        // other levels fill the 7010 format with down and up.
        if (pvpLv == 1)
        {
            scoreRange = string.Format("{0}{1}", GameDataDB.StrID(7008), (up + 1));
        }
        else if (pvpLv == 7)
        {
            scoreRange = string.Format("{0}{1}", down, GameDataDB.StrID(7009));
        }
        else
        {
            scoreRange = string.Format(GameDataDB.StrID(7010), down, up);
        }

        m_PVEScore.text = string.Format("{0}{1}", GameDataDB.StrID(7002), scoreRange);
        m_PVEScore.GetComponent<MitShadowText>().UpdateFont();

        m_updateDays.text = string.Format("{0}", GetDaysToUpdate());
        m_updateString.text = GameDataDB.StrID(7003);

        // Tile state by day: with progress 3, tiles 0 and 1 are Past, tile 2 is Today while its
        // state is 0 and Past once it is nonzero, and tiles 3 to 5 are Future.
        for (int i = 0; i < m_rewardItemScripts.Count; ++i)
        {
            cUI_DailyRewardItem script = m_rewardItemScripts[i];

            if ((i + 1) > m_loginBonusData.progress)
            {
                script.SetData(DailyRewardType.Future,
                                m_loginBonusData.giftBoxTmpID[i],
                                m_loginBonusData.state[i]);
            }
            else if ((i + 1) == m_loginBonusData.progress && m_loginBonusData.state[i] == 0)
            {
                script.SetData(DailyRewardType.Today,
                                                    m_loginBonusData.giftBoxTmpID[i],
                                                    m_loginBonusData.state[i]);
            }
            else
            {
                script.SetData(DailyRewardType.Past,
                                                    m_loginBonusData.giftBoxTmpID[i],
                                                    m_loginBonusData.state[i]);
            }
        }
    }

    private void ShowUpdateMsg()
    {
        // Clears the pending flag so OpenDone does not show the message a second time.
        m_showUpdateMsg = false;
        m_haveShownUpdateMsg = true;

        S_PvpLv_Tmp pvpLvTmpData = GameDataDB.PvpLvDB.GetData(m_loginBonusData.pvpLv);
        string s = string.Format(GameDataDB.StrID(7012), pvpLvTmpData.Name_CH);
        Singleton<GUIMessageBox>.instance.Show(s, GameDataDB.StrID(7011), ENUM_MessageBoxType.OK);
		Debug.LogWarning(string.Format("StackTrace: '{0}'", System.Environment.StackTrace));
    }

    public void SetShowUpdateMsg()
    {
        m_showUpdateMsg = true;

        // If the panel is hidden, the flag waits for OpenDone.
        if (gameObject.activeInHierarchy)
        {
            ShowUpdateMsg();
        }
    }

    public void UpdateUI()
    {
        SetUI();
    }

    /// <summary>
    /// Counts days until the weekly switch with Monday as day 0: DayOfWeek is shifted down by one
    /// and Sunday maps to 6, so Monday returns 7 and Sunday returns 1. The time is corrected and
    /// pushed forward a day past the reset hour, so with a reset hour of 5, Sunday 06:00 counts as
    /// Monday and returns 7.
    /// </summary>
    int GetDaysToUpdate()
    {
        System.DateTime dateTime;
        dateTime = AdjustTimeForLoginReward(System.DateTime.UtcNow + Project2App.instance.CorrectionTime);

        int weekDay = (int)dateTime.DayOfWeek;
        weekDay--;
        if (weekDay < 0)
        {
            weekDay = 6;
        }

        return 7 - weekDay;
    }

    /// <summary>
    /// 1. 有調整時區時, 使用客戶端自己到的現實時間是不夠的
    /// 2. 客戶端會算當天的24:00就當是要換天了
    /// 3. 但是後端會算當天的的某時間才當是要換天了
    /// 4. 所以為了與後端同步(讓後端認為是同一天), 客戶端要修正登門獎勵的時間
    /// 5. 用於GUILoginReward.GetDaysToUpdate()
    /// </summary>
    public static System.DateTime AdjustTimeForLoginReward(System.DateTime time)
    {
        int gameSystemDaillyResetHour = Project2App.instance.m_GameSysDailyResetHour;
        // With a reset hour of 5, 04:59 keeps its date while 05:00 moves to the next day;
        // GetDaysToUpdate reads only the day of week of the result.
        if (time.Hour >= gameSystemDaillyResetHour)
        {
            time = time.AddDays(1);
        }

        return time;
    }

    public override void Close()
    {
        base.Close();
        gameObject.transform.localScale = Vector3.one;
        Project2App.instance.RemoveShowTranslucentMaskMenuList(this.gameObject);
		Project2App.instance.mapManager.RemoveLockInputMenuList(this.gameObject);
        // Redirects chosen in the Citizen box run only after this panel has left the mask and
        // input-lock lists.
        if (m_callStore)
        {
            Singleton<GUIItemMall>.instance.GoToGoods(1);
        }
        else if (m_callCitizenList)
        {
            Singleton<GUICitizenListNew_Full>.instance.OpenEX();
        }

        Singleton<GUIRoot>.instance.RemoveOpenUI(this);

        GUIHUD.instance.UpdateLoginRewardNotify();

		Project2App.instance.mapManager.EnterManageModeShow();

    }

    public override void CloseEX()
    {        
        base.CloseEX();
    }

    /// <summary>
    /// Reloads the bonus data and returns true when nothing is left to claim. Progress above 6
    /// means all six days are past; otherwise the current day's state decides, and a state of 0
    /// (unclaimed) returns false.
    /// </summary>
    public bool GetIfCollectLoginReward()
    {
        m_loginBonusData = Project2App.instance.roleSystem.GetRoleData().loginBonusData;

        if (m_loginBonusData.progress > 6)
        {
            return true;
        }
        else
        {
            if (m_loginBonusData.state[m_loginBonusData.progress - 1] == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }
    public void OnInviteButtonClick(tk2dUIItem clickedUIItem)
    {
        Mit2DUtility.InviteFbFriend(false);
    }
}
