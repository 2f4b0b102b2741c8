/*
 * Holds one resource purchase record keyed by GUID. ParseJson fills two ten-entry lists from
 * numbered JSON keys.
 */
using LitJson;
using System.Collections.Generic;

public class S_ResourceBuy_Tmp : I_BaseDBF
{
    //=====[變數宣告區]=================================================================

    public int GUID;

    public List<int> Resource = new List<int>();    //資源類型 => 使用ENUM_StorageType指定編號

    public List<int> Price = new List<int>();       //資源花費

    //=====[函式宣告區]=================================================================
    public S_ResourceBuy_Tmp()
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

        for (int i = 0; i < 10; ++i)
        {
            // Keys use parentheses and start at 0, so "Resource(3)" becomes Resource[3]. A missing
            // key adds 0.
            int Value = ParseTools.ParseInt(Data, string.Format("Resource({0})", i));
            Resource.Add(Value);
        }

        for (int i = 0; i < 10; ++i)
        {
            // Price(i) lands at the same index as Resource(i), so the two lists line up entry by
            // entry.
            int Value = ParseTools.ParseInt(Data, string.Format("Price({0})", i));
            Price.Add(Value);
        }
    }
}
