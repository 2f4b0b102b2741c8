/*
 * Drives a singleton, prefab-built guild menu whose toggle group switches between three tab panels
 * by casting the selected index to ENUM_GUILD_TAG_TYPE. Awake picks the starting tab from whether
 * the role has a guild, and Start sizes the backgrounds and input mask to the screen and labels
 * the tabs. OpenEX may request the guild list under a ten-minute cooldown, refreshes the currency
 * panel and reapplies the current tab. Open and Close register and unregister the menu in the
 * app's mask and input-lock lists. CloseEX shuts the mercenary and citizen popups and moves the
 * hierarchy to the TouchDisabled layer.
 */
using UnityEngine;

[Prefab("Prefabs/HUD/Menu/GuildMenu")]
public class GUIGuildMenu : Singleton<GUIGuildMenu> {
    /// <summary>
    /// Start stretches its BoxCollider over the whole UI screen, and Update raycasts against it to
    /// dismiss the mercenary tip on a click.
    /// </summary>
    public GameObject m_InputMaskCollider;
    public GameObject m_GuildList;
    public GameObject m_MyGuild;
    public GuildMercenary m_GuildMercenary;
    public SearchGuildList m_SearchGuildList;
    public GuildDetail m_GuildDetail;
    public EditGuild m_EditGuild;
    public MyGuildDetail m_MyGuildDetail;
    public GameObject m_MercenaryListPosRef;
    public GameObject m_CitizenListPosRef;
    public MercenaryTipSprite m_MercenaryTip;
    public tk2dSlicedSprite m_Title1Sprite;
    public TextMesh m_TitleText;

    public tk2dSlicedSprite m_BG_Left;
    public tk2dSlicedSprite m_BG_Right;

    public GUIPropertyContent m_PropContScript;

    public tk2dUIItem m_CloseButton;
    public tk2dUIToggleButtonGroup m_ToggleButtonGroupTag;

    public tk2dCameraAnchor m_CameraAnchorUpperLeft;
    public tk2dCameraAnchor m_CameraAnchorUpperRight;
    private GuildSystem m_GuildSystem;
    /// <summary>
    /// Earliest UTC time OpenEX may request the guild list again; it starts at DateTime.MinValue,
    /// so the first open can always request.
    /// </summary>
    private System.DateTime m_CDTime_GetList;
    protected virtual void Awake()
    {
        m_GuildSystem = Project2App.instance.m_GuildSystem;
        m_ToggleButtonGroupTag.OnChange  += OnPressTagBtn;
        // A positive guildDBID is treated as membership: members start on tab 1, others on tab 0.
        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.guildDBID > 0)
        {
            m_ToggleButtonGroupTag.SelectedIndex = 1;
        }
        else
        {
            m_ToggleButtonGroupTag.SelectedIndex = 0;
        }        

