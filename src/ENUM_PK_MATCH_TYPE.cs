//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// GUIPKBunker.Open type: PKManager opens the defence bunkers with 0 and the attack bunkers with 1.
/// </summary>
public enum ENUM_PK_MATCH_TYPE
{
    DEFENSE = 0,
    ATTACK = 1,
}
