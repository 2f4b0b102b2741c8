//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_AttackerType
{
    /// <summary>
    /// Citizen is 0; Building, Player and Trap follow as 1, 2 and 3.
    /// </summary>
    ENUM_AttackerType_Citizen = 0,
    ENUM_AttackerType_Building,
    ENUM_AttackerType_Player,
    ENUM_AttackerType_Trap,
}
