/*
 * Holds a record keyed by GUID with a MaxLvExp value. GetGUID returns that GUID, and ParseJson
 * leaves every field as it is.
 */
using LitJson;

using System;

public class S_BuildLv_Tmp : I_BaseDBF
{
    public System.Int32 GUID;

    public int MaxLvExp; //升級經驗

    //=====[函式宣告區]=================================================================
    public S_BuildLv_Tmp()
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
