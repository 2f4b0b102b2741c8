/*
 * Runs one attack on a defender's base from setup to payout, for live PvE, PvP and event fights as
 * well as replays and the scripted opening battle. Per-fight state lives in m_CombatData and
 * m_BuildingCombatData. InitCombatData creates them, then server building messages, the PvE
 * distribution or Replay fill them, and OnMapCreated finishes setup once the map exists.
 * OnMapCreated builds the A* and BFS grids, defender troops and tower and trap AI, and it indexes
 * the prefab dictionary that PreLoadAllCitizen's callback fills, so loading must be done first.
 * During the fight AddTroopsToWaitLine and SendTroops move attackers out through the portal,
 * OnBuildingBeDestroy updates counters, damage percent and stars, and the timer methods call
 * BeginCombat and EndCombat, after which NotifyServerEndCombat reports results and ExitCombat and
 * ReleaseAllCitizenPrefab drop the state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;//用來將資料寫到Xml檔中
using System.Xml.Serialization;
using MsgPack;

public class CombatManager
{
	/// <summary>
	/// Per-fight state: remaining and looted resources, building counters, stars, timers and the
	/// combat state machine. InitCombatData sets it and ExitCombat nulls it, which is why
	/// UpdateCombatTimer checks for null.
	/// </summary>
	private S_CombatData m_CombatData;
	private C_RoleDataEx m_DefenseSideRoleData;
	/// <summary>
	/// Only buildings that count toward destruction get an entry here; its Count is the denominator
	/// of the damage percent. The entry with GUID 0 is the one whose loss sets m_CastleBeDestroy,
	/// and it also receives the leftover resources in the PvE split and the rounding remainder in
	/// Replay.
	/// </summary>
	private Dictionary<int/*建築物GUID*/, S_BuildingCombatData> m_BuildingCombatData;
	private C_RoleDataEx m_OffenseSideRoleData;
	private S_PveLevelData m_PveLevelData;
	private S_Event_Tmp m_EventTemplete;
	public S_Pve_Tmp m_PVETemplete { get; private set; }
	/// <summary>
	/// InitCombatData resets this to false. Replay sets it to true only after calling
	/// InitCombatData, so the flag survives into OnMapCreated.
	/// </summary>
	public bool m_IsReplayMode;
	private ReplayData m_ReplayData;
	/// <summary>
	/// Fight length in seconds, compared against Time.time minus combatStartTime in
	/// UpdateCombatTimer; set per mode in InitCombatDataAfterMapCreated.
	/// </summary>
	private int m_CombatMaxTime;
	/// <summary>
	/// Cumulative thresholds built in Initialize (69, 89, 99). A roll from 0 to 99 is compared
	/// against them in order to pick the attack bonus type of a PvE building.
	/// </summary>
	private List<int> m_AtkBonusRateList;
	/// <summary>
	/// How many bonus boxes of each type the defender's buildings hold. It is counted when building
	/// entries are created (server message, PvE roll or replay load), while m_GotedAttackBonus
	/// counts the boxes actually collected.
	/// </summary>
	private AttackBonusCount m_TotalAttackBonus;
	/// <summary>
	/// When set, attackers come from the defender role data's barrack and citizens instead of the
	/// player's, and NotifyServerEndCombat skips resetting citizen attributes. ExitCombat clears
	/// it.
	/// </summary>
	private bool m_UsePveBarrackFlag;

	# region  戰鬥中參加計算的資料
	/// <summary>
	/// Hidden, pre-instantiated attacker objects keyed by citizen GUID, with mercenaries at their
	/// key plus 1000. PreCreateOffenseSideCitizen fills it and SendTroops activates entries.
	/// EndCombat clears and nulls it, so InitCombatData must run again before another fight.
	/// </summary>
	private Dictionary<int/*居民GUID*/, GameObject> m_OffenseTroopsGameObject;
	public bool m_ShowDebugGraphic { get; private set; }
	public void ShowDebugGraphic(bool value) { m_ShowDebugGraphic = value; }

	/// <summary>
	/// Troops already sent onto the field. SendTroops moves the head of m_WaitLineTroops here, and
	/// RemoveOffenseTroopsByGUID takes them out again.
	/// </summary>
	private List<OffenseTroops> m_OffenseTroops;//進攻方
	private List<OffenseTroops> m_WaitLineTroops;//備戰區
	/// <summary>
	/// GUIDs queued since the last NotifyServerSendTroops, which merges them into m_SentTroops and
	/// then clears this list.
	/// </summary>
	private List<int> m_SentTroopsGUIDs;//已抓入備戰區，但尚未回報Server的GUID
	/// <summary>
	/// One entry per GUID with the number of times that citizen was dispatched, built up by
	/// NotifyServerSendTroops and read for quest updates after a win.
	/// </summary>
	private List<SentTroops> m_SentTroops = new List<SentTroops>();
	private List<DefenseTroops> m_DefenseTroops;//防守方
	/// <summary>
	/// protectCount is the number of counted buildings bordering each road. InitRoadCombatData adds
	/// one per bordering building, and OnBuildingBeDestroy subtracts one when that building falls.
	/// </summary>
	private Dictionary<int/*道路GUID*/, S_RoadCombatData> m_RoadCombatData;
	public int SentTroopsCount { get { return m_SentTroopsCount; } }
	/// <summary>
	/// Counts only non-mercenary troops added to the wait line; mercenaries are counted separately
	/// in SendTroops.
	/// </summary>
	private int m_SentTroopsCount;//放入部隊總數
	public int SentMercenaryCount { get { return m_SentMercenaryCount; } }
	private int m_SentMercenaryCount;//放入傭兵總數
	public AttackBonusCount TotalAttackBonus { get { return m_TotalAttackBonus; } }
	public AttackBonusCount GotedAttackBonus { get { return m_GotedAttackBonus; } }
	public int UsedGodPowerCount { get { return m_UsedGodPowerCount;} set { m_UsedGodPowerCount = value;} }
	private int m_UsedGodPowerCount;//使用神力總数
	public List<UsedGodPower> UsedGodPower { get { return m_UsedGodPower; } }
	public List<Building> ValidBuildings { get { return m_Buildings; } }
	private List<Building> m_Buildings;
	public int EnergyPoint { get { return m_EnergyPoint; } }
	public C_RoleDataEx OffenseSideRoleData { get { return m_OffenseSideRoleData; } }
	public C_RoleDataEx DefenseSideRoleData { get { return m_DefenseSideRoleData; } }
	
	public S_PveLevelData PveLevelData { get { return m_PveLevelData; } }
	public bool IsReplayMode { get { return m_IsReplayMode; } }
	public ReplayData ReplayData { get { return m_ReplayData; } }
	/// <summary>
	/// m_GodPowerCasting holds the god power id being cast, or -1 when none. Both are set only
	/// outside replay mode and cleared by EndCastGodPower.
	/// </summary>
	private bool m_IsGodPowerCasting;
	private int m_GodPowerCasting;
	private List<UsedGodPower> m_UsedGodPower;
	private GPFireStone m_GPFireStone;
	public GPFireStone CastingGPFireStone { get { return m_GPFireStone; } set { m_GPFireStone = value; } }
	private GPAngelHeal m_GPAngelHeal;
	public GPAngelHeal CastingGPAngelHeal { get { return m_GPAngelHeal; } set { m_GPAngelHeal = value; } }
	private GPFreeze m_GPFreeze;
	public GPFreeze CastingGPFreeze { get { return m_GPFreeze; } set { m_GPFreeze = value; } }
	/// <summary>
	/// At most one tactical cast is tracked at a time. The use counts go out as tacticalCostA and
	/// tacticalCostB in the PvP and event finish data.
	/// </summary>
	private bool m_IsTargetingTacticalCasting;
	private int m_TargetingTacticalUseCount;
	private bool m_IsAdvanceTacticalCasting;
	private int m_AdvanceTacticalUseCount;
	public CombatReplayer CombatReplayer { get { return m_CombatReplayer; } }
	private int m_EnergyPoint;
	private AttackBonusCount m_GotedAttackBonus;
	/// <summary>
	/// Set when building GUID 0 is destroyed; CalculateDP_Normal and CalculateDP_Castle branch on
	/// it.
	/// </summary>
	private bool m_CastleBeDestroy;
	private bool m_IsBattleConfirmExit;

	public bool UsePveBarrackFlag { get { return m_UsePveBarrackFlag; } set { m_UsePveBarrackFlag = value; } }

	// 戰鬥流水號
	public int m_ReplayFlag = 0;
	/// <summary>
	/// Compared with the local role's DBID in InitCombatData: the replayed loot is rescaled to the
	/// recorded history only when the viewer is the defender.
	/// </summary>
	public int m_ReplayRoleDBID_Atk = -1;	// 防守方才有的機制
	public int m_ReplayRoleDBID_Def = -1;	// 防守方才有的機制
	/// <summary>
	/// Key used to fetch the defender's combat history entry when the replay's resources are
	/// rescaled.
	/// </summary>
	public ulong m_ReplayCombatDBID = 0;
	public ulong m_RevengeCombatDBID = 0;

	public uint RivalLastLogoutTime { get { return m_RivalLastLogoutTime; } set { m_RivalLastLogoutTime = value; } }
	private uint m_RivalLastLogoutTime = 0;
	public bool NeedReload { get { return m_NeedReload; } set { m_NeedReload = value; } }
	private bool m_NeedReload = false;
	#endregion

	/// <summary>
	/// Incremented every time a troop AI is initialised or reset and passed into that AI. It
	/// restarts at 0 in InitCombatDataAfterMapCreated, so defenders created right after take the
	/// first values and attackers continue from there.
	/// </summary>
	private int m_TroopsOffsetCounter;
	/// <summary>
	/// Timeline of fight events with times relative to combatStartTime. It is recorded only outside
	/// replay mode; Replay swaps in the loaded list, and SaveReplayData stores this same list
	/// object into m_ReplayData.
	/// </summary>
	private List<ReplayKeyData> m_ReplayKeyData;
	private CombatReplayer m_CombatReplayer;

	#region 戰鬥Tile
	private GameObject m_CombatTileParent;
	/// <summary>
	/// Combat tile objects keyed by GetCombatTileIndex; InitializeAStar creates them only under
	/// road cells.
	/// </summary>
	private Dictionary<int, GameObject> m_CombatTile;
	#endregion

	#region 傳送桿
	private Portal m_Portal;
	private GameObject m_Portal_In;
	private GameObject m_Portal_Out;
	#endregion

	#region AStar
	private AStar m_pAStar;
	/// <summary>
	/// Each successful AStarFindPath overwrites this, so after a scan of many candidates it holds
	/// the path to whichever reachable tile was tried last.
	/// </summary>
	private List<S_Coor<int>> m_AStarPath;
	private List<S_PathNode> m_PathNodes;
	#endregion

	#region Breadth-Fist Search
	/// <summary>
	/// The combat grid has twice the map resolution on each axis: every map tile becomes a 2 by 2
	/// block of combat cells, matching the x * 2 + 1 centring in GetCombatTileX.
	/// </summary>
	public const byte PATHMAP_LENGTHSCALE = 2;
	private BFS m_pBFS;
	#endregion

	private GameObject m_TilePrefab;
	private GameObject m_SendTroopsEffectPrefab;

	//障礙小人
	private Dictionary<string/*居民resID*/, GameObject> m_PreLoadedCitizenPrefab;

	public int GetCombatMaxTime() { return m_CombatMaxTime; }
	public List<SentTroops> GetSentTroops() { return m_SentTroops; }

	/// <summary>
	/// One-time setup that must precede any fight: the bonus threshold list and m_ReplayData are
	/// used by InitBuildingCombatData_PVE and InitCombatData.
	/// </summary>
	public void Initialize()
	{
		m_AtkBonusRateList = new List<int>();
		// The thresholds grow 69, then 69 + 20 = 89, then 89 + 10 = 99, which makes the later roll
		// land on no bonus 69% of the time, type 1 20%, type 2 10% and type 3 1%.
		int rate = 69;
		m_AtkBonusRateList.Add(rate); rate += 20;
		m_AtkBonusRateList.Add(rate); rate += 10;
		m_AtkBonusRateList.Add(rate); 
		m_PathNodes = new List<S_PathNode>();
		m_TilePrefab = Resources.Load("Prefabs/Tiles/CombatTile") as GameObject;
		m_ReplayData = new ReplayData();
		m_PreLoadedCitizenPrefab = new Dictionary<string, GameObject>();
	}

	#region 戰鬥前準備
	/// <summary>
	/// Resets per-fight state for a new fight or replay. Building entries start empty here and are
	/// filled later by server messages, the PvE distribution or Replay.
	/// </summary>
	public void InitCombatData( S_CombatData newData, bool isReplay)
	{
		// 狀態改變
		Project2App.instance.roleSystem.SetTemp_GameState(Project2App.instance.roleSystem.GetRoleData().roleDBID, ENUM_RoleGameState.ENUM_RoleGameState_Attack);

		// 建立神力Sprite
		GUITemple.GodPowerCreateProcessForBattle();

		m_CombatData = newData;

		// 重播才要處理資源
		if ( isReplay && Project2App.instance.roleSystem.GetRoleData().roleDBID == m_ReplayRoleDBID_Def )
		{
			S_CombatHistory combatHistory = Project2App.instance.m_CombatHistoryManager.GetDefHistoryByDBID( m_ReplayCombatDBID );
			// A zero recorded total gives ratio 0, and the ratio checks below then leave resGold
			// and resSP unchanged.
			if ( m_ReplayData.completeGold > 0 )
				m_CombatData.defAtkGoldResRatio = (float)combatHistory.gotGold / (float)m_ReplayData.completeGold;
			else
				m_CombatData.defAtkGoldResRatio = 0f;

			if ( m_ReplayData.completeSP > 0 )
				m_CombatData.defAtkSPResRatio = (float)combatHistory.gotSP / (float)m_ReplayData.completeSP;
			else
				m_CombatData.defAtkSPResRatio = 0f;

			if (m_CombatData.resGold == m_ReplayData.completeGold)
			{
				m_CombatData.resGold = combatHistory.gotGold;
			}
			else
			{
				if (m_CombatData.defAtkGoldResRatio != 0f)
				{
					m_CombatData.resGold = (int)(m_CombatData.resGold * m_CombatData.defAtkGoldResRatio);
				}
			}

			if (m_CombatData.resSP == m_ReplayData.completeSP)
			{
				m_CombatData.resSP = combatHistory.gotSP;
			}
			else
			{
				if (m_CombatData.defAtkSPResRatio != 0f)
				{
					m_CombatData.resSP = (int)(m_CombatData.resSP * m_CombatData.defAtkSPResRatio);
				}
			}
		}
		else
		{
			// A ratio of 1 means no scaling; Replay skips per-building scaling and remainder
			// correction in that case.
			m_CombatData.defAtkGoldResRatio = 1f;
			m_CombatData.defAtkSPResRatio = 1f;
		}

		if (m_CombatData.mode == ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice)
		{
			m_CombatData.resGold = 0;
			m_CombatData.resSP = 0;
		}

		// The defender starts as an empty role with only a name and DBID. Its buildings, roads,
		// traps and citizens are filled in elsewhere before OnMapCreated reads them.
		m_DefenseSideRoleData = new C_RoleDataEx();
		m_DefenseSideRoleData.accountData.accountName = newData.accountName;
		m_DefenseSideRoleData.roleDBID = newData.defRoleDBID;
		m_BuildingCombatData = new Dictionary<int, S_BuildingCombatData>();

		// Whatever GetRoleData returns is used as the attacker. Mercenary citizens added to it
		// below are removed again in ExitCombat by the GUID >= 1000 rule.
		m_OffenseSideRoleData = Project2App.instance.roleSystem.GetRoleData();
		// Mercenaries join only a real attack; a preview adds them later in SwitchToPrepare, and a
		// replay takes its troops from the recorded citizen list.
		if ( !m_CombatData.isPreview && !isReplay  && m_OffenseSideRoleData.mercenaryIn.Count > 0 )			// 傭兵加入部隊
		{
			MercenaryToCitizen();
		}

		switch (m_CombatData.combatMode)
		{
			case ENUM_CombatSysType.ENUM_CombatSys_Pve:
				m_PVETemplete = GameDataDB.PveDB.GetData(m_CombatData.pveGuid);
				m_PveLevelData = Project2App.instance.roleSystem.GetRoleData().pveLevelData[m_PVETemplete.GUID];
				break;
			case ENUM_CombatSysType.ENUM_CombatSys_Event:
				// The event template is picked by using the role's current eventPos as an index
				// into its list of event template ids.
				m_EventTemplete = GameDataDB.EventDB.GetData(Project2App.instance.roleSystem.GetRoleData().eventData.tmpID[Project2App.instance.roleSystem.GetRoleData().tempRoleData.eventPos]);
				break;
		}

		m_IsReplayMode = false;
		m_TotalAttackBonus = new AttackBonusCount();
		m_TotalAttackBonus.type1 = 0;
		m_TotalAttackBonus.type2 = 0;
		m_TotalAttackBonus.type3 = 0;
		m_ReplayKeyData = new List<ReplayKeyData>();
		m_OffenseTroopsGameObject = new Dictionary<int, GameObject>();
	}

	/// <summary>
	/// Turns each hired mercenary into a temporary citizen with GUID key + 1000 (key 5 becomes
	/// 1005). AddTroopsToWaitLine, NotifyServerSendTroops, SendTroops and ExitCombat all rely on
	/// GUIDs of 1000 and up meaning mercenary. Attribute holders are created empty for later
	/// filling.
	/// </summary>
	private void MercenaryToCitizen()
	{
		
		foreach (KeyValuePair<int/*guid*/, S_MercenaryIn> mercenaryIn in m_OffenseSideRoleData.mercenaryIn)
		{
			S_CitizenData citizenData = new S_CitizenData();
			citizenData.guid = mercenaryIn.Key + 1000;
			citizenData.tmpID = mercenaryIn.Value.tmpID;
			citizenData.normalLV = mercenaryIn.Value.normalLV;
			citizenData.maxHP = mercenaryIn.Value.maxHP;
			citizenData.attack = mercenaryIn.Value.attack;
			citizenData.defense = mercenaryIn.Value.defense;
			m_OffenseSideRoleData.citizenData.Add(citizenData.guid, citizenData);

			S_TempCitizenData tempCitizenData = new S_TempCitizenData();
			tempCitizenData.citizenAttr = new S_CharAttr();
			tempCitizenData.citizenAttr.table = new S_CharAttr_Table();
			tempCitizenData.citizenAttr.final = new S_CharAttr_Final();
			m_OffenseSideRoleData.tempCitizenData.Add(citizenData.guid, tempCitizenData);
		}
	}

	/// <summary>
	/// Second half of setup, run from OnMapCreated once the defender's map exists. It recomputes
	/// PvE loot, sets the time limit and initial energy, creates the troop lists, and resets every
	/// counter and casting flag for the fight.
	/// </summary>
	private void InitCombatDataAfterMapCreated()
	{
		if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Pve)
		{
			// PvE loot left is the level's maximum minus what earlier runs already took, floored
			// at 0. For example, a max of 500 SP with 420 taken leaves 80.
			m_CombatData.resSP = Project2App.instance.roleSystem.GetRoleData().CalPveLootMax_SP(m_PVETemplete, m_PVETemplete.GetGUID())
								- m_PveLevelData.gotSP;
			if (m_CombatData.resSP < 0)
				m_CombatData.resSP = 0;

			m_CombatData.resGold = Project2App.instance.roleSystem.GetRoleData().CalPveLootMax_Gold(m_PVETemplete, m_PVETemplete.GetGUID()) 
								- m_PveLevelData.gotGold;
			if (m_CombatData.resGold < 0)
				m_CombatData.resGold = 0;

			if (!m_CombatData.isPreview)
				InitBuildingCombatData_PVE();
		}

		switch(m_CombatData.combatMode)
		{
			case ENUM_CombatSysType.ENUM_CombatSys_Pve:
				m_CombatMaxTime = m_PVETemplete.TimeLimit;
				break;
			case ENUM_CombatSysType.ENUM_CombatSys_Pvp:
				// Integer division rounds the castle level down first. Level 7 gives 7 / 2 = 3, so
				// 150 + 30 = 180 seconds; level 30 gives 300, and anything higher is capped at
				// 300.
				m_CombatMaxTime = 150 + m_DefenseSideRoleData.GetCastleLv() / 2 * 10;
				if (m_CombatMaxTime > 300)
					m_CombatMaxTime = 300;
				break;
			case ENUM_CombatSysType.ENUM_CombatSys_Event:
				m_CombatMaxTime = m_EventTemplete.TimeLimit;
				break;
		}

		
		m_EnergyPoint = Project2App.instance.roleSystem.GetRoleData().GetCombatInitialEnergy();
		m_OffenseTroops = new List<OffenseTroops>();
		m_WaitLineTroops = new List<OffenseTroops>();
		m_SentTroopsGUIDs = new List<int>();
		m_SentTroops = new List<SentTroops>();
		m_DefenseTroops =  new List<DefenseTroops>();
		// In preview no building list is made and, for PvE, no building entries exist, so the
		// counters below start at 0; SwitchToPrepare redoes these steps for the real fight.
		if (!m_CombatData.isPreview)
			CreateBuildingList();
		// The remaining-counters start equal to the totals. bizTotal and defTotal were just
		// incremented by CreateBuildingList, and OnBuildingBeDestroy counts the remaining-counters
		// down from here.
		m_CombatData.buildingCounter = m_BuildingCombatData.Count;
		m_CombatData.bizCounter = m_CombatData.bizTotal;
		m_CombatData.defCounter = m_CombatData.defTotal;

		m_SentTroopsCount = 0;
		m_SentMercenaryCount = 0;
		m_UsedGodPowerCount = 0;
		m_GotedAttackBonus = new AttackBonusCount();
		m_GotedAttackBonus.type1 = 0;
		m_GotedAttackBonus.type2 = 0;
		m_GotedAttackBonus.type3 = 0;
		m_CastleBeDestroy = false;
		m_TroopsOffsetCounter = 0;
		
		#region 處理神力相關定義
		// 神力
		m_IsGodPowerCasting = false;
		m_GodPowerCasting = -1;
		m_UsedGodPower = new List<UsedGodPower>();

		// 戰術
		m_IsTargetingTacticalCasting = false;
		m_TargetingTacticalUseCount = 0;
		m_IsAdvanceTacticalCasting = false;
		m_AdvanceTacticalUseCount = 0;
		#endregion
		
		// A fresh portal each fight. InitPortal fills it only when the defender has a teleport
		// building; otherwise its put point keeps its initial value.
		m_Portal = new Portal();
	}

	/// <summary>
	/// Collects the map Building objects for every counted entry, skipping GUIDs the map cannot
	/// find. It adds to bizTotal and defTotal without resetting them, so it must run only once per
	/// fight.
	/// </summary>
	private void CreateBuildingList()
	{
		m_Buildings = new List<Building>();
		foreach(KeyValuePair<int, S_BuildingCombatData> buildingCombatData in m_BuildingCombatData)
		{
			Building building = Project2App.instance.mapManager.FindBuilding(buildingCombatData.Key);
			if (building != null)
			{
				m_Buildings.Add(building);

				//產業建築量
				if (C_RoleDataEx.IsBizBuildingUnit(building.m_BuildingTemplete.Type))
				{
					m_CombatData.bizTotal++;
				}

				//防禦建築量
				if (C_RoleDataEx.IsDefBuildingUnit(building.m_BuildingTemplete.Type))
				{
					m_CombatData.defTotal++;
				}
			}
		}
	}

	/// <summary>
	/// Applies one server message for one building. A repeated GUID only overwrites resources and
	/// bonus, while a new GUID also gets full template HP and adds its bonus to the totals once, so
	/// resent messages do not double-count. Practice fights store zero loot and no bonus.
	/// </summary>
	public void AddBuildingCombatData_StoC(int buildingGUID, int resGold, int resSP, int atkBonus)
	{
		Debug.Log("buildingGUID: " + buildingGUID.ToString() + "resGold: " + resGold.ToString() + "resSP: " + resSP.ToString() + "atkBonus: " + atkBonus.ToString()); 
		if (m_BuildingCombatData.ContainsKey(buildingGUID))
		{
			if (m_CombatData.mode != ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice)
			{
				m_BuildingCombatData[buildingGUID].resGold = resGold;
				m_BuildingCombatData[buildingGUID].resSP = resSP;
				m_BuildingCombatData[buildingGUID].atkBonus = atkBonus;
			}
			else
			{
				m_BuildingCombatData[buildingGUID].resGold = 0;
				m_BuildingCombatData[buildingGUID].resSP = 0;
				m_BuildingCombatData[buildingGUID].atkBonus = 0;
			}
		}
		else
		{
			// The GUID must exist in the defender's building data; a missing template aborts this
			// entry with only a log line.
			S_Unit_Tmp templete = GameDataDB.UnitDB.GetData(m_DefenseSideRoleData.buildingData[buildingGUID].tmpID);
			if (templete == null)
			{
				Debug.Log("templete == null");
				return;
			}

			S_BuildingCombatData tempBuildingCombatData = new S_BuildingCombatData();
			tempBuildingCombatData.guid = buildingGUID;
			tempBuildingCombatData.hp = templete.Attr.MaxHP;
			if (m_CombatData.mode != ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice)
			{
				tempBuildingCombatData.resGold = resGold;
				tempBuildingCombatData.resSP = resSP;
				tempBuildingCombatData.atkBonus = atkBonus;
			}
			else
			{
				tempBuildingCombatData.resGold = 0;
				tempBuildingCombatData.resSP = 0;
				tempBuildingCombatData.atkBonus = 0;
			}

			m_BuildingCombatData.Add(buildingGUID, tempBuildingCombatData);
			if (atkBonus == 1)
			{
				m_TotalAttackBonus.type1++;
			}
			else if (atkBonus == 2)
			{
				m_TotalAttackBonus.type2++;
			}
			else if (atkBonus == 3)
			{
				m_TotalAttackBonus.type3++;
			}
		}
	}
	#endregion

	/// <summary>
	/// Entry point once the combat map has been built. Order matters: InitCombatDataAfterMapCreated
	/// creates the lists and counters, InitCombatTile builds the pathfinding grids from the road
	/// data, and InitDefenseTroops then adds defenders to the new list.
	/// </summary>
	public void OnMapCreated()
	{
		m_SendTroopsEffectPrefab = Resources.Load("Prefabs/Effect/FrontAdvancing_character") as GameObject;

		InitCombatDataAfterMapCreated();
		InitCombatTile();
		InitDefenseTroops();

		#region 初始化建築物與陷阱的AI
		foreach (KeyValuePair<int/* GUID */, S_BuildingData> buildingData in m_DefenseSideRoleData.buildingData)
		{
			S_Unit_Tmp buildingTmp = GameDataDB.UnitDB.GetData(buildingData.Value.tmpID);
			Building building = null;
			// Towers, and castles with attack above zero, get tower AI. BeginCombat and StopAllAI
			// test the same condition and call GetComponent<AIDefenseTower> on the same buildings,
			// so the three checks must stay in step.
			if (buildingTmp.Type == ENUM_UnitType.ENUM_UnitType_Tower || 
			   (buildingTmp.Type == ENUM_UnitType.ENUM_UnitType_Castle && buildingTmp.Attr.Attack > 0))
			{
				if (buildingData.Value.state == ENUM_BuildingState.ENUM_BuildingState_Normal)
				{
					building = Project2App.instance.mapManager.FindBuilding(buildingData.Value.guid);
					building.gameObject.AddComponent("AIDefenseTower");
					building.gameObject.GetComponent<AIDefenseTower>().Init(buildingData.Value.guid);
				}
			}
		}
		foreach (KeyValuePair<int/*GUID*/, S_TrapData> trapData in m_DefenseSideRoleData.trapData)
		{
			if (trapData.Value.roadGUID != -1) // -1表示尚未放上去，只儲存在倉庫中
			{
				Trap trap = Project2App.instance.mapManager.FindTrap(trapData.Value.guid);
				S_Trap_Tmp trapTmp = GameDataDB.TrapDB.GetData(trapData.Value.tmpID);
				// Each placed trap gets the AI component for its type and keeps it in trap.AI.
				// BeginCombat later activates and StopAllAI stops the same per-type component.
				switch (trapTmp.TrapType)
				{
					case ENUM_TrapType.ENUM_TrapType_Normal:
						trap.gameObject.AddComponent("AIPunctureTrap");
						AIPunctureTrap punctureAI = trap.gameObject.GetComponent<AIPunctureTrap>();
						punctureAI.Init(trapData.Value.guid);
						trap.AI = punctureAI;
						break;
					case ENUM_TrapType.ENUM_TrapType_Polymorph:
						trap.gameObject.AddComponent("AIPolymorphTrap");
						AIPolymorphTrap polymorphAI = trap.gameObject.GetComponent<AIPolymorphTrap>();
						polymorphAI.Init(trapData.Value.guid);
						trap.AI = polymorphAI;
						break;
					case ENUM_TrapType.ENUM_TrapType_Banana:
						trap.gameObject.AddComponent("AIBananaTrap");
						AIBananaTrap bananaAI = trap.gameObject.GetComponent<AIBananaTrap>();
						bananaAI.Init(trapData.Value.guid);
						trap.AI = bananaAI;
						break;
				}	
			}
		}
		#endregion

		// A live real fight enters BattleConfirm and starts its countdown, which
		// UpdateBattleConfirmTimer turns into BeginCombat after 60 seconds. A preview enters
		// BattlePreview and hides the countdown panel.
		if (!m_IsReplayMode)
		{
			if (!m_CombatData.isPreview)
			{
				m_CombatData.state = ENUM_CombatState.ENUM_CombatState_BattleConfirm;
				m_CombatData.battleConfirmStartTime = Time.time;
				GUIHUDFight.instance.BeginBattleConfirm();
				Project2App.instance.PlayBGMusicByGUID(10022);
			}
			else
			{
				m_CombatData.state = ENUM_CombatState.ENUM_CombatState_BattlePreview;
				GUIHUDFight.instance.m_BattleConfirmTimerPanel.gameObject.SetActive(false);
				Project2App.instance.PlayBGMusicByGUID(10021);

				switch (m_CombatData.combatMode)
				{
					case ENUM_CombatSysType.ENUM_CombatSys_Pve:
						Singleton<GUIUserGuide>.instance.PlayByTypeAndCondition(ENUM_UserGuideType.FirstPreviewStage, m_PVETemplete.GetGUID());
						break;
				}
			}
		}
		else
		{
			Project2App.instance.PlayBGMusicByGUID(10022);
		}

		// "教學：關卡挑戰中，第一次進入關卡時"
		if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Pve && !m_CombatData.isPreview  && !m_IsReplayMode)
		{
			bool isCompleted = Singleton<GUIUserGuide>.instance.PlayByTypeAndCondition(ENUM_UserGuideType.FirstTimeEnterStage, m_PVETemplete.GetGUID());
		}

		// The HUD loot counters start from 0 up to this fight's remaining gold and SP; practice
		// fights show none because their loot was zeroed.
		if (m_CombatData.mode != ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice)
		{
			GUIHUDFight.instance.UpdateOpponentGoldNumber(0, m_CombatData.resGold);
			GUIHUDFight.instance.UpdateOpponentSPNumber(0, m_CombatData.resSP);
		}

		// Road protection counts and the portal are built only for a real fight; SwitchToPrepare
		// builds them when a preview turns into a fight.
		if (!m_CombatData.isPreview)
		{
			InitRoadCombatData();
			InitPortal();
		}

		// A replay adds a CombatReplayer component to the map manager object and initialises it
		// there, instead of waiting for player input.
		if (m_IsReplayMode)
		{
			Project2App.instance.mapManager.gameObject.AddComponent<CombatReplayer>();
			m_CombatReplayer = Project2App.instance.mapManager.GetComponent<CombatReplayer>();
			m_CombatReplayer.enabled = true;
			m_CombatReplayer.Init();
		}

		Debug.Log("可獲得的額外獎勵-type1: " + m_TotalAttackBonus.type1);
		Debug.Log("可獲得的額外獎勵-type2: " + m_TotalAttackBonus.type2);
		Debug.Log("可獲得的額外獎勵-type3: " + m_TotalAttackBonus.type3);

		// 預產生所有出戰居民
		if ( !m_CombatData.isPreview )
		{
			PreCreateOffenseSideCitizen();
		}
	}

	#region 傳送桿
	/// <summary>
	/// With a teleport building, the portal prefab is instantiated with its entry effect shown and
	/// exit effect hidden, and placed at the building's x and two map rows lower. Without one the
	/// portal object is never created.
	/// </summary>
	public void InitPortal()
	{
		S_BuildingData data = m_DefenseSideRoleData.GetBuildingData_Teleport();

		if (data != null)
		{
			m_Portal.gameObject = Object.Instantiate(Resources.Load("Prefabs/Tactical/Portal") as GameObject) as GameObject;
			m_Portal_In = m_Portal.gameObject.transform.Find("FrontAdvancing").transform.gameObject;
			m_Portal_In.SetActive(true);
			m_Portal_Out = m_Portal.gameObject.transform.Find("FrontAdvancing_out").transform.gameObject;
			m_Portal_Out.SetActive(false);
			SetPortal(data.x, data.y - 2);
		}
	}

	/// <summary>
	/// Moves the portal to map tile (x, y) and derives the combat cell where troops appear. For x =
	/// 10, y = 8 the put point is (21 - 1, (7 * 2) + 1) = (20, 15). The visual sits 48 units above
	/// the tile and 0.1 nearer in z.
	/// </summary>
	public void SetPortal(int x, int y)
	{
		m_Portal_In.SetActive(true);
		m_Portal_Out.SetActive(false);
		m_Portal.position.x = x;
		m_Portal.position.y = y;
		m_Portal.putPoint.x = GetCombatTileX((int)m_Portal.position.x) - 1;
		m_Portal.putPoint.y = GetCombatTileY((int)m_Portal.position.y - 1);
		GameObject tileObj = Project2App.instance.mapManager.GetTileObject((uint)m_Portal.position.x, (uint)m_Portal.position.y);
		m_Portal.gameObject.transform.position = new Vector3(tileObj.gameObject.transform.position.x, tileObj.gameObject.transform.position.y + 48f, tileObj.gameObject.transform.position.z - 0.1f);
	}

	public void PortalOut()
	{
		m_Portal_In.SetActive(false);
		m_Portal_Out.SetActive(true);
	}
	#endregion

	#region Tile
	/// <summary>
	/// Needs a scene object named "CombatTile" as parent for the tiles created while the A* grid is
	/// built; the BFS grid follows.
	/// </summary>
	public void InitCombatTile()
	{
		m_CombatTileParent = GameObject.Find("CombatTile");
		m_CombatTile = new Dictionary<int, GameObject>();

		InitializeAStar();
		InitializeBFS();
	}
	#endregion

	#region 道路
	/// <summary>
	/// Every road starts with protectCount 0. Each counted building then adds 1 to each distinct
	/// road on its borders, so a road touching three buildings starts at 3.
	/// </summary>
	public void InitRoadCombatData()
	{
		m_RoadCombatData = new Dictionary<int, S_RoadCombatData>();
		foreach (KeyValuePair<int, S_RoadData> roadData in m_DefenseSideRoleData.roadData)
		{
			S_RoadCombatData tempCombatData = new S_RoadCombatData();
			tempCombatData.protectCount = 0;
			tempCombatData.isTraveled = false;
			m_RoadCombatData.Add(roadData.Value.guid, tempCombatData);
		}

		foreach (KeyValuePair<int, S_BuildingCombatData> buildingCombatData in m_BuildingCombatData)
		{
			// The combat GUID must also exist in the defender's building data, since the
			// dictionary indexer is used before the null check.
			S_BuildingData buildingData = m_DefenseSideRoleData.buildingData[buildingCombatData.Key];
			if (buildingData == null)
				continue;
			S_Unit_Tmp templete = GameDataDB.UnitDB.GetData(buildingData.tmpID);
			if (templete == null)
				continue;
			SetRoadProtect(buildingData.x, buildingData.y, templete.SpaceX, templete.SpaceY, 1);
		}
	}

	/// <summary>
	/// The building occupies map cells from x - (sizeX - 1) to x and from y - (sizeY - 1) to y. The
	/// four calls cover the row just before it, the row just after it, and the columns just past
	/// each side, without corners. A 2 by 2 building at (10, 10) marks x 9..10 at y 8 and y 11, and
	/// y 9..10 at x 11 and x 8.
	/// </summary>
	public void SetRoadProtect(int buildingX, int buildingY, int buildingSizeX, int buildingSizeY, int value)
	{
		// 左側的範圍
		int startX = buildingX - (buildingSizeX - 1);
		int endX = buildingX;
		int startY = buildingY - buildingSizeY;
		int endY = buildingY - buildingSizeY;
		SetRoadProtect_Sub(startX, endX, startY, endY, value);

		// 下側的範圍
		startX = buildingX - (buildingSizeX - 1);
		endX = buildingX;
		startY = buildingY + 1;
		endY = buildingY + 1;
		SetRoadProtect_Sub(startX, endX, startY, endY, value);

		// 右側的範圍
		startX = buildingX + 1;
		endX = buildingX + 1;
		startY = buildingY - (buildingSizeY - 1);
		endY = buildingY;
		SetRoadProtect_Sub(startX, endX, startY, endY, value);

		// 上側的範圍
		startX = buildingX - buildingSizeX;
		endX = buildingX - buildingSizeX;
		startY = buildingY - (buildingSizeY - 1);
		endY = buildingY;
		SetRoadProtect_Sub(startX, endX, startY, endY, value);
	}

	/// <summary>
	/// Clamps the strip to map cells 0 to 63 and applies the value once per distinct road in this
	/// strip. A road spanning several cells of one strip counts once, but a road touching two
	/// strips of the same building counts twice. Only tiles whose type is road and whose GUID is in
	/// the defender's road data are touched.
	/// </summary>
	public void SetRoadProtect_Sub(int startX, int endX, int startY, int endY, int value)
	{
		List<int> checkedRoadGUID = new List<int>();
		checkedRoadGUID.Clear();

		if (startX < 0)
			startX = 0;

		if (startY < 0)
			startY = 0;

		if (endX >= 64)
			endX = 63;

		if (endY >= 64)
			endY = 63;

		for (int x = startX; x <= endX; x++)
		{
			for (int y = startY; y <= endY; y++)
			{
				Tile tile = Project2App.instance.mapManager.GetTile((uint)x, (uint)y);
				if (tile.GetTileType() != ENUM_UnitType.ENUM_UnitType_Road)
					continue;
				int roadGUID = tile.GetUnitGUID();
				if (!m_DefenseSideRoleData.roadData.ContainsKey(roadGUID))
					continue;
				if (checkedRoadGUID.Contains(roadGUID))
					continue;
				checkedRoadGUID.Add(roadGUID);
				m_RoadCombatData[roadGUID].protectCount += value;
			}
		}

	}
	#endregion

	#region 建築物列表

	// 新的C2S封包 - 初始化
	public void InitBuildingCombatData_StoC()
	{
		// Empties the building entries before the server's per-building messages arrive through
		// AddBuildingCombatData_StoC.
		m_BuildingCombatData.Clear();
	}

	// 處理PVE相關定義
	public void InitBuildingCombatData_PVE()
	{
		m_BuildingCombatData.Clear();//加載battle Scene時建立的物件
		foreach (KeyValuePair<int, S_BuildingData> buildingData in m_DefenseSideRoleData.buildingData)
		{
			if (buildingData.Value.roadConnect)
			{
				S_Unit_Tmp templete = GameDataDB.UnitDB.GetData(buildingData.Value.tmpID);
				if (templete == null)
				{
					Debug.Log("templete == null");
					// A missing template returns at once and leaves the dictionary partly built.
					return;
				}

				if (templete.Type != ENUM_UnitType.ENUM_UnitType_Teleport && templete.Type != ENUM_UnitType.ENUM_UnitType_Deco)
				{
					S_BuildingCombatData tempBuildingCombatData = new S_BuildingCombatData();
					tempBuildingCombatData.hp = templete.Attr.MaxHP;
					tempBuildingCombatData.resGold = 0;
					tempBuildingCombatData.resSP = 0;
					m_BuildingCombatData.Add(buildingData.Value.guid, tempBuildingCombatData);
				}
			}
		}

		int totalGOLD = 0;
		int totalSP = 0;
		foreach (KeyValuePair<int, S_BuildingCombatData> buildingCombatData in m_BuildingCombatData)
		{
			S_Unit_Tmp templete = GameDataDB.UnitDB.GetData(m_DefenseSideRoleData.buildingData[buildingCombatData.Key].tmpID);
			if (templete == null)
			{
				Debug.Log("templete == null");
				return;
			}

			if (templete.Type == ENUM_UnitType.ENUM_UnitType_Gold)
			{
				// A building's weight is ProductPrice * ProductMax; the total over all gold
				// buildings is the divisor for each one's share below.
				totalGOLD += templete.ProductPrice * templete.ProductMax;
			}
			else if (templete.Type == ENUM_UnitType.ENUM_UnitType_SP)
			{
				totalSP += templete.ProductPrice * templete.ProductMax;
			}
		}

		int maxGold = Project2App.instance.roleSystem.GetRoleData().CalPveLootMax_Gold(m_PVETemplete, m_PVETemplete.GetGUID());
		int maxSP = Project2App.instance.roleSystem.GetRoleData().CalPveLootMax_SP(m_PVETemplete, m_PVETemplete.GetGUID());
		int maxGold_Biz = Project2App.instance.roleSystem.GetRoleData().CalPveLootMax_Gold_Biz(m_PVETemplete, m_PVETemplete.GetGUID());
		int maxSP_Biz = Project2App.instance.roleSystem.GetRoleData().CalPveLootMax_SP_Biz(m_PVETemplete, m_PVETemplete.GetGUID());
		// Only the business share of the remaining gold is spread over production buildings. With
		// maxGold 1000, maxGold_Biz 600 and resGold 500, shareGold is 300.
		int shareGold = (int)((float)maxGold_Biz / (float)maxGold * m_CombatData.resGold);
		int shareSP = (int)((float)maxSP_Biz / (float)maxSP * m_CombatData.resSP);

		int beUsedGold = m_CombatData.resGold;
		int beUsedSP = m_CombatData.resSP;
		int[] atkBonusGotCount = new int[4] { 0, 0, 0, 0 };

		foreach (KeyValuePair<int, S_BuildingCombatData> buildingCombatData in m_BuildingCombatData)
		{
			S_Unit_Tmp templete = GameDataDB.UnitDB.GetData(m_DefenseSideRoleData.buildingData[buildingCombatData.Key].tmpID);
			if (templete.Type == ENUM_UnitType.ENUM_UnitType_Gold)
			{
				//分配了的資源
				buildingCombatData.Value.resGold = (int)((float)(templete.ProductPrice * templete.ProductMax) / (float)totalGOLD * shareGold);
				beUsedGold -= buildingCombatData.Value.resGold;
			}
			else if(templete.Type == ENUM_UnitType.ENUM_UnitType_SP)
			{
				//分配了的資源
				buildingCombatData.Value.resSP = (int)((float)(templete.ProductPrice * templete.ProductMax) / (float)totalSP * shareSP);
				beUsedSP -= buildingCombatData.Value.resSP;
			}
			else if( C_RoleDataEx.IsFunctionBuildingUnit(templete.Type) || C_RoleDataEx.IsDefBuildingUnit(templete.Type))
			{
				buildingCombatData.Value.atkBonus = 0;
				// Random.Range with int bounds returns 0 to 99. The loop stops at the first
				// threshold above the roll: rolls 0 to 68 give index 0 (no bonus), 69 to 88 give
				// 1, 89 to 98 give 2, and 99 gives 3.
				int rate = UnityEngine.Random.Range(0,100);
				int countAtkBonus = m_AtkBonusRateList.Count;
				int index = 0;
				for(; index < countAtkBonus; index++)
				{
					if (rate < m_AtkBonusRateList[index])
					{
						break;
					}
				}
				// Each bonus type is capped per level by MaxExtraBonusA, B and C. Once a type has
				// reached its cap, further rolls of that type fall back to no bonus.
				switch(index)
				{
					case 1:
						if (atkBonusGotCount[1] >= m_PVETemplete.MaxExtraBonusA)
							index = 0;
						break;
					case 2:
						if (atkBonusGotCount[2] >= m_PVETemplete.MaxExtraBonusB)
							index = 0;
						break;
					case 3:
						if (atkBonusGotCount[3] >= m_PVETemplete.MaxExtraBonusC)
							index = 0;
						break;
					default:
						break;
				}
				
				buildingCombatData.Value.atkBonus = index;
				// Index 0 of atkBonusGotCount counts buildings without a bonus, so the array needs
				// four slots.
				atkBonusGotCount[buildingCombatData.Value.atkBonus]++;
				if (buildingCombatData.Value.atkBonus == 1)
				{
					m_TotalAttackBonus.type1++;
				}
				else if (buildingCombatData.Value.atkBonus == 2)
				{
					m_TotalAttackBonus.type2++;
				}
				else if (buildingCombatData.Value.atkBonus == 3)
				{
					m_TotalAttackBonus.type3++;
				}
			}
		}
		//剩下的資源都給大本營
		m_BuildingCombatData[0].resGold = beUsedGold;
		m_BuildingCombatData[0].resSP = beUsedSP;
	}
	#endregion

	#region 防守方
	/// <summary>
	/// Creates up to three defenders for each intact bunker. A slot is used only when both its
	/// citizen GUID and position index are set (not -1), and each position is converted from a map
	/// cell index to the centre combat cell.
	/// </summary>
	public void InitDefenseTroops()
	{
		foreach (KeyValuePair<int/*GUID*/, S_BuildingData> buildingData in m_DefenseSideRoleData.buildingData)
		{
			S_Unit_Tmp templete = GameDataDB.UnitDB.GetData(buildingData.Value.tmpID);
			if (templete.Type == ENUM_UnitType.ENUM_UnitType_Bunker)
			{
				if (buildingData.Value.state == ENUM_BuildingState.ENUM_BuildingState_Normal)
				{
					for (int i = 0; i < 3; i++)
					{
						if (buildingData.Value.bunker.citizenGUID[i] != -1 && buildingData.Value.bunker.defPosIndex[i] != -1)
						{
							S_CitizenData citizenData = m_DefenseSideRoleData.citizenData[buildingData.Value.bunker.citizenGUID[i]];
							// Any missing citizen, template or prefab returns from the whole
							// method, so the remaining bunkers get no defenders. The prefab key
							// must already be in the preload dictionary.
							if (citizenData == null)
								return;
							S_Citizen_Tmp citizenTmp = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
							if (citizenTmp == null)
								return;
							GameObject characterResource = m_PreLoadedCitizenPrefab["A_" + citizenTmp.ResID];
							if (characterResource == null)
								return;

							DefenseTroops defenseTroops = new DefenseTroops();
							defenseTroops.guid = citizenData.guid;
							defenseTroops.deployPointX = GetCombatTileX((int)Project2App.instance.mapManager.TileX((uint)buildingData.Value.bunker.defPosIndex[i]));
							defenseTroops.deployPointY = GetCombatTileY((int)Project2App.instance.mapManager.TileY((uint)buildingData.Value.bunker.defPosIndex[i]));
							defenseTroops.buffTmpID = -1;
							defenseTroops.buffEndTime = 0f;
							defenseTroops.gameObject = Object.Instantiate(characterResource) as GameObject;
							defenseTroops.gameObject.name = "DefenseTroops" + defenseTroops.guid.ToString();
							
							defenseTroops.gameObject.AddComponent("AIDefenseTroops");

							AIDefenseTroops defense = defenseTroops.gameObject.GetComponent<AIDefenseTroops>();
							defenseTroops.ai = defense;
							
							defense.Init(defenseTroops.guid, defenseTroops, m_TroopsOffsetCounter);
							m_TroopsOffsetCounter++;
							// A defender whose starting position is rejected is destroyed and
							// never enters m_DefenseTroops, so it takes no part in targeting or
							// cleanup.
							bool result = defense.InitPosition(defenseTroops.deployPointX, defenseTroops.deployPointY);
							if (!result)
								Object.Destroy(defenseTroops.gameObject);
							else
								m_DefenseTroops.Add(defenseTroops);
						}
					}
				}
			}
		}
	}
	#endregion

	#region 戰鬥流程
	/// <summary>
	/// Starts the fight proper. The server is told for live non-practice PvP and for every event
	/// fight, then all defender, tower and trap AI is activated and the start time and replay key
	/// are recorded.
	/// </summary>
	public void BeginCombat()
	{
		// "戰鬥中，PVP相關切換Combat狀態"
		switch ( m_CombatData.combatMode )
		{
			case ENUM_CombatSysType.ENUM_CombatSys_Pvp:
				if ( m_IsReplayMode == false && m_CombatData.mode != ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice )
					JsonSlot_Combat.StartCombat(ENUM_CombatSysType.ENUM_CombatSys_Pvp);
				break;
			case ENUM_CombatSysType.ENUM_CombatSys_Event:
				JsonSlot_Combat.StartCombat(ENUM_CombatSysType.ENUM_CombatSys_Event);
				break;
		}


		for (int i = 0; i < m_DefenseTroops.Count; i++)
		{
			// Every defender in the list is assumed to carry AIDefenseTroops, which
			// InitDefenseTroops guarantees.
			AIDefenseTroops tempDefense = m_DefenseTroops[i].gameObject.GetComponent<AIDefenseTroops>();
			tempDefense.CloseLevelInfoUI();
			tempDefense.BeginCombat();
		}

		foreach(KeyValuePair<int /* GUID */, S_BuildingData> buildingData in m_DefenseSideRoleData.buildingData)
		{
			S_Unit_Tmp buildingTmp = GameDataDB.UnitDB.GetData(buildingData.Value.tmpID);
			Building building = null;
			if (buildingTmp.Type == ENUM_UnitType.ENUM_UnitType_Tower ||
			   (buildingTmp.Type == ENUM_UnitType.ENUM_UnitType_Castle && buildingTmp.Attr.Attack > 0))
			{
				if (buildingData.Value.state == ENUM_BuildingState.ENUM_BuildingState_Normal)
				{
					building = Project2App.instance.mapManager.FindBuilding(buildingData.Value.guid);
					building.gameObject.GetComponent<AIDefenseTower>().Active();
				}
			}
		}

		foreach(KeyValuePair<int/*GUID*/, S_TrapData> trapData in m_DefenseSideRoleData.trapData)
		{
			if (trapData.Value.roadGUID != -1) // -1表示尚未放上去，只儲存在倉庫中
			{
				Trap trap = Project2App.instance.mapManager.FindTrap(trapData.Value.guid);
				S_Trap_Tmp trapTmp = GameDataDB.TrapDB.GetData(trapData.Value.tmpID);
				switch (trapTmp.TrapType)
				{
					case ENUM_TrapType.ENUM_TrapType_Normal:
						trap.gameObject.GetComponent<AIPunctureTrap>().Active();
						break;
					case ENUM_TrapType.ENUM_TrapType_Polymorph:
						trap.gameObject.GetComponent<AIPolymorphTrap>().Active();
						break;
					case ENUM_TrapType.ENUM_TrapType_Banana:
						trap.gameObject.GetComponent<AIBananaTrap>().Active();
						break;
				}	
			}
		}

		GUIHUDFight.instance.BeginCombat();

		// All later replay key times and the combat timer are measured from this moment.
		m_CombatData.combatStartTime = Time.time;

		if (!m_IsReplayMode)
		{
			ReplayKeyData replayKeyData = new ReplayKeyData();
			replayKeyData.time = 0f;
			replayKeyData.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_BeginCombat;
			m_ReplayKeyData.Add(replayKeyData);
		}

		// The opening battle keeps its own state so OnBuildingBeDestroy and EndCombat can treat it
		// apart from normal replays.
		if (m_CombatData.state != ENUM_CombatState.ENUM_CombatState_OpenningBattle)
		{
			if (m_IsReplayMode)
				m_CombatData.state = ENUM_CombatState.ENUM_CombatState_Replaying;
			else
				m_CombatData.state = ENUM_CombatState.ENUM_CombatState_Battling;
		}
	}

	/// <summary>
	/// Finishes the fight in one of three ways: a fight with no troops, mercenaries or god powers
	/// used and 0% damage is abandoned; a replay ends or, for the opening battle, logs out;
	/// otherwise the live fight ends with troop reporting and replay saving. Each path stops all AI
	/// first.
	/// </summary>
	public void EndCombat()
	{
		StopAllAI();

		// Nothing was spent and nothing destroyed, so the fight is quit instead of finished: the
		// server is told to quit (PvP or event, not practice), the UI goes back, and no replay
		// data is saved.
		if ( m_SentTroopsCount == 0 && m_SentMercenaryCount == 0 && m_UsedGodPowerCount == 0 &&
			 m_CombatData.gotedPercent == 0 &&
			 m_CombatData.state != ENUM_CombatState.ENUM_CombatState_OpenningBattle )
		{
			if (m_IsGodPowerCasting)
				GUIHUDFight.instance.CancelGodPowerCast((ENUM_GodPowerID)m_GodPowerCasting, 0f);
			GUIHUDFight.instance.CancelInvoke();

			if ( m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Pvp ||
				 m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Event )
			{
				if ( m_CombatData.mode != ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice )
					JsonSlot_Combat.QuitCombat( m_CombatData.combatMode );
			}


			// 練習和復仇要特別處理
			if (m_CombatData.mode == ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Revenge ||
				m_CombatData.mode == ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice )
				GUIHUDFight.instance.BackToMainState();
			else
				GUIHUDFight.instance.OpenPVPPVEMenu();

			// ExitCombat nulls m_CombatData, which is why the replay and live branches below are
			// skipped by the early return.
			ExitCombat();
			
			m_OffenseTroopsGameObject.Clear();
			m_OffenseTroopsGameObject = null;
			return;
		}

		if (m_IsReplayMode)
		{
			// The opening battle restores normal speed, sends its completion analytics only the
			// first time, marks itself played, and logs out into the story. It returns before the
			// offense object map is cleared.
			if (m_CombatData.state == ENUM_CombatState.ENUM_CombatState_OpenningBattle)
			{
				Time.timeScale = 1.0f;	// 播放時調快，離開時要恢復原速

				ExitCombat();

				// 判斷是否統計值嚴播放過，如果播放過就不追蹤
				if (Project2App.GetGameSystemData().IsOpenningBattlePlayed == false)
				{
					Dictionary<string, object> map = new Dictionary<string, object>();
					map.Add("None", 0);
					Project2App.instance.m_TalkingDataManager.OnEvent("OpenBattleCompleted", map);
                    if (Project2App.instance.GameVersion != GaaSCommon.GAME_VERSION.ENUM_GAME_VERSION_TEST)
					FB.AppEvents.LogEvent("OpenBattleCompleted"); // 追蹤開場戰鬥播放結束
				}

				// 設定：開場戰鬥 - 播放結束
				Project2App.GetGameSystemData().IsOpenningBattlePlayed = true;

				// 直接登出，進入新手劇情
				Project2App.instance.GameLogOut(true);
				return;
			}
			else
			{
				GUIHUDFight.instance.BeforeEndReplay();
				NotifyServerSendTroops();
				if (m_CombatData.state != ENUM_CombatState.ENUM_CombatState_OpenningBattle)
					m_CombatData.state = ENUM_CombatState.ENUM_CombatState_End;
			}
		}
		else
		{
			if (m_IsGodPowerCasting)
				GUIHUDFight.instance.CancelGodPowerCast((ENUM_GodPowerID)m_GodPowerCasting, 0f);

			// A live fight still in BattleConfirm never began, so it just closes the fight UI
			// (quitting with the server for non-practice PvP and event fights). Otherwise queued
			// troops are reported and the state moves to End.
			switch (m_CombatData.combatMode)
			{
				case ENUM_CombatSysType.ENUM_CombatSys_Pve:
					if (m_CombatData.state == ENUM_CombatState.ENUM_CombatState_BattleConfirm)
					{
						GUIHUDFight.instance.CloseInCombatUI();
						GUIHUDFight.instance.EndCombat();
					}
					else
					{
						GUIHUDFight.instance.BeforeEndCombat();
						NotifyServerSendTroops();
						m_CombatData.state = ENUM_CombatState.ENUM_CombatState_End;
					}
					break;
				case ENUM_CombatSysType.ENUM_CombatSys_Pvp:
				case ENUM_CombatSysType.ENUM_CombatSys_Event:
					if (m_CombatData.state == ENUM_CombatState.ENUM_CombatState_BattleConfirm)
					{
						if ( m_CombatData.mode != ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice )
							JsonSlot_Combat.QuitCombat( m_CombatData.combatMode );

						GUIHUDFight.instance.CloseInCombatUI();
						GUIHUDFight.instance.EndCombat();
					}
					else
					{
						NotifyServerSendTroops();
						m_CombatData.state = ENUM_CombatState.ENUM_CombatState_End;
						GUIHUDFight.instance.BeforeEndCombat();
					}
					break;
			}

			if (!m_IsReplayMode)
			{
				ReplayKeyData replayKeyData = new ReplayKeyData();
				replayKeyData.time = Time.time - m_CombatData.combatStartTime;
				replayKeyData.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_EndCombat;
				m_ReplayKeyData.Add(replayKeyData);
			}

			// The replay snapshot is taken after the EndCombat key is appended, so the saved
			// timeline includes it.
			SaveReplayData();
		}

		m_OffenseTroopsGameObject.Clear();
		m_OffenseTroopsGameObject = null;
	}

	/// <summary>
	/// Stops every troop AI and removes the attacker and defender AI components, then removes tower
	/// AI and stops trap AI. The tower and trap parts rely on OnMapCreated having added those
	/// components.
	/// </summary>
	public void StopAllAI()
	{
		for (int i = 0; i < m_OffenseTroops.Count; i++)
		{
			if (m_OffenseTroops[i].gameObject != null)
			{
				AITroops ai = m_OffenseTroops[i].gameObject.GetComponent<AITroops>();
				if (ai != null)
					ai.Stop();
				AIOffenseTroops offense = m_OffenseTroops[i].gameObject.GetComponent<AIOffenseTroops>();
				if (offense != null)
					Object.Destroy(offense);
			}
		}

		for (int i = 0; i < m_DefenseTroops.Count; i++)
		{
			if (m_DefenseTroops[i].gameObject != null)
			{
				AITroops ai = m_DefenseTroops[i].gameObject.GetComponent<AITroops>();
				if (ai != null)
					ai.Stop();
				AIDefenseTroops defense = m_DefenseTroops[i].gameObject.GetComponent<AIDefenseTroops>();
				if (defense)
					Object.Destroy(defense);
			}
		} 

		foreach(KeyValuePair<int /* GUID */, S_BuildingData> buildingData in m_DefenseSideRoleData.buildingData)
		{
			S_Unit_Tmp buildingTmp = GameDataDB.UnitDB.GetData(buildingData.Value.tmpID);
			Building building = null;
			if (buildingTmp.Type == ENUM_UnitType.ENUM_UnitType_Tower ||
			   (buildingTmp.Type == ENUM_UnitType.ENUM_UnitType_Castle && buildingTmp.Attr.Attack > 0))
			{
				if (buildingData.Value.state == ENUM_BuildingState.ENUM_BuildingState_Normal)
				{
					building = Project2App.instance.mapManager.FindBuilding(buildingData.Value.guid);
					Object.Destroy(building.gameObject.GetComponent("AIDefenseTower"));
				}
			}
		}

		foreach (KeyValuePair<int /* GUID */, S_TrapData> trapData in m_DefenseSideRoleData.trapData)
		{
			if (trapData.Value.roadGUID != -1) // -1表示尚未放上去，只儲存在倉庫中
			{
				Trap trap = Project2App.instance.mapManager.FindTrap(trapData.Value.guid);
				S_Trap_Tmp trapTmp = GameDataDB.TrapDB.GetData(trapData.Value.tmpID);
				switch (trapTmp.TrapType)
				{
					case ENUM_TrapType.ENUM_TrapType_Normal:
						trap.gameObject.GetComponent<AIPunctureTrap>().Stop();
						break;
					case ENUM_TrapType.ENUM_TrapType_Polymorph:
						trap.gameObject.GetComponent<AIPolymorphTrap>().Stop();
						break;
					case ENUM_TrapType.ENUM_TrapType_Banana:
						trap.gameObject.GetComponent<AIBananaTrap>().Stop();
						break;
				}
			}
		}
	}

	/// <summary>
	/// Reports the result for the mode. PvE with at least one star claims rewards; PvE with none
	/// logs a failed mission. PvP and event send full finish statistics and update win quests, and
	/// all modes then update god power quests.
	/// </summary>
	public void NotifyServerEndCombat()
	{
		switch (m_CombatData.combatMode)
		{
			case ENUM_CombatSysType.ENUM_CombatSys_Pve:
				if(m_CombatData.starCounter > 0)
				{
					JsonSlot_Pve.GetPveGameBonus( m_CombatData.pveGuid, m_CombatData.starCounter,
				                                 	m_CombatData.gotedGold, m_CombatData.gotedSP,
				                                 	m_GotedAttackBonus.type1, m_GotedAttackBonus.type2, m_GotedAttackBonus.type3);
				}
				else
				{
					// The series is the level GUID divided by 10, so level 23 reads hardLv[2]; the
					// analytics key is the GUID and that hard level joined by an underscore.
					int pveSeries = m_PVETemplete.GUID / 10;
					int hardLVGot = Project2App.instance.roleSystem.GetRoleData().pveData.hardLv[pveSeries];
					// 關卡挑戰失敗
					Project2App.instance.m_TalkingDataManager.OnMissionFailed( m_PVETemplete.GUID.ToString() + "_" + hardLVGot.ToString(), "" );

					// GUIScreen
					GUIHUDFight.instance.EndCombat();
				}
					
				break;
			case ENUM_CombatSysType.ENUM_CombatSys_Pvp:
			case ENUM_CombatSysType.ENUM_CombatSys_Event:

				S_FinishCombatData finishCombatData = new S_FinishCombatData();
				finishCombatData.gotGold = m_CombatData.gotedGold;
				finishCombatData.gotSP = m_CombatData.gotedSP;
				finishCombatData.score = m_CombatData.starCounter;
				finishCombatData.damagePercent = m_CombatData.gotedPercent;
				finishCombatData.bCountCan_All = m_BuildingCombatData.Count;
				finishCombatData.bCountCan_Biz = m_CombatData.bizTotal;
				finishCombatData.bCountCan_Def = m_CombatData.defTotal;
				// The "Got" counts are totals minus what is still standing: 20 counted buildings
				// with 5 remaining report 15 destroyed.
				finishCombatData.bCountGot_All = m_BuildingCombatData.Count - m_CombatData.buildingCounter;
				finishCombatData.bCountGot_Biz = m_CombatData.bizTotal - m_CombatData.bizCounter;
				finishCombatData.bCountGot_Def = m_CombatData.defTotal - m_CombatData.defCounter;
				finishCombatData.troopCost = m_SentTroopsCount;
				finishCombatData.gmCost = m_SentMercenaryCount;
				finishCombatData.gpCost = m_UsedGodPowerCount;
				finishCombatData.imCost = GUIHUDFight.instance.ItemMallPointUsed;
				finishCombatData.tacticalCostA = m_TargetingTacticalUseCount;
				finishCombatData.tacticalCostB = m_AdvanceTacticalUseCount;
				
				if( m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Pvp )
					JsonSlot_Combat.FinishCombat( finishCombatData );
				else if( m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Event )
					JsonSlot_Event.FinishEventGame( finishCombatData );
				
				if (m_CombatData.starCounter > 0)
				{
					// Remaining time, rounded: a 180 second limit and a 132.4 second timer give
					// 47.6, reported as 48.
					int second = (int)System.Math.Round((m_CombatMaxTime - m_CombatData.combatTimer));
					Project2App.instance.roleSystem.ChkUpdate(ENUM_QuestFinishType.ENUM_QFType_PvpWinLast, second, 0);	//"在戰鬥場景，剩餘時間 (PVP時間最後獲勝) (未判定條件內容-切換祖先)(未判定條件內容-TMP ID)";
					Project2App.instance.roleSystem.ChkUpdate(ENUM_QuestFinishType.ENUM_QFType_PvpWinFast, second, 0);	//"在戰鬥場景，剩餘時間 (PVP時間最後獲勝) (未判定條件內容-切換祖先)(未判定條件內容-TMP ID)";
					
					for (int i = 0; i < m_SentTroops.Count; i++)
					{
						S_CitizenData citizenData = m_OffenseSideRoleData.citizenData[m_SentTroops[i].guid];
						// Template ids are reduced to a multiple of 10 before the quest check, so
						// 1234 becomes 1230.
						int citizenTmpID = citizenData.tmpID / 10 * 10;
						Project2App.instance.roleSystem.ChkUpdate(ENUM_QuestFinishType.ENUM_QFType_PvpSpecCitizen, citizenTmpID, 0);
					}
				}
				break;
		}

		// 神力使用總合
		for (int i = 0; i < m_UsedGodPower.Count; i++)
		{
			// The quest parameter is guid / 10 - 1. If the GUID has the (id + 1) * 10 + level form
			// passed to Init in StartCastGodPower, for example 33, this gives 2, the god power id.
			Project2App.instance.roleSystem.ChkUpdate(ENUM_QuestFinishType.ENUM_QFType_UseGodPower, m_UsedGodPower[i].count, (m_UsedGodPower[i].guid / 10) - 1);
		}

		if (!m_UsePveBarrackFlag)
		{
			for (int i = 0; i < m_OffenseTroops.Count; i++)
			{
				Project2App.instance.roleSystem.GetRoleData().SetCitizenAttr(m_OffenseTroops[i].guid, false);
			}
		}
	}

	/// <summary>
	/// Ends the fight once elapsed time reaches the limit. The null check covers calls after
	/// ExitCombat has cleared the data.
	/// </summary>
	public void UpdateCombatTimer()
	{
		if (m_CombatData == null)
			return;
		
		m_CombatData.combatTimer = Time.time - m_CombatData.combatStartTime;
		if (m_CombatData.combatTimer >= m_CombatMaxTime)
		{
			// 戰鬥時間結束。
			EndCombat();
		}
	}

	/// <summary>
	/// Starts the fight automatically 60 seconds after the confirm phase began. Nothing here stops
	/// it from calling BeginCombat again on later calls, so it should only be called while the
	/// state is BattleConfirm.
	/// </summary>
	public void UpdateBattleConfirmTimer()
	{
		m_CombatData.battleConfirmTimer = Time.time - m_CombatData.battleConfirmStartTime;
		if (m_CombatData.battleConfirmTimer >= 60f)
		{
			BeginCombat();
		}
	}
	#endregion

	#region 測試
	/// <summary>
	/// Logs each defender building; the first missing template ends the listing.
	/// </summary>
	public void ShowBuildingData()
	{
		Debug.Log("防守方建築物資料:");
		foreach (KeyValuePair<int, S_BuildingData> buildingData in m_DefenseSideRoleData.buildingData)
		{
			S_Unit_Tmp templete = GameDataDB.UnitDB.GetData(buildingData.Value.tmpID);
			if (templete == null)
				return;
			Debug.Log("GUID:" + buildingData.Value.guid + " Name:" + templete.Name_EN + " x:" +buildingData.Value.x + " y:" + buildingData.Value.y);
		} 
	}
	#endregion

	/// <summary>
	/// Removes the temporary mercenary citizens (keys of 1000 and up) from the attacker and drops
	/// all per-fight references. The GUIDs are collected first because a Dictionary cannot be
	/// changed while it is being enumerated. Troop lists and prefabs are released separately by
	/// ReleaseAllCitizenPrefab.
	/// </summary>
	public void ExitCombat()
	{
		if (m_OffenseSideRoleData != null)
		{
			List<int> removeCitizenGUIDs = new List<int>();
			foreach (KeyValuePair<int/*guid*/, S_CitizenData> citizenData in m_OffenseSideRoleData.citizenData)
			{
				if (citizenData.Key >= 1000)
					removeCitizenGUIDs.Add(citizenData.Value.guid);
			}
			for (int i = 0; i < removeCitizenGUIDs.Count; i++)
			{
				m_OffenseSideRoleData.citizenData.Remove(removeCitizenGUIDs[i]);
				m_OffenseSideRoleData.tempCitizenData.Remove(removeCitizenGUIDs[i]);
			}
		}
		
		m_CombatData = null;
		m_DefenseSideRoleData = null;
		if (m_BuildingCombatData != null)
			m_BuildingCombatData.Clear();
		m_BuildingCombatData = null;
		m_OffenseSideRoleData = null;
		m_UsePveBarrackFlag = false;
		m_RivalLastLogoutTime = 0;
		m_NeedReload = false;
	}

	#region 載入
	public void PrepareCombatScene()
	{
		Project2App.instance.TransferToCombatScene();
	}
	/// <summary>
	/// Requests character prefabs for every citizen the fight can show, and the loaded results come
	/// back through PreCreateCitizenAfterPreload. With switchToPrepare false a new dictionary is
	/// started and bunker defenders are included. With true the existing dictionary is kept and
	/// defenders are skipped, as they were loaded for the preview.
	/// </summary>
	public void PreLoadAllCitizen(bool switchToPrepare)
	{
		if (!switchToPrepare)
			m_PreLoadedCitizenPrefab = new Dictionary<string, GameObject>();

		//漏消到的應該可以被抓取到。
		//漏殺到的也要預載，是真死不是假死的漏殺
		if (m_IsReplayMode)
		{
			foreach (KeyValuePair<int, S_CitizenData> citizenData in m_OffenseSideRoleData.citizenData)
			{
				S_Citizen_Tmp citizenTmp = GameDataDB.CitizenDB.GetData(citizenData.Value.tmpID);
				if (citizenTmp == null)
					return;
				Project2App.instance.PreLoadCharacter("A_" + citizenTmp.ResID, PreCreateCitizenAfterPreload);
			}
		}
		else
		{
			if (!m_UsePveBarrackFlag)
			{
				// The barrack has 16 slots; a negative GUID marks an empty slot. A missing citizen
				// or template returns and skips every later request.
				for (int i = 0; i < 16; i++)
				{
					if (m_OffenseSideRoleData.barrackData.citizenGUID[i] >= 0)
					{
						S_CitizenData citizenData = m_OffenseSideRoleData.citizenData[m_OffenseSideRoleData.barrackData.citizenGUID[i]];
						if (citizenData == null)
							return;
						S_Citizen_Tmp citizenTmp = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
						if (citizenTmp == null)
							return;
						Project2App.instance.PreLoadCharacter("A_" + citizenTmp.ResID, PreCreateCitizenAfterPreload);
					}
				}
				if (!m_IsReplayMode)
				{
					if( m_OffenseSideRoleData.mercenaryIn.Count > 0)
					foreach (KeyValuePair<int, S_MercenaryIn> citizenData in m_OffenseSideRoleData.mercenaryIn)
					{
						S_Citizen_Tmp citizenTmp = GameDataDB.CitizenDB.GetData(citizenData.Value.tmpID);
						if (citizenTmp == null)
							return;
						Project2App.instance.PreLoadCharacter("A_" + citizenTmp.ResID, PreCreateCitizenAfterPreload);
					}
				}
			}
			else
			{
				// With the PvE barrack flag the troops come from the defender role data's barrack,
				// matching what SendTroops and PreCreateOffenseSideCitizen read.
				for (int i = 0; i < 16; i++)
				{
					if (m_DefenseSideRoleData.barrackData.citizenGUID[i] >= 0)
					{
						S_CitizenData citizenData = m_DefenseSideRoleData.citizenData[m_DefenseSideRoleData.barrackData.citizenGUID[i]];
						if (citizenData == null)
							return;
						S_Citizen_Tmp citizenTmp = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
						if (citizenTmp == null)
							return;
						Project2App.instance.PreLoadCharacter("A_" + citizenTmp.ResID, PreCreateCitizenAfterPreload);
					}
				}
			}
		}

		if (!switchToPrepare)
		{
			//碉堡內防守的小人
			foreach (KeyValuePair<int/*GUID*/, S_BuildingData> buildingData in m_DefenseSideRoleData.buildingData)
			{
				S_Unit_Tmp templete = GameDataDB.UnitDB.GetData(buildingData.Value.tmpID);
				if (templete.Type == ENUM_UnitType.ENUM_UnitType_Bunker)
				{
					if (buildingData.Value.state == ENUM_BuildingState.ENUM_BuildingState_Normal)
					{
						for (int i = 0; i < 3; i++)
						{
							if (buildingData.Value.bunker.citizenGUID[i] != -1 && buildingData.Value.bunker.defPosIndex[i] != -1)
							{
								S_CitizenData citizenData = m_DefenseSideRoleData.citizenData[buildingData.Value.bunker.citizenGUID[i]];
								if (citizenData == null)
									return;
								S_Citizen_Tmp citizenTmp = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
								if (citizenTmp == null)
									return;
								Project2App.instance.PreLoadCharacter("A_" + citizenTmp.ResID, PreCreateCitizenAfterPreload);
							}
						}
					}
				}
			}
		}
	}

	// 載入完成時
	private void PreCreateCitizenAfterPreload(string characterResourceName, GameObject characterResource, int guid, int param)
	{
		if (characterResource == null)
		{
			Debug.LogError("角色資源載入錯誤: " + characterResourceName);
			return;
		}

		if (!m_PreLoadedCitizenPrefab.ContainsKey(characterResourceName))
			m_PreLoadedCitizenPrefab.Add(characterResourceName, characterResource);
	}

	#endregion

	#region 存取
	public S_CombatData GetCombatData()
	{
		return m_CombatData;
	}

	/// <summary>
	/// Returns null for buildings without a combat entry, such as those not connected to a road in
	/// PvE. GetRoadCombatData below has no such check and throws for an unknown road.
	/// </summary>
	public S_BuildingCombatData GetBuildingCombatData(int iGUID)
	{
		if (!m_BuildingCombatData.ContainsKey(iGUID))
			return null;
		return m_BuildingCombatData[iGUID];
	}

	public S_RoadCombatData GetRoadCombatData(int iGUID)
	{
		return m_RoadCombatData[iGUID];
	}

	public List<OffenseTroops> GetOffenseTroops()
	{
		return m_OffenseTroops;
	}

	public List<OffenseTroops> GetWaitLineTroops()
	{
		return m_WaitLineTroops;
	}

	public List<DefenseTroops> GetDefenseTroops()
	{
		return m_DefenseTroops;
	}

	/// <summary>
	/// Queues one attacker. A citizen costs 3 energy points, floored at 0, and is counted as sent.
	/// A mercenary (GUID 1000 and up) is free here and is counted when SendTroops releases it.
	/// Either way the GUID waits for NotifyServerSendTroops.
	/// </summary>
	public void AddTroopsToWaitLine( int citizenGUID, bool showEnergyPoint )
	{
		if (m_WaitLineTroops == null)
			return;

		OffenseTroops offenseTroops = new OffenseTroops();
		offenseTroops.guid = citizenGUID;
		if (offenseTroops.guid >= 1000)
			offenseTroops.isMercenary = true;
		offenseTroops.buffTmpID = -1;
		offenseTroops.buffEndTime = 0f;
		m_WaitLineTroops.Add(offenseTroops);

		if (!offenseTroops.isMercenary)
		{
			int oldEP = EnergyPoint;
			m_EnergyPoint -= 3;
			if (m_EnergyPoint < 0)
				m_EnergyPoint = 0;

			if (showEnergyPoint)
				GUIHUDFight.instance.UpdateEnergyPoint(oldEP / 3, EnergyPoint / 3);

			m_SentTroopsCount++;
		}

		m_SentTroopsGUIDs.Add(citizenGUID);	
	}

	/// <summary>
	/// Releases the head of the wait line: records a replay key, activates its pre-created object,
	/// attaches or resets its attack AI, and places it at the portal's put point. The wait line is
	/// first in, first out.
	/// </summary>
	public void SendTroops(float deltaTime)
	{
		if (m_WaitLineTroops.Count == 0)
			return;

		#region 傳送居民或傭兵出場 Orginal
		//傳送居民
		OffenseTroops tempTroops = m_WaitLineTroops[0];
		
		S_CitizenData tempCitizenData = null;
		// The citizen record comes from the same side PreCreateOffenseSideCitizen used, chosen by
		// the PvE barrack flag.
		if (!m_UsePveBarrackFlag)
			tempCitizenData = m_OffenseSideRoleData.citizenData[tempTroops.guid];
		else
			tempCitizenData = m_DefenseSideRoleData.citizenData[tempTroops.guid];

		if (tempCitizenData == null)
			return;
		S_Citizen_Tmp tempCitizenTmp = GameDataDB.CitizenDB.GetData(tempCitizenData.tmpID);
		if (tempCitizenTmp == null)
			return;

		if (!m_IsReplayMode)
		{
			ReplayKeyData replayKeyData = new ReplayKeyData();
			replayKeyData.time = Time.time - m_CombatData.combatStartTime;
			replayKeyData.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_SendTroops; //傳送部隊
            replayKeyData.guid = tempTroops.guid;
			m_ReplayKeyData.Add(replayKeyData);
		}

		//已預先載入
		tempTroops.gameObject = m_OffenseTroopsGameObject[tempTroops.guid];
		tempTroops.gameObject.SetActive(true);
		tempTroops.gameObject.renderer.enabled = true;
        
		AIOffenseTroops offense = tempTroops.gameObject.GetComponent<AIOffenseTroops>();
		// A troop sent before keeps its AI component, which is reset instead of added again.
		// deltaTime is stored on the AI as its correction time.
		if (offense == null)
		{
			tempTroops.gameObject.AddComponent("AIOffenseTroops");
			tempTroops.ai = tempTroops.gameObject.GetComponent<AIOffenseTroops>();
			tempTroops.gameObject.GetComponent<AIOffenseTroops>().Init(tempCitizenData.guid, tempTroops, m_TroopsOffsetCounter);
		}
		else
		{
			tempTroops.gameObject.GetComponent<AIOffenseTroops>().Reset(tempTroops, m_TroopsOffsetCounter);
			tempTroops.ai = offense;
		}
		tempTroops.ai.m_CorrectionTime = deltaTime;
		m_TroopsOffsetCounter++;
		offense = tempTroops.gameObject.GetComponent<AIOffenseTroops>();

		offense.InitPosition((int)m_Portal.putPoint.x, (int)m_Portal.putPoint.y);
		tempTroops.gameObject.GetComponent<tk2dSpriteAnimator>().Play("Run-UR");
		tempTroops.gameObject.GetComponent<tk2dSprite>().FlipX = true;
		m_OffenseTroops.Add(tempTroops);
		m_WaitLineTroops.RemoveAt(0);

		// 如果是傭兵，也要消耗
		if (tempTroops.isMercenary)
		{
			// In live non-practice PvE a mercenary is reported and removed from the hire list as
			// soon as it appears. PvP and event report them in batch through
			// NotifyServerSendTroops.
			if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Pve && !m_IsReplayMode && m_CombatData.mode != ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice)
			{
				JsonSlot_Combat.UseGuildMercenary(ENUM_CombatSysType.ENUM_CombatSys_Pve, tempTroops.guid - 1000 );
				Project2App.instance.roleSystem.GetRoleData().mercenaryIn.Remove(tempTroops.guid - 1000);
			}

			m_SentMercenaryCount++;
		}

		//效果
		GameObject sendTroopsEffectObj = Object.Instantiate(m_SendTroopsEffectPrefab) as GameObject;
		sendTroopsEffectObj.transform.position = new Vector3(tempTroops.ai.APFeet.position.x, tempTroops.ai.APFeet.position.y, tempTroops.ai.APFeet.position.z);
		// The arrival effect is created at the troop's feet and destroyed after 3 seconds.
		Object.Destroy(sendTroopsEffectObj, 3.0f);

		// The voice sound is chosen by the template's sex type, and types other than male or
		// female use the male sound.
		if(tempCitizenTmp.SexType == ENUM_SexType.ENUM_SexType_Male) {
			Project2App.PlaySoundEffectOneShotByGUID( 20203 );
		}
		else if(tempCitizenTmp.SexType == ENUM_SexType.ENUM_SexType_Female) {
			Project2App.PlaySoundEffectOneShotByGUID( 20204 );
		}
		else { // NN
			Project2App.PlaySoundEffectOneShotByGUID( 20203 );
		}
		#endregion
	}

	/// <summary>
	/// Flushes the queued GUIDs. Each one is merged into m_SentTroops: a queue of [5, 7, 5] with
	/// existing {5: 1} gives {5: 3, 7: 1}. Only live non-practice PvP and event fights send
	/// DispatchArmy and drop the dispatched mercenaries from the hire list; the queue is cleared in
	/// every case.
	/// </summary>
	public void NotifyServerSendTroops()
	{
		if (m_SentTroopsGUIDs.Count > 0)
		{
			int[] guids = new int[m_SentTroopsGUIDs.Count];
			for (int i = 0; i < m_SentTroopsGUIDs.Count; i++)
			{
				guids[i] = m_SentTroopsGUIDs[i];
				bool isFind = false;
				for (int j = 0; j < m_SentTroops.Count;j++ )
				{
					if (m_SentTroops[j].guid == m_SentTroopsGUIDs[i])
					{
						isFind = true;
						m_SentTroops[j].times++;
						break;
					}
				}
				if (!isFind)
				{
					SentTroops tempSentTroops = new SentTroops();
					tempSentTroops.guid = m_SentTroopsGUIDs[i];
					tempSentTroops.times = 1;
					m_SentTroops.Add( tempSentTroops );
				}
			}
			if (!m_IsReplayMode)
			{
				if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Pvp ||
					m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Event)
				{
					if ( m_CombatData.mode != ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice )
					{
						JsonSlot_Combat.DispatchArmy(m_CombatData.combatMode, guids);
					
						// 傭兵需要自己清掉已派出的
						for (int i = 0; i < guids.Length; i ++)
						{
							if (guids[i]>=1000)
								Project2App.instance.roleSystem.GetRoleData().mercenaryIn.Remove(guids[i] - 1000);
						}
					}					
				}
			}
			m_SentTroopsGUIDs.Clear();
		}
	}

	/// <summary>
	/// Removes only the first troop with this GUID.
	/// </summary>
	public void RemoveOffenseTroopsByGUID(int guid)
	{
		for (int i = 0; i < m_OffenseTroops.Count; i++)
		{
			if (m_OffenseTroops[i].guid == guid)
			{
				m_OffenseTroops.Remove(m_OffenseTroops[i]);
				return;
			}
		}
	}

	public OffenseTroops FindOffenseTroops(int GUID)
	{
		for (int i = 0; i < m_OffenseTroops.Count; i++)
		{
			if (m_OffenseTroops[i].guid == GUID)
			{
				return m_OffenseTroops[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Linear search over troops on the field; returns null when absent, and troops still in the
	/// wait line are not searched.
	/// </summary>
	public AIOffenseTroops FindOffenseTroopsAI(int GUID)
	{
		for (int i = 0; i < m_OffenseTroops.Count; i++)
		{
			if (m_OffenseTroops[i].guid == GUID)
			{
				return m_OffenseTroops[i].gameObject.GetComponent<AIOffenseTroops>();
			}
		}

		return null;
	}

	/// <summary>
	/// Handles one counted building falling. It is ignored outside the battling, replaying and
	/// opening states. It reports attackers to the server, frees the building's BFS cells,
	/// redirects troops that targeted it, and updates bonus, counters, damage percent and stars. It
	/// then either ends the fight or refreshes road protection and the occupied zone.
	/// </summary>
	public void OnBuildingBeDestroy(int guid)
	{
		if (m_CombatData.state != ENUM_CombatState.ENUM_CombatState_Battling &&
			m_CombatData.state != ENUM_CombatState.ENUM_CombatState_Replaying &&
			m_CombatData.state != ENUM_CombatState.ENUM_CombatState_OpenningBattle)
			return;
		Building building = Project2App.instance.mapManager.FindBuilding(guid);

		if ( !m_IsReplayMode && m_CombatData.combatMode != ENUM_CombatSysType.ENUM_CombatSys_Pve &&
				m_CombatData.mode != ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice )
		{
			// For live non-PvE, non-practice fights the server gets three parallel arrays built in
			// the dictionary's enumeration order: attacker type, GUID and total damage.
			int countAttacker = building.UnderAtkData.Count;
			ENUM_AttackerType[] attackerType = new ENUM_AttackerType[countAttacker];
			int[] attackerGUID = new int[countAttacker];
			int[] attakerDamage = new int[countAttacker];

			int index = 0;
			foreach (KeyValuePair<int, S_UnderAttackData> underAtkData in building.UnderAtkData)
			{
				attackerType[index] = underAtkData.Value.attackType;
				attackerGUID[index] = underAtkData.Value.guid;
				attakerDamage[index] = underAtkData.Value.totalDmg;
				index++;
			}

			JsonSlot_Combat.DestroyUnit( m_CombatData.combatMode, ENUM_CombatDestroyUnitType.ENUM_CDUnitType_DefBuilding, guid, 
				attackerType, attackerGUID, attakerDamage );
		}

		S_BuildingData buildingData = m_DefenseSideRoleData.buildingData[guid];
		if (buildingData == null)
			return;
		S_BuildingCombatData buildingCombatData = GetBuildingCombatData(guid);
		if (buildingCombatData == null)
			return;
		S_Unit_Tmp templete = GameDataDB.UnitDB.GetData(buildingData.tmpID);
		if (templete == null)
			return;

		// Type 0 marks the footprint as no longer a building target for the BFS search.
		BFSSetTileType(buildingData.tmpID, buildingData.x, buildingData.y, 0);
		
		for (int i = 0; i < m_OffenseTroops.Count; i ++)
		{
			if (m_OffenseTroops[i].gameObject != null)
			{
				if (m_OffenseTroops[i].gameObject.GetComponent<AIOffenseTroops>().m_TargetBuilding == guid)
				{
					m_OffenseTroops[i].gameObject.GetComponent<AIOffenseTroops>().OnBuildingBeDestroy();
				}
			}
		}

		// buildingCounter is decremented further down, so equality with the total holds only for
		// the first building destroyed; that first destruction unlocks the advance tactic button
		// in a live fight.
		if (m_CombatData.buildingCounter == m_BuildingCombatData.Count && !m_IsReplayMode)
		{
			GUIHUDFight.instance.m_AdvanceTacticalButton.button.enabled = true;
			GUIHUDFight.instance.m_AdvanceTacticalButton.disableGraphic.SetActive(false);
			GUIHUDFight.instance.m_AdvanceTacticalButton.buttonIcon.color = new Color(1, 1, 1, 1);
		}

		// 產生額外攻擊獎勵
		if (buildingCombatData.atkBonus != 0 && m_CombatData.state != ENUM_CombatState.ENUM_CombatState_OpenningBattle && !m_IsReplayMode)
		{
			int oldBonusCounter = m_GotedAttackBonus.type1 + m_GotedAttackBonus.type2 + m_GotedAttackBonus.type3;
			if (buildingCombatData.atkBonus == 1)
			{
				m_GotedAttackBonus.type1 ++;
			}
			else if (buildingCombatData.atkBonus == 2)
			{
				m_GotedAttackBonus.type2++;
			}
			else if (buildingCombatData.atkBonus == 3)
			{
				m_GotedAttackBonus.type3++;
			}
			GUIHUDFight.instance.PlayTreasureBoxAnimation(guid);
		}

		// A building can lower both the business and the defence counters, since the two type
		// checks are independent.
		m_CombatData.buildingCounter--;
		if (C_RoleDataEx.IsBizBuildingUnit(templete.Type))
		{
			m_CombatData.bizCounter--;
		}
		if (C_RoleDataEx.IsDefBuildingUnit(templete.Type))
		{
			m_CombatData.defCounter--;
		}
		if (guid == 0)
		{
			m_CastleBeDestroy = true;
		}
		
		switch(m_CombatData.combatMode)
		{
			case ENUM_CombatSysType.ENUM_CombatSys_Pve:
				CalculateDP_Normal();
				break;
			case ENUM_CombatSysType.ENUM_CombatSys_Pvp:
				CalculateDP_Normal();
				break;
			case ENUM_CombatSysType.ENUM_CombatSys_Event:
				// Event fights score by their finish condition: 0 all buildings, 1 castle only, 2
				// business buildings, 3 defence buildings. Other values leave the percent
				// unchanged.
				switch(m_EventTemplete.FinishCond)
				{
					case 0:
						CalculateDP_Normal();
						break;
					case 1:
						CalculateDP_Castle();
						break;
					case 2:
						CalculateDP_Biz();
						break;
					case 3:
						CalculateDP_Def();
						break;
				}
				break;
		}

		if (m_IsReplayMode)
			GUIHUDFight.instance.m_ReplayGotedPercentText.text = m_CombatData.gotedPercent.ToString() + "%";
		else
			GUIHUDFight.instance.m_GotedPercentText.text = m_CombatData.gotedPercent.ToString() + "%";

		// Each threshold awards its star once. A jump from 40% to 80% in a single destruction
		// passes both checks and gives two stars.
		if (!m_CombatData.percentChecker50)
		{
			if (m_CombatData.gotedPercent >= 50)
			{
				m_CombatData.percentChecker50 = true;
				m_CombatData.starCounter += 1;
				GUIHUDFight.instance.UpdateStar();
			}
		}
		if (!m_CombatData.percentChecker75)
		{
			if (m_CombatData.gotedPercent >= 75)
			{
				m_CombatData.percentChecker75 = true;
				m_CombatData.starCounter += 1;
				GUIHUDFight.instance.UpdateStar();
			}
		}

		// Clearing every counted building or reaching 100% forces three stars. The opening battle
		// only stops the AI, while other fights end through EndCombat.
		if (m_CombatData.buildingCounter <= 0 || m_CombatData.gotedPercent >= 100)
		{
			m_CombatData.starCounter = 3;
			GUIHUDFight.instance.UpdateStar();

			if (m_CombatData.state == ENUM_CombatState.ENUM_CombatState_OpenningBattle)
				StopAllAI();
			else
				EndCombat();
		}
		else
		{
			building.BeginShowEnergyAnimation();
			// The destroyed building no longer protects its neighbouring roads, and the BFS
			// occupied zone is recomputed and shown.
			SetRoadProtect(buildingData.x, buildingData.y, templete.SpaceX, templete.SpaceY, -1);

			m_pBFS.OccupyZoneUpdate();
			ShowOccupyZone();
		}

		// 清理完左上角建築時，顯示教學
		if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Pve && m_PVETemplete.GUID == 2 && guid == 3 ) {
			if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID( 36 )) {
				GUIHUDFight.instance.StartAdvanceTutorial();
			}
		}
	}

	/// <summary>
	/// The castle alone is worth 25% and the other buildings share 75%. With 11 counted buildings,
	/// the castle down and 4 left, 75 * 6 / 10 = 45, plus 25 gives 70. With the castle standing and
	/// 5 left (4 others), 75 * 6 / 10 = 45.
	/// </summary>
	private void CalculateDP_Normal()
	{
		if (m_CastleBeDestroy)
		{
			if (m_BuildingCombatData.Count <= 1)
			{
				m_CombatData.gotedPercent = 100;
			}
			else
			{
				m_CombatData.gotedPercent = 75 * (m_BuildingCombatData.Count - 1 - m_CombatData.buildingCounter) / (m_BuildingCombatData.Count - 1);
				m_CombatData.gotedPercent += 25;
			}
		}
		else
		{
			m_CombatData.gotedPercent = 75 * (m_BuildingCombatData.Count - 1 - (m_CombatData.buildingCounter - 1)) / (m_BuildingCombatData.Count - 1);
		}
	}

	/// <summary>
	/// All or nothing: 100% once the castle is down, otherwise 0%.
	/// </summary>
	private void CalculateDP_Castle()
	{
		if (m_CastleBeDestroy)
		{
			m_CombatData.gotedPercent = 100;
		}
		else
		{
			m_CombatData.gotedPercent = 0;
		}
	}

	/// <summary>
	/// Share of business buildings destroyed, truncated: 4 total with 1 left gives 75. With no
	/// business buildings the percent is left as it was.
	/// </summary>
	private void CalculateDP_Biz()
	{
		if (m_CombatData.bizTotal <= 0)
			return;
		m_CombatData.gotedPercent = 100 * (m_CombatData.bizTotal - m_CombatData.bizCounter) / m_CombatData.bizTotal;
	}

	private void CalculateDP_Def()
	{
		if (m_CombatData.defTotal <= 0)
			return;
		m_CombatData.gotedPercent = 100 * (m_CombatData.defTotal - m_CombatData.defCounter) / m_CombatData.defTotal;
	}

	/// <summary>
	/// Marks the BFS advance cells as occupied one after another, 0.1 seconds apart, in the
	/// dictionary's enumeration order.
	/// </summary>
	public void ShowOccupyZone()
	{
		int index = 0;
		Dictionary<int, int> advanceList = m_pBFS.GetAdvanceList();
		foreach(KeyValuePair<int, int> Pair in advanceList)
		{
			Project2App.instance.mapManager.GetTile((uint)Pair.Key).DelaySetRoadOccupied((float)index * 0.1f);
			index++;
		}
	}

	/// <summary>
	/// An addition that would leave the range 0 to resGold is dropped whole rather than clamped:
	/// with resGold 100 and 90 taken, adding 20 leaves 90.
	/// </summary>
	public void AddGotedGold(int value)
	{
		int temp = m_CombatData.gotedGold + value;
		if (temp < 0 || temp > m_CombatData.resGold)
			return;
		m_CombatData.gotedGold = temp;
	}

	public void AddGotedSP(int value)
	{
		int temp = m_CombatData.gotedSP + value;
		if (temp < 0 || temp > m_CombatData.resSP)
			return;
		m_CombatData.gotedSP = temp;
	}
	#endregion

	#region 戰鬥點數
	/// <summary>
	/// Adds one energy point, capped at 99. The bar shows progress toward the next charge of 3: 7
	/// points show 1/3 and 9 points show full. A full bar adds a HUD charge and schedules a reset,
	/// unless the cap was hit.
	/// </summary>
	public void AddOneEnergyPoint(bool first, int oldValue)
	{
		bool addEnergyBar = true;
		m_EnergyPoint++;
		if (m_EnergyPoint > 99)
		{
			m_EnergyPoint = 99;
			addEnergyBar = false;
		}
		int tempPoint = EnergyPoint % 3;
		if (tempPoint == 0)
			tempPoint = 3;
		float value = (float)tempPoint / 3f;
		GUIHUDFight.instance.m_EnergyBar.Value = value;
		GUIHUDFight.instance.ShowEnergySlotEffect(tempPoint);
		if (value == 1f && addEnergyBar)
		{
			GUIHUDFight.instance.AddEnergyPoint();
			GUIHUDFight.instance.InvokeResetEnergyBarValue();
		}
	}
	#endregion

	#region 其他功能
	/// <summary>
	/// PvE fights, and castles at level 1 or below, cost nothing. Otherwise the cost is 80 * game
	/// level + 50 * castle level squared: game level 10 and castle level 3 give 800 + 450 = 1250.
	/// </summary>
	public static int CalPrepareCombatFee(bool isPVE = false)
	{
		if (isPVE)
			return 0;

		int castleLv = Project2App.instance.roleSystem.GetRoleData().GetCastleLv();
		if (castleLv <= 1)
			return 0;

		int cost = 80 * Project2App.instance.roleSystem.GetRoleData().baseRoleData.gameLv + 50 * castleLv * castleLv;
		return cost;
	}

	/// <summary>
	/// Computes rating changes for a win. gap is defender score minus attacker score, and D is
	/// ScoreDiff for the local player's PvP level. Below -D the attacker gets 1. From -D up to D it
	/// gets 1, or 2 for three stars. From D up to 2D it gets the star count. At 2D or more it gets
	/// 1, 3 or 5. The defender loses twice the attacker's gain.
	/// </summary>
	public void CalPvpExp(int score, int damagePercent, int atkOrg, int defOrg, ref int atkGot, ref int defGot)
	{
		// 初始化資料
		atkGot = 0;
		defGot = 0;

		// 檢查資料
		if (damagePercent < 0 || damagePercent > 100 ||
			atkOrg < 0 || defOrg < 0)
			return;

		if (score < 1)
			return;

		S_PvpLv_Tmp pvpLvTmp = GameDataDB.PvpLvDB.GetData(Project2App.instance.roleSystem.GetRoleData().baseRoleData.pvpLv);
		if (pvpLvTmp == null)
			return;

		// Example with D = 100: attacker 1000 and defender 1150 give a gap of 150, in the D to 2D
		// band, so three stars give atkGot 3 and defGot -6. A score above 3 in the last two bands
		// leaves both at 0.
		int scoreGapOrg = defOrg - atkOrg;
		if (scoreGapOrg < -pvpLvTmp.ScoreDiff)
		{
			atkGot = 1;
		}
		else if (scoreGapOrg < pvpLvTmp.ScoreDiff)
		{
			if( score < 3 )
				atkGot = 1;
			else
				atkGot = 2;
		}
		else if (scoreGapOrg < pvpLvTmp.ScoreDiff * 2)
		{
			switch (score)
			{
				case 1:
					atkGot = 1;
					break;
				case 2:
					atkGot = 2;
					break;
				case 3:
					atkGot = 3;
					break;
			}
		}
		else
		{
			switch (score)
			{
				case 1:
					atkGot = 1;
					break;
				case 2:
					atkGot = 3;
					break;
				case 3:
					atkGot = 5;
					break;
			}
		}

		defGot = -atkGot * 2;
	}
	#endregion

	#region 觸發AI重新尋找目標 - 攻防方模型相互遇到情境可以重新配對
	/// <summary>
	/// Living defenders whose current target is this attacker are told to pick a new target, except
	/// assist-type AI.
	/// </summary>
	public void OnOffenseTroopsDead(int guid)
	{
		for (int i = 0; i < m_DefenseTroops.Count; i++)
		{
			if (m_DefenseTroops[i].gameObject != null && m_DefenseTroops[i].ai.m_TempCitizenData.hp > 0)
			{
				AIDefenseTroops defense = m_DefenseTroops[i].gameObject.GetComponent<AIDefenseTroops>();
				if (defense != null && defense.m_TargetTroops != null && defense.m_TargetTroops.m_Side == ENUM_SIDE.ENUM_SIDE_OFFENCE
					&& defense.m_TargetTroops.m_GUID == guid && defense.m_AIType != ENUM_AIType.ENUM_AIType_Assist)
				{
					defense.OnOffenseTroopsDead();
				}
			}
		}
	}

	public DefenseTroops FindDefenseTroops(int GUID)
	{
		for (int i = 0; i < m_DefenseTroops.Count; i++)
		{
			if (m_DefenseTroops[i].guid == GUID)
			{
				return m_DefenseTroops[i];
			}
		}

		return null;
	}

	public AIDefenseTroops FindDefenseTroopsAI(int GUID)
	{
		for (int i = 0; i < m_DefenseTroops.Count; i++)
		{
			if (m_DefenseTroops[i].guid == GUID)
			{
				return m_DefenseTroops[i].gameObject.GetComponent<AIDefenseTroops>();
			}
		}

		return null;
	}

	/// <summary>
	/// Mirror of OnOffenseTroopsDead: living attackers targeting this defender pick a new target.
	/// </summary>
	public void OnDefenseTroopsDead(int guid)
	{
		for (int i = 0; i < m_OffenseTroops.Count; i ++)
		{
			if (m_OffenseTroops[i].gameObject != null && m_OffenseTroops[i].ai.m_TempCitizenData.hp > 0)
			{
				AIOffenseTroops offense = m_OffenseTroops[i].gameObject.GetComponent<AIOffenseTroops>();
				if (offense != null && offense.m_TargetTroops != null && offense.m_TargetTroops.m_Side == ENUM_SIDE.ENUM_SIDE_DEFENSE && offense.m_TargetTroops.m_GUID == guid)
				{
					offense.OnDefenseTroopsDead();
				}
			}
		}
	}
	#endregion

	#region 戰鬥Tile
	/// <summary>
	/// Creates at most one tile object per combat cell and returns false for an existing one. The
	/// renderer is hidden unless debug graphics were on at creation; toggling later does not change
	/// existing tiles.
	/// </summary>
	bool AddCombatTile(int x, int y) 
	{ 
		int Index = GetCombatTileIndex(x, y);
		if (m_CombatTile.ContainsKey(Index))
			return false; // 已存在

		// 初始化
		GameObject TileObj = Object.Instantiate(m_TilePrefab) as GameObject;
		TileObj.transform.parent = m_CombatTileParent.transform;
		TileObj.name = "CombatTile" + Index;
		TileObj.GetComponent<CombatTile>().Init(Index, x, y);
		if (!m_ShowDebugGraphic)
			TileObj.renderer.enabled = false;

		m_CombatTile.Add(Index, TileObj);
		return true;
	}

	public GameObject GetCombatTile(int index)
	{
		if (m_CombatTile.ContainsKey(index))
			return m_CombatTile[index];
		return null;
	}

	public GameObject GetCombatTile(int x, int y)
	{
		var index = GetCombatTileIndex(x, y);
		if (m_CombatTile.ContainsKey(index))
			return m_CombatTile[index];
		return null;
	}

	/// <summary>
	/// Row-major index with the row width taken as MapSizeY * 2. With MapSizeY 64, cell (5, 3)
	/// gives 5 + 128 * 3 = 389, and the "not found" cell (-1, -1) gives -129.
	/// </summary>
	public int GetCombatTileIndex(int x, int y)
	{
		return x + (int)Project2App.instance.mapManager.MapSizeY() * 2 * y;
	}

	/// <summary>
	/// Maps a map tile to the centre of its 2 by 2 combat block: tile 10 becomes 21.
	/// </summary>
	public int GetCombatTileX(int x)
	{
		// <戰鬥格 = 地圖格*2>
		// 把位置移到中間加 +1
		return x * 2 + 1;
	}

	public int GetCombatTileY(int y)
	{
		// <戰鬥格 = 地圖格*2>
		// 把位置移到中間加 +1
		return y * 2 + 1;
	}

	/// <summary>
	/// Inverse of the centring: combat cells 20 and 21 both map back to tile 10.
	/// </summary>
	public int GetTileIndex(int x, int y)
	{
		return (int)Project2App.instance.mapManager.TileIndex((uint)(x / 2), (uint)(y / 2));
	}

	public int GetTileX(int x)
	{
		return x / 2;
	}

	public int GetTileY(int y)
	{
		return y / 2;
	}
	#endregion

	#region 神力
	/// <summary>
	/// Spawns the effect object for god powers 0 to 2 and initialises it with (id + 1) * 10 +
	/// level, so id 1 at level 4 gives 24. In a replay the cast runs at once from the recorded key.
	/// Ids 3 and 4 spawn nothing but still light the UI effects and set the casting flag.
	/// </summary>
	public void StartCastGodPower(int godPowerID, int level, ReplayKeyData replayKeyData)
	{
		switch(godPowerID)
		{
			case 0:
				GameObject  godPower1 = Object.Instantiate(Resources.Load("Prefabs/GodPower/GPFireStone") as GameObject) as GameObject;
				GPFireStone fireStone = godPower1.GetComponent<GPFireStone>();
				fireStone.Init((godPowerID + 1) * 10 + level);
				m_GPFireStone = fireStone;
				if (m_IsReplayMode)
				{
					fireStone.CastGodPower(replayKeyData);
				}
				break;
			case 1:
				GameObject godPower2 = Object.Instantiate(Resources.Load("Prefabs/GodPower/GPAngelHeal") as GameObject) as GameObject;
				GPAngelHeal angelHeal = godPower2.GetComponent<GPAngelHeal>();
				angelHeal.Init((godPowerID + 1) * 10 + level);
				m_GPAngelHeal = angelHeal;
				if (m_IsReplayMode)
				{
					angelHeal.CastGodPower(replayKeyData);
				}
				break;
			case 2:
				GameObject godPower3 = Object.Instantiate(Resources.Load("Prefabs/GodPower/GPFreeze") as GameObject) as GameObject;
				GPFreeze freeze = godPower3.GetComponent<GPFreeze>();
				freeze.Init((godPowerID + 1) * 10 + level);
				m_GPFreeze = freeze;
				if (m_IsReplayMode)
				{
					freeze.CastGodPower(replayKeyData);
				}
				break;
			case 3:
				break;
			case 4:
				break;
		}

		GUIHUDFight.instance.m_GodPowerUIEffectLeft[godPowerID].SetActive(true);
		GUIHUDFight.instance.m_GodPowerUIEffectRight[godPowerID].SetActive(true);

		if (!m_IsReplayMode)
		{
			m_GodPowerCasting = godPowerID;
            m_IsGodPowerCasting = true;
		}
	}

	/// <summary>
	/// A GUID of -1 ends the cast without counting it. Otherwise the count for that GUID grows by
	/// one or a new entry starts at 1, and NotifyServerEndCombat later turns these counts into
	/// quest updates.
	/// </summary>
	public void EndCastGodPower(int godPowerGUID)
	{
		if (godPowerGUID != -1)
		{
			bool isFind = false;
			for (int i = 0; i < UsedGodPower.Count; i++)
			{
				if (UsedGodPower[i].guid == godPowerGUID)
				{
					UsedGodPower[i].count++;
					isFind = true;
					break;
				}
			}

			if (!isFind)
			{
				UsedGodPower UsedGodPowerElement = new UsedGodPower();
				UsedGodPowerElement.guid = godPowerGUID;
				UsedGodPowerElement.count = 1;
				UsedGodPower.Add(UsedGodPowerElement);
			}
		}
		m_GodPowerCasting = -1;
        m_IsGodPowerCasting = false;
	}

	public bool IsGodPowerCasting()
	{
		return m_IsGodPowerCasting;
	}
	#endregion

	#region 戰術
	/// <summary>
	/// Spawns the targeting tactic object and marks it as casting until EndCastTactical.
	/// </summary>
	public TacticalTargeting StartCastTargetingTactical()
	{
		GameObject tacticalObj = Object.Instantiate(Resources.Load("Prefabs/Tactical/TargetingTactical") as GameObject) as GameObject;
		TacticalTargeting tacticalTargeting = tacticalObj.GetComponent<TacticalTargeting>();
		tacticalTargeting.Init();
		m_IsTargetingTacticalCasting = true;
		return tacticalTargeting;
	}

	public TacticalAdvance StartCastAdvanceTactical()
	{
		GameObject tacticalObj = Object.Instantiate(Resources.Load("Prefabs/Tactical/AdvanceTactical") as GameObject) as GameObject;
		TacticalAdvance tacticalAdvance = tacticalObj.GetComponent<TacticalAdvance>();
		tacticalAdvance.Init();
		m_IsAdvanceTacticalCasting = true;
		return tacticalAdvance;
	}

	/// <summary>
	/// The targeting flag is checked first, so if both flags were set only the targeting cast would
	/// end. Uses are counted only when the cast completed.
	/// </summary>
	public void EndCastTactical(bool isCasted)
	{
		if(m_IsTargetingTacticalCasting)
		{
			if (isCasted)
			{
				m_TargetingTacticalUseCount++;
			}
			m_IsTargetingTacticalCasting = false;
		}
		else if(m_IsAdvanceTacticalCasting)
		{
			if (isCasted)
			{
				m_AdvanceTacticalUseCount++;
			}
			m_IsAdvanceTacticalCasting = false;
		}
	}

	public bool IsTacticalCasting()
	{
		if (m_IsTargetingTacticalCasting)
			return true;
		if (m_IsAdvanceTacticalCasting)
			return true;
		return false;
	}
	#endregion

	//全域相關系統的初始化
	public void InitializeAStar()
	{
		if (m_pAStar == null)
			m_pAStar = new AStar();

		m_pAStar.CreatePathMap((int)Project2App.instance.mapManager.MapSizeX() * PATHMAP_LENGTHSCALE, (int)Project2App.instance.mapManager.MapSizeY() * PATHMAP_LENGTHSCALE);
		m_pAStar.CreateArray();

		// 建立所有道路可通
		foreach (KeyValuePair<int, S_RoadData> road in m_DefenseSideRoleData.roadData)
		{
			//以道路中心為基礎，建立以道路中心為右下角落的 4*4 區域(戰鬥格)
			int CombatTileX = road.Value.x * PATHMAP_LENGTHSCALE + 1;
			int CombatTileY = road.Value.y * PATHMAP_LENGTHSCALE + 1;

			// 建築物佔格的範圍
			int startX = CombatTileX - 3;
			int startY = CombatTileY - 3;
			int endX = CombatTileX;
			int endY = CombatTileY;

			for (int x = startX; x <= endX; x++)
			{
				for (int y = startY; y <= endY; y++)
				{
					m_pAStar.SetPathMap(x, y, 0);
					AddCombatTile(x, y);
				}
			} 
		}
	}

	/// <summary>
	/// Builds the map-resolution BFS grid rooted at the teleport building. Without a teleport
	/// building it returns before the map is created or marked ready. Roads get type 1, and
	/// counted-style buildings (road-connected, not teleport or decoration) get type 2.
	/// </summary>
	public void InitializeBFS()
	{
		if (m_pBFS == null)
			m_pBFS = new BFS();

		S_BuildingData data = m_DefenseSideRoleData.GetBuildingData_Teleport();
		if (data == null)
			return;
		m_pBFS.CreateMap((int)Project2App.instance.mapManager.MapSizeX(), (int)Project2App.instance.mapManager.MapSizeY(), data.x, data.y);

		// 建立所有道路可通
		foreach (KeyValuePair<int, S_RoadData> road in m_DefenseSideRoleData.roadData)
			BFSSetTileType(road.Value.tmpID, road.Value.x, road.Value.y, 1);

		foreach (KeyValuePair<int, S_BuildingData> building in m_DefenseSideRoleData.buildingData)
		{
			if (!building.Value.roadConnect)
				continue;

			S_Unit_Tmp templete = GameDataDB.UnitDB.GetData(building.Value.tmpID);
			if (templete == null)
				continue;

			if (templete.Type == ENUM_UnitType.ENUM_UnitType_Teleport || templete.Type == ENUM_UnitType.ENUM_UnitType_Deco)
				continue;

			BFSSetTileType(building.Value.tmpID, building.Value.x, building.Value.y, 2);
		}

		m_pBFS.SetMapReady();
	}

	public void SetAStarStart(int x, int y)
	{
		m_pAStar.SetStart(x, y);
	}

	public void SetAStarTarget(int x, int y)
	{
		m_pAStar.SetTarget(x, y);
	}

	/// <summary>
	/// The direction flag is set to true only for this search and restored to false on both
	/// outcomes. A successful search stores the path in m_AStarPath.
	/// </summary>
	public bool AStarFindPath(int StartX, int StartY, int TargetX, int TargetY)
	{
		// AStar方向相反
		m_pAStar.SetDirection(true);
		m_pAStar.SetStart(StartX, StartY);
		m_pAStar.SetTarget(TargetX, TargetY);
		if (m_pAStar.FindPath() == (int)ASTAR_RESULT.PATHFIND_FIND_WAY)
		{
			m_AStarPath = m_pAStar.GetPath();
			m_pAStar.SetDirection(false);
			return true;
		}

		m_pAStar.SetDirection(false);
		return false;
	}

	public void ClearAStarPath()
	{
		m_AStarPath.Clear();
	}

	public AStar GetAStar()
	{
		return m_pAStar;
	}

	public List<S_Coor<int>> GetAStarPath()
	{
		return m_AStarPath;
	}
	public List<S_PathNode> GetPathNodes()
	{
		return m_PathNodes;
	}

	/// <summary>
	/// Converts the stored path into nodes carrying the direction toward the next node; the last
	/// node gets INVALID_DIR. Path points use x and z as the grid coordinates. The path must be
	/// non-empty, as the last element is read after the loop.
	/// </summary>
	public void CalcuDirection()
	{
		if (m_AStarPath == null)
			return;

		m_PathNodes.Clear();
		Vector2 CheckDir;
		S_PathNode PathNode;
		PathNode = new S_PathNode();
		for (int i = 0; i < m_AStarPath.Count - 1; ++i)
		{
			CheckDir.x = m_AStarPath[i + 1].x - m_AStarPath[i].x;
			CheckDir.y = m_AStarPath[i + 1].z - m_AStarPath[i].z;

			PathNode.x = m_AStarPath[i].x;
			PathNode.y = m_AStarPath[i].z;
			PathNode.dir = Project2App.instance.mapManager.Vector2toDirection(CheckDir);

			m_PathNodes.Add(PathNode);
		}

		PathNode.x = m_AStarPath[m_AStarPath.Count - 1].x;
		PathNode.y = m_AStarPath[m_AStarPath.Count - 1].z;
		PathNode.dir = eDirection.INVALID_DIR;
		m_PathNodes.Add(PathNode);
	}

	/// <summary>
	/// Writes Val over a building footprint in combat cells, with (iX, iY) as the bottom-right
	/// cell: a 2 by 3 building at (21, 21) covers x 18 to 21 and y 16 to 21.
	/// </summary>
	public void UpdateAStarMapData(int iTmpID, int iX, int iY, short Val)
	{
		// 建築物大小
		S_Unit_Tmp templete = GameDataDB.UnitDB.GetData(iTmpID);
		if (templete == null)
			return;

		//戰鬥格比地圖格多一倍，所以要有兩倍的長度
		int startX = iX - (templete.SpaceX * 2 - 1);
		int startY = iY - (templete.SpaceY * 2 - 1);
		int endX = iX;
		int endY = iY;
		
		for (int x = startX; x <= endX; x++)
		{
			for (int y = startY; y <= endY; y++)
			{
				m_pAStar.SetPathMap(x, y, Val);
			}
		}
	}

	/// <summary>
	/// Same footprint as the building occupancy used elsewhere, but in map cells: size 2 at (10,
	/// 10) covers 9 to 10 on each axis.
	/// </summary>
	public void BFSSetTileType(int tmpID, int posX, int posY, int type)
	{
		S_Unit_Tmp templete = GameDataDB.UnitDB.GetData(tmpID);
		if (templete == null)
			return;

		//建築物佔格
		int startX = posX - (templete.SpaceX - 1);
		int startY = posY - (templete.SpaceY - 1);
		int endX = posX;
		int endY = posY;
		for (int x = startX; x <= endX; x++)
		{
			for (int y = startY; y <= endY; y++)
			{
				m_pBFS.SetTileType(x, y, type);
			}
		}
	}

	/// <summary>
	/// Converts combat cell to map cell, runs the BFS to the nearest cell of either unit type, and
	/// maps that cell back to the building whose footprint contains it. A distance of 0 or less
	/// means nothing was found and returns -1; distance is returned through the ref parameter.
	/// </summary>
	public int FindNearestBuilding_BFS(int posX, int posY, ENUM_UnitType unitType1, ENUM_UnitType unitType2, ref int distance)
	{
		int nearX = GetTileX(posX);
		int nearY = GetTileY(posY);

		//設定起點
		m_pBFS.SetStartPoint(nearX, nearY);

		int targetX = -1;
		int targetY = -1;

		//搜尋目標
		int actionDistance = 0;
		distance = m_pBFS.FindTarget(ref targetX, ref targetY, unitType1, unitType2);
		if (distance <= 0)
			return -1;

		int GUID = -1;
		foreach (KeyValuePair<int, S_BuildingData> building in m_DefenseSideRoleData.buildingData)
		{
			S_Unit_Tmp templete = GameDataDB.UnitDB.GetData(building.Value.tmpID);
			if (templete == null)
				continue;

			//建築物佔格
			int startX = building.Value.x - (templete.SpaceX - 1);
			int startY = building.Value.y - (templete.SpaceY - 1);
			int endX = building.Value.x;
			int endY = building.Value.y;
			for (int x = startX; x <= endX; x++)
			{
				for (int y = startY; y <= endY; y++)
				{
					if (x == targetX && y == targetY)
					{
						GUID = building.Value.guid;
						break;
					}
				}
			}
		}

		return GUID;
	}

	public delegate void FindNearestCombatTile_CB(int nearestCombatTile, int nearestBuilding);

	/// <summary>
	/// Coroutine form of the nearest attack cell search that also avoids occupied cells. It
	/// contains no yield other than yield break, so it runs to completion on its first step and
	/// reports through the callback. attackRange is forced to 1 whatever is passed.
	/// </summary>
	public IEnumerator FindNearestCombatTile_CR(int buildingGUID, int attackRange, int startX, int startY, FindNearestCombatTile_CB pCB)
	{
		attackRange = 1; // <建築物攻擊距離> ---> <戰鬥單位中心  (1/4)(藍框)內即可攻擊>
 
		List<Vector2> occupyedTile = new List<Vector2>();
		int index = -1;

		// Assign mem
		S_BuildingData data = m_DefenseSideRoleData.buildingData[buildingGUID];
		if (data == null)
			yield break;
		S_Unit_Tmp templete = GameDataDB.UnitDB.GetData(data.tmpID);
		if (templete == null)
			yield break;

		int nearestDistance = 999999;
		int nearestTileX = -1;
		int nearestTileY = -1;

		int buildingX = GetCombatTileX(data.x);
		int buildingY = GetCombatTileY(data.y);
		int width = templete.SpaceX * 2;
		int height = templete.SpaceY * 2;
		// Scans the building footprint plus one cell around it. For a size 2 building at map (10,
		// 10), bx is 21 and width 4, so x runs from 22 down to 17.
		for (int x = buildingX + attackRange; x >= buildingX + attackRange - (width + attackRange * 2) + 1; x--)
		{
			for (int y = buildingY + attackRange; y >= buildingY + attackRange - (height + attackRange * 2) + 1; y--)
			{
				if (x < 0 || y < 0)
					continue;
				// Only walkable cells (path map 0) are candidates. Occupied ones are set aside for
				// a second pass.
				if (m_pAStar.GetPathMap(x, y) != 0)
					continue;
				if (GetCombatTile(x, y).GetComponent<CombatTile>().occupy)
				{
					occupyedTile.Add(new Vector2((float)x, (float)y));
					continue;
				}
				
				bool isFind = AStarFindPath(startX, startY, x, y);
				if (!isFind)
					continue;
				
				// The shorter path (Count - 1 steps) wins. On a tie the cell closer in straight
				// line to the start wins, and the first reachable cell is always taken because
				// nearestDistance starts at 999999.
				if (m_AStarPath.Count - 1 == nearestDistance)
				{
					Vector2 posStart;
					posStart.x = (float)startX;
					posStart.y = (float)startY;
					Vector2 posEndA;
					posEndA.x = (float)x;
					posEndA.y = (float)y;
					Vector2 posEndB;
					posEndB.x = (float)nearestTileX;
					posEndB.y = (float)nearestTileY;
					float distStartToA = Vector2.Distance(posStart, posEndA);
					float distStartToB = Vector2.Distance(posStart, posEndB);
					if (distStartToA < distStartToB)
					{
						nearestDistance = m_AStarPath.Count - 1;
						nearestTileX = x;
						nearestTileY = y;
					}
				}
				else if (m_AStarPath.Count - 1 < nearestDistance)
				{ 
					nearestDistance = m_AStarPath.Count - 1;
					nearestTileX = x;
					nearestTileY = y;
				}
			}
		}
		index = GetCombatTileIndex(nearestTileX, nearestTileY);

		// 沒距離，表示被包住了，要攻擊有人的外牆，選擇第二進出口
		if (index < -1)
		{
			nearestDistance = 999999;
			for (int i = 0; i < occupyedTile.Count; ++i)
			{
				bool isFind = AStarFindPath(startX, startY, (int)occupyedTile[i].x, (int)occupyedTile[i].y);
				if (!isFind)
					continue;
				if (m_AStarPath.Count - 1 == nearestDistance)
				{
					Vector2 posStart;
					posStart.x = (float)startX;
					posStart.y = (float)startY;
					Vector2 posEndA;
					posEndA.x = (float)occupyedTile[i].x;
					posEndA.y = (float)occupyedTile[i].y;
					Vector2 posEndB;
					posEndB.x = (float)nearestTileX;
					posEndB.y = (float)nearestTileY;
					float distStartToA = Vector2.Distance(posStart, posEndA);
					float distStartToB = Vector2.Distance(posStart, posEndB);
					if (distStartToA < distStartToB)
					{
						nearestDistance = m_AStarPath.Count - 1;
						nearestTileX = (int)occupyedTile[i].x;
						nearestTileY = (int)occupyedTile[i].y;
					}
				}
				else if (m_AStarPath.Count - 1 < nearestDistance)
				{
					nearestDistance = m_AStarPath.Count - 1;
					nearestTileX = (int)occupyedTile[i].x;
					nearestTileY = (int)occupyedTile[i].y;
				}

				// 要重新計算
				index = GetCombatTileIndex(nearestTileX, nearestTileY);
			}
		}

		pCB(index, buildingGUID);
	}

	/// <summary>
	/// Same ring search without occupancy checks. It returns the combat cell index, or the below -1
	/// value described above with a warning when no cell is reachable.
	/// </summary>
	public int FindNearestCombatTile(int buildingGUID, int attackRange, int startX, int startY)
	{
		attackRange = 1; // <建築物攻擊距離> ---> <戰鬥單位中心  (1/4)(藍框)內即可攻擊>

		// Assign mem
		int nearestCombatTile = -1;
		S_BuildingData data = m_DefenseSideRoleData.buildingData[buildingGUID];
		if (data == null)
			return nearestCombatTile;
		S_Unit_Tmp templete = GameDataDB.UnitDB.GetData(data.tmpID);
		if (templete == null)
			return nearestCombatTile;

		int nearestDistance = 999999;
		int nearestTileX = -1;
		int nearestTileY = -1;

		int buildingX = GetCombatTileX(data.x);
		int buildingY = GetCombatTileY(data.y);
		int width = templete.SpaceX * PATHMAP_LENGTHSCALE;
		int height = templete.SpaceY * PATHMAP_LENGTHSCALE;
		for (int x = buildingX + attackRange; x >= buildingX + attackRange - (width + attackRange * 2) + 1; x--)
		{
			for (int y = buildingY + attackRange; y >= buildingY + attackRange - (height + attackRange * 2) + 1; y--)
			{
				if (x < 0 || y < 0)
					continue;
				if (m_pAStar.GetPathMap(x, y) != 0)
					continue;
				bool isFind = AStarFindPath(startX, startY, x, y);
				if (!isFind)
					continue;

				if (m_AStarPath.Count - 1 == nearestDistance)
				{
					Vector2 posStart;
					posStart.x = (float)startX;
					posStart.y = (float)startY;
					Vector2 posEndA;
					posEndA.x = (float)x;
					posEndA.y = (float)y;
					Vector2 posEndB;
					posEndB.x = (float)nearestTileX;
					posEndB.y = (float)nearestTileY;
					float distStartToA = Vector2.Distance(posStart, posEndA);
					float distStartToB = Vector2.Distance(posStart, posEndB);
					if (distStartToA < distStartToB)
					{
						nearestDistance = m_AStarPath.Count - 1;
						nearestTileX = x;
						nearestTileY = y;
					}
				}
				else if (m_AStarPath.Count - 1 < nearestDistance)
				{ 
					nearestDistance = m_AStarPath.Count - 1;
					nearestTileX = x;
					nearestTileY = y;
				}
			}
		}
		nearestCombatTile = GetCombatTileIndex(nearestTileX, nearestTileY); 
		if (nearestCombatTile < -1)
		{
			Debug.LogWarning("FindNearestCombatTile return < -1!! nearestTileX: " + nearestTileX + "nearestTileY" + nearestTileY);
		}
		return nearestCombatTile;
	}
	
	#region 戰鬥重播器
	/// <summary>
	/// Snapshots the defender's roads, buildings, traps, citizens and building combat entries, plus
	/// the attacker's data and the key timeline, into m_ReplayData. Destroyed buildings are set
	/// back to Normal before being stored, so a replay starts with everything standing.
	/// </summary>
	public void SaveReplayData()
	{
		m_ReplayData.defenseSideRoadData = new List<S_RoadData>();
		foreach (KeyValuePair<int, S_RoadData> roadData in m_DefenseSideRoleData.roadData)
		{
			m_ReplayData.defenseSideRoadData.Add(roadData.Value);
		}

		m_ReplayData.defenseSideBuildingData = new List<S_BuildingData>();
		foreach (KeyValuePair<int, S_BuildingData> buildingData in m_DefenseSideRoleData.buildingData)
		{
			if (buildingData.Value.state == ENUM_BuildingState.ENUM_BuildingState_Destroyed)
				buildingData.Value.state = ENUM_BuildingState.ENUM_BuildingState_Normal;
			m_ReplayData.defenseSideBuildingData.Add(buildingData.Value);
		}

		m_ReplayData.defenseSideTrapData = new List<S_TrapData>();
		foreach (KeyValuePair<int, S_TrapData> trapData in m_DefenseSideRoleData.trapData)
		{
			m_ReplayData.defenseSideTrapData.Add(trapData.Value);
		}

		m_ReplayData.defenseSideCitizenData = new List<S_CitizenData>();
		foreach (KeyValuePair<int, S_CitizenData> citizenData in m_DefenseSideRoleData.citizenData)
		{
			m_ReplayData.defenseSideCitizenData.Add(citizenData.Value);
		}

		m_ReplayData.defenseSideBuildingCombatData = new List<S_BuildingCombatData>();
		foreach (KeyValuePair<int, S_BuildingCombatData> buildingCombatData in m_BuildingCombatData)
		{
			m_ReplayData.defenseSideBuildingCombatData.Add(buildingCombatData.Value);
		}


		m_ReplayData.offenseSideBaseRoleData = Project2App.instance.roleSystem.GetRoleData().baseRoleData;
		m_ReplayData.offenseSideBarrackData = Project2App.instance.roleSystem.GetRoleData().barrackData;
		m_ReplayData.offenseSideCitizenData = new List<S_CitizenData>();
		foreach (KeyValuePair<int, S_CitizenData> citizenData in Project2App.instance.roleSystem.GetRoleData().citizenData)
		{
			m_ReplayData.offenseSideCitizenData.Add(citizenData.Value);
		}
		m_ReplayData.offenseSideDefaultEnergyPoint = Project2App.instance.roleSystem.GetRoleData().GetCombatInitialEnergy();
		// The key list is stored by reference, so keys appended to m_ReplayKeyData afterward also
		// appear in the saved replay.
		m_ReplayData.replayKeyData = m_ReplayKeyData;
	}

	public void CreateReplayData()
	{
		m_ReplayData = new ReplayData();
	}

	/// <summary>
	/// Reads replay.dat from the application data folder as XML with XmlSerializer, replacing the
	/// current replay data.
	/// </summary>
	public void LoadReplayData()
	{
		m_ReplayData = new ReplayData();
		FileStream fileStream = File.Open(Application.dataPath + "/replay.dat", FileMode.Open);
		XmlSerializer formatter = new XmlSerializer(typeof(ReplayData));
		m_ReplayData = (ReplayData)formatter.Deserialize(fileStream);
		fileStream.Close();
	}

	/// <summary>
	/// Rebuilds a fight from m_ReplayData and switches to the combat scene. InitCombatData runs
	/// first and computes the defender's scaling ratios. Then defender roads, buildings, traps and
	/// citizens are reloaded with fresh attribute holders, building HP is reset and loot is scaled,
	/// and the attacker is rebuilt as a new role from the recorded data.
	/// </summary>
	public void Replay(bool isOpenningBattle)
	{
		if (isOpenningBattle)
		{
			Debug.Log("開始播放開場戰鬥.");
		}
		else
		{
			Debug.Log("開始重播.");
		}
			

		S_CombatData combatData = new S_CombatData();
		combatData.resGold = m_ReplayData.pvpPrepareCombatResult.iResGold;
		combatData.resSP = m_ReplayData.pvpPrepareCombatResult.iResSP;
		InitCombatData(combatData, true);
		m_DefenseSideRoleData.baseRoleData = m_ReplayData.defenseSideBaseRoleData;

		m_DefenseSideRoleData.roadData.Clear();
		for (int i = 0; i < m_ReplayData.defenseSideRoadData.Count; i++)
		{
			m_DefenseSideRoleData.roadData.Add(m_ReplayData.defenseSideRoadData[i].guid, m_ReplayData.defenseSideRoadData[i]);
		}

		m_DefenseSideRoleData.buildingData.Clear();
		for (int i = 0; i < m_ReplayData.defenseSideBuildingData.Count; i++)
		{
			m_DefenseSideRoleData.buildingData.Add(m_ReplayData.defenseSideBuildingData[i].guid, m_ReplayData.defenseSideBuildingData[i]);

			S_TempBuildingData tempBuildingData = new S_TempBuildingData();
			tempBuildingData.buildAttr = new S_BuildAttr();
			tempBuildingData.buildAttr.table = new S_BuildAttr_Table();
			tempBuildingData.buildAttr.final = new S_BuildAttr_Final();
			m_DefenseSideRoleData.tempBuildingData.Add(m_ReplayData.defenseSideBuildingData[i].guid, tempBuildingData);

			m_DefenseSideRoleData.SetBuildAttr(m_ReplayData.defenseSideBuildingData[i].guid);
		}


		m_DefenseSideRoleData.trapData.Clear();
		if(m_ReplayData.defenseSideTrapData != null)
		{
			for (int i = 0; i < m_ReplayData.defenseSideTrapData.Count; i++)
			{
				m_DefenseSideRoleData.trapData.Add(m_ReplayData.defenseSideTrapData[i].guid, m_ReplayData.defenseSideTrapData[i]);
			}
		}

		m_DefenseSideRoleData.citizenData.Clear();
		if(m_ReplayData.defenseSideCitizenData != null)
		{
			for (int i = 0; i < m_ReplayData.defenseSideCitizenData.Count; i++)
			{
				m_DefenseSideRoleData.citizenData.Add(m_ReplayData.defenseSideCitizenData[i].guid, m_ReplayData.defenseSideCitizenData[i]);

				S_TempCitizenData tempCitizenData = new S_TempCitizenData();
				tempCitizenData.citizenAttr = new S_CharAttr();
				tempCitizenData.citizenAttr.table = new S_CharAttr_Table();
				tempCitizenData.citizenAttr.final = new S_CharAttr_Final();
				m_DefenseSideRoleData.tempCitizenData.Add(m_ReplayData.defenseSideCitizenData[i].guid, tempCitizenData);

				m_DefenseSideRoleData.SetCitizenAttr(m_ReplayData.defenseSideCitizenData[i].guid, true);
			}
		}

		m_BuildingCombatData.Clear();
		for (int i = 0; i < m_ReplayData.defenseSideBuildingCombatData.Count; i++)
		{
			S_Unit_Tmp templete = GameDataDB.UnitDB.GetData(m_DefenseSideRoleData.buildingData[m_ReplayData.defenseSideBuildingCombatData[i].guid].tmpID);
			m_ReplayData.defenseSideBuildingCombatData[i].hp = templete.Attr.MaxHP;

			// 重播要比例
			if (m_CombatData.defAtkGoldResRatio != 0f && m_CombatData.defAtkGoldResRatio != 1f)
			{
				m_ReplayData.defenseSideBuildingCombatData[i].resGold = (int)(m_ReplayData.defenseSideBuildingCombatData[i].resGold * m_CombatData.defAtkGoldResRatio);
			}
			if (m_CombatData.defAtkSPResRatio != 0f && m_CombatData.defAtkSPResRatio != 1f)
			{
				m_ReplayData.defenseSideBuildingCombatData[i].resSP = (int)(m_ReplayData.defenseSideBuildingCombatData[i].resSP * m_CombatData.defAtkSPResRatio);
			}


			m_BuildingCombatData.Add(m_ReplayData.defenseSideBuildingCombatData[i].guid, m_ReplayData.defenseSideBuildingCombatData[i]);

			if (m_ReplayData.defenseSideBuildingCombatData[i].atkBonus == 1)
			{
				m_TotalAttackBonus.type1 ++;
			}
			else if (m_ReplayData.defenseSideBuildingCombatData[i].atkBonus == 2)
			{
				m_TotalAttackBonus.type2 ++;
			}
			else if (m_ReplayData.defenseSideBuildingCombatData[i].atkBonus == 3)
			{
				m_TotalAttackBonus.type3 ++;
			}
		}

		if (m_CombatData.defAtkGoldResRatio != 1f)
		{
			int gotGoldFromBuilding = 0;
			foreach (KeyValuePair<int, S_BuildingCombatData> buildingCombatData in m_BuildingCombatData)
			{
				gotGoldFromBuilding += buildingCombatData.Value.resGold;
			}
			// Truncation makes the building sum fall short of the scaled total, and the gap goes
			// to building 0: resGold 250 against a building sum of 247 adds 3.
			int lostGold = m_CombatData.resGold - gotGoldFromBuilding; //難免比例跟實際有誤差，產生的誤差補到大本營產出上
			m_BuildingCombatData[0].resGold = m_BuildingCombatData[0].resGold + lostGold;
		}

		if (m_CombatData.defAtkSPResRatio != 1f)
		{
			int gotSPFromBuilding = 0;
			foreach (KeyValuePair<int, S_BuildingCombatData> buildingCombatData in m_BuildingCombatData)
			{
				gotSPFromBuilding += buildingCombatData.Value.resSP;
			}
			int lostSP = m_CombatData.resSP - gotSPFromBuilding; //難免比例跟實際有誤差，產生的誤差補到大本營產出上
			m_BuildingCombatData[0].resSP = m_BuildingCombatData[0].resSP + lostSP;
		}


		m_DefenseSideRoleData.SetAllCitizenAttr(true);

		m_OffenseSideRoleData = new C_RoleDataEx();
		m_OffenseSideRoleData.baseRoleData = m_ReplayData.offenseSideBaseRoleData;
		m_OffenseSideRoleData.barrackData = m_ReplayData.offenseSideBarrackData;
		m_OffenseSideRoleData.citizenData.Clear();
		for (int i = 0; i < m_ReplayData.offenseSideCitizenData.Count; i++)
		{
			m_OffenseSideRoleData.citizenData.Add(m_ReplayData.offenseSideCitizenData[i].guid, m_ReplayData.offenseSideCitizenData[i]);

			S_TempCitizenData tempCitizenData = new S_TempCitizenData();
			tempCitizenData.citizenAttr = new S_CharAttr();
			tempCitizenData.citizenAttr.table = new S_CharAttr_Table();
			tempCitizenData.citizenAttr.final = new S_CharAttr_Final();
			m_OffenseSideRoleData.tempCitizenData.Add(m_ReplayData.offenseSideCitizenData[i].guid, tempCitizenData);

			m_OffenseSideRoleData.SetCitizenAttr(m_ReplayData.offenseSideCitizenData[i].guid, false);
		}
		m_OffenseSideRoleData.SetAllCitizenAttr(false);

		if(isOpenningBattle)
		{
			// 把出場順序初始化

			List<int> citizenGUIDList = new List<int>();
			for( int i = 0; i < m_ReplayData.offenseSideCitizenData.Count; i++ ) {
				citizenGUIDList.Add(m_ReplayData.offenseSideCitizenData[i].guid);
			}
			// For the opening battle the barrack is refilled with citizen GUIDs in ascending
			// order, so the lowest GUID goes out first. More than 16 recorded citizens would
			// exceed the 16-slot barrack.
			citizenGUIDList.Sort(); // 先排先出

			m_OffenseSideRoleData.barrackData = new S_BarrackData();
			for( int i = 0; i < 16; i++ ) {
				m_OffenseSideRoleData.barrackData.citizenGUID[i] = -1;
			}
			for( int i = 0; i < citizenGUIDList.Count; i++ ) {
				m_OffenseSideRoleData.barrackData.citizenGUID[i] = citizenGUIDList[i];
			}
		}

		m_ReplayKeyData = m_ReplayData.replayKeyData;
		// Set after InitCombatData, which resets this flag.
		m_IsReplayMode = true;

		if (isOpenningBattle)
		{
			m_CombatData.state = ENUM_CombatState.ENUM_CombatState_OpenningBattle;
		}

		if (Project2App.instance.mapManager != null)
			Project2App.instance.TransferToCombatScene();
		else
		{
			Project2App.instance.TransferToCombatScene();
		}
	}

	public ReplayKeyData AddReplayKeyData(ReplayKeyData replayKeyData)
	{
		m_ReplayKeyData.Add(replayKeyData);
		return m_ReplayKeyData[m_ReplayKeyData.Count - 1];
	}

	/// <summary>
	/// 送出重播資料
	/// </summary>
	/// <param name="combatDBID">Combat DB I.</param>
	public void SendReplayKeyData(string combatDBID)
	{
		// Sends each recorded key to the server as its own call, tagged with the combat DBID.
		for (int i = 0; i < m_ReplayData.replayKeyData.Count; i++)
		{
			JsonSlot_Combat.ReplayKeyData(combatDBID, m_ReplayData.replayKeyData[i]);
		}
	}

	/// <summary>
	/// 戰鬥前重播部分，指派目標
	/// </summary>
	/// <param name="time">重播時間.</param>
	/// <param name="targets">重播的攻防Troops GUIDs.</param>
	public void AssignTargetsToReplayKeyData( float time, List<int> targets)
	{
		for (int i = 0; i < m_ReplayKeyData.Count; i++)
		{
			if (m_ReplayKeyData[i].time == time)
			{
				m_ReplayKeyData[i].targets.Clear();
				for (int j = 0; j < targets.Count; j++)
				{
					m_ReplayKeyData[i].targets.Add(targets[j]);
				}
				break;
			}
		}
	}
	#endregion

	public bool IsPractiseMode()
	{
		if (m_CombatData != null && m_CombatData.mode == ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice)
		{
			return true;
		}
		return false;
	}

	#region 開場戰鬥處理
	/// <summary>
	/// Writes the current replay data as XML to OpenningBattle.dat under the application data
	/// folder; LoadOpenningBattleData reads the same format from a Resources text asset.
	/// </summary>
	public void SaveReplayToOpenningBattle()
	{
		FileStream fileStream = File.Create(Application.dataPath + "/OpenningBattle.dat");
		XmlSerializer formatter = new XmlSerializer(typeof(ReplayData));
		formatter.Serialize(fileStream, m_ReplayData);
		fileStream.Close();
	}

	public void LoadOpenningBattleData()
	{
		m_ReplayData = new ReplayData();

		// Resources資源
		var textAsset = (TextAsset)Resources.Load("OpenningBattle", typeof(TextAsset));
		var data = new StringReader(textAsset.text);


		XmlSerializer formatter = new XmlSerializer(typeof(ReplayData));
		m_ReplayData = (ReplayData)formatter.Deserialize(data);
	}
	#endregion
	/// <summary>
	/// Instantiates a hidden, OffenseSide-tagged object for every attacker the fight can send,
	/// keyed by the GUID SendTroops will look up. Replays cover all recorded citizens. Live fights
	/// cover the barrack and, without the PvE barrack flag, mercenaries at key + 1000. A missing
	/// prefab or template returns and leaves the rest uncreated.
	/// </summary>
	public void PreCreateOffenseSideCitizen()
	{
		if (m_IsReplayMode)
		{
			foreach (KeyValuePair<int, S_CitizenData> citizenData in m_OffenseSideRoleData.citizenData)
			{
				S_Citizen_Tmp citizenTmp = GameDataDB.CitizenDB.GetData(citizenData.Value.tmpID);
				if (citizenTmp == null)
					return;
				GameObject obj = m_PreLoadedCitizenPrefab["A_" + citizenTmp.ResID];
				if (obj == null)
				{
					Debug.LogWarning("找不到居民prefab: " + "A_" + citizenTmp.ResID);
					return;
				}
				GameObject OffenseTroopsGameObject = Object.Instantiate(obj) as GameObject;
				OffenseTroopsGameObject.name = "OffenseTroops" + citizenData.Value.guid.ToString();
				OffenseTroopsGameObject.tag = "OffenseSide";
				OffenseTroopsGameObject.renderer.enabled = false;
				m_OffenseTroopsGameObject.Add(citizenData.Value.guid, OffenseTroopsGameObject);
			}
		}
		else
		{
			if (!m_UsePveBarrackFlag)
			{
				for (int i = 0; i < 16; i++)
				{
					if (m_OffenseSideRoleData.barrackData.citizenGUID[i] >= 0)
					{
						S_CitizenData citizenData = m_OffenseSideRoleData.citizenData[m_OffenseSideRoleData.barrackData.citizenGUID[i]];
						if (citizenData == null)
							return;
						S_Citizen_Tmp citizenTmp = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
						if (citizenTmp == null)
							return;
						GameObject obj = m_PreLoadedCitizenPrefab["A_" + citizenTmp.ResID];
						if (obj == null)
						{
							Debug.LogWarning("找不到居民prefab: " + "A_" + citizenTmp.ResID);
							return;
						}
						GameObject OffenseTroopsGameObject = Object.Instantiate(obj) as GameObject;
						OffenseTroopsGameObject.name = "OffenseTroops" + citizenData.guid.ToString();
						OffenseTroopsGameObject.tag = "OffenseSide";
						OffenseTroopsGameObject.renderer.enabled = false;
						m_OffenseTroopsGameObject.Add(citizenData.guid, OffenseTroopsGameObject);
					}
				}
				
				if (m_OffenseSideRoleData.mercenaryIn.Count > 0 )
				{
					foreach (KeyValuePair<int, S_MercenaryIn> citizenData in m_OffenseSideRoleData.mercenaryIn)//傭兵
					{
						S_Citizen_Tmp citizenTmp = GameDataDB.CitizenDB.GetData(citizenData.Value.tmpID);
						if (citizenTmp == null)
							return;
						GameObject obj = m_PreLoadedCitizenPrefab["A_" + citizenTmp.ResID];
						if (obj == null)
						{
							Debug.LogWarning("找不到居民prefab: " + "A_" + citizenTmp.ResID);
							return;
						}
						GameObject OffenseTroopsGameObject = Object.Instantiate(obj) as GameObject;
						int GUID = citizenData.Key + 1000; // 加一千，避免碰到推廣的GUID(1-11)以及之後的居民
						OffenseTroopsGameObject.name = "OffenseTroops" + GUID.ToString();
						OffenseTroopsGameObject.tag = "OffenseSide";
						OffenseTroopsGameObject.renderer.enabled = false;
						m_OffenseTroopsGameObject.Add(GUID, OffenseTroopsGameObject);
					}
				}
			}
			else
			{
				for (int i = 0; i < 16; i++)
				{
					if (m_DefenseSideRoleData.barrackData.citizenGUID[i] >= 0)
					{
						S_CitizenData citizenData = m_DefenseSideRoleData.citizenData[m_DefenseSideRoleData.barrackData.citizenGUID[i]];
						if (citizenData == null)
							return;
						S_Citizen_Tmp citizenTmp = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
						if (citizenTmp == null)
							return;
						GameObject obj = m_PreLoadedCitizenPrefab["A_" + citizenTmp.ResID];
						if (obj == null)
						{
							Debug.LogWarning("找不到居民prefab: " + "A_" + citizenTmp.ResID);
							return;
						}
						GameObject OffenseTroopsGameObject = Object.Instantiate(obj) as GameObject;
						OffenseTroopsGameObject.name = "OffenseTroops" + citizenData.guid.ToString();
						OffenseTroopsGameObject.tag = "OffenseSide";
						OffenseTroopsGameObject.renderer.enabled = false;
						m_OffenseTroopsGameObject.Add(citizenData.guid, OffenseTroopsGameObject);
					}
				}
			}
		}		
	}

	/// <summary>
	/// Drops references to all troop objects, destroys the loaded prefabs only when the resource
	/// type is RunTime (DestroyImmediate with asset destruction allowed), and nulls the lists.
	/// InitCombatDataAfterMapCreated and PreLoadAllCitizen(false) recreate them for the next fight.
	/// </summary>
	public void ReleaseAllCitizenPrefab()
	{
		for (int i = 0; i < m_DefenseTroops.Count; i++)
		{
			m_DefenseTroops[i].gameObject = null;
		}
		m_DefenseTroops.Clear();
		m_DefenseTroops = null;

		for (int i = 0; i < m_OffenseTroops.Count; i++)
		{
			m_OffenseTroops[i].gameObject = null;
		}
		m_OffenseTroops.Clear();
		m_OffenseTroops = null;

		for (int i = 0; i < m_WaitLineTroops.Count; i++)
		{
			m_WaitLineTroops[i].gameObject = null;
		}
		m_WaitLineTroops.Clear();
		m_WaitLineTroops = null;

		foreach (KeyValuePair<string, GameObject> citizenPrefab in m_PreLoadedCitizenPrefab)
		{
			if(C_ResourceControl.NowResourceType == ENUM_ResourceType.RunTime)
				Object.DestroyImmediate(citizenPrefab.Value, true);
		}
		m_PreLoadedCitizenPrefab.Clear();
		m_PreLoadedCitizenPrefab = null;	
	}

	/// <summary>
	/// Adds an entry with full HP and no loot or bonus for every defender building, whatever the
	/// mode. Existing GUIDs are not skipped, so this must run on an empty dictionary.
	/// </summary>
	public void SetBuildingCombatData()
	{
		foreach (KeyValuePair<int, S_BuildingData> buildingData in m_DefenseSideRoleData.buildingData)
		{
			S_Unit_Tmp templete = GameDataDB.UnitDB.GetData(buildingData.Value.tmpID);
			if (templete == null)
			{
				Debug.Log("templete == null");
				return;
			}
			
			S_BuildingCombatData tempBuildingCombatData = new S_BuildingCombatData();
			tempBuildingCombatData.guid = buildingData.Value.guid;
			tempBuildingCombatData.hp = templete.Attr.MaxHP;
			if (m_CombatData.mode != ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice)
			{
				tempBuildingCombatData.resGold = 0;
				tempBuildingCombatData.resSP = 0;
				tempBuildingCombatData.atkBonus = 0;
			}
			else
			{
				tempBuildingCombatData.resGold = 0;
				tempBuildingCombatData.resSP = 0;
				tempBuildingCombatData.atkBonus = 0;
			}
			
			m_BuildingCombatData.Add(buildingData.Value.guid, tempBuildingCombatData);
		}
	}

	/// <summary>
	/// Turns a preview into a real fight by running the steps the preview skipped: mercenaries, PvE
	/// building entries, building list, confirm countdown, road protection, portal, counters and
	/// attacker objects.
	/// </summary>
	public void SwitchToPrepare()
	{
		m_CombatData.isPreview = false;

		if (m_OffenseSideRoleData.mercenaryIn.Count > 0)
		{
			MercenaryToCitizen();
		}

		if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Pve)
		{
			InitBuildingCombatData_PVE();
		}
		// CreateBuildingList adds to bizTotal and defTotal, so the counters copied below start
		// from the totals it just built.
		CreateBuildingList();

		m_CombatData.state = ENUM_CombatState.ENUM_CombatState_BattleConfirm;
		m_CombatData.battleConfirmStartTime = Time.time;
		GUIHUDFight.instance.BeginBattleConfirm();
		Project2App.instance.PlayBGMusicByGUID(10022);

		if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Pve)
		{
			Singleton<GUIUserGuide>.instance.PlayByTypeAndCondition(ENUM_UserGuideType.FirstTimeEnterStage, m_PVETemplete.GetGUID());
		}

		InitRoadCombatData();
		InitPortal();

		m_CombatData.buildingCounter = m_BuildingCombatData.Count;
		m_CombatData.bizCounter = m_CombatData.bizTotal;
		m_CombatData.defCounter = m_CombatData.defTotal;

		Project2App.instance.mapManager.PreloadCombatGameObject();
		// PreCreateOffenseSideCitizen reads m_PreLoadedCitizenPrefab before the
		// PreLoadAllCitizen(true) call that follows, so the attacker prefabs must already be in
		// the dictionary.
		PreCreateOffenseSideCitizen();
		PreLoadAllCitizen(true);

		GUIHUDFight.instance.SwitchToPrepare();
		GUIHUDFight.instance.Initialize();

		Project2App.instance.mapManager.DeSelectSelectingUnit();
	}
}
