//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_TrapState
{
    /// <summary>
    /// None is 0, and the four states take the explicit values 1 to 4.
    /// </summary>
    ENUM_Trap_None = 0,

    ENUM_Trap_Active = 1,       //剛建好的狀態

    ENUM_Trap_Idle = 2,         //轉active的狀態

    ENUM_Trap_Pause = 3,        //整個至不啟用的狀態

    ENUM_Trap_Trigger = 4,      //開始觸發的狀態

    /// <summary>
    /// Max follows Trigger and equals 5.
    /// </summary>
    ENUM_TrapState_Max,
}
