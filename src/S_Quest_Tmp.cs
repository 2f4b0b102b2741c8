/*
 * Holds one quest record keyed by GUID: text, ordering, cycle, time strings, finish condition,
 * reward box and links to other quests. ParseJson only passes the name and note pairs through
 * GameDataDB.TransStringByLanguageType.
 */
using LitJson;

public class S_Quest_Tmp : I_BaseDBF
{
    //=====[變數宣告區]=================================================================
    public int GUID;               //選單顯示用編號

    public string Name_EN;        //選單名稱英文
    public string Name_CH;        //選單名稱中文

    public string Note_EN;      //關卡說明(英文)
    public string Note_CH;      //關卡說明(中文)

    public ENUM_QuestType QuestType;

    public int TopPriority;         //置頂

    public int Order;              //排序

    public string ResID;           //圖示

    public int PvpLv;               //可開啟主線的最低天梯等級

    /// <summary>
    /// 重置週期參數
    /// -1:不會重置
    /// 0:會重置(看主線腳本)
    /// 1:會重置(循環週期日)
    /// </summary>
    public int Cycle;

    /// <summary>
    /// Kept as raw text; nothing in this class parses these strings.
    /// </summary>
    public string BeginTime; //開始時間
    public string EndTime;   //結束時間

    public ENUM_QuestFinishType FinishType;

    public int FinishCond1;
    public int FinishCond2;

    public int RewardBoxID;

    public int Loop;

    public int NextQuestID;

    public int ExtensionQuestID;
 
    //=====[函式宣告區]=================================================================
    public S_Quest_Tmp()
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
        // Reads both languages before overwriting the Chinese field, so the English and Chinese
        // fields must already be filled.
        Name_CH = GameDataDB.TransStringByLanguageType(Name_CH, Name_EN);
        Note_CH = GameDataDB.TransStringByLanguageType(Note_CH, Note_EN);
    }
}
