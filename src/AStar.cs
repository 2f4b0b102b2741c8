/*
 * Runs A* pathfinding on a grid where a cell is walkable only when its value is 0. Callers size
 * the map with CreatePathMap, fill it with SetPathMap and allocate the search arrays with
 * CreateArray. They then set the endpoints and the diagonal option, call FindPath, and read the
 * route from GetPath. The open list is a binary min-heap on F cost. It is stored from index 1 in
 * m_openList as item IDs, which index the m_openX, m_openZ, m_Fcost and m_Hcost arrays. Per-cell G
 * cost, parent and list membership live in grid cells, and membership markers grow by 2 each
 * search so earlier marks never need clearing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AStar 
{
    //--------------------------------------- Variable Part -----------------------------------------

	public const int PATH_FOUND = 1;
	public const int PATH_NONEXISTENT = 2;
	/// <summary>
	/// These pick whether CheckAdjacent re-scores cells already on the open list. Only Pricise_G
	/// does, and the constructor selects it.
	/// </summary>
	public const int Normal_G = 1;
	public const int Pricise_G = 2;

	//----------------------------------------------------------------------------------------------
	private int m_iMapWidth;//Column
	/// <summary>
	/// X runs along the height (rows 0..height-1) and Z along the width (columns 0..width-1), as
	/// the bounds checks in SetStart, SetTarget and CheckAdjacent show.
	/// </summary>
	private int m_iMapHeight;//Row
	
	/// <summary>
	/// These are compared against m_whichList. A cell equal to m_onOpenList is open, one equal to
	/// m_onClosedList is closed, and any other value counts as untouched in the current search.
	/// </summary>
	private int m_onOpenList;
	private int m_onClosedList = 10;

	/// <summary>
	/// m_numOfOpenListItems is the heap size, with live positions 1..count. m_newOpenListItemID is
	/// the last item ID handed out, so each open-list entry gets its own slot in the per-item
	/// arrays.
	/// </summary>
	private int m_numOfOpenListItems;
	private int m_newOpenListItemID;

	private const int m_notfinished = 0;
	private const int m_notStarted = 0;
	private const int m_walkable = 0;

	private AStarCell<short> m_PathMap = new AStarCell <short> ();

	private S_Coor<int> m_Start = new S_Coor<int> ();
	private S_Coor<int> m_Target = new S_Coor<int> ();

	private AStarCell<int> m_whichList = new AStarCell<int> ();
	/// <summary>
	/// Heap of item IDs; position 1 holds the item with the lowest F cost.
	/// </summary>
	private int[] m_openList;
	private AStarCell<int> m_parentX = new AStarCell<int> ();
	private AStarCell<int>	m_parentZ = new AStarCell<int> ();
	private AStarCell<int>	m_Gcost = new AStarCell<int> ();

	/// <summary>
	/// These are indexed by item ID, not heap position, so heap swaps move only the IDs in
	/// m_openList.
	/// </summary>
	private int[] m_openX;
	private int[] m_openZ;
	private int[] m_Fcost;
	private int[] m_Hcost;
	
	private int m_OptionG;
	private bool m_bEnableAllDirect;

	private List<S_Coor<int>> m_vPath = new List<S_Coor<int>>();

	//--------------------------------------------------------------------------------------------- 

	public AStar ()
	{
        m_OptionG = Pricise_G;
	}

	//Create the path array that is already dynamic in row size
	public void CreateArray ()
	{
		// The extra slots exist because heap positions and item IDs both start at 1, leaving index
		// 0 unused. This reads m_iMapWidth and m_iMapHeight, so CreatePathMap must run first.
		m_openList = new int [m_iMapWidth*m_iMapHeight+2];
		m_openX = new int [m_iMapWidth*m_iMapHeight+2];
		m_openZ = new int [m_iMapWidth*m_iMapHeight+2];
		m_Fcost = new int [m_iMapWidth*m_iMapHeight+2];
		m_Hcost = new int [m_iMapWidth*m_iMapHeight+2];

		m_whichList.CreateCell (m_iMapHeight, m_iMapWidth, 1);
		m_parentX.CreateCell (m_iMapHeight, m_iMapWidth, m_iMapHeight);
		m_parentZ.CreateCell (m_iMapHeight, m_iMapWidth, m_iMapWidth);
		m_Gcost.CreateCell (m_iMapHeight, m_iMapWidth, 1);
	}

	/// <summary>
	/// Set Start Point
	/// </summary>
	public bool SetStart (int X, int Z)
	{
		// A coordinate off the grid or on a blocked cell returns false and leaves the previous
		// start unchanged.
		if (X > m_iMapHeight-1 || X < 0 || Z > m_iMapWidth-1 || Z < 0)
		{
			return false;
		}

		if (m_PathMap.GetCell_Value(X, Z) != m_walkable) //Unwalkable
		{
			return false;
		}
		
		m_Start.x = X;
		m_Start.z = Z;
		
		return true;
	}

	/// <summary>
	/// Set Target Point
	/// </summary>
	public bool SetTarget(int X, int Z)
	{
		// Same checks as SetStart; a failed call keeps the old target.
		if (X > m_iMapHeight-1 || X < 0 || Z > m_iMapWidth-1 || Z < 0)
		{
			return false;
		}

		if (m_PathMap.GetCell_Value(X,Z) != m_walkable) //Unwalkable
		{
			return false;
		}
		
		m_Target.x = X;
		m_Target.z = Z;

		return true;
	}

	/// <summary>
	/// Create Path Map (width, height)
	/// </summary>
	public void CreatePathMap (int iWidth, int iHeight)
	{
		m_iMapWidth = iWidth;
		m_iMapHeight = iHeight;

		m_PathMap.CreateCell (m_iMapWidth, m_iMapHeight, 1);
	}

	/// <summary>
	/// Set Path Map
	/// 0: walkable
	/// </summary>
	public void SetPathMap (int Row, int Col,short Val)
	{
		m_PathMap.SetCell (Row, Col, Val);
	}

	/// <summary>
	/// Reset Path Map to unwalkable
	/// </summary>
	public void ResetPathMap ()
	{
		m_PathMap.ResetCell (1);
	}

	public short GetPathMap (int Row, int Col)
	{
		return m_PathMap.GetCell_Value (Row, Col);
	}

    void InitValueSetting()
    {
        // Once the marker passes 1000000, every cell is zeroed and the markers restart so they
        // cannot grow without bound. The first search after a reset then uses 12 for closed and 11
        // for open.
        if (m_onClosedList > 1000000) //reset whichList occasionally
        {
            for (int i=0; i<m_iMapHeight; i++)
            {
                for (int j=0; j<m_iMapWidth; j++)
                {
                    m_whichList.SetCell(i, j, 0);
                }
            }
            m_onClosedList = 10;
        }

        // Example: the first search uses closed 12 and open 11, and the next uses 14 and 13, so
        // marks left at 11 or 12 match neither and read as unvisited.
        m_onClosedList = m_onClosedList+2;
        m_onOpenList=m_onClosedList-1;
        m_newOpenListItemID=0;
        
        // This seeds the heap with the start as item ID 1 at position 1 with G cost 0. Its F cost
        // is never needed because FindPath pops it before any heap comparison. The first neighbour
        // added afterwards also gets ID 1, reusing the slot once the start is gone.
        m_numOfOpenListItems=1;
        m_openList[1]=1;
		int NewItemIDIndex = m_openList[1];
        m_openX[NewItemIDIndex]= m_Start.x;
        m_openZ[NewItemIDIndex]= m_Start.z;
		m_Gcost.SetCell(m_Start.x, m_Start.z, 0);
    }

    /// <summary>
    /// Read Path
    /// </summary>
	void ReadPath ()
	{
		// Walks the parent grid back from the target until it reaches the start, then appends the
		// start and reverses. The result runs start to target with both ends included. The
		// do-while relies on FindPath having ruled out start equal to target.
		m_vPath.Clear ();

        int _X = m_Target.x;
        int _Z = m_Target.z;

		do
		{
			S_Coor<int> Path;
			Path.x = _X;
			Path.z = _Z;
			m_vPath.Add (Path);

			S_Coor<int> Parent;
			Parent.x = m_parentX.GetCell_Value (_X, _Z);
			Parent.z = m_parentZ.GetCell_Value (_X, _Z);
            _X = Parent.x;
            _Z = Parent.z;
		} while ( (_X != m_Start.x) || (_Z != m_Start.z) );
		m_vPath.Add (m_Start);

		m_vPath.Reverse ();
	}

    void CheckAdjacent(int parentXval, int parentZval)
    {
        // Scans the 3x3 block around the parent, including the parent itself, which is skipped
        // because it is already closed.
        for (int y = parentZval - 1; y <= parentZval + 1; y++)
        {
            for (int x = parentXval - 1; x <= parentXval + 1; x++)
            {
                if (x < 0 || y < 0 || x >= m_iMapHeight || y >= m_iMapWidth)
                    continue;

                if (m_whichList.GetCell_Value(x, y) == m_onClosedList)//on closed list, it was calculated as finish 
                    continue;

                if (m_PathMap.GetCell_Value(x, y) != m_walkable) //fill points
                    continue;
				
				// With diagonals disabled only the four orthogonal neighbours remain.
				if(!m_bEnableAllDirect)
				{
					if ((y == (parentZval - 1) && x == (parentXval - 1))
						|| (y == (parentZval - 1) && x == (parentXval + 1))
						|| (y == (parentZval + 1) && x == (parentXval - 1))
						|| (y == (parentZval + 1) && x == (parentXval + 1))
						)
					{
						continue;
					}
				}

				//同X 或 同Z 有點時 則不允許
				if (m_PathMap.GetCell_Value (parentXval, y) != m_walkable
				    || m_PathMap.GetCell_Value (x, parentZval) != m_walkable) 
				{
                    // A diagonal move needs both cells it passes beside, (parentX, y) and (x,
                    // parentZ), to be walkable, so paths never cut a blocked corner. For straight
                    // moves these two cells are the parent and the neighbour, which already
                    // passed.
                    continue;
				}
	
                // Cells that are neither open nor closed in this search are added; open ones may
                // be re-scored instead.
                if (m_whichList.GetCell_Value(x, y) != m_onOpenList)
                {
                    // this is the new item to open list. make a parent and score
                    m_numOfOpenListItems = m_numOfOpenListItems + 1;
                    m_newOpenListItemID = m_newOpenListItemID + 1;

                    // The new entry goes at the end of the heap, position m_numOfOpenListItems,
                    // and AddToOpenList sifts it up.
                    AddToOpenList(m_newOpenListItemID, m_numOfOpenListItems, x, y, parentXval, parentZval);
                    
                }
                else //this is on open list
                {
                    if (m_OptionG == Pricise_G)
                    {
                        //check if this is better and update the status
                        CheckItemGValue(x, y, parentXval, parentZval);
                    }                    
                }
            }   
        }
    }

    /// <summary>
    /// Sifts the entry at pos down the min-heap. Each step picks the smaller child, preferring the
    /// right one on ties, and swaps while that child's F cost is no greater than the current
    /// entry's.
    /// </summary>
    void DownHeap(int pos)
    {
        int Small = 0;
        int Middle = 0;
        int Temp = 0;

        Middle = pos;
        while ((Middle*2 <= m_numOfOpenListItems))
        {
            Small = Middle;
            if ( (2*Small+1 <= m_numOfOpenListItems) )//has two child
            {
                if (m_Fcost[m_openList[Small]] >= m_Fcost[m_openList[2*Small]])
                {
                    Middle = 2*Small;
                }
                 // RIGHT EXIST
                if (m_Fcost[m_openList[Middle]] >= m_Fcost[m_openList[2*Small+1]])
                {
                    Middle = 2*Small+1;
                }
                    
            }//если наследник 1
            else if ( (2*Small <= m_numOfOpenListItems) ) //only one child
            {
                if (m_Fcost[m_openList[Small]] >= m_Fcost[m_openList[2*Small]])
                {
                    Middle = 2*Small;
                }
            }

            if (Small != Middle) //浮動
            {
                Temp = m_openList[Small];
                m_openList[Small] = m_openList[Middle];
                m_openList[Middle] = Temp;
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Moves the entry at pos toward the root while its F cost is at most its parent's at pos/2;
    /// from position 5 it is compared with position 2, then 1.
    /// </summary>
    void UpHeap(int pos)
    {
        
        while ( pos != 1 )
        {
			int NewItemIDIndex = m_openList[pos];
			int NewItemParentIDIndex = m_openList[pos / 2];

            if (m_Fcost[NewItemIDIndex] <= m_Fcost[NewItemParentIDIndex])
            {
                int Temp = m_openList[pos/2];
                m_openList[pos/2] = m_openList[pos];
                m_openList[pos] = Temp;

                pos = pos/2;
            }
            else
            {
                break;
            }
        }
        
        
    }

    /// <summary>
    /// Restores heap order over the whole list by sifting down each parent from count/2 back to 1.
    /// </summary>
    void ReorderAllHeap()
    {
        
        for (int i=m_numOfOpenListItems/2; i>0; i--)
        {
            DownHeap(i);
        }
    }

 
    /// <summary>
    /// Records the cell's coordinates, sets G to the parent's G plus the step cost, then sets H and
    /// F. It stores the parent, marks the cell open and sifts it up. Example with diagonals on:
    /// parent G 20, diagonal step 14 and H 30 give G 34 and F 64.
    /// </summary>
    void AddToOpenList(int newItemID, int pos, int X , int Z, int parentXval, int parentZval)
    {
        m_openList[pos] = newItemID;   
        m_openX[newItemID]=X;       
        m_openZ[newItemID]=Z;

		//g cost = parent + diff
		int diff = GCost(X, Z, parentXval, parentZval);
		int dcost = m_Gcost.GetCell_Value(parentXval, parentZval) + diff;
		m_Gcost.SetCell(X, Z, dcost);

        m_Hcost[newItemID] = HCost(X, Z);
        m_Fcost[newItemID] = m_Gcost.GetCell_Value(X, Z) + m_Hcost[newItemID];
        
        m_parentX.SetCell(X, Z, parentXval);
        m_parentZ.SetCell(X, Z, parentZval);
        
        m_whichList.SetCell(X, Z, m_onOpenList);
        
        UpHeap(pos);
    }


    /// <summary>
    /// Re-scores an open cell when reaching it through this parent is cheaper. Example: stored G
    /// 34, parent G 20 plus a straight step of 10 gives 30, so parent, G and F change. H is
    /// unchanged, so F can only fall and an UpHeap is enough.
    /// </summary>
    void CheckItemGValue(int X, int Z, int parentXval, int parentZval)
    {
        int diff = GCost(X, Z, parentXval, parentZval);
		int prev = m_Gcost.GetCell_Value(parentXval, parentZval) + diff;

        if (prev < m_Gcost.GetCell_Value(X, Z)) 
        { 
            m_parentX.SetCell(X, Z, parentXval);
            m_parentZ.SetCell(X, Z, parentZval);
            
            m_Gcost.SetCell(X, Z, prev);
            // LookForItem scans the heap linearly for the cell's heap position and returns 1 when
            // no entry matches.
            int itemIndex = LookForItem(X, Z);
            int FcostIndex = m_openList[itemIndex];

            m_Fcost[FcostIndex] = m_Gcost.GetCell_Value(X, Z) + m_Hcost[FcostIndex];
            UpHeap(itemIndex);
            
        }
    }

	/// <summary>
	/// Straight steps cost 10 and diagonal ones 14 when all directions are enabled, on the same
	/// scale as HCost's factor of 10.
	/// </summary>
	int GCost(int X, int Z, int parentX, int parentZ)
    {
		//對角
        if (Math.Abs(X - parentX)==1 && Math.Abs(Z - parentZ)==1)
		{
			return m_bEnableAllDirect?14:100;
		}
		else
		{
			return 10;	
		}
    }

	//Manhattan Distance
    int HCost(int X, int Z)
    {
        // Ten times the Manhattan distance: from (2,3) to a target at (5,1) gives 10*(3+2) = 50.
        return 10 * (Math.Abs(X - m_Target.x) + Math.Abs(Z - m_Target.z));
    }

    int LookForItem(int X, int Z)
    {
        
        for (int i=1;i<=m_numOfOpenListItems;i++)
        {
			int NewItemIDIndex = m_openList[i];

			if (m_openX[NewItemIDIndex] == X && m_openZ[NewItemIDIndex] == Z)
			{
				return i;
			}
        }
        return 1;
        
    }

	/// <summary>
	/// true allows eight-neighbour moves at diagonal cost; false limits CheckAdjacent to four
	/// directions.
	/// </summary>
	public void SetDirection(bool Rs)
	{
		m_bEnableAllDirect = Rs;
	}


	/// <summary>
	/// Returns the same list instance that ReadPath clears and refills on the next successful
	/// search, so a kept reference changes with it.
	/// </summary>
	public List<S_Coor<int>> GetPath()
	{
		return m_vPath;
	}

	/// <summary>
	/// Returns PATH_FOUND and fills the path. It returns PATH_NONEXISTENT when start equals target,
	/// an endpoint is blocked or the open list empties. It returns 0 when the loop runs more than
	/// height*width times.
	/// </summary>
	public int FindPath ()
	{
		int FindState = 0;

        int CheckGTable_No_Move = 0;

		S_Coor<int> Result;
		//1. Check map

        //same pos
		if (m_Start.x == m_Target.x && m_Start.z == m_Target.z)
		{
			return AStar.PATH_NONEXISTENT;
		}

        //target failed
        if (m_PathMap.GetCell_Value(m_Target.x, m_Target.z) != m_walkable)
        {
            return AStar.PATH_NONEXISTENT;
        }

        //start failed
        if (m_PathMap.GetCell_Value(m_Start.x, m_Start.z) != m_walkable)
        {
            return AStar.PATH_NONEXISTENT;
        }

		InitValueSetting ();

        //loop
        do
        {
            //find no path
            if (m_numOfOpenListItems == 0)
            {
                FindState = AStar.PATH_NONEXISTENT;
                break;
            }

            // Pops the lowest-F cell: closes it, moves the last heap entry to position 1, shrinks
            // the count and sifts down.
            int IndexOnmOpenList = m_openList[1];
			Result.x = m_openX[IndexOnmOpenList];
			Result.z = m_openZ[IndexOnmOpenList];

            m_whichList.SetCell(Result.x, Result.z, m_onClosedList);

            //swap down: pos 1
            m_openList[1] = m_openList[m_numOfOpenListItems];
            m_numOfOpenListItems = m_numOfOpenListItems - 1;
            DownHeap(1);

            //search nearby
            CheckAdjacent(Result.x, Result.z);

            //find a target
            if (m_whichList.GetCell_Value(m_Target.x, m_Target.z) == m_onOpenList)
            {
                // Success is declared as soon as the target enters the open list, before it is
                // popped. The route follows the parent set when the target was first added or last
                // re-scored.
                FindState = AStar.PATH_FOUND;
                break;
            }


            // Counts expansions. Cells are added to the heap once and re-scored in place, so
            // height*width bounds the real work, and FindState stays 0 if this cap is what ends
            // the loop.
            CheckGTable_No_Move++;
            if (CheckGTable_No_Move > m_iMapHeight * m_iMapWidth)
            {
                break;
            }

        } while (true);


        //find a path
        if (FindState == AStar.PATH_FOUND)
        {
            ReadPath();
        }
		
		return FindState;
    }
    
}
