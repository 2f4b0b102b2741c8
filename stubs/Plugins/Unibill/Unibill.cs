// Stand-in for the Unibill in-app purchase plug-in: billing answers unpaid. It initialises with the products it is
// given, each at the stand-in store's price, and reports billing unavailable; every purchase fails, on a later frame
// as a store's answer would; only a test's call to Unibiller.TestCompletePurchase completes one.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unibill
{
	public enum PurchaseType
	{
		Consumable
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id, PurchaseType type)
		{
			Id = id;
			Type = type;
		}

		public string Id { get; private set; }
		public PurchaseType Type { get; private set; }
	}
}

namespace Unibill.Impl
{
	internal static class NamespaceMarker { }
}

public enum BillingPlatform
{
	GooglePlay,
	SamsungApps,
	AppleAppStore,
	iOS
}

public enum UnibillState
{
	SUCCESS_WITH_ERRORS,
	CRITICAL_ERROR
}

// The biller's errors; the stand-in's is that billing (payment) is unavailable.
public enum UnibillError
{
	GOOGLEPLAY_BILLING_UNAVAILABLE
}

public enum PurchaseFailureReason
{
	PaymentDeclined,
	BillingUnavailable
}

public class PurchasableItem
{
	public PurchasableItem(string id, string price, decimal priceInLocalCurrency, string isoCurrencySymbol)
	{
		Id = id;
		LocalId = id;
		name = id;
		localizedPriceString = price;
		this.priceInLocalCurrency = priceInLocalCurrency;
		this.isoCurrencySymbol = isoCurrencySymbol;
	}

	public string Id { get; private set; }
	public string LocalId { get; private set; }
	public string name { get; private set; }
	// The store's price as shown to the player.
	public string localizedPriceString { get; private set; }
	public decimal priceInLocalCurrency { get; private set; }
	public string isoCurrencySymbol { get; private set; }
}

public class PurchaseEvent
{
	public PurchaseEvent(PurchasableItem item, string receipt)
	{
		PurchasedItem = item;
		Receipt = receipt;
	}

	public PurchasableItem PurchasedItem { get; private set; }
	public string Receipt { get; private set; }
}

public class PurchaseFailedEvent
{
	public PurchaseFailedEvent(PurchasableItem item, PurchaseFailureReason reason)
	{
		PurchasedItem = item;
		Reason = reason;
	}

	public PurchasableItem PurchasedItem { get; private set; }
	public PurchaseFailureReason Reason { get; private set; }
}

public static class Unibiller
{
	// The stand-in store's price for every product.
	const string PRICE = "$0.99";
	const decimal PRICE_IN_LOCAL_CURRENCY = 0.99m;
	const string CURRENCY = "USD";

	static readonly List<PurchasableItem> s_Items = new List<PurchasableItem>();
	static readonly List<string> s_Refused = new List<string>();   // purchases whose failure comes on the next frame
	static bool s_Initialised;
	static GameObject s_Host;

	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
	public static event Action<PurchaseFailedEvent> onPurchaseFailed;

	// The products are registered under their Google Play IDs, so the stand-in reports that store.
	public static BillingPlatform BillingPlatform
	{
		get { return BillingPlatform.GooglePlay; }
	}

	public static PurchasableItem[] AllPurchasableItems
	{
		get { return s_Items.ToArray(); }
	}

	public static UnibillError[] Errors
	{
		get { return s_Initialised ? new UnibillError[] { UnibillError.GOOGLEPLAY_BILLING_UNAVAILABLE } : new UnibillError[0]; }
	}

	public static void Initialise(List<Unibill.ProductDefinition> products)
	{
		s_Items.Clear();
		if (products != null)
		{
			foreach (Unibill.ProductDefinition product in products)
			{
				if (GetPurchasableItemById(product.Id) == null)
					s_Items.Add(new PurchasableItem(product.Id, PRICE, PRICE_IN_LOCAL_CURRENCY, CURRENCY));
			}
		}
		s_Initialised = true;
		if (onBillerReady != null)
			onBillerReady(UnibillState.SUCCESS_WITH_ERRORS);
	}

	public static PurchasableItem GetPurchasableItemById(string id)
	{
		return s_Items.Find(item => item.Id == id);
	}

	// Unpaid: every purchase fails, on the next frame (the store answers later, not inside this call).
	public static void initiatePurchase(string id, string developerPayload)
	{
		s_Refused.Add(id);
		if (s_Host == null)
		{
			s_Host = new GameObject("Unibill");
			UnityEngine.Object.DontDestroyOnLoad(s_Host);
			s_Host.AddComponent<UnibillHost>();
		}
	}

	internal static void RaiseRefused()
	{
		string[] refused = s_Refused.ToArray();
		s_Refused.Clear();
		foreach (string id in refused)
		{
			if (onPurchaseFailed != null)
				onPurchaseFailed(new PurchaseFailedEvent(GetPurchasableItemById(id), PurchaseFailureReason.BillingUnavailable));
		}
	}

	// For tests only (nothing in the game calls it): completes a purchase of a known product with the given receipt,
	// in place of the store's refusal of a purchase of it still to come.
	public static void TestCompletePurchase(string id, string receipt)
	{
		PurchasableItem item = GetPurchasableItemById(id);
		if (item == null)
			throw new ArgumentException("unknown product: " + id);
		s_Refused.Remove(id);
		if (onPurchaseCompleteEvent != null)
			onPurchaseCompleteEvent(new PurchaseEvent(item, receipt));
	}
}

internal class UnibillHost : MonoBehaviour
{
	void Update()
	{
		Unibiller.RaiseRefused();
	}
}
