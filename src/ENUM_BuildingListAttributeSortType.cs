//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Sort buttons in order of the toggle group (the selected index is cast to this).
/// </summary>
public enum ENUM_BuildingListAttributeSortType
{
    HP = 0,
    Attack,
    Defense,
    ProduceSpeed,
    Output,
    Level,
    GUID,
}
