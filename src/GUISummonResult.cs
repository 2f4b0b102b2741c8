/*
 * Shows the results of a summon as a horizontally scrolling list of summoned citizens or gift
 * boxes, with a detail panel for the selected entry. AddSummonGUID checks each result, appends it
 * to m_CitizenList with a running index and calls RefreshSlotAll. RefreshSlotAll hands that same
 * list to the nested list controller, redraws the slots and, through InitGUID, fills the detail
 * panel for the selected row. The controller tracks the selected row and its GUID, and it calls
 * back into this singleton to swap between citizen and gift-box panels and to animate the lock
 * button. Lock toggles are sent through JsonSlot_Farm, and the lock icon is re-read from role data
 * after the button animation ends.
 */
using UnityEngine;
using System.Collections.Generic;

[PrefabAttribute("Prefabs/HUD/Menu/SummonResultMenu")]
public class GUISummonResult : Singleton<GUISummonResult>
{
	/// <summary>
	/// Running number given to each accepted result, starting at 0 after ResetIndexCounter. It is
	/// stored as SummonShowData.Index and later matched against slot m_Index to find the
	/// highlighted slot.
	/// </summary>
	private int m_IndexCounter;
	
	public const int m_YellowFlareStarLv = 4;
	
	public tk2dUIItem m_LockButton;
	public tk2dSprite m_LockButtonIcon;
	
	public tk2dUIItem m_AgainSummonButton;
	public TextMesh m_AgainSummonButtonText;
	public tk2dUIItem m_CitizenListButton;
	public TextMesh m_CitizenListButtonText;
	
	public tk2dSpriteFromTexture m_IconSprite;
	public tk2dSprite m_LockSprite;
	public TextMesh m_NameText;
	public TextMesh m_TypeText;
	public tk2dSprite m_TypeArrow;
	public TextMesh m_TypeNameText;
	public TextMesh m_GiftBoxNameText;
	/// <summary>
	/// Indexed by E_Status values; InitUIData and SetUIData write the HP, DPS, DEF, MakeGold and
	/// MakeSP entries.
	/// </summary>
	public S_Status[] m_Status = new S_Status[(int)E_Status.Num];
	public tk2dSlicedSprite m_StatusContent;
	public MyDynamicListController m_DynamicListController;
	
	/// <summary>
	/// RefreshSlotAll assigns this same list object to the controller's m_DisplayData, so adding to
	/// it or clearing it in Close changes the controller's data too.
	/// </summary>
	private List<SummonShowData> m_CitizenList = new List<SummonShowData>();
	
	protected virtual void Awake()
	{
		// Builds the slot wrappers in m_SlotList before any refresh or animation call walks that
		// list.
		m_DynamicListController.CreateListGraphics();
		InitUIData();
		m_TypeText.text = string.Format("│ {0}", /*"價值:"*/GameDataDB.StrID(119));
		
		// The arrow goes 10 units past the label's rendered width: a label at x=0 that is 40 wide
		// puts the arrow at x=50.
		Bounds TypeTextBounds = m_TypeText.renderer.bounds;
		
		Vector3 ArrowTempPos = m_TypeArrow.transform.localPosition;
		ArrowTempPos.x = m_TypeText.transform.localPosition.x+ TypeTextBounds.size.x+ 10f;
		m_TypeArrow.transform.localPosition = ArrowTempPos;
		
		// The bounds variable is reused for the arrow. The type name starts half the arrow's width
		// plus 5 past the arrow's position, so an arrow at 50 with extents 8 puts it at 63.
		TypeTextBounds = m_TypeArrow.renderer.bounds;
		Vector3 TypeNameTempPos = m_TypeNameText.transform.localPosition;
		TypeNameTempPos.x = m_TypeArrow.transform.localPosition.x + TypeTextBounds.extents.x+ 5f;
		m_TypeNameText.transform.localPosition = TypeNameTempPos;
		
		m_AgainSummonButtonText.text = GameDataDB.StrID(3114);//"再召喚一次"
		ResetIndexCounter();
	}
	
