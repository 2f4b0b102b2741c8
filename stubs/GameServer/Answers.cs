// Stand-in for the game's login ("policy") and game servers: what they answer. Packet ids and classes are
// the client's own (PacketID and the JSONPG_* classes of Project2, found by reflection), written and read
// with the client's converter (SwdJsonCovertor, LitJson). A request is answered by its result packet,
// success, with the request's fields copied onto the same-named fields; login by the role sync the client
// needs to reach the town; the preview of a PVE, PVP or event battle and a visit also by the other role's data,
// the creation of a guild also by the new guild's data, a summon also by the citizens its Gacha row's dice draw.
// No game rules of its own.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;
using LitJson;
using UnityEngine;

namespace GameServer
{
	public class Answers
	{
		// The player's account and role (one starting role for every account; the server keeps no accounts).
		const int ACCOUNT_DBID = 1;
		const int ROLE_DBID = 1;
		// A PVE stage's defender role: PVE_ROLE_DBID + stage id.
		const int PVE_ROLE_DBID = 1000000;
		// An event's defender role: EVENT_ROLE_DBID + event slot.
		const int EVENT_ROLE_DBID = 2000000;
		// The other role's roads: the Unit row of a lone road, the first road's GUID (the client keys roads by GUID).
		const int ROAD_ID = 2001010;
		const int ROAD_GUID = 100;
		// A rival's gold house (building index and GUID).
		const int RIVAL_GOLD_HOUSE = 2;
		// A PVE stage's first gold house (building index and GUID; the second is the next).
		const int PVE_GOLD_HOUSE = 2;
		// Every rival's and PVE stage's last logout time (PrepareCombat, StartPveGame).
		const uint RIVAL_LOGOUT_TIME = 1;
		// A starting role's PvP level, and its summons' gacha level.
		const int PVP_LV = 1;
		const int GACHA_LV = 1;
		// The new role's barrack and summon tower (building index and GUID).
		const int BARRACK = 50;
		const int SUMMON_TOWER = 51;
		// The guild the player creates.
		const int GUILD_DBID = 1;
		const string TIME_FORMAT = "yyyy/MM/dd HH:mm:ss";

		static readonly SwdJsonCovertor s_Converter = new SwdJsonCovertor();
		static readonly Dictionary<int, Type> s_Requests = new Dictionary<int, Type>();   // CtoS classes by PKID
		static readonly Dictionary<int, Type> s_Packets = new Dictionary<int, Type>();    // StoC classes by PKID
		static readonly Dictionary<string, Type> s_ByName = new Dictionary<string, Type>();

		readonly int m_GamePort;
		readonly string m_ClientVersion = "";
		readonly JsonData m_Castle;
		readonly JsonData m_Teleport;
		readonly JsonData m_GoldHouse;
		readonly JsonData m_Barrack;
		readonly JsonData m_SummonTower;
		readonly List<int> m_PveStages = new List<int>();
		readonly Dictionary<int, JsonData> m_Gacha = new Dictionary<int, JsonData>();	// Gacha rows by mall item
		readonly Dictionary<int, List<JsonData>> m_CitizensByStar = new Dictionary<int, List<JsonData>>();
		readonly System.Random m_Dice = new System.Random();
		int m_NextCitizenGUID = 1;

		static Answers()
		{
			// Every JSONPG_* class of the game with a PKID field set by its initialiser.
			foreach (Type type in typeof(PacketID).Assembly.GetTypes())
			{
				if (!type.IsClass || type.IsAbstract || !type.Name.TrimStart('_').StartsWith("JSONPG_"))
					continue;
				FieldInfo pkid = type.GetField("PKID");
				if (pkid == null || pkid.FieldType != typeof(int) || type.GetConstructor(Type.EmptyTypes) == null)
					continue;
				int id = (int)pkid.GetValue(Activator.CreateInstance(type));
				s_ByName[type.Name.TrimStart('_')] = type;
				if (id <= 0)
					continue;
				Dictionary<int, Type> table = type.Name.Contains("_CtoS_") ? s_Requests : s_Packets;
				if (!table.ContainsKey(id))
					table[id] = type;
			}
		}

