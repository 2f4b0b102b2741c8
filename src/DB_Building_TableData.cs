/*
 * Extra per-building data for the castle, business and bunker kinds. Business and bunker each hold
 * three citizen GUID slots, and the bunker can count how many of its slots are filled.
 */
using UnityEngine;
using System;   

public class S_BuildingData_Castle{
    public int spaceExpand_Worker;
    public int spaceExpand_Citizen;
    public int spaceExpand_Road;
    public int spaceExpand_BarrackStarLv;
}

public class S_BuildingData_Business{
    public DateTime startTime;
    public int[] citizenGUID = new int[3];
}

public class S_BuildingData_Bunker{
    public int[] citizenGUID = new int[3];
    public int[] defPosIndex = new int[3];  //存的是building的中心座標

    /// <summary>
    /// 得到防禦住民數量
    /// </summary>
    /// <returns></returns>
    public int GetDeployCount(){
        int deployCount = 0;
        for (int i = 0; i < 3; i++){
            // A slot counts when its GUID is above -1, so 0 counts. For example, {-1, 0, 5} gives
            // 2, and a new all-zero array gives 3.
            if (this.citizenGUID[i] > -1){
                deployCount++;
            }
        }
        return deployCount;
    }

};
