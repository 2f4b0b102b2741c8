//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Arrays of GUICitizenListNew_Mini are sized Max.
/// </summary>
public enum ENUM_CitizenListNewShowType
{
    Manage = 0,
    Battle,
    Mercenary,
    Max,
}
