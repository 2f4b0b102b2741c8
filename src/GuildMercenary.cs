/*
 * Drives a guild mercenary screen with three parts: a row of hire slots unlocked by the guild
 * building's level, the player's own outgoing-mercenary slot, and a collect button for a diamond
 * bonus. Show resets any pending hire, rebuilds the row, fills hired slots from the role data's
 * mercenaryIn dictionary (keyed by slot index), then refreshes the reward and own-slot displays. A
 * hire starts when an entry from the mercenary list is dropped on a slot. It then goes through
 * HireMercenary, which checks for duplicates and gold and may open a purchase confirm box, then
 * through ConfirmHireMercenary to HireProcess, which sends the request. Drag and drop runs through
 * the shared GUIExchangeInfo singleton: drag handlers store an S_ExchangeData, and drop handlers
 * read its source type, act on it and then clear it with Drop. Here server requests only open a
 * wait box; the display is refreshed through the public Update and Refresh methods.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CallbackDefs;

public class GuildMercenary : MonoBehaviour {
    /// <summary>
    /// Index into m_MercenarySlot of the highlighted slot; it is -1 after UnselectMercenarySlot or
    /// after a click whose item matches no slot.
    /// </summary>
    public int m_SelectedSlotIndex { get; private set; }

    public List<cUI_BarrackMercenarySlot> m_MercenarySlot = new List<cUI_BarrackMercenarySlot>();
    private List<bool> m_SlotUsed = new List<bool>();

    public TextMesh m_TopFrameTitle;
    public TextMesh m_TopFrameNote;
    public TextMesh m_BottomFrameTitle;
    public TextMesh m_BottomFrameNote;
    public TextMesh m_RewardText;
    public TMPro.TextMeshPro m_DiamondAmountText;
    public tk2dUIItem m_CollectBtn;
    public tk2dSprite m_CollectBtnDisableSprite;

	public cUI_CitizenSlot m_MyMercenarySlot;

    /// <summary>
    /// Slot index to hired mercenary. It is read once in Awake, so it keeps pointing at the
    /// dictionary object the role data held at that moment.
    /// </summary>
    private Dictionary<int, S_MercenaryIn> m_MercenaryList;
    /// <summary>
    /// This field and m_SlotIndexForHire hold the pending hire between HireMercenary and
    /// ConfirmHireMercenary, because the confirm box callback only receives the clicked UI item.
    /// Show resets both to -1.
    /// </summary>
    private int m_MercenaryRoleDBID;
    private int m_SlotIndexForHire;

    /// <summary>
    /// Earliest UTC time at which another outgoing-mercenary request may be sent; Awake sets it to
    /// now, so no cooldown applies at first.
    /// </summary>
    public DateTime m_CDTime { get; private set; }

    protected virtual void Awake()
    {
        // Handlers for the own slot are added once here, while the row slots get theirs again on
        // every Show through InitSlots.
        m_MyMercenarySlot.m_ItemButton.OnClickUIItem += OnMyMercenarySlotClick;
        m_MyMercenarySlot.m_ItemButton.OnDropUIItem += OnMyMercenarySlotDrop;
        m_MyMercenarySlot.m_ItemButton.OnDragUIItem += OnMyMercenarySlotDrag;

        m_CollectBtn.OnClickUIItem += OnCollectButtonClick;

        m_RewardText.text = string.Format(GameDataDB.StrID(3563));
        m_MercenaryList = Project2App.instance.roleSystem.GetRoleData().mercenaryIn;

        m_CDTime = DateTime.UtcNow;
    }

    void Start()
    {
        m_TopFrameTitle.text = GameDataDB.StrID(3558);
        m_TopFrameNote.text = GameDataDB.StrID(3560);

        m_BottomFrameTitle.text = GameDataDB.StrID(3559);
        // The literal 20 is passed into the note's format string; RefreshRewardInfo uses the same
        // literal as its mcBonus_Got threshold.
        m_BottomFrameNote.text = string.Format(GameDataDB.StrID(3561), 20);
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    public void Show()
    {
        // Clearing the pending hire keeps a confirm box left over from an earlier visit from
        // acting on old ids.
        m_MercenaryRoleDBID = -1;
        m_SlotIndexForHire = -1;

        gameObject.SetActive(true);

        // Order matters: InitSlots marks every unlocked slot ADD, and SetSlotsData then turns the
        // ones with data into HIRED; in the reverse order, hired slots would be shown as empty.
        InitSlots();
        SetSlotsData();
        RefreshRewardInfo();
        RefreshMyMercenarySlot();
    }

    public void SetCDTime()
    {
        // Cooldown is now plus 2000 ms; a request sent at time t blocks drops on the own slot
        // until t + 2 s.
        m_CDTime = DateTime.UtcNow;
        m_CDTime = m_CDTime.AddMilliseconds(2000);
    }

    public void HireMercenary(int roleDBID, int posIndex)
    {
        // The ids are stored before any check so that ConfirmHireMercenary can read them later
        // from the confirm box's OK callback.
        m_MercenaryRoleDBID = roleDBID;
        m_SlotIndexForHire = posIndex;

        MercenaryData mercenaryData = Project2App.instance.m_GuildSystem.GetMercenaryData(m_MercenaryRoleDBID);
        if (mercenaryData == null) return;

        // The duplicate check covers both the slots on screen and the guild system's own hired
        // record.
        if (CheckIfMercenaryHired(roleDBID))
        {
            //傭兵已被招募
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3571), GameDataDB.StrID(3570), ENUM_MessageBoxType.OK);
            return;
        }

        // Shortfall example: cost 500 with 320 gold gives lack_gold 180. GetResourceBuyPrice
        // writes the item-mall price for 180 gold into point, and the box's OK button calls
        // ConfirmHireMercenary.
        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold < mercenaryData.cost)
        {
            //如果錢不夠支援，花鑽買
            int lack_gold = mercenaryData.cost - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;

            Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(3575));
            int point = 0;
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, lack_gold, ref point);

            Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(3579), lack_gold, GameDataDB.StrID(901), point, GameDataDB.StrID(903)));
            Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(ConfirmHireMercenary);
            Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true,
            ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint,
            point
            );
        }
        else
        {
            // With enough gold there is no box, and a null item is passed since the handler
            // ignores it.
            ConfirmHireMercenary(null);
        }
    }

    public void ConfirmHireMercenary(tk2dUIItem uiItem)
    {
        // Gold is checked again because this can run later from the confirm box, after the balance
        // may have changed.
        MercenaryData mercenaryData = Project2App.instance.m_GuildSystem.GetMercenaryData(m_MercenaryRoleDBID);
        if (mercenaryData == null) return;

        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold < mercenaryData.cost)
        {
            int lack_gold = mercenaryData.cost - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;

            int point = 0;
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, lack_gold, ref point);
            // Only when a non-zero price exceeds the item-mall points does the go-to-IAP box open
            // and no request get sent; a price of 0 or enough points lets the hire go ahead.
            if (point > 0 && Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < point)
            {
                // Adds the guild menu to the item mall's m_WaitCloseUIList before the IAP box is
                // offered.
                Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUIGuildMenu>.instance);
				Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
				Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
				Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
				Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
				Singleton<GUIOKCancelBox>.instance.OpenEX();
            }
            else
            {
                HireProcess(m_MercenaryRoleDBID, m_SlotIndexForHire);
            }
        }
        else
        {
            HireProcess(m_MercenaryRoleDBID, m_SlotIndexForHire);
        }
    }

    public void HireProcess(int roleDBID, int posIndex)
    {
        // The wait box opens only when the request call reports success; on false, nothing on
        // screen changes.
        if (JsonSlot_Guild.HireMercenary(roleDBID, posIndex))
        {
            Singleton<GUIWaitServerResponse>.instance.Show();
        }
    }

    private void InitSlots()
    {
        // The guild building's level sets how many slots are unlocked. With level 3 and five
        // slots, indices 0 to 2 become ADD, and 3 and 4 become LOCK with lock text 4 and 5.
        int level = Project2App.instance.roleSystem.GetRoleData()
            .GetBuildingLv(Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Guild));

        for (int i = 0; i < m_MercenarySlot.Count; i++)
        {
            cUI_BarrackMercenarySlot slot = m_MercenarySlot[i];

            if (i < level)
            {
                slot.SetSlotType(ENUM_BARRACK_MERCENARY_SLOT_TYPE.ADD);
            }
            else
            {
                slot.SetSlotType(ENUM_BARRACK_MERCENARY_SLOT_TYPE.LOCK);
                slot.SetLockTextLv(i + 1);
            }

            // Handlers are removed before being added, since Show calls this each time the screen opens.
            slot.m_ItemButton.OnClickUIItem -= OnMercenarySlotClick;
            slot.m_ItemButton.OnDropUIItem -= OnMercenarySlotDrop;
            slot.m_ItemButton.OnDragUIItem -= OnMercenarySlotDrag;
            slot.m_ItemButton.OnClickUIItem += OnMercenarySlotClick;
            slot.m_ItemButton.OnDropUIItem += OnMercenarySlotDrop;
            slot.m_ItemButton.OnDragUIItem += OnMercenarySlotDrag;
        }
    }

    public void SetSlotsData()
    {
        int level = Project2App.instance.roleSystem.GetRoleData()
            .GetBuildingLv(Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Guild));

        // Without a dictionary the slots stay as InitSlots left them.
        if (m_MercenaryList == null) return;

        foreach (KeyValuePair<int, S_MercenaryIn> item in m_MercenaryList)
        {
            // Keys at or above the building level are skipped and logged in the editor; slots with
            // no key keep ADD.
            if (item.Key < level)
            {
                cUI_BarrackMercenarySlot slot = m_MercenarySlot[item.Key];
                slot.SetSlotType(ENUM_BARRACK_MERCENARY_SLOT_TYPE.HIRED);
                slot.SetData(item.Value);
            }
            else
            {
                MinoLinUtility.DebugErrorLogForUnityEditor("SetSlotData - 等級與資料 key 值不符");
            }
        }
    }

    public void UpdateMercenarySlot(int pos)
    {
        int level = Project2App.instance.roleSystem.GetRoleData()
            .GetBuildingLv(Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Guild));

        cUI_BarrackMercenarySlot slot = m_MercenarySlot[pos];

        // A locked pos, or one with no entry, is left as it is; this method never resets a slot to
        // ADD or LOCK.
        if (pos < level)
        {
            foreach (KeyValuePair<int, S_MercenaryIn> item in m_MercenaryList)
            {
                if (item.Key == pos)
                {
                    slot.SetSlotType(ENUM_BARRACK_MERCENARY_SLOT_TYPE.HIRED);
                    slot.SetData(item.Value);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// 移除選中的傭兵槽效果
    /// </summary>
    public void UnselectMercenarySlot()
    {
        if (m_SelectedSlotIndex != -1)
        {
            m_MercenarySlot[m_SelectedSlotIndex].SetSelected(false);
            m_SelectedSlotIndex = -1;
        }
    }

	public void SetMyMercenaryUnselected()
	{
		m_MyMercenarySlot.SetSelected(false);
	}

    /// <summary>
    /// 檢查傭兵槽是否能被使用
    /// </summary>
    public bool CheckIfSlotAvaliable(int index)
    {
        bool result = true;
        // An m_RoleDBID of -1 marks an empty slot.
        if (m_MercenarySlot[index].m_RoleDBID != -1)//傭兵槽已有傭兵
        {
            result = false;
        }

        return result;
    }

    /// <summary>
    /// 檢查是否重複招募 
    /// </summary>
    public bool CheckIfMercenaryHired(int roleDBID)
    {
        int foundIndexInSlot = m_MercenarySlot.FindIndex(x => x.m_RoleDBID == roleDBID);
        if (foundIndexInSlot != -1) return true;

        if (Project2App.instance.m_GuildSystem.CheckIfHiredFromRoleDBID(roleDBID))
            return true;

        return false;
    }

    public void OnMercenarySlotClick(tk2dUIItem uiItem)
    {
        //取消先前選擇的傭兵
        UnselectMercenarySlot();

        //取代成新的傭兵
        m_SelectedSlotIndex = m_MercenarySlot.FindIndex(x => x.m_ItemButton.Equals(uiItem));

        // A click from an item outside the row leaves nothing highlighted but still opens the list
        // and looks for a tip.
        if (m_SelectedSlotIndex != -1)
        {
            m_MercenarySlot[m_SelectedSlotIndex].SetSelected(true);
        }

        //開啟傭兵列表
        if (!Singleton<GUIMercenaryListMenu>.instance.gameObject.activeInHierarchy)
        {
            Singleton<GUIMercenaryListMenu>.instance.Show(true);
        }

        S_MercenaryIn mercenaryIn = null;

        // The tip shows only when the selected index is a key in the hired dictionary, so empty
        // slots show no tip.
        foreach (KeyValuePair<int, S_MercenaryIn> item in m_MercenaryList)
        {
            if (item.Key == m_SelectedSlotIndex)
            {
                mercenaryIn = item.Value;
                break;
            }
        }

        if (mercenaryIn != null)
        {
            Vector3 pos = m_MercenarySlot[m_SelectedSlotIndex].transform.position;
            // The tip is placed 48 units above the slot.
            pos.y += 48;
            Singleton<GUIGuildMenu>.instance.ShowTip(mercenaryIn, pos);
        }
    }

    public void OnMercenarySlotDrag(tk2dUIItem uiItem)
    {
        int index = m_MercenarySlot.FindIndex(x => x.m_ItemButton.Equals(uiItem));
        // Dragging from an item outside the row clears any exchange in progress.
        if (index == -1)
        {
            Singleton<GUIExchangeInfo>.instance.Drop();
            return;
        }

        // Empty slots start no drag.
        if (m_MercenarySlot[index].m_RoleDBID == -1) return;

        S_ExchangeData exchangeData = new S_ExchangeData();
        exchangeData.m_From_type = ENUM_EXCHANGE_TYPE.HIRED_MERCENARY;
        exchangeData.m_RoleDBID = m_MercenarySlot[index].m_RoleDBID;
        // The origin index goes with the drag so a drop on another slot can move the mercenary.
        exchangeData.m_SlotID = index;

        if (Singleton<GUIExchangeInfo>.instance != null)
        {
            Singleton<GUIExchangeInfo>.instance.Drag(exchangeData);
        }
    }

    /// <summary>
    /// 雇用
    /// </summary>
    public void OnMercenarySlotDrop(tk2dUIItem uiItem)
    {
        // NONE means no drag is active, so the method returns without calling Drop.
        if (Singleton<GUIExchangeInfo>.instance.m_Info.m_From_type == ENUM_EXCHANGE_TYPE.NONE) return;

        if (uiItem == null)
        {
            Singleton<GUIExchangeInfo>.instance.Drop();
            return;
        }

        S_ExchangeData info = Singleton<GUIExchangeInfo>.instance.m_Info;
        if (info == null)
        {
            Singleton<GUIExchangeInfo>.instance.Drop();
            return;
        }

        int index = m_MercenarySlot.FindIndex(x => x.m_ItemButton.Equals(uiItem));
        if (index == -1)
        {
            Singleton<GUIExchangeInfo>.instance.Drop();
            return;
        }

        switch (info.m_From_type)
        {
            // An entry from the list is hired into the target slot only when that slot is empty;
            // otherwise a message shows and the drag is cleared.
            case ENUM_EXCHANGE_TYPE.MERCENARY_LIST:
                if (!Singleton<GUIGuildMenu>.instance.m_GuildMercenary.CheckIfSlotAvaliable(index))
                {
                    Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3569), GameDataDB.StrID(3568), ENUM_MessageBoxType.OK);
                    Singleton<GUIExchangeInfo>.instance.Drop();
                    return;
                }

                HireMercenary(info.m_RoleDBID, index);
                break;
            case ENUM_EXCHANGE_TYPE.HIRED_MERCENARY:
                // Moving between slots sends the origin and target; dragging slot 0 onto slot 2
                // sends (0, 2).
                if (JsonSlot_Guild.SetMercenaryPos(info.m_SlotID, index))
                {
                    Singleton<GUIWaitServerResponse>.instance.Show();
                }
                break;
            // Dropping the player's own mercenary onto the row does nothing here.
            case ENUM_EXCHANGE_TYPE.MY_MERCENARY:
                break;
            default:
                MinoLinUtility.DebugErrorLogForUnityEditor("OnMercenarySlotDrop - TempExchangeData.m_From_type is wrong");
                break;
        }

        // Every case that falls through the switch ends by clearing the exchange.
        Singleton<GUIExchangeInfo>.instance.Drop();
    }

    public void OnMyMercenarySlotClick(tk2dUIItem uiItem)
    {
        // The building GUID is set on every click, but the mini citizen list is only opened and
        // repositioned when it is not already active, in Battle mode.
        m_MyMercenarySlot.SetSelected(true);

        S_BuildingData guilBuildingData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Guild);
        Singleton<GUICitizenListNew_Mini>.instance.SetBuildingGUID(guilBuildingData.guid);

        if (!Singleton<GUICitizenListNew_Mini>.instance.gameObject.activeInHierarchy)
        {
            Singleton<GUICitizenListNew_Mini>.instance.CustomOpen(false, ENUM_CitizenListNewShowType.Battle);
            Singleton<GUICitizenListNew_Mini>.instance.RefreshPosForMercenaryMenu(true);
        }
    }

    public void OnMyMercenarySlotDrop(tk2dUIItem uiItem)
    {
        if (Singleton<GUIExchangeInfo>.instance.m_Info.m_From_type == ENUM_EXCHANGE_TYPE.NONE) return;

        if (uiItem == null)
        {
            Singleton<GUIExchangeInfo>.instance.Drop();
            return;
        }

        S_ExchangeData info = Singleton<GUIExchangeInfo>.instance.m_Info;
        if (info == null)
        {
            Singleton<GUIExchangeInfo>.instance.Drop();
            return;
        }

        switch (info.m_From_type)
        {
            case ENUM_EXCHANGE_TYPE.CITIZENLIST_MINI:
                // Only a citizen dragged from the mini list is acted on. While the cooldown runs,
                // a message shows instead of a request.
                if (m_CDTime > DateTime.UtcNow)
                {
                    Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3565), GameDataDB.StrID(3564), ENUM_MessageBoxType.OK);
                }
                else if (JsonSlot_Guild.SetupMercenaryOut(info.m_GUID))
                {
                    Singleton<GUIWaitServerResponse>.instance.Show();
                    // The cooldown starts only when the request was actually sent.
                    SetCDTime();
                }
                break;
            case ENUM_EXCHANGE_TYPE.MY_MERCENARY:
                break;
            case ENUM_EXCHANGE_TYPE.HIRED_MERCENARY:
                break;
            default:
                MinoLinUtility.DebugErrorLogForUnityEditor("OnMyMercenarySlotDrop - TempExchangeData.m_From_type is wrong");
                break;
        }

        Singleton<GUIExchangeInfo>.instance.Drop();
    }
    
    void OnMyMercenarySlotDrag(tk2dUIItem uiItem)
    {
        S_GuildMemberData memberData = Project2App.instance.m_GuildSystem.m_MyMemberData;
        // A tmpID of 0 or less means no own mercenary is set, so no drag starts.
        if (memberData.tmpID <= 0) return;

        S_ExchangeData exchangeData = new S_ExchangeData();
        exchangeData.m_From_type = ENUM_EXCHANGE_TYPE.MY_MERCENARY;
        exchangeData.m_RoleDBID = Project2App.instance.roleSystem.GetRoleData().roleDBID;
        // Slot 0 and the player's own role id, since there is a single own slot.
        exchangeData.m_SlotID = 0;

        if (Singleton<GUIExchangeInfo>.instance != null)
        {
            Singleton<GUIExchangeInfo>.instance.Drag(exchangeData);
        }
    }

    private void OnCollectButtonClick(tk2dUIItem uiItem)
    {
        if (JsonSlot_Guild.GetMercenaryBonus())
        {
            Singleton<GUIWaitServerResponse>.instance.Show();
        }
    }

	/// <summary>
	/// 刷新自己的傭兵槽
	/// </summary>
	public void RefreshMyMercenarySlot()
	{
        S_GuildMemberData memberData = Project2App.instance.m_GuildSystem.m_MyMemberData;

        // A positive tmpID means an own mercenary is set; only its template, level and GUID are
        // copied into a new citizen record for display.
        if (memberData.tmpID > 0)
		{
			S_CitizenData citizenData = new S_CitizenData();
			citizenData.tmpID = memberData.tmpID;
			citizenData.normalLV = memberData.normalLV;
			citizenData.guid = memberData.citizenGUID;

			m_MyMercenarySlot.SetData(citizenData);
		}
		else
		{
			m_MyMercenarySlot.SetEmpty();
		}
	}

	/// <summary>
	/// 設置獎勵ui顯示
	/// </summary>
	public void RefreshRewardInfo()
	{
		S_GuildMemberData memberData = Project2App.instance.m_GuildSystem.m_MyMemberData;
		if (memberData == null) return;

		// The reward text shows from 20 upward: a value of 20 shows it and 19 hides it.
		if (memberData.mcBonus_Got >= 20)
		{
			m_RewardText.gameObject.SetActive(true);
		}
		else
		{
			m_RewardText.gameObject.SetActive(false);
		}

		// Five collectable diamonds display as "X5".
		m_DiamondAmountText.text = "X" + memberData.mcBonus_Can;

		// With nothing collectable (zero or less), the button component is disabled and the
		// disabled sprite is shown over it.
		if (memberData.mcBonus_Can <= 0)
		{
			m_CollectBtn.enabled = false;
			m_CollectBtnDisableSprite.gameObject.SetActive(true);
		}
		else
		{
			m_CollectBtn.enabled = true;
			m_CollectBtnDisableSprite.gameObject.SetActive(false);
		}
	}
}
