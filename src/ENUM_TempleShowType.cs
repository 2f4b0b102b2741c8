//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_TempleShowType
{
    /// <summary>
    /// Create is 0 and Upgrade is 1, so Max at 2 is their count.
    /// </summary>
    Create = 0,
    Upgrade = 1,
    Max = 2
}
