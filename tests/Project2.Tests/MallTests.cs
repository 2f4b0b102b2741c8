using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;
using static Project2.Tests.GameFixture;

namespace Project2.Tests
{
	// The item mall and the rewards: goods, protection, gems, the daily login reward, serial codes, the ad box.
	[Collection("Game")]
	public class MallTests
	{
		const int SCROLL = 10001;      // goods for 1000 gold, at most 3 bought, at most 5 held
		const int GEM_CHEST = 10002;   // goods for 50 gems
		const int WORKER = 1000;       // goods: the first worker, citizen space and barrack star expansions
		const int CITIZEN_SPACE = 1100;
		const int BARRACK_STAR = 1200;
		const int SHIELD = 2000;       // combat protection for 100 gems
		const int GEM_PACK = 1;        // gems for money (in-app purchase), at most 5 bought

		readonly GameFixture m_Game;
		readonly List<string> m_Sent = new List<string>();

		public MallTests(GameFixture game)
		{
			m_Game = game;
			m_Game.Server.Log = line => { if (line.StartsWith("game <- ")) lock (m_Sent) m_Sent.Add(line.Substring(8)); };
		}

		static Project2App App { get { return GameFixture.App; } }
		static C_RoleDataEx Role { get { return App.roleSystem.GetRoleData(); } }
		static GUIMessageBox Box { get { return Singleton<GUIMessageBox>.instance; } }
		static GUIOKCancelBox Ask { get { return Singleton<GUIOKCancelBox>.instance; } }

		// The mall button opens the goods; a picked item is bought after the player confirms the price.
		[Fact]
		public void BuysGoodsInTheMall()
		{
			Role.itemMallBuyHistory.RemoveAll(h => h.itemDBFID == SCROLL);
			GUIItemMall mall = OpenMall();
			try
			{
				Assert.Equal((int)ENUM_ItemMallSellType.Goods, mall.m_TagToggleButtonGroup.SelectedIndex);
				Assert.Equal(new[] { WORKER, CITIZEN_SPACE, BARRACK_STAR, SCROLL, GEM_CHEST }, Goods(mall).Select(g => g.m_GUID).OrderBy(g => g));

				Tap(Goods(mall).Single(g => g.m_GUID == SCROLL).m_Base);
				Tap(mall.m_GoodsBuyButton);
				Assert.Equal(string.Format(GameDataDB.StrID(1409), 1000, MinoLinUtility.GetMoneyStringByType(ENUM_MoneyType.ENUM_MoneyType_Gold), "Speed scroll"), Ask.m_MessageText.UnwrappedText);
				Tap(Ask.m_OKButton);

				Assert.Contains("{\"iItemDBFID\":10001,\"iCount\":1,\"iValue1\":0,\"iValue2\":0,\"iValue3\":0,\"iValue4\":0,\"PKID\":420}", Sent());
				Assert.Equal(1, BuyCount(SCROLL));
			}
			finally
			{
				CloseMall(mall);
			}
		}

