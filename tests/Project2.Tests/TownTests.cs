using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Xunit;

namespace Project2.Tests
{
	// Town jobs: select, move, edit mode, expansions, visit, tourists' gifts and ads, the wandering Ronin. Buildings are
	// selected, held and dropped and roads laid and cleared by a finger (GameFixture.Finger, TapBuilding); to place a
	// building a test calls what the tile's drag handler calls (MapManager.UpdateMovingBuilding); buttons are tapped.
	[Collection("Game")]
	public class TownTests
	{
		const int GOLD_HOUSE = 1210001;
		const int COLOSSEUM = 1170001;

		readonly GameFixture m_Game;
		readonly List<string> m_Packets = new List<string>();

		public TownTests(GameFixture game)
		{
			m_Game = game;
			m_Game.Server.Log = line => { lock (m_Packets) m_Packets.Add(line); };
		}

		static MapManager Map
		{
			get { return GameFixture.App.mapManager; }
		}

		static C_RoleDataEx Role
		{
			get { return GameFixture.App.roleSystem.GetRoleData(); }
		}

		List<string> Sent(int pkid)
		{
			lock (m_Packets)
				return m_Packets.FindAll(p => p.StartsWith("game <- ") && (p.Contains("\"PKID\":" + pkid + ",") || p.Contains("\"PKID\":" + pkid + "}")));
		}

		static JsonElement Packet(string line)
		{
			return JsonDocument.Parse(line.Substring(line.IndexOf('{'))).RootElement;
		}

		static int[] Ints(JsonElement packet, string name)
		{
			return packet.GetProperty(name).EnumerateArray().Select(e => e.GetInt32()).ToArray();
		}

		List<string> Answered(int pkid)
		{
			lock (m_Packets)
				return m_Packets.FindAll(p => p.StartsWith("game -> ") && (p.Contains("\"PKID\":" + pkid + ",") || p.Contains("\"PKID\":" + pkid + "}")));
		}

		// A building that can be moved, on the map: one built before, else a gold house through the build flow.
		static Building MovableBuilding()
		{
			foreach (S_BuildingData data in Role.buildingData.Values.ToList())
			{
				Building found = Map.FindBuilding(data.guid);
				if (found != null && data.x >= 0 && GameDataDB.UnitDB.GetData(data.tmpID).CantEdit == 0)
					return found;
			}
			return Map.FindBuilding(Placed(GOLD_HOUSE));
		}

		// A building of that kind through the build flow, at the spot, or where the build menu puts it, under construction.
		static int Placed(int templeteID, uint? spot = null)
		{
			if (Role.tempRoleData.leftWorkerCount <= 0)
				Role.tempRoleData.leftWorkerCount = 1;
			int guid = Map.GenerateBuildingGUID();
			Map.BulidNewBuilding(templeteID);
			if (spot.HasValue)
				Map.UpdateMovingBuilding(spot.Value);
			Map.m_btnUnitEditorOK.SimulateClick();
			Assert.True(GameFixture.RunUntil(() => Map.FindBuilding(guid) != null && !Map.IsBuildingMoving(), 5));
			Map.DeSelectSelectingUnit();
			return guid;
		}

		// A building of that kind placed, then finished by the server's word.
		int Built(int templeteID, uint? spot = null)
		{
			int guid = Placed(templeteID, spot);
			m_Game.Server.Push(new JSONPG_StoC_BuildingCompleted { iGUID = guid });
			Assert.True(GameFixture.RunUntil(() => Role.buildingData[guid].state == ENUM_BuildingState.ENUM_BuildingState_Normal, 5), "the building was not finished");
			return guid;
		}

		// A free 2x2 spot in the built-up area, away from the given one.
		static uint FreeSpot(int awayX, int awayY)
		{
			int minX = 0, minY = 0, maxX = 0, maxY = 0;
			Map.GetMapExpandedRegion(ref minX, ref minY, ref maxX, ref maxY);
			for (int x = maxX; x > minX + 2; x--)
				for (int y = maxY; y > minY + 2; y--)
					if ((System.Math.Abs(x - awayX) > 3 || System.Math.Abs(y - awayY) > 3) && Map.CanPlacement((uint)x, (uint)y, GOLD_HOUSE))
						return Map.TileIndex((uint)x, (uint)y);
			throw new Xunit.Sdk.XunitException("no free spot");
		}

