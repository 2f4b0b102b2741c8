/*
 * Caches a PvP ranking chart. It asks the server for the chart again once a ten-minute cooldown
 * has passed or the player's PvP experience has changed; otherwise it opens the rank menu straight
 * away. Incoming rows are staged through AddTopRankData and AddNormalRankData, then UpdateRankData
 * publishes them and finds the player's own rank.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class RankSystem
{
    public RankSystem()
    {
        m_RankList = new List<S_PVPChart>();
        m_TopRankList = new List<S_PVPChart>();
        m_NormalRankList = new List<S_PVPChart>();
        m_TempTopRankList = new List<S_PVPChart>();
        m_TempNormalRankList = new List<S_PVPChart>();
        m_LastPvpExp = 0;
        m_MyRank = 0;
    }

    public List<S_PVPChart> m_TopRankList { get; private set; }

    public List<S_PVPChart> m_NormalRankList { get; private set; }

    public List<S_PVPChart> m_RankList { get; private set; }

    public int m_MyRank { get; private set; }

    public void DownLoadRankData()
    {
        // m_CDTime starts as DateTime.MinValue, so the first call always requests. For example,
        // after a success at 12:00, the next request happens after 12:10 unless pvpExp changes.
        if (m_CDTime < System.DateTime.UtcNow || m_LastPvpExp != Project2App.instance.roleSystem.GetRoleData().baseRoleData.pvpExp)
        {
            // The menu is never opened on this path; the wait dialog shows only when the request
            // call returns true.
            if (JsonSlot_PvpChart.GetPvpChart())
            {
                Singleton<GUIWaitServerResponse>.instance.Show();
            }
            return;
        }
        Singleton<GUIRankMenu>.instance.OpenEX();
    }

    public void DownloadSucceed()
    {
        m_LastPvpExp = Project2App.instance.roleSystem.GetRoleData().baseRoleData.pvpExp;
        m_CDTime = DateTime.UtcNow;
        m_CDTime = m_CDTime.AddMinutes(10);
    }

    public void AddTopRankData(S_PVPChart chartData)
    {
        m_TempTopRankList.Add(chartData);
    }

    public void AddNormalRankData(S_PVPChart chartData)
    {
        m_TempNormalRankList.Add(chartData);
    }

    public void UpdateRankData()
    {
        // If no new top rows arrived, the previous top list is kept.
        if (m_TempTopRankList.Count > 0)
        {
            m_TopRankList.Clear();
            m_TopRankList.AddRange(m_TempTopRankList);
        }

        m_NormalRankList.Clear();
        if (m_TempNormalRankList.Count > 0)
        {
            // The rank -1 row sits between the top and normal sections in m_RankList.
            S_PVPChart s_PVPChart = new S_PVPChart();
            s_PVPChart.rank = -1;
            m_NormalRankList.Add(s_PVPChart);
            m_NormalRankList.AddRange(m_TempNormalRankList);
        }

        m_RankList.Clear();
        m_RankList.AddRange(m_TopRankList);
        m_RankList.AddRange(m_NormalRankList);
        S_PVPChart s_PVPChart2 = m_RankList.Find((S_PVPChart x) => x.roleDBID.Equals(Project2App.instance.roleSystem.GetRoleData().roleDBID));
        // If the player is absent, m_MyRank keeps its previous value.
        if (s_PVPChart2 != null)
        {
            m_MyRank = s_PVPChart2.rank;
        }

        // Clearing the staging lists lets the next download start empty.
        m_TempTopRankList.Clear();
        m_TempNormalRankList.Clear();
    }

    private int m_LastPvpExp;

    private DateTime m_CDTime;

    private List<S_PVPChart> m_TempTopRankList;

    private List<S_PVPChart> m_TempNormalRankList;
}
