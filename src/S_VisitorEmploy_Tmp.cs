/*
 * Holds one visitor employ record keyed by GUID. ParseJson fills the RandMin and RandMax lists
 * with six entries each from numbered JSON keys.
 */
using LitJson;
using System.Collections.Generic;

public class S_VisitorEmploy_Tmp : I_BaseDBF
{
    //=====[變數宣告區]=================================================================
    public int GUID;

    //開啟雇用功能等級
    public int CastleLv;

    //根據居民類型設定雇用功能的費用
    public int CitizenTmpID;

    public int Rate;
    
    public int BasePrice;
    
    //顯示在對白視窗的ID
    public int DialogueID;

    public List<int> RandMin = new List<int>();
    public List<int> RandMax = new List<int>();

    //=====[函式宣告區]=================================================================
    public S_VisitorEmploy_Tmp()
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
        // Parsing happens only when Record is an S_VisitorEmploy_Tmp. Otherwise the method returns
        // and both lists stay as they were.
        if (!(Record is S_VisitorEmploy_Tmp))
            return;

        JsonData2 Data = new JsonData2(JsonString);

        for (int i = 0; i < 6; ++i)
        {
            // Keys are zero-based and read in pairs, so RandMin_2 and RandMax_2 land at index 2 of
            // their lists. Missing keys add 0.
            int Value = ParseTools.ParseInt(Data, string.Format("RandMin_{0}", i));
            RandMin.Add(Value);
            Value = ParseTools.ParseInt(Data, string.Format("RandMax_{0}", i));
            RandMax.Add(Value);
        }
    }
}