		// A gold house open for business (Normal) beside the road from the teleport: built through the build flow
		// next to the road, then finished by the server's word. The roads are laid with the edit mode's tools.
		Building Shop()
		{
			foreach (S_BuildingData data in Role.buildingData.Values.ToList())
				if (data.state == ENUM_BuildingState.ENUM_BuildingState_Normal && C_RoleDataEx.IsBizBuildingUnit(GameDataDB.UnitDB.GetData(data.tmpID).Type) && Map.FindBuilding(data.guid) != null)
					return Map.FindBuilding(data.guid);

			uint rx = Map.FindBuilding(1).LocatedTile.GetX();
			uint[] column = GameFixture.RoadFromTheTeleport();

			uint spot = 0;
			foreach (uint ry in column)
				foreach (uint x in new[] { rx + 2, rx - 2 })
					if (spot == 0 && Map.CanPlacement(x, ry, GOLD_HOUSE))
						spot = Map.TileIndex(x, ry);
			Assert.NotEqual(0u, spot);
			return Map.FindBuilding(Built(GOLD_HOUSE, spot));
		}

		// A finger's tap on a building selects it and opens its menu, also on one that earns nothing (the barrack, a
		// colosseum built for it); a tap on another switches; a tap on bare ground closes it.
		[Fact]
		public void SelectingABuildingOpensItsMenu()
		{
			int colosseum = Built(COLOSSEUM);
			try
			{
				GameFixture.TapBuilding(0);
				GameFixture.TapBuilding(1);
				Assert.True(Map.IsTeleportSelecting);
				GameFixture.TapBuilding(50);
				GameFixture.TapBuilding(colosseum);
				GameFixture.TapBareGround(colosseum);
			}
			finally
			{
				Map.DeSelectSelectingUnit();
				Map.DestroyBuildingForUtility(colosseum);
			}
		}

		// A tile of that kind in the screen's middle (away from the HUD), where a finger needs no scroll: a held finger
		// or a selected building would make a scroll's drag a move.
		static Tile TileInView(System.Func<Tile, bool> kind)
		{
			UnityEngine.Camera camera = GameFixture.App.mit2DSystem.GetMainCamera().camera;
			UnityEngine.Rect middle = new UnityEngine.Rect(UnityEngine.Screen.width / 4, UnityEngine.Screen.height / 4, UnityEngine.Screen.width / 2, UnityEngine.Screen.height / 2);
			return UnityEngine.Object.FindObjectsOfType<Tile>().First(t => kind(t) && middle.Contains(camera.WorldToScreenPoint(t.transform.position)));
		}

		// A finger held on a selected building lifts it; slid where it can't go and lifted, it goes back where it
		// was. The castle can't be moved.
		[Fact]
		public void MovingABuildingLiftsItAndACancelPutsItBack()
		{
			Building house = MovableBuilding();
			int guid = house.m_GUID;
			S_BuildingData data = Role.buildingData[guid];
			int x = data.x, y = data.y;
			Tile tile = house.LocatedTile;

			GameFixture.TapBuilding(guid);
			GameFixture.Finger(tile.GetX(), tile.GetY());   // held
			Assert.True(Map.IsBuildingMoving());
			Assert.Equal(guid, Map.GetMovingBuildingGUID());
			Tile taken = TileInView(t => !Map.CanPlacement(t.GetX(), t.GetY(), data.tmpID));
			GameFixture.Finger(taken.GetX(), taken.GetY());
			GameFixture.Lift();

			Assert.False(Map.IsBuildingMoving());
			Assert.Equal(x, data.x);
			Assert.Equal(y, data.y);
			Assert.Equal(guid, Map.GetTile((uint)x, (uint)y).GetUnitGUID());
			Assert.Same(Map.FindBuilding(guid), Map.GetOnSelectUnit());
			Map.DeSelectSelectingUnit();

			GameFixture.TapBuilding(0);
			Tile castle = Map.FindBuilding(0).LocatedTile;
			GameFixture.Finger(castle.GetX(), castle.GetY());   // held
			Assert.False(Map.IsBuildingMoving());
			GameFixture.Lift();
			Map.DeSelectSelectingUnit();
			Assert.Empty(Sent(308));
		}

