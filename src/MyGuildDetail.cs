/*
 * Fills a guild detail panel. SetUIData writes the header texts, shows the edit or dismiss button
 * according to the player's member title, and loads the member list. That list comes from the
 * guild system's cache, or from a server request when the cached count is stale. Dismiss and
 * resign both pass through a confirm box and then send a server request. The ...Success methods
 * clear the player's guild state and switch the menu back to the guild list, while Update closes
 * the member command popup on a click outside it.
 */
using UnityEngine;
using System.Collections.Generic;

public class MyGuildDetail : MonoBehaviour
{
	public GuildFlag			m_GuildFlag;
	public TextMesh				m_GuildName;
	public TextMesh				m_GuildID;
	public TextMesh				m_LvExp;
	public TextMesh				m_MemberAmountText;
	public TextMesh				m_TypeText;
	public TextMesh				m_LimitationText;
	public TextMesh				m_Description;
	public SmartTextMesh		m_DesTextMesh;
	public tk2dUIItem			m_EditGuildButton;
	public tk2dUIItem			m_DismissGuildButton;
	public tk2dUIItem			m_ResignGuildButton;
	public GUIGuildMemberCommand	m_GuildMemberCommand;
	public MemberDynamicListController 	m_MemberListController;
	
	private int m_guildDBID = -1;
	
