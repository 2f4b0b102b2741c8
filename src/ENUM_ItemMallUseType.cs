//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// What an item mall purchase is used for. The client sends it as iValue3 and reads it back
/// from the result, so only the client needs these numbers.
/// </summary>
public enum ENUM_ItemMallUseType
{
    NULL = 0,
    BuildingUpgrade,
    BuildingCompleteThenBuildingUpgrad,
    CitizenIntensify,
    TempleGodPowerUpgrade,
    TempleGodPowerCreate,
    TempleGodPowerCreateAll,
    TempleCompleteCreateThenUpgrade,
    TempleCompleteCreateThenLightingUpgrade,
    TempleCompleteUpgradeThenCreate,
    TempleCompleteUpgradeThenCreateAll,
    TempleCompleteUpgradeThenUpgrade,
    TempleCompleteUpgradeThenLightingUpgrade,
    RoadEdit,
    MapExpand,
    RoadExpand,
    BulidNewBuilding,
    BuildingCompleteThenBulidNewConfirm,
    SoulSummon,
    SoulContinuousSummon,
    ItemMallBuyGoldGoods,
    ItemMallBuySoulGoods,
    GuildHireMercenary,
    GuildCreateGuild,
}