		// Once the guide is done, a finger's drag scrolls the town: the map follows the finger.
		[Fact]
		public void ADragScrollsTheTown()
		{
			UnityEngine.Camera camera = GameFixture.App.mit2DSystem.GetMainCamera().camera;
			UnityEngine.Vector3 castle = Map.FindBuilding(0).transform.position, before = camera.WorldToScreenPoint(castle);
			GameFixture.Drag(new UnityEngine.Vector2(500, 300), new UnityEngine.Vector2(700, 200));
			UnityEngine.Vector3 after = camera.WorldToScreenPoint(castle);
			Assert.Equal(before.x + 200, after.x, 1);
			Assert.Equal(before.y - 100, after.y, 1);
		}

		// In edit mode, roads are laid on from the guide's and one cleared by a finger, a building is stored and
		// placed again elsewhere; confirming sends the roads and the new position (MultiEdit) and leaves edit mode.
		// While a building is still stored the confirm button is off; cancel puts everything back.
		[Fact]
		public void EditModeLaysRoadsMovesABuildingAndConfirmSendsIt()
		{
			Building house = MovableBuilding();
			int guid = house.m_GUID;
			int x = Role.buildingData[guid].x, y = Role.buildingData[guid].y;
			ENUM_UnitType type = GameDataDB.UnitDB.GetData(Role.buildingData[guid].tmpID).Type;
			GUIHUD hud = GUIHUD.instance;

			GameFixture.InView(house.LocatedTile.GetX(), house.LocatedTile.GetY());   // the road editor holds the camera
			hud.m_RoadEditModeButton.SimulateClick();
			Assert.True(Map.RoadEditMode);
			Assert.True(hud.m_RoadConstructionBottomPanel.activeSelf);

			// Store (selected by a finger's tap), then cancel: the building is back.
			GameFixture.Finger(house.LocatedTile.GetX(), house.LocatedTile.GetY());
			GameFixture.Lift();
			Assert.False(hud.IsBuildingMenuOpen());
			hud.m_RCStorageButton.SimulateClick();
			Assert.False(Role.buildingData.ContainsKey(guid));
			Assert.Null(Map.FindBuilding(guid));
			Assert.False(hud.m_RCConfirmButton.enabled);
			hud.m_RCCancelButton.SimulateClick();
			Assert.False(Map.RoadEditMode);
			Assert.Equal(x, Role.buildingData[guid].x);
			Assert.Equal(y, Role.buildingData[guid].y);
			Assert.NotNull(Map.FindBuilding(guid));

			// Roads on from the road tutorial's, off its cells, as a finger lays them anywhere once its guide is played
			// (slid over the tiles; the lift lays them), then one cleared again by the finger in clear-road mode.
			hud.m_RoadEditModeButton.SimulateClick();
			hud.m_RCBuildRoadButton.SimulateClick();
			Assert.True(Map.IsBuildRoadMode());
			int roadsBefore = Map.GetRoadData().Count;
			GameFixture.Finger(26, 15);
			GameFixture.Finger(24, 15);
			GameFixture.Lift();
			Assert.True(Map.IsRoadExist(26, 15) && Map.IsRoadExist(24, 15));
			hud.m_RCClearRoadButton.SimulateClick();
			GameFixture.Finger(24, 15);
			GameFixture.Lift();
			Assert.False(Map.IsRoadExist(24, 15));
			hud.m_RCClearRoadButton.SimulateClick();
			Assert.False(Map.IsClearRoadMode());
			Assert.True(hud.m_RCConfirmButton.enabled);

			// Store the building and place it elsewhere (the storage slot's tap, the drag, the OK).
			Tile tile = Map.FindBuilding(guid).LocatedTile;
			GameFixture.Finger(tile.GetX(), tile.GetY());
			GameFixture.Lift();
			hud.m_RCStorageButton.SimulateClick();
			Assert.False(hud.m_RCConfirmButton.enabled);
			GUIBuildingStorage storage = Singleton<GUIBuildingStorage>.instance;
			int tab = Enumerable.Range(0, (int)ENUM_BuildNewType.Max).First(i => storage.CheckBuildNewType((ENUM_BuildNewType)i, type));
			Assert.True(storage.m_TagToggleButtonGroup.ToggleBtns[tab].uiItem.SimulateClick());
			Assert.True(storage.m_BuilingListDynamicListController.m_SlotList.Single(slot => slot.m_SlotButton.gameObject.activeInHierarchy).m_SlotButton.SimulateClick());
			uint target = FreeSpot(x, y);
			Map.UpdateMovingBuilding(target);
			Map.m_btnUnitEditorOK.SimulateClick();
			Assert.False(Map.IsBuildingMoving());
			Assert.True(hud.m_RCConfirmButton.enabled);

			hud.m_RCConfirmButton.SimulateClick();
			Assert.True(GameFixture.RunUntil(() => Singleton<GUIOKCancelBox>.instance.gameObject.activeSelf, 2));
			GameFixture.Run(0.1);
			Singleton<GUIOKCancelBox>.instance.m_OKButton.SimulateClick();
			Assert.False(Map.RoadEditMode);
			Assert.True(GameFixture.RunUntil(() => Answered(301).Count > 0, 5), "no MultiEdit answer");

			JsonElement edit = Packet(Assert.Single(Sent(300)));
			Assert.Equal(new[] { guid }, Ints(edit, "GUIDs_B"));
			Assert.Equal(new[] { (int)Map.TileX(target) }, Ints(edit, "Xs_B"));
			Assert.Equal(new[] { (int)Map.TileY(target) }, Ints(edit, "Ys_B"));
			Assert.Equal(new[] { 26 }, Ints(edit, "Xs_R"));
			Assert.Equal(roadsBefore + 1, Map.GetRoadData().Count);
			Assert.Equal((int)Map.TileX(target), Role.buildingData[guid].x);
			Assert.Equal((int)Map.TileY(target), Role.buildingData[guid].y);
			Assert.Equal(guid, Map.GetTile(target).GetUnitGUID());
			Assert.True(GameFixture.App.serverSevice.IsConnectToGameServer());
		}

