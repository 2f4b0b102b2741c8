/// <summary>
/// A building entry of TileMapData; BuildingComparer orders them by data.
/// </summary>
public class S_BuildingTile
{
    public int data;
}
