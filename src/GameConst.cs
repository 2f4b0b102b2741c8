/// <summary>
/// Game constants.
/// </summary>
public static class GameConst
{
    /// <summary>
    /// Building upgrades that can run at once; S_RoleData.offlineFinishBuildings has one slot each.
    /// </summary>
    public const int MAX_UPGRADE_DO_IN_PARALLEL = 5;
}
