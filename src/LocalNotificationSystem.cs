/*
 * Schedules and cancels device local notifications for game timers. LocalNotificationData reads
 * the player's role data and the game tables. For buildings, god power upgrade and prayer, weekly
 * events and PVP refreshes, it works out how many seconds from now each reminder should fire. It
 * passes each one to LocalNotificationSystem.AddNotification with a fixed id from
 * ENUM_LocalNotificationType. LocalNotificationSystem forwards these calls to a lazily created
 * Java plugin object. It schedules all reminders when the app pauses while connected or quits, and
 * cancels them on init and on resume. Newbie gacha reminders are scheduled and cancelled on their
 * own, and the general cancel leaves them alone.
 */
using System;
using UnityEngine;

public class LocalNotificationData
{
    /// <summary>
    /// The values double as notification ids: buildings use the five ids 100-104, every other timer
    /// uses one id, and newbie gacha uses 10000-10002. MAX follows as 10003.
    /// </summary>
    public enum ENUM_LocalNotificationType
    {
        BuildingBuildAndUpgrade1 = 100,
        BuildingBuildAndUpgrade2 = 101,
        BuildingBuildAndUpgrade3 = 102,
        BuildingBuildAndUpgrade4 = 103,
        BuildingBuildAndUpgrade5 = 104,
        GodPowerUpgrade = 200,
        GodPowerPray = 300,
        EventBegin = 400,
        EventEnd = 401,
        PVPList = 500,
        ResourceProduction = 600,
        NewbieGacha1 = 10000,
        NewbieGacha2 = 10001,
        NewbieGacha3 = 10002,
        MAX,
    }

    /// <summary>
    /// Each helper adds only its own ids; the newbie gacha reminders are not part of this set.
    /// </summary>
    public void SetNotificationForAllNeed()
    {
        NotificationForBuildingComplete();
        NotificationForGodPowerUpgradeComplete();
        NotificationForGodPowerPrayComplete();

        NotificationForEventBegin();
        NotificationForEventEnd();
        NotificationForPVPList();
    }

    public void CancelAllNotification()
    {
        // Walks every enum value and cancels those below NewbieGacha1, that is ids 100 through
        // 600. The three gacha ids and MAX are skipped.
        foreach (ENUM_LocalNotificationType type in System.Enum.GetValues(typeof(ENUM_LocalNotificationType)))
        {
            if (type < ENUM_LocalNotificationType.NewbieGacha1)
                Project2App.instance.LocalNotificationSys.CancelNotification((int)type);
        }
    }

