/// <summary>
/// 上帝之手执行成功后返回值
/// </summary>
public enum ENUM_GodPowerCompletedType
{
    /// <summary>
    /// Values start at one, so a zero default matches no named completion type.
    /// </summary>
    ENUM_GodPowerCompletedType_Normal = 1,
    ENUM_GodPowerCompletedType_Offline = 2,
    ENUM_GodPowerCompletedType_Online = 3,
    ENUM_GodPowerCompletedType_InstantDone = 4,
    ENUM_GodPowerCompletedType_FlashDOne = 5
}