	// Use this for initialization
	void Start()
	{
        // Parents the menu under the summon screen's reference point, then copies the prefab's
        // local position with z forced to 0.
        SetParent(Singleton<GUISummon>.instance.m_SummonResultMenu_RefPos);
		
		if (GUISummonResult.m_Prefab!=null)
		{
			this.transform.localPosition = GUISummonResult.m_Prefab.transform.localPosition;
			this.transform.localPosition = new Vector3(this.transform.localPosition.x,this.transform.localPosition.y,0f);
		}
		
		// Click handlers are subscribed in Start, which Unity runs once per instance.
		m_LockButton.OnClickUIItem += OnLockButtonClick;
		m_AgainSummonButton.OnClickUIItem += OnAgainSummonButtonClick;
		m_CitizenListButton.OnClickUIItem += OnBackButtonClick;
        m_CitizenListButtonText.text = GameDataDB.StrID(3601);
    }
	
	// Update is called once per frame
	void Update()
	{

	}
	
	void OnEnable()
	{
		// The scroll subscription is paired with OnDisable, so the list only follows scrolling
		// while the menu is active and is never subscribed twice.
		m_DynamicListController.m_ScrollableArea.OnScroll += m_DynamicListController.OnScroll;
	}

	void OnDisable()
	{
		m_DynamicListController.m_ScrollableArea.OnScroll -= m_DynamicListController.OnScroll;
	}
	
	public override void Open()
	{
		// Slots are refreshed before base.Open so the list already shows current data when it
		// appears.
		RefreshSlotAll();
		base.Open();
		// When the first-citizen dialogue plays, at most one user-guide step is chained to its
		// end: guide 29 if it has not played, otherwise guide 30 if that one has not played.
		if(Singleton<GUIDialogue>.instance.ShowFirstCitizenDialogue())
		{
			if(!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(29))
			{
				Singleton<GUIDialogue>.instance.SetCallBack(ShowUserGuildSoul);
			}
			else if(!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(30))
			{
				Singleton<GUIDialogue>.instance.SetCallBack(ShowUserGuildDiamond);
			}
		}
	}
	public void ShowUserGuildSoul()
	{
		Singleton<GUIUserGuide>.instance.ShowUserGuide(186);
	}
	public void ShowUserGuildDiamond()
	{
		Singleton<GUIUserGuide>.instance.ShowUserGuide(192);
	}
	
	public override void Close()
	{
		// Emptying the shared result list means the next summon starts from an empty list. Pausing
		// stops the slot rotations while the menu is hidden.
		base.Close();
		m_CitizenList.Clear();
		PauseAni(true);
	}
	
	public override void CloseEX()
	{
		base.CloseEX();		
	}
	
	public void PauseAni(bool bPause)
	{
		// Each slot owns a named HOTween animation id. Pausing stops it where it is, and unpausing
		// uses Restart, which plays it again from the start rather than resuming.
		foreach(cUI_SummonResultSlot SummonResultSlot in m_DynamicListController.m_SlotList)
		{
			string RotateAniName = SummonResultSlot.m_RotateAniName;
			if(bPause)
			{
				Holoville.HOTween.HOTween.Pause(RotateAniName);
			}
			else
			{
				Holoville.HOTween.HOTween.Restart(RotateAniName);
			}
		}
	}

	/// <summary>
	/// Toggles the again and citizen-list buttons and scrolling together. The lock button is not
	/// affected here.
	/// </summary>
	public void SetButtonEnable(bool bEnable)
	{
		m_AgainSummonButton.enabled = bEnable;
		m_CitizenListButton.enabled = bEnable;
		m_DynamicListController.m_ScrollableArea.enabled = bEnable;
	}
	
	public void ResetIndexCounter(){m_IndexCounter = 0;}
	
	/// <summary>
	/// For the three citizen gacha types the GUID is a key into the player's citizen data. For
	/// every other type it is a gift-box template id. A GUID that cannot be resolved is dropped
	/// without using an index number.
	/// </summary>
	public  void AddSummonGUID(ENUM_GachaType type, int GUID)
	{
		if(type == ENUM_GachaType.ENUM_GachaType_General||type == ENUM_GachaType.ENUM_GachaType_Citizen_GM||type == ENUM_GachaType.ENUM_GachaType_Citizen_GiftBox)
		{
			S_CitizenData pCitizenData = null;
			
			Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(GUID, out pCitizenData);
		
			if(pCitizenData == null)
				return;
		}
		else
		{
			S_GiftBox_Tmp pGiftBoxTmp = GameDataDB.GiftBoxDB.GetData(GUID);
			if(pGiftBoxTmp == null)
			{
				Dalvitix2DUtility.DebugErrorLogForUnityEditor("無法取得禮包樣版");
				return;
			}
		}
		
		// SummonShowData is declared without new, so it is a struct and every field must be
		// assigned before it is added.
		SummonShowData DataIns ;
		DataIns.Type=type;
		DataIns.GUID=GUID;
		DataIns.Index=m_IndexCounter;
		m_IndexCounter++;
		
		m_CitizenList.Add(DataIns);
		
		// Looks the GUID up in m_DisplayData, which is this same list once RefreshSlotAll has run.
		// It selects the first entry with that GUID and scrolls to the end. RefreshSlotAll then
		// redraws and fills the detail panel.
		m_DynamicListController.SetSelectSlotIDByGUID(GUID);
		RefreshSlotAll();
	}
	
