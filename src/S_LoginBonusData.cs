/*
 * Login bonus state with six gift box slots. Init zeroes the level, the progress and every slot in
 * both arrays.
 */
using UnityEngine;

public class S_LoginBonusData{
    public int pvpLv;
    public int progress;
    public int[] giftBoxTmpID = new int[6];
    public int[] state = new int[6];

    public void Init()
    {
        pvpLv = 0;
        progress = 0;
        for (int i = 0; i < 6; i++)
        {
            giftBoxTmpID[i] = 0;
            state[i] = 0;
        }
    }
}
