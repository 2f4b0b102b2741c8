//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_GetCombatDefBonusResult
{
    /// <summary>
    /// Success is 1; a result of 0 matches no named member here.
    /// </summary>
    ENUM_GetCombatDefBonusRs_Success = 1,
}
