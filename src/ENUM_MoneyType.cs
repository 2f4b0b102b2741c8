//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Currency types. Their names are strings 900 + value (MinoLinUtility.GetMoneyStringByType).
/// </summary>
public enum ENUM_MoneyType
{
    ENUM_MoneyType_Priceless = 0,
    ENUM_MoneyType_Gold = 1,
    ENUM_MoneyType_SP = 2,
    ENUM_MoneyType_ItemMallPoint = 3,
    ENUM_MoneyType_Coupon = 4,
    ENUM_MoneyType_Cash = 5,
}
