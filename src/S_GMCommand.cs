/// <summary>
/// Data holder for one GM command: ids, order, type and texts.
/// </summary>
public class S_GMCommand
{
    public int guid;
    public int order;
    public ENUM_GMCommandType type;
    public string Command;
    public string Parameter;
    public string Description;
}
