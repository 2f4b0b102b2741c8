/// <summary>
/// 修改任務目標資料回應(S)
/// </summary>
public class JSONPG_StoC_UpdateQuestDataResult
{
    public ENUM_UpdateQuestDataResult emResult;
    public int iPos;
    /// <summary>
    /// Packet ID 555. JSONPG_CtoS_UpdateQuestData uses 554 for the request.
    /// </summary>
    public int PKID = 555;
}
