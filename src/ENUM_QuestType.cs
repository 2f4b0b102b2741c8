//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_QuestType
{
    /// <summary>
    /// NULL is 0; the types after it are implicit, Pve 1 through Event 5, so inserting one
    /// renumbers the rest.
    /// </summary>
    ENUM_QuestType_NULL = 0,

    // PVE任務
    ENUM_QuestType_Pve,

    // 擴充任務
    ENUM_QuestType_Extension,

    // 每日隨機任務
    ENUM_QuestType_DailyRandom,

    // 每日特殊任務
    ENUM_QuestType_DailySpecial,

    // 活動任務
    ENUM_QuestType_Event,
}
