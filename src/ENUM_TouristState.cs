/// <summary>
/// None is 0, Happy 1 and Talking 2, and Max is 3.
/// </summary>
public enum ENUM_TouristState
{
    ENUM_TouristState_None = 0,
    ENUM_TouristState_Happy,
    ENUM_TouristState_Talking,

    ENUM_TouristState_Max
}
