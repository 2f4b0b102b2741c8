/*
 * Drives the citizen evolution menu. It shows the selected citizen's current stats beside
 * predicted stats for two evolution paths: one keeps the level, the other recalculates it from
 * half the experience. Each path's button is enabled only when star chips and that path's currency
 * cover the cost. A caller sets the citizen with SetCitizneGUID before Open, which fills the
 * resource bar and both prediction panels. A confirmed button sends the evolution request;
 * EvolutionSuccess then compares the stored stats with the pre-evolution values saved during
 * prediction and plays a timed effect sequence before the result frame appears.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;
using DG.Tweening;

[Prefab( "Prefabs/HUD/Menu/CitizenEvolutionMenu" )]
public class GUICitizenEvolution : Singleton<GUICitizenEvolution> {

    #region Components
    /// <summary>關閉按鈕</summary>
    public tk2dUIItem m_CloseButton;
    /// <summary>輸入遮罩</summary>
    public GameObject m_InputMaskCollider;
    /// <summary>主背景左半邊</summary>
    public tk2dSlicedSprite m_BG_Left;
    /// <summary>主背景右半邊</summary>
    public tk2dSlicedSprite m_BG_Right;
    /// <summary>上標題</summary>
    public tk2dSlicedSprite m_Title1Sprite;
    public TextMesh m_TitleText;
    /// <summary>恆定螢幕點: 上中</summary>
    public tk2dCameraAnchor m_CameraAnchorUpperCenter;
    /// <summary>恆定螢幕點: 上左</summary>
    public tk2dCameraAnchor m_CameraAnchorUpperLeft;
    /// <summary>恆定螢幕點: 上右</summary>
    public tk2dCameraAnchor m_CameraAnchorUpperRight;
    /// <summary>資源列</summary>
    public GameObject m_PropertyContent;
    /// <summary>
    /// Fetched from m_PropertyContent in Awake, so every resource-bar update goes through this
    /// component.
    /// </summary>
    GUIPropertyContent m_PropContScript;
    /// <summary>提示文字</summary>
    public GUITipSprite m_tipScript;

    /// <summary>恆定螢幕點: 中左</summary>
    public tk2dCameraAnchor m_CameraAnchorMiddleLeft;
    /// <summary>預估結果區塊背景</summary>
    public tk2dSlicedSprite m_predectResultFrame;
    public TextMesh m_predectTitle;

    /// <summary>預計晉升-保有等級晉升</summary>
    public EvolutionData m_KeepLvEvolutionData;
    /// <summary>預計晉升-一般晉升</summary>
    public EvolutionData m_NormalEvolutionData;


    /// <summary>恆定螢幕點: 中右</summary>
    public tk2dCameraAnchor m_CameraAnchorMiddleRight;

    /// <summary>名字</summary>
    public TextMesh m_NameText;
    /// <summary>兵種類型標題</summary>
    public TextMesh m_TypeTitleText;
    /// <summary>兵種類型的箭頭</summary>
    public tk2dSprite m_ArrowSprite;
    /// <summary>兵種類型名稱</summary>
    public TextMesh m_TypeNameText;
    /// <summary>角色 Icon</summary>
    public tk2dSpriteFromTexture m_CitizenIcon;
    /// <summary>-----兵種進化-----</summary>
    public tk2dSlicedSprite m_RightFrame;
    /// <summary>所需星辰碎片描述文字</summary>
    public TextMesh m_RightFrameText1;
    /// <summary>持有星辰碎片描述文字</summary>
    public TextMesh m_RightFrameText2;
    /// <summary>所需星辰碎片</summary>
    public GUIStarChipFrame m_NeedStarChip;
    /// <summary>持有星辰碎片</summary>
    public GUIStarChipFrame m_OwnStarChip;

    /// <summary>-----進化結果-----</summary>
    public tk2dSprite m_StarResultSprite;
    /// <summary>進化結果區塊標題</summary>
    public TextMesh m_StarResultTitle;
    /// <summary>進化前星等 Icon</summary>
    public tk2dSprite m_OriginalStarIcon;
    /// <summary>進化後星等 Icon</summary>
    public tk2dSprite m_FinalStarIcon;
    /// <summary>進化結果區塊背景</summary>
    public tk2dSlicedSprite m_ResultFrame;
    /// <summary>
    /// Each stat in the result frame uses three texts: the value before evolving, the value after,
    /// and a signed difference written by SetEvolutionResultValues.
    /// </summary>
    public TextMesh m_ResultHPText;
    public TextMesh m_ResultHPFinalText;
    public TextMesh m_ResultHPAddText;
    public TextMesh m_ResultAttackText;
    public TextMesh m_ResultAttackFinalText;
    public TextMesh m_ResultAttackAddText;
    public TextMesh m_ResultDefenseText;
    public TextMesh m_ResultDefenseFinalText;
    public TextMesh m_ResultDefenseAddText;
    public tk2dSprite m_StarIcon;
    /// <summary>
    /// Shows the citizen's normal level after evolving, next to the experience bar filled from the
    /// level table.
    /// </summary>
    public TMPro.TextMeshPro m_LVText;
    /// <summary>當前等級的累積進化經驗</summary>
    public TextMesh m_NeedExpText;
    /// <summary>位於資訊框右上角的進化經驗條</summary>
    public tk2dUIProgressBar m_ExpProgressBar;

    /// <summary>跳過進化按鈕</summary>
    public tk2dUIItem m_SkipButton;

    #endregion
    

    /// <summary>當前攻擊 CitizneGUID</summary>
    [HideInInspector]
    public int m_CitizneGUID;
    /// <summary>當前出征兵種範本</summary>
    private S_Citizen_Tmp m_nowCitizenTemplete;

    /// <summary>晉升前星星特效</summary>
    public GameObject[] m_EffectArray = new GameObject[4];

    /// <summary>進化前 HP</summary>
    private double m_OriginalHP;
    /// <summary>進化前 攻擊DPS</summary>
    private int m_OriginalAttackDPS;
    /// <summary>進化前 防禦力</summary>
    private double m_OriginalDefense;

    [HideInInspector]
    /// <summary>等待重新開啟的 UI</summary>
    public List<cSingleton> m_WaitOpenUIList = new List<cSingleton>();

    /// <summary>當前進化特效索引</summary>
    private int m_NowEffectIndex = -1;

    /// <summary>晉升消耗碎片</summary>
    private int[] m_Source = new int[] { 0, 20, 100, 500, 2500, 12500 };
    /// <summary>一般進化消耗</summary>
    private int[] m_NormalCost = new int[] { 0, 50000, 200000, 1200000, 3250000, 7500000 };
    /// <summary>保有等級進化消耗</summary>
    private int[] m_KeepLvCost = new int[] { 0, 60, 300, 1000, 2800, 6700 };

    #region Unity Function

    protected virtual void Awake()
    {
        // Cached here because the property bar is updated on every Open and by the animated update
        // methods.
        m_PropContScript = m_PropertyContent.GetComponent<GUIPropertyContent>();
        //設定文字內容
        m_TitleText.text = GameDataDB.StrID(3801);
        // The bar character is prefixed so the type title reads as a separated label.
        m_TypeTitleText.text = string.Format("{0} {1}", "│", GameDataDB.StrID(119));
        m_RightFrameText1.text = GameDataDB.StrID(3802);
        m_RightFrameText2.text = GameDataDB.StrID(3613);
        m_StarResultTitle.text = GameDataDB.StrID(3803);//晉升結果
        m_predectTitle.text = GameDataDB.StrID(3602);
        // The shadow text is refreshed after the string changes so it matches the new text.
        m_predectTitle.GetComponent<MitShadowText>().UpdateFont();

        //調整文字位置
        Bounds textBound = m_TypeTitleText.renderer.bounds;
        Vector3 spriteLocalPos = m_ArrowSprite.transform.localPosition;
        spriteLocalPos.x = m_TypeTitleText.transform.localPosition.x + textBound.size.x + 10f;
        m_ArrowSprite.transform.localPosition = spriteLocalPos;

        Vector3 textLocalPos = m_TypeNameText.transform.localPosition;
        textLocalPos.x = m_ArrowSprite.transform.localPosition.x + 10f;
        m_TypeNameText.transform.localPosition = textLocalPos;
    }

    void Start()
    {
        // InitPos runs before the anchors and sizes are set; the remaining setup depends on the
        // GUI camera and the screen size.
        InitPos();

        //關閉按鈕
        m_CloseButton.OnClickUIItem += OnCloseButtonClick;

        // All five anchors share the GUI screen camera, so the panels stay pinned to the screen
        // edges whatever its resolution.
        Camera camera = Project2App.instance.mit2DSystem.GetGUICamera().ScreenCamera;
        
        m_CameraAnchorUpperLeft.AnchorCamera = camera;
        m_CameraAnchorUpperRight.AnchorCamera = camera;
        m_CameraAnchorUpperCenter.AnchorCamera = camera;
        m_CameraAnchorMiddleLeft.AnchorCamera = camera;
        m_CameraAnchorMiddleRight.AnchorCamera = camera;
        
        //調整輸入遮罩大小
        BoxCollider boxCollider = m_InputMaskCollider.GetComponent<BoxCollider>();
        // The input mask collider spans the full UI screen so a tap anywhere reaches it; Update
        // relies on this to dismiss the tip.
        boxCollider.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1f);

        BoxCollider skipButtonBC = m_SkipButton.GetComponent<BoxCollider>();
        // The skip button also covers the whole screen, so any tap during the effect can skip it;
        // it starts hidden and only PlayEvolutionEffect shows it.
        skipButtonBC.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1f);
        m_SkipButton.gameObject.SetActive(false);

        //背景左半邊
        m_BG_Left.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() / 2f, SpriteHelper.GetScreenHeightForUI());
        //背景右半邊
        m_BG_Right.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() / 2f, SpriteHelper.GetScreenHeightForUI());
        //上標題
        m_Title1Sprite.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() * 0.8f, m_Title1Sprite.dimensions.y);


        //預計晉升 - 按鈕綁定
        m_KeepLvEvolutionData.m_Button.OnClickUIItem += OnKeepLvEvolutionButotnClick;
        // Both evolution buttons are bound once here; whether they respond is later controlled by
        // enabling them in SetPredictEvolutionValues.
        m_NormalEvolutionData.m_Button.OnClickUIItem += OnNormalEvolutionButotnClick;
    }
    void Update()
    {
        // Only while a tip is visible, a left-button press is cast from the GUI camera against the
        // full-screen mask; any hit hides the tip.
        if (m_tipScript.GetShow() && Input.GetKeyDown(KeyCode.Mouse0))
        {
            Ray ray = Project2App.instance.mit2DSystem.GetGUICamera().camera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (m_InputMaskCollider.GetComponent<BoxCollider>().Raycast(ray, out hit, float.PositiveInfinity))
            {
                m_tipScript.SetHide();
            }
        }
    }

    /// <summary>
    /// 顯示 UI
    /// </summary>
    public override void Open()
    {
        // Registers this menu for the translucent background and input lock; Close removes both
        // entries in the same way.
        Project2App.instance.AddShowTranslucentMaskMenuList(this.gameObject);
        Project2App.instance.mapManager.AddLockInputMenuList(this.gameObject);
        //隱藏所需碎片等結果顯示 UI
        ShowPredictUI(true);
        m_ResultFrame.gameObject.SetActive(false);
        //更新資訊欄數值
        UpdatePropertyValue();
        //更新 UI 角色數據
        RefreshCitizenData();
        // Data is refreshed before base.Open, so the menu appears already filled with the citizen
        // chosen through SetCitizneGUID.
        base.Open();
        //將晉升特效隱藏
        for (int i = 0; i < m_EffectArray.Length; i++)
        {
            m_EffectArray[i].SetActive(false);
        }
        // Moved to the Ignore Raycast layer after opening, which keeps this root object out of
        // raycasts.
        this.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
    }

    /// <summary>
    /// 隱藏 UI
    /// </summary>
    public override void Close()
    {
        base.Close();
        // Re-enables the close button that CloseEX disables, so a later Open shows a working
        // button.
        m_CloseButton.enabled = true;

        if(m_WaitOpenUIList.Count > 0)
        {
            foreach(var ui in m_WaitOpenUIList)
            {
                // Queued menus are reopened in insertion order, and the list is cleared so they do
                // not open again on the next close.
                ui.Open();
            }
            m_WaitOpenUIList.Clear();
        }
        Project2App.instance.RemoveShowTranslucentMaskMenuList(this.gameObject);
        Project2App.instance.mapManager.RemoveLockInputMenuList(this.gameObject);
    }

    public override void CloseEX()
    {
        base.CloseEX();
        // Unlike Close, this path does not reopen queued menus or remove the mask and input-lock
        // entries; it only disables the close button.
        m_CloseButton.enabled = false;
    }
    
    #endregion

    /// <summary>
    /// 顯示預估的進化結果相關UI
    /// </summary>
    private void ShowPredictUI(bool show)
    {
        m_RightFrame.gameObject.SetActive(show);
        m_StarResultSprite.gameObject.SetActive(show);
        m_predectResultFrame.gameObject.SetActive(show);
    }

    /// <summary>
    /// 更新資訊欄數值
    /// </summary>
    private void UpdatePropertyValue()
    {
        // Sets the gold, soul, diamond and star chip values directly, without the animation used
        // by UpdateGoldNumber and UpdateItemMallPointNumber.
        m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_GOLD, Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold);
        m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_SOUL, Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp);
        m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_DIAMOND, Project2App.instance.roleSystem.m_PlayerRoleData.GetItemMallPoint());
        m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_STAR_CHIP, Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.starChip);
    }

    /// <summary>
    /// 更新 金幣數
    /// </summary>
    /// <param name="Value"></param>
    public void UpdateGoldNumber(int Value)
    {
        // Animates the gold value to the passed amount, unlike the instant refresh done on Open.
        m_PropContScript.updateValueWithAnimation(ENU_PROPERTY.ENU_PROPERTY_GOLD, Value);
    }
    /// <summary>
    /// 更新 鑽石
    /// </summary>
    public void UpdateItemMallPointNumber(int Value)
    {
        m_PropContScript.updateValueWithAnimation(ENU_PROPERTY.ENU_PROPERTY_DIAMOND, Value);
    }

    #region Refresh Citizen Data

    /// <summary>
    /// 設置角色信息
    /// </summary>
    /// <param name="citizenGUID"></param>
    public void SetCitizneGUID(int citizenGUID)
    {
        // A negative or unknown GUID returns without changing m_CitizneGUID.
        if (citizenGUID < 0)
        {
            return;
        }

        S_CitizenData citizenData = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(citizenGUID, out citizenData);

        if (citizenData == null)
        {
            return;
        }

        m_CitizneGUID = citizenGUID;
    }

    /// <summary>
    /// 刷新兵種 UI 數據
    /// </summary>
    public void RefreshCitizenData()
    {
        // Each lookup below returns early on a missing piece, leaving the previous UI content
        // shown: citizen data, current template, next template, temporary data or final
        // attributes.
        S_CitizenData citizenData = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_CitizneGUID, out citizenData);

        if (citizenData == null)
        {
            return;
        }

        //目前的兵種模板
        m_nowCitizenTemplete = GameDataDB.CitizenDB.GetData(citizenData.tmpID);

        if (m_nowCitizenTemplete == null)
        {
            return;
        }

        //晉升後的兵種模板
        S_Citizen_Tmp evolutionCitizenTmp = GameDataDB.CitizenDB.GetData(citizenData.tmpID + 1);

        if (evolutionCitizenTmp == null)
        {
            return;
        }


        //當前兵種數據
        S_TempCitizenData nowCitizenData = null;
        Project2App.instance.roleSystem.GetRoleData().tempCitizenData.TryGetValue(m_CitizneGUID, out nowCitizenData);

        if (nowCitizenData == null)
        {
            return;
        }

        S_CharAttr_Final finalAttr = nowCitizenData.citizenAttr.final;


        if (finalAttr == null)
        {
            return;
        }

        //顯示資訊文字
        string spriteName = SpriteHelper.GetCitizenWholeSpriteName(m_nowCitizenTemplete.ResID, m_nowCitizenTemplete.StarLV);

        // The icon stays hidden until the texture loader calls SetTexture, so no stale portrait
        // shows while loading.
        m_CitizenIcon.gameObject.SetActive(false);
        Project2App.instance.m_TextureManager.DoPreLoadTexture(spriteName, SetTexture);


        m_NameText.text = string.Format("{0}", GUICitizenListNew_Full.GetCitizenName(citizenData.nameID));
        m_NameText.GetComponent<MitOutlineText>().UpdateFont();
        m_TypeNameText.text = string.Format("{0}", m_nowCitizenTemplete.VocName_CH);
        m_TypeNameText.GetComponent<MitOutlineText>().UpdateFont();

        // Star icons are named by level, so star level 2 shows Icon_Star2 before and Icon_Star3
        // after.
        string spriteStarName = "Icon_Star" + (m_nowCitizenTemplete.StarLV).ToString();
        m_OriginalStarIcon.SetSprite(spriteStarName);
        spriteStarName = "Icon_Star" + (m_nowCitizenTemplete.StarLV + 1).ToString();
        m_FinalStarIcon.SetSprite(spriteStarName);

        m_NowEffectIndex = m_nowCitizenTemplete.StarLV - 1;

        //進化碎片
        m_OwnStarChip.SetStarChip((int)m_nowCitizenTemplete.Type, Project2App.instance.roleSystem.GetRoleData().baseRoleData.evolutionPoint[(int)m_nowCitizenTemplete.Type]);
        m_NeedStarChip.SetStarChip((int)m_nowCitizenTemplete.Type, m_Source[m_nowCitizenTemplete.StarLV]);
        //進化結果預測
        SetPredictEvolutionValues(ENU_EVOLUTION_TYPE.KEEP_LV, m_KeepLvEvolutionData, citizenData, finalAttr, m_nowCitizenTemplete, evolutionCitizenTmp);
        SetPredictEvolutionValues(ENU_EVOLUTION_TYPE.NORMAL, m_NormalEvolutionData, citizenData, finalAttr, m_nowCitizenTemplete, evolutionCitizenTmp);
    }

    private void SetTexture(Texture texture)
    {
        m_CitizenIcon.gameObject.SetActive(true);
        // Rebuilds the sprite from the loaded texture at one pixel per meter, centered, and shows
        // it again.
        m_CitizenIcon.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1f), texture, tk2dBaseSprite.Anchor.MiddleCenter);
    }

    private void SetPredictEvolutionValues(ENU_EVOLUTION_TYPE type, EvolutionData data, S_CitizenData citizenData, S_CharAttr_Final finalAttr, S_Citizen_Tmp nowCitizenTmp, S_Citizen_Tmp evolutionCitizenTmp)
    {
        //實際晉升後的等級，晉升的等級有可能會受到消耗的經驗保留值降低等級
        int evolutionLv = GetEvolutionLv(type, citizenData, evolutionCitizenTmp);

        // Shows current level over the current template's maximum, then the predicted level over
        // the next template's maximum.
        data.m_LvText.text = string.Format("{0}/{1}" , citizenData.normalLV, Project2App.instance.roleSystem.GetRoleData().GetCitizenMaxNormalLV(citizenData.tmpID));

        data.m_LvFinalText.text = string.Format(" → {0}/{1}", evolutionLv, Project2App.instance.roleSystem.GetRoleData().GetCitizenMaxNormalLV(evolutionCitizenTmp.GetGUID()));

        //實際晉升後的數值
        //HP
        data.m_HPText.text = string.Format("{0:N0}", finalAttr.maxHP);
        data.m_HPFinalText.text = string.Format(" → {0:N0}", GetEvolutionValueByType(citizenData, evolutionCitizenTmp, evolutionLv, 0));
        // Both calls overwrite the same baseline from the same final attributes, so the order of
        // the two calls does not change it.
        m_OriginalHP = finalAttr.maxHP;

        //攻擊
        int nowAttackDPS = GUICitizenListNew_Full.GetCitizenAttackDPS(citizenData.guid);
        int finalAttack = GetEvolutionValueByType(citizenData, evolutionCitizenTmp, evolutionLv, 1);
        int finalAttackDPS = GetEvolutionAttackDPS(evolutionCitizenTmp, finalAttack);

        data.m_AttackText.text = string.Format("{0:N0}/s", nowAttackDPS);
        data.m_AttackFinalText.text = string.Format(" → {0:N0}/s", finalAttackDPS);      
        m_OriginalAttackDPS = nowAttackDPS;//進化前的攻擊DPS, 用來計算進各後的增益

        //防禦
        data.m_DefenseText.text = string.Format("{0:N0}", finalAttr.defense);
        data.m_DefenseFinalText.text = string.Format(" → {0:N0}", GetEvolutionValueByType(citizenData, evolutionCitizenTmp, evolutionLv, 2));
        m_OriginalDefense = finalAttr.defense;

        //檢查星辰碎片是否足夠
        bool isEnoughStarChip = false;
        // Star chips are checked first; each branch then also requires its own currency, so the
        // flag ends up meaning that the whole cost is covered.
        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.evolutionPoint[(int)m_nowCitizenTemplete.Type] >= m_Source[m_nowCitizenTemplete.StarLV])
        {
            isEnoughStarChip = true;
        }

        //檢查晉升特殊貨幣數量
        if (type == ENU_EVOLUTION_TYPE.KEEP_LV)
        {
            // Keep-level evolution is paid in mall points from m_KeepLvCost, for example 60 at
            // star level 1.
            data.m_CostText.text = m_KeepLvCost[nowCitizenTmp.StarLV].ToString();
            data.m_Text.text = GameDataDB.StrID(3804);//保有等級晉升

            if (isEnoughStarChip && Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() >= m_KeepLvCost[nowCitizenTmp.StarLV])
            {
                isEnoughStarChip = true;
            }
            else
            {
                isEnoughStarChip = false;
            }
        }
        else
        {
            // Normal evolution is paid in gold from m_NormalCost, for example 50000 at star level
            // 1.
            data.m_CostText.text = m_NormalCost[nowCitizenTmp.StarLV].ToString();
            data.m_Text.text = GameDataDB.StrID(3805);//一般晉升

            if (isEnoughStarChip && Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold >= m_NormalCost[nowCitizenTmp.StarLV])
            {
                isEnoughStarChip = true;
            }
            else
            {
                isEnoughStarChip = false;
            }
        }

        //當星辰碎片足夠時，才允許點按按鈕
        if (isEnoughStarChip)
        {
            // When the cost is not covered, the button is disabled and its disabled overlay is
            // shown; when it is covered, both are reversed.
            data.m_Button.enabled = true;
            data.m_Button_DisableSprite.gameObject.SetActive(false);
        }
        else
        {
            data.m_Button.enabled = false;
            data.m_Button_DisableSprite.gameObject.SetActive(true);
        }
    }


    private void SetEvolutionResultValues(S_CitizenData citizenData)
    {

        S_TempCitizenData nowCitizenData = null;
        // Reads the citizen's stored data again so the after values reflect what is held now, not
        // the prediction.
        Project2App.instance.roleSystem.GetRoleData().tempCitizenData.TryGetValue(m_CitizneGUID, out nowCitizenData);

        if (nowCitizenData == null)
        {
            return;
        }

        S_CharAttr_Final finalAttr = nowCitizenData.citizenAttr.final;

        // The template is looked up at the citizen's current template ID, so the star icon shows
        // the level stored now.
        S_Citizen_Tmp evolutionCitizenTmp = GameDataDB.CitizenDB.GetData(citizenData.tmpID);

        if (evolutionCitizenTmp == null)
        {
            return;
        }





        //HP
        m_ResultHPText.text = string.Format("{0:N0}", m_OriginalHP);
        m_ResultHPFinalText.text = string.Format(" → {0:N0}", finalAttr.maxHP);

        // The difference is truncated to int and written with an explicit sign; for example 1100
        // before and 1213 after gives " + 113", a drop of 50 gives " - 50".
        int addHP = (int)(finalAttr.maxHP - m_OriginalHP);
        if (addHP >= 0)
        {
            m_ResultHPAddText.text = " + " + addHP.ToString();
        }
        else
        {
            addHP = Math.Abs(addHP);
            m_ResultHPAddText.text = " - " + addHP.ToString();
        }
        
        //攻擊
        m_ResultAttackText.text = string.Format("{0:N0}/s", m_OriginalAttackDPS);
        // DPS after evolving is read fresh from the citizen list and compared with the DPS saved
        // during prediction.
        int nowAttackDPS = GUICitizenListNew_Full.GetCitizenAttackDPS(m_CitizneGUID);
        m_ResultAttackFinalText.text = string.Format(" → {0:N0}/s", nowAttackDPS);

        int addAttackDPS = nowAttackDPS - m_OriginalAttackDPS;
        if (addAttackDPS >= 0)
        {
            m_ResultAttackAddText.text = " + " + addAttackDPS.ToString() + "/s";
        }
        else
        {
            addAttackDPS = Math.Abs(addAttackDPS);
            m_ResultAttackAddText.text = " - " + addAttackDPS.ToString() + "/s";
        }

        //防禦
        m_ResultDefenseText.text = string.Format("{0:N0}", m_OriginalDefense);
        m_ResultDefenseFinalText.text = string.Format(" → {0:N0}", finalAttr.defense);

        // The defense difference stays a double and is printed without the N0 formatting used for
        // the before and after values.
        double addDefense = finalAttr.defense - m_OriginalDefense;
        if (addDefense >= 0)
        {
            m_ResultDefenseAddText.text = " + " + addDefense.ToString();
        }
        else
        {
            addDefense = Math.Abs(addDefense);
            m_ResultDefenseAddText.text = " - " + addDefense.ToString();
        }

        string spriteStarName = "Icon_Star" + (evolutionCitizenTmp.StarLV).ToString();
        m_StarIcon.SetSprite(spriteStarName);


        //進化經驗 & 等級
        S_Intensify_Tmp currentEvolutionLvTmp = GameDataDB.IntensifyDB.GetData(evolutionCitizenTmp.StarLV * 100 + citizenData.normalLV - 1);
        int currentEvolutionLvExp = currentEvolutionLvTmp != null ? currentEvolutionLvTmp.MaxLvExp : 0;
        int nextEvolutionLvExp = GameDataDB.IntensifyDB.GetData(evolutionCitizenTmp.StarLV * 100 + citizenData.normalLV).MaxLvExp;
        // Example: at star 3 level 5, with rows 304 at 1000 and 305 at 1500 and experience 1200,
        // the bar shows 200 / 500 and a value of 0.4.
        int needExp = citizenData.exp - currentEvolutionLvExp;

        m_ExpProgressBar.Value = (float)needExp / (float)(nextEvolutionLvExp - currentEvolutionLvExp);
        m_NeedExpText.text = needExp + " / " + (nextEvolutionLvExp - currentEvolutionLvExp);
        m_LVText.text = citizenData.normalLV.ToString();
    }


    public void EvolutionSuccess()
    {
        // Returns without any visual change if the citizen is no longer found.
        S_CitizenData citizenData = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_CitizneGUID, out citizenData);

        if (citizenData == null)
        {
            return;
        }

        SetEvolutionResultValues(citizenData);

        // The citizen list is refreshed before the effect starts so it shows the evolved citizen
        // when it reopens.
        Singleton<GUICitizenListNew_Full>.instance.RefreshCitizenListAll();
        ShowPredictUI(false);
        PlayEvolutionEffect();
    }

    /// <summary>
    /// 播放進化特效, 包含星星與獲得新頭像兩段
    /// </summary>
    private void PlayEvolutionEffect()
    {
        //將舊特效全部隱藏
        for(int i = 0; i < m_EffectArray.Length; i++)
        {
            // All effects are hidden first so only the one for the pre-evolution star level plays.
            m_EffectArray[i].SetActive(false);
        }
        //播放新特效
        m_EffectArray[m_NowEffectIndex].SetActive(true);
        m_SkipButton.gameObject.SetActive(true);

        // Sounds, the icon swap and the result frame are all scheduled by name with Invoke, so
        // renaming any of these methods silently drops its step.
        base.Invoke("PlaySoundEffect1", 0.12f);//火球
        base.Invoke("PlaySoundEffect3", 0.35f);//火爆
        base.Invoke("PlaySoundEffect4", 1.37f);//旋轉出現
        base.Invoke("PlaySoundEffect5", 1.45f);//變換
        base.Invoke("PlaySoundEffect6", 2.3f);//得到新頭像
        base.Invoke("PlaySoundEffect7", 2.37f);//fade

        //兵種 icon 縮放出晉升結果
        base.Invoke("ScaleCitizenIcon", 2.3f);

        // At 3.5 seconds the effect ends and the result frame appears, unless SkipEvolutionEffect
        // ends it sooner.
        base.Invoke("PlayEvolutionEffectEnd", 3.5f);
    }

    private void PlaySoundEffect1()
    {
        Project2App.PlaySoundEffectOneShotByGUID(20130);
    }

    /// <summary>火球</summary>
    private void PlaySoundEffect2()
    {
        Project2App.PlaySoundEffectOneShotByGUID(20130);
    }
    /// <summary>火爆</summary>
    private void PlaySoundEffect3()
    {
        Project2App.PlaySoundEffectOneShotByGUID(20115);
    }
    /// <summary>旋轉出現</summary>
    private void PlaySoundEffect4()
    {
        Project2App.PlaySoundEffectOneShotByGUID(20116);
    }
    /// <summary>變換</summary>
    private void PlaySoundEffect5()
    {
        Project2App.PlaySoundEffectOneShotByGUID(20117);
    }
    /// <summary>得到新頭像</summary>
    private void PlaySoundEffect6()
    {
        Project2App.PlaySoundEffectOneShotByGUID(20131);
    }
    /// <summary>cardstar</summary>
    private void PlaySoundEffect7()
    {
        Project2App.PlaySoundEffectOneShotByGUID(20132);
    }

    
    private void ScaleCitizenIcon()
    {
        float animationSpeed = 0.5f;
        Vector3 targetScale1 = new Vector3(1.5f, 1.5f, 1);
        Vector3 targetScale2 = new Vector3(1f, 1f, 1);

        // Grows to 1.5 with an InElastic ease over 0.5 seconds, then returns to 1 with OutElastic
        // over another 0.5 seconds.
        DOTween.Sequence().Append(m_CitizenIcon.transform.DOScale(targetScale1, animationSpeed).SetEase(Ease.InElastic, 0.3f, 0f)).Append(m_CitizenIcon.transform.DOScale(targetScale2, animationSpeed).SetEase(Ease.OutElastic, 0.3f, 0f));
        
        // The portrait is swapped after the first half, at the largest scale, so the change
        // happens mid-animation.
        base.Invoke("UpdateCitizenIcon", animationSpeed);
    }

    private void UpdateCitizenIcon()
    {
        // Uses the stored pre-evolution template with star level plus one, which loads the evolved
        // artwork.
        string spriteName = SpriteHelper.GetCitizenWholeSpriteName(m_nowCitizenTemplete.ResID, m_nowCitizenTemplete.StarLV + 1);
        Project2App.instance.m_TextureManager.DoPreLoadTexture(spriteName, SetTexture);
    }

    private void PlayEvolutionEffectEnd()
    {
        //隱藏跳過按鈕
        m_SkipButton.gameObject.SetActive(false);

        //顯示結果窗
        m_ResultFrame.gameObject.SetActive(true);
    }

    private void SkipEvolutionEffect(tk2dUIItem uiItem)
    {
        //取消自動播放效果相關的 invoke 方法
        CancelInvoke("PlayEvolutionEffectEnd");
        this.PlayEvolutionEffectEnd();
    }

    #endregion

    #region Calculator

    /// <summary>
    /// 當所有職業星級皆滿時停止晉升
    /// </summary>
    /// <returns></returns>
    private bool CheckStarValue()
    {
        bool isMaxStar = false;
        // A citizen outside the barrack is never blocked; GetPosInBarrack returns -1 in that case.
        if (Project2App.instance.roleSystem.m_PlayerRoleData.GetPosInBarrack(m_CitizneGUID) == -1)    // 當兵種不在出征中時
        {
            return isMaxStar;
        }
        int barrackNowStarLv = Project2App.instance.roleSystem.GetRoleData().GetBarrackNowStarLv();
        int resourceMaxNow = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackStarLv);

        // Blocks when one more star would exceed the barrack cap, for example a current total of
        // 10 with a cap of 10, and explains this in a message box.
        if (barrackNowStarLv + 1 > resourceMaxNow)
        {
            isMaxStar = true;
        }

        if (isMaxStar)
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3807), GameDataDB.StrID(3806), ENUM_MessageBoxType.OK);
        }
        
        return isMaxStar;
    }

    private int GetEvolutionLv(ENU_EVOLUTION_TYPE type, S_CitizenData citizenData, S_Citizen_Tmp evolutionCitizenTmp)
    {
        if (type == ENU_EVOLUTION_TYPE.KEEP_LV)
        {
            return citizenData.normalLV;
        }
        else
        {
            // Normal evolution halves the experience with integer division, so 301 experience
            // becomes 150.
            return GetNormalEvolutionLv(citizenData, evolutionCitizenTmp, (citizenData.exp / 2));
        }
    }

    /// <summary>
    /// 獲得兵種一般晉升後等級
    /// </summary>
    public int GetNormalEvolutionLv(S_CitizenData citizenData, S_Citizen_Tmp citizenTemplete, int finalExp)
    {
        // Walks the rows of the given star level from level 1 and stops at the first row whose
        // maximum experience is above finalExp, returning that row's level from its GUID modulo
        // 100.
        int lv = 1;
        int ID = citizenTemplete.StarLV * 100 + lv;

        S_Intensify_Tmp intensifyTmp = null;

        // Example: at star 2, with 150 experience and rows 201 at 100 and 202 at 300, row 201
        // fails and row 202 stops the loop, giving level 2; if no row stops it, the last row read
        // sets the level.
        for (int i = 0; i < 99; i++)
        {
            intensifyTmp = GameDataDB.IntensifyDB.GetData(ID + i);

            lv = intensifyTmp.GUID % 100;
            if (finalExp < intensifyTmp.MaxLvExp)
            {
                break;
            }
        }
        return lv;
    }

    /// <summary>
    /// 獲得兵種平尚後屬性
    /// </summary>
    /// <param name="type">0/HP, 1/Attack, 2/Defense</param>
    public int GetEvolutionValueByType(S_CitizenData citizenData, S_Citizen_Tmp citizenTemplete, int finalLv, int type)
    {
        // Returns 0 when the table has no row for the target level; a type other than 0, 1 or 2
        // also yields 0.
        S_Intensify_Tmp tmp = GameDataDB.IntensifyDB.GetData(citizenTemplete.StarLV * 100 + finalLv);
        if (tmp == null)
        {
            return 0;
        }

        int startID = citizenTemplete.StarLV * 100 + 1;
        int endID = citizenTemplete.StarLV * 100 + finalLv;


        // The base stat is scaled by the citizen's quality percent and truncated, so 1000 HP with
        // quality 10 starts at 1100.
        float finalHP = (int)(citizenTemplete.Attr.MaxHP * (1 + citizenData.quility_MaxHP / 100f));
        float finalAtk = (int)(citizenTemplete.Attr.Attack * (1 + citizenData.quility_Attack / 100f));
        float finalDef = (int)(citizenTemplete.Attr.Defense * (1 + citizenData.quility_Defense / 100f));

        int returnValue = type == 0 ? (int)finalHP : type == 1 ? (int)finalAtk : type == 2 ? (int)finalDef : 0;
        S_Intensify_Tmp tmp2 = null;
        // Growth is applied for rows from level 1 up to finalLv - 1, one multiplication per level.
        // If finalLv is 1, no row is applied and the base stat after the quality bonus is returned.
        for (int i = startID; i < endID; i++)
        {
            // Each level multiplies by (1000 + bonus) / 1000 and rounds up; with a bonus of 50 on
            // two rows, 1100 becomes 1155 and then 1213.
            tmp2 = GameDataDB.IntensifyDB.GetData(i);

            if (type == 0)
            {
                finalHP = Mathf.Ceil(finalHP * (1000 + tmp2.AddHP) / 1000f);
                returnValue = (int)finalHP;
            }
            else if (type == 1)
            {
                finalAtk = Mathf.Ceil(finalAtk * (1000 + tmp2.AddAtk) / 1000f);
                returnValue = (int)finalAtk;
            }
            else if (type == 2)
            {
                finalDef = Mathf.Ceil(finalDef * (1000 + tmp2.AddDef) / 1000f);
                returnValue = (int)finalDef;
            }
        }

        return returnValue;
    }

    public static int GetEvolutionAttackDPS(S_Citizen_Tmp citizenTemplete, int CustomAttack)
    {
        int attackDPS = 0;

        // DPS depends on the template's normal skill; a missing skill logs a warning and returns
        // 0.
        S_Skill_Tmp skillTemplete = GameDataDB.SkillDB.GetData(citizenTemplete.SkillID_N);

        if (skillTemplete == null)
        {
            UnityEngine.Debug.LogWarning("S_Skill_Tmp can't find! CitizenTempleteID: " + citizenTemplete.GUID + ", SkillID_N: " + citizenTemplete.SkillID_N);
        }
        else
        {

            //Effect_Power = N, 攻擊不 +
            if (skillTemplete.Effect_Power == 0)
            {
                return attackDPS;
            }

            /* Effect_Power(英雄原始攻擊力 * 施放區間 * 傷害百分比) = 摸我一下的傷害
             * Touch_AttackDelay = 摸我一下後多久之內不再傷害
             * ((每次傷害 * 摸幾次 *) 1000 / 間隔時間) = 秒數
             */
            double dps = CustomAttack * skillTemplete.Effect_Power * 0.01f * 1000 / skillTemplete.Touch_AttackDelay;
            attackDPS = Mathf.RoundToInt((float)dps);

        }
        return attackDPS;
    }
    #endregion

    #region Button Click

    /// <summary>
    /// 當 Close 按鈕被按下時
    /// </summary>
    private void OnCloseButtonClick(tk2dUIItem uiItem)
    {
        // Queues the citizen list before closing so Close reopens it.
        m_WaitOpenUIList.Add(Singleton<GUICitizenListNew_Full>.instance);
        this.Close();
    }

    private void OnKeepLvEvolutionButotnClick(tk2dUIItem uiItem)
    {
        // Checks happen in order: the star cap, then currency, each returning silently on failure,
        // before the confirm dialog opens.
        if (CheckStarValue())
        {
            return;
        }

        // Currency is checked again at click time, since the balance may have changed after the
        // buttons were enabled.
        int value = m_KeepLvCost[m_nowCitizenTemplete.StarLV];
        if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < value)
        {
            return;
        }

        //確認對話框
        Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(3810));
        Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(3811), value, GameDataDB.StrID(903)));
        Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(KeepLvEvolutionConfirm);
        Singleton<GUIOKCancelBox>.instance.OpenEX();
    }

    private void KeepLvEvolutionConfirm(tk2dUIItem item)
    {
        // Request type 1 is keep-level and 0 is normal; the wait box appears only if the request
        // was accepted for sending.
        if (JsonSlot_Farm.CitizenEvolution(1, m_CitizneGUID) == true)
        {
            Singleton<GUIWaitServerResponse>.instance.Show();
        }
    }


    private void OnNormalEvolutionButotnClick(tk2dUIItem uiItem)
    {

        if (CheckStarValue())
        {
            return;
        }

        // Gold is re-checked here in the same way the keep-level handler re-checks mall points.
        int value = m_NormalCost[m_nowCitizenTemplete.StarLV];
        if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold < value)
        {
            return;
        }

        //確認對話框
        Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(3808));
        Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(3809), value, GameDataDB.StrID(901)));
        Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(NormalEvolutionConfirm);
        Singleton<GUIOKCancelBox>.instance.OpenEX();
    }

    private void NormalEvolutionConfirm(tk2dUIItem item)
    {
        if (JsonSlot_Farm.CitizenEvolution(0, m_CitizneGUID) == true)
        {
            Singleton<GUIWaitServerResponse>.instance.Show();
        }
    }

    /// <summary>
    /// 當進化單位碎片被按下時
    /// </summary>
    /// <param name="uiItem"></param>
    private void OnStarChipClick(tk2dUIItem uiItem)
    {
        // A tip already on screen is left as is; otherwise the tip text is wrapped at width 999
        // and shown at the clicked item.
        if (m_tipScript.GetShow() == false)
        {
            S_Tip_Tmp tmpData = GameDataDB.TipDB.GetData(30002);
            string text = TextMeshHelper.WarpWord(tmpData.TipText, 999);
            m_tipScript.ShowTip(text, uiItem.transform.position);
        }
    }

    #endregion
}
