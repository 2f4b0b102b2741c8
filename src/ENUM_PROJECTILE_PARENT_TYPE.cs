//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_PROJECTILE_PARENT_TYPE
{
    /// <summary>
    /// Values 0 to 3 are set explicitly, so reordering the members keeps their numbers.
    /// </summary>
    ENUM_PROJECTILE_PARENT_TYPE_OFFENSE = 0,    // 攻方
    ENUM_PROJECTILE_PARENT_TYPE_GODPOWER = 1,   // 神力
    ENUM_PROJECTILE_PARENT_TYPE_DEFENSE = 2,    // 防方
    ENUM_PROJECTILE_PARENT_TYPE_BUILDING = 3,   // 建築

    /// <summary>
    /// MAX follows BUILDING and equals 4, the count of parent types.
    /// </summary>
    ENUM_PROJECTILE_PARENT_TYPE_MAX
};
