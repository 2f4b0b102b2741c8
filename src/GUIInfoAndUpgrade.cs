/*
 * Drives a modal panel that shows a building's stats and, in the upgrade show types, the next
 * level's gains together with the price, time and gem cost of upgrading. Callers set the show type
 * through CustomOpen. They then fill the panel with SetDataByBuildingGUID for a placed building or
 * SetDataByUnitTempleteID for a bare template. Both run SetCommonData first, which stores
 * m_UnitTemplete, hides every type-specific group and reveals the one for the unit type. Five
 * nested list controllers draw slot lists fed by the Collect methods, and the button and tip
 * handlers chain confirm boxes that spend gold or gems.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
 
/// <summary>
/// Single shared menu; the nested list controllers bind slot clicks through
/// Singleton&lt;GUIInfoAndUpgrade&gt;.instance rather than through a direct reference, and the item
/// mall wait list receives it the same way.
/// </summary>
[PrefabAttribute("Prefabs/HUD/Menu/InfoAndUpgradeMenu")]
public class GUIInfoAndUpgrade : Singleton<GUIInfoAndUpgrade>
{
    //Main
    public tk2dUIItem           m_CloseButton;
    /// <summary>
    /// Box collider behind the panel. Start sizes it to the UI screen, and Update raycasts against
    /// it so that a left click hitting it hides an open tip.
    /// </summary>
    public GameObject           m_InputMaskCollider;
    /// <summary>
    /// Local position of the building sprite captured in Awake. SetCommonData restores it before
    /// measuring and re-offsetting the sprite, so offsets from earlier openings do not add up.
    /// </summary>
    private Vector3             m_BuildingSpriteOriLocalPos = new Vector3();

    
    /// <summary>
    /// Reset to -1 at the start of each UpgradeButtonClick and set to a real GUID only when no
    /// worker is free. OnCompleteAndUpgradeConfirmBoxOK reads it later, so it must keep its value
    /// until the confirm box is answered.
    /// </summary>
    private int m_UpgradeingBuildingGUID = 0;            //用於紀錄當前正在升級中的建築物的GUID

    //Common
    public TextMeshPro m_LVText;
    public TextMesh                m_NameText;
    public tk2dSprite              m_BuildingSprite;
    /// <summary>
    /// Shown only in the upgrade show types, where it carries the next level's build experience.
    /// </summary>
    public tk2dSlicedSprite        m_GameExpFrame;
    public TextMesh                m_GameExpTitleText;
    public TextMeshPro             m_GameExpValueText;

    //HP
    public GameObject              m_HPContent;
    /// <summary>
    /// Each value text has a plus text beside it that shows the next-level gain; the plus text
    /// stays hidden unless the gain is positive.
    /// </summary>
    public TextMesh                m_HPValueText;
    public TextMesh                m_HPValuePlusText;
    public tk2dUIItem              m_HPSprite;

    //防禦力
    public GameObject              m_DefenseContent;
    public TextMesh                m_DefenseValueText;
    public TextMesh                m_DefenseValuePlusText;
    public tk2dUIItem              m_DefenseSprite;

    //說明文字
    public SmartTextMesh           m_DescValueText;
    /// <summary>
    /// Local y given to a value text when its plus text is shown. SetTransformPosYShift puts
    /// unshifted values back at y = 0.
    /// </summary>
    public float                   m_ValuePosYShift;
    
    
    

    //獨有
    

    //Castle
    public GameObject              m_CastleContent;
    public tk2dUIItem              m_GoldMaxSprite;
    public TextMesh                m_GoldValueText;
    public TextMesh                m_GoldValuePlusText;
    public TextMesh                m_GoldMaxText;
    public tk2dUIItem              m_SoulMaxSprite;
    public TextMesh                m_SoulValueText;
    public TextMesh                m_SoulValuePlusText;
    public TextMesh                m_SoulMaxText;
    public tk2dUIItem              m_PeopleNumSprite;
    public TextMesh                m_PeopleNumValueText;
    public TextMesh                m_PeopleNumValuePlusText;
    public tk2dUIItem              m_LvLimitationSprite;
    public TextMesh                m_LvLimitationText;
    public TextMesh                m_LvLimitationPlusText;
    
    /// <summary>
    /// Shown only when the castle unlock list is longer than its visible area.
    /// </summary>
    public GameObject              m_ScrollAreaArrows;

    /// <summary>
    /// Shared tip popup for every stat icon. All tip handlers open it only when it is not already
    /// showing, and Update hides it.
    /// </summary>
    public GUITipSprite m_tipScript;
             
    //以上4項數值資料內容

    public GameObject               m_CastleUpgradeContent;
    public InfoCastleDynamicListController m_InfoCastleDynamicListController;

    /// <summary>
    /// Filled by CollectNextLevelUnit and handed by reference to the castle list controller, so
    /// clearing it also empties the list that the controller displays.
    /// </summary>
    List<S_Unit_Tmp> m_CollectUnitTemplete = new List<S_Unit_Tmp>();
    /// <summary>
    /// Filled by CollectNextLevelCitizen and shared in the same way as m_DisplayData2 of the castle
    /// controller.
    /// </summary>
    List<S_Citizen_Tmp> m_CollectCitizenTemplete = new List<S_Citizen_Tmp>();

    /// <summary>
    /// Castle unlock list. Item ids below m_DisplayData.Count show unit templates, and the ids
    /// after them show citizen templates from m_DisplayData2.
    /// </summary>
    [System.Serializable]
    public class InfoCastleDynamicListController : DynamicListController
    {
        /// <summary>
        /// One wrapper per pooled row transform, built in CreateListGraphics and found again by its
        /// transform whenever a row is reused.
        /// </summary>
        public List<cUI_InfoAndUpgradeCastleSlot>   m_SlotList = new List<cUI_InfoAndUpgradeCastleSlot>();

        /// <summary>
        /// Starts at 0 in the constructor and changes only through SetNowClickID.
        /// </summary>
        public int                   m_NowClickID{get; private set;}
        public List<S_Unit_Tmp>      m_DisplayData = new List<S_Unit_Tmp>();
        public List<S_Citizen_Tmp>      m_DisplayData2 = new List<S_Citizen_Tmp>();

        public InfoCastleDynamicListController()
        {
            m_NowClickID        = 0;
        }

        /// <summary>
        /// Negative ids are ignored, so m_NowClickID never goes below 0.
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
        /// Rows cover both lists back to back; 3 units and 2 citizens give 5 rows.
        /// </summary>
        public override int GetDisplayDataCount()
        {
            return m_DisplayData.Count + m_DisplayData2.Count;
        }

        /// <summary>
        /// Wraps each pooled row transform in a slot object and routes its click to
        /// OnCastleUpgradeUnitSpriteClick on the singleton. Awake calls it once, and each call
        /// appends to m_SlotList.
        /// </summary>
        public override void CreateListGraphics()
        {
            base.CreateListGraphics();

            int index = 0;
            foreach (Transform theTransform in m_UnusedContentItems)
            {
                cUI_InfoAndUpgradeCastleSlot tempGrid = new cUI_InfoAndUpgradeCastleSlot();
                tempGrid.Init(theTransform.gameObject);
                tempGrid.m_Base.OnClickUIItem += Singleton<GUIInfoAndUpgrade>.instance.OnCastleUpgradeUnitSpriteClick;
                
                m_SlotList.Add(tempGrid);                  
                
                index++;
            }
        }

        protected override void CustomizeListObject (Transform contentRoot, int itemId)
        {
            base.CustomizeListObject(contentRoot, itemId);
            // Finds the slot that wraps the row being reused. A transform with no slot leaves the
            // row as the base class set it up.
            int i = m_SlotList.FindIndex(r => r.m_Base.transform.Equals(contentRoot));
            
            if (i < 0)
            {
                return;
            }

            // Example with 3 units and 2 citizens: itemId 1 shows m_DisplayData[1], and itemId 4
            // falls through to m_DisplayData2[4 - 3], which is m_DisplayData2[1]. Ids of 5 or more
            // change nothing.
            if (itemId < m_DisplayData.Count)
            {
                m_SlotList[i].SetUnitData(m_DisplayData[itemId]);
            }
            else if (itemId >= m_DisplayData.Count && itemId < m_DisplayData.Count + m_DisplayData2.Count)
            {
                int temp = itemId - m_DisplayData.Count;

                if (temp >= 0)
                {
                    m_SlotList[i].SetCitizenData(m_DisplayData2[temp]);
                }
            }
        } 
    }


    //TelePort
    public GameObject               m_TelePortContent;
    public InfoTelePortDynamicListController m_InfoTelePortDynamicListController;

    /// <summary>
    /// Teleport list with five fixed entries. Each slot learns its creation-order index through
    /// m_RangeIndex, and its click goes to OnTeleportSpriteClick.
    /// </summary>
    [System.Serializable]
    public class InfoTelePortDynamicListController : DynamicListController
    {
        public List<cUI_InfoAndUpgradeTelePortSlot>   m_SlotList = new List<cUI_InfoAndUpgradeTelePortSlot>();

        /// <summary>
        /// Holds 0 through 4 from the constructor; each value is passed unchanged to the slot's
        /// SetData.
        /// </summary>
        public List<int>             m_DisplayData     = new List<int>();

        public InfoTelePortDynamicListController()
        {
            // Fills five fixed entries, 0 to 4, so the list always has five rows.
            for (int i = 0 ; i < 5 ;++i)
            {
                m_DisplayData.Add(i);
            }
        }
    
        public override int GetDisplayDataCount()
        {
            return m_DisplayData.Count;
        }

        public override void CreateListGraphics()
        {
            base.CreateListGraphics();

            int index = 0;
            foreach (Transform theTransform in m_UnusedContentItems)
            {
                cUI_InfoAndUpgradeTelePortSlot tempGrid = new cUI_InfoAndUpgradeTelePortSlot();
                tempGrid.Init(theTransform.gameObject);
                // The index follows the order of m_UnusedContentItems, so the first pooled row
                // gets 0.
                tempGrid.m_RangeIndex = index;
                tempGrid.m_Base.OnClickUIItem += Singleton<GUIInfoAndUpgrade>.instance.OnTeleportSpriteClick;

                m_SlotList.Add(tempGrid);                  
                
                index++;
            }
        }

        protected override void CustomizeListObject (Transform contentRoot, int itemId)
        {
            base.CustomizeListObject(contentRoot, itemId);
            int i = m_SlotList.FindIndex(r => r.m_Base.transform.Equals(contentRoot));
            
            if (i < 0)
            {
                return;
            }

            // There is no range check here; itemId indexes m_DisplayData directly, so it must stay
            // below the five entries.
            m_SlotList[i].SetData(m_DisplayData[itemId]);
        } 
    }
    

    //Barrack
    public GameObject              m_BarrackContent;
    public tk2dUIItem              m_StarLvSprite;
    public TextMesh                m_StarLvValueText;
    public TextMesh                m_StarLvValuePlusText;
    public tk2dUIItem              m_MaxRowsSprite;
    public TextMesh                m_MaxRowsText;

    //以上2項數值資料內容
    
    
    //Temple
    public GameObject              m_TempleContent;
    public InfoGodPowerDynamicListController m_InfoGodPowerDynamicListController;

    /// <summary>
    /// God power list. It has the same five fixed entries as the teleport list, and its clicks go
    /// to OnGodPowerSpriteClick, which identifies the slot by its position in m_SlotList.
    /// </summary>
    [System.Serializable]
    public class InfoGodPowerDynamicListController : DynamicListController
    {
        public List<cUI_InfoAndUpgradeGodPowerSlot>   m_SlotList = new List<cUI_InfoAndUpgradeGodPowerSlot>();

        public List<int>             m_DisplayData     = new List<int>();

        public InfoGodPowerDynamicListController()
        {
            for (int i = 0 ; i < 5 ;++i)
            {
                m_DisplayData.Add(i);
            }
        }
    
        public override int GetDisplayDataCount()
        {
            return m_DisplayData.Count;
        }

        public override void CreateListGraphics()
        {
            base.CreateListGraphics();

            int index = 0;
            foreach (Transform theTransform in m_UnusedContentItems)
            {
                cUI_InfoAndUpgradeGodPowerSlot tempGrid = new cUI_InfoAndUpgradeGodPowerSlot();
                tempGrid.Init(theTransform.gameObject);
                tempGrid.m_Base.OnClickUIItem += Singleton<GUIInfoAndUpgrade>.instance.OnGodPowerSpriteClick;

                m_SlotList.Add(tempGrid);                  
                
                index++;
            }
        }

        protected override void CustomizeListObject (Transform contentRoot, int itemId)
        {
            base.CustomizeListObject(contentRoot, itemId);
            int i = m_SlotList.FindIndex(r => r.m_Base.transform.Equals(contentRoot));
            
            if (i < 0)
            {
                return;
            }

            // itemId indexes m_DisplayData directly, so only ids 0 to 4 are valid.
            m_SlotList[i].SetData(m_DisplayData[itemId]);
        } 
    }

    //PracticingTower
    public GameObject              m_PracticingTowerContent;
    public tk2dTextMesh            m_GoldBuffValueText;
    public tk2dTextMesh            m_SoulBuffValueText;
    public tk2dTextMesh            m_PracticeSkillValueText;
    public tk2dTextMesh            m_PracticeAdventureValueText;

    //以上4項數值資料內容

    //Hospital
    public GameObject              m_HospitalContent;
    public tk2dTextMesh            m_HPBuffValueText;

    //ShoeStore
    public GameObject              m_ShoeStoreContent;
    public tk2dTextMesh            m_SpeedBuffValueText;
    
    //Produce
    public GameObject              m_ProduceContent;
    public tk2dUIItem              m_ProduceSpeedSprite;
    public TextMesh                m_ProduceSpeedValueText;
    public TextMesh                m_ProduceSpeedValuePlusText;
    public tk2dSprite              m_ProduceMaxSprite;
    public tk2dUIItem              m_ProduceMaxSpriteForClick;
    public TextMesh                m_ProduceMaxText;
    public TextMesh                m_ProduceMaxPlusText;
    public tk2dSprite              m_ProduceStoreSprite;
    public tk2dUIItem              m_ProduceStoreSpriteForClick;
    public TextMesh                m_ProduceStoreText;
    public TextMesh                m_ProduceStorePlusText;

    //以上6項數值資料內容
    public InfoAssignDynamicListController m_InfoProduceDynamicListController;
    /// <summary>
    /// Citizen GUIDs already assigned to a produce building, filled by CollectAssignData.
    /// </summary>
    List<int> m_CollectProduceAssignData = new List<int>();
    /// <summary>
    /// One entry per slot frame from CollectFrameType: 0 for a slot the current level already has,
    /// and 1 for a slot the next level adds.
    /// </summary>
    List<int> m_CollectProduceFrameType = new List<int>();

    //Bunker
    public GameObject              m_BunkerContent;
    public TextMesh                m_AddMaxHPValueText;
    public TextMesh                m_AddMaxHPValuePlusText;
    public tk2dUIItem              m_AddMaxHPSprite;

    //以上1項數值資料內容
    public InfoAssignDynamicListController m_InfoBunkerDynamicListController;
    /// <summary>
    /// Bunker counterpart of m_CollectProduceAssignData, filled from the building's bunker record.
    /// </summary>
    List<int> m_CollectBunkerAssignData = new List<int>();
    /// <summary>
    /// Bunker counterpart of m_CollectProduceFrameType, built with the same 0 and 1 rule.
    /// </summary>
    List<int> m_CollectBunkerFrameType = new List<int>();

    /// <summary>
    /// Assignment slot list used by both the produce and the bunker sections. Rows show assigned
    /// citizen GUIDs first and frame types after them, and these slots get no click handler.
    /// </summary>
    [System.Serializable]
    public class InfoAssignDynamicListController : DynamicListController
    {
        public List<cUI_InfoAndUpgradeAssignSlot>   m_SlotList = new List<cUI_InfoAndUpgradeAssignSlot>();
        public List<int>                            m_DisplayData = new List<int>();
        public List<int>                            m_DisplayData2 = new List<int>();

        public override int GetDisplayDataCount()
        {
            return m_DisplayData.Count + m_DisplayData2.Count;
        }

        public override void CreateListGraphics()
        {
            base.CreateListGraphics();

            int index = 0;
            foreach (Transform theTransform in m_UnusedContentItems)
            {
                cUI_InfoAndUpgradeAssignSlot tempGrid = new cUI_InfoAndUpgradeAssignSlot();
                tempGrid.Init(theTransform.gameObject);

                m_SlotList.Add(tempGrid);
                
                index++;
            }
        }

        protected override void CustomizeListObject (Transform contentRoot, int itemId)
        {
            base.CustomizeListObject(contentRoot, itemId);
            int i = m_SlotList.FindIndex(r => r.m_Base.transform.Equals(contentRoot));
            
            if (i < 0)
            {
                return;
            }

            // Example with 2 assigned GUIDs and frame types [0,0,1]: itemIds 0 and 1 call SetData
            // with the GUIDs, and itemIds 2 to 4 call SetFrameData with m_DisplayData2[0] to
            // m_DisplayData2[2].
            if (itemId < m_DisplayData.Count)
            {
                m_SlotList[i].SetData(m_DisplayData[itemId]);
            }
            else if (itemId >= m_DisplayData.Count && itemId < (m_DisplayData.Count + m_DisplayData2.Count))
            {
                int temp = itemId - m_DisplayData.Count;

                if (temp >= 0)
                {
                    m_SlotList[i].SetFrameData(m_DisplayData2[temp]);
                }
            }
        } 
    }

    //Tower
    public GameObject               m_TowerContent;
    //以下3項數值資料內容
    public tk2dSprite m_TowerAttackSprite;
    public tk2dUIItem m_TowerAttackSpriteForClick;
    public TextMesh       m_TowerAttackValueText;
    public TextMesh       m_TowerAttackValuePlusText;
    public tk2dUIItem m_TowerDefenseSprite;
    public TextMesh       m_TowerDefenseValueText;
    public TextMesh       m_TowerDefenseValuePlusText;


    //Upgrade
    public GameObject               m_UpgradeContent;
    public TextMeshPro              m_PriceText;
    public TextMeshPro              m_TimeText;
    public tk2dUIItem               m_CompleteButton;
    public tk2dSprite               m_CompleteSpriteDisable;
    public TextMesh                 m_CompleteText;
    public TextMeshPro              m_GemText;
    public tk2dSprite               m_UpgradeSpriteDisable;
    public tk2dUIItem               m_UpgradeButton;
    public TextMesh                 m_UpgradeText;
    public TextMesh                 m_NeedText;



    /// <summary>
    /// Set only by CustomOpen. Every Set method branches on it, so it must be set before
    /// SetDataByBuildingGUID or SetDataByUnitTempleteID runs.
    /// </summary>
    public ENUM_InfoAndUpgradeShowType m_UIShowType { get; private set; }

    /// <summary>
    /// Template of the displayed level, written by SetCommonData and read by the collect methods,
    /// the tip handlers and the button handlers.
    /// </summary>
    public S_Unit_Tmp m_UnitTemplete { get; private set; }
    /// <summary>
    /// The placed building being shown, or null when the panel was filled from a bare template.
    /// When it is null, CollectAssignData, the upgrade handlers and OnCompleteConfirmBoxOK return
    /// early.
    /// </summary>
    public S_BuildingData m_BuildingData { get; private set; }


    /// <summary>
    /// Builds every list controller's slot wrappers once and remembers the sprite's layout position
    /// before any opening moves it.
    /// </summary>
    protected virtual void Awake()
    {
        m_InfoCastleDynamicListController.CreateListGraphics();
        m_InfoTelePortDynamicListController.CreateListGraphics();
        m_InfoGodPowerDynamicListController.CreateListGraphics();
        m_InfoProduceDynamicListController.CreateListGraphics();
        m_InfoBunkerDynamicListController.CreateListGraphics();

        m_BuildingSpriteOriLocalPos = m_BuildingSprite.transform.localPosition;
    }

	/// <summary>
	/// Sizes the mask to the full UI screen, binds the button and stat-icon clicks, and fills fixed
	/// labels from string table ids. Because Start runs once, these handlers are added only once.
	/// </summary>
	void Start ()
	{
        InitPos();
        BoxCollider tempCollider = m_InputMaskCollider.GetComponent<BoxCollider>();
        tempCollider.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1);
        m_CloseButton.OnClickUIItem += OnCloseButtonClick;
        m_CompleteButton.OnClickUIItem += OnCompleteButtonClick;
        m_UpgradeButton.OnClickUIItem += OnUpgradeButtonClick;
        m_GameExpTitleText.text = GameDataDB.StrID(4013);
        m_CompleteText.text = GameDataDB.StrID(125);
        m_UpgradeText.text = GameDataDB.StrID(109);

		m_HPSprite.OnClickUIItem += OnHPSpriteClick;
		m_DefenseSprite.OnClickUIItem += OnDefenseSpriteClick;

        m_StarLvSprite.OnClickUIItem += OnStarLvSpriteClick;
		m_MaxRowsSprite.OnClickUIItem += OnMaxRowsSpriteClick;

        m_ProduceSpeedSprite.OnClickUIItem += OnProduceSpeedSpriteClick;
        m_ProduceMaxSpriteForClick.OnClickUIItem += OnProduceMaxSpriteClick;
        m_ProduceStoreSpriteForClick.OnClickUIItem += OnProduceStoreSpriteClick;

        m_TowerAttackSpriteForClick.OnClickUIItem += OnAttackSpriteClick;
        // The tower defense icon reuses OnDefenseSpriteClick, so its tip shows template defense
        // just as the common defense icon does.
        m_TowerDefenseSprite.OnClickUIItem += OnDefenseSpriteClick;

        m_GoldMaxSprite.OnClickUIItem += OnCastleGoldMaxSpriteClick;
        m_SoulMaxSprite.OnClickUIItem += OnCastleSoulMaxSpriteClick;
        m_PeopleNumSprite.OnClickUIItem += OnCastlePeopleNumSpriteClick;
        m_LvLimitationSprite.OnClickUIItem += OnCastleLvLimitationSpriteClick;

        m_AddMaxHPSprite.OnClickUIItem += OnAddMaxHPSpriteClick;
    }


    void Update()
    {
        // Acts only on a fresh left press while a tip is visible. The ray is cast from the GUI
        // camera through the mouse position, and a hit on the mask collider hides the tip.
        if (m_tipScript.GetShow() && Input.GetKeyDown(KeyCode.Mouse0))
        {
            Ray ray = Project2App.instance.mit2DSystem.GetGUICamera().camera.ScreenPointToRay(Input.mousePosition);
            BoxCollider tempBoxCollider = m_InputMaskCollider.GetComponent<BoxCollider>();
            RaycastHit hit;
            if (tempBoxCollider.Raycast(ray, out hit, Mathf.Infinity))
            {
                m_tipScript.SetHide();
            }
        }
    }
    
    /// <summary>
    /// Subscribes each list to its scroll area while the menu is enabled. OnDisable removes the
    /// same handlers, so toggling the menu does not stack duplicate subscriptions.
    /// </summary>
    void OnEnable()
    {
        m_InfoCastleDynamicListController.m_ScrollableArea.OnScroll += m_InfoCastleDynamicListController.OnScroll;
        m_InfoTelePortDynamicListController.m_ScrollableArea.OnScroll += m_InfoTelePortDynamicListController.OnScroll;
        m_InfoGodPowerDynamicListController.m_ScrollableArea.OnScroll += m_InfoGodPowerDynamicListController.OnScroll;
        m_InfoProduceDynamicListController.m_ScrollableArea.OnScroll += m_InfoProduceDynamicListController.OnScroll;
        m_InfoBunkerDynamicListController.m_ScrollableArea.OnScroll += m_InfoBunkerDynamicListController.OnScroll;
    }

    void OnDisable()
    {
        m_InfoCastleDynamicListController.m_ScrollableArea.OnScroll -= m_InfoCastleDynamicListController.OnScroll;
        m_InfoTelePortDynamicListController.m_ScrollableArea.OnScroll -= m_InfoTelePortDynamicListController.OnScroll;
        m_InfoGodPowerDynamicListController.m_ScrollableArea.OnScroll -= m_InfoGodPowerDynamicListController.OnScroll;
        m_InfoProduceDynamicListController.m_ScrollableArea.OnScroll -= m_InfoProduceDynamicListController.OnScroll;
        m_InfoBunkerDynamicListController.m_ScrollableArea.OnScroll -= m_InfoBunkerDynamicListController.OnScroll;
    }

    //open
    public void CustomOpen( bool bSmooth, ENUM_InfoAndUpgradeShowType showType)
    {
        // Records the show type that the later Set calls branch on; bSmooth picks OpenEX over the
        // plain Open.
        m_UIShowType = showType;

        if (bSmooth)
        {
            OpenEX();
        }
        else
        {
            Open();
        }
    }

    //open
    public override void Open()
    {
        // Registers the menu with the translucent mask list, the map input-lock list and GUIRoot's
        // open list; Close removes it from all three.
        base.Open();
        Project2App.instance.AddShowTranslucentMaskMenuList(gameObject);
        Project2App.instance.mapManager.AddLockInputMenuList(gameObject);

        Singleton<GUIRoot>.instance.AddOpenUI(this);
    }
    
    //Close
    public override void Close()
    {
        // Re-enables the buttons that CloseEX turned off, so the next opening starts with them
        // clickable.
        base.Close();
        
        m_CloseButton.enabled = true;
        
        m_CompleteButton.enabled = true;
        m_UpgradeButton.enabled = true;
        

        Project2App.instance.RemoveShowTranslucentMaskMenuList(gameObject);
        Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);

        Singleton<GUIRoot>.instance.RemoveOpenUI(this);
    }

    //close
    public override void CloseEX()
    {
        base.CloseEX();
        
        //讓UI不須再做事或被按到
        m_CloseButton.enabled = false;
        
        m_CompleteButton.enabled = false;
        m_UpgradeButton.enabled = false;
        
    }


   
    /// <summary>
    /// Fills everything both Set methods share: picture, level, name and description. It then hides
    /// every type group and shows the one matching unitTemplete.Type. It must run before the
    /// type-specific values and the Collect calls, because those read m_UnitTemplete.
    /// </summary>
    void SetCommonData(S_Unit_Tmp unitTemplete)
    {
        // A null template returns before m_UnitTemplete changes, so the previous unit's values
        // stay on screen.
        if (unitTemplete == null)
        {
            return;
        }
        m_UnitTemplete = unitTemplete;

        //Building Pic
        if (unitTemplete.UnitResID != null)
        {
            // Normal shows the current level with no experience frame. The upgrade types show the
            // next level's picture and the build experience it grants. If the next template is
            // missing, a warning is logged and the sprite and frame keep their earlier state.
            switch(m_UIShowType)
            {
                case ENUM_InfoAndUpgradeShowType.Normal:
                    m_GameExpFrame.gameObject.SetActive(false);
                    SpriteHelper.SetBuildingSprite(m_BuildingSprite, unitTemplete);                        
                    break;
                case ENUM_InfoAndUpgradeShowType.Upgrade:
                case ENUM_InfoAndUpgradeShowType.Upgrading:
                    S_Unit_Tmp nextLevelUnitTemplete = null;
                    nextLevelUnitTemplete = GameDataDB.UnitDB.GetData(unitTemplete.GUID + 1);
                    if (nextLevelUnitTemplete == null)
                    {
                        Debug.LogWarning("nextLevelUnitTemplete == null, BuildingTemplete GUID: " + unitTemplete.GUID);
                        break;
                    }
                    m_GameExpFrame.gameObject.SetActive(true);
                    // N0 adds group separators without decimals; with an en-US culture, 12500 is
                    // shown as +12,500.
                    m_GameExpValueText.text = String.Format("+{0:N0}", nextLevelUnitTemplete.BuildExp);

                    SpriteHelper.SetBuildingSprite(m_BuildingSprite, nextLevelUnitTemplete);
                    break;
            }

            //set 建物系列 sprite 位置
            m_BuildingSprite.scale = new Vector3( 1, 1, 1);
            // Scale and position are reset before measuring, so the bounds belong to the unscaled
            // sprite at its layout spot and not to the previous opening's adjustment.
            m_BuildingSprite.transform.localPosition = m_BuildingSpriteOriLocalPos;
            Vector3 size = m_BuildingSprite.GetUntrimmedBounds().size;
            Bounds boundsTest = m_BuildingSprite.GetBounds();
            // bias is the vertical offset of the sprite's bounds centre. It is scaled along with
            // the sprite and then subtracted from the layout y. Example: a centre y of 40 with
            // SpaceX 3 gives a bias of 72, so y becomes the original y minus 72.
            float bias = boundsTest.center.y;
            // SpaceX picks the zoom. 2 and 3 use 1.8; 4 uses a scale of 1.45 with the bias
            // multiplied by 1.4; 6 and any other size stay at 1 with an unscaled bias.
            switch (unitTemplete.SpaceX)
            {
                case 2:
                    if (size.y < 200)
                    {
                        m_BuildingSprite.scale = new Vector3( 1.8f, 1.8f, 1);
                        bias *= 1.8f;
                    }
                    else
                    {
                        m_BuildingSprite.scale = new Vector3( 1.8f, 1.8f, 1);
                        bias *= 1.8f;
                    }
                    break;
                case 3:
                    m_BuildingSprite.scale = new Vector3( 1.8f, 1.8f, 1);
                    bias *= 1.8f;
                    break;
                case 4:
                    m_BuildingSprite.scale = new Vector3( 1.45f, 1.45f, 1);
                    bias *= 1.4f;
                    break;
                case 6:
                    m_BuildingSprite.scale = new Vector3( 1, 1, 1);
                    break;
                default:
                    break;
            }
            m_BuildingSprite.transform.localPosition = new Vector3(m_BuildingSpriteOriLocalPos.x, m_BuildingSpriteOriLocalPos.y - bias, m_BuildingSpriteOriLocalPos.z);
        }

        // <sub> is a TextMeshPro rich-text tag applied to the level label, which is followed by
        // the level number.
        m_LVText.text = string.Format("<sub>{0}</sub>"+"{1}", GameDataDB.StrID(164), unitTemplete.Level);
        m_NameText.text = unitTemplete.Name_CH;
        // UpdateFont is called on the shadow text after every name change, both here and in the
        // upgrade path of SetDataByBuildingGUID.
        m_NameText.GetComponent<MitShadowText>().UpdateFont();
        m_DescValueText.UnwrappedText = unitTemplete.Note_CH;
        // The new layout is flagged and then forced, so the wrapped description matches the new
        // text.
        m_DescValueText.NeedsLayout = true;
        m_DescValueText.ForceUpdate();

        // Every type-specific group and the upgrade panel start hidden, while HP and defense start
        // shown. The switch below only turns groups on, or removes HP or defense for teleport and
        // tower. Types with an empty case, such as Deco, show just HP and defense.
        m_CastleContent.SetActive(false);
        m_TelePortContent.SetActive(false);
        m_BarrackContent.SetActive(false);
        m_TempleContent.SetActive(false);
        m_PracticingTowerContent.SetActive(false);
        m_HospitalContent.SetActive(false);
        m_ShoeStoreContent.SetActive(false);

        m_ProduceContent.SetActive(false);

        m_BunkerContent.SetActive(false);
    
        m_TowerContent.SetActive(false);
        
        m_UpgradeContent.SetActive(false);    
        
        m_HPContent.SetActive(true);    
        
        m_DefenseContent.SetActive(true);    
        
        switch(unitTemplete.Type)
        {
            case ENUM_UnitType.ENUM_UnitType_Castle:
	        {
                m_CastleContent.SetActive(true);
		    }
                break;
            case ENUM_UnitType.ENUM_UnitType_Teleport:
            {
                m_HPContent.SetActive(false);    
                m_DefenseContent.SetActive(false);        
                m_TelePortContent.SetActive(true);
                // Teleport rows come from the five fixed entries, so they are refreshed here
                // instead of in the Set methods.
                RefreshTelePortSlotAll();
            }
                break;
            case ENUM_UnitType.ENUM_UnitType_Deco:
				break;
            case ENUM_UnitType.ENUM_UnitType_Tower:
            {
                m_DefenseContent.SetActive(false);    
                m_TowerContent.SetActive(true);

                // Attack icon choice: physical towers with an AirAtk_Per above 0 get the air icon,
                // other physical towers get the plain attack icon, and magic towers get the magic
                // icon. A failed SetSprite only logs a warning.
                switch (unitTemplete.AttackType)
                {
                    case ENUM_AttackType.ENUM_AttackType_Physical:
                    {
                        if (unitTemplete.Attr.AirAtk_Per > 0)
                        {
                            if (!m_TowerAttackSprite.SetSprite("Icon_AirAttack_2"))
                            {
                                Debug.LogWarning(string.Format("Resources can't find! UnitTempleteID: {0}, ResID: {1}", unitTemplete.GUID, "Icon_AirAttack"));
                            }

                        }
                        else
                        {
                            if (!m_TowerAttackSprite.SetSprite("Icon_Attack_2"))
                            {
                                Debug.LogWarning(string.Format("Resources can't find! UnitTempleteID: {0}, ResID: {1}", unitTemplete.GUID, "Icon_Attack"));
                            }
                        }
                    }
                        break;
                    case ENUM_AttackType.ENUM_AttackType_Magic:
                    {
                        if (!m_TowerAttackSprite.SetSprite("Icon_MagicAttack_2"))
                        {
                            Debug.LogWarning(string.Format("Resources can't find! UnitTempleteID: {0}, ResID: {1}", unitTemplete.GUID, "Icon_MagicAttack"));
                        }
                    }
                        break;
                }

		    }
                break;
            case ENUM_UnitType.ENUM_UnitType_Bunker:
            {
                // The bunker value starts unshifted and without a plus text; only a positive
                // next-level gain in Attr.Attack adds the plus and shifts the value. Example: 300
                // now and 360 next shows 300 with + 60.
                SetTransformPosYShift(m_AddMaxHPValueText.transform, false);
                m_AddMaxHPValuePlusText.gameObject.SetActive(false);
                switch(m_UIShowType)
                {
                    case ENUM_InfoAndUpgradeShowType.Normal:
                        m_AddMaxHPValueText.text = string.Format("{0:N0}", unitTemplete.Attr.Attack);
                        break;
                    case ENUM_InfoAndUpgradeShowType.Upgrade:
                    case ENUM_InfoAndUpgradeShowType.Upgrading:
                        S_Unit_Tmp nextLevelUnitTemplete = null;
                        nextLevelUnitTemplete = GameDataDB.UnitDB.GetData(unitTemplete.GUID + 1);
                        if (nextLevelUnitTemplete == null)
                        {
                            Debug.LogWarning("nextLevelUnitTemplete == null, BuildingTemplete GUID: " + unitTemplete.GUID);
                            break;
                        }
                        int distance = nextLevelUnitTemplete.Attr.Attack - unitTemplete.Attr.Attack;
                        if (distance > 0)
                        {
                            m_AddMaxHPValuePlusText.text = string.Format("+ {0:N0}", distance);
                            SetTransformPosYShift(m_AddMaxHPValueText.transform, true);
                            m_AddMaxHPValuePlusText.gameObject.SetActive(true);
                        }
                        m_AddMaxHPValueText.text = string.Format("{0:N0}", unitTemplete.Attr.Attack);
                        break;
                }
                m_BunkerContent.SetActive(true);
            }
                break;
            case ENUM_UnitType.ENUM_UnitType_SummonTower:
				break;
            case ENUM_UnitType.ENUM_UnitType_Temple:
            {
                RefreshTempleSlotAll();
                m_TempleContent.SetActive(true);
            }
				break;
            case ENUM_UnitType.ENUM_UnitType_Barrack:
	        {
                m_BarrackContent.SetActive(true);
            }
				break;
            case ENUM_UnitType.ENUM_UnitType_TrainingRoom:
	        {
                m_PracticingTowerContent.SetActive(true);
				break;
            }
            case ENUM_UnitType.ENUM_UnitType_Guild:
				break;
            case ENUM_UnitType.ENUM_UnitType_Hospital:
            {
                m_HospitalContent.SetActive(true);
				break;
            }
            case ENUM_UnitType.ENUM_UnitType_Blacksmith:
				break;
            case ENUM_UnitType.ENUM_UnitType_Colosseum:
				break;
            case ENUM_UnitType.ENUM_UnitType_ShoeStore:
            {
                m_ShoeStoreContent.SetActive(true);
				break;
            }
            case ENUM_UnitType.ENUM_UnitType_Gold:
            case ENUM_UnitType.ENUM_UnitType_SP:
            {

                // Gold and SP only reveal the produce group here; their numbers are written by
                // SetDataByBuildingGUID.
                m_ProduceContent.SetActive(true);
            
                switch(m_UIShowType)
                {
                    case ENUM_InfoAndUpgradeShowType.Normal:
                    case ENUM_InfoAndUpgradeShowType.Upgrade:
                    case ENUM_InfoAndUpgradeShowType.Upgrading:
                        break;
                }
                

                break;
            }
        }


        // Icons are picked by type after the switch: the gold pair for Gold, the soul pair for SP,
        // and no change for any other type.
        if (unitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Gold)
        {
            m_ProduceMaxSprite.SetSprite("Icon_Gold_2");
            m_ProduceStoreSprite.SetSprite("Icon_GoldMax_2");
        }
        else if (unitTemplete.Type == ENUM_UnitType.ENUM_UnitType_SP)
        {
            m_ProduceMaxSprite.SetSprite("Icon_Soul_2");
            m_ProduceStoreSprite.SetSprite("Icon_SoulMax_2");
        }
        
     
    }

    /// <summary>
    /// Moves only the local y: to m_ValuePosYShift when a plus text accompanies the value,
    /// otherwise back to 0, keeping x and z. Each Set path unshifts first, so shifts left over from
    /// earlier openings are cleared.
    /// </summary>
    void SetTransformPosYShift(Transform t, bool shift)
    {
        Vector3 tempPos =  t.localPosition;
        if (shift)
        {
            tempPos.y = m_ValuePosYShift;
        }
        else
        {
            tempPos.y = 0;
        }
        t.localPosition = tempPos;
    }

    //用建築物模版來設定
    public void SetDataByUnitTempleteID(int unitTempleteID)
    {
        // Shows a template that is not tied to a placed building. m_BuildingData is cleared so
        // that code needing a real building skips it. An unknown id returns with nothing changed.
        S_Unit_Tmp tempBuildingTmp = GameDataDB.UnitDB.GetData(unitTempleteID);
        if (tempBuildingTmp == null)
        {
            return;
        }
        m_BuildingData = null;
        SetCommonData(tempBuildingTmp);

        // In every show type, HP and defense come straight from the template, with the plus texts
        // hidden and the values unshifted.
        m_HPValueText.text = string.Format("{0:N0}", tempBuildingTmp.Attr.MaxHP);
        m_HPValuePlusText.gameObject.SetActive(false);
        SetTransformPosYShift(m_HPValueText.transform, false);
        m_DefenseValueText.text = string.Format("{0:N0}", tempBuildingTmp.Attr.Defense);
        m_DefenseValuePlusText.gameObject.SetActive(false);
        SetTransformPosYShift(m_DefenseValueText.transform, false);
        //value
        switch(tempBuildingTmp.Type)
        {
            case ENUM_UnitType.ENUM_UnitType_Castle:
                break;
            case ENUM_UnitType.ENUM_UnitType_Deco:
				break;
            case ENUM_UnitType.ENUM_UnitType_Tower:
            {
                // m_UnitTemplete equals tempBuildingTmp here, because SetCommonData has just
                // stored it.
                m_TowerAttackValueText.text = string.Format("{0:N0} /s", GUIBuildingList.GetBuildingAttackDPSByTempleteID(m_UnitTemplete.GUID));
                SetTransformPosYShift(m_TowerAttackValueText.transform, false);
                SetTransformPosYShift(m_TowerDefenseValueText.transform, false);
                switch(m_UIShowType)
                {
                    case ENUM_InfoAndUpgradeShowType.Normal:
                        m_TowerDefenseValueText.text = string.Format("{0:N0}", tempBuildingTmp.Attr.Defense);
                        break;
                    case ENUM_InfoAndUpgradeShowType.Upgrade:
                    case ENUM_InfoAndUpgradeShowType.Upgrading:
                        break;
                }

		    }
                break;
            case ENUM_UnitType.ENUM_UnitType_Bunker:
            {
                // Both lists are cleared first. In the upgrade types the bunker rows end up empty,
                // and in Normal only frame types are listed.
                m_CollectBunkerAssignData.Clear();
                m_CollectBunkerFrameType.Clear();

                switch(m_UIShowType)
                {
                    case ENUM_InfoAndUpgradeShowType.Normal:
                        CollectFrameType();
                        break;
                    case ENUM_InfoAndUpgradeShowType.Upgrade:
                    case ENUM_InfoAndUpgradeShowType.Upgrading:
                        break;
                }
                RefreshBunkerSlotAll();
            }
                break;
            case ENUM_UnitType.ENUM_UnitType_SummonTower:
				break;
            case ENUM_UnitType.ENUM_UnitType_Temple:
            {
            }
				break;
            case ENUM_UnitType.ENUM_UnitType_Barrack:
	        {
                // With no barrack data, the star level reads 0 against the current cap and a
                // single row is shown.
                int curLv = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackStarLv);
                m_StarLvValueText.text = string.Format("0/{0}", curLv);
                m_MaxRowsText.text = string.Format("{0:N0}", 1);
            }
				break;
            case ENUM_UnitType.ENUM_UnitType_TrainingRoom:
				break;
            case ENUM_UnitType.ENUM_UnitType_Guild:
				break;
            case ENUM_UnitType.ENUM_UnitType_Hospital:
				break;
            case ENUM_UnitType.ENUM_UnitType_Blacksmith:
				break;
            case ENUM_UnitType.ENUM_UnitType_Colosseum:
				break;
            case ENUM_UnitType.ENUM_UnitType_ShoeStore:
				break;
            case ENUM_UnitType.ENUM_UnitType_Gold:
            case ENUM_UnitType.ENUM_UnitType_SP:
            {
                m_CollectProduceAssignData.Clear();
                m_CollectProduceFrameType.Clear();

                switch(m_UIShowType)
                {
                    case ENUM_InfoAndUpgradeShowType.Normal:
                        CollectFrameType();
                        break;
                    case ENUM_InfoAndUpgradeShowType.Upgrade:
                    case ENUM_InfoAndUpgradeShowType.Upgrading:
                        break;
                }
                
                RefreshProduceSlotAll();
            }
                break;
        }
    }
    
    /// <summary>
    /// Current-level shortcut for the overload below.
    /// </summary>
    public static S_Unit_Tmp GetUnitTemplateByBuildingGUID(int BuildingGUID)
    {
        return GetUnitTemplateByBuildingGUID(BuildingGUID, false);
    }

    /// <summary>
    /// Maps a placed building to its template. tmpID is stepped back by one while the building is
    /// upgrading, then forward by one for bNextLv. Example: tmpID 1005 in the upgrade state gives
    /// 1004, or 1005 with bNextLv; otherwise it gives 1005, or 1006. Returns null with a warning
    /// when the building or the template is missing.
    /// </summary>
    public static S_Unit_Tmp GetUnitTemplateByBuildingGUID(int BuildingGUID, bool bNextLv)
    {
        S_BuildingData tempData = null;
        Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(BuildingGUID, out tempData);

        if (tempData == null)
        {
            Debug.LogWarning(string.Format("S_BuildingData can't find! BuildingGUID: {0}", BuildingGUID));    
            return null;
        }

        int key = tempData.tmpID;
        if (tempData.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
        {
            key--;
        }


        if (bNextLv)
        {
            key++;
        }
            

        S_Unit_Tmp unitTemplete = GameDataDB.UnitDB.GetData(key);

        if (unitTemplete == null)
        {
            Debug.LogWarning(String.Format("UnitTemplete can't find! UnitTempleteID: {0}", key));
            return null;
        }
        return unitTemplete;
    }

    //用 GUID 來設定
    public void SetDataByBuildingGUID(int buildingGUID)
    {
        // Fills the panel for a placed building. It stops quietly at the first missing piece:
        // building data, template, temporary building data or role data. SetCommonData runs only
        // after all four are found, so a failed lookup leaves the visible content unchanged,
        // although m_BuildingData has already been replaced after the first lookup.
        S_BuildingData tempData = null;
        Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(buildingGUID, out tempData);

        // Reused further down to hold the castle storage gain.
        int level = 0;

        if (tempData == null)
        {
            return;
        }

        m_BuildingData = tempData;

        S_Unit_Tmp tempBuildingTmp = GetUnitTemplateByBuildingGUID(m_BuildingData.guid);
        if (tempBuildingTmp == null)
        {
            return;
        }

        S_TempBuildingData tempBuildingData = null;
        Project2App.instance.roleSystem.GetRoleData().tempBuildingData.TryGetValue(buildingGUID, out tempBuildingData);

        if (tempBuildingData == null)
        {
            Debug.Log("GUID: " + buildingGUID + "S_TempBuildingData not Find!");
            return;
        }

        C_RoleDataEx tempRoleData = Project2App.instance.roleSystem.GetRoleData();
        if (tempRoleData == null)
        {
            return;
        }

        SetCommonData(tempBuildingTmp);

        // HP and defense come from the building's final attributes in tempBuildingData, which can
        // differ from the template values. The upgrade deltas below still compare template with
        // template.
        m_HPValueText.text = string.Format("{0:N0}", tempBuildingData.buildAttr.final.maxHP);

        SetTransformPosYShift(m_HPValueText.transform, false);
        m_HPValuePlusText.gameObject.SetActive(false);
        m_DefenseValueText.text = string.Format("{0:N0}", tempBuildingData.buildAttr.final.defense);
        SetTransformPosYShift(m_DefenseValueText.transform, false);
        m_DefenseValuePlusText.gameObject.SetActive(false);
        switch(m_UIShowType)
        {
            case ENUM_InfoAndUpgradeShowType.Normal:
                break;
            case ENUM_InfoAndUpgradeShowType.Upgrade:
            case ENUM_InfoAndUpgradeShowType.Upgrading:
                // At max level the upgrade panel stays hidden and the name keeps its plain form.
                if (tempBuildingTmp.Level >= tempBuildingTmp.MaxLevel)
                {
                    break;
                }
                // String 4002 is a format string that takes the name and the next level number.
                m_NameText.text = string.Format(GameDataDB.StrID(4002), tempBuildingTmp.Name_CH, tempBuildingTmp.Level + 1);
                m_NameText.GetComponent<MitShadowText>().UpdateFont();
                // The price panel appears only when the building is not already upgrading; while
                // it upgrades, only the stat deltas are shown.
                if (m_BuildingData.state != ENUM_BuildingState.ENUM_BuildingState_Upgrade)
                {
                    m_UpgradeContent.SetActive(true);
                }
                // Two gates apply: the castle level against EnableLv, and, for the castle itself,
                // the player level against BuildLimit. When both fail, the second message replaces
                // the first in m_NeedText.
                bool bEnableUpgradeByLevel = true;
                bool bEnableUpgradeByLimitBuiltLevel = true;
                m_NeedText.gameObject.SetActive(false);
                int upgradePrice = 0;
                S_Unit_Tmp nextLevelUnitTemplete = null;
                nextLevelUnitTemplete = GameDataDB.UnitDB.GetData(tempBuildingTmp.GUID + 1);
                if (nextLevelUnitTemplete == null)
                {
                    Debug.LogWarning("nextLevelUnitTemplete == null, BuildingTemplete GUID: " + tempBuildingTmp.GUID);
                    break;
                }
                // In the upgrade types the description switches to the next level's note.
                m_DescValueText.UnwrappedText = nextLevelUnitTemplete.Note_CH;
                m_DescValueText.NeedsLayout = true;
                m_DescValueText.ForceUpdate();

                // Example: MaxHP 800 now and 950 next shows 800 with + 150 and shifts the value; a
                // gain of zero or less leaves the plus hidden.
                int distanceHPValue = nextLevelUnitTemplete.Attr.MaxHP - tempBuildingTmp.Attr.MaxHP;
                if (distanceHPValue > 0)
                {
                    m_HPValuePlusText.text = string.Format("+ {0:N0}", distanceHPValue);
                    m_HPValuePlusText.gameObject.SetActive(true);
                    SetTransformPosYShift(m_HPValueText.transform, true);
                }
                int distanceDefenseValue = nextLevelUnitTemplete.Attr.Defense - tempBuildingTmp.Attr.Defense;
                if (distanceDefenseValue > 0)
                {
                    m_DefenseValuePlusText.text = string.Format("+ {0:N0}", distanceDefenseValue);
                    m_DefenseValuePlusText.gameObject.SetActive(true);
                    SetTransformPosYShift(m_DefenseValueText.transform, true);
                }

                upgradePrice = nextLevelUnitTemplete.Cost;
                int userCastleLv = Project2App.instance.roleSystem.GetRoleData().GetCastleLv();
                if (userCastleLv < nextLevelUnitTemplete.EnableLv)
                {
                    m_NeedText.text = string.Format(GameDataDB.StrID(4003), nextLevelUnitTemplete.EnableLv);
                    m_NeedText.gameObject.SetActive(true);
                    bEnableUpgradeByLevel = false;
                }
                int userMainLv = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gameLv;
                if (tempBuildingTmp.Type == ENUM_UnitType.ENUM_UnitType_Castle && userMainLv < nextLevelUnitTemplete.BuildLimit)
                {
                    m_NeedText.text = string.Format(GameDataDB.StrID(4008), nextLevelUnitTemplete.BuildLimit);
                    m_NeedText.gameObject.SetActive(true);
                    bEnableUpgradeByLimitBuiltLevel = false;
                }

                // VertexGradient is a struct, so the copy is edited and then assigned back for the
                // change to take effect. The price gets one gradient when gold is below Cost and
                // another otherwise.
                VertexGradient tempVertexGradient = m_PriceText.colorGradient;
                bool bTempEnableVertexGradient = m_PriceText.enableVertexGradient;
                if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold < nextLevelUnitTemplete.Cost)
                {
                    tempVertexGradient.topLeft      = new Color32(254, 61, 29, 255);
                    tempVertexGradient.topRight     = new Color32(254, 61, 29, 255);
                    tempVertexGradient.bottomLeft   = new Color32(208, 25, 5, 255);
                    tempVertexGradient.bottomRight  = new Color32(208, 25, 5, 255);
                    m_PriceText.colorGradient = tempVertexGradient;
                }
                else
                {
                    tempVertexGradient.topLeft      = new Color32(234, 234, 234, 255);
                    tempVertexGradient.topRight     = new Color32(255, 255, 255, 255);
                    tempVertexGradient.bottomLeft   = new Color32(157, 157, 157, 255);
                    tempVertexGradient.bottomRight  = new Color32(158, 158, 158, 255);
                    m_PriceText.colorGradient = tempVertexGradient;
                }

                m_PriceText.text = String.Format("{0:N0}", upgradePrice);
                // BuildTime is cast to long for TimeSpanToString.
                string timeString = Mit2DUtility.TimeSpanToString((long)nextLevelUnitTemplete.BuildTime);
                m_TimeText.text = timeString;

                // The instant-finish gem cost is the gem price of the build time plus the gem
                // price of the gold cost, each taken from GetResourceBuyPrice; for example, 30
                // plus 45 shows 75.
                int needItemTime = 0;
                int needItemCost = 0;
                C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, nextLevelUnitTemplete.BuildTime, ref needItemTime);
                C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, nextLevelUnitTemplete.Cost, ref needItemCost);
                int needItemCount = needItemTime + needItemCost;
                // The gem text reuses the same gradient copy, coloured by whether the player's
                // item mall points cover the total.
                if (Project2App.instance.roleSystem.m_PlayerRoleData.GetItemMallPoint() < needItemCount)
                {
                    tempVertexGradient.topLeft      = new Color32(254, 61, 29, 255);
                    tempVertexGradient.topRight     = new Color32(254, 61, 29, 255);
                    tempVertexGradient.bottomLeft   = new Color32(208, 25, 5, 255);
                    tempVertexGradient.bottomRight  = new Color32(208, 25, 5, 255);
                    m_GemText.colorGradient = tempVertexGradient;
                }
                else
                {
                    tempVertexGradient.topLeft      = new Color32(234, 234, 234, 255);
                    tempVertexGradient.topRight     = new Color32(255, 255, 255, 255);
                    tempVertexGradient.bottomLeft   = new Color32(157, 157, 157, 255);
                    tempVertexGradient.bottomRight  = new Color32(158, 158, 158, 255);
                    m_GemText.colorGradient = tempVertexGradient;
                }
                m_GemText.text = String.Format("{0:N0}", needItemCount);

                // Both buttons are first re-enabled with their disabled overlays hidden, then both
                // are disabled together if either gate failed. Gold and gems only change colours
                // here; they are not gates.
                m_UpgradeButton.enabled = true;
                m_UpgradeSpriteDisable.gameObject.SetActive(false);
                m_CompleteButton.enabled = true;
                m_CompleteSpriteDisable.gameObject.SetActive(false);
                if (!(bEnableUpgradeByLevel && bEnableUpgradeByLimitBuiltLevel))
                {
                    m_UpgradeButton.enabled = false;
                    m_UpgradeSpriteDisable.gameObject.SetActive(true);
                    m_CompleteButton.enabled = false;
                    m_CompleteSpriteDisable.gameObject.SetActive(true);
                }
                
                break;
        }

        switch(tempBuildingTmp.Type)
        {
            case ENUM_UnitType.ENUM_UnitType_Castle:
            {
                // The castle plus texts start hidden every time; they appear only in the upgrade
                // types when a gain is positive.
                m_GoldMaxText.gameObject.SetActive(false);
                m_GoldValuePlusText.gameObject.SetActive(false);
                m_SoulMaxText.gameObject.SetActive(false);
                m_SoulValuePlusText.gameObject.SetActive(false);
                m_PeopleNumValuePlusText.gameObject.SetActive(false);
                m_LvLimitationPlusText.gameObject.SetActive(false);

                // Citizens are shown as count over limit; the limit also serves as the baseline
                // for the upgrade gain.
                int citizenCount = Project2App.instance.roleSystem.GetRoleData().GetCitizenCount();
                int citizenLimitCount = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen);
                
                // The gold and soul values both show the castle template's MainStorage.
                m_GoldValueText.text = String.Format("{0:N0}", tempBuildingTmp.MainStorage);
                m_SoulValueText.text = String.Format("{0:N0}", tempBuildingTmp.MainStorage);
                SetTransformPosYShift(m_GoldValueText.transform, false);
                SetTransformPosYShift(m_SoulValueText.transform, false);
                // The unlock list stays hidden unless the upgrade preview below turns it on.
                m_CastleUpgradeContent.SetActive(false);
                switch(m_UIShowType)
                {
                    case ENUM_InfoAndUpgradeShowType.Normal:
                        m_PeopleNumValueText.text = string.Format("{0:N0} / {1:N0}", citizenCount, citizenLimitCount);
                        int intensifyLvLimit = Project2App.instance.roleSystem.GetRoleData().GetCitizenIntensifyLvLimitation();
                        // Capped at 99 for display, so 120 shows as 99.
                        if (intensifyLvLimit > 99)
                        {
                            intensifyLvLimit = 99;
                        }
                        m_LvLimitationText.text = intensifyLvLimit.ToString();                        
                        break;
                    case ENUM_InfoAndUpgradeShowType.Upgrade:
                    case ENUM_InfoAndUpgradeShowType.Upgrading:
                        S_Unit_Tmp nextLevelUnitTemplete = null;
                        nextLevelUnitTemplete = GameDataDB.UnitDB.GetData(tempBuildingTmp.GUID + 1);
                        if (nextLevelUnitTemplete == null)
                        {
                            Debug.LogWarning("nextLevelUnitTemplete == null, BuildingTemplete GUID: " + tempBuildingTmp.GUID);
                            break;
                        }
                        int userCastleLv = Project2App.instance.roleSystem.GetRoleData().GetCastleLv();
                        // Next castle level for the preview. It stays at the current level once it
                        // reaches the size of ResourceMaxDB. Example: level 5 of 10 gives 6, while
                        // level 10 stays 10 and the citizen gain becomes 0.
                        int intensifyLv = userCastleLv >= GameDataDB.ResourceMaxDB.GetDataSize() ? userCastleLv : userCastleLv + 1;
                        int nextCitizenLimitCount = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen, intensifyLv);
                        int distanceCitizenLimitCount = nextCitizenLimitCount - citizenLimitCount;

                        // level holds the storage gain here; going from 20000 to 30000 shows +
                        // 10,000 on both gold and soul.
                        level = nextLevelUnitTemplete.MainStorage - tempBuildingTmp.MainStorage;
                        if (level > 0)
                        {
                            m_GoldValuePlusText.gameObject.SetActive(true);
                            m_SoulValuePlusText.gameObject.SetActive(true);
                            SetTransformPosYShift(m_GoldValueText.transform, true);
                            SetTransformPosYShift(m_SoulValueText.transform, true);
                            m_GoldValuePlusText.text = string.Format("+ {0:N0}", level);
                            m_SoulValuePlusText.text = string.Format("+ {0:N0}", level);
                        }
                        m_PeopleNumValueText.text = string.Format("{0:N0} / {1:N0}", citizenCount, citizenLimitCount);
                        // The citizen plus text is shown even when the gain is 0. Its x is set to
                        // the value text's x plus the value's rendered bounds width.
                        m_PeopleNumValuePlusText.text = string.Format(" + {0:N0}", distanceCitizenLimitCount);
                        Bounds peopleBound = m_PeopleNumValueText.renderer.bounds;
                        Vector3 tempPos = m_PeopleNumValuePlusText.transform.localPosition;
                        tempPos.x = m_PeopleNumValueText.transform.localPosition.x + peopleBound.size.x;
                        m_PeopleNumValuePlusText.transform.localPosition = tempPos;
                        m_PeopleNumValuePlusText.gameObject.SetActive(true);

                        int lvLimit = Project2App.instance.roleSystem.GetRoleData().GetCitizenIntensifyLvLimitation();
                        int nextLvLimit = Project2App.instance.roleSystem.GetRoleData().GetCitizenIntensifyLvLimitationWithLv(intensifyLv);

                        // Both limits are capped at 99 before the gain is taken, so a limit
                        // already at 99 shows no plus.
                        if (lvLimit > 99)
                        {
                            lvLimit = 99;
                        }
                        m_LvLimitationText.text = String.Format("{0}", lvLimit);
                        if (nextLvLimit > 99)
                        {
                            nextLvLimit = 99;
                        }
                        if ((nextLvLimit - lvLimit) > 0)
                        {
                            m_LvLimitationPlusText.text = string.Format(" + {0:N0}", nextLvLimit - lvLimit);
                            Bounds lvLimitBound = m_LvLimitationText.renderer.bounds;
                            tempPos = m_LvLimitationPlusText.transform.localPosition;
                            tempPos.x = m_LvLimitationText.transform.localPosition.x + lvLimitBound.size.x;
                            m_LvLimitationPlusText.transform.localPosition = tempPos;
                            m_LvLimitationPlusText.gameObject.SetActive(true);
                        }
                        
                        // Shows the unlock list, then rebuilds the units the next castle level
                        // allows and feeds them to the scroll list.
                        m_CastleUpgradeContent.SetActive(true);
                        
                        //索取所有記錄資料
                        CollectNextLevelUnit();
                        RefreshCastleSlotAll();

                        // The arrows appear, and the scroll resets to the start, only when the
                        // rows overflow the visible area.
                        if (m_InfoCastleDynamicListController.m_ScrollableArea.ContentLength > m_InfoCastleDynamicListController.m_ScrollableArea.VisibleAreaLength)
                        {
                            m_ScrollAreaArrows.SetActive(true);
                            m_InfoCastleDynamicListController.m_ScrollableArea.Value = 0;
                        }
                        else
                        {
                            m_ScrollAreaArrows.SetActive(false);
                        }
                        break;
                }
            }
                break;
            case ENUM_UnitType.ENUM_UnitType_Deco:
				break;
            case ENUM_UnitType.ENUM_UnitType_Tower:
            {
                // The displayed DPS comes from the placed building, while the gain is the
                // difference between the two template DPS values.
                m_TowerAttackValueText.text = string.Format("{0:N0} /s", GUIBuildingList.GetBuildingAttackDPSByGUID(buildingGUID));
                SetTransformPosYShift(m_TowerAttackValueText.transform, false);
                m_TowerDefenseValueText.text = string.Format("{0:N0}", tempBuildingData.buildAttr.final.defense);
                SetTransformPosYShift(m_TowerDefenseValueText.transform, false);
                m_TowerAttackValuePlusText.gameObject.SetActive(false);
                m_TowerDefenseValuePlusText.gameObject.SetActive(false);
                switch(m_UIShowType)
                {
                    case ENUM_InfoAndUpgradeShowType.Normal:
                        break;
                    case ENUM_InfoAndUpgradeShowType.Upgrade:
                    case ENUM_InfoAndUpgradeShowType.Upgrading:
                        S_Unit_Tmp nextLevelUnitTemplete = null;
                        nextLevelUnitTemplete = GameDataDB.UnitDB.GetData(tempBuildingTmp.GUID + 1);
                        if (nextLevelUnitTemplete == null)
                        {
                            Debug.LogWarning("nextLevelUnitTemplete == null, BuildingTemplete GUID: " + tempBuildingTmp.GUID);
                            break;
                        }
                        int nextDPS = GUIBuildingList.GetBuildingAttackDPSByTempleteID(nextLevelUnitTemplete.GUID);
                        int curDPS = GUIBuildingList.GetBuildingAttackDPSByTempleteID(tempBuildingTmp.GUID);
                        int distanceValue1 = nextDPS - curDPS;
                        if (distanceValue1 > 0)
                        {
                            m_TowerAttackValuePlusText.text = string.Format("+ {0:N0} /s", distanceValue1);
                            SetTransformPosYShift(m_TowerAttackValueText.transform, true);
                            m_TowerAttackValuePlusText.gameObject.SetActive(true);
                        }
                        int distanceValue2 = nextLevelUnitTemplete.Attr.Defense - tempBuildingTmp.Attr.Defense;
                        if (distanceValue2 > 0)
                        {
                            m_TowerDefenseValuePlusText.text = string.Format("+ {0:N0}", distanceValue2);
                            SetTransformPosYShift(m_TowerDefenseValueText.transform, true);
                            m_TowerDefenseValuePlusText.gameObject.SetActive(true);
                        }
                        break;
                }
            }
                break;
            case ENUM_UnitType.ENUM_UnitType_Bunker:
            {
                m_CollectBunkerAssignData.Clear();
                m_CollectBunkerFrameType.Clear();

                // Normal lists the citizens assigned to the bunker; the upgrade types list frame
                // types for the current slots and the newly added ones.
                switch(m_UIShowType)
                {
                    case ENUM_InfoAndUpgradeShowType.Normal:
                        CollectAssignData();
                        break;
                    case ENUM_InfoAndUpgradeShowType.Upgrade:
                    case ENUM_InfoAndUpgradeShowType.Upgrading:
                        CollectFrameType();
                        break;
                }
                
                RefreshBunkerSlotAll();
            }
                break;
            case ENUM_UnitType.ENUM_UnitType_SummonTower:
				break;
            case ENUM_UnitType.ENUM_UnitType_Temple:
            {
            }
				break;
            case ENUM_UnitType.ENUM_UnitType_Barrack:
	        {
                // The star cap preview uses the barrack level plus one, held at 20 at most. Rows
                // are the barrack size divided by 8 with integer division, so a size of 20 gives 2
                // rows.
                int starLv = Project2App.instance.roleSystem.GetRoleData().GetBarrackNowStarLv();
                int maxLv = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackStarLv);
                int next_level = Project2App.instance.roleSystem.GetRoleData().GetBarrackLv() + 1;
                next_level = System.Math.Min(next_level, 20);
                int nextMaxLv = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackStarLv, next_level);
                int maxCount = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackSize) / 8;
                int nextMaxCount = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackSize, next_level) / 8;
                m_StarLvValueText.text = string.Format("{0:N0}/{1:N0}", starLv, maxLv);
                m_MaxRowsText.text = string.Format("{0:N0}", maxCount);
        
                m_StarLvValuePlusText.gameObject.SetActive(false);
                switch(m_UIShowType)
                {
                    case ENUM_InfoAndUpgradeShowType.Normal:
                        break;
                    case ENUM_InfoAndUpgradeShowType.Upgrade:
                    case ENUM_InfoAndUpgradeShowType.Upgrading:
                        int distanceStarLv = nextMaxLv - maxLv;
                        if (distanceStarLv > 0)
                        {
                            // The star gain text is placed right after the value, in the same way
                            // as the castle plus texts.
                            m_StarLvValueText.text = string.Format("{0:N0}/{1:N0}", starLv, maxLv);
                            m_StarLvValuePlusText.text = string.Format(" + {0:N0}", distanceStarLv);
                            Bounds bounds1 = m_StarLvValueText.renderer.bounds;
                            Vector3 tempPos = m_StarLvValuePlusText.transform.localPosition;
                            tempPos.x = m_StarLvValueText.transform.localPosition.x + bounds1.size.x;
                            m_StarLvValuePlusText.transform.localPosition = tempPos;
                            m_StarLvValuePlusText.gameObject.SetActive(true);
                        }
                        int distanceMaxCount = nextMaxCount - maxCount;
                        if (distanceMaxCount > 0)
                        {
                            // The row gain is written into the same text, for example 2 + 1.
                            m_MaxRowsText.text = string.Format("{0:N0} + {1:N0}", maxCount, distanceMaxCount);
                        }
                        break;
                }
            }
				break;
            case ENUM_UnitType.ENUM_UnitType_TrainingRoom:
            {
				break;
            }            
            case ENUM_UnitType.ENUM_UnitType_Guild:
				break;
            case ENUM_UnitType.ENUM_UnitType_Hospital:
            {
				break;
            }            
            case ENUM_UnitType.ENUM_UnitType_Blacksmith:
				break;
            case ENUM_UnitType.ENUM_UnitType_Colosseum:
				break;
            case ENUM_UnitType.ENUM_UnitType_ShoeStore:
            {
				break;
            }            
            case ENUM_UnitType.ENUM_UnitType_Gold:
            case ENUM_UnitType.ENUM_UnitType_SP:
            {
                m_CollectProduceAssignData.Clear();
                m_CollectProduceFrameType.Clear();

               
                // Speed and max use GUIBuildingList's per-building figures, while the storage line
                // shows the template's MainStorage.
                m_ProduceSpeedValueText.text = string.Format("{0:N0} /h", GUIBuildingList.GetProduceOutputValuePerHour(buildingGUID));
                SetTransformPosYShift(m_ProduceSpeedValueText.transform, false);
                m_ProduceSpeedValuePlusText.gameObject.SetActive(false);
                m_ProduceMaxText.text = string.Format("Max:{0:N0}", GUIBuildingList.GetProduceMaxOutputValue(buildingGUID));
                SetTransformPosYShift(m_ProduceMaxText.transform, false);
                m_ProduceMaxPlusText.gameObject.SetActive(false);
                m_ProduceStoreText.text = string.Format("Max:{0:N0}", tempBuildingTmp.MainStorage);
                SetTransformPosYShift(m_ProduceStoreText.transform, false);
                m_ProduceStorePlusText.gameObject.SetActive(false);
                

                switch(m_UIShowType)
                {
                    case ENUM_InfoAndUpgradeShowType.Normal:
                        CollectAssignData();
                        break;
                    case ENUM_InfoAndUpgradeShowType.Upgrade:
                    case ENUM_InfoAndUpgradeShowType.Upgrading:
                        
                        // The speed and max gains compare two GUIBuildingList calls that differ
                        // only in their last argument, while the storage gain compares templates.
                        // If the next template is missing, the storage gain and the frame types
                        // are skipped but the speed and max gains remain.
                        int nowProduceSpeedValue = GUIBuildingList.GetProduceOutputValuePerHour(buildingGUID, false, false);
                        int nowProduceMaxValue = GUIBuildingList.GetProduceMaxOutputValue(buildingGUID, false, false);
                        int nextProduceSpeedValue = GUIBuildingList.GetProduceOutputValuePerHour(buildingGUID, false, true);
                        int nextProduceMaxValue = GUIBuildingList.GetProduceMaxOutputValue(buildingGUID, false, true);

                        int distanceValue = nextProduceSpeedValue - nowProduceSpeedValue;
                        if (distanceValue > 0)
                        {
                            SetTransformPosYShift(m_ProduceSpeedValueText.transform, true);
                            m_ProduceSpeedValuePlusText.text = string.Format("+ {0:N0} /h", distanceValue);
                            m_ProduceSpeedValuePlusText.gameObject.SetActive(true);
                        }
                        distanceValue = nextProduceMaxValue - nowProduceMaxValue;
                        if (distanceValue > 0)
                        {
                            SetTransformPosYShift(m_ProduceMaxText.transform, true);
                            m_ProduceMaxPlusText.text = string.Format("+ {0:N0}", distanceValue);
                            m_ProduceMaxPlusText.gameObject.SetActive(true);
                        }
            
                        S_Unit_Tmp nextLevelUnitTemplete = null;
                        nextLevelUnitTemplete = GameDataDB.UnitDB.GetData(tempBuildingTmp.GUID + 1);
                        if (nextLevelUnitTemplete == null)
                        {
                            Debug.LogWarning("nextLevelUnitTemplete == null, BuildingTemplete GUID: " + tempBuildingTmp.GUID);
                            break;
                        }
                        distanceValue = nextLevelUnitTemplete.MainStorage - tempBuildingTmp.MainStorage;
                        if (distanceValue > 0)
                        {
                            SetTransformPosYShift(m_ProduceStoreText.transform, true);
                            m_ProduceStorePlusText.text = string.Format("+ {0:N0}", distanceValue);
                            m_ProduceStorePlusText.gameObject.SetActive(true);
                        }


                        // Frame types list the current slots as 0 and the new slots as 1.
                        CollectFrameType();
                        break;
                }
            
                RefreshProduceSlotAll();
                break;
            }
        }
    }

    //收集下一級有的建物
    public void CollectNextLevelUnit()
    {
        // Collects the unit templates that the next castle level newly allows, for the castle
        // unlock list. The list is left empty when there is no castle or when the next level
        // exceeds the size of ResourceMaxDB.
        m_CollectUnitTemplete.Clear();
    
        //取得城堡第幾級
        S_BuildingData tempData = Project2App.instance.roleSystem.GetRoleData().GetBuildingData_Castle();   
        if (tempData == null)
        {
            return;
        }

        int currentMaxLv = Project2App.instance.roleSystem.GetRoleData().GetCastleLv() + 1;
        if (currentMaxLv > GameDataDB.ResourceMaxDB.GetDataSize())
        {
            return;
        }

        //取得遊戲上有幾種建物
        int UintDBSize = GameDataDB.UnitDB.GetDataSize();
        // ResetByOrder must come before the GetDataByOrder walk; the loop reads exactly as many
        // entries as UnitDB reports.
        GameDataDB.UnitDB.ResetByOrder();
        for (int uintIndex = 0; uintIndex < UintDBSize; ++uintIndex)//各建物
        {
            S_Unit_Tmp unitTemplete = GameDataDB.UnitDB.GetDataByOrder();        
            
            // Only traps and templates whose GUID falls in the two literal ranges pass this test.
            // Non-trap templates must also have an EnableLv equal to the next castle level, and a
            // name already collected is skipped.
            if(unitTemplete.Type != ENUM_UnitType.ENUM_UnitType_Trap && !((unitTemplete.GUID >= 3010000 && unitTemplete.GUID < 4000000) || (unitTemplete.GUID >= 2020000 && unitTemplete.GUID <= 2020019)))           
            {
                continue;
            }

            //如果找不到該等級的建策則跳過
            if (unitTemplete.EnableLv != currentMaxLv && unitTemplete.Type != ENUM_UnitType.ENUM_UnitType_Trap)
            {
                continue;
            }

            //因為有的建物不是等比遞增的，因此要偵測新開出來的建物就需要過濾已經有的
            if (m_CollectUnitTemplete.FindIndex(r => r.Name_EN.Equals(unitTemplete.Name_EN)) != -1)
            {
                continue;
            }

            // For later levels and for traps, a unit counts only if its MaxCount rises from the
            // index before the castle level to the castle level. Example: castle level 3 compares
            // MaxCount[3] with MaxCount[2]; 2 against 1 keeps it and 1 against 1 skips it. At
            // castle level 0 both indices are 0, so the unit is skipped.
            if (unitTemplete.Level > 1 || unitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Trap)//卡關的
            {
                int lvIndex = Project2App.instance.roleSystem.GetRoleData().GetCastleLv();
                int priorLvindex = System.Math.Max(lvIndex-1, 0);
                int priorMaxCount = unitTemplete.MaxCount[priorLvindex];
                int nextLevelCount = 0;
                int nextLvindex = System.Math.Max(lvIndex - 1 + 1, 0);

                if (nextLvindex >= 0)
                {
                    nextLevelCount = unitTemplete.MaxCount[nextLvindex] - priorMaxCount;
                    if (nextLevelCount <= 0)
                    {
                        continue;
                    }
                }
            }
            m_CollectUnitTemplete.Add(unitTemplete);
        }
    }

    //收集下一級有的公民
    public void CollectNextLevelCitizen()
    {
        // Same walk over CitizenDB, keeping citizen templates enabled exactly at the next castle
        // level with a StarLV of 1 or less.
        m_CollectCitizenTemplete.Clear();

        //取得城堡第幾級
        S_BuildingData tempData = Project2App.instance.roleSystem.GetRoleData().GetBuildingData_Castle();   
        if (tempData == null)
        {
            return;
        }

        int currentMaxLv = Project2App.instance.roleSystem.GetRoleData().GetCastleLv() + 1;
        if (currentMaxLv > GameDataDB.ResourceMaxDB.GetDataSize())
        {
            return;
        }



        //取得遊戲上有幾種公民
        int UintDBSize = GameDataDB.CitizenDB.GetDataSize();
        GameDataDB.CitizenDB.ResetByOrder();
        for (int citizenIndex = 0; citizenIndex < UintDBSize; ++citizenIndex)//各公民
        {
            S_Citizen_Tmp citizenTemp = GameDataDB.CitizenDB.GetDataByOrder();        
            
            //如果找不到該等級的公民則跳過
            if (citizenTemp.EnableLv != currentMaxLv)
            {
                continue;
            }

            //排除掉不必要的公民模版
            if (citizenTemp.StarLV > 1)
            {
                continue;
            }
            m_CollectCitizenTemplete.Add(citizenTemp);
        }
    }

    public void RefreshCastleSlotAll()
    {
        // The controller receives the collect lists themselves, not copies, so later Clear or Add
        // calls on them change what it shows.
        m_InfoCastleDynamicListController.m_DisplayData = m_CollectUnitTemplete;
        m_InfoCastleDynamicListController.m_DisplayData2 = m_CollectCitizenTemplete;
        m_InfoCastleDynamicListController.UpdateListGraphics();
        m_InfoCastleDynamicListController.RefreshAllListObject();
    }

    public void RefreshTelePortSlotAll()
    {
        // The teleport and god power lists hold fixed data, so a refresh only redraws them.
        m_InfoTelePortDynamicListController.UpdateListGraphics();
        m_InfoTelePortDynamicListController.RefreshAllListObject();
    }

    public void RefreshTempleSlotAll()
    {
        m_InfoGodPowerDynamicListController.UpdateListGraphics();
        m_InfoGodPowerDynamicListController.RefreshAllListObject();
    }

    //created data of already assign citizen 
    public void CollectAssignData()
    {
        // Needs both a template and a placed building. It copies the first MaxCitizen citizen
        // GUIDs from the building's business or bunker record, so that array must hold at least
        // MaxCitizen entries.
        if (m_UnitTemplete == null)
        {
            return;
        }
        if (m_BuildingData == null)
        {
            return;
        }
        if (C_RoleDataEx.IsBizBuildingUnit(m_UnitTemplete.Type))
        {
            m_CollectProduceAssignData.Clear();
            for (int assignCount = 0 ; assignCount < m_UnitTemplete.MaxCitizen ;++assignCount)//各產收建物已分派的位置
            {
                m_CollectProduceAssignData.Add(m_BuildingData.business.citizenGUID[assignCount]);
            }
        }
        else if (m_UnitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Bunker)
        {
            m_CollectBunkerAssignData.Clear();
            for (int assignCount = 0 ; assignCount < m_UnitTemplete.MaxCitizen ;++assignCount)//各產收建物已分派的位置
            {
                m_CollectBunkerAssignData.Add(m_BuildingData.bunker.citizenGUID[assignCount]);
            }
        }
    }

    public void CollectFrameType()
    {
        if (m_UnitTemplete == null)
        {
            return;
        }

        // Builds one frame type per slot of the next level: 0 for slots the current level already
        // has and 1 for added ones. Example: MaxCitizen 3 now and 5 next gives [0,0,0,1,1]. At max
        // level, or with no next template, only the current slots are listed.
        int currentCount = m_UnitTemplete.MaxCitizen;
        int nextLevelPlus = 0;
        S_Unit_Tmp nextLevelUnitTemplete = null;

        if (m_UnitTemplete.Level < m_UnitTemplete.MaxLevel)
        {
            nextLevelUnitTemplete = GameDataDB.UnitDB.GetData(m_UnitTemplete.GUID + 1);
            if (nextLevelUnitTemplete == null)
            {
                Debug.LogWarning("nextLevelUnitTemplete == null, BuildingTemplete GUID: " + m_UnitTemplete.GUID);
            }
            else
            {
                nextLevelPlus = nextLevelUnitTemplete.MaxCitizen - currentCount;
            }
        }

        if (C_RoleDataEx.IsBizBuildingUnit(m_UnitTemplete.Type))
        {
            m_CollectProduceFrameType.Clear();
            // A smaller next level shortens the list; 3 slots now and 2 next gives [0,0].
            for (int assignCount = 0 ; assignCount < (currentCount + nextLevelPlus);++assignCount)//各產收建物已分派的位置
            {
                if (assignCount < currentCount)
                {
                    m_CollectProduceFrameType.Add(0);
                }
                else
                {
                    m_CollectProduceFrameType.Add(1);
                }
            }
        }
        else if (m_UnitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Bunker)
        {
            m_CollectBunkerFrameType.Clear();
            for (int assignCount = 0 ; assignCount < (currentCount + nextLevelPlus);++assignCount)//各產收建物已分派的位置
            {               
                if (assignCount < currentCount)
                {
                    m_CollectBunkerFrameType.Add(0);
                }
                else
                {
                    m_CollectBunkerFrameType.Add(1);
                }
            }
        }
    }

    public void RefreshProduceSlotAll()
    {
        // Shared by reference, as with the castle list, and assigned before the two refresh calls.
        m_InfoProduceDynamicListController.m_DisplayData = m_CollectProduceAssignData;
        m_InfoProduceDynamicListController.m_DisplayData2 = m_CollectProduceFrameType;
        m_InfoProduceDynamicListController.UpdateListGraphics();
        m_InfoProduceDynamicListController.RefreshAllListObject();
    }

    public void RefreshBunkerSlotAll()
    {
        m_InfoBunkerDynamicListController.m_DisplayData = m_CollectBunkerAssignData;
        m_InfoBunkerDynamicListController.m_DisplayData2 = m_CollectBunkerFrameType;
        m_InfoBunkerDynamicListController.UpdateListGraphics();
        m_InfoBunkerDynamicListController.RefreshAllListObject();
    }
    

    //close
    void OnCloseButtonClick(tk2dUIItem uiItem)
    {
        // The close button goes through the animated CloseEX path.
        CloseEX();
    }

    //立花
    void OnCompleteButtonClick(tk2dUIItem uiItem)
    {
        // Instant-finish button. After the same building checks as the upgrade button, summon
        // towers ask for confirmation first; both routes reach CompleteButtonClick.
        if (m_UnitTemplete == null)
        {
            return;
        }
        Building tempBuilding = Project2App.instance.mapManager.FindBuilding(m_BuildingData.guid);
        if (tempBuilding == null)
        {
            return;
        }

        if (!tempBuilding.CanUpgradeNotCheckResources(true))
        {
            return;
        }

        
        //檢查該層是否已蓋完                        
        if (!tempBuilding.CanFunctionBuildingUpgrade(true))
        {
            return;
        }
        if (tempBuilding.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_SummonTower)
        {
            //召喚塔
            Singleton<GUIOKCancelBox>.instance.SetTitle(String.Format(GameDataDB.StrID(1703), new object[]{}));
            Singleton<GUIOKCancelBox>.instance.SetMessage(String.Format(GameDataDB.StrID(4014), tempBuilding.m_BuildingTemplete.Name_CH));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnSummonTowerCompleteOKClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
        }
        else
        {
            CompleteButtonClick();
        }
    }

    /// <summary>
    /// OK on the summon tower confirmation continues the finish flow.
    /// </summary>
    void OnSummonTowerCompleteOKClick(tk2dUIItem uiItem)
    {
        CompleteButtonClick();
    }

    void CompleteButtonClick()
    {
        // Runs the building checks again because it is also reached from the confirmation
        // callback, then shows the gem confirm box with the same cost sum the panel displays.
        if (m_UnitTemplete == null)
        {
            return;
        }
        Building tempBuilding = Project2App.instance.mapManager.FindBuilding(m_BuildingData.guid);
        if (tempBuilding == null)
        {
            return;
        }

        if (!tempBuilding.CanUpgradeNotCheckResources(true))
        {
            return;
        }

        
        //檢查該層是否已蓋完                        
        if (!tempBuilding.CanFunctionBuildingUpgrade(true))
        {
            return;
        }

        S_Unit_Tmp nextLevelUnitTemplete = null;
        nextLevelUnitTemplete = GameDataDB.UnitDB.GetData(m_UnitTemplete.GUID + 1);
        if (nextLevelUnitTemplete == null)
        {
            Debug.LogWarning("nextLevelUnitTemplete == null, BuildingTemplete GUID: " + m_UnitTemplete.GUID);
            return;
        }
        
        int needItemTime = 0;
        int needItemCost = 0;
        C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, nextLevelUnitTemplete.BuildTime, ref needItemTime);
        C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, nextLevelUnitTemplete.Cost, ref needItemCost);
        int needItemCount = needItemTime + needItemCost;
        Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(107));
        Singleton<GUIItemMallConfirmBox>.instance.SetMessage(String.Format(GameDataDB.StrID(4004), needItemCount, GameDataDB.StrID(903), m_UnitTemplete.Name_CH));
        Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnCompleteConfirmBoxOK);
        // The confirm box opens for item mall points with needItemCount as the amount; its OK
        // leads to OnCompleteConfirmBoxOK.
        Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, needItemCount);
    }

    void OnCompleteConfirmBoxOK(tk2dUIItem uiItem)
    {
        // Recomputes the gem cost at confirmation time. If the player lacks points, it offers the
        // in-app purchase route; otherwise it buys the instant finish for this building's GUID and
        // closes. A cost of 0 does nothing.
        if (m_UnitTemplete == null)
        {
            return;
        }

        if (m_BuildingData == null)
        {
            return;
        }


        
        //檢查該層是否已蓋完
                        
        if (!Project2App.instance.mapManager.FindBuilding(m_BuildingData.guid).CanFunctionBuildingUpgrade(true))
        {
            return;
        }

        S_Unit_Tmp nextLevelUnitTemplete = null;
        nextLevelUnitTemplete = GameDataDB.UnitDB.GetData(m_UnitTemplete.GUID + 1);
        if (nextLevelUnitTemplete == null)
        {
            Debug.LogWarning("nextLevelUnitTemplete == null, BuildingTemplete GUID: " + m_UnitTemplete.GUID);
            return;
        }
        
        int needItemTime = 0;
        int needItemCost = 0;
        C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, nextLevelUnitTemplete.BuildTime, ref needItemTime);
        C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, nextLevelUnitTemplete.Cost, ref needItemCost);
        int needItemCount = needItemTime + needItemCost;
        if (needItemCount > 0)
        {
            if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < needItemCount)
            {
                //讓離開 商店後 可以自動關掉兩個以上的 menu
                Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUIInfoAndUpgrade>.instance);
                Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144), new object[]{}));
                Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419), new object[]{}));
                Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
                Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
                Singleton<GUIOKCancelBox>.instance.OpenEX();
            }
            else
            {
                //花錢直接將建物蓋完
                JsonSlot_ItemMall.ItemMallBuy(2107, 1, m_BuildingData.guid, 0, 0, 0);

                CloseEX();
            }
        }
        
    }


    void OnUpgradeButtonClick(tk2dUIItem uiItem)
    {
        
        // Upgrade button. The placed building must pass CanUpgradeNotCheckResources and
        // CanFunctionBuildingUpgrade; summon towers ask for confirmation first, and both routes
        // reach UpgradeButtonClick.
        if (m_BuildingData == null)
        {
            return;
        }

         //Conditions
        Building tempBuilding = Project2App.instance.mapManager.FindBuilding(m_BuildingData.guid);
        if (tempBuilding == null)
        {
            return;
        }

        if (!tempBuilding.CanUpgradeNotCheckResources(true))
        {
            return;
        }
        
        //檢查該層是否已蓋完
                        
        if (!tempBuilding.CanFunctionBuildingUpgrade(true))
        {
            return;
        }



        if (tempBuilding.m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_SummonTower)
        {
            //召喚塔
            Singleton<GUIOKCancelBox>.instance.SetTitle(String.Format(GameDataDB.StrID(1703), new object[]{}));
            Singleton<GUIOKCancelBox>.instance.SetMessage(String.Format(GameDataDB.StrID(4014), tempBuilding.m_BuildingTemplete.Name_CH));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnSummonTowerUpgradeOKClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
        }
        else
        {
            UpgradeButtonClick();
        }
    }

    /// <summary>
    /// OK on the summon tower confirmation continues the upgrade flow.
    /// </summary>
    void OnSummonTowerUpgradeOKClick(tk2dUIItem uiItem)
    {
        UpgradeButtonClick();
    }

    public void UpgradeButtonClick()
    {
        // Public entry to the upgrade flow, with three outcomes. With no free worker, it offers
        // gems to finish the building from GUIBuildNew.GetUpgradeingLessTimeBuilding first. With
        // too little gold, it offers gems for the shortfall. Otherwise GUIBuilding upgrades at
        // once and the panel closes on success.
        if (m_BuildingData == null)
        {
            return;
        }

         //Conditions
        Building tempBuilding = Project2App.instance.mapManager.FindBuilding(m_BuildingData.guid);
        if (tempBuilding == null)
        {
            Mit2DUtility.DebugErrorLogForUnityEditor("找不到建築物");
            return;
        }

        if (!tempBuilding.CanUpgradeNotCheckResources(true))
        {
            return;
        }
        
        //檢查該層是否已蓋完
                        
        if (!tempBuilding.CanFunctionBuildingUpgrade(true))
        {
            return;
        }


        // The next-level template comes from the building's tmpID, stepped as in
        // GetUnitTemplateByBuildingGUID.
        S_Unit_Tmp nextLevelUnitTemplete = GetUnitTemplateByBuildingGUID(m_BuildingData.guid, true);

        if (nextLevelUnitTemplete == null)
        {
            Mit2DUtility.DebugErrorLogForUnityEditor("找不到建築物樣板");
            return;
        }

        // Cleared first so that an earlier call's GUID is not reused; only the no-worker branch
        // sets a real value.
        m_UpgradeingBuildingGUID = -1;
        if (Project2App.instance.roleSystem.m_PlayerRoleData.tempRoleData.leftWorkerCount <= 0)
        {
            m_UpgradeingBuildingGUID = GUIBuildNew.GetUpgradeingLessTimeBuilding();
            S_BuildingData tempData = null;
            Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(m_UpgradeingBuildingGUID, out tempData);
            if (tempData == null)
            {
                return;
            }
            // Only a building that is constructing or upgrading can be finished. Anything else
            // returns silently here, whereas the OK callback shows a message.
            if (tempData.state != ENUM_BuildingState.ENUM_BuildingState_Construct && tempData.state != ENUM_BuildingState.ENUM_BuildingState_Upgrade)
            {
                return;
            }

            S_Unit_Tmp buildingTmp = GameDataDB.UnitDB.GetData(tempData.tmpID);
            if (buildingTmp == null)
            {
                return;
            }

            TimeSpan leftTime = GUIBuildNew.GetBuildingUpgradeingLeftTimeByGUID(m_UpgradeingBuildingGUID);
            int timeItemUsage = 0; 
            // The remaining time is truncated to whole seconds before the gem lookup, so 90.7
            // seconds becomes 90.
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, (int)leftTime.TotalSeconds, ref timeItemUsage);
            int needItemCount = timeItemUsage;
            Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(107));
            Singleton<GUIItemMallConfirmBox>.instance.SetMessage(String.Format(GameDataDB.StrID(1514), needItemCount, GameDataDB.StrID(903), buildingTmp.Name_CH));
            Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnCompleteAndUpgradeConfirmBoxOK);
            Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, needItemCount);
        }
        else if (nextLevelUnitTemplete.Cost > Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold )
        {
        
            S_Unit_Tmp nextLevelBuildingTmp = GameDataDB.UnitDB.GetData(m_UnitTemplete.GUID + 1);
            if (nextLevelBuildingTmp == null)
            {
                Debug.LogWarning("nextLevelUnitTemplete == null, BuildingTemplete GUID: " + m_UnitTemplete.GUID);
                return;
            }
            
            if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold < nextLevelBuildingTmp.Cost)
            {
                // Shortfall example: a cost of 5,000 with 3,200 gold needs 1,800 gold, which
                // GetResourceBuyPrice converts to gems for the message and the confirm box.
                int needGoldValue = nextLevelBuildingTmp.Cost - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
                Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(109));
                int needGemValue = 0;
                C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, needGoldValue, ref needGemValue);
                Singleton<GUIItemMallConfirmBox>.instance.SetMessage(String.Format(GameDataDB.StrID(4005), needGoldValue, GameDataDB.StrID(901), needGemValue, GameDataDB.StrID(903), m_UnitTemplete.Name_CH));
                Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnUpgradeConfirmBoxOK);
                Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, needGemValue);
            }
        }
        else
        {
            // With enough gold and a free worker, the upgrade happens directly, and the panel
            // closes only if GUIBuilding reports success.
            if(Singleton<GUIBuilding>.instance.BuildingUpgrade(m_BuildingData.guid))
            {
                CloseEX();                
            }
        }
    }



    void OnCompleteAndUpgradeConfirmBoxOK(tk2dUIItem uiItem)
    {
        
        // Re-reads the building chosen in UpgradeButtonClick, since it may have finished while the
        // box was open, then recomputes the time price from the remaining seconds.
        S_BuildingData tempData = null;
        Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(m_UpgradeingBuildingGUID, out tempData);
        if (tempData == null)
        {
            return;
        }
        if (tempData.state != ENUM_BuildingState.ENUM_BuildingState_Construct && tempData.state != ENUM_BuildingState.ENUM_BuildingState_Upgrade)
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(178), GameDataDB.StrID(3215), ENUM_MessageBoxType.OK);
            return;
        }

        S_Unit_Tmp buildingTmp = GameDataDB.UnitDB.GetData(tempData.tmpID);
        if (buildingTmp == null)
        {
            return;
        }

        TimeSpan leftTime = GUIBuildNew.GetBuildingUpgradeingLeftTimeByGUID(m_UpgradeingBuildingGUID);
        int timeItemUsage = 0; 
        C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, (int)leftTime.TotalSeconds, ref timeItemUsage);
        int needItemCount = timeItemUsage;
        if (needItemCount > 0)
        {
            if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < needItemCount)
            {
                //讓離開 商店後 可以自動關掉兩個以上的 menu
                Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUIInfoAndUpgrade>.instance);
                Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144), new object[]{}));
                Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419), new object[]{}));
                Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
                Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
                Singleton<GUIOKCancelBox>.instance.OpenEX();
            }
            else
            {
                // The combined finish-then-upgrade purchase takes the building GUID and the
                // remaining whole seconds.
                Project2App.instance.m_ItemMallManager.AddUseDataAndItemMallBuy(2100, 1, m_UpgradeingBuildingGUID, (int)leftTime.TotalSeconds, ENUM_ItemMallUseType.BuildingCompleteThenBuildingUpgrad);
            }
        }
    }

    void OnUpgradeConfirmBoxOK(tk2dUIItem uiItem)
    {
        // Confirmation for upgrading with too little gold. It recomputes the gem price of the
        // shortfall, upgrades through GUIBuilding when the points cover it, and otherwise offers
        // the in-app purchase route. If gold now covers the cost, or the price is 0, nothing
        // happens.
        if (m_UnitTemplete == null)
        {
            return;
        }

        if (m_BuildingData == null)
        {
            return;
        }


        
        //檢查該層是否已蓋完
                        
        if (!Project2App.instance.mapManager.FindBuilding(m_BuildingData.guid).CanFunctionBuildingUpgrade(true))
        {
            return;
        }

        S_Unit_Tmp nextLevelBuildingTmp = GameDataDB.UnitDB.GetData(m_UnitTemplete.GUID + 1);
        if (nextLevelBuildingTmp == null)
        {
            Debug.LogWarning("nextLevelUnitTemplete == null, BuildingTemplete GUID: " + m_UnitTemplete.GUID);
            return;
        }
        
        if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold < nextLevelBuildingTmp.Cost)
        {
            int needGoldValue = nextLevelBuildingTmp.Cost - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;

            int needGem = 0; 
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, needGoldValue, ref needGem);
            int needItemCount = needGem;
            
            if (needItemCount > 0)
            {
                
                if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() >= needItemCount)
                {
                    if(Singleton<GUIBuilding>.instance.BuildingUpgrade(m_BuildingData.guid))
                    {
                        CloseEX();                
                    }
                }
                else
                {
                    //讓離開 商店後 可以自動關掉兩個以上的 menu
                    Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUIInfoAndUpgrade>.instance);
                    Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144), new object[]{}));
                    Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419), new object[]{}));
                    Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
                    Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
                    Singleton<GUIOKCancelBox>.instance.OpenEX();
                }
            }
        }
    }


	// 顯示 生命力 文字
	void OnHPSpriteClick(tk2dUIItem uiItem)
	{
        // Each value tip fills its format string with total, base and bonus, in that order. Here
        // the bonus is fixed at 0, so the total equals the template's MaxHP.
        if (!m_tipScript.GetShow())
        {
            S_Tip_Tmp tempData = GameDataDB.TipDB.GetData(10100);
            string showString = TextMeshHelper.WarpWord(tempData.TipText, 999);
            double BaseMaxHP = m_UnitTemplete.Attr.MaxHP;
            double BoonMaxHP = 0.0;
            double pointHP = BaseMaxHP + BoonMaxHP;
            showString = String.Format(showString, pointHP, BaseMaxHP, BoonMaxHP);
            m_tipScript.ShowTip(showString, uiItem.transform.position);
        }
	}

    // 顯示 攻擊爭 文字
    void OnAttackSpriteClick(tk2dUIItem uiItem)
    {
        // The attack tip reads the placed building's DPS, so it needs m_BuildingData.
        if (m_BuildingData == null)
        {
            return;
        }
        if (!m_tipScript.GetShow())
        {
            S_Tip_Tmp tempData = GameDataDB.TipDB.GetData(10101);
            string showString = TextMeshHelper.WarpWord(tempData.TipText, 999);
            double BaseAttackDPS = GUIBuildingList.GetBuildingAttackDPSByGUID(m_BuildingData.guid); ;
            double BoonAttackDPS = 0.0;
            double pointAttackDPS = BaseAttackDPS + BoonAttackDPS;
            showString = String.Format(showString, pointAttackDPS, BaseAttackDPS, BoonAttackDPS);
            m_tipScript.ShowTip(showString, uiItem.transform.position);
        }
    }

    // 顯示 防禦力 文字
    void OnDefenseSpriteClick(tk2dUIItem uiItem)
    {
        if (!m_tipScript.GetShow())
        {
            S_Tip_Tmp tempData = GameDataDB.TipDB.GetData(10102);
            string showString = TextMeshHelper.WarpWord(tempData.TipText, 999);
            // Uses the template's defense with a bonus of 0, so total and base match.
            double BaseDefense = m_UnitTemplete.Attr.Defense;
            double BoonDefense = 0.0;
            double pointDefense = BaseDefense + BoonDefense;
            showString = String.Format(showString, pointDefense, BaseDefense, BoonDefense);
            m_tipScript.ShowTip(showString, uiItem.transform.position);
        }
    }



	// 顯示 星級上限 文字
    void OnStarLvSpriteClick(tk2dUIItem uiItem)
    {
        if (!m_tipScript.GetShow())
        {
            // Plain text tip with no values filled in.
            S_Tip_Tmp tempData = GameDataDB.TipDB.GetData(10202);
            string showString = TextMeshHelper.WarpWord(tempData.TipText, 999);
            m_tipScript.ShowTip(showString, uiItem.transform.position);
        }
    }

    //部屋上限
    void OnMaxRowsSpriteClick(tk2dUIItem uiItem)
    {
        if (!m_tipScript.GetShow())
        {
            S_Tip_Tmp tempData = GameDataDB.TipDB.GetData(10203);
            string showString = TextMeshHelper.WarpWord(tempData.TipText, 999);
            m_tipScript.ShowTip(showString, uiItem.transform.position);
        }
    }

    // 顯示 生產速率 文字
    void OnProduceSpeedSpriteClick(tk2dUIItem uiItem)
    {
        // Splits the building's output into base and bonus. With a full output of 120 and 100 from
        // the (false, false) call, the bonus is 20, the base is 100 and the total is 120.
        if (m_BuildingData == null)
        {
            return;
        }
        if (!m_tipScript.GetShow())
        {
            S_Tip_Tmp tempData = GameDataDB.TipDB.GetData(10103);
            string showString = TextMeshHelper.WarpWord(tempData.TipText, 999);
            double BaseProduceSpeedPerHour = GUIBuildingList.GetProduceOutputValuePerHour(m_BuildingData.guid);
            double BoonProduceSpeedPerHour = GUIBuildingList.GetProduceOutputValuePerHour(m_BuildingData.guid, false, false);
            BoonProduceSpeedPerHour = BaseProduceSpeedPerHour - BoonProduceSpeedPerHour;
            BaseProduceSpeedPerHour = BaseProduceSpeedPerHour - BoonProduceSpeedPerHour;
            double pointProduceSpeedPerHour = BaseProduceSpeedPerHour + BoonProduceSpeedPerHour;
            showString = String.Format(showString, pointProduceSpeedPerHour, BaseProduceSpeedPerHour, BoonProduceSpeedPerHour);
            m_tipScript.ShowTip(showString, uiItem.transform.position);
        }
    }




	// 顯示 生產產量 文字
    void OnProduceMaxSpriteClick(tk2dUIItem uiItem)
    {
        // Same split as the speed tip, applied to the max output.
        if (m_BuildingData == null)
        {
            return;
        }
        if (!m_tipScript.GetShow())
        {
            S_Tip_Tmp tempData = GameDataDB.TipDB.GetData(10104);
            string showString = TextMeshHelper.WarpWord(tempData.TipText, 999);
            double BaseProduceMaxOutputValue = GUIBuildingList.GetProduceMaxOutputValue(m_BuildingData.guid);
            double BoonProduceMaxOutputValue = GUIBuildingList.GetProduceMaxOutputValue(m_BuildingData.guid, false, false);
            BoonProduceMaxOutputValue =  BaseProduceMaxOutputValue - BoonProduceMaxOutputValue;
            BaseProduceMaxOutputValue -= BoonProduceMaxOutputValue;
            double pointProduceMaxOutputValue = BaseProduceMaxOutputValue + BoonProduceMaxOutputValue;
            showString = String.Format(showString, pointProduceMaxOutputValue, BaseProduceMaxOutputValue, BoonProduceMaxOutputValue);
            m_tipScript.ShowTip(showString, uiItem.transform.position);
        }
    }




	// 顯示 最大存放容量 文字
    void OnProduceStoreSpriteClick(tk2dUIItem uiItem)
    {
        if (m_BuildingData == null)
        {
            return;
        }
        
        if (!m_tipScript.GetShow())
        {
            // Gold buildings use tip 10204 and every other type uses 10205, the same ids as the
            // castle gold and soul icons.
            S_Tip_Tmp tempData;
            if (m_UnitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Gold)
            {
                tempData = GameDataDB.TipDB.GetData(10204);
            }
            else
            {
                tempData = GameDataDB.TipDB.GetData(10205);
            } 

            string showString = TextMeshHelper.WarpWord(tempData.TipText, 999);
            double BaseProduceMaxOutputValue = GUIBuildingList.GetProduceMaxOutputValue(m_BuildingData.guid);
            double BoonProduceMaxOutputValue = GUIBuildingList.GetProduceMaxOutputValue(m_BuildingData.guid, false, false);
            BoonProduceMaxOutputValue = BaseProduceMaxOutputValue - BoonProduceMaxOutputValue;
            BaseProduceMaxOutputValue -= BoonProduceMaxOutputValue;
            double pointProduceMaxOutputValue = BaseProduceMaxOutputValue + BoonProduceMaxOutputValue;
            showString = String.Format(showString, pointProduceMaxOutputValue, BaseProduceMaxOutputValue, BoonProduceMaxOutputValue);
            m_tipScript.ShowTip(showString, uiItem.transform.position);
        }
    }
    
	// 顯示 城堡金幣最大值 文字
    void OnCastleGoldMaxSpriteClick(tk2dUIItem uiItem)
    {
        if (!m_tipScript.GetShow())
        {
            S_Tip_Tmp tempData = GameDataDB.TipDB.GetData(10204);
            string showString = TextMeshHelper.WarpWord(tempData.TipText, 999);
            m_tipScript.ShowTip(showString, uiItem.transform.position);
        }
    }
    
    // 顯示 城堡源石最大值 文字
    void OnCastleSoulMaxSpriteClick(tk2dUIItem uiItem)
    {
        if (!m_tipScript.GetShow())
        {
            S_Tip_Tmp tempData = GameDataDB.TipDB.GetData(10205);
            string showString = TextMeshHelper.WarpWord(tempData.TipText, 999);
            m_tipScript.ShowTip(showString, uiItem.transform.position);
        }
    }

    // 顯示 城堡工作人數 文字
    void OnCastlePeopleNumSpriteClick(tk2dUIItem uiItem)
    {
        if (!m_tipScript.GetShow())
        {
            S_Tip_Tmp tempData = GameDataDB.TipDB.GetData(10218);
            string showString = TextMeshHelper.WarpWord(tempData.TipText, 999);
            m_tipScript.ShowTip(showString, uiItem.transform.position);
        }
    }
    
    // 顯示 城堡等級限制 文字
    void OnCastleLvLimitationSpriteClick(tk2dUIItem uiItem)
    {
        if (!m_tipScript.GetShow())
        {
            S_Tip_Tmp tempData = GameDataDB.TipDB.GetData(10219);
            string showString = TextMeshHelper.WarpWord(tempData.TipText, 999);
            m_tipScript.ShowTip(showString, uiItem.transform.position);
        }
    }
    
    //城堡解鎖項目
    public void OnCastleUpgradeUnitSpriteClick(tk2dUIItem uiItem)
    {
        if (!m_tipScript.GetShow())
        {
            // Finds the wrapper of the clicked slot and shows the tip named by its unit template's
            // TipGUID.
            cUI_InfoAndUpgradeCastleSlot collectTemp = m_InfoCastleDynamicListController.m_SlotList.Find(r => r.m_Base.Equals(uiItem));
            S_Tip_Tmp tempDat = GameDataDB.TipDB.GetData(collectTemp.m_Unit_Tmp.TipGUID);
            string showString = TextMeshHelper.WarpWord(tempDat.TipText, 999);
            m_tipScript.ShowTip(showString, uiItem.transform.position);
        }
    }
    
	// 顯示 建築物存入最大值 文字
    void OnAddMaxHPSpriteClick(tk2dUIItem uiItem)
    {
        if (!m_tipScript.GetShow())
        {
            S_Tip_Tmp tempData = GameDataDB.TipDB.GetData(10200);
            string showString = TextMeshHelper.WarpWord(tempData.TipText, 999);
            m_tipScript.ShowTip(showString, uiItem.transform.position);
        }
    }
    
    //神的祝福
    public void OnGodPowerSpriteClick(tk2dUIItem uiItem)
    {
        if (!m_tipScript.GetShow())
        {
            // The slot index is added to 10208, and indices above 2 are held at 2, so slots 2, 3
            // and 4 all show tip 10210.
            int id = m_InfoGodPowerDynamicListController.m_SlotList.FindIndex(r => r.m_Base.Equals(uiItem));
            if (id > 2)
            {
                id = 2;
            }
            S_Tip_Tmp tempData = GameDataDB.TipDB.GetData(10208 + id);
            string showString = TextMeshHelper.WarpWord(tempData.TipText, 999);
            // Anchors the tip at a child named GodPowerSprite when the slot has one, and otherwise
            // at the slot itself.
            Transform temp = uiItem.transform.Find("GodPowerSprite");
            if (temp == null)
            {
                m_tipScript.ShowTip(showString, uiItem.transform.position);
            }
            else
            {
                m_tipScript.ShowTip(showString, temp.position);
            }
        }
    }
   
    // 顯示 傳送門 文字
    public void OnTeleportSpriteClick(tk2dUIItem uiItem)
    {
        if (!m_tipScript.GetShow())
        {
            // The slot index is added to 10213, so the fourth slot (index 3) shows tip 10216.
            int id = m_InfoTelePortDynamicListController.m_SlotList.FindIndex(r => r.m_Base.Equals(uiItem));
            S_Tip_Tmp tempData = GameDataDB.TipDB.GetData(10213 + id);
            string showString = TextMeshHelper.WarpWord(tempData.TipText, 999);
            m_tipScript.ShowTip(showString, uiItem.transform.position);
        }
    }
}
