/// <summary>
/// Runs the three-tab message menu for attack history, defense history and mail, with one
/// scrollable list controller per tab; the selected toggle index is cast straight to
/// ENUM_MessageType. OpenEX activates the object and calls InitList, which loads the account's
/// combat histories, refreshes the unread badges and builds only the current tab. Switching tabs
/// goes through OnTagToggleButtonGroupChange and RefreshUIForType. The battle controller handles
/// revenge and defense-bonus dialogs, and it and the mail controller mark entries as read once they
/// scroll into view. Dialog buttons can set m_callStore or m_callCitizenList, which Close acts on
/// after the menu is torn down.
/// </summary>
[PrefabAttribute("Prefabs/HUD/Menu/MessageMenu")]
public class GUIMessage : Singleton<GUIMessage>
{
    /// <summary>
    /// Current tab; its integer value doubles as the toggle button index (0 to 2), so the enum
    /// order must match the tab order.
    /// </summary>
    public ENUM_MessageType m_Type;
    public float m_attackScrollValue;
    public float m_defenseScrollValue;
    /// <summary>
    /// Set by SetCallStore and SetCallCitizenList from the citizen-reward dialog; Open clears both,
    /// and Close opens the store or citizen list when one is set, with the store winning if both
    /// are.
    /// </summary>
    public bool m_callStore;
    public bool m_callCitizenList;
    public tk2dUIItem m_CloseButton;
    public UnityEngine.GameObject m_InputMaskCollider;
    public tk2dSlicedSprite m_DefenseHistoryCount;
    public TMPro.TextMeshPro m_DefenseHistoryCountText;
    public tk2dSlicedSprite m_MailCount;
    public TMPro.TextMeshPro m_MailCountText;
    public tk2dUIToggleButtonGroup m_TagToggleButtonGroup;
    public GUIMessage.BattleDynamicListController m_DefenseDynamicListController;
    public GUIMessage.BattleDynamicListController m_AttackDynamicListController;
    public GUIMessage.MailDynamicListController m_MailDynamicListController;
    /// <summary>
    /// Raw histories fetched by GetCombatHistory, keyed by the current account; if no entry exists,
    /// an empty list replaces them.
    /// </summary>
    public System.Collections.Generic.List<S_CombatHistory> m_DataCombatHistoryDef = new System.Collections.Generic.List<S_CombatHistory>();
    private System.Collections.Generic.List<S_CombatHistory> m_DataCombatHistoryAtk = new System.Collections.Generic.List<S_CombatHistory>();
    /// <summary>
    /// The temp lists are the very List objects handed to the controllers as m_DisplayData, so
    /// refilling them in InitAttackHistory or InitDefenseHistory changes what the controller shows.
    /// </summary>
    private System.Collections.Generic.List<S_CombatHistory> m_TempDataCombatHistoryDef = new System.Collections.Generic.List<S_CombatHistory>();
    private System.Collections.Generic.List<S_CombatHistory> m_TempDataCombatHistoryAtk = new System.Collections.Generic.List<S_CombatHistory>();

    protected virtual void Awake()
    {
        // Awake runs before Start subscribes OnChange, so the handler is called directly here to
        // apply the serialized m_Type as the initial tab.
        m_DefenseDynamicListController.m_Type = ENUM_MessageType.Defense;
        m_AttackDynamicListController.m_Type = ENUM_MessageType.Attack;
        m_TagToggleButtonGroup.SelectedIndex = (int)m_Type;
        OnTagToggleButtonGroupChange(m_TagToggleButtonGroup);
    }

    private void Start()
    {
        InitPos();

        // Stretches the input-mask collider to the UI screen width, keeping its height and forcing
        // depth to 1.
        UnityEngine.BoxCollider maskCollider = m_InputMaskCollider.GetComponent<UnityEngine.BoxCollider>();
        float screenWidth = SpriteHelper.GetScreenWidthForUI();
        maskCollider.size = new UnityEngine.Vector3(screenWidth, maskCollider.size.y, 1f);

        m_CloseButton.OnClickUIItem += OnCloseButtonClick;
        m_TagToggleButtonGroup.OnChange += OnTagToggleButtonGroupChange;

        m_attackScrollValue = m_defenseScrollValue = 0f;

        // Labels the three tabs from consecutive string IDs starting at 2101, so tab i shows
        // string 2101 + i.
        for (int i = 0; i < 3; i++)
        {
            m_TagToggleButtonGroup.ToggleBtns[i].transform.Find("Text").GetComponent<UnityEngine.TextMesh>().text = GameDataDB.StrID(2101 + i);
        }
    }

    private void Update()
    {
    }

    private void OnEnable()
    {
        // Only OnScroll is wired here; CheckIfShowNew is subscribed later by InitDefenseHistory
        // and InitMailList, and OnDisable removes those handlers as well.
        m_DefenseDynamicListController.m_ScrollableArea.OnScroll += m_DefenseDynamicListController.OnScroll;
        m_AttackDynamicListController.m_ScrollableArea.OnScroll += m_AttackDynamicListController.OnScroll;
        m_MailDynamicListController.m_ScrollableArea.OnScroll += m_MailDynamicListController.OnScroll;
    }

