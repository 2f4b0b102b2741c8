//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_PKDefCitizenDeployResult
{
    /// <summary>
    /// NULL is 0, the default value of an unset result.
    /// </summary>
    ENUM_PKDefCitizenDeployRs_NULL = 0,

    ENUM_PKDefCitizenDeployRs_Success = 1,

    // Sec:
    ENUM_PKDefCitizenDeployRs_GetRoleFail = 10,
    /// <summary>
    /// Failures count up from GetRoleFail at 10 without gaps, through Fail at 17.
    /// </summary>
    ENUM_PKDefCitizenDeployRs_ParamError = 11,
    ENUM_PKDefCitizenDeployRs_GetBuildingFail = 12,
    ENUM_PKDefCitizenDeployRs_StateError = 13,
    ENUM_PKDefCitizenDeployRs_GetCitizenFail = 14,
    ENUM_PKDefCitizenDeployRs_GetTemplateFail = 15,
    ENUM_PKDefCitizenDeployRs_CitizenTypeError = 16,
    ENUM_PKDefCitizenDeployRs_Fail = 17,

    /// <summary>
    /// Max follows Fail at 17, so it equals 18.
    /// </summary>
    ENUM_PKDefCitizenDeployRs_Max
};

//----------------------------------------------------------------------------
// Const
//----------------------------------------------------------------------------
public enum ENUM_PKDefCitizenDeployType
{
    /// <summary>
    /// Deploy actions start at 1, so 0 names no action; Add, Switch and Del take 1, 2 and 3.
    /// </summary>
    ENUM_PKDefCitizenDeployType_Add = 1,
    ENUM_PKDefCitizenDeployType_Switch = 2,
    ENUM_PKDefCitizenDeployType_Del = 3,
};
