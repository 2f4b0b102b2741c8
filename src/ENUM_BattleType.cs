//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Same numbers as ENUM_PK_MATCH_TYPE (GUIPKBunker.Open type).
/// </summary>
public enum ENUM_BattleType
{
    Attck = 1,
}
