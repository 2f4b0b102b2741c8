/*
 * Holds one record keyed by GUID with two eight-entry lists of storage limits, which ParseJson
 * fills from numbered JSON keys.
 */
using LitJson;
using System.Collections.Generic;

public class S_ResourceMax_Tmp : I_BaseDBF
{
    public System.Int32 GUID;

    //領土儲存數量上限
    public List<int> Castle = new List<int>();

    //儲存數量上限
    public List<int> ItemMall = new List<int>();

    public S_ResourceMax_Tmp()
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
        
        for (int i = 0; i < 8; ++i)
        {
            // Keys start at 1, so "cType1" becomes Castle[0]. The iType keys fill ItemMall the
            // same way, and missing keys add 0.
            int count = ParseTools.ParseInt(Data, string.Format("cType{0}", i + 1));
            Castle.Add(count);
        }

        for (int i = 0; i < 8; ++i)
        {
            int count = ParseTools.ParseInt(Data, string.Format("iType{0}", i + 1));
            ItemMall.Add(count);
        }
    }
}
