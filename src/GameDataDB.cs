/*
 * Loads the game's static data tables and its localized text, and keeps them as process-wide
 * static state. InitGameDB first creates one empty T_GameDB per table. LoadDBF then fills the
 * tables from bundled text assets, or LoadDBF_FromUrl fills them from downloaded files; in both
 * cases each file is split into lines that the table turns into records. Resource loads also
 * record an MD5 hex digest per file in MD5Info. LoadLanguage or LoadLanguage_FromUrl parses an XML
 * file of ID_n elements into LanguageDB, which StrID reads, while TransStringByLanguageType picks
 * or converts a string for the current language.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using LitJson;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Every member is static, so the whole process shares one set of tables and one language
/// dictionary, and each load call replaces what a previous call stored.
/// </summary>
public class GameDataDB
{
    //變數
    static string m_DBF_Path;       //RC Level路徑網址
    /// <summary>
    /// LoadLanguage_FromUrl uses this value as the whole language file location in Developer mode.
    /// </summary>
    static string m_LanguagePath;
    /// <summary>
    /// Lookup from a DBF file name to its web path and recorded time, consulted by GetUrlPath_DBF
    /// in RunTime mode.
    /// </summary>
    static C_ResourceWebPath m_WebDBFPath;
    /// <summary>
    /// Same kind of lookup for language files, consulted by LoadLanguage_FromUrl in RunTime mode.
    /// </summary>
    static C_ResourceWebPath m_WebLanguagePath;


    /*
     * 遊戲資料庫
     */
    public static T_GameDB<S_Unit_Tmp> UnitDB = null;
    /// <summary>
    /// Every table field stays null until InitGameDB runs. The loaders call Clear and
    /// AddDataFromString on these references, so loading before InitGameDB dereferences null.
    /// </summary>
    public static T_GameDB<S_Citizen_Tmp> CitizenDB = null;
    public static T_GameDB<S_CitizenEvolution_Tmp> CitizenEvolutionDB = null;
    public static T_GameDB<S_CitizenName_Tmp> CitizenNameDB = null;
    public static T_GameDB<S_Skill_Tmp> SkillDB = null;
    public static T_GameDB<S_ItemMall_Tmp> ItemMallDB = null;
    public static T_GameDB<S_ResourceMax_Tmp> ResourceMaxDB = null;
    public static T_GameDB<S_Gacha_Tmp> GachaDB = null;
    public static T_GameDB<S_GachaCitizenID_Tmp> GachaCitizenIDDB = null;
    public static T_GameDB<S_Intensify_Tmp> IntensifyDB = null;
    public static T_GameDB<S_Pve_Tmp> PveDB = null;
    public static T_GameDB<S_GodPower_Tmp> GodPowerDB = null;
    public static T_GameDB<S_ResourceBuy_Tmp> ResourceBuyDB = null;
    public static T_GameDB<S_Achievement_Tmp> AchievementDB = null;
    public static T_GameDB<S_Quest_Tmp> QuestDB = null;
    public static T_GameDB<S_Event_Tmp> EventDB = null;
    public static T_GameDB<S_GiftBox_Tmp> GiftBoxDB = null;
    public static T_GameDB<S_VisitorGift_Tmp> VisitorGiftDB = null;
    public static T_GameDB<S_VisitorEmploy_Tmp> VisitorEmployDB = null;
    public static T_GameDB<S_MapLocationLv_Tmp> MapLocationLvDB = null;
    public static T_GameDB<S_BuildLv_Tmp> BuildLvDB = null;
    public static T_GameDB<S_PvpLv_Tmp> PvpLvDB = null;
    public static T_GameDB<S_FunctionSwitch_Tmp> FunctionSwitchDB = null;
    public static T_GameDB<S_Trap_Tmp> TrapDB = null;
    public static T_GameDB<S_Tip_Tmp> TipDB = null;
    public static T_GameDB<S_Sound_Tmp> SoundDB = null;
    public static T_GameDB<S_UserGuide_Tmp> UserGuideDB = null;
    public static T_GameDB<S_UserGuideFS_Tmp> UserGuideFSDB = null;
    public static T_GameDB<S_Dialogue_Tmp> DialogueDB = null;
    public static T_GameDB<S_CitizenDialogueNo_Tmp> CitizenDialogueNoDB = null;
    public static T_GameDB<S_LoadingTip_Tmp> LoadingTip = null;
    public static T_GameDB<S_Texture_Tmp> TextureDB = null;
    public static T_GameDB<S_AD_Tmp> AdDB = null;
    public static T_GameDB<S_SlotBonusBox_Tmp> SlotBonusBoxDB = null;
    public static T_GameDB<S_NameRule_Tmp> NameRuleDB = null;
    public static T_GameDB<S_MsgRule_Tmp> MsgRuleDB = null;




    /// <summary>
    /// Maps a file key to the lowercase hex MD5 of that resource's text. LoadFrom_ResourceFile adds
    /// one entry per file with Dictionary.Add, so loading the same key twice without clearing
    /// throws.
    /// </summary>
    public static Dictionary<string, string> MD5Info = new Dictionary<string, string>();  //個別下載資訊內容   


    //語言列表
    public static Dictionary<int, string> LanguageDB = new Dictionary<int, string>();  //語言列表
    /// <summary>
    /// Registration list filled by the AddGameDB overloads. It is created lazily on the first
    /// registration and is null until then.
    /// </summary>
    public static List<S_GameDBInfo> DBInfos = null;

    /// <summary>
    /// 多載用法，要加入GameDB
    /// </summary>
    public static void AddGameDB(I_GameDB pDB, string FileName)
    {
        // Same as the three-argument overload with ClearData set to false.
        AddGameDB(pDB, FileName, false);
    }

    /// <summary>
    /// 多載用法，要加入GameDB
    /// </summary>
    public static void AddGameDB(I_GameDB pDB, string FileName, bool ClearData)
    {
        if (null == DBInfos)
            DBInfos = new List<S_GameDBInfo>();

        // Each call appends a new entry without checking for duplicates, so registering the same
        // file name twice yields two entries.
        S_GameDBInfo tmp = new S_GameDBInfo();
        tmp.pDB = pDB;
        tmp.FileName = FileName;
        tmp.ClearData = ClearData;

        DBInfos.Add(tmp);
    }

    /// <summary>
    /// 多載用法 給外部使用的GameDB
    /// </summary>
    /// <param name="FileName">File name.</param>
    public static void AddGameDB(string FileName)
    {
        if (null == DBInfos)
            DBInfos = new List<S_GameDBInfo>();

        // Only the file name is set here; pDB and ClearData keep the default values of
        // S_GameDBInfo.
        S_GameDBInfo tmp = new S_GameDBInfo();
        tmp.FileName = FileName;
        DBInfos.Add(tmp);
    }

    //初始函式
    //清除原始資料庫的資料並重設
    public static void InitGameDB()
    {
        //角色單位資料區
        UnitDB = new T_GameDB<S_Unit_Tmp>("Unit");
        // Each assignment creates a new, empty table, so calling InitGameDB again discards loaded
        // data; code still holding an old table reference keeps seeing the old object. The string
        // passed to each constructor is the same name the loaders use for that table's file.
        CitizenDB = new T_GameDB<S_Citizen_Tmp>("Citizen");
        CitizenEvolutionDB = new T_GameDB<S_CitizenEvolution_Tmp>("CitizenEvolution");
        CitizenNameDB = new T_GameDB<S_CitizenName_Tmp>("CitizenName");
        SkillDB = new T_GameDB<S_Skill_Tmp>("Skill");
        ItemMallDB = new T_GameDB<S_ItemMall_Tmp>("ItemMall");
        ResourceMaxDB = new T_GameDB<S_ResourceMax_Tmp>("ResourceMax");
        GachaDB = new T_GameDB<S_Gacha_Tmp>("Gacha");
        GachaCitizenIDDB = new T_GameDB<S_GachaCitizenID_Tmp>("GachaCitizenID");
        IntensifyDB = new T_GameDB<S_Intensify_Tmp>("Intensify");
        PveDB = new T_GameDB<S_Pve_Tmp>("Pve");
        GodPowerDB = new T_GameDB<S_GodPower_Tmp>("GodPower");
        ResourceBuyDB = new T_GameDB<S_ResourceBuy_Tmp>("ResourceBuy");
        AchievementDB = new T_GameDB<S_Achievement_Tmp>("Achievement");
        QuestDB = new T_GameDB<S_Quest_Tmp>("Quest");
        EventDB = new T_GameDB<S_Event_Tmp>("Event");
        GiftBoxDB = new T_GameDB<S_GiftBox_Tmp>("GiftBox");
        VisitorGiftDB = new T_GameDB<S_VisitorGift_Tmp>("VisitorGift");
        VisitorEmployDB = new T_GameDB<S_VisitorEmploy_Tmp>("VisitorEmploy");
        MapLocationLvDB = new T_GameDB<S_MapLocationLv_Tmp>("MapLocationLv");
        BuildLvDB = new T_GameDB<S_BuildLv_Tmp>("BuildLv");
        SoundDB = new T_GameDB<S_Sound_Tmp>("Sound");
        PvpLvDB = new T_GameDB<S_PvpLv_Tmp>("PvpLv");
        FunctionSwitchDB = new T_GameDB<S_FunctionSwitch_Tmp>("FunctionSwitch");
        TrapDB = new T_GameDB<S_Trap_Tmp>("Trap");
        TipDB = new T_GameDB<S_Tip_Tmp>("Tip");
        UserGuideDB = new T_GameDB<S_UserGuide_Tmp>("UserGuide");
        UserGuideFSDB = new T_GameDB<S_UserGuideFS_Tmp>("UserGuideFS");
        DialogueDB = new T_GameDB<S_Dialogue_Tmp>("Dialogue");
        CitizenDialogueNoDB = new T_GameDB<S_CitizenDialogueNo_Tmp>("CitizenDialogueNo");
        LoadingTip = new T_GameDB<S_LoadingTip_Tmp>("LoadingTip");
        TextureDB = new T_GameDB<S_Texture_Tmp>("Texture");
        AdDB = new T_GameDB<S_AD_Tmp>("AD");
        SlotBonusBoxDB = new T_GameDB<S_SlotBonusBox_Tmp>("SlotBonusBox");
        NameRuleDB = new T_GameDB<S_NameRule_Tmp>("NameRule");
        MsgRuleDB = new T_GameDB<S_MsgRule_Tmp>("MsgRule");
    }

    /// <summary> 這個函式在ReSource Level中有用到不要搬到AB 因為AB的callback 會是一個有問題的routine </summary>
    public static IEnumerator LoadDBF(ENUM_GameDB_Lv Lv)
    {
        // Real-time start, unaffected by time scale, used for the total duration logged at the
        // end.
        float startTime = Time.realtimeSinceStartup;
        //下載到的MD5
        MD5Info.Clear();

        // MD5Info is cleared just above because each resource load adds its digest with
        // Dictionary.Add; without that clear, a second run would throw on the first duplicate key.
        // Every load passes clearData true, so each table holds only this run's rows.
        LoadFrom_ResourceFile<S_Unit_Tmp>(UnitDB, GetResourcePath_DBF("Unit"), true);
        // Yielding 0 resumes the coroutine on the next frame, so about one table is parsed per
        // frame instead of all of them in a single frame.
        yield return 0;
        LoadFrom_ResourceFile<S_Citizen_Tmp>(CitizenDB, GetResourcePath_DBF("Citizen"), true);
        yield return 0;
        LoadFrom_ResourceFile<S_CitizenEvolution_Tmp>(CitizenEvolutionDB, GetResourcePath_DBF("CitizenEvolution"), true);
        yield return 0;
        LoadFrom_ResourceFile<S_CitizenName_Tmp>(CitizenNameDB, GetResourcePath_DBF("CitizenName"), true);
        yield return 0;
        LoadFrom_ResourceFile<S_Skill_Tmp>(SkillDB, GetResourcePath_DBF("Skill"), true);
        yield return 0;
        LoadFrom_ResourceFile<S_ItemMall_Tmp>(ItemMallDB, GetResourcePath_DBF("ItemMall"), true);
        yield return 0;
        LoadFrom_ResourceFile<S_ResourceMax_Tmp>(ResourceMaxDB, GetResourcePath_DBF("ResourceMax"), true);
        yield return 0;
        LoadFrom_ResourceFile<S_Gacha_Tmp>(GachaDB, GetResourcePath_DBF("Gacha"), true);
        yield return 0;
        LoadFrom_ResourceFile<S_GachaCitizenID_Tmp>(GachaCitizenIDDB, GetResourcePath_DBF("GachaCitizenID"), true);
        yield return 0;
        LoadFrom_ResourceFile<S_Intensify_Tmp>(IntensifyDB, GetResourcePath_DBF("Intensify"), true);
        yield return 0;
        LoadFrom_ResourceFile<S_Pve_Tmp>(PveDB, GetResourcePath_DBF("Pve"), true);
        yield return 0;
        LoadFrom_ResourceFile<S_GodPower_Tmp>(GodPowerDB, GetResourcePath_DBF("GodPower"), true);
        yield return 0;
        LoadFrom_ResourceFile<S_ResourceBuy_Tmp>(ResourceBuyDB, GetResourcePath_DBF("ResourceBuy"), true);
        yield return 0;
        LoadFrom_ResourceFile<S_Achievement_Tmp>(AchievementDB, GetResourcePath_DBF("Achievement"), true);
        yield return 0;
        LoadFrom_ResourceFile<S_Quest_Tmp>(QuestDB, GetResourcePath_DBF("Quest"), true);
        yield return 0;
        LoadFrom_ResourceFile<S_Event_Tmp>(EventDB, GetResourcePath_DBF("Event"), true);
        yield return 0;
        LoadFrom_ResourceFile<S_GiftBox_Tmp>(GiftBoxDB, GetResourcePath_DBF("GiftBox"), true);
        yield return 0;
        LoadFrom_ResourceFile<S_VisitorGift_Tmp>(VisitorGiftDB, GetResourcePath_DBF("VisitorGift"), true);
        yield return 0;
        LoadFrom_ResourceFile<S_VisitorEmploy_Tmp>(VisitorEmployDB, GetResourcePath_DBF("VisitorEmploy"), true);
        yield return 0;
        LoadFrom_ResourceFile<S_MapLocationLv_Tmp>(MapLocationLvDB, GetResourcePath_DBF("MapLocationLv"), true);
        yield return 0;
        LoadFrom_ResourceFile<S_BuildLv_Tmp>(BuildLvDB, GetResourcePath_DBF("BuildLv"), true);
        yield return 0;
        LoadFrom_ResourceFile<S_Sound_Tmp>(SoundDB, GetResourcePath_DBF("Sound"), true);
        yield return 0;
        LoadFrom_ResourceFile<S_PvpLv_Tmp>(PvpLvDB, GetResourcePath_DBF("PvpLv"), true);
        yield return 0;
        LoadFrom_ResourceFile<S_FunctionSwitch_Tmp>(FunctionSwitchDB, GetResourcePath_DBF("FunctionSwitch"), true);
        yield return 0;
        LoadFrom_ResourceFile<S_Trap_Tmp>(TrapDB, GetResourcePath_DBF("Trap"), true);
        yield return 0;
        LoadFrom_ResourceFile<S_Tip_Tmp>(TipDB, GetResourcePath_DBF("Tip"), true);
        yield return 0;

        LoadFrom_ResourceFile<S_UserGuide_Tmp>(UserGuideDB, GetResourcePath_DBF("UserGuide"), true);
        yield return 0;
        LoadFrom_ResourceFile<S_UserGuideFS_Tmp>(UserGuideFSDB, GetResourcePath_DBF("UserGuideFS"), true);
        yield return 0;
        LoadFrom_ResourceFile<S_Dialogue_Tmp>(DialogueDB, GetResourcePath_DBF("Dialogue"), true);
        yield return 0;
        LoadFrom_ResourceFile<S_CitizenDialogueNo_Tmp>(CitizenDialogueNoDB, GetResourcePath_DBF("CitizenDialogueNo"), true);
        yield return 0;
        LoadFrom_ResourceFile<S_LoadingTip_Tmp>(LoadingTip, GetResourcePath_DBF("LoadingTip"), true);
        yield return 0;
        LoadFrom_ResourceFile<S_Texture_Tmp>(TextureDB, GetResourcePath_DBF("Texture"), true);
        yield return 0;
        LoadFrom_ResourceFile<S_AD_Tmp>(AdDB, GetResourcePath_DBF("AD"), true);
        yield return 0;
        // These three loads run in the same frame before the next yield.
        LoadFrom_ResourceFile<S_SlotBonusBox_Tmp>(SlotBonusBoxDB, GetResourcePath_DBF("SlotBonusBox"), true);
        LoadFrom_ResourceFile<S_NameRule_Tmp>(NameRuleDB, GetResourcePath_DBF("NameRule"), true);
        LoadFrom_ResourceFile<S_MsgRule_Tmp>(MsgRuleDB, GetResourcePath_DBF("MsgRule"), true);
        yield return 0;


        // The duration in seconds is multiplied by 1000 and truncated, so 1.2345 s logs as 1234ms.
        float LoadTime = Time.realtimeSinceStartup - startTime;
        Debug.Log("LoadDBF_FromResource Finish [" + (int)(LoadTime * 1000f) + "ms]");

        // The value true is the last item the enumerator produces, after all tables are filled.
        yield return true;
    }

    /// <summary> 這個函式不要搬到AB 因為AB的callback 會是一個有問題的routine </summary>
    public static IEnumerator LoadDBF_FromUrl(ENUM_GameDB_Lv Lv)
    {
        //讀取週邊物件
        WWW www = new WWW(GetUrlPath_DBF("Unit.dbf"));

        // Yielding the WWW suspends the coroutine until that download finishes. Files are
        // therefore fetched strictly one after another, and each table is parsed from www before
        // the variable is reassigned to the next request.
        yield return www;
        // A failed download logs an error and leaves this table cleared, and the sequence then
        // moves on to the next file.
        LoadFrom_UrlFile<S_Unit_Tmp>(UnitDB, www, true);
        www = new WWW(GetUrlPath_DBF("Citizen.dbf"));

        yield return www;
        LoadFrom_UrlFile<S_Citizen_Tmp>(CitizenDB, www, true);
        www = new WWW(GetUrlPath_DBF("CitizenEvolution.dbf"));

        yield return www;
        LoadFrom_UrlFile<S_CitizenEvolution_Tmp>(CitizenEvolutionDB, www, true);
        www = new WWW(GetUrlPath_DBF("CitizenName.dbf"));

        yield return www;
        LoadFrom_UrlFile<S_CitizenName_Tmp>(CitizenNameDB, www, true);
        www = new WWW(GetUrlPath_DBF("Skill.dbf"));

        yield return www;
        LoadFrom_UrlFile<S_Skill_Tmp>(SkillDB, www, true);
        www = new WWW(GetUrlPath_DBF("ItemMall.dbf"));

        yield return www;
        LoadFrom_UrlFile<S_ItemMall_Tmp>(ItemMallDB, www, true);
        www = new WWW(GetUrlPath_DBF("ResourceMax.dbf"));

        yield return www;
        LoadFrom_UrlFile<S_ResourceMax_Tmp>(ResourceMaxDB, www, true);
        www = new WWW(GetUrlPath_DBF("Gacha.dbf"));

        yield return www;
        LoadFrom_UrlFile<S_Gacha_Tmp>(GachaDB, www, true);
        www = new WWW(GetUrlPath_DBF("GachaCitizenID.dbf"));

        yield return www;
        LoadFrom_UrlFile<S_GachaCitizenID_Tmp>(GachaCitizenIDDB, www, true);
        www = new WWW(GetUrlPath_DBF("Intensify.dbf"));

        yield return www;
        LoadFrom_UrlFile<S_Intensify_Tmp>(IntensifyDB, www, true);
        www = new WWW(GetUrlPath_DBF("Pve.dbf"));

        yield return www;
        LoadFrom_UrlFile<S_Pve_Tmp>(PveDB, www, true);
        www = new WWW(GetUrlPath_DBF("GodPower.dbf"));

        yield return www;
        LoadFrom_UrlFile<S_GodPower_Tmp>(GodPowerDB, www, true);
        www = new WWW(GetUrlPath_DBF("ResourceBuy.dbf"));

        yield return www;
        LoadFrom_UrlFile<S_ResourceBuy_Tmp>(ResourceBuyDB, www, true);
        www = new WWW(GetUrlPath_DBF("Achievement.dbf"));

        yield return www;
        LoadFrom_UrlFile<S_Achievement_Tmp>(AchievementDB, www, true);
        www = new WWW(GetUrlPath_DBF("Quest.dbf"));

        yield return www;
        LoadFrom_UrlFile<S_Quest_Tmp>(QuestDB, www, true);
        www = new WWW(GetUrlPath_DBF("Event.dbf"));

        yield return www;
        LoadFrom_UrlFile<S_Event_Tmp>(EventDB, www, true);
        www = new WWW(GetUrlPath_DBF("GiftBox.dbf"));

        yield return www;
        LoadFrom_UrlFile<S_GiftBox_Tmp>(GiftBoxDB, www, true);
        www = new WWW(GetUrlPath_DBF("VisitorGift.dbf"));

        yield return www;
        LoadFrom_UrlFile<S_VisitorGift_Tmp>(VisitorGiftDB, www, true);
        www = new WWW(GetUrlPath_DBF("VisitorEmploy.dbf"));

        yield return www;
        LoadFrom_UrlFile<S_VisitorEmploy_Tmp>(VisitorEmployDB, www, true);
        www = new WWW(GetUrlPath_DBF("MapLocationLv.dbf"));

        yield return www;
        LoadFrom_UrlFile<S_MapLocationLv_Tmp>(MapLocationLvDB, www, true);
        www = new WWW(GetUrlPath_DBF("BuildLv.dbf"));

        yield return www;
        LoadFrom_UrlFile<S_BuildLv_Tmp>(BuildLvDB, www, true);
        www = new WWW(GetUrlPath_DBF("Sound.dbf"));
        yield return www;
        LoadFrom_UrlFile<S_Sound_Tmp>(SoundDB, www, true);

        www = new WWW(GetUrlPath_DBF("UserGuide.dbf"));
        yield return www;
        LoadFrom_UrlFile<S_UserGuide_Tmp>(UserGuideDB, www, true);
        www = new WWW(GetUrlPath_DBF("UserGuideFS.dbf"));
        yield return www;
        LoadFrom_UrlFile<S_UserGuideFS_Tmp>(UserGuideFSDB, www, true);

        www = new WWW(GetUrlPath_DBF("Tip.dbf"));
        yield return www;
        LoadFrom_UrlFile<S_Tip_Tmp>(TipDB, www, true);

        www = new WWW(GetUrlPath_DBF("PvpLv.dbf"));
        yield return www;
        LoadFrom_UrlFile<S_PvpLv_Tmp>(PvpLvDB, www, true);

        www = new WWW(GetUrlPath_DBF("FunctionSwitch.dbf"));
        yield return www;
        LoadFrom_UrlFile<S_FunctionSwitch_Tmp>(FunctionSwitchDB, www, true);


        www = new WWW(GetUrlPath_DBF("Trap.dbf"));
        yield return www;
        LoadFrom_UrlFile<S_Trap_Tmp>(TrapDB, www, true);

        www = new WWW(GetUrlPath_DBF("Dialogue.dbf"));
        yield return www;
        LoadFrom_UrlFile<S_Dialogue_Tmp>(DialogueDB, www, true);

        www = new WWW(GetUrlPath_DBF("CitizenDialogueNo.dbf"));
        yield return www;
        LoadFrom_UrlFile<S_CitizenDialogueNo_Tmp>(CitizenDialogueNoDB, www, true);

        www = new WWW(GetUrlPath_DBF("LoadingTip.dbf"));
        yield return www;
        LoadFrom_UrlFile<S_LoadingTip_Tmp>(LoadingTip, www, true);

        www = new WWW(GetUrlPath_DBF("Texture.dbf"));
        yield return www;
        LoadFrom_UrlFile<S_Texture_Tmp>(TextureDB, www, true);

        www = new WWW(GetUrlPath_DBF("AD.dbf"));
        yield return www;
        LoadFrom_UrlFile<S_AD_Tmp>(AdDB, www, true);
    }

    //取得DBF位置
    private static string GetUrlPath_DBF(string FileName)
    {
        //先看看是不是有加密的設定如果有的話 檔名會記得加S

        if (C_ResourceControl.DBF_Encode == true)
        {
            // Encoded files carry an extra s after their name, so Unit.dbf becomes Unit.dbfs; both
            // the Developer path and the RunTime lookup below use the changed name.
            FileName += "s";
        }

        //取得檔案路徑
        string temp = "";
        // Any resource type other than Developer or RunTime returns the empty string.
        switch (C_ResourceControl.NowResourceType)
        {
            case ENUM_ResourceType.Developer:
                // Developer mode just prefixes the configured folder path, so the result depends
                // on that path ending with a separator.
                temp = m_DBF_Path + FileName;
                break;
            case ENUM_ResourceType.RunTime:
                // RunTime resolves the name through the web path table. When the lookup returns
                // null, a warning is logged and null is returned.
                temp = m_WebDBFPath.GetPath(FileName);
                if (null == temp || FileName.Length == 0)
                {
                    Debug.LogWarning("無法在Language網路資源檔中找到[" + FileName + "]的對映目錄");
                }
                else
                {
                    //如果Language的檔案要判斷版本 一定要跟著RC File一起組合
                    string strTime = m_WebDBFPath.GetTime(FileName);
                    // The found path and the file's recorded time are passed to
                    // C_ResourceControl.TransferURL_ForVerion, and its result becomes the returned
                    // URL.
                    temp = C_ResourceControl.TransferURL_ForVerion(temp, strTime);
                }
                break;
        }
        return temp;
    }

    //取得DBF資源檔位置
    private static string GetResourcePath_DBF(string FileName)
    {
        // Resource-file names are used unchanged, so Unit stays Unit, and that bare name later
        // becomes the MD5Info key.
        return FileName;
    }

    /// <summary>
    /// 讀取文字語言檔
    ///  </summary>
    public static void LoadLanguage()
    {
        // Client_TC is the default, so a language type without its own case still loads it after
        // the warning below.
        string FileName = "Client_TC";
        switch (C_ResourceControl.NowLanguageType)
        {
            case ENUM_LanguageType.ENUM_LanguageType_ZHTW:
            // ZHCN shares the Client_TC file; LoadLanguageFile converts each entry with
            // ChineseConvertor.TCtoSC when the current type is ZHCN.
            case ENUM_LanguageType.ENUM_LanguageType_ZHCN:
                FileName = "Client_TC";
                break;
            case ENUM_LanguageType.ENUM_LanguageType_EN:
                FileName = "Client_EN";
                break;
            default:
                Debug.LogWarning("沒有針對[" + C_ResourceControl.NowLanguageType + "]設定要載入的語言檔");
                break;
        }

        string Msg = "Load Language From [" + FileName + "] Loading ";
        Debug.Log(Msg);

        if (null == LanguageDB)
            LanguageDB = new Dictionary<int, string>();
        // The dictionary is emptied before the asset is fetched. If the asset is missing or empty,
        // LanguageDB stays empty and StrID returns empty strings.
        LanguageDB.Clear();

        //變換到文字檔
        TextAsset textAsset = LanguageTextGenerator.GetText(FileName);
        if (null == textAsset || textAsset.text.Length == 0)
        {
            Debug.LogError("無法載入[" + FileName + "]");
            return;
        }

        LoadLanguageFile(Msg, textAsset.text);
        // The TextAsset is destroyed after its text has been parsed into LanguageDB.
        GameObject.Destroy(textAsset);
    }

    /// <summary>
    /// 讀取文字語言檔
    ///  </summary>
    public static IEnumerator LoadLanguage_FromUrl()
    {
        // Stays empty unless the resource type is Developer or RunTime.
        string LoadPath = "";
        switch (C_ResourceControl.NowResourceType)
        {
            case ENUM_ResourceType.Developer:
                // Developer mode uses the configured path as the full file location.
                LoadPath = m_LanguagePath;
                break;
            case ENUM_ResourceType.RunTime:
                // In RunTime mode it fetches the English file for EN and the Traditional Chinese
                // file otherwise.
                string LangFile = (C_ResourceControl.NowLanguageType == ENUM_LanguageType.ENUM_LanguageType_EN) ? "Client_EN.xml" : "Client_TC.xml";
                // When the lookup yields null or empty, a warning is logged and LoadPath keeps
                // that result. Otherwise the path is combined with the file's recorded time.
                LoadPath = m_WebLanguagePath.GetPath(LangFile);
                if (null == LoadPath || LoadPath.Length == 0)
                {
                    Debug.LogWarning("無法在DBF網路資源檔中找到[" + LangFile + "]的對映目錄");
                }
                else
                {
                    //如果Language的檔案要判斷版本 一定要跟著RC File一起組合
                    string strTime = m_WebLanguagePath.GetTime(LangFile);
                    LoadPath = C_ResourceControl.TransferURL_ForVerion(LoadPath, strTime);
                }
                break;
        }


        string Msg = "Load Language From [" + LoadPath + "] Loading ";
        Debug.Log(Msg);

        // Cleared before the download starts, so after a failed request the dictionary is empty
        // rather than holding the previous language.
        LanguageDB.Clear();
        WWW www = new WWW(LoadPath);
        yield return www;

        // Any error is logged and the dictionary is left empty; only a finished request with no
        // error is parsed.
        if (www.isDone)
        {
            if (null == www.error)
            {
                // Adds the downloaded size to the shared download total, only on success.
                C_ResourceControl.DownLoadSize += www.size;
                LoadLanguageFile(Msg, www.text);
            }
            else
            {
                Debug.LogError(Msg + "Error:" + www.error);
            }
        }
        else
        {
            Debug.LogError(Msg + " 無法載入");
        }
    }
    /// <summary>
    /// Parses XML whose root's child elements are named ID_ followed by a number, each holding one
    /// text entry. LoadXml is not wrapped in a try, so malformed XML throws to the caller.
    /// </summary>
    public static void LoadLanguageFile(string PreMsg, string LanguageData)
    {
        if (null == LanguageData || LanguageData.Length == 0)
        {
            Debug.LogError(PreMsg + "Error: Language Node Not Exist");
            return;
        }


        float startTime = Time.realtimeSinceStartup;
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(LanguageData);

        //讀出文字
        XmlElement root = xmlDoc.DocumentElement;
        // Only direct children of the root are read as entries; text inside nested elements
        // becomes part of its parent's InnerText.
        XmlNodeList nodeList = (root as XmlNode).ChildNodes;

        foreach (XmlNode node in nodeList)
        {
            // Comment and text nodes also appear in ChildNodes under names starting with #, so the
            // ID_ check below skips them.
            string KeyWord = node.Name;
            string ItemData = node.InnerText;

            //如果不是字串則不算是語系檔內容
            if (null == KeyWord || KeyWord.Length == 0)
            {
                continue;
            }


            if (null == ItemData || ItemData.Length == 0)
            {
                continue;
            }

            //如果沒有ID開頭 則不算正確的語言檔編輯方式
            int RunIndex = KeyWord.IndexOf("ID_");
            // The name only has to contain ID_ somewhere; the first three characters are then
            // removed, so ID_105 leaves 105.
            if (-1 == RunIndex)
            {
                continue;
            }

            //取出數字部分的文字
            string strNumber = KeyWord.Substring("ID_".Length);
            if (null == strNumber || strNumber.Length == 0)
            {
                continue;
            }

            //取得編號資訊
            int id = 0;
            // A remainder that does not parse as an int, such as ID_abc, logs a warning and is
            // skipped.
            if (false == int.TryParse(strNumber, out id))
            {
                Debug.LogWarning(string.Format("語言檔有不正確使用ID: {0}", KeyWord));
            }
            else if (true == LanguageDB.ContainsKey(id))
            {
                // On a duplicate ID the first entry is kept and later ones are only logged.
                Debug.LogWarning(string.Format("語言檔有重複使用的ID: {0}", KeyWord));
            }
            else
            {
                if (C_ResourceControl.NowLanguageType == ENUM_LanguageType.ENUM_LanguageType_ZHCN)
                {
                    // ZHCN text is converted once at load time, so StrID lookups need no
                    // conversion.
                    LanguageDB.Add(id, ChineseConvertor.TCtoSC(ItemData));
                }
                else
                {
                    LanguageDB.Add(id, ItemData);
                }
            }
        }

        float LoadTime = Time.realtimeSinceStartup - startTime;
        // The logged size is the whole dictionary; it equals this file's entry count because both
        // loaders here clear it first.
        Debug.Log(PreMsg + "OK [" + (int)(LoadTime * 1000f) + "ms] size[" + LanguageDB.Count + "]");
    }

    /// <summary>
    /// 取得ID的敘述
    /// 沒有找到代表國際化沒編輯到或沒有走LoadLanguage，該寫log
    /// </summary>
    public static string StrID(int id)
    {
        // A missing ID returns an empty string rather than throwing, so untranslated or unloaded
        // text shows as blank.
        if (LanguageDB.ContainsKey(id) == true)
        {
            return LanguageDB[id];
        }
        return string.Empty;
    }

    public static string StrID(uint id)
    {
        // In the default unchecked context, ids above int.MaxValue wrap to negative values
        // (4294967295 becomes -1), which are then looked up as is.
        return StrID((int)id);
    }

    public static string TransStringByLanguageType(string OrgString, params object[] OtherString)
    {
        // Null or empty input is returned unchanged.
        if (null == OrgString || OrgString.Length == 0)
        {
            return OrgString;
        }

        //對translate的字串轉換
        switch (C_ResourceControl.NowLanguageType)
        {
            case ENUM_LanguageType.ENUM_LanguageType_ZHTW:
            case ENUM_LanguageType.ENUM_LanguageType_ZHCN:

                // OrgString is taken as the Traditional Chinese form: ZHTW returns it as is and
                // ZHCN converts it.
                if (C_ResourceControl.NowLanguageType == ENUM_LanguageType.ENUM_LanguageType_ZHCN)
                {
                    return ChineseConvertor.TCtoSC(OrgString);
                }
                return OrgString;
            case ENUM_LanguageType.ENUM_LanguageType_EN:
                // For EN the replacement comes from OtherString at the enum's integer value minus
                // 2. If the array is too short, the original is returned silently; if that slot is
                // null or empty, the original is returned with a warning.
                int Index = (int)C_ResourceControl.NowLanguageType;
                Index -= 2;
                if (null != OtherString && OtherString.Length >= Index + 1)
                {
                    if (null == OtherString[Index])
                    {
                        Debug.LogWarning("字串[" + OrgString + "]提供語系[" + C_ResourceControl.NowLanguageType + "]對應的子串是空的");
                    }
                    else
                    {
                        string TarString = OtherString[Index] as string;
                        if (TarString.Length == 0)
                        {
                            Debug.LogWarning("字串[" + OrgString + "]提供語系[" + C_ResourceControl.NowLanguageType + "]對應的子串是空的");
                        }
                        else
                        {
                            return TarString;
                        }
                    }
                }
                break;
            // Any other language type logs a warning and keeps the original string.
            default:
                Debug.LogWarning("未針對[" + C_ResourceControl.NowLanguageType + "]類型設計要轉換的方式");
                break;
        }
        return OrgString;
    }

    /// <summary>
    /// Builds a backslash-separated path. A source with no colon and no leading double backslash is
    /// treated as relative to the folder above Application.dataPath, so Data becomes
    /// dataPath\..\Data, with a trailing backslash added when NeedEnd is true. Drive or UNC paths
    /// come back unchanged, without the trailing separator.
    /// </summary>
    static string MakePath(string Source, bool NeedEnd)
    {
        int i = Source.IndexOf(":");
        bool UNC = Source.StartsWith(@"\\");
        string strFullPath = Source;
        if (i == -1 && !UNC)
        {
            strFullPath = Application.dataPath + "\\..\\" + Source;
            if (NeedEnd)
            {
                strFullPath = strFullPath + "\\";
            }
        }
        return strFullPath;
    }


    /// <summary>
    /// 遊戲資料庫檔案載入
    /// </summary>
    /// <param name="GameDB">Game d.</param>
    /// <param name="www">Www.</param>
    /// <param name="ClearData">Clear data.</param>
    private static bool LoadFrom_UrlFile<T>(T_GameDB<T> GameDB, WWW www, bool ClearData)
    {
        // Clearing happens before the download result is examined, so a failed request leaves the
        // table empty instead of keeping earlier rows.
        if (true == ClearData)
        {
            //刪除原始資料
            GameDB.Clear();
        }

        // The record type's name is used only in log messages.
        string DBName = typeof(T).Name;
        string Msg = "Load DBF[" + DBName + "] From [" + www.url + "] ";
        Debug.Log(Msg + " Loading");

        //開始讀取檔案
        if (www.isDone == true)
        {
            //如果沒有連線的問題
            if (null == www.error)
            {
                //把資料轉換
                List<string> DataList = null;

                // Encoded downloads are decoded from raw bytes by C_FileCodec before splitting,
                // while plain ones use the response text. GetUrlPath_DBF reads the same DBF_Encode
                // flag, so the decoding choice follows the file name that was requested.
                if (C_ResourceControl.DBF_Encode == true)
                {
                    string JsonStr = C_FileCodec.DecodeBytes(www.bytes);
                    DataList = GameDataDB.CovertDataToStringList(JsonStr);
                }
                else
                {
                    DataList = GameDataDB.CovertDataToStringList(www.text);
                }

                //讀取每行資訊為其資料庫字串
                GameDB.AddDataFromString(DataList);

                Debug.Log(Msg + "OK");

                //＊＊＊＊＊＊
                //紀錄lOAD進來的資料量
                C_ResourceControl.DownLoadSize += www.size;
                //＊＊＊＊＊＊
            }
            //如果有網路的問題
            else
            {
                Debug.LogError(Msg + "Error:" + www.error);
                // Returns false after logging a network error, and the table stays cleared.
                return false;
            }

            return true;
        }
        else
        {
            Debug.LogError(Msg + " 無法載入");
        }

        return false;
    }

    /// <summary> 針對ResourceFile的載入做安排 </summary>
    private static bool LoadFrom_ResourceFile<T>(T_GameDB<T> GameDB, string FileName, bool clearData)
    {
        //刪除原始資料
        if (clearData)
            GameDB.Clear();

        string DBName = typeof(T).Name;
        string Msg = "Load DBF[" + DBName + "] From [" + FileName + "] ";

        float startTime = Time.realtimeSinceStartup;
        // Row count after the optional clear, used to report how many rows this file added.
        int Org = GameDB.GetDataSize();

        TextAsset dbAsset = DBFGenerator.GetTextAsset(FileName);
        // A missing or empty asset returns false before any parsing or MD5 entry, and the table
        // stays cleared when clearData is true.
        if (null == dbAsset || dbAsset.text.Length == 0)
        {
            Debug.LogError("無法遊戲資料庫[" + FileName + "]的TextAsset");
            return false;
        }

        // LoadTime covers fetching the asset. CovertTime below is also measured from startTime, so
        // it includes the load time as well.
        float LoadTime = Time.realtimeSinceStartup - startTime;
        List<string> DataList = CovertDataToStringList(dbAsset.text);
        GameDB.AddDataFromString(DataList);
        float CovertTime = Time.realtimeSinceStartup - startTime;


        //------------------------
        float Md5Time = Time.realtimeSinceStartup;
        //全部下載完成後 想檢查他的MD5值
        byte[] MainData = Encoding.Default.GetBytes(dbAsset.text);
        // The digest is taken over the asset text encoded with Encoding.Default, so it depends on
        // that encoding rather than on the file's raw bytes.
        MD5 md5Info = MD5.Create();
        byte[] md5Data = md5Info.ComputeHash(MainData);

        //進行轉碼
        string Line_Md5 = string.Empty;
        // Each of the 16 digest bytes becomes two lowercase hex digits, so 10 gives 0a and 255
        // gives ff, for a 32-character string.
        foreach (byte md5Achar in md5Data)
        {
            Line_Md5 += md5Achar.ToString("x2");
        }

        // Drops everything up to the first slash. With no slash, IndexOf returns -1 and the start
        // index is 0, so Unit stays Unit while Data/Unit becomes Unit.
        int SlashIndex = FileName.IndexOf("/") + 1;
        string GetFileName = FileName.Substring(SlashIndex);
        // Add throws if the key already exists, which is why LoadDBF clears MD5Info before
        // loading.
        MD5Info.Add(GetFileName, Line_Md5);

        float Md5Costs = Time.realtimeSinceStartup - Md5Time;


        // The size is rows now minus rows before, so a cleared table that ends with 120 rows logs
        // size[120].
        Debug.Log(Msg + "OK [Load: " + (int)(LoadTime * 1000f) + "ms + Covert: " + (int)(CovertTime * 1000f) + "ms + MD5: " + (int)(Md5Costs * 1000f) + "ms] size[" + (GameDB.GetDataSize() - Org) + "]");
        return true;
    }

    //變化為物件
    public static List<object> CovertData<T>(string FileName, string txt)
    {
        // Turns each non-empty line of txt into one object of type T and skips lines that fail to
        // deserialize.
        List<object> objList = new List<object>();
        string strSplit = "\r\n";
        // Splitting on the characters of \r\n treats each character as a separator, so CRLF
        // endings leave an empty piece between lines, which the check below drops; LF-only text
        // splits the same way.
        string[] txtList = txt.Split(strSplit.ToCharArray());
        foreach (string line in txtList)
        {
            if (line == string.Empty)
                continue;

            object info = CovertDataToObject<T>(FileName, line);
            if (null == info) continue;

            objList.Add(info);
        }
        return objList;
    }

    //把Json解開為物件
    public static object CovertDataToObject<T>(string FileName, string str)
    {
        // Each line is one JSON object that LitJson maps onto T's public members.
        try
        {
            //看看是不是工具Tag型態的物件
            T item = JsonMapper.ToObject<T>(str);
            // Types implementing I_BaseDBF get the raw JSON passed back through ParseJson,
            // together with the object JsonMapper filled.
            if (item is I_BaseDBF)
            {
                I_BaseDBF BaseDBF = (object)item as I_BaseDBF;
                BaseDBF.ParseJson(str, BaseDBF);
            }

            return item;
        }
        catch (System.Exception e)
        {
            // Any exception is logged with the file name and the offending line, and null is
            // returned, so one bad line is skipped without aborting the rest of the file.
            Debug.LogError(e);
            Debug.LogError("[" + FileName + "]資料反序列化錯誤:" + str);
        }
        return null;
    }


    //把字串斷開
    public static List<string> CovertDataToStringList(string txt)
    {
        // Uses the same line splitting as CovertData but keeps the lines as strings for
        // T_GameDB.AddDataFromString, so a\r\n\r\nb yields a and b.
        List<string> LineList = new List<string>();

        string strSplit = "\r\n";
        string[] txtList = txt.Split(strSplit.ToCharArray());
        foreach (string line in txtList)
        {
            // Only truly empty pieces are dropped; a line of spaces is kept.
            if (0 == line.Length)
                continue;

            LineList.Add(line);
        }

        return LineList;
    }

}
