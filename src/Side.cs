/*
 * Declares plain data holders for a combat scene, with no behavior of their own. Troops records
 * link an integer guid to its scene GameObject, AI component and a single buff, and the offense
 * and defense subclasses add side-specific fields. Small counter classes track sent troops, attack
 * bonuses and god-power use. ReplayData records both sides' starting state, a list of timed key
 * actions and the final result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Troops
{
    public int     guid;
    public GameObject gameObject;
    public AITroops    ai;
    /// <summary>
    /// Each troop stores one buff id and one end time, so it holds at most one buff at a time.
    /// </summary>
    public int     buffTmpID;
    public float   buffEndTime;
};

public class OffenseTroops : Troops
{
    public bool isMercenary;
}

public class DefenseTroops : Troops
{
    /// <summary>
    /// Deploy coordinates stay zero unless a caller sets them.
    /// </summary>
    public int deployPointX	= 0;
    public int deployPointY	= 0;
};

public class SentTroops
{
	public int guid;
	public int times;
};

public class Portal
{
    public GameObject gameObject;
    public Vector2 position;
    public Vector2 putPoint;
};

public class AttackBonusCount
{
    public int type1;
    public int type2;
    public int type3;
}

public class UsedGodPower
{
    public int guid;
    public int count;
}

/// <summary>
/// Unity's serializer can handle this class's fields, including the nested ReplayKeyData list,
/// because the class is marked Serializable.
/// </summary>
[Serializable]
public class ReplayData
{
    // 戰報狀態
    public JSONPG_StoC_PrepareCombatResult pvpPrepareCombatResult;

    // 守方資訊
    public S_BaseRoleData defenseSideBaseRoleData;
    public List<S_CitizenData> defenseSideCitizenData;
	public List<S_RoadData> defenseSideRoadData;
    public List<S_BuildingData> defenseSideBuildingData;
	public List<S_BuildingCombatData> defenseSideBuildingCombatData;
    public List<S_TrapData> defenseSideTrapData;

    // 攻方資訊
    public S_BaseRoleData offenseSideBaseRoleData;
    public S_BarrackData offenseSideBarrackData;
    public List<S_CitizenData> offenseSideCitizenData;
    public int offenseSideDefaultEnergyPoint;

    // 攻方攻擊資訊
    public List<ReplayKeyData> replayKeyData;

    // 戰鬥結果
    public int completePercentage;
    public int completeStar;
    public int completeGold;
    public int completeSP;
}

[Serializable]
public class ReplayKeyData
{
    public float time;
    public ENUM_ReplayKeyType type;
    public int guid;
    public List<int> targets;
    public Vector2 spot;
    public Vector2 direction;
};
