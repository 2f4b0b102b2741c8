/*
 * Defines the JSON packets for preparing and finishing an event game, plus a handler that sends
 * the requests and reacts to the server's replies. PrepareEventGame checks the slot against the
 * role's event data and the event template, sends the request and shows a wait dialog. The
 * prepare-result handler closes that dialog and, on success, builds an S_CombatData and hands it
 * to combatManager. Type 0 is a preview that stores the rival's last logout time; a later type 1
 * reply compares against that stored time. FinishEventGame sends combat statistics, and the finish
 * handler ends combat only while the map is in combat mode.
 */
using System;
using GameFramework;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Request sent by PrepareEventGame; iPos is an index into the role's event arrays and must lie in
/// 0..4.
/// </summary>
public class JSONPG_CtoS_PrepareEventGame
{
	public int PKID = (int)PacketID.ENUM_JSONPG_CtoS_PrepareEventGame;
	public int iType;
	public int iPos;
	public uint uiLastLogoutTime;
}

/// <summary>
/// CreateTime and uiCombatDBID arrive as strings and are parsed by the handler; emMode is not read
/// there.
/// </summary>
public class JSONPG_StoC_PrepareEventGameResult
{
	public int PKID = (int)PacketID.ENUM_JSONPG_StoC_PrepareEventGameResult;
	public ENUM_PrepareEventGameResult emResult;
	public int iType;
	public uint uiLastLogoutTime;
	public string uiCombatDBID;
	public ENUM_PrepareCombatMode emMode;
	public int iRivalPos;
	public int iAtkRoleDBID;
	public int iResGold;
	public int iResSP;
	public string CreateTime;
	public int iTotalBuildingHP;
	public int iCheckLV;
	public int iDefRoleDBID;
	public string strDefGName;
	public int iDefGIcon1;
	public int iDefGIcon2;
	public int iDefGIcon3;
}

/// <summary>
/// Every field is copied one-to-one from S_FinishCombatData by FinishEventGame.
/// </summary>
public class JSONPG_CtoS_FinishEventGame
{
	public int PKID = (int)PacketID.ENUM_JSONPG_CtoS_FinishEventGame;
	public int iGotGold;
	public int iGotSP;
	public int iScore;
	public int iDamagePercent;
	public int iBCountCan_All;
	public int iBCountCan_Biz;
	public int iBCountCan_Def;
	public int iBCountGot_All;
	public int iBCountGot_Biz;
	public int iBCountGot_Def;
	public int iTroopCost;
	public int iGMCost;
	public int iGPCost;
	public int iIMCost;
	public int iTacticalCostA;
	public int iTacticalCostB;
}

/// <summary>
/// The finish handler reads only emResult from this reply.
/// </summary>
public class JSONPG_StoC_FinishEventGameResult
{
	public int PKID = (int)PacketID.ENUM_JSONPG_StoC_FinishEventGameResult;
	public ENUM_FinishEventGameResult emResult;
	public int iPos;
	public int iAtkRoleDBID;
	public int iDefRoleDBID;
	public int iGotGold;
	public int iGotSP;
	public int iScore;
	public int iDamagePercent;
	public int iBCountValid;
	public int iBCountGot_All;
	public int iBCountGot_Biz;
	public int iBCountGot_Def;
	public int iTroopCost;
	public int iGPCost;
	public int iGMCost;
	public int iIMCost;
	public int iTacticalCostA;
	public int iTacticalCostB;
}

public class JsonSlot_Event : BaseHandler
{
	public JsonSlot_Event( GameFramework.NetGameApplication gameApplication ) : base( gameApplication ) { }

	/// <summary>
	/// Registers both reply types so each packet id is deserialized into its class and routed to
	/// the matching callback.
	/// </summary>
	protected override void initServerHandler()
	{
		registerServerListener( PacketID.ENUM_JSONPG_StoC_PrepareEventGameResult, typeof( JSONPG_StoC_PrepareEventGameResult ), _JSONPG_StoC_PrepareEventGameResult );
		registerServerListener( PacketID.ENUM_JSONPG_StoC_FinishEventGameResult, typeof( JSONPG_StoC_FinishEventGameResult ), _JSONPG_StoC_FinishEventGameResult );
	}

