/*
 * Runs a defense tower's attack cycle on Unity Invoke timers, with no Update loop. Init loads the
 * tower's data, colliders, animator, fire point and a projectile pool. Active starts Seeking,
 * which polls for offense troops in range. After a delay, StartCastSkill rechecks the target, and
 * StartAttackTargetTroops rotates the turret, fires a chain bolt or fires a pooled projectile.
 * Each shot schedules the next cast or a new search. In live play, rotations and attacks are
 * stored as replay keys. During replay, the public guid-based methods drive the same steps, and
 * Pause cancels every pending timer.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;

public class AIDefenseTower : MonoBehaviour
{
    /// <summary>
    /// GUID
    /// </summary>
    public int m_GUID { get; private set; }

    /// <summary>
    /// 當前狀態
    /// </summary>
    public ENUM_DefenseTowerState m_State { get; protected set; }

    /// <summary>
    /// 建築寶物數據
    /// </summary>
    public S_BuildingData m_BuildingData { get; private set; }
    public S_TempBuildingData m_TempBuildingData { get; private set; }

    /// <summary>
    /// 建築模板數據
    /// </summary>
    public S_Unit_Tmp m_BuildingTemplete { get; private set; }

    /// <summary>
    /// 技能模板數據
    /// </summary>
    public S_Skill_Tmp m_Skill { get; private set; }

    /// <summary>
    /// 攻擊目標隊伍
    /// </summary>
    public AITroops m_TargetTroops { get; protected set; }


    /// <summary>
    /// 最大攻擊範圍
    /// </summary>
    public GameObject m_AttackRangeCollider { get; private set; }

    /// <summary>
    /// 最小攻擊範圍
    /// </summary>
    public GameObject m_MinAttackRangeCollider { get; private set; }

    /// <summary>
    /// 直線範圍
    /// </summary>
    public BoxCollider2D m_StraightLineCollider { get; private set; }

    //============================//


    private Building m_Building;

    /// <summary>
    /// Loaded from "Prefabs/Projectile/" plus the skill's Missile_ResID. It is set only for
    /// non-chain skills, which are the only ones that use the pool.
    /// </summary>
    private GameObject m_ProjectilePrefab;

    private GameObject m_FirePoint;

    /// <summary>
    /// Starts with three inactive instances parented to the tower. GetPooledProjectile adds more
    /// when all of them are active.
    /// </summary>
    private List<GameObject> m_PooledProjectiles;

    /// <summary>
    /// Set in Init when the template's Attr.MoveSpeed equals 1. Every attack then passes through
    /// StartRotate before firing.
    /// </summary>
    private bool m_NeedRoate;    //需要轉動

    private float m_RotateSpeed = 1.0f;    //轉動速度
    /// <summary>
    /// Frame indices 0 to 15 of the tower animator, with one frame per 22.5 degree step.
    /// StartRotate's mapping puts 0 at up, 4 at right, 8 at down and 12 at left.
    /// </summary>
    private int m_TargetAngle;    //目標角度
    private int m_CurrentAngle;    //當前角度
    private int m_OldAngle;    //原始角度
    private int m_RotateDir;    //轉動方向
    /// <summary>
    /// Time between one-frame turning steps. It is m_RotateSpeed / 8, so 0.125 s with the default
    /// speed of 1.
    /// </summary>
    private float m_RotateInterval;    //轉動間隔


    /// <summary>
    /// Set when Attr.MoveSpeed is 1 or 2. FireProjectile then plays a recoil tween through the
    /// three shock points.
    /// </summary>
    private bool m_NeedShock;    //需要震動

    /// <summary>
    /// A lies behind the tower, away from the target, B lies slightly toward the target, and C is
    /// the tower's rest position, where the tween chain ends.
    /// </summary>
    private Vector3 m_TowerShockPointA; //震動點
    private Vector3 m_TowerShockPointC;
    private Vector3 m_TowerShockPointB;

    private tk2dSpriteAnimator m_Animator;    //動畫

    /// <summary>
    /// The name of the current clip when Init runs, plus "_a". FireProjectile plays it only when
    /// Attr.MoveSpeed equals 3.
    /// </summary>
    private string m_TowerAniName;    //動畫名字

    //============================//

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="guid">GUID</param>
    public void Init(int guid)
    {
        // Each failed lookup logs an error and returns early. This leaves the later fields null,
        // and Active and the firing methods use them without checks.
        m_GUID = guid;
        m_BuildingData = Project2App.instance.combatManager.DefenseSideRoleData.buildingData[m_GUID];
        if (m_BuildingData == null)
        {
            Debug.LogError("m_BuildingData == null");
            return;
        }
        m_TempBuildingData = Project2App.instance.combatManager.DefenseSideRoleData.tempBuildingData[m_GUID];
        if (m_TempBuildingData == null)
        {
            Debug.LogError("m_TempBuildingData == null");
            return;
        }
        m_BuildingTemplete = GameDataDB.UnitDB.GetData(m_BuildingData.tmpID);
        if (m_BuildingTemplete == null)
        {
            Debug.LogError("m_BuildingTemplete == null");
            return;
        }
        // The tower always casts the template's SkillID_N skill. Its Missile_Type decides between
        // the cross collider, the pool and the chain bolt below.
        m_Skill = GameDataDB.SkillDB.GetData(m_BuildingTemplete.SkillID_N);
        if (m_Skill == null)
        {
            Debug.LogError("m_Skill == null");
            return;
        }

        m_Building = Project2App.instance.mapManager.FindBuilding(m_GUID);

        m_AttackRangeCollider = m_Building.GetAttackRangeCollider();
        if (m_AttackRangeCollider == null)
        {
            Debug.LogError("m_AttackRangeCollider == null");
        }

        // The minimum range is optional. When it exists, it is activated so its collider can
        // answer OverlapPoint in IsTargetInAttackRange, with its renderer hidden.
        m_MinAttackRangeCollider = m_Building.GetMinAttackRangeCollider();
        if (m_MinAttackRangeCollider != null)
        {
            m_MinAttackRangeCollider.SetActive(true);
            m_MinAttackRangeCollider.renderer.enabled = false;
        }

        m_Animator = GetComponent<tk2dSpriteAnimator>();
        m_Animator.AnimationEventTriggered += AnimationEventHandler;

        gameObject.AddComponent("tk2dSpriteAttachPoint");

        // This must run after m_Animator is assigned, because it reads the clip the animator is
        // showing at init time.
        m_TowerAniName = m_Animator.CurrentClip.name + "_a";

        Transform firePoint = transform.Find("FirePoint");
        if (firePoint == null)
        {
            Debug.LogError("GUID: " + m_GUID + " " + m_BuildingTemplete.Name_CH + "找不到發射點.");
        }
        else
        {
            m_FirePoint = firePoint.gameObject;
        }

        // Attr.MoveSpeed selects the tower's behaviour here, not a movement speed: 1 gives
        // rotation and recoil, and 2 gives recoil only.
        if (m_BuildingTemplete.Attr.MoveSpeed == 1.0f)
        {
            m_NeedRoate = true;
            m_NeedShock = true;
        }
        else if (m_BuildingTemplete.Attr.MoveSpeed == 2.0f)
        {
            m_NeedShock = true;
        }
        if (m_NeedRoate)
        {
            // Rotating towers start on frame 4, which StartRotate maps to an angle of 0, facing
            // right.
            m_CurrentAngle = 4;
            gameObject.GetComponent<tk2dSpriteAnimator>().SetFrame(m_CurrentAngle);
            m_RotateInterval = m_RotateSpeed / 8.0f;
        }

        if (m_Skill.Missile_Type == ENUM_MissileType.ENUM_MissileType_Cross)
        {
            // A cross skill gets a line collider raised by SpaceY / 2 * 48, the same offset
            // StartRotate uses for the tower's aim point. It starts at the 34.5 degree diagonal,
            // and StartRotate turns it to one of four diagonals.
            GameObject straightLineCollider = Instantiate(UnityEngine.Resources.Load("Prefabs/Selector/StraightLineCollider") as GameObject) as GameObject;
            straightLineCollider.transform.parent = gameObject.transform;
            Vector3 newPosition = gameObject.transform.position;
            newPosition.y += m_BuildingTemplete.SpaceY / 2.0f * 48.0f;
            straightLineCollider.transform.position = newPosition;
            m_StraightLineCollider = straightLineCollider.GetComponent<BoxCollider2D>();
            m_StraightLineCollider.transform.localEulerAngles = new Vector3(0, 0, 34.5f);
        }

        // Chain skills spawn a new ElectronicAttack for each shot in FireElectronicBolt, so they
        // load no prefab and build no pool.
        if (m_Skill.Missile_Type != ENUM_MissileType.ENUM_MissileType_Chain)
        {
            StringBuilder missileResID = new StringBuilder();
            missileResID.Append("Prefabs/Projectile/");
            missileResID.Append(m_Skill.Missile_ResID);
            m_ProjectilePrefab = UnityEngine.Resources.Load(missileResID.ToString()) as GameObject;

            m_PooledProjectiles = new List<GameObject>(3);
            for (int i = 0; i < 3; i++)
            {
                GameObject projectile = Instantiate(m_ProjectilePrefab) as GameObject;
                projectile.SetActive(false);
                projectile.transform.parent = transform;
                projectile.transform.localPosition = m_FirePoint.transform.localPosition;
                m_PooledProjectiles.Add(projectile);
            }
        }
    }

    /// <summary>
    /// 激活防禦塔
    /// </summary>
    public void Active()
    {
        // In replay mode the tower does not search on its own. It acts only when the replay calls
        // StartRotate(int), FireProjectile(int) or FireElectronicBoltReplay.
        if (!Project2App.instance.combatManager.IsReplayMode)
        {
            StartSeeking();
        }
        m_AttackRangeCollider.renderer.enabled = false;
    }

    /// <summary>
    /// 動畫事件
    /// </summary>
    /// <param name="animator">tk2dSpriteAnimator</param>
    /// <param name="clip">clip</param>
    /// <param name="frameNum">參數</param>
    private void AnimationEventHandler(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNum)
    {
        
    }

    /// <summary>
    /// 判斷是否在攻擊範圍內
    /// </summary>
    /// <param name="target">攻擊目標</param>
    /// <returns>是否在攻擊範圍內</returns>
    private bool IsTargetInAttackRange(AITroops target)
    {
        // The target is in range if any of its 20 sample points, offset from its range collider's
        // position, lies inside the max range collider. The target is still rejected if its centre
        // lies inside the optional minimum range. The target's m_SelfRangeColliderPoints must
        // therefore hold at least 20 entries.
        if (target == null) return false;

        for (int i = 0; i < 20; i++)
        {
            Vector2 point = new Vector2(target.m_SelfRangeCollider.transform.position.x + target.m_SelfRangeColliderPoints[i].x, target.m_SelfRangeCollider.transform.position.y + target.m_SelfRangeColliderPoints[i].y);
            if (m_AttackRangeCollider.collider2D.OverlapPoint(point))
            {
                if (m_MinAttackRangeCollider != null)
                {
                    // The minimum range check uses the target's centre, not the sample point that
                    // hit. A target that is partly inside the dead zone can therefore still be
                    // attacked.
                    point = new Vector2(target.m_SelfRangeCollider.transform.position.x, target.m_SelfRangeCollider.transform.position.y);
                    if (m_MinAttackRangeCollider.collider2D.OverlapPoint(point))
                    {
                        return false;
                    }
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 開始搜尋目標隊伍
    /// </summary>
    private void StartSeeking()
    {
        if (Project2App.instance.combatManager.IsReplayMode) return;

        m_State = ENUM_DefenseTowerState.ENUM_DefenseTowerState_Seeking;
        // Polls every 0.05 s, starting almost at once, until Seeking finds a target and cancels
        // the repeat.
        InvokeRepeating("Seeking", 0.0001f, 0.05f);
    }

    /// <summary>
    /// 搜尋目標隊伍
    /// </summary>
    private void Seeking()
    {
        // A troop qualifies only if its GameObject exists, its hp is above zero, it is not
        // invisible, the skill can affect its citizen template and it is inside the attack range.
        List<AITroops> targets = new List<AITroops>();
        List<OffenseTroops> offenseTroops = Project2App.instance.combatManager.GetOffenseTroops();
        for (int i = 0; i < offenseTroops.Count; i++)
        {
            if (offenseTroops[i].gameObject != null)
            {
                AIOffenseTroops offenseTroop = offenseTroops[i].gameObject.GetComponent<AIOffenseTroops>();
                if (offenseTroop.m_TempCitizenData.hp > 0)
                {
                    if (!offenseTroop.Invisible)
                    {
                        if (AITroops.CheckSkillEffectCitizen(m_Skill, offenseTroops[i].ai.m_CitizenTemplete))
                        {
                            if (IsTargetInAttackRange(offenseTroop))
                            {
                                targets.Add(offenseTroop);
                            }
                        }
                    }
                }
            }
        }

        // With no qualifying target, nothing happens, and the repeating invoke tries again 0.05 s
        // later.
        if (targets.Count == 1)
        {
            CancelInvoke("Seeking");
            m_TargetTroops = targets[0];
            BeforeAttackTargetTroops();
        }
        else if (targets.Count > 1)
        {
            // With several targets, the one nearest the building centre wins, and strict < keeps
            // the earlier index on a tie. Templates with GUID 1002000 to 1002004 have 1000
            // subtracted from their distance. A normal troop at 300 therefore loses to such a
            // troop at 900, which scores -100.
            float distanceToMain = 9999999.0f;
            int index = 0;
            for (int i = 0; i < targets.Count; i++)
            {
                float distance = Vector3.Distance(m_Building.GetBuildingCenterPosition(), targets[i].gameObject.transform.position);
                if (targets[i].m_CitizenTemplete.GUID >= 1002000 &&
                    targets[i].m_CitizenTemplete.GUID <= 1002004)
                {
                    distance -= 1000;
                }
                if (distance < distanceToMain)
                {
                    distanceToMain = distance;
                    index = i;
                }
            }
            CancelInvoke("Seeking");
            m_TargetTroops = targets[index];
            BeforeAttackTargetTroops();
        }
    }

    /// <summary>
    /// 開始攻擊目標隊伍前
    /// </summary>
    protected void BeforeAttackTargetTroops()
    {
        m_State = ENUM_DefenseTowerState.ENUM_DefenseTowerState_AttackTargetTroops;

        // Goes through Invoke rather than a direct call, so Pause's CancelInvoke("StartCastSkill")
        // can still stop it.
        Invoke("StartCastSkill", 0.0f);
    }

    /// <summary>
    /// 開始施放技能
    /// </summary>
    protected void StartCastSkill()
    {
        // The target is re-validated before every cast. If it has left range, died, turned
        // invisible or had its renderer hidden, it is dropped and seeking restarts.
        if (!IsTargetInAttackRange(m_TargetTroops))
        {
            m_TargetTroops = null;
        }
        if (m_TargetTroops == null || (m_TargetTroops != null && m_TargetTroops.m_TempCitizenData.hp <= 0) || (m_TargetTroops != null && m_TargetTroops.Invisible || !m_TargetTroops.gameObject.renderer.enabled))
        {
            m_TargetTroops = null;
            Invoke("StartSeeking", 0.0f);
            return;
        }
        // Spell_DelayTime is in milliseconds, so 500 gives a 0.5 s wind-up before the attack.
        Invoke("StartAttackTargetTroops", m_Skill.Spell_DelayTime/1000f);
    }

    /// <summary>
    /// 開始攻擊目標隊伍
    /// </summary>
    private void StartAttackTargetTroops()
    {
        // Rotating towers always go through StartRotate, which ends in FireProjectile. Otherwise
        // chain skills fire a bolt and all other skills fire a pooled projectile.
        if (m_NeedRoate)
        {
            StartRotate();
        }
        else if(m_Skill.Missile_Type == ENUM_MissileType.ENUM_MissileType_Chain)
        {
            FireElectronicBolt(null);
        }
        else
        {
            FireProjectile();
        }
    }

    /// <summary>
    /// 轉動
    /// </summary>
    private void StartRotate()
    {
        // Stops any turn in progress, so a new target restarts the rotation from the current
        // frame.
        CancelInvoke("UpdateRotate");

        if (m_TargetTroops == null || !m_TargetTroops.gameObject.renderer.enabled)
        {
            Invoke("StartSeeking", 0.0f);
            return;
        }

        // Aims from a point raised by SpaceY / 2 * 48 above the tower's position to a point 55
        // units above the target. Atan2 converted to degrees gives an angle in (-180, 180].
        Vector3 targetPosition = new Vector3(m_TargetTroops.gameObject.transform.position.x, m_TargetTroops.gameObject.transform.position.y + 55.0f, m_TargetTroops.gameObject.transform.position.z);
        Vector3 tower = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y + m_BuildingTemplete.SpaceY / 2.0f * 48.0f, gameObject.transform.position.z);

        float dx = targetPosition.x - tower.x;
        float dy = targetPosition.y - tower.y;
        float angle = Mathf.Atan2(dy, dx) * 180 / 3.1415926f;

        // Cross skills snap to one of the four diagonal frames (2, 6, 10 and 14) and turn the line
        // collider to match.
        if (m_Skill.Missile_Type == ENUM_MissileType.ENUM_MissileType_Cross)
        {
            if (angle > 0 && angle <= 90)
            {
                m_TargetAngle = 2;
                m_StraightLineCollider.transform.localEulerAngles = new Vector3(0, 0, 34.5f);
            }
            else if (angle > -90 && angle <= 0)
            {
                m_TargetAngle = 6;
                m_StraightLineCollider.transform.localEulerAngles = new Vector3(0, 0, 326.0f);
            }
            else if (angle > -180 && angle <= -90)
            {
                m_TargetAngle = 10;
                m_StraightLineCollider.transform.localEulerAngles = new Vector3(0, 0, 214.5f);
            }
            else if (angle > 90 && angle <= 180)
            {
                m_TargetAngle = 14;
                m_StraightLineCollider.transform.localEulerAngles = new Vector3(0, 0, 146.0f);
            }
        }
        else
        {
            // The other skills map the angle to 16 frames, counted clockwise from up. For example,
            // 30 degrees gives |1 - 4| = 3, -30 gives 1 + 4 = 5, and 135 gives 20 - 6 = 14.
            if (angle > 0 && angle <= 90)
            {
                m_TargetAngle = Mathf.Abs((int)(angle / 22.5f) - 4);
            }
            else if (angle > -90 && angle <= 0)
            {
                m_TargetAngle = (int)(Mathf.Abs(angle) / 22.5f) + 4;
            }
            else if (angle > -180 && angle <= -90)
            {
                m_TargetAngle = (int)(Mathf.Abs(angle) / 22.5f) + 4;
            }
            else if (angle > 90 && angle <= 180)
            {
                m_TargetAngle = 20 - (int)(angle / 22.5f);
            }
        }

        // Just above 90 degrees, the formula gives 20 - 4 = 16, which wraps to frame 0.
        if (m_TargetAngle >= 16)
        {
            m_TargetAngle = 0;
        }

        m_OldAngle = m_CurrentAngle;

        // If the tower already faces the target, it fires after 0.1 s with no turn and no rotate
        // replay key. In replay mode, no shot is scheduled here.
        if (m_OldAngle == m_TargetAngle)
        {
            if (!Project2App.instance.combatManager.IsReplayMode)
            {
                Invoke("FireProjectile", 0.1f);
            }
        }
        else
        {
            // A gap of more than 8 frames is crossed the short way, through the wrap. For example,
            // from frame 2 to frame 14 the direction is -1, giving 2, 1, 0, 15, 14, which is four
            // steps instead of twelve.
            if (Mathf.Abs(m_TargetAngle - m_OldAngle) > 8)
            {
                if (m_TargetAngle - m_OldAngle < 0)
                {
                    m_RotateDir = 1;
                }
                else
                {
                    m_RotateDir = -1;
                }
            }
            else
            {
                if (m_TargetAngle - m_OldAngle < 0)
                {
                    m_RotateDir = -1;
                }
                else
                {
                    m_RotateDir = 1;
                }
            }
            if (!Project2App.instance.combatManager.IsReplayMode)
            {
                // Records the turn with the tower's GUID and the target's GUID, timed from the
                // start of combat, so a replay can call StartRotate(int).
                ReplayKeyData data = new ReplayKeyData();
                data.time = Time.time - Project2App.instance.combatManager.GetCombatData().combatStartTime;
                data.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_TowerRotate;
                data.guid = m_GUID;
                data.targets = new List<int>();
                data.targets.Add(m_TargetTroops.m_GUID);
                Project2App.instance.combatManager.AddReplayKeyData(data);
            }
            
            // One frame per interval, so a four-frame turn takes 4 × 0.125 = 0.5 s at the default
            // speed.
            InvokeRepeating("UpdateRotate", m_RotateInterval, m_RotateInterval);
        }
    }

    /// <summary>
    /// Replay entry point. It resolves the troop from its GUID and returns silently if the troop,
    /// its GameObject or its AIOffenseTroops component is missing.
    /// </summary>
    public void StartRotate(int guid)
    {
        OffenseTroops offenseTroops = Project2App.instance.combatManager.FindOffenseTroops(guid);
        if (offenseTroops == null)
        {
            return;
        }
        GameObject go = offenseTroops.gameObject;
        if (go == null)
        {
            return;
        }
        m_TargetTroops = go.GetComponent<AIOffenseTroops>();
        if (m_TargetTroops == null)
        {
            return;
        }

        StartRotate();
    }

    /// <summary>
    /// 更新轉動
    /// </summary>
    private void UpdateRotate()
    {
        m_CurrentAngle += m_RotateDir;
        // Keeps the frame inside 0 to 15 in both turning directions.
        if (m_CurrentAngle == -1)
        {
            m_CurrentAngle = 15;
        }
        else if (m_CurrentAngle == 16)
        {
            m_CurrentAngle = 0;
        }
        
        gameObject.GetComponent<tk2dSpriteAnimator>().SetFrame(m_CurrentAngle);

        // Turning stops on the exact target frame. Only live play then schedules the shot, because
        // a replay fires from its own recorded attack key.
        if (m_CurrentAngle == m_TargetAngle)
        {
            CancelInvoke("UpdateRotate");
            if (!Project2App.instance.combatManager.IsReplayMode)
            {
                Invoke("FireProjectile", 0.1f);
            }
        }
    }

    /// <summary>
    /// 發射投射物
    /// </summary>
    private void FireProjectile()
    {
        // In replay mode, the target check is skipped, because FireProjectile(int) has just set
        // the target from the recorded GUID.
        if (!Project2App.instance.combatManager.IsReplayMode)
        {
            if (m_TargetTroops == null || !m_TargetTroops.gameObject.renderer.enabled)
            {
                Invoke("StartSeeking", 0.0f);
                return;
            }
        }

        if (!Project2App.instance.combatManager.IsReplayMode)
        {
            ReplayKeyData data = new ReplayKeyData();
            data.time = Time.time - Project2App.instance.combatManager.GetCombatData().combatStartTime;
            data.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_TowerAttack;
            data.guid = m_GUID;
            data.targets = new List<int>();
            data.targets.Add(m_TargetTroops.m_GUID);
            Project2App.instance.combatManager.AddReplayKeyData(data);
        }

        // MoveTowards with a negative step moves away from the target. At a distance of 500, A
        // lies 30 units behind the tower and B lies 15 units toward the target. These offsets are
        // added to the unraised position, and the oncomplete callbacks chain A, B and C.
        if (m_NeedShock)
        {
            Vector3 targetPoint = m_TargetTroops.transform.position;
            Vector3 towerPoint = transform.position;
            towerPoint.y += m_BuildingTemplete.SpaceY / 2.0f * 48.0f;

            float distance = Vector3.Distance(towerPoint, targetPoint);
            m_TowerShockPointA = transform.position + (Vector3.MoveTowards(towerPoint, targetPoint, distance * -0.06f) - towerPoint);
            m_TowerShockPointB = transform.position + (Vector3.MoveTowards(towerPoint, targetPoint, distance * 0.03f) - towerPoint);
            m_TowerShockPointC = transform.position;

            iTween.MoveTo(gameObject, iTween.Hash(
                "x", m_TowerShockPointA.x,
                "y", m_TowerShockPointA.y,
                "z", transform.position.z,
                "speed", 800,
                "easetype", iTween.EaseType.easeOutSine,
                "oncomplete", "MoveToTowerShockPointB"
            ));
        }

        if (m_BuildingTemplete.Attr.MoveSpeed == 3.0f)
        {
            m_Animator.Play(m_TowerAniName);
        }

        // Each shot takes an inactive pooled instance, activates it and resets it to the fire
        // point. The line collider passed to Fire is null for every skill except cross.
        GameObject projectile = GetPooledProjectile();
        projectile.SetActive(true);
        projectile.transform.localPosition = m_FirePoint.transform.localPosition;
        projectile.GetComponent<Projectile>().Fire(m_TargetTroops.gameObject, false, m_Skill, ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_BUILDING, m_StraightLineCollider);

        if (m_Skill.Missile_Sound != null)
        {
            SoundEffect.PlayOneShot(m_Skill.Missile_Sound);
        }

        // The muzzle effect is a separate instance, destroyed 3 s after it spawns.
        if (m_Skill.FirePointEffect != null)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Prefabs/Effect/");
            sb.Append(m_Skill.FirePointEffect.ToString());
            GameObject effectPrefab = UnityEngine.Resources.Load(sb.ToString()) as GameObject;
            if (effectPrefab == null)
            {
                Debug.LogError("發射點特效不存在: " + sb.ToString());
            }
            else
            {
                GameObject effect = Instantiate(effectPrefab) as GameObject;
                effect.transform.position = m_FirePoint.transform.position;
                Destroy(effect, 3.0f);
            }
        }

        // Only live play schedules the next step. If the target has left range, seeking restarts
        // after Touch_AttackDelay × Touch_AttackCount ms with no speed scaling, and any pending
        // cast is cancelled.
        if (!Project2App.instance.combatManager.IsReplayMode)
        {
            if (!IsTargetInAttackRange(m_TargetTroops))
            {
                Invoke("StartSeeking", m_Skill.Touch_AttackDelay * m_Skill.Touch_AttackCount / 1000.0f);
                CancelInvoke("StartCastSkill");
            }
            else
            {
                // Delay and count are in milliseconds, scaled by 100/AttackSpeed. Example: 200 ms
                // x 3 at speed 100 gives 0.6 s; speed 200 gives 0.3 s.
                float realTime = ((m_Skill.Touch_AttackDelay * m_Skill.Touch_AttackCount) / 1000.0f) * (100 / m_BuildingTemplete.Attr.AttackSpeed);
                Invoke("StartCastSkill", realTime);
            }
        }
    }

    /// <summary>
    /// Replay entry point. It sets the target from the recorded GUID before firing, and returns if
    /// the troop or its component cannot be found.
    /// </summary>
    public void FireProjectile(int guid)
    {
        OffenseTroops offenseTroops = Project2App.instance.combatManager.FindOffenseTroops(guid);
        if (offenseTroops == null)
        {
            return;
        }
        m_TargetTroops = offenseTroops.gameObject.GetComponent<AIOffenseTroops>();
        if (m_TargetTroops == null)
        {
            return;
        }
        FireProjectile();
    }

    /// <summary>
    /// Returns the first inactive instance. If every instance is in flight, it creates one more and
    /// keeps it, so the pool grows to the largest number of projectiles in flight at once. The
    /// returned object is inactive, and the caller activates it.
    /// </summary>
    private GameObject GetPooledProjectile()
    {
        for (int i = 0; i < m_PooledProjectiles.Count; i++)
        {
            if (!m_PooledProjectiles[i].activeInHierarchy)
            {
                return m_PooledProjectiles[i];
            }
        }

        GameObject projectile = Instantiate(m_ProjectilePrefab) as GameObject;
        projectile.SetActive(false);
        projectile.transform.parent = transform;
        projectile.transform.localPosition = m_FirePoint.transform.localPosition;
        m_PooledProjectiles.Add(projectile);

        return projectile;
    }

    /// <summary>
    /// 電弧
    /// </summary>
    /// <param name="targets">目標列表</param>
    private void FireElectronicBolt(List<int> targets)
    {
        if (m_TargetTroops == null || !m_TargetTroops.gameObject.renderer.enabled)
        {
            Invoke("StartSeeking", 0.0f);
            return;
        }

        // In live play, the seed is the replay key's combat time, and -1 marks replay mode, where
        // the recorded target list is passed instead.
        float seed = -1;
        if (!Project2App.instance.combatManager.IsReplayMode)
        {
            ReplayKeyData data = new ReplayKeyData();
            data.time = Time.time - Project2App.instance.combatManager.GetCombatData().combatStartTime;
            seed = data.time;
            data.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_TowerAttack;
            data.guid = m_GUID;
            data.targets = new List<int>();
            data.targets.Add(m_TargetTroops.m_GUID);
            Project2App.instance.combatManager.AddReplayKeyData(data);
        }

        StringBuilder missileResID = new StringBuilder();
        missileResID.Append("Prefabs/Projectile/");
        missileResID.Append(m_Skill.Missile_ResID);

        GameObject electronicAttackPrefab = UnityEngine.Resources.Load(missileResID.ToString()) as GameObject;
        if (electronicAttackPrefab == null)
        {
            Debug.LogError("閃電特效不存在: " + missileResID.ToString());
        }
        else
        {
            // A fresh bolt is created and parented to the fire point for every shot. No pool is
            // used.
            GameObject electronicAttack = Instantiate(electronicAttackPrefab) as GameObject;
            electronicAttack.SetActive(true);
            electronicAttack.transform.parent = transform;
            electronicAttack.transform.localPosition = m_FirePoint.transform.localPosition;
            electronicAttack.GetComponent<ElectronicAttack>().Fire(m_TargetTroops.gameObject, m_Skill, seed, targets);

            if (m_Skill.Missile_Sound != null)
            {
                SoundEffect.PlayOneShot(m_Skill.Missile_Sound);
            }
        }

        // Uses the same next-step scheduling as FireProjectile: reseek after the unscaled attack
        // time when out of range, otherwise cast again after the speed-scaled time.
        if (!Project2App.instance.combatManager.IsReplayMode)
        {
            if (!IsTargetInAttackRange(m_TargetTroops))
            {
                Invoke("StartSeeking", m_Skill.Touch_AttackDelay * m_Skill.Touch_AttackCount / 1000.0f);
                CancelInvoke("StartCastSkill");
            }
            else
            {
                float realTime = ((m_Skill.Touch_AttackDelay * m_Skill.Touch_AttackCount) / 1000.0f) * (100 / m_BuildingTemplete.Attr.AttackSpeed);
                Invoke("StartCastSkill", realTime);
            }
        }
    }

    /// <summary>
    /// targets[0] is treated as the main target, so the list must not be empty. The whole list is
    /// then passed on to the bolt.
    /// </summary>
    public void FireElectronicBoltReplay(List<int> targets)
    {
        OffenseTroops offenseTroops = Project2App.instance.combatManager.FindOffenseTroops(targets[0]);
        if (offenseTroops == null || offenseTroops.gameObject == null)
        {
            return;
        }
        m_TargetTroops = offenseTroops.gameObject.GetComponent<AIOffenseTroops>();
        if (m_TargetTroops == null)
        {
            return;
        }
        FireElectronicBolt(targets);
    }

    /// <summary>
    /// 移動到震動點B
    /// </summary>
    private void MoveToTowerShockPointB()
    {
        // The second leg of the recoil. It is slower than the kick to point A and chains on to
        // point C.
        iTween.MoveTo(gameObject, iTween.Hash(
            "x", m_TowerShockPointB.x,
            "y", m_TowerShockPointB.y,
            "z", transform.position.z,
            "speed", 300,
            "easetype", iTween.EaseType.easeOutSine,
            "oncomplete", "MoveToTowerShockPointC"
        ));
    }

    /// <summary>
    /// 移動到震動點C
    /// </summary>
    private void MoveToTowerShockPointC()
    {
        // The final and slowest leg, which returns the tower to its rest position and ends the
        // chain.
        iTween.MoveTo(gameObject, iTween.Hash(
            "x", m_TowerShockPointC.x,
            "y", m_TowerShockPointC.y,
            "z", transform.position.z,
            "speed", 100,
            "easetype", iTween.EaseType.easeOutSine
        ));
    }

    /// <summary>
    /// 暫停
    /// </summary>
    public void Pause(float duration)
    {
        // Cancels every timer in the attack cycle, so no cast, turn or shot runs while the tower
        // is paused.
        m_TargetTroops = null;

        CancelInvoke("StartSeeking");
        CancelInvoke("Seeking");
        CancelInvoke("UpdateRotate");
        CancelInvoke("StartCastSkill");
        CancelInvoke("StartAttackTargetTroops");
        CancelInvoke("FireProjectile");

        // Cancelling first means a second Pause restarts the countdown rather than adding a second
        // DePause.
        CancelInvoke("DePause");
        Invoke("DePause", duration);

        m_Building.CombatPause(duration);
    }

    /// <summary>
    /// 取消暫停
    /// </summary>
    public void DePause()
    {
        // Resumes by seeking a fresh target, because Pause cleared the old one. In replay mode,
        // the tower waits for recorded keys instead.
        if (!Project2App.instance.combatManager.IsReplayMode)
        {
            StartSeeking();
        }
    }
}
