/*
 * Shows one shared combat record in the guild channel list. SetData finds the sharer's guild title
 * and places the name after it, then sets the share time. It builds one player-info value for the
 * sharer's side and one for the rival, and fills the attacker and defender panels according to the
 * record type. It keeps the record so the show-record button, wired in Start, can open the combat
 * record window with it.
 */
using UnityEngine;

public class cUI_GuildChannelRecordSlot : cUI_ChannelBaseSlot 
{
	public tk2dUIItem		m_ShowRecordButton;
	//attacker
	public TextMesh			m_AttackerName;
	public UserHeadPicture	m_AttackerHeadPicture;
	public cUI_PvpExpIcon	m_AttackerPvpIcon;
	public TMPro.TextMeshPro			m_AttackerPvpScore;	
	public TMPro.TextMeshPro			m_AttackerLv;
	public GuildFlag		m_AttackerGuildFlag;
	public TextMesh			m_AttackerGuildName;
	//defender
	public TextMesh 		m_DefenderName;
	public UserHeadPicture 	m_DefenderHeadPicture;
	public cUI_PvpExpIcon 	m_DefenderPvpIcon;
	public TMPro.TextMeshPro		m_DefenderPvpScore;
	public TMPro.TextMeshPro		m_DefenderLv;
	public GuildFlag		m_DefenderGuildFlag;
	public TextMesh			m_DefenderGuildName;

	/// <summary>
	/// Set at the end of SetData and read only by the show-record button handler.
	/// </summary>
	S_ShareCombatHistory	m_ShareCombatHistory;


	void Start()
	{
		// Subscribed once in Start, so later SetData calls change the record without rewiring the
		// button.
		m_ShowRecordButton.OnClickUIItem += OnClickShowRecordButton;
	}

	public void SetData(S_ShareCombatHistory recordData,int index)
	{
		// Looks the sharer up among members of the player's own guild. If no member is found, the
		// name comes from the record and no title is shown.
		S_GuildMemberData memberData = Project2App.instance.m_GuildSystem.GetMemberData(
			Project2App.instance.m_GuildSystem.m_MyGuildData.guildDBID,recordData.iRoleDBID);
		if(memberData == null)
		{
			m_NameText.text = recordData.strRoleName;
			m_TitleText.text = string.Empty;
		}
		else
		{
			switch(memberData.title)
			{
			case Enum_MemberTitle.Enum_MemberTitle_Elder:
				m_TitleText.text = GameDataDB.StrID(3515);
				break;
			case Enum_MemberTitle.Enum_MemberTitle_Chief:
				m_TitleText.text = GameDataDB.StrID(3516);
				break;
			default:
				m_TitleText.text = string.Empty;
				break;
			}
			// The name moves right past the title by the title's rendered width plus 10, e.g. a
			// title 40 wide shifts it by 50. With an empty title the width is 0, and the name
			// takes the title's position.
			Vector3 movePos = m_TitleText.transform.localPosition;
			Vector2 titleSize = m_TitleText.renderer.bounds.size;
			
			if(titleSize.x > 0)
			{
				movePos.x += titleSize.x+10;
			}
			m_NameText.text = string.Format("{0}",memberData.roleName);
			m_NameText.transform.localPosition = movePos;
		}
		
		
		// The share time, not the combat's CreateTime, is passed to the base slot's UpdateTime.
		m_CreateTime = recordData.ShareTime;
		UpdateTime ();
		
		// This side takes its name and open ID from the sharer and its level and PvP experience
		// from the combat data. Its guild flag and guild name come from the viewing player's own
		// guild.
		ChannelRecordPlayerInfo local;
		local.roleName = recordData.strRoleName;
		local.openID = recordData.strOpenID;
		local.gameLv = recordData.ComBatData.iGameLv;
		local.pvpExp = recordData.ComBatData.iPvpExp;
		S_GuildBaseData localGuildBase = Project2App.instance.m_GuildSystem.m_MyGuildData;
		local.guildIcon1 = localGuildBase.icon1;
		local.guildIcon2 = localGuildBase.icon2;
		local.guildIcon3 = localGuildBase.icon3;
		local.guildName = localGuildBase.guildName;
		
		ChannelRecordPlayerInfo otherSide;
		otherSide.roleName = recordData.ComBatData.rivalRoleName;
		otherSide.openID = recordData.ComBatData.rivalOpenID;
		otherSide.gameLv = recordData.ComBatData.rivalGameLv;
		otherSide.pvpExp = recordData.ComBatData.rivalPvpExp;
		otherSide.guildIcon1 = recordData.ComBatData.rivalGuildIcon1;
		otherSide.guildIcon2 = recordData.ComBatData.rivalGuildIcon2;
		otherSide.guildIcon3 = recordData.ComBatData.rivalGuildIcon3;
		otherSide.guildName = recordData.ComBatData.rivalGuildName;
		// iType 1 puts the sharer's side as attacker and uses string 2102 in the message. Any
		// other value swaps the sides and uses 2101.
		if(recordData.iType == 1)
		{
			SetAttackerInfo(local);
			SetDefenderInfo(otherSide);
			m_MessageText.text = string.Format(GameDataDB.StrID(4602),GameDataDB.StrID(2102));
		}
		else
		{
			SetAttackerInfo(otherSide);
			SetDefenderInfo(local);
			m_MessageText.text = string.Format(GameDataDB.StrID(4602),GameDataDB.StrID(2101));
		}
		
		
		
		// index is used only to choose the background sprite.
		SetBgSprite(index);
		
		m_ShareCombatHistory = recordData;
	}

