/// <summary>
/// IAPSystem purchase success: item ID, store receipt, and the parsed receipt (or null/empty).
/// </summary>
public delegate void PurchaseSuccessCallback(string ID, string Receipt, object pReceiptInfo);
