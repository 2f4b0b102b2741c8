using UnityEngine;

public class JSONPG_CtoS_StartCombat
{
	public ENUM_CombatSysType emCombatSysType ;			// 戰鬥系統類別
	public int PKID = 2000 ;				// 測試用
}

public class JSONPG_CtoS_DispatchArmy
{
	public ENUM_CombatSysType emCombatSysType ;			// 戰鬥系統類別
	public int[] CitizenGUIDs ;							// 要出戰的部隊
	public int PKID = 2002 ;					// 測試用
}

public class JSONPG_CtoS_CastSkill
{
	public ENUM_CombatSysType emCombatSysType ;			// 戰鬥系統類別
	public int iSkillTmpID ;						// 技能模板ID
	/// <summary>
	/// A caster GUID of -1 is valid only in plan mode.
	/// </summary>
	public int iCasterGUID ;						// 施放者GUID (英雄GUID) , -1 必須為計畫模式才可用
	/// <summary>
	/// Put -1 when there is a single target; -2 means the skill is cast at a coordinate point.
	/// </summary>
	public int[] TargetGUIDs ;						// 目標GUID清單 , 只有一個目標時填 -1 即可 , -2 表示座標點施放
	public int PKID = 2004 ;						// 測試用
}

public class JSONPG_CtoS_UseGodPower
{
	public ENUM_CombatSysType emCombatSysType ;			// 戰鬥系統類別
	public int iPos ;								// 城堡物品欄位置 , 只有計畫模式使用
	public int PKID = 2006 ;						// 測試用
}

public class JSONPG_CtoS_UseGuildMercenary
{
	public ENUM_CombatSysType emCombatSysType ;			// 戰鬥系統類別
	public int iPos ;								// 部隊編號 0.1
	public int PKID = 2007 ;				// 測試用
}

public class JSONPG_CtoS_DestroyUnit
{
	public ENUM_CombatSysType emCombatSysType ;		// 戰鬥系統類別
	public ENUM_CombatDestroyUnitType emType ;		// 被摧毀的物件類型
	public int iGUID ;								// 被摧毀的物件GUID
	/// <summary>
	/// AttackTypes, GUIDs and TotalDmgs are parallel arrays, with one entry per attacker at the
	/// same index.
	/// </summary>
	public ENUM_AttackerType[] AttackTypes ;		// 攻擊者類型
	public int[] GUIDs ;							// 攻擊者GUID
	public int[]	TotalDmgs ;						// 各攻擊者造成的總傷害
	public int PKID = 2008 ;					// 測試用
}

public class JSONPG_CtoS_QuitCombat
{
	public ENUM_CombatSysType emCombatSysType ;		// 戰鬥系統類別
	public int PKID = 2010 ;						// 測試用
}

public class JSONPG_StoC_QuitCombatResult
{
	public ENUM_QuitCombatResult emResult ;			// 離開戰鬥的結果
	public ENUM_CombatSysType emCombatSysType ;		// 戰鬥系統類別
	public int PKID = 2011 ;				// 測試用
}

public class JSONPG_StoC_RequestVerifyCombatData
{
	public ENUM_CombatSysType emCombatSysType ;		// 戰鬥系統類別
	public ENUM_CombatVerifyType emType ;			// 物件類型
	public int iGUID ;							// 物件GUID
	/// <summary>
	/// The client must send this ID back in the matching VerifyData packet so the server can pair
	/// the reply with this request.
	/// </summary>
	public int iRndCheckID ;					// 隨機警備ID
	public int PKID = 2020 ;							// 測試用
}	

public class JSONPG_CtoS_VerifyData_Citizen
{
	public ENUM_CombatSysType emCombatSysType ;		// 戰鬥系統類別
	/// <summary>
	/// 0 is an attacking citizen, 1 is a defending one.
	/// </summary>
	public int iType ;								// 物件類型 0.Attack 1.Defense
	public int iGUID ;								// 物件GUID
	public int iRndCheckID ;						// 隨機警備ID
	public int	MaxHP ;								// 最大HP
	public int	Attack ;							// 普通攻擊力
	public int	Defense ;							// 普通防禦力
	public int	PhysicalAtk_Per ;					// 物理攻擊力(%)
	public int	MagicAtk_Per ;						// 魔法攻擊力(%)
	public int	AirAtk_Per ;						// 空中攻擊力(%)
	public int	GroundAtk_Per ;						// 地面攻擊力(%)
	public int	PhysicalDef_Per ;					// 物理防禦力(%)
	public int	MagicDef_Per ;						// 魔法防禦力(%)
	public int	AirDef_Per ;						// 空中防禦力(%)
	public int	GroundDef_Per ;						// 地面防禦力(%)
	public double	AttackSpeed ;					// 攻速(一定時間內攻擊次數)
	public double	MoveSpeed ;						// 移動速度(一定時間內移動距離)
	public double	SightRange ;					// 視野範圍(直徑 , 以攻城方陣的中心為原點) , 單位:公尺
	public double	AttackRange ;					// 攻擊範圍(直徑 , 以攻城方陣的中心為原點) , 單位:公尺
	public int	Gold ;								// 該士兵掉落的金幣
	public int	SP ;								// 該士兵掉落的精神
	public int PKID = 2022 ;					// 測試用
}

