//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_GamePlatform
{
    /// <summary>
    /// Android is 0, iOS 1 and PC 2, counting up in the order declared here.
    /// </summary>
    ENUM_GamePlatform_Android = 0,
    ENUM_GamePlatform_iOS,
    ENUM_GamePlatform_PC,
}
