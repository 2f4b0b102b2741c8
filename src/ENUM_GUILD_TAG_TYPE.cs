//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Guild menu tabs in order of the toggle group. GUILD_MERCENARY opens the mercenary tab.
/// </summary>
public enum ENUM_GUILD_TAG_TYPE
{
    GUILD_LIST = 0,
    MY_GUILD,
    MERCENARY,
    GUILD_MERCENARY = MERCENARY,
}
