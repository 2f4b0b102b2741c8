/// <summary>
/// 修改任務目標資料(C)
/// </summary>
public class JSONPG_CtoS_UpdateQuestData 
{
    public int iPos;
    public int iProgress;
    public ENUM_QuestState emState;
    /// <summary>
    /// Packet ID 554. The server's JSONPG_StoC_UpdateQuestDataResult reply carries 555.
    /// </summary>
    public int PKID = 554;
}
