//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_PROJECTILE_PATH
{
    /// <summary>
    /// Straight is 0, and the five parabola variants take 1 to 5.
    /// </summary>
    ENUM_PROJECTILE_PATH_STRAIGHT = 0,
    ENUM_PROJECTILE_PATH_PARABOLA_LOW = 1,
    ENUM_PROJECTILE_PATH_PARABOLA_MEDIUM = 2,
    ENUM_PROJECTILE_PATH_PARABOLA_HIGH = 3,
    ENUM_PROJECTILE_PATH_PARABOLA_MISSILE = 4,
    ENUM_PROJECTILE_PATH_PARABOLA_FALL = 5,

    /// <summary>
    /// MAX is 6, one past PARABOLA_FALL and equal to the count of paths.
    /// </summary>
    ENUM_PROJECTILE_PATH_MAX,
};
