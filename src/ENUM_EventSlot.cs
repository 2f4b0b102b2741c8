//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Event slots; S_EventData arrays hold 5.
/// </summary>
public enum ENUM_EventSlot
{
    ENUM_EventSlot_MAX = 5,
}
