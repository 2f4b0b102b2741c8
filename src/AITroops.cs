using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System;
using DG.Tweening;

public class AITroops : MonoBehaviour
{
    public int m_TargetCombatTile = -1;

    /// <summary>
    /// Set true by StartMoveToTargetTroops when no path to the target exists, and false when a path
    /// was found and movement started.
    /// </summary>
    protected bool m_Idle = false;
    /// <summary>
    /// Read only by UpdateSpriteColor, which tints the sprite dark grey (0.25 per channel) while
    /// this is true and no buff is active.
    /// </summary>
    protected bool m_Pause = false;
    /// <summary>
    /// While true, DetermineAttackSkill falls back to the normal skill instead of a self-targeted
    /// HP skill, and the next FireProjectile doubles that projectile's DamageScale and clears the
    /// flag through SetInvisible(false).
    /// </summary>
    protected bool m_Invisible = false;
    /// <summary>
    /// Tile of m_TargetTroops at the time the current path was planned; Step compares it with the
    /// target's live m_X/m_Y and replans when they differ. Both stay -1 until the first
    /// StartMoveToTargetTroops with a positive move speed.
    /// </summary>
    protected int m_TargetTroopsPosX = -1;
    protected int m_TargetTroopsPosY = -1;
    /// <summary>
    /// Used modulo 9 both to pick this unit's entry in m_MoveOffsets and to stagger its first move;
    /// e.g. ID 14 gives index 5, offset (-10, 0) and a 0.15 s start delay.
    /// </summary>
    protected int m_TroopsID = -1;
    /// <summary>
    /// Selects the PK manager and PK role data instead of the combat manager throughout this class,
    /// and decides which subclass IsInvisibleSkillTrigger casts this unit to; this class only reads
    /// it.
    /// </summary>
    protected bool m_IsPKTroops = false;
    /// <summary>
    /// Read by DetermineAttackSkill: the probability skill is considered when (m_AttackCounter + 1)
    /// is a multiple of SkillTrigger_P, so with a trigger of 4 it comes up at counts 3, 7 and 11.
    /// Init resets it to 0.
    /// </summary>
    protected int m_AttackCounter = 0;
    /// <summary>
    /// Number of HP-skill thresholds already spent. The next threshold is maxHP minus (counter + 1)
    /// steps of maxHP * SkillTrigger_H / 100, so each time the counter rises the trigger point
    /// moves lower.
    /// </summary>
    protected int m_SkillHPCounter = 0;
    protected int m_RepeatAttackCount = 0;
    protected float m_leftTimeInterval = 99999f;

    /// <summary>
    /// Self-range polygon points, already multiplied by the self collider's local scale in Init;
    /// the range tests add them to the collider's world position to get the points that other
    /// units' colliders are checked against.
    /// </summary>
    public Vector2[] m_SelfRangeColliderPoints;

    /// <summary>
    /// Box used by piercing skills; FireProjectile moves it to the fire point, turns it toward the
    /// target and passes it to Projectile.Fire. It stays null unless one of this unit's skills has
    /// the piercing missile type.
    /// </summary>
    private BoxCollider2D m_StraightLineCollider;

    /// <summary>
    /// Key used to find this unit's Troops record and role-data entries in the combat or PK
    /// manager, as in SetBuff, CleanBuff and the defense lookup in BeAttack.
    /// </summary>
    public int m_GUID { get; private set; }
    public ENUM_SIDE m_Side { get; protected set; }

    // AI相關
    public ENUM_AIType m_AIType { get; protected set; } // AI行為

    // 位置相關
    public int m_X { get; protected set; }
    public int m_Y { get; protected set; }

    // 角色相關
    public S_CitizenData m_CitizenData { get; protected set; }
    public S_TempCitizenData m_TempCitizenData { get; protected set; }

    // 模板相關
    public S_Citizen_Tmp m_CitizenTemplete { get; private set; }
    public S_Skill_Tmp m_SkillNormal { get; private set; }      // 一般技能
    public S_Skill_Tmp m_SkillProbability { get; private set; } // 機率技能
    public S_Skill_Tmp m_SkillHP { get; private set; }          // 血量技能
    /// <summary>
    /// Skill being cast; DoAttackTargetTroops matches it to the three slots by GUID, while
    /// FireProjectile compares it with m_SkillNormal by reference to choose between the pool and a
    /// fresh instance.
    /// </summary>
    public S_Skill_Tmp m_SkillCurrent { get; protected set; }   // 當前技能

    // 目標相關
    public AITroops m_TargetTroops { get; protected set; }
    public AITroops m_LastTargetTroops { get; protected set; }
    /// <summary>
    /// Building GUID looked up through mapManager.FindBuilding; FireProjectile treats -1 as no
    /// building target and fires nothing.
    /// </summary>
    public int m_TargetBuilding { get; protected set; }

    // 範圍相關
    public GameObject m_SeekRangeCollider { get; private set; }     // 搜索範圍
    /// <summary>
    /// Seek and attack colliders are children of AP_Feet scaled from sightRange and attackRange;
    /// their renderers are switched off and they serve only as shapes for OverlapPoint tests.
    /// </summary>
    public GameObject m_AttackRangeCollider { get; private set; }   // 攻擊範圍
    public GameObject m_SelfRangeCollider { get; private set; }     // 自己域範圍

    /// <summary>
    /// True between a SetInvisible(true) call and the next shot or SetInvisible(false); reading it
    /// changes nothing.
    /// </summary>
    public bool Invisible { get { return m_Invisible; } }     // 隱形

    // GameObject相關
    public Transform APHeadUp { get { return m_APHeadUp; } }
    public Transform APHead { get { return m_APHead; } }
    public Transform APCenter { get { return m_APCenter; } }
    public Transform APFeet { get { return m_APFeet; } }

    // 移動相關
    public List<S_PathNode> PathNodes { get { return m_PathNodes; } }
    public int PathNodeIndex { get { return m_PathNodeIndex; } }

    protected tk2dSprite m_Sprite;
    protected tk2dSpriteAnimator m_Animator;
    /// <summary>
    /// Path owned by this unit: FindAndGetPath refills it from the manager's result, InitPosition
    /// clears it, and Step, BeginMove and GetBeAimPos index into it.
    /// </summary>
    protected List<S_PathNode> m_PathNodes;
    /// <summary>
    /// Index of the node the current tween is heading to; BeginMove and Step raise it right after
    /// starting a tween, so when that tween completes Step reads it as the node just reached. It is
    /// -1 until the first move.
    /// </summary>
    protected int m_PathNodeIndex = -1;

    // HPBar
    protected tk2dUIProgressBar m_UIHPBar;

    // IFF圖示
    protected GameObject m_UIIFFGraphic;

    // 一般技能的飛彈物件池
    private GameObject m_SkillNormalProjectilePrefab;
    /// <summary>
    /// Pool of normal-skill projectiles: Init makes three inactive instances under this unit, and
    /// GetSkillNormalPooledProjectile adds more when all are active. It stays null when the normal
    /// skill has no Missile_ResID.
    /// </summary>
    private List<GameObject> m_SkillNormalPooledProjectiles;

    // 攻速參數
    protected float m_lastAttackTime = 0f;
    protected float m_lastAttackTimeInterval = 0f;

    /// <summary>
    /// 部隊移動時的位置偏移
    /// </summary>
    public static Vector2[] m_MoveOffsets = 
        new Vector2[9] { 
            new Vector2() { x = -10f, y = 7f }, 
            new Vector2() { x = 0f, y = 0f }, 
            new Vector2() { x = 10f, y = -7f }, 
            new Vector2() { x = 10f, y = 7f }, 
            new Vector2() { x = -10f, y = -7f } ,
            new Vector2() { x = -10f, y = 0f }, 
            new Vector2() { x = 10f, y = 0f }, 
            new Vector2() { x = 0f, y = 7f }, 
            new Vector2() { x = 0f, y = -7f }, };

    // Buff技能模版
    protected S_Skill_Tmp m_BuffSkill;

    // DOT傷害值
    private int m_DotDamage = 0;

    /// <summary>
    /// 分布時差修正
    /// </summary>
    public float m_CorrectionTime = 0.0f;

    //===================================================================================================
    // 初始化
    //===================================================================================================

    #region 初始化

    protected Transform m_APHeadUp;
    /// <summary>
    /// Attach points found by child name in Init (AP_HeadUp, AP_Head, AP_Center, AP_Feet);
    /// Transform.Find leaves them null when the prefab lacks those children, and the HP bar, range
    /// colliders and effects are all positioned from them.
    /// </summary>
    protected Transform m_APHead;
    protected Transform m_APCenter;
    protected Transform m_APFeet;

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="guid">guid</param>
    /// <param name="troopsID">部隊ID</param>
    public void Init(int guid, int troopsID)
    {
        // Init reads m_CitizenData and m_TempCitizenData, so both must already be set. If the
        // citizen template is missing it logs and returns before skills, colliders, the path list
        // or the HP bar are created.
        this.m_GUID = guid;
        this.m_TroopsID = troopsID;

        // 取得Citizen_Template
        m_CitizenTemplete = GameDataDB.CitizenDB.GetData(m_CitizenData.tmpID);
        if (m_CitizenTemplete == null)
        {
            Debug.LogError("m_CitizenTemplete == null");
            return;
        }

        // 取得角色AI模式
        m_AIType = m_CitizenTemplete.AIType;

        // 取得技能模版
        if (m_CitizenTemplete.SkillID_N > 0)
        {
            // A skill ID of 0 or less means the slot is empty and the field stays null; a positive
            // ID that is not in SkillDB is logged and also leaves null, and later code checks the
            // slot for null before using it.
            m_SkillNormal = GameDataDB.SkillDB.GetData(m_CitizenTemplete.SkillID_N);
            if (m_SkillNormal == null)
            {
                Debug.LogError("m_SkillNormal == null");
            }
        }
        if (m_CitizenTemplete.SkillID_P > 0)
        {
            m_SkillProbability = GameDataDB.SkillDB.GetData(m_CitizenTemplete.SkillID_P);
            if (m_SkillProbability == null)
            {
                Debug.LogError("m_SkillProbability == null");
            }
        }
        if (m_CitizenTemplete.SkillID_H > 0)
        {
            m_SkillHP = GameDataDB.SkillDB.GetData(m_CitizenTemplete.SkillID_H);
            if (m_SkillHP == null)
            {
                Debug.LogError("m_SkillHP == null");
            }
        }

        // (有需要)在AITroops上掛一個BoxCollider2D
        if (m_SkillNormal != null && m_SkillNormal.Missile_Type == ENUM_MissileType.ENUM_MissileType_Piercing)
        {
            // Each piercing skill calls CreateStraightLineCollider, which builds a new box every
            // time, so with several piercing skills m_StraightLineCollider ends up as the box for
            // the last such slot in the order normal, probability, HP.
            CreateStraightLineCollider(m_SkillNormal.Touch_Range);
        }
        if (m_SkillProbability != null && m_SkillProbability.Missile_Type == ENUM_MissileType.ENUM_MissileType_Piercing)
        {
            CreateStraightLineCollider(m_SkillProbability.Touch_Range);
        }
        if (m_SkillHP != null && m_SkillHP.Missile_Type == ENUM_MissileType.ENUM_MissileType_Piercing)
        {
            CreateStraightLineCollider(m_SkillHP.Touch_Range);
        }
        
        // 初始化一般技能彈道物件池
        if (m_SkillNormal != null && m_SkillNormal.Missile_ResID != null)
        {
            // Normal-skill projectiles come from Resources at Prefabs/Projectile/ plus
            // Missile_ResID; three are made ahead of time, inactive and parented to this unit, so
            // ordinary shots reuse objects instead of instantiating.
            StringBuilder builder = new StringBuilder();
            builder.Append("Prefabs/Projectile/");
            builder.Append(m_SkillNormal.Missile_ResID);

            m_SkillNormalProjectilePrefab = Resources.Load(builder.ToString()) as GameObject;
            m_SkillNormalPooledProjectiles = new List<GameObject>(3);
            for (int i = 0; i < 3; i++)
            {
                GameObject obj = Instantiate(m_SkillNormalProjectilePrefab) as GameObject;
                obj.SetActive(false);
                obj.transform.parent = this.transform;
                m_SkillNormalPooledProjectiles.Add(obj);
            }
        }

        // 初始化
        m_AttackCounter = 0;
        m_SkillHPCounter = 0;
        // The path list is created only here; InitPosition clears it and movement fills it, so
        // Init must run before either.
        m_PathNodes = new List<S_PathNode>();
        m_TargetCombatTile = -1;

        // 取得Sprite & Animation
        m_Sprite = GetComponent<tk2dSprite>();
        m_Animator = GetComponent<tk2dSpriteAnimator>();
        // Starts in the idle pose facing DIR_NW, which plays the Idle-UR clip mirrored
        // horizontally.
        PlayAnimation(eDirection.DIR_NW, "Idle");

        // 初始化GameObject
        m_APHeadUp = transform.Find("AP_HeadUp");
        m_APHead = transform.Find("AP_Head");
        m_APCenter = transform.Find("AP_Center");
        m_APFeet = transform.Find("AP_Feet");

        // 初始化搜索範圍物件
        GameObject seekRangeColliderObj = Resources.Load("Prefabs/Agent/SeekRangeCollider") as GameObject;
        // The three range objects sit at the local origin of AP_Feet, so they follow the unit's
        // feet while it moves.
        m_SeekRangeCollider = Instantiate(seekRangeColliderObj) as GameObject;
        m_SeekRangeCollider.transform.parent = m_APFeet;
        m_SeekRangeCollider.transform.localPosition = new Vector3(0f, 0f, 0f);
        m_SeekRangeCollider.SetActive(true);
        // Scale is sightRange / 8 on X and Y; e.g. sightRange 16 gives scale 2, doubling the
        // prefab's shape.
        m_SeekRangeCollider.transform.localScale = new Vector3((float)m_TempCitizenData.citizenAttr.final.sightRange / 8f, (float)m_TempCitizenData.citizenAttr.final.sightRange / 8f, 1f);
        // Renderer off: the collider is used only by IsTargetInSeekRange through OverlapPoint and
        // is never drawn.
        m_SeekRangeCollider.renderer.enabled = false;

        // 初始化攻擊範圍物件
        GameObject attackRangeColliderObj = Resources.Load("Prefabs/Agent/AttackRangeCollider") as GameObject;
        m_AttackRangeCollider = Instantiate(attackRangeColliderObj) as GameObject;
        m_AttackRangeCollider.transform.parent = m_APFeet;
        m_AttackRangeCollider.transform.localPosition = new Vector3(0f, 0f, 0f);
        m_AttackRangeCollider.SetActive(true);
        // Same rule for the attack collider: attackRange 12 gives scale 1.5.
        m_AttackRangeCollider.transform.localScale = new Vector3((float)m_TempCitizenData.citizenAttr.final.attackRange / 8f, (float)m_TempCitizenData.citizenAttr.final.attackRange / 8f, 1f);
        m_AttackRangeCollider.renderer.enabled = false;

        // 初始化自己域範圍物件
        GameObject selfRangeColliderObj = Resources.Load("Prefabs/Agent/SelfRangeCollider") as GameObject;
        m_SelfRangeCollider = Instantiate(selfRangeColliderObj) as GameObject;
        m_SelfRangeCollider.transform.parent = m_APFeet;
        m_SelfRangeCollider.transform.localPosition = new Vector3(0f, 0f, 0f);
        m_SelfRangeCollider.SetActive(true);
        // The self-range collider uses a fixed scale of 0.125, independent of the unit's stats.
        m_SelfRangeCollider.transform.localScale = new Vector3(0.125f, 0.125f, 1f);
        m_SelfRangeCollider.renderer.enabled = false;
        // Polygon points come back in local, unscaled units, so each is multiplied by the 0.125
        // scale below; e.g. (80, 40) becomes (10, 5). The range checks then only need to add the
        // collider's world position.
        m_SelfRangeColliderPoints = m_SelfRangeCollider.GetComponent<PolygonCollider2D>().points;
        for (int i = 0; i < m_SelfRangeCollider.GetComponent<PolygonCollider2D>().GetTotalPointCount(); i++)
        {
            m_SelfRangeColliderPoints[i].x *= m_SelfRangeCollider.transform.localScale.x;
            m_SelfRangeColliderPoints[i].y *= m_SelfRangeCollider.transform.localScale.y;
        }

        // 創建HP BAR
        GameObject tmpPrefab = Resources.Load("Prefabs/Agent/HPBar") as GameObject;
        // The HP bar sits under AP_HeadUp and stays hidden until BeAttack, BeHeal or DOTDamage
        // first shows it.
        GameObject hpbar = Instantiate(tmpPrefab) as GameObject;
        hpbar.transform.parent = m_APHeadUp;
        hpbar.transform.localPosition = new Vector3(0f, 0f, 0f);
        hpbar.SetActive(false);
        m_UIHPBar = hpbar.GetComponent<tk2dUIProgressBar>();

        // Adds the tk2dSpriteAttachPoint component by its type name string.
        this.gameObject.AddComponent("tk2dSpriteAttachPoint");
    }

