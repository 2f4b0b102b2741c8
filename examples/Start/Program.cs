// The host's part of the start (what the Unity player and the game's scenes provide): the scenes' root
// objects and components that the code looks up, by name, with no art or layout; then the player loop.
// The game's own start (GameApplication calling initialize(), the game states, config, data) is src code.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.StandIn;

namespace Start
{
	public static class Host
	{
		/// <summary>
		/// Registers every scene the code loads and loads the first one ("Start") on the first frame.
		/// </summary>
		public static void Setup()
		{
			Player.Scenes["Start"] = StartScene;
			Player.Scenes["Loading"] = LoadingScene;
			Player.Scenes["Login"] = LoginScene;
			Player.Scenes["Main"] = MainScene;
			Player.Scenes["Fight"] = FightScene;
			Player.Scenes["Disconnect"] = DisconnectScene;
			Player.Scenes["Transfer"] = TransferScene;

			Application.LoadLevel("Start");
		}

		// "Application" (kept across scenes by GameApplication) and the GUI camera.
		static void StartScene()
		{
			GameObject app = Player.Blank("Application");
			// Project2App must wake first: the other components on it reach Project2App.instance in Awake.
			app.SetActive(false);
			app.AddComponent<Project2App>();
			// The ticker that Project2App refers to is hidden until it has a message.
			Transform ticker = app.transform.Find("m_BroadcastMessage");
			if (ticker != null)
				ticker.gameObject.SetActive(false);
			app.AddComponent<BrabeRix>();
			app.AddComponent<CharacterResourceManager>();
			app.AddComponent<SoundResourceManager>();
			app.AddComponent<TalkingDataManager>();
			app.SetActive(true);

			Player.Blank("tk2dCamera");
		}

		static void LoadingScene()
		{
			Player.Blank("tk2dCamera");
		}

		// Login: the GUI camera and "GUI" (both destroyed when the town is loaded) with the login screens.
		static void LoginScene()
		{
			Player.Blank("tk2dCamera");
			GameObject gui = Player.Blank("GUI");
			Child(gui, "GUILogin").AddComponent<GUILogin>();
			Child(gui, "GUIAccountLogin").AddComponent<GUIAccountLogin>();
		}

		// Town: the map (MapManager and its managers), the map expansions, the scene effect, and the scene and HUD cameras.
		static void MainScene()
		{
			GameObject sceneCamera = Player.Blank("tk2dCamera_Scene");
			GameObject hud = HudCamera();
			hud.AddComponent<GUIHUD>();
			hud.AddComponent<GUIPingCheck>();

			Map(ENUM_GameMode.ENUM_GameMode_Manage, sceneCamera, hud);
		}

		// Battle: the same map in combat mode, the combat tiles and the fight HUD.
		static void FightScene()
		{
			GameObject sceneCamera = Player.Blank("tk2dCamera_Scene");
			GameObject hud = HudCamera();
			hud.AddComponent<GUIHUDFight>();
			hud.AddComponent<GUIPingCheck>();
			Player.Blank("CombatTile");

			Map(ENUM_GameMode.ENUM_GameMode_Combat, sceneCamera, hud);
		}

		static void DisconnectScene()
		{
			Player.Blank("tk2dCamera");
			Player.Blank("GUI").AddComponent<GUIDisconnect>();
		}

		static void TransferScene()
		{
			Player.Blank("tk2dCamera");
			Player.Blank("GUI").AddComponent<GUISceneTransfer>();
		}

		static GameObject HudCamera()
		{
			GameObject hud = Player.Blank("tk2dCamera_HUD");
			// Looked up by path (DispatchCitizenTutorial).
			Child(Child(Child(Child(hud, "HUD"), "Anchor (LowerLeft)"), "BarrackMenu"), "BarrackRow0");
			return hud;
		}

		static void Map(ENUM_GameMode mode, GameObject sceneCamera, GameObject hudCamera)
		{
			GameObject mapExpand = Player.Blank("MapExpand");
			for (int lv = 2; lv <= 6; lv++)
				Child(mapExpand, "MapExpand_lv" + lv);
			Player.Blank("SceneEffect");

			GameObject map = Player.Blank("MapManager");
			map.SetActive(false);
			MapManager mapManager = map.AddComponent<MapManager>();
			mapManager.m_GameMode = mode;
			mapManager.m_MainCamera = sceneCamera;
			mapManager.m_GUICamera = hudCamera;
			map.AddComponent<UnitManager>();
			map.AddComponent<AgentManager>();
			map.AddComponent<SceneEffect>();
			map.AddComponent<TouristPool>();
			map.SetActive(true);
		}

		static GameObject Child(GameObject parent, string name)
		{
			GameObject child = Player.Blank(name);
			child.transform.parent = parent.transform;
			return child;
		}
	}

	public static class Program
	{
		/// <summary>Runs the game for the given seconds (default 60).</summary>
		public static void Main(string[] args)
		{
			double seconds = 60;
			if (args.Length > 0)
				seconds = double.Parse(args[0], CultureInfo.InvariantCulture);

			Host.Setup();
			Player.Run(seconds);

			// The player quits: OnApplicationQuit (the game disconnects), then the process ends with its
			// connection threads.
			Application.Quit();
			Player.Frame();
			Environment.Exit(0);
		}
	}
}
