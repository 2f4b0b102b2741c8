/*
 * Wraps Unibill in-app billing for the game. Init builds a list of consumable products from the
 * item-mall table and starts Unibill, whose ready event sets the flag read by IsInitSuccess.
 * DoPurchase hooks the purchase events once, stores the caller's callbacks in static fields and
 * starts a purchase. The event handlers then report through whichever callbacks the latest
 * DoPurchase stored, so only one set is active at a time. The classes after IAPSystem hold parsed
 * store receipts and the data sent for server-side purchase checks.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Unibill;
using Unibill.Impl;

public static class IAPSystem
{
    /// <summary>
    /// Guards against subscribing the purchase handlers more than once across DoPurchase calls.
    /// </summary>
    private static bool m_bCallbackSet = false;
	private static bool m_InitSuccess = false;

	private static IAPSystemMsgCallback m_MsgCB = null;
	private static PurchaseSuccessCallback m_SuccessCB = null;
	private static PurchaseFailedCallback m_FailedCB = null;
	private static PurchaseCancelledCallback m_CancelledCB = null;

    public static void Init(IAPSystemMsgCallback pMsgCB)
	{
		// Init adds onInitialised to onBillerReady on every call, so calling it twice subscribes
		// twice. The message callback may be null, in which case ShowMsg only writes to the Unity
		// log.
		m_MsgCB = pMsgCB;

		//--設置初始化事件的Callback
        Unibiller.onBillerReady += onInitialised;
		//--取得所需的商品清單
		List<Unibill.ProductDefinition> Items = GetRuntimeProducts();
		//--開始初始化
		Unibiller.Initialise(Items);
	}

	private static void onInitialised(UnibillState result)
	{
		ShowMsg("onInitialised:" + result);

		// Only CRITICAL_ERROR counts as a failure; any other state marks billing as ready.
		if(result == UnibillState.CRITICAL_ERROR)
		{
			m_InitSuccess = false;
		}
		else
		{
			m_InitSuccess = true;
		}
	}

	private static List<Unibill.ProductDefinition> GetRuntimeProducts()
	{
		// Stays null when no item-mall entry passes the filters, and that null is what Init hands
		// to Unibiller.Initialise.
		List<Unibill.ProductDefinition> Items = null;

		//--取得有販售的道具
		List<S_ItemMall_Tmp> ItemList = new List<S_ItemMall_Tmp>();
		S_ItemMall_Tmp SingleItem;

		int DataSize = GameDataDB.ItemMallDB.GetDataSize();
        // ResetByOrder rewinds the table's sequential cursor, so the GetDataByOrder calls below
        // walk it from the start, DataSize times.
        GameDataDB.ItemMallDB.ResetByOrder();
		for(int Data = 0; Data < DataSize; Data++)
		{
			SingleItem = GameDataDB.ItemMallDB.GetDataByOrder();
			
			//--檢查index - 超出0~99範圍的略過
			if(SingleItem.GUID < 0 || SingleItem.GUID > 99)
			{
				continue;
			}
			//--檢查使否顯示
			if(SingleItem.Show == (int)ItemMallProduct.ItemMall_NoShow)
			{
				continue;
			}
			//--略過BaoYue月卡 - 未實作
			if(SingleItem.ServiceType != ItemMallServiceType.ItemMall_GetItem)
			{
				continue;
			}
			
			//--追加資料
			ItemList.Add(SingleItem);
		}
		
		//--產生內購審核資訊
		if(ItemList.Count > 0)
		{
			Items = new List<Unibill.ProductDefinition>();
			
			for(int Data = 0; Data < ItemList.Count; Data++)
			{
				SingleItem = ItemList[Data];

				Unibill.ProductDefinition temp = null ;
				// Each product is registered under its GooglePlayID as a consumable purchase.
				temp = new Unibill.ProductDefinition(SingleItem.GooglePlayID, PurchaseType.Consumable);
				Items.Add(temp);
			}
		}
		
		return Items;
	}

	public static bool IsInitSuccess()
	{
		return m_InitSuccess;
	}

	public static BillingPlatform GetBillingPlatform()
	{
		return Unibiller.BillingPlatform;
	}

	public static PurchasableItem[] GetAllPurchasableItems()
	{
		return Unibiller.AllPurchasableItems;
	}

	//--取得單一個道具
	public static PurchasableItem GetPurchasableItem(string ID)
	{
		return Unibiller.GetPurchasableItemById(ID);
	}

	//--購買道具
    //ID = 要購買的道具ID
    //pSuccessCB = 購買成功時呼叫
    //pFailedCB = 購買失敗時呼叫
    //pCancelledCB = 取消購買時呼叫
    public static void DoPurchase(string ID, PurchaseSuccessCallback pSuccessCB, PurchaseFailedCallback pFailedCB, PurchaseCancelledCallback pCancelledCB)
	{
		//--設置購買回復的Callback
		if(m_bCallbackSet == false)
		{
            Unibiller.onPurchaseCompleteEvent += onPurchaseCompleteEvent;
            Unibiller.onPurchaseFailed += onPurchaseFailed;
			m_bCallbackSet = true;
		}

		// These callbacks replace any stored by an earlier DoPurchase, even one whose purchase is
		// still in progress.
		m_SuccessCB = pSuccessCB;
		m_FailedCB = pFailedCB;
		m_CancelledCB = pCancelledCB;

		//--開始購買道具
		Unibiller.initiatePurchase(ID, string.Empty);
	}
		
    private static void onPurchaseCompleteEvent(PurchaseEvent pPurchaseEvent)
    {
		PurchasableItem PurchasedItem = pPurchaseEvent.PurchasedItem;
        string Receipt = pPurchaseEvent.Receipt;
		
        //--取得要回傳的資訊
		string msg = string.Format("購買[{0}][{1}],成功", PurchasedItem.Id, PurchasedItem.name);
		ShowMsg(msg);

        // The receipt may carry text before its JSON, so everything from the first '{' on is
        // treated as JSON. A receipt with no '{' goes to the success callback unparsed, with a
        // null third argument.
        int jsonIndex = Receipt.IndexOf("{");
        if (jsonIndex == -1)
        {
            //--收據非JSON格式
            if (m_SuccessCB != null)
                m_SuccessCB(PurchasedItem.Id, Receipt, null);
        }
        else
        {
            string recJson = Receipt.Substring(jsonIndex);
            switch (GetBillingPlatform())
            {
            case BillingPlatform.GooglePlay:
                // The Google Play receipt is a JSON header whose json field is itself a JSON
                // string. That field is parsed a second time into PurchaseReceipt_GooglePlay,
                // which stays null when the field is empty. The full original receipt is still
                // passed as the second argument.
                PurchaseReceipt_GooglePlay_Header receipt = JsonMapper.ToObject<PurchaseReceipt_GooglePlay_Header>(recJson);
                PurchaseReceipt_GooglePlay geReceipt = null;
                if(receipt != null && receipt.json.Length > 0)
                    geReceipt = JsonMapper.ToObject<PurchaseReceipt_GooglePlay>(receipt.json);
                if (m_SuccessCB != null)
                    m_SuccessCB(PurchasedItem.Id, Receipt, geReceipt);
                break;
            case BillingPlatform.AppleAppStore:
                // App Store purchases pass an empty string in place of parsed receipt data.
                if (m_SuccessCB != null)
                    m_SuccessCB(PurchasedItem.Id, Receipt, string.Empty);
                break;
            default:
                if (m_SuccessCB != null)
                    m_SuccessCB(PurchasedItem.Id, Receipt, null);
                break;
            }
        }
    }
		
	private static void onPurchaseFailed(PurchaseFailedEvent e)
	{
		string msg = string.Empty;

		//--判斷是否有取得錯誤訊息
		UnibillError[] Errors = Unibiller.Errors;
		// Unibiller.Errors decides the message. When there are errors, the last one is shown, and
		// a message box appears unless the reason is PaymentDeclined.
		if(Errors.Length > 0)
		{
			if (m_FailedCB != null)
				m_FailedCB(e.PurchasedItem.Id, Errors);

			msg = string.Format("購買[{0}][{1}]錯誤:{2}", e.PurchasedItem.Id, e.PurchasedItem.name, Errors[Errors.Length - 1]);
			Debug.LogError("Error reason:" + ((int)e.Reason).ToString());

            if(e.Reason != PurchaseFailureReason.PaymentDeclined)
                Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1449), GameDataDB.StrID(1448), ENUM_MessageBoxType.OK);
		}
		else
		{
			msg = string.Format("購買[{0}][{1}],失敗", e.PurchasedItem.Id, e.PurchasedItem.name);
		}
		
		// Both branches log the message at warning level.
		ShowMsg(msg, true);

		//--回傳購買失敗
		if (m_FailedCB != null)
			m_FailedCB(e.PurchasedItem.Id, null);
	}
	
	private static void onPurchaseCancelled(PurchasableItem purchasedItem)
	{
		string msg = string.Format("取消[{0}][{1}]", purchasedItem.Id, purchasedItem.name);
		ShowMsg(msg, true);
		
		//--回傳購買取消
		if (m_CancelledCB != null)
			m_CancelledCB(purchasedItem.Id);
	}
	
	/// <summary>
	/// Warnings get a "[Warning]" prefix only in the message callback; the Unity log marks them by
	/// using LogWarning instead of Log.
	/// </summary>
	private static void ShowMsg(string Msg, bool bWarning = false)
	{
		if(m_MsgCB != null)
		{
			if(bWarning == true)
				m_MsgCB("[Warning]" + Msg);
			else
				m_MsgCB(Msg);
		}

		if(bWarning == true)
			Debug.LogWarning(Msg);
		else
			Debug.Log(Msg);
	}
}

public class PurchaseReceipt_GooglePlay_Header
{
    /// <summary>
    /// json holds a nested JSON document that onPurchaseCompleteEvent parses into
    /// PurchaseReceipt_GooglePlay; signature is not read in this file.
    /// </summary>
    public string json;
    public string signature;
}
public class PurchaseReceipt_GooglePlay
{
    public string orderId;
    public string packageName;
    public string productId;
    public long purchaseTime;
    public int purchaseState;
    public string purchaseToken;
}

//--http://developer.apple.com/library/ios/#technotes/tn2259/_index.html
public class PurchaseReceipt_AppStore
{
    public string signature;
    public string purchase_info;
    public string environment;
    public string pod;
    public string signing_status;

    public void ParseData(string ReceiveInfo)
    {
        //--Censorship
        if (ReceiveInfo.Length == 0)
        {
            ReceiveInfo = "{\"signature\" = \"Ai0N0Khs9CfIznONzSGTOvQ==\"; \"purchase-info\" = \"ewoJIm9yQiOwp9\"; \"environment\" = \"Sandbox\"; \"pod\" = \"100\"; \"signing-status\" = \"0\"; }";
        }

        // The input is taken as a brace-wrapped list of "name" = "value" pairs separated by
        // semicolons. The first and last characters are dropped as the braces, and each piece goes
        // to AddField. When the input is empty, a fixed literal is parsed instead.
        ReceiveInfo = ReceiveInfo.Substring(1, ReceiveInfo.Length - 2);
        string[] FieldStrs = ReceiveInfo.Split(';');
        Dictionary<string, string> Fields = new Dictionary<string, string>();
        foreach (var Field in FieldStrs)
            AddField(Field, Fields);

        // Keys are looked up with hyphens, so purchase-info fills purchase_info; any key that is
        // absent leaves an empty string.
        signature = GetFieldValue("signature", Fields);
        purchase_info = GetFieldValue("purchase-info", Fields);
        environment = GetFieldValue("environment", Fields);
        pod = GetFieldValue("pod", Fields);
        signing_status = GetFieldValue("signing-status", Fields);
    }

    private void AddField(string FieldStr, Dictionary<string, string> Fields)
    {
        //--略過不必要的字串
        int QuotIndex = FieldStr.IndexOf('\"');
        // Pieces with no quote, such as the blank after the final semicolon, are skipped.
        if (QuotIndex < 0)
            return;

        //--讀取欄位名稱
        string FieldName = string.Empty;
        string FieldValue = string.Empty;
        // Walks at most 100 quoted segments. The first becomes the name and the second the value,
        // and a third ends the loop. For the piece "pod" = "7", the name is pod and the value is
        // 7.
        for (int Quot = 0; Quot < 100; Quot++)
        {
            int NextQuoIndex = FieldStr.IndexOf('\"', QuotIndex + 1);
            if (NextQuoIndex < 0)
                break;

            string FieldStr0 = FieldStr.Substring(QuotIndex + 1, NextQuoIndex - QuotIndex - 1);
            if (FieldName.Length == 0)
                FieldName = FieldStr0;
            else if (FieldValue.Length == 0)
                FieldValue = FieldStr0;
            else
                break;

            //--避開 "
            QuotIndex = FieldStr.IndexOf('\"', NextQuoIndex + 1);
            if (QuotIndex < 0)
                break;
        }

        //--不覆蓋已有欄位
        if (!Fields.ContainsKey(FieldName))
            Fields.Add(FieldName, FieldValue);
    }

    private string GetFieldValue(string FieldName, Dictionary<string, string> Fields)
    {
        if (Fields.ContainsKey(FieldName))
            return Fields[FieldName];
        else
            return string.Empty;
    }
}

/// <summary>
/// Plain data holder for a Google Play server-side check; accountId starts as an empty string and
/// the other fields keep their defaults.
/// </summary>
public class ServerCheckDataGoogle
{
    public string accountId;
    public string orderId;
    public string packageName;
    public string productID;
    public string token;
    public long purchaseTime;
    public int roleDBID;
    public int tmpID;
    public ServerCheckDataGoogle()
    {
        accountId = string.Empty;
    }
}
/// <summary>
/// App Store counterpart of ServerCheckDataGoogle, carrying the whole receipt string instead of
/// separate order fields.
/// </summary>
public class ServerCheckDataApple
{
    public string accountId;
    public string productID;
    public string receipt;
    public int roleDBID;
    public int tmpID;
    public ServerCheckDataApple()
    {
        accountId = string.Empty;
    }
}
