//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Item mall service types (ItemMall table ServiceType). GUISummon lists the summon services as
/// AddSubCitizenMax up to, not including, Upgrade.
/// </summary>
public enum ENUM_ItemMallServiceType
{
    ENUM_IMService_NormalItem = 0,
    ENUM_IMService_PaymentItemmallPoint,
    ENUM_IMService_GiftBox,
    ENUM_IMService_CombatProtect,
    ENUM_IMService_AddMax_Worker,
    ENUM_IMService_AddMax_Citizen,
    ENUM_IMService_AddMax_Road,
    ENUM_IMService_AddMax_BarrackStarLv,
    ENUM_IMService_MapExpand,
    ENUM_IMService_MapExpandBonus,
    ENUM_IMService_GameLvUpgradeBonus,
    ENUM_IMService_PvpDefBonus,
    ENUM_IMService_OpenGiftBox,
    ENUM_IMService_GuildMercenary,

    // 召喚 [AddSubCitizenMax, Upgrade)
    ENUM_IMService_AddSubCitizenMax,
    ENUM_IMService_Gacha_IM,
    ENUM_IMService_Gacha_IMNewbieFree,
    ENUM_IMService_Upgrade,
}
