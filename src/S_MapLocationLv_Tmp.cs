/*
 * Holds one record keyed by GUID whose ParseJson reads keys y0 to y63, in order, into the Y list.
 */
using LitJson;

using System;
using System.Collections.Generic;

public class S_MapLocationLv_Tmp : I_BaseDBF
{
    public System.Int32 GUID;

    public List<int> Y = new List<int>();    //各Y座標的開放等級

    //=====[函式宣告區]=================================================================
    public S_MapLocationLv_Tmp()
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
        JsonData2 Data = new JsonData2(JsonString);

        for (int i = 0; i < 64; ++i)
        {
            // Keys are zero-based, so "y5" becomes Y[5]. A missing key adds 0, and each call
            // appends 64 more entries.
            int nCount = ParseTools.ParseInt(Data, string.Format("y{0}", i));
            Y.Add(nCount);
        }
    }
}
