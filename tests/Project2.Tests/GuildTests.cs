using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;
using static Project2.Tests.GameFixture;

namespace Project2.Tests
{
	// Guilds: the guild menu, its list, detail, edit and member pages, the mercenaries and the channel.
	[Collection("Game")]
	public class GuildTests
	{
		const int HALL_GUID = 900;
		const int OTHER_GUILD = 7;
		const int OTHER_ROLE = 55;

		readonly GameFixture m_Game;
		readonly List<string> m_Sent = new List<string>();

		public GuildTests(GameFixture game)
		{
			m_Game = game;
			m_Game.Server.Log = line => { if (line.StartsWith("game <- ")) lock (m_Sent) m_Sent.Add(line.Substring(8)); };
		}

		static Project2App App { get { return GameFixture.App; } }
		static C_RoleDataEx Role { get { return App.roleSystem.GetRoleData(); } }
		static GuildSystem Guilds { get { return App.m_GuildSystem; } }
		static GUIMessageBox Box { get { return Singleton<GUIMessageBox>.instance; } }

		// The list comes when the menu opens; a guild's detail asks for its members; its join button asks to join.
		[Fact]
		public void FindsViewsAndJoinsAGuild()
		{
			GUIGuildMenu menu = OpenMenu();
			try
			{
				Assert.Contains("{\"PKID\":3002}", Sent());
				ServerListsGuild();
				cUI_GuildListSlot slot = Slots<cUI_GuildListSlot>(menu.m_SearchGuildList.m_GuildListController).Single();
				Assert.Equal("Knights", slot.m_GuildNameText.text);
				Assert.True(slot.m_JoinButton.enabled);

				Tap(slot.m_ItemButton);
				Assert.True(menu.m_GuildDetail.gameObject.activeSelf);
				Assert.Equal("Knights", menu.m_GuildDetail.m_GuildName.text);
				Assert.Contains("{\"iGuildDBID\":7,\"PKID\":3004}", Sent());
				Push(Member(OTHER_GUILD, OTHER_ROLE, Enum_MemberTitle.Enum_MemberTitle_Chief));
				Push(new JSONPG_StoC_GetGuildMemberDataResult { emResult = ENUM_GetGuildMemberDataResult.ENUM_GGMDRs_Success, iGuildDBID = OTHER_GUILD });
				Assert.Equal(1, menu.m_GuildDetail.m_MemberListController.GetDisplayDataCount());

				Tap(menu.m_GuildDetail.m_JoinButton);
				Assert.Contains("{\"iGuildDBID\":7,\"PKID\":3022}", Sent());
				Assert.True(Box.gameObject.activeSelf);
				Assert.Equal(string.Format(GameDataDB.StrID(3533), "Knights"), Box.m_MessageText.UnwrappedText);
			}
			finally
			{
				// OK on that box logs out to load the new guild: taken off before the box is closed.
				Action<tk2dUIItem> logOut = menu.m_SearchGuildList.JoinGuildMessageOK;
				Box.m_OKActionStore -= logOut;
				Box.m_OKButton.OnClickUIItem -= logOut;
				Box.m_CloseButton.OnClickUIItem -= logOut;
				Box.m_InputItemCollider.OnClickUIItem -= logOut;
				CloseMenu(menu);
			}
		}

		// A guild with more members than its detail's list shows: the list scrolls to its end and back, each member
		// shown in turn.
		[Fact]
		public void GuildDetailScrollsThroughItsMembers()
		{
			GUIGuildMenu menu = OpenMenu();
			try
			{
				ServerListsGuild();
				Tap(Slots<cUI_GuildListSlot>(menu.m_SearchGuildList.m_GuildListController).Single().m_ItemButton);
				string[] names = Enumerable.Range(100, 25).Select(role => "R" + role).ToArray();
				for (int i = 0; i < names.Length; i++)
					m_Game.Server.Push(Member(OTHER_GUILD, 100 + i, Enum_MemberTitle.Enum_MemberTitle_Member));
				Push(new JSONPG_StoC_GetGuildMemberDataResult { emResult = ENUM_GetGuildMemberDataResult.ENUM_GGMDRs_Success, iGuildDBID = OTHER_GUILD });
				MemberDynamicListController members = menu.m_GuildDetail.m_MemberListController;
				Assert.Equal(names.Length, members.GetDisplayDataCount());
				Assert.Equal(names, ScrollThrough(members, row => row.GetComponent<cUI_GuildMemberListSlot>().m_MemberNameText.text).OrderBy(n => n));
			}
			finally
			{
				CloseMenu(menu);
			}
		}