		// In edit mode a road marked for clearing goes when the finger is lifted; Cancel, off while the mark is
		// down, is on again and puts the road back.
		[Fact]
		public void ClearingARoadLeavesCancelOn()
		{
			Shop();   // the road up from the teleport
			GUIHUD hud = GUIHUD.instance;
			Tile teleport = Map.FindBuilding(1).LocatedTile;
			uint x = teleport.GetX(), y = teleport.GetY() + 4;

			hud.m_RoadEditModeButton.SimulateClick();
			hud.m_RCClearRoadButton.SimulateClick();
			GameFixture.Finger(x, y);
			Assert.False(hud.m_RCCancelButton.enabled);
			GameFixture.Lift();
			Assert.False(Map.IsRoadExist(x, y));
			Assert.True(hud.m_RCCancelButton.enabled);

			hud.m_RCCancelButton.SimulateClick();
			Assert.True(GameFixture.RunUntil(() => Singleton<GUIOKCancelBox>.instance.gameObject.activeSelf, 2));
			GameFixture.Run(0.1);
			Singleton<GUIOKCancelBox>.instance.m_OKButton.SimulateClick();
			Assert.False(Map.RoadEditMode);
			Assert.True(Map.IsRoadExist(x, y));
		}

		// A new role's guide, as the fixture played it by taps in the town: the name (sent), the road
		// button and the road tutorial, whose four roads on its cells ended it (guide 3, told to the server) and join the
		// castle to the teleport; their confirm (MultiEdit); the first building (guide 35), the practice, summon and barrack
		// tips (14, 10, 11), an intensify's tip while 4 is unset (208), the barrack's close once its troops make 8 stars (4)
		// and the mission button (12). No step is left showing, the HUD menus are on, and roads go anywhere from now on
		// (guide 3 is what the finger's tile code asks).
		[Fact]
		public void TheNewPlayerGuideLeadsThroughTheNameAndTheRoadTutorial()
		{
			List<string> sent = GameFixture.GuideSent;
			Assert.Contains(sent, p => p.Contains("\"strContent\":\"Newcomer\"") && p.Contains("\"PKID\":222"));
			foreach (int flag in new[] { 0, 3, 35, 14, 10, 11, 4, 12 })
			{
				Assert.True(Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(flag));
				Assert.Contains(sent, p => p.Contains("\"iFlagID\":" + flag + ",\"iValue\":1"));
			}
			JsonElement edit = Packet(sent.Single(p => p.Contains("\"PKID\":300,") || p.Contains("\"PKID\":300}")));
			Assert.Equal(new[] { 28, 30, 34, 36 }, Ints(edit, "Xs_R"));
			Assert.True(Map.CheckCastleTeleportConnect(false, -1, -1));
			Assert.Equal(0, Singleton<GUIUserGuide>.instance.GetNowGuideID());
			Assert.True(GUIHUD.instance.m_BuildButton.enabled && GUIHUD.instance.m_AchievementButton.enabled);
		}

