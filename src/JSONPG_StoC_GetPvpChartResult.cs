/// <summary>
/// 取得PVP隊伍資料回復(S)
/// </summary>
public class JSONPG_StoC_GetPvpChartResult
{
    public int                        PKID = 701; 
    /// <summary>
    /// On success the handler finishes loading the rank data and opens the rank menu.
    /// </summary>
    public ENUM_GetPvpChartResult     emResult;                   
}