	public  void RefreshSlotAll()
	{
		// Hands over the list reference itself, so the controller and this menu share one list.
		m_DynamicListController.m_DisplayData = m_CitizenList;
		m_DynamicListController.UpdateListGraphics();
		m_DynamicListController.RefreshAllListObject();
		// InitGUID must run before RefreshLock, because it sets the m_NowClickGUID that
		// RefreshLock reads.
		m_DynamicListController.InitGUID();
		RefreshLock();
	}
	
	/// <summary>
	/// Puts the detail panel in its empty state: no icon, no name and zero stats, which N0 renders
	/// as "0" and "0/s".
	/// </summary>
	public void InitUIData()
	{
		m_IconSprite.gameObject.SetActive(false);
		m_NameText.text = string.Empty;
		m_Status[(int)E_Status.HP].m_Text.text = string.Format("{0:N0}", 0);
		m_Status[(int)E_Status.DPS].m_Text.text = string.Format("{0:N0}/s", 0);
		m_Status[(int)E_Status.DEF].m_Text.text = string.Format("{0:N0}", 0);
		m_Status[(int)E_Status.MakeGold].m_Text.text = string.Format("{0:N0}", 0);
		m_Status[(int)E_Status.MakeSP].m_Text.text = string.Format("{0:N0}", 0);
		
		ResetIndexCounter();
	}
	
	/// <summary>
	/// CalCitizenQuility turns the raw quality value into a grade index. Indexes 0 to 6 map to the
	/// S to F badges, and any other index also gets F, so index 2 gives the B badge.
	/// </summary>
	public static string GetQuilitySpriteName(int quilityValue)
	{
		string SpriteName  = string.Empty;
		int quilityIndex = C_RoleDataEx.CalCitizenQuility(quilityValue);
		
		switch(quilityIndex)
		{
		case 0:
			SpriteName  = "Icon_Quility_S_new";
			break;
		case 1:
			SpriteName  = "Icon_Quility_A_new";
			break;
		case 2:
			SpriteName  = "Icon_Quility_B_new";
			break;
		case 3:
			SpriteName  = "Icon_Quility_C_new";
			break;
		case 4:
			SpriteName  = "Icon_Quility_D_new";
			break;
		case 5:
			SpriteName  = "Icon_Quility_E_new";
			break;
		case 6:
			SpriteName  = "Icon_Quility_F_new";
			break;
		default:
			SpriteName  = "Icon_Quility_F_new";
			break;
		}
		
		return SpriteName;
	}
	
