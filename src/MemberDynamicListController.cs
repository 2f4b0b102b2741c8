/*
 * Drives the scrolling guild member list. SetMemberList stores the source list, and SortData
 * copies it into m_DisplayData sorted by pvpExp from highest to lowest. The base controller then
 * binds each visible slot to m_DisplayData[itemId] through GetDisplayDataCount and
 * CustomizeListObject. Clicking a slot stores the selected member and opens the command popup in a
 * mode chosen from both titles. The popup's visit, kick, promote and demote buttons then send JSON
 * requests for that stored member and show the wait overlay. Promote and demote share a 2-second
 * cooldown kept in m_CDTime.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class MemberDynamicListController : DynamicListController
{
    public tk2dSprite m_ArrowTop;
    public tk2dSprite m_ArrowBottom;
    List<S_GuildMemberData> m_DisplayData = new List<S_GuildMemberData>();

    public GUIGuildMemberCommand m_GuildMemberCommand;

    List<S_GuildMemberData> m_MemberListToShow;

    S_GuildMemberData m_SelectedMemberData;

    DateTime m_CDTime;

    public MemberDynamicListController()
    {
        m_NowClickID = 0;
        // The cooldown starts at the current time, so the first promote or demote is never
        // blocked.
        m_CDTime = DateTime.UtcNow;
    }

    public int m_NowClickID
    {
        get;
        private set;
    }
	
    public void InitGuildCommandButton()
    {
        m_GuildMemberCommand.m_VisitButton.OnClickUIItem += OnClickVisitButton;
        m_GuildMemberCommand.m_KickOutButton.OnClickUIItem += OnKickOutButtonClick;
        m_GuildMemberCommand.m_PromoteButton.OnClickUIItem += OnPromoteButtonClick;
        m_GuildMemberCommand.m_DemoteButton.OnClickUIItem += OnDemoteButtonClick;
    }

    protected override void CustomizeListObject(Transform contentRoot, int itemId)
    {        
        base.CustomizeListObject(contentRoot, itemId);

        cUI_GuildMemberListSlot slot = contentRoot.gameObject.GetComponent<cUI_GuildMemberListSlot>();
        // itemId indexes m_DisplayData, so it must be below GetDisplayDataCount.
        slot.SetData(m_DisplayData[itemId], itemId);
        slot.SetCallback(ClickSlotCallback);
    }

    protected override void ClearListObject(Transform contentRoot)
    {
        base.ClearListObject(contentRoot);
    }
    public override void UpdateListGraphics()
    {
        base.UpdateListGraphics();

        m_ArrowTop.gameObject.SetActive(true);
        m_ArrowBottom.gameObject.SetActive(true);
        // Both arrows are hidden when the content fits. At the top (Value <= 0) only the top arrow
        // is hidden, at the bottom (Value >= 1) only the bottom arrow, and in between both show.
        if (m_ScrollableArea.ContentLength <= m_ScrollableArea.VisibleAreaLength)
        {
            // hide all
            m_ArrowTop.gameObject.SetActive(false);
            m_ArrowBottom.gameObject.SetActive(false);
        }
        else if (m_ScrollableArea.Value <= 0)
        {
            m_ArrowTop.gameObject.SetActive(false);
        }
        else if (m_ScrollableArea.Value >= 1.0f)
        {
            m_ArrowBottom.gameObject.SetActive(false);
        }
    }
    public override int GetDisplayDataCount()
    {
        return m_DisplayData.Count;
    }
    public void InitMemberList()
    {
        m_DisplayData.Clear();
    }
    public void SetMemberList(List<S_GuildMemberData> memberList)
    {
        m_MemberListToShow = memberList;
    }

    public void SortData()
    {
        m_DisplayData.Clear();

        // m_MemberListToShow must already have been set through SetMemberList.
        foreach (S_GuildMemberData memberData in m_MemberListToShow)
            m_DisplayData.Add(memberData);

        // Compare puts higher pvpExp first, so 300 sorts before 120.
        MinoLinUtility.InsertionSort(m_DisplayData, Compare);
    }
    
    public void ClickSlotCallback(Enum_MemberTitle myTitle, S_GuildMemberData memberData, Vector3 pos)
    {
        // 點到玩家自己就直接return
        if (Project2App.instance.roleSystem.GetRoleData().roleDBID == memberData.roleDBID)
            return;

        ENU_GUILD_MEMBER_COMMAND enum_command = ENU_GUILD_MEMBER_COMMAND.SAME_TITLE;

        m_SelectedMemberData = memberData;
        // Titles are compared by enum value. SAME_TITLE is chosen when the viewer is Member or
        // lower, the target's title is not below the viewer's, or the target is in a different
        // guild. Otherwise an Elder gets ELDER_TO_MEMBER, and a Chief gets CHIEF_TO_MEMBER for a
        // member and CHIEF_TO_ELDER for anyone else.
        if(myTitle <= Enum_MemberTitle.Enum_MemberTitle_Member ||
            myTitle <= memberData.title ||
            Project2App.instance.m_GuildSystem.GetGuildDBIDByRoleDBID(memberData.roleDBID) !=
            Project2App.instance.m_GuildSystem.m_MyGuildData.guildDBID)
        {
            enum_command = ENU_GUILD_MEMBER_COMMAND.SAME_TITLE;
        }
        else if(myTitle == Enum_MemberTitle.Enum_MemberTitle_Elder)
        {
            enum_command = ENU_GUILD_MEMBER_COMMAND.ELDER_TO_MEMBER;
        }
        else if(myTitle == Enum_MemberTitle.Enum_MemberTitle_Chief)
        {
            if(memberData.title == Enum_MemberTitle.Enum_MemberTitle_Member)
                enum_command = ENU_GUILD_MEMBER_COMMAND.CHIEF_TO_MEMBER;
            else
                enum_command = ENU_GUILD_MEMBER_COMMAND.CHIEF_TO_ELDER;
        }

        if (m_GuildMemberCommand != null && memberData != null)
        {
            m_GuildMemberCommand.ShowByType(enum_command, pos);
        }
    }

    public void OnClickVisitButton(tk2dUIItem uiItem)
    {
        // The return tab and the removal of the guild menu happen only when the visit request was
        // sent.
        if(JsonSlot_Farm.VisitSomeone(m_SelectedMemberData.roleDBID, string.Empty))
        {
            Singleton<GUIWaitServerResponse>.instance.Show();
            Project2App.instance.m_VisitSystem.m_VisitFrom = ENUM_VISIT_FROM.GUILD;
            Project2App.instance.m_VisitSystem.m_TagIndex = Singleton<GUIGuildMenu>.instance.m_ToggleButtonGroupTag.SelectedIndex;
            Singleton<GUIRoot>.instance.RemoveOpenUI( Singleton<GUIGuildMenu>.instance );
        }
    }

    public void OnKickOutButtonClick(tk2dUIItem uiItem)
    {
        Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(3547));
        Singleton<GUIOKCancelBox>.instance.SetMessage(String.Format(GameDataDB.StrID(3548),m_SelectedMemberData.roleName));
        // The kick runs only after OK is pressed in the confirmation box; KickOutConfirmed then
        // sends LeaveGuild for the selected member.
        Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(KickOutConfirmed);
        Singleton<GUIOKCancelBox>.instance.OpenEX();
    }

    public void KickOutConfirmed(tk2dUIItem uiItem)
    {
        if(JsonSlot_Guild.LeaveGuild(m_SelectedMemberData.roleDBID))
        {
            Singleton<GUIWaitServerResponse>.instance.Show();
        }
    }

    public void OnPromoteButtonClick(tk2dUIItem uiItem)
    {
        Enum_MemberTitle title = m_SelectedMemberData.title;

        // Blocked while the shared 2-second cooldown is running.
        if (m_CDTime > DateTime.UtcNow)
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3565)
                                                , GameDataDB.StrID(3564), ENUM_MessageBoxType.OK);

            return;
        }
        else if(Project2App.instance.m_GuildSystem.GetMyGuildElderCount() >= 5)
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3567)
                                                 , GameDataDB.StrID(3566), ENUM_MessageBoxType.OK);

            return;
        }

        // Member becomes Elder and Elder becomes Chief. Any other title is left unchanged, so the
        // check below sends nothing.
        switch (title)
        {
            case Enum_MemberTitle.Enum_MemberTitle_Member:
                title = Enum_MemberTitle.Enum_MemberTitle_Elder;
                break;
            case Enum_MemberTitle.Enum_MemberTitle_Elder:
                title = Enum_MemberTitle.Enum_MemberTitle_Chief;
                break;
            default:
                MinoLinUtility.DebugErrorLogForUnityEditor("OnPromoteButtonClick - title is wrong!!");
                break;
        }

        if(title != m_SelectedMemberData.title)
        {
            if (JsonSlot_Guild.SetMemberTitle(m_SelectedMemberData.roleDBID, title))
            {
                Singleton<GUIWaitServerResponse>.instance.Show();

                // The cooldown is set only after a sent request. A request at time t blocks
                // further changes until t + 2 s.
                m_CDTime = DateTime.UtcNow;
                m_CDTime = m_CDTime.AddMilliseconds(2000);
            }
        }
    }
    public void OnDemoteButtonClick(tk2dUIItem uiItem)
    {
        Enum_MemberTitle title = m_SelectedMemberData.title;

        DateTime now = DateTime.UtcNow;
        if (m_CDTime > now)
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3565)
                                                , GameDataDB.StrID(3564), ENUM_MessageBoxType.OK);
            return;
        }


        // Only Elder maps to Member. SetMemberTitle is then called with whatever title the switch
        // leaves.
        switch (title)
        {
            case Enum_MemberTitle.Enum_MemberTitle_Elder:
                title = Enum_MemberTitle.Enum_MemberTitle_Member;
                break;
            default:
                MinoLinUtility.DebugErrorLogForUnityEditor("OnDemoteButtonClick - title is wrong!!");
                break;
        }

        if (JsonSlot_Guild.SetMemberTitle(m_SelectedMemberData.roleDBID, title))
        {
            Singleton<GUIWaitServerResponse>.instance.Show();

            m_CDTime = DateTime.UtcNow;
            m_CDTime = m_CDTime.AddMilliseconds(2000);

        }

    }

    public int Compare(S_GuildMemberData x, S_GuildMemberData y)
    {
        int retVal = 0;
        int xPvpExp = 0;
        int yPvpExp = 0;

        // If either side is null, both pvpExp values stay 0 and the pair compares as equal.
        if (x != null && x is S_GuildMemberData && y != null && y is S_GuildMemberData)
        {
            xPvpExp = ((S_GuildMemberData)x).pvpExp;
            yPvpExp = ((S_GuildMemberData)y).pvpExp;
        }

        // Descending order: the larger pvpExp returns -1 and sorts first.
        if (xPvpExp > yPvpExp)
        {
            retVal = -1;
        }
        else
        {
            if (xPvpExp < yPvpExp)
            {
                retVal = 1;
            }
            else
            {
                retVal = 0;
            }
        }
        return retVal;
    }

}