	/// <summary>
	/// The member list is initialised and its graphics created before the button handlers are
	/// attached.
	/// </summary>
	protected virtual void Awake()
	{
		m_MemberListController.InitMemberList();
		m_MemberListController.CreateListGraphics();
		m_MemberListController.InitGuildCommandButton();
		m_EditGuildButton.OnClickUIItem += OnEditGuildButtonClick;
		m_DismissGuildButton.OnClickUIItem += OnDismissGuildButtonClick;
		m_ResignGuildButton.OnClickUIItem += OnResignGuildButtonClick;
	}
	
	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
		// A left click outside the command popup's buttons closes it; a click on one of its
		// buttons leaves it open.
		if(m_GuildMemberCommand.GetShow() == true && Input.GetKeyDown(KeyCode.Mouse0) 
			&& false == m_GuildMemberCommand.IfClickOnButton(Input.mousePosition))
		{
			m_GuildMemberCommand.SetHide();
		}
	}

	void OnEnable()
	{
        m_MemberListController.m_ScrollableArea.OnScroll += m_MemberListController.OnScroll;
    }

	public void InitMemberList()
	{
		m_MemberListController.InitMemberList();
		m_MemberListController.UpdateListGraphics();
		m_MemberListController.RefreshAllListObject();
	}
	
	public void SetUIData(S_GuildBaseData guildData)
	{
		m_GuildFlag.SetFlag(guildData.icon1,guildData.icon2,guildData.icon3);
		m_GuildName.text = guildData.guildName;
		// The public ID is shown in uppercase hex, so 255 becomes "FF".
		m_GuildID.text = GameDataDB.StrID(3553) + guildData.guildPublicID.ToString("X");
		m_LvExp.text = string.Format(GameDataDB.StrID(3513),guildData.lv,guildData.exp);
		m_MemberAmountText.text = string.Format(GameDataDB.StrID(3511),guildData.memberSize,50);
		if(guildData.guildFlag.JoinOpen == true)
		{
			m_TypeText.text = GameDataDB.StrID(3512) + GameDataDB.StrID(3508);
		}
		else
		{
			m_TypeText.text = GameDataDB.StrID(3512) + GameDataDB.StrID(3509);	
		}
		m_LimitationText.text = string.Format(GameDataDB.StrID(3507),guildData.joinLimit_PvpExp);
		m_DesTextMesh.UnwrappedText = guildData.slogan;
		m_DesTextMesh.NeedsLayout = true;

		m_guildDBID = guildData.guildDBID;
		
		// Both buttons are hidden first so that no button stays visible from an earlier call. An
		// Elder then gets edit, a Chief gets edit and dismiss, and any other title gets neither;
		// the resign button is not changed here.
		m_EditGuildButton.gameObject.SetActive(false);
		m_DismissGuildButton.gameObject.SetActive(false);
		
		Enum_MemberTitle title = Project2App.instance.m_GuildSystem.m_MyMemberData.title;
		switch(title)
		{
		case Enum_MemberTitle.Enum_MemberTitle_Elder:
			m_EditGuildButton.gameObject.SetActive(true);
			break;
		case Enum_MemberTitle.Enum_MemberTitle_Chief:
			m_EditGuildButton.gameObject.SetActive(true);
			m_DismissGuildButton.gameObject.SetActive(true);
			break;
		case Enum_MemberTitle.Enum_MemberTitle_Normal:
			break;
		default: break;
		}

		GetMemberList(guildData);
	}
	
	void GetMemberList(S_GuildBaseData guildData)
	{
        List<S_GuildMemberData> member_list = Project2App.instance.m_GuildSystem.GetMemberList(guildData.guildDBID);
		
        m_MemberListController.SetMemberList(member_list);
		
		// A cached list whose size differs from memberSize is cleared and fetched again, and the
		// wait overlay appears only if the request was sent. When the count matches, the list goes
		// straight to sorting and redraw.
		if(member_list.Count != guildData.memberSize)
		{
			//clear dirty data
			Project2App.instance.m_GuildSystem.ClearMemberList(guildData.guildDBID);
			//send get member data
			if(JsonSlot_Guild.GetGuildMemberData(guildData.guildDBID) == true)
			{
				Singleton<GUIWaitServerResponse>.instance.Show();
			}
		}
		else
		{
			GetMemberListSuccess();
		}
	}
	
	private void OnEditGuildButtonClick(tk2dUIItem uiItem)
	{
		Singleton<GUIGuildMenu>.instance.ShowEditGuild();
	}
	
	private void OnDismissGuildButtonClick(tk2dUIItem uiItem)
	{
		Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(3543));
		Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(3544));
		Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(DismissGuildConfirmed);
		Singleton<GUIOKCancelBox>.instance.OpenEX();
		
	}
	
	public void DismissGuildConfirmed(tk2dUIItem uiItem)
	{
		// The title is checked again at confirm time, so only a chief sends the dismiss request.
		if(Project2App.instance.m_GuildSystem.m_MyMemberData.title != Enum_MemberTitle.Enum_MemberTitle_Chief)
		{
			return;
		}
		
		if(JsonSlot_Guild.DismissGuild() == true)
		{
			Singleton<GUIWaitServerResponse>.instance.Show();
		}
	}

	private void OnResignGuildButtonClick(tk2dUIItem uiItem)
	{
		Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(3545));
		Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(3546));
		Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(ResignGuildConfirmed);
		Singleton<GUIOKCancelBox>.instance.OpenEX();
	}

	public void ResignGuildConfirmed(tk2dUIItem uiItem)
	{
		// A guildDBID of 0, the value set after leaving a guild, sends nothing.
		if(Project2App.instance.roleSystem.GetRoleData().baseRoleData.guildDBID == 0)
		{
			return;
		}

		if(JsonSlot_Guild.LeaveGuild(Project2App.instance.roleSystem.GetRoleData().roleDBID) == true)
		{
			Singleton<GUIWaitServerResponse>.instance.Show();
		}
	}
	
	public void GetMemberListSuccess()
	{
		//sort data
		m_MemberListController.SortData();
		//reset view
		m_MemberListController.UpdateListGraphics();
		m_MemberListController.RefreshAllListObject();
	}
	
	public void DismissGuildSuccess()
	{
		Project2App app = Project2App.instance;
		// The member entry must be removed while m_MyMemberData and m_MyGuildData are still set,
		// because both are read here and set to null just after.
		app.m_GuildSystem.RemoveMemberList(app.m_GuildSystem.m_MyMemberData.roleDBID, app.m_GuildSystem.m_MyGuildData.guildDBID);
		app.roleSystem.UpdateRoleGuildDBID(0);
		app.m_GuildSystem.SetMyGuildData(null);
		app.m_GuildSystem.SetMyMemberData(null);
		Singleton<GUIGuildMenu>.instance.m_SearchGuildList.m_GuildListController.RefreshAllListObject();
		//switch back to join guild
		Singleton<GUIGuildMenu>.instance.InitToogleTagTitle();
		Singleton<GUIGuildMenu>.instance.SwitchToogleTag(ENUM_GUILD_TAG_TYPE.GUILD_LIST);
	}

	public void ResignGuildSuccess()
	{
		Project2App app = Project2App.instance;
		// Uses the same order as DismissGuildSuccess: the member entry is removed before the guild
		// and member data are cleared.
		app.m_GuildSystem.RemoveMemberList(app.m_GuildSystem.m_MyMemberData.roleDBID, app.m_GuildSystem.m_MyGuildData.guildDBID);
		app.roleSystem.UpdateRoleGuildDBID(0);
		app.m_GuildSystem.SetMyGuildData(null);
		app.m_GuildSystem.SetMyMemberData(null);
		Singleton<GUIGuildMenu>.instance.m_SearchGuildList.m_GuildListController.RefreshAllListObject();
		//switch back to join guild
		Singleton<GUIGuildMenu>.instance.InitToogleTagTitle();
		Singleton<GUIGuildMenu>.instance.SwitchToogleTag(ENUM_GUILD_TAG_TYPE.GUILD_LIST);
	}

	public void KickOutMemberSuccess()
	{
		// Rebuilding from m_MyGuildData reruns the stale-count check, so a changed member count
		// can start a new member fetch.
		SetUIData(Project2App.instance.m_GuildSystem.m_MyGuildData);
		m_MemberListController.RefreshAllListObject();
	}
	
	public void SetMemberTitleSuccess()
	{
		SetUIData(Project2App.instance.m_GuildSystem.m_MyGuildData);
		m_MemberListController.RefreshAllListObject();
	}
}
