//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_SetBunkerDefPosResult
{
    ENUM_SetBunkerDefPosRs_NULL = 0,
    ENUM_SetBunkerDefPosRs_Success = 1,

    /// <summary>
    /// Failures start at 10 with ParamError; this enum has no GetRoleFail code.
    /// </summary>
    ENUM_SetBunkerDefPosRs_ParamError = 10,
    ENUM_SetBunkerDefPosRs_StateError = 11,

    /// <summary>
    /// Max is 12.
    /// </summary>
    ENUM_SetBunkerDefPosRs_Max
};
