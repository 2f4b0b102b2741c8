/*
 * Sends the two PK requests, deploying a defending citizen and fetching a PK rival, and handles
 * the server's replies to them. Each static sender checks the role's colosseum building, then
 * checks either the chosen citizen or that defenders are deployed, sends the packet and shows
 * GUIWaitServerResponse. Each reply handler closes that dialog. On failure a reply handler shows a
 * message box with the numeric result code and stops. A successful deploy refreshes the bunker and
 * mini citizen list if they are open, and a successful rival lookup is handed to pkManager.
 */
using UnityEngine;
using System;
using GameFramework;

/// <summary>
/// PKSystem相關功能 処理Server端回應與送出需求
/// </summary>
public class JsonSlot_PK : BaseHandler
{
    public JsonSlot_PK(NetGameApplication gameApplication)
        :	base( gameApplication )
    {
    }

    /// <summary>
    /// Binds each reply packet ID to its class type and handler, so the handler receives an object
    /// already deserialized as that type.
    /// </summary>
    protected override void initServerHandler()
    {
         registerServerListener(PacketID.ENUM_JSONPG_StoC_PKDefCitizenDeployResult , typeof(JSONPG_StoC_PKDefCitizenDeployResult  ) , new VeldavelServerService.ReceivedDataDelegate(_JSONPG_StoC_PKDefCitizenDeployResult ));       
         registerServerListener(PacketID.ENUM_JSONPG_StoC_GetPKRivalResult         , typeof(JSONPG_StoC_GetPKRivalResult          ) , new VeldavelServerService.ReceivedDataDelegate(_JSONPG_StoC_GetPKRivalResult         ));       
    }

    /// <summary>
    /// [PKSC_] 
    /// </summary>
    private void _JSONPG_StoC_PKDefCitizenDeployResult( object data ) 
    {
        Singleton<GUIWaitServerResponse>.instance.CloseEX();
        JSONPG_StoC_PKDefCitizenDeployResult jsonOB = data as JSONPG_StoC_PKDefCitizenDeployResult;
        
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        // On any non-success code the message is string 7135 followed by string 7106 formatted
        // with the numeric code. The early return skips all UI refreshes.
        if(jsonOB.emResult != ENUM_PKDefCitizenDeployResult.ENUM_PKDefCitizenDeployRs_Success)
        {
            string msg = GameDataDB.StrID(7135) + string.Format(GameDataDB.StrID(7106), (int)jsonOB.emResult);        
            Singleton<GUIMessageBox>.instance.Show(msg, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);   
            return;
        }

        // 更新陣形界面
        if(Singleton<GUIPKBunker>.instance.gameObject.activeInHierarchy)
        {
            // Positions group by tens, so for example pos 23 gives army type 2.
            int armyType = jsonOB.iPos/10;            
            // Closing and reopening the bunker rebuilds it for the army type of the changed
            // position.
            Singleton<GUIPKBunker>.instance.Close();
            Singleton<GUIPKBunker>.instance.Open(0, armyType);            
        }

        // 更新居民清單
        if(Singleton<GUICitizenListNew_Mini>.instance.gameObject.activeInHierarchy)
        {
            // Moves the mini list's selection to the slot of the citizen the server reports as
            // deployed.
            Singleton<GUICitizenListNew_Mini>.instance.m_CitizenListDynamicListController.SetSelectSlotIDByGUID(jsonOB.iCitizenGUID);
        }
    }

    /// <summary>
    /// [PKSC_] 
    /// </summary>
    private void _JSONPG_StoC_GetPKRivalResult( object data ) 
    {
        Singleton<GUIWaitServerResponse>.instance.CloseEX();
        JSONPG_StoC_GetPKRivalResult jsonOB = data as JSONPG_StoC_GetPKRivalResult;

        if(jsonOB.emResult != ENUM_GetPKRivalResult.ENUM_GetPKRivalRs_Success)
        {
            string msg = string.Empty;
            
            // Shutdown gets its own message, string 7137. Every other failure shows string 7136
            // plus the formatted numeric code.
            switch(jsonOB.emResult)
            {
                case ENUM_GetPKRivalResult.ENUM_GetPKRivalRs_SysShutdown: { msg = GameDataDB.StrID(7137); break; }                
                default: { msg = GameDataDB.StrID(7136) + string.Format(GameDataDB.StrID(7106), (int)jsonOB.emResult); break; }
            }            
            
            Singleton<GUIMessageBox>.instance.Show(msg, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);   
            return;
        }

        // Only a successful result reaches pkManager, which continues the rival flow with the
        // reply.
        Project2App.instance.pkManager.OnGetPKRivalDone(jsonOB);     
    }

