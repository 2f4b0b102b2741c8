/*
 * Renders one PVP ranking row from an S_PVPChart and reports clicks on it. SetData either builds a
 * placeholder row for rank -1 or a full row, and fills the guild part in both cases. It also
 * clears the click callback, so SetClickSlotCallback must be called after each SetData. Start
 * localises the placeholder text and hooks the button. The click handler passes the row's role id
 * and a point left of the row to the callback.
 */
using System;
using UnityEngine;

public class cUI_ServerRankListSlot : MonoBehaviour
{	
	public int m_RoleDBID { get; private set; }
	private uint m_publicDBID;
	private int m_guildDBID = -1;
	
	public tk2dUIItem m_ItemButton;	
	public GameObject m_RankUI;	
	public tk2dSlicedSprite m_SlotBG;	
	public TMPro.TextMeshPro m_RankText;
	public UserHeadPicture m_HeadPicture;
	public TMPro.TextMeshPro m_BuildingLv;
	public TextMesh m_NameText;
	public GuildFlag m_GuildFlag;
	public TextMesh m_GuildNameText;
	public cUI_PvpExpIcon m_PvpExpIcon;
	public TMPro.TextMeshPro m_ScoreText;
	public TextMesh m_YourRankText;
	
	/// <summary>
	/// Set by SetClickSlotCallback and cleared by every SetData; a click does nothing while it is
	/// null.
	/// </summary>
	private Action<int, Vector3> m_ClickSlotCallback;
	
	void Start () 
	{
		m_YourRankText.text = GameDataDB.StrID(3913);
		m_YourRankText.GetComponent<DalvitixShadowText>().UpdateFont();
		
		m_ItemButton.OnClickUIItem += OnClickItemButton;
	}
	
	public void SetData(S_PVPChart pvpChart)
	{
		m_RoleDBID = pvpChart.roleDBID;
		// Rank -1 hides the rank details, shows the localised placeholder text and disables the
		// button, so the row cannot be clicked.
		if(pvpChart.rank == -1)
		{
			m_RankUI.SetActive(false);
			m_YourRankText.gameObject.SetActive(true);
			m_ItemButton.enabled = false;
		}
		else
		{
			m_YourRankText.gameObject.SetActive(false);
			m_RankUI.SetActive(true);
			m_ItemButton.enabled = true;
			// The player's own row gets the alternate background sprite.
			if(pvpChart.roleDBID == Project2App.instance.roleSystem.GetRoleData().roleDBID)		
			{
				m_SlotBG.SetSprite("SortListBG_2");
			}
			else
			{
				m_SlotBG.SetSprite("SortListBG"); 
			}
			
			// Ranks 1 to 3 each get their own gradient and a larger font (260 against 230); every
			// other rank uses the normal gradient.
			switch(pvpChart.rank)
			{
			case 1:
				m_RankText.colorGradient = RankGradient.GetFirstGradient();
				break;
			case 2:
				m_RankText.colorGradient = RankGradient.GetSecondGradient();
				break;
			case 3:
				m_RankText.colorGradient = RankGradient.GetThirdGradient();
				break;
			default:
				m_RankText.colorGradient = RankGradient.GetNormalGradient();
				break;
			}
			
			if(pvpChart.rank >= 1 && pvpChart.rank <= 3)
			{
				m_RankText.fontSize = 260f;
			}
			else
			{
				m_RankText.fontSize = 230f;
			}
				
			if(pvpChart.roleDBID == Project2App.instance.roleSystem.GetRoleData().roleDBID)
			{
				// The own row takes the id from the local login profile; other rows derive it from
				// the chart's openID.
				m_HeadPicture.SetFacebookID(FacebookLogin.GetPlayerProfile().Id);
			}
			else
			{
				m_HeadPicture.SetFacebookID(Dalvitix2DUtility.GetRealOpenID(pvpChart.openID));
			}
			
			
			m_RankText.text = pvpChart.rank.ToString();
			// Prefixes the level with localised string 164 wrapped in sub tags.
			m_BuildingLv.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), pvpChart.gameLv);
			m_NameText.text = pvpChart.roleName;
			m_GuildNameText.text = "Not Ready";
			m_PvpExpIcon.SetSpriteByExp(pvpChart.pvpExp);
			m_ScoreText.text = string.Format("{0:N0}", pvpChart.pvpExp);
		}
		
		// This runs for both branches, so a rank -1 row still shows a guild when the chart has a
		// guild name.
		if(string.IsNullOrEmpty(pvpChart.guildName))
		{
			m_GuildFlag.gameObject.SetActive(false);
			m_GuildNameText.gameObject.SetActive(false);
		}
		else
		{
			m_GuildFlag.SetFlag(pvpChart.icon1, pvpChart.icon2, pvpChart.icon3);
			m_GuildNameText.text = pvpChart.guildName;
			m_GuildFlag.gameObject.SetActive(true);
			m_GuildNameText.gameObject.SetActive(true);
		}
		
		m_ClickSlotCallback = null;
	}
	
	public void SetClickSlotCallback(Action<int, Vector3> callback)
	{
		m_ClickSlotCallback = callback;
	}
	
	private void OnClickItemButton(tk2dUIItem uiItem)
	{
		if(m_ClickSlotCallback != null)
		{
			Vector3 pos = this.transform.position;
			// The point is 325 units left of the row, e.g. a row at x 100 reports x -225.
			pos.x = pos.x - 325.0f;
			m_ClickSlotCallback(m_RoleDBID, pos);
		}
	}
}