		// Short gold is bought with gems first (then the goods), without the gems the mall's gem page is offered;
		// a held-up-to-the-limit item is refused, and an item bought up to its limit leaves the list.
		[Fact]
		public void GoodsCostGoldOrGemsAndHaveLimits()
		{
			Role.itemMallBuyHistory.RemoveAll(h => h.itemDBFID == SCROLL);
			GUIItemMall mall = OpenMall();
			try
			{
				// 700 gold short: 7 gems.
				Role.baseRoleData.gold = 300;
				SetGems(6);
				Tap(Goods(mall).Single(g => g.m_GUID == SCROLL).m_Base);
				Tap(mall.m_GoodsBuyButton);
				GUIItemMallConfirmBox confirm = Singleton<GUIItemMallConfirmBox>.instance;
				Assert.Equal(7, confirm.m_Price);
				Tap(confirm.m_OKButton);
				Assert.Equal(GameDataDB.StrID(144), Ask.m_TitleText.text);
				Tap(Ask.m_OKButton);
				Assert.Equal((int)ENUM_ItemMallSellType.IAP, mall.m_TagToggleButtonGroup.SelectedIndex);
				Assert.DoesNotContain(Sent(), s => s.Contains("\"PKID\":420"));

				Tap(mall.m_TagToggleButtonGroup.ToggleBtns[(int)ENUM_ItemMallSellType.Goods].uiItem);
				SetGems(7);
				Tap(Goods(mall).Single(g => g.m_GUID == SCROLL).m_Base);
				Tap(mall.m_GoodsBuyButton);
				Tap(confirm.m_OKButton, 0.6);
				Assert.Equal(new[]
				{
					"{\"iItemDBFID\":2400,\"iCount\":1,\"iValue1\":10001,\"iValue2\":700,\"iValue3\":" + (int)ENUM_ItemMallUseType.ItemMallBuyGoldGoods + ",\"iValue4\":-1,\"PKID\":420}",
					"{\"iItemDBFID\":10001,\"iCount\":1,\"iValue1\":0,\"iValue2\":0,\"iValue3\":0,\"iValue4\":0,\"PKID\":420}",
				}, Sent().Where(s => s.Contains("\"PKID\":420")));

				// Five held: no more.
				Role.baseRoleData.gold = 5000;
				Role.itemData[90] = new S_ItemData { itemDBFID = SCROLL, count = 5 };
				lock (m_Sent) m_Sent.Clear();
				Tap(mall.m_GoodsBuyButton);
				Assert.Equal(GameDataDB.StrID(1407), Box.m_MessageText.UnwrappedText);
				CloseBox();
				Assert.DoesNotContain(Sent(), s => !s.Contains("\"PKID\":32,"));   // nothing but the watchdog's ping (its timer may fire meanwhile)
				Role.itemData.Remove(90);

				// Bought three times: gone from the list.
				Role.itemMallBuyHistory.RemoveAll(h => h.itemDBFID == SCROLL);
				Role.itemMallBuyHistory.Add(new S_ItemMallBuyHistory { itemDBFID = SCROLL, count = 3 });
				CloseMall(mall);
				mall = OpenMall();
				Assert.DoesNotContain(Goods(mall), g => g.m_GUID == SCROLL && g.m_Base.gameObject.activeSelf);
			}
			finally
			{
				Role.itemData.Remove(90);
				Role.itemMallBuyHistory.RemoveAll(h => h.itemDBFID == SCROLL);
				CloseMall(mall);
			}
		}

		// Protection is bought with gems only while none is running; without the gems the gem page is offered.
		[Fact]
		public void ProtectionNeedsNoneRunningAndTheGems()
		{
			GUIItemMall mall = OpenMall();
			try
			{
				Tap(mall.m_TagToggleButtonGroup.ToggleBtns[(int)ENUM_ItemMallSellType.Protect].uiItem);
				Assert.Equal(SHIELD, mall.m_ProtectDynamicListController.m_NowClickGUID);

				Role.baseRoleData.protectCD = DateTime.UtcNow.AddHours(1);
				Tap(mall.m_ProtectBuyButton);
				Assert.Equal(GameDataDB.StrID(1418), Box.m_MessageText.UnwrappedText);
				CloseBox();

				Role.baseRoleData.protectCD = DateTime.UtcNow.AddHours(-1);
				SetGems(99);
				Tap(mall.m_ProtectBuyButton);
				Assert.Equal(GameDataDB.StrID(144), Ask.m_TitleText.text);
				Tap(Ask.m_CancelButton);
				Assert.DoesNotContain(Sent(), s => s.Contains("\"PKID\":420"));

				SetGems(100);
				Tap(mall.m_ProtectBuyButton);
				Tap(Ask.m_OKButton);
				Assert.Contains("{\"iItemDBFID\":2000,\"iCount\":1,\"iValue1\":0,\"iValue2\":0,\"iValue3\":0,\"iValue4\":0,\"PKID\":420}", Sent());
			}
			finally
			{
				CloseMall(mall);
			}
		}

