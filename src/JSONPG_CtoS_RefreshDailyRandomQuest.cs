/// <summary>
/// 刷新隨機目標(C)
/// </summary>
public class JSONPG_CtoS_RefreshDailyRandomQuest 
{
    /// <summary>
    /// Position of the daily random quest slot to refresh.
    /// </summary>
    public int iPos;
    public int PKID = 552;
}
