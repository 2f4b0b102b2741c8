/*
 * Runs one attacking unit in combat as a state machine over m_State. Init and Reset bind it to
 * per-GUID citizen data held by the combat manager, and InitPosition places it and chooses its
 * first target. Targeting runs from DetermineNextTarget to Seeking, which looks only at targets
 * already in attack range, then to FindNearestBuilding, a map-wide search with AI-type fallbacks,
 * and ends in StartMoveToBuilding or StartMoveToTargetTroops; arrival leads to
 * BeforeAttackBuilding or BeforeAttackTargetTroops. Attacks form a chain of named Invoke timers
 * (StartCastSkill, StartAttack*, DoAttack*, EndAttack*), so every target switch cancels the old
 * timers by name, and damage and heals land from animation frame events. The steps share m_State,
 * m_TargetBuilding, m_TargetTroops, m_LastTargetTroops, the reserved combat tile and the
 * tactical-targeting flag, which Stop and OnDead release.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class AIOffenseTroops : AITroops
{
	/// <summary>
	/// Roster entry this unit was spawned from; replaced on every Init and Reset.
	/// </summary>
	public OffenseTroops m_TroopsData { get; private set; }

	/// <summary>
	/// Read by Update, the animation-event dispatch, ReachDestination and the death animation; Dead
	/// makes DetermineNextTarget do nothing and Stop makes DoTacticalTargeting refuse the unit.
	/// </summary>
	public ENUM_OffenseTroopsState m_State { get; protected set; }

	/// <summary>
	/// Set when a self or ally support skill interrupts a building attack; the next StartCastSkill
	/// clears it and calls BeforeAttackBuilding to resume that attack.
	/// </summary>
	private bool m_GoBackToAttackBuilding;

	/// <summary>
	/// True while the unit follows a building order from DoTacticalTargeting. It keeps Seeking
	/// switched off, makes OnBuildingBeDestroy always retarget, and means the unit is listed on the
	/// target building, which Stop, OnDead and a new order undo.
	/// </summary>
	private bool m_IsAffectByTargetingTactical;

	/// <summary>
	/// Marker parented above the sprite; inactive except while tactical targeting is active.
	/// </summary>
	private GameObject m_UITacticalTargetingGraphic;

	/// <summary>
	/// Normal clip library saved by Polymorph; EndPolymorph and Remove put it back on the animator.
	/// </summary>
	private tk2dSpriteAnimation m_AnimationLibrary;

	public bool IsAffectByTargetingTactical
	{
		get { return m_IsAffectByTargetingTactical; }
	}

	/// <summary>
	/// Binds this unit to the citizen entry at guid and builds its overhead graphics. Citizen data
	/// comes from the offense role data normally and from the defense role data when the PVE
	/// barrack flag is set; on both sides SetCitizenAttr(guid, false) runs before
	/// tempCitizenData[guid] is read, so the read sees what that call set up. A null entry logs and
	/// returns early, which skips the animation-event subscription, both graphics and the base
	/// Init.
	/// </summary>
	public void Init(int guid, OffenseTroops offenseTroopsData, int troopsID)
	{
		m_Side = ENUM_SIDE.ENUM_SIDE_OFFENSE;
		m_TroopsData = offenseTroopsData;

		//自己修的，在副本修兵營
		if (!Project2App.instance.combatManager.UsePveBarrackFlag)
		{
			m_CitizenData = Project2App.instance.combatManager.OffenseSideRoleData.citizenData[guid];

			if (m_CitizenData == null)
			{
				Debug.LogError("m_CitizenData == null");
				return;
			}

			Project2App.instance.combatManager.OffenseSideRoleData.SetCitizenAttr(guid, false);
			m_TempCitizenData = Project2App.instance.combatManager.OffenseSideRoleData.tempCitizenData[guid];

			if (m_TempCitizenData == null)
			{
				Debug.LogError("m_TempCitizenData == null");
				return;
			}
		}
		else
		{
			m_CitizenData = Project2App.instance.combatManager.DefenseSideRoleData.citizenData[guid];

			if (m_CitizenData == null)
			{
				Debug.LogError("m_CitizenData == null");
				return;
			}

			Project2App.instance.combatManager.DefenseSideRoleData.SetCitizenAttr(guid, false);
			m_TempCitizenData = Project2App.instance.combatManager.DefenseSideRoleData.tempCitizenData[guid];

			if (m_TempCitizenData == null)
			{
				Debug.LogError("m_TempCitizenData == null");
				return;
			}
		}

		// -1 is the no-building value that every building check in this class compares against.
		m_TargetBuilding = -1;

		// Hits, projectile fire and the death skill happen only through this handler, so attack
		// clips must carry the matching frame event strings.
		GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered += AnimationEventHandler;

		m_UITacticalTargetingGraphic = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Agent/TroopsTTGraphics") as GameObject);
		m_UITacticalTargetingGraphic.transform.parent = transform;
		// Height is 55 + sprite bounds height + 10, so a 40-unit-tall sprite puts the marker at y
		// = 105; the tiny negative z separates it from the unit sprite.
		m_UITacticalTargetingGraphic.transform.localPosition = new Vector3(0, 55 + GetComponent<tk2dSpriteAnimator>().Sprite.GetBounds().size.y + 10, -0.0001f);
		m_UITacticalTargetingGraphic.SetActive(false);
		m_IsAffectByTargetingTactical = false;

		// The IFF block below reads m_CitizenTemplete and is placed after this call.
		Init(guid, troopsID);

		m_UIIFFGraphic = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Agent/TroopsIFF") as GameObject);
		m_UIIFFGraphic.transform.parent = transform;
		m_UIIFFGraphic.transform.localPosition = new Vector3(0, 54, 0.0001f);
		// Scale follows (BodySize + 3) / 6: size 2 gives 0.83333, 3 gives 1 and 4 gives 1.16667.
		// Any other BodySize keeps the prefab's own scale.
		switch (m_CitizenTemplete.BodySize)
		{
			case 2:
				m_UIIFFGraphic.GetComponent<tk2dSprite>().scale = new Vector3(0.83333f, 0.83333f, 1f);
				break;
			case 3:
				m_UIIFFGraphic.GetComponent<tk2dSprite>().scale = new Vector3(1.00000f, 1.00000f, 1f);
				break;
			case 4:
				m_UIIFFGraphic.GetComponent<tk2dSprite>().scale = new Vector3(1.16667f, 1.16667f, 1f);
				break;
		}
		// The sprite name is built from the star level, so StarLV 3 selects "IFFStar_3"; the
		// sprite collection needs one entry per level.
		m_UIIFFGraphic.GetComponent<tk2dSprite>().SetSprite("IFFStar_" + m_CitizenTemplete.StarLV.ToString());
	}

	/// <summary>
	/// Reuses an already initialised unit for a new roster entry without rebuilding its graphics or
	/// event subscription. CancelInvoke with no argument drops every pending timer of the previous
	/// life (casts, Seeking, Remove, EndPolymorph), which would otherwise fire on the reused
	/// object. m_GUID from Init is kept, and the temp citizen data is refreshed from the same
	/// role-data side that Init uses.
	/// </summary>
	public void Reset(OffenseTroops offenseTroopsData, int troopsID)
	{
		CancelInvoke();

		m_TroopsData = offenseTroopsData;
		m_TroopsID = troopsID;

		//自己修的，在副本修兵營
		if (!Project2App.instance.combatManager.UsePveBarrackFlag)
		{
			Project2App.instance.combatManager.OffenseSideRoleData.SetCitizenAttr(m_GUID, false);
			m_TempCitizenData = Project2App.instance.combatManager.OffenseSideRoleData.tempCitizenData[m_GUID];

			if (m_TempCitizenData == null)
			{
				// Returning here leaves targets, state and visuals from the previous life in
				// place.
				Debug.LogError("m_TempCitizenData == null");
				return;
			}
		}
		else
		{
			Project2App.instance.combatManager.DefenseSideRoleData.SetCitizenAttr(m_GUID, false);
			m_TempCitizenData = Project2App.instance.combatManager.DefenseSideRoleData.tempCitizenData[m_GUID];

			if (m_TempCitizenData == null)
			{
				Debug.LogError("m_TempCitizenData == null");
				return;
			}
		}

		m_TargetBuilding = -1;

		m_IsAffectByTargetingTactical = false;

		// Starts in MoveToBuilding with no building chosen; InitPosition is what picks a target.
		m_State = ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToBuilding;

		m_GoBackToAttackBuilding = false;

		// A fresh empty path; BeforeAttackBuilding and StartSeekingPartner check its count before
		// indexing into it.
		m_PathNodes = new List<S_PathNode>();

		m_TargetCombatTile = -1;

		m_Idle = false;
		m_Pause = false;
		m_Invisible = false;

		m_SkillCurrent = null;
		m_TargetTroops = null;
		m_TargetTroopsPosX = -1;
		m_TargetTroopsPosY = -1;
		m_LastTargetTroops = null;
		m_TargetBuilding = -1;

		m_AttackCounter = 0;
		m_SkillHPCounter = 0;
		m_RepeatAttackCount = 0;

		m_BuffSkill = null;

		SetInvisible(false);

		// Undoes the half-transparent tint that OnDead applies.
		m_Sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		m_UIHPBar.Value = 1.0f;
		HideHPBar();
	}

	//初始位置
	public bool InitPosition(int x, int y)
	{
		//初始真實位置
		if (!base.InitPosition(x, y))
		{
			return false;
		}

		//查看是否走到某條路上
		int tileIndex = Project2App.instance.combatManager.GetTileIndex(m_X, m_Y);
		// base.InitPosition places the unit, and a failure returns false before anything else
		// runs. The road unit under the starting tile is then flagged as traveled, the same
		// tile-to-road lookup that Step repeats on every move.
		int GUID = Project2App.instance.mapManager.GetTile((uint)tileIndex).GetUnitGUID();
		Project2App.instance.combatManager.GetRoadCombatData(GUID).isTraveled = true;

		if (Project2App.instance.combatManager.m_ShowDebugGraphic)
		{
			// Debug view: shows the seek and attack range colliders, the attack range tinted
			// green-yellow.
			m_SeekRangeCollider.renderer.enabled = true;
			m_AttackRangeCollider.GetComponent<tk2dSprite>().color = new Color(0.5f, 1.0f, 0.0f, 1.0f);
			m_AttackRangeCollider.renderer.enabled = true;
		}

		// Assist units never target enemies; they wait for an ally through StartSeekingPartner.
		// EndPolymorph and EndDizzy call this method, so this branch also restarts behaviour after
		// those effects.
		if (m_AIType != ENUM_AIType.ENUM_AIType_Assist)
		{
			//重新尋找目標
			DetermineNextTarget();
		}
		else
		{
			//開始SeekingPartner
			StartSeekingPartner();
		}

		return true;
	}

	/// <summary>
	/// Only MoveToTargetTroops is polled each frame, because the chased unit keeps moving; every
	/// other state advances through Invoke timers, Step and ReachDestination.
	/// </summary>
	void Update()
	{
		switch (m_State)
		{
			case ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToTargetTroops:
			{
				//自己修的
				if (m_AIType != ENUM_AIType.ENUM_AIType_Assist)
				{
					// Attackers drop a missing, dead or invisible target and pick a new one;
					// assist units test the renderer instead, which SlidePause switches off, and
					// go back to partner search.
					if (m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0 || m_TargetTroops.Invisible)
					{
						m_TargetTroops = null;
						DetermineNextTarget();
						return;
					}
				}
				else
				{
					if (m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0 || !m_TargetTroops.gameObject.renderer.enabled)
					{
						//開始SeekingPartner
						StartSeekingPartner();
						return;
					}
				}

				// In range, the movement tween and any pending BeginMove are stopped before
				// attacking so the unit does not walk on mid-attack. Out of range while m_Idle is
				// set, the chase is restarted toward the target's current position.
				if (IsTargetInAttackRange())
				{
					transform.DOKill();
					CancelInvoke("BeginMove");
					BeforeAttackTargetTroops();
				}
				else
				{
					if (m_Idle)
					{
						//目標不在AR內,繼續移動
						StartMoveToTargetTroops(m_TargetTroops);
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// Dispatches frame events of the playing clip. Clip names are a stem plus two more characters,
	/// so trimming two turns "Skill1-xx" into "Skill1-", the key HitTargetTroops and HitBuilding
	/// use to find the skill. "hit" and "fire" act only in the two attack states; "deadskill" runs
	/// in any state.
	/// </summary>
	void AnimationEventHandler(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNum)
	{
		tk2dSpriteAnimationFrame animationFrame = clip.GetFrame(frameNum);

		switch (animationFrame.eventInfo)
		{
			case "hit":
				if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackTargetTroops)
				{
					HitTargetTroops(clip.name.Substring(0, clip.name.Length - 2));
				}
				else if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackBuilding)
				{
					HitBuilding(clip.name.Substring(0, clip.name.Length - 2));
				}
				break;
			case "fire":
				if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackTargetTroops)
				{
					FireProjectile(false);
				}
				else if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackBuilding)
				{
					FireProjectile(true);
				}
				break;
			case "deadskill":
				DoDeadSkillAttack();
				break;
		}
	}

	/// <summary>
	/// Runs one second after OnDead. It hides the object, removes the unit from the combat manager,
	/// tells the HUD only outside replay mode, and puts back the normal clip library if the unit
	/// died while polymorphed, so a later Reset starts with the right clips.
	/// </summary>
	void Remove()
	{
		gameObject.SetActive(false);

		Project2App.instance.combatManager.RemoveOffenseTroopsByGUID(m_GUID);

		if (!Project2App.instance.combatManager.IsReplayMode)
		{
			GUIHUDFight.instance.OnTroopsDead(m_GUID);
		}

		if (m_AnimationLibrary != null)
		{
			m_Animator.Library = m_AnimationLibrary;
			m_AnimationLibrary = null;
		}
	}

	/// <summary>
	/// Freezes the unit: releases its reserved combat tile, withdraws from any tactical order,
	/// pauses the animator, kills tweens and timers, then clears both targets. The resulting Stop
	/// state makes DoTacticalTargeting refuse the unit until InitPosition, reached through
	/// EndPolymorph or EndDizzy, restarts it.
	/// </summary>
	private void Stop()
	{
		if (m_TargetCombatTile != -1)
		{
			Project2App.instance.combatManager.GetCombatTile(m_TargetCombatTile).GetComponent<CombatTile>().SetOccupy(false);
		}

		if (m_IsAffectByTargetingTactical)
		{
			Building buildingAI = Project2App.instance.mapManager.FindBuilding(m_TargetBuilding);

			if (buildingAI != null)
			{
				buildingAI.RemoveTacticalTargetingAttacker(this);
			}

			m_IsAffectByTargetingTactical = false;
			HideTacticalTargetingGraphic();
		}

		base.Stop();

		m_Animator.Pause();

		transform.DOKill();

		CancelInvoke();

		m_TargetTroops = null;
		m_TargetBuilding = -1;
		m_State = ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_Stop;
	}

	/// <summary>
	/// Pending attack and cast timers are cancelled first so a schedule built for the old target
	/// cannot fire after the switch. A building already within attack range is attacked from the
	/// current tile, which is reserved; otherwise a coroutine searches for the nearest combat tile
	/// within attack range and the flow continues in CB_StartMoveToBuilding_S3.
	/// </summary>
	private void StartMoveToBuilding(int guid)
	{
		transform.DOKill();

		//防守部隊Seeking的StartAttackBuilding會進來這邊
		CancelInvoke("StartAttackBuilding");
		CancelInvoke("StartAttackTargetTroops");

		//中途換目標
		CancelInvoke("StartCastSkill");

		// Under tactical targeting the periodic scan stays off so the ordered building is not
		// dropped for a closer one; otherwise it keeps running and the callback restarts it.
		if (m_IsAffectByTargetingTactical)
		{
			CancelInvoke("Seeking");
		}

		if (m_TargetCombatTile != -1)
		{
			Project2App.instance.combatManager.GetCombatTile(m_TargetCombatTile).GetComponent<CombatTile>().SetOccupy(false);
		}

		if (IsBuildingInAttackRange(guid))
		{
			int tileIndex = Project2App.instance.combatManager.GetCombatTileIndex(m_X, m_Y);

			m_State = ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToBuilding;
			m_TargetBuilding = guid;

			// ReachDestination sees MoveToBuilding and enters BeforeAttackBuilding at once. A unit
			// with moveSpeed of 0 or less only records the target here and does not start
			// attacking.
			if (m_TempCitizenData.citizenAttr.final.moveSpeed > 0)
			{
				ReachDestination();
				//destroyTower成功後才會從TileMap移除
				m_TargetCombatTile = tileIndex;
				Project2App.instance.combatManager.GetCombatTile(m_TargetCombatTile).GetComponent<CombatTile>().SetOccupy(true);
			}
		}
		else
		{
			// The float attack range is truncated for the tile search, so 2.7 becomes 2.
			StartCoroutine(Project2App.instance.combatManager.FindNearestCombatTile_CR(guid, (int)m_TempCitizenData.citizenAttr.final.attackRange, m_X, m_Y, CB_StartMoveToBuilding_S3));
		}
	}

	//CB on StartMoveToTower_S1
	private void CB_StartMoveToBuilding_S3(int nearestCombatTile, int nearestBuilding)
	{
		// -1 means no combat tile was found, and the unit keeps its previous state and target. The
		// building passed back may differ from the one requested, and it replaces
		// m_TargetBuilding.
		if (nearestCombatTile == -1)
		{
			return;
		}

		m_State = ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToBuilding;
		m_TargetBuilding = nearestBuilding;

		//有移動力
		if (m_TempCitizenData.citizenAttr.final.moveSpeed > 0)
		{
			//destroyTower成功後才會從TileMap移除
			m_TargetCombatTile = nearestCombatTile;

			// The tile is stored in m_TargetCombatTile here but not marked occupied.
			GameObject combatTile = Project2App.instance.combatManager.GetCombatTile(m_TargetCombatTile);

			if (combatTile == null)
			{
				Debug.LogWarning("combatTile == null!! m_TargetCombatTile: " + m_TargetCombatTile);
				return;
			}

			// Walks from the current tile to the chosen tile; Step checks at every node whether
			// the building is already in range and may stop the walk early.
			Goto(
				Project2App.instance.combatManager.GetCombatTile(m_X, m_Y),
				Project2App.instance.combatManager.GetCombatTile(m_TargetCombatTile)
			);

			//自己修的
			if (!m_IsAffectByTargetingTactical)
			{
				CancelInvoke("Seeking");
				// Seeking starts after 0.001 s and repeats every 0.1 s during the walk, so
				// anything that comes into range diverts the unit; under tactical targeting it
				// stays cancelled.
				InvokeRepeating("Seeking", 0.001f, 0.1f);
			}
			else
			{
				CancelInvoke("Seeking");
			}
		}
	}

	//CB on StartMoveToTower_NormalOnTile
	private void CB_StartMoveToTower_S2(int nearestCombatTile, int nearestBuilding)
	{
		// Same flow as CB_StartMoveToBuilding_S3, except that it logs an error on -1, kills the
		// current tween first, and only cancels Seeking without restarting it.
		if (nearestCombatTile == -1)
		{
			Debug.LogError("Can't find combat tile!!");
			return;
		}

		transform.DOKill();
		m_State = ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToBuilding;
		m_TargetBuilding = nearestBuilding;

		CancelInvoke("Seeking");

		//有移動力
		if (m_TempCitizenData.citizenAttr.final.moveSpeed > 0)
		{
			//destroyTower成功後才會從TileMap移除
			m_TargetCombatTile = nearestCombatTile;

			Goto(
				Project2App.instance.combatManager.GetCombatTile(m_X, m_Y),
				Project2App.instance.combatManager.GetCombatTile(m_TargetCombatTile)
			);
		}
	}

	/// <summary>
	/// Chasing a troop holds no combat tile, so any reserved tile is released, and a pending
	/// building attack is cancelled only when the unit leaves AttackBuilding. The state is set
	/// before the base call so ReachDestination and Update treat the unit as chasing.
	/// </summary>
	protected void StartMoveToTargetTroops(AITroops targetTroops)
	{
		transform.DOKill();
		CancelInvoke("Seeking");

		//中途換目標
		if (m_TargetCombatTile != -1)
		{
			Project2App.instance.combatManager.GetCombatTile(m_TargetCombatTile).GetComponent<CombatTile>().SetOccupy(false);
		}

		if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackBuilding)
		{
			CancelInvoke("StartAttackBuilding");
		}

		m_State = ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToTargetTroops;

		base.StartMoveToTargetTroops(targetTroops);
	}

	public override void Step()
	{
		// Keeps the path node index from before base.Step advances it; the trap triggers below
		// receive it.
		int lastX = m_PathNodeIndex;

		//自己修的
		int tileIndex = Project2App.instance.combatManager.GetTileIndex(m_X, m_Y);
		int GUID = Project2App.instance.mapManager.GetTile((uint)tileIndex).GetUnitGUID();
		Project2App.instance.combatManager.GetRoadCombatData(GUID).isTraveled = true;

		// A unit walking to a building stops at the first node from which the building is within
		// attack range, reserving that tile, instead of finishing the path to the pre-chosen tile.
		if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToBuilding
			//自己修的
			&& m_TargetBuilding != -1 && IsBuildingInAttackRange(m_TargetBuilding))
		{
			int tile = Project2App.instance.combatManager.GetCombatTileIndex(m_X, m_Y);
			ReachDestination();
			m_TargetCombatTile = tile;
			Project2App.instance.combatManager.GetCombatTile(m_TargetCombatTile).GetComponent<CombatTile>().SetOccupy(true);
			return;
		}

		base.Step();

		//自己修的，重看PVE的replay，陷阱不要被再度觸發
		if (!Project2App.instance.combatManager.IsReplayMode)
		{
			tileIndex = Project2App.instance.combatManager.GetTileIndex(m_X, m_Y);

			Tile tileAI = Project2App.instance.mapManager.GetTile((uint)tileIndex);

			if (tileAI != null)
			{
				int GUID2 = tileAI.GetTrapGUID();

				if (GUID2 != -1)
				{
					Trap trap = Project2App.instance.mapManager.FindTrap(GUID2);

					// Only active touch-with-cooldown traps react. TriggerableUnit All accepts
					// every unit, Air only air units and Ground only ground units; Normal traps do
					// nothing here, while Polymorph and Banana traps receive this unit and the
					// earlier node index.
					if (trap.AI != null && trap.AI.State == ENUM_TrapState.ENUM_Trap_Active && trap.AI.Templete.TriggerType == ENUM_TrapTriggerType.ENUM_TrapTriggerType_Touch_CD)
					{
						bool canTrigger = false;
						switch (trap.AI.Templete.TriggerableUnit)
						{
							case ENUM_TrapTriggerableUnit.ENUM_TrapTriggerableUnit_All:
								canTrigger = true;
								break;
							case ENUM_TrapTriggerableUnit.ENUM_TrapTriggerableUnit_Air:
								if (m_CitizenTemplete.FormType == ENUM_FormType.ENUM_FormType_Air)
								{
									canTrigger = true;
								}
								break;
							case ENUM_TrapTriggerableUnit.ENUM_TrapTriggerableUnit_Ground:
								if (m_CitizenTemplete.FormType == ENUM_FormType.ENUM_FormType_Ground)
								{
									canTrigger = true;
								}
								break;
						}

						if (canTrigger)
						{
							switch (trap.AI.Templete.TrapType)
							{
								case ENUM_TrapType.ENUM_TrapType_Normal:
									break;
								case ENUM_TrapType.ENUM_TrapType_Polymorph:
									trap.gameObject.GetComponent<AIPolymorphTrap>().Trigger(this, lastX);
									break;
								case ENUM_TrapType.ENUM_TrapType_Banana:
									trap.gameObject.GetComponent<AIBananaTrap>().Trigger(this, lastX);
									break;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// For a building the attack starts. For a troop the chase is issued again, because the target
	/// may have moved since the path was planned; Update starts the attack once it is in range.
	/// </summary>
	protected override void ReachDestination()
	{
		switch (m_State)
		{
			case ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToBuilding:
				BeforeAttackBuilding();
				break;
			case ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToTargetTroops:
			{
				StartMoveToTargetTroops(m_TargetTroops);
				break;
			}
		}
	}

	//自己修的
	private bool Seeking()
	{
		// Looks only at targets already inside attack range and switches to the first one found.
		// Normal prefers the nearest troop, then any building; Gold, SP and Tower look only at
		// their building type and Troop only at troops; Assist and Castle find nothing here.
		// Returns true when a switch happened, which lets DetermineNextTarget skip its longer
		// search; the repeating Invoke ignores the result.
		AIDefenseTroops defenseTroopsAI = null;
		Building buildingAI = null;

		switch (m_AIType)
		{
			case ENUM_AIType.ENUM_AIType_Normal:
				{
					defenseTroopsAI = SeekDefenseTroops();

					if (defenseTroopsAI != null)
					{
						StartMoveToTargetTroops(defenseTroopsAI);
					}
					else
					{
						buildingAI = SeekBuilding(ENUM_UnitType.ENUM_UnitType_NULL);

						if (buildingAI != null)
						{
							SeekingSwitchToAttackBuilding(buildingAI.m_GUID);
						}
					}
				}
				break;
			case ENUM_AIType.ENUM_AIType_Gold:
				{
					buildingAI = SeekBuilding(ENUM_UnitType.ENUM_UnitType_Gold);

					if (buildingAI != null)
					{
						SeekingSwitchToAttackBuilding(buildingAI.m_GUID);
					}
				}
				break;
			case ENUM_AIType.ENUM_AIType_SP:
				{
					buildingAI = SeekBuilding(ENUM_UnitType.ENUM_UnitType_SP);

					if (buildingAI != null)
					{
						SeekingSwitchToAttackBuilding(buildingAI.m_GUID);
					}
				}
				break;
			case ENUM_AIType.ENUM_AIType_Tower:
				{
					buildingAI = SeekBuilding(ENUM_UnitType.ENUM_UnitType_Tower);

					if (buildingAI != null)
					{
						SeekingSwitchToAttackBuilding(buildingAI.m_GUID);
					}
				}
				break;
			case ENUM_AIType.ENUM_AIType_Troop:
				{
					defenseTroopsAI = SeekDefenseTroops();

					if (defenseTroopsAI != null)
					{
						StartMoveToTargetTroops(defenseTroopsAI);
					}
				}
				break;
			case ENUM_AIType.ENUM_AIType_Assist:
				break;
			case ENUM_AIType.ENUM_AIType_Castle:
				break;
		}

		if (defenseTroopsAI != null || buildingAI != null)
		{
			return true;
		}

		return false;
	}

	private AIDefenseTroops SeekDefenseTroops()
	{
		// Returns the nearest living, visible defender within attack range by world distance, or
		// null. A unit whose FlyTarget is 0 ignores air defenders.
		AIDefenseTroops resultDefenseTroopsAI = null;
		float distance = 999999;

		List<DefenseTroops> defenseTroopsList = Project2App.instance.combatManager.GetDefenseTroops();

		for (int i = 0; i < defenseTroopsList.Count; ++i)
		{
			if (defenseTroopsList[i].gameObject != null)
			{
				AIDefenseTroops defenseTroopsAI = defenseTroopsList[i].gameObject.GetComponent<AIDefenseTroops>();

				if (defenseTroopsAI.m_TempCitizenData.hp > 0 && !defenseTroopsAI.Invisible)
				{
					bool isEffect = true;
					if (m_CitizenTemplete.FlyTarget == 0)
					{
						if (defenseTroopsAI.m_CitizenTemplete.FormType == ENUM_FormType.ENUM_FormType_Air)
						{
							isEffect = false;
						}
					}

					if (isEffect)
					{
						if (IsTargetInAttackRange(defenseTroopsAI))
						{
							float _distance = Vector3.Distance(transform.position, defenseTroopsAI.transform.position);

							if (_distance < distance)
							{
								distance = _distance;
								resultDefenseTroopsAI = defenseTroopsAI;
							}
						}
					}
				}
			}
		}

		return resultDefenseTroopsAI;
	}

	private Building SeekBuilding(ENUM_UnitType unitType)
	{
		// Type filter: NULL matches every building; otherwise the type must match, and a Tower
		// search also accepts a castle whose template Attack is above 0. Only buildings with HP
		// left and within attack range count.
		Building resultBuildingAI = null;
		float distance = 999999;

		List<Building> buildingList = Project2App.instance.combatManager.ValidBuildings;

		for (int i = 0; i < buildingList.Count; ++i)
		{
			S_Unit_Tmp buildingTemplete = buildingList[i].m_BuildingTemplete;

			if (unitType == ENUM_UnitType.ENUM_UnitType_NULL
				|| (
					unitType != ENUM_UnitType.ENUM_UnitType_NULL && buildingTemplete.Type == unitType
					|| unitType == ENUM_UnitType.ENUM_UnitType_Tower && buildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle && buildingTemplete.Attr.Attack > 0 //若防禦故障前先攻擊主城
				))
			{
				S_BuildingCombatData buildingData = Project2App.instance.combatManager.GetBuildingCombatData(buildingList[i].m_GUID);

				if (buildingData.hp > 0)
				{
					if (IsBuildingInAttackRange(buildingList[i]))
					{
						float _distance = Vector3.Distance(m_SelfRangeCollider.transform.position, buildingList[i].m_SelfRangeCollider.transform.position);

						//優先打防守部隊
						if (buildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Tower)
						{
							// Towers get 10 taken off their distance, so a tower at 40 beats a
							// gold building at 35 because 30 < 35.
							_distance -= 10;
						}

						if (_distance < distance)
						{
							distance = _distance;
							resultBuildingAI = buildingList[i];
						}
					}
				}
			}
		}

		return resultBuildingAI;
	}

	private int FindNearestBuilding(ref int distance)
	{
		// Loops until a building GUID is found; each failed search rewrites m_AIType to a fallback
		// that holds for this and every later search. Gold, SP and Resource fall back to Castle,
		// Castle to Normal, Tower to Troop and Troop to Normal; Normal and Assist return -1 when
		// nothing is left. distance receives the value from the last breadth-first search.
		int resultBuildingGUID = -1;

		while (resultBuildingGUID == -1)
		{
			switch (m_AIType)
			{
				case ENUM_AIType.ENUM_AIType_Normal:
				{
					resultBuildingGUID = Project2App.instance.combatManager.FindNearestBuilding_BFS(m_X, m_Y, ENUM_UnitType.ENUM_UnitType_NULL, ENUM_UnitType.ENUM_UnitType_NULL, ref distance); //一般

					if(resultBuildingGUID == -1)
					{
						//不切換打主城
						return -1;
					}
					break;
				}
				case ENUM_AIType.ENUM_AIType_Gold:
				{
					resultBuildingGUID = Project2App.instance.combatManager.FindNearestBuilding_BFS(m_X, m_Y, ENUM_UnitType.ENUM_UnitType_Gold, ENUM_UnitType.ENUM_UnitType_NULL, ref distance); //攻打金礦庫

					if(resultBuildingGUID == -1)
					{
							m_AIType = ENUM_AIType.ENUM_AIType_Castle;
					}

					break;
				}
				case ENUM_AIType.ENUM_AIType_SP:
				{
					resultBuildingGUID = Project2App.instance.combatManager.FindNearestBuilding_BFS(m_X, m_Y, ENUM_UnitType.ENUM_UnitType_SP, ENUM_UnitType.ENUM_UnitType_NULL, ref distance); //攻打能源庫
                            
					if(resultBuildingGUID == -1)
					{
							m_AIType = ENUM_AIType.ENUM_AIType_Castle;
					}

					break;
				}
				case ENUM_AIType.ENUM_AIType_Tower:
				{
					resultBuildingGUID = Project2App.instance.combatManager.FindNearestBuilding_BFS(m_X, m_Y, ENUM_UnitType.ENUM_UnitType_Tower, ENUM_UnitType.ENUM_UnitType_NULL, ref distance); //攻打防禦設施

					if(resultBuildingGUID == -1)
					{
							m_AIType = ENUM_AIType.ENUM_AIType_Troop;
					}
					break;
				}
				case ENUM_AIType.ENUM_AIType_Troop:
				{
					int tileDistance = 0;
					// Troop type: a reachable defender is chased right away and -1 tells
					// DetermineNextTarget there is no building to head for; with no defender the
					// type becomes Normal.
					AIDefenseTroops defenseTroops = FindNearestDefenseTroops(ref tileDistance); //攻打防守部隊
						if(defenseTroops == null)
					{
							m_AIType = ENUM_AIType.ENUM_AIType_Normal;
					}
					else{
						transform.DOKill();
						CancelInvoke("Seeking");
						StartMoveToTargetTroops(defenseTroops);
                                //回傳個-1, 有目標不用繼續走下去了
                                return -1;
						}
						break;
					}
					case ENUM_AIType.ENUM_AIType_Assist:
					{
						resultBuildingGUID = Project2App.instance.combatManager.FindNearestBuilding_BFS(m_X, m_Y, ENUM_UnitType.ENUM_UnitType_NULL, ENUM_UnitType.ENUM_UnitType_NULL, ref distance); //輔助路徑使用一般

						if(resultBuildingGUID == -1)
					{
						//不切換打主城
						return -1;
					}

					break;
				}
				case ENUM_AIType.ENUM_AIType_Castle:
				{
					resultBuildingGUID = Project2App.instance.combatManager.FindNearestBuilding_BFS(m_X, m_Y, ENUM_UnitType.ENUM_UnitType_Castle, ENUM_UnitType.ENUM_UnitType_NULL, ref distance); //攻打主城

					if(resultBuildingGUID == -1)
					{
							//主城找不到（已被拆）就用一般的
							m_AIType = ENUM_AIType.ENUM_AIType_Normal;
					}

					break;
				}
				case ENUM_AIType.ENUM_AIType_Resource:
				{
					resultBuildingGUID = Project2App.instance.combatManager.FindNearestBuilding_BFS(m_X, m_Y, ENUM_UnitType.ENUM_UnitType_Gold, ENUM_UnitType.ENUM_UnitType_SP, ref distance); //攻打金礦及能源庫

					//如果沒有金礦及能源庫就攻打主城
					if(resultBuildingGUID == -1)
					{
							m_AIType = ENUM_AIType.ENUM_AIType_Castle;
					}

					break;
				}
			}
		}

		return resultBuildingGUID;
	}

	//決定下個目標
	private void DetermineNextTarget()
	{
		// Dead units are left alone. An in-range target from Seeking wins first; otherwise the
		// map-wide search runs, which may change m_AIType. A result of -1 ends the choice here.
		if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_Dead)
		{
			return;
		}

		if (Seeking())
		{
			return;
		}

		int buildingDistance = 0;
		int nextTargetBuildingGuid = FindNearestBuilding(ref buildingDistance);

		if (nextTargetBuildingGuid != -1)
		{
			// Normal units, including those just switched to Normal by a fallback, compare the
			// building's search distance with the path length to the nearest defender. The
			// building is chosen only when it is strictly closer: building 6 against troop 6 sends
			// the unit after the troop.
			if (m_AIType == ENUM_AIType.ENUM_AIType_Normal)
			{
				int defenseTroopslDistance = 0;
				AIDefenseTroops defenseTroops = FindNearestDefenseTroops(ref defenseTroopslDistance); //一般

				//先打防守部隊還是先打建築物

				if (defenseTroops != null)
				{
					if (buildingDistance < defenseTroopslDistance)
					{
						StartMoveToBuilding(nextTargetBuildingGuid);
					}
					else
					{
						StartMoveToTargetTroops(defenseTroops);
					}
				}
				else
				{
					StartMoveToBuilding(nextTargetBuildingGuid);
				}
			}
			else
			{
				StartMoveToBuilding(nextTargetBuildingGuid);
			}
		}
	}

	/// <summary>
	/// Ranks defenders by A* path length (node count minus 1) and skips those with no path, which
	/// costs one path search per candidate. distance receives 999999 when no defender is found.
	/// </summary>
	public AIDefenseTroops FindNearestDefenseTroops(ref int distance)
	{
		AIDefenseTroops resultDefenseTroopsAI = null;
		int tmpDistance = 999999;

		List<DefenseTroops> defenseTroopsList = Project2App.instance.combatManager.GetDefenseTroops();

		for (int i = 0; i < defenseTroopsList.Count; ++i)
		{
			if (defenseTroopsList[i].gameObject != null)
			{
				AIDefenseTroops defenseTroopsAI = defenseTroopsList[i].gameObject.GetComponent<AIDefenseTroops>();

				if (defenseTroopsAI.m_TempCitizenData.hp > 0 && !defenseTroopsAI.Invisible)
				{
					bool isEffect = true;
					if (m_CitizenTemplete.FlyTarget == 0)
					{
						if (defenseTroopsAI.m_CitizenTemplete.FormType == ENUM_FormType.ENUM_FormType_Air)
						{
							isEffect = false;
						}
					}

					if (isEffect)
					{
						bool findPath = Project2App.instance.combatManager.AStarFindPath(m_X, m_Y, defenseTroopsAI.m_X, defenseTroopsAI.m_Y);

						if (!findPath)
						{
							continue;
						}

						int _distance = Project2App.instance.combatManager.GetAStarPath().Count - 1;

						if (_distance < tmpDistance)
						{
							tmpDistance = _distance;
							resultDefenseTroopsAI = defenseTroopsAI;
						}
					}
				}
			}
		}

		distance = tmpDistance;

		return resultDefenseTroopsAI;
	}

	/// <summary>
	/// Start of every attack cycle, reached from BeforeAttack* and rescheduled by EndAttack*. It
	/// checks the target again, picks the skill for the current state, retargets for support
	/// skills, and schedules StartAttackTargetTroops or StartAttackBuilding after the skill's
	/// charge delay.
	/// </summary>
	protected void StartCastSkill()
	{
		if (m_AIType == ENUM_AIType.ENUM_AIType_Assist)
		{
			// Assist units first switch to the ally with the lowest HP fraction within seek range;
			// an ally at full HP is never picked.
			SeekingBeAssistPartner(false);

			if (m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0 || !m_TargetTroops.gameObject.renderer.enabled)
			{
				//開始SeekingPartner
				StartSeekingPartner();
				return;
			}

			if (!IsTargetInAttackRange())
			{
				StartMoveToTargetTroops(m_TargetTroops);
				return;
			}
		}
		else
		{
			//如果之前的技能是自我、血量最低友軍輔助, 回到原本的目標
			if (m_SkillCurrent != null)
			{
				// After a self or lowest-HP-ally skill the saved target comes back, and a building
				// attack that such a skill interrupted resumes through BeforeAttackBuilding.
				if (m_SkillCurrent.Touch_Target == 1 || m_SkillCurrent.Touch_Target == 0)
				{
					m_TargetTroops = m_LastTargetTroops;

					if (m_GoBackToAttackBuilding)
					{
						m_GoBackToAttackBuilding = false;
						BeforeAttackBuilding();
					}
				}
			}

			if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackTargetTroops)
			{
				if (m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0 || m_TargetTroops.Invisible)
				{
					m_TargetTroops = null;
					DetermineNextTarget();
					return;
				}
			}
			else if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackBuilding)
			{
				if (Project2App.instance.combatManager.GetBuildingCombatData(m_TargetBuilding).hp <= 0)
				{
					m_TargetBuilding = -1;
					DetermineNextTarget();
					return;
				}
			}
		}

		// Stays -1 in any state other than the four troop and building states.
		int skillTempleteID = -1;

		if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackTargetTroops
			|| m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToTargetTroops)
		{
			skillTempleteID = DetermineAttackSkill(ENUM_AttackerType.ENUM_AttackerType_Citizen);
		}
		else if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackBuilding
				|| m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToBuilding)
		{
			skillTempleteID = DetermineAttackSkill(ENUM_AttackerType.ENUM_AttackerType_Building);
		}

		m_SkillCurrent = GameDataDB.SkillDB.GetData(skillTempleteID);

		if (m_SkillCurrent == null)
		{
			Debug.LogError("m_SkillCurrent  == null");
			return;
		}

		if (m_AIType != ENUM_AIType.ENUM_AIType_Assist)
		{
			// Touch_Target codes as this class uses them: 3 damages the target, 2 affects the
			// attacker's surroundings, 1 heals the lowest-HP ally, 0 heals the unit itself and 4
			// makes it invisible. For 1, 0 and 4 the enemy target is saved in m_LastTargetTroops
			// and swapped for the support target.
			if (m_SkillCurrent.Touch_Target == 1 || m_SkillCurrent.Touch_Target == 0 || m_SkillCurrent.Touch_Target == 4)
			{
				m_LastTargetTroops = m_TargetTroops;

				if (m_SkillCurrent.Touch_Target == 1)
				{
					//為了避免運送的目標的  HP 在移動時被 HOTAnimator 改變, 只有在發動技能時取一次最低 HP 的目標
					m_TargetTroops = FindLowestHPTroops();
				}
				else if (m_SkillCurrent.Touch_Target == 0 || m_SkillCurrent.Touch_Target == 4)
				{
					m_TargetTroops = this;
				}

				// The building attack takes the troop-attack path for this cast; the flag brings
				// it back at the next StartCastSkill.
				if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackBuilding)
				{
					m_GoBackToAttackBuilding = true;
					m_State = ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackTargetTroops;
				}
			}
		}
		else
		{
			if (m_AIType == ENUM_AIType.ENUM_AIType_Assist)
			{
				// An assist unit whose partner is back to full HP ends the cycle and picks another
				// hurt ally; with none found, it returns to partner search.
				if (m_TargetTroops.m_TempCitizenData.hp >= m_TargetTroops.m_TempCitizenData.citizenAttr.final.maxHP)
				{
					EndAttackTargetTroops();

					SeekingBeAssistPartner(true);

					if (m_TargetTroops == null)
					{
						StartSeekingPartner();
					}

					return;
				}
			}
		}

		if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackTargetTroops)
		{
			// Spell_DelayTime is in milliseconds: 500 shows the Charge clip and effect and starts
			// the attack 0.5 s later. A delay of 0 skips the charge visuals.
			if (m_SkillCurrent.Spell_DelayTime > 0)
			{
				PlayAnimation(AngleBetweenTargetTroops(), "Charge");
				PlayChargeEffect();
			}

			Invoke("StartAttackTargetTroops", m_SkillCurrent.Spell_DelayTime / 1000.0f);
		}
		else if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackBuilding)
		{
			if (m_SkillCurrent.Spell_DelayTime > 0)
			{
				PlayAnimation(AngleBetweenTargetBuilding(), "Charge");
                PlayChargeEffect();
			}

			Invoke("StartAttackBuilding", m_SkillCurrent.Spell_DelayTime / 1000.0f);
		}
	}

	#region 攻擊建築物相關
	/*攻擊開始*/
	private void BeforeAttackBuilding()
	{
		// Checks that the target is set and still has HP, retargeting otherwise, then enters
		// AttackBuilding and starts the cast cycle.
		if (m_TargetBuilding == -1)
		{
			DetermineNextTarget();
			return;
		}

		if (Project2App.instance.combatManager.GetBuildingCombatData(m_TargetBuilding).hp <= 0)
		{
			m_TargetBuilding = -1;
			DetermineNextTarget();
			return;
		}

		m_State = ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackBuilding;

		PlayAnimation(AngleBetweenTargetBuilding(), "Charge");

		StartCastSkill();

		// Copies the node at m_PathNodeIndex into m_X and m_Y when that index lies within the
		// path.
		if (m_PathNodes.Count > m_PathNodeIndex)
		{
			m_X = m_PathNodes[m_PathNodeIndex].x;
			m_Y = m_PathNodes[m_PathNodeIndex].y;
		}
	}

	/*發動技能或者普通攻擊*/
	private void StartAttackBuilding()
	{
		// Seeking is turned off once the attack begins so the repeating scan does not pull the
		// unit away mid-attack.
		Invoke("DoAttackBuilding", 0);

		//防守部隊Seeking的StartAttackBuilding會進來這邊
		CancelInvoke("Seeking");
	}

	/// <summary>
	/// Plays the clip of whichever skill m_SkillCurrent is; damage comes later from that clip's hit
	/// or fire event. It repeats Touch_AttackCount times, Touch_AttackDelay ms apart: count 3 and
	/// delay 400 play at 0, 0.4 and 0.8 s, and then EndAttackBuilding runs.
	/// </summary>
	private void DoAttackBuilding()
	{
		if (m_SkillHP != null && m_SkillCurrent.GUID == m_SkillHP.GUID)
		{
			PlayAnimation(AngleBetweenTargetBuilding(), "Skill2");
		}
		if (m_SkillProbability != null && m_SkillCurrent.GUID == m_SkillProbability.GUID)
		{
			PlayAnimation(AngleBetweenTargetBuilding(), "Skill1");
		}
		if (m_SkillNormal != null && m_SkillCurrent.GUID == m_SkillNormal.GUID)
		{
			PlayAnimation(AngleBetweenTargetBuilding(), "Attack");
		}

		m_RepeatAttackCount++;

		if (m_RepeatAttackCount >= m_SkillCurrent.Touch_AttackCount)
		{
			m_RepeatAttackCount = 0;
			EndAttackBuilding();
		}
		else
		{
			Invoke("DoAttackBuilding", m_SkillCurrent.Touch_AttackDelay / 1000.0f);
		}
	}

	/// <summary>
	/// Schedules the next cast after delay × count / 1000 seconds, scaled by 100 / attackSpeed:
	/// delay 400, count 3 and attackSpeed 120 give 1.2 × 0.833 = 1.0 s, while attackSpeed 0 or
	/// below leaves 1.2 s. The time and interval are kept so ReCalculateAttackInvokeTime can
	/// rescale the wait when a buff lands.
	/// </summary>
	private void EndAttackBuilding()
	{
		m_AttackCounter++;

		float invokeTime = 0;

		if (m_TempCitizenData.citizenAttr.final.attackSpeed > 0)
		{
			invokeTime = m_SkillCurrent.Touch_AttackDelay * m_SkillCurrent.Touch_AttackCount / 1000.0f * (100f / (float)m_TempCitizenData.citizenAttr.final.attackSpeed);
		}
		else
		{
			invokeTime = m_SkillCurrent.Touch_AttackDelay * m_SkillCurrent.Touch_AttackCount / 1000.0f;
		}

		CancelInvoke("StartCastSkill");
		Invoke("StartCastSkill", invokeTime);

		m_lastAttackTime = Time.time;
		m_lastAttackTimeInterval = invokeTime;
	}

	/*判定所播放的動畫是否該加入動畫事件*/
	private void HitBuilding(string clipName)
	{
		// Maps the trimmed clip name to its skill template, plays the touch effect or support
		// action for its Touch_Target, then applies the skill to the target building.
		S_Skill_Tmp attackSkillTemplete = null;

		switch (clipName)
		{
			case "Attack-":
				attackSkillTemplete = m_SkillNormal;
				break;
			case "Skill1-":
				attackSkillTemplete = m_SkillProbability;
				break;
			case "Skill2-":
				attackSkillTemplete = m_SkillHP;
				break;
		}

		Building buildingAI = Project2App.instance.mapManager.FindBuilding(m_TargetBuilding);

		if (attackSkillTemplete.Touch_Target == 3)
		{
			buildingAI.PlayTouchEffect(attackSkillTemplete.GUID);
		}
		else if (attackSkillTemplete.Touch_Target == 1)
		{
			// Heal on the lowest-HP ally: a missing or defense-side target is swapped out for the
			// heal, and m_LastTargetTroops is put back afterwards.
			if (m_TargetTroops == null)
			{
				m_LastTargetTroops = m_TargetTroops;

				//為了避免運送的目標的  HP 在移動時被 HOTAnimator 改變, 只有在發動技能時取一次最低 HP 的目標
				m_TargetTroops = FindLowestHPTroops();
			}

			if (m_TargetTroops != null)
			{
				//自己修的，可以去修正路徑上HP最低的目標（因移動路徑而導致無法輔助）
				if (m_TargetTroops.m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
				{
					m_LastTargetTroops = m_TargetTroops;

					//為了避免運送的目標的  HP 在移動時被 HOTAnimator 改變, 只有在發動技能時取一次最低 HP 的目標
					m_TargetTroops = FindLowestHPTroops();
				}

				if (m_TargetTroops != null)
				{
					m_TargetTroops.PlayTouchEffect(attackSkillTemplete.GUID);
					m_TargetTroops.BeHeal(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, attackSkillTemplete.GUID, false);
				}

				m_TargetTroops = m_LastTargetTroops;
			}
		}
		else if (attackSkillTemplete.Touch_Target == 0)
		{
			if (m_TargetTroops == null)
			{
				m_LastTargetTroops = m_TargetTroops;
				m_TargetTroops = this;
			}

			if (m_TargetTroops != null)
			{
				//自己修的，可以去修正路徑上HP最低的目標（因移動路徑而導致無法輔助）
				if (m_TargetTroops.m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
				{
					m_LastTargetTroops = m_TargetTroops;
					m_TargetTroops = this;
				}

				if (m_TargetTroops != null)
				{
					m_TargetTroops.PlayTouchEffect(attackSkillTemplete.GUID);
					m_TargetTroops.BeHeal(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, attackSkillTemplete.GUID, false);
				}

				m_TargetTroops = m_LastTargetTroops;
			}
		}
		else if (attackSkillTemplete.Touch_Target == 2)
		{
			PlayTouchEffect(attackSkillTemplete.GUID);
		}


		//首次擊中的目標作用
		if (buildingAI.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, attackSkillTemplete.GUID, false, 1) == true)
		{
			//死亡
			m_TargetBuilding = -1;
			// BeAttack returned true, so the building is gone: pending casts and attack starts for
			// it are cancelled before a new target is chosen.
			CancelInvoke("StartCastSkill");
			CancelInvoke("StartAttackBuilding");

			DetermineNextTarget();
		}
	}

	/*建築物死亡*/
	public void OnBuildingBeDestroy()
	{
		// Under tactical targeting the unit always drops its order and retargets. Otherwise it
		// retargets only while walking to or attacking a building; a unit chasing or fighting
		// troops keeps its target.
		if (m_IsAffectByTargetingTactical)
		{
			m_IsAffectByTargetingTactical = false;
			HideTacticalTargetingGraphic();

			m_TargetBuilding = -1;
			DetermineNextTarget();
		}
		else
		{
			switch (m_State)
			{
				case ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToBuilding:
				case ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackBuilding:
				{
					m_TargetBuilding = -1;
					DetermineNextTarget();
					break;
				}
			}
		}
	}
	#endregion

	#region 攻擊士兵單位相關
	/*攻擊士兵開始*/
	protected override void BeforeAttackTargetTroops()
	{
		//自己修的
		if (m_AIType == ENUM_AIType.ENUM_AIType_Assist)
		{
            // Assist units check the renderer rather than Invisible; a hidden or dead partner
            // sends them back to partner search.
            if (m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0 || !m_TargetTroops.gameObject.renderer.enabled)
			{
				m_TargetTroops = null;

				//開始SeekingPartner
				StartSeekingPartner();
				return;
			}
		}
		else
		{
			if (m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0 || m_TargetTroops.Invisible)
			{
				m_TargetTroops = null;
				DetermineNextTarget();
				return;
			}
		}

		// Set before StartCastSkill so that it picks the skill meant for a citizen target.
		m_State = ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackTargetTroops;

		base.BeforeAttackTargetTroops();

		StartCastSkill();
	}

	/// <summary>
	/// Runs after the charge delay, so the target is checked again; it may have died or vanished
	/// during the wait.
	/// </summary>
	private void StartAttackTargetTroops()
	{
		if (m_AIType == ENUM_AIType.ENUM_AIType_Assist)
		{
			if (m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0 || !m_TargetTroops.gameObject.renderer.enabled)
			{
				m_TargetTroops = null;

				//開始SeekingPartner
				StartSeekingPartner();
                return;
			}
		}
		else
		{
			if (m_TargetTroops == null || m_TargetTroops.m_TempCitizenData.hp <= 0 || m_TargetTroops.Invisible)
			{
				m_TargetTroops = null;
				DetermineNextTarget();
				return;
			}
		}

		DoAttackTargetTroops();
	}

	/// <summary>
	/// Mirrors DoAttackBuilding: repeats Touch_AttackCount times, Touch_AttackDelay ms apart. A
	/// target lost in between ends the cycle at once with the repeat count reset.
	/// </summary>
	protected void DoAttackTargetTroops()
	{
		if (m_TargetTroops == null)
		{
			m_RepeatAttackCount = 0;
			EndAttackTargetTroops();
			return;
		}

		base.DoAttackTargetTroops();

		m_RepeatAttackCount++;

		if (m_RepeatAttackCount >= m_SkillCurrent.Touch_AttackCount)
		{
			m_RepeatAttackCount = 0;
			EndAttackTargetTroops();
		}
		else
		{
			Invoke("DoAttackTargetTroops", m_SkillCurrent.Touch_AttackDelay / 1000.0f);
		}
	}

	/// <summary>
	/// With no target it returns without scheduling StartCastSkill, so the cycle halts until
	/// something else retargets. A damage skill whose target has left range restarts the chase;
	/// otherwise the next cast uses the same cooldown formula as EndAttackBuilding.
	/// </summary>
	private void EndAttackTargetTroops()
	{
		m_AttackCounter++;

		if (m_TargetTroops == null)
		{
			return;
		}

		if (!IsTargetInAttackRange() && m_SkillCurrent.Touch_Target == 3)
		{
			StartMoveToTargetTroops(m_TargetTroops);
		}
		else
		{
			float invokeTime = 0;

			if (m_TempCitizenData.citizenAttr.final.attackSpeed > 0)
			{
				invokeTime = m_SkillCurrent.Touch_AttackDelay * m_SkillCurrent.Touch_AttackCount / 1000.0f * (100f / (float)m_TempCitizenData.citizenAttr.final.attackSpeed);
			}
			else
			{
				invokeTime = m_SkillCurrent.Touch_AttackDelay * m_SkillCurrent.Touch_AttackCount / 1000.0f;
			}

			CancelInvoke("StartCastSkill");
			Invoke("StartCastSkill", invokeTime);

			m_lastAttackTime = Time.time;
			m_lastAttackTimeInterval = invokeTime;
		}
	}

	/*判定所播放的動畫是否該加入動畫事件*/
	private void HitTargetTroops(string clipName)
	{
		// Resolves a hit event. With no target only a lowest-HP-ally heal goes on, and a target
		// already at 0 HP ends it. Splash through RangeAttack runs only when there is a target;
		// the main target is handled by the Touch_Target branches below.
		S_Skill_Tmp attackSkillTemplete = null;

		switch (clipName)
		{
			case "Attack-":
				attackSkillTemplete = m_SkillNormal;
				break;
			case "Skill1-":
				attackSkillTemplete = m_SkillProbability;
				break;
			case "Skill2-":
				attackSkillTemplete = m_SkillHP;
				break;
		}

		if (m_TargetTroops == null)
		{
			if (attackSkillTemplete.Touch_Target == 1)
			{
				//為了恢復
			}
			else
			{
				return;
			}
		}
		else if(m_TargetTroops.m_TempCitizenData.hp <= 0)
		{
			return;
		}

		if (m_TargetTroops != null)
		{
			RangeAttack(attackSkillTemplete);
		}

		if (attackSkillTemplete.Touch_Target == 3)
		{
			m_TargetTroops.PlayTouchEffect(attackSkillTemplete.GUID);

			// True means the target died: the pending cast is cancelled and a new target is
			// chosen.
			if (m_TargetTroops.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, attackSkillTemplete.GUID, false, 1) == true)
			{
				//死亡
				CancelInvoke("StartCastSkill");
				m_TargetTroops = null;
				DetermineNextTarget();
			}
		}
		else if (attackSkillTemplete.Touch_Target == 1)
		{
			//自己修的
			if (m_AIType != ENUM_AIType.ENUM_AIType_Assist)
			{
				// A heal never lands on an enemy: a missing or defense-side target is swapped for
				// the lowest-HP ally, and the saved target is restored afterwards.
				if (m_TargetTroops == null)
				{
					m_LastTargetTroops = m_TargetTroops;

					//為了避免運送的目標的  HP 在移動時被 HOTAnimator 改變, 只有在發動技能時取一次最低 HP 的目標
					m_TargetTroops = FindLowestHPTroops();
				}

				if (m_TargetTroops != null)
				{
					//自己修的，可以去修正路徑上HP最低的目標（因移動路徑而導致無法輔助）
					if (m_TargetTroops.m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
					{
						m_LastTargetTroops = m_TargetTroops;

						//為了避免運送的目標的  HP 在移動時被 HOTAnimator 改變, 只有在發動技能時取一次最低 HP的目標
						m_TargetTroops = FindLowestHPTroops();
					}

					if (m_TargetTroops != null)
					{
						m_TargetTroops.PlayTouchEffect(attackSkillTemplete.GUID);
						m_TargetTroops.BeHeal(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, attackSkillTemplete.GUID, false);
					}

					m_TargetTroops = m_LastTargetTroops;
				}
			}
			else
			{
				// Assist units heal their partner directly, then look again for a hurt ally,
				// passing over full-HP units of their own type.
				m_TargetTroops.PlayTouchEffect(attackSkillTemplete.GUID);
				m_TargetTroops.BeHeal(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, attackSkillTemplete.GUID, false);
				SeekingBeAssistPartner(true);

				if (m_TargetTroops == null)
				{
					StartSeekingPartner();
				}
			}
		}
		else if (attackSkillTemplete.Touch_Target == 0 || attackSkillTemplete.Touch_Target == 4)
		{
			if (m_TargetTroops == null)
			{
				m_LastTargetTroops = m_TargetTroops;
				m_TargetTroops = this;
			}

			if (m_TargetTroops != null)
			{
				//自己修的，可以去修正路徑上HP最低的目標（因移動路徑而導致無法輔助）
				if (m_TargetTroops.m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
				{
					m_LastTargetTroops = m_TargetTroops;
					m_TargetTroops = this;
				}

				if (m_TargetTroops != null)
				{
					m_TargetTroops.PlayTouchEffect(attackSkillTemplete.GUID);

					if (attackSkillTemplete.Touch_Target == 0)
					{
						m_TargetTroops.BeHeal(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, attackSkillTemplete.GUID, false);
					}
					else if (attackSkillTemplete.Touch_Target == 4)
					{
						// Touch_Target 4 makes the unit invisible; under tactical targeting the
						// order is issued again on the same building with no troop to return to.
						m_TargetTroops.SetInvisible(true);

						if (m_IsAffectByTargetingTactical)
						{
							m_LastTargetTroops = null;
							DoTacticalTargeting(m_TargetBuilding);
						}
					}
				}

				m_TargetTroops = m_LastTargetTroops;
			}
		}
		else if (attackSkillTemplete.Touch_Target == 2)
		{
			PlayTouchEffect(attackSkillTemplete.GUID);
		}
	}

	/// <summary>
	/// 技能打擊
	/// </summary>
	/// <param name="skillTemplete">技能次體</param>
	private void RangeAttack(S_Skill_Tmp skillTemplete)
	{
		// Splash only for angles from just above 0 up to 360. The attack collider is scaled to
		// Touch_Range / 8 for the duration, so Touch_Range 16 gives scale 2 and the in-range tests
		// below use the skill's radius; the original scale is restored at the end.
		if (skillTemplete.Touch_Angle > 0 && skillTemplete.Touch_Angle <= 360) 
		{
			//暫存角色碰撞體比例，再重新設定角色碰撞體比例
			Vector3 scale = m_AttackRangeCollider.transform.localScale;
			m_AttackRangeCollider.transform.localScale = new Vector3(skillTemplete.Touch_Range / 8.0f, skillTemplete.Touch_Range / 8.0f, 1);

			//守方部隊運算; heals (Touch_Target 1 and 0) go over the unit's own side instead
			List<Troops> defenseTroops = (skillTemplete.Touch_Target == 1 || skillTemplete.Touch_Target == 0) ? Project2App.instance.combatManager.GetOffenseTroops().ConvertAll<Troops>(t => t) : Project2App.instance.combatManager.GetDefenseTroops().ConvertAll<Troops>(t => t);

			// Heals (Touch_Target 1 or 0) scan the unit's own side, every other skill scans
			// defenders. Missing, inactive or hidden objects are skipped.
			for (int i = 0; i < defenseTroops.Count; ++i) 
			{
				//是否有該對象、角色是否被啟動、角色的3D物件是否存在
				if (defenseTroops [i].gameObject != null && defenseTroops[i].gameObject.activeInHierarchy &&  defenseTroops[i].gameObject.renderer.enabled) 
				{
					// At 360 degrees every unit in range is affected. Below that, a unit counts
					// when the angle from AngleBetweenMainAndSecondTarget, both points raised by
					// 55, is under half the skill angle, so Touch_Angle 90 accepts up to 45
					// degrees. Damage and heals skip the main target, which the caller handles;
					// Touch_Target 2 hits everyone who passes.
					AITroops troopsAI = defenseTroops [i].gameObject.GetComponent<AITroops> ();

					//是否影響軍隊及是否在技能範圍
					if (CheckSkillEffectCitizen (skillTemplete, troopsAI.m_CitizenTemplete) && IsTargetInAttackRange(troopsAI)) 
					{
						//If 360 attack all
						if (skillTemplete.Touch_Angle == 360) 
						{
							//If 技能的目標 == 傷害, 範圍內攻擊非主目標的角色
							if (skillTemplete.Touch_Target == 3 && defenseTroops [i].gameObject != ((GameObject)m_TargetTroops.gameObject).gameObject) 
							{ 
								troopsAI.BeAttack (ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID, true, 1.0f);
							}
							else
							{
								//If 技能的目標 == 自我, 友軍最低血量, 範圍內攻擊非主目標的角色
								if (skillTemplete.Touch_Target == 1 || skillTemplete.Touch_Target == 0 ) 
								{ 
									//對目標輔助的血清時要排除首次接受攻擊的目標
									if (defenseTroops [i].gameObject != ((GameObject)m_TargetTroops.gameObject).gameObject) 
									{ 
										troopsAI.BeHeal (ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID, true);
									}
								} 

								//If 技能的目標 == 範圍內地面及空中, 進行攻擊
								if (skillTemplete.Touch_Target == 2 ) 
								{
									troopsAI.BeAttack (ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID, true, 1.0f);
								} 
							}
						} 
						else 
						{
							//取攻擊者之後, 以掃描到的目標之敵人計算角度
							float angle = AngleBetweenMainAndSecondTarget (m_TargetTroops.gameObject, 55, defenseTroops [i].gameObject, 55);
							//If 角度在設定範圍內
							if (angle < skillTemplete.Touch_Angle / 2.0f) 
							{ 
								//If 技能的目標 == 傷害, 範圍內攻擊非主目標的角色
								if (skillTemplete.Touch_Target == 3 && defenseTroops [i].gameObject != ((GameObject)m_TargetTroops.gameObject).gameObject) 
								{
									//因為自己打的時候已經更新過方向, 所以這裡不需再次矯正, 直接給另外兩個人 false
									troopsAI.BeAttack (ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID, true, 1.0f);
								}
								else
								{
									//If 技能的目標 == 自我, 友軍最低血量, 範圍內攻擊非主目標的角色
									if (skillTemplete.Touch_Target == 1 || skillTemplete.Touch_Target == 0 ) 
									{ 
										//If 敵方單位不等於攻擊者
										if (defenseTroops [i].gameObject != ((GameObject)m_TargetTroops.gameObject).gameObject)
										{ 
											//因為自己打的時候已經更新過方向, 所以這裡不需再次矯正, 直接給另外兩個人 false
											troopsAI.BeHeal (ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID, true);
										}
									} 

									//If 技能的目標 == 範圍內地面及空中, 進行攻擊
									if (skillTemplete.Touch_Target == 2 ) 
									{
										troopsAI.BeAttack (ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID, true, 1.0f);
									}
								}
							}
						}
					}
				}
			}
					
			//攻方部隊運算(目前沒有技能可以影響建築物, 但還是跑一次確認一下)
			foreach (var value in Project2App.instance.combatManager.DefenseSideRoleData.buildingData)
			{
				// Buildings come from the defense role data and are filtered by
				// CheckSkillEffectUnit and the rescaled attack range. A missing template for any
				// entry logs and returns at once.
				S_Unit_Tmp buildingTemplete = GameDataDB.UnitDB.GetData(value.Value.tmpID);

				if (buildingTemplete == null)
				{
					Debug.Log("buildingTemplete == null!!");
					return;
				}

				if (CheckSkillEffectUnit(skillTemplete, buildingTemplete))
				{
					Building buildingAI = Project2App.instance.mapManager.FindBuilding(value.Value.guid);

					if (IsBuildingInAttackRange(buildingAI))
					{
						if (skillTemplete.Touch_Angle == 360)
						{
							//If 技能的目標 == 傷害, 條件是否影響黑幫與傷害
							if (skillTemplete.Touch_Target == 3 || skillTemplete.Touch_Target == 2)
							{
								buildingAI.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID, true, 1.0f);
							}
						}
						else
						{
							// Cone test for a building: each of its 20 perimeter points is
							// measured from the main target, raised by 55; the first point inside
							// half the angle hits the building once and ends the loop.
							for (int i = 0; i < 20; ++i) 
							{
								Vector3 attacker_Location = new Vector3(buildingAI.m_SelfRangeCollider.transform.position.x + buildingAI.m_SelfRangeColliderPoints [i].x, buildingAI.m_SelfRangeCollider.transform.position.y + buildingAI.m_SelfRangeColliderPoints[i].y, m_TargetTroops.gameObject.transform.position.z);

								Vector3 target_location = new Vector3(m_TargetTroops.gameObject.transform.position.x, m_TargetTroops.gameObject.transform.position.y, m_TargetTroops.gameObject.transform.position.z);
								target_location.y += 55;

								float angle = AngleBetweenTwoPoint (target_location, attacker_Location);

								if (angle < skillTemplete.Touch_Angle / 2.0f) {
									buildingAI.BeAttack (ENUM_AttackerType.ENUM_AttackerType_Citizen, m_GUID, skillTemplete.GUID, true, 1.0f);
									break;
								}
							}
						}
					}
				}
			}

			m_AttackRangeCollider.transform.localScale = scale;
		}
	}

	/// <summary>
	/// Projectile kill callback; mirrors the melee kill handling in HitTargetTroops.
	/// </summary>
	public void OnProjectileKillTargetTroops()
	{
		CancelInvoke("StartCastSkill");
		m_TargetTroops = null;
		DetermineNextTarget();
	}

	public void OnProjectileKillTargetBuilding()
	{
		// Projectile kill callback; mirrors the building kill handling in HitBuilding.
		m_TargetBuilding = -1;
		CancelInvoke("StartCastSkill");
		CancelInvoke("StartAttackBuilding");
		DetermineNextTarget();
	}
	#endregion

	/// <summary>
	/// Triggered by the "deadskill" frame event. With the unit as its own target, RangeAttack
	/// measures cones from it and leaves it out as the main target; m_SkillHP is the skill used.
	/// </summary>
	private void DoDeadSkillAttack()
	{
		m_TargetTroops = this;
		PlayTouchEffect(m_SkillHP.GUID);
		RangeAttack(m_SkillHP);
	}
	#region 部隊統帥技能
	/// <summary>
	/// Orders the unit onto building guid. Outside replay a building with no HP is refused, while
	/// in replay the order goes ahead regardless; a unit in Stop is refused too. A unit already
	/// attacking that building keeps attacking, any other is sent there through
	/// StartMoveToBuilding. The unit moves from the old building's attacker list to the new one,
	/// then the flag and marker are set and Seeking is cancelled so it does not switch away.
	/// </summary>
	public bool DoTacticalTargeting(int guid)
	{
		if (Project2App.instance.combatManager.GetBuildingCombatData(guid).hp <= 0 && !Project2App.instance.combatManager.IsReplayMode)
		{
			return false;
		}

		if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_Stop)
		{
			return false;
		}

		if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToBuilding)
		{
			transform.DOKill();
		}
		else if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackBuilding)
		{
			if (m_TargetBuilding != guid)
			{
				m_Animator.Stop();
			}
		}

		if (m_IsAffectByTargetingTactical)
		{
			Building buildingAI = Project2App.instance.mapManager.FindBuilding(m_TargetBuilding);
			buildingAI.RemoveTacticalTargetingAttacker(this);
		}

		if (m_State != ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackBuilding || m_TargetBuilding != guid)
		{
			m_TargetBuilding = guid;
			m_TargetTroops = null;
			StartMoveToBuilding(guid);
		}

		Building newBuildingAI = Project2App.instance.mapManager.FindBuilding(m_TargetBuilding);

		if (newBuildingAI != null)
		{
			newBuildingAI.AddTacticalTargetingAttacker(this);
		}

		m_IsAffectByTargetingTactical = true;

		ShowTacticalTargetingGraphic();

		CancelInvoke("Seeking");

		return true;
	}
	#endregion

	/// <summary>
	/// A building is in range when any of its 20 precomputed perimeter points, offset by its range
	/// collider's position, lies inside this unit's 2D attack collider.
	/// </summary>
	protected bool IsBuildingInAttackRange(Building building)
	{
		for (int i = 0; i < 20; ++i)
		{
			//加上偏牆量
			Vector2 worldPoint = new Vector2(building.m_SelfRangeCollider.transform.position.x + building.m_SelfRangeColliderPoints[i].x, building.m_SelfRangeCollider.transform.position.y + building.m_SelfRangeColliderPoints[i].y);

			if (m_AttackRangeCollider.collider2D.OverlapPoint(worldPoint))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Looks the building up by GUID and runs the perimeter test on it.
	/// </summary>
	private bool IsBuildingInAttackRange(int buildingGUID)
	{
		Building building = Project2App.instance.mapManager.FindBuilding(buildingGUID);

		return IsBuildingInAttackRange(building);
	}

	/// <summary>
	/// Seeking only hands over buildings already in range, so no path is planned: the current tile
	/// is reserved and ReachDestination starts the attack. With moveSpeed of 0 or less the target
	/// is recorded but no attack begins here.
	/// </summary>
	private void SeekingSwitchToAttackBuilding(int guid)
	{
		transform.DOKill();
		CancelInvoke("Seeking");

		int tileIndex = Project2App.instance.combatManager.GetCombatTileIndex(m_X, m_Y);

		m_State = ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToBuilding;
		m_TargetBuilding = guid;

		if (m_TempCitizenData.citizenAttr.final.moveSpeed > 0)
		{
			ReachDestination();
			//destroyTower成功後才會從TileMap移除
			m_TargetCombatTile = tileIndex;
			Project2App.instance.combatManager.GetCombatTile(m_TargetCombatTile).GetComponent<CombatTile>().SetOccupy(true);
		}
	}

	/// <summary>
	/// Idle state for assist units: SeekingPartner runs every 0.1 s until it finds someone. The
	/// idle pose faces the direction stored on the second-to-last path node, or NW when the path
	/// has fewer than two nodes.
	/// </summary>
	private void StartSeekingPartner()
	{
		m_TargetTroops = null;
		m_State = ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_SeekingPartner;

		CancelInvoke ("SeekingPartner");
		InvokeRepeating("SeekingPartner", 0.0001f, 0.1f);

		//播放Idle動畫
		m_Animator.Stop();

		if(m_PathNodes.Count < 2)
			PlayAnimation(eDirection.DIR_NW, "Idle");
		else
			PlayAnimation(m_PathNodes[m_PathNodes.Count - 2].dir, "Idle");
	}

	/// <summary>
	/// Picks the nearest living, visible ally other than itself by world distance. Allies of
	/// another AI type qualify at any HP and allies of the same type only when hurt, so two assist
	/// units do not pair up while both are at full HP. On success the scan stops and the chase
	/// begins; Update starts healing once in range.
	/// </summary>
	private void SeekingPartner()
	{
		AIOffenseTroops partnerTroopsAI = null;
		float distance = 999999;

		List<OffenseTroops> offenseTroopsList = Project2App.instance.combatManager.GetOffenseTroops();

		for (int i = 0; i < offenseTroopsList.Count; ++i)
		{
			if (offenseTroopsList[i].gameObject != null)
			{
				AIOffenseTroops troopsAI = offenseTroopsList[i].gameObject.GetComponent<AIOffenseTroops>();

				//排除自己
				if (troopsAI != this)
				{
					if (troopsAI.m_TempCitizenData.hp > 0)
					{
						if (offenseTroopsList[i].gameObject.renderer.enabled)
						{
							if (troopsAI.m_AIType != m_AIType ||
								(troopsAI.m_AIType == m_AIType && troopsAI.m_TempCitizenData.hp < troopsAI.m_TempCitizenData.citizenAttr.final.maxHP))
							{
								float _distance = Vector3.Distance(transform.position, troopsAI.transform.position);

								if (_distance < distance)
								{
									distance = _distance;
									partnerTroopsAI = troopsAI;
								}
							}
						}
					}
				}
			}
		}

		if (partnerTroopsAI != null)
		{
			transform.DOKill();
			CancelInvoke("SeekingPartner");
			StartMoveToTargetTroops(partnerTroopsAI);
		}
	}

	//返回最近、最小的百分比
	private AIOffenseTroops SeekingBeAssistPartner(bool isExcludeAssist)
	{
		// Returns the ally in seek range with the lowest HP fraction: 30/100 = 0.3 beats 50/80 =
		// 0.625. The search starts at 1 with a strict comparison, so full-HP allies are never
		// picked. isExcludeAssist adds the hurt-only rule for same-type allies that SeekingPartner
		// uses. m_TargetTroops changes only when someone is found.
		AIOffenseTroops partnerTroopsAI = null;
		float minPercent = 1;

		List<OffenseTroops> offenseTroopsList = Project2App.instance.combatManager.GetOffenseTroops();

		for (int i = 0; i < offenseTroopsList.Count; ++i)
		{
			if (offenseTroopsList[i].gameObject != null)
			{
				AIOffenseTroops troopsAI = offenseTroopsList[i].gameObject.GetComponent<AIOffenseTroops>();

				//排除自己
				if (troopsAI != this)
				{
					if (troopsAI.m_TempCitizenData.hp > 0)
					{
						if (offenseTroopsList[i].gameObject.renderer.enabled)
						{
							if (isExcludeAssist)
							{
								if (troopsAI.m_AIType != m_AIType ||
									(troopsAI.m_AIType == m_AIType && troopsAI.m_TempCitizenData.hp < troopsAI.m_TempCitizenData.citizenAttr.final.maxHP))
								{
									if (IsTargetInSeekRange(troopsAI))
									{
										float _percent = troopsAI.m_TempCitizenData.hp / (float)troopsAI.m_TempCitizenData.citizenAttr.final.maxHP;

										if (_percent < minPercent)
										{
											minPercent = _percent;
											partnerTroopsAI = troopsAI;
										}
									}
								}
							}
							else
							{
								if (IsTargetInSeekRange(troopsAI))
								{
									float _percent = troopsAI.m_TempCitizenData.hp / (float)troopsAI.m_TempCitizenData.citizenAttr.final.maxHP;

									if (_percent < minPercent)
									{
										minPercent = _percent;
										partnerTroopsAI = troopsAI;
									}
								}
							}
						}
					}
				}
			}
		}

		if (partnerTroopsAI != null)
		{
			transform.DOKill();
			m_TargetTroops = partnerTroopsAI;
		}

		return partnerTroopsAI;
	}

	/// <summary>
	/// Offense units take no extra action when hit.
	/// </summary>
	protected override void OnBeAttack(ENUM_AttackerType attackerType, int attackerGuid, int skillID)
	{

	}

	/// <summary>
	/// Outside replay the death is recorded with its time relative to combat start. Timers and
	/// movement stop, the sprite turns half transparent and the Dead clip plays: the polymorph clip
	/// while polymorphed, otherwise facing the troop or building target when there is one.
	/// </summary>
	protected override void OnDead(ENUM_AttackerType attackerType, int attackerGUID, int skillID)
	{
		if (!Project2App.instance.combatManager.IsReplayMode)
		{
            ReplayKeyData data = new ReplayKeyData();
            data.time = Time.time - Project2App.instance.combatManager.GetCombatData().combatStartTime;
            data.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_OffenseTroopDead;
            data.guid = m_GUID;

            Project2App.instance.combatManager.AddReplayKeyData(data);
		}

		transform.DOKill();
		CancelInvoke();
		base.Stop();

		m_Sprite.color = new Color(1f, 1f, 1f, 0.5f);
        
		if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_Polymorph)
		{
			m_Animator.Play("Dead");
		}
		else if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackTargetTroops)
		{
			if (m_TargetTroops == null || m_TargetTroops == this)
			{
				PlayAnimation("Dead");
			}
			else
			{
				PlayAnimation(AngleBetweenTargetTroops(), "Dead");
			}
		}
		else
		{
			if (m_TargetBuilding == -1)
			{
				PlayAnimation("Dead");
			}
			else
			{
				PlayAnimation(AngleBetweenTargetBuilding(), "Dead");
			}
		}

		// From here on DetermineNextTarget ignores any callback that still arrives.
		m_State = ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_Dead;

		if (m_TargetCombatTile != -1)
		{
			Project2App.instance.combatManager.GetCombatTile(m_TargetCombatTile).GetComponent<CombatTile>().SetOccupy(false);
		}

		if (m_IsAffectByTargetingTactical)
		{
			Building buildingAI = Project2App.instance.mapManager.FindBuilding(m_TargetBuilding);

			if (buildingAI != null)
			{
				buildingAI.RemoveTacticalTargetingAttacker(this);
			}

			m_IsAffectByTargetingTactical = false;
			HideTacticalTargetingGraphic();
		}
        Project2App.instance.combatManager.OnOffenseTroopsDead(m_GUID);
		HideHPBar();
		// Remove runs after one second, which leaves time for the death clip.
		Invoke("Remove", 1.0f);
	}