	/// <summary>
	/// The two branches are exact opposites: citizens show stats, lock, name and type, while gift
	/// boxes show only their name line.
	/// </summary>
	public void SwitchCitizenUI(bool isCitizen)
	{
		if(isCitizen)
		{
			m_StatusContent.gameObject.SetActive(true);
			m_LockSprite.gameObject.SetActive(true);
			m_NameText.gameObject.SetActive(true);
			m_TypeText.gameObject.SetActive(true);
			m_TypeArrow.gameObject.SetActive(true);
			m_TypeNameText.gameObject.SetActive(true);
			m_GiftBoxNameText.gameObject.SetActive(false);
		}
		else 
		{
			m_StatusContent.gameObject.SetActive(false);
			m_LockSprite.gameObject.SetActive(false);
			m_NameText.gameObject.SetActive(false);
			m_TypeText.gameObject.SetActive(false);
			m_TypeArrow.gameObject.SetActive(false);
			m_TypeNameText.gameObject.SetActive(false);
			m_GiftBoxNameText.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Returns before touching any widget if the citizen or its template is missing. The full-body
	/// texture is requested through DoPreLoadTexture, and SetTexture builds the icon when it
	/// arrives.
	/// </summary>
	public void SetUIData(S_CitizenData citizenData)
	{
		if (citizenData == null)
			return;
		
		S_Citizen_Tmp pCitizenTmp = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
		
		if(pCitizenTmp == null)
			return;
		
		string pDisplayName	= SpriteHelper.GetCitizenWholeSpriteName(pCitizenTmp.ResID,pCitizenTmp.StarLV);
		Project2App.instance.m_TextureManager.DoPreLoadTexture(pDisplayName,	SetTexture);
		
		m_IconSprite.gameObject.SetActive(true);
		m_IconSprite.transform.localScale = new Vector3(1.13f,1.13f,1f);
		
		// The small lock mark is shown only while the citizen's StuffLock flag is set.
		m_LockSprite.gameObject.SetActive(citizenData.optionFlag.StuffLock);
		m_NameText.text = string.Format("{0}", GUICitizenListNew_Full.GetCitizenName(citizenData.nameID));
		m_NameText.GetComponent<DalvitixOutlineText>().UpdateFont();
		m_TypeNameText.text = string.Format("{0}", pCitizenTmp.VocName_CH);
		m_TypeNameText.GetComponent<DalvitixOutlineText>().UpdateFont();

		Vector3 tPosition;
		tPosition = m_LockSprite.transform.localPosition;
		// Places the lock mark just right of the type name: its x plus its rendered width plus
		// half the lock's width, for example 63 + 30 + 6 = 99.
		tPosition.x = m_TypeNameText.transform.localPosition.x + m_TypeNameText.renderer.bounds.size.x + (m_LockSprite.GetBounds().size.x/2f);
		m_LockSprite.transform.localPosition = tPosition;
		
		// A stat of zero or less shows "--" and hides its quality badge. Positive values are
		// floored and use thousands separators, so 12345.7 shows as "12,345".
		int hp = Mathf.FloorToInt(citizenData.maxHP);
		if(hp<=0)
		{
			m_Status[(int)E_Status.HP].m_Text.text = "--";
			m_Status[(int)E_Status.HP].m_QuilitySprite.gameObject.SetActive(false);
		}
		else
		{
			m_Status[(int)E_Status.HP].m_Text.text = string.Format("{0:N0}", hp);
			m_Status[(int)E_Status.HP].m_QuilitySprite.SetSprite(GetQuilitySpriteName(citizenData.quility_MaxHP));
			m_Status[(int)E_Status.HP].m_QuilitySprite.gameObject.SetActive(true);
		}

		// DPS is looked up by citizen guid rather than read from the data object, and it gets a
		// "/s" suffix.
		int attack = GUICitizenListNew_Full.GetCitizenAttackDPS(citizenData.guid);
		if(attack<=0)
		{
			m_Status[(int)E_Status.DPS].m_Text.text = "--";
			m_Status[(int)E_Status.DPS].m_QuilitySprite.gameObject.SetActive(false);
		}
		else
		{
			m_Status[(int)E_Status.DPS].m_Text.text = string.Format("{0:N0}/s", attack);
			m_Status[(int)E_Status.DPS].m_QuilitySprite.SetSprite(GetQuilitySpriteName(citizenData.quility_Attack));
			m_Status[(int)E_Status.DPS].m_QuilitySprite.gameObject.SetActive(true);
		}
		
		int def = Mathf.FloorToInt(citizenData.defense);
		if(def<=0)
		{
			m_Status[(int)E_Status.DEF].m_Text.text = "--";
			m_Status[(int)E_Status.DEF].m_QuilitySprite.gameObject.SetActive(false);
		}
		else
		{
			m_Status[(int)E_Status.DEF].m_Text.text = string.Format("{0:N0}", def);
			m_Status[(int)E_Status.DEF].m_QuilitySprite.SetSprite(GetQuilitySpriteName(citizenData.quility_Defense));
			m_Status[(int)E_Status.DEF].m_QuilitySprite.gameObject.SetActive(true);
		}
		
		int gold = citizenData.gold;
		// Gold and SP output always go through ConvertProduceAbility and have no "--" case.
		m_Status[(int)E_Status.MakeGold].m_Text.text = Dalvitix2DUtility.ConvertProduceAbility(gold);

		int sp = citizenData.sp;
		m_Status[(int)E_Status.MakeSP].m_Text.text = Dalvitix2DUtility.ConvertProduceAbility(sp);
	}
	
	/// <summary>
	/// If the icon sprite collection cannot be loaded, this logs and returns before any widget is
	/// changed.
	/// </summary>
	public void SetUIData(S_GiftBox_Tmp pGiftBoxTmp)
	{
		if (pGiftBoxTmp == null)
			return;
		
		tk2dSpriteCollectionData SpriteCollection = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("ItemMallUIIconCollection");
		if(SpriteCollection == null)
		{
			Dalvitix2DUtility.DebugErrorLogForUnityEditor("Resources tk2dSpriteCollectionData can't find!  CollectionName:ItemMallUIIconCollection");
			return;
		}
		
		m_GiftBoxNameText.text = pGiftBoxTmp.Name_CH;
		m_GiftBoxNameText.GetComponent<DalvitixOutlineText>().UpdateFont();
		
		// The icon comes from the first gift's type: 13006 + (Type − 7), so Type 9 gives
		// "I_Icon13008". The box is expected to hold at least one gift.
		S_GiftData pGiftData = pGiftBoxTmp.Gifts[0];
		
		int ItemMallGiftBoxGUID = 13006 + ((int)pGiftData.Type - 7);
		string pDisplayName	= string.Format("I_Icon{0}",ItemMallGiftBoxGUID);
		
		Project2App.instance.m_TextureManager.DoPreLoadTexture(pDisplayName,	SetTexture);
		
		m_IconSprite.gameObject.SetActive(true);
		m_IconSprite.transform.localScale = new Vector3(2f, 2f, 1f);//為了原圖片太小 所以放大兩倍

	}
	
	/// <summary>
	/// Callback for DoPreLoadTexture: it rebuilds the icon sprite from the loaded texture at 1
	/// pixel per meter, anchored at its center.
	/// </summary>
	private void SetTexture(Texture texture)
	{
		m_IconSprite.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1f), texture, tk2dBaseSprite.Anchor.MiddleCenter);
	}
	
