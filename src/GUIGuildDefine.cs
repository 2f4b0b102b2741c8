/// <summary>
/// Holds guild flag limits: three flag, icon and frame types each.
/// </summary>
public class GUIGuildDefine
{
    #region GuildFlag
    public const int FLAG_MAX_TYPE = 3;
    public const int FLAG_ICON_MAX_TYPE = 3;
    public const int FLAG_FRAME_MAX_TYPE = 3;
    #endregion
}
