//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Building state (S_BuildingData.state, RoleBuildingData emState): being built, upgrading, finished.
/// Building treats states from Upgrade on as a finished building, so Upgrade comes after Build and
/// before Normal. The other spellings the code uses for a building under construction are aliases of Build.
/// </summary>
public enum ENUM_BuildingState
{
    ENUM_BuildingState_Build = 0,
    ENUM_BuildingState_Upgrade,
    ENUM_BuildingState_Normal,
    ENUM_BuildingState_Disable,
    ENUM_BuildingState_Destroyed,

    // 建造中 under other names (GUIBuilding, C_RoleDataEx and the guide check call it None)
    ENUM_BuildingState_None = ENUM_BuildingState_Build,
    ENUM_BuildingState_Construct = ENUM_BuildingState_Build,
    ENUM_BuildingState_Construction = ENUM_BuildingState_Build,
    ENUM_BuildingState_Constructing = ENUM_BuildingState_Build,
    ENUM_BuildingState_Create = ENUM_BuildingState_Build,
    ENUM_BuildingState_Init = ENUM_BuildingState_Build,
    ENUM_BuildingState_Incomplete = ENUM_BuildingState_Build,
    // GUIHUDFight counts a temple that is "Completed" or upgrading one level below its template, as for Build.
    ENUM_BuildingState_Completed = ENUM_BuildingState_Build,
}
