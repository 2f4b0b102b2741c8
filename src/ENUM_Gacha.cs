//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Item mall GUIDs of gachas. NewbieFree is GameDefine.TMP_IM_GACHANEWBIEFREE_STARTID.
/// </summary>
public enum ENUM_Gacha
{
    NewbieFree = GameDefine.TMP_IM_GACHANEWBIEFREE_STARTID,
}