		// A search takes 8 hex digits, finds a known guild without asking, asks for another, then waits 10 s.
		[Fact]
		public void SearchTakesAGuildIDAndWaitsBetweenRequests()
		{
			GUIGuildMenu menu = OpenMenu();
			try
			{
				ServerListsGuild();
				SearchGuildList search = menu.m_SearchGuildList;

				Search(search, "12 34");
				Assert.Equal(GameDataDB.StrID(3557), Box.m_MessageText.UnwrappedText);
				CloseBox();

				Search(search, "000000ab");
				Assert.Equal("Knights", Slots<cUI_GuildListSlot>(search.m_GuildListController).Single().m_GuildNameText.text);

				Search(search, "0000BEEF");
				Search(search, "0000BEEF");
				Assert.Equal(new[] { "{\"uiGuildPublicID\":48879,\"PKID\":3000}" }, Sent().Where(s => s.Contains("\"PKID\":3000")));
				Assert.Equal(GameDataDB.StrID(3565), Box.m_MessageText.UnwrappedText);
				CloseBox();
			}
			finally
			{
				CloseMenu(menu);
			}
		}

		// No join while the rejoin cooldown runs, without a guild hall, or while in a guild.
		[Fact]
		public void JoinNeedsTheCooldownOverAGuildHallAndNoGuild()
		{
			GUIGuildMenu menu = OpenMenu();
			try
			{
				ServerListsGuild();
				cUI_GuildListSlot slot = Slots<cUI_GuildListSlot>(menu.m_SearchGuildList.m_GuildListController).Single();

				Role.baseRoleData.joinGuildCD = DateTime.UtcNow.AddHours(1);
				Tap(slot.m_JoinButton);
				Assert.StartsWith(GameDataDB.StrID(3531).Split("{0}")[0], Box.m_MessageText.UnwrappedText);
				CloseBox();

				Role.baseRoleData.joinGuildCD = DateTime.UtcNow.AddHours(-1);
				Role.buildingData.Remove(HALL_GUID);
				Tap(slot.m_JoinButton);
				Assert.DoesNotContain(Sent(), s => s.Contains("\"PKID\":3022"));

				InGuild(Enum_MemberTitle.Enum_MemberTitle_Member);
				Push(new JSONPG_StoC_GetGuildListResult { emResult = ENUM_GetGuildListResult.ENUM_GetGuildListRs_Success });
				Assert.False(slot.m_JoinButton.enabled);
			}
			finally
			{
				CloseMenu(menu);
			}
		}

		// The founder's form sends the name, and the server's new guild becomes the player's, with the chief's buttons.
		[Fact]
		public void CreatesAGuild()
		{
			GUIGuildMenu menu = OpenMenu();
			try
			{
				Role.baseRoleData.gold = 40000;
				Tap(menu.m_ToggleButtonGroupTag.ToggleBtns[1].uiItem);
				EditGuild edit = menu.m_EditGuild;
				Assert.True(edit.m_CreateGuildButton.gameObject.activeInHierarchy);
				Type(edit.m_GuildNameInput, "Owls");
				Type(edit.m_GuildDescriptionInput, "Night flyers");
				Tap(edit.m_CreateGuildButton);

				Assert.Contains(Sent(), s => s.Contains("\"strGuildName\":\"Owls\"") && s.Contains("\"strSlogan\":\"Night flyers\"") && s.Contains("\"PKID\":3020"));
				Assert.Equal(1, Role.baseRoleData.guildDBID);
				Assert.Equal("Owls", Guilds.m_MyGuildData.guildName);
				Assert.Equal(Enum_MemberTitle.Enum_MemberTitle_Chief, Guilds.m_MyMemberData.title);
				Assert.True(menu.m_MyGuildDetail.gameObject.activeInHierarchy);
				Assert.Equal("Owls", menu.m_MyGuildDetail.m_GuildName.text);
				Assert.True(menu.m_MyGuildDetail.m_DismissGuildButton.gameObject.activeSelf);
				Assert.Equal(string.Format(GameDataDB.StrID(3542), "Owls"), Singleton<GUIMessageBar>.instance.m_MessageOnlyText.UnwrappedText);
			}
			finally
			{
				CloseMenu(menu);
			}
		}

