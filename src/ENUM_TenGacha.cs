//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Item mall GUID of the first IM gacha; one follows per IM gacha level (the newbie-free ones start at 220).
/// </summary>
public enum ENUM_TenGacha
{
    GemMax = 200,
}
