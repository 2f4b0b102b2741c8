//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Values of S_ItemMall_Tmp.Show: 0 hides the product (the item mall skips Show == 0).
/// </summary>
public enum ItemMallProduct
{
    ItemMall_NoShow = 0,
}
