/*
 * Plain data holders for timed events. EventSlotData carries identity, schedule and progress, and
 * EventInfoData carries description, pass condition and rewards. EventShowData pairs one of each,
 * and EventNewData keeps only an id and end time for notices.
 */
using System.Collections.Generic;

public class EventSlotData
{
    public int m_TmpID;                     // id
    public string m_Name;                   // 事件名稱
    public string m_IconID;                 // 圖標id
    public int m_PveProgress;               // 關卡
    public int m_PveLv;                     // pve lv
    public int m_Cycle;                     // 週期天數
    public int m_BeginHour;                 // 每日開始時間
    public System.DateTime m_EndTime;       // 結束時間
    public int m_NowProgress;               // 目前進度
    public int m_MaxProgress;               // 滿進度
    public bool m_IsNew = false;            // 新事件
        
}

// 活動事件資料
public class EventInfoData
{
    public string m_Info;
    public int m_PassCondition;
    public int m_CastleTmpID;

    public int m_GoldReward;
    public int m_SoulReward;
    public List<ENUM_GiftType> m_BonusType = new List<ENUM_GiftType>();
}

// 活動資料
public class EventShowData
{
    /// <summary>
    /// Both parts are created up front, so a new EventShowData never holds null slot or info data.
    /// </summary>
    public EventSlotData m_SlotData = new EventSlotData();
    public EventInfoData m_InfoData = new EventInfoData();
}

// 活動通知資料
public class EventNewData
{
    public int m_TmpID;
    public System.DateTime m_EndTime;
}
