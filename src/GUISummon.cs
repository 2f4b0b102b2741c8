/*
 * Runs a summon menu with three tabs, Soul, Gem and Ticket, each paid in its own currency. Each
 * tab turns item-mall entries into selectable slots and can buy one summon or a batch through
 * JsonSlot_ItemMall.ItemMallBuy. CollectGachaData picks a type's entries from
 * GameDataDB.ItemMallDB, GetShowDataByFilter narrows them into m_TempShowData, and RefreshSlotAll
 * hands that list to the view for the current type: MoneyDynamicListController for Soul,
 * TicketDynamicListController for Ticket, or a pooled row of hand-placed slots for Gem. A slot
 * click stores a data index and GUID, then RefreshDescAndButtom picks m_NowItemMallTemplate and
 * RefreshSummonButton enables the buttons by gacha level, price or tickets held. After a buy
 * request is accepted, results are queued by AddSummonResultData and shown one at a time by
 * ShowNextSummonResult until the queue empties, which unlocks the buttons and opens the result
 * menu.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using DG.Tweening;
using Mit2D;
using FlyWay;
using Boomlagoon.JSON;
using Mit.JSON;

/// <summary>
/// The three summon types index m_SummonData, m_Filter, m_Background, m_SummonButtonContent and
/// m_SummonButton by (int)ENUM_SummonType, and each of these arrays has three entries. So the
/// arrays must keep the enum's order, and loops up to ENUM_SummonType.MAX assume it is at most 3.
/// </summary>
[PrefabAttribute("Prefabs/HUD/Menu/SummonMenu")]
public class GUISummon : Singleton<GUISummon>
{
    /// <summary>
    /// Per-type filter state. m_Page only matters for SP-priced entries in GetShowDataByFilter.
    /// RefreshSlotAllByBuildingLv sets m_Filter[0].m_Page to the summon tower level minus one; the
    /// other two filters keep page 0 from this constructor.
    /// </summary>
    public class S_SummonFilter
    {
        public int m_Page;

        public S_SummonFilter()
        {
            m_Page = 0;
        }
    }

    /// <summary>
    /// m_CollectData holds every template of one summon type that passed CollectGachaData, and
    /// m_TempShowData is the subset GetShowDataByFilter keeps. RefreshSlotAll gives the list
    /// controllers this same m_TempShowData object as their m_DisplayData. Refiltering clears and
    /// refills that object in place, so it changes what the controllers index into.
    /// </summary>
    public class S_SummonData
    {
        public List<S_ItemMall_Tmp> m_CollectData = new List<S_ItemMall_Tmp>();
        public List<S_ItemMall_Tmp> m_TempShowData = new List<S_ItemMall_Tmp>();
    }

    [Serializable]
    public class S_SummonButton
    {
        public tk2dUIItem m_ContinuousSummonButton;
        public tk2dSprite m_ContinuousSummonButton_Disable;
        public TextMesh m_ContinuousSummonText;
        public TMPro.TextMeshPro m_ContinuousPriceText;
        public tk2dUIItem m_SummonButton;
        public tk2dSprite m_SummonButton_Disable;
        public TextMesh m_SummonText;
        public TMPro.TextMeshPro m_PriceText;

        public S_SummonButton()
        {
            m_ContinuousSummonText = new TextMesh();
            m_SummonText = new TextMesh();
        }

        /// <summary>
        /// On enable, turns on the click item, hides the disabled overlay and tints the label with
        /// a fixed RGB colour. On disable, does the reverse and sets the label to white.
        /// </summary>
        public void SetContinuousSummonButtonEnable(bool bEnable)
        {
            m_ContinuousSummonButton.enabled = bEnable;
            m_ContinuousSummonButton_Disable.gameObject.SetActive(!bEnable);
            if (bEnable)
            {
                m_ContinuousSummonText.color = Mit2DUtility.ConvertRGBToColor(212, 197, 175);
            }
            else
            {
                m_ContinuousSummonText.color = Color.white;
            }
        }

        /// <summary>
        /// Same rule as SetContinuousSummonButtonEnable, applied to the single-summon button.
        /// </summary>
        public void SetSummonButtonEnable(bool bEnable)
        {
            m_SummonButton.enabled = bEnable;
            m_SummonButton_Disable.gameObject.SetActive(!bEnable);
            if (bEnable)
            {
                m_SummonText.color = Mit2DUtility.ConvertRGBToColor(212, 197, 175);
            }
            else
            {
                m_SummonText.color = Color.white;
            }
        }
    }

    [Serializable]
    public class MoneyDynamicListController : DynamicListController
    {
        public GameObject m_MoveContent;
        public tk2dSprite m_LeftArrowSprite;
        public tk2dSprite m_RightArrowSprite;

        /// <summary>
        /// Index of the selected entry in m_DisplayData. It starts at 0 and falls back to 0
        /// whenever InitGUID or RefreshSelectContent finds it past the end.
        /// </summary>
        public int m_NowClickID { get; private set; }
        /// <summary>
        /// Data index whose upgrade button was pressed last. It stays -1 until then, and
        /// AutoClickSlotAfterBuyUpgrade does nothing while it is -1.
        /// </summary>
        public int m_NowUpgradeClickID { get; private set; }
        public int m_NowClickGUID { get; private set; }
        public int m_NowPage { get; set; }
        /// <summary>
        /// Index RefreshSelectContent last finished highlighting. It lets repeated calls with the
        /// same selection return early, and tells whether a new selection moved to a higher index.
        /// </summary>
        int m_LastClickID = -1;

        /// <summary>
        /// Set once in Init from the move content's local position at that time.
        /// </summary>
        public Vector3 m_MoveContentOriLocalPos { get; private set; }
        /// <summary>
        /// One wrapper per pooled content object, created in CreateListGraphics. The order follows
        /// m_UnusedContentItems, not data order, so wrappers are found by transform or GUID rather
        /// than by index.
        /// </summary>
        public List<cUI_SummonByMoneySlot> m_SlotList = new List<cUI_SummonByMoneySlot>();
        public List<S_ItemMall_Tmp> m_DisplayData = new List<S_ItemMall_Tmp>();

        public MoneyDynamicListController()
        {
            m_NowClickID = 0;
            m_NowUpgradeClickID = -1;
            m_NowClickGUID = -1;
            m_LastClickID = -1;
        }

        public void SetLeftArrowVisible(bool bVisible)
        {
            m_LeftArrowSprite.gameObject.SetActive(bVisible);
        }

        public void SetRightArrowVisible(bool bVisible)
        {
            m_RightArrowSprite.gameObject.SetActive(bVisible);
        }

        /// <summary>
        /// Negative indices are ignored, so passing a failed FindIndex result (-1) leaves the
        /// current selection in place.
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
        /// Needs m_DisplayData to be filled for the GUID to be cached. With an empty list, InitGUID
        /// returns early and m_NowClickGUID keeps -1.
        /// </summary>
        public void Init()
        {
            m_MoveContentOriLocalPos = m_MoveContent.transform.localPosition;
            InitGUID();
        }

        public void InitGUID()
        {
            if (m_DisplayData == null || m_DisplayData.Count == 0)
            {
                return;
            }
            // An index past the end falls back to the first entry; for example, index 5 with 3
            // entries becomes 0.
            if (m_NowClickID >= m_DisplayData.Count)
            {
                m_NowClickID = 0;
            }

            m_NowClickGUID = m_DisplayData[m_NowClickID].GUID;
        }

        /// <summary>
        /// Does not toggle the slots directly. It registers the summon menu's GameObject with each
        /// slot's disable-caller list when disabling, and removes it when enabling.
        /// </summary>
        public void AllSlotSetEnable(bool bEnable)
        {
            foreach (cUI_SummonByMoneySlot slot in m_SlotList)
            {
                if (bEnable)
                {
                    slot.RemoveBaseDisableBaseCallList(Singleton<GUISummon>.instance.gameObject);
                }
                else
                {
                    slot.AddBaseDisableBaseCallList(Singleton<GUISummon>.instance.gameObject);
                }
            }
        }

        public override int GetDisplayDataCount()
        {
            return m_DisplayData.Count;
        }

        /// <summary>
        /// Runs after the base class creates the pooled content objects. Wraps each unused one in a
        /// cUI_SummonByMoneySlot with a running index and hooks both its body and upgrade-button
        /// clicks. RefreshSlotAll calls this only while m_Created is false.
        /// </summary>
        public override void CreateListGraphics()
        {
            base.CreateListGraphics();

            int itemIndex = 0;
            foreach (Transform content in m_UnusedContentItems)
            {
                cUI_SummonByMoneySlot slot = new cUI_SummonByMoneySlot();
                slot.Init(content.gameObject, itemIndex);
                slot.m_Base.OnClickUIItem += OnSlotButtonClick;
                slot.m_UpgradeButton.OnClickUIItem += OnSlotUpgradeButtonClick;
                m_SlotList.Add(slot);
                ++itemIndex;
            }
        }

        /// <summary>
        /// Called when a pooled content object is bound to data index itemId. Finds the wrapper by
        /// transform, fills it from m_DisplayData and clears its highlight, then highlights it
        /// again only if itemId is the selected index. This keeps the highlight on the right entry
        /// as objects are reused during scrolling.
        /// </summary>
        protected override void CustomizeListObject(Transform contentRoot, int itemId)
        {
            base.CustomizeListObject(contentRoot, itemId);

            int iContentRootIndex = m_SlotList.FindIndex(r => r.m_Base.transform.Equals(contentRoot));
            if (iContentRootIndex < 0)
            {
                return;
            }

            m_SlotList[iContentRootIndex].SetData(m_DisplayData[itemId]);
            m_SlotList[iContentRootIndex].SetSelectContentVisible(false);
            // Hides the wrapper's triangle sprite when its position in m_SlotList equals the last
            // data index.
            if (iContentRootIndex == m_DisplayData.Count - 1)
            {
                m_SlotList[iContentRootIndex].m_TriangleSprite.gameObject.SetActive(false);
            }

            // Refresh selection.
            if (m_NowClickID != -1 && itemId == m_NowClickID)
            {
                m_SlotList[iContentRootIndex].SetSelectContentVisible(true);
            }
        }

        /// <summary>
        /// Called when a pooled object is unbound from its data. Empties the matching wrapper so it
        /// shows no stale entry.
        /// </summary>
        protected override void ClearListObject(Transform contentRoot)
        {
            base.ClearListObject(contentRoot);

            int iContentRootIndex = m_SlotList.FindIndex(r => r.m_Base.transform.Equals(contentRoot));
            if (iContentRootIndex < 0)
            {
                return;
            }

            m_SlotList[iContentRootIndex].SetEmpty();
        }

        /// <summary>
        /// Both arrows are shown first, then hidden by rule. Both hide when the content fits the
        /// visible area, the left hides at scroll value 0 or less, and the right hides at 1 or
        /// more. For example, content 800 in a 600 area at value 0.5 keeps both.
        /// </summary>
        public override void UpdateListGraphics()
        {
            base.UpdateListGraphics();

            SetLeftArrowVisible(true);
            SetRightArrowVisible(true);
            if (m_ScrollableArea.ContentLength <= m_ScrollableArea.VisibleAreaLength)
            {
                SetLeftArrowVisible(false);
                SetRightArrowVisible(false);
            }
            else if (m_ScrollableArea.Value <= 0.0f)
            {
                SetLeftArrowVisible(false);
            }
            else if (m_ScrollableArea.Value >= 1.0f)
            {
                SetRightArrowVisible(false);
            }
        }

        /// <summary>
        /// Moves the highlight to the wrapper that shows the selected entry's GUID. It returns
        /// early on empty data or an index equal to m_LastClickID, and resets an index past the end
        /// to 0. If no wrapper holds that GUID (its entry is not bound to a pooled object), it
        /// returns before touching any highlight and before updating m_LastClickID.
        /// </summary>
        public void RefreshSelectContent()
        {
            if (m_DisplayData == null || m_DisplayData.Count == 0)
            {
                return;
            }
            if (m_LastClickID == m_NowClickID)
            {
                return;
            }

            if (m_NowClickID >= m_DisplayData.Count)
            {
                m_NowClickID = 0;
            }
            S_ItemMall_Tmp pItemMallData = m_DisplayData[m_NowClickID];
            if (pItemMallData == null)
            {
                return;
            }
            m_NowClickGUID = m_DisplayData[m_NowClickID].GUID;
            int iTempID = m_SlotList.FindIndex(r => r.m_GUID.Equals(m_NowClickGUID));
            if (iTempID < 0 || iTempID >= m_SlotList.Count)
            {
                return;
            }

            foreach (cUI_SummonByMoneySlot slot in m_SlotList)
            {
                slot.SetSelectContentVisible(false);
            }
            m_SlotList[iTempID].SetSelectContentVisible(true);

            // While the summon animation or the result menu is up, a move to a higher index than
            // an earlier valid one replays the level-up effect. For example, 2 to 3 plays it,
            // while 3 to 2 or -1 to 0 does not.
            if (Singleton<GUISummonAni>.instance.gameObject.activeInHierarchy || Singleton<GUISummonResult>.instance.gameObject.activeInHierarchy)
            {
                if (m_NowClickID > m_LastClickID && m_LastClickID >= 0)
                {
                    if (m_SlotList[iTempID].m_LvUpEffect != null)
                    {
                        // Turning the effect off first makes the following SetActive(true) start
                        // it again even if it was already active.
                        m_SlotList[iTempID].m_LvUpEffect.SetActive(false);
                        m_SlotList[iTempID].m_LvUpEffect.SetActive(true);
                    }
                }
            }

            m_LastClickID = m_NowClickID;
        }

        /// <summary>
        /// Turns an item-mall GUID into its index in m_DisplayData and refreshes the highlight. A
        /// GUID that is not in the list changes nothing.
        /// </summary>
        public void SetSelectSlotIDByGUID(int GUID)
        {
            int index = m_DisplayData.FindIndex(r => r.GUID.Equals(GUID));
            if (index < 0)
            {
                return;
            }
            SetNowClickID(index);
            RefreshSelectContent();
        }

        /// <summary>
        /// Moves the selection to the entry whose upgrade was bought, then refreshes the menu's
        /// description and buttons before the highlight. The description step reads m_NowClickID,
        /// so the index must be set first.
        /// </summary>
        public void AutoClickSlotAfterBuyUpgrade()
        {
            if (m_NowUpgradeClickID == -1)
            {
                return;
            }

            m_NowClickID = m_NowUpgradeClickID;
            m_NowClickGUID = m_DisplayData[m_NowClickID].GUID;
            Singleton<GUISummon>.instance.RefreshDescAndButtom();
            RefreshSelectContent();
        }

        /// <summary>
        /// Finds which cached content object contains the clicked item, then adds m_FirstCachedItem
        /// to that object's position to get a data index. For example, m_FirstCachedItem 4 and a
        /// click inside the third cached object gives 4 + 2 = 6.
        /// </summary>
        void OnSlotButtonClick(tk2dUIItem uiItem)
        {
            int iCachedContentItemIndex = 0;
            int theItemIndex = -1;
            foreach (var content in m_CachedContentItems)
            {
                if (uiItem.transform.IsChildOf(content))
                {
                    theItemIndex = iCachedContentItemIndex;
                    break;
                }
                ++iCachedContentItemIndex;
            }

            m_NowClickID = m_FirstCachedItem + theItemIndex;
            // Indices outside m_DisplayData stop here, before the GUID, the description or the
            // highlight change.
            if (m_NowClickID < 0 || m_NowClickID >= m_DisplayData.Count)
            {
                return;
            }
            m_NowClickGUID = m_DisplayData[m_NowClickID].GUID;
            Singleton<GUISummon>.instance.RefreshDescAndButtom();
            RefreshSelectContent();
        }

        /// <summary>
        /// Works out the data index the same way as OnSlotButtonClick and stores it in
        /// m_NowUpgradeClickID, then asks for confirmation. The upgrade offer is one of two fixed
        /// item-mall entries, chosen by the slot's money type. Any other money type, or a missing
        /// entry, ends here with no box shown.
        /// </summary>
        protected void OnSlotUpgradeButtonClick(tk2dUIItem uiItem)
        {
            int iCachedContentItemIndex = 0;
            int theItemIndex = -1;
            foreach (var content in m_CachedContentItems)
            {
                if (uiItem.transform.IsChildOf(content))
                {
                    theItemIndex = iCachedContentItemIndex;
                    break;
                }
                ++iCachedContentItemIndex;
            }

            int idToUpgrade = m_FirstCachedItem + theItemIndex;
            if (idToUpgrade < 0 || idToUpgrade >= m_DisplayData.Count)
            {
                return;
            }

            S_ItemMall_Tmp curData = m_DisplayData[idToUpgrade];
            if (curData == null)
            {
                return;
            }
            m_NowUpgradeClickID = idToUpgrade;

            S_ItemMall_Tmp itemMallToUpgrade = null;
            switch (curData.MoneyType)
            {
            case ENUM_MoneyType.ENUM_MoneyType_SP:
                itemMallToUpgrade = GameDataDB.ItemMallDB.GetData(2108);
                break;
            case ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint:
                itemMallToUpgrade = GameDataDB.ItemMallDB.GetData(2109);
                break;
            }
            if (itemMallToUpgrade == null)
            {
                return;
            }

            // A DiscountPrice of -1 is treated as no discount; any other value replaces Price. For
            // example, Price 100 with DiscountPrice 80 costs 80.
            int iCost = itemMallToUpgrade.Price;
            if (itemMallToUpgrade.DiscountPrice != -1)
            {
                iCost = itemMallToUpgrade.DiscountPrice;
            }
            int iLvCount = 4;

            Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(103), string.Empty));
            Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(3104), iCost, Mit2DUtility.GetMoneyStringByType(itemMallToUpgrade.MoneyType), iLvCount));
            // OK routes to OnUpgradeOKClick, which reads m_NowUpgradeClickID again. That field
            // must still name the same entry when the box is confirmed.
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnUpgradeOKClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
        }

        /// <summary>
        /// Checks the stored index again and recomputes the offer and its cost, rather than reusing
        /// what the box showed. A cost of 0 or less skips the balance check. Otherwise the player's
        /// item mall points are compared with the cost whatever the slot's money type. With enough
        /// points it sends a purchase of one unit of the fixed entry.
        /// </summary>
        protected void OnUpgradeOKClick(tk2dUIItem uiItem)
        {
            if (m_NowUpgradeClickID < 0 || m_NowUpgradeClickID >= m_DisplayData.Count)
            {
                return;
            }

            S_ItemMall_Tmp curData = m_DisplayData[m_NowUpgradeClickID];
            if (curData == null)
            {
                return;
            }

            S_ItemMall_Tmp itemMallToUpgrade = null;
            switch (curData.MoneyType)
            {
            case ENUM_MoneyType.ENUM_MoneyType_SP:
                itemMallToUpgrade = GameDataDB.ItemMallDB.GetData(2108);
                break;
            case ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint:
                itemMallToUpgrade = GameDataDB.ItemMallDB.GetData(2109);
                break;
            }
            if (itemMallToUpgrade == null)
            {
                return;
            }

            int iCost = itemMallToUpgrade.Price;
            if (itemMallToUpgrade.DiscountPrice != -1)
            {
                iCost = itemMallToUpgrade.DiscountPrice;
            }

            if (iCost > 0)
            {
                if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < iCost)
                {
                    // go to IAP
                    Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUISummon>.instance);
                    // This menu is added to GUIItemMall.m_WaitCloseUIList before the box opens, so
                    // the list already contains it when the box's OK or Cancel handler on
                    // GUIItemMall runs.
                    Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
                    Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
                    Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
                    Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
                    Singleton<GUIOKCancelBox>.instance.OpenEX();
                    return;
                }
            }

            // Picks the same fixed entry, by the same money-type switch, that the cost above was
            // read from.
            switch (curData.MoneyType)
            {
            case ENUM_MoneyType.ENUM_MoneyType_SP:
                JsonSlot_ItemMall.ItemMallBuy(2108, 1, 0);
                break;
            case ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint:
                JsonSlot_ItemMall.ItemMallBuy(2109, 1, 0);
                break;
            }
        }

        /// <summary>
        /// Forwards the flag to every wrapper in m_SlotList.
        /// </summary>
        public void ShowMoneyTop(bool show)
        {
            foreach (cUI_SummonByMoneySlot slot in m_SlotList)
            {
                slot.ShowMoneyTop(show);
            }
        }

        /// <summary>
        /// Turns off each slot's level-up effect, skipping slots that have none. RefreshUIForType
        /// and Close call it so the effect does not keep running after a tab change or a close.
        /// </summary>
        public void DisableLvUpEffect()
        {
            foreach (cUI_SummonByMoneySlot slot in m_SlotList)
            {
                if (slot.m_LvUpEffect != null)
                {
                    slot.m_LvUpEffect.SetActive(false);
                }
            }
        }
    }

    [Serializable]
    public class TicketDynamicListController : DynamicListController
    {
        public tk2dSprite m_Arrow_L;
        public tk2dSprite m_Arrow_R;

        public int m_NowClickID { get; private set; }
        public int m_NowClickGUID { get; private set; }

        public List<cUI_SummonByTicketSlot> m_SlotList = new List<cUI_SummonByTicketSlot>();
        public List<S_ItemMall_Tmp> m_DisplayData = new List<S_ItemMall_Tmp>();

        public TicketDynamicListController()
        {
            m_NowClickID = 0;
            m_NowClickGUID = -1;
        }

        public void SetNowClickID(int ClickID)
        {
            if (ClickID < 0)
            {
                return;
            }
            m_NowClickID = ClickID;
        }

        /// <summary>
        /// Only caches the selected GUID. InitGUID returns early on an empty list, leaving
        /// m_NowClickGUID at -1.
        /// </summary>
        public void Init()
        {
            InitGUID();
        }

        public void InitGUID()
        {
            if (m_DisplayData == null || m_DisplayData.Count == 0)
            {
                return;
            }
            if (m_NowClickID >= m_DisplayData.Count)
            {
                m_NowClickID = 0;
            }

            m_NowClickGUID = m_DisplayData[m_NowClickID].GUID;
        }

        /// <summary>
        /// Unlike the money list, this toggles each slot's tk2dUIItem enabled flag directly.
        /// </summary>
        public void AllSlotSetEnable(bool bEnable)
        {
            foreach (cUI_SummonBaseSlot slot in m_SlotList)
            {
                slot.m_Base.enabled = bEnable;
            }
        }

        public override int GetDisplayDataCount()
        {
            return m_DisplayData.Count;
        }

        /// <summary>
        /// Selects the first entry whose related item the player holds at least one of; if none
        /// qualifies, the selection becomes index 0. For example, held counts [0, 0, 3, 1] select
        /// index 2, and entries with no item data are passed over.
        /// </summary>
        public void SelectSlotWithTicket()
        {
            int Index = 0;
            for (int i = 0; i < m_DisplayData.Count; i++)
            {
                S_ItemMall_Tmp Data = m_DisplayData[i];
                S_ItemData itemData = Project2App.instance.roleSystem.GetRoleData().GetItemData_ByItemDBFID(Data.RelationGUID);
                if (itemData != null)
                {
                    if (itemData.count > 0)
                    {
                        Index = i;
                        break;
                    }
                }
            }
            SetNowClickID(Index);
        }

        /// <summary>
        /// Wraps each unused pooled object in a cUI_SummonByTicketSlot and hooks only the body
        /// click. itemIndex is counted but not passed to Init.
        /// </summary>
        public override void CreateListGraphics()
        {
            base.CreateListGraphics();

            int itemIndex = 0;
            foreach (Transform content in m_UnusedContentItems)
            {
                cUI_SummonByTicketSlot slot = new cUI_SummonByTicketSlot();
                slot.Init(content.gameObject);
                slot.m_Base.OnClickUIItem += OnSlotButtonClick;
                m_SlotList.Add(slot);
                ++itemIndex;
            }
        }

        /// <summary>
        /// Binds a pooled object to data index itemId the same way as the money list: fill, clear
        /// the highlight, then highlight again only for the selected index.
        /// </summary>
        protected override void CustomizeListObject(Transform contentRoot, int itemId)
        {
            base.CustomizeListObject(contentRoot, itemId);

            int iContentRootIndex = m_SlotList.FindIndex(r => r.m_Base.transform.Equals(contentRoot));
            if (iContentRootIndex < 0)
            {
                return;
            }

            m_SlotList[iContentRootIndex].SetData(m_DisplayData[itemId]);
            m_SlotList[iContentRootIndex].SetSelectContentVisible(false);

            // Refresh selection.
            if (m_NowClickID != -1 && itemId == m_NowClickID)
            {
                m_SlotList[iContentRootIndex].SetSelectContentVisible(true);
            }
        }

        /// <summary>
        /// Empties the wrapper whose pooled object was just unbound.
        /// </summary>
        protected override void ClearListObject(Transform contentRoot)
        {
            base.ClearListObject(contentRoot);

            int iContentRootIndex = m_SlotList.FindIndex(r => r.m_Base.transform.Equals(contentRoot));
            if (iContentRootIndex < 0)
            {
                return;
            }

            m_SlotList[iContentRootIndex].SetEmpty();
        }

        /// <summary>
        /// Same arrow rule as the money list: hide both when content fits, hide the left at the
        /// start and the right at the end.
        /// </summary>
        public override void UpdateListGraphics()
        {
            base.UpdateListGraphics();

            m_Arrow_L.gameObject.SetActive(true);
            m_Arrow_R.gameObject.SetActive(true);
            if (m_ScrollableArea.ContentLength <= m_ScrollableArea.VisibleAreaLength)
            {
                m_Arrow_L.gameObject.SetActive(false);
                m_Arrow_R.gameObject.SetActive(false);
            }
            else if (m_ScrollableArea.Value <= 0.0f)
            {
                m_Arrow_L.gameObject.SetActive(false);
            }
            else if (m_ScrollableArea.Value >= 1.0f)
            {
                m_Arrow_R.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Same highlight search as the money list, but with no last-click check, so it redraws on
        /// every call. It returns before clearing anything if no wrapper holds the selected GUID.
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
            S_ItemMall_Tmp pItemMallData = m_DisplayData[m_NowClickID];
            if (pItemMallData == null)
            {
                return;
            }

            m_NowClickGUID = m_DisplayData[m_NowClickID].GUID;
            int iTempID = m_SlotList.FindIndex(r => r.m_GUID.Equals(m_NowClickGUID));
            if (iTempID < 0 || iTempID >= m_SlotList.Count)
            {
                return;
            }

            foreach (cUI_SummonByTicketSlot slot in m_SlotList)
            {
                slot.SetSelectContentVisible(false);
            }

            m_SlotList[iTempID].SetSelectContentVisible(true);
        }

        public void SetSelectSlotIDByGUID(int GUID)
        {
            int index = m_DisplayData.FindIndex(r => r.GUID.Equals(GUID));
            if (index < 0)
            {
                return;
            }
            SetNowClickID(index);
            RefreshSelectContent();
        }

        /// <summary>
        /// Maps the click to a data index the same way as the money list, rejects indices outside
        /// the data and null entries, then updates the GUID, the menu's description and buttons,
        /// and the highlight.
        /// </summary>
        void OnSlotButtonClick(tk2dUIItem uiItem)
        {
            int iCachedContentItemIndex = 0;
            int theItemIndex = -1;
            foreach (var content in m_CachedContentItems)
            {
                if (uiItem.transform.IsChildOf(content))
                {
                    theItemIndex = iCachedContentItemIndex;
                    break;
                }
                ++iCachedContentItemIndex;
            }

            m_NowClickID = m_FirstCachedItem + theItemIndex;
            if (m_NowClickID < 0 || m_NowClickID >= m_DisplayData.Count)
            {
                return;
            }

            S_ItemMall_Tmp pItemMallData = m_DisplayData[m_NowClickID];
            if (pItemMallData == null)
            {
                return;
            }

            m_NowClickGUID = m_DisplayData[m_NowClickID].GUID;
            Singleton<GUISummon>.instance.RefreshDescAndButtom();
            RefreshSelectContent();
        }

        public void ShowMoneyTop(bool show)
        {
            foreach (cUI_SummonByTicketSlot slot in m_SlotList)
            {
                slot.ShowMoneyTop(show);
            }
        }
    }

    /// <summary>
    /// Used to order ticket and gem entries before display. An entry counts as special if
    /// DiscountPrice or MaxBuyCount is not -1. A special entry with positive TopPriority goes ahead
    /// of a plain one, two special entries order by TopPriority from high to low, and every other
    /// pair compares equal. For example, x discounted with TopPriority 5 against a plain y gives
    /// -1, so x comes first.
    /// </summary>
    public class TopPriorityComparer : IComparer<S_ItemMall_Tmp>
    {
        public int Compare(S_ItemMall_Tmp x, S_ItemMall_Tmp y)
        {
            int iResult = 0;
            // A null on either side compares equal.
            if (x == null || y == null)
            {
                return iResult;
            }

            if (x.DiscountPrice == -1 && y.DiscountPrice == -1 && x.MaxBuyCount == -1 && y.MaxBuyCount == -1)
            {
                iResult = 0;
            }
            else if ((x.DiscountPrice != -1 && y.DiscountPrice == -1) || (x.MaxBuyCount != -1 && y.MaxBuyCount == -1))
            {
                if (x.TopPriority > 0)
                {
                    iResult = -1;
                }
            }
            else if ((x.DiscountPrice == -1 && y.DiscountPrice != -1) || (x.MaxBuyCount == -1 && y.MaxBuyCount != -1))
            {
                if (y.TopPriority > 0)
                {
                    iResult = 1;
                }
            }
            else if ((x.DiscountPrice != -1 && y.DiscountPrice != -1) || (x.MaxBuyCount != -1 && y.MaxBuyCount != -1))
            {
                // Negated so the higher TopPriority comes first. For example, priorities 2 and 7
                // give 1, which puts the 7 ahead.
                iResult = -x.TopPriority.CompareTo(y.TopPriority);
            }

            return iResult;
        }
    }

    /// <summary>
    /// Size of a continuous summon and the width of one block of summon GUIDs. It is used as a
    /// multiplier for batch prices, as a divisor for SP pages and as a modulus for level sticks, so
    /// it must stay positive.
    /// </summary>
    public const int m_TimesMax = 10;
    /// <summary>
    /// Filled with one S_SummonData per type in Awake; nothing may read these entries before Awake
    /// runs.
    /// </summary>
    private S_SummonData[] m_SummonData = new S_SummonData[3];
    /// <summary>
    /// Current tab. OnTagToggleButtonGroupChange sets it from the toggle group, and most refresh
    /// and summon code indexes the per-type arrays with it.
    /// </summary>
    public ENUM_SummonType m_Type = ENUM_SummonType.Soul;
    /// <summary>
    /// Template that the description, the buttons and the result flow refer to.
    /// RefreshDescAndButtom and each summon handler set it, and ShowNextSummonResult reads its GUID
    /// to reselect the slot.
    /// </summary>
    public S_ItemMall_Tmp m_NowItemMallTemplate = null;
    /// <summary>
    /// True until InitDiamondUI first picks the gem selection from the player's gem gacha level;
    /// later gem refreshes keep the user's own selection.
    /// </summary>
    private bool m_FirstInitDiamondUI = true;
    private S_SummonFilter[] m_Filter = new S_SummonFilter[3];
    /// <summary>
    /// Set by CloseAndCallCitizenList or SetCallCitizenList before closing, so Close opens the
    /// citizen list next. Open clears it.
    /// </summary>
    bool m_CallCitizenList = false;
    /// <summary>
    /// True from Awake until the first OpenDone. While it is set, OpenEX skips recollecting data
    /// and closing child menus, and SetSelectSlotIDByGUID skips the building-level slot rebuild.
    /// </summary>
    bool m_FirstOpen = false;

    /// <summary>
    /// Queue of results waiting to be shown. AddSummonResultData appends, and ShowNextSummonResult
    /// removes from the front after each display.
    /// </summary>
    List<SummonResultData> m_ResultDataList = new List<SummonResultData>();
    /// <summary>
    /// Number of summons the last accepted buy asked for. The finish branch of ShowNextSummonResult
    /// compares it with m_FinalSummonTimes, the number of results actually queued, to report a
    /// shortfall.
    /// </summary>
    private int m_TotalSummonTimes = 0;
    private int m_FinalSummonTimes = 0;
    /// <summary>
    /// Set by a continuous ticket summon that asked for fewer summons than both the tickets held
    /// and m_TimesMax. The finish branch reports it once and clears it.
    /// </summary>
    bool m_TicketSummonNoEnoughSpace = false;
    /// <summary>
    /// Set by SetCallStore so Close opens the item mall next. Open clears it, and the citizen-list
    /// flag wins if both are set.
    /// </summary>
    bool m_CallStore = false;

    /// <summary>
    /// Number of newbie-free entries found by the last Gem collection. GetShowDataByFilter uses it
    /// to know how many GUIDs starting at ENUM_Gacha.NewbieFree belong to that series.
    /// </summary>
    private int m_GachaNewbieFreeCount = 0;

    /// <summary>
    /// True from an accepted continuous summon until the queue runs empty. While it is set,
    /// ShowNextSummonResult lowers the displayed balance one summon at a time from the matching
    /// m_Original* value.
    /// </summary>
    public bool m_ContinuousSummon;
    /// <summary>
    /// Soul points at the start of a continuous soul summon; lowered by one entry price per shown
    /// result.
    /// </summary>
    private int m_OriginalSoulPoint;
    private int m_OriginalDiamondPoint;
    /// <summary>
    /// Per-summon gem price recorded by OnGemContinuousSummon and subtracted from
    /// m_OriginalDiamondPoint per shown result.
    /// </summary>
    private int m_DiamondCost;
    /// <summary>
    /// Ticket count at the start of a continuous ticket summon; decremented and written back into
    /// the item data per shown result.
    /// </summary>
    private int m_OriginalTiekct;

    private Vector3 m_TouchStartPos;
    private Vector3 m_TouchDirection;
    private bool m_TouchDirectionChosen;
    private bool m_TouchInDialAreaFlag;
    private bool m_DialRolling;

    public BoxCollider2D m_DialArea;
    public tk2dUIItem m_CloseButton;
    public tk2dUIItem m_ReturnButton;
    public GameObject m_InputMaskCollider;
    public tk2dSlicedSprite m_BG_Left;
    public tk2dSlicedSprite m_BG_Right;
    public tk2dSlicedSprite m_Title1Sprite;
    public tk2dSlicedSprite m_BlackMask;
    public GameObject m_GoodsContent;
    public GameObject m_GoodsContent_DownRefPos;
    /// <summary>
    /// Resting local position of the goods panel. It is read in Awake, RefreshPos(true) slides back
    /// to its y, and Close snaps the panel back to it.
    /// </summary>
    private Vector3 m_GoodsContentOriPos;
    public GameObject m_SummonAniMenu_RefPos;
    public GameObject m_SummonResultMenu_RefPos;
    public GameObject m_TagContent;
    public TextMesh m_TitleText;
    public tk2dCameraAnchor m_CameraAnchorUpperLeft;
    public GameObject m_propertyContent;
    private GUIPropertyContent m_propContScript;
    public tk2dCameraAnchor m_CameraAnchorUpperRight;
    public tk2dCameraAnchor m_CameraAnchorMiddleCenter;
    public tk2dBaseSprite m_TicketCountSprite;
    public TMPro.TextMeshPro m_TicketCountText;
    public tk2dUIToggleButtonGroup m_TagToggleButtonGroup;
    public SmartTextMesh m_DescText;
    public TextMesh m_NeedLvText;
    public tk2dUIItem m_GoIntensifyButton;
    public tk2dSlicedSprite m_DiamondNewContent;
    public GameObject m_DiamondMoveContent;
    public GameObject m_DiamondListItemRefObj;
    public GameObject m_DiamondListItemRefObj_Big;
    public tk2dUIScrollableArea m_ScrollableAreaDiamondList;
    public tk2dSprite m_DiamondArrowL;
    public tk2dSprite m_DiamondArrowR;
    private string m_DiamondNowClickLocalID;
    private float m_DiamondSpacingX;
    /// <summary>
    /// Horizontal step of one normal gem slot, computed in Awake as the template collider width
    /// plus m_DiamondSpacingX. Big slots use m_DiamondBigButtonX the same way.
    /// </summary>
    private float m_DiamondButtonX;
    private float m_DiamondBigButtonX;
    public TextMesh m_GachaLvTitle;
    public TextMesh m_GachaNote;
    public tk2dUIProgressBar m_GachaProgBar;
    public TMPro.TextMeshPro m_GachaProgNumText;
    public MoneyDynamicListController m_SoulDynamicListController;
    public TicketDynamicListController m_TicketDynamicListController;
    /// <summary>
    /// Background, button group and button pair per summon type, in ENUM_SummonType order. Awake
    /// wires index 0 to the Soul handlers, 1 to Gem and 2 to Ticket.
    /// </summary>
    public tk2dSlicedSprite[] m_Background = new tk2dSlicedSprite[3];
    public GameObject[] m_SummonButtonContent = new GameObject[3];
    public S_SummonButton[] m_SummonButton = new S_SummonButton[3];

    /// <summary>
    /// Starting local position of the gem move content.
    /// </summary>
    public Vector3 m_DiamondMoveContentOriLocalPos { get; private set; }

    /// <summary>
    /// Sets up the gem tab. The first time only, selects the entry whose GUID is 200 + gem gacha
    /// level − 1; for example, level 3 selects 202. Every time, it writes the level title and note
    /// and fills the progress bar from gachaExp_IM against a function switch chosen by level.
    /// </summary>
    private void InitDiamondUI()
    {
        int iCurGachaLv = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gachaLv_IM;
        if (m_FirstInitDiamondUI == true)
        {
            int iDiamondFirstClickID = 200 + iCurGachaLv - 1;

            m_DiamondNowClickDataGUID = iDiamondFirstClickID;

            SetSelectDiamondSlotIDByGUID(iDiamondFirstClickID);

            m_FirstInitDiamondUI = false;
        }

        int iTotalPoint = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gachaExp_IM;
        m_GachaNote.text = GameDataDB.StrID(3121);
        m_GachaLvTitle.text = string.Format(GameDataDB.StrID(3120), iCurGachaLv);
        // The level is capped at 5 and made zero-based to pick one of the switches that follow
        // ENUM_FSService_Gacha_IMProgress_1. For example, level 7 uses offset 4 and level 2 uses
        // offset 1. A missing switch shows a full bar and a fixed string.
        if (iCurGachaLv > 5)
        {
            iCurGachaLv = 5;
        }
        --iCurGachaLv;
        S_FunctionSwitch_Tmp pFunctionSwitchTemplate = GameDataDB.FunctionSwitchDB.GetData((int)ENUM_FunctionSwitchServiceType.ENUM_FSService_Gacha_IMProgress_1 + iCurGachaLv);
        if (pFunctionSwitchTemplate == null)
        {
            m_GachaProgNumText.text = GameDataDB.StrID(3123);
            m_GachaProgBar.Value = 1.0f;
        }
        else
        {
            int iMaxPoint = pFunctionSwitchTemplate.Value1;
            m_GachaProgNumText.text = string.Format("{0} / {1}", iTotalPoint, iMaxPoint);
            // Bar fill is experience over the switch's Value1; for example, 30 of 120 gives 0.25.
            m_GachaProgBar.Value = (float)iTotalPoint / (float)iMaxPoint;
        }

        // Adds both scroll handlers to the gem scroll area's OnScroll each time this method runs.
        m_ScrollableAreaDiamondList.OnScroll += UpdateDiamondOnScroll;
        m_ScrollableAreaDiamondList.OnScroll += DiamondCheckIfShowNew;
    }

    /// <summary>
    /// Same arrow rule as the list controllers, for the hand-built gem row: hide both when the
    /// content fits, hide the left at the start and the right at the end.
    /// </summary>
    public void UpdateDiamondOnScroll(tk2dUIScrollableArea scrollableArea)
    {
        m_DiamondArrowL.gameObject.SetActive(true);
        m_DiamondArrowR.gameObject.SetActive(true);
        if (scrollableArea.ContentLength <= scrollableArea.VisibleAreaLength)
        {
            m_DiamondArrowL.gameObject.SetActive(false);
            m_DiamondArrowR.gameObject.SetActive(false);
        }
        else if (scrollableArea.Value <= 0.0f)
        {
            m_DiamondArrowL.gameObject.SetActive(false);
        }
        else if (scrollableArea.Value >= 1.0f)
        {
            m_DiamondArrowR.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Clears the new-gacha mark for each gem entry whose slot button lies inside the scroll area's
    /// BoxCollider bounds, saving game data after each removal. Slots and gem m_TempShowData
    /// entries are walked in step by one counter. m_DiamondListItems must therefore be in the same
    /// order as that list and no longer than it, as CreateDiamondSlot builds it.
    /// </summary>
    public void DiamondCheckIfShowNew(tk2dUIScrollableArea scrollableArea)
    {
        Bounds maskBounds = scrollableArea.gameObject.GetComponent<BoxCollider>().bounds;
        int iCount = 0;
        foreach (cUI_SummonByMoneySlot slot in m_DiamondListItems)
        {
            // Find item mall slot to check.
            S_ItemMall_Tmp template = m_SummonData[(int)ENUM_SummonType.Gem].m_TempShowData[iCount];

            if (Mit2DUtility.CheckIfIsNewGacha(template.GetGUID()))
            {
                var button = slot.m_Base.transform.FindChild("ButtonGraphic").transform;

                // Make sure the Z-Position is correct.
                Vector3 buttonPosXYZ = new Vector3(button.position.x, button.position.y, maskBounds.center.z);
                var contains = maskBounds.Contains(buttonPosXYZ);
                if (contains)
                {
                    // Turn off notification.
                    Project2App.instance.m_GameDataManager.m_GameSystemData.RemoveNewGachaGUID(template.GetGUID());
                    Project2App.instance.m_GameDataManager.SaveData();
                }
            }
            ++iCount;
        }
    }

    /// <summary>
    /// Works out the selected gem GUID again from m_DiamondNowClickDataIndex after the gem list was
    /// rebuilt, resetting an index past the end to 0. An empty list or a null entry leaves the GUID
    /// unchanged.
    /// </summary>
    public void DiamondInitClickGUID()
    {
        List<S_ItemMall_Tmp> dataList = m_SummonData[(int)ENUM_SummonType.Gem].m_TempShowData;
        if (dataList == null || dataList.Count == 0)
        {
            return;
        }

        if (m_DiamondNowClickDataIndex >= dataList.Count)
        {
            m_DiamondNowClickDataIndex = 0;
        }
        S_ItemMall_Tmp pItemMallData = dataList[m_DiamondNowClickDataIndex];
        if (pItemMallData == null)
        {
            return;
        }

        m_DiamondNowClickDataGUID = pItemMallData.GetGUID();
    }

    /// <summary>
    /// Builds one slot per gem entry in list order, left to right from the template's position.
    /// Entries with MaxBuyCount 0 or more use the big template and width. Slots come from the
    /// size-matched pool first and are instantiated only when that pool is empty. The summed widths
    /// become the scroll content length and both templates are hidden. It returns at once if slots
    /// already exist, so RemoveDiamondSlot must run first for a rebuild.
    /// </summary>
    public void CreateDiamondSlot()
    {
        if (m_DiamondListItems.Count > 0)
        {
            return;
        }

        float fCurPosXOffset = 0.0f;

        int iTotalCount = m_SummonData[(int)ENUM_SummonType.Gem].m_TempShowData.Count;
        for (int iContentItemIndex = 0; iContentItemIndex < iTotalCount; ++iContentItemIndex)
        {
            S_ItemMall_Tmp pItemMallTemplate = m_SummonData[(int)ENUM_SummonType.Gem].m_TempShowData[iContentItemIndex];
            if (pItemMallTemplate == null)
            {
                continue;
            }

            // Example of the width sum: two normal entries and one big entry give a content length
            // of 2 × m_DiamondButtonX + m_DiamondBigButtonX.
            bool bIsBig = false;
            float fButtonX = m_DiamondButtonX;
            GameObject refObj = m_DiamondListItemRefObj;
            if (pItemMallTemplate.MaxBuyCount >= 0)
            {
                bIsBig = true;
                refObj = m_DiamondListItemRefObj_Big;
                fButtonX = m_DiamondBigButtonX;
            }

            GameObject itemObj;
            cUI_SummonByMoneySlot pDiamondSlot = GetDiamondSlotFromTemp(bIsBig);
            // Only newly instantiated slots are placed here. A pooled slot keeps the position from
            // its previous use, and RefreshDiamondSlot is what moves every slot to its place.
            if (pDiamondSlot == null)
            {
                itemObj = Instantiate(refObj) as GameObject;
                itemObj.name = refObj.name.ToString() + iContentItemIndex;
                itemObj.transform.parent = refObj.transform.parent;
                itemObj.transform.localScale = refObj.transform.localScale;
                // Offset by the running width; for example, the third of three normal slots sits
                // at template x + 2 × m_DiamondButtonX.
                itemObj.transform.localPosition = new Vector3(refObj.transform.localPosition.x + fCurPosXOffset, refObj.transform.localPosition.y, refObj.transform.localPosition.z);
                pDiamondSlot = new cUI_SummonByMoneySlot();
                pDiamondSlot.Init(itemObj, iContentItemIndex);
                pDiamondSlot.m_IsBigSlot = bIsBig;
            }

            int iBuyCount = Mit2DUtility.GetItemMallBuyCount(pItemMallTemplate);
            pDiamondSlot.SetData(pItemMallTemplate);
            pDiamondSlot.m_Base.gameObject.SetActive(true);
            // Click handlers are removed before being added, so a slot taken from the pool keeps a
            // single subscription of each handler.
            pDiamondSlot.m_Base.OnClickUIItem -= OnDiamondSlotButtonClick;
            pDiamondSlot.m_Base.OnClickUIItem += OnDiamondSlotButtonClick;
            pDiamondSlot.m_UpgradeButton.OnClickUIItem -= DiamondOnSlotUpgradeButtonClick;
            pDiamondSlot.m_UpgradeButton.OnClickUIItem += DiamondOnSlotUpgradeButtonClick;

            m_DiamondListItems.Add(pDiamondSlot);

            fCurPosXOffset += fButtonX;
        }

        m_ScrollableAreaDiamondList.ContentLength = fCurPosXOffset;

        m_DiamondListItemRefObj.SetActive(false);
        m_DiamondListItemRefObj_Big.SetActive(false);
    }

    /// <summary>
    /// Active gem slot wrappers, in the same order as the gem m_TempShowData they were built from.
    /// </summary>
    private System.Collections.Generic.List<cUI_SummonByMoneySlot> m_DiamondListItems = new System.Collections.Generic.List<cUI_SummonByMoneySlot>();
    /// <summary>
    /// Moves every active gem slot into the pool for its size and hides it, leaving
    /// m_DiamondListItems empty so CreateDiamondSlot will rebuild.
    /// </summary>
    public void RemoveDiamondSlot()
    {
        while (m_DiamondListItems.Count != 0)
        {
            cUI_SummonByMoneySlot item = m_DiamondListItems[0];
            if (item.m_IsBigSlot == true)
            {
                m_BigDiamondItemsTemp.Add(item);
            }
            else
            {
                m_DiamondItemsTemp.Add(item);
            }
            item.m_Base.gameObject.SetActive(false);
            m_DiamondListItems.RemoveAt(0);
        }
    }

    /// <summary>
    /// Same caller-list toggle as the soul list, applied to every gem slot, plus the gem scroll
    /// area's enabled flag, so scrolling stops while slots are disabled.
    /// </summary>
    public void AllDiamondSlotSetEnable(bool bEnable)
    {
        foreach (cUI_SummonByMoneySlot slot in m_DiamondListItems)
        {
            if (bEnable)
            {
                slot.RemoveBaseDisableBaseCallList(Singleton<GUISummon>.instance.gameObject);
            }
            else
            {
                slot.AddBaseDisableBaseCallList(Singleton<GUISummon>.instance.gameObject);
            }
        }
        m_ScrollableAreaDiamondList.enabled = bEnable;
    }

    // Diamond Object Pool
    private System.Collections.Generic.List<cUI_SummonByMoneySlot> m_DiamondItemsTemp = new System.Collections.Generic.List<cUI_SummonByMoneySlot>();
    /// <summary>
    /// Pools are split by m_IsBigSlot so GetDiamondSlotFromTemp hands back a slot built from the
    /// template of the requested size.
    /// </summary>
    private System.Collections.Generic.List<cUI_SummonByMoneySlot> m_BigDiamondItemsTemp = new System.Collections.Generic.List<cUI_SummonByMoneySlot>();

    /// <summary>
    /// Takes the first pooled slot of the requested size and reactivates it. Returns null when that
    /// pool is empty, which makes CreateDiamondSlot instantiate a new one.
    /// </summary>
    public cUI_SummonByMoneySlot GetDiamondSlotFromTemp(bool isBig)
    {
        cUI_SummonByMoneySlot item = null;
        if (isBig == true)
        {
            if (m_BigDiamondItemsTemp.Count > 0)
            {
                item = m_BigDiamondItemsTemp[0];
                m_BigDiamondItemsTemp.RemoveAt(0);
            }
        }
        else
        {
            if (m_DiamondItemsTemp.Count > 0)
            {
                item = m_DiamondItemsTemp[0];
                m_DiamondItemsTemp.RemoveAt(0);
            }
        }
        if (item != null)
        {
            item.m_Base.gameObject.SetActive(true);
        }
        return item;
    }

    /// <summary>
    /// Hides slots whose GUID is no longer in the gem list, then walks the list in order, binding
    /// and placing each entry's slot with the same width rule as CreateDiamondSlot, and resets the
    /// content length. An entry with no slot is skipped and takes no width, so the slots after it
    /// close the gap.
    /// </summary>
    public void RefreshDiamondSlot()
    {
        // Hide not in lvstick.
        int iTotalCount = m_SummonData[(int)ENUM_SummonType.Gem].m_TempShowData.Count;
        foreach (cUI_SummonByMoneySlot slot in m_DiamondListItems)
        {
            bool bFound = false;
            for (int iContentItemIndex = 0; iContentItemIndex < iTotalCount; ++iContentItemIndex)
            {
                S_ItemMall_Tmp pItemMallTemplate = m_SummonData[(int)ENUM_SummonType.Gem].m_TempShowData[iContentItemIndex];
                if (pItemMallTemplate == null)
                {
                    continue;
                }
                if (slot.m_GUID == pItemMallTemplate.GetGUID())
                {
                    bFound = true;
                    break;
                }
            }

            if (!bFound)
            {
                slot.m_Base.gameObject.SetActive(false);
            }
        }

        float fCurPosXOffset = 0.0f;

        // Show in lvstick.
        for (int iContentItemIndex = 0; iContentItemIndex < iTotalCount; ++iContentItemIndex)
        {
            S_ItemMall_Tmp pItemMallTemplate = m_SummonData[(int)ENUM_SummonType.Gem].m_TempShowData[iContentItemIndex];
            if (pItemMallTemplate == null)
            {
                continue;
            }

            int iItemindex = m_DiamondListItems.FindIndex(r => r.m_GUID.Equals(pItemMallTemplate.GetGUID()));
            if (iItemindex < 0)
            {
                continue;
            }

            float fButtonX = m_DiamondButtonX;
            GameObject refObj = m_DiamondListItemRefObj;
            if (pItemMallTemplate.MaxBuyCount >= 0)
            {
                refObj = m_DiamondListItemRefObj_Big;
                fButtonX = m_DiamondBigButtonX;
            }

            // Show in different pos.
            int iBuyCount = Mit2DUtility.GetItemMallBuyCount(pItemMallTemplate);
            m_DiamondListItems[iItemindex].SetData(pItemMallTemplate);
            m_DiamondListItems[iItemindex].m_Base.gameObject.SetActive(true);
            m_DiamondListItems[iItemindex].m_Base.transform.localPosition = new Vector3(refObj.transform.localPosition.x + fCurPosXOffset, refObj.transform.localPosition.y, refObj.transform.localPosition.z);
            fCurPosXOffset += fButtonX;
        }

        m_ScrollableAreaDiamondList.ContentLength = fCurPosXOffset;
    }

    /// <summary>
    /// Sets the selected gem index from a GUID and refreshes the highlight.
    /// m_DiamondNowClickDataGUID is not changed here, and the highlight follows that field.
    /// InitDiamondUI and ScrollDiamondSlot set it before calling.
    /// </summary>
    public void SetSelectDiamondSlotIDByGUID(int GUID)
    {
        int index = m_SummonData[(int)ENUM_SummonType.Gem].m_TempShowData.FindIndex(r => r.GUID.Equals(GUID));
        if (index < 0)
        {
            return;
        }
        SetDiamondNowClickID(index);
        RefreshDiamondSelectContent();
    }

    /// <summary>
    /// Gem selection as an index into the gem m_TempShowData. It is kept beside
    /// m_DiamondNowClickDataGUID, and RefreshDescAndButtom and the gem summon buttons read the
    /// index.
    /// </summary>
    private int m_DiamondNowClickDataIndex = 0;
    private int m_DiamondNowClickDataGUID = -1;
    public void SetDiamondNowClickID(int ClickID)
    {
        if (ClickID < 0)
        {
            return;
        }
        m_DiamondNowClickDataIndex = ClickID;
    }

    /// <summary>
    /// Gem data index whose upgrade button was pressed last; -1 until one is pressed, and
    /// AutoClickSlotAfterBuyUpgrade ignores -1.
    /// </summary>
    private int m_DiamondNowUpgradeClickID = -1;

    /// <summary>
    /// Index last highlighted by RefreshDiamondSelectContent, used to skip repeated refreshes of
    /// the same index.
    /// </summary>
    int m_DiamondLastClickID = -1;

    /// <summary>
    /// Highlights the slot whose GUID equals m_DiamondNowClickDataGUID and clears every other
    /// highlight. It returns early with no slots, with the same index as last time, or when no slot
    /// has that GUID.
    /// </summary>
    void RefreshDiamondSelectContent()
    {
        if (m_DiamondListItems == null || m_DiamondListItems.Count == 0)
        {
            return;
        }
        if (m_DiamondLastClickID == m_DiamondNowClickDataIndex)
        {
            return;
        }

        if (m_DiamondNowClickDataIndex >= m_DiamondListItems.Count)
        {
            m_DiamondNowClickDataIndex = 0;
        }
        int iTempID = m_DiamondListItems.FindIndex(r => r.m_GUID.Equals(m_DiamondNowClickDataGUID));
        if (iTempID < 0 || iTempID >= m_DiamondListItems.Count)
        {
            return;
        }

        foreach (cUI_SummonByMoneySlot slot in m_DiamondListItems)
        {
            slot.SetSelectContentVisible(false);
        }

        m_DiamondListItems[iTempID].SetSelectContentVisible(true);
        m_DiamondLastClickID = m_DiamondNowClickDataIndex;
    }

    /// <summary>
    /// Opens the gem tab on a given entry. It collects data again, builds slots if none exist, and
    /// switches the toggle group to Gem, which runs the tab refresh. It then finds the entry's
    /// index (0 if absent) and turns the widths of the slots before it into a scroll value. For
    /// example, two normal slots of 100 before it in 500 of content give 200 / 500 = 0.4. The menu
    /// is opened if it is not already active.
    /// </summary>
    public void ScrollDiamondSlot(S_ItemMall_Tmp itemMallTmp)
    {
        CollectGachaDataAll();

        List<S_ItemMall_Tmp> newCollectData = m_SummonData[(int)ENUM_SummonType.Gem].m_TempShowData;

        CreateDiamondSlot();
        m_TagToggleButtonGroup.SelectedIndex = (int)ENUM_SummonType.Gem;
        OnTagToggleButtonGroupChange(m_TagToggleButtonGroup);

        int SelectItemIndex = m_SummonData[(int)ENUM_SummonType.Gem].m_TempShowData.FindIndex(x => x.GetGUID().Equals(itemMallTmp.GetGUID()));
        if (SelectItemIndex == -1)
            SelectItemIndex = 0;

        float fCurPosXOffset = 0.0f;
        for (int i = 0; i < SelectItemIndex; i++)
        {
            var Data2 = m_SummonData[(int)ENUM_SummonType.Gem].m_TempShowData[i];
            if (Data2.MaxBuyCount > 0)
            {
                fCurPosXOffset += m_DiamondBigButtonX;
            }
            else
            {
                fCurPosXOffset += m_DiamondButtonX;
            }
        }

        m_DiamondNowClickDataGUID = itemMallTmp.GetGUID();
        m_DiamondNowClickDataIndex = SelectItemIndex;
        m_ScrollableAreaDiamondList.Value = fCurPosXOffset / m_ScrollableAreaDiamondList.ContentLength;
        SetSelectDiamondSlotIDByGUID(m_DiamondNowClickDataGUID);

        if (gameObject.activeInHierarchy == false)
        {
            OpenEX();
        }
    }

    /// <summary>
    /// Finds the clicked slot by transform, looks up its GUID in the gem list to get the data
    /// index, and stores both. Then it refreshes the description, buttons and highlight, and pulses
    /// the buttons.
    /// </summary>
    private void OnDiamondSlotButtonClick(tk2dUIItem uiItem)
    {
        int i = 0;
        foreach (cUI_SummonByMoneySlot slot in m_DiamondListItems)
        {
            if (uiItem.transform.IsChildOf(slot.m_Base.transform))
            {
                break;
            }
            ++i;
        }
        cUI_SummonByMoneySlot pDiamondSlot = m_DiamondListItems[i];
        if (pDiamondSlot == null)
        {
            return;
        }

        List<S_ItemMall_Tmp> dataList = m_SummonData[(int)ENUM_SummonType.Gem].m_TempShowData;

        if (dataList == null || dataList.Count == 0)
        {
            return;
        }

        int iFinalDataIndex = dataList.FindIndex(r => r.GUID.Equals(pDiamondSlot.m_GUID));
        if (iFinalDataIndex < 0 || iFinalDataIndex >= dataList.Count)
        {
            return;
        }

        m_DiamondNowClickDataGUID = pDiamondSlot.m_GUID;
        m_DiamondNowClickDataIndex = iFinalDataIndex;
        Singleton<GUISummon>.instance.RefreshDescAndButtom();
        RefreshDiamondSelectContent();

        ScaleButton();
    }

    /// <summary>
    /// Gem version of the upgrade prompt. The clicked slot's position in m_DiamondListItems is used
    /// directly as the gem data index, which relies on slots and data sharing one order. The offer
    /// is a single fixed item-mall entry.
    /// </summary>
    private void DiamondOnSlotUpgradeButtonClick(tk2dUIItem uiItem)
    {
        int i = 0;
        int theItemIndex = -1;
        foreach (cUI_SummonByMoneySlot slot in m_DiamondListItems)
        {
            if (uiItem.transform.IsChildOf(slot.m_Base.transform))
            {
                theItemIndex = i;
                break;
            }
            ++i;
        }

        S_ItemMall_Tmp curData = m_SummonData[(int)ENUM_SummonType.Gem].m_TempShowData[theItemIndex];
        if (curData == null)
        {
            return;
        }
        m_DiamondNowUpgradeClickID = theItemIndex;

        S_ItemMall_Tmp itemMallToUpgrade = null;
        itemMallToUpgrade = GameDataDB.ItemMallDB.GetData(2109);
        if (itemMallToUpgrade == null)
        {
            return;
        }

        int iCost = itemMallToUpgrade.Price;
        if (itemMallToUpgrade.DiscountPrice != -1)
        {
            iCost = itemMallToUpgrade.DiscountPrice;
        }
        int iLvCount = 4;

        Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(103), string.Empty));
        Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(3104), iCost, Mit2DUtility.GetMoneyStringByType(itemMallToUpgrade.MoneyType), iLvCount));
        Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnDiamondUpgradeOKClick);
        Singleton<GUIOKCancelBox>.instance.OpenEX();
    }

    /// <summary>
    /// Checks the stored gem index again, recomputes the fixed offer's cost with the same discount
    /// rule, sends the store prompt when points fall short of a positive cost, and otherwise sends
    /// one purchase of that offer.
    /// </summary>
    protected void OnDiamondUpgradeOKClick(tk2dUIItem uiItem)
    {
        if (m_DiamondNowUpgradeClickID < 0 || m_DiamondNowUpgradeClickID >= m_SummonData[(int)ENUM_SummonType.Gem].m_TempShowData.Count)
        {
            return;
        }

        S_ItemMall_Tmp curData = m_SummonData[(int)ENUM_SummonType.Gem].m_TempShowData[m_DiamondNowUpgradeClickID];
        if (curData == null)
        {
            return;
        }

        S_ItemMall_Tmp itemMallToUpgrade = null;
        itemMallToUpgrade = GameDataDB.ItemMallDB.GetData(2109);
        if (itemMallToUpgrade == null)
        {
            return;
        }

        int iCost = itemMallToUpgrade.Price;
        if (itemMallToUpgrade.DiscountPrice != -1)
        {
            iCost = itemMallToUpgrade.DiscountPrice;
        }

        if (iCost > 0)
        {
            if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < iCost)
            {
                // go to IAP
                Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUISummon>.instance);
                Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
                Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
                Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
                Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
                Singleton<GUIOKCancelBox>.instance.OpenEX();
                return;
            }
        }

        JsonSlot_ItemMall.ItemMallBuy(2109, 1, 0);
    }

    /// <summary>
    /// Moves the gem selection to the index whose upgrade was bought and takes its GUID, then
    /// refreshes the description and buttons before the highlight.
    /// </summary>
    public void AutoClickSlotAfterBuyUpgrade()
    {
        if (m_DiamondNowUpgradeClickID == -1)
        {
            return;
        }

        m_DiamondNowClickDataIndex = m_DiamondNowUpgradeClickID;
        m_DiamondNowClickDataGUID = m_SummonData[(int)ENUM_SummonType.Gem].m_TempShowData[m_DiamondNowClickDataIndex].GUID;
        Singleton<GUISummon>.instance.RefreshDescAndButtom();
        RefreshDiamondSelectContent();
    }

    /// <summary>
    /// Queues one result. For anything except a gift box, the first time a GUID is seen a citizen
    /// dialogue is queued and the GUID is recorded, so later copies of the same citizen add no
    /// dialogue.
    /// </summary>
    public void AddSummonResultData(ENUM_GachaType gachaType, int GUID, int gachaLv)
    {
        SummonResultData data = new SummonResultData();
        data.gachaType = gachaType;
        data.GUID = GUID;
        data.gachaLv = gachaLv;
        m_ResultDataList.Add(data);

        if (gachaType != ENUM_GachaType.ENUM_GachaType_GiftBox)
        {
            if (!Project2App.instance.m_GameDataManager.m_GameSystemData.IsInSummonedCitizen(GUID))
            {
                // Show Dialogue for new character.
                Singleton<GUIDialogue>.instance.AddCitizenDialogue(GUID);
                Project2App.instance.m_GameDataManager.m_GameSystemData.AddSummonedCitizen(GUID);
            }
        }
    }

    /// <summary>
    /// Records the number of queued results in m_FinalSummonTimes before showing the first one. An
    /// empty queue is only logged, so ShowNextSummonResult goes straight to its finish branch.
    /// </summary>
    public void StartSummonResultShow()
    {
        if (m_ResultDataList.Count <= 0)
        {
            Mit2DUtility.DebugErrorLogForUnityEditor("m_ResultDataList 資料數量錯誤");
        }

        m_FinalSummonTimes = m_ResultDataList.Count;

        ShowNextSummonResult();
    }

    /// <summary>
    /// Shows the front result, or finishes when the queue is empty. It is called from
    /// StartSummonResultShow, once after a delay by SkipOneSummon, and repeatedly by SkipAllSummon
    /// until the finish branch cancels the repeat.
    /// </summary>
    public void ShowNextSummonResult()
    {
        // While the result menu is up, plays a sound and reselects the slot for the current
        // template. For soul entries that goes through SetSelectSlotIDByGUID, which maps to the
        // entry for the current building and soul gacha level.
        if (Singleton<GUISummonResult>.instance.gameObject.activeInHierarchy)
        {
            Project2App.PlaySoundEffectOneShotByGUID(20111);
            Singleton<GUISummon>.instance.SetSelectSlotIDByGUID(m_NowItemMallTemplate.GetGUID());
        }

        // Finishing clears the continuous flag, unlocks the menu buttons, closes the animation,
        // opens and unlocks the result menu and cancels any repeat. If fewer results came back
        // than were asked for, it shows one message when citizen space is full and another
        // otherwise. For example, 10 asked and 7 queued shows one of these; 10 and 10 shows
        // nothing unless the ticket shortage flag is set.
        if (m_ResultDataList.Count <= 0)
        {
            m_ContinuousSummon = false;

            SetButtonEnable(true);
            if (Singleton<GUISummonAni>.instance.gameObject.activeInHierarchy)
            {
                Singleton<GUISummonAni>.instance.Close();
            }
            if (!Singleton<GUISummonResult>.instance.gameObject.activeInHierarchy)
            {
                Singleton<GUISummonResult>.instance.Open();
            }
            Singleton<GUISummonResult>.instance.SetButtonEnable(true);

            if (IsInvoking("ShowNextSummonResult"))
            {
                CancelInvoke("ShowNextSummonResult");
            }

            if (m_FinalSummonTimes != m_TotalSummonTimes)
            {
                if (Project2App.instance.roleSystem.GetRoleData().GetCitizenRemainingSpace() <= 0)
                {
                    Singleton<GUIMessageFadeBar>.instance.ShowMessage(GameDataDB.StrID(146));
                }
                else
                {
                    Singleton<GUIMessageFadeBar>.instance.ShowMessage(GameDataDB.StrID(141));
                }
            }
            else if (m_TicketSummonNoEnoughSpace)
            {
                Singleton<GUIMessageFadeBar>.instance.ShowMessage(GameDataDB.StrID(146));
                m_TicketSummonNoEnoughSpace = false;
            }
            return;
        }

        // During a continuous summon, the displayed balance drops by one summon's cost per shown
        // result instead of jumping at once. Soul uses the price captured by GetSoulCost at the
        // current list index, gems use m_DiamondCost, and tickets lower the held count, write it
        // into the item data and redraw the ticket list.
        if (m_ContinuousSummon)
        {
            if (m_Type == ENUM_SummonType.Soul)
            {
                m_OriginalSoulPoint -= m_SoulCost[m_SoulDynamicListController.m_NowClickID];
                UpdateSPNumber(m_OriginalSoulPoint);
            }
            else if (m_Type == ENUM_SummonType.Gem)
            {
                m_OriginalDiamondPoint -= m_DiamondCost;
                UpdateItemMallPointNumber(m_OriginalDiamondPoint);
            }
            else if (m_Type == ENUM_SummonType.Ticket)
            {
                S_ItemData itemData = Project2App.instance.roleSystem.GetRoleData().GetItemData_ByItemDBFID(m_TicketItemGUID);
                m_OriginalTiekct--;
                itemData.count = m_OriginalTiekct;
                m_TicketDynamicListController.RefreshAllListObject();
            }
        }

        // The front result goes to the result menu now, and to the animation below only if the
        // animation is open.
        SummonResultData data = m_ResultDataList[0];
        Singleton<GUISummonResult>.instance.AddSummonGUID(data.gachaType, data.GUID);

        // Update Soul Lv
        if (m_Type == ENUM_SummonType.Soul)
        {
            // The soul gacha level is taken from each result as it is shown, so the level moves
            // forward one result at a time.
            Project2App.instance.roleSystem.GetRoleData().baseRoleData.gachaLv_SP = data.gachaLv;
        }

        if (Singleton<GUISummonAni>.instance.gameObject.activeInHierarchy)
        {
            Singleton<GUISummonAni>.instance.PlaySummonAni(data.gachaType, data.GUID);
            Singleton<GUISummonAni>.instance.SetButtonEnable(true);
        }

        // Removed only after it has been shown; the next call takes the following result.
        m_ResultDataList.RemoveAt(0);
    }

    public void SkipOneSummon()
    {
        // Shows the next result after one second.
        Invoke("ShowNextSummonResult", 1.0f);
    }

    public void SkipAllSummon()
    {
        // Shows the remaining results every half second behind the result menu instead of the
        // animation. The finish branch of ShowNextSummonResult cancels the repeat once the queue
        // is empty.
        InvokeRepeating("ShowNextSummonResult", 0.5f, 0.5f);
        Singleton<GUISummonAni>.instance.Close();
        Singleton<GUISummonResult>.instance.Open();
    }

    /// <summary>
    /// The order matters here. Slot widths come from the templates' colliders. Per-type data and
    /// filters are created before any list reads them. Then button labels and handlers are wired,
    /// the list controllers cache their first selection, all types are collected, and the current
    /// tab is applied with m_FirstOpen already set.
    /// </summary>
    protected virtual void Awake()
    {
        m_GoodsContentOriPos = m_GoodsContent.transform.localPosition;
        m_DiamondButtonX = m_DiamondListItemRefObj.GetComponent<BoxCollider>().size.x + m_DiamondSpacingX;
        m_DiamondBigButtonX = m_DiamondListItemRefObj_Big.GetComponent<BoxCollider>().size.x + m_DiamondSpacingX;

        for (int i = 0; i < m_SummonData.Length; i++)
        {
            m_SummonData[i] = new S_SummonData();
        }
        for (int i = 0; i < m_Filter.Length; i++)
        {
            m_Filter[i] = new S_SummonFilter();
        }

        for (int i = 0; i < m_SummonButton.Length; i++)
        {
            m_SummonButton[i].m_ContinuousSummonText.text = GameDataDB.StrID(3105);
            m_SummonButton[i].m_SummonText.text = GameDataDB.StrID(3106);
        }
        m_SummonButton[0].m_SummonButton.OnClickUIItem += OnSoulSummonButtonClick;
        m_SummonButton[0].m_ContinuousSummonButton.OnClickUIItem += OnSoulContinuousSummonButtonClick;
        m_SummonButton[1].m_SummonButton.OnClickUIItem += OnGemSummonButtonClick;
        m_SummonButton[1].m_ContinuousSummonButton.OnClickUIItem += OnGemContinuousSummonButtonClick;
        m_SummonButton[2].m_SummonButton.OnClickUIItem += OnTicketSummonButtonClick;
        m_SummonButton[2].m_ContinuousSummonButton.OnClickUIItem += OnTicketContinuousSummonButtonClick;

        m_SoulDynamicListController.Init();
        m_SoulDynamicListController.SetLeftArrowVisible(false);
        m_SoulDynamicListController.SetRightArrowVisible(false);
        // The right arrow starts visible only if a page follows the current one; page 0 shows it
        // whenever that page count is above 1.
        if (m_SoulDynamicListController.m_NowPage + 1 < (int)ENUM_SummonPageCount.ENUM_SummonPageCount_SoulGify)
        {
            m_SoulDynamicListController.SetRightArrowVisible(true);
        }

        m_TicketDynamicListController.Init();

        CollectGachaDataAll();

        m_propContScript = m_propertyContent.GetComponent<GUIPropertyContent>();
        m_propContScript.m_DiamondAddBtn.OnClickUIItem += OnItemMallAddButtonClick;

        m_GoIntensifyButton.OnClickUIItem += OnGoIntensifyButtonClick;

        m_FirstOpen = true;
        OnTagToggleButtonGroupChange(m_TagToggleButtonGroup);
    }

    /// <summary>
    /// Labels the tabs with consecutive string IDs from 3115, one per summon type. Anchors the
    /// corner and centre anchors to the GUI camera and sizes the full-screen backgrounds, input
    /// mask, title, dial area and black mask from the UI screen size.
    /// </summary>
    void Start()
    {
        InitPos();

        m_CloseButton.OnClickUIItem += OnCloseButtonClick;
        m_ReturnButton.OnClickUIItem += OnReturnButtonClick;
        m_TagToggleButtonGroup.OnChange += OnTagToggleButtonGroupChange;

        for (int i = 0; i < (int)ENUM_SummonType.MAX; i++)
        {
            m_TagToggleButtonGroup.ToggleBtns[i].transform.Find("Text").GetComponent<TextMesh>().text = GameDataDB.StrID(3115 + i);
        }

        Camera camera = Project2App.instance.mit2DSystem.GetGUICamera().ScreenCamera;
        m_CameraAnchorUpperLeft.AnchorCamera = camera;
        m_CameraAnchorUpperRight.AnchorCamera = camera;
        m_CameraAnchorMiddleCenter.AnchorCamera = camera;

        m_TitleText.text = GameDataDB.StrID(3107);

        m_NeedLvText.gameObject.SetActive(false);

        BoxCollider coll = m_InputMaskCollider.GetComponent<BoxCollider>();
        coll.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1.0f);

        m_BG_Left.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() / 2.0f, SpriteHelper.GetScreenHeightForUI());
        m_BG_Right.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() / 2.0f, SpriteHelper.GetScreenHeightForUI());

        m_Title1Sprite.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() * 0.8f, m_Title1Sprite.dimensions.y);

        m_DialArea.size = new Vector2(SpriteHelper.GetScreenWidthForUI(), m_DialArea.size.y);
        m_BlackMask.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI());

        m_CallCitizenList = false;
        // A negative cached barrack citizen count is treated as not yet set, so it is filled once
        // before any close message compares against it.
        if (Mit2DUtility.m_LastBarrackCitizenCount < 0)
        {
            Mit2DUtility.InitAssignedCitizenCount();
        }
    }

    /// <summary>
    /// Scroll handlers are added while the menu is enabled and removed in OnDisable, so the pair
    /// stays balanced and enabling again does not add them twice.
    /// </summary>
    void OnEnable()
    {
        m_SoulDynamicListController.m_ScrollableArea.OnScroll += m_SoulDynamicListController.OnScroll;
        m_TicketDynamicListController.m_ScrollableArea.OnScroll += m_TicketDynamicListController.OnScroll;
    }

    void OnDisable()
    {
        m_SoulDynamicListController.m_ScrollableArea.OnScroll -= m_SoulDynamicListController.OnScroll;
        m_TicketDynamicListController.m_ScrollableArea.OnScroll -= m_TicketDynamicListController.OnScroll;
    }

    #region public 函数
    /// <summary>
    /// Activates the menu first. After the first open it also collects data again, rebuilds slots
    /// by building level and closes any animation or result menu left open. It refreshes the
    /// description and buttons before the base open.
    /// </summary>
    public override void OpenEX()
    {
        gameObject.SetActive(true);
        if (m_FirstOpen == false)
        {
            CollectGachaDataAll();
            RefreshSlotAllByBuildingLv();

            Singleton<GUISummonAni>.instance.Close();
            Singleton<GUISummonResult>.instance.Close();
        }
        RefreshDescAndButtom();
        base.OpenEX();
    }

    /// <summary>
    /// Switches background music, locks map input while the menu is up (Close releases it), applies
    /// the current type and shows current balances. It then resets the top-level buttons to Close
    /// shown and Return hidden, and clears both next-menu flags.
    /// </summary>
    public override void Open()
    {
        Project2App.instance.PlayBGMusicByGUID(10011);

        Project2App.instance.mapManager.AddLockInputMenuList(gameObject);
        RefreshUIForType();
        UpdatePropertyValue();

        base.Open();

        ShowMoneyTop(false);

        m_CloseButton.gameObject.SetActive(true);
        m_ReturnButton.gameObject.SetActive(false);

        m_CallStore = false;
        m_CallCitizenList = false;
    }

    /// <summary>
    /// Ends the first-open phase, so later OpenEX calls do the full data refresh.
    /// </summary>
    public override void OpenDone()
    {
        base.OpenDone();
        m_FirstOpen = false;
    }

    /// <summary>
    /// Undoes what a summon may have changed: panel position, tag and background visibility, slot
    /// and scroll enables, list tweens, level-up effects and rotation animations. It then releases
    /// the input lock, restores music, unloads character textures and opens the citizen list or the
    /// store if a flag asked for it; the citizen list wins if both are set.
    /// </summary>
    public override void Close()
    {
        base.Close();

        // Reset CloseButton enable here in case close before OpenDone.
        m_CloseButton.enabled = true;

        m_GoodsContent.transform.localPosition = m_GoodsContentOriPos;

        RefreshUIForRefreshPos(true);
        AllDiamondSlotSetEnable(true);
        m_SoulDynamicListController.AllSlotSetEnable(true);
        m_TicketDynamicListController.AllSlotSetEnable(true);
        HOTween.Kill(m_SoulDynamicListController.m_ScrollableArea.name);
        HOTween.Kill(m_TicketDynamicListController.m_ScrollableArea.name);
        m_SoulDynamicListController.DisableLvUpEffect();

        PauseAni(true);

        Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);
        Project2App.instance.PlayBGMusicByGUID(10010);

        Project2App.instance.m_TextureManager.UnLoadTexture(BrabeRix.ENUM_TextureType.ENUM_TextureType_Character);

        if (m_CallCitizenList)
        {
            Singleton<GUICitizenListNew_Full>.instance.OpenEX();
        }
        else if (m_CallStore)
        {
            Singleton<GUIItemMall>.instance.GoToGoods(1);
        }
    }

    /// <summary>
    /// Blocks further clicks on Close until Close turns the button back on.
    /// </summary>
    public override void CloseEX()
    {
        base.CloseEX();
        m_CloseButton.enabled = false;
    }

    /// <summary>
    /// Marks the citizen list as the next menu, then closes so Close opens it.
    /// </summary>
    public void CloseAndCallCitizenList()
    {
        m_CallCitizenList = true;
        CloseEX();
    }

    /// <summary>
    /// Closes directly and opens the citizen list, without going through the call flag.
    /// </summary>
    public void OnGoIntensifyButtonClick(tk2dUIItem uiItem)
    {
        Close();
        Singleton<GUICitizenListNew_Full>.instance.OpenEX();
    }

    /// <summary>
    /// Locks or unlocks Close, Return and the currency panel. Each summon handler locks first and
    /// unlocks again only if its attempt returns false.
    /// </summary>
    public void SetButtonEnable(bool bEnable)
    {
        m_CloseButton.enabled = bEnable;
        m_ReturnButton.enabled = bEnable;
        m_propContScript.SetEnable(bEnable);
    }

    /// <summary>
    /// Pauses, or restarts from the start, the rotation tweens of soul and gem slots by each slot's
    /// tween name; ticket slots are not included.
    /// </summary>
    public void PauseAni(bool bPause)
    {
        foreach (cUI_SummonByMoneySlot slot in m_SoulDynamicListController.m_SlotList)
        {
            string name = slot.m_RotateAniName;
            if (bPause)
            {
                HOTween.Pause(name);
            }
            else
            {
                HOTween.Restart(name);
            }
        }

        foreach (cUI_SummonByMoneySlot slot in m_DiamondListItems)
        {
            string name = slot.m_RotateAniName;
            if (bPause)
            {
                HOTween.Pause(name);
            }
            else
            {
                HOTween.Restart(name);
            }
        }
    }
    #endregion

    #region private 函数

    /// <summary>
    /// 依照條件把 FSItemMallTemplate 放到 m_CollectData 裡.
    /// </summary>
    private void CollectGachaDataAll()
    {
        // Soul, Gem, Ticket in that order. Only the Gem pass resets m_GachaNewbieFreeCount.
        CollectGachaData(ENUM_SummonType.Soul);
        CollectGachaData(ENUM_SummonType.Gem);
        CollectGachaData(ENUM_SummonType.Ticket);
    }

    /// <summary>
    /// Scans the whole item-mall table and keeps entries that pass each test in turn. The GUID must
    /// be 100 to 999, and the service type must be from AddSubCitizenMax up to but not including
    /// Upgrade. The money type must match the summon type. Ticket entries above TenPull are kept
    /// only if their item is held, and until the gacha guide has played, gem entries must be
    /// Gacha_IM.
    /// </summary>
    private void CollectGachaData(ENUM_SummonType emType)
    {
        m_SummonData[(int)emType].m_CollectData.Clear();

        if (emType == ENUM_SummonType.Gem)
        {
            m_GachaNewbieFreeCount = 0;
        }

        int iItemMallTotalCount = GameDataDB.ItemMallDB.GetDataSize();
        // Rewinds the table cursor so GetDataByOrder starts from the first entry; GetDataSize
        // bounds the loop to one full pass.
        GameDataDB.ItemMallDB.ResetByOrder();
        for (int i = 0; i < iItemMallTotalCount; i++)
        {
            S_ItemMall_Tmp pItemMallTemplate = GameDataDB.ItemMallDB.GetDataByOrder();

            if (pItemMallTemplate.GUID < 100 || pItemMallTemplate.GUID > 999)
            {
                continue;
            }

            if (pItemMallTemplate.ServiceType < ENUM_ItemMallServiceType.ENUM_IMService_AddSubCitizenMax || pItemMallTemplate.ServiceType >= ENUM_ItemMallServiceType.ENUM_IMService_Upgrade)
            {
                continue;
            }

            if (!CheckSummonMoneyType(emType, pItemMallTemplate.MoneyType))
            {
                continue;
            }

            if (emType == ENUM_SummonType.Ticket)
            {
                // Ticket entries at or below ENUM_Coupon.TenPull are kept even when no ticket is
                // held.
                if (pItemMallTemplate.GUID > (int)ENUM_Coupon.TenPull)
                {
                    S_ItemData itemData = Project2App.instance.roleSystem.GetRoleData().GetItemData_ByItemDBFID(pItemMallTemplate.RelationGUID);
                    if (itemData == null || itemData.count <= 0)
                    {
                        continue;
                    }
                }
            }

            if (emType == ENUM_SummonType.Gem)
            {
                if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(Cst.ENUM_USER_GUIDE.GACHA))
                {
                    if (pItemMallTemplate.ServiceType != ENUM_ItemMallServiceType.ENUM_IMService_Gacha_IM)
                    {
                        continue;
                    }
                }
            }

            // Counted on whichever pass keeps the entry; the reset happens only on the Gem pass.
            if (pItemMallTemplate.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_Gacha_IMNewbieFree)
            {
                m_GachaNewbieFreeCount++;
            }

            m_SummonData[(int)emType].m_CollectData.Add(pItemMallTemplate);
        }
    }

    /// <summary>
    /// Shows only the current type's button group and scroll area and stops level-up effects. It
    /// then runs the type's setup: InitDiamondUI for Gem, or selecting the first held ticket for
    /// Ticket.
    /// </summary>
    private void RefreshUIForType()
    {
        foreach (GameObject gameObject in m_SummonButtonContent)
        {
            gameObject.SetActive(false);
        }

        switch (m_Type)
        {
        case ENUM_SummonType.Soul:
        case ENUM_SummonType.Gem:
        case ENUM_SummonType.Ticket:
            m_SummonButtonContent[(int)m_Type].SetActive(true);
            break;
        }

        m_SoulDynamicListController.DisableLvUpEffect();
        switch (m_Type)
        {
        case ENUM_SummonType.Soul:
            m_SoulDynamicListController.m_ScrollableArea.gameObject.SetActive(true);
            m_ScrollableAreaDiamondList.gameObject.SetActive(false);
            m_TicketDynamicListController.m_ScrollableArea.gameObject.SetActive(false);
            break;
        case ENUM_SummonType.Gem:
            m_SoulDynamicListController.m_ScrollableArea.gameObject.SetActive(false);
            m_ScrollableAreaDiamondList.gameObject.SetActive(true);
            m_TicketDynamicListController.m_ScrollableArea.gameObject.SetActive(false);
            InitDiamondUI();
            break;
        case ENUM_SummonType.Ticket:
            m_SoulDynamicListController.m_ScrollableArea.gameObject.SetActive(false);
            m_ScrollableAreaDiamondList.gameObject.SetActive(false);
            m_TicketDynamicListController.m_ScrollableArea.gameObject.SetActive(true);
            m_TicketDynamicListController.SelectSlotWithTicket();
            break;
        }
    }

    /// <summary>
    /// Soul pairs with SP, Gem with item mall points and Ticket with coupons; any other pair
    /// returns false.
    /// </summary>
    public static bool CheckSummonMoneyType(ENUM_SummonType summonType, ENUM_MoneyType moneyType)
    {
        switch (summonType)
        {
        case ENUM_SummonType.Soul:
            if (moneyType == ENUM_MoneyType.ENUM_MoneyType_SP)
            {
                return true;
            }
            break;
        case ENUM_SummonType.Gem:
            if (moneyType == ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint)
            {
                return true;
            }
            break;
        case ENUM_SummonType.Ticket:
            if (moneyType == ENUM_MoneyType.ENUM_MoneyType_Coupon)
            {
                return true;
            }
            break;
        }
        return false;
    }

    /// <summary>
    /// Picks the selected template for the current type from the matching list and index. It shows
    /// the template's description and, for gems, writes both prices, then pulses the buttons and
    /// sets their enabled state. Last, it totals held tickets over every filtered ticket entry and
    /// shows the ticket badge only when the total is positive.
    /// </summary>
    public void RefreshDescAndButtom()
    {
        switch (m_Type)
        {
        case ENUM_SummonType.Soul:
            m_NowItemMallTemplate = m_SoulDynamicListController.m_DisplayData[m_SoulDynamicListController.m_NowClickID];
            break;
        case ENUM_SummonType.Gem:
            m_NowItemMallTemplate = m_SummonData[(int)ENUM_SummonType.Gem].m_TempShowData[m_DiamondNowClickDataIndex];
            break;
        case ENUM_SummonType.Ticket:
            m_NowItemMallTemplate = m_TicketDynamicListController.m_DisplayData[m_TicketDynamicListController.m_NowClickID];
            break;
        }

        if (m_NowItemMallTemplate == null)
        {
            Debug.Log("m_NowItemMallTemplate == null");
            return;
        }

        // Desc
        m_DescText.UnwrappedText = string.Empty;
        // Gem prices are written inside this block, so they update only for templates with a
        // description.
        if (m_NowItemMallTemplate.Note_CH != null)
        {
            m_DescText.UnwrappedText = m_NowItemMallTemplate.Note_CH;
            m_DescText.NeedsLayout = true;
            m_DescText.ForceUpdate();

            if (m_Type == ENUM_SummonType.Gem)
            {
                // The continuous price is m_TimesMax times the single price; for example, 300
                // shows 3000. A single price of 0 shows a fixed string instead of the number.
                m_SummonButton[(int)m_Type].m_ContinuousPriceText.text = (m_NowItemMallTemplate.Price * m_TimesMax).ToString();
                if (m_NowItemMallTemplate.Price == 0)
                {
                    m_SummonButton[(int)m_Type].m_PriceText.text = GameDataDB.StrID(183);
                }
                else
                {
                    m_SummonButton[(int)m_Type].m_PriceText.text = m_NowItemMallTemplate.Price.ToString();
                }
            }
        }

        ScaleButton();

        int ticketMaxCount = 0;
        foreach (S_ItemMall_Tmp itemMallTemp in m_SummonData[(int)ENUM_SummonType.Ticket].m_TempShowData)
        {
            S_ItemData itemData = Project2App.instance.roleSystem.GetRoleData().GetItemData_ByItemDBFID(itemMallTemp.RelationGUID);
            if (itemData == null)
            {
                continue;
            }
            ticketMaxCount += itemData.count;
        }
        m_TicketCountText.text = string.Format("{0:N0}", ticketMaxCount);
        m_TicketCountSprite.gameObject.SetActive(false);
        if (ticketMaxCount > 0)
        {
            m_TicketCountSprite.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Disables both buttons of the current type and scales them to 1.1 × 1.2 over 0.1 s; the
    /// single button's tween calls OnScaleComplete to scale back. RefreshSummonButton then sets
    /// each button's enabled state, after the disable above.
    /// </summary>
    public void ScaleButton()
    {
        m_SummonButton[(int)m_Type].m_ContinuousSummonButton.enabled = false;
        m_SummonButton[(int)m_Type].m_SummonButton.enabled = false;
        iTween.ScaleTo(m_SummonButton[(int)m_Type].m_ContinuousSummonButton.gameObject, iTween.Hash("x", 1.1f, "y", 1.2f, "time", 0.1f, "easetype", iTween.EaseType.linear));
        iTween.ScaleTo(m_SummonButton[(int)m_Type].m_SummonButton.gameObject, iTween.Hash("x", 1.1f, "y", 1.2f, "time", 0.1f, "easetype", iTween.EaseType.linear,
        "oncomplete", "OnScaleComplete", "oncompletetarget", gameObject));
        RefreshSummonButton();
    }

    /// <summary>
    /// Called by iTween through the oncomplete hook set in ScaleButton; scales both buttons back to
    /// 1 over 0.1 s.
    /// </summary>
    public void OnScaleComplete()
    {
        iTween.ScaleTo(m_SummonButton[(int)m_Type].m_ContinuousSummonButton.gameObject, iTween.Hash("x", 1.0f, "y", 1.0f, "time", 0.1f, "easetype", iTween.EaseType.linear));
        iTween.ScaleTo(m_SummonButton[(int)m_Type].m_SummonButton.gameObject, iTween.Hash("x", 1.0f, "y", 1.0f, "time", 0.1f, "easetype", iTween.EaseType.linear));
    }

    /// <summary>
    /// Both buttons start disabled and are enabled by money type. The level needed is the GUID's
    /// last digit plus one; for example, GUID 347 gives 8. An SP entry enables both once the soul
    /// gacha level reaches it. A coupon entry enables both when at least one of its item is held.
    /// </summary>
    public void RefreshSummonButton()
    {
        if (m_NowItemMallTemplate == null)
        {
            return;
        }

        int iGachaLv_IM = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gachaLv_IM;
        int iGachaLv_SP = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gachaLv_SP;
        int iLevelStick = (m_NowItemMallTemplate.GetGUID() % m_TimesMax) + 1;

        m_SummonButton[(int)m_Type].SetContinuousSummonButtonEnable(false);
        m_SummonButton[(int)m_Type].SetSummonButtonEnable(false);
        switch (m_NowItemMallTemplate.MoneyType)
        {
        case ENUM_MoneyType.ENUM_MoneyType_SP:
            if (iGachaLv_SP >= iLevelStick)
            {
                m_SummonButton[(int)m_Type].SetContinuousSummonButtonEnable(true);
                m_SummonButton[(int)m_Type].SetSummonButtonEnable(true);
            }
            break;
        case ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint:
            // An item-mall entry enables the single button at the gem level or when MaxBuyCount is
            // 0 or more. A free entry hides the continuous button and disables the single one when
            // its GUID is NewbieFree plus the current progress. A paid entry enables continuous
            // only when points exceed ten times the price; for example, price 300 needs more than
            // 3000.
            if (iGachaLv_IM >= iLevelStick || m_NowItemMallTemplate.MaxBuyCount >= 0)
            {
                m_SummonButton[(int)m_Type].SetSummonButtonEnable(true);

                m_SummonButton[(int)m_Type].m_ContinuousSummonButton.gameObject.SetActive(true);
                if (m_NowItemMallTemplate.Price <= 0)
                {
                    m_SummonButton[(int)m_Type].m_ContinuousSummonButton.gameObject.SetActive(false);
                    if (m_NowItemMallTemplate.GetGUID() == ((int)ENUM_Gacha.NewbieFree) + Project2App.instance.roleSystem.GetRoleData().tempRoleData.gachaNewbieFreeProgress)
                    {
                        m_SummonButton[(int)m_Type].SetSummonButtonEnable(false);
                    }
                }
                else if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() > m_NowItemMallTemplate.Price * m_TimesMax)
                {
                    m_SummonButton[(int)m_Type].SetContinuousSummonButtonEnable(true);
                }
            }
            break;
        case ENUM_MoneyType.ENUM_MoneyType_Coupon:
            S_ItemData itemData = Project2App.instance.roleSystem.GetRoleData().GetItemData_ByItemDBFID(m_NowItemMallTemplate.RelationGUID);
            if (itemData != null)
            {
                if (itemData.count > 0)
                {
                    m_SummonButton[(int)m_Type].SetContinuousSummonButtonEnable(true);
                    m_SummonButton[(int)m_Type].SetSummonButtonEnable(true);
                }
            }
            break;
        }
    }

    /// <summary>
    /// Compares the balance for the entry's money type with Price × Count; for example, price 50,
    /// count 3 and 120 SP fails because 120 &lt; 150. On a shortfall it can show a message box for
    /// that currency. Cash reads as 0, so any positive cash cost fails, and a null template or null
    /// role data returns false.
    /// </summary>
    public bool CheckIsEnoughResources(S_ItemMall_Tmp sItemMallTemplete, int Count, bool bMessageBox)
    {
        if (sItemMallTemplete == null)
        {
            return false;
        }

        C_RoleDataEx Data = Project2App.instance.roleSystem.GetRoleData();
        if (Data == null)
        {
            return false;
        }

        int iCurrResource = 0;
        int iCost = sItemMallTemplete.Price * Count;
        switch (sItemMallTemplete.MoneyType)
        {
        case ENUM_MoneyType.ENUM_MoneyType_Gold:
            iCurrResource = Data.baseRoleData.gold;
            break;
        case ENUM_MoneyType.ENUM_MoneyType_SP:
            iCurrResource = Data.baseRoleData.sp;
            break;
        case ENUM_MoneyType.ENUM_MoneyType_Coupon:
            S_ItemData itemData = Data.GetItemData_ByItemDBFID(sItemMallTemplete.RelationGUID);
            if (itemData != null)
            {
                iCurrResource = itemData.count;
            }
            break;
        case ENUM_MoneyType.ENUM_MoneyType_Cash:

            break;
        case ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint:
            iCurrResource = Data.GetItemMallPoint();
            break;
        }

        if (iCurrResource < iCost)
        {
            if (bMessageBox)
            {
                switch (sItemMallTemplete.MoneyType)
                {
                case ENUM_MoneyType.ENUM_MoneyType_Gold:
                    Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(140), GameDataDB.StrID(132), ENUM_MessageBoxType.OK);
                    break;
                case ENUM_MoneyType.ENUM_MoneyType_SP:
                    Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(141), GameDataDB.StrID(132), ENUM_MessageBoxType.OK);
                    break;
                case ENUM_MoneyType.ENUM_MoneyType_Coupon:
                    Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(142), GameDataDB.StrID(132), ENUM_MessageBoxType.OK);
                    break;
                case ENUM_MoneyType.ENUM_MoneyType_Cash:
                    Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(143), GameDataDB.StrID(132), ENUM_MessageBoxType.OK);
                    break;
                case ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint:
                    Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(144), GameDataDB.StrID(132), ENUM_MessageBoxType.OK);
                    break;
                }
            }
            return false;
        }

        return true;
    }

    /// <summary>
    /// 取得連款可以執行的最大連款次數
    /// </summary>
    /// <returns>連款可執行的總次數</returns>
    public static int GetContinuousSummonMaxTimes(int ItemMallTemplateGUID, ENUM_SummonType emType)
    {
        S_ItemMall_Tmp Data = GameDataDB.ItemMallDB.GetData(ItemMallTemplateGUID);
        if (Data == null)
        {
            return 0;
        }

        int citizenMaxTimes = GUISummon.m_TimesMax;
        int iTotalContinuousHas = 0;
        // Soul and Gem give m_TimesMax. Tickets give the smallest of tickets held, free citizen
        // space and m_TimesMax; for example, 4 tickets and 7 spaces give 4. A missing ticket item
        // or an unknown GUID gives 0.
        switch (emType)
        {
        case ENUM_SummonType.Soul:
            iTotalContinuousHas = Mathf.Min(citizenMaxTimes, m_TimesMax);
            break;
        case ENUM_SummonType.Gem:
            iTotalContinuousHas = Mathf.Min(citizenMaxTimes, m_TimesMax);
            break;
        case ENUM_SummonType.Ticket:
            int iItemCount = 0;
            S_ItemData itemData = Project2App.instance.roleSystem.GetRoleData().GetItemData_ByItemDBFID(Data.RelationGUID);
            if (itemData != null)
            {
                iItemCount = itemData.count;
            }
            else
            {
                Mit2DUtility.DebugErrorLogForUnityEditor("無此道具");
                break;
            }
            citizenMaxTimes = Project2App.instance.roleSystem.GetRoleData().GetCitizenRemainingSpace();
            int iTempCount = Mathf.Min(iItemCount, citizenMaxTimes);
            iTotalContinuousHas = Mathf.Min(iTempCount, m_TimesMax);
            break;
        }

        return iTotalContinuousHas;
    }

    /// <summary>
    /// For SP, returns the soul entry for the summon tower level and soul gacha level: CS + (tower
    /// level − 1) × m_TimesMax + gacha level − 1. For example, tower 2 and level 3 give CS + 12. A
    /// missing tower or a level below 1 counts as 1, and other money types return the given GUID.
    /// </summary>
    public static int GetAutoSummonItemGUID(ENUM_MoneyType emType, int OriItemGUID)
    {
        int Result = OriItemGUID;

        int iBuildingLv = 1;

        S_BuildingData sBuildingData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_SummonTower);
        if (sBuildingData != null)
        {
            iBuildingLv = Project2App.instance.roleSystem.GetRoleData().GetBuildingLv(sBuildingData);
            iBuildingLv = Mathf.Max(iBuildingLv, 1);
        }

        int iGachaLv_IM = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gachaLv_IM;
        int iGachaLv_SP = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gachaLv_SP;

        switch (emType)
        {
        case ENUM_MoneyType.ENUM_MoneyType_SP:
            Result = (int)ENUM_SpecialGacha.CS + ((iBuildingLv - 1) * m_TimesMax) + iGachaLv_SP - 1;
            break;
        case ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint:
            break;
        }

        return Result;
    }

    /// <summary>
    /// Turns the given GUID into the entry to select and selects it in the soul list only; other
    /// types just refresh the description. SP uses the same tower-and-level formula as
    /// GetAutoSummonItemGUID. An unknown GUID is logged and ignored.
    /// </summary>
    public void SetSelectSlotIDByGUID(int itemID)
    {
        S_ItemMall_Tmp pItemMallTemplate = GameDataDB.ItemMallDB.GetData(itemID);
        if (pItemMallTemplate == null)
        {
            Debug.Log(string.Format("pItemMallTemplate == null, ItemMallGUID: {0}", itemID));
            return;
        }

        int iBuildingLv = 1;

        S_BuildingData sBuildingData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_SummonTower);
        if (sBuildingData != null)
        {
            iBuildingLv = Project2App.instance.roleSystem.GetRoleData().GetBuildingLv(sBuildingData);
            iBuildingLv = Mathf.Max(iBuildingLv, 1);
        }

        int iFinalID = itemID;
        int iGachaLv_IM = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gachaLv_IM;
        int iGachaLv_SP = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gachaLv_SP;

        switch (pItemMallTemplate.MoneyType)
        {
        case ENUM_MoneyType.ENUM_MoneyType_SP:
            iFinalID = (int)ENUM_SpecialGacha.CS + ((iBuildingLv - 1) * m_TimesMax) + iGachaLv_SP - 1;
            break;
        case ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint:
            iFinalID = (int)ENUM_TenGacha.GemMax + iGachaLv_IM - 1;
            break;
        }

        switch (pItemMallTemplate.MoneyType)
        {
        case ENUM_MoneyType.ENUM_MoneyType_SP:
            m_SoulDynamicListController.SetSelectSlotIDByGUID(iFinalID);
            break;
        case ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint:
            break;
        case ENUM_MoneyType.ENUM_MoneyType_Coupon:
            break;
        }

        // Rebuilding is skipped during the first open, when Awake's tab refresh has already built
        // the lists.
        if (m_FirstOpen == false)
        {
            RefreshSlotAllByBuildingLv();
        }
        RefreshDescAndButtom();
    }

    /// <summary>
    /// Shows the gem tab's new badge when any new gacha is recorded. It then sets the soul page to
    /// the tower level minus one and rebuilds; for example, tower level 3 gives page 2, which keeps
    /// soul GUIDs whose last two digits are 20 to 29. Without a summon tower it returns before
    /// rebuilding.
    /// </summary>
    public void RefreshSlotAllByBuildingLv()
    {
        if (Project2App.instance.m_GameDataManager.m_GameSystemData.GetNewGachaCount() > 0)
        {
            m_DiamondNewContent.gameObject.SetActive(true);
        }
        else
        {
            m_DiamondNewContent.gameObject.SetActive(false);
        }

        S_BuildingData sBuildingData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_SummonTower);
        if (sBuildingData == null)
        {
            return;
        }
        int iBuildingLv = Project2App.instance.roleSystem.GetRoleData().GetBuildingLv(sBuildingData);
        m_Filter[0].m_Page = iBuildingLv - 1;
        RefreshSlotAll();
    }

    /// <summary>
    /// Filters every type again, then rebuilds only the current type's view. The soul list is
    /// created once and gets its first selection through SetSelectSlotIDByGUID with CS. Ticket and
    /// gem entries are sorted with TopPriorityComparer before display.
    /// </summary>
    public void RefreshSlotAll()
    {
        List<S_ItemMall_Tmp> TicketItemList = null;

        for (int i = 0; i < (int)ENUM_SummonType.MAX; i++)
        {
            // Refills each m_TempShowData in place. The list controllers hold the same list
            // objects, so their data changes too.
            GetShowDataByFilter(m_SummonData[i].m_CollectData, ref m_SummonData[i].m_TempShowData, m_Filter[i]);
        }

        //  靈魂轉蛋
        if (m_Type == ENUM_SummonType.Soul)
        {
            m_SoulDynamicListController.m_DisplayData = m_SummonData[(int)ENUM_SummonType.Soul].m_TempShowData;
            if (m_SoulDynamicListController.m_Created == false)
            {
                m_SoulDynamicListController.CreateListGraphics();
                SetSelectSlotIDByGUID((int)ENUM_SpecialGacha.CS);
            }
            m_SoulDynamicListController.UpdateListGraphics();
            m_SoulDynamicListController.RefreshAllListObject();
        }

        //  召喚片
        if (m_Type == ENUM_SummonType.Ticket)
        {
            TicketItemList = m_SummonData[(int)ENUM_SummonType.Ticket].m_TempShowData;

            Mit2DUtility.InsertionSort(TicketItemList, new TopPriorityComparer().Compare);
            m_TicketDynamicListController.m_DisplayData = TicketItemList;
            if (m_TicketDynamicListController.m_Created == false)
            {
                m_TicketDynamicListController.CreateListGraphics();
            }
            m_TicketDynamicListController.UpdateListGraphics();
            m_TicketDynamicListController.RefreshAllListObject();
        }

        if (m_Type == ENUM_SummonType.Gem)
        {
            TicketItemList = m_SummonData[(int)ENUM_SummonType.Gem].m_TempShowData;

            Mit2DUtility.InsertionSort(TicketItemList, new TopPriorityComparer().Compare);

            // The order matters here. RemoveDiamondSlot empties the row so CreateDiamondSlot runs,
            // the click GUID is worked out again for the new list, RefreshDiamondSlot moves reused
            // slots into place, and the arrow and new-mark checks need those final positions.
            RemoveDiamondSlot();
            CreateDiamondSlot();
            DiamondInitClickGUID();
            RefreshDiamondSelectContent();
            RefreshDiamondSlot();
            UpdateDiamondOnScroll(m_ScrollableAreaDiamondList);
            DiamondCheckIfShowNew(m_ScrollableAreaDiamondList);
        }
    }

    /// <summary>
    /// Keeps entries that are inside their sale window, that are on the filter's page if SP-priced,
    /// and that, for newbie-free entries, are the one step of the series the player is on. OutData
    /// is cleared first, so its list object is reused.
    /// </summary>
    public void GetShowDataByFilter(List<S_ItemMall_Tmp> InData, ref List<S_ItemMall_Tmp> OutData, S_SummonFilter Filter)
    {
        OutData.Clear();

        foreach (S_ItemMall_Tmp Data in InData)
        {
            // The window applies only when both times are set; either one equal to "-1" skips the
            // check. The corrected UTC time is compared inclusively, so an entry still shows
            // exactly at its begin and end times.
            if (Data.BeginTime != "-1" && Data.EndTime != "-1")
            {
                DateTime beginTime = Data.GetBeginTime();
                DateTime endTime = Data.GetEndTime();
                DateTime utcNow = DateTime.UtcNow;
                utcNow = Mit2DUtility.DateTimeAddCorrectionTime(utcNow);

                if (utcNow.Ticks < beginTime.Ticks || utcNow.Ticks > endTime.Ticks)
                {
                    continue;
                }
            }

            if (Data.MoneyType == ENUM_MoneyType.ENUM_MoneyType_SP)
            {
                // An SP entry's page is (GUID % 100) / m_TimesMax; for example, GUID 137 gives 37
                // / 10 = page 3.
                int iGachaPage = (Data.GetGUID() % 100) / m_TimesMax;

                if (iGachaPage != Filter.m_Page)
                {
                    continue;
                }
            }

            // Within the newbie-free range only one entry is kept: the one at progress − 1 when
            // CanGachaNewbieFree is set, otherwise the one at progress. A negative progress drops
            // them all. For example, progress 2 keeps NewbieFree + 1 with the flag on and
            // NewbieFree + 2 with it off.
            if (Data.GetGUID() >= (int)ENUM_Gacha.NewbieFree && Data.GetGUID() < ((int)ENUM_Gacha.NewbieFree + m_GachaNewbieFreeCount))
            {
                int iNewbieFreeProgress = Project2App.instance.roleSystem.GetRoleData().tempRoleData.gachaNewbieFreeProgress;
                if (iNewbieFreeProgress >= 0)
                {
                    if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.optionFlag.CanGachaNewbieFree)
                    {
                        if (Data.GetGUID() != ((int)ENUM_Gacha.NewbieFree + iNewbieFreeProgress - 1))
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (Data.GetGUID() != ((int)ENUM_Gacha.NewbieFree + iNewbieFreeProgress))
                        {
                            continue;
                        }
                    }
                }
                else
                {
                    continue;
                }
            }

            OutData.Add(Data);
        }
    }

    /// <summary>
    /// Sets gold, soul and point values without animation; UpdateSPNumber and
    /// UpdateItemMallPointNumber animate the change instead.
    /// </summary>
    private void UpdatePropertyValue()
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
    /// Shows or hides the tags and the current type's background together.
    /// </summary>
    public void RefreshUIForRefreshPos(bool bOpen)
    {
        m_TagContent.SetActive(bOpen);
        m_Background[(int)m_Type].gameObject.SetActive(bOpen);
    }

    /// <summary>
    /// With false, it turns off the dial area and all slot input, slides the goods panel down to
    /// its reference y over 0.15 s and fades the mask out. OnMovingOutComplete then hides tags and
    /// background and shows money tops. With true, visibility and buttons come back first and the
    /// panel slides back in, but slots are enabled again only in OnMovingInComplete once the move
    /// ends.
    /// </summary>
    public void RefreshPos(bool bOpen)
    {
        if (!bOpen)
        {
            m_DialArea.gameObject.SetActive(false);
            AllDiamondSlotSetEnable(false);
            m_SoulDynamicListController.AllSlotSetEnable(false);
            m_TicketDynamicListController.AllSlotSetEnable(false);

            iTween.MoveTo(m_GoodsContent, iTween.Hash("y", m_GoodsContent_DownRefPos.transform.localPosition.y,
                "islocal", true, "time", 0.15f, "easetype", iTween.EaseType.linear,
                "oncomplete", "OnMovingOutComplete", "oncompletetarget", gameObject));
            DOTween.ToAlpha(() => m_BlackMask.color, x => m_BlackMask.color = x, 0, 0.15f);
            return;
        }

        RefreshUIForRefreshPos(bOpen); // 提早執行讓他看起來像是間接時間
        SetButtonEnable(true);
        m_DialArea.gameObject.SetActive(true);

        iTween.MoveTo(m_GoodsContent, iTween.Hash("y", m_GoodsContentOriPos.y,
            "islocal", true, "time", 0.15f, "easetype", iTween.EaseType.linear,
            "oncomplete", "OnMovingInComplete", "oncompletetarget", gameObject));
        DOTween.ToAlpha(() => m_BlackMask.color, x => m_BlackMask.color = x, 1, 0.15f);

        ShowMoneyTop(false);
    }

    public void OnMovingOutComplete()
    {
        RefreshUIForRefreshPos(false);
        ShowMoneyTop(true);
    }

    /// <summary>
    /// Called by iTween when the slide-in ends; enables gem, soul and ticket slots again.
    /// </summary>
    public void OnMovingInComplete()
    {
        AllDiamondSlotSetEnable(true);
        m_SoulDynamicListController.AllSlotSetEnable(true);
        m_TicketDynamicListController.AllSlotSetEnable(true);
    }

    /// <summary>
    /// Chooses by the toggle group's selected index rather than m_Type; the gem tab has nothing to
    /// toggle.
    /// </summary>
    public void ShowMoneyTop(bool show)
    {
        switch (m_TagToggleButtonGroup.SelectedIndex)
        {
        case (int)ENUM_SummonType.Soul:
            m_SoulDynamicListController.ShowMoneyTop(show);
            break;
        case (int)ENUM_SummonType.Gem:
            break;
        case (int)ENUM_SummonType.Ticket:
            m_TicketDynamicListController.ShowMoneyTop(show);
            break;
        }
    }

    /// <summary>
    /// Closes, then lets the shared helper show a message if the citizen count changed.
    /// </summary>
    private void OnCloseButtonClick(tk2dUIItem uiItem)
    {
        CloseEX();

        Mit2DUtility.CheckAndShowCitizenCountChangedMsg();
    }

    private void OnReturnButtonClick(tk2dUIItem uiItem)
    {
        ReturnFromResult();
    }

    /// <summary>
    /// Closes the result menu, swaps Return back to Close and slides the main layout in again.
    /// </summary>
    public void ReturnFromResult()
    {
        Singleton<GUISummonResult>.instance.Close();

        m_CloseButton.gameObject.SetActive(true);
        m_ReturnButton.gameObject.SetActive(false);

        RefreshPos(true);
    }

    /// <summary>
    /// The currency panel's add button only closes this menu.
    /// </summary>
    private void OnItemMallAddButtonClick(tk2dUIItem uiItem)
    {
        Close();
    }

    #region ToggleButton
    public void ForceOnTagToggle()
    {
        OnTagToggleButtonGroupChange(m_TagToggleButtonGroup);
    }

    /// <summary>
    /// Ignores indices outside the summon types. It colours the selected tab's label, dims the
    /// others and sets m_Type. Then, in order, it collects that type again, applies the type's UI,
    /// rebuilds slots by building level and refreshes the description; each step reads what the one
    /// before it wrote.
    /// </summary>
    private void OnTagToggleButtonGroupChange(tk2dUIToggleButtonGroup toggleButtonGroup)
    {
        int index = toggleButtonGroup.SelectedIndex;
        if (index < 0 || index >= (int)ENUM_SummonType.MAX)
        {
            return;
        }

        for (int i = 0; i < (int)ENUM_SummonType.MAX; i++)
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
        m_Type = (ENUM_SummonType)(int)(toggleButtonGroup.SelectedIndex);

        CollectGachaData(m_Type);
        RefreshUIForType();
        RefreshSlotAllByBuildingLv();
        RefreshDescAndButtom();
    }

    /// <summary>
    /// Price of each soul entry in display order, captured by GetSoulCost before a continuous soul
    /// summon. ShowNextSummonResult then subtracts the selected entry's price per shown result.
    /// </summary>
    List<int> m_SoulCost = new List<int>();
    private void GetSoulCost()
    {
        List<S_ItemMall_Tmp> dataList = m_SummonData[(int)ENUM_SummonType.Soul].m_TempShowData;

        m_SoulCost.Clear();
        for (int iContentItemIndex = 0; iContentItemIndex < dataList.Count; ++iContentItemIndex)
        {
            m_SoulCost.Add(dataList[iContentItemIndex].Price);
        }
    }

    /// <summary>
    /// Buttons are locked before the attempt and unlocked only when it returns false. On a true
    /// return they stay locked until ShowNextSummonResult finishes.
    /// </summary>
    private void OnSoulSummonButtonClick(tk2dUIItem uiItem)
    {
        m_NowItemMallTemplate = m_SoulDynamicListController.m_DisplayData[m_SoulDynamicListController.m_NowClickID];
        if (m_NowItemMallTemplate == null)
        {
            return;
        }

        SetButtonEnable(false);
        if (!OnSoulSummon(m_NowItemMallTemplate))
        {
            SetButtonEnable(true);
        }
    }

    /// <summary>
    /// With no citizen space it shows either the can't-buy-more box or the citizen-list-or-store
    /// choice, and returns false. With enough SP it sends a one-summon buy and starts the animation
    /// only if the request was accepted. With too little SP it offers to buy the shortfall with
    /// item mall points and returns false; for example, price 500 with 320 SP offers 180 SP.
    /// </summary>
    public bool OnSoulSummon(S_ItemMall_Tmp itemMallTemplate)
    {
        if (itemMallTemplate == null)
        {
            return false;
        }

        m_NowItemMallTemplate = itemMallTemplate;

        int iRemainingSpace = Project2App.instance.roleSystem.GetRoleData().GetCitizenRemainingSpace();
        if (iRemainingSpace <= 0)
        {
            if (!CheckIfCanBuyMaxCitizen())
            {
                return false;
            }
            ShowOpenCitizenListOrBuyMaxCitizenMessage();
            return false;
        }

        int iCost = itemMallTemplate.Price;
        int iNeedSP = iCost * 1;

        if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp >= iNeedSP)
        {
            Singleton<GUISummonResult>.instance.InitUIData();
            if (JsonSlot_ItemMall.ItemMallBuy(itemMallTemplate.GUID, 1, 0))
            {
                m_TotalSummonTimes = 1;
                Singleton<GUISummonAni>.instance.SetSummonTimesData(itemMallTemplate, 0, false);
                Singleton<GUISummonAni>.instance.Open();
                RefreshPos(false);
            }
        }
        else
        {
            // go to IAP
            int iNeedMoney = iNeedSP - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp;

            Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(3115));
            int iPrice = 0;
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_SP, iNeedMoney, ref iPrice);
            Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(3102), iNeedMoney, GameDataDB.StrID(902), iPrice, GameDataDB.StrID(903), GameDataDB.StrID(902), itemMallTemplate.Name_CH));
            // OK goes to OnSoulSummonByGemConfirmBoxOK, which reads the selected soul entry again
            // instead of using itemMallTemplate.
            Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnSoulSummonByGemConfirmBoxOK);
            Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, iPrice);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Confirms buying the missing SP. It checks space again, recomputes the shortfall and its
    /// point price, and if points cover it sends one buy carrying that point amount. This is
    /// allowed only for entries with SpecialCharge 1. Too few points leads to the store prompt.
    /// Nothing happens when SP already covers the price or the computed price is 0.
    /// </summary>
    private void OnSoulSummonByGemConfirmBoxOK(tk2dUIItem uiItem)
    {
        m_NowItemMallTemplate = m_SoulDynamicListController.m_DisplayData[m_SoulDynamicListController.m_NowClickID];
        if (m_NowItemMallTemplate == null)
        {
            return;
        }

        int iRemainingSpace = Project2App.instance.roleSystem.GetRoleData().GetCitizenRemainingSpace();
        if (iRemainingSpace <= 0)
        {
            if (CheckIfCanBuyMaxCitizen())
            {
                ShowOpenCitizenListOrBuyMaxCitizenMessage();
            }
            // No animation will start, so the main layout is restored here.
            RefreshPos(true);
            return;
        }

        int iCost = m_NowItemMallTemplate.Price;
        int iNeedSP = iCost * 1;

        if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp < iNeedSP)
        {
            // 轉換
            int iNeedMoney = iNeedSP - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp;
            int iPrice = 0;
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_SP, iNeedMoney, ref iPrice);
            int iCurrDiamond = iPrice;

            if (iCurrDiamond > 0)
            {
                if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() >= iCurrDiamond)
                {
                    Singleton<GUISummonResult>.instance.InitUIData();
                    if (m_NowItemMallTemplate.SpecialCharge == 1)
                    {
                        Singleton<GUISummonAni>.instance.SetSummonTimesData(m_NowItemMallTemplate, 0, false);
                        if (JsonSlot_ItemMall.ItemMallBuy(m_NowItemMallTemplate.GetGUID(), 1, iCurrDiamond))
                        {
                            m_TotalSummonTimes = 1;
                            Singleton<GUISummonAni>.instance.Open();
                            RefreshPos(false);
                        }
                    }
                    else
                    {
                        Mit2DUtility.DebugErrorLogForUnityEditor("靈魂轉蛋 SpecialCharge 設定錯誤");
                    }
                }
                else
                {
                    // go to IAP
                    Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUISummon>.instance);
                    Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
                    Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));

                    Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
                    Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
                    Singleton<GUIOKCancelBox>.instance.OpenEX();
                    RefreshPos(true);
                }
            }
        }
    }

    private void OnSoulContinuousSummonButtonClick(tk2dUIItem uiItem)
    {
        m_NowItemMallTemplate = m_SoulDynamicListController.m_DisplayData[m_SoulDynamicListController.m_NowClickID];
        if (m_NowItemMallTemplate == null)
        {
            return;
        }

        SetButtonEnable(false);
        if (!OnSoulContinuousSummon(m_NowItemMallTemplate))
        {
            SetButtonEnable(true);
        }
    }

    /// <summary>
    /// Needs citizen space and enough of the entry's currency for one summon, then asks for
    /// m_TimesMax summons. The animation is told about iContinuousTimes − 1 further summons. Once
    /// the request is accepted it records the starting SP, with prices already captured by
    /// GetSoulCost, so ShowNextSummonResult can step the balance down.
    /// </summary>
    public bool OnSoulContinuousSummon(S_ItemMall_Tmp itemMallTemplate)
    {
        if (itemMallTemplate == null)
        {
            return false;
        }

        int iRemainingSpace = Project2App.instance.roleSystem.GetRoleData().GetCitizenRemainingSpace();
        if (iRemainingSpace <= 0)
        {
            if (!CheckIfCanBuyMaxCitizen())
            {
                return false;
            }
            ShowOpenCitizenListOrBuyMaxCitizenMessage();
            return false;
        }

        if (!CheckIsEnoughResources(itemMallTemplate, 1, true))
        {
            return false;
        }

        int iCost = itemMallTemplate.Price;

        int iContinuousTimes = GetContinuousSummonMaxTimes(itemMallTemplate.GetGUID(), m_Type);

        int iNeedSP = iCost * 1;

        if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp >= iNeedSP)
        {
            Singleton<GUISummonResult>.instance.InitUIData();
            Singleton<GUISummonAni>.instance.SetSummonTimesData(itemMallTemplate, iContinuousTimes - 1, true);
            GetSoulCost();
            if (JsonSlot_ItemMall.ItemMallBuy(itemMallTemplate.GUID, m_TimesMax, 0))
            {
                m_TotalSummonTimes = m_TimesMax;
                Singleton<GUISummonAni>.instance.Open();
                RefreshPos(false);

                m_ContinuousSummon = true;
                m_OriginalSoulPoint = Project2App.instance.roleSystem.GetRoleData().baseRoleData.sp;
            }
        }

        return true;
    }

    /// <summary>
    /// Reads the gem selection by m_DiamondNowClickDataIndex, the same index RefreshDescAndButtom
    /// uses.
    /// </summary>
    private void OnGemSummonButtonClick(tk2dUIItem uiItem)
    {
        m_NowItemMallTemplate = m_SummonData[(int)ENUM_SummonType.Gem].m_TempShowData[m_DiamondNowClickDataIndex];
        if (m_NowItemMallTemplate == null)
        {
            return;
        }

        SetButtonEnable(false);
        if (!OnGemSummon(m_NowItemMallTemplate))
        {
            SetButtonEnable(true);
        }
    }

    /// <summary>
    /// Uses the same space gate as the soul path. With points for one summon it sends a single buy
    /// and starts the animation if the request is accepted. Otherwise it puts this menu on the
    /// store's wait-close list, shows the go-to-store box and returns false.
    /// </summary>
    public bool OnGemSummon(S_ItemMall_Tmp itemMallTemplate)
    {
        if (itemMallTemplate == null)
        {
            return false;
        }

        int iRemainingSpace = Project2App.instance.roleSystem.GetRoleData().GetCitizenRemainingSpace();
        if (iRemainingSpace <= 0)
        {
            if (!CheckIfCanBuyMaxCitizen())
            {
                return false;
            }
            ShowOpenCitizenListOrBuyMaxCitizenMessage();
            return false;
        }

        int iCost = itemMallTemplate.Price;
        int iNeedSP = iCost * 1;
        int iNeedCost = iNeedSP;

        if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() >= iNeedCost)
        {
            Singleton<GUISummonResult>.instance.InitUIData();
            Singleton<GUISummonAni>.instance.SetSummonTimesData(itemMallTemplate, 0, false);
            if (JsonSlot_ItemMall.ItemMallBuy(itemMallTemplate.GUID, 1, 0))
            {
                m_TotalSummonTimes = 1;
                Singleton<GUISummonAni>.instance.Open();
                RefreshPos(false);
            }
        }
        else
        {
            // go to IAP
            Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUISummon>.instance);
            Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
            Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));

            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
            Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
            return false;
        }
        return true;
    }

    private void OnGemContinuousSummonButtonClick(tk2dUIItem uiItem)
    {
        m_NowItemMallTemplate = m_SummonData[(int)ENUM_SummonType.Gem].m_TempShowData[m_DiamondNowClickDataIndex];
        if (m_NowItemMallTemplate == null)
        {
            return;
        }

        SetButtonEnable(false);
        if (!OnGemContinuousSummon(m_NowItemMallTemplate))
        {
            SetButtonEnable(true);
        }
    }

    /// <summary>
    /// Needs room for a full m_TimesMax citizens rather than just one, and points for m_TimesMax
    /// summons; for example, price 300 needs 3000. Once the request is accepted it records the
    /// starting points and the per-summon price for the step-down display.
    /// </summary>
    public bool OnGemContinuousSummon(S_ItemMall_Tmp itemMallTemplate)
    {
        if (itemMallTemplate == null)
        {
            return false;
        }

        int iRemainingSpace = Project2App.instance.roleSystem.GetRoleData().GetCitizenRemainingSpace();
        if (iRemainingSpace < m_TimesMax)
        {
            if (!CheckIfCanBuyMaxCitizen())
            {
                return false;
            }
            ShowOpenCitizenListOrBuyMaxCitizenMessage();
            return false;
        }

        int iCost = itemMallTemplate.Price;

        int iContinuousTimes = GetContinuousSummonMaxTimes(itemMallTemplate.GetGUID(), m_Type);

        int iNeedSP = iCost * m_TimesMax;
        int iNeedCost = iNeedSP;

        if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() >= iNeedCost)
        {
            Singleton<GUISummonResult>.instance.InitUIData();
            Singleton<GUISummonAni>.instance.SetSummonTimesData(itemMallTemplate, iContinuousTimes - 1, true);
            if (JsonSlot_ItemMall.ItemMallBuy(itemMallTemplate.GUID, m_TimesMax, 0))
            {
                m_TotalSummonTimes = m_TimesMax;
                Singleton<GUISummonAni>.instance.Open();
                RefreshPos(false);

                m_ContinuousSummon = true;
                m_OriginalDiamondPoint = Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint();
                m_DiamondCost = itemMallTemplate.Price;
            }
        }
        else
        {
            // go to IAP
            Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUISummon>.instance);
            Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
            Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));

            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
            Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
            return false;
        }
        return true;
    }

    /// <summary>
    /// Reads the ticket selection by the ticket list controller's current index.
    /// </summary>
    private void OnTicketSummonButtonClick(tk2dUIItem uiItem)
    {
        m_NowItemMallTemplate = m_TicketDynamicListController.m_DisplayData[m_TicketDynamicListController.m_NowClickID];
        if (m_NowItemMallTemplate == null)
        {
            return;
        }

        SetButtonEnable(false);
        if (!OnTicketSummon(m_NowItemMallTemplate))
        {
            SetButtonEnable(true);
        }
    }

    /// <summary>
    /// Same gates as the other single summons, with the ticket count checked by
    /// CheckIsEnoughResources; sends one buy and starts the animation if the request is accepted.
    /// </summary>
    public bool OnTicketSummon(S_ItemMall_Tmp itemMallTemplate)
    {
        if (itemMallTemplate == null)
        {
            return false;
        }

        int iRemainingSpace = Project2App.instance.roleSystem.GetRoleData().GetCitizenRemainingSpace();
        if (iRemainingSpace <= 0)
        {
            if (!CheckIfCanBuyMaxCitizen())
            {
                return false;
            }
            ShowOpenCitizenListOrBuyMaxCitizenMessage();
            return false;
        }

        if (!CheckIsEnoughResources(itemMallTemplate, 1, true))
        {
            return false;
        }

        Singleton<GUISummonResult>.instance.InitUIData();
        Singleton<GUISummonAni>.instance.SetSummonTimesData(itemMallTemplate, 0, false);
        if (JsonSlot_ItemMall.ItemMallBuy(itemMallTemplate.GUID, 1, 0))
        {
            m_TotalSummonTimes = 1;
            Singleton<GUISummonAni>.instance.Open();
            RefreshPos(false);
        }
        return true;
    }

    private void OnTicketContinuousSummonButtonClick(tk2dUIItem uiItem)
    {
        m_NowItemMallTemplate = m_TicketDynamicListController.m_DisplayData[m_TicketDynamicListController.m_NowClickID];
        if (m_NowItemMallTemplate == null)
        {
            return;
        }

        SetButtonEnable(false);
        if (!OnTicketContinuousSummon(m_NowItemMallTemplate))
        {
            SetButtonEnable(true);
        }
    }

    /// <summary>
    /// Asks for as many summons as GetContinuousSummonMaxTimes allows: tickets held, free space and
    /// m_TimesMax. After an accepted request it sets the shortage flag when that number differs
    /// from both the held count read afterwards and m_TimesMax. For example, 8 tickets and 3 spaces
    /// ask for 3 and set it, while 4 tickets with ample space ask for 4 and do not.
    /// </summary>
    public bool OnTicketContinuousSummon(S_ItemMall_Tmp itemMallTemplate)
    {
        if (itemMallTemplate == null)
        {
            return false;
        }

        int iRemainingSpace = Project2App.instance.roleSystem.GetRoleData().GetCitizenRemainingSpace();
        if (iRemainingSpace <= 0)
        {
            if (!CheckIfCanBuyMaxCitizen())
            {
                return false;
            }
            ShowOpenCitizenListOrBuyMaxCitizenMessage();
            return false;
        }

        if (!CheckIsEnoughResources(itemMallTemplate, 1, true))
        {
            return false;
        }

        int iContinuousTimes = GetContinuousSummonMaxTimes(itemMallTemplate.GetGUID(), m_Type);
        Singleton<GUISummonResult>.instance.InitUIData();
        Singleton<GUISummonAni>.instance.SetSummonTimesData(itemMallTemplate, iContinuousTimes - 1, true);
        if (JsonSlot_ItemMall.ItemMallBuy(itemMallTemplate.GUID, iContinuousTimes, 0))
        {
            m_TotalSummonTimes = iContinuousTimes;
            Singleton<GUISummonAni>.instance.Open();
            RefreshPos(false);

            m_TicketItemGUID = itemMallTemplate.RelationGUID;
            S_ItemData itemData = Project2App.instance.roleSystem.GetRoleData().GetItemData_ByItemDBFID(m_TicketItemGUID);
            m_ContinuousSummon = true;
            m_OriginalTiekct = itemData.count;

            if (m_TotalSummonTimes != itemData.count && m_TotalSummonTimes != m_TimesMax)
            {
                m_TicketSummonNoEnoughSpace = true;
            }
            else
            {
                m_TicketSummonNoEnoughSpace = false;
            }
        }
        return true;
    }

    /// <summary>
    /// Item that the last continuous ticket summon consumed; ShowNextSummonResult lowers that
    /// item's count per shown result.
    /// </summary>
    int m_TicketItemGUID = 0;
    #endregion

    /// <summary>
    /// Used as a box button handler; sets the store flag, then CloseEX, so Close opens the item
    /// mall.
    /// </summary>
    public void SetCallStore(tk2dUIItem uiItem)
    {
        m_CallStore = true;
        CloseEX();
    }

    /// <summary>
    /// Used as a box button handler; sets the citizen-list flag, then CloseEX, so Close opens the
    /// citizen list.
    /// </summary>
    public void SetCallCitizenList(tk2dUIItem uiItem)
    {
        m_CallCitizenList = true;
        CloseEX();
    }

    /// <summary>
    /// Returns whether more citizen space can still be bought. When it cannot, it shows a box whose
    /// OK leads to the citizen list. Callers return false either way and show the buy-or-list box
    /// only on true.
    /// </summary>
    private bool CheckIfCanBuyMaxCitizen()
    {
        bool result = Mit2DUtility.CheckIfCanBuyMaxCitizen();
        if (result == false)
        {
            Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(7015));
            Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(3122));
            Singleton<GUIOKCancelBox>.instance.SetCancelButtonText(GameDataDB.StrID(102));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonText(GameDataDB.StrID(3601));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(SetCallCitizenList);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
        }
        return result;
    }

    /// <summary>
    /// Offers two ways out of a full roster: OK closes to the citizen list and Cancel closes to the
    /// store.
    /// </summary>
    private void ShowOpenCitizenListOrBuyMaxCitizenMessage()
    {
        Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(7015));
        Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(7016));
        Singleton<GUIOKCancelBox>.instance.SetCancelButtonText(GameDataDB.StrID(1424));
        Singleton<GUIOKCancelBox>.instance.SetOKButtonText(GameDataDB.StrID(3601));
        Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(SetCallStore);
        Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(SetCallCitizenList);
        Singleton<GUIOKCancelBox>.instance.OpenEX();
    }
    #endregion
}