		// Visiting a player from the ranking shows the host's town; the back button returns to the own town and
		// reopens the ranking on the same tab. A failed visit shows a box and stays home.
		[Fact]
		public void VisitFromTheRankingAndBack()
		{
			string me = Role.baseRoleData.roleName;
			GUIRankMenu rank = Singleton<GUIRankMenu>.instance;
			rank.m_ToggleButtonGroupTag.SelectedIndex = 1;
			rank.OnClickRankSlot(5, UnityEngine.Vector3.zero);
			rank.OnClickVisitButton(null);
			Assert.True(GameFixture.RunUntil(() => GameFixture.App.GetCurrentGameState() is MainState && Map != null && Map.GameMode == ENUM_GameMode.ENUM_GameMode_Visit, 20), "the visit did not start");
			VisitSystem visit = GameFixture.App.m_VisitSystem;
			Assert.True(visit.Visiting);
			Assert.Equal("Host5", visit.HostRoleData.baseRoleData.roleName);
			Assert.Equal(me, Role.baseRoleData.roleName);
			Assert.Single(Sent(350));

			GameFixture.Run(0.5);
			GUIHUD.instance.m_VisitBackButton.SimulateClick();
			Assert.True(GameFixture.RunUntil(() => GameFixture.App.GetCurrentGameState() is MainState && Map != null && Map.GameMode == ENUM_GameMode.ENUM_GameMode_Manage && Map.IsMapInitialed, 20), "did not come back");
			Assert.False(visit.Visiting);
			Assert.Null(visit.HostRoleData);
			rank = Singleton<GUIRankMenu>.instance;
			Assert.True(rank.gameObject.activeSelf);
			Assert.Equal(1, rank.m_ToggleButtonGroupTag.SelectedIndex);
			Assert.True(Map.IsLockInputMenuOpen());
			rank.Close();

			m_Game.Server.Push(new JSONPG_StoC_VisitSomeoneResult { emResult = ENUM_VisitSomeoneResult.ENUM_VisitSomeoneRs_GetRoleFail });
			Assert.True(GameFixture.RunUntil(() => Singleton<GUIMessageBox>.instance.gameObject.activeSelf, 5));
			GameFixture.Run(0.1);
			Singleton<GUIMessageBox>.instance.m_OKButton.SimulateClick();
			Assert.False(Singleton<GUIMessageBox>.instance.gameObject.activeSelf);
			GameFixture.Run(0.5);
			Assert.False(visit.Visiting);
			Assert.Equal(ENUM_GameMode.ENUM_GameMode_Manage, Map.GameMode);
		}

