/*
 * Saved state of one placed building: position, hp, state and times. It also holds three
 * sub-records for the castle, business and bunker kinds, created up front whatever the building's
 * kind.
 */
using UnityEngine;
using System;
using MsgPack.Serialization;

[Serializable]
public class S_BuildingData
{
    public int guid; //Building和road都算
    public int tmpID;
    public int x;
    public int y;
    public int hp;
    public DateTime createTime;  //創造時間
    public bool roadConnect;  //有無走廊
    public ENUM_BuildingState state;   //building的狀態，空地 or 建造中 or 完成
    public DateTime buffEndTime;
    public S_BuildingData_Castle castle = new S_BuildingData_Castle();
    public S_BuildingData_Business business = new S_BuildingData_Business();
    public S_BuildingData_Bunker bunker = new S_BuildingData_Bunker();

};