    /// <summary>
    /// Places the unit on tile (x, y) of the PK or combat grid and returns false when that tile
    /// does not exist; m_X and m_Y are updated and the old path dropped in either case.
    /// </summary>
    public bool InitPosition(int x, int y)
    {
        // Enabling the renderer also lets the unit take hits, since BeAttack ignores every attack
        // while the renderer is disabled.
        this.gameObject.renderer.enabled = true;

        m_X = x;
        m_Y = y;

        m_PathNodes.Clear();

        // 初始化位置
        GameObject tile = null;
        if (!m_IsPKTroops)
            tile = Project2App.instance.combatManager.GetCombatTile(m_X, m_Y);
        else
            tile = Project2App.instance.pkManager.GetCombatTile(m_X, m_Y);

        if (tile != null)
        {
            // The unit stands 55 units below the tile's y, and its depth is the value
            // Mit2DUtility.CacluteZFromY returns for the tile's y, less 0.0002.
            transform.position = new Vector3(tile.transform.position.x,
                                         tile.transform.position.y - 55f,
                                         Mit2DUtility.CacluteZFromY(tile.transform.position.y) - 0.0002f);
        }
        else
        {
            return false;
        }
        return true;
    }
    #endregion

    //===================================================================================================
    // 流程控制
    // 說明: 移動、攻擊、死亡等行為
    //===================================================================================================
    #region 流程

    /// <summary>
    /// 停止角色(戰鬥會結束)
    /// </summary>
    public void Stop()
    {
        // Kills every DOTween on this transform so no further Step is chained, stops the animator,
        // and cancels every pending Invoke on this component, including CleanBuff, DOTDamage,
        // UpdateSpriteColor and HideHPBar.
        this.gameObject.transform.DOKill();
        m_Animator.Stop();
        CancelInvoke();
    }

    /// <summary>
    /// 刪除角色物件
    /// </summary>
    protected void Destroy()
    {
        // Inside this parameterless method the one-argument call resolves to
        // UnityEngine.Object.Destroy, removing the whole game object.
        Destroy(gameObject);
    }

    /// <summary>
    /// 移動到指定部隊的位置
    /// </summary>
    /// <param name="targetTroops">指定部隊</param>
    protected void StartMoveToTargetTroops(AITroops targetTroops)
    {
        // The target is recorded even when moveSpeed is 0 or less; in that case no path is planned
        // and m_Idle keeps its previous value.
        m_TargetTroops = targetTroops;

        if (m_TempCitizenData.citizenAttr.final.moveSpeed > 0)
        {
            // Snapshot of the target's tile so Step can tell when the target has moved and a new
            // path is needed.
            m_TargetTroopsPosX = m_TargetTroops.m_X;
            m_TargetTroopsPosY = m_TargetTroops.m_Y;

            GameObject fromTile = null;
            GameObject toTile = null;
            if (!m_IsPKTroops)
            {
                fromTile = Project2App.instance.combatManager.GetCombatTile(m_X, m_Y);
                toTile = Project2App.instance.combatManager.GetCombatTile(m_TargetTroops.m_X, m_TargetTroops.m_Y);
            }
            else
            {
                fromTile = Project2App.instance.pkManager.GetCombatTile(m_X, m_Y);
                toTile = Project2App.instance.pkManager.GetCombatTile(m_TargetTroops.m_X, m_TargetTroops.m_Y);
            }

            // The path runs from this unit's current tile to the target's own tile, not to a spot
            // beside it.
            if (!Goto(fromTile, toTile))
            {
                m_Idle = true;
            }
            else
            {
                m_Idle = false;
            }
        }
    }

    /// <summary>
    /// 移到指定的世界座標
    /// </summary>
    /// <param name="tileA">起點</param>
    /// <param name="tileB">終點</param>
    /// <returns>true: 有可行路線; false: 無可行路線</returns>
    protected bool Goto(GameObject tileA, GameObject tileB)
    {
        // When no path exists this returns false before touching the tween, so any move already in
        // progress keeps running.
        if (!FindAndGetPath(tileA, tileB))
        {
            return false;
        }

        // (有需要)在進行下一次移動之前，把當前移動中的tween停掉
        this.gameObject.transform.DOKill();

        // BeginMove reads m_PathNodes[1], so it relies on the path found above having at least two
        // nodes.
        BeginMove();

        return true;
    }

    /// <summary>
    /// 找尋最短路線
    /// </summary>
    /// <param name="tileA"></param>
    /// <param name="tileB"></param>
    /// <returns></returns>
    private bool FindAndGetPath(GameObject tileA, GameObject tileB)
    {
        // The manager keeps the A* state between calls: AStarFindPath searches, CalcuDirection
        // then fills in node directions, and GetPathNodes returns the result, so that order is
        // needed. The nodes are then copied one by one into m_PathNodes, a list owned by this
        // unit.
        bool isFindPath = false;

        if (!m_IsPKTroops)
        {
            // Endpoints are read from each tile's CombatTile component, so both arguments must be
            // tile objects carrying one.
            isFindPath = Project2App.instance.combatManager.AStarFindPath(
                tileA.GetComponent<CombatTile>().x, tileA.GetComponent<CombatTile>().y,
                tileB.GetComponent<CombatTile>().x, tileB.GetComponent<CombatTile>().y);
        }
        else
        {
            isFindPath = Project2App.instance.pkManager.AStarFindPath(
                tileA.GetComponent<CombatTile>().x, tileA.GetComponent<CombatTile>().y,
                tileB.GetComponent<CombatTile>().x, tileB.GetComponent<CombatTile>().y);
        }

        if (!isFindPath)
        {
            return false;
        }

        // 取得路線資訊，每個節點有座標和方向
        m_PathNodes.Clear();

        if (!m_IsPKTroops) 
        {
            Project2App.instance.combatManager.CalcuDirection();
            List<S_PathNode> tmpPathNodes = Project2App.instance.combatManager.GetPathNodes();

            for (int i = 0; i < tmpPathNodes.Count; i++)
            {
                m_PathNodes.Add(tmpPathNodes[i]);
            }
        }
        else
        {
            Project2App.instance.pkManager.CalcuDirection();
            List<S_PathNode> tmpPathNodes = Project2App.instance.pkManager.GetPathNodes();

            for (int i = 0; i < tmpPathNodes.Count; i++)
            {
                m_PathNodes.Add(tmpPathNodes[i]);
            }
        }

        return true;
    }

    /// <summary>
    /// 開始移動到指定位置
    /// </summary>
    protected void BeginMove()
    {
        // Starts the first leg: m_PathNodeIndex goes to 0 and then 1, and the first tween is
        // delayed by (m_TroopsID % 9) * 0.03 s so units of a group do not set off together; e.g.
        // ID 20 gives index 2 and a 0.06 s delay.
        m_PathNodeIndex = 0;
        float wait = (float)(m_TroopsID % 9) * 0.03f;

        // 播Run的動畫
        PlayAnimation(m_PathNodes[m_PathNodeIndex].dir, "Run");

        GameObject targetTile = null;

        // 取得移動目標的Transform
        if (!m_IsPKTroops)
        {
            // The next tile is node 1 of the path, looked up on the grid that matches
            // m_IsPKTroops.
            targetTile = Project2App.instance.combatManager.GetCombatTile(
                m_PathNodes[m_PathNodeIndex + 1].x, m_PathNodes[m_PathNodeIndex + 1].y);
        }
        else
        {
            targetTile = Project2App.instance.pkManager.GetCombatTile(
                m_PathNodes[m_PathNodeIndex + 1].x, m_PathNodes[m_PathNodeIndex + 1].y);
        }

        // Raised before the tween starts, so Step, called on completion, treats node 1 as the node
        // reached.
        m_PathNodeIndex++;

        // Target point is the tile position lowered by 55 plus this unit's entry in m_MoveOffsets;
        // this copy is only used to measure the distance below.
        Vector3 moveTarget = new Vector3(targetTile.transform.position.x + m_MoveOffsets[m_TroopsID % 9].x,
                                         targetTile.transform.position.y - 55f + m_MoveOffsets[m_TroopsID % 9].y,
                                         targetTile.transform.position.z);

        float distance = Vector3.Distance(moveTarget, transform.position);

        // 若是移動距離過長, 則以時間計算來防止部隊離家太遠
        if (distance > 10f)
        {
            // For legs longer than 10 units, a positive m_CorrectionTime makes this one leg
            // time-based instead of speed-based, and the correction is then cleared so it applies
            // to a single leg only.
            if (m_CorrectionTime > 0.0f)
            {
                // Duration is distance / (moveSpeed * 48) minus the correction; e.g. 96 units at
                // moveSpeed 1 take 2 s, and a correction of 0.5 leaves 1.5 s.
                var dealTime = distance / ((float)m_TempCitizenData.citizenAttr.final.moveSpeed * 48f) - m_CorrectionTime;

                // 移動
                Vector3 zOffsetMoveTarget = new Vector3(targetTile.transform.position.x + m_MoveOffsets[m_TroopsID % 9].x,
                                         targetTile.transform.position.y - 55f + m_MoveOffsets[m_TroopsID % 9].y,
                                         Mit2DUtility.CacluteZFromY(targetTile.transform.position.y + m_MoveOffsets[m_TroopsID % 9].y) - 0.0002f);
                // Linear move after the stagger delay; OnComplete(Step) continues the path when
                // the leg ends.
                this.gameObject.transform.DOMove(zOffsetMoveTarget, dealTime).SetEase(Ease.Linear).SetDelay(wait).OnComplete(Step);

                m_CorrectionTime = 0.0f;
            }
            else
            {
                Vector3 zOffsetMoveTarget = new Vector3(targetTile.transform.position.x + m_MoveOffsets[m_TroopsID % 9].x,
                                         targetTile.transform.position.y - 55f + m_MoveOffsets[m_TroopsID % 9].y,
                                         Mit2DUtility.CacluteZFromY(targetTile.transform.position.y + m_MoveOffsets[m_TroopsID % 9].y) - 0.0002f);

                // SetSpeedBased makes the second argument a speed in units per second, moveSpeed *
                // 48; e.g. moveSpeed 2 covers 96 units per second, so a 96-unit leg takes 0.5 s
                // plus the start delay.
                this.gameObject.transform.DOMove(zOffsetMoveTarget, (float)m_TempCitizenData.citizenAttr.final.moveSpeed * 48f).SetSpeedBased(true).SetDelay(wait).SetEase(Ease.Linear).OnComplete(Step);
            }
        }
        else
        {
            // At 10 units or less no tween is made and Step runs at once, committing node 1 within
            // this same call.
            Step();
        }
    }