		/// <summary>Reads what the answers need from the game's data (Resources): the client version in Setting,
		/// the castle, teleport, barrack and summon tower rows of the Unit table, the stages of the Pve table, the Gacha
		/// rows and the Citizen table's citizens by star.</summary>
		public Answers(int gamePort, Action<string> log)
		{
			m_GamePort = gamePort;
			XmlDocument setting = ReadSetting();
			if (setting != null)
			{
				XmlNode node = setting.SelectSingleNode("descendant::ClientVersion");
				m_ClientVersion = node != null ? node.InnerText.Trim() : "";
			}
			m_Castle = FirstUnit(ENUM_UnitType.ENUM_UnitType_Castle);
			m_GoldHouse = FirstUnit(ENUM_UnitType.ENUM_UnitType_Gold);
			m_Teleport = FirstUnit(ENUM_UnitType.ENUM_UnitType_Teleport);
			m_Barrack = FirstUnit(ENUM_UnitType.ENUM_UnitType_Barrack);
			m_SummonTower = FirstUnit(ENUM_UnitType.ENUM_UnitType_SummonTower);
			foreach (JsonData row in ReadTable("Pve"))
				m_PveStages.Add(ToInt(row, "GUID"));
			foreach (JsonData row in ReadTable("Gacha"))
				m_Gacha[ToInt(row, "GUID")] = row;
			foreach (JsonData row in ReadTable("Citizen"))
			{
				int star = ToInt(row, "StarLV");
				if (!m_CitizensByStar.ContainsKey(star))
					m_CitizensByStar[star] = new List<JsonData>();
				m_CitizensByStar[star].Add(row);
			}
			if (m_Castle == null)
				log?.Invoke("Resources/Assetbundles/DBF/Unit has no castle row: the client drops the starting castle");
		}

		public static string Serialize(object packet)
		{
			return s_Converter.serializeObject(packet);
		}

		#region login server
		public List<object> Login(int pkid, string json)
		{
			var answers = new List<object>();
			object request = Read(pkid, json);
			if (request is JSONPG_CtoS_RequestLogin login)
			{
				answers.Add(new JSONPG_StoC_GameServerInfo
				{
					Version_Android = m_ClientVersion,
					Version_IOS = m_ClientVersion,
					ServerName = "StandIn",
					WorldID = 1,
					IP = "127.0.0.1",
					Port = m_GamePort,
					AccountID = login.Account ?? "",
					SID = "standin",
				});
				return answers;
			}
			object result = Result(pkid, request);
			if (result is JSONPG_StoC_CreateAccountResult created)
				created.AccountName = ((JSONPG_CtoS_CreateAccount)request).AccontName ?? "";
			if (result != null)
				answers.Add(result);
			return answers;
		}
		#endregion

