//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Achievement items; the index into S_Achievement arrays, which hold 20 (MAX).
/// </summary>
public enum ENUM_AchievementType
{
    ENUM_Achievement_FBLiked = 0,
    ENUM_Achievement_FBFriendInGame,
    ENUM_Achievement_FBFriendCount,
    ENUM_Achievement_Platform5Score,

    ENUM_AchievementType_MAX = 20,
}
