/*
 * Drives one row of a battle-history list built on an existing GameObject hierarchy. Init must run
 * first: it finds every child widget by fixed path, creates six citizen sub-slots, starts a
 * looping wobble on the treasure icon and subscribes Replay to the replay button. SetData then
 * fills the row from one S_CombatHistory, choosing win or loss, button layout and revenge state by
 * whether the message is a defense or an attack record. The history it stores is what Replay later
 * reads, and SetEmpty clears it.
 */
using System;
using UnityEngine;
using DG.Tweening;
using TMPro;

/// <summary>
/// Plain class, not a component: it holds references into a hierarchy passed to Init rather than
/// being attached to one.
/// </summary>
public class cUI_MessageBattleSlot
{
	//Ref.
	public tk2dUIItem m_Base;
	public UserHeadPicture m_HeadPicture;
	public TextMeshPro m_PlayerLvText;
	public TextMesh m_PlayerNameText;
	public TextMeshPro m_PlayerScoreText;
	public cUI_PvpExpIcon	m_PlayerPvpExpIcon;
	public GameObject m_GuildContent;
	public GuildFlag m_GuildFlag;
	public TextMesh m_GuildNameText;
	public GameObject m_AllCitizenContent;
	/// <summary>
	/// Six entries, matching the fixed six-pass loops in Init and SetData and the six troop IDs
	/// SetData reads.
	/// </summary>
	public cUI_MessageCitizenSlot[] m_CitizenSlot = new cUI_MessageCitizenSlot[6];
	public tk2dSprite m_SuccessOrFailSprite;
	public tk2dSprite m_WinLight;
	
	public TextMeshPro m_PercentValue;
	
	public tk2dSprite[] m_StarIcon = new tk2dSprite[ 3 ];
	public tk2dSprite[] m_StarIcon_Empty = new tk2dSprite[ 3 ];

	public TextMeshPro m_GoldValueText;
	public TextMeshPro m_SoulValueText;
	
	public cUI_PvpExpIcon m_ScoreValueIcon;
	public TextMeshPro m_ScoreValueText;
	
	public tk2dUIItem m_ShareButton;
	public tk2dSprite m_ShareDisableGraphic;
	public TextMesh m_BeforeTimeText;

	public tk2dUIItem m_ReplayButton;
	public tk2dSprite m_ReplayGraphic;
	public tk2dSprite m_ReplayDisableGraphic;
	public TextMesh m_ReplayText;
	public TextMesh m_ReplayText_Disable;

	public tk2dUIItem m_DefBonusButton;
	public tk2dSprite m_TreasureIcon;
	public tk2dSprite m_TreasureGot;
	
	public tk2dUIItem m_RevengeButton;
	public tk2dSprite m_RevengeGraphic;
	public tk2dSprite m_RevengeDisableGraphic;
	public TextMesh m_RevengeText;
	public TextMesh m_RevengeText_Disable;
	public tk2dSlicedSprite m_BeRevengedFrame;
	public TextMesh m_BeRevengedText;
	
	public tk2dSprite m_NewIcon;
	
	public tk2dTextMesh		m_DebugCombatDBIDText;
	public tk2dTextMesh		m_DebugPlayerDBIDText;
	
	public GameObject m_ReplayButton_AttackRefPos;
	/// <summary>
	/// Replay button position captured at the end of Init, restored for defense rows after attack
	/// rows move the button.
	/// </summary>
	public Vector3 m_ReplayButton_OriLocalPos;

	//Data.
	public S_CombatHistory		m_CombatHistory;
	public int					m_SlotGUID = 0;
	
