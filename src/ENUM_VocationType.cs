//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Vocations; S_BaseRoleData.evolutionPoint holds 4.
/// </summary>
public enum ENUM_VocationType
{
    ENUM_VocationType_Count = 4,
}
