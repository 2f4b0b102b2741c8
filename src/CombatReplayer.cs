/*
 * Replays a recorded combat by walking a list of key events in order and applying each to the
 * combat and map managers once its recorded time has passed. It also runs guided steps that pause
 * the replay until the player performs a shown action. Init must run before Replay, which starts
 * the combat and the replay clock. Update then dispatches keys and, separately, drives an input
 * state machine for the fire-stone guide. Pause and Play work through Time.timeScale, and because
 * Time.time is scaled, pausing also freezes the replay clock while input handling keeps running.
 */
using UnityEngine;
using System.Collections.Generic;

public class CombatReplayer : MonoBehaviour
{
	private List<ReplayKeyData> m_ReplayKeyData;
	private int m_ReplayKeyIndex;
	private float m_ReplayStartTime;
	private bool m_Playing;

	//FireStone
	private int m_OBFireStoneStep = -1;
	/// <summary>
	/// Pointer placed over a HUD button; the fire-stone guide and OBSendTroops both use this field.
	/// </summary>
	private GameObject m_OBFireStoneButtonIndicator;
	private GameObject m_OBFireStoneStartIndicator;
	private GameObject m_OBFireStoneEndIndicator;
	/// <summary>
	/// Arrow 1 is the fixed guide from start to end; arrow 2 follows the player's drag and is
	/// checked against it.
	/// </summary>
	private GameObject m_OBFireStoneDirIndicator1;
	private GameObject m_OBFireStoneDirIndicator2;

	public void Init()
	{
		m_ReplayKeyData = Project2App.instance.combatManager.ReplayData.replayKeyData;
		m_ReplayKeyIndex = 0;
		m_Playing = false;
	}

	public void Replay()
	{
		// The replay clock starts here, so key times are measured from the frame combat begins.
		Project2App.instance.combatManager.BeginCombat();
		m_ReplayStartTime = Time.time;
		m_Playing = true;
	}

	public void Play()
	{
		// Play always sets the scale back to 1, so a scale set by an OB_TimeScale key does not
		// survive a pause and resume.
		Time.timeScale = 1f;
	}

	public void Pause()
	{
		Time.timeScale = 0f;
	}

	public void Stop()
	{
		// Stop only halts key dispatch; the time scale and any open guide stay as they are.
		m_Playing = false;
	}

	private void Update()
	{
		if (m_Playing == true)
		{
			// For example, with the clock at 2.03 and the next key at 2.0, the key fires this
			// frame and receives 0.03 as its lateness.
			float diff = Time.time - m_ReplayStartTime;
			if (diff > m_ReplayKeyData[m_ReplayKeyIndex].time)
			{
				ResolveKeyData(diff - m_ReplayKeyData[m_ReplayKeyIndex].time);

				// At most one key is handled per frame, so keys that fall due together are applied
				// over consecutive frames, each with a larger lateness.
				m_ReplayKeyIndex ++;
				if (m_ReplayKeyIndex >= m_ReplayKeyData.Count)
				{
					m_Playing = false;
				}
			}
		}

		// Guide states: -1 idle, 0 waiting for the god power button, 1 waiting for a press near
		// the start marker, 2 dragging a direction. Step 3 runs on a good release and returns to
		// -1.
		switch (m_OBFireStoneStep)
		{
		case 1:
			if (Input.GetMouseButtonDown(0))
			{				
				Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				float distance = Vector2.Distance(new Vector2(point.x, point.y), new Vector2(m_OBFireStoneStartIndicator.transform.position.x, m_OBFireStoneStartIndicator.transform.position.y));
				// Only x and y are compared, so camera depth does not affect the 50-unit hit
				// radius.
				if (distance < 50f)
				{
					OBFireStoneStep2();
				}
			}
			break;
		case 2:
			if (Input.GetMouseButton(0))
			{
				Vector3 target = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				// A pointer exactly on the start marker is nudged by (-3, +2), so the angle is
				// taken between two distinct points.
				if (target.x == m_OBFireStoneStartIndicator.transform.position.x && target.y == m_OBFireStoneStartIndicator.transform.position.y)
				{
					target.x -= 3f;
					target.y += 2f;
				}
				// z is set to the -50 the start and end markers use.
				target.z = -50f;
				
				float result = MinoLinUtility.AngleBetweenPoints(m_OBFireStoneStartIndicator.transform.position, target) - 90f;
				
				Quaternion _q = Quaternion.Euler(0, 0, result);
				m_OBFireStoneDirIndicator2.transform.localRotation = _q;
			}
			if (Input.GetMouseButtonUp(0))
			{
				Vector3 target = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				if (target.x == m_OBFireStoneStartIndicator.transform.position.x && target.y == m_OBFireStoneStartIndicator.transform.position.y)
				{
					target.x -= 3f;
					target.y += 2f;
				}
				target.z = -50f;
				
				// The release passes if it lands within 50 units of the end marker or if its angle
				// is within 10 degrees of the start-to-end angle. Both angles carry the same -90
				// offset, so it cancels in the difference.
				bool valid1 = Vector2.Distance(new Vector2(target.x, target.y), new Vector2(m_OBFireStoneEndIndicator.transform.position.x, m_OBFireStoneEndIndicator.transform.position.y)) < 50f;
				
				float result = MinoLinUtility.AngleBetweenPoints(m_OBFireStoneStartIndicator.transform.position, target) - 90f;
				float correctResult = MinoLinUtility.AngleBetweenPoints(m_OBFireStoneStartIndicator.transform.position, m_OBFireStoneEndIndicator.transform.position) - 90f;
				bool valid2 = Mathf.Abs(result - correctResult) < 10f;

				if (valid1 || valid2)
				{
					OBFireStoneStep3();
				}
				else
				{
					// On a failed release, only the player's arrow is removed and the guide
					// returns to step 1 so the drag can be retried.
					Destroy(m_OBFireStoneDirIndicator2);
					m_OBFireStoneStep = 1;
				}
			}
			break;
		}
	}

