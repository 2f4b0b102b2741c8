using LitJson;
using System;
using System.Collections.Generic;

/// <summary>
/// Building template row. ParseJson expects the name and note fields to be set already; it
/// localizes them and fills Attr and MaxCount from the raw row.
/// </summary>
public class S_Unit_Tmp : I_BaseDBF
{
    //=====[變數宣告區]=================================================================

    public int GUID;

    //名稱
    public string Name_EN;
    public string Name_CH;

    //說明
    public string Note_EN;
    public string Note_CH;

    //提示框ID
    public int TipGUID;

    //建築類型
    public ENUM_UnitType Type;

    //擺放排序
    public int Order;

    //建築型態
    public ENUM_FormType FormType;

    //一般數據
    public int Level;     //建築等級           //OK
    public int MaxLevel;        //最高等級           //OK
    public int EnableLv;        //啟用等級           //OK

    //城堡才需要
    public int MaxCitizen;        //居民上限值         //OK
    public int BuildExp;        //建築經驗值         //OK

    //資源存放區
    public int BuildLimit;        //每個人類型的資源可蓋幾個  OK
    public int MainStorage;        //主要儲存量         OK
    public int Cost;        //建築成本
    public int BuildTime;        //建構時間
    public int SellPrice;        //販售價格
    public int SpaceX;        //X方向占地
    public int SpaceY;        //Y方向占地
    public int CantEdit;        //建築是否可以拆建OK
    public string UnitResID;        //載入Unity3D的名稱

    //攻防類型
    public ENUM_AttackType AttackType;

    public int SkillID_N;       //技能編號("普攻")
    public int SkillID_P;       //技能編號("被動")
    public int SkillTrigger_P;    //技能觸發機率("被動")
    public int SkillID_H;       //技能編號("必殺")
    public int SkillTrigger_H;    //技能觸發機率("必殺")

    //建築的能力
    public S_BuildAttr_Table Attr;

    public int ProductPrice; //產物售價
    public int ProductMax;   //產物最大值

    /// <summary>
    /// Holds 20 entries after one ParseJson call; index 0 is level 1.
    /// </summary>
    public List<int> MaxCount = new List<int>();     //LV1到LV20該種類型能蓋幾個

    //=====[函式宣告區]=================================================================
    public S_Unit_Tmp()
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
        // Name_CH is replaced by the text picked from the pair, while Name_EN keeps its value.
        Name_CH = GameDataDB.TransStringByLanguageType(Name_CH, Name_EN);
        Note_CH = GameDataDB.TransStringByLanguageType(Note_CH, Note_EN);

        // The same flat row is mapped a second time, so attribute columns sit beside the unit
        // columns under one set of names.
        Attr = JsonMapper.ToObject<S_BuildAttr_Table>(JsonString);

        JsonData2 Data = new JsonData2(JsonString);

        // Reads LV1 through LV20, and a missing column adds 0. The list is appended to rather than
        // cleared, so a second call would grow it to 40.
        for (int i = 1; i <= 20; i++)
        {
            int nCount = ParseTools.ParseInt(Data, string.Format("LV{0}", i));
            MaxCount.Add(nCount);
        }
    }
}
