//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------

public enum ENUM_RoleGameState
{
    /// <summary>
    /// Null is 0, the default; Farm, Attack and Defense take the explicit values 1 to 3.
    /// </summary>
    ENUM_RoleGameState_Null = 0,

    ENUM_RoleGameState_Farm = 1,
    ENUM_RoleGameState_Attack = 2,
    ENUM_RoleGameState_Defense = 3,
}