	private void ResolveKeyData(float deltaTime)
	{
		AIDefenseTower aiDefenseTower = null;
		// The key at the current index is the one Update just found due; Update advances the index
		// only after this returns.
		ReplayKeyData data = m_ReplayKeyData[m_ReplayKeyIndex];
		switch (data.type)
		{
		case ENUM_ReplayKeyType.ENUM_ReplayKeyType_EndCombat:
			{
				// This guard keeps EndCombat from running again if the combat has already reached
				// its end state.
				if (Project2App.instance.combatManager.GetCombatData().state != ENUM_CombatState.ENUM_CombatState_End)
				{
					Project2App.instance.combatManager.EndCombat();
				}
			}
			break;
		case ENUM_ReplayKeyType.ENUM_ReplayKeyType_SendTroops:
			{
				// The lateness is passed on only here, to SendTroops.
				Project2App.instance.combatManager.AddTroopsToWaitLine(data.guid, true);
				Project2App.instance.combatManager.SendTroops(deltaTime);
			}
			break;
		case ENUM_ReplayKeyType.ENUM_ReplayKeyType_DoTacticalAdvance:
			{
				TacticalAdvance tactical = Project2App.instance.combatManager.StartCastAdvanceTactical();
				tactical.CastTactical(Project2App.instance.mapManager.GetTile((uint)data.guid));
			}
			break;
		case ENUM_ReplayKeyType.ENUM_ReplayKeyType_DoTacticalTargeting:
			{
				TacticalTargeting tactical = Project2App.instance.combatManager.StartCastTargetingTactical();
				tactical.CastTactical(data.guid, data.targets);
			}
			break;
		case ENUM_ReplayKeyType.ENUM_ReplayKeyType_CastGodPower:
			{
				// guid packs two values: guid 23 gives (22)/10-1 = 1 as the first argument and
				// 22%10+1 = 3 as the second.
				Project2App.instance.combatManager.StartCastGodPower((data.guid - 1) / 10 - 1, (data.guid - 1) % 10 + 1, data);
			}
			break;
		case ENUM_ReplayKeyType.ENUM_ReplayKeyType_TowerRotate:
			{
				aiDefenseTower = Project2App.instance.mapManager.FindBuilding(data.guid).GetComponent<AIDefenseTower>();
				if (aiDefenseTower != null)
				{
					aiDefenseTower.StartRotate(data.targets[0]);
				}
			}
			break;
		case ENUM_ReplayKeyType.ENUM_ReplayKeyType_TowerAttack:
			{
				aiDefenseTower = Project2App.instance.mapManager.FindBuilding(data.guid).GetComponent<AIDefenseTower>();
				if (aiDefenseTower != null)
				{
					// Chain missiles receive the whole recorded target list; other missiles use
					// only its first entry.
					if (aiDefenseTower.m_Skill.Missile_Type == ENUM_MissileType.ENUM_MissileType_Chain)
					{
						aiDefenseTower.FireElectronicBoltReplay(data.targets);
					}
					else
					{
						aiDefenseTower.FireProjectile(data.targets[0]);
					}
				}
			}
			break;
		case ENUM_ReplayKeyType.ENUM_ReplayKeyType_OffenseTroopDead:
			{
				AIOffenseTroops aiOffenseTroops = Project2App.instance.combatManager.FindOffenseTroopsAI(data.guid);
				if (aiOffenseTroops != null)
				{
					aiOffenseTroops.Kill();
				}
			}
			break;
		case ENUM_ReplayKeyType.ENUM_ReplayKeyType_DefenseTroopDead:
			{
				AIDefenseTroops aiDefenseTroops = Project2App.instance.combatManager.FindDefenseTroopsAI(data.guid);
				if (aiDefenseTroops != null)
				{
					aiDefenseTroops.Kill();
				}
			}
			break;
		case ENUM_ReplayKeyType.ENUM_ReplayKeyType_DefenseBuildingDestroyed:
			{
				Building building = Project2App.instance.mapManager.FindBuilding(data.guid);
				if (building != null)
				{
					building.Kill();
				}
			}
			break;
		case ENUM_ReplayKeyType.ENUM_ReplayKeyType_TriggerTrap:
			{
				Trap trap = Project2App.instance.mapManager.FindTrap(data.guid);
				// The trap type comes from the template whose id is stored in the defense side's
				// trap data under the same guid.
				S_Trap_Tmp trap_tmp = GameDataDB.TrapDB.GetData((Project2App.instance.combatManager.DefenseSideRoleData.trapData[data.guid].tmpID));
				switch (trap_tmp.TrapType)
				{
				case ENUM_TrapType.ENUM_TrapType_Normal:
					{
						AIPunctureTrap aiPunctureTrap = trap.gameObject.GetComponent<AIPunctureTrap>();
						// Trigger runs before SetReplayTarget hands this trap its recorded
						// targets.
						aiPunctureTrap.Trigger();
						aiPunctureTrap.SetReplayTarget(data.targets);
					}
					break;
				case ENUM_TrapType.ENUM_TrapType_Polymorph:
					{
						AIPolymorphTrap aiPolymorphTrap = trap.gameObject.GetComponent<AIPolymorphTrap>();
						aiPolymorphTrap.Trigger(data.targets[0]);
					}
					break;
				case ENUM_TrapType.ENUM_TrapType_Banana:
					{					
						AIBananaTrap aiBananaTrap = trap.gameObject.GetComponent<AIBananaTrap>();
						// The banana trap reads two target entries, the others at most one.
						aiBananaTrap.Trigger(data.targets[0], data.targets[1]);
					}
					break;
				}						
			}
			break;
		case ENUM_ReplayKeyType.ENUM_ReplayKeyType_OB_TimeScale:
			{
				// spot.x carries the new time scale here, not a position.
				Time.timeScale = data.spot.x;
			}
			break;
		case ENUM_ReplayKeyType.ENUM_ReplayKeyType_OB_MoveCamera:
			{
				MinoLinCamera.MoveTo(data.spot.x, data.spot.y, 0.5f);
			}
			break;
		case ENUM_ReplayKeyType.ENUM_ReplayKeyType_OB_Dialogue:
			{
				Pause();
				GUIDialogue.instance.ShowDialogue(data.guid);
				// Play is registered as the dialogue's callback, undoing the Pause above.
				GUIDialogue.instance.SetCallBack(Play);
				GUIDialogue.instance.SetIgnoreNextDialogueTimer(true);
			}
			break;
		case ENUM_ReplayKeyType.ENUM_ReplayKeyType_OB_FireStone:
			{
				Pause();
				// The key's spot becomes the drag start marker and its direction the end marker.
				OBFireStoneStep0(data.spot, data.direction);
			}
			break;
		case ENUM_ReplayKeyType.ENUM_ReplayKeyType_OB_SendTroops:
			{
				Pause();
				OBSendTroops(data.guid);
			}
			break;
		}
	}

