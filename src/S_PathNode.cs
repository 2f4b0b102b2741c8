/// <summary>
/// One step of a found path: the tile and the direction to the next tile (INVALID_DIR on the last).
/// A struct, so a node filled and added in a loop is copied into the list each time.
/// </summary>
public struct S_PathNode
{
    public int x;
    public int y;
    public eDirection dir;
}
