using LitJson;
using System;

/// <summary>
/// Citizen template row. ParseJson expects the vocation text fields to be set already; it localizes
/// them and maps the same row into Attr.
/// </summary>
public class S_Citizen_Tmp : I_BaseDBF
{
    //=====[變數宣告區]=================================================================
    public int GUID;          //居民編號            OK

    public string VocName_EN;   //職業名稱            OK
    public string VocName_CH;   //職業名稱            OK

    public string VocNote_EN;   //職業說明文字        OK
    public string VocNote_CH;   //職業說明文字        OK

    public ENUM_CitizenType Type;        //根據精華值排序進行分類

    public int            VocSort;   //職業排序            OK

    public ENUM_FormType FormType;

    //可行走范围
    public int FlyTarget;

    //性別
    public ENUM_SexType SexType;

    //星等 (用int型態，以方便用程式進行升級動作)
    public int StarLV;               //一開始創立出來的星等

    public int EnableLv;             //玩家需要等級幾後該居民才會出現為可選項目 OK

    //爬星所需資訊
    public int BaseExp;                //升級成功後提供的經驗值Base  OK
    public int StarChip;               //升級成功後可獲得的星之碎片計算公式 OK

    public int LevelUpArgu;            //等級提高時參數花費

    //一般數據
    public int BodySize;               //身體大小與A*地圖相關

    public string ResID;      //居民名稱，用來讀取資源     OK

    public ENUM_AttackType AttackType;  //攻擊範圍類型(近戰、建築、魔法)   OK
    public ENUM_AIType AIType;        //人民AI模式

    public int SkillID_N;     //"普攻"技能編號 Skill對應              OK
    public int SkillID_P;     //"被動"技能編號 Skill對應              OK
    public int SkillTrigger_P;  //"被動"技能觸發機率
    public int SkillID_H;     //"必殺"技能編號 Skill對應              OK
    public int SkillTrigger_H;  //"必殺"技能觸發機率

    //居民基本能力(屬性)
    //可被強化的能力(用來計算狀態值最後實際的攻防能力，以及強化系統會加上的數值)
    public S_CharAttr_Table Attr;

    //=====[函式宣告區]=================================================================
    public S_Citizen_Tmp()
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
        // VocName_CH and VocNote_CH are replaced by the picked text; the _EN fields keep theirs.
        VocName_CH = GameDataDB.TransStringByLanguageType(VocName_CH, VocName_EN);
        VocNote_CH = GameDataDB.TransStringByLanguageType(VocNote_CH, VocNote_EN);
        
        // Attributes come from the same flat row, so their column names must not clash with the
        // citizen columns above.
        this.Attr = JsonMapper.ToObject<S_CharAttr_Table>(JsonString);
    }
}
