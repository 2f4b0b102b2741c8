using LitJson;

/// <summary>
/// Event row. The timing fields are plain hour counts rather than date text, so this class has no
/// time-conversion getters.
/// </summary>
public class S_Event_Tmp : I_BaseDBF
{
    //=====[變數宣告區]=================================================================
    public int GUID;               //選單顯示用編號

    public string Name_EN;        //選單名稱英文
    public string Name_CH;        //選單名稱中文

    public string Note_EN;      //關卡說明(英文)
    public string Note_CH;      //關卡說明(中文)

    public string Theme;        //活動主題

    public string ResID;        //圖示

    public int CastleTmpID;   //對應的領土

    public int TimeLimit;       //限時間(秒)

    //對應的活動
    public int PveTmpID;       //對應的PveType9或11或12

    public int PvpLv;           //玩法條件-PVP等級

    /// <summary>
    /// 重置週期參數
    /// -1:不會重置
    /// 0:在指定時間開啟,一天時間
    /// 1:循環開啟
    /// </summary>
    public int Cycle;

    //參數1、2 用在"指定時間開啟"
    public int BeginHour;                  //開始時間(hour)
    /// <summary>
    /// The two hour fields are used when Cycle is 0, per the comments above.
    /// </summary>
    public int DurationHour;               //持續時間(hour)

    public int MaxHardLv;       //最高難度等級
    public int HardRate;        //難度係數

    //活動別數值-建築防禦強化
    public int ParamBuilding;       //建築參數
    public int ParamCitizen;        //居民參數

    public int FinishCond;          //達成條件   //因目前活動只有一個達成條件，先說明為達成"主線任務"才有資格參加活動 需去DB_Quest輸入任務ID，若是0就等同無條件

    public int GoldBonus_All;     //金幣通用
    public int SPBonus_All;       //獸魂通用

    public int ShowOnTip;         //是否要顯示在Tip資訊列上
    
    //=====[函式宣告區]=================================================================
    public S_Event_Tmp()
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
        // Name_CH and Note_CH are replaced by the picked text, and the _EN fields keep theirs.
        Name_CH = GameDataDB.TransStringByLanguageType(Name_CH, Name_EN);
        Note_CH = GameDataDB.TransStringByLanguageType(Note_CH, Note_EN);
    }
}
