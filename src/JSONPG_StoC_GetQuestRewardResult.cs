/// <summary>
/// 取得任務目標獎勵回應(S)
/// </summary>
public class JSONPG_StoC_GetQuestRewardResult
{
    public ENUM_GetQuestRewardResult emResult;
    public int iPos;
    /// <summary>
    /// Packet ID 551. The request class JSONPG_CtoS_GetQuestReward uses 550.
    /// </summary>
    public int PKID = 551;
}