		// A name is needed, the PvP limit is 0..99999, the rejoin cooldown blocks, short gold is bought with gems.
		[Fact]
		public void CreationChecksNameLimitCooldownAndCost()
		{
			GUIGuildMenu menu = OpenMenu();
			try
			{
				Tap(menu.m_ToggleButtonGroupTag.ToggleBtns[1].uiItem);
				EditGuild edit = menu.m_EditGuild;
				Role.baseRoleData.gold = 40000;

				Tap(edit.m_CreateGuildButton);
				Assert.Equal(GameDataDB.StrID(3550), Box.m_MessageText.UnwrappedText);
				CloseBox();

				Type(edit.m_GuildNameInput, "Owls");
				Type(edit.m_LimitationInput, "100000");
				Tap(edit.m_CreateGuildButton);
				Assert.Equal(GameDataDB.StrID(3552), Box.m_MessageText.UnwrappedText);
				CloseBox();

				Type(edit.m_LimitationInput, "0");
				Role.baseRoleData.joinGuildCD = DateTime.UtcNow.AddHours(1);
				Tap(edit.m_CreateGuildButton);
				Assert.StartsWith(GameDataDB.StrID(3531).Split("{0}")[0], Box.m_MessageText.UnwrappedText);
				CloseBox();
				Role.baseRoleData.joinGuildCD = DateTime.UtcNow.AddHours(-1);

				// 30000 gold needed: the rest is offered for gems, and without the gems the mall is offered instead.
				Role.baseRoleData.gold = 10000;
				int gems = 0;
				C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, 20000, ref gems);
				Assert.True(gems > 0);
				Role.baseRoleData.itemMallPointP = gems - 1;
				Role.baseRoleData.itemMallPointG = 0;
				Tap(edit.m_CreateGuildButton);
				GUIItemMallConfirmBox confirm = Singleton<GUIItemMallConfirmBox>.instance;
				Assert.True(confirm.gameObject.activeSelf);
				Assert.Equal(gems, confirm.m_Price);
				Tap(confirm.m_OKButton);
				Assert.Equal(GameDataDB.StrID(144), Singleton<GUIOKCancelBox>.instance.m_TitleText.text);
				Tap(Singleton<GUIOKCancelBox>.instance.m_CancelButton);
				Assert.DoesNotContain(Sent(), s => s.Contains("\"PKID\":3020"));

				Role.baseRoleData.itemMallPointP = gems;
				Tap(edit.m_CreateGuildButton);
				Tap(confirm.m_OKButton);
				Assert.Contains(Sent(), s => s.Contains("\"strGuildName\":\"Owls\"") && s.Contains("\"PKID\":3020"));
			}
			finally
			{
				CloseMenu(menu);
			}
		}

		// The chief's edit sends only a change, checks the PvP limit and then waits 10 s.
		[Fact]
		public void EditSendsChangesOnlyAndWaitsBetweenEdits()
		{
			InGuild(Enum_MemberTitle.Enum_MemberTitle_Chief);
			GUIGuildMenu menu = OpenMenu();
			try
			{
				Tap(menu.m_ToggleButtonGroupTag.ToggleBtns[1].uiItem);
				Tap(menu.m_MyGuildDetail.m_EditGuildButton);
				EditGuild edit = menu.m_EditGuild;
				Assert.True(edit.m_EditFinishButton.gameObject.activeInHierarchy);
				Assert.Equal("Knights", edit.m_GuildNameForShowText.text);

				Tap(edit.m_EditFinishButton);
				Assert.True(menu.m_MyGuildDetail.gameObject.activeInHierarchy);
				Assert.DoesNotContain(Sent(), s => s.Contains("\"PKID\":3030"));

				Tap(menu.m_MyGuildDetail.m_EditGuildButton);
				Type(edit.m_LimitationInput, "-5");
				Tap(edit.m_EditFinishButton);
				Assert.Equal(GameDataDB.StrID(3552), Box.m_MessageText.UnwrappedText);
				CloseBox();

				Type(edit.m_LimitationInput, "300");
				Tap(edit.m_EditFinishButton);
				Assert.Contains(Sent(), s => s.Contains("\"iJoinLimit_PvpExp\":300") && s.Contains("\"PKID\":3030"));
				Assert.True(menu.m_MyGuildDetail.gameObject.activeInHierarchy);

				Tap(menu.m_MyGuildDetail.m_EditGuildButton);
				Type(edit.m_LimitationInput, "400");
				Tap(edit.m_EditFinishButton);
				Assert.Equal(GameDataDB.StrID(3565), Box.m_MessageText.UnwrappedText);
				CloseBox();
				Assert.Single(Sent(), s => s.Contains("\"PKID\":3030"));
			}
			finally
			{
				CloseMenu(menu);
			}
		}

		// A member leaves from the my-guild page; the guild is gone from the model and the menu shows the list.
		[Fact]
		public void LeavesAGuild()
		{
			InGuild(Enum_MemberTitle.Enum_MemberTitle_Member);
			GUIGuildMenu menu = OpenMenu();
			try
			{
				Tap(menu.m_ToggleButtonGroupTag.ToggleBtns[1].uiItem);
				MyGuildDetail detail = menu.m_MyGuildDetail;
				Assert.Equal("Knights", detail.m_GuildName.text);
				Assert.False(detail.m_DismissGuildButton.gameObject.activeSelf);
				Assert.False(detail.m_EditGuildButton.gameObject.activeSelf);

				Tap(detail.m_ResignGuildButton);
				GUIOKCancelBox ask = Singleton<GUIOKCancelBox>.instance;
				Assert.Equal(GameDataDB.StrID(3545), ask.m_TitleText.text);
				Tap(ask.m_OKButton);

				Assert.Contains("{\"iTargetRoleDBID\":1,\"PKID\":3024}", Sent());
				AssertOutOfTheGuild(menu);
			}
			finally
			{
				CloseMenu(menu);
			}
		}