		#region game server
		public List<object> Game(int pkid, string json)
		{
			var answers = new List<object>();
			object request = Read(pkid, json);
			if (request is JSONPG_CtoS_RequestLogin login)
			{
				answers.Add(new JSONPG_StoC_LoginResult { LoginResult = (int)ENUM_PlayerLogin_Result.ENUM_PlayerLogin_Success });
				answers.Add(Blank(new JSONPG_StoC_AccountData
				{
					iAccountDBID = ACCOUNT_DBID,
					emAccountType = ENUM_AccountType.ENUM_AccountType_Null,
					strAccountName = login.Account,
					iMaxRoleCount = 1,
					iRoleSize = 1,
					iMainPlayer = 1,
				}));
				answers.Add(new JSONPG_StoC_LoadRoleDataResult { emResult = ENUM_LoadRoleDataResult.ENUM_LoadRoleDataRs_Success, iTimeZone = 0 });
				answers.Add(Blank(new JSONPG_StoC_RoleLoginData { iAccountDBID = ACCOUNT_DBID, iRoleDBID = ROLE_DBID, strRoleName = login.Account, iWorldID = 1 }));
				answers.Add(new JSONPG_StoC_RoleSync_OpenID { iRoleDBID = ROLE_DBID, strOpenID = "" });
				answers.AddRange(StartingRole(ROLE_DBID, login.Account));
				// The new role's barrack and summon tower, built, where the guide's summon and barrack tips lead.
				answers.Add(Building(ROLE_DBID, BARRACK, m_Barrack, 22, 22));
				answers.Add(Building(ROLE_DBID, SUMMON_TOWER, m_SummonTower, 26, 26));
				answers.Add(EmptyBarrack(ROLE_DBID));
				answers.Add(LoginBonus(ROLE_DBID));
				answers.Add(Blank(new JSONPG_StoC_RoleSync_RolePveData_All { iRoleDBID = ROLE_DBID }));
				foreach (int stage in m_PveStages)
					answers.Add(new JSONPG_StoC_RoleSync_RolePveLevelData { iRoleDBID = ROLE_DBID, iIndex = stage, iScore = -1 });
				answers.Add(new JSONPG_StoC_RoleSync_Done { iRoleDBID = ROLE_DBID, emGameState = ENUM_RoleGameState.ENUM_RoleGameState_Farm });
				return answers;
			}

			object result = Result(pkid, request);
			if (result != null)
				answers.Add(result);

			// A PVE battle: the stage's last logout time; on the preview, and on an attack whose request carries another
			// logout time (the client holds no or old data: an attack straight from the stage menu), the stage's defender
			// with two gold houses (2 and 3, the buildings the in-battle tutorials point at) by the road down to the castle,
			// away from the teleport, so that troops walk to them; then "data done" (an attack after the preview needs only
			// the result).
			if (request is JSONPG_CtoS_StartPveGame pve && result is JSONPG_StoC_StartPveGameResult pveResult)
			{
				pveResult.iPveRoleDBID = PVE_ROLE_DBID + pve.iTmpID;
				pveResult.uiLastLogoutTime = RIVAL_LOGOUT_TIME;
				if (pve.iType == 0 || pve.uiLastLogoutTime != RIVAL_LOGOUT_TIME)
				{
					string name = "PVE_" + (pve.iTmpID / 10 + 1) + "-" + (pve.iTmpID % 10 + 1) + "-1";
					answers.AddRange(Defender(pveResult.iPveRoleDBID, name, ENUM_AccountType.ENUM_AccountType_PVE));
					answers.Insert(answers.Count - 1, Building(pveResult.iPveRoleDBID, PVE_GOLD_HOUSE, m_GoldHouse, 34, 8));
					answers.Insert(answers.Count - 1, Building(pveResult.iPveRoleDBID, PVE_GOLD_HOUSE + 1, m_GoldHouse, 34, 12));
					answers.Add(new JSONPG_StoC_SendPveGameDataDone { iPveRoleDBID = pveResult.iPveRoleDBID });
				}
			}

			// A PVP (or practice, revenge) battle: the rival's last logout time; the rival's data on the preview, and
			// on an attack whose request carries another logout time (the client holds no or old data): its town and
			// a gold house by the road (in the practice, whose town is the player's own, between the road tutorial's roads by
			// the castle); the rival's buildings but the teleport as combat data (no loot, no bonus); then "data done".
			if (request is JSONPG_CtoS_PrepareCombat prepare && result is JSONPG_StoC_PrepareCombatResult prepared)
			{
				prepared.iAtkRoleDBID = ROLE_DBID;
				prepared.iDefRoleDBID = prepare.iRivalRoleDBID;
				prepared.iRivalPos = prepare.iPos;
				prepared.uiLastLogoutTime = RIVAL_LOGOUT_TIME;
				if (prepare.iType == 0 || prepare.uiLastLogoutTime != RIVAL_LOGOUT_TIME)
				{
					answers.AddRange(Defender(prepare.iRivalRoleDBID, "Rival" + prepare.iRivalRoleDBID, ENUM_AccountType.ENUM_AccountType_Null));
					answers.Insert(answers.Count - 1, Building(prepare.iRivalRoleDBID, RIVAL_GOLD_HOUSE, m_GoldHouse, prepare.iRivalRoleDBID == ROLE_DBID ? 32 : 34, prepare.iRivalRoleDBID == ROLE_DBID ? 15 : 8));
				}
				answers.Add(new JSONPG_StoC_DefBuildingCombatData { iBuildingGUID = 0 });
				answers.Add(new JSONPG_StoC_DefBuildingCombatData { iBuildingGUID = RIVAL_GOLD_HOUSE });
				answers.Add(new JSONPG_StoC_SendCombatDataDone { iDefRoleDBID = prepare.iRivalRoleDBID });
			}

			// An event battle (limited-time event in slot iPos): the event town's role (EVENT_ROLE_DBID + slot) and last
			// logout time and loot (100 gold, 100 SP); its data on the preview, and on an attack whose request carries
			// another logout time; its castle as combat data, holding the loot and an attack bonus (type 1); then "data done".
			if (request is JSONPG_CtoS_PrepareEventGame prepareEvent && result is JSONPG_StoC_PrepareEventGameResult preparedEvent)
			{
				int eventRole = EVENT_ROLE_DBID + prepareEvent.iPos;
				preparedEvent.iAtkRoleDBID = ROLE_DBID;
				preparedEvent.iDefRoleDBID = eventRole;
				preparedEvent.uiLastLogoutTime = RIVAL_LOGOUT_TIME;
				preparedEvent.iResGold = 100;
				preparedEvent.iResSP = 100;
				if (prepareEvent.iType == 0 || prepareEvent.uiLastLogoutTime != RIVAL_LOGOUT_TIME)
					answers.AddRange(Defender(eventRole, "Event" + prepareEvent.iPos, ENUM_AccountType.ENUM_AccountType_Null));
				answers.Add(new JSONPG_StoC_DefBuildingCombatData { iBuildingGUID = 0, iResGold = 100, iResSP = 100, iAtkBonus = 1 });
				answers.Add(new JSONPG_StoC_SendCombatDataDone { iDefRoleDBID = eventRole });
			}

			// A guild created: the new guild (id GUILD_DBID) and the player as its chief come before the
			// result, which carries the guild's id.
			if (request is JSONPG_CtoS_CreateGuild create && result is JSONPG_StoC_CreateGuildResult created)
			{
				created.iGuildDBID = GUILD_DBID;
				answers.Insert(0, Blank(new JSONPG_StoC_GuildBaseData
				{
					iWorldID = 1,
					iGuildDBID = GUILD_DBID,
					uiGuildPublicID = (uint)GUILD_DBID,
					strGuildName = create.strGuildName,
					iChiefRoleDBID = ROLE_DBID,
					iMemberSize = 1,
					iGuildFlagValue = create.iGuildFlagValue,
					strSlogan = create.strSlogan,
					iIcon1 = create.iIcon1,
					iIcon2 = create.iIcon2,
					iIcon3 = create.iIcon3,
					iJoinLimit_PvpExp = create.iJoinLimit_PvpExp,
					iLv = 1,
				}));
				answers.Insert(1, Blank(new JSONPG_StoC_GuildMemberData
				{
					iType = 0,
					iGuildDBID = GUILD_DBID,
					iRoleDBID = ROLE_DBID,
					emTitle = Enum_MemberTitle.Enum_MemberTitle_Chief,
				}));
			}

			// A summon (a mall item with a Gacha row): for each one bought, a new citizen that the row's dice draw and its
			// gacha result, before the purchase's result.
			if (request is JSONPG_CtoS_ItemMallBuy buy && result != null && m_Gacha.TryGetValue(buy.iItemDBFID, out JsonData gacha))
			{
				for (int i = 0; i < buy.iCount; i++)
				{
					JsonData citizen = Draw(gacha);
					if (citizen == null)
						continue;
					int guid = m_NextCitizenGUID++;
					answers.Insert(answers.Count - 1, Blank(new JSONPG_StoC_RoleSync_RoleCitizenData
					{
						iRoleDBID = ROLE_DBID, iIndex = guid, iGUID = guid, iNameID = 1, iCitizenID = ToInt(citizen, "GUID"),
						iNormalLV = 1, iBunkerGUID = -1, iBizGUID = -1,
						iMaxHP = ToInt(citizen, "MaxHP"), iAttack = ToInt(citizen, "Attack"), iDefense = ToInt(citizen, "Defense"),
					}));
					answers.Insert(answers.Count - 1, new JSONPG_StoC_GachaResult
					{
						emResult = ENUM_GachaResult.ENUM_GachaRs_Success, emType = ENUM_GachaType.ENUM_GachaType_Citizen,
						iGachaLv = GACHA_LV, iArgument = guid,
					});
				}
			}

			// A serial code: the stand-in holds no codes, so every code is one that doesn't exist.
			if (result is JSONPG_StoC_GetSerialRewardResult serial)
				serial.emResult = ENUM_GetSerialRewardResult.ENUM_GetSerialRewardRs_SerialNotExist;

			// A visit: the host's data comes before the result (the result starts the visit).
			if (request is JSONPG_CtoS_VisitSomeone visit && result != null)
			{
				int host = visit.iRoleDBID > 0 ? visit.iRoleDBID : ROLE_DBID + 1;
				answers.InsertRange(0, Defender(host, "Host" + host, ENUM_AccountType.ENUM_AccountType_Null));
			}
			return answers;
		}

