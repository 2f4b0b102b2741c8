/*
 * Fills one row of a guild or zone chat list. SetGuildData (guild channel) or SetZoneData (zone
 * channel) first writes the poster's title and name. Both then pass the row index, message text
 * and creation time to SetUI. SetUI picks the alternating background, lays out the message, stores
 * the creation time in m_CreateTime, refreshes the elapsed-time label and grows the background by
 * the message text's rendered height. UpdateTime can be called later to refresh the time label
 * from m_CreateTime, and UpdateSize adds the message height to the background once more.
 */
using UnityEngine;
using System;

/// <summary> 頻道列表物件 </summary>
public class cUI_GuildChannelListSlot : MonoBehaviour
{
    /// <summary> BG </summary>
    public tk2dSlicedSprite m_BG = null;

    /// <summary> 職稱文字 </summary>
    public TextMesh m_TitleText = null;
    /// <summary> 名字 </summary>
    public TextMesh m_NameText = null;
    /// <summary> 時間 </summary>
    public TextMesh m_TimeText = null;
    /// <summary> 訊息 </summary>
    public TextMesh m_MessageText = null;
    /// <summary> 說明文字，例如系統公告等等 </summary>
    public TextMesh m_NoteText = null;

    /// <summary> 訊息 </summary>
    public SmartTextMesh m_MsgTextMesh;

    /// <summary> 時間 </summary>
    DateTime m_CreateTime;

    // Use this for initialization
    void Start()
    {
    }

    /// <summary> 更新 UI 顯示 </summary>
    public void SetGuildData(S_GuildMessageData message, int index, ENUM_GUILD_CHANNEL_SLOT_TYPE type)
    {
        // NORMAL rows belong to a guild member. Any other slot type is treated as a system
        // message, which shows a fixed note text instead of a title and name.
        if (type == ENUM_GUILD_CHANNEL_SLOT_TYPE.NORMAL)
        {
            // Looks the poster up by roleDBID among the members of the player's own guild. When no
            // member is found, memberData is null and both labels are blanked.
            S_GuildMemberData memberData = Project2App.instance.m_GuildSystem.GetMemberData(Project2App.instance.m_GuildSystem.m_MyGuildData.guildDBID, message.roleDBID);
            if (memberData == null)
            {
                // For an unknown poster the name keeps whatever position it already had, because
                // the shift below is skipped.
                m_NameText.text = m_TitleText.text = string.Empty;
            }
            else
            {
                // Only Elder and Chief get a title string. Any other title leaves the title label
                // empty.
                switch (memberData.title)
                {
                    case Enum_MemberTitle.Enum_MemberTitle_Elder:
                        {
                            m_TitleText.text = GameDataDB.StrID(3515);
                        }
                        break;
                    case Enum_MemberTitle.Enum_MemberTitle_Chief:
                        {
                            m_TitleText.text = GameDataDB.StrID(3516);
                        }
                        break;
                    default:
                        {
                            m_TitleText.text = string.Empty;
                        }
                        break;
                }

                // 依標題文字的長度來調整名字位置
                Vector3 nameLocalPosition = m_TitleText.transform.localPosition;
                // The width is read from the renderer after the new title text is assigned, so it
                // measures the current title.
                Vector2 titleSize = m_TitleText.renderer.bounds.size;   // 這部份的計算方式是基於字型靠左的結果，不適用其他排版方式
                // Only a positive title width shifts the name. Otherwise the name starts at the
                // title's own x.
                if (titleSize.x > 0)
                {
                    // Example: a title 40 units wide puts the name 50 units to the right of the
                    // title's x.
                    nameLocalPosition.x += titleSize.x + 10;    //  +10 是 補一點空格
                }

                // 顯示名字
                m_NameText.text = string.Format("{0}", memberData.roleName);
                // The position is reassigned on every call, so the name follows the current title
                // when the slot is reused.
                m_NameText.transform.localPosition = nameLocalPosition;
            }
        }
        else
        {
            // 系統訊息

            m_TitleText.gameObject.SetActive(false);
            m_NameText.gameObject.SetActive(false);

            // The note text is string 3572 and is made visible only for system rows.
            m_NoteText.text = GameDataDB.StrID(3572);
            m_NoteText.gameObject.SetActive(true);
        }

        // Shared tail for both slot types: background, message layout, time label and height.
        SetUI(index, message.content, message.CreateTime);
    }

    /// <summary> 更新 UI 顯示 </summary>
    public void SetZoneData(S_ZoneMessageData message, int index)
    {
        // Zone messages carry no title, and the name comes straight from the message rather than
        // from a member lookup. No position shift is applied.
        m_TitleText.text = string.Empty;
        m_NameText.text = string.Format("{0}", message.roleName);

        SetUI(index, message.content, message.CreateTime);
    }

    /// <summary> 更新 UI 顯示 </summary>
    private void SetUI(int index, string msg, DateTime createTime)
    {
        // 切換 BG
        if (index % 2 == 0)
        {
            // An even index gets the dark sprite and an odd index the light one, so rows 0, 1 and
            // 2 are dark, light and dark.
            m_BG.SetSprite("Background_List_ItemSeparate_Dark");
        }
        else
        {
            m_BG.SetSprite("Background_List_ItemSeparate_Light");
        }
        

        // 訊息
        m_MsgTextMesh.UnwrappedText = msg;
        // Flags the text for relayout and forces it now, so the message is laid out inside this
        // call rather than on a later update.
        m_MsgTextMesh.NeedsLayout = true;
        m_MsgTextMesh.ForceUpdate();
        
        
        // 時間
        m_CreateTime = createTime;

        // 調整 size
        UpdateTime();

        // m_CreateTime is stored before UpdateTime runs because UpdateTime reads it. The height of
        // m_MessageText's renderer is then added to the background's current height rather than
        // set as the total, e.g. 60 + 45 gives 105.
        float addHeight = m_MessageText.renderer.bounds.size.y;
        Vector2 newSize = m_BG.dimensions;
        newSize.y += addHeight;
        m_BG.dimensions = newSize;
    }

    /// <summary> 動態調整格子大小 </summary>
    public void UpdateSize()
    {
        // Same growth as the end of SetUI: each call adds the message height to the background's
        // current height.
        float height = m_MessageText.renderer.bounds.size.y;
        Vector2 newSize = m_BG.dimensions;

        newSize.y += height;

        m_BG.dimensions = newSize;
    }

    /// <summary> 更新時間文字 </summary>
    public void UpdateTime()
    {
        // Measures the time elapsed since m_CreateTime. Under one minute the label is left blank,
        // e.g. 45 s shows nothing, while 90 s shows the formatted span followed by string 2106.
        TimeSpan timeSpan = Mit2DUtility.ElapsedTime(m_CreateTime);

        if (timeSpan.TotalSeconds >= 60)
        {
            m_TimeText.text = Mit2DUtility.TimeSpanToString(timeSpan) + GameDataDB.StrID(2106);
        }
        else
        {
            m_TimeText.text = string.Empty;
        }
    }

    private void OnClickItemButton(tk2dUIItem uiItem)
    {

    }
}