public class JSONPG_CtoS_VerifyData_Building
{
	public ENUM_CombatSysType emCombatSysType ;		// 戰鬥系統類別
	public int iGUID ;								// 物件GUID
	public int iRndCheckID ;						// 隨機警備ID
	public int	MaxHP ;								// 最大HP
	public int	Attack ;							// 普通攻擊力
	public int	Defense ;							// 普通防禦力
	public int	PhysicalAtk_Per ;					// 物理攻擊力(%)
	public int	MagicAtk_Per ;						// 魔法攻擊力(%)
	public int	AirAtk_Per ;						// 空中攻擊力(%)
	public int	GroundAtk_Per ;						// 地面攻擊力(%)
	public int	PhysicalDef_Per ;					// 物理防禦力(%)
	public int	MagicDef_Per ;						// 魔法防禦力(%)
	public int	AirDef_Per ;						// 空中防禦力(%)
	public int	GroundDef_Per ;						// 地面防禦力(%)
	/// <summary>
	/// The building packet uses float for speeds and ranges, while the citizen packet uses double.
	/// Attack range is split into a max and a min.
	/// </summary>
	public float	AttackSpeed ;					// 攻速(一定時間內攻擊次數)
	public float	MoveSpeed ;						// 移動速度(一定時間內移動距離)
	public float	SightRange ;					// 視野範圍(直徑 , 以攻城方陣的中心為原點) , 單位:公尺
	public float	AttackRangeMax ;							// 攻擊範圍(直徑 , 以攻城方陣的中心為原點) , 單位:公尺
	public float	AttackRangeMin ;
	public int PKID = 2023 ;					// 測試用
}

public class JSONPG_CtoS_ReplayKeyData
{
	/// <summary>
	/// Combat DB IDs are sent as strings across all combat packets even though the names start with
	/// "ui".
	/// </summary>
	public string	uiCombatDBID ;			// 戰鬥紀錄 DB ID
	public float	fTime ;					// 發生此筆指令的時間點(第幾秒)
	/// <summary>
	/// The command codes run from 1 to 6. The server-to-client key data uses the same codes and the
	/// same PKID 2030, so the two directions share one packet ID.
	/// </summary>
	public int		iType ;					// 指令類型(1.LayOutUnit 2.LayOutSkill 3.LayOutHero 4.LayOutBuilding 5.DestroyUnit 6.RetreatAll)
	public int		iSourceID ;				// 指令的起源者ID
	public string	strTargetID ;			// 指令指向的目標ID
	public float	fSpot_X ;				// 指令的座標點(世界座標 X軸)
	public float	fSpot_Y ;				// 指令的座標點(世界座標 Y軸)
	public float	fDir_X ;				// 指令朝向(向量 X軸)
	public float	fDir_Y ;				// 指令朝向(向量 Y軸)
	public int PKID = 2030 ;					// 測試用
}

public class JSONPG_CtoS_GetReplay
{
	public string uiCombatDBID ;				// 戰鬥紀錄 DB ID
	public int PKID = 2040 ;						// 測試用
}

public class JSONPG_StoC_GetReplayResult
{
	public ENUM_GetReplayResult emResult ;		// 結果
	public string uiCombatDBID ;				// 戰鬥紀錄 DB ID
	public int PKID = 2041 ;					// 測試用
}

