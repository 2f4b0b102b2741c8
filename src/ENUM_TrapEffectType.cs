/// <summary>
/// Values are implicit: Triggered is 0 and Trap is 1.
/// </summary>
public enum ENUM_TrapEffectType
{
    ENUM_TrapEffectType_Triggered,          // 陷阱受害者生成的特效
    ENUM_TrapEffectType_Trap,               // 陷阱本身的特效
};
