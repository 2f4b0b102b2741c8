//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_AdButtonType
{
    /// <summary>
    /// None is 0, so BuyIAP through OpenMessageRewardPage take 1 to 4.
    /// </summary>
    None = 0,
    BuyIAP,
    BuyAP,
    GoToURL,
    OpenMessageRewardPage,
}
