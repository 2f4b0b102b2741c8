//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Item mall GUID of the ten-pull ticket; ticket entries above it need the ticket item.
/// </summary>
public enum ENUM_Coupon
{
    TenPull = 100,
}
