/*
 * Runs named callbacks on timers that are polled. Callers register a Schedule with addSchedule and
 * must call update regularly, for example once per frame. Each update passes the same DateTime.Now
 * to every schedule's run, which checks the start delay, the run count and the interval. Schedules
 * whose run count has reached their total are removed after the pass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameFramework
{
    public class TimeScheduleSystem
    {
        /// <summary>
        /// Pass as times to make run never stop for a count limit. Such a schedule is never removed
        /// automatically, because currentTimes only grows from 0 and never equals -1.
        /// </summary>
        public static int UNLIMITED_TIME = -1;

        private Dictionary<string, Schedule> schedules = null;

        public TimeScheduleSystem()
        {
            schedules = new Dictionary<string, Schedule>();
        }

        /// <summary>
        /// A duplicate name is logged and ignored, so the first schedule under that name stays
        /// unchanged.
        /// </summary>
        public void addSchedule(string name, long intervalSec, long delayTime, int times, UpdateScheduleDelegate updateScheduleHandler)
        {
            if (!schedules.ContainsKey(name))
            {
                Schedule schedule = new Schedule(name, intervalSec, delayTime, times, updateScheduleHandler);
                schedules.Add(name, schedule);
            }
            else
            {
                Debug.Log("Schedule has duplicate name " + name);
            }
        }

        public void removeSchedule(string name)
        {
            if (schedules.ContainsKey(name))
            {
                schedules.Remove(name);
            }
        }

        public void update()
        {
            List<string> removeSchedules = new List<string>();
            DateTime nowTime = DateTime.Now;
            // Iterating over a copy lets a handler call addSchedule or removeSchedule without
            // breaking the enumeration. A schedule removed that way still runs in this pass.
            foreach (Schedule schedule in new List<Schedule>(schedules.Values))
            {
                schedule.run(nowTime);
                if (schedule.isFinishSchedule())
                {
                    removeSchedules.Add(schedule.name);
                }
            }

            // Removal waits until after the loop because the dictionary cannot be changed while
            // the loop is running.
            foreach (string removeScheduleName in removeSchedules)
            {
                if (schedules.ContainsKey(removeScheduleName))
                {
                    schedules.Remove(removeScheduleName);
                }
            }
        }

        private class Schedule
        {
            public Schedule(string name, long intervalSec, long delayTimeSec, int times, UpdateScheduleDelegate updateScheduleHandler)
            {
                this.name = name;
                this.intervalSec = intervalSec;
                this.totalTimes = times;
                this.delayTimeSec = delayTimeSec;
                this.updateScheduleHandler = updateScheduleHandler;
                this.startTime = DateTime.Now;
                this.lastTime = startTime;
            }
            public string name { get; private set; }

            private const long ONE_SECOND_TOTAL_TICKS = 10000000;

            private long intervalSec = 0;
            private long delayTimeSec = 0;
            private DateTime startTime;
            private int totalTimes = 0;
            private int currentTimes = 0;
            private DateTime lastTime;

            private UpdateScheduleDelegate updateScheduleHandler = null;

            public void run(DateTime nowTime)
            {
                // DateTime ticks are 100 ns, so delaySec × 10,000,000 ticks is the delay measured
                // from construction.
                if (nowTime.Ticks < startTime.Ticks + delayTimeSec * ONE_SECOND_TOTAL_TICKS)
                {
                    return;
                }

                if (totalTimes != TimeScheduleSystem.UNLIMITED_TIME && currentTimes > totalTimes)
                {
                    return;
                }

                // The first due call fires right away, and later calls wait intervalSec after the
                // previous one. With delay 1, interval 2 and times 3, calls come at about 1 s, 3 s
                // and 5 s, after which isFinishSchedule is true.
                if (currentTimes == 0 || nowTime.Ticks - lastTime.Ticks >= intervalSec * ONE_SECOND_TOTAL_TICKS)
                {
                    currentTimes++;
                    lastTime = nowTime;

                    if (updateScheduleHandler != null)
                    {
                        updateScheduleHandler(name, intervalSec, currentTimes);
                    }
                }
            }

            public bool isFinishSchedule()
            {
                // Uses exact equality, so a schedule counts as finished only when currentTimes
                // equals totalTimes.
                return currentTimes == totalTimes;
            }
        }



        public delegate void UpdateScheduleDelegate(string scheName, long intervalSec, int currentTimes);
    }
}
