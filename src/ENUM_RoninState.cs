//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_RoninState
{
    /// <summary>
    /// None is 0; BeHired and Exiting take 1 and 2, and Max is 3.
    /// </summary>
    ENUM_RoninState_None = 0,
    ENUM_RoninState_BeHired,
    ENUM_RoninState_Exiting,
    ENUM_RoninState_Max,
}
