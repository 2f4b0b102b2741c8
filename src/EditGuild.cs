/*
 * Drives a guild panel with two modes, chosen by InitUI: creating a new guild, or editing the
 * player's current guild. Three cyclic selectors (flag, frame, icon) feed a GuildFlag preview.
 * Name, description and a PvP-experience join limit come from text inputs. Creation runs through a
 * chain of checks, may ask the player to cover a gold shortfall with item-mall points, and then
 * sends the request through JsonSlot_Guild. Editing sends only when something changed and is
 * throttled by a local 10-second cooldown. CreateGuildSuccess and EditGuildSuccess are public so
 * the outcome can be applied to the guild menu.
 */
using UnityEngine;
using System;

public class EditGuild : MonoBehaviour
{
    public TextMesh m_EditFlagTitle;
    public GuildFlag m_GuildFlag;
    public TextMesh m_SelectFlagIconTitle;
    public TMPro.TextMeshPro m_FlagIconIndexText;
    public tk2dUIItem m_FlagIconPreviousBtn;
    public tk2dUIItem m_FlagIconNextBtn;

    public TextMesh m_SelectFlagFrameTitle;
    public TMPro.TextMeshPro m_FlagFrameIndexText;
    public tk2dUIItem m_FlagFramePreviousBtn;
    public tk2dUIItem m_FlagFrameNextBtn;

    public TextMesh m_SelectFlagTitle;
    public TMPro.TextMeshPro m_FlagIndexText;
    public tk2dUIItem m_FlagPreviousBtn;
    public tk2dUIItem m_FlagNextBtn;

    public GUITextInput m_GuildNameInput;
    public GUITextInput m_GuildDescriptionInput;
    public SmartTextMesh m_SmartDescription;

    public tk2dSlicedSprite m_GuildNameForShow;
    public TextMesh m_GuildNameForShowText;

    public TextMesh m_TypeTitleText;
    public TextMesh m_TypeSelectResultText;

    public TextMesh m_LimitationTitleText;
    public GUITextInput m_LimitationInput;

    public tk2dSprite m_CoinIcon;
    public tk2dUIItem m_CreateGuildButton;
    public tk2dSlicedSprite m_CreateGuildDisable;     //開放建立公會需求等級
    public TMPro.TextMeshPro m_CreateGuildCostText;
    public TextMesh m_CreateGuildTitleText;
    public TextMesh m_CreateNeedLvText;   //開放建立公會需求等級

    public tk2dUIItem m_EditFinishButton;

    /// <summary>
    /// Selector positions, each kept in 0..2 by the click handlers and shown to the player as 1..3.
    /// </summary>
    private int m_FlagIconIndex;
    private int m_FlagFrameIndex;
    private int m_FlagIndex;

    /// <summary>
    /// Gold needed to create a guild; shown on the button and compared against the role's gold both
    /// before and after the purchase prompt.
    /// </summary>
    const int m_GuildCreateCost = 30000;

    /// <summary>
    /// Earliest UTC time at which another settings edit may be sent; a successful send pushes it 10
    /// seconds ahead.
    /// </summary>
    private DateTime m_CDTime_Edit;

    protected virtual void Awake()
    {
        // Fills the format placeholder with 1, the same level threshold that creation tests with
        // GetBuildingLv(...) < 1.
        m_CreateNeedLvText.text = string.Format(GameDataDB.StrID(3580), 1);
    }

