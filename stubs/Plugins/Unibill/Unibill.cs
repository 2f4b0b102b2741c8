// Stand-in for the Unibill in-app purchase plug-in: billing answers unpaid. It initialises with the products it is
// given (no store prices), and every purchase fails; only a test's call to Unibiller.TestCompletePurchase completes one.
using System;
using System.Collections.Generic;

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
	SUCCESS,
	CRITICAL_ERROR
}

// Configuration errors; the stand-in has none.
public enum UnibillError
{
}

public enum PurchaseFailureReason
{
	PaymentDeclined,
	BillingUnavailable
}

public class PurchasableItem
{
	public PurchasableItem(string id)
	{
		Id = id;
		LocalId = id;
		name = id;
		localizedPriceString = string.Empty;
		isoCurrencySymbol = string.Empty;
	}

	public string Id { get; private set; }
	public string LocalId { get; private set; }
	public string name { get; private set; }
	// No store is reachable, so no price is known.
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
	static readonly List<PurchasableItem> s_Items = new List<PurchasableItem>();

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
		get { return new UnibillError[0]; }
	}

	public static void Initialise(List<Unibill.ProductDefinition> products)
	{
		s_Items.Clear();
		if (products != null)
		{
			foreach (Unibill.ProductDefinition product in products)
			{
				if (GetPurchasableItemById(product.Id) == null)
					s_Items.Add(new PurchasableItem(product.Id));
			}
		}
		if (onBillerReady != null)
			onBillerReady(UnibillState.SUCCESS);
	}

	public static PurchasableItem GetPurchasableItemById(string id)
	{
		return s_Items.Find(item => item.Id == id);
	}

	// Unpaid: every purchase fails.
	public static void initiatePurchase(string id, string developerPayload)
	{
		if (onPurchaseFailed != null)
			onPurchaseFailed(new PurchaseFailedEvent(GetPurchasableItemById(id), PurchaseFailureReason.BillingUnavailable));
	}

	// For tests only (nothing in the game calls it): completes a purchase of a known product with the given receipt.
	public static void TestCompletePurchase(string id, string receipt)
	{
		PurchasableItem item = GetPurchasableItemById(id);
		if (item == null)
			throw new ArgumentException("unknown product: " + id);
		if (onPurchaseCompleteEvent != null)
			onPurchaseCompleteEvent(new PurchaseEvent(item, receipt));
	}
}
