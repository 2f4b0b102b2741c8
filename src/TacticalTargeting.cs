/*
 * Lets the player aim a tactical order at a building, and records or replays it. Init must run
 * before Update, because it takes the map manager's shared radius indicator and parents it under
 * this object. Outside replay, Update follows the held pointer over live buildings, moves the
 * indicator onto the hovered one and, on release, calls CastTactical. That method registers the
 * offense troops whose range points fall inside the indicator and stores a replay key; in replay
 * it is given the recorded troop ids instead. Either way, OnTacticalEnd hands the indicator back
 * to the map and destroys this object.
 */
using System.Collections.Generic;
using UnityEngine;

public class TacticalTargeting : MonoBehaviour
{
	/// <summary>
	/// Set once a cast succeeds; from then on Update ignores all input until OnTacticalEnd destroys
	/// the object.
	/// </summary>
	private bool m_IsCasted;
	private GameObject m_RadiusIndicator;
	private Building m_LastSelectedBuilding;
	
	void Start()
	{
	}

	public void Init()
	{
		m_IsCasted = false;
		m_RadiusIndicator = Project2App.instance.mapManager.m_TacticalRadiusIndicatorPrefab;
		m_RadiusIndicator.transform.parent = this.gameObject.transform;
		m_RadiusIndicator.SetActive(false);
		m_RadiusIndicator.transform.localScale = new Vector3(2.25f, 2.25f, 1.0f);
		m_LastSelectedBuilding = null;
	}

	void Update()
	{
		if( Project2App.instance.combatManager.IsReplayMode == false && m_IsCasted == false)
		{
			if(Input.GetMouseButtonDown(0))
			{
				if(GUIHUDFight.instance.IsMouseOnUI())
				{
					// A press that starts on the UI cancels targeting and ends this object at
					// once.
					GUIHUDFight.instance.CancelTargetingTacticalCast();
					OnTacticalEnd();
				}
			}
			else if(Input.GetMouseButton(0))
			{
				if(GUIHUDFight.instance.IsMouseOnBarrackUI())
				{
					return;
				}

				Building _building = IsCursorOnValidUnit();

				if(_building != null)
				{
					// Reacts only when the hovered building changes, so the previous building's
					// indicator is turned off before the new one is highlighted.
					if(_building != m_LastSelectedBuilding)
					{
						if(m_LastSelectedBuilding != null)
							m_LastSelectedBuilding.ToggleTargetingIndicator(false);

						m_RadiusIndicator.SetActive(true);

						_building.ToggleTargetingIndicator(true);

						m_LastSelectedBuilding = _building;

						Vector3 _pos = _building.GetBuildingCenterPosition();
						_pos.z = -50.0f;
						m_RadiusIndicator.transform.position = _pos;
					}
				}
				else
				{
					if(m_LastSelectedBuilding != null)
					{
						m_RadiusIndicator.SetActive(false);
						m_LastSelectedBuilding.ToggleTargetingIndicator(false);
						m_LastSelectedBuilding = null;
					}
				}
			}
			else if(Input.GetMouseButtonUp(0))
			{
				if(GUIHUDFight.instance.IsMouseOnBarrackUI())
				{
					return;
				}
				Building _building = IsCursorOnValidUnit();

				if(_building != null)
				{
					// The indicator is moved onto the building before CastTactical, because
					// IsTargetInTacticalRange tests troops against the indicator's collider at its
					// current position.
					m_RadiusIndicator.SetActive(true);

					_building.ToggleTargetingIndicator(true);

					Vector3 _pos = _building.GetBuildingCenterPosition();
					_pos.z = -50.0f;
					m_RadiusIndicator.transform.position = _pos;

					CastTactical(_building.m_GUID, null);
				}
			}
		}
	}

