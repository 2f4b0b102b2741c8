/// <summary>
/// Null is 0; Time, Gold and SP take 1 to 3, and Max is 4.
/// </summary>
public enum ENUM_ResourceBuyType
{
    ENUM_ResourceBuy_Null = 0,
    ENUM_ResourceBuy_Time,
    ENUM_ResourceBuy_Gold,
    ENUM_ResourceBuy_SP,
    ENUM_ResourceBuy_Max
}
