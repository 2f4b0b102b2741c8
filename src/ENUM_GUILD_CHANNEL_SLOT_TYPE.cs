//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// A guild channel row: a player's message (NORMAL, Normal) or a note.
/// </summary>
public enum ENUM_GUILD_CHANNEL_SLOT_TYPE
{
    MESSAGE = 0,
    NOTE,
    NORMAL = MESSAGE,
    Normal = MESSAGE,
}