		// The wandering Ronin: the first tap introduces it (its row's dialogue), whose end opens the hire menu;
		// hire it for its price in gems; the server's answer sends it to the castle. Without the gems the hire goes to
		// the shop offer and nothing is sent.
		[Fact]
		public void HireTheRonin()
		{
			const int price = 30;
			m_Game.Server.Push(new JSONPG_StoC_RoleSync_Value { iRoleDBID = Role.roleDBID, emType = ENUM_RoleSyncType.ENUM_RoleSyncType_VisitorEmployTmpID, iValue = 1 });
			m_Game.Server.Push(new JSONPG_StoC_RoleSync_RoleCitizenData { iRoleDBID = Role.roleDBID, iIndex = -1, iGUID = 77, iNameID = price, iCitizenID = 2000102, iNormalLV = 1, iMaxHP = 100 });
			Assert.True(GameFixture.RunUntil(() => Role.tempRoleData.visitorData.nameID == price, 5));
			Project2App.GetGameSystemData().IsRoninIntroduced = false;
			Map.AgentManager.CallRonin();   // the GM command; it also comes by chance when the town is entered
			Assert.True(GameFixture.RunUntil(() => Map.AgentManager.m_Ronin != null, 5));
			Ronin ronin = Map.AgentManager.m_Ronin;
			GUIGuestMercenary menu = Singleton<GUIGuestMercenary>.instance;
			GUIOKCancelBox box = Singleton<GUIOKCancelBox>.instance;

			// Too few gems: the shop offer, nothing sent.
			int gems = Role.baseRoleData.itemMallPointP;
			Role.baseRoleData.itemMallPointP = 0;
			ronin.HireIcon.GetComponent<tk2dUIItem>().SimulateClick();
			GUIDialogue intro = Singleton<GUIDialogue>.instance;
			Assert.True(intro.gameObject.activeSelf);
			// Its two lines: Next shows the second once the first takes taps, and Next on the last ends it.
			Assert.True(GameFixture.RunUntil(() => { intro.m_NextBtn.SimulateClick(); return !intro.gameObject.activeSelf; }, 5), "the intro stays on its first line");
			Assert.True(menu.gameObject.activeSelf);
			GameFixture.Run(0.1);
			menu.m_HireButton.SimulateClick();
			Assert.True(box.gameObject.activeSelf);
			Assert.Equal(GameDataDB.StrID(1419), box.m_MessageText.UnwrappedText);
			GameFixture.Run(0.1);
			box.m_CancelButton.SimulateClick();
			GameFixture.Run(0.5);
			Assert.Empty(Sent(346));
			Role.baseRoleData.itemMallPointP = gems;

			menu.m_HireButton.SimulateClick();
			Assert.True(box.gameObject.activeSelf);
			GameFixture.Run(0.1);
			box.m_OKButton.SimulateClick();
			Assert.True(GameFixture.RunUntil(() => ronin.State == ENUM_RoninState.ENUM_RoninState_BeHired, 5));
			Assert.Contains("\"iTmpID\":1,\"iPrice\":" + price, Assert.Single(Sent(346)));
			Assert.False(ronin.HireIcon.activeSelf);
			Assert.True(GameFixture.RunUntil(() => !menu.gameObject.activeSelf, 2));
		}

