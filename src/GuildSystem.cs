/*
 * Keeps the client-side cache of guild state: the player's own guild and membership record, guild
 * lists fetched for display or search, per-guild member lists, the mercenaries that can be hired
 * from the player's guild, and a fixed 50-slot record of hire requests. Callers feed it server
 * data through the Set, Update and Sync methods and read it back through the Get and Check
 * methods. Member lists live in one dictionary keyed by the guild id as a decimal string.
 * GetMemberList creates an empty entry on first access, so most lookups never see null.
 * RefreshMercenaryList must run after the guild data and its member list are set, because it
 * derives the mercenary list from them.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuildSystem {

	//-- --------------------
	//-- 我的公會資料
	//-- --------------------
	public S_GuildBaseData m_MyGuildData { get; private set; }

	//-- --------------------
	//-- 我在公會的成員資料
	//-- --------------------
	public S_GuildMemberData m_MyMemberData { get; private set; }

	//-- --------------------
	//-- 雇傭兵列表
	//-- --------------------
	public List<MercenaryData> m_MercenaryDataList { get; private set; }

	//-- --------------------
	//-- 查詢到的公會列表
	//-- --------------------
	public List<S_GuildBaseData> m_SearchGuildResult { get; private set; }

	//-- --------------------
	//-- 預設顯示的公會列表
	//-- --------------------
	public List<S_GuildBaseData> m_DefaultGuildList { get; private set; }

	//-- --------------------
	//-- 快取所有取得的公會列表
	//-- --------------------
	public List<S_GuildBaseData> m_SavedGuildList = new List<S_GuildBaseData>();

	//-- --------------------
	//-- 取得公會列表類型
	//-- --------------------
	public ENUM_GET_GUILD_TYPE m_GetGuildType{ get; set; }

	//-- --------------------
	//-- 快取請求加入公會的公會名稱
	//-- --------------------
	public string m_JoinGuildName { get; set; }

	//-- --------------------
	//-- 快取所有的公會成員列表
	//-- --------------------
	public Dictionary<string, List<S_GuildMemberData>> m_SavedMemberList = new Dictionary<string, List<S_GuildMemberData>>();

    //-- --------------------
    //-- 雇傭兵歷史紀錄
    //-- --------------------
    public int[] m_hireHistory { get; private set; }

    /// <summary>
    /// Both my-guild references start null, so every method that reads m_MyGuildData needs
    /// SetMyGuildData to have run first.
    /// </summary>
    public GuildSystem ()
	{
		m_MyGuildData				= null;
		m_MyMemberData				= null;
		m_MercenaryDataList			= new List<MercenaryData>();
		m_SearchGuildResult			= new List<S_GuildBaseData>();
		m_DefaultGuildList			= new List<S_GuildBaseData>();
		m_GetGuildType				= ENUM_GET_GUILD_TYPE.DEFAULT;

        // There are fifty slots, one for each dbid_0 to dbid_49 field of the hire-history packet;
        // 0 marks an empty slot.
        m_hireHistory               = new int[50];
	}
	
	//-------------------------------------------------------
	//-- 搜尋查詢的公會列表
	//-------------------------------------------------------
	public S_GuildBaseData SearchGuildData (uint publicDBID)
	{
		S_GuildBaseData result = null;

		// This is a linear scan of the cache. The search and default setters both append without
		// checking for duplicates, so a guild can appear more than once, and the earliest added
		// copy is the one returned. Returns null when nothing matches.
		foreach (S_GuildBaseData baseData in this.m_SavedGuildList) {
			if (publicDBID == baseData.guildPublicID) {
				result = baseData;
				break;
			}
		}

		return result;
	}

	//-------------------------------------------------------
	//-- 取得公會菁英數
	//-------------------------------------------------------
	public int GetMyGuildElderCount()
	{
		// Requires SetMyGuildData to have run. The member list is fetched, or created empty, so a
		// guild with no cached members counts zero elders.
		List<S_GuildMemberData> list = GetMemberList(m_MyGuildData.guildDBID);
		int result = 0;
		
		foreach (S_GuildMemberData memberData in list) {
			if (memberData.title == Enum_MemberTitle.Enum_MemberTitle_Elder) {
				result += 1;
			}
		}
		
		return result;
	}

	//-------------------------------------------------------
	//-- 設定我的公會資料
	//-------------------------------------------------------
	public void SetMyGuildData (S_GuildBaseData baseData)
	{
		m_MyGuildData = baseData;
	}

	//-------------------------------------------------------
	//-- 設定查詢的公會資料
	//-------------------------------------------------------
	public void SetSearchGuildResult (S_GuildBaseData baseData)
	{
		// Search results are kept in two places: this list, which ClearSearchGuildList empties,
		// and the shared cache, which no method in this class clears.
		m_SearchGuildResult.Add(baseData);
		
		// 查詢過的公會也放到快取
		m_SavedGuildList.Add(baseData);
	}

	//-------------------------------------------------------
	//-- 清除查詢的公會資料
	//-------------------------------------------------------
	public void ClearSearchGuildList ()
	{
		m_SearchGuildResult.Clear();
	}

	//-------------------------------------------------------
	//-- 設定顯示的公會資料
	//-------------------------------------------------------
	public void SetDefaultGuildList (S_GuildBaseData baseData)
	{
		// The same guild can end up in the cache once from here and again from
		// SetSearchGuildResult.
		m_DefaultGuildList.Add(baseData);
		
		// 已經請求過的公會就先放到快取
		m_SavedGuildList.Add(baseData);
	}

	//-------------------------------------------------------
	//-- 清除顯示的公會資料
	//-------------------------------------------------------
	public void ClearDefaultGuildList ()
	{
		m_DefaultGuildList.Clear();
	}

	//-------------------------------------------------------
	//-- 取得顯示的公會個數
	//-------------------------------------------------------
	public int GetDefaultGuildListCount ()
	{
		return m_DefaultGuildList.Count;
	}

	//-------------------------------------------------------
	//-- 設定我的公會成員資料
	//-------------------------------------------------------
	public void SetMyMemberData (S_GuildMemberData memberData)
	{
		m_MyMemberData = memberData;	
	}

	//-------------------------------------------------------
	//-- 更新我的公會成員資料 - OpenID
	//-------------------------------------------------------
	public void UpdateMyMemberOpenID (string openID)
	{
		// Updates are dropped silently until SetMyMemberData has supplied a record. The record is
		// changed in place, so any member list holding that same object sees the new value.
		if (m_MyMemberData != null) {
			m_MyMemberData.openID = openID;
		}
	}
	
	//-------------------------------------------------------
	//-- 更新我的公會成員資料 - 遊戲等級
	//-------------------------------------------------------
	public void UpdateMyMemberGameLv (int gameLv)
	{
		if (m_MyMemberData != null) {
			m_MyMemberData.gameLv = gameLv;
		}
	}

	//-------------------------------------------------------
	//-- 更新我的公會成員資料 - PVP等級
	//-------------------------------------------------------
	public void UpdateMyMemberPvpExp (int pvpExp)
	{
		if (m_MyMemberData != null) {
			m_MyMemberData.pvpExp = pvpExp;
		}
	}

	//-------------------------------------------------------
	//-- 設定公會成員列表
	//-------------------------------------------------------
	public void SetMemberList (S_GuildMemberData memberData, int guildDBID)
	{
		// Appends without checking for an entry with the same roleDBID, so calling it twice for
		// one member leaves two entries.
		List<S_GuildMemberData> list = GetMemberList(guildDBID);
		list.Add(memberData);
	}
	
	//-------------------------------------------------------
	//-- 移除公會成員列表
	//-------------------------------------------------------
	public void RemoveMemberList (int roleDBID, int guildDBID)
	{
		List<S_GuildMemberData> list = null;
		// Uses TryGetValue directly rather than GetMemberList, so removing from an uncached guild
		// does nothing and creates no entry. Only the first entry with the matching roleDBID is
		// removed.
		m_SavedMemberList.TryGetValue(guildDBID.ToString(), out list);
		
		if (list == null)
		{
			return;
		}

		int index = list.FindIndex(x => x.roleDBID.Equals(roleDBID));
		if (index != -1)
		{
			list.RemoveAt(index);
		}
	}
	
	//-------------------------------------------------------
	//-- 更新公會成員列表
	//-------------------------------------------------------
	public void UpdateMemberList (S_GuildMemberData memberData, int guildDBID)
	{
		List<S_GuildMemberData> list = GetMemberList(guildDBID);
		// The member must already be in the list. Otherwise FindIndex returns -1 and the indexed
		// assignment throws ArgumentOutOfRangeException.
		int index = list.FindIndex(x => x.roleDBID.Equals(memberData.roleDBID));
		list[index] = memberData;
	}

	//-------------------------------------------------------
	//-- 取得公會成員列表
	//-------------------------------------------------------
	public List<S_GuildMemberData> GetMemberList (int guildDBID)
	{
		// Returns the live cached list, not a copy, so callers that add or remove items change the
		// cache. An unknown guild gets a new empty list stored under its key; for example,
		// guildDBID 12 is stored as "12".
		List<S_GuildMemberData> result = null;
		m_SavedMemberList.TryGetValue(guildDBID.ToString(), out result);

		if (result == null) {
			result = new List<S_GuildMemberData>();
			m_SavedMemberList.Add(guildDBID.ToString(), result);
		}

		return result;
	}

	//-------------------------------------------------------
	//-- 取得特定公會成員資料
	//-------------------------------------------------------
	public S_GuildMemberData GetMemberData (int guildDBID, int roleDBID)
	{
		List<S_GuildMemberData> list = GetMemberList(guildDBID);
		// List.Find returns null when no member matches. The error is only logged, and null is
		// still returned to the caller.
		S_GuildMemberData result = list.Find(x => x.roleDBID.Equals(roleDBID));
		
		if (result == null)
		{
			MinoLinUtility.DebugErrorLogForUnityEditor("GetMemberData - member data not found");
		}
		
		return result;
	}

	//-------------------------------------------------------
	//-- 清除特定公會成員列表
	//-------------------------------------------------------
	public void ClearMemberList (int guildDBID)
	{
		// In both branches the guild ends up with an empty list in the cache, so a later
		// GetMemberList finds an existing entry.
		List<S_GuildMemberData> list = null;
		m_SavedMemberList.TryGetValue(guildDBID.ToString(), out list);
		
		if (list == null) {
			list = new List<S_GuildMemberData>();
			m_SavedMemberList.Add(guildDBID.ToString(), list);
		} else {
			list.Clear();
		}
	}

	//-------------------------------------------------------
	//-- 取得公會編號
	//-------------------------------------------------------
	public int GetGuildDBIDByRoleDBID (int roleDBID)
	{
		// Returns the first guild, in dictionary order, whose cached list contains the role, or -1
		// when none does. The key is turned back into a number with int.Parse, which matches the
		// int.ToString keys this class writes.
		int result = -1;

		foreach (KeyValuePair<string, List<S_GuildMemberData>> pair in m_SavedMemberList)
		{
			List<S_GuildMemberData> list = pair.Value;

			for (int i = 0; i < list.Count; ++i)
			{
				S_GuildMemberData memberData = list[i];

				if (memberData.roleDBID == roleDBID)
				{
					result = int.Parse(pair.Key);
					break;
				}
			}

			// The inner break only leaves the member loop; this check stops the outer dictionary
			// loop as well.
			if (result != -1)
			{
				break;
			}
		}
		
		return result;
	}

	//-------------------------------------------------------
	//-- 更新雇傭兵資料列表
	//-------------------------------------------------------
	public void RefreshMercenaryList ()
	{
		// The list is rebuilt from scratch on every call, so members removed from the guild's list
		// also disappear from here.
		m_MercenaryDataList.Clear();

		List<S_GuildMemberData> memberList = GetMemberList(m_MyGuildData.guildDBID);

		foreach (S_GuildMemberData memberData in memberList) {
			// Skips members with a tmpID of 0 or less and skips the player's own record. The
			// second test compares object references, so it only excludes the very instance passed
			// to SetMyMemberData.
			if (memberData.tmpID > 0 && ((object)memberData != (object)m_MyMemberData)) {
				S_Citizen_Tmp citizenTmp = GameDataDB.CitizenDB.GetData(memberData.tmpID);
				
				// Members whose template is missing from CitizenDB are logged and left out of the
				// mercenary list.
				if (citizenTmp == null) {
					MinoLinUtility.DebugErrorLogForUnityEditor("GetMercenaryList - citizen template is null");
					continue;
				} else {
					MercenaryData mercenaryData		= new MercenaryData();
					
					mercenaryData.roleName			= memberData.roleName;
					mercenaryData.roleDBID			= memberData.roleDBID;
					mercenaryData.tmpID				= memberData.tmpID;
					mercenaryData.normalLV			= memberData.normalLV;
					mercenaryData.maxHP				= memberData.maxHP;
					mercenaryData.attack			= memberData.attack;
					mercenaryData.defense			= memberData.defense;

					mercenaryData.quility_MaxHP		= memberData.quility_MaxHP;
					mercenaryData.quility_Attack	= memberData.quility_Attack;
					mercenaryData.quility_Defense	= memberData.quility_Defense;

					// The fee comes from the template's star level and the member's level, as
					// traced in CalMercenaryFee.
					mercenaryData.cost				= CalMercenaryFee(citizenTmp.StarLV, mercenaryData.normalLV);
					
					m_MercenaryDataList.Add(mercenaryData);
				}
			}
		}
	}

	//-------------------------------------------------------
	//-- 取得雇傭兵資料
	//-------------------------------------------------------
	public MercenaryData GetMercenaryData (int roleDBID)
	{
		MercenaryData result = null;

		// Returns the first mercenary with the matching roleDBID, or null;
		// GetMercenaryDataWithRoleDBID gives the same result by looping.
		int index = m_MercenaryDataList.FindIndex(x => x.roleDBID.Equals(roleDBID));
		
		if (index != -1) {
			result = m_MercenaryDataList[index];
		}
		
		return result;
	}

	//-------------------------------------------------------
	//-- 取得雇傭兵資料 - RoleDBID
	//-------------------------------------------------------
	public MercenaryData GetMercenaryDataWithRoleDBID (int roleDBID)
	{
		MercenaryData result = null;
	
		// Returns the first match from the last RefreshMercenaryList, or null if none is found.
		foreach (MercenaryData mercenaryData in m_MercenaryDataList) {
			if (mercenaryData.roleDBID == roleDBID) {
				result = mercenaryData;
				break;
			}
		}
		
		return result;
	}

    //-------------------------------------------------------
    //-- 設定雇傭兵歷史紀錄
    //-------------------------------------------------------
    public void SetHireHistory(JSONPG_StoC_GuildHireHistory pg)
    {
        // Overwrites all 50 slots in order, with slot i taking dbid_i, so the array mirrors the
        // packet exactly.
        m_hireHistory[0] = pg.dbid_0;
        m_hireHistory[1] = pg.dbid_1;
        m_hireHistory[2] = pg.dbid_2;
        m_hireHistory[3] = pg.dbid_3;
        m_hireHistory[4] = pg.dbid_4;

        m_hireHistory[5] = pg.dbid_5;
        m_hireHistory[6] = pg.dbid_6;
        m_hireHistory[7] = pg.dbid_7;
        m_hireHistory[8] = pg.dbid_8;
        m_hireHistory[9] = pg.dbid_9;

        m_hireHistory[10] = pg.dbid_10;
        m_hireHistory[11] = pg.dbid_11;
        m_hireHistory[12] = pg.dbid_12;
        m_hireHistory[13] = pg.dbid_13;
        m_hireHistory[14] = pg.dbid_14;

        m_hireHistory[15] = pg.dbid_15;
        m_hireHistory[16] = pg.dbid_16;
        m_hireHistory[17] = pg.dbid_17;
        m_hireHistory[18] = pg.dbid_18;
        m_hireHistory[19] = pg.dbid_19;

        m_hireHistory[20] = pg.dbid_20;
        m_hireHistory[21] = pg.dbid_21;
        m_hireHistory[22] = pg.dbid_22;
        m_hireHistory[23] = pg.dbid_23;
        m_hireHistory[24] = pg.dbid_24;

        m_hireHistory[25] = pg.dbid_25;
        m_hireHistory[26] = pg.dbid_26;
        m_hireHistory[27] = pg.dbid_27;
        m_hireHistory[28] = pg.dbid_28;
        m_hireHistory[29] = pg.dbid_29;

        m_hireHistory[30] = pg.dbid_30;
        m_hireHistory[31] = pg.dbid_31;
        m_hireHistory[32] = pg.dbid_32;
        m_hireHistory[33] = pg.dbid_33;
        m_hireHistory[34] = pg.dbid_34;

        m_hireHistory[35] = pg.dbid_35;
        m_hireHistory[36] = pg.dbid_36;
        m_hireHistory[37] = pg.dbid_37;
        m_hireHistory[38] = pg.dbid_38;
        m_hireHistory[39] = pg.dbid_39;

        m_hireHistory[40] = pg.dbid_40;
        m_hireHistory[41] = pg.dbid_41;
        m_hireHistory[42] = pg.dbid_42;
        m_hireHistory[43] = pg.dbid_43;
        m_hireHistory[44] = pg.dbid_44;

        m_hireHistory[45] = pg.dbid_45;
        m_hireHistory[46] = pg.dbid_46;
        m_hireHistory[47] = pg.dbid_47;
        m_hireHistory[48] = pg.dbid_48;
        m_hireHistory[49] = pg.dbid_49;
    }

    //-------------------------------------------------------
    //-- 重置雇傭兵歷史紀錄
    //-------------------------------------------------------
    public void ResetHireHistory()
    {
        // Sets every slot to 0, the empty marker that AddHireHistory looks for.
        for (int i = 0; i < 50; ++i)
        {
            m_hireHistory[i] = 0;
        }
    }

    //-------------------------------------------------------
    //-- 增加雇傭兵歷史紀錄
    //-------------------------------------------------------
    public void AddHireHistory(int roleDBID)
    {
        int index = 0;
        for(; index < 50; ++index)
        {
            // Fills the first slot holding 0 or a negative value; for example, with slots 0 and 1
            // used, the role goes into slot 2. Adding a role that is already present stores a
            // second copy.
            if (m_hireHistory[index] <= 0)
            {
                m_hireHistory[index] = roleDBID;
                break;
            }
        }

        // index reaches 50 only when the loop found no free slot. In that case the role is not
        // recorded and only an editor error is logged.
        if (index == 50)
        {
            MinoLinUtility.DebugErrorLogForUnityEditor("AddHireHistory - no empty slot");
        }
    }

    //-------------------------------------------------------
    //-- 檢查該RoleDBID是否有請求雇傭
    //-------------------------------------------------------
    public bool CheckIfHiredFromRoleDBID(int roleDBID)
    {
        bool result = false;
        int[] hireHistory = m_hireHistory;

        // Scans all 50 slots, empty ones included, and reports whether any of them holds the given
        // roleDBID.
        foreach(int hiredRoleDBID in hireHistory)
        {
            if(hiredRoleDBID == roleDBID)
            {
                result = true;
                break;
            }
        }

        return result;
    }

    //-------------------------------------------------------
    //-- 同步公會數值資料
    //-------------------------------------------------------
    public void SyncValueData (JSONPG_StoC_GuildSync_Value pg)
	{
		// The first group of types changes fields of the player's own guild. They apply only when
		// that guild is loaded and iTargetDBID equals its guildDBID; updates for any other guild
		// are ignored. The last three types treat iTargetDBID as a roleDBID and update that member
		// within the player's guild.
		switch (pg.emType) {
		case ENUM_GuildSyncType.ENUM_GuildSyncType_ChiefRoleDBID:
		case ENUM_GuildSyncType.ENUM_GuildSyncType_MemberSize:
		case ENUM_GuildSyncType.ENUM_GuildSyncType_GuildFlag:
		case ENUM_GuildSyncType.ENUM_GuildSyncType_Icon1:
		case ENUM_GuildSyncType.ENUM_GuildSyncType_Icon2:
		case ENUM_GuildSyncType.ENUM_GuildSyncType_Icon3:
		case ENUM_GuildSyncType.ENUM_GuildSyncType_JoinLimit_PvpExp:
		case ENUM_GuildSyncType.ENUM_GuildSyncType_Lv:
		case ENUM_GuildSyncType.ENUM_GuildSyncType_Score:
		case ENUM_GuildSyncType.ENUM_GuildSyncType_Power:
		case ENUM_GuildSyncType.ENUM_GuildSyncType_Exp:
		case ENUM_GuildSyncType.ENUM_GuildSyncType_ChipA:
			if (m_MyGuildData != null && m_MyGuildData.guildDBID == pg.iTargetDBID) {
				switch (pg.emType) {
				case ENUM_GuildSyncType.ENUM_GuildSyncType_ChiefRoleDBID:
					m_MyGuildData.chiefRoleDBID = pg.iValue;
					break;
				case ENUM_GuildSyncType.ENUM_GuildSyncType_MemberSize:
					m_MyGuildData.memberSize = pg.iValue;
					break;
				case ENUM_GuildSyncType.ENUM_GuildSyncType_GuildFlag:
					// The flag arrives packed in one int and is unpacked by FlagConvertor into the
					// guildFlag field, which is passed by ref so it is written in place.
					FlagConvertor.IntToBit<S_GuildFlag>(pg.iValue, ref m_MyGuildData.guildFlag);
					break;
				case ENUM_GuildSyncType.ENUM_GuildSyncType_Icon1:
					m_MyGuildData.icon1 = pg.iValue;
					break;
				case ENUM_GuildSyncType.ENUM_GuildSyncType_Icon2:
					m_MyGuildData.icon2	= pg.iValue;
					break;
				case ENUM_GuildSyncType.ENUM_GuildSyncType_Icon3:
					m_MyGuildData.icon3 = pg.iValue;
					break;
				case ENUM_GuildSyncType.ENUM_GuildSyncType_JoinLimit_PvpExp:
					m_MyGuildData.joinLimit_PvpExp = pg.iValue;
					break;
				case ENUM_GuildSyncType.ENUM_GuildSyncType_Lv:
					m_MyGuildData.lv = pg.iValue;
					break;
				case ENUM_GuildSyncType.ENUM_GuildSyncType_Score:
					m_MyGuildData.score	= pg.iValue;
					break;
				case ENUM_GuildSyncType.ENUM_GuildSyncType_Power:
					m_MyGuildData.power = pg.iValue;
					break;
				case ENUM_GuildSyncType.ENUM_GuildSyncType_Exp:
					m_MyGuildData.exp = pg.iValue;
					break;
				case ENUM_GuildSyncType.ENUM_GuildSyncType_ChipA:
					m_MyGuildData.chipA = pg.iValue;
					break;
				default:
					break;
				}
			}
			break;
		case ENUM_GuildSyncType.ENUM_GuildSyncType_MemberTitle:
			UpdateGuildMemberTitle(pg.iTargetDBID, pg.iValue);
			break;

		case ENUM_GuildSyncType.ENUM_GuildSyncType_McBonus_Got:
			UpdateGuildMemberMcBonus_Got(pg.iTargetDBID, pg.iValue);
			break;

		case ENUM_GuildSyncType.ENUM_GuildSyncType_McBonus_Can:
			UpdateGuildMemberMcBonus_Can(pg.iTargetDBID, pg.iValue);
			break;

		default:
			break;
		}
	}
	
	//-------------------------------------------------------
	//-- 更新公會成員職位
	//-------------------------------------------------------
	private void UpdateGuildMemberTitle (int roleDBID, int title)
	{
		// The three member updaters share this pattern. They need SetMyGuildData to have run,
		// search only the player's own guild list, and do nothing when that list is empty or the
		// role is not in it.
		List<S_GuildMemberData> list = GetMemberList(m_MyGuildData.guildDBID);

		if (list.Count == 0)
		{
			return;
		}

		S_GuildMemberData memberData = list.Find(x => x.roleDBID == roleDBID);

		if (memberData == null)
		{
			return;
		}

		memberData.title = (Enum_MemberTitle)title;
	}

	public void UpdateGuildMemberMcBonus_Got (int roleDBID, int mcBonus_Got)
	{
		// Uses the same lookup as UpdateGuildMemberTitle, but writes mcBonus_Got instead of the
		// title.
		List<S_GuildMemberData> list = GetMemberList(m_MyGuildData.guildDBID);
		
		if (list.Count == 0)
		{
			return;
		}
		
		S_GuildMemberData memberData = list.Find(x => x.roleDBID == roleDBID);
		
		if (memberData == null)
		{
			return;
		}
		
		memberData.mcBonus_Got = mcBonus_Got;
	}

	public void UpdateGuildMemberMcBonus_Can (int roleDBID, int mcBonus_Can)
	{
		List<S_GuildMemberData> list = GetMemberList(m_MyGuildData.guildDBID);
		
		if (list.Count == 0)
		{
			return;
		}
		
		S_GuildMemberData memberData = list.Find(x => x.roleDBID == roleDBID);
		
		if (memberData == null)
		{
			return;
		}
		
		memberData.mcBonus_Can = mcBonus_Can;
	}
	
	//-------------------------------------------------------
	//-- 同步公會字串資料
	//-------------------------------------------------------
	public void SyncStringData (JSONPG_StoC_GuildSync_String pg)
	{
		// Writes straight into the player's guild, so SetMyGuildData must have run first; other
		// sync types are ignored.
		switch (pg.emType) {
		case ENUM_GuildSyncType.ENUM_GuildSyncType_ChiefRoleName:
			m_MyGuildData.chiefRoleName = string.Copy(pg.strValue);
			break;
		case ENUM_GuildSyncType.ENUM_GuildSyncType_Slogan:
			m_MyGuildData.slogan = string.Copy(pg.strValue);
			break;
		default:
			break;
		}
	}

	//-------------------------------------------------------
	//-- 計算雇傭兵的雇傭費用
	//-------------------------------------------------------
	public int CalMercenaryFee (int starLV, int normalLV)
	{
		// A level of 0 or below, in either argument, means no fee.
		if (starLV <= 0 || normalLV <= 0) {
			return 0;
		}

		// cost = (100 + 20 * (0.6 + 0.4 * star) * level^1.6) * 0.4. For star 3 and level 10: 0.6 +
		// 1.2 = 1.8, 10^1.6 is about 39.81, and 20 * 1.8 * 39.81 is about 1433.2. Adding 100 gives
		// 1533.2, and times 0.4 gives about 613.3.
		float cost = (100f + 20f * (0.6f + (float)starLV * 0.4f) * (float)System.Math.Pow((float)normalLV, 1.6f)) * 0.4f;
		// The cast truncates first, then the integer division and multiplication round down to a
		// multiple of 100, so 613 becomes 600.
		int result = (int)(cost) / 100 * 100;
		// Fees below 100 are raised to 100. For example, star 1 and level 1 give 48, which rounds
		// down to 0 and then becomes 100.
		result = System.Math.Max(100, result);

		return result;
	}
}