#region Buff
    /// <summary>
    /// Rescales the wait before the next cast to the new attack speed.
    /// </summary>
    protected override void OnBuff(S_Skill_Tmp skillTmp)
	{
		ReCalculateAttackInvokeTime(skillTmp);
	}

	protected override void OnDeBuff(S_Skill_Tmp skillTmp)
	{
		// 99999 resets the running minimum that ReCalculateAttackInvokeTime keeps in
		// m_leftTimeInterval.
		m_leftTimeInterval = 99999;

		// A chase is planned again, and a building walk that is not a tactical order picks a new
		// target.
		if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToTargetTroops)
		{
			StartMoveToTargetTroops(m_TargetTroops);
		}
		else if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToBuilding
				&& m_IsAffectByTargetingTactical == false)
		{
			DetermineNextTarget();
		}
	}

	/// <summary>
	/// Only acts while StartCastSkill is pending. The remaining wait is the last interval minus the
	/// time since it was set. With attackSpeed above 0 the remainder is scaled by the new full
	/// interval over the old one: 0.6 s left of 1.2 s with a new full interval of 0.8 s gives 0.4
	/// s. Otherwise the wait becomes Buff_EffectTime in seconds plus the smallest remainder seen,
	/// so 2000 ms and 0.5 s give 2.5 s. The new wait becomes the baseline for the next rescale.
	/// </summary>
	private void ReCalculateAttackInvokeTime(S_Skill_Tmp skillTmp)
	{
		if (m_SkillCurrent == null)
		{
			return;
		}

		if (IsInvoking("StartCastSkill"))
		{
			CancelInvoke("StartCastSkill");

			float timeInterval = m_lastAttackTimeInterval - (Time.time - m_lastAttackTime);
			m_leftTimeInterval = Mathf.Min(timeInterval, m_leftTimeInterval);

			float temp;
			float invokeTime;

			if (m_TempCitizenData.citizenAttr.final.attackSpeed > 0)
			{
				temp = m_SkillCurrent.Touch_AttackDelay * m_SkillCurrent.Touch_AttackCount / 1000.0f * (100f / (float)m_TempCitizenData.citizenAttr.final.attackSpeed);

				invokeTime = timeInterval * (temp / m_lastAttackTimeInterval);
			}
			else
			{
				temp = skillTmp.Buff_EffectTime / 1000.0f + m_leftTimeInterval;
				invokeTime = temp;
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
#endregion

#region 變羊相關
	/*變羊開始*/
	public void Polymorph(S_Skill_Tmp skill)
	{
		// Saves the normal clip library, then loads the polymorph one; if that is missing the unit
		// goes on acting as before. Stop pauses the animator and cancels every timer, so the new
		// Idle clip is resumed explicitly and EndPolymorph is scheduled only after Stop.
		m_AnimationLibrary = m_Animator.Library;
		tk2dSpriteAnimation animationLibrary = Resources.Load("Tilesets/PolymorphAnimation", typeof(tk2dSpriteAnimation)) as tk2dSpriteAnimation;

		if (animationLibrary == null)
		{
			Debug.LogWarning("Resources tk2dSpriteAnimation can't find! , AnimationName: PolymorphAnimation");
			return;
		}

		Stop();

		m_Animator.Library = animationLibrary;
		m_Animator.Play("Idle");
		m_Animator.Resume();

		GameObject prefab = Resources.Load("Prefabs/Effect/PolymorphTrap_fog") as GameObject;

		if (prefab == null)
		{
			Debug.LogError("變羊特效不存在: Prefabs/Effect/PolymorphTrap_fog");
		}
		else
		{
			GameObject effect = (GameObject)Instantiate(prefab);
			effect.transform.parent = m_APFeet;
			effect.transform.localPosition = new Vector3(0, 0, -0.001f);
			// The fog effect destroys itself after 3 seconds.
			Destroy(effect, 3);
		}

		m_State = ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_Polymorph;
		// Buff_EffectTime is in milliseconds: 3000 keeps the unit polymorphed for 3 s.
		Invoke("EndPolymorph", skill.Buff_EffectTime / 1000.0f);
	}

	/// <summary>
	/// Puts the clip library back and restarts targeting through InitPosition, then tells each
	/// defender whose target is this unit that the polymorph has ended.
	/// </summary>
	private void EndPolymorph()
	{
		m_Animator.Library = m_AnimationLibrary;
		InitPosition(m_X, m_Y);

		GameObject prefab = Resources.Load("Prefabs/Effect/PolymorphTrap_fog") as GameObject;

		if (prefab == null)
		{
			Debug.LogError("變羊特效不存在: Prefabs/Effect/PolymorphTrap_fog");
		}
		else
		{
			GameObject effect = (GameObject)Instantiate(prefab);
			effect.transform.parent = m_APFeet;
			effect.transform.localPosition = new Vector3(0, 0, -0.001f);
			Destroy(effect, 3);
		}

		Project2App.PlaySoundEffectOneShotByGUID(20511);

		//重起目標
		List<DefenseTroops> defenseTroops = Project2App.instance.combatManager.GetDefenseTroops();

		for (int i = 0; i < defenseTroops.Count; ++i) 
		{
			if (defenseTroops[i].gameObject != null) 
			{
				AIDefenseTroops _troops = defenseTroops[i].gameObject.GetComponent<AIDefenseTroops>();

				if (_troops != null)
				{
					if (_troops.m_TargetTroops != null)
					{
						if (_troops.m_TargetTroops.m_GUID == m_GUID)
						{
							defenseTroops[i].gameObject.GetComponent<AIDefenseTroops>().OnTargetEndPolymorph();
						}
					}
				}
			}
		}
	}
#endregion

	//離開畫面停頓
	public void SlidePause()
	{
		// Takes the unit off the field: it stops, hides the renderer, moves to z 100, clears any
		// buff and is reported to the combat manager through the same call as a death. Checks
		// elsewhere that test the renderer pass over it while it is hidden.
		Stop();

		base.gameObject.renderer.enabled = false;
		base.gameObject.transform.position = new Vector3(base.gameObject.transform.position.x, base.gameObject.transform.position.y, 100);

		if (m_BuffSkill != null)
		{
			CleanBuff();
		}

		Project2App.instance.combatManager.OnOffenseTroopsDead(m_GUID);
	}

	//回到畫面發動技能
	public void SlideDePause(CombatTile tile, AIBananaTrap trap, int length)
	{
		// Brings the unit back stunned on tile. The last three characters of the current clip name
		// are reused so the Stun clip faces the same way. base.InitPosition places it without
		// choosing a target; EndDizzy does that when the stun ends.
		m_Animator.Resume();

		string dirIndex = m_Animator.CurrentClip.name.Substring(m_Animator.CurrentClip.name.Length - 3);
		m_Animator.Play("Stun" + dirIndex);
		
		base.InitPosition(tile.x, tile.y);

		// The stun lasts (1 + length / Touch_Range) × Buff_EffectTime / 1000 seconds: length 6,
		// range 3 and 1000 ms give 3 s. The head effect is destroyed after the same time.
		float stunTime = (1 + length / trap.Skill.Touch_Range) * (trap.Skill.Buff_EffectTime / 1000.0f);

		Invoke("EndDizzy", stunTime);

		GameObject prefab = Resources.Load("Prefabs/Effect/1000022f") as GameObject;

		if (prefab == null)
		{
			Debug.LogError("暈眩特效不存在: Prefabs/Effect/1000022f");
		}
		else
		{
			GameObject effect = (GameObject)Instantiate(prefab);
			effect.transform.parent = m_APHead;
			effect.transform.localPosition = new Vector3(0, 0, -0.001f);
			Destroy(effect, stunTime);
		}
	}

	/// <summary>
	/// The full InitPosition also flags the road and picks a new target.
	/// </summary>
	private void EndDizzy()
	{
		InitPosition(m_X, m_Y);
	}

	/// <summary>
	/// Shows the marker and plays one-shot sound effects, one of them chosen by the unit's SexType.
	/// </summary>
	public void ShowTacticalTargetingGraphic()
	{
		m_UITacticalTargetingGraphic.SetActive(true);

		Project2App.PlaySoundEffectOneShotByGUID(20221);

		if (m_CitizenTemplete.SexType == ENUM_SexType.ENUM_SexType_Male)
		{
			Project2App.PlaySoundEffectOneShotByGUID(20221);
		}
		else if (m_CitizenTemplete.SexType == ENUM_SexType.ENUM_SexType_Female)
		{
			Project2App.PlaySoundEffectOneShotByGUID(20222);
		}
		else
		{
			Project2App.PlaySoundEffectOneShotByGUID(20221);
		}
	}

	public void HideTacticalTargetingGraphic()
	{
		m_UITacticalTargetingGraphic.SetActive(false);
	}

	/// <summary>
	/// True when no combat tile within attack range of the building exists, no A* path reaches it,
	/// or the path has at least sightRange × 1.5 steps: with sightRange 4 a 6-step path counts as
	/// too far and a 5-step path does not.
	/// </summary>
	private bool IsBuildingToFar(int buildingGuid)
	{
		int combatTile = Project2App.instance.combatManager.FindNearestCombatTile(buildingGuid, (int)m_TempCitizenData.citizenAttr.final.attackRange, m_X, m_Y);

		if (combatTile == -1)
		{
			return true;
		}

		bool findPath = Project2App.instance.combatManager.AStarFindPath(m_X, m_Y,
						Project2App.instance.combatManager.GetCombatTile(combatTile).GetComponent<CombatTile>().x,
						Project2App.instance.combatManager.GetCombatTile(combatTile).GetComponent<CombatTile>().y);

		if (!findPath)
		{
			return true;
		}

		int distance = Project2App.instance.combatManager.GetAStarPath().Count - 1;

		if (distance < m_TempCitizenData.citizenAttr.final.sightRange * 1.5)
		{
			return false;
		}

		return true;
	}

	//自己修的
	private bool IsBuildingToFar(int buildingGuid, int range)
	{
		// Same test with an explicit step limit in place of sightRange × 1.5.
		int combatTile = Project2App.instance.combatManager.FindNearestCombatTile(buildingGuid, (int)m_TempCitizenData.citizenAttr.final.attackRange, m_X, m_Y);

		if (combatTile == -1)
		{
			return true;
		}

		bool findPath = Project2App.instance.combatManager.AStarFindPath(m_X, m_Y,
						Project2App.instance.combatManager.GetCombatTile(combatTile).GetComponent<CombatTile>().x,
						Project2App.instance.combatManager.GetCombatTile(combatTile).GetComponent<CombatTile>().y);

		if (!findPath)
		{
			return true;
		}

		int distance = Project2App.instance.combatManager.GetAStarPath().Count - 1;

		if (distance < range)
		{
			return false;
		}

		return true;
	}

	#region PVE

	public void OnDefenseTroopsDead()
	{
		// Only units chasing or fighting troops react: the pending cast is cancelled and a new
		// target is picked. Units busy with buildings carry on.
		switch (m_State)
		{
			case ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToTargetTroops:
			case ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_AttackTargetTroops:
			{
				CancelInvoke("StartCastSkill");
				m_TargetTroops = null;
				DetermineNextTarget();
				break;
			}
		}
	}
	#endregion

	//箭塔瞄準的Pos點
	public override Vector3 GetBeAimPos(bool moving)
	{
		// Reports moving to the base aim calculation only in the two walking states.
		if (m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToBuilding || m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToTargetTroops)
		{
			return base.GetBeAimPos(true);
		}
		else
		{
			return base.GetBeAimPos(false);
		}
	}

	//讓角色直接死亡
	public void Kill()
	{
		//確保單位處於死亡狀態
		m_TempCitizenData.hp = 0;
		//呼叫角色死亡事件
		OnDead(ENUM_AttackerType.ENUM_AttackerType_Player, -1, -1);
	}
}