		// A role's base data and buildings: the castle (building index 0) and the teleport (index 1), both built. The
		// player's stand by the road tutorial's four road cells (x 28..36, y 15), which join the castle's door to the teleport.
		List<object> StartingRole(int roleDBID, string roleName)
		{
			var packets = new List<object>();
			packets.Add(Blank(new JSONPG_StoC_RoleSync_BaseRoleData
			{
				iRoleDBID = roleDBID,
				strRoleName = roleName,
				iGold = 5000,
				iSP = 5000,
				// The caps the client holds gold and SP to (RoleSystem.AddGold, AddSP).
				iResGoldMax = 20000,
				iResSPMax = 20000,
				iItemMallPointP = 500,
				iMapExpandLv = 1,
				iGameLv = 1,
				iPvpLv = PVP_LV,
				iCastleLv = 1,
				iGachaLv_IM = 1,
				iGachaLv_SP = 1,
			}));
			int[] at = roleDBID == ROLE_DBID ? new[] { 33, 13, 28, 17 } : new[] { 30, 14, 30, 4 };
			packets.Add(Building(roleDBID, 0, m_Castle, at[0], at[1]));
			packets.Add(Building(roleDBID, 1, m_Teleport, at[2], at[3]));
			return packets;
		}

		// A Gacha row's draw: a roll of its dice (RandMin..RandMax) falls in one cell "star-n" by the cells' rates; the
		// citizen is the n-th of that star in the Citizen table. Null when the roll falls in no cell.
		JsonData Draw(JsonData gacha)
		{
			int roll = m_Dice.Next(ToInt(gacha, "RandMin"), ToInt(gacha, "RandMax") + 1);
			for (int star = 1; star <= 6; star++)
				for (int n = 1; n <= 20; n++)
				{
					int rate = ToInt(gacha, star + "-" + n);
					if (rate > 0 && (roll -= rate) <= 0)
						return m_CitizensByStar.TryGetValue(star, out List<JsonData> citizens) && n <= citizens.Count ? citizens[n - 1] : null;
				}
			return null;
		}

