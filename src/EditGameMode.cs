/// <summary>
/// MapManager modes as JsonSlot_Farm names them. PVE is the player's own town (the manage mode),
/// where Building objects exist; during combat a finished building is queued instead.
/// </summary>
public static class EditGameMode
{
    public const ENUM_GameMode PVE = ENUM_GameMode.ENUM_GameMode_Manage;
}
