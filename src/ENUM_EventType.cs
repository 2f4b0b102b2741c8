//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Event menu tabs (two, titles from strings 2408 + i); Max is the count.
/// </summary>
public enum ENUM_EventType
{
    ENUM_EventType_Normal = 0,
    ENUM_EventType_Play,
    ENUM_EventType_Max,
}
