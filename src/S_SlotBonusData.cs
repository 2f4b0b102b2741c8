/*
 * Holds a role's slot bonus state: pay and free counts, two timestamps, and fourteen reward IDs
 * with matching states at the same index.
 */
using UnityEngine;
using System;

public class S_SlotBonusData
{
	public int			payCount;			//付費次數
	public int			freeSpinCount;		//免費次數
	public DateTime		refreshTime;		//上次免費刷新時間
	public DateTime		availableTime;		//上次免費領取時間
	public int[]		slotBoxTmpID = new int[14];//各洗牌獎勵編號
	public int[]		state = new int[14];//各洗牌狀態，0:未洗牌;1:已洗牌;2:已領取

	public S_SlotBonusData()
	{}
	
	//初始化
	public void Init()
	{
		payCount = 0;			
		freeSpinCount = 0;		
		refreshTime = DateTime.MinValue;		
		availableTime = DateTime.MinValue;		
		
		// Resets all fourteen slots; the arrays are allocated by field initializers, so Init can
		// run right after construction.
		for(int i = 0; i < 14; ++i)
		{
			slotBoxTmpID[i] = 0;
			state[i] = 0;
		}
	}
}
