/*
 * Combat state of one building: hit points, held gold and SP, and attack bonus, keyed by guid.
 */
using UnityEngine;
using MsgPack.Serialization;
using System;

[Serializable]
public class S_BuildingCombatData{
    public int guid;
    public int hp;
    public int resGold;
    public int resSP;
    public int atkBonus;
}
