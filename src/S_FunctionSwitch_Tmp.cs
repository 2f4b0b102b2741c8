/*
 * Holds one record keyed by GUID with two integer values. GetGUID returns the key, and ParseJson
 * leaves Value1 and Value2 as already assigned.
 */
using LitJson;

using System;

public class S_FunctionSwitch_Tmp : I_BaseDBF
{
    public int GUID;

    public Int32 Value1;

    public Int32 Value2;
    
    //=====[函式宣告區]=================================================================
    public S_FunctionSwitch_Tmp()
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
