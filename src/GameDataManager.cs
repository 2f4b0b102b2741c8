/*
 * Keeps the client's local save data. The GameDataManager constructor reads a GameSystemData and a
 * DeletableGameData from two JSON files under Application.persistentDataPath through DataSaver,
 * and uses fresh defaults when a file is missing or cannot be parsed. GameSystemData holds
 * settings, login choices and new-item markers; per-account markers go through GetAccountList,
 * which asks the role system for the current account name on every call and creates that account's
 * list on first use. Nothing is written until SaveData saves both files; CheckDetelableGameData
 * resets and saves only the deletable data, when its stored client version differs from the
 * running one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

/// <summary>
/// 看過的活動：活動編號與該次活動的結束時間(同一活動再次舉辦時結束時間不同，就又算新的)
/// </summary>
public class S_SeenEventData
{
	/// <summary>
	/// The event template ID that CheckIfNewEvent, AddNewEvent and RemoveNewEvent all match on.
	/// </summary>
	public int TmpID;
	public DateTime EndTime;
}

/// <summary>
/// 存在本機的系統資料：設定(語言、音量、登入方式)、各種「新」標記與顯示紀錄。
/// 以帳號為 key 的資料屬於目前登入的帳號
/// </summary>
public class GameSystemData
{
	#region 設定
	/// <summary>
	/// This default only applies to a new object; a value in the loaded file replaces it, and the
	/// constructor then pushes the saved value back to C_ResourceControl.
	/// </summary>
	public ENUM_LanguageType languageType = C_ResourceControl.NowLanguageType;

	public bool bMusicMute = false;
	public float MusicVol = 1.0f;
	public bool bSoundMute = false;
	public float SoundVol = 1.0f;
	#endregion

	#region 登入
	public bool bSaveAccountName = false;
	public bool bAutoLogin = false;
	public ENUM_LoginType emLoginType = ENUM_LoginType.ENUM_LoginType_Normal;
	public string AccountName = string.Empty;
	public string Password = string.Empty;
	// 綁定的第三方帳號
	public ENUM_OpenIDType BindedOpenID = ENUM_OpenIDType.ENUM_OpenID_NULL;
	#endregion

	// 第一次Patch是否完成
	public bool IsFirstPatched = false;
	// 開場戰鬥是否播過
	public bool IsOpenningBattlePlayed = false;
	// 浪人是否介紹過
	public bool IsRoninIntroduced = false;
	// 浪人上次出現、上次隨機判定的時間(這個月的第幾分鐘)
	public int LastRoninSpawnTime = 0;
	public int LastRoninRandTime = 0;

	// 公會頻道最後讀到的訊息時間
	public DateTime LastReadGuildMessageTime = DateTime.MinValue;

	// 來訪過的玩家(最多 10 個)，OpenID 與名稱同一個 index
	public List<string> PlayerTouristOpenIDs = new List<string>();
	/// <summary>
	/// Entries pair with PlayerTouristOpenIDs by index, so any add or remove must touch both lists
	/// at the same position.
	/// </summary>
	public List<string> PlayerTouristNames = new List<string>();

	// PVE 對手的排列方式
	public int PVE_PlanType = 0;
	/// <summary>
	/// Changed here only by AddPVPRefreshTimes or by a loaded file; no method in this class resets
	/// it.
	/// </summary>
	public int PVPRefreshTimes = 0;
	public ENUM_PVPPVEType LastOpenPVPPVE = ENUM_PVPPVEType.PVE;

	#region 以帳號為 key 的資料
	// 新任務
	public Dictionary<string, List<int>> NewQuestList = new Dictionary<string, List<int>>();
	// 顯示過完成訊息的任務、成就
	public Dictionary<string, List<int>> QuestShow = new Dictionary<string, List<int>>();
	/// <summary>
	/// Like the other per-account tables, the key is the name from GetAccountKey; entries made
	/// while no role data is loaded all share one no-account key.
	/// </summary>
	public Dictionary<string, List<int>> AchievementShow = new Dictionary<string, List<int>>();
	// 等著在畫面下方顯示的訊息
	public Dictionary<string, List<string>> MessageToShowList = new Dictionary<string, List<string>>();
	// 召喚過的居民
	public Dictionary<string, List<int>> SummonedCitizen = new Dictionary<string, List<int>>();
	// PK 的進攻陣容
	public Dictionary<string, List<S_PKAtkCitizen>> PKAttackCitizens = new Dictionary<string, List<S_PKAtkCitizen>>();
	#endregion

	#region 新標記
	/// <summary>
	/// Unlike the per-account tables, this list and the marker lists below are shared by every
	/// account saved on the device.
	/// </summary>
	public List<int> NewMailList = new List<int>();
	/// <summary>
	/// Combat DBIDs are ulong to match the S_CombatHistory.combatDBID values compared in
	/// UpdateNewDefenseHistory.
	/// </summary>
	public List<ulong> NewDefenseHistory = new List<ulong>();
	/// <summary>
	/// Holds at most one entry per event template ID, because AddNewEvent refuses a second one.
	/// </summary>
	public List<S_SeenEventData> SeenEvents = new List<S_SeenEventData>();
	public List<int> NewSummonCitizen = new List<int>();
	public List<int> NewDiscountItemMallItem = new List<int>();
	// 扭蛋商城：目前開放的項目、其中新的項目、扭蛋等級
	public List<int> GachaItemmallGUID = new List<int>();
	/// <summary>
	/// SetNewGachaGUID adds without duplicates, so GetNewGachaCount counts distinct GUIDs.
	/// </summary>
	public List<int> NewGachaGUID = new List<int>();
	public int GachaLvItemmall = 0;
	public bool NewGachaItemmall = false;
	#endregion

	#region 公告
	// 勾選今天不再顯示的公告
	public List<int> AdNotShow = new List<int>();
	// 下一次可以顯示公告的時間(UTC)
	public DateTime NextAdShowTime = DateTime.MinValue;
	// 下一次使用的廣告
	public int ADIndex = 0;
	#endregion

	// IAP 等待伺服器查驗的收據
	public ServerCheckDataGoogle IAP_CheckDataGoogle = new ServerCheckDataGoogle();
	/// <summary>
	/// Both receipt holders start as new objects and are saved along with the rest of this class.
	/// </summary>
	public ServerCheckDataApple IAP_CheckDataApple = new ServerCheckDataApple();

	// 目前登入的帳號，還沒登入時是空字串
	private static string GetAccountKey()
	{
		// Before the app or its role system exists there is no account, so callers get the
		// no-account key instead of an exception.
		if (Project2App.instance == null || Project2App.instance.roleSystem == null)
			return string.Empty;

		S_RoleData roleData = Project2App.instance.roleSystem.GetRoleData();
		// A null account name also maps to string.Empty, because a Dictionary rejects a null key
		// and GetAccountList would throw.
		if (roleData == null || roleData.accountData.accountName == null)
			return string.Empty;

		return roleData.accountData.accountName;
	}

	// 取得目前帳號的清單，沒有就建立
	private static List<T> GetAccountList<T>(Dictionary<string, List<T>> table)
	{
		string key = GetAccountKey();
		List<T> list;
		// Lookup and insert use the same key, so each account gets one list, created on first
		// access even by a read such as CheckIfNewQuest.
		if (!table.TryGetValue(key, out list))
		{
			list = new List<T>();
			table.Add(key, list);
		}
		return list;
	}

	/// <summary>
	/// Keeping marker lists free of duplicates lets a single List.Remove, which drops only the
	/// first match, clear a marker completely.
	/// </summary>
	private static void AddOnce<T>(List<T> list, T value)
	{
		if (!list.Contains(value))
			list.Add(value);
	}

	#region 任務
	/// <summary>
	/// Every call re-reads the current account, so the same GUID can be new for one account and not
	/// for another.
	/// </summary>
	public void AddNewQuest(int GUID) { AddOnce(GetAccountList(NewQuestList), GUID); }
	public bool CheckIfNewQuest(int GUID) { return GetAccountList(NewQuestList).Contains(GUID); }
	/// <summary>
	/// Removing a GUID that is not in the list does nothing; List.Remove just returns false.
	/// </summary>
	public void RemoveNewQuest(int GUID) { GetAccountList(NewQuestList).Remove(GUID); }

	public void AddQuestShow(int GUID) { AddOnce(GetAccountList(QuestShow), GUID); }
	public bool CheckQuestShowExist(int GUID) { return GetAccountList(QuestShow).Contains(GUID); }
	public void RemoveQuestShow(int GUID) { GetAccountList(QuestShow).Remove(GUID); }

	public void AddAchievementShow(int GUID) { AddOnce(GetAccountList(AchievementShow), GUID); }
	public bool CheckAchievementShowExist(int GUID) { return GetAccountList(AchievementShow).Contains(GUID); }
	public void RemoveAchievementShow(int GUID) { GetAccountList(AchievementShow).Remove(GUID); }
	#endregion

	#region 畫面下方的訊息
	// 傳回清單本身，顯示後由呼叫者移除
	public List<string> GetMessageToShowList() { return GetAccountList(MessageToShowList); }
	/// <summary>
	/// Uses Add rather than AddOnce, so the same message can wait in the list more than once.
	/// </summary>
	public void AddMessageToShowList(string message) { GetAccountList(MessageToShowList).Add(message); }
	#endregion

	#region 居民
	public bool IsInSummonedCitizen(int GUID) { return GetAccountList(SummonedCitizen).Contains(GUID); }
	public void AddSummonedCitizen(int GUID) { AddOnce(GetAccountList(SummonedCitizen), GUID); }

	/// <summary>
	/// New-citizen markers are shared across accounts, unlike the per-account SummonedCitizen list
	/// above.
	/// </summary>
	public void AddNewSummonCitizen(int GUID) { AddOnce(NewSummonCitizen, GUID); }
	public bool IsInNewSummonCitizen(int GUID) { return NewSummonCitizen.Contains(GUID); }
	public void RemoveNewSummonCitizen(List<int> GUIDs)
	{
		// A null list throws here; an empty list changes nothing, and GUIDs not present are
		// ignored.
		foreach (int guid in GUIDs)
		{
			NewSummonCitizen.Remove(guid);
		}
	}
	#endregion

	#region 信件
	public void AddNewMail(int mailDBID) { AddOnce(NewMailList, mailDBID); }
	public bool CheckIfNewMail(int mailDBID) { return NewMailList.Contains(mailDBID); }
	public void RemoveNewMail(int mailDBID) { NewMailList.Remove(mailDBID); }
	/// <summary>
	/// The count includes IDs of mails no longer in the mailbox until UpdateNewNewMailList prunes
	/// them.
	/// </summary>
	public int GetNewMailCount() { return NewMailList.Count; }

	/// <summary>
	/// 移除已經不在信箱中的信件
	/// </summary>
	public void UpdateNewNewMailList()
	{
		// Precondition: Project2App.instance, its roleSystem and the role data must exist, since
		// they are dereferenced without a check.
		S_RoleData roleData = Project2App.instance.roleSystem.GetRoleData();
		// An ID survives only if some mail has the same mailDBID; each ID scans every mail, so 5
		// markers and 40 mails cost up to 200 comparisons.
		NewMailList.RemoveAll(delegate(int mailDBID)
		{
			foreach (S_MailData mail in roleData.mailData.Values)
			{
				if (mail.mailDBID == mailDBID)
					return false;
			}
			return true;
		});
	}
	#endregion

	#region 防守紀錄
	public void AddNewDefenseHistory(ulong combatDBID) { AddOnce(NewDefenseHistory, combatDBID); }
	public bool CheckIfNewDefenseHistory(ulong combatDBID) { return NewDefenseHistory.Contains(combatDBID); }
	public void RemoveNewDefenseHistory(ulong combatDBID) { NewDefenseHistory.Remove(combatDBID); }
	public int GetNewDefenseHistoryCount() { return NewDefenseHistory.Count; }

	/// <summary>
	/// 移除已經不在防守紀錄中的紀錄
	/// </summary>
	public void UpdateNewDefenseHistory()
	{
		// Same precondition as the mail pruning: the app, role system and role data must already
		// be loaded.
		S_RoleData roleData = Project2App.instance.roleSystem.GetRoleData();
		// Same pruning as the mail list but checked against combatHistoryDef only, so IDs found
		// just in attack history are dropped.
		NewDefenseHistory.RemoveAll(delegate(ulong combatDBID)
		{
			foreach (S_CombatHistory history in roleData.combatHistoryDef.Values)
			{
				if (history.combatDBID == combatDBID)
					return false;
			}
			return true;
		});
	}
	#endregion

	#region 活動
	/// <summary>
	/// 活動還沒看過(或是再次舉辦)就是新的
	/// </summary>
	public bool CheckIfNewEvent(int TmpID)
	{
		// End times are ignored here, so a rerun event counts as new only after RemoveNewEvent has
		// dropped the stale entry.
		return SeenEvents.Find(delegate(S_SeenEventData e) { return e.TmpID == TmpID; }) == null;
	}

	// 記下看過這次活動
	public void AddNewEvent(int TmpID, DateTime EndTime)
	{
		// Guards against a second entry for the same TmpID, so Find and RemoveAll always deal with
		// a single record.
		if (!CheckIfNewEvent(TmpID))
			return;

		S_SeenEventData seen = new S_SeenEventData();
		seen.TmpID = TmpID;
		seen.EndTime = EndTime;
		SeenEvents.Add(seen);
	}

	/// <summary>
	/// 活動的結束時間與看過的那次不同時(再次舉辦)，移除看過的紀錄
	/// </summary>
	public void RemoveNewEvent(int TmpID, DateTime EndTime)
	{
		// Example: seen with end time A; called with a different end time B, the entry goes and
		// CheckIfNewEvent returns true; called with A, it stays.
		SeenEvents.RemoveAll(delegate(S_SeenEventData e) { return e.TmpID == TmpID && e.EndTime != EndTime; });
	}
	#endregion

	#region 商城
	public void AddNewDiscountItemMallItem(int GUID) { AddOnce(NewDiscountItemMallItem, GUID); }
	public bool IsInNewDiscountItemMallItem(int GUID) { return NewDiscountItemMallItem.Contains(GUID); }
	public void RemoveNewDiscountItemMallItem(int GUID) { NewDiscountItemMallItem.Remove(GUID); }

	/// <summary>
	/// Returns the live list, so a caller's edits change the data that SaveData writes.
	/// </summary>
	public List<int> GetGachaItemmallGUID() { return GachaItemmallGUID; }
	/// <summary>
	/// Copies the argument, so later changes to the caller's list do not reach this field; a null
	/// argument throws.
	/// </summary>
	public void SetGachaItemmallGUID(List<int> GUIDs) { GachaItemmallGUID = new List<int>(GUIDs); }
	public void SetNewGachaGUID(int GUID) { AddOnce(NewGachaGUID, GUID); }
	public void RemoveNewGachaGUID(int GUID) { NewGachaGUID.Remove(GUID); }
	public List<int> GetNewGachaGUIDs() { return NewGachaGUID; }
	public int GetNewGachaCount() { return NewGachaGUID.Count; }
	public int GetGachaLvItemmall() { return GachaLvItemmall; }
	public void SetGachaLvItemmall(int Lv) { GachaLvItemmall = Lv; }
	public void SetNewGachaItemmall(bool bNew) { NewGachaItemmall = bNew; }
	#endregion

	#region PVP/PVE
	public int GetPVPRefreshTimes() { return PVPRefreshTimes; }
	/// <summary>
	/// Adds the given amount, so a negative argument lowers the stored count.
	/// </summary>
	public void AddPVPRefreshTimes(int times) { PVPRefreshTimes += times; }
	public ENUM_PVPPVEType GetLastOpenPVPPVE() { return LastOpenPVPPVE; }
	public void SetLastOpenPVPPVE(ENUM_PVPPVEType type) { LastOpenPVPPVE = type; }
	#endregion

	#region 公告
	/// <summary>
	/// 公告沒有勾選不再顯示
	/// </summary>
	public bool CheckIfAdShow(int GUID) { return !AdNotShow.Contains(GUID); }
	/// <summary>
	/// Entries stay until ResetAD clears the whole list at once.
	/// </summary>
	public void AddAdNotShow(int GUID) { AddOnce(AdNotShow, GUID); }

	// 公告一天顯示一次：下一次是明天(UTC)
	public void SetNextAdShowTime() { NextAdShowTime = DateTime.UtcNow.Date.AddDays(1); }

	// 每日重置：公告重新可以顯示
	public void ResetAD()
	{
		AdNotShow.Clear();
		// MinValue puts the next show time before any real time, so the notice is due again right
		// away.
		NextAdShowTime = DateTime.MinValue;
	}
	#endregion
}

/// <summary>
/// 可以刪除的本機資料：各帳號的戰鬥紀錄。Client 版本不同時清除
/// </summary>
public class DeletableGameData
{
	// 存檔時的 Client 版本
	public string ClientVersion = string.Empty;

	// key:帳號
	public Dictionary<string, List<S_CombatHistory>> ClientCombatHistoryAtk = new Dictionary<string, List<S_CombatHistory>>();
	/// <summary>
	/// Defence histories are kept apart from attack histories, both keyed by account name, and all
	/// of it is dropped when CheckDetelableGameData sees a new client version.
	/// </summary>
	public Dictionary<string, List<S_CombatHistory>> ClientCombatHistoryDef = new Dictionary<string, List<S_CombatHistory>>();
}

/// <summary>
/// 本機存檔：GameSystemData 與 DeletableGameData 各存一個檔(Json，經 DataSaver 加密)，
/// 放在 Application.persistentDataPath。產生時讀入，讀不到就用預設值
/// </summary>
public class GameDataManager
{
	/// <summary>
	/// Renaming either file makes the next start miss the old file and fall back to defaults.
	/// </summary>
	private const string SYSTEM_DATA_FILE = "GameSystemData.dat";
	private const string DELETABLE_DATA_FILE = "DeletableGameData.dat";

	public GameSystemData m_GameSystemData;
	public DeletableGameData m_DeletableGameData;

	private DataSaver m_DataSaver = new DataSaver();

	public GameDataManager()
	{
		// Runs before the Load calls below, which parse with JsonMapper and so depend on whatever
		// importers this registers.
		SwdJsonCovertor.RegisterNumberImporters();

		m_GameSystemData = Load<GameSystemData>(SYSTEM_DATA_FILE);
		// Load returns null both for a missing file and for one it could not read, so a first run
		// and a damaged file both end up with defaults.
		if (m_GameSystemData == null)
		{
			m_GameSystemData = new GameSystemData();
		}

		m_DeletableGameData = Load<DeletableGameData>(DELETABLE_DATA_FILE);
		if (m_DeletableGameData == null)
		{
			m_DeletableGameData = new DeletableGameData();
		}

		// 語系依照存檔的設定
		C_ResourceControl.NowLanguageType = m_GameSystemData.languageType;
	}

	/// <summary>
	/// The system data is written first, so if the second write throws, the first file is already
	/// saved.
	/// </summary>
	public void SaveData()
	{
		Save(SYSTEM_DATA_FILE, m_GameSystemData);
		Save(DELETABLE_DATA_FILE, m_DeletableGameData);
	}

	/// <summary>
	/// 讀完設定檔後呼叫：Client 版本與存檔時不同，就刪除可以刪除的資料
	/// </summary>
	public void CheckDetelableGameData()
	{
		// A fresh DeletableGameData carries the default ClientVersion, so a first run also takes
		// the reset path unless the running version equals that default.
		if (m_DeletableGameData.ClientVersion == Project2ConfigReader.ClientVersion)
			return;

		Debug.Log("Client版本[" + Project2ConfigReader.ClientVersion + "]與存檔[" + m_DeletableGameData.ClientVersion + "]不同，刪除DeletableGameData");
		m_DeletableGameData = new DeletableGameData();
		// Stamping the running version before saving lets the next start skip this reset.
		m_DeletableGameData.ClientVersion = Project2ConfigReader.ClientVersion;
		Save(DELETABLE_DATA_FILE, m_DeletableGameData);
	}

	private string GetFilePath(string fileName)
	{
		return Path.Combine(Application.persistentDataPath, fileName);
	}

	private T Load<T>(string fileName) where T : class
	{
		string path = GetFilePath(fileName);
		// A missing file is the normal first-run case and returns null without a warning.
		if (!m_DataSaver.hasFile(path))
			return null;

		try
		{
			// Read and parse errors are caught below and turned into null, so a damaged file does
			// not stop construction.
			return JsonMapper.ToObject<T>(m_DataSaver.LoadFileForStringData(path));
		}
		catch (Exception e)
		{
			Debug.LogWarning("GameDataManager:無法讀取[" + path + "]，使用預設值 " + e.Message);
			return null;
		}
	}

	private void Save(string fileName, object data)
	{
		// CreateDirectory does nothing when the folder already exists, and makes sure the write
		// below has a folder to go into.
		Directory.CreateDirectory(Application.persistentDataPath);
		m_DataSaver.CreateFileForStringData(GetFilePath(fileName), JsonMapper.ToJson(data));
	}
}
