//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_TipSpriteArrow
{
    /// <summary>
    /// Four directions take the explicit values 0 to 3; there is no Max member.
    /// </summary>
    Top = 0,
    Bottom = 1,
    Left = 2,
    Right = 3
}
