/*
 * Holds one gacha template whose rate tables ParseJson fills from JSON. GetMinLvPos and
 * GetMaxLvPos scan the 6-by-20 CitizenRate grid for the lowest and highest row with a positive
 * rate, so they depend on ParseJson having filled it.
 */
using LitJson;
using UnityEngine;

public class S_Gacha_Tmp : I_BaseDBF
{
    //=====[變數宣告區]=================================================================
    public System.Int32 GUID;      //卡式樣板ID

    public System.Int32 EnableLv;  //啟用的等級

    public System.Int32 RandMin;   //卡式-骰子最小數
    public System.Int32 RandMax;   //卡式-骰子最大數

    public System.Int32 UnluckLv;  //保底(位移)

    public System.Int32 Guarantee; //保底(機率)

    public int[] TypeRate = new int[2];   //卡式類型的機率

    public int[,] CitizenRate = new int[6, 20];  //各星等卡的機率(每星等20格)

    public int[] GiftBoxID = new int[10];      //出現禮包的ID
    public int[] GiftBoxRate = new int[10];    //出現禮包的機率

    //=====[函式宣告區]=================================================================
    public S_Gacha_Tmp()
    {
    }

    //函式功能:取得GUID(I_BaseDBF Override)
    public int GetGUID()
    {
        return GUID;
    }

    /// <summary>
    /// Scans rows from 0 upward and returns the first row index with any entry above 0. For
    /// example, if only rows 2 and 4 have positive rates, it returns 2.
    /// </summary>
    public int GetMinLvPos()
    {
        int count = 6;
        int itemCount = 20;

        int rtnCount = -1;

        for (int i = 0; i < count; ++i)
        {
            for (int j = 0; j < itemCount; ++j)
            {
                if (CitizenRate[i, j] > 0)
                {
                    rtnCount = i;
                    return rtnCount;
                }
            }
        }

        // Reached only when no cell is positive. It logs an error and returns -1, which callers
        // must handle before using the result as an index.
        if (rtnCount == -1)
        {
            UnityEngine.Debug.LogError("StarRate isn't setting!");
        }

        return rtnCount;
    }

    public int GetMaxLvPos()
    {
        int count = 6;
        int itemCount = 20;

        int rtnCount = -1;

        // Mirror of GetMinLvPos, scanning from row 5 down. With rows 2 and 4 positive it returns
        // 4, and an all-zero grid again logs an error and gives -1.
        for (int i = count - 1; i >= 0; --i)
        {
            for (int j = itemCount - 1; j >= 0; --j)
            {
                if (CitizenRate[i, j] > 0)
                {
                    rtnCount = i;
                    return rtnCount;
                }
            }
        }

        if (rtnCount == -1)
        {
            UnityEngine.Debug.LogError("StarRate isn't setting!");
        }

        return rtnCount;
    }

    //Override from I_BaseDBF
    public void ParseJson(string JsonString, I_BaseDBF Record)
    {
        JsonData2 Data = new JsonData2(JsonString);
        
        for (int i = 0; i < 2; ++i)
        {
            // TypeRate-1 and TypeRate-2 fill TypeRate[0] and TypeRate[1].
            int Value = ParseTools.ParseInt(Data, string.Format("TypeRate-{0}", i + 1));
            TypeRate[i] = Value;
        }

        int count = 6;
        int itemCount = 20;

        for (int i = 0; i < count; ++i)
        {
            for (int j = 0; j < itemCount; ++j)
            {
                // Uses the same 1-based "row-column" keys as S_GachaCitizenID_Tmp, so "1-1" fills
                // CitizenRate[0, 0].
                int Value = ParseTools.ParseInt(Data, string.Format("{0}-{1}", i + 1, j + 1));
                CitizenRate[i, j] = Value;
            }
        }

        int index = 10;

        for (int i = 0; i < index; ++i)
        {
            // GiftBoxID-n and GiftBoxRate-n are read together into index n-1 of their arrays,
            // keeping each ID beside its rate.
            int Value = ParseTools.ParseInt(Data, string.Format("GiftBoxID-{0}", i + 1));
            GiftBoxID[i] = Value;

            Value = ParseTools.ParseInt(Data, string.Format("GiftBoxRate-{0}", i + 1));
            GiftBoxRate[i] = Value;
        }         
    }
}
