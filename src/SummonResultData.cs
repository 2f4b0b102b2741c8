/*
 * Holds one summon result: gacha type, GUID and gacha level.
 */
using UnityEngine;

class SummonResultData
{
    public SummonResultData() { }
    
    public ENUM_GachaType           gachaType;
    public int                      GUID;
    public int                      gachaLv;
}
