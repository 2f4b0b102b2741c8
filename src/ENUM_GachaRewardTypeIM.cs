//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Highest IM gacha reward type; S_BaseRoleData.gachaScore_IM holds 5 (0 to MAX).
/// </summary>
public enum ENUM_GachaRewardTypeIM
{
    ENUM_GachaRewardTypeIM_MAX = 4,
}
