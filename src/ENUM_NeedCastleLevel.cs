//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Castle level needed for a feature.
/// </summary>
public enum ENUM_NeedCastleLevel
{
    Event = 3,
}
