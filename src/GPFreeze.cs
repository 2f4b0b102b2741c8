/*
 * Runs a freeze god power in combat: the player drags a radius indicator, and on release the
 * defense troops, buildings and traps found inside it are paused for the skill's
 * Touch_AttackDelay. Init must run first, because it loads the templates and creates the indicator
 * that Update, the range checks and CastGodPower all use. A live cast records a ReplayKeyData with
 * encoded target ids. In replay, CastGodPower(ReplayKeyData) sends those ids through the same
 * private cast, which decodes them instead of scanning the scene. After the delay, OnGodPowerEnd
 * unregisters and destroys the object.
 */
using UnityEngine;
using System.Collections.Generic;

public class GPFreeze : MonoBehaviour
{
	/// <summary>
	/// God power template id; it is written into the replay key, passed to EndCastGodPower, and
	/// turned into a HUD enum during replay.
	/// </summary>
	private int m_GodPowerGUID;

	private int m_SkillGUID;
	/// <summary>
	/// Touch_Range scales the indicator, Touch_AttackDelay (milliseconds) sets both the pause
	/// length and this object's lifetime, and Touch_ResID names the effect prefab.
	/// </summary>
	private S_Skill_Tmp m_SkillTemplete;
	
	/// <summary>
	/// Filled only on a live cast and cleared in OnGodPowerEnd; the building list can hold null
	/// entries when a building has no AIDefenseTower.
	/// </summary>
	private List<AIDefenseTroops> m_CastTargets;
	private List<AIDefenseTower> m_CastBuildingTargets;
	
	/// <summary>
	/// Once set, Update ignores all input, so each instance casts at most once.
	/// </summary>
	private bool m_IsCasted;
	
	private GameObject m_RadiusIndicator;
	private GameObject m_TouchEffect;
	
	private ReplayKeyData m_ReplayKeyData;
	
