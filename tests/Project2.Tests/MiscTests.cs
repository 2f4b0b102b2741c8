using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Project2.Tests
{
	// Mail, quests, achievements, the ranking list, options, Facebook binding, the role name, the guide, the GM window,
	// data look-ups and message boxes.
	[Collection("Game")]
	public class MiscTests : IDisposable
	{
		readonly GameFixture m_Game;
		readonly ConcurrentQueue<string> m_Packets = new ConcurrentQueue<string>();

		public MiscTests(GameFixture game)
		{
			m_Game = game;
			m_Game.Server.Log = line => m_Packets.Enqueue(line);
		}

		public void Dispose()
		{
			m_Game.Server.Log = null;
			GameFixture.Run(0.6);
		}

		static C_RoleDataEx Role { get { return GameFixture.App.roleSystem.GetRoleData(); } }
		static GameSystemData SystemData { get { return GameFixture.App.m_GameDataManager.m_GameSystemData; } }

		// The requests the client sent with this PKID since the test began.
		string[] Sent(int pkid)
		{
			Regex id = new Regex("\"PKID\":" + pkid + "[,}]");
			return m_Packets.Where(l => l.StartsWith("game <- ") && id.IsMatch(l)).ToArray();
		}

		static bool Wait(Func<bool> done, double seconds = 5)
		{
			return GameFixture.RunUntil(done, seconds);
		}

		// The amounts on the reward pop-ups now under the HUD.
		static string[] PopUps()
		{
			return GUIHUD.instance.m_PopMsgManager.GetComponentsInChildren<PopRewardMessage>(true).Select(p => p.m_Amount.text).ToArray();
		}

		static void ClearPopUps()
		{
			foreach (PopRewardMessage pop in GUIHUD.instance.m_PopMsgManager.GetComponentsInChildren<PopRewardMessage>(true))
				UnityEngine.Object.Destroy(pop.gameObject);
			GameFixture.Run(0.1);
		}

		// Room in the gold store for a reward of this size.
		static void RoomForGold(int amount)
		{
			int max = Role.baseRoleData.resGoldMax;
			if (Role.baseRoleData.gold + amount > max)
				Role.baseRoleData.gold = max - amount;
		}

		// Taps OK or Cancel on the OK/cancel box once it has opened.
		static void AnswerOKCancel(bool ok)
		{
			GUIOKCancelBox box = Singleton<GUIOKCancelBox>.instance;
			Assert.True(Wait(() => box.gameObject.activeSelf));
			GameFixture.Run(0.1);
			Assert.True((ok ? box.m_OKButton : box.m_CancelButton).SimulateClick());
			Assert.True(Wait(() => !box.gameObject.activeSelf));
		}

		static void Close(cSingleton menu, tk2dUIItem closeButton)
		{
			closeButton.SimulateClick();
			Assert.True(Wait(() => !menu.gameObject.activeSelf));
		}

		void PushQuest(int index, int tmpID, ENUM_QuestState state)
		{
			m_Game.Server.Push(new JSONPG_StoC_RoleSync_RoleQuestData { iRoleDBID = Role.roleDBID, iIndex = index, iTmpID = tmpID, emState = state });
		}

		// Taps OK on the message box until no message is left.
		static void CloseMessageBox()
		{
			GUIMessageBox box = Singleton<GUIMessageBox>.instance;
			Assert.True(Wait(() =>
			{
				if (box.gameObject.activeSelf)
					box.m_OKButton.SimulateClick();
				return !box.gameObject.activeSelf;
			}));
		}

		// A mail the server sends shows in the mail tab; its Get button claims the attachment and the gift box pops up.
		[Fact]
		public void MailAttachmentIsClaimedFromTheMailTab()
		{
			ClearPopUps();
			m_Game.Server.Push(new JSONPG_StoC_RoleSync_RoleMailData
			{
				iRoleDBID = Role.roleDBID, iIndex = 7, iMailDBID = 9007, emMailType = (ENUM_MailType)0,
				SendTime = DateTime.UtcNow.ToString("yyyy/MM/dd HH:mm:ss"), ValidTime = DateTime.UtcNow.AddDays(7).ToString("yyyy/MM/dd HH:mm:ss"),
				strSenderName = "GM", strTitle = "Gift", strContent = "For you", iGiftBoxID = 70000,
				emMoneyType = ENUM_MoneyType.ENUM_MoneyType_Priceless, iAttachState = (int)ENUM_AttachStateType.ENUM_AttachState_Closed,
			});
			Assert.True(Wait(() => Role.mailData.ContainsKey(7)));
			Assert.True(SystemData.CheckIfNewMail(9007));

			Assert.True(GUIHUD.instance.m_MessageButton.SimulateClick());
			GUIMessage menu = Singleton<GUIMessage>.instance;
			GameFixture.Run(0.3);
			Assert.True(menu.m_TagToggleButtonGroup.ToggleBtns[2].uiItem.SimulateClick());
			GameFixture.Run(0.5);
			Assert.Equal(ENUM_MessageType.Mail, menu.m_Type);
			cUI_MessageMailSlot slot = menu.m_MailDynamicListController.m_SlotList.First(s => s.m_Title.text == "Gift");
			Assert.True(slot.m_GetButton.SimulateClick());

			Assert.True(Wait(() => PopUps().Contains("X100")));
			Assert.Single(Sent(800));
			Assert.Contains("\"iPos\":7", Sent(800)[0]);

			menu.m_TagToggleButtonGroup.ToggleBtns[0].uiItem.SimulateClick();
			menu.m_CloseButton.SimulateClick();
			m_Game.Server.Push(new JSONPG_StoC_RoleSync_RoleMailData { iRoleDBID = Role.roleDBID, iIndex = 7, iMailDBID = -1, SendTime = "", ValidTime = "", strSenderName = "", strTitle = "", strContent = "" });
			Assert.True(Wait(() => !Role.mailData.ContainsKey(7) && !menu.gameObject.activeSelf));
		}

		// A mail with nothing attached sends no claim; a refused claim shows the server's code.
		[Fact]
		public void MailClaimErrors()
		{
			Role.mailData[8] = new S_MailData { mailDBID = 9008, giftBoxID = -1, moneyType = ENUM_MoneyType.ENUM_MoneyType_Priceless, title = "Note", content = "" };
			Assert.False(JsonSlot_Mail.GetMailAttachment(8));
			Assert.True(Singleton<GUIMessageBox>.instance.gameObject.activeSelf);
			CloseMessageBox();
			Role.mailData.Remove(8);

			m_Game.Server.Push(new JSONPG_StoC_GetMailAttachmentResult { emResult = ENUM_GetMailAttachmentResult.ENUM_GetMailAttachmentRs_NoAttachment, iPos = 8 });
			Assert.True(Wait(() => Singleton<GUIMessageBox>.instance.gameObject.activeSelf));
			Assert.Equal(GameDataDB.StrID(7183) + string.Format(GameDataDB.StrID(7106), (int)ENUM_GetMailAttachmentResult.ENUM_GetMailAttachmentRs_NoAttachment),
				Singleton<GUIMessageBox>.instance.m_MessageText.UnwrappedText);
			CloseMessageBox();
			GameFixture.Run(0.3);
			Assert.Empty(Sent(800));
		}

		// A finished quest is claimed from the mission list: the claim goes to the server and its gift box pops up.
		[Fact]
		public void FinishedQuestRewardIsClaimed()
		{
			RoomForGold(100);
			ClearPopUps();
			PushQuest(3, 500001, ENUM_QuestState.ENUM_QuestState_Finish);
			Assert.True(Wait(() => Role.questData.ContainsKey(3)));

			GUIHUD.instance.m_AchievementButton.SimulateClick();
			GUIMissionListMenu menu = Singleton<GUIMissionListMenu>.instance;
			GameFixture.Run(0.3);
			Assert.Equal("1", menu.m_missionRewardCountText.text);
			Assert.True(menu.m_ToggleButtonGroupTag.ToggleBtns[1].uiItem.SimulateClick());	// the menu opens on daily missions once guide 12 is played
			cUI_MissionListMenuSlot slot = menu.GetComponentsInChildren<cUI_MissionListMenuSlot>().First(s => s.m_TitleText.text == "Clear a stage");
			Assert.True(slot.m_Button.SimulateClick());

			Assert.True(Wait(() => PopUps().Contains("X100")));
			Assert.Single(Sent(550));
			Assert.Contains("\"iPos\":3", Sent(550)[0]);

			GameFixture.Run(1.2);
			Close(menu, menu.m_CloseButton);
			PushQuest(3, -1, ENUM_QuestState.ENUM_QuestState_Closed);
			Assert.True(Wait(() => !Role.questData.ContainsKey(3)));
		}

		// A quest still running cannot be claimed; only a daily random quest can be refreshed; a refused claim shows its code.
		[Fact]
		public void QuestRules()
		{
			PushQuest(4, 500001, ENUM_QuestState.ENUM_QuestState_Closed);
			PushQuest(5, 500002, ENUM_QuestState.ENUM_QuestState_InProgress);
			Assert.True(Wait(() => Role.questData.ContainsKey(5)));
			Assert.Equal(ENUM_QuestState.ENUM_QuestState_InProgress, Role.questData[4].state);

			GUIHUD.instance.m_AchievementButton.SimulateClick();
			GUIMissionListMenu menu = Singleton<GUIMissionListMenu>.instance;
			GameFixture.Run(0.3);
			Assert.True(menu.m_ToggleButtonGroupTag.ToggleBtns[1].uiItem.SimulateClick());
			cUI_MissionListMenuSlot slot = menu.GetComponentsInChildren<cUI_MissionListMenuSlot>().First(s => s.m_TitleText.text == "Clear a stage");
			Assert.False(slot.m_Button.SimulateClick());
			Assert.False(JsonSlot_Quest.GetQuestReward(4));
			Assert.False(JsonSlot_Quest.RefreshDailyRandomQuest(4));
			Assert.True(JsonSlot_Quest.RefreshDailyRandomQuest(5));
			Assert.True(Wait(() => menu.m_InputItemCollider.activeSelf));
			Assert.Single(Sent(552));
			Assert.Empty(Sent(550));

			m_Game.Server.Push(new JSONPG_StoC_GetQuestRewardResult { emResult = ENUM_GetQuestRewardResult.ENUM_GetQuestRewardRs_Success + 1, iPos = 4 });
			Assert.True(Wait(() => Singleton<GUIMessageBox>.instance.gameObject.activeSelf));
			Assert.StartsWith(GameDataDB.StrID(7181), Singleton<GUIMessageBox>.instance.m_MessageText.UnwrappedText);
			CloseMessageBox();

			GameFixture.Run(1.2);
			Close(menu, menu.m_CloseButton);
			PushQuest(4, -1, ENUM_QuestState.ENUM_QuestState_Closed);
			PushQuest(5, -1, ENUM_QuestState.ENUM_QuestState_Closed);
			Assert.True(Wait(() => !Role.questData.ContainsKey(4) && !Role.questData.ContainsKey(5)));
		}

		// A daily random mission not refreshed since the day changed shows the refresh button in the daily tab;
		// its tap asks first, OK sends the refresh, and the answer slides the mission out of the daily list.
		[Fact]
		public void DailyMissionIsRefreshedFromItsButton()
		{
			PushLastRefreshDailyRTime(DateTime.UtcNow.AddDays(-1));
			PushQuest(6, 500002, ENUM_QuestState.ENUM_QuestState_InProgress);
			Assert.True(Wait(() => Role.questData.ContainsKey(6)));

			GUIHUD.instance.m_AchievementButton.SimulateClick();
			GUIMissionListMenu menu = Singleton<GUIMissionListMenu>.instance;
			GameFixture.Run(0.3);
			Assert.True(menu.m_ToggleButtonGroupTag.ToggleBtns[0].uiItem.SimulateClick());
			GameFixture.Run(0.3);
			cUI_MissionListMenuSlot slot = menu.GetComponentsInChildren<cUI_MissionListMenuSlot>().First(s => s.m_TitleText.text == "Grab gold");
			Assert.True(slot.m_ShowRefreshButton);
			Assert.True(slot.m_Button.SimulateClick());
			Assert.Equal(GameDataDB.StrID(2208), Singleton<GUIOKCancelBox>.instance.m_TitleText.text);
			AnswerOKCancel(true);
			Assert.True(Wait(() => Sent(552).Length == 1));
			Assert.Contains("\"iPos\":6", Sent(552)[0]);
			// The server's answer takes the refreshed mission out of the daily list.
			Assert.True(Wait(() => menu.m_InputItemCollider.activeSelf));

			GameFixture.Run(1.2);
			menu.m_ToggleButtonGroupTag.ToggleBtns[1].uiItem.SimulateClick();
			Close(menu, menu.m_CloseButton);
			PushQuest(6, -1, ENUM_QuestState.ENUM_QuestState_Closed);
			PushLastRefreshDailyRTime(DateTime.UtcNow);
			Assert.True(Wait(() => !Role.questData.ContainsKey(6)));
		}

		void PushLastRefreshDailyRTime(DateTime time)
		{
			m_Game.Server.Push(new JSONPG_StoC_RoleSync_Value { iRoleDBID = Role.roleDBID, emType = ENUM_RoleSyncType.ENUM_RoleSyncType_LastRefreshDailyRTime, tValue = time.ToString("yyyy/MM/dd HH:mm:ss") });
		}

		// A reached achievement stage is claimed from the achievement tab and its gift box pops up.
		[Fact]
		public void AchievementRewardIsClaimed()
		{
			RoomForGold(100);
			ClearPopUps();
			m_Game.Server.Push(new JSONPG_StoC_RoleSync_RoleAchievement { iRoleDBID = Role.roleDBID, iIndex = 2, iRewardStage = 0, iFinishStage = 1, iValue = 1 });
			Assert.True(Wait(() => Role.achievement.finishStage[2] == 1));

			GUIHUD.instance.m_AchievementButton.SimulateClick();
			GUIMissionListMenu menu = Singleton<GUIMissionListMenu>.instance;
			GameFixture.Run(0.3);
			Assert.Equal("1", menu.m_achievementRewardCountText.text);
			Assert.True(menu.m_ToggleButtonGroupTag.ToggleBtns[2].uiItem.SimulateClick());
			cUI_AchievementListMenuSlot slot = menu.GetComponentsInChildren<cUI_AchievementListMenuSlot>().First(s => s.m_TitleText.text == "Achievement 2");
			Assert.True(slot.m_Button.SimulateClick());

			Assert.True(Wait(() => PopUps().Contains("X100")));
			Assert.Single(Sent(500));
			Assert.Contains("\"emType\":2", Sent(500)[0]);

			// A stage not reached yet is refused before anything is sent; a refusal from the server shows its code.
			m_Game.Server.Push(new JSONPG_StoC_RoleSync_RoleAchievement { iRoleDBID = Role.roleDBID, iIndex = 2, iRewardStage = 1, iFinishStage = 1, iValue = 1 });
			Assert.True(Wait(() => Role.achievement.rewardStage[2] == 1));
			Assert.False(JsonSlot_Achievement.GetAchievementReward((ENUM_AchievementType)2));
			CloseMessageBox();
			m_Game.Server.Push(new JSONPG_StoC_GetAchievementRewardResult { emResult = ENUM_GetAchievementRewardResult.ENUM_GetAchievementRewardRs_Success + 1, emType = (ENUM_AchievementType)2 });
			Assert.True(Wait(() => Singleton<GUIMessageBox>.instance.gameObject.activeSelf));
			Assert.StartsWith(GameDataDB.StrID(7111), Singleton<GUIMessageBox>.instance.m_MessageText.UnwrappedText);
			CloseMessageBox();
			Assert.Single(Sent(500));

			menu.m_ToggleButtonGroupTag.ToggleBtns[1].uiItem.SimulateClick();
			Close(menu, menu.m_CloseButton);
			m_Game.Server.Push(new JSONPG_StoC_RoleSync_RoleAchievement { iRoleDBID = Role.roleDBID, iIndex = 2 });
			Assert.True(Wait(() => Role.achievement.rewardStage[2] == 0 && Role.achievement.finishStage[2] == 0));
		}

		// With PVP open the ranking button downloads the chart; the rows the server sends fill the list, the menu opens,
		// and for ten minutes (while the PVP score stays) the list is shown again without asking. With PVP locked: a notice only.
		[Fact]
		public void RankingListIsDownloadedAndCached()
		{
			S_PveLevelData stage6;
			Role.pveLevelData.TryGetValue(5, out stage6);
			Role.pveLevelData.Remove(5);
			GUIHUD.instance.m_RankingButton.SimulateClick();
			Assert.True(Wait(() => Singleton<GUIMessageBox>.instance.gameObject.activeSelf));
			Assert.Equal(GameDataDB.StrID(1057), Singleton<GUIMessageBox>.instance.m_MessageText.UnwrappedText);
			CloseMessageBox();

			Role.pveLevelData[5] = new S_PveLevelData { score = 3 };
			int pvpExp = Role.baseRoleData.pvpExp;
			Role.baseRoleData.pvpExp = pvpExp + 1;
			int me = Role.roleDBID;
			m_Game.Server.Log = line =>
			{
				m_Packets.Enqueue(line);
				if (line.StartsWith("game <- ") && line.Contains("\"PKID\":700"))
				{
					m_Game.Server.Push(new JSONPG_StoC_PvpChart { iType = 1, iRank = 1, iPvpExp = 900, iRoleDBID = 77, strRoleName = "Champion", strOpenID = "", strGuildName = "" });
					m_Game.Server.Push(new JSONPG_StoC_PvpChart { iType = (int)ENUM_PvpChart.ENUM_PvpChart_Normal, iRank = 42, iPvpExp = 10, iRoleDBID = me, strRoleName = "Me", strOpenID = "", strGuildName = "" });
				}
			};
			GUIHUD.instance.m_RankingButton.SimulateClick();
			GUIRankMenu menu = Singleton<GUIRankMenu>.instance;
			Assert.True(Wait(() => menu.gameObject.activeSelf));
			RankSystem ranks = GameFixture.App.m_RankSystem;
			Assert.Equal(new[] { 1, -1, 42 }, ranks.m_RankList.Select(r => r.rank));
			Assert.Equal("Champion", ranks.m_RankList[0].roleName);
			Assert.Equal(42, ranks.m_MyRank);
			Assert.Equal("42", menu.m_PersonalRankText.text);
			Assert.Single(Sent(700));

			Close(menu, menu.m_CloseButton);
			GUIHUD.instance.m_RankingButton.SimulateClick();
			Assert.True(Wait(() => menu.gameObject.activeSelf));
			Assert.Single(Sent(700));
			Close(menu, menu.m_CloseButton);
			Role.pveLevelData.Remove(5);
			if (stage6 != null)
				Role.pveLevelData[5] = stage6;
			Role.baseRoleData.pvpExp = pvpExp;
		}

		// The options show the saved sound settings; turning the music off mutes it at once and closing saves the
		// settings (no language change, so no logout). Log out is shown only in a development build.
		[Fact]
		public void OptionsChangeAndSaveTheSoundSettings()
		{
			SystemData.bMusicMute = false;
			SystemData.MusicVol = 1f;
			SystemData.SoundVol = 1f;
			GUIHUD.instance.m_OptionButton.SimulateClick();
			GUIOption option = Singleton<GUIOption>.instance;
			GameFixture.Run(0.3);
			Assert.True(option.m_MusicToggleControl.IsOn);
			Assert.Equal(1f, option.m_SoundScrollbar.Value);
			Assert.False(option.m_LogOutButton.gameObject.activeSelf);

			Assert.True(option.m_MusicToggleControl.uiItem.SimulateClick());
			Assert.True(GameFixture.App.GetAudioSource_BackMusic().mute);
			option.m_SoundScrollbar.Value = 0.4f;
			Assert.Equal(0.4f, GameFixture.App.GetAudioSource_BackSound().volume);

			Close(option, option.m_CloseButton);
			Assert.True(SystemData.bMusicMute);
			Assert.Equal(0.4f, SystemData.SoundVol);
			GameFixture.Run(0.3);
			Assert.IsType<MainState>(GameFixture.App.GetCurrentGameState());

			GUIHUD.instance.m_OptionButton.SimulateClick();
			GameFixture.Run(0.3);
			Assert.False(option.m_MusicToggleControl.IsOn);
			Assert.True(option.m_MusicToggleControl.uiItem.SimulateClick());
			option.m_SoundScrollbar.Value = 1f;
			// The language list: its button shows it, a tap on a language picks it and hides the list (picked back
			// here: closing with another language logs out).
			ScrollDownMenu languages = option.m_LanguageScrollDownMenu;
			ENUM_LanguageType language = option.LanguageType;
			int other = language == (ENUM_LanguageType)0 ? 1 : 0;
			foreach (int pick in new[] { other, (int)language })
			{
				Assert.True(languages.m_ShowListButton.SimulateClick());
				Assert.True(LanguageSlot(languages, pick).SimulateClick());
				Assert.Equal((ENUM_LanguageType)pick, option.LanguageType);
				Assert.Equal(GameDataDB.StrID(1810 + pick), languages.m_SelectedText.text);
				Assert.False(languages.m_ScrollListDynamicListController.m_ScrollableArea.gameObject.activeSelf);
				GameFixture.Run(0.3);
			}
			Close(option, option.m_CloseButton);
			Assert.False(GameFixture.App.GetAudioSource_BackMusic().mute);
		}

		// The language list's slot of that language (the list shows all three from the first).
		static tk2dUIItem LanguageSlot(ScrollDownMenu languages, int index)
		{
			ScrollListDynamicListController list = languages.m_ScrollListDynamicListController;
			return list.m_ScrollableArea.contentContainer.transform.Find(list.m_SlotRefObj.name + index).GetComponent<cUI_ScrollDownMenuSlot>().m_BG_Button;
		}

		// Binding Facebook from the options asks first; sign-in is never available, so it ends in the Facebook
		// login error: nothing is bound and no bind request goes out.
		[Fact]
		public void FacebookBindEndsInTheSignInError()
		{
			SystemData.BindedOpenID = ENUM_OpenIDType.ENUM_OpenID_NULL;
			GUIHUD.instance.m_OptionButton.SimulateClick();
			GUIOption option = Singleton<GUIOption>.instance;
			GameFixture.Run(0.3);
			// The button stays disabled after an unbind until the next start (GUIOption.UpdateFbButton); a start has it on.
			option.m_FbButton.enabled = true;
			Assert.True(option.m_FbButton.SimulateClick());
			Assert.Equal(GameDataDB.StrID(1832), Singleton<GUIOKCancelBox>.instance.m_TitleText.text);
			AnswerOKCancel(true);

			Assert.True(Wait(() => Singleton<GUIMessageBox>.instance.gameObject.activeSelf));
			Assert.Equal(string.Format(GameDataDB.StrID(809), GameDataDB.StrID(801)), Singleton<GUIMessageBox>.instance.m_MessageText.UnwrappedText);
			CloseMessageBox();
			Assert.Equal(ENUM_OpenIDType.ENUM_OpenID_NULL, SystemData.BindedOpenID);
			Assert.Empty(Sent(110));
			Close(option, option.m_CloseButton);
		}

		// With Facebook bound but its session gone, opening the options offers to remove the binding; OK removes it
		// on the server and in the local save.
		[Fact]
		public void LostFacebookSessionOffersToUnbind()
		{
			SystemData.BindedOpenID = ENUM_OpenIDType.ENUM_OpenID_Facebook;
			GUIHUD.instance.m_OptionButton.SimulateClick();
			GUIOption option = Singleton<GUIOption>.instance;
			Assert.Equal(GameDataDB.StrID(1841), Singleton<GUIOKCancelBox>.instance.m_MessageText.UnwrappedText);
			AnswerOKCancel(true);

			Assert.True(Wait(() => SystemData.BindedOpenID == ENUM_OpenIDType.ENUM_OpenID_NULL));
			Assert.Single(Sent(112));
			Assert.Equal(GameDataDB.StrID(1809), option.m_FbStatusText.text);
			Close(option, option.m_CloseButton);
		}

		// The welcome dialogue's end leads to the guide that opens the name dialog (as the new-player guide does); the
		// dialog offers a random name from the name table; a new name goes to the server and, accepted, becomes the
		// role's name on the HUD and marks the role named (guide 0). A refused name keeps the dialog open with its
		// error; an unchanged name closes it without asking.
		[Fact]
		public void RoleNameIsSet()
		{
			string oldName = Role.baseRoleData.roleName;
			GUIDialogue welcome = Singleton<GUIDialogue>.instance;
			welcome.ShowDialogue(9101, -1);
			GameFixture.Run(0.1);
			welcome.OnDeviceReturnBtnPress();
			NameInput dialog = Singleton<NameInput>.instance;
			Assert.True(Wait(() => dialog.gameObject.activeSelf && !welcome.gameObject.activeSelf));
			GameFixture.Run(0.3);
			// Its first opening fills in a random name from the name table, as its Random button does (the guide test's
			// dialogue may have opened it before).
			Assert.True(dialog.m_RandomButton.SimulateClick());
			Assert.Equal(GameDataDB.CitizenNameDB.GetData(30000).Name_CH + GameDataDB.CitizenNameDB.GetData(31000).Name_CH, dialog.m_textInput.Text);

			dialog.m_textInput.Text = "Lord Nimble";
			Assert.True(dialog.m_OKButton.SimulateClick());
			Assert.True(Wait(() => Role.baseRoleData.roleName == "Lord Nimble" && !dialog.gameObject.activeSelf));
			Assert.Equal("Lord Nimble", GUIHUD.instance.m_PlayerNameText.text);
			Assert.Contains("\"strContent\":\"Lord Nimble\"", Sent(222)[0]);
			Assert.True(Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(0));

			dialog.Open();
			GameFixture.Run(0.3);
			m_Game.Server.Push(new JSONPG_StoC_RoleSetStringResult { iResult = 2, emType = ENUM_RoleSyncType.ENUM_RoleSyncType_RoleName, strContent = "Bad" });
			Assert.True(Wait(() => dialog.m_inputErrorMsg.gameObject.activeSelf));
			Assert.True(dialog.gameObject.activeSelf);
			Assert.Equal("Lord Nimble", Role.baseRoleData.roleName);

			dialog.m_textInput.Text = "Lord Nimble";
			Assert.True(dialog.m_OKButton.SimulateClick());
			Assert.True(Wait(() => !dialog.gameObject.activeSelf));
			Assert.Single(Sent(222));

			GameFixture.App.roleSystem.UpdateRoleName(oldName);
			GUIHUD.instance.m_PlayerNameText.text = oldName;
		}

		// A guide step shows over the town; tapping its "click here" marks the guide
		// played (also on the server) and goes on to the linked step; the last step hands over to its story dialogue.
		// A played guide does not show again.
		[Fact]
		public void GuideStepsLeadToTheStoryDialogue()
		{
			GUIUserGuide guide = Singleton<GUIUserGuide>.instance;
			Assert.False(guide.UserGuidePlayedCheckByGUID(60));
			guide.PlayByGUID(60);
			Assert.Equal(9001, guide.GetNowGuideID());

			Assert.True(ClickHere(guide).SimulateClick());
			Assert.Equal(9002, guide.GetNowGuideID());
			Assert.True(guide.UserGuidePlayedCheckByGUID(60));
			Assert.True(Role.GetUserGuideFlag(60));
			Assert.True(Wait(() => Sent(232).Any(p => p.Contains("\"iFlagID\":60,\"iValue\":1"))));

			Assert.True(ClickHere(guide).SimulateClick());
			GUIDialogue dialogue = Singleton<GUIDialogue>.instance;
			Assert.True(Wait(() => !guide.gameObject.activeSelf && dialogue.gameObject.activeSelf));
			// Its one line takes taps once the speaker's portrait ("C_Guide") has loaded: Next ends it.
			Assert.True(Wait(() => { dialogue.m_NextBtn.SimulateClick(); return !dialogue.gameObject.activeSelf; }));
			// Shown again, Skip ends it.
			dialogue.ShowDialogue(9101);
			Assert.True(Wait(() => { dialogue.m_SkipBtn.SimulateClick(); return !dialogue.gameObject.activeSelf; }));
			// Its end leads on to the naming guide: the name dialog it opens is closed here.
			NameInput naming = Singleton<NameInput>.instance;
			Assert.True(Wait(() => naming.gameObject.activeSelf));
			naming.Close();

			guide.PlayByGUID(60);
			Assert.Equal(0, guide.GetNowGuideID());
			Assert.False(guide.gameObject.activeSelf);
		}

		// A step that waits on a button (the road button) leads on at its tap to one that waits on the next (the build-road
		// button): the guide's full-screen base, which would take the tap, stays down under it. That tap ends the guide and
		// starts the road tutorial, ended here as its roads end it, and the road editor is left.
		[Fact]
		public void AButtonStepLeadsToTheNextButtonStep()
		{
			GUIUserGuide guide = Singleton<GUIUserGuide>.instance;
			GUIHUD hud = GUIHUD.instance;
			guide.ShowUserGuide(300);
			Assert.True(hud.m_RoadEditModeButton.SimulateClick());
			Assert.Equal(301, guide.GetNowGuideID());
			Assert.False(guide.m_BaseGUI.gameObject.activeSelf);

			Assert.True(hud.m_RCBuildRoadButton.SimulateClick());
			Assert.Equal(0, guide.GetNowGuideID());
			hud.EndRoadTutorial();
			Assert.True(hud.m_RCBuildRoadButton.SimulateClick());
			Assert.True(hud.m_RCCancelButton.SimulateClick());
			Assert.False(GameFixture.App.mapManager.RoadEditMode);
		}

		// The "click here" button of the guide step now showing.
		static tk2dUIItem ClickHere(GUIUserGuide guide)
		{
			return guide.m_UserGuideContent.GetComponentsInChildren<tk2dUIItem>().First(i => i.name == "ClickHere");
		}

		// The GM window runs the commands the client does itself without the server (/showdialogue opens the story
		// dialogue, /GetStr logs the language string, /reloadobjc reloads the tables) and sends any other "/" command to
		// the server (/setlanguage too); text without "/" goes nowhere. "resetall" also clears the local quest marks.
		[Fact]
		public void GMCommandsRunOnTheClientOrGoToTheServer()
		{
			GUIGMCommand gm = Singleton<GUIGMCommand>.instance;
			// As the HUD's GM button (test builds only) and Enter in a battle open it.
			gm.Open();
			GameFixture.Run(0.2);
			var logged = new ConcurrentQueue<string>();
			UnityEngine.LogCallback log = (text, stack, type) => logged.Enqueue(text);
			UnityEngine.Application.logMessageReceived += log;
			try
			{
				gm.m_TextInput.Text = "/addgold 100";
				Assert.True(gm.m_ButtonSend.SimulateClick());
				Assert.Equal("", gm.m_TextInput.Text);
				gm.m_TextInput.Text = "/showdialogue 9101";
				Assert.True(gm.m_ButtonSend.SimulateClick());
				GUIDialogue dialogue = Singleton<GUIDialogue>.instance;
				Assert.True(dialogue.gameObject.activeSelf);
				dialogue.Close();
				gm.m_TextInput.Text = "/GetStr 101";
				Assert.True(gm.m_ButtonSend.SimulateClick());
				Assert.Contains("101: OK", logged);
				gm.m_TextInput.Text = "/reloadobjc";
				Assert.True(gm.m_ButtonSend.SimulateClick());
				Assert.True(Wait(() => logged.Any(l => l.StartsWith("LoadDBF_FromResource Finish"))));
			}
			finally
			{
				UnityEngine.Application.logMessageReceived -= log;
			}
			gm.m_TextInput.Text = "hello";
			Assert.True(gm.m_ButtonSend.SimulateClick());
			SystemData.AddNewQuest(500001);
			gm.m_TextInput.Text = "/resetall";
			Assert.True(gm.m_ButtonSend.SimulateClick());
			Assert.False(SystemData.CheckIfNewQuest(500001));
			gm.m_TextInput.Text = "/setlanguage 2";
			Assert.True(gm.m_ButtonSend.SimulateClick());

			Assert.True(Wait(() => Sent(20).Length == 3));
			GameFixture.Run(0.3);
			Assert.Equal(3, Sent(20).Length);
			Assert.Contains("\"/addgold 100\"", Sent(20)[0]);
			Assert.Contains("\"/resetall\"", Sent(20)[1]);
			Assert.Contains("\"/setlanguage 2\"", Sent(20)[2]);
			Assert.True(gm.m_ButtonClose.SimulateClick());
			Assert.False(gm.gameObject.activeSelf);
		}

		// Language strings by id in the loaded language (a missing id gives an empty string); table rows by GUID
		// with their texts in the loaded language (a missing row is null); the reward helpers the mail, quest and
		// achievement claims use: a box's and a mail's rewards, and the store limit they are checked against.
		[Fact]
		public void DataTablesStringsAndRewardHelpers()
		{
			Assert.Equal(ENUM_LanguageType.ENUM_LanguageType_EN, C_ResourceControl.NowLanguageType);
			Assert.Equal("OK", GameDataDB.StrID(101));
			Assert.Equal(string.Empty, GameDataDB.StrID(999999));
			Assert.Equal("Twice", GameDataDB.TransStringByLanguageType("兩次", "Twice"));
			Assert.Equal("兩次", GameDataDB.TransStringByLanguageType("兩次"));

			S_GiftBox_Tmp box = GameDataDB.GiftBoxDB.GetData(70000);
			Assert.Equal("Day 1 reward", box.Name_CH);
			Assert.Null(GameDataDB.GiftBoxDB.GetData(1));

			S_MailData mail = new S_MailData { giftBoxID = 70000, moneyType = ENUM_MoneyType.ENUM_MoneyType_SP, moneyCount = 50 };
			var rewards = MinoLinUtility.GetRewardItemList(mail);
			Assert.Equal(new[] { ENUM_GiftType.ENUM_GiftType_Gold, ENUM_GiftType.ENUM_GiftType_SP }, rewards.Select(r => r.m_GiftType));
			Assert.Equal(new[] { 100, 50 }, rewards.Select(r => r.m_Amount));

			int gold = Role.baseRoleData.gold;
			int max = Role.baseRoleData.resGoldMax;
			Role.baseRoleData.gold = max - 100;
			Assert.True(MinoLinUtility.CheckRewardLimitEnough(ENUM_GiftType.ENUM_GiftType_Gold, 100, 0));
			Assert.False(MinoLinUtility.CheckRewardLimitEnough(ENUM_GiftType.ENUM_GiftType_Gold, 101, 0));
			Role.baseRoleData.gold = max - 99;
			Assert.Equal(ENUM_GiftType.ENUM_GiftType_Gold, MinoLinUtility.CheckMailRewardLimitEnough(mail));
			Role.baseRoleData.gold = gold;
		}

		// Music by GUID: the sound table names the clip, which loads from its file and plays, looping.
		[Fact]
		public void MusicByGuidPlaysItsClip()
		{
			UnityEngine.AudioSource music = GameFixture.App.GetAudioSource_BackMusic();
			GameFixture.App.PlayBGMusicByGUID(SoundClipGenerator.MUSIC_GUIPVP_PVE_ID);
			Assert.Equal("BGM_10020", music.clip.name);
			Assert.True(music.loop);
			GameFixture.Run(0.2);
			Assert.True(music.isPlaying);
			GameFixture.App.PlayBGMusicByGUID(SoundClipGenerator.MUSIC_MAIN_ID);
			Assert.Equal("BGM_10010", music.clip.name);
			Assert.True(music.isPlaying);
		}

		// Message boxes queue: a second message waits until the first is closed, and OK runs the shown message's
		// callback once. The OK/cancel box runs only the pressed button's handler, and drops its handlers when it closes.
		[Fact]
		public void MessageBoxesQueueAndRunTheirCallbacks()
		{
			GUIMessageBox box = Singleton<GUIMessageBox>.instance;
			int firstOK = 0;
			box.Show("first", "One", ENUM_MessageBoxType.OK, item => firstOK++);
			box.Show("second", "Two", ENUM_MessageBoxType.OK);
			GameFixture.Run(0.1);
			Assert.Equal("first", box.m_MessageText.UnwrappedText);
			Assert.True(box.m_OKButton.SimulateClick());
			Assert.Equal(1, firstOK);
			Assert.True(box.gameObject.activeSelf);
			Assert.Equal("second", box.m_MessageText.UnwrappedText);
			Assert.True(box.m_OKButton.SimulateClick());
			Assert.False(box.gameObject.activeSelf);
			Assert.Equal(1, firstOK);

			GUIOKCancelBox question = Singleton<GUIOKCancelBox>.instance;
			int ok = 0, cancel = 0;
			question.SetOKButtonOnClick(item => ok++);
			question.SetCancelButtonOnClick(item => cancel++);
			question.OpenEX();
			AnswerOKCancel(false);
			Assert.Equal(new[] { 0, 1 }, new[] { ok, cancel });
			question.OpenEX();
			AnswerOKCancel(true);
			Assert.Equal(new[] { 0, 1 }, new[] { ok, cancel });
		}

		// A tap on the screen beside a message box's OK closes it as OK does, running its callback once. A message bar
		// closed by a tap leaves the next one in its queue its own full time.
		[Fact]
		public void TapsOnTheScreenCloseMessageBoxesAndBars()
		{
			GUIMessageBox box = Singleton<GUIMessageBox>.instance;
			int ok = 0;
			box.Show("first", "One", ENUM_MessageBoxType.OK, item => ok++);
			Assert.True(Wait(() => box.m_InputItemCollider.enabled));
			Assert.True(box.m_InputItemCollider.SimulateClick());
			Assert.Equal(1, ok);
			Assert.False(box.gameObject.activeSelf);

			GUIMessageBar bar = Singleton<GUIMessageBar>.instance;
			bar.Show("first", 2.0f);
			bar.Show("second", 2.0f);
			Assert.True(Wait(() => bar.m_InputItemCollider.enabled));
			GameFixture.Run(0.5);
			Assert.True(bar.m_InputItemCollider.SimulateClick());
			Assert.Equal("second", bar.m_MessageOnlyText.UnwrappedText);
			GameFixture.Run(1.8);   // past the first's 2 s
			Assert.True(bar.gameObject.activeSelf, "the first message's timer closed the second");
			Assert.True(Wait(() => !bar.gameObject.activeSelf, 2));
		}

		// A message box closed from outside its buttons (CloseDlg, which a pop-up's timer runs) runs its callback once.
		[Fact]
		public void MessageBoxClosedFromOutsideRunsItsCallbackOnce()
		{
			GUIMessageBox box = Singleton<GUIMessageBox>.instance;
			int ok = 0;
			box.Show("first", "One", ENUM_MessageBoxType.OK, item => ok++);
			GameFixture.Run(0.1);
			box.CloseDlg();
			Assert.Equal(1, ok);
			Assert.False(box.gameObject.activeSelf);
		}

		// The server's message box (40) opens with its strings and closes the wait panel; CloseWaitPanel (42) closes it too.
		[Fact]
		public void ServerMessageBoxAndCloseWaitPanel()
		{
			GUIWaitServerResponse wait = Singleton<GUIWaitServerResponse>.instance;
			GUIMessageBox box = Singleton<GUIMessageBox>.instance;
			wait.Show();
			m_Game.Server.Push(new JSONPG_StoC_SimpleMsgBox { PKID = 40, iMsgID = 7107, iCaption = 7101 });
			Assert.True(Wait(() => box.gameObject.activeSelf));
			Assert.Equal(GameDataDB.StrID(7107), box.m_MessageText.UnwrappedText);
			Assert.True(Wait(() => !wait.gameObject.activeSelf));
			CloseMessageBox();

			wait.Show();
			m_Game.Server.Push(new JSONPG_SimplePacketData { PKID = 42 });
			Assert.True(Wait(() => !wait.gameObject.activeSelf));
		}

		// The ticker holds ten messages and holds gacha news back 8 s: an eleventh gacha news while ten wait takes the
		// oldest one's place and shows first, and the ticker moves on only after its 5 s.
		[Fact]
		public void TickerTakesAnEleventhWaitingGachaNewsAndMovesOnEveryFiveSeconds()
		{
			BroadcastMessage ticker = GameFixture.App.m_BroadcastMessage;
			for (int i = 1; i <= 11; i++)
			{
				ticker.AddMessage("news " + i, ENUM_FixSystemMsgType.ENUM_FixSysMsg_Gacha);
				GameFixture.Run(0.2);
			}
			Assert.True(Wait(() => ticker.m_MessageText1.text == "news 11" || ticker.m_MessageText2.text == "news 11", 20));
			string[] shown = { ticker.m_MessageText1.text, ticker.m_MessageText2.text };
			GameFixture.Run(3);
			Assert.Equal(shown, new[] { ticker.m_MessageText1.text, ticker.m_MessageText2.text });
		}
	}

	// The GM window's /playOpenningBattle plays the opening battle on the client, nothing sent; its skip button ends
	// it, which logs out into the login, and the game logs in and enters the town again.
	[Collection("Restart")]
	public class GMOpeningBattleTests
	{
		readonly ConcurrentQueue<string> m_Packets = new ConcurrentQueue<string>();

		public GMOpeningBattleTests(GameFixture game)
		{
			game.Server.Log = line => m_Packets.Enqueue(line);
		}

		[Fact]
		public void PlaysTheOpeningBattleFromTheGMWindowAndRestarts()
		{
			Project2App before = GameFixture.App;
			GUIGMCommand gm = Singleton<GUIGMCommand>.instance;
			gm.Open();
			GameFixture.Run(0.2);
			gm.m_TextInput.Text = "/playOpenningBattle";
			Assert.True(gm.m_ButtonSend.SimulateClick());
			gm.Close();
			Assert.True(GameFixture.RunUntil(() => before.GetCurrentGameState() is FightState && GUIHUDFight.instance != null
				&& GUIHUDFight.instance.m_SkipOpenningBattleButton.gameObject.activeInHierarchy, 10));
			Assert.True(before.combatManager.IsReplayMode);
			Assert.Equal(ENUM_CombatState.ENUM_CombatState_OpenningBattle, before.combatManager.GetCombatData().state);
			Assert.DoesNotContain(m_Packets, l => l.StartsWith("game <- ") && !l.Contains("\"PKID\":32,") && !l.Contains("\"PKID\":32}"));

			GameFixture.Tap(GUIHUDFight.instance.m_SkipOpenningBattleButton);
			Assert.True(GameFixture.RunUntil(() => GameFixture.App != before && GameFixture.App != null && GameFixture.App.GetCurrentGameState() is MainState, 60), "the town was not entered again");
		}
	}
}
