/*
 * One road tile's grid position and connection flag. tmpID -1 marks it empty. CompareTo orders
 * tiles by guid ascending, so List.Sort puts them in guid order.
 */
using UnityEngine; 
using System;
using MsgPack.Serialization;
        
[Serializable]
public class S_RoadData : System.IComparable<S_RoadData>{
    public int guid; //road和build都算
    public int tmpID;  //道路為-1
    public int x;
    public int y;
    public bool roadConnect;  //有無走廊


    public bool IsEmpty()
    {
        return tmpID == -1;
    }

    public int CompareTo(S_RoadData b)
    {
        return guid.CompareTo(b.guid);
    }
}
