/*
 * Base for defense-side traps. Init loads a trap's data, template, skill, map trap and combat-tile
 * position from its GUID. GetOnTrapTroops then uses that template and position to pick which
 * offense troops currently stand in the trap's area. Init must run before GetOnTrapTroops, which
 * reads m_Templete, m_X and m_Y.
 */
using UnityEngine;
using System.Collections.Generic;

public class AITrap : MonoBehaviour
{
	protected Trap m_Trap;
	protected int m_GUID;
	protected	S_TrapData m_TrapData;
	protected	S_Trap_Tmp m_Templete;
	protected	S_Skill_Tmp m_Skill;
	protected ENUM_TrapState	m_State;
	
	protected int m_X;
	protected int m_Y;
	protected float m_PauseTime;
	protected float m_IdleTime;
	
	protected ReplayKeyData m_ReplayKeyData;
	protected List<int> m_ReplayTargetList;
	protected ReplayKeyData m_ReplayKeyDataRef;
	
	protected tk2dSpriteAnimator m_Animator;

	public int GUID { get { return m_GUID;}}
	public S_Trap_Tmp Templete { get { return m_Templete;}}
	public ENUM_TrapState State { get { return m_State;}}
	public S_Skill_Tmp Skill { get { return m_Skill;}}
	
	public void Init(int guid)
	{
		m_GUID = guid;
		m_TrapData = Project2App.instance.combatManager.DefenseSideRoleData.trapData[guid];
		m_Templete = GameDataDB.TrapDB.GetData(m_TrapData.tmpID);
		m_Skill = GameDataDB.SkillDB.GetData(m_Templete.SkillID);
		m_Trap = Project2App.instance.mapManager.FindTrap(m_GUID);
		m_Animator = GetComponent<tk2dSpriteAnimator>();
		// The trap's position comes from the road it sits on, converted from road coordinates to
		// combat-tile coordinates.
		m_X = Project2App.instance.combatManager.GetCombatTileX(Project2App.instance.combatManager.DefenseSideRoleData.roadData[m_TrapData.roadGUID].x);
		m_Y = Project2App.instance.combatManager.GetCombatTileY(Project2App.instance.combatManager.DefenseSideRoleData.roadData[m_TrapData.roadGUID].y);
	}
	
	protected List<AITroops> GetOnTrapTroops()
	{
		List<AITroops> troopsList = new List<AITroops>();
		List<OffenseTroops> offenseTroopsList = Project2App.instance.combatManager.GetOffenseTroops();
		for ( int i = 0 ; i < offenseTroopsList.Count ; i++ )
		{
			// Troops whose object is gone, inactive or not rendered are skipped.
			if ( offenseTroopsList[i].gameObject == null )
				continue;
			if ( !offenseTroopsList[i].gameObject.activeInHierarchy )
				continue;
			if ( !offenseTroopsList[i].gameObject.renderer.enabled )
				continue;
			AITroops troops = offenseTroopsList[i].gameObject.GetComponent<AITroops>();
			if ( troops == null )
				continue;
			// A ground-only trap ignores air units and an air-only trap ignores ground units; any
			// other TriggerableUnit value accepts both.
			if ( m_Templete.TriggerableUnit == ENUM_TrapTriggerableUnit.ENUM_TrapTriggerableUnit_Ground && troops.m_CitizenTemplete.FormType == ENUM_FormType.ENUM_FormType_Air )
				continue;
			if ( m_Templete.TriggerableUnit == ENUM_TrapTriggerableUnit.ENUM_TrapTriggerableUnit_Air && troops.m_CitizenTemplete.FormType == ENUM_FormType.ENUM_FormType_Ground )
				continue;
			// The area is the 5 by 5 tile box ending at the trap: with the trap at (10,10), x and
			// y must each lie between 6 and 10.
			if ( troops.m_X > m_X || troops.m_X < m_X-4 || troops.m_Y > m_Y || troops.m_Y < m_Y-4)
				continue;
			troopsList.Add(troops);
		}
		return troopsList;
	}
}
