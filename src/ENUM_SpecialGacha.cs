//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Item mall GUID of the first soul (SP) gacha; ten follow per summon tower level.
/// </summary>
public enum ENUM_SpecialGacha
{
    CS = 300,
}
