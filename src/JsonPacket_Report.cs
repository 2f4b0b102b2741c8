/*
 * Defines JSON payloads for combat-record sharing: a client request to share a replay, a server
 * notice that a god power finished, and a server push of a shared guild combat record. The share
 * request and the pushed record carry the same combat summary: score, rewards, levels, ten
 * attacking troop template slots and the rival's details. The pushed record adds who shared it,
 * its type and when. Combat IDs and timestamps travel as strings.
 */
using UnityEngine;

//Client To Server 請求戰鬥回放
public class _JSONPG_CtoS_ShareReplay/*2700*/
{
	public int				iType;				
	public string			uiCombatDBID;		
	public string			CreateTime;			
	public int				iScore;				
	public int				iDamagePercent;		
	public int				iGotGold;			
	public int				iGotSP;				
	public int				iGotPvpExp;			
	public int				iBonusTmpID;			  	
	public int				iGameLv;			
	public int				iPvpExp;			
	/// <summary>
	/// Ten fixed troop template slots, numbered 0 to 9, stand in place of an array.
	/// </summary>
	public int				iAtkTroopTmpID0;	
	public int				iAtkTroopTmpID1;	
	public int				iAtkTroopTmpID2;	
	public int				iAtkTroopTmpID3;	
	public int				iAtkTroopTmpID4;	
	public int				iAtkTroopTmpID5;	
	public int				iAtkTroopTmpID6;	
	public int				iAtkTroopTmpID7;	
	public int				iAtkTroopTmpID8;	
	public int				iAtkTroopTmpID9;	
	public int				iValue;				
	public int				iRivalRoleDBID;
	public string			strRivalRoleName;
	public string			strRivalOpenID;
	public string			strRivalGuildName;	//對手戰隊名稱
	public int				iRivalGuildIcon1;	//對手戰隊Icon1
	public int				iRivalGuildIcon2;	//對手戰隊Icon2
	public int				iRivalGuildIcon3;	//對手戰隊Icon3
	public int				iRivalGameLv;		//對手遊戲等級
	public int				iRivalPvpExp;		//對手PvP經驗值	
	public int PKID = 2700; //ENUM_JSONPG_CtoS_ShareReplay
}

#region SrocToClient

//S->C 神力完成
public class JSONPG_StoC_GodPowerCompleted/*348*/
{
	public ENUM_GodPowerCompletedType emType;
	public int				iGUID;
	public int PKID = 348;//ENUM_JSONPG_StoC_GodPowerCompleted
}

//S->C 聯盟戰鬥紀錄
public class JSONPG_StoC_ShareCombatHistory/*3114*/
{
	/// <summary>
	/// This ID is a string here but a ulong in S_ShareCombatHistory, so filling one from the other
	/// needs a conversion.
	/// </summary>
	public string			uiDataID;	
	public int				iRoleDBID;
	public string			strRoleName;
	public string			strOpenID;
	public int				iType;
	/// <summary>
	/// ShareTime and CreateTime are strings on the wire, while S_ShareCombatHistory keeps ShareTime
	/// as a DateTime.
	/// </summary>
	public string			ShareTime;	
	public string			uiCombatDBID;		
	public string			CreateTime;			
	public int				iScore;				
	public int				iDamagePercent;		
	public int				iGotGold;			
	public int				iGotSP;				
	public int				iGotPvpExp;			
	public int				iBonusTmpID;
	public int				iGameLv;			
	public int				iPvpExp;			
	public int				iAtkTroopTmpID0;	
	public int				iAtkTroopTmpID1;	
	public int				iAtkTroopTmpID2;	
	public int				iAtkTroopTmpID3;	
	public int				iAtkTroopTmpID4;	
	public int				iAtkTroopTmpID5;	
	public int				iAtkTroopTmpID6;	
	public int				iAtkTroopTmpID7;	
	public int				iAtkTroopTmpID8;	
	public int				iAtkTroopTmpID9;	
	public int				iValue;				
	public int				iRivalRoleDBID;
	public string			strRivalRoleName;
	public string			strRivalOpenID;
	public string			strRivalGuildName;	//對手戰隊名稱
	public int				iRivalGuildIcon1;	//對手戰隊Icon1
	public int				iRivalGuildIcon2;	//對手戰隊Icon2
	public int				iRivalGuildIcon3;	//對手戰隊Icon3
	public int				iRivalGameLv;		//對手遊戲等級
	public int				iRivalPvpExp;		//對手PvP經驗值	
	
	public int PKID = 3114; //ENUM_JSONPG_StoC_ShareCombatHistory
};

#endregion
