/*
 * Provides list rows for chat channels. cUI_ChannelBaseSlot holds a row's widgets and creation
 * time, alternates the background by row index, and shows elapsed time once a message is a minute
 * old. cUI_ChannelMessageSlot fills a row from a guild or zone message. Both paths end in SetUI,
 * which sets the message text, forces its layout, updates the time, and grows the background by
 * the message text's height.
 */
using System;
using UnityEngine;

public class cUI_ChannelBaseSlot : MonoBehaviour
{
    public tk2dSlicedSprite m_BG;
    public TextMesh m_TitleText;
    public TextMesh m_NameText;
    public TextMesh m_TimeText;
	public TextMesh m_MessageText;
    protected DateTime m_CreateTime;

    void Start()
    {
    }

    public void UpdateTime()
    {
        // Under 60 seconds the time label stays blank. At 90 seconds it shows the formatted span
        // followed by string 2106. The label changes only when this method is called again.
        TimeSpan span = Dalvitix2DUtility.ElapsedTime(m_CreateTime);
        if (span.TotalSeconds >= 60)
        {
            m_TimeText.text = Dalvitix2DUtility.TimeSpanToString(span) + GameDataDB.StrID(2106);
        }
        else
        {
            m_TimeText.text = string.Empty;
        }
    }

    protected void SetBgSprite(int index)
    {
        // Even rows use the dark separator and odd rows the light one, so rows 0, 1, 2 alternate
        // dark, light, dark.
        if (index % 2 == 0)
        {
            m_BG.SetSprite("Background_List_ItemSeparate_Dark");
        }
        else
        {
            m_BG.SetSprite("Background_List_ItemSeparate_Light");
        }
    }
}

public class cUI_ChannelMessageSlot : cUI_ChannelBaseSlot
{
    public TextMesh m_NoteText;
	public SmartTextMesh m_MsgTextMesh;

    void Start()
    {

    }

    public void SetGuildData(S_GuildMessageData message, int index, ENUM_GUILD_CHANNEL_SLOT_TYPE type)
    {
        // Normal rows look the sender up among the player's own guild members, and an unknown
        // sender leaves the title and name blank. Any other type hides the title and name and
        // shows the note instead.
        if (type == ENUM_GUILD_CHANNEL_SLOT_TYPE.Normal)
        {
            Vector3 pos3D;
            Vector2 size2D;
            S_GuildMemberData guildMem = Project2App.instance.m_GuildSystem.GetMemberData(Project2App.instance.m_GuildSystem.m_MyGuildData.guildDBID, message.roleDBID);
            if (guildMem == null)
            {
                m_TitleText.text = m_NameText.text = String.Empty;
            }
            else
            {
                switch (guildMem.title)
                {
                    case Enum_MemberTitle.Enum_MemberTitle_Elder:
                        m_TitleText.text = GameDataDB.StrID(3515);
                        break;
                    case Enum_MemberTitle.Enum_MemberTitle_Chief:
                        m_TitleText.text = GameDataDB.StrID(3516);
                        break;
                    default:
                        m_TitleText.text = string.Empty;
                        break;
                }
                pos3D = m_TitleText.transform.localPosition;
                size2D = m_TitleText.renderer.bounds.size;
                // Places the name 10 units right of the title. When the title renders with zero
                // width, the name takes the title's own position.
                if (size2D.x > 0)
                {
                    pos3D.x += size2D.x + 10;
                }
                m_NameText.text = string.Format("{0}", guildMem.roleName);
                m_NameText.transform.localPosition = pos3D;
            }
        }
        else
        {
            m_TitleText.gameObject.SetActive( false );
            m_NameText.gameObject.SetActive( false );
            m_NoteText.text = GameDataDB.StrID(3572);
            m_NoteText.gameObject.SetActive(true);
        }
        SetUI(index, message.content, message.CreateTime);    
    }

    public void SetZoneData(S_ZoneMessageData message, int index)
    {
        m_TitleText.text = string.Empty;
        m_NameText.text = string.Format("{0}", message.roleName);
        SetUI(index, message.content, message.CreateTime);
    }

    private void SetUI(int index, string msg, DateTime createTime)
    {
        SetBgSprite(index);
        // The wrapped layout is rebuilt immediately rather than waiting for the text component's
        // next update.
        m_MsgTextMesh.UnwrappedText = msg;
		m_MsgTextMesh.NeedsLayout = true;
		m_MsgTextMesh.ForceUpdate();
        m_CreateTime = createTime;
        UpdateTime();
        Vector2 msgV2;
        float sizeY;
        sizeY = m_MessageText.renderer.bounds.size.y;
        msgV2 = m_BG.dimensions;
        // The message height is added to the background's current height rather than replacing it,
        // so each SetUI call on the same row makes it taller again.
        msgV2.y += sizeY;
        m_BG.dimensions = msgV2;
    }
}
