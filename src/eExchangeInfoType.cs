/// <summary>
/// GUIExchangeInfo sources as GUIRoot names them; they are ENUM_EXCHANGE_TYPE values.
/// </summary>
public static class eExchangeInfoType
{
    public const ENUM_EXCHANGE_TYPE NONE = ENUM_EXCHANGE_TYPE.NONE;
}