		// The player's empty barrack: every slot -1. (Another role's barrack would be a PVE stage's troops.)
		static object EmptyBarrack(int roleDBID)
		{
			var barrack = new JSONPG_StoC_RoleSync_RoleBarrackData_All { iRoleDBID = roleDBID };
			foreach (FieldInfo field in barrack.GetType().GetFields())
				if (field.Name.StartsWith("iCitizenGUID_"))
					field.SetValue(barrack, -1);
			return barrack;
		}

		// A new role's login bonus: day 1 (progress 1), nothing collected, the six gift boxes of its PvP level numbered as
		// the client numbers them on a reset (C_RoleDataEx.ResetLoginBonusData: 70000 + (level - 1) * 100 + day - 1).
		static object LoginBonus(int roleDBID)
		{
			int giftBox = 70000 + (PVP_LV - 1) * 100;
			return new JSONPG_StoC_RoleSync_RoleLoginBonusData_All
			{
				iRoleDBID = roleDBID,
				iPvpLv = PVP_LV,
				iProgress = 1,
				iGiftBoxTmpID_0 = giftBox,
				iGiftBoxTmpID_1 = giftBox + 1,
				iGiftBoxTmpID_2 = giftBox + 2,
				iGiftBoxTmpID_3 = giftBox + 3,
				iGiftBoxTmpID_4 = giftBox + 4,
				iGiftBoxTmpID_5 = giftBox + 5,
			};
		}