    // 建築物建造完成
    private void NotificationForBuildingComplete()
    {
        // i moves to the next building ID after each reminder, up to BuildingBuildAndUpgrade5.
        int i = 0;
        foreach (var building in Project2App.instance.roleSystem.GetRoleData().buildingData)
        {
            // Only buildings in Build or Upgrade state count. The remaining time is the template's
            // BuildTime minus the time since createTime, measured in corrected UTC. Example:
            // BuildTime 600 s and created 250 s ago gives 350 s, so the reminder is set at 351 s.
            if (building.Value.state == ENUM_BuildingState.ENUM_BuildingState_Build ||
                building.Value.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
            {
                S_Unit_Tmp baseTmp = GameDataDB.UnitDB.GetData(building.Value.tmpID);
                DateTime currentTime = DateTime.UtcNow + Project2App.instance.CorrectionTime;
                TimeSpan totalUpgradeTime = TimeSpan.FromSeconds(baseTmp.BuildTime);
                TimeSpan remainTime = totalUpgradeTime - (currentTime - building.Value.createTime);
                
                if (remainTime.TotalSeconds > 0.0)
                {
                    string Message = string.Format(GameDataDB.StrID(500), baseTmp.Level, baseTmp.Name_CH);
                    Project2App.instance.LocalNotificationSys.AddNotification(GameDataDB.StrID(0), Message, (int)remainTime.TotalSeconds + 1, (int)ENUM_LocalNotificationType.BuildingBuildAndUpgrade1 + i);
                    Debug.Log("設定本地推播, 在" + ((int)remainTime.TotalSeconds + 1) + "秒後, 顯示: " + Message);
                    i++;
                    // After five reminders the next id would be 105, past
                    // BuildingBuildAndUpgrade5, so the loop stops and later buildings get no
                    // reminder.
                    if ((int)ENUM_LocalNotificationType.BuildingBuildAndUpgrade1 + i > (int)ENUM_LocalNotificationType.BuildingBuildAndUpgrade5)
                        break;
                }
            }
        }
    }

    // 神力進化
    private void NotificationForGodPowerUpgradeComplete()
    {
        if (Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerUpgrading() == true)
        {
            foreach (var gp in Project2App.instance.roleSystem.GetRoleData().godPower)
            {
                // The template id is (key+1)*10 + level; key 2 at level 3 gives 33. The template's
                // UpgradeTime minus the time since upgradeTime gives the remaining time.
                S_GodPower_Tmp baseTmp = GameDataDB.GodPowerDB.GetData((gp.Key + 1) * 10 + gp.Value.lv);

                DateTime currentTime = DateTime.UtcNow + Project2App.instance.CorrectionTime;
                TimeSpan totalUpgradeTime = TimeSpan.FromSeconds(baseTmp.UpgradeTime);
                TimeSpan remainTime = totalUpgradeTime - (currentTime - gp.Value.upgradeTime);
                if (remainTime.TotalSeconds > 0.0)
                {
                    string Message = string.Format(GameDataDB.StrID(503), baseTmp.Name_CH);
                    Project2App.instance.LocalNotificationSys.AddNotification(GameDataDB.StrID(0), Message, (int)remainTime.TotalSeconds + 1, (int)ENUM_LocalNotificationType.GodPowerUpgrade);
                    Debug.Log("設定本地推播, 在" + ((int)remainTime.TotalSeconds + 1) + "秒後, 顯示: " + Message);
                    // All upgrades share the one GodPowerUpgrade id, so only the first entry found
                    // still running gets a reminder.
                    break;
                }
            }
        }
    }

    // 神力祈禧
    private void NotificationForGodPowerPrayComplete()
    {
        if (Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerCreating() == true)
        {
            // Uses the role data's total remaining prayer time, so one reminder covers all
            // prayers.
            TimeSpan remainTime = TimeSpan.FromSeconds(Project2App.instance.roleSystem.GetRoleData().CalTotalGPCreateRemainTime());
            if (remainTime.TotalSeconds > 0.0)
            {
                string Message = GameDataDB.StrID(504);
                Project2App.instance.LocalNotificationSys.AddNotification(GameDataDB.StrID(0), Message, (int)remainTime.TotalSeconds + 1, (int)ENUM_LocalNotificationType.GodPowerPray);
                Debug.Log("設定本地推播, 在" + ((int)remainTime.TotalSeconds + 1) + "秒後, 顯示: " + Message);
            }
        }
    }

    // 開始事件
    private void NotificationForEventBegin()
    {
        int castleLv = Project2App.instance.roleSystem.GetRoleData().GetCastleLv();
        if (castleLv >= (int)ENUM_NeedCastleLevel.Event)
        {
            // 找這一週離現在最近的一個活動
            S_Event_Tmp earliestEventTmp = null;
            // Starts at one week; only an event that begins sooner replaces it.
            TimeSpan earliestEventTimeSpan = TimeSpan.FromSeconds(7 * 86400);
            int totalSize = GameDataDB.EventDB.GetDataSize();
            int eventTmpID = 0;
            for (int i = 0; i < totalSize; i++)
            {
                // Event template ids step by 10 from 0. The scan stops at the first missing id, so
                // a gap ends the search early.
                eventTmpID = i * 10;
                S_Event_Tmp eventTmp = GameDataDB.EventDB.GetData(eventTmpID);
                if (eventTmp == null)
                {
                    break;
                }

                // 檢查資料正確性
                if (eventTmp.Cycle < 0 || eventTmp.Cycle > 6)
                    continue;

                if (eventTmp.BeginHour < 0 || eventTmp.BeginHour > 23)
                    continue;

                if (eventTmp.DurationHour < 1 || eventTmp.DurationHour > 72)
                    continue;

                if (eventTmp.PvpLv > 0)
                {
                    // A PVP-bound event uses the row at base id + pvpLv - 1, so base 30 with pvpLv
                    // 3 reads 32. That row must carry the same PvpLv.
                    eventTmpID += (Project2App.instance.roleSystem.GetRoleData().baseRoleData.pvpLv - 1);
                    eventTmp = GameDataDB.EventDB.GetData(eventTmpID);
                    if (eventTmp == null)
                        continue;
                    if (eventTmp.PvpLv != Project2App.instance.roleSystem.GetRoleData().baseRoleData.pvpLv)
                        continue;
                }

                if (eventTmp.PveTmpID >= 0)
                {
                    // An event tied to a PVE level needs that level played with a score of at
                    // least 1.
                    S_PveLevelData pveData = Project2App.instance.roleSystem.GetRoleData().GetPveLevelData_ByPos(eventTmp.PveTmpID);
                    if (pveData == null)
                        continue;

                    if (pveData.score < 1)
                        continue;
                }

                DateTime now = Project2App.instance.ServerTimeNow;

                // 這個活動相隔天數
                int passDay = eventTmp.Cycle - (int)now.DayOfWeek;
                // Cycle is compared with DayOfWeek, which runs from Sunday 0 to Saturday 6.
                // Example: now is Wednesday (3) at 10:00, Cycle is 1 and BeginHour is 20. That
                // gives -2, which becomes 5 days ahead: Monday 20:00. On the same weekday, an hour
                // already past moves the event a week on. Inside the begin hour itself the span is
                // not positive, and the >0 check drops it.
                if (passDay == 0)
                {
                    if (now.Hour > eventTmp.BeginHour)
                    {
                        passDay = 7;
                    }
                }
                else if (passDay < 0)
                {
                    passDay += 7;
                }

                // 這個活動開始時間
                DateTime eventBeginTime = now.AddDays(passDay);
                // Rebuilds the date at BeginHour:00:00, dropping the minutes and seconds taken
                // from now.
                eventBeginTime = new DateTime(eventBeginTime.Year, eventBeginTime.Month, eventBeginTime.Day, eventTmp.BeginHour, 0, 0);
                Debug.Log(eventBeginTime + eventTmp.Name_CH);

                // 這個活動開始時間相隔現在時間
                TimeSpan passTime = eventBeginTime.Subtract(now);
                if (passTime.TotalSeconds > 0.0 && passTime < earliestEventTimeSpan)
                {
                    earliestEventTimeSpan = passTime;
                    earliestEventTmp = eventTmp;
                }
            } 
            
            if (earliestEventTmp != null)
            {
                string Message = string.Format(GameDataDB.StrID(501), earliestEventTmp.Name_CH);
                // Fires 60 seconds after the earliest event begins.
                Project2App.instance.LocalNotificationSys.AddNotification(GameDataDB.StrID(0), Message, (int)earliestEventTimeSpan.TotalSeconds + 60, (int)ENUM_LocalNotificationType.EventBegin);
                Debug.Log("設定本地推播, 在" + ((int)earliestEventTimeSpan.TotalSeconds + 60) + "秒後, 顯示: " + Message);
            }
        }
    }

    // 結束事件
    private void NotificationForEventEnd()
    {
        int castleLv = Project2App.instance.roleSystem.GetRoleData().GetCastleLv();
        if (castleLv >= (int)ENUM_NeedCastleLevel.Event)
        {
            // 找這一週離現在最近的一個活動
            S_Event_Tmp earliestEventTmp = null;
            TimeSpan earliestEventTimeSpan = TimeSpan.FromSeconds(7 * 86400);
            int totalSize = GameDataDB.EventDB.GetDataSize();
            int eventTmpID = 0;
            for (int i = 0; i < totalSize; i++)
            {
                eventTmpID = i * 10;
                S_Event_Tmp eventTmp = GameDataDB.EventDB.GetData(eventTmpID);
                if (eventTmp == null)
                {
                    break;
                }

                if (eventTmp.Cycle < 0 || eventTmp.Cycle > 6)
                    continue;

                if (eventTmp.BeginHour < 0 || eventTmp.BeginHour > 23)
                    continue;

                if (eventTmp.DurationHour < 1 || eventTmp.DurationHour > 72)
                    continue;

                if (eventTmp.PvpLv > 0)
                {
                    eventTmpID += (Project2App.instance.roleSystem.GetRoleData().baseRoleData.pvpLv - 1);
                    eventTmp = GameDataDB.EventDB.GetData(eventTmpID);
                    if (eventTmp == null)
                        continue;
                    if (eventTmp.PvpLv != Project2App.instance.roleSystem.GetRoleData().baseRoleData.pvpLv)
                        continue;
                }

                if (eventTmp.PveTmpID >= 0)
                {
                    S_PveLevelData pveData = Project2App.instance.roleSystem.GetRoleData().GetPveLevelData_ByPos(eventTmp.PveTmpID);
                    if (pveData == null)
                        continue;

                    if (pveData.score < 1)
                        continue;
                }

                DateTime now = Project2App.instance.ServerTimeNow;

                // 計算結束時間
                int endTimeDay = eventTmp.Cycle + (eventTmp.DurationHour / 24);
                // The end weekday and hour are the begin plus the duration, wrapped. Example:
                // Cycle 5, BeginHour 20, DurationHour 30 gives day 5+1 = 6 and hour 20+6 = 26.
                // That wraps to 2 on day 7, which becomes 0, so Sunday 02:00. With the checked
                // ranges the day stays at most 9, so one subtraction of 7 brings it into 0-6.
                int endTimeHour = eventTmp.BeginHour + (eventTmp.DurationHour % 24);
                if (endTimeHour >= 24)       // 有跨天
                {
                    endTimeHour -= 24;
                    endTimeDay++;
                }
                if (endTimeDay > 6)
                {
                    endTimeDay -= 7;
                }

                // 這個活動相隔天數
                int passDay = endTimeDay - (int)now.DayOfWeek;
                // Uses the same weekday rule as the begin search, applied to the end hour.
                if (passDay == 0)
                {
                    if (now.Hour > endTimeHour)
                    {
                        passDay = 7;
                    }
                }
                else if (passDay < 0)
                {
                    passDay += 7;
                }

                // 這個活動結束時間
                DateTime eventBeginTime = now.AddDays(passDay);
                eventBeginTime = new DateTime(eventBeginTime.Year, eventBeginTime.Month, eventBeginTime.Day, endTimeHour, 0, 0);
                Debug.Log(eventBeginTime + eventTmp.Name_CH);

                // 這個活動結束時間相隔現在時間
                TimeSpan passTime = eventBeginTime.Subtract(now);
                if (passTime.TotalSeconds > 0.0 && passTime < earliestEventTimeSpan)
                {
                    earliestEventTimeSpan = passTime;
                    earliestEventTmp = eventTmp;
                }
            }

            // Fires 3660 s (61 minutes) before the end, and only when the end is further away than
            // that.
            if (earliestEventTmp != null && earliestEventTimeSpan.TotalSeconds - 3660.0 > 0)
            {
                string Message = string.Format(GameDataDB.StrID(502), earliestEventTmp.Name_CH);
                Project2App.instance.LocalNotificationSys.AddNotification(GameDataDB.StrID(0), Message, (int)(earliestEventTimeSpan.TotalSeconds - 3660.0), (int)ENUM_LocalNotificationType.EventEnd);
                Debug.Log("設定本地推播, 在" + (int)(earliestEventTimeSpan.TotalSeconds - 3660.0) + "秒後, 顯示: " + Message);
            }
        }
    }

    // PVP排名更新
    private void NotificationForPVPList()
    {
        // Counts how many of the 3 refreshes are left; with none left there is no reminder. The
        // delay is (left - 1) times the castle-level CD, plus the time until the next free
        // refresh. Example: 1 used, CD 3600 s and 1200 s to go gives 2 left and 3600 + 1200 = 4800
        // s, so the reminder is set at 4801 s.
        int remainCount = 3 - Project2App.instance.roleSystem.GetRoleData().baseRoleData.refreshRivalListCount;

        if (remainCount > 0)
        {
            TimeSpan freeRemainTimeSpan = Singleton<GUIPVP>.instance.GetFreeRefreshRemainTime();
            TimeSpan remainTime = TimeSpan.FromSeconds((remainCount - 1) * Project2App.instance.roleSystem.GetRoleData().GetPvpRivalListCD_ByCastleLv() + (int)freeRemainTimeSpan.TotalSeconds);
            string Message = GameDataDB.StrID(505);
            Project2App.instance.LocalNotificationSys.AddNotification(GameDataDB.StrID(0), Message, (int)remainTime.TotalSeconds + 1, (int)ENUM_LocalNotificationType.PVPList);
            Debug.Log("設定本地推播, 在" + ((int)remainTime.TotalSeconds + 1) + "秒後, 顯示: " + Message);
        }
    }

    //=========================================================
    // 新手抽卡
    //=========================================================
    public void NotificationForNewbieGacha()
    {
        // Works from the server time of day. remainTime is the time to the next midnight, and the
        // three reminders fire 12 h, 36 h and 60 h after it. Example at 18:00: 6 h to midnight, so
        // reminders at 18 h, 42 h and 66 h, each plus 1 s.
        DateTime nowTime = Project2App.instance.ServerTimeNow;
        TimeSpan remainTime = new TimeSpan(24, 0, 0) - new TimeSpan(nowTime.Hour, nowTime.Minute, nowTime.Second);
        TimeSpan remainTime2 = remainTime + new TimeSpan(12, 0, 0);
        TimeSpan remainTime3 = remainTime2 + new TimeSpan(24, 0, 0);
        TimeSpan remainTime4 = remainTime3 + new TimeSpan(24, 0, 0);

        string Message = GameDataDB.StrID(507);

        Project2App.instance.LocalNotificationSys.AddNotification(GameDataDB.StrID(0), Message, (int)remainTime2.TotalSeconds + 1, (int)ENUM_LocalNotificationType.NewbieGacha1);
        Debug.Log("設定本地推播, 在" + ((int)remainTime2.TotalSeconds + 1) + "秒後, 顯示: " + Message);

        Project2App.instance.LocalNotificationSys.AddNotification(GameDataDB.StrID(0), Message, (int)remainTime3.TotalSeconds + 1, (int)ENUM_LocalNotificationType.NewbieGacha2);
        Debug.Log("設定本地推播, 在" + ((int)remainTime3.TotalSeconds + 1) + "秒後, 顯示: " + Message);

        Project2App.instance.LocalNotificationSys.AddNotification(GameDataDB.StrID(0), Message, (int)remainTime4.TotalSeconds + 1, (int)ENUM_LocalNotificationType.NewbieGacha3);
        Debug.Log("設定本地推播, 在" + ((int)remainTime4.TotalSeconds + 1) + "秒後, 顯示: " + Message);
    }

    public void CancelNewbieGachaNotification(int gachaID)
    {
        // Maps gachaID 220, 221 and 222 to ids 10000, 10001 and 10002.
        int notifID = (int)ENUM_LocalNotificationType.NewbieGacha1 + gachaID - 220;
        Project2App.instance.LocalNotificationSys.CancelNotification(notifID);
    }
}


public class LocalNotificationSystem
{
    public LocalNotificationData localNotificationData = new LocalNotificationData();
    /// <summary>
    /// Created on first use: the Java plugin object is built and its static Init is called once,
    /// and every later call reuses it.
    /// </summary>
    public AndroidJavaObject m_Plugin
    {
        get
        {
            if (m_plugin == null)
            {
                m_plugin = new AndroidJavaObject("com.nortano.localnotify.LocalNotification", new object[0]);
                m_plugin.CallStatic("Init", new object[0]);
            }
            return m_plugin;
        }
    }