	private void OBFireStoneStep0(Vector2 start, Vector2 end)
	{
		// Three markers come from the same prefab. This one sits on the GUI layer at z -500 over
		// the god power button, while the start and end markers stay hidden until the button is
		// clicked.
		m_OBFireStoneButtonIndicator = Instantiate(Resources.Load("Prefabs/GodPower/OBFireStoneIndicator") as GameObject) as GameObject;
		m_OBFireStoneButtonIndicator.layer = LayerMask.NameToLayer("GUI");
		m_OBFireStoneButtonIndicator.transform.position = new Vector3(GUIHUDFight.instance.m_OBGodPowerButton.itemObject.transform.position.x,
		                                                              GUIHUDFight.instance.m_OBGodPowerButton.itemObject.transform.position.y, -500f);

		m_OBFireStoneStartIndicator = Instantiate(Resources.Load("Prefabs/GodPower/OBFireStoneIndicator") as GameObject) as GameObject;
		m_OBFireStoneStartIndicator.transform.position = new Vector3(start.x, start.y, -50);
		m_OBFireStoneStartIndicator.SetActive(false);
		
		m_OBFireStoneEndIndicator = Instantiate(Resources.Load("Prefabs/GodPower/OBFireStoneIndicator") as GameObject) as GameObject;
		m_OBFireStoneEndIndicator.transform.position = new Vector3(end.x, end.y, -50);
		m_OBFireStoneEndIndicator.SetActive(false);

		// The click handler acts only while the step is 0.
		GUIHUDFight.instance.m_OBGodPowerButton.skillButton.OnClickUIItem += OnOBGodPowerButtonClick;
		GUIHUDFight.instance.m_OBGodPowerButton.skillButton.enabled = true;
		m_OBFireStoneStep = 0;
	}

