//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Barrack positions; S_BarrackData.citizenGUID holds 16.
/// </summary>
public enum ENUM_BarrackPos
{
    ENUM_BarrackPos_MAX = 16,
}
