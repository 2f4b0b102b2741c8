/*
 * Result of one PVE level. Reset marks it unset (score -1) and clears the gold and SP gained.
 */
using UnityEngine;
using MsgPack.Serialization;

public class S_PveLevelData{
    public int score; //-1為未經設定
    public int gotGold;
    public int gotSP;

    public void Reset()
    {
        score = -1;
        gotGold = 0;
        gotSP = 0;
    }
}
