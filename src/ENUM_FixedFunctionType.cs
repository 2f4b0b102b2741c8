//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// FunctionSwitch table GUIDs.
/// </summary>
public enum ENUM_FixedFunctionType
{
    ENUM_FixFunc_Zone = 1,
}