	void SetAttackerInfo(ChannelRecordPlayerInfo attackerInfo)
	{	
		//id
		m_AttackerName.text = attackerInfo.roleName;
		//picture
		m_AttackerHeadPicture.SetFacebookID(Mit2DUtility.GetRealOpenID(attackerInfo.openID));
		//level
		m_AttackerPvpIcon.SetSpriteByExp(attackerInfo.pvpExp);
		m_AttackerPvpScore.text = attackerInfo.pvpExp.ToString();
		
		// Writes string 164 as a subscript label before the level number, e.g. level 12 gives
		// "<sub>label</sub>12" in TextMeshPro rich text.
		m_AttackerLv.text = string.Format("<sub>{0}</sub>{1}",GameDataDB.StrID(164),attackerInfo.gameLv);
		
		//guild
		
		if(!string.IsNullOrEmpty(attackerInfo.guildName))
		{
			// Shown only when the guild name is non-empty. Otherwise both the flag and the name
			// are hidden.
			m_AttackerGuildFlag.SetFlag(attackerInfo.guildIcon1,attackerInfo.guildIcon2,attackerInfo.guildIcon3);
			m_AttackerGuildName.text = attackerInfo.guildName;
			m_AttackerGuildFlag.gameObject.SetActive(true);
			m_AttackerGuildName.gameObject.SetActive(true);
		}
		else
		{
			m_AttackerGuildFlag.gameObject.SetActive(false);
			m_AttackerGuildName.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Mirrors SetAttackerInfo for the defender widgets.
	/// </summary>
	void SetDefenderInfo(ChannelRecordPlayerInfo defenderInfo)
	{
		//id
		m_DefenderName.text = defenderInfo.roleName;
		//picture
		m_DefenderHeadPicture.SetFacebookID(Mit2DUtility.GetRealOpenID(defenderInfo.openID));
		//level
		m_DefenderPvpIcon.SetSpriteByExp(defenderInfo.pvpExp);
		m_DefenderPvpScore.text = defenderInfo.pvpExp.ToString();
		
		m_DefenderLv.text = string.Format("<sub>{0}</sub>{1}",GameDataDB.StrID(164),defenderInfo.gameLv);
		
		//guild
		
		if(!string.IsNullOrEmpty(defenderInfo.guildName))
		{
			m_DefenderGuildFlag.SetFlag(defenderInfo.guildIcon1,defenderInfo.guildIcon2,defenderInfo.guildIcon3);
			m_DefenderGuildName.text = defenderInfo.guildName;
			m_DefenderGuildFlag.gameObject.SetActive(true);
			m_DefenderGuildName.gameObject.SetActive(true);
		}
		else
		{
			m_DefenderGuildFlag.gameObject.SetActive(false);
			m_DefenderGuildName.gameObject.SetActive(false);
		}
	}

	void OnClickShowRecordButton(tk2dUIItem uiItem)
	{
		// The window is a shared singleton, so each click refills it with this slot's record
		// before opening it.
		Singleton<ChannelCombatRecordWindow>.instance.SetPositionZ(-220);
		Singleton<ChannelCombatRecordWindow>.instance.SetUI(m_ShareCombatHistory);
		Singleton<ChannelCombatRecordWindow>.instance.OpenEX();
	}
}
