using UnityEngine;

////////////////////////////////////////////////////////////
/// Class Name: S_COOR, the struct type is store the positon(x,z)
////////////////////////////////////////////////////////////
public struct S_Coor<T>
{
    public T x;
    public T z;
    public S_Coor(T _x, T _z) {
        x = _x;
        z = _z;
    }
}

/// <summary>
/// Per-tile search record; tileID and parentTileID use -1 for none, so a path is traced back
/// through parentTileID until -1.
/// </summary>
public class BFSTileInfo
{
    public int tileID; //目前格子id
    public int type; //格子內容 -1:a*用 0:可放置 1:不可放置 2:起點 3: 終點
    public int status; //狀態 -1:a*用 0:尚未經過 1:已走過 2:不可走
    public int score; //分數
    public int parentTileID; //父節點id, 方便最後用來追朔訊息
    public bool occupied; //佔人的格子

    public BFSTileInfo() {
        Reset();
    }

    /// <summary>
    /// Returns the tile to its unvisited, placeable, unoccupied state so the record can be reused
    /// for a new search.
    /// </summary>
    public void Reset()
    {
        tileID = -1;
        type = 0;
        status = 0;
        score = 0;
        parentTileID = -1;
        occupied = false;
    }
}

/// <summary>
/// Pairs a tile id with a score; tileID is -1 until set.
/// </summary>
public class AdvanceInfo
{
    public int tileID; //目前格子id
    public int score; //格子分數

    public AdvanceInfo()
    {
        tileID = -1;
        score = 0;
    }
}
