/// <summary>
/// Selectable map unit that adds nothing to Unit's behavior.
/// </summary>
public class WoodSign : Unit
{
    public WoodSign()
    {
    }
}
