/*
 * Runs one defense-side troop as a state machine held in m_State. After Init and InitPosition, the
 * troop walks to its deploy point. It then polls on repeating Invokes for attackers, or for allies
 * if it is an assist unit, moves to a target, charges and casts a skill, repeats its hits, and
 * schedules the next cast from its attack speed. Update only handles moving to a target; arrival
 * callbacks and animation frame events drive the other steps. Timers are Invokes named by string,
 * so Pause, OnDead and the target-loss handlers cancel them by name to break a chain. Buff
 * callbacks rescale the pending cast delay, and death records a replay key and spawns an energy
 * pickup.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class AIDefenseTroops : AITroops{

	/// <summary>
	/// Supplies the deploy tile: StartMoveToDeployPoint walks to deployPointX/deployPointY, and
	/// Seeking compares m_X/m_Y against them to decide whether to walk back.
	/// </summary>
	public DefenseTroops m_TroopsData{get; private set;}

	private GameObject m_LevelInfo;
	private tk2dSprite m_StarLevelIcon;
	private TMPro.TextMeshPro m_LevelText;

	/// <summary>
	/// Update, ReachDestination, AnimationEventHandler, CounterAttackDetermine and OnDead all
	/// branch on this value, so each Start method sets it before starting its work.
	/// </summary>
	public ENUM_DefenseTroopsState m_State{ get; protected set;}

	// 被玩家治療中的閃爍效果間隔
	private List<float> m_FlashIntervals;
	/// <summary>
	/// Position in m_FlashIntervals for the next Flash call; Init and Pause reset it to 0.
	/// </summary>
	private int m_FlashIntervalIndex;

	/// <summary>
	/// Binds this troop's citizen records by guid from the defense side's role data. If citizenData
	/// or tempCitizenData lacks the guid, it logs and returns before the base Init call, so the
	/// frame-event hookup, HP bar and level info below never run. SetCitizenAttr runs between the
	/// two lookups, so it has already run when the second lookup fails.
	/// </summary>
	public void Init(int guid, DefenseTroops defenseTroopsData, int troopsID)
	{
		m_Side = ENUM_SIDE.ENUM_SIDE_DEFENSE;
		m_TroopsData = defenseTroopsData;
		
		if(!Project2App.instance.combatManager.DefenseSideRoleData.citizenData.ContainsKey(guid))
		{
			m_CitizenData = null;
			Debug.LogError("m_CitizenData == null");
			return;
		}
		
		m_CitizenData = Project2App.instance.combatManager.DefenseSideRoleData.citizenData[guid];
		Project2App.instance.combatManager.DefenseSideRoleData.SetCitizenAttr(guid, true);
		
		if(!Project2App.instance.combatManager.DefenseSideRoleData.tempCitizenData.ContainsKey(guid))
		{
			m_TempCitizenData = null;
			Debug.LogError("m_TempCitizenData == null");
			return;
		}
		
		m_TempCitizenData = Project2App.instance.combatManager.DefenseSideRoleData.tempCitizenData[guid];
		// Routes frame events to AnimationEventHandler; without this subscription no "hit", "fire"
		// or "deadskill" event reaches this troop.
		GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered += AnimationEventHandler;
		
		// Hands the guid and template id to the base overload before the range collider, HP bar
		// and level info are configured below.
		Init(guid, troopsID);
		
		m_SelfRangeCollider.tag = "DefenseSideTroop";
		m_UIHPBar.transform.Find("Background/ProgressBarHighlight").gameObject.GetComponent<tk2dClippedSprite>().SetSprite("HPBar_Foreground_Enemy");
		
		// 血量、星級、等級資訊過場效果
		m_LevelInfo = Instantiate(Resources.Load("Prefabs/Agent/TroopsLevelInfo") as GameObject) as GameObject;
		m_LevelInfo.transform.parent = transform;
		// The label sits 55 units up plus the sprite height plus 10; a sprite 80 units tall puts
		// it at local y = 145.
		m_LevelInfo.transform.localPosition = new Vector3(0, 55 + m_Animator.Sprite.GetBounds().size.y + 10, 0);
		
		m_StarLevelIcon = m_LevelInfo.transform.Find("StarIcon").GetComponent<tk2dSprite>();
		// The sprite name comes from the star level, so StarLV 3 selects "Icon_Star3".
		m_StarLevelIcon.SetSprite("Icon_Star" + m_CitizenTemplete.StarLV.ToString());
		
		m_LevelText = m_LevelInfo.transform.Find("Level").GetComponent<TMPro.TextMeshPro>();
		// The TextMeshPro sub tag shrinks the prefix, so level 12 shows a small "Lv " followed by
		// 12.
		m_LevelText.text = "<sub>Lv </sub>" + m_CitizenData.normalLV.ToString();
		
		// 被玩家治療中的閃爍效果間隔
		m_FlashIntervals = new List<float>();
		// Flash consumes these twelve values in order. Even slots follow a bright frame and are
		// all 0.05, while odd slots follow a dark frame and shrink from 0.2 to 0.05, so the
		// blinking speeds up. The twelve values add to exactly 1.0 s, which matches Pause starting
		// Flash one second before DePause.
		m_FlashIntervals.Add(0.05f);
		m_FlashIntervals.Add(0.2f);
		m_FlashIntervals.Add(0.05f);
		m_FlashIntervals.Add(0.15f);
		m_FlashIntervals.Add(0.05f);
		m_FlashIntervals.Add(0.15f);
		m_FlashIntervals.Add(0.05f);
		m_FlashIntervals.Add(0.1f);
		m_FlashIntervals.Add(0.05f);
		m_FlashIntervals.Add(0.05f);
		m_FlashIntervals.Add(0.05f);
		m_FlashIntervals.Add(0.05f);
		m_FlashIntervalIndex = 0;

		Debug.Log("初始防守方兵員 - guid: " + guid + ", 樣版編號: " + m_CitizenTemplete.GUID + ", 職業名稱: " + m_CitizenTemplete.VocName_CH);

	}
	
	/// <summary>
	/// Declared without override, so it only runs when called through an AIDefenseTroops reference.
	/// It stops if the base placement fails. On success it shows the debug range colliders when
	/// enabled, idles facing south-east and starts the walk to the deploy point.
	/// </summary>
	public bool InitPosition(int x, int y)
	{
		if(!base.InitPosition(x, y))
		{
			return false;
		}
		
		if(Project2App.instance.combatManager.m_ShowDebugGraphic)
		{
			m_SeekRangeCollider.renderer.enabled = true;
			// Tints the attack range red so it can be told apart from the seek range when both are
			// drawn.
			m_AttackRangeCollider.GetComponent<tk2dSprite>().color = new Color(1, 0, 0, 1);
			m_AttackRangeCollider.renderer.enabled = true;
		}
		
		PlayAnimation(eDirection.DIR_SE, "Idle");
		StartMoveToDeployPoint ();
		
		return true;
	}
	
	/// <summary>
	/// Only the move-to-target state does work each frame. Non-assist troops drop a target that is
	/// null, dead or invisible and resume seeking. Assist troops, whose targets come from their own
	/// side, check only null or dead and go back to partner search. In range, the tween and any
	/// pending BeginMove are killed before attacking. Out of range, the troop re-paths only when
	/// m_Idle, so a troop already moving is not restarted every frame.
	/// </summary>
	private void Update()
	{
		switch(m_State)
		{
		case ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_MoveToTargetTroops:
			if(m_AIType != ENUM_AIType.ENUM_AIType_Assist)
			{
				if(m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0 || m_TargetTroops.Invisible)
				{
					m_TargetTroops = null;
					StartSeeking();
					return;
				}
			}
			else
			{
				if(m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0)
				{
					StartSeekingPartner();
					return;
				}
			}

			if(IsTargetInAttackRange())
			{
				transform.DOKill(false);
				CancelInvoke("BeginMove");
				BeforeAttackTargetTroops();
			}
			else
			{
				if(m_Idle)
				{
					StartMoveToTargetTroops(m_TargetTroops);
				}
			}
			break;
		}
	}
	
	/// <summary>
	/// For "hit", the last two characters of the clip name are stripped, so a clip named
	/// "Skill1-xx" yields "Skill1-", which HitTargetTroops maps to a skill. Hits also count while
	/// walking to the deploy point, but "fire" only counts while attacking. "deadskill" runs
	/// regardless of state.
	/// </summary>
	private void AnimationEventHandler(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNum) 
	{
		switch(clip.GetFrame(frameNum).eventInfo)
		{
		case "hit":
			if(m_State == ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_AttackTargetTroops || m_State == ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_MoveToDeployPoint)
			{
				HitTargetTroops(clip.name.Substring(0,clip.name.Length - 2));
			}
			break;
		case "fire":
			if(m_State == ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_AttackTargetTroops)
			{
				FireProjectile(false);
			}
			break;
		case "deadskill":
			DoDeadSkillAttack();
			break;
		}
	}

	/// <summary>
	/// Picks the search mode by AI type: assist troops look for allies, all others look for
	/// attackers.
	/// </summary>
	public void BeginCombat()
	{
		if(m_AIType != ENUM_AIType.ENUM_AIType_Assist)
		{
			StartSeeking();
		}
		else
		{
			StartSeekingPartner();
		}
	}

	/// <summary>
	/// The state is set before the speed check, so a troop with moveSpeed 0 or less stays in
	/// MoveToDeployPoint without moving or polling. Non-assist troops poll Seeking every 0.05 s
	/// while walking so they can break off toward an attacker. Cancelling first keeps repeated
	/// calls from stacking polls. Assist troops walk without polling.
	/// </summary>
	private void StartMoveToDeployPoint()
	{
		m_State = ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_MoveToDeployPoint;

		if(m_TempCitizenData.citizenAttr.final.moveSpeed > 0)
		{
			Goto(Project2App.instance.combatManager.GetCombatTile(m_X, m_Y), Project2App.instance.combatManager.GetCombatTile(m_TroopsData.deployPointX, m_TroopsData.deployPointY));
				
			if(m_AIType != ENUM_AIType.ENUM_AIType_Assist)
			{
				CancelInvoke("Seeking");
				InvokeRepeating("Seeking", 0.0001f, 0.05f);
			}
		}
	}

	/// <summary>
	/// Sets the state before the base move so that Update and ReachDestination treat the coming
	/// movement as a chase.
	/// </summary>
	protected void StartMoveToTargetTroops(AITroops targetTroops)
	{
		m_State = ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_MoveToTargetTroops;
		base.StartMoveToTargetTroops(targetTroops);
	}

	/// <summary>
	/// On reaching the deploy point, the troop faces along its last path step. It resumes searching
	/// only while the combat is battling, replaying or opening, and otherwise stays idle there. On
	/// reaching a chased target, it re-issues the move toward the target's current spot; Update
	/// switches to attacking once the target is in range.
	/// </summary>
	protected override void ReachDestination()
	{
		switch(m_State)
		{
		case ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_MoveToDeployPoint:
			// Reads the second-to-last path node, so it needs at least two nodes; StartSeeking
			// guards the same read with a Count < 2 check.
			PlayAnimation(m_PathNodes[m_PathNodes.Count - 2].dir, "Idle");
				
			if(Project2App.instance.combatManager.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_Battling
			   || Project2App.instance.combatManager.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_Replaying
			   || Project2App.instance.combatManager.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_OpenningBattle)
			{
				if(m_AIType != ENUM_AIType.ENUM_AIType_Assist)
				{
					StartSeeking();
				}
				else
				{
					StartSeekingPartner ();
				}
			}
			break;
		case ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_MoveToTargetTroops:
			StartMoveToTargetTroops(m_TargetTroops);
			break;
		}
	}

	/// <summary>
	/// Dead or paused troops ignore this call, so a late callback cannot restart seeking after
	/// death or during a pause. Otherwise it restarts the 0.05 s Seeking poll, cancelling first to
	/// avoid duplicates. It idles facing the last path direction, or south-east when there are
	/// fewer than two path nodes.
	/// </summary>
	private void StartSeeking()
	{
		if(m_State == ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_Dead || m_State == ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_Pause)
		{
			return;
		}

		m_State = ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_Seeking;
		CancelInvoke("Seeking");
		InvokeRepeating("Seeking", 0.0001f, 0.05f);
		
		if(m_PathNodes.Count < 2)
		{
			PlayAnimation(eDirection.DIR_SE, "Idle");
		}
		else
		{
			PlayAnimation(m_PathNodes[m_PathNodes.Count - 2].dir, "Idle");
		}
	}

	/// <summary>
	/// Scans the offense troops in list order and takes the first that qualifies, not the nearest.
	/// A candidate must be alive, visible and rendered. If this troop's FlyTarget is 0, an air unit
	/// also qualifies only while polymorphed. If the candidate is in seek range and IsEnemyToFar is
	/// false, the troop chases it. If IsEnemyToFar is true but the candidate is already in attack
	/// range, the troop attacks in place without moving.
	/// </summary>
	private void Seeking()
	{
		bool Found = false;

		// 是否找到可攻擊的目標
		List<OffenseTroops> targetTroops = Project2App.instance.combatManager.GetOffenseTroops();
		if(targetTroops != null)
		{
			for(int n = 0; n < targetTroops.Count; n++)
			{
				if(targetTroops[n].gameObject != null)
				{
					AIOffenseTroops aiOffenseTroops = targetTroops[n].gameObject.GetComponent<AIOffenseTroops>();
					
					if(aiOffenseTroops.m_TempCitizenData.hp > 0 && !aiOffenseTroops.Invisible && targetTroops[n].gameObject.renderer.enabled)
					{
						bool canBeSeek = true;
						// 如果從可攻擊目標是否是飛行兵種
						if(m_CitizenTemplete.FlyTarget == 0)
						{
							if(aiOffenseTroops.m_CitizenTemplete.FormType == ENUM_FormType.ENUM_FormType_Air)
							{
								//如果對方被變身成其他形態，則當成是地面兵種
								if(aiOffenseTroops.m_State != ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_Polymorph)
								{
									canBeSeek = false;
								}
							}
						}
							
						if(canBeSeek)
						{
							if(IsTargetInSeekRange(aiOffenseTroops))
							{
								if(!IsEnemyToFar(aiOffenseTroops))
								{
									transform.DOKill(false);
									CancelInvoke("Seeking");
									StartMoveToTargetTroops(aiOffenseTroops);
									Found = true;
									break;
								}
								else
								{
									if(IsTargetInAttackRange(aiOffenseTroops))
									{
										transform.DOKill(false);
										CancelInvoke("Seeking");
										m_TargetTroops = aiOffenseTroops;
										BeforeAttackTargetTroops();
										Found = true;
										break;
									}
								}
							}
						}
					}
				}
			}
		}

		// If nothing qualified and the troop has left its deploy tile, it walks back, unless that
		// walk is already under way; restarting it would reset its path every 0.05 s poll.
		if(!Found)
		{
			if(m_X != m_TroopsData.deployPointX || m_Y != m_TroopsData.deployPointY)
			{
				if(m_State != ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_MoveToDeployPoint)
				{
					StartMoveToDeployPoint();
				}
			}
		}
	}
	
	/// <summary>
	/// Re-checks the target with the same rules as Update, since it may have died while the troop
	/// closed in. It sets the attack state before the base call and StartCastSkill, so frame events
	/// raised during the cast are accepted as attack hits.
	/// </summary>
	protected override void BeforeAttackTargetTroops()
	{
		if(m_AIType == ENUM_AIType.ENUM_AIType_Assist)
		{
			if(m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0)
			{
				m_TargetTroops = null;
				StartSeekingPartner();
				return;
			}
		}
		else
		{
			if(m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0 || m_TargetTroops.Invisible)
			{
				m_TargetTroops = null;
				StartSeeking();
				return;
			}
		}

		m_State = ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_AttackTargetTroops;

		base.BeforeAttackTargetTroops();
		
		StartCastSkill();
	}

	/// <summary>
	/// Entry point of the cast loop, which EndAttackTargetTroops re-enters through Invoke. Assist
	/// troops first re-pick the ally in seek range with the lowest HP rate, then chase it if it is
	/// out of range. The skill id comes from DetermineAttackSkill and the skill record from
	/// SkillDB. A missing record logs and returns with no Invoke scheduled, so the loop stops
	/// there.
	/// </summary>
	protected void StartCastSkill()
	{
		if(m_AIType == ENUM_AIType.ENUM_AIType_Assist)
		{
			SeekingBeAssistPartner(false);
			
			if(m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0)
			{
				StartSeekingPartner();
				return;
			}
			
			if(!IsTargetInAttackRange())
			{
				StartMoveToTargetTroops(m_TargetTroops);
				return;
			}
		}
		else
		{
			if(m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0 || m_TargetTroops.Invisible)
			{
				m_TargetTroops = null;
				StartSeeking();
				return;
			}
		}

		int skillID = DetermineAttackSkill(ENUM_AttackerType.ENUM_AttackerType_Citizen);
		m_SkillCurrent = GameDataDB.SkillDB.GetData(skillID);
		if(m_SkillCurrent == null)
		{
			Debug.LogError("m_SkillCurrent  == null");
			return;
		}
			
		// 處理以我方優先的輔助兵種
		if(m_AIType != ENUM_AIType.ENUM_AIType_Assist)
		{
			// Touch_Target values as this class handles them: 3 damages the target, 1 heals the
			// lowest-HP ally, 0 heals self, 4 makes self invisible, and 2 only plays an effect on
			// self. For 1, 0 and 4, non-assist troops save their enemy in m_LastTargetTroops
			// before retargeting, and HitTargetTroops restores it after the effect.
			if(m_SkillCurrent.Touch_Target == 1 || m_SkillCurrent.Touch_Target == 0 || m_SkillCurrent.Touch_Target == 4)
			{
				m_LastTargetTroops = m_TargetTroops;

				if(m_SkillCurrent.Touch_Target == 1)
				{
					m_TargetTroops = FindLowestHPTroops();
				}
				else if(m_SkillCurrent.Touch_Target == 0 || m_SkillCurrent.Touch_Target == 4)
				{
					m_TargetTroops = this;
				}
			}
		}
		else
		{
			if(m_AIType == ENUM_AIType.ENUM_AIType_Assist)
			{
				// A partner at full HP ends this round. EndAttackTargetTroops runs while that
				// partner is still the target, so it schedules the next StartCastSkill.
				// SeekingBeAssistPartner(true) may then swap in a damaged ally of another AI type.
				// Returning here skips the Invoke below.
				if(m_TargetTroops.m_TempCitizenData.hp >= m_TargetTroops.m_TempCitizenData.citizenAttr.final.maxHP)
				{
					EndAttackTargetTroops();
					
					SeekingBeAssistPartner(true);
					return;
				}
			}
		}

		// Spell_DelayTime is in milliseconds. A value of 500 shows the charge animation and effect
		// and fires StartAttackTargetTroops 0.5 s later. A value of 0 skips the charge visuals and
		// passes a zero delay.
		if(m_SkillCurrent.Spell_DelayTime > 0)
		{
			PlayAnimation(AngleBetweenTargetTroops(), "Charge");
			PlayChargeEffect();
		}
		Invoke("StartAttackTargetTroops", m_SkillCurrent.Spell_DelayTime / 1000f); 
	}
	
	/// <summary>
	/// Re-checks the target after the charge delay, because it may have died or turned invisible
	/// during the wait.
	/// </summary>
	private void StartAttackTargetTroops()
	{
		if(m_AIType == ENUM_AIType.ENUM_AIType_Assist)
		{
			if(m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0)
			{
				m_TargetTroops = null;
				StartSeekingPartner();
				return;
			}
		}
		else
		{
			if(m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0 || m_TargetTroops.Invisible)
			{
				m_TargetTroops = null;
				StartSeeking();
				return;
			}
		}

		DoAttackTargetTroops();
	}

	/// <summary>
	/// Each call plays one attack through the base class; damage lands later, on the clip's frame
	/// event. The call is counted, and after Touch_AttackCount calls the round ends. Otherwise the
	/// method re-invokes itself after Touch_AttackDelay ms. With count 3 and delay 400, attacks
	/// start at 0, 0.4 and 0.8 s. A null target resets the count and ends the round.
	/// </summary>
	protected void DoAttackTargetTroops()
	{
		if(m_TargetTroops == null)
		{
			m_RepeatAttackCount = 0;
			EndAttackTargetTroops();
			return;
		}

		// 此兵種進行攻擊(圖片要有frame event通知後才會呼叫OnStartHitTargetTroop)
		base.DoAttackTargetTroops();
		
		m_RepeatAttackCount++;
		
		// 已經攻擊了n此
		if(m_RepeatAttackCount >= m_SkillCurrent.Touch_AttackCount)
		{
			m_RepeatAttackCount = 0;
			EndAttackTargetTroops();
		}
		else
		{
			Invoke("DoAttackTargetTroops", m_SkillCurrent.Touch_AttackDelay / 1000f);
		}
	}

	/// <summary>
	/// m_AttackCounter counts finished rounds and rises even when the target is gone. A
	/// Touch_Target 3 skill whose target has left range chases it. Otherwise the next cast waits
	/// delay × count / 1000 scaled by 100 / attackSpeed: a delay of 400 with count 3 gives 1.2 s,
	/// and speed 120 cuts that to 1.0 s. An attackSpeed of 0 or less leaves it unscaled. The time
	/// and interval are stored for ReCalculateAttackInvokeTime.
	/// </summary>
	private void EndAttackTargetTroops()
	{
		m_AttackCounter++;
		
		if(m_TargetTroops == null)
		{
			return;
		}

		if(!IsTargetInAttackRange() && m_SkillCurrent.Touch_Target == 3)
		{
			StartMoveToTargetTroops(m_TargetTroops);
		}
		else
		{
			float time;
			if(m_TempCitizenData.citizenAttr.final.attackSpeed > 0)
			{
				time = m_SkillCurrent.Touch_AttackDelay * m_SkillCurrent.Touch_AttackCount / 1000f* (100f / (float)m_TempCitizenData.citizenAttr.final.attackSpeed);
			}
			else
			{
				time = m_SkillCurrent.Touch_AttackDelay * m_SkillCurrent.Touch_AttackCount / 1000f;
			}

			// Buff/Debuff改變攻速，造成投射數減少的問題修正
			CancelInvoke("StartCastSkill");
			Invoke("StartCastSkill", time);
			m_lastAttackTime = Time.time;
			m_lastAttackTimeInterval = time;
		}
	}
	
	/// <summary>
	/// Maps the clip prefix to a skill: "Attack-" to the normal skill, "Skill1-" to the probability
	/// skill, "Skill2-" to the HP skill. It does nothing when the target is dead, or when there is
	/// no target and the skill is not an ally heal (1). RangeAttack runs before the main effect
	/// because it compares every candidate against m_TargetTroops.gameObject, and the main BeAttack
	/// may delete that object.
	/// </summary>
	private void HitTargetTroops(string clipName)
	{
		S_Skill_Tmp skillTemplete = null;

		switch(clipName)
		{
		case "Attack-":
			skillTemplete = m_SkillNormal;
			break;
			
		case "Skill1-":
			skillTemplete = m_SkillProbability;
			break;
			
		case "Skill2-":
			skillTemplete = m_SkillHP;
			break;
		}

		if(m_TargetTroops == null)
		{
			if(skillTemplete.Touch_Target != 1)
			{
				return;
			}
		}
		else
		{
			if(m_TargetTroops.m_TempCitizenData.hp <= 0)
			{
				return;
			}
		}
		
		// 掃射攻擊
		if(m_TargetTroops != null)
		{
			RangeAttack(skillTemplete);
		}

		// 造成傷害
		if(skillTemplete.Touch_Target == 3)
		{
			// 可能會在此方法中自己的物件刪除
			m_TargetTroops.PlayTouchEffect(skillTemplete.GUID);
			// A true result is treated as the target being finished. The pending cast is
			// cancelled, the target is cleared and seeking resumes at once.
			if(m_TargetTroops.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID, false, 1f))
			{
				CancelInvoke("StartCastSkill");
				m_TargetTroops = null;
				StartSeeking();
			}
		}
		else if(skillTemplete.Touch_Target == 1)
		{
			
			if(m_TargetTroops == null)
			{
				m_LastTargetTroops = m_TargetTroops;
				m_TargetTroops = FindLowestHPTroops();
			}

			// The lowest-HP ally is picked again at hit time, so the heal goes to whoever is
			// lowest at that moment. Afterwards m_TargetTroops reverts to m_LastTargetTroops. For
			// non-assist troops that is the enemy saved in StartCastSkill; for assist troops it is
			// the ally just stored.
			if(m_TargetTroops != null)
			{
				if(m_TargetTroops.m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
				{
					if(m_AIType == ENUM_AIType.ENUM_AIType_Assist)
					{
						m_LastTargetTroops = m_TargetTroops;
					}
					m_TargetTroops = FindLowestHPTroops();
				}
				
				if(m_TargetTroops != null)
				{
					// 可能會在此方法中自己的物件刪除
					m_TargetTroops.PlayTouchEffect(skillTemplete.GUID);
					m_TargetTroops.BeHeal(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID, false);
				}

				m_TargetTroops = m_LastTargetTroops;
			}
		}
		// 治療自身或我隱形
		else if(skillTemplete.Touch_Target == 0 
		        || skillTemplete.Touch_Target == 4)
		{
			
			if(m_TargetTroops == null)
			{
				m_LastTargetTroops = m_TargetTroops;
				m_TargetTroops = this;
			}

			// Same pattern for self effects: an own-side target is swapped for this troop,
			// Touch_Target 0 heals it and 4 sets it invisible, and then the saved target is
			// restored.
			if(m_TargetTroops != null)
			{
				if(m_TargetTroops.m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
				{
					m_LastTargetTroops = m_TargetTroops;
					m_TargetTroops = this;
				}
				
				if(m_TargetTroops != null)
				{
					// 可能會在此方法中自己的物件刪除
					m_TargetTroops.PlayTouchEffect(skillTemplete.GUID);
					
					if(skillTemplete.Touch_Target == 0)
					{
						m_TargetTroops.BeHeal(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID, false);
					}
					else if(skillTemplete.Touch_Target == 4)
					{
						m_TargetTroops.SetInvisible(true);
					}
				}

				m_TargetTroops = m_LastTargetTroops;
			}
		}
		// 自爆(自爆時做特效，不扣血，必殺技受此影響)
		else if(skillTemplete.Touch_Target == 2)
		{
			PlayTouchEffect(skillTemplete.GUID);
		}
	}
	
	/// <summary>
	/// Called when a projectile from this troop finishes its target; it drops the pending cast and
	/// starts a new search.
	/// </summary>
	public void OnProjectileKillTargetTroops()
	{
		CancelInvoke("StartCastSkill");
		m_TargetTroops = null;
		StartSeeking();
	}

	/// <summary>
	/// Runs only when Touch_Angle is in (0, 360]. The attack collider is scaled to Touch_Range / 8,
	/// so a range of 160 gives scale 20, and the IsTargetInAttackRange checks inside the loop run
	/// against the skill's reach. Heals (1, 0) scan this side and other skills scan the offense
	/// troops. The main target is skipped, and each candidate must be active, rendered and accepted
	/// by CheckSkillEffectCitizen. Touch_Target 4 affects no one here.
	/// </summary>
	private void RangeAttack(S_Skill_Tmp skillTemplete)
	{
		if(skillTemplete.Touch_Angle > 0 && skillTemplete.Touch_Angle <= 360)
		{
			Vector3 originalScale = m_AttackRangeCollider.transform.localScale;
			m_AttackRangeCollider.transform.localScale = new Vector3(skillTemplete.Touch_Range / 8f, skillTemplete.Touch_Range / 8f, 1);
			
			// Heals (Touch_Target 1 and 0) go over the unit's own side, other skills over the attackers.
			List<Troops> aliveTargetTroops = (skillTemplete.Touch_Target == 1 || skillTemplete.Touch_Target == 0) ? Project2App.instance.combatManager.GetDefenseTroops().ConvertAll<Troops>(t => t) : Project2App.instance.combatManager.GetOffenseTroops().ConvertAll<Troops>(t => t);
			for(int n = 0; n < aliveTargetTroops.Count; n++)
			{
				if(aliveTargetTroops[n].gameObject != null 
				   && aliveTargetTroops[n].gameObject != m_TargetTroops.gameObject 
				   && aliveTargetTroops[n].gameObject.activeInHierarchy 
				   && aliveTargetTroops[n].gameObject.renderer.enabled)
				{
					AITroops aiTroops = aliveTargetTroops[n].gameObject.GetComponent<AITroops>();
					if(AITroops.CheckSkillEffectCitizen(skillTemplete, aiTroops.m_CitizenTemplete))
					{
						if(IsTargetInAttackRange(aiTroops))
						{
							if(skillTemplete.Touch_Angle == 360)
							{
								if(skillTemplete.Touch_Target == 3 && aliveTargetTroops[n].gameObject != m_TargetTroops.gameObject)
								{
									// 掃射攻擊時，推到主目標可能會被刪除
									aiTroops.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID, true, 1);
								}
								else if(skillTemplete.Touch_Target == 1 || skillTemplete.Touch_Target == 0)
								{
									if(aliveTargetTroops[n].gameObject != m_TargetTroops.gameObject)
									{
										// 掃射治療時，推到主目標可能會被刪除
										aiTroops.BeHeal(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID, true);
									}
								}
								else if(skillTemplete.Touch_Target == 2)
								{
									// 自爆時做特效，不扣血，必殺技受此影響
									aiTroops.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID, true, 1);
								}
							}
							else
							{
								// For cones below 360, a candidate counts when its angle from the
								// main target is under half of Touch_Angle; a 90-degree skill
								// accepts angles under 45.
								float ang = AngleBetweenMainAndSecondTarget(m_TargetTroops.gameObject, 55, aliveTargetTroops[n].gameObject, 55);
								if(ang < skillTemplete.Touch_Angle / 2f)
								{
									if(skillTemplete.Touch_Target == 3 && aliveTargetTroops[n].gameObject != m_TargetTroops.gameObject)
									{
										// 掃射攻擊時，推到主目標可能會被刪除
										aiTroops.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID, true, 1);
									}
									else if(skillTemplete.Touch_Target == 1 || skillTemplete.Touch_Target == 0)
									{
										if(aliveTargetTroops[n].gameObject != m_TargetTroops.gameObject)
										{
											// 掃射治療時，推到主目標可能會被刪除
											aiTroops.BeHeal(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID, true);
										}
									}
									else if(skillTemplete.Touch_Target == 2)
									{
										// 自爆時做特效，不扣血，必殺技受此影響
										aiTroops.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID, true, 1);
									}
								}
							}
						}
					}
				}
			}
			
			// Restores the collider so normal range checks use the unit's own attack range again.
			m_AttackRangeCollider.transform.localScale = originalScale;
		}
	}
	
	// 自爆殺死已找到的目標
	private void DoDeadSkillAttack()
	{
		// This troop is set as the main target so RangeAttack has a non-null centre to measure
		// angles from and skips this troop in its sweep. The sweep then uses the HP skill.
		m_TargetTroops = this;
		PlayTouchEffect(m_SkillHP.GUID);
		RangeAttack(m_SkillHP);
	}

	/// <summary>
	/// Clears the target and polls SeekingPartner every 0.1 s, cancelling first so polls do not
	/// stack. The animator is stopped before the idle pose is played.
	/// </summary>
	private void StartSeekingPartner()
	{
		m_TargetTroops = null;
		m_State = ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_SeekingPartner;
		CancelInvoke("SeekingPartner");
		InvokeRepeating("SeekingPartner", 0.0001f, 0.1f);
		
		m_Animator.Stop();
		if(m_PathNodes.Count < 2)
		{
			PlayAnimation(eDirection.DIR_SE, "Idle");
		}
		else
		{
			PlayAnimation(m_PathNodes[m_PathNodes.Count - 2].dir, "Idle");
		}
	}

	// 找自己隊伍尋找不同攻擊性質的夥伴
	private void SeekingPartner()
	{
		// Picks the nearest living ally whose AI type differs from this troop's; on a tie the
		// earlier one in the list wins. The start value 999999 acts as infinity. When none is
		// found the poll keeps running; when one is found the poll stops and the troop moves to
		// that ally.
		AIDefenseTroops aiDefenseTroops = null;
		float minDistance = 999999f;
		List<DefenseTroops> defenseTroops = Project2App.instance.combatManager.GetDefenseTroops();
		for(int n = 0; n < defenseTroops.Count; n++)
		{
			if(defenseTroops[n].gameObject != null)
			{
				AIDefenseTroops targetDefense = defenseTroops[n].gameObject.GetComponent<AIDefenseTroops>();
				
				if(targetDefense != this)
				{
					if(targetDefense.m_TempCitizenData.hp > 0)
					{
						if(targetDefense.m_AIType != this.m_AIType)
						{
							float distance = Vector3.Distance(transform.position, targetDefense.transform.position);
							if(distance < minDistance)
							{
								minDistance = distance;
								aiDefenseTroops = targetDefense;
							}
						}
					}
				}
			}
		}
		
		if(aiDefenseTroops != null)
		{
			transform.DOKill(false);
			CancelInvoke("SeekingPartner");
			StartMoveToTargetTroops(aiDefenseTroops);
		}
	}
	
	// 找自己隊伍正需要補血或增益的輔助夥伴
	private AIDefenseTroops SeekingBeAssistPartner(bool isExcludeAssist)
	{
		// Picks the ally in seek range with the lowest hp / maxHP. Starting at 1 means only allies
		// below full HP qualify; an ally at 300/400 = 0.75 beats one at 0.9. isExcludeAssist also
		// skips allies that share this troop's AI type. When no ally qualifies, the target stays
		// as it was and null is returned.
		AIDefenseTroops aiDefenseTroops = null;
		
		float minHPRate = 1f;
		
		List<DefenseTroops> defenseTroops = Project2App.instance.combatManager.GetDefenseTroops();
		for(int n = 0; n < defenseTroops.Count; n++)
		{
			if(defenseTroops[n].gameObject != null)
			{
				AIDefenseTroops targetDefense = defenseTroops[n].gameObject.GetComponent<AIDefenseTroops>();
				
				if(targetDefense != this)
				{
					if(targetDefense.m_TempCitizenData.hp > 0)
					{
						if(isExcludeAssist)
						{
							if(targetDefense.m_AIType != this.m_AIType)
							{
								if(IsTargetInSeekRange(targetDefense))
								{
									float hpRate = targetDefense.m_TempCitizenData.hp / (float)targetDefense.m_TempCitizenData.citizenAttr.final.maxHP;
									if(hpRate < minHPRate)
									{
										minHPRate = hpRate;
										aiDefenseTroops = targetDefense;
									}
								}
							}
						}
						else
						{
							if(IsTargetInSeekRange(targetDefense))
							{
								float hpRate = targetDefense.m_TempCitizenData.hp / (float)targetDefense.m_TempCitizenData.citizenAttr.final.maxHP;
								if(hpRate < minHPRate)
								{
									minHPRate = hpRate;
									aiDefenseTroops = targetDefense;
								}
							}
						}
					}
				}
			}
		}
		
		if(aiDefenseTroops != null)
		{
			transform.DOKill(false);
			m_TargetTroops = aiDefenseTroops;
		}

		return aiDefenseTroops;
	}

	/// <summary>
	/// Ignores hits from the enemy this troop is already targeting. Other hits are passed on for a
	/// counter-attack check, with -1 meaning no partner is involved.
	/// </summary>
	protected override void OnBeAttack(ENUM_AttackerType attackerType, int attackerGuid, int skillID)
	{
		if(attackerType == ENUM_AttackerType.ENUM_AttackerType_Player)
		{
			if(m_TargetTroops!= null && attackerGuid == m_TargetTroops.m_GUID)
			{
				return;
			}
		}

		// 看敵人進入
		CounterAttackDetermine(attackerType, attackerGuid, -1);
	}

	/// <summary>
	/// Outside replay mode, the death is logged as seconds since combat start. Every Invoke is
	/// cancelled, including Flash, DePause and the cast chain, and the sprite turns half
	/// transparent. The death animation faces the target only when this troop was attacking another
	/// troop. A paused troop resumes its animator first so the animation can play.
	/// </summary>
	protected override void OnDead(ENUM_AttackerType attackerType, int attackerGUID, int skillID)
	{
		if(!Project2App.instance.combatManager.IsReplayMode)
		{
			ReplayKeyData replayKeyData = new ReplayKeyData();
			replayKeyData.time = Time.time - Project2App.instance.combatManager.GetCombatData().combatStartTime;
			replayKeyData.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_DefenseTroopDead;
			replayKeyData.guid = m_GUID;
			
			Project2App.instance.combatManager.AddReplayKeyData(replayKeyData);
		}

		transform.DOKill(false);
		CancelInvoke();
		Stop();
		
		m_Sprite.color = new Color(1f, 1f, 1f, 0.5f);
	
		if(m_State == ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_AttackTargetTroops)
		{
			if(m_TargetTroops == null || m_TargetTroops == this)
			{
				PlayAnimation("Dead");
			}
			else
			{
				PlayAnimation(AngleBetweenTargetTroops(), "Dead");
			}
		}
		else if(m_State == ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_Pause)
		{
			m_Animator.Resume();
			PlayAnimation("Dead");
		}
		else
		{
			PlayAnimation("Dead");
		}

		// Dead is set after the animation choice, which reads the previous state, and before
		// OnDefenseTroopsDead, so StartSeeking ignores any call that arrives later.
		m_State = ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_Dead;
		BeginShowEnergyAnimation();
		
		Project2App.instance.combatManager.OnDefenseTroopsDead(m_GUID);
		
		HideHPBar();
		Invoke("Destroy", 3); // 死亡畫面在此等待
	}
	
	/// <summary>
	/// duration is in seconds. The method freezes tweens and animation, drops the target, cancels
	/// each named timer and darkens the sprite. Flash starts one second before the end; with
	/// intervals adding to 1.0 s, the blinking finishes just as DePause runs.
	/// </summary>
	public void Pause(float duration)
	{
		m_Pause = true;
		// DOPause sets the paused state, so repeated Pause calls keep the tweens paused until
		// DePause plays them again.
		transform.DOPause();
		m_Animator.Pause();
		m_State = ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_Pause;
		m_TargetTroops = null;
		CancelInvoke("StartCastSkill");
		CancelInvoke("StartAttackTargetTroops");
		CancelInvoke("DoAttackTargetTroops");
		CancelInvoke("Seeking");
		CancelInvoke("BeginMove");
		CancelInvoke("RecallSpriteColorAfterHit");
		CancelInvoke("DePause");
		CancelInvoke("Flash");
		
		m_Sprite.color = new Color(0.25f, 0.25f, 0.25f, 1f);
		m_FlashIntervalIndex = 0;
		Invoke("Flash", duration - 1f);
		Invoke("DePause", duration);
	}
	
	/// <summary>
	/// The state is set to Seeking before StartSeeking is called because StartSeeking rejects the
	/// Pause state. Assist troops also restart through StartSeeking here. UpdateSpriteColor then
	/// replaces the dark pause tint.
	/// </summary>
	public void DePause()
	{
		m_Pause = false;
		transform.DOPlay();
		m_Animator.Resume();
		m_State = ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_Seeking;
		StartSeeking ();
		UpdateSpriteColor();
	}
	
	/// <summary>
	/// Re-invokes itself. An even index shows the full colour and an odd index the dark tint, and
	/// the next call waits m_FlashIntervals[index]. Once the index reaches the list's count of 12,
	/// the colour is left bright and no further call is scheduled.
	/// </summary>
	public void Flash()
	{
		if(m_FlashIntervalIndex == m_FlashIntervals.Count)
		{
			m_Sprite.color = new Color(1f, 1f, 1f, 1f);
		}
		else
		{
			if(m_FlashIntervalIndex % 2 == 0)
			{
				m_Sprite.color = new Color(1f, 1f, 1f, 1f);
			}
			else
			{
				m_Sprite.color = new Color(0.25f, 0.25f, 0.25f, 1f);
			}
			
			Invoke("Flash", m_FlashIntervals[m_FlashIntervalIndex]);
			m_FlashIntervalIndex++;
		}
	}

	/// <summary>
	/// Drops the target and searches again, so the FlyTarget check for the changed form is applied
	/// afresh.
	/// </summary>
	public void OnTargetEndPolymorph()
	{
		m_TargetTroops = null;
		StartSeeking();
	}

	// 發酵時效果施行
	protected override void OnBuff(S_Skill_Tmp skillTmp)
	{
		// A buff can change attack speed, so the pending cast delay is rescaled.
		ReCalculateAttackInvokeTime(skillTmp);
	}

	// 時效結束時效果消除
	protected override void OnDeBuff(S_Skill_Tmp skillTmp)
	{
		// Resetting m_leftTimeInterval to 99999 lets the next Mathf.Min in
		// ReCalculateAttackInvokeTime take the fresh remaining time. A troop that is moving has
		// its current move re-issued.
		m_leftTimeInterval = 99999;
		if(m_State == ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_MoveToDeployPoint)
		{
			StartMoveToDeployPoint();
		}
		else if(m_State == ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_MoveToTargetTroops)
		{
			StartMoveToTargetTroops(m_TargetTroops);
		}
	}
	
	/// <summary>
	/// 推算出攻擊的剩餘時間(時效結束時，判斷此時攻擊時間)
	/// </summary>
	private void ReCalculateAttackInvokeTime(S_Skill_Tmp skillTmp)
	{
		if(m_SkillCurrent == null)
		{
			return;
		}

		if(IsInvoking("StartCastSkill"))
		{
			CancelInvoke("StartCastSkill");
			// diff is the time left in the current wait. With a positive attack speed, that
			// remainder is scaled by the new interval over the old one: a 1.0 s wait with 0.4 s
			// elapsed leaves 0.6, and a new interval of 0.5 gives 0.3. With speed 0 or less, the
			// troop waits the buff's effect time plus the smaller remaining value. The new time
			// becomes the base for the next rescale.
			float diff = m_lastAttackTimeInterval - (Time.time - m_lastAttackTime);
			m_leftTimeInterval = Mathf.Min(diff, m_leftTimeInterval);
			
			// Buff/Debuff、Polymorph影響攻速，造成投射數減少的問題修正
			float realAttackInterval;
			float invokeTime;
			if(m_TempCitizenData.citizenAttr.final.attackSpeed > 0)
			{
				realAttackInterval = m_SkillCurrent.Touch_AttackDelay * m_SkillCurrent.Touch_AttackCount / 1000f* (100f / (float)m_TempCitizenData.citizenAttr.final.attackSpeed);
				invokeTime = diff * (realAttackInterval / m_lastAttackTimeInterval);
			}
			else
			{
				invokeTime = skillTmp.Buff_EffectTime / 1000f + m_leftTimeInterval;
				realAttackInterval = invokeTime;
				Debug.Log("invokeTime: " + invokeTime);
			}
			
			Invoke("StartCastSkill", invokeTime);
			m_lastAttackTime = Time.time;
			m_lastAttackTimeInterval = invokeTime;
		}
		else
		{
			Debug.Log("ReCalculateAttackInvokeTime: StartCastSkill not invoking");
		}
	}
	
	/// <summary>
	/// Destroys the floating star and level label and drops the references to them.
	/// </summary>
	public void CloseLevelInfoUI()
	{
		m_StarLevelIcon = null;
		m_LevelText = null;
		Destroy(m_LevelInfo);
	}
	
	/// <summary>
	/// The loop runs only for n = 0, so a single energy effect is scheduled with no delay; each
	/// further iteration would add 0.12 s.
	/// </summary>
	public void BeginShowEnergyAnimation()
	{
		for(int n = 0; n < 1; n++)
		{
			float invokeTime = n * 0.12f;
			Invoke("ShowEnergyAnimation", invokeTime);
		}
	}
	
	/// <summary>
	/// Spawns the effect at the sprite's mid-height plus 55 and at z -100. It is jittered by
	/// Random.Range(-20, 20), which for int arguments gives -20 to 19, then raised 20 more. The
	/// animator sends it toward the energy text and calls AddOneEnergyPoint.
	/// </summary>
	private void ShowEnergyAnimation()
	{
		GameObject obj = Resources.Load("Prefabs/Effect/ArmyEnergy_PL") as GameObject;
		GameObject energyAnim = Instantiate(obj) as GameObject;
		
		Vector3 pos = new Vector3(transform.position.x,
		                          transform.position.y + GetComponent<tk2dSpriteAnimator>().Sprite.GetBounds().size.y / 2 + 55,	// 玩家血條高度為55
		                          -100);
		
		pos.x += Random.Range(-20, 20);
		pos.y += Random.Range(-20, 20);
		pos.y += 20;
		
		energyAnim.transform.position = pos;
		ResourceIconAnimator animator = energyAnim.GetComponent<ResourceIconAnimator>();
		animator.Init(GUIHUDFight.instance.m_EnergyText.transform, 660, true, ENUM_ResourceIconAnimateType.ENUM_ResourceIconAnimateType_3, Project2App.instance.combatManager.AddOneEnergyPoint, false);
			
		energyAnim.SetActive(true);
	}

	// override in AIDefenseTroop
	protected override void PartnerBeAttack(int partnerGuid, ENUM_AttackerType attackerType, int attackerGuid)
	{
		// Applies the same filter as OnBeAttack, but passes the partner's guid so the
		// counter-attack depends on the partner's position.
		if(attackerType == ENUM_AttackerType.ENUM_AttackerType_Player)
		{
			if(m_TargetTroops!= null && attackerGuid == m_TargetTroops.m_GUID)
			{
				return;
			}
		}

		CounterAttackDetermine(attackerType, attackerGuid, partnerGuid);
	}

	/// <summary>
	/// Returns true only when it starts a chase. A partner guid that no longer resolves aborts the
	/// check. The troop reacts only while seeking or walking to its deploy point, and only to the
	/// Player attacker type. The FlyTarget rule matches Seeking. With a partner, the partner must
	/// be in this troop's seek range and IsEnemyToFar must be false; without one, only the
	/// IsEnemyToFar check applies.
	/// </summary>
	private bool CounterAttackDetermine(ENUM_AttackerType attackerType, int attackerGuid, int partnerGuid)
	{
		// 檢查夥伴狀態
		DefenseTroops partnerDefense = null;
		if(partnerGuid != -1)
		{
			partnerDefense = Project2App.instance.combatManager.FindDefenseTroops(partnerGuid);
			if(partnerDefense == null)
			{
				return false;
			}
		}

		// 只有等待中，或正在找敵人時
		if(m_State == ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_Seeking
		   || m_State == ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_MoveToDeployPoint)
		{
			// 此兵種屬我方可以攻擊的兵種
			if(attackerType == ENUM_AttackerType.ENUM_AttackerType_Player)
			{
				AIOffenseTroops aiOffenseTroops = Project2App.instance.combatManager.FindOffenseTroops(attackerGuid).gameObject.GetComponent<AIOffenseTroops>();
				if(aiOffenseTroops == null)
				{
					return false;
				}
					
				if(m_CitizenTemplete.FlyTarget == 0)
				{
					if(aiOffenseTroops.m_CitizenTemplete.FormType == ENUM_FormType.ENUM_FormType_Air)
					{
						//如果對方被變身成其他形態，則當成是地面兵種
						if(aiOffenseTroops.m_State != ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_Polymorph)
						{
							return false;
						}
					}
				}
					
				if(partnerGuid != -1)
				{
					if(IsTargetInSeekRange(Project2App.instance.combatManager.FindDefenseTroopsAI(partnerGuid)) && !IsEnemyToFar(aiOffenseTroops))
					{
						transform.DOKill(false);
						CancelInvoke("BeginMove");
						m_TargetTroops = null;
						StartMoveToTargetTroops(aiOffenseTroops);
						return true;
					}
				}
				else
				{
					if(!IsEnemyToFar(aiOffenseTroops))
					{
						transform.DOKill(false);
						CancelInvoke("BeginMove");
						m_TargetTroops = null;
						StartMoveToTargetTroops(aiOffenseTroops);
						return true;
					}
				}
			}
		}

		return false;
	}

	// 當攻擊目標死亡時
	public void OnOffenseTroopsDead()
	{
		// Reacts only while attacking or chasing, without checking which offense troop died. It
		// cancels the pending cast and searches again.
		switch(m_State)
		{
		case ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_AttackTargetTroops:
			CancelInvoke("StartCastSkill");
			m_TargetTroops = null;
			StartSeeking();
			break;
			
		case ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_MoveToTargetTroops:
			CancelInvoke("StartCastSkill");
			m_TargetTroops = null;
			StartSeeking();
			break;
		}
	}

	/// <summary>
	/// While in either move state, it reports moving to the base class whatever the caller passed
	/// in.
	/// </summary>
	public override Vector3 GetBeAimPos(bool moving)
	{
		if(m_State == ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_MoveToDeployPoint || m_State == ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_MoveToTargetTroops)
		{
			return base.GetBeAimPos(true);
		}
		else
		{
			return base.GetBeAimPos(false);
		}
	}

	/// <summary>
	/// Sets HP to 0 and runs the normal death path as a player-caused death, with -1 for the
	/// attacker guid and the skill.
	/// </summary>
	public void Kill()
	{
		m_TempCitizenData.hp = 0;
			
		OnDead(ENUM_AttackerType.ENUM_AttackerType_Player, -1, -1);
	}
}
