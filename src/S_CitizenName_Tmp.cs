/*
 * Holds one citizen name record keyed by GUID with English and Chinese forms. ParseJson replaces
 * Name_CH with the text GameDataDB.TransStringByLanguageType returns for the pair.
 */
using LitJson;

public class S_CitizenName_Tmp : I_BaseDBF
{
    //=====[變數宣告區]=================================================================
    public int GUID;                    //居民名稱編號

    public string Name_EN;              //居民名稱英文
    public string Name_CH;              //居民名稱中文

    //=====[函式宣告區]=================================================================
    public S_CitizenName_Tmp()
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
        // Both names must already be set, since they are read before Name_CH is overwritten.
        Name_CH = GameDataDB.TransStringByLanguageType(Name_CH, Name_EN);
    }
}
