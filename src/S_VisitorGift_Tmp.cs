/*
 * Holds one visitor gift record keyed by GUID with count limits, rates and a list of
 * S_VisitorGiftData entries, each holding a type, a count and a rate. ParseJson builds that list
 * from numbered JSON keys, but only when Record is an S_VisitorGift_Tmp.
 */
using LitJson;
using System;
using System.Collections.Generic;

public class S_VisitorGiftData
{   
    public ENUM_VisitorGiftType Type;
    public int Count;
    public int Rate;
    public S_VisitorGiftData()
    {
    }
}

public class S_VisitorGift_Tmp : I_BaseDBF
{
    //=====[變數宣告區]=================================================================
    public int GUID;  //專案編號

    public int MaxCount_Total;
    public int MaxCount_IM;
    public int MaxCount_Visitor;

    public int VisitorRatio;    //訪客出現比例

    public int MaxCount_Player;

    public int Rate_Building;
    public int Rate_Talk;
    public int Rate_Gift;
    public int Rate_Ads;

    public List<S_VisitorGiftData> Gifts = new List<S_VisitorGiftData>();

    //=====[函式宣告區]=================================================================
    public S_VisitorGift_Tmp()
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
        if (!(Record is S_VisitorGift_Tmp))
            return;

        JsonData2 Data = new JsonData2(JsonString);

        // Reads eleven slots, Type_0 to Type_10, and adds every one, even slots whose keys are
        // missing and so come out as type 0 with count and rate 0. Unlike S_GiftBox_Tmp, there is
        // no early stop.
        for (int i = 0; i < 11; ++i)
        {
            S_VisitorGiftData gift = new S_VisitorGiftData();

            gift.Type = (ENUM_VisitorGiftType)ParseTools.ParseInt(Data, string.Format("Type_{0}", i));
            gift.Count = ParseTools.ParseInt(Data, string.Format("Count_{0}", i));
            gift.Rate = ParseTools.ParseInt(Data, string.Format("Rate_{0}", i));

            Gifts.Add(gift);
        }
    }
}
