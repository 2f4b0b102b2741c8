/*
 * Runs the arena PK battle: it sets up bunker buttons, the camera and UI for the defense and
 * attack setup screens, and stores attack deployments per account. It then turns both sides'
 * deployed citizens into troops on a 32 by 32 combat grid and ends the fight on a wipe-out or
 * after 60 seconds. Init must run first, because it builds the arena roads, bunker buttons, input
 * colliders and walkable tiles that everything else reads. A battle runs GetPKRival, then the
 * server fills AddPKOpponentCitizenData, then StartPK starts two InvokeRepeating timers, the death
 * callbacks lead to EndPK, and ExitPK or PKAgain tears the troops down.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using DG.Tweening;

public class PKManager : MonoBehaviour {
	
	/// <summary>
	/// Database ID of the rival role. It is sent by GetPKRival and replaced by OnGetPKRivalDone
	/// with the ID the server returns; it stays -1 until the first reply.
	/// </summary>
	public int m_DefenseSideRoleDBID = -1;
	
	private bool m_DefenseMode;
	public bool DefenseMode {
		get { return m_DefenseMode; }
	}
	
	private bool m_AttackMode;
	public bool AttackMode {
		get { return m_AttackMode; }
	}
	
	private Building m_BuildingArena;
	public Building BuildingArena {
		get { return m_BuildingArena; }
	}
	
	/// <summary>
	/// Three clickable bunkers per side, indexed 0 to 2. LayoutArenaBunker fills them, and the mode
	/// methods switch which side's buttons are enabled.
	/// </summary>
	private tk2dUIItem[] m_DefenseBunkerButton;
	private tk2dUIItem[] m_AttackBunkerButton;
	
	/// <summary>
	/// Set to Battling by StartPK and to End by EndPK.
	/// </summary>
	public ENUM_PKState m_PKState;
	/// <summary>
	/// Opponent deployment keyed by defPos; the tens digit picks the bunker lane and the units
	/// digit picks the wave.
	/// </summary>
	private Dictionary<int, S_PKDefCitizen> m_DefenseSideCitizenData;
	public Dictionary<int, S_PKDefCitizen> DefenseSideCitizenData {
		get { return m_DefenseSideCitizenData; }
	}
	/// <summary>
	/// Minimal role data for the opponent, built in StartPK from the server stats so troops have
	/// citizen and temp-attribute entries to read.
	/// </summary>
	private C_RoleDataEx m_DefenseSideRoleData;
	public C_RoleDataEx DefenseSideRoleData {
		get { return m_DefenseSideRoleData; }
	}
	private List<Troops> m_DefenseTroops;
	public List<Troops> DefenseTroops {
		get { return m_DefenseTroops; }
	}
	
	/// <summary>
	/// This account's saved attack deployment, read in StartPK; each entry's atkPos uses the same
	/// tens-lane and units-wave encoding as defPos.
	/// </summary>
	private List<S_PKAtkCitizen> m_OffenseSideCitizenData;
	private List<Troops> m_OffenseTroops;
	public List<Troops> OffenseTroops {
		get { return m_OffenseTroops; }
	}
	
	/// <summary>
	/// Start cell for each lane, indexed by pos / 10; for example defPos 21 uses index 2, which is
	/// (27, 2), and atkPos 21 uses (4, 29).
	/// </summary>
	private Vector2[] m_DefenseSideDeployCoords = {new Vector2(3, 2), new Vector2(15, 2), new Vector2(27, 2)};
	private Vector2[] m_OffenseSideDeployCoords = {new Vector2(28, 29), new Vector2(16, 29), new Vector2(4, 29)};
	
	private int m_CurrentWave;
	/// <summary>
	/// Living troops left on each side, set from the troop list counts in StartPK and decremented
	/// by the death callbacks; reaching 0 ends the battle.
	/// </summary>
	private int m_DefenseSideCitizenCounter;
	private int m_OffenseSideCitizenCounter;
	public float m_CombatStartTime;
	private float m_CombatTimer;
	
	private ENUM_PKResult m_pkResult;
	public ENUM_PKResult PKResult {
		get { return m_pkResult; }
	}
	
	/// <summary>
	/// Colliders that count as a click on PK UI, so Update keeps the bunker panel open when they
	/// are hit.
	/// </summary>
	public List<BoxCollider> m_EatInputColliders;
	
	/// <summary>
	/// Running index passed to each troop's AIPKTroops.Init, counted separately per side and reset
	/// to 0 in StartPK.
	/// </summary>
	private int m_DefenseTroopsOffsetCounter;
	private int m_OffenseTroopsOffsetCounter;
	
	private GameObject m_CombatTileParent;
	private Dictionary<int, GameObject> m_CombatTile; /*int是戰鬥層地板索引值 , GameObject是戰鬥層地板*/
	//A*演算法初始化寄存
	private AStar m_pAStar;
	/// <summary>
	/// Last successful A* result; a failed search leaves the previous path in place.
	/// </summary>
	private List<S_Coor<int>> m_AStarPath;
	private List<S_PathNode> m_PathNodes;
	private GameObject m_TilePrefab;
	
	void Awake(){
		// Registers itself globally so other systems, and OnGetPKRivalDone, can reach this
		// manager.
		Project2App.instance.pkManager = this;
	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// A click on empty space in either setup mode closes the bunker panel and clears
		// selectors, unless it hit a listed collider or the mini citizen list is open.
		if(Input.GetMouseButtonDown(0)){
			if(m_DefenseMode || m_AttackMode){
				if(!IsOnEatInputCollider() && !Singleton<GUICitizenListNew_Mini>.instance.gameObject.activeInHierarchy){
					Singleton<GUIPKBunker>.instance.Close();
					HideAllBunkerSelector();
				}
			}
		}
	}
	
	/// <summary>
	/// Order matters: the arena road data must exist before InitCombatTile reads it, and the bunker
	/// buttons must exist before ResetEatInputColliders collects their colliders.
	/// </summary>
	public void Init(Building buildingArena){
		m_BuildingArena = buildingArena;
		m_DefenseSideCitizenData = new Dictionary<int, S_PKDefCitizen>();
		
		//A*演算法初始化寄存
		m_PathNodes = new List<S_PathNode>();
		//戰鬥區塊Prefab
		m_TilePrefab = Resources.Load("Prefabs/Tiles/CombatTile") as GameObject;
		
		Project2App.instance.mapManager.CreateArenaMap();
		Project2App.instance.mapManager.CreateArenaRoadData();
		Project2App.instance.mapManager.LayoutArenaRoad();
		LayoutArenaBunker();
		ResetEatInputColliders();
		
		//初始化戰鬥區塊
		InitCombatTile();
	}
	
	//初始化戰鬥區塊
	public void InitCombatTile(){
		//戰鬥區塊Gameobject
		m_CombatTileParent = GameObject.Find("PKCombatTile");
		// Recreated on each call, so tiles from an earlier Init are no longer tracked here.
		m_CombatTile = new Dictionary<int, GameObject>();
		
		//初始化寄存器
		InitializeAStar();
	}
	
	/// <summary>
	/// Moves the main camera to x 8192, where the bunker buttons from LayoutArenaBunker sit (about
	/// x 7706 to 8678). Only defense bunkers stay clickable, so a click opens the panel in defense
	/// mode.
	/// </summary>
	public void EnterDefenseMode(){
		m_DefenseMode = true;
		m_AttackMode = false;
		GUIHUD.instance.OpenPKDefenseMenu();
		HideAllBunkerSelector();
		
		Project2App.instance.mit2DSystem
			.GetMainCameraObject().transform.position = new Vector3(8192, 0, Project2App.instance.mit2DSystem.GetMainCameraObject().transform.position.z);
		Project2App.instance.mit2DSystem
			.GetMainCamera().ZoomFactor = 0.8f;
		
		for(int i = 0; i < 3; ++i){
			m_DefenseBunkerButton[i].enabled = true;
			m_AttackBunkerButton[i].enabled = false;
		}
	}
	
	/// <summary>
	/// Both mode flags go false, so Update stops handling clicks. The building GUI comes back and
	/// the camera returns to the arena building on the normal map.
	/// </summary>
	public void ExitDefenseMode(){
		m_DefenseMode = false;
		m_AttackMode = false;
		GUIHUD.instance.ClosePKDefenseMenu();
		Singleton<GUIPKBunker>.instance.Close();
		HideAllBunkerSelector();
		
		Singleton<GUIBuilding>.instance.gameObject.SetActive(true);
		
		m_BuildingArena.LocatedTile.OnSelect();
		Mit2DCamera.MoveToBuilding(m_BuildingArena.m_GUID, null);
	}
	
	/// <summary>
	/// Same camera placement as defense mode, but only the attack bunkers respond to clicks.
	/// </summary>
	public void EnterAttackMode(){
		m_DefenseMode = false;
		m_AttackMode = true;
		GUIHUD.instance.OpenPKAttackMenu();
		
		Project2App.instance.mit2DSystem
			.GetMainCameraObject().transform.position = new Vector3(8192, 0, Project2App.instance.mit2DSystem.GetMainCameraObject().transform.position.z);
		Project2App.instance.mit2DSystem
			.GetMainCamera().ZoomFactor = 0.8f;
		
		for(int i = 0; i < 3; ++i){
			m_DefenseBunkerButton[i].enabled = false;
			m_AttackBunkerButton[i].enabled = true;
		}
	}
	
	/// <summary>
	/// Also serves as the last step of ExitPK, returning from a finished battle to the town view.
	/// </summary>
	public void ExitAttackMode(){
		m_DefenseMode = false;
		m_AttackMode = false;
		GUIHUD.instance.ClosePKAttackMenu();
		Singleton<GUIPKBunker>.instance.Close();
		HideAllBunkerSelector();
		
		Singleton<GUIBuilding>.instance.gameObject.SetActive(true);
		
		m_BuildingArena.LocatedTile.OnSelect();
		Mit2DCamera.MoveToBuilding(m_BuildingArena.m_GUID, null);
	}
	
	/// <summary>
	/// Spawns three buttons per side at fixed world positions. The name suffix i is the index that
	/// the click handlers later parse back out, so names and array slots must stay in step.
	/// </summary>
	public void LayoutArenaBunker(){
		Vector3[] defPosition = {new Vector3(8130, 312, -0.19664f), new Vector3(7919, 168, -0.19808f), new Vector3(7706, 24, -0.19952f)};
		Vector3[] atkPosition = {new Vector3(8258, -360, -0.20336f), new Vector3(8468, -216, -0.20192f), new Vector3(8678, -72, -0.20048f)};
		
		GameObject bunkerPrefab = Resources.Load("Prefabs/PK/PKDefenseBunkerButton") as GameObject;
		m_DefenseBunkerButton = new tk2dUIItem[3];
		for(int i = 0; i < 3; i++){
			GameObject clone = Instantiate(bunkerPrefab) as GameObject;
			clone.name = "PKDefenseBunkerButton"+i.ToString();
			clone.transform.parent = gameObject.transform;
			clone.transform.position = defPosition[i];
			
			m_DefenseBunkerButton[i] = clone.GetComponent<tk2dUIItem>();
			m_DefenseBunkerButton[i].OnClickUIItem += OnDefenseBunkerButtonClick;
		}
		
		bunkerPrefab = Resources.Load("Prefabs/PK/PKAttackBunkerButton") as GameObject;
		m_AttackBunkerButton = new tk2dUIItem[3];
		
		for(int i = 0; i < 3; ++i){
			GameObject clone = Instantiate(bunkerPrefab) as GameObject;
			clone.name = "PKAttackBunkerButton"+i.ToString();
			clone.transform.parent = gameObject.transform;
			clone.transform.position = atkPosition[i];
			
			m_AttackBunkerButton[i] = clone.GetComponent<tk2dUIItem>();
			m_AttackBunkerButton[i].OnClickUIItem += OnAttackBunkerButtonClick;
		}
	}
	
	/// <summary>
	/// Stores the attack slot assignment for this account. citizenGUID -1 empties a slot, and a
	/// citizen already placed elsewhere is swapped with whoever held the target slot. Example: slot
	/// 0 holds A and slot 11 holds B; deploying A to 11 gives slot 0 B and slot 11 A. Returns false
	/// without saving if the position, arena building, templates or citizen type fail the checks.
	/// </summary>
	public bool PKAtkCitizenDeploy(int pos, int citizenGUID){
		// Only these nine codes are accepted: lanes 0 to 2 in the tens digit and waves 0 to 2 in
		// the units digit.
		if(pos != 0 && pos != 1 && pos != 2 && pos != 10 && pos != 11 && pos != 12 && pos != 20 && pos != 21 && pos != 22){
			Debug.LogError("佈署位置錯誤!");
			return false;
		}
		
		S_BuildingData arenaData = (S_BuildingData)Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Colosseum);
		if(arenaData == null){
			Debug.LogError("無法取得建築物資料!");
			return false;
		}
		
		S_Unit_Tmp arenaTmpData = (S_Unit_Tmp)GameDataDB.UnitDB.GetData(arenaData.tmpID);
		if(arenaTmpData == null){
			Debug.LogError("無法取得場景單位樣版!");
			return false;
		}
		
		// An arena that is still Incomplete cannot take deployments.
		if(arenaData.state == ENUM_BuildingState.ENUM_BuildingState_Incomplete){
			Debug.LogError("建築物狀態不正確!");
			return false;
		}
		
		if(citizenGUID != -1){
			S_CitizenData citizenData = Project2App.instance.roleSystem.GetRoleData().citizenData[citizenGUID];
			if(citizenData == null){
				Debug.LogError("無法取得居民資料!");
				return false;
			}
			
			S_Citizen_Tmp citizenTmpData = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
			if(citizenTmpData == null){
				Debug.LogError("無法取得居民樣版!");
				return false;
			}
			
			// Citizens of type STUFF cannot fight.
			if(citizenTmpData.Type == ENUM_CitizenType.ENUM_CitizenType_STUFF){
				Debug.LogError("居民類型錯誤!");
				return false;
			}
		}
		
		string accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;
		List<S_PKAtkCitizen> pkAttackCitizens = null;
		// Deployments live in the game system data keyed by account name, not in role data, so
		// they persist through SaveData below.
		Project2App.GetGameSystemData().PKAttackCitizens.TryGetValue(accountName, out pkAttackCitizens);
		
		if(pkAttackCitizens == null){ //第一次佈署
			pkAttackCitizens = new List<S_PKAtkCitizen>();
			Project2App.GetGameSystemData().PKAttackCitizens.Add(accountName, pkAttackCitizens);
		}
		else if(citizenGUID != -1){ //曾經佈署過(判斷該次佈署的居民是否原本已佈署過)
			// If the citizen already occupies slot i, slot i takes the citizen currently at the
			// target position, or becomes empty; the target itself is overwritten in the next
			// loop.
			for(int i = 0; i < pkAttackCitizens.Count; ++i){
				if(pkAttackCitizens[i].citizenGUID == citizenGUID){ //佈署的居民在其他佈署位置原本有人
					bool assign = false;
					for(int j = 0; j < pkAttackCitizens.Count; ++j){ //尋找被佈署的位置是否有已佈署的居民
						if(pkAttackCitizens[j].atkPos == pos && pkAttackCitizens[j].citizenGUID != -1){
							pkAttackCitizens[i].citizenGUID = pkAttackCitizens[j].citizenGUID;
							assign = true;
							break;
						}
					}
					
					if(!assign){ //被換上的位置沒有人
						pkAttackCitizens[i].citizenGUID = -1;
					}
				}
			}
		}
		
		// Puts the citizen into the existing entry for this position, or appends a new entry if
		// the position was never used.
		bool assigned = false;
		for(int i = 0; i < pkAttackCitizens.Count; ++i){
			if(pkAttackCitizens[i].atkPos == pos){
				pkAttackCitizens[i].citizenGUID = citizenGUID;
				assigned = true;
				break;
			}
		}
		
		//某個佈署位置第一次佈署
		if(!assigned){
			S_PKAtkCitizen pkAtkCitizenData = new S_PKAtkCitizen();
			pkAtkCitizenData.atkPos = pos;
			pkAtkCitizenData.citizenGUID = citizenGUID;
			pkAttackCitizens.Add(pkAtkCitizenData);
		}
		
		Project2App.instance.m_GameDataManager.SaveData();
		
		return true;
	}
	
	private void OnDefenseBunkerButtonClick(tk2dUIItem clickedUIItem){
		// Reads the single digit after the name prefix set in LayoutArenaBunker, so
		// "PKDefenseBunkerButton2" gives 2.
		int index = Convert.ToInt32(clickedUIItem.gameObject.name.Substring("PKDefenseBunkerButton".Length, 1));
		HideAllBunkerSelector();
		m_DefenseBunkerButton[index].transform.Find("SelectorGraphic").gameObject.SetActive(true);
		// The first argument is 0 for the defense panel here and 1 for the attack handler below.
		Singleton<GUIPKBunker>.instance.Open(0, index);
	}
	
	private void OnAttackBunkerButtonClick(tk2dUIItem clickedUIItem){
		int index = Convert.ToInt32(clickedUIItem.gameObject.name.Substring("PKAttackBunkerButton".Length, 1));
		HideAllBunkerSelector();
		m_AttackBunkerButton[index].transform.Find("SelectorGraphic").gameObject.SetActive(true);
		Singleton<GUIPKBunker>.instance.Open(1, index);
	}
	
	/// <summary>
	/// Expects both button arrays to hold three entries, so it can only run after
	/// LayoutArenaBunker.
	/// </summary>
	public void HideAllBunkerSelector(){
		for(int i = 0; i < 3; ++i){
			m_DefenseBunkerButton[i].transform.Find("SelectorGraphic").gameObject.SetActive(false);
			m_AttackBunkerButton[i].transform.Find("SelectorGraphic").gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Counts the player's own defense slots holding a citizen (not -1) and returns true at 5 or
	/// more.
	/// </summary>
	public bool IsDefenseCitizenReachMax(){
		int counter = 0;
		foreach(KeyValuePair<int, S_PKDefCitizen> kp in Project2App.instance.roleSystem.GetRoleData().pkDefCitizen){
			if(kp.Value.citizenGUID != -1){
				++counter;
			}
		}
		
		if(counter >= 5){ //一個房間最多5個人
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Same 5-citizen check on this account's attack deployment; an account with no saved
	/// deployment has room.
	/// </summary>
	public bool IsAttackCitizenReachMax(){
		string accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;
		List<S_PKAtkCitizen> pkAttackCitizens = null;
		Project2App.GetGameSystemData().PKAttackCitizens.TryGetValue(accountName, out pkAttackCitizens);
		
		if(pkAttackCitizens == null){ //尚未佈署過
			return false;
		}
		
		int counter = 0;
		for(int i = 0; i < pkAttackCitizens.Count; ++i){
			if(pkAttackCitizens[i].citizenGUID != -1){
				++counter;
			}
		}
		
		if(counter >= 5){ //一個房間最多5個人
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Clears old opponent data before requesting, so AddPKOpponentCitizenData fills a fresh
	/// dictionary as the reply arrives.
	/// </summary>
	public void GetPKRival(){
		m_DefenseSideCitizenData.Clear();
		JsonSlot_PK.GetPKRival(m_DefenseSideRoleDBID);
	}
	
	public void OnGetPKRivalDone(JSONPG_StoC_GetPKRivalResult getPKRivalResult){
		GUIHUD.instance.RefreshPKDefenseSidePanel(getPKRivalResult);
		// Stores the returned rival ID so the next GetPKRival call sends it.
		if(Project2App.instance.pkManager != null){
			Project2App.instance.pkManager.m_DefenseSideRoleDBID = getPKRivalResult.iRoleDBID;
		}
	}
	
	public void AddPKOpponentCitizenData(S_PKDefCitizen pkDefCitizen){ //Json proxy（防禦方）
		// Keyed by defPos: a second citizen at the same position is ignored and the first stays.
		if(!m_DefenseSideCitizenData.ContainsKey(pkDefCitizen.defPos)){
			m_DefenseSideCitizenData.Add(pkDefCitizen.defPos, pkDefCitizen);
		}
	}
	
	//初始化部隊
	public void StartPK(){
		string accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;
		// Reads the current account's deployment saved by PKAtkCitizenDeploy.
		Project2App.GetGameSystemData().PKAttackCitizens.TryGetValue(accountName, out m_OffenseSideCitizenData);
		
		// Builds opponent role data only from occupied positions, copying the server's level, HP,
		// attack and defense, and adds empty attribute tables for the troop AI.
		m_DefenseSideRoleData = new C_RoleDataEx();
		foreach(KeyValuePair<int, S_PKDefCitizen> kp in m_DefenseSideCitizenData){
			if(kp.Value.citizenGUID == -1){
				continue;
			}
			S_CitizenData _citizen = new S_CitizenData();
			_citizen.guid = kp.Value.citizenGUID;
			_citizen.tmpID = kp.Value.tmpID;
			_citizen.normalLV = kp.Value.normalLV;
			_citizen.maxHP = kp.Value.maxHP;
			_citizen.attack = kp.Value.attack;
			_citizen.defense = kp.Value.defense;
			m_DefenseSideRoleData.citizenData.Add(kp.Value.citizenGUID, _citizen);
			
			S_TempCitizenData _temp = new S_TempCitizenData();
			_temp.citizenAttr = new S_CharAttr();
			_temp.citizenAttr.table = new S_CharAttr_Table();
			_temp.citizenAttr.final = new S_CharAttr_Final();
			m_DefenseSideRoleData.tempCitizenData.Add(kp.Value.citizenGUID, _temp);
		}
		
		CreateAllTroops();
		m_DefenseSideCitizenCounter = m_DefenseTroops.Count;
		m_OffenseSideCitizenCounter = m_OffenseTroops.Count;
		
		// If either side has no troops, it returns here: no timers start and the state stays
		// unchanged.
		if(m_DefenseSideCitizenCounter <= 0 || m_OffenseSideCitizenCounter <= 0){
			return;
		}
		
		m_CurrentWave = 0;
		
		ResetAllCombatTile(); //重設戰鬥層地板
		
		m_DefenseTroopsOffsetCounter = 0;
		m_OffenseTroopsOffsetCounter = 0;
		m_PKState = ENUM_PKState.ENUM_PKState_Battling;
		m_pkResult = ENUM_PKResult.ENUM_PKResult_None;
		GUIHUD.instance.OpenPKCountDownTimerMenu();
		GUIHUD.instance.m_PKDefenseSideCitizenPanel.SetActive(false);
		GUIHUD.instance.m_PKAttackSidePanel.SetActive(false);
		Singleton<GUIPKBunker>.instance.Close();
		
		// Attack bunkers are disabled during the fight so deployment cannot change.
		for(int i = 0; i < 3; ++i){
			m_AttackBunkerButton[i].enabled = false;
		}
		
		//部隊波的時間Timer
		InvokeRepeating("SendTroops", 1, 1);
		//戰鬥時間Timer
		m_CombatStartTime = Time.time;
		// The near-zero delay makes the countdown text update almost at once instead of after the
		// first second.
		InvokeRepeating("UpdateTimer", 0.0001f, 1);
	}
	
	/// <summary>
	/// Spawns one troop object per occupied slot on each side and places it at its lane's start
	/// cell. A missing template or prefab returns early, so later citizens get no troop, and
	/// StartPK's counters only count the troops that were created.
	/// </summary>
	private void CreateAllTroops(){
		//初始化
		m_DefenseTroops = new List<Troops>();
		m_OffenseTroops = new List<Troops>();

		foreach(KeyValuePair<int, S_PKDefCitizen> kp in m_DefenseSideCitizenData){
			if(kp.Value.citizenGUID != -1){
				S_Citizen_Tmp _CitizenTmpData = GameDataDB.CitizenDB.GetData(kp.Value.tmpID);
				if(_CitizenTmpData == null){
					return;
				}
				
				GameObject _CitizenPrefab = Resources.Load("Prefabs/Agent/A_"+_CitizenTmpData.ResID) as GameObject;
				if(_CitizenPrefab == null){
					Debug.LogWarning("找不到居民prefab: Prefabs/Agent/A_"+_CitizenTmpData.ResID);
					return;
				}
				
				GameObject troopsObj = Instantiate(_CitizenPrefab) as GameObject;
				 
				Troops troops = new Troops();
				troops.guid = kp.Value.citizenGUID;
				troops.buffTmpID = -1;
				troops.buffEndTime = 0;
				troops.gameObject = troopsObj;
				troops.gameObject.name = "PKDefenseTroops" + troops.guid.ToString();
				
				troops.gameObject.AddComponent<AIPKTroops>();
				troops.ai = troops.gameObject.GetComponent<AIPKTroops>();
				// Each troop gets its guid, its own Troops record and the per-side offset index.
				troops.gameObject.GetComponent<AIPKTroops>().Init(ENUM_SIDE.ENUM_SIDE_DEFENSE, troops.guid, troops, m_DefenseTroopsOffsetCounter);
				troops.ai.m_CorrectionTime = 0;
				// defPos / 10 selects the lane; for example 12 gives index 1, cell (15, 2).
				troops.gameObject.GetComponent<AIPKTroops>().InitPosition((int)m_DefenseSideDeployCoords[kp.Value.defPos / 10].x, (int)m_DefenseSideDeployCoords[kp.Value.defPos / 10].y);
				++m_DefenseTroopsOffsetCounter;
				
				m_DefenseTroops.Add(troops);
			}
		}
		
		for(int i = 0; i < m_OffenseSideCitizenData.Count; ++i){
			if(m_OffenseSideCitizenData[i].citizenGUID != -1){
				S_CitizenData playerCitizenData = Project2App.instance.roleSystem.GetRoleData().citizenData[m_OffenseSideCitizenData[i].citizenGUID];
				if(playerCitizenData == null){
					return;
				}
				
				S_Citizen_Tmp _CitizenTmpData = GameDataDB.CitizenDB.GetData(playerCitizenData.tmpID);
				if(_CitizenTmpData == null){
					return;
				}
				
				GameObject _CitizenPrefab = Resources.Load("Prefabs/Agent/A_"+_CitizenTmpData.ResID) as GameObject;
				if(_CitizenPrefab == null){
					Debug.LogWarning("找不到居民prefab: Prefabs/Agent/A_"+_CitizenTmpData.ResID);
					return;
				}
				
				GameObject troopsObj = Instantiate(_CitizenPrefab) as GameObject;
				 
				Troops troops = new Troops();
				troops.guid = m_OffenseSideCitizenData[i].citizenGUID;
				troops.buffTmpID = -1;
				troops.buffEndTime = 0;
				troops.gameObject = troopsObj;
				troops.gameObject.name = "PKOffenseTroops" + troops.guid.ToString();
				// Only offense troops get this tag; defense troops keep the prefab's tag.
				troops.gameObject.tag = "OffenseSide";
				
				troops.gameObject.AddComponent<AIPKTroops>();
				troops.ai = troops.gameObject.GetComponent<AIPKTroops>();
				troops.gameObject.GetComponent<AIPKTroops>().Init(ENUM_SIDE.ENUM_SIDE_OFFENSE, troops.guid, troops, m_OffenseTroopsOffsetCounter);
				troops.ai.m_CorrectionTime = 0;
				troops.gameObject.GetComponent<AIPKTroops>().InitPosition((int)m_OffenseSideDeployCoords[m_OffenseSideCitizenData[i].atkPos / 10].x, (int)m_OffenseSideDeployCoords[m_OffenseSideCitizenData[i].atkPos / 10].y);
				++m_OffenseTroopsOffsetCounter;
				
				m_OffenseTroops.Add(troops);
			}
		}
	}
	
	/// <summary>
	/// On each tick, starts combat for troops on both sides whose position has units digit equal to
	/// the current wave, and plays a voice sound chosen by template sex. After wave 2 it cancels
	/// itself. A failed data lookup returns before the wave counter moves, so that wave is tried
	/// again next tick.
	/// </summary>
	private void SendTroops(){
		foreach(KeyValuePair<int, S_PKDefCitizen> kp in m_DefenseSideCitizenData){
			if(kp.Value.defPos % 10 == m_CurrentWave && kp.Value.citizenGUID != -1){
				S_Citizen_Tmp _CitizenTmpData = GameDataDB.CitizenDB.GetData(kp.Value.tmpID);
				if(_CitizenTmpData == null){
					return;
				}
				
				// Looks up the troop created in CreateAllTroops by guid.
				Troops troops = FindDefenseTroops(kp.Value.citizenGUID);
				troops.gameObject.GetComponent<AIPKTroops>().BeginCombat();
				if(_CitizenTmpData.SexType == ENUM_SexType.ENUM_SexType_Male){
					Project2App.PlaySoundEffectOneShotByGUID(20203);
				}
				else if(_CitizenTmpData.SexType == ENUM_SexType.ENUM_SexType_Female){
					Project2App.PlaySoundEffectOneShotByGUID(20204);
				}
				else{//跟男生一樣
					//Bug-#000032【音波】【建議】角色音效誤植
					//Bug-#000032 居民沒有性別
					Project2App.PlaySoundEffectOneShotByGUID(20203);
				}
			}
		}
		
		for(int i = 0; i < m_OffenseSideCitizenData.Count; ++i){
			if(m_OffenseSideCitizenData[i].atkPos % 10 == m_CurrentWave && m_OffenseSideCitizenData[i].citizenGUID != -1){
				S_CitizenData playerCitizenData = Project2App.instance.roleSystem.GetRoleData().citizenData[m_OffenseSideCitizenData[i].citizenGUID];
				if(playerCitizenData == null){
					return;
				}
				
				S_Citizen_Tmp _CitizenTmpData = GameDataDB.CitizenDB.GetData(playerCitizenData.tmpID);
				if(_CitizenTmpData == null){
					return;
				}
				
				Troops troops = FindOffenseTroops(m_OffenseSideCitizenData[i].citizenGUID);
				troops.gameObject.GetComponent<AIPKTroops>().BeginCombat();
				if(_CitizenTmpData.SexType == ENUM_SexType.ENUM_SexType_Male){
					Project2App.PlaySoundEffectOneShotByGUID(20203);
				}
				else if(_CitizenTmpData.SexType == ENUM_SexType.ENUM_SexType_Female){
					Project2App.PlaySoundEffectOneShotByGUID(20204);
				}
				else{//跟男生一樣
					//Bug-#000032【音波】【建議】角色音效誤植
					//Bug-#000032 居民沒有性別
					Project2App.PlaySoundEffectOneShotByGUID(20203);
				}
			}
		}
		
		// Three ticks cover waves 0, 1 and 2, for example defPos 22 starts on the third tick,
		// about 3 seconds after StartPK.
		++m_CurrentWave;
		if(m_CurrentWave >= 3){
			CancelInvoke("SendTroops");
		}
	}
	
	//防禦方部隊死掉通知進攻方把目標清掉
	public void OnDefenseTroopsDead(int guid){
	    // Only living attackers (hp above 0) that target this exact defense guid are told to drop
	    // their target.
	    for(int i = 0; i < m_OffenseTroops.Count; ++i){
			if(m_OffenseTroops[i].gameObject != null){
				if(m_OffenseTroops[i].ai.m_TempCitizenData.hp > 0){ //判斷這個進攻方部隊活著
					AIPKTroops ai = m_OffenseTroops[i].gameObject.GetComponent<AIPKTroops>();
					if(ai != null && ai.m_TargetTroops != null){
						if(ai.m_TargetTroops.m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE && ai.m_TargetTroops.m_GUID == guid){
							ai.OnEnemyTroopsDead();
						}
					}
				}
			}
		}
        
        --m_DefenseSideCitizenCounter;
		if(m_DefenseSideCitizenCounter == 0){ //戰鬥結束
			EndPK();
		}
	}
	
	/// <summary>
	/// Mirror of OnDefenseTroopsDead: clears living defenders' targets on the dead attacker and
	/// ends the battle when no attackers remain.
	/// </summary>
	public void OnOffenseTroopsDead(int guid){
		for(int i = 0; i < m_DefenseTroops.Count; ++i){
			if(m_DefenseTroops[i].gameObject != null){
				if(m_DefenseTroops[i].ai.m_TempCitizenData.hp > 0){ //判斷這個防禦方部隊活著
					AIPKTroops ai = m_DefenseTroops[i].gameObject.GetComponent<AIPKTroops>();
					if(ai != null && ai.m_TargetTroops != null){
						if(ai.m_TargetTroops.m_Side == ENUM_SIDE.ENUM_SIDE_OFFENSE && ai.m_TargetTroops.m_GUID == guid){
							ai.OnEnemyTroopsDead();
						}
					}
				}
			}
		}
		
        --m_OffenseSideCitizenCounter;
		if(m_OffenseSideCitizenCounter == 0){ //戰鬥結束
			EndPK();
		}
	}
	
	/// <summary>
	/// Stops each troop's AITroops and removes its AIPKTroops component but leaves the objects in
	/// place until PrepareExitPK destroys them. The result is Lose if the attackers reached 0,
	/// otherwise Win if the defenders reached 0, otherwise Draw, which is the case when the
	/// 60-second timer ends the fight.
	/// </summary>
	public void EndPK(){
		for(int i = 0; i < m_DefenseTroops.Count; ++i){
			if(m_DefenseTroops[i].gameObject != null){
				AITroops ai = m_DefenseTroops[i].gameObject.GetComponent<AITroops>();
				if(ai != null){
					ai.Stop();
				}
				
				AIPKTroops combat = m_DefenseTroops[i].gameObject.GetComponent<AIPKTroops>();
				if(combat != null){
					Destroy(combat);
				}
			}
		}
		
		for(int i = 0; i < m_OffenseTroops.Count; ++i){
			if(m_OffenseTroops[i].gameObject != null){
				AITroops ai = m_OffenseTroops[i].gameObject.GetComponent<AITroops>();
				if(ai != null){
					ai.Stop();
				}
				
				AIPKTroops combat = m_OffenseTroops[i].gameObject.GetComponent<AIPKTroops>();
				if(combat != null){
					Destroy(combat);
				}
			}
		}
		
		if(m_OffenseSideCitizenCounter == 0){
			m_pkResult = ENUM_PKResult.ENUM_PKResult_Lose;
		}
		else if(m_DefenseSideCitizenCounter == 0){
			m_pkResult = ENUM_PKResult.ENUM_PKResult_Win;
		}
		else{
			m_pkResult = ENUM_PKResult.ENUM_PKResult_Draw;
		}
		
		m_PKState = ENUM_PKState.ENUM_PKState_End;
		
		// A 2-second delay before the summary menu opens.
		Invoke("OpenPKSummaryMenu", 2);
	}
	
	private void OpenPKSummaryMenu(){
		GUIHUD.instance.OpenPKSummaryMenu();
	}
	
	/// <summary>
	/// Destroys every troop object, empties both lists and cancels all pending invokes on this
	/// component, including the wave and timer loops.
	/// </summary>
	private void PrepareExitPK(){
		if(m_DefenseTroops != null){
			for(int i = 0; i < m_DefenseTroops.Count; ++i){
				if(m_DefenseTroops[i].gameObject != null){
					Destroy(m_DefenseTroops[i].gameObject);
				}
			}
			m_DefenseTroops.Clear();
		}
		
		if(m_OffenseTroops != null){
			for(int i = 0; i < m_OffenseTroops.Count; ++i){
				if(m_OffenseTroops[i].gameObject != null){
					Destroy(m_OffenseTroops[i].gameObject);
				}
			}
			m_OffenseTroops.Clear();
		}

		CancelInvoke();
	}
	
	/// <summary>
	/// Clears the battle and goes back to the town view.
	/// </summary>
	public void ExitPK(){
		PrepareExitPK();
		ExitAttackMode();
	}

	/// <summary>
	/// Clears the battle and goes straight back to attack setup for another fight.
	/// </summary>
	public void PKAgain(){
		PrepareExitPK();
		EnterAttackMode();
	}
	
	/// <summary>
	/// Linear search by guid; returns null if no troop has that guid.
	/// </summary>
	public Troops FindDefenseTroops(int guid){
		for(int i = 0; i < m_DefenseTroops.Count; ++i){
			if(m_DefenseTroops[i].guid == guid){
				return m_DefenseTroops[i];
			}
		}
		
		return null;
	}
	
	public Troops FindOffenseTroops(int guid){
		for(int i = 0; i < m_OffenseTroops.Count; ++i){
			if(m_OffenseTroops[i].guid == guid){
				return m_OffenseTroops[i];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Elapsed time is measured from m_CombatStartTime. The display shows 60 minus elapsed,
	/// rounded; for example 12.6 seconds elapsed shows 47 seconds, and at 60 or more EndPK is
	/// called.
	/// </summary>
	private void UpdateTimer(){
		m_CombatTimer = Time.time - m_CombatStartTime;
		if(m_CombatTimer >= 60f){//60秒
			EndPK();
		}
		
		TimeSpan span = new TimeSpan(0, 0, (int)Math.Round(60f - m_CombatTimer));

		GUIHUD.instance.m_PKTimerText.text = Mit2DUtility.TimeSpanToString(span);
	}
	
	//增加戰鬥區塊
	private bool AddCombatTile(int x, int y){
		// Returns false when a tile already exists at this index, so overlapping road blocks
		// create each cell only once.
		int index = GetCombatTileIndex(x, y);
		
		//如果存在索引值相同的戰鬥區塊
		if(m_CombatTile.ContainsKey(index)){
			return false;
		}
		
		GameObject clone = Instantiate(m_TilePrefab) as GameObject;
		clone.transform.parent = m_CombatTileParent.transform;
		clone.name = "PKCombatTile" + index.ToString();
		clone.GetComponent<CombatTile>().Init(index, x, y, true);
		// Tiles are created hidden; they serve as occupancy markers, not visuals.
		clone.renderer.enabled = false;
		
		m_CombatTile.Add(index, clone);
		
		return true;
	}
	
	//重設地板佔有
	public void ResetAllCombatTile(){
		foreach(KeyValuePair<int, GameObject> kp in m_CombatTile){
			kp.Value.GetComponent<CombatTile>().SetOccupy(false);
		}
	}
	
	//取得指定戰鬥區塊
	public GameObject GetCombatTile(int x, int y){
		int index = GetCombatTileIndex(x, y);
		
		if(m_CombatTile.ContainsKey(index)){
			return m_CombatTile[index];
		}
		else{
			return null;
		}
	}
	
	//計算指定戰鬥區塊的index
	public int GetCombatTileIndex(int x, int y){
		return x + 32 * y;
	}
	
	//A*初始化，建立戰鬥區塊
	public void InitializeAStar(){
		if(null == m_pAStar){
			m_pAStar = new AStar();
		}
		
		//建立A*節點workspace
		m_pAStar.CreatePathMap(32, 32); //建立可以容納指定寬w與高h的路徑地圖(實際上就是圖的ver和edge產生了)
		//建立一個佈滿指定節點數的陣列(像草稿紙的陣列，可以隨時被釋放)
		m_pAStar.CreateArray();

		//清空戰鬥區塊
		m_CombatTile.Clear();
		
		/*針對競技場建置*/
		foreach(KeyValuePair<int, S_RoadData> kp in Project2App.instance.mapManager.ArenaRoadData){
			int x = kp.Value.x * 2 + 1;
			int y = kp.Value.y * 2 + 1;
			
			int startX = x - 3;
			int startY = y - 3;
			
			int endX = x;
			int endY = y;

			for(int i = startX; i <= endX; ++i){
				for(int j = startY; j <= endY; ++j){
					//設定成可走
					m_pAStar.SetPathMap(i, j, 0);
					
					//加入戰鬥區塊
					AddCombatTile(i, j);
				}
			}
		}
	}
	
	//開始進行尋找路徑
	public bool AStarFindPath(int StartX, int StartY, int TargetX, int TargetY){
		//目前為A*8方向的搜尋
		m_pAStar.SetDirection(true);
		//設置A*的起點(先把起點加入openlist)
		m_pAStar.SetStart(StartX, StartY);
		//設置A*的終點
		m_pAStar.SetTarget(TargetX, TargetY);
		//如果路徑存在，ret等於1
		if(m_pAStar.FindPath() == 1){
			m_AStarPath = m_pAStar.GetPath(); /*一個座標路徑陣列，這個座標路徑會找起始點到終點最短的路徑*/
			m_pAStar.SetDirection(false); /*把目前A*設定為4方向的搜尋，為後來其他功能製作的前處理*/
			return true;
		}
		m_pAStar.SetDirection(false);
		return false;
	}
	
	/// <summary>
	/// Turns the cached path into nodes that each hold a cell and the direction to the next cell;
	/// the final node gets INVALID_DIR. The path's z component is used as the grid y. Does nothing
	/// if no path has been found yet.
	/// </summary>
	public void CalcuDirection(){
		if(m_AStarPath == null){
			return;
		}
		
		m_PathNodes.Clear();
		
		Vector2 v;
		S_PathNode PathNode;
		PathNode = new S_PathNode();
		for(int i = 0; i < m_AStarPath.Count - 1; i++){
			// The step vector to the next cell, for example (1, 1) for a diagonal move, is
			// converted by the map manager into a direction.
			v.x = m_AStarPath[i+1].x - m_AStarPath[i].x;
			v.y = m_AStarPath[i+1].z - m_AStarPath[i].z;
			
			PathNode.x = m_AStarPath[i].x;
			PathNode.y = m_AStarPath[i].z;
			PathNode.dir = Project2App.instance.mapManager.Vector2toDirection(v);
			
			m_PathNodes.Add(PathNode);
		}
		PathNode.x = m_AStarPath[m_AStarPath.Count - 1].x;
		PathNode.y = m_AStarPath[m_AStarPath.Count - 1].z;
		PathNode.dir = eDirection.INVALID_DIR;
		m_PathNodes.Add(PathNode);
	}
	
	public List<S_PathNode> GetPathNodes(){
		return m_PathNodes;
	}
	
	public List<S_Coor<int>> GetAStarPath(){
		return m_AStarPath;
	}
	
	/// <summary>
	/// Collects the bunker buttons, the bunker panel's assign buttons and the defense exit button.
	/// It adds to the list without clearing it first.
	/// </summary>
	private void ResetEatInputColliders(){
		for(int i = 0; i < 3; ++i){
			//DefenseBunkerButton
			m_EatInputColliders.Add(m_DefenseBunkerButton[i].GetComponent<BoxCollider>());
			//AttackBunkerButton
			m_EatInputColliders.Add(m_AttackBunkerButton[i].GetComponent<BoxCollider>());
			//(PK準備中)DefenseBunker面板
			m_EatInputColliders.Add(Singleton<GUIPKBunker>.instance.m_AssignButtons[i].GetComponent<BoxCollider>());
		}
		
		m_EatInputColliders.Add(GUIHUD.instance.m_PKDefenseExitButton.GetComponent<BoxCollider>());
	}
	
	/// <summary>
	/// Casts a ray from the GUI camera through the mouse position and returns true on the first hit
	/// against an active listed collider; colliders on hidden objects are skipped.
	/// </summary>
	public bool IsOnEatInputCollider(){
		Ray ray = Project2App.instance.mit2DSystem.GetGUICamera().camera.ScreenPointToRay(Input.mousePosition);
		RaycastHit raycastHit;
		
		for(int i = 0; i < m_EatInputColliders.Count; ++i){
			if(m_EatInputColliders[i].gameObject.activeInHierarchy /*只對顯示中的介面做判斷，不然隱藏介面無法對非hud做inputEAT */
			&& m_EatInputColliders[i].Raycast(ray, out raycastHit, Mathf.Infinity)){
				return true;
			}
		}
		
		return false;
	}
}