    private void OnDisable()
    {
        m_DefenseDynamicListController.m_ScrollableArea.OnScroll -= m_DefenseDynamicListController.OnScroll;
        m_DefenseDynamicListController.m_ScrollableArea.OnScroll -= m_DefenseDynamicListController.CheckIfShowNew;
        m_AttackDynamicListController.m_ScrollableArea.OnScroll -= m_AttackDynamicListController.OnScroll;
        m_MailDynamicListController.m_ScrollableArea.OnScroll -= m_MailDynamicListController.OnScroll;
        m_MailDynamicListController.m_ScrollableArea.OnScroll -= m_MailDynamicListController.CheckIfShowNew;
    }

    /// <summary>
    /// Switches to the mail tab and opens the menu. The default of -1 means leave the mail scroll
    /// position as it is; any other value is written to the scroll area before the tab is
    /// refreshed.
    /// </summary>
    public void JumpToMessage(float scrollableAreaValue = -1)
    {
        m_TagToggleButtonGroup.SelectedIndex = 2;
        if (scrollableAreaValue != -1f)
        {
            m_MailDynamicListController.m_ScrollableArea.Value = scrollableAreaValue;
        }
        OnTagToggleButtonGroupChange(m_TagToggleButtonGroup);
        OpenEX();
    }

    /// <summary>
    /// Activation must come before InitList so the list controllers build into active objects, and
    /// both come before base.OpenEX.
    /// </summary>
    public override void OpenEX()
    {
        gameObject.SetActive(true);
        InitList();
        base.OpenEX();
    }

    /// <summary>
    /// Registers the menu for the translucent mask and map input lock, and clears the redirect
    /// flags so a previous close does not trigger a store or citizen-list jump.
    /// </summary>
    public override void Open()
    {
        Project2App.instance.AddShowTranslucentMaskMenuList(gameObject);
        Project2App.instance.mapManager.AddLockInputMenuList(gameObject);
        m_callStore = false;
        m_callCitizenList = false;
        Singleton<GUIRoot>.instance.AddOpenUI(this);
        base.Open();
    }

    public override void OpenDone()
    {
        // Plays user guide 15 once, and only when the defense list has at least one entry.
        if (m_DefenseDynamicListController.m_DisplayData.Count > 0 && !Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(15))
        {
            Singleton<GUIUserGuide>.instance.PlayByGUID(15);
        }

        // Runs the read check once on open for whichever list is visible, so entries already on
        // screen are marked read without waiting for a scroll.
        if (m_DefenseDynamicListController.m_ScrollableArea.gameObject.activeInHierarchy)
        {
            m_DefenseDynamicListController.CheckIfShowNew(null);
        }

        if (m_MailDynamicListController.m_ScrollableArea.gameObject.activeInHierarchy)
        {
            m_MailDynamicListController.CheckIfShowNew(null);
        }
    }

    /// <summary>
    /// CloseEX disables the close button; Close turns it back on after base.Close, undoes the
    /// registrations made in Open and refreshes the HUD unread count.
    /// </summary>
    public override void Close()
    {
        base.Close();
        m_CloseButton.enabled = true;
        Project2App.instance.RemoveShowTranslucentMaskMenuList(gameObject);
        Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);
        Singleton<GUIRoot>.instance.RemoveOpenUI(this);
        GUIHUD.instance.UpdateUnreadMessageCount();

