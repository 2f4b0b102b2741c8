//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_QuestState
{
    // 進行中_新任務(NEW)
    ENUM_QuestState_InProgressNew = 0,

    // 進行中
    ENUM_QuestState_InProgress,

    // 完成
    ENUM_QuestState_Finish,

    // 關閉
    ENUM_QuestState_Close,
    /// <summary>
    /// Closed is an alias of Close, and both are 3, so either name compares equal.
    /// </summary>
    ENUM_QuestState_Closed = ENUM_QuestState_Close,

    /// <summary>
    /// Max follows Closed and equals 4.
    /// </summary>
    ENUM_QuestState_Max
}
