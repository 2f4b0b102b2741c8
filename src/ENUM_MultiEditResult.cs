//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_MultiEditResult
{
    /// <summary>
    /// NULL is 0, the default value of an unset field, distinct from Success at 1.
    /// </summary>
    ENUM_MultiEditRs_NULL = 0,

    ENUM_MultiEditRs_Success = 1,

    // Sec:
    ENUM_MultiEditRs_GetRoleFail = 10,
    /// <summary>
    /// Failure codes follow GetRoleFail at 10 one by one, up to GetDecoFail at 19.
    /// </summary>
    ENUM_MultiEditRs_ArgumentError = 11,
    ENUM_MultiEditRs_GetBuildingFail = 12,
    ENUM_MultiEditRs_GetRoadFail = 13,
    ENUM_MultiEditRs_AddRoadFail = 14,
    ENUM_MultiEditRs_GetTemplateFail = 15,
    ENUM_MultiEditRs_ChargeFail = 16,
    ENUM_MultiEditRs_TeleportNotConnectCastle = 17,
    ENUM_MultiEditRs_TeleportNotConnectRoad = 18,
    // 老舊資料，刪掉鑽石會卡時間band-aid
    ENUM_MultiEditRs_GetDecoFail = 19,

    /// <summary>
    /// Max is 20, one past GetDecoFail.
    /// </summary>
    ENUM_MultiEditRs_Max
};
