/// <summary>
/// Null is 0, the default value, and Normal is 1.
/// </summary>
public enum ENUM_PaymentType
{
    Null = 0,
    Normal = 1,
}
