//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// The language list of GUIOption (strings 1810 to 1812) is in this order; its index is cast to this.
/// </summary>
public enum ENUM_LanguageType
{
    ENUM_LanguageType_ZHTW = 0,
    ENUM_LanguageType_ZHCN,
    ENUM_LanguageType_EN,
}