		// The build menu's expansions: buying the bigger town sends the item mall buy (2350) and the server's
		// new expansion level widens the map; the road expansion goes out the same way. Without the gold or the
		// gems for it, the buy ends in the shop offer and nothing is sent.
		[Fact]
		public void ExpandTheMapAndTheRoads()
		{
			GUIHUD.instance.m_BuildButton.SimulateClick();
			GUIBuildNew menu = Singleton<GUIBuildNew>.instance;
			GameFixture.Run(0.1);
			menu.m_TagToggleButtonGroup.SelectedIndex = (int)ENUM_BuildNewType.Gold;
			menu.m_TagToggleButtonGroup.SelectedIndex = (int)ENUM_BuildNewType.Road;   // the road tab lists the expansions
			List<cUI_BuildNewSlot> slots = menu.m_BuilingListDynamicListController.m_SlotList;
			GUIItemMallConfirmBox confirm = Singleton<GUIItemMallConfirmBox>.instance;
			GUIOKCancelBox offer = Singleton<GUIOKCancelBox>.instance;

			// Too poor: the gem price is asked, and OK leads to the shop offer, nothing is bought.
			int gold = Role.baseRoleData.gold, gems = Role.baseRoleData.itemMallPointP;
			Role.baseRoleData.gold = 0;
			Role.baseRoleData.itemMallPointP = 0;
			slots.Find(x => x.m_GUID == 2350).m_Base.SimulateClick();
			Assert.True(confirm.gameObject.activeSelf);
			Assert.Equal(ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, confirm.m_MoneyType);
			GameFixture.Run(0.1);
			confirm.m_OKButton.SimulateClick();
			Assert.True(offer.gameObject.activeSelf);
			Assert.Equal(GameDataDB.StrID(1419), offer.m_MessageText.UnwrappedText);
			GameFixture.Run(0.1);
			offer.m_CancelButton.SimulateClick();
			GameFixture.Run(0.5);
			Assert.Empty(Sent(420));
			Role.baseRoleData.gold = gold;
			Role.baseRoleData.itemMallPointP = gems;

			int minX = 0, minY = 0, maxX = 0, maxY = 0;
			Map.GetMapExpandedRegion(ref minX, ref minY, ref maxX, ref maxY);
			int level = Role.baseRoleData.mapExpandLv;
			slots.Find(x => x.m_GUID == 2350).m_Base.SimulateClick();
			Assert.Equal(ENUM_MoneyType.ENUM_MoneyType_Gold, confirm.m_MoneyType);
			GameFixture.Run(0.1);
			confirm.m_OKButton.SimulateClick();
			Assert.True(GameFixture.RunUntil(() => Answered(421).Count > 0, 5));
			Assert.Equal(2350, Packet(Assert.Single(Sent(420))).GetProperty("iItemDBFID").GetInt32());
			m_Game.Server.Push(new JSONPG_StoC_RoleSync_Value { iRoleDBID = Role.roleDBID, emType = ENUM_RoleSyncType.ENUM_RoleSyncType_MapExpandLv, iValue = level + 1 });
			Assert.True(GameFixture.RunUntil(() => Role.baseRoleData.mapExpandLv == level + 1, 5));
			int minX2 = 0, minY2 = 0, maxX2 = 0, maxY2 = 0;
			Map.GetMapExpandedRegion(ref minX2, ref minY2, ref maxX2, ref maxY2);
			Assert.Equal(minX - 2, minX2);
			Assert.Equal(maxX + 2, maxX2);
			Assert.Equal(maxY + 2, maxY2);

			GameFixture.Run(0.3);
			slots.Find(x => x.m_GUID == 2300).m_Base.SimulateClick();
			GameFixture.Run(0.1);
			confirm.m_OKButton.SimulateClick();
			Assert.True(GameFixture.RunUntil(() => Answered(421).Count > 1, 5));
			Assert.Equal(2300, Packet(Sent(420)[1]).GetProperty("iItemDBFID").GetInt32());
			Assert.False(Singleton<GUIMessageBox>.instance.gameObject.activeSelf);
			menu.Close();
		}

