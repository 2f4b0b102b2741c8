/*
 * Static helpers for the game client, built around the player's role data (reached through
 * Project2App.instance.roleSystem) and the template tables in GameDataDB. The time helpers shift
 * the device UTC clock by Project2App.instance.CorrectionTime and format spans into short
 * day/hour/minute/second strings, which the event and ad checks reuse. The reward code turns mail
 * into RewardItemData lists and checks each entry against the player's caps. The item mall, gacha,
 * trap and barrack helpers read or update saved records, and some of them persist through
 * m_GameDataManager.SaveData. The Facebook helpers sync the friend list and drive the invite flow
 * through dialog callbacks, carrying state between calls in static flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using UnityEngine;
using PathologicalGames;
using LitJson;

using Facebook;
using CallbackDef;

using CitizenData;
using RoleBuildingData_;

/// <summary>
/// Every member is static, so the class is never instantiated. Its only state is the three public
/// static fields, which last for the app's lifetime and are shared by every caller.
/// </summary>
public class MinoLinUtility
{
    /// <summary>
    /// Set to true only by OnInviteAfterBindButtonClick, just before the binding flow starts.
    /// Nothing in this class reads it or clears it.
    /// </summary>
    public static bool m_InviteAfterBindFlag = false;
    /// <summary>
    /// Remembers whether the invite came from the daily mission, between InviteFbFriend opening the
    /// dialog and OnInviteOKButtonClick running. The OK handler consumes the flag and resets it to
    /// false.
    /// </summary>
    public static bool m_InviteFriendByDailyMission = false;

    /// <summary>
    /// Sorts the list in place by insertion sort, with O(n²) comparisons and no extra allocation.
    /// Elements move only while the comparison is strictly greater than zero, so equal items keep
    /// their original order. A null list or null comparison throws ArgumentNullException; a list of
    /// zero or one element is left unchanged.
    /// </summary>
    public static void InsertionSort<T>(IList<T> list, Comparison<T> comparison)
    {
        if (list == null)
            throw new ArgumentNullException("list");
        if (comparison == null)
            throw new ArgumentNullException("comparison");

        int count = list.Count;

        for (int j = 1; j < count; j++)
        {
            T key = list[j];

            int i = j - 1;
            // Shifts larger elements one slot right until the slot for key is found. Example: in
            // [3,1,2] at j=2 with key 2, the 3 moves to index 2; 1 is not greater, so i stops at 0
            // and key lands at index 1, giving [1,2,3].
            for (; i >= 0 && comparison(list[i], key) > 0; i--)
            {
                list[i + 1] = list[i];
            }

            // i+1 is the first slot whose left neighbour is not greater than key. When the loop
            // ran all the way to the start, i is -1 and key goes to index 0.
            list[i + 1] = key;
        }
    }

    /// <summary>
    /// TimeSpan 轉為字串
    /// </summary>
    public static string TimeSpanToString(TimeSpan value)
    {
        StringBuilder strBuilder = new StringBuilder();
        TimeSpan zeroTime = new TimeSpan(0);
        // A zero or negative span gives an empty string. Otherwise only the two largest units are
        // shown, and smaller units are dropped rather than rounded: 1 day 3 h 20 min gives "1D
        // 3H", and 2 h 5 min 40 s gives "2H 5M".
        if(value <= zeroTime)
        {
            return string.Empty;
        }

        if (value.Days > 0)
        {
            strBuilder.Append(value.Days.ToString());
            strBuilder.Append("D ");
            strBuilder.Append(value.Hours.ToString());
            strBuilder.Append("H");
            return strBuilder.ToString();
        }
        else if (value.Hours > 0)
        {
            strBuilder.Append(value.Hours.ToString());
            strBuilder.Append("H ");
            strBuilder.Append(value.Minutes.ToString());
            strBuilder.Append("M");
            return strBuilder.ToString();
        }
        else if (value.Minutes > 0)
        {
            strBuilder.Append(value.Minutes.ToString());
            strBuilder.Append("M ");
            strBuilder.Append(value.Seconds.ToString());
            strBuilder.Append("S");
            return strBuilder.ToString();
        }
        else if (value.Seconds >= 0)
        {
            strBuilder.Append(value.Seconds.ToString());
            strBuilder.Append("S");
            return strBuilder.ToString();
        }

        return string.Empty;
    }

    /// <summary>
    /// TimeSpan 轉為字串
    /// </summary>
    public static string TimeSpanToString(long value)
    {
        StringBuilder strBuilder = new StringBuilder();
        // Takes a count of whole seconds rather than a TimeSpan. Unlike the TimeSpan overload, it
        // returns "0s" in lower case for zero or negative input instead of an empty string.
        if (value <= 0)
        {
            return "0s";
        }

        long tmpValue = value;
        // Splits the seconds into days, hours, minutes and seconds by 86400, 3600 and 60. Example:
        // 90061 gives 1 day with 3661 left, which is 1 hour with 61 left, which is 1 minute and 1
        // second; the output is "1D 1H".
        long valueDay = tmpValue / 86400;
        tmpValue %= 86400;
        long valueHour = tmpValue / 3600;
        tmpValue %= 3600;
        long valueMin = tmpValue / 60;
        tmpValue %= 60;
        long valueSec = tmpValue;

        if (valueDay > 0)
        {
            strBuilder.Append(valueDay.ToString());
            strBuilder.Append("D ");
            strBuilder.Append(valueHour.ToString());
            strBuilder.Append("H");
            return strBuilder.ToString();
        }
        else if (valueHour > 0)
        {
            strBuilder.Append(valueHour.ToString());
            strBuilder.Append("H ");
            strBuilder.Append(valueMin.ToString());
            strBuilder.Append("M");
            return strBuilder.ToString();
        }
        else if (valueMin > 0)
        {
            strBuilder.Append(valueMin.ToString());
            strBuilder.Append("M ");
            strBuilder.Append(valueSec.ToString());
            strBuilder.Append("S");
            return strBuilder.ToString();
        }
        else if (valueSec > 0)
        {
            strBuilder.Append(valueSec.ToString());
            strBuilder.Append("S");
            return strBuilder.ToString();
        }

        return string.Empty;
    }

    public static string TimeSpanToMixMinuteString(TimeSpan value)
    {
        StringBuilder strBuilder = new StringBuilder();
        TimeSpan zeroTime = new TimeSpan(0);
        // Uses the same layout as TimeSpanToString(TimeSpan) for spans of a minute or more; only
        // the sub-minute case differs.
        if (value <= zeroTime)
        {
            return string.Empty;
        }

        TimeSpan mixTime = value;

        if (value.Days > 0)
        {
            strBuilder.Append(value.Days.ToString());
            strBuilder.Append("D ");
            strBuilder.Append(value.Hours.ToString());
            strBuilder.Append("H");
            return strBuilder.ToString();
        }
        else if (value.Hours > 0)
        {
            strBuilder.Append(value.Hours.ToString());
            strBuilder.Append("H ");
            strBuilder.Append(value.Minutes.ToString());
            strBuilder.Append("M");
            return strBuilder.ToString();
        }
        else if (value.Minutes > 0)
        {
            strBuilder.Append(value.Minutes.ToString());
            strBuilder.Append("M ");
            strBuilder.Append(value.Seconds.ToString());
            strBuilder.Append("S");
            return strBuilder.ToString();
        }
        else if (value.Seconds >= 0)
        {
            strBuilder.Append("1M");
            return strBuilder.ToString();
        }

        return string.Empty;
    }

    // 取得各螢幕解析度與CameraPos.x補償之對應值 
    public static float GetCameraPosCorrFactor(float value)
    {
        // Step lookup in which the first threshold the input does not exceed decides the factor.
        // For example, 0.75 falls in the 0.8 band and returns 0.94, and anything at or below 0.5
        // returns 0.77. Inputs above 1.5 drop back to 1.0 instead of continuing the rising steps.
        if (value <= 0.5f)
        {
            return 0.77f;
        }
        else if (value <= 0.6f)
            return 0.85f;
        else if (value <= 0.7f)
            return 0.90f;
        else if (value <= 0.8f)
            return 0.94f;
        else if (value <= 0.9f)
            return 0.97f;
        else if (value <= 1f)
            return 1.00f;
        else if (value <= 1.1f)
            return 1.0219f;
        else if (value <= 1.2f)
            return 1.0369f;
        else if (value <= 1.3f)
            return 1.0525f;
        else if (value <= 1.4f)
            return 1.064f;
        else if (value <= 1.5f)
            return 1.0744f;
        else
        {
            return 1.0f;
        }
    }

    /// <summary>
    /// 依據時間和總時間 算出剩餘時間
    /// </summary>
    /// <param name="beginTime">開始時間</param>
    /// <param name="requiredTime">總時間</param>
    /// <returns>剩餘時間</returns>
    public static TimeSpan CacluLeftTime(DateTime beginTime, TimeSpan requiredTime)
    {
        TimeSpan leftTime = new TimeSpan(0);
        // Now is the device UTC clock shifted by CorrectionTime, the same offset
        // DateTimeAddCorrectionTime applies. beginTime is therefore expected in that corrected UTC
        // frame.
        DateTime nowTime = DateTime.UtcNow + Project2App.instance.CorrectionTime;

        // Remaining time is the required duration minus the time elapsed since beginTime, and it
        // goes negative once the duration has passed. Example: begin 10:00, required 30 min and
        // corrected now 10:20 give 10 min.
        leftTime = requiredTime - (nowTime - beginTime);
        return leftTime;
    }

    /// <summary>
    /// 計算時間已過去多久
    /// </summary>
    /// <param name="date"></param>
    /// <returns></returns>
    public static TimeSpan ElapsedTime(DateTime date)
    {
        TimeSpan elapsedTime = new TimeSpan(0);
        DateTime nowTime = DateTime.UtcNow + Project2App.instance.CorrectionTime;

        // Positive for past dates and negative when date lies in the corrected future.
        elapsedTime = nowTime - date;
        return elapsedTime;
    }

    /// <summary>
    /// 計算時間還剩多久
    /// </summary>
    /// <param name="date"></param>
    /// <returns></returns>
    public static TimeSpan RemainTime(DateTime date)
    {
        TimeSpan remainTime = new TimeSpan(0);
        DateTime nowTime = DateTime.UtcNow + Project2App.instance.CorrectionTime;

        // Positive while date is still ahead of the corrected now, and zero or negative once it is
        // reached. CheckIfAdAvaliable and GetNextAdFinishRemainTime depend on this sign.
        remainTime = date - nowTime;
        return remainTime;
    }

    /// <summary>
    /// 轉換 RGB 成 Unity Color 類型
    /// </summary>
    /// <param name="r">red</param>
    /// <param name="g">green</param>
    /// <param name="b">blue</param>
    /// <returns></returns>
    public static Color ConvertRGBToColor(int r, int g, int b)
    {
        // Maps 0-255 channel values to Unity's 0-1 range; for example, (255,128,0) gives (1, about
        // 0.502, 0). This overload leaves alpha at Unity's default of 1, and inputs outside 0-255
        // are not clamped here.
        return new Color((float)r / 255f, (float)g / 255f, (float)b / 255f);
    }
    public static Color ConvertRGBToColor(int r, int g, int b, int a)
    {
        // Same scaling with an explicit alpha, so a=128 gives about half opacity.
        return new Color((float)r / 255f, (float)g / 255f, (float)b / 255f, (float)a / 255f);
    }
    /// <summary>
    /// 獎勵的名稱: 金幣/體力/元寶用貨幣名稱，道具與抽卡券用商城名稱，市民用職業名稱
    /// </summary>
    public static string GetRewardName(ENUM_GiftType giftType, int giftID)
    {
        // Currency gifts reuse GetMoneyStringByType, while Item and GachaTicket share one item
        // mall table lookup by giftID. A missing template or an unlisted gift type yields an empty
        // string, never null.
        switch (giftType)
        {
            case ENUM_GiftType.ENUM_GiftType_Gold:
                return GetMoneyStringByType(ENUM_MoneyType.ENUM_MoneyType_Gold);
            case ENUM_GiftType.ENUM_GiftType_SP:
                return GetMoneyStringByType(ENUM_MoneyType.ENUM_MoneyType_SP);
            case ENUM_GiftType.ENUM_GiftType_ItemmallPoint:
                return GetMoneyStringByType(ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint);
            case ENUM_GiftType.ENUM_GiftType_Item:
            case ENUM_GiftType.ENUM_GiftType_GachaTicket:
                S_ItemMall_Tmp itemMallTmp = GameDataDB.ItemMallDB.GetData(giftID);
                return itemMallTmp != null ? itemMallTmp.Name_CH : string.Empty;
            case ENUM_GiftType.ENUM_GiftType_Citizen:
                S_Citizen_Tmp citizenTmp = GameDataDB.CitizenDB.GetData(giftID);
                return citizenTmp != null ? citizenTmp.VocName_CH : string.Empty;
        }
        return string.Empty;
    }

    // 根據 ENUM_MoneyType 轉成 對應的字串
    public static string GetMoneyStringByType(ENUM_MoneyType emType)
    {
        string strT = string.Empty;
        // Each currency maps to a fixed localized string ID through GameDataDB.StrID. Any type
        // without a case, such as Priceless, returns string.Empty.
        switch (emType)
        {
            case ENUM_MoneyType.ENUM_MoneyType_Gold:
                strT = GameDataDB.StrID(901);
                break;
            case ENUM_MoneyType.ENUM_MoneyType_SP:
                strT = GameDataDB.StrID(902);
                break;
            case ENUM_MoneyType.ENUM_MoneyType_Coupon:
                strT = GameDataDB.StrID(904);
                break;
            case ENUM_MoneyType.ENUM_MoneyType_Cash:
                strT = GameDataDB.StrID(905);
                break;
            case ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint:
                strT = GameDataDB.StrID(903);
                break;
            default:
                break;
        }
        return strT;
    }

    // 遞迴更換層級
    public static void ChangeLayersRecursively(Transform trans, string name)
    {
        // Sets the layer on this object first and then recurses depth-first into every child, so
        // the whole hierarchy below trans ends up on the named layer.
        trans.gameObject.layer = LayerMask.NameToLayer(name);
        foreach (Transform child in trans)
        {
            ChangeLayersRecursively(child, name);
        }
    }

    public static bool IsTargetInCollider(GameObject target, GameObject collider)
    {
        RaycastHit rayHit;
        // The ray starts at the target's x, 55 units above its y, at a fixed z of -100, and points
        // along +z. Only the given collider is tested, so other colliders in the way cannot block
        // the hit.
        Vector3 dir = new Vector3(0f, 0f, 1f);

        Vector3 orig = target.transform.position;
        orig.y += 55f;
        orig.z = -100f;

        Ray rayPos = new Ray(orig, dir);
        if (collider.collider.Raycast(rayPos, out rayHit, Mathf.Infinity))
            return true;

        return false;
    }
    // 利用 2D 座標算出 兩物件間的 Angle 
    public static float AngleBetweenPoints(Vector3 from, Vector3 to)
    {
        // Uses only x and y and ignores z. The result is in degrees from -180 to 180, measured
        // counter-clockwise from +x: from (0,0) to (1,1) gives 45, and to (-1,0) gives 180.
        float angle = Mathf.Atan2(to.y - from.y, to.x - from.x) * 180f / 3.1415927f;
        return angle;
    }

    // 截圖
    public static void CaptureScreenshot()
    {
        // The file name follows the local clock as Screenshot_yyyy-MM-dd_HH-mm-ss.png, so two
        // captures within the same second share a name. Application.CaptureScreenshot resolves
        // this relative path against its own default folder.
        String strT = DateTime.Now.ToString("yyyy-MM-dd") + DateTime.Now.ToString("_HH-mm-ss");
        String outPath = String.Format("Screenshot_{0}.png", strT);
        Application.CaptureScreenshot(outPath);
    }

    /// <summary>
    /// 取得截圖
    /// </summary>
    public static IEnumerator GetCaptureScreenshot(string filename, Material image)
    {
        string imagePath = string.Empty;
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            imagePath = Application.persistentDataPath;
        }
        else if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            imagePath = Application.dataPath;
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            imagePath = Application.dataPath;
            imagePath = imagePath.Replace("/Assets", "");
        }
        Debug.Log("path: " + imagePath);
        WWW www = new WWW("file://" + imagePath + "/" + filename);
        yield return www;

        image.mainTexture = www.texture;
    }

    public static IEnumerator CaptureScreenshot2()
    {
        // Waiting for end of frame makes ReadPixels capture the fully rendered frame; reading
        // earlier would catch an incomplete image.
        yield return new WaitForEndOfFrame();

        int width = Screen.width;
        int height = Screen.height;
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        tex.Apply();
        // Copies the whole screen from the active render target into tex, starting at the
        // bottom-left corner.
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0, true);

        // 取得檔名
        String strT = DateTime.Now.ToString("yyyy-MM-dd") + DateTime.Now.ToString("_HH-mm-ss");
        String filename = String.Format("Screenshot_{0}.png", strT);

        // 檔案夾路徑
        string imagePath = string.Empty;
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            imagePath = Application.persistentDataPath;
        }
        else if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            imagePath = Application.dataPath;
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            imagePath = Application.dataPath;
            imagePath = imagePath.Replace("/Assets", "");
        }
        // Screenshots from this coroutine go into a ScreenShot subfolder, which is the folder
        // GetCaptureScreenshot2 loads from. GetCaptureScreenshot reads the base folder instead.
        imagePath += "/ScreenShot";
        Debug.Log("截圖成功!路徑: " + imagePath);

        // 檔案夾不存則建立
        if (!Directory.Exists(imagePath))
        {
            Directory.CreateDirectory(imagePath);
            Debug.Log(String.Format("The directory {0} was created.", imagePath));
        }

        // The PNG bytes are encoded before the texture is compressed, so the file holds the
        // uncompressed pixels.
        byte[] imagebytes = tex.EncodeToPNG();
        tex.Compress(false);

        // 匯出檔案
        File.WriteAllBytes(imagePath + "/" + filename, imagebytes);
    }

    /// <summary>
    /// 取得截圖
    /// </summary>
    public static IEnumerator GetCaptureScreenshot2(string filename, Material image)
    {
        string imagePath = string.Empty;
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            imagePath = Application.persistentDataPath;
        }
        else if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            imagePath = Application.dataPath;
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            imagePath = Application.dataPath;
            imagePath = imagePath.Replace("/Assets", "");
        }
        // Matches the folder CaptureScreenshot2 writes to, and creates it when missing so the path
        // exists even before any capture.
        imagePath += "/ScreenShot";

        Debug.Log("path: " + imagePath);
        // 檔案夾不存則建立
        if (!Directory.Exists(imagePath))
        {
            Directory.CreateDirectory(imagePath);
            Debug.Log(String.Format("The directory {0} was created.", imagePath));
        }

        // The loaded texture is assigned to the material only after the request completes.
        WWW www = new WWW("file://" + imagePath + "/" + filename);
        yield return www;

        image.mainTexture = www.texture;
    }
    // 計算 Z 值
    public static float CacluteZFromY(float y)
    {
        // Linear map in which y=10000 gives -0.1 and each further 10000 units of y add 0.1. So y=0
        // gives -0.2 and y=20000 gives 0.0, and a larger y always yields a larger z.
        return (y - 10000f) * 0.00001f - 0.1f;
    }

    public static bool CheckRewardLimitEnough(ENUM_GiftType giftType, int amount, int giftID)
    {
        // Both counters start at 0, so a gift type with no case below passes only when amount is 0
        // or negative.
        int nowHaveCount = 0;
        int MaxHaveCount = 0;
        // 取得各類 gift 可以給予獎勵的最大值
        switch (giftType)
        {
            case ENUM_GiftType.ENUM_GiftType_ItemmallPoint:
                {
                    nowHaveCount = Project2App.instance.roleSystem.m_PlayerRoleData.GetItemMallPoint();
                    // Item mall points use a fixed cap of 10,000,000 instead of a role-based
                    // maximum.
                    MaxHaveCount = 10000000;
                }
                break;
            case ENUM_GiftType.ENUM_GiftType_Gold:
                {
                    nowHaveCount = Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
                    MaxHaveCount = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resGoldMax;
                }
                break;
            case ENUM_GiftType.ENUM_GiftType_SP:
                {
                    nowHaveCount = Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp;
                    MaxHaveCount = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resSPMax;
                }
                break;
            case ENUM_GiftType.ENUM_GiftType_Citizen:
                {
                    nowHaveCount = Project2App.instance.roleSystem.GetRoleData().GetCitizenCount();
                    MaxHaveCount = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen);
                }
                break;
            case ENUM_GiftType.ENUM_GiftType_GachaTicket:
            case ENUM_GiftType.ENUM_GiftType_Item:
                {
                    S_ItemMall_Tmp itemData = GameDataDB.ItemMallDB.GetData(giftID);
                    
                    // The cap is the template's MaxHeap. The held count comes from the saved item
                    // keyed by the template GUID, and is 0 when the player holds none.
                    MaxHaveCount = itemData.MaxHeap;
                    S_ItemData itemDataSave = Project2App.instance.roleSystem.GetRoleData().GetItemData_ByItemDBFID(itemData.GetGUID());
                    if (itemDataSave != null)
                    {
                        nowHaveCount = itemDataSave.count;
                    }
                    else
                    {
                        nowHaveCount = 0;
                    }
                }
                break;
            case ENUM_GiftType.ENUM_GiftType_EP_STR:
            case ENUM_GiftType.ENUM_GiftType_EP_AGI:
            case ENUM_GiftType.ENUM_GiftType_EP_INT:
            case ENUM_GiftType.ENUM_GiftType_EP_ETC:
                {
                    // Indexes evolutionPoint by the enum's integer value minus 7, and all four
                    // types share a fixed cap of 100,000.
                    nowHaveCount = Project2App.instance.roleSystem.GetRoleData().baseRoleData.evolutionPoint[(int)giftType - 7];
                    MaxHaveCount = 100000;
                }
                break;
        }

        // A reward passes when the total after adding stays at or below the cap. With 900 gold
        // held and a cap of 1000, an amount of 100 passes and 101 fails.
        if (nowHaveCount + amount > MaxHaveCount)
            return false;
        return true;
    }

    public static ENUM_GiftType CheckMailRewardLimitEnough(S_MailData mailData)
    {
        List<RewardItemData> listRewardItem = new List<RewardItemData>();
        // Returns the first reward type, in list order, that would exceed its cap, or
        // ENUM_GiftType_Null when every reward fits.
        listRewardItem = GetRewardItemList(mailData);
        for (int i = 0; i < listRewardItem.Count; ++i)
        {
            RewardItemData rewardData = listRewardItem[i];
            if (!CheckRewardLimitEnough(rewardData.m_GiftType, rewardData.m_Amount, rewardData.m_GiftID))
                return rewardData.m_GiftType; // 傳回異常的rewardType
        }
        return ENUM_GiftType.ENUM_GiftType_Null; // 傳回正常的rewardType
    }

    // 取得對應某樣板的攻擊DPS值
    // 注意: 當熱點受到攻擊力加成時,其自身之DPS值已未計算到. 
    public static int GetAttackDPS(S_Citizen_Tmp citizenTemplete, int CustomAttack)
    {
        int retDamagePerSec = 0;
        // Looks up the citizen's normal skill. A missing skill logs a warning and yields 0, as
        // does a skill whose Effect_Power is zero.
        S_Skill_Tmp curTmpSkill = GameDataDB.SkillDB.GetData(citizenTemplete.SkillID_N);
        if(curTmpSkill == null)
        {
            Debug.LogWarning("S_Skill_Tmp can't find! CitizenTempleteID: " + citizenTemplete.GUID + ", SkillID_N: " + citizenTemplete.SkillID_N);
            return retDamagePerSec;
        }

        if (curTmpSkill.Effect_Power == 0)
            return retDamagePerSec;

        // 因為最終每秒一般傷害的値需四捨五入, 故暫時取至decimal point
        double retDmgDecimal = CustomAttack * curTmpSkill.Effect_Power * 0.01f * 1000f / curTmpSkill.Touch_AttackDelay;

        // Mathf.RoundToInt sends exact halves to the even neighbour, so 2.5 gives 2 and 3.5 gives
        // 4.
        retDamagePerSec = Mathf.RoundToInt((float)retDmgDecimal);

        return retDamagePerSec;
    }

    /// <summary>
    /// 在Unity editor 時跑的地方
    /// </summary>
    public static void DebugErrorLogForUnityEditor(string message)
    {
    }
    /// <summary>
    /// 檢查目前CorrectionTimer 規則事件是否存在
    /// </summary>
    /// <returns>檢查事件是否存在</returns>
    public static bool CheckIfEventAvailable()
    {
        // An event slot counts as active when its tmpID is zero or more; negative IDs mark empty
        // slots. An empty tmpID array returns false.
        S_EventData currEventData = Project2App.instance.roleSystem.GetRoleData().eventData;
        bool isAnyEventExist = false;
        for (int k = 0; k < currEventData.tmpID.Length; k++)
        {
            if (currEventData.tmpID[k] < 0)
                continue;
            isAnyEventExist = true;
            break;

        }
        return isAnyEventExist;
    }
    /// <summary>
    /// 檢查目前是否存在最後結束的事件,並取得最後結束的事件時間
    /// </summary>
    /// <param name="remainTime">取得最後結束時間的字串</param>
    /// <returns>檢查是否存在事件中, true事件存在, false不存在</returns>
    public static bool GetShortestEventRemainTime(ref string remainTime)
    {
        // remainTime is written only when at least one slot is active; otherwise the caller's
        // string stays unchanged and false is returned.
        S_EventData currEventData = Project2App.instance.roleSystem.GetRoleData().eventData;
        DateTime earliestEndTime = DateTimeAddCorrectionTime(DateTime.UtcNow);
        earliestEndTime.AddYears(1);
        bool isAnyEventExist = false;
        for (int k = 0; k < currEventData.tmpID.Length; k++)
        {
            if (currEventData.tmpID[k] < 0)
                continue;

            // Starting from the corrected current time, the loop keeps the latest endTime among
            // active slots that lies after it. Slots that end earlier leave the kept value
            // unchanged.
            if (currEventData.endTime[k] > earliestEndTime)
                earliestEndTime = currEventData.endTime[k];
            isAnyEventExist = true;
        }
        if (isAnyEventExist == true)
        {
            DateTime dateT = DateTime.UtcNow;
            TimeSpan leftTime = earliestEndTime - (dateT + Project2App.instance.CorrectionTime);
            TimeSpan nonePoint = new TimeSpan();
            // A negative result is clamped to zero, and TimeSpanToString returns an empty string
            // for zero, so an ended event yields "" rather than "0S".
            if (leftTime <= nonePoint)
                leftTime = nonePoint;
            remainTime = string.Format("{0}", TimeSpanToString(leftTime));
        }
        return isAnyEventExist;
    }
    /// <summary>
    /// 時間結算校正時間差
    /// </summary>
    /// <param name="time">原始時間</param>
    /// <returns>修正值</returns>
    public static DateTime DateTimeAddCorrectionTime(DateTime time)
    {
        // Shared form of the server clock offset. CacluLeftTime, ElapsedTime and RemainTime add
        // the same CorrectionTime inline.
        return time.Add(Project2App.instance.CorrectionTime);
    }

    /// 用Facebook的OpenID成可比較的OpenID => 去除前兩個字
    /// 由於Server回來的OpenID有發生過錯誤, 在前方多加了一個字串, 為了避免FB的ID比不到, 需要做前後比較時去除前兩個字
    public static string GetRealOpenID(string openID)
    {
        string retOpen = string.Empty;
        // A null or empty input returns string.Empty; otherwise the first two characters are
        // dropped. A one-character string makes String.Remove throw ArgumentOutOfRangeException.
        if (string.IsNullOrEmpty(openID))
        {
            return retOpen;
        }
        retOpen = openID.Remove(0, 2);

        return retOpen;
    }

    /// <summary>
    /// 把生產能力轉化成百分比字串 (帶+)
    /// </summary>
    /// <param name="value">數值</param>
    /// <returns>轉換後的字串</returns>
    public static string ConvertProduceAbility(int value)
    {
        // Prefixes the output of ConvertProduceAbilityWithPlusSign with "+", so 125 gives
        // "+12.5%".
        string ret = ConvertProduceAbilityWithPlusSign(value);
        ret = string.Format("+{0}", ret);
        return ret;
    }

    /// <summary>
    /// 把生產能力轉化成百分比字串 (不帶+)
    /// </summary>
    /// <param name="value">數值</param>
    /// <returns>轉換後的字串</returns>
    public static string ConvertProduceAbilityWithPlusSign(int value)
    {
        string ret = string.Empty;
        // The integer is in tenths of a percent, so 125 gives "12.5%" and 5 gives "0.5%". The N1
        // format follows the current culture, so 12345 gives "1,234.5%" under an English culture
        // and may use other separators elsewhere.
        float realValue = (float)value / 10.0f;
        ret = string.Format("{0:N1}%", realValue);
        return ret;
    }

    /// <summary>
    /// itemMall 商品購買數量
    /// </summary>
    /// <param name="tmpGUID"></param>
    public static void AddItemMallBuyCount(int tmpGUID)
    {
        // A missing template is passed only to DebugErrorLogForUnityEditor, and the method returns
        // without recording anything.
        S_ItemMall_Tmp itemMallTmp = GameDataDB.ItemMallDB.GetData(tmpGUID);
        if (itemMallTmp == null)
        {
            DebugErrorLogForUnityEditor("AddItemMallBuyCount 找不到樣板, GUID:" + tmpGUID.ToString());
            return;
        }
        // 無限數量
        if (itemMallTmp.MaxBuyCount == -1)
            return;

        // 計算次數
        S_ItemMallBuyHistory buyCountInfo = Project2App.instance.roleSystem.GetRoleData().itemMallBuyHistory.Find(x => x.itemDBFID.Equals(itemMallTmp.GetGUID()));
        // Purchase history holds one entry per item mall GUID, found by linear search. The first
        // purchase creates the entry with count 1 and later purchases increment it; templates with
        // MaxBuyCount -1 are never recorded.
        if (buyCountInfo == null)
        {
            buyCountInfo = new S_ItemMallBuyHistory();
            buyCountInfo.itemDBFID = itemMallTmp.GetGUID();
            buyCountInfo.count = 1;
            Project2App.instance.roleSystem.GetRoleData().itemMallBuyHistory.Add(buyCountInfo);
        }
        else
        {
            ++buyCountInfo.count;
        }
    }
    /// <summary>
    /// 取得該itemMall 商品是否可再度購買
    /// </summary>
    /// <param name="itemMallTmp"></param>
    /// <returns></returns>
    public static bool IfItemMallBuyCountAvailable(S_ItemMall_Tmp itemMallTmp)
    {
        // Any MaxBuyCount of zero or below counts as unlimited. With a limit of 3, recorded counts
        // 0 to 2 allow another purchase and 3 blocks it.
        if (itemMallTmp.MaxBuyCount <= 0)
            return true;

        // 計算次數
        List<S_ItemMallBuyHistory> buyRecord = Project2App.instance.roleSystem.GetRoleData().itemMallBuyHistory;
        S_ItemMallBuyHistory buyCountInfo = buyRecord.Find(x => x.itemDBFID.Equals(itemMallTmp.GetGUID()));
        if (buyCountInfo == null)
        {
            return true;
        }
        if (buyCountInfo.count < itemMallTmp.MaxBuyCount)
            return true;

        return false;
    }

    public static int GetItemMallBuyCount(S_ItemMall_Tmp itemMallTmp)
    {
        // 計算次數
        List<S_ItemMallBuyHistory> buyRecord = Project2App.instance.roleSystem.GetRoleData().itemMallBuyHistory;
        // Returns the recorded count, or 0 when this GUID has never been bought.
        S_ItemMallBuyHistory buyCountInfo = buyRecord.Find(x => x.itemDBFID.Equals(itemMallTmp.GetGUID()));
        if (buyCountInfo == null)
            return 0;

        return buyCountInfo.count;
    }
    /// <summary>
    /// 算第n項的費波那契數
    /// </summary>
    /// <param name="first">初始值</param>
    /// <param name="second">第二個值</param>
    /// <param name="n">第n項</param>
    /// <returns></returns>
    public static int GetFibonacciNumber(int first, int second, int n)
    {
        int ret = 0;
        // Returns the n-th term counting from 1, with first and second as terms 1 and 2; an n of
        // zero or less returns 0. Trace with first=1, second=1, n=5: the terms are 1, 1, 2, 3, 5,
        // so 5 is returned.
        for (int i = 0; i < n; ++i)
        {
            // 0 first
            if (i == 0)
            {
                ret = first;
            }
            // 1 second
            else if (i == 1)
            {
                ret = second;
            }
            // 2 = 0 + 1 計算
            else
            {
                ret = first + second;
                first = second;
                second = ret;

            }
        }
        return ret;
    }

    /// <summary>
    /// 是否要秀出公告網址
    /// </summary>
    /// <param name="adTmp"></param>
    /// <returns></returns>
    public static bool CheckIfAdAvaliable(S_AD_Tmp adTmp)
    {
        // "-1" in BeginTime or EndTime means that bound is not set. An ad shows only after its
        // begin time, strictly before its end time, and while the system data still allows it for
        // this GUID; any failed check hides it.
        if (adTmp.BeginTime != "-1")
        {
            DateTime beginTime = adTmp.GetBeginTime();
            // 公告開始時間還初
            if (RemainTime(beginTime).TotalSeconds > 0)
                return false;
        }

        if (adTmp.EndTime != "-1")
        {
            DateTime endTime = adTmp.GetEndTime();
            // 公告已經過期
            if (RemainTime(endTime).TotalSeconds <= 0)
                return false;
        }

        // 檢查該公告是否已經處理過
        if (Project2App.instance.m_GameDataManager.m_GameSystemData.CheckIfAdShow(adTmp.GetGUID()) == false)
        {
            return false;
        }
        
        return true;
    }
    /// <summary>
    /// 取得區間內要撈出的網址
    /// </summary>
    /// <returns></returns>
    public static List<S_AD_Tmp> GetAdDataToShow()
    {
        List<S_AD_Tmp> adToShow = new List<S_AD_Tmp>();
        // ResetByOrder rewinds the table's ordered cursor and each GetDataByOrder call advances
        // it, so the reset must come first. No other ordered walk of AdDB may run inside this
        // loop.
        GameDataDB.AdDB.ResetByOrder();
        for (int i = 0; i < GameDataDB.AdDB.GetDataSize(); ++i)
        {
            S_AD_Tmp adTmp = GameDataDB.AdDB.GetDataByOrder();
            if (CheckIfAdAvaliable(adTmp))
            {
                adToShow.Add(adTmp);
            }
        }
        return adToShow;
    }
    /// <summary>
    /// 是否有網址要秀出
    /// </summary>
    public static bool CheckIfShowAd()
    {
        // Same ordered walk as GetAdDataToShow, but it stops at the first showable ad.
        GameDataDB.AdDB.ResetByOrder();
        for (int i = 0; i < GameDataDB.AdDB.GetDataSize(); ++i)
        {
            S_AD_Tmp adTmp = GameDataDB.AdDB.GetDataByOrder();
            if (CheckIfAdAvaliable(adTmp))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 取得下次公告結束時間
    /// </summary>
    /// <returns></returns>
    public static TimeSpan GetNextAdFinishRemainTime()
    {
        // Only showable ads that have an end time count. The initial 999 days 10:10:10 is returned
        // when none has one, so callers get that large span rather than zero.
        List<S_AD_Tmp> adToShow = GetAdDataToShow();
        ; TimeSpan retTimer = new TimeSpan(999, 10, 10, 10);
        for (int i = 0; i < adToShow.Count; ++i)
        {
            S_AD_Tmp adTmp = adToShow[i];
            if (adTmp.EndTime != "-1")
            {
                DateTime endTime = adTmp.GetEndTime();
                TimeSpan remainTime = RemainTime(endTime);
                if (remainTime < retTimer)
                    retTimer = remainTime;
            }
        }
        return retTimer;
    }
    /// <summary>
    /// 檢查是否已經過檢查時間
    /// </summary>
    /// <returns></returns>
    public static bool CheckIfShowAdTimeExpired()
    {
        // Compares the raw device UTC time, without CorrectionTime, against the stored
        // NextAdShowTime. Returns true once now reaches or passes it.
        DateTime dateNow = DateTime.UtcNow;

        DateTime NextAdShowTime = Project2App.instance.m_GameDataManager.m_GameSystemData.NextAdShowTime;
        if (dateNow < NextAdShowTime)
            return false;
        return true;
    }
    /// <summary>
    /// 取得信件的獎勵列表
    /// </summary>
    /// <param name="mailData"></param>
    /// <returns></returns>
    public static List<RewardItemData> GetRewardItemList(S_MailData mailData)
    {
        // Builds the list in one of two layouts. Normal mail lists the gift box named by giftBoxID
        // (skipped when it is -1), followed by an optional currency entry. Reparation IAP mail
        // treats giftBoxID as an item mall ID: it adds that product's Count as item mall points,
        // then the gift box named by its RelationGUID. Missing templates are skipped, so the list
        // can be empty but is never null.
        List<RewardItemData> rewardList = new List<RewardItemData>();

        S_GiftBox_Tmp giftBoxTemplete = null;
        RewardItemData rewardData = null;
        // 如果信件裡面記錄的是邦樣板資訊 取出樣板資訊之後級解開
        if (mailData.mailType != ENUM_MailType.ENUM_MailType_Sys_ReparationIAP)
        {
            if (mailData.giftBoxID != -1)
            {
                giftBoxTemplete = GameDataDB.GiftBoxDB.GetData(mailData.giftBoxID);
                if (giftBoxTemplete == null)
                {
                    DebugErrorLogForUnityEditor("無法取得禮包樣版");
                }
                else
                {
                    for (int i = 0; i < giftBoxTemplete.Gifts.Count; ++i)
                    {
                        S_GiftData giftData = giftBoxTemplete.Gifts[i];
                        rewardData = new RewardItemData();
                        rewardData.m_GiftType = giftData.Type;
                        rewardData.m_GiftID = giftData.ID;
                        rewardData.m_Amount = giftData.Count;
                        rewardList.Add(rewardData);
                    }
                }
            }

            // Priceless means the mail carries no currency. Gold, SP and item mall points become a
            // reward with GiftID -1, and any other currency is left out rather than added as
            // ENUM_GiftType_Null.
            if (mailData.moneyType != ENUM_MoneyType.ENUM_MoneyType_Priceless)
            {
                rewardData = new RewardItemData();
                switch (mailData.moneyType)
                {
                    case ENUM_MoneyType.ENUM_MoneyType_Gold:
                        rewardData.m_GiftType = ENUM_GiftType.ENUM_GiftType_Gold;
                        break;
                    case ENUM_MoneyType.ENUM_MoneyType_SP:
                        rewardData.m_GiftType = ENUM_GiftType.ENUM_GiftType_SP;
                        break;
                    case ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint:
                        rewardData.m_GiftType = ENUM_GiftType.ENUM_GiftType_ItemmallPoint;
                        break;
                    default:
                        rewardData.m_GiftType = ENUM_GiftType.ENUM_GiftType_Null;
                        DebugErrorLogForUnityEditor("貨幣類型錯誤");
                        break;
                }
                rewardData.m_GiftID = -1;
                rewardData.m_Amount = mailData.moneyCount;
                if (rewardData.m_GiftType != ENUM_GiftType.ENUM_GiftType_Null)
                    rewardList.Add(rewardData);
            }
        }
        else
        {
            S_ItemMall_Tmp itemMall = GameDataDB.ItemMallDB.GetData(mailData.giftBoxID);
            if (itemMall == null)
            {
                DebugErrorLogForUnityEditor("取不到 item mall 樣板");
            }
            else
            {
                rewardData = new RewardItemData();
                rewardData.m_GiftType = ENUM_GiftType.ENUM_GiftType_ItemmallPoint;
                rewardData.m_GiftID = -1;
                rewardData.m_Amount = itemMall.Count;
                rewardList.Add(rewardData);

                giftBoxTemplete = GameDataDB.GiftBoxDB.GetData(itemMall.RelationGUID);
                if (giftBoxTemplete == null)
                {
                    DebugErrorLogForUnityEditor("無法取得禮包樣版");
                }
                else
                {
                    for (int i = 0; i < giftBoxTemplete.Gifts.Count; ++i)
                    {
                        S_GiftData giftData = giftBoxTemplete.Gifts[i];
                        rewardData = new RewardItemData();
                        rewardData.m_GiftType = giftData.Type;
                        rewardData.m_GiftID = giftData.ID;
                        rewardData.m_Amount = giftData.Count;
                        rewardList.Add(rewardData);
                    }
                }
            }
        }

        return rewardList;
    }

    /// <summary>
    /// Snapshot of the barrack's assigned citizen count. -1 means no snapshot has been taken yet,
    /// which makes CheckAndShowCitizenCountChangedMsg treat the count as changed.
    /// </summary>
    public static int m_LastBarrackCitizenCount = -1;
    public static void InitAssignedCitizenCount()
    {
        m_LastBarrackCitizenCount = GetAssignedCitizenCount();
    }
    public static int GetAssignedCitizenCount()
    {
        // Counts barrack slots that hold a citizen GUID of zero or more; negative entries are
        // empty slots.
        int[] citizenGUID = Project2App.instance.roleSystem.GetRoleData().barrackData.citizenGUID;
        int count = 0;
        for (int i = 0; i < citizenGUID.Length; ++i)
        {
            if (citizenGUID[i] >= 0)
                ++count;
        }
        return count;
    }
    public static void CheckAndShowCitizenCountChangedMsg()
    {
        // Shows the prompt whenever the live count differs from the snapshot. OK opens the barrack
        // without refreshing the snapshot. Cancel refreshes it, so the prompt stays quiet until
        // the count changes again.
        if (m_LastBarrackCitizenCount != GetAssignedCitizenCount())
        {
            Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(3217));
            Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(3218));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OpenBarrack);
            Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(CancelOpenBarrack);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
        }
    }
    public static void OpenBarrack(tk2dUIItem uiItem)
    {
        Singleton<GUIBarrack>.instance.OpenEXWithRoleData(null);
    }
    public static void CancelOpenBarrack(tk2dUIItem uiItem)
    {
        InitAssignedCitizenCount();
    }
    public static bool CheckIfCanBuyMaxCitizen()
    {
        int lv = GUIBuildNew.GetCanBuySpaceExpandLv(ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen);
        bool canBuyMaxCitizen = false;

        // Scans item mall IDs 1100 to 1109 and derives each entry's level from its last two digits
        // plus one, so 1103 is level 4. Returns true when any shown citizen-expansion entry
        // reaches the level from GetCanBuySpaceExpandLv.
        for (int i = 1100; i <= 1109; i++)
        {
            S_ItemMall_Tmp tmp = GameDataDB.ItemMallDB.GetData(i);
            if (tmp == null) continue;
            if (tmp.Show == 0) continue;
            if (tmp.ServiceType != ENUM_ItemMallServiceType.ENUM_IMService_AddMax_Citizen) continue;
            int _lv = tmp.GUID % 100 + 1;
            if (_lv >= lv)
            {
                canBuyMaxCitizen = true;
                break;
            }
        }
        return canBuyMaxCitizen;
    }

    /// <summary>
    /// 檢查並清除FB朋友列表不存在的好友
    /// </summary>
    public static void CheckFriendList()
    {
        List<string> BackFriendIDs;
        List<string> NoExistFB = new List<string>();
        List<int> NoExistGame = new List<int>();

        Dictionary<int, S_FriendData> friendData = Project2App.instance.roleSystem.GetRoleData().friendData;

        // A null Facebook list is treated as empty, which leaves nothing to add.
        BackFriendIDs = Project2App.instance.FacebookSys.GetAllFriendID();
        if (BackFriendIDs == null)
            BackFriendIDs = new List<string>();

        bool isExist = false;
        string nowID = string.Empty;
        for (int i = 0; i < BackFriendIDs.Count; i++)
        {
            nowID = BackFriendIDs[i];
            isExist = false;
            foreach (KeyValuePair<int, S_FriendData> data in friendData)
            {
                // Game friend openIDs are compared by the part after the first underscore. An
                // openID without '_' makes the [1] index throw.
                string userID = data.Value.openID.Split('_')[1];
                if (string.Equals(nowID, userID))
                {
                    isExist = true;
                    break;
                }
            }
            if (isExist == false)
            {
                NoExistFB.Add(nowID);
            }
        }

        // Friends are capped at 100. When adding every missing Facebook friend would pass that,
        // need is the number of free slots and Re is the overflow. Up to Re game friends who are
        // no longer on the Facebook list are then marked for deletion.
        if ((friendData.Count + NoExistFB.Count) > 100)
        {
            int need = 100 - friendData.Count;
            int Re = friendData.Count + NoExistFB.Count - 100;
            int delCount = 0;
            foreach (KeyValuePair<int, S_FriendData> data in friendData)
            {
                nowID = data.Value.openID.Split('_')[1];
                isExist = false;
                for (int i = 0; i < BackFriendIDs.Count; i++)
                {
                    if (string.Equals(nowID, BackFriendIDs[i]))
                    {
                        isExist = true;
                        break;
                    }
                }
                if (isExist == false)
                {
                    delCount++;
                    NoExistGame.Add(data.Key);
                }
                if (delCount == Re)
                    break;
            }

            // Trims the add list from the front so that adds never exceed deletions plus free
            // slots. Example: with 95 game friends and 12 to add, need is 5 and Re is 7; with 3
            // stale game friends, 12 > 3+5, so 4 are dropped, 8 are added, and 95-3+8 = 100.
            if (NoExistFB.Count > NoExistGame.Count + need)
            {
                int removeNum = NoExistFB.Count - NoExistGame.Count - need;
                NoExistFB.RemoveRange(0, removeNum);
            }
            while (NoExistGame.Count > 0)
            {
                // Deletes each stale friend by its dictionary key.
                JsonSlot_Friend.DelFriend(NoExistGame[0]);
                NoExistGame.RemoveAt(0);
            }
        }

        // Sends add requests in batches of at most 10 IDs, so 23 pending IDs go out as 10, 10 and
        // 3.
        while (NoExistFB.Count > 0)
        {
            string[] sendDataT = null;
            if (NoExistFB.Count > 10)
            {
                List<string> temp = new List<string>();
                do
                {
                    temp.Add(NoExistFB[0]);
                    NoExistFB.RemoveAt(0);
                } while (temp.Count < 10);
                sendDataT = temp.ToArray();
            }
            else
            {
                sendDataT = NoExistFB.ToArray();
                NoExistFB.Clear();
            }
            JsonSlot_Friend.AddFriend(sendDataT);
        }
    }

    public static void InviteFbFriend(bool inviteFriendByDailyMission = false)
    {
        m_InviteFriendByDailyMission = inviteFriendByDailyMission;
        // A BindedOpenID of 0 leads to a dialog whose OK starts binding first; otherwise the OK
        // button sends the invite directly.
        if((int)Project2App.instance.m_GameDataManager.m_GameSystemData.BindedOpenID == 0)
        {
            Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(1832));
            Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(1833));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnInviteAfterBindButtonClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
        }
        else
        {
            Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(1834));
            Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(1835));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnInviteOKButtonClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
        }        
    }
    public static void OnInviteAfterBindButtonClick(tk2dUIItem clickedUIItem)
    {
        // Sets the flag before handing the click to the options screen's Facebook button handler.
        m_InviteAfterBindFlag = true;
        Singleton<GUIOption>.instance.OnFbButtonClick(clickedUIItem);
    }
    public static void OnInviteOKButtonClick(tk2dUIItem clickedUIItem)
    {
        // The daily-mission update runs right after the request is issued, without waiting for
        // OnFBInviteDone. The mission list is refreshed only when that window exists and is
        // active.
        Project2App.instance.FacebookSys.FBAppRequest(OnFBInviteDone);
        if (m_InviteFriendByDailyMission)
        {
            Project2App.instance.roleSystem.ChkUpdate(ENUM_QuestFinishType.ENUM_QFType_InviteFriend, 0, 0);
            m_InviteFriendByDailyMission = false;

            // 更新任務即時UI
            if (Singleton<GUIMissionListMenu>.m_IsAwake)
            {
                if (Singleton<GUIMissionListMenu>.instance.gameObject.activeInHierarchy)
                {
                    Singleton<GUIMissionListMenu>.instance.InitDailyMissionList(false);
                }
            }
        }
    }
    public static void OnFBInviteDone(FBResult result)
    {
        // A non-null Error only logs a warning; no quest progress or analytics event follows.
        if (result.Error != null)
        {
            Debug.LogWarning("邀請失敗! Facebook錯誤代碼: " + result.Error);
        }
        else
        {
            // The response text is parsed with LitJson into FBResult_AppRequest.
            FBResult_AppRequest jsonObj = JsonMapper.ToObject<FBResult_AppRequest>(result.Text);
            Debug.LogWarning("FBResult_AppRequest:" + result.Text);

            // Quest progress, the played-friends request and the analytics event fire only when
            // the response lists at least one recipient in to.
            if (jsonObj.to != null && jsonObj.to.Length > 0)
            {
                Project2App.instance.roleSystem.ChkUpdate(ENUM_QuestFinishType.ENUM_QFType_InviteFriend, 0, 0);
                Project2App.instance.FacebookSys.RequestPlayedFriendsCount();

                Dictionary<string, object> eventData = new Dictionary<string, object>();
                // The analytics event records the size of the friend dictionary at this moment
                // under "FriendCount".
                eventData.Add("FriendCount", Project2App.instance.roleSystem.GetRoleData().friendData.Count);
                Project2App.instance.m_TalkingDataManager.OnEvent("SendInvitation", eventData);
            }
        }
    }

    /// <summary>
    /// 檢查新的扭蛋itemmall活動
    /// </summary>
    public static void CheckNewGachaItemmallActivity()
    {
        // Compares the currently open gacha entries with the saved list. GUIDs that are newly
        // present are marked new, and GUIDs no longer present lose their new mark. The current
        // list then replaces the saved one and the data is saved.
        List<int> nowGachaItemmallGUID = CollectGachaItemmallGUID();
        List<int> lastGachaItemmallGUID = Project2App.instance.m_GameDataManager.m_GameSystemData.GetGachaItemmallGUID();
        bool gotNewActivity = false;
        for (int i = 0; i < nowGachaItemmallGUID.Count; ++i)
        {
            int nowOpenGUID = nowGachaItemmallGUID[i];
            if (lastGachaItemmallGUID.FindIndex(x => x.Equals(nowOpenGUID)) == -1)
            {
                gotNewActivity = true;
                Project2App.instance.m_GameDataManager.m_GameSystemData.SetNewGachaGUID(nowOpenGUID);
            }
        }

        for (int i = 0; i < lastGachaItemmallGUID.Count; ++i)
        {
            int lastOpenGUID = lastGachaItemmallGUID[i];
            if (nowGachaItemmallGUID.FindIndex(x => x.Equals(lastOpenGUID)) == -1)
            {
                Project2App.instance.m_GameDataManager.m_GameSystemData.RemoveNewGachaGUID(lastOpenGUID);
            }
        }

        Project2App.instance.m_GameDataManager.m_GameSystemData.SetGachaItemmallGUID(nowGachaItemmallGUID);
        Project2App.instance.m_GameDataManager.SaveData();
    }

    /// <summary>
    /// 收集GUID 在 100 ~ 999,  且 5 or 6 號
    /// </summary>
    /// <returns></returns>
    private static List<int> CollectGachaItemmallGUID()
    {
        List<int> ret = new List<int>();

        // Reads the count, then walks ItemMallDB with its ordered cursor, so no other ordered walk
        // of that table may run inside this loop.
        int dataCount = GameDataDB.ItemMallDB.GetDataSize();
        GameDataDB.ItemMallDB.ResetByOrder();
        for (int i = 0; i < dataCount; ++i )
        {
            S_ItemMall_Tmp tmp = GameDataDB.ItemMallDB.GetDataByOrder();
            // Keeps only entries with a GUID from 100 to 999, a service type value of 5 or 6, and
            // a price in item mall points.
            if (tmp.GUID < 100 || tmp.GUID > 999)
                continue;

            if ((int)tmp.ServiceType < 5 ||
                (int)tmp.ServiceType > 6)
                continue;

            if (tmp.MoneyType != ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint)
                continue;

            // The time window applies only when both bounds are set. It compares raw UtcNow ticks,
            // without CorrectionTime, and both bounds are inclusive.
            if (tmp.BeginTime != "-1" && tmp.EndTime != "-1")
            {
                DateTime beginTime = tmp.GetBeginTime();
                DateTime endTime = tmp.GetEndTime();
                if (DateTime.UtcNow.Ticks < beginTime.Ticks || DateTime.UtcNow.Ticks > endTime.Ticks)
                    continue;
            }

            // Until user guide 10 has been played, only Gacha_IM entries pass this filter.
            if(!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(10) && tmp.ServiceType != ENUM_ItemMallServiceType.ENUM_IMService_Gacha_IM)
            {
                continue;
            }

            ret.Add(tmp.GetGUID());
        }

        return ret;
    }
    public static void UpdateGachaLvItemmallSavedata(int nowLv)
    {
        // Acts only when the level changes: it stores the new level, raises the new-gacha flag and
        // saves. Repeated calls with the same level do nothing.
        if (Project2App.instance.m_GameDataManager.m_GameSystemData.GetGachaLvItemmall() != nowLv)
        {
            Project2App.instance.m_GameDataManager.m_GameSystemData.SetGachaLvItemmall(nowLv);
            Project2App.instance.m_GameDataManager.m_GameSystemData.SetNewGachaItemmall(true);
            Project2App.instance.m_GameDataManager.SaveData();
        }
    }
    public static bool IfGotNewGachaItemmall()
    {
        // True when at least one gacha GUID is currently marked new.
        if (Project2App.instance.m_GameDataManager.m_GameSystemData.GetNewGachaCount() > 0)
            return true;
        return false;
    }
    public static bool CheckIfIsNewGacha(int GUID)
    {
        List<int> newGachaGUIDs = Project2App.instance.m_GameDataManager.m_GameSystemData.GetNewGachaGUIDs();
        // Linear search of the saved list of new GUIDs.
        if (newGachaGUIDs.FindIndex(x => x.Equals(GUID)) == -1)
            return false;
        return true;
    }

    /// <summary>
    /// 計算挑戰杯的Index, 不計算單子的顯示數值
    /// </summary>
    public static int GetTrophyIndex(int pvpExp)
    {
        // Walks the PvP tiers in table order and returns the index of the first tier whose Score+1
        // exceeds pvpExp, or the tier count when pvpExp passes them all. Example with scores 99,
        // 299 and 599: 150 passes 100 but not 300, so 1 is returned, and 700 returns 3.
        GameDataDB.PvpLvDB.ResetByOrder();
        int trophyLv = 0;
        int trophyCount = GameDataDB.PvpLvDB.GetDataSize();
        for(trophyLv = 0; trophyLv < trophyCount; ++trophyLv)
        {
            S_PvpLv_Tmp tropyTmp = GameDataDB.PvpLvDB.GetDataByOrder();
            int tmpScore = 0;
            // A missing tier row counts as threshold 0, which any non-negative pvpExp passes.
            if (tropyTmp == null)
                tmpScore = 0;
            else
                tmpScore = tropyTmp.Score + 1;

            if (pvpExp < tmpScore)
                break;
        }
        return trophyLv;
    }


    /// <summary>
    /// 取得已裝置該陷阱的個數
    /// </summary>
    /// <param name="tmpGUID"></param>
    /// <returns></returns>
    public static int GetSetupedTrapCount(int tmpGUID)
    {
        int setupedTrapCount = 0;
        Dictionary<int, S_TrapData> allTrap = Project2App.instance.roleSystem.GetRoleData().trapData;
        foreach (KeyValuePair<int, S_TrapData> k in allTrap)
        {
            if (k.Value.tmpID != tmpGUID)
                continue;
            // A roadGUID of -1 means the trap exists but is not placed, so it is not counted.
            if (k.Value.roadGUID == -1)
                continue;

            setupedTrapCount++;
        }
        return setupedTrapCount;
    }

    /// <summary>
    /// 陷阱可設置的個數
    /// </summary>
    /// <param name="tmpGUID"></param>
    /// <returns></returns>
    public static int GetTrapTotalEnableCount(int tmpGUID)
    {
        int trapTotalEnableCount = 0;
        S_Trap_Tmp sTrap = GameDataDB.TrapDB.GetData(tmpGUID);
        // Counts EnableLv entries up to the first negative one; entries after a negative value are
        // ignored.
        for (int i = 0; i < sTrap.EnableLv.Count; ++i)
        {
            int enableLv = sTrap.EnableLv[i];
            if (enableLv < 0)
                break;
            trapTotalEnableCount++;
        }
        return trapTotalEnableCount;
    }

    /// <summary>
    /// 產生陷阱GUID
    /// </summary>
    /// <returns></returns>
    public static int GenerateTrapGUID()
    {
        List<int> listGUID = new List<int>();
        foreach (KeyValuePair<int, S_TrapData> k in Project2App.instance.roleSystem.GetRoleData().trapData)
        {
            listGUID.Add(k.Value.guid);
        }

        listGUID.Sort();

        // Returns the smallest non-negative GUID not yet in use by walking the sorted list.
        // Example: GUIDs 0, 1, 3 give 2; 0, 1, 2 give 3; an empty list gives 0.
        int GUID = 0;
        foreach (int item in listGUID)
        {
            if (GUID < item)
                break;
            GUID++;
        }

        return GUID;
    }

    /// <summary>
    /// 轉換陷阱資料庫成為一般物件資料庫
    /// </summary>
    public static void ConvertTrapDBToUnitDB()
    {
        // Must run after TrapDB is loaded, so that traps can be looked up through UnitDB like
        // other placeable units.
        GameDataDB.TrapDB.ResetByOrder();
        for (int i = 0, iMax = GameDataDB.TrapDB.GetDataSize(); i < iMax; ++i)
        {
            S_Trap_Tmp trap = GameDataDB.TrapDB.GetDataByOrder();
            S_Unit_Tmp unit = new S_Unit_Tmp();
            unit.GUID = trap.GetGUID();
            unit.Name_EN = trap.Name_EN;
            unit.Name_CH = trap.Name_CH;
            unit.Note_EN = trap.Note_EN;
            unit.Note_CH = trap.Note_CH;
            unit.TipGUID = trap.TipGUID;
            unit.Type = ENUM_UnitType.ENUM_UnitType_Trap;
            unit.Order = trap.Order;
            // The first EnableLv entry becomes the unit's unlock level.
            unit.EnableLv = trap.EnableLv[0];
            unit.Level = trap.Level;

            int count = 0;
            int j = 0;
            // Builds MaxCount for levels 1 to 20 as a running count of the EnableLv entries
            // reached, reading EnableLv as ascending 1-based levels. Example: EnableLv 1, 3, 5
            // gives 1, 1, 2, 2, 3 and then 3 for every higher level.
            for (int lv = 0; lv < 20; ++lv)
            {
                if (j < trap.EnableLv.Count && trap.EnableLv[j] - 1 == lv)
                {
                    ++count;
                    ++j;
                }
                unit.MaxCount.Add(count);
            }
            // Traps always get a 2 by 2 footprint here.
            unit.SpaceX = 2;
            unit.SpaceY = 2;
            unit.UnitResID = trap.UnitResID;
            GameDataDB.UnitDB.AddData(unit);
            S_Unit_Tmp read = GameDataDB.UnitDB.GetData(unit.GetGUID());
        }
    }

    /// <summary>
    /// 裝飾物已經設置的個數
    /// </summary>
    /// <param name="unitTmp"></param>
    /// <returns></returns>
    public static int GetDecoBuiltCount(S_Unit_Tmp unitTmp)
    {
        if (unitTmp == null)
            return 0;

        int builtCount = 0;
        // Template GUIDs are grouped into blocks of 20 by integer division, so GUID 45 matches
        // buildings with tmpID 40 to 59. A null template returns 0.
        int GUID = unitTmp.GUID / 20;
        int checkGUID;
        foreach (KeyValuePair<int, S_BuildingData> k in Project2App.instance.roleSystem.GetRoleData().buildingData)
        {
            checkGUID = k.Value.tmpID / 20;
            if (checkGUID == GUID)
                ++builtCount;
        }
        return builtCount;
    }

    public static bool CheckIfStageCompleted(int stageGUID)
    {
        S_PveLevelData pveData = null;
        Project2App.instance.roleSystem.GetRoleData().pveLevelData.TryGetValue(stageGUID, out pveData);
        if (pveData == null)
            return false;

        // A stage counts as completed once it has a record with a score of 1 or more; no record
        // means not completed.
        if (pveData.score >= 1)
            return true;

        return false;
    }

    public static string RemoveHTMLCode(string originalString, int startIndex)
    {
        string retString = string.Empty;

        // Scans from startIndex for the first position where any listed tag prefix begins, trying
        // the prefixes in list order. A '>' is not required, so any text beginning "<b" or "<i" is
        // treated as a tag.
        char[] cTmp = originalString.ToCharArray();

        List<string> listLabel = new List<string>();

        listLabel.Add("<b");
        listLabel.Add("<i");
        listLabel.Add("<size");
        listLabel.Add("<color=");
        listLabel.Add("<material="); // <material="data/ui_xml/chinese_font 15 Material">   # 內容
        listLabel.Add("<quad material");                                                        // <quad material=0 x=3.0 y="-10" width="16" height="16" />   # 圖片
        listLabel.Add("</");

        bool isFind = false;
        retString = originalString;
        int j = startIndex;
        for (; j < cTmp.Length; ++j)
        {
            string targetString = originalString.Substring(j);
            foreach (string key in listLabel)
            {
                if (targetString.Length < key.Length)
                    continue;
                string cutString = originalString.Substring(j, key.Length);

                if (key == cutString)
                {
                    isFind = true;
                    break;
                }
            }
            if (isFind)
                break;

            if(targetString.Length < Environment.NewLine.Length)
                continue;
        }

        // When a prefix is found, the text through the next '>' is removed and the method recurses
        // on the shortened string from the same index, so later tags are removed too. Example:
        // "a<color=red>b</color>" becomes "ab</color>" and then "ab". Without a closing '>', the
        // string is returned unchanged.
        if (isFind)
        {
            // The closing bracket is found with IndexOf starting from j, so the first '>' after
            // the tag found at j ends the removed span.
            int targetIndex = originalString.IndexOf(">", j);
            if (targetIndex >= 0)
            {
                string removedString = originalString.Remove(j, targetIndex - j + 1);
                string removedCode = originalString.Substring(j, targetIndex - j + 1);
                retString = RemoveHTMLCode(removedString, j);
            }
            else
            {
                DebugErrorLogForUnityEditor("字串可能有誤" + originalString);
            }
        }
        return retString;
    }

    public static string ReplaceSpecialWord(string inputText)
    {
        // In UTF-8, a lead byte of 240 or more starts a four-byte sequence, which encodes a
        // character outside the Basic Multilingual Plane. Each such sequence is overwritten in
        // place by a fixed three-byte character plus a 0 marker. The second pass then drops every
        // 0 byte, including any NUL characters already in the input.
        byte[] byteText = System.Text.Encoding.UTF8.GetBytes(inputText);
        List<byte> result = new List<byte>();
        for (int i = 0; i < byteText.Length; ++i )
        {
            byte target = byteText[i];
            if(target >= 240)
            {
                byteText[i] = 226;
                byteText[i + 1] = 138;
                byteText[i + 2] = 160;
                byteText[i + 3] = 0;
                i += 3;
            }
        }
        for (int i = 0; i < byteText.Length; ++i )
        {
            byte target = byteText[i];
            if (target > 0)
                result.Add(target);
        }
        return System.Text.Encoding.UTF8.GetString(result.ToArray());
    }
}
