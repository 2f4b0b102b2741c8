/*
 * Runs one chain-lightning hit from a building. The first target is struck once every bolt in
 * electronicBolts has finished. Hits then hop from troop to troop through newly spawned chain
 * bolts until Summon_Count hops are used or no target remains. In a live fight the nearest
 * eligible troop is chosen and the struck GUIDs are reported with the fire time; in a replay the
 * hops follow a given GUID list. The object destroys itself when the chain ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class ElectronicAttack : MonoBehaviour
{
	public ElectronicBolt[] electronicBolts;

	private GameObject m_Target;
	private int m_ParentGUID;
	private S_Skill_Tmp m_Skill;

	//replay
	private float m_FireTime;
	/// <summary>
	/// Non-null only in a replay, which switches FindChainTarget from searching to following this
	/// list.
	/// </summary>
	private List<int> m_ReplayTargets;
	private int m_ReplayTargetIndex;

	private int m_BoltCounter;

	//chain
	private int m_ChainCount;
	private int m_ChainCounter;
	private AIOffenseTroops m_ChainTarget;
	private List<AIOffenseTroops> m_BeAttackedTroops;
	private List<int> m_TargetsList;

	private void Start()
	{
		m_BeAttackedTroops = new List<AIOffenseTroops> ();
		m_TargetsList = new List<int> ();
	}

	public void Fire(GameObject target, S_Skill_Tmp skill, float time, List<int> targets)
	{
		m_Target = target;
		m_Skill = skill;
		m_FireTime = time;
		m_ReplayTargets = targets;
		// Reading starts at 1, so the first hop uses entry 1 and entry 0 is never looked up here.
		m_ReplayTargetIndex = 1;

		// The parent must carry a Building; its GUID is reported as the attacker.
		m_ParentGUID = transform.parent.GetComponent<Building>().m_GUID;
		
		m_ChainCount = m_Skill.Summon_Count;
		
		m_BoltCounter = 0;
		m_ChainCounter = 0;
		
		for (int i = 0; i < electronicBolts.GetLength(0); i ++)
		{
			electronicBolts[i].Fire(this, target, skill, false);
		}
	}

	public void OnBoltEnd()
	{
		m_BoltCounter ++;
		// The first target is hit only after the last of the parallel bolts reports.
		if (m_BoltCounter >= electronicBolts.GetLength (0))
		{
			HitTarget(m_Target != null ? m_Target.GetComponent<AIOffenseTroops>() : null);
		}
	}

	public void OnChainStep()
	{
		m_ChainCounter ++;
		
		HitTarget(m_ChainTarget);
	}

	private void HitTarget(AIOffenseTroops target)
	{
		if(target != null && target.gameObject != null)
		{
			target.PlayTouchEffect((int)m_Skill.GUID);
			
			target.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Building, m_ParentGUID, m_Skill.GUID, false);
			m_BeAttackedTroops.Add(target);
			m_TargetsList.Add(target.m_GUID);
			
			// The counter rises before each chain hit. With Summon_Count 2, the first hit and hop
			// 1 search onward and hop 2 finishes, for three hits in all.
			if(m_ChainCounter < m_ChainCount)
			{
				FindChainTarget(target);
			}
			else
			{
				Project2App.instance.combatManager.AssignTargetsToReplayKeyData(m_FireTime, m_TargetsList);
				Destroy(gameObject);
			}
		}
		else
		{
			Project2App.instance.combatManager.AssignTargetsToReplayKeyData(m_FireTime, m_TargetsList);
			Destroy(gameObject);
		}
	}

	private void FindChainTarget(AIOffenseTroops transfer)
	{
		if (m_ReplayTargets == null)
		{
			// Candidates must be within 180 units, alive, allowed by the skill and not the troop
			// just hit. The nearest one not yet struck is chosen.
			float minDistance = 180;
			AIOffenseTroops target = null;
			int counter = 0;
			List<OffenseTroops> troops = Project2App.instance.combatManager.GetOffenseTroops();
			for (int i = 0; i < troops.Count; i ++)
			{
				if(troops[i].gameObject != null)
				{
					AIOffenseTroops ai = troops[i].gameObject.GetComponent<AIOffenseTroops>();
					if (ai != transfer && ai.m_TempCitizenData.hp > 0 && AITroops.CheckSkillEffectCitizen(m_Skill, troops[i].ai.m_CitizenTemplete))
					{
						float distance = Vector3.Distance(transfer.gameObject.transform.position, ai.gameObject.transform.position);
						if (distance <= 180)
						{
							counter ++;
							bool alreadyAttacked = false;
							for (int j = 0; j < m_BeAttackedTroops.Count; j ++)
							{
								if (ai == m_BeAttackedTroops[j])
								{
									alreadyAttacked = true;
									break;
								}
							}
							if (!alreadyAttacked)
							{
								if (distance < minDistance)
								{
									minDistance = distance;
									target = ai;
								}
							}
						}
					}
				}
			}
			if (target != null)
			{
				CreateChainBolt(transfer, target);
				m_ChainTarget = target;
			}
			else if (target == null && m_ChainCounter < m_ChainCount)
			{
				// When every troop in range has already been struck, the list is cleared and the
				// search repeated. Since counter > 0 there is a candidate other than the current
				// troop, so the retry finds one.
				if (counter > 0)
				{
					m_BeAttackedTroops.Clear();
					FindChainTarget(transfer);
				}
				else
				{
					Project2App.instance.combatManager.AssignTargetsToReplayKeyData(m_FireTime, m_TargetsList);
					Destroy(gameObject);
				}
			}
			else if (target == null && m_ChainCounter >= m_ChainCount)
			{
				Project2App.instance.combatManager.AssignTargetsToReplayKeyData(m_FireTime, m_TargetsList);
				Destroy(gameObject);
			}
		}
		else
		{
			if (m_ReplayTargetIndex < m_ReplayTargets.Count)
			{
				// A missing troop or an exhausted list ends the replayed chain without reporting
				// targets.
				OffenseTroops offenseTroops = Project2App.instance.combatManager.FindOffenseTroops(m_ReplayTargets[m_ReplayTargetIndex]);
				AIOffenseTroops target = offenseTroops != null && offenseTroops.gameObject != null ? offenseTroops.gameObject.GetComponent<AIOffenseTroops>() : null;
				if (target != null)
				{
					CreateChainBolt(transfer, target);
					m_ChainTarget = target;
					m_ReplayTargetIndex ++;
				}
				else
				{
					Destroy(gameObject);
				}
			}
			else
			{
				Destroy(gameObject);
			}
		}
	}

	private void CreateChainBolt(AIOffenseTroops transfer, AIOffenseTroops target)
	{
		GameObject go = Resources.Load("Prefabs/Projectile/ChainBolt1") as GameObject;
		GameObject go2 = Instantiate(go) as GameObject;		
		go2.SetActive(true);
		// Chain bolts are children of this object, so destroying it also removes them.
		go2.transform.parent = transform;
		Vector3 pos = transfer.transform.position;
		// The 55 lift matches the one ElectronicBolt adds to its end point, so the bolt runs from
		// one troop to the next.
		pos.y += 55f;
		go2.transform.position = pos;
		go2.GetComponent<ElectronicBolt>().speed = 0.05f;
		go2.GetComponent<ElectronicBolt>().Fire(this, target.gameObject, m_Skill, true);
	}
}
