/*
 * Ten hard-level entries, with valid indexes 0 to 9.
 */
using UnityEngine;

public class S_PveData{
    public int[] hardLv = new int[10];  //挑戰等級0-9
}
