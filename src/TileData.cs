/// <summary>
/// A tile entry of UnitManager's tile tables.
/// </summary>
public class TileData
{
}
