//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_DialogueEffect
{
    /// <summary>
    /// Null is 0, and the four effects follow as 1 to 4.
    /// </summary>
    Null = 0,
    ImageIcon_Shark,
    Screen_Shark,
    ImageIcon_Color,
    Screen_Color,
}
