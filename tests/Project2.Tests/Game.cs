using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Threading;
using GameFramework;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("Project2.Tests.RestartLast", "Project2.Tests")]

namespace Project2.Tests
{
	// The game as the program starts it: the server stand-in in-process on free loopback ports, the host
	// example's scenes on the Unity stand-in, frames run through the opening battle (a fresh save) until the role
	// is logged in and the town is entered, where the new role plays the new-player guide by taps.
	// The engine's state is one per process, so every test that needs the game shares this one.
	public class GameFixture
	{
		static readonly GameServer.StandInServer s_Server = new GameServer.StandInServer();
		static bool s_Started;

		public GameServer.StandInServer Server { get { return s_Server; } }

		public GameFixture()
		{
			if (s_Started)
				return;
			s_Started = true;
			string root = Path.Combine(Path.GetTempPath(), "project2-tests-" + Process.GetCurrentProcess().Id);
			string DataPath = Path.Combine(root, "data");
			CopyDirectory(Path.Combine(RepoRoot(), "Resources"), Path.Combine(DataPath, "Resources"));
			Environment.SetEnvironmentVariable("PROJECT2_DATA", DataPath);
			Environment.SetEnvironmentVariable("PROJECT2_SAVE", Path.Combine(root, "save"));

			s_Server.Start(0, 0);
			string settingPath = Path.Combine(DataPath, "Resources", "Setting.txt");
			string setting = File.ReadAllText(settingPath)
				.Replace("<ServerPort>7001</ServerPort>", "<ServerPort>" + s_Server.LoginPort + "</ServerPort>")
				.Replace("<ServerPort>7002</ServerPort>", "<ServerPort>" + s_Server.GamePort + "</ServerPort>");
			File.WriteAllText(settingPath, setting);

			bool loginAsked = false;
			s_Server.Log = line => { if (line.StartsWith("login <- ")) loginAsked = true; };
			Start.Host.Setup();
			// A fresh save plays the opening battle before the login; its skip button, as a player's, ends it into the login.
			Assert.True(RunUntil(() => App != null && App.GetCurrentGameState() is FightState && GUIHUDFight.instance != null
				&& GUIHUDFight.instance.m_SkipOpenningBattleButton.gameObject.activeInHierarchy, 60), "the opening battle did not play");
			Assert.False(loginAsked, "the login came before the opening battle");
			Tap(GUIHUDFight.instance.m_SkipOpenningBattleButton);
			Assert.True(RunUntil(() => App != null && App.GetCurrentGameState() is MainState, 120), "the town was not entered");
			s_Server.Log = line => { if (line.StartsWith("game <- ")) lock (GuideSent) GuideSent.Add(line); };
			PlayTheGuide();
			s_Server.Log = null;
		}

		// What the client sent while the fixture played the new-player guide.
		public static readonly List<string> GuideSent = new List<string>();