        Camera screenCamera = Project2App.instance.mit2DSystem.GetGUICamera().ScreenCamera;
        m_CameraAnchorUpperLeft.AnchorCamera = screenCamera;
        // The title spans 80% of the UI width, so a width of 1280 gives 1024.
        m_Title1Sprite.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() *0.8f, m_Title1Sprite.dimensions.y);
        m_CameraAnchorUpperRight.AnchorCamera = screenCamera;

        m_TitleText.text = GameDataDB.StrID(3577);
    }
    void Start()
    {
        InitPos();
        BoxCollider co_box = m_InputMaskCollider.GetComponent<BoxCollider>();       
        co_box.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1.0f);

        // Each half-width background covers one side, so together they fill the screen.
        m_BG_Left.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() / 2.0f, SpriteHelper.GetScreenHeightForUI());
        m_BG_Right.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() / 2.0f, SpriteHelper.GetScreenHeightForUI());

        m_CloseButton.OnClickUIItem += OnCloseButtonClick;

        InitToogleTagTitle();
    }

    void Update()
    {
        // This runs only while the tip is visible and on the frame the left button goes down.
        if (m_MercenaryTip.GetShow() && Input.GetKeyDown(KeyCode.Mouse0))
        {
            Ray ray = ((Component)Project2App.instance.mit2DSystem.GetGUICamera()).camera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            // Collider.Raycast tests only this full-screen mask, so any click the ray reaches
            // hides the tip.
            if(m_InputMaskCollider.GetComponent<BoxCollider>().Raycast(ray, out hit, Mathf.Infinity))
            {
                m_MercenaryTip.SetHide();
            }
        }
    }

    public void InitToogleTagTitle()
    {
        // Labels the first three tabs from consecutive string IDs 3501 to 3503, so ToggleBtns
        // needs at least three entries.
        for (int i = 0; i < 3; i++)
        {
            Transform tagText = m_ToggleButtonGroupTag.ToggleBtns[i].transform.Find("Text");
            TextMesh tagMesh = tagText.GetComponent<TextMesh>();
            tagMesh.text = GameDataDB.StrID(3501 + i);
            tagText.GetComponent<MitShadowText>().UpdateFont();
        }

        // Members get a different label on tab 1 and see tab 2; for non-members tab 2 is hidden.
        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.guildDBID > 0)
        {
            Transform tagText = m_ToggleButtonGroupTag.ToggleBtns[1].transform.Find("Text");
            TextMesh tagMesh = tagText.GetComponent<TextMesh>();
            tagMesh.text = GameDataDB.StrID(3504);
            tagText.GetComponent<MitShadowText>().UpdateFont();

            m_ToggleButtonGroupTag.ToggleBtns[2].gameObject.SetActive(true);
        }
        else
        {
            m_ToggleButtonGroupTag.ToggleBtns[2].gameObject.SetActive(false);
        }
    }

    public override void OpenEX()
    {
        // The request goes out only when no default guild list is cached and the cooldown has
        // passed.
        if (m_GuildSystem.GetDefaultGuildListCount() == 0 && m_CDTime_GetList <= System.DateTime.UtcNow)
        {
            // The cooldown is set only when the request call returns true, so a failed call lets
            // the next open retry.
            if (JsonSlot_Guild.GetGuildList())
            {
                GUIWaitServerResponse.instance.Show();
                m_CDTime_GetList = System.DateTime.UtcNow;
                // Opening at 12:00 UTC blocks further requests until 12:10, even if the list is
                // still empty.
                m_CDTime_GetList = m_CDTime_GetList.AddMinutes(10);
            }
        }
        
        UpdatePropertyValue();
        // This reapplies the current selection so the panels and tab colours match before the menu
        // shows.
        OnPressTagBtn(m_ToggleButtonGroupTag);        
        
        // The object is activated before the text update below.
        gameObject.SetActive(true);

        if (m_ToggleButtonGroupTag.SelectedIndex == 1)
        {
            // 先 force update 一次，才會得到正確的 preferredHeight
            m_MyGuildDetail.m_DesTextMesh.ForceUpdate();
        }
        base.OpenEX();
    }
    public override void Open()
    {
        base.Open();
        // CloseEX later moves the hierarchy to the TouchDisabled layer.
        Mit2DUtility.ChangeLayersRecursively(transform, "GUI");

        // Close removes these entries, so every Open needs a matching Close.
        Project2App.instance.AddShowTranslucentMaskMenuList(this.gameObject);
        Project2App.instance.mapManager.AddLockInputMenuList(this.gameObject);

    }
    public override void OpenDone()
    {
    }
    public override void Close()
    {
        base.Close();
        // The scale is reset after base.Close so the next opening starts at unit scale.
        gameObject.transform.localScale = new Vector3(1, 1, 1);
        Project2App.instance.RemoveShowTranslucentMaskMenuList(this.gameObject);
        Project2App.instance.mapManager.RemoveLockInputMenuList(this.gameObject);
        
    }
    public override void CloseEX()
    {
        base.CloseEX();
        CloseDynamicUI();

        Mit2DUtility.ChangeLayersRecursively(transform, "TouchDisabled");
    }
    void OnEnable()
    {
    }
    void OnDisable()
    {
    }

    void CloseDynamicUI()
    {
        // Each popup is touched only if its singleton has woken and is active. This also runs on
        // every tab switch.
        if (GUIMercenaryListMenu.m_IsAwake && Singleton<GUIMercenaryListMenu>.instance.gameObject.activeInHierarchy)
        {
            GUIMercenaryListMenu.instance.Show(false);
        }

        if (GUICitizenListNew_Mini.m_IsAwake && Singleton<GUICitizenListNew_Mini>.instance.gameObject.activeInHierarchy)
        {
            Singleton<GUICitizenListNew_Mini>.instance.CloseEX();
        }
    }

    #region Update Prop Value
    void UpdatePropertyValue()
    {
        // Sets gold, soul (sp), diamond (item-mall points) and star chip directly, with no
        // animation, on each OpenEX.
        m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_GOLD, Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold);
        m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_SOUL, Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp);
        m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_DIAMOND, Project2App.instance.roleSystem.m_PlayerRoleData.GetItemMallPoint());
        m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_STAR_CHIP, Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.starChip);
    }
    #endregion Update Prop Value

    #region Update Animation
    /// <summary>
    /// An animated counterpart exists only for diamond and gold.
    /// </summary>
    public void UpdateDiamondWithAnimation(int value)
    {
        m_PropContScript.updateValueWithAnimation(ENU_PROPERTY.ENU_PROPERTY_DIAMOND, value);
    }
    public void UpdateGoldWithAnimation(int value)
    {
        m_PropContScript.updateValueWithAnimation(ENU_PROPERTY.ENU_PROPERTY_GOLD, value);
    }
    #endregion Update Animation

    #region ToggleButton and UI Handler   
    void OnCloseButtonClick(tk2dUIItem uiItem)
    {
        CloseEX();
    }
    void OnPressTagBtn(tk2dUIToggleButtonGroup toggleButtonGroup)
    {        
        // The selected tab's text is light RGB(235,230,220) and the others are grey
        // RGB(130,145,150).
        for (int i = 0; i < 3; i++)
        {
            if (i != toggleButtonGroup.SelectedIndex)
            {
                toggleButtonGroup.ToggleBtns[i].transform.Find("Text").GetComponent<TextMesh>().color = Mit2DUtility.ConvertRGBToColor(130, 145, 150);
            }
            else
            {
                toggleButtonGroup.ToggleBtns[i].transform.Find("Text").GetComponent<TextMesh>().color = Mit2DUtility.ConvertRGBToColor(235, 230, 220);
            }
        }

        // All panels and popups are hidden first, so only the chosen tab's panel remains.
        m_GuildList.SetActive(false);
        m_MyGuild.SetActive(false);
        m_GuildMercenary.gameObject.SetActive(false);
        CloseDynamicUI();

        switch ((ENUM_GUILD_TAG_TYPE)toggleButtonGroup.SelectedIndex)
        {
            case ENUM_GUILD_TAG_TYPE.GUILD_LIST:
                m_GuildList.SetActive(true);                
                break;
            case ENUM_GUILD_TAG_TYPE.MY_GUILD:
                m_MyGuild.SetActive(true);

                // Members see their guild's detail; non-members get the edit panel initialised
                // with null data.
                if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.guildDBID > 0)
                {
                    ShowMyGuildDetail();
                }
                else
                {
                    m_MyGuildDetail.gameObject.SetActive(false);
                    m_EditGuild.gameObject.SetActive(true);
                    m_EditGuild.InitUI(null);
                }
                break;
            case ENUM_GUILD_TAG_TYPE.MERCENARY:
                // The mercenary panel goes through Show() rather than a bare SetActive.
                m_GuildMercenary.Show();
                break;
        }        
    }

    public void SwitchToogleTag(ENUM_GUILD_TAG_TYPE tagType)
    {
        m_ToggleButtonGroupTag.SelectedIndex = (int)tagType;
        // The handler is called directly so the panels update after a switch made in code.
        OnPressTagBtn(m_ToggleButtonGroupTag);
    }

    public void ShowGuildList()
    {
        m_SearchGuildList.gameObject.SetActive(true);
        m_GuildDetail.gameObject.SetActive(false);        
    }
    public void ShowGuildDetail(S_GuildBaseData guildData)
    {
        m_SearchGuildList.gameObject.SetActive(false);
        m_GuildDetail.gameObject.SetActive(true);

        // The member list is initialised before the guild data is applied.
        m_GuildDetail.InitMemberList();
        m_GuildDetail.SetUIData(guildData);                
    }
    /// <summary>
    /// Fills the detail from the guild system's m_MyGuildData and hides the edit panel.
    /// </summary>
    public void ShowMyGuildDetail()
    {        
        m_MyGuildDetail.gameObject.SetActive(true);
        m_MyGuildDetail.InitMemberList();

        m_MyGuildDetail.SetUIData(Project2App.instance.m_GuildSystem.m_MyGuildData);
        m_EditGuild.gameObject.SetActive(false);
    }
    public void ShowEditGuild()
    {
        m_MyGuildDetail.gameObject.SetActive(false);
        m_EditGuild.gameObject.SetActive(true);

        // Unlike the tab handler's null, this passes the current guild data into the edit form.
        m_EditGuild.InitUI(Project2App.instance.m_GuildSystem.m_MyGuildData);
    }

    public void ShowTip(S_MercenaryIn mercenary, Vector3 pos)
    {
        // The tip stays up until Update sees a click on the input mask.
        m_MercenaryTip.ShowTip(mercenary, pos);
    }
    #endregion ToggleButton and UI Handler    
}
