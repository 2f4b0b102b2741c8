/*
 * Guild detail panel. SetUIData fills the flag, name, ID, level, member count, join type, join
 * limit and slogan from S_GuildBaseData. It sets the join button by whether the player already has
 * a guild, stores the data on the visit system, and loads the member list. The cached member list
 * is used directly when its count matches memberSize. Otherwise the cache is cleared and a server
 * request is sent, with GetMemberListSuccess as the response callback that sorts and redraws.
 * Update closes the member command popup on any click outside its buttons.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuildDetail : MonoBehaviour {
    public tk2dSprite m_Flag;
    public tk2dSprite m_FlagIcon;
    public tk2dSprite m_FlagFrame;

    public TextMesh m_GuildName;

    public TextMesh m_GuildID;
    
    public TextMesh m_LvExp;

    public TextMesh m_MemberAmountText;

    public TextMesh m_TypeText;

    public TextMesh m_LimitationText;

    public TextMesh m_Description;
    public SmartTextMesh m_DesTextMesh;

    public tk2dUIItem m_BackButton;

    public tk2dUIItem m_JoinButton;
    public tk2dSprite m_JoinButtonDisable;

    public GUIGuildMemberCommand m_GuildMemberCommand;

	// Use this for initialization
	void Start () {	
	}

    S_GuildBaseData m_GuildBaseData;

    int m_guildDBID = -1;

    public MemberDynamicListController m_MemberListController;

    protected virtual void Awake()
    {
        // Sets up the list and its graphics, then hooks the command popup's buttons; the button
        // handlers are subscribed once here.
        m_MemberListController.InitMemberList();
        m_MemberListController.CreateListGraphics();
        m_MemberListController.InitGuildCommandButton();
        
        m_BackButton.OnClickUIItem += OnBackButtonClick;
        m_JoinButton.OnClickUIItem += OnJoinButtonClick;
    }

    void OnEnable()
    {
        // Subscribed here and removed in OnDisable, so the scroll handler is attached only while
        // the panel is enabled and is never added twice.
        m_MemberListController.m_ScrollableArea.OnScroll += m_MemberListController.OnScroll;

    }
    void OnDisable()
    {
        m_MemberListController.m_ScrollableArea.OnScroll -= m_MemberListController.OnScroll;
    }

    void Update()
    {
        if (m_GuildMemberCommand.GetShow())
        {
            if (Input.GetKeyDown(KeyCode.Mouse0))
            {
                // A left-button press anywhere except on a command button hides the popup.
                if (!m_GuildMemberCommand.IfClickOnButton(Input.mousePosition))
                {
                    m_GuildMemberCommand.SetHide();
                }
            }
        }
    }

    public void InitMemberList()
    {
        m_MemberListController.InitMemberList();
        m_MemberListController.UpdateListGraphics();
        m_MemberListController.RefreshAllListObject();
    }
    public void SetUIData(S_GuildBaseData guildData)
    {        
        // Sprite names come from the icon indices; icon1 = 3 gives "Flag_T3_BG".
        if(!m_Flag.SetSprite( string.Format("Flag_T{0}_BG", guildData.icon1)))
        {
        }
        if (!m_FlagFrame.SetSprite(string.Format("Flag_T{0}_Frame", guildData.icon2)))
        {
        }
        if (!m_FlagIcon.SetSprite(string.Format("Flag_T{0}_Icon",guildData.icon3)))
        {
        }
        m_GuildName.text = guildData.guildName;

        // The public ID is shown in hexadecimal after localized string 3553; for example 255 shows
        // as "FF".
        m_GuildID.text = GameDataDB.StrID(3553) + guildData.guildPublicID.ToString("X");
        
        m_LvExp.text = string.Format(GameDataDB.StrID(3513), guildData.lv, guildData.exp);
        
        // The second format argument is the constant 50, not a value from the guild data.
        m_MemberAmountText.text = string.Format(GameDataDB.StrID(3511), 
                                                guildData.memberSize,
                                                50);
        if(guildData.guildFlag.JoinOpen)
            m_TypeText.text = GameDataDB.StrID(3512) + GameDataDB.StrID(3508);
        else
            m_TypeText.text = GameDataDB.StrID(3512) + GameDataDB.StrID(3509);

        m_LimitationText.text = string.Format(GameDataDB.StrID(3507), guildData.joinLimit_PvpExp);

        m_DesTextMesh.UnwrappedText = guildData.slogan;
        m_DesTextMesh.NeedsLayout = true;

        m_guildDBID = guildData.guildDBID;

        // A guildDBID above 0 means the player already belongs to a guild, so joining is disabled
        // and the disabled overlay is shown.
        if(Project2App.instance.roleSystem.GetRoleData().baseRoleData.guildDBID > 0)
        {
            m_JoinButton.enabled = false;
            m_JoinButtonDisable.gameObject.SetActive(true);
        }
        else
        {
            m_JoinButton.enabled = true;
            m_JoinButtonDisable.gameObject.SetActive(false);
        }

        Project2App.instance.m_VisitSystem.m_GuildBaseData = guildData;

        GetMemberList(guildData);
    }

    void GetMemberList(S_GuildBaseData guildData)
    {
        List<S_GuildMemberData> memberListData = Project2App.instance.m_GuildSystem.GetMemberList(guildData.guildDBID);
        m_MemberListController.SetMemberList(memberListData);

        //查詢到的人數和現有人數不同步
        if (memberListData.Count != guildData.memberSize)
        {
            // The stale cache is dropped before the request, and the wait overlay is shown only if
            // the request was actually sent.
            Project2App.instance.m_GuildSystem.ClearMemberList(guildData.guildDBID);
            if (JsonSlot_Guild.GetGuildMemberData(guildData.guildDBID))
            {
                Singleton<GUIWaitServerResponse>.instance.Show();
            }
        }
        else
        {
            // The counts match, so the cached list is drawn right away without a server call.
            GetMemberListSuccess();
        }
    }

    /////////////////////signal slot////////////////
    void OnBackButtonClick(tk2dUIItem uiItem)
    {
        Singleton<GUIGuildMenu>.instance.ShowGuildList();
    }

    void OnJoinButtonClick(tk2dUIItem uiItem)
    {
        System.DateTime now = System.DateTime.UtcNow;
        // The remaining cooldown shown to the player is computed from this corrected time.
        now = MinoLinUtility.DateTimeAddCorrectionTime(now);

        if(Project2App.instance.roleSystem.GetRoleData().baseRoleData.joinGuildCD > System.DateTime.UtcNow)
        {
            // The remaining cooldown is joinGuildCD minus the corrected now, formatted into
            // message 3531.
            var cd = Project2App.instance.roleSystem.GetRoleData().baseRoleData.joinGuildCD - now;
            string cdTime = string.Format(GameDataDB.StrID(3531), MinoLinUtility.TimeSpanToString(cd));

            Singleton<GUIMessageBox>.instance.Show(cdTime, GameDataDB.StrID(3530), ENUM_MessageBoxType.OK);
            return;
        }
        else
        {              
            // The guild name and the wait overlay are set only when the join request was sent.
            if (JsonSlot_Guild.JoinGuild(m_guildDBID))
            {
                // 這邊要call Guild/join, 但是不知道json返回要等多久，藉由加入的時間記下公會名字
                Singleton<GUIWaitServerResponse>.instance.Show();
                Project2App.instance.m_GuildSystem.m_JoinGuildName = m_GuildName.text;
            }
        }
    }

    //response call back
    public void GetMemberListSuccess()
    {
        // SortData copies the list given to SetMemberList into the display list, ordered by pvpExp
        // from highest to lowest; the list is then redrawn.
        m_MemberListController.SortData();
        m_MemberListController.UpdateListGraphics();
        m_MemberListController.RefreshAllListObject();
    }
}