		// The new-player guide, as a new role plays it in the town by taps: the name, the road tutorial (the road button,
		// the build-road button, the four roads a finger lays on the tutorial's cells, the confirm), the first building,
		// the practice, summon and barrack tips, the summon tower's gem summons, a citizen's intensify and its tip, the
		// barrack filled to its 8 stars and closed (flag 4), the mission button, and then the first building's
		// construction cancelled again.
		static void PlayTheGuide()
		{
			GUIUserGuide guide = Singleton<GUIUserGuide>.instance;
			MapManager map = App.mapManager;
			GUIHUD hud = GUIHUD.instance;
			NameInput naming = Singleton<NameInput>.instance;
			Assert.True(RunUntil(() => naming.gameObject.activeSelf, 10), "the guide did not ask for a name");
			// The town's entry shows the ad box and the login reward by the name dialog, on its own check's time; a player
			// closes them before the name, as the guide's steps after it lock every other button.
			Assert.True(RunUntil(() => !CloseAnEntryBox() && !map.IsInvoking("CheckUIAnchorCreated"), 10), "the town's entry did not end its ad and reward check");
			Run(0.3);
			Type(naming.m_textInput, "Newcomer");
			Tap(naming.m_OKButton);
			Assert.True(UntilStep(guide, 300), "the guide did not lead to the roads");
			Tap(hud.m_RoadEditModeButton);
			Tap(hud.m_RCBuildRoadButton);
			foreach (uint x in new uint[] { 28, 30, 34, 36 })   // a finger slid over the tutorial's cells
				Finger(x, 15);
			Lift();
			Tap(hud.m_RCConfirmButton);
			TapOK();
			Assert.True(UntilStep(guide, 350), "the guide did not lead to the build menu");
			Tap(hud.m_BuildButton);
			Tap(Singleton<GUIBuildNew>.instance.m_TagToggleButtonGroup.ToggleBtns[(int)ENUM_BuildNewType.Soul].uiItem);
			Tap(Singleton<GUIBuildNew>.instance.m_BuilingListDynamicListController.m_SlotList[0].m_Base);
			List<int> before = App.roleSystem.GetRoleData().buildingData.Keys.ToList();
			Tap(map.m_btnUnitEditorOK);
			int guid = App.roleSystem.GetRoleData().buildingData.Keys.Except(before).Single();
			Assert.True(UntilStep(guide, 140), "the guide did not lead to the practice");
			Action tapTip = () => Tap(guide.m_UserGuideContent.GetComponentsInChildren<tk2dUIItem>().First(i => i.name == "ClickHere"));
			tapTip();
			foreach (int step in new[] { 100, 110 })	// the summon and barrack tips
			{
				Assert.True(UntilStep(guide, step), "the guide did not show step " + step);
				tapTip();
			}
			// The summon tower's gem summon, and again from its result, until the citizens can make the barrack's stars.
			C_RoleDataEx role = App.roleSystem.GetRoleData();
			OpenItsMenu(51);
			GUISummon summon = Singleton<GUISummon>.instance;
			Tap(summon.m_TagToggleButtonGroup.ToggleBtns[(int)ENUM_SummonType.Gem].uiItem);
			Tap(summon.m_DiamondListItemRefObj_Big.transform.parent.Find(summon.m_DiamondListItemRefObj_Big.name + "0").GetComponent<tk2dUIItem>());
			tk2dUIItem summonAgain = summon.m_SummonButton[(int)ENUM_SummonType.Gem].m_SummonButton;
			int[] troop;
			while ((troop = Troop(role)) == null || role.citizenData.Count == troop.Length)	// and one more, to intensify with
			{
				int citizens = role.citizenData.Count;
				Tap(summonAgain);
				Assert.True(RunUntil(() => role.citizenData.Count > citizens && Singleton<GUISummonAni>.instance.m_SkipAllButton.gameObject.activeInHierarchy, 5), "the summon brought no citizen");
				Tap(Singleton<GUISummonAni>.instance.m_SkipAllButton, 1);
				summonAgain = Singleton<GUISummonResult>.instance.m_AgainSummonButton;
			}
			// The result's citizen list, a troop's citizen's intensify with the one more: while flag 4 is unset the buttons
			// lock, then the intensify tip (208) shows; the intensify's close closes the list too.
			Tap(Singleton<GUISummonResult>.instance.m_CitizenListButton, 1);
			GUICitizenListNew_Full roster = Singleton<GUICitizenListNew_Full>.instance;
			Tap(roster.m_CitizenListDynamicListController.m_SlotList.First(s => s.m_GUID == troop[0]).m_Base);
			Tap(roster.m_IntensifyButton);
			GUICitizenIntensify intensify = Singleton<GUICitizenIntensify>.instance;
			GUICitizenList_Min materials = Singleton<GUICitizenList_Min>.instance;
			int material = role.citizenData.Keys.Except(troop).First();
			Tap(materials.m_CitizenListDynamicListController.m_SlotList.First(s => s.m_GUID == material).m_ToggleControlSelect.uiItem);
			Tap(intensify.m_IntensifyButton);
			Tap(Singleton<GUIItemMallConfirmBox>.instance.m_OKButton);
			Assert.True(RunUntil(() => materials.m_SelectCitizenGUID.Count == 0, 5), "the intensify was not answered");
			Assert.False(intensify.m_CloseButton.SimulateClick(), "the intensify did not lock the buttons");
			Assert.True(UntilStep(guide, 208), "the intensify did not show its tip");
			tapTip();
			Tap(intensify.m_CloseButton);
			// The barrack holds the player until its troops make its 8 stars; its close then sets flag 4.
			OpenItsMenu(50);
			GUIBarrack barrack = Singleton<GUIBarrack>.instance;
			Tap(barrack.m_CloseButton);
			Assert.True(Singleton<GUIMessageBox>.instance.gameObject.activeInHierarchy, "the barrack let the player go with no troops");
			Tap(Singleton<GUIMessageBox>.instance.m_OKButton);
			GUICitizenListNew_Mini list = Singleton<GUICitizenListNew_Mini>.instance;
			for (int slot = 0; slot < troop.Length; slot++)
			{
				Tap(barrack.m_TeamRefObj.transform.parent.Find(barrack.m_TeamRefObj.name + "0/" + barrack.m_BarrackSlotRefObj.name + slot).GetComponent<tk2dUIItem>());
				Tap(list.m_CitizenListDynamicListController.m_SlotList.First(s => s.m_GUID == troop[slot]).m_Base, 0.6);
				Tap(list.m_RemoveButton);
				Assert.True(RunUntil(() => role.barrackData.citizenGUID[slot] == troop[slot], 5), "the barrack did not take the troop");
			}
			Tap(barrack.m_CloseButton);
			Assert.True(UntilStep(guide, 120), "the guide did not lead to the missions");
			Tap(hud.m_AchievementButton);
			Tap(Singleton<GUIMissionListMenu>.instance.m_CloseButton);
			// The first building's construction cancelled again, by a tap on it and its menu's cancel.
			Tap(TapBuilding(guid).m_BuildUpgradeCancelButton);
			TapOK();
			Assert.False(App.roleSystem.GetRoleData().buildingData.ContainsKey(guid), "the first building was not cancelled");
		}

