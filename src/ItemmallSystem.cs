/*
 * Runs in-app purchases through IAPSystem and Unibill and has the game's web server verify each
 * receipt. DoPayment checks the item template and the packing flags and records m_TmpID.
 * DoIAPPurchase maps the item to the store product id, starts the purchase, logs a charge request
 * and shows the wait dialog. On store success, CB_PurchaseSuccess saves the receipt data into the
 * persistent game data and calls the matching server check, whose reply lands in
 * CB_ServerCheckDone. That method closes the dialog and clears m_TmpID, and after a failed request
 * it replays the saved Google Play data through ServerCheckRedo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Unibill;
using Unibill.Impl;

///=====================================================
/// 儲值系統
///=====================================================
public class ItemmallSystem
{
    public void DoPayment(ENUM_PaymentType emPaymentType, int tmpID)
    {
        // An unknown template id ends with the generic failure box built from strings 1454 and
        // 1453, the same box that every early exit in this class shows.
        S_ItemMall_Tmp itemTmp = GameDataDB.ItemMallDB.GetData(tmpID);

        //=========================================================
        if (itemTmp == null)
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1454), GameDataDB.StrID(1453), ENUM_MessageBoxType.OK);
            return;
        }

        S_PackingInfo PackingInfo = PackingInfoMgr.GetNowPackingInfo();

        //=========================================================
        switch (emPaymentType)
        {
            case ENUM_PaymentType.Normal:
                {
                    // A Normal payment needs a build packed for Google Play or the iTunes store;
                    // any other build gets the failure box.
                    if (PackingInfo.bGooglePlay == false && 
                        PackingInfo.biTuneStore == false)
                    {
                        Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1454), GameDataDB.StrID(1453), ENUM_MessageBoxType.OK);
                        return;
                    }

                    // Set before the purchase starts, so CheckIfMakingOrder reports an open order
                    // and the success path can copy the id into the saved check data. Only
                    // CB_ServerCheckDone, CB_PurchaseFailed and CB_PurchaseCancelled set it back
                    // to -1.
                    m_TmpID = tmpID;
                    DoIAPPurchase(itemTmp);
                }
                break;
            default:
                {
                    Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1454), GameDataDB.StrID(1453), ENUM_MessageBoxType.OK);
                }
                break;
        }
    }

    public void InitIAP()
    {
        IAPSystem.Init(null);
    }

    public bool IsIAPInit()
    {
        return IAPSystem.IsInitSuccess();
    }

    void DoIAPPurchase(S_ItemMall_Tmp itemTmp)
    {
        if (IsIAPInit() == false)
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1454), GameDataDB.StrID(1453), ENUM_MessageBoxType.OK);
            return;
        }

        string ID = string.Empty;
        string channel = string.Empty;
        // Samsung Apps reuses the Google Play product id. The channel is only the label passed to
        // m_TalkingDataManager.
        switch (IAPSystem.GetBillingPlatform())
        {
            case BillingPlatform.GooglePlay:
            case BillingPlatform.SamsungApps:
                {
                    ID = itemTmp.GooglePlayID;
                    channel = "GooglePlay";
                }
                break;
            case BillingPlatform.iOS:
                {
                    ID = itemTmp.IOSID;
                    channel = "AppStore";
                }
                break;
            default:
                {
                    Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1454), GameDataDB.StrID(1453), ENUM_MessageBoxType.OK);
                    return;
                }
        }

        // An empty store id in the template, or a product the store has not loaded, stops here
        // before any purchase starts.
        if (ID.Length == 0)
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1454), GameDataDB.StrID(1453), ENUM_MessageBoxType.OK);
            return;
        }
        if (IAPSystem.GetPurchasableItem(ID) == null)
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1454), GameDataDB.StrID(1453), ENUM_MessageBoxType.OK);
            return;
        }

        // The order id and the charge request are recorded after this call. The wait dialog shown
        // afterwards is closed by the failed or cancelled callback, or by CB_ServerCheckDone.
        IAPSystem.DoPurchase(ID, 
                             CB_PurchaseSuccess,
                             CB_PurchaseFailed,
                             CB_PurchaseCancelled);

        m_IAPOrderID = GetOrderID();
        // Price and currency come from the store's loaded item, not from the template;
        // itemTmp.Count is passed as the amount.
        PurchasableItem item = Unibiller.GetPurchasableItemById(ID);
        Project2App.instance.m_TalkingDataManager.OnChargeRequest(m_IAPOrderID,
                                                                  ID,
                                                                  (double)item.priceInLocalCurrency,
                                                                  item.isoCurrencySymbol,
                                                                  itemTmp.Count,
                                                                  channel);

        Singleton<GUIWaitServerResponse>.instance.Show();
    }

    string GetOrderID()
    {
        // The order id is the roleDBID digits followed by the tick count of the corrected UTC
        // time. Example: roleDBID 123 with 638000000000000000 ticks gives "123638000000000000".
        DateTime time = DateTime.UtcNow + Project2App.instance.CorrectionTime;
        string id = Project2App.instance.roleSystem.GetRoleData().roleDBID.ToString() + time.Ticks.ToString();
        return id;
    }

    void CB_PurchaseSuccess(string ID, string Receipt, object pReceiptInfo)
    {
        // Clearing m_IAPOrderID after the success event ties that event to this one order.
        Project2App.instance.m_TalkingDataManager.OnChargeSuccess(m_IAPOrderID);
        m_IAPOrderID = string.Empty;
        
        // Every version except VER_BATTLE_01999 logs the Facebook purchase event. It uses the
        // store's local price and currency, with the product id as an extra parameter.
        if (Project2App.instance.GameVersion != VERSION.VER_BATTLE_01999)
        {
            PurchasableItem item = Unibiller.GetPurchasableItemById(ID);
            Dictionary<string, object> paramToLog = new Dictionary<string, object>();
            paramToLog.Add("IAPID", ID);
            FB.AppEvents.LogPurchase((float)item.priceInLocalCurrency, item.isoCurrencySymbol, paramToLog);
        }

        //=========================================================
        Debug.Log("Server驗証加值ID[" + ID + "] Receipt[" + Receipt + "]");

        //=========================================================
        switch (IAPSystem.GetBillingPlatform())
        {
            case BillingPlatform.GooglePlay:
                {
                    // The as cast yields null for any other receipt type. That case, like a
                    // missing receipt, shows the failure box and skips the server check.
                    PurchaseReceipt_GooglePlay recepitGP = null;
                    if (pReceiptInfo != null)
                        recepitGP = pReceiptInfo as PurchaseReceipt_GooglePlay;

                    if (recepitGP == null)
                    {
                        Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1454), GameDataDB.StrID(1453), ENUM_MessageBoxType.OK);
                    }
                    else
                    {
                        // Fills the shared IAP_CheckDataGoogle object and saves it before the
                        // request, so a failed check can be replayed from these fields. A
                        // non-empty accountId marks the data as pending.
                        ServerCheckDataGoogle gpData = Project2App.instance.m_GameDataManager.m_GameSystemData.IAP_CheckDataGoogle;
                        gpData.accountId = Project2App.instance.roleSystem.GetAccountName();
                        gpData.orderId = recepitGP.orderId;
                        gpData.packageName = recepitGP.packageName;
                        gpData.productID = recepitGP.productId;
                        gpData.token = recepitGP.purchaseToken;
                        gpData.purchaseTime = recepitGP.purchaseTime;
                        gpData.roleDBID = Project2App.instance.roleSystem.GetRoleData().roleDBID;
                        gpData.tmpID = m_TmpID;
                        Project2App.instance.m_GameDataManager.SaveData();

                        // This endpoint gets only ids in the query, plus the raw Receipt string as
                        // the "receipt" field. The saved fields are what ServerCheck_ForGooglePlay
                        // uses on a redo.
                        ServerCheck_ForGooglePlay2(Project2App.instance.roleSystem.GetAccountName(),
                                                  Project2App.instance.roleSystem.GetRoleData().roleDBID,
                                                  m_TmpID,
                                                  Receipt);
                    }
                }
                break;
            case BillingPlatform.iOS:
                {
                    // Apple data is saved the same way, but ServerCheckRedo reads only
                    // IAP_CheckDataGoogle.
                    ServerCheckDataApple appleData = Project2App.instance.m_GameDataManager.m_GameSystemData.IAP_CheckDataApple;
                    appleData.accountId = Project2App.instance.roleSystem.GetAccountName();
                    appleData.productID = ID;
                    appleData.receipt = Receipt;
                    appleData.roleDBID = Project2App.instance.roleSystem.GetRoleData().roleDBID;
                    appleData.tmpID = m_TmpID;
                    Project2App.instance.m_GameDataManager.SaveData();

                    ServerCheck_ForAppStore(Project2App.instance.roleSystem.GetAccountName(),
                                            ID,
                                            Receipt,
                                            Project2App.instance.roleSystem.GetRoleData().roleDBID,
                                            m_TmpID);
                }
                break;
                default:
                {
                    Debug.LogWarning("沒有針對[" + IAPSystem.GetBillingPlatform() + "]設定Server查驗方式");
                }
                break;
        }
    }

    public void ServerCheck_ForGooglePlay(string accountId,
                                          string orderId,
                                          string packageName,
                                          string productID,
                                          string token,
                                          long purchaseTime,
                                          int roleDBID,
                                          int tmpID)
    {
        // Every saved Google field goes into the query string, with the game server IP appended;
        // only ServerCheckRedo calls this.
        string url = string.Format("/checkpurchase/checkpurchase_googleplay.php?accountId={0}&orderId={1}&packageName={2}&productId={3}&token={4}&purchaseTime={5}&roleDBID={6}&tmpID={7}&gameServerIP={8}",
                                    accountId,
                                    orderId,
                                    packageName,
                                    productID,
                                    token,
                                    purchaseTime,
                                    roleDBID,
                                    tmpID,
                                    Project2App.instance.serverSevice.GetGameClient().GetGameServerIP());

        Debug.Log("通知驗証 URL:" + url);
        Project2App.instance.LoadDataFromWebServer(url, string.Empty, string.Empty, CB_ServerCheckDone);
    }

    public void ServerCheck_ForGooglePlay2(string accountId, int roleDBID, int tmpID, string receipt)
    {
        string url = string.Format("/checkpurchase/checkpurchase_googleplayNew.php?accountId={0}&roleDBID={1}&tmpID={2}&gameServerIP={3}",
                                    accountId,                                   
                                    roleDBID,
                                    tmpID,
                                    Project2App.instance.serverSevice.GetGameClient().GetGameServerIP());

        Debug.Log("通知驗証 URL:" + url);
        // The receipt goes to LoadDataFromWebServer as the field name "receipt" and its value,
        // outside the URL.
        Project2App.instance.LoadDataFromWebServer(url, "receipt", receipt, CB_ServerCheckDone);

    }

    public void ServerCheck_ForAppStore(string accountId, string productID, string purchase_info, int roleDBID, int tmpID)
    {
        string url = string.Format("/checkpurchase/checkpurchase_appstore.php?accountId={0}&productId={1}&roleDBID={2}&tmpID={3}&gameServerIP={4}",
                                    accountId,
                                    productID,                                    
                                    roleDBID, 
                                    tmpID,
                                    Project2App.instance.serverSevice.GetGameClient().GetGameServerIP());

        Debug.Log("通知驗証 URL:" + url);
        // The App Store receipt is passed the same way, under the field name "purchase_info".
        Project2App.instance.LoadDataFromWebServer(url, "purchase_info", purchase_info, CB_ServerCheckDone);
    }

    public void CB_ServerCheckDone(bool bSuccess, string Text)
    {
        string sCheckResult = string.Format("Check結果 bSuccess[{0}] Text:\n{1}", bSuccess, Text);
        Debug.Log(sCheckResult);
        // m_TmpID is cleared before anything else, so the order counts as finished even when the
        // request failed and a redo starts.
        int iTmpID = m_TmpID;
        m_TmpID = -1;

        Singleton<GUIWaitServerResponse>.instance.CloseEX();
        if (bSuccess == false)
        {
            // A failed request replays the saved Google data through ServerCheckRedo, which
            // reopens the wait dialog. With no saved Google data, nothing more happens.
            ServerCheckRedo();
            return;
        }

        // Any reply containing "successandfinish" counts as done and shows no message; every other
        // reply shows strings 1447 and 1446.
        if (Text.IndexOf("successandfinish") >= 0)
        {
        }
        else
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1447),
                                                   GameDataDB.StrID(1446),
                                                   ENUM_MessageBoxType.OK);
        }

        //=================================
        ServerCheckDataGoogle gpData = Project2App.instance.m_GameDataManager.m_GameSystemData.IAP_CheckDataGoogle;
        // Clearing accountId marks the saved Google data as handled, so ServerCheckRedo has
        // nothing to resend after this.
        gpData.accountId = string.Empty;
        Project2App.instance.m_GameDataManager.SaveData();
    }

    void CB_PurchaseFailed(string ID, UnibillError[] Errors)
    {
        m_TmpID = -1;
        Singleton<GUIWaitServerResponse>.instance.CloseEX();
    }

    void CB_PurchaseCancelled(string ID)
    {
        m_TmpID = -1;
        Singleton<GUIWaitServerResponse>.instance.CloseEX();
    }

    public void ServerCheckRedo()
    {
        ServerCheckDataGoogle gpData = Project2App.instance.m_GameDataManager.m_GameSystemData.IAP_CheckDataGoogle;
        // An empty accountId means no Google check is pending. Otherwise every saved field is
        // resent through ServerCheck_ForGooglePlay.
        if (string.IsNullOrEmpty(gpData.accountId) == false)
        {
            ServerCheck_ForGooglePlay(gpData.accountId,
                                      gpData.orderId,
                                      gpData.packageName,
                                      gpData.productID,
                                      gpData.token,
                                      gpData.purchaseTime,
                                      gpData.roleDBID,
                                      gpData.tmpID);
            Singleton<GUIWaitServerResponse>.instance.Show();
        }
    }

    public bool CheckIfMakingOrder()
    {
        // -1 means idle. DoPayment sets a template id, and each purchase or check callback resets
        // it.
        if (m_TmpID >= 0)
            return true;
        else
            return false;
    }
    //=====================================================
    // Private Variables
    //=====================================================
    string m_IAPOrderID = string.Empty;
    int m_TmpID = -1;
}
