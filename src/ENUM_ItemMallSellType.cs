//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Item mall tabs, in the order of the tab buttons (the selected index is cast to this).
/// Special is last: the tab arrays are sized Special + 1.
/// </summary>
public enum ENUM_ItemMallSellType
{
    Goods = 0,
    Protect,
    IAP,
    Special,
}