		// A building of a Unit table row, at full HP.
		object Building(int roleDBID, int index, JsonData unit, int x, int y)
		{
			return Blank(new JSONPG_StoC_RoleSync_RoleBuildingData
			{
				iRoleDBID = roleDBID,
				iIndex = index,
				iGUID = index,
				iBuildingID = ToInt(unit, "GUID"),
				iHP = ToInt(unit, "MaxHP"),
				x = x,
				y = y,
				bRoadConnect = 1,
				emState = ENUM_BuildingState.ENUM_BuildingState_Normal,
			});
		}

		List<object> Defender(int roleDBID, string accountName, ENUM_AccountType accountType)
		{
			var packets = new List<object>();
			packets.Add(Blank(new JSONPG_StoC_AccountData
			{
				iAccountDBID = roleDBID,
				emAccountType = accountType,
				strAccountName = accountName,
				iMaxRoleCount = 1,
				iRoleSize = 1,
				iMainPlayer = 0,
			}));
			packets.AddRange(StartingRole(roleDBID, accountName));
			packets.AddRange(Roads(roleDBID));
			packets.Add(new JSONPG_StoC_RoleSync_Done { iRoleDBID = roleDBID, emGameState = ENUM_RoleGameState.ENUM_RoleGameState_Farm });
			return packets;
		}

		// The other role's roads (2x2 each, anchored at their lower right tile), the way troops walk in a battle: from
		// the teleport's exit (30,2), where the portal stands, along x 32 down to the castle's right side (31, 11..12);
		// the player's own (the practice's town), the road tutorial's four, from the teleport's exit (28,15) past the castle.
		static List<object> Roads(int roleDBID)
		{
			var packets = new List<object>();
			int[,] at = roleDBID == ROLE_DBID ? new[,] { { 28, 15 }, { 30, 15 }, { 34, 15 }, { 36, 15 } }
				: new[,] { { 30, 2 }, { 32, 2 }, { 32, 4 }, { 32, 6 }, { 32, 8 }, { 32, 10 }, { 32, 12 } };
			for (int i = 0; i < at.GetLength(0); i++)
				packets.Add(new JSONPG_StoC_RoleSync_RoleRoadData { iRoleDBID = roleDBID, iIndex = ROAD_GUID + i, iGUID = ROAD_GUID + i, iRoadID = ROAD_ID, x = at[i, 0], y = at[i, 1] });
			return packets;
		}
		#endregion

		#region the generic answer
		// The request as its packet class, or null when the PKID names no request class.
		static object Read(int pkid, string json)
		{
			Type type;
			if (!s_Requests.TryGetValue(pkid, out type))
				return null;
			return s_Converter.deserializeObject(json, type);
		}

		/// <summary>The result class of a request class JSONPG_CtoS_X: JSONPG_StoC_XResult, JSONPG_StoC_XRs, else
		/// the StoC class whose PKID is the request's + 1; null when the request has none.</summary>
		public static Type ResultType(int pkid)
		{
			Type request;
			if (!s_Requests.TryGetValue(pkid, out request))
				return null;
			string name = request.Name.TrimStart('_').Replace("_CtoS_", "_StoC_");
			Type result;
			if (s_ByName.TryGetValue(name + "Result", out result) || s_ByName.TryGetValue(name + "Rs", out result))
				return result;
			s_Packets.TryGetValue(pkid + 1, out result);
			return result;
		}

		// The result packet: success, the request's fields copied onto same-named fields, the rest left blank.
		static object Result(int pkid, object request)
		{
			if (request == null)
				return null;
			Type type = ResultType(pkid);
			if (type == null)
				return null;
			object result = Activator.CreateInstance(type);
			foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (field.Name == "PKID")
					continue;
				FieldInfo from = request.GetType().GetField(field.Name, BindingFlags.Public | BindingFlags.Instance);
				if (from != null)
				{
					object value = Convert(from.GetValue(request), field.FieldType);
					if (value != null)
						field.SetValue(result, value);
				}
				else if (IsResultField(field))
				{
					field.SetValue(result, Success(field.FieldType));
				}
			}
			return Blank(result);
		}

