//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Sort buttons in order of the toggle group (the selected index is cast to this); Max is the count.
/// </summary>
public enum ENUM_CitizenListNewAttributeSortType
{
    Type = 0,
    StarLv,
    Level,
    HP,
    Attack,
    Defense,
    Gold,
    Soul,
    Max,
}
