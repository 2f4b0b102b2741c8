/*
 * One combat record: id, time, score and damage, gains and a snapshot of the rival. It also stores
 * the attacker's own level and PVP experience at the time, ten attacking troop template IDs and a
 * flag set created with the record.
 */
using UnityEngine;
using System;

public class S_CombatHistory{
    public ulong combatDBID;
    public DateTime createTime;
    public int score;
    public int damagePercent;
    public int gotGold;
    public int gotSP;
    public int gotPvpExp;
    public int bonusTmpID;		//-1是未設定	
    public int rivalRoleDBID;
    public string rivalRoleName;
    public string rivalOpenID;
    public string rivalGuildName;
    public int rivalGuildIcon1;
    public int rivalGuildIcon2;
    public int rivalGuildIcon3;
    public int rivalGameLv;
    public int rivalPvpExp;
    public int iGameLv;     // 自己 (攻方) 當時的等級
    public int iPvpExp;     // 自己 (攻方) 當時的 PVP 經驗
    public int[] atkTroopTmpID = new int[10];
    public S_CombatHistoryFlag flag = new S_CombatHistoryFlag();
}
