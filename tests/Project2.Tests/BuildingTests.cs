using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Project2.Tests
{
	// Buildings in the town: placing, traps, upgrading, cancelling and finishing, information, upkeep,
	// staff and the temple.
	[Collection("Game")]
	public class BuildingTests
	{
		const int GoldHouse = 1210001;      // Unit table: gold house, level 1 (level 2 is 1210002)
		const int SoulShrine = 1220001;
		const int Temple = 1120001;
		const int Spikes = 10100;           // Unit and Trap tables: a trap
		const int Bunker = 1080001;
		const int Colosseum = 1170001;
		const int ItemMallBuy = 420;        // JSONPG_CtoS_ItemMallBuy's PKID

		readonly GameFixture m_Game;
		readonly List<string> m_Sent = new List<string>();

		public BuildingTests(GameFixture game)
		{
			m_Game = game;
			// The packets the client sends from here on.
			m_Game.Server.Log = line =>
			{
				if (line.StartsWith("game <- "))
					lock (m_Sent)
						m_Sent.Add(line.Substring("game <- ".Length));
			};
		}

		static C_RoleDataEx Role { get { return GameFixture.App.roleSystem.GetRoleData(); } }
		static MapManager Map { get { return GameFixture.App.mapManager; } }
		static GUIBuildNew.BuilingListDynamicListController BuildList { get { return Singleton<GUIBuildNew>.instance.m_BuilingListDynamicListController; } }

		// The requests of that packet id the client has sent (as JSON).
		List<string> Sent(PacketID id)
		{
			return Sent((int)id);
		}

		List<string> Sent(int pkid)
		{
			var match = new System.Text.RegularExpressions.Regex("\"PKID\":" + pkid + "[,}]");
			lock (m_Sent)
				return m_Sent.Where(json => match.IsMatch(json)).ToList();
		}

		bool WaitSent(PacketID id)
		{
			return WaitSent((int)id);
		}

		bool WaitSent(int pkid)
		{
			return GameFixture.RunUntil(() => Sent(pkid).Count > 0, 5);
		}

		// A building placed as the build menu places it (at its default spot), under construction.
		static int Place(int tmpID)
		{
			List<int> before = Role.buildingData.Keys.ToList();
			Map.BulidNewBuilding(tmpID);
			Map.m_btnUnitEditorOK.SimulateClick();
			return Role.buildingData.Keys.Except(before).Single();
		}

		// A building placed at a chosen spot (anchor tile x, y), as when the player drags it there.
		static int PlaceAt(int tmpID, uint x, uint y)
		{
			List<int> before = Role.buildingData.Keys.ToList();
			Map.BulidNewBuilding(tmpID);
			Map.UpdateMovingBuilding(Map.TileIndex(x, y));
			Map.m_btnUnitEditorOK.SimulateClick();
			return Role.buildingData.Keys.Except(before).Single();
		}

		// A gold house open for business: placed beside the road that leads up from the teleport (laid with the
		// road editor as the player lays it, unless it is there), and finished.
		int GoldHouseOnTheRoad()
		{
			uint x = Map.FindBuilding(1).LocatedTile.GetX();
			foreach (uint y in GameFixture.RoadFromTheTeleport())
				foreach (uint spotX in new[] { x + 2, x - 2 })
					if (Map.CanPlacement(spotX, y, GoldHouse))
					{
						int guid = PlaceAt(GoldHouse, spotX, y);
						Complete(guid);
						Assert.Equal(ENUM_BuildingState.ENUM_BuildingState_Normal, Role.buildingData[guid].state);
						return guid;
					}
			throw new Xunit.Sdk.XunitException("no room beside the road");
		}

		// The server's word that a construction or an upgrade has finished. The building is then Normal, or
		// Disable when no road leads from it to the teleport.
		void Complete(int guid)
		{
			m_Game.Server.Push(new JSONPG_StoC_BuildingCompleted { iGUID = guid });
			Assert.True(GameFixture.RunUntil(() => Role.buildingData[guid].state != ENUM_BuildingState.ENUM_BuildingState_Build &&
				Role.buildingData[guid].state != ENUM_BuildingState.ENUM_BuildingState_Upgrade, 5));
		}

		// Takes a test's building away again: cancelled while under construction, else demolished.
		static void Remove(int guid)
		{
			if (!Role.buildingData.ContainsKey(guid))
				return;
			Map.DeSelectSelectingUnit();
			if (Role.buildingData[guid].state == ENUM_BuildingState.ENUM_BuildingState_Build)
				Map.FindBuilding(guid).BuildCancel();
			else
				Map.DestroyBuildingForUtility(guid);
			GUIHUD.instance.CloseBuildingMenu();
		}

		// Taps a building on the map with a finger: its menu opens. What is selected (as a building just placed is) is
		// let go first by a tap on bare ground.
		static GUIBuilding Tap(int guid)
		{
			if (Map.GetOnSelectUnit() != null)
				GameFixture.TapBareGround(guid);
			return GameFixture.TapBuilding(guid);
		}

		// Opens the build menu on a tab and taps its first slot. Frames run first: a menu still closing
		// finishes, and the list ignores a tap within 0.25 s of the last.
		static void BuildMenuSlot(ENUM_BuildNewType tab)
		{
			GameFixture.Run(0.3);
			GUIHUD.instance.m_BuildButton.SimulateClick();
			Singleton<GUIBuildNew>.instance.m_TagToggleButtonGroup.ToggleBtns[(int)tab].uiItem.SimulateClick();
			Assert.True(BuildList.m_SlotList[0].m_Base.SimulateClick());
		}

		// The town as a player finds it: what is still closing has closed (frames run first), and no
		// question, message or information is open, nor a building carried.
		static void Ready()
		{
			GameFixture.Run(0.3);
			Singleton<GUIInfoAndUpgrade>.instance.Close();
			Singleton<GUIItemMallConfirmBox>.instance.Close();
			Singleton<GUIOKCancelBox>.instance.Close();
			Singleton<GUIMessageBox>.instance.m_MessageDataList.Clear();
			Singleton<GUIMessageBox>.instance.Close();
			if (Map.m_MovingBuilding != null)
				Map.UnitEditorCancelButtonPressed(null);
		}

		// Taps a button as a player would: a frame later than it showed up.
		static void Press(tk2dUIItem button)
		{
			GameFixture.Run(0.05);
			Assert.True(button.SimulateClick(), button.name);
		}

		// The build menu's soul slot picks up a soul shrine; confirming it on the map takes the table's
		// cost and a worker, starts the construction and tells the server.
		[Fact]
		public void PlacesANewBuilding()
		{
			Ready();
			Role.baseRoleData.gold = 1000;
			int workers = Role.tempRoleData.leftWorkerCount;
			List<int> before = Role.buildingData.Keys.ToList();

			BuildMenuSlot(ENUM_BuildNewType.Soul);
			Assert.Equal(SoulShrine, Map.GetMovingBuildingTempleteID());
			Assert.True(Map.m_btnUnitEditorCancel.enabled);   // the guide's first building (guide 35) was the fixture's
			Map.m_btnUnitEditorOK.SimulateClick();

			int guid = Role.buildingData.Keys.Except(before).Single();
			Assert.Equal(SoulShrine, Role.buildingData[guid].tmpID);
			Assert.Equal(ENUM_BuildingState.ENUM_BuildingState_Build, Role.buildingData[guid].state);
			Assert.Equal(1000 - GameDataDB.UnitDB.GetData(SoulShrine).Cost, Role.baseRoleData.gold);
			Assert.Equal(workers - 1, Role.tempRoleData.leftWorkerCount);
			Assert.NotNull(Map.FindBuilding(guid));
			Assert.True(WaitSent(PacketID.ENUM_JSONPG_CtoS_UnitCreate));
			Assert.Contains("\"iGUID\":" + guid + ",\"iTmpID\":" + SoulShrine, Sent(PacketID.ENUM_JSONPG_CtoS_UnitCreate).Single());

			Remove(guid);
		}

		// Decorations: the build menu's decoration tab lists the table's decorations; its first slot picks one
		// up, and confirming it on the map takes the table's cost, finishes it at once and tells the server.
		[Fact]
		public void PlacesADecoration()
		{
			Ready();
			Role.baseRoleData.gold = 1000;
			List<int> before = Role.buildingData.Keys.ToList();

			BuildMenuSlot(ENUM_BuildNewType.Decoration);
			int deco = Map.GetMovingBuildingTempleteID();
			Assert.Equal(ENUM_UnitType.ENUM_UnitType_Deco, GameDataDB.UnitDB.GetData(deco).Type);
			Map.m_btnUnitEditorOK.SimulateClick();

			int guid = Role.buildingData.Keys.Except(before).Single();
			Assert.Equal(deco, Role.buildingData[guid].tmpID);
			Assert.NotEqual(ENUM_BuildingState.ENUM_BuildingState_Build, Role.buildingData[guid].state);
			Assert.Equal(1000 - GameDataDB.UnitDB.GetData(deco).Cost, Role.baseRoleData.gold);
			Assert.True(WaitSent(PacketID.ENUM_JSONPG_CtoS_UnitCreate));
			Assert.Contains("\"iTmpID\":" + deco, Sent(PacketID.ENUM_JSONPG_CtoS_UnitCreate).Single());

			Remove(guid);
		}

		// Rules: short of gold, the slot offers the missing gold for gems (priced by the table) and picks
		// nothing up; a building the castle level allows no more of gets a message; with no free worker,
		// confirming on the map offers to finish the construction with the least time left for the time table's
		// gems and places nothing, and OK buys item 2100 for that building.
		[Fact]
		public void RefusesANewBuildingWithoutGoldRoomOrAWorker()
		{
			Ready();
			Role.baseRoleData.gold = 50;
			BuildList.SlotButtonClick(SoulShrine);
			GUIItemMallConfirmBox confirm = Singleton<GUIItemMallConfirmBox>.instance;
			Assert.True(confirm.gameObject.activeSelf);
			Assert.Equal(ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, confirm.m_MoneyType);
			Assert.Equal(1, confirm.m_Price);       // 50 gold: the first step of the gold price table
			Assert.Null(Map.m_MovingBuilding);
			confirm.Close();

			Role.baseRoleData.gold = 1000;
			int temple = Place(Temple);
			BuildList.SlotButtonClick(Temple);      // a level 1 castle allows one temple
			GUIMessageBox box = Singleton<GUIMessageBox>.instance;
			Assert.True(box.gameObject.activeSelf);
			Assert.Equal(GameDataDB.StrID(152), box.m_MessageText.UnwrappedText);
			Assert.Null(Map.m_MovingBuilding);
			Press(box.m_OKButton);

			foreach (int other in Role.buildingData.Keys.Where(g => g != temple && (Role.buildingData[g].state == ENUM_BuildingState.ENUM_BuildingState_Build ||
				Role.buildingData[g].state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)).ToList())
				Complete(other);                    // the temple is the only construction left to offer
			int workers = Role.tempRoleData.leftWorkerCount;
			Role.tempRoleData.leftWorkerCount = 0;
			int gems = Role.baseRoleData.itemMallPointP;
			Role.baseRoleData.itemMallPointP = 10;
			BuildList.SlotButtonClick(SoulShrine);
			Map.m_btnUnitEditorOK.SimulateClick();
			Assert.True(confirm.gameObject.activeSelf);                             // finish the temple now?
			Assert.Equal(ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, confirm.m_MoneyType);
			Assert.Equal(1, confirm.m_Price);       // under a minute left: the first step of the time table
			Assert.Equal(String.Format(GameDataDB.StrID(1514), 1, GameDataDB.StrID(903), GameDataDB.UnitDB.GetData(Temple).Name_CH), confirm.m_MessageText.UnwrappedText);
			Assert.NotNull(Map.m_MovingBuilding);
			Assert.Single(Sent(PacketID.ENUM_JSONPG_CtoS_UnitCreate));              // the temple's only
			Press(confirm.m_OKButton);
			Assert.True(WaitSent(ItemMallBuy));
			Assert.Contains("\"iItemDBFID\":2100,\"iCount\":1,\"iValue1\":" + temple + ",", Sent(ItemMallBuy).Single());
			Ready();
			Role.tempRoleData.leftWorkerCount = workers;
			Role.baseRoleData.itemMallPointP = gems;
			Remove(temple);
		}

		// The build menu's trap slot asks for the trap table's price in gold; OK buys the trap: the
		// server is told, and the trap waits in storage (on no road yet) to be placed.
		[Fact]
		public void BuysATrap()
		{
			Ready();
			Role.baseRoleData.gold = 1000;
			List<int> before = Role.trapData.Keys.ToList();

			BuildMenuSlot(ENUM_BuildNewType.Trap);
			GUIItemMallConfirmBox confirm = Singleton<GUIItemMallConfirmBox>.instance;
			Assert.True(confirm.gameObject.activeSelf);
			Assert.Equal(ENUM_MoneyType.ENUM_MoneyType_Gold, confirm.m_MoneyType);
			Assert.Equal(GameDataDB.TrapDB.GetData(Spikes).Cost[0], confirm.m_Price);
			Press(confirm.m_OKButton);

			int guid = Role.trapData.Keys.Except(before).Single();
			Assert.Equal(Spikes, Role.trapData[guid].tmpID);
			Assert.Equal(-1, Role.trapData[guid].roadGUID);
			Assert.True(WaitSent(PacketID.ENUM_JSONPG_CtoS_TrapCreate));
			Assert.Contains("\"iGUID\":" + guid + ",\"iTmpID\":" + Spikes, Sent(PacketID.ENUM_JSONPG_CtoS_TrapCreate).Single());

			Role.trapData.Remove(guid);
		}

		// Rules: a trap the castle level allows no more of gets a message and no offer; short of gold the
		// offer is in gems, and short of gems too, OK leads to the shop and buys nothing.
		[Fact]
		public void RefusesATrapOverTheLimitOrWithoutMoney()
		{
			Ready();
			Role.trapData[900] = new S_TrapData { guid = 900, tmpID = Spikes, roadGUID = -1 };   // a level 1 castle allows one
			BuildMenuSlot(ENUM_BuildNewType.Trap);
			GUIMessageBox box = Singleton<GUIMessageBox>.instance;
			Assert.True(box.gameObject.activeSelf);
			Assert.Equal(GameDataDB.StrID(152), box.m_MessageText.UnwrappedText);
			Assert.False(Singleton<GUIItemMallConfirmBox>.instance.gameObject.activeSelf);
			Press(box.m_OKButton);
			Role.trapData.Remove(900);

			int gemsP = Role.baseRoleData.itemMallPointP, gemsG = Role.baseRoleData.itemMallPointG;
			Role.baseRoleData.gold = 50;
			Role.baseRoleData.itemMallPointP = 0;
			Role.baseRoleData.itemMallPointG = 0;
			BuildMenuSlot(ENUM_BuildNewType.Trap);
			GUIItemMallConfirmBox confirm = Singleton<GUIItemMallConfirmBox>.instance;
			Assert.Equal(ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, confirm.m_MoneyType);
			Assert.Equal(1, confirm.m_Price);       // 50 gold: the first step of the gold price table
			Press(confirm.m_OKButton);
			Assert.True(Singleton<GUIOKCancelBox>.instance.gameObject.activeSelf);
			Assert.Equal(GameDataDB.StrID(1419), Singleton<GUIOKCancelBox>.instance.m_MessageText.UnwrappedText);
			Assert.DoesNotContain(Role.trapData.Values, trap => trap.tmpID == Spikes);
			Assert.Empty(Sent(PacketID.ENUM_JSONPG_CtoS_TrapCreate));
			Singleton<GUIOKCancelBox>.instance.Close();
			Singleton<GUIBuildNew>.instance.Close();
			Role.baseRoleData.itemMallPointP = gemsP;
			Role.baseRoleData.itemMallPointG = gemsG;
		}

		// A level 2 castle allows a second trap of a kind, at the trap table's second price; bought, it waits in
		// storage, and in road editing its storage slot puts it on a road, which the server is told on confirming.
		[Fact]
		public void BuysASecondTrapAtCastleLevel2AndPlacesIt()
		{
			Ready();
			Role.baseRoleData.gold = 1000;
			GameFixture.RoadFromTheTeleport();
			int castle = Role.buildingData[0].tmpID;
			Role.buildingData[0].tmpID = castle + 1;                // the castle at level 2
			Role.trapData[900] = new S_TrapData { guid = 900, tmpID = Spikes, roadGUID = -1 };   // the first trap
			try
			{
				BuildMenuSlot(ENUM_BuildNewType.Trap);
				GUIItemMallConfirmBox confirm = Singleton<GUIItemMallConfirmBox>.instance;
				Assert.True(confirm.gameObject.activeSelf);
				Assert.Equal(GameDataDB.TrapDB.GetData(Spikes).Cost[1], confirm.m_Price);
				Press(confirm.m_OKButton);
				Assert.Equal(2, Role.GetTrapCount_ByTmpID(Spikes));
				Assert.True(WaitSent(PacketID.ENUM_JSONPG_CtoS_TrapCreate));
				Singleton<GUIBuildNew>.instance.Close();
				Ready();

				GUIHUD hud = GUIHUD.instance;
				Press(hud.m_RoadEditModeButton);
				GUIBuildingStorage storage = Singleton<GUIBuildingStorage>.instance;
				Press(storage.m_TagToggleButtonGroup.ToggleBtns[(int)ENUM_BuildNewType.Trap].uiItem);
				Press(storage.m_BuilingListDynamicListController.m_SlotList.First(slot => slot.m_SlotButton.gameObject.activeInHierarchy).m_SlotButton);
				Press(Map.m_btnUnitEditorOK);
				S_TrapData placed = Role.trapData.Values.Single(trap => trap.tmpID == Spikes && trap.roadGUID != -1);
				Press(hud.m_RCConfirmButton);                         // no road changed: confirmed without a question
				Assert.False(Map.RoadEditMode);
				Assert.True(WaitSent(PacketID.ENUM_JSONPG_CtoS_TrapSetup));
				Assert.Contains("\"TrapGUIDs\":[" + placed.guid + "],\"RoadGUIDs\":[" + placed.roadGUID + "]", Sent(PacketID.ENUM_JSONPG_CtoS_TrapSetup).Single());
			}
			finally
			{
				Ready();
				Role.buildingData[0].tmpID = castle;
				foreach (S_TrapData trap in Role.trapData.Values.Where(t => t.tmpID == Spikes).ToList())
				{
					if (trap.roadGUID != -1)
						Map.GetTile((uint)Map.GetRoadData()[trap.roadGUID].x, (uint)Map.GetRoadData()[trap.roadGUID].y).ClearTrap(true);
					Role.trapData.Remove(trap.guid);
				}
			}
		}

		// A finished gold house's menu offers the upgrade; the upgrade view's button starts it: the
		// building takes the next level's template, is under construction with a worker, and the server is
		// told; when the server reports it done, it is a finished level 2 building and the worker is back.
		[Fact]
		public void UpgradesABuilding()
		{
			Ready();
			Role.baseRoleData.gold = 1000;
			int guid = Place(GoldHouse);
			Complete(guid);
			int workers = Role.tempRoleData.leftWorkerCount;

			Press(Tap(guid).m_UpgradeButton);
			Press(Singleton<GUIInfoAndUpgrade>.instance.m_UpgradeButton);

			Assert.Equal(GoldHouse + 1, Role.buildingData[guid].tmpID);
			Assert.Equal(ENUM_BuildingState.ENUM_BuildingState_Upgrade, Role.buildingData[guid].state);
			Assert.Equal(workers - 1, Role.tempRoleData.leftWorkerCount);
			Assert.True(WaitSent(PacketID.ENUM_JSONPG_CtoS_BuildingUpgrade));
			Assert.Contains("\"iGUID\":" + guid, Sent(PacketID.ENUM_JSONPG_CtoS_BuildingUpgrade).Single());

			Complete(guid);
			Assert.Equal(GoldHouse + 1, Role.buildingData[guid].tmpID);
			Assert.Equal(workers, Role.tempRoleData.leftWorkerCount);
			Remove(guid);
		}

		// Rules: the upgrade view shows the next level's price from the table; short of gold its button
		// offers the missing gold for gems and starts nothing; a building under construction cannot be
		// upgraded.
		[Fact]
		public void UpgradeIsPricedByTheTableAndRefusedWithoutGold()
		{
			Ready();
			Role.baseRoleData.gold = 1000;
			int guid = Place(GoldHouse);
			Assert.False(Tap(guid).m_UpgradeButton.gameObject.activeSelf);     // under construction
			Complete(guid);

			ENUM_BuildingState state = Role.buildingData[guid].state;
			Role.baseRoleData.gold = 100;
			Press(Tap(guid).m_UpgradeButton);
			GUIInfoAndUpgrade info = Singleton<GUIInfoAndUpgrade>.instance;
			Assert.Equal(string.Format("{0:N0}", GameDataDB.UnitDB.GetData(GoldHouse + 1).Cost), info.m_PriceText.text);
			Press(info.m_UpgradeButton);
			GUIItemMallConfirmBox confirm = Singleton<GUIItemMallConfirmBox>.instance;
			Assert.True(confirm.gameObject.activeSelf);
			Assert.Equal(ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, confirm.m_MoneyType);
			Assert.Equal(2, confirm.m_Price);       // 200 gold: one gem a 100 past the first
			Assert.Equal(GoldHouse, Role.buildingData[guid].tmpID);
			Assert.Equal(state, Role.buildingData[guid].state);
			Assert.Empty(Sent(PacketID.ENUM_JSONPG_CtoS_BuildingUpgrade));

			confirm.Close();
			info.Close();
			Remove(guid);
		}

		// The menu of a building under construction offers cancelling; on OK the server is told, the
		// building is gone, half its cost comes back and so does the worker.
		[Fact]
		public void CancelsAConstruction()
		{
			Ready();
			Role.baseRoleData.gold = 1000;
			int workers = Role.tempRoleData.leftWorkerCount;
			int cost = GameDataDB.UnitDB.GetData(GoldHouse).Cost;
			int guid = Place(GoldHouse);

			Press(Tap(guid).m_BuildUpgradeCancelButton);
			Press(Singleton<GUIOKCancelBox>.instance.m_OKButton);

			Assert.False(Role.buildingData.ContainsKey(guid));
			Assert.Null(Map.FindBuilding(guid));
			Assert.Equal(1000 - cost + cost / 2, Role.baseRoleData.gold);
			Assert.Equal(workers, Role.tempRoleData.leftWorkerCount);
			Assert.True(WaitSent(PacketID.ENUM_JSONPG_CtoS_UnitCreateCancel));
			Assert.Contains("\"iGUID\":" + guid, Sent(PacketID.ENUM_JSONPG_CtoS_UnitCreateCancel).Single());
		}

		// Rules: cancelling an upgrade goes back to the old level, returns half the new level's cost and
		// the worker; finishing now costs the time table's gems for the time left and buys item 2100 for the
		// building, and the server's word then finishes it. The upgrade view's Complete buys the next level at once
		// (item 2107): the building holds that level's full hit points.
		[Fact]
		public void CancelsAnUpgradeAndFinishesNowForGems()
		{
			Ready();
			Role.baseRoleData.gold = 1000;
			int guid = Place(GoldHouse);
			Complete(guid);
			ENUM_BuildingState finished = Role.buildingData[guid].state;
			int workers = Role.tempRoleData.leftWorkerCount;
			Press(Tap(guid).m_UpgradeButton);
			Press(Singleton<GUIInfoAndUpgrade>.instance.m_UpgradeButton);
			int gold = Role.baseRoleData.gold;

			Press(Tap(guid).m_BuildUpgradeCancelButton);
			Press(Singleton<GUIOKCancelBox>.instance.m_OKButton);
			Assert.Equal(GoldHouse, Role.buildingData[guid].tmpID);
			Assert.Equal(finished, Role.buildingData[guid].state);
			Assert.Equal(gold + GameDataDB.UnitDB.GetData(GoldHouse + 1).Cost / 2, Role.baseRoleData.gold);
			Assert.Equal(workers, Role.tempRoleData.leftWorkerCount);
			Assert.True(WaitSent(PacketID.ENUM_JSONPG_CtoS_BuildingUpgradeCancel));
			Remove(guid);

			int gems = Role.baseRoleData.itemMallPointP;
			Role.baseRoleData.itemMallPointP = 10;
			guid = Place(GoldHouse);
			Press(Tap(guid).m_FinishNowButton);
			GUIItemMallConfirmBox confirm = Singleton<GUIItemMallConfirmBox>.instance;
			Assert.Equal(ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, confirm.m_MoneyType);
			Assert.Equal(1, confirm.m_Price);       // under a minute left: the first step of the time table
			Press(confirm.m_OKButton);
			Assert.True(WaitSent(ItemMallBuy));
			Assert.Contains("\"iItemDBFID\":2100,\"iCount\":1,\"iValue1\":" + guid + ",", Sent(ItemMallBuy).Single());
			Complete(guid);
			Role.baseRoleData.itemMallPointP = 100;
			Press(Tap(guid).m_UpgradeButton);
			Press(Singleton<GUIInfoAndUpgrade>.instance.m_CompleteButton);
			Press(confirm.m_OKButton);
			Assert.True(GameFixture.RunUntil(() => Role.buildingData[guid].tmpID == GoldHouse + 1, 5));
			Assert.Equal(GameDataDB.UnitDB.GetData(GoldHouse + 1).Attr.MaxHP, Role.buildingData[guid].hp);
			Remove(guid);
			Role.baseRoleData.itemMallPointP = gems;
		}

		// The building menu's info button shows the building's name and hit points from its template,
		// and no upgrade part.
		[Fact]
		public void ShowsBuildingInformation()
		{
			Ready();
			S_Unit_Tmp castle = GameDataDB.UnitDB.GetData(Role.buildingData[0].tmpID);
			Press(Tap(0).m_InfoButton);
			GUIInfoAndUpgrade info = Singleton<GUIInfoAndUpgrade>.instance;
			Assert.True(info.gameObject.activeSelf);
			Assert.Equal(castle.Name_CH, info.m_NameText.text);
			Assert.Equal(string.Format("{0:N0}", castle.Attr.MaxHP), info.m_HPValueText.text);
			Assert.True(info.m_CastleContent.activeSelf);
			Assert.False(info.m_UpgradeContent.activeSelf);
			info.Close();
			GameFixture.TapBareGround(0);

			// The castle upgraded from the same menu: once the server reports it done, it holds and shows the
			// level 2 template's hit points.
			int gold = Role.baseRoleData.gold, workers = Role.tempRoleData.leftWorkerCount;
			Role.baseRoleData.gold = 5000;
			Press(Tap(0).m_UpgradeButton);
			Press(Singleton<GUIInfoAndUpgrade>.instance.m_UpgradeButton);
			Complete(0);
			S_Unit_Tmp upgraded = GameDataDB.UnitDB.GetData(castle.GUID + 1);
			Assert.Equal(upgraded.GUID, Role.buildingData[0].tmpID);
			Assert.Equal(upgraded.Attr.MaxHP, Role.buildingData[0].hp);
			Ready();
			Press(Tap(0).m_InfoButton);
			Assert.Equal(string.Format("{0:N0}", upgraded.Attr.MaxHP), info.m_HPValueText.text);
			info.Close();
			GameFixture.TapBareGround(0);

			// Back to the level 1 castle the other tests take, by the upgrade cancel's own roll-back.
			Map.FindBuilding(0).ChangeState(ENUM_BuildingState.ENUM_BuildingState_Upgrade);
			Map.FindBuilding(0).UpgradeCancel();
			Role.SetBuildAttr(0);
			Map.OnCastleUpgradeComplete();
			Assert.Equal(castle.GUID, Role.buildingData[0].tmpID);
			Role.tempRoleData.leftWorkerCount = workers;
			Role.baseRoleData.gold = gold;
		}

		// A gold house on the road to the teleport produces; after ten minutes its gold icon shows, and
		// tapping it banks a gold a minute (no staff, teleport level 1), tells the server the minutes and
		// starts counting again.
		[Fact]
		public void HarvestsProduction()
		{
			Ready();
			Role.baseRoleData.gold = 1000;
			int guid = GoldHouseOnTheRoad();
			int gold = Role.baseRoleData.gold;
			DateTime now = DateTime.UtcNow + GameFixture.App.CorrectionTime;
			Role.buildingData[guid].business.startTime = now.AddMinutes(-10);

			Building house = Map.FindBuilding(guid);
			Assert.True(GameFixture.RunUntil(() => house.m_ResourceIcon.activeInHierarchy, 2));
			Press(house.m_ResourceIcon.GetComponent<tk2dUIItem>());

			Assert.Equal(gold + 10 * GameDataDB.UnitDB.GetData(GoldHouse).ProductPrice, Role.baseRoleData.gold);
			Assert.True(Role.buildingData[guid].business.startTime >= now);
			Assert.True(WaitSent(PacketID.ENUM_JSONPG_CtoS_BusinessHarvest));
			Assert.Contains("\"iBuildingGUID\":" + guid + ",\"iCount\":10", Sent(PacketID.ENUM_JSONPG_CtoS_BusinessHarvest).Single());
			Remove(guid);
		}

		// Rules: a harvest takes at most the template's store of minutes, and no more gold than the cap;
		// what the cap leaves stays in the building (its start time goes back by those minutes).
		[Fact]
		public void HarvestIsCappedByTheStoreAndTheGoldCap()
		{
			Ready();
			Role.baseRoleData.gold = 1000;
			int guid = GoldHouseOnTheRoad();
			Building house = Map.FindBuilding(guid);
			S_Unit_Tmp unit = GameDataDB.UnitDB.GetData(GoldHouse);

			Role.baseRoleData.gold = 1000;
			Role.buildingData[guid].business.startTime = DateTime.UtcNow + GameFixture.App.CorrectionTime - TimeSpan.FromMinutes(unit.ProductMax + 100);
			house.BusinessHarvest();
			Assert.Equal(1000 + unit.ProductMax * unit.ProductPrice, Role.baseRoleData.gold);
			Assert.True(WaitSent(PacketID.ENUM_JSONPG_CtoS_BusinessHarvest));
			Assert.Contains("\"iCount\":" + unit.ProductMax, Sent(PacketID.ENUM_JSONPG_CtoS_BusinessHarvest).Single());

			Role.baseRoleData.gold = Role.baseRoleData.resGoldMax - 4;
			DateTime now = DateTime.UtcNow + GameFixture.App.CorrectionTime;
			Role.buildingData[guid].business.startTime = now.AddMinutes(-10);
			house.BusinessHarvest();
			Assert.Equal(Role.baseRoleData.resGoldMax, Role.baseRoleData.gold);
			TimeSpan kept = now - Role.buildingData[guid].business.startTime;
			Assert.InRange(kept.TotalSeconds, 6 * 60 - 5, 6 * 60 + 5);        // 6 of the 10 minutes stay

			Role.baseRoleData.gold = 1000;
			Remove(guid);
		}

		// Rules: on entering the town, a building the server finished offline has its hit points back
		// and shows as done; a building destroyed in an attack is rebuilt, gets its hit points back, and the
		// repair is sent to the server.
		[Fact]
		public void FinishesOfflineAndRepairsAfterAnAttack()
		{
			Ready();
			Role.baseRoleData.gold = 1000;
			int guid = Place(GoldHouse);
			Complete(guid);
			int maxHP = GameDataDB.UnitDB.GetData(GoldHouse).Attr.MaxHP;
			Role.buildingData[guid].hp = 1;
			m_Game.Server.Push(new JSONPG_StoC_OfflineBuildingFinish { iBuildingGUID_0 = guid, iBuildingGUID_1 = -1, iBuildingGUID_2 = -1, iBuildingGUID_3 = -1, iBuildingGUID_4 = -1 });
			Assert.True(GameFixture.RunUntil(() => Role.buildingData[guid].hp == maxHP, 5));
			GameFixture.App.EnteredCombatScene = false;        // the town entered from the login, not from a battle
			Map.EnterManageModeShow();
			Assert.Equal(-1, Role.offlineFinishBuildings[0]);

			Building house = Map.FindBuilding(guid);
			ENUM_BuildingState state = Role.buildingData[guid].state;
			Role.buildingData[guid].hp = 0;
			house.ChangeState(state);
			Assert.Equal(ENUM_BuildingState.ENUM_BuildingState_Destroyed, house.State);
			Map.EnterManageModeShow();
			Assert.True(GameFixture.RunUntil(() => Sent(PacketID.ENUM_JSONPG_CtoS_BuildingRepair).Count > 0, 8));
			Assert.Equal(maxHP, Role.buildingData[guid].hp);
			Assert.Equal(state, house.State);
			Remove(guid);
		}

		// The server's god power record of a temple slot (0 unless named), at level 1 with nothing made or waiting.
		void GodPowerAtLevel1(int slot = 0)
		{
			m_Game.Server.Push(new JSONPG_StoC_RoleSync_RoleGodPower
			{
				iRoleDBID = Role.roleDBID, iIndex = slot, iLv = 1, iNowCount = 0, iWaitCount = 0, iCreateOrder = 0,
				CreateTime = "1970/01/01 00:00:00", UpgradeTime = "1970/01/01 00:00:00",
			});
			Assert.True(GameFixture.RunUntil(() => Role.godPower.ContainsKey(slot) && Role.godPower[slot].waitCount == 0 && Role.godPower[slot].lv == 1, 5));
		}

		// Opens the temple's menu from the temple's building menu (its "pray" button, or its "upgrade" one)
		// and selects a god power (the first unless named).
		static GUITemple OpenTemple(int guid, bool upgrade, int slot = 0)
		{
			GUIBuilding menu = Tap(guid);
			tk2dUIItem refButton = upgrade ? menu.m_OpenGodPowerUpgradeButtonRefObj : menu.m_OpenGodPowerCreateButtonRefObj;
			Press(refButton.transform.parent.Find(refButton.name + guid).GetComponent<tk2dUIItem>());
			GUITemple temple = Singleton<GUITemple>.instance;
			// The player taps the god power's ball.
			Press(Ball(temple, slot));
			tk2dUIItem button = upgrade ? temple.m_UpgradeButton : temple.m_PrayButton;
			Assert.True(GameFixture.RunUntil(() => button.enabled && button.gameObject.activeInHierarchy, 3));
			return temple;
		}

		// The temple wheel's ball of a god power.
		static tk2dUIItem Ball(GUITemple temple, int slot)
		{
			return temple.m_SlotRefObj.transform.parent.Find(temple.m_SlotRefObj.name + slot).GetComponent<tk2dUIItem>();
		}

		// In a finished temple's menu, praying for the first god power queues one (first in the queue,
		// its timer started) and tells the server. After a turn of the wheel every ball takes a tap.
		[Fact]
		public void PraysForAGodPower()
		{
			Ready();
			Role.baseRoleData.gold = 1000;
			Role.baseRoleData.sp = 1000;
			GodPowerAtLevel1();
			int guid = Place(Temple);
			Complete(guid);

			GUITemple temple = OpenTemple(guid, false);
			Press(temple.m_PrayButton);

			Assert.Equal(1, Role.godPower[0].waitCount);
			Assert.Equal(1, Role.godPower[0].createOrder);
			Assert.True(Role.godPower[0].createTime > new DateTime(1970, 1, 1));
			Assert.True(WaitSent(PacketID.ENUM_JSONPG_CtoS_GodPowerCreate));
			Assert.Contains("\"iPos\":0,\"iCount\":1", Sent(PacketID.ENUM_JSONPG_CtoS_GodPowerCreate).Single());

			Press(Ball(temple, 1));
			GameFixture.Run(1);
			Assert.All(Enumerable.Range(0, 5), i => Assert.True(Ball(temple, i).enabled, "ball " + i));
			Press(Ball(temple, 0));     // turned back, as the other tests find it
			GameFixture.Run(1);
			temple.Close();
			Remove(guid);
		}

		// Rules: upgrading a god power starts its timer and tells the server; while a god power is being
		// made, the upgrade offers to finish the making for the time table's gems instead, and sends nothing. A
		// running upgrade can be finished for gems, and the level 2 power can be prayed for.
		[Fact]
		public void UpgradesAGodPowerOnlyWhenNoneIsBeingMade()
		{
			Ready();
			Role.baseRoleData.gold = 1000;
			Role.baseRoleData.sp = 1000;
			GodPowerAtLevel1();
			int guid = Place(Temple);
			Complete(guid);
			GUITemple temple = OpenTemple(guid, false);
			Press(temple.m_PrayButton);
			temple.Close();

			temple = OpenTemple(guid, true);
			Press(temple.m_UpgradeButton);
			Press(temple.m_InfoUpgradeButton);
			GUIItemMallConfirmBox confirm = Singleton<GUIItemMallConfirmBox>.instance;
			Assert.True(confirm.gameObject.activeSelf);
			Assert.Equal(ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, confirm.m_MoneyType);
			Assert.Equal(1, confirm.m_Price);       // 30 s of making: the first step of the time table
			Assert.Empty(Sent(PacketID.ENUM_JSONPG_CtoS_GodPowerUpgrade));
			confirm.Close();
			temple.Close();

			GodPowerAtLevel1();
			temple = OpenTemple(guid, true);
			Press(temple.m_UpgradeButton);
			Press(temple.m_InfoUpgradeButton);
			Assert.True(Role.godPower[0].upgradeTime > new DateTime(1970, 1, 1));
			Assert.True(WaitSent(PacketID.ENUM_JSONPG_CtoS_GodPowerUpgrade));
			Assert.Contains("\"iPos\":0", Sent(PacketID.ENUM_JSONPG_CtoS_GodPowerUpgrade).Single());

			// Finishing the upgrade now buys it for gems (item 2102); the server's answer raises the power to level 2,
			// which can be prayed for.
			Press(temple.m_CompleteButton);
			Press(Singleton<GUIItemMallConfirmBox>.instance.m_OKButton);
			Assert.True(WaitSent(ItemMallBuy));
			Assert.Contains("\"iItemDBFID\":2102,\"iCount\":1,\"iValue1\":0,", Sent(ItemMallBuy).Single());
			Assert.True(GameFixture.RunUntil(() => Role.godPower[0].lv == 2, 5));
			temple.Close();
			temple = OpenTemple(guid, false);
			Assert.True(temple.m_PrayButton.enabled);

			temple.Close();
			GodPowerAtLevel1();
			Remove(guid);
		}

		// The second god power needs temple level 2: at level 1 its ball's pray button takes no tap; once the
		// temple's upgrade is done, the menu opens on that ball again and its power is prayed for.
		[Fact]
		public void PraysForTheSecondGodPowerFromTempleLevel2()
		{
			Ready();
			Role.baseRoleData.gold = 1000;
			Role.baseRoleData.sp = 1000;
			GodPowerAtLevel1();
			GodPowerAtLevel1(1);
			int guid = Place(Temple);
			Complete(guid);
			GUITemple temple = OpenTemple(guid, false);
			Press(Ball(temple, 1));
			Assert.False(temple.m_PrayButton.SimulateClick());
			temple.Close();

			Press(Tap(guid).m_UpgradeButton);
			Press(Singleton<GUIInfoAndUpgrade>.instance.m_UpgradeButton);
			Assert.True(WaitSent(PacketID.ENUM_JSONPG_CtoS_BuildingUpgrade));
			Complete(guid);
			GUIBuilding menu = Tap(guid);
			Press(menu.m_OpenGodPowerCreateButtonRefObj.transform.parent.Find(menu.m_OpenGodPowerCreateButtonRefObj.name + guid).GetComponent<tk2dUIItem>());
			Press(temple.m_PrayButton);
			Assert.True(WaitSent(PacketID.ENUM_JSONPG_CtoS_GodPowerCreate));
			Assert.Contains("\"iPos\":1,\"iCount\":1", Sent(PacketID.ENUM_JSONPG_CtoS_GodPowerCreate).Single());

			// The wheel turned back to the first ball, as the other tests find it (a ball takes taps once a turn ends).
			GameFixture.Run(0.5);
			Press(Ball(temple, 0));
			GameFixture.Run(0.5);
			temple.Close();
			GodPowerAtLevel1(1);
			Remove(guid);
		}

		// A citizen the server syncs to the role (a swordsman, working nowhere).
		void Citizen(int guid)
		{
			m_Game.Server.Push(new JSONPG_StoC_RoleSync_RoleCitizenData
			{
				iRoleDBID = Role.roleDBID, iIndex = guid, iGUID = guid, iNameID = 1, iCitizenID = 2000101,
				iNormalLV = 1, iBunkerGUID = -1, iBizGUID = -1, iMaxHP = 300, iAttack = 30, iDefense = 10,
			});
			Assert.True(GameFixture.RunUntil(() => Role.citizenData.ContainsKey(guid), 5));
		}

		// Drags the citizen out of the open citizen list: the visible slot that shows him starts the drag.
		static void DragFromCitizenList(int citizen)
		{
			GUIExchangeInfo exchange = Singleton<GUIExchangeInfo>.instance;
			foreach (cUI_CitizenListNew_MiniSlot slot in Singleton<GUICitizenListNew_Mini>.instance.m_CitizenListDynamicListController.m_SlotList)
			{
				if (slot.m_Base.SimulateDrag() && exchange.m_Info.m_GUID == citizen)
					return;
				exchange.Drop();
			}
			Assert.Fail("the citizen list does not show citizen " + citizen);
		}

		// A finished gold house's menu has a job slot; tapping it opens the citizen list, and dragging a
		// citizen from the list onto the slot asks the server to put him there and to lock him as staff; the
		// server's answer marks him as staff.
		[Fact]
		public void AssignsACitizenToABusiness()
		{
			AssignsFromTheCitizenList(GoldHouse, 7001, menu => menu.m_AssignJobButtonRefObj.transform.parent.Find("AssignJobButton0").GetComponent<tk2dUIItem>());
		}

		// A finished bunker's menu has a guard slot for each of its guards; dragging a citizen from the list onto
		// one asks the server to post him there and locks him as staff.
		[Fact]
		public void PostsAGuardInABunker()
		{
			AssignsFromTheCitizenList(Bunker, 7002, menu =>
			{
				Assert.Equal(GameDataDB.UnitDB.GetData(Bunker).MaxCitizen, menu.m_GuardButtonRefObj.transform.parent.GetComponentsInChildren<tk2dUIItem>().Count(i => i.name.StartsWith("GuardButton") && i.gameObject.activeSelf));
				return menu.m_GuardButtonRefObj.transform.parent.Find("GuardButton0_").GetComponent<tk2dUIItem>();
			});
		}

		// A finished building of the unit, its menu's slot (found by slotOf) pressed, the citizen dragged from the list
		// onto it: the server is asked to put him there (iPos 0) and he is locked as staff. The building goes after.
		void AssignsFromTheCitizenList(int unit, int citizen, Func<GUIBuilding, tk2dUIItem> slotOf)
		{
			Ready();
			Role.baseRoleData.gold = 1000;
			Citizen(citizen);
			int guid = Place(unit);
			Complete(guid);

			tk2dUIItem slot = slotOf(Tap(guid));
			Press(slot);
			Assert.True(Singleton<GUICitizenListNew_Mini>.instance.gameObject.activeInHierarchy);
			DragFromCitizenList(citizen);
			Assert.True(slot.SimulateDrop());

			Assert.True(WaitSent(PacketID.ENUM_JSONPG_CtoS_BuildingAssign));
			Assert.Contains("\"iBuildingGUID\":" + guid + ",\"iPos\":0,\"iCitizenGUID\":" + citizen, Sent(PacketID.ENUM_JSONPG_CtoS_BuildingAssign).Single());
			Assert.True(GameFixture.RunUntil(() => Role.citizenData[citizen].optionFlag.StuffLock, 5));

			Singleton<GUICitizenListNew_Mini>.instance.Close();
			Remove(guid);
			Role.citizenData.Remove(citizen);
		}

		// A colosseum's defence button shows its bunkers; a citizen dragged onto a defence slot asks the server to
		// post him there (2600). Its attack button: a citizen dragged onto an attack slot, the refresh asks the server for
		// a rival (2602), whose defenders it syncs; the PK button starts the duel, the player's citizen beats the rival's
		// weaker one, and the summary shows the win. The rival's other defence slots are empty (citizen -1).
		[Fact]
		public void FightsAnArenaDuel()
		{
			Ready();
			Role.baseRoleData.gold = 1000;
			const int citizen = 7003;
			const int rival = 3001;
			Citizen(citizen);
			int guid = Place(Colosseum);
			Complete(guid);

			GUIBuilding menu = Tap(guid);
			Press(menu.m_PKDefenseButtonRefObj.transform.parent.Find(menu.m_PKDefenseButtonRefObj.name + guid).GetComponent<tk2dUIItem>());
			PKManager pk = GameFixture.App.pkManager;
			Press(pk.transform.Find("PKDefenseBunkerButton0").GetComponent<tk2dUIItem>());
			GUIPKBunker bunker = Singleton<GUIPKBunker>.instance;
			Press(bunker.m_AssignButtons[0]);
			DragFromCitizenList(citizen);
			Assert.True(bunker.m_AssignButtons[0].SimulateDrop());
			Assert.True(WaitSent(2600));
			Assert.Contains("\"iPos\":0,\"iCitizenGUID\":" + citizen, Sent(2600).Single());
			m_Game.Server.Push(new JSONPG_StoC_RoleSync_RolePKDefCitizen { iRoleDBID = Role.roleDBID, iIndex = 0, iCitizenGUID = citizen, iTmpID = 2000101, iDefPos = 0, iNormalLV = 1, iMaxHP = 300, iAttack = 30, iDefense = 10 });
			Assert.True(GameFixture.RunUntil(() => Role.pkDefCitizen.ContainsKey(0), 5));
			Singleton<GUICitizenListNew_Mini>.instance.Close();
			Press(GUIHUD.instance.m_PKDefenseExitButton);

			// The exit turns back to the colosseum, selected, with its menu.
			Assert.Same(Map.FindBuilding(guid), Map.GetOnSelectUnit());
			Assert.True(GUIHUD.instance.IsBuildingMenuOpen());
			Assert.Equal(guid, menu.m_UnitGUID);
			Press(menu.m_PKFightButtonRefObj.transform.parent.Find(menu.m_PKFightButtonRefObj.name + guid).GetComponent<tk2dUIItem>());
			Press(pk.transform.Find("PKAttackBunkerButton0").GetComponent<tk2dUIItem>());
			Press(bunker.m_AssignButtons[0]);
			DragFromCitizenList(citizen);
			Assert.True(bunker.m_AssignButtons[0].SimulateDrop());
			Singleton<GUICitizenListNew_Mini>.instance.Close();
			m_Game.Server.Log = line =>
			{
				if (line.StartsWith("game <- ") && line.Contains("\"PKID\":2602"))
				{
					m_Game.Server.Push(new JSONPG_StoC_RoleSync_RolePKDefCitizen { iRoleDBID = rival, iIndex = 0, iCitizenGUID = 1, iTmpID = 2000101, iDefPos = 0, iNormalLV = 1, iMaxHP = 30, iAttack = 3, iDefense = 1 });
					for (int i = 1; i <= 2; i++)
						m_Game.Server.Push(new JSONPG_StoC_RoleSync_RolePKDefCitizen { iRoleDBID = rival, iIndex = i, iCitizenGUID = -1, iDefPos = i });
				}
			};
			try
			{
				Press(GUIHUD.instance.m_PKAttackSideRefreshButton);
				Assert.True(GameFixture.RunUntil(() => GUIHUD.instance.m_PKAttackSidePKButton.enabled, 5));
				Press(GUIHUD.instance.m_PKAttackSidePKButton);
				Assert.Equal(ENUM_PKState.ENUM_PKState_Battling, pk.m_PKState);
				Assert.True(GameFixture.RunUntil(() => GUIHUD.instance.m_PKSummaryPanel.activeSelf, 30));
				Assert.Equal(ENUM_PKResult.ENUM_PKResult_Win, pk.PKResult);
				Press(GUIHUD.instance.m_PKSummaryExitButton);
			}
			finally
			{
				Role.pkDefCitizen.Remove(0);
				Remove(guid);
				Role.citizenData.Remove(citizen);
			}
		}
	}
}
