/// <summary>
/// Declares three enumerations; in ENUM_ADType the trailing ENUM_ADType_End takes the next value,
/// 2, which equals the number of members before it.
/// </summary>
public enum ENUM_ADType
{
    ENUM_ADType_Unity = 0,
    ENUM_ADType_Chartboost = 1,
    ENUM_ADType_End,
}

public enum ENUM_EVENT_TAG_TYPE
{
    NORMAL = 0,
    NOT_READY = 1,
    GUILD = 1,
    END,
};

public enum ENUM_FixSystemMsgType
{
    ENUM_FixSysMsg_ServerShutdown,
    ENUM_FixSysMsg_ServerShutdown10,
    ENUM_FixSysMsg_ServerShutdown1,
    ENUM_FixSysMsg_DisconnectBySelf,
    // Types before this one are system broadcasts.
    ENUM_FixSysMsg_FirstObtainEquipmentAmount,

    /// <summary>
    /// The five members above are numbered implicitly from 0 to 4, so values 5 through 9 belong to
    /// no member.
    /// </summary>
    ENUM_FixSysMsg_Gacha = 10,
    ENUM_FixSysMsg_CitizenEvolution = 20,
    ENUM_FixSysMsg_PVEPass = 30,
    ENUM_FixSysMsg_EventPass = 40,
    ENUM_FixSysMsg_Quest = 50,
}