	//Fun.
	public void Init( GameObject GameObjectParent )
	{
		// Every Find path below is relative to GameObjectParent; a renamed or moved child makes
		// Find return null and the following GetComponent call throw.
		m_Base = GameObjectParent.GetComponent<tk2dUIItem>();
		
		m_HeadPicture = GameObjectParent.transform.Find("ButtonGraphic/PlayerContent/UserHeadPicture").GetComponent<UserHeadPicture>();
		m_PlayerLvText = GameObjectParent.transform.Find("ButtonGraphic/PlayerContent/PlayerLvText").GetComponent<TextMeshPro>();
		m_PlayerNameText = GameObjectParent.transform.Find("ButtonGraphic/PlayerContent/PlayerNameText").GetComponent<TextMesh>();
		m_PlayerScoreText = GameObjectParent.transform.Find("ButtonGraphic/PlayerContent/ScoreContent/ScoreText").GetComponent<TextMeshPro>();
		m_PlayerPvpExpIcon = GameObjectParent.transform.Find("ButtonGraphic/PlayerContent/ScoreContent/PvpExpIcon").GetComponent<cUI_PvpExpIcon>();
		m_DebugCombatDBIDText = GameObjectParent.transform.Find("ButtonGraphic/PlayerContent/DebugCombatDBIDText").GetComponent<tk2dTextMesh>();
		m_DebugPlayerDBIDText = GameObjectParent.transform.Find("ButtonGraphic/PlayerContent/DebugPlayerDBIDText").GetComponent<tk2dTextMesh>();

		m_NewIcon = GameObjectParent.transform.Find("ButtonGraphic/NewIcon").GetComponent<tk2dSprite>();
		
		m_GuildContent = GameObjectParent.transform.Find("ButtonGraphic/GuildContent").gameObject;
		m_GuildFlag = GameObjectParent.transform.Find("ButtonGraphic/GuildContent/GuildFlag").GetComponent<GuildFlag>();
		m_GuildNameText = GameObjectParent.transform.Find("ButtonGraphic/GuildContent/GuildNameText").GetComponent<TextMesh>();
		
		m_AllCitizenContent = GameObjectParent.transform.Find("ButtonGraphic/AllCitizenContent").gameObject;
		// Children are named CitizenSlot0 to CitizenSlot5; each gets a new helper bound to its own
		// object.
		for( int i = 0; i < 6; i++ )
		{
			GameObject citizenobj = GameObjectParent.transform.Find("ButtonGraphic/AllCitizenContent/CitizenSlot" + i).gameObject;
			m_CitizenSlot[i] = new cUI_MessageCitizenSlot();
			m_CitizenSlot[i].Init( citizenobj );
		}

		m_ScoreValueIcon = GameObjectParent.transform.Find("ButtonGraphic/SuccessOrFailContent/ScoreSprite").GetComponent<cUI_PvpExpIcon>();
		m_ScoreValueText = GameObjectParent.transform.Find("ButtonGraphic/SuccessOrFailContent/ScoreSprite/ScoreValueText").GetComponent<TextMeshPro>();
		m_SuccessOrFailSprite = GameObjectParent.transform.Find("ButtonGraphic/SuccessOrFailContent/SuccessOrFailSprite").GetComponent<tk2dSprite>();
		m_PercentValue = GameObjectParent.transform.Find("ButtonGraphic/SuccessOrFailContent/StarIcon/PercentValue").GetComponent<TextMeshPro>();
		m_WinLight = GameObjectParent.transform.Find("ButtonGraphic/SuccessOrFailContent/Light").GetComponent<tk2dSprite>();
		// Initial state shows all filled stars and hides the empty ones; SetData recomputes both
		// sets.
		for( int i = 0; i < m_StarIcon.Length; i++ )
		{
			m_StarIcon[i] = GameObjectParent.transform.Find("ButtonGraphic/SuccessOrFailContent/StarIcon/StarIcon" + i.ToString() ).GetComponent<tk2dSprite>();
			m_StarIcon[i].gameObject.SetActive( true );
			m_StarIcon_Empty[i] = GameObjectParent.transform.Find("ButtonGraphic/SuccessOrFailContent/StarIcon_Empty/StarIcon" + i.ToString() ).GetComponent<tk2dSprite>();
			m_StarIcon_Empty[i].gameObject.SetActive( false );
		}

		m_GoldValueText = GameObjectParent.transform.Find("ButtonGraphic/TrophyContent/GoldSprite/GoldValueText").GetComponent<TextMeshPro>();
		m_SoulValueText = GameObjectParent.transform.Find("ButtonGraphic/TrophyContent/SoulSprite/SoulValueText").GetComponent<TextMeshPro>();

		m_ShareButton = GameObjectParent.transform.Find("ButtonGraphic/TrophyContent/ShareButton").GetComponent<tk2dUIItem>();
		m_ShareDisableGraphic = m_ShareButton.transform.Find("ButtonGraphic_Disable").GetComponent<tk2dSprite>();
		m_ShareDisableGraphic.gameObject.SetActive( false );
		m_BeforeTimeText = GameObjectParent.transform.Find("ButtonGraphic/ContentBG/BeforeTimeText").GetComponent<TextMesh>();
		
		m_ReplayButton = GameObjectParent.transform.Find("ButtonGraphic/ContentBG/ReplayButton").GetComponent<tk2dUIItem>();
		// Each call to Init adds another subscription, so Replay runs once per Init call on the
		// same button.
		m_ReplayButton.OnClickUIItem += Replay;
		m_ReplayGraphic = m_ReplayButton.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>();
		m_ReplayDisableGraphic = m_ReplayButton.transform.Find("ButtonGraphic_Disable").GetComponent<tk2dSprite>();
		m_ReplayDisableGraphic.gameObject.SetActive( false );
		m_ReplayText = m_ReplayButton.transform.Find("ButtonGraphic/Text").GetComponent<TextMesh>();
		m_ReplayText_Disable = m_ReplayButton.transform.Find("ButtonGraphic_Disable/Text").GetComponent<TextMesh>();
		string str = GameDataDB.StrID( 2104 );
		m_ReplayText.text = str;
		m_ReplayText_Disable.text = str;

		m_DefBonusButton = GameObjectParent.transform.Find("ButtonGraphic/ContentBG/DefBonusButton").GetComponent<tk2dUIItem>();
		m_TreasureIcon = m_DefBonusButton.transform.Find("Icon").GetComponent<tk2dSprite>();
		m_TreasureGot = GameObjectParent.transform.Find("ButtonGraphic/ContentBG/TreasureGot").GetComponent<tk2dSprite>();
		Transform iconTf = m_TreasureIcon.transform;
		// Rotations use LocalAxisAdd, so -13, +13, -13, +13 degrees net to zero; with four 0.4 s
		// steps and a 5 s pause each cycle lasts 6.6 s, and SetLoops(-1) repeats it without end.
		DOTween.Sequence()
			.Append( iconTf.DOLocalRotate( new Vector3( 0, 0, -13 ), 0.4f, RotateMode.LocalAxisAdd ) )
			.Append( iconTf.DOLocalRotate( new Vector3( 0, 0, 13 ), 0.4f, RotateMode.LocalAxisAdd ) )
			.Append( iconTf.DOLocalRotate( new Vector3( 0, 0, -13 ), 0.4f, RotateMode.LocalAxisAdd ) )
			.Append( iconTf.DOLocalRotate( new Vector3( 0, 0, 13 ), 0.4f, RotateMode.LocalAxisAdd ) )
			.AppendInterval( 5 )
			.SetLoops( -1 );
		
		m_RevengeButton = GameObjectParent.transform.Find("ButtonGraphic/ContentBG/RevengeButton").GetComponent<tk2dUIItem>();
		m_RevengeGraphic = m_RevengeButton.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>();
		m_RevengeDisableGraphic = m_RevengeButton.transform.Find("ButtonGraphic_Disable").GetComponent<tk2dSprite>();
		m_RevengeDisableGraphic.gameObject.SetActive( false );
		m_RevengeText = m_RevengeButton.transform.Find("ButtonGraphic/Text").GetComponent<TextMesh>();
		m_RevengeText_Disable = m_RevengeButton.transform.Find("ButtonGraphic_Disable/Text").GetComponent<TextMesh>();
		str = GameDataDB.StrID( 2105 );
		m_RevengeText_Disable.text = str;
		m_RevengeText.text = str;
		m_BeRevengedFrame = GameObjectParent.transform.Find("ButtonGraphic/ContentBG/BeRevengedFrame").GetComponent<tk2dSlicedSprite>();
		m_BeRevengedText = m_BeRevengedFrame.transform.Find("Text").GetComponent<TextMesh>();
		m_BeRevengedText.text = GameDataDB.StrID( 1717 );

		m_ReplayButton_AttackRefPos = GameObjectParent.transform.Find("ButtonGraphic/ContentBG/ReplayButton_AttackRefPos").gameObject;
		// Read after the button is found and before any SetData moves it, so it holds the layout
		// position.
		m_ReplayButton_OriLocalPos = m_ReplayButton.transform.localPosition;
	}
	