		static bool IsResultField(FieldInfo field)
		{
			return field.Name.EndsWith("Result") || field.Name.EndsWith("Rs");
		}

		// The enum's success member (all are 1 in the game), or 1.
		static object Success(Type type)
		{
			if (type.IsEnum)
			{
				foreach (string name in Enum.GetNames(type))
					if (name.EndsWith("_Success"))
						return Enum.Parse(type, name);
				return Enum.ToObject(type, 1);
			}
			return System.Convert.ChangeType(1, type);
		}

		static object Convert(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value))
				return value;
			if (type.IsEnum && (value is Enum || value is IConvertible))
				return Enum.ToObject(type, System.Convert.ToInt64(value));
			if (type.IsPrimitive && value is IConvertible)
				return System.Convert.ChangeType(value is Enum ? System.Convert.ToInt64(value) : value, type);
			return null;
		}

		/// <summary>Fills the fields the client reads without a null check: strings (a time, named ...Time or
		/// ...CD, gets the server's time now) and arrays (empty).</summary>
		static object Blank(object packet)
		{
			string now = DateTime.UtcNow.ToString(TIME_FORMAT, CultureInfo.InvariantCulture);
			foreach (FieldInfo field in packet.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (field.GetValue(packet) != null)
					continue;
				if (field.FieldType == typeof(string))
					field.SetValue(packet, field.Name.EndsWith("Time") || field.Name.EndsWith("CD") ? now : "");
				else if (field.FieldType.IsArray)
					field.SetValue(packet, Array.CreateInstance(field.FieldType.GetElementType(), 0));
			}
			return packet;
		}
		#endregion

		#region game data
		static XmlDocument ReadSetting()
		{
			TextAsset text = Resources.Load("Setting", typeof(TextAsset)) as TextAsset;
			if (text == null || text.text.Length == 0)
				return null;
			var doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(text.text);
			return doc;
		}

		/// <summary>The login and game server ports in Resources/Setting: PolicyServerSetting/ServerPort, and
		/// GameServerSetting/ServerPort (else the login port + 1); 0 where there is none.</summary>
		public static void ReadPorts(out int loginPort, out int gamePort)
		{
			loginPort = 0;
			gamePort = 0;
			XmlDocument doc = ReadSetting();
			if (doc == null)
				return;
			XmlNode login = doc.SelectSingleNode("descendant::PolicyServerSetting/ServerPort");
			XmlNode game = doc.SelectSingleNode("descendant::GameServerSetting/ServerPort");
			if (login != null)
				int.TryParse(login.InnerText.Trim(), out loginPort);
			if (game == null || !int.TryParse(game.InnerText.Trim(), out gamePort))
				gamePort = loginPort > 0 ? loginPort + 1 : 0;
		}

		// A DBF table as the client reads it: one flat JSON object a line.
		static List<JsonData> ReadTable(string name)
		{
			var rows = new List<JsonData>();
			TextAsset text = Resources.Load("Assetbundles/DBF/" + name, typeof(TextAsset)) as TextAsset;
			if (text == null)
				return rows;
			foreach (string line in text.text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
				if (line.Trim().Length > 0)
					rows.Add(JsonMapper.ToObject(line));
			return rows;
		}

		// The Unit table row of a type with the lowest GUID (its first level); null when there is none.
		static JsonData FirstUnit(ENUM_UnitType type)
		{
			JsonData found = null;
			foreach (JsonData row in ReadTable("Unit"))
				if (ToInt(row, "Type") == (int)type && (found == null || ToInt(row, "GUID") < ToInt(found, "GUID")))
					found = row;
			return found;
		}

		static int ToInt(JsonData row, string key)
		{
			if (row == null || !row.IsObject || !row.ContainsKey(key))
				return 0;
			JsonData value = row[key];
			if (value.IsInt) return (int)value;
			if (value.IsLong) return (int)(long)value;
			int parsed;
			return value.IsString && int.TryParse((string)value, out parsed) ? parsed : 0;
		}
		#endregion
	}
}
