/*
 * Tracks mall purchases that wait for a follow-up step. AddUseDataAndItemMallBuy checks resource
 * caps, records the purchase parameters in m_ItemMallUseData, and sends the buy request through
 * JsonSlot_ItemMall. When ProcessUseData is later called with the same values, it finds a matching
 * record and runs the follow-up action chosen by the use type, such as an upgrade click, another
 * buy or a summon step. It then removes that record. A call with no matching record does nothing,
 * so each recorded purchase triggers at most one follow-up.
 */
using System.Collections.Generic;
using UnityEngine;
using MsgPack;
using MsgPack.Serialization;

// 商城用
public class ItemMallManager
{
	/// <summary>
	/// Pending purchase records, appended by AddUseData and consumed one per ProcessUseData call;
	/// FindUseData scans the list on Project2App.instance.m_ItemMallManager, not necessarily this
	/// object.
	/// </summary>
	public List<S_ItemMallUseData> m_ItemMallUseData = new List<S_ItemMallUseData>();

	#region CheckCanItemMallBuy
	/// <summary>
	/// Returns false and shows a message box when the purchase would push gold (item 2400) or sp
	/// (item 2401) past the role's cap; every other item ID passes. Example: gold 900,
	/// resourceCount 200 and resGoldMax 1000 give 1100 &gt; 1000, so the purchase is refused, while
	/// a sum of exactly 1000 is allowed.
	/// </summary>
	public static bool CheckCanItemMallBuy(int itemDBFID, int itemCount, int guid, int resourceCount, ENUM_ItemMallUseType emType)
	{
		switch (itemDBFID)
		{
		case 2400:
			if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold + resourceCount
				> Project2App.instance.roleSystem.GetRoleData().baseRoleData.resGoldMax)
			{
				Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(150), GameDataDB.StrID(149), ENUM_MessageBoxType.OK);
				return false;
			}
			break;
		case 2401:
			if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.sp + resourceCount
				> Project2App.instance.roleSystem.GetRoleData().baseRoleData.resSPMax)
			{
				Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(150), GameDataDB.StrID(149), ENUM_MessageBoxType.OK);
				return false;
			}
			break;
		default:
			break;
		} // switch (itemDBFID)

		return true;
	}
	#endregion

	#region AddUseDataAndItemMallBuy
	public void AddUseDataAndItemMallBuy(int itemDBFID, int itemCount, int guid, int resourceCount, ENUM_ItemMallUseType emType)
	{
		// Passes -1, the record class's unset default, which the ...CreateAll cases in
		// ProcessUseData require before they act.
		AddUseDataAndItemMallBuy(itemDBFID, itemCount, guid, resourceCount, emType, -1);
	}

	public void AddUseDataAndItemMallBuy(int itemDBFID, int itemCount, int guid, int resourceCount, ENUM_ItemMallUseType emType, int autoProcessUseGUID)
	{
		// A refused purchase is neither recorded nor sent, so no later ProcessUseData call can
		// find it.
		if (CheckCanItemMallBuy(itemDBFID, itemCount, guid, resourceCount, emType) == false)
		{
			return;
		}
		// The record is stored before the request goes out, so a ProcessUseData call carrying the
		// same values can match it.
		AddUseData(itemDBFID, itemCount, guid, resourceCount, emType, autoProcessUseGUID);
		JsonSlot_ItemMall.ItemMallBuy(itemDBFID, itemCount, guid, resourceCount, (int)emType, autoProcessUseGUID);
	}
	#endregion

	#region UseData
	void AddUseData(int itemDBFID, int itemCount, int guid, int resourceCount, ENUM_ItemMallUseType emType, int autoProcessUseGUID)
	{
		S_ItemMallUseData pItemMallUseData = new S_ItemMallUseData();
		pItemMallUseData.m_ItemDBFID = itemDBFID;
		pItemMallUseData.m_ItemCount = itemCount;
		pItemMallUseData.m_GUID = guid;
		pItemMallUseData.m_ResourceCount = resourceCount;
		pItemMallUseData.m_UseType = emType;
		pItemMallUseData.m_AutoProcessUseGUID = autoProcessUseGUID;

		m_ItemMallUseData.Add(pItemMallUseData);
	}

	/// <summary>
	/// The record built here serves only as a search key and as the data source for the guild hire
	/// case; it is never added to the list.
	/// </summary>
	public void ProcessUseData(int itemDBFID, int itemCount, int guid, int resourceCount, ENUM_ItemMallUseType emType, int autoProcessUseGUID)
	{
		S_ItemMallUseData pItemMallUseData = new S_ItemMallUseData();
		pItemMallUseData.m_ItemDBFID = itemDBFID;
		pItemMallUseData.m_ItemCount = itemCount;
		pItemMallUseData.m_GUID = guid;
		pItemMallUseData.m_ResourceCount = resourceCount;
		pItemMallUseData.m_UseType = emType;
		pItemMallUseData.m_AutoProcessUseGUID = autoProcessUseGUID;

		// FindUseData returns null when nothing matches, and IndexOf then gives -1 because
		// AddUseData never stores null. Matching compares item ID, count, resource count, use type
		// and guid, but not autoProcessUseGUID.
		int nFindIndex = m_ItemMallUseData.IndexOf(FindUseData(pItemMallUseData));
		if (nFindIndex == -1)
		{
			return;
		}

		// Most cases first confirm that the target still exists (a building, citizen, god power or
		// template by ID) and skip the action otherwise; the record is removed below either way.
		switch (emType)
		{
		case ENUM_ItemMallUseType.BuildingUpgrade:
			if (Project2App.instance.roleSystem.GetRoleData().buildingData.ContainsKey(guid) == true)
			{
				Singleton<GUIInfoAndUpgrade>.instance.UpgradeButtonClick();
			}
			break;
		case ENUM_ItemMallUseType.BuildingCompleteThenBuildingUpgrad:
			if (Project2App.instance.roleSystem.GetRoleData().buildingData.ContainsKey(guid) == true)
			{
				Singleton<GUIInfoAndUpgrade>.instance.UpgradeButtonClick();
			}
			break;
		case ENUM_ItemMallUseType.CitizenIntensify:
			if (Project2App.instance.roleSystem.GetRoleData().citizenData.ContainsKey(guid) == true)
			{
				Singleton<GUICitizenIntensify>.instance.ProcessIntensify(guid);
			}
			break;
		case ENUM_ItemMallUseType.TempleGodPowerUpgrade:
			if (Project2App.instance.roleSystem.GetRoleData().godPower.ContainsKey(guid) == true)
			{
				JsonSlot_Farm.GodPowerUpgrade(guid);
			}
			break;
		case ENUM_ItemMallUseType.TempleGodPowerCreate:
			if (Project2App.instance.roleSystem.GetRoleData().godPower.ContainsKey(guid) == true)
			{
				JsonSlot_Farm.GodPowerCreate(guid, 1);
			}
			break;
		case ENUM_ItemMallUseType.TempleGodPowerCreateAll:
			// Acts only when no specific target was given, that is, the -1 default from the
			// five-argument overload.
			if (autoProcessUseGUID == -1)
			{
				JsonSlot_Farm.GodPowerCreate(-1, 1);
			}
			break;
		// The temple ...Then... cases look up autoProcessUseGUID rather than guid, so the
		// follow-up acts on the god power named there.
		case ENUM_ItemMallUseType.TempleCompleteCreateThenUpgrade:
			if (Project2App.instance.roleSystem.GetRoleData().godPower.ContainsKey(autoProcessUseGUID) == true)
			{
				Singleton<GUITemple>.instance.InfoUpgradeButtonClick(false, autoProcessUseGUID);
			}
			break;
		case ENUM_ItemMallUseType.TempleCompleteCreateThenLightingUpgrade:
			if (Project2App.instance.roleSystem.GetRoleData().godPower.ContainsKey(autoProcessUseGUID) == true)
			{
				JsonSlot_ItemMall.ItemMallBuy(2110, 1, autoProcessUseGUID, 0, 0, 0);
			}
			break;
		case ENUM_ItemMallUseType.TempleCompleteUpgradeThenCreate:
			if (Project2App.instance.roleSystem.GetRoleData().godPower.ContainsKey(autoProcessUseGUID) == true)
			{
				Singleton<GUITemple>.instance.PrayButtonClick(false, autoProcessUseGUID);
			}
			break;
		case ENUM_ItemMallUseType.TempleCompleteUpgradeThenCreateAll:
			if (autoProcessUseGUID == -1)
			{
				Singleton<GUITemple>.instance.PrayAllButtonClick();
			}
			break;
		case ENUM_ItemMallUseType.TempleCompleteUpgradeThenUpgrade:
			if (Project2App.instance.roleSystem.GetRoleData().godPower.ContainsKey(autoProcessUseGUID) == true)
			{
				Singleton<GUITemple>.instance.InfoUpgradeButtonClick(false, autoProcessUseGUID);
			}
			break;
		case ENUM_ItemMallUseType.TempleCompleteUpgradeThenLightingUpgrade:
			if (Project2App.instance.roleSystem.GetRoleData().godPower.ContainsKey(autoProcessUseGUID) == true)
			{
				JsonSlot_ItemMall.ItemMallBuy(2110, 1, autoProcessUseGUID, 0, 0, 0);
			}
			break;
		case ENUM_ItemMallUseType.RoadEdit:
			Project2App.instance.mapManager.RoadEditConfirm(false);
			break;
		case ENUM_ItemMallUseType.MapExpand:
			if (GameDataDB.ItemMallDB.GetData(guid) != null)
			{
				JsonSlot_ItemMall.ItemMallBuy(guid, 1, 0, 0, 0, 0);
			}
			break;
		case ENUM_ItemMallUseType.RoadExpand:
			if (GameDataDB.ItemMallDB.GetData(guid) != null)
			{
				JsonSlot_ItemMall.ItemMallBuy(guid, 1, 0, 0, 0, 0);
			}
			break;
		case ENUM_ItemMallUseType.BulidNewBuilding:
			if (GameDataDB.UnitDB.GetData(guid) != null)
			{
				Singleton<GUIBuildNew>.instance.m_BuilingListDynamicListController.SlotButtonClick(guid);
			}
			break;
		case ENUM_ItemMallUseType.BuildingCompleteThenBulidNewConfirm:
			if (Project2App.instance.roleSystem.GetRoleData().buildingData.ContainsKey(guid) == true)
			{
				Project2App.instance.mapManager.CheckLeftWorkerAndBulidNewBuildingConfirm();
			}
			break;
		// A money type other than SP only logs a warning; the buy and the summon animation setup
		// still go ahead.
		case ENUM_ItemMallUseType.SoulSummon:
			if (GameDataDB.ItemMallDB.GetData(guid) != null)
			{
				S_ItemMall_Tmp pItemMallTemplate = GameDataDB.ItemMallDB.GetData(guid);
				if (pItemMallTemplate.MoneyType != ENUM_MoneyType.ENUM_MoneyType_SP)
				{
					Debug.LogWarning("Summon MoneyType Error!");
				}
				JsonSlot_ItemMall.ItemMallBuy(guid, 1, 0, 0, 0, 0);
				Singleton<GUISummonAni>.instance.SetSummonTimesData(pItemMallTemplate, 0, false);
			}
			break;
		// Each pass checks citizen space, the next template and resources, and on any failure
		// re-enables both summon buttons and stops. On success it buys once more and records a new
		// purchase with resourceCount one lower. Example: 3 queues a buy with 2, which later
		// queues one with 1, then one with 0, and the pass with 0 only re-enables the buttons.
		case ENUM_ItemMallUseType.SoulContinuousSummon:
			// guid 為合成的 ItemMallTemplate Id
			// resourceCount 為合成的次數, 如果為 0 就是取消掉合成
			if (GameDataDB.ItemMallDB.GetData(guid) != null)
			{
				if (resourceCount == 0)
				{
					Singleton<GUISummon>.instance.SetButtonEnable(true);
					Singleton<GUISummonResult>.instance.SetButtonEnable(true);
					break;
				}
				S_ItemMall_Tmp pItemMallTemplate = GameDataDB.ItemMallDB.GetData(guid);
				if (pItemMallTemplate.MoneyType != ENUM_MoneyType.ENUM_MoneyType_SP)
				{
					Debug.LogWarning("Summon MoneyType Error!");
				}
				// 道具滿了
				int nRemainingSpace = Project2App.instance.roleSystem.GetRoleData().GetCitizenRemainingSpace();
				if (nRemainingSpace == 0)
				{
					Singleton<GUIMessageFadeBar>.instance.ShowMessage(GameDataDB.StrID(146));
					Singleton<GUISummon>.instance.SetButtonEnable(true);
					Singleton<GUISummonResult>.instance.SetButtonEnable(true);
					break;
				}

				// The next buy uses the template that GetAutoSummonItemGUID picks for this money
				// type, which may differ from guid, and that ID becomes both the item ID and the
				// guid of the new record.
				int nItemMallGUID = GUISummon.GetAutoSummonItemGUID(pItemMallTemplate.MoneyType, guid);
				S_ItemMall_Tmp nowItemMalltemplate = GameDataDB.ItemMallDB.GetData(nItemMallGUID);
				if (nowItemMalltemplate == null)
				{
					UnityEngine.Debug.Log(string.Format("pNowItemMallTemplate == null, ItemMallGUID: {0}", nItemMallGUID));
					Singleton<GUISummon>.instance.SetButtonEnable(true);
					Singleton<GUISummonResult>.instance.SetButtonEnable(true);
					break;
				}

				if (!Singleton<GUISummon>.instance.CheckIsEnoughResources(nowItemMalltemplate, 1, false))
				{
					Singleton<GUIMessageFadeBar>.instance.ShowMessage(GameDataDB.StrID(141));
					Singleton<GUISummon>.instance.SetButtonEnable(true);
					Singleton<GUISummonResult>.instance.SetButtonEnable(true);
					break;
				}

				// This appends to m_ItemMallUseData before the RemoveAt below; since Add puts the
				// new record at the end, nFindIndex still points at the record being processed.
				Project2App.instance.m_ItemMallManager.AddUseDataAndItemMallBuy(nItemMallGUID, 1, nItemMallGUID, resourceCount - 1, ENUM_ItemMallUseType.SoulContinuousSummon);
			}
			else
			{
				Singleton<GUISummon>.instance.SetButtonEnable(true);
				Singleton<GUISummonResult>.instance.SetButtonEnable(true);
			}
			break;
		case ENUM_ItemMallUseType.ItemMallBuyGoldGoods:
			if (GameDataDB.ItemMallDB.GetData(guid) != null)
			{
				JsonSlot_ItemMall.ItemMallBuy(guid, 1, 0, 0, 0, 0);
			}
			break;
		case ENUM_ItemMallUseType.ItemMallBuySoulGoods:
			if (GameDataDB.ItemMallDB.GetData(guid) != null)
			{
				JsonSlot_ItemMall.ItemMallBuy(guid, 1, 0, 0, 0, 0);
			}
			break;
        case ENUM_ItemMallUseType.GuildHireMercenary:
            Singleton<GUIGuildMenu>.instance.m_GuildMercenary.HireProcess(pItemMallUseData.m_GUID, pItemMallUseData.m_AutoProcessUseGUID);
            break;
        case ENUM_ItemMallUseType.GuildCreateGuild:
            Singleton<GUIGuildMenu>.instance.m_EditGuild.CreateGuildProcess();
            break;
		default:
			break;
		} // switch (emType)

		// Removal follows the switch in every case, including those whose existence check failed,
		// so the matched record is consumed exactly once.
		m_ItemMallUseData.RemoveAt(nFindIndex);
	}

	/// <summary>
	/// Returns the first record in the shared manager's list whose five compared fields are equal,
	/// or null if there is none.
	/// </summary>
	static S_ItemMallUseData FindUseData(S_ItemMallUseData itemMallUseData)
	{
		S_ItemMallUseData pReturnUseData = null;

		// 找到一模一樣的 UseData
		foreach (S_ItemMallUseData pUseData in Project2App.instance.m_ItemMallManager.m_ItemMallUseData)
		{
			if (pUseData.m_ItemDBFID != itemMallUseData.m_ItemDBFID)
			{
				continue;
			}

			if (pUseData.m_ItemCount != itemMallUseData.m_ItemCount)
			{
				continue;
			}

			if (pUseData.m_ResourceCount != itemMallUseData.m_ResourceCount)
			{
				continue;
			}

			if (pUseData.m_UseType != itemMallUseData.m_UseType)
			{
				continue;
			}

			if (pUseData.m_GUID != itemMallUseData.m_GUID)
			{
				continue;
			}

			pReturnUseData = pUseData;
			break;
		}

		return pReturnUseData;
	}
	#endregion

	public int Method1(string input) { return 0; }
    public bool RunTheMethod(System.Func<string, int> myMethodName)
    {
        return true;
    }

	#region Class Def
	/// <summary>
	/// One pending purchase; the constructor sets every int field to -1 and the use type to NULL,
	/// so unset fields are recognizable.
	/// </summary>
	public class S_ItemMallUseData
	{
		public int m_ItemDBFID;
		public int m_ItemCount;
		public int m_GUID;
		public int m_ResourceCount;
		public ENUM_ItemMallUseType m_UseType;
		public int m_AutoProcessUseGUID;

		public S_ItemMallUseData()
		{
			m_ItemDBFID = -1;
			m_ItemCount = -1;
			m_GUID = -1;
			m_ResourceCount = -1;
			m_UseType = ENUM_ItemMallUseType.NULL;
			m_AutoProcessUseGUID = -1;
		}
	}
	#endregion
} // public class ItemMallManager