		// The role is in no guild any more, and the menu shows the guild list.
		static void AssertOutOfTheGuild(GUIGuildMenu menu)
		{
			Assert.Equal(0, Role.baseRoleData.guildDBID);
			Assert.Null(Guilds.m_MyGuildData);
			Assert.Null(Guilds.m_MyMemberData);
			Assert.Equal(0, menu.m_ToggleButtonGroupTag.SelectedIndex);
			Assert.True(menu.m_GuildList.activeSelf);
		}

		// The chief promotes (up to 5 elders) and kicks a member from the member list, and may dismiss (the guild is
		// gone and the menu shows the list); others may not.
		[Fact]
		public void ChiefManagesMembersAndDismisses()
		{
			InGuild(Enum_MemberTitle.Enum_MemberTitle_Chief);
			GUIGuildMenu menu = OpenMenu();
			try
			{
				Tap(menu.m_ToggleButtonGroupTag.ToggleBtns[1].uiItem);
				MyGuildDetail detail = menu.m_MyGuildDetail;
				MemberDynamicListController members = detail.m_MemberListController;
				GUIGuildMemberCommand command = members.m_GuildMemberCommand;
				cUI_GuildMemberListSlot other = Slots<cUI_GuildMemberListSlot>(members).Single(s => SlotRole(s) == OTHER_ROLE);

				// Five elders already: no more promotions.
				for (int i = 0; i < 5; i++)
					Push(Member(OTHER_GUILD, 60 + i, Enum_MemberTitle.Enum_MemberTitle_Elder));
				Tap(other.m_ItemButton);
				Assert.True(command.m_PromoteButton.gameObject.activeSelf);
				Assert.True(command.m_KickOutButton.gameObject.activeSelf);
				Tap(command.m_PromoteButton);
				Assert.Equal(GameDataDB.StrID(3567), Box.m_MessageText.UnwrappedText);
				CloseBox();
				Assert.DoesNotContain(Sent(), s => s.Contains("\"PKID\":3028"));

				// The elders gone (iType 2 takes a member off): the member is made an elder.
				for (int i = 0; i < 5; i++)
				{
					JSONPG_StoC_GuildMemberData gone = Member(OTHER_GUILD, 60 + i, Enum_MemberTitle.Enum_MemberTitle_Elder);
					gone.iType = 2;
					Push(gone);
				}
				Tap(other.m_ItemButton);
				Tap(command.m_PromoteButton);
				Assert.Contains("{\"iTargetRoleDBID\":55,\"emTitle\":2,\"PKID\":3028}", Sent());

				Tap(other.m_ItemButton);
				Tap(command.m_KickOutButton);
				GUIOKCancelBox ask = Singleton<GUIOKCancelBox>.instance;
				Assert.Equal(GameDataDB.StrID(3547), ask.m_TitleText.text);
				Tap(ask.m_OKButton);
				Assert.Contains("{\"iTargetRoleDBID\":55,\"PKID\":3024}", Sent());
				Assert.Equal(OTHER_GUILD, Role.baseRoleData.guildDBID);

				Assert.True(detail.m_DismissGuildButton.gameObject.activeSelf);
				Tap(detail.m_DismissGuildButton);
				Assert.Equal(GameDataDB.StrID(3543), ask.m_TitleText.text);
				Guilds.m_MyMemberData.title = Enum_MemberTitle.Enum_MemberTitle_Elder;
				Tap(ask.m_OKButton);
				Assert.DoesNotContain("{\"PKID\":3026}", Sent());
				Guilds.m_MyMemberData.title = Enum_MemberTitle.Enum_MemberTitle_Chief;
				Tap(detail.m_DismissGuildButton);
				Tap(ask.m_OKButton);
				Assert.Contains("{\"PKID\":3026}", Sent());
				AssertOutOfTheGuild(menu);
			}
			finally
			{
				CloseMenu(menu);
			}
		}

		// An empty slot opens the guild's mercenaries; the picked one is hired for its fee and fills the slot.
		[Fact]
		public void HiresAGuildMercenary()
		{
			InGuild(Enum_MemberTitle.Enum_MemberTitle_Member, 2000102, 10);
			GUIGuildMenu menu = OpenMenu();
			GUIMercenaryListMenu list = Singleton<GUIMercenaryListMenu>.instance;
			// The server sends the hired mercenary before the result.
			m_Game.Server.Log += ServerSendsMercenary;
			try
			{
				menu.SwitchToogleTag(ENUM_GUILD_TAG_TYPE.GUILD_MERCENARY);
				cUI_BarrackMercenarySlot slot = menu.m_GuildMercenary.m_MercenarySlot[0];
				Assert.Equal(ENUM_BARRACK_MERCENARY_SLOT_TYPE.ADD, slot.m_SlotType);
				Assert.Equal(ENUM_BARRACK_MERCENARY_SLOT_TYPE.LOCK, menu.m_GuildMercenary.m_MercenarySlot[1].m_SlotType);

				Tap(slot.m_ItemButton);
				Assert.True(list.gameObject.activeSelf);
				MercenaryData offered = list.m_MercenaryListDynamicListController.m_DisplayData.Single();
				Assert.Equal(OTHER_ROLE, offered.roleDBID);
				Assert.Equal(400, offered.cost);

				Tap(Slots<cUI_GuildMercenaryListSlot>(list.m_MercenaryListDynamicListController).Single().m_ItemButton);
				Tap(list.m_AddButton);
				Assert.Contains("{\"iFromRoleDBID\":55,\"iPos\":0,\"iFee\":400,\"PKID\":3052}", Sent());
				Assert.Equal(ENUM_BARRACK_MERCENARY_SLOT_TYPE.HIRED, slot.m_SlotType);
				Assert.Equal(OTHER_ROLE, slot.m_RoleDBID);
				Assert.True(Guilds.CheckIfHiredFromRoleDBID(OTHER_ROLE));
			}
			finally
			{
				m_Game.Server.Log -= ServerSendsMercenary;
				if (list.gameObject.activeSelf)
					Tap(list.m_CloseButton);
				Role.mercenaryIn.Clear();
				Guilds.ResetHireHistory();
				CloseMenu(menu);
			}
		}

