/*
 * Runs breadth-first searches over a tile grid of at most 64 by 64, indexed [x, y], with tile IDs
 * x + y*width. CreateMap allocates the tiles, SetTileType marks each as nothing, road or target,
 * and SetMapReady caches the IDs that the queue carries. SetStartPoint then feeds FindTarget,
 * which walks road tiles in four directions to the nearest acceptable target. OccupyZoneUpdate
 * starts at (doorX, doorY - 2), marks unprotected roads as occupied and builds a score per
 * main-part tile that GetAdvanceList returns. Both searches reset the shared tile state and
 * advance lists first, and both read live tile and combat data from the app's managers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BFS
{
    /// <summary>
    /// Map length max
    /// </summary>
    private const int m_MapLengthMax = 64;

    private int m_MapWidth;
    private int m_MapHeight;
    /// <summary>
    /// Door coordinates are stored without checks; OccupyZoneUpdate starts its walk at (doorX,
    /// doorY - 2).
    /// </summary>
    private int m_MapDoorX;
    private int m_MapDoorY;

    private BFSTileInfo[,] m_MapInfo;
    private S_Coor<int> m_Start = new S_Coor<int>();
    /// <summary>
    /// Holds tile IDs as boxed ints, which are decoded back to coordinates with GetTileXY.
    /// </summary>
    private Queue m_ProcQueue = new Queue();

    /// <summary>
    /// m_AdvanceList_T lists each tile newly occupied by one OccupyZoneUpdate, with its BFS score.
    /// m_AdvanceList_R maps main-part tile keys to the summed score of their occupied tiles.
    /// </summary>
    List<AdvanceInfo> m_AdvanceList_T = new List<AdvanceInfo>();
    Dictionary<int, int> m_AdvanceList_R = new Dictionary<int, int>();

    public BFS()
    {
    }

    #region Public Methods

    /// <summary>
    /// Create BFS Map
    /// x軸最大 m_MapLengthMax 格
    /// y軸最大 m_MapLengthMax 格
    /// </summary>
    /// <param name="width">加上外牆的寬度</param>
    /// <param name="height">加上外牆的高度</param>
    /// <returns>true:create success; false:create error; Error sample call height or width more than m_MapLengthMax</returns>
    public bool CreateMap(int width, int height, int mapDoorX, int mapDoorY)
    {
        // Sizes outside 1..64 are rejected before any state changes, so a failed call keeps the
        // previous map.
        if (width <= 0 || width > m_MapLengthMax || height <= 0 || height > m_MapLengthMax)
        {
            return false;
        }

        m_MapWidth = width;
        m_MapHeight = height;

		m_MapDoorX = mapDoorX;
        m_MapDoorY = mapDoorY;

        // Tiles are indexed [x, y] with x below the width. SetStartPoint and the searches bound x
        // by the width as well.
        m_MapInfo = new BFSTileInfo[m_MapWidth,m_MapHeight];
        for (int i=0; i<m_MapWidth; i++)
        {
            for (int j=0; j<m_MapHeight; j++)
            {
                BFSTileInfo bfsTileInfo = new BFSTileInfo();
                m_MapInfo[i, j] = bfsTileInfo;
            }
        }

        return true;
    }


    /// <summary>
    /// 0: Nothing; 1: Road; 2:Target
    /// </summary>
    /// <param name="row"></param>
    /// <param name="col"></param>
    /// <param name="type"></param>
    public void SetTileType(int row, int col, int type)
    {
        // Values outside 0..2 are ignored silently. The first index is the x axis, bounded by the
        // width.
        if (type<0 || type>2)
        {
            return;
        }
        m_MapInfo[row, col].type = type;
    }

		public int GetTileType(int row, int col)
		{
			return m_MapInfo [row, col].type;
		}

    /// <summary>
    /// Set Map Ready
    /// </summary>
    public void SetMapReady()
    {
        for (int i = 0; i < m_MapWidth; i++)
        {
            for (int j = 0; j < m_MapHeight; j++)
            {
                // Must run after CreateMap and before any search, since the queue carries these
                // cached IDs and GetTileXY decodes them.
                m_MapInfo[i, j].tileID = GetTileID(i,j);
            }
        }
    }

    public int GetTileID(int x, int y)
    {
        // Example with width 10: tile (3, 2) gets 3 + 2*10 = 23, and GetTileXY(23) gives back 23 %
        // 10 = 3 and 23 / 10 = 2.
        return x + y * m_MapWidth;
    }

    public void GetTileXY(int tileID, ref int x, ref int y)
    {
        x = tileID % m_MapWidth;
        y = tileID / m_MapWidth;
    }


    public Dictionary<int, int> GetAdvanceList()
    {
        // Returns the live dictionary, which the next ResetFindTarget or OccupyZoneUpdate clears
        // and refills.
        return m_AdvanceList_R;
    }



    /// <summary>
    /// Set Start Point
    /// </summary>
    public bool SetStartPoint(int x, int y)
    {
        // x is bounded by the width and y by the height, matching the [x, y] layout.
        if (x < 0 || x >= m_MapWidth || y < 0 || y >= m_MapHeight)
        {
            return false;
        }

        //start point must be road
        if (m_MapInfo[x,y].type != 1)
        {
            return false;
        }

        m_Start.x = x;
        m_Start.z = y;

        return true;
    }


    /// <summary>
    /// Reset Search Status Ready to FindTarget
    /// </summary>
    public void ResetFindTarget()
    {
        // Status 0 is an unvisited road, 1 is queued, and 2 is expanded or impassable. Non-road
        // tiles, targets included, start at 2 so they are never enqueued. The occupied flag is not
        // touched here.
        for (int i = 0; i < m_MapWidth; i++)
        {
            for (int j = 0; j < m_MapHeight; j++)
            {
                m_MapInfo[i, j].score = 0;
                m_MapInfo[i, j].parentTileID = -1;
                if (m_MapInfo[i, j].type == 1)
                {
                    m_MapInfo[i, j].status = 0;
                }
                else
                {
                    m_MapInfo[i, j].status = 2;
                }
            }
        }
        m_ProcQueue.Clear();

		m_AdvanceList_T.Clear ();
		m_AdvanceList_R.Clear ();
    }


    /// <summary>
    /// Use BFS search road
    /// </summary>
    /// <param name="x">output target x</param>
    /// <param name="y">output target y</param>
    /// <returns>Distance to the target (0: Search Fail)</returns>
    public int FindTarget(ref int x, ref int y, ENUM_UnitType unitType1, ENUM_UnitType unitType2)
    {
        // A unit type other than None must be a building unit, otherwise the search fails at once
        // with 0.
        if ( unitType1 != ENUM_UnitType.ENUM_UnitType_None && C_RoleDataEx.IsBuildingUnit(unitType1)==false )
        {
            return 0;
        }
        if ( unitType2 != ENUM_UnitType.ENUM_UnitType_None && C_RoleDataEx.IsBuildingUnit(unitType2)==false )
        {
            return 0;
        }

        ResetFindTarget();

        int Currx = m_Start.x;
        int Curry = m_Start.z;

        // RoadCount limits the loop to width*height + 1 expansions; a queue that runs dry ends it
        // sooner.
        int RoadCount = 0;
        int MaxCycle = m_MapWidth * m_MapHeight;
        do
        {
            ++RoadCount;

            m_MapInfo[Currx, Curry].status = 2;

			int StartX = Currx - 1;
			int EndX = Currx + 1;
			int StartY = Curry - 1;
			int EndY = Curry + 1;
			
			for (int tileX = StartX; tileX <= EndX; tileX++)
			{
				for (int tileY = StartY; tileY <= EndY; tileY++)
				{
					if (tileX < 0 || tileX >= m_MapWidth || tileY < 0 || tileY >= m_MapHeight)
					{
						continue;
					}

					// Diagonal neighbours are skipped, so the search moves in four directions
					// only.
					if (tileX == Currx - 1 && tileY == Curry - 1
					    || tileX == Currx + 1 && tileY == Curry - 1
					    || tileX == Currx - 1 && tileY == Curry + 1
					    || tileX == Currx + 1 && tileY == Curry + 1
					    )
					{
						continue;
					}

                    // Targets are tested before the visited check, so a target beside any expanded
                    // tile ends the search even though it is never enqueued. The result is the
                    // current tile's score plus 1. A target next to the start returns 1, so 0 can
                    // only mean failure.
                    if (m_MapInfo[tileX, tileY].type == 2) //target
                    {
						bool isAttack = true;
						//tower, trap search unit need match unit type
						if (unitType1 != ENUM_UnitType.ENUM_UnitType_None)
						{
							// 塔攻擊總部就是攻擊
							S_Unit_Tmp unitTmp_A = GameDataDB.UnitDB.GetData (
								                   Project2App.instance.mapManager.GetTile ((uint)tileX, (uint)tileY).GetUnitTempleteID ());
							// With a unit type given, a tower accepts a castle whose attack is
							// above 0. Otherwise the live tile's type must equal one of the two
							// unit types. With unitType1 None every target is accepted.
							if (unitType1 == ENUM_UnitType.ENUM_UnitType_Tower 
								&& unitTmp_A.Type == ENUM_UnitType.ENUM_UnitType_Castle && unitTmp_A.Attr.Attack > 0)
							{
								isAttack = true;
							}
							else if (Project2App.instance.mapManager.GetTile ((uint)tileX, (uint)tileY).GetTileType () != unitType1
							    && Project2App.instance.mapManager.GetTile ((uint)tileX, (uint)tileY).GetTileType () != unitType2)
							{
								isAttack = false;
							}
						}

						if (isAttack)
                        {
                            x = tileX;
                            y = tileY;
                            return m_MapInfo[Currx, Curry].score + 1;
                        }

                    }

                    // Queued or expanded tiles are skipped, so each road tile is queued once and
                    // its score is its step count from the start.
                    if (m_MapInfo[tileX, tileY].status == 1 || m_MapInfo[tileX, tileY].status == 2)
                        continue;

                    m_ProcQueue.Enqueue(m_MapInfo[tileX, tileY].tileID);
                    m_MapInfo[tileX, tileY].status = 1;
                    m_MapInfo[tileX, tileY].score = m_MapInfo[Currx, Curry].score + 1;
                    m_MapInfo[tileX, tileY].parentTileID = m_MapInfo[Currx, Curry].tileID;
                }
            }

            if (m_ProcQueue.Count == 0)
                break;

            // Tiles come out first-in, first-out, so they are expanded in order of distance.
            int tileID = (int)m_ProcQueue.Dequeue();


            GetTileXY(tileID, ref Currx, ref Curry);

        } while (RoadCount<=MaxCycle);
        return 0;
    }


    /// <summary>
    /// Use BFS search road
    /// </summary>
    public void OccupyZoneUpdate()
    {
        // Like FindTarget this clears the search state, so both advance lists are empty if the
        // method returns early.
        ResetFindTarget();

        int Currx = m_MapDoorX;
        int Curry = m_MapDoorY - 2;

        int RoadCount = 0;
        int MaxCycle = m_MapWidth * m_MapHeight;


	// If the starting tile is a road still under protection, nothing is searched or occupied.
	Tile zzTile = Project2App.instance.mapManager.GetTile ((uint)Currx, (uint)Curry);

	if ((zzTile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)&& Project2App.instance.combatManager.GetRoadCombatData(zzTile.GetUnitGUID()).protectCount > 0  )
		{
		return;
		}

        do
        {
            ++RoadCount;

            m_MapInfo[Currx, Curry].status = 2;

		Tile aTile = Project2App.instance.mapManager.GetTile ((uint)Currx, (uint)Curry);

		{
			// The walk stops entirely when the tile being expanded is not a road, even if other
			// tiles are still queued.
			if(aTile.GetTileType() != ENUM_UnitType.ENUM_UnitType_Road)
			{
				break;
			}


	    	int RoadProtectNum = Project2App.instance.combatManager.GetRoadCombatData (aTile.GetUnitGUID ()).protectCount;


            // A road with a protection count of 0 or below is occupied only once: its flag is set,
            // its count becomes -1 and it is recorded with its score. Only a main-part tile adds
            // its key to m_AdvanceList_R, starting at 0. Because the flag survives
            // ResetFindTarget, a tile occupied by an earlier call is not recorded again.
            if (RoadProtectNum <= 0)
            {
                if (m_MapInfo[Currx, Curry].occupied == false)
                {
                    m_MapInfo[Currx, Curry].occupied = true;

                    Project2App.instance.combatManager.GetRoadCombatData(aTile.GetUnitGUID()).protectCount=-1;

                    AdvanceInfo advanceInfo = new AdvanceInfo();
                    advanceInfo.tileID = m_MapInfo[Currx, Curry].tileID;
                    advanceInfo.score = m_MapInfo[Currx, Curry].score;
                    m_AdvanceList_T.Add(advanceInfo);

					if (aTile.GetMainPartTile() == aTile  && m_AdvanceList_R.ContainsKey(advanceInfo.tileID) == false)
					{
                    m_AdvanceList_R.Add(advanceInfo.tileID, 0);
					}
                }
            }


            int StartX = Currx - 1;
            int EndX = Currx + 1;
            int StartY = Curry - 1;
            int EndY = Curry + 1;

            for (int x = StartX; x <= EndX; x++)
            {
                for (int y = StartY; y <= EndY; y++)
                {
                    if (x < 0 || x >= m_MapWidth || y < 0 || y >= m_MapHeight)
                    {
                        continue;
                    }

                    if (x == Currx - 1 && y == Curry - 1
                        || x == Currx + 1 && y == Curry - 1
                        || x == Currx - 1 && y == Curry + 1
                        || x == Currx + 1 && y == Curry + 1
                        )
                    {
                        continue;
                    }

                    // A neighbour is enqueued only if it is a road in this grid, unvisited, a road
                    // on the live map and unprotected, so protected roads block the spread.
                    if (m_MapInfo[x, y].type != 1)
                    {
                        continue;
                    }

                    if (m_MapInfo[x, y].status == 1 || m_MapInfo[x, y].status == 2)
                        continue;

					Tile aTile_xy = Project2App.instance.mapManager.GetTile ((uint)x, (uint)y);
					if (aTile_xy.GetTileType () != ENUM_UnitType.ENUM_UnitType_Road) 
					{
						continue;
					}

					int RoadProtectNum_xy = Project2App.instance.combatManager.GetRoadCombatData (aTile_xy.GetUnitGUID ()).protectCount;
                    if (RoadProtectNum_xy > 0) //出兵的時候不要開啟該路，所以 $_RoadProtectNum > 0
                    {
                        continue;
                    }

                    m_ProcQueue.Enqueue(m_MapInfo[x, y].tileID);
                    m_MapInfo[x, y].status = 1;
                    m_MapInfo[x, y].score = m_MapInfo[Currx, Curry].score + 1;
                    m_MapInfo[x, y].parentTileID = m_MapInfo[Currx, Curry].tileID;
                }
            }

				if (m_ProcQueue.Count == 0)
					break;

				int tileID = (int)m_ProcQueue.Dequeue();


            GetTileXY(tileID, ref Currx, ref Curry);

            } 


        } while (RoadCount <= MaxCycle);


		// Adds each recorded tile's score to the entry of its main-part tile when that key exists.
		// Example: a main part recorded at score 2 and another part at score 3 in the same call
		// end with 5.
		foreach (AdvanceInfo advaninfo in m_AdvanceList_T)
		{
			Tile TmpTile = Project2App.instance.mapManager.GetTile((uint)advaninfo.tileID);
			if (TmpTile == null)
			{
				continue;
			}
			int Root = (int)TmpTile.GetMainPartTile().GetIndex();

			if (false == m_AdvanceList_R.ContainsKey(Root))
			{
				continue;
			}
			else
			{
				m_AdvanceList_R[Root] += advaninfo.score;	
			}
		}

		//order
		
		List<KeyValuePair<int, int>> myList = new List<KeyValuePair<int, int>>(m_AdvanceList_R);
		// Sorts the pairs by summed score, lowest first, then rebuilds the dictionary by adding
		// them back in that order.
		myList.Sort
			(
			delegate(KeyValuePair<int, int> s1, KeyValuePair<int, int> s2) 
			{ 
				return s1.Value.CompareTo(s2.Value); 
			}
			);
		
		m_AdvanceList_R.Clear ();
		foreach (KeyValuePair<int, int> pair in myList)
		{
			m_AdvanceList_R.Add (pair.Key, pair.Value);
		}
    }

#endregion
}
