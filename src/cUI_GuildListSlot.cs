/*
 * Shows one guild in a guild list and lets the player join it or open its details. SetData fills
 * the labels, flag and score, and keeps the guild's public ID and DB ID for the click handlers. It
 * also disables the join button when the player already belongs to a guild. Start wires the two
 * buttons, and their handlers read those stored IDs, so SetData must run before any click.
 */
using UnityEngine;
using System;

/// <summary> 聯盟列表物件 </summary>
public class cUI_GuildListSlot : MonoBehaviour
{
    public GuildFlag m_GuildFlag = null;
    /// <summary> 聯盟名稱 </summary>
    public TextMesh m_GuildNameText = null;
    /// <summary> 聯盟人數 </summary>
    public TextMesh m_MemberAmountText = null;
    /// <summary> 聯盟類型 </summary>
    public TextMesh m_TypeText = null;
    /// <summary> 加入條件 </summary>
    public TextMesh m_LimitationText = null;
    /// <summary> 聯盟分數 </summary>
    public TMPro.TextMeshPro m_ScoreText = null;

    // 加入聯盟按鈕
    public tk2dUIItem m_JoinButton = null;
    /// <summary>
    /// Sprite shown over the join button while the button is disabled.
    /// </summary>
    public tk2dSprite m_JoinButtonDisable = null;
    // 開啟聯盟資訊按鈕
    public tk2dUIItem m_ItemButton = null;

    /// <summary> 聯盟 public dbid </summary>
    uint m_publicDBID = 0;

    /// <summary>
    /// Stays -1 until SetData copies the guild's DB ID. This is the ID sent in the join request.
    /// </summary>
    int m_guildDBID = -1;

    // Use this for initialization
    void Start()
    {
        m_JoinButton.OnClickUIItem += OnClickJoinButton;
        m_ItemButton.OnClickUIItem += OnClickItemButton;
    }

    /// <summary> 更新 UI 顯示 </summary>
    public void SetData(S_GuildBaseData guildData)
    {
        m_GuildNameText.text = guildData.guildName;
        // The member cap is fixed at 20 here, e.g. a guild of 12 fills 12 and 20 into string 3505.
        int maxMemberCount = 20;
        m_MemberAmountText.text = string.Format(GameDataDB.StrID(3505), guildData.memberSize, maxMemberCount);
        // Open guilds append string 3508 to the type prefix 3506, and other guilds append 3509.
        if (guildData.guildFlag.JoinOpen)
        {
            m_TypeText.text = GameDataDB.StrID(3506) + GameDataDB.StrID(3508);
        }
        else
        {
            m_TypeText.text = GameDataDB.StrID(3506) + GameDataDB.StrID(3509);
        }
        m_LimitationText.text = string.Format(GameDataDB.StrID(3507), guildData.joinLimit_PvpExp);
        m_GuildFlag.SetFlag(guildData.icon1, guildData.icon2, guildData.icon3);

        // 聯盟分數
        m_ScoreText.text = guildData.score.ToString();

        // 聯盟 public dbid
        m_publicDBID = guildData.guildPublicID;

        // 聯盟 dbid
        m_guildDBID = guildData.guildDBID;

        // A guildDBID above 0 means the player is already in a guild, so the join button is
        // blocked. A value of 0 or below enables it.
        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.guildDBID > 0)
        {
            m_JoinButton.enabled = false;
            m_JoinButtonDisable.gameObject.SetActive(true);
        }
        else
        {
            m_JoinButton.enabled = true;
            m_JoinButtonDisable.gameObject.SetActive(false);
        }
    }

    /// <summary> 加入聯盟 </summary>
    private void OnClickJoinButton(tk2dUIItem uiItem)
    {
        #region 檢查加入聯盟冷卻時間
        // joinGuildCD is compared with the current UTC time after it passes through the correction
        // helper.
        DateTime now = DateTime.UtcNow;
        now = Mit2DUtility.DateTimeAddCorrectionTime(now);
        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.joinGuildCD > now)
        {
            // Example: if the cooldown ends 30 minutes after now, a 30-minute span goes into
            // string 3531 under title 3530. The method then returns without sending any request.
            TimeSpan leftTimeSpan = Project2App.instance.roleSystem.GetRoleData().baseRoleData.joinGuildCD - now;
            string message = string.Format(GameDataDB.StrID(3531), Mit2DUtility.TimeSpanToString(leftTimeSpan));

            Singleton<GUIMessageBox>.instance.Show(message, GameDataDB.StrID(3530), ENUM_MessageBoxType.OK);
            return;
        }
        #endregion

        // The wait overlay is shown and the guild name kept on the guild system only when
        // JoinGuild returns true.
        if (JsonSlot_Guild.JoinGuild(m_guildDBID))
        {
            // 等待 server 回應
            Singleton<GUIWaitServerResponse>.instance.Show();
            Project2App.instance.m_GuildSystem.m_JoinGuildName = m_GuildNameText.text;
        }
    }

    /// <summary> 開啟聯盟資訊 </summary>
    private void OnClickItemButton(tk2dUIItem uiItem)
    {
        // Details are looked up by the public ID, not by the DB ID used for joining.
        S_GuildBaseData guildData = Project2App.instance.m_GuildSystem.SearchGuildData(m_publicDBID);
        Singleton<GUIGuildMenu>.instance.ShowGuildDetail(guildData);
    }
}
