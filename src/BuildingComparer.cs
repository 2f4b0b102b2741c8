/*
 * Orders building tiles by their data field in ascending order, for sorting methods that take an
 * IComparer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BuildingComparer : IComparer<S_BuildingTile>
{
    public BuildingComparer()
    {
    }

    public int Compare(S_BuildingTile x, S_BuildingTile y)
    {
        if (x.data > y.data) return 1;
        else if (x.data == y.data) return 0;
        else return -1;
    }
}
