/*
 * Keeps guild and zone chat messages ordered by CreateTime, with at most 100 in each list. When
 * the guild channel window is not visible, a guild message newer than the saved last-read time
 * sets an unread flag and refreshes the HUD notice. ReadNewMessage clears the flag and saves the
 * newest time as read.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;


public class ChannelSystem
{
    public List<S_GuildMessageData> m_GuildMessageList { get; private set; }
    public bool m_GotNewMessage { get; private set; }
    public List<S_ZoneMessageData> m_ZoneMessageList { get; private set; }
	public ChannelSystem(){
		m_GuildMessageList = new List<S_GuildMessageData> ();
		m_ZoneMessageList = new List<S_ZoneMessageData> ();
	}
    public void AddGuildMessage(S_GuildMessageData message)
    {
        // A message is inserted before the first strictly newer one, so equal times keep their
        // arrival order. For example, times 1, 3 and 5 with a new 3 give 1, 3, 3 (the new one), 5.
        int index = m_GuildMessageList.FindIndex(x => x.CreateTime > message.CreateTime);
        if (index == -1)
        {
            m_GuildMessageList.Add(message);
        }
        else
        {
            m_GuildMessageList.Insert(index, message);
        }

        bool isVisible = false;
        if (Singleton<GUIGuildChannel>.m_IsAwake && Singleton<GUIGuildChannel>.instance.gameObject.activeInHierarchy)
        {
            isVisible = true;
        }
        // The flag is set only once until ReadNewMessage clears it, so later messages do not
        // refresh the HUD again.
        if (!isVisible)
        {
            if (m_GotNewMessage == false)
            {
                if (message.CreateTime > Project2App.instance.m_GameDataManager.m_GameSystemData.LastReadGuildMessageTime)
                {
                    m_GotNewMessage = true;
                    if (GUIHUD.instance != null)
                    {
                        GUIHUD.instance.UpdateChannelNotify();
                    }
                }
            }
        }

        //保存100則訊息
        if (m_GuildMessageList.Count > 100)
        {
            // Drops the oldest message, since the list is sorted by time.
            m_GuildMessageList.RemoveAt(0);
        }
    }
    public void ReadNewMessage()
    {
        m_GotNewMessage = false;
        // Reads the last element, the newest message, so the guild list must not be empty.
        Project2App.instance.m_GameDataManager.m_GameSystemData.LastReadGuildMessageTime = m_GuildMessageList[m_GuildMessageList.Count - 1].CreateTime;
        Project2App.instance.m_GameDataManager.SaveData();

        GUIHUD.instance.UpdateChannelNotify();
    }

    public void AddZoneMessage(S_ZoneMessageData message)
    {
        int index = m_ZoneMessageList.FindIndex(x => x.CreateTime > message.CreateTime);
        if (index == -1)
        {
            m_ZoneMessageList.Add(message);
        }
        else
        {
            m_ZoneMessageList.Insert(index, message);
        }

        //保存100則訊息
        if (m_ZoneMessageList.Count > 100)
        {
            m_ZoneMessageList.RemoveAt(0);
        }
    }
}