    // Use this for initialization
    void Start()
    {

        m_EditFlagTitle.text = GameDataDB.StrID(3519);
        m_SelectFlagIconTitle.text = GameDataDB.StrID(3520);
        m_SelectFlagIconTitle.GetComponent<MitShadowText>().UpdateFont();
        // Handlers are subscribed once here, so InitUI can be called again to switch modes without
        // stacking duplicate subscriptions.
        m_FlagIconPreviousBtn.OnClickUIItem += OnSelectFlagIconPreviousBtnClick;
        m_FlagIconNextBtn.OnClickUIItem += OnSelectFlagIconNextBtnClick;

        m_SelectFlagFrameTitle.text = GameDataDB.StrID(3521);
        m_SelectFlagFrameTitle.GetComponent<MitShadowText>().UpdateFont();
        m_FlagFramePreviousBtn.OnClickUIItem += OnSelectFlagFramePreviousBtnClick;
        m_FlagFrameNextBtn.OnClickUIItem += OnSelectFlagFrameNextBtnClick;

        m_SelectFlagTitle.text = GameDataDB.StrID(3522);
        m_SelectFlagTitle.GetComponent<MitShadowText>().UpdateFont();
        m_FlagPreviousBtn.OnClickUIItem += OnSelectFlagPreviousBtnClick;
        m_FlagNextBtn.OnClickUIItem += OnSelectFlagNextBtnClick;

        m_FlagIconIndex = m_FlagFrameIndex = m_FlagIndex = 0;

        m_GuildNameInput.emptyDisplayText = m_GuildNameInput.emptyDisplayLabel.text = GameDataDB.StrID(3523);
        m_GuildDescriptionInput.emptyDisplayText = m_GuildDescriptionInput.emptyDisplayLabel.text = GameDataDB.StrID(3524);

        m_TypeTitleText.text = GameDataDB.StrID(3525);
        m_TypeSelectResultText.text = GameDataDB.StrID(3508);

        m_LimitationTitleText.text = GameDataDB.StrID(3526);
        m_LimitationInput.emptyDisplayText = m_LimitationInput.emptyDisplayLabel.text = GameDataDB.StrID(3529);

        // N0 adds group separators and no decimals, so 30000 appears as "30,000" in a culture that
        // uses commas.
        m_CreateGuildCostText.text = string.Format("{0:N0}", m_GuildCreateCost);
        m_CreateGuildTitleText.text = GameDataDB.StrID(3528);
        m_CreateGuildButton.OnClickUIItem += OnCreateGuildButtonClick;

        m_EditFinishButton.OnClickUIItem += OnEditFinishButtonClick;

        // Starting the cooldown at "now" means the first edit after the panel starts is never
        // blocked.
        m_CDTime_Edit = DateTime.UtcNow;

        // Marks the smart description for layout; SetUIForEditing also forces an immediate update
        // when it loads a slogan.
        m_SmartDescription.NeedsLayout = true;
    }

    /// <summary>
    /// A null guild selects create mode; any other value fills the panel from that guild's data for
    /// editing.
    /// </summary>
    public void InitUI(S_GuildBaseData guildData)
    {
        if(guildData == null)
        {
            SetUIForCreatingGuild();
        }
        else
        {
            SetUIForEditing(guildData);
        }
    }

