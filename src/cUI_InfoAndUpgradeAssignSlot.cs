/*
 * Wraps a citizen slot in an info-and-upgrade view without being a component itself. Init must run
 * first: it finds the child objects by fixed paths under ButtonGraphic and fills placeholder text.
 * After that, each call picks one display state. SetData shows a citizen from the player's citizen
 * dictionary, SetFrameData shows the upgrade group with either the original or the plus sprite,
 * and SetEmpty shows the empty background. Each of these first sets the other content groups, so
 * the last call decides what is visible.
 */
using UnityEngine;

/// <summary> InfoAssign 物件 </summary>
public class cUI_InfoAndUpgradeAssignSlot
{
    /// <summary> 物件按鈕 </summary>
    public tk2dUIItem m_Base = null;
    /// <summary> 背景 </summary>
    public tk2dSprite m_SpriteSoldierNull = null;

    /// <summary> 內容物件 </summary>
    public GameObject m_MainContent = null;

    /// <summary> 市民圖片 </summary>
    public tk2dSprite m_SpriteSoldier = null;
    /// <summary> 星級圖片 (body) </summary>
    public tk2dSprite m_SpriteStar = null;
    /// <summary> 星級文字(body) </summary>
    public tk2dTextMesh m_TextStarValue = null;
    /// <summary> LV: </summary>
    public tk2dTextMesh m_LVTitleText = null;
    /// <summary> LV 數值(body) </summary>
    public tk2dTextMesh m_TextLVValue = null;
    /// <summary> Debug GUID </summary>
    public tk2dTextMesh m_TextDebugGUID = null;

    /// <summary> 升級物件 </summary>
    public GameObject m_UpgradeContent = null;
    /// <summary> 舊純圖片 </summary>
    public tk2dSprite m_OriSprite = null;
    /// <summary> +圖片 </summary>
    public tk2dSprite m_PlusSprite = null;

    /// <summary> Citizen 市民 Data 資訊 </summary>
    public S_CitizenData m_CitizenData = null;

    /// <summary> 框線資料(只有升級版本會用到) </summary>
    public int m_FrameType = 0;

    // 市民 GUID
    public int m_GUID = 0;

    /// <summary> 初始化 </summary>
    //輸入父物件
    public void Init(GameObject GameObjectParent)
    {
        //物件按鈕
        m_Base = GameObjectParent.GetComponent<tk2dUIItem>();

        //背景
        m_SpriteSoldierNull = GameObjectParent.transform.Find("ButtonGraphic/SpriteSoldierNull").GetComponent<tk2dSprite>();
        // Init turns on the background, main and upgrade groups together. The real state is set by
        // the later SetData, SetFrameData or SetEmpty call.
        m_SpriteSoldierNull.gameObject.SetActive(true);

        //內容物件
        m_MainContent = GameObjectParent.transform.Find("ButtonGraphic/MainContent").gameObject;
        m_MainContent.SetActive(true);

        //市民圖片
        m_SpriteSoldier = GameObjectParent.transform.Find("ButtonGraphic/MainContent/SpriteSoldier").GetComponent<tk2dSprite>();
        m_SpriteSoldier.gameObject.SetActive(true);

        //星級圖片 (body)
        m_SpriteStar = GameObjectParent.transform.Find("ButtonGraphic/MainContent/SpriteStar").GetComponent<tk2dSprite>();
        m_SpriteStar.gameObject.SetActive(true);

        //星級文字(body)
        m_TextStarValue = GameObjectParent.transform.Find("ButtonGraphic/MainContent/SpriteStar/TextStarValue").GetComponent<tk2dTextMesh>();
        // Placeholder values shown until SetData writes real ones.
        m_TextStarValue.text = "0";

        //LV:
        m_LVTitleText = GameObjectParent.transform.Find("ButtonGraphic/MainContent/LVTitleText").GetComponent<tk2dTextMesh>();
        m_LVTitleText.text = "LV:";

        //LV 數值(body)
        m_TextLVValue = GameObjectParent.transform.Find("ButtonGraphic/MainContent/LVTitleText/LVValueText").GetComponent<tk2dTextMesh>();
        m_TextLVValue.text = "0";

        //Debug GUID
        m_TextDebugGUID = GameObjectParent.transform.Find("ButtonGraphic/MainContent/TextDebugGUID").GetComponent<tk2dTextMesh>();
        m_TextDebugGUID.text = "GUID 0";

        //升級物件
        m_UpgradeContent = GameObjectParent.transform.Find("ButtonGraphic/UpgradeContent").gameObject;
        m_UpgradeContent.SetActive(true);

        //舊純圖片
        m_OriSprite = GameObjectParent.transform.Find("ButtonGraphic/UpgradeContent/OriSprite").GetComponent<tk2dSprite>();
        m_OriSprite.gameObject.SetActive(true);

        //+圖片
        m_PlusSprite = GameObjectParent.transform.Find("ButtonGraphic/UpgradeContent/PlusSprite").GetComponent<tk2dSprite>();
        // Only the plus sprite starts hidden. SetFrameData later shows exactly one of OriSprite or
        // PlusSprite.
        m_PlusSprite.gameObject.SetActive(false);
    }

