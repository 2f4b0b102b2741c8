/*
 * Road combat state: a blocking count and whether the road was walked.
 */
using UnityEngine;

public class S_RoadCombatData{
    public int protectCount;  //障礙物被摧毀，擋住走廊
    public bool isTraveled;   //是否走過
}
