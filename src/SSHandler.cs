/*
 * Declares plain data classes for JSON packets that carry a role's data and a few related
 * requests. The classes have only public fields and no methods. Each class has a PKID field
 * initialised to a number that no other class here uses, so each new instance carries its own
 * packet ID. Many records come in pairs: an _All class that lists every slot as numbered fields,
 * and a single-slot class whose iIndex says which numbered slot it holds. CtoS and StoC names
 * follow the same pattern as the requests the quest handler sends and the replies it listens for.
 */
using UnityEngine;
using GameFramework;

/// <summary>
/// Pairs a role ID with a social ID string. The same two kinds of fields appear again in the
/// visitor, rival and friend packets below.
/// </summary>
public class JSONPG_StoC_RoleSync_OpenID
{
	public int iRoleDBID;	// 玩家主要角色ID
	public string strOpenID;	// 玩家社群ID
	/// <summary>
	/// PKID is an instance field with an initializer, not a constant, so every new object starts
	/// with this ID and it can still be overwritten after construction.
	/// </summary>
	public int PKID = 120;
}
/// <summary>
/// One packet serves many kinds of value. emType says what is being synced, and there are int,
/// float and string slots for it; this class does not say which slot a given type uses.
/// </summary>
public class JSONPG_StoC_RoleSync_Value
{
	public int iRoleDBID;	// 玩家主要角色ID
	public ENUM_RoleSyncType emType;	// 同步的內容類型
	public int iValue;	// 同步的值
	public float fValue;	// 同步的值
	public string tValue;	// 時間同步用
	public int PKID = 270;
}

