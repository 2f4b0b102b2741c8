/*
 * Feeds a dynamic list of guild slots from one of two guild lists held by the guild system: a
 * default list and a search result list. InitGuildList must run first and starts on the default
 * list. Before it runs, the displayed count is zero. The switch methods only change which list is
 * shown, so callers then redraw with UpdateListGraphics and RefreshAllListObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class GuildDynamicListController : DynamicListController {
	public tk2dSprite m_ArrowTop;
	public tk2dSprite m_ArrowBottom;
	List <S_GuildBaseData> m_DefaultGuildList;
	List <S_GuildBaseData> m_SearchGuildResult;
	/// <summary>
	/// Only references are stored, so later changes to those same list objects show up here, but
	/// lists assigned later to the guild system fields do not.
	/// </summary>
	List <S_GuildBaseData> m_GuildListToShow = null;
	
	protected override void CustomizeListObject(Transform contentRoot, int itemId) {
		base.CustomizeListObject(contentRoot, itemId);
		cUI_GuildListSlot tmpSlot = contentRoot.gameObject.GetComponent<cUI_GuildListSlot>();
		// itemId indexes the shown list directly, so it must be below GetDisplayDataCount.
		tmpSlot.SetData(m_GuildListToShow[itemId]);
	}
	
	protected override void ClearListObject(Transform contentRoot) {
		base.ClearListObject(contentRoot);
	}
	
	public override void UpdateListGraphics(){
		base.UpdateListGraphics ();
		m_ArrowTop.gameObject.SetActive (true);
		m_ArrowBottom.gameObject.SetActive (true);
		// Both arrows hide when the content fits; otherwise Value at 0 hides the top arrow and at
		// 1 the bottom one.
		if (m_ScrollableArea.ContentLength <= m_ScrollableArea.VisibleAreaLength) {
			m_ArrowTop.gameObject.SetActive (false);
			m_ArrowBottom.gameObject.SetActive (false);
		} else if (m_ScrollableArea.Value <= 0f) {
			m_ArrowTop.gameObject.SetActive(false);
		}else if (m_ScrollableArea.Value >= 1f) {
			m_ArrowBottom.gameObject.SetActive(false);
		}
	}
	
	public override int GetDisplayDataCount(){
		if(m_GuildListToShow == null)
		{
			return 0;
		}
		
		return m_GuildListToShow.Count;
	}
	
	public void InitGuildList()
	{
		m_DefaultGuildList = Project2App.instance.m_GuildSystem.m_DefaultGuildList;
		m_SearchGuildResult = Project2App.instance.m_GuildSystem.m_SearchGuildResult;
		m_GuildListToShow = m_DefaultGuildList;
	}
	
	public void SwitchToDefaultGuildList()
	{
		if(m_GuildListToShow == m_SearchGuildResult)
		{
			m_GuildListToShow = m_DefaultGuildList;
		}
	}
	
	public void SwitchToSearchGuildList()
	{
		if(m_GuildListToShow == m_DefaultGuildList)
		{
			m_GuildListToShow = m_SearchGuildResult;
		}
	}
}
