/*
 * Temporary building values: an attribute record and a location level.
 */
using UnityEngine;

public class S_TempBuildingData
{
    public S_BuildAttr buildAttr;
    public int locationLv;
}
