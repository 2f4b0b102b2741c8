/// <summary>
/// Common names shared with the server side.
/// </summary>
public static class GaaSCommon
{
    public static class GAME_VERSION
    {
        public const ENUM_GameVersion ENUM_GAME_VERSION_TEST = ENUM_GameVersion.ENUM_GameVersion_Test;
    }
}