        // The redirect happens after this menu has unregistered itself, so the next UI opens with
        // the mask and input lock already released.
        if (m_callStore)
        {
            Singleton<GUIItemMall>.instance.GoToGoods(1);
        }
        else if (m_callCitizenList)
        {
            Singleton<GUICitizenListNew_Full>.instance.OpenEX();
        }
    }

    public override void CloseEX()
    {
        base.CloseEX();
        m_CloseButton.enabled = false;
    }

    /// <summary>
    /// TryGetValue sets the out field to null when the account has no entry, which is why each list
    /// is replaced with an empty one afterwards; later code can then iterate without null checks.
    /// </summary>
    public void GetCombatHistory()
    {
        string accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;

        Project2App.instance.m_CombatHistoryManager.m_ClientAccountDataCombatHistoryAtk.TryGetValue(accountName, out m_DataCombatHistoryAtk);
        if (m_DataCombatHistoryAtk == null)
        {
            m_DataCombatHistoryAtk = new System.Collections.Generic.List<S_CombatHistory>();
        }

        Project2App.instance.m_CombatHistoryManager.m_ClientAccountDataCombatHistoryDef.TryGetValue(accountName, out m_DataCombatHistoryDef);
        if (m_DataCombatHistoryDef == null)
        {
            m_DataCombatHistoryDef = new System.Collections.Generic.List<S_CombatHistory>();
        }
    }

    /// <summary>
    /// Indices outside 0 to 2 are ignored; otherwise the selected label gets the light color (235,
    /// 230, 220), the others the grey (130, 145, 150), and m_Type follows the index.
    /// </summary>
    private void OnTagToggleButtonGroupChange(tk2dUIToggleButtonGroup toggleButtonGroup)
    {
        int selectedIndex = toggleButtonGroup.SelectedIndex;
        if (selectedIndex < 0 || selectedIndex >= 3)
        {
            return;
        }

        for (int i = 0; i < 3; i++)
        {
            UnityEngine.TextMesh text = toggleButtonGroup.ToggleBtns[i].transform.Find("Text").GetComponent<UnityEngine.TextMesh>();
            if (i != toggleButtonGroup.SelectedIndex)
            {
                text.color = MinoLinUtility.ConvertRGBToColor(130, 145, 150);
            }
            else
            {
                text.color = MinoLinUtility.ConvertRGBToColor(235, 230, 220);
            }
        }

        m_Type = (ENUM_MessageType)toggleButtonGroup.SelectedIndex;
        RefreshUIForType();
    }

    private void RefreshUIForType()
    {
        // All three lists are hidden first so exactly one is active after the switch; an unknown
        // m_Type leaves none visible.
        m_AttackDynamicListController.m_ScrollableArea.gameObject.SetActive(false);
        m_DefenseDynamicListController.m_ScrollableArea.gameObject.SetActive(false);
        m_MailDynamicListController.m_ScrollableArea.gameObject.SetActive(false);

        switch (m_Type)
        {
            case ENUM_MessageType.Attack:
                InitAttackHistory();
                m_AttackDynamicListController.m_ScrollableArea.gameObject.SetActive(true);
                break;
            case ENUM_MessageType.Defense:
                InitDefenseHistory();
                m_DefenseDynamicListController.m_ScrollableArea.gameObject.SetActive(true);
                // Defense and mail run the read check right after activation so visible rows are
                // marked read immediately.
                m_DefenseDynamicListController.CheckIfShowNew(null);
                break;
            case ENUM_MessageType.Mail:
                InitMailList();
                m_MailDynamicListController.m_ScrollableArea.gameObject.SetActive(true);
                m_MailDynamicListController.CheckIfShowNew(null);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// UpdateHistoryFlag and GetCombatHistory run before the badges and list so both reflect the
    /// latest histories; only the current tab's list is built, and any type other than Attack or
    /// Defense builds mail.
    /// </summary>
    public void InitList()
    {
        Project2App.instance.m_CombatHistoryManager.UpdateHistoryFlag();
        GetCombatHistory();
        UpdateDefenseHistoryCount();
        UpdateMailCount();

        if (m_Type == ENUM_MessageType.Attack)
        {
            InitAttackHistory();
        }
        else if (m_Type == ENUM_MessageType.Defense)
        {
            InitDefenseHistory();
        }
        else
        {
            InitMailList();
        }
    }

    /// <summary>
    /// Order matters: the data is copied and sorted newest first, assigned, then m_IfIsNew is
    /// rebuilt to the same length before any row is drawn, because CustomizeListObject indexes both
    /// lists with the same item ID. Graphics are created once, then updated and refreshed each
    /// time.
    /// </summary>
    public void InitAttackHistory()
    {
        GetCombatDataByFilter(m_DataCombatHistoryAtk, ref m_TempDataCombatHistoryAtk);
        MinoLinUtility.InsertionSort<S_CombatHistory>(m_TempDataCombatHistoryAtk, new TopPriorityComparer().Compare);

        m_AttackDynamicListController.m_DisplayData = m_TempDataCombatHistoryAtk;
        // Attack rows never show a new marker, so false fills m_IfIsNew with false for every
        // entry.
        m_AttackDynamicListController.InitIfIsNew(false);
        if (!m_AttackDynamicListController.m_Created)
        {
            m_AttackDynamicListController.CreateListGraphics();
        }
        m_AttackDynamicListController.UpdateListGraphics();
        m_AttackDynamicListController.RefreshAllListObject();
    }

    public void InitDefenseHistory()
    {
        GetCombatDataByFilter(m_DataCombatHistoryDef, ref m_TempDataCombatHistoryDef);
        MinoLinUtility.InsertionSort<S_CombatHistory>(m_TempDataCombatHistoryDef, new TopPriorityComparer().Compare);

        m_DefenseDynamicListController.m_DisplayData = m_TempDataCombatHistoryDef;
        m_DefenseDynamicListController.InitIfIsNew(true);
        if (!m_DefenseDynamicListController.m_Created)
        {
            m_DefenseDynamicListController.CreateListGraphics();
        }
        m_DefenseDynamicListController.UpdateListGraphics();
        m_DefenseDynamicListController.RefreshAllListObject();
        // Each call adds another CheckIfShowNew subscription to the scroll event, so every scroll
        // marks newly visible defense rows as read.
        m_DefenseDynamicListController.m_ScrollableArea.OnScroll += m_DefenseDynamicListController.CheckIfShowNew;
    }

    public void InitMailList()
    {
        // Mail sets its own content length before UpdateListGraphics so the arrow logic sees the
        // new list size; the badge is refreshed last because the read state may have changed.
        m_MailDynamicListController.GetMailData();
        m_MailDynamicListController.InitIfIsNew();
        if (!m_MailDynamicListController.m_Created)
        {
            m_MailDynamicListController.CreateListGraphics();
        }
        m_MailDynamicListController.UpdateContentLength();
        m_MailDynamicListController.UpdateListGraphics();
        m_MailDynamicListController.RefreshAllListObject();
        m_MailDynamicListController.m_ScrollableArea.OnScroll += m_MailDynamicListController.CheckIfShowNew;
        UpdateMailCount();
    }

    private void UpdateDefenseHistoryCount()
    {
        // The badge is shown with the count only when it is above zero; zero or a negative count
        // hides it.
        int count = Project2App.instance.m_GameDataManager.m_GameSystemData.GetNewDefenseHistoryCount();
        if (count > 0)
        {
            m_DefenseHistoryCount.gameObject.SetActive(true);
            m_DefenseHistoryCountText.text = System.Convert.ToString(count);
        }
        else
        {
            m_DefenseHistoryCount.gameObject.SetActive(false);
        }
    }

    private void UpdateMailCount()
    {
        int count = Project2App.instance.m_GameDataManager.m_GameSystemData.GetNewMailCount();
        if (count > 0)
        {
            m_MailCount.gameObject.SetActive(true);
            m_MailCountText.text = System.Convert.ToString(count);
        }
        else
        {
            m_MailCount.gameObject.SetActive(false);
        }
    }

    public void GetDefBonusSuccess()
    {
        m_DefenseDynamicListController.GetDefBonusSuccess();
    }

    /// <summary>
    /// Clears OutData, then appends every item of InData in order; nothing is dropped, so OutData
    /// ends up a shallow copy of the list contents.
    /// </summary>
    public static void GetCombatDataByFilter(System.Collections.Generic.List<S_CombatHistory> InData, ref System.Collections.Generic.List<S_CombatHistory> OutData)
    {
        OutData.Clear();
        foreach (S_CombatHistory item in InData)
        {
            OutData.Add(item);
        }
    }

    private void OnCloseButtonClick(tk2dUIItem uiItem)
    {
        CloseEX();
    }

    /// <summary>
    /// Battle-history list: one controller per combat tab, distinguished by m_Type. It wraps each
    /// pooled list item in a cUI_MessageBattleSlot, maps clicks back to m_DisplayData through
    /// m_FirstCachedItem, and keeps m_IfIsNew parallel to m_DisplayData.
    /// </summary>
    [System.Serializable]
    public class BattleDynamicListController : DynamicListController
    {

        public System.Collections.Generic.List<cUI_MessageBattleSlot> m_SlotList = new System.Collections.Generic.List<cUI_MessageBattleSlot>();
        public System.Collections.Generic.List<S_CombatHistory> m_DisplayData = new System.Collections.Generic.List<S_CombatHistory>();
        public System.Collections.Generic.List<bool> m_IfIsNew = new System.Collections.Generic.List<bool>();
        public tk2dSprite m_ArrowTop;
        public tk2dSprite m_ArrowBottom;
        public ENUM_MessageType m_Type;

        /// <summary>
        /// Row in m_DisplayData whose button was last clicked; -1 means none. GetDefBonus and
        /// GetDefBonusSuccess read it later, so it must still point at the claimed row when the
        /// server answers.
        /// </summary>
        private int m_NowClickID = -1;

        public override int GetDisplayDataCount()
        {
            return m_DisplayData.Count;
        }

        public override void CreateListGraphics()
        {
            // The reference slot is hidden before base.CreateListGraphics runs, and every copy
            // below is activated explicitly, so only the positioned copies are visible.
            UnityEngine.GameObject SlotRefObject = m_SlotRefObj.transform.Find("ButtonGraphic/AllCitizenContent/CitizenSlot").gameObject;
            DoSetActive(SlotRefObject.transform, false);

            base.CreateListGraphics();

            UnityEngine.Vector3 slotSize = SlotRefObject.GetComponent<UnityEngine.BoxCollider>().size;
            UnityEngine.Vector3 oriPos = SlotRefObject.transform.localPosition;
            // Copies are laid out left to right with a stride of the collider width plus 4; with a
            // 40-wide collider the six copies sit at x offsets 0, 44, 88, 132, 176 and 220 from
            // the reference position.
            float width_offset = 4;
            float width = slotSize.x + width_offset;

            int index = 0;
            foreach (UnityEngine.Transform item in m_UnusedContentItems)
            {
                for (int i = 0; i < 6; i++)
                {
                    UnityEngine.GameObject go = UnityEngine.Object.Instantiate(SlotRefObject) as UnityEngine.GameObject;

                    DoSetActive(go.transform, true);

                    go.name = SlotRefObject.name + i;
                    go.transform.parent = item.Find("ButtonGraphic/AllCitizenContent");
                    go.transform.localPosition = new UnityEngine.Vector3(oriPos.x + i * width, oriPos.y, oriPos.z);

                }

                cUI_MessageBattleSlot mySlot = new cUI_MessageBattleSlot();
                mySlot.Init(item.gameObject);
                // The slot ID is the item's position in m_UnusedContentItems at creation, not a
                // data index.
                mySlot.m_SlotGUID = index;

                mySlot.m_ShareButton.OnClickUIItem += OnSlotShareButtonClick;
                mySlot.m_ReplayButton.OnClickUIItem += OnSlotReplayButtonClick;
                mySlot.m_RevengeButton.OnClickUIItem += OnSlotRevengeButtonClick;
                mySlot.m_DefBonusButton.OnClickUIItem += OnSlotBonusButtonClick;

                m_SlotList.Add(mySlot);

                index++;
            }
        }

        protected override void CustomizeListObject(UnityEngine.Transform contentRoot, int itemId)
        {
            base.CustomizeListObject(contentRoot, itemId);

            // Finds the slot wrapper built for this pooled item; if none matches, the row is left
            // as the base drew it. itemId indexes both m_DisplayData and m_IfIsNew.
            int tempIndex = m_SlotList.FindIndex(r => r.m_Base.transform.Equals(contentRoot));
            if (tempIndex < 0 || tempIndex >= m_SlotList.Count)
                return;

            m_SlotList[tempIndex].SetData(m_DisplayData[itemId], m_Type, m_IfIsNew[itemId]);
        }

        public override void UpdateListGraphics()
        {
            base.UpdateListGraphics();

            // Both arrows start visible; both hide when the content fits the view, the top one at
            // scroll value 0 or below, the bottom one at 1 or above.
            m_ArrowTop.gameObject.SetActive(true);
            m_ArrowBottom.gameObject.SetActive(true);
            if (m_ScrollableArea.ContentLength <= m_ScrollableArea.VisibleAreaLength)
            {
                m_ArrowTop.gameObject.SetActive(false);
                m_ArrowBottom.gameObject.SetActive(false);
            }
            else if (m_ScrollableArea.Value <= 0.0f)
            {
                m_ArrowTop.gameObject.SetActive(false);
            }
            else if (m_ScrollableArea.Value >= 1.0f)
            {
                m_ArrowBottom.gameObject.SetActive(false);
            }
        }

        public void CheckIfShowNew(tk2dUIScrollableArea scrollableArea)
        {
            // For each cached row still flagged new, a point is built from its button's world x
            // and y with the collider's center z, so only the 2D position decides whether it is
            // inside the visible area. Each row found inside is removed from the new set and saved
            // at once, one save per row.
            UnityEngine.Bounds bounds = m_ScrollableArea.gameObject.GetComponent<UnityEngine.BoxCollider>().bounds;

            int index = 0;
            foreach (UnityEngine.Transform item in m_CachedContentItems)
            {
                S_CombatHistory showData = m_DisplayData[index + m_FirstCachedItem];
                if (Project2App.instance.m_GameDataManager.m_GameSystemData.CheckIfNewDefenseHistory(showData.combatDBID))
                {
                    UnityEngine.Transform tempTransform = item.FindChild("ButtonGraphic").transform;
                    UnityEngine.Vector3 checkPoint = new UnityEngine.Vector3(tempTransform.position.x, tempTransform.position.y, bounds.center.z);
                    if (bounds.Contains(checkPoint))
                    {
                        Project2App.instance.m_GameDataManager.m_GameSystemData.RemoveNewDefenseHistory(showData.combatDBID);
                        Project2App.instance.m_GameDataManager.SaveData();
                    }
                }
                index++;
            }
        }

        /// <summary>
        /// Rebuilds m_IfIsNew with one entry per display row, in the same order; with checkData
        /// false every entry is false.
        /// </summary>
        public void InitIfIsNew(bool checkData)
        {
            m_IfIsNew.Clear();

            foreach (S_CombatHistory item in m_DisplayData)
            {
                if (checkData)
                {
                    if (Project2App.instance.m_GameDataManager.m_GameSystemData.CheckIfNewDefenseHistory(item.combatDBID))
                    {
                        m_IfIsNew.Add(true);
                    }
                    else
                    {
                        m_IfIsNew.Add(false);
                    }
                }
                else
                {
                    m_IfIsNew.Add(false);
                }
            }

        }

        protected void OnSlotShareButtonClick(tk2dUIItem uiItem)
        {
            UnityEngine.Debug.Log("OnSlotShareButtonClick()");
        }

        protected void OnSlotReplayButtonClick(tk2dUIItem uiItem)
        {
            UnityEngine.Debug.Log("OnSlotReplayButtonClick()");
        }

        /// <summary>
        /// Finds which cached item contains the clicked button; its position plus m_FirstCachedItem
        /// gives the data row, so with m_FirstCachedItem 5 and the third cached item this is 7. If
        /// no item matches, resultIndex stays -1 and the range check rejects row 4 only when it
        /// falls outside the data.
        /// </summary>
        protected void OnSlotRevengeButtonClick(tk2dUIItem uiItem)
        {
            int index = 0;
            int resultIndex = -1;
            foreach (UnityEngine.Transform item in m_CachedContentItems)
            {
                if (uiItem.transform.IsChildOf(item))
                {
                    resultIndex = index;
                    break;
                }
                index++;
            }

            m_NowClickID = m_FirstCachedItem + resultIndex;

            if (m_NowClickID < 0 || m_NowClickID >= m_DisplayData.Count)
            {
                return;
            }

            S_CombatHistory tempCombatHistory = m_DisplayData[m_NowClickID];

            Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(138));
            Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(154), tempCombatHistory.rivalRoleName));
            // The dialog's OK button starts the revenge flow through OnRevengeOKClick, which reads
            // m_NowClickID again, so the row chosen here must not change while the dialog is open.
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnRevengeOKClick);
            Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(OnRevengeCancelClick);
            Singleton<GUIOKCancelBox>.instance.SetOKButtonText(GameDataDB.StrID(2009));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonIcon("Icon_Info_new");

            Singleton<GUIOKCancelBox>.instance.OpenEX();
        }

        protected void OnRevengeOKClick(tk2dUIItem uiItem)
        {
            // Rechecked because m_NowClickID is stored before the range test in
            // OnSlotRevengeButtonClick.
            if (m_NowClickID < 0 || m_NowClickID >= m_DisplayData.Count)
            {
                return;
            }

            S_CombatHistory tempCombatHistory = m_DisplayData[m_NowClickID];

            JsonSlot_Combat.PrepareCombat(0, ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Revenge, 0, tempCombatHistory.rivalRoleDBID, tempCombatHistory.combatDBID, 0);
            UnityEngine.Debug.Log("OnRevengeOKClick()");
        }

        protected void OnRevengeCancelClick(tk2dUIItem uiItem)
        {
            UnityEngine.Debug.Log("OnRevengeCancelClick()");
            m_NowClickID = -1;
        }

        /// <summary>
        /// Unlike revenge, the row is stored only after the range check. Only the gift box's first
        /// gift is checked; when CheckRewardLimitEnough passes the bonus is claimed at once,
        /// otherwise a dialog depending on the gift type is shown, and types not listed show
        /// nothing.
        /// </summary>
        protected void OnSlotBonusButtonClick(tk2dUIItem uiItem)
        {
            int index = 0;
            int resultIndex = -1;
            foreach (UnityEngine.Transform item in m_CachedContentItems)
            {
                if (uiItem.transform.IsChildOf(item))
                {
                    resultIndex = index;
                    break;
                }
                index++;
            }

            int tempID = m_FirstCachedItem + resultIndex;

            if (tempID < 0 || tempID >= m_DisplayData.Count)
            {
                return;
            }

            m_NowClickID = tempID;
            S_CombatHistory tempCombatHistory = m_DisplayData[m_NowClickID];

            S_GiftBox_Tmp tempGiftBox = GameDataDB.GiftBoxDB.GetData(m_DisplayData[m_NowClickID].bonusTmpID);
            S_GiftData tempGiftData = tempGiftBox.Gifts[0];

            if (MinoLinUtility.CheckRewardLimitEnough(tempGiftData.Type, tempGiftData.Count, tempGiftData.ID))
            {
                GetDefBonus(null);
            }
            else
            {
                switch (tempGiftData.Type)
                {
                    case ENUM_GiftType.ENUM_GiftType_ItemmallPoint:
                    case ENUM_GiftType.ENUM_GiftType_Gold:
                    case ENUM_GiftType.ENUM_GiftType_SP:
                    case ENUM_GiftType.ENUM_GiftType_EP_STR:
                    case ENUM_GiftType.ENUM_GiftType_EP_AGI:
                    case ENUM_GiftType.ENUM_GiftType_EP_INT:
                    case ENUM_GiftType.ENUM_GiftType_EP_ETC:
                        Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(7015));
                        Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(7017));
                        Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(GetDefBonus);
                        Singleton<GUIOKCancelBox>.instance.OpenEX();
                        // Guide 40 plays at most once, and only for gold or SP rewards.
                        if (tempGiftData.Type == ENUM_GiftType.ENUM_GiftType_Gold || tempGiftData.Type == ENUM_GiftType.ENUM_GiftType_SP)
                        {
                            if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(40))
                            {
                                Singleton<GUIUserGuide>.instance.PlayByGUID(40);
                            }
                        }
                        break;
                    // For citizen rewards, neither button claims the bonus. Cancel sends the
                    // player to the store and OK to the citizen list, both by closing the message
                    // menu.
                    case ENUM_GiftType.ENUM_GiftType_Citizen:
                        Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(7015));
                        Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(7016));
                        Singleton<GUIOKCancelBox>.instance.SetCancelButtonText(GameDataDB.StrID(1424));
                        Singleton<GUIOKCancelBox>.instance.SetOKButtonText(GameDataDB.StrID(3601));
                        Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(SetCallStore);
                        Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(SetCallCitizenList);
                        Singleton<GUIOKCancelBox>.instance.OpenEX();
                        break;
                    case ENUM_GiftType.ENUM_GiftType_GachaTicket:
                    case ENUM_GiftType.ENUM_GiftType_Item:
                        Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(7015));
                        Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(7018));
                        Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(GetDefBonus);
                        Singleton<GUIOKCancelBox>.instance.OpenEX();
                        break;
                    default:
                        break;
                }
            }

        }

        /// <summary>
        /// A true result from GetCombatDefBonus means a request went out, so the wait screen is
        /// shown; success is handled by GetDefBonusSuccess, which GUIMessage forwards.
        /// </summary>
        private void GetDefBonus(tk2dUIItem uiItem)
        {
            if (JsonSlot_Combat.GetCombatDefBonus(m_DisplayData[m_NowClickID].combatDBID))
            {
                Singleton<GUIWaitServerResponse>.instance.Show();
            }
        }

        /// <summary>
        /// Shows the reward popup, sets bonusTmpID to -1 on the record, then redraws the row:
        /// m_NowClickID minus m_FirstCachedItem picks the cached item, and the slot whose base is
        /// that item is redrawn as a defense row. For example, row 7 with m_FirstCachedItem 5 uses
        /// cached item 2.
        /// </summary>
        public void GetDefBonusSuccess()
        {
            S_CombatHistory tempCombatHistory = m_DisplayData[m_NowClickID];

            S_GiftBox_Tmp tempGiftBox = GameDataDB.GiftBoxDB.GetData(tempCombatHistory.bonusTmpID);
            if (tempGiftBox == null)
            {
                Singleton<GUIMessageBox>.instance.Show("無法取得禮包樣版", "GetRewardSuccess Failed!", ENUM_MessageBoxType.OK);
                return;
            }

            S_GiftData tempGiftData = tempGiftBox.Gifts[0];

            // 顯示領取獎勵之資料
            GUIHUD.instance.AddPopMessage(tempGiftData.Type, tempGiftData.ID, tempGiftData.Count);

            tempCombatHistory.bonusTmpID = -1;

            int i = m_NowClickID - m_FirstCachedItem;
            UnityEngine.Transform contentRoot = m_CachedContentItems[i];
            cUI_MessageBattleSlot mySlot = m_SlotList.Find(r => r.m_Base.transform.Equals(contentRoot));
            mySlot.SetData(tempCombatHistory, ENUM_MessageType.Defense, m_IfIsNew[m_NowClickID]);
        }

        /// <summary>
        /// Sets the flag on the singleton menu and closes it; the store opens from Close, after the
        /// menu has unregistered.
        /// </summary>
        public void SetCallStore(tk2dUIItem uiItem)
        {
            Singleton<GUIMessage>.instance.m_callStore = true;
            Singleton<GUIMessage>.instance.CloseEX();
        }

        public void SetCallCitizenList(tk2dUIItem uiItem)
        {
            Singleton<GUIMessage>.instance.m_callCitizenList = true;
            Singleton<GUIMessage>.instance.CloseEX();
        }

        public int GetFirstCachedItem()
        {
            return m_FirstCachedItem;
        }

        public void SetFirstCachedItem(int index)
        {
            m_FirstCachedItem = index;
        }


    }

    /// <summary>
    /// Mail list: GetMailData builds m_DisplayData from the role's mail dictionary, InitIfIsNew
    /// builds the parallel read flags, and the same pooled-item and read-on-scroll pattern as the
    /// battle list applies.
    /// </summary>
    [System.Serializable]
    public class MailDynamicListController : DynamicListController
    {
		public class TopPriorityComparer : System.Collections.Generic.IComparer<MailShowData>
		{
			public TopPriorityComparer() {}

			/// <summary>
			/// Compares two objects and returns a value indicating whether one is less than,
			/// equal to, or greater than the other.
			/// </summary>
			public int Compare(MailShowData x, MailShowData y)
			{
				// Later sendTime sorts first: x later than y gives -1, earlier gives 1 and equal
				// times give 0.
				int rst = 0;

                System.DateTime xsendTime = x.mailData.sendTime;
                System.DateTime ysendTime = y.mailData.sendTime;

                if (xsendTime < ysendTime)
                {
                    rst = 1;
                }
                else if (xsendTime > ysendTime)
                {
                    rst = -1;
                }
                else
                {
                    rst = 0;
                }

				return rst;
			}
            
        }


        public System.Collections.Generic.List<bool> m_IfIsNew = new System.Collections.Generic.List<bool>();

        public System.Collections.Generic.List<cUI_MessageMailSlot> m_SlotList = new System.Collections.Generic.List<cUI_MessageMailSlot>();

        public System.Collections.Generic.List<MailShowData> m_DisplayData = new System.Collections.Generic.List<MailShowData>();

        public tk2dSprite m_ArrowTop;

        public tk2dSprite m_ArrowBottom;

        /// <summary>
        /// Mail whose gift box ID is not -1 must resolve to a template or is skipped with an editor
        /// log. Mail whose validTime is before corrected UTC now is dropped; one expiring exactly
        /// now is kept. The dictionary's order is not used, because the result is sorted newest
        /// first.
        /// </summary>
        public void GetMailData()
        {
            m_DisplayData.Clear();

            System.Collections.Generic.Dictionary<int, S_MailData> tempMailDataDictionary = Project2App.instance.roleSystem.GetRoleData().mailData;
            
            foreach (System.Collections.Generic.KeyValuePair<int, S_MailData> entry in tempMailDataDictionary)
            {
                S_MailData tempMailData = entry.Value;

                S_GiftBox_Tmp tempGiftBox = null;
                if (tempMailData.giftBoxID != -1)
                {
                    tempGiftBox = GameDataDB.GiftBoxDB.GetData(tempMailData.giftBoxID);
                    if (tempGiftBox == null)
                    {
                        MinoLinUtility.DebugErrorLogForUnityEditor("無法取得禮包樣版, ID:" + tempMailData.giftBoxID.ToString());
                        continue;
                    }
                }

                // release time check
                System.DateTime currentTime = System.DateTime.UtcNow + Project2App.instance.CorrectionTime;
                if (tempMailData.validTime < currentTime)
                {
                    continue;
                }

                MailShowData newData = new MailShowData();
                newData.mailData = tempMailData;
                newData.Key = entry.Key;
                m_DisplayData.Add(newData);
            }


            MinoLinUtility.InsertionSort<MailShowData>(m_DisplayData, new TopPriorityComparer().Compare);
        }

        public override int GetDisplayDataCount()
        {
            return m_DisplayData.Count;
        }

        public override void CreateListGraphics()
        {
            base.CreateListGraphics();

            int index = 0;
            foreach (UnityEngine.Transform item in m_UnusedContentItems)
            {
                cUI_MessageMailSlot mySlot = new cUI_MessageMailSlot();
                mySlot.Init(item.gameObject);
                mySlot.m_SlotGUID = index;
                m_SlotList.Add(mySlot);

                index++;
            }
        }

        public override void UpdateListGraphics()
        {
            base.UpdateListGraphics();

            m_ArrowTop.gameObject.SetActive(true);
            m_ArrowBottom.gameObject.SetActive(true);
            if (m_ScrollableArea.ContentLength <= m_ScrollableArea.VisibleAreaLength)
            {
                m_ArrowTop.gameObject.SetActive(false);
                m_ArrowBottom.gameObject.SetActive(false);
            }
            else if (m_ScrollableArea.Value <= 0.0f)
            {
                m_ArrowTop.gameObject.SetActive(false);
            }
            else if (m_ScrollableArea.Value >= 1.0f)
            {
                m_ArrowBottom.gameObject.SetActive(false);
            }
        }

        protected override void CustomizeListObject(UnityEngine.Transform contentRoot, int itemId)
        {
            base.CustomizeListObject(contentRoot, itemId);

            int tempIndex = m_SlotList.FindIndex(r => r.m_Base.transform.Equals(contentRoot));
            if (tempIndex < 0 || tempIndex >= m_SlotList.Count)
                return;

            m_SlotList[tempIndex].SetData(m_DisplayData[itemId], m_IfIsNew[itemId]);
        }

        /// <summary>
        /// Length is count times stride plus buffer; 10 mails with a stride of 80 and a buffer of
        /// 20 give 820.
        /// </summary>
        public void UpdateContentLength()
        {
            m_ScrollableArea.ContentLength = GetDisplayDataCount() * m_ItemStride + m_SpacingBuffer;
        }

        /// <summary>
        /// Same visibility test as the battle list, applied to the mail read set by mailDBID.
        /// </summary>
        public void CheckIfShowNew(tk2dUIScrollableArea scrollableArea)
        {
            UnityEngine.Bounds bounds = m_ScrollableArea.gameObject.GetComponent<UnityEngine.BoxCollider>().bounds;

            int index = 0;
            foreach (UnityEngine.Transform item in m_CachedContentItems)
            {
                MailShowData showData = m_DisplayData[index + m_FirstCachedItem];
                if (Project2App.instance.m_GameDataManager.m_GameSystemData.CheckIfNewMail(showData.mailData.mailDBID))
                {
                    UnityEngine.Transform tempTransform = item.FindChild("ButtonGraphic").transform;
                    UnityEngine.Vector3 checkPoint = new UnityEngine.Vector3(tempTransform.position.x, tempTransform.position.y, bounds.center.z);
                    if (bounds.Contains(checkPoint))
                    {
                        Project2App.instance.m_GameDataManager.m_GameSystemData.RemoveNewMail(showData.mailData.mailDBID);
                        Project2App.instance.m_GameDataManager.SaveData();
                    }
                }
                index++;
            }
        }

        public void InitIfIsNew()
        {
            m_IfIsNew.Clear();

            foreach (MailShowData item in m_DisplayData)
            {
                if (Project2App.instance.m_GameDataManager.m_GameSystemData.CheckIfNewMail(item.mailData.mailDBID))
                {
                    m_IfIsNew.Add(true);
                }
                else
                {
                    m_IfIsNew.Add(false);
                }
            }
        }
    }

    // 依照時間排序Comparer
    public class TopPriorityComparer : System.Collections.Generic.IComparer<S_CombatHistory>
    {
        public TopPriorityComparer() { }
        /// <summary>
        /// Converts each createTime to whole milliseconds since 1970 and puts the later one first:
        /// -1 when x is strictly later, otherwise 1, so equal times also give 1. If either argument
        /// fails the type test the result stays 0. For example, x at 1000 ms and y at 500 ms give
        /// -1.
        /// </summary>
        public int Compare(S_CombatHistory x, S_CombatHistory y)
        {
            int rst = 0;

            if (x is S_CombatHistory && y is S_CombatHistory)
            {
                if ((long)(x.createTime - new System.DateTime(1970, 1, 1)).TotalMilliseconds > (long)(y.createTime - new System.DateTime(1970, 1, 1)).TotalMilliseconds)
                {
                    rst = -1;
                }
                else
                {
                    rst = 1;
                }
            }

            return rst;
        }
    }
}