		// A tourist that has shopped turns happy (here every roll after shopping is the gift) and shows its
		// icon; tapping it gives the gift and tells the server (GetVisitorGift). An ad offer fails, as ads are never
		// ready: the error box, no reward, nothing sent, and the next offer goes to the other ad network, which fails
		// the same way.
		[Fact]
		public void TouristGiftAndTheFailedAd()
		{
			Shop();
			Map.SetupAllBizLocationLv();   // what the town's making does
			int[] rates = Map.AgentManager.TouristBehaveRateArray;
			var exceptions = new List<string>();
			UnityEngine.LogCallback log = (text, stack, type) => { if (type == UnityEngine.LogType.Exception) exceptions.Add(text); };
			UnityEngine.Application.logMessageReceived += log;
			Tourist tourist;
			try
			{
				rates[0] = rates[1] = 0;
				rates[2] = rates[3] = 1000;
				UnityEngine.Time.timeScale = 5;
				Map.AgentManager.CreateTourist(-1, false);   // what the respawn timer does
				tourist = Map.AgentManager.Tourists.LastOrDefault();
				Assert.NotNull(tourist);
				Assert.True(GameFixture.RunUntil(() => tourist.HappyIcon.activeSelf, 10), "the tourist shows no gift");
			}
			finally
			{
				UnityEngine.Time.timeScale = 1;
				UnityEngine.Application.logMessageReceived -= log;
				Map.AgentManager.CreateTouristBehaveRateList();
			}
			Assert.Empty(exceptions);
			Assert.Equal(ENUM_TouristState.ENUM_TouristState_Happy, tourist.State);
			Assert.Equal("Icon_TouristBonusCollectable", tourist.m_HappyIconSprite.CurrentSprite.name);
			tk2dUIItem icon = tourist.HappyIcon.GetComponent<tk2dUIItem>();

			// The gift (gold or soul, 50 of it, in the table).
			Role.baseRoleData.gold = 1000;
			Role.baseRoleData.sp = 1000;
			int resources = Role.baseRoleData.gold + Role.baseRoleData.sp;
			int gifts = Role.baseRoleData.visitorGift_Total;
			icon.SimulateClick();
			Assert.False(tourist.HappyIcon.activeSelf);
			Assert.Equal(gifts + 1, Role.baseRoleData.visitorGift_Total);
			Assert.Equal(resources + 50, Role.baseRoleData.gold + Role.baseRoleData.sp);
			Assert.True(GameFixture.RunUntil(() => Sent(326).Count > 0, 5));
			Assert.Equal(Role.GetCastleLv(), Packet(Assert.Single(Sent(326))).GetProperty("iCastleLv_C").GetInt32());

			// An ad offer (the icon a happy tourist shows when its gift is an ad).
			GUIMessageBox box = Singleton<GUIMessageBox>.instance;
			GameSystemData save = Project2App.GetGameSystemData();
			int adsLeft = Role.baseRoleData.visitorGift_IM;
			save.ADIndex = 0;
			tourist.HappyIcon.SetActive(true);
			tourist.m_HappyIconSprite.SetSprite("Icon_Ads");
			icon.SimulateClick();
			Assert.True(GameFixture.RunUntil(() => box.gameObject.activeSelf, 5));
			Assert.Equal(GameDataDB.StrID(1053) + " #0", box.m_MessageText.UnwrappedText);
			Assert.Equal(1, save.ADIndex);
			GameFixture.Run(0.1);
			box.m_OKButton.SimulateClick();
			icon.SimulateClick();
			Assert.True(GameFixture.RunUntil(() => box.gameObject.activeSelf, 5));
			Assert.Equal(GameDataDB.StrID(1053) + " #0", box.m_MessageText.UnwrappedText);
			GameFixture.Run(0.1);
			box.m_OKButton.SimulateClick();
			Assert.False(GUIHUD.instance.m_InputMaskCollider.activeSelf);
			Assert.Equal(adsLeft, Role.baseRoleData.visitorGift_IM);
			Assert.Single(Sent(326));
		}
	}

	// Entering the town after a login sends a worker to the building the login's data has under construction; the
	// finished castle, teleport, barrack and summon tower get none.
	[Collection("Restart")]
	public class WorkerTests
	{
		readonly GameFixture m_Game;

		public WorkerTests(GameFixture game)
		{
			m_Game = game;
		}

		[Fact]
		public void AWorkerGoesToTheSiteAfterALogin()
		{
			Project2App before = GameFixture.App;
			// The role's data ("done" is 199) holds a gold house under construction.
			m_Game.Server.Log = line =>
			{
				if (line.StartsWith("game -> ") && System.Text.RegularExpressions.Regex.IsMatch(line, "\"PKID\":199[,}]"))
					m_Game.Server.Push(new JSONPG_StoC_RoleSync_RoleBuildingData { iRoleDBID = 1, iIndex = 52, iGUID = 52, iBuildingID = 1210001, x = 18, y = 26, iHP = 800, CreateTime = System.DateTime.UtcNow.ToString("yyyy/MM/dd HH:mm:ss"), BuffEndTime = "", bRoadConnect = 1, emState = ENUM_BuildingState.ENUM_BuildingState_Build });
			};
			before.GameLogOut(true);
			Assert.True(GameFixture.RunUntil(() => GameFixture.App != before && GameFixture.App != null && GameFixture.App.GetCurrentGameState() is MainState, 60), "the town was not entered");
			m_Game.Server.Log = null;
			Building site = GameFixture.App.mapManager.FindBuilding(52);
			Assert.NotNull(site);
			Worker[] workers = UnityEngine.Object.FindObjectsOfType<Worker>();
			Assert.Contains(workers, w => w.WorkingBuilding == site);
			Assert.DoesNotContain(workers, w => w.WorkingBuilding != null && w.WorkingBuilding != site);
		}
	}
}
