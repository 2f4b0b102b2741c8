/// <summary>
/// In ENUM_RANK_TAG_TYPE, NOT_READY and GLOBAL share the value 2.
/// </summary>
enum ENUM_TAG_TYPE
{
    DAILY_MISSION = 0,
    NORMAL_MISSION = 1,
    ACHIEVEMENT,
    END
}


public enum ENUM_RANK_TAG_TYPE
{
    SERVER = 0,
    FRIENDS = 1,
    NOT_READY = 2,
    GLOBAL = 2,
    GUILD = 3,
    END
}
