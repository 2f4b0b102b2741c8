using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Project2.Tests
{
	[Collection("Game")]
	public class CitizenTests
	{
		readonly GameFixture m_Game;

		public CitizenTests(GameFixture game)
		{
			m_Game = game;
		}

		static C_RoleDataEx Role { get { return GameFixture.App.roleSystem.GetRoleData(); } }

		// A citizen as the server pushes it in the role sync (index = GUID: the game looks citizens up by GUID);
		// citizenID -1 is the server's removal.
		void PushCitizen(int guid, int citizenID, int normalLV = 1, int optionValue = 0)
		{
			m_Game.Server.Push(new JSONPG_StoC_RoleSync_RoleCitizenData
			{
				iRoleDBID = Role.roleDBID, iIndex = guid, iGUID = guid, iNameID = 1, iCitizenID = citizenID,
				iNormalLV = normalLV, iBunkerGUID = -1, iBizGUID = -1, iOptionValue = optionValue,
				iMaxHP = 300, iAttack = 30, iDefense = 10,
			});
		}

		void PushCitizens(params int[] guidTmpLv)
		{
			for (int i = 0; i < guidTmpLv.Length; i += 3)
				PushCitizen(guidTmpLv[i], guidTmpLv[i + 1], guidTmpLv[i + 2]);
			int last = guidTmpLv[guidTmpLv.Length - 3];
			Assert.True(GameFixture.RunUntil(() => Role.citizenData.ContainsKey(last), 5));
		}

		void RemoveCitizens(params int[] guids)
		{
			foreach (int guid in guids)
				PushCitizen(guid, -1);
			GameFixture.RunUntil(() => guids.All(g => !Role.citizenData.ContainsKey(g)), 5);
		}

		// The packets the server sees from now on ("game <- {json}").
		List<string> Record()
		{
			var lines = new List<string>();
			m_Game.Server.Log = line => { lock (lines) lines.Add(line); };
			return lines;
		}

		static bool Sent(List<string> lines, string part)
		{
			return SentLine(lines, part) != null;
		}

		static string SentLine(List<string> lines, string part)
		{
			lock (lines)
				return lines.FirstOrDefault(l => l.StartsWith("game <- ") && l.Contains(part));
		}

		// The castle's button opens the roster, each citizen with his attack a second; a tap on each toggle of its sort
		// panel sorts by that attribute (by type: higher VocSort, then level, first; by level); the lock button asks the
		// server to lock or unlock the chosen citizen and its answer sets the flag (a refusal shows a message and changes
		// nothing); the info button shows the chosen citizen.
		[Fact]
		public void RosterListsSortsLocksAndShowsCitizens()
		{
			var sent = Record();
			PushCitizens(901, 2000101, 5, 902, 2000201, 3, 903, 2000101, 8);	// swordsman (VocSort 1), archer (VocSort 2)
			int[] mine = { 901, 902, 903 };

			// A tap on the castle opens its building menu, whose menu button opens the roster.
			GUIBuilding menu = GameFixture.TapBuilding(0);
			Transform refObj = menu.m_OpenCitizenIntensifyButtonRefObj.transform;
			refObj.parent.Find(refObj.name + "0").GetComponent<tk2dUIItem>().SimulateClick();
			GUICitizenListNew_Full list = Singleton<GUICitizenListNew_Full>.instance;
			Assert.True(list.gameObject.activeInHierarchy);
			GameFixture.Run(0.1);
			Func<int[]> shown = () => list.m_CitizenListDynamicListController.m_DisplayData.Select(c => c.guid).Where(mine.Contains).ToArray();

			// The "more sort" button shows the sort panel; each of its toggles sorts by its attribute.
			Assert.True(list.m_MoreSortButton.SimulateClick());
			tk2dUIToggleButton[] sorts = list.m_ToggleButtonGroupSort.ToggleBtns;
			for (int i = (int)ENUM_CitizenListNewAttributeSortType.Max - 1; i >= 0; i--)
			{
				Assert.True(sorts[i].uiItem.SimulateClick());
				Assert.Equal(i, (int)list.m_AttributeSort.sortType);
				// By type: the higher VocSort first, then the higher level; by level: the higher level first.
				if (i == (int)ENUM_CitizenListNewAttributeSortType.Level)
					Assert.Equal(new[] { 903, 901, 902 }, shown());
			}
			Assert.Equal(new[] { 902, 903, 901 }, shown());
			Assert.Equal(Role.GetCitizenCount() + " / " + Role.GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen), list.m_MaxCitizenText.text);
			// A slot shows its citizen's attack a second: 30 attack at the skill's full power, a hit every half second.
			Assert.Equal("60 /s", list.m_CitizenListDynamicListController.m_SlotList.First(slot => slot.m_GUID == 903).m_AttackText.text);

			// Lock and unlock a chosen citizen (not one of the guide's troops, locked as staff): the server's answer sets the flag.
			list.m_CitizenListDynamicListController.m_SlotList.First(slot => slot.m_GUID == 902).m_Base.SimulateClick();
			int guid = list.m_CitizenListDynamicListController.m_NowClickCitizenGUID;
			S_CitizenData citizen = Role.citizenData[guid];
			list.m_LockButton.SimulateClick();
			Assert.True(GameFixture.RunUntil(() => citizen.optionFlag.StuffLock, 5));
			Assert.True(Sent(sent, "\"iGUID\":" + guid + ",\"iLock\":1"));
			list.m_LockButton.SimulateClick();
			Assert.True(GameFixture.RunUntil(() => !citizen.optionFlag.StuffLock, 5));

			// A refused lock shows a message and leaves the flag.
			m_Game.Server.Push(new JSONPG_StoC_SetCitizenStaffLockResult { emResult = ENUM_SetCitizenStaffLockResult.ENUM_SetCitizenStaffLockRs_ParamError, iGUID = guid, iLock = 1 });
			GUIMessageBox message = Singleton<GUIMessageBox>.instance;
			Assert.True(GameFixture.RunUntil(() => message.gameObject.activeInHierarchy, 5));
			Assert.False(citizen.optionFlag.StuffLock);
			GameFixture.Run(0.1);	// a box that a town newly entered shows for the first time takes a tap from its next frame on
			GameFixture.Tap(message.m_OKButton);
			Assert.False(message.gameObject.activeInHierarchy);

			// Info shows the selected citizen.
			list.m_InfoButton.SimulateClick();
			GUIInfoCitizen info = Singleton<GUIInfoCitizen>.instance;
			Assert.True(info.gameObject.activeInHierarchy);
			Assert.Equal(GameDataDB.CitizenDB.GetData(citizen.tmpID).VocName_CH, info.m_TypeText.text);
			// A 4-star citizen's info, as the info button shows the chosen one.
			PushCitizens(904, 2000401, 30);
			info.SetData(904);
			Assert.Equal(GameDataDB.CitizenDB.GetData(2000401).VocName_CH, info.m_TypeText.text);

			info.Close();
			list.Close();
			GUIHUD.instance.CloseBuildingMenu();
			RemoveCitizens(mine);
			RemoveCitizens(904);
		}
		// Intensify. The materials list leaves out the target and locked citizens; the gold cost is
		// 200 + material exp * 2.5 * (1 + 0.025 * level); the request names target and materials.
		[Fact]
		public void IntensifiesWithTheChosenMaterials()
		{
			var sent = Record();
			PushCitizens(911, 2000101, 1, 912, 2000102, 1, 913, 2000101, 1);
			PushCitizen(914, 2000101, 1, 1);	// locked
			Assert.True(GameFixture.RunUntil(() => Role.citizenData.ContainsKey(914), 5));
			Role.baseRoleData.gold = 5000;

			// As the roster's intensify button opens it.
			GUICitizenIntensify intensify = Singleton<GUICitizenIntensify>.instance;
			intensify.SetCitizneGUID(911);
			intensify.Open();
			GameFixture.Run(0.1);
			GUICitizenList_Min materials = Singleton<GUICitizenList_Min>.instance;
			Assert.True(materials.gameObject.activeInHierarchy);
			Assert.False(intensify.m_IntensifyButton.enabled);	// nothing chosen yet

			materials.m_SelectAllButton.SimulateClick();
			Assert.Equal(new[] { 912, 913 }, materials.m_SelectCitizenGUID.Where(g => g >= 911 && g <= 914).OrderBy(g => g).ToArray());
			Assert.True(intensify.m_IntensifyButton.enabled);
			// Every citizen chosen (the guide's summons and other tests' ones too) is fresh: exp 0, BaseExp 10; the target is at level 1.
			Assert.Equal(200 + (int)(materials.m_SelectCitizenGUID.Count * 10 * 2.5f * 1.025f), materials.GetIntensifyCost());

			intensify.m_IntensifyButton.SimulateClick();
			GUIItemMallConfirmBox box = Singleton<GUIItemMallConfirmBox>.instance;
			Assert.True(box.gameObject.activeInHierarchy);
			box.m_OKButton.SimulateClick();
			Assert.True(GameFixture.RunUntil(() => materials.m_SelectCitizenGUID.Count == 0, 5));	// the success answer clears the choice
			string request = SentLine(sent, "\"PKID\":338");
			Assert.Contains("\"iGUID\":911", request);
			Assert.Contains("912", request);
			Assert.DoesNotContain("914", request);

			intensify.Close();
			RemoveCitizens(911, 912, 913, 914);
		}

		// Evolve. A citizen at its star's level cap (20 a star) with enough star chips (20 at one star) and gold
		// asks the server to evolve it; the success answer shows the result instead of the prediction.
		[Fact]
		public void EvolvesACitizenAtItsLevelCap()
		{
			var sent = Record();
			PushCitizens(921, 2000101, 20);
			Role.baseRoleData.evolutionPoint[1] = 20;
			Role.baseRoleData.gold = 60000;

			// As the roster's intensify button opens it for a citizen at the cap.
			GUICitizenEvolution evolution = Singleton<GUICitizenEvolution>.instance;
			evolution.SetCitizneGUID(921);
			evolution.Open();
			GameFixture.Run(0.1);
			Assert.True(evolution.m_NormalEvolutionData.m_Button.enabled);
			Assert.True(evolution.m_RightFrame.gameObject.activeSelf);

			evolution.m_NormalEvolutionData.m_Button.SimulateClick();
			Singleton<GUIOKCancelBox>.instance.m_OKButton.SimulateClick();
			Assert.True(GameFixture.RunUntil(() => !evolution.m_RightFrame.gameObject.activeSelf, 5));
			Assert.Contains("\"iType\":0,\"iGUID\":921", SentLine(sent, "\"PKID\":340"));

			// Too few star chips: the button is off.
			Role.baseRoleData.evolutionPoint[1] = 19;
			evolution.RefreshCitizenData();
			Assert.False(evolution.m_NormalEvolutionData.m_Button.enabled);
			Role.baseRoleData.evolutionPoint[1] = 0;

			evolution.Close();
			RemoveCitizens(921);
		}

		// A normal evolution with little experience leaves the citizen at level 1 of its new star (the server syncs
		// it so before its answer): the result shows level 1 instead of the prediction.
		[Fact]
		public void EvolvesACitizenBackToLevel1()
		{
			PushCitizens(922, 2000101, 20);
			Role.baseRoleData.evolutionPoint[1] = 20;
			Role.baseRoleData.gold = 60000;

			GUICitizenEvolution evolution = Singleton<GUICitizenEvolution>.instance;
			evolution.SetCitizneGUID(922);
			evolution.Open();
			GameFixture.Run(0.1);
			evolution.m_NormalEvolutionData.m_Button.SimulateClick();
			Singleton<GUIOKCancelBox>.instance.m_OKButton.SimulateClick();
			Role.citizenData[922].tmpID = 2000102;      // as the server syncs it before its answer
			Role.citizenData[922].normalLV = 1;
			Assert.True(GameFixture.RunUntil(() => !evolution.m_RightFrame.gameObject.activeSelf, 5));
			Assert.Equal("1", evolution.m_LVText.text);

			Role.baseRoleData.evolutionPoint[1] = 0;
			evolution.Close();
			RemoveCitizens(922);
		}

		// A barrack slot opens the citizen list; the chosen citizen is assigned to that slot (and locked as
		// staff) or, when already there, removed; a citizen that would lift the barrack's stars over its cap (8 at
		// level 1) is refused with a message. The add-star button opens the mall at the barrack star goods.
		[Fact]
		public void ArrangesTroopsInTheBarrack()
		{
			var sent = Record();
			for (int slot = 0; slot < 16; slot++)
				m_Game.Server.Push(new JSONPG_StoC_RoleSync_RoleBarrackData { iRoleDBID = Role.roleDBID, iIndex = slot, iCitizenGUID = -1 });
			Assert.True(GameFixture.RunUntil(() => Role.barrackData.citizenGUID.All(g => g == -1), 5));
			PushCitizens(931, 2000101, 1, 932, 2000401, 1, 933, 2000401, 1);	// 1, 4 and 4 stars

			// The barrack's menu button opens it.
			GameFixture.OpenItsMenu(50);
			GUIBarrack barrack = Singleton<GUIBarrack>.instance;
			Assert.True(barrack.gameObject.activeInHierarchy);
			GameFixture.Run(0.1);
			GUICitizenListNew_Mini list = Singleton<GUICitizenListNew_Mini>.instance;
			Action<int, int> assign = (slot, guid) =>
			{
				barrack.m_TeamRefObj.transform.parent.Find(barrack.m_TeamRefObj.name + "0/" + barrack.m_BarrackSlotRefObj.name + slot).GetComponent<tk2dUIItem>().SimulateClick();
				if (guid > 0)
					list.m_CitizenListDynamicListController.m_SlotList.First(s => s.m_GUID == guid).m_Base.SimulateClick();
				GameFixture.Run(0.6);	// the button takes a tap once its pulse ends, and 0.5 s after the last tap
				list.m_RemoveButton.SimulateClick();
			};

			assign(0, 931);
			Assert.True(list.gameObject.activeInHierarchy);
			Assert.True(GameFixture.RunUntil(() => Role.barrackData.citizenGUID[0] == 931 && Role.citizenData[931].optionFlag.StuffLock, 5));
			assign(1, 932);
			Assert.True(GameFixture.RunUntil(() => Role.barrackData.citizenGUID[1] == 932, 5));
			Assert.Equal(5, Role.GetBarrackNowStarLv());

			assign(2, 933);
			Assert.True(Singleton<GUIMessageBox>.instance.gameObject.activeInHierarchy);
			GameFixture.Run(0.3);
			Assert.False(Sent(sent, "\"iCitizenGUID\":933"));
			Assert.Equal(-1, Role.barrackData.citizenGUID[2]);
			Singleton<GUIMessageBox>.instance.m_OKButton.SimulateClick();

			// The slot's own citizen is chosen with the slot: the button now removes it.
			assign(0, 0);
			Assert.True(GameFixture.RunUntil(() => Role.barrackData.citizenGUID[0] == -1, 5));
			Assert.True(Sent(sent, "\"emType\":1,\"iPos\":0,\"iCitizenGUID\":931"));

			list.Close();

			// The add-star button leads to the barrack star goods in the mall.
			barrack.m_addStarButton.SimulateClick();
			GUIItemMall mall = Singleton<GUIItemMall>.instance;
			Assert.True(GameFixture.RunUntil(() => mall.gameObject.activeInHierarchy, 2));
			Assert.Equal((int)ENUM_ItemMallSellType.Goods, mall.m_TagToggleButtonGroup.SelectedIndex);
			Assert.Equal(ENUM_ItemMallServiceType.ENUM_IMService_AddMax_BarrackStarLv, GameDataDB.ItemMallDB.GetData((int)typeof(GUIItemMall).GetField("m_GoodsNowClickDataGUID", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(mall)).ServiceType);
			mall.CloseEX();
			Assert.True(GameFixture.RunUntil(() => !mall.gameObject.activeSelf, 2));
			barrack.Close();
			GUIHUD.instance.CloseBuildingMenu();
			m_Game.Server.Push(new JSONPG_StoC_RoleSync_RoleBarrackData { iRoleDBID = Role.roleDBID, iIndex = 1, iCitizenGUID = -1 });
			RemoveCitizens(931, 932, 933);
		}

		// The summon tower's menu button opens the summon menu; a soul summon (item 300, 100 SP) asks the
		// server, whose gacha result brings the new citizen (marked as newly summoned, listed on the
		// result screen) and starts the summon animation. Without enough SP the game offers to pay the rest in gems; without citizen space it offers
		// more space or the roster; neither asks the server. The gem summon asks for item 200; the ticket tab lists
		// item 100. Each slot shows its item's name and the star range of its Gacha row.
		[Fact]
		public void SummonsACitizen()
		{
			var sent = Record();
			int[] before = Role.citizenData.Keys.ToArray();
			Role.baseRoleData.sp = 5000;
			Func<string, bool> asked = part => { GameFixture.Run(0.3); return Sent(sent, part); };

			GameFixture.OpenItsMenu(51);
			GUISummon summon = Singleton<GUISummon>.instance;
			Assert.True(summon.gameObject.activeInHierarchy);
			summon.m_TagToggleButtonGroup.ToggleBtns[(int)ENUM_SummonType.Soul].uiItem.SimulateClick();	// the guide's summons left the gem tab on
			GameFixture.Run(0.3);
			Assert.Equal(new[] { 300 }, summon.m_SoulDynamicListController.m_DisplayData.Select(d => d.GUID).ToArray());
			Func<Transform, int, string, bool> shows = (slot, item, stars) =>
				slot.Find("ButtonGraphic/NameContent/NameText").GetComponent<TextMesh>().text == TextMeshHelper.WarpWord(GameDataDB.ItemMallDB.GetData(item).Name_CH, 12)
				&& slot.Find("ButtonGraphic/SingleStarContent/StarValueText2").GetComponent<TMPro.TextMeshPro>().text == stars;
			Assert.True(shows(summon.m_SoulDynamicListController.m_SlotList.First(slot => slot.m_Base.gameObject.activeInHierarchy).m_Base.transform, 300, "1~2"));
			tk2dUIItem soulSummon = summon.m_SummonButton[(int)ENUM_SummonType.Soul].m_SummonButton;

			Role.baseRoleData.sp = 50;
			soulSummon.SimulateClick();
			Assert.True(Singleton<GUIItemMallConfirmBox>.instance.gameObject.activeInHierarchy);
			Assert.False(asked("\"iItemDBFID\":300,"));
			Singleton<GUIItemMallConfirmBox>.instance.Close();
			Role.baseRoleData.sp = 5000;

			var fillers = new List<int>();
			for (int guid = 960; Role.GetCitizenRemainingSpace() > 0; guid++)
			{
				PushCitizen(guid, 2000101);
				fillers.Add(guid);
				Assert.True(GameFixture.RunUntil(() => Role.citizenData.ContainsKey(guid), 5));
			}
			soulSummon.SimulateClick();
			Assert.True(Singleton<GUIOKCancelBox>.instance.gameObject.activeInHierarchy);
			Assert.False(asked("\"iItemDBFID\":300,"));
			Singleton<GUIOKCancelBox>.instance.Close();
			RemoveCitizens(fillers.ToArray());

			soulSummon.SimulateClick();
			Assert.True(GameFixture.RunUntil(() => Role.citizenData.Keys.Except(before).Any(GameFixture.App.m_GameDataManager.m_GameSystemData.IsInNewSummonCitizen), 5));
			int summoned = Role.citizenData.Keys.Except(before).Single();
			Assert.True(asked("\"iItemDBFID\":300,\"iCount\":1,"));
			Assert.True(Singleton<GUISummonAni>.instance.gameObject.activeInHierarchy);
			Assert.Contains(Singleton<GUISummonResult>.instance.m_DynamicListController.m_DisplayData, d => d.GUID == summoned);
			Singleton<GUISummonAni>.instance.Close();
			Singleton<GUISummonResult>.instance.Close();
			summon.RefreshPos(true);
			GameFixture.Run(0.3);

			// The gem tab's first slot (item 200), chosen, is summoned by the gem tab's button, which asks the server for
			// it; the ticket tab lists the ticket summon (item 100).
			summon.m_TagToggleButtonGroup.ToggleBtns[(int)ENUM_SummonType.Gem].uiItem.SimulateClick();
			GameFixture.Run(0.3);
			Transform gemSlot = summon.m_DiamondListItemRefObj_Big.transform.parent.Find(summon.m_DiamondListItemRefObj_Big.name + "0");   // a wide slot: MaxBuyCount 0
			Assert.True(shows(gemSlot, 200, "2~4"));
			gemSlot.GetComponent<tk2dUIItem>().SimulateClick();
			summon.m_SummonButton[(int)ENUM_SummonType.Gem].m_SummonButton.SimulateClick();
			Assert.True(asked("\"iItemDBFID\":200,\"iCount\":1,"));
			Singleton<GUISummonAni>.instance.Close();
			Singleton<GUISummonResult>.instance.Close();
			summon.m_TagToggleButtonGroup.SelectedIndex = (int)ENUM_SummonType.Ticket;
			GameFixture.Run(0.3);
			Assert.Equal(new[] { 100 }, summon.m_TicketDynamicListController.m_DisplayData.Select(d => d.GUID).ToArray());
			Assert.True(shows(summon.m_TicketDynamicListController.m_SlotList.First(slot => slot.m_Base.gameObject.activeInHierarchy).m_Base.transform, 100, "3~5"));

			summon.Close();
			GUIHUD.instance.CloseBuildingMenu();
			RemoveCitizens(Role.citizenData.Keys.Except(before).ToArray());
		}

	}
}
