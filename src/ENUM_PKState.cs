/// <summary>
/// Battle phases are numbered 0 to 3 in order, and Max is 4.
/// </summary>
public enum ENUM_PKState
{
    ENUM_PKState_None = 0,
    ENUM_PKState_Battling = 1,
    ENUM_PKState_Replaying = 2,
    ENUM_PKState_End = 3,

    ENUM_PKState_Max,
};