	public void SetData( S_CombatHistory sData, ENUM_MessageType emType, bool ifIsNew )
	{ 
		// Null input leaves every widget and the stored history as they were.
		if( sData == null )
			return;
		m_CombatHistory = sData;
		
		m_PlayerLvText.text = string.Format( "<sub>{0}</sub>{1}", GameDataDB.StrID( 164 ), sData.rivalGameLv );
		m_PlayerNameText.text = sData.rivalRoleName;
		m_PlayerScoreText.text = string.Format("{0}", sData.rivalPvpExp );
		m_PlayerPvpExpIcon.SetSpriteByExp( sData.rivalPvpExp );
		m_HeadPicture.SetFacebookID( Dalvitix2DUtility.GetRealOpenID( sData.rivalOpenID ) );
		
		// Debug labels are blanked and hidden on every fill.
		m_DebugCombatDBIDText.text = string.Empty;
		m_DebugPlayerDBIDText.text = string.Empty;
		m_DebugCombatDBIDText.gameObject.SetActive( false );
		m_DebugPlayerDBIDText.gameObject.SetActive( false );
		
		if( !string.IsNullOrEmpty( sData.rivalGuildName ) )
		{
			m_GuildNameText.text = sData.rivalGuildName;
			m_GuildFlag.SetFlag( sData.rivalGuildIcon1, sData.rivalGuildIcon2, sData.rivalGuildIcon3 );
			m_GuildContent.SetActive( true );
		}
		else
		{
			m_GuildContent.SetActive( false );
        }
		// Each troop ID is decoded: zero or negative leaves the slot empty, 1000 and above is a
		// citizen template ID, and 1 to 999 packs a god power as index times 100 plus count.
		for( int i = 0; i < 6; i++ )
		{
			int TroopID = sData.atkTroopTmpID[i];
			
			// Reset first so no icon from an earlier fill remains when this entry is empty or its
			// template is missing.
			m_CitizenSlot[i].SetEmpty();
			if(TroopID <= 0)
			{
				continue;
            }
			if( TroopID >= 1000 )
			{
				S_Citizen_Tmp sCitizenTmpData = GameDataDB.CitizenDB.GetData( TroopID );
				if( sCitizenTmpData == null )
				{
					m_CitizenSlot[i].SetEmpty();
					continue;
				}
				m_CitizenSlot[i].SetData( sCitizenTmpData );
			} 
			else
			{
				// For example 203 gives PowerIndex 2 and PowerCount 3; SetGodPowerData ignores
				// indices outside 0 to 4.
				int PowerIndex = TroopID / 100;
				int PowerCount = TroopID % 100;
				m_CitizenSlot[i].SetGodPowerData( PowerIndex, PowerCount );
			}
		}
		
		m_ScoreValueText.text = string.Format("{0}", sData.gotPvpExp );
		// The icon follows the local player's own pvpExp, while the number shows the exp gained or
		// lost in this battle.
		m_ScoreValueIcon.SetSpriteByExp( Project2App.instance.roleSystem.GetRoleData().baseRoleData.pvpExp );
		
		// VertexGradient is a struct, so the edited copy only takes effect when assigned back
		// below: green for a gain, red for a loss, grey for zero.
		TMPro.VertexGradient vertexGradient = m_ScoreValueText.colorGradient;
		if(sData.gotPvpExp > 0)
		{
			vertexGradient.topLeft     = new Color32( 51, 216, 0, 255 );
			vertexGradient.topRight    = new Color32( 51, 216, 0, 255 );
			vertexGradient.bottomLeft  = new Color32( 0, 144, 7, 255 );
			vertexGradient.bottomRight = new Color32( 0, 144, 7, 255 );
		}else if(sData.gotPvpExp < 0)
		{
			vertexGradient.topLeft     = new Color32( 255, 29, 29, 255 );
			vertexGradient.topRight    = new Color32( 255, 29, 29, 255 );
			vertexGradient.bottomLeft  = new Color32( 195, 55, 0, 255 );
			vertexGradient.bottomRight = new Color32( 195, 55, 0, 255 );
		}else
		{
			vertexGradient.topLeft     = new Color32( 234, 234, 234, 255 );
 		    vertexGradient.topRight    = new Color32( 255, 255, 255, 255 );
		    vertexGradient.bottomLeft  = new Color32( 157, 157, 157, 255 );
		    vertexGradient.bottomRight = new Color32( 158, 158, 158, 255 );
		}
		
		m_ScoreValueText.colorGradient = vertexGradient;

		string successOr_failSprite = string.Empty;
		// Message types other than Defense and Attack leave the sprite name empty and the button
		// layout as it was.
		switch( emType )
		{
		case ENUM_MessageType.Defense:
			m_ReplayButton.gameObject.transform.localPosition = m_ReplayButton_OriLocalPos;
			m_RevengeButton.gameObject.SetActive( true );
			// A defense that was itself a revenge shows the frame in place of the revenge button.
			if( sData.flag.FromRevenge )
			{
				m_BeRevengedFrame.gameObject.SetActive( true );
				m_RevengeButton.gameObject.SetActive( false );
			}
			else
			{
				m_BeRevengedFrame.gameObject.SetActive( false );
				m_RevengeButton.gameObject.SetActive( true );
				// Revenge is offered only when not already taken and the attacker earned at least
				// one star; otherwise the disabled graphic is shown and the button component is
				// disabled.
				if( !sData.flag.Revenge && sData.score > 0 )
				{
					m_RevengeButton.enabled = true;
					m_RevengeGraphic.gameObject.SetActive( true );
					m_RevengeDisableGraphic.gameObject.SetActive( false );
				}
				else
				{
					m_RevengeButton.enabled = false;
					m_RevengeGraphic.gameObject.SetActive( false );
					m_RevengeDisableGraphic.gameObject.SetActive( true );
				}
			}
			
			// On defense the result is from the receiving player's side: under 50 percent damage
			// counts as a win, so 49 is a win and 50 a loss.
			if( sData.damagePercent < 50 )
			{
				successOr_failSprite = "Pic_Win_Small";
				m_WinLight.gameObject.SetActive( true );
			}
			else
			{
				successOr_failSprite = "Pic_Lose_Small";
				m_WinLight.gameObject.SetActive( false );
			}
			break;
			
		case ENUM_MessageType.Attack:
			// Attack rows hide the revenge button and move the replay button to the reference
			// object's position.
			m_ReplayButton.gameObject.transform.localPosition = m_ReplayButton_AttackRefPos.transform.localPosition;
			m_RevengeButton.gameObject.SetActive( false );
			// On attack the comparison flips: 50 percent damage or more is a win.
			if( sData.damagePercent >= 50 )
			{
				successOr_failSprite = "Pic_Win_Small";
				m_WinLight.gameObject.SetActive( true );
			}
			else
			{
				successOr_failSprite = "Pic_Lose_Small";
				m_WinLight.gameObject.SetActive( false );
			}
			break;
		}
		
		if( ifIsNew )
		{
			m_NewIcon.gameObject.SetActive( true );
		}
		else
		{
			m_NewIcon.gameObject.SetActive( false );
		}

		// Hidden by default; only bonusTmpID -1 shows it.
		m_TreasureGot.gameObject.SetActive( false );
		// A negative bonusTmpID shows the replay button; zero or above shows the bonus button
		// instead, with the replay button hidden.
		if( sData.bonusTmpID < 0 )
		{
			m_ReplayButton.gameObject.SetActive( true );
			m_DefBonusButton.gameObject.SetActive( false );
			if( sData.bonusTmpID == -1 )
			{
				m_TreasureGot.gameObject.SetActive( true );
			}
			// Replay availability comes from the flag; the disabled graphic replaces the normal
			// one when it is off.
			if( sData.flag.Replay )
			{
				m_ReplayButton.enabled = true;
				m_ReplayGraphic.gameObject.SetActive( true );
				m_ReplayDisableGraphic.gameObject.SetActive( false );
			}
			else
			{
				m_ReplayButton.enabled = false;
				m_ReplayGraphic.gameObject.SetActive( false );
				m_ReplayDisableGraphic.gameObject.SetActive( true );
			}
		}
		else
		{
			m_ReplayButton.gameObject.SetActive( false );
			m_DefBonusButton.gameObject.SetActive( true );
			// Bonus IDs map to three treasure sprites: 110000-110019 to tier 0, 110020-110039 to
			// tier 1, and every other non-negative ID, including 0, to tier 2.
			if( sData.bonusTmpID >= 110000 && sData.bonusTmpID <= 110019 )
			{
				m_TreasureIcon.SetSprite( "DefendTreasure_0" );
				m_TreasureGot.SetSprite( "DefendTreasure_0" );
			}
			else if( sData.bonusTmpID >= 110020 && sData.bonusTmpID <= 110039 )
			{
				m_TreasureIcon.SetSprite( "DefendTreasure_1" );
				m_TreasureGot.SetSprite( "DefendTreasure_1" );
			}
			else
			{
				m_TreasureIcon.SetSprite( "DefendTreasure_2" );
				m_TreasureGot.SetSprite( "DefendTreasure_2" );
			}
		}

		m_SuccessOrFailSprite.SetSprite( successOr_failSprite );
		m_PercentValue.text = sData.damagePercent.ToString() + "%";

		// All stars are hidden, then the first score slots get filled stars and the rest empty
		// ones; a score of 2 lights filled stars 0 and 1 and empty star 2.
		for( int i = 0; i < m_StarIcon.Length; ++i )
		{
			m_StarIcon[ i ].gameObject.SetActive( false );
			m_StarIcon_Empty[ i ].gameObject.SetActive( false );
		}
		for( int i = 0; i < sData.score; ++i )
		{
			m_StarIcon[ i ].gameObject.SetActive( true );
		}
		for( int i = sData.score; i < m_StarIcon.Length; ++i )
		{
			m_StarIcon_Empty[ i ].gameObject.SetActive( true );
		}

		// N0 adds group separators with no decimals, so 12345 shows as 12,345 under a culture that
		// uses commas.
		m_GoldValueText.text = string.Format("{0:N0}", sData.gotGold ) ;
		m_SoulValueText.text = string.Format("{0:N0}", sData.gotSP ) ;
		// Elapsed time since createTime, rendered as text and followed by a localized suffix.
		TimeSpan span = Dalvitix2DUtility.ElapsedTime( sData.createTime );
		m_BeforeTimeText.text = Dalvitix2DUtility.TimeSpanToString( span ) + GameDataDB.StrID( 2106 );
	}
	
	/// <summary>
	/// Clears only the stored history; the widgets keep showing the last filled values.
	/// </summary>
	public void SetEmpty()
	{
		m_CombatHistory = null;
	}
	
	private void Replay( tk2dUIItem item )
	{
		// Uses the history stored by the last SetData; the wait indicator opens only when
		// GetReplay returns true.
		if( JsonSlot_Combat.GetReplay( m_CombatHistory.combatDBID ) )
		{
			Singleton<GUIWaitServerResponse>.instance.Show();
		}
	}
}
