/*
 * Shows a three-tab menu of regular quests, daily random quests and achievements, each in its own
 * recycling scroll list built from role data and template tables. OpenEX rebuilds all three lists
 * and shows the selected tab; Open registers input locking and the scroll handlers that clear the
 * new-quest marks. Clicking a row either confirms a daily refresh, invites friends, or asks the
 * server for its reward, and a quest reward ends in a slide-out animation that rebuilds both quest
 * lists. The shared m_doingMoveEffect flag stops those rebuilds until the animation ends.
 * m_callStore and m_callCitizenList make Close open another screen after this one.
 */
using System;
using System.Collections.Generic;
using Facebook.MiniJSON;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// The nested controllers reach this menu through Singleton&lt;GUIMissionListMenu&gt;.instance to
/// set its flags, rebuild lists and close it, so they depend on this single instance.
/// </summary>
[PrefabAttribute("Prefabs/HUD/Menu/MissionListMenu")]
public class GUIMissionListMenu : Singleton<GUIMissionListMenu>
{
    #region GameObject
    /// <summary>
    /// Start sizes its BoxCollider to the full UI screen with depth 1.0.
    /// </summary>
    public GameObject m_InputMaskCollider;
    /// <summary>
    /// Start sizes it to the full screen with depth 0.5. It is switched on while a claimed slot
    /// slides away and off again in MoveEffectEnd and Open, so taps cannot reach the moving slots.
    /// </summary>
    public GameObject m_InputItemCollider;
    public tk2dUIItem m_CloseButton;
    /// <summary>
    /// The badge sprite below is shown only when its list has at least one reward left to collect,
    /// and then this text holds the count.
    /// </summary>
    public TMPro.TextMeshPro m_missionRewardCountText;
    public tk2dSlicedSprite m_missionRewardCount;
    public TMPro.TextMeshPro m_dailyMissionRewardCountText;
    public tk2dSlicedSprite m_dailyMissionRewardCount;
    public TMPro.TextMeshPro m_achievementRewardCountText;
    public tk2dSlicedSprite m_achievementRewardCount;
    /// <summary>
    /// OnPressTagBtn maps SelectedIndex 0 to daily quests, 1 to regular quests and 2 to
    /// achievements.
    /// </summary>
    public tk2dUIToggleButtonGroup m_ToggleButtonGroupTag;
    #endregion

    #region Fields
    /// <summary>
    /// Set by either controller's SetCallStore and reset in Open. When Close sees it set, Close
    /// opens the item mall at goods page 1.
    /// </summary>
    public bool m_callStore = false;
    /// <summary>
    /// Set by SetCallCitizenList and reset in Open. Close opens the citizen list only when
    /// m_callStore is not also set.
    /// </summary>
    public bool m_callCitizenList = false;
    /// <summary>
    /// Goes true when a quest reward or daily refresh request is sent, and goes false in
    /// MoveEffectEnd and Open. While it is true, InitMissionList and InitDailyMissionList do
    /// nothing, so a slide animation is not broken by a list rebuild.
    /// </summary>
    public bool m_doingMoveEffect = false;
    /// <summary>
    /// The regular and daily lists share one controller type and differ only in the argument that
    /// InitDailyMissionList passes to GetMissionData.
    /// </summary>
    public MissionDynamicListController m_MissionDynamicListController;
    public MissionDynamicListController m_DailyMissionDynamicListController;
    public AchievementDynamicListController m_AchievementDynamicListController;
    #endregion

    #region Nested Types
    /// <summary>
    /// Feeds a DynamicListController with MissionShowData rows. Slot transforms are recycled, so a
    /// cached slot's position plus m_FirstCachedItem gives its row in m_ShowData.
    /// </summary>
    [System.Serializable]
    public class MissionDynamicListController : DynamicListController
    {
        /// <summary>
        /// Example: rows with TopPriority 2 and 1 sort as 2 then 1. With equal TopPriority, Order 3
        /// sorts before Order 5. When both keys are equal, the result is 0.
        /// </summary>
        public class TopPriorityComparer : IComparer<MissionShowData>
        {
            public int Compare(MissionShowData x, MissionShowData y)
            {
                // Stays 0 only when both TopPriority and SortValue are equal.
                int retInt = 0;

                int topPriorityX;
                int topPriorityY;
                double sortValueX;
                double sortValueY;

                topPriorityX = x.TopPriority;
                topPriorityY = y.TopPriority;
                sortValueX = x.SortValue;
                sortValueY = y.SortValue;

                //值小排前面
                if (topPriorityX < topPriorityY)
                {
                    // A lower TopPriority on x returns 1, placing it after y, so higher
                    // TopPriority values sort first; only when both TopPriority values are equal
                    // does SortValue decide, smaller Order first.
                    retInt = 1;
                }
                else if (topPriorityX > topPriorityY)
                {
                    retInt = -1;
                }
                else if (sortValueX < sortValueY)
                {
                    retInt = -1;
                }
                else if (sortValueX > sortValueY)
                {
                    retInt = 1;
                }

                return retInt;
            }
        }

        public tk2dSprite m_ArrowTop;
        public tk2dSprite m_ArrowBottom;
        /// <summary>
        /// Rows in display order. Its indices are the itemId values that CustomizeListObject
        /// receives and the values stored in m_NowClickID.
        /// </summary>
        public List<MissionShowData> m_ShowData = new List<MissionShowData>();
        /// <summary>
        /// Data index of the last clicked row. GetReward, GetRewardSuccess, RefreshMission and the
        /// slide animation all read it, so it must still point at the same row when those run.
        /// </summary>
        public int m_NowClickID { get; private set; }
        public MissionDynamicListController()
        {
            m_NowClickID = 0;
        }

