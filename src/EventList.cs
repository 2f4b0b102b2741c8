/*
 * Builds and shows the event screen: GetDataToShow turns the role's event slots into EventShowData
 * entries and hands their slot parts to the list controller, Show redraws the list and the detail
 * panel, and SetInfoUI renders one entry's description, rewards, bonus icons, fee and button
 * state. Because both lists are filled in the same loop, the controller's data index doubles as an
 * index into m_EventShowDataList. The attack path checks barracks level, gold and reward headroom,
 * offering a gold purchase or a confirmation where needed, before PrepareEvent starts a battle or
 * preview.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using GameDataEnum;

public class EventList : MonoBehaviour
{
    // Object 
    public GameObject m_SelfObject;

    // InfoContent 
    public GameObject m_InfoContent;

    public SmartTextMesh m_EventInfo;
    public TextMesh m_PassTitle;
    public TextMesh m_PassDetail;
    public TextMesh m_StageRewardTitle;
    public TextMeshPro m_GoldRewardValue;
    public TextMeshPro m_SoulRewardValue;
    public TextMesh m_BonusTitle;
    public List<tk2dSprite> m_BonusSprites = new List<tk2dSprite>();

    public tk2dUIItem m_AttackButton;
    public tk2dSprite m_AttadkDisabledSprite;
    public TextMesh m_AttackButtonText;
    public TextMeshPro m_AttackValue;

    public tk2dUIItem m_PreviewButton;
    public TextMesh m_PreviewButtonText;
    public tk2dSprite m_PreviewDisabledSprite;

    // ListController
    public EventDynamicListController m_EventListController;

    /// <summary>
    /// Detail data parallel to the controller's slot list; entry n here describes list item n.
    /// </summary>
    public List<EventShowData> m_EventShowDataList { get; private set; }

    //-------------[ Functions ]-------------

    protected virtual void Awake()
    {
        // Awake runs before OnEnable, so the pooled slots exist and clicks are routed to SetInfoUI
        // before any scroll handler is attached.
        m_EventListController.CreateListGraphics();
        m_EventListController.m_CallBackFunc = SetInfoUI;
        // Attack button
        m_AttackButton.OnClickUIItem += OnClickAttackButton;
        // Preview button
        m_PreviewButton.OnClickUIItem += OnClickPreviewButton;

        // initial
        m_EventShowDataList = new List<EventShowData>();

        // String
        m_PassTitle.text = GameDataDB.StrID(2401);
        m_StageRewardTitle.text = GameDataDB.StrID(2402);
        m_BonusTitle.text = GameDataDB.StrID(2403);
        m_AttackButtonText.text = GameDataDB.StrID(2001);
        m_PreviewButtonText.text = GameDataDB.StrID(2009);
    }
    
    private void Start()
    {

    }

    /// <summary>
    /// Scroll events drive both slot recycling and new-event marking; adding here and removing in
    /// OnDisable keeps one handler of each per enable.
    /// </summary>
    private void OnEnable()
    {
        // 將會 call DynamicListController's onScrool
        // 修改: 改為指定 function 進行呼叫
        m_EventListController.m_ScrollableArea.OnScroll += m_EventListController.OnScroll;
        m_EventListController.m_ScrollableArea.OnScroll += m_EventListController.CheckIfShowNew;
    }

    private void OnDisable()
    {
        // 將會 call DynamicListController's onScrool
        // 修改: 改為指定 function 進行呼叫
        m_EventListController.m_ScrollableArea.OnScroll -= m_EventListController.OnScroll;
        m_EventListController.m_ScrollableArea.OnScroll -= m_EventListController.CheckIfShowNew;
    }

    /// <summary>
    /// Call GetDataToShow first so the controller has data. Activating the object lets OnEnable
    /// attach the scroll handlers, then arrows, slots and new-event marks are refreshed against the
    /// current scroll position.
    /// </summary>
    public void Show()
    {
        m_SelfObject.SetActive(true);

        // 根據捲軸狀態，決定箭頭是否會顯示
        m_EventListController.UpdateListGraphics();
        m_EventListController.RefreshAllListObject();
        m_EventListController.CheckIfShowNew(m_EventListController.m_ScrollableArea);

        // 顯示目前選擇的活動介紹
        if (m_EventListController.GetDisplayDataCount() > 0)
        {
            m_InfoContent.gameObject.SetActive(true);
            // The stored selection is reused, so reopening the screen shows the same event if it
            // is still in range.
            SetInfoUI(m_EventListController.m_NowClickID);
        }
        else
        {
            m_InfoContent.gameObject.SetActive(false);
        }
    }

    public void Hide()
    {
        m_SelfObject.SetActive(false);
    }

    /// <summary>
    /// Rebuilds both lists from scratch on each call; a slot is included only when its template ID
    /// is non-negative and found in EventDB.
    /// </summary>
    public void GetDataToShow()
    {
        // 把現在存在的活動全部算出來 
        S_EventData tmpeventdata = Project2App.instance.roleSystem.GetRoleData().eventData;

        // 設定活動列表要顯示的東西
        List<EventSlotData> tmpeventslotdata = new List<EventSlotData>();

        // 檢查 tmp id array
        m_EventShowDataList.Clear();

        for (int i = 0; i < tmpeventdata.tmpID.Length; ++i)
        {
            // idx不是 -1 代錶有活動
            if (tmpeventdata.tmpID[i] >= 0)
            {
                S_Event_Tmp tmpdata = GameDataDB.EventDB.GetData(tmpeventdata.tmpID[i]);
                if(null == tmpdata)
                {
                    continue;
                }

                // 建立 EventShowData
                EventShowData tmpeventshowdata = new EventShowData();

                tmpeventshowdata.m_SlotData.m_TmpID = tmpeventdata.tmpID[i];
                tmpeventshowdata.m_SlotData.m_Name = tmpdata.Name_CH;
                tmpeventshowdata.m_SlotData.m_IconID = tmpdata.ResID;
                tmpeventshowdata.m_SlotData.m_PveProgress = tmpdata.PveTmpID;
                tmpeventshowdata.m_SlotData.m_PveLv = tmpdata.PvpLv;
                tmpeventshowdata.m_SlotData.m_Cycle = tmpdata.Cycle;
                tmpeventshowdata.m_SlotData.m_BeginHour = tmpdata.BeginHour;
                tmpeventshowdata.m_SlotData.m_EndTime = tmpeventdata.endTime[i];
                // 挑戰進度
                if (tmpeventdata.progress[i] < 0)
                {
                    // 一定打不到0 代表目前挑戰 PveTmp1 第零關
                    tmpeventshowdata.m_SlotData.m_NowProgress = 1;
                }
                else
                {
                    // Progress is shown one-based: a stored progress of 2 shows stage 3, and any
                    // negative value shows stage 1.
                    tmpeventshowdata.m_SlotData.m_NowProgress = tmpeventdata.progress[i] + 1;
                }
                // With MaxHardLv 3, progress 2 gives NowProgress 3 and the event stays playable;
                // progress 3 gives 4, which SetInfoUI treats as cleared.
                tmpeventshowdata.m_SlotData.m_MaxProgress = tmpdata.MaxHardLv;
                // 檢查 是否是新的
                tmpeventshowdata.m_SlotData.m_IsNew = Project2App.instance.m_GameDataManager.m_GameSystemData.CheckIfNewEvent(tmpeventshowdata.m_SlotData.m_TmpID);

                // 加入新資料
                tmpeventslotdata.Add(tmpeventshowdata.m_SlotData);

                // 根據目前活動進度，算出會開放的活動資料
                // 計算活動祕訣、需求、特殊物品
                tmpeventshowdata.m_InfoData.m_Info = tmpdata.Note_CH;
                tmpeventshowdata.m_InfoData.m_PassCondition = tmpdata.FinishCond;
                tmpeventshowdata.m_InfoData.m_CastleTmpID = tmpdata.CastleTmpID;
                // Rewards are computed from the raw stored progress, not the one-based
                // NowProgress.
                tmpeventshowdata.m_InfoData.m_GoldReward = Project2App.instance.roleSystem.GetRoleData().CalEventLootMax_Gold(tmpdata, tmpeventdata.progress[i]);
                tmpeventshowdata.m_InfoData.m_SoulReward = Project2App.instance.roleSystem.GetRoleData().CalEventLootMax_SP(tmpdata, tmpeventdata.progress[i]);

                // 計算可獲得的 star chip & WS & point
                for (int j = 0; j < 3; ++j)
                {
                    // 200000 為 樣板 GiftBoxTmp
                    int boxgiftid = 200000 + i * 10 + j;
                    // Gift box IDs come from the slot position i, not the template: slot 2 looks
                    // up 200020, 200021 and 200022, and missing ones are skipped, so an event has
                    // zero to three bonus types.
                    S_GiftBox_Tmp tmpgiftbox = GameDataDB.GiftBoxDB.GetData(boxgiftid);
                    if (null == tmpgiftbox)
                    {
                        continue;
                    }

                    // Only the first gift's type in each box becomes a bonus icon.
                    tmpeventshowdata.m_InfoData.m_BonusType.Add(tmpgiftbox.Gifts[0].Type);
                }

                // 加在最後面
                m_EventShowDataList.Add(tmpeventshowdata);
            }
        }

        // 完成時df計算
        m_EventListController.SetListToShow(tmpeventslotdata);
    }

    /// <summary>
    /// index is a data index from the list controller; Show calls this only when the list has
    /// items, because an empty list leaves the selection at -1.
    /// </summary>
    public void SetInfoUI( int index )
    {
        EventInfoData infodata = m_EventShowDataList[index].m_InfoData;

        m_EventInfo.UnwrappedText = infodata.m_Info;
        // The text is laid out at once so its renderer bounds are current when the titles below
        // are repositioned.
        m_EventInfo.NeedsLayout = true;
        m_EventInfo.ForceUpdate();
        // The pass text ID is offset by the condition; condition 1 also takes the castle unit's
        // name through string.Format, and if that unit is missing the unformatted text stays.
        m_PassDetail.text = GameDataDB.StrID(2413 + infodata.m_PassCondition);

        // 設定 pass 需求
        if (infodata.m_PassCondition == 1 )
        {
            S_Unit_Tmp tmpdata = GameDataDB.UnitDB.GetData(infodata.m_CastleTmpID);
            if(null == tmpdata )
            {
                MinoLinUtility.DebugErrorLogForUnityEditor("取 UNIT 樣板失敗");
            }
            else
            {
                m_PassDetail.text = string.Format( GameDataDB.StrID(2413 + infodata.m_PassCondition), tmpdata.Name_CH );
            }
        }

        m_GoldRewardValue.text = infodata.m_GoldReward.ToString();
        m_SoulRewardValue.text = infodata.m_SoulReward.ToString();

        // All icons are hidden first so an earlier event with more bonuses leaves none behind;
        // m_BonusSprites needs at least as many entries as bonus types, up to three.
        for (int i = 0; i < m_BonusSprites.Count; ++i )
        {
            m_BonusSprites[i].gameObject.SetActive(false);
        }
        // 設定特殊獎勵
        for (int i = 0; i < infodata.m_BonusType.Count; ++i)
        {
            tk2dSprite tmpbonus = m_BonusSprites[i];
            // The collection is looked up by name on each pass; if it is missing, that icon stays
            // hidden.
            tk2dSpriteCollectionData tmpspritedata = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("CommonUIIconCollection");
            if (null == tmpspritedata)
            {
                MinoLinUtility.DebugErrorLogForUnityEditor("Resources tk2dSpriteCollectionData can't find!  CollectionName:" + "CommonUIIconCollection");
            }
            else
            {
                switch (infodata.m_BonusType[i])
                {
                    case ENUM_GiftType.ENUM_GiftType_ItemmallPoint:
                        if (false == tmpbonus.SetSprite(tmpspritedata, "Icon_ItemMallPoint_new"))
                        {
                            MinoLinUtility.DebugErrorLogForUnityEditor("Resources can't find!  ResID: Icon_ItemMallPoint_new");
                        }
                        tmpbonus.scale = new Vector3(1.1f, 1.1f, 1.0f);
                        break;
                    case ENUM_GiftType.ENUM_GiftType_GachaTicket:
                        if (false == tmpbonus.SetSprite(tmpspritedata, "Icon_Ticket_new"))
                        {
                            MinoLinUtility.DebugErrorLogForUnityEditor("Resources can't find!  ResID: Icon_Ticket_new");
                        }
                        {
                            tmpbonus.scale = new Vector3(1.1f, 1.1f, 1.0f);
                        }
                        break;
                    case ENUM_GiftType.ENUM_GiftType_EP_STR:
                    case ENUM_GiftType.ENUM_GiftType_EP_AGI:
                    case ENUM_GiftType.ENUM_GiftType_EP_INT:
                    case ENUM_GiftType.ENUM_GiftType_EP_ETC:
                        {
                            // The four star-chip gift types map to icon names by appending their
                            // enum integer minus 7 to Icon_StarChip.
                            string resid = "Icon_StarChip" + ((int)infodata.m_BonusType[i] - 7).ToString();
                            if (false == tmpbonus.SetSprite(tmpspritedata, resid ))
                            {
                                MinoLinUtility.DebugErrorLogForUnityEditor("Resources can't find!  ResID: " + resid);
                            }
                            tmpbonus.scale = new Vector3(1.0f, 1.0f, 1.0f);
                        }
                        break;
                }

                // Icons whose type matches no case are still shown, with whatever sprite the slot
                // already had.
                tmpbonus.gameObject.SetActive(true);
            }
        }

        // 根據文字大小，調整 Pass 和 Stage Reward 的位置
        Bounds tmpbounds = m_EventInfo.renderer.bounds;
        Vector3 tmppos = m_PassTitle.transform.position;
        // Places the pass title 20 units below the bottom of the description text, its position
        // minus its rendered height, so long descriptions push it down.
        tmppos.y = m_EventInfo.transform.position.y - tmpbounds.size.y - 20.0f;
        m_PassTitle.transform.position = tmppos;

        tmpbounds = m_PassDetail.renderer.bounds;
        tmppos = m_StageRewardTitle.transform.position;
        // The reward title follows the pass detail the same way, so this must run after the pass
        // detail text is set.
        tmppos.y = m_PassDetail.transform.position.y - tmpbounds.size.y - 20.0f;
        m_StageRewardTitle.transform.position = tmppos;

        // 計算挑戰費用
        m_AttackValue.text = string.Format("{0:N0}", CombatManager.CalPrepareCombatFee(false));
        // The fee is shown with group separators, such as 12345 as 12,345 in an English culture,
        // and its gradient switches when gold is below the fee.
        TMPro.VertexGradient tmpcolor = m_AttackValue.colorGradient;
        if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold < CombatManager.CalPrepareCombatFee(false))
        {
            tmpcolor.topLeft = new Color32(254, 61, 29, 255);
            tmpcolor.topRight = new Color32(254, 61, 29, 255);
            tmpcolor.bottomLeft = new Color32(208, 25, 5, 255);
            tmpcolor.bottomRight = new Color32(208, 25, 5, 255);
            m_AttackValue.colorGradient = tmpcolor;
        }
        else
        {
            tmpcolor.topLeft = new Color32(234, 234, 234, 255);
            tmpcolor.topRight = new Color32(255, 255, 255, 255);
            tmpcolor.bottomLeft = new Color32(157, 157, 157, 255);
            tmpcolor.bottomRight = new Color32(158, 158, 158, 255);
            m_AttackValue.colorGradient = tmpcolor;
        }

        // 判斷 已刷完，不能攻打也不能做試打模式
        if (m_EventShowDataList[index].m_SlotData.m_NowProgress > m_EventShowDataList[index].m_SlotData.m_MaxProgress)
        {
            // A cleared event disables both attack and preview buttons and shows their disabled
            // overlays.
            m_AttackButton.enabled = false;
            m_AttadkDisabledSprite.gameObject.SetActive(true);
            m_PreviewButton.enabled = false;
            m_PreviewDisabledSprite.gameObject.SetActive(true);
        }
        else
        {
            m_AttackButton.enabled = true;
            m_AttadkDisabledSprite.gameObject.SetActive(false);
            m_PreviewButton.enabled = true;
            m_PreviewDisabledSprite.gameObject.SetActive(false);
        }
    }

    //-------------[ Call Back function ]-------------
    // 攻打事件
    private void OnClickAttackButton(tk2dUIItem uiItem)
    {
        // 檢查兵營有沒有開，沒有開不能打事件
        int barracklv = Project2App.instance.roleSystem.GetRoleData().GetBarrackNowStarLv();
        // With no barracks, the event menu and its parent are queued to close and reopen around
        // the barracks screen, and the message box's OK opens it.
        if (barracklv <= 0)
        {
            Singleton<GUIBarrack>.instance.m_WaitCloseUIList.Add(Singleton<GUIEventMenu>.instance.m_Parent);
            Singleton<GUIBarrack>.instance.m_WaitCloseUIList.Add(Singleton<GUIEventMenu>.instance);

            Singleton<GUIBarrack>.instance.m_WaitOpenUIList.Add(Singleton<GUIEventMenu>.instance.m_Parent);
            Singleton<GUIBarrack>.instance.m_WaitOpenUIList.Add(Singleton<GUIEventMenu>.instance);

            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(4105), GameDataDB.StrID(4101), ENUM_MessageBoxType.OK, Singleton<GUIBarrack>.instance.OnOpenButtonClick);
            return;
        }

        // The name is read before the gold check because only the purchase message uses it.
        string eventname = m_EventShowDataList[m_EventListController.m_NowClickID].m_SlotData.m_Name;
        // 計算挑戰費用
        int combatfee = CombatManager.CalPrepareCombatFee(false);
        // 判斷有沒有錢打出去
        if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold >= combatfee)
        {
            // 可能拿到超過上限的獎勵
            if (CheckIfEnoughResourceSpace(m_EventShowDataList[m_EventListController.m_NowClickID]))
            {
                // Enough gold and room for the full reward: the battle is prepared at once.
                PrepareEvent(false);
            }
            else
            {
                // 可能值沒有存下來就出事件
                Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(4115));
                // Otherwise the player confirms through AttackEvent, which leads to the same
                // PrepareEvent call.
                Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(4116));
                Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(AttackEvent);
                Singleton<GUIOKCancelBox>.instance.OpenEX();

                // 開啟UserGuide
                if (false == Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID((int)ENUM_UserGuideTrigger.ENUM_UserGuideTrigger_EventGoldOverflow))
                {
                    // The overflow guide is played only the first time this case comes up.
                    Singleton<GUIUserGuide>.instance.PlayByGUID((int)ENUM_UserGuideTrigger.ENUM_UserGuideTrigger_EventGoldOverflow);
                }
            }
        }
        else
        {
            // 根據需求計算買金幣的價格
            int needgold = combatfee - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
            int buyprice = 0;
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, needgold, ref buyprice);

            Singleton<GUIItemMallConfirmBox>.instance.SetTitle(string.Format(GameDataDB.StrID(103), string.Empty));
            Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(2008), needgold, GameDataDB.StrID(901), buyprice, GameDataDB.StrID(903), eventname));
            Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnBuyGoldThenAttackConfirmOKClick);

            // The box's OK runs OnBuyGoldThenAttackConfirmOKClick, which recomputes the shortfall
            // at that moment.
            Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, buyprice);
        }
    }

    /// <summary>
    /// Finds which of the first five event slots holds the selected template, passes that position
    /// to PrepareEventGame with mode 0 for preview or 1 for battle, stores position and stored
    /// progress in tempRoleData, and flags whichever of the PVE or PVP screens is active to open
    /// its event menu.
    /// </summary>
    private void PrepareEvent(bool isPreview)
    {
        // 開啟 準備事件
        int tmppos = -1;
        for (int i = 0; i < 5; ++i)
        {
            if (Project2App.instance.roleSystem.GetRoleData().eventData.tmpID[i] == m_EventShowDataList[m_EventListController.m_NowClickID].m_SlotData.m_TmpID)
            {
                tmppos = i;
                break;
            }
        }

        // 呼叫戰鬥系統準備
        if( isPreview )
        {
            // 試打模式
            JsonSlot_Event.PrepareEventGame(0, tmppos, 0u);
        }
        else
        {
            // 戰鬥模式
            JsonSlot_Event.PrepareEventGame(1, tmppos, 0u);
        }

        // The stored progress, not NowProgress, is saved as the hard level.
        Project2App.instance.roleSystem.GetRoleData().tempRoleData.eventPos = tmppos;
        // 硬度
        Project2App.instance.roleSystem.GetRoleData().tempRoleData.eventHardLv = Project2App.instance.roleSystem.GetRoleData().eventData.progress[tmppos];
        // 開啟 PVE menu
        if (Singleton<GUIPVE>.instance.gameObject.activeInHierarchy)
        {
            GUIPVE.m_OpenEventMenu = true;
        }
        else if (Singleton<GUIPVP>.instance.gameObject.activeInHierarchy)
        {
            GUIPVP.m_OpenEventMenu = true;
        }
    }

    // 攻打事件
    void AttackEvent(tk2dUIItem uiItem)
    {
        // 開啟 準備事件
        PrepareEvent(false);
    }

    /// <summary>
    /// Returns false when the maximum reward would exceed a cap: gold counts the fee as spent, soul
    /// points do not. Example: reward 500, gold 9000, fee 200 and cap 9200 give 9300, over the cap.
    /// </summary>
    private bool CheckIfEnoughResourceSpace(EventShowData eventData)
    {
        int gold = eventData.m_InfoData.m_GoldReward;
        int sp = eventData.m_InfoData.m_SoulReward;

        int fee = CombatManager.CalPrepareCombatFee(false);

        int nowgold = Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
        int maxgold = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resGoldMax;
        int nowsp = Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp;
        int maxsp = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resSPMax;

        if ((gold + nowgold - fee) > maxgold || (sp + nowsp)> maxsp )
        {
            return false;
        }

        return true;
    }

    // 試打模式
    void OnClickPreviewButton(tk2dUIItem uiItem)
    {
        // 開啟 準備事件
        PrepareEvent(true);
    }

    // 買金幣後可攻打
    void OnBuyGoldThenAttackConfirmOKClick(tk2dUIItem uiItem)
    {
        // The price is recomputed from current gold rather than reused from the earlier message,
        // so it matches the balance when the player confirms.
        int combatfee = CombatManager.CalPrepareCombatFee(false);
        int needgold = combatfee - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
        int ipointGold = 0;
        C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, needgold, ref ipointGold);

        int need = ipointGold;
        // With too few item mall points the player is offered the top-up flow instead; otherwise
        // the battle is prepared.
        if (need > 0 && Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < need)
        {
            // IAP 儲值不夠
            Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
            Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
            Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
        }
        else
        {
            PrepareEvent(false);
        }
    }
}
