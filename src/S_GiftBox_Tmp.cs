/*
 * Builds a gift box record. ParseJson passes the name and note pairs through
 * GameDataDB.TransStringByLanguageType and turns numbered JSON fields into a list of S_GiftData
 * entries, each holding a type, an ID and a count.
 */
using LitJson;
using System;
using System.Collections.Generic;

public class S_GiftData
{
    public ENUM_GiftType Type;
    public int ID;
    public int Count;

    public S_GiftData()
    { 
    }
}

public class S_GiftBox_Tmp : I_BaseDBF
{
    public int GUID;

    public string Name_EN;
    public string Name_CH;

    public string Note_EN;
    public string Note_CH;

    public List<S_GiftData> Gifts = new List<S_GiftData>();

    public int CitizenGUID;   // 禮包代表的市民 (大於 0 時圖示以市民顯示)

    //=====[函式宣告區]=================================================================
    public S_GiftBox_Tmp()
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

        JsonData2 Data = new JsonData2(JsonString);

        // Reads slots 0 to 9 with zero-based keys (GiftType_0, ID_0, Count_0). It stops at the
        // first slot whose type is ENUM_GiftType_Null, so later slots are ignored even if they are
        // set.
        for (int i = 0; i < 10; ++i)
        {
            S_GiftData gift = new S_GiftData();

            gift.Type = (ENUM_GiftType)ParseTools.ParseInt(Data, string.Format("GiftType_{0}", i));

            if (gift.Type == ENUM_GiftType.ENUM_GiftType_Null)
                break;

            gift.ID = ParseTools.ParseInt(Data, string.Format("ID_{0}", i));

            gift.Count = ParseTools.ParseInt(Data, string.Format("Count_{0}", i));

            // Item and gacha ticket gifts with a count above 10 only log a warning naming GUID and
            // the slot; the gift is still added.
            if ((gift.Type == ENUM_GiftType.ENUM_GiftType_Item) || (gift.Type == ENUM_GiftType.ENUM_GiftType_GachaTicket))
            {
                if (gift.Count > 10)
                {
                    UnityEngine.Debug.LogWarning("禮包樣版[" + GUID + "]中,第[" + i + "]筆的道具數量設定過高[" + gift.Count + "]");
                }
            }

            Gifts.Add(gift);
        }
    }
}
