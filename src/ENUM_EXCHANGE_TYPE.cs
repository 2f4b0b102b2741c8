//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Where GUIExchangeInfo was opened from. NULL (the reset value) and NONE both mean nowhere.
/// </summary>
public enum ENUM_EXCHANGE_TYPE
{
    NONE = 0,
    NULL = NONE,
    CITIZENLIST_MINI,
    BARRACK,
    MY_MERCENARY,
    MERCENARY_LIST,
    HIRED_MERCENARY,
    BUILDING_ASSIGNJOBBUTTON,
    BUILDING_GUARDBUTTON,
    PK_DEFENSE,
    PK_ATTACK,
    BUILDING_LIST,
}
