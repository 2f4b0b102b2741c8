/// <summary>
/// A road entry of TileMapData.
/// </summary>
public class S_RoadTile
{
}
