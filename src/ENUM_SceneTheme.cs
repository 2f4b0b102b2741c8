/// <summary>
/// Themes run from None at 0 to Christmas at 5, and Max is 6.
/// </summary>
public enum ENUM_SceneTheme
{
    ENUM_SceneTheme_None = 0,
    ENUM_SceneTheme_Default,
    ENUM_SceneTheme_Combat,
    ENUM_SceneTheme_Volcano,
    ENUM_SceneTheme_Crystal,
    ENUM_SceneTheme_Christmas,
    ENUM_SceneTheme_Max
}