    public void OnApplicationInit()
    {
        CleanNotification();
    }

    /// <summary>
    /// Pausing schedules all reminders, but only while connected to the game server. Resuming
    /// cancels them, so reminders set for the background are removed when the player returns.
    /// </summary>
    public void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            if (Project2App.instance.serverSevice.IsConnectToGameServer())
            {
                SetNotificationForAllNeed();
            }
        }
        else
        {
            CleanNotification();
        }
    }

    public void OnApplicationQuit()
    {
        // Quitting schedules without the connection check used on pause.
        SetNotificationForAllNeed();
    }

    public void AddNotification(string title, string message, int addSeconds, int unique_id = -1)
    {
        // The title doubles as the ticker text. addSeconds is a delay from now, and unique_id
        // defaults to -1 when no id is given.
        SetNotification(title, title, message, addSeconds, unique_id);
    }

    public void AddNotification(string title, string message, int hour, int minute, bool isRepeatDay, int unique_id = -1)
    {
        // Builds today's local date at hour:minute with the current second, then converts it to
        // UTC ticks for the plugin. An hour outside 0-23 or a minute outside 0-59 throws
        // ArgumentOutOfRangeException.
        DateTime time = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hour, minute, DateTime.Now.Second);
        long UtcTicks = time.ToUniversalTime().Ticks;
        SetNotification(title, title, message, UtcTicks, isRepeatDay, unique_id);
    }

    void SetNotification(string tickerText, string title, string message, int addSeconds, int unique_id = -1)
    {
        // The two sendNotification calls differ by argument list: an int delay here, against long
        // UTC ticks plus the repeat flag below. Unity picks the Java method from these argument
        // types.
        m_Plugin.CallStatic("sendNotification", new object[]{tickerText, title, message, addSeconds, unique_id});
    }

    void SetNotification(string tickerText, string title, string message, long UtcTicks, bool isRepeatDay, int unique_id = -1)
    {
        m_Plugin.CallStatic("sendNotification", new object[]{tickerText, title, message, UtcTicks, isRepeatDay, unique_id});
    }


    void SetNotificationForAllNeed()
    {
        localNotificationData.SetNotificationForAllNeed();
        Debug.Log("Call SetNotificationForAllNeed Scuess!!");
    }

    public void CancelNotification(int unique_id)
    {
        // Cancels one id; LocalNotificationData.CancelAllNotification loops over this for each
        // general id.
        m_Plugin.CallStatic("cancelNotification", new object[] { unique_id });
    }

    void CancelAllNotification()
    {
        localNotificationData.CancelAllNotification();
    }

    // 取消浏览时所有提示 此为必须
    void CleanNotification()
    {
        CancelAllNotification();
        Debug.Log("Call CleanNotification Scuess!!");
    }

    public static void NotificationMessage(string title, string message, int hour, int Minute, bool isRepeatDay)
    {
        int year, month, day, methodHour, methodMinute;
        
        year = DateTime.Now.Year;
        month = DateTime.Now.Month;
        day = DateTime.Now.Day;
        methodHour = hour;
        methodMinute = Minute;

        // Seconds are set to 0 here, unlike AddNotification, which keeps the current second; the
        // same range rules for hour and minute apply.
        DateTime time = new DateTime(year, month, day, methodHour, methodMinute, 0);
        NotificationMessage(title, message, time, isRepeatDay);
    }

    public static void NotificationMessage(string title, string message, DateTime newDate, bool isRepeatDay)
    {
    }

    AndroidJavaObject m_plugin = null;
}
