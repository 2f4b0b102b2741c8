/// <summary>
/// Server端已完成傳送PvE戰鬥相關資料(S)
/// </summary>
public class JSONPG_StoC_SendPveGameDataDone
{
    public int        PKID = 2502;
    /// <summary>
    /// The handler ignores the packet unless this equals the defender DBID in the current combat
    /// data.
    /// </summary>
    public int        iPveRoleDBID;
}
