//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_AIType
{
    /// <summary>
    /// Normal is 0 and the rest count on in order, so Gold is 1 and Resource is 7.
    /// </summary>
    ENUM_AIType_Normal = 0,
    ENUM_AIType_Gold,
    ENUM_AIType_SP,
    ENUM_AIType_Tower,
    ENUM_AIType_Troop,
    ENUM_AIType_Assist,
    ENUM_AIType_Castle,
    ENUM_AIType_Resource,
}
