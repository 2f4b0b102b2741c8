public enum ENUM_SkillSoundType
{
    /// <summary>
    /// Values 0 to 2 are explicit and cover flight, hit and effect. Max is 3.
    /// </summary>
    MissileSound = 0,   // 飛行中的音效
    TouchSound = 1,     // 中彈時音效
    EffectSound = 2,    // 效果發動時的音效
    Max,
}
