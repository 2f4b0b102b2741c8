/*
 * Loads the PVP ranking list. GetPvpChart sends the request with no local checks and always
 * returns true. Each JSONPG_StoC_PvpChart packet adds one row to either the normal or the top list
 * of m_RankSystem. The JSONPG_StoC_GetPvpChartResult packet either shows an error or marks the
 * download done, updates the rank data and opens the rank menu if it is hidden.
 */
using UnityEngine;
using GameFramework;

/// <summary>
/// PvpChart相關功能 処理Server端回應與送出需求
/// </summary>
public class JsonSlot_PvpChart : BaseHandler
{
    public JsonSlot_PvpChart(NetGameApplication gameApplication)
        :	base( gameApplication )
    {
    }

    protected override void initServerHandler()
    {
        // Registers both packets, the result and the per-row data, with their class types and
        // handlers.
        registerServerListener(PacketID.ENUM_JSONPG_StoC_GetPvpChartResult         , typeof(JSONPG_StoC_GetPvpChartResult          ) , new VeldavelServerService.ReceivedDataDelegate(_JSONPG_StoC_GetPvpChartResult          ));           
        registerServerListener(PacketID.ENUM_JSONPG_StoC_PvpChart                  , typeof(JSONPG_StoC_PvpChart                   ) , new VeldavelServerService.ReceivedDataDelegate(_JSONPG_StoC_PvpChart                   ));           
    }
    
    /// <summary>
    /// [JSONPG_StoC_GetPvpChartResult] 取得Player競技場隊伍Rank列表回復
    /// </summary>
    private void _JSONPG_StoC_GetPvpChartResult( object data ) 
    {
        // Closes the wait dialog, although GetPvpChart itself does not open one.
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        JSONPG_StoC_GetPvpChartResult jsonOB = data as JSONPG_StoC_GetPvpChartResult;
        
        if (jsonOB.emResult != ENUM_GetPvpChartResult.ENUM_GetPvpChartRs_Success)
        {
            string msg = string.Empty;

            // Shutdown shows string 7180. Any other failure shows string 7190 plus string 7106
            // formatted with the numeric code, and nothing is opened.
            if(jsonOB.emResult == ENUM_GetPvpChartResult.ENUM_GetPvpChartRs_SysShutdown)
            {
                msg = GameDataDB.StrID(7180);
            }
            else
            {
                msg = GameDataDB.StrID(7190) + string.Format(GameDataDB.StrID(7106), (int)jsonOB.emResult);                
            }
            
            Singleton<GUIMessageBox>.instance.Show(msg, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);                        
            return;
        }
        
        // 讀取世界Rank資料完成
        Project2App.instance.m_RankSystem.DownloadSucceed();

        // 要先更新資料才能開啓世界Rank畫面
        Project2App.instance.m_RankSystem.UpdateRankData();

        // 開啓世界Rank畫面
        if (Singleton<GUIRankMenu>.instance.gameObject.activeInHierarchy == false)
        {
            // Opened only when hidden, so an open rank menu is not opened again.
            Singleton<GUIRankMenu>.instance.OpenEX();
        }
    }
    
    /// <summary>
    /// [JSONPG_StoC_PvpChart] PVP隊伍資料
    /// </summary>
    private void _JSONPG_StoC_PvpChart( object data ) 
    {        
        // Row packets do not touch the wait dialog or check a result code. Each one is converted
        // and added.
        JSONPG_StoC_PvpChart jsonOB = data as JSONPG_StoC_PvpChart;

        //設定 PvpChart 資料
        S_PVPChart chartNew = new S_PVPChart();
        chartNew.rank       = jsonOB.iRank;               
        chartNew.pvpExp     = jsonOB.iPvpExp;
        chartNew.roleDBID   = jsonOB.iRoleDBID;
        chartNew.roleName   = jsonOB.strRoleName;
        chartNew.openID     = jsonOB.strOpenID;
        chartNew.guildName  = jsonOB.strGuildName;
        chartNew.icon1      = jsonOB.iIcon1;
        chartNew.icon2      = jsonOB.iIcon2;
        chartNew.icon3      = jsonOB.iIcon3;
        chartNew.gameLv     = jsonOB.iGameLv;

        // 加入World Rank資料
        if (jsonOB.iType == (int)ENUM_PvpChart.ENUM_PvpChart_Normal)
        {  
            // Rows typed Normal go to the normal list.
            Project2App.instance.m_RankSystem.AddNormalRankData(chartNew); 
        }
        else  // ENUM_PvpChart.ENUM_PvpChart_Top
        {
            // Any other iType, including unexpected values, goes to the top list.
            Project2App.instance.m_RankSystem.AddTopRankData(chartNew);     
        }
    }
    
    /// <summary>
    /// [Client端需求] 取得Player競技場隊伍Rank列表
    /// </summary>
    static public bool GetPvpChart() 
    {
        JSONPG_CtoS_GetPvpChart req = new JSONPG_CtoS_GetPvpChart();
        VeldavelServerService.send(req);   
        // Returns true after sending. Success or failure is reported later by the result packet.
        return true;
    }
}