		// A finger's tap on a building, as a player's, once no menu holds the map's input: put on its tile and lifted. It
		// is selected and its building menu shows. The stand-in lays the HUD buttons' colliders on the screen's middle,
		// where they take a tap: a building there (the camera turns to one) is dragged off it first.
		public static GUIBuilding TapBuilding(int guid)
		{
			Building building = App.mapManager.FindBuilding(guid);
			Vector2 middle = new Vector2(Screen.width / 2, Screen.height / 2);
			if ((InView(building.LocatedTile.GetX(), building.LocatedTile.GetY()) - middle).magnitude < 2)
				Drag(middle - new Vector2(0, 120), middle - new Vector2(0, 60));
			Finger(building.LocatedTile.GetX(), building.LocatedTile.GetY());
			Lift();
			Assert.Same(building, App.mapManager.GetOnSelectUnit());
			Assert.True(GUIHUD.instance.IsBuildingMenuOpen());
			Assert.Equal(guid, Singleton<GUIBuilding>.instance.m_UnitGUID);
			return Singleton<GUIBuilding>.instance;
		}

		// A finger's tap on bare ground near the building, below it on the screen (the move buttons of a selected
		// building show above it): what is selected is let go, and its menu closes.
		public static void TapBareGround(int guid)
		{
			Camera camera = App.mit2DSystem.GetMainCamera().camera;
			Tile at = App.mapManager.FindBuilding(guid).LocatedTile;
			Vector2 building = InView(at.GetX(), at.GetY());
			for (int ring = 2; ring < 8; ring++)
				for (int dx = -ring; dx <= ring; dx++)
					for (int dy = -ring; dy <= ring; dy++)
					{
						Tile tile = App.mapManager.GetTile((uint)(at.GetX() + dx), (uint)(at.GetY() + dy));
						if (Math.Max(Math.Abs(dx), Math.Abs(dy)) != ring || tile == null || camera.WorldToScreenPoint(tile.transform.position).y > building.y - 24
							|| (tile.GetTileType() != ENUM_UnitType.ENUM_UnitType_Null && tile.GetTileType() != ENUM_UnitType.ENUM_UnitType_Landform))
							continue;
						Finger(tile.GetX(), tile.GetY());
						Lift();
						Assert.Null(App.mapManager.GetOnSelectUnit());
						Assert.False(GUIHUD.instance.IsBuildingMenuOpen());
						return;
					}
			Assert.Fail("no bare ground near building " + guid);
		}

