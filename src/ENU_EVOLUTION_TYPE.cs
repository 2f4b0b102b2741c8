//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// NORMAL pays gold (JsonSlot_Farm.CitizenEvolution type 0), KEEP_LV pays diamonds (type 1).
/// </summary>
public enum ENU_EVOLUTION_TYPE
{
    NORMAL = 0,
    KEEP_LV = 1,
}
