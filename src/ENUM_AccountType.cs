//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Account type (AccountData emAccountType). NULL and Null are the same.
/// </summary>
public enum ENUM_AccountType
{
    ENUM_AccountType_NULL = 0,
    ENUM_AccountType_Null = ENUM_AccountType_NULL,
    ENUM_AccountType_PVE,
    ENUM_AccountType_Event,
}