	/// <summary>
	/// Encoded target ids copied from a recorded key; stays null during live play.
	/// </summary>
	private List<int> m_ReplayTargetList;
	private Vector2 m_ReplaySpot;
	
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Input is handled only in live play before the cast; replay is driven from outside
		// through CastGodPower(ReplayKeyData).
		if (Project2App.instance.combatManager.IsReplayMode == false && m_IsCasted == false)
		{
			if (Input.GetMouseButtonDown(0))
			{	
				// A press on the fight UI cancels the power and destroys this object.
				if (GUIHUDFight.instance.IsMouseOnUI())
				{
					GUIHUDFight.instance.CancelGodPowerCast(ENUM_GodPowerID.ENUM_GodPowerID_Freeze, 0.1f);
					OnGodPowerEnd();
				}
				else if (GUIHUDFight.instance.IsMouseOnBarrackUI() == true)
				{
					
				}
				else
				{
					// The hold and release branches below require the indicator to be active, so a
					// press that starts on the barrack UI leaves the drag inert.
					m_RadiusIndicator.SetActive(true);
					
					Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
					mousePos.z = -50;
					m_RadiusIndicator.transform.position = mousePos;
					
					GUIHUDFight.instance.m_GodPowerCancelArea.gameObject.SetActive(true);
				}
			}
			else if (Input.GetMouseButton(0) == true && m_RadiusIndicator.activeInHierarchy == true)
			{
				Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				mousePos.z = -50;
				m_RadiusIndicator.transform.position = mousePos;
				
				// The cancel area lives in GUI camera space, so the mouse is converted with the
				// GUI camera, not Camera.main; hovering over it swaps to the mask renderer as
				// feedback.
				if (GUIHUDFight.instance.m_GodPowerCancelArea.OverlapPoint((Vector2)Project2App.instance.mit2DSystem.GetGUICamera().camera.ScreenToWorldPoint(Input.mousePosition)))
				{
					GUIHUDFight.instance.m_GodPowerCancelArea.renderer.enabled = false;
					GUIHUDFight.instance.m_GodPowerCancelAreaMask.renderer.enabled = true;
				}
				else
				{
					GUIHUDFight.instance.m_GodPowerCancelArea.renderer.enabled = true;
					GUIHUDFight.instance.m_GodPowerCancelAreaMask.renderer.enabled = false;
				}
			}
			else if (Input.GetMouseButtonUp(0) == true && m_RadiusIndicator.activeInHierarchy == true)
			{
				// Releasing over the cancel area aborts the cast instead of firing it.
				if (GUIHUDFight.instance.m_GodPowerCancelArea.OverlapPoint((Vector2)Project2App.instance.mit2DSystem.GetGUICamera().camera.ScreenToWorldPoint(Input.mousePosition)))
				{
					GUIHUDFight.instance.m_GodPowerCancelArea.gameObject.SetActive(false);
					GUIHUDFight.instance.CancelGodPowerCast(ENUM_GodPowerID.ENUM_GodPowerID_Freeze, 0.1f);
					OnGodPowerEnd();
				}
				else
				{
					Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
					mousePos.z = -50;
					m_RadiusIndicator.transform.position = mousePos;
					// The spot must be stored before CastGodPower, which copies it into the replay
					// key.
					m_ReplaySpot = new Vector2(m_RadiusIndicator.transform.position.x, m_RadiusIndicator.transform.position.y);
					
					CastGodPower();
					
					GUIHUDFight.instance.m_GodPowerCancelArea.gameObject.SetActive(false);
				}
			}
		}
	}
	
	public void Init(int guid)
	{
		S_GodPower_Tmp godPowerData = GameDataDB.GodPowerDB.GetData(guid);
		// On a missing template Init returns early and leaves the lists and indicator unset.
		if (godPowerData == null)
		{
			Debug.Log("無法取得神力樣板資料: " + guid);
			return;
		}
		
		m_GodPowerGUID = guid;
		m_SkillGUID = godPowerData.SkillTmpID;
		m_SkillTemplete = GameDataDB.SkillDB.GetData(m_SkillGUID);
		
		if (m_SkillTemplete == null)
		{
			Debug.LogError("m_SkillTemplete == null");
			return;
		}
		
		m_CastTargets = new List<AIDefenseTroops>();
		m_CastBuildingTargets = new List<AIDefenseTower>();
		
		m_RadiusIndicator = Instantiate(Resources.Load("Prefabs/GodPower/GPRadiusIndicator")) as GameObject;
        m_RadiusIndicator.transform.parent = this.gameObject.transform;
        m_RadiusIndicator.name = "GodPowerRadiusIndicator";
		m_RadiusIndicator.SetActive(false);
		// The indicator scale is the range divided by 8 on x and y: a Touch_Range of 40 gives a
		// scale of 5.
		m_RadiusIndicator.transform.localScale = new Vector3(m_SkillTemplete.Touch_Range/8.0f, m_SkillTemplete.Touch_Range/8.0f, 1.0f);
	}
	
	private void CastGodPower()
	{
		if (Project2App.instance.combatManager.IsReplayMode == false)
		{
			// Destroy inside OnGodPowerEnd is deferred by Unity until the end of the frame, so the
			// rest of this method still runs.
			if (Project2App.instance.combatManager.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_End)
			{
				OnGodPowerEnd();
			}
			
			m_ReplayKeyData = new ReplayKeyData();
			m_ReplayKeyData.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_CastGodPower;
			m_ReplayKeyData.guid = m_GodPowerGUID;
			m_ReplayKeyData.targets = new List<int>();
			m_ReplayKeyData.spot = m_ReplaySpot;
			
			// 找出身上有可攻擊目標的兵隊
			List<DefenseTroops> defenseTroopsList = Project2App.instance.combatManager.GetDefenseTroops();
			for (int i=0; i<defenseTroopsList.Count; i++)
			{
				if (defenseTroopsList[i].gameObject != null)
				{
					AIDefenseTroops troops = defenseTroopsList[i].gameObject.GetComponent<AIDefenseTroops>();
					// Only troops with hp above zero and inside the indicator are paused; they are
					// recorded by their raw m_GUID.
					if (troops.m_TempCitizenData.hp > 0  && IsTargetInSkillRange(troops))
					{
						m_CastTargets.Add(troops);
						m_ReplayKeyData.targets.Add(troops.m_GUID);
						// The delay is converted from milliseconds to seconds: 3000 becomes 3.0.
						troops.Pause(m_SkillTemplete.Touch_AttackDelay/1000.0f);
					}
				}
			}
			
			List<Building> buildings = Project2App.instance.combatManager.ValidBuildings;
			for (int i=0; i<buildings.Count; i++)
			{
				S_BuildingCombatData combatData = Project2App.instance.combatManager.GetBuildingCombatData(buildings[i].m_GUID);
				if (combatData.hp > 0 && IsBuildingInSkillRange(buildings[i]))
				{
					AIDefenseTower tower = buildings[i].gameObject.GetComponent<AIDefenseTower>();
					m_CastBuildingTargets.Add(tower);
					// Building ids are offset by 1000 and trap ids by 2000 so one int list can
					// hold all kinds; replay decodes by these ranges. For example, building 5 is
					// stored as 1005 and decoded back to 5.
					m_ReplayKeyData.targets.Add(buildings[i].m_GUID+1000);
					
					if (tower != null)
					{
						tower.Pause(m_SkillTemplete.Touch_AttackDelay/1000.0f);
					}
					else
					{
						// Buildings without an AIDefenseTower component are paused through the
						// building itself.
						buildings[i].CombatPause(m_SkillTemplete.Touch_AttackDelay/1000.0f);
					}
				}
			}
			
			foreach(KeyValuePair<int, S_TrapData> pair in Project2App.instance.combatManager.DefenseSideRoleData.trapData)
			{
				// Trap entries whose roadGUID is -1 are skipped.
				if (pair.Value.roadGUID != -1)
				{
					Trap trap = Project2App.instance.mapManager.FindTrap(pair.Value.guid);
					if (IsTrapInSkillRange(trap) == true)
					{
						m_ReplayKeyData.targets.Add(pair.Value.guid+2000);
						
						S_Trap_Tmp templete = GameDataDB.TrapDB.GetData(pair.Value.tmpID);
						// The trap is recorded before this switch, so trap types not listed here
						// are stored in the key but not paused.
						switch(templete.TrapType)
						{
						case ENUM_TrapType.ENUM_TrapType_Normal:
							trap.gameObject.GetComponent<AIPunctureTrap>().Pause(m_SkillTemplete.Touch_AttackDelay/1000.0f);
							break;
						case ENUM_TrapType.ENUM_TrapType_Polymorph:
							trap.gameObject.GetComponent<AIPolymorphTrap>().Pause(m_SkillTemplete.Touch_AttackDelay/1000.0f);
							break;
						case ENUM_TrapType.ENUM_TrapType_Banana:
							trap.gameObject.GetComponent<AIBananaTrap>().Pause(m_SkillTemplete.Touch_AttackDelay/1000.0f);
							break;
						}
					}
				}
			}
			
			// The time is stored relative to combat start so replay can place the key on its own
			// timeline.
			m_ReplayKeyData.time = Time.time - Project2App.instance.combatManager.GetCombatData().combatStartTime;
			Project2App.instance.combatManager.AddReplayKeyData(m_ReplayKeyData);
		}
		else
		{
			if (m_ReplayTargetList != null)
			{
				for (int i=0; i<m_ReplayTargetList.Count; i++)
				{
					// Decoding: 1000 to 1999 is a building, 2000 and above is a trap, and anything
					// lower is a troop guid.
					if (m_ReplayTargetList[i] > 999 && m_ReplayTargetList[i] < 2000)
					{
						Building building = Project2App.instance.mapManager.FindBuilding(m_ReplayTargetList[i]-1000);
						
						if (building != null)
						{
							// 如果是箭塔或石砲塔
							S_Unit_Tmp combatData = building.m_BuildingTemplete;
							// Replay picks tower pause versus CombatPause from the template type,
							// whereas the live cast checks whether the component exists.
							if(combatData.Type == ENUM_UnitType.ENUM_UnitType_Tower ||
							   (combatData.Type == ENUM_UnitType.ENUM_UnitType_Castle && combatData.Attr.Attack > 0))
							{
								AIDefenseTower tower = building.gameObject.GetComponent<AIDefenseTower>();
								if(tower != null)
								{
									tower.Pause(m_SkillTemplete.Touch_AttackDelay/1000.0f);
								}
							}
							else
							{
								building.CombatPause(m_SkillTemplete.Touch_AttackDelay/1000.0f);
							}
						}
					}
					else if (m_ReplayTargetList[i] > 1999)
					{
						Trap trap = Project2App.instance.mapManager.FindTrap(m_ReplayTargetList[i] - 2000);
						
						if (trap != null)
						{
							S_Trap_Tmp templete = trap.AI.Templete;
							switch(templete.TrapType)
							{
							case ENUM_TrapType.ENUM_TrapType_Normal:
								trap.gameObject.GetComponent<AIPunctureTrap>().Pause(m_SkillTemplete.Touch_AttackDelay/1000.0f);
								break;
							case ENUM_TrapType.ENUM_TrapType_Polymorph:
								trap.gameObject.GetComponent<AIPolymorphTrap>().Pause(m_SkillTemplete.Touch_AttackDelay/1000.0f);
								break;
							case ENUM_TrapType.ENUM_TrapType_Banana:
								trap.gameObject.GetComponent<AIBananaTrap>().Pause(m_SkillTemplete.Touch_AttackDelay/1000.0f);
								break;
							}
						}
					}
					else
					{
						DefenseTroops troops = Project2App.instance.combatManager.FindDefenseTroops(m_ReplayTargetList[i]);
						if(troops != null)
						{
							AIDefenseTroops aitroops = troops.gameObject.GetComponent<AIDefenseTroops>();
							if(aitroops.m_TempCitizenData.hp > 0)
								aitroops.Pause(m_SkillTemplete.Touch_AttackDelay/1000.0f);
						}
					}
				}
			}
		}
		
		// Play touch effect
		m_TouchEffect = Instantiate(Resources.Load("Prefabs/Effect/" + m_SkillTemplete.Touch_ResID)) as GameObject;
		m_TouchEffect.transform.parent = this.gameObject.transform;
		m_TouchEffect.transform.localPosition = new Vector3(0, 0, 0);
		// The depth is derived from y: at y = 0 it is (−10000 × 0.00001) − 0.3 = −0.4, and a
		// higher y gives a larger z.
		m_TouchEffect.transform.position = new Vector3(
			m_RadiusIndicator.transform.position.x, 
			m_RadiusIndicator.transform.position.y,
			((m_RadiusIndicator.transform.position.y - 10000.0f) * 0.00001f) - 0.2f - 0.1f);
		
		Project2App.PlaySoundEffectOneShotByGUID(20260);
		
		// Hiding the indicator and flagging the HUD happen only live; the replay path schedules
		// HideRadiusIndicator instead.
		if (Project2App.instance.combatManager.IsReplayMode == false)
		{
			m_RadiusIndicator.renderer.enabled = false;
			GUIHUDFight.instance.SetGodPowerCasting(ENUM_GodPowerID.ENUM_GodPowerID_Freeze);
		}
		
		Project2App.instance.combatManager.EndCastGodPower(m_GodPowerGUID);
		
		// This blocks further input; the object then ends after the same delay the targets are
		// paused for.
		m_IsCasted = true;
		
		// 施法結束
		Invoke("OnGodPowerEnd", m_SkillTemplete.Touch_AttackDelay/1000.0f);
	}
	
	/// <summary>
	/// Replay entry point. It moves the indicator to the recorded spot, keeping its z, stores the
	/// encoded targets, and runs the shared cast, whose replay branch uses them.
	/// </summary>
	public void CastGodPower(ReplayKeyData replayKeyData)
	{
		m_RadiusIndicator.transform.position = new Vector3(replayKeyData.spot.x, replayKeyData.spot.y, m_RadiusIndicator.transform.position.z);
		m_RadiusIndicator.SetActive(true);
		Invoke("HideRadiusIndicator", 1.0f);
		m_ReplayTargetList = replayKeyData.targets;
		
		CastGodPower();
		
		// Integer arithmetic maps the guid to an enum value: guid 21 gives ((21−1)/10)−1 = 1.
		GUIHUDFight.instance.CancelGodPowerCast((ENUM_GodPowerID)(((m_GodPowerGUID-1)/10)-1), 1.0f);
	}
	
	/// <summary>
	/// Clears the target lists, releases the combat manager's CastingGPFreeze reference, and
	/// destroys the whole object, including the indicator and effect children.
	/// </summary>
	private void OnGodPowerEnd()
	{
		m_CastTargets.Clear();
		m_CastBuildingTargets.Clear();
		Project2App.instance.combatManager.CastingGPFreeze = null;
		
		Destroy(this.gameObject);
	}
	
	/// <summary>
	/// Tests 20 precomputed offset points around the target's range collider and returns true as
	/// soon as any lies inside the indicator's 2D collider; the points array needs at least 20
	/// entries.
	/// </summary>
	private bool IsTargetInSkillRange(AITroops target)
	{
		for(int i=0; i<20; i++)
		{
			Vector2 pos = new Vector2(target.m_SelfRangeCollider.transform.position.x + target.m_SelfRangeColliderPoints[i].x, target.m_SelfRangeCollider.transform.position.y + target.m_SelfRangeColliderPoints[i].y);
			if(m_RadiusIndicator.collider2D.OverlapPoint(pos))
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Uses the same 20-point overlap test as for troops, applied to a building's range collider.
	/// </summary>
	private bool IsBuildingInSkillRange(Building target)
	{
		for(int i=0; i<20; i++)
		{
			Vector2 pos = new Vector2(target.m_SelfRangeCollider.transform.position.x + target.m_SelfRangeColliderPoints[i].x, target.m_SelfRangeCollider.transform.position.y + target.m_SelfRangeColliderPoints[i].y);
			if(m_RadiusIndicator.collider2D.OverlapPoint(pos))
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Uses the same 20-point overlap test, applied to a trap's range collider.
	/// </summary>
	private bool IsTrapInSkillRange(Trap target)
	{
		for(int i=0; i<20; i++)
		{
			Vector2 pos = new Vector2(target.m_SelfRangeCollider.transform.position.x + target.m_SelfRangeColliderPoints[i].x, target.m_SelfRangeCollider.transform.position.y + target.m_SelfRangeColliderPoints[i].y);
			if(m_RadiusIndicator.collider2D.OverlapPoint(pos))
			{
				return true;
			}
		}
		
		return false;
	}
}
