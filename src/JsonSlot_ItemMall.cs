/*
 * Defines the JSON packets for item mall traffic and a handler that registers listeners for five
 * server-to-client packets and offers two static senders. Server packets update the role's
 * purchase history list, spawn and record summoned citizens after a successful gacha, and refresh
 * whichever shop, summon, temple, PVP, build or barrack screens are open after a purchase. Any
 * failure shows a message box that carries the numeric result code. ItemMallBuy validates locally,
 * sends the request, opens the wait overlay and marks a pending point transfer. The buy-result and
 * IAP-result handlers close that overlay, and the buy-result handler logs the transfer after
 * applying the use data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameFramework;

// 服務器=>客戶端
public class JSONPG_StoC_ItemMallBuyHistory
{
    /// <summary>
    /// Key used to match history entries: the history handler adds a new entry only when no entry
    /// with this ID exists yet.
    /// </summary>
    public int iItemDBFID;
    public int iCount;
    /// <summary>
    /// Set by the field initializer, so every instance of this packet carries the same fixed
    /// number.
    /// </summary>
    public int PKID = 400;
}
public class JSONPG_StoC_DelItemMallBuyHistory
{
    /// <summary>
    /// A value of -1 clears the whole history list; any other value removes only the entry with
    /// that ID.
    /// </summary>
    public int iItemDBFID;
    public int PKID = 401;
}
public class JSONPG_StoC_GachaResult
{
    /// <summary>
    /// Only ENUM_GachaRs_Success changes game state; any other value is shown to the player as its
    /// integer code.
    /// </summary>
    public ENUM_GachaResult emResult;
    public ENUM_GachaType emType;
    public int iGachaLv;
    /// <summary>
    /// For citizen gacha types this is the citizen ID passed to both CreateCitizen and
    /// AddNewSummonCitizen; for the gift box type it is only forwarded to the summon screen.
    /// </summary>
    public int iArgument;
    public int PKID = 402;
}
public class JSONPG_StoC_IAPBuyResult
{
    public ENUM_IAPBuyResult emResult;
    /// <summary>
    /// Item mall template ID, used both to increase the buy count and to look up the gift box whose
    /// contents pop up on the HUD.
    /// </summary>
    public int iTmpID;
    public int PKID = 403;
}

// 客戶端=>服務器
public class JSONPG_CtoS_QueryItemMallPoint
{
    public int PKID = 410;
}
public class JSONPG_CtoS_ItemMallBuy
{
    public int iItemDBFID;
    public int iCount;
    /// <summary>
    /// Echoed back in the buy result, where item 2107 treats iValue1 as the building ID passed to
    /// FindBuilding.
    /// </summary>
    public int iValue1;
    public int iValue2;
    public int iValue3;     // ENUM_ItemMallUseType;
    public int iValue4;
    public int PKID = 420;
}

// 服務器=>客戶端
public class JSONPG_StoC_ItemMallBuyResult
{
    public ENUM_ItemMallBuyResult emResult;
    public int iItemDBFID;
    public int iCount;
    /// <summary>
    /// All four values come back from the request and are passed unchanged to ProcessUseData, with
    /// iValue3 cast back to ENUM_ItemMallUseType.
    /// </summary>
    public int iValue1;
    public int iValue2;
    public int iValue3;     // ENUM_ItemMallUseType;
    public int iValue4;
    public int PKID = 421;
}

/// <summary>
/// Handler object built around the game application; its listeners are wired up in
/// initServerHandler.
/// </summary>
public class JsonSlot_ItemMall : BaseHandler
{
    public JsonSlot_ItemMall(NetGameApplication gameApplication)
        : base(gameApplication)
    {

    }

    /// <summary>
    /// Each registration pairs a PacketID with the type the payload is deserialized into and with
    /// the method that receives it as an object to be cast back.
    /// </summary>
    protected override void initServerHandler()
    {
        registerServerListener(PacketID.ENUM_JSONPG_StoC_ItemMallBuyHistory, typeof(JSONPG_StoC_ItemMallBuyHistory), _JSONPG_StoC_ItemMallBuyHistory);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_DelItemMallBuyHistory, typeof(JSONPG_StoC_DelItemMallBuyHistory), _JSONPG_StoC_DelItemMallBuyHistory);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_GachaResult, typeof(JSONPG_StoC_GachaResult), _JSONPG_StoC_GachaResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_IAPBuyResult, typeof(JSONPG_StoC_IAPBuyResult), _JSONPG_StoC_IAPBuyResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_ItemMallBuyResult, typeof(JSONPG_StoC_ItemMallBuyResult), _JSONPG_StoC_ItemMallBuyResult);
    }

    // 服務器=>客戶端
    void _JSONPG_StoC_ItemMallBuyHistory(object data)
    {
        var pg = data as JSONPG_StoC_ItemMallBuyHistory;

        var serData = new S_ItemMallBuyHistory();
        serData.itemDBFID = pg.iItemDBFID;
        serData.count = pg.iCount;
        // The history list lives on the role data, so every change made here is seen by any code
        // that reads itemMallBuyHistory.
        var data2 = Project2App.instance.roleSystem.GetRoleData().itemMallBuyHistory;
        var found = data2.Find(x => x.itemDBFID.Equals(serData.itemDBFID));
        // A duplicate ID is not merged: if entry 305 with count 2 already exists and a packet for
        // 305 with count 3 arrives, the list keeps count 2 and only an editor log is written.
        if (found == null)
            data2.Add(serData);
        else
            Mit2DUtility.DebugErrorLogForUnityEditor("_JSONPG_StoC_ItemMallBuyHistory 資料已存在,DBFID:" + serData.itemDBFID);
    }
    void _JSONPG_StoC_DelItemMallBuyHistory(object data)
    {
        var pg = data as JSONPG_StoC_DelItemMallBuyHistory;

        var data2 = Project2App.instance.roleSystem.GetRoleData().itemMallBuyHistory;

        if (pg.iItemDBFID == -1)
        {
            data2.Clear();
        }
        else
        {
            // Find returns the first entry with the ID, so only that one entry is removed; an
            // unknown ID leaves the list unchanged.
            var found = data2.Find(x => x.itemDBFID.Equals(pg.iItemDBFID));
            if (found != null)
                data2.Remove(found);
        }
    }
    void _JSONPG_StoC_GachaResult(object data)
    {
        var pg = data as JSONPG_StoC_GachaResult;

        if (pg.emResult == ENUM_GachaResult.ENUM_GachaRs_Success)
        {
            // 公民(註：只有召喚指令給亡魂)
            if (pg.emType == ENUM_GachaType.ENUM_GachaType_Citizen ||
                pg.emType == ENUM_GachaType.ENUM_GachaType_Citizen_GM ||
                pg.emType == ENUM_GachaType.ENUM_GachaType_Citizen_GiftBox)
            {
                // When AgentManager is null, no citizen is spawned in the world, but the citizen
                // is still recorded through AddNewSummonCitizen below.
                if (Project2App.instance.mapManager.AgentManager != null)
                    Project2App.instance.mapManager.AgentManager.CreateCitizen(pg.iArgument);

                Project2App.instance.m_GameDataManager.m_GameSystemData.AddNewSummonCitizen(pg.iArgument);

                // The result is queued only when GUISummon is awake and its GameObject is active
                // in the hierarchy; otherwise this UI update is skipped.
                if(Singleton<GUISummon>.m_IsAwake && Singleton<GUISummon>.instance.gameObject.activeInHierarchy)
                    Singleton<GUISummon>.instance.AddSummonResultData(pg.emType, pg.iArgument, pg.iGachaLv);
            }
            else if (pg.emType == ENUM_GachaType.ENUM_GachaType_GiftBox)
            {
                // The plain gift box type only feeds the summon screen; unlike the citizen types
                // it creates and records nothing.
                if (Singleton<GUISummon>.m_IsAwake && Singleton<GUISummon>.instance.gameObject.activeInHierarchy)
                    Singleton<GUISummon>.instance.AddSummonResultData(pg.emType, pg.iArgument, pg.iGachaLv);
            }
        }
        else
        {
            // The message joins a base string with a template that is filled with the result
            // enum's integer value.
            string log = GameDataDB.StrID(7178) + string.Format(GameDataDB.StrID(7106), (int)pg.emResult);
            Singleton<GUIMessageBox>.instance.Show(log, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
        }
    }
    void _JSONPG_StoC_IAPBuyResult(object data)
    {
        var pg = data as JSONPG_StoC_IAPBuyResult;

        // The overlay is closed before branching, so both the success path and the failure path
        // dismiss it.
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        if (pg.emResult != ENUM_IAPBuyResult.ENUM_IAPBuyRs_Success)
        {
            string error = GameDataDB.StrID(7189) + string.Format(GameDataDB.StrID(7106), (int)pg.emResult);
            Singleton<GUIMessageBox>.instance.Show(error, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
        }
        else
        {
            // The count is raised before the shop refresh below, so the refreshed slots read the
            // new purchase count.
            Mit2DUtility.AddItemMallBuyCount(pg.iTmpID);

            if (Singleton<GUIItemMall>.m_IsAwake && Singleton<GUIItemMall>.instance.gameObject.activeInHierarchy)
            {
                Project2App.PlaySoundEffectOneShotByGUID(20201);
                Singleton<GUIItemMall>.instance.RefreshSlotAll();
                Singleton<GUIItemMall>.instance.RefreshDescText();
                Singleton<GUIItemMall>.instance.OnScaleButtonCompleteRefreshData();
            }

            // 取得獲得物品資料
            S_ItemMall_Tmp itemMallTmp = GameDataDB.ItemMallDB.GetData(pg.iTmpID);

            // By this point the buy count and the shop UI are already updated; a missing template
            // only skips the reward pop messages.
            if (itemMallTmp == null)
            {
                Debug.LogError("_JSONPG_StoC_IAPBuyResult 取不到 S_ItemMall_Tmp");
                return;
            }

            // 取得禮物箱內容
            S_GiftBox_Tmp giftBoxTmp = GameDataDB.GiftBoxDB.GetData(itemMallTmp.RelationGUID);

            // The template's RelationGUID selects the gift box, and each gift becomes one HUD pop
            // message with its type, ID and count; a missing gift box shows nothing.
            if (giftBoxTmp != null)
            {
                for (int i = 0; i < giftBoxTmp.Gifts.Count; ++i)
                {
                    S_GiftData gift = giftBoxTmp.Gifts[i];
                    GUIHUD.instance.AddPopMessage(gift.Type, gift.ID, gift.Count);
                }
            }
        }
    }
    // 服務器=>客戶端
    void _JSONPG_StoC_ItemMallBuyResult(object data)
    {
        // 關閉等待服務器的提示
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        JSONPG_StoC_ItemMallBuyResult pg = data as JSONPG_StoC_ItemMallBuyResult;

        // Every failure path closes the overlay (done above) and shows a message box; no state is
        // updated.
        if (pg.emResult != ENUM_ItemMallBuyResult.ENUM_ItemMallBuyRs_Success)
        {
            string error = string.Empty;

            // The two combat-system results get their own strings with no code attached, while any
            // other result gets the generic string plus the formatted code.
            switch (pg.emResult)
            {
                case ENUM_ItemMallBuyResult.ENUM_ItemMallBuyRs_CombatSysShutdown:
                    error = GameDataDB.StrID(7176);
                    break;

                case ENUM_ItemMallBuyResult.ENUM_ItemMallBuyRs_CombatSysReset:
                    error = GameDataDB.StrID(7177);
                    break;

                default:
                    error = GameDataDB.StrID(7175) + string.Format(GameDataDB.StrID(7106), (int)pg.emResult);
                    break;
            }

            Singleton<GUIMessageBox>.instance.Show(error, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
        }
        else
        {
            // The outer test groups the summon range 100–999 (inclusive) with 2108 and 2109, and
            // the inner branches pick one action per ID; for example, 150 starts the summon result
            // show.
            if ((pg.iItemDBFID >= 100 && pg.iItemDBFID <= 999) ||
                 pg.iItemDBFID == 2108 || // 緊急動員令(IDOL)(快跑)
                 pg.iItemDBFID == 2109    /*快速行軍(離)*/
                )
            {
                // 召喚
                if (pg.iItemDBFID >= 100 && pg.iItemDBFID <= 999)
                {
                    if (Singleton<GUISummon>.instance.gameObject.activeInHierarchy)
                    {
                        Singleton<GUISummon>.instance.StartSummonResultShow();
                    }

                    // 免費次數使用完，把預約通知也取掉
                    if (pg.iItemDBFID == (220 + Project2App.instance.roleSystem.GetRoleData().tempRoleData.gachaNewbieFreeProgress - 1))
                    {
                        Project2App.instance.LocalNotificationSys.localNotificationData.CancelNewbieGachaNotification(pg.iItemDBFID);
                    }
                }
                // 緊急動員令(IDOL)(快跑)
                else if (pg.iItemDBFID == 2108)
                {
                    // 2108 is routed through the summon screen's m_SoulDynamicListController,
                    // while 2109 below calls the summon screen itself.
                    Singleton<GUISummon>.instance.m_SoulDynamicListController.AutoClickSlotAfterBuyUpgrade();
                }
                // 快速行軍
                else if (pg.iItemDBFID == 2109)
                {
                    Singleton<GUISummon>.instance.AutoClickSlotAfterBuyUpgrade();
                }
            }

            // 神殿照明
            if (pg.iItemDBFID == 2107)
            {
                // iValue1 holds the building ID here; if no building is found, only a warning is
                // logged and nothing is upgraded.
                Building building = Project2App.instance.mapManager.FindBuilding(pg.iValue1);

                if (building == null)
                {
                    Debug.LogWarning("building = null!!");
                }
                else
                {
                    building.LightingUpgrade();
                }
            }
            // 神殿火焰生氣/ 神殿火焰強化
            if (pg.iItemDBFID == 2102 || pg.iItemDBFID == 2103 ||
                pg.iItemDBFID == 2104 || pg.iItemDBFID == 2110
                )
            {
                // The current state name decides which temple calls run. In MainState, 2102, 2103
                // and 2104 each call their method and the temple screen is then refreshed if it is
                // visible, so 2110 only causes the refresh. In FightState only 2102 and 2104 act,
                // and 2103 and 2110 do nothing.
                if (Project2App.instance.GetCurrentGameState().name == "MainState")
                {
                    // 火焰強化
                    if (pg.iItemDBFID == 2102)
                    {
                        Singleton<GUITemple>.instance.GodPowerUpgradeComplete();
                    }
                    // 免費購買火焰
                    else if (pg.iItemDBFID == 2103)
                    {
                        Singleton<GUITemple>.instance.GodPowerCreate_ItemMallComplete();
                    }
                    // 火焰生氣
                    else if (pg.iItemDBFID == 2104)
                    {
                        Singleton<GUITemple>.instance.GodPowerCreate_ItemMallFill();
                    }

                    if (Singleton<GUITemple>.m_IsAwake && Singleton<GUITemple>.instance.gameObject.activeInHierarchy)
                    {
                        Singleton<GUITemple>.instance.RefreshDataAll();
                    }
                }
                else if (Project2App.instance.GetCurrentGameState().name == "FightState")
                {
                    // 火焰強化
                    if (pg.iItemDBFID == 2102)
                    {
                        Singleton<GUITemple>.instance.GodPowerUpgradeComplete();
                    }
                    // 火焰生氣
                    else if (pg.iItemDBFID == 2104)
                    {
                        Singleton<GUITemple>.instance.GodPowerCreate_ItemMallFill();
                        // Only in FightState does a fill also notify the fight HUD that the server
                        // confirmed it.
                        GUIHUDFight.instance.OnServerConfirmGodPowerFillUp();
                    }
                }
            }

            // 更新戰技場
            if (pg.iItemDBFID == 2106)
            {
                // A PVP refresh rebuilds the PVP slots, updates the refresh button and hides the
                // diamond refresh hint, then reports a "RefreshPvP" event with the role's game
                // level as a string.
                Singleton<GUIPVP>.instance.ResetRefreshingFlag(); 
                Singleton<GUIPVP>.instance.CreateAllSlot(false);
                Singleton<GUIPVP>.instance.UpdateRefreshButton();
                Singleton<GUIPVP>.instance.HideDiamondRefreshHint();

                Dictionary<string, object> eventParam = new Dictionary<string, object>();
                eventParam.Add("Level", Project2App.instance.roleSystem.GetRoleData().baseRoleData.gameLv.ToString());
                Project2App.instance.m_TalkingDataManager.OnEvent("RefreshPvP", eventParam);
            }

            // 若為快捷建築塔建造或建造時間減半
            if (pg.iItemDBFID >= 2350 && pg.iItemDBFID <= 2354
                && Singleton<GUIBuildNew>.m_IsAwake && Singleton<GUIBuildNew>.instance.gameObject.activeInHierarchy)
            {
                // Item IDs 2350 through 2354 inclusive refresh the build screen, and only when
                // that screen is awake and active.
                Singleton<GUIBuildNew>.instance.RefreshSlotAll();
            }

            // 紀錄購買次數
            if (Singleton<GUIItemMall>.m_IsAwake && Singleton<GUIItemMall>.instance.gameObject.activeInHierarchy)
            {
                // The buy count is recorded here only while GUIItemMall is awake and active, so a
                // purchase started from another screen does not raise it in this handler.
                Mit2DUtility.AddItemMallBuyCount(pg.iItemDBFID);

                // 更新物件的常駐購買/直購購買
                // 重新計算價錢(金額/鑽石)，因為每次購買，倍率都會提高
                Singleton<GUIItemMall>.instance.RefreshSlotAll();
                Singleton<GUIItemMall>.instance.OnScaleButtonCompleteRefreshData();

                Project2App.PlaySoundEffectOneShotByGUID(20201);
            }

            // 兵營有戰舞等級變化
            if (Singleton<GUIBarrack>.m_IsAwake && Singleton<GUIBarrack>.instance.gameObject.activeInHierarchy)
            {
                // The barrack star level is refreshed for item IDs 1200 through 1217 inclusive,
                // and only while the barrack screen is visible.
                if (pg.iItemDBFID >= 1200 && pg.iItemDBFID <= 1217)
                {
                    Singleton<GUIBarrack>.instance.RefreshStarLv();
                }
            }

            // This runs for every successful result, after all the ID-specific UI branches above.
            Project2App.instance.m_ItemMallManager.ProcessUseData(pg.iItemDBFID, pg.iCount, pg.iValue1, pg.iValue2, (ENUM_ItemMallUseType)(pg.iValue3), pg.iValue4);

            // 記錄已使用的鑽石(商城轉移)
            Singleton<GUIWaitServerResponse>.instance.LogItemMallPointTransfer(pg.iItemDBFID);
        }
    }

    // 向服務器要求取得玩家的商城點數
    public static void QueryItemMallPoint()
    {
        // The request carries only its PKID; no wait overlay is opened and the method returns at
        // once.
        JSONPG_CtoS_QueryItemMallPoint pg = new JSONPG_CtoS_QueryItemMallPoint();
        SwdServerService.send(pg);
    }

    // 向服務器購買道具
    public static bool ItemMallBuy(int itemDBFID, int count, int value1, int value2 = 0, int value3 = 0, int value4 = 0)
    {
        // This check runs first; if it fails, the method returns false without showing any message
        // of its own.
        if (!ItemMallManager.CheckCanItemMallBuy(itemDBFID, count, value1, value2, (ENUM_ItemMallUseType)(value3)))
        {
            return false;
        }

        // 檢查是不是有膜到東西
        S_ItemMall_Tmp tmpData = GameDataDB.ItemMallDB.GetData(itemDBFID);
        if (tmpData == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得商品樣版", "JSONPG_CtoS_ItemMallBuy Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // 檢查購買數量有沒有被膜到
        if (count <= 0 || count > 100)
        {
            // This is reached for counts outside 1–100; for example, 0 and 101 are rejected while
            // 100 passes.
            Singleton<GUIMessageBox>.instance.DebugShow("數量不正確", "JSONPG_CtoS_ItemMallBuy Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // 檢查建築和等級是否有符合
        if (tmpData.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_BarrackStarLv)
        {
            // The level that RequireLV is compared against depends on the service type: barrack
            // level here, map expand level for roads, and castle level for everything else. Equal
            // levels pass; for example, RequireLV 5 with castle level 5 is allowed.
            if (tmpData.RequireLV > Project2App.instance.roleSystem.GetRoleData().GetBarrackLv())
            {
                Singleton<GUIMessageBox>.instance.DebugShow("兵營等級不足", "JSONPG_CtoS_ItemMallBuy Failed!", ENUM_MessageBoxType.OK);
                return false;
            }
        }
        else if (tmpData.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_Road)
        {
            if (tmpData.RequireLV > Project2App.instance.roleSystem.GetRoleData().baseRoleData.mapExpandLv)
            {
                Singleton<GUIMessageBox>.instance.DebugShow("擴地等級不足", "JSONPG_CtoS_ItemMallBuy Failed!", ENUM_MessageBoxType.OK);
                return false;
            }
            
        }
        else
        {
            if (tmpData.RequireLV > Project2App.instance.roleSystem.GetRoleData().GetCastleLv())
            {
                Singleton<GUIMessageBox>.instance.DebugShow("主堡等級不足", "JSONPG_CtoS_ItemMallBuy Failed!", ENUM_MessageBoxType.OK);
                return false;
            }
        }

        // 確認商品販售日期
        if (!Project2App.instance.roleSystem.GetRoleData().CheckSellTime(tmpData))
        {
            // This is the last local check; after it passes, the request is always sent.
            Singleton<GUIMessageBox>.instance.DebugShow("非販售期間", "JSONPG_CtoS_ItemMallBuy Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        {
            // The packet is built only after every check has passed, and it copies the arguments
            // unchanged, with value3 still a raw int.
            JSONPG_CtoS_ItemMallBuy pg = new JSONPG_CtoS_ItemMallBuy();
            pg.iItemDBFID = itemDBFID;
            pg.iCount = count;
            pg.iValue1 = value1;
            pg.iValue2 = value2;
            pg.iValue3 = value3;
            pg.iValue4 = value4;
            SwdServerService.send(pg);

            // 上個征程結算時，開啟滿版等待服務器回應
            // 不開啟滿版，因為快捷建築蓋完後會拆除
            if (itemDBFID != 2105)
                Singleton<GUIWaitServerResponse>.instance.Show();
        }

        // 記錄即將要轉移的鑽石(商城轉移)
        Singleton<GUIWaitServerResponse>.instance.SetItemMallPointTransfer();

        // True means the request was sent, not that the purchase succeeded; the outcome arrives
        // later in _JSONPG_StoC_ItemMallBuyResult. SetItemMallPointTransfer runs for every sent
        // request, including 2105, which skips the overlay.
        return true;
    }

}