	public void CastTactical(int guid, List<int> targets)
	{
		Building _building = Project2App.instance.mapManager.FindBuilding(guid);
		S_BuildingCombatData buildingData = Project2App.instance.combatManager.GetBuildingCombatData(guid);

		if(buildingData.hp <= 0 && Project2App.instance.combatManager.IsReplayMode == false)	//파괴된건물에는 시전불가
			return; //쉴드를 추가할 수 있으니 flg_Destoryed 대신 체력값을 가지고 체크하는게 좋을듯함

		List<AIOffenseTroops> registeredTroopsAI = new List<AIOffenseTroops>();

		if(Project2App.instance.combatManager.IsReplayMode == false)
		{
			List<OffenseTroops> listOffenseTroops = Project2App.instance.combatManager.GetOffenseTroops();
			
			for (int i = 0; i < listOffenseTroops.Count; ++i)
			{
				if(listOffenseTroops[i].gameObject != null)
				{
					AIOffenseTroops targetAI = listOffenseTroops[i].gameObject.GetComponent<AIOffenseTroops>();
					
					// The && chain short-circuits, so DoTacticalTargeting runs only for troops
					// that are not assist type, are alive, are not polymorphed and are in range,
					// and a troop is kept only if that call returns true.
					if(targetAI.m_AIType != ENUM_AIType.ENUM_AIType_Assist && targetAI.m_TempCitizenData.hp > 0
					   && targetAI.m_State != ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_Polymorph && IsTargetInTacticalRange(targetAI) && targetAI.DoTacticalTargeting(guid))
						registeredTroopsAI.Add(targetAI);
				}
			}

			if(registeredTroopsAI.Count == 0)	//범위 내 등록 받은 유닛이 없으면 전술공격 취소
			{
				GUIHUDFight.instance.CancelTargetingTacticalCast();
				_building.ToggleTargetingIndicator(false);
				OnTacticalEnd();
				return;
			}
		}
		else
		{
			// In replay the targets list must be non-null; ids that no longer resolve to a troop
			// are skipped.
			for(int i = 0; i < targets.Count; ++i)
			{
				AIOffenseTroops targetAI = Project2App.instance.combatManager.FindOffenseTroopsAI(targets[i]);
				
				if(targetAI != null)
					targetAI.DoTacticalTargeting(guid);
			}

			Vector3 _pos = _building.GetBuildingCenterPosition();
			_pos.z = -50.0f;
			m_RadiusIndicator.transform.position = _pos;

			m_RadiusIndicator.SetActive(true);
			Invoke("HideRadiusIndicator", 1.0f);
		}

		_building.ShowTargetingIndicator();
		Project2App.instance.combatManager.EndCastTactical(true);

		if(Project2App.instance.combatManager.IsReplayMode == false)
			GUIHUDFight.instance.SetTargetingTacticalCasting();

		if(Project2App.instance.combatManager.IsReplayMode == false)
		{
			// The key stores the time since combat start, the building guid and the m_GUID of each
			// troop that accepted targeting.
			ReplayKeyData keyData = new ReplayKeyData();
			keyData.time = Time.time - Project2App.instance.combatManager.GetCombatData().combatStartTime;
			keyData.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_DoTacticalTargeting;
			keyData.guid = guid;
			keyData.targets = new List<int>();

			for(int i = 0; i < registeredTroopsAI.Count; ++i)
				keyData.targets.Add(registeredTroopsAI[i].m_GUID);

			Project2App.instance.combatManager.AddReplayKeyData(keyData);
		}

		Invoke("OnTacticalEnd", 1.0f);

		m_IsCasted = true;
	}

	public void CastTacticalForToturial(int guid, List<int> targets)
	{
		Building _building = Project2App.instance.mapManager.FindBuilding(guid);
		
		m_RadiusIndicator.SetActive(true);
		
		_building.ToggleTargetingIndicator(true);
		
		Vector3 _pos = _building.GetBuildingCenterPosition();
		_pos.z = -50.0f;
		m_RadiusIndicator.transform.position = _pos;
		
		// The null targets argument is read only in replay mode.
		CastTactical(guid, null);
	}

	void OnTacticalEnd()
	{
		// Reparenting first keeps the shared indicator alive, since destroying this object also
		// destroys its children.
		m_RadiusIndicator.transform.parent = Project2App.instance.mapManager.m_BuildingDestructionContainer.transform;
		m_RadiusIndicator.SetActive(false);
		Destroy(this.gameObject);
	}

	private Building IsCursorOnValidUnit()
	{
		Vector3 _pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		Vector2 _ppos = new Vector2(_pos.x, _pos.y);
		
		// Only colliders on the BaseTile layer are tested, and a road tile, or a building with no
		// combat data or with hp of 0 or less, yields null.
		Collider2D col = Physics2D.OverlapPoint(_ppos, 1 << LayerMask.NameToLayer("BaseTile"));
		
		if( col != null )
		{
			Tile tile = col.gameObject.GetComponent<Tile>().GetMainPartTile();
			
			if (tile != null && tile.GetTileType() != ENUM_UnitType.ENUM_UnitType_Road)
			{
				int guid = col.gameObject.GetComponent<Tile>().GetMainPartTile().GetUnitGUID();//maptile은 자식이 모두 mainpap_tile을 참조하므로 크기와 상관없이 이렇게하면됨
				S_BuildingCombatData building = Project2App.instance.combatManager.GetBuildingCombatData( guid );
				
				if( (Project2App.instance.combatManager.GetBuildingCombatData( guid ) != null) && (building.hp > 0) )	//파괴된건물 선택 불가
					return Project2App.instance.mapManager.FindBuilding( guid );
			}
		}
		
		return null;
	}
	
	private bool IsTargetInTacticalRange(AITroops target)
	{
		// Returns true at the first of 20 offset points around the troop's range collider that
		// lies inside the indicator's collider; m_SelfRangeColliderPoints must hold at least 20
		// entries.
		for(int i = 0; i < 20; ++i)	
		{
			Vector2 _pos = new Vector2(target.m_SelfRangeCollider.transform.position.x + target.m_SelfRangeColliderPoints[i].x, target.m_SelfRangeCollider.transform.position.y + target.m_SelfRangeColliderPoints[i].y);
			if (m_RadiusIndicator.collider2D.OverlapPoint(_pos) == true)
				return true;
		}

		return false;
	}

	private void HideRadiusIndicator()
	{
		m_RadiusIndicator.SetActive(false);	
	}
}