		// A guild hall of level 2 opens two mercenary slots (one a level); a hired mercenary dragged from the first
		// onto the second asks the server to move it there.
		[Fact]
		public void ArrangesMercenariesInALevel2Hall()
		{
			InGuild(Enum_MemberTitle.Enum_MemberTitle_Member, 2000102, 10);
			GUIGuildMenu menu = OpenMenu();
			Role.buildingData[HALL_GUID].tmpID = 1140002;
			try
			{
				Push(new JSONPG_StoC_RoleSync_RoleMercenaryIn { iRoleDBID = Role.roleDBID, iIndex = 0, iGUID = 1, iFromRoleDBID = OTHER_ROLE, iTmpID = 2000102, iNormalLV = 10 });
				menu.SwitchToogleTag(ENUM_GUILD_TAG_TYPE.GUILD_MERCENARY);
				GuildMercenary mercenary = menu.m_GuildMercenary;
				Assert.Equal(ENUM_BARRACK_MERCENARY_SLOT_TYPE.HIRED, mercenary.m_MercenarySlot[0].m_SlotType);
				Assert.Equal(ENUM_BARRACK_MERCENARY_SLOT_TYPE.ADD, mercenary.m_MercenarySlot[1].m_SlotType);
				Assert.Equal(ENUM_BARRACK_MERCENARY_SLOT_TYPE.LOCK, mercenary.m_MercenarySlot[2].m_SlotType);

				mercenary.OnMercenarySlotDrag(mercenary.m_MercenarySlot[0].m_ItemButton);
				mercenary.OnMercenarySlotDrop(mercenary.m_MercenarySlot[1].m_ItemButton);
				GameFixture.Run(0.3);
				Assert.Contains("{\"iOrgPos\":0,\"iNewPos\":1,\"PKID\":3054}", Sent());
			}
			finally
			{
				Role.mercenaryIn.Clear();
				CloseMenu(menu);
			}
		}

		void ServerSendsMercenary(string line)
		{
			if (line.StartsWith("game <- ") && line.Contains("\"PKID\":3052"))
				m_Game.Server.Push(new JSONPG_StoC_RoleSync_RoleMercenaryIn { iRoleDBID = Role.roleDBID, iIndex = 0, iGUID = 1, iFromRoleDBID = OTHER_ROLE, iTmpID = 2000102, iNormalLV = 10 });
		}

		// A mercenary is hired once, short gold is offered for gems, the bonus is collected once there is one,
		// and the player's own citizen is lent out at most every 2 s.
		[Fact]
		public void MercenaryHireOnceBonusAndLending()
		{
			InGuild(Enum_MemberTitle.Enum_MemberTitle_Member, 2000102, 10);
			GUIGuildMenu menu = OpenMenu();
			try
			{
				menu.SwitchToogleTag(ENUM_GUILD_TAG_TYPE.GUILD_MERCENARY);
				GuildMercenary mercenary = menu.m_GuildMercenary;
				Guilds.RefreshMercenaryList();

				Guilds.AddHireHistory(OTHER_ROLE);
				mercenary.HireMercenary(OTHER_ROLE, 0);
				Assert.Equal(GameDataDB.StrID(3571), Box.m_MessageText.UnwrappedText);
				CloseBox();
				Guilds.ResetHireHistory();

				Role.baseRoleData.gold = 100;
				mercenary.HireMercenary(OTHER_ROLE, 0);
				GUIItemMallConfirmBox confirm = Singleton<GUIItemMallConfirmBox>.instance;
				Assert.True(confirm.gameObject.activeSelf);
				Assert.Equal(3, confirm.m_Price);
				Tap(confirm.m_CancelButton);
				Assert.DoesNotContain(Sent(), s => s.Contains("\"PKID\":3052"));

				// Nothing to collect yet; a member's hire of the player's citizen brings one.
				Assert.False(mercenary.m_CollectBtn.enabled);
				Push(new JSONPG_StoC_NoticeMercenaryOut { iRoleDBID = OTHER_ROLE });
				Assert.Equal(1, Guilds.m_MyMemberData.mcBonus_Can);
				Assert.Equal("X1", mercenary.m_DiamondAmountText.text);
				Tap(mercenary.m_CollectBtn);
				Assert.Contains("{\"PKID\":3056}", Sent());

				// The citizen list's drag dropped on the player's own slot lends that citizen.
				for (int i = 0; i < 2; i++)
				{
					Singleton<GUIExchangeInfo>.instance.Drag(new S_ExchangeData { m_From_type = ENUM_EXCHANGE_TYPE.CITIZENLIST_MINI, m_GUID = 5 });
					mercenary.OnMyMercenarySlotDrop(mercenary.m_MyMercenarySlot.m_ItemButton);
					GameFixture.Run(0.3);
				}
				Assert.Single(Sent(), s => s == "{\"iGUID\":5,\"PKID\":3050}");
				Assert.Equal(GameDataDB.StrID(3565), Box.m_MessageText.UnwrappedText);
				CloseBox();
			}
			finally
			{
				Role.baseRoleData.gold = 5000;
				Guilds.ResetHireHistory();
				CloseMenu(menu);
			}
		}

