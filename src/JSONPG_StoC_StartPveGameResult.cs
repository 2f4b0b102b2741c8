/// <summary>
/// 開始進行PVE戰鬥回復(S)
/// </summary>
public class JSONPG_StoC_StartPveGameResult
{
    public int                        PKID = 2501;
    public ENUM_StartPveGameResult    emResult;
    /// <summary>
    /// 0 previews the rival and 1 enters combat. Other values change nothing.
    /// </summary>
    public int                        iType;
    public int                        iTmpID;
    public int                        iPveRoleDBID;
    /// <summary>
    /// Compared with the time saved at preview.
    /// </summary>
    public uint                       uiLastLogoutTime;
}