	void _JSONPG_StoC_PrepareEventGameResult( object data )
	{
		JSONPG_StoC_PrepareEventGameResult resultMsg = data as JSONPG_StoC_PrepareEventGameResult;
		// An empty string would make the parses on the success path throw, so empty CreateTime
		// becomes "1900/01/01" and empty uiCombatDBID becomes "0".
		if( 0 == resultMsg.CreateTime.Length ) {
			resultMsg.CreateTime = "1900/01/01";
		}
		if( 0 == resultMsg.uiCombatDBID.Length ) {
			resultMsg.uiCombatDBID = "0";
		}

		// Closed before the result check, so the wait dialog shown by PrepareEventGame closes on
		// success and on failure alike.
		GUIWaitServerResponse.instance.CloseEX();
		if( resultMsg.emResult == ENUM_PrepareEventGameResult.ENUM_PrepareEventGameRs_Success ) {

			S_CombatData cData = new S_CombatData();
			cData.combatDBID	  = (ulong)ulong.Parse( resultMsg.uiCombatDBID );
			// The mode is always set to Normal here, whatever emMode the server sent.
			cData.mode			  = ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Normal;
			cData.rivalPos		  = resultMsg.iRivalPos;
			cData.atkRoleDBID		  = resultMsg.iAtkRoleDBID;
			cData.resGold			  = resultMsg.iResGold;
			cData.resSP			  = resultMsg.iResSP;
			cData.createTime		  = System.DateTime.Parse( resultMsg.CreateTime );
			cData.totalBuildingHP = resultMsg.iTotalBuildingHP;
			cData.checkLV         = resultMsg.iCheckLV;
			cData.defRoleDBID		  = resultMsg.iDefRoleDBID;
			cData.defGName        = resultMsg.strDefGName;
			cData.defGIcon1       = resultMsg.iDefGIcon1;
			cData.defGIcon2       = resultMsg.iDefGIcon2;
			cData.defGIcon3       = resultMsg.iDefGIcon3;
			cData.combatMode	  = ENUM_CombatSysType.ENUM_CombatSys_Event;
			
			// Preview: the combat data is always initialized, and the rival logout time is stored
			// for the type 1 comparison below.
			if( 0 == resultMsg.iType ) {
				cData.isPreview = true;
				Project2App.instance.combatManager.InitCombatData( cData, false );
				Project2App.instance.combatManager.RivalLastLogoutTime = resultMsg.uiLastLogoutTime;
			}
			else if( 1 == resultMsg.iType ) {
				GUIWaitServerResponse.instance.LogItemMallPointTransfer( 2404 );
				cData.isPreview = false;
				if( Project2App.instance.combatManager.RivalLastLogoutTime != resultMsg.uiLastLogoutTime ) {
					Project2App.instance.combatManager.InitCombatData( cData, false );
					Project2App.instance.combatManager.NeedReload = true;
				}
				else {
					Project2App.instance.combatManager.NeedReload = false;
					Project2App.instance.combatManager.GetCombatData().isPreview = false;
				}
			}

		}
		else {
			// A message is picked per result code, and every code not listed falls back to text
			// 7124.
			string strError = string.Empty;
			switch(resultMsg.emResult) {
				case ENUM_PrepareEventGameResult.ENUM_PrepareEventGameRs_SysShutdown: strError = GameDataDB.StrID( 7125 ); break;
				case ENUM_PrepareEventGameResult.ENUM_PrepareEventGameRs_SysReset:    strError = GameDataDB.StrID( 7126 ); break;
				case ENUM_PrepareEventGameResult.ENUM_PrepareEventGameRs_CheckTimeFail:    strError = GameDataDB.StrID( 7127 ); break;
				default:                                                              strError = GameDataDB.StrID( 7124 ); break;
			}
			// This relies on enum order: every result from PreFailed through FoodNotEnough
			// inclusive also gets its numeric code appended through format string 7106.
			if( (int)resultMsg.emResult >= (int)ENUM_PrepareEventGameResult.ENUM_PrepareEventGameRs_PreFailed &&
			    (int)resultMsg.emResult <= (int)ENUM_PrepareEventGameResult.ENUM_PrepareEventGameRs_FoodNotEnough ) {
				strError += string.Format( GameDataDB.StrID( 7106 ), (int)resultMsg.emResult );
			}
			GUIMessageBox.instance.Show( strError, GameDataDB.StrID( 7101 ), ENUM_MessageBoxType.OK );
		}
		
	}

