/// <summary>
/// 取得任務目標獎勵(C)
/// </summary>
public class JSONPG_CtoS_GetQuestReward 
{
    /// <summary>
    /// Position of the quest slot whose reward is being claimed.
    /// </summary>
    public int iPos;
    public int PKID = 550;
}