/// <summary>
/// Snapshot of the role's account-level data. Every time-like field here, such as creation, login,
/// cooldown and protection times, is a string, so any parsing into dates is left to the code that
/// reads it.
/// </summary>
public class JSONPG_StoC_RoleSync_BaseRoleData
{
	public int iRoleDBID;	// 玩家主要角色ID
	public string strRoleName;	// 玩家顯示名
	public string CreateTime;	// 角色建立時間
	public string LastLoginTime;	// 上次登入時間
	public string LastLogoutTime;	// 上次登出時間
	public string LastDailyResetTime;	// 上次每日更新時間
	public string LastRefreshDailyRTime;	// 上次每日隨機任務更新時間
	public string ProtectEndTime;	// 保護罩到期時間
	public string ProtectCD;	// 保護罩CD時間
	public string PvpRivalListCD;	// 刷新對手冷卻時間
	public int iRefreshRivalListCount;	// 刷新對手次數
	public int iRefreshRivalListCount_IM;	// 刷新對手次數IM
	public int iZoneMsgFreeCount;	// 世界頻道訊息免費發送次數
	public string JoinGuildCD;	// 加入公會的冷卻時間
	public int iGuildDBID;	// 公會DBID
	public int iOptionValue;	// 玩家設定
	public int iItemMallPointP;	// 商城免費點數
	public int iItemMallPointPSum;	// 商城免費點數總計
	/// <summary>
	/// Mall points come as a P pair and a G pair, each with a current amount and a Sum field.
	/// </summary>
	public int iItemMallPointG;	// 商城付費點數
	public int iItemMallPointGSum;	// 商城付費點數總計
	public int iBonusPoint;	// 加點點數
	public int iStarChip;	// 星幣
	public int iGold;	// 金幣
	public int iSP;	// 王權之力
	/// <summary>
	/// The four evolution point fields are numbered 0 to 3 instead of held in an array, the same
	/// pattern this file uses for every fixed group of slots.
	/// </summary>
	public int iEvolutionPoint0;	// 力量轉加點點數
	public int iEvolutionPoint1;	// 智慧轉加點點數
	public int iEvolutionPoint2;	// 防禦轉加點點數
	public int iEvolutionPoint3;	// 生產轉加點點數
	public int iMapExpandLv;	// 地圖擴張等級
	public int iGameLv;	// 玩家等級
	public int iGameExp;	// 玩家經驗
	public int iPvpLv;	// 決鬥等級
	public int iPvpExp;	// 決鬥經驗
	public ENUM_LanguageType emLanguageType;	// 語系
	public ENUM_GamePlatform emPlatform;	// 遊戲平台
	public int iUserGuideFlag1;	// 新手指引Flag1
	public int iUserGuideFlag2;	// 新手指引Flag2
	public int iOrgFBFriendInGame;	// FB遊戲內朋友人數
	public int iGachaLv_IM;	// 召喚場景等級IM
	public int iGachaExp_IM;	// 召喚場景經驗IM
	public int iGachaLv_SP;	// 召喚場景等級SP
	/// <summary>
	/// Scores come in two groups of five slots, IM_0 to IM_4 and SP_0 to SP_4, matching the IM and
	/// SP gacha level fields above.
	/// </summary>
	public int iGachaScore_IM_0;	// 召喚殘渣buff點數IM0
	public int iGachaScore_IM_1;	// 召喚殘渣buff點數IM1
	public int iGachaScore_IM_2;	// 召喚殘渣buff點數IM2
	public int iGachaScore_IM_3;	// 召喚殘渣buff點數IM3
	public int iGachaScore_IM_4;	// 召喚殘渣buff點數IM4
	public int iGachaScore_SP_0;	// 召喚殘渣buff點數SP0
	public int iGachaScore_SP_1;	// 召喚殘渣buff點數SP1
	public int iGachaScore_SP_2;	// 召喚殘渣buff點數SP2
	public int iGachaScore_SP_3;	// 召喚殘渣buff點數SP3
	public int iGachaScore_SP_4;	// 召喚殘渣buff點數SP4
	public int iVisitorGift_Total;	// 拜訪領取總次數
	public int iVisitorGift_IM;	// 拜訪領取IM次數
	public int iVisitorEmployTmpID;	// 拜訪派員模板ID
	public int iResGoldMax;	// 給予玩家保護資源的上限_金幣
	public int iResSPMax;	// 給予玩家保護資源的上限_SP
	public int iCastleLv;	// 城堡等級
	public int PKID = 130;
}
/// <summary>
/// Full barracks list with forty citizen GUID slots, numbered 0 to 39. A RoleBarrackData packet
/// with iIndex 7 carries only the value for iCitizenGUID_7.
/// </summary>
public class JSONPG_StoC_RoleSync_RoleBarrackData_All
{
	public int iRoleDBID;	
	public int iCitizenGUID_0;	
	public int iCitizenGUID_1;	
	public int iCitizenGUID_2;	
	public int iCitizenGUID_3;	
	public int iCitizenGUID_4;	
	public int iCitizenGUID_5;	
	public int iCitizenGUID_6;	
	public int iCitizenGUID_7;	
	public int iCitizenGUID_8;	
	public int iCitizenGUID_9;	
	public int iCitizenGUID_10;	
	public int iCitizenGUID_11;	
	public int iCitizenGUID_12;	
	public int iCitizenGUID_13;	
	public int iCitizenGUID_14;	
	public int iCitizenGUID_15;	
	public int iCitizenGUID_16;	
	public int iCitizenGUID_17;	
	public int iCitizenGUID_18;	
	public int iCitizenGUID_19;	
	public int iCitizenGUID_20;	
	public int iCitizenGUID_21;	
	public int iCitizenGUID_22;	
	public int iCitizenGUID_23;	
	public int iCitizenGUID_24;	
	public int iCitizenGUID_25;	
	public int iCitizenGUID_26;	
	public int iCitizenGUID_27;	
	public int iCitizenGUID_28;	
	public int iCitizenGUID_29;	
	public int iCitizenGUID_30;	
	public int iCitizenGUID_31;	
	public int iCitizenGUID_32;	
	public int iCitizenGUID_33;	
	public int iCitizenGUID_34;	
	public int iCitizenGUID_35;	
	public int iCitizenGUID_36;	
	public int iCitizenGUID_37;	
	public int iCitizenGUID_38;	
	public int iCitizenGUID_39;	
	public int PKID = 131;
}
public class JSONPG_StoC_RoleSync_RoleBarrackData
{
	public int iRoleDBID;	
	public int iIndex;	// iCitizenGUID_#
	public int iCitizenGUID;	// [DB]軍營內市民GUID
	public int PKID = 132;
}
/// <summary>
/// Twenty achievement entries numbered 0 to 19, each a triple of reward stage, finish stage and
/// value.
/// </summary>
public class JSONPG_StoC_RoleSync_RoleAchievement_All
{
	public int iRoleDBID;	
	public int iRewardStage_0;	
	public int iFinishStage_0;	
	public int iValue_0;	
	public int iRewardStage_1;	
	public int iFinishStage_1;	
	public int iValue_1;	
	public int iRewardStage_2;	
	public int iFinishStage_2;	
	public int iValue_2;	
	public int iRewardStage_3;	
	public int iFinishStage_3;	
	public int iValue_3;	
	public int iRewardStage_4;	
	public int iFinishStage_4;	
	public int iValue_4;	
	public int iRewardStage_5;	
	public int iFinishStage_5;	
	public int iValue_5;	
	public int iRewardStage_6;	
	public int iFinishStage_6;	
	public int iValue_6;	
	public int iRewardStage_7;	
	public int iFinishStage_7;	
	public int iValue_7;	
	public int iRewardStage_8;	
	public int iFinishStage_8;	
	public int iValue_8;	
	public int iRewardStage_9;	
	public int iFinishStage_9;	
	public int iValue_9;	
	public int iRewardStage_10;	
	public int iFinishStage_10;	
	public int iValue_10;	
	public int iRewardStage_11;	
	public int iFinishStage_11;	
	public int iValue_11;	
	public int iRewardStage_12;	
	public int iFinishStage_12;	
	public int iValue_12;	
	public int iRewardStage_13;	
	public int iFinishStage_13;	
	public int iValue_13;	
	public int iRewardStage_14;	
	public int iFinishStage_14;	
	public int iValue_14;	
	public int iRewardStage_15;	
	public int iFinishStage_15;	
	public int iValue_15;	
	public int iRewardStage_16;	
	public int iFinishStage_16;	
	public int iValue_16;	
	public int iRewardStage_17;	
	public int iFinishStage_17;	
	public int iValue_17;	
	public int iRewardStage_18;	
	public int iFinishStage_18;	
	public int iValue_18;	
	public int iRewardStage_19;	
	public int iFinishStage_19;	
	public int iValue_19;	
	public int PKID = 133;
}
public class JSONPG_StoC_RoleSync_RoleAchievement
{
	public int iRoleDBID;	
	/// <summary>
	/// Single-entry form: iIndex 5 means the three values below belong in iRewardStage_5,
	/// iFinishStage_5 and iValue_5 of the _All layout.
	/// </summary>
	public int iIndex;	// RewardStage_#
	public int iRewardStage;	// 該項目的成就等級
	public int iFinishStage;	// 該項目的成就完成等級
	public int iValue;	// 該項目目前數值
	public int PKID = 134;
}
/// <summary>
/// Ten HardLv slots numbered 0 to 9. RolePveData carries one of them, with its slot number in
/// iIndex.
/// </summary>
public class JSONPG_StoC_RoleSync_RolePveData_All
{
	public int iRoleDBID;	
	public int iHardLv_0;	
	public int iHardLv_1;	
	public int iHardLv_2;	
	public int iHardLv_3;	
	public int iHardLv_4;	
	public int iHardLv_5;	
	public int iHardLv_6;	
	public int iHardLv_7;	
	public int iHardLv_8;	
	public int iHardLv_9;	
	public int PKID = 135;
}
public class JSONPG_StoC_RoleSync_RolePveData
{
	public int iRoleDBID;	
	public int iIndex;	// HardLv_#
	public int iHardLv;	// 關卡累積取得次數
	public int PKID = 136;
}
/// <summary>
/// Five event slots, each a template ID, a string end time and a progress value. RoleEventData
/// carries one slot, chosen by iIndex.
/// </summary>
public class JSONPG_StoC_RoleSync_RoleEventData_All
{
	public int iRoleDBID;	
	public int iTmpID_0;	// 事件模板ID
	public string EndTime_0;	// 結束時間
	public int iProgress_0;	// 事件進度
	public int iTmpID_1;	// 事件模板ID
	public string EndTime_1;	// 結束時間
	public int iProgress_1;	// 事件進度
	public int iTmpID_2;	// 事件模板ID
	public string EndTime_2;	// 結束時間
	public int iProgress_2;	// 事件進度
	public int iTmpID_3;	// 事件模板ID
	public string EndTime_3;	// 結束時間
	public int iProgress_3;	// 事件進度
	public int iTmpID_4;	// 事件模板ID
	public string EndTime_4;	// 結束時間
	public int iProgress_4;	// 事件進度
	public int PKID = 137;
}
public class JSONPG_StoC_RoleSync_RoleEventData
{
	public int iRoleDBID;	
	public int iIndex;	// iTmpID_#
	public int iTmpID;	// 事件模板ID
	public string EndTime;	// 結束時間
	public int iProgress;	// 事件進度
	public int PKID = 138;
}
/// <summary>
/// No single-slot version of this class is declared here. It carries the header values plus six
/// gift box slots, each a template ID with a claim state.
/// </summary>
public class JSONPG_StoC_RoleSync_RoleLoginBonusData_All
{
	public int iRoleDBID;	
	public int iDayUpdate;	// 每日更新日期
	public int iWeekUpdate;	// 每週更新日期
	public int iPvpLv;	// 決鬥等級資格
	public int iProgress;
	public int iGiftBoxTmpID_0;	// 禮盒編號
	public int iState_0;	// 領取狀態
	public int iGiftBoxTmpID_1;	// 禮盒編號
	public int iState_1;	// 領取狀態
	public int iGiftBoxTmpID_2;	// 禮盒編號
	public int iState_2;	// 領取狀態
	public int iGiftBoxTmpID_3;	// 禮盒編號
	public int iState_3;	// 領取狀態
	public int iGiftBoxTmpID_4;	// 禮盒編號
	public int iState_4;	// 領取狀態
	public int iGiftBoxTmpID_5;	// 禮盒編號
	public int iState_5;	// 領取狀態
	public int PKID = 139;
}
/// <summary>
/// Road, building and decoration packets each describe one placed object by iIndex, with its
/// position as integer x and y.
/// </summary>
public class JSONPG_StoC_RoleSync_RoleRoadData
{
	public int iRoleDBID;	// 玩家主要角色ID
	public int iIndex;	// 道路索引
	public int iGUID;	// 道路全域流水號
	public int iRoadID;	// 道路類型
	public int x;	// x
	public int y;	// y
	public int PKID = 150;
}
public class JSONPG_StoC_RoleSync_RoleBuildingData
{
	public int iRoleDBID;	// 玩家主要角色ID
	public int iIndex;	// 建物索引
	public int iGUID;	// 建物全域流水號
	public int iBuildingID;	// 建物類型
	public int x;	// x
	public int y;	// y
	public int iHP;	// HP
	public string CreateTime;	// 建立時間
	/// <summary>
	/// This field is declared int, so it is carried as a number and not as a JSON boolean.
	/// </summary>
	public int bRoadConnect;	// 道路連接
	public ENUM_BuildingState emState;	// 狀態
	public string BuffEndTime;	// BuffEndTime
	public int iValue0;	// 值[0](依BuildingType意義不同)
	public int iValue1;	// 值[1]
	public int iValue2;	// 值[2]
	public int iValue3;	// 值[3]
	public int iValue4;	// 值[4]
	public int iValue5;	// 值[5]
	public int iValue6;	// 值[6]
	public int iValue7;	// 值[7]
	public int iValue8;	// 值[8]
	public int iValue9;	// 值[9]
	public int PKID = 151;
}
public class JSONPG_StoC_RoleSync_RoleDecoData
{
	public int iRoleDBID;	// 玩家主要角色ID
	public int iIndex;	// 裝飾品索引
	public int iTmpID;	// 裝飾品模板ID
	public int x;	// 座標x
	public int y;	// 座標y
	public int PKID = 152;
}
/// <summary>
/// Holds the level-based stats (MaxHP, Attack, Defense, Gold, SP) and a parallel set of Quility_
/// fields for the same five stats.
/// </summary>
public class JSONPG_StoC_RoleSync_RoleCitizenData
{
	public int iRoleDBID;	// 玩家主要角色ID
	public int iIndex;	// 市民索引
	public int iGUID;	// 市民的全域ID
	public int iNameID;	// 市民名稱ID
	public int iCitizenID;	// 市民ID
	public int iNormalLV;	// 關於屬性值的LV
	public int iEXP;	// exp
	public int iBunkerGUID;	// 該市民的Bunker
	public int iBizGUID;	// 該市民的事業
	public int iOptionValue;	// 市民屬性
	public int iMaxHP;	// MaxHp
	public int iAttack;	// Attack
	public int iDefense;	// Difense
	public int iGold;	// Gold
	public int iSP;	// SP
	public int iQuility_MaxHP;	// Quility_MaxHp
	public int iQuility_Attack;	// Quility_Attack
	public int iQuility_Defense;	// Quility_Difense
	public int iQuility_Gold;	// Quility_Gold
	public int iQuility_SP;	// Quility_SP
	public int PKID = 160;
}
public class JSONPG_StoC_RoleSync_RoleCombatHistory
{
	public int iRoleDBID;	// 玩家主要角色ID
	public int iType;	// 戰鬥資料類型
    public int iIndex;	// 戰鬥索引
	/// <summary>
	/// The report number is kept as text here, not as a number.
	/// </summary>
	public string uiCombatDBID;	// 戰報編號
	public string CreateTime;	// 建立時間
	public int iScore;	// 戰鬥評分
	public int iDamagePercent;	// 堡壘毀壞程度(千分比）
	public int iGotGold;	// Gold
	public int iGotSP;	// 王權之力
	public int iGotPvpExp;	// PvpExp
	public int iBonusTmpID;	// 獎勵模板ID
	/// <summary>
	/// Ten attacking troop template slots, numbered 0 to 9.
	/// </summary>
	public int iAtkTroopTmpID0;	// 攻擊軍隊模板[0]
	public int iAtkTroopTmpID1;	// 攻擊軍隊模板[1]
	public int iAtkTroopTmpID2;	// 攻擊軍隊模板[2]
	public int iAtkTroopTmpID3;	// 攻擊軍隊模板[3]
	public int iAtkTroopTmpID4;	// 攻擊軍隊模板[4]
	public int iAtkTroopTmpID5;	// 攻擊軍隊模板[5]
	public int iAtkTroopTmpID6;	// 攻擊軍隊模板[6]
	public int iAtkTroopTmpID7;	// 攻擊軍隊模板[7]
	public int iAtkTroopTmpID8;	// 攻擊軍隊模板[8]
	public int iAtkTroopTmpID9;	// 攻擊軍隊模板[9]
	public int iValue;	// 通用數值
	public int iRivalRoleDBID;	// 對手主要角色ID
	public string strRivalRoleName;	// Role名稱
	public string strRivalOpenID;	// 社群ID
	public string strRivalGuildName;	// 公會名字
	public int iRivalGuildIcon1;	// 公會icon1
	public int iRivalGuildIcon2;	// 公會icon2
	public int iRivalGuildIcon3;	// 公會icon3
	public int iRivalGameLv;	// 玩家等級
	public int iRivalPvpExp;	// 決鬥經驗值
	public int PKID = 161;
}
public class JSONPG_StoC_RoleSync_RoleQuestData
{
	public int iRoleDBID;	// 玩家主要角色ID
    public int iIndex;	// 任務索引
    public int iTmpID;	// 模板ID
	public int iProgress;	// 任務進度(依任務類型意義不同)
	/// <summary>
	/// ENUM_QuestState is the same type the quest handler checks before a reward request, where it
	/// must be Finish, and sends in UpdateQuestData.
	/// </summary>
	public ENUM_QuestState emState;	// 任務狀態
	public int PKID = 162;
}
public class JSONPG_StoC_RoleSync_RoleItemData
{
	public int iRoleDBID;	// 玩家主要角色ID
	public int iIndex;	// 道具索引
	/// <summary>
	/// This is the only uint field in this file; every other numeric ID is an int.
	/// </summary>
	public uint iItemDBFID;	// 道具ID
	public string CreateTime;	// 建立時間
	public int iCount;	// 道具數量
	public int iCoolDown;	// 冷卻毫秒數
	public int PKID = 163;
}
public class JSONPG_StoC_RoleSync_RolePveLevelData
{
	public int iRoleDBID;	// 玩家主要角色ID
	public int iIndex;	// 關卡索引（Description_#)
	public int iScore;	// 分數
	public int iGotGold;	// Gold
	public int iGotSP;	// 王權之力
	public int PKID = 164;
}
public class JSONPG_StoC_RoleSync_RoleGodPower
{
	public int iRoleDBID;	// 玩家主要角色ID
    public int iIndex;	// 神力索引 (0, 1, 2, 3)
    public int iLv;	// 等級
	public int iNowCount;	// 數量（當前的數量，也就是升級提供給玩家數量)
	public int iWaitCount;	// 數量（待領取的數量，也就是主動消耗道具數量）
	public int iCreateOrder;	// 產出順序，比CreateTime還精確
	public string CreateTime;	// 建立時間
	public string UpgradeTime;	// 上次升級時間
	public int PKID = 165;
}
/// <summary>
/// A rival entry repeats the guild name and the three guild icon ints that also appear in the
/// combat history and friend packets.
/// </summary>
public class JSONPG_StoC_RoleSync_RolePvpRivalData
{
	public int iRoleDBID;	// 玩家主要角色ID
	public int iIndex;	// 對手索引
	public int iRivalRoleDBID;	// 對手主要角色ID
	public string strRoleName;	// Role名稱
	public string strOpenID;	// 社群ID
	public string strGuildName;	// 公會名字
	public int iGuildIcon1;	// 公會icon1
	public int iGuildIcon2;	// 公會icon2
	public int iGuildIcon3;	// 公會icon3
	public int iResGold;	// 給予玩家保護資源_Gold
	public int iResSP;	// 給予玩家保護資源_SP
	public int iGameLv;	// 玩家等級
	public int iPvpExp;	// 決鬥經驗值
	public int iAttackTimes;	// 對手被攻擊次數
	public int PKID = 166;
}
/// <summary>
/// Defender snapshot. Like RoleCitizenData it has the level stats, plus a placement field, but it
/// has no Quility_ fields.
/// </summary>
public class JSONPG_StoC_RoleSync_RolePKDefCitizen
{
	public int iRoleDBID;	// 玩家主要角色ID
	public int iIndex;	// 市民索引
	public int iCitizenGUID;	// 市民的全域ID
	public int iTmpID;	// 市民ID
	public int iDefPos;	// 該市民防控位置
	public int iNormalLV;	// 關於屬性值的LV
	public int iMaxHP;	// MaxHp
	public int iAttack;	// Attack
	public int iDefense;	// Difense
	public int PKID = 167;
}
public class JSONPG_StoC_RoleSync_RoleMercenaryIn
{
	public int iRoleDBID;	// 玩家主要角色ID
	public int iIndex;	// 外來傭兵索引
	public int iGUID;	// 傭兵ID
	public int iFromRoleDBID;	// 市民來源主要角色ID
	public int iTmpID;	// 市民ID
	public int iNormalLV;	// 關於屬性值的LV
	public int iMaxHP;	// MaxHp
	public int iAttack;	// Attack
	public int iDefense;	// Difense
	/// <summary>
	/// Unlike the defender packet, a mercenary carries the three Quility_ stats alongside its base
	/// stats.
	/// </summary>
	public int iQuility_MaxHP;
	public int iQuility_Attack;
	public int iQuility_Defense;
	public int PKID = 168;
}
public class JSONPG_StoC_RoleSync_RoleMailData
{
	public int iRoleDBID;	// 玩家主要角色ID
	public int iIndex;	// 郵件索引
	public int iMailDBID;	// 郵件流水號
	public ENUM_MailType emMailType;	// 郵件類型
	public string SendTime;	// 發送時間
	public string ValidTime;	// 有效時間
	public string strSenderName;	// 寄件人顯示名稱
	public string strTitle;	// 標題
	public string strContent;	// 內文
	public int iGiftBoxID;	// 禮盒ID
	public ENUM_MoneyType emMoneyType;	// 貨幣種類
	public int iMoneyCount;	// 貨幣數量
	/// <summary>
	/// iAttachState is a plain int, and this class does not define which values it takes.
	/// </summary>
	public int iAttachState;	// 附件狀態
	public int PKID = 169;
}
/// <summary>
/// Identifies a friend by world, account and role IDs together with the social ID.
/// </summary>
public class JSONPG_StoC_RoleSync_RoleFriendData
{
	public int iRoleDBID;	// 玩家主要角色ID
	public int iIndex;	// 好友索引
	public int iWorldID;	// 玩家所屬服ID
	public int iAccountDBID;	// 玩家帳號索引
	public int iFRoleDBID;	// 好友主要角色ID
	public string strOpenID;	// 好友社群ID
	public string strRoleName;	// 好友顯示名稱
	public int iGameLv;	// 好友等級
	public int iPvpExp;	// 好友PvpExp
	public string strGuildName;	// 公會名字
	public int iGuildIcon1;	// 公會icon1
	public int iGuildIcon2;	// 公會icon2
	public int iGuildIcon3;	// 公會icon3
	public int PKID = 170;
}
public class JSONPG_StoC_RoleSync_RoleTrapData
{
	public int iRoleDBID;
    public int iIndex;	// 陷阱索引
	/// <summary>
	/// A trap's place is given by a road GUID, not by x and y.
	/// </summary>
	public int iTmpID;	// Trap模板
	public int iRoadGUID;	// Trap的道路GUID
	public int PKID = 171;
}
public class JSONPG_StoC_RoleSync_Done
{
	public int iRoleDBID;	// 玩家主要角色ID
	/// <summary>
	/// 199 is the highest PKID in the 1xx range in this file. emGameState gives the role's game
	/// state at that point.
	/// </summary>
	public ENUM_RoleGameState emGameState;	// Role遊戲狀態
	public int PKID = 199;
}
public class JSONPG_StoC_ReceiveItemMallPoint
{
	public ENUM_ItemMallServiceType emType;	// 獎勵商城點數方式
	public int iCount;	// 領取獎勵商城點數數量
	public int PKID = 200;
}
public class JSONPG_StoC_DailyReset
{
	/// <summary>
	/// Only the weekly update value is carried; there is no daily field.
	/// </summary>
	public int iWeekUpdate;	// 每週
	public int PKID = 201;
}
public class JSONPG_StoC_OfflineBuildingFinish
{
	/// <summary>
	/// Up to five building GUIDs in fixed slots. This class does not set how unused slots are
	/// filled.
	/// </summary>
	public int iBuildingGUID_0;	// 離線時收成完畢的建物
	public int iBuildingGUID_1;	// 離線時收成完畢的建物
	public int iBuildingGUID_2;	// 離線時收成完畢的建物
	public int iBuildingGUID_3;	// 離線時收成完畢的建物
	public int iBuildingGUID_4;	// 離線時收成完畢的建物
	public int PKID = 202;
}
public class JSONPG_StoC_VisitorData
{
	public int iRoleDBID;	// 玩家主要角色ID
	public string strRoleName;	// 玩家顯示名
	public string strOpenID;	// 玩家社群ID
	public int PKID = 203;
}
/// <summary>
/// The request and result classes below come in pairs where the result's PKID is the request's plus
/// one: 220 and 221, 222 and 223, 230 and 231, 234 and 235.
/// </summary>
public class JSONPG_CtoS_RoleSetValue
{
	public ENUM_RoleSyncType emType;	// 設定的內容類型
	public int iValue;	// 設定的值
	public int PKID = 220;
}
public class JSONPG_StoC_RoleSetValueResult
{
	public int iResult;	// 設定的結果
	/// <summary>
	/// emType is sent back so the reply can be matched to the setting it answers.
	/// </summary>
	public ENUM_RoleSyncType emType;	// 設定的內容類型
	public int iValue;	// 設定的值 ※ 如果成功設定為新值
	public int PKID = 221;
}
public class JSONPG_CtoS_RoleSetString
{
	public ENUM_RoleSyncType emType;	// 同步的內容類型
	public string strContent;	// 內容
	public int PKID = 222;
}
public class JSONPG_StoC_RoleSetStringResult
{
	public int iResult;	// 設定的結果
	public ENUM_RoleSyncType emType;	// 設定的內容類型
	public string strContent;	// 內容
	public int PKID = 223;
}
public class JSONPG_CtoS_CheckDBFMD5
{
	public string FileName;	// FileName
	/// <summary>
	/// Sends a file name with its MD5 text. The result sends FileName back, so each reply can be
	/// tied to one checked file.
	/// </summary>
	public string Code;	// MD5
	public int PKID = 230;
}
public class JSONPG_StoC_CheckDBFMD5Result
{
	public int iResult;	// MD5檢查的結果
	public string FileName;	// FileName
	public int PKID = 231;
}
/// <summary>
/// No result class with PKID 233 appears in this file.
/// </summary>
public class JSONPG_CtoS_SetUserGuideFlag
{
	public int iFlagID;	// FlagID (0~31)
	public int iValue;	// 1 or 0
	public int PKID = 232;
}
public class JSONPG_CtoS_SetSocialFriendInGame
{
	public int iType;	// 設定類型
	public int iCount;	// 人數
	public int PKID = 234;
}
/// <summary>
/// The result sends iType and iCount back alongside iResult.
/// </summary>
public class JSONPG_StoC_SetSocialFriendInGameResult
{
	public int iResult;	// result
	public int iType;	// 設定類型
	public int iCount;	// 人數
	public int PKID = 235;
}
