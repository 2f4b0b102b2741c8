/// <summary>
/// One summon result shown by GUISummonResult: the gacha type, the citizen or gift box GUID, and
/// the running index that slots are matched by.
/// </summary>
public struct SummonShowData
{
    public ENUM_GachaType Type;
    public int GUID;
    public int Index;
}
