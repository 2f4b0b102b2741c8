/*
 * One defending citizen's position, level and stats, used for a PK fight.
 */
using UnityEngine;

public class S_PKDefCitizen{
    public int citizenGUID;
    public int tmpID;
    public int defPos;
    public int normalLV;
    public int maxHP;
    public int attack;
    public int defense;
}
