/// <summary>
/// PVP隊伍資料(S)
/// </summary>
public class JSONPG_StoC_PvpChart
{
    /// <summary>
    /// Each packet carries one ranking row, which the handler copies field by field into a new
    /// S_PVPChart.
    /// </summary>
    public int                     PKID = 709;  
    /// <summary>
    /// Compared with ENUM_PvpChart_Normal. Every other value, known or not, puts the row in the top
    /// rank list.
    /// </summary>
    public int                     iType;        // 列表類別(ENUM_PvpChart)

    // 以下資料的初始預設值可見class S_PVPChart

    public int                     iRank;                                   // 排名名次
    public int                     iPvpExp;                                 // PVP經驗值

    /// <summary>
    /// Identity and display fields follow, copied unchanged into the S_PVPChart.
    /// </summary>
    public int                     iRoleDBID;
    public string                  strRoleName;
    public string                  strOpenID;
    public string                  strGuildName;
    
    public int                     iIcon1;
    public int                     iIcon2;   
    public int                     iIcon3;   
    public int                     iGameLv;
}
