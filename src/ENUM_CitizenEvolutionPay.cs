//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// JsonSlot_Farm.CitizenEvolution type: GUICitizenEvolution sends 0 for the gold path, 1 for the diamond path.
/// </summary>
public enum ENUM_CitizenEvolutionPay
{
    ENUM_CitizenEvolutionPay_Gold = 0,
    ENUM_CitizenEvolutionPay_Diamond = 1,
}
