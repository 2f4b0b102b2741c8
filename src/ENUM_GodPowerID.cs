//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// God power position: StartCastGodPower makes FireStone for 0, AngelHeal for 1, Freeze for 2, and
/// the template ID is (id + 1) * 10 + level. Null is the -1 that means no cast.
/// </summary>
public enum ENUM_GodPowerID
{
    ENUM_GodPowerID_Null = -1,
    ENUM_GodPowerID_FireStone = 0,
    ENUM_GodPowerID_AngelHeal = 1,
    ENUM_GodPowerID_Freeze = 2,
}
