//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_SIDE
{
    ENUM_SIDE_OFFENSE = 0, // Attacker
    /// <summary>
    /// OFFENCE is a second spelling of OFFENSE, and both are 0.
    /// </summary>
    ENUM_SIDE_OFFENCE = ENUM_SIDE_OFFENSE,
    ENUM_SIDE_DEFENSE = 1, // Defender
    /// <summary>
    /// ENUM_SIDE is 2, the number of sides.
    /// </summary>
    ENUM_SIDE = 2,
};
