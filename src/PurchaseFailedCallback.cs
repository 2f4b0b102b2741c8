using Unibill;

/// <summary>
/// IAPSystem purchase failure: item ID and the store errors (null when there are none).
/// </summary>
public delegate void PurchaseFailedCallback(string ID, UnibillError[] Errors);
