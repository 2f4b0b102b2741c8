//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_GachaType
{
    ENUM_GachaType_General = 0,
    ENUM_GachaType_Citizen = ENUM_GachaType_General,
    ENUM_GachaType_Citizen_GM,
    ENUM_GachaType_Citizen_GiftBox,
    ENUM_GachaType_GiftBox,
}
