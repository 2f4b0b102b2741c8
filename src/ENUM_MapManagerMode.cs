/// <summary>
/// MapManager modes as Citizen names them. Normal is the player's own town (the manage mode);
/// otherwise the citizens belong to the visited host.
/// </summary>
public static class ENUM_MapManagerMode
{
    public const ENUM_GameMode Normal = ENUM_GameMode.ENUM_GameMode_Manage;
}
