/*
 * Shows one guild member in a member list and reports clicks through a callback. Awake sets the
 * fixed last-login caption and Start wires the item button. SetData fills every label from the
 * member record, keeps that record for clicks and clears any previous callback. SetCallback must
 * therefore be called after SetData. OnClickItemButton then passes the viewing player's own title
 * (or NonMember), the stored member and a position 325 units left of the row.
 */
using UnityEngine;
using System;

/// <summary> guild 成員列表物件 </summary>
public class cUI_GuildMemberListSlot : MonoBehaviour
{
    /// <summary> 列表底 </summary>
    public tk2dSlicedSprite m_SlotBG = null;
    /// <summary> 索引編號 </summary>
    public TMPro.TextMeshPro m_IndexText = null;
    /// <summary> 頭像 </summary>
    public UserHeadPicture m_HeadPicture = null;
    /// <summary> City Hall 等級 </summary>
    public TMPro.TextMeshPro m_BuildingLv = null;
    /// <summary> 成員名字 </summary>
    public TextMesh m_MemberNameText = null;
    /// <summary> 職位 </summary>
    public TextMesh m_PositionText = null;
    /// <summary> 出租傭兵張數 </summary>
    public TextMesh m_LendMercenaryText = null;
    /// <summary> 租借傭兵張數 </summary>
    public TextMesh m_BorrowMercenaryText = null;
    /// <summary> 最後上線標題文字 </summary>
    public TextMesh m_LastLoginTitle = null;
    /// <summary> 最後上線距今時間 </summary>
    public TextMesh m_LastLoginTimeText = null;
    /// <summary> 軍階 </summary>
    public cUI_PvpExpIcon m_PvpExpIcon = null;
    /// <summary> 聯盟分數 </summary>
    public TMPro.TextMeshPro m_ScoreText = null;

    // 成員資訊按鈕
    public tk2dUIItem m_ItemButton = null;

    // guild public dbid
    uint m_publicDBID = 0;

    /// <summary> Server Data </summary>
    S_GuildMemberData m_MemberData;

    // callback
    System.Action<Enum_MemberTitle, S_GuildMemberData, Vector3> m_Callback = null;

    int m_guildDBID = -1;

    /// <summary>
    /// The caption does not depend on the member, so it is set once here instead of in SetData.
    /// </summary>
    protected virtual void Awake()
    {
        m_LastLoginTitle.text = GameDataDB.StrID(3578);
    }

    // Use this for initialization
    void Start()
    {
        m_ItemButton.OnClickUIItem += OnClickItemButton;
    }

    /// <summary> 更新 UI 顯示 </summary>
    public void SetData(S_GuildMemberData memberData, int index)
    {
        // Kept so the click handler can hand this member to the callback.
        m_MemberData = memberData;

        // 如果是自己
        if (memberData.roleDBID == Project2App.instance.roleSystem.GetRoleData().roleDBID)
        {
            // The player's own row uses the highlighted sprite SortListBG_2, and every other row
            // uses SortListBG.
            m_SlotBG.SetSprite("SortListBG_2");
        }
        else
        {
            m_SlotBG.SetSprite("SortListBG");
        }

        // index is zero-based while the label is one-based, e.g. index 0 shows 1.
        index++;
        m_IndexText.text = index.ToString();
        // The level text is string 164 wrapped in a sub tag, followed by the member's gameLv.
        m_BuildingLv.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), memberData.gameLv);
        m_MemberNameText.text = memberData.roleName;
        // The stored openID is converted by GetRealOpenID before it is used for the head picture.
        m_HeadPicture.SetFacebookID(Mit2DUtility.GetRealOpenID(memberData.openID));

        // Only Member, Elder and Chief are handled. Any other title leaves the position text
        // unchanged.
        switch (memberData.title)
        {
            case Enum_MemberTitle.Enum_MemberTitle_Member:
                {
                    m_PositionText.text = GameDataDB.StrID(3514);
                }
                break;
            case Enum_MemberTitle.Enum_MemberTitle_Elder:
                {
                    m_PositionText.text = GameDataDB.StrID(3515);
                }
                break;
            case Enum_MemberTitle.Enum_MemberTitle_Chief:
                {
                    m_PositionText.text = GameDataDB.StrID(3516);
                }
                break;
        }

        // 出租傭兵張數
        m_LendMercenaryText.text = GameDataDB.StrID(3517) + "0";
        // 租借傭兵張數
        m_BorrowMercenaryText.text = GameDataDB.StrID(3518) + "0";
        // 最後上線
        TimeSpan lastLoginTimeSpan = Mit2DUtility.ElapsedTime(memberData.lastLoginTime);
        // Unlike the chat slot, there is no one-minute threshold. The span is always shown,
        // followed by a space and string 2106.
        m_LastLoginTimeText.text = Mit2DUtility.TimeSpanToString(lastLoginTimeSpan) + " " + GameDataDB.StrID(2106);
        // 軍階
        m_PvpExpIcon.SetSpriteByExp(memberData.pvpExp);
        // The score label shows pvpExp, the same value that drives the rank icon.
        m_ScoreText.text = memberData.pvpExp.ToString();

        // The callback is reset on every SetData call, so a callback set before SetData is
        // dropped.
        m_Callback = null;
    }

    public void SetCallback(System.Action<Enum_MemberTitle, S_GuildMemberData, Vector3> callback)
    {
        m_Callback = callback;
    }

    /// <summary> 開啟玩家資訊 </summary>
    private void OnClickItemButton(tk2dUIItem uiItem)
    {
        // With no callback set, clicks do nothing.
        if (m_Callback != null)
        {
            Vector3 pos = transform.position;
            // The row's world position shifted 325 units left, passed to the callback as its third
            // argument.
            pos.x -= 325;
            
            // A null m_MyMemberData means the viewer has no member record, and this is reported as
            // NonMember.
            if (Project2App.instance.m_GuildSystem.m_MyMemberData != null)
            {
                m_Callback(Project2App.instance.m_GuildSystem.m_MyMemberData.title, m_MemberData, pos);
            }
            else
            {
                m_Callback(Enum_MemberTitle.Enum_MemberTitle_NonMember, m_MemberData, pos);
            }
        }
    }
}