		// A building's own menu (the barrack's, the summon tower's), by a tap on it and the menu button of its building menu.
		public static void OpenItsMenu(int guid)
		{
			Transform menuButton = TapBuilding(guid).m_OpenMenuButtonRefObj.transform;
			Tap(menuButton.parent.Find(menuButton.name + guid).GetComponent<tk2dUIItem>());
		}

		// The role's citizens, no more than the barrack's slots, whose stars make the barrack's cap; null when none do.
		static int[] Troop(C_RoleDataEx role)
		{
			int[] guids = role.citizenData.Keys.ToArray();
			for (int mask = 1; mask < 1 << guids.Length; mask++)
			{
				int[] troop = guids.Where((guid, i) => (mask >> i & 1) != 0).ToArray();
				if (troop.Length <= role.GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackSize)
					&& troop.Sum(guid => GameDataDB.CitizenDB.GetData(role.citizenData[guid].tmpID).StarLV) == role.GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackStarLv))
					return troop;
			}
			return null;
		}

		// The ad box or the login reward that the town's entry shows, closed as a player closes it; whether one showed.
		static bool CloseAnEntryBox()
		{
			if (GUIAdBox.m_IsAwake && Singleton<GUIAdBox>.instance.gameObject.activeSelf)
				Tap(Singleton<GUIAdBox>.instance.m_CloseButton, 0.5);
			else if (GUILoginReward.m_IsAwake && Singleton<GUILoginReward>.instance.gameObject.activeSelf)
				Tap(Singleton<GUILoginReward>.instance.m_closeButton, 0.5);
			else
				return false;
			return true;
		}

		// Runs frames until the guide shows the step.
		static bool UntilStep(GUIUserGuide guide, int step)
		{
			return RunUntil(() => guide.GetNowGuideID() == step, 10);
		}

		public static Project2App App { get { return GameApplication._instance as Project2App; } }

		// Runs frames until the condition holds or the bound is up: the (real) time, and no fewer frames than the game
		// runs in that time at its own 30 a second (Project2App's Application.targetFrameRate), so that the bound
		// stretches with a busy machine.
		public static bool RunUntil(Func<bool> done, double seconds = 20)
		{
			Stopwatch clock = Stopwatch.StartNew();
			for (int frames = 0; clock.Elapsed.TotalSeconds < seconds || frames < seconds * 30; frames++)
			{
				Player.Frame();
				if (done())
					return true;
				Thread.Sleep(2);
			}
			return false;
		}

		// A packet the server pushes, and a moment for the client to handle it.
		public static void Push(object packet)
		{
			s_Server.Push(packet);
			Run(0.2);
		}

		// A tap as a player's, and the frames after it.
		public static void Tap(tk2dUIItem button, double seconds = 0.3)
		{
			Assert.True(button.SimulateClick(), "the button " + button.name + " did not take the tap");
			Run(seconds);
		}

		// A finger as a player's, once no menu holds the map's input (as the wait for the server's answer does): put or
		// slid on the map's tile (x, y) wherever it is, then lifted, and the frames after each.
		public static void Finger(uint x, uint y)
		{
			RunUntil(() => !App.mapManager.IsLockInputMenuOpen(), 5);
			Player.Finger(InView(x, y));
			Run(0.1);
		}

		// The screen point of the map's tile (x, y), scrolled into view first where it is off the screen: the finger
		// dragged across the screen's middle (at most a third of the screen a drag) and lifted, as a player does.
		public static Vector2 InView(uint x, uint y)
		{
			Vector2 middle = new Vector2(Screen.width / 2, Screen.height / 2), at = Vector2.zero;
			for (int drags = 0; drags < 10; drags++)
			{
				at = App.mit2DSystem.GetMainCamera().camera.WorldToScreenPoint(App.mapManager.GetTile(x, y).transform.position);
				if (new Rect(0, 0, Screen.width, Screen.height).Contains(at))
					return at;
				Vector2 move = new Vector2(Mathf.Clamp(at.x, 160, Screen.width - 160), Mathf.Clamp(at.y, 160, Screen.height - 160)) - at;
				move = move.normalized * Math.Min(move.magnitude, Screen.height / 3);
				Drag(middle - move / 2, middle + move / 2);
			}
			Assert.Fail("the tile " + x + "," + y + " was not scrolled into view, at " + at);
			return at;
		}

		// A finger, once no menu holds the map's input, put on the screen, slid to another point, held there a moment and
		// lifted, and the frames after.
		public static void Drag(Vector2 from, Vector2 to)
		{
			RunUntil(() => !App.mapManager.IsLockInputMenuOpen(), 5);
			Player.Finger(from);
			Run(0.1);
			Player.Finger(to);
			Run(0.2);
			Lift();
			Run(0.5);
		}

		public static void Lift()
		{
			Player.Lift();
			Run(0.3);
		}

		// The road that leads up from the teleport (its rows), laid by a finger in the road editor unless it is there.
		public static uint[] RoadFromTheTeleport()
		{
			Tile teleport = App.mapManager.FindBuilding(1).LocatedTile;
			uint x = teleport.GetX();
			uint[] road = { teleport.GetY() + 2, teleport.GetY() + 4 };
			if (!road.All(y => App.mapManager.IsRoadExist(x, y)))
			{
				foreach (uint y in road)
					InView(x, y);	// the road editor holds the camera
				GUIHUD.instance.m_RoadEditModeButton.SimulateClick();
				GUIHUD.instance.m_RCBuildRoadButton.SimulateClick();
				foreach (uint y in road)
					Finger(x, y);
				Lift();
				GUIHUD.instance.m_RCBuildRoadButton.SimulateClick();
				Tap(GUIHUD.instance.m_RCConfirmButton);
				TapOK();
			}
			return road;
		}

		// The confirm box's OK, once it shows.
		public static void TapOK()
		{
			Assert.True(RunUntil(() => Singleton<GUIOKCancelBox>.instance.gameObject.activeSelf, 2), "the confirm box did not show");
			Run(0.1);
			Tap(Singleton<GUIOKCancelBox>.instance.m_OKButton);
		}

		// Typing: the text, then a frame for the field to lay it out.
		public static void Type(GUITextInput input, string text)
		{
			input.Text = text;
			Run(0.1);
		}

		// Runs frames for the given time (a bound as RunUntil's).
		public static void Run(double seconds)
		{
			RunUntil(() => false, seconds);
		}

		static string RepoRoot()
		{
			for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
				if (File.Exists(Path.Combine(d.FullName, "Project2.slnx")))
					return d.FullName;
			throw new DirectoryNotFoundException("Project2.slnx");
		}

		static void CopyDirectory(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach (string file in Directory.GetFiles(from))
				File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
			foreach (string dir in Directory.GetDirectories(from))
				CopyDirectory(dir, Path.Combine(to, Path.GetFileName(dir)));
		}
	}

	[CollectionDefinition("Game")]
	public class GameCollection : ICollectionFixture<GameFixture>
	{
	}

	// The tests that restart the game run after all others, and the restart itself last of them.
	[CollectionDefinition("Restart")]
	public class RestartCollection : ICollectionFixture<GameFixture>
	{
	}

	public class RestartLast : ITestCollectionOrderer, ITestCaseOrderer
	{
		public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
		{
			return collections.OrderBy(c => c.DisplayName.Contains("Restart") ? 1 : 0);
		}

		public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
		{
			return testCases.OrderBy(c => c.TestMethod.Method.Name.Contains("Restart") ? 1 : 0);
		}
	}
}