		// A guild message goes out from the guild tab and clears the input; a pushed one lands in the channel.
		[Fact]
		public void SendsAndReceivesGuildChat()
		{
			InGuild(Enum_MemberTitle.Enum_MemberTitle_Member);
			GUIGuildChannel channel = Singleton<GUIGuildChannel>.instance;
			try
			{
				Tap(GUIHUD.instance.m_ChannelButton);
				Assert.True(channel.gameObject.activeSelf);
				Tap(channel.m_ToggleButtonGroupTag.ToggleBtns[1].uiItem);
				Assert.True(channel.m_GuildChannel.activeSelf);

				Type(channel.m_GuildTextInput, "hello guild");
				Tap(channel.m_GuildEnterButton);
				Assert.Contains("{\"strContent\":\"hello guild\",\"PKID\":3032}", Sent());
				Assert.Equal("", channel.m_GuildTextInput.Text);

				int before = App.m_ChannelSystem.m_GuildMessageList.Count;
				Push(new JSONPG_StoC_GuildMessageData { iRoleDBID = OTHER_ROLE, strContent = "welcome", CreateTime = "2030/01/01 00:00:00" });
				Assert.Equal(before + 1, App.m_ChannelSystem.m_GuildMessageList.Count);
				Assert.Equal("welcome", App.m_ChannelSystem.m_GuildMessageList.Last().content);
			}
			finally
			{
				if (channel.gameObject.activeSelf)
					Tap(channel.m_CloseButton, 0.7);
				CloseMenu(OpenMenu());
			}
		}

		// A zone message the server pushes shows in the open zone tab.
		[Fact]
		public void ReceivesZoneChat()
		{
			GUIGuildChannel channel = Singleton<GUIGuildChannel>.instance;
			try
			{
				Tap(GUIHUD.instance.m_ChannelButton);
				Tap(channel.m_ToggleButtonGroupTag.ToggleBtns[0].uiItem);
				Assert.True(channel.m_ZoneChannel.activeSelf);

				Push(new JSONPG_StoC_ZoneMsg { iRoleDBID = OTHER_ROLE, strRoleName = "R55", SendTime = "2030/01/01 00:00:00", strContent = "hello zone" });
				Assert.Equal("hello zone", App.m_ChannelSystem.m_ZoneMessageList.Last().content);
				cUI_GuildChannelListSlot slot = channel.m_ZoneChannelScrollableArea.GetComponentsInChildren<cUI_GuildChannelListSlot>().Last();
				Assert.Equal("hello zone", slot.m_MsgTextMesh.UnwrappedText);
				Assert.Equal("R55", slot.m_NameText.text);
			}
			finally
			{
				if (channel.gameObject.activeSelf)
					Tap(channel.m_CloseButton, 0.7);
			}
		}

