/*
 * Drives the guild search panel, which shows the default guild list on wake. The search button
 * looks up a guild by an eight-digit hex ID, first in the guild system's local data and otherwise
 * by a server request. A result is shown by switching the list controller to the search list and
 * redrawing, and the clear button switches back to the default list. SearchGuildListSuccess also
 * resets the guild system's fetch type to DEFAULT.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using System.Globalization;

public class SearchGuildList : MonoBehaviour {
	
	public TextMesh m_SearchBarTitle;
	
	public tk2dUIItem m_SearchButton;
	public GUITextInput m_TextInput;
	public tk2dUIItem m_TextInputClearButton;

	/// <summary>
	/// New searches are refused until this time. It is set only when a server request is sent, and
	/// its default DateTime.MinValue lets the first search through.
	/// </summary>
	private DateTime m_CDTime;

	public GuildDynamicListController m_GuildListController;
	protected virtual void Awake()
	{
		m_SearchBarTitle.text = GameDataDB.StrID(3501);
		m_TextInput.emptyDisplayText = GameDataDB.StrID (8003);
		// This must precede the graphics calls so the controller has a list to count.
		m_GuildListController.InitGuildList();
		
		m_GuildListController.CreateListGraphics();
		m_GuildListController.UpdateListGraphics();
		m_GuildListController.RefreshAllListObject();
	}

	void Start () {
		m_SearchButton.OnClickUIItem += OnSearchButtonClick;
		m_TextInputClearButton.OnClickUIItem += OnTextInputClearButtonClick;
	}
	
	void OnEnable() {
		m_GuildListController.m_ScrollableArea.OnScroll += m_GuildListController.OnScroll;
	}
	
	void OnDisable() {
		m_GuildListController.m_ScrollableArea.OnScroll -= m_GuildListController.OnScroll;
	}
	
	public void ClearList()
	{
		m_GuildListController.UpdateListGraphics();
	}

	private void OnSearchButtonClick(tk2dUIItem uiItem)
	{
		// Spaces are removed, so "00 00 1A2B" becomes "00001A2B", which passes the check below and
		// parses as hex to 6699.
		string tmpString = m_TextInput.Text.Replace (" ", string.Empty);
		if(!string.IsNullOrEmpty(tmpString))
		{
			// During the 10 second cooldown, every non-empty search only shows a message box.
			if(m_CDTime > System.DateTime.UtcNow)
			{
				Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3565), GameDataDB.StrID(3564), ENUM_MessageBoxType.OK);
				return;
			}
			
			if(Regex.IsMatch (tmpString, "^[a-fA-F0-9]*$")
				&& tmpString.Length == 8)
			{
				UInt32 iGuildID = UInt32.Parse(tmpString, NumberStyles.HexNumber);
				S_GuildBaseData tmpGuildData = Project2App.instance.m_GuildSystem.SearchGuildData(iGuildID);
				if(tmpGuildData == null)
				{
					// On a local miss a request is made. The SEARCH fetch type, the wait indicator
					// and the cooldown are set only when FindGuild returns true.
					bool tmpBool = JsonSlot_Guild.FindGuild(iGuildID);
					if(tmpBool)
					{
						Project2App.instance.m_GuildSystem.m_GetGuildType = ENUM_GET_GUILD_TYPE.SEARCH;
						Singleton<GUIWaitServerResponse>.instance.Show ();
						m_CDTime = System.DateTime.UtcNow;
						m_CDTime = m_CDTime.AddMilliseconds(10000);
					}
				}
				else
				{
					Project2App.instance.m_GuildSystem.ClearSearchGuildList();
					Project2App.instance.m_GuildSystem.SetSearchGuildResult(tmpGuildData);
					SearchGuildListSuccess();
				}
			}
			else
			{
				Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3557), GameDataDB.StrID(3556), ENUM_MessageBoxType.OK);
			}
		}
	}
	
	private void OnTextInputClearButtonClick(tk2dUIItem uiItem)
	{
		m_TextInput.Text = string.Empty;
		m_GuildListController.SwitchToDefaultGuildList();
		m_GuildListController.UpdateListGraphics();
		m_GuildListController.RefreshAllListObject();
	}
	
	public void GetDefaultGuildListSuccess()
	{
		m_GuildListController.UpdateListGraphics();
		m_GuildListController.RefreshAllListObject();
	}
	
	public void JoinGuildListSuccess()
	{
		string tmpString = string.Format(GameDataDB.StrID(3533), Project2App.instance.m_GuildSystem.m_JoinGuildName);
		Singleton<GUIMessageBox>.instance.Show(tmpString, GameDataDB.StrID(3532), ENUM_MessageBoxType.OK, JoinGuildMessageOK);
	}
	
	public void JoinGuildMessageOK(tk2dUIItem uiItem)
	{
		Project2App.instance.GameLogOut(true);
	}
	
	public void SearchGuildListSuccess()
	{
		m_GuildListController.SwitchToSearchGuildList();
		m_GuildListController.UpdateListGraphics();
		m_GuildListController.RefreshAllListObject();
		Project2App.instance.m_GuildSystem.m_GetGuildType = ENUM_GET_GUILD_TYPE.DEFAULT;
	}
}