	/// <summary>
	/// Only emResult is read from this reply, and nothing is done unless the map is in combat mode.
	/// </summary>
	void _JSONPG_StoC_FinishEventGameResult( object data )
	{

		// Closed before the mode check, so the dialog shown by FinishEventGame closes even outside
		// combat.
		GUIWaitServerResponse.instance.CloseEX();
		JSONPG_StoC_FinishEventGameResult resultMsg = data as JSONPG_StoC_FinishEventGameResult;
		if( Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Combat ) {

			if( resultMsg.emResult != ENUM_FinishEventGameResult.ENUM_FinishEventGameRs_Success ) {
				string strError = GameDataDB.StrID( 7128 ) + string.Format( GameDataDB.StrID( 7106 ), (int)resultMsg.emResult );
				GUIMessageBox.instance.Show( strError, GameDataDB.StrID( 7101 ), ENUM_MessageBoxType.OK );
			}

			// Reached on success and on failure, so combat ends either way once the message box is
			// shown.
			GUIHUDFight.instance.EndCombat();
		}
		
	}
	/// <summary>
	/// Returns false without sending when any check fails, showing a debug message box. It returns
	/// true once the request is sent.
	/// </summary>
	public static bool PrepareEventGame( int type, int pos, uint lastLogoutTime )
	{
		// This bound guards the tmpID and progress lookups below, which are both indexed by pos.
		if( pos < 0 || pos >= 5 ) {
			GUIMessageBox.instance.DebugShow( "參數錯誤", "JSONPG_CtoS_PrepareEventGame Failed!", ENUM_MessageBoxType.OK );
			return false;
		}
		int id = Project2App.instance.roleSystem.GetRoleData().eventData.tmpID[pos];
		// Ids of -1 or lower are rejected before the template lookup.
		if( id <= -1 )
		{
			GUIMessageBox.instance.DebugShow( "活動編號不正確", "JSONPG_CtoS_PrepareEventGame Failed!", ENUM_MessageBoxType.OK );
			return false;
		}
		S_Event_Tmp dbPtr = GameDataDB.EventDB.GetData( id );
		if( dbPtr == null ) {
			GUIMessageBox.instance.DebugShow( "無法取得活動樣版", "JSONPG_CtoS_PrepareEventGame Failed!", ENUM_MessageBoxType.OK );
			return false;
		}
		// Example: with MaxHardLv 5, a progress value of 5 or more rejects the request.
		if( Project2App.instance.roleSystem.GetRoleData().eventData.progress[pos] >= dbPtr.MaxHardLv ) {
			GUIMessageBox.instance.DebugShow( "已無可挑戰關卡", "JSONPG_CtoS_PrepareEventGame Failed!", ENUM_MessageBoxType.OK );
			return false;
		}
		var msg = new JSONPG_CtoS_PrepareEventGame(){
			iType	= type,
			iPos	= pos,
			uiLastLogoutTime = lastLogoutTime,
		};

		// The wait dialog opens after sending; _JSONPG_StoC_PrepareEventGameResult closes it.
		VeldavelServerService.send( msg );
		GUIWaitServerResponse.instance.Show();
		GUIWaitServerResponse.instance.SetItemMallPointTransfer();
		return true;
	}	

	/// <summary>
	/// No checks are made, so it always sends and returns true.
	/// </summary>
	public static bool FinishEventGame( S_FinishCombatData finishCombatData )
	{
		var msg = new JSONPG_CtoS_FinishEventGame(){
			iGotGold				= finishCombatData.gotGold,
			iGotSP					= finishCombatData.gotSP,
			iScore					= finishCombatData.score,
			iDamagePercent			= finishCombatData.damagePercent,
			iBCountCan_All			= finishCombatData.bCountCan_All,
			iBCountCan_Biz			= finishCombatData.bCountCan_Biz,
			iBCountCan_Def			= finishCombatData.bCountCan_Def,
			iBCountGot_All			= finishCombatData.bCountGot_All,
			iBCountGot_Biz			= finishCombatData.bCountGot_Biz,
			iBCountGot_Def			= finishCombatData.bCountGot_Def,
			iTroopCost				= finishCombatData.troopCost,
			iGMCost					= finishCombatData.gmCost,
			iGPCost					= finishCombatData.gpCost,
			iIMCost					= finishCombatData.imCost,
			iTacticalCostA			= finishCombatData.tacticalCostA,
			iTacticalCostB			= finishCombatData.tacticalCostB
		};

		VeldavelServerService.send( msg );
		// Closed again by _JSONPG_StoC_FinishEventGameResult.
		GUIWaitServerResponse.instance.Show();
		return true;
	}
}
