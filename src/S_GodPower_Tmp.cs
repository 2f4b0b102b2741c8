/*
 * Holds one GodPower record keyed by GUID with costs, times, a heap limit and a skill link.
 * ParseJson only passes the name and note pairs through GameDataDB.TransStringByLanguageType,
 * writing the results into Name_CH and Note_CH.
 */
using LitJson;

public class S_GodPower_Tmp : I_BaseDBF
{
    //=====[變數宣告區]=================================================================
    public int GUID;               //技能編號

    public string Name_EN;          //技能名稱
    public string Note_EN;          //技能說明

    public string Name_CH;          //技能名稱
    public string Note_CH;          //技能說明

    public int EnableLv;            //啟用的等級

    public int UpgradeCost;         //升級花費

    public int UpgradeTime;         //升級所需時間

    public int CreateCost;          //製造花費

    public int CreateTime;          //製造所需時間
  
    public int MaxHeap;             //可拿到的最大單位    

    public int SkillTmpID;
    public string SkillIconResID;
    
    //=====[函式宣告區]=================================================================
    public S_GodPower_Tmp()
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
        // The English and Chinese fields must already hold the record's text, since each call
        // reads them before overwriting the Chinese one.
        Name_CH = GameDataDB.TransStringByLanguageType(Name_CH, Name_EN);
        Note_CH = GameDataDB.TransStringByLanguageType(Note_CH, Note_EN);
    }
}
