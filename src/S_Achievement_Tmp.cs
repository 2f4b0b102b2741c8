/*
 * Holds one achievement record. ParseJson passes the name and note pairs through
 * GameDataDB.TransStringByLanguageType and fills two five-slot integer lists from numbered JSON
 * keys.
 */
using LitJson;

using System;
using System.Collections.Generic;

public class S_Achievement_Tmp : I_BaseDBF
{
    public System.Int32 GUID;

    public System.String Name_EN;

    public System.String Name_CH;

    public System.String Note_EN;

    public System.String Note_CH;

    public System.Int32 ProgressBar;

    public System.Int32 Sort;

    public System.String ResID;

    /// <summary>
    /// 1~5 成就達成度參數
    /// </summary>
    public List<int> Condition = new List<int>();

    /// <summary>
    /// 1~5 對應成就獎勵的箱子ID
    /// </summary>
    public List<int> RewardBoxID = new List<int>();

    //=====[函式宣告區]=================================================================
    public S_Achievement_Tmp()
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
        // Reads Name_CH and Name_EN as they stand and stores the result back in Name_CH, so both
        // must already hold the record's values.
        Name_CH = GameDataDB.TransStringByLanguageType(Name_CH, Name_EN);
        Note_CH = GameDataDB.TransStringByLanguageType(Note_CH, Note_EN);

        JsonData2 Data = new JsonData2(JsonString);

        // Keys are numbered from 1: Condition[0] comes from "Condition_1" and Condition[4] from
        // "Condition_5". A missing key adds 0, so the list gains five entries on every call.
        for (int i = 0; i < 5; ++i)
        {
            int value = ParseTools.ParseInt(Data, string.Format("Condition_{0}", i + 1));
            Condition.Add(value);
        }

        // Same scheme for RewardBoxID_1 to RewardBoxID_5, so each reward box sits at the same
        // index as its Condition entry.
        for (int i = 0; i < 5; ++i)
        {
            int value = ParseTools.ParseInt(Data, string.Format("RewardBoxID_{0}", i + 1));
            RewardBoxID.Add(value);
        }
    }
}
