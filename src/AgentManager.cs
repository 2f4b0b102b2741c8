/*
 * Creates and drives the walking NPCs of a city scene: citizens, workers, tourists, player
 * tourists and one ronin. PreLoadAllAgent sets an expected count and fills a shared name-keyed
 * prefab dictionary, and the tourist pool is set up once the dictionary size reaches that count.
 * Citizens and workers are instantiated from that dictionary, while tourists come from TouristPool
 * and are deactivated rather than destroyed. Manage mode reads the player's own role data and
 * other modes mostly read the visited host's. Tourist behaviour and gift odds are cumulative
 * tables built from the gift template for the castle level. The ronin is timed with Invoke, using
 * minutes counted within the current month.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AgentManager : MonoBehaviour
{
	public GameObject m_CitizenContainer;
	public GameObject m_WorkerContainer;
	public GameObject m_TouristContainer;
	public GameObject m_PlayerTouristContainer;
	/// <summary>
	/// Visitor gift template for the current castle level; it supplies the tourist caps, the
	/// respawn interval and the rates behind both cumulative tables, so those tables must be
	/// rebuilt whenever it is replaced.
	/// </summary>
	private S_VisitorGift_Tmp m_TouristGiftTemplete;
	/// <summary>
	/// Cumulative gift thresholds out of 1000, built as a new list on every rebuild, so a caller
	/// holding the old reference keeps the old table.
	/// </summary>
	private List<int> m_TouristBonusRateList;

	private List<GameObject> tourists = new List<GameObject>();
	private List<Citizen> m_Citizens = new List<Citizen>();
	private List<Worker> m_Workers = new List<Worker>();
	private List<Tourist> m_Tourists = new List<Tourist>();
	private List<PlayerTourist> m_PlayerTourists = new List<PlayerTourist>();
	/// <summary>
	/// Prefabs keyed by resource name; citizen keys can hold null while their load is pending.
	/// ReleaseAllAgentPrefab sets it to null, so every creation path that reads it needs
	/// PreLoadAllAgent to run again first.
	/// </summary>
	private Dictionary<string, GameObject> m_PreLoadedAgentPrefab;
	/// <summary>
	/// Dictionary size that marks the preload as done: the three fixed models plus one per distinct
	/// walking-citizen model.
	/// </summary>
	private int m_PreLoadedAgentPrefabCount;
	/// <summary>
	/// GUIDs queued by SetWillDeleteCitizenList and consumed by CitizenIntensifyDone.
	/// </summary>
	private List<int> m_WillDeleteCitizenList = new List<int>();

	/// <summary>
	/// Cumulative thresholds for building, talk, gift and ads, in that order, filled in place so
	/// the array exposed below is always the same object.
	/// </summary>
	private int[] m_TouristBehaveRateArray = new int[4];

	public Building castle { get; private set; }
	public int booster { get; private set; }
	/// <summary>
	/// Set only in CreateRoninAfterPreload and cleared in DestroyRonin.
	/// </summary>
	public Ronin m_Ronin { get; private set; }

	public List<Tourist> Tourists
	{
		get { return m_Tourists; }
	}

	public S_VisitorGift_Tmp TouristGiftTemplete
	{
		get { return m_TouristGiftTemplete; }
	}

	/// <summary>
	/// Returns the live array, so callers see each rebuild without fetching it again.
	/// </summary>
	public int[] TouristBehaveRateArray
	{
		get { return m_TouristBehaveRateArray; }
	}

	public List<int> TouristBonusRateList
	{
		get { return m_TouristBonusRateList; }
	}

	public Dictionary<string, GameObject> PreLoadedAgentPrefab
	{
		get { return m_PreLoadedAgentPrefab; }
	}

	public GameObject TouristContainer
	{
		get { return m_TouristContainer; }
	}

	/// <summary>
	/// 初始化
	/// </summary>
	public void Initialize()
	{
		// Both calls instantiate from m_PreLoadedAgentPrefab, and CreateWorker indexes the worker
		// model directly, so PreLoadAllAgent must have filled the dictionary before this runs.
		CreateCitizens();
		CreateWorkers();

		int castleLv = 1; 
		// Manage mode reads the player's own castle level and any other mode reads the host's, so
		// a visited city gets tourist settings from the host's level.
		if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
		{
			castleLv = Project2App.instance.roleSystem.GetRoleData().GetCastleLv();
		}
		else // ENUM_GameMode_Visit
		{
			castleLv = Project2App.instance.m_VisitSystem.HostRoleData.GetCastleLv();
		}

		// The template has to be in place before the two table builders run, since both read it.
		m_TouristGiftTemplete = GameDataDB.VisitorGiftDB.GetData(castleLv);
		CreateTouristBehaveRateList();
		CreateTouristBonusRateList();
	}

	/// <summary>
	/// 預先載入完所有需要的角色模型資源後，再建立Agent
	/// </summary>
	public void PreLoadAllAgent()
	{
		// A new dictionary is made on each preload, dropping any earlier entries.
		m_PreLoadedAgentPrefab = new Dictionary<string, GameObject>();

		// 上工工人一個
		// 觀光客兩個
		// 放Fix在LoadingGame,是因為必須避免連點靠近目標資料被刪掉的問題 2015.03.16
		m_PreLoadedAgentPrefabCount = 3 + GetPreLoadCitizenCount();
		// The expected count is set before any request is made, so no callback compares against an
		// old value. Worked count: with citizens using two distinct walking models the target is
		// 5; PreLoadAllCitizen inserts the two citizen keys as null at once, and each fixed model
		// adds one key when its callback arrives.
		Project2App.instance.PreLoadCharacter("B_9000000_HammerTalpa", PreCreateAgentAfterPreload); // 工人
		Project2App.instance.PreLoadCharacter("B_8000000_TouristMan", PreCreateAgentAfterPreload);	// 觀光客 Man
		Project2App.instance.PreLoadCharacter("B_8001000_TouristWoman", PreCreateAgentAfterPreload);// 觀光客 Woman

		// Citizen models are requested after the fixed ones and use the same completion callback.
		PreLoadAllCitizen();
	}
	/// <summary>
	/// Shared callback for every preload request. Citizen keys are already in the dictionary as
	/// null placeholders, so their callbacks only fill in the value and leave Count unchanged; the
	/// three fixed models are what raise Count to the target. A failed load logs and adds nothing,
	/// so with a fixed model missing Count never reaches the target and the pool is not set up.
	/// </summary>
	private void PreCreateAgentAfterPreload(string characterResourceName, GameObject characterResource, int guid, int param) {
		if(characterResource == null) {
			Debug.LogError("角色資源載入錯誤: " + characterResourceName);
			return;
		}

		if(m_PreLoadedAgentPrefab.ContainsKey(characterResourceName) == false) {
			m_PreLoadedAgentPrefab.Add(characterResourceName, characterResource);
		} else {
			// 有些角色會被蓋掉, e.g. B_1000000_Paladin, B_2000000_Ranger
			m_PreLoadedAgentPrefab[characterResourceName] = characterResource;
		}


		// Compared for equality, so the done step runs when Count first equals the target; later
		// replacements of existing keys leave Count as it is and do not run it again.
		if(m_PreLoadedAgentPrefabCount == m_PreLoadedAgentPrefab.Count) {
			AgentPreloadDone();
		}
	}

	// 當完成所有Agent載入後的事
	private void AgentPreloadDone() {
		// TouristPool is set up only here, after every expected prefab key is present.
		TouristPool.instance.Init();
	}	

	/// <summary>
	/// 在離開場景前進行，場景上所有建築物釋放Prefab記憶體, 清空讀取過的資訊, 改進Memory計算
	/// </summary>
	public void ReleaseAllAgentPrefab() {
		// 摧毀資源
		foreach(KeyValuePair<string, GameObject> currentElement in m_PreLoadedAgentPrefab) {
			// Assets are destroyed only when resources are loaded at run time; passing true lets
			// DestroyImmediate remove asset objects, not just scene instances. In other resource
			// modes the entries are only dropped from the dictionary.
			if(C_ResourceControl.NowResourceType == ENUM_ResourceType.RunTime) {
				DestroyImmediate(currentElement.Value, true);
			}
		}

		// 清空
		m_PreLoadedAgentPrefab.Clear();
		// From here on the field is null, so CreateCitizen and CreateWorker must not run until
		// PreLoadAllAgent builds a new dictionary.
		m_PreLoadedAgentPrefab = null;
	}

	/// <summary>
	/// Unlike Initialize, this always reads the player's own castle level; both tables are rebuilt
	/// from the new template.
	/// </summary>
	public void OnCastleUpgradeComplete()
	{
		m_TouristGiftTemplete = GameDataDB.VisitorGiftDB.GetData(Project2App.instance.roleSystem.GetRoleData().GetCastleLv());
		CreateTouristBehaveRateList();
		CreateTouristBonusRateList();
	}

	/// <summary>
	/// 建立城內所有市民
	/// </summary>
	public void CreateCitizens()
	{
		// Only the list is cleared; citizen objects already in the scene are not destroyed here,
		// which is what DeleteAllCitizens does.
		m_Citizens.Clear();


		Dictionary<int, S_CitizenData> CitizendDic = null;

		if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
		{
			CitizendDic = Project2App.instance.roleSystem.GetRoleData().citizenData;
		}
		else // ENUM_GameMode_Visit
		{
			CitizendDic = Project2App.instance.m_VisitSystem.HostRoleData.citizenData ;
		}
	

		// Each entry goes through CreateCitizen, which can finish later through a load coroutine,
		// so m_Citizens may still be filling after this returns.
		foreach(KeyValuePair<int, S_CitizenData> currentElement in CitizendDic)
		{
			CreateCitizen(currentElement.Value.guid);
		}
	}

	// can_call_from_other
	/// <summary>
	/// 市民A註冊完倉庫, 調度後, 呼叫, 得到角色模型
	/// </summary>
	/// <param name="guid">Guid.</param>
	public void CreateCitizen(int guid)
	{
		// get data
		S_CitizenData citizenData = null;
		// The dictionary indexer needs guid to be a key of the chosen citizen data; the null check
		// below only catches a key whose stored value is null.
		if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
		{
			citizenData = Project2App.instance.roleSystem.GetRoleData().citizenData[guid];
		}
		else // ENUM_GameMode_Visit
		{
			citizenData =  Project2App.instance.m_VisitSystem.HostRoleData.citizenData[guid];
		}

		// 防呆
		if(citizenData == null){
			return;
		}

		S_Citizen_Tmp _CitizenData = GameDataDB.CitizenDB.GetData(citizenData.tmpID);

		// 防呆
		if(_CitizenData == null){
			return;
		}

		// 資源員不走動
		if(_CitizenData.Type == ENUM_CitizenType.ENUM_CitizenType_STUFF) {
			return;
		}

		// Citizen models are named "B_" plus the template ResID, the same form PreLoadAllCitizen
		// uses, so both paths share dictionary keys.
		string resourceName = "B_" + _CitizenData.ResID;

		// 檢查已載入資源中有沒有這個角色模型
		if(m_PreLoadedAgentPrefab.ContainsKey(resourceName) == true) {
			// A cached prefab goes straight to the callback; otherwise a coroutine loads it, and
			// the guid travels with the request so the callback initialises the right citizen. A
			// null placeholder counts as cached here, so it reaches the callback and is logged as
			// a load error.
			CreateCitizenAfterPreload(resourceName, m_PreLoadedAgentPrefab[resourceName], guid, 0);
		} else {
			StartCoroutine(Project2App.instance.m_CharacterResourcesManager.PreLoadCharacter(resourceName, CreateCitizenAfterPreload, guid, 0));
		}
	}

	/// <summary>
	/// Caches the loaded prefab only when the key is new, then instantiates it under the citizen
	/// container and initialises it with the guid before listing it.
	/// </summary>
	private void CreateCitizenAfterPreload(string characterResourceName, GameObject characterResource, int guid, int param) {
		if(characterResource == null) {
			Debug.LogError("角色資源載入錯誤: " + characterResourceName);
			return;
		}

		if(m_PreLoadedAgentPrefab.ContainsKey(characterResourceName) == false) {
			m_PreLoadedAgentPrefab.Add(characterResourceName, characterResource);
		}

		GameObject character = Instantiate(characterResource) as GameObject;
		character.transform.parent = m_CitizenContainer.transform;

		Citizen citizen = character.GetComponent<Citizen>();
		citizen.Init(guid);

		m_Citizens.Add(citizen);
	}

	/// <summary>
	/// 預讀這關場景要用到的所有市民角色模型資源
	/// </summary>
	public void PreLoadAllCitizen() {
		// Requests each distinct walking-citizen model once. Inserting a null placeholder before
		// the request marks the model as requested and adds it to the dictionary count straight
		// away.
		Dictionary<int, S_CitizenData> CitizendDic = null;
		if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage) {
			CitizendDic = Project2App.instance.roleSystem.GetRoleData().citizenData;
		} else {
			CitizendDic = Project2App.instance.m_VisitSystem.HostRoleData.citizenData;
		}

		foreach(KeyValuePair<int, S_CitizenData> currentElement in CitizendDic) {
			S_Citizen_Tmp _CitizenData = GameDataDB.CitizenDB.GetData(currentElement.Value.tmpID);

			// 防呆
			if(_CitizenData == null){
				// Like GetPreLoadCitizenCount, a missing template is skipped and the remaining
				// citizens are still queued.
				continue;
			}

			// 資源員不走動
			if(_CitizenData.Type == ENUM_CitizenType.ENUM_CitizenType_STUFF) {
				continue;
			}

			string resourceName = "B_" + _CitizenData.ResID;

			// 檢查已載入資源中有沒有這個角色模型
			if(m_PreLoadedAgentPrefab.ContainsKey(resourceName) == false) {
				m_PreLoadedAgentPrefab.Add(resourceName, null);
				Project2App.instance.PreLoadCharacter(resourceName, PreCreateAgentAfterPreload);
			}
		}
	}

	/// <summary>
	/// Counts distinct ResIDs with the same filters as PreLoadAllCitizen, so the result equals the
	/// number of distinct keys that method queues. Example: three walking citizens with ResIDs 101,
	/// 101 and 205 give 2.
	/// </summary>
	private int GetPreLoadCitizenCount() {
		// Used only as a set of the ResIDs already counted.
		Dictionary<string, string> PreLoadedCitizen = new Dictionary<string, string>();
		int loadedCount = 0;

		Dictionary<int, S_CitizenData> CitizendDic = null;
		if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage) {
			CitizendDic = Project2App.instance.roleSystem.GetRoleData().citizenData;
		} else {
			CitizendDic = Project2App.instance.m_VisitSystem.HostRoleData.citizenData;
		}

		foreach(KeyValuePair<int, S_CitizenData> currentElement in CitizendDic) {
			S_Citizen_Tmp _CitizenData = GameDataDB.CitizenDB.GetData(currentElement.Value.tmpID);

			// 防呆
			if(_CitizenData == null){
				continue;
			}

			// 資源員不走動
			if(_CitizenData.Type == ENUM_CitizenType.ENUM_CitizenType_STUFF) {
				continue;
			}

			// 跳過已讀取到的角色模型
			if(PreLoadedCitizen.ContainsKey(_CitizenData.ResID) == true) {
				continue;
			}

			PreLoadedCitizen.Add(_CitizenData.ResID, _CitizenData.ResID);

			loadedCount++;
		}

		return loadedCount;
	}

	/// <summary>
	/// 摧毀城內單一市民
	/// </summary>
	/// <param name="guid">目標市民GUID</param>
	public void DeleteCitizen(int guid)
	{
		// Only the first citizen with the GUID is removed. Destroy takes effect at the end of the
		// frame, but the list entry is removed at once, so the manager stops tracking the citizen
		// immediately.
		for(int i = 0; i < m_Citizens.Count; i++)
		{
			if(m_Citizens[i].GUID == guid)
			{
				Destroy(m_Citizens[i].gameObject);
				m_Citizens.Remove(m_Citizens[i]);
				break;
			}
		}
	}

	/// <summary>
	/// 摧毀所有市民
	/// </summary>
	public void DeleteAllCitizens()
	{
		// All objects are destroyed first and the list is cleared afterwards, because removing
		// entries inside this index loop would skip elements.
		for(int i = 0; i < m_Citizens.Count; i++)
		{
			Destroy(m_Citizens[i].gameObject);
		}

		m_Citizens.Clear();
	}

	/// <summary>
	/// 設定等等要刪掉的市民的GUID
	/// </summary>
	/// <param name="sourceGUIDList">市民GUID的清單</param>
	public void SetWillDeleteCitizenList(int[] sourceGUIDList)
	{
		// The array is copied element by element, so later changes to the caller's array have no
		// effect here.
		m_WillDeleteCitizenList.Clear();
		
		for(int i = 0 ; i < sourceGUIDList.GetLength(0) ; i++)
		{
			m_WillDeleteCitizenList.Add(sourceGUIDList[i]);
		}
	}

	/// <summary>
	/// 將市民T到像素座上
	/// </summary>
	public void CitizenIntensifyDone()
	{
		// Each queued GUID goes through DeleteCitizen, and GUIDs with no live citizen are ignored;
		// the queue is emptied afterwards.
		for(int i = 0; i < m_WillDeleteCitizenList.Count ; i++)
		{
			DeleteCitizen(m_WillDeleteCitizenList[i]);
		}

		m_WillDeleteCitizenList.Clear();
	}

	/// <summary>
	/// 重設所有市民
	/// </summary>
	private void ResetCitizens()
	{
		foreach(Citizen citizen in m_Citizens)
		{
			citizen.Reset();
		}
	}

	/// <summary>
	/// 更新所有市民的位置及狀態
	/// </summary>
	public void UpdateAllCitizens()
	{
		// Every citizen is reset first, and then only normal-state business buildings send their
		// assigned citizens back to work, so citizens of other buildings stay in their reset
		// state.
		ResetCitizens();
		Dictionary<int, S_BuildingData> buildingDict = Project2App.instance.mapManager.GetBuildingData();

		foreach(KeyValuePair<int, S_BuildingData> tmpElement in buildingDict as Dictionary<int, S_BuildingData>)
		{
			if(tmpElement.Value.state == ENUM_BuildingState.ENUM_BuildingState_Normal)
			{
				S_Unit_Tmp tmpUnit = GameDataDB.UnitDB.GetData(tmpElement.Value.tmpID);

				if(C_RoleDataEx.IsBizBuildingUnit(tmpUnit.Type) == true)
				{
					// A null result from FindBuilding is ignored by the guard in
					// SendCitizenToWorking.
					SendCitizenToWorking(Project2App.instance.mapManager.FindBuilding(tmpElement.Value.guid));
				}
			}
		}
	}

	/// <summary>
	/// 讓市民(GUID)去工作
	/// </summary>
	/// <param name="guid">目標的市民GUID</param>
	/// <param name="building">市民的工作地點(建築物)</param>
	public void SendCitizenToWorking(int guid, Building building)
	{
		// -1 marks an empty slot, and a building that is not in normal state takes no citizens.
		if(guid == -1 || building == null || building.State != ENUM_BuildingState.ENUM_BuildingState_Normal)
		{
			return;
		}

		// Only the first matching citizen starts; a GUID with no live citizen does nothing.
		foreach(Citizen citizen in m_Citizens)
		{
			if(citizen.GUID == guid)
			{
				citizen.StartWorking(building);
				break;
			}
		}
	}

	/// <summary>
	/// 讓市民去工作
	/// </summary>
	/// <param name="building">市民的工作地點(建築物)</param>
	public void SendCitizenToWorking(Building building)
	{
		if(building == null || building.State != ENUM_BuildingState.ENUM_BuildingState_Normal)
		{
			return;
		}

		S_BuildingData buildingData = null;

		// Combat mode reads the defending side's data; any mode not listed leaves buildingData
		// null, and the method returns.
		switch(Project2App.instance.mapManager.GameMode)
		{
			case ENUM_GameMode.ENUM_GameMode_Manage:
				buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[building.m_GUID];
				break;
			case ENUM_GameMode.ENUM_GameMode_Combat:
				buildingData = Project2App.instance.combatManager.DefenseSideRoleData.buildingData[building.m_GUID];
				break;
			case ENUM_GameMode.ENUM_GameMode_Visit:
				buildingData =  Project2App.instance.m_VisitSystem.HostRoleData.buildingData[building.m_GUID];
				break;
		}

		// 防呆
		if(buildingData == null)
		{
			return;
		}

		// 讓所有市民去工作
		for(int i = 0; i < 3; i++)
		{
			// The business record is read as three citizen slots, each -1 when empty; each filled
			// slot goes through the GUID overload, which repeats the building checks.
			if(buildingData.business.citizenGUID[i] != -1)
			{
				SendCitizenToWorking(buildingData.business.citizenGUID[i], building);
			}
		}
	}

	public void DismissCitizen(int guid)
	{
		if(guid == -1)
		{
			return;
		}

		foreach(Citizen citizen in m_Citizens)
		{
			if(citizen.GUID == guid)
			{
				citizen.BeDismiss();
				break;
			}
		}
	}

	/// <summary>
	/// Stops and hides every citizen whose working building matches, then clears the building's
	/// flag, so building must be non-null. Unlike StopAllCitizens, the citizens keep their
	/// WorkingBuilding reference.
	/// </summary>
	public void StopCitizen(Building building)
	{
		foreach(Citizen citizen in m_Citizens)
		{
			if(citizen.WorkingBuilding == building)
			{
				citizen.Stop();
				citizen.Hide();
			}
		}

		building.CitizenWorkingFlag = false;
	}

	public void StopAllCitizens()
	{
		foreach(Citizen citizen in m_Citizens)
		{
			citizen.Stop();
			citizen.Hide();

			// Each flag is cleared through the citizen that references the building, and that link
			// is then dropped.
			if(citizen.WorkingBuilding != null)
			{
				citizen.WorkingBuilding.CitizenWorkingFlag = false;
				citizen.WorkingBuilding = null;
			}
		}
	}

	/// <summary>
	/// 建立所有工人
	/// </summary>
	public void CreateWorkers()
	{
		m_Workers.Clear();
		int maxWorker = 0;
		// The worker count is the current worker capacity of the player in manage mode or of the
		// host otherwise.
		if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage) {
			maxWorker = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Worker);
		} else {
			maxWorker = Project2App.instance.m_VisitSystem.HostRoleData.GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Worker);
		}

		// Workers get GUIDs 0 to maxWorker - 1 in creation order and are not sent walking here;
		// UpdateAllWorkers decides who works and who walks.
		for (int i = 0; i < maxWorker ; i++)
		{
			CreateWorker(i, false);
		}
	}

	/// <summary>
	/// 建立單一工人(有負責的地點就上工, 沒有就走動)
	/// </summary>
	/// <param name="guid">Guid.</param>
	/// <param name="startTakeWalk">If set to <c>true</c> start take walk.</param>
	public void CreateWorker(int guid, bool startTakeWalk)
	{
		// param mirrors startTakeWalk as 1 or 0 and is read only to decide on walking below.
		int param;
		if(startTakeWalk) {
			param = 1;
		} else {
			param = 0;
		}

		// The worker model is read straight from the preload dictionary, so it must already be
		// loaded.
		GameObject character = Instantiate(m_PreLoadedAgentPrefab["B_9000000_HammerTalpa"]) as GameObject;
		character.transform.parent = m_WorkerContainer.transform;

		Worker worker = character.GetComponent<Worker>();
		worker.Init(guid);

		m_Workers.Add(worker);

		if(param == 1) {
			worker.StartTakeWalk();
		}
	}

	private void CreateWorkerAfterPreload(string characterResourceName, GameObject characterResource, int guid, int param) {
		if(characterResource == null) {
			Debug.LogError("角色資源載入錯誤: " + characterResourceName);
			return;
		}

		GameObject character = Instantiate(characterResource) as GameObject;
		character.transform.parent = m_WorkerContainer.transform;

		Worker worker = character.GetComponent<Worker>();
		worker.Init(guid);

		m_Workers.Add(worker);

		if(param == 1) {
			worker.StartTakeWalk();
		}
	}

	public void AddWorkers(int count)
	{
		if(count <= 0)
		   return;
		
		for(int loop = 0; loop < count; ++loop)
		{
			// New workers take GUIDs that continue from the current count; with 5 workers, adding
			// 2 creates GUIDs 5 and 6, and each starts walking at once.
			CreateWorker(m_Workers.Count, true);
		}
	}

	/// <summary>
	/// 更新所有工人的狀態, 位置
	/// </summary>
	public void UpdateAllWorkers()
	{
		// Resets every worker, then assigns one idle worker per building under construction or
		// upgrade; if buildings outnumber workers, the later buildings get none.
		ResetWorkers();
		Dictionary<int, S_BuildingData> buildingDict = Project2App.instance.mapManager.GetBuildingData();

		foreach(KeyValuePair<int, S_BuildingData> tmpElement in buildingDict as Dictionary<int, S_BuildingData>)
		{
			if (tmpElement.Value.x != -1 && tmpElement.Value.y != -1) { // 2015.03.04 檢查轉換到大世界的建築是否受牆壁阻擋, 如果沒有符合房屋擺放位置則建築預設會在x,y=-1,-1
				if (tmpElement.Value.state == ENUM_BuildingState.ENUM_BuildingState_Build || tmpElement.Value.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade) {
					SendWorkerToWorking(Project2App.instance.mapManager.FindBuilding(tmpElement.Value.guid), false);
				}
			}
		}

		// Any worker still without a building after the assignment pass is sent walking.
		for(int i = 0 ; i < m_Workers.Count ; i++)
		{
			if(m_Workers[i].WorkingBuilding == null)
			{
				m_Workers[i].StartTakeWalk();
			}
		}
	}

	/// <summary>
	/// 尋找等待工作中的工人
	/// </summary>
	/// <param name="building">目標建築</param>
	public void SendWorkerToWorking(Building building, bool isGoto)
	{
		if(building == null)
		{
			return;
		}

		// Picks the first idle worker in list order; isGoto makes it walk to the site instead of
		// starting work in place. If no worker is idle, nothing happens.
		for(int i = 0 ; i < m_Workers.Count ; i++)
		{
			if(m_Workers[i].WorkingBuilding == null)
			{
				if ( isGoto ) {
					m_Workers[i].StartGotoWorking(building);
				} else {
					m_Workers[i].StartWorking(building);
				}
				break;
			}
		}
	}

	public void WorkerFinishWorking(Building building){
		// Nothing changes while road editing is on; otherwise only the first worker on the
		// building finishes.
		if(Project2App.instance.mapManager.RoadEditMode == true)
			return;

		foreach(Worker worker in m_Workers) {
			if(worker.WorkingBuilding == building)
			{	
				worker.FinishWorking();
				break;
			}
		}
	}

	/// <summary>
	/// 讓所有工人停止工作
	/// </summary>
	private void ResetWorkers()
	{
		foreach(Worker worker in m_Workers)
		{
			worker.Reset();
		}
	}

	/// <summary>
	/// 讓所有工人停止工作及走動
	/// </summary>
	public void StopAllWorkers()
	{
		foreach(Worker worker in m_Workers)
		{
			worker.Stop();
			worker.Hide();
		}
	}

	/// <summary>
	/// 讓工人停止工作與走動(針對單個工人)
	/// </summary>
	/// <param name="building">Building.</param>
	public void StopWorker(Building building)
	{
		// Only the first worker on the building is stopped and hidden, and its WorkingBuilding is
		// left as it is.
		foreach(Worker worker in m_Workers)
		{
			if(worker.WorkingBuilding == building)
			{
				worker.Stop();
				worker.Hide();
				break;
			}
		}
	}

	// 這函式是給caller呼叫用
	/// <summary>
	/// 提醒工人再來工作(針對單個工人)
	/// </summary>
	/// <param name="building">Building.</param>
	public void NotifyWorkerReWork(Building building)
	{
		// Skipped in road edit mode, as in WorkerFinishWorking.
		if(Project2App.instance.mapManager.RoadEditMode == true)
			return;

		foreach(Worker worker in m_Workers) {
			if(worker.WorkingBuilding == building)
			{
				// The cast gives the null argument the Building type, so the call binds to a
				// StartWorking that takes a Building.
				worker.StartWorking((Building)null);
				break;
			}
		}
	}

	/// <summary>
	/// 初始化所有旅人
	/// </summary>
	public void InitAllTourists()
	{
		// Removes existing tourists and cancels respawning first, so calling this again does not
		// stack a second repeating respawn.
		DestroyAllTourist();

		// A third of the cap is placed on the map at once, using integer division: a cap of 10
		// gives 3 tourists with GUIDs 0 to 2, and a cap below 3 gives none.
		int TouristCount = m_TouristGiftTemplete.MaxCount_Visitor / 3;
		for(int loop = 0 ; loop < TouristCount ; loop++)
		{
			CreateTourist(loop, true);
		}

		BeginRespawnTourist();
	}

	public void BeginRespawnTourist()
	{
		// VisitorRatio is both the first delay and the repeat interval in seconds. The target is
		// named by string, so it has to match the RespawnTourist method name.
		int ratio = m_TouristGiftTemplete.VisitorRatio;
		InvokeRepeating("RespawnTourist", ratio, ratio);
	}

	public void StopRespawnTourist()
	{
		CancelInvoke("RespawnTourist");
	}

	public void RespawnTourist()
	{
		int maxTourist = m_TouristGiftTemplete.MaxCount_Visitor;
		// Adds at most one off-map tourist per tick, and only while below the full cap;
		// CreateTourist can still add none.
		if(m_Tourists.Count < maxTourist)
		{
			CreateTourist(-1, false);
		}
	}

	/// <summary>
	/// 建立單一旅客
	/// </summary>
	/// <param name="guid">旅客GUID</param>
	/// <param name="onMap">旅客是否一出生就出現在地圖上</param>
	public void CreateTourist(int guid, bool onMap)
	{
		// 在產生旅客時先檢查市內有沒有可逛的建築
		if(FindBuildingByProfit() == null) {
			return;
		}

		// When FindBuildingByProfit finds no building to shop in, no tourist is made. Integer
		// Random.Range excludes the upper bound, so sex is 0 or 1 and one of the two branches
		// always runs.
		int sex = UnityEngine.Random.Range(0, 2);
		GameObject tourist = null;

		// Man
		if(sex == 0) {
			tourist = TouristPool.instance.GetPooledTouristMan();
		}
		// Woman
		else if(sex == 1) {
			tourist = TouristPool.instance.GetPooledTouristWoman();
		}

		// Pooled objects are activated here and deactivated in DestroyTourist instead of being
		// destroyed.
		tourist.SetActive(true);

		Tourist _tourist = tourist.GetComponent<Tourist>();
		// -1 asks for the lowest free GUID; InitAllTourists passes its loop index instead.
		if(guid == -1) {
			_tourist.Init(GenerateTouristGUID(), onMap);
		} else {
			_tourist.Init(guid, onMap);
		}

		tourist.name = "Tourist" + _tourist.GUID;
		m_Tourists.Add(_tourist);
	}

	public int GenerateTouristGUID()
	{
		// Returns the smallest non-negative GUID not held by a current tourist. Sorted GUIDs 0, 1,
		// 3 give 2, because the loop stops where 2 < 3; 0, 1, 2 give 3; an empty list gives 0.
		List<int> tmpList = new List<int>();
		
		for(int i = 0 ; i < m_Tourists.Count ; i++)
		{
			tmpList.Add(m_Tourists[i].GUID);
		}
		
		tmpList.Sort();
		
		int guid = 0;
		for(int i = 0 ; i < tmpList.Count ; i++)
		{
			if(guid < tmpList[i])
			{
				break;
			}
			else
			{
				guid++;
			}
		}
		
		return guid;
	}

	/// <summary>
	/// 摧毀旅客
	/// </summary>
	/// <param name="guid">旅客GUID</param>
	public void DestroyTourist(int guid)
	{
		// Only the first match is deactivated and removed; the loop ends right after RemoveAt, so
		// the index shift plays no part.
		for(int i = 0 ; i < m_Tourists.Count ; i++)
		{
			if(m_Tourists[i].GUID == guid)
			{
				m_Tourists[i].gameObject.SetActive(false);
				m_Tourists.RemoveAt(i);
				break;
			}
		}
	}

	/// <summary>
	/// 摧毀場上所有旅客
	/// </summary>
	public void DestroyAllTourist()
	{
		for(int i = 0; i < m_Tourists.Count ; i++) {
			m_Tourists[i].gameObject.SetActive(false);
		}

		m_Tourists.Clear();

		StopRespawnTourist();
	}

	public void NotifyShoppingTargetUpdate(int guid)
	{
		for(int i = 0; i < m_Tourists.Count ; i++) {
			// NewShoppingTarget is checked for null first, and every tourist heading for the
			// building with this GUID is told to change target, not just the first.
			if(m_Tourists[i].NewShoppingTarget != null && m_Tourists[i].NewShoppingTarget.m_GUID == guid) {
				m_Tourists[i].ChangeShoppingTarget();
			}
		}
	}

	/// <summary>
	/// 建立旅客行為機率表
	/// </summary>
	public void CreateTouristBehaveRateList()
	{
		// Thresholds are running sums meant to end at 1000; rates of 400, 300, 200 and 100 give
		// 400, 700, 900, 1000. A total other than 1000 is only logged, and the array is kept as
		// built.
		m_TouristBehaveRateArray[0] = m_TouristGiftTemplete.Rate_Building;
		m_TouristBehaveRateArray[1] = m_TouristGiftTemplete.Rate_Talk + m_TouristBehaveRateArray[0];
		m_TouristBehaveRateArray[2] = m_TouristGiftTemplete.Rate_Gift + m_TouristBehaveRateArray[1];
		m_TouristBehaveRateArray[3] = m_TouristGiftTemplete.Rate_Ads + m_TouristBehaveRateArray[2];

		if(m_TouristBehaveRateArray[3] != 1000)
		{
			Debug.LogError("遊客隨機行為機率表錯誤!");
		}
	}

	/// <summary>
	/// 建立旅客收禮機率表(Bonus Rate)
	/// </summary>
	public void CreateTouristBonusRateList()
	{
		m_TouristBonusRateList = new List<int>();
		// The loop stops one short of Gifts.Count, so the last gift's rate is never added: gifts
		// rated 500, 300, 200 and any fourth value give 500, 800, 1000. The check reads the last
		// element, so Gifts needs at least two entries.
		for(int loop = 0 ; loop < m_TouristGiftTemplete.Gifts.Count - 1 ; loop++)
		{
			if(loop == 0)
			{
				m_TouristBonusRateList.Add(m_TouristGiftTemplete.Gifts[loop].Rate);
			}
			else
			{
				m_TouristBonusRateList.Add((m_TouristGiftTemplete.Gifts[loop].Rate + m_TouristBonusRateList[loop-1]));
			}
		}

		if(m_TouristBonusRateList[m_TouristBonusRateList.Count - 1] != 1000)
		{
			Debug.LogError("遊客隨機獎勵機率表錯誤!");
		}
	}

	/// <summary>
	/// 初始化所有玩家旅客
	/// </summary>
	public void InitAllPlayerTourist()
	{
		DestroyAllPlayerTourist();

		// Integer Range excludes the maximum, so between 0 and MaxCount_Player - 1 player tourists
		// are requested, each through an asynchronous load.
		int touristCount = UnityEngine.Random.Range(0, m_TouristGiftTemplete.MaxCount_Player);
		for(int loop = 0 ; loop < touristCount ; loop++)
		{
			CreatePlayerTourist(loop, true);
		}

		BeginRespawnPlayerTourist();
	}

	/// <summary>
	/// 摧毀玩家旅客
	/// </summary>
	/// <param name="guid">玩家旅客GUID</param>
	public void DestroyPlayerTourist(int guid)
	{
		for(int i = 0 ; i < m_PlayerTourists.Count ; i++)
		{
			if(m_PlayerTourists[i].GUID == guid)
			{
				// Player tourists are destroyed, not pooled.
				Destroy(m_PlayerTourists[i].gameObject);
				m_PlayerTourists.RemoveAt(i);
				break;
			}
		}
	}

	/// <summary>
	/// 摧毀場上所有玩家旅客
	/// </summary>
	public void DestroyAllPlayerTourist()
	{
		foreach(PlayerTourist playerTourist in m_PlayerTourists)
		{
			Destroy(playerTourist.gameObject);
		}

		m_PlayerTourists.Clear();

		StopRespawnPlayerTourist();
	}

	public void BeginRespawnPlayerTourist()
	{
		// Fixed 180-second first delay and interval; StopRespawnPlayerTourist cancels by the same
		// method name string.
		InvokeRepeating("RespawnPlayerTourist", 180, 180);
	}

	public void StopRespawnPlayerTourist()
	{
		CancelInvoke("RespawnPlayerTourist");
	}

	public void RespawnPlayerTourist()
	{
		int maxPlayerTourist = m_TouristGiftTemplete.MaxCount_Player;
		if(m_PlayerTourists.Count < maxPlayerTourist)
		{
			CreatePlayerTourist(-1, false);
		}
	}

	/// <summary>
	/// 建立玩家旅客
	/// </summary>
	/// <param name="guid">玩家旅客GUID</param>
	/// <param name="onMap">玩家旅客是否一出生就出現在地圖上</param>
	public void CreatePlayerTourist(int guid, bool onMap)
	{
		// The onMap flag is packed into the int param, because the load callback carries only ints
		// besides the resource.
		int param;
		if(onMap)
		{
			param = 1;
		}
		else
		{
			param = 0;
		}

		// Range(0, 4) yields 0 to 3, so one of the four models is always chosen.
		int ResIDRand = UnityEngine.Random.Range(0, 4);
		string ResID = string.Empty;
		switch (ResIDRand)
		{
			case 0:
				ResID = "B_1005000_Paladin";
			break;
			case 1:
				ResID = "B_2004000_Ranger";
			break;
			case 2:
				ResID = "B_3004000_Necromancer";
			break;
			case 3:
				ResID = "B_4001000_Vendetta";
			break;
		}

		// The GUID and the packed flag travel with the request to CreatePlayerTouristAfterPreload.
		StartCoroutine(Project2App.instance.m_CharacterResourcesManager.PreLoadCharacter(ResID, CreatePlayerTouristAfterPreload, guid, param));
	}

	private void CreatePlayerTouristAfterPreload(string characterResourceName, GameObject characterResource, int guid, int param)
	{
		if (characterResource == null)
		{
			Debug.LogError("角色資源載入錯誤: " + characterResourceName);
			return;
		}

		// 避免自己擋路, 隨機挑選一個場上還沒有的玩家旅客
		int datarand = UnityEngine.Random.Range(0, Project2App.instance.m_GameDataManager.m_GameSystemData.PlayerTouristOpenIDs.Count);
		string ResOpenID = string.Empty;

		// One openID is drawn at random. If it is already on the map, or is the player's own, the
		// attempt ends without a retry, so a respawn tick can add nobody.
		if (IsPlayerTouristExist(Project2App.instance.m_GameDataManager.m_GameSystemData.PlayerTouristOpenIDs[datarand]) == false)
		{
			ResOpenID = Project2App.instance.m_GameDataManager.m_GameSystemData.PlayerTouristOpenIDs[datarand];
		}
		else
		{
			return;
		}

		// 跳過自己的OpenID
		if (ResOpenID == Project2App.instance.roleSystem.GetRoleData().accountData.openID)
		{
			return;
		}

		// The loaded model's Citizen component is swapped for PlayerTourist; destroying a
		// component takes effect at the end of the frame, while the component added by name is
		// there at once.
		GameObject touristObj = Instantiate(characterResource) as GameObject;
		touristObj.transform.parent = m_PlayerTouristContainer.transform;
	
		// 重設核心的Script
		Destroy(touristObj.GetComponent<Citizen>());
		touristObj.AddComponent("PlayerTourist");

		PlayerTourist playerTourist = touristObj.GetComponent<PlayerTourist>();

		bool isOnMap;
		// Unpacks the onMap flag from the request.
		if (param == 1)
		{
			isOnMap = true;
		}
		else
		{
			isOnMap = false;
		}

		// init
		if(guid == -1) {
			// -1 takes the lowest free player-tourist GUID, worked out in this callback from the
			// current list.
			playerTourist.Init(GeneratePlayerTouristGUID(), isOnMap, ResOpenID);
		} else {
			playerTourist.Init(guid, isOnMap, ResOpenID);
		}

		m_PlayerTourists.Add(playerTourist);
	}

	/// <summary>
	/// Linear scan by openID, used to keep one player tourist per openID on the map.
	/// </summary>
	private bool IsPlayerTouristExist(string openID)
	{
		// 檢查自己有沒有重複的OpenID
		for (int loop = 0; loop < m_PlayerTourists.Count; loop++)
		{
			if (m_PlayerTourists[loop].OpenID == openID)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Same lowest-free search as GenerateTouristGUID, over player tourists; GUIDs 0 and 2 give 1.
	/// </summary>
	public int GeneratePlayerTouristGUID()
	{
		List<int> tmpList = new List<int>();
		
		for(int i = 0 ; i < m_PlayerTourists.Count ; i++)
		{
			tmpList.Add(m_PlayerTourists[i].GUID);
		}
		
		tmpList.Sort();

		int guid = 0;
		for(int i = 0 ; i < tmpList.Count ; i++)
		{
			if(guid < tmpList[i])
			{
				break;
			}
			else
			{
				guid++;
			}
		}
		
		return guid;
	}

	/// <summary>
	/// 初始化浪人相關
	/// </summary>
	public void InitRonin()
	{
		// 檢查城堡等級是否已經有提供浪人服務, 再安排後續工作
		int ResID = Project2App.instance.roleSystem.GetRoleData().baseRoleData.visitorEmployTmpID;
		// Nothing is scheduled unless the role has a positive ronin template ID.
		if (ResID > 0)
		{
			// 設定相關時間 這個月部分, 24X60進位方式
			int minNow = (DateTime.UtcNow.Day * 24 + DateTime.UtcNow.Hour) * 60 + DateTime.UtcNow.Minute;

			// 1. 先計算"這次進入遊戲"與"上一次浪人出現時間"的差異, 30分鐘內都視為還沒消失
			int distantminLast = Mathf.Abs(minNow - Project2App.GetGameSystemData().LastRoninSpawnTime);

			// 與上一次隨機判定浪人時間的差異
			int distantminRand = Mathf.Abs(minNow - Project2App.GetGameSystemData().LastRoninRandTime);

			// 距離上次到現在如果還沒30分鐘，則視浪人還在場上
			if (distantminLast < 30)
			{
				// 直接在當下就安排浪人出場
				CreateRonin(true);

				// 剩下要停留在場上的秒數
				int waitsec = (30 - distantminLast) * 60;
				// Times are minutes within the month, (day × 24 + hour) × 60 + minute, so day 3 at
				// 10:15 gives 4935. A ronin that appeared 12 minutes ago is recreated already on
				// the map and leaves after (30 - 12) × 60 = 1080 seconds.
				Invoke("LetRoninExit", waitsec);

				Debug.Log("浪人: 浪人尚未離開, 直接在場景上建立一個浪人.");
				return;
			}

			// 2. 遊戲重置時間的前一小時
			int gameResethour = Project2App.instance.m_GameSysDailyResetHour - 1;
			// When the reset hour is 0 this branch remaps the hour to 23 before the random roll
			// check below.
			if (gameResethour == -1)
			{
				gameResethour = 23; // 例外 : 0點開始的情況會是-1, 調整到23
			}
			// With 60 or more minutes since the last roll, a roll happens now unless the current
			// UTC hour is the hour before the daily reset; in that hour nothing is scheduled at
			// all. A roll ends the method whether it succeeds or not.
			if (distantminRand >= 60)
			{
				// 距離上次隨機判定已超過一小時, 且當下不在遊戲重置的前一小時, 直接進行浪人出場判定
				if (DateTime.UtcNow.Hour != gameResethour)
				{
					if (RandRonin())
					{
						CreateRonin(true);

						// 紀錄這次浪人時間
						Project2App.GetGameSystemData().LastRoninSpawnTime = minNow;
						Project2App.instance.m_GameDataManager.SaveData();

						// 安排要多停留半小時
						int waitsec = 1800;
						Invoke("LetRoninExit", waitsec);

						Debug.Log("浪人: 骰出浪人, 直接在場景上建立一個浪人.");
					}

					return;
				}
			}

			// Fewer than 60 minutes since the last roll waits out the rest of the hour; a roll 45
			// minutes ago means a 900-second wait before DelayRandRonin rolls.
			if (distantminRand < 60)
			{
				// 距離上次隨機判定未滿一小時, 先等剩餘時間後再判定, 倒數計時為剩餘分鐘轉成秒數
				int waitsec = (60 - distantminRand) * 60;
				Invoke("DelayRandRonin", waitsec);
			}
		}
	}

	/// <summary>
	/// 判定是否幸運骰出浪人
	/// </summary>
	/// <returns><c>true</c> if this instance rand ronin; otherwise, <c>false</c>.</returns>
	public bool RandRonin()
	{
		// 取得這月為單位的時間
		int minNow = (DateTime.UtcNow.Day * 24 + DateTime.UtcNow.Hour) * 60 + DateTime.UtcNow.Minute;

		// 紀錄隨機浪人判定時間
		Project2App.GetGameSystemData().LastRoninRandTime = minNow;
		// The roll time is recorded and saved before rolling, so a failed roll still starts the
		// next 60-minute wait in InitRonin.
		Project2App.instance.m_GameDataManager.SaveData();

		// 小於1, 則判定骰到浪人幸運兒
		// 10% 的機率骰出浪人
		int rand = UnityEngine.Random.Range(0, 10);
		// Range(0, 10) gives 0 to 9, and only 0 succeeds, a one-in-ten chance.
		if(rand == 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 進入遊戲但是時間過久, 使用隨機判斷出場機率的浪人處理
	/// </summary>
	public void DelayRandRonin()
	{
		// 判定骰出浪人幸運兒
		if (RandRonin())
		{
			// The ronin is created off the map, and its spawn time is saved so that InitRonin
			// within the next 30 minutes recreates it.
			CreateRonin(false);

			// 設定這次浪人出現時間
			int minNow = (DateTime.UtcNow.Day * 24 + DateTime.UtcNow.Hour) * 60 + DateTime.UtcNow.Minute;
			Project2App.GetGameSystemData().LastRoninSpawnTime = minNow;
			Project2App.instance.m_GameDataManager.SaveData();

			// 安排出場
			int waitsec = 1800;
			Invoke("LetRoninExit", waitsec);

			Debug.Log("浪人: 骰出浪人, 安排浪人出場.");
		}
	}

	/// <summary>
	/// 運用鴿子召喚浪人, 配合 Project2Outgame, 準備將鴿子連結至浪人召回
	/// 新增 : (Announce:山丘之王) 
	/// </summary>
	public void CallRonin()
	{
		// 檢查場上跟城堡等級是否已經有提供浪人服務有沒有在場上, 
		int ResID = Project2App.instance.roleSystem.GetRoleData().baseRoleData.visitorEmployTmpID;
		// m_Ronin is set only when the load callback runs, so it stays null between CreateRonin
		// and that callback.
		if (m_Ronin == null && ResID > 0)
		{
			// 通知出場
			CreateRonin(false);

			// 紀錄這次浪人時間
			int minNow = (DateTime.UtcNow.Day * 24 + DateTime.UtcNow.Hour) * 60 + DateTime.UtcNow.Minute;
			Project2App.GetGameSystemData().LastRoninSpawnTime = minNow;
			Project2App.instance.m_GameDataManager.SaveData();

			// 安排出場
			int waitsec = 1800;
			// Unlike the rolled paths, no roll time is recorded here.
			Invoke("LetRoninExit", waitsec);
		}
	}

	/// <summary>
	/// 建立單一浪人
	/// </summary>
	/// <param name="onMap">浪人是否一出生就出現在地圖上</param>
	public void CreateRonin(bool onMap)
	{
		int param;
		if(onMap)
		{
			param = 1;
		}
		else
		{
			param = 0;
		}

		// The callback ignores the guid argument; only the onMap flag packed into param matters.
		StartCoroutine(Project2App.instance.m_CharacterResourcesManager.PreLoadCharacter("B_0000000_VistorEmploy", CreateRoninAfterPreload, 0, param));
	}

	private void CreateRoninAfterPreload(string characterResourceName, GameObject characterResource, int guid, int param)
	{
		if (characterResource == null)
		{
			Debug.LogError("角色資源載入錯誤: " + characterResourceName);
			return;
		}

		// The ronin is not parented to any container, and its Citizen component is swapped for
		// Ronin in the same way as for player tourists.
		GameObject touristObj = Instantiate(characterResource) as GameObject;
		touristObj.name = "Ronin";

		// 重設核心的Script
		Destroy(touristObj.GetComponent<Citizen>());
		touristObj.AddComponent("Ronin");

		Ronin ronin = touristObj.GetComponent<Ronin>();

		bool param2;
		if (param == 1)
		{
			param2 = true;
		}
		else
		{
			param2 = false;
		}

		// init
		ronin.Init(param2);

		m_Ronin = ronin;
	}

	private void LetRoninExit()
	{
		// Relies on the load callback having set m_Ronin before the exit timer fires.
		m_Ronin.Exit();
	}

	/// <summary>
	/// 摧毀浪人, 同時也要關掉所有相關的協程(Delay Event)
	/// </summary>
	public void DestroyRonin()
	{
		// 刪除協程
		CancelInvoke("LetRoninExit");
		// Both pending timers are cancelled, so neither an exit nor a delayed roll runs after the
		// ronin is gone.
		CancelInvoke("DelayRandRonin");

		if (m_Ronin != null)
		{
			Destroy(m_Ronin.gameObject);
			m_Ronin = null;
		}
	}

	public GameObject GetCitizenContainer()
	{
		return m_CitizenContainer;
	}

	/// <summary>
	/// 取得旅客容器
	/// </summary>
	/// <returns>旅客容器</returns>
	public GameObject GetTouristContainer()
	{
		return m_TouristContainer;
	}
	
	/// <summary>
	/// 尋找收益最高的區域(依造集客城內收益算). 放置在此方便所有人使用呼叫
	/// </summary>
	/// <returns>找到的收益最高區域</returns>
	public Building FindBuildingByProfit()
	{
		// Weighted random pick. The first pass sums locationLv over normal-state business
		// buildings, skipping the one being moved, and the second pass walks the same buildings
		// until the running sum reaches the roll. Example: A at level 2 and B at level 3 make 5,
		// the roll is 1 to 5, and A wins on 1 or 2, a 2/5 chance.
		S_TempBuildingData tempBuildingData;

		int CanShopLength = 0;

		Dictionary<int, S_BuildingData> buildingDict = null;
		if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage) {
			buildingDict = Project2App.instance.roleSystem.GetRoleData().buildingData;
		} else {
			buildingDict = Project2App.instance.m_VisitSystem.HostRoleData.buildingData;
		}

		foreach(KeyValuePair<int, S_BuildingData> tmpElement in buildingDict as Dictionary<int, S_BuildingData>)
		{
			S_BuildingData buildingData = tmpElement.Value;

			if (buildingData.guid == Project2App.instance.mapManager.MovingBuildingGUID)
				continue;

			S_Unit_Tmp tmpUnit = GameDataDB.UnitDB.GetData(buildingData.tmpID);
			if(C_RoleDataEx.IsBizBuildingUnit(tmpUnit.Type) == true && buildingData.state == ENUM_BuildingState.ENUM_BuildingState_Normal) {
				if(Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage) {
					tempBuildingData = Project2App.instance.roleSystem.GetRoleData().tempBuildingData[buildingData.guid];
				} else {
					tempBuildingData = Project2App.instance.m_VisitSystem.HostRoleData.tempBuildingData[buildingData.guid];
				}

				// 防呆
				if(tempBuildingData == null){
					continue;
				}

				CanShopLength += tempBuildingData.locationLv;
			}
		}

		// Range(0, total) gives 0 to total - 1, so adding 1 gives 1 to total. With a total of 0
		// the roll is 1 and no building reaches it, so null is returned and CreateTourist makes
		// nothing.
		int BuildingIndex = UnityEngine.Random.Range(0, CanShopLength) + 1; // 實際運算要多補0.5, 最小值0.5, 最大值CanShopLength+0.5
		CanShopLength = 0;

		if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage) {
			buildingDict = Project2App.instance.roleSystem.GetRoleData().buildingData;
		} else {
			buildingDict = Project2App.instance.m_VisitSystem.HostRoleData.buildingData;
		}
		
		// This pass must use exactly the filters of the first pass, or the roll could fall outside
		// the sums seen here.
		foreach(KeyValuePair<int, S_BuildingData> tmpElement in buildingDict as Dictionary<int, S_BuildingData>)
		{
			S_BuildingData buildingData = tmpElement.Value as S_BuildingData;

			if (buildingData.guid == Project2App.instance.mapManager.MovingBuildingGUID)
				continue;

			S_Unit_Tmp tmpUnit = GameDataDB.UnitDB.GetData(buildingData.tmpID);
			if(C_RoleDataEx.IsBizBuildingUnit(tmpUnit.Type) == true && buildingData.state == ENUM_BuildingState.ENUM_BuildingState_Normal) {
				if(Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage) {
					tempBuildingData = Project2App.instance.roleSystem.GetRoleData().tempBuildingData[buildingData.guid];
				} else {
					tempBuildingData = Project2App.instance.m_VisitSystem.HostRoleData.tempBuildingData[buildingData.guid];
				}

				// 防呆
				if(tempBuildingData == null){
					continue;
				}

				CanShopLength += tempBuildingData.locationLv;

				// 最後就是骰出來的, 隨機檢查範圍內的選點
				if(BuildingIndex <= CanShopLength) {
					return Project2App.instance.mapManager.FindBuilding(buildingData.guid);
				}
			}
		}

		return null;
	}

	/// <summary>
	/// 是否於NPC的Icon或按鈕上進行click
	/// </summary>
	/// <returns>true本次點擊有點到NPC的Icon或按鈕, false沒有點到</returns>
	public bool IsOnAgentIcon() {
		// Ronin's collider
		if(m_Ronin != null) {
			// Each Collider.Raycast tests only that one collider against a ray from the main
			// camera through the mouse position, and the first hit returns true.
			Ray ray = Project2App.instance.mit2DSystem.GetMainCamera().camera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			
			if(m_Ronin.HireIconCollider.Raycast(ray, out hit, Mathf.Infinity) == true) {
				return true;
			}
		}
		
		// Tourist's happy icon collider
		for(int loop = 0 ; loop < m_Tourists.Count ; loop++) {
			// A tourist's icon counts only while the icon object is active in the hierarchy and
			// the tourist's renderer is on.
			if(m_Tourists[loop].HappyIconCollider.gameObject.activeInHierarchy && m_Tourists[loop].Renderer.enabled) {
				Ray ray = Project2App.instance.mit2DSystem.GetMainCamera().camera.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				
				if(m_Tourists[loop].HappyIconCollider.Raycast(ray, out hit, Mathf.Infinity) == true) {
					return true;
				}
			}
		}
		
		// PlayerTourist's collider
		for(int loop = 0 ; loop < m_PlayerTourists.Count ; loop++) {
			if(m_PlayerTourists[loop].Renderer.enabled) {
				Ray ray = Project2App.instance.mit2DSystem.GetMainCamera().camera.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				
				if(m_PlayerTourists[loop].PlayerTouristPhotoCollider.Raycast(ray, out hit, Mathf.Infinity) == true) {
					return true;
				}
				
				// The visit button is tested only while its parent object is active; the photo
				// collider is tested for every rendered player tourist.
				if(m_PlayerTourists[loop].m_PlayerTouristVisitButton.transform.parent.gameObject.activeInHierarchy) {
					if(m_PlayerTourists[loop].PlayerTouristVisitButtonCollider.Raycast(ray, out hit, Mathf.Infinity) == true) {
						return true;
					}
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// 進入擺放模式
	/// </summary>
	public void EnterDeployMode()
	{
		// Working workers stay visible; for idle ones only the renderer is turned off.
		foreach(Worker worker in m_Workers) {
			if(worker.WorkingBuilding == null) {
				((Worker)worker).gameObject.renderer.enabled = false;
			}
		}
		
		foreach(Citizen citizen in m_Citizens) {
			citizen.Hide();
		}
		
		foreach(Tourist tourist in m_Tourists) {
			((Tourist)tourist).gameObject.renderer.enabled = false;
			tourist.HappyIcon.SetActive(false);
		}
		
		foreach(PlayerTourist playerTourist in m_PlayerTourists) {
			playerTourist.Hide();
		}
		
		if(m_Ronin != null) {
			m_Ronin.renderer.enabled = false;
			m_Ronin.HireIcon.SetActive(false);
		}
	}

	/// <summary>
	/// 離開擺放模式
	/// </summary>
	public void ExitDeployMode()
	{
		// Every worker is shown again, including those that were never hidden.
		foreach(Worker worker in m_Workers) {
			((Worker)worker).gameObject.renderer.enabled = true;
		}
		
		foreach(Citizen citizen in m_Citizens) {
			// Citizens without working paths stay hidden.
			if(citizen.WorkingPaths != null) {
				citizen.Show();
			}
		}
		
		foreach(Tourist tourist in m_Tourists) {
			// Tourists that are shopping stay hidden, and the happy icon comes back only in the
			// Happy state.
			if(tourist.ShoppingFlag == false) {
				((Tourist)tourist).gameObject.renderer.enabled = true;
				
				if(tourist.State == ENUM_TouristState.ENUM_TouristState_Happy) {
					tourist.HappyIcon.SetActive(true);
				}
			}
		}
		
		foreach(PlayerTourist playerTourist in m_PlayerTourists) {
			playerTourist.Show();
		}
		
		if(m_Ronin != null) {
			m_Ronin.renderer.enabled = true;
			
			// The hire icon stays hidden once the ronin is hired or leaving.
			if((m_Ronin.State != ENUM_RoninState.ENUM_RoninState_BeHired) &&
			   (m_Ronin.State != ENUM_RoninState.ENUM_RoninState_Exiting)) {
				m_Ronin.HireIcon.SetActive(true);
			}
		}
	}
}
