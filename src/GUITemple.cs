/*
 * Runs the temple menu, where the player queues "god power" creations (prayers) and level upgrades
 * across five floating ball slots, and shows an info panel with costs and next-level stat deltas.
 * Open and most actions funnel into RefreshDataAll, which reloads the selected slot's template,
 * settles any finished timers, rebuilds the slots and the two scrolling queue lists, and redraws
 * the buttons and info panel. Timing state is shared with the role data: S_GodPower entries carry
 * createOrder, createTime, upgradeTime, nowCount and waitCount, with an epoch value meaning "not
 * running", and the completion methods mutate them directly. Buttons either send farm requests
 * straight away or open a confirm box. In that case m_GodPowerTemplate is set first and then read
 * back by the box's OK handler. The OK handler recomputes prices before sending an item-mall
 * purchase.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Loaded from the prefab path in the attribute and reached through
/// Singleton&lt;GUITemple&gt;.instance, which the handlers below also use when they add this menu
/// to the item mall's m_WaitCloseUIList.
/// </summary>
[PrefabAttribute("Prefabs/HUD/Menu/TempleMenu")]
public class GUITemple : Singleton<GUITemple>
{
    /// <summary>
    /// Selects Create or Upgrade mode. Nothing in this class assigns it; RefreshUI,
    /// RefreshPrayButton and RefreshCompleteButton branch on it, so it has to be set before Open.
    /// </summary>
    public ENUM_TempleShowType m_ShowType { get; set; }

    int m_LastGodPowerGUID;
    /// <summary>
    /// Index of the selected ball slot, 0 to BALLSLOT_COUNT - 1, starting at 0. It doubles as the
    /// key into the role's godPower dictionary and as the index into m_InfoGodPowerContent.
    /// </summary>
    int m_GodPowerGUID;

    /// <summary>
    /// Role data of the selected slot, copied from the slot in OnSlotButtonClick. It stays null
    /// until a slot is clicked, and while it is null RefreshPrayButton leaves every action
    /// disabled.
    /// </summary>
    S_GodPower m_GodPowerData;
    /// <summary>
    /// Template of the selected slot at its current level. RefreshDataAll, slot clicks and the
    /// *ButtonClick methods overwrite it before a confirm box opens, and every confirm-box OK
    /// handler returns early when it is null.
    /// </summary>
    S_GodPower_Tmp m_GodPowerTemplate;

    public tk2dUIItem m_CloseButton;

    /// <summary>
    /// Full-screen collider sized in Start; Update raycasts against it to hide an open tip on any
    /// click.
    /// </summary>
    public GameObject m_InputMaskCollider;

    public TextMesh m_TitleText;

    public tk2dCameraAnchor m_CameraAnchorUpperLeft;
    public tk2dSlicedSprite m_Title1Sprite;

    public GameObject m_propertyContent;
    /// <summary>
    /// Cached in Awake from m_propertyContent; shows gold, soul and diamond totals and is disabled
    /// by CloseEX and re-enabled by Close.
    /// </summary>
    GUIPropertyContent m_propContScript;

    public tk2dSpriteFromTexture m_BG_Left2;
    public tk2dSpriteFromTexture m_BG_Right2;

    /// <summary>
    /// The two side strips are sized in Start to 15% of the UI width and full UI height, e.g. 1920
    /// wide gives 288 each.
    /// </summary>
    public tk2dSlicedSprite m_BGLeftSideScaleSprite;
    public tk2dSlicedSprite m_BGRightSideScaleSprite;

    public tk2dCameraAnchor m_CameraAnchorUpperRight;
    public tk2dUIItem m_PrayAllButton;
    public tk2dSprite m_PrayAllSpriteDisable;
    public TextMesh m_PrayAllText;
    public TMPro.TextMeshPro m_PrayAllSoulText;
    public TextMesh m_PrayAllTime;

    public GameObject m_PrayButtonContent;
    public GameObject m_PrayButtonContent_StartPos;
    Vector3 m_PrayButtonContent_EndLocalPos;
    public tk2dUIItem m_InfoButton;
    public TextMesh m_InfoButtonText;
    public tk2dUIItem m_UpgradeButton;
    public tk2dSprite m_SoulSprite;
    public TextMesh m_NeedTempleLvText;
    public tk2dSprite m_UpgradeSpriteDisable;
    public TextMesh m_UpgradeText;
    public TMPro.TextMeshPro m_UpgradeSoulText;
    public tk2dUIItem m_PrayButton;
    public tk2dSprite m_PraySpriteDisable;
    public TextMesh m_PrayText;
    public TMPro.TextMeshPro m_PraySoulText;
    public GameObject m_PrayContent;
    public GameObject m_PrayContent_StartPos;
    Vector3 m_PrayContent_EndLocalPos;
    public TextMesh m_PrayDescText;
    public TextMesh m_UpgradeDescText;

    public GameObject m_CompleteContent;
    public tk2dUIItem m_CompleteButton;
    public tk2dSprite m_CompleteSpriteDisable;
    public TextMesh m_CompleteText;
    public TMPro.TextMeshPro m_CompleteGemText;
    public TextMesh m_AllRemainTimeText;

    public GameObject m_InfoContent;
    public tk2dUIItem m_InfoExitButton;
    public TMPro.TextMeshPro m_InfoLVValueText;
    public TextMesh m_InfoNameText;
    public tk2dSprite m_InfoSkillSprite;
    public SmartTextMesh m_InfoDescValueText;
    public TextMesh m_GodPowerCountText;
    public TextMesh m_GodPowerCountPlusText;
    public tk2dUIItem m_GodPowerCountSprite;
    public tk2dSprite m_GodPowerCountIcon;
    public TextMesh m_GodPower0Effect1Text;
    public TextMesh m_GodPower0Effect1PlusText;
    public tk2dUIItem m_GodPower0Effect1Sprite;
    public TextMesh m_GodPower1Effect1Text;
    public TextMesh m_GodPower1Effect1PlusText;
    public TextMesh m_GodPower1Effect2Text;
    public TextMesh m_GodPower1Effect2PlusText;
    public tk2dUIItem m_GodPower1Effect1Sprite;
    public tk2dUIItem m_GodPower1Effect2Sprite;
    public TextMesh m_GodPower2Effect1Text;
    public TextMesh m_GodPower2Effect1PlusText;
    public tk2dUIItem m_GodPower2Effect1Sprite;
    /// <summary>
    /// One panel per god power index; SetInfoData hides all and activates only entry
    /// [godPowerGUID], so the list needs an entry for every slot index that can be selected.
    /// </summary>
    public List<GameObject> m_InfoGodPowerContent = new List<GameObject>();
    public GameObject m_InfoNormalContent;
    public TMPro.TextMeshPro m_InfoPrayTimeText;
    public GameObject m_InfoUpgradeContent;
    public TextMesh m_InfoNeedText;
    public TMPro.TextMeshPro m_InfoPriceText;
    public TMPro.TextMeshPro m_InfoTimeText;
    public tk2dUIItem m_InfoLightingUpgradeButton;
    public tk2dSprite m_InfoLightingUpgradeSpriteDisable;
    public TextMesh m_InfoLightingUpgradeText;
    public TMPro.TextMeshPro m_InfoLightingUpgradeGemText;
    public tk2dUIItem m_InfoUpgradeButton;
    public tk2dSprite m_InfoUpgradeSpriteDisable;
    public TextMesh m_InfoUpgradeText;

    /// <summary>
    /// Filled by CreateSlot in slot order, so list index equals m_SlotGUID. m_NowPos is the
    /// carousel position that RotateSlot moves.
    /// </summary>
    private List<cUI_GodPowerBallSlot> m_BallSlotList = new List<cUI_GodPowerBallSlot>();

    /// <summary>
    /// Reference item that CreateSlot clones; each clone is named this item's name plus its index,
    /// which OnSlotButtonClick parses back and Update matches by name.
    /// </summary>
    public tk2dUIItem m_SlotRefObj;

    /// <summary>
    /// Number of ball slots cloned. It also indexes m_RefPosList entries 0 to 4, so every
    /// S_RefPosContent layout needs at least five sprites.
    /// </summary>
    const int BALLSLOT_COUNT = 5;

    public GUITipSprite m_tipScript;

    /// <summary>
    /// Create-mode and Upgrade-mode queue lists; RefreshUI shows only the scroll area for the
    /// current m_ShowType.
    /// </summary>
    public MyDynamicListController m_CreateDynamicListController;
    public MyDynamicListController m_UpgradeDynamicListController;

    /// <summary>
    /// Layouts of reference positions. CreateSlot picks a random layout for each slot
    /// independently, while RotateSlot moves balls along entry 0 only.
    /// </summary>
    public List<S_RefPosContent> m_RefTypeList = new List<S_RefPosContent>();

    #region DynamicList
    /// <summary>
    /// GUIDs of god powers with a nonzero createOrder, rebuilt by CollectShowData.
    /// RefreshPraySlotAll sorts it and hands it by reference to the create list controller as
    /// m_DisplayData.
    /// </summary>
    private List<int> m_CollectShowData_Create = new List<int>();
    /// <summary>
    /// GUIDs with createOrder 0 whose upgradeTime is set, i.e. the power under upgrade, shown in
    /// the upgrade list.
    /// </summary>
    private List<int> m_CollectShowData_Upgrade = new List<int>();
    #endregion

    /// <summary>
    /// Builds the slots and the list item pools once. Awake runs before OnEnable, so the pools
    /// exist when the scroll hooks are attached.
    /// </summary>
    protected virtual void Awake()
    {
        // CreateSlot must run before the pause below. Its floating tweens are registered with
        // gameObject.name as id, so the pause catches them and Open plays them again.
        CreateSlot();

        m_CreateDynamicListController.CreateListGraphics();
        m_UpgradeDynamicListController.CreateListGraphics();

        // Pause the corresponding animation. It will play when the object has been activated
        Holoville.HOTween.HOTween.Pause(gameObject.name);

        // Each stat sprite in the info panel opens its own tip.
        m_GodPowerCountSprite.OnClickUIItem += OnGodPowerCountSpriteClick;
        m_GodPower0Effect1Sprite.OnClickUIItem += OnGodPower0Effect1SpriteClick;
        m_GodPower1Effect1Sprite.OnClickUIItem += OnGodPower1Effect1SpriteClick;
        m_GodPower1Effect2Sprite.OnClickUIItem += OnGodPower1Effect2SpriteClick;
        m_GodPower2Effect1Sprite.OnClickUIItem += OnGodPower2Effect1SpriteClick;

        m_propContScript = m_propertyContent.GetComponent<GUIPropertyContent>();

        // Pressing the diamond add button closes this whole menu via Close.
        m_propContScript.m_DiamondAddBtn.OnClickUIItem += OnItemMallAddButtonClick;
    }

	/// <summary>
	/// Start runs after Awake, so the slots exist here. The last steps select slot 0 so the
	/// selection fields are filled before the first Open.
	/// </summary>
	void Start () 
    {
        InitPos();

        // Both corner anchors follow the GUI screen camera so the header and side buttons stay
        // pinned to the screen corners.
        Camera guiScreenCamera = Project2App.instance.mit2DSystem.GetGUICamera().ScreenCamera;

        m_CameraAnchorUpperLeft.AnchorCamera = guiScreenCamera;
        m_CameraAnchorUpperRight.AnchorCamera = guiScreenCamera;
        m_BGLeftSideScaleSprite.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() * 0.15f, SpriteHelper.GetScreenHeightForUI());
        m_BGRightSideScaleSprite.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() * 0.15f, SpriteHelper.GetScreenHeightForUI());

        BoxCollider boxCollider = m_InputMaskCollider.GetComponent<BoxCollider>();
        // The mask collider covers the whole UI area with depth 1, so any click on screen hits it
        // while a tip is shown.
        boxCollider.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1.0f);

        // Button and description labels come from the string table by ID.
        m_UpgradeText.text = GameDataDB.StrID(3302);
        m_PrayText.text = GameDataDB.StrID(3303);
        m_CompleteText.text = GameDataDB.StrID(107);
        m_PrayAllText.text = GameDataDB.StrID(3309);
        m_InfoLightingUpgradeText.text = GameDataDB.StrID(125);
        m_InfoUpgradeText.text = GameDataDB.StrID(109);

        m_PrayDescText.text = GameDataDB.StrID(3305);
        // After each text change on a label carrying MitShadowText, UpdateFont is called, here and
        // throughout the class.
        m_PrayDescText.GetComponent<MitShadowText>().UpdateFont();
        m_UpgradeDescText.text = GameDataDB.StrID(3306);
        m_UpgradeDescText.GetComponent<MitShadowText>().UpdateFont();

        m_InfoButtonText.text = GameDataDB.StrID(1011);

        m_CloseButton.OnClickUIItem += OnCloseButtonClick;
        // These handlers are attached in Start, unlike the tip sprites hooked in Awake.
        m_InfoButton.OnClickUIItem += OnInfoButtonClick;
        m_UpgradeButton.OnClickUIItem += OnUpgradeButtonClick;
        m_PrayButton.OnClickUIItem += OnPrayButtonClick;
        m_PrayAllButton.OnClickUIItem += OnPrayAllButtonClick;
        m_CompleteButton.OnClickUIItem += OnCompleteButtonClick;
        m_InfoExitButton.OnClickUIItem += OnInfoCloseButtonClick;
        m_InfoLightingUpgradeButton.OnClickUIItem += OnInfoLightingUpgradeButtonClick;
        m_InfoUpgradeButton.OnClickUIItem += OnInfoUpgradeButtonClick;

        // Selecting slot 0 copies its data and template into the selection fields. Its m_NowPos is
        // 0, so RotateSlot returns without moving anything.
        if (m_BallSlotList[0].m_Base != null)
            OnSlotButtonClick(m_BallSlotList[0].m_Base);

        // Title bar width is 80% of the UI width; its height is kept.
        m_Title1Sprite.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() * 0.8f, m_Title1Sprite.dimensions.y);
    }

    /// <summary>
    /// Implements click-away closing for the info panel and the tip. Both use raycasts on the GUI
    /// camera rather than tk2d events.
    /// </summary>
    void Update()
    {
        if (m_InfoContent.activeInHierarchy)
        {
            // While a purchase confirm box or an OK/Cancel box is on top, clicks belong to that
            // box and must not close the panel.
            if (Singleton<GUIItemMallConfirmBox>.instance.gameObject.activeInHierarchy)
                return;

            if (Singleton<GUIOKCancelBox>.instance.gameObject.activeInHierarchy)
                return;

            if (Input.GetKeyDown(KeyCode.Mouse0))
            {
                //check click info ui
                Ray guiRay = Project2App.instance.mit2DSystem.GetGUICamera().camera.ScreenPointToRay(Input.mousePosition);
                RaycastHit guiRayHit;
                // The panel closes unless the click lands on the panel itself or on a ball slot,
                // so picking another slot keeps it open and lets SetInfoData refresh it.
                bool bClose = true;
                if (m_InfoContent.GetComponent<BoxCollider>().Raycast(guiRay, out guiRayHit, float.PositiveInfinity))
                {
                    bClose = false;
                }

                tk2dUIItem uiItem = GUIExchangeInfo.RaycastForUIItem();
                if (uiItem != null)
                {
                    // Slot clones are named after m_SlotRefObj, so their names contain its name.
                    // Here the hit item's parent name is checked, e.g. a parent called "<base>2"
                    // gives index 0 and counts as a slot.
                    int iCheckIndex = uiItem.transform.parent.name.IndexOf(m_SlotRefObj.name);
                    if (iCheckIndex >= 0)
                    {
                        bClose = false;
                    }
                }

                if (bClose)
                    CloseInfo();
            }
        }

        // Any mouse press hitting the full-screen mask hides the tip. The mask spans the whole
        // screen, so effectively any click does.
        if (m_tipScript.GetShow())
        {
            if (Input.GetKeyDown(KeyCode.Mouse0))
            {
                //check click to close content
                Ray guiRay = Project2App.instance.mit2DSystem.GetGUICamera().camera.ScreenPointToRay(Input.mousePosition);
                RaycastHit guiRayHit;
                if (m_InputMaskCollider.GetComponent<BoxCollider>().Raycast(guiRay, out guiRayHit, float.PositiveInfinity))
                {
                    m_tipScript.SetHide();
                }
            }
        }
    }

    /// <summary>
    /// Scroll events drive each list controller's virtualised redraw; subscribed on enable and
    /// removed in OnDisable so repeated enable cycles do not stack handlers.
    /// </summary>
    void OnEnable()
    {
        // Hook to the scroll bar to update the sprites and labels based on scrolling mechanism
        m_CreateDynamicListController.m_ScrollableArea.OnScroll += m_CreateDynamicListController.OnScroll;
        m_UpgradeDynamicListController.m_ScrollableArea.OnScroll += m_UpgradeDynamicListController.OnScroll;
    }

    void OnDisable() {
        // Make sure we have released our hook back to the scroll bar
        m_CreateDynamicListController.m_ScrollableArea.OnScroll -= m_CreateDynamicListController.OnScroll;
        m_UpgradeDynamicListController.m_ScrollableArea.OnScroll -= m_UpgradeDynamicListController.OnScroll;
    }

    /// <summary>
    /// Order matters: data is refreshed before RefreshUI because RefreshUI reads
    /// m_GodPowerTemplate.GUID, which RefreshDataAll assigns.
    /// </summary>
    public override void Open()
    {
        // Switches the background track while the menu is open; Close switches to another track
        // ID.
        Project2App.instance.PlayBGMusicByGUID(10013);

        // Registers this menu with the map manager's input-lock list; Close removes it again.
        Project2App.instance.mapManager.AddLockInputMenuList(gameObject);

        UpdatePropertyValue();

        RefreshDataAll();
        // Starts the per-second building countdown when a creation or upgrade is running.
        RefreshBuildingTime();
        RefreshUI();

        // Resumes the floating ball tweens paused in Awake or Close.
        Holoville.HOTween.HOTween.Play(gameObject.name);

        base.Open();
    }

    /// <summary>
    /// Undoes what CloseEX disabled, pauses the tweens, hides the info panel, releases the input
    /// lock and restores the music.
    /// </summary>
    public override void Close()
    {
        base.Close();

        // CloseEX disables the close button and property bar, so they are re-enabled here for the
        // next opening.
        m_CloseButton.enabled = true;
        m_propContScript.SetEnable(true);

        // Pause the corresponding animation. It will play Forward when this object will be activated next time
        Holoville.HOTween.HOTween.Pause(gameObject.name);

        CloseInfo();

        Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);
        Project2App.instance.PlayBGMusicByGUID(10010);
    }

    /// <summary>
    /// Variant used by the close button: besides base.CloseEX it disables the close button and
    /// property bar until Close re-enables them.
    /// </summary>
    public override void CloseEX()
    {
        base.CloseEX();

        m_CloseButton.enabled = false;
        m_propContScript.SetEnable(false);
    }

    void OnItemMallAddButtonClick(tk2dUIItem uiItem)
    {
        Close();
    }

    /// <summary>
    /// Sets gold, soul (sp) and item-mall points without animation; UpdateSPNumber and
    /// UpdateItemMallPointNumber animate a single value instead.
    /// </summary>
    void UpdatePropertyValue()
    {
        m_propContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_GOLD, Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold);
        m_propContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_SOUL, Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp);
        m_propContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_DIAMOND, Project2App.instance.roleSystem.m_PlayerRoleData.GetItemMallPoint());
    }

    public void UpdateSPNumber(int Value)
    {
        m_propContScript.updateValueWithAnimation(ENU_PROPERTY.ENU_PROPERTY_SOUL, Value);
    }

    public void UpdateItemMallPointNumber(int Value)
    {
        m_propContScript.updateValueWithAnimation(ENU_PROPERTY.ENU_PROPERTY_DIAMOND, Value);
    }

    /// <summary>
    /// Clones m_SlotRefObj BALLSLOT_COUNT times, places each clone from a randomly chosen layout,
    /// wraps it in a cUI_GodPowerBallSlot and starts its floating tween.
    /// </summary>
    public void CreateSlot()
    {
        for (int i = 0; i < BALLSLOT_COUNT; ++i)
        {
            tk2dUIItem go = Instantiate(m_SlotRefObj) as tk2dUIItem;

            // Name suffix is the slot index; OnSlotButtonClick strips the base name to read it
            // back, e.g. "<base>3" gives 3.
            go.name = m_SlotRefObj.name + i;
            go.transform.parent = m_SlotRefObj.transform.parent;
            go.transform.localScale = m_SlotRefObj.transform.localScale;

            // Each slot draws its own random layout, so neighbouring balls may come from different
            // entries of m_RefTypeList.
            int random = UnityEngine.Random.Range(0, m_RefTypeList.Count);
            S_RefPosContent refPosContent = m_RefTypeList[random];

            Vector3 pos = new Vector3(refPosContent.m_RefPosList[i].gameObject.transform.localPosition.x, refPosContent.m_RefPosList[i].gameObject.transform.localPosition.y, 0);
            Vector3 scale = refPosContent.m_RefPosList[i].scale;

            // z is minus one tenth of scale.x, e.g. a scale of 2 gives z = -0.2, so larger balls
            // get lower z than smaller ones.
            go.transform.localPosition = new Vector3(pos.x, pos.y, -scale.x * 0.1f);

            cUI_GodPowerBallSlot _slot = new cUI_GodPowerBallSlot();
            _slot.Init(go);
            // m_SlotGUID is fixed and matches the list index; m_NowPos starts equal to it and
            // changes as RotateSlot turns the carousel.
            _slot.m_SlotGUID = i;
            _slot.m_NowPos = i;
            _slot.m_Base.OnClickUIItem += OnSlotButtonClick;

            // override
            _slot.m_ButtonGraphic.transform.localScale = scale;
            // Button graphic, arrow and sprite take the chosen layout's scale and sprite ID for
            // this position.
            _slot.m_ArrowContent.transform.localScale = scale;
            _slot.m_MainSprite.SetSprite(refPosContent.m_RefPosList[i].spriteId);

            // play floating animation
            Vector3 floatingPos = new Vector3(_slot.m_AnimContent.transform.localPosition.x, _slot.m_AnimContent.transform.localPosition.y + 8.0f, _slot.m_AnimContent.transform.localPosition.z);
            // Each ball bobs 8 units up and back over 1 second with a random 0 to 1 s start delay
            // so they do not move in sync; the tween id is gameObject.name so Awake, Open and
            // Close can pause and play them together.
            float delay = UnityEngine.Random.Range(0.0f, 1.0f);
            SpriteHelper.MoveToYoyo(_slot.m_AnimContent.transform, floatingPos, 1.0f, delay, gameObject.name);

            m_BallSlotList.Add(_slot);
        }

        // The reference item is hidden after cloning; the clones stay active.
        m_SlotRefObj.gameObject.SetActive(false);
    }

    /// <summary>
    /// Lets each ball slot reload its own display; SetData takes no arguments, so the slot looks up
    /// its data itself.
    /// </summary>
    public void RefreshSlot()
    {
        for (int i = 0; i < BALLSLOT_COUNT; ++i)
        {
            m_BallSlotList[i].SetData();
        }
    }

    /// <summary>
    /// Refreshes both queue lists and the completion and pray-all buttons, settles a finished
    /// timer, and manages its own once-per-second repeat while anything runs.
    /// </summary>
    public void RefreshPraySlotAll()
    {
        //Sort from low to high
        Mit2DUtility.InsertionSort(m_CollectShowData_Create, new TopPriorityComparer().Compare);
        // The controller receives the same list object, so CollectShowData's later Clear and Add
        // calls change what it displays.
        m_CreateDynamicListController.m_DisplayData = m_CollectShowData_Create;
        m_CreateDynamicListController.UpdateListGraphics();
        m_CreateDynamicListController.RefreshAllListObject();
        // Clamps the list's clicked index back to 0 if it went past the end and caches the GUID at
        // that index.
        m_CreateDynamicListController.InitBuildingGUID();

        //Sort from low to high
        Mit2DUtility.InsertionSort(m_CollectShowData_Upgrade, new TopPriorityComparer().Compare);
        // CollectShowData only adds createOrder-0 entries here, so every comparison returns 0 and
        // the sort leaves this list in insertion order.
        m_UpgradeDynamicListController.m_DisplayData = m_CollectShowData_Upgrade;
        m_UpgradeDynamicListController.UpdateListGraphics();
        m_UpgradeDynamicListController.RefreshAllListObject();
        m_UpgradeDynamicListController.InitBuildingGUID();

        //complete 購買全部完成by鑽石
        RefreshCompleteButton();

        //購買全部神力by鑽石
        RefreshPrayAllButton();

        // Upgrade is checked first; with the else-if, a finished creation is not settled here
        // while an upgrade is running.
        if (Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerUpgrading())
        {
            int godPowerGUID = -1;
            TimeSpan tsnow = new TimeSpan();
            foreach (var god in Project2App.instance.roleSystem.GetRoleData().godPower)
            {
                // First dictionary entry whose upgradeTime is later than the epoch sentinel counts
                // as the running upgrade.
                if (god.Value.upgradeTime > new DateTime(1970, 1, 1))
                {
                    //use local time
                    tsnow = Mit2DUtility.ElapsedTime(god.Value.upgradeTime);
                    godPowerGUID = god.Key;
                    break;
                }
            }

            S_GodPower_Tmp godPower = GetGodPowerTemplate(godPowerGUID);
            if (godPower == null)
            {
                Debug.Log("無法取得神力樣版");
            }
            else if (godPower != null)
            {
                // Strictly greater: with UpgradeTime 600, elapsed 600.0 s waits, 600.1 s
                // completes. GodPowerUpgradeComplete ends in RefreshDataAll, which calls this
                // method again.
                if (tsnow.TotalSeconds > godPower.UpgradeTime)
                {
                    GodPowerUpgradeComplete();
                }
            }
        }
        else if(Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerCreating())
        {
            // Finds the first entry with a set createTime, which may differ from the head of queue
            // that GodPowerCreateProcess uses.
            int godPowerGUID = -1;
            TimeSpan tsnow = new TimeSpan();
            foreach (var god in Project2App.instance.roleSystem.GetRoleData().godPower)
            {
                if (god.Value.createTime > new DateTime(1970, 1, 1))
                {
                    //use local time
                    tsnow = Mit2DUtility.ElapsedTime(god.Value.createTime);
                    godPowerGUID = god.Key;
                    break;
                }
            }

            S_GodPower_Tmp godPower = GetGodPowerTemplate(godPowerGUID);
            if (godPower == null)
            {
                Debug.Log("無法取得神力樣版");
            }
            else if (godPower != null)
            {
                if (tsnow.TotalSeconds > godPower.CreateTime)
                {
                    // A zero span credits exactly one unit with no carried-over time, then
                    // reschedules the next check and redraws everything, which re-enters this
                    // method.
                    GodPowerCreateComplete(new TimeSpan(0));

                    GodPowerCreateProcessInvoke();

                    RefreshDataAll();
                }
            }
        }
        
        //自動刷新時間
        if (!Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerUpgrading() && !Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerCreating())
        {
            // Nothing running: stop the repeat. Otherwise start a 1 s repeat after 0.9 s unless
            // one is already pending, so repeated calls do not stack timers.
            CancelInvoke("RefreshPraySlotAll");
        }
        else if(!IsInvoking("RefreshPraySlotAll"))
        {
            InvokeRepeating("RefreshPraySlotAll", 0.9f, 1.0f);
        }
    }

    /// <summary>
    /// Pushes the remaining time to the temple building on the map and keeps itself repeating each
    /// second while a creation or upgrade runs.
    /// </summary>
    public void RefreshBuildingTime()
    {
        // Without temple building data there is nothing to update and the repeat is not managed.
        S_BuildingData currentBuildingData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple);
        if (currentBuildingData == null)
            return;

        // Skipped when Project2App.instance.CorrectionTime is exactly zero seconds; the repeat
        // logic below still runs.
        if (Project2App.instance.CorrectionTime.TotalSeconds != 0)
        {
            TimeSpan remainTimeSpan = new TimeSpan();

            if (currentBuildingData != null)
            {
                // An upgrade's remaining time takes precedence. During creation the total
                // remaining seconds of the whole queue are shown. Otherwise the span stays zero.
                if (Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerUpgrading())
                {
                    remainTimeSpan = GetGodPowerUpgradeRemainTime();
                }
                else if (Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerCreating())
                {
                    int remainSec = Project2App.instance.roleSystem.GetRoleData().CalTotalGPCreateRemainTime();
                    remainTimeSpan = new TimeSpan(0, 0, remainSec);
                }

                Building building =
                    Project2App.instance.mapManager.FindBuilding(currentBuildingData.guid);

                if (building != null)
                    building.SetUpdateTime(remainTimeSpan);
            }
        }

        //自動刷新時間
        if (!Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerUpgrading() && !Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerCreating())
        {
            // Same self-scheduling as RefreshPraySlotAll, with a 1.0 s first delay.
            CancelInvoke("RefreshBuildingTime");
        }
        else if(!IsInvoking("RefreshBuildingTime"))
        {
            InvokeRepeating("RefreshBuildingTime", 1.0f, 1.0f);
        }
    }

    /// <summary>
    /// Gives feedback on slot selection by pulsing three buttons to 1.1 by 1.2 over 0.1 s; only the
    /// info button's tween calls OnScaleComplete, which scales all three back.
    /// </summary>
    public void ScaleButton()
    {
        // Disabled first, then RefreshPrayButton re-enables them where the rules allow.
        m_UpgradeButton.enabled = false;
        m_PrayButton.enabled = false;

        RefreshPrayButton();

        Hashtable option = new Hashtable();
        option.Add("x", 1.1f);
        option.Add("y", 1.2f);
        option.Add("time", 0.1f);
        option.Add("easetype", iTween.EaseType.linear);
        // iTween sends this message name to this.gameObject when the info button's pulse ends.
        option.Add("oncomplete", "OnScaleComplete");
        option.Add("oncompletetarget", this.gameObject);

        iTween.ScaleTo(m_InfoButton.gameObject, option);

        option = new Hashtable();
        option.Add("x", 1.1f);
        option.Add("y", 1.2f);
        option.Add("time", 0.1f);
        option.Add("easetype", iTween.EaseType.linear);

        iTween.ScaleTo(m_UpgradeButton.gameObject, option);

        option = new Hashtable();
        option.Add("x", 1.1f);
        option.Add("y", 1.2f);
        option.Add("time", 0.1f);
        option.Add("easetype", iTween.EaseType.linear);

        iTween.ScaleTo(m_PrayButton.gameObject, option);
    }

    /// <summary>
    /// Returns all three buttons to scale 1 over 0.1 s, ending the pulse started by ScaleButton.
    /// </summary>
    public void OnScaleComplete()
    {
        Hashtable option = new Hashtable();
        option.Add("x", 1.0f);
        option.Add("y", 1.0f);
        option.Add("time", 0.1f);
        option.Add("easetype", iTween.EaseType.linear);

        iTween.ScaleTo(m_InfoButton.gameObject, option);

        option = new Hashtable();
        option.Add("x", 1.0f);
        option.Add("y", 1.0f);
        option.Add("time", 0.1f);
        option.Add("easetype", iTween.EaseType.linear);

        iTween.ScaleTo(m_UpgradeButton.gameObject, option);

        option = new Hashtable();
        option.Add("x", 1.0f);
        option.Add("y", 1.0f);
        option.Add("time", 0.1f);
        option.Add("easetype", iTween.EaseType.linear);

        iTween.ScaleTo(m_PrayButton.gameObject, option);
    }

    /// <summary>
    /// Sets the enabled state, costs, colours and visibility of the upgrade, pray and info buttons
    /// for the selected slot. Everything starts disabled and is switched on case by case.
    /// </summary>
    public void RefreshPrayButton()
    {
        // Before any template is known, the buttons keep whatever state they had.
        if (m_GodPowerTemplate == null)
        {
            return;
        }

        m_UpgradeButton.enabled = false;
        m_PrayButton.enabled = false;

        m_UpgradeSpriteDisable.gameObject.SetActive(true);
        m_PraySpriteDisable.gameObject.SetActive(true);

        // With no slot data, both buttons stay disabled and the GUID-based visibility checks below
        // are skipped.
        if (m_GodPowerData != null)
        {
            // Costs use thousands separators, e.g. 12500 shows as "12,500".
            m_UpgradeSoulText.text = string.Format("{0:N0}", m_GodPowerTemplate.UpgradeCost);
            m_UpgradeSoulText.gameObject.SetActive(true);
            m_SoulSprite.gameObject.SetActive(true);
            m_NeedTempleLvText.gameObject.SetActive(false);
            m_PraySoulText.text = string.Format("{0:N0}", m_GodPowerTemplate.CreateCost);

            // Red when the player's soul is below the cost, e.g. cost 1500 with 1200 soul; white
            // otherwise.
            if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp < m_GodPowerTemplate.UpgradeCost) 
            {
                m_UpgradeSoulText.faceColor = new Color(1.0f, 0f, 0f);
            }
            else
            {
                m_UpgradeSoulText.faceColor = new Color(1.0f, 1.0f, 1.0f);
            }

            if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp < m_GodPowerTemplate.CreateCost)
            {
                m_PraySoulText.faceColor = new Color(1.0f, 0f, 0f);
            }
            else
            {
                m_PraySoulText.faceColor = new Color(1.0f, 1.0f, 1.0f);
            }

            // Owned means the temple unit level has reached the EnableLv of this power's
            // current-level template.
            bool bOwn = GetIsOwnGodPower(m_GodPowerGUID);
            if (bOwn)
            {
                S_BuildingData currentBuildingData =
                Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple);

                if (currentBuildingData == null)
                {
                    Debug.Log("無法取得神殿建築物資料");
                    return;
                }

                // The temple unit template supplies the temple level that is compared against each
                // power's EnableLv.
                S_Unit_Tmp currentUnitTmp = GUIInfoAndUpgrade.GetUnitTemplateByBuildingGUID(currentBuildingData.guid);
                if (currentUnitTmp == null)
                {
                    return;
                }

                // Upgrade is offered when no upgrade runs (-1) or another slot is upgrading. The
                // slot currently upgrading keeps its button disabled.
                int nowUpgrade = GetGPUpgradePos();
                if (nowUpgrade == -1 || nowUpgrade != m_GodPowerGUID)
                {
                    // Level 10 is the top; GetGodPowerTemplate returns null for any level above
                    // 10.
                    if (m_GodPowerData.lv < 10)
                    {
                        m_UpgradeButton.enabled = true;
                        m_UpgradeSpriteDisable.gameObject.SetActive(false);
                        m_UpgradeText.color = Mit2DUtility.ConvertRGBToColor(212, 197, 175);

                        S_GodPower godPower = Project2App.instance.roleSystem.GetRoleData().GetGodPower_ByPos(m_GodPowerGUID);
                        if (godPower == null)
                        {
                            Debug.Log("無法取得神力資料");
                            return;
                        }

                        // Template of the next level, e.g. current lv 3 asks for level 4.
                        S_GodPower_Tmp currentTmp = GetGodPowerTemplate(m_GodPowerGUID, godPower.lv + 1);
                        if (currentTmp == null)
                        {
                            Debug.Log("無法取得神力樣版");
                            return;
                        }

                        // If the temple is too low for the next level, the soul price is replaced
                        // by a required-level message; the button stays enabled from above.
                        if (currentUnitTmp.Level < currentTmp.EnableLv)
                        {
                            m_UpgradeSoulText.gameObject.SetActive(false);
                            m_SoulSprite.gameObject.SetActive(false);
                            m_NeedTempleLvText.gameObject.SetActive(true);
                            m_NeedTempleLvText.text = string.Format(GameDataDB.StrID(3308), currentTmp.EnableLv);
                            m_NeedTempleLvText.gameObject.GetComponent<MitShadowText>().UpdateFont();
                        }
                    }
                }

                // Pray is allowed while owned plus queued units are below MaxHeap, e.g. 3 owned
                // plus 1 queued against MaxHeap 5 is allowed, 4 plus 1 is not.
                if (m_GodPowerData.nowCount + m_GodPowerData.waitCount < m_GodPowerTemplate.MaxHeap)
                {
                    m_PrayButton.enabled = true;
                    m_PraySpriteDisable.gameObject.SetActive(false);
                    m_PrayText.color = Mit2DUtility.ConvertRGBToColor(212, 197, 175);
                }
                else
                {
                    // White marks a disabled label and the tan RGB (212, 197, 175) an enabled one,
                    // throughout this class.
                    m_PrayText.color = Mit2DUtility.ConvertRGBToColor(255, 255, 255);
                }
            }
            else
            {
                m_PrayText.color = Mit2DUtility.ConvertRGBToColor(255, 255, 255);
                m_UpgradeText.color = Mit2DUtility.ConvertRGBToColor(255, 255, 255);
            }

            // Only the button for the current mode is toggled; templates with a GUID above 40 hide
            // it, and RefreshUI applies the same cut.
            if (m_ShowType == ENUM_TempleShowType.Upgrade)
            {
                if (m_GodPowerTemplate.GUID <= 40)
                    m_UpgradeButton.gameObject.SetActive(true);
                else
                    m_UpgradeButton.gameObject.SetActive(false);
            }

            if (m_ShowType == ENUM_TempleShowType.Create)
            {
                if (m_GodPowerTemplate.GUID <= 40)
                    m_PrayButton.gameObject.SetActive(true);
                else
                    m_PrayButton.gameObject.SetActive(false);
            }

            if (m_GodPowerTemplate.GUID <= 40)
                m_InfoButton.gameObject.SetActive(true);
            else
                m_InfoButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the gem-priced "finish now" control for whatever runs in the current mode. It resets
    /// to hidden and disabled first, so every early return leaves it off.
    /// </summary>
    public void RefreshCompleteButton()
    {
        m_CompleteButton.enabled = false;
        m_CompleteGemText.text = "0";
        m_CompleteGemText.color = Color.white;
        m_CompleteContent.SetActive(false);
        m_AllRemainTimeText.gameObject.SetActive(false);

        m_CompleteSpriteDisable.gameObject.SetActive(true);

        if (!Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerUpgrading() && !Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerCreating())
        {
            return;
        }

        if (Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerUpgrading())
        {
            // A running upgrade is only offered in Upgrade mode; in Create mode the control stays
            // hidden.
            if (m_ShowType != ENUM_TempleShowType.Upgrade)
                return;

            int godPowerGUID = -1;
            TimeSpan tsnow = new TimeSpan();
            foreach (var god in Project2App.instance.roleSystem.GetRoleData().godPower)
            {
                // Same first-match scan as GetGPUpgradePos, here also measuring elapsed time.
                if (god.Value.upgradeTime > new DateTime(1970, 1, 1))
                {
                    //use local time
                    tsnow = Mit2DUtility.ElapsedTime(god.Value.upgradeTime);
                    godPowerGUID = god.Key;
                    break;
                }
            }

            S_GodPower_Tmp godPower = GetGodPowerTemplate(godPowerGUID);
            if (godPower == null)
            {
                Debug.Log("無法取得神力樣版");
            }
            else if (godPower != null)
            {
                TimeSpan totalTimeSpan = new TimeSpan(0, 0, godPower.UpgradeTime);
                // Remaining time is UpgradeTime minus elapsed, e.g. 3600 s minus 1000.5 s leaves
                // 2599.5 s, priced as 2599 s after flooring.
                TimeSpan tsremain = totalTimeSpan - tsnow;

                int PriceGem = 0;
                // Converts the remaining seconds to a gem price through the shared resource-price
                // table.
                C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, Mathf.FloorToInt((float)tsremain.TotalSeconds), ref PriceGem);
                int useGemCount = (int)PriceGem;

                m_CompleteGemText.text = string.Format("{0:N0}", useGemCount);
                m_CompleteGemText.color = Color.white;

                // Red face colour when the player's item-mall points cannot cover the price.
                if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < useGemCount)
                    m_CompleteGemText.faceColor = Color.red;
                else
                    m_CompleteGemText.faceColor = Color.white;

                m_AllRemainTimeText.text = Mit2DUtility.TimeSpanToString(tsremain);
                m_CompleteButton.enabled = true;
                m_AllRemainTimeText.gameObject.SetActive(true);

                m_CompleteSpriteDisable.gameObject.SetActive(false);

                // The button is enabled even for a zero price; only the gem display depends on a
                // positive price.
                if (useGemCount > 0)
                {
                    m_CompleteContent.SetActive(true);
                }
            }
        }
        else if (Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerCreating())
        {
            if (m_ShowType != ENUM_TempleShowType.Create)
                return;

            // Creation is priced on the whole queue's remaining seconds, not just the head unit.
            int tstotalsec = Project2App.instance.roleSystem.GetRoleData().CalTotalGPCreateRemainTime();

            int PriceGem = 0;
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, tstotalsec, ref PriceGem);
            int useGemCount = (int)PriceGem;

            m_CompleteGemText.text = string.Format("{0:N0}", useGemCount);
            m_CompleteGemText.color = Color.white;

            if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < useGemCount)
                m_CompleteGemText.faceColor = Color.red;
            else
                m_CompleteGemText.faceColor = Color.white;

            m_AllRemainTimeText.text = Mit2DUtility.TimeSpanToString(tstotalsec);
            m_CompleteButton.enabled = true;
            m_AllRemainTimeText.gameObject.SetActive(true);

            m_CompleteSpriteDisable.gameObject.SetActive(false);

            if (useGemCount > 0)
            {
                m_CompleteContent.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Prices "pray all" as the soul cost of filling every owned power up to MaxHeap, and shows the
    /// matching total time.
    /// </summary>
    public void RefreshPrayAllButton()
    {
        int prayAllCost = GetGodPowerCreateAllCost();

        m_PrayAllButton.enabled = false;
        m_PrayAllSpriteDisable.gameObject.SetActive(true);
        m_PrayAllSoulText.text = "0";

        // Enabled only when something can still be filled; a cost of 0 means every owned power is
        // full.
        if (prayAllCost > 0)
        {
            m_PrayAllButton.enabled = true;
            m_PrayAllSpriteDisable.gameObject.SetActive(false);
            m_PrayAllSoulText.text = string.Format("{0:N0}", prayAllCost);
            m_PrayAllText.color = Mit2DUtility.ConvertRGBToColor(212, 197, 175);
        }
        else
        {
            m_PrayAllText.color = Mit2DUtility.ConvertRGBToColor(255, 255, 255);
        }

        // With a cost of 0 the comparison holds, so the disabled button shows a white "0".
        if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp >= prayAllCost)
        {
            m_PrayAllSoulText.faceColor = new Color(1.0f, 1.0f, 1.0f);
        }
        else
        {
            m_PrayAllSoulText.faceColor = new Color(1.0f, 0f, 0f);
        }

        // Total fill time in seconds, e.g. 2 missing units at 60 s each show 120 s; hidden when 0.
        int allTime = GetGodPowerCreateAllTime();
        if (allTime > 0)
        {
            m_PrayAllTime.gameObject.SetActive(true);
            m_PrayAllTime.text = Mit2DUtility.TimeSpanToString(allTime);
        }
        else
        {
            m_PrayAllTime.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Central refresh used after most state changes. It bails out early when the selected slot has
    /// no template, leaving the rest of the UI as it was.
    /// </summary>
    public void RefreshDataAll()
    {
        m_GodPowerTemplate = GetGodPowerTemplate(m_GodPowerGUID);
        if (m_GodPowerTemplate == null)
        {
            Debug.Log("無法取得神力樣版");
            return;
        }

        // Settles a finished head-of-queue creation first. On completion that path calls
        // RefreshDataAll again, and the recursion ends once the head is no longer overdue.
        GodPowerCreateProcess();

        RefreshSlot();

        // Must run before RefreshPraySlotAll, which sorts and displays the lists built here.
        CollectShowData();

        RefreshPraySlotAll();
        RefreshPrayButton();
        RefreshCompleteButton();
        RefreshPrayAllButton();

        // Keeps the info panel on the selected slot, in normal (non-upgrade) view.
        SetInfoData(m_GodPowerGUID, false);
    }

    /// <summary>
    /// Shows only the buttons, list and background of the current mode; the pray-all button exists
    /// only in Create mode.
    /// </summary>
    public void RefreshUI()
    {
        m_UpgradeButton.gameObject.SetActive(false);
        m_PrayButton.gameObject.SetActive(false);
        m_PrayAllButton.gameObject.SetActive(false);

        m_CreateDynamicListController.m_ScrollableArea.gameObject.SetActive(false);
        m_UpgradeDynamicListController.m_ScrollableArea.gameObject.SetActive(false);

        Color textureColor = Color.white;
        switch (m_ShowType)
        {
            // Create mode: pray button only for templates with GUID up to 40, pray-all always,
            // plus the create list.
            case ENUM_TempleShowType.Create:
                m_TitleText.text = GameDataDB.StrID(3303);

                if (m_GodPowerTemplate.GUID <= 40)
                {
                    m_PrayButton.gameObject.SetActive(true);
                }

                m_PrayAllButton.gameObject.SetActive(true);
                m_CreateDynamicListController.m_ScrollableArea.gameObject.SetActive(true);

                // Background loads through the texture manager and arrives in SetBgTexture.
                Project2App.instance.m_TextureManager.DoPreLoadTexture("S_BG_Pray", SetBgTexture);
                break;
            // Upgrade mode shows the upgrade button under the same GUID rule and the upgrade list;
            // pray-all stays hidden.
            case ENUM_TempleShowType.Upgrade:
                m_TitleText.text = GameDataDB.StrID(3302);

                textureColor = Mit2DUtility.ConvertRGBToColor(128, 255, 224);
                if (m_GodPowerTemplate.GUID <= 40)
                {
                    m_UpgradeButton.gameObject.SetActive(true);
                }

                m_UpgradeDynamicListController.m_ScrollableArea.gameObject.SetActive(true);
                Project2App.instance.m_TextureManager.DoPreLoadTexture("S_BG_Upgrade", SetBgTexture);
                break;
            default:
                break;
        }

        m_TitleText.gameObject.GetComponent<MitShadowText>().UpdateFont();
    }

    /// <summary>
    /// Both background halves are built from the same texture with one pixel per unit, centred on
    /// their anchors.
    /// </summary>
    private void SetBgTexture(Texture texture)
    {
        m_BG_Left2.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1.0f), texture, tk2dBaseSprite.Anchor.MiddleCenter);
        m_BG_Right2.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1.0f), texture, tk2dBaseSprite.Anchor.MiddleCenter);
    }

    /// <summary>
    /// Uses the player's current level for the slot; -1 tells the overload to keep that level.
    /// </summary>
    public static S_GodPower_Tmp GetGodPowerTemplate(int godPowerGUID)
    {
        return GetGodPowerTemplate(godPowerGUID, -1);
    }

    /// <summary>
    /// Builds the template ID from slot and level. Levels above 10 return null, which callers treat
    /// as "no next level".
    /// </summary>
    public static S_GodPower_Tmp GetGodPowerTemplate(int godPowerGUID, int TargetLv)
    {
        if (TargetLv > 10)
        {
            return null;
        }

        // A slot with no role entry is treated as level 1.
        int currentLv = 1;
        S_GodPower god = Project2App.instance.roleSystem.GetRoleData().GetGodPower_ByPos(godPowerGUID);
        if (god != null)
        {
            currentLv = god.lv;
        }

        // An explicit TargetLv replaces the current level; -1 keeps it.
        if (TargetLv != -1)
        {
            currentLv = TargetLv;
        }

        //id格式 = 代表本體的Pos + 神力等級
        int templateID = (godPowerGUID + 1) * 10 + currentLv;
        // ID is (slot + 1) * 10 + level, e.g. slot 0 at level 1 is 11 and slot 4 at level 10 is
        // 60.
        S_GodPower_Tmp godPower = GameDataDB.GodPowerDB.GetData(templateID);
        if (godPower == null)
        {
            return null;
        }

        return godPower;
    }

    /// <summary>
    /// True when the temple unit level reaches the EnableLv of the power's current-level template,
    /// e.g. EnableLv 5 with temple level 4 gives false. Missing building, unit or template data
    /// also gives false.
    /// </summary>
    public static bool GetIsOwnGodPower(int godPowerGUID)
    {
        S_BuildingData currentBuildingData =
                Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple);
        if (currentBuildingData == null)
        {
            Debug.Log("無法取得神殿建築物資料");
            return false;
        }

        S_Unit_Tmp currentUnitTmp = GUIInfoAndUpgrade.GetUnitTemplateByBuildingGUID(currentBuildingData.guid);
        if (currentUnitTmp == null)
        {
            return false;
        }

        bool bOwn = false;
        int currentLv = 1;

        S_GodPower god = Project2App.instance.roleSystem.GetRoleData().GetGodPower_ByPos(godPowerGUID);
        if (god != null)
        {
            currentLv = god.lv;
        }

        //id格式 = 代表本體的Pos + 神力等級
        int templateID = (godPowerGUID + 1) * 10 + currentLv;
        S_GodPower_Tmp godPower = GameDataDB.GodPowerDB.GetData(templateID);
        if (godPower == null)
        {
            Debug.Log("無法取得神力樣版");
            return false;
        }

        if (currentUnitTmp.Level >= godPower.EnableLv)
        {
            bOwn = true;
        }

        return bOwn;
    }

    /// <summary>
    /// Returns the key of the first dictionary entry with a set upgradeTime, in enumeration order,
    /// or -1 when no upgrade runs.
    /// </summary>
    public static int GetGPUpgradePos()
    {
        int godPowerGUID = -1;
        foreach (var god in Project2App.instance.roleSystem.GetRoleData().godPower)
        {
            if (god.Value.upgradeTime > new DateTime(1970, 1, 1))
            {
                godPowerGUID = god.Key;
                break;
            }
        }

        return godPowerGUID;
    }

    /// <summary>
    /// Template of the upgrading slot at its current level, not the level it is heading to; null
    /// when nothing upgrades or the lookup fails.
    /// </summary>
    public static S_GodPower_Tmp GetUpgradeGodPower()
    {
        int godPowerGUID = GetGPUpgradePos();
        if (godPowerGUID == -1)
        {
            return null;
        }

        S_GodPower_Tmp godPower = GetGodPowerTemplate(godPowerGUID);
        if (godPower == null)
        {
            Debug.Log("無法取得神力樣版");
        }

        return godPower;
    }

    /// <summary>
    /// Template of the slot at the head of the creation queue, or null when nothing is queued.
    /// </summary>
    public static S_GodPower_Tmp GetHighestCreateOrderGodPower()
    {
        int godPowerGUID = Project2App.instance.roleSystem.GetRoleData().GetGPHighestCreateOrderPos();
        if (godPowerGUID == -1)
        {
            return null;
        }

        S_GodPower_Tmp godPower = GetGodPowerTemplate(godPowerGUID);
        if (godPower == null)
        {
            Debug.Log("無法取得神力樣版");
        }

        return godPower;
    }

    /// <summary>
    /// Remaining seconds of the running upgrade, zero when none runs. Once overdue the result is
    /// negative; the callers that schedule check for a positive value.
    /// </summary>
    public static TimeSpan GetGodPowerUpgradeRemainTime()
    {
        TimeSpan remainTimeSpan = new TimeSpan(0);

        if (!Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerUpgrading())
        {
            return remainTimeSpan;
        }

        int godPowerGUID = -1;
        TimeSpan tsnow = new TimeSpan();
        // Elapsed time is measured from the stored upgradeTime of the first running entry.
        foreach (var god in Project2App.instance.roleSystem.GetRoleData().godPower)
        {
            if (god.Value.upgradeTime > new DateTime(1970, 1, 1))
            {
                //use local time
                tsnow = Mit2DUtility.ElapsedTime(god.Value.upgradeTime);
                godPowerGUID = god.Key;
                break;
            }
        }

        S_GodPower_Tmp godPower = GetGodPowerTemplate(godPowerGUID);
        if (godPower == null)
        {
            Debug.Log("無法取得神力樣版");
        }
        else if (godPower != null)
        {
            TimeSpan totalTimeSpan = new TimeSpan(0, 0, godPower.UpgradeTime);
            // E.g. UpgradeTime 600 with 200 s elapsed leaves 400 s.
            remainTimeSpan = totalTimeSpan - tsnow;
        }

        return remainTimeSpan;
    }

    /// <summary>
    /// Remaining time of the single unit being created at the head of the queue;
    /// CalTotalGPCreateRemainTime covers the whole queue instead.
    /// </summary>
    public static TimeSpan GetGodPowerCreateRemainTime()
    {
        TimeSpan remainTimeSpan = new TimeSpan(0);

        if (!Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerCreating())
        {
            return remainTimeSpan;
        }

        int godPowerGUID = -1;
        TimeSpan tsnow = new TimeSpan();
        foreach (var god in Project2App.instance.roleSystem.GetRoleData().godPower)
        {
            // Only the entry with createOrder 1 is timed.
            if (god.Value.createOrder != 1)
                continue;

            if (god.Value.createTime > new DateTime(1970, 1, 1))
            {
                //use local time
                tsnow = Mit2DUtility.ElapsedTime(god.Value.createTime);
                godPowerGUID = god.Key;
                break;
            }
        }

        S_GodPower_Tmp godPower = GetGodPowerTemplate(godPowerGUID);
        if (godPower == null)
        {
            Debug.Log("無法取得神力樣版");
        }
        else if (godPower != null)
        {
            TimeSpan totalTimeSpan = new TimeSpan(0, 0, godPower.CreateTime);
            remainTimeSpan = totalTimeSpan - tsnow;
        }

        return remainTimeSpan;
    }

    /// <summary>
    /// Sums, over owned powers not yet full, the missing units times CreateCost, e.g. MaxHeap 5, 2
    /// owned, 1 queued and cost 100 adds 2 * 100 = 200.
    /// </summary>
    public static int GetGodPowerCreateAllCost()
    {
        int cost = 0;

        foreach (var god in Project2App.instance.roleSystem.GetRoleData().godPower)
        {
            // Powers the temple level has not unlocked contribute nothing.
            bool bOwn = GetIsOwnGodPower(god.Key);
            if (!bOwn)
                continue;

            S_GodPower_Tmp godPower = GetGodPowerTemplate(god.Key);
            if (godPower == null)
            {
                Debug.Log("無法取得神力樣版");
                continue;
            }

            // Queued units count as filled, so they are not charged twice.
            int nowcount = god.Value.nowCount + god.Value.waitCount;

            if (nowcount >= godPower.MaxHeap)
                continue;

            int test = godPower.MaxHeap - nowcount;

            cost += test * godPower.CreateCost;
        }

        return cost;
    }

    /// <summary>
    /// Same walk as GetGodPowerCreateAllCost, summing missing units times CreateTime seconds.
    /// </summary>
    public static int GetGodPowerCreateAllTime()
    {
        int allTime = 0;

        foreach (var god in Project2App.instance.roleSystem.GetRoleData().godPower)
        {
            bool bOwn = GetIsOwnGodPower(god.Key);
            if (!bOwn)
                continue;

            S_GodPower_Tmp godPower = GetGodPowerTemplate(god.Key);
            if (godPower == null)
            {
                Debug.Log("無法取得神力樣版");
                continue;
            }

            int nowcount = god.Value.nowCount + god.Value.waitCount;

            if (nowcount >= godPower.MaxHeap)
                continue;

            int test = godPower.MaxHeap - nowcount;

            allTime += test * godPower.CreateTime;
        }

        return allTime;
    }

    /// <summary>
    /// Rebuilds both list sources from the role data; a power that is queued for creation goes only
    /// to the create list even if its upgradeTime is set.
    /// </summary>
    public void CollectShowData()
    {
        m_CollectShowData_Create.Clear();
        m_CollectShowData_Upgrade.Clear();

        int count = Project2App.instance.roleSystem.GetRoleData().godPower.Count;
        if (count <= 0)
        {
            return;
        }

        foreach (var god in Project2App.instance.roleSystem.GetRoleData().godPower)
        {
            if (god.Value.createOrder != 0)
            {
                m_CollectShowData_Create.Add(god.Key);
            }
            else if (god.Value.upgradeTime > new DateTime(1970, 1, 1))
            {
                m_CollectShowData_Upgrade.Add(god.Key);
            }
        }
    }

    /// <summary>
    /// Schedules GodPowerUpgradeProcess for when the running upgrade should end; with nothing left
    /// (zero or negative) it cancels any pending call instead.
    /// </summary>
    public void GodPowerUpgradeProcessInvoke()
    {
        TimeSpan remainTimeSpan = GetGodPowerUpgradeRemainTime();

        if (remainTimeSpan.TotalSeconds > 0)
        {
            Invoke("GodPowerUpgradeProcess", (float)remainTimeSpan.TotalSeconds);
        }
        else if (IsInvoking("GodPowerUpgradeProcess"))
        {
            CancelInvoke("GodPowerUpgradeProcess");
        }
    }

    /// <summary>
    /// Timer target: settles the running upgrade if overdue, otherwise schedules itself again for
    /// the remaining time.
    /// </summary>
    public void GodPowerUpgradeProcess()
    {
        int godPowerGUID = -1;
        TimeSpan tsnow = new TimeSpan();
        foreach (var god in Project2App.instance.roleSystem.GetRoleData().godPower)
        {
            if (god.Value.upgradeTime > new DateTime(1970, 1, 1))
            {
                //use local time
                tsnow = Mit2DUtility.ElapsedTime(god.Value.upgradeTime);
                godPowerGUID = god.Key;
                break;
            }
        }

        // The upgrade was settled or cancelled elsewhere before the timer fired.
        if (godPowerGUID == -1)
        {
            return;
        }

        S_GodPower_Tmp godPower = GetGodPowerTemplate(godPowerGUID);
        if (godPower == null)
        {
            Debug.Log("無法取得神力樣版");
            return;
        }

        if (tsnow.TotalSeconds > godPower.UpgradeTime)
        {
            GodPowerUpgradeComplete();
        }
        else
        {
            GodPowerUpgradeProcessInvoke();
        }
    }

    /// <summary>
    /// Locally completes the upgrade: every entry with a set upgradeTime gains one level and has
    /// the time cleared, then the timer is rescheduled (it finds nothing and cancels) and the UI
    /// redrawn.
    /// </summary>
    public void GodPowerUpgradeComplete()
    {
        if (!Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerUpgrading())
        {
            return;
        }

        foreach (var god in Project2App.instance.roleSystem.GetRoleData().godPower)
        {
            if (god.Value.upgradeTime <= new DateTime(1970, 1, 1))
                continue;

            god.Value.lv += 1;
            god.Value.upgradeTime = new DateTime(1970, 1, 1);
        }

        //recycle
        GodPowerUpgradeProcessInvoke();
        RefreshDataAll();
    }

    /// <summary>
    /// Creation counterpart of GodPowerUpgradeProcessInvoke, timed on the head unit only.
    /// </summary>
    public void GodPowerCreateProcessInvoke()
    {
        TimeSpan remainTimeSpan = GetGodPowerCreateRemainTime();

        if (remainTimeSpan.TotalSeconds > 0)
        {
            Invoke("GodPowerCreateProcess", (float)remainTimeSpan.TotalSeconds);
        }
        else if (IsInvoking("GodPowerCreateProcess"))
        {
            CancelInvoke("GodPowerCreateProcess");
        }
    }

    /// <summary>
    /// Static settle step for callers outside this menu: credits finished creations for elapsed
    /// time without rescheduling or redrawing.
    /// </summary>
    public static void GodPowerCreateProcessForBattle()
    {
        int godPowerGUID = Project2App.instance.roleSystem.GetRoleData().GetGPHighestCreateOrderPos();
        if (godPowerGUID == -1)
        {
            return;
        }

        S_GodPower god = Project2App.instance.roleSystem.GetRoleData().GetGodPower_ByPos(godPowerGUID);
        if (god == null)
        {
            return;
        }

        // Passing the full elapsed time lets GodPowerCreateComplete credit several units at once.
        TimeSpan tsnow = Mit2DUtility.ElapsedTime(god.createTime);

        S_GodPower_Tmp godPower = GetGodPowerTemplate(godPowerGUID);
        if (godPower == null)
        {
            Debug.Log("無法取得神力樣版");
            return;
        }

        if (tsnow.TotalSeconds > godPower.CreateTime)
        {
            GodPowerCreateComplete(tsnow);
        }
    }

    /// <summary>
    /// Timer and refresh step for the creation queue: credits overdue units from the elapsed time,
    /// then schedules the next check.
    /// </summary>
    public void GodPowerCreateProcess()
    {
        int godPowerGUID = Project2App.instance.roleSystem.GetRoleData().GetGPHighestCreateOrderPos();
        if (godPowerGUID == -1)
        {
            return;
        }

        S_GodPower god = Project2App.instance.roleSystem.GetRoleData().GetGodPower_ByPos(godPowerGUID);
        if (god == null)
        {
            return;
        }

        // The head has no start time, so it is not counting yet.
        if (god.createTime <= new DateTime(1970, 1, 1))
            return;

        TimeSpan tsnow = Mit2DUtility.ElapsedTime(god.createTime);

        S_GodPower_Tmp godPower = GetGodPowerTemplate(godPowerGUID);
        if (godPower == null)
        {
            Debug.Log("無法取得神力樣版");
            return;
        }

        if (tsnow.TotalSeconds > godPower.CreateTime)
        {
            GodPowerCreateComplete(tsnow);

            GodPowerCreateProcessInvoke();

            RefreshDataAll();
        }
        else
        {
            GodPowerCreateProcessInvoke();
        }
    }

    /// <summary>
    /// Core creation bookkeeping on the role data. It credits finished units of the head power from
    /// tsPass, carries leftover time into the next unit or next queued power, and recurses while
    /// the leftover covers a whole unit.
    /// </summary>
    public static void GodPowerCreateComplete(TimeSpan tsPass)
    {
        if (!Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerCreating())
        {
            return;
        }

        int godPowerGUID = Project2App.instance.roleSystem.GetRoleData().GetGPHighestCreateOrderPos();

        S_GodPower god = Project2App.instance.roleSystem.GetRoleData().GetGodPower_ByPos(godPowerGUID);
        if (god == null)
        {
            return;
        }

        S_GodPower_Tmp godPower = GetGodPowerTemplate(godPowerGUID);
        if (godPower == null)
        {
            Debug.Log("無法取得神力樣版");
            return;
        }

        // Default of one unit with no leftover, used when tsPass does not exceed CreateTime, e.g.
        // the zero span from RefreshPraySlotAll.
        int addnumber = 1;
        TimeSpan ts = new TimeSpan(0); //下一個剩餘時間

        if (tsPass.TotalSeconds > godPower.CreateTime)
        {
            // Units finished in tsPass, capped at 20 and at the queued count, e.g. 150 s at
            // CreateTime 60 gives 2.
            addnumber = Mathf.Min(Mathf.FloorToInt((float)tsPass.TotalSeconds / godPower.CreateTime), 20);
            addnumber = Mathf.Min(addnumber, god.waitCount);

            // Leftover seconds carried forward, e.g. 150 - 60 * 2 = 30. When the cap of 20 binds
            // it can exceed CreateTime, e.g. 1500 s gives 1500 - 1200 = 300.
            ts = new TimeSpan(0, 0, Mathf.FloorToInt((float)tsPass.TotalSeconds) - godPower.CreateTime * addnumber); //剩餘的時間

            if (ts.TotalSeconds < 0)
            {
                ts = new TimeSpan(0);
            }
        }

        // The stored count is capped at MaxHeap and at 20. waitCount still drops by the full
        // addnumber even when a cap clips the count.
        int nowCount = Mathf.Min(god.nowCount + addnumber, godPower.MaxHeap);
        nowCount = Mathf.Min(nowCount, 20);

        god.nowCount = nowCount;
        god.waitCount = Mathf.Max(god.waitCount - addnumber, 0);

        god.createTime = new DateTime(1970, 1, 1);

        // Queue not empty: the next unit of the same power starts in the past by the leftover,
        // e.g. 30 s leftover with CreateTime 60 is due in 30 s.
        if (god.waitCount > 0)
        {
            god.createTime = DateTime.UtcNow + Project2App.instance.CorrectionTime - ts;

            //let GodPowerCreateComplete in next frame
            var ms = (godPower.CreateTime - Mathf.FloorToInt((float)ts.TotalSeconds)) * 1000;
            // ms of zero or less means the leftover already covers the next unit, e.g. 300 s
            // leftover at CreateTime 60, so the method recurses with that leftover.
            if (ms <= 0)
            {
                GodPowerCreateComplete(ts);
            }
        }
        else
        {
            //優先權下一個
            Project2App.instance.roleSystem.GetRoleData().UpdateGPCreateOrder_CreateCompleted();
            // After the queue order advances, the new head power starts its first unit with the
            // same leftover carried in.
            int nextGodPowerGUID = Project2App.instance.roleSystem.GetRoleData().GetGPHighestCreateOrderPos();

            S_GodPower nextGod = Project2App.instance.roleSystem.GetRoleData().GetGodPower_ByPos(nextGodPowerGUID);
            if (nextGod != null)
            {
                S_GodPower_Tmp nextGodPower = GetGodPowerTemplate(nextGodPowerGUID);
                if (nextGodPower == null)
                {
                    Debug.Log("無法取得神力樣版");
                    return;
                }

                // The next power becomes head of the queue, and its start time is backdated by the
                // leftover like the same-power case.
                nextGod.createOrder = 1;
                nextGod.createTime = DateTime.UtcNow + Project2App.instance.CorrectionTime - ts;

                //let GodPowerCreateComplete in next frame
                var ms = (nextGodPower.CreateTime - Mathf.FloorToInt((float)ts.TotalSeconds)) * 1000;
                if (ms <= 0)
                {
                    GodPowerCreateComplete(ts);
                }
            }
        }
    }

    /// <summary>
    /// Local result of buying instant completion of the whole queue: each queued power moves its
    /// queued units into its count, capped at MaxHeap and 20, and loses all timing fields.
    /// </summary>
    public void GodPowerCreate_ItemMallComplete()
    {
        if (!Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerCreating())
        {
            return;
        }

        foreach (var god in Project2App.instance.roleSystem.GetRoleData().godPower)
        {
            S_GodPower_Tmp godPower = GetGodPowerTemplate(god.Key);
            if (godPower == null)
            {
                Debug.Log("無法取得神力樣版");
                continue;
            }

            S_GodPower _god = god.Value;

            // Powers not in the creation queue are left as they are, including any running
            // upgrade.
            if (_god.createOrder == 0)
                continue;

            int nowCount = Mathf.Min(_god.nowCount + _god.waitCount, godPower.MaxHeap);
            _god.nowCount = Mathf.Min(nowCount, 20);
            _god.waitCount = 0;

            _god.createOrder = 0;
            _god.createTime = new DateTime(1970, 1, 1);
            // upgradeTime is cleared too, but only on queued powers.
            _god.upgradeTime = new DateTime(1970, 1, 1);
        }

        //recycle
        GodPowerCreateProcessInvoke();
        RefreshDataAll();
    }

    /// <summary>
    /// Applies the fill locally, then reschedules the creation timer (nothing is left) and redraws.
    /// </summary>
    public void GodPowerCreate_ItemMallFill()
    {
        OnGodPowerCreate_ItemMallFill();

        //recycle
        GodPowerCreateProcessInvoke();
        RefreshDataAll();
    }

    /// <summary>
    /// Static fill used here and by other callers: every owned power is set to min(MaxHeap, 20)
    /// units and taken out of the creation queue; upgradeTime is untouched.
    /// </summary>
    public static void OnGodPowerCreate_ItemMallFill()
    {
        foreach (var god in Project2App.instance.roleSystem.GetRoleData().godPower)
        {
            S_GodPower_Tmp godPower = GetGodPowerTemplate(god.Key);
            if (godPower == null)
            {
                Debug.Log("無法取得神力樣版");
                continue;
            }

            bool bOwn = GetIsOwnGodPower(god.Key);
            if (!bOwn)
                continue;

            S_GodPower _god = god.Value;

            _god.nowCount = Mathf.Min(godPower.MaxHeap, 20);
            _god.waitCount = 0;

            _god.createOrder = 0;
            _god.createTime = new DateTime(1970, 1, 1);
        }
    }

    /// <summary>
    /// Activates the panel, then forces the description text to update now that the panel is
    /// active.
    /// </summary>
    public void OpenInfo()
    {
        m_InfoContent.SetActive(true);
        m_InfoDescValueText.ForceUpdate();
    }

    public void CloseInfo()
    {
        m_InfoContent.SetActive(false);
    }

    /// <summary>
    /// Fills the info panel for a slot. A normal view shows current values and prayer time; an
    /// upgrade view, requested via bUpgrade or forced while this slot is upgrading, adds "+ delta"
    /// labels and upgrade prices for the next level.
    /// </summary>
    public void SetInfoData(int godPowerGUID, bool bUpgrade)
    {
        S_BuildingData currentBuildingData =
                Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple);
        if (currentBuildingData == null)
        {
            Debug.Log("無法取得神殿建築物資料");
            return;
        }

        S_Unit_Tmp currentUnitTmp = GUIInfoAndUpgrade.GetUnitTemplateByBuildingGUID(currentBuildingData.guid);
        if (currentUnitTmp == null)
        {
            return;
        }

        S_GodPower god = Project2App.instance.roleSystem.GetRoleData().GetGodPower_ByPos(godPowerGUID);
        if (god == null)
        {
            Debug.Log("無法取得神力資料");
            return;
        }

        // Template at the slot's current level; the next level's template is loaded later only for
        // the upgrade view.
        S_GodPower_Tmp godPower = GetGodPowerTemplate(godPowerGUID);
        if (godPower == null)
        {
            Debug.Log("無法取得神力樣版");
            return;
        }

        bool bGodPowerUpgrading = false;
        S_GodPower_Tmp upGodPower = GetUpgradeGodPower();
        // True when this slot's template is the object GetUpgradeGodPower returns for the slot
        // under upgrade.
        if (godPower == upGodPower)
        {
            bGodPowerUpgrading = true;
        }

        // Level value with the level caption as a subscript, in TextMeshPro rich text.
        m_InfoLVValueText.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), god.lv);
        m_InfoNameText.text = godPower.Name_CH;
        m_InfoNameText.gameObject.GetComponent<MitShadowText>().UpdateFont();
        m_InfoSkillSprite.SetSprite(godPower.SkillIconResID);

        m_GodPowerCountIcon.SetSprite(godPower.SkillIconResID);

        // A null note keeps the previous description text.
        if (godPower.Note_CH != null)
        {
            m_InfoDescValueText.UnwrappedText = godPower.Note_CH;
            m_InfoDescValueText.NeedsLayout = true;
        }

        foreach (var item in m_InfoGodPowerContent)
        {
            item.SetActive(false);
        }

        // Shows only the stat panel belonging to this slot index.
        m_InfoGodPowerContent[godPowerGUID].SetActive(true);

        //這裡須配合神力數值連動去改變含意
        S_Skill_Tmp godSkill = GameDataDB.SkillDB.GetData(godPower.SkillTmpID);
        // Without the skill template the stat texts and everything below keep their previous
        // state.
        if (godSkill == null)
        {
            Debug.Log("無法取得神力的技能樣版，SkillID:" + godPower.SkillTmpID);
            return;
        }

        m_GodPowerCountText.text = string.Format("{0:N0}", godPower.MaxHeap);

        // Effect_Power per second, with Touch_AttackDelay taken in milliseconds, e.g. 50 over 500
        // ms gives 100, shown below as half, 50.
        int thisTimeUseSP = Mathf.RoundToInt(godSkill.Effect_Power / (godSkill.Touch_AttackDelay * 0.001f));

        // Effect time in milliseconds, count times delay, e.g. 10 * 500 = 5000 ms shown as "5s".
        float thisEffectTime = godSkill.Touch_AttackCount * godSkill.Touch_AttackDelay;

        // Slots 0 to 2 each have their own stat labels; slots 3 and 4 show no effect values.
        switch (godPowerGUID)
        {
            case 0:
                m_GodPower0Effect1Text.text = string.Format("{0:N0}", thisTimeUseSP * 0.5f);
                break;
            case 1:
                m_GodPower1Effect1Text.text = string.Format("{0:N0}/s", thisTimeUseSP * 0.5f);
                m_GodPower1Effect2Text.text = string.Format("{0}s", thisEffectTime * 0.001f);
                break;
            case 2:
                m_GodPower2Effect1Text.text = string.Format("{0}s", thisEffectTime * 0.001f);
                break;
            case 3:
                break;
            case 4:
                break;
            default:
                break;
        }

        // Every optional part starts hidden, so each view enables only what it uses.
        m_InfoUpgradeContent.SetActive(false);
        m_InfoNormalContent.SetActive(false);
        m_InfoNeedText.gameObject.SetActive(false);
        m_GodPowerCountPlusText.gameObject.SetActive(false);
        m_GodPower0Effect1PlusText.gameObject.SetActive(false);
        m_GodPower1Effect1PlusText.gameObject.SetActive(false);
        m_GodPower1Effect2PlusText.gameObject.SetActive(false);
        m_GodPower2Effect1PlusText.gameObject.SetActive(false);

        // Upgrade view, either asked for or forced because this slot is the one upgrading.
        if (bUpgrade || bGodPowerUpgrading)
        {
            //詢問升級
            S_GodPower_Tmp currentTmp = GetGodPowerTemplate(godPowerGUID, god.lv + 1);
            // At level 10 the next template is null (level 11), so the method stops here with the
            // upgrade parts still hidden.
            if (currentTmp == null)
            {
                Debug.Log("無法取得神力樣版");
                return;
            }

            S_Skill_Tmp godSkillUpgrade = GameDataDB.SkillDB.GetData(currentTmp.SkillTmpID);
            if (godSkillUpgrade == null)
            {
                Debug.Log("無法取得神力的技能樣版，SkillID:" + currentTmp.SkillTmpID);
                return;
            }

            // Capacity delta of the next level, e.g. MaxHeap 5 to 6 shows " + 1".
            int plusCount = currentTmp.MaxHeap - godPower.MaxHeap;
            m_GodPowerCountText.text = string.Format("{0:N0}", godPower.MaxHeap);
            m_GodPowerCountPlusText.text = string.Format(" + {0:N0}", plusCount);
            m_GodPowerCountPlusText.gameObject.SetActive(true);

            // Places the plus label right after the base text using the rendered width, so it
            // follows the number's length.
            Bounds GodPowerCountTextBounds = m_GodPowerCountText.renderer.bounds;
            Vector3 position = m_GodPowerCountPlusText.transform.localPosition;
            position.x = m_GodPowerCountText.transform.localPosition.x + GodPowerCountTextBounds.size.x;
            m_GodPowerCountPlusText.transform.localPosition = position;

            switch (godPowerGUID)
            {
                case 0:
                    {
                        // Same per-second formula on the next level's skill; the difference is
                        // shown at half, like the base value.
                        int thisTimeUseSPUpgrade = Mathf.RoundToInt(godSkillUpgrade.Effect_Power / (godSkillUpgrade.Touch_AttackDelay * 0.001f));
                        int sumTimeUseSP = thisTimeUseSPUpgrade - thisTimeUseSP;

                        m_GodPower0Effect1PlusText.text = string.Format(" + {0:N0}", sumTimeUseSP * 0.5f);

                        Bounds GodPower0Effect1TextBounds = m_GodPower0Effect1Text.renderer.bounds;
                        position = m_GodPower0Effect1PlusText.transform.localPosition;
                        position.x = m_GodPower0Effect1Text.transform.localPosition.x + GodPower0Effect1TextBounds.size.x;
                        m_GodPower0Effect1PlusText.transform.localPosition = position;

                        m_GodPower0Effect1PlusText.gameObject.SetActive(true);
                    }
                    break;
                case 1:
                    {
                        int thisTimeUseSPUpgrade = Mathf.RoundToInt(godSkillUpgrade.Effect_Power / (godSkillUpgrade.Touch_AttackDelay * 0.001f));
                        int sumTimeUseSP = thisTimeUseSPUpgrade - thisTimeUseSP;

                        // Effect time delta in milliseconds, converted to seconds for display,
                        // e.g. 5000 to 6000 ms shows " + 1s".
                        float thisEffectTimeUpgrade = godSkillUpgrade.Touch_AttackCount * godSkillUpgrade.Touch_AttackDelay;
                        float sumEffectTime = (thisEffectTimeUpgrade) - (thisEffectTime);

                        m_GodPower1Effect1PlusText.text = string.Format(" + {0:N0}", sumTimeUseSP * 0.5f);
                        m_GodPower1Effect1PlusText.gameObject.SetActive(true);
                        Bounds GodPower1Effect1TextBounds = m_GodPower1Effect1Text.renderer.bounds;
                        position = m_GodPower1Effect1PlusText.transform.localPosition;
                        position.x = m_GodPower1Effect1Text.transform.localPosition.x + GodPower1Effect1TextBounds.size.x;
                        m_GodPower1Effect1PlusText.transform.localPosition = position;

                        m_GodPower1Effect2PlusText.text = string.Format(" + {0}s", sumEffectTime * 0.001f);
                        m_GodPower1Effect2PlusText.gameObject.SetActive(true);
                        Bounds GodPower1Effect2TextBounds = m_GodPower1Effect2Text.renderer.bounds;
                        position = m_GodPower1Effect2PlusText.transform.localPosition;
                        position.x = m_GodPower1Effect2Text.transform.localPosition.x + GodPower1Effect2TextBounds.size.x;
                        m_GodPower1Effect2PlusText.transform.localPosition = position;
                    }
                    break;
                case 2:
                    {
                        float thisEffectTimeUpgrade = godSkillUpgrade.Touch_AttackCount * godSkillUpgrade.Touch_AttackDelay;
                        float sumEffectTime = (thisEffectTimeUpgrade) - (thisEffectTime);

                        m_GodPower2Effect1PlusText.text = string.Format(" + {0}s", sumEffectTime * 0.001f);
                        m_GodPower2Effect1PlusText.gameObject.SetActive(true);
                        Bounds GodPower2Effect1TextBounds = m_GodPower2Effect1Text.renderer.bounds;
                        position = m_GodPower2Effect1PlusText.transform.localPosition;
                        position.x = m_GodPower2Effect1Text.transform.localPosition.x + GodPower2Effect1TextBounds.size.x;
                        m_GodPower2Effect1PlusText.transform.localPosition = position;
                    }
                    break;
                case 3:
                    break;
                case 4:
                    break;
                default:
                    break;
            }

            // The title shows the name with the next level number.
            m_InfoNameText.text = string.Format(GameDataDB.StrID(4002), godPower.Name_CH, god.lv + 1);
            m_InfoNameText.gameObject.GetComponent<MitShadowText>().UpdateFont();

            if (currentTmp.Note_CH != null)
            {
                m_InfoDescValueText.UnwrappedText = currentTmp.Note_CH;
                m_InfoDescValueText.NeedsLayout = true;
            }

            // While this slot is upgrading, no upgrade buttons are offered; the normal block shows
            // the current template's prayer time.
            if (bGodPowerUpgrading)
            {
                m_InfoNormalContent.SetActive(true);
                m_InfoPrayTimeText.text = Mit2DUtility.TimeSpanToString(godPower.CreateTime);
            }
            else
            {
                m_InfoUpgradeContent.SetActive(true);

                // Both upgrade buttons start disabled and are enabled only when the temple level
                // allows the next level.
                m_InfoLightingUpgradeButton.enabled = false;
                m_InfoUpgradeButton.enabled = false;

                m_InfoLightingUpgradeSpriteDisable.gameObject.SetActive(true);
                m_InfoUpgradeSpriteDisable.gameObject.SetActive(true);

                // Temple too low for the next level: the requirement text is shown and both
                // buttons stay disabled with white labels.
                if (currentUnitTmp.Level < currentTmp.EnableLv)
                {
                    m_InfoNeedText.text = string.Format(GameDataDB.StrID(4001), currentTmp.EnableLv);
                    m_InfoNeedText.gameObject.SetActive(true);

                    m_InfoUpgradeText.color = Color.white;
                    m_InfoLightingUpgradeText.color = Color.white;
                }
                else if (m_GodPowerData.lv < 10)
                {
                    // Reached when the temple level suffices and the selected slot's data is below
                    // level 10.
                    m_InfoLightingUpgradeButton.enabled = true;
                    m_InfoUpgradeButton.enabled = true;

                    m_InfoUpgradeSpriteDisable.gameObject.SetActive(false);
                    m_InfoLightingUpgradeSpriteDisable.gameObject.SetActive(false);
                    m_InfoUpgradeText.color = Mit2DUtility.ConvertRGBToColor(212, 197, 175);
                    m_InfoLightingUpgradeText.color = Mit2DUtility.ConvertRGBToColor(212, 197, 175);
                }

                if (m_GodPowerData.lv < 10)
                {
                    //顯示升級所需
                    m_InfoPriceText.text = string.Format("{0:N0}", godPower.UpgradeCost);
                    // The soul price turns red when the player's soul is below the selected
                    // template's upgrade cost.
                    m_InfoPriceText.color = Color.white;

                    if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp < m_GodPowerTemplate.UpgradeCost)
                    {
                        m_InfoPriceText.faceColor = Color.red;
                    }
                    else
                    {
                        m_InfoPriceText.faceColor = Color.white;
                    }

                    // Upgrade duration of the current-level template, shown as a time span.
                    m_InfoTimeText.text = Mit2DUtility.TimeSpanToString(godPower.UpgradeTime);

                    //Gem
                    int PriceSP = 0;
                    int PriceTime = 0;

                    // The instant upgrade costs gems for both the soul price and the duration,
                    // added together, e.g. 30 + 45 gives 75.
                    C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_SP, godPower.UpgradeCost, ref PriceSP);
                    C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, godPower.UpgradeTime, ref PriceTime);
                    int totalPriceGem = PriceSP + PriceTime;

                    m_InfoLightingUpgradeGemText.text = string.Format("{0:N0}", totalPriceGem);
                    m_InfoLightingUpgradeGemText.color = Color.white;

                    if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < totalPriceGem)
                        m_InfoLightingUpgradeGemText.faceColor = Color.red;
                    else
                        m_InfoLightingUpgradeGemText.faceColor = Color.white;
                }
                else
                {
                    //已經滿階 且寫死為0
                    m_InfoPriceText.text = string.Format("{0:N0}", 0);
                    // Fixed zeros are shown for price, time and gems in this branch.
                    m_InfoPriceText.color = Color.white;
                    m_InfoTimeText.text = Mit2DUtility.TimeSpanToString(0);

                    m_InfoLightingUpgradeGemText.text = string.Format("{0:N0}", 0);
                    m_InfoLightingUpgradeGemText.color = Color.white;
                }
            }
        }
        else
        {
            //詢問製作
            m_InfoNormalContent.SetActive(true);
            // Normal view: only the prayer (creation) time of the current level.
            m_InfoPrayTimeText.text = Mit2DUtility.TimeSpanToString(godPower.CreateTime);
        }
    }

    /// <summary>
    /// Explicit close of the info panel; Update also closes it on clicks elsewhere.
    /// </summary>
    void OnInfoCloseButtonClick(tk2dUIItem uiItem)
    {
        CloseInfo();
    }

    void OnInfoLightingUpgradeButtonClick(tk2dUIItem uiItem)
    {
        // Acts on the selected slot, with bCheck true so a running creation queue is offered for
        // completion first.
        InfoLightingUpgradeButtonClick(true, m_GodPowerGUID);
    }

    /// <summary>
    /// Starts a gem-paid instant upgrade of a slot. If the creation queue runs and bCheck is set,
    /// the player is first offered to finish the queue; otherwise the gem price of soul cost plus
    /// upgrade time is confirmed.
    /// </summary>
    public void InfoLightingUpgradeButtonClick(bool bCheck, int godPowerGUID)
    {
        S_GodPower_Tmp godPower = GetGodPowerTemplate(godPowerGUID);
        if (godPower == null)
        {
            Debug.Log("無法取得神力樣版");
            return;
        }

        //檢查建築物狀態
        if (CheckBuildingIsUpgrade())
        {
            // A temple building upgrade blocks the action with a message box; m_GodPowerTemplate
            // keeps its old value in that case.
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(108), GameDataDB.StrID(136),
                                        ENUM_MessageBoxType.OK);
            return;
        }

        // Stored for the confirm-box handler, which runs later and reads it back.
        m_GodPowerTemplate = godPower;

        if (Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerCreating() && bCheck)
        {
            //在祈禱中的話 直接秒 零時字串和OnCompleteConfirmBoxOK寫一起
            int tstotalsec = Project2App.instance.roleSystem.GetRoleData().CalTotalGPCreateRemainTime();

            // Gem price for the whole creation queue's remaining seconds.
            int PriceGem = 0;
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, tstotalsec, ref PriceGem);
            int useGemCount = (int)PriceGem;

            if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() >= useGemCount)
            {
                Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(107));
                Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(4009), useGemCount,
                    GameDataDB.StrID(903)));
                // OK chains into finishing the queue with the instant upgrade as the follow-up.
                Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnCompleteCreateThenLightingUpgradeConfirmBoxOK);
                Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, PriceGem);
            }
            else
            {
                // Not enough gems: this menu is added to the item mall's list of UIs to close,
                // then a box offering to go to the purchase screen opens.
                Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUITemple>.instance);

                Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
                Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
                Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
                Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
                Singleton<GUIOKCancelBox>.instance.OpenEX();
            }
        }
        else
        {
            // No creation running or bCheck false: the instant upgrade price is soul cost plus
            // duration, both in gems.
            int NeedSP = 0;
            int NeedTime = 0;

            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_SP, godPower.UpgradeCost, ref NeedSP);
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, godPower.UpgradeTime, ref NeedTime);
            int totalNeed = NeedSP + NeedTime;

            if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() >= totalNeed)
            {
                Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(125));
                Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(4012), totalNeed,
                    GameDataDB.StrID(903)));
                Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnInfoLightingUpgradeConfirmBoxOK);
                Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, totalNeed);
            }
            else
            {
                Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUITemple>.instance);

                Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
                Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
                Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
                Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
                Singleton<GUIOKCancelBox>.instance.OpenEX();
            }
        }
    }

    /// <summary>
    /// OK of the instant upgrade. Prices are recomputed since time passed, and a running upgrade is
    /// offered for completion first instead of buying.
    /// </summary>
    void OnInfoLightingUpgradeConfirmBoxOK(tk2dUIItem uiItem)
    {
        if (m_GodPowerTemplate == null)
        {
            return;
        }

        int PriceSP = 0;
        int PriceTime = 0;

        C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_SP, m_GodPowerTemplate.UpgradeCost, ref PriceSP);
        C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, m_GodPowerTemplate.UpgradeTime, ref PriceTime);
        int totalPriceGem = PriceSP + PriceTime;

        // Another slot's upgrade is still running, so a second box offers to finish it and then
        // chain the instant upgrade.
        if (Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerUpgrading())
        {
            //把正在升級中的神力 馬上完成
            int useGemCount = Mathf.FloorToInt((float)GetGodPowerUpgradeRemainTime().TotalSeconds);

            // useGemCount first holds the remaining seconds and is then replaced by their gem
            // price.
            int PriceGem = 0;
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, useGemCount, ref PriceGem);
            useGemCount = (int)PriceGem;
            totalPriceGem = useGemCount;

            // Falls back to a fixed label when the upgrading slot has no template.
            string godPowerName = "GodPower";
            S_GodPower_Tmp upgradeGodPower = GetUpgradeGodPower();
            if (upgradeGodPower != null)
            {
                godPowerName = upgradeGodPower.Name_CH;
            }

            Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(107));
            Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(4010), useGemCount,
                    GameDataDB.StrID(903), godPowerName));
            Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnCompleteUpgradeThenLightingUpgradeConfirmBoxOK);
            Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, totalPriceGem);
        }
        else if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() >= totalPriceGem)
        {
            // Sends the instant-upgrade purchase for the selected slot with its total gem price,
            // then hides the info panel.
            JsonSlot_ItemMall.ItemMallBuy(2110, 1, m_GodPowerGUID, totalPriceGem, 0, 0);
            CloseInfo();
        }
        else
        {
            Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUITemple>.instance);

            Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
            Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
            Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
        }
    }

    /// <summary>
    /// OK of "finish creation queue, then instant upgrade". State is rechecked because the queue
    /// may have finished while the box was open.
    /// </summary>
    void OnCompleteCreateThenLightingUpgradeConfirmBoxOK(tk2dUIItem uiItem)
    {
        if (m_GodPowerTemplate == null)
        {
            return;
        }

        if (!Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerCreating())
        {
            return;
        }

        int godPowerGUID = Project2App.instance.roleSystem.GetRoleData().GetGPHighestCreateOrderPos();
        if (godPowerGUID == -1)
        {
            return;
        }

        S_GodPower god = Project2App.instance.roleSystem.GetRoleData().GetGodPower_ByPos(godPowerGUID);
        if (god == null)
        {
            return;
        }

        // Price is recomputed from the queue's remaining seconds at the moment of OK.
        int tstotalsec = Project2App.instance.roleSystem.GetRoleData().CalTotalGPCreateRemainTime();

        int PriceGem = 0;
        C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, tstotalsec, ref PriceGem);
        int useGemCount = (int)PriceGem;

        if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() >= useGemCount)
        {
            // The purchase carries the follow-up use type and the selected slot, so the manager
            // can apply the instant upgrade after the queue completes.
            Project2App.instance.m_ItemMallManager.AddUseDataAndItemMallBuy(2103, 1, godPowerGUID, tstotalsec,
                ENUM_ItemMallUseType.TempleCompleteCreateThenLightingUpgrade,
                m_GodPowerGUID);
        }
        else
        {
            Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUITemple>.instance);

            Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
            Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
            Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
        }
    }

    void OnInfoUpgradeButtonClick(tk2dUIItem uiItem)
    {
        InfoUpgradeButtonClick(true, m_GodPowerGUID);
    }

    /// <summary>
    /// Starts a soul-paid upgrade. A running creation queue (with bCheck) or a running upgrade is
    /// offered for gem completion first; missing soul can be bought with gems.
    /// </summary>
    public void InfoUpgradeButtonClick(bool bCheck, int godPowerGUID)
    {
        S_GodPower_Tmp godPower = GetGodPowerTemplate(godPowerGUID);
        if (godPower == null)
        {
            Debug.Log("無法取得神力樣版");
            return;
        }

        //檢查建築物狀態
        if (CheckBuildingIsUpgrade())
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(108), GameDataDB.StrID(136),
                                        ENUM_MessageBoxType.OK);
            return;
        }

        // Set after the building check, for OnUpgradeByGemConfirmBoxOK and the chained handlers.
        m_GodPowerTemplate = godPower;

        if (Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerCreating() && bCheck)
        {
            //在祈禱中的話 直接秒 零時字串和OnCompleteConfirmBoxOK寫一起
            int tstotalsec = Project2App.instance.roleSystem.GetRoleData().CalTotalGPCreateRemainTime();

            // The confirm box opens without checking gems first;
            // OnCompleteCreateThenUpgradeConfirmBoxOK checks them on OK.
            int PriceGem = 0;
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, tstotalsec, ref PriceGem);
            int useGemCount = (int)PriceGem;

            Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(107));
            Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(4009), useGemCount,
                    GameDataDB.StrID(903)));
            Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnCompleteCreateThenUpgradeConfirmBoxOK);
            Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, PriceGem);

        }
        else if (Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerUpgrading())
        {
            //把正在升級中的神力 馬上完成
            int useGemCount = Mathf.FloorToInt((float)GetGodPowerUpgradeRemainTime().TotalSeconds);

            // Gem price of the running upgrade's remaining seconds, floored.
            int PriceGem = 0;
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, useGemCount, ref PriceGem);
            useGemCount = (int)PriceGem;

            string godPowerName = "GodPower";
            S_GodPower_Tmp upgradeGodPower = GetUpgradeGodPower();
            if (upgradeGodPower != null)
            {
                godPowerName = upgradeGodPower.Name_CH;
            }

            Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(107));
            Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(4010), useGemCount,
                    GameDataDB.StrID(903), godPowerName));
            // OK chains into finishing that upgrade with this slot's upgrade as follow-up.
            Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnCompleteUpgradeThenUpgradeConfirmBoxOK);
            Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, PriceGem);

        }
        else if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp >= m_GodPowerTemplate.UpgradeCost)
        {
            // The request carries m_GodPowerGUID; the godPowerGUID argument only chooses the
            // template.
            JsonSlot_Farm.GodPowerUpgrade(m_GodPowerGUID);
            CloseInfo();
        }
        else
        {
            // Shortfall priced in gems, e.g. cost 1000 with 700 soul gives 300 soul to buy.
            int needSp = m_GodPowerTemplate.UpgradeCost - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp;
            Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(109));

            int Price = 0;
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_SP, needSp, ref Price);

            Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(4005), needSp,
                                GameDataDB.StrID(902), Price,
                                GameDataDB.StrID(903), godPower.Name_CH));
            Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnUpgradeByGemConfirmBoxOK);
            Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, Price);
        }
    }

    /// <summary>
    /// OK of buying missing soul for an upgrade. The shortfall is recomputed; if soul now suffices,
    /// nothing is sent and the panel stays open.
    /// </summary>
    void OnUpgradeByGemConfirmBoxOK(tk2dUIItem uiItem)
    {
        if (m_GodPowerTemplate == null)
        {
            return;
        }

        if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp < m_GodPowerTemplate.UpgradeCost)
        {
            int needSp = m_GodPowerTemplate.UpgradeCost - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp;

            int Price = 0;
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_SP, needSp, ref Price);
            int useGemCount = Price;

            // A zero gem price sends nothing but still closes the info panel.
            if (useGemCount > 0)
            {
                if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() >= useGemCount)
                {
                    // Sends the same upgrade request as the soul path.
                    JsonSlot_Farm.GodPowerUpgrade(m_GodPowerGUID);
                }
                else
                {
                    Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUITemple>.instance);

                    Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
                    Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
                    Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
                    Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
                    Singleton<GUIOKCancelBox>.instance.OpenEX();
                }
            }

            CloseInfo();
        }
    }

    /// <summary>
    /// True only when the temple building's state is Upgrade; missing building data counts as not
    /// upgrading.
    /// </summary>
    public bool CheckBuildingIsUpgrade()
    {
        S_BuildingData currentBuildingData =
                Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple);
        if (currentBuildingData == null)
        {
            Debug.Log("無法取得神殿建築物資料");
            return false;
        }

        if (currentBuildingData.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
        {
            return true;
        }

        return false;
    }

    void OnCloseButtonClick(tk2dUIItem uiItem)
    {
        // Refreshes the HUD's pray-all button before closing so it reflects changes made here.
        GUIHUD.instance.UpdatePrayAllButton();
        CloseEX();
    }

    void OnInfoButtonClick(tk2dUIItem uiItem)
    {
        // Activated before SetInfoData so the text and bounds work happens on an active panel;
        // OpenInfo then forces the description update.
        m_InfoContent.SetActive(true);
        SetInfoData(m_GodPowerGUID, false);
        OpenInfo();
    }

    void OnUpgradeButtonClick(tk2dUIItem uiItem)
    {
        m_InfoContent.SetActive(true);
        // Same as the info button but in upgrade view.
        SetInfoData(m_GodPowerGUID, true);
        OpenInfo();
    }

    void OnPrayButtonClick(tk2dUIItem uiItem)
    {
        PrayButtonClick(true, m_GodPowerGUID);
    }

    /// <summary>
    /// Queues one creation for a slot. A running upgrade is offered for gem completion first, and
    /// missing soul can be bought with gems.
    /// </summary>
    public void PrayButtonClick(bool bCheck, int godPowerGUID)
    {
        S_GodPower_Tmp godPower = GetGodPowerTemplate(godPowerGUID);
        if (godPower == null)
        {
            Debug.Log("無法取得神力樣版");
            return;
        }
        // Unlike the upgrade paths, the template is stored before the building check.
        m_GodPowerTemplate = godPower;

        //檢查建築物狀態
        if (CheckBuildingIsUpgrade())
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(108), GameDataDB.StrID(127),
                                        ENUM_MessageBoxType.OK);
            return;
        }

        // Any running upgrade blocks a new prayer until it is finished.
        if (Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerUpgrading())
        {
            //把正在升級中的神力 馬上完成
            int useGemCount = Mathf.FloorToInt((float)GetGodPowerUpgradeRemainTime().TotalSeconds);

            int PriceGem = 0;
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, useGemCount, ref PriceGem);
            useGemCount = (int)PriceGem;

            string godPowerName = "GodPower";
            S_GodPower_Tmp upgradeGodPower = GetUpgradeGodPower();
            if (upgradeGodPower != null)
            {
                godPowerName = upgradeGodPower.Name_CH;
            }

            Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(107));
            Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(4010), useGemCount,
                    GameDataDB.StrID(903), godPowerName));
            // OK chains into finishing the upgrade with one prayer as follow-up.
            Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnCompleteUpgradeThenCreateConfirmBoxOK);
            Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, PriceGem);
        }
        else if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp >= m_GodPowerTemplate.CreateCost)
        {
            // Queues one unit for the selected slot, again using m_GodPowerGUID rather than the
            // argument.
            JsonSlot_Farm.GodPowerCreate(m_GodPowerGUID, 1);
            CloseInfo();
        }
        else
        {
            // Shortfall priced in gems, e.g. cost 200 with 150 soul gives 50 soul to buy.
            int needSp = m_GodPowerTemplate.CreateCost - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp;
            Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(109));

            int Price = 0;
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_SP, needSp, ref Price);

            Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(4015), needSp,
                                GameDataDB.StrID(902), Price,
                                GameDataDB.StrID(903), m_GodPowerTemplate.Name_CH));
            Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnPrayByGemConfirmBoxOK);
            Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, Price);
        }
    }

    /// <summary>
    /// OK of buying missing soul for a prayer; same shape as OnUpgradeByGemConfirmBoxOK.
    /// </summary>
    void OnPrayByGemConfirmBoxOK(tk2dUIItem uiItem)
    {
        if (m_GodPowerTemplate == null)
        {
            return;
        }

        if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp < m_GodPowerTemplate.CreateCost)
        {
            int needSp = m_GodPowerTemplate.CreateCost - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp;

            int Price = 0;
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_SP, needSp, ref Price);
            int useGemCount = Price;

            // A zero gem price sends nothing but still closes the info panel.
            if (useGemCount > 0)
            {
                if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() >= useGemCount)
                {
                    JsonSlot_Farm.GodPowerCreate(m_GodPowerGUID, 1);
                }
                else
                {
                    Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUITemple>.instance);

                    Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
                    Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
                    Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
                    Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
                    Singleton<GUIOKCancelBox>.instance.OpenEX();
                }
            }

            CloseInfo();
        }
    }

    /// <summary>
    /// OK of "finish upgrade, then pray". State and price are rechecked at OK time.
    /// </summary>
    void OnCompleteUpgradeThenCreateConfirmBoxOK(tk2dUIItem uiItem)
    {
        if (m_GodPowerTemplate == null)
        {
            return;
        }

        if (!Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerUpgrading())
        {
            return;
        }

        int godPowerGUID = GetGPUpgradePos();
        if (godPowerGUID == -1)
        {
            return;
        }

        S_GodPower god = Project2App.instance.roleSystem.GetRoleData().GetGodPower_ByPos(godPowerGUID);
        if (god == null)
        {
            return;
        }

        //把正在升級中的神力 馬上完成
        int remainSec = Mathf.FloorToInt((float)GetGodPowerUpgradeRemainTime().TotalSeconds);

        int PriceGem = 0;
        C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, remainSec, ref PriceGem);
        int useGemCount = (int)PriceGem;

        if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() >= useGemCount)
        {
            // The purchase carries the prayer follow-up and the selected slot.
            Project2App.instance.m_ItemMallManager.AddUseDataAndItemMallBuy(2102, 1, godPowerGUID, remainSec,
                ENUM_ItemMallUseType.TempleCompleteUpgradeThenCreate,
                m_GodPowerGUID);
        }
        else
        {
            Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUITemple>.instance);

            Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
            Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
            Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
        }
    }

    public void OnPrayAllButtonClick(tk2dUIItem uiItem)
    {
        PrayAllButtonClick();
    }

    /// <summary>
    /// Fills every owned power to its capacity in one request, after finishing a running upgrade if
    /// there is one.
    /// </summary>
    public void PrayAllButtonClick()
    {
        // A temple building upgrade blocks the action with a message box.
        if (CheckBuildingIsUpgrade())
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(108), GameDataDB.StrID(127),
                                        ENUM_MessageBoxType.OK);
            return;
        }

        if (Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerUpgrading())
        {
            //把正在升級中的神力去馬上完成
            int useGemCount = Mathf.FloorToInt((float)GetGodPowerUpgradeRemainTime().TotalSeconds);

            int PriceGem = 0;
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, useGemCount, ref PriceGem);
            useGemCount = (int)PriceGem;

            string godPowerName = "GodPower";
            S_GodPower_Tmp upgradeGodPower = GetUpgradeGodPower();
            if (upgradeGodPower != null)
            {
                godPowerName = upgradeGodPower.Name_CH;
            }

            Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(107));
            Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(4010), useGemCount,
                    GameDataDB.StrID(903), godPowerName));
            // OK chains into finishing the upgrade with pray-all as follow-up.
            Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnCompleteUpgradeThenCreateAllConfirmBoxOK);
            Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, PriceGem);
        }
        else
        {
            int prayAllCost = GetGodPowerCreateAllCost();

            if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp >= prayAllCost)
            {
                // -1 is the slot argument this class sends for the pray-all request.
                JsonSlot_Farm.GodPowerCreate(-1, 1);
                CloseInfo();
            }
            else
            {
                // Shortfall of the total fill cost, priced in gems.
                int needSp = prayAllCost - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp;
                Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(1050));

                int Price = 0;
                C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_SP, needSp, ref Price);

                Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(4006), needSp,
                                    GameDataDB.StrID(902), Price,
                                    GameDataDB.StrID(903), GameDataDB.StrID(902)));
                Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnPrayAllByGemConfirmBoxOK);
                Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, Price);
            }
        }
    }

    /// <summary>
    /// OK of buying missing soul for pray-all. The total is recomputed, so units queued meanwhile
    /// lower it.
    /// </summary>
    void OnPrayAllByGemConfirmBoxOK(tk2dUIItem uiItem)
    {
        int prayAllCost = GetGodPowerCreateAllCost();

        if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp < prayAllCost)
        {
            int needSp = prayAllCost - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp;

            int Price = 0;
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_SP, needSp, ref Price);
            int useGemCount = Price;

            // A zero gem price sends nothing but still closes the info panel.
            if (useGemCount > 0)
            {
                if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() >= useGemCount)
                {
                    JsonSlot_Farm.GodPowerCreate(-1, 1);
                }
                else
                {
                    Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUITemple>.instance);

                    Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
                    Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
                    Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
                    Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
                    Singleton<GUIOKCancelBox>.instance.OpenEX();
                }
            }

            CloseInfo();
        }
    }

    /// <summary>
    /// OK of "finish upgrade, then pray all"; no template is needed, and no slot is passed with the
    /// purchase.
    /// </summary>
    void OnCompleteUpgradeThenCreateAllConfirmBoxOK(tk2dUIItem uiItem)
    {
        if (!Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerUpgrading())
        {
            return;
        }

        int godPowerGUID = GetGPUpgradePos();
        if (godPowerGUID == -1)
        {
            return;
        }

        S_GodPower god = Project2App.instance.roleSystem.GetRoleData().GetGodPower_ByPos(godPowerGUID);
        if (god == null)
        {
            return;
        }

        //把正在升級中的神力 馬上完成
        int remainSec = Mathf.FloorToInt((float)GetGodPowerUpgradeRemainTime().TotalSeconds);

        int PriceGem = 0;
        C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, remainSec, ref PriceGem);
        int useGemCount = (int)PriceGem;

        if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() >= useGemCount)
        {
            // The follow-up is pray-all, so only the use type is passed.
            Project2App.instance.m_ItemMallManager.AddUseDataAndItemMallBuy(2102, 1, godPowerGUID, remainSec,
                ENUM_ItemMallUseType.TempleCompleteUpgradeThenCreateAll);
        }
        else
        {
            Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUITemple>.instance);

            Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
            Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
            Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
        }
    }

    /// <summary>
    /// "Finish now" button: prices the running upgrade or the whole creation queue in gems and
    /// confirms, or sends the player toward buying gems.
    /// </summary>
    void OnCompleteButtonClick(tk2dUIItem uiItem)
    {
        if (m_GodPowerTemplate == null)
        {
            return;
        }

        // Nothing running: the button does nothing.
        if (!Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerUpgrading() && !Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerCreating())
        {
            return;
        }

        // A temple building upgrade blocks it with a message box.
        if (CheckBuildingIsUpgrade())
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(108), GameDataDB.StrID(134),
                ENUM_MessageBoxType.OK);
            return;
        }

        if (Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerUpgrading())
        {
            //把正在升級中的神力去馬上完成
            TimeSpan tsremain = GetGodPowerUpgradeRemainTime();

            int PriceGem = 0;
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, Mathf.FloorToInt((float)tsremain.TotalSeconds), ref PriceGem);
            int useGemCount = (int)PriceGem;

            if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() >= useGemCount)
            {
                // First entry with a set upgradeTime, matching GetGPUpgradePos; its name appears
                // in the confirmation message.
                int godPowerGUID = -1;
                foreach (var god in Project2App.instance.roleSystem.GetRoleData().godPower)
                {
                    if (god.Value.upgradeTime > new DateTime(1970, 1, 1))
                    {
                        godPowerGUID = god.Key;
                        break;
                    }
                }

                S_GodPower_Tmp godPower = GetGodPowerTemplate(godPowerGUID);

                Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(107));
                Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(4007), useGemCount,
                    GameDataDB.StrID(903), godPower.Name_CH));
                Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnCompleteConfirmBoxOK);
                Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, PriceGem);
            }
            else
            {
                Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUITemple>.instance);

                Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
                Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
                Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
                Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
                Singleton<GUIOKCancelBox>.instance.OpenEX();
            }
        }
        else if (Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerCreating())
        {
            //在祈禱中的話 直接秒
            int tstotalsec = Project2App.instance.roleSystem.GetRoleData().CalTotalGPCreateRemainTime();

            // Creation is priced on the whole queue's remaining seconds.
            int PriceGem = 0;
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, tstotalsec, ref PriceGem);
            int useGemCount = (int)PriceGem;

            if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() >= useGemCount)
            {
                Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(107));
                Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(3310), useGemCount,
                    GameDataDB.StrID(903)));
                Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnCompleteConfirmBoxOK);
                Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, PriceGem);
            }
            else
            {
                Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUITemple>.instance);

                Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
                Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
                Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
                Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
                Singleton<GUIOKCancelBox>.instance.OpenEX();
            }
        }
    }

    /// <summary>
    /// OK of "finish now". Because the timer may have finished while the box was open, it rechecks
    /// what runs and reprices it before buying.
    /// </summary>
    void OnCompleteConfirmBoxOK(tk2dUIItem uiItem)
    {
        if (m_GodPowerTemplate == null)
        {
            return;
        }

        if (!Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerUpgrading() && !Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerCreating())
        {
            return;
        }

        if (Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerUpgrading())
        {
            //把正在升級中的神力去馬上完成
            TimeSpan tsremain = GetGodPowerUpgradeRemainTime();

            int PriceGem = 0;
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, Mathf.FloorToInt((float)tsremain.TotalSeconds), ref PriceGem);
            int useGemCount = (int)PriceGem;

            if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() >= useGemCount)
            {
                int godPowerGUID = -1;
                foreach (var god in Project2App.instance.roleSystem.GetRoleData().godPower)
                {
                    if (god.Value.upgradeTime > new DateTime(1970, 1, 1))
                    {
                        godPowerGUID = god.Key;
                        break;
                    }
                }

                // Purchase for the upgrading slot with the floored remaining seconds.
                JsonSlot_ItemMall.ItemMallBuy(2102, 1, godPowerGUID, Mathf.FloorToInt((float)tsremain.TotalSeconds), 0, 0);
            }
            else
            {
                Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUITemple>.instance);

                Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
                Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
                Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
                Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
                Singleton<GUIOKCancelBox>.instance.OpenEX();
            }
        }
        else if (Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerCreating())
        {
            //在祈禱中的話 直接秒
            int tstotalsec = Project2App.instance.roleSystem.GetRoleData().CalTotalGPCreateRemainTime();

            int PriceGem = 0;
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, tstotalsec, ref PriceGem);
            int useGemCount = (int)PriceGem;

            if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() >= useGemCount)
            {
                // Queue purchase with slot 0 and the total remaining seconds.
                JsonSlot_ItemMall.ItemMallBuy(2103, 1, 0, tstotalsec, 0, 0);
            }
            else
            {
                Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUITemple>.instance);

                Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
                Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
                Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
                Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
                Singleton<GUIOKCancelBox>.instance.OpenEX();
            }
        }
    }

    /// <summary>
    /// OK of "finish creation queue, then upgrade"; rechecks state and price at OK time.
    /// </summary>
    void OnCompleteCreateThenUpgradeConfirmBoxOK(tk2dUIItem uiItem)
    {
        if (m_GodPowerTemplate == null)
        {
            return;
        }

        if (!Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerCreating())
        {
            return;
        }

        int godPowerGUID = Project2App.instance.roleSystem.GetRoleData().GetGPHighestCreateOrderPos();
        if (godPowerGUID == -1)
        {
            return;
        }

        S_GodPower god = Project2App.instance.roleSystem.GetRoleData().GetGodPower_ByPos(godPowerGUID);
        if (god == null)
        {
            return;
        }

        int tstotalsec = Project2App.instance.roleSystem.GetRoleData().CalTotalGPCreateRemainTime();

        int PriceGem = 0;
        C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, tstotalsec, ref PriceGem);
        int useGemCount = (int)PriceGem;

        if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() >= useGemCount)
        {
            // The purchase carries the upgrade follow-up and the selected slot.
            Project2App.instance.m_ItemMallManager.AddUseDataAndItemMallBuy(2103, 1, godPowerGUID, tstotalsec,
                ENUM_ItemMallUseType.TempleCompleteCreateThenUpgrade,
                m_GodPowerGUID);
        }
        else
        {
            Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUITemple>.instance);

            Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
            Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
            Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
        }
    }

    /// <summary>
    /// OK of "finish running upgrade, then upgrade the selected slot"; same checks as the other
    /// chained handlers.
    /// </summary>
    void OnCompleteUpgradeThenUpgradeConfirmBoxOK(tk2dUIItem uiItem)
    {
        if (m_GodPowerTemplate == null)
        {
            return;
        }

        if (!Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerUpgrading())
        {
            return;
        }

        int godPowerGUID = GetGPUpgradePos();
        if (godPowerGUID == -1)
        {
            return;
        }

        S_GodPower god = Project2App.instance.roleSystem.GetRoleData().GetGodPower_ByPos(godPowerGUID);
        if (god == null)
        {
            return;
        }

        //把正在升級中的神力 馬上完成
        int remainSec = Mathf.FloorToInt((float)GetGodPowerUpgradeRemainTime().TotalSeconds);

        int PriceGem = 0;
        C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, remainSec, ref PriceGem);
        int useGemCount = (int)PriceGem;

        if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() >= useGemCount)
        {
            Project2App.instance.m_ItemMallManager.AddUseDataAndItemMallBuy(2102, 1, godPowerGUID, remainSec,
                ENUM_ItemMallUseType.TempleCompleteUpgradeThenUpgrade,
                m_GodPowerGUID);
        }
        else
        {
            Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUITemple>.instance);

            Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
            Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
            Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
        }
    }

    /// <summary>
    /// OK of "finish running upgrade, then instant upgrade"; same checks, different follow-up type.
    /// </summary>
    void OnCompleteUpgradeThenLightingUpgradeConfirmBoxOK(tk2dUIItem uiItem)
    {
        if (m_GodPowerTemplate == null)
        {
            return;
        }

        if (!Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerUpgrading())
        {
            return;
        }

        int godPowerGUID = GetGPUpgradePos();
        if (godPowerGUID == -1)
        {
            return;
        }

        S_GodPower god = Project2App.instance.roleSystem.GetRoleData().GetGodPower_ByPos(godPowerGUID);
        if (god == null)
        {
            return;
        }

        //把正在升級中的神力 馬上完成
        int remainSec = Mathf.FloorToInt((float)GetGodPowerUpgradeRemainTime().TotalSeconds);

        int PriceGem = 0;
        C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, remainSec, ref PriceGem);
        int useGemCount = (int)PriceGem;

        if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() >= useGemCount)
        {
            Project2App.instance.m_ItemMallManager.AddUseDataAndItemMallBuy(2102, 1, godPowerGUID, remainSec,
                ENUM_ItemMallUseType.TempleCompleteUpgradeThenLightingUpgrade,
                m_GodPowerGUID);
        }
        else
        {
            Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUITemple>.instance);

            Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
            Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
            Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
        }
    }

    /// <summary>
    /// Selects a ball: reads the slot index from the clone's name suffix, copies its data, pulses
    /// the buttons, refreshes the info panel and rotates the carousel so this ball moves to
    /// position 0.
    /// </summary>
    void OnSlotButtonClick(tk2dUIItem uiItem)
    {
        // E.g. a clone named "<base>4" gives 4; the range check below rejects indexes outside the
        // list.
        int slotIndex = System.Convert.ToInt32(uiItem.name.Substring(m_SlotRefObj.name.Length));
        if (slotIndex < 0 || slotIndex >= m_BallSlotList.Count)
        {
            return;
        }

        cUI_GodPowerBallSlot _slot = m_BallSlotList[slotIndex];

        // The previous selection is kept before switching.
        m_LastGodPowerGUID = m_GodPowerGUID;
        m_GodPowerGUID = slotIndex;
        m_GodPowerData = _slot.m_GodPowerData;
        m_GodPowerTemplate = _slot.m_GodPowerTemplate;

        // ScaleButton also runs RefreshPrayButton, so the buttons follow the new selection.
        ScaleButton();
        SetInfoData(m_GodPowerGUID, false);

        // Runs after the selection fields change, because RotateSlot looks up the slot by
        // m_GodPowerGUID.
        RotateSlot();
    }

    /// <summary>
    /// Turns the carousel so the selected ball reaches position 0 by the shorter direction,
    /// tweening every ball through each reference position on its way.
    /// </summary>
    void RotateSlot()
    {
        int checkSlot = m_BallSlotList.FindIndex(r => r.m_SlotGUID.Equals(m_GodPowerGUID));
        if (checkSlot < 0)
            return;

        // Already at the front: no rotation.
        int nowPos = m_BallSlotList[checkSlot].m_NowPos;
        if (nowPos == 0)
            return;

        // Steps needed going right; e.g. with 5 balls and nowPos 3, right takes 2 steps and left
        // 3, so right wins. nowPos 1 gives left 1 versus right 4.
        var totalCount = m_BallSlotList.Count - nowPos;
        bool isRight = nowPos > totalCount ? true : false;//是否右方

        // Steps taken: nowPos when turning left, totalCount when turning right, e.g. nowPos 2
        // gives left with 2 steps.
        int count = nowPos;
        if (isRight)
            count = totalCount;

        List<Vector3> posList = new List<Vector3>();
        List<Vector3> scaleList = new List<Vector3>();
        // Paths always follow layout 0.
        var refData = m_RefTypeList[0];

        for (int i = 0; i < m_BallSlotList.Count; ++i)
        {
            // The path lists are reused for each ball, so they are cleared first.
            posList.Clear();
            scaleList.Clear();

            if (!isRight)
            {
                // Moving left, each ball visits positions nowPos-1 down to nowPos-count, wrapping
                // below 0, e.g. from 1 with 2 steps: 0 then 4.
                for (int pos = m_BallSlotList[i].m_NowPos - 1; pos >= m_BallSlotList[i].m_NowPos - count; --pos)
                {
                    int _pos = pos;
                    if (_pos < 0)
                        _pos += m_BallSlotList.Count;
                    _pos %= m_BallSlotList.Count;

                    posList.Add(refData.m_RefPosList[_pos].gameObject.transform.localPosition);
                    scaleList.Add(refData.m_RefPosList[_pos].scale);
                }

                // Final position after the move, wrapped into 0 to Count-1.
                int endPos = m_BallSlotList[i].m_NowPos - count;
                if (endPos < 0)
                    endPos += m_BallSlotList.Count;
                endPos %= m_BallSlotList.Count;

                m_BallSlotList[i].m_NowPos = endPos;
            }
            else
            {
                // Moving right, positions run upward and wrap with modulo, e.g. from 3 with 2
                // steps: 4 then 0.
                for (int pos = m_BallSlotList[i].m_NowPos + 1; pos <= m_BallSlotList[i].m_NowPos + count; ++pos)
                {
                    int _pos = pos;
                    if (_pos < 0)
                        _pos += m_BallSlotList.Count;
                    _pos %= m_BallSlotList.Count;

                    posList.Add(refData.m_RefPosList[_pos].gameObject.transform.localPosition);
                    scaleList.Add(refData.m_RefPosList[_pos].scale);
                }

                int endPos = m_BallSlotList[i].m_NowPos + count;
                if (endPos < 0)
                    endPos += m_BallSlotList.Count;
                endPos %= m_BallSlotList.Count;

                m_BallSlotList[i].m_NowPos = endPos;
            }

            if (posList.Count > 0)
            {
                // The ball ignores clicks while moving; OnSlotRotateComplete enables it again.
                m_BallSlotList[i].m_Base.enabled = false;

                // 0.3 s per step, e.g. 2 steps take 0.6 s along a curved path through the visited
                // positions.
                float time = 0.3f * count;
                float delay = 0;

                string animID = string.Format("{0}: {1}", gameObject.name, "RotateSlot");
                Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();
                parms.Id(animID);
                parms.Prop("localPosition", new Holoville.HOTween.Plugins.PlugVector3Path(posList.ToArray(), Holoville.HOTween.PathType.Curved));
                parms.Delay(delay);
                parms.OnComplete(OnSlotRotateComplete, new object[] { m_BallSlotList[i], animID });
                Holoville.HOTween.HOTween.To(
                    m_BallSlotList[i].m_Base.transform, time, parms);

                if (scaleList.Count > 0)
                {
                    for (int j = 0; j < scaleList.Count; ++j)
                    {
                        time = 0.3f;
                        // One scale tween per step, each 0.3 s and started 0.3 s after the
                        // previous, so size changes keep pace with the path.
                        delay = 0.3f * j;

                        animID = string.Format("{0}: {1}{2}", gameObject.name, "localScale", j);
                        parms = new Holoville.HOTween.TweenParms();
                        parms.Id(animID);
                        parms.Prop("localScale", scaleList[j]);
                        parms.Delay(delay);
                        parms.OnComplete(OnSlotScaleComplete, new object[] { m_BallSlotList[i], animID });
                        Holoville.HOTween.HOTween.To(m_BallSlotList[i].m_Base.transform, time, parms);
                    }
                }
            }
        }
    }

    /// <summary>
    /// End of a ball's path tween: re-enables the ball's click and kills tweens with that id.
    /// </summary>
    public void OnSlotRotateComplete(Holoville.HOTween.TweenEvent tweenData)
    {
        if (((object[])tweenData.parms)[0] == null)
        {
            return;
        }
        // parms holds the slot and the tween id, packed by RotateSlot.
        cUI_GodPowerBallSlot slot = (cUI_GodPowerBallSlot)((object[])tweenData.parms)[0];
        string animID = (string)((object[])tweenData.parms)[1];

        slot.m_Base.enabled = true;
        Holoville.HOTween.HOTween.Kill(animID);
    }

    /// <summary>
    /// End of a scale step: kills the tween by its per-step id.
    /// </summary>
    public void OnSlotScaleComplete(Holoville.HOTween.TweenEvent tweenData)
    {
        if (((object[])tweenData.parms)[0] == null)
        {
            return;
        }
        cUI_GodPowerBallSlot slot = (cUI_GodPowerBallSlot)((object[])tweenData.parms)[0];
        string animID = (string)((object[])tweenData.parms)[1];

        Holoville.HOTween.HOTween.Kill(animID);
    }

    /// <summary>
    /// Shows a tip from the tip table next to the clicked sprite, word-wrapped at width 999; the
    /// handlers below differ only in the tip ID.
    /// </summary>
    void OnGodPowerCountSpriteClick(tk2dUIItem uiItem)
    {
        S_Tip_Tmp tip = GameDataDB.TipDB.GetData(20003);
        string tipText = TextMeshHelper.WarpWord(tip.TipText, 999);
        m_tipScript.ShowTip(tipText, uiItem.transform.position);
    }

    void OnGodPower0Effect1SpriteClick(tk2dUIItem uiItem)
    {
        S_Tip_Tmp tip = GameDataDB.TipDB.GetData(20000);
        string tipText = TextMeshHelper.WarpWord(tip.TipText, 999);
        m_tipScript.ShowTip(tipText, uiItem.transform.position);
    }

    void OnGodPower1Effect1SpriteClick(tk2dUIItem uiItem)
    {
        S_Tip_Tmp tip = GameDataDB.TipDB.GetData(20001);
        string tipText = TextMeshHelper.WarpWord(tip.TipText, 999);
        m_tipScript.ShowTip(tipText, uiItem.transform.position);
    }

    void OnGodPower1Effect2SpriteClick(tk2dUIItem uiItem)
    {
        S_Tip_Tmp tip = GameDataDB.TipDB.GetData(20002);
        string tipText = TextMeshHelper.WarpWord(tip.TipText, 999);
        m_tipScript.ShowTip(tipText, uiItem.transform.position);
    }

    /// <summary>
    /// Uses the same tip record as OnGodPower1Effect2SpriteClick.
    /// </summary>
    void OnGodPower2Effect1SpriteClick(tk2dUIItem uiItem)
    {
        S_Tip_Tmp tip = GameDataDB.TipDB.GetData(20002);
        string tipText = TextMeshHelper.WarpWord(tip.TipText, 999);
        m_tipScript.ShowTip(tipText, uiItem.transform.position);
    }

    /// <summary>
    /// One carousel layout: per-position reference sprites whose local position, scale and sprite
    /// ID place the balls.
    /// </summary>
    [System.Serializable]
    public class S_RefPosContent
    {
        public List<tk2dSprite> m_RefPosList = new List<tk2dSprite>();
    }

    #region DynamicList
    /// <summary>
    /// Virtualised list of queued or upgrading god powers. m_DisplayData holds their GUIDs,
    /// cUI_GodPowerPraySlot wrappers show them, and clicking an entry cancels a queued creation or
    /// asks to cancel the upgrade.
    /// </summary>
    [System.Serializable]
    public class MyDynamicListController : DynamicListController
    {
        // This is the list that we want to virtualize - it's data for our display content
        public List<cUI_GodPowerPraySlot> m_SlotList = new List<cUI_GodPowerPraySlot>();

        // This is the list that we want to virtualize - it's data for our display content
        public List<int> m_DisplayData = new List<int>();

        /// <summary>
        /// Starts with index 0 selected and no GUID (-1) until InitBuildingGUID or a click sets it.
        /// </summary>
        public MyDynamicListController()
        {
            m_NowClickID = 0;
            m_NowClickGodPowerGUID = -1;
        }

        /// <summary>
        /// Index into m_DisplayData of the last clicked or initial entry.
        /// </summary>
        public int m_NowClickID { get; private set; }
        public int m_NowClickGodPowerGUID { get; private set; }

        /// <summary>
        /// Negative indexes are ignored, so the previous index stays.
        /// </summary>
        public void SetNowClickID(int ClickID)
        {
            if (ClickID < 0)
            {
                return;
            }
            m_NowClickID = ClickID;
        }

        /// <summary>
        /// Clamps the index to 0 when the data shrank past it, e.g. 3 entries and index 4 give 0,
        /// then caches that entry's GUID; empty data leaves both unchanged.
        /// </summary>
        public void InitBuildingGUID()
        {
            if (m_DisplayData == null || m_DisplayData.Count == 0)
            {
                return;
            }

            if (m_NowClickID >= m_DisplayData.Count)
            {
                m_NowClickID = 0;
            }
            m_NowClickGodPowerGUID = m_DisplayData[m_NowClickID];

        }

        public override int GetDisplayDataCount()
        {
            return m_DisplayData.Count;
        }

        /// <summary>
        /// After the base class builds the item pool, each unused item is wrapped once in a slot
        /// and hooked to the click handler.
        /// </summary>
        public override void CreateListGraphics()
        {
            base.CreateListGraphics();

            int count = 0;
            foreach (var item in m_UnusedContentItems)
            {
                cUI_GodPowerPraySlot _slot = new cUI_GodPowerPraySlot();
                _slot.Init(item.gameObject);
                _slot.m_Base.OnClickUIItem += OnSlotButtonClick;

                m_SlotList.Add(_slot);
                ++count;
            }
        }

        /// <summary>
        /// Fills a pooled item for data index itemId, finding its wrapper by the item's transform.
        /// </summary>
        protected override void CustomizeListObject(Transform contentRoot, int itemId)
        {
            base.CustomizeListObject(contentRoot, itemId);

            int checkSlot = m_SlotList.FindIndex(r => r.m_Base.transform.Equals(contentRoot));
            if (checkSlot < 0)
                return;

            m_SlotList[checkSlot].SetData(m_DisplayData[itemId]);

            if (m_NowClickID != -1 && itemId == m_NowClickID)
            {
            }
        }

        /// <summary>
        /// Empties the wrapper of an item the base class takes off screen.
        /// </summary>
        protected override void ClearListObject(Transform contentRoot)
        {
            base.ClearListObject(contentRoot);

            int checkSlot = m_SlotList.FindIndex(r => r.m_Base.transform.Equals(contentRoot));
            if (checkSlot < 0)
                return;

            m_SlotList[checkSlot].SetEmpty();
        }

        /// <summary>
        /// Same clamp as InitBuildingGUID without updating the cached GUID.
        /// </summary>
        public void RefreshSelectContent()
        {
            if (m_DisplayData == null || m_DisplayData.Count == 0)
            {
                return;
            }

            if (m_NowClickID >= m_DisplayData.Count)
            {
                m_NowClickID = 0;
            }
        }

        /// <summary>
        /// Click on a list item: finds which cached item contains the clicked part, turns that into
        /// a data index, and acts on the entry.
        /// </summary>
        private void OnSlotButtonClick(tk2dUIItem uiItem)
        {
            // The user clicked over some part of our widget but we want to find the
            // the content item to figure out which one we clicked on.
            int contentCount = 0;
            int itemId = -1;
            foreach (var item in m_CachedContentItems)
            {
                if (uiItem.transform.IsChildOf(item))
                {
                    itemId = contentCount;
                    // Break out of the loop and don't increment anymore - we have our data
                    break;
                }
                ++contentCount;
            }

            // Data index is the first cached item's index plus the offset, e.g. first cached 4 and
            // the third cached item give 6.
            m_NowClickID = m_FirstCachedItem + itemId;

            if (m_NowClickID < 0 || m_NowClickID >= m_DisplayData.Count)
            {
                return;
            }

            m_NowClickGodPowerGUID = m_DisplayData[m_NowClickID];

            S_GodPower godPower = Project2App.instance.roleSystem.GetRoleData().GetGodPower_ByPos(m_NowClickGodPowerGUID);
            if (godPower != null)
            {
                // A queued creation is cancelled one unit at once without confirmation; an upgrade
                // asks first.
                if (godPower.createOrder > 0)
                {
                    // Cancel
                    JsonSlot_Farm.GodPowerCreateCancel(m_NowClickGodPowerGUID, 1);
                }
                else if (godPower.upgradeTime > new DateTime(1970, 1, 1))
                {
                    // Cancel
                    Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(103),
                                                            string.Empty));
                    Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(3307),
                                                                GameDataDB.StrID(902)));
                    Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnCancelUpgradeConfirmBoxOK);
                    Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(OnCancelUpgradeConfirmBoxCancel);
                    Singleton<GUIOKCancelBox>.instance.OpenEX();
                }
            }
        }

        /// <summary>
        /// Cancels the upgrade of the GUID stored at click time.
        /// </summary>
        void OnCancelUpgradeConfirmBoxOK(tk2dUIItem uiItem)
        {
            JsonSlot_Farm.GodPowerUpgradeCancel(m_NowClickGodPowerGUID);
        }

        void OnCancelUpgradeConfirmBoxCancel(tk2dUIItem uiItem)
        {
        }
    }
    #endregion

    #region comparer
    /// <summary>
    /// Orders GUIDs by their createOrder, lowest first, so the queue head appears at the top.
    /// </summary>
    public class TopPriorityComparer : IComparer<int>
    {
        public int Compare(int x, int y)
        {
            int a = 0;

            double thisOrder, nextOrder = 0;

            // Missing keys or null entries compare as equal, which leaves them where they are.
            if (!Project2App.instance.roleSystem.GetRoleData().godPower.ContainsKey(x) ||
                !Project2App.instance.roleSystem.GetRoleData().godPower.ContainsKey(y))
                return 0;

            S_GodPower thisData = Project2App.instance.roleSystem.GetRoleData().godPower[x];
            S_GodPower nextData = Project2App.instance.roleSystem.GetRoleData().godPower[y];

            if (thisData == null || nextData == null)
            {
                return 0;
            }

            thisOrder = thisData.createOrder;
            nextOrder = nextData.createOrder;

            // E.g. createOrder 2 against 1 returns 1, so the order-1 entry sorts ahead.
            if (thisOrder < nextOrder)
            {
                a = -1;
            }
            else if (thisOrder > nextOrder)
            {
                a = 1;
            }
            else
            {
                a = 0;
            }

            return a;
        }
    }
    #endregion
}
