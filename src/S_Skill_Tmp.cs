/*
 * Holds one skill record keyed by GUID with spell, missile, hit, summon, effect, buff and
 * damage-over-time settings. ParseJson passes the name and note pairs through
 * GameDataDB.TransStringByLanguageType. GetSoundResourceName collects the record's sound names
 * into a caller's list for preloading, using GetEffectSoundString to drop blank entries.
 */
using LitJson;
using System;
using System.Collections.Generic;

public class S_Skill_Tmp : I_BaseDBF 
{
    //=====[變數宣告區]=================================================================

    public int GUID;

    public string Name_EN;
    public string Name_CH;
    public string Note_EN;          //技能說明
    public string Note_CH;          //技能說明

    public ENUM_AttackType AttackType;       //一般、暴擊、回覆

    public int EffectBuilding;            //影響範圍
    public int EffectCitizen;             //影響範圍
    public ENUM_FormType EffectFormType;   //效果類別OK

    public int Spell_DelayTime;      //施法時間
    public string Spell_ResID;          //施法特效名稱

    public ENUM_MissileType Missile_Type;    //彈道參數(無、直線、投射物)
    public float Missile_Speed;      //攻擊速度
    public int Missile_Path;   //彈道放置參數
    public int Missile_Track;  //是否會追蹤目標
    
    public int TowerRotateSpeed; //炮塔旋轉速度
    public int FaceTarget;  //是否要面向目標

    public string FirePointEffect;          //射擊特效

    public string Missile_ResID;    //名稱
    public string Missile_Sound;   //音效名稱
    public int Missile_Sound_Delay;  //彈道發射時播放音效延遲時間

    public int Touch_Shake;            //打中目標時是否晃動
    public int Touch_Target;         //目標類型(無、目標、周圍)
    public int Touch_SubTarget;      //目標類型(敵、我、兩者)

    //範圍的施放
    public int Touch_Angle;                 //角度
    public float Touch_Range;            //範圍
    public int Touch_AttackCount;           //周圍類於幾人(此參數提供給建築AI用，讓他們可以參考周圍有沒有敵人打算瞬間補質幫助)
    public int Touch_AttackDelay;           //施放之間需要幾秒 (主要用與按鈕判斷技能可否施放參考)

    public string Touch_ResID;              //名稱
    public string Touch_Sound;             //音效名稱
    public int Touch_Sound_Delay;        //打中時延遲時間


    //Summon Struct
    public int Summon_Count;

    public int Summon_RefHP;                 //召喚物血量

    public string Summon_ResID;             //名稱


    //效果相關的參數
    public int Effect_Power;                //力量
    public int Effect_Taunt;                //嘲諷

    public string Effect_ResID;             //名稱
    public int Effect_Attack;                //正負效果攻擊力
    public int Effect_Defense;               //正負效果防禦力
    public int Effect_AttackSpeed;           //正負效果攻擊速度
    public int Effect_MoveSpeed;             //正負效果移動速度
    public string Effect_Sound;             //音效名稱
    public int Effect_Sound_Delay;       //效果延遲時間


    //BUFF相關參數
    public int Buff_Weight;            //互斥權重
    public int Buff_EffectTime;      //效果時間
    public string Buff_RoleColor;          //描邊顏色
    public string Buff_IconResID;           //圖示名稱


    public int DOT_Type;                 //enum Type
    public int DOT_Interval;             //隔多久要產生一次傷害 (單位:秒)
    public int DOT_Damage;               //受到傷害數值
    public string DOT_ResID;                //顯示Dot特效

    //=====[函式宣告區]=================================================================
    public S_Skill_Tmp()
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
        // Both languages must be set before this runs, since each call reads them and overwrites
        // only the Chinese field.
        Name_CH = GameDataDB.TransStringByLanguageType(Name_CH, Name_EN);
        Note_CH = GameDataDB.TransStringByLanguageType(Note_CH, Note_EN);
    }

    //for資源預載
    public void GetSoundResourceName(List<string> SoundResourceNames)
    {
        // Adds up to three names in a fixed order: missile, touch, then effect, skipping blanks.
        // It appends without clearing the list or removing duplicates, so the same name can appear
        // more than once. For example, Missile_Sound "hit", Touch_Sound "null" and Effect_Sound ""
        // add only "hit".
        string SoundString = GetEffectSoundString(Missile_Sound);
        if (SoundString != null)
        {
            SoundResourceNames.Add(SoundString);
        }

        SoundString = GetEffectSoundString(Touch_Sound);
        if (SoundString != null)
        {
            SoundResourceNames.Add(SoundString);
        }

        SoundString = GetEffectSoundString(Effect_Sound);
        if (SoundString != null)
        {
            SoundResourceNames.Add(SoundString);
        }
    }

    /// <summary>
    /// Normalizes one sound field: returns null for null, empty or the literal text "null", and
    /// otherwise returns the string unchanged.
    /// </summary>
    private string GetEffectSoundString(string SoundString)
    {
        if (SoundString == null || SoundString.Length == 0 || SoundString == "null")
            return null;

        return SoundString;
    }
}
