/// <summary>
/// Tourist states are numbered 0 to 2 implicitly, and Max at 3 is their count.
/// </summary>
public enum ENUM_PlayerTouristState
{
    ENUM_PlayerTouristState_None = 0,
    ENUM_PlayerTouristState_Responing,
    ENUM_PlayerTouristState_Exiting,
    ENUM_PlayerTouristState_Max

}
