//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_GachaType
{
    ENUM_GachaType_General = 0,
    ENUM_GachaType_Citizen_GM,
    ENUM_GachaType_Citizen_GiftBox,
    ENUM_GachaType_GiftBox,

    // A citizen summon: JsonSlot_ItemMall and GUISummonAni call it Citizen, GUISummonResult calls it General.
    ENUM_GachaType_Citizen = ENUM_GachaType_General,
}