	/// <summary>
	/// The lock button is disabled while it grows to 1.1 × 1.2 over 0.1 s. iTween then calls
	/// OnScaleComplete on this GameObject by name, so the method name must match that string.
	/// </summary>
	public void ScaleButton()
	{
		m_LockButton.enabled = false;
		iTween.ScaleTo(m_LockButton.gameObject,iTween.Hash("x", 1.1f, "y", 1.2f , "time",  0.1f , "easetype", iTween.EaseType.linear, "oncomplete","OnScaleComplete" , "oncompletetarget", this.gameObject));
	}
	
	/// <summary>
	/// Re-enables the button, scales it back and only then re-reads the lock state. The icon
	/// therefore changes about 0.1 s after the grow starts.
	/// </summary>
	public void OnScaleComplete()
	{
		m_LockButton.enabled = true;
		iTween.ScaleTo(m_LockButton.gameObject,iTween.Hash("x", 1f, "y", 1f , "time",  0.1f , "easetype", iTween.EaseType.linear));
		RefreshLock();
	}
	
	/// <summary>
	/// The icon shows the action a press would take: a locked citizen shows "Icon_Unlock". Gift-box
	/// GUIDs are not in the citizen dictionary, so the icon is left as it was for them.
	/// </summary>
	public void RefreshLock()
	{
		int citizenGUID = m_DynamicListController.m_NowClickGUID;
		S_CitizenData pCitizenData = null;
		
		//找到相對應城民
		Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(citizenGUID, out pCitizenData);
		
		if(pCitizenData == null)
			return;
		
		if(pCitizenData.optionFlag.StuffLock)
		{
			m_LockButtonIcon.SetSprite("Icon_Unlock");
		}
		else
		{
			m_LockButtonIcon.SetSprite("Icon_Lock");
		}
	}
	
	#region ButtonClick
	/// <summary>
	/// Sends the inverted lock flag as 1 or 0. Nothing local is changed here, so the icon only
	/// updates the next time RefreshLock runs.
	/// </summary>
	private void OnLockButtonClick(tk2dUIItem uiItem)
	{
		int citizenGUID = m_DynamicListController.m_NowClickGUID;
		S_CitizenData pCitizenData = null;
		
		//找到相對應城民
		Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(citizenGUID, out pCitizenData);
		
		if(pCitizenData == null)
			return;
		
		JsonSlot_Farm.SetCitizenStaffLock(citizenGUID,System.Convert.ToInt32(!pCitizenData.optionFlag.StuffLock));
	}
	
