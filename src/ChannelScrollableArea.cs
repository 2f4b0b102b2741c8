/*
 * Builds a scrolling list of guild or zone chat slots by cloning a template slot. Each new slot is
 * placed at the template's position, and every existing slot is pushed down by the new slot's
 * height. The newest entry therefore sits at the template position, with older ones further down.
 * m_ListLength keeps the summed heights and feeds the scroll area's content length, and past 100
 * slots the earliest added one is destroyed and its height subtracted.
 */
using UnityEngine;
using System.Collections.Generic;


public class ChannelScrollableArea : MonoBehaviour
{
    public cUI_GuildChannelListSlot m_SlotRefObj;
    public tk2dUIScrollableArea m_ScrollableArea;

    /// <summary>
    /// Slots in insertion order; index 0 is the oldest and sits lowest on screen.
    /// </summary>
    List<cUI_GuildChannelListSlot> m_SlotList = new List<cUI_GuildChannelListSlot>();
    float m_ListLength = 0;
    /// <summary>
    /// Goes up by one per added slot and never goes down; used as the clone's name suffix and
    /// passed to the slot.
    /// </summary>
    int m_SlotCounter;

    protected virtual void Awake()
    {
        m_ListLength = 0;
        m_SlotCounter = 0;
    }

	void Start() 
    {

    }

    public void CreateGuildList(List<S_GuildMessageData> messageData)
    {
        for (int i = 0; i < messageData.Count; i++)
        {
            AddGuildMessage(messageData[i]);
        }
    }

    public void CreateZoneList(List<S_ZoneMessageData> messageData)
    {
        for (int i = 0; i < messageData.Count; i++)
        {
            AddZoneMessage(messageData[i]);
        }
    }

    /// <summary>
    /// The clone keeps the template's parent, scale and position, and is activated even if the
    /// template is off.
    /// </summary>
    cUI_GuildChannelListSlot CreateSlot()
    {
        cUI_GuildChannelListSlot newSlot = Instantiate(m_SlotRefObj) as cUI_GuildChannelListSlot;
        // name
        newSlot.name = m_SlotRefObj.name.ToString() + m_SlotCounter;
        // parent
        newSlot.transform.parent = m_SlotRefObj.transform.parent;
        // scale
        newSlot.transform.localScale = m_SlotRefObj.transform.localScale;
        // pos
        newSlot.transform.localPosition = new Vector3(m_SlotRefObj.transform.localPosition.x, m_SlotRefObj.transform.localPosition.y, m_SlotRefObj.transform.localPosition.z);
        // active
        newSlot.gameObject.SetActive(true);
        return newSlot;
    }

    /// <summary>
    /// Removes m_SlotList[0], the earliest added slot, subtracting its sprite height from the
    /// length before destroying it; the remaining slots keep their positions.
    /// </summary>
    void DeleteSlot()
    {
        // get last sprite
        cUI_GuildChannelListSlot lastSlot = m_SlotList[0];

        tk2dSlicedSprite tempSprite = lastSlot.transform.GetComponent<tk2dSlicedSprite>();

        float height = tempSprite.dimensions.y;

        m_ListLength -= tempSprite.dimensions.y;

        // remove message from list

        m_SlotList.Remove(lastSlot);

        // discard gameobject

        Destroy(lastSlot.gameObject);
    }

    public void AddGuildMessage(S_GuildMessageData message)
    {
        // An inactive list is switched on for the insert and switched back off afterwards.
        bool gameobjOff = false;

        if (!gameObject.activeSelf)
        {
            gameobjOff = true;
            gameObject.SetActive(true);            
        }

        cUI_GuildChannelListSlot tempSlot = CreateSlot();

        // A positive roleDBID marks a player message; zero or below becomes a note.
        if (message.roleDBID > 0 )
        {
            tempSlot.SetGuildData(message, m_SlotCounter, ENUM_GUILD_CHANNEL_SLOT_TYPE.MESSAGE);
        }
        else
        {
            tempSlot.SetGuildData(message, m_SlotCounter, ENUM_GUILD_CHANNEL_SLOT_TYPE.NOTE);
        }

        // reset position
        ResetSlotPos(tempSlot);

        // add
        m_SlotList.Add(tempSlot);

        m_ScrollableArea.ContentLength = m_ListLength;

        m_SlotCounter++;

        if (gameobjOff)
        {
            gameObject.SetActive(false);
        }

        // The cap check runs after the add, so the list briefly holds 101 slots before settling
        // back to 100.
        if (m_SlotList.Count > 100)
        {
            DeleteSlot();
            m_ScrollableArea.ContentLength = m_ListLength;
        }

        // While the guild channel UI is open, the new message is marked read straight away.
        if (Singleton<GUIGuildChannel>.instance.m_Inside)
        {
            Project2App.instance.m_ChannelSystem.ReadNewMessage();
        }
    }

    public void AddZoneMessage(S_ZoneMessageData message)
    {
        bool gameobjOff = false;

        if (!gameObject.activeSelf)
        {
            gameobjOff = true;
            gameObject.SetActive(true);
        }

        cUI_GuildChannelListSlot tempSlot = CreateSlot();

        tempSlot.SetZoneData(message, m_SlotCounter);

        // reset position
        ResetSlotPos(tempSlot);

        // add
        m_SlotList.Add(tempSlot);

        m_ScrollableArea.ContentLength = m_ListLength;

        m_SlotCounter++;

        // close gameobject
        if (gameobjOff)
        {
            gameObject.SetActive(false);
        }

        if (m_SlotList.Count > 100)
        {
            DeleteSlot();
            m_ScrollableArea.ContentLength = m_ListLength;
        }
    }

    /// <summary>
    /// Runs before the new slot joins m_SlotList, so only older slots shift. Example: a 30-unit
    /// slot moves each existing slot down 30 and grows m_ListLength by 30.
    /// </summary>
    void ResetSlotPos(cUI_GuildChannelListSlot slot)
    {

        tk2dSlicedSprite tempSprite = slot.transform.GetComponent<tk2dSlicedSprite>();

        float height = tempSprite.dimensions.y;
        m_ListLength += tempSprite.dimensions.y;

        foreach (cUI_GuildChannelListSlot listSlot in m_SlotList)
        {
            Vector3 pos = listSlot.transform.localPosition;
            pos.y -= height;
            listSlot.transform.localPosition = pos;
        }
    }
    
    /// <summary>
    /// Asks each slot to refresh its displayed time.
    /// </summary>
    public void UpdateSlotsTime()
    {
        foreach (cUI_GuildChannelListSlot listSlot in m_SlotList)
        {
            listSlot.UpdateTime();
        }
    }
}
