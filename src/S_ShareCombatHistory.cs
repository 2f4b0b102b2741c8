/*
 * Holds one shared combat record: who shared it, when, its type, and the combat data.
 */
using UnityEngine;
using System;

public class S_ShareCombatHistory//分享的戰鬥紀錄類別
{
	public ulong			uiDataID;
	public int				iRoleDBID;
	public string			strRoleName;
	public string			strOpenID;
	public int				iType;
	public DateTime			ShareTime;
	public S_CombatHistory 	ComBatData;
}
