//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Message tabs: the tab index 0, 1, 2 is cast to Attack, Defense, Mail.
/// </summary>
public enum ENUM_MessageType
{
    Attack = 0,
    Defense = 1,
    Mail = 2,
}
