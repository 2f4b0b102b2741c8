//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Build menu tabs 0 to 6 in the order of the tab buttons; Max is the count. Storage tabs go up to Decoration.
/// </summary>
public enum ENUM_BuildNewType
{
    Gold = 0,
    Soul,
    Defense,
    Function,
    Trap,
    Decoration,
    Road,
    Max,
}
