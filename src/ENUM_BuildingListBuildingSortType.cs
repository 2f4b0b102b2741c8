//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Building type tabs in order of the toggle group (the selected index is cast to this).
/// </summary>
public enum ENUM_BuildingListBuildingSortType
{
    Gold = 0,
    Soul,
    Defense,
    Function,
    Decoration,
}
