/*
 * Drives one placed building across the three game modes (Manage, Combat, Visit), keeping its
 * on-screen state, its stored S_BuildingData and the citizens who work in it in step. Init looks
 * up the building's data and template by m_GUID in the role data of the active mode. It then
 * builds that mode's child objects (state info panel, HP bar, range indicators, preview panel),
 * and in Manage mode starts a half-second UpdateStateInfoPanel loop that picks which status icon
 * or countdown to show. Most state transitions go through ChangeState, which sets the look, writes
 * the new state into the data and starts or stops worker citizens. Construction, upgrades, road
 * checks and rebuilding all call into it. In combat, BeAttack turns a skill hit into damage on the
 * combat copy of the hp and calls OnBeDestroy at zero, which pays out loot, records a replay key
 * and swaps in the ruin animation, while BusinessHarvest turns elapsed production time into gold
 * or soul points up to the storage cap.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

public class Building : Unit
{
    /// <summary>
    /// Current ENUM_BuildingState as this object sees it. ChangeState writes it together with the
    /// data's state, except that a Destroyed request updates only this field.
    /// </summary>
    protected ENUM_BuildingState m_State;

    /// <summary>
    /// Set true only at the very end of Init, so ChangeState calls made while Init is still running
    /// skip the citizen dispatch and stop calls that test this flag.
    /// </summary>
    private bool m_IsInited = false;
    /// <summary>
    /// True while the player drags the building. GetLocationPlus then reads the moving tile index
    /// instead of the located tile, and UpdateStateInfoPanel shows only the location bonus.
    /// </summary>
    private bool m_IsMoving = false;

    /// <summary>
    /// Start of the current build or upgrade, copied from the data's createTime. Together with
    /// m_RequiredTime it feeds CacluLeftTime for the countdown text.
    /// </summary>
    private DateTime m_BuildTime;
    /// <summary>
    /// The template's BuildTime taken as whole seconds, so a BuildTime of 90 becomes 00:01:30.
    /// </summary>
    private TimeSpan m_RequiredTime;

    /// <summary>
    /// Filled from outside by SetUpdateTime and shown only for a Temple while a god power is
    /// upgrading or being created.
    /// </summary>
    private TimeSpan m_tsUpdateTime;    //每次計算要更新的倒數時間
    /// <summary>
    /// Last value computed by CacluLeftTime. It turns negative once the required time has passed
    /// and is exposed through BuildLeftTime.
    /// </summary>
    private TimeSpan m_BuildLeftTime;

    /// <summary>
    /// Set by CheckRoadConnect when one of its scans finds a path: entryTile is the road tile
    /// outside the footprint where the path starts, doorTile the tile in the building's own edge
    /// row or column beside it. Both keep their previous values when no scan succeeds.
    /// </summary>
    private Tile doorTile;
    private Tile entryTile;

    /// <summary>
    /// Root of the status display. It is created in InitForNew and in Init for Manage mode only,
    /// and UpdateStateInfoPanel toggles its children.
    /// </summary>
    public GameObject m_StateInfoPanel;

    /// <summary>
    /// Collect icon shown once enough production has piled up. It is created only for business
    /// buildings in Manage mode and stays null for other buildings and modes.
    /// </summary>
    public GameObject m_ResourceIcon = null;
    public tk2dSprite m_ResourceIconSprite = null;
    /// <summary>
    /// Collider of the collect icon, handed out through ResourceIconCollider.
    /// </summary>
    private BoxCollider m_ResourceIconCollider = null;

    /// <summary>
    /// Greyed variant of the collect icon. UpdateStateInfoPanel swaps it in while the player's gold
    /// or soul storage is at its cap.
    /// </summary>
    public GameObject m_ResourceFilledIcon = null;
    public tk2dSprite m_ResourceFilledIconSprite = null;

    /// <summary>
    /// Single-icon status style, used for disabled, free summon, guild bonus and empty worker slot
    /// hints.
    /// </summary>
    public GameObject m_StatePanel1;
    public tk2dSprite m_StateIcon1;

    public GameObject m_StatePanel2;
    public tk2dSprite m_StateIcon2;

    /// <summary>
    /// Text of the second status style, showing build countdowns, temple countdowns or the location
    /// bonus percentage.
    /// </summary>
    public TextMeshPro m_StateCountDownText;

    /// <summary>
    /// Floating number for collected amounts. ShowCollectNumber raises it and OnCollectNumberToDest
    /// hides it again.
    /// </summary>
    private GameObject resourceCollectNumberText = null;

    /// <summary>
    /// HP bar created only in Manage and Combat, so it stays null in Visit mode. BeAttack uses it
    /// for damage, StartRebuilding and EndRebuilding for the repair progress.
    /// </summary>
    private tk2dUIProgressBar guiHPBar = null;

    /// <summary>
    /// Points of the combat self-range polygon, multiplied in Init by the indicator's local scale
    /// so they match its scaled size.
    /// </summary>
    public Vector2[] m_SelfRangeColliderPoints = null;
    public GameObject m_SelfRangeCollider = null;

    /// <summary>
    /// Range indicator for towers and for castles whose template has attack; null for every other
    /// building.
    /// </summary>
    private GameObject m_AttackRangeCollider = null;
    private GameObject m_MinAttackRangeCollider = null;
    /// <summary>
    /// Sprite definition name of the indicator picked in CreateAttackRangeCollider (cross, donut or
    /// circle).
    /// </summary>
    private string m_AttackRangeColliderName;

    /// <summary>
    /// Deploy radius circle, created only for a Bunker; GetDeployPoint tests road tiles against its
    /// collider.
    /// </summary>
    private GameObject m_DeployRadiusIndicator = null;
    /// <summary>
    /// Deploy tiles found by GetDeployPoint. ShowDeployPoint and HideDeployPoint work over this
    /// list, and ClearDeployPoint empties it.
    /// </summary>
    private List<Tile> m_DeployTiles = new List<Tile>();

    /// <summary>
    /// Five rings for a Teleport, from index 0 (scale 1) to index 4 (scale 5). ShowLocationLV maps
    /// location level 1 to index 4 and level 5 to index 0.
    /// </summary>
    private GameObject[] m_LocationLVRadiusIndicators = null;

    /// <summary>
    /// Combat-only marker above the building, shown while offense troops target it.
    /// </summary>
    private GameObject m_TargetingIndicator = null;
    /// <summary>
    /// Offense troops currently aiming at this building. UpdateTargetingIndicator hides the marker
    /// once the list is empty, and Init creates the list.
    /// </summary>
    private List<AIOffenseTroops> m_TacticalTargetingAttackers = null;
    
	/// <summary>
	/// Scaffold sprite shown during Build and Upgrade. It is null when absent, which lets
	/// CreateConstructionGraphics create it only once.
	/// </summary>
	private GameObject m_ConstructionGraphics = null;

    /// <summary>
    /// Exposed through CitizenWorkingFlag; this class only stores it.
    /// </summary>
    private bool m_CitizenWorkingFlag;

    /// <summary>
    /// Tutorial marker created by ShowToturialGraphics and destroyed by CloseToturialGraphics.
    /// </summary>
    private GameObject m_ToturialGraphics = null;

    // Combat Preview 
    public GameObject m_CombatPreviewPanel = null;
    /// <summary>
    /// Preview rows are looked up by child name in CreateCombatPreviewPanel; the resource and
    /// attack rows and their parts stay null when that building has no such row.
    /// </summary>
    public GameObject m_CombatPreviewNameLv = null;
    public TextMeshPro m_CombatPreviewLvText;
    public UnityEngine.TextMesh m_CombatPreviewNameText;

    public GameObject m_CombatPreviewHp = null;
    public GameObject m_CombatPreviewHpIcon = null;
    public TextMeshPro m_CombatPreviewHpText;

    public GameObject m_CombatPreviewAttack = null;
    public GameObject m_CombatPreviewAttackIcon = null;
    public TextMeshPro m_CombatPreviewAttackText;

    public GameObject m_CombatPreviewResource = null;
    public GameObject m_CombatPreviewResourceIcon = null;
    public TextMeshPro m_CombatPreviewResourceText;

    /// <summary>
    /// Player's gold or soul balance just before the last harvest was added, passed on to every
    /// resource particle.
    /// </summary>
    private int m_TempResourceCount = 0;
    private bool m_FirstResourceAnimator = false;

    /// <summary>
    /// Per-attacker damage totals recorded by BeAttack, keyed by attacker GUID and cleared in Init.
    /// </summary>
    public Dictionary<int, S_UnderAttackData> UnderAtkData = new Dictionary<int, S_UnderAttackData>();

    #region Functions Attribute Access

    /// <summary>
    /// Key into the buildingData dictionary of whichever role data the current game mode uses. GUID
    /// 0 triggers the map's OnCastleUpgradeComplete in the completion methods.
    /// </summary>
    public int m_GUID
    {
        get;
        private set;
    }

    /// <summary>
    /// Template of the building's current level. Upgrade, LightingUpgrade and UpgradeCancel reload
    /// it from the data's tmpID.
    /// </summary>
    public S_Unit_Tmp m_BuildingTemplete
    {
        get;
        private set;
    }

    /// <summary>
    /// Result of the last FindPathToTeleport call. CheckRoadConnect resets it first and copies its
    /// final value into the data's roadConnect.
    /// </summary>
    public bool isConnectTeleport
    {
        get;
        private set;
    }

    public ENUM_BuildingState State
    {
        get { return m_State; }
    }

    public TimeSpan BuildLeftTime
    {
        get { return m_BuildLeftTime; }
    }

    public bool IsMoving
    {
        get { return m_IsMoving; }
        set { m_IsMoving = value; }
    }

    public bool CitizenWorkingFlag
    {
        get { return m_CitizenWorkingFlag; }
        set { m_CitizenWorkingFlag = value; }
    }

    public BoxCollider ResourceIconCollider
    {
        get { return m_ResourceIconCollider; }
    }

    #endregion

    #region BehaviorFunctions

    /// <summary>
    /// Sets up a building from a template ID alone, with no GUID or stored data. It loads the
    /// template, builds the state info panel above the sprite and, for towers and armed castles,
    /// creates the attack range indicator. CreateAttackRangeCollider hides that indicator in Manage
    /// and Visit mode, so the SetActive(true) afterwards is what shows it. A null template returns
    /// before any child object is created.
    /// </summary>
    public void InitForNew(int templeteID)
    {
        m_Animator = GetComponent<tk2dSpriteAnimator>();

        // Add From Data Templete
        m_BuildingTemplete = GameDataDB.UnitDB.GetData(templeteID); // 暫時先存templeteID = guid

        if (m_BuildingTemplete == null)
        {
            return;
        }

        m_StateInfoPanel = Instantiate(Resources.Load("Prefabs/Tiles/UnitStateInfoPanel") as GameObject) as GameObject;
        m_StateInfoPanel.transform.parent = this.transform;
        m_StatePanel1 = m_StateInfoPanel.transform.Find("Style1").gameObject;
        // The panel sits one sprite height above the pivot. Here its z is the absolute -50, while
        // Init places it 50 in front of the building's own z.
        m_StateInfoPanel.transform.position = new Vector3(transform.position.x, transform.position.y + m_Animator.Sprite.GetBounds().size.y,
            -50f);
        m_StateIcon1 = m_StateInfoPanel.transform.Find("Style1/Style1/StateIcon").GetComponent<tk2dSprite>();
        m_StatePanel2 = m_StateInfoPanel.transform.Find("Style2").gameObject;
        m_StateIcon2 = m_StateInfoPanel.transform.Find("Style2/StateIcon").GetComponent<tk2dSprite>();
        m_StateCountDownText = m_StateInfoPanel.transform.Find("Style2/Time").GetComponent<TextMeshPro>();

        if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Tower ||
            (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle && m_BuildingTemplete.Attr.Attack > 0))
        {
            CreateAttackRangeCollider();
            m_AttackRangeCollider.SetActive(true);
        }
    }

    /// <summary>
    /// Full setup of a placed building. The base Init(tile) runs first; then the data is looked up
    /// by guid in the role data of the current mode: own role in Manage, defender in Combat, host
    /// in Visit. A missing data entry or template ends setup early with nothing mode-specific
    /// created. Each mode branch builds its own children, then the collect number, HP bar, range
    /// indicators and attacker tracking are set up for all modes. m_IsInited is set last.
    /// </summary>
    public virtual void  Init(int guid, Tile tile, bool isNew)
    {
        m_Animator = GetComponent<tk2dSpriteAnimator>();

        //test code Locate to the location tile(center of the things)
        Init(tile); // play中直接ok

        // Init for New One
        m_GUID = guid;

        S_BuildingData buildingData = null;
        // Any GameMode value other than these three leaves buildingData null, and Init returns at
        // the check below.
        switch (Project2App.instance.mapManager.GameMode)
        {
            case ENUM_GameMode.ENUM_GameMode_Manage:
                buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[m_GUID];
                break;
            case ENUM_GameMode.ENUM_GameMode_Combat:
                buildingData = Project2App.instance.combatManager.DefenseSideRoleData.buildingData[m_GUID];
                break;
            case ENUM_GameMode.ENUM_GameMode_Visit:
                buildingData = Project2App.instance.m_VisitSystem.HostRoleData.buildingData[m_GUID];
                break;
        }


        if (buildingData == null)
        {
            return;
        }

        // Add From Data Templete
        m_BuildingTemplete = GameDataDB.UnitDB.GetData(buildingData.tmpID); // 暫時先存templeteID = guid

        if (m_BuildingTemplete == null)
        {
            return;
        }

        m_SizeX = m_BuildingTemplete.SpaceX;
        m_SizeY = m_BuildingTemplete.SpaceX;

        //設定時間
        m_BuildTime = buildingData.createTime;
        m_RequiredTime = new TimeSpan(0, 0, m_BuildingTemplete.BuildTime);

        if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
        {
            m_StateInfoPanel = Instantiate(Resources.Load("Prefabs/Tiles/UnitStateInfoPanel") as GameObject) as GameObject;
            m_StateInfoPanel.transform.parent = this.transform;
            // Manage mode places the panel 50 units in front of the building's own z.
            m_StateInfoPanel.transform.position = new Vector3(transform.position.x, transform.position.y + m_Animator.Sprite.GetBounds().size.y, this.transform.position.z + -50f);
            m_StatePanel1 = m_StateInfoPanel.transform.Find("Style1").gameObject;
            m_StateIcon1 = m_StateInfoPanel.transform.Find("Style1/Style1/StateIcon").GetComponent<tk2dSprite>();
            m_StatePanel2 = m_StateInfoPanel.transform.Find("Style2").gameObject;
            m_StateIcon2 = m_StateInfoPanel.transform.Find("Style2/StateIcon").GetComponent<tk2dSprite>();
            m_StateCountDownText = m_StateInfoPanel.transform.Find("Style2/Time").GetComponent<TextMeshPro>();

            // A new placement starts in Build unless it is a decoration; an existing building
            // resumes the state stored in its data.
            if (isNew)
            {
                // Default
                // 場景裝飾不需進行建造
                if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Deco)
                {
                    ChangeState(ENUM_BuildingState.ENUM_BuildingState_Normal);
                }
                else
                {
                    ChangeState(ENUM_BuildingState.ENUM_BuildingState_Build);
                }
            }
            else
            {
                // ChangeState turns this into Destroyed when the stored hp is 0 and the building
                // is not a decoration.
                ChangeState(buildingData.state);
            }

            // Only business buildings get the collect icon and its full-storage variant, and both
            // start hidden.
            if (C_RoleDataEx.IsBizBuildingUnit(m_BuildingTemplete.Type))
            {
                // ResourceIcon Part
                m_ResourceIcon = m_StateInfoPanel.transform.Find("ResourceIcon").gameObject;
                m_ResourceIconSprite = m_StateInfoPanel.transform.Find("ResourceIcon/ButtonGraphic").GetComponent<tk2dSprite>();

                if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Gold)
                {
                    m_ResourceIconSprite.SetSprite("Icon_GoldCollectable_new");
                }
                else if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_SP)
                {
                    m_ResourceIconSprite.SetSprite("Icon_SPCollectable_new");
                }

                // A click on the collect icon runs BusinessHarvest through OnClickResourceIcon.
                m_ResourceIcon.GetComponent<tk2dUIItem>().OnClickUIItem += OnClickResourceIcon;

                m_ResourceIcon.SetActive(false);

                m_ResourceIconCollider = m_ResourceIcon.GetComponent<BoxCollider>();

                // ResourceFilledIcon Part
                m_ResourceFilledIcon = m_StateInfoPanel.transform.Find("ResourceFilledIcon").gameObject;
                m_ResourceFilledIconSprite = m_StateInfoPanel.transform.Find("ResourceFilledIcon/ButtonGraphic").GetComponent<tk2dSprite>();

                if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Gold)
                {
                    m_ResourceFilledIconSprite.SetSprite("Icon_GoldCollectable_Disable_new");
                }
                else if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_SP)
                {
                    m_ResourceFilledIconSprite.SetSprite("Icon_SPCollectable_Disable_new");
                }

                m_ResourceFilledIcon.SetActive(false);
            }

            // Each ring sits 35 units left of and 72 up from the pivot and stays hidden until
            // ShowLocationLV. The scale (i + 1) * 8 / 8f is simply i + 1, and alpha falls 1.0,
            // 0.8, 0.6, 0.4 for rings 0 to 3, while ring 4 gets 0.3.
            if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Teleport)
            {
                // 傳送陣等級範圍指示
                m_LocationLVRadiusIndicators = new GameObject[5];
                for (int i = 0; i < 5; i++)
                {
                    m_LocationLVRadiusIndicators[i] = Instantiate(Resources.Load("Prefabs/Selector/LocationLVRadiusIndicator") as GameObject) as GameObject;
                    m_LocationLVRadiusIndicators[i].transform.parent = this.gameObject.transform;
                    Vector3 balloonIconPos = this.gameObject.transform.position;
                    balloonIconPos.x -= 35;
                    balloonIconPos.y += 72;
                    m_LocationLVRadiusIndicators[i].transform.position = balloonIconPos;
                    m_LocationLVRadiusIndicators[i].transform.localScale = new Vector3((i + 1) * 8 / 8f, (i + 1) * 8 / 8f, 1f);
                    if (i == 4)
                    {
                        m_LocationLVRadiusIndicators[i].GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0.3f);
                    }
                    else
                    {
                        m_LocationLVRadiusIndicators[i].GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0.2f * (5 - i));
                    }
                    m_LocationLVRadiusIndicators[i].renderer.enabled = false;
                }

                // 加到傳送點容器
                Project2App.instance.mapManager.Teleport = this;
            }
            else if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Guild)
            {
                // Clicking the guild's status icon opens the guild menu on its mercenary tab
                // through OnClickGuildIcon.
                m_StatePanel1.GetComponent<tk2dUIItem>().OnClickUIItem += OnClickGuildIcon;
            }

            // 互動教學
            CheckShowToturialGraphics();

            // Manage and Visit build the combat preview panel for every building, while Combat
            // builds it only for a preview fight.
            CreateCombatPreviewPanel();
        }
        else if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Combat)
        {
            // ChangeState runs before the range indicators exist. CreateAttackRangeCollider,
            // called further down, reads m_State to decide whether to show itself.
            ChangeState(buildingData.state);

            m_TargetingIndicator = Instantiate(Resources.Load("Prefabs/Tactical/TargetingIndicator") as GameObject) as GameObject;
            m_TargetingIndicator.transform.parent = this.transform;
            m_TargetingIndicator.transform.position = new Vector3(transform.position.x, transform.position.y + m_Animator.Sprite.GetBounds().size.y + 10, -50f);
            m_TargetingIndicator.SetActive(false);

            // A hidden circle tagged DefenseSideBuilding marks the footprint for combat. It is
            // centred SpaceY * 24 above the pivot and scaled SpaceY / 8 * 0.9, so SpaceY 4 gives
            // 96 units up and a scale of 0.45.
            m_SelfRangeCollider = Instantiate(Resources.Load("Prefabs/Selector/RadiusIndicator") as GameObject) as GameObject;
            m_SelfRangeCollider.tag = "DefenseSideBuilding";
            m_SelfRangeCollider.transform.parent = this.gameObject.transform;
            Vector3 selfRangeCircleColliderPos = this.gameObject.transform.position;
            selfRangeCircleColliderPos.y += m_BuildingTemplete.SpaceY / 2f * 48;
            m_SelfRangeCollider.transform.position = selfRangeCircleColliderPos;
            m_SelfRangeCollider.renderer.enabled = false;
            m_SelfRangeCollider.transform.localScale = new Vector3(m_BuildingTemplete.SpaceY / 8f * 0.9f, m_BuildingTemplete.SpaceY / 8f * 0.9f, 1f);
            m_SelfRangeCollider.SetActive(true);

            // The polygon points are scaled by the same factor, so m_SelfRangeColliderPoints
            // matches the scaled indicator: with scale 0.45, a point at (100, 50) becomes (45,
            // 22.5).
            PolygonCollider2D pc = m_SelfRangeCollider.GetComponent<PolygonCollider2D>();
            m_SelfRangeColliderPoints = pc.points;
            for (int i = 0; i < pc.GetTotalPointCount(); i++)
            {
                m_SelfRangeColliderPoints[i].x *= m_SelfRangeCollider.transform.localScale.x;
                m_SelfRangeColliderPoints[i].y *= m_SelfRangeCollider.transform.localScale.y;
            }

            // Outside a preview fight no preview panel exists in Combat.
            if (Project2App.instance.combatManager.GetCombatData().isPreview)
            {
                CreateCombatPreviewPanel();
            }
        }
        else if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Visit)
        {
            ChangeState(buildingData.state);

            if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Teleport)
            {
                // 加到傳送點容器
                Project2App.instance.mapManager.Teleport = this;
            }

            CreateCombatPreviewPanel();
        }

        // 建築取資源的數字
        resourceCollectNumberText = Instantiate(Resources.Load("Prefabs/Tiles/ResourceCollectNumberText") as GameObject) as GameObject;
        // Created for every mode and hidden until ShowCollectNumber. It starts 10 units below the
        // top of the untrimmed sprite bounds.
        resourceCollectNumberText.transform.parent = this.transform;
        resourceCollectNumberText.transform.position = new Vector3(transform.position.x, transform.position.y + m_Animator.Sprite.GetUntrimmedBounds().size.y - 10, -50.1f);
        resourceCollectNumberText.SetActive(false);

        // HPBar Part
        GameObject hpBarGO = null;
        // Each mode takes the HP bar template from its own HUD. Visit mode gets none, so guiHPBar
        // stays null there.
        if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
        {
            hpBarGO = Instantiate(GUIHUD.instance.GetBuildingHPBar()) as GameObject;
        }
        else if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Combat)
        {
            hpBarGO = Instantiate(GUIHUDFight.instance.m_BuildingHPBarRefObj) as GameObject;
        }

        if (hpBarGO != null)
        {
            hpBarGO.transform.parent = this.transform;
            hpBarGO.transform.position = new Vector3(transform.position.x, transform.position.y + m_Animator.Sprite.GetBounds().size.y + 10, -50f);

            // The bar starts red, full and hidden. BeAttack shows it on the first hit, and
            // StartRebuilding recolours it.
            hpBarGO.transform.Find("Background/ProgressBarHighlight").gameObject.GetComponent<tk2dClippedSprite>().color = new Color(1f, 0f, 0f);
            guiHPBar = hpBarGO.GetComponent<tk2dUIProgressBar>();
            guiHPBar.Value = 1;
            guiHPBar.gameObject.SetActive(false);
        }
        
        // attact range 
        if ((m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Tower) || (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle && m_BuildingTemplete.Attr.Attack > 0))
        {
            // A minimum range indicator is added only when AttackRangeMin is above zero, so
            // GetMinAttackRangeCollider returns null otherwise.
            CreateAttackRangeCollider();

            if (m_BuildingTemplete.Attr.AttackRangeMin > 0)
            {
                CreateMinAttackRangeCollider();
            }
        }
        else if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Bunker)
        {
            //security range
            m_DeployRadiusIndicator = Instantiate(Resources.Load("Prefabs/Selector/RadiusIndicator") as GameObject) as GameObject;
            // For a Bunker, a hidden circle 48 units above the pivot, at the default scale of
            // 0.75, marks the deploy radius.
            m_DeployRadiusIndicator.transform.parent = this.gameObject.transform;
            Vector3 balloonIconPos = this.gameObject.transform.position;
            balloonIconPos.y += 48;
            m_DeployRadiusIndicator.transform.position = balloonIconPos;
            m_DeployRadiusIndicator.transform.localScale = new Vector3(0.75f, 0.75f, 1f); // 預設
            m_DeployRadiusIndicator.renderer.enabled = false;
        }

        // Attacker records from an earlier setup of this object are dropped.
        UnderAtkData.Clear();

        m_TacticalTargetingAttackers = new List<AIOffenseTroops>();

        m_IsInited = true; // for Register2Controller

        // The half-second refresh runs only in Manage mode; the first call comes after 0.0001 s,
        // almost at once.
        if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
            InvokeRepeating("UpdateStateInfoPanel", 0.0001f, 0.5f); // 週期性的更新狀態框
    }

    /// <summary>
    /// Stores the countdown that UpdateStateInfoPanel shows for a Temple. The value comes from the
    /// caller and is not derived here.
    /// </summary>
    public void SetUpdateTime(TimeSpan tsTime)
    {
        // fn_GameState 會 reset 秒數到0, 所以先放這裡
        m_tsUpdateTime = new TimeSpan();
        m_tsUpdateTime = tsTime;
    }

    protected void Update()
    {
        base.Update();
    }

    #endregion

    #region BehaviorLogic
    /// <summary>
    /// Decides whether a road from the footprint edge reaches the teleport. It tries four edges in
    /// order and stops at the first road tile from which A* finds a path. Each scan runs offsets 0,
    /// -1, ... down to 1 - SpaceX (or 1 - SpaceY) along a row or column just outside the footprint,
    /// so SpaceX 3 tries x offsets 0, -1 and -2 at y offset +1 first. The result goes into the
    /// data's roadConnect.
    /// </summary>
    public void CheckRoadConnect()
    {
        isConnectTeleport = false;

        // 傳送點(循著建築陣位置 的 前端第一排 -> 第三排 ->  轉角 -> 直線 找尋) 和最近一條路相連，在道路是連接到傳送點
        // 由於這幾種狀態會導致 無法連接Road, 所以只找三種狀況 ---> check a路線 到 傳送點
        //    縮小前 圖      ||  縮小後 圖            

        //  ooooo              oooo           ooo
        //  xCCCC             xCCCo          xCCco
        //  xooRoo             xoRo           xoRo
        //  xoooo              xooo           xooo

        // ※Grid8 (Tile_X,Tile_Y) = (-Dec_X,Dec_Y) (Tile_X,Tile_Y) = (Dec_X,-Dec_Y) 
        // ※use Method (Dec_X,Dec_Y) or (Dec_X,-Dec_Y) = (Grid8 (Last Tile_X,Last Tile_Y))

        S_BuildingData buildingData = null;
        // Same per-mode lookup as Init; a missing entry is logged and nothing else changes.
        switch (Project2App.instance.mapManager.GameMode)
        {
            case ENUM_GameMode.ENUM_GameMode_Manage:
                buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[m_GUID];
                break;
            case ENUM_GameMode.ENUM_GameMode_Combat:
                buildingData = Project2App.instance.combatManager.DefenseSideRoleData.buildingData[m_GUID];
                break;
            case ENUM_GameMode.ENUM_GameMode_Visit:
                buildingData = Project2App.instance.m_VisitSystem.HostRoleData.buildingData[m_GUID];
                break;
        }

        if (buildingData == null)
        {
            Debug.LogError("buildingData == null!!");
            return;
        }

        // Road Connect
        if (!isConnectTeleport)
        {
            // ---------------------------------------------------
            //  oooo
            //  xCCCo
            //  xoRoo
            //  xoooo
            // ---------------------------------------------------
            for (int xstart = 0;
                xstart > -m_BuildingTemplete.SpaceX;
                xstart--)
            {
                // only check y with first line-> To get shortest way
                int ystart = 1;
                // The first road tile with a path wins: entryTile is that road tile, and doorTile
                // is the tile in the located row of the same column.
                if (FindPathToTeleport(xstart, ystart))
                {
                    entryTile = Project2App.instance.mapManager.GetTile((uint)(m_LocatedTile.GetX() + xstart),
                        (uint)(m_LocatedTile.GetY() + ystart));
                    doorTile = Project2App.instance.mapManager.GetTile((uint)(m_LocatedTile.GetX() + xstart),
                        m_LocatedTile.GetY());
                    break;
                }
            }
        }

        // Runs only when the first scan failed. Here the road column is at x offset +1, and
        // doorTile sits in the located column at the same row.
        if (!isConnectTeleport)
        {
            // ---------------------------------------------------
            //  oooooR
            //  xCCCo
            //  xoRoo
            //  xoooo
            // ---------------------------------------------------
            for (int ystart = 0;
                ystart > -m_BuildingTemplete.SpaceY;
                ystart--)
            {
                // only check x with first colomn-> To get shortest way
                int xstart = 1;
                if (FindPathToTeleport(xstart, ystart))
                {
                    entryTile = Project2App.instance.mapManager.GetTile((uint)(m_LocatedTile.GetX() + xstart),
                        (uint)(m_LocatedTile.GetY() + ystart));
                    doorTile = Project2App.instance.mapManager.GetTile(m_LocatedTile.GetX(),
                        (uint)(m_LocatedTile.GetY() + ystart));
                    break;
                }
            } 
        }

        // Third scan: the row at y offset -SpaceY, with doorTile one row back toward the
        // footprint.
        if (!isConnectTeleport)
        {
            // ---------------------------------------------------
            //  ooooo
            //  xCCCo
            //  xoRoo
            //  xRooo
            // ---------------------------------------------------
            for (int xstart = 0;
                xstart > -m_BuildingTemplete.SpaceX;
                xstart--)
            {
                // only check y with last line -> To get shortest way
                int ystart = -m_BuildingTemplete.SpaceY;
                if (FindPathToTeleport(xstart, ystart))
                {
                    entryTile = Project2App.instance.mapManager.GetTile((uint)(m_LocatedTile.GetX() + xstart),
                        (uint)(m_LocatedTile.GetY() + ystart));
                    doorTile = Project2App.instance.mapManager.GetTile((uint)(m_LocatedTile.GetX() + xstart),
                        (uint)(m_LocatedTile.GetY() + ystart + 1));
                    break;
                }
            }
        }

        // Fourth scan: the column at x offset -SpaceX, with doorTile one column back toward the
        // footprint.
        if (!isConnectTeleport)
        {
            // ---------------------------------------------------
            //  ooooo
            //  xCCCo
            //  xoRoR
            //  xooooR
            // ---------------------------------------------------
            for (int ystart = 0;
                ystart > -m_BuildingTemplete.SpaceY;
                ystart--)
            {
                // only check x with last colomn-> To get shortest way
                int xstart = -m_BuildingTemplete.SpaceX;
                if (FindPathToTeleport(xstart, ystart))
                {
                    entryTile = Project2App.instance.mapManager.GetTile((uint)(m_LocatedTile.GetX() + xstart),
                        (uint)(m_LocatedTile.GetY() + ystart));
                    doorTile = Project2App.instance.mapManager.GetTile((uint)(m_LocatedTile.GetX() + xstart + 1),
                        (uint)(m_LocatedTile.GetY() + ystart));
                    break;
                }
            }
        }

        // write data
        buildingData.roadConnect = isConnectTeleport;

        // Buildings under construction or upgrade keep their state. Otherwise a connected building
        // is set Normal, a disconnected business or defense building is set Disable, and any other
        // disconnected building keeps its state.
        if (m_State != ENUM_BuildingState.ENUM_BuildingState_Build && m_State != ENUM_BuildingState.ENUM_BuildingState_Upgrade)
        {
            if (!isConnectTeleport)
            {
                if (C_RoleDataEx.IsBizBuildingUnit(m_BuildingTemplete.Type) || C_RoleDataEx.IsDefBuildingUnit(m_BuildingTemplete.Type))
                {
                    ChangeState(ENUM_BuildingState.ENUM_BuildingState_Disable);
                }
            }
            else
            {
                ChangeState(ENUM_BuildingState.ENUM_BuildingState_Normal);
            }
        }
    }

    /// <summary>
    /// Tests one candidate road tile at offset (x, y) from the located tile. The offsets are cast
    /// to uint before adding, so in unchecked arithmetic a negative offset wraps around and steps
    /// left or down. Only a Road tile starts a search, from that tile to the teleport's stored x
    /// and y. Every call overwrites isConnectTeleport, so the last call decides what
    /// CheckRoadConnect writes.
    /// </summary>
    public bool FindPathToTeleport(int x, int y)
    {
        bool isFindPath = false;

        Tile myTile = Project2App.instance.mapManager.GetTile((m_LocatedTile.GetX() + (uint)x),
            (m_LocatedTile.GetY() + (uint)y));
        // A null tile or a non-road tile skips the search and returns false.
        if (myTile != null && myTile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
        {
            // 設定start(尋路起點為查詢方向的第一個tile)
            int startX = (int)m_LocatedTile.GetX() + x;
            int startY = (int)m_LocatedTile.GetY() + y;

            Project2App.instance.mapManager.SetAStarStart(startX, startY);

            // 設定target(傳送陣的第一個tile)
            S_BuildingData buildingData = null;

            switch (Project2App.instance.mapManager.GameMode)
            {
                case ENUM_GameMode.ENUM_GameMode_Manage:
                    buildingData = Project2App.instance.roleSystem.GetRoleData().GetBuildingData_Teleport();
                    break;

                case ENUM_GameMode.ENUM_GameMode_Combat:
                    buildingData = Project2App.instance.combatManager.DefenseSideRoleData.GetBuildingData_Teleport();
                    break;

                case ENUM_GameMode.ENUM_GameMode_Visit:
                    buildingData = Project2App.instance.m_VisitSystem.HostRoleData.GetBuildingData_Teleport();
                    break;
            }

            // The teleport's A* map data is set with 0 before FindPath and with 1 after it, so the
            // map is left with 1 for the teleport once the search ends.
            Project2App.instance.mapManager.UpdateAStarMapData(buildingData.tmpID, buildingData.x, buildingData.y, 0);
            Project2App.instance.mapManager.SetAStarTarget(buildingData.x, buildingData.y);

            if (Project2App.instance.mapManager.GetAStar().FindPath() == 1) // pass 有路可走
            {
                isFindPath = true;
            }

            Project2App.instance.mapManager.UpdateAStarMapData(buildingData.tmpID, buildingData.x, buildingData.y, 1);
        }


        if (isFindPath)
        {
            isConnectTeleport = true;
            return true;
        }

        isConnectTeleport = false;

        return false;
    }

    // Set State -> Normal, Build, Disable etc.
    public void ChangeState(ENUM_BuildingState newState)
    {
        // Works in two passes. The first switch applies the look of the requested state even when
        // it equals the current one; DeSelect relies on this to refresh colour and animation. Only
        // then is an unchanged state dropped. A real change writes m_State and the data's state,
        // runs the citizen side effects that depend on the previous state, and reopens GUIBuilding
        // if it shows this building.
        S_BuildingData BuildingData = null;
        switch (Project2App.instance.mapManager.GameMode)
        {
            case ENUM_GameMode.ENUM_GameMode_Manage:
                BuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[m_GUID];
                break;
            case ENUM_GameMode.ENUM_GameMode_Combat:
                BuildingData = Project2App.instance.combatManager.DefenseSideRoleData.buildingData[m_GUID];
                break;
            case ENUM_GameMode.ENUM_GameMode_Visit:
                BuildingData = Project2App.instance.m_VisitSystem.HostRoleData.buildingData[m_GUID];
                break;
        }

        if (BuildingData == null)
        {
            return;
        }

        // In Manage mode a building at 0 hp is forced to Destroyed whatever was requested,
        // decorations excepted, so CheckRoadConnect asking for Normal on a ruined building ends as
        // Destroyed.
        if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage &&
            BuildingData.hp == 0 && m_BuildingTemplete.Type != ENUM_UnitType.ENUM_UnitType_Deco)
        {
            newState = ENUM_BuildingState.ENUM_BuildingState_Destroyed;
        }

        // do change animation
        switch (newState)
        {
            case  ENUM_BuildingState.ENUM_BuildingState_Normal :
                m_Animator.Sprite.color = new Color(1f, 1f, 1f, 1f);
                // A MoveSpeed of exactly 1 leaves the animator alone. EndRebuilding casts such
                // towers to UnitTower and resumes their rotation instead.
                if (m_BuildingTemplete.Attr.MoveSpeed != 1f)
                {
                    m_Animator.Play();
                }
                if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage ||
                    Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Visit)
                {
                    // Citizens are sent to work only after Init has finished, once the map is
                    // initialised, and outside road edit mode.
                    if (m_IsInited && Project2App.instance.mapManager.IsMapInitialed && C_RoleDataEx.IsBizBuildingUnit(m_BuildingTemplete.Type))
                    {
                        if (!Project2App.instance.mapManager.RoadEditMode && Project2App.instance.mapManager.AgentManager != null)
                        {
                            Project2App.instance.mapManager.AgentManager.SendCitizenToWorking(this);
                        }
                    }
                }
                break;
            // Build and Upgrade both show the scaffold and freeze the animation.
            case ENUM_BuildingState.ENUM_BuildingState_Build :
                // 建築物建造連鎖:畫面建造元素接上
                CreateConstructionGraphics();

                m_Animator.Stop();
                break;
            case ENUM_BuildingState.ENUM_BuildingState_Upgrade :
                CreateConstructionGraphics();

                m_Animator.Stop();
                break;
            // Disable greys the sprite to half brightness and stops the animation; Normal resets
            // the colour to white.
            case ENUM_BuildingState.ENUM_BuildingState_Disable :
                m_Animator.Sprite.color = new Color(0.5f, 0.5f, 0.5f, 1f);
                m_Animator.Stop();
                break;
            // Destroyed returns here. The ruin look is applied only on the first entry and m_State
            // is updated, but the data's state, the citizen side effects and the GUI reopen are
            // all skipped.
            case ENUM_BuildingState.ENUM_BuildingState_Destroyed:
                if (m_State != ENUM_BuildingState.ENUM_BuildingState_Destroyed)
                {
                    m_Animator.Stop();
                    SetDestroyedAppearance();
                }
                m_State = newState;
                return;
        }

        // A repeated request for the same state stops after the visual pass, with no data write or
        // citizen calls.
        if (newState == m_State)
        {
            return;
        }

        // 暫存個state進行數值判斷 (illegal change state save)
        ENUM_BuildingState tempState = m_State;

        // proccess from new change to mapTable(base on Templete)
        m_State = newState;
        // From here the data mirrors m_State, and tempState keeps the previous state for the
        // transition rules below.
        BuildingData.state = newState;

        switch (newState)
        {
            case ENUM_BuildingState.ENUM_BuildingState_Normal:
                if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage ||
                    Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Visit)
                {
                    if (m_IsInited && Project2App.instance.mapManager.IsMapInitialed && C_RoleDataEx.IsBizBuildingUnit(m_BuildingTemplete.Type))
                    {
                        // Leaving Destroyed puts citizens back to work. Any other way into Normal
                        // resets the business data instead, unless road edit mode is on.
                        if (tempState == ENUM_BuildingState.ENUM_BuildingState_Destroyed)
                        {
                            //從毀壞的狀態下救起來的
                            if (Project2App.instance.mapManager.AgentManager != null)
                            {
                                Project2App.instance.mapManager.AgentManager.SendCitizenToWorking(this);
                            }
                        }
                        else
                        {
                            //一般狀態下還沒蓋好/升級完回去的
                            if (!Project2App.instance.mapManager.RoadEditMode)
                            {
                                if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
                                {
                                    Project2App.instance.roleSystem.GetRoleData().ResetBizData(BuildingData.guid);
                                }
                                else if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Visit)
                                {
                                    Project2App.instance.m_VisitSystem.HostRoleData.ResetBizData(BuildingData.guid);
                                }
                            }
                        }
                    }
                }
                break;
            case ENUM_BuildingState.ENUM_BuildingState_Build:
            case ENUM_BuildingState.ENUM_BuildingState_Upgrade:
                if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage ||
                    Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Visit)
                {
                    // 如果還沒蓋完但回到主城 --> 離開初始化的狀態
                    if (m_IsInited && Project2App.instance.mapManager.IsMapInitialed && C_RoleDataEx.IsBizBuildingUnit(m_BuildingTemplete.Type))
                    {
                        // Stopping citizens is skipped when the previous state was Destroyed or
                        // the agent manager is absent.
                        if (tempState != ENUM_BuildingState.ENUM_BuildingState_Destroyed && Project2App.instance.mapManager.AgentManager != null)
                        {
                            Project2App.instance.mapManager.AgentManager.StopCitizen(this);
                        }
                    }
                }
                break;
            case ENUM_BuildingState.ENUM_BuildingState_Disable:
                if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage ||
                    Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Visit)
                {
                    // Entering Disable stops citizens and, in Manage mode outside road edit,
                    // harvests what was produced so far; both are skipped when the previous state
                    // was Destroyed.
                    if (m_IsInited && Project2App.instance.mapManager.IsMapInitialed && C_RoleDataEx.IsBizBuildingUnit(m_BuildingTemplete.Type) && tempState != ENUM_BuildingState.ENUM_BuildingState_Destroyed)
                    {
                        if (Project2App.instance.mapManager.AgentManager != null)
                        {
                            Project2App.instance.mapManager.AgentManager.StopCitizen(this);
                        }

                        if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
                        {
                            if (!Project2App.instance.mapManager.RoadEditMode)
                            {
                                BusinessHarvest();
                            }
                        }
                    }
                }
                break;
        }

        // The building window is reopened only when it is active and showing this GUID, so it
        // picks up the new state.
        if (Singleton<GUIBuilding>.instance != null && Singleton<GUIBuilding>.instance.gameObject.activeInHierarchy)
        {
            if (Singleton<GUIBuilding>.instance.m_UnitGUID == m_GUID)
            {
                Singleton<GUIBuilding>.instance.Reopen();
            }
        }
    }

    /// <summary>
    /// In Manage mode a tower or armed castle shows its range in red, and a Teleport shows its
    /// location rings and refreshes business panels. Outside road edit the building menu opens, and
    /// a building in Upgrade or a later state in enum order, other than the castle, may start the
    /// BuildingCompleted guide and return early, skipping the deploy and preview steps. Combat and
    /// Visit show the range in red and open the preview panel.
    /// </summary>
    public override void OnSelect()
    {
        base.OnSelect();

        switch (Project2App.instance.mapManager.GameMode)
        {
            case ENUM_GameMode.ENUM_GameMode_Manage:
                if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Tower ||
                    (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle && m_BuildingTemplete.Attr.Attack > 0))
                {
                    m_AttackRangeCollider.SetActive(true);
                    m_AttackRangeCollider.GetComponent<tk2dSprite>().color = new Color32(255, 0, 0, 255);
                }
                else if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Teleport)
                {
                    Project2App.instance.mapManager.IsTeleportSelecting = true;
                    Project2App.instance.mapManager.UpdateBizBuildingStateInfoPanel();
                    ShowLocationLV();
                }

                if (!Project2App.instance.mapManager.RoadEditMode)
                {
                    GUIHUD.instance.OpenBuildingMenu(m_GUID);
                    
                    // 互動教學 : 選到建築時開啟
                    if (m_State >= ENUM_BuildingState.ENUM_BuildingState_Upgrade && m_BuildingTemplete.Type != ENUM_UnitType.ENUM_UnitType_Castle)
                    {
                        if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckCommon(ENUM_UserGuideType.BuildingCompleted, m_BuildingTemplete.GetGUID()))
                        {
                            Singleton<GUIUserGuide>.instance.PlayByTypeAndCondition(ENUM_UserGuideType.BuildingCompleted, m_BuildingTemplete.GetGUID());
                            return;
                        }
                    }  
                }
                else
                {
                    if (m_BuildingTemplete.Type != ENUM_UnitType.ENUM_UnitType_Castle && m_BuildingTemplete.Type != ENUM_UnitType.ENUM_UnitType_Teleport)
                    {
                        GUIHUD.instance.m_RCStorageButtonDisableMask.SetActive(false);
                        GUIHUD.instance.m_RCStorageButton.enabled = true;
                    }
                }

                // HoldDeployMode, set by DeSelect when a bunker was left in deploy mode, re-enters
                // deploy mode when a bunker is selected again. Every Manage selection that gets
                // this far clears it.
                if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Bunker && Project2App.instance.mapManager.HoldDeployMode)
                {
                    Project2App.instance.mapManager.EnterDeployMode(this.m_GUID, true);
                }

                Project2App.instance.mapManager.HoldDeployMode = false;

                if (Project2App.instance.mapManager.RoadEditMode && m_BuildingTemplete.Type != ENUM_UnitType.ENUM_UnitType_Teleport)
                {
                    OpenCombatPreviewPanel();
                }
                break;
            case ENUM_GameMode.ENUM_GameMode_Combat:
                if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Tower ||
                    (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle && m_BuildingTemplete.Attr.Attack > 0))
                {
                    ShowAttackRangeCollider(true);
                }

                OpenCombatPreviewPanel();
                break;

            case ENUM_GameMode.ENUM_GameMode_Visit:
                if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Tower ||
                    (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle && m_BuildingTemplete.Attr.Attack > 0))
                {
                    ShowAttackRangeCollider(true);
                }

                OpenCombatPreviewPanel();
                break;
        }
    }

    /// <summary>
    /// Reverses OnSelect per mode and returns true. The exception is a bunker deselected in deploy
    /// mode: deploy mode is exited, HoldDeployMode is set so OnSelect can restore it, and false is
    /// returned before the preview panel and storage button steps. ChangeState(m_State) reapplies
    /// the current state's look without changing any data.
    /// </summary>
    public virtual bool DeSelect()
    {
        base.DeSelect();

        switch (Project2App.instance.mapManager.GameMode)
        {
            case ENUM_GameMode.ENUM_GameMode_Manage:
                GUIHUD.instance.CloseBuildingMenu();
                ChangeState(m_State);

                if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Tower ||
                    (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle && m_BuildingTemplete.Attr.Attack > 0))
                {
                    m_AttackRangeCollider.SetActive(false);
                }
                else if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Teleport)
                {
                    Project2App.instance.mapManager.IsTeleportSelecting = false;
                    HideLocationLV();
                    if (!Project2App.instance.mapManager.RoadEditMode)
                    {
                        Project2App.instance.mapManager.UpdateBizBuildingStateInfoPanel();
                    }
                }

                m_LocatedTile.IsOnSelect = false;

                if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Bunker && Project2App.instance.mapManager.IsDeployMode())
                {
                    Project2App.instance.mapManager.HoldDeployMode = true;
                    Project2App.instance.mapManager.ExitDeployMode();
                    return false;
                }

                if (Project2App.instance.mapManager.RoadEditMode && m_BuildingTemplete.Type != ENUM_UnitType.ENUM_UnitType_Teleport)
                {
                    m_CombatPreviewPanel.SetActive(false);
                }

                if (Project2App.instance.mapManager.RoadEditMode)
                {
                    GUIHUD.instance.m_RCStorageButtonDisableMask.SetActive(true);
                    GUIHUD.instance.m_RCStorageButton.enabled = false;
                }
                break;
            case ENUM_GameMode.ENUM_GameMode_Combat:
                if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Tower ||
                    (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle && m_BuildingTemplete.Attr.Attack > 0) )
                {
                    ShowAttackRangeCollider(false);
                }

                m_CombatPreviewPanel.SetActive(false);
                break;
            case ENUM_GameMode.ENUM_GameMode_Visit:
                if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Tower ||
                    (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle && m_BuildingTemplete.Attr.Attack > 0))
                {
                    m_AttackRangeCollider.SetActive(false);
                }

                m_CombatPreviewPanel.SetActive(false);
                break;
        }

        return true;
    }

    // 共用(state 切換，讀轉檔，進復戰日兩種都得用)
    public string CacluLeftTime(DateTime beginTime, TimeSpan requiredTime)
    {
        // Server time is local UTC plus the app's correction offset. Remaining time is required
        // minus elapsed: a 3600 s job begun 600 s ago leaves 3000 s, and once elapsed passes
        // required the result is negative before MinoLinUtility.TimeSpanToString formats it.
        DateTime serverUtcTime = DateTime.UtcNow + Project2App.instance.CorrectionTime;
        m_BuildLeftTime = requiredTime - (serverUtcTime - beginTime);

        return MinoLinUtility.TimeSpanToString(m_BuildLeftTime);
    }

    public Tile GetDoorTile()
    {
        return doorTile;
    }

    public Tile GetEntryTile()
    {
        return entryTile;
    }

    /// <summary>
    /// Click handler for the collect icon. BusinessHarvest pays out only in Manage mode.
    /// </summary>
    public void OnClickResourceIcon(tk2dUIItem clickedUIItem)
    {
        BusinessHarvest();
    }

    /// <summary>
    /// The building window for this GUID is opened first, then the guild menu on its mercenary tab.
    /// </summary>
    public void OnClickGuildIcon(tk2dUIItem clickedUIItem)
    {
        Singleton<GUIBuilding>.instance.Open(m_GUID);
        Singleton<GUIGuildMenu>.instance.OpenEX();
        Singleton<GUIGuildMenu>.instance.SwitchToogleTag(ENUM_GUILD_TAG_TYPE.GUILD_MERCENARY);
    }

    /// <summary>
    /// Amounts of zero or less show nothing. The text uses thousands separators (12345 shows as
    /// 12,345) and rises 50 units over 1.2 s, after which iTween calls OnCollectNumberToDest on
    /// this object.
    /// </summary>
    public void ShowCollectNumber(int number)
    {
        if (number <= 0)
        {
            return;
        }

        resourceCollectNumberText.SetActive(true);
        resourceCollectNumberText.GetComponent<TextMeshPro>().text = string.Format("{0:N0}", number);
        iTween.MoveTo(resourceCollectNumberText, iTween.Hash("x", resourceCollectNumberText.transform.position.x,
            "y", resourceCollectNumberText.transform.position.y + 50f, "time", 1.2f, "easetype", iTween.EaseType.linear,
            "oncomplete", "OnCollectNumberToDest",
            "oncompletetarget", this.gameObject));
    }

    /// <summary>
    /// At the end of the tween the number is hidden and moved to 30 units above the untrimmed
    /// sprite top at z -200.1; the next ShowCollectNumber starts from there.
    /// </summary>
    public void OnCollectNumberToDest()
    {
        resourceCollectNumberText.transform.position = new Vector3(transform.position.x, transform.position.y + m_Animator.Sprite.GetUntrimmedBounds().size.y + 30, -200.1f);
        resourceCollectNumberText.SetActive(false);
    }

    /// <summary>
    /// Reports only the collect icon, not the filled variant, and returns false when either icon
    /// was never created.
    /// </summary>
    public bool IsResourceIconActive()
    {
        if (m_ResourceIcon == null || m_ResourceFilledIcon == null)
        {
            return false;
        }

        return m_ResourceIcon.activeInHierarchy;
    }

    /// <summary>
    /// Spawns one particle now and count - 1 more at 0.05 s steps. count is log8(income)^2 / 1.5,
    /// truncated and clamped to 1..100. Income 4096 gives log8 = 4 and 16 / 1.5 = 10.67, so 10
    /// particles over 0.45 s; income 8 gives 0.67, which becomes 1.
    /// </summary>
    private void BeginShowResourceAnimation(int income)
    {
        if (income <= 0)
        {
            return;
        }

        int count = (int)(Mathf.Log(income, 8) * (Mathf.Log(income, 8) / 1.5f));
        if (count <= 0)
        {
            count = 1;
        }
        else if (count > 100)
        {
            count = 100;
        }

        ShowResourceAnimation(true);
        // The loop starts at 1 because the first particle was shown just above.
        for (int i = 1; i < count; i++)
        {
            float delay = i * 0.05f;
            Invoke("ShowResourceAnimation", delay);
        }
    }

    /// <summary>
    /// Gives Invoke, which passes no arguments, a target; delayed particles are marked as not
    /// first.
    /// </summary>
    private void ShowResourceAnimation()
    {
        ShowResourceAnimation(false);
    }

    /// <summary>
    /// One flying resource particle: Gold_PL for gold buildings and Soul_PL for soul buildings. It
    /// starts at half sprite height with -5 to 4 units of random offset and is aimed at the
    /// matching HUD icon.
    /// </summary>
    private void ShowResourceAnimation(bool first)
    {
        GameObject objRef = null;

        if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Gold)
        {
            objRef = Resources.Load("Prefabs/Effect/Gold_PL") as GameObject;
        }
        else if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_SP)
        {
            objRef = Resources.Load("Prefabs/Effect/Soul_PL") as GameObject;
        }

        GameObject effectGO = Instantiate(objRef) as GameObject;
        effectGO.transform.parent = transform;

        Vector3 shakePos = new Vector3(transform.position.x, transform.position.y + m_Animator.Sprite.GetBounds().size.y / 2, -52.0f);
        shakePos.x += UnityEngine.Random.Range(-5, 5);
        shakePos.y += UnityEngine.Random.Range(-5, 5);
        effectGO.transform.position = shakePos;

        ResourceIconAnimator ria = effectGO.GetComponent<ResourceIconAnimator>();
        if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Gold)
        {
            ria.Init(GUIHUD.instance.GetGoldIconTransform(), 800, true, ENUM_ResourceIconAnimateType.ENUM_ResourceIconAnimateType_1, GUIHUD.instance.ShowGoldIconEffect, true);
        }
        else if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_SP)
        {
            ria.Init(GUIHUD.instance.GetSoulIconTransform(), 800, true, ENUM_ResourceIconAnimateType.ENUM_ResourceIconAnimateType_1, GUIHUD.instance.ShowSPIconEffect, true);
        }

        // Only the first particle is flagged, and every particle carries the pre-harvest balance.
        ria.BoolAttrib = first;
        ria.IntAttrib = m_TempResourceCount;

        effectGO.SetActive(true);
    }

    /// <summary>
    /// Applies one combat hit to the combat copy of this building's hp. Area hits are halved by
    /// integer division, then scaled and truncated, and the result is clamped to the remaining hp:
    /// damage 125 as an area hit with scale 1.5 becomes 62, then 93. A call that finds hp already
    /// at or below 0 returns true at once. Every later return gives false, and destruction is
    /// handled through OnBeDestroy.
    /// </summary>
    public bool BeAttack(ENUM_AttackerType attackerType, int attackerGUID, int skillID, bool isAreaDamage, float damageScale)
    {
        bool isDestroyed = false;

        // A building with no combat data takes no damage and returns false.
        S_BuildingCombatData buildingCombatData = Project2App.instance.combatManager.GetBuildingCombatData(m_GUID);
        if (buildingCombatData == null)
        {
            return isDestroyed;
        }

        // This check also keeps OnBeDestroy from running again for a building that is already
        // down.
        if (buildingCombatData.hp <= 0)
        {
            return true;
        }

        S_Skill_Tmp skillTemplete = GameDataDB.SkillDB.GetData(skillID);
        if (skillTemplete == null)
        {
            Debug.LogError("skillTemplete == null");
            return false;
        }

        int attackValue = 0;
        bool isAttackerLand = false;
        // The land flags feed the two formulas: isAttackerLand follows this building's form type,
        // isDefenderLand the attacker's form type, and a player skill counts as land.
        if (m_BuildingTemplete.FormType == ENUM_FormType.ENUM_FormType_Ground)
        {
            isAttackerLand = true;
        }


        if (attackerType == ENUM_AttackerType.ENUM_AttackerType_Citizen)
        {
       
            // UsePveBarrackFlag switches whose role data the attacking citizen belongs to, from
            // the offense side to the defense side; the same flag picks whose CalDamage is used
            // below.
            if (!Project2App.instance.combatManager.UsePveBarrackFlag)
            {
                attackValue = Project2App.instance.combatManager.OffenseSideRoleData.CalFinalAttack_Citizen(attackerGUID, skillID,isAttackerLand);
            }
            else
            {
				attackValue = Project2App.instance.combatManager.DefenseSideRoleData.CalFinalAttack_Citizen(attackerGUID, skillID,isAttackerLand);
            }
        }
        else if (attackerType == ENUM_AttackerType.ENUM_AttackerType_Player)
        {

            // A player skill's attack is the skill's Effect_Power with no attacker bonuses.
            attackValue = skillTemplete.Effect_Power;
        }

        int defenseValue = 0;
        bool isDefenderLand = false;

        // check 攻擊對象地面or空中
        S_Citizen_Tmp attackerTemplete = null;
        if (attackerType == ENUM_AttackerType.ENUM_AttackerType_Citizen)
        {
            S_CitizenData attackerData = null;
            if (!Project2App.instance.combatManager.UsePveBarrackFlag)
            {
                attackerData = Project2App.instance.combatManager.OffenseSideRoleData.citizenData[attackerGUID];
            }
            else
            {
                attackerData = Project2App.instance.combatManager.DefenseSideRoleData.citizenData[attackerGUID];
            }

            if (attackerData == null)
            {
                Debug.Log("attackerData == null");
                return false;
            }

            attackerTemplete = GameDataDB.CitizenDB.GetData(attackerData.tmpID);
            if (attackerTemplete == null)
            {
                Debug.Log("attackerTemplete == null");
                return false;
            }

            if (attackerTemplete.FormType == ENUM_FormType.ENUM_FormType_Ground)
            {
                isDefenderLand = true;
            }
        }
        else if (attackerType == ENUM_AttackerType.ENUM_AttackerType_Player)
        {
            isDefenderLand = true;
        }

        // Defense is always computed from the defense side's data for this building.
        defenseValue = Project2App.instance.combatManager.DefenseSideRoleData.CalFinalDefense_Building(m_GUID, skillID,isDefenderLand);

        int damageValue = 0;
        if (!Project2App.instance.combatManager.UsePveBarrackFlag)
        {
            damageValue = Project2App.instance.combatManager.OffenseSideRoleData.CalDamage(attackValue, defenseValue);
        }
        else
        {
            damageValue = Project2App.instance.combatManager.DefenseSideRoleData.CalDamage(attackValue, defenseValue);
        }

        // Integer halving drops the fraction: 125 becomes 62.
        if (isAreaDamage)
        {
            damageValue /= 2;
        }

        damageValue = (int)(damageValue * damageScale);

        if (damageValue >= buildingCombatData.hp)
        {
            damageValue = buildingCombatData.hp;
        }

        buildingCombatData.hp -= damageValue;

        // Builds debug log text only; it does not affect the result.
        string str = string.Empty;
        if (attackerType == ENUM_AttackerType.ENUM_AttackerType_Citizen)
        {
            if (!isAreaDamage)
                str = "進攻方" + attackerGUID + attackerTemplete.VocName_CH + " 攻擊 ";
            else
                str = "進攻方" + attackerGUID + attackerTemplete.VocName_CH + " 範圍攻擊 ";
        }
        else if (attackerType == ENUM_AttackerType.ENUM_AttackerType_Player)
        {
            str = "進攻方 神力 範圍攻擊 ";
        }
        str += m_BuildingTemplete.Name_CH + ", 造成" + damageValue + "點傷害, 剩餘" + buildingCombatData.hp + "點血.";
        str += "\n使用: " + skillTemplete.Name_CH + ", 攻擊者最終攻擊力: " + attackValue + ", 受擊者最終防禦力: " + defenseValue;
        Debug.Log(str);

        // Under Attack Data Store
        if (UnderAtkData.ContainsKey(attackerGUID))
        {
            // Damage accumulates per attacker GUID. A new attacker is recorded only while fewer
            // than 50 are stored, so later newcomers go untracked while attackers already stored
            // keep accumulating.
            UnderAtkData[attackerGUID].totalDmg += damageValue;
        }
        else
        {
            // 限制資料長度，不然bin檔可能會暴增XD
            if (UnderAtkData.Count < 50)
            {
                S_UnderAttackData underAtkData = new S_UnderAttackData();
                underAtkData.attackType = attackerType;
                underAtkData.guid = attackerGUID;
                underAtkData.totalDmg = damageValue;

                UnderAtkData.Add(attackerGUID, underAtkData);
            }
        }

        // OnBeDestroy runs on the hit that brings hp to 0; later hits stop at the hp check near
        // the top.
        if (buildingCombatData.hp <= 0)
        {
            OnBeDestroy();
        }

        // update hp
        if (!guiHPBar.gameObject.activeInHierarchy)
        {
            guiHPBar.gameObject.SetActive(true);
        }

        // The bar shows remaining hp over template MaxHP, so 750 of 3000 shows 0.25, and at 0 it
        // is hidden again.
        guiHPBar.Value = (float)buildingCombatData.hp / (float)m_BuildingTemplete.Attr.MaxHP;

        if (guiHPBar.Value <= 0)
        {
            HideHPBar();
        }

        // 中擊特效
        if (skillTemplete.Effect_ResID != null)
        {
            // The skill's hit effect lands at the footprint centre with -10 to 9 units of random
            // offset and a tiny z step toward the camera, and is destroyed after 3 s.
            Vector3 effectPos = transform.position;
            effectPos.y += (int)(m_BuildingTemplete.SpaceY / 2f * 48);
            effectPos.x += Random.Range(-10, 10);
            effectPos.y += Random.Range(-10, 10);
            effectPos.z += -0.0001f;

            StringBuilder effectPath = new StringBuilder();
            effectPath.Append("Prefabs/Effect/");
            effectPath.Append(skillTemplete.Effect_ResID.ToString());

            UnityEngine.GameObject objRef = Resources.Load(effectPath.ToString()) as UnityEngine.GameObject;
            if (objRef == null)
            {
                Debug.LogError("擊中特效不存在: " + effectPath.ToString());
            }
            else
            {
                UnityEngine.GameObject effectGO = Instantiate(objRef) as UnityEngine.GameObject;
                effectGO.transform.position = effectPos;
                Destroy(effectGO, 3f);

                if (skillTemplete.Effect_Sound != null)
                {
                    SoundEffect.PlayOneShot(skillTemplete.Effect_Sound);
                }
            }
        }

        // 建築物受擊特效
        Vector3 beHitedpos = transform.position;
        // The generic hit effect is one of BuildingHit1 to BuildingHit3, since the int upper bound
        // of Random.Range is exclusive, spread by up to 5 units per footprint tile.
        beHitedpos.y += (int)(m_BuildingTemplete.SpaceY / 2f * 48);
        beHitedpos.x += Random.Range(-5 * m_BuildingTemplete.SpaceX, 5 * m_BuildingTemplete.SpaceX);
        beHitedpos.y += Random.Range(-5 * m_BuildingTemplete.SpaceY, 5 * m_BuildingTemplete.SpaceY);
        beHitedpos.z += -0.0001f;

        StringBuilder effectPath2 = new StringBuilder();
        effectPath2.Append("Prefabs/Effect/BuildingHit");
        effectPath2.Append(Random.Range(1, 4).ToString());

        UnityEngine.GameObject objRef2 = Resources.Load(effectPath2.ToString()) as UnityEngine.GameObject;
        if (objRef2 == null)
        {
            Debug.LogError("建築物受擊特效不存在: " + effectPath2.ToString());
        }
        else
        {
            UnityEngine.GameObject effectGO = Instantiate(objRef2) as UnityEngine.GameObject;
            effectGO.transform.position = beHitedpos;
            Destroy(effectGO, 3f);
        }

        return isDestroyed;
    }

    /// <summary>
    /// Runs the destruction payout when combat hp is at or below 0. It records a replay key unless
    /// replaying, moves the building's stored gold and soul points to the attacker's totals, marks
    /// the data Destroyed, notifies the combat manager and the one-shot callback, and plays effects
    /// and a camera shake. HideHPBar runs in every case, so a call with hp above 0 only hides the
    /// bar.
    /// </summary>
    public void OnBeDestroy()
    {
        S_BuildingCombatData buildingCombatData = Project2App.instance.combatManager.GetBuildingCombatData(m_GUID);
        if (buildingCombatData == null)
        {
            return;
        }

        if (buildingCombatData.hp <= 0)
        {
            int totalDmg = 0;
            foreach (var pair in UnderAtkData)
            {
                totalDmg += pair.Value.totalDmg;
            }

            // 重播影片時不記錄打掉建築物的事件
            if (!Project2App.instance.combatManager.IsReplayMode)
            {
                ReplayKeyData replayKeyData = new ReplayKeyData();
                // Replay time is measured from the combat's start time.
                replayKeyData.time = Time.time - Project2App.instance.combatManager.GetCombatData().combatStartTime;
                replayKeyData.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_DefenseBuildingDestroyed;
                replayKeyData.guid = m_GUID;
                Project2App.instance.combatManager.AddReplayKeyData(replayKeyData);
            }

            buildingCombatData.hp = 0;
            // The defender's data is marked Destroyed directly further down, without going through
            // ChangeState.
            S_BuildingData buildingData = Project2App.instance.combatManager.DefenseSideRoleData.buildingData[m_GUID];

            // The opponent's gold counter goes from resGold - goted before to resGold - goted
            // after: resGold 5000 with goted 1000 rising by 300 shows 4000, then 3700.
            if (buildingCombatData.resGold > 0)
            {
                int oldResGold = Project2App.instance.combatManager.GetCombatData().gotedGold;
                Project2App.instance.combatManager.AddGotedGold(buildingCombatData.resGold);
                int newResGold = Project2App.instance.combatManager.GetCombatData().gotedGold;
                GUIHUDFight.instance.UpdateOpponentGoldNumber(Project2App.instance.combatManager.GetCombatData().resGold - oldResGold, 
                    Project2App.instance.combatManager.GetCombatData().resGold - newResGold);
            }

            if (buildingCombatData.resSP > 0)
            {
                int oldResSP = Project2App.instance.combatManager.GetCombatData().gotedSP;
                Project2App.instance.combatManager.AddGotedSP(buildingCombatData.resSP);
                int newResSP = Project2App.instance.combatManager.GetCombatData().gotedSP;
                GUIHUDFight.instance.UpdateOpponentSPNumber(Project2App.instance.combatManager.GetCombatData().resSP - oldResSP, 
                    Project2App.instance.combatManager.GetCombatData().resSP - newResSP);
            }

            // Shows gold and soul together as one number; a building holding neither shows
            // nothing.
            ShowCollectNumber(buildingCombatData.resGold + buildingCombatData.resSP);

            buildingData.state = ENUM_BuildingState.ENUM_BuildingState_Destroyed;

            NotifyBuildingBeDestroy();

            // 箭塔燈光要暗掉才會毀壞，如果沒這段程式碼的話，箭塔會在瞬間直接毀壞
            if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Tower ||
                (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle && m_BuildingTemplete.Attr.Attack > 0))
            {
                // Towers and armed castles are set back to white, and their AIDefenseTower
                // component is removed, before the ruin animation is applied further down.
                m_Animator.Sprite.color = new Color(1f, 1f, 1f, 1f);

                Destroy(GetComponent<AIDefenseTower>());
            }

            // 建築物毀壞時的特效
            Vector3 destructionPos = transform.position;
            destructionPos.z += -0.0001f;

            // The effect name follows the footprint, so SpaceX 3 and SpaceY 3 load
            // Prefabs/Effect/BuildingDestruction3x3; a size with no prefab only logs an error.
            StringBuilder effectPath = new StringBuilder();
            effectPath.Append("Prefabs/Effect/BuildingDestruction");
            effectPath.Append(m_BuildingTemplete.SpaceX.ToString());
            effectPath.Append("x");
            effectPath.Append(m_BuildingTemplete.SpaceY.ToString());

            UnityEngine.GameObject objRef = Resources.Load(effectPath.ToString()) as UnityEngine.GameObject;
            if (objRef == null)
            {
                Debug.LogError("建築物毀壞特效不存在: " + effectPath.ToString());
            }
            else
            {
                UnityEngine.GameObject effectGO = Instantiate(objRef) as UnityEngine.GameObject;
                effectGO.transform.position = destructionPos;
                Destroy(effectGO, 3f);

                Project2App.PlaySoundEffectOneShotByGUID(20206);
            }

            // Castles, gold buildings and soul buildings get an extra spray effect at a random
            // point of the footprint.
            if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle ||
                m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Gold ||
                m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_SP)
            {
                Vector3 hittedPos = transform.position;
                hittedPos.y += (int)(m_BuildingTemplete.SpaceY / 2f * 48); // Base Center
                hittedPos.x += Random.Range(-5 * m_BuildingTemplete.SpaceX, 5 * m_BuildingTemplete.SpaceX);
                hittedPos.y += Random.Range(-5 * m_BuildingTemplete.SpaceY, 5 * m_BuildingTemplete.SpaceY);
                hittedPos.z += -0.0001f;

                StringBuilder hittedPath = new StringBuilder();

                // A castle uses both the 3x3 gold and the 3x3 soul effect whatever its footprint;
                // gold and soul buildings use the effect named after their own size.
                if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle)
                {
                    UnityEngine.GameObject objRefSingleGold = Resources.Load("Prefabs/Effect/BuildingHitGold3x3") as UnityEngine.GameObject;
                    UnityEngine.GameObject goldEffectGO = Instantiate(objRefSingleGold) as UnityEngine.GameObject;
                    goldEffectGO.transform.position = hittedPos;
                    Destroy(goldEffectGO, 3f);

                    UnityEngine.GameObject objRefSingleSP = Resources.Load("Prefabs/Effect/BuildingHitSoul3x3") as UnityEngine.GameObject;
                    UnityEngine.GameObject spEffectGO = Instantiate(objRefSingleSP) as UnityEngine.GameObject;
                    spEffectGO.transform.position = hittedPos;
                    Destroy(spEffectGO, 3f);
                }
                else
                {
                    switch (m_BuildingTemplete.Type)
                    {
                        case ENUM_UnitType.ENUM_UnitType_Gold:
                            hittedPath.Append("Prefabs/Effect/BuildingHitGold");
                            break;
                        case ENUM_UnitType.ENUM_UnitType_SP:
                            hittedPath.Append("Prefabs/Effect/BuildingHitSoul");
                            break;
                    }

                    hittedPath.Append(m_BuildingTemplete.SpaceX.ToString());
                    hittedPath.Append("x");
                    hittedPath.Append(m_BuildingTemplete.SpaceY.ToString());

                    UnityEngine.GameObject objRefSingle = Resources.Load(hittedPath.ToString()) as UnityEngine.GameObject;
                    if (objRefSingle == null)
                    {
                        Debug.LogError("建築物受擊特效不存在: " + hittedPath.ToString());
                    }
                    else
                    {
                        UnityEngine.GameObject effectGO = Instantiate(objRefSingle) as UnityEngine.GameObject;
                        effectGO.transform.position = hittedPos;
                        Destroy(effectGO, 3f);
                    }
                }
            }

            SetDestroyedAppearance();

            if (m_TargetingIndicator.activeInHierarchy)
            {
                HideTargetingIndicator();
            }

            // 畫面震動
            iTween.Stop(Camera.main.gameObject);
            // Any running iTween on the camera is stopped before the 0.5 s shake of 10 units per
            // axis starts.
            iTween.ShakePosition(Camera.main.gameObject, iTween.Hash("amount", new Vector3(10, 10, 10), "time", 0.5f));
        }

        HideHPBar();
    }

    /// <summary>
    /// Destroys the building outright by setting combat hp to 0 and running OnBeDestroy. A building
    /// already at 0 or without combat data is left alone, so the payout is not repeated.
    /// </summary>
    public void Kill()
    {
        S_BuildingCombatData buildingCombatData = Project2App.instance.combatManager.GetBuildingCombatData(m_GUID);
        if (buildingCombatData == null)
        {
            return;
        }

        if (buildingCombatData.hp <= 0)
        {
            return;
        }

        buildingCombatData.hp = 0;

        OnBeDestroy();
    }

    private void HideHPBar()
    {
        guiHPBar.gameObject.SetActive(false);
    }

    /// <summary>
    /// Called once when this building is destroyed in combat (the tutorials set it).
    /// </summary>
    public Action OnBeDestroyCallBack;

    /// <summary>
    /// The callback is cleared before it is invoked, so it runs at most once and may register a new
    /// callback from inside itself.
    /// </summary>
    private void NotifyBuildingBeDestroy()
    {
        Project2App.instance.combatManager.OnBuildingBeDestroy(m_GUID);
        if (OnBeDestroyCallBack != null)
        {
            Action callBack = OnBeDestroyCallBack;
            OnBeDestroyCallBack = null;
            callBack();
        }
    }

    /// <summary>
    /// Plays the skill's touch effect at the footprint centre, just in front of the located tile's
    /// first layer in z. With no Touch_ResID there is no effect, and the sound plays only when the
    /// prefab loads.
    /// </summary>
    public void PlayTouchEffect(int skillID)
    {
        S_Skill_Tmp skillTemplete = GameDataDB.SkillDB.GetData(skillID);
        if (skillTemplete == null)
        {
            Debug.LogError("skillTemplete == null");
            return;
        }

        if (skillTemplete.Touch_ResID != null)
        {
            Vector3 triggerPos = m_LocatedTile.transform.position;
            triggerPos.y += (int)(m_BuildingTemplete.SpaceY / 2f * 48);
            triggerPos.z = m_LocatedTile.GetLayer1().transform.position.z - 0.001f;

            StringBuilder effectPath = new StringBuilder();
            effectPath.Append("Prefabs/Effect/");
            effectPath.Append(skillTemplete.Touch_ResID.ToString());

            GameObject objRef = Resources.Load(effectPath.ToString()) as GameObject;
            if (objRef == null)
            {
                Debug.LogError("觸發特效不存在: " + effectPath.ToString());
            }
            else
            {
                UnityEngine.GameObject effectGO = Instantiate(objRef) as GameObject;
                effectGO.transform.position = triggerPos;
                Destroy(effectGO, 3f);

                if (skillTemplete.Touch_Sound != null)
                {
                    SoundEffect.PlayOneShot(skillTemplete.Touch_Sound);
                }
            }
        }
    }

    /// <summary>
    /// Footprint centre: half of SpaceY tiles of 48 units above the pivot, so SpaceY 3 adds 72.
    /// </summary>
    public Vector3 GetBuildingCenterPosition()
    {
        Vector3 pos = transform.position;
        pos.y += m_BuildingTemplete.SpaceY / 2f * 48;

        return pos;
    }

    /// <summary>
    /// Finishes construction or an upgrade. A non-decoration goes to Normal, CheckRoadConnect may
    /// then set Disable at once, a still-Normal business building gets fresh business data, and the
    /// worker is released. A decoration only has its state fields set, which bypasses ChangeState's
    /// side effects. Afterwards the menu is refreshed, GUID 0 triggers the castle hook, the
    /// scaffold is removed, and the completion effect and tutorial checks run.
    /// </summary>
    public virtual void BuildingComplete()
    {
        if (m_BuildingTemplete.Type != ENUM_UnitType.ENUM_UnitType_Deco)
        {
            ChangeState(ENUM_BuildingState.ENUM_BuildingState_Normal);

            if (Project2App.instance.mapManager.RoadEditMode)
            {
                // In road edit mode the map manager's copy of the data is updated as well.
                Project2App.instance.mapManager.GetBuildingDataCopy(m_GUID).state = ENUM_BuildingState.ENUM_BuildingState_Normal;
            }

            // 資料才可以知道有沒有被disable 蓋完立刻被鎖住
            CheckRoadConnect();

            if (m_State == ENUM_BuildingState.ENUM_BuildingState_Normal && C_RoleDataEx.IsBizBuildingUnit(m_BuildingTemplete.Type))
            {
                Project2App.instance.roleSystem.GetRoleData().ResetBizData(m_GUID);
            }

            // Leave and produce a new worker
            Project2App.instance.roleSystem.SetTemp_leftWorkerCount(true);
            if (Project2App.instance.mapManager.AgentManager != null)
            {
                Project2App.instance.mapManager.AgentManager.WorkerFinishWorking(this);
            }
        }
        else
        {
            // 場景裝飾無需蓋建築，直接更改資料
            m_State = ENUM_BuildingState.ENUM_BuildingState_Normal;
            Project2App.instance.roleSystem.GetRoleData().buildingData[m_GUID].state = ENUM_BuildingState.ENUM_BuildingState_Normal;
        }

        if (GUIHUD.instance.IsBuildingMenuOpen() && Singleton<GUIBuilding>.instance.m_UnitGUID == m_GUID)
        {
            GUIHUD.instance.OpenBuildingMenu(m_GUID);
        }

        // Only GUID 0 calls the map's OnCastleUpgradeComplete.
        if (m_GUID == 0) // 主城剛好升級完成
        {
            Project2App.instance.mapManager.OnCastleUpgradeComplete();
        }

        RemoveConstructionGraphics();

        ShowBuildUpgradeCompleteEffect();

        if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle)
        {
            Singleton<GUIUserGuide>.instance.PlayByTypeAndCondition(ENUM_UserGuideType.BuildingCompleted, m_BuildingTemplete.GetGUID());
        }

        // 互動教學
        CheckShowToturialGraphics();

        //-------------檢查新手教學的NEXT THIRD-------------
        int nowGuid = Singleton<GUIUserGuide>.instance.GetNowGuideID();
        // When the current guide step is one of these two IDs, the guide moves to its next step,
        // closes, and shows its base GUI again.
        if (nowGuid == 356 || nowGuid == 357)
        {
            Singleton<GUIUserGuide>.instance.UpdateNextTypeCheckFlagGuideGUID();
            Singleton<GUIUserGuide>.instance.InitNextGuideID();
            Singleton<GUIUserGuide>.instance.Close();
            Singleton<GUIUserGuide>.instance.m_BaseGUI.gameObject.SetActive(true);
        }
    }

    public virtual void BuildCancel()
    {
        Project2App.instance.mapManager.BuildingCancel(m_GUID);
    }

    /// <summary>
    /// Starts the repair only when the HP bar exists and is hidden, which keeps MapRebuildingCount
    /// from counting one building twice. The bar fills from 0 to 1 and its highlight fades from
    /// magenta to white over the duration, then EndRebuilding runs.
    /// </summary>
    public void StartRebuilding()
    {
        if (guiHPBar != null && !guiHPBar.gameObject.activeInHierarchy)
        {
            // Duration is sqrt(MaxHP / 5000) * 6.5 + 1.5, clamped to 2..8 s: MaxHP 1250 gives 4.75
            // s, 5000 gives 8 s, and 20000 gives 14.5, which clamps to 8.
            float time = Mathf.Pow(m_BuildingTemplete.Attr.MaxHP / 5000f, 0.5f) * 6.5f + 1.5f;

            time = Mathf.Clamp(time, 2f, 8f);

            guiHPBar.gameObject.SetActive(true);
            guiHPBar.Value = 0;
            // DOTween drives guiHPBar.Value through the getter and setter linearly, and OnComplete
            // calls EndRebuilding once the bar is full.
            DOTween.To(() => guiHPBar.Value, x => guiHPBar.Value = x, 1f, time).SetEase(Ease.Linear).OnComplete(EndRebuilding);

            tk2dClippedSprite ctk = guiHPBar.transform.Find("Background/ProgressBarHighlight").gameObject.GetComponent<tk2dClippedSprite>();
            ctk.color = new Color(1, 0, 1);
            DOTween.To(() => ctk.color, x => ctk.color = x, new Color(1, 1, 1), time).SetEase(Ease.Linear);

            // Each started repair adds one, and EndRebuilding subtracts one.
            Project2App.instance.mapManager.IsMapRebuilding = true;
            Project2App.instance.mapManager.MapRebuildingCount++;
        }
    }
    /// <summary>
    /// Completes one repair, in Manage mode only. It restores hp to MaxHP, brings back the normal
    /// sprite, resumes rotation for a tower whose MoveSpeed is 1, and lets ChangeState reapply the
    /// stored state. The last repair to finish resets the counter and flag, calls
    /// JsonSlot_Farm.BuildingRepair once for the whole batch, and refreshes GUIBuildNew if it is
    /// open.
    /// </summary>
    private void EndRebuilding()
    {
        S_BuildingData buildingData = null;
       
        if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
        {
            buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[m_GUID];
        }


        if (buildingData == null)
        {
            return;
        }

        buildingData.hp = m_BuildingTemplete.Attr.MaxHP;

        guiHPBar.gameObject.SetActive(false);

        SetNormalAppearance();

        if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Tower && m_BuildingTemplete.Attr.MoveSpeed == 1f)
        {
            UnitTower tower = (UnitTower)this;
            tower.ContinueRotate();
        }

        // Runs after hp is restored, so the Manage-mode rule for 0 hp no longer forces Destroyed.
        ChangeState(buildingData.state);

        // The counter is clamped at 0 when it drops to or below it, and only then is the
        // rebuilding flag cleared.
        Project2App.instance.mapManager.MapRebuildingCount--;
        if (Project2App.instance.mapManager.MapRebuildingCount <= 0)
        {
            Project2App.instance.mapManager.MapRebuildingCount = 0;
            Project2App.instance.mapManager.IsMapRebuilding = false;

            JsonSlot_Farm.BuildingRepair();

            if (Singleton<GUIBuildNew>.m_IsAwake && Singleton<GUIBuildNew>.instance.gameObject.activeInHierarchy)
            {
                Singleton<GUIBuildNew>.instance.RefreshSlotAll();
            }
        }
    }

    /// <summary>
    /// Checks everything except cost and workers, in order: data present, not building or
    /// upgrading, template present, type upgradable, level below min(MaxLevel, 20), a next-level
    /// template that is a building type, and its EnableLv not above the castle level. The first
    /// failing check returns false and shows its message only when showMessage is true.
    /// </summary>
    public bool CanUpgradeNotCheckResources(bool showMessage)
    {
        S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[m_GUID];
        if (buildingData == null)
        {
            if (showMessage)
            {
                Singleton<GUIMessageBox>.instance.Show("無法取得建築物資料", "JSONPG_CtoS_BuildingUpgrade Failed!", ENUM_MessageBoxType.OK);
            }

            return false;
        }

        if (buildingData.state == ENUM_BuildingState.ENUM_BuildingState_Build || buildingData.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
        {
            if (showMessage)
            {
                Singleton<GUIMessageBox>.instance.Show("建造中不可升級", "JSONPG_CtoS_BuildingUpgrade Failed!", ENUM_MessageBoxType.OK);
            }

            return false;
        }

        S_Unit_Tmp unitTemplate = GameDataDB.UnitDB.GetData(buildingData.tmpID);
        if (unitTemplate == null)
        {
            if (showMessage)
            {
                Singleton<GUIMessageBox>.instance.Show("無法取得場景單位樣版", "JSONPG_CtoS_BuildingUpgrade Failed!", ENUM_MessageBoxType.OK);
            }

            return false;
        }

        if (!C_RoleDataEx.IsCanUpgradeUnit(unitTemplate.Type))
        {
            if (showMessage)
            {
                Singleton<GUIMessageBox>.instance.Show("不可升級", "JSONPG_CtoS_BuildingUpgrade Failed!", ENUM_MessageBoxType.OK);
            }

            return false;
        }

        // With MaxLevel 25 the cap is 20; with MaxLevel 12 it is 12.
        int maxLv = Math.Min(unitTemplate.MaxLevel, 20); // 等級上限為20
        if (Project2App.instance.roleSystem.GetRoleData().GetBuildingLv(buildingData) >= maxLv)
        {
            if (showMessage)
            {
                Singleton<GUIMessageBox>.instance.Show("等級已達上限", "JSONPG_CtoS_BuildingUpgrade Failed!", ENUM_MessageBoxType.OK);
            }

            return false;
        }

        // The next level's template is expected at the next consecutive template ID.
        S_Unit_Tmp upgradeTemplate = GameDataDB.UnitDB.GetData(buildingData.tmpID + 1);
        if (upgradeTemplate == null)
        {
            if (showMessage)
            {
                Singleton<GUIMessageBox>.instance.Show("無法取得升級後場景單位樣版", "JSONPG_CtoS_BuildingUpgrade Failed!", ENUM_MessageBoxType.OK);
            }

            return false;
        }

        if (!C_RoleDataEx.IsBuildingUnit(upgradeTemplate.Type))
        {
            if (showMessage)
            {
                Singleton<GUIMessageBox>.instance.Show("新樣版類型錯誤", "JSONPG_CtoS_BuildingUpgrade Failed!", ENUM_MessageBoxType.OK);
            }

            return false;
        }

        // The upgraded level may not require a castle level higher than the player's current one.
        if (upgradeTemplate.EnableLv > Project2App.instance.roleSystem.GetRoleData().GetCastleLv())
        {
            if (showMessage)
            {
                Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(147), GameDataDB.StrID(111), ENUM_MessageBoxType.OK);
            }

            return false;
        }

        return true;
    }

    /// <summary>
    /// Checks only what the upgrade costs: gold of at least the next template's Cost and at least
    /// one free worker. It does not repeat the state or level checks of
    /// CanUpgradeNotCheckResources.
    /// </summary>
    public bool CanUpgradeCheckResources(bool showMessage)
    {
        S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[m_GUID];
        if (buildingData == null)
        {
            if (showMessage)
            {
                Singleton<GUIMessageBox>.instance.Show("無法取得建築物資料", "JSONPG_CtoS_BuildingUpgrade Failed!", ENUM_MessageBoxType.OK);
            }

            return false;
        }

        S_Unit_Tmp upgradeTemplate = GameDataDB.UnitDB.GetData(buildingData.tmpID + 1);
        if (upgradeTemplate == null)
        {
            if (showMessage)
            {
                Singleton<GUIMessageBox>.instance.Show("無法取得升級後場景單位樣版", "JSONPG_CtoS_BuildingUpgrade Failed!", ENUM_MessageBoxType.OK);
            }

            return false;
        }

        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold < upgradeTemplate.Cost)
        {
            if (showMessage)
            {
                Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(140), GameDataDB.StrID(111), ENUM_MessageBoxType.OK);
            }

            return false;
        }

        if (Project2App.instance.roleSystem.GetRoleData().tempRoleData.leftWorkerCount <= 0)
        {
            if (showMessage)
            {
                Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(145), GameDataDB.StrID(111), ENUM_MessageBoxType.OK);
            }

            return false;
        }

        return true;
    }

    /// <summary>
    /// Extra check for function buildings: a Temple cannot upgrade while any god power is upgrading
    /// or being created. Every other type passes once the data and template are found and it is not
    /// building or upgrading.
    /// </summary>
    public bool CanFunctionBuildingUpgrade(bool showMessage)
    {
        S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[m_GUID];
        if (buildingData == null)
        {
            if (showMessage)
            {
                Singleton<GUIMessageBox>.instance.Show("無法取得建築物資料", "JSONPG_CtoS_BuildingUpgrade Failed!", ENUM_MessageBoxType.OK);
            }

            return false;
        }

        if (buildingData.state == ENUM_BuildingState.ENUM_BuildingState_Build || buildingData.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
        {
            if (showMessage)
            {
                Singleton<GUIMessageBox>.instance.Show("建造中不可升級", "JSONPG_CtoS_BuildingUpgrade Failed!", ENUM_MessageBoxType.OK);
            }

            return false;
        }

        S_Unit_Tmp unitTemplate = GameDataDB.UnitDB.GetData(buildingData.tmpID);
        if (unitTemplate == null)
        {
            if (showMessage)
            {
                Singleton<GUIMessageBox>.instance.Show("無法取得場景單位樣版", "JSONPG_CtoS_BuildingUpgrade Failed!", ENUM_MessageBoxType.OK);
            }

            return false;
        }

        switch (unitTemplate.Type)
        {
            case ENUM_UnitType.ENUM_UnitType_Temple:
                if (Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerUpgrading() ||
                    Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerCreating())
                {
                    if (showMessage)
                    {
                        Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(148), GameDataDB.StrID(111), ENUM_MessageBoxType.OK);
                    }

                    return false;
                }
                break;
        }

        return true;
    }

    /// <summary>
    /// Starts a timed upgrade. BusinessHarvest runs first, while m_BuildingTemplete still holds the
    /// current level's production values. After JsonSlot_Farm.BuildingUpgrade the template is
    /// reloaded from the data's tmpID and one worker is taken and sent to the building. The
    /// countdown is then reset from createTime and the new BuildTime, and the state becomes
    /// Upgrade.
    /// </summary>
    public virtual void Upgrade()
    {
        BusinessHarvest();

        JsonSlot_Farm.BuildingUpgrade(m_GUID);

        S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[m_GUID];
        if (buildingData == null)
        {
            Debug.LogError("buildingData == null!!");
            return;
        }

        m_BuildingTemplete = GameDataDB.UnitDB.GetData(buildingData.tmpID);
        if (m_BuildingTemplete == null)
        {
            Debug.LogError("buildingTemplete == null!!");
            return;
        }

        // Release Worker 1
        Project2App.instance.roleSystem.SetTemp_leftWorkerCount(false);
        Project2App.instance.mapManager.AgentManager.SendWorkerToWorking(this, true);

        // The countdown uses the data's createTime and the new level's BuildTime.
        m_BuildTime = buildingData.createTime;
        m_RequiredTime = new TimeSpan(0, 0, m_BuildingTemplete.BuildTime);

        if (Project2App.instance.mapManager.AgentManager != null)
        {
            Project2App.instance.mapManager.AgentManager.NotifyShoppingTargetUpdate(buildingData.guid);
        }

        ChangeState(ENUM_BuildingState.ENUM_BuildingState_Upgrade);
    }

    /// <summary>
    /// Upgrades at once, with no build phase. DataUpdateForUpgrade raises tmpID and marks the data
    /// Upgrade, and the following assignment copies m_State back over it, so the building keeps its
    /// current state. A Normal business building then gets fresh business data, build attributes
    /// are recalculated, the sprite switches to the new level's, and the completion effect plays.
    /// </summary>
    public virtual void LightingUpgrade()
    {
        BusinessHarvest();
        DataUpdateForUpgrade();

        S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[m_GUID];
        if (buildingData == null)
        {
            Debug.LogError("buildingData == null!!");
            return;
        }

        buildingData.state = m_State;

        m_BuildingTemplete = GameDataDB.UnitDB.GetData(buildingData.tmpID);
        if (m_BuildingTemplete == null)
        {
            Debug.LogError("buildingTemplete == null!!");
            return;
        }

        // The new level starts whole, as in UpgradeComplete.
        buildingData.hp = m_BuildingTemplete.Attr.MaxHP;

        if (m_State == ENUM_BuildingState.ENUM_BuildingState_Normal && C_RoleDataEx.IsBizBuildingUnit(m_BuildingTemplete.Type))
        {
            Project2App.instance.roleSystem.GetRoleData().ResetBizData(m_GUID);
        }

        if (GUIHUD.instance.IsBuildingMenuOpen() && Singleton<GUIBuilding>.instance.m_UnitGUID == m_GUID)
        {
            GUIHUD.instance.OpenBuildingMenu(m_GUID);
        }

        // 主城剛好升級完成
        if (m_GUID == 0)
        {
            Project2App.instance.mapManager.OnCastleUpgradeComplete();
        }

        Project2App.instance.roleSystem.m_PlayerRoleData.SetBuildAttr(buildingData.guid);

        // Set New Sprite Here.
        // 這邊先直接換新的sprite，並停止目前的動畫
        if (m_BuildingTemplete.UnitResID != null)
        {
            if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Deco)
            {
                SpriteHelper.SetDecorationSpriteAnimator(m_Animator, m_BuildingTemplete.UnitResID);
            }
            else
            {
                SpriteHelper.SetBuildingSpriteAnimator(m_Animator, m_BuildingTemplete.UnitResID);
                m_Animator.Stop();
            }
        }
        else
        {
            Debug.LogWarning("Building UnitResID == null, BuildingTemplete GUID: " + buildingData.tmpID);
        }

        ShowBuildUpgradeCompleteEffect();

        if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle)
        {
            Singleton<GUIUserGuide>.instance.PlayByTypeAndCondition(ENUM_UserGuideType.BuildingCompleted, m_BuildingTemplete.GetGUID());
        }

        CheckShowToturialGraphics();
    }

    /// <summary>
    /// Moves the stored data to the next level: tmpID + 1, createTime set to server time, state
    /// Upgrade, and business start time set to 1970-01-01, which BusinessHarvest and
    /// UpdateStateInfoPanel read as no production running. A missing data entry shows a message box
    /// and changes nothing.
    /// </summary>
    public void DataUpdateForUpgrade()
    {
        S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[m_GUID];
        if (buildingData == null)
        {
            Singleton<GUIMessageBox>.instance.Show("無法取得建築物資料", "JSONPG_CtoS_BuildingUpgrade Failed!", ENUM_MessageBoxType.OK);
            return;
        }

        buildingData.tmpID += 1;
        buildingData.createTime = DateTime.UtcNow + Project2App.instance.CorrectionTime;
        buildingData.state = ENUM_BuildingState.ENUM_BuildingState_Upgrade;
        buildingData.business.startTime = new DateTime(1970, 1, 1);
    }

    /// <summary>
    /// Runs BuildingComplete first, then sets hp to the new level's MaxHP, refreshes the free
    /// summon count for a SummonTower, recalculates build attributes and swaps the sprite. The hp
    /// comes from a template fetched here, while the sprite uses m_BuildingTemplete as Upgrade set
    /// it.
    /// </summary>
    public virtual void UpgradeComplete()
    {
        BuildingComplete();

        S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[m_GUID];
        if (buildingData == null)
        {
            Debug.LogError("buildingData == null!!");
            return;
        }

        S_Unit_Tmp buildingTemplate = GameDataDB.UnitDB.GetData(buildingData.tmpID);
        if (buildingTemplate == null)
        {
            Debug.LogError("pUnitTemplate == null!!");
            return;
        }

        // The new level starts whole, as an upgrade finished offline does.
        buildingData.hp = buildingTemplate.Attr.MaxHP;

        //---------------HARD CODE------------
        if (buildingTemplate.Type == ENUM_UnitType.ENUM_UnitType_SummonTower)
        {
            // 召喚之塔等級升級後若前往招募介面則需更新狀態才能正常顯示免費次數
            Project2App.instance.roleSystem.UpdateRoleGachaLv_SP(Project2App.instance.roleSystem.GetRoleData().roleDBID, 1);

            // The summon window is refreshed only when it is awake, active and its soul list is
            // visible; slot GUID 100 is then selected.
            if (Singleton<GUISummon>.m_IsAwake && Singleton<GUISummon>.instance.gameObject.activeInHierarchy)
            {
                if (Singleton<GUISummon>.instance.m_SoulDynamicListController.m_ScrollableArea.gameObject.activeInHierarchy)
                {
                    Singleton<GUISummon>.instance.ForceOnTagToggle();
                    Singleton<GUISummon>.instance.SetSelectSlotIDByGUID(100);
                }
            }
        }

        // 配點
        Project2App.instance.roleSystem.m_PlayerRoleData.SetBuildAttr(buildingData.guid);

        // Set New Sprite Here.
        if (m_BuildingTemplete.UnitResID != null)
        {
            if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Deco)
            {
                SpriteHelper.SetDecorationSpriteAnimator(m_Animator, m_BuildingTemplete.UnitResID);
            }
            else
            {
                SpriteHelper.SetBuildingSpriteAnimator(m_Animator, m_BuildingTemplete.UnitResID);
            }
        }
        else
        {
            Debug.LogWarning("Building UnitResID == null, BuildingTemplete GUID: " + buildingData.tmpID);
        }
    }

    /// <summary>
    /// Cancels a timed upgrade through JsonSlot_Farm, reloads the template from the data and
    /// returns to Normal. It then re-runs the road check, which may set Disable, gives the worker
    /// back and removes the scaffold.
    /// </summary>
    public virtual void UpgradeCancel()
    {
        JsonSlot_Farm.BuildingUpgradeCancel(m_GUID);

        S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[m_GUID];
        if (buildingData == null)
        {
            Debug.LogError("buildingData == null!!");
            return;
        }

        m_BuildingTemplete = GameDataDB.UnitDB.GetData(buildingData.tmpID);
        if (m_BuildingTemplete == null)
        {
            Debug.LogError("buildingTemplete == null!!");
            return;
        }

        ChangeState(ENUM_BuildingState.ENUM_BuildingState_Normal);
        // The road check runs after the Normal state is set, so a building without a road ends up
        // Disable.
        CheckRoadConnect();
        Project2App.instance.roleSystem.SetTemp_leftWorkerCount(true);

        // 取消工作
        Project2App.instance.mapManager.AgentManager.WorkerFinishWorking(this);

        if (GUIHUD.instance.IsBuildingMenuOpen() && Singleton<GUIBuilding>.instance.m_UnitGUID == m_GUID)
        {
            GUIHUD.instance.OpenBuildingMenu(m_GUID);
        }

        RemoveConstructionGraphics();
    }

    /// <summary>
    /// Plays the completion effect named after the footprint, such as BuildingComplete2x2, and
    /// keeps it for 6.2 s. It also sends BuildExp particles to the player level icon, shows the
    /// experience panel and hides the state panels until the next refresh.
    /// </summary>
    public void ShowBuildUpgradeCompleteEffect()
    {
        Vector3 effectPos = transform.position;
        effectPos.z += -51f;

        StringBuilder effectPath = new StringBuilder();
        effectPath.Append("Prefabs/Effect/BuildingComplete");
        effectPath.Append(m_BuildingTemplete.SpaceX.ToString());
        effectPath.Append("x");
        effectPath.Append(m_BuildingTemplete.SpaceY.ToString());

        UnityEngine.GameObject objRef = Resources.Load(effectPath.ToString()) as UnityEngine.GameObject;
        if (objRef == null)
        {
            Debug.LogError("建造/升級完成特效不存在: " + effectPath.ToString());
        }
        else
        {
            UnityEngine.GameObject effectGO = Instantiate(objRef) as UnityEngine.GameObject;
            effectGO.transform.position = effectPos;
            Destroy(effectGO, 6.2f); // 長度6.17s
        }

        // The completion sound is skipped while the FightState game state is current.
        if (Project2App.instance.GetCurrentGameState().name != "FightState")
        {
            Project2App.PlaySoundEffectOneShotByGUID(20100);
        }

        BeginShowGameExpAnimation(m_BuildingTemplete.BuildExp);

        GUIHUD.instance.ShowPlayerExpPanel();

        CloseStateInfoPanel();

        //施工完成直接出編輯
        if (Project2App.instance.mapManager.RoadEditMode)
        {
            GUIHUD.instance.FadeInPlayerDataPanel();
        }
    }

    /// <summary>
    /// count is log1.5(income)^2 / 10, truncated and clamped to 1..100; particles start after 0.5 s
    /// and follow every 0.06 s. BuildExp 100 gives log1.5 ≈ 11.36 and 129 / 10 = 12.9, so 12
    /// particles from 0.5 s to 1.16 s.
    /// </summary>
    private void BeginShowGameExpAnimation(int income)
    {
        if (income <= 0)
        {
            return;
        }

        int count = 0;
        count = (int)(Mathf.Log(income, 1.5f) * (Mathf.Log(income, 1.5f) / 10));

        if (count <= 0)
        {
            count = 1;
        }
        else if (count > 100)
        {
            count = 100;
        }

        for (int i = 0; i < count; i++)
        {
            // 每個間隔0.06秒，再加0.5秒
            float delay = i * 0.06f + 0.5f;

            Invoke("ShowGameExpAnimation", delay);
        }
    }

    /// <summary>
    /// Each particle starts near the building's mid-height with -5 to 4 units of random offset,
    /// flies toward the player level icon, and passes ShowGameExpEffect as its callback.
    /// </summary>
    private void ShowGameExpAnimation()
    {
        UnityEngine.GameObject objRef = Resources.Load("Prefabs/Effect/BuildingPoint") as UnityEngine.GameObject;

        UnityEngine.GameObject effectGO = Instantiate(objRef) as UnityEngine.GameObject;
        effectGO.transform.parent = transform;

        Vector3 burstPos = new Vector3(transform.position.x, transform.position.y + m_Animator.Sprite.GetBounds().size.y / 2, this.transform.position.z + -51.0f);
        burstPos.x += UnityEngine.Random.Range(-5, 5);
        burstPos.y += UnityEngine.Random.Range(-5, 5);
        effectGO.transform.position = burstPos;

        ResourceIconAnimator ria = effectGO.GetComponent<ResourceIconAnimator>();
        ria.Init(GUIHUD.instance.m_PlayerLevelIcon.transform, 600, true, ENUM_ResourceIconAnimateType.ENUM_ResourceIconAnimateType_1, GUIHUD.instance.ShowGameExpEffect, true);

        effectGO.SetActive(true);
    }

    /// <summary>
    /// Completion path without ChangeState, scaffold removal or effects. It resets business data
    /// for a Normal business building, frees a worker, runs the castle hook for GUID 0, the castle
    /// guide, the tutorial marker check and the guide-advance check, and updates the free summon
    /// count for a SummonTower.
    /// </summary>
    public void StorageBuildingComplete()
    {
        if (m_State == ENUM_BuildingState.ENUM_BuildingState_Normal && C_RoleDataEx.IsBizBuildingUnit(m_BuildingTemplete.Type))
        {
            Project2App.instance.roleSystem.GetRoleData().ResetBizData(m_GUID);
        }

        // Release worker 2
        Project2App.instance.roleSystem.SetTemp_leftWorkerCount(true);

        // 主城剛好升級完成
        if (m_GUID == 0)
        {
            Project2App.instance.mapManager.OnCastleUpgradeComplete();
        }

        if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle)
        {
            Singleton<GUIUserGuide>.instance.PlayByTypeAndCondition(ENUM_UserGuideType.BuildingCompleted, m_BuildingTemplete.GetGUID());
        }

        //-------------檢查新手教學的NEXT THIRD-------------
        CheckShowToturialGraphics();

        int nowGuid = Singleton<GUIUserGuide>.instance.GetNowGuideID();
        if (nowGuid == 356 || nowGuid == 357)
        {
            Singleton<GUIUserGuide>.instance.UpdateNextTypeCheckFlagGuideGUID();
            Singleton<GUIUserGuide>.instance.InitNextGuideID();
            Singleton<GUIUserGuide>.instance.Close();
            Singleton<GUIUserGuide>.instance.m_BaseGUI.gameObject.SetActive(true);
        }

        // 如果是召喚之塔 要更新一次免費gacha次數 -> 在建蓋時就要讓玩家可以免費gacha
        if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_SummonTower)
        {
            Project2App.instance.roleSystem.UpdateRoleGachaLv_SP(Project2App.instance.roleSystem.GetRoleData().roleDBID, 1);
        }
    }

    // 生產式結算行為
    public void BusinessHarvest()
    {
        // Pays out what a business building produced since its start time, in Manage mode only.
        // Elapsed whole minutes are capped at ProductMax. The rate is ProductPrice scaled by
        // worker efficiency and the teleport location bonus: with ProductPrice 10 and workers
        // adding 200 and 300, coverage is 1500 and the rate 15 per minute; a 20% bonus makes 18,
        // and 30 minutes yield 540. Anything above the storage cap is withheld, and the start time
        // is moved back so those minutes stay for the next harvest.
        S_BuildingData buildingData = null;
        if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
        {
            buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[m_GUID];
        }


        if (buildingData == null)
        {
            return;
        }

        // 如果不是生產式建築
        if (!C_RoleDataEx.IsBizBuildingUnit(m_BuildingTemplete.Type))
        {
            return;
        }

        // 如果ResidentFlag不存在(沒有工人)
        if (buildingData.business.startTime <= new DateTime(1970, 1, 1))
        {
            return;
        }

        // 傳送點資料
        S_BuildingData teleport = Project2App.instance.roleSystem.GetRoleData().GetBuildingData_Teleport();
        if (teleport == null)
        {
            return;
        }

        // 後期處理的Data
        S_TempBuildingData tempBuildingData = null;

        Project2App.instance.roleSystem.GetRoleData().tempBuildingData.TryGetValue(buildingData.guid, out tempBuildingData);
        if (tempBuildingData == null)
        {
            return;
        }

        // 現在時間在beginTime之前 = 時間異常
        DateTime serverUtcTime = DateTime.UtcNow + Project2App.instance.CorrectionTime;
        if (serverUtcTime <= buildingData.business.startTime)
        {
            return;
        }

        // 讀取時間差                可能不只1分鐘
        TimeSpan timeSpan = serverUtcTime - buildingData.business.startTime;
        // nowSeconds receives whole elapsed minutes here: 150 s gives 2, and anything under 60 s
        // gives 0, which returns below.
        int nowSeconds = (int)(timeSpan.TotalSeconds / 60);

        // 不可超過最大採集上限
        nowSeconds = Math.Min(nowSeconds, m_BuildingTemplete.ProductMax);

        if (nowSeconds <= 0)
        {
            return; // 還沒到1分鐘 = 沒時間進行回收，返回
        }

        /////////////////////////////// 金/魂的計算 ///////////////////////////////

        // 起始為1000, 代表基礎效率為100%(1000)
        int coverage = 1000;

        // 根據工人數量計算以1為單位的coverage
        for (int i = 0; i < 3; i++)
        {
            // Up to three worker slots, where -1 marks an empty slot and an unknown citizen is
            // skipped. A citizen's gold counts for gold buildings and its sp for soul buildings,
            // in thousandths, so a value of 250 adds 25%.
            if (buildingData.business.citizenGUID[i] != -1)
            {
                S_CitizenData citizenData = Project2App.instance.roleSystem.GetRoleData().citizenData[buildingData.business.citizenGUID[i]];
                if (citizenData == null)
                {
                    continue;
                }

                if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Gold)
                {
                    coverage += citizenData.gold;
                }
                else if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_SP)
                {
                    coverage += citizenData.sp;
                }
            }
        }

        //---------------HARD CODE------------
        // 用來吃到"建築物到傳送點的間隔時間"
        int tpLv = Project2App.instance.roleSystem.GetRoleData().GetBuildingLv(teleport);
        tpLv = Math.Max(1, tpLv); //　如果tpLv為0 -> 讓他變成1

        // 取得基礎加成(不包含 + 100%)
        float locationPlusTo100 = C_RoleDataEx.CalLocationLvPlus(tpLv, tempBuildingData.locationLv);

        locationPlusTo100 += 100; // 這才是真正的+%數

        // The division by 1000f keeps fractions: ProductPrice 7 with coverage 1250 gives 8.75 per
        // minute.
        float product = m_BuildingTemplete.ProductPrice * coverage / 1000f;

        // 根據傳送點位置,決定真正的採集數量
        product *= locationPlusTo100 / 100;
        // The total is truncated, so 30 minutes at 8.75 pays 262.
        int answerResource = (int)(nowSeconds * product);

        // 0 = Gold product is 0
        if (answerResource <= 0)  // Error Throw
        {
            return;
        }

        int totalResource = 0;
        int MaxResource = 0;
        int exceedResource = 0;
        // exceedTimeSpanRate(超出的區間) 用於將精準秒數的拿取
        float exceedTimeSpanRate = 0;

        if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Gold)
        {
            totalResource = answerResource + Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold;
            MaxResource = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resGoldMax;
        }
        else if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_SP)
        {
            totalResource = answerResource + Project2App.instance.roleSystem.GetRoleData().baseRoleData.sp;
            MaxResource = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resSPMax;
        }

        // Above the cap, the excess is removed and its share of this harvest kept as a rate:
        // balance 9800, cap 10000 and 540 produced give excess 340, rate 340 / 540 ≈ 0.63, and a
        // payout of 200.
        if (totalResource > MaxResource)
        {
            // r數值形態為 %
            exceedResource = totalResource - MaxResource;
            exceedTimeSpanRate = (float)exceedResource / answerResource;
            answerResource -= exceedResource;
        }

        if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Gold)
        {
            if (answerResource > 0)
            {
                // The balance before adding is kept for the particles started further down.
                m_TempResourceCount = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold;
                Project2App.instance.roleSystem.AddGold(answerResource, true);
                Project2App.PlaySoundEffectOneShotByGUID(20030);
            }
        }
        else if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_SP)
        {
            if (answerResource > 0)
            {
                m_TempResourceCount = Project2App.instance.roleSystem.GetRoleData().baseRoleData.sp;
                Project2App.instance.roleSystem.AddSP(answerResource, true);
                Project2App.PlaySoundEffectOneShotByGUID(20031);
            }
        }

        // 依現在秒數刷新
        buildingData.business.startTime = DateTime.UtcNow + Project2App.instance.CorrectionTime;

        // 如果右邊有精準的秒數值
        if (exceedTimeSpanRate > 0)
        {
            // The withheld share goes back onto the clock: with 30 minutes and rate 0.63, (int)(30
            // * 0.63) is 18 minutes, so the start time moves back 1080 s.
            int exceedProductionCount = (int)(nowSeconds * exceedTimeSpanRate);
            int exceedMinutes = (int)((60 * exceedProductionCount)); // 件數 -> 秒數

            buildingData.business.startTime = buildingData.business.startTime.AddSeconds(-exceedMinutes);
        }

        // JsonSlot_Farm receives the guid and the capped minute count, not the computed amount.
        JsonSlot_Farm.BusinessHarvest(m_GUID, nowSeconds);

        // 資源icon渲染開關
        if (m_ResourceIcon != null || m_ResourceFilledIcon != null)
        {
            m_ResourceIcon.SetActive(false);
            m_ResourceFilledIcon.SetActive(false);

            if (answerResource > 0)
            {
                ShowCollectNumber(answerResource);

                BeginShowResourceAnimation(answerResource);
            }
        }
    }
    #endregion

    /////////////////遠見軍營
    public GameObject GetDeployRadiusIndicator()
    {
        //security range
        return m_DeployRadiusIndicator;
    }

    public void ShowDeployRadiusIndicator()
    {
        if (m_DeployRadiusIndicator != null)
        {
            m_DeployRadiusIndicator.renderer.enabled = true;
        }
    }

    public void HideDeployRadiusIndicator()
    {
        if (m_DeployRadiusIndicator != null)
        {
            m_DeployRadiusIndicator.renderer.enabled = false;
        }
    }

    /// <summary>
    /// Rebuilds m_DeployTiles from the road data. For each road entry it tests the 2x2 block at (x,
    /// y), (x-1, y), (x, y-1) and (x-1, y-1), at a point 24 units above each tile's position,
    /// against the deploy indicator's collider. A tile reached from more than one road entry is
    /// added once per entry. It needs the deploy indicator, which Init creates only for bunkers.
    /// </summary>
    public void GetDeployPoint()
    {
        m_DeployTiles.Clear();

        Dictionary<int, S_RoadData> roadData = Project2App.instance.mapManager.GetRoadData();
        foreach (var pair in roadData)
        {
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    Tile tile = Project2App.instance.mapManager.GetTile(Project2App.instance.mapManager.TileIndex((uint)pair.Value.x - (uint)i, (uint)pair.Value.y - (uint)j));
                    Vector2 tilePos = new Vector2(tile.gameObject.transform.position.x, tile.gameObject.transform.position.y);
                    tilePos.y += 24;

                    if (m_DeployRadiusIndicator.collider2D.OverlapPoint(tilePos))
                    {
                        m_DeployTiles.Add(tile);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows every deploy tile's marker dimmed and clickable, then places a guard figure for each
    /// bunker slot that has a citizen. GetDeployPoint must have filled m_DeployTiles first, since
    /// only tiles in that list are shown or matched.
    /// </summary>
    public void ShowDeployPoint()
    {
        foreach (var tile in m_DeployTiles)
        {
            GameObject deployMarkerGO = tile.GetDeployMarker();
            deployMarkerGO.SetActive(true);
            deployMarkerGO.GetComponent<tk2dSprite>().color = new Color(0.25f, 0.25f, 0.25f, 1f);
            deployMarkerGO.GetComponent<PolygonCollider2D>().enabled = true;
        }

        // 判斷所有的屯田兵中有沒有部署點還沒有被分配的狀況，若有，則進行安排
        S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[m_GUID];
        // A slot's saved tile index is reused when that tile is among the deploy tiles. Otherwise
        // the tile from FindEmptyDeployPoint is taken and saved to the role data and through
        // JsonSlot_Farm, and a slot matching neither gets no figure.
        for (int i = 0; i < 3; i++)
        {
            if (buildingData.bunker.citizenGUID[i] != -1)
            {
                bool wasDeployPosFound = false; // 狀態共享
                // (依據上次的部署點或最近地點)部署
                for (int j = 0; j < m_DeployTiles.Count; j++)
                {
                    if (m_DeployTiles[j].GetIndex() == buildingData.bunker.defPosIndex[i])
                    {
                        CreateGuard(buildingData, i, m_DeployTiles[j]);
                        wasDeployPosFound = true;
                        break;
                    }
                }

                // 依據最近的部署點設置
                if (!wasDeployPosFound)
                {
                    // The fallback index comes from the map manager and is used only if it matches
                    // a tile in m_DeployTiles.
                    int deployPosIndex = Project2App.instance.mapManager.FindEmptyDeployPoint(m_GUID);
                    for (int j = 0; j < m_DeployTiles.Count; j++)
                    {
                        if (m_DeployTiles[j].GetIndex() == deployPosIndex)
                        {
                            // 儲存Tile Index
                            Project2App.instance.roleSystem.GetRoleData().buildingData[m_GUID].bunker.defPosIndex[i] = deployPosIndex;
                            JsonSlot_Farm.SetBunkerDefPos(m_GUID, i, deployPosIndex);

                            // 生成屯田兵圖示板
                            CreateGuard(buildingData, i, m_DeployTiles[j]);

                            break;
                        }
                    }
                }
            }
        }
    }

    public void ClearDeployPoint()
    {
        m_DeployTiles.Clear();
    }

    /// <summary>
    /// Removes guard figures, then hides every marker in m_DeployTiles. Slots without a citizen or
    /// a saved tile are skipped.
    /// </summary>
    public void HideDeployPoint()
    {
        S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[m_GUID];

        // 移除邊境圖示板
        for (int i = 0; i < 3; i++)
        {
            if (buildingData.bunker.citizenGUID[i] != -1 && buildingData.bunker.defPosIndex[i] != -1)
            {
                // The lookup path depends on Instantiate's (Clone) suffix on the marker and on the
                // Guard<citizen guid> name that CreateGuard gives the figure.
                Transform guardTrans = Project2App.instance.mapManager.GetTile((uint)buildingData.bunker.defPosIndex[i]).transform.Find("DeployMarker(Clone)/Guard" + buildingData.bunker.citizenGUID[i]);
                if (guardTrans != null)
                {
                    Destroy(guardTrans.gameObject);
                }
            }
        }

        foreach (var tile in m_DeployTiles)
        {
            tile.GetDeployMarker().SetActive(false);
        }
    }

    /// <summary>
    /// Builds a static display figure for a bunker citizen from the preloaded agent prefab named B_
    /// plus the template's ResID. Citizen.Init and Show set it up; it is then parented under the
    /// tile's deploy marker 54 units down, shown dimmed with its attack range and the nIdle-BR
    /// clip. Last, the Citizen component is destroyed so only the visuals remain, and the name
    /// Guard&lt;guid&gt; is what HideDeployPoint searches for.
    /// </summary>
    private void CreateGuard(S_BuildingData buildingData, int index, Tile deployTile)
    {
        // 角色Tempalet設定
        S_CitizenData citizenData = Project2App.instance.roleSystem.GetRoleData().citizenData[buildingData.bunker.citizenGUID[index]];
        S_Citizen_Tmp ctu = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
        string resId = "B_" + ctu.ResID;
        // A null prefab entry logs an error and places no figure.
        GameObject originalGO = Project2App.instance.mapManager.AgentManager.PreLoadedAgentPrefab[resId];
        if (originalGO == null)
        {
            Debug.LogError("找不到角色資源: " + resId);
            return;
        }
        // 以模板生成市民實例
        GameObject goInstance = Instantiate(originalGO) as GameObject;
        Citizen citizen = goInstance.GetComponent<Citizen>();
        citizen.Init(citizenData.guid);
        citizen.Show();

        // 圖示板設定
        goInstance.name = "Guard" + buildingData.bunker.citizenGUID[index];
        goInstance.transform.parent = deployTile.GetDeployMarker().transform;
        goInstance.transform.localPosition = new Vector3(0, -54, -0.001f);
        goInstance.transform.localScale = new Vector3(1, 1, 1);
        // Depth is recomputed from the figure's world y so it sorts with buildings.
        goInstance.transform.position = new Vector3(goInstance.transform.position.x, goInstance.transform.position.y, MapManager.GetBuildingZ(goInstance.transform.position.y, 1));

        // 顯示攻擊射程(圖示板用)
        citizen.attackRangeCollider.SetActive(true);
        citizen.attackRangeCollider.GetComponent<tk2dSprite>().color = new Color(0.25f, 0.25f, 0.25f, 1f);

        // 顯示動畫(圖示板用)
        goInstance.GetComponent<tk2dSpriteAnimator>().Play("nIdle-BR");
        goInstance.GetComponent<tk2dSprite>().color = new Color(0.25f, 0.25f, 0.25f, 1f);

        // 啟用(圖示板用)
        goInstance.SetActive(true);

        // 只需要圖示板，移除市民元件
        Destroy(citizen);
    }

    //////////////////傳送陣

    public void ShowLocationLV()
    {
        // Shows the rings for the location levels that give a bonus at the current teleport level.
        // Level i + 1 maps to ring 4 - i, so level 1 is the largest ring and level 5 the smallest,
        // and a level whose CalLocationLvPlus is 0 or less stays hidden.
        S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().GetBuildingData_Teleport();
        if (buildingData == null)
        {
            return;
        }

        int tpLv = Project2App.instance.roleSystem.GetRoleData().GetBuildingLv(buildingData);

        for (int i = 0; i < 5; i++)
        {
            float locationPlusTo100 = C_RoleDataEx.CalLocationLvPlus(tpLv, i + 1);

            if (locationPlusTo100 <= 0)
            {
                m_LocationLVRadiusIndicators[5 - i - 1].renderer.enabled = false;
            }
            else
            {
                m_LocationLVRadiusIndicators[5 - i - 1].renderer.enabled = true;
            }
        }
    }

    public void HideLocationLV()
    {
        for (int i = 0; i < 5; i++)
        {
            m_LocationLVRadiusIndicators[i].renderer.enabled = false;
        }
    }

    /// <summary>
    /// Returns the location bonus in percent for the building's tile, or for the tile under it
    /// while being moved. It returns 0 when that tile has no location level or there is no
    /// teleport. BusinessHarvest adds 100 to the same CalLocationLvPlus value, so a return of 12.5
    /// means production at 112.5%.
    /// </summary>
    public float GetLocationPlus()
    {
        int x;
        int y;
        if (m_IsMoving)
        {
            x = (int)Project2App.instance.mapManager.TileX(Project2App.instance.mapManager.GetMovingTileIndex());
            y = (int)Project2App.instance.mapManager.TileY(Project2App.instance.mapManager.GetMovingTileIndex());
        }
        else
        {
            x = (int)m_LocatedTile.GetX();
            y = (int)m_LocatedTile.GetY();
        }

        int locationlv = Project2App.instance.roleSystem.GetRoleData().GetBizLocationLv(x, y, m_BuildingTemplete.GUID);
        if (locationlv > 0)
        {
            S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().GetBuildingData_Teleport();
            if (buildingData == null)
            {
                return 0;
            }

            int tpLv = Project2App.instance.roleSystem.GetRoleData().GetBuildingLv(buildingData);

            float locationPlusTo100 = C_RoleDataEx.CalLocationLvPlus(tpLv, locationlv);

            return locationPlusTo100;
        }

        return 0;
    }

    /////////////////王城及箭塔射程
    public GameObject GetAttackRangeCollider()
    {
        return m_AttackRangeCollider;
    }

    /// <summary>
    /// Highlight is red, otherwise pale yellow (255, 245, 155); nothing happens when no indicator
    /// was created.
    /// </summary>
    public void ShowAttackRangeCollider(bool highLight)
    {
        if (m_AttackRangeCollider != null)
        {
            m_AttackRangeCollider.SetActive(true);
            if (highLight)
            {
                m_AttackRangeCollider.GetComponent<tk2dSprite>().color = new Color32(255, 0, 0, 255);

            }
            else
            {
                m_AttackRangeCollider.GetComponent<tk2dSprite>().color = new Color32(255, 245, 155, 255);
            }
        }
    }

    public void HideAttackRangeCollider()
    {
        if (m_AttackRangeCollider != null)
        {
            m_AttackRangeCollider.SetActive(false);
        }
    }

    /// <summary>
    /// Picks the indicator shape from the normal attack skill's missile type. A cross keeps its
    /// prefab scale, while a donut or circle is scaled by (AttackRangeMax + SpaceY) / 8, so range
    /// 10 with SpaceY 3 gives 1.625. It is centred SpaceY * 24 above the pivot and hidden in Manage
    /// and Visit; in Combat it shows in the normal colour only while m_State is Normal.
    /// </summary>
    private void CreateAttackRangeCollider()
    {
        S_Skill_Tmp pNormalAttackSkillTemplate = GameDataDB.SkillDB.GetData(m_BuildingTemplete.SkillID_N);
        switch (pNormalAttackSkillTemplate.Missile_Type)
        {
            case ENUM_MissileType.ENUM_MissileType_Cross:
                m_AttackRangeCollider = Instantiate(Resources.Load("Prefabs/Selector/CrossIndicator") as GameObject) as GameObject;
                break;
            case ENUM_MissileType.ENUM_MissileType_Donuts: // 甜甜圈型範圍圖示板
                m_AttackRangeCollider = Instantiate(Resources.Load("Prefabs/Selector/DonutsIndicator") as GameObject) as GameObject;
                m_AttackRangeCollider.transform.localScale = new Vector3((m_BuildingTemplete.Attr.AttackRangeMax + m_BuildingTemplete.SpaceY) / 8f, (m_BuildingTemplete.Attr.AttackRangeMax + m_BuildingTemplete.SpaceY) / 8f, 1f);
                break;
            default:
                m_AttackRangeCollider = Instantiate(Resources.Load("Prefabs/Selector/RadiusIndicator") as GameObject) as GameObject;
                m_AttackRangeCollider.transform.localScale = new Vector3((m_BuildingTemplete.Attr.AttackRangeMax + m_BuildingTemplete.SpaceY) / 8f, (m_BuildingTemplete.Attr.AttackRangeMax + m_BuildingTemplete.SpaceY) / 8f, 1f);
                break;
        }

        // Read from the prefab's current sprite definition before reparenting.
        m_AttackRangeColliderName = m_AttackRangeCollider.GetComponent<tk2dSprite>().GetCurrentSpriteDef().name;
        m_AttackRangeCollider.transform.parent = this.gameObject.transform;
        Vector3 balloonIconPos = this.gameObject.transform.position;
        balloonIconPos.y += m_BuildingTemplete.SpaceY / 2f * 48;
        m_AttackRangeCollider.transform.position = balloonIconPos;

        switch (Project2App.instance.mapManager.GameMode)
        {
            case ENUM_GameMode.ENUM_GameMode_Manage:
            case ENUM_GameMode.ENUM_GameMode_Visit:

                m_AttackRangeCollider.SetActive(false);
                break;
            case ENUM_GameMode.ENUM_GameMode_Combat:
                if (m_State == ENUM_BuildingState.ENUM_BuildingState_Normal)
                {
                    ShowAttackRangeCollider(false);
                }
                else
                {
                    m_AttackRangeCollider.SetActive(false);
                }

                break;
        }
    }

    /// <summary>
    /// Same circle prefab scaled by (AttackRangeMin + SpaceY) / 8 and always created hidden.
    /// </summary>
    private void CreateMinAttackRangeCollider()
    {
        m_MinAttackRangeCollider = Instantiate(Resources.Load("Prefabs/Selector/RadiusIndicator") as GameObject) as GameObject;
        m_MinAttackRangeCollider.transform.localScale = new Vector3((m_BuildingTemplete.Attr.AttackRangeMin + m_BuildingTemplete.SpaceY) / 8f, (m_BuildingTemplete.Attr.AttackRangeMin + m_BuildingTemplete.SpaceY) / 8f, 1f);
        m_MinAttackRangeCollider.transform.parent = this.gameObject.transform;
        Vector3 balloonIconPos = this.gameObject.transform.position;
        balloonIconPos.y += m_BuildingTemplete.SpaceY / 2f * 48;
        m_MinAttackRangeCollider.transform.position = balloonIconPos;

        m_MinAttackRangeCollider.SetActive(false);
    }

    public GameObject GetMinAttackRangeCollider()
    {
        return m_MinAttackRangeCollider;
    }

    /////////////目標鎖定
    public void ToggleTargetingIndicator(bool on)
    {
        // Shows or hides the marker directly, with a sound on show. Unlike ShowTargetingIndicator,
        // it does not start the periodic empty-list check.
        m_TargetingIndicator.SetActive(on);

        if (on)
        {
            Project2App.PlaySoundEffectOneShotByGUID(20220);
        }
    }

    /// <summary>
    /// Shows the marker and checks every second, starting after 1 s, whether any attacker still
    /// targets this building; HideTargetingIndicator cancels that check.
    /// </summary>
    public void ShowTargetingIndicator()
    {
        m_TargetingIndicator.SetActive(true);
        InvokeRepeating("UpdateTargetingIndicator", 1f, 1f);
    }

    public void HideTargetingIndicator()
    {
        m_TargetingIndicator.SetActive(false);
        CancelInvoke("UpdateTargetingIndicator");
    }

    /// <summary>
    /// An empty attacker list hides the marker and stops the repeating check.
    /// </summary>
    private void UpdateTargetingIndicator()
    {
        if (m_TacticalTargetingAttackers.Count == 0)
        {
            HideTargetingIndicator();
        }
    }

    /// <summary>
    /// The list allows duplicates and Remove takes out one entry per call, so each Add needs its
    /// own Remove before the marker can disappear.
    /// </summary>
    public void AddTacticalTargetingAttacker(AIOffenseTroops offenseTroops)
    {
        m_TacticalTargetingAttackers.Add(offenseTroops);
    }
    public void RemoveTacticalTargetingAttacker(AIOffenseTroops offenseTroops)
    {
        m_TacticalTargetingAttackers.Remove(offenseTroops);
    }

    ////////

    public void CreateConstructionGraphics()
    {
        // Creates the scaffold only once and never for decorations. The sprite name follows the
        // footprint, such as Scaffold_3x3, and sits just in front of the building.
        if (m_ConstructionGraphics == null && m_BuildingTemplete.Type != ENUM_UnitType.ENUM_UnitType_Deco)
        {
            //構造圖素
            m_ConstructionGraphics = Instantiate(Resources.Load("Prefabs/Tiles/ConstructionSprite") as GameObject) as GameObject;
            m_ConstructionGraphics.transform.parent = this.gameObject.transform;
            m_ConstructionGraphics.transform.transform.localPosition = new Vector3(0, 0, -0.0001f);
            string materialSprite = "Scaffold_" + m_BuildingTemplete.SpaceX.ToString() + "x" + m_BuildingTemplete.SpaceY.ToString();
            m_ConstructionGraphics.GetComponent<tk2dSprite>().SetSprite(materialSprite);
        }
    }

    /// <summary>
    /// Clearing the field lets CreateConstructionGraphics build a new scaffold for the next build
    /// or upgrade.
    /// </summary>
    public void RemoveConstructionGraphics()
    {
        if (m_ConstructionGraphics != null)
        {
            Destroy(m_ConstructionGraphics);
            m_ConstructionGraphics = null;
        }
    }

    /// <summary>
    /// Dust effect named after the footprint, such as Buildingfog_2x2, removed after 3 s.
    /// </summary>
    public void ShowConstructionDustEffect()
    {
        Vector3 effectPos = transform.position;
        effectPos.z += -0.0001f;

        StringBuilder effectPath = new StringBuilder();
        effectPath.Append("Prefabs/Effect/Buildingfog_");
        effectPath.Append(m_BuildingTemplete.SpaceX.ToString());
        effectPath.Append("x");
        effectPath.Append(m_BuildingTemplete.SpaceY.ToString());

        UnityEngine.GameObject objRef = Resources.Load(effectPath.ToString()) as UnityEngine.GameObject;
        if (objRef == null)
        {
            Debug.LogError("建築物建設特效不存在: " + effectPath.ToString());
        }
        else
        {
            UnityEngine.GameObject effectGO = Instantiate(objRef) as UnityEngine.GameObject;
            effectGO.transform.position = effectPos;
            Destroy(effectGO, 3f);
        }
    }

    /// <summary>
    /// Swaps the animator to the map's destruction library and plays
    /// Destruction&lt;X&gt;x&lt;Y&gt;, only warning when no clip matches, then removes the
    /// scaffold.
    /// </summary>
    public void SetDestroyedAppearance()
    {
        string animationClipName = "Destruction" + m_BuildingTemplete.SpaceX.ToString() + "x" + m_BuildingTemplete.SpaceY.ToString();

        m_Animator.Library = Project2App.instance.mapManager.m_DestructionUnitAnimationLibrary;
        tk2dSpriteAnimationClip animationClip = m_Animator.GetClipByName(animationClipName);
        if (animationClip == null)
        {
            Debug.LogWarning("找不到建築物毀壞動態圖形: " + animationClipName);
        }
        else
        {
            m_Animator.Play(animationClip);
        }

        RemoveConstructionGraphics();

        // 戰鬥中的建築物毀壞時，有機率會冒煙
        if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Combat)
        {
            // Random.Range(0, 2) returns 0 or 1, so smoke appears half the time and lasts 10 to 59
            // whole seconds.
            int rand = UnityEngine.Random.Range(0, 2);
            if (rand == 1)
            {
                Vector3 destructionPos = transform.position;
                destructionPos.z += -0.0001f;

                StringBuilder effectPath = new StringBuilder();
                effectPath.Append("Prefabs/Effect/BuildingDestructionSmoke");
                effectPath.Append(m_BuildingTemplete.SpaceX.ToString());
                effectPath.Append("x");
                effectPath.Append(m_BuildingTemplete.SpaceY.ToString());

                UnityEngine.GameObject objRef = Resources.Load(effectPath.ToString()) as UnityEngine.GameObject;
                if (objRef == null)
                {
                    Debug.LogError("建築物餘火特效不存在: " + effectPath.ToString());
                }
                else
                {
                    UnityEngine.GameObject effectGO = Instantiate(objRef) as UnityEngine.GameObject;
                    effectGO.transform.position = destructionPos;
                    Destroy(effectGO, UnityEngine.Random.Range(10, 60));
                }
            }
        }
    }

    /// <summary>
    /// Reapplies the template's sprite through SpriteHelper, choosing the decoration or building
    /// variant by type; nothing happens without an animator or UnitResID.
    /// </summary>
    public void SetNormalAppearance()
    {
        if (m_Animator != null && m_BuildingTemplete.UnitResID != null)
        {
            if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Deco)
            {
                SpriteHelper.SetDecorationSpriteAnimator(m_Animator, m_BuildingTemplete.UnitResID);
            }
            else
            {
                SpriteHelper.SetBuildingSpriteAnimator(m_Animator, m_BuildingTemplete.UnitResID);
            }
        }
    }

    // 遠征之塔返回建築物節點
    public List<Vector3> GetWorkingPath()
    {
        // Returns nine points: node 0 at the footprint centre plus 5, node 1 at the pivot, then
        // seven points around node 0 going from lower right through right, upper right, top, upper
        // left and left to lower left, each z derived from its y. With SpaceY 2 and the pivot at
        // (0, 0): node 0 (0, 53), node 2 (35, 29), node 3 (70, 52), node 4 (35, 77), node 5 (0,
        // 101), node 6 (-35, 77), node 7 (-70, 52), node 8 (-35, 29).
        List<Vector3> pathNodeList = new List<Vector3>(9);
        Vector3 nodePosition = new Vector3(transform.position.x, transform.position.y + m_BuildingTemplete.SpaceY / 2f * 48 + 5, 0);
        nodePosition.z = MinoLinUtility.CacluteZFromY(nodePosition.y);
        pathNodeList.Add(nodePosition);
        nodePosition = new Vector3(transform.position.x, transform.position.y, 0);
        nodePosition.z = MinoLinUtility.CacluteZFromY(nodePosition.y);
        pathNodeList.Add(nodePosition);
        nodePosition = new Vector3(pathNodeList[0].x + m_BuildingTemplete.SpaceY * 0.5f * 35,
            pathNodeList[0].y - m_BuildingTemplete.SpaceY * 0.5f * 24, 0);
        nodePosition.z = MinoLinUtility.CacluteZFromY(nodePosition.y);
        pathNodeList.Add(nodePosition);
        nodePosition = new Vector3(pathNodeList[0].x + m_BuildingTemplete.SpaceY * 35, pathNodeList[0].y - 1, 0);
        nodePosition.z = MinoLinUtility.CacluteZFromY(nodePosition.y);
        pathNodeList.Add(nodePosition);
        nodePosition = new Vector3(pathNodeList[0].x + m_BuildingTemplete.SpaceY * 0.5f * 35,
            pathNodeList[0].y + m_BuildingTemplete.SpaceY * 0.5f * 24, 0);
        nodePosition.z = MinoLinUtility.CacluteZFromY(nodePosition.y);
        pathNodeList.Add(nodePosition);
        nodePosition = new Vector3(pathNodeList[0].x, pathNodeList[0].y + m_BuildingTemplete.SpaceY / 2f * 48, 0);
        nodePosition.z = MinoLinUtility.CacluteZFromY(nodePosition.y);
        pathNodeList.Add(nodePosition);
        nodePosition = new Vector3(pathNodeList[0].x - m_BuildingTemplete.SpaceY * 0.5f * 35,
            pathNodeList[0].y + m_BuildingTemplete.SpaceY * 0.5f * 24, 0);
        nodePosition.z = MinoLinUtility.CacluteZFromY(nodePosition.y);
        pathNodeList.Add(nodePosition);
        nodePosition = new Vector3(pathNodeList[0].x - m_BuildingTemplete.SpaceY * 35, pathNodeList[0].y - 1, 0);
        nodePosition.z = MinoLinUtility.CacluteZFromY(nodePosition.y);
        pathNodeList.Add(nodePosition);
        nodePosition = new Vector3(pathNodeList[0].x - m_BuildingTemplete.SpaceY * 0.5f * 35,
            pathNodeList[0].y - m_BuildingTemplete.SpaceY * 0.5f * 24, 0);
        nodePosition.z = MinoLinUtility.CacluteZFromY(nodePosition.y);
        pathNodeList.Add(nodePosition);

        return pathNodeList;
    }

    /// <summary>
    /// Spawns four energy particles 0.12 s apart for towers and castles, armed or not, and one for
    /// other buildings; each passes AddOneEnergyPoint as its callback.
    /// </summary>
    public void BeginShowEnergyAnimation()
    {
        int count = 0;
        if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Tower ||
            m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle)
        {
            count = 4;
        }
        else
        {
            count = 1;
        }

        for (int i = 0; i < count; i++)
        {
            float delay = i * 0.12f;
            Invoke("ShowEnergyAnimation", delay);
        }
    }

    /// <summary>
    /// Particles start around mid-height with -20 to 19 units of random offset plus 20 up, at z
    /// -100, and fly to the HUD energy text.
    /// </summary>
    private void ShowEnergyAnimation()
    {
        UnityEngine.GameObject objRef = Resources.Load("Prefabs/Effect/ArmyEnergy_PL") as UnityEngine.GameObject;

        UnityEngine.GameObject effectGO = Instantiate(objRef) as UnityEngine.GameObject;
        effectGO.transform.parent = transform;

        Vector3 shakePos = new Vector3(transform.position.x, transform.position.y + m_Animator.Sprite.GetBounds().size.y / 2, -100.0f);
        shakePos.x += UnityEngine.Random.Range(-20, 20);
        shakePos.y += UnityEngine.Random.Range(-20, 20);
        shakePos.y += 20;
        effectGO.transform.position = shakePos;

        ResourceIconAnimator ria = effectGO.GetComponent<ResourceIconAnimator>();
        ria.Init(GUIHUDFight.instance.m_EnergyText.transform, 660, true, ENUM_ResourceIconAnimateType.ENUM_ResourceIconAnimateType_3,
            Project2App.instance.combatManager.AddOneEnergyPoint, false);

        effectGO.SetActive(true);
    }
    /////////////狀態訊息

    public void UpdateStateInfoPanel()
    {
        // Picks the status display in priority order, stopping at the first branch that applies:
        // destroyed or deploy mode, location bonus while moving or choosing a teleport, disabled,
        // temple countdown, build or upgrade countdown, free summon, summon item, guild bonus,
        // collect icon, then an empty worker slot. Both panels are hidden first, so a display that
        // no longer applies disappears on the next half-second tick.
        m_StatePanel1.SetActive(false);
        m_StatePanel2.SetActive(false);

        if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Deco)
        {
            return;
        }

        if (Project2App.instance.mapManager.IsDeployMode() || m_State == ENUM_BuildingState.ENUM_BuildingState_Destroyed) // 遠見中 or 毀壞
        {
            if (m_ResourceIcon != null)
            {
                m_ResourceIcon.SetActive(false);
            }

            if (m_ResourceFilledIcon != null)
            {
                m_ResourceFilledIcon.SetActive(false);
            }

            return;
        }

        // Road edit mode hides the resource icons but keeps evaluating, and most later branches
        // skip themselves while it is on.
        if (Project2App.instance.mapManager.RoadEditMode)
        {
            if (m_ResourceIcon != null)
            {
                m_ResourceIcon.SetActive(false);
            }

            if (m_ResourceFilledIcon != null)
            {
                m_ResourceFilledIcon.SetActive(false);
            }
        }

        if (C_RoleDataEx.IsBizBuildingUnit(m_BuildingTemplete.Type))
        {
            // While moving or choosing a teleport, a business building shows only its location
            // bonus. It appears in the preview panel when that row is open (except while choosing
            // a teleport), otherwise in the countdown panel when above 0, formatted like +12.5%.
            if (m_IsMoving || Project2App.instance.mapManager.IsTeleportSelecting)
            {
                float routeIndex = this.GetLocationPlus();

                if (m_CombatPreviewResource.activeInHierarchy)
                {
                    if (!Project2App.instance.mapManager.IsTeleportSelecting)
                    {
                        m_CombatPreviewResourceText.text = string.Format("+{0:N1}%", routeIndex);
                    }
                }
                else
                {
                    if (routeIndex > 0)
                    {
                        m_StateCountDownText.text = string.Format("+{0:N1}%", routeIndex);

                        if (C_RoleDataEx.IsBizBuildingUnit(m_BuildingTemplete.Type))
                        {
                            m_StatePanel2.SetActive(true);
                        }

                        if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Gold)
                        {
                            m_StateIcon2.SetSprite("Icon_Gold_new");
                        }
                        else if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_SP)
                        {
                            m_StateIcon2.SetSprite("Icon_Soul_new");
                        }

                        m_ResourceIcon.SetActive(false);
                    }

                    m_ResourceFilledIcon.SetActive(false);
                }

                return;
            }
        }

        if (m_IsMoving)
        {
            return;
        }

        // Disabled shows the disable icon, except that in road edit a selected building keeps its
        // panels hidden.
        if (m_State == ENUM_BuildingState.ENUM_BuildingState_Disable)
        {
            // roadEdit keep no state
            if (Project2App.instance.mapManager.RoadEditMode && m_IsOnSelect)
            {
                return;
            }

            m_StatePanel2.SetActive(false);

            if (m_ResourceIcon != null)
            {
                m_ResourceIcon.SetActive(false);
            }
            if (m_ResourceFilledIcon != null)
            {
                m_ResourceFilledIcon.SetActive(false);
            }
            m_StatePanel1.SetActive(true);

            m_StateIcon1.SetSprite("Icon_BuildingDisable_new");

            return;
        }

        // A Temple outside road edit shows the shared countdown while a god power is upgrading or
        // being created, with the upgrade icon taking precedence.
        if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Temple && !Project2App.instance.mapManager.RoadEditMode)
        {
            if (Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerUpgrading() ||
                Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerCreating())
            {
                m_StatePanel2.SetActive(true);
                m_StatePanel1.SetActive(false);

                m_StateCountDownText.text = MinoLinUtility.TimeSpanToString(m_tsUpdateTime); // 以主城程序相同速度更新
                if (m_StateCountDownText.text == string.Empty)
                {
                    m_StateCountDownText.text = "Waiting...";
                }

                if (Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerUpgrading())
                {
                    m_StateIcon2.SetSprite("Icon_BuildingFunctionUpgrading_new");
                }
                else if (Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerCreating())
                {
                    m_StateIcon2.SetSprite("Icon_BuildingFunctionProduce_new");
                }

                return;
            }
        }

        if (m_State == ENUM_BuildingState.ENUM_BuildingState_Build ||
            m_State == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
        {
            if (!Project2App.instance.mapManager.RoadEditMode)
            {
                m_StatePanel2.SetActive(true);
                if (m_ResourceIcon != null)
                {
                    m_ResourceIcon.SetActive(false);
                }
                if (m_ResourceFilledIcon != null)
                {
                    m_ResourceFilledIcon.SetActive(false);
                }
                m_StatePanel1.SetActive(false);

                m_StateIcon2.SetSprite("Icon_BuildingLvUpgrading_new");

                // Countdown from the build start and required time; an empty result shows Waiting
                // instead.
                m_StateCountDownText.text = CacluLeftTime(m_BuildTime, m_RequiredTime);
                if (m_StateCountDownText.text == string.Empty)
                {
                    m_StateCountDownText.text = "Waiting";
                }

                return;
            }
        }

        // The newbie free summon check comes before the item check below, so a tower that
        // qualifies for both shows the free icon.
        if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_SummonTower && 
            m_State == ENUM_BuildingState.ENUM_BuildingState_Normal &&
            !Project2App.instance.mapManager.RoadEditMode &&
            Project2App.instance.roleSystem.GetRoleData().baseRoleData.optionFlag.CanGachaNewbieFree)
        {
            // 檢查是否能免費抽卡
            m_StatePanel2.SetActive(false);
            if (m_ResourceIcon != null)
            {
                m_ResourceIcon.SetActive(false);
            }
            if (m_ResourceFilledIcon != null)
            {
                m_ResourceFilledIcon.SetActive(false);
            }
            m_StatePanel1.SetActive(true);

            m_StateIcon1.SetSprite("Icon_FreeGolden Egg");

            return;
        }

        // Icon for a summon tower when MinoLinUtility.IfGotNewGachaItemmall reports true.
        if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_SummonTower && 
            m_State == ENUM_BuildingState.ENUM_BuildingState_Normal &&
            !Project2App.instance.mapManager.RoadEditMode && 
            MinoLinUtility.IfGotNewGachaItemmall())
        {
            // 魂之塔召喚，判斷任一次免費次數
            m_StatePanel2.SetActive(false);
            if (m_ResourceIcon != null)
            {
                m_ResourceIcon.SetActive(false);
            }
            if (m_ResourceFilledIcon != null)
            {
                m_ResourceFilledIcon.SetActive(false);
            }
            m_StatePanel1.SetActive(true);

            m_StateIcon1.SetSprite("Icon_Golden Egg");

            return;
        }

        // A Normal guild outside road edit always stops here, showing the bonus icon only when the
        // member data has a positive mcBonus_Can.
        if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Guild && 
            m_State == ENUM_BuildingState.ENUM_BuildingState_Normal && 
            !Project2App.instance.mapManager.RoadEditMode)
        {
            if (Project2App.instance.m_GuildSystem.m_MyMemberData != null &&
                Project2App.instance.m_GuildSystem.m_MyMemberData.mcBonus_Can > 0)
            {
                m_StatePanel2.SetActive(false);
                if (m_ResourceIcon != null)
                {
                    m_ResourceIcon.SetActive(false);
                }
                if (m_ResourceFilledIcon != null)
                {
                    m_ResourceFilledIcon.SetActive(false);
                }
                m_StatePanel1.SetActive(true);

                m_StateIcon1.SetSprite("Icon_ItemMallPoint");
            }

            return;
        }

        if (C_RoleDataEx.IsBizBuildingUnit(m_BuildingTemplete.Type) && 
            m_State == ENUM_BuildingState.ENUM_BuildingState_Normal && 
            !Project2App.instance.mapManager.RoadEditMode)
        {
            if (!m_ResourceIcon.activeInHierarchy && !m_ResourceFilledIcon.activeInHierarchy)
            {
                // 金/魂icon 開關
                S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[m_GUID];

                // Production must be running, meaning the start time is after 1970-01-01, and the
                // current time must be past it.
                if (buildingData.business.startTime > new DateTime(1970, 1, 1))
                {
                    // 現在時間比起始時間大
                    DateTime serverUtcTime = DateTime.UtcNow + Project2App.instance.CorrectionTime;
                    if (serverUtcTime > buildingData.business.startTime)
                    {
                        // 讀取時間差
                        TimeSpan timeSpan = serverUtcTime - buildingData.business.startTime;
                        // The collect icon needs 60 s per building level plus 120 s of production,
                        // so level 3 needs 300 s.
                        int nowSeconds = (int)(60 * Project2App.instance.roleSystem.GetRoleData().GetBuildingLv(buildingData)) + 120;

                        // 最少會顯示2分鐘，基本上只要閒置中都無法顯示
                        if (timeSpan.TotalSeconds >= nowSeconds)
                        {
                            m_StatePanel2.SetActive(false);
                            m_StatePanel1.SetActive(false);

                            // 修改開關處
                            m_ResourceIcon.SetActive(true);
                        }
                    }
                }
            }

            // 滿了轉圖示
            if (m_ResourceIcon.activeInHierarchy)
            {
                // A showing collect icon flips to the filled variant when storage is at or above
                // its cap, and the next block flips it back once the balance is below the cap.
                if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Gold)
                {
                    int maxResource = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resGoldMax;
                    int nowResource = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold;
                    if (nowResource >= maxResource)
                    {
                        m_ResourceIcon.SetActive(false);
                        m_ResourceFilledIcon.SetActive(true);
                    }
                }
                else if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_SP)
                {
                    int maxResource = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resSPMax;
                    int nowResource = Project2App.instance.roleSystem.GetRoleData().baseRoleData.sp;
                    if (nowResource >= maxResource)
                    {
                        m_ResourceIcon.SetActive(false);
                        m_ResourceFilledIcon.SetActive(true);
                    }
                }
            }

            // 沒滿轉圖示
            if (m_ResourceFilledIcon.activeInHierarchy)
            {
                if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Gold)
                {
                    int maxResource = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resGoldMax;
                    int nowResource = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold;
                    if (nowResource < maxResource)
                    {
                        m_ResourceIcon.SetActive(true);
                        m_ResourceFilledIcon.SetActive(false);
                    }
                }
                else if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_SP)
                {
                    int maxResource = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resSPMax;
                    int nowResource = Project2App.instance.roleSystem.GetRoleData().baseRoleData.sp;
                    if (nowResource < maxResource)
                    {
                        m_ResourceIcon.SetActive(true);
                        m_ResourceFilledIcon.SetActive(false);
                    }
                }
            }

            // While either collect icon shows, the worker-slot hint below is not evaluated.
            if (m_ResourceIcon.activeInHierarchy || m_ResourceFilledIcon.activeInHierarchy)
            {
                return;
            }
        }

        if (C_RoleDataEx.IsBizBuildingUnit(m_BuildingTemplete.Type))
        {
            if (!Project2App.instance.mapManager.RoadEditMode)
            {
                S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[m_GUID];

                // The first empty slot among the template's MaxCitizen worker slots shows the
                // citizen hint.
                for (int i = 0; i < m_BuildingTemplete.MaxCitizen; i++)
                {
                    if (buildingData.business.citizenGUID[i] == -1)
                    {
                        m_StatePanel2.SetActive(false);
                        if (m_ResourceIcon != null)
                        {
                            m_ResourceIcon.SetActive(false);
                        }
                        if (m_ResourceFilledIcon != null)
                        {
                            m_ResourceFilledIcon.SetActive(false);
                        }
                        m_StatePanel1.SetActive(true);

                        m_StateIcon1.SetSprite("Icon_Citizen_ExistN_new");

                        return;
                    }
                }
            }
            else
            {
                m_StatePanel1.SetActive(false);
            }
        }

        // Bunkers get the same empty-slot hint, based on their bunker citizen slots.
        if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Bunker)
        {
            if (!Project2App.instance.mapManager.RoadEditMode)
            {
                S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[m_GUID];

                for (int i = 0; i < m_BuildingTemplete.MaxCitizen; i++)
                {
                    if (buildingData.bunker.citizenGUID[i] == -1)
                    {
                        m_StatePanel2.SetActive(false);
                        if (m_ResourceIcon != null)
                        {
                            m_ResourceIcon.SetActive(false);
                        }

                        if (m_ResourceFilledIcon != null)
                        {
                            m_ResourceFilledIcon.SetActive(false);
                        }

                        m_StatePanel1.SetActive(true);

                        m_StateIcon1.SetSprite("Icon_Citizen_ExistN_new");

                        return;
                    }
                }
            }
            else
            {
                m_StatePanel1.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Hides everything at once; in Manage mode the next UpdateStateInfoPanel tick can show a
    /// display again.
    /// </summary>
    public void CloseStateInfoPanel()
    {
        m_StatePanel1.SetActive(false);
        m_StatePanel2.SetActive(false);

        if (m_ResourceIcon != null)
        {
            m_ResourceIcon.SetActive(false);
        }

        if (m_ResourceFilledIcon != null)
        {
            m_ResourceFilledIcon.SetActive(false);
        }
    }

    /// <summary>
    /// Builds the hidden preview panel with the level and MaxHP. Manage-mode business buildings
    /// swap the attack row for a resource row, towers and armed castles fill in the attack row, and
    /// any other building drops the attack row and moves the name and HP rows down 48 units to
    /// close the gap.
    /// </summary>
    private void CreateCombatPreviewPanel()
    {
        m_CombatPreviewPanel = Instantiate(Resources.Load("Prefabs/Tiles/CombatPreviewPanel") as GameObject) as GameObject;
        m_CombatPreviewPanel.transform.parent = this.transform;
        m_CombatPreviewPanel.transform.position = new Vector3(transform.position.x, transform.position.y + m_Animator.Sprite.GetBounds().size.y,
            -50f);
        m_CombatPreviewPanel.SetActive(false);

        m_CombatPreviewNameLv = m_CombatPreviewPanel.transform.Find("CombatPreviewNameLv").gameObject;
        m_CombatPreviewLvText = m_CombatPreviewPanel.transform.Find("CombatPreviewNameLv/LvText").GetComponent<TextMeshPro>();
        m_CombatPreviewLvText.text = "<sub>Lv </sub>" + m_BuildingTemplete.Level.ToString();
        m_CombatPreviewNameText = m_CombatPreviewPanel.transform.Find("CombatPreviewNameLv/NameText").GetComponent<UnityEngine.TextMesh>();
        m_CombatPreviewNameText.text = m_BuildingTemplete.Name_CH;

        m_CombatPreviewHp = m_CombatPreviewPanel.transform.Find("CombatPreviewHp").gameObject;
        m_CombatPreviewHpIcon = m_CombatPreviewPanel.transform.Find("CombatPreviewHp/HpIcon").gameObject;
        m_CombatPreviewHpText = m_CombatPreviewPanel.transform.Find("CombatPreviewHp/HpText").GetComponent<TextMeshPro>();
        m_CombatPreviewHpText.text = string.Format("{0:N0}", m_BuildingTemplete.Attr.MaxHP);

        m_CombatPreviewAttack = m_CombatPreviewPanel.transform.Find("CombatPreviewAttack").gameObject;

        m_CombatPreviewResource = m_CombatPreviewPanel.transform.Find("CombatPreviewResource").gameObject;

        m_CombatPreviewResource.SetActive(false);
        // The resource row exists only for business buildings in Manage mode; in Combat and Visit
        // they fall to the later branches.
        if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage && C_RoleDataEx.IsBizBuildingUnit(m_BuildingTemplete.Type))
        {
            m_CombatPreviewResource.SetActive(true);

            m_CombatPreviewAttack.SetActive(false);
            m_CombatPreviewResourceIcon = m_CombatPreviewPanel.transform.Find("CombatPreviewResource/ResourceIcon").gameObject;
            m_CombatPreviewResourceText = m_CombatPreviewPanel.transform.Find("CombatPreviewResource/ResourceText").GetComponent<TextMeshPro>();

            if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Gold)
            {
                m_CombatPreviewResourceIcon.GetComponent<tk2dSprite>().SetSprite("Icon_Gold_2");
            }
            else if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_SP)
            {
                m_CombatPreviewResourceIcon.GetComponent<tk2dSprite>().SetSprite("Icon_Soul_2");
            }
        }
        else if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Tower ||
            (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle && m_BuildingTemplete.Attr.Attack > 0))
        {
            m_CombatPreviewAttack.SetActive(true);
            m_CombatPreviewAttackIcon = m_CombatPreviewPanel.transform.Find("CombatPreviewAttack/AttackIcon").gameObject;
            m_CombatPreviewAttackText = m_CombatPreviewPanel.transform.Find("CombatPreviewAttack/AttackText").GetComponent<TextMeshPro>();
            m_CombatPreviewAttackText.text = string.Format("{0:N0}", m_BuildingTemplete.Attr.Attack.ToString());
        }
        else
        {
            // Rows are moved only here, at creation, so later opens keep this layout.
            m_CombatPreviewAttack.SetActive(false);
            m_CombatPreviewNameLv.transform.position = new Vector3(m_CombatPreviewNameLv.transform.position.x,
                    m_CombatPreviewNameLv.transform.position.y - 48, m_CombatPreviewNameLv.transform.position.z);
            m_CombatPreviewHp.transform.position = new Vector3(m_CombatPreviewHp.transform.position.x,
                    m_CombatPreviewHp.transform.position.y - 48, m_CombatPreviewHp.transform.position.z);
        }
    }

    /// <summary>
    /// Fills the panel from the level the player can see, then resizes the rows to fit the new
    /// text. A missing data entry leaves the panel closed.
    /// </summary>
    private void OpenCombatPreviewPanel()
    {
        S_BuildingData buildingData = null;
        switch (Project2App.instance.mapManager.GameMode)
        {
            case ENUM_GameMode.ENUM_GameMode_Manage:
                buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[m_GUID];
                break;
            case ENUM_GameMode.ENUM_GameMode_Combat:
                buildingData = Project2App.instance.combatManager.DefenseSideRoleData.buildingData[m_GUID];
                break;
            case ENUM_GameMode.ENUM_GameMode_Visit:
                buildingData = Project2App.instance.m_VisitSystem.HostRoleData.buildingData[m_GUID];
                break;
        }

        if (buildingData == null)
        {
            return;
        }

        S_Unit_Tmp tempBuildingTemplete = null;
        // During Upgrade the data's tmpID already points at the next level, so the template at
        // tmpID - 1 is shown.
        if (buildingData.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
        {
            tempBuildingTemplete = GameDataDB.UnitDB.GetData(buildingData.tmpID - 1); // Original Level
        }
        else
        {
            tempBuildingTemplete = m_BuildingTemplete;
        }

        m_CombatPreviewPanel.SetActive(true);
        m_CombatPreviewLvText.text = "<sub>Lv </sub>" + tempBuildingTemplete.Level.ToString();
        m_CombatPreviewHpText.text = string.Format("{0:N0}", tempBuildingTemplete.Attr.MaxHP);

        if (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Tower ||
            (m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Castle && m_BuildingTemplete.Attr.Attack > 0))
        {
            m_CombatPreviewAttackText.text = string.Format("{0:N0}", tempBuildingTemplete.Attr.Attack);
        }

        AdjustCombatPreviewPanel();
    }

    /// <summary>
    /// Sizes each row to its content: the name row is level text + name + 50, and the HP and attack
    /// rows are icon + text + 40. Icon and text are then laid out from each row's left edge, and
    /// the resource row's bonus text is refreshed from GetLocationPlus.
    /// </summary>
    private void AdjustCombatPreviewPanel()
    {
        tk2dSlicedSprite previewPanelSprite = m_CombatPreviewNameLv.GetComponent<tk2dSlicedSprite>();
        Vector2 panelSize = new Vector2();
        // ForceMeshUpdate rebuilds the TextMeshPro mesh so its bounds reflect the text just set.
        m_CombatPreviewLvText.ForceMeshUpdate();
        panelSize.x = m_CombatPreviewLvText.bounds.size.x + m_CombatPreviewNameText.renderer.bounds.size.x + 50f;
        panelSize.y = previewPanelSprite.dimensions.y;
        previewPanelSprite.dimensions = panelSize;
        m_CombatPreviewLvText.transform.localPosition = new Vector3(-panelSize.x / 2f + 35f, m_CombatPreviewLvText.transform.localPosition.y, m_CombatPreviewLvText.transform.localPosition.z);
        m_CombatPreviewNameText.transform.localPosition = new Vector3(m_CombatPreviewLvText.transform.localPosition.x + m_CombatPreviewLvText.bounds.size.x - 10f,
            m_CombatPreviewNameText.transform.localPosition.y, m_CombatPreviewNameText.transform.localPosition.z);

        tk2dSlicedSprite hpPanelSprite = m_CombatPreviewHp.GetComponent<tk2dSlicedSprite>();
        m_CombatPreviewHpText.ForceMeshUpdate();
        panelSize.x = m_CombatPreviewHpIcon.renderer.bounds.size.x + m_CombatPreviewHpText.bounds.size.x + 40f;
        panelSize.y = hpPanelSprite.dimensions.y;
        hpPanelSprite.dimensions = panelSize;
        m_CombatPreviewHpIcon.transform.localPosition = new Vector3(-panelSize.x / 2f + 20f + m_CombatPreviewHpIcon.renderer.bounds.size.x / 2f,
            m_CombatPreviewHpIcon.transform.localPosition.y, m_CombatPreviewHpIcon.transform.localPosition.z);
        m_CombatPreviewHpText.transform.localPosition = new Vector3(m_CombatPreviewHpIcon.transform.localPosition.x + m_CombatPreviewHpIcon.renderer.bounds.size.x - 5f,
            m_CombatPreviewHpText.transform.localPosition.y, m_CombatPreviewHpText.transform.localPosition.z);

        if (m_CombatPreviewAttack.activeInHierarchy)
        {
            tk2dSlicedSprite attackPanelSprite = m_CombatPreviewAttack.GetComponent<tk2dSlicedSprite>();
            m_CombatPreviewAttackText.ForceMeshUpdate();
            panelSize.x = m_CombatPreviewAttackIcon.renderer.bounds.size.x + m_CombatPreviewAttackText.bounds.size.x + 40f;
            panelSize.y = attackPanelSprite.dimensions.y;
            attackPanelSprite.dimensions = panelSize;
            m_CombatPreviewAttackIcon.transform.localPosition = new Vector3(-panelSize.x / 2f + 20f + m_CombatPreviewAttackIcon.renderer.bounds.size.x / 2f,
                m_CombatPreviewAttackIcon.transform.localPosition.y, m_CombatPreviewAttackIcon.transform.localPosition.z);
            m_CombatPreviewAttackText.transform.localPosition = new Vector3(m_CombatPreviewAttackIcon.transform.localPosition.x + m_CombatPreviewAttackIcon.renderer.bounds.size.x - 5f,
                m_CombatPreviewAttackText.transform.localPosition.y, m_CombatPreviewAttackText.transform.localPosition.z);
        }

        if (m_CombatPreviewResource.activeInHierarchy)
        {
            float routeIndex = this.GetLocationPlus();
            m_CombatPreviewResourceText.text = string.Format("+{0:N1}%", routeIndex);
        }
    }
    /////
    public void CheckShowToturialGraphics()
    {
        // Shows the tutorial marker for a Normal, non-castle building whose BuildingCompleted
        // guide has not been played for this template.
        if (m_State == ENUM_BuildingState.ENUM_BuildingState_Normal && m_BuildingTemplete.Type != ENUM_UnitType.ENUM_UnitType_Castle)
        {
            if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckCommon(ENUM_UserGuideType.BuildingCompleted, m_BuildingTemplete.GetGUID()))
            {
                ShowToturialGraphics();
            }
        }
    }

    public void ShowToturialGraphics()
    {
        // Created once and placed 30 units below the sprite top at z -51.
        if (m_ToturialGraphics == null)
        {
            m_ToturialGraphics = Instantiate(Resources.Load("Prefabs/Tiles/ToturialSprite") as GameObject) as GameObject;
            m_ToturialGraphics.transform.parent = this.gameObject.transform;

            m_ToturialGraphics.transform.transform.position = new Vector3(transform.position.x, transform.position.y + m_Animator.Sprite.GetBounds().size.y - 30,
                -51f);
        }
    }

    public void CloseToturialGraphics()
    {
        // The field is not cleared, but Unity makes a destroyed object compare equal to null, so
        // ShowToturialGraphics can create a new marker later.
        if (m_ToturialGraphics != null)
        {
            Destroy(m_ToturialGraphics);
        }
    }
}