		// The gem button opens the mall's gem page with the store's gem products; Buy goes to the store, which
		// refuses (billing answers unpaid) on a later frame: the wait panel closes, the failure is shown, no order stays pending.
		[Fact]
		public void BuyingGemsGoesToTheStoreWhichRefuses()
		{
			CloseBox();
			GUIItemMall mall = Singleton<GUIItemMall>.instance;
			GUIWaitServerResponse wait = Singleton<GUIWaitServerResponse>.instance;
			try
			{
				Tap(GUIHUD.instance.m_PropertyContent.GetComponent<GUIPropertyContent>().m_DiamondAddBtn);
				Assert.True(mall.gameObject.activeSelf);
				Assert.Equal((int)ENUM_ItemMallSellType.IAP, mall.m_TagToggleButtonGroup.SelectedIndex);
				List<cUI_ItemMallIAPSlot> gems = (List<cUI_ItemMallIAPSlot>)GetField(mall, "m_IAPListItems");
				Assert.Contains(gems, g => g.m_GUID == GEM_PACK);
				Assert.All(gems, g => Assert.Equal(ENUM_ItemMallServiceType.ENUM_IMService_PaymentItemmallPoint, GameDataDB.ItemMallDB.GetData(g.m_GUID).ServiceType));

				Tap(gems.Single(g => g.m_GUID == GEM_PACK).m_Base);
				Assert.True(mall.m_IAPBuyButton.SimulateClick());
				Assert.True(wait.gameObject.activeSelf);
				Assert.True(App.itemmallSystem.CheckIfMakingOrder());

				GameFixture.Run(0.5);
				Assert.False(wait.gameObject.activeSelf);
				Assert.Equal(GameDataDB.StrID(1449), Box.m_MessageText.UnwrappedText);
				Assert.False(App.itemmallSystem.CheckIfMakingOrder());
				CloseBox();
			}
			finally
			{
				CloseMall(mall);
			}
		}

		// The server's purchase result counts a limited gem pack, or shows why it failed.
		[Fact]
		public void ServerPurchaseResultCountsThePackOrShowsTheError()
		{
			CloseBox();
			try
			{
				Role.itemMallBuyHistory.RemoveAll(h => h.itemDBFID == GEM_PACK);
				Push(new JSONPG_StoC_IAPBuyResult { emResult = ENUM_IAPBuyResult.ENUM_IAPBuyRs_Success, iTmpID = GEM_PACK });
				Assert.Equal(1, BuyCount(GEM_PACK));

				Push(new JSONPG_StoC_IAPBuyResult { emResult = (ENUM_IAPBuyResult)5, iTmpID = GEM_PACK });
				Assert.Equal(GameDataDB.StrID(7189) + string.Format(GameDataDB.StrID(7106), 5), Box.m_MessageText.UnwrappedText);
				Assert.Equal(1, BuyCount(GEM_PACK));
				CloseBox();
			}
			finally
			{
				Role.itemMallBuyHistory.RemoveAll(h => h.itemDBFID == GEM_PACK);
			}
		}

		// The login reward button opens the week's rewards; today's is claimed and marked as got.
		[Fact]
		public void ClaimsTheDailyLoginReward()
		{
			GUILoginReward reward = OpenLoginReward();
			try
			{
				int today = Role.loginBonusData.progress;
				Tap(RewardItem(reward, today));
				Assert.Contains("{\"iProgress\":" + today + ",\"PKID\":600}", Sent());
				Assert.Equal(1, Role.loginBonusData.state[today - 1]);
				Assert.True(RewardItem(reward, today).GetComponent<cUI_DailyRewardItem>().m_GotIcon.gameObject.activeSelf);
				Assert.False(RewardItem(reward, today).enabled);
			}
			finally
			{
				CloseLoginReward(reward);
			}
		}

