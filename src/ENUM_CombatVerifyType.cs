//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_CombatVerifyType
{
    /// <summary>
    /// Starts at 1: AtkCitizen is 1, DefCitizen 2 and DefBuilding 3; 0 names no member.
    /// </summary>
    ENUM_CVType_AtkCitizen = 1,
    ENUM_CVType_DefCitizen,
    ENUM_CVType_DefBuilding,
}
