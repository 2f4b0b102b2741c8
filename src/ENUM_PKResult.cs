/// <summary>
/// None is -1; Win, Lose and Draw take 0 to 2, and Max is 3.
/// </summary>
public enum ENUM_PKResult
{
    ENUM_PKResult_None = -1,
    ENUM_PKResult_Win = 0,
    ENUM_PKResult_Lose,
    ENUM_PKResult_Draw,

    ENUM_PKResult_Max,
}
