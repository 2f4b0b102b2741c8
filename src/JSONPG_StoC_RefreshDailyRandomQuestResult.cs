/// <summary>
/// 刷新隨機目標回應(S)
/// </summary>
public class JSONPG_StoC_RefreshDailyRandomQuestResult
{
    public ENUM_RefreshDailyRandomQuestResult emResult;
    public int iPos;
    /// <summary>
    /// Packet ID 553. The request JSONPG_CtoS_RefreshDailyRandomQuest uses 552.
    /// </summary>
    public int PKID = 553;
}