	/// <summary>
	/// Repeats the last summon described by GUISummonAni's current summon data. On success the
	/// result menu closes. On failure, including the Gold and Cash types that make no call, control
	/// returns to the summon screen.
	/// </summary>
	private void OnAgainSummonButtonClick(tk2dUIItem uiItem)
	{
		GUISummonAni.S_SummonTimesData pTimeData = Singleton<GUISummonAni>.instance.m_NowSummonTimesData;
		if(pTimeData == null)
			return;
		
		int instantmallID = GUISummon.GetAutoSummonItemGUID(pTimeData.m_SummonItem.MoneyType,pTimeData.m_SummonItem.GUID);
		S_ItemMall_Tmp pItemMallTemplate = GameDataDB.ItemMallDB.GetData(instantmallID);
		if(pItemMallTemplate == null)
		{
			Debug.Log("pItemMallTemplate == null, ItemMallGUID: " + instantmallID);
			return;
		}
		
		bool bResult = false;
		// The money type picks the summon family and m_Continuous picks the single or continuous
		// call: Coupon with m_Continuous calls OnTicketContinuousSummon.
		switch(pTimeData.m_SummonItem.MoneyType)
		{
		case ENUM_MoneyType.ENUM_MoneyType_Gold:
			break;
		case ENUM_MoneyType.ENUM_MoneyType_SP:
			if(pTimeData.m_Continuous)
				bResult = Singleton<GUISummon>.instance.OnSoulContinuousSummon(pItemMallTemplate);
			else
				bResult = Singleton<GUISummon>.instance.OnSoulSummon(pItemMallTemplate);
			break;
		case ENUM_MoneyType.ENUM_MoneyType_Coupon:
			if(pTimeData.m_Continuous)
				bResult = Singleton<GUISummon>.instance.OnTicketContinuousSummon(pItemMallTemplate);
			else
				bResult = Singleton<GUISummon>.instance.OnTicketSummon(pItemMallTemplate);
			break;
		case ENUM_MoneyType.ENUM_MoneyType_Cash:
			break;
		case ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint:
			if(pTimeData.m_Continuous)
				bResult = Singleton<GUISummon>.instance.OnGemContinuousSummon(pItemMallTemplate);
			else
				bResult = Singleton<GUISummon>.instance.OnGemSummon(pItemMallTemplate);
			break;
		default:
			//錯誤
			break;
		}
		
		if(bResult)
		{
			Close();
		}
		else
		{
			Singleton<GUISummon>.instance.ReturnFromResult();
		}
	}
	
	/// <summary>
	/// This button is labelled with string 3601 and leaves for the citizen list.
	/// </summary>
	private void OnBackButtonClick(tk2dUIItem uiItem)
	{
		Singleton<GUISummon>.instance.CloseAndCallCitizenList();
	}
	#endregion
	
	[System.Serializable]
	public class MyDynamicListController : DynamicListController
	{
		public tk2dSprite m_Arrow_L;
		public tk2dSprite m_Arrow_R;  
		
		/// <summary>
		/// m_NowClickID is an index into m_DisplayData, and m_NowClickGUID is that entry's GUID,
		/// which stays -1 until a row has been selected.
		/// </summary>
		public int m_NowClickID 	{ get; private set; }
		public int m_NowClickGUID 	{ get; private set; }
		
		public List<cUI_SummonResultSlot> m_SlotList = new List<cUI_SummonResultSlot>();
		
		public List<SummonShowData> m_DisplayData = new List<SummonShowData>();
		
		public MyDynamicListController()
		{
			m_NowClickID = 0;
			m_NowClickGUID = -1;
		}
		
		/// <summary>
		/// Negative ids are ignored, so the selection is left unchanged.
		/// </summary>
		public void SetNowClickID(int ClickID)
		{
			if(ClickID < 0)
				return;
			
			m_NowClickID = ClickID;
		}
		
		/// <summary>
		/// With no data, both the selection and the panel stay as they were. An index past the end
		/// falls back to row 0, for example index 4 with only 2 entries, and then that row's
		/// details are shown.
		/// </summary>
		public void InitGUID()
		{
			if(m_DisplayData == null || m_DisplayData.Count == 0)
				return;
			
			if(m_NowClickID >= m_DisplayData.Count)
				m_NowClickID = 0;
			
			m_NowClickGUID = m_DisplayData[m_NowClickID].GUID;
			
			if(m_DisplayData[m_NowClickID].Type == ENUM_GachaType.ENUM_GachaType_General||m_DisplayData[m_NowClickID].Type == ENUM_GachaType.ENUM_GachaType_Citizen_GM||m_DisplayData[m_NowClickID].Type == ENUM_GachaType.ENUM_GachaType_Citizen_GiftBox)
			{
				S_CitizenData pCitizenData = null;
				
				Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_DisplayData[m_NowClickID].GUID, out pCitizenData);
				
				if(pCitizenData == null)
					return;
				
				
				Singleton<GUISummonResult>.instance.SwitchCitizenUI(true);
				Singleton<GUISummonResult>.instance.SetUIData(pCitizenData);
			}
			else
			{
				S_GiftBox_Tmp pGiftBoxTmp = GameDataDB.GiftBoxDB.GetData(m_DisplayData[m_NowClickID].GUID);
				
				Singleton<GUISummonResult>.instance.SwitchCitizenUI(false);
				Singleton<GUISummonResult>.instance.SetUIData(pGiftBoxTmp);
			}
		}
		
