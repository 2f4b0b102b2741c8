/*
 * Drives one visitor agent on the map. It walks to buildings picked by profit, and after each
 * visit it decides whether to keep shopping, chat with a neighbour, or turn happy and offer a
 * bonus. In the end it leaves through the map's teleport tile and is destroyed. Arrivals come in
 * through ReachDestination, which counts visits and hands off to Shopping and AfterShopping; the
 * state AfterShopping sets is what Step reads when it pairs two talking tourists. A happy tourist
 * shows a clickable icon that either rolls a gift from the agent manager's template or plays a
 * rewarded video, rotating between ad networks through a saved index. Most timing is chained with
 * Invoke by method name, so the CancelInvoke calls in Init and DelayDestroy drop any pending
 * steps.
 */
using Holoville.HOTween;
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class Tourist : Agent
{
	/// <summary>
	/// Written by AfterShopping, PlayHappy, PlayTalking and the gift and ad handlers. Step reads
	/// the Talking value, and other tourists read it through State.
	/// </summary>
	ENUM_TouristState m_State;
	/// <summary>
	/// Number of shops visited. Init seeds it with 0 to 3, and once it reaches 3 or more the
	/// tourist heads for the teleport.
	/// </summary>
	int m_ShoppingTime;
	/// <summary>
	/// Building the tourist is walking to. Null means the current walk ends at the teleport.
	/// </summary>
	Building m_NewShoppingTarget;
	/// <summary>
	/// Building reached most recently. Shopping rerolls to avoid it, and leaving routes start from
	/// it.
	/// </summary>
	Building m_LastShoppingTarget;
	/// <summary>
	/// True for five seconds after each arrival; DisableShoppingFlag clears it.
	/// </summary>
	bool m_ShoppingFlag;

	/// <summary>
	/// Set by PlayHappy so the next arrival plays the happy animation instead of counting a visit.
	/// </summary>
	bool m_HappyFlag;
	public GameObject m_HappyIcon;
	public tk2dSprite m_HappyIconSprite;
	public BoxCollider m_HappyIconCollider;
	
	/// <summary>
	/// Set when the roll returned 3. It selects the ads sprite on the happy icon and is cleared
	/// once the item mall point cap is reached.
	/// </summary>
	bool m_AdsFlag;
	public TextMeshPro m_AdsRewardText;
	int m_AdsRewardCount;
	/// <summary>
	/// Held true while a video is showing, so DelayDestroy keeps postponing removal.
	/// </summary>
	bool m_AdsPlaying;
	
	public tk2dSprite m_TalkingBubble;
	/// <summary>
	/// Neighbour this tourist faces while talking. It is set by Step, or by the partner through
	/// SetTalkingTarget.
	/// </summary>
	Tourist m_TalkingTarget;

	GameObject m_ResourceCollectNumberText;
	ENUM_VisitorGiftType m_BonusType;
	/// <summary>
	/// Resource balance read before a gift is added, passed to every effect spawned for that gift.
	/// </summary>
	int m_TempResourceCount;

	/// <summary>
	/// True on the tourist that was found by a partner. It swaps the two long pauses in the bubble
	/// sequence.
	/// </summary>
	bool m_Passive;
	
	// ads segmentation
	private static int m_LastAdIndex = 0;
	/// <summary>
	/// Allows AdsFailed to retry once with the next network before it shows an error.
	/// </summary>
	bool m_AdHasFailed;
	
	//
	// Public Property
	//
	public ENUM_TouristState State
	{
		get { return m_State; }
	}

	public Building NewShoppingTarget
	{
		get { return m_NewShoppingTarget; }
	}

	public GameObject HappyIcon
	{
		get { return m_HappyIcon; }
	}

	public BoxCollider HappyIconCollider
	{
		get { return m_HappyIconCollider; }
	}

	public bool ShoppingFlag
	{
		get { return m_ShoppingFlag; }
	}

	/// <summary>
	/// Resets every per-visit field and cancels pending Invoke calls before choosing the first
	/// route, so timers left by an earlier use of this object cannot fire.
	/// </summary>
	public void Init( int guid, bool onMap )
	{
		base.Init( guid );

		m_State = ENUM_TouristState.ENUM_TouristState_None;

		m_NewShoppingTarget = null;
		m_LastShoppingTarget = null;
		m_ShoppingFlag = false;

		m_HappyFlag = false;

		m_AdsFlag = false;
		m_AdsRewardCount = 0;
		m_AdsPlaying = false;

		m_TalkingTarget = null;

		m_TempResourceCount = 0;

		m_Passive = false;

		CancelInvoke();

		if( onMap )
		{
			// Integer Range excludes its maximum, giving 0 to 3. Values 0 to 2 start on a random
			// road tile and walk to a building. A value of 3 counts as already done shopping, so
			// the tourist only walks to the teleport.
			m_ShoppingTime = UnityEngine.Random.Range( 0, 4 ); // 0~3

			if( m_ShoppingTime < 3 )
			{
				Tile newStartTile = FindRandomRoadTile();
				m_NewShoppingTarget = m_AgentManager.FindBuildingByProfit();
				Goto( newStartTile, m_NewShoppingTarget, 0.0f, false );
			}
			else
			{
				Tile newStartTile = FindRandomRoadTile();
				Goto( newStartTile, m_MapManager.Teleport, 0.0f, false );
			}
		}
		else
		{
			// An off-map tourist starts from zero visits, and Shopping routes it from the teleport
			// to its first building.
			m_ShoppingTime = 0;
			Shopping();
		}
	}

	/// <summary>
	/// Must run before the first arrival or shopping roll, because AfterShopping writes
	/// m_AdsRewardText and ReachDestination hides m_HappyIcon. Both objects are parented under the
	/// AP_ anchor children and start hidden.
	/// </summary>
	public void AttachUI()
	{
		GameObject iconPrefab = UnityEngine.Resources.Load("Prefabs/Agent/HappyIcon") as GameObject;
		m_HappyIcon = (GameObject)UnityEngine.Object.Instantiate((UnityEngine.Object)iconPrefab);
		m_HappyIcon.transform.parent = transform.Find("AP_HappyIcon" );
		m_HappyIcon.transform.localPosition = new Vector3( 0, 0, 0 );
		m_HappyIcon.SetActive( false );
		
		m_HappyIcon.GetComponent<tk2dUIItem>().OnClickUIItem += OnClickHappyIcon;
		m_HappyIconSprite = m_HappyIcon.transform.Find( "ButtonGraphic" ).GetComponent<tk2dSprite>();
		m_HappyIconCollider = m_HappyIcon.GetComponent<BoxCollider>();

		m_AdsRewardText = m_HappyIcon.transform.Find( "AdsRewardText" ).GetComponent<TextMeshPro>();

		GameObject talkingBubblePrefab = UnityEngine.Resources.Load("Prefabs/Agent/TalkingBubble") as GameObject;
		GameObject talkingBubble = (GameObject)UnityEngine.Object.Instantiate((UnityEngine.Object)talkingBubblePrefab);
		talkingBubble.transform.parent = transform.Find("AP_TalkingBubble");
		talkingBubble.transform.localPosition = new Vector3( 0, 0, 0 );
		talkingBubble.SetActive( false );

		m_TalkingBubble = talkingBubble.GetComponent<tk2dSprite>();
	}

	public void DelayDestroy()
	{
		// Prevent destroy when playing ads.
		if( m_AdsPlaying )
		{
			// The ad callbacks still act on this tourist, so while a video plays it reschedules
			// itself every 30 seconds until m_AdsPlaying clears.
			Invoke( "DelayDestroy", 30.0f );
			return;
		}

		// Cancels talk steps and other timers before the agent manager destroys it.
		CancelInvoke();

		m_MeshRenderer.enabled = false;
		m_AgentManager.DestroyTourist( m_GUID );
	}

	//
	// Override Function
	//
	public override void Step()
	{
		// Refreshes the current tile from the active path node first, because the neighbour test
		// below compares tiles.
		m_LocatedTile = m_MapManager.GetTile( (UInt32)m_PathNodes[m_PathNodeIndex].x, (UInt32)m_PathNodes[m_PathNodeIndex].y );

		// Only a visible, unpaired tourist in Talking state searches for a partner; all others
		// just move.
		if( m_State == ENUM_TouristState.ENUM_TouristState_Talking && m_TalkingTarget == null && m_MeshRenderer.enabled )
		{
			// Pairs with the first other visible Talking tourist on one of the four edge-adjacent
			// tiles. Example: from (5,7), a tourist at (5,6), (5,8), (4,7) or (6,7) matches, but
			// one at (6,8) does not.
			for( int i = 0; i < m_AgentManager.Tourists.Count; i++ )
			{
				// Is Tourist?
				if( m_AgentManager.Tourists[i] != this && m_AgentManager.Tourists[i].State == ENUM_TouristState.ENUM_TouristState_Talking && m_AgentManager.Tourists[i].Renderer.enabled )
				{
					// Is Near?
					if( m_LocatedTile.GetX() == m_AgentManager.Tourists[i].m_LocatedTile.GetX() && m_LocatedTile.GetY() - 1 == m_AgentManager.Tourists[i].m_LocatedTile.GetY() )
					{
						m_TalkingTarget = m_AgentManager.Tourists[i];
						break;
					}
					else if( m_LocatedTile.GetX() == m_AgentManager.Tourists[i].m_LocatedTile.GetX() && m_LocatedTile.GetY() + 1 == m_AgentManager.Tourists[i].m_LocatedTile.GetY() )
					{
						m_TalkingTarget = m_AgentManager.Tourists[i];
						break;
					}
					else if( m_LocatedTile.GetX() - 1 == m_AgentManager.Tourists[i].m_LocatedTile.GetX() && m_LocatedTile.GetY() == m_AgentManager.Tourists[i].m_LocatedTile.GetY() )
					{
						m_TalkingTarget = m_AgentManager.Tourists[i];
						break;
					}
					else if( m_LocatedTile.GetX() + 1 == m_AgentManager.Tourists[i].m_LocatedTile.GetX() && m_LocatedTile.GetY() == m_AgentManager.Tourists[i].m_LocatedTile.GetY() )
					{
						m_TalkingTarget = m_AgentManager.Tourists[i];
						break;
					}
				}
			}

			// Is target in path?
			if( m_TalkingTarget != null && m_TalkingTarget.m_PathNodeIndex > m_TalkingTarget.m_PathNodes.Count )
			{
				m_TalkingTarget = null;
			}
				
			// Is target in path side?
			if( m_TalkingTarget != null )
			{
				// Drops a partner standing on the first or last node of its path.
				if( m_TalkingTarget.m_PathNodeIndex == 0 || m_TalkingTarget.m_PathNodeIndex == m_TalkingTarget.m_PathNodes.Count - 1 )
				{
					m_TalkingTarget = null;
				}
			}
				
			// Is need to wait target?
			if( m_TalkingTarget != null )
			{
				Vector2 vec = new Vector2( m_TalkingTarget.transform.position.x, m_TalkingTarget.transform.position.y );
				// Drops a partner whose position is more than 30 units from its last path node.
				if( Vector2.Distance( vec, m_TalkingTarget.m_LastNodePos ) > 30.0f )
				{
					m_TalkingTarget = null;
				}
			}
				
			// Sets up both sides: this tourist plays the active part, and the partner gets this
			// tourist as its target and plays the passive part. base.Step is skipped, so the walk
			// resumes only when EndTalking issues a new Goto.
			if( m_TalkingTarget != null )
			{
				PlayTalking( false );
				m_TalkingTarget.SetTalkingTarget( this );
				m_TalkingTarget.PlayTalking( true );
			}
			else
			{
				// Do Base Step
				base.Step();
			}
		}
		else
		{
			// Do Base Step
			base.Step();
		}
	}

	public override void ReachDestination()
	{
		if( m_HappyFlag )
		{
			// Be happy first time!!!
			m_MeshRenderer.enabled = true;
			
			// Faces the direction of the second-to-last node, the step that led here, so the path
			// must hold at least two nodes.
			eDirection oldDir = m_PathNodes[m_PathNodes.Count - 2].dir;

			PlayAnimation( "nHappy", oldDir );
			// After three seconds HappyShopping shows the icon and sends the tourist on.
			Invoke( "HappyShopping", 3.0f );
			
			m_HappyFlag = false;
		}
		else
		{
			m_HappyIcon.SetActive( false );

			// ReachDestination
			m_ShoppingFlag = true;
			// Five seconds after the arrival the shopping flag is cleared again.
			Invoke( "DisableShoppingFlag", 5.0f );

			if( m_NewShoppingTarget != null )
			{
				// Example: a tourist that started with 1 visit reaches 2 here and shops again. On
				// the next arrival it reaches 3 and leaves.
				m_ShoppingTime++;
				m_LastShoppingTarget = m_NewShoppingTarget;
				
				if( m_ShoppingTime >= 3 )
				{
					m_NewShoppingTarget = null;

					int behaveSeed = AfterShopping();
					// A roll of 2 or 3, while not already happy, makes the tourist happy at this
					// building. It returns without setting a leaving route, because HappyShopping
					// later sends it on.
					if( m_State != ENUM_TouristState.ENUM_TouristState_Happy && ( behaveSeed == 2 || behaveSeed == 3 ) )
					{
						// Gift!
						if( behaveSeed == 3 )
						{
							m_AdsFlag = true;
						}
						PlayHappy();
						return;
					}
					else
					{
						Goto( m_LastShoppingTarget, m_MapManager.Teleport, 5.0f, false );
					}
					
					// A tourist still Happy from an earlier gift that was not collected shows its
					// icon again after five seconds, while it walks to the teleport.
					if( m_State == ENUM_TouristState.ENUM_TouristState_Happy )
					{
						Invoke( "ShowHappyIcon", 5.0f );
					}
				}
				else
				{
					Shopping();
				}
			}
			else
			{
				// With no target, this arrival was the teleport, so the agent is removed after
				// eight seconds.
				Invoke( "DelayDestroy", 8.0f );
			}
		}
	}

	void DisableShoppingFlag()
	{
		m_ShoppingFlag = false;
	}

	void Shopping()
	{
		// The first visit always goes from the teleport straight to a profit-chosen building, with
		// no roll.
		if( m_ShoppingTime == 0 )
		{
			m_NewShoppingTarget = m_AgentManager.FindBuildingByProfit();
			Goto( m_MapManager.Teleport, m_NewShoppingTarget, 0.0f, false );
			m_State = ENUM_TouristState.ENUM_TouristState_None;
		}
		else
		{
			int i = 0;
			// Draws up to ten times to get a building other than the last one. A null draw forces
			// i to 10 so the tourist leaves. Example: if all ten draws return the last building,
			// the loop ends with i at 10 and the route goes to the teleport.
			for( i = 0; i < 10; i++ ) // Try 10 times
			{
				m_NewShoppingTarget = m_AgentManager.FindBuildingByProfit();
				
				if( m_NewShoppingTarget == m_LastShoppingTarget )
				{
					continue;
				}
				else if( m_NewShoppingTarget == null )
				{
					i = 10;
					break;
				}
				else
				{
					break;
				}
			}
			
			if( i == 10 )
			{
				// The target is cleared so that this walk's arrival counts as reaching the
				// teleport.
				m_NewShoppingTarget = null;

				int behaveSeed = AfterShopping();
				if( m_State != ENUM_TouristState.ENUM_TouristState_Happy && ( behaveSeed == 2 || behaveSeed == 3 ) )
				{
					// Gift!
					if( behaveSeed == 3 )
					{
						m_AdsFlag = true;
					}
					PlayHappy();
					return;
				}
				else
				{
					Goto( m_LastShoppingTarget, m_MapManager.Teleport, 5.0f, false );
				}
				
				if( m_State == ENUM_TouristState.ENUM_TouristState_Happy )
				{
					Invoke( "ShowHappyIcon", 5.0f );
				}
			}
			else
			{
				// A new building was found. The same roll applies, but the walk goes to that
				// building instead of the teleport.
				int behaveSeed = AfterShopping();
				if( m_State != ENUM_TouristState.ENUM_TouristState_Happy && ( behaveSeed == 2 || behaveSeed == 3 ) )
				{
					// Gift!
					if( behaveSeed == 3 )
					{
						m_AdsFlag = true;
					}
					PlayHappy();
					return;
				}
				else
				{
					Goto( m_LastShoppingTarget, m_NewShoppingTarget, 5.0f, false );
				}
				
				if( m_State == ENUM_TouristState.ENUM_TouristState_Happy )
				{
					Invoke( "ShowHappyIcon", 5.0f );
				}
			}
		}
	}

	int AfterShopping()
	{
		// Rolls 0 to 999 against four cumulative thresholds. The result is the first index whose
		// threshold exceeds the roll, or 4 when none does. Example with thresholds 500, 800, 950,
		// 1000: a roll of 870 gives 2. A result of 1 sets Talking, 2 is a bonus and 3 an ad gift,
		// while 0 and 4 change nothing.
		int seed =UnityEngine.Random.Range( 0, 1000 );

		int i = 0;
		for( i = 0; i < 4; i++ )
		{
			if( seed < m_AgentManager.TouristBehaveRateArray[i] )
			{
				break;
			}
		}

		// In visit mode, bonus and ad outcomes both become Talking.
		if( Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Visit )
		{
			// Ads mode not work in visit mode.
			if( i == 2 || i == 3 )
			{
				i = 1;
			}
		}

		if( i == 1 )
		{
			m_State = ENUM_TouristState.ENUM_TouristState_Talking;
		}
		else if( i == 2 )
		{
			// Bonus
			if( Project2App.instance.roleSystem.GetRoleData().baseRoleData.visitorGift_Total >= m_AgentManager.TouristGiftTemplete.MaxCount_Total )
			{
				// Once the total visitor gift cap is reached, a bonus outcome turns into the plain
				// outcome 0.
				i = 0;
			}
		}
		else if( i == 3 )
		{
			// Ads
			if( Project2App.instance.roleSystem.GetRoleData().baseRoleData.visitorGift_IM >= m_AgentManager.TouristGiftTemplete.MaxCount_IM )
			{
				i = 0;
			}
			else
			{
				// The ad reward shown is the count of the template's last gift, the same index
				// that AdsFinished grants.
				m_AdsRewardCount = m_AgentManager.TouristGiftTemplete.Gifts[m_AgentManager.TouristGiftTemplete.Gifts.Count - 1].Count;
				m_AdsRewardText.text = "<sub>x</sub>" + m_AdsRewardCount.ToString();
			}
		}

		return i;
	}

	void PlayHappy()
	{
		m_State = ENUM_TouristState.ENUM_TouristState_Happy;
		m_HappyFlag = true;

		// Walks back to the entry tile of the building just visited, after five seconds.
		// m_HappyFlag makes that arrival play the happy animation, and m_LastShoppingTarget must
		// be non-null here.
		Goto( m_LastShoppingTarget, m_LastShoppingTarget.GetEntryTile(), 5.0f, false );

		// Record Log!
		if( m_AdsFlag )
		{
			// An analytics event is recorded only for ad gifts.
			Dictionary<string, System.Object> dic = new Dictionary<string, System.Object>();
			dic.Add( "None", 0 );
			Project2App.instance.m_TalkingDataManager.OnEvent( "TouristAdAppear", dic );
		}
	}

	void HappyShopping()
	{
		// In deploy mode the icon stays hidden, but the tourist still continues its route from its
		// current tile.
		if( !Project2App.instance.mapManager.IsDeployMode() )
		{
			m_HappyIcon.SetActive( true );

			// In MyCastle mode, an ad gift falls back to the normal bonus icon once the item mall
			// point cap is reached.
			if( Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_MyCastle
			   && Project2App.instance.roleSystem.GetRoleData().baseRoleData.visitorGift_IM >= m_AgentManager.TouristGiftTemplete.MaxCount_IM )
			{
				m_AdsFlag = false;
			}

			if( m_AdsFlag )
			{
				m_HappyIconSprite.SetSprite( "Icon_Ads" );
				m_AdsRewardText.gameObject.SetActive( true );
			}
			else
			{
				m_HappyIconSprite.SetSprite( "Icon_TouristBonusCollectable" );
				m_AdsRewardText.gameObject.SetActive( false );
			}
		}

		if( m_NewShoppingTarget == null )
		{
			Goto( m_LocatedTile, m_MapManager.Teleport, 0.0f, false );
		}
		else
		{
			Goto( m_LocatedTile, m_NewShoppingTarget, 0.0f, false );
		}
	}

	// This function should only used in DeployMode.
	public void ChangeShoppingTarget()
	{
		if( !m_MeshRenderer.enabled )
		{
			// When Tourist is not show.
			Invoke( "DelayDestroy", 8.0f );
			return;
		}

		// Following code only can be executed in Deploy mode.
		m_NewShoppingTarget = m_AgentManager.FindBuildingByProfit();
		
		// Don't Stop if me be happy!
		if( IsInvoking( "HappyShopping" ) )
		{
			// Don't Stop it for happy, Because if Stop, when invoke HappyShopping tourist could be spawn on map....
			return;
		}

		// Stops the movement tween so the new Goto starts from where the tourist stands.
		iTween.Stop( this.gameObject );

		if( m_NewShoppingTarget == null )
		{
			// This overload takes no start tile, unlike the routes in Init and Shopping.
			Goto( m_MapManager.Teleport, 0.0f, false );
		}
		else
		{
			Goto( m_NewShoppingTarget, 0.0f, false );
		}
	}

	//
	// Talking Handle
	//
	public void SetTalkingTarget( Tourist target )
	{
		// Called by the partner that found this tourist, so that PlayTalking can face it.
		m_TalkingTarget = target;
	}

	public void PlayTalking( bool isPassive )
	{
		m_Passive = isPassive;

		// Stop Move
		iTween.Stop( this.gameObject );

		Vector2 pos;
		// The facing comes from the tile difference. Example: partner at (5,6) and self at (5,7)
		// give (0,-1).
		pos.x = (Int32)( m_TalkingTarget.m_LocatedTile.GetX() - m_LocatedTile.GetX() );
		pos.y = (Int32)( m_TalkingTarget.m_LocatedTile.GetY() - m_LocatedTile.GetY() );
		eDirection dir = Project2App.instance.mapManager.Vector2toDirection( pos );

		PlayAnimation( "nTalk", dir );
		// Resetting the state to None stops Step from searching for partners again.
		m_State = ENUM_TouristState.ENUM_TouristState_None;

		m_TalkingBubble.gameObject.SetActive( true );
		// Timeline: the bubble shows at once, TalkingStep2 starts the bubble chain at 1 second,
		// and EndTalking resumes walking at 5.4 seconds whether or not the chain has finished.
		Invoke( "TalkingStep2", 1.0f );
		Invoke( "EndTalking", 5.4f );
	}
	
	public void EndTalking()
	{
		if( m_NewShoppingTarget == null )
		{
			Goto( m_MapManager.Teleport, 0.0f, false );
		}
		else
		{
			Goto( m_NewShoppingTarget, 0.0f, false );
		}
	}

	public void TalkingStep2() // 2~3
	{
		// The active side pauses 0.25 seconds here and 2.2 seconds at TalkingStep8; the passive
		// side does the reverse, so the two tourists' bubbles alternate.
		m_TalkingBubble.gameObject.SetActive( false );

		if( m_Passive )
		{
			Invoke( "TalkingStep3", 2.2f );
		}
		else
		{
			Invoke( "TalkingStep3", 0.25f );
		}
	}

	public void TalkingStep3() // 0.5
	{
		m_TalkingBubble.gameObject.SetActive( true );

		// Integer Range(1, 9) gives 1 to 8, picking one of eight bubble sprites.
		string spriteName = "TalkingBubble0" + UnityEngine.Random.Range( 1, 9 ).ToString();
		m_TalkingBubble.SetSprite( spriteName );
		Invoke( "TalkingStep4", 0.5f );
	}
	
	public void TalkingStep4() // 0.5
	{
		m_TalkingBubble.gameObject.SetActive( false );
		Invoke( "TalkingStep5", 0.1f );
	}
	
	public void TalkingStep5() // 0.5
	{
		m_TalkingBubble.gameObject.SetActive( true );
		
		string spriteName = "TalkingBubble0" + UnityEngine.Random.Range( 1, 9 ).ToString();
		m_TalkingBubble.SetSprite( spriteName );
		Invoke( "TalkingStep6", 0.5f );
	}
	
	public void TalkingStep6() // 0.5
	{
		m_TalkingBubble.gameObject.SetActive( false );
		Invoke( "TalkingStep7", 0.1f );
	}
	
	public void TalkingStep7() // 0.5
	{
		m_TalkingBubble.gameObject.SetActive( true );
		
		string spriteName = "TalkingBubble0" + UnityEngine.Random.Range( 1, 9 ).ToString();
		m_TalkingBubble.SetSprite( spriteName );
		Invoke( "TalkingStep8", 0.5f );
	}
	
	public void TalkingStep8() // 2~3
	{
		m_TalkingBubble.gameObject.SetActive( false );
		
		if( m_Passive )
		{
			Invoke( "TalkingStep9", 0.25f );
		}
		else
		{
			Invoke( "TalkingStep9", 2.2f );
		}
	}
	
	public void TalkingStep9() // 1~1.5
	{
		m_TalkingBubble.gameObject.SetActive( true );
		
		// The last bubble draws only from 5 to 8.
		string spriteName = "TalkingBubble0" + UnityEngine.Random.Range( 5, 9 ).ToString();
		m_TalkingBubble.SetSprite( spriteName );
		Invoke( "TalkingStep10", 1.5f );
	}
	
	public void TalkingStep10()
	{
		m_TalkingBubble.gameObject.SetActive( false );
	}

	//
	// Ads
	//
	void UnityShowAD()
	{
		// Before showing a video, it blocks map input with the HUD mask and shows the waiting
		// panel. The finish, skip, final-failure and error paths each remove these again.
		if( UnityAdsHelper.IsReady( "rewardedVideoZone" ) )
		{
			Project2App.instance.mapManager.AddLockInputMenuList( GUIHUD.instance.m_InputMaskCollider );
			GUIHUD.instance.m_InputMaskCollider.SetActive( true );
			UnityAdsHelper.ShowAd( "rewardedVideoZone", AdsFinished, AdsSkipped, AdsFailed );
			m_AdsPlaying = true;
			
			GUIWaitServerResponse.instance.Show();
		}
		else
		{
			// When the zone is not ready, the error message also unlocks input.
			ShowADErrorMsg();
		}
	}
	
	public void AdsFinished()
	{
		// Grants the ad gift at the template's last index, logs it, raises the total and item mall
		// point counters by one, then clears the ad state and hides the icon.
		JsonSlot_Farm.GetVisitorGift( Project2App.instance.roleSystem.GetRoleData().GetCastleLv(), m_AgentManager.TouristGiftTemplete.Gifts.Count - 1 );
		
		Dictionary<string, System.Object> dic = new Dictionary<string, System.Object>();
		dic.Add( "ItemMallPoint", m_AdsRewardCount );
		Project2App.instance.m_TalkingDataManager.OnEvent( "TouristAdFinished", dic );
		
		// For AD only.
		int roleDBID = Project2App.instance.roleSystem.GetRoleData().roleDBID;
		int visitorGift_Total = Project2App.instance.roleSystem.GetRoleData().baseRoleData.visitorGift_Total + 1;
		Project2App.instance.roleSystem.UpdateRoleVisitorGift_Total( roleDBID, visitorGift_Total );
		
		int visitorGift_IM = Project2App.instance.roleSystem.GetRoleData().baseRoleData.visitorGift_IM + 1;
		Project2App.instance.roleSystem.UpdateRoleVisitorGift_IM( roleDBID, visitorGift_IM );
		
		GUIHUD.instance.AddPopMessage( ENUM_GiftType.ENUM_GiftType_ItemmallPoint, -1, m_AdsRewardCount );
		
		m_AdsFlag = false;
		m_AdsRewardText.text = string.Empty;
		m_AdsRewardCount = 0;
		m_AdsPlaying = false;
		
		m_State = ENUM_TouristState.ENUM_TouristState_None;
		m_HappyIcon.SetActive( false );

		// ads segmentation
		m_AdHasFailed = false;
		
		Project2App.instance.mapManager.RemoveLockInputMenuList( GUIHUD.instance.m_InputMaskCollider );
		GUIHUD.instance.m_InputMaskCollider.SetActive( false );
		
		GUIWaitServerResponse.instance.CloseEX();
	}
	
	public void AdsSkipped()
	{
		// Skipping clears the ad and hides the icon, with no reward and no counter change.
		m_AdsFlag = false;
		m_AdsRewardText.text = string.Empty;
		m_AdsRewardCount = 0;
		m_AdsPlaying = false;
		
		m_State = ENUM_TouristState.ENUM_TouristState_None;
		m_HappyIcon.SetActive( false );
		
		Project2App.instance.mapManager.RemoveLockInputMenuList( GUIHUD.instance.m_InputMaskCollider );
		GUIHUD.instance.m_InputMaskCollider.SetActive( false );
		
		GUIWaitServerResponse.instance.CloseEX();
	}
	
	public void AdsFailed()
	{
		// On the first failure it reenters the click handler. The icon still shows the ads sprite,
		// so the handler plays the network whose index was saved after the previous click.
		// Example: a Unity failure with saved index 1 retries on Chartboost. A second failure
		// shows an error instead.
		if( !m_AdHasFailed )
		{
			m_AdHasFailed = true;
			OnClickHappyIcon( null );
		}
		else
		{
			// The message includes the network index that failed.
			Singleton<GUIMessageBox>.instance.Show( GameDataDB.StrID( 1055 ) + " #" + m_LastAdIndex.ToString(), GameDataDB.StrID( 1054 ), ENUM_MessageBoxType.OK );
			
			m_AdsPlaying = false;
			
			Project2App.instance.mapManager.RemoveLockInputMenuList( GUIHUD.instance.m_InputMaskCollider );
			GUIHUD.instance.m_InputMaskCollider.SetActive( false );
			
			GUIWaitServerResponse.instance.CloseEX();
		}
	}

	void ChartboostShowAD()
	{
		Project2App.instance.mapManager.AddLockInputMenuList( GUIHUD.instance.m_InputMaskCollider );
		GUIHUD.instance.m_InputMaskCollider.SetActive( true );
		
		GUIWaitServerResponse.instance.Show();
		
		m_AdsPlaying = true;

		// The handlers are attached after the show call. Each handler calls
		// ChartboostResetCallback, which detaches all three so they do not stack on the next ad.
		ChartboostSDK.Chartboost.showRewardedVideo(ChartboostSDK.CBLocation.MainMenu);
		ChartboostSDK.Chartboost.didFailToLoadRewardedVideo += ChartboostDidFailToLoadRewardedVideo;
		ChartboostSDK.Chartboost.didDismissRewardedVideo += ChartboostDidDismissRewardedVideo;
		ChartboostSDK.Chartboost.didCompleteRewardedVideo += ChartboostDidCompleteRewardedVideo;

	}
	
	void ChartboostResetCallback()
	{
		// Clear
		ChartboostSDK.Chartboost.didFailToLoadRewardedVideo -= ChartboostDidFailToLoadRewardedVideo;
		ChartboostSDK.Chartboost.didDismissRewardedVideo -= ChartboostDidDismissRewardedVideo;
		ChartboostSDK.Chartboost.didCompleteRewardedVideo -= ChartboostDidCompleteRewardedVideo;
	}

	//Chartboost ShowVideo
	public void ChartboostDidFailToLoadRewardedVideo( ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error )
	{
		AdsFailed();

		// Clear
		ChartboostResetCallback();
	}

	//Chartboost VideoDismiss
	public void ChartboostDidDismissRewardedVideo(ChartboostSDK.CBLocation location)
	{
		// Dismissing the video counts as finished, so the reward is granted on dismiss; the
		// completion event is ignored.
		AdsFinished();

		// Clear
		ChartboostResetCallback();
	}
	
	//Chartboost VideoComplete
	public void ChartboostDidCompleteRewardedVideo(ChartboostSDK.CBLocation location, int reward)
	{
		// Do Nothing.
	}

	void TapjoyShowAD()
	{
		Project2App.instance.mapManager.AddLockInputMenuList( GUIHUD.instance.m_InputMaskCollider );
		GUIHUD.instance.m_InputMaskCollider.SetActive( true );
		
		GUIWaitServerResponse.instance.Show();
		
		m_AdsPlaying = true;

		// Add any callbacks you want to subscribe to.
		TapjoyUnity.TJPlacement.OnRequestSuccess += TapjoyHandlePlacementRequestSuccess;
		TapjoyUnity.TJPlacement.OnRequestFailure += TapjoyHandlePlacementRequestFailure;
		TapjoyUnity.TJPlacement.OnContentReady += TapjoyHandlePlacementContentReady;
		TapjoyUnity.TJPlacement.OnContentDismiss += TapjoyHandlePlacementContentDismiss;

		// Create the placement with a specific name.
		TapjoyUnity.TJPlacement placement = TapjoyUnity.TJPlacement.CreatePlacement("test 1");
		
		// We always want to refetch content when we call RequestContent.
		if( placement != null && TapjoyUnity.Tapjoy.IsConnected )
		{
			placement.RequestContent();
		}
		else if( !TapjoyUnity.Tapjoy.IsConnected )
		{
			TapjoyUnity.Tapjoy.Connect();
			ShowADErrorMsg();
		}
	}
	
	void TapjoyResetCallback()
	{
		// Clear
		TapjoyUnity.TJPlacement.OnRequestSuccess -= TapjoyHandlePlacementRequestSuccess;
		TapjoyUnity.TJPlacement.OnRequestFailure -= TapjoyHandlePlacementRequestFailure;
		TapjoyUnity.TJPlacement.OnContentReady -= TapjoyHandlePlacementContentReady;
	}
	
	// This is called when a placement has successfully returned.
	public void TapjoyHandlePlacementRequestSuccess( TapjoyUnity.TJPlacement placement )
	{
		// Check if this content is available.
		if (placement.IsContentAvailable())
		{
			// With content available, nothing more happens here; OnContentReady shows the content.
			UnityEngine.Debug.LogError("C#: Content available for " + placement.GetName());
		}
		else
		{
			UnityEngine.Debug.LogError("C#: No content available for " + placement.GetName());
			AdsFailed();
			
			// Clear
			TapjoyResetCallback();
		}
	}
	
	// This is called when a placement has failed to return.
	// This can happen if there is a network failure or no content was available.
	public void TapjoyHandlePlacementRequestFailure( TapjoyUnity.TJPlacement placement, string error )
	{
		UnityEngine.Debug.LogError( "Request for " + placement.GetName() + " has failed because: " + error );
		AdsFailed();
		
		// Clear
		TapjoyResetCallback();
	}
	
	// This is called when content for a placement is ready.
	// You can also now display this placement.
	public void TapjoyHandlePlacementContentReady( TapjoyUnity.TJPlacement placement )
	{
		// Show placement content if available
		if (placement.IsContentReady())
		{
			placement.ShowContent();
		}
		else
		{
			UnityEngine.Debug.LogError("C#: no content");
			AdsFailed();
			
			// Clear
			TapjoyResetCallback();
		}
	}

	// This is called when a placement's content is dismissed.
	public void TapjoyHandlePlacementContentDismiss(TapjoyUnity.TJPlacement placement)
	{
		UnityEngine.Debug.LogError("C#: HandlePlacementContentDismiss");
		AdsFinished();
		
		// Clear
		TapjoyResetCallback();
	}

	void ShowADErrorMsg()
	{
		// Shows an error with the ad network index, then undoes the input lock and the waiting
		// panel.
		Singleton<GUIMessageBox>.instance.Show( GameDataDB.StrID( 1053 ) + " #" + m_LastAdIndex.ToString(), GameDataDB.StrID( 1052 ), ENUM_MessageBoxType.OK );
		
		Project2App.instance.mapManager.RemoveLockInputMenuList( GUIHUD.instance.m_InputMaskCollider );
		GUIHUD.instance.m_InputMaskCollider.SetActive( false );
		
		GUIWaitServerResponse.instance.CloseEX();
	}

	//
	// UI
	//
	public void OnClickHappyIcon( tk2dUIItem clickedUIItem )
	{
		// The branch is chosen by the icon's current sprite name, set earlier by HappyShopping or
		// ShowHappyIcon.
		if( m_HappyIconSprite.CurrentSprite.name == "Icon_Ads" )
		{
			// Ads segmentation
			int adIndex = Project2App.instance.m_GameDataManager.m_GameSystemData.ADIndex;
			
			m_LastAdIndex = adIndex;

			switch( (ENUM_ADType)adIndex )
			{
			case ENUM_ADType.ENUM_ADType_Unity:
				UnityShowAD();
				break;
			case ENUM_ADType.ENUM_ADType_Chartboost:
				ChartboostShowAD();
				break;
			default:
				MinoLinUtility.DebugErrorLogForUnityEditor( "ADIndex 錯誤:" + adIndex.ToString() );
				break;
			}

			// Advances and saves the index, wrapping at 2, so the next click or retry uses the
			// other network. Example: index 1 plays Chartboost and saves 0.
			adIndex++;
			if( adIndex >= 2 )
			{
				adIndex = 0;
			}
			
			Project2App.instance.m_GameDataManager.m_GameSystemData.ADIndex = adIndex;
			Project2App.instance.m_GameDataManager.SaveData();
		}
		else
		{
			// Read Gift Data
			int seed = UnityEngine.Random.Range( 0, 1000 );
			
			int i = 0;
			for( i = 0; i < m_AgentManager.TouristGiftTemplete.Gifts.Count - 1; i++ )
			{
				if( seed < m_AgentManager.TouristBonusRateList[i] )
				{
					break;
				}
			}
			
			// Drawing an item mall point gift past its cap rerolls by calling this handler again.
			if( m_AgentManager.TouristGiftTemplete.Gifts[i].Type == ENUM_VisitorGiftType.ENUM_VisitorGiftType_ItemmallPoint
			   && m_AgentManager.TouristGiftTemplete.MaxCount_IM <= Project2App.instance.roleSystem.GetRoleData().baseRoleData.visitorGift_IM )
			{
				// Item mall point limit reached, pick another gift.
				OnClickHappyIcon( clickedUIItem );
				return;
			}

			// Create Text
			m_ResourceCollectNumberText = (GameObject)UnityEngine.Object.Instantiate((UnityEngine.Object)(UnityEngine.Resources.Load("Prefabs/Tiles/ResourceCollectNumberText") as GameObject));
			m_ResourceCollectNumberText.transform.parent = transform;
			// This branch reads clickedUIItem, so it needs a real click. The number text sits at
			// the icon's parent position, at z -50.1.
			Vector3 tempPos = clickedUIItem.transform.parent.transform.localPosition;
			tempPos.z = -(50f + 0.1f);
			m_ResourceCollectNumberText.transform.localPosition = tempPos;
			m_ResourceCollectNumberText.SetActive( false );
			
			// Update Resource
			m_BonusType = m_AgentManager.TouristGiftTemplete.Gifts[i].Type;
			int count = m_AgentManager.TouristGiftTemplete.Gifts[i].Count;

			switch( m_BonusType )
			{
			case ENUM_VisitorGiftType.ENUM_VisitorGiftType_ItemmallPoint:
				m_ResourceCollectNumberText.SetActive( true );
				m_ResourceCollectNumberText.GetComponent<TextMeshPro>().text = String.Format( "{0:N0}", count );
				// The text rises 50 units over 1.2 seconds, then OnCollectNumberToDest destroys
				// it.
				m_ResourceCollectNumberText.transform.DOLocalMoveY( 50.0f, 1.2f, false ).SetRelative().OnComplete( OnCollectNumberToDest );
				BeginShowResourceAnimation( count );
				
				// The balance is read before any grant, and every effect spawned for this gift
				// carries it.
				m_TempResourceCount = Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint();
				break;
			case ENUM_VisitorGiftType.ENUM_VisitorGiftType_Gold:
				m_ResourceCollectNumberText.SetActive( true );
				m_ResourceCollectNumberText.GetComponent<TextMeshPro>().text = String.Format( "{0:N0}", count );
				m_ResourceCollectNumberText.transform.DOLocalMoveY( 50.0f, 1.2f, false ).SetRelative().OnComplete( OnCollectNumberToDest );
				BeginShowResourceAnimation( count );
				
				m_TempResourceCount = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold;
				Project2App.instance.roleSystem.AddGold( count, true );
				break;
			case ENUM_VisitorGiftType.ENUM_VisitorGiftType_SP:
				m_ResourceCollectNumberText.SetActive( true );
				m_ResourceCollectNumberText.GetComponent<TextMeshPro>().text = String.Format( "{0:N0}", count );
				m_ResourceCollectNumberText.transform.DOLocalMoveY( 50.0f, 1.2f, false ).SetRelative().OnComplete( OnCollectNumberToDest );
				BeginShowResourceAnimation( count );
				
				m_TempResourceCount = Project2App.instance.roleSystem.GetRoleData().baseRoleData.sp;
				Project2App.instance.roleSystem.AddSP( count, true );
				break;
			case ENUM_VisitorGiftType.ENUM_VisitorGiftType_EP_STR:
				GUIHUD.instance.AddPopMessage( ENUM_GiftType.ENUM_GiftType_EP_STR, -1, count ) ;
				break;
			case ENUM_VisitorGiftType.ENUM_VisitorGiftType_EP_AGI:
				GUIHUD.instance.AddPopMessage( ENUM_GiftType.ENUM_GiftType_EP_AGI, -1, count ) ;
				break;
			case ENUM_VisitorGiftType.ENUM_VisitorGiftType_EP_INT:
				GUIHUD.instance.AddPopMessage( ENUM_GiftType.ENUM_GiftType_EP_INT, -1, count ) ;
				break;
			case ENUM_VisitorGiftType.ENUM_VisitorGiftType_EP_ETC:
				GUIHUD.instance.AddPopMessage( ENUM_GiftType.ENUM_GiftType_EP_ETC, -1, count ) ;
				break;
			}
			
			// Save Gift Count.
			S_VisitorGift_Tmp giftData = GameDataDB.VisitorGiftDB.GetData( Project2App.instance.roleSystem.GetRoleData().GetCastleLv() );
			// Without gift data for the castle level, it returns before recording the gift, after
			// resources were already added above.
			if( giftData == null )
			{
				return;
			}

			// Records gift index i, raises the total counter, and raises the item mall counter
			// only for item mall point gifts.
			JsonSlot_Farm.GetVisitorGift( Project2App.instance.roleSystem.GetRoleData().GetCastleLv(), i );
			
			int roleDBID = Project2App.instance.roleSystem.GetRoleData().roleDBID;
			int visitorGift_Total = Project2App.instance.roleSystem.GetRoleData().baseRoleData.visitorGift_Total + 1;
			Project2App.instance.roleSystem.UpdateRoleVisitorGift_Total( roleDBID, visitorGift_Total );
			
			if( giftData.Gifts[i].Type == ENUM_VisitorGiftType.ENUM_VisitorGiftType_ItemmallPoint )
			{
				int visitorGift_IM = Project2App.instance.roleSystem.GetRoleData().baseRoleData.visitorGift_IM + 1;
				Project2App.instance.roleSystem.UpdateRoleVisitorGift_IM( roleDBID, visitorGift_IM );
			}
			
			m_State = ENUM_TouristState.ENUM_TouristState_None;
			m_HappyIcon.SetActive( false );
		}
	}

	void OnCollectNumberToDest()
	{
		UnityEngine.Object.Destroy( m_ResourceCollectNumberText );
	}
	
	/// <summary>
	/// Works out how many flying icons to spawn. Item mall points spawn one per point; other types
	/// spawn (log8 income)² / 1.5, truncated, and the result is clamped to 1 to 100. Example: 4096
	/// gold gives 4² / 1.5 = 10.67, so 10 icons; 1 gold gives 0, clamped to 1.
	/// </summary>
	void BeginShowResourceAnimation( Int32 income )
	{
		if( income <= 0 )
			return;
		
		Int32 maxNumber;
		if( m_BonusType == ENUM_VisitorGiftType.ENUM_VisitorGiftType_ItemmallPoint )
		{
			maxNumber = income;
		}
		else
		{
			maxNumber = (Int32)( Mathf.Log( (float)income, 8.0f ) * ( Mathf.Log( (float)income, 8.0f ) / 1.5f ) );
		}
		
		if( maxNumber <= 0 )
		{
			maxNumber = 1;
		}
		else if( maxNumber > 100 )
		{
			maxNumber = 100;
		}

		// The first icon spawns at once and is flagged first; the rest follow every 0.05 seconds.
		// Example: 10 icons means 9 invokes spread over 0.45 seconds.
		ShowResourceAnimation( true );
		for( Int32 i = 1 ; i < maxNumber ; i++ )
		{
			float delayTime = (float)( i * 0.05f );
			Invoke( "ShowResourceAnimation", delayTime );
		}
	}
	
	/// <summary>
	/// Parameterless overload so that Invoke, which calls by name without arguments, can spawn the
	/// icons after the first.
	/// </summary>
	void ShowResourceAnimation()
	{
		ShowResourceAnimation( false );
	}

	void ShowResourceAnimation( bool first )
	{
		GameObject effectPrefab = null;
		if( m_BonusType == ENUM_VisitorGiftType.ENUM_VisitorGiftType_Gold )
		{
			effectPrefab = ( UnityEngine.Resources.Load("Prefabs/Effect/Gold_PL") ) as GameObject;
		}
		else if( m_BonusType == ENUM_VisitorGiftType.ENUM_VisitorGiftType_SP )
		{
			effectPrefab = ( UnityEngine.Resources.Load("Prefabs/Effect/Soul_PL") ) as GameObject;
		}
		else if( m_BonusType == ENUM_VisitorGiftType.ENUM_VisitorGiftType_ItemmallPoint )
		{
			effectPrefab = ( UnityEngine.Resources.Load("Prefabs/Effect/Diamond_PL") ) as GameObject;
		}
		
		GameObject obj = (GameObject)UnityEngine.Object.Instantiate((UnityEngine.Object)effectPrefab);
		obj.transform.parent = transform;
		// At z -52 the effects sit in front of the number text at -50.1. Integer Range(-5, 5)
		// scatters them by -5 to 4 units.
		Vector3 position = new Vector3( m_ResourceCollectNumberText.transform.position.x, m_ResourceCollectNumberText.transform.position.y, -( 50.0f + 2.0f ) );
		position.x += UnityEngine.Random.Range( -5, 5 );
		position.y += UnityEngine.Random.Range( -5, 5 );
		obj.transform.position = position;
		ResourceIconAnimator actionScript = obj.GetComponent<ResourceIconAnimator>();
		
		if( m_BonusType == ENUM_VisitorGiftType.ENUM_VisitorGiftType_Gold )
		{
			actionScript.Init( GUIHUD.instance.GetGoldIconTransform(), 800.0f, true, ENUM_ResourceIconAnimateType.ENUM_ResourceIconAnimateType_1 , GUIHUD.instance.ShowGoldIconEffect, true );
		}
		else if( m_BonusType == ENUM_VisitorGiftType.ENUM_VisitorGiftType_SP )
		{
			actionScript.Init( GUIHUD.instance.GetSoulIconTransform(), 800.0f, true, ENUM_ResourceIconAnimateType.ENUM_ResourceIconAnimateType_1, GUIHUD.instance.ShowSPIconEffect, true );
		}
		else if( m_BonusType == ENUM_VisitorGiftType.ENUM_VisitorGiftType_ItemmallPoint )
		{
			actionScript.Init( GUIHUD.instance.GetItemMallIconTransform(), 800.0f, true, ENUM_ResourceIconAnimateType.ENUM_ResourceIconAnimateType_1, GUIHUD.instance.ShowItemMallIconEffect, true );
		}
		
		// Only the first icon gets BoolAttrib true, and each icon gets the pre-grant balance.
		actionScript.BoolAttrib = first;
		actionScript.IntAttrib = m_TempResourceCount;
		obj.SetActive( true );
	}

	void ShowHappyIcon()
	{
		// Unlike HappyShopping, this applies the item mall point cap in every game mode.
		if( !Project2App.instance.mapManager.IsDeployMode() )
		{
			m_HappyIcon.SetActive( true );
			
			if( Project2App.instance.roleSystem.GetRoleData().baseRoleData.visitorGift_IM >= m_AgentManager.TouristGiftTemplete.MaxCount_IM )
			{
				m_AdsFlag = false;
			}
			
			if( m_AdsFlag )
			{
				m_HappyIconSprite.SetSprite( "Icon_Ads" );
				m_AdsRewardText.gameObject.SetActive( true );
			}
			else
			{
				m_HappyIconSprite.SetSprite( "Icon_TouristBonusCollectable" );
				m_AdsRewardText.gameObject.SetActive( false );
			}
		}
	}
}
