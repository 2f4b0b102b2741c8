/// <summary>
/// A cleared tile entry of TileMapData.
/// </summary>
public class S_ClearTile
{
}
