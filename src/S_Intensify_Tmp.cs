/*
 * Holds one record keyed by GUID with an experience cap, a cost, and HP, attack and defense
 * additions. ParseJson does no work beyond the fields already assigned.
 */
using LitJson;

using System;

public class S_Intensify_Tmp : I_BaseDBF
{
    public System.Int32 GUID;

    //升一等最大經驗值
    public int MaxLvExp;

    public int IntensifyCost;

    public int AddHP;

    public int AddAtk;
    public int AddDef;

    //=====[函式宣告區]=================================================================
    public S_Intensify_Tmp()
    {
    }

    //函式功能:取得GUID(I_BaseDBF Override)
    public int GetGUID()
    {
        return GUID;
    }

    //Override from I_BaseDBF
    public void ParseJson(string JsonString, I_BaseDBF Record)
    {
    }
}
