/// <summary>
/// Null is 0 and Success is 1, failures run 10 to 15, and Max is 16.
/// </summary>
public enum ENUM_UnitCreateCancelResult
{
    ENUM_UnitCreateCancelRs_NULL = 0,
    ENUM_UnitCreateCancelRs_Success = 1,

    // Sec:
    ENUM_UnitCreateCancelRs_GetRoleFail = 10,
    ENUM_UnitCreateCancelRs_ParamError = 11,
    ENUM_UnitCreateCancelRs_GetTemplateFail = 12,
    ENUM_UnitCreateCancelRs_UnitTypeError = 13,
    ENUM_UnitCreateCancelRs_CantEdit = 14,
    ENUM_UnitCreateCancelRs_StateError = 15,

    ENUM_UnitCreateCancelRs_Max
};