	private void OBFireStoneStep1()
	{
		m_OBFireStoneButtonIndicator.SetActive(false);
		
		// The button is greyed out, shows 0/6 and is disabled, so it cannot be clicked again
		// during the drag.
		GUIHUDFight.instance.m_OBGodPowerButton.skillIcon.color = new Color(0.33f, 0.33f, 0.33f, 1.0f);
		GUIHUDFight.instance.m_OBGodPowerButton.timesText.text = "0/6";
		GUIHUDFight.instance.m_OBGodPowerButton.skillButton.enabled = false;
		
		m_OBFireStoneStartIndicator.SetActive(true);
		m_OBFireStoneEndIndicator.SetActive(true);
		
		m_OBFireStoneDirIndicator1 = Instantiate(Resources.Load("Prefabs/Effect/DirectArrow_Icon") as GameObject) as GameObject;
		m_OBFireStoneDirIndicator1.SetActive(true);
		m_OBFireStoneDirIndicator1.transform.position = new Vector3(m_OBFireStoneStartIndicator.transform.position.x, 
		                                                            m_OBFireStoneStartIndicator.transform.position.y,
		                                                            m_OBFireStoneStartIndicator.transform.position.z + 0.1f);

		// The guide arrow sits just behind the start marker (z + 0.1) and is rotated once to point
		// at the end marker.
		float result = MinoLinUtility.AngleBetweenPoints(m_OBFireStoneStartIndicator.transform.position, m_OBFireStoneEndIndicator.transform.position) - 90f;
		Quaternion _q = Quaternion.Euler(0, 0, result);
		m_OBFireStoneDirIndicator1.transform.localRotation = _q;

		m_OBFireStoneStep = 1;
	}

	private void OBFireStoneStep2()
	{
		// Created fresh on each press, since a failed release destroys the previous one.
		m_OBFireStoneDirIndicator2 = Instantiate(Resources.Load("Prefabs/Effect/DirectArrow_Icon") as GameObject) as GameObject;
		m_OBFireStoneDirIndicator2.SetActive(true);
		m_OBFireStoneDirIndicator2.transform.position = new Vector3(m_OBFireStoneStartIndicator.transform.position.x, 
		                                                            m_OBFireStoneStartIndicator.transform.position.y,
		                                                            m_OBFireStoneStartIndicator.transform.position.z + 0.1f);
		
		m_OBFireStoneStep = 2;
	}

	private void OBFireStoneStep3()
	{
		// All markers and both arrows are removed before the replay resumes.
		Destroy(m_OBFireStoneButtonIndicator);
		Destroy(m_OBFireStoneStartIndicator);
		Destroy(m_OBFireStoneEndIndicator);
		Destroy(m_OBFireStoneDirIndicator1);
		Destroy(m_OBFireStoneDirIndicator2);

		Play();

		m_OBFireStoneStep = -1;
	}

	private void OnOBGodPowerButtonClick(tk2dUIItem clickedUIItem)
	{
		if (m_OBFireStoneStep == 0)
		{
			OBFireStoneStep1();
		}
	}

	private void OBSendTroops(int guid)
	{
		tk2dUIItem button = null;
		// guid 8 selects the barrack's row-send button; any other value indexes the first barrack
		// submenu's citizen items.
		if (guid == 8)
		{
			button = GUIHUDFight.instance.BarrackSubMenus[0].sendRowButton;
		}
		else
		{
			button = GUIHUDFight.instance.BarrackSubMenus[0].citizenItems[guid].citizenButton;
		}
		button.OnClickUIItem += OnOBSendTroopsButtonClick;
		button.enabled = true;
		
		// The pointer reuses the fire-stone button field, so it is cleared by
		// OnOBSendTroopsButtonClick.
		m_OBFireStoneButtonIndicator = Instantiate(Resources.Load("Prefabs/GodPower/OBFireStoneIndicator") as GameObject) as GameObject;
		m_OBFireStoneButtonIndicator.layer = LayerMask.NameToLayer("GUI");
		m_OBFireStoneButtonIndicator.transform.position = new Vector3(button.transform.position.x,
		                                                              button.transform.position.y, -500f);
	}

	private void OnOBSendTroopsButtonClick(tk2dUIItem clickedUIItem)
	{
		Destroy(m_OBFireStoneButtonIndicator);

		// The clicked button is disabled again before the replay resumes.
		clickedUIItem.enabled = false;

		Play();
	}
}
