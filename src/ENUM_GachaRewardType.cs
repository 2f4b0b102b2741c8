//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Highest SP gacha reward type; S_BaseRoleData.gachaScore_SP holds 5 (0 to MAX).
/// </summary>
public enum ENUM_GachaRewardType
{
    ENUM_GachaRewardType_MAX = 4,
}
