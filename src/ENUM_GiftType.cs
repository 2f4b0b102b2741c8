//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Gift types (GiftBox table GiftType_n). The four evolution-point chips follow in a row from 7:
/// SpriteHelper shows Icon_StarChip(value - 7) and GUIItemMall uses string 1432 + (value - EP_STR).
/// </summary>
public enum ENUM_GiftType
{
    ENUM_GiftType_Null = 0,
    ENUM_GiftType_ItemmallPoint,
    ENUM_GiftType_Gold,
    ENUM_GiftType_SP,
    ENUM_GiftType_GachaTicket,
    ENUM_GiftType_Item,
    ENUM_GiftType_Citizen,
    ENUM_GiftType_EP_STR = 7,
    ENUM_GiftType_EP_AGI,
    ENUM_GiftType_EP_INT,
    ENUM_GiftType_EP_ETC,
}