public class JSONPG_StoC_ReplayData
{
	public string	uiCombatDBID ;			// 戰鬥紀錄 DB ID
	public string	CreateTime ;			// 戰鬥日期 DateTime :"yyyy-MM-dd H:mm:ss"
	public int		iResGold ;				// 戰鬥資源攻方可搶金幣
	public int		iResSP ;				// 戰鬥資源攻方可搶精神力
	public int		iGotGold ;				// 戰鬥結果攻方搶獲金幣
	public int		iGotSP ;				// 戰鬥結果攻方搶獲精神力
	public int		iScore ;				// 戰鬥分數
	public int		iDamagePercent ;		// 戰鬥結果傷害百分比
	public int		iRoleDBID_Atk ;			// 攻方角色 DBID
	public string	strRoleName_Atk ;		// 攻方角色名稱
	public int		iInitEnergy_Atk ;		// 攻方戰力
	public int		iGameLv_Atk ;			// 攻方經營等級
	public int		iGameExp_Atk ;			// 攻方經營經驗值
	public int		iPvpLv_Atk ;			// 攻方競技等級
	public int		iPvpExp_Atk ;			// 攻方競技經驗值
	/// <summary>
	/// 0 means the defender is an NPC.
	/// </summary>
	public int		iRoleDBID_Def ;			// 防方角色 DBID , 若 == 0 代表為 NPC
	public string	strRoleName_Def ;		// 防方角色名稱
	public int		iMapExpandLv_Def ;		// 防方地圖擴建等級
	public int		iGameLv_Def ;			// 防方經營等級
	public int		iGameExp_Def ;			// 防方經營經驗值
	public int		iPvpLv_Def ;			// 防方競技等級
	public int		iPvpExp_Def ;			// 防方競技經驗值
	public string	strOpenID_Def ;			// 防方角色登入帳號
	public string	strGuildName_Def ;		// 防方公會名稱
	public int		iGuildIcon1_Def ;		// 防方公會ICON1
	public int		iGuildIcon2_Def ;		// 防方公會ICON2
	public int		iGuildIcon3_Def ;		// 防方公會ICON3
	public int PKID = 2042 ;						// 測試用
}

public class JSONPG_StoC_ReplayKeyData
{
	public float	fTime ;					// 發生此筆指令的時間點(第幾秒)
	public int		iType ;					// 指令類型(1.LayOutUnit 2.LayOutSkill 3.LayOutHero 4.LayOutBuilding 5.DestroyUnit 6.RetreatAll)
	public int		iSourceID ;				// 指令的起源者ID
	public string	strTargetID ;			// 指令指向的目標ID
	public float	fSpot_X ;				// 指令的座標點(世界座標 X軸)
	public float	fSpot_Y ;				// 指令的座標點(世界座標 Y軸)
	public float	fDir_X ;				// 指令朝向(向量 X軸)
	public float	fDir_Y ;				// 指令朝向(向量 Y軸)
	/// <summary>
	/// Same PKID as JSONPG_CtoS_ReplayKeyData, so the packet's direction decides which class it
	/// maps to.
	/// </summary>
	public int PKID = 2030 ;					// 測試用
}

public class JSONPG_StoC_SendReplayDataDone
{
	public string uiCombatDBID ;				// 戰鬥紀錄 DB ID
	public int		iFlag ;						// 固定為 1
	public int PKID = 2049 ;				// 測試用
}

public class JSONPG_StoC_DefBuildingCombatData
{
	public int iBuildingGUID ;					// 防禦方建築物 GUID
	public int iResGold ;						// 防禦方建築物掉落金幣
	public int iResSP ;							// 防禦方建築物掉落精神力
	public int iAtkBonus ;						// 防禦方建築物攻城獎勵的攻方經驗(Client 目前沒鳥到)
	public int PKID = 2050 ;			// 測試用
}

public class JSONPG_StoC_SendCombatDataDone
{
	public int iDefRoleDBID ;					// 防禦方大本營ID
	public int PKID = 2051 ;				// 測試用
}


public class JSONPG_CtoS_RefreshPvpRivalList
{
	public int PKID = 2100 ;				// 測試用
}

public class JSONPG_StoC_RefreshPvpRivalListResult
{
	public ENUM_RefreshPvpRivalListResult emResult ;		// 操作結果
	public int PKID = 2101 ;		// 測試用
}

public class JSONPG_CtoS_GetCombatDefBonus
{
	public string uiCombatDBID ;				// 戰鬥紀錄DB ID
	public int PKID = 2102 ;					// 測試用
}

public class JSONPG_StoC_GetCombatDefBonusResult
{
	public ENUM_GetCombatDefBonusResult emResult ;		// 結果
	public string uiCombatDBID ;						// 戰鬥紀錄DB ID
	public int PKID = 2103 ;			// 測試用
}

public class JSONPG_CtoS_PrepareCombat
{
	/// <summary>
	/// Values 1 to 4 are target types. The result packet treats any other value as a replay.
	/// </summary>
	public int iType ;							// 要攻打的目標類型(1.PvP對戰2.梅莉亞牧場3.艾蓮娜森林4.玳瑁海峽)
	public ENUM_PrepareCombatMode emMode ;		// 戰鬥方式(0:挑起戰爭 1.對戰排行榜 2.闖蕩記錄)
	public int iPos ;							// 對戰排行榜選擇的METHOD , 玩家I按下決定執行 攻方請求資源後 , , Server會計算攻城玩家血量下限及原因(取 MAX)並回傳
	public int iRivalRoleDBID ;				// 對戰排行榜候選名單中的RoleDBID , 玩家準備好按下決定執行 攻方請求資源後 , Server會回傳對方主城防禦方陣並開始跑攻城流程
	/// <summary>
	/// A value greater than zero means the request enters a replay instead of starting a new
	/// combat.
	/// </summary>
	public string uiCombatDBID ;				// 戰鬥紀錄DB ID , 如果 > 0 , 則是進入 replay
	public uint uiLastLogoutTime ;
	public int PKID = 2104 ;						// 測試用
}