		// Empty input sends nothing, a second message within 2 s waits, the guild tab needs a guild, zone chat
		// costs a free send or gems.
		[Fact]
		public void ChatChecksInputCooldownGuildAndZoneCost()
		{
			InGuild(Enum_MemberTitle.Enum_MemberTitle_Member);
			GUIGuildChannel channel = Singleton<GUIGuildChannel>.instance;
			try
			{
				Tap(GUIHUD.instance.m_ChannelButton);
				Tap(channel.m_ToggleButtonGroupTag.ToggleBtns[1].uiItem);
				Type(channel.m_GuildTextInput, "");
				Tap(channel.m_GuildEnterButton);
				Assert.DoesNotContain(Sent(), s => s.Contains("\"PKID\":3032"));

				Type(channel.m_GuildTextInput, "one");
				Tap(channel.m_GuildEnterButton);
				Type(channel.m_GuildTextInput, "two");
				Tap(channel.m_GuildEnterButton);
				Assert.Equal(GameDataDB.StrID(3565), Box.m_MessageText.UnwrappedText);
				CloseBox();
				Assert.Single(Sent(), s => s.Contains("\"PKID\":3032"));

				// Zone chat: without free sends only the gem button shows, and short of gems it asks first;
				// then the next one (free) waits 2 s.
				Tap(channel.m_ToggleButtonGroupTag.ToggleBtns[0].uiItem);
				Type(channel.m_ZoneTextInput, "hi all");
				Role.baseRoleData.zoneMsgFreeCount = 0;
				Role.baseRoleData.itemMallPointP = 0;
				Role.baseRoleData.itemMallPointG = 0;
				channel.UpdateZoneChannelButton();
				Assert.False(channel.m_ZoneFreeEnterButton.gameObject.activeSelf);
				Tap(channel.m_ZoneDiamondEnterButton);
				Assert.DoesNotContain(Sent(), s => s.Contains("\"hi all\""));
				// The box names the 2 gems missing, whatever gold the player holds, and a price for them.
				GUIItemMallConfirmBox confirm = Singleton<GUIItemMallConfirmBox>.instance;
				Assert.True(confirm.m_Price > 0);
				Assert.Equal(string.Format(GameDataDB.StrID(4601), 2, GameDataDB.StrID(901), confirm.m_Price, GameDataDB.StrID(903)), confirm.m_MessageText.UnwrappedText);
				Tap(Singleton<GUIItemMallConfirmBox>.instance.m_OKButton);
				Assert.Contains(Sent(), s => s.Contains("\"hi all\""));
				Role.baseRoleData.zoneMsgFreeCount = 1;
				channel.UpdateZoneChannelButton();
				Tap(channel.m_ZoneFreeEnterButton);
				Assert.Equal(GameDataDB.StrID(3565), Box.m_MessageText.UnwrappedText);
				CloseBox();
				Assert.Single(Sent(), s => s.Contains("\"hi all\""));

				// Out of the guild: the guild tab is refused.
				Tap(channel.m_CloseButton, 0.7);
				CloseMenu(OpenMenu());
				Tap(GUIHUD.instance.m_ChannelButton);
				Tap(channel.m_ToggleButtonGroupTag.ToggleBtns[1].uiItem);
				Assert.Equal(GameDataDB.StrID(166), Box.m_MessageText.UnwrappedText);
				Assert.Equal(0, channel.m_ToggleButtonGroupTag.SelectedIndex);
				CloseBox();
			}
			finally
			{
				if (channel.gameObject.activeSelf)
					Tap(channel.m_CloseButton, 0.7);
				CloseMenu(OpenMenu());
			}
		}

		#region set-up
		// The menu as the guild hall's button opens it, with no guild, a guild hall, empty lists and no cooldowns running.
		GUIGuildMenu OpenMenu()
		{
			CloseBox();
			if (Guilds.m_MyGuildData == null)
				Guilds.m_SavedMemberList.Clear();
			Role.baseRoleData.joinGuildCD = DateTime.UtcNow.AddHours(-1);
			Role.buildingData[HALL_GUID] = new S_BuildingData { guid = HALL_GUID, tmpID = 1140001, state = ENUM_BuildingState.ENUM_BuildingState_Normal };
			Guilds.ClearDefaultGuildList();
			Guilds.ClearSearchGuildList();
			Guilds.m_SavedGuildList.Clear();
			Guilds.m_GetGuildType = ENUM_GET_GUILD_TYPE.DEFAULT;
			GUIGuildMenu menu = Singleton<GUIGuildMenu>.instance;
			// Time passed: the list's 10 minutes, the search's and the edit's 10 seconds.
			SetField(menu, "m_CDTime_GetList", DateTime.MinValue);
			SetField(menu.m_SearchGuildList, "m_CDTime", DateTime.MinValue);
			SetField(menu.m_EditGuild, "m_CDTime_Edit", DateTime.MinValue);
			lock (m_Sent) m_Sent.Clear();
			menu.OpenEX();
			GameFixture.Run(0.3);
			// Back on the list tab with the suggested guilds, as a player would leave it.
			Tap(menu.m_ToggleButtonGroupTag.ToggleBtns[0].uiItem);
			if (menu.m_GuildDetail.gameObject.activeSelf)
				Tap(menu.m_GuildDetail.m_BackButton);
			Tap(menu.m_SearchGuildList.m_TextInputClearButton);
			lock (m_Sent) m_Sent.RemoveAll(s => !s.Contains("\"PKID\":3002"));
			return menu;
		}

