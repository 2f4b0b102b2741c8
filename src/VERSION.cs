/// <summary>
/// Game versions as ItemmallSystem names them. VER_BATTLE_01999 is the test build, for which the
/// Facebook app events are not logged (as CombatManager does with GaaSCommon.GAME_VERSION).
/// </summary>
public static class VERSION
{
    public const ENUM_GameVersion VER_BATTLE_01999 = ENUM_GameVersion.ENUM_GameVersion_Test;
}
