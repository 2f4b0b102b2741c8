/*
 * Flies a projectile from its shooter to a target along a straight or arched path and applies the
 * skill's damage when it lands. Fire clears tweens and invokes left from an earlier shot, works
 * out the aim point and flight time, then runs three motions at once: the root moves linearly to
 * the aim point, the offset child rises and falls to draw the arc, and the rotate child turns from
 * its launch angle toward its descent angle. HitTarget is scheduled by Invoke and chooses a damage
 * route by game mode (combat or PK), missile type, and whether the skill hits an area or one unit.
 * CleanUp cancels pending work and deactivates the object instead of destroying it, and Fire
 * resets the state it needs, so an instance can be fired again.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using System.Text;

public class Projectile : MonoBehaviour
{
    /// <summary>
    /// When true, Fire sets the rotate child to the launch angle and, for arched flights, tweens it
    /// toward the descent angle; when false the child keeps the rotation reset at the start of
    /// Fire.
    /// </summary>
    public bool m_isNeedRotate = true;

    /// <summary>
    /// Set by Fire; when true the aim point is taken from the building's height and HitTarget
    /// damages it through Building.BeAttack rather than through the unit routes.
    /// </summary>
    bool m_IsTargetBuilding;
    S_Skill_Tmp m_Skill = null;
    GameObject m_Target = null;
    /// <summary>
    /// Flight time in seconds, distance / (Missile_Speed * 48). It times the root move, both halves
    /// of the arc, the rotation tween and, for ordinary missiles, the Invoke of HitTarget.
    /// </summary>
    private float m_FlyTime = 1f;
    /// <summary>
    /// Peak rise of the offset child, first picked from the path type and then scaled by distance;
    /// zero means a flat flight with no arc tweens and no rotation tween.
    /// </summary>
    private float m_FlyHeight = 0f;
    /// <summary>
    /// Child that iTween moves up and then down while the root moves in a straight line, which
    /// turns the straight move into an arc; Fire puts it back at local zero before each shot.
    /// </summary>
    public GameObject m_ObjectForOffset;
    /// <summary>
    /// Child whose local z angle shows the heading; DOTween turns it during an arched flight.
    /// </summary>
    public GameObject m_ObjectForRotate;  // suppose refer to sun
    private ENUM_PROJECTILE_PARENT_TYPE m_ParentType = ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_DEFENSE;
	/// <summary>
	/// GUID of the unit or building that fired, read from the parent in Fire and passed as the
	/// attacker id to the BeAttack calls.
	/// </summary>
	private int m_ParentGUID = -1;	// for debug
    /// <summary>
    /// Multiplier passed to BeAttack. Fire resets it to 1, so a caller that wants another scale
    /// must set DamageScale after calling Fire; the PK area route passes a fixed 1 instead.
    /// </summary>
    float m_DamageScale = 1f;
    public float DamageScale
    {
        get { return m_DamageScale; }
        set { m_DamageScale = value; }
    }
    float m_FlyStartTime = 0f;  // for 歐魁跟蹤火箭
    /// <summary>
    /// Set in Fire from skill.Missile_Track and cleared as the first step of HitTarget.
    /// </summary>
    bool m_NeedUpdate = false;  // for 歐魁跟蹤火箭
    /// <summary>
    /// Line-shaped collider for cross and piercing missiles; null for ordinary ones. When set, Fire
    /// aims at its child named "Target" and StraightLineAttack damages what overlaps it.
    /// </summary>
    BoxCollider2D m_StraightLineCollider = null;  // for 穿甲彈穿透攻擊

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Launches the projectile. transform.parent must carry an AITroops for offense or defense
    /// shooters and a Building for building shooters, because the GUID is read from it. Example: a
    /// distance of 480 with Missile_Speed 5 gives 480 / (5 * 48) = 2 seconds of flight.
    /// </summary>
    public void Fire(GameObject target, bool isBuilding, S_Skill_Tmp skill, ENUM_PROJECTILE_PARENT_TYPE parentType, BoxCollider2D straightLineCollider)
    {
        m_Target = target;
        m_IsTargetBuilding = isBuilding;
        m_Skill = skill;
        m_ParentType = parentType;
        m_StraightLineCollider = straightLineCollider;
        m_DamageScale = 1f;

        // Put the children back and stop any pending Invoke, iTween move on the root and DOTween
        // rotation from a previous shot, so an old HitTarget or tween cannot act on this new
        // flight.
        m_ObjectForOffset.transform.localPosition = new Vector3(0f, 0f, 0f);
        m_ObjectForRotate.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
        m_ObjectForRotate.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
        CancelInvoke();  // 清除invoke鍊 (像炮塔實際上可同時離開攻擊範圍又射出子彈,上一輪invoke未清除,非常詭異)
        iTween.Stop(gameObject);
        m_ObjectForRotate.transform.DOKill();

        switch(parentType)
        {
            case ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_OFFENSE:
                m_ParentGUID = transform.parent.GetComponent<AITroops>().m_GUID;
                break;
            case ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_DEFENSE:
                m_ParentGUID = transform.parent.GetComponent<AITroops>().m_GUID;
                break;
            case ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_BUILDING:
                m_ParentGUID = transform.parent.GetComponent<Building>().m_GUID;
                break;
        }
        
        // Aim point: a straight-line collider overrides everything; otherwise a building is aimed
        // at half its SpaceY times 48 above its position, and a unit at its GetBeAimPos point.
        // Example: SpaceY 2 puts the aim 2 / 2 * 48 = 48 above the base before jitter.
        Vector3 attackVector;
		if(m_StraightLineCollider == null)
        {
			if(m_IsTargetBuilding)
			{
				Building building = m_Target.GetComponent<Building>();
				// 7/24(GDD 陶塊-22中OK)攻城塔要照顧飛行 (為了陶塊才改的:所以造成陶塊的Bug才造成的,有點牽強)
				attackVector = new Vector3(m_Target.transform.position.x, m_Target.transform.position.y + (building.m_BuildingTemplete.SpaceY / 2f) * 48f, m_Target.transform.position.z);
                // Random.Range with int arguments excludes the maximum, so each axis shifts by a
                // whole number from -20 to 19.
                attackVector.x += Random.Range(-20, 20);
                attackVector.y += Random.Range(-20, 20);
                // 11/22 Bug Fix: 砲塔打攻城塔時畫面會有一段空白,因為目標被攻城塔擋住了
			}
			else
			{
                // Building and defense shooters aim at attackers, read through AIOffenseTroops;
                // offense shooters aim at defenders, read through AIDefenseTroops.
                if (parentType == ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_BUILDING
                    || parentType == ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_DEFENSE)
                {
                    attackVector = m_Target.GetComponent<AIOffenseTroops>().GetBeAimPos(false);
                }
                else if (parentType == ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_OFFENSE)
                {
                    attackVector = m_Target.GetComponent<AIDefenseTroops>().GetBeAimPos(false);
                }
                else
                {
				    // Any other parent type aims 68 above the target's position.
				    attackVector = m_Target.transform.position;
				    attackVector.y = attackVector.y + 68f;
                }
			}
        }
        else  // 如果指定目標為射線終點(通常為穿甲彈穿透攻擊用)
        {
            // The missile flies to the line's end point, not to the target unit.
            attackVector = m_StraightLineCollider.transform.Find("Target").transform.position;
        }

        float distance = Vector3.Distance(attackVector, transform.position);
        m_FlyTime = distance / (skill.Missile_Speed * 48f);

        // Base arc heights are 0, 50, 100 and 200 for the four path types; any other value falls
        // back to 100.
        switch ((ENUM_PROJECTILE_PATH) skill.Missile_Path)
        {
            case ENUM_PROJECTILE_PATH.ENUM_PROJECTILE_PATH_STRAIGHT:
                m_FlyHeight = 0f;
                break;
            case ENUM_PROJECTILE_PATH.ENUM_PROJECTILE_PATH_PARABOLA_LOW:
                m_FlyHeight = 50f;
                break;
            case ENUM_PROJECTILE_PATH.ENUM_PROJECTILE_PATH_PARABOLA_MEDIUM:
                m_FlyHeight = 100f;
                break;
            case ENUM_PROJECTILE_PATH.ENUM_PROJECTILE_PATH_PARABOLA_HIGH:
                m_FlyHeight = 200f;
                break;
            default:
                m_FlyHeight = 100;
                break;
        }

        // Example: a medium path (100) over a distance of 300 rises 300 / 600 * 100 = 50; over
        // 1200 it rises 200.
        m_FlyHeight = distance / 600f * m_FlyHeight;  // 跟隨攻擊目標距離調整拋物線高度
        
        if (m_isNeedRotate)
        {
            // The peak is the midpoint of launch and aim raised by m_FlyHeight. initialRotate
            // points from launch to the peak; finalRotate points from the peak, lifted by a tenth
            // of the horizontal distance, down to the aim. Example: launch (0,0), aim (400,0),
            // height 50 gives peak (200,50), initial atan2(50,200) ≈ 14°, yDistance 40, final
            // atan2(-90,200) ≈ -24°.
            Vector3 vectorForOffset = Vector3.Lerp(attackVector, transform.position, 0.5f);
            vectorForOffset.y += m_FlyHeight;
            float xDistance = Mathf.Abs(attackVector.x - transform.position.x);
            float yDistance = xDistance * 0.1f;
            float initialRotate = Mathf.Atan2(vectorForOffset.y - gameObject.transform.position.y, vectorForOffset.x - gameObject.transform.position.x) * 180 / Mathf.PI;
            float finalRotate = Mathf.Atan2(attackVector.y - (vectorForOffset.y + yDistance), attackVector.x - vectorForOffset.x) * 180 / Mathf.PI;  // 理想角度為追蹤,但因子彈形狀關係會重疊
            m_ObjectForRotate.transform.localEulerAngles = new Vector3(m_ObjectForRotate.transform.localEulerAngles.x, m_ObjectForRotate.transform.localEulerAngles.y, initialRotate);

            // With zero height the peak lies on the straight line, so initialRotate already points
            // at the aim and no rotation tween is needed.
            if (m_FlyHeight > 0f)
            {
                // Ease InSine keeps the nose near the launch angle early and turns it faster
                // toward the descent angle near impact.
                m_ObjectForRotate.transform.DOLocalRotate(new Vector3(0f, 0f, finalRotate), m_FlyTime).SetEase(Ease.InSine);
            }
        }

        // The offset child climbs over the first 60% of the flight with ease-out, then falls the
        // same height over the last 40%, delayed to start when the climb ends, so it is back at
        // zero on arrival. Example: a 2 s flight climbs for 1.2 s and falls from 1.2 s to 2 s.
        if (m_FlyHeight > 0f)
        {
            iTween.MoveBy(m_ObjectForOffset, iTween.Hash("y", m_FlyHeight, "time", m_FlyTime * 0.6f, "easeType", iTween.EaseType.easeOutQuad));
            iTween.MoveBy(m_ObjectForOffset, iTween.Hash("y", -m_FlyHeight, "time", m_FlyTime * 0.4f, "delay", m_FlyTime * 0.6f, "easeType", iTween.EaseType.easeInCubic));
        }
        
		// Cross and piercing missiles call CleanUp through onComplete when they reach the end
		// point, because HitTarget leaves them active; other missiles are cleaned up by HitTarget.
		if(skill.Missile_Type == ENUM_MissileType.ENUM_MissileType_Cross || skill.Missile_Type == ENUM_MissileType.ENUM_MissileType_Piercing)
			iTween.MoveTo(gameObject, iTween.Hash("position", attackVector, "time", m_FlyTime, "easeType", iTween.EaseType.linear, "onComplete", "CleanUp"));
        else        
            iTween.MoveTo(gameObject, iTween.Hash("position", attackVector, "time", m_FlyTime, "easeType", iTween.EaseType.linear));

        // Cross and piercing missiles resolve their hit 0.2 s after launch, testing the line
        // collider once while the visual keeps flying; other missiles hit when the flight time
        // ends.
        if (m_Skill.Missile_Type == ENUM_MissileType.ENUM_MissileType_Cross
            || m_Skill.Missile_Type == ENUM_MissileType.ENUM_MissileType_Piercing)
        {
            Invoke("HitTarget", 0.2f);
        }
        else
        {
            Invoke("HitTarget", m_FlyTime);
        }

        m_FlyStartTime = Time.time;
        if (skill.Missile_Track == 1)  // 0: 否  1: 是
        {
            m_NeedUpdate = true;
        }
        else
        {
            m_NeedUpdate = false;
        }
    }


    /// <summary>
    /// Runs once per flight through Invoke. It first returns via CleanUp when combat data is
    /// missing or the combat or PK state has ended, so no damage lands after a battle is over. Then
    /// cross and piercing missiles go to StraightLineAttack, building targets take the hit
    /// directly, and unit targets take area damage when Touch_Angle is 360 or single-target damage
    /// otherwise.
    /// </summary>
    void HitTarget()
    {
        m_NeedUpdate = false;

        if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Combat)
        {
            S_CombatData combatData = Project2App.instance.combatManager.GetCombatData();
            if (combatData == null || combatData.state == ENUM_CombatState.ENUM_CombatState_End)
            {
                CleanUp();
                return;
            }
        }
        else if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_PK)
        {
            if (Project2App.instance.pkManager.m_PKState == ENUM_PKState.ENUM_PKState_End)
            {
                CleanUp();
                return;
            }
        }

		if(m_Skill.Missile_Type == ENUM_MissileType.ENUM_MissileType_Cross || m_Skill.Missile_Type == ENUM_MissileType.ENUM_MissileType_Piercing)
		{
            StraightLineAttack();
		}
		else if (m_IsTargetBuilding)
        {
            // A target with no Building component is removed without dealing damage.
            Building building = m_Target.GetComponent<Building>();
            if (building == null)
            {
                CleanUp();
                return;
            }

            building.PlayTouchEffect(m_Skill.GUID);
            building.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_ParentGUID, m_Skill.GUID, false, m_DamageScale);  // 建築物目前只有多人戰會受傷,其餘直接呼叫AI
        }
        else
        {
            // 判斷打擊對象為目標單體還是攻擊範圍
            if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Combat)
            {
                if (m_Skill.Touch_Angle == 360)
                {
                    // 1) 若為個體範圍傷害
                    GameObject rangeCollider = transform.Find("AttackRangeCollider").gameObject;
                    // The range collider is scaled by Touch_Range / 8 on x and y; for example
                    // Touch_Range 80 gives a scale of 10. Hits here pass true as the fourth
                    // BeAttack argument, while single-target and line hits pass false.
                    rangeCollider.transform.localScale = new Vector3(m_Skill.Touch_Range / 8f, m_Skill.Touch_Range / 8f, 1f);
                    rangeCollider.SetActive(true);  // for debug
                    // Offense shooters hit defense troops; defense and building shooters hit
                    // offense troops, with the attacker type set to Building for building
                    // shooters.
                    if (m_ParentType == ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_OFFENSE)
                    {
                        List<DefenseTroops> candidates = Project2App.instance.combatManager.GetDefenseTroops();
                        for (int i = 0; i < candidates.Count; ++i)
                        {
                            // 由於現在連例戰鬥屍體不會被整個移除 (死亡協程skip中: 造成詭異現象(以為buff還存在)), 改此以解決碰撞偵測問題
                            if (candidates[i].gameObject != null && candidates[i].gameObject.activeInHierarchy && candidates[i].gameObject.renderer.enabled)
                            {
                                AITroops target = candidates[i].gameObject.GetComponent<AITroops>();
                                if (AITroops.CheckSkillEffectCitizen(m_Skill, target.m_CitizenTemplete) && IsTargetInAttackRange(target))
                                {
                                    target.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_ParentGUID, m_Skill.GUID, true, m_DamageScale);
                                }
                            }
                        }
                    }
                    else
                    {
                        List<OffenseTroops> candidates = Project2App.instance.combatManager.GetOffenseTroops();
                        for (int i = 0; i < candidates.Count; ++i)
                        {
                            // 由於現在連例戰鬥屍體不會被整個移除 (死亡協程skip中: 造成詭異現象(以為buff還存在)), 改此以解決碰撞偵測問題
                            if (candidates[i].gameObject != null && candidates[i].gameObject.activeInHierarchy && candidates[i].gameObject.renderer.enabled)
                            {
                                AITroops target = candidates[i].gameObject.GetComponent<AITroops>();
                                if (AITroops.CheckSkillEffectCitizen(m_Skill, target.m_CitizenTemplete) && IsTargetInAttackRange(target))
                                {
                                    if (m_ParentType == ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_DEFENSE)
                                    {
                                        target.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_ParentGUID, m_Skill.GUID, true, m_DamageScale);
                                    }
                                    else if (m_ParentType == ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_BUILDING)
                                    {
                                        target.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Building, m_ParentGUID, m_Skill.GUID, true, m_DamageScale);
                                    }
                                }

                            }
                        }
                    }

                    // 落地特效
                    if (m_Skill.Touch_ResID != null)
                    {
                        StringBuilder sbRes = new StringBuilder();
                        sbRes.Append("Prefabs/Effect/");
                        sbRes.Append(m_Skill.Touch_ResID.ToString());
                        GameObject resPrefab = Resources.Load(sbRes.ToString()) as GameObject;
                        if (resPrefab == null)
                        {
                            Debug.LogError("觸發特效不存在: " + sbRes.ToString());
                        }
                        else
                        {
                            GameObject resObj = Object.Instantiate(resPrefab) as GameObject;
                            resObj.transform.position = gameObject.transform.position;
                            Destroy(resObj, 3f);
                            if (m_Skill.Touch_Sound != null)
                            {
                                SoundEffect.PlayOneShot(m_Skill.Touch_Sound);
                            }
                        }
                    }
                }
                else
                {
                    // 2) 若僅對單體目標傷害
                    if (m_Target != null)
                    {
                        // A null m_Target deals no damage and falls through to the CleanUp at the
                        // end. When BeAttack returns true, the shooter's
                        // OnProjectileKillTargetTroops runs, cast by its defense or offense
                        // subtype; a building parent has no AITroops and skips it.
                        bool damageOK = false;
                        AITroops target = m_Target.GetComponent<AITroops>();
                        if (target == null)
                        {
                            CleanUp();
                            return;
                        }
                        target.PlayTouchEffect(m_Skill.GUID);
                        if (m_ParentType == ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_OFFENSE 
                            || m_ParentType == ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_DEFENSE)
                        {
                            damageOK = target.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_ParentGUID, m_Skill.GUID, false, m_DamageScale);
                        }
                        else if (m_ParentType == ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_BUILDING)
                        {
                            damageOK = target.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Building, m_ParentGUID, m_Skill.GUID, false, m_DamageScale);
                        }

                        if (damageOK == true)  // 攻擊成功才有以下效果
                        {
                            AITroops parentTroops = transform.parent.GetComponent<AITroops>();
                            if (parentTroops != null)
                            {
                                // 某些兵種要統計殺敵數量的
                                if (parentTroops is AIDefenseTroops)
                                {
                                    ((AIDefenseTroops)parentTroops).OnProjectileKillTargetTroops();
                                }
                                else if (parentTroops is AIOffenseTroops)
                                {
                                    ((AIOffenseTroops)parentTroops).OnProjectileKillTargetTroops();
                                }
                            }
                        }
                    }
                }
            }
            else if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_PK)
            {
                // PK area route: candidates come from pkManager by side, units with hp 0 or below
                // are skipped, and the damage scale is fixed at 1.
                if (m_Skill.Touch_Angle == 360)
                {
                    // 1) 若為個體範圍傷害
                    GameObject rangeCollider = transform.Find("AttackRangeCollider").gameObject;
                    rangeCollider.transform.localScale = new Vector3(m_Skill.Touch_Range / 8f, m_Skill.Touch_Range / 8f, 1f);
                    rangeCollider.SetActive(true);  // for debug
                    List<Troops> candidates = null;
                    if (m_ParentType == ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_DEFENSE)
                    {
                        candidates = Project2App.instance.pkManager.OffenseTroops;
                    }
                    else if (m_ParentType == ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_OFFENSE)
                    {
                        candidates = Project2App.instance.pkManager.DefenseTroops;
                    }
                    for (int i = 0; i < candidates.Count; ++i)
                    {
                        // 由於現在連例戰鬥屍體不會被整個移除 (死亡協程skip中: 造成詭異現象(以為buff還存在)), 改此以解決碰撞偵測問題
                        if (candidates[i].gameObject != null)
                        {
                            AIPKTroops target = candidates[i].gameObject.GetComponent<AIPKTroops>();
                            if (target.m_TempCitizenData.hp > 0 && AITroops.CheckSkillEffectCitizen(m_Skill, target.m_CitizenTemplete) && IsTargetInAttackRange(target))
                            {
                                target.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_ParentGUID, m_Skill.GUID, true, 1f);
                            }
                        }
                    }
                    
                    // 落地特效
                    if (m_Skill.Touch_ResID != null)
                    {
                        StringBuilder sbRes = new StringBuilder();
                        sbRes.Append("Prefabs/Effect/");
                        sbRes.Append(m_Skill.Touch_ResID.ToString());
                        GameObject resPrefab = Resources.Load(sbRes.ToString()) as GameObject;
                        if (resPrefab == null)
                        {
                            Debug.LogError("觸發特效不存在: " + sbRes.ToString());
                        }
                        else
                        {
                            GameObject resObj = Object.Instantiate(resPrefab) as GameObject;
                            resObj.transform.position = gameObject.transform.position;
                            Destroy(resObj, 3f);
                            if (m_Skill.Touch_Sound != null)
                            {
                                SoundEffect.PlayOneShot(m_Skill.Touch_Sound);
                            }
                        }
                    }
                }
                else
                {
                    // 2) 若僅對單體目標傷害
                    if (m_Target != null)
                    {
                        bool damageOK = false;
                        AITroops target = m_Target.GetComponent<AITroops>();
                        if (target == null)
                        {
                            CleanUp();
                            return;
                        }
                        target.PlayTouchEffect(m_Skill.GUID);
                        damageOK = target.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_ParentGUID, m_Skill.GUID, false, m_DamageScale);
                        if (damageOK == true)  // 攻擊成功才有以下效果
                        {
                            // In PK mode the parent is cast straight to AIPKTroops.
                            AITroops parentTroops = transform.parent.GetComponent<AITroops>();
                            if (parentTroops != null)
                            {
                                ((AIPKTroops)parentTroops).OnProjectileKillTargetTroops();
                            }
                        }
                    }
                }
            }
        }

        // 非穿甲彈直接清除, 穿甲彈待其完成最後攻擊動作 (橫跨多個單位地圖)
		if(m_Skill.Missile_Type != ENUM_MissileType.ENUM_MissileType_Cross && m_Skill.Missile_Type != ENUM_MissileType.ENUM_MissileType_Piercing)
			CleanUp();
    }

	// 穿甲彈跟榴彈的命中判定比較不同, 為了方便修改, 獨立實作
	void StraightLineAttack()
	{
        // Hits each enemy overlapping m_StraightLineCollider once, after the same visibility and
        // skill checks as the area route. In combat, offense shooters also hit buildings on the
        // line, while defense and building shooters hit only offense troops. In PK the side lists
        // and the hp check match the PK area route.
        if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Combat)
        {
            // 攻守雙方皆須判定
            if (m_ParentType == ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_OFFENSE)
            {
                List<DefenseTroops> candidates = Project2App.instance.combatManager.GetDefenseTroops();
                for (int i = 0; i < candidates.Count; ++i)
                {
                    // 由於現在連例戰鬥屍體不會被整個移除 (死亡協程skip中: 造成詭異現象(以為buff還存在)), 改此以解決碰撞偵測問題
                    if (candidates[i].gameObject != null && candidates[i].gameObject.activeInHierarchy && candidates[i].gameObject.renderer.enabled)
                    {
                        AITroops target = candidates[i].gameObject.GetComponent<AITroops>();
                        if (AITroops.CheckSkillEffectCitizen(m_Skill, target.m_CitizenTemplete) && IsTargetInStraightLineCollider(target))
                        {
                            target.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_ParentGUID, m_Skill.GUID, false, m_DamageScale);
                        }
                    }
                }
                // Only buildings with hp above zero in the combat data are hit, so destroyed
                // buildings still listed are passed over.
                List<Building> buildings = Project2App.instance.combatManager.ValidBuildings;
                for (int i = 0; i < buildings.Count; ++i)
                {
                    S_BuildingCombatData buildingData = Project2App.instance.combatManager.GetBuildingCombatData(buildings[i].m_GUID);
                    if (buildingData.hp > 0 && IsTargetInStraightLineCollider(buildings[i]))
                    {
                        buildings[i].BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_ParentGUID, m_Skill.GUID, false, m_DamageScale);
                    }
                }
            }
            else
            {
                List<OffenseTroops> candidates = Project2App.instance.combatManager.GetOffenseTroops();
                for (int i = 0; i < candidates.Count; ++i)
                {
                    // 由於現在連例戰鬥屍體不會被整個移除 (死亡協程skip中: 造成詭異現象(以為buff還存在)), 改此以解決碰撞偵測問題
                    if (candidates[i].gameObject != null && candidates[i].gameObject.activeInHierarchy && candidates[i].gameObject.renderer.enabled)
                    {
                        AITroops target = candidates[i].gameObject.GetComponent<AITroops>();
                        if (AITroops.CheckSkillEffectCitizen(m_Skill, target.m_CitizenTemplete) && IsTargetInStraightLineCollider(target))
                        {
                            if (m_ParentType == ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_DEFENSE)
                            {
                                target.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_ParentGUID, m_Skill.GUID, false, m_DamageScale);
                            }
                            else if (m_ParentType == ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_BUILDING)
                            {
                                target.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Building, m_ParentGUID, m_Skill.GUID, false, m_DamageScale);
                            }
                        }
                    }
                }
            }
        }
        else if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_PK)
        {
            List<Troops> candidates = null;
            if (m_ParentType == ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_DEFENSE)
            {
                candidates = Project2App.instance.pkManager.OffenseTroops;
            }
            else if (m_ParentType == ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_OFFENSE)
            {
                candidates = Project2App.instance.pkManager.DefenseTroops;
            }
            for (int i = 0; i < candidates.Count; ++i)
            {
                // 由於現在連例戰鬥屍體不會被整個移除 (死亡協程skip中: 造成詭異現象(以為buff還存在)), 改此以解決碰撞偵測問題
                if (candidates[i].gameObject != null)
                {
                    AIPKTroops target = candidates[i].gameObject.GetComponent<AIPKTroops>();
                    if (target.m_TempCitizenData.hp > 0 && AITroops.CheckSkillEffectCitizen(m_Skill, target.m_CitizenTemplete) && IsTargetInStraightLineCollider(target))
                    {
                        target.BeAttack(ENUM_AttackerType.ENUM_AttackerType_Citizen, m_ParentGUID, m_Skill.GUID, false, m_DamageScale);
                    }
                }
            }
        }
	}

    /// <summary>
    /// Stops pending Invoke calls and root iTween moves, then deactivates rather than destroys, so
    /// the object stays available for a later Fire.
    /// </summary>
    public void CleanUp()
    {
        CancelInvoke();
        iTween.Stop(gameObject);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// HitTarget's single-target route uses whatever m_Target holds when it runs, but the flight
    /// path fixed in Fire does not follow the new target.
    /// </summary>
    public void SetTarget(GameObject target)
    {
        m_Target = target;
    }

    /// <summary>
    /// Checks the target's 20 outline sample points, each an offset from its m_SelfRangeCollider
    /// position, against the projectile's AttackRangeCollider; one point inside is enough.
    /// m_SelfRangeColliderPoints must hold at least 20 entries.
    /// </summary>
    protected bool IsTargetInAttackRange(AITroops target)
    {
        GameObject rangeCollider = transform.Find("AttackRangeCollider").gameObject;
        for (int i = 0; i < 20; ++i)
        {
            Vector2 vec = new Vector2(target.m_SelfRangeCollider.transform.position.x + target.m_SelfRangeColliderPoints[i].x, target.m_SelfRangeCollider.transform.position.y + target.m_SelfRangeColliderPoints[i].y);
            if (rangeCollider.collider2D.OverlapPoint(vec))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same 20-point test as IsTargetInAttackRange, against the line collider instead.
    /// </summary>
    bool IsTargetInStraightLineCollider(AITroops target)
    {
        for (int i = 0; i < 20; ++i)
        {
            Vector2 vec = new Vector2(target.m_SelfRangeCollider.transform.position.x + target.m_SelfRangeColliderPoints[i].x, target.m_SelfRangeCollider.transform.position.y + target.m_SelfRangeColliderPoints[i].y);
            if (m_StraightLineCollider.OverlapPoint(vec))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Building version of the 20-point line test, reading the building's own collider and points.
    /// </summary>
    bool IsTargetInStraightLineCollider(Building building)
    {
        for (int i = 0; i < 20; ++i)
        {
            Vector2 vec = new Vector2(building.m_SelfRangeCollider.transform.position.x + building.m_SelfRangeColliderPoints[i].x, building.m_SelfRangeCollider.transform.position.y + building.m_SelfRangeColliderPoints[i].y);
            if (m_StraightLineCollider.OverlapPoint(vec))
            {
                return true;
            }
        }
        return false;
    }
}
