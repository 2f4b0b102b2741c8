/*
 * Builds the playable map through a chain of coroutines. Start hands the cameras to the 2D system,
 * then CreateMap chooses theme, road and destruction resources from the game mode and account
 * type. CreateMap then starts Initialize, which resets selection, deploy and A* state and starts
 * AllocateMap. AllocateMap creates the tile grid and path arrays, then starts LayoutMap. LayoutMap
 * places roads and buildings from the role data that fits the mode: the player in manage, the
 * defender in combat, the host in visit. It finishes by calling OnMapCreated. Each step starts the
 * next with StartCoroutine and does not wait for it, so later lines of a caller run while the map
 * is still being built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using DG.Tweening;

public partial class MapManager : MonoBehaviour
{
	public const byte MIN_MAP_SIZE_BITS = 2;
	public const byte MAX_MAP_SIZE_BITS = 10;
	/// <summary>
	/// Map sides must be powers of two between 1&lt;&lt;2 = 4 and 1&lt;&lt;10 = 1024 tiles, and
	/// AllocateMap checks requested sizes against these bounds.
	/// </summary>
	public const uint MIN_MAP_SIZE = (uint)1 << MIN_MAP_SIZE_BITS;
	public const uint MAX_MAP_SIZE = (uint)1 << MAX_MAP_SIZE_BITS;

	public ENUM_GameMode m_GameMode;
	/// <summary>
	/// Filled by AllocateMap from MathUtility.FindFirstBit of the side length, next to the plain
	/// side sizes below.
	/// </summary>
	private uint m_MapLogX = 0;
	private uint m_MapLogY = 0;
	private uint m_MapSizeX;
	private uint m_MapSizeY;
	/// <summary>
	/// Total tile count, sizeX * sizeY: 64 x 64 gives 4096. It is also the length of m_TilesObject
	/// and m_Tiles.
	/// </summary>
	private uint m_MapSize;
	private RoleSystem roleSystem;
	public GameObject m_tilesParent;
	private GameObject[] m_TilesObject;
	private Tile[] m_Tiles;
	private bool m_MapInitialed = false;

	/// <summary>
	/// LayoutMap resets these four to null and then points them at the matching collections of the
	/// role data chosen by the game mode. In visit mode m_TrapData stays null.
	/// </summary>
	private Dictionary<int, S_RoadData> m_RoadData;
	private Dictionary<int, S_TrapData> m_TrapData;
	private Dictionary<int, S_BuildingData> m_BuildingData;
	private Dictionary<int, S_TempBuildingData> m_TempBuildingData;

	private float m_SelectingStartTime = 0f;
	private float m_SelectingColor = 0f;
	private float m_SelectingSize;
	private Unit m_OnSelectUnit = null;

	private bool m_IsMovingTrap = false;
	private int m_MovingBuildingGUID;
	private int m_MovingBuildingTempleteID = 0;
	public GameObject m_MovingBuilding{ get; private set; }
	private uint m_BeginMoveTileIndex = (uint)0;
	private uint m_MovingTileIndex = (uint)0;
	public uint m_SelectingToMainPartOffset{ get; set; }
	public float buildingZ{ get; private set; }

	private int m_NewUnitGUID;
	private int m_NewUnitTempleteID = 0;
	private bool m_MoveLock;

	private bool m_RoadEditMode = false;
	private bool m_IsRoadEditModeDetermine = false;
	private bool m_BuildRoadMode;
	private bool m_ClearRoadMode = false;
	private Dictionary<int, S_RoadData> m_RoadDataCopy;
	private Dictionary<int, S_TrapData> m_TrapDataCopy;
	private Dictionary<int, S_BuildingData> m_BuildingDataCopy;
	private List<S_RoadData> m_TempRoads;
	private List<uint> m_RoadLocatingMarkerIndices;

	private List<S_RoadData> m_NewRoads;
	private int m_NoneDecoCountBefore;
	public bool m_BeforeRoadEditFlag = false;
	public bool m_RoadEditingFlag = false;

	private int m_MapExpandLv; 
	private GameObject[] m_MapExpandGraphics;
	public MapExpandDeco[] m_MapExpandDeco;
	public tk2dSprite m_SceneFade;
	private string[] m_MapExpandTeleportDecoObject = new string[]{
		"2_down_for2/MapExpand_lv2_023",
		"2_down_for3/MapExpand_lv3_025",
		"2_down_for4/MapExpand_lv4_027",
		"2_down_for5/MapExpand_lv5_029",
		"2_down_for6/MapExpand_lv6_031"
	};

	private bool m_IsTeleportSelecting = false;
	private bool m_MapRebuilding = false;
	private int m_MapRebuildingCount = 0;

	AStar m_pAStar;
	public List<S_Coor<int>> m_AStarPath;
	private int m_iAStarInputState = 0;
	public bool m_IsAStarStartReady = false;
	public bool m_IsAStarTargetReady = false;
	private List<S_PathNode> m_PathNodes;
	public GameObject m_MainCamera;
	public GameObject m_GUICamera;
	public GameObject m_tk2dCamera{ get; private set;}

	private GameObject m_TilePrefab;
	public GameObject m_ClearTilePrefab{ get; private set; }
	public GameObject m_BuildingTileResObj{ get; private set; }
	public GameObject m_TrapTileResObj{ get; private set; }
	public GameObject m_RoadTileResObj{ get; private set; }
	private GameObject m_TileSelectorResObj;
	public GameObject m_TacticalRadiusIndicatorPrefab;
	public GameObject m_TileSelector;
	public GameObject m_RadiusIndicatorPrefab{ get; private set; }
	public GameObject m_RadiusIndicator{ get; set; }
	public tk2dSpriteAnimation m_DestructionUnitAnimationLibrary{ get; private set; }
	private GameObject m_LocatingMark;
	private string m_MarkSpriteName;
	public GameObject m_MapGrid;
	public GameObject m_TempContainer;	// for preload temp game object
	public GameObject m_BuildingDestructionContainer;

	public GameObject m_UnitEditorPanel;
	public tk2dUIItem m_btnUnitEditorCancel;
	public tk2dUIItem m_btnUnitEditorOK;
	public GameObject m_DeployMarkerPrefab{get; private set;}
	private bool m_DeployMode = false;
	private List<Tile> deployTiles = new List<Tile>();
	private bool m_DragingBunkerCitizen = false;
	private List<GameObject> deployCitizens = new List<GameObject>();
	private GameObject tempGuardObject;
	private GameObject radiusIndicatorForCD;
	private bool m_HoldDeployMode = false;
	private float m_CameraZoomFactorBeforeDeploy;
	private int m_LastOperateTileNo;
	public GameObject m_RoadOccupiedEffect {get; private set;}
	public tk2dSprite m_RoadOccupied {get; private set;}

	public int tempTileX { get; set; }
	public int tempTileY { get; set; }

	public tk2dUIItem mouseDownCitizenButton { get; set; }
	public GameObject mouseDownCitizenSprite { get; set; }
	public float mouseDownTime { get; set; }
	public bool DragingBunkerCitizen { get { return m_DragingBunkerCitizen; } set { m_DragingBunkerCitizen = value; } }
	public GameObject dragedCitizen { get; private set; }
	public GameObject newGuardObject { get; set; }
	public int operateBunkerGUID { get; private set; }
	public int operateBunkerSlot { get; set; }
	public bool HoldDeployMode { get { return m_HoldDeployMode; } set { m_HoldDeployMode = value; } }

	private GameObject[] m_ArenaTileObjects;
	private Tile[] m_ArenaTiles;
	private Dictionary<int, S_RoadData> m_ArenaRoadData;
	private Building m_Teleport;

	private UnitManager m_UnitManager;
	private AgentManager m_AgentManager;
	private CombatManager m_CombatManager;
	private int m_UpgradeingBuildingGUID;
	private List<Tile> m_CastleDoor;
	private List<Tile> m_CastleEntry;
	private GameObject m_Background;
	private List<GameObject> LockInputMenuList = new List<GameObject>();

	public ENUM_GameMode GameMode { get { return m_GameMode; } }

	public Building Teleport { 
		get { return m_Teleport; }
		set { m_Teleport = value; }
	}
	public UnitManager UnitManager { get { return m_UnitManager; } }
	public AgentManager AgentManager { get { return m_AgentManager; } }
	public CombatManager CombatManager { get { return m_CombatManager; } }

	public int MapExpandLv
	{
		get { return m_MapExpandLv; }
		// Only values from 1 to 6 are stored. Any other value, such as 0 or 7, is ignored and the
		// current level is kept.
		set { 
			if(value > 0 && value <= 6)
				m_MapExpandLv = value;
		}
	}

	public bool RoadEditMode { get { return m_RoadEditMode; } }
	public bool IsRoadEditModeDetermine { get { return m_IsRoadEditModeDetermine; } set { m_IsRoadEditModeDetermine = value; } }
	public bool BuildRoadMode { get { return m_BuildRoadMode; } set { m_BuildRoadMode = value; } }
	public bool ClearRoadMode { get { return m_ClearRoadMode; } set { m_ClearRoadMode = value; } }

	public List<Tile> CastleDoors { get { return m_CastleDoor; } }
	public List<Tile> CastleEntrys { get { return m_CastleEntry; } }
	public bool IsTeleportSelecting { get { return m_IsTeleportSelecting; } set { m_IsTeleportSelecting = value; } }
	public bool IsMapRebuilding { get { return m_MapRebuilding; } set { m_MapRebuilding = value; } }
	public int MapRebuildingCount { get { return m_MapRebuildingCount; } set { m_MapRebuildingCount = value; } }
	public Dictionary<int, S_RoadData> ArenaRoadData { get { return m_ArenaRoadData; } }
	public int MovingBuildingGUID { get { return m_MovingBuildingGUID; } set { m_MovingBuildingGUID = value; } }
	public bool IsMovingTrap { get { return m_IsMovingTrap; } }
	public GameObject TempContainer { get { return m_TempContainer; } }

	/// <summary>
	/// Registers this instance on the app singleton in Awake, so other systems can reach the map
	/// manager before any Start runs.
	/// </summary>
	private void Awake()
	{
		Project2App.instance.mapManager = this;
	}

	// Use this for initialization
	private void Start () 
	{
		S_Trap_Tmp tmpTrap = GameDataDB.TrapDB.GetData(10100);
		Time.timeScale = 1f;

		// ---------------------------------------------------------------------
		// Link mapmanager with various camera
		// ---------------------------------------------------------------------
		Project2App.instance.mit2DSystem.SetMainCamera(m_MainCamera);
		// Both cameras are handed to mit2DSystem first and then switched off. LayoutMap later
		// passes the main camera object on to SetCamera.
		Project2App.instance.mit2DSystem.SetGUICamera(m_GUICamera);

		m_MainCamera.SetActive(false);
		m_GUICamera.SetActive(false);
		
		// ---------------------------------------------------------------------
		// Link mapmanager with gamedata
		// ---------------------------------------------------------------------
		roleSystem = Project2App.instance.roleSystem;

		// All map building runs as coroutines, so Start returns at once and the work spreads over
		// later frames.
		StartCoroutine(CreateMap());
	}

	/// <summary>
	/// Picks the resource names for the current mode, loads shared prefabs, starts Initialize, then
	/// loads the background, its textures, the road tile prefab and the scene effect.
	/// </summary>
	private IEnumerator CreateMap()
	{
		if (GUILogin.instance != null)
		{
			GUILogin.instance.ShowMessage(GameDataDB.StrID(63), 0.01f);
		}
		string themeName = string.Empty;
		string roadTileResName = string.Empty;
		string destructionResName = string.Empty;

		// These prefabs must be loaded before Initialize starts, because AllocateMap instantiates
		// m_TilePrefab, m_TileSelectorResObj and m_RadiusIndicatorPrefab.
		m_TilePrefab = Resources.Load("Prefabs/Mit2D/Tile") as GameObject;
		m_ClearTilePrefab = Resources.Load("Prefabs/Tiles/NewBaseTile") as GameObject;
		m_BuildingTileResObj = Resources.Load("Prefabs/Tiles/BuildingSprite") as GameObject;
		m_TrapTileResObj = Resources.Load("Prefabs/Tiles/TrapSprite") as GameObject;
		m_TileSelectorResObj = Resources.Load("Prefabs/Selector/TileSelector") as GameObject;
		m_RadiusIndicatorPrefab = Resources.Load("Prefabs/Selector/RadiusIndicator") as GameObject;
		m_DeployMarkerPrefab = Resources.Load("Prefabs/Tiles/DeployMarker") as GameObject;
		yield return 1;
		
		// An active visit overrides the mode set in the inspector, so every later mode check
		// treats the scene as a visit.
		if (Project2App.instance.m_VisitSystem.Visiting == true)
		{
			m_GameMode = ENUM_GameMode.ENUM_GameMode_Visit;
		}

		if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage
		|| m_GameMode == ENUM_GameMode.ENUM_GameMode_Visit)
		{
			ENUM_AccountType accoutType;
			if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
			{
				accoutType = roleSystem.GetRoleData().accountData.accountType;
			}
			else
			{
				accoutType = Project2App.instance.m_VisitSystem.HostRoleData.accountData.accountType;
			}
			// Only event accounts with an event template get themed resources. For a theme T, the
			// road prefab name becomes "TRoadTile" and the destruction library becomes
			// "Tilesets/S_TAnimation". Any other case falls back to the default names.
			if (accoutType == ENUM_AccountType.ENUM_AccountType_Event)
			{
				S_Event_Tmp eventTmp = null;
				if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
				{
					eventTmp = roleSystem.GetRoleData().GetEventTmp();
				}
				else
				{
					eventTmp = Project2App.instance.m_VisitSystem.HostRoleData.GetEventTmp();
				}				
				if (eventTmp == null)
				{
					themeName = "Default";
					roadTileResName = "RoadTile";
					destructionResName = "Tilesets/Destruction";
				}
				else
				{
					themeName = eventTmp.Theme;
					roadTileResName = eventTmp.Theme + "RoadTile";
					destructionResName = "Tilesets/S_" + eventTmp.Theme + "Animation";
				}
			}
			else
			{
				themeName = "Default";
				roadTileResName = "RoadTile";
				destructionResName = "Tilesets/Destruction";
			}

			// Preload Destruction Animation
			GameObject preloadUnit = Instantiate(m_BuildingTileResObj) as GameObject;
			// The preload object sits under the temp container at local z 10 and gets the
			// destruction animation library assigned. This loads the library as soon as the map is
			// set up.
			preloadUnit.transform.parent = m_TempContainer.transform;
			preloadUnit.transform.localPosition = new Vector3(0f, 0f, 10f);
			m_DestructionUnitAnimationLibrary = Resources.Load(destructionResName, typeof(tk2dSpriteAnimation)) as tk2dSpriteAnimation;
			preloadUnit.GetComponent<tk2dSpriteAnimator>().Library = m_DestructionUnitAnimationLibrary;
		}
		else
		{
			// In combat the theme comes from the defending side's role data. destructionResName is
			// never set on this path, and no destruction library is loaded here.
			if (Project2App.instance.combatManager.DefenseSideRoleData.accountData.accountType == ENUM_AccountType.ENUM_AccountType_Event)
			{
				S_Event_Tmp eventTmp = Project2App.instance.combatManager.DefenseSideRoleData.GetEventTmp();
				if (eventTmp == null)
				{
					themeName = "Default";
					roadTileResName = "RoadTile";
				}
				else
				{
					themeName = eventTmp.Theme;
					roadTileResName = eventTmp.Theme + "RoadTile";
				}
			}
			else
			{
				themeName = "Combat";
				roadTileResName = "RoadTile";
			}
			PreloadCombatGameObject();
		}

		yield return 1;
		// Initialize runs its first step and then hands control back. The background and road
		// prefab below are loaded while the tile grid is still being allocated.
		StartCoroutine(Initialize());
		yield return 1;

		// Background
		//-----------------------------------------------------------
		m_Background = GameObject.Instantiate(Resources.Load("Prefabs/Theme/" + themeName + "Background") as GameObject) as GameObject;
		
		// With the "Default" theme this gives the prefab "Prefabs/Theme/DefaultBackground" and the
		// texture base name "S_DefaultBackground". The next lines add "_back" and "_front" to that
		// base name.
		Project2App.instance.BackgroundTextureName = "S_" + themeName + "Background";

		// Three texture preloads run as separate coroutines. Each hands its result to a
		// Set...Texture callback whenever it finishes, in no fixed order.
		StartCoroutine(Project2App.instance.m_TextureManager.PreLoadTexture(Project2App.instance.BackgroundTextureName + "_back", SetBackBackgroundTexture));
		StartCoroutine(Project2App.instance.m_TextureManager.PreLoadTexture(Project2App.instance.BackgroundTextureName + "_front", SetFrontBackgroundTexture));
		StartCoroutine(Project2App.instance.m_TextureManager.PreLoadTexture("S_SpaceBackground", SetSpaceBackgroundTexture));

		//-----------------------------------------------------------

		m_RoadTileResObj = Resources.Load ("Prefabs/Tiles/" + roadTileResName) as GameObject;

		// Load Scene Effect
		GetComponent<SceneEffect>().StartShowEffect(GameObject.Find("SceneEffect"), themeName);

		yield return 1;
	}

	/// <summary>
	/// Resets the per-map state to starting values, then starts AllocateMap with a 64 x 64 grid. In
	/// manage mode it moves the loading bar to 0.6; AllocateMap and LayoutMap move it to 0.8 and
	/// 1.0.
	/// </summary>
	private IEnumerator Initialize()
	{
		if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
		{
			if (GUILogin.instance != null)
			{
				GUILogin.instance.DynamicUpdateLoadingProgressBar(0.6f, 0f);
			}
		}
		// GUIDs start at -1 and template IDs at 0, meaning nothing is being moved or created.
		// m_MoveLock starts true.
		m_MovingBuildingGUID = -1;
		m_MovingBuildingTempleteID = 0;
		m_OnSelectUnit = null;
		m_NewUnitGUID = -1;
		m_NewUnitTempleteID = 0;
		m_SelectingColor = 1.0f;
		m_SelectingSize = 1.0f;
		m_MoveLock = true;

		// 堡壘門與入口
		m_CastleDoor = new List<Tile>();
		m_CastleEntry = new List<Tile>();

		// A*
		m_AStarPath = new List<S_Coor<int>>();
		m_iAStarInputState = 0;
		m_IsAStarStartReady = false;
		m_IsAStarTargetReady = false;
		// The AStar object is kept if it already exists, but the path and node lists are always
		// replaced with empty ones.
		if (m_pAStar == null)
		{
			m_pAStar = new AStar();
		}
		m_PathNodes = new List<S_PathNode>();

		tempTileX = -1;
		tempTileY = -1;

		operateBunkerGUID = -1;
		operateBunkerSlot = -1;

		m_LastOperateTileNo = -1;

		m_MapRebuilding = false;
		m_MapRebuildingCount = 0;

		yield return 1;

		// 64 passes the checks in AllocateMap: 64 & 63 == 0, and 64 lies between 4 and 1024.
		StartCoroutine(AllocateMap(64, 64));		// magic number
		yield return 1;
	}

	/// <summary>
	/// Checks the size, creates one tile GameObject and Tile component per cell, sizes the A* maps
	/// to match, wires the unit editor buttons in manage mode, and then starts LayoutMap.
	/// </summary>
	public IEnumerator AllocateMap(uint sizeX, uint sizeY)
	{
		if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
		{
			if (GUILogin.instance != null)
			{
				GUILogin.instance.DynamicUpdateLoadingProgressBar(0.8f, 0f);
			}
		}
		// The power-of-two test clears the lowest set bit. 64 & 63 == 0 passes, while 48 & 47 ==
		// 32 fails. A failed check only writes an error log, and the sizes below are still taken
		// from the arguments.
		if (!IsInsideMM(sizeX, MIN_MAP_SIZE, MAX_MAP_SIZE + 1) || !IsInsideMM(sizeY, MIN_MAP_SIZE, MAX_MAP_SIZE + 1) || (sizeX & (sizeX - 1)) != 0 || (sizeY & (sizeY - 1)) != 0)
		{
			Debug.LogError("Invalid map size");
		}
		Debug.Log("Allocating map of size " + sizeX + "x" + sizeY);

		m_MapLogX = MathUtility.FindFirstBit(sizeX);
		m_MapLogY = MathUtility.FindFirstBit(sizeY);
		m_MapSizeX = sizeX;
		m_MapSizeY = sizeY;
		m_MapSize = sizeX * sizeY;

		// The tile selector and locating mark exist only in manage mode. In other modes
		// m_LocatingMark stays null when it is passed to each tile's Init.
		if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
		{
			m_TileSelector = GameObject.Instantiate(m_TileSelectorResObj) as GameObject;
			m_TileSelector.SetActive(false);

			m_LocatingMark = GameObject.Instantiate(Resources.Load("Prefabs/Selector/LocatingMark") as GameObject) as GameObject;
			m_LocatingMark.SetActive(false);

		}
		if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
		{
			m_RadiusIndicator = GameObject.Instantiate(m_RadiusIndicatorPrefab) as GameObject;
			m_RadiusIndicator.SetActive(false);
		}
	
		m_TilesObject = new GameObject[m_MapSize];
		m_Tiles = new Tile[m_MapSize];

		uint tileIndex = 0;
		// y is the outer loop and x the inner one, so a tile's index is y * m_MapSizeX + x. On the
		// 64 x 64 grid, (x=3, y=2) gets index 131.
		for (int y = 0; y < m_MapSizeY; ++y)
		{
			for (int x = 0; x < m_MapSizeX; ++x)
			{
				// Places tiles on an isometric diamond. For (x=3, y=2) on a 64-tall map, pixelX =
				// 512 + 70 - 105 = 477 and pixelY = 384 + (63 - 5) * 24 = 1776.
				int pixelX = 512 + (y*35) - (x*35);
				int pixelY = 384 + (((int)m_MapSizeY - 1 - (y+x))*24);
				// Depth follows screen height. The same tile gets z = (1776 + 24 - 10000) *
				// 0.00001 = -0.082, so lower tiles have smaller z. Each tile's top z, set just
				// below, is a further 0.2 lower.
				float zValue = (pixelY + 24 - 10000) * 0.00001f;
				
				//create tile object
				m_TilesObject[tileIndex] = GameObject.Instantiate(m_TilePrefab, new Vector3(pixelX, pixelY, zValue), Quaternion.identity) as GameObject;
				m_TilesObject[tileIndex].transform.parent = m_tilesParent.transform;

				//set proper name
				StringBuilder sb = new StringBuilder();
				sb.Append("tile");
				sb.Append(tileIndex.ToString());
				// The name holds the tile index, for example "tile131".
				m_TilesObject[tileIndex].name = sb.ToString();

				//get tile component reference
				m_Tiles[tileIndex] = m_TilesObject[tileIndex].GetComponent<Tile>();
			
				//init tile
				m_Tiles[tileIndex].Init(tileIndex, (uint)x, (uint)y, this, m_TileSelector, m_LocatingMark);
				
				//set tile topZ
				m_Tiles[tileIndex].SetOnTopZ(zValue - (0.2f));
				++tileIndex;
			}
			// One yield per row spreads the 64 rows over 64 frames instead of blocking a single
			// frame.
			yield return 1;
		}
		yield return 1;
		
		// Building depth scales with MapSize(), so it is set only after the grid size is known.
		buildingZ = (float)MapSize() * -0.001f;
		
		// The path map uses the same width and height as the tile grid, so tile (x, y) and path
		// cell (x, y) refer to the same spot. CreateArray runs after CreatePathMap.
		m_pAStar.CreatePathMap((int)m_MapSizeX, (int)m_MapSizeY);
		yield return 1;
		m_pAStar.CreateArray();
		yield return 1;

		// The unit editor panel starts hidden. Its OK and Cancel buttons are linked to this
		// manager's handlers only in manage mode.
		if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
		{
			m_UnitEditorPanel = GUIHUD.instance.m_UnitEditorPanel;
			m_UnitEditorPanel.SetActive(false);
			m_btnUnitEditorCancel = GUIHUD.instance.m_UnitEditorCancelButton;
			m_btnUnitEditorOK = GUIHUD.instance.m_UnitEditorOKButton;
			m_btnUnitEditorCancel.OnClickUIItem += UnitEditorCancelButtonPressed;
			m_btnUnitEditorOK.OnClickUIItem += UnitEditorOKButtonPressed;
		}
		yield return 1;

		StartCoroutine(LayoutMap());
		yield return 1;
	}

	/// <summary>
	/// Fills the allocated grid from saved data: roads first, then buildings with coordinates, then
	/// traps in combat. In manage mode it also counts busy workers. It then sets up the camera and
	/// calls OnMapCreated.
	/// </summary>
	public IEnumerator LayoutMap()
	{
		if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage || m_GameMode == ENUM_GameMode.ENUM_GameMode_Visit)
		{
			if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
			{
				if (GUILogin.instance != null)
				{
					GUILogin.instance.ShowMessage(GameDataDB.StrID(64), 0.01f);
					GUILogin.instance.DynamicUpdateLoadingProgressBar(1.0f, 0f);
				}
				// The free worker count starts at the current worker maximum. The building loop
				// below takes one away for each building being built or upgraded.
				Project2App.instance.roleSystem.m_PlayerRoleData.tempRoleData.leftWorkerCount 
					= Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Worker);
			}
		
			m_AgentManager = this.gameObject.GetComponent<AgentManager>();
			m_AgentManager.PreLoadAllAgent();
		}

		//Clear existing road data
		if (m_RoadData != null)
		{
			m_RoadData = null;
		}
		if (m_TrapData != null)
		{
			m_TrapData = null;
		}
		if (m_BuildingData != null)
		{
			m_BuildingData = null;
		}
		if (m_TempBuildingData != null)
		{
			m_TempBuildingData = null;
		}

		// Any mode other than these three leaves all four dictionaries null, and the road loop
		// below reads m_RoadData.
		switch (m_GameMode)
		{
		case ENUM_GameMode.ENUM_GameMode_Manage:
			m_RoadData = roleSystem.GetRoleData().roadData;
			m_TrapData = roleSystem.GetRoleData().trapData;
			m_BuildingData = roleSystem.GetRoleData().buildingData;
			m_TempBuildingData = roleSystem.GetRoleData().tempBuildingData;
			break;

		case ENUM_GameMode.ENUM_GameMode_Combat:
			m_RoadData = Project2App.instance.combatManager.DefenseSideRoleData.roadData;
			m_TrapData = Project2App.instance.combatManager.DefenseSideRoleData.trapData;
			m_BuildingData = Project2App.instance.combatManager.DefenseSideRoleData.buildingData;
			m_TempBuildingData = Project2App.instance.combatManager.DefenseSideRoleData.tempBuildingData;
			break;

		case ENUM_GameMode.ENUM_GameMode_Visit:
			m_RoadData = Project2App.instance.m_VisitSystem.HostRoleData.roadData;
			m_BuildingData = Project2App.instance.m_VisitSystem.HostRoleData.buildingData;
			m_TempBuildingData = Project2App.instance.m_VisitSystem.HostRoleData.tempBuildingData;			
			break;
		}

		// Roads are placed before buildings, so the IsClear check for each building already sees
		// the road tiles.
		foreach (KeyValuePair<int, S_RoadData> roadData in m_RoadData)
		{
			if (IsClear(roadData.Value.tmpID, (uint)roadData.Value.x, (uint)roadData.Value.y) == true)
			{
				PlaceUnit(roadData.Value.guid, roadData.Value.tmpID, (uint)roadData.Value.x, (uint)roadData.Value.y);
				//pathmap 0 為可走 1為 走不了
				m_pAStar.SetPathMap(roadData.Value.x, roadData.Value.y, 0);
				// Each road opens four path cells: (x, y), (x-1, y), (x, y-1) and (x-1, y-1). A
				// road at (10, 10) opens (10, 10), (9, 10), (10, 9) and (9, 9).
				m_pAStar.SetPathMap(roadData.Value.x-1, roadData.Value.y, 0);
				m_pAStar.SetPathMap(roadData.Value.x, roadData.Value.y-1, 0);
				m_pAStar.SetPathMap(roadData.Value.x-1, roadData.Value.y-1, 0);
			}
			else
			{
				Debug.LogError("道路編號: " + roadData.Value.guid + "在座標(" + roadData.Value.x + ", " + roadData.Value.y + ")放置失敗, 可能指定位置已有建物或超出範圍!");
			}
			yield return 1;
		}
		
		// A building is placed only if its area is clear and its template type counts as a
		// building unit or a deco.
		foreach (KeyValuePair<int, S_BuildingData> buildingData in m_BuildingData)
		{
			// Buildings with x or y equal to -1 are skipped entirely, including the worker count
			// and the frame yield.
			if (buildingData.Value.x != -1 && buildingData.Value.y != -1)
			{
				S_Unit_Tmp buildingTemplate = GameDataDB.UnitDB.GetData(buildingData.Value.tmpID);

				if (IsClear(buildingData.Value.tmpID, (uint)buildingData.Value.x, (uint)buildingData.Value.y) == true
				&& (C_RoleDataEx.IsBuildingUnit(buildingTemplate.Type) == true || buildingTemplate.Type == ENUM_UnitType.ENUM_UnitType_Deco))
				{
					PlaceUnit(buildingData.Value.guid, buildingData.Value.tmpID, (uint)buildingData.Value.x, (uint)buildingData.Value.y);
				}
				else
				{
					Debug.LogError("建築物編號: " + buildingData.Value.guid + "在座標(" + buildingData.Value.x + ", " + buildingData.Value.y + ")放置失敗, 可能指定位置已有建物或超出範圍!");
				}
				// The worker count drops for any Build or Upgrade building with coordinates,
				// whether or not PlaceUnit ran for it.
				if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
				{
					if (buildingData.Value.state == ENUM_BuildingState.ENUM_BuildingState_Build
					|| buildingData.Value.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
					{
						Project2App.instance.roleSystem.m_PlayerRoleData.tempRoleData.leftWorkerCount--;
					}
				}
				yield return 1;
			}
		}
		// Traps are laid out only in combat mode. Visit mode never loads trap data.
		if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Combat)
		{
			PlaceAllTrap();
		}

		if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
		{
			GUIHUD.instance.UpdateWorkerNumber(Project2App.instance.roleSystem.m_PlayerRoleData.tempRoleData.leftWorkerCount);
		}

		yield return 1;

		// SetupAllBizLocationLv runs only in manage and visit modes, after all buildings are
		// placed.
		if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage || m_GameMode == ENUM_GameMode.ENUM_GameMode_Visit)
		{
			SetupAllBizLocationLv();
		}

		// Camera setup and clearing the input lock list come before OnMapCreated, which is the
		// last step of the whole loading chain.
		SetCamera(Project2App.instance.mit2DSystem.GetMainCameraObject());

		ClearLockInputMenuList();

		yield return 1;

		OnMapCreated();
	}

	public bool IsMapInitialed 
	{
		get { return m_MapInitialed; }
		set { m_MapInitialed = value; }
	}
}
