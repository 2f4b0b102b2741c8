/*
 * Holds one PvP level record keyed by GUID with score values. ParseJson replaces Name_CH with what
 * GameDataDB.TransStringByLanguageType returns for Name_CH and Name_EN.
 */
using LitJson;

using System;

public class S_PvpLv_Tmp : I_BaseDBF
{
    public int GUID;

    public String Name_EN;     

    public String Name_CH;    

    public Int32 Score;

    public Int32 ScoreDiff;

    //=====[函式宣告區]=================================================================
    public S_PvpLv_Tmp()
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
        // Both names must be set before this runs.
        Name_CH = GameDataDB.TransStringByLanguageType(Name_CH, Name_EN);
    }
}