		public override int GetDisplayDataCount()
		{
			return m_DisplayData.Count;
		}
		
		public override void CreateListGraphics()
		{
			base.CreateListGraphics();
			int dataIndex=0;
			// Wraps each pooled item in a slot object once and subscribes its click, so later
			// redraws reuse these wrappers.
			foreach (Transform element in m_UnusedContentItems)
			{	
				cUI_SummonResultSlot SummonResultSlot = new cUI_SummonResultSlot();
				SummonResultSlot.Init(element.gameObject);
				SummonResultSlot.m_Base.OnClickUIItem += OnSlotButtonClick;
				m_SlotList.Add(SummonResultSlot);
				dataIndex++;
			}
		}
		
		/// <summary>
		/// Called for each visible row. It finds the wrapper whose root is contentRoot, fills it
		/// from citizen or gift-box data, and highlights it only if it is the selected row.
		/// </summary>
		protected override void CustomizeListObject(Transform contentRoot, int itemId)
		{
			base.CustomizeListObject(contentRoot, itemId);
			
			int recycleObjIndex = m_SlotList.FindIndex(r => r.m_Base.transform.Equals(contentRoot));
			
			if(recycleObjIndex<0)
				return ;
			
			if(m_DisplayData[itemId].Type == ENUM_GachaType.ENUM_GachaType_General||m_DisplayData[itemId].Type == ENUM_GachaType.ENUM_GachaType_Citizen_GM||m_DisplayData[itemId].Type == ENUM_GachaType.ENUM_GachaType_Citizen_GiftBox)
			{
				S_CitizenData pCitizenData = null;
				
				Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_DisplayData[itemId].GUID, out pCitizenData);
				m_SlotList[recycleObjIndex].SetData(pCitizenData, m_DisplayData[itemId].Index);
			}
			else
			{
				S_GiftBox_Tmp pGiftBoxTmp = GameDataDB.GiftBoxDB.GetData(m_DisplayData[itemId].GUID);
				m_SlotList[recycleObjIndex].SetData(pGiftBoxTmp, m_DisplayData[itemId].Index);
			}
			
			
			m_SlotList[recycleObjIndex].m_SelectContent.SetActive(false);
			if(m_NowClickID!= -1 && itemId == m_NowClickID)
			{
				m_SlotList[recycleObjIndex].m_SelectContent.SetActive(true);
			}
		}
		/// <summary>
		/// When a row is recycled, its wrapper is emptied so stale data does not show.
		/// </summary>
		protected override void ClearListObject(Transform contentRoot)
		{
			base.ClearListObject(contentRoot);

			int recycleObjIndex = m_SlotList.FindIndex(r => r.m_Base.transform.Equals(contentRoot));
			
			if(recycleObjIndex<0)
				return ;
			m_SlotList[recycleObjIndex].SetEmpty();
		}
		
		/// <summary>
		/// Both arrows are hidden when the content fits, for example 300 long in a 400 view.
		/// Otherwise only the left arrow is hidden at Value 0 and only the right arrow at Value 1.
		/// </summary>
		public  override void UpdateListGraphics()
		{
			base.UpdateListGraphics();
			
			m_Arrow_L.gameObject.SetActive(true);
			m_Arrow_R.gameObject.SetActive(true);
			
			if (m_ScrollableArea.ContentLength <= m_ScrollableArea.VisibleAreaLength)
			{
				//不能滾動時要清除左右箭頭
				m_Arrow_L.gameObject.SetActive(false);
				m_Arrow_R.gameObject.SetActive(false);
			}
			else
			{
				//最左或最右時要清除左或右箭頭
				if (m_ScrollableArea.Value <= 0f)
					m_Arrow_L.gameObject.SetActive(false);
				else if (m_ScrollableArea.Value >= 1f)
					m_Arrow_R.gameObject.SetActive(false);				
			}
		}
		
		/// <summary>
		/// Finds the active slot whose m_Index equals the selected entry's Index. If that entry is
		/// scrolled out of view, the current highlights are left as they are.
		/// </summary>
		public void RefreshSelectContent()
		{
			if(m_DisplayData == null || m_DisplayData.Count == 0)
				return;
			
			if(m_NowClickID >= m_DisplayData.Count)
				m_NowClickID = 0;
			
			//孩子的index
			int selectSlotIndex = -1;
			for (int Index = 0; Index < m_SlotList.Count; Index++)
			{
				cUI_SummonResultSlot SummonResultSlot = m_SlotList[Index];
				
				if(SummonResultSlot.m_Base.gameObject.activeInHierarchy)
				{
					if(m_DisplayData[m_NowClickID].Index == SummonResultSlot.m_Index)
					{
						selectSlotIndex = Index;
						break;
					}
				}
			}
			
			if(selectSlotIndex < 0 || selectSlotIndex >= m_SlotList.Count)
				return;
			
			foreach(cUI_SummonResultSlot SummonResultSlot in m_SlotList)
			{
				SummonResultSlot.m_SelectContent.SetActive(false);
			}
			
			m_SlotList[selectSlotIndex].m_SelectContent.SetActive(true);
		}
		
		#region ButtonClick
		/// <summary>
		/// Finds the cached item that contains the clicked element, and the row is
		/// m_FirstCachedItem plus its position. First cached row 3 with the third item clicked
		/// gives row 5.
		/// </summary>
		private void OnSlotButtonClick(tk2dUIItem uiItem)
		{
			
			int cachedItemIndex = 0;
			int slotIndex = -1;
			
			foreach (Transform cachedItem in m_CachedContentItems)
			{
				if (uiItem.transform.IsChildOf(cachedItem))
				{
					slotIndex = cachedItemIndex;
					break;
				}
				cachedItemIndex++;
			}
			
			
			m_NowClickID = m_FirstCachedItem + slotIndex;
			
			if(m_NowClickID < 0 || m_NowClickID >= m_DisplayData.Count)
				return;
			
			m_NowClickGUID = m_DisplayData[m_NowClickID].GUID;
			
			RefreshSelectContent();
			
			if(m_DisplayData[m_NowClickID].Type == ENUM_GachaType.ENUM_GachaType_General||m_DisplayData[m_NowClickID].Type == ENUM_GachaType.ENUM_GachaType_Citizen_GM||m_DisplayData[m_NowClickID].Type == ENUM_GachaType.ENUM_GachaType_Citizen_GiftBox)
			{
				S_CitizenData pCitizenData = null;
				
				Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_DisplayData[m_NowClickID].GUID, out pCitizenData);
				
				if(pCitizenData == null)
					return;
				
				Singleton<GUISummonResult>.instance.SwitchCitizenUI(true);
				Singleton<GUISummonResult>.instance.SetUIData(pCitizenData);
			}
			else
			{
				S_GiftBox_Tmp pGiftBoxTmp = GameDataDB.GiftBoxDB.GetData(m_DisplayData[m_NowClickID].GUID);
				
				Singleton<GUISummonResult>.instance.SwitchCitizenUI(false);
				Singleton<GUISummonResult>.instance.SetUIData(pGiftBoxTmp);
			}
			
			// Plays the lock-button pulse, whose end refreshes the lock icon for the new
			// selection.
			Singleton<GUISummonResult>.instance.ScaleButton();
		}
		#endregion
		#region SerachSelectID
		/// <summary>
		/// The order matters: redraw, select the row, scroll to the far right where the newest
		/// entry sits, move the highlight, then pulse the lock button to refresh its icon.
		/// </summary>
		public void SetSelectSlotIDByGUID(int GUID)
		{
			int DisplayDataIndex = m_DisplayData.FindIndex(r => r.GUID.Equals(GUID));
			
			if(DisplayDataIndex<0)
				return ;
			
			
			UpdateListGraphics();
			RefreshAllListObject();
			
			//將被選中的城民設為選中
			m_NowClickID = DisplayDataIndex;
			
			//並把表格滾到最右
			m_ScrollableArea.Value = 1f;
			
			//因為選中的GUID改變了 所以要重新設定
			RefreshSelectContent();
			
			//在把鎖定顯示也刷新
			Singleton<GUISummonResult>.instance.ScaleButton();
		}
		#endregion
	}
}
