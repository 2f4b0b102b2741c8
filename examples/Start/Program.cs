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

			// Prefab content the code indexes: the tile selector's outlines, one a footprint size
			// (TileSelector.SetSelector uses five).
			GameObject tileSelector = Resources.Load("Prefabs/Selector/TileSelector") as GameObject;
			TileSelector selector = tileSelector.GetComponent<TileSelector>();
			selector.m_Selector = new GameObject[5];
			for (int i = 0; i < selector.m_Selector.Length; i++)
				selector.m_Selector[i] = tileSelector.transform.Find("Selector" + i).gameObject;
			// The guild menu's tabs (list, my guild, mercenaries), indexed with their "Text" labels, and
			// its hired-mercenary slots (a guild hall level opens one; five levels).
			GUIGuildMenu guildMenu = Menu<GUIGuildMenu>("Prefabs/HUD/Menu/GuildMenu");
			Tabs(guildMenu.m_ToggleButtonGroupTag, 3);
			for (int i = 0; i < 5; i++)
				guildMenu.m_GuildMercenary.m_MercenarySlot.Add(guildMenu.m_GuildMercenary.transform.Find("Slot" + i).GetComponent<cUI_BarrackMercenarySlot>());
			// The channel's tabs (zone, guild), and its inputs' text laid out into their labels.
			GUIGuildChannel channel = Menu<GUIGuildChannel>("Prefabs/HUD/Menu/GuildChannel");
			Tabs(channel.m_ToggleButtonGroupTag, 2);
			channel.m_ZoneTextInput.smartTextMesh.TheMesh = channel.m_ZoneTextInput.inputLabel;
			channel.m_GuildTextInput.smartTextMesh.TheMesh = channel.m_GuildTextInput.inputLabel;
			// The rank menu's four tabs, labelled in GUIRankMenu.InitToogleTagTitle.
			Tabs(Menu<GUIRankMenu>("Prefabs/HUD/Menu/RankMenu").m_ToggleButtonGroupTag, 4);
			// Its seven trophy tiers, one slot a tier (named with strings 3905-3911 in GUIRankMenu.InitUI).
			GUIRankMenu rankMenu = Menu<GUIRankMenu>("Prefabs/HUD/Menu/RankMenu");
			rankMenu.m_TrophySlots = new cUI_RankTrophySlot[7];
			for (int i = 0; i < rankMenu.m_TrophySlots.Length; i++)
				rankMenu.m_TrophySlots[i] = rankMenu.transform.Find("TrophySlot" + i).GetComponent<cUI_RankTrophySlot>();
			// The building storage's "not placed yet" badges, one a tab up to decoration (GUIBuildingStorage.UpdateCountContent).
			GUIBuildingStorage storage = Menu<GUIBuildingStorage>("Prefabs/HUD/Menu/BuildingStorage");
			storage.m_countContent = new tk2dSlicedSprite[(int)ENUM_BuildNewType.Decoration + 1];
			storage.m_countText = new TMPro.TextMeshPro[storage.m_countContent.Length];
			for (int i = 0; i < storage.m_countContent.Length; i++)
			{
				Transform badge = storage.transform.Find("CountContent" + i);
				storage.m_countContent[i] = badge.GetComponent<tk2dSlicedSprite>();
				storage.m_countText[i] = badge.Find("Text").GetComponent<TMPro.TextMeshPro>();
			}
			// The message box is saved hidden: Show opens it only when it is not showing already.
			(Resources.Load("Prefabs/HUD/Menu/MessageBox") as GameObject).SetActive(false);
			// Saved hidden too: the message bar (Show opens it only when hidden) and the guild channel
			// (GUIHUD.OnChannelButtonClick opens it only when hidden).
			foreach (string hidden in new[] { "Prefabs/HUD/Menu/MessageBar", "Prefabs/HUD/Menu/GuildChannel" })
				(Resources.Load(hidden) as GameObject).SetActive(false);
			// The mission menu's tabs (daily missions, missions, achievements).
			Tabs(Menu<GUIMissionListMenu>("Prefabs/HUD/Menu/MissionListMenu").m_ToggleButtonGroupTag, 3);
			// The message menu's tabs (attack, defence, mail).
			Tabs(Menu<GUIMessage>("Prefabs/HUD/Menu/MessageMenu").m_TagToggleButtonGroup, 3);
			// The temple's god power balls: one layout of five ball positions (GUITemple.CreateSlot places five).
			GUITemple temple = Menu<GUITemple>("Prefabs/HUD/Menu/TempleMenu");
			var layout = new GUITemple.S_RefPosContent();
			for (int i = 0; i < 5; i++)
				layout.m_RefPosList.Add(temple.transform.Find("RefPos" + i).GetComponent<tk2dSprite>());
			temple.m_RefTypeList.Add(layout);

			// The build menu's "not built yet" badges, one for each of the first five tabs (GUIBuildNew.UpdateCountContent).
			GUIBuildNew buildNew = Menu<GUIBuildNew>("Prefabs/HUD/Menu/BuildNewMenu");
			buildNew.m_countContent = new tk2dSlicedSprite[5];
			buildNew.m_countText = new TMPro.TextMeshPro[5];
			for (int i = 0; i < 5; i++)
			{
				Transform badge = buildNew.transform.Find("CountContent" + i);
				buildNew.m_countContent[i] = badge.GetComponent<tk2dSlicedSprite>();
				buildNew.m_countText[i] = badge.Find("Text").GetComponent<TMPro.TextMeshPro>();
			}
			// Its tabs, in ENUM_BuildNewType order (gold, soul, defence, function, traps, decoration, roads).
			Tabs(buildNew.m_TagToggleButtonGroup, 7);
			// The confirm boxes are saved hidden too: they show when a question is asked.
			foreach (string hidden in new[] { "Prefabs/HUD/Menu/ItemMallConfirmBox", "Prefabs/HUD/Menu/OKCancelBox" })
				(Resources.Load(hidden) as GameObject).SetActive(false);

			// The citizen lists' scroll areas show ten slots (a slot's collider is 1 unit long, spaced 14): a view shorter
			// than one slot would scroll the list past its end.
			foreach (DynamicListController list in new DynamicListController[] {
				Menu<GUICitizenListNew_Full>("Prefabs/HUD/Menu/CitizenListNew_FullMenu").m_CitizenListDynamicListController,
				Menu<GUICitizenList_Min>("Prefabs/HUD/Menu/CitizenList_MinMenu").m_CitizenListDynamicListController,
				Menu<GUICitizenListNew_Mini>("Prefabs/HUD/Menu/CitizenListNew_MiniMenu").m_CitizenListDynamicListController })
				list.m_ScrollableArea.VisibleAreaLength = 150;

			// The PVE menu's stage balls: one layout of eight ball positions (GUIPVE.CreateSlot places up to eight).
			GUIPVE pve = Menu<GUIPVE>("Prefabs/HUD/Menu/PVEMenu");
			var stages = new GUIPVE.S_RefPosContent();
			for (int i = 0; i < GUIPVE.m_PVE_MAPLEVEL_SHOWMAX; i++)
				stages.m_RefPosList.Add(pve.transform.Find("RefPos" + i).GetComponent<tk2dSprite>());
			pve.m_RefTypeList.Add(stages);

			Application.LoadLevel("Start");
		}

		// "Application" (kept across scenes by GameApplication) and the GUI camera.
		static void StartScene()
		{
			GameObject app = Player.Blank("Application");
			// Project2App must wake first: the other components on it reach Project2App.instance in Awake.
			app.SetActive(false);
			Project2App project2App = app.AddComponent<Project2App>();
			// The ticker that Project2App refers to is hidden until it has a message.
			if (project2App.m_BroadcastMessage != null)
				project2App.m_BroadcastMessage.gameObject.SetActive(false);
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

		// The menu component on a blank prefab (the one Singleton<T> instantiates).
		static T Menu<T>(string prefab) where T : Component
		{
			return (Resources.Load(prefab) as GameObject).GetComponent<T>();
		}

		// A toggle group with the given number of buttons, "Tab0", "Tab1", ... under it.
		static void Tabs(tk2dUIToggleButtonGroup group, int count)
		{
			var buttons = new tk2dUIToggleButton[count];
			for (int i = 0; i < count; i++)
				buttons[i] = group.transform.Find("Tab" + i).GetComponent<tk2dUIToggleButton>();
			group.ToggleBtns = buttons;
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
