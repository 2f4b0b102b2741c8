//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Unit types (Unit table Type, packet emType). C_RoleDataEx tests ranges: buildings are Castle to
/// BuildingEnd, defence buildings Tower to Rampart, function buildings Barrack to FunctionEnd (its
/// GetFunctionBuildingData also finds SummonTower and Temple), business buildings Mine to Factory.
/// Deco, traps, roads and land are not buildings.
/// </summary>
public enum ENUM_UnitType
{
    ENUM_UnitType_NULL = 0,
    ENUM_UnitType_Null = ENUM_UnitType_NULL,
    ENUM_UnitType_None = ENUM_UnitType_NULL,

    ENUM_UnitType_Landform,         // 地皮
    ENUM_UnitType_Road,             // 道路
    ENUM_UnitType_Deco,             // 裝飾
    ENUM_UnitType_Trap,             // 陷阱

    // 建築 [Castle, BuildingEnd]
    ENUM_UnitType_Castle,           // 主堡
    ENUM_UnitType_Teleport,         // 傳送門

    // 防禦建築 [Tower, Rampart]
    ENUM_UnitType_Tower,
    ENUM_UnitType_Bunker,
    ENUM_UnitType_Rampart,

    // 功能建築 [Barrack, FunctionEnd]
    ENUM_UnitType_Barrack,
    ENUM_UnitType_SummonTower,
    ENUM_UnitType_Temple,
    ENUM_UnitType_TrainingRoom,
    ENUM_UnitType_Guild,
    ENUM_UnitType_Hospital,
    ENUM_UnitType_Blacksmith,
    ENUM_UnitType_Colosseum,
    ENUM_UnitType_ShoeStore,
    ENUM_UnitType_FunctionEnd,

    // 生產建築 [Mine, Factory]
    ENUM_UnitType_Mine,
    ENUM_UnitType_Gold,             // 金屋
    ENUM_UnitType_SP,               // 菁英聖殿
    ENUM_UnitType_Factory,

    ENUM_UnitType_BuildingEnd,

    ENUM_UnitType_MapExpand,        // 地圖擴建
    ENUM_UnitType_RoadExpand,       // 道路擴建
}