		// At the gold cap the player is asked first; only today's reward takes a tap, once; a refusal is shown.
		[Fact]
		public void LoginRewardOnceAskingAtTheCap()
		{
			GUILoginReward reward = OpenLoginReward();
			try
			{
				int today = Role.loginBonusData.progress;
				Role.baseRoleData.gold = Role.baseRoleData.resGoldMax;
				Tap(RewardItem(reward, today));
				Assert.Equal(GameDataDB.StrID(7015), Ask.m_TitleText.text);
				Assert.DoesNotContain(Sent(), s => s.Contains("\"PKID\":600"));
				Tap(Ask.m_OKButton);
				Assert.Contains("{\"iProgress\":" + today + ",\"PKID\":600}", Sent());

				// Got, and the next day not yet: neither takes a tap.
				Assert.False(RewardItem(reward, today).SimulateClick());
				Assert.False(RewardItem(reward, today + 1).SimulateClick());
				Assert.Single(Sent(), s => s.Contains("\"PKID\":600"));

				Push(new JSONPG_StoC_GetLoginBonusResult { emResult = ENUM_GetLoginBonusResult.ENUM_GetLoginBonusRs_ProgressError, iProgress = today });
				Assert.Equal(GameDataDB.StrID(7179), Box.m_MessageText.UnwrappedText);
				CloseBox();
			}
			finally
			{
				Role.baseRoleData.gold = 5000;
				CloseLoginReward(reward);
			}
		}

		// The redeem button opens the code input; a typed code is sent and the server's refusal (no such code) is shown.
		[Fact]
		public void SendsASerialCodeAndShowsTheRefusal()
		{
			GUILoginReward reward = OpenLoginReward();
			RedeemInput redeem = Singleton<RedeemInput>.instance;
			SetField(redeem, "m_CDTime", DateTime.MinValue);
			try
			{
				Tap(reward.m_RedeemButton, 0.5);
				Assert.True(redeem.gameObject.activeSelf);
				Type(redeem.m_textInput, "GIFT2024");
				Tap(redeem.m_OKButton, 0.5);
				Assert.True(RunUntil(() => Box.gameObject.activeSelf, 5), "the server's answer did not show");
				Assert.Contains("{\"strSerial\":\"GIFT2024\",\"PKID\":802}", Sent());
				Assert.Equal(GameDataDB.StrID(7185), Box.m_MessageText.UnwrappedText);
				Assert.False(Singleton<GUIWaitServerResponse>.instance.gameObject.activeSelf);
				CloseBox();
				Assert.True(redeem.gameObject.activeSelf);
			}
			finally
			{
				if (redeem.gameObject.activeSelf)
					Tap(redeem.m_CloseButton, 0.5);
				CloseLoginReward(reward);
			}
		}

