/*
 * Supports the rank list screens. RankGradient builds fixed TextMeshPro vertex gradients for
 * first, second, third and other places. BaseRankListController shows or hides the scroll arrows
 * and reports the row count from m_ListToShow. The server and friend subclasses fill that list in
 * InitList and bind each row's slot component to its entry, with a click callback into the rank
 * menu. The friend list joins friend data with the player's own entry, sorts it by pvpExp from
 * highest down and numbers it from 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using DG.Tweening;
using Wiz25DXCore;

public class RankGradient
{

	/// <summary>
	/// Each fixed gradient shares one color across both top corners and another across both bottom
	/// corners, all fully opaque.
	/// </summary>
	public static VertexGradient GetFirstGradient()
	{
		VertexGradient grad = new VertexGradient();
		grad.topLeft = new Color32 (254, 197, 0, 255);
		grad.topRight = new Color32 (254, 197, 0, 255);
		grad.bottomLeft = new Color32 (223, 131, 0, 255);
		grad.bottomRight = new Color32 (223, 131, 0, 255);
		return grad;
	}

	public static VertexGradient GetSecondGradient()
	{
		VertexGradient grad = new VertexGradient();
		grad.topLeft = new Color32 (254, 254, 254, 255);
		grad.topRight = new Color32 (254, 254, 254, 255);
		grad.bottomLeft = new Color32 (183, 183, 183, 255);
		grad.bottomRight = new Color32 (183, 183, 183, 255);
		return grad;
	}

	public static VertexGradient GetThirdGradient()
	{
		VertexGradient grad = new VertexGradient();
		grad.topLeft = new Color32 (254, 163, 57, 255);
		grad.topRight = new Color32 (254, 163, 57, 255);
		grad.bottomLeft = new Color32 (201, 104, 25, 255);
		grad.bottomRight = new Color32 (201, 104, 25, 255);
		return grad;
	}

	/// <summary>
	/// Unlike the placed gradients, left and right corners here differ slightly.
	/// </summary>
	public static VertexGradient GetNormalGradient()
	{
		VertexGradient grad = new VertexGradient();
		grad.topLeft = new Color32 (234, 234, 234, 255);
		grad.topRight = new Color32 (255, 255, 255, 255);
		grad.bottomLeft = new Color32 (157, 157, 157, 255);
		grad.bottomRight = new Color32 (158, 158, 158, 255);
		return grad;
	}

}

[System.Serializable]
public class BaseRankListController : DynamicListController
{
    public tk2dSprite m_ArrowTop;
	public tk2dSprite m_ArrowBottom;
    /// <summary>
    /// Set to 0 by the constructor and only privately settable. Nothing in this class changes it
    /// afterwards.
    /// </summary>
    public int m_NowClickID { get; private set; }
	protected List<S_PVPChart> m_ListToShow;
	public BaseRankListController()
	{
        m_NowClickID = 0;
	}

    protected override void CustomizeListObject(Transform contentRoot, int itemId)
    {
        base.CustomizeListObject(contentRoot, itemId);
    }

    protected override void ClearListObject(Transform contentRoot)
    {
		base.ClearListObject(contentRoot);
    }

	public override void UpdateListGraphics()
	{
		base.UpdateListGraphics();
        // Both arrows start visible, then hide by case. If the content fits, both hide. At the top
        // (Value <= 0) the top arrow hides; at the bottom (Value >= 1) the bottom arrow hides.
        m_ArrowTop.gameObject.SetActive(true);
        m_ArrowBottom.gameObject.SetActive(true);
        if (m_ScrollableArea.ContentLength <= m_ScrollableArea.VisibleAreaLength)
        {
            m_ArrowTop.gameObject.SetActive(false);
            m_ArrowBottom.gameObject.SetActive(false);
        }
        else
        {
            if (m_ScrollableArea.Value <= 0)
            {
                m_ArrowTop.gameObject.SetActive(false);
            }
            else if (m_ScrollableArea.Value >= 1)
            {
                m_ArrowBottom.gameObject.SetActive(false);
            }
        }
	}
	
	/// <summary>
	/// Before InitList assigns a list, this reports zero rows.
	/// </summary>
	public override int GetDisplayDataCount()
	{
		if (m_ListToShow == null)
		{
			return 0;
		}
		return m_ListToShow.Count;
	}

    public virtual void InitList()
    {
    }
}

[System.Serializable]
public class ServerRankListController : BaseRankListController
{
	public ServerRankListController()
	{
	}
	
	protected override void CustomizeListObject(Transform contentRoot, int itemId)
	{
		base.CustomizeListObject(contentRoot, itemId);
		// The row root must carry a cUI_ServerRankListSlot. itemId indexes m_ListToShow directly,
		// so it must stay below the count from GetDisplayDataCount.
		cUI_ServerRankListSlot slot = contentRoot.gameObject.GetComponent<cUI_ServerRankListSlot>();
		slot.SetData(m_ListToShow[itemId]);
        slot.SetClickSlotCallback(Singleton<GUIRankMenu>.instance.OnClickRankSlot);
	}

    public override void InitList()
    {
        // Assigns the rank system's list by reference, so later changes to that list show up here.
        m_ListToShow = Project2App.instance.m_RankSystem.m_RankList;
    }
}

[System.Serializable]
public class FriendRankListController : BaseRankListController
{
	public FriendRankListController()
	{
	}

	protected override void CustomizeListObject(Transform contentRoot, int itemId)
	{
		base.CustomizeListObject(contentRoot, itemId);
		cUI_ServerRankListSlot slot = contentRoot.gameObject.GetComponent<cUI_ServerRankListSlot>();
		slot.SetData(m_ListToShow[itemId]);
		slot.SetClickSlotCallback(Singleton<GUIRankMenu>.instance.OnClickRankSlot);
	}

	public class TopPriorityComparer : IComparer<S_PVPChart>
	{			
		/// <summary>
		/// Sorts by pvpExp from highest down; ties return 0. Example: x = 300 and y = 200 give -1,
		/// so x comes first.
		/// </summary>
		public int Compare(S_PVPChart x, S_PVPChart y)
		{			
			int result = 0;
            if (x.pvpExp > y.pvpExp)
            {
                result = -1;
            }
            else if (x.pvpExp < y.pvpExp)
            {
                result = 1;
            }
			return result;
		}
	}
	public override void InitList()
    {
		// Reuses the list and clears it, so repeated calls do not pile up entries.
		if (m_ListToShow == null)
		{
			m_ListToShow = new List<S_PVPChart>();
		}
		else
		{
			m_ListToShow.Clear();
		}
        S_PVPChart data = null;
        Dictionary<int, S_FriendData> friendDatas = Project2App.instance.roleSystem.GetRoleData().friendData;
        foreach (KeyValuePair<int, S_FriendData> row in friendDatas)
        {
            data = new S_PVPChart();
            data.pvpExp = row.Value.pvpExp;
            data.roleDBID = row.Value.roleDBID;
            data.roleName = row.Value.roleName;
            data.openID = row.Value.openID;
            data.guildName = row.Value.guildName;
            data.icon1 = row.Value.guildIcon1;
            data.icon2 = row.Value.guildIcon2;
            data.icon3 = row.Value.guildIcon3;
            data.gameLv = row.Value.gameLv;
            m_ListToShow.Add(data);
        }
        // The player's own row is added after the friends so the player is ranked among them.
        // Guild fields keep their defaults when the player has no guild.
        S_RoleData roleData = Project2App.instance.roleSystem.GetRoleData();
        data = new S_PVPChart();
        data.pvpExp = roleData.baseRoleData.pvpExp;
        data.roleDBID = roleData.roleDBID;
        data.roleName = roleData.baseRoleData.roleName;
        data.openID = roleData.accountData.openID;
        S_GuildBaseData guildData = Project2App.instance.m_GuildSystem.m_MyGuildData;
        if (guildData != null)
        {
            data.guildName = guildData.guildName;
            data.icon1 = guildData.icon1;
            data.icon2 = guildData.icon2;
            data.icon3 = guildData.icon3;
        }
        data.gameLv = roleData.baseRoleData.gameLv;
        m_ListToShow.Add(data);
        // Ranks follow position after sorting. Example: friends at 500 and 300 with the player at
        // 400 give ranks 1, 2 and 3 for 500, 400 and 300. Tied entries still get consecutive,
        // distinct ranks.
        Mit2DUtility.InsertionSort<S_PVPChart>(m_ListToShow, new TopPriorityComparer().Compare);
        for (int i = 0; i < m_ListToShow.Count; i++)
        {
            m_ListToShow[i].rank = i + 1;
        }
	}
}