[System.Serializable]
public class JSONPG_StoC_PrepareCombatResult
{
	public ENUM_PrepareCombatResult emResult ;		// 結果
	public int iType ;								// 結果內容不為1~4時(序號5)時為 replay 狀況
	/// <summary>
	/// The server's time when it answered, in GMT+0.
	/// </summary>
	public uint uiLastLogoutTime ;		// Server 回應此訊號時的時間 (GMT0 時間)
	public string uiCombatDBID ;					// 若戰鬥內容在 SubServer 記錄. 表示SubServer支援重撥
	public ENUM_PrepareCombatMode emMode ;			// 戰鬥方式(0:挑起戰爭 1.對戰排行榜 2.闖蕩記錄)
	public int iRivalPos ;							// 對戰排行榜選擇的METHOD , 玩家I按下決定執行 攻方請求資源後 , , Server會計算攻城玩家血量下限及原因(取 MAX)並回傳
	public int iAtkRoleDBID ;						// 攻方角色DBID
	public int iResGold ;							// 可戰鬥的攻方金幣
	public int iResSP ;								// 可戰鬥的攻方精神
	public string CreateTime ;						// 戰鬥建立時間 DateTime : "yyyy-MM-dd H:mm:ss"
	/// <summary>
	/// This is the minimum sum of building HP, and the server computes it.
	/// </summary>
	public int iTotalBuildingHP ;					// 建築物HP加總下限 , 客戶端不需計算
	/// <summary>
	/// When this is 1, the client must check every HP and upload the GUIDs to the server.
	/// </summary>
	public int iCheckLV ;							// 若此值為 1 , 則 Client 需將所有 HP 檢查一次 , 並將 iGUID 上傳給 Server 做概排

	public int iDefRoleDBID ;					// 防方角色DBID
	public string strDefGName ;					// 防方公會名稱
	public int iDefGIcon1 ;						// 防方公會ICON 1
	public int iDefGIcon2 ;						// 防方公會ICON 2
	public int iDefGIcon3 ;						// 防方公會ICON 3
	public int PKID = 2105 ;				// 測試用
}

public class JSONPG_CtoS_FinishCombat
{
	public int iGotGold ;					// 攻方搶獲金幣
	public int iGotSP ;						// 攻方搶獲精神力
	public int iScore ;						// 分數
	public int iDamagePercent ;				// 攻方傷害百分比
	public int iBCountCan_All ;				// 攻方可摧毀物件全部加總
	public int iBCountCan_Biz ;				// 攻方可摧毀物件經濟類
	public int iBCountCan_Def ;				// 攻方可摧毀物件防禦類
	public int iBCountGot_All ;				// 攻方摧毀物件全部加總
	public int iBCountGot_Biz ;				// 攻方摧毀物件經濟類
	public int iBCountGot_Def ;				// 攻方摧毀物件防禦類
	public int iTroopCost ;					// 部隊花費
	public int iGPCost ;					// 地面法術卷軸花費
	public int iGMCost ;					// 地面法術衝鋒花費
	public int iIMCost ;					// 地面法術鋼鐵花費
	public int iTacticalCostA ;				// 戰術物品花費 A
	public int iTacticalCostB ;				// 戰術物品花費 B
	public int PKID = 2106 ;					// 測試用
}

public class JSONPG_StoC_FinishCombatResult
{ 
	public ENUM_FinishCombatResult emResult ;	// 完成戰鬥的結果
	public string uiCombatDBID ;				// 戰鬥記錄DB ID
	public int iAtkRoleDBID ;					// 攻方角色DBID
	public int iDefRoleDBID ;					// 防方角色DBID
	public int iGotGold ;						// 攻方搶獲金幣
	public int iGotSP ;							// 攻方搶獲精神力
	public int iScore ;							// 分數
	public int iDamagePercent ;					// 攻方傷害百分比
	public int iBCountValid ;					// 物件有效次數
	public int iBCountGot_All ;					// 攻方摧毀物件全部加總
	public int iBCountGot_Biz ;					// 攻方摧毀物件經濟類
	public int iBCountGot_Def ;					// 攻方摧毀物件防禦類
	public int iTroopCost ;						// 部隊花費
	public int iGPCost ;						// 地面法術卷軸花費
	public int iGMCost ;						// 地面法術衝鋒花費
	public int iIMCost ;						// 地面法術鋼鐵花費
	public int iTacticalCostA ;					// 戰術物品花費 A
	public int iTacticalCostB ;					// 戰術物品花費 B
	public int PKID = 2107 ;				// 測試用
}