    void SetUIForCreatingGuild()
    {
        // Create mode always starts from the first flag, frame and icon, no matter what was picked
        // in an earlier session.
        m_FlagIconIndex = m_FlagFrameIndex = m_FlagIndex = 0;
        SetFlagIcon(m_FlagIconIndex);
        m_FlagIconIndexText.text = (m_FlagIconIndex + 1).ToString();
        SetFlagFrame(m_FlagFrameIndex);
        m_FlagFrameIndexText.text = (m_FlagFrameIndex + 1).ToString();
        SetFlag(m_FlagIndex);
        m_FlagIndexText.text = (m_FlagIndex + 1).ToString();

        m_GuildNameInput.Text = string.Empty;
        m_GuildDescriptionInput.Text = string.Empty;
        // The join limit defaults to "0", which lies inside the accepted range 0..99999.
        m_LimitationInput.Text = "0";

        m_CreateGuildButton.gameObject.SetActive(true);
        m_EditFinishButton.gameObject.SetActive(false);
        
        m_GuildNameInput.gameObject.SetActive(true);
        m_GuildNameForShow.gameObject.SetActive(false);
        
        // Creation needs the guild building at level 1 or higher. If the building record is
        // missing, the method logs and returns, and the coin, lock and button widgets keep
        // whatever state they had before.
        S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Guild);
        if (buildingData == null)
        {
            Mit2DUtility.DebugErrorLogForUnityEditor("OnCreateGuildButtonClick - get buildingData error");
            return;
        }
        if (Project2App.instance.roleSystem.GetRoleData().GetBuildingLv(buildingData) < 1)
        {
            m_CoinIcon.gameObject.SetActive(false);
            m_CreateGuildDisable.gameObject.SetActive(true);
            m_CreateNeedLvText.gameObject.SetActive(true);
            // Disabling the tk2dUIItem component, not just showing the lock sprite, stops clicks
            // from reaching OnCreateGuildButtonClick.
            m_CreateGuildButton.enabled = false;
        }
        else
        {
            m_CoinIcon.gameObject.SetActive(true);
            m_CreateGuildDisable.gameObject.SetActive(false);
            m_CreateNeedLvText.gameObject.SetActive(false);
            m_CreateGuildButton.enabled = true;
        }
    }

    void SetUIForEditing(S_GuildBaseData guildData)
    {
        // The stored fields are crossed over: icon3 is the icon, icon2 the frame and icon1 the
        // flag. OnCreateGuildButtonClick and ModifySetting use the same mapping.
        m_FlagIconIndex = guildData.icon3;
        SetFlagIcon(m_FlagIconIndex);
        m_FlagIconIndexText.text = (m_FlagIconIndex + 1).ToString();

        m_FlagFrameIndex = guildData.icon2;
        SetFlagFrame(m_FlagFrameIndex);
        m_FlagFrameIndexText.text = (m_FlagFrameIndex + 1).ToString();

        m_FlagIndex = guildData.icon1;
        SetFlag(m_FlagIndex);
        m_FlagIndexText.text = (m_FlagIndex + 1).ToString();

        // In edit mode the name can't be changed; it is shown in a read-only label and the name
        // input is hidden.
        m_GuildNameForShowText.text = string.Copy(guildData.guildName);
        m_GuildDescriptionInput.Text = string.Copy(guildData.slogan);
        // The slogan goes through the smart text mesh and a forced layout, and the laid-out text
        // then replaces the plain slogan just put into the input.
        m_SmartDescription.UnwrappedText = guildData.slogan;
        m_SmartDescription.NeedsLayout = true;
        m_SmartDescription.ForceUpdate();
        m_GuildDescriptionInput.Text = m_SmartDescription.TheMesh.text;

        m_LimitationInput.Text = string.Copy(guildData.joinLimit_PvpExp.ToString());

        m_CreateGuildButton.gameObject.SetActive(false);
        m_EditFinishButton.gameObject.SetActive(true);

        m_GuildNameInput.gameObject.SetActive(false);
        m_GuildNameForShow.gameObject.SetActive(true);
    }

    void SetFlagIcon(int index)
    {
        m_GuildFlag.SetIcon(index);
    }

    void SetFlagFrame(int index)
    {
        m_GuildFlag.SetFrame(index);
    }

    void SetFlag(int index)
    {
        m_GuildFlag.SetFlag(index);
    }

    void OnSelectFlagIconPreviousBtnClick(tk2dUIItem uiItem)
    {
        // Wraps below zero: from position 0, Previous gives -1 and becomes 2, so the selector
        // cycles 3→2→1 in the 1-based display.
        m_FlagIconIndex--;
        if (m_FlagIconIndex < 0)
            m_FlagIconIndex = 2;

        SetFlagIcon(m_FlagIconIndex);
        m_FlagIconIndexText.text = (m_FlagIconIndex + 1).ToString();
    }

    void OnSelectFlagIconNextBtnClick(tk2dUIItem uiItem)
    {
        m_FlagIconIndex++;
        // Wraps past the last of three choices: from 2, Next gives 3 and becomes 0. The frame and
        // flag handlers below use the same 0..2 cycle.
        if (m_FlagIconIndex >= 3)
            m_FlagIconIndex = 0;

        SetFlagIcon(m_FlagIconIndex);
        m_FlagIconIndexText.text = (m_FlagIconIndex + 1).ToString();
    }

    void OnSelectFlagFramePreviousBtnClick(tk2dUIItem uiItem)
    {
        m_FlagFrameIndex--;
        if (m_FlagFrameIndex < 0)
            m_FlagFrameIndex = 2;

        SetFlagFrame(m_FlagFrameIndex);
        m_FlagFrameIndexText.text = (m_FlagFrameIndex + 1).ToString();
    }

    void OnSelectFlagFrameNextBtnClick(tk2dUIItem uiItem)
    {
        m_FlagFrameIndex++;
        if (m_FlagFrameIndex >= 3)
            m_FlagFrameIndex = 0;

        SetFlagFrame(m_FlagFrameIndex);
        m_FlagFrameIndexText.text = (m_FlagFrameIndex + 1).ToString();
    }

    void OnSelectFlagPreviousBtnClick(tk2dUIItem uiItem)
    {
        m_FlagIndex--;
        if (m_FlagIndex < 0)
            m_FlagIndex = 2;

        SetFlag(m_FlagIndex);
        m_FlagIndexText.text = (m_FlagIndex + 1).ToString();
    }

    void OnSelectFlagNextBtnClick(tk2dUIItem uiItem)
    {
        m_FlagIndex++;
        if (m_FlagIndex >= 3)
            m_FlagIndex = 0;

        SetFlag(m_FlagIndex);
        m_FlagIndexText.text = (m_FlagIndex + 1).ToString();
    }

    void OnCreateGuildButtonClick(tk2dUIItem uiItem)
    {
        // This local record is used only to run the checks below; CreateGuildProcess builds a
        // fresh one from the UI when the request is sent.
        S_GuildBaseData guildData = new S_GuildBaseData();
        guildData.icon1 = m_FlagIndex;
        guildData.icon2 = m_FlagFrameIndex;
        guildData.icon3 = m_FlagIconIndex;
        guildData.guildName = m_GuildNameInput.Text;
        guildData.slogan = m_GuildDescriptionInput.Text;
        guildData.guildFlag.JoinOpen = true;    //公會類型預設自由
        int limitPvpExp;
        // Non-numeric text becomes -1, so it fails the 0..99999 range check below.
        if (!int.TryParse(m_LimitationInput.Text, out limitPvpExp))
            limitPvpExp = -1;
        guildData.joinLimit_PvpExp = limitPvpExp;

        DateTime nowDateTime = DateTime.UtcNow;
        // The join cooldown is compared against UTC time after Mit2DUtility's correction, not
        // against the raw device clock.
        nowDateTime = Mit2DUtility.DateTimeAddCorrectionTime(nowDateTime);
        // Checks run in a fixed order: join cooldown, empty name, join-limit range, building
        // level, then gold. The first one that fails shows its message and stops.
        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.joinGuildCD > nowDateTime)
        {
            TimeSpan timeSpan = Project2App.instance.roleSystem.GetRoleData().baseRoleData.joinGuildCD - nowDateTime;
            string message = string.Format(GameDataDB.StrID(3531), Mit2DUtility.TimeSpanToString(timeSpan));
            Singleton<GUIMessageBox>.instance.Show(message, GameDataDB.StrID(3530), ENUM_MessageBoxType.OK);
            return;
        }

        if (string.IsNullOrEmpty(guildData.guildName))
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3550), GameDataDB.StrID(3549), ENUM_MessageBoxType.OK);
            return;
        }

        if (guildData.joinLimit_PvpExp < 0 || guildData.joinLimit_PvpExp > 99999)
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3552), GameDataDB.StrID(3551), ENUM_MessageBoxType.OK);
            return;
        }

        S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Guild);
        if(buildingData == null)
        {
            Mit2DUtility.DebugErrorLogForUnityEditor("OnCreateGuildButtonClick - get buildingData error");
            return;
        }
        if (Project2App.instance.roleSystem.GetRoleData().GetBuildingLv(buildingData) < 1)
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3539), GameDataDB.StrID(3538), ENUM_MessageBoxType.OK);
            return;
        }

        // When gold falls short, the missing amount is priced in item-mall points. For example,
        // 12,000 gold leaves 18,000 to buy, and GetResourceBuyPrice returns the point cost. The
        // confirm box then calls ConfirmCreateGuild when OK is pressed.
        if(Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold < m_GuildCreateCost)
        {
            int curMoney = m_GuildCreateCost - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;

            Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(3575));
            int needItemMallPoint = 0;
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, curMoney, ref needItemMallPoint);

            Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(3576), curMoney,
                GameDataDB.StrID(901), needItemMallPoint, GameDataDB.StrID(903)));
            Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(ConfirmCreateGuild);
            Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, needItemMallPoint);
        }
        else
        {
            // With enough gold the purchase prompt is skipped and confirmation runs at once, with
            // no UI item.
            ConfirmCreateGuild(null);
        }
    }

    /// <summary>
    /// Also runs as the OK callback of the purchase confirm box, so it checks gold again when
    /// pressed instead of trusting the earlier check.
    /// </summary>
    void ConfirmCreateGuild(tk2dUIItem uiItem)
    {
        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold < m_GuildCreateCost)
        {
            int curMoney = m_GuildCreateCost - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
            int needItemMallPoint = 0;
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, curMoney, ref needItemMallPoint);

            // If the player lacks the needed item-mall points, an OK/Cancel box offers to go to
            // the in-app purchase flow. Queuing the guild menu in m_WaitCloseUIList lets the item
            // mall close it; creation is not sent on this path.
            if (needItemMallPoint > 0 && Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < needItemMallPoint)
            {
                Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUIGuildMenu>.instance);

                Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
                Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
                Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
                Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
                Singleton<GUIOKCancelBox>.instance.OpenEX();
            }
            else
            {
                CreateGuildProcess();
            }
        }
        else
        {
            CreateGuildProcess();
        }
    }

    /// <summary>
    /// Rebuilds the request from the current UI state. int.Parse expects the join-limit text to be
    /// numeric, which OnCreateGuildButtonClick has already checked.
    /// </summary>
    public void CreateGuildProcess()
    {
        S_GuildBaseData guildData = new S_GuildBaseData();
        guildData.icon1 = m_FlagIndex;
        guildData.icon2 = m_FlagFrameIndex;
        guildData.icon3 = m_FlagIconIndex;
        guildData.guildName = m_GuildNameInput.Text;
        guildData.slogan = m_GuildDescriptionInput.Text;
        guildData.guildFlag.JoinOpen = true;    //公會類型預設自由
        guildData.joinLimit_PvpExp = int.Parse(m_LimitationInput.Text);

        // Only when the request is sent does this record the pending action type and the guild
        // name and show the wait overlay; if CreateGuild returns false, nothing changes.
        if (JsonSlot_Guild.CreateGuild(guildData))
        {
            Project2App.instance.m_GuildSystem.m_GetGuildType = ENUM_GET_GUILD_TYPE.CREATE_GUILD;
            Singleton<GUIWaitServerResponse>.instance.Show();
            Project2App.instance.m_GuildSystem.m_JoinGuildName = guildData.guildName;
        }
    }

    void OnEditFinishButtonClick(tk2dUIItem uiItem)
    {
        bool needSendChange = false;
        S_GuildBaseData guildData = Project2App.instance.m_GuildSystem.m_MyGuildData;

        // The flag parts are compared with the same crossed mapping used when loading: icon to
        // icon3, frame to icon2, flag to icon1.
        if (m_FlagIconIndex != guildData.icon3 || m_FlagFrameIndex != guildData.icon2 || m_FlagIndex != guildData.icon1)
        {
            needSendChange = true;
        }

        // The join limit is compared as text, so "050" against a stored 50 counts as a change and
        // triggers a send.
        if (!m_GuildDescriptionInput.Text.Equals(guildData.slogan) || !m_LimitationInput.Text.Equals(guildData.joinLimit_PvpExp.ToString()))
        {
            needSendChange = true;
        }

        // Range and cooldown are checked only when something changed. An unchanged panel goes
        // straight to EditGuildSuccess without contacting the server.
        if (needSendChange)
        {
            int limitPvpExp;
            if (!int.TryParse(m_LimitationInput.Text, out limitPvpExp))
                limitPvpExp = -1;
            if (limitPvpExp < 0 || limitPvpExp > 99999)
            {
                Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3552), GameDataDB.StrID(3551), ENUM_MessageBoxType.OK);
                return;
            }

            if(m_CDTime_Edit > DateTime.UtcNow)
            {
                Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3565), GameDataDB.StrID(3564), ENUM_MessageBoxType.OK);
                return;
            }

            // The guild's existing guildFlag is passed through unchanged; only the slogan, the
            // three flag parts and the join limit come from this panel.
            if (JsonSlot_Guild.ModifySetting(guildData.guildFlag, m_GuildDescriptionInput.Text, m_FlagIndex, m_FlagFrameIndex, m_FlagIconIndex, limitPvpExp))
            {
                Singleton<GUIWaitServerResponse>.instance.Show();

                // The 10-second cooldown starts only after a send succeeds; a rejected or unsent
                // request leaves it as it was.
                m_CDTime_Edit = DateTime.UtcNow;
                m_CDTime_Edit = m_CDTime_Edit.AddMilliseconds(10000);
            }
        }
        else
        {
            EditGuildSuccess();
        }
    }

    public void CreateGuildSuccess()
    {
        // Resets the pending action type that CreateGuildProcess set to CREATE_GUILD, then
        // refreshes the guild list, switches to the My Guild tab and shows a 3-second message with
        // the new guild's name.
        Project2App.instance.m_GuildSystem.m_GetGuildType = ENUM_GET_GUILD_TYPE.DEFAULT;
        Singleton<GUIGuildMenu>.instance.InitToogleTagTitle();
        Singleton<GUIGuildMenu>.instance.m_SearchGuildList.m_GuildListController.RefreshAllListObject();
        Singleton<GUIGuildMenu>.instance.SwitchToogleTag(ENUM_GUILD_TAG_TYPE.MY_GUILD);
        string message = string.Format(GameDataDB.StrID(3542), Project2App.instance.m_GuildSystem.m_MyGuildData.guildName);
        Singleton<GUIMessageBar>.instance.Show(message, 3f);
    }

    public void EditGuildSuccess()
    {
        // Returns to the guild detail view; used directly when an edit has nothing to send.
        Singleton<GUIGuildMenu>.instance.ShowMyGuildDetail();
    }
}
