using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Project2.Tests
{
	[Collection("Game")]
	public class PveTests
	{
		readonly GameFixture m_Game;

		public PveTests(GameFixture game)
		{
			m_Game = game;
		}

		static C_RoleDataEx Role { get { return GameFixture.App.roleSystem.GetRoleData(); } }

		// The packets the server sees from now on ("game <- {json}") and sends ("game -> {json}").
		List<string> Record()
		{
			var lines = new List<string>();
			m_Game.Server.Log = line => { lock (lines) lines.Add(line); };
			return lines;
		}

		// A barrack (the combat tests' one, building index 50) with a citizen (941, strong enough to take a stage in its
		// time) in its fourth slot, as the server sends them: the PVE map lets only a role with troops fight.
		void EnsureTroops()
		{
			int me = Role.roleDBID;
			if (!Role.buildingData.ContainsKey(50))
				m_Game.Server.Push(new JSONPG_StoC_RoleSync_RoleBuildingData { iRoleDBID = me, iIndex = 50, iGUID = 50, iBuildingID = 1100001, x = 22, y = 22, iHP = 1500, CreateTime = "", BuffEndTime = "", bRoadConnect = 1, emState = ENUM_BuildingState.ENUM_BuildingState_Normal });
			m_Game.Server.Push(new JSONPG_StoC_RoleSync_RoleCitizenData { iRoleDBID = me, iIndex = 941, iGUID = 941, iNameID = 1, iCitizenID = 2000101, iNormalLV = 1, iMaxHP = 300, iAttack = 100, iDefense = 10, iBunkerGUID = -1, iBizGUID = -1 });
			m_Game.Server.Push(new JSONPG_StoC_RoleSync_RoleBarrackData { iRoleDBID = me, iIndex = 3, iCitizenGUID = 941 });
			Assert.True(GameFixture.RunUntil(() => Role.barrackData.citizenGUID[3] == 941, 5));
		}

		static bool InState<T>() { return GameFixture.App.GetCurrentGameState() is T; }

		static string SentLine(List<string> lines, string part)
		{
			lock (lines)
				return lines.FirstOrDefault(l => l.StartsWith("game <- ") && l.Contains(part));
		}

		// Taps OK on whatever messages are up.
		static void DismissMessages()
		{
			GUIMessageBox message = Singleton<GUIMessageBox>.instance;
			for (int i = 0; i < 10 && message.gameObject.activeInHierarchy; i++)
			{
				message.m_OKButton.SimulateClick();
				GameFixture.Run(0.1);
			}
		}

		// The HUD's attack button with PVE last opened: the PVE map, a moment to lay it out.
		static GUIPVE OpenPveMap()
		{
			Project2App.GetGameSystemData().SetLastOpenPVPPVE(ENUM_PVPPVEType.PVE);
			GUIHUD.instance.m_AttackButton.SimulateClick();
			GameFixture.Run(0.2);
			return Singleton<GUIPVE>.instance;
		}

		static tk2dUIItem StageBall(GUIPVE pve, int stage)
		{
			return pve.m_SlotRefObj.transform.parent.Find(pve.m_SlotRefObj.name + stage).GetComponent<tk2dUIItem>();
		}

		// The attack button opens the PVE map; a stage's ball opens its confirm box (a stage whose
		// prerequisite has no star can't be fought); the preview shows the stage's town, its fight button starts
		// the battle; ending it before sending troops goes back to the map, and the map's close button to the town.
		[Fact]
		public void PreviewsFightsAndLeavesAStage()
		{
			var sent = Record();
			EnsureTroops();
			GUIPVE pve = OpenPveMap();
			Assert.True(pve.gameObject.activeInHierarchy);

			// Stage 2 needs a star on stage 1.
			StageBall(pve, 1).SimulateClick();
			Assert.True(pve.m_AttackConfirmBox.activeInHierarchy);
			Assert.False(pve.m_BoxOKButton.enabled);
			Assert.False(pve.m_BoxPreviewButton.enabled);

			StageBall(pve, 0).SimulateClick();
			Assert.True(pve.m_BoxPreviewButton.enabled);
			Assert.Equal(Role.CalPveLootMax_Gold(GameDataDB.PveDB.GetData(0), 0).ToString("N0"), pve.m_StageGoldNumberText.text);
			pve.m_BoxPreviewButton.SimulateClick();
			Assert.True(GameFixture.RunUntil(() => InState<FightState>(), 10));
			CombatManager combat = GameFixture.App.combatManager;
			Assert.Equal(ENUM_CombatSysType.ENUM_CombatSys_Pve, combat.GetCombatData().combatMode);
			Assert.True(combat.GetCombatData().isPreview);
			Assert.NotNull(SentLine(sent, "\"PKID\":2500,\"iType\":0,\"iTmpID\":0"));
			GameFixture.Run(0.3);

			GUIHUDFight.instance.m_FightButton.SimulateClick();
			Assert.True(GameFixture.RunUntil(() => combat.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_BattleConfirm, 5));
			Assert.False(combat.GetCombatData().isPreview);
			Assert.NotNull(SentLine(sent, "\"PKID\":2500,\"iType\":1,\"iTmpID\":0"));

			GUIHUDFight.instance.m_EndBattleButton.SimulateClick();
			Singleton<GUIOKCancelBox>.instance.m_OKButton.SimulateClick();
			Assert.True(GameFixture.RunUntil(() => pve.gameObject.activeInHierarchy, 5));
			Assert.Null(combat.GetCombatData());
			pve.m_CloseButton.SimulateClick();
			Assert.True(GameFixture.RunUntil(() => InState<MainState>(), 10));
			GameFixture.Run(0.3);
		}

		// A stage fought to its end: the troop sent from the barrack walks to the stage's buildings and hits
		// them (on its attack clip's frame) until they fall, the battle ends, the reward is asked for and the summary
		// shows it; no exception is logged.
		[Fact]
		public void WinsAStageAndGetsItsReward()
		{
			var sent = Record();
			EnsureTroops();
			GUIPVE pve = OpenPveMap();
			CombatManager combat = AttackStage(pve, 0);
			Assert.True(GameFixture.RunUntil(() => GUIHUDFight.instance != null, 10));
			S_CombatData data = combat.GetCombatData();
			int castleHP = combat.GetBuildingCombatData(0).hp;
			UIItemBarrackCitizen troop = GUIHUDFight.instance.BarrackSubMenus[0].citizenItems.First(c => c.guid == 941);
			var exceptions = new List<string>();
			LogCallback log = (text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text); };
			Application.logMessageReceived += log;
			Assert.True(troop.citizenButton.SimulateClick());

			Time.timeScale = 10;
			try
			{
				Assert.True(GameFixture.RunUntil(() => combat.GetBuildingCombatData(0).hp < castleHP, 20), "the castle was not hit");
				Assert.True(GameFixture.RunUntil(() => data.state == ENUM_CombatState.ENUM_CombatState_End, 60), "the battle did not end");
				Assert.Equal(100, data.gotedPercent);
				Assert.Equal(0, combat.GetBuildingCombatData(0).hp);
				Assert.True(GameFixture.RunUntil(() => SentLine(sent, "\"PKID\":2503") != null && GUIHUDFight.instance.m_CombatSummaryMenu.activeSelf, 10), "no reward");
				Assert.True(GameFixture.RunUntil(() => GUIHUDFight.instance.m_CSMBackToMapMenuButton.SimulateClick(), 10));
			}
			finally
			{
				Time.timeScale = 1;
				Application.logMessageReceived -= log;
			}
			Assert.Empty(exceptions);
			Assert.True(GameFixture.RunUntil(() => pve.gameObject.activeInHierarchy, 10));
			pve.m_CloseButton.SimulateClick();
			Assert.True(GameFixture.RunUntil(() => InState<MainState>(), 10));
			GameFixture.Run(0.3);
		}

		// Rules: a role with no troops in its barrack is sent to the barrack instead of a battle; a stage
		// attacked straight from its confirm box loads the stage's town and goes to the battle confirm.
		[Fact]
		public void AttacksAStageOnlyWithTroops()
		{
			var sent = Record();
			EnsureTroops();
			for (int slot = 0; slot < 16; slot++)
				m_Game.Server.Push(new JSONPG_StoC_RoleSync_RoleBarrackData { iRoleDBID = Role.roleDBID, iIndex = slot, iCitizenGUID = -1 });
			Assert.True(GameFixture.RunUntil(() => Role.barrackData.citizenGUID.All(g => g == -1), 5));
			GUIPVE pve = OpenPveMap();
			GUIMessageBox message = Singleton<GUIMessageBox>.instance;
			DismissMessages();
			StageBall(pve, 0).SimulateClick();
			pve.m_BoxOKButton.SimulateClick();
			Assert.True(message.gameObject.activeInHierarchy);
			GameFixture.Run(0.3);
			Assert.Null(SentLine(sent, "\"PKID\":2500"));
			// The message's OK takes the player to the barrack; closing it comes back to the map.
			message.m_OKButton.SimulateClick();
			GUIBarrack barrack = Singleton<GUIBarrack>.instance;
			Assert.True(barrack.gameObject.activeInHierarchy);
			Assert.False(pve.gameObject.activeInHierarchy);
			GameFixture.Run(0.1);
			barrack.m_CloseButton.SimulateClick();
			Assert.True(pve.gameObject.activeInHierarchy);
			GameFixture.Run(0.3);
			DismissMessages();

			EnsureTroops();
			StageBall(pve, 0).SimulateClick();
			pve.m_BoxOKButton.SimulateClick();
			Assert.True(GameFixture.RunUntil(() => InState<FightState>(), 10));
			CombatManager combat = GameFixture.App.combatManager;
			Assert.True(GameFixture.RunUntil(() => combat.GetCombatData() != null && combat.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_BattleConfirm, 5));
			Assert.Equal(1000000, combat.GetCombatData().defRoleDBID);	// the stage's defender
			Assert.NotNull(SentLine(sent, "\"PKID\":2500,\"iType\":1,\"iTmpID\":0"));

			GUIHUDFight.instance.m_EndBattleButton.SimulateClick();
			Singleton<GUIOKCancelBox>.instance.m_OKButton.SimulateClick();
			Assert.True(GameFixture.RunUntil(() => pve.gameObject.activeInHierarchy, 5));
			pve.m_CloseButton.SimulateClick();
			Assert.True(GameFixture.RunUntil(() => InState<MainState>(), 10));
			GameFixture.Run(0.3);
		}

		void PushStageScores(int score, params int[] stages)
		{
			foreach (int stage in stages)
				m_Game.Server.Push(new JSONPG_StoC_RoleSync_RolePveLevelData { iRoleDBID = Role.roleDBID, iIndex = stage, iScore = score });
			int last = stages[stages.Length - 1];
			Assert.True(GameFixture.RunUntil(() => Role.pveLevelData[last].score == score, 5));
		}

		// A map whose eight stages all have a star and more than 15 stars in all can be raised a difficulty
		// level (up to the map's MaxHardLv): the server's answer clears the map's stage records. Otherwise the game
		// asks nothing of the server. Its last stage won in battle (the castle falls, three stars), the map shown after
		// the battle offers its raise button, which asks the server.
		[Fact]
		public void RaisesAMapsDifficulty()
		{
			var sent = Record();
			EnsureTroops();
			GUIPVE pve = OpenPveMap();
			Assert.Equal(0, GUIPVE.m_NowCollegeIndex);
			Func<bool> confirm = () =>
			{
				// What the map's raise-difficulty button opens.
				pve.ShowUpgradeDifficulityLVMessageBox(GameDataDB.PveDB.GetData(0).Name_CH);
				Singleton<GUIOKCancelBox>.instance.m_OKButton.SimulateClick();
				GameFixture.Run(0.3);
				return SentLine(sent, "\"PKID\":2505") != null;
			};

			PushStageScores(2, 0, 1, 2, 3, 4, 5, 6);
			PushStageScores(0, 7);
			Assert.False(confirm());	// stage 8 has no star
			PushStageScores(1, 7);
			Assert.False(confirm());	// 15 stars
			m_Game.Server.Push(new JSONPG_StoC_RoleSync_RolePveData { iRoleDBID = Role.roleDBID, iIndex = 0, iHardLv = 3 });
			PushStageScores(2, 7);
			Assert.False(confirm());	// at the map's highest level
			m_Game.Server.Push(new JSONPG_StoC_RoleSync_RolePveData { iRoleDBID = Role.roleDBID, iIndex = 0, iHardLv = 0 });
			PushStageScores(0, 7);
			Assert.True(GameFixture.RunUntil(() => Role.pveData.hardLv[0] == 0, 5));
			DismissMessages();

			CombatManager combat = AttackStage(pve, 7);
			GUIHUDFight.instance.BarrackSubMenus.SelectMany(row => row.citizenItems).First(item => item.guid == 941).citizenButton.SimulateClick();
			foreach (int building in new[] { 0, 2, 3 })	// the castle and the stage's two gold houses
				GameFixture.App.mapManager.FindBuilding(building).Kill();
			Time.timeScale = 5;	// the summary at five times the speed
			try
			{
				Assert.True(GameFixture.RunUntil(() => SentLine(sent, "\"PKID\":2503") != null, 10));
				Assert.Contains("\"iTmpID\":7,\"iScore\":3", SentLine(sent, "\"PKID\":2503"));
				PushStageScores(3, 7);	// as the server records the win
				Assert.True(GameFixture.RunUntil(() => GUIHUDFight.instance.m_CombatSummaryMenu.activeSelf && GUIHUDFight.instance.m_CSMBackToMapMenuButton.SimulateClick(), 20));
			}
			finally
			{
				Time.timeScale = 1;
			}
			Assert.True(GameFixture.RunUntil(() => pve.gameObject.activeInHierarchy, 10));
			tk2dUIItem raise = pve.m_DynamicListController.m_SlotList.Single(slot => slot.m_GUID == 0 && slot.m_Base.gameObject.activeInHierarchy).m_EnhanceDifficultyButton;
			Assert.True(raise.gameObject.activeInHierarchy);
			Assert.True(raise.SimulateClick());
			Singleton<GUIOKCancelBox>.instance.m_OKButton.SimulateClick();
			Assert.True(GameFixture.RunUntil(() => SentLine(sent, "\"PKID\":2505") != null, 5));
			Assert.Contains("\"iMapIndex\":0", SentLine(sent, "\"PKID\":2505"));
			Assert.True(GameFixture.RunUntil(() => Enumerable.Range(0, 8).All(stage => Role.pveLevelData[stage].score == -1), 5));

			pve.m_CloseButton.SimulateClick();
			Assert.True(GameFixture.RunUntil(() => InState<MainState>(), 10));
			GameFixture.Run(0.3);
		}

		// The barrack's practice button, open since the new-player guide's step 140 (its practice tip, which the
		// fixture tapped), needs a practice pass (item 13001); then it asks for a practice battle against the player's own
		// town, which the barrack's troop fights and wins (the gold house and the castle by the roads fall), paying nothing;
		// the summary's back button goes straight to the town. The player's own role data is left as it was.
		[Fact]
		public void PractisesAgainstTheOwnTown()
		{
			var sent = Record();
			EnsureTroops();
			GUIMessageBox message = Singleton<GUIMessageBox>.instance;
			DismissMessages();
			Assert.True(Guide.UserGuidePlayedCheckByGUID(14));
			// The practice button of the barrack's building menu, which a tap on the barrack opens.
			Transform refObj = GameFixture.TapBuilding(50).m_PractiseButtonRefObj.transform;
			tk2dUIItem practise = refObj.parent.Find(refObj.name + "50").GetComponent<tk2dUIItem>();
			Func<bool> asked = () => { GameFixture.Run(0.3); return SentLine(sent, "\"PKID\":2104") != null; };

			m_Game.Server.Push(new JSONPG_StoC_RoleSync_RoleItemData { iRoleDBID = Role.roleDBID, iIndex = 0, iItemDBFID = 13001, CreateTime = "", iCount = 0 });
			Assert.True(GameFixture.RunUntil(() => !Role.CheckItemEnough(13001, 1), 5));
			practise.SimulateClick();
			Assert.True(message.gameObject.activeInHierarchy);
			Assert.False(asked());
			DismissMessages();

			m_Game.Server.Push(new JSONPG_StoC_RoleSync_RoleItemData { iRoleDBID = Role.roleDBID, iIndex = 0, iItemDBFID = 13001, CreateTime = "", iCount = 1 });
			Assert.True(GameFixture.RunUntil(() => Role.CheckItemEnough(13001, 1), 5));
			int buildings = Role.buildingData.Count, citizens = Role.citizenData.Count, gold = Role.baseRoleData.gold;
			practise.SimulateClick();
			Assert.True(GameFixture.RunUntil(() => InState<FightState>(), 10));
			Assert.Contains("\"iType\":0,\"emMode\":" + (int)ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice + ",\"iPos\":-1,\"iRivalRoleDBID\":" + Role.roleDBID, SentLine(sent, "\"PKID\":2104"));
			CombatManager combat = GameFixture.App.combatManager;
			Assert.True(combat.IsPractiseMode());
			Assert.Equal(Role.roleDBID, combat.GetCombatData().defRoleDBID);
			GameFixture.Run(0.3);

			GUIHUDFight.instance.m_FightButton.SimulateClick();
			Assert.True(GameFixture.RunUntil(() => combat.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_BattleConfirm, 5));
			S_CombatData data = combat.GetCombatData();
			Assert.True(GUIHUDFight.instance.BarrackSubMenus[0].citizenItems.First(c => c.guid == 941).citizenButton.SimulateClick());
			Time.timeScale = 10;
			try
			{
				Assert.True(GameFixture.RunUntil(() => data.state == ENUM_CombatState.ENUM_CombatState_End, 60), "the battle did not end");
				Assert.Equal(100, data.gotedPercent);
				Assert.Equal(0, data.resGold);
				Assert.True(GameFixture.RunUntil(() => GUIHUDFight.instance.m_CSMBackToMapMenuButton.SimulateClick(), 10));
			}
			finally
			{
				Time.timeScale = 1;
			}
			Assert.True(GameFixture.RunUntil(() => InState<MainState>(), 10));
			GameFixture.Run(0.3);
			Assert.Equal(buildings, Role.buildingData.Count);
			Assert.Equal(citizens, Role.citizenData.Count);
			Assert.Equal(gold, Role.baseRoleData.gold);
		}


		// The guide of the scene now running.
		static GUIUserGuide Guide { get { return Singleton<GUIUserGuide>.instance; } }

		// Attacks the stage (its index on the map) straight from its confirm box, up to the battle confirm.
		static CombatManager AttackStage(GUIPVE pve, int stage)
		{
			StageBall(pve, stage).SimulateClick();
			pve.m_BoxOKButton.SimulateClick();
			CombatManager combat = GameFixture.App.combatManager;
			Assert.True(GameFixture.RunUntil(() => InState<FightState>() && combat.GetCombatData() != null && combat.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_BattleConfirm, 10));
			return combat;
		}

		// The first battle of stage 2 plays guide 211, which starts the targeting tutorial: its two steps strike
		// the stage's building 2 and record guide 13. In stage 3, the fall of building 3 starts the advance tutorial:
		// guide 215, whose tap opens its two steps; they cast the advance and record guide 36. Neither plays again.
		[Fact]
		public void InBattleTutorialsRunToTheirEnd()
		{
			var sent = Record();
			EnsureTroops();
			PushStageScores(1, 0, 1);
			GUIPVE pve = OpenPveMap();
			DismissMessages();
			try
			{
				CombatManager combat = AttackStage(pve, 1);
				GUIHUDFight hud = GUIHUDFight.instance;
				Assert.True(GameFixture.RunUntil(() => Time.timeScale == 0f, 5));	// the tutorial holds the battle
				Assert.True(hud.m_TargetingTutorialStep1Button.gameObject.activeInHierarchy);
				hud.m_TargetingTutorialStep1Button.SimulateClick();
				hud.m_TargetingTutorialStep2Button.SimulateClick();
				Assert.Equal(1f, Time.timeScale);
				Assert.True(combat.IsTacticalCasting());
				Assert.True(Guide.UserGuidePlayedCheckByGUID(13) && Role.GetUserGuideFlag(13));
				Assert.True(GameFixture.RunUntil(() => SentLine(sent, "\"iFlagID\":13,\"iValue\":1") != null && !combat.IsTacticalCasting(), 5));
				hud.m_EndBattleButton.SimulateClick();
				Singleton<GUIOKCancelBox>.instance.m_OKButton.SimulateClick();
				Assert.True(GameFixture.RunUntil(() => pve.gameObject.activeInHierarchy, 5));
				DismissMessages();

				combat = AttackStage(pve, 2);
				hud = GUIHUDFight.instance;
				Assert.False(GameFixture.RunUntil(() => Time.timeScale == 0f, 3));
				Assert.True(hud.BarrackSubMenus.SelectMany(m => m.citizenItems).First(i => i.guid > 0).citizenButton.SimulateClick());
				Assert.Equal(ENUM_CombatState.ENUM_CombatState_Battling, combat.GetCombatData().state);
				GameFixture.App.mapManager.FindBuilding(3).Kill();
				Assert.True(GameFixture.RunUntil(() => Guide.GetNowGuideID() == 215, 5));
				Assert.Equal(0f, Time.timeScale);
				Guide.m_UserGuideContent.GetComponentsInChildren<tk2dUIItem>().First(i => i.name == "ClickHere").SimulateClick();
				Assert.True(hud.m_AdvanceTutorialStep1Button.gameObject.activeInHierarchy);
				hud.m_AdvanceTutorialStep1Button.SimulateClick();
				hud.m_AdvanceTutorialStep2Button.SimulateClick();
				Assert.Equal(1f, Time.timeScale);
				Assert.True(Guide.UserGuidePlayedCheckByGUID(36) && Role.GetUserGuideFlag(36));
				Assert.True(GameFixture.RunUntil(() => SentLine(sent, "\"iFlagID\":36,\"iValue\":1") != null, 5));
				hud.m_EndBattleButton.SimulateClick();
				Singleton<GUIOKCancelBox>.instance.m_OKButton.SimulateClick();
				Assert.True(GameFixture.RunUntil(() => hud.m_CSMBackToMapMenuButton.SimulateClick(), 10));
				Assert.True(GameFixture.RunUntil(() => pve.gameObject.activeInHierarchy, 10));
				DismissMessages();
			}
			finally
			{
				Time.timeScale = 1;
				PushStageScores(-1, 0, 1);
			}
			pve.m_CloseButton.SimulateClick();
			Assert.True(GameFixture.RunUntil(() => InState<MainState>(), 10));
			GameFixture.Run(0.3);
		}

		// The server's event slots: slot 0 holds the given event (-1: none) at the given progress, the rest none.
		void PushEvent(int tmpID, int progress)
		{
			m_Game.Server.Push(new JSONPG_StoC_RoleSync_RoleEventData_All
			{
				iRoleDBID = Role.roleDBID, iTmpID_0 = tmpID, EndTime_0 = DateTime.UtcNow.AddDays(1).ToString("yyyy/MM/dd HH:mm:ss"), iProgress_0 = progress,
				iTmpID_1 = -1, EndTime_1 = "", iTmpID_2 = -1, EndTime_2 = "", iTmpID_3 = -1, EndTime_3 = "", iTmpID_4 = -1, EndTime_4 = "",
			});
			Assert.True(GameFixture.RunUntil(() => Role.eventData.tmpID[0] == tmpID && Role.eventData.progress[0] == progress, 5));
		}

		// With a limited-time event running, the map's activity button opens the event menu listing it; its
		// preview loads the event's town, the fight button starts the battle; ending it before sending troops tells
		// the server the event battle was quit and goes back to the map. With no event the button only shows a
		// message; a finished event (progress at its MaxHardLv, 3) can be neither previewed nor attacked.
		[Fact]
		public void FightsALimitedTimeEvent()
		{
			var sent = Record();
			EnsureTroops();
			GUIPVE pve = OpenPveMap();
			DismissMessages();

			PushEvent(-1, -1);
			pve.m_ActivityButton.SimulateClick();
			Assert.True(Singleton<GUIMessageBox>.instance.gameObject.activeInHierarchy);
			Assert.False(Singleton<GUIEventMenu>.m_IsAwake && Singleton<GUIEventMenu>.instance.gameObject.activeInHierarchy);
			DismissMessages();

			PushEvent(1, 3);
			pve.m_ActivityButton.SimulateClick();
			GUIEventMenu menu = Singleton<GUIEventMenu>.instance;
			Assert.True(menu.gameObject.activeInHierarchy);
			Assert.Single(menu.m_NormalEventList.m_EventShowDataList);
			Assert.False(menu.m_NormalEventList.m_PreviewButton.enabled);
			Assert.False(menu.m_NormalEventList.m_AttackButton.enabled);
			menu.Close();

			PushEvent(1, -1);
			pve.m_ActivityButton.SimulateClick();
			Assert.True(menu.m_NormalEventList.m_PreviewButton.enabled);
			menu.m_NormalEventList.m_PreviewButton.SimulateClick();
			Assert.True(GameFixture.RunUntil(() => InState<FightState>(), 10));
			CombatManager combat = GameFixture.App.combatManager;
			Assert.Equal(ENUM_CombatSysType.ENUM_CombatSys_Event, combat.GetCombatData().combatMode);
			Assert.True(combat.GetCombatData().isPreview);
			Assert.NotNull(SentLine(sent, "\"PKID\":2800,\"iType\":0,\"iPos\":0"));
			GameFixture.Run(0.3);

			GUIHUDFight.instance.m_FightButton.SimulateClick();
			Assert.True(GameFixture.RunUntil(() => combat.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_BattleConfirm && !combat.GetCombatData().isPreview, 5));
			Assert.NotNull(SentLine(sent, "\"PKID\":2800,\"iType\":1,\"iPos\":0"));
			GUIHUDFight.instance.m_EndBattleButton.SimulateClick();
			Singleton<GUIOKCancelBox>.instance.m_OKButton.SimulateClick();
			Assert.True(GameFixture.RunUntil(() => pve.gameObject.activeInHierarchy, 5));
			Assert.NotNull(SentLine(sent, "\"emCombatSysType\":" + (int)ENUM_CombatSysType.ENUM_CombatSys_Event + ",\"PKID\":2010"));
			pve.m_CloseButton.SimulateClick();
			Assert.True(GameFixture.RunUntil(() => InState<MainState>(), 10));
			GameFixture.Run(0.3);
			PushEvent(-1, -1);
		}

		// An event battle won (the troop sent, the castle down): its summary shows the gold looted, the troops sent
		// and the castle's bonus (gift box 200010 of event 1: 10 item mall points).
		[Fact]
		public void EventBattleSummaryShowsItsLoot()
		{
			EnsureTroops();
			GUIPVE pve = OpenPveMap();
			DismissMessages();
			PushEvent(1, -1);
			pve.m_ActivityButton.SimulateClick();
			Singleton<GUIEventMenu>.instance.m_NormalEventList.m_AttackButton.SimulateClick();
			CombatManager combat = GameFixture.App.combatManager;
			Assert.True(GameFixture.RunUntil(() => InState<FightState>() && combat.GetCombatData() != null && combat.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_BattleConfirm, 10));
			GUIHUDFight hud = GUIHUDFight.instance;
			Assert.True(hud.BarrackSubMenus.SelectMany(row => row.citizenItems).First(item => item.guid == 941).citizenButton.SimulateClick());
			GameFixture.App.mapManager.FindBuilding(0).Kill();
			try
			{
				Assert.True(GameFixture.RunUntil(() => hud.m_CombatSummaryMenu.activeSelf, 10));
				Assert.Equal(ENUM_CombatSysType.ENUM_CombatSys_Event, combat.GetCombatData().combatMode);
				Assert.True(combat.GetCombatData().gotedGold > 0);
				Assert.Equal("x" + combat.GetCombatData().gotedGold.ToString("N0"), hud.m_CSMGotGoldNumberText.text);
				Assert.True(hud.m_CSMTreasureBoxItemEffect[0].activeSelf);
				Assert.Equal("x10", hud.m_CSMBonusNumberText[0].text);
				Assert.Equal(new[] { 941 }, hud.m_CSMSandTroopsList.m_DisplayData);
				Assert.True(GameFixture.RunUntil(() => hud.m_CSMPercentText.gameObject.activeSelf && !hud.IsInvoking("OnStarFlyEnd"), 10));	// the stars in, the box waits
				UnityEngine.StandIn.Player.TapScreen();	// the box opens on a tap of the screen
				Assert.True(GameFixture.RunUntil(() => hud.m_CSMBackToMapMenuButton.SimulateClick(), 10));
			}
			finally
			{
				PushEvent(-1, -1);
			}
			Assert.True(GameFixture.RunUntil(() => pve.gameObject.activeInHierarchy, 10));
			pve.m_CloseButton.SimulateClick();
			Assert.True(GameFixture.RunUntil(() => InState<MainState>(), 10));
			GameFixture.Run(0.3);
		}
	}
}
