/// <summary>
/// 取得Player競技場隊伍Rank列表(C)
/// </summary>
public class JSONPG_CtoS_GetPvpChart
{
    public int PKID = 700; 
}
