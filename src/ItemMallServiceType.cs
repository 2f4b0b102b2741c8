/// <summary>
/// Item mall service types as IAPSystem names them. A product bought with real money gives item
/// mall points, so GetItem is the PaymentItemmallPoint service that GUIItemMall lists as IAP.
/// </summary>
public static class ItemMallServiceType
{
    public const ENUM_ItemMallServiceType ItemMall_GetItem = ENUM_ItemMallServiceType.ENUM_IMService_PaymentItemmallPoint;
}
