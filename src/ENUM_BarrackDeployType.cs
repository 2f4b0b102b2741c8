//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_BarrackDeployType
{
    /// <summary>
    /// Add is 0 and the others count on from it: Del is 1 and Switch is 2.
    /// </summary>
    ENUM_BarrackDeployType_Add = 0,
    ENUM_BarrackDeployType_Del,
    ENUM_BarrackDeployType_Switch,
}
