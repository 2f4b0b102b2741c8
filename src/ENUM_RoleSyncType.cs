/// <summary>
/// Keys are grouped by numeric range, and GachaNewbieFreeProgress sits at 5001, outside every
/// listed range.
/// </summary>
public enum ENUM_RoleSyncType
{
	//* 基础属性 【1, 100】
		ENUM_RoleSyncType_RoleName = 1,							// 角色名
		ENUM_RoleSyncType_LastDailyResetTime = 2,				// 最玩一次每日重置时间
		ENUM_RoleSyncType_LastRefreshDailyRTime = 3,				// 最玩一次刷新每日日程时间

	//* 计数器 【101, 200】
		ENUM_RoleSyncType_ProtectEndTime = 101,						// 保护盾结束时间
		ENUM_RoleSyncType_ProtectCD = 102,							// 开启保护盾CD
		ENUM_RoleSyncType_PvpRivalListCD = 103,						// PvP对手列表刷新cd
		ENUM_RoleSyncType_RefreshRivalListCount = 104,				// 刷新对手列表次数
		ENUM_RoleSyncType_RefreshRivalListCount_IM = 105,				// 刷新礼包列表（星钻购买，已经存在了）
		ENUM_RoleSyncType_ZoneMsgFreeCount = 106,				// 频道免费消息数量信息
		ENUM_RoleSyncType_JoinGuildCD = 107,					// 加入联盟CD

	//* 设置 【151, 200】
		ENUM_RoleSyncType_LanguageType = 151,						// 语言类型（ENUM_LanguageType）
		/// <summary>
		/// Counters use 101 to 107 and settings start at 151, both inside 101 to 200, so new
		/// counters must stay below 151.
		/// </summary>
		ENUM_RoleSyncType_Platform = 152,							// 选择的平台
		/// <summary>
		/// Flag1 and Flag2 are two halves of one 64-bit flag: Flag1 1 and Flag2 2 give
		/// 0x0000000100000002.
		/// </summary>
		ENUM_RoleSyncType_UserGuideFlag1 = 153,						// 新手引导flag高32位
		ENUM_RoleSyncType_UserGuideFlag2 = 154,						// 新手引导flag低32位
		ENUM_RoleSyncType_OrgFBFriendInGame = 155,					// Facebook好友是否已经在游戏里的INT标识

	//* 资源品质 【201, 300】
		ENUM_RoleSyncType_OptionFlag = 201,							// 角色选项（BIT位标识）
		ENUM_RoleSyncType_ItemMallPointP = 202,						// 物质商城积分(紫色)，已作废
		ENUM_RoleSyncType_ItemMallPointPSum = 203,					// 历史累计物质商城积分(紫色)
		ENUM_RoleSyncType_ItemMallPointG = 204,						// 道具商店积分（金色), 已作废
		ENUM_RoleSyncType_ItemMallPointGSum = 205,					// 历史累计道具商店积分（金色）
		ENUM_RoleSyncType_BonusPoint = 206,							// 盈利点数（角色创建赠送，付费不赠送）
		ENUM_RoleSyncType_StarChip = 207,							// 星钻碎片
		ENUM_RoleSyncType_Gold = 208,								// 金币存量
		ENUM_RoleSyncType_SP = 209,									// 体力
		/// <summary>
		/// The four evolution points are consecutive, so point i is key 210 + i, from 210 to 213.
		/// </summary>
		ENUM_RoleSyncType_EvolutionPoint0 = 210,					// 进军点1
		ENUM_RoleSyncType_EvolutionPoint1 = 211,					// 进军点2
		ENUM_RoleSyncType_EvolutionPoint2 = 212,					// 进军点3
		ENUM_RoleSyncType_EvolutionPoint3 = 213,					// 进军点4
		ENUM_RoleSyncType_HitBlueKing = ENUM_RoleSyncType_EvolutionPoint0,	// 进军点的起点（职业顺序）
		ENUM_RoleSyncType_MapExpandLv = 214,						// 地图扩建等级
		ENUM_RoleSyncType_GameLv = 215,								// 游戏等级
		ENUM_RoleSyncType_GameExp = 216,							// 游戏经验
		ENUM_RoleSyncType_PvpLv = 217,								// Pvp等级
		ENUM_RoleSyncType_PvpExp = 218,								// Pvp经验

	//* 扭蛋 【301, 400】
		ENUM_RoleSyncType_GachaLv_IM = 301,							// 星钻扭蛋等级
		ENUM_RoleSyncType_GachaExp_IM = 302,						// 星钻扭蛋经验
		ENUM_RoleSyncType_GachaLv_SP = 303,							// 体力扭蛋等级
		/// <summary>
		/// Gacha score type k is key 304 + k for star-diamond and 309 + k for stamina, with k from
		/// 0 to 4.
		/// </summary>
		ENUM_RoleSyncType_GachaScore_IM_0 = 304,					// 星钻扭蛋星钻积分
		ENUM_RoleSyncType_GachaScore_IM_1 = 305,					// 星钻扭蛋(类型1)积分
		ENUM_RoleSyncType_GachaScore_IM_2 = 306,					// 星钻扭蛋(类型2）积分
		ENUM_RoleSyncType_GachaScore_IM_3 = 307,					// 星钻扭蛋(类型3）积分
		ENUM_RoleSyncType_GachaScore_IM_4 = 308,					// 星钻扭蛋(类型4）积分
		ENUM_RoleSyncType_GachaScore_SP_0 = 309,					// 体力扭蛋星钻积分
		ENUM_RoleSyncType_GachaScore_SP_1 = 310,					// 体力扭蛋(类型1)积分
		ENUM_RoleSyncType_GachaScore_SP_2 = 311,					// 体力扭蛋(类型2）积分
		ENUM_RoleSyncType_GachaScore_SP_3 = 312,					// 体力扭蛋(类型3）积分
		ENUM_RoleSyncType_GachaScore_SP_4 = 313,					// 体力扭蛋(类型4）积分
		ENUM_RoleSyncType_TotalPoints_IM = ENUM_RoleSyncType_GachaScore_IM_0,	// 星钻扭蛋积分的起点
		ENUM_RoleSyncType_TotalPoints_SP = ENUM_RoleSyncType_GachaScore_SP_0,	// 体力扭蛋积分的起点
		ENUM_RoleSyncType_VisitorGift_Total = 314,					// 访客礼物总量
		ENUM_RoleSyncType_VisitorGift_IM = 315,						// 访客礼物星钻
		ENUM_RoleSyncType_VisitorEmployTmpID = 316,					// 访客雇佣道具ID

	//* 限制 【401, 500】
		ENUM_RoleSyncType_ResGoldMax = 401,							// 金币上限
		ENUM_RoleSyncType_ResSPMax = 402,							// 体力上限

	//* 拓展数据 [1001, 2000]
		ENUM_RoleSyncType_SpaceExpand_Worker = 1001,				// 工人数自由拓展
		ENUM_RoleSyncType_SpaceExpand_Citizen = 1002,				// 公民数自由拓展
		ENUM_RoleSyncType_SpaceExpand_Road = 1003,					// 道路扩建自由拓展
		ENUM_RoleSyncType_SpaceExpand_BarrackStarLv = 1004,					// 兵站星数拓展，有空间上的影响

	//* 超出范围限制
		ENUM_RoleSyncType_GachaNewbieFreeProgress = 5001,			// 新手扭蛋进度
}
