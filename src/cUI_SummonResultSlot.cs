/*
 * Shows one summon result: either a citizen card with portrait, star frame, star icon, level and
 * lock state, or a gift box with a star-chip icon and an amount. Init finds the children under
 * fixed paths, hides the lock, debug text and select content, and creates a yoyo rotation tween on
 * the flare content that is paused at once. Each SetData overload records the slot index and then
 * sets the visible widgets through SwitchCitizenUI. The citizen overload restarts the flare tween
 * only for a newly summoned citizen of 4 stars or more. Init must run first.
 */
using UnityEngine;
using Holoville.HOTween;
using TMPro;

public class cUI_SummonResultSlot
{
    //旋轉資料
    public string m_RotateAniName;
    private Quaternion m_FlareOriLocalRotation;

    public tk2dUIItem m_Base;
    public GameObject m_MainContent;
    public tk2dSprite m_frame;
    public tk2dSprite m_IconSprite;
    public tk2dSprite m_StarIcon;
    public tk2dSprite m_LockSprite; // 鎖住狀態

    public TextMeshPro m_LVText;
    public TextMeshPro m_GiftBoxAmountText;         // 禮物數量

    public tk2dTextMesh m_DebugGUIDText;            //GUID 顯示用

    public GameObject m_SelectContent;              //查看靈魂界面用
    public GameObject m_FlareContent;              //紅色flare(靈魂升4星)

    public tk2dSprite m_YellowFlareSprite;          //黃色flare(new靈魂)

    /// <summary>
    /// Stays -1 until a SetData call gets non-null data.
    /// </summary>
    public int m_Index = -1;

    public void Init(GameObject GameObjectParent)
    {
        m_Base = GameObjectParent.GetComponent<tk2dUIItem>();

        //由於有些icon 會巢狀更高一層deepth的東西  用display object來看
        //目前把最下層當作主要的Content(查接child object)
        m_MainContent = GameObjectParent.transform.Find("ButtonGraphic/MainContent").gameObject;

        //////////////////////////////////////////////
        //因為icon的style不一樣，會有地板踏點差異，因此下層會有兩層SpriteRoot
        //上層是偏移用，下層與最底部的GameObject做關連
        m_frame = GameObjectParent.transform.Find("ButtonGraphic/MainContent/Frame").GetComponent<tk2dSprite>();

        //轉蛋卡片
        m_IconSprite = m_MainContent.transform.Find("IconSprite").GetComponent<tk2dSprite>();

        //卡片星星數
        m_StarIcon = GameObjectParent.transform.Find("ButtonGraphic/MainContent/StarSprite").GetComponent<tk2dSprite>();

        m_LVText = GameObjectParent.transform.Find("ButtonGraphic/MainContent/LvText").GetComponent<TextMeshPro>();
        m_GiftBoxAmountText = GameObjectParent.transform.Find("ButtonGraphic/MainContent/GiftBoxAmountText").GetComponent<TextMeshPro>();

        m_LockSprite = m_MainContent.transform.Find("LockSprite").GetComponent<tk2dSprite>();
        m_LockSprite.gameObject.SetActive(false);

        //抓到鈕扣拿出來，DebugGUIDText不受SwitchMode控制
        m_DebugGUIDText = m_MainContent.transform.Find("DebugGUIDText").GetComponent<tk2dTextMesh>();
        m_DebugGUIDText.gameObject.SetActive(false);

        /////////////////////////////////////////
        //宣告內容
        m_SelectContent = GameObjectParent.transform.Find("ButtonGraphic/SelectContent").gameObject;
        m_SelectContent.SetActive(false);

        m_FlareContent = GameObjectParent.transform.Find("ButtonGraphic/FlareContent").gameObject;
        // Read before the tween is built, so the swing is relative to the prefab rotation.
        m_FlareOriLocalRotation = m_FlareContent.transform.localRotation;

        m_YellowFlareSprite = m_FlareContent.transform.Find("YellowFlareSprite").GetComponent<tk2dSprite>();

        //====================================================================================
        //唯一化資料
        m_RotateAniName = string.Format("{0}+{1}", m_Base.name, m_FlareContent.name);

        Quaternion EndRotation = new Quaternion(m_FlareOriLocalRotation.x, m_FlareOriLocalRotation.y, m_FlareOriLocalRotation.z + 180, m_FlareOriLocalRotation.w);

        SpriteHelper.RotateToYoyo(m_FlareContent.transform, EndRotation, 1f, 0, m_RotateAniName);
        // The flare stays still until a citizen SetData qualifies it.
        HOTween.Pause(m_RotateAniName);
    }

