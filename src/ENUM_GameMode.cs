//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// MapManager mode. Manage is 0 (MapManager tests m_GameMode == 0 for the main city); the
/// switches list Manage, Combat, Visit in that order.
/// </summary>
public enum ENUM_GameMode
{
    ENUM_GameMode_Manage = 0,    // 自己的城(管理模式)
    ENUM_GameMode_Combat,        // 戰鬥
    ENUM_GameMode_Visit,         // 拜訪別人的城
    ENUM_GameMode_PK,            // PK

    // Other names the code uses for the player's own town.
    ENUM_GameMode_Normal = ENUM_GameMode_Manage,
    ENUM_GameMode_MyCastle = ENUM_GameMode_Manage,
    ENUM_GameMode_City = ENUM_GameMode_Manage,
    ENUM_GameMode_Build = ENUM_GameMode_Manage,
    // MapManager.EnterManageModeShow and SetupAllBizLocationLv use this for the own town too.
    GameMode_Combat = ENUM_GameMode_Manage,
}
