using System;
using System.Collections.Generic;
using UnityEngine;

[PrefabAttribute("Prefabs/HUD/Menu/AdBox")]
public class GUIAdBox : Singleton<GUIAdBox>
{
    public tk2dSpriteFromTexture m_Texture;
    public tk2dUIItem m_CloseButton;
    public TextMesh m_PageText;
    public tk2dUIItem m_OKButton;
    public TextMesh m_OKButtonText;
    public tk2dUIToggleControl m_NotShowCheckBox;
    public TextMesh m_NotShowText;
    public TextMesh m_RemainTimeText;
    public TextMesh m_RemainTimeExpiredText;
    public GameObject m_InputMaskCollider;
    public tk2dUIItem m_InputItemCollider;

    private List<S_AD_Tmp> m_DataToShow = new List<S_AD_Tmp>();

    public bool m_CheckLoginReward;

    S_AD_Tmp m_AdTmp;
    bool m_IsExpired;
    int m_TotalPage;

    protected virtual void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        InitPos();
        m_OKButton.OnClickUIItem += OnOKButtonClick;
        m_CloseButton.OnClickUIItem += OnCloseButtonClick;

        BoxCollider BoxCollider = m_InputMaskCollider.GetComponent<BoxCollider>();
        BoxCollider.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1f);

        tk2dSlicedSprite tk2dSlicedSprite = m_InputMaskCollider.GetComponent<tk2dSlicedSprite>();
        tk2dSlicedSprite.dimensions = new Vector2(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI());

        m_NotShowText.text = GameDataDB.StrID(6101);
    }

    public override void OpenEX()
    {
        m_TotalPage = m_DataToShow.Count;

        gameObject.SetActive(true);
        UpdateUI();
        base.OpenEX();

        m_InputItemCollider.enabled = false;
    }

    public override void OpenDone()
    {
        base.OpenDone();

        m_InputItemCollider.enabled = true;
    }

    public override void Open()
    {
        if (Project2App.instance.GetCurrentGameState().name == "MainState")
        {
            Project2App.instance.mapManager.AddLockInputMenuList(gameObject);
        }

        m_InputMaskCollider.SetActive(true);
        base.Open();
    }

    public override void Close()
    {
        base.Close();

        m_InputMaskCollider.GetComponent<tk2dSlicedSprite>().color = new Color(1f, 1f, 1f, 1f);

        if (Project2App.instance.GetCurrentGameState().name == "MainState")
        {
            Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);
        }

        Project2App.instance.m_TextureManager.UnLoadTexture(BrabeRix.ENUM_TextureType.ENUM_TextureType_Advertisement);

        if (m_CheckLoginReward)
        {
            m_CheckLoginReward = false;
            Project2App.instance.mapManager.ShowLoginReward();
        }
    }



    public override void CloseEX()
    {
        base.CloseEX();

        m_InputItemCollider.enabled = false;

        // 顯示看廣告的按鈕
        GUIHUD.instance.UpdateAdsButton();
    }

    private void OnCloseButtonClick(tk2dUIItem clickedUIItem)
    {
        CancelInvoke("UpdateRemainTime");

        if (m_NotShowCheckBox.IsOn)
        {
            Project2App.instance.m_GameDataManager.m_GameSystemData.AddAdNotShow(m_AdTmp.GetGUID());
            Project2App.instance.m_GameDataManager.SaveData();
        }

        if (m_DataToShow.Count > 0)
        {
            UpdateUI();
        }
        else
        {
            CloseEX();
        }
    }

    private void OnOKButtonClick(tk2dUIItem clickedUIItem)
    {
        // 直接過期，顯示過期訊息
        if (m_IsExpired)
        {
            GUIMessageBox.instance.Show(GameDataDB.StrID(6109), GameDataDB.StrID(6108), ENUM_MessageBoxType.OK);
        }

        // 如果是購買禮物
        else if (m_AdTmp.ItemmallID != -1)
        {
            // 如果是折扣優惠
            if (m_AdTmp.ButtonType == (int)ENUM_AdButtonType.BuyIAP)
            {
                S_ItemMall_Tmp ItemMallTmp = GameDataDB.ItemMallDB.GetData(m_AdTmp.ItemmallID);
                GUIItemMall.instance.GoToItem(ItemMallTmp);

                Dictionary<string, object> eventValues = new Dictionary<string, object>();
                eventValues.Add("Level", Project2App.instance.roleSystem.GetRoleData().baseRoleData.gameLv.ToString());
                Project2App.instance.m_TalkingDataManager.OnEvent("ClickIAPAdButton", eventValues);
            }
            else if (m_AdTmp.ButtonType == (int)ENUM_AdButtonType.BuyAP)
            {
                S_ItemMall_Tmp ItemMallTmp = GameDataDB.ItemMallDB.GetData(m_AdTmp.ItemmallID);
                GUISummon.instance.ScrollDiamondSlot(ItemMallTmp);
            }
        }

        // 如果是連結
        else if (m_AdTmp.ButtonType == (int)ENUM_AdButtonType.GoToURL)
        {
            if (m_AdTmp.Link != "-1")
            {
                Application.OpenURL(m_AdTmp.Link);
            }
            else
            {
                Mit2DUtility.DebugErrorLogForUnityEditor("m_AdTmp.Link 無資料");
            }
        }
        // 如果是打開可領獎的信件頁面
        else if (m_AdTmp.ButtonType == (int)ENUM_AdButtonType.OpenMessageRewardPage)
        {
            GUIMessage.instance.JumpToMessage();
        }
    }

    public void AddShowData(S_AD_Tmp data)
    {
        m_DataToShow.Add(data);
   }

    private void UpdateUI()
    {
        m_IsExpired = false;
        m_NotShowCheckBox.IsOn = false;
        m_AdTmp = m_DataToShow[0];
        m_DataToShow.RemoveAt(0);

        if (m_AdTmp.EndTime != "-1")
        {
            TimeSpan RemainTime = Mit2DUtility.RemainTime(m_AdTmp.GetEndTime());
            if (RemainTime.TotalSeconds <= 0)
            {
                OnCloseButtonClick(null);
                return;
            }
        }

        int currentPage = m_TotalPage - m_DataToShow.Count;

        m_PageText.text = string.Format("{0} / {1}", currentPage, m_TotalPage);
        m_PageText.GetComponent<MitShadowText>().UpdateFont();

        if (m_AdTmp.DontBother == 0)
        {
            m_NotShowCheckBox.gameObject.SetActive(false);
        }
        else
        {
            m_NotShowCheckBox.gameObject.SetActive(true);
        }

        if (m_AdTmp.ButtonType == (int)ENUM_AdButtonType.None)
        {
            m_OKButton.gameObject.SetActive(false);
        }
        else
        {
            m_OKButton.gameObject.SetActive(true);
            m_OKButtonText.text = GameDataDB.StrID(6102 + m_AdTmp.ButtonType);
            m_OKButtonText.GetComponent<MitShadowText>().UpdateFont();
        }

        if (m_AdTmp.EndTime != "-1")
        {
            InvokeRepeating("UpdateRemainTime", 0f, 1f);
        }
        else
        {
            m_RemainTimeText.gameObject.SetActive(false);
            m_RemainTimeExpiredText.gameObject.SetActive(false);
        }

        m_Texture.gameObject.SetActive(false);
#if !UNITY_EDITOR
        // 如果是繁體
        string textureID;
        if (Project2App.GetGameSystemData().languageType == ENUM_LanguageType.ENUM_LanguageType_ZHTW)
        {
            textureID = m_AdTmp.TextureID_TW;
        }

        // 如果是簡體
        else if (Project2App.GetGameSystemData().languageType == ENUM_LanguageType.ENUM_LanguageType_ZHCN)
        {
            textureID = m_AdTmp.TextureID_CN;
        }

        // 其他以英文顯示
        else
        {
            textureID = m_AdTmp.TextureID_EN;
        }

        StartCoroutine(Project2App.instance.m_TextureManager.PreLoadTexture(textureID, SetTexture));
#endif
    }

    private void SetTexture(Texture texture)
    {
        m_Texture.gameObject.SetActive(true);
        m_Texture.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1f), texture);
    }

    private void UpdateRemainTime()
    {
        TimeSpan RemainTime = Mit2DUtility.RemainTime(m_AdTmp.GetEndTime());
        if (RemainTime.TotalSeconds > 0)
        {
            m_RemainTimeText.text = GameDataDB.StrID(6102) + Mit2DUtility.TimeSpanToString(RemainTime);
            m_RemainTimeText.gameObject.SetActive(true);
            m_RemainTimeExpiredText.gameObject.SetActive(false);
        }
        else
        {
            m_RemainTimeExpiredText.text = GameDataDB.StrID(6108);
            m_RemainTimeText.gameObject.SetActive(false);
            m_RemainTimeExpiredText.gameObject.SetActive(true);
            m_IsExpired = true;
        }
    }
}