		// Only letters and digits are sent; a redeemed code (the server's success) opens the mail list; a second
		// code waits 10 s.
		[Fact]
		public void SerialCodeChecksInputRedeemsAndWaits()
		{
			GUILoginReward reward = OpenLoginReward();
			RedeemInput redeem = Singleton<RedeemInput>.instance;
			SetField(redeem, "m_CDTime", DateTime.MinValue);
			try
			{
				Tap(reward.m_RedeemButton, 0.5);
				Type(redeem.m_textInput, "GIFT-2024");
				Tap(redeem.m_OKButton);
				Assert.True(redeem.m_inputErrorMsg.gameObject.activeSelf);
				Assert.DoesNotContain(Sent(), s => s.Contains("\"PKID\":802"));

				// Sent (the stand-in holds no codes and refuses it), then redeemed: the mail list opens; back in the
				// input at once, the next code waits.
				Type(redeem.m_textInput, "GIFT2024");
				Tap(redeem.m_OKButton, 0);
				Assert.True(RunUntil(() => Box.gameObject.activeSelf, 5), "the server's refusal did not show");
				CloseBox();
				Push(new JSONPG_StoC_GetSerialRewardResult { emResult = ENUM_GetSerialRewardResult.ENUM_GetSerialRewardRs_Success });
				Assert.True(RunUntil(() => !redeem.gameObject.activeSelf && Singleton<GUIMessage>.instance.gameObject.activeSelf, 5), "the mail list did not open");
				CloseMessages();
				OpenLoginReward();
				Tap(reward.m_RedeemButton, 0.5);
				Type(redeem.m_textInput, "GIFT2025");
				Tap(redeem.m_OKButton);
				Assert.Equal(GameDataDB.StrID(3565), Box.m_MessageText.UnwrappedText);
				CloseBox();
				Assert.Single(Sent(), s => s.Contains("\"PKID\":802"));
			}
			finally
			{
				if (redeem.gameObject.activeSelf)
					Tap(redeem.m_CloseButton, 0.5);
				CloseMessages();
				CloseLoginReward(reward);
			}
		}

		// The ad button shows the running ads (the ad table's two); OK on the first goes to the advertised mall
		// item, on the second to its page; "don't show again" keeps each away.
		[Fact]
		public void AdBoxLeadsToTheMallItemAndCanBeHidden()
		{
			CloseBox();
			App.m_GameDataManager.m_GameSystemData.AdNotShow.Remove(1);
			App.m_GameDataManager.m_GameSystemData.AdNotShow.Remove(2);
			GUIAdBox ad = Singleton<GUIAdBox>.instance;
			GUIItemMall mall = Singleton<GUIItemMall>.instance;
			var opened = new List<string>();
			UnityEngine.LogCallback log = (text, stack, type) => { if (text.StartsWith("OpenURL: ")) opened.Add(text.Substring(9)); };
			UnityEngine.Application.logMessageReceived += log;
			try
			{
				// The HUD shows its ad button when its menus come up.
				GUIHUD.instance.UpdateAdsButton();
				Tap(GUIHUD.instance.m_AdsButton);
				Assert.True(ad.gameObject.activeSelf);
				Assert.Equal("1 / 2", ad.m_PageText.text);

				Tap(ad.m_OKButton);
				Assert.True(mall.gameObject.activeSelf);
				Assert.Equal((int)ENUM_ItemMallSellType.Goods, mall.m_TagToggleButtonGroup.SelectedIndex);
				Assert.Equal(GEM_CHEST, (int)GetField(mall, "m_GoodsNowClickDataGUID"));
				CloseMall(mall);

				Assert.True(ad.m_NotShowCheckBox.gameObject.activeSelf);
				ad.m_NotShowCheckBox.IsOn = true;
				Tap(ad.m_CloseButton, 0.5);
				Assert.Equal("2 / 2", ad.m_PageText.text);
				Tap(ad.m_OKButton);
				Assert.Equal(new[] { GameDataDB.AdDB.GetData(2).Link }, opened.ToArray());
				ad.m_NotShowCheckBox.IsOn = true;
				Tap(ad.m_CloseButton, 0.5);
				Assert.False(ad.gameObject.activeSelf);
				Assert.Contains(1, App.m_GameDataManager.m_GameSystemData.AdNotShow);
				Assert.Contains(2, App.m_GameDataManager.m_GameSystemData.AdNotShow);
				Assert.Empty(MinoLinUtility.GetAdDataToShow());
			}
			finally
			{
				UnityEngine.Application.logMessageReceived -= log;
				foreach (int guid in new[] { 1, 2 })
					if (!App.m_GameDataManager.m_GameSystemData.AdNotShow.Contains(guid))
						App.m_GameDataManager.m_GameSystemData.AddAdNotShow(guid);
				if (ad.gameObject.activeSelf)
					Tap(ad.m_CloseButton, 0.5);
				CloseMall(mall);
			}
		}

