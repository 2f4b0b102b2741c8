//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_VisitorEmployResult
{
    /// <summary>
    /// Success is 1; CheckTmpIDFail is 10 and CheckPriceFail 11, the two named failure codes.
    /// </summary>
    ENUM_VisitorEmployRs_Success = 1,
    ENUM_VisitorEmployRs_CheckTmpIDFail = 10,
    ENUM_VisitorEmployRs_CheckPriceFail = 11,
}
