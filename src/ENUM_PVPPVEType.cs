/// <summary>
/// PVE is 0 and PVP is 1, so Max at 2 is the count.
/// </summary>
public enum ENUM_PVPPVEType
{
    PVE = 0,
    PVP,
    Max
}
