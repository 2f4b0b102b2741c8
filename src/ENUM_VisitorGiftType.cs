//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_VisitorGiftType
{
    /// <summary>
    /// ItemmallPoint is 0 here, while ENUM_GiftType gives it 1; the four EP types here run from 3
    /// to 6.
    /// </summary>
    ENUM_VisitorGiftType_ItemmallPoint = 0,
    ENUM_VisitorGiftType_Gold,
    ENUM_VisitorGiftType_SP,
    ENUM_VisitorGiftType_EP_STR,
    ENUM_VisitorGiftType_EP_AGI,
    ENUM_VisitorGiftType_EP_INT,
    ENUM_VisitorGiftType_EP_ETC,
}
