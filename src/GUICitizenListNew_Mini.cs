/*
 * Shows the player's citizens in a compact, scrollable strip that docks beside the barrack,
 * building or guild menus, and lets the player pick, inspect, drag, assign or remove a citizen.
 * Citizens are gathered once from role data into a master list, which UpdateRoleCitizenData keeps
 * current. On each refresh that list is sorted by the chosen attribute, copied, filtered in some
 * modes, and handed to the nested dynamic-list controller, which maps data indices onto a pool of
 * reusable slots. The controller tracks the clicked index and GUID, and the Info and Remove
 * buttons, the sort menu and the other menus read that selection through the singleton instance.
 * Opening sets the show type first, because layout, scrollbar, arrows and selection markers are
 * all indexed by it. Closing runs an animation chosen by whichever host menu is active and ends in
 * Close, which undoes the input lock and the layout changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;

[Prefab("Prefabs/HUD/Menu/CitizenListNew_MiniMenu")]
public class GUICitizenListNew_Mini : Singleton<GUICitizenListNew_Mini>
{
    /// <summary>
    /// GUID of the building the list was opened for. SetBuildingGUID sets it, OpenUIAutoSortType
    /// reads it to choose the default sort key, and Close resets it to -1.
    /// </summary>
    public int m_OperateBuildingGUID { get; private set; }

    public tk2dUIItem m_CloseButton;
    public GameObject m_InputMaskCollider;
    public tk2dUIItem m_MoreSortButton;
    public tk2dUIItem m_InfoButton;
    /// <summary>
    /// Each action button is paired with a normal icon and a disable sprite; SetInfoButtonEnable
    /// and SetRemoveButtonEnable show one and hide the other.
    /// </summary>
    public tk2dSprite m_InfoButtonDisableSprite;
    public tk2dUIItem m_RemoveButton;
    public tk2dSprite m_RemoveButtonDisableSprite;
    public tk2dSprite m_InfoIcon;
    public tk2dSprite m_InfoDisableIcon;
    public tk2dSprite m_RemoveIcon;
    public tk2dSprite m_RemoveDisableIcon;
    public TextMesh m_MaxCitizenText;
    public tk2dSlicedSprite m_TitleSprite;
    /// <summary>
    /// These per-show-type arrays are sized by ENUM_CitizenListNewShowType.Max and indexed by
    /// (int)m_emShowType, so every show type needs its own entry filled in.
    /// </summary>
    public tk2dSlicedSprite[] m_CitizenListMiniBGSprite = new tk2dSlicedSprite[(int)ENUM_CitizenListNewShowType.Max];
    public tk2dSlicedSprite[] m_ScrollableAreaBGSprite = new tk2dSlicedSprite[(int)ENUM_CitizenListNewShowType.Max];
    public GameObject m_AttributeSortContent;
    public TextMesh m_ReverseText;
    public TextMesh m_IdleText;
    public tk2dSprite[] m_Arrow_L = new tk2dSprite[(int)ENUM_CitizenListNewShowType.Max];
    public tk2dSprite[] m_Arrow_R = new tk2dSprite[(int)ENUM_CitizenListNewShowType.Max];
    public GameObject[] m_AttributeIconContent = new GameObject[(int)ENUM_CitizenListNewShowType.Max];
    public tk2dUIScrollbar[] m_ScrollbarContent = new tk2dUIScrollbar[(int)ENUM_CitizenListNewShowType.Max];

    public tk2dUIToggleButtonGroup m_ToggleButtonGroupSort;
    public tk2dUIToggleControl m_ToggleControlAttributeReverse;
    public tk2dUIToggleControl m_ToggleControlAttributeIdle;
    public tk2dUIScrollableArea m_ScrollableAreaCitizenList;

    /// <summary>
    /// Current layout mode. CustomOpen sets it before opening, and it is the index into every
    /// per-show-type array, including the slots' selection markers.
    /// </summary>
    public ENUM_CitizenListNewShowType m_emShowType;

    tk2dCamera m_tk2dCamera;
    /// <summary>
    /// Debounce flag for the Remove button: each accepted press clears it, and
    /// ResetRemoveButtonEnable restores it half a second later.
    /// </summary>
    bool m_RemoveButtonEnable = true;
    /// <summary>
    /// Master list of the role's citizens. CollectCitizen fills it once, UpdateRoleCitizenData
    /// edits it in place, and RefreshCitizenListAll re-sorts it.
    /// </summary>
    List<S_CitizenData> m_CollectCitizenData = new List<S_CitizenData>();
    /// <summary>
    /// Working copy rebuilt on each refresh. The same list object is assigned as the controller's
    /// m_DisplayData, so clearing it also clears what the controller indexes.
    /// </summary>
    List<S_CitizenData> m_TempCitizenData = new List<S_CitizenData>();

    /// <summary>
    /// Current sort key and direction; TopPriorityComparer reads it through the singleton during
    /// every comparison.
    /// </summary>
    public S_CitizenListNewAttributeSort m_AttributeSort = new S_CitizenListNewAttributeSort();
    /// <summary>
    /// One highlight icon per sort key, indexed by the sort type. Each key change hides the icon of
    /// the old key and shows the icon of the new one.
    /// </summary>
    public tk2dSprite[] m_SortBtnIcons = new tk2dSprite[(int)ENUM_CitizenListNewAttributeSortType.Max];

    Vector2 m_NativeResolution = new Vector3();
    /// <summary>
    /// Combined title-plus-background size per show type. Awake computes it, and
    /// RefreshPosForBuildingMenu uses it to place the panel above the building description panel.
    /// </summary>
    Vector2[] m_MiniSize = new Vector2[(int)ENUM_CitizenListNewShowType.Max];
    /// <summary>
    /// Resting positions per show type: y = -(native height / 2) under the middle-center anchor and
    /// y = 0 under the lower-center anchor. The closing animations return the panel to these before
    /// calling Close.
    /// </summary>
    Vector3[] m_MiniStartLocalPosForMiddleCenterAnchor = new Vector3[(int)ENUM_CitizenListNewShowType.Max];
    Vector3[] m_MiniStartLocalPosForLowerCenterAnchor = new Vector3[(int)ENUM_CitizenListNewShowType.Max];

    [SerializeField]
    public CitizenListDynamicListController m_CitizenListDynamicListController;
    [Serializable]
    public class CitizenListDynamicListController : DynamicListController
	{
        /// <summary>
        /// One slot wrapper per pooled content item, in creation order. Lookups go by transform or
        /// by the slot's m_GUID, not by data index.
        /// </summary>
        public List<cUI_CitizenListNew_MiniSlot> m_SlotList = new List<cUI_CitizenListNew_MiniSlot>();
        public List<S_CitizenData> m_DisplayData = new List<S_CitizenData>();
        public int m_NowClickID { get; private set; }
        public int m_NowClickCitizenGUID { get; private set; }

        List<int> m_TipCitizenList = new List<int>();

        /// <summary>
        /// Re-derives the selected GUID from the selected index after the data changes. An index
        /// past the end falls back to 0: with 4 citizens left and m_NowClickID 7, the first citizen
        /// becomes selected. Empty data leaves both values untouched.
        /// </summary>
        public void InitCitizenGUID()
        {
            if (m_DisplayData == null || m_DisplayData.Count == 0)
            {
                return;
            }

            if (m_NowClickID >= m_DisplayData.Count)
            {
                m_NowClickID = 0;
            }

            S_CitizenData pCitizenData = m_DisplayData[m_NowClickID];
            if (pCitizenData == null)
            {
                return;
            }

            m_NowClickCitizenGUID = pCitizenData.guid;
        }

        /// <summary>
        /// Starts at index 0 with no GUID (-1), so the first refresh that has data selects the
        /// first entry through InitCitizenGUID.
        /// </summary>
        public CitizenListDynamicListController()
        {
            m_NowClickID = 0;
            m_NowClickCitizenGUID = -1;
        }

        public override int GetDisplayDataCount()
        {
            return m_DisplayData.Count;
        }

        /// <summary>
        /// Runs from Awake after base.CreateListGraphics. Each item then held in
        /// m_UnusedContentItems is wrapped in a slot whose click, drag and drop events route back
        /// to this controller. Each call appends to m_SlotList.
        /// </summary>
        public override void CreateListGraphics()
        {
            base.CreateListGraphics();

            int ContentCount = 0;

            foreach (var ContentItem in m_UnusedContentItems)
            {
                var SlotObject = new cUI_CitizenListNew_MiniSlot();
                SlotObject.Init(ContentItem.gameObject);
				SlotObject.m_Base.OnClickUIItem += this.OnSlotButtonClick;
                SlotObject.m_Base.OnDragUIItem += this.OnSlotButtonDrag;
                SlotObject.m_Base.OnDropUIItem += this.OnSlotButtonDrop;
                m_SlotList.Add(SlotObject);

                ++ContentCount;
            }
        }

        /// <summary>
        /// After the base redraw, shows both scroll arrows of the current show type, then hides the
        /// ones that cannot scroll further. Both are hidden when the content fits in the visible
        /// area, the left one at Value 0 and the right one at Value 1.
        /// </summary>
        public override void UpdateListGraphics()
        {
            base.UpdateListGraphics();

            Singleton<GUICitizenListNew_Mini>.instance.m_Arrow_L[(int)Singleton<GUICitizenListNew_Mini>.instance.m_emShowType].gameObject.SetActive(true);
            Singleton<GUICitizenListNew_Mini>.instance.m_Arrow_R[(int)Singleton<GUICitizenListNew_Mini>.instance.m_emShowType].gameObject.SetActive(true);

            if (m_ScrollableArea.ContentLength <= m_ScrollableArea.VisibleAreaLength)
            {
                Singleton<GUICitizenListNew_Mini>.instance.m_Arrow_L[(int)Singleton<GUICitizenListNew_Mini>.instance.m_emShowType].gameObject.SetActive(false);
                Singleton<GUICitizenListNew_Mini>.instance.m_Arrow_R[(int)Singleton<GUICitizenListNew_Mini>.instance.m_emShowType].gameObject.SetActive(false);
            }
            else if (m_ScrollableArea.Value <= 0.0f)
            {
                Singleton<GUICitizenListNew_Mini>.instance.m_Arrow_L[(int)Singleton<GUICitizenListNew_Mini>.instance.m_emShowType].gameObject.SetActive(false);
            }
            else if (m_ScrollableArea.Value >= 1.0f)
            {
                Singleton<GUICitizenListNew_Mini>.instance.m_Arrow_R[(int)Singleton<GUICitizenListNew_Mini>.instance.m_emShowType].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Binds data entry itemId to a pooled content root. Because one root can be bound to
        /// different entries over time, every selection marker is switched off and the name color
        /// reset first. The highlight is then reapplied only when itemId is the selected index.
        /// </summary>
        protected override void CustomizeListObject(Transform contentRoot, int itemId)
        {
            base.CustomizeListObject(contentRoot, itemId);

            int index = m_SlotList.FindIndex(r => r.m_Base.transform.Equals(contentRoot));
            if (index < 0)
            {
                return;
            }

            m_SlotList[index].SetData(m_DisplayData[itemId]);
            m_SlotList[index].m_NameText.color = Mit2DUtility.ConvertRGBToColor(185, 207, 223);
            for (int i = 0; i < (int) ENUM_CitizenListNewShowType.Max; ++i)
            {
                m_SlotList[index].m_SelectContent[i].SetActive(false);
            }

            if (m_NowClickID != -1 && itemId == m_NowClickID)
            {
                SetSlotSelected(index);
            }
        }

        /// <summary>
        /// Empties the slot whose root is being released; a root that belongs to no slot is
        /// ignored.
        /// </summary>
        protected override void ClearListObject(Transform contentRoot)
        {
            base.ClearListObject(contentRoot);

            int index = m_SlotList.FindIndex(r => r.m_Base.transform.Equals(contentRoot));
            if (index < 0)
            {
                return;
            }
            m_SlotList[index].SetEmpty();
        }

        /// <summary>
        /// Removes the highlight from every slot, restoring the unselected name color and each
        /// slot's original status text colors.
        /// </summary>
        public void UnselectAll()
        {
            foreach (cUI_CitizenListNew_MiniSlot Slot in m_SlotList)
            {
                for (int i=0; i<(int) ENUM_CitizenListNewShowType.Max; ++i)
                {
                    Slot.m_SelectContent[i].SetActive(false);
                    Slot.m_NameText.color = Mit2DUtility.ConvertRGBToColor(185, 207, 223);
                    Slot.SetStatusTextOribinalColor();
                }
            }
        }

        /// <summary>
        /// Moves the highlight onto the slot that shows the selected citizen, matched by GUID. When
        /// that citizen is in no slot, the current highlight stays as it is. Out-of-range indices
        /// fall back to 0 as in InitCitizenGUID.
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

            S_CitizenData pCitizenData = m_DisplayData[m_NowClickID];
            if (pCitizenData == null)
            {
                return;
            }

            // Matching by GUID rather than by position finds the right slot wherever the pool has
            // placed that entry.
            int index = m_SlotList.FindIndex(r => r.m_GUID.Equals(pCitizenData.guid));
            if (index < 0 || index >= m_SlotList.Count)
            {
                return;
            }

            UnselectAll();
            SetSlotSelected(index);
        }

        /// <summary>
        /// Shows the marker for the current show type and switches the name and stat texts to the
        /// selected colors; UnselectAll reverses this.
        /// </summary>
        void SetSlotSelected(int index)
        {
            m_SlotList[index].m_SelectContent[(int)Singleton<GUICitizenListNew_Mini>.instance.m_emShowType].SetActive(true);
            m_SlotList[index].m_NameText.color = Mit2DUtility.ConvertRGBToColor(10, 32, 55);
            m_SlotList[index].m_HPText.color = Color.white;
            m_SlotList[index].m_AttackText.color = Color.white;
            m_SlotList[index].m_DefenseText.color = Color.white;
            m_SlotList[index].m_FoodText.color = Color.white;
            m_SlotList[index].m_EntertainmentText.color = Color.white;
        }

        /// <summary>
        /// Selects a citizen by GUID and scrolls to it. An unknown GUID only clears the GUID and
        /// pulses the Remove button, keeping the old index. The scroll target is the slot's offset
        /// along the scroll axis, moved 0.7 of a slot toward the start or end depending on which
        /// half it falls in, then divided by ContentLength. Example: on the X axis with slot width
        /// 100, spacing 10, index 3 and ContentLength 1000, 330 is below 500, so 330 - 70 = 260 and
        /// Value becomes 0.26.
        /// </summary>
        public void SetSelectSlotIDByGUID(int GUID)
        {
            int index = m_DisplayData.FindIndex(r => r.guid.Equals(GUID));
            if (index < 0)
            {
                m_NowClickCitizenGUID = -1;
                Singleton<GUICitizenListNew_Mini>.instance.ScalemRemoveButton();
                return;
            }

            UpdateListGraphics();
            RefreshAllListObject();
            m_NowClickID = index;
            
            // Slot size is read from the first pooled slot's BoxCollider, so at least one slot
            // must exist, and that size is used for every index.
            Vector3 objSize = m_SlotList[0].m_Base.GetComponent<BoxCollider>().size;
            float Value = 0f;
            float HalfVisibleLength = m_ScrollableArea.ContentLength * 0.5f;
            if (m_ScrollableArea.scrollAxes == tk2dUIScrollableArea.Axes.XAxis)
            {
                Value = (objSize.x + m_SpacingX) * index;
                if (Value < HalfVisibleLength)
                {
                    Value -= objSize.x * 0.7f;
                }
                else
                {
                    Value += objSize.x * 0.7f;
                }
            }
            else
            {
                Value = (objSize.y + m_SpacingY) * index;
                if (Value < HalfVisibleLength)
                {
                    Value -= objSize.y * 0.7f;
                }
                else
                {
                    Value += objSize.y * 0.7f;
                }
            }

            // A negative offset, as for index 0 (0 - 70 = -70), is clamped to the start of the
            // scroll range.
            if (Value < 0)
            {
                m_ScrollableArea.Value = 0f;
            }
            else
            {
                m_ScrollableArea.Value = Value / m_ScrollableArea.ContentLength;
            }

            RefreshSelectContent();
            S_CitizenData pCitizenData = m_DisplayData[m_NowClickID];
            if (pCitizenData == null)
            {
                return;
            }
            m_NowClickCitizenGUID = pCitizenData.guid;

            // The Info pulse ends in OnScaleComplete, which enables the button; the Remove button
            // is pulsed only while it is shown.
            Singleton<GUICitizenListNew_Mini>.instance.ScaleButton();

            if (Singleton<GUICitizenListNew_Mini>.instance.m_RemoveButton.gameObject.activeInHierarchy)
            {
                Singleton<GUICitizenListNew_Mini>.instance.ScalemRemoveButton();
            }
        }

        /// <summary>
        /// Maps the clicked item to a data index by adding its position among the cached content
        /// items to m_FirstCachedItem. With m_FirstCachedItem 5 and a click inside the third cached
        /// item, ChildIndex is 2 and the data index is 7. The selection is then highlighted, the
        /// buttons are pulsed, and the barrack and building menus are given the GUID when their
        /// singletons exist.
        /// </summary>
        void OnSlotButtonClick(tk2dUIItem uiItem)
        {
            int nItemIndex = 0;
            int ChildIndex = -1;
            foreach (Transform ContentItem in m_CachedContentItems)
            {
                if( uiItem.transform.IsChildOf(ContentItem) == true)
                {
                    ChildIndex = nItemIndex;
                    break;
                }
                ++nItemIndex;
            }

            m_NowClickID = m_FirstCachedItem + ChildIndex;
            if (m_NowClickID < 0 || m_NowClickID >= m_DisplayData.Count)
            {
                return;
            }

            S_CitizenData pCitizenData = m_DisplayData[m_NowClickID];
            if (pCitizenData == null)
            {
                return;
            }
            m_NowClickCitizenGUID = pCitizenData.guid;

            RefreshSelectContent();

            Singleton<GUICitizenListNew_Mini>.instance.ScaleButton();

            if (Singleton<GUICitizenListNew_Mini>.instance.m_RemoveButton.gameObject.activeInHierarchy)
            {
                Singleton<GUICitizenListNew_Mini>.instance.ScalemRemoveButton();
            }

            if (Singleton<GUIBarrack>.instance != null)
            {
                Singleton<GUIBarrack>.instance.SetSelectSlotIDByGUID(pCitizenData.guid);
            }

            if (Singleton<GUIBuilding>.instance != null)
            {
                Singleton<GUIBuilding>.instance.SetSelectFrameOnAssignJobOrGuardButton(pCitizenData.guid);
            }
        }

        /// <summary>
        /// Starts a drag-and-drop exchange from this list. The dragged entry's index is found the
        /// same way as for a click, but the selection is left unchanged. The GUID and index are
        /// packed into S_ExchangeData with CITIZENLIST_MINI as the source and passed to
        /// GUIExchangeInfo.
        /// </summary>
        void OnSlotButtonDrag(tk2dUIItem uiItem)
        {
            int nItemIndex = 0;
            int ChildIndex = -1;
            foreach (Transform ContentItem in m_CachedContentItems)
            {
                if (uiItem.transform.IsChildOf(ContentItem) == true)
                {
                    ChildIndex = nItemIndex;
                    break;
                }
                ++nItemIndex;
            }

            int nSelectId = m_FirstCachedItem + ChildIndex;
            if (nSelectId < 0 || nSelectId >= m_DisplayData.Count)
            {
                return;
            }

            S_CitizenData pCitizenData = m_DisplayData[nSelectId];
            if (pCitizenData == null)
            {
                return;
            }

            S_ExchangeData Data = new S_ExchangeData();
            Data.m_From_type = ENUM_EXCHANGE_TYPE.CITIZENLIST_MINI;
            Data.m_GUID = pCitizenData.guid;
            Data.m_SlotID = nSelectId;

            if (Singleton<GUIExchangeInfo>.instance != null)
            {
                Singleton<GUIExchangeInfo>.instance.Drag(Data);
            }
        }

        /// <summary>
        /// A drop is acted on only while an exchange is in progress, that is, while its source type
        /// is not NONE. GUIExchangeInfo.Drop then runs whether or not a UI item is under the
        /// pointer.
        /// </summary>
        void OnSlotButtonDrop(tk2dUIItem uiItem)
        {
            if (Singleton<GUIExchangeInfo>.instance.m_Info.m_From_type == ENUM_EXCHANGE_TYPE.NONE)
            {
                return;
            }

            if (uiItem == null)
            {
                Singleton<GUIExchangeInfo>.instance.Drop();
                return;
            }

            Singleton<GUIExchangeInfo>.instance.Drop();
        }
     
	};

    /// <summary>
    /// Orders citizens by the attribute in m_AttributeSort.sortType, comparing a short list of keys
    /// in turn until two differ. A larger key gives -1, so under the usual Comparison convention
    /// larger values come first, and reverseSort flips the sign. For HP, maxHP 500 against 400
    /// decides at once; with equal HP, VocSort decides, then normalLV.
    /// </summary>
    public class TopPriorityComparer : IComparer<S_CitizenData>
    {
        /// <summary>
        /// Reads role data, the citizen table and the singleton's sort state on every call, so all
        /// of them must be available while sorting.
        /// </summary>
        public int Compare(S_CitizenData x, S_CitizenData y)
        {
            int iResult = 0;
            List<double> iResultXList = new List<double>();
            List<double> iResultYList = new List<double>();
            // iResult > 0 // x is smaller
            // iResult < 0 // y is smaller
            // iResult = 0 // Equal

            if (x != null && x is S_CitizenData &&
                y != null && y is S_CitizenData)
            {
                // A citizen missing from the role's tempCitizenData compares as equal to anything.
                // So does one whose temp entry or final attributes are null.
                if (!Project2App.instance.roleSystem.GetRoleData().tempCitizenData.ContainsKey(x.guid) ||
                    !Project2App.instance.roleSystem.GetRoleData().tempCitizenData.ContainsKey(y.guid))
                {
                    return 0;
                }

                S_TempCitizenData iInfo_x = Project2App.instance.roleSystem.GetRoleData().tempCitizenData[x.guid];
                S_TempCitizenData iInfo_y = Project2App.instance.roleSystem.GetRoleData().tempCitizenData[y.guid];
                if (iInfo_x == null || iInfo_y == null)
                {
                    return 0;
                }

                S_CharAttr_Final iInfo_x_attr = iInfo_x.citizenAttr.final;
                S_CharAttr_Final iInfo_y_attr = iInfo_y.citizenAttr.final;
                if (iInfo_x_attr == null || iInfo_y_attr == null)
                {
                    return 0;
                }

                // Star level and VocSort come from the citizen template table, looked up by tmpID.
                S_Citizen_Tmp iTmpInfo_CX = GameDataDB.CitizenDB.GetData(x.tmpID);
                S_Citizen_Tmp iTmpInfo_CY = GameDataDB.CitizenDB.GetData(y.tmpID);

                switch (Singleton<GUICitizenListNew_Mini>.instance.m_AttributeSort.sortType)
                {
                    // Each case builds parallel key lists of the same length for x and y. A sort
                    // type with no case leaves both empty, so every pair compares equal.
                    case ENUM_CitizenListNewAttributeSortType.Type:
                        {
                            iResultXList.Add(iTmpInfo_CX.VocSort);
                            iResultXList.Add(x.normalLV);

                            iResultYList.Add(iTmpInfo_CY.VocSort);
                            iResultYList.Add(y.normalLV);
                        }
                        break;
                    case ENUM_CitizenListNewAttributeSortType.StarLv:
                        {
                            iResultXList.Add(iTmpInfo_CX.StarLV);
                            iResultXList.Add(x.normalLV);

                            iResultYList.Add(iTmpInfo_CY.StarLV);
                            iResultYList.Add(y.normalLV);
                        }
                        break;
                    case ENUM_CitizenListNewAttributeSortType.Level:
                        {
                            iResultXList.Add(x.normalLV);
                            iResultXList.Add(iTmpInfo_CX.StarLV);
                            iResultXList.Add(iTmpInfo_CX.VocSort);

                            iResultYList.Add(y.normalLV);
                            iResultYList.Add(iTmpInfo_CY.StarLV);
                            iResultYList.Add(iTmpInfo_CY.VocSort);
                        }
                        break;
                    case ENUM_CitizenListNewAttributeSortType.HP:
                        {
                            iResultXList.Add(iInfo_x_attr.maxHP);
                            iResultXList.Add(iTmpInfo_CX.VocSort);
                            iResultXList.Add(x.normalLV);

                            iResultYList.Add(iInfo_y_attr.maxHP);
                            iResultYList.Add(iTmpInfo_CY.VocSort);
                            iResultYList.Add(y.normalLV);
                        }
                        break;
                    case ENUM_CitizenListNewAttributeSortType.Attack:
                        {
                            // Attack is ranked by the DPS that GUICitizenListNew_Full computes,
                            // not by a stored attribute.
                            iResultXList.Add(GUICitizenListNew_Full.GetCitizenAttackDPS(x.guid));
                            iResultXList.Add(iTmpInfo_CX.VocSort);
                            iResultXList.Add(x.normalLV);

                            iResultYList.Add(GUICitizenListNew_Full.GetCitizenAttackDPS(y.guid));
                            iResultYList.Add(iTmpInfo_CY.VocSort);
                            iResultYList.Add(y.normalLV);
                        }
                        break;
                    case ENUM_CitizenListNewAttributeSortType.Defense:
                        {
                            iResultXList.Add(iInfo_x_attr.defense);
                            iResultXList.Add(iTmpInfo_CX.VocSort);
                            iResultXList.Add(x.normalLV);

                            iResultYList.Add(iInfo_y_attr.defense);
                            iResultYList.Add(iTmpInfo_CY.VocSort);
                            iResultYList.Add(y.normalLV);
                        }
                        break;
                    case ENUM_CitizenListNewAttributeSortType.Gold:
                        {
                            iResultXList.Add(iInfo_x_attr.gold);
                            iResultXList.Add(iTmpInfo_CX.VocSort);

                            iResultYList.Add(iInfo_y_attr.gold);
                            iResultYList.Add(iTmpInfo_CY.VocSort);
                        }
                        break;
                    case ENUM_CitizenListNewAttributeSortType.Soul:
                        {
                            iResultXList.Add(iInfo_x_attr.sp);
                            iResultXList.Add(iTmpInfo_CX.VocSort);

                            iResultYList.Add(iInfo_y_attr.sp);
                            iResultYList.Add(iTmpInfo_CY.VocSort);
                        }
                        break;
                }
            }

            // Lexicographic comparison: the first unequal key decides and the later keys are
            // skipped. Example for Level: levels 10 and 10 tie, then star levels 3 and 2 make x
            // larger, so iResult is -1.
            for (int i = 0; i < iResultXList.Count; ++i)
            {
                double resultX = iResultXList[i];
                double resultY = iResultYList[i];

                if (resultX == resultY)
                {
                    continue;
                }
                else
                {
                    if (resultX > resultY)
                    {
                        iResult = -1;
                    }
                    else if (resultX < resultY)
                    {
                        iResult = 1;
                    }
                    break;
                }
            }

            // The reversal happens after the keys are compared, so ties stay 0 in both directions.
            if (Singleton<GUICitizenListNew_Mini>.instance.m_AttributeSort.reverseSort)
            {
                iResult *= -1;
            }

            return iResult;
        }
    }

	// Use this for initialization
	protected virtual void Awake()
	{
	    // Awake builds the layout data and the slot pool before Start hooks any button events.
	    InitPos();

		m_tk2dCamera = Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<tk2dCamera>();
		m_NativeResolution = m_tk2dCamera.NativeResolution;

        for (int i = 0; i < (int)ENUM_CitizenListNewShowType.Max; ++i )
        {
            // Panel size per type is the title size plus that type's background size, e.g. heights
            // 40 + 260 = 300.
            m_MiniSize[i] = m_TitleSprite.dimensions + m_CitizenListMiniBGSprite[i].dimensions;

            m_MiniStartLocalPosForMiddleCenterAnchor[i].x = 0f;
            // Under the middle-center anchor, y = -(native height / 2) is the bottom edge of the
            // native screen area; a native height of 640 gives y = -320. The panel's z is kept.
            m_MiniStartLocalPosForMiddleCenterAnchor[i].y = -(m_NativeResolution.y / 2);
            m_MiniStartLocalPosForMiddleCenterAnchor[i].z = gameObject.transform.localPosition.z;

            m_MiniStartLocalPosForLowerCenterAnchor[i].x = 0f;
            m_MiniStartLocalPosForLowerCenterAnchor[i].y = 0f;
            m_MiniStartLocalPosForLowerCenterAnchor[i].z = gameObject.transform.localPosition.z;
        }

        // The panel starts parked at its middle-center position for the current type, with the
        // Battle scrollbar until RefreshUIForType chooses one per type.
        this.gameObject.transform.localPosition = m_MiniStartLocalPosForMiddleCenterAnchor[(int)m_emShowType];
        m_ScrollableAreaCitizenList.scrollBar = m_ScrollbarContent[(int)ENUM_CitizenListNewShowType.Battle];

        // Slots are created here, before any refresh can index m_SlotList.
        m_CitizenListDynamicListController.CreateListGraphics();
        // The input mask is moved under the middle-center anchor and centered, so once Start sizes
        // it, it spans the screen. It stays hidden until Open.
        m_InputMaskCollider.transform.parent = GUIHUD.instance.m_MiddleCenterAnchor.transform;
        m_InputMaskCollider.transform.localPosition = new Vector3(0f, 0f, m_InputMaskCollider.transform.localPosition.z);
        m_InputMaskCollider.SetActive(false);

        // The sort key defaults to Type, and the master list is gathered once here; later
        // refreshes only reorder it.
        InitAttributeSort();
        CollectCitizen();
	}

    /// <summary>
    /// Hooks the button and sort-group handlers after Awake has built the list.
    /// </summary>
    void Start()
    {
        //System
        m_CloseButton.OnClickUIItem += this.OnCloseButtonClick;
        m_MoreSortButton.OnClickUIItem += this.OnMoreSortButtonClick;
        m_InfoButton.OnClickUIItem += this.OnInfoButtonClick;
        m_RemoveButton.OnClickUIItem += this.OnRemoveButtonClick;

        //Sort
        m_ToggleButtonGroupSort.OnChange += this.OnSortToggleButtonGroupChange;


        // The mask's collider and sprite are stretched to the full UI screen width and height, so
        // the mask spans the whole screen while active.
        BoxCollider collider = m_InputMaskCollider.GetComponent<BoxCollider>();
        collider.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1f);

        tk2dSlicedSprite iTK2DSlicedSprite = m_InputMaskCollider.GetComponent<tk2dSlicedSprite>();
        iTK2DSlicedSprite.dimensions = new Vector2(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI());

        // The extra sort menu starts hidden; the More Sort button toggles it.
        m_AttributeSortContent.SetActive(false);
    }

    /// <summary>
    /// Closes the extra sort menu when a left click or touch-down lands outside both the menu and
    /// the More Sort button. Presses on the button are left to its own toggle handler, so the
    /// button alone decides what happens to the menu.
    /// </summary>
    void Update()
    {
        if (m_AttributeSortContent.activeInHierarchy && Input.GetKeyDown(KeyCode.Mouse0) == true)
        {
            // The click becomes a ray from the GUI camera and is tested against each collider
            // directly, without a scene-wide raycast.
            Ray InputRaycast = Project2App.instance.mit2DSystem.GetGUICamera().camera.ScreenPointToRay(Input.mousePosition);
            RaycastHit Hit;

            bool iCloseMenu = true;
            if (m_AttributeSortContent.GetComponent<BoxCollider>().Raycast(InputRaycast, out Hit, Mathf.Infinity) == true)
            {
                iCloseMenu = false;
            }

            if (m_MoreSortButton.GetComponent<BoxCollider>().Raycast(InputRaycast, out Hit, Mathf.Infinity) == true)
            {
                iCloseMenu = false;
            }

            if (iCloseMenu == true)
            {
                m_AttributeSortContent.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Scroll events reach the controller only while the panel is enabled. OnDisable removes the
    /// same handler, so re-enabling the panel does not add a second one.
    /// </summary>
    void OnEnable()
    {
        m_CitizenListDynamicListController.m_ScrollableArea.OnScroll += m_CitizenListDynamicListController.OnScroll;
    }

    void OnDisable()
    {
        m_CitizenListDynamicListController.m_ScrollableArea.OnScroll -= m_CitizenListDynamicListController.OnScroll;
    }

    /// <summary>
    /// The show type must be set before opening, because Open and its refresh steps index per-type
    /// arrays with it. bSmooth selects OpenEX instead of Open.
    /// </summary>
    public void CustomOpen(bool bSmooth, ENUM_CitizenListNewShowType emType)
    {
        m_emShowType = emType;
        if (bSmooth == true)
        {
            OpenEX();
        }
        else
        {
            Open();
        }
    }

    /// <summary>
    /// Open runs in this order: the mask is shown and the menu registered for input locking, then
    /// comes the auto-sort for the operated building, the per-type layout, a full list refresh,
    /// registration with GUIRoot and base.Open. Without a building unit template the Info button is
    /// disabled. For a bunker it follows the user-guide check, and for other unit types it is left
    /// as it was.
    /// </summary>
    public override void Open()
    {
        m_InputMaskCollider.SetActive(true);
        
        
        // Close removes the same entry from the map manager's lock list.
        Project2App.instance.mapManager.AddLockInputMenuList(this.gameObject);

        OpenUIAutoSortType();

        RefreshUIForType();
        RefreshCitizenListAll();

        Singleton<GUIRoot>.instance.AddOpenUI(this);

        base.Open();

        if (Singleton<GUIBuilding>.instance.m_UnitTemplete != null)
        {
            if (Singleton<GUIBuilding>.instance.m_UnitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Bunker)
            {
                // For a bunker whose user-guide check with GUID 16 has not passed, Info stays
                // disabled; SetInfoButtonEnable applies the same rule.
                if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(16))
                {
                    SetInfoButtonEnable(false);
                }
                else
                {
                    SetInfoButtonEnable(true);
                }
            }
        }
        else
        {
            SetInfoButtonEnable(false);
        }
    }

    /// <summary>
    /// Close undoes Open and whatever the exit animation changed. It forgets the operated building
    /// and re-enables the close button that CloseEX disabled. It resets the position to the
    /// middle-center start and the scale to 1, undoing the mercenary layout's 0.9. It then removes
    /// the mask, the input lock and the GUIRoot entry, clears the host menus' selections and
    /// unloads character textures.
    /// </summary>
    public override void Close()
    {
        base.Close();

        m_OperateBuildingGUID = -1;

        m_AttributeSortContent.SetActive(false);
        
        m_CloseButton.enabled = true;
        this.gameObject.transform.localPosition = m_MiniStartLocalPosForMiddleCenterAnchor[(int)m_emShowType];
        this.transform.localScale = new Vector3(1f, 1f, 1f);
        m_InputMaskCollider.SetActive(false);

        Project2App.instance.mapManager.RemoveLockInputMenuList(this.gameObject);
     
        Singleton<GUIRoot>.instance.RemoveOpenUI(this);
        if (Singleton<GUIBuilding>.instance.gameObject.activeInHierarchy)
        {
            Singleton<GUIBuilding>.instance.CloseSelectFrameOnAssignJobOrGuardButton();
        }
		if (Singleton<GUIGuildMenu>.instance.gameObject.activeInHierarchy)
		{
			Singleton<GUIGuildMenu>.instance.m_GuildMercenary.SetMyMercenaryUnselected();
		}
        Project2App.instance.m_TextureManager.UnLoadTexture(BrabeRix.ENUM_TextureType.ENUM_TextureType_Character);
    }

    /// <summary>
    /// The exit path depends on the active host menu, checked in the order barrack, building,
    /// guild. Those three animate the panel away and finish in Close through a tween callback. With
    /// no host menu open, the close button is disabled and the base CloseEX runs.
    /// </summary>
    public override void CloseEX()
    {
        if (Singleton<GUIBarrack>.instance.gameObject.activeInHierarchy)
        {
            RefreshPosForBarrackNew(false);
        }
        else if (Singleton<GUIBuilding>.instance.gameObject.activeInHierarchy)
        {
            RefreshPosForBuildingMenu(false);
        }
        else if (Singleton<GUIGuildMenu>.instance.gameObject.activeInHierarchy)
        {
            RefreshPosForMercenaryMenu(false);
        }
        else
        {
            m_CloseButton.enabled = false;
            base.CloseEX();
        }
    }

    /// <summary>
    /// Clears the selection highlight and disables both action buttons; m_NowClickID and the
    /// selected GUID keep their values.
    /// </summary>
    public void SetNonSelected()
    {
        SetInfoButtonEnable(false);
        SetRemoveButtonEnable(false);
        m_CitizenListDynamicListController.UnselectAll();
    }

    /// <summary>
    /// The normal icon and the disable sprite are always set to opposite states, matching the
    /// button's enabled flag.
    /// </summary>
    void SetRemoveButtonEnable(bool enable)
    {
        this.m_RemoveButton.enabled = enable;
        this.m_RemoveIcon.gameObject.SetActive(enable);
        this.m_RemoveButtonDisableSprite.gameObject.SetActive(!enable);
    }

    /// <summary>
    /// Enabling is refused for a bunker building whose user-guide check with GUID 16 has not
    /// passed; disabling is always applied.
    /// </summary>
    void SetInfoButtonEnable(bool enable)
    {
        if (Singleton<GUIBuilding>.instance.m_UnitTemplete != null)
        {
            if (Singleton<GUIBuilding>.instance.m_UnitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Bunker)
            {
                if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(16))
                {
                    if (enable)
                    {
                        return;
                    }
                }
            }
        }

        this.m_InfoButton.enabled = enable;
        this.m_InfoIcon.gameObject.SetActive(enable);
        this.m_InfoButtonDisableSprite.gameObject.SetActive(!enable);
    }

    /// <summary>
    /// Open reads this value through OpenUIAutoSortType. After Close it is -1; with no matching
    /// building there, the sort key is left unchanged.
    /// </summary>
    public void SetBuildingGUID(int GUID)
    {
        m_OperateBuildingGUID = GUID;
    }

    /// <summary>
    /// Fills the master list from role data only while it is empty, so repeated calls add no
    /// duplicates; later changes come through UpdateRoleCitizenData.
    /// </summary>
    public void CollectCitizen()
    {
        if (m_CollectCitizenData.Count > 0)
        {
            return;
        }

        foreach (KeyValuePair<int, S_CitizenData> CitizenPair  in Project2App.instance.roleSystem.GetRoleData().citizenData)
        {
            m_CollectCitizenData.Add(CitizenPair.Value);
        }
    }

    /// <summary>
    /// Applies a citizen change to the master list, for the current role only. A tmpID of -1
    /// removes the entry with that GUID; otherwise the entry is replaced, or appended if new. For
    /// example, an update for GUID 42 with tmpID 7 overwrites the existing GUID 42 entry. The shown
    /// list changes only at the next RefreshCitizenListAll, since the display holds a separate
    /// copy.
    /// </summary>
    public void UpdateRoleCitizenData(int roleDBID, S_CitizenData citizenData)
    {
        if (Project2App.instance.roleSystem.GetRoleData().roleDBID == roleDBID)
        {
            int i;
            if (citizenData.tmpID == -1)
            {
                i = m_CollectCitizenData.FindIndex(r => r.guid.Equals(citizenData.guid));
                if (i >= 0)
                {
                    m_CollectCitizenData.RemoveAt(i);
                }
            }
            else
            {
                i = m_CollectCitizenData.FindIndex(r => r.guid.Equals(citizenData.guid));
                if (i >= 0)
                {
                    m_CollectCitizenData[i] = citizenData;
                }
                else
                {
                    m_CollectCitizenData.Add(citizenData);
                }
            }
        }
    }

    /// <summary>
    /// Moves the barrack team rows between their full layout and a compact stack, using 0.15 s
    /// linear iTween moves, so the list panel fits beneath them. Closing restores each team's
    /// original position and scale, slides the panel to its middle-center start and calls Close
    /// when done. Opening reparents the panel, shrinks the teams to the small reference object's
    /// scale and slides the panel up beneath them.
    /// </summary>
    public void RefreshPosForBarrackNew(bool bOpen)
    {
        GameObject iSmallContentRefObj = Singleton<GUIBarrack>.instance.m_TeamContentRefObj;
        float originalY = 0.0f;
        float iCurY = 0.0f;

        float DefaultFixDeltaY = -3.0f;
        float iGroupDeltaY = 78.0f;

        int nGroupIndex = 0;

        if (bOpen == false)
        {
            nGroupIndex = 0;
            for (; nGroupIndex < Singleton<GUIBarrack>.instance.m_TeamList.Count; ++nGroupIndex)
            {
                GUIBarrack.S_BarrackTeam iGroup = Singleton<GUIBarrack>.instance.m_TeamList[nGroupIndex];

                if (nGroupIndex == 0)
                {
                    originalY = iGroup.m_OriLocalPos.y;

                }
                // Each team label is offset from the reference object by (its original y minus the
                // previous team's original y) times its index; team 0 gets no offset.
                iCurY = (iGroup.m_OriLocalPos.y - originalY) * nGroupIndex;

                iTween.MoveTo(iGroup.m_TeamContent.gameObject, iTween.Hash(
                    "y", iSmallContentRefObj.transform.localPosition.y + iCurY,
                    "islocal", true,
                    "time", 0.15f,
                    "easetype", iTween.EaseType.linear));

                originalY = iGroup.m_OriLocalPos.y;

                //Assign 
                iTween.ScaleTo(iGroup.m_Team, iTween.Hash(
                    "x", 1.0d,
                    "y", 1.0d,
                    "time", 0.15f,
                    "easetype", iTween.EaseType.linear));

                // Every team and the mercenary frame fire OnBarrackNewMovingComplete when their
                // move ends, so that handler runs several times per transition.
                iTween.MoveTo(iGroup.m_Team, iTween.Hash(
                    "x", 0,
                    "y", iGroup.m_OriLocalPos.y,
                    "islocal", true,
                    "time", 0.15f,
                    "easetype", iTween.EaseType.linear,
                    "oncomplete", "OnBarrackNewMovingComplete",
                    "oncompletetarget", this.gameObject));
            }

            //Mercenary
            Vector3 mercenaryOrialLocalPos = Singleton<GUIBarrack>.instance.m_MercenaryTeamData.m_OriLocalPos;
            // After the loop, nGroupIndex equals the team count, so the mercenary label follows
            // the same rule as one more row.
            iCurY = (mercenaryOrialLocalPos.y - originalY) * nGroupIndex;

            iTween.MoveTo(Singleton<GUIBarrack>.instance.m_MercenaryTextContent.gameObject, iTween.Hash(
                "y", iSmallContentRefObj.transform.localPosition.y + iCurY,
                "islocal", true,
                "time", 0.15f,
                "easetype", iTween.EaseType.linear));

            originalY = mercenaryOrialLocalPos.y;

            iTween.ScaleTo(Singleton<GUIBarrack>.instance.m_MercenaryFrame.gameObject, iTween.Hash(
                    "x", 1.0d,
                    "y", 1.0d,
                    "time", 0.15f,
                    "easetype", iTween.EaseType.linear));
            
            iTween.MoveTo(Singleton<GUIBarrack>.instance.m_MercenaryFrame.gameObject, iTween.Hash(
                    "x", 0,
                    "y", mercenaryOrialLocalPos.y,
                    "islocal", true,
                    "time", 0.15f,
                    "easetype", iTween.EaseType.linear,
                    "oncomplete", "OnBarrackNewMovingComplete",
                    "oncompletetarget", this.gameObject));

            // The panel's own tween triggers Close, so cleanup waits for the 0.15 s slide.
            iTween.MoveTo(this.gameObject, iTween.Hash(
                    "y", m_MiniStartLocalPosForMiddleCenterAnchor[(int)m_emShowType].y,
                    "islocal", true,
                    "time", 0.15f,
                    "easetype", iTween.EaseType.linear,
                        "oncomplete", "Close",
                        "oncompletetarget", this.gameObject));
        }
        else
        {
            // Assigning transform.parent keeps the world position, so the panel slides from where
            // it was within the new anchor's space.
            this.gameObject.transform.parent = GUIHUD.instance.m_MiddleCenterAnchor.transform;

            GameObject iOriRefObj = Singleton<GUIBarrack>.instance.m_SmallTeamRefObj;
            Vector3 iOriLocalPos = iOriRefObj.transform.localPosition;
            Vector3 iOriLocalScale = iOriRefObj.transform.localScale;

            // Row height is the reference sprite's height times its scale; the teams are stacked
            // at that pitch downward from the reference position.
            Vector2 iObjDimensions = iOriRefObj.GetComponent<tk2dSlicedSprite>().dimensions;
            iObjDimensions.x *= iOriLocalScale.x;
            iObjDimensions.y *= iOriLocalScale.y;

            Vector3 iObjStartPos;
            iObjStartPos = new Vector3();
            iObjStartPos.x = 0.0f;
            // The stack bottom reserves one row per team plus the mercenary row, each with a
            // 3-unit gap. Example: reference y 200, scaled height 50, 3 teams gives 200 + 25 - 4 ×
            // 53 = 13, and the panel target below becomes 13 - 25 + 77 = 65.
            iObjStartPos.y = iOriLocalPos.y + (iObjDimensions.y / 2.0f) - ((Singleton<GUIBarrack>.instance.m_TeamList.Count + 1) * (iObjDimensions.y + 3.0f));
            iObjStartPos.z = iOriLocalPos.z;

            float iCitizenListMiniContentDeltaY = 77.0f;

            Vector3 iSelfStartPos;
            iSelfStartPos = new Vector3();
            iSelfStartPos.x = 0.0f;
            iSelfStartPos.y = iObjStartPos.y - (iObjDimensions.y / 2.0f) + iCitizenListMiniContentDeltaY;
            iSelfStartPos.z = this.gameObject.transform.localPosition.z;

            nGroupIndex = 0;
            for (; nGroupIndex < Singleton<GUIBarrack>.instance.m_TeamList.Count; ++nGroupIndex)
            {
                GUIBarrack.S_BarrackTeam iGroup = Singleton<GUIBarrack>.instance.m_TeamList[nGroupIndex];

                // Team n sits n row heights below the reference: with height 50 and reference y
                // 200, the teams land at 200, 150 and 100.
                float OriY = iOriLocalPos.y - (nGroupIndex * iObjDimensions.y);

                if (nGroupIndex == 0)
                {
                    originalY = OriY;
                }

                // Each label's offset is -3 plus (this y minus the previous y) times the index:
                // -3, then -3 - 50 = -53, then -3 - 100 = -103 for the example above.
                iCurY = DefaultFixDeltaY + ((OriY - originalY) * nGroupIndex);

                iTween.MoveTo(iGroup.m_TeamContent.gameObject, iTween.Hash(
                       "x", iSmallContentRefObj.transform.localPosition.x,
                       "y", iSmallContentRefObj.transform.localPosition.y + iCurY,
                       "islocal", true,
                       "time", 0.15f,
                       "easetype", iTween.EaseType.linear));

                originalY = OriY;

                //Assign 
                iTween.ScaleTo(iGroup.m_Team, iTween.Hash(
                    "x", iOriLocalScale.x,
                    "y", iOriLocalScale.y,
                    "time", 0.15f,
                    "easetype", iTween.EaseType.linear));

                iTween.MoveTo(iGroup.m_Team, iTween.Hash(
                       "x", iOriRefObj.transform.localPosition.x,
                       "y", OriY,
                       "islocal", true,
                       "time", 0.15f,
                       "easetype", iTween.EaseType.linear,
                       "oncomplete", "OnBarrackNewMovingComplete",
                       "oncompletetarget", this.gameObject));
            }

            //Mercenary
            float mercenaryOribinalY = iOriLocalPos.y - (nGroupIndex * iObjDimensions.y);

            // The mercenary row follows at the same pitch: with 3 teams it sits at 200 - 150 = 50,
            // and its label offset is -3 + (50 - 100) × 3 = -153.
            iCurY = DefaultFixDeltaY + ((mercenaryOribinalY - originalY) * nGroupIndex);

            iTween.MoveTo(Singleton<GUIBarrack>.instance.m_MercenaryTextContent.gameObject, iTween.Hash(
                    "x", iSmallContentRefObj.transform.localPosition.x,
                    "y", iSmallContentRefObj.transform.localPosition.y + iCurY,
                    "islocal", true,
                    "time", 0.15f,
                    "easetype", iTween.EaseType.linear));

            iTween.ScaleTo(Singleton<GUIBarrack>.instance.m_MercenaryFrame.gameObject, iTween.Hash(
                       "x", iOriLocalScale.x,
                       "y", iOriLocalScale.y,
                       "time", 0.15f,
                       "easetype", iTween.EaseType.linear));

            iTween.MoveTo(Singleton<GUIBarrack>.instance.m_MercenaryFrame.gameObject, iTween.Hash(
                    "x", iOriRefObj.transform.localPosition.x,
                    "y", mercenaryOribinalY,
                    "islocal", true,
                    "time", 0.15f,
                    "easetype", iTween.EaseType.linear,
                    "oncomplete", "OnBarrackNewMovingComplete",
                    "oncompletetarget", this.gameObject));

            // The opening slide has no completion callback; the panel stays at the computed y.
            iTween.MoveTo(this.gameObject, iTween.Hash(
                "y", iSelfStartPos.y,
                "islocal", true,
                "time", 0.15f,
                "easetype", iTween.EaseType.linear));
        }
    }

    /// <summary>
    /// Runs at the end of each team and mercenary tween and reactivates every team's content
    /// object.
    /// </summary>
    void OnBarrackNewMovingComplete()
    {
        float iCurY = 0.0f;

        float iDeltaY = 8.0f; //Fixed Y

        iCurY += iDeltaY;

        for (int j = 0; j < Singleton<GUIBarrack>.instance.m_TeamList.Count; ++j)
        {
            GUIBarrack.S_BarrackTeam iGroup = Singleton<GUIBarrack>.instance.m_TeamList[j];
            iGroup.m_TeamContent.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Either docks the panel above the building description panel, or slides it back down to the
    /// lower-center start and then calls Close.
    /// </summary>
    public void RefreshPosForBuildingMenu(bool bOpen)
    {
        if (bOpen == false)
        {
            iTween.MoveTo(this.gameObject, iTween.Hash(
                    "y", m_MiniStartLocalPosForLowerCenterAnchor[(int)m_emShowType].y,
                    "islocal", true,
                    "time", 0.15f,
                    "easetype", iTween.EaseType.linear,
                    "oncomplete", "Close",
                    "oncompletetarget", this.gameObject));
        }
        else
        {
            // Reparenting keeps the world position, so the y values below are in the lower-center
            // anchor's space.
            this.gameObject.transform.parent = GUIHUD.instance.m_LowerCenterAnchor.transform;

            Vector3 iOriSize = Singleton<GUIBuilding>.instance.m_BuildingDescPanel.GetComponent<tk2dSprite>().GetUntrimmedBounds().size;

            Vector3 iBuildingPos;
            iBuildingPos = new Vector3();
            iBuildingPos.x = 0.0f;
            iBuildingPos.y = Singleton<GUIBuilding>.instance.gameObject.transform.localPosition.y + Singleton<GUIBuilding>.instance.m_BuildingDescPanel.transform.localPosition.y;
            iBuildingPos.z = Singleton<GUIBuilding>.instance.gameObject.transform.localPosition.z;

            float iFixDeltaY = 10;
            Vector3 iToPos;
            iToPos = new Vector3();
            iToPos.x = 0.0f;
            // The target y adds building y, the description panel's local y, half that panel's
            // height, this type's panel height and 10. Example: 100 + 50 = 150, half of a 120-high
            // panel makes 210, a 300-high list makes 510, and the target is 520.
            iToPos.y = iBuildingPos.y + (iOriSize.y / 2.0f) + m_MiniSize[(int)m_emShowType].y + iFixDeltaY;
            iToPos.z = this.gameObject.transform.localPosition.z;

            iTween.MoveTo(this.gameObject, iTween.Hash(
                "y", iToPos.y,
                "islocal", true,
                "time", 0.15f,
                "easetype", iTween.EaseType.linear,
                "oncomplete", "OnMovingComplete",
                "oncompletetarget", this.gameObject));
        }
    }

    void OnMovingComplete()
    {
    }

    /// <summary>
    /// Guild mercenary layout, animated with DOTween. Opening reparents the panel under the
    /// middle-center anchor, hides the input mask, scales it to 0.9 and slides it to the guild
    /// menu's reference y. Closing slides it to the lower-center start and calls Close, which
    /// restores scale 1.
    /// </summary>
    public void RefreshPosForMercenaryMenu(bool open)
    {
        if (open)
        {
            // prepare
            this.gameObject.transform.parent = GUIHUD.instance.m_MiddleCenterAnchor.transform;
            m_InputMaskCollider.gameObject.SetActive(false);
            this.transform.localScale = new Vector3(0.9f, 0.9f, 1);

            //move to command list
            float scrollPos = Singleton<GUIGuildMenu>.instance.m_CitizenListPosRef.transform.localPosition.y;
            this.transform.DOLocalMoveY(scrollPos, 0.15f).SetEase(Ease.Linear);
        }
        else
        {
            //back to cmd
            this.transform.DOLocalMoveY(m_MiniStartLocalPosForLowerCenterAnchor[(int)m_emShowType].y, 0.15f).SetEase(Ease.Linear).OnComplete(() => Close());
        }
    }

    /// <summary>
    /// Full rebuild of the shown list. The master list is sorted in place and copied into
    /// m_TempCitizenData; in Battle and Mercenary modes the stuff filter is applied to the copy.
    /// The copy goes to the controller, which redraws. InitCitizenGUID then keeps the selected
    /// index if it is still in range, or falls back to 0. The count label shows current citizens
    /// over capacity, e.g. "12 / 20".
    /// </summary>
    public void RefreshCitizenListAll()
    {
        // The master list itself is reordered, so each sort starts from the previous order.
        Mit2DUtility.InsertionSort(m_CollectCitizenData, new TopPriorityComparer().Compare);

        m_TempCitizenData.Clear();

        foreach (S_CitizenData Citizen in m_CollectCitizenData)
        {
            m_TempCitizenData.Add(Citizen);
        }

        if (m_emShowType == ENUM_CitizenListNewShowType.Battle ||
            m_emShowType == ENUM_CitizenListNewShowType.Mercenary)
        {
            // Only the copy is passed to the filter; the master list is not handed to it.
            GUICitizenListNew_Full.GetCitizenDataByStuffFilter(m_TempCitizenData);
        }

        m_CitizenListDynamicListController.m_DisplayData = m_TempCitizenData;
        m_CitizenListDynamicListController.UpdateListGraphics();
        m_CitizenListDynamicListController.RefreshAllListObject();
        // This runs after m_DisplayData is replaced, so the selected GUID is read from the newly
        // sorted order.
        m_CitizenListDynamicListController.InitCitizenGUID();

        int iCurrCitizenValueNow = Project2App.instance.roleSystem.GetRoleData().GetCitizenCount();
        int iMaxCitizenValueNow = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen);
        m_MaxCitizenText.text = string.Format("{0} / {1}", iCurrCitizenValueNow, iMaxCitizenValueNow);
        m_MaxCitizenText.GetComponent<MitShadowText>().UpdateFont();
    }

    /// <summary>
    /// Hides the icon of whatever key was active, selects Type as the key and marks it in both the
    /// icons and the toggle group.
    /// </summary>
    void InitAttributeSort()
    {
        m_SortBtnIcons[(int)m_AttributeSort.sortType].gameObject.SetActive(false);
        m_AttributeSort.sortType = ENUM_CitizenListNewAttributeSortType.Type;
        m_SortBtnIcons[(int)m_AttributeSort.sortType].gameObject.SetActive(true);
        m_ToggleButtonGroupSort.SelectedIndex = (int)m_AttributeSort.sortType;
    }

    /// <summary>
    /// Pulses the Info button to 1.1 × 1.2 over 0.1 s; OnScaleComplete scales it back and enables
    /// it.
    /// </summary>
    public void ScaleButton()
    {
        iTween.ScaleTo(this.m_InfoButton.gameObject, iTween.Hash(
                        "x", 1.1f,
                        "y", 1.2f,
                        "time", 0.1f,
                        "easetype", iTween.EaseType.linear,
                        "oncomplete", "OnScaleComplete",
                        "oncompletetarget", this.gameObject));
    }

    /// <summary>
    /// Enabling goes through SetInfoButtonEnable, so the bunker user-guide rule can still keep the
    /// button disabled.
    /// </summary>
    public void OnScaleComplete()
    {
        iTween.ScaleTo(this.m_InfoButton.gameObject, iTween.Hash(
                       "x", 1.0f,
                       "y", 1.0f,
                       "time", 0.1f,
                       "easetype", iTween.EaseType.linear));

        Singleton<GUICitizenListNew_Mini>.instance.SetInfoButtonEnable(true);
    }

    /// <summary>
    /// The same pulse for the Remove button; OnScaleRemoveButtonComplete scales it back, enables it
    /// and picks its icon.
    /// </summary>
    public void ScalemRemoveButton()
    {
        iTween.ScaleTo(this.m_RemoveButton.gameObject, iTween.Hash(
                        "x", 1.1f,
                        "y", 1.2f,
                        "time", 0.1f,
                        "easetype", iTween.EaseType.linear,
                        "oncomplete", "OnScaleRemoveButtonComplete",
                        "oncompletetarget", this.gameObject));
    }

    /// <summary>
    /// The icon reflects what a press would do. A selected citizen already placed in the barrack
    /// (position 0 or more) gets the resign icon, and any other citizen gets the assign icon,
    /// matching OnRemoveButtonClick.
    /// </summary>
    public void OnScaleRemoveButtonComplete()
    {
        SetRemoveButtonEnable(true);

        iTween.ScaleTo(this.m_RemoveButton.gameObject, iTween.Hash(
                       "x", 1.0f,
                       "y", 1.0f,
                       "time", 0.1f,
                       "easetype", iTween.EaseType.linear));

        int ClickedCitizenPosInBarrack = Project2App.instance.roleSystem.GetRoleData().GetPosInBarrack(m_CitizenListDynamicListController.m_NowClickCitizenGUID);
        if (ClickedCitizenPosInBarrack >= 0)
        {
            this.m_RemoveIcon.SetSprite("Icon_Resign");
        }
        else
        {
            this.m_RemoveIcon.SetSprite("Icon_Assign");
        }
    }

    /// <summary>
    /// Switches the layout for m_emShowType: the Manage icon set and scrollbar for Manage, and the
    /// Battle ones for both Battle and Mercenary. The Remove button starts hidden and is shown only
    /// in those two modes while the barrack menu is open.
    /// </summary>
    void RefreshUIForType()
    {
        m_RemoveButton.gameObject.SetActive(false);

        switch (m_emShowType)
        {
            case ENUM_CitizenListNewShowType.Manage:
                m_AttributeIconContent[(int)ENUM_CitizenListNewShowType.Manage].SetActive(true);
                m_AttributeIconContent[(int)ENUM_CitizenListNewShowType.Battle].SetActive(false);
                m_ScrollableAreaCitizenList.scrollBar = m_ScrollbarContent[(int)ENUM_CitizenListNewShowType.Manage];
                break;
            case ENUM_CitizenListNewShowType.Battle:
            case ENUM_CitizenListNewShowType.Mercenary:
                m_AttributeIconContent[(int)ENUM_CitizenListNewShowType.Manage].SetActive(false);
                m_AttributeIconContent[(int)ENUM_CitizenListNewShowType.Battle].SetActive(true);
                m_ScrollableAreaCitizenList.scrollBar = m_ScrollbarContent[(int)ENUM_CitizenListNewShowType.Battle];

                if (Singleton<GUIBarrack>.instance.gameObject.activeInHierarchy == true)
                {
                    m_RemoveButton.gameObject.SetActive(true);
                }
                break;
            default:
                break;
        }


        // The scroll area's collider is centered on this type's background sprite and given its
        // height, keeping the collider's own x and z sizes.
        m_ScrollableAreaCitizenList.GetComponent<BoxCollider>().center = m_ScrollableAreaBGSprite[(int)m_emShowType].gameObject.transform.localPosition;
        m_ScrollableAreaCitizenList.GetComponent<BoxCollider>().size = new Vector3(m_ScrollableAreaCitizenList.GetComponent<BoxCollider>().size.x, m_ScrollableAreaBGSprite[(int)m_emShowType].dimensions.y, m_ScrollableAreaCitizenList.GetComponent<BoxCollider>().size.z);
    }

    /// <summary>
    /// Chooses a default sort key from the type of the operated building. It returns early, without
    /// touching the icons or the toggle, when the building or its unit template cannot be found.
    /// </summary>
    public void OpenUIAutoSortType()
    {
        if (!Project2App.instance.roleSystem.GetRoleData().buildingData.ContainsKey(m_OperateBuildingGUID))
        {
            return;
        }

        S_BuildingData iBuildingData = null;
        Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(m_OperateBuildingGUID, out iBuildingData);
        if (iBuildingData == null)
        {
            return;
        }

        S_Unit_Tmp iUnitTemplate = GameDataDB.UnitDB.GetData(iBuildingData.tmpID);
        if (iUnitTemplate == null)
        {
            return;
        }

        // The old key's icon is hidden before the switch and the final key's icon is shown after
        // it; unit types that set no key keep the current one.
        m_SortBtnIcons[(int)m_AttributeSort.sortType].gameObject.SetActive(false);
        switch (iUnitTemplate.Type)
        {
            case ENUM_UnitType.ENUM_UnitType_NULL:
            case ENUM_UnitType.ENUM_UnitType_Landform:
            case ENUM_UnitType.ENUM_UnitType_Road:
            case ENUM_UnitType.ENUM_UnitType_Castle:
            case ENUM_UnitType.ENUM_UnitType_Deco:
            case ENUM_UnitType.ENUM_UnitType_Tower:
                break;
            case ENUM_UnitType.ENUM_UnitType_Bunker:
            case ENUM_UnitType.ENUM_UnitType_Barrack:
            case ENUM_UnitType.ENUM_UnitType_Colosseum:
                {
                    // Each assignment re-sorts and redraws the list. The key left in place
                    // afterwards, and marked in the toggle group, is Attack.
                    m_AttributeSort.sortType = ENUM_CitizenListNewAttributeSortType.HP;
                    RefreshCitizenListAll();

                    m_AttributeSort.sortType = ENUM_CitizenListNewAttributeSortType.Defense;
                    RefreshCitizenListAll();

                    m_AttributeSort.sortType = ENUM_CitizenListNewAttributeSortType.Attack;
                    RefreshCitizenListAll();
                }
                break;
            case ENUM_UnitType.ENUM_UnitType_Gold:
                {
                    m_AttributeSort.sortType = ENUM_CitizenListNewAttributeSortType.Gold;
                    RefreshCitizenListAll();
                }
                break;
            case ENUM_UnitType.ENUM_UnitType_SP:
                {
                    m_AttributeSort.sortType = ENUM_CitizenListNewAttributeSortType.Soul;
                    RefreshCitizenListAll();
                }
                break;
        }

        // The toggle button and the group's selected index are both set to the key chosen above.
        m_ToggleButtonGroupSort.ToggleBtns[(int)m_AttributeSort.sortType].IsOn = true;
		m_ToggleButtonGroupSort.SelectedIndex = (int)m_AttributeSort.sortType;
        m_SortBtnIcons[(int)m_AttributeSort.sortType].gameObject.SetActive(true);
    }

    /// <summary>
    /// Leaves through the same host-menu animations as CloseEX. In a bunker whose user-guide check
    /// with GUID 16 has not passed, closing is refused with a message box while the building has no
    /// guard.
    /// </summary>
    void OnCloseButtonClick(tk2dUIItem uiItem)
    {
        if (Singleton<GUIBarrack>.instance.gameObject.activeInHierarchy)
        {
            RefreshPosForBarrackNew(false);
        }
        else if (Singleton<GUIBuilding>.instance.gameObject.activeInHierarchy)
        {
            if (Singleton<GUIBuilding>.instance.m_UnitTemplete != null)
            {
                if (Singleton<GUIBuilding>.instance.m_UnitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Bunker)
                {
                    if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(16))
                    {
                        if (!Singleton<GUIBuilding>.instance.isHaveguard)
                        {
                            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1719), GameDataDB.StrID(1718), ENUM_MessageBoxType.OK);
                            return;
                        }
                    }
                }
            }

            RefreshPosForBuildingMenu(false);
        }
        else if (Singleton<GUIGuildMenu>.instance.gameObject.activeInHierarchy)
        {
            RefreshPosForMercenaryMenu(false);
        }
        else
        {
            CloseEX();
        }
    }

    /// <summary>
    /// Toggles the extra sort menu; Update closes it when the player clicks elsewhere.
    /// </summary>
    void OnMoreSortButtonClick(tk2dUIItem uiItem)
    {
        m_AttributeSortContent.SetActive(!m_AttributeSortContent.activeSelf);
    }

    /// <summary>
    /// Registers this panel with the citizen info UI, then opens that UI for the currently selected
    /// GUID.
    /// </summary>
    void OnInfoButtonClick(tk2dUIItem uiItem)
    {
        Singleton<GUIInfoCitizen>.instance.AddOpenUI(this);

        Singleton<GUIInfoCitizen>.instance.SetData(m_CitizenListDynamicListController.m_NowClickCitizenGUID);
        Singleton<GUIInfoCitizen>.instance.OpenEX();
    }

    /// <summary>
    /// Acts only while the barrack menu is open and the debounce flag is set. A citizen already
    /// placed in the barrack is removed from the selected slot; any other citizen is assigned
    /// through the barrack's assign path. The flag is then cleared and restored 0.5 s later by
    /// Invoke, so a second press within that time does nothing.
    /// </summary>
    void OnRemoveButtonClick(tk2dUIItem uiItem)
    {
        if (!Singleton<GUIBarrack>.instance.gameObject.activeInHierarchy || !m_RemoveButtonEnable)
        {
            return;
        }

        int ClickedCitizenPosInBarrack = Project2App.instance.roleSystem.GetRoleData().GetPosInBarrack(m_CitizenListDynamicListController.m_NowClickCitizenGUID);
        if (ClickedCitizenPosInBarrack >= 0)
        {
            Singleton<GUIBarrack>.instance.RemoveCitizenFromSelectSlot();
        }
        else
        {
            Singleton<GUIBarrack>.instance.AssignByAssignButton(m_CitizenListDynamicListController.m_NowClickCitizenGUID);
        }
        m_RemoveButtonEnable = false;
        this.Invoke("ResetRemoveButtonEnable", 0.5f);
    }

    void ResetRemoveButtonEnable()
    {
        m_RemoveButtonEnable = true;
    }

    /// <summary>
    /// Indices outside the sort enum are ignored. Otherwise the icon moves to the new key, and the
    /// list is re-sorted and redrawn.
    /// </summary>
    void OnSortToggleButtonGroupChange(tk2dUIToggleButtonGroup toggleButtonGroup)
    {
        int Index = toggleButtonGroup.SelectedIndex;
        if (Index < 0 || Index >= (int)ENUM_CitizenListNewAttributeSortType.Max)
        {
            return;
        }

        m_SortBtnIcons[(int)m_AttributeSort.sortType].gameObject.SetActive(false);
        m_AttributeSort.sortType = (ENUM_CitizenListNewAttributeSortType)toggleButtonGroup.SelectedIndex;
        m_SortBtnIcons[(int)m_AttributeSort.sortType].gameObject.SetActive(true);
        RefreshCitizenListAll();
    }
}