		void CloseMenu(GUIGuildMenu menu)
		{
			CloseBox();
			if (GUIOKCancelBox.m_IsAwake && Singleton<GUIOKCancelBox>.instance.gameObject.activeSelf)
				Tap(Singleton<GUIOKCancelBox>.instance.m_CancelButton);
			if (GUIItemMallConfirmBox.m_IsAwake && Singleton<GUIItemMallConfirmBox>.instance.gameObject.activeSelf)
				Tap(Singleton<GUIItemMallConfirmBox>.instance.m_CancelButton);
			// A guild the test joined is left on the my-guild page (the list tab, then that one): its chief dismisses
			// it, a member resigns.
			if (Guilds.m_MyGuildData != null)
			{
				Tap(menu.m_ToggleButtonGroupTag.ToggleBtns[0].uiItem);
				Tap(menu.m_ToggleButtonGroupTag.ToggleBtns[1].uiItem);
				MyGuildDetail detail = menu.m_MyGuildDetail;
				Tap(detail.m_DismissGuildButton.gameObject.activeSelf ? detail.m_DismissGuildButton : detail.m_ResignGuildButton);
				Tap(Singleton<GUIOKCancelBox>.instance.m_OKButton);
			}
			menu.CloseEX();
			GameFixture.RunUntil(() => !menu.gameObject.activeSelf, 2);
			Role.buildingData.Remove(HALL_GUID);
			Role.baseRoleData.gold = 5000;
		}

		// The player in guild 7 "Knights" (two members: the player with that title and role 55), as the server sends it;
		// role 55 lends the citizen template (if any) at that level.
		void InGuild(Enum_MemberTitle title, int lentTmpID = 0, int lentLv = 0)
		{
			Guilds.m_SavedMemberList.Clear();
			App.roleSystem.UpdateRoleGuildDBID(OTHER_GUILD);
			Push(Guild(OTHER_GUILD, 0xAB, "Knights", 2));
			Push(Member(OTHER_GUILD, Role.roleDBID, title));
			JSONPG_StoC_GuildMemberData other = Member(OTHER_GUILD, OTHER_ROLE, Enum_MemberTitle.Enum_MemberTitle_Member);
			other.iTmpID = lentTmpID;
			other.iNormalLV = lentLv;
			Push(other);
			Assert.NotNull(Guilds.m_MyMemberData);
		}

		// The server's answer to the list request: guild 7 "Knights" (public ID AB, one member).
		void ServerListsGuild()
		{
			Push(Guild(OTHER_GUILD, 0xAB, "Knights", 1));
			Push(new JSONPG_StoC_GetGuildListResult { emResult = ENUM_GetGuildListResult.ENUM_GetGuildListRs_Success });
		}

		static JSONPG_StoC_GuildBaseData Guild(int guildDBID, uint publicID, string name, int members)
		{
			return new JSONPG_StoC_GuildBaseData { iGuildDBID = guildDBID, uiGuildPublicID = publicID, strGuildName = name, strChiefRoleName = "", strSlogan = "", CreateTime = "", iMemberSize = members, iLv = 1 };
		}

		static JSONPG_StoC_GuildMemberData Member(int guildDBID, int roleDBID, Enum_MemberTitle title)
		{
			return new JSONPG_StoC_GuildMemberData { iType = 0, iGuildDBID = guildDBID, iRoleDBID = roleDBID, strRoleName = "R" + roleDBID, strOpenID = "", JoinTime = "", LastLoginTime = "", emTitle = title };
		}
		#endregion

		#region helpers
		List<string> Sent()
		{
			lock (m_Sent) return new List<string>(m_Sent);
		}

		void Search(SearchGuildList search, string text)
		{
			Type(search.m_TextInput, text);
			Tap(search.m_SearchButton);
		}

		static void CloseBox()
		{
			for (int i = 0; i < 5 && Box.gameObject.activeSelf; i++)
			{
				Box.m_OKButton.SimulateClick();
				GameFixture.Run(0.1);
			}
		}

		// The list's slots that show an entry.
		static List<T> Slots<T>(DynamicListController list) where T : UnityEngine.Component
		{
			return list.m_ScrollableArea.contentContainer.GetComponentsInChildren<T>().ToList();
		}

		// Scrolls the list to its end and back in steps, as a drag does; the labels of the rows each step shows.
		internal static HashSet<string> ScrollThrough(DynamicListController list, Func<UnityEngine.Transform, string> label)
		{
			var shown = new HashSet<string>();
			foreach (float value in new[] { 0.25f, 0.5f, 0.75f, 1f, 0.5f, 0f })
			{
				list.m_ScrollableArea.Value = value;
				GameFixture.Run(0.05);
				foreach (UnityEngine.Transform row in list.m_ScrollableArea.contentContainer.transform)
					if (row.gameObject.activeSelf)
						shown.Add(label(row));
			}
			return shown;
		}

		static int SlotRole(cUI_GuildMemberListSlot slot)
		{
			return ((S_GuildMemberData)typeof(cUI_GuildMemberListSlot).GetField("m_MemberData", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(slot)).roleDBID;
		}

		static void SetField(object target, string name, object value)
		{
			target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
		}
		#endregion
	}
}
