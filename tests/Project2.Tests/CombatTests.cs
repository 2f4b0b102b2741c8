using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Project2.Tests
{
	// Battles: the player attacks the rival the server lists (2001: castle, teleport, a gold house and roads),
	// with one swordsman (citizen 1) in the barrack. A test that enters a battle brings the game back to the town.
	[Collection("Game")]
	public class CombatTests
	{
		const int RIVAL = 2001;
		const int CITIZEN = 1;
		const int CASTLE = 0;
		const int GOLD_HOUSE = 2;

		readonly GameFixture m_Game;
		readonly List<string> m_Sent = new List<string>();

		public CombatTests(GameFixture game)
		{
			m_Game = game;
			m_Game.Server.Log = line => { if (line.StartsWith("game <- ")) lock (m_Sent) m_Sent.Add(line.Substring(8)); };
		}

		static C_RoleDataEx Role { get { return GameFixture.App.roleSystem.GetRoleData(); } }
		static CombatManager Combat { get { return GameFixture.App.combatManager; } }
		static GUIPVP Pvp { get { return Singleton<GUIPVP>.instance; } }
		static GUIHUDFight Hud { get { return GUIHUDFight.instance; } }

		// The packets the client sent with that PKID since the test began.
		List<string> Sent(int pkid)
		{
			lock (m_Sent)
				return m_Sent.Where(p => p.Contains("\"PKID\":" + pkid + "}") || p.Contains("\"PKID\":" + pkid + ",")).ToList();
		}

		static int Field(string packet, string name)
		{
			return int.Parse(Regex.Match(packet, "\"" + name + "\":(-?\\d+)").Groups[1].Value);
		}

		// What the player needs to attack: a barrack with the swordsman (of that attack), the rival in the PVP list (as
		// the server syncs them).
		void SetUpAttacker(int attack = 30)
		{
			int me = Role.roleDBID;
			if (!Role.buildingData.ContainsKey(50))
				m_Game.Server.Push(new JSONPG_StoC_RoleSync_RoleBuildingData { iRoleDBID = me, iIndex = 50, iGUID = 50, iBuildingID = 1100001, x = 22, y = 22, iHP = 1500, CreateTime = "", BuffEndTime = "", bRoadConnect = 1, emState = ENUM_BuildingState.ENUM_BuildingState_Normal });
			m_Game.Server.Push(new JSONPG_StoC_RoleSync_RoleCitizenData { iRoleDBID = me, iIndex = CITIZEN, iGUID = CITIZEN, iCitizenID = 2000101, iNormalLV = 1, iMaxHP = 300, iAttack = attack, iDefense = 10, iBunkerGUID = -1, iBizGUID = -1 });
			m_Game.Server.Push(new JSONPG_StoC_RoleSync_RoleBarrackData { iRoleDBID = me, iIndex = 0, iCitizenGUID = CITIZEN });
			m_Game.Server.Push(new JSONPG_StoC_RoleSync_RolePvpRivalData { iRoleDBID = me, iIndex = 0, iRivalRoleDBID = RIVAL, strRoleName = "Rival", strOpenID = "", strGuildName = "", iGameLv = 1 });
			Assert.True(GameFixture.RunUntil(() => Role.pvpRivalData.ContainsKey(0) && Role.pvpRivalData[0].rivalRoleDBID == RIVAL && Role.barrackData.citizenGUID[0] == CITIZEN && Role.citizenData.ContainsKey(CITIZEN) && Role.citizenData[CITIZEN].attack == attack, 5));
			Role.baseRoleData.protectEndTime = DateTime.Now.AddDays(-1);   // no protection to give up

			Project2App.GetGameSystemData().SetLastOpenPVPPVE(ENUM_PVPPVEType.PVP);
		}

		// The attack button opens the PVP menu; a tap on the rival's ball opens its confirm box.
		void PickRival()
		{
			GUIHUD.instance.m_AttackButton.SimulateClick();
			GameFixture.Run(0.2);
			Assert.True(Pvp.gameObject.activeSelf);
			tk2dUIItem ball = UnityEngine.Object.FindObjectsOfType<tk2dUIItem>().First(i => i.name == Pvp.m_SlotRefObj.name + RIVAL && i.gameObject.activeInHierarchy);
			Assert.True(ball.SimulateClick());
		}

		static bool InState(ENUM_CombatState state)
		{
			return GameFixture.App.GetCurrentGameState() is FightState && Combat.GetCombatData() != null && Combat.GetCombatData().state == state && Hud != null;
		}

		// From a battle's end (the PVP menu reopened over the battle scene) back to the town.
		static void ClosePvpToTown()
		{
			Assert.True(GameFixture.RunUntil(() => Pvp.gameObject.activeInHierarchy, 5));
			Assert.True(Pvp.m_CloseButton.SimulateClick());
			Assert.True(GameFixture.RunUntil(() => GameFixture.App.GetCurrentGameState() is MainState, 10));
			Assert.Equal(ENUM_GameMode.ENUM_GameMode_Manage, GameFixture.App.mapManager.GameMode);
		}

		// The PVP menu lists the rival; its preview asks the server, shows the rival's town in the battle scene,
		// and "back" returns to the menu (and the menu's close to the town).
		[Fact]
		public void PreviewsAPvpRival()
		{
			SetUpAttacker();
			PickRival();
			Assert.True(Pvp.m_BoxPreviewButton.SimulateClick());

			Assert.True(GameFixture.RunUntil(() => InState(ENUM_CombatState.ENUM_CombatState_BattlePreview), 10));
			string prepare = Sent(2104).Single();
			Assert.Equal(0, Field(prepare, "iType"));
			Assert.Equal(RIVAL, Field(prepare, "iRivalRoleDBID"));
			Assert.Equal(0, Field(prepare, "iPos"));
			S_CombatData combat = Combat.GetCombatData();
			Assert.True(combat.isPreview);
			Assert.Equal(ENUM_CombatSysType.ENUM_CombatSys_Pvp, combat.combatMode);
			Assert.Equal(RIVAL, combat.defRoleDBID);
			Assert.Equal(ENUM_GameMode.ENUM_GameMode_Combat, GameFixture.App.mapManager.GameMode);
			Assert.NotNull(GameFixture.App.mapManager.FindBuilding(GOLD_HOUSE));
			Assert.True(Hud.m_BattleConfirmMenu.activeSelf);
			Assert.Empty(Sent(2000));

			Assert.True(Hud.m_BackToMapMenuButton.SimulateClick());
			Assert.Null(Combat.GetCombatData());
			ClosePvpToTown();
		}

		// Under protection, the preview's fight button first asks whether to give it up; cancelled, the button takes
		// taps again and asks again.
		[Fact]
		public void FightButtonWorksAgainAfterTheProtectionBoxIsCancelled()
		{
			SetUpAttacker();
			Role.baseRoleData.protectEndTime = DateTime.Now.AddDays(1);
			try
			{
				PickRival();
				Assert.True(Pvp.m_BoxPreviewButton.SimulateClick());
				Assert.True(GameFixture.RunUntil(() => InState(ENUM_CombatState.ENUM_CombatState_BattlePreview), 10));
				GUIOKCancelBox box = Singleton<GUIOKCancelBox>.instance;
				for (int i = 0; i < 2; i++)
				{
					Assert.True(Hud.m_FightButton.SimulateClick(), "the fight button takes no tap");
					Assert.True(box.gameObject.activeSelf);
					Assert.Equal(string.Format(GameDataDB.StrID(4106), "Rival" + RIVAL), box.m_MessageText.UnwrappedText);
					GameFixture.Run(0.1);
					Assert.True(box.m_CancelButton.SimulateClick());
					GameFixture.Run(0.5);
				}
				Assert.Single(Sent(2104));   // the preview's only
			}
			finally
			{
				Role.baseRoleData.protectEndTime = DateTime.Now.AddDays(-1);
			}
			Assert.True(Hud.m_BackToMapMenuButton.SimulateClick());
			ClosePvpToTown();
		}

		// The preview of a player who owns a temple sets up the god power buttons; the fill-up button buys the
		// missing god powers for gems (item 2104); in a battle a god power's button casts it, and the fire stone hits a gold house it rolls through. With the free refreshes used up, the PVP menu offers a
		// refresh of the rival list for gems (item 2106).
		[Fact]
		public void RefreshesRivalsAndFillsUpGodPowersForGems()
		{
			const int TEMPLE = 52;
			int me = Role.roleDBID;
			SetUpAttacker();
			m_Game.Server.Push(new JSONPG_StoC_RoleSync_RoleBuildingData { iRoleDBID = me, iIndex = TEMPLE, iGUID = TEMPLE, iBuildingID = 1120001, x = 18, y = 26, iHP = 1500, CreateTime = "", BuffEndTime = "", bRoadConnect = 1, emState = ENUM_BuildingState.ENUM_BuildingState_Normal });
			m_Game.Server.Push(new JSONPG_StoC_RoleSync_RoleGodPower { iRoleDBID = me, iIndex = 0, iLv = 1, iNowCount = 1, iWaitCount = 0, iCreateOrder = 0, CreateTime = "1970/01/01 00:00:00", UpgradeTime = "1970/01/01 00:00:00" });
			Assert.True(GameFixture.RunUntil(() => Role.buildingData.ContainsKey(TEMPLE) && Role.godPower.ContainsKey(0), 5));
			Role.baseRoleData.refreshRivalListCount = 0;
			Role.baseRoleData.refreshRivalListCount_IM = 0;
			try
			{
				PickRival();
				Assert.True(Pvp.m_BoxPreviewButton.SimulateClick());
				Assert.True(GameFixture.RunUntil(() => InState(ENUM_CombatState.ENUM_CombatState_BattlePreview), 10));
				GameFixture.Run(0.3);
				Assert.True(Hud.m_GodPowerFillUpButton.SimulateClick());
				Assert.True(GameFixture.RunUntil(() => Sent(420).Any(p => p.Contains("\"iItemDBFID\":2104,")), 5));
				Assert.True(Hud.m_BackToMapMenuButton.SimulateClick());

				Assert.True(GameFixture.RunUntil(() => Pvp.gameObject.activeInHierarchy, 5));
				Pvp.UpdateRefreshButton();
				Assert.True(Pvp.m_GemRefreshButton.SimulateClick());
				Assert.True(Singleton<GUIItemMallConfirmBox>.instance.m_OKButton.SimulateClick());
				Assert.True(GameFixture.RunUntil(() => Sent(420).Any(p => p.Contains("\"iItemDBFID\":2106,")), 5));
				ClosePvpToTown();

				// In the battle, a tap on the fire stone's button starts the battle and casts it (its effect shows).
				PickRival();
				Assert.True(Pvp.m_BoxOKButton.SimulateClick());
				Assert.True(GameFixture.RunUntil(() => InState(ENUM_CombatState.ENUM_CombatState_BattleConfirm), 10));
				Assert.True(Hud.m_GodPowerButtonRefObj.transform.parent.Find("GodPower1Button/SkillButton").GetComponent<tk2dUIItem>().SimulateClick());
				Assert.Equal(ENUM_CombatState.ENUM_CombatState_Battling, Combat.GetCombatData().state);
				Assert.True(Hud.m_GodPowerUIEffectLeft[0].activeSelf);
				// Aimed by a finger put on the gold house and drawn along its row, the stone rolls through it and takes its HP down.
				Tile gold = GameFixture.App.mapManager.FindBuilding(GOLD_HOUSE).LocatedTile;
				GameFixture.Finger(gold.GetX(), gold.GetY());
				GameFixture.Finger(gold.GetX() + 4, gold.GetY());
				GameFixture.Lift();
				Assert.True(GameFixture.RunUntil(() => UnityEngine.Object.FindObjectOfType<GPFireStone>() == null, 5));
				Assert.Equal(750, Combat.GetBuildingCombatData(GOLD_HOUSE).hp);   // its skill hits once a cast, for 50
				EndBattle();
				Assert.True(GameFixture.RunUntil(() => Hud.m_CSMBackToMapMenuButton.SimulateClick(), 20));
				ClosePvpToTown();
			}
			finally
			{
				Role.baseRoleData.refreshRivalListCount = 3;
				if (Role.buildingData.ContainsKey(TEMPLE))
					GameFixture.App.mapManager.DestroyBuildingForUtility(TEMPLE);
			}
		}

		// An attack straight from the PVP menu (the client holds no preview, so the server sends the rival's
		// town again); a tap on the swordsman starts the battle and sends him through the portal; he walks to a
		// building and hits it until both buildings fall; three stars end the battle, the result goes to the server
		// and the summary shows; "back" returns to the PVP menu and the town.
		[Fact]
		public void RunsABattleToVictory()
		{
			SetUpAttacker(100);   // strong enough to win well within the 150 s also where frames are slow (its walk and blows lose time with each frame)
			PickRival();
			Assert.True(Pvp.m_BoxOKButton.SimulateClick());
			Assert.True(GameFixture.RunUntil(() => InState(ENUM_CombatState.ENUM_CombatState_BattleConfirm), 10));
			Assert.Equal(1, Field(Sent(2104).Single(), "iType"));
			Assert.Equal(150, Combat.GetCombatMaxTime());   // PVP: 150 s + 10 s for every two castle levels of the rival
			Assert.Equal(24, Combat.EnergyPoint);
			// The loot the server put in the rival's gold house.
			Combat.GetBuildingCombatData(GOLD_HOUSE).resGold = 300;
			Combat.GetCombatData().resGold = 300;

			Assert.True(Hud.BarrackSubMenus[0].citizenItems[0].citizenButton.SimulateClick());
			Assert.Equal(ENUM_CombatState.ENUM_CombatState_Battling, Combat.GetCombatData().state);
			Assert.Equal(21, Combat.EnergyPoint);   // a troop costs 3
			Assert.True(GameFixture.RunUntil(() => Sent(2000).Count == 1 && Combat.GetOffenseTroops().Count == 1 && Sent(2002).Count == 1, 5));
			Assert.Contains("\"CitizenGUIDs\":[1]", Sent(2002)[0]);

			Time.timeScale = 5;   // the battle and its summary at five times the speed
			try
			{
				Assert.True(GameFixture.RunUntil(() => Combat.GetBuildingCombatData(GOLD_HOUSE).hp < 800, 10));
				var troop = (AIOffenseTroops)Combat.GetOffenseTroops()[0].ai;
				Assert.Equal(GOLD_HOUSE, troop.m_TargetBuilding);
				Assert.Equal(0, (800 - Combat.GetBuildingCombatData(GOLD_HOUSE).hp) % 100);   // 100 attack, no defence
				// The gold house falls first: every building but the castle shares 75%; 50% and 75% give a star each.
				Assert.True(GameFixture.RunUntil(() => Combat.GetBuildingCombatData(GOLD_HOUSE).hp == 0, 30));
				S_CombatData combat = Combat.GetCombatData();
				Assert.Equal(75, combat.gotedPercent);
				Assert.Equal(2, combat.starCounter);
				Assert.True(GameFixture.RunUntil(() => combat.state == ENUM_CombatState.ENUM_CombatState_End, 60));
				Assert.Equal(3, combat.starCounter);
				Assert.Equal(100, combat.gotedPercent);
				Assert.Equal(300, combat.gotedGold);
				Assert.True(GameFixture.RunUntil(() => Sent(2008).Count == 2, 5));   // each building destroyed, with who hit it how hard
				Assert.Contains("\"GUIDs\":[1],\"TotalDmgs\":[800]", Sent(2008)[0]);

				Assert.True(GameFixture.RunUntil(() => Sent(2106).Count == 1 && Hud.m_CombatSummaryMenu.activeSelf, 10));
				string finish = Sent(2106)[0];
				Assert.Equal(3, Field(finish, "iScore"));
				Assert.Equal(100, Field(finish, "iDamagePercent"));
				Assert.Equal(300, Field(finish, "iGotGold"));
				Assert.Equal(2, Field(finish, "iBCountGot_All"));
				Assert.Equal(1, Field(finish, "iTroopCost"));
				Assert.True(GameFixture.RunUntil(() => Sent(2030).Count > 0, 5));   // the replay keys follow the result
				Assert.Equal("Pic_Win_Big_new", Hud.m_CSMLoseWinPic.CurrentSprite.name);

				Assert.True(GameFixture.RunUntil(() => Hud.m_CSMBackToMapMenuButton.SimulateClick(), 10));
			}
			finally
			{
				Time.timeScale = 1;
			}
			Assert.Null(Combat.GetCombatData());
			ClosePvpToTown();
		}

		// Ending a battle. Ended before anything was sent, cast or destroyed, it is given up: the server is told
		// to quit, no result is sent. With the castle alone destroyed (worth 25%, no star) the battle is lost: the
		// result goes to the server and the summary shows the loss.
		[Fact]
		public void QuitsOrLosesABattle()
		{
			SetUpAttacker();
			PickRival();
			Assert.True(Pvp.m_BoxOKButton.SimulateClick());
			Assert.True(GameFixture.RunUntil(() => InState(ENUM_CombatState.ENUM_CombatState_BattleConfirm), 10));
			EndBattle();
			Assert.True(GameFixture.RunUntil(() => Sent(2010).Count == 1, 5));
			Assert.Null(Combat.GetCombatData());
			Assert.Empty(Sent(2106));
			ClosePvpToTown();

			PickRival();
			Assert.True(Pvp.m_BoxOKButton.SimulateClick());
			Assert.True(GameFixture.RunUntil(() => InState(ENUM_CombatState.ENUM_CombatState_BattleConfirm), 10));
			Assert.True(Hud.BarrackSubMenus[0].citizenItems[0].citizenButton.SimulateClick());
			GameFixture.App.mapManager.FindBuilding(CASTLE).Kill();
			Assert.Equal(25, Combat.GetCombatData().gotedPercent);
			Assert.Equal(0, Combat.GetCombatData().starCounter);
			EndBattle();
			Time.timeScale = 5;
			try
			{
				Assert.True(GameFixture.RunUntil(() => Sent(2106).Count == 1 && Hud.m_CombatSummaryMenu.activeSelf, 10));
				Assert.Equal(0, Field(Sent(2106)[0], "iScore"));
				Assert.Equal(25, Field(Sent(2106)[0], "iDamagePercent"));
				Assert.Equal(1, Field(Sent(2106)[0], "iBCountGot_All"));
				Assert.Equal("Pic_Lose_Big_new", Hud.m_CSMLoseWinPic.CurrentSprite.name);
				Assert.Single(Sent(2010));
				Assert.True(GameFixture.RunUntil(() => Hud.m_CSMBackToMapMenuButton.SimulateClick(), 10));
			}
			finally
			{
				Time.timeScale = 1;
			}
			ClosePvpToTown();
		}

		// The end battle button and its confirm box's OK.
		static void EndBattle()
		{
			Assert.True(Hud.m_EndBattleButton.SimulateClick());
			Assert.True(Singleton<GUIOKCancelBox>.instance.m_OKButton.SimulateClick());
		}

		// A rival's attack on the player, as the server syncs the defence log: its combat id, stars and the defence
		// bonus (a gift box) the player may collect, -1 when taken; flags as the server packs them (1: revenge taken).
		void PushDefence(int index, int combatDBID, int score, int flags, int bonus = 70000, DateTime? time = null)
		{
			m_Game.Server.Push(new JSONPG_StoC_RoleSync_RoleCombatHistory
			{
				iRoleDBID = Role.roleDBID, iType = (int)ENUM_COMBAT_HISTORY_TYPE.DEFENCE, iIndex = index, uiCombatDBID = combatDBID.ToString(),
				CreateTime = (time ?? DateTime.Now).ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture),
				iScore = score, iDamagePercent = 50, iGotGold = 100, iBonusTmpID = bonus, iValue = flags,
				iRivalRoleDBID = RIVAL, strRivalRoleName = "Rival" + combatDBID, strRivalOpenID = "", strRivalGuildName = "", iRivalGameLv = 1,
			});
			Assert.True(GameFixture.RunUntil(() => Role.GetCombatHistoryDef_ByCombatDBID((ulong)combatDBID) != null, 5));
		}

		// The message menu's defence tab, and a button on the row of that combat (the row shows the rival's name).
		static tk2dUIItem DefenceLogButton(string button, int combatDBID)
		{
			if (!GUIMessage.m_IsAwake || !Singleton<GUIMessage>.instance.gameObject.activeSelf)
				Assert.True(GUIHUD.instance.m_MessageButton.SimulateClick());
			GUIMessage messages = Singleton<GUIMessage>.instance;
			GameFixture.Run(0.3);
			messages.m_TagToggleButtonGroup.SelectedIndex = (int)ENUM_MessageType.Defense;
			GameFixture.Run(0.2);
			return messages.m_DefenseDynamicListController.m_ScrollableArea.GetComponentsInChildren<tk2dUIItem>(true).Single(i => i.name == button
				&& i.transform.parent.parent.Find("PlayerContent/PlayerNameText").GetComponent<TextMesh>().text == "Rival" + combatDBID);
		}

		static void CloseMessages()
		{
			if (GUIMessage.m_IsAwake && Singleton<GUIMessage>.instance.gameObject.activeSelf)
				Singleton<GUIMessage>.instance.m_CloseButton.SimulateClick();
			GameFixture.Run(0.4);
		}

		// The defence log lists a rival's attack; its bonus is collected once (the server's answer marks it
		// taken, a second tap sends nothing); revenge is offered only when the rival won a star and it is not
		// taken yet, and it starts a preview of the rival's town, whose "back" leads to the town.
		[Fact]
		public void CollectsTheDefenceBonusAndTakesRevenge()
		{
			SetUpAttacker();
			PushDefence(0, 9001, 2, 0);
			PushDefence(1, 9002, 0, 0);
			try
			{
				Assert.True(DefenceLogButton("DefBonusButton", 9001).SimulateClick());
				Assert.True(GameFixture.RunUntil(() => Role.GetCombatHistoryDef_ByCombatDBID(9001).bonusTmpID == -1, 5));
				Assert.Contains("\"uiCombatDBID\":\"9001\"", Sent(2102).Single());
				// Collected: the row drops its bonus button, and the request is refused without asking the server.
				Assert.False(DefenceLogButton("DefBonusButton", 9001).gameObject.activeInHierarchy);
				Assert.False(JsonSlot_Combat.GetCombatDefBonus(9001));
				GameFixture.Run(0.3);
				Assert.Single(Sent(2102));

				Assert.False(DefenceLogButton("RevengeButton", 9002).enabled);   // the rival won no star
				CloseMessages();
				PushDefence(1, 9003, 1, 1);
				Assert.False(DefenceLogButton("RevengeButton", 9003).enabled);   // revenge taken
				Assert.True(DefenceLogButton("RevengeButton", 9001).SimulateClick());
				Assert.True(Singleton<GUIOKCancelBox>.instance.m_OKButton.SimulateClick());
				Assert.True(GameFixture.RunUntil(() => InState(ENUM_CombatState.ENUM_CombatState_BattlePreview), 10));
			}
			finally
			{
				CloseMessages();
			}
			string prepare = Sent(2104).Single();
			Assert.Equal((int)ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Revenge, Field(prepare, "emMode"));
			Assert.Contains("\"uiCombatDBID\":\"9001\"", prepare);
			Assert.Equal(RIVAL, Combat.GetCombatData().defRoleDBID);
			Assert.Equal(ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Revenge, Combat.GetCombatData().mode);

			Assert.True(Hud.m_BackToMapMenuButton.SimulateClick());
			Assert.True(GameFixture.RunUntil(() => GameFixture.App.GetCurrentGameState() is MainState, 10));
			Assert.Null(Combat.GetCombatData());
		}

		// A defence log longer than its view scrolls to its end and back, each row shown in turn (the rows older than
		// the other tests', which stay in view at the top).
		[Fact]
		public void DefenceLogScrollsThroughAllItsRows()
		{
			for (int i = 0; i < 25; i++)
				PushDefence(i, 9300 + i, 0, 0, -1, DateTime.Now.AddDays(-1));
			try
			{
				Assert.True(GUIHUD.instance.m_MessageButton.SimulateClick());
				GameFixture.Run(0.3);
				GUIMessage messages = Singleton<GUIMessage>.instance;
				messages.m_TagToggleButtonGroup.ToggleBtns[(int)ENUM_MessageType.Defense].uiItem.SimulateClick();
				GameFixture.Run(0.2);
				GUIMessage.BattleDynamicListController log = messages.m_DefenseDynamicListController;
				Assert.Equal(log.m_DisplayData.Select(h => h.rivalRoleName).OrderBy(n => n),
					GuildTests.ScrollThrough(log, row => row.Find("ButtonGraphic/PlayerContent/PlayerNameText").GetComponent<TextMesh>().text).OrderBy(n => n));
			}
			finally
			{
				CloseMessages();
			}
		}

		// What the server sends for the replay of the rival's attack on the player (after the GetReplay result):
		// the combat, the player's town as it was (castle, teleport, roads), the attacker's swordsman, the
		// castle's combat data and the recorded keys: the battle begins, the swordsman goes through the portal at
		// 0.5 s, the castle falls at 1 s, the battle ends at 1.5 s; then "data done".
		void PushReplay(int combatDBID)
		{
			int me = Role.roleDBID;
			var packets = new List<object>
			{
				new JSONPG_StoC_ReplayData
				{
					uiCombatDBID = combatDBID.ToString(), CreateTime = "", iScore = 3, iDamagePercent = 100,
					iRoleDBID_Atk = RIVAL, strRoleName_Atk = "Rival", iInitEnergy_Atk = 24, iGameLv_Atk = 1, iPvpLv_Atk = 1,
					iRoleDBID_Def = me, strRoleName_Def = Role.baseRoleData.roleName, iMapExpandLv_Def = 1, iGameLv_Def = 1, iPvpLv_Def = 1,
					strOpenID_Def = "", strGuildName_Def = "",
				},
			};
			foreach (KeyValuePair<int, S_BuildingData> building in Role.buildingData.Where(b => b.Key <= 1))
				packets.Add(new JSONPG_StoC_RoleSync_RoleBuildingData { iRoleDBID = me, iIndex = building.Key, iGUID = building.Key, iBuildingID = building.Value.tmpID, x = building.Value.x, y = building.Value.y, iHP = 3000, CreateTime = "", BuffEndTime = "", bRoadConnect = 1, emState = ENUM_BuildingState.ENUM_BuildingState_Normal });
			foreach (S_RoadData road in Role.roadData.Values.ToList())
				packets.Add(new JSONPG_StoC_RoleSync_RoleRoadData { iRoleDBID = me, iIndex = road.guid, iGUID = road.guid, iRoadID = road.tmpID, x = road.x, y = road.y });
			packets.Add(new JSONPG_StoC_RoleSync_RoleCitizenData { iRoleDBID = RIVAL, iIndex = CITIZEN, iGUID = CITIZEN, iCitizenID = 2000101, iNormalLV = 1, iMaxHP = 300, iAttack = 30, iDefense = 10, iBunkerGUID = -1, iBizGUID = -1 });
			packets.Add(new JSONPG_StoC_DefBuildingCombatData { iBuildingGUID = CASTLE });
			packets.Add(Key(0f, ENUM_ReplayKeyType.ENUM_ReplayKeyType_BeginCombat, 0));
			packets.Add(Key(0.5f, ENUM_ReplayKeyType.ENUM_ReplayKeyType_SendTroops, CITIZEN));
			packets.Add(Key(1f, ENUM_ReplayKeyType.ENUM_ReplayKeyType_DefenseBuildingDestroyed, CASTLE));
			packets.Add(Key(1.5f, ENUM_ReplayKeyType.ENUM_ReplayKeyType_EndCombat, 0));
			packets.Add(new JSONPG_StoC_SendReplayDataDone());
			foreach (object packet in packets)
				m_Game.Server.Push(packet);
		}

		static JSONPG_StoC_ReplayKeyData Key(float time, ENUM_ReplayKeyType type, int source)
		{
			return new JSONPG_StoC_ReplayKeyData { fTime = time, iType = (int)type, iSourceID = source, strTargetID = "" };
		}

		// The replay button of a defence asks the server for the record (not again within 10 s); the record
		// plays in the battle scene as a PVP battle with nothing sent to the server: the swordsman comes out, the castle falls,
		// three stars; the speed button cycles 1x, 2x, 4x; the summary's "back" returns to the town.
		[Fact]
		public void ReplaysADefence()
		{
			SetUpAttacker();
			PushDefence(0, 9101, 3, 0, -1);   // its bonus taken: the row offers the replay
			try
			{
				Assert.True(DefenceLogButton("ReplayButton", 9101).SimulateClick());
				Assert.True(GameFixture.RunUntil(() => Combat.m_ReplayFlag == 1, 5));
				Assert.Contains("\"uiCombatDBID\":\"9101\"", Sent(2040).Single());
				Assert.False(JsonSlot_Combat.GetReplay(9101));   // 10 s to wait
				PushReplay(9101);
				UnityEngine.StandIn.Player.Run(3);   // its first seconds at the game's own 30 frames a second, as the program's start runs them
				Assert.True(GameFixture.RunUntil(() => GameFixture.App.GetCurrentGameState() is FightState && Hud != null && Combat.IsReplayMode, 10));
			}
			finally
			{
				CloseMessages();
			}
			Assert.Equal(0, Combat.m_ReplayFlag);
			Assert.Equal(ENUM_CombatSysType.ENUM_CombatSys_Pvp, Combat.GetCombatData().combatMode);
			Assert.Single(Sent(2040));
			Assert.Equal(RIVAL, Combat.m_ReplayRoleDBID_Atk);
			Assert.Equal(2000101, Combat.OffenseSideRoleData.citizenData[CITIZEN].tmpID);   // the attacker's swordsman
			try
			{
				Assert.True(Hud.m_ReplaySpeedUpButton.SimulateClick());
				Assert.Equal(2f, Time.timeScale);
				Assert.True(Hud.m_ReplaySpeedUpButton.SimulateClick());
				Assert.Equal(4f, Time.timeScale);
				Assert.True(GameFixture.RunUntil(() => Combat.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_Replaying, 10));
				Assert.True(GameFixture.RunUntil(() => Combat.GetOffenseTroops().Count == 1, 5));
				Assert.True(GameFixture.RunUntil(() => Combat.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_End, 5));
				Assert.Equal(3, Combat.GetCombatData().starCounter);
				Assert.Equal(100, Combat.GetCombatData().gotedPercent);
				Assert.True(GameFixture.RunUntil(() => Hud.m_ReplaySummaryMenu.activeSelf, 10));
				Assert.Equal(1f, Time.timeScale);
			}
			finally
			{
				Time.timeScale = 1;
			}
			Assert.Empty(Sent(2000));
			Assert.Empty(Sent(2002));
			Assert.Empty(Sent(2008));
			Assert.Empty(Sent(2106));
			Assert.True(Hud.m_RSMBackToMapMenuButton.SimulateClick());
			Assert.True(GameFixture.RunUntil(() => GameFixture.App.GetCurrentGameState() is MainState, 10));
			Assert.Null(Combat.GetCombatData());
			Assert.True(Role.buildingData.ContainsKey(CASTLE));
		}

		// Battle tactics. The advance is locked until a building falls. The targeting strike, cast on a
		// building (the tap on it) with no troop near, is called off and not counted; cast with the swordsman near,
		// it orders him to that building, is counted in the result and waits 10 s before it can be used again.
		// Once a building has fallen, the advance moves the portal to a road it opened.
		[Fact]
		public void UsesTheTargetingTactic()
		{
			SetUpAttacker();
			PickRival();
			Assert.True(Pvp.m_BoxOKButton.SimulateClick());
			Assert.True(GameFixture.RunUntil(() => InState(ENUM_CombatState.ENUM_CombatState_BattleConfirm), 10));
			Assert.False(Hud.m_AdvanceTacticalButton.button.enabled);

			Assert.True(Hud.m_TargetingTacticalButton.button.SimulateClick());
			Assert.Equal(ENUM_CombatState.ENUM_CombatState_Battling, Combat.GetCombatData().state);
			Assert.True(Combat.IsTacticalCasting());
			Assert.False(Hud.m_TargetingTacticalButton.button.enabled);
			TapWithTheTactic(CASTLE);
			Assert.True(GameFixture.RunUntil(() => Hud.m_TargetingTacticalButton.button.enabled, 2));
			Assert.False(Combat.IsTacticalCasting());

			Assert.True(Hud.BarrackSubMenus[0].citizenItems[0].citizenButton.SimulateClick());
			Assert.True(GameFixture.RunUntil(() => Combat.GetOffenseTroops().Count == 1, 5));
			var troop = (AIOffenseTroops)Combat.GetOffenseTroops()[0].ai;
			Assert.True(GameFixture.RunUntil(() => troop.m_TargetBuilding == GOLD_HOUSE, 5));
			Assert.True(Hud.m_TargetingTacticalButton.button.SimulateClick());
			TapWithTheTactic(CASTLE);
			Assert.Equal(CASTLE, troop.m_TargetBuilding);
			Assert.False(Combat.IsTacticalCasting());
			Time.timeScale = 5;
			try
			{
				Assert.True(GameFixture.RunUntil(() => Hud.m_TargetingTacticalButton.colddownProgressBar.Value >= 0.75f, 2));   // 7.5 s of its 10
				Assert.False(Hud.m_TargetingTacticalButton.button.enabled);
				Assert.True(GameFixture.RunUntil(() => Hud.m_TargetingTacticalButton.button.enabled, 2));

				GameFixture.App.mapManager.FindBuilding(GOLD_HOUSE).Kill();
				Assert.True(Hud.m_AdvanceTacticalButton.button.enabled);
				// The advance, aimed by a finger's tap on a road the fall has opened, moves the portal there.
				Transform portal = GameObject.Find("Portal(Clone)").transform;
				Tile road = null;
				Assert.True(GameFixture.RunUntil(() => (road = Combat.DefenseSideRoleData.roadData.Values.Select(r => GameFixture.App.mapManager.GetTile((uint)r.x, (uint)r.y))
					.FirstOrDefault(t => t.IsRoadOccupied() && t.transform.position.y + 48 != portal.position.y)) != null, 2));
				Assert.True(Hud.m_AdvanceTacticalButton.button.SimulateClick());
				GameFixture.Finger(road.GetX(), road.GetY());
				GameFixture.Lift();
				Assert.Equal(road.transform.position + new Vector3(0, 48, -0.1f), portal.position);
				EndBattle();
				Assert.True(GameFixture.RunUntil(() => Sent(2106).Count == 1 && Hud.m_CombatSummaryMenu.activeSelf, 10));
				Assert.Equal(1, Field(Sent(2106)[0], "iTacticalCostA"));
				Assert.True(GameFixture.RunUntil(() => Hud.m_CSMBackToMapMenuButton.SimulateClick(), 10));
			}
			finally
			{
				Time.timeScale = 1;
			}
			ClosePvpToTown();
		}

		// A finger's tap on a building while the targeting strike is cast: the strike's circle shows on it, then it is cast on it.
		static void TapWithTheTactic(int building)
		{
			Tile tile = GameFixture.App.mapManager.FindBuilding(building).LocatedTile;
			GameFixture.Finger(tile.GetX(), tile.GetY());
			GameFixture.Lift();
		}
	}

	// The opening battle. On a fresh save (the fixture's start skips it at once, by its skip button) it plays before
	// the login: the story, then the recorded battle (the swordsmen come through the portal) with nothing sent.
	[Collection("Restart")]
	public class OpeningBattleTests
	{
		readonly List<string> m_Lines = new List<string>();

		public OpeningBattleTests(GameFixture game)
		{
			game.Server.Log = line => { lock (m_Lines) m_Lines.Add(line); };
		}

		bool Seen(string prefix)
		{
			lock (m_Lines)
				return m_Lines.Exists(l => l.StartsWith(prefix));
		}

		// Not skipped, it plays to its record's end (the buildings fall, the troops' AI stops, then the end): marked
		// played, it logs out into the login and the town.
		[Fact]
		public void TheOpeningBattlePlayedToItsEndLogsIn()
		{
			Project2App before = GameFixture.App;
			Project2App.GetGameSystemData().IsOpenningBattlePlayed = false;   // as a fresh save has it
			before.GameLogOut(true);
			Assert.True(GameFixture.RunUntil(() => GameFixture.App != before && GameFixture.App != null && GameFixture.App.GetCurrentGameState() is FightState
				&& GameFixture.App.combatManager.GetCombatData() != null && GameFixture.App.combatManager.GetOffenseTroops() != null
				&& GameFixture.App.combatManager.GetOffenseTroops().Count > 0, 60));
			Project2App opening = GameFixture.App;
			CombatManager combat = opening.combatManager;
			Assert.True(combat.IsReplayMode);
			Assert.Equal(ENUM_CombatState.ENUM_CombatState_OpenningBattle, combat.GetCombatData().state);
			Assert.Equal(ENUM_CombatSysType.ENUM_CombatSys_Pvp, combat.GetCombatData().combatMode);
			Assert.True(GUIHUDFight.instance.m_SkipOpenningBattleButton.gameObject.activeInHierarchy);
			Assert.False(Seen("login <- "));
			Assert.False(Seen("game <- "));
			Time.timeScale = 10;   // the battle at ten times the speed; its end restores it
			try
			{
				Assert.True(GameFixture.RunUntil(() => GameFixture.App != opening && GameFixture.App != null && GameFixture.App.GetCurrentGameState() is MainState, 90), "the town was not entered");
			}
			finally
			{
				Time.timeScale = 1;
			}
			Assert.True(Project2App.GetGameSystemData().IsOpenningBattlePlayed);
			Assert.True(Seen("login <- "));
		}
	}
}