    /// <summary>
    /// Returns early, leaving the widgets unchanged, for null data, an unknown template or a
    /// missing portrait collection. m_Index is set before the template lookup, so it changes even
    /// when the template is missing.
    /// </summary>
    public void SetData(S_CitizenData sData, int index)
    {
        if (sData == null)
            return;
        m_Index = index;

        S_Citizen_Tmp Templete = GameDataDB.CitizenDB.GetData(sData.tmpID);

        if (Templete == null)
        {
            return;
        }

        //載入項目圖片
        tk2dSpriteCollectionData PortraitCollection = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("PortraitCollection");

        //無法載入道具圖檔
        if (PortraitCollection == null)
        {
            Mit2DUtility.DebugErrorLogForUnityEditor("Resources tk2dSpriteCollectionData can't find!  CollectionName:PortraitCollection");
            return;
        }

        //使用圖片中名稱來套用圖片
        if (!m_IconSprite.SetSprite(PortraitCollection, Templete.ResID))
        {
            Debug.LogWarning("Resources can't find! CitizenTempleteID: " + Templete.GUID + ", ResID: " + Templete.ResID);
        }

        /////////////////////////////////
        //星數框
        string obtainKey = "Frame1_Star" + Templete.StarLV;
        m_frame.SetSprite(obtainKey);

        //星數
        obtainKey = "Icon_Star" + Templete.StarLV;
        m_StarIcon.SetSprite(obtainKey);

        //顯示等級
        m_LVText.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), sData.normalLV);

        // 靈魂鎖
        m_LockSprite.gameObject.SetActive(sData.optionFlag.StuffLock);

        // The citizen branch of SwitchCitizenUI leaves the lock sprite alone, so the lock state
        // set just above stays.
        SwitchCitizenUI(true);
        m_DebugGUIDText.text = string.Empty;

        // The flare is hidden and paused first, so a reused slot animates only when this citizen
        // qualifies.
        m_YellowFlareSprite.gameObject.SetActive(false);
        // 暫停循環消光特效
        HOTween.Pause(m_RotateAniName);

        // 檢查此靈魂是否為新上的靈魂，4星以上循環特效
        if (Project2App.instance.m_GameDataManager.m_GameSystemData.IsInNewSummonCitizen(sData.guid) &&
            Templete.StarLV >= 4)
        {
            m_YellowFlareSprite.gameObject.SetActive(true);
            // 重啟+循環
            HOTween.Restart(m_RotateAniName);
        }
    }

    /// <summary>
    /// 設置禮物箱
    /// </summary>
    public void SetData(S_GiftBox_Tmp giftBoxTmp, int index)
    {
        if (giftBoxTmp == null)
            return;

        m_Index = index;

        //載入項目圖片
        tk2dSpriteCollectionData commonCollection = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("CommonUIIconCollection");

        if (commonCollection == null)
        {
            Mit2DUtility.DebugErrorLogForUnityEditor("Resources tk2dSpriteCollectionData can't find!  CollectionName:CommonUIIconCollection");
            return;
        }

        /////////////////////////////////
        // 目前禮物盒只有一個
        S_GiftData giftData = giftBoxTmp.Gifts[0];

        //先暫時寫死，目前禮物盒只有靈魂碎片，未來可以另外弄個表查找
        //特別是多個禮物盒的時候
        int obtainId = (int)giftData.Type - 7;
        m_IconSprite.SetSprite(commonCollection, string.Format("Icon_StarChip{0}", obtainId));

        // 禮物數量
        m_GiftBoxAmountText.text = string.Format("X{0}", giftData.Count);

        m_DebugGUIDText.text = string.Empty;

        m_YellowFlareSprite.gameObject.SetActive(false);

        /////////////////////////////////
        //星數框
        //先固定為鐵灰色
        string templateID = "Frame1_Star1";
        // Every gift box uses the one-star frame.
        m_frame.SetSprite(templateID);

        //轉換介面
        SwitchCitizenUI(false);
    }

    /// <summary>
    /// Toggles the star, level and amount widgets. Only the gift branch touches the lock sprite,
    /// forcing it off; the citizen branch keeps the lock state the caller set.
    /// </summary>
    private void SwitchCitizenUI(bool isCitizen)
    {
        if (isCitizen)
        {
            m_StarIcon.gameObject.SetActive(true);
            m_LVText.gameObject.SetActive(true);
            m_GiftBoxAmountText.gameObject.SetActive(false);
        }
        else
        {
            m_LockSprite.gameObject.SetActive(false);
            m_StarIcon.gameObject.SetActive(false);
            m_LVText.gameObject.SetActive(false);
            m_GiftBoxAmountText.gameObject.SetActive(true);
        }
    }

    //空格
    public void SetEmpty()
    {
        m_YellowFlareSprite.gameObject.SetActive(false);
    }
}