		// The slot-machine bonus: nothing opens GUISlotReward and JsonSlot_SlotBonus is never registered, so there
		// is no way in to test.

		#region set-up
		GUIItemMall OpenMall()
		{
			CloseBox();
			Role.baseRoleData.gold = 5000;
			SetGems(500);
			GUIItemMall mall = Singleton<GUIItemMall>.instance;
			Tap(GUIHUD.instance.m_ItemMallButton, 0.4);
			Tap(mall.m_TagToggleButtonGroup.ToggleBtns[(int)ENUM_ItemMallSellType.Goods].uiItem);
			return mall;
		}

		void CloseMall(GUIItemMall mall)
		{
			CloseBox();
			if (GUIOKCancelBox.m_IsAwake && Ask.gameObject.activeSelf)
				Tap(Ask.m_CancelButton);
			if (GUIItemMallConfirmBox.m_IsAwake && Singleton<GUIItemMallConfirmBox>.instance.gameObject.activeSelf)
				Tap(Singleton<GUIItemMallConfirmBox>.instance.m_CancelButton);
			if (mall.gameObject.activeSelf)
			{
				mall.CloseEX();
				GameFixture.RunUntil(() => !mall.gameObject.activeSelf, 2);
			}
			Role.baseRoleData.gold = 5000;
			SetGems(500);
		}

		// The reward menu as its HUD button opens it, with today's reward not yet claimed.
		GUILoginReward OpenLoginReward()
		{
			CloseBox();
			GUILoginReward reward = Singleton<GUILoginReward>.instance;
			if (reward.gameObject.activeSelf)
				CloseLoginReward(reward);
			S_LoginBonusData bonus = Role.loginBonusData;
			bonus.state[bonus.progress - 1] = 0;
			Tap(GUIHUD.instance.m_LoginRewardButton, 0.4);
			Assert.True(reward.gameObject.activeSelf);
			return reward;
		}

		void CloseLoginReward(GUILoginReward reward)
		{
			CloseBox();
			if (GUIOKCancelBox.m_IsAwake && Ask.gameObject.activeSelf)
				Tap(Ask.m_CancelButton);
			if (reward.gameObject.activeSelf)
				Tap(reward.m_closeButton, 0.5);
		}

		static void CloseMessages()
		{
			if (GUIMessage.m_IsAwake && Singleton<GUIMessage>.instance.gameObject.activeSelf)
			{
				Singleton<GUIMessage>.instance.CloseEX();
				GameFixture.RunUntil(() => !Singleton<GUIMessage>.instance.gameObject.activeSelf, 2);
			}
		}

		// Today's reward (day 1..6) in the menu.
		static tk2dUIItem RewardItem(GUILoginReward reward, int day)
		{
			return ((List<tk2dUIItem>)GetField(reward, "m_rewardItems"))[day - 1];
		}

		static List<cUI_ItemMallGoodsSlot> Goods(GUIItemMall mall)
		{
			return (List<cUI_ItemMallGoodsSlot>)GetField(mall, "m_GoodsListItems");
		}

		static int BuyCount(int itemMallID)
		{
			return Role.itemMallBuyHistory.Where(h => h.itemDBFID == itemMallID).Sum(h => h.count);
		}

		static void SetGems(int gems)
		{
			Role.baseRoleData.itemMallPointP = gems;
			Role.baseRoleData.itemMallPointG = 0;
		}
		#endregion

		#region helpers
		List<string> Sent()
		{
			lock (m_Sent) return new List<string>(m_Sent);
		}

		static void CloseBox()
		{
			for (int i = 0; i < 5 && Box.gameObject.activeSelf; i++)
			{
				Box.m_OKButton.SimulateClick();
				GameFixture.Run(0.1);
			}
		}

		static object GetField(object target, string name)
		{
			return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}

		static void SetField(object target, string name, object value)
		{
			target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
		}
		#endregion
	}
}
