/// <summary>
/// Names the event kinds a combat replay is keyed by, with fixed integer values: combat events run
/// 0 to 11 from begin to end, and observer (OB) events start at 100.
/// </summary>
public enum ENUM_ReplayKeyType
{
	ENUM_ReplayKeyType_BeginCombat = 0,				// 开始战斗
	ENUM_ReplayKeyType_SendTroops = 1,				// 派兵
	ENUM_ReplayKeyType_DoTacticalAdvance = 2,					// 战术行动：强制突击
	ENUM_ReplayKeyType_DoTacticalTargeting = 3,					// 战术行动：强制集火
	ENUM_ReplayKeyType_CastGodPower = 4,				// 释放神力
	ENUM_ReplayKeyType_TowerRotate = 5,				// 炮塔转向
	ENUM_ReplayKeyType_TowerAttack = 6,				// 炮塔攻击
	ENUM_ReplayKeyType_OffenseTroopDead = 7,				// 进攻方兵死亡
	ENUM_ReplayKeyType_DefenseTroopDead = 8,				// 防守方兵死亡
	ENUM_ReplayKeyType_DefenseBuildingDestroyed = 9,				// 防守方建筑死亡
	ENUM_ReplayKeyType_TriggerTrap = 10,				// 触发陷阱
	ENUM_ReplayKeyType_EndCombat = 11,				// 结束战斗

	/// <summary>
	/// Values 12 to 99 are unused, so the combat and OB ranges stay apart.
	/// </summary>
	ENUM_ReplayKeyType_OB_Pause = 100,				// OB暂停
	ENUM_ReplayKeyType_OB_TimeScale = 101,				// OB调速
	ENUM_ReplayKeyType_OB_MoveCamera = 102,				// OB移动镜头
	ENUM_ReplayKeyType_OB_Dialogue = 103,				// OB气泡框
	ENUM_ReplayKeyType_OB_FireStone = 104,				// OB收集指纹碎片
	ENUM_ReplayKeyType_OB_SendTroops = 105,				// OB给兵

	/// <summary>
	/// Max takes 106, one past the last OB value, not one past the combat range.
	/// </summary>
	ENUM_ReplayKeyType_Max,
}
