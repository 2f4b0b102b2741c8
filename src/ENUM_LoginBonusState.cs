//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Login bonus days; S_LoginBonusData.state holds 6.
/// </summary>
public enum ENUM_LoginBonusState
{
    ENUM_LoginBonusState_MAX = 6,
}