    /// <summary>
    /// 移動狀態
    /// </summary>
    public virtual void Step()
    {
        // When a leg ends and the target has moved, planning restarts from m_X/m_Y, which at this
        // point still hold the previously reached node, and this call ends without advancing.
        if (m_TargetTroops != null)
        {
            if (m_TargetTroops.m_X != m_TargetTroopsPosX ||
                m_TargetTroops.m_Y != m_TargetTroopsPosY)
            {
                StartMoveToTargetTroops(m_TargetTroops);
                return;
            }
        }

        // Commits the grid position of the node the last tween arrived at.
        m_X = m_PathNodes[m_PathNodeIndex].x;
        m_Y = m_PathNodes[m_PathNodeIndex].y;

        // 到達了目的地
        if (m_PathNodeIndex >= m_PathNodes.Count - 1)
        {
            // Once the last node is reached the subclass hook runs and no further tween is
            // chained.
            ReachDestination();
            return;
        }

        // 播Run的動畫
        PlayAnimation(m_PathNodes[m_PathNodeIndex].dir, "Run");

        GameObject targetTile = null;

        // 取得移動目標的Transform
        if (!m_IsPKTroops)
        {
            // The next tile is the node after the one just reached.
            targetTile = Project2App.instance.combatManager.GetCombatTile(
            m_PathNodes[m_PathNodeIndex + 1].x, m_PathNodes[m_PathNodeIndex + 1].y);
        }
        else
        {
            targetTile = Project2App.instance.pkManager.GetCombatTile(
            m_PathNodes[m_PathNodeIndex + 1].x, m_PathNodes[m_PathNodeIndex + 1].y);
        }

        // 移動
        Vector3 zOffsetMoveTarget = new Vector3(targetTile.transform.position.x + m_MoveOffsets[m_TroopsID % 9].x,
                                         targetTile.transform.position.y - 55f + m_MoveOffsets[m_TroopsID % 9].y,
                                         Mit2DUtility.CacluteZFromY(targetTile.transform.position.y + m_MoveOffsets[m_TroopsID % 9].y) - 0.0002f);
        // Later legs are speed-based like the long first leg but have no start delay;
        // OnComplete(Step) keeps the chain going until the last node.
        this.gameObject.transform.DOMove(zOffsetMoveTarget, (float)m_TempCitizenData.citizenAttr.final.moveSpeed * 48f).SetSpeedBased(true).SetEase(Ease.Linear).OnComplete(Step);
        // Raised after the tween is created; the tween finishes later, so the next Step sees this
        // new index as the node reached.
        m_PathNodeIndex++;
    }

    /// <summary>
    /// 到達目地
    /// </summary>
    protected virtual void ReachDestination()
    {
    }

