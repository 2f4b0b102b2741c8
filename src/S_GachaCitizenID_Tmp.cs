/*
 * Holds a 6-by-20 grid of citizen IDs keyed by GUID and fills every cell from the record's JSON in
 * ParseJson.
 */
using LitJson;

public class S_GachaCitizenID_Tmp : I_BaseDBF
{
    //=====[變數宣告區]=================================================================
    public System.Int32 GUID;      //卡式樣板ID

    public int[,] CitizenID = new int[6, 20];  //各星等卡的居民ID(每星等20格)

    //=====[函式宣告區]=================================================================
    public S_GachaCitizenID_Tmp()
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
        
        int count = 6;
        int itemCount = 20;

        for (int i = 0; i < count; ++i)
        {
            for (int j = 0; j < itemCount; ++j)
            {
                // Keys are 1-based "row-column" pairs, so "3-7" lands in CitizenID[2, 6]. A
                // missing or non-integer entry stores 0, and all 120 cells are overwritten on each
                // call.
                int Value = ParseTools.ParseInt(Data, string.Format("{0}-{1}", i + 1, j + 1));
                CitizenID[i, j] = Value;
            }
        }
    }
}