    /// <summary> 設定資料 </summary>
    //真正輸入資料
    public void SetData(int citizenGUID)
    {
        // The GUID is kept even when the slot ends up empty, including -1 and GUIDs not found in
        // the dictionary.
        m_GUID = citizenGUID;

        //背景
        m_SpriteSoldierNull.gameObject.SetActive(false);

        //內容物件
        m_MainContent.SetActive(false);

        //升級物件
        m_UpgradeContent.SetActive(false);

        // -1 marks a slot with no citizen assigned.
        if (citizenGUID == -1)
        {
            SetEmpty();
            return;
        }

        //市民 Data info 數值
        S_CitizenData pCitizenData = null;
        //尋找指定市民的 Data info 數值
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(citizenGUID, out pCitizenData);
        // TryGetValue leaves pCitizenData null when the GUID is not in the player's dictionary.
        // That case is handled next.
        m_CitizenData = pCitizenData;

        if (m_CitizenData == null)
        {
            Debug.LogWarning("m_CitizenData == null, Citizen GUID: " + citizenGUID);
            SetEmpty();
            return;
        }


        //樣版市民
        S_Citizen_Tmp pCitizenTmp = GameDataDB.CitizenDB.GetData(pCitizenData.tmpID);



        // A missing template empties the slot without writing a log, unlike the missing-data case
        // above.
        if (pCitizenTmp == null)
        {
            SetEmpty();
            return;
        }

        //內容物件
        m_MainContent.SetActive(true);

        //市民圖片
        if (!m_SpriteSoldier.SetSprite(pCitizenTmp.ResID))
        {
            // A missing sprite only writes a log. Level, star and debug label still update.
            Debug.LogWarning("Resources can't find! CitizenTempleteID: " + pCitizenTmp.GUID + ", ResID: " + pCitizenTmp.ResID);
        }

        //LV 數值(body)
        m_TextLVValue.text = pCitizenData.normalLV.ToString();

        //星級圖片 (body)
        string spriritName = "Icon_Star" + pCitizenTmp.StarLV.ToString();
        // The star sprite name is Icon_Star plus StarLV, e.g. StarLV 3 gives Icon_Star3.
        m_SpriteStar.SetSprite(spriritName);

        // Debug GUID
        m_TextDebugGUID.text = string.Empty;
        // For real data the debug GUID label is cleared and hidden.
        m_TextDebugGUID.gameObject.SetActive(false);
    }

    /// <summary> 顯示框線資訊 </summary>
    public void SetFrameData(int frameType)
    {
        // Frame mode hides the citizen content and the empty background and shows the upgrade
        // group instead.
        m_FrameType = frameType;

        //背景
        m_SpriteSoldierNull.gameObject.SetActive(false);

        //內容物件
        m_MainContent.SetActive(false);

        //升級物件
        m_UpgradeContent.SetActive(true);

        // Both sprites are hidden first so that only one ends up active. A frameType of 0 shows
        // OriSprite, and any other value shows PlusSprite.
        m_OriSprite.gameObject.SetActive(false);
        m_PlusSprite.gameObject.SetActive(false);

        if (m_FrameType == 0)
            m_OriSprite.gameObject.SetActive(true);
        else
            m_PlusSprite.gameObject.SetActive(true);
    }

    public void SetEmpty()
    {
        // m_CitizenData is cleared and m_FrameType set to -1, so neither field still describes
        // earlier content.
        m_CitizenData = null;
        m_FrameType = -1;

        //背景
        m_SpriteSoldierNull.gameObject.SetActive(true);

        //內容物件
        m_MainContent.SetActive(false);

        //升級物件
        m_UpgradeContent.SetActive(false);
    }
}