        /// <summary>
        /// Rebuilds m_ShowData from the role's quest dictionary. With isDailyMission true it keeps
        /// only daily random quests; with false it keeps every other type. It then sorts the rows
        /// with TopPriorityComparer.
        /// </summary>
        public void GetMissionData(bool isDailyMission = false)
        {
            //add every quest into List
            m_ShowData.Clear();

            //檢查是否有到重大更新時間（8:00/0:00）
            bool refreshdailyTime = false;

            // The stored last-refresh time is shifted by m_ServerTimeZone hours before its date is
            // compared. Example: 20:00 on day one with an offset of 8 becomes 04:00 on day two, so
            // a server time of 10:00 on day two does not set the flag.
            DateTime curDateTime = Project2App.instance.ServerTimeNow;
            DateTime lasttreshdailyRTime = Project2App.instance.roleSystem.GetRoleData().baseRoleData.lastRefreshDailyRTime.AddHours(Project2App.instance.m_ServerTimeZone);

            // Only the calendar dates are compared, so any change of day sets the flag whatever
            // the hour.
            if (curDateTime.Date != lasttreshdailyRTime.Date)
            {
                refreshdailyTime = true;
            }

            // The dictionary key becomes showData.Key, which is what the server requests for
            // reward and refresh are sent with.
            Dictionary<int, S_QuestData> DicQuest = Project2App.instance.roleSystem.GetRoleData().questData;

            foreach (KeyValuePair<int, S_QuestData> pair in DicQuest)
            {
                S_QuestData questData = pair.Value;
                S_Quest_Tmp tmpData = GameDataDB.QuestDB.GetData(questData.tmpID);

                #region 区分一般Mission与每日Mission
                //如果要青睐的是一般任務，tmpData.QuestType==ENUM_QuestType_DailyRandom，不要顯示。
                //如果要青睐的是每日任務，tmpData.QuestType!=ENUM_QuestType_DailyRandom，不要顯示。
                if (isDailyMission == true)
                {
                    if (tmpData.QuestType != ENUM_QuestType.ENUM_QuestType_DailyRandom)
                        continue;
                }
                else if (tmpData.QuestType == ENUM_QuestType.ENUM_QuestType_DailyRandom)
                {
                    continue;
                }
                #endregion

                // The gift box is kept on the row. PressSlotButton checks its first gift against
                // the reward limit, and GetRewardSuccess pops a message for each of its gifts.
                S_GiftBox_Tmp giftBox = GameDataDB.GiftBoxDB.GetData(tmpData.RewardBoxID);

                MissionShowData showData = new MissionShowData();
                showData.Key = pair.Key;

                //時間到記下來
                if (tmpData.QuestType == ENUM_QuestType.ENUM_QuestType_DailyRandom && refreshdailyTime == true)
                {
                    // Set only on daily random quests, and only once the day has changed. The slot
                    // exposes it as m_ShowRefreshButton, which sends a click into the refresh
                    // confirmation instead of the reward path.
                    showData.ShowRefreshButton = true;
                }

                showData.GUID = tmpData.GetGUID();
                // The new mark is kept per GUID in game system data. CheckIfShowNew clears it once
                // the slot has been seen inside the scroll area.
                if (Project2App.instance.m_GameDataManager.m_GameSystemData.CheckIfNewQuest(showData.GUID))
                {
                    showData.IsNewQuest = true;
                }
                showData.IconName = tmpData.ResID;
                showData.Name = tmpData.Name_CH;
                showData.Note = tmpData.Note_CH;
                showData.FinishCond1 = tmpData.FinishCond1;
                showData.Progress = questData.progress;
                showData.FinishType = tmpData.FinishType;
                showData.state = questData.state;
                showData.MissionDeadLine = tmpData.EndTime;
                // Gives each row's slot a way to call back into RemoveSlotWithTransform with its
                // own transform.
                showData.RemoveSlotCallBack = RemoveSlotWithTransform;
                showData.GiftData = giftBox;
                showData.TopPriority = tmpData.TopPriority;
                showData.SortValue = tmpData.Order;

                m_ShowData.Add(showData);
            }

            Mit2DUtility.InsertionSort<MissionShowData>(m_ShowData, new TopPriorityComparer().Compare);
        }

        public override int GetDisplayDataCount()
        {
            return m_ShowData.Count;
        }

        /// <summary>
        /// Counts rows in the Finish state, meaning done but not yet claimed. The badge shows this
        /// count.
        /// </summary>
        public int GetUncollectedRewardCount()
        {
            int retNum = 0;

            foreach (MissionShowData newData in m_ShowData)
            {
                if (newData.state == ENUM_QuestState.ENUM_QuestState_Finish)
                {
                    retNum++;
                }
            }

            return retNum;
        }

        /// <summary>
        /// Returns the sorted position of the first Finish row, or -1 if there is none.
        /// InitMissionList scrolls to it.
        /// </summary>
        public int GetUncollectedRewardDataIndex()
        {
            int retNum = 0;

            foreach (MissionShowData newData in m_ShowData)
            {
                if (newData.state == ENUM_QuestState.ENUM_QuestState_Finish)
                {
                    return retNum;
                }
                retNum++;
            }

            return -1;
        }

        /// <summary>
        /// The base call fills the slot pool in m_UnusedContentItems. Awake calls this once per
        /// controller, so each slot button gets PressSlotButton attached a single time.
        /// </summary>
        public override void CreateListGraphics()
        {
            base.CreateListGraphics();

            foreach (Transform slotTran in m_UnusedContentItems)
            {
                cUI_MissionListMenuSlot comp = slotTran.gameObject.GetComponent<cUI_MissionListMenuSlot>();
                comp.m_Button.OnClickUIItem += PressSlotButton;
            }
        }

        /// <summary>
        /// The parameter is ignored; the signature only has to match the OnScroll event that Open
        /// subscribes it to. For each cached slot whose row still carries a new mark, the mark is
        /// removed and saved once the slot's Background centre lies inside the scroll area's
        /// BoxCollider bounds.
        /// </summary>
        public void CheckIfShowNew(tk2dUIScrollableArea scrollableArea)
        {
            Bounds scrollableAreaBounds = m_ScrollableArea.gameObject.GetComponent<BoxCollider>().bounds;

            int index = 0;
            foreach (Transform transTemp in m_CachedContentItems)
            {
                // Position in the cache plus m_FirstCachedItem gives the data row. Example: with
                // m_FirstCachedItem 3, the second cached slot shows row 4.
                MissionShowData newData = m_ShowData[index + m_FirstCachedItem];

                if (Project2App.instance.m_GameDataManager.m_GameSystemData.CheckIfNewQuest(newData.GUID))
                {
                    Transform backgroundTransTemp = transTemp.FindChild("Background").transform;
                    // The z coordinate is replaced by the bounds' centre z, so only x and y decide
                    // whether the slot counts as visible.
                    Vector3 slotCenter = new Vector3(backgroundTransTemp.position.x, backgroundTransTemp.position.y, scrollableAreaBounds.center.z);

                    if (scrollableAreaBounds.Contains(slotCenter))
                    {
                        Project2App.instance.m_GameDataManager.m_GameSystemData.RemoveNewQuest(newData.GUID);
                        // Saves once for every quest cleared here, not once per pass.
                        Project2App.instance.m_GameDataManager.SaveData();
                    }
                }
                index++;
            }
        }

        /// <summary>
        /// The transform may be a recycled slot whose slide tween from MoveClickSlotOut or
        /// MoveSlotUp is still running. Killing its tweens first stops them from moving the slot
        /// after the base call has placed it.
        /// </summary>
        protected override void CustomizeListObject(Transform contentRoot, int itemId)
        {
            //Stop moving work first
            contentRoot.DOKill();

            base.CustomizeListObject(contentRoot, itemId);
            cUI_MissionListMenuSlot missionData = contentRoot.gameObject.GetComponent<cUI_MissionListMenuSlot>();
            missionData.SetData(m_ShowData[itemId]);
        }

