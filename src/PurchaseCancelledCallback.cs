/// <summary>
/// IAPSystem purchase cancelled by the user.
/// </summary>
public delegate void PurchaseCancelledCallback(string ID);
