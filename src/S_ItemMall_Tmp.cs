/*
 * Holds one item mall entry keyed by GUID. ParseJson passes the name and note pairs through
 * GameDataDB.TransStringByLanguageType. The time getters convert the BeginTime and EndTime strings
 * into DateTime values anew on every call.
 */
using LitJson;
using System;

public class S_ItemMall_Tmp : I_BaseDBF
{
    public System.Int32 GUID;

    public System.String Name_EN;

    public System.String Name_CH;

    public System.String Note_EN;

    public System.String Note_CH;

    public ENUM_ItemMallType Type;

    public ENUM_ItemMallServiceType ServiceType;

    public System.Int32 TopPriority;

    public System.Int32 Show;

    public System.Int32 RequireLV;

    public System.String IconResID;

    public ENUM_MoneyType MoneyType;

    public System.Int32 Price;

    public System.Int32 Discount;

    public System.Int32 DiscountPrice;

    public System.Int32 SpecialCharge;

    public System.Int32 Count;

    public System.Int32 MaxHeap;

    public System.Int32 MaxBuyCount;

    public System.String BeginTime;

    public System.String EndTime;

    public System.Int32 PeriodResetCD;

    public System.Int32 RelationGUID;

    public System.String GooglePlayID;

    public System.String IOSID;

    //=====[函式宣告區]=================================================================
    public S_ItemMall_Tmp()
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
        Name_CH = GameDataDB.TransStringByLanguageType(Name_CH, Name_EN);
        Note_CH = GameDataDB.TransStringByLanguageType(Note_CH, Note_EN);
    }

    public DateTime GetBeginTime()
    {
        // Parses the text with Convert.ToDateTime, which throws FormatException on unparseable
        // text. It then subtracts Project2App.instance.m_ServerTimeZone hours, so with a value of
        // 8 a stored 12:00 becomes 04:00.
        return Convert.ToDateTime(BeginTime).AddHours(-Project2App.instance.m_ServerTimeZone);
    }
    
    public DateTime GetEndTime()
    {
        // Same conversion for EndTime, so both ends are shifted by the same offset.
        return Convert.ToDateTime(EndTime).AddHours(-Project2App.instance.m_ServerTimeZone);
    }
}