        protected override void ClearListObject(Transform contentRoot)
        {
            base.ClearListObject(contentRoot);
        }

        /// <summary>
        /// Both arrows start visible. Both are hidden when the content fits the visible area;
        /// otherwise the top arrow is hidden at scroll Value 0 or below and the bottom arrow at 1
        /// or above. Example: content 800 and visible 600 at Value 0 leaves only the bottom arrow.
        /// </summary>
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
            else if (m_ScrollableArea.Value <= 0)
            {
                m_ArrowTop.gameObject.SetActive(false);
            }
            else if (m_ScrollableArea.Value >= 1)
            {
                m_ArrowBottom.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Called when this list's tab is selected, so that already-placed slots refresh their
        /// details.
        /// </summary>
        public void UpdateSlotsDetail()
        {
            foreach (Transform slotTran in m_CachedContentItems)
            {
                cUI_MissionListMenuSlot comp = slotTran.gameObject.GetComponent<cUI_MissionListMenuSlot>();
                comp.UpdateDetail();
            }
        }
        /// <summary>
        /// Finds the cached slot that contains the clicked button, maps it to its data row and
        /// bounds-checks that row. It then branches: a daily refresh confirmation, a friend invite
        /// for an unfinished quest, or the reward path.
        /// </summary>
        void PressSlotButton(tk2dUIItem buttonItem)
        {
            int index = 0;
            int clickedIndex = -1;
            bool IfShowRefreshButton = false;
            foreach (Transform slotTran in m_CachedContentItems)
            {
                if (buttonItem.transform.IsChildOf(slotTran))
                {
                    clickedIndex = index;
                    cUI_MissionListMenuSlot comp = slotTran.gameObject.GetComponent<cUI_MissionListMenuSlot>();
                    // The refresh choice is read from the slot component, not from m_ShowData.
                    IfShowRefreshButton = comp.m_ShowRefreshButton;
                    break;
                }
                index++;
            }

            if (clickedIndex == -1)
            {
                return;
            }

            // Example: m_FirstCachedItem 4 and clickedIndex 2 give data row 6.
            int dataIndex = m_FirstCachedItem + clickedIndex;
            if (dataIndex < 0 || dataIndex >= m_ShowData.Count)
            {
                return;
            }

            m_NowClickID = dataIndex;

            //整批刷新?
            if (IfShowRefreshButton)
            {
                // OK on this confirmation box runs RefreshMission on the row just stored in
                // m_NowClickID.
                Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(2208));
                Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(2209));
                Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(RefreshMission);
                Singleton<GUIOKCancelBox>.instance.OpenEX();
            }
            else
            {
                //Mission沒達成
                if (m_ShowData[m_NowClickID].state == ENUM_QuestState.ENUM_QuestState_InProgress)
                {
                    // Only InProgress leads to the invite; every other state goes on to the reward
                    // path.
                    Mit2DUtility.InviteFbFriend(true);
                }
                else    //Mission已達成 -> 領獎勵
                {
                    // Only the first gift of the box is checked against the reward limit.
                    S_GiftData itemgift = m_ShowData[m_NowClickID].GiftData.Gifts[0];
                    // When the limit allows it, the reward is claimed at once without a prompt.
                    // Otherwise a warning box depends on the gift type, and a gift type not listed
                    // in the switch opens nothing.
                    bool rewardLimitEnough = Mit2DUtility.CheckRewardLimitEnough(itemgift.Type, itemgift.Count, itemgift.ID);
                    if (rewardLimitEnough == true)
                    {
                        GetReward(null);
                    }
                    else
                    {
                        switch (itemgift.Type)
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
                                // OK here still claims the reward despite the warning.
                                Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(GetReward);
                                Singleton<GUIOKCancelBox>.instance.OpenEX();
                                //caseGT: user guide
                                if (itemgift.Type == ENUM_GiftType.ENUM_GiftType_Gold ||
                                    itemgift.Type == ENUM_GiftType.ENUM_GiftType_SP)
                                {
                                    // The user guide with GUID 40 plays at most once, and only for
                                    // gold and SP rewards.
                                    if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(40))
                                    {
                                        Singleton<GUIUserGuide>.instance.PlayByGUID(40);
                                    }
                                }
                                break;
                            case ENUM_GiftType.ENUM_GiftType_Citizen:
                                Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(7015));
                                Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(7016));
                                Singleton<GUIOKCancelBox>.instance.SetCancelButtonText(GameDataDB.StrID(1424));
                                Singleton<GUIOKCancelBox>.instance.SetOKButtonText(GameDataDB.StrID(3601));
                                // Both buttons close this menu without claiming. Cancel marks the
                                // store and OK marks the citizen list for Close to open.
                                Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(SetCallStore);
                                Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(SetCallCitizenList);
                                Singleton<GUIOKCancelBox>.instance.OpenEX();
                                break;
                            case ENUM_GiftType.ENUM_GiftType_GachaTicket:
                            case ENUM_GiftType.ENUM_GiftType_Item:
                                Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(7015));
                                Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(7018));
                                Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(GetReward);
                                Singleton<GUIOKCancelBox>.instance.OpenEX();
                                break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// m_doingMoveEffect is raised before the request so that no list rebuild runs until the
        /// slide animation finishes. The wait overlay is shown only when GetQuestReward reports
        /// that the request went out.
        /// </summary>
        void GetReward(tk2dUIItem uiItem)
        {
            Singleton<GUIMissionListMenu>.instance.m_doingMoveEffect = true;
            if (JsonSlot_Quest.GetQuestReward(m_ShowData[m_NowClickID].Key))
            {
                Singleton<GUIWaitServerResponse>.instance.Show();
            }
        }
        /// <summary>
        /// For the row in m_NowClickID, it shows a HUD pop message for each stored gift and removes
        /// the quest from display through RemoveQuest.
        /// </summary>
        public void GetRewardSuccess()
        {
            List<S_GiftData> giftList = m_ShowData[m_NowClickID].GiftData.Gifts;

            for (int i = 0; i < giftList.Count; i++)
            {
                S_GiftData giftTmp = giftList[i];

                GUIHUD.instance.AddPopMessage(giftTmp.Type, giftTmp.ID, giftTmp.Count);

                RemoveQuest();
            }

        }
        /// <summary>
        /// Drops the row's GUID from the shown-quest record in game system data, then starts the
        /// slide-out.
        /// </summary>
        public void RemoveQuest()
        {
            //Remove Quest
            Project2App.instance.m_GameDataManager.m_GameSystemData.RemoveQuestShow(m_ShowData[m_NowClickID].GUID);

            MoveClickSlotOut();
        }
        /// <summary>
        /// Blocks taps with the full-screen item collider, then slides the clicked slot 1500 units
        /// left over 0.5 seconds with snapping. MoveSlotUp runs when the slide completes.
        /// </summary>
        void MoveClickSlotOut()
        {
            Singleton<GUIMissionListMenu>.instance.m_InputItemCollider.gameObject.SetActive(true);
            //Let slotUI get out of mask
            int slotIndex = m_NowClickID - m_FirstCachedItem;
            Transform tran = m_CachedContentItems[slotIndex];
            tran.DOLocalMoveX(tran.localPosition.x - 1500, 0.5f, true).OnComplete(MoveSlotUp);
        }
        /// <summary>
        /// Moves every other cached slot that sits lower (smaller local y) up by one m_ItemStride
        /// to close the gap. If the clicked slot was the lowest one, it ends the effect at once.
        /// </summary>
        void MoveSlotUp()
        {
            bool done = false;
            int slotIndex = m_NowClickID - m_FirstCachedItem;
            Transform tran = m_CachedContentItems[slotIndex];
            foreach (Transform tranTemp in m_CachedContentItems)
            {
                if (tranTemp != tran)
                {
                    if (tranTemp.localPosition.y < tran.localPosition.y)
                    {
                        //Workaround: 最後一個tweener執行中間不要Update。
                        if (done == false)
                        {
                            done = true;
                            // Only this first tween carries the completion callback. Its
                            // 0.51-second length makes MoveEffectEnd fire after the other
                            // 0.5-second tweens.
                            tranTemp.DOLocalMoveY(tranTemp.localPosition.y + m_ItemStride, 0.51f, true).OnComplete(MoveEffectEnd);
                        }
                        else
                        {
                            tranTemp.DOLocalMoveY(tranTemp.localPosition.y + m_ItemStride, 0.5f, true);
                        }
                    }
                }
            }

            if (done == false)
            {
                MoveEffectEnd();
            }
        }
        /// <summary>
        /// Clears m_doingMoveEffect first, because both Init calls below return without doing
        /// anything while it is set. It then rebuilds the two quest lists with a recomputed content
        /// length and unblocks input.
        /// </summary>
        void MoveEffectEnd()
        {
            Singleton<GUIMissionListMenu>.instance.m_doingMoveEffect = false;
            Singleton<GUIMissionListMenu>.instance.InitMissionList(true);
            Singleton<GUIMissionListMenu>.instance.InitDailyMissionList(true);

            Singleton<GUIMissionListMenu>.instance.m_InputItemCollider.gameObject.SetActive(false);

        }
        /// <summary>
        /// Cancel handler of the citizen-reward warning. CloseEX leads to Close, which opens the
        /// item mall.
        /// </summary>
        public void SetCallStore(tk2dUIItem uiItem)
        {
            Singleton<GUIMissionListMenu>.instance.m_callStore = true;
            Singleton<GUIMissionListMenu>.instance.CloseEX();
        }
        /// <summary>
        /// OK handler of the citizen-reward warning. Close will open the full citizen list.
        /// </summary>
        public void SetCallCitizenList(tk2dUIItem uiItem)
        {
            Singleton<GUIMissionListMenu>.instance.m_callCitizenList = true;
            Singleton<GUIMissionListMenu>.instance.CloseEX();
        }
        /// <summary>
        /// Asks the server to refresh the daily random quests, keyed by the clicked row. The wait
        /// overlay is shown only when the request went out. Every row's refresh flag is then
        /// cleared so that later clicks do not ask again.
        /// </summary>
        void RefreshMission(tk2dUIItem uiItem)
        {
            Singleton<GUIMissionListMenu>.instance.m_doingMoveEffect = true;
            if (JsonSlot_Quest.RefreshDailyRandomQuest(m_ShowData[m_NowClickID].Key))
            {
                Singleton<GUIWaitServerResponse>.instance.Show();
            }

            foreach (MissionShowData newData in m_ShowData)
            {
                if (newData.ShowRefreshButton)
                {
                    newData.ShowRefreshButton = false;
                }
            }
        }

        /// <summary>
        /// When the transform is not among the cached slots, nothing changes. Otherwise the row is
        /// removed, the list is redrawn, and both quest badges are recounted.
        /// </summary>
        public void RemoveSlotWithTransform(Transform tempTransform)
        {
            int index = -1;
            // The slot's position among cached items plus m_FirstCachedItem gives the m_ShowData
            // index.
            index = m_CachedContentItems.FindIndex(r => r == tempTransform);
            if (index < 0)
            {
                return;
            }

            // Removing the row shifts every later row one index down, so the redraw moves them up
            // one slot.
            m_ShowData.RemoveAt(index + m_FirstCachedItem);

            UpdateListGraphics();
            RefreshAllListObject();

            Singleton<GUIMissionListMenu>.instance.UpdateMissionRewardCount();
            Singleton<GUIMissionListMenu>.instance.UpdateDailyMissionRewardCount();
        }
    }

    /// <summary>
    /// Feeds a DynamicListController with AchievementShowData rows. Each row is the current stage
    /// of one achievement template, and clicks can claim that stage's reward.
    /// </summary>
    [System.Serializable]
    public class AchievementDynamicListController : DynamicListController
    {
        /// <summary>
        /// Ascending SortValue: a template with Sort 1 comes before one with Sort 3. Equal values
        /// return 0.
        /// </summary>
        public class TopPriorityComparer : IComparer<AchievementShowData>
        {
            public int Compare(AchievementShowData x, AchievementShowData y)
            {
                int retInt = 0;
                double sortValueX;
                double sortValueY;

                sortValueX = x.SortValue;
                sortValueY = y.SortValue;

                //值小排前面
                if (sortValueX < sortValueY)
                {
                    retInt = -1;
                }
                else if (sortValueX > sortValueY)
                {
                    retInt = 1;
                }

                return retInt;
            }
        }

        public tk2dSprite m_ArrowTop;
        public tk2dSprite m_ArrowBottom;
        public List<AchievementShowData> m_ShowData = new List<AchievementShowData>();
        /// <summary>
        /// Data index of the last clicked achievement row. GetReward and GetRewardSuccess read it.
        /// </summary>
        public int m_NowClickID { get; private set; }
        public AchievementDynamicListController()
        {
            m_NowClickID = 0;
        }

        /// <summary>
        /// Builds one row per achievement template index from 0 to 17. Rows with GUID 14 or 15 are
        /// left out until user guides 42 or 43 have played. Each row's state, gift box and goal
        /// come from the role's rewardStage and finishStage for that index.
        /// </summary>
        public void GetAchievementData()
        {
            //add every achievement into List
            m_ShowData.Clear();

            S_Achievement Achievement = Project2App.instance.roleSystem.GetRoleData().achievement;

            int rewardStage = -1;
            int finishStage = -1;

            // The index i addresses both the template table and the rewardStage, finishStage and
            // value arrays of the role's achievement data, and it is kept as the row's Type.
            for (int i = 0; i < 18; i++)
            {
                S_Achievement_Tmp tmpData = GameDataDB.AchievementDB.GetData(i);

                if (tmpData.GetGUID() == 14)
                {
                    if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(42))
                    {
                        continue;
                    }
                }
                else if (tmpData.GetGUID() == 15)
                {
                    if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(43))
                    {
                        continue;
                    }
                }

                rewardStage = Achievement.rewardStage[i];
                finishStage = Achievement.finishStage[i];

                AchievementShowData showData = new AchievementShowData();

                //State
                if (rewardStage >= 5)
                {
                    // Reached when rewardStage is 5 or more. Clamping it to 4 keeps the
                    // RewardBoxID and Condition lookups below on the last stage. Example:
                    // rewardStage 6 becomes 4.
                    showData.State = ENUM_Achievement_State.FinishLastStage;
                    rewardStage = 4;
                }
                else if (tmpData.RewardBoxID[rewardStage] == -1)
                {
                    // A box id of -1 at the current stage marks a stage past the template's last
                    // one. Stepping back one, for example from 3 to 2, shows the last real stage.
                    showData.State = ENUM_Achievement_State.FinishLastStage;
                    --rewardStage;
                }
                else if (rewardStage == finishStage)
                {
                    //have to do challenge of new stage
                    showData.State = ENUM_Achievement_State.InProgress;
                }
                else
                {
                    // rewardStage differs from finishStage, so this stage is finished but not yet
                    // claimed. Example: rewardStage 2 and finishStage 3 give Achieved, with the
                    // gift box from RewardBoxID[2].
                    showData.State = ENUM_Achievement_State.Achieved;
                }

                // Uses the possibly adjusted rewardStage, so the box and FinishCond both describe
                // the same stage.
                S_GiftBox_Tmp giftBox = GameDataDB.GiftBoxDB.GetData(tmpData.RewardBoxID[rewardStage]);

                showData.GUID = tmpData.GetGUID();
                // GetReward casts Type to ENUM_AchievementType for the server request.
                // GetRewardSuccess uses it to index the template table and rewardStage.
                showData.Type = (int)i;
                showData.IconName = tmpData.ResID;
                showData.Name = tmpData.Name_CH;
                showData.Note = tmpData.Note_CH;
                showData.FinishCond = tmpData.Condition[rewardStage];
                // Progress is the role's raw value for this achievement, while FinishCond is the
                // goal of the stage shown.
                showData.Progress = Achievement.value[i];
                showData.ShowProgressBar = Convert.ToBoolean(tmpData.ProgressBar);
                showData.GiftData = giftBox;
                showData.SortValue = tmpData.Sort;

                m_ShowData.Add(showData);
            }

            Mit2DUtility.InsertionSort<AchievementShowData>(m_ShowData, new TopPriorityComparer().Compare);
        }

        /// <summary>
        /// Counts only Achieved rows for the achievement badge.
        /// </summary>
        public int GetUncollectedRewardCount()
        {
            int retNum = 0;

            foreach (AchievementShowData newData in m_ShowData)
            {
                if (newData.State == ENUM_Achievement_State.Achieved)
                {
                    retNum++;
                }
            }

            return retNum;
        }

        /// <summary>
        /// Returns the sorted position of the first Achieved row, or -1. InitAchievementList
        /// scrolls to it when no index is given.
        /// </summary>
        public int GetUncollectedRewardDataIndex()
        {
            int retNum = 0;

            foreach (AchievementShowData newData in m_ShowData)
            {
                if (newData.State == ENUM_Achievement_State.Achieved)
                {
                    return retNum;
                }
                retNum++;
            }

            return -1;
        }

        /// <summary>
        /// Returns the sorted position of the row whose Type matches, or -1 when no row has it, for
        /// example a row skipped in GetAchievementData.
        /// </summary>
        public int GetAchievementIndexByType(ENUM_AchievementType type)
        {
            int retNum = 0;

            foreach (AchievementShowData newData in m_ShowData)
            {
                if (newData.Type == (int)type)
                {
                    return retNum;
                }
                retNum++;
            }

            return -1;
        }

        public override int GetDisplayDataCount()
        {
            return m_ShowData.Count;
        }

        /// <summary>
        /// Attaches PressSlotButton once to each pooled slot button after the base call has created
        /// the pool.
        /// </summary>
        public override void CreateListGraphics()
        {
            base.CreateListGraphics();

            foreach (Transform slotTran in m_UnusedContentItems)
            {
                cUI_AchievementListMenuSlot comp = slotTran.gameObject.GetComponent<cUI_AchievementListMenuSlot>();
                comp.m_Button.OnClickUIItem += PressSlotButton;
            }
        }

        protected override void CustomizeListObject(Transform contentRoot, int itemId)
        {
            base.CustomizeListObject(contentRoot, itemId);
            cUI_AchievementListMenuSlot ach = contentRoot.gameObject.GetComponent<cUI_AchievementListMenuSlot>();
            ach.SetData(m_ShowData[itemId]);
        }

        protected override void ClearListObject(Transform contentRoot)
        {
            base.ClearListObject(contentRoot);
        }

        /// <summary>
        /// Same arrow rules as the mission list: both hidden when the content fits, the top one
        /// hidden at Value 0 or below, the bottom one at 1 or above.
        /// </summary>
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
            else if (m_ScrollableArea.Value <= 0)
            {
                m_ArrowTop.gameObject.SetActive(false);
            }
            else if (m_ScrollableArea.Value >= 1)
            {
                m_ArrowBottom.gameObject.SetActive(false);
            }
        }
        public void UpdateSlotsDetail()
        {
            foreach (Transform slotTran in m_CachedContentItems)
            {
                cUI_AchievementListMenuSlot comp = slotTran.gameObject.GetComponent<cUI_AchievementListMenuSlot>();
                comp.UpdateDetail();
            }
        }

        /// <summary>
        /// Maps the clicked button to its data row the same way as the mission list. Rows with GUID
        /// 14, 15 or 13 whose State converts to 0 open the fan page, the rating prompt or the
        /// friend invite and stop there. All other clicks go to the reward path.
        /// </summary>
        void PressSlotButton(tk2dUIItem buttonItem)
        {
            int index = 0;
            int clickedIndex = -1;
            foreach (Transform slotTran in m_CachedContentItems)
            {
                if (buttonItem.transform.IsChildOf(slotTran))
                {
                    clickedIndex = index;
                    break;
                }
                index++;
            }

            if (clickedIndex == -1)
            {
                return;
            }

            int dataIndex = m_FirstCachedItem + clickedIndex;
            if (dataIndex < 0 || dataIndex >= m_ShowData.Count)
            {
                return;
            }

            m_NowClickID = dataIndex;

            if (m_ShowData[m_NowClickID].GUID == 14 && (int)m_ShowData[m_NowClickID].State == 0)
            {
                Project2App.instance.FacebookSys.FBOpenFanPage(null);
                return;
            }
            else if (m_ShowData[m_NowClickID].GUID == 15 && (int)m_ShowData[m_NowClickID].State == 0)
            {
                Project2App.instance.RateUs(null);
                return;
            }
            else if (m_ShowData[m_NowClickID].GUID == 13 && (int)m_ShowData[m_NowClickID].State == 0)
            {
                Mit2DUtility.InviteFbFriend(false);
                return;
            }

            // Same rule as the mission list: only the first gift is checked against the limit.
            // When the limit allows it, the reward is claimed at once; otherwise a warning box
            // depends on the gift type.
            S_GiftData itemgift = m_ShowData[m_NowClickID].GiftData.Gifts[0];
            bool rewardLimitEnough = Mit2DUtility.CheckRewardLimitEnough(itemgift.Type, itemgift.Count, itemgift.ID);
            if (rewardLimitEnough == true)
            {
                GetReward(null);
            }
            else
            {

                switch (itemgift.Type)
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
                        Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(GetReward);
                        Singleton<GUIOKCancelBox>.instance.OpenEX();
                        //caseGT: user guide
                        if (itemgift.Type == ENUM_GiftType.ENUM_GiftType_Gold ||
                            itemgift.Type == ENUM_GiftType.ENUM_GiftType_SP)
                        {
                            if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(40))
                            {
                                Singleton<GUIUserGuide>.instance.PlayByGUID(40);
                            }
                        }
                        break;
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
                        Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(GetReward);
                        Singleton<GUIOKCancelBox>.instance.OpenEX();
                        break;
                }
            }
        }

        /// <summary>
        /// Requests the reward for the clicked row's achievement type. Unlike the quest version, it
        /// does not raise m_doingMoveEffect, and no slide animation follows.
        /// </summary>
        void GetReward(tk2dUIItem uiItem)
        {
            if (JsonSlot_Achievement.GetAchievementReward((ENUM_AchievementType)m_ShowData[m_NowClickID].Type))
            {
                Singleton<GUIWaitServerResponse>.instance.Show();
            }
        }

        /// <summary>
        /// Checks that the template and the gift box for the role's current rewardStage exist, and
        /// shows an error box and stops if either is missing. It then pops one HUD message per gift
        /// stored on the row and drops the row's GUID from the achievement-show record.
        /// </summary>
        public void GetRewardSuccess()
        {
            int achievementType = m_ShowData[m_NowClickID].Type;

            S_Achievement_Tmp tmpData = GameDataDB.AchievementDB.GetData(achievementType);
            if (tmpData == null)
            {
                Singleton<GUIMessageBox>.instance.Show("無法取得成就樣版", "GetRewardSuccess Failed!", ENUM_MessageBoxType.OK);
                return;
            }

            // Read fresh from role data here, not taken from the value stored when the row was
            // built.
            int rewardStage = Project2App.instance.roleSystem.GetRoleData().achievement.rewardStage[achievementType];

            S_GiftBox_Tmp giftBox = GameDataDB.GiftBoxDB.GetData(tmpData.RewardBoxID[rewardStage]);
            if (giftBox == null)
            {
                Singleton<GUIMessageBox>.instance.Show("無法取得禮包樣版", "GetRewardSuccess Failed!", ENUM_MessageBoxType.OK);
                return;
            }

            // The messages come from the gifts stored on the row when GetAchievementData ran, not
            // from the giftBox just looked up.
            List<S_GiftData> giftList = m_ShowData[m_NowClickID].GiftData.Gifts;

            for (int i = 0; i < giftList.Count; i++)
            {
                S_GiftData giftTmp = giftList[i];

                GUIHUD.instance.AddPopMessage(giftTmp.Type, giftTmp.ID, giftTmp.Count);

                Project2App.instance.m_GameDataManager.m_GameSystemData.RemoveAchievementShow(m_ShowData[m_NowClickID].GUID);
            }

        }
        /// <summary>
        /// Cancel handler of the citizen-reward warning for achievements. Close will open the item
        /// mall.
        /// </summary>
        public void SetCallStore(tk2dUIItem uiItem)
        {
            Singleton<GUIMissionListMenu>.instance.m_callStore = true;
            Singleton<GUIMissionListMenu>.instance.CloseEX();
        }
        /// <summary>
        /// OK handler of the citizen-reward warning for achievements. Close will open the citizen
        /// list.
        /// </summary>
        public void SetCallCitizenList(tk2dUIItem uiItem)
        {
            Singleton<GUIMissionListMenu>.instance.m_callCitizenList = true;
            Singleton<GUIMissionListMenu>.instance.CloseEX();
        }

        /// <summary>
        /// Removes the row at the cached position of the given slot and redraws this list.
        /// </summary>
        public void RemoveSlotWithTransform(Transform tempTransform)
        {
            int index = -1;
            index = m_CachedContentItems.FindIndex(r => r == tempTransform);

            m_ShowData.RemoveAt(index);

            UpdateListGraphics();
            RefreshAllListObject();
        }
    }

    #endregion

    #region Functions

    #region protected
    /// <summary>
    /// Builds the slot pools of all three lists once, which also attaches the click handlers. The
    /// opening tab is 1 (regular quests) until user guide 12 has played, and 0 (daily quests) after
    /// that.
    /// </summary>
    protected virtual void Awake()
    {
        m_MissionDynamicListController.CreateListGraphics();
        m_DailyMissionDynamicListController.CreateListGraphics();
        m_AchievementDynamicListController.CreateListGraphics();

        if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(12))
        {
            m_ToggleButtonGroupTag.SelectedIndex = 1;
        }
        else
        {
            m_ToggleButtonGroupTag.SelectedIndex = 0;
        }
    }
    #endregion

    #region public
    /// <summary>
    /// Sizes both input colliders to the UI screen and subscribes the close and tab handlers. It
    /// labels the three tabs from string IDs 2212 to 2214: tab 0 gets 2212, tab 1 2213 and tab 2
    /// 2214.
    /// </summary>
    private void Start()
    {
        InitPos();

        BoxCollider comp = m_InputMaskCollider.GetComponent<BoxCollider>();
        comp.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1.0f);

        comp = m_InputItemCollider.GetComponent<BoxCollider>();
        comp.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 0.5f);

        m_CloseButton.OnClickUIItem += OnCloseButtonClick;

        m_ToggleButtonGroupTag.OnChange += OnPressTagBtn;

        for (int i = 0; i < 3; i++)
        {
            m_ToggleButtonGroupTag.ToggleBtns[i].transform.Find("Text").GetComponent<TextMesh>().text = GameDataDB.StrID((2212 + i));
        }
    }
    /// <summary>
    /// Unity calls Update only while this object is active and enabled, so the Facebook system is
    /// updated each frame only while the menu is shown.
    /// </summary>
    void Update()
    {
        Project2App.instance.FacebookSys.Update();
    }
    /// <summary>
    /// Clears the new marks of quests visible at the moment of closing. It then moves the menu to
    /// the TouchDisabled layer so that no further taps arrive during closing; Open moves it back to
    /// GUI.
    /// </summary>
    void OnCloseButtonClick(tk2dUIItem uiItem)
    {
        m_MissionDynamicListController.CheckIfShowNew(null);
        m_DailyMissionDynamicListController.CheckIfShowNew(null);

        Mit2DUtility.ChangeLayersRecursively(transform, "TouchDisabled");
        //close window
        CloseEX();
        Debug.Log("OnCloseButtonClick");
    }
    /// <summary>
    /// Colours the selected tab's label light and the other two grey. It hides all three scroll
    /// areas, then shows the selected one and refreshes its slot details. An index outside 0 to 2
    /// leaves every list hidden.
    /// </summary>
    void OnPressTagBtn(tk2dUIToggleButtonGroup toggleButtonGroup)
    {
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

        m_MissionDynamicListController.m_ScrollableArea.gameObject.SetActive(false);
        m_DailyMissionDynamicListController.m_ScrollableArea.gameObject.SetActive(false);
        m_AchievementDynamicListController.m_ScrollableArea.gameObject.SetActive(false);

        switch (toggleButtonGroup.SelectedIndex)
        {
            case (1):
                m_MissionDynamicListController.m_ScrollableArea.gameObject.SetActive(true);
                m_MissionDynamicListController.UpdateSlotsDetail();
                break;

            case (0):
                m_DailyMissionDynamicListController.m_ScrollableArea.gameObject.SetActive(true);
                m_DailyMissionDynamicListController.UpdateSlotsDetail();
                break;

            case (2):
                m_AchievementDynamicListController.m_ScrollableArea.gameObject.SetActive(true);
                m_AchievementDynamicListController.UpdateSlotsDetail();
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Shows the regular-quest badge with the count of finished but unclaimed rows, or hides it
    /// when the count is zero.
    /// </summary>
    void UpdateMissionRewardCount()
    {
        int count = m_MissionDynamicListController.GetUncollectedRewardCount();
        if (count > 0)
        {
            m_missionRewardCount.gameObject.SetActive(true);
            m_missionRewardCountText.text = Convert.ToString(count);
        }
        else
        {
            m_missionRewardCount.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Does nothing while m_doingMoveEffect is set. Otherwise it rebuilds the regular-quest rows,
    /// redraws them, clears new marks already in view, scrolls to the first claimable row and
    /// updates the badge.
    /// </summary>
    public void InitMissionList(bool callByMoveEffectEnd)
    {
        if (m_doingMoveEffect == false)
        {
            m_MissionDynamicListController.GetMissionData();

            if (callByMoveEffectEnd)
            {
                //DynamicListController的值會從上到下，重置ContentLength無法深到下，必須反過來
                m_MissionDynamicListController.m_ScrollableArea.ContentLength = m_MissionDynamicListController.GetDisplayDataCount() * m_MissionDynamicListController.GetItemStride() + m_MissionDynamicListController.m_SpacingBuffer;
            }

            m_MissionDynamicListController.UpdateListGraphics();
            m_MissionDynamicListController.RefreshAllListObject();

            // Runs after the redraw so that rows already inside the visible area lose their new
            // mark without any scrolling.
            m_MissionDynamicListController.CheckIfShowNew(null);

            int index = m_MissionDynamicListController.GetUncollectedRewardDataIndex();
            if (index >= 0)
            {
                m_MissionDynamicListController.ScrollToIndex(index);
            }

            UpdateMissionRewardCount();
        }
    }

    /// <summary>
    /// Daily counterpart of InitMissionList. It is gated by the same m_doingMoveEffect flag and
    /// follows the same order of steps.
    /// </summary>
    public void InitDailyMissionList(bool callByMoveEffectEnd)
    {
        if (m_doingMoveEffect == false)
        {
            m_DailyMissionDynamicListController.GetMissionData(true);

            if (callByMoveEffectEnd)
            {
                m_DailyMissionDynamicListController.m_ScrollableArea.ContentLength = m_DailyMissionDynamicListController.GetDisplayDataCount() * m_DailyMissionDynamicListController.GetItemStride() + m_DailyMissionDynamicListController.m_SpacingBuffer;
            }

            m_DailyMissionDynamicListController.UpdateListGraphics();
            m_DailyMissionDynamicListController.RefreshAllListObject();

            m_DailyMissionDynamicListController.CheckIfShowNew(null);

            int index = m_DailyMissionDynamicListController.GetUncollectedRewardDataIndex();
            if (index >= 0)
            {
                m_DailyMissionDynamicListController.ScrollToIndex(index);
            }

            UpdateDailyMissionRewardCount();
        }
    }

    /// <summary>
    /// Shows the daily badge with the count of finished but unclaimed daily rows, or hides it at
    /// zero.
    /// </summary>
    void UpdateDailyMissionRewardCount()
    {
        int count = m_DailyMissionDynamicListController.GetUncollectedRewardCount();
        if (count > 0)
        {
            m_dailyMissionRewardCount.gameObject.SetActive(true);
            m_dailyMissionRewardCountText.text = Convert.ToString(count);
        }
        else
        {
            m_dailyMissionRewardCount.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the achievement badge with the count of Achieved rows, or hides it at zero.
    /// </summary>
    void UpdateAchievementRewardCount()
    {
        int count = m_AchievementDynamicListController.GetUncollectedRewardCount();
        if (count > 0)
        {
            m_achievementRewardCount.gameObject.SetActive(true);
            m_achievementRewardCountText.text = Convert.ToString(count);
        }
        else
        {
            m_achievementRewardCount.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The default of -1 means scroll to the first Achieved row. An index passed by the caller
    /// wins, and if the index is still -1 no scrolling happens. This rebuild is not gated by
    /// m_doingMoveEffect.
    /// </summary>
    public void InitAchievementList(int index = -1)
    {
        m_AchievementDynamicListController.GetAchievementData();

        m_AchievementDynamicListController.UpdateListGraphics();
        m_AchievementDynamicListController.RefreshAllListObject();

        if (index == -1)
        {
            index = m_AchievementDynamicListController.GetUncollectedRewardDataIndex();
        }

        if (index >= 0)
        {
            m_AchievementDynamicListController.ScrollToIndex(index);
        }

        UpdateAchievementRewardCount();
    }

    /// <summary>
    /// Activates the object before building, so the lists and slot components are live while rows
    /// are assigned. It builds all three lists, applies the current tab and only then calls the
    /// base OpenEX.
    /// </summary>
    public override void OpenEX()
    {
        gameObject.SetActive(true);

        InitMissionList(false);
        //daily mission
        InitDailyMissionList(false);
        InitAchievementList();
        OnPressTagBtn(m_ToggleButtonGroupTag);

        base.OpenEX();
    }
    /// <summary>
    /// Opens like OpenEX, except that the achievement list scrolls to the friends-in-game
    /// achievement row and the achievement tab (index 2) is selected.
    /// </summary>
    public void OpenToFbFriendAchievement()
    {
        gameObject.SetActive(true);

        InitMissionList(false);
        //daily mission
        InitDailyMissionList(false);
        InitAchievementList(m_AchievementDynamicListController.GetAchievementIndexByType(ENUM_AchievementType.ENUM_Achievement_FBFriendInGame));

        m_ToggleButtonGroupTag.SelectedIndex = 2;
        OnPressTagBtn(m_ToggleButtonGroupTag);

        base.OpenEX();
    }
    /// <summary>
    /// Returns the menu to the GUI layer, registers it for the translucent mask and map input lock,
    /// and resets the three flags. It subscribes CheckIfShowNew to both quest lists' OnScroll;
    /// OnDisable removes those handlers.
    /// </summary>
    public override void Open()
    {
        base.Open();

        Mit2DUtility.ChangeLayersRecursively(transform, "GUI");

        Project2App.instance.AddShowTranslucentMaskMenuList(gameObject);
        Project2App.instance.mapManager.AddLockInputMenuList(gameObject);

        m_doingMoveEffect = false;
        m_callStore = false;
        m_callCitizenList = false;

        m_MissionDynamicListController.m_ScrollableArea.OnScroll += m_MissionDynamicListController.CheckIfShowNew;
        m_DailyMissionDynamicListController.m_ScrollableArea.OnScroll += m_DailyMissionDynamicListController.CheckIfShowNew;
        Singleton<GUIRoot>.instance.AddOpenUI(this);

        m_MissionDynamicListController.CheckIfShowNew(null);
        m_DailyMissionDynamicListController.CheckIfShowNew(null);

        // Any block left over from an unfinished slide is lifted when the menu opens again.
        m_InputItemCollider.gameObject.SetActive(false);
    }

    /// <summary>
    /// Resets the scale to 1, unregisters the mask and input lock, and opens the item mall or the
    /// citizen list when a reward warning asked for one. The store is checked first.
    /// </summary>
    public override void Close()
    {
        base.Close();
        gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        Project2App.instance.RemoveShowTranslucentMaskMenuList(gameObject);
        Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);

        if (m_callStore)
        {
            Singleton<GUIItemMall>.instance.GoToGoods(1);
        }
        else if (m_callCitizenList)
        {
            Singleton<GUICitizenListNew_Full>.instance.OpenEX();
        }

        Singleton<GUIRoot>.instance.RemoveOpenUI(this);
    }

    public override void CloseEX()
    {
        base.CloseEX();
    }

    /// <summary>
    /// Subscribes each list's base OnScroll handler whenever the object becomes enabled; OnDisable
    /// removes the same handlers.
    /// </summary>
    private void OnEnable()
    {
        m_MissionDynamicListController.m_ScrollableArea.OnScroll += m_MissionDynamicListController.OnScroll;
        m_DailyMissionDynamicListController.m_ScrollableArea.OnScroll += m_DailyMissionDynamicListController.OnScroll;
        m_AchievementDynamicListController.m_ScrollableArea.OnScroll += m_AchievementDynamicListController.OnScroll;
    }

    /// <summary>
    /// Each scroll area is checked before unsubscribing, since a destroyed Unity object compares
    /// false here. The CheckIfShowNew handlers that Open added are removed at the same time.
    /// </summary>
    private void OnDisable()
    {
        if (m_MissionDynamicListController.m_ScrollableArea)
        {
            m_MissionDynamicListController.m_ScrollableArea.OnScroll -= m_MissionDynamicListController.OnScroll;
            m_MissionDynamicListController.m_ScrollableArea.OnScroll -= m_MissionDynamicListController.CheckIfShowNew;
        }

        if (m_DailyMissionDynamicListController.m_ScrollableArea)
        {
            m_DailyMissionDynamicListController.m_ScrollableArea.OnScroll -= m_DailyMissionDynamicListController.OnScroll;
            m_DailyMissionDynamicListController.m_ScrollableArea.OnScroll -= m_DailyMissionDynamicListController.CheckIfShowNew;
        }

        if (m_AchievementDynamicListController.m_ScrollableArea)
        {
            m_AchievementDynamicListController.m_ScrollableArea.OnScroll -= m_AchievementDynamicListController.OnScroll;
        }
    }

    /// <summary>
    /// Counts straight from role data, not from the built lists. Every quest in the Finish state
    /// counts, of any type, and so does each of the 18 achievement indices whose rewardStage
    /// differs from finishStage. Example: 2 finished quests and one achievement at stages 1 and 2
    /// give 3.
    /// </summary>
    public int GetUncollectedRewardCount()
    {
        int retNum = 0;

        //dailyQuest
        Dictionary<int, S_QuestData> DicQuest = Project2App.instance.roleSystem.GetRoleData().questData;

        foreach (KeyValuePair<int, S_QuestData> pair in DicQuest)
        {
            S_QuestData questData = pair.Value;

            if (questData.state == ENUM_QuestState.ENUM_QuestState_Finish)
            {
                retNum++;
            }

        }

        S_Achievement Achievement = Project2App.instance.roleSystem.GetRoleData().achievement;

        int rewardStage = -1;
        int finishStage = -1;
        for (int i = 0; i < 18; i++)
        {
            S_Achievement_Tmp tmpData = GameDataDB.AchievementDB.GetData(i);

            rewardStage = Achievement.rewardStage[i];
            finishStage = Achievement.finishStage[i];

            if (rewardStage != finishStage)
            {
                retNum++;
            }
        }

        return retNum;
    }
    #endregion

    #endregion
}
