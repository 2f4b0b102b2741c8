/// <summary>
/// STAR_CHIP is 0, the four souls take 1 to 4, and END is 5.
/// </summary>
public enum ENUM_SPECIAL_ITEM_ORDER
{
    STAR_CHIP = 0,
    STR_SOUL,
    AGI_SOUL,
    INT_SOUL,
    ETC_SOUL,
    END
}
