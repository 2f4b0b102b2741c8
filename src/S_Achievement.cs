/*
 * Three parallel arrays of 20 entries, with one index per achievement item.
 */
using UnityEngine;

public class S_Achievement{
    public int[] rewardStage = new int[20];  //成就各項領獎段數記錄
    public int[] finishStage = new int[20];  //成就各項目前達到的最終段數
    public int[] value = new int[20];    //成就各項目前的值
}
