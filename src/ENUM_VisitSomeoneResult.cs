//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_VisitSomeoneResult
{
    /// <summary>
    /// Success is 1; failures run from 10: GetRoleFail, then OpenIDNotExit at 11 and QueryFail at
    /// 12.
    /// </summary>
    ENUM_VisitSomeoneRs_Success = 1,
    ENUM_VisitSomeoneRs_GetRoleFail = 10,
    ENUM_VisitSomeoneRs_OpenIDNotExit = 11,
    ENUM_VisitSomeoneRs_QueryFail = 12,
}