    /// <summary>
    /// 是否在攻擊距離內
    /// </summary>
    /// <returns></returns>
    protected bool IsTargetInAttackRange()
    {
        // Tests points 0 to 19 of the target's self-range polygon, offset by its collider
        // position, against this unit's attack collider and returns true at the first point
        // inside. The target polygon must have at least 20 points, and m_TargetTroops must be set.
        for (int i = 0; i < 20; i++)
        {
            Vector2 cornerPoint = new Vector2(m_TargetTroops.m_SelfRangeCollider.transform.position.x + m_TargetTroops.m_SelfRangeColliderPoints[i].x, m_TargetTroops.m_SelfRangeCollider.transform.position.y + m_TargetTroops.m_SelfRangeColliderPoints[i].y);
            if (m_AttackRangeCollider.collider2D.OverlapPoint(cornerPoint))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 是否在攻擊距離內
    /// </summary>
    /// <returns></returns>
    protected bool IsTargetInAttackRange(AITroops target)
    {
        // Same test for a given unit; FindLowestHPTroops uses it to keep only allies inside this
        // unit's attack collider.
        for (int i = 0; i < 20; i++)
        {
            Vector2 cornerPoint = new Vector2(target.m_SelfRangeCollider.transform.position.x + target.m_SelfRangeColliderPoints[i].x, target.m_SelfRangeCollider.transform.position.y + target.m_SelfRangeColliderPoints[i].y);
            if (m_AttackRangeCollider.collider2D.OverlapPoint(cornerPoint))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 是否在搜索距離內
    /// </summary>
    /// <returns></returns>
    protected bool IsTargetInSeekRange(AITroops target)
    {
        // Same 20-point test against the seek collider, which is sized from sightRange rather than
        // attackRange.
        for (int i = 0; i < 20; i++)
        {
            Vector2 cornerPoint = new Vector2(target.m_SelfRangeCollider.transform.position.x + target.m_SelfRangeColliderPoints[i].x, target.m_SelfRangeCollider.transform.position.y + target.m_SelfRangeColliderPoints[i].y);
            if (m_SeekRangeCollider.collider2D.OverlapPoint(cornerPoint))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 攻擊前的準備
    /// </summary>
    protected virtual void BeforeAttackTargetTroops()
    {
        // Plays the Charge clip facing m_TargetTroops, with the clip and mirror chosen by the
        // angle-based PlayAnimation.
        PlayAnimation(AngleBetweenTargetTroops(), "Charge");
    }

    /// <summary>
    /// 開始攻擊目標
    /// </summary>
    protected void DoAttackTargetTroops()
    {
        // 播變形後的攻擊動畫
        if (m_SkillHP != null && m_SkillCurrent.GUID == m_SkillHP.GUID)
            PlayAnimation(AngleBetweenTargetTroops(), "Skill2");
        // The three checks are separate ifs, so m_SkillCurrent must be set, and if two slots
        // shared a GUID the later Play call would win (Attack over Skill1 over Skill2).
        if (m_SkillProbability != null && m_SkillCurrent.GUID == m_SkillProbability.GUID)
            PlayAnimation(AngleBetweenTargetTroops(), "Skill1");
        if (m_SkillNormal != null && m_SkillCurrent.GUID == m_SkillNormal.GUID)
            PlayAnimation(AngleBetweenTargetTroops(), "Attack");
    }

    /// <summary>
    /// 發射拋物體自動鎖定技能
    /// </summary>
    protected void FireProjectile(bool isBuilding)
    {
        // 無建築物目標時不發射
        if (isBuilding)
        {
            // For building shots, -1 in m_TargetBuilding means no target, and nothing is fired or
            // moved.
            if (this.m_TargetBuilding == -1)
            {
                return;
            }
        }

        // 播完特效等於攻擊到
        Transform firePoint = this.transform.Find("FirePoint");

        // The piercing box is moved to the FirePoint child and rotated about z by the angle to the
        // target, so its far end points at the building or unit.
        if(m_StraightLineCollider != null)
        {
            m_StraightLineCollider.transform.position = firePoint.position;

            if (isBuilding)
            {
                m_StraightLineCollider.transform.localEulerAngles = new Vector3(0, 0, AngleBetweenTargetBuilding());
            }
            else
            {
                m_StraightLineCollider.transform.localEulerAngles = new Vector3(0, 0, AngleBetweenTargetTroops());
            }
        }

        // A skill without Missile_ResID logs and stops here, after the piercing box has already
        // been moved.
        if (m_SkillCurrent.Missile_ResID == null)
        {
            Debug.LogError("AITroops::FireProjectile(bool isBuilding), 技能" + m_SkillCurrent.GUID + "未填Missile_ResID!");
            return;
        }

        // 特效飛到敵人身上
        GameObject projectileObj = null;

        // Normal-skill shots reuse the pool; other skills load Prefabs/Projectile/ plus
        // Missile_ResID and instantiate a new object under this unit on every shot.
        if (m_SkillCurrent == m_SkillNormal)
        {
            projectileObj = GetSkillNormalPooledProjectile();
        }
        else
        {
            // 特效飛到敵人身上
            StringBuilder builder = new StringBuilder();
            builder.Append("Prefabs/Projectile/");
            builder.Append(m_SkillCurrent.Missile_ResID.ToString());

            GameObject projectilePrefab = Resources.Load(builder.ToString()) as GameObject;
            if (projectilePrefab == null)
            {
                Debug.LogError("AITroops::FireProjectile(bool isBuilding), 技能" + m_SkillCurrent.GUID + ", 拋體特效不存在: " + builder.ToString());
                return;
            }

            projectileObj = Instantiate(projectilePrefab) as GameObject;
            projectileObj.transform.parent = this.transform;
        }
        
        if (projectileObj != null)
        {   
            // FirePoint is found by name directly under this transform and the projectile is
            // parented to the same transform, so copying localPosition puts the projectile at the
            // fire point.
            projectileObj.SetActive(true);
            projectileObj.transform.localPosition = firePoint.localPosition;
            if (isBuilding)
            {
                // The projectile's parent type follows this unit's side: DEFENSE units fire as
                // ENUM_PROJECTILE_PARENT_TYPE_DEFENSE, any other side as OFFENSE.
                if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
                {
                    projectileObj.GetComponent<Projectile>()
                    .Fire(Project2App.instance.mapManager.FindBuilding(m_TargetBuilding).gameObject, isBuilding, m_SkillCurrent, ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_DEFENSE, m_StraightLineCollider);
                }
                else
                {
                    projectileObj.GetComponent<Projectile>()
                    .Fire(Project2App.instance.mapManager.FindBuilding(m_TargetBuilding).gameObject, isBuilding, m_SkillCurrent, ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_OFFENSE, m_StraightLineCollider);
                }
            }
            else
            {
                // With no troop target the activated projectile is handed to CleanUp instead of
                // being fired.
                if (m_TargetTroops != null)
                {
                    if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
                    {
                        projectileObj.GetComponent<Projectile>()
                        .Fire(m_TargetTroops.gameObject, isBuilding, m_SkillCurrent, ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_DEFENSE, m_StraightLineCollider);
                    }
                    else
                    {
                        projectileObj.GetComponent<Projectile>()
                        .Fire(m_TargetTroops.gameObject, isBuilding, m_SkillCurrent, ENUM_PROJECTILE_PARENT_TYPE.ENUM_PROJECTILE_PARENT_TYPE_OFFENSE, m_StraightLineCollider);
                    }
                }
                else
                {
                    projectileObj.GetComponent<Projectile>().CleanUp();
                }
            }

            // Attacking out of invisibility doubles this shot's damage scale and makes the unit
            // visible again.
            if (m_Invisible)
            {
                projectileObj.GetComponent<Projectile>().DamageScale = 2f;
                SetInvisible(false);
            }

            // 播放攻擊音效
            if (m_SkillCurrent.Missile_Sound != null)
            {
                SoundEffect.PlayOneShot(m_SkillCurrent.Missile_Sound);
            }
        }
    }

    /// <summary>
    /// 受到攻擊
    /// </summary>
    /// <param name="attackerType">
    /// 攻擊者類別
    /// 0 -- 攻擊者是市民
    /// 1 -- 攻擊者是建築物
    /// 2 -- 攻擊者是玩家
    /// </param>
    /// <param name="attackerGUID">攻擊者GUID</param>
    /// <param name="skillID">攻擊所用的技能ID</param>
    /// <param name="isAreaDamage">是否是範圍傷害</param>
    /// <param name="damageScale">傷害倍率</param>
    /// <returns>
    /// true  -- 有死亡
    /// false -- 沒死亡
    /// </returns>
    public bool BeAttack(ENUM_AttackerType attackerType, int attackerGUID, int skillID, bool isAreaDamage, float damageScale = 1.0f)
    {
        // A disabled renderer means the unit cannot be hit, and the call returns false (not dead).
        // A unit whose hp is already 0 or less returns true without taking damage, effects or a
        // second OnDead.
        if (!this.gameObject.renderer.enabled)
            return false;

        string attackerName = string.Empty;
        if (m_TempCitizenData.hp <= 0)
        {
            return true;
        }

        // 取得技能模版
        S_Skill_Tmp skillTemplete = GameDataDB.SkillDB.GetData(skillID);
        if (skillTemplete == null)
        {
            Debug.LogError("skillTemplete == null");
            return false;
        }

        // The attack figure is computed with a flag taken from this unit's own form: ground units,
        // and offense units in the Polymorph state outside PK, pass true.
        int attackerFinalAttack = 0;
        bool isAttackerUseGround = false;

        if (m_CitizenTemplete.FormType == ENUM_FormType.ENUM_FormType_Ground)
        {
            isAttackerUseGround = true;
        }

        if (m_Side == ENUM_SIDE.ENUM_SIDE_OFFENSE && !m_IsPKTroops)
        {
            // Offense units outside PK are cast to AIOffenseTroops, so the side and PK flag must
            // match the concrete subclass.
            AIOffenseTroops tmp = (AIOffenseTroops)this;
            if (tmp.m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_Polymorph)
            {
                isAttackerUseGround = true;
            }
        }

        // 計算攻擊力
        switch (attackerType)
        {
            // The attacker's role data depends on this unit: outside PK, a DEFENSE unit is hit
            // from OffenseSideRoleData (DefenseSideRoleData when UsePveBarrackFlag is set) and an
            // OFFENSE unit from DefenseSideRoleData; in PK, a DEFENSE unit is hit from
            // roleSystem's role data and an OFFENSE unit from pkManager.DefenseSideRoleData.
            case ENUM_AttackerType.ENUM_AttackerType_Citizen:
                if (!m_IsPKTroops)
                {
                    if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
                    {
                        if (!Project2App.instance.combatManager.UsePveBarrackFlag)
                            attackerFinalAttack = Project2App.instance.combatManager.OffenseSideRoleData.CalFinalAttack_Citizen(attackerGUID, skillID, isAttackerUseGround);
                        else
                            attackerFinalAttack = Project2App.instance.combatManager.DefenseSideRoleData.CalFinalAttack_Citizen(attackerGUID, skillID, isAttackerUseGround);
                    }
                    else
                        attackerFinalAttack = Project2App.instance.combatManager.DefenseSideRoleData.CalFinalAttack_Citizen(attackerGUID, skillID, isAttackerUseGround);
                }
                else if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
                {
                    attackerFinalAttack = Project2App.instance.roleSystem.GetRoleData().CalFinalAttack_Citizen(attackerGUID, skillID, isAttackerUseGround);
                }
                else
                {
                    attackerFinalAttack = Project2App.instance.pkManager.DefenseSideRoleData.CalFinalAttack_Citizen(attackerGUID, skillID, isAttackerUseGround);
                }
                break;
            // Building and trap attackers use combatManager.DefenseSideRoleData whatever the PK
            // flag.
            case ENUM_AttackerType.ENUM_AttackerType_Building:
                attackerFinalAttack = Project2App.instance.combatManager.DefenseSideRoleData.CalFinalAttack_Building(attackerGUID, skillID, isAttackerUseGround);
                break;
            // Player attacks take the skill's Effect_Power as the final attack, with no role data.
            case ENUM_AttackerType.ENUM_AttackerType_Player:
                attackerFinalAttack = skillTemplete.Effect_Power;
                break;
            case ENUM_AttackerType.ENUM_AttackerType_Trap:
                attackerFinalAttack = Project2App.instance.combatManager.DefenseSideRoleData.CalFinalAttack_Trap(attackerGUID, skillID, isAttackerUseGround);
                break;
        }

        // 計算防禦力
        int attackee_finalDefense = 0;
        // The defense figure is computed with a flag taken from the attacker's form: a ground
        // citizen or building template sets it, and player and trap attacks set it
        // unconditionally.
        bool isAttackeeUseGround = false;

        switch (attackerType)
        {
            case ENUM_AttackerType.ENUM_AttackerType_Citizen:
                S_CitizenData attackerData = null;

                // The attacker's citizen record is found by attackerGUID with the same side and PK
                // rules as the attack switch above.
                if (!m_IsPKTroops)
                {
                    if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
                    {
                        if (!Project2App.instance.combatManager.UsePveBarrackFlag)
                            attackerData = Project2App.instance.combatManager.OffenseSideRoleData.citizenData[attackerGUID];
                        else
                            attackerData = Project2App.instance.combatManager.DefenseSideRoleData.citizenData[attackerGUID];
                    }
                    else
                        attackerData = Project2App.instance.combatManager.DefenseSideRoleData.citizenData[attackerGUID];
                }
                else if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
                {
                    attackerData = Project2App.instance.roleSystem.GetRoleData().citizenData[attackerGUID];
                }
                else
                {
                    attackerData = Project2App.instance.pkManager.DefenseSideRoleData.citizenData[attackerGUID];
                }


                // Missing attacker data or template ends the hit with false before any hp is
                // taken.
                if (attackerData == null)
                {
                    Debug.Log("attackerData == null");
                    return false;
                }

                S_Citizen_Tmp attackerTemplete = GameDataDB.CitizenDB.GetData(attackerData.tmpID);

                if (attackerTemplete == null)
                {
                    Debug.Log("attackerTemplete == null");
                    return false;
                }

                if (attackerTemplete.FormType == ENUM_FormType.ENUM_FormType_Ground)
                {
                    isAttackeeUseGround = true;
                }

                // The attacker's name is kept only for the debug log below.
                attackerName = attackerTemplete.VocName_CH;
                break;
            case ENUM_AttackerType.ENUM_AttackerType_Building:
                S_BuildingData attackerBuildingData = null;

                // Building attackers are read from combatManager.DefenseSideRoleData.buildingData
                // and their template from UnitDB.
                attackerBuildingData = Project2App.instance.combatManager.DefenseSideRoleData.buildingData[attackerGUID];

                if (attackerBuildingData == null)
                {
                    Debug.Log("attackerData == null");
                    return false;
                }

                S_Unit_Tmp attackerUnit = GameDataDB.UnitDB.GetData(attackerBuildingData.tmpID);

                if (attackerUnit == null)
                {
                    Debug.Log("attackerTemplete == null");
                    return false;
                }

                if (attackerUnit.FormType == ENUM_FormType.ENUM_FormType_Ground)
                {
                    isAttackeeUseGround = true;
                }

                attackerName = attackerUnit.Name_CH;
                break;
            case ENUM_AttackerType.ENUM_AttackerType_Player:
                isAttackeeUseGround = true;
                break;
            case ENUM_AttackerType.ENUM_AttackerType_Trap:
                isAttackeeUseGround = true;
                break;
        }

        // Defense comes from the role data holding this unit: outside PK, DEFENSE uses
        // DefenseSideRoleData and OFFENSE uses OffenseSideRoleData (DefenseSideRoleData with
        // UsePveBarrackFlag); in PK, DEFENSE uses pkManager.DefenseSideRoleData and OFFENSE uses
        // roleSystem's data.
        if (!m_IsPKTroops)
        {
            if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
            {
                attackee_finalDefense = Project2App.instance.combatManager.DefenseSideRoleData.CalFinalDefense_Citizen(m_GUID, skillID, isAttackeeUseGround);
            }
            else
            {
                if (!Project2App.instance.combatManager.UsePveBarrackFlag)
                    attackee_finalDefense = Project2App.instance.combatManager.OffenseSideRoleData.CalFinalDefense_Citizen(m_GUID, skillID, isAttackeeUseGround);
                else
                    attackee_finalDefense = Project2App.instance.combatManager.DefenseSideRoleData.CalFinalDefense_Citizen(m_GUID, skillID, isAttackeeUseGround);
            }
        }
        else if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
        {
            attackee_finalDefense = Project2App.instance.pkManager.DefenseSideRoleData.CalFinalDefense_Citizen(m_GUID, skillID, isAttackeeUseGround);
        }
        else
        {
            attackee_finalDefense = Project2App.instance.roleSystem.GetRoleData().CalFinalDefense_Citizen(m_GUID, skillID, isAttackeeUseGround);
        }

        // 計算實際傷害
        int damage = 0;

        // CalDamage is called on the same role data that supplied this unit's defense.
        if (!m_IsPKTroops)
        {
            if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
            {
                damage = Project2App.instance.combatManager.DefenseSideRoleData.CalDamage(attackerFinalAttack, attackee_finalDefense);
            }
            else
            {
                if (!Project2App.instance.combatManager.UsePveBarrackFlag)
                    damage = Project2App.instance.combatManager.OffenseSideRoleData.CalDamage(attackerFinalAttack, attackee_finalDefense);
                else
                    damage = Project2App.instance.combatManager.DefenseSideRoleData.CalDamage(attackerFinalAttack, attackee_finalDefense);
            }
        }
        else if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
        {
            damage = Project2App.instance.pkManager.DefenseSideRoleData.CalDamage(attackerFinalAttack, attackee_finalDefense);
        }
        else
        {
            damage = Project2App.instance.roleSystem.GetRoleData().CalDamage(attackerFinalAttack, attackee_finalDefense);
        }

        // 如果是範圍攻擊, 傷害減半
        if (isAreaDamage)
        {
            // Area hits are halved with integer division; e.g. 15 becomes 7.
            damage = damage / 2;
        }

        // 扣除傷害
        damage = (int)((float)damage * damageScale);
        // damageScale is applied after halving and truncated; e.g. 7 at scale 2 gives 14. hp may
        // drop below 0 here and is clamped to 0 further down.
        m_TempCitizenData.hp -= damage;

        // A buff is tried only when the skill has a Buff_EffectTime above 0 and its EffectFormType
        // and EffectCitizen bits accept this unit's template; SetBuff may still refuse it by
        // weight.
        if (CheckSkillHaveBuff(skillTemplete) && CheckSkillEffectCitizen(skillTemplete, m_CitizenTemplete))
        {
            this.SetBuff(skillTemplete, attackerType, attackerGUID);
        }

        // Debug builds log attacker, damage and remaining hp; the building and trap branches look
        // the attacker up by GUID only for this message.
        if (Debug.isDebugBuild)
        {
            string debugString = string.Empty;

            switch (attackerType)
            {
                case ENUM_AttackerType.ENUM_AttackerType_Citizen:
                    if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
                        debugString = "進攻方" + attackerGUID.ToString() + attackerName;
                    else
                        debugString = "    防守方" + attackerGUID.ToString() + attackerName;
                    if (!isAreaDamage)
                        debugString += " 攻擊 ";
                    else
                        debugString += " 範圍攻擊 ";
                    break;
                case ENUM_AttackerType.ENUM_AttackerType_Building:
                    Building building = Project2App.instance.mapManager.FindBuilding(attackerGUID);
                    debugString = "    防守方" + building.name + attackerName;
                    if (!isAreaDamage)
                        debugString += " 攻擊 ";
                    else
                        debugString += " 範圍攻擊 ";
                    break;
                case ENUM_AttackerType.ENUM_AttackerType_Player:
                    debugString = "進攻方 神力 範圍攻擊 ";
                    break;
                case ENUM_AttackerType.ENUM_AttackerType_Trap:
                    Trap trap = Project2App.instance.mapManager.FindTrap(attackerGUID);
                    debugString = "    防守方" + trap.name;
                    if (!isAreaDamage)
                        debugString += " 攻擊 ";
                    else
                        debugString += " 範圍攻擊 ";
                    break;
            }

            debugString += gameObject.name + m_CitizenTemplete.VocName_CH + ", 造成" + damage + "點傷害, 剩餘" + m_TempCitizenData.hp + "點血.";

            if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
            {
                debugString += "\n使用: " + skillTemplete.Name_CH + ", 攻擊者最終攻擊力: " + attackerFinalAttack + ", 受擊者最終防禦力: " + attackee_finalDefense;
            }
            else
            {
                debugString += "\n    使用: " + skillTemplete.Name_CH + ", 攻擊者最終攻擊力: " + attackerFinalAttack + ", 受擊者最終防禦力: " + attackee_finalDefense;
            }


            Debug.Log(debugString);
        }

        // 顯示血條
        if (!m_UIHPBar.gameObject.activeInHierarchy)
            m_UIHPBar.gameObject.SetActive(true);

        // 扣血條
        m_UIHPBar.Value = (float)m_TempCitizenData.hp / (float)m_TempCitizenData.citizenAttr.final.maxHP;

        // 變紅
        m_Sprite.color = new Color(1, 0, 0, m_Sprite.color.a);
        // The red tint lasts 0.15 s; cancelling first means a new hit restarts the timer instead
        // of queuing a second call.
        CancelInvoke("UpdateSpriteColor");
        Invoke("UpdateSpriteColor", 0.15f);

        // 擊中特效
        if (skillTemplete.Effect_ResID != null)
        {

            // The hit effect comes from Prefabs/Effect/ plus Effect_ResID, is placed at AP_Center
            // and destroyed after 3 s.
            StringBuilder builder = new StringBuilder();
            builder.Append("Prefabs/Effect/");
            builder.Append(skillTemplete.Effect_ResID.ToString());

            GameObject hitEffectPrefab = Resources.Load(builder.ToString()) as GameObject;
            if (hitEffectPrefab == null)
            {
                Debug.LogError("擊中特效不存在: " + builder.ToString());
            }
            else
            {
                GameObject hitEffectObj = Instantiate(hitEffectPrefab) as GameObject;
                hitEffectObj.transform.position = new Vector3(m_APCenter.position.x,
                                                              m_APCenter.position.y,
                                                              m_APCenter.position.z);

                Destroy(hitEffectObj, 3.0f);

                if (skillTemplete.Effect_Sound != null)
                {
                    SoundEffect.PlayOneShot(skillTemplete.Effect_Sound);
                }
            }
        }

        // 檢查血量
        bool isDead = false;

        // At 0 or below, hp is clamped to 0 and the unit counts as dead; outside PK, replay mode
        // skips OnDead, though true is still returned.
        if (m_TempCitizenData.hp <= 0)
        {
            isDead = true;
            m_TempCitizenData.hp = 0;

            // 死掉
            if (!m_IsPKTroops)
            {
                if (!Project2App.instance.combatManager.IsReplayMode)
                {
                    OnDead(attackerType, attackerGUID, skillID);
                }
            }
            else
            {
                OnDead(attackerType, attackerGUID, skillID);
            }
        }
        else
        {
            // A survivor runs the OnBeAttack hook and may then switch into its self-targeted HP
            // skill through IsInvisibleSkillTrigger.
            OnBeAttack(attackerType, attackerGUID, skillID);
            IsInvisibleSkillTrigger();
        }

        return isDead;
    }

    /// <summary>
    /// 補血
    /// </summary>
    /// <param name="healerType">
    /// 補血者類別
    /// 0 -- 補血者是市民
    /// 1 -- 補血者是建築物
    /// 2 -- 補血者是玩家
    /// </param>
    /// <param name="healerGUID">補血者GUID</param>
    /// <param name="skillID">補血所用的技能ID</param>
    /// <param name="isAreaDamage">是否是範圍效果</param>
    public void BeHeal(ENUM_AttackerType healerType, int healerGUID, int skillID, bool isAreaDamage)
    {
        // Dead units are not healed, except outside PK in replay mode, where a unit at 0 hp or
        // below can still gain hp.
        if (!m_IsPKTroops)
        {
            if (m_TempCitizenData.hp <= 0 && !Project2App.instance.combatManager.IsReplayMode)
            {
                return;
            }
        }
        else if (m_TempCitizenData.hp <= 0)
        {
            return;
        }

        // 取得技能模版
        S_Skill_Tmp skillTemplete = GameDataDB.SkillDB.GetData(skillID);
        if (skillTemplete == null)
        {
            Debug.LogError("skillTemplete == null");
            return;
        }

        // 計算補血量
        int attackerFinalAttack = 0;

        // Heal power is the healer's final attack computed with the ground flag set; a citizen
        // healer is read with the same side and PK rules as this unit's defense lookup in
        // BeAttack. Any other healer type, such as a trap, leaves the power at 0.
        if (healerType == ENUM_AttackerType.ENUM_AttackerType_Citizen)
        {
            if (!m_IsPKTroops)
            {
                if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
                {
                    attackerFinalAttack = Project2App.instance.combatManager.DefenseSideRoleData.CalFinalAttack_Citizen(healerGUID, skillID, true);
                }
                else
                {
                    if (!Project2App.instance.combatManager.UsePveBarrackFlag)
                        attackerFinalAttack = Project2App.instance.combatManager.OffenseSideRoleData.CalFinalAttack_Citizen(healerGUID, skillID, true);
                    else
                        attackerFinalAttack = Project2App.instance.combatManager.DefenseSideRoleData.CalFinalAttack_Citizen(healerGUID, skillID, true);
                }
            }
            else if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
            {
                attackerFinalAttack = Project2App.instance.pkManager.DefenseSideRoleData.CalFinalAttack_Citizen(healerGUID, skillID, true);
            }
            else
            {
                attackerFinalAttack = Project2App.instance.roleSystem.GetRoleData().CalFinalAttack_Citizen(healerGUID, skillID, true);
            }
        }
        else if (healerType == ENUM_AttackerType.ENUM_AttackerType_Building)
        {
            attackerFinalAttack = Project2App.instance.combatManager.DefenseSideRoleData.CalFinalAttack_Building(healerGUID, skillID, true);
        }
        else if (healerType == ENUM_AttackerType.ENUM_AttackerType_Player)
        {
            attackerFinalAttack = skillTemplete.Effect_Power;
        }

        // 把補血量減半
        int healAmount = attackerFinalAttack / 2;

        // 至少補1點血
        if (healAmount < 1)
        {
            // The heal is half the power, at least 1; e.g. power 25 heals 12 and power 1 heals 1.
            healAmount = 1;
        }

        // Capped at maxHP; e.g. hp 95 healed by 12 with maxHP 100 ends at 100.
        m_TempCitizenData.hp += healAmount;
        if (m_TempCitizenData.hp > m_TempCitizenData.citizenAttr.final.maxHP)
        {
            m_TempCitizenData.hp = (int)m_TempCitizenData.citizenAttr.final.maxHP;
        }

        if (Debug.isDebugBuild)
        {
            string debugString = string.Empty;
            if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
            {
                if (healerType == ENUM_AttackerType.ENUM_AttackerType_Citizen)
                {
                    GameObject healer;

                    // The debug message looks the healer up among this unit's own side.
                    if(!m_IsPKTroops)
                        healer = Project2App.instance.combatManager.FindDefenseTroops(healerGUID).gameObject;
                    else
                        healer = Project2App.instance.pkManager.FindDefenseTroops(healerGUID).gameObject;

                    debugString = "    防守方" + healer.name;
                }
                else if (healerType == ENUM_AttackerType.ENUM_AttackerType_Building)
                {
                    Building healer = Project2App.instance.mapManager.FindBuilding(healerGUID);
                    debugString = "    防守方" + healer.name;
                }
            }
            else
            {
                if (healerType == ENUM_AttackerType.ENUM_AttackerType_Citizen)
                {
                    GameObject healer;

                    if (!m_IsPKTroops)
                        healer = Project2App.instance.combatManager.FindOffenseTroops(healerGUID).gameObject;
                    else
                        healer = Project2App.instance.pkManager.FindOffenseTroops(healerGUID).gameObject;

                    debugString = "進攻方" + healer.name;
                }
                else if (healerType == ENUM_AttackerType.ENUM_AttackerType_Player)
                {
                    debugString = "進攻方神力";
                }
            }
            debugString += " 對 ";
            debugString += gameObject.name + "補" + healAmount + "點血, 剩餘" + m_TempCitizenData.hp + "點血.";

            debugString += "\n使用: " + skillTemplete.Name_CH;
            Debug.Log(debugString);
        }

        // 顯示血條
        if (!m_UIHPBar.gameObject.activeInHierarchy)
            m_UIHPBar.gameObject.SetActive(true);

        // 扣血條
        m_UIHPBar.Value = (float)m_TempCitizenData.hp / (float)m_TempCitizenData.citizenAttr.final.maxHP;

        // Full health schedules HideHPBar after 3 s, restarting any earlier schedule.
        if (m_UIHPBar.Value >= 1f)
        {
            CancelInvoke("HideHPBar");
            Invoke("HideHPBar", 3.0f);
        }

        // 擊中特效
        if (skillTemplete.Effect_ResID != null)
        {
            // Same hit effect as BeAttack: Prefabs/Effect/ plus Effect_ResID at AP_Center for 3 s,
            // with the skill's Effect_Sound.
            StringBuilder builder = new StringBuilder();
            builder.Append("Prefabs/Effect/");
            builder.Append(skillTemplete.Effect_ResID.ToString());

            GameObject hitEffectPrefab = Resources.Load(builder.ToString()) as GameObject;
            if (hitEffectPrefab == null)
            {
                Debug.LogError("擊中特效不存在: " + builder.ToString());
            }
            else
            {
                GameObject hitEffectObj = Instantiate(hitEffectPrefab) as GameObject;
                hitEffectObj.transform.position = new Vector3(m_APCenter.position.x,
                                                              m_APCenter.position.y,
                                                              m_APCenter.position.z);

                Destroy(hitEffectObj, 3.0f);

                if (skillTemplete.Effect_Sound != null)
                {
                    SoundEffect.PlayOneShot(skillTemplete.Effect_Sound);
                }
            }
        }
    }

    /// <summary>
    /// 被攻擊後設置動作
    /// </summary>

    protected virtual void OnBeAttack(ENUM_AttackerType attackerType, int attackerGUID, int skillID)
    {
    }

    /// <summary>
    /// 死掉後設置動作
    /// </summary>
    protected virtual void OnDead(ENUM_AttackerType attackerType, int attackerGUID, int skillID)
    {
    }

    /// <summary>
    /// Hook called by SetBuff only when the buff skill has a nonzero Effect_AttackSpeed.
    /// </summary>
    protected virtual void OnBuff(S_Skill_Tmp skillTmp)
    {
    }

    /// <summary>
    /// Hook called by CleanBuff with the skill being removed, before m_BuffSkill is cleared.
    /// </summary>
    protected virtual void OnDeBuff(S_Skill_Tmp skillTmp)
    {
    }
    /// <summary>
    /// Plays the skill's touch effect, Prefabs/Effect/ plus Touch_ResID, at AP_Feet for 3 s with
    /// its Touch_Sound; an unknown skill ID only logs.
    /// </summary>
    public void PlayTouchEffect(int skillID)
    {
        // 取得技能模版
        S_Skill_Tmp skillTemplete = GameDataDB.SkillDB.GetData(skillID);
        if (skillTemplete == null)
        {
            Debug.LogError("skillTemplete == null");
            return;
        }

        // 觸發特效
        if (skillTemplete.Touch_ResID != null)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("Prefabs/Effect/");
            builder.Append(skillTemplete.Touch_ResID.ToString());

            GameObject touchEffectPrefab = Resources.Load(builder.ToString()) as GameObject;
            if (touchEffectPrefab == null)
            {
                Debug.LogError("觸發特效不存在: " + builder.ToString());
            }
            else
            {
                GameObject touchEffectObj = Instantiate(touchEffectPrefab) as GameObject;
                touchEffectObj.transform.position = new Vector3(m_APFeet.position.x,
                                                            m_APFeet.position.y,
                                                            m_APFeet.position.z);

                Destroy(touchEffectObj, 3.0f);

                if (skillTemplete.Touch_Sound != null)
                {
                    SoundEffect.PlayOneShot(skillTemplete.Touch_Sound);
                }
            }
        }
    }

    #endregion

    //===================================================================================================
    // AI行為判斷
    // 說明: 
    // 1. 決定基礎技能，條件數量可調整。
    // 2. 決定目標，條件數量可調整。
    // 3. 決定移動，條件數量可調整。移動方式: 追逐、巡邏、待機。
    //===================================================================================================

    #region AI行為判斷

    /// <summary>
    /// 決定攻擊技能
    /// </summary>
    /// <returns>
    /// 技能GUID
    /// </returns>
    protected int DetermineAttackSkill(ENUM_AttackerType targetType)
    {
        // Chooses in priority order: the HP skill once hp has fallen past its next threshold, then
        // the probability skill on its attack count, otherwise the normal skill. m_SkillNormal
        // must be set, since it is the fallback.
        S_Citizen_Tmp citizenTmp;
        S_Unit_Tmp buildingTmp;

        bool useSkill = false;

        // HP threshold is maxHP - (m_SkillHPCounter + 1) * step, where step is maxHP *
        // SkillTrigger_H / 100 truncated. With maxHP 1000 and trigger 30 the step is 300, so the
        // skill qualifies at hp 700 or less, then at 400 or less once the counter is 1.
        if (m_CitizenTemplete.SkillID_H > 0 && m_SkillHP != null && m_TempCitizenData.hp <= (int)m_TempCitizenData.citizenAttr.final.maxHP - (this.m_SkillHPCounter + 1) * (int)((float)m_TempCitizenData.citizenAttr.final.maxHP * m_CitizenTemplete.SkillTrigger_H / 100f))
        {
            // Self-targeted HP skill: an invisible unit keeps the normal attack; otherwise the
            // counter jumps to the thresholds already passed, e.g. hp 650 gives (1000 - 650) / 300
            // = 1, so the next trigger is hp 400.
            if (m_SkillHP.Touch_Target == (int)ENUM_TouchTargetIndex.ENUM_TouchTargetIndex_ItSelf)
            {
                if (m_Invisible)
                    return m_SkillNormal.GUID;
                else
                {
                    m_SkillHPCounter = ((int)m_TempCitizenData.citizenAttr.final.maxHP - m_TempCitizenData.hp) / (int)((float)m_TempCitizenData.citizenAttr.final.maxHP * m_CitizenTemplete.SkillTrigger_H / 100f);
                    return m_SkillHP.GUID;
                }
            }
            else if (m_SkillHP.Touch_Target == (int)ENUM_TouchTargetIndex.ENUM_TouchTargetIndex_Bottom && m_SkillHP.Effect_Power > 0)
            {
                // Bottom-target HP skills with positive Effect_Power are used only when a hurt
                // ally lies in attack range; this branch leaves m_SkillHPCounter unchanged.
                if (FindLowestHPTroops() != null)
                {
                    return m_SkillHP.GUID;
                }
            }
            else
            {
                // A Top-target HP skill is used whenever this unit is below maxHP, also without
                // moving the counter.
                if (m_SkillHP.Touch_Target == (int)ENUM_TouchTargetIndex.ENUM_TouchTargetIndex_Top && m_TempCitizenData.hp < m_TempCitizenData.citizenAttr.final.maxHP)
                {
                    return m_SkillHP.GUID;
                }

                // Otherwise the HP skill is used only if it can affect the target's template, read
                // from m_TargetTroops or the building found by m_TargetBuilding; the counter is
                // then updated the same way as for self skills.
                if (targetType == ENUM_AttackerType.ENUM_AttackerType_Citizen)
                {
                    citizenTmp = m_TargetTroops.m_CitizenTemplete;

                    useSkill = CheckSkillEffectCitizen(m_SkillHP, citizenTmp);
                }
                else if (targetType == ENUM_AttackerType.ENUM_AttackerType_Building)
                {
                    buildingTmp = Project2App.instance.mapManager.FindBuilding(m_TargetBuilding).m_BuildingTemplete;

                    useSkill = CheckSkillEffectUnit(m_SkillHP, buildingTmp);
                }

                if (useSkill)
                {
                    m_SkillHPCounter = ((int)m_TempCitizenData.citizenAttr.final.maxHP - m_TempCitizenData.hp) / (int)((float)m_TempCitizenData.citizenAttr.final.maxHP * m_CitizenTemplete.SkillTrigger_H / 100f);
                    return m_SkillHP.GUID;
                }
            }
        }

        // The probability skill is checked only when no HP skill was returned and (m_AttackCounter
        // + 1) % SkillTrigger_P is 0; e.g. trigger 3 gives counts 2, 5 and 8.
        if (m_CitizenTemplete.SkillID_P > 0 && m_SkillProbability != null && (m_AttackCounter + 1) % m_CitizenTemplete.SkillTrigger_P == 0)
        {
            // Same target rules as the HP skill: Bottom needs a hurt ally in range, Top needs this
            // unit below maxHP, and other kinds need a target the skill can affect.
            if (m_SkillProbability.Touch_Target == (int)ENUM_TouchTargetIndex.ENUM_TouchTargetIndex_Bottom && m_SkillProbability.Effect_Power > 0)
            {
                if (FindLowestHPTroops() != null)
                {
                    return m_SkillProbability.GUID;
                }
            }
            else
            {
                if (m_SkillProbability.Touch_Target == (int)ENUM_TouchTargetIndex.ENUM_TouchTargetIndex_Top && m_TempCitizenData.hp < m_TempCitizenData.citizenAttr.final.maxHP)
                {
                    return m_SkillProbability.GUID;
                }

                if (targetType == ENUM_AttackerType.ENUM_AttackerType_Citizen)
                {
                    citizenTmp = m_TargetTroops.m_CitizenTemplete;

                    useSkill = CheckSkillEffectCitizen(m_SkillProbability, citizenTmp);
                }
                else if (targetType == ENUM_AttackerType.ENUM_AttackerType_Building)
                {
                    buildingTmp = Project2App.instance.mapManager.FindBuilding(m_TargetBuilding).m_BuildingTemplete;

                    useSkill = CheckSkillEffectUnit(m_SkillProbability, buildingTmp);
                }

                if (useSkill)
                {
                    return m_SkillProbability.GUID;
                }
            }
        }

        // Fallback when neither special skill applies.
        return m_SkillNormal.GUID;
    }

    /// <summary>
    /// 檢查技能是否可對某單位有效果
    /// </summary>
    /// <param name="skillTmp">技能模版</param>
    /// <param name="unitTmp">目標的單位模版</param>
    /// <returns></returns>
    public bool CheckSkillEffectUnit(S_Skill_Tmp skillTmp, S_Unit_Tmp unitTmp)
    {
        // Null inputs and non-building unit types give false. Otherwise the skill's form filter
        // must be All or equal the unit's FormType, and bit 1 << (Type - 1) must be set in
        // EffectBuilding; e.g. Type 3 tests bit 4, so EffectBuilding 6 passes and 9 does not.
        if (skillTmp == null || unitTmp == null)
        {
            return false;
        }

        // 只有建築物能使用
        if (!C_RoleDataEx.IsBuildingUnit(unitTmp.Type))
            return false;

        if (skillTmp.EffectFormType != ENUM_FormType.ENUM_FormType_All && skillTmp.EffectFormType != unitTmp.FormType)
        {
            return false;
        }

        // 不同類別的建築物轉換出不同的位置
        uint position = 1u;
        position <<= ((int)unitTmp.Type - 1);

        // 依位置來判斷技能是否可作用在該建築物
        if ((skillTmp.EffectBuilding & position) > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 檢查技能是否可對某市民有效果
    /// </summary>
    /// <param name="skillTmp">技能模版</param>
    /// <param name="citizenTmp">目標的市民模版</param>
    /// <returns></returns>
    public static bool CheckSkillEffectCitizen(S_Skill_Tmp skillTmp, S_Citizen_Tmp citizenTmp)
    {
        // Same rule for citizens, but the bit is 1 << Type with no offset; e.g. Type 0 tests bit 1
        // and Type 2 tests bit 4 of EffectCitizen. Being static, it needs no unit instance.
        if (skillTmp == null || citizenTmp == null)
        {
            return false;
        }

        if (skillTmp.EffectFormType != ENUM_FormType.ENUM_FormType_All && skillTmp.EffectFormType != citizenTmp.FormType)
        {
            return false;
        }

        // 不同類別的市民數值
        uint position = 1u;
        position <<= (int)citizenTmp.Type;

        // 依位置來判斷技能是否可作用在該市民
        if ((skillTmp.EffectCitizen & position) > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 檢查技能是否為BUFF型技能
    /// </summary>
    /// <param name="skillTmp"></param>
    /// <returns></returns>
    public bool CheckSkillHaveBuff(S_Skill_Tmp skillTmp)
    {
        // A skill counts as a buff when its Buff_EffectTime is above 0; null gives false.
        if (skillTmp == null)
        {
            return false;
        }

        if (skillTmp.Buff_EffectTime > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 設定某技能Buff
    /// </summary>
    /// <param name="skillTmp"></param>
    public bool SetBuff(S_Skill_Tmp skillTmp, ENUM_AttackerType attackerType, int attackerGUID)
    {
        // Applies a buff through this unit's Troops record: a new buff whose Buff_Weight is lower
        // than the active one is refused, an equal or higher one replaces it. Returns false when
        // refused or when the active buff's template cannot be found.
        Troops orgTroops;

        // 確認是否已有Buff影響
        if (!this.m_IsPKTroops)
        {
            // The Troops record is found by m_GUID in the offense or defense list of the manager
            // that matches m_IsPKTroops.
            if (this.m_Side == ENUM_SIDE.ENUM_SIDE_OFFENSE)
            {
                orgTroops = Project2App.instance.combatManager.FindOffenseTroops(this.m_GUID);
            }
            else
            {
                orgTroops = Project2App.instance.combatManager.FindDefenseTroops(this.m_GUID);
            }
        }
        else
        {
            if (this.m_Side == ENUM_SIDE.ENUM_SIDE_OFFENSE)
            {
                orgTroops = Project2App.instance.pkManager.FindOffenseTroops(this.m_GUID);
            }
            else
            {
                orgTroops = Project2App.instance.pkManager.FindDefenseTroops(this.m_GUID);
            }
        }

        // 若已有影響, 則看原始Buff權重是否大於新的
        if (orgTroops.buffTmpID != -1)
        {
            S_Skill_Tmp orgSkillTmp = GameDataDB.SkillDB.GetData(orgTroops.buffTmpID);
            if (orgSkillTmp == null)
            {
                Debug.LogError("orgSkillTmp == null");
                return false;
            }

            if (skillTmp.Buff_Weight < orgSkillTmp.Buff_Weight)
            {
                return false;
            }
        }

        // Active buff, read later by UpdateSpriteColor, DOTDamage and CleanBuff.
        m_BuffSkill = skillTmp;

        //時間除1000: 後台數值紀錄的是Ms, 程式所需的是秒
        double duration = skillTmp.Buff_EffectTime;
        // Buff_EffectTime is in milliseconds; e.g. 5000 gives 5 s, and buffEndTime becomes
        // Time.time + 5.
        duration /= 1000;
        orgTroops.buffTmpID = skillTmp.GUID;
        orgTroops.buffEndTime = (float)duration + Time.time;

        // Buffed attributes are applied through the role data holding this unit's record, chosen
        // like the defense lookup in BeAttack; the third argument is true only for non-PK DEFENSE
        // units.
        if (!this.m_IsPKTroops)
        {
            // 設定屬性
            if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
            {
                Project2App.instance.combatManager.DefenseSideRoleData.SetCitizenAttr_Final(m_CitizenData, skillTmp.GUID, true);
            }
            else
            {
                if (!Project2App.instance.combatManager.UsePveBarrackFlag)
                    Project2App.instance.combatManager.OffenseSideRoleData.SetCitizenAttr_Final(m_CitizenData, skillTmp.GUID, false);
                else
                    Project2App.instance.combatManager.DefenseSideRoleData.SetCitizenAttr_Final(m_CitizenData, skillTmp.GUID, false);
            }
        }
        else if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
        {
            Project2App.instance.pkManager.DefenseSideRoleData.SetCitizenAttr_Final(m_CitizenData, skillTmp.GUID, false);
        }
        else
        {
            Project2App.instance.roleSystem.GetRoleData().SetCitizenAttr_Final(m_CitizenData, skillTmp.GUID, false);
        }

        // 設定染色
        float r = (float)System.Int32.Parse(skillTmp.Buff_RoleColor.Substring(0, 2), System.Globalization.NumberStyles.HexNumber) / (float)256;
        // Buff_RoleColor is read as six hex digits, two per channel, each value divided by 256;
        // e.g. FF8000 gives about 0.996, 0.5 and 0.
        float g = (float)System.Int32.Parse(skillTmp.Buff_RoleColor.Substring(2, 2), System.Globalization.NumberStyles.HexNumber) / (float)256;
        float b = (float)System.Int32.Parse(skillTmp.Buff_RoleColor.Substring(4, 2), System.Globalization.NumberStyles.HexNumber) / (float)256;

        m_Sprite.color = new Color(r, g, b, m_Sprite.color.a);

        if(skillTmp.Effect_AttackSpeed != 0)
        {
            OnBuff(skillTmp);
        }

        // 設定DOT事件
        if (skillTmp.DOT_Interval > 0)
        {
            // DOT damage per tick is fixed when the buff is applied: Real and Area types use
            // DOT_Damage directly, the two scale types use the attacker's final attack times
            // DOT_Damage / 100 (attack 200 with DOT_Damage 15 gives 30), and player attackers use
            // DOT_Damage as it is.
            if (skillTmp.DOT_Type == (int)ENUM_DotType.ENUM_DotType_Real)
            {
                // 固定值的真實傷害
                m_DotDamage = m_BuffSkill.DOT_Damage;
            }
            else if (skillTmp.DOT_Type == (int)ENUM_DotType.ENUM_DotType_Area)
            {
                // 固定值的範圍傷害
                m_DotDamage = m_BuffSkill.DOT_Damage;
            }
            else if (skillTmp.DOT_Type == (int)ENUM_DotType.ENUM_DotType_RealScale || skillTmp.DOT_Type == (int)ENUM_DotType.ENUM_DotType_AreaScale)
            {
                // 百分比的傷害
                if (attackerType == ENUM_AttackerType.ENUM_AttackerType_Citizen)
                {
                    if (!m_IsPKTroops)
                    {
                        if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
                        {
                            if (!Project2App.instance.combatManager.UsePveBarrackFlag)
                                m_DotDamage = (int)((float)Project2App.instance.combatManager.OffenseSideRoleData.tempCitizenData[attackerGUID].citizenAttr.final.attack * (m_BuffSkill.DOT_Damage / 100f));
                            else
                                m_DotDamage = (int)((float)Project2App.instance.combatManager.DefenseSideRoleData.tempCitizenData[attackerGUID].citizenAttr.final.attack * (m_BuffSkill.DOT_Damage / 100f));
                        }
                        else
                            m_DotDamage = (int)((float)Project2App.instance.combatManager.DefenseSideRoleData.tempCitizenData[attackerGUID].citizenAttr.final.attack * (m_BuffSkill.DOT_Damage / 100f));
                    }
                    else if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
                    {
                        m_DotDamage = (int)((float)Project2App.instance.roleSystem.GetRoleData().tempCitizenData[attackerGUID].citizenAttr.final.attack * (m_BuffSkill.DOT_Damage / 100f));
                    }
                    else
                    {
                        m_DotDamage = (int)((float)Project2App.instance.pkManager.DefenseSideRoleData.tempCitizenData[attackerGUID].citizenAttr.final.attack * (m_BuffSkill.DOT_Damage / 100f));
                    }
                }
                else if (attackerType == ENUM_AttackerType.ENUM_AttackerType_Building)
                {
                    m_DotDamage = (int)((float)Project2App.instance.combatManager.DefenseSideRoleData.tempBuildingData[attackerGUID].buildAttr.final.attack * (m_BuffSkill.DOT_Damage / 100f));
                }
                else if (attackerType == ENUM_AttackerType.ENUM_AttackerType_Player)
                {
                    // 預設與玩家攻擊力100%相等
                    m_DotDamage = m_BuffSkill.DOT_Damage;
                }
            }

            // Ticks start one interval after the buff and repeat every DOT_Interval ms; e.g. 500
            // gives a tick every 0.5 s. Cancelling first keeps a replacing buff from running two
            // schedules.
            CancelInvoke("DOTDamage");
            InvokeRepeating("DOTDamage", skillTmp.DOT_Interval / 1000.0f, skillTmp.DOT_Interval / 1000.0f);
        }

        // Each accepted buff restarts the removal timer with its own duration.
        CancelInvoke("CleanBuff");
        Invoke("CleanBuff", (float)duration);

        return true;
    }

    /// <summary>
    /// 清除技能Buff
    /// </summary>
    protected void CleanBuff()
    {
        // Undoes SetBuff: calls SetCitizenAttr_Final with skill -1 on the same role data, clears
        // the Troops record's buff fields, runs OnDeBuff, stops any DOT ticks, then drops
        // m_BuffSkill before UpdateSpriteColor so the buff tint is replaced.
        Troops orgTroops;

        if (!this.m_IsPKTroops)
        {
            if (this.m_Side == ENUM_SIDE.ENUM_SIDE_OFFENSE)
            {
                orgTroops = Project2App.instance.combatManager.FindOffenseTroops(this.m_GUID);
            }
            else
            {
                orgTroops = Project2App.instance.combatManager.FindDefenseTroops(this.m_GUID);
            }
        }
        else
        {
            if (this.m_Side == ENUM_SIDE.ENUM_SIDE_OFFENSE)
            {
                orgTroops = Project2App.instance.pkManager.FindOffenseTroops(this.m_GUID);
            }
            else
            {
                orgTroops = Project2App.instance.pkManager.FindDefenseTroops(this.m_GUID);
            }
        }

        if (!this.m_IsPKTroops)
        {
            // 關閉屬性
            if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
            {
                Project2App.instance.combatManager.DefenseSideRoleData.SetCitizenAttr_Final(m_CitizenData, -1, true);
            }
            else
            {
                if (!Project2App.instance.combatManager.UsePveBarrackFlag)
                    Project2App.instance.combatManager.OffenseSideRoleData.SetCitizenAttr_Final(m_CitizenData, -1, false);
                else
                    Project2App.instance.combatManager.DefenseSideRoleData.SetCitizenAttr_Final(m_CitizenData, -1, false);
            }
        }
        else if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
        {
            Project2App.instance.pkManager.DefenseSideRoleData.SetCitizenAttr_Final(m_CitizenData, -1, false);
        }
        else
        {
            Project2App.instance.roleSystem.GetRoleData().SetCitizenAttr_Final(m_CitizenData, -1, false);
        }

        orgTroops.buffTmpID = -1;
        orgTroops.buffEndTime = 0;

        OnDeBuff(m_BuffSkill);

        if (IsInvoking("DOTDamage"))
        {
            CancelInvoke("DOTDamage");
        }

        m_BuffSkill = null;

        // 關閉染色
        UpdateSpriteColor();
    }

    /// <summary>
    /// 扣DOT傷害
    /// </summary>
    private void DOTDamage()
    {
        // Each tick takes the fixed m_DotDamage; once hp is 0 or less, later ticks return here
        // until CleanBuff stops them.
        if (m_TempCitizenData.hp <= 0)
        {
            return;
        }

        m_TempCitizenData.hp -= m_DotDamage;

        if (Debug.isDebugBuild)
        {
            string debugString;
            if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
            {
                debugString = "    防守方" + this.name;
            }
            else
            {
                debugString = "進攻方" + this.name;
            }
            debugString += "被DOT技能:" + m_BuffSkill.Name_CH + "(" + m_BuffSkill.GUID + "), "
                            + "造成" + m_DotDamage + "點傷害, 剩餘" + m_TempCitizenData.hp + "點血.";
            Debug.Log(debugString);
        }

        // 檢查血量
        if (m_TempCitizenData.hp <= 0)
        {
            m_TempCitizenData.hp = 0;
            // A DOT death calls OnDead as a citizen attack with GUID and skill -1, and unlike
            // BeAttack it does not check replay mode.
            OnDead(ENUM_AttackerType.ENUM_AttackerType_Citizen, -1, -1);
        }

        // 顯示血條
        if (!m_UIHPBar.gameObject.activeInHierarchy)
            m_UIHPBar.gameObject.SetActive(true);

        // 扣血條
        m_UIHPBar.Value = (float)m_TempCitizenData.hp / (float)m_TempCitizenData.citizenAttr.final.maxHP;

        // 變紅
        m_Sprite.color = new Color(1, 0, 0, m_Sprite.color.a);
        // A shorter red flash than a direct hit, 0.1 s.
        CancelInvoke("UpdateSpriteColor");
        Invoke("UpdateSpriteColor", 0.1f);

        // 擊中特效
        if (m_BuffSkill.DOT_ResID != null)
        {
            // The DOT effect loads Prefabs/Effect/ plus DOT_ResID and is placed at AP_Head for 3
            // s.
            GameObject hitEffectPrefab = Resources.Load("Prefabs/Effect/" + m_BuffSkill.DOT_ResID) as GameObject;
            if (hitEffectPrefab == null)
            {
                Debug.LogError("AITroops::DOTDamage(), 技能" + m_BuffSkill.GUID.ToString() + ", DOT特效Prefab不存在.!");
            }
            else
            {
                GameObject hitEffectObj = Instantiate(hitEffectPrefab) as GameObject;
                hitEffectObj.transform.position = new Vector3(m_APHead.position.x,
                                                              m_APHead.position.y,
                                                              m_APHead.position.z);

                Destroy(hitEffectObj, 3.0f);
            }
        }
    }

    #endregion

    //===================================================================================================
    // 輔助方法
    // 內容: 檢查、播放動畫、計算角度
    //===================================================================================================

    #region 輔助方法
    /// <summary>
    /// 設定雙端Collider
    /// </summary>
    /// <param name="range">範圍Scale</param>
    private void CreateStraightLineCollider(float range)
    {
        // Builds the piercing box under this unit at local (0, 55, 0). Its width is the prefab
        // width times the template's AttackRange and its height the prefab height times range; the
        // center moves to half the width so the box starts at the unit and extends along local +x,
        // with the Target child at the far end. E.g. a 1 x 1 prefab, AttackRange 200 and range 40
        // give 200 x 40 with center 100.
        GameObject objPrefab = Resources.Load("Prefabs/Selector/StraightLineCollider_Character") as GameObject;
        GameObject obj = Instantiate(objPrefab) as GameObject;
        obj.transform.parent = this.gameObject.transform;
        obj.transform.localPosition = new Vector3(0, 55, 0);
        m_StraightLineCollider = obj.GetComponent<BoxCollider2D>();
        m_StraightLineCollider.size = new Vector2(m_StraightLineCollider.size.x * m_CitizenTemplete.Attr.AttackRange, m_StraightLineCollider.size.y * range);
        m_StraightLineCollider.center = new Vector2(m_StraightLineCollider.size.x / 2, 0);
        m_StraightLineCollider.transform.Find("Target").transform.localPosition = new Vector3(m_StraightLineCollider.size.x, 0, 0);
    }

    /// <summary>
    /// Switches a moving unit into its self-targeted HP skill when hp has passed the next
    /// threshold: it targets itself, kills its move tween, cancels a pending BeginMove invoke and
    /// starts the charge through the subclass's BeforeAttackTargetTroops. Moving means the
    /// MoveToCombatCenter or MoveToTargetTroops state, plus Seeking for defense units; it returns
    /// true only when the switch happens.
    /// </summary>
    public bool IsInvisibleSkillTrigger()
    {
        // 檢查技能是否為隱形移動
        if (m_SkillHP != null && m_SkillHP.Touch_Target == (int)ENUM_TouchTargetIndex.ENUM_TouchTargetIndex_ItSelf)
        {
            AIOffenseTroops tmpOffenseTroops = null;
            AIDefenseTroops tmpDefenseTroops = null;
            AIPKTroops tmpPKTroops = null;


            // The cast follows the side and PK flag, so the concrete component must be the
            // matching AIOffenseTroops, AIDefenseTroops or AIPKTroops; a mismatch throws
            // InvalidCastException.
            if (!m_IsPKTroops)
            {
                if (m_Side == ENUM_SIDE.ENUM_SIDE_OFFENSE)
                {
                    tmpOffenseTroops = (AIOffenseTroops)this;
                }
                else
                {
                    tmpDefenseTroops = (AIDefenseTroops)this;
                }
            }
            else
            {
                tmpPKTroops = (AIPKTroops)this;
            }


            // 是否移動中
            if ((tmpOffenseTroops != null &&
                (tmpOffenseTroops.m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToCombatCenter ||
                 tmpOffenseTroops.m_State == ENUM_OffenseTroopsState.ENUM_OffenseTroopsState_MoveToTargetTroops)) ||
                 (tmpDefenseTroops != null &&
                (tmpDefenseTroops.m_State == ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_MoveToCombatCenter ||
                 tmpDefenseTroops.m_State == ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_MoveToTargetTroops ||
                 tmpDefenseTroops.m_State == ENUM_DefenseTroopsState.ENUM_DefenseTroopsState_Seeking)) ||
                 (tmpPKTroops != null &&
                (tmpPKTroops.m_State == ENUM_PKTroopsState.ENUM_PKTroopsState_MoveToTargetTroops ||
                 tmpPKTroops.m_State == ENUM_PKTroopsState.ENUM_PKTroopsState_MoveToCombatCenter)))
            {
                // 是否符合剩餘血量要求
                if (m_TempCitizenData.hp <= (int)m_TempCitizenData.citizenAttr.final.maxHP - (this.m_SkillHPCounter + 1) * (int)((float)m_TempCitizenData.citizenAttr.final.maxHP * m_CitizenTemplete.SkillTrigger_H / 100f))
                {
                    // Uses the same threshold as DetermineAttackSkill but leaves m_SkillHPCounter
                    // to be updated when that method actually picks the skill.
                    m_TargetTroops = this;

                    this.gameObject.transform.DOKill();
                    CancelInvoke("BeginMove");

                    if (!m_IsPKTroops)
                    {
                        if (m_Side == ENUM_SIDE.ENUM_SIDE_OFFENSE)
                        {
                            tmpOffenseTroops.BeforeAttackTargetTroops();
                        }
                        else
                        {
                            tmpDefenseTroops.BeforeAttackTargetTroops();
                        }
                    }
                    else
                    {
                        tmpPKTroops.BeforeAttackTargetTroops();
                    }
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Only alpha changes, 0.5 while invisible and 1 otherwise, so any buff or flash tint is kept.
    /// </summary>
    public void SetInvisible(bool value)
    {
        m_Invisible = value;

        if (m_Invisible)
        {
            m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, 0.5f);
        }
        else
        {
            m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, 1f);
        }
    }


    /// <summary>
    /// Returns the first pooled projectile not active in the hierarchy; when all are active it
    /// instantiates one more, inactive and parented to this unit, and keeps it in the pool. The
    /// caller activates the returned object.
    /// </summary>
    private GameObject GetSkillNormalPooledProjectile()
    {
        for (int i = 0; i < m_SkillNormalPooledProjectiles.Count; i++)
        {
            if (!m_SkillNormalPooledProjectiles[i].activeInHierarchy)
            {
                return m_SkillNormalPooledProjectiles[i];
            }
        }

        GameObject obj = Instantiate(m_SkillNormalProjectilePrefab) as GameObject;
        obj.SetActive(false);
        obj.transform.parent = this.transform;
        m_SkillNormalPooledProjectiles.Add(obj);
        return obj;
    }

    /// <summary>
    /// 計算面向角度(與m_TargetTroops之間)
    /// </summary>
    /// <returns>角度</returns>
    protected float AngleBetweenTargetTroops()
    {
        // The same 55 is added to both y values, so it cancels out; the result is the Atan2 angle
        // from this unit to the target in degrees, between -180 and 180, e.g. equal positive dx
        // and dy give 45.
        Vector3 target = this.gameObject.transform.position;
        target.y += 55f;

        Vector3 vectorToTarget = m_TargetTroops.gameObject.transform.position;
        vectorToTarget.y += 55f;
        float angle = Mathf.Atan2(vectorToTarget.y - target.y, vectorToTarget.x - target.x) * 180 / Mathf.PI;

        return angle;
    }

    /// <summary>
    /// 計算面向角度(與指定角色之間)
    /// </summary>
    /// <param name="target">指定角色</param>
    protected float AngleBetweenTargetTroops(GameObject target)
    {
        // Same computation toward any object; the added 55 again cancels.
        Vector3 targetVec = this.gameObject.transform.position;
        targetVec.y += 55f;

        Vector3 vectorToTarget = target.transform.position;
        vectorToTarget.y += 55f;
        float angle = Mathf.Atan2(vectorToTarget.y - targetVec.y, vectorToTarget.x - targetVec.x) * 180 / Mathf.PI;

        return angle;
    }

    protected float AngleBetweenMainAndSecondTarget(GameObject mainTarget, int mainYOffset, GameObject secondTarget, int secondYOffset)
    {
        // Angles of the two targets in this unit's local space, each lifted by its own y offset,
        // then their absolute difference; it is not wrapped, so 170 and -170 give 340.
        Vector3 mainTargetVec = this.transform.InverseTransformPoint(mainTarget.transform.position);
        mainTargetVec.y += mainYOffset;
        float mainTargetAngle = Mathf.Atan2(mainTargetVec.y, mainTargetVec.x) * Mathf.Rad2Deg;

        Vector3 secondTargetVec = this.transform.InverseTransformPoint(secondTarget.transform.position);
        secondTargetVec.y += secondYOffset;
        float secondTargetAngle = Mathf.Atan2(secondTargetVec.y, secondTargetVec.x) * Mathf.Rad2Deg;

        float betweenAngle = Mathf.Abs(mainTargetAngle - secondTargetAngle);

        return betweenAngle;
    }

    /// <summary>
    /// Returns 0 when the building is missing. Aims at the building's located tile lifted by SpaceY
    /// / 2 * 48, truncated, e.g. SpaceY 3 gives 72; the 55 lift applies only to this unit's own
    /// point.
    /// </summary>
    protected float AngleBetweenTargetBuilding()
    {
        Building building = Project2App.instance.mapManager.FindBuilding(m_TargetBuilding);
        if (building == null)
        {
            return 0f;
        }
        Vector3 target = this.gameObject.transform.position;
        target.y += 55f;

        Vector3 vectorToTarget = building.LocatedTile.transform.position;
        vectorToTarget.y += (int)(building.m_BuildingTemplete.SpaceY / 2f * 48f);
        float angle = Mathf.Atan2(vectorToTarget.y - target.y, vectorToTarget.x - this.gameObject.transform.position.x) * 180 / Mathf.PI;

        return angle;
    }

    /// <summary>
    /// 計算兩點之間的角度
    /// </summary>
    /// <param name="point1">座標1</param>
    /// <param name="point2">座標2</param>
    /// <returns>角度[0~180]</returns>
    protected float AngleBetweenTwoPoint(Vector3 point1, Vector3 point2)
    {
        // Each Atan2 angle lies between -180 and 180 and the difference is not wrapped, so results
        // can exceed 180; e.g. 170 and -170 give 340.
        Vector3 dir1 = this.transform.InverseTransformPoint(point1);
        float dirAngle1 = Mathf.Atan2(dir1.y, dir1.x) * Mathf.Rad2Deg;

        Vector3 dir2 = this.transform.InverseTransformPoint(point2);
        float dirAngle2 = Mathf.Atan2(dir2.y, dir2.x) * Mathf.Rad2Deg;

        float angle = Mathf.Abs(dirAngle1 - dirAngle2);
        return angle;
    }

    /// <summary>
    /// Scans this unit's own side for a living unit below its maxHP and inside this unit's attack
    /// collider, keeping the lowest hp; ties keep the first found, and null means no hurt ally is
    /// in range.
    /// </summary>
    protected AITroops FindLowestHPTroops()
    {
        int LowestHP = 999999;
        AITroops lowestHPTroopsAI = null;

        if (m_IsPKTroops)
        {
            List<Troops> tmpTroops = this.m_Side == ENUM_SIDE.ENUM_SIDE_OFFENSE ? Project2App.instance.pkManager.OffenseTroops : Project2App.instance.pkManager.DefenseTroops;
            for (int i = 0; i < tmpTroops.Count; i++)
            {
                // Entries whose object has been destroyed compare equal to null in Unity and are
                // skipped.
                if (tmpTroops[i].gameObject != null)
                {
                    AIPKTroops tmpAITroops = tmpTroops[i].gameObject.GetComponent<AIPKTroops>();
                    if (tmpAITroops.m_TempCitizenData.hp > 0 && IsTargetInAttackRange(tmpAITroops) && tmpAITroops.m_TempCitizenData.hp < LowestHP && tmpAITroops.m_TempCitizenData.hp < tmpAITroops.m_TempCitizenData.citizenAttr.final.maxHP)
                    {
                        LowestHP = tmpAITroops.m_TempCitizenData.hp;
                        lowestHPTroopsAI = tmpAITroops;
                    }
                }
            }
        }
        else if (this.m_Side == ENUM_SIDE.ENUM_SIDE_OFFENSE)
        {
            List<OffenseTroops> tmpTroops = Project2App.instance.combatManager.GetOffenseTroops();
            for (int i = 0; i < tmpTroops.Count; i++)
            {
                if (tmpTroops[i].gameObject != null)
                {
                    AIOffenseTroops tmpAITroops = tmpTroops[i].gameObject.GetComponent<AIOffenseTroops>();
                    if (tmpAITroops.m_TempCitizenData.hp > 0 && IsTargetInAttackRange(tmpAITroops) && tmpAITroops.m_TempCitizenData.hp < LowestHP && tmpAITroops.m_TempCitizenData.hp < tmpAITroops.m_TempCitizenData.citizenAttr.final.maxHP)
                    {
                        LowestHP = tmpAITroops.m_TempCitizenData.hp;
                        lowestHPTroopsAI = tmpAITroops;
                    }
                }
            }
        }
        else if (m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE)
        {
            List<DefenseTroops> tmpTroops = Project2App.instance.combatManager.GetDefenseTroops();
            for (int i = 0; i < tmpTroops.Count; i++)
            {
                if (tmpTroops[i].gameObject != null)
                {
                    AIDefenseTroops tmpAITroops = tmpTroops[i].gameObject.GetComponent<AIDefenseTroops>();
                    if (tmpAITroops.m_TempCitizenData.hp > 0 && IsTargetInAttackRange(tmpAITroops) && tmpAITroops.m_TempCitizenData.hp < LowestHP && tmpAITroops.m_TempCitizenData.hp < tmpAITroops.m_TempCitizenData.citizenAttr.final.maxHP)
                    {
                        LowestHP = tmpAITroops.m_TempCitizenData.hp;
                        lowestHPTroopsAI = tmpAITroops;
                    }
                }
            }
        }

        return lowestHPTroopsAI;
    }

    /// <summary>
    /// 敵人太遠了，超過自己視野的1.5倍
    /// </summary>
    /// <param name="enemyAI"></param>
    /// <returns></returns>
    protected bool IsEnemyToFar(AITroops enemyAI)
    {
        // No path counts as too far. Otherwise the step count (nodes minus 1) must stay below 1.5
        // times sightRange; e.g. sightRange 8 allows up to 11 steps. This search replaces the
        // manager's last A* result, which GetAStarPath reads.
        bool isFind = false;
        if(!m_IsPKTroops)
            isFind = Project2App.instance.combatManager.AStarFindPath(m_X, m_Y, enemyAI.m_X, enemyAI.m_Y);
        else
            isFind = Project2App.instance.pkManager.AStarFindPath(m_X, m_Y, enemyAI.m_X, enemyAI.m_Y);

        if (!isFind)
        {
            return true;
        }

        int pathCount = 0;

        if (!m_IsPKTroops)
            pathCount = Project2App.instance.combatManager.GetAStarPath().Count - 1;
        else
            pathCount = Project2App.instance.pkManager.GetAStarPath().Count - 1;

        if (pathCount < m_TempCitizenData.citizenAttr.final.sightRange * 1.5)
        {
            return false;
        }

        return true;
    }

    protected void HideHPBar()
    {
        m_UIHPBar.gameObject.SetActive(false);
    }

    /// <summary>
    /// Restores the base tint: the buff color while a buff is active, dark grey while paused, white
    /// otherwise; alpha is kept, so invisibility survives.
    /// </summary>
    protected virtual void UpdateSpriteColor()
    {
        if (m_BuffSkill != null)
        {
            float r, g, b;
            r = (float)System.Int32.Parse(m_BuffSkill.Buff_RoleColor.Substring(0, 2), System.Globalization.NumberStyles.HexNumber) / 256f;
            g = (float)System.Int32.Parse(m_BuffSkill.Buff_RoleColor.Substring(2, 2), System.Globalization.NumberStyles.HexNumber) / 256f;
            b = (float)System.Int32.Parse(m_BuffSkill.Buff_RoleColor.Substring(4, 2), System.Globalization.NumberStyles.HexNumber) / 256f;
            m_Sprite.color = new Color(r, g, b, m_Sprite.color.a);
        }
        else if (m_Pause)
        {
            m_Sprite.color = new Color(0.25f, 0.25f, 0.25f, m_Sprite.color.a);
        }
        else
        {
            m_Sprite.color = new Color(1, 1, 1, m_Sprite.color.a);
        }
    }

    /// <summary>
    /// 由角度來判斷如何播動畫
    /// </summary>
    /// <param name="angle"></param>
    /// <param name="clipName">動畫名稱</param>
    protected void PlayAnimation(float angle, string clipName)
    {
        // Atan2 angles map to two clips plus a mirror: (0, 90] plays -UR, (-90, 0] -BR, (-180,
        // -90] mirrored -BR and (90, 180] mirrored -UR; e.g. 135 plays the UR clip flipped. Any
        // other angle plays nothing.
        if (angle > 0 && angle <= 90)
        {
            m_Animator.Play(clipName + "-UR");
            m_Sprite.FlipX = false;
        }
        else if (angle > -90 && angle <= 0)
        {
            m_Animator.Play(clipName + "-BR");
            m_Sprite.FlipX = false;
        }
        else if (angle > -180 && angle <= -90)
        {
            m_Animator.Play(clipName + "-BR");
            m_Sprite.FlipX = true;
        }
        else if (angle > 90 && angle <= 180)
        {
            m_Animator.Play(clipName + "-UR");
            m_Sprite.FlipX = true;
        }
    }

    protected void PlayAnimation(eDirection dir, string clipName)
    {
        // Grid directions map the same way: NE is -UR, SE is -BR, SW is mirrored -BR and NW is
        // mirrored -UR; other values change nothing.
        switch (dir)
        {
            case eDirection.DIR_NE:
                m_Animator.Play(clipName + "-UR");
                m_Sprite.FlipX = false;
                break;
            case eDirection.DIR_SE:
                m_Animator.Play(clipName + "-BR");
                m_Sprite.FlipX = false;
                break;
            case eDirection.DIR_SW:
                m_Animator.Play(clipName + "-BR");
                m_Sprite.FlipX = true;
                break;
            case eDirection.DIR_NW:
                m_Animator.Play(clipName + "-UR");
                m_Sprite.FlipX = true;
                break;
        }
    }

    protected void PlayAnimation(string clipName)
    {
        // Keeps the current facing by reusing the last three characters of the current clip's
        // name; e.g. from Run-UR, clipName Attack plays Attack-UR, and the flip is left as it was.
        // A missing clip only logs a warning.
        if (m_Animator.GetClipByName(clipName + m_Animator.CurrentClip.name.Substring(m_Animator.CurrentClip.name.Length - 3, 3)) == null)
        {
            Debug.LogWarning(m_CitizenTemplete.VocName_EN + "找不到動作: " + clipName + m_Animator.CurrentClip.name.Substring(m_Animator.CurrentClip.name.Length - 3, 3));
            return;
        }

        m_Animator.Play(clipName + m_Animator.CurrentClip.name.Substring(m_Animator.CurrentClip.name.Length - 3, 3));
    }

    protected void PlayChargeEffect()
    {
        // Charge effect from Prefabs/Effect/ plus Spell_ResID at AP_Feet, destroyed after
        // Spell_DelayTime ms; e.g. 800 gives 0.8 s.
        if (m_SkillCurrent.Spell_ResID != null)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("Prefabs/Effect/");
            builder.Append(m_SkillCurrent.Spell_ResID.ToString());

            GameObject chargeEffectPrefab = Resources.Load(builder.ToString()) as GameObject;
            if (chargeEffectPrefab == null)
            {
                Debug.LogError("集氣特效不存在: " + builder.ToString());
            }
            else
            {
                GameObject chargeEffectObj = Instantiate(chargeEffectPrefab) as GameObject;
                chargeEffectObj.transform.position = new Vector3(m_APFeet.position.x,
                                                              m_APFeet.position.y,
                                                              m_APFeet.position.z);

                Destroy(chargeEffectObj, m_SkillCurrent.Spell_DelayTime / 1000f);
            }
        }
    }

    /// <summary>
    /// PK隊伍死掉後，原本隊伍所對應的被擊者被呼叫的方法
    /// </summary>
    /// <param name="partnerGuid"></param>
    /// <param name="attackerType"></param>
    /// <param name="attackerGuid"></param>
    protected virtual void PartnerBeAttack(int partnerGuid, ENUM_AttackerType attackerType, int attackerGuid)
    {
    }
    #endregion

    /// <summary>
    /// 取部隊子彈擊中位置
    /// </summary>
    public virtual Vector3 GetBeAimPos(bool moving)
    {
        // Aim point for projectiles. While moving with a path it predicts the node moveSpeed steps
        // past m_PathNodeIndex, stepping back until the index is inside the path: index 3,
        // moveSpeed 4 and 6 nodes try 7, then 6, and settle on 5. The tile position is then raised
        // by AP_Center's height above AP_Feet.
        Vector3 pos;

        if (moving)
        {
            if (m_PathNodes != null && m_PathNodes.Count > 0)
            {
                GameObject tile = null;

                int index = 99999;
                int extraTileNum = 0;

                while (index >= m_PathNodes.Count)
                {
                    index = m_PathNodeIndex + (int)m_TempCitizenData.citizenAttr.final.moveSpeed - extraTileNum;
                    extraTileNum++;
                }

                if (!m_IsPKTroops)
                    tile = Project2App.instance.combatManager.GetCombatTile(m_PathNodes[index].x, m_PathNodes[index].y);
                else
                    tile = Project2App.instance.pkManager.GetCombatTile(m_PathNodes[index].x, m_PathNodes[index].y);
                pos = tile.transform.position;
                pos.y += m_APCenter.localPosition.y - m_APFeet.localPosition.y;
                pos.z += m_APCenter.localPosition.z;
            }
            else
            {
                pos = m_APCenter.position;
            }

        }
        else
        {
            pos = m_APCenter.position;
        }

        // 每一個部隊的面向方向都不太一樣(各佔一塊不同區域)，所以箭頭造成的誤差也不會是相同的。
        pos.x += m_MoveOffsets[m_TroopsID % 9].x;
        // Adds this unit's movement offset; e.g. ID 12 uses index 3 and shifts the aim point by
        // (10, 7).
        pos.y += m_MoveOffsets[m_TroopsID % 9].y;

        return pos;
    }
}
