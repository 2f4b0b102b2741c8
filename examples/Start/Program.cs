// The host's part of the start (what the Unity player and the game's scenes provide): the scenes' root objects and
// components that the code looks up by name, and the prefabs' content that it indexes, as their art would; then the player loop.
// The game's own start (GameApplication calling initialize(), the game states, config, data) is src code.
using System;
using System.Collections.Generic;
using System.Globalization;
using LitJson;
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
			// The range colliders of units and buildings: a circle of 20 points (the code samples a unit's and a
			// building's outline at 20 points), radius 256 at scale 1; the code scales them by range / 8, so a range
			// unit is 32, about half a tile's width, and a building's own circle (scale SpaceY / 8 * 0.9) is about its size.
			foreach (string range in new[] { "Prefabs/Selector/RadiusIndicator", "Prefabs/Agent/SelfRangeCollider", "Prefabs/Agent/AttackRangeCollider", "Prefabs/Agent/SeekRangeCollider" })
			{
				var circle = new Vector2[20];
				for (int i = 0; i < circle.Length; i++)
					circle[i] = new Vector2(256f * Mathf.Cos(i * Mathf.PI / 10), 256f * Mathf.Sin(i * Mathf.PI / 10));
				(Resources.Load(range) as GameObject).GetComponent<PolygonCollider2D>().points = circle;
			}
			// The map tile's outline, the diamond between its neighbours (MapManager lays them 35 px across, 24 px down a step),
			// on the "BaseTile" layer (the code finds the tile under a point on it).
			GameObject tile = Resources.Load("Prefabs/Mit2D/Tile") as GameObject;
			tile.GetComponent<PolygonCollider2D>().points = new[] { new Vector2(35f, 0f), new Vector2(0f, 24f), new Vector2(-35f, 0f), new Vector2(0f, -24f) };
			tile.layer = LayerMask.NameToLayer("BaseTile");
			// The guild menu's tabs (list, my guild, mercenaries), indexed with their "Text" labels, and
			// its hired-mercenary slots (a guild hall level opens one; five levels).
			GUIGuildMenu guildMenu = Menu<GUIGuildMenu>("Prefabs/HUD/Menu/GuildMenu");
			Tabs(guildMenu.m_ToggleButtonGroupTag, 3);
			for (int i = 0; i < 5; i++)
				guildMenu.m_GuildMercenary.m_MercenarySlot.Add(guildMenu.m_GuildMercenary.transform.Find("Slot" + i).GetComponent<cUI_BarrackMercenarySlot>());
			// The login reward's day tile is its own button.
			GUILoginReward loginReward = Menu<GUILoginReward>("Prefabs/HUD/Menu/GUILoginReward");
			loginReward.m_rewardItemRef.GetComponent<cUI_DailyRewardItem>().m_gameObject = loginReward.m_rewardItemRef;
			// The item mall's tabs, in ENUM_ItemMallSellType order (goods, protection, gems, special offers).
			Tabs(Menu<GUIItemMall>("Prefabs/HUD/Menu/ItemMallMenu").m_TagToggleButtonGroup, 4);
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
			// The building storage's tabs, in ENUM_BuildNewType order, and its list: twenty slots in view (as the citizen
			// lists below), each slot its own button (the list finds a slot by its button).
			GUIBuildingStorage storage = Menu<GUIBuildingStorage>("Prefabs/HUD/Menu/BuildingStorage");
			Tabs(storage.m_TagToggleButtonGroup, (int)ENUM_BuildNewType.Max);
			storage.m_BuilingListDynamicListController.m_ScrollableArea.VisibleAreaLength = 300;
			GameObject storageSlot = storage.m_BuilingListDynamicListController.m_SlotRefObj;
			storageSlot.GetComponent<cUI_BuildingStorageSlot>().m_SlotButton = storageSlot.GetComponent<tk2dUIItem>();
			// Its "not placed yet" badges, one a tab up to decoration (GUIBuildingStorage.UpdateCountContent).
			storage.m_countContent = new tk2dSlicedSprite[(int)ENUM_BuildNewType.Decoration + 1];
			storage.m_countText = new TMPro.TextMeshPro[storage.m_countContent.Length];
			for (int i = 0; i < storage.m_countContent.Length; i++)
			{
				Transform badge = storage.transform.Find("CountContent" + i);
				storage.m_countContent[i] = badge.GetComponent<tk2dSlicedSprite>();
				storage.m_countText[i] = badge.Find("Text").GetComponent<TMPro.TextMeshPro>();
			}
			// The menus saved hidden: those whose own open acts only when they are not showing (the message box,
			// bar, fade bar and under bar, the guild channel, the barrack, the item mall, the loading screen, the
			// guide, the rank menu as JsonSlot_PvpChart opens it), and those whose active state other code reads to
			// know that they are open (the dialogue, the OK/cancel and item mall confirm boxes, the lists and menus
			// below). A menu made showing would skip its own set-up on its first Open, or take taps before its data.
			foreach (string hidden in new[] { "MessageBox", "MessageBar", "MessageFadeBar", "MessageUnderBar", "GuildChannel",
				"BarrackMenu", "ItemMallMenu", "LoadingMenu", "UserGuideMenu", "RankMenu", "DialogueMenu", "OKCancelBox",
				"ItemMallConfirmBox", "GuestMercenaryMenu", "MercenryListMenu", "CitizenListNew_MiniMenu", "CitizenListNew_FullMenu",
				"CitizenList_MinMenu", "CitizenIntensifyMenu", "SummonMenu", "SummonAniMenu", "SummonResultMenu", "TempleMenu",
				"BuildNewMenu", "BuildingMenu", "InfoAndUpgradeMenu", "MissionListMenu", "GuildMenu", "PVPMenu", "PVEMenu",
				"EventMenu ", "OptionMenu", "MessageMenu", "GMCommandMenu", "GUIWaitServerResponse", "PKBunkerMenu", "ShowInfoMenu" })
				(Resources.Load("Prefabs/HUD/Menu/" + hidden) as GameObject).SetActive(false);
			// The member command pop-ups of the rank and guild menus start hidden too (GetShow reads their frame).
			foreach (GUIGuildMemberCommand command in new[] { rankMenu.m_CommandButton, guildMenu.m_GuildDetail.m_GuildMemberCommand,
				guildMenu.m_GuildDetail.m_MemberListController.m_GuildMemberCommand, guildMenu.m_MyGuildDetail.m_GuildMemberCommand,
				guildMenu.m_MyGuildDetail.m_MemberListController.m_GuildMemberCommand })
				command.m_FrameSprite.gameObject.SetActive(false);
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
			// Its info panel's part for each god power, in slot order (GUITemple.SetInfoData shows the slot's one).
			for (int i = 0; i < 5; i++)
				temple.m_InfoGodPowerContent.Add(temple.transform.Find("InfoGodPowerContent" + i).gameObject);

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
			// The small citizen list's sort toggles, one a sort type (GUICitizenListNew_Mini.OpenUIAutoSortType sets the
			// one of the building's type), and the roster's, in its sort panel (shown by its "more sort" button).
			Tabs(Menu<GUICitizenListNew_Mini>("Prefabs/HUD/Menu/CitizenListNew_MiniMenu").m_ToggleButtonGroupSort, (int)ENUM_CitizenListNewAttributeSortType.Max);
			GUICitizenListNew_Full roster = Menu<GUICitizenListNew_Full>("Prefabs/HUD/Menu/CitizenListNew_FullMenu");
			roster.m_ToggleButtonGroupSort.transform.parent = roster.m_AttributeSortContent.transform;
			Tabs(roster.m_ToggleButtonGroupSort, (int)ENUM_CitizenListNewAttributeSortType.Max);
			// The resource counters of the menus that count them up from the number shown (GUIPropertyContent
			// parses it), as saved in their prefabs: a menu made but not yet opened still counts from a number.
			Counters(Menu<GUIGuildMenu>("Prefabs/HUD/Menu/GuildMenu").m_PropContScript);
			Counters(Menu<GUICitizenIntensify>("Prefabs/HUD/Menu/CitizenIntensifyMenu").m_PropertyContent.GetComponent<GUIPropertyContent>());
			Counters(Menu<GUIPVP>("Prefabs/HUD/Menu/PVPMenu").m_PropertyContent.GetComponent<GUIPropertyContent>());
			Counters(Menu<GUIPVE>("Prefabs/HUD/Menu/PVEMenu").m_PropertyContent.GetComponent<GUIPropertyContent>());
			Counters(Menu<GUISummon>("Prefabs/HUD/Menu/SummonMenu").m_propertyContent.GetComponent<GUIPropertyContent>());
			Counters(Menu<GUITemple>("Prefabs/HUD/Menu/TempleMenu").m_propertyContent.GetComponent<GUIPropertyContent>());
			Counters(Menu<GUICitizenEvolution>("Prefabs/HUD/Menu/CitizenEvolutionMenu").m_PropertyContent.GetComponent<GUIPropertyContent>());
			Counters(Menu<GUICitizenListNew_Full>("Prefabs/HUD/Menu/CitizenListNew_FullMenu").m_PropertyContent.GetComponent<GUIPropertyContent>());

			// The menus' lists' scroll areas show twenty slots (a slot's collider is 1 unit long, spaced 14): a view shorter
			// than one slot would scroll the list past its end.
			GUIMessage messages = Menu<GUIMessage>("Prefabs/HUD/Menu/MessageMenu");
			GUIMissionListMenu missions = Menu<GUIMissionListMenu>("Prefabs/HUD/Menu/MissionListMenu");
			GUIItemMall mall = Menu<GUIItemMall>("Prefabs/HUD/Menu/ItemMallMenu");
			GUIInfoAndUpgrade info = Menu<GUIInfoAndUpgrade>("Prefabs/HUD/Menu/InfoAndUpgradeMenu");
			foreach (DynamicListController list in new DynamicListController[] {
				roster.m_CitizenListDynamicListController,
				Menu<GUICitizenList_Min>("Prefabs/HUD/Menu/CitizenList_MinMenu").m_CitizenListDynamicListController,
				Menu<GUICitizenListNew_Mini>("Prefabs/HUD/Menu/CitizenListNew_MiniMenu").m_CitizenListDynamicListController,
				messages.m_DefenseDynamicListController, messages.m_AttackDynamicListController, messages.m_MailDynamicListController,
				guildMenu.m_GuildDetail.m_MemberListController, guildMenu.m_MyGuildDetail.m_MemberListController,
				guildMenu.m_SearchGuildList.m_GuildListController, rankMenu.m_ServerRankListController, rankMenu.m_FriendRankListController,
				missions.m_MissionDynamicListController, missions.m_DailyMissionDynamicListController, missions.m_AchievementDynamicListController,
				mall.m_SpecialItemDynamicListController, mall.m_ProtectDynamicListController,
				info.m_InfoCastleDynamicListController, info.m_InfoTelePortDynamicListController, info.m_InfoGodPowerDynamicListController,
				info.m_InfoProduceDynamicListController, info.m_InfoBunkerDynamicListController,
				temple.m_CreateDynamicListController, temple.m_UpgradeDynamicListController,
				Menu<GUISummon>("Prefabs/HUD/Menu/SummonMenu").m_SoulDynamicListController, Menu<GUISummon>("Prefabs/HUD/Menu/SummonMenu").m_TicketDynamicListController,
				Menu<GUISummonResult>("Prefabs/HUD/Menu/SummonResultMenu").m_DynamicListController,
				buildNew.m_BuilingListDynamicListController,
				Menu<GUIBuildingList>("Prefabs/HUD/Menu/BuildingListMenu").m_BuilingListDynamicListController,
				Menu<GUIEventMenu>("Prefabs/HUD/Menu/EventMenu ").m_NormalEventList.m_EventListController,
				Menu<GUIMercenaryListMenu>("Prefabs/HUD/Menu/MercenryListMenu").m_MercenaryListDynamicListController,
				Menu<GUIGMCommand>("Prefabs/HUD/Menu/GMCommandMenu").m_GMCommandListDynamicListController })
				list.m_ScrollableArea.VisibleAreaLength = 300;

			// The PVE menu's stage balls: one layout of eight ball positions (GUIPVE.CreateSlot places up to eight).
			GUIPVE pve = Menu<GUIPVE>("Prefabs/HUD/Menu/PVEMenu");
			var stages = new GUIPVE.S_RefPosContent();
			for (int i = 0; i < GUIPVE.m_PVE_MAPLEVEL_SHOWMAX; i++)
				stages.m_RefPosList.Add(pve.transform.Find("RefPos" + i).GetComponent<tk2dSprite>());
			pve.m_RefTypeList.Add(stages);
			// The PVP menu's rival balls: one layout of eight ball positions (GUIPVP.CreateSlot places one a rival).
			GUIPVP pvp = Menu<GUIPVP>("Prefabs/HUD/Menu/PVPMenu");
			var rivals = new GUIPVP.S_RefPosContent();
			for (int i = 0; i < 8; i++)
				rivals.m_RefPosList.Add(pvp.transform.Find("RefPos" + i).GetComponent<tk2dSprite>());
			pvp.m_RefTypeList.Add(rivals);

			// The summon menu's tabs (soul, gem, ticket), indexed with their "Text" labels.
			GUISummon summon = Menu<GUISummon>("Prefabs/HUD/Menu/SummonMenu");
			Tabs(summon.m_TagToggleButtonGroup, 3);
			// The gem tab's slots (small and wide), in its scroll area's content, the area in the gem tab's moving content
			// (a slot's selection tween is named by the part three levels up, as the soul list's slots in their list).
			summon.m_ScrollableAreaDiamondList.transform.parent = summon.m_DiamondMoveContent.transform;
			summon.m_DiamondListItemRefObj.transform.parent = summon.m_ScrollableAreaDiamondList.contentContainer.transform;
			summon.m_DiamondListItemRefObj_Big.transform.parent = summon.m_ScrollableAreaDiamondList.contentContainer.transform;
			// The summon animation's effects: a summon and a star effect for each star level (1 to 6), three incoming stars.
			GUISummonAni summonAni = Menu<GUISummonAni>("Prefabs/HUD/Menu/SummonAniMenu");
			for (int i = 0; i < 6; i++)
			{
				summonAni.m_SummonEffectList.Add(summonAni.transform.Find("SummonEffect" + i).gameObject);
				summonAni.m_StarEffectList.Add(summonAni.transform.Find("StarEffect" + i).gameObject);
			}
			for (int i = 0; i < 3; i++)
				summonAni.m_IncomStarEffectList.Add(summonAni.transform.Find("IncomStarEffect" + i).gameObject);

			// The event menu's tabs (normal, play) and the "new events" badge of each.
			GUIEventMenu events = Menu<GUIEventMenu>("Prefabs/HUD/Menu/EventMenu ");
			Tabs(events.m_ToggleButtonGroupTag, (int)ENUM_EventType.ENUM_EventType_Max);
			for (int i = 0; i < (int)ENUM_EventType.ENUM_EventType_Max; i++)
			{
				Transform badge = events.transform.Find("CountFrame" + i);
				events.m_EventCountFrame.Add(badge.GetComponent<tk2dSlicedSprite>());
				events.m_EventCountText.Add(badge.Find("Text").GetComponent<TMPro.TextMeshPro>());
			}

			// The options screen's language list: three slots of 30 in view (ScrollDownMenu.Start grows the view from one
			// slot to m_MaxListAmount), each slot its own button (ScrollListDynamicListController.OnClickSlot).
			ScrollDownMenu languages = Menu<GUIOption>("Prefabs/HUD/Menu/OptionMenu").m_LanguageScrollDownMenu;
			languages.m_MaxListAmount = 3;
			languages.m_ScrollListDynamicListController.m_ScrollableArea.VisibleAreaLength = 30;
			GameObject languageSlot = languages.m_ScrollListDynamicListController.m_SlotRefObj;
			languageSlot.GetComponent<BoxCollider>().size = new Vector3(200, 30, 1);
			languageSlot.GetComponent<cUI_ScrollDownMenuSlot>().m_BG_Button = languageSlot.GetComponent<tk2dUIItem>();

			// The troops' art (Assetbundles/Character/A_<ResID>, a citizen's, as attacker or defender): an animation library
			// with the clips the code plays, facing up-right and down-right; an attack clip's frame hits, or fires where
			// the clip's skill has a missile (the skills of Attack, Skill1 and Skill2 are the citizen's N, P and H skills); one
			// library a ResID, which the citizens sharing it share.
			var missiles = new Dictionary<int, bool>();
			var resIDs = new HashSet<string>();
			foreach (JsonData skill in Rows("Skill"))
				missiles[(int)skill["GUID"]] = ((string)skill["Missile_ResID"]).Length > 0;
			foreach (JsonData citizen in Rows("Citizen"))
			{
				if (!resIDs.Add((string)citizen["ResID"]))
					continue;
				GameObject character = Resources.Load("Assetbundles/Character/A_" + (string)citizen["ResID"]) as GameObject;
				var clips = new List<tk2dSpriteAnimationClip>();
				foreach (string facing in new[] { "-UR", "-BR" })
				{
					foreach (string loop in new[] { "Idle", "Run" })
						clips.Add(new tk2dSpriteAnimationClip { name = loop + facing, frames = new[] { new tk2dSpriteAnimationFrame() } });
					foreach (string once in new[] { "Charge", "Stun", "Dead" })
						clips.Add(new tk2dSpriteAnimationClip { name = once + facing, wrapMode = tk2dSpriteAnimationClip.WrapMode.Once, frames = new[] { new tk2dSpriteAnimationFrame() } });
					foreach (var attack in new[] { ("Attack", "SkillID_N"), ("Skill1", "SkillID_P"), ("Skill2", "SkillID_H") })
						clips.Add(new tk2dSpriteAnimationClip
						{
							name = attack.Item1 + facing,
							wrapMode = tk2dSpriteAnimationClip.WrapMode.Once,
							frames = new[] { new tk2dSpriteAnimationFrame { triggerEvent = true, eventInfo = missiles.TryGetValue((int)citizen[attack.Item2], out bool missile) && missile ? "fire" : "hit" } },
						});
				}
				tk2dSpriteAnimation library = character.AddComponent<tk2dSpriteAnimation>();
				library.clips = clips.ToArray();
				character.GetComponent<tk2dSpriteAnimator>().Library = library;
				// The colosseum duel's troops (PKManager.CreateAllTroops) are the same citizens' agents.
				(Resources.Load("Prefabs/Agent/A_" + (string)citizen["ResID"]) as GameObject).GetComponent<tk2dSpriteAnimator>().Library = library;
			}

			// The colosseum's PK manager (GUIBuilding instantiates it; PKManager.Awake hands itself to the app).
			Menu<PKManager>("Prefabs/PK/PKManager");

			Application.LoadLevel("Start");
		}

		// "Application" (kept across scenes by GameApplication) and the GUI camera. A scene's component is its blank
		// object's part, as saved in the scene: GetComponent makes it with its fields filled (AddComponent fills none).
		static void StartScene()
		{
			GameObject app = Player.Blank("Application");
			// Project2App must wake first: the other components on it reach Project2App.instance in Awake.
			app.SetActive(false);
			Project2App project2App = app.GetComponent<Project2App>();
			// The ticker that Project2App refers to is hidden until it has a message.
			if (project2App.m_BroadcastMessage != null)
				project2App.m_BroadcastMessage.gameObject.SetActive(false);
			app.GetComponent<BrabeRix>();
			app.GetComponent<CharacterResourceManager>();
			app.GetComponent<SoundResourceManager>();
			app.GetComponent<TalkingDataManager>();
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
			Child(gui, "GUILogin").GetComponent<GUILogin>();
			Child(gui, "GUIAccountLogin").GetComponent<GUIAccountLogin>();
		}

		// Town: the map (MapManager and its managers), the map expansions, the scene effect, and the scene and HUD cameras.
		static void MainScene()
		{
			GameObject sceneCamera = Player.Blank("tk2dCamera_Scene");
			// Saved over the new role's castle and the road tutorial's cells, which the tutorial's overlay marks at the screen's middle.
			sceneCamera.transform.position = new Vector3(-83, 792, -1000);
			GameObject hud = HudCamera();
			hud.GetComponent<GUIHUD>();
			hud.GetComponent<GUIPingCheck>();
			// The colosseum duel's combat tiles go under it (PKManager.InitCombatTile).
			Player.Blank("PKCombatTile");

			Map(ENUM_GameMode.ENUM_GameMode_Manage, sceneCamera, hud);
		}

		// Battle: the same map in combat mode, the combat tiles and the fight HUD.
		static void FightScene()
		{
			GameObject sceneCamera = Player.Blank("tk2dCamera_Scene");
			GameObject hud = HudCamera();
			// The fight HUD wakes with its content below (its Awake lays out the summary's troop list).
			hud.SetActive(false);
			GUIHUDFight fight = hud.GetComponent<GUIHUDFight>();
			// The god powers' effects beside the HUD, one a god power on each side, shown while it is cast.
			fight.m_GodPowerUIEffectLeft = Hidden(hud, "GodPowerUIEffectLeft", 5);
			fight.m_GodPowerUIEffectRight = Hidden(hud, "GodPowerUIEffectRight", 5);
			// The summary's PVP points and their gain, saved with a number (the code parses them, the gain after its sign),
			// and its troop lists showing twenty slots, as the menus' lists.
			fight.m_CSMPVPPointText.text = "0";
			fight.m_CSMGetPVPPointText.text = "+0";
			fight.m_CSMSandTroopsList.m_ScrollableArea.VisibleAreaLength = 300;
			fight.m_RSMSandTroopsList.m_ScrollableArea.VisibleAreaLength = 300;
			hud.SetActive(true);
			hud.GetComponent<GUIPingCheck>();
			Player.Blank("CombatTile");

			Map(ENUM_GameMode.ENUM_GameMode_Combat, sceneCamera, hud);
		}

		static void DisconnectScene()
		{
			Player.Blank("tk2dCamera");
			Player.Blank("GUI").GetComponent<GUIDisconnect>();
		}

		static void TransferScene()
		{
			Player.Blank("tk2dCamera");
			Player.Blank("GUI").GetComponent<GUISceneTransfer>();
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

			// The scene camera is the main camera (Camera.main: the screen shaken when a building falls, a god power's aim).
			sceneCamera.tag = "MainCamera";
			sceneCamera.GetComponent<Camera>();

			GameObject map = Player.Blank("MapManager");
			map.SetActive(false);
			MapManager mapManager = map.GetComponent<MapManager>();
			mapManager.m_GameMode = mode;
			mapManager.m_MainCamera = sceneCamera;
			mapManager.m_GUICamera = hudCamera;
			// The tactical strike's range in the scene: a radius indicator (TacticalTargeting moves and scales it).
			mapManager.m_TacticalRadiusIndicatorPrefab = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Selector/RadiusIndicator")) as GameObject;
			map.GetComponent<UnitManager>();
			map.GetComponent<AgentManager>();
			map.GetComponent<SceneEffect>();
			map.GetComponent<TouristPool>();
			map.SetActive(true);
		}

		// The menu component on a blank prefab (the one Singleton<T> instantiates).
		static T Menu<T>(string prefab) where T : Component
		{
			return (Resources.Load(prefab) as GameObject).GetComponent<T>();
		}

		static void Counters(GUIPropertyContent counters)
		{
			foreach (TMPro.TextMeshPro number in new[] { counters.m_GoldNumText, counters.m_SoulNumText, counters.m_DiamondNumText, counters.m_StarChipNumText })
				number.text = "0";
		}

		// A toggle group with the given number of buttons, "Tab0", "Tab1", ... under it.
		static void Tabs(tk2dUIToggleButtonGroup group, int count)
		{
			var buttons = new tk2dUIToggleButton[count];
			for (int i = 0; i < count; i++)
				buttons[i] = group.transform.Find("Tab" + i).GetComponent<tk2dUIToggleButton>();
			group.ToggleBtns = buttons;
		}

		// The rows of a data table (Resources/Assetbundles/DBF/<table>, a JSON object a line).
		static IEnumerable<JsonData> Rows(string table)
		{
			foreach (string line in (Resources.Load("Assetbundles/DBF/" + table) as TextAsset).text.Split('\n'))
				if (line.Trim().Length > 0)
					yield return JsonMapper.ToObject(line);
		}

		// Hidden children "<name>0", "<name>1", ...
		static GameObject[] Hidden(GameObject parent, string name, int count)
		{
			var children = new GameObject[count];
			for (int i = 0; i < count; i++)
			{
				children[i] = Child(parent, name + i);
				children[i].SetActive(false);
			}
			return children;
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