    /// <summary> 
    /// [PKCS]佈署防守居民 
    /// </summary>
    static public bool PKDefCitizenDeploy(ENUM_PKDefCitizenDeployType type, int pos, int citizenGUID) 
    {
        // Checks run in order: colosseum building data, its unit template, its lock state, the
        // citizen's data, the citizen's template and the citizen type. The first failure shows a
        // debug box and returns false, and nothing is sent.
        S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Colosseum);
        if (buildingData == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得建築物資料", "JSONPG_CtoS_BarrackDeploy Failed!", ENUM_MessageBoxType.OK);
            return false;
        }
        S_Unit_Tmp buildingTmp = GameDataDB.UnitDB.GetData(buildingData.tmpID);
        if (buildingTmp == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得場景單位樣版", "JSONPG_CtoS_BarrackDeploy Failed!", ENUM_MessageBoxType.OK);
            return false;
        }
        if (buildingData.state == ENUM_Unit_State.ENUM_Unit_State_Lock)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("建築物狀態不正確", "JSONPG_CtoS_BarrackDeploy Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_CitizenData citizenData = Project2App.instance.roleSystem.GetRoleData().citizenData[citizenGUID];
        if (citizenData == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得居民資料", "JSONPG_CtoS_BarrackDeploy Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_Citizen_Tmp citizenTmp = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
        if (citizenTmp == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得居民樣版", "JSONPG_CtoS_BarrackDeploy Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // Citizens of the STUFF type cannot be deployed as defenders.
        if (citizenTmp.Type == ENUM_CitizenType.ENUM_CitizenType_STUFF)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("居民類型錯誤", "JSONPG_CtoS_BarrackDeploy Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        JSONPG_CtoS_PKDefCitizenDeploy jsonOB = new JSONPG_CtoS_PKDefCitizenDeploy();
        jsonOB.emType = type;
        jsonOB.iPos = pos;
        jsonOB.iCitizenGUID = citizenGUID; 
        // A true return means the request went out, not that the deploy succeeded. The result
        // comes later in _JSONPG_StoC_PKDefCitizenDeployResult.
        VeldavelServerService.send(jsonOB);
        // Opened after sending and closed by the reply handler with CloseEX.
        Singleton<GUIWaitServerResponse>.instance.Show();
        return true;
    }

    /// <summary> 
    /// [PKCS]取得PK對手 
    /// </summary>
    static public bool GetPKRival(int lastRoleDBID) 
    {
        // Applies the same three colosseum building checks as PKDefCitizenDeploy.
        S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Colosseum);
        if (buildingData == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得建築物資料", "JSONPG_CtoS_GetPKRival Failed!", ENUM_MessageBoxType.OK);
            return false;
        }
        S_Unit_Tmp buildingTmp = GameDataDB.UnitDB.GetData(buildingData.tmpID);
        if (buildingTmp == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得場景單位樣版", "JSONPG_CtoS_GetPKRival Failed!", ENUM_MessageBoxType.OK);
            return false;
        }
        if (buildingData.state == ENUM_Unit_State.ENUM_Unit_State_Lock)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("建築物狀態不正確", "JSONPG_CtoS_GetPKRival Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // A rival can be requested only after CheckHavePKDefCitizen reports deployed defenders.
        if (Project2App.instance.roleSystem.GetRoleData().CheckHavePKDefCitizen() == false)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("尚未佈署防守居民", "JSONPG_CtoS_GetPKRival Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        JSONPG_CtoS_GetPKRival jsonOB = new JSONPG_CtoS_GetPKRival();
        // Passed to the server unchanged in the request.
        jsonOB.iLastRoleDBID = lastRoleDBID;
        VeldavelServerService.send(jsonOB);
        // The wait dialog stays up until _JSONPG_StoC_GetPKRivalResult closes it.
        Singleton<GUIWaitServerResponse>.instance.Show();
        return true;
    }
}
