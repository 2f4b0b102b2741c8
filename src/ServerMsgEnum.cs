/// <summary>
/// Enumerations of disconnect reasons and of citizen evolution result codes; in the result codes,
/// NULL is 0 and Success is 1, and the failure codes begin at 10.
/// </summary>
public enum ENUM_DisconnectType
{
    ENUM_DisconnectType_NoInternet = 0,
    ENUM_DisconnectType_NoConnectSetting = 1,
    ENUM_DisconnectType_NoPolicyServer = 2,
    ENUM_DisconnectType_NoGameServer = 3,
    ENUM_DisconnectType_DuplicateLogin = 4,
    ENUM_DisconnectType_Normal = 5,
}

public enum ENUM_CitizenEvolutionResult
{
    ENUM_CitizenEvolutionRs_NULL,
    ENUM_CitizenEvolutionRs_Success,

    /// <summary>
    /// Each later member counts up by one from 10, so ParamError_Type is 11, ChargeFail_Money is 20
    /// and ENUM_CitizenEvolutionRs_Max is 21.
    /// </summary>
    ENUM_CitizenEvolutionRs_GetRoleFail = 10,
    ENUM_CitizenEvolutionRs_ParamError_Type,
    ENUM_CitizenEvolutionRs_ParamError_GUID,
    ENUM_CitizenEvolutionRs_GetTempDataFail,
    ENUM_CitizenEvolutionRs_GetTemplateFail,
    ENUM_CitizenEvolutionRs_CheckStarLvFail,
    ENUM_CitizenEvolutionRs_CitizenTypeError,
    ENUM_CitizenEvolutionRs_CheckLvFail,
    ENUM_CitizenEvolutionRs_CheckBarrackFail,

    ENUM_CitizenEvolutionRs_ChargeFail_EP,
    ENUM_CitizenEvolutionRs_ChargeFail_Money,

    ENUM_CitizenEvolutionRs_Max,
}
