//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Shared combat record iType: 1 puts the sharer on the attacking side.
/// </summary>
public enum eCombatType
{
    Attack = 1,
}
