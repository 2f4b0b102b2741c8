using LitJson;
using System;

/// <summary>
/// Stage row with three localized name pairs and event times that are stored as text.
/// </summary>
public class S_Pve_Tmp : I_BaseDBF
{
    //=====[變數宣告區]=================================================================
    public int GUID;                //選單顯示用編號
    public string Name_EN;        //選單名稱英文
    public string Name_EN2;        //選單名稱2英文
    public string Name_EN3;        //選單名稱3英文
    public string Name_CH;        //選單名稱中文
    public string Name_CH2;        //選單名稱2中文
    public string Name_CH3;        //選單名稱3中文
    
    public int CondType;     //過關條件類型
    public int Cond1;     //過關條件參數1
    public int Cond2;     //過關條件參數2
    
    public int ReBonus;    //重玩獎勵

    public int TimeLimit;   //限制時間 (秒)

    public string BeginTime; //活動起時間
    public string EndTime;   //活動結束時間
    
    public int GiftBonus;                  //過關時是否可以獲得獎勵 (0.無 1.寶箱 2.寶箱+抽卡券)

    public int GoldBonus_All;                //過關時 資源通用值獎勵
    public int GoldBonus_Biz;                //過關時 資源經濟值獎勵

    public int SPBonus_All;                  //過關時 精魂通用值獎勵
    public int SPBonus_Biz;                  //過關時 精魂經濟值獎勵

    //只有[活動參]有使用
    public int MaxExtraBonusA;      //暴率A (Type9)
    public int MaxExtraBonusB;      //暴率B (Type11)
    public int MaxExtraBonusC;      //暴率C (Type12)
    public int MaxHardLv;           //可挑戰最大難度

    public int HardRate;            //難度係數

    public int ParamBuilding;       //建築參數
    public int ParamCitizen;        //居民參數
    public int DefaultWarriors;

    //=====[函式宣告區]=================================================================
    public S_Pve_Tmp()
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
        // Each pair is localized on its own; an empty second or third name still goes through the
        // same pick.
        Name_CH = GameDataDB.TransStringByLanguageType(Name_CH, Name_EN);
        Name_CH2 = GameDataDB.TransStringByLanguageType(Name_CH2, Name_EN2);
        Name_CH3 = GameDataDB.TransStringByLanguageType(Name_CH3, Name_EN3);
    }

    /// <summary>
    /// Same conversion as the shop item: current-culture parse, where text that does not parse
    /// throws, then m_ServerTimeZone hours are subtracted. With 8, a stored 09:00 becomes 01:00.
    /// </summary>
    public DateTime GetBeginTime()
    {
        return Convert.ToDateTime(BeginTime).AddHours(-Project2App.instance.m_ServerTimeZone);
    }

    public DateTime GetEndTime()
    {
        return Convert.ToDateTime(EndTime).AddHours(-Project2App.instance.m_ServerTimeZone);
    }
}
