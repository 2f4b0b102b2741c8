/*
 * Runs the citizen enhancement window. It previews the level, experience and stat gains a chosen
 * citizen would get from the sacrifices selected in the GUICitizenList_Min singleton, then sends
 * the enhancement request and plays the success feedback. Open registers the window with the app's
 * translucent-mask and input-lock lists, opens the minimized list and runs RefreshCitizenData;
 * Close undoes these and opens any GUIs queued in m_WaitOpenUIList. The preview walks the
 * intensify table, keyed by star level times 100 plus level, and also sets the limit flags that
 * the button handlers read. Pressing the button leads through a limit confirmation, a cost
 * confirmation and checks to ProcessIntensify.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System;

[Prefab("Prefabs/HUD/Menu/CitizenIntensifyMenu")]
public class GUICitizenIntensify : Singleton<GUICitizenIntensify> 
{
	#region about Window ENU define
	public tk2dUIItem 	m_CloseButton;
	/// <summary>
	/// Full-screen collider, sized in Start. Update raycasts against it to hide the tip on a click.
	/// </summary>
	public GameObject 	m_InputMaskCollider;
    /// <summary>
    /// The two background halves are each sized in Start to half the screen width and the full
    /// screen height.
    /// </summary>
    public tk2dSlicedSprite m_BG_Left;
    public tk2dSlicedSprite m_BG_Right;
    public tk2dSlicedSprite m_Title1Sprite;
	#endregion
	
    #region Reference Object
    public GameObject m_CitizenList_MinMenu_RefPos;   
    #endregion

	#region IntensifyTitleInfo
	public TextMesh 		m_TitleText;
	#endregion
	#region anchor
	public tk2dCameraAnchor m_CameraAnchorUpperCenter;
	//personal information
	public tk2dSprite       m_LockSprite;
	public TextMesh 		m_NameText;
	#endregion

	#region anchor
	public tk2dCameraAnchor m_CameraAnchorUpperLeft;
	#endregion

	#region anchor
	public tk2dCameraAnchor m_CameraAnchorUpperRight;
	#endregion

	#region PropertyContent
	public GameObject 			m_PropertyContent;
	/// <summary>
	/// Cached in Awake from m_PropertyContent. The gold, soul, diamond and star-chip update methods
	/// all write through it.
	/// </summary>
	private GUIPropertyContent 	m_PropContScript;
	#endregion
	
	#region TipSprite
	//提示視窗
	public 	GUITipSprite	m_tipScript;  
	#endregion

	#region anchor
	public tk2dCameraAnchor m_CameraAnchorMiddleLeft;
	#endregion

	#region CitizenTypeTitleInfo
	public TextMesh 		m_TypeTitleText;
	public tk2dSprite			m_ArrowSprite;
	public TextMesh 		m_TypeNameText;
	#endregion

	#region LevelInfo
	public TextMesh 		m_LvText;
	public TextMesh 		m_LvFinalText;
	#endregion
	
	#region ExpInfo
    public TextMesh 		m_ExpText;
	public TextMesh 		m_ExpFinalText;
	#endregion

	#region HPInfo
	public TextMesh 		m_HPText;
	public TextMesh 		m_HPFinalText;
	#endregion
	
	#region AttackInfo
	public TextMesh 			m_AttackText;
	public TextMesh				m_AttackFinalText;
	#endregion
	
	#region DefenseInfo
	public TextMesh 			m_DefenseText;
	public TextMesh 			m_DefenseFinalText;
	#endregion

	#region QuilitySprite
	public tk2dSprite 		m_HPQuilitySprite;
	public tk2dSprite 		m_AttackQuilitySprite;
	public tk2dSprite 		m_DefenseQuilitySprite;
	#endregion

	#region anchor
	public tk2dCameraAnchor m_CameraAnchorMiddleRight;
	#endregion

	#region IntensifyInfo
	//強化按鈕
	public tk2dUIItem 		m_IntensifyButton;
	public TextMesh 		m_IntensifyText;
    /// <summary>
    /// Shows the gold cost read from GUICitizenList_Min. RefreshCitizenData colours it grey when
    /// the player's gold covers it and red when it does not.
    /// </summary>
    public TMPro.TextMeshPro m_CostText;
	public tk2dSlicedSprite m_IntensifyButton_DisableSprite;
	#endregion
	
	#region Exp ProgressBar
	/// <summary>
	/// Hidden while its texture loads. SetTexture rebuilds and shows it once the texture manager
	/// hands the texture back.
	/// </summary>
	public tk2dSpriteFromTexture m_CitizenIcon;
	public tk2dSprite 		m_StarIcon;
    public TMPro.TextMeshPro m_LVText;
    public TextMesh 		m_LVMaxText;
    public TextMesh			m_NeedExpText;
	public tk2dUIProgressBar 	m_ExpProgressBar;
	#endregion

	#region Effect
	public GameObject		m_UpgradeEffect;
	public GameObject		m_LvUpEffect;
	#endregion

	#region LvLimitation
	public TextMesh			m_LvLimitationText;
	#endregion

	#region cache
	[HideInInspector]
	public int m_CitizneGUID;
	/// <summary>
	/// Snapshots filled field by field by SetCitizneGUID, so they hold values rather than
	/// references to the role data's records.
	/// </summary>
	S_CitizenData	m_OldCitizenData = new S_CitizenData();
    S_TempCitizenData m_OldTempCitizenData = new S_TempCitizenData();
	/// <summary>
	/// Level predicted by the last RefreshCitizenData. ProcessIntensify compares it with the
	/// current level label to decide whether the level-up effect will play.
	/// </summary>
	int m_FinalLv = 0;
	bool m_ifLevelUp = false;
	/// <summary>
	/// Set by GetCitizenIntensifyLv on every call, so they describe the most recent prediction.
	/// OnIntensifyButtonClick picks its confirmation text from them, and RefreshCitizenData uses
	/// them to shift the exp bar back one row.
	/// </summary>
	bool m_ReachLvLimitation = false;
	bool m_ReachStarLvLimitation = false;
	#endregion

	#region WaitOpenUI
	[HideInInspector]
	public List<cSingleton> m_WaitOpenUIList = new List<cSingleton>();
	#endregion

	/// <summary>
	/// Builds the nested attribute objects of the temp snapshot up front.
	/// SaveTempCitizenDataByValue writes straight into citizenAttr.final and does not allocate it.
	/// </summary>
	GUICitizenIntensify() 
	{
		m_OldTempCitizenData.citizenAttr = new S_CharAttr();
		m_OldTempCitizenData.citizenAttr.table = new S_CharAttr_Table();
		m_OldTempCitizenData.citizenAttr.final = new S_CharAttr_Final();
	}

	protected virtual void Awake()
	{
		//抓實體上的類別，才不需要取得一個實體上的物件，還抓他身上類別的這動作
		m_PropContScript = m_PropertyContent.GetComponent<GUIPropertyContent>();
		//標題文字
		m_TitleText.text = GameDataDB.StrID(3601);
		m_TypeTitleText.text = string.Format("│ {0}",GameDataDB.StrID(119));
		m_IntensifyText.text = GameDataDB.StrID(3604);

        // Places the arrow 10 units past the right edge of the type title's rendered text, and the
        // type name 10 units past the arrow. For example, a title at x = 0 with a bounds width of
        // 80 puts the arrow at 90 and the name at 100.
        Bounds arrow_text = m_TypeTitleText.renderer.bounds;
        Vector3 TempPos = m_ArrowSprite.transform.localPosition;
        TempPos.x = m_TypeTitleText.transform.localPosition.x + arrow_text.size.x + 10;
        m_ArrowSprite.transform.localPosition = TempPos;

        TempPos = m_TypeNameText.transform.localPosition;
        TempPos.x = m_ArrowSprite.transform.localPosition.x + 10;
        m_TypeNameText.transform.localPosition = TempPos;
	}

	// Use this for initialization
	void Start () 
	{
		// Subscribes the two buttons, points every camera anchor at the GUI screen camera, and
		// sizes the mask and backgrounds to the current UI screen size.
		InitPos();

		m_CloseButton.OnClickUIItem += OnCloseButtonClick;
		m_IntensifyButton.OnClickUIItem += OnIntensifyButtonClick;

		//顏色 先設為強化按鈕不可強化的色系
		m_IntensifyButton_DisableSprite.gameObject.SetActive(true);	
		m_IntensifyText.color = Color.white;
		// 相機投影點設定
		Camera GUICamera = Project2App.instance.mit2DSystem.GetGUICamera().ScreenCamera;		
		m_CameraAnchorUpperLeft.AnchorCamera = GUICamera;
		m_CameraAnchorUpperRight.AnchorCamera = GUICamera;
		m_CameraAnchorUpperCenter.AnchorCamera = GUICamera;
		m_CameraAnchorMiddleLeft.AnchorCamera = GUICamera;
		m_CameraAnchorMiddleRight.AnchorCamera = GUICamera;		

		BoxCollider maskCollider= m_InputMaskCollider.GetComponent<BoxCollider>();
        // The mask collider spans the whole UI screen at depth 1. Any click hits it, which Update
        // uses to dismiss the tip.
        maskCollider.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1);

        m_BG_Left.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() * 0.5f, SpriteHelper.GetScreenHeightForUI());
        m_BG_Right.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() * 0.5f, SpriteHelper.GetScreenHeightForUI());

        // The title sprite keeps its height and takes 80% of the screen width.
        m_Title1Sprite.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() * 0.8f, m_Title1Sprite.dimensions.y);

		m_LVMaxText.text = GameDataDB.StrID(174);
	}
	
	// Update is called once per frame
	void Update () 
	{
		// While the tip is shown, a left click whose ray hits the full-screen mask collider hides
		// it. Clicks made while the tip is hidden are ignored here.
		if(m_tipScript.GetShow())
		{
			if (Input.GetKeyDown(KeyCode.Mouse0) == true) 
	        {
	            Ray GUIRay = Project2App.instance.mit2DSystem.GetGUICamera().camera.ScreenPointToRay(Input.mousePosition);
	            RaycastHit GUIHit;

	            BoxCollider Collider = m_InputMaskCollider.GetComponent<BoxCollider>();
	            if (Collider.Raycast(GUIRay, out GUIHit, float.PositiveInfinity))
	            {
					m_tipScript.SetHide();
	            }	            
	        }
		}
	}
	
	public override void Open()
	{
		// Registers with the translucent mask and input lock lists, which Close removes again. The
		// minimized list is opened before RefreshCitizenData, which reads the selected sacrifice
		// exp and cost from that list.
		Project2App.instance.AddShowTranslucentMaskMenuList(this.gameObject);
		Project2App.instance.mapManager.AddLockInputMenuList(this.gameObject);
		UpdatePropertyValue();
		Singleton<GUICitizenList_Min>.instance.Open();
		RefreshCitizenData();
		base.Open();	
		
		// Disable Polygon Collider for Input Mask 
		gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
	}

	public override void Close()
	{		
		// Re-enables the close button that CloseEX turns off. The queued GUIs are opened only
		// after base.Close has closed this window.
		base.Close();
		m_CloseButton.enabled = true;
		//開啟其他需開啟的GUI，先把自己關掉
		if(m_WaitOpenUIList.Count > 0)
		{
			foreach(cSingleton Tempcs in m_WaitOpenUIList)
			{
				Tempcs.Open();
			}
			m_WaitOpenUIList.Clear();
		}

		Singleton<GUICitizenList_Min>.instance.Close();
		Project2App.instance.RemoveShowTranslucentMaskMenuList(this.gameObject); 
		Project2App.instance.mapManager.RemoveLockInputMenuList(this.gameObject);
	}

	public override void CloseEX()
	{
		base.CloseEX();
		// Unlike Close, this leaves the minimized list, the mask and input-lock registration, and
		// the wait list untouched. It only disables the close button.
		m_CloseButton.enabled = false;
	}

	private void UpdatePropertyValue()
	{
		//顯示屬性
		m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_GOLD, Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold);
		m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_SOUL, Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp);
		m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_DIAMOND, Project2App.instance.roleSystem.m_PlayerRoleData.GetItemMallPoint());
	}
	
	public void UpdateGoldNumber(int Value)
	{
		// Gold and star chips animate to the new value. Diamonds, in UpdateItemMallPointNumber,
		// are set at once.
		m_PropContScript.updateValueWithAnimation(ENU_PROPERTY.ENU_PROPERTY_GOLD, Value);
	}
	
	public void UpdateItemMallPointNumber(int Value)
	{
		m_PropContScript.updateValue(ENU_PROPERTY.ENU_PROPERTY_DIAMOND, Value);
	}
	
	public void UpdateStarDebrisPointNumber(int Value)
	{
		m_PropContScript.updateValueWithAnimation(ENU_PROPERTY.ENU_PROPERTY_STAR_CHIP, Value);
	}

	public void SetCitizneGUID(int citizenGUID)
	{
		// A negative GUID, a missing citizen record or a missing temp record leaves m_CitizneGUID
		// and both snapshots as they were.
		if(citizenGUID < 0)
			return;

		S_CitizenData CitizenData = null;
		Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(citizenGUID, out CitizenData);
		if(CitizenData == null)
			return;

        S_TempCitizenData tempCitizenData = null;
        Project2App.instance.roleSystem.GetRoleData().tempCitizenData.TryGetValue(citizenGUID, out tempCitizenData);
        if (tempCitizenData == null)
            return;

		m_CitizneGUID = citizenGUID;
		SaveCitizenDataByValue(m_OldCitizenData, CitizenData);
		SaveTempCitizenDataByValue(m_OldTempCitizenData, tempCitizenData);
	}

	/// <summary>
	/// 存入旗標，待模擬強化完用來一次發包發給server
	/// </summary>
	public void SaveCitizenDataByValue(S_CitizenData saveData, S_CitizenData TempData)
	{
		saveData.guid = TempData.guid;
		saveData.tmpID = TempData.tmpID;
		saveData.normalLV = TempData.normalLV;
		saveData.exp = TempData.exp;
		//存的班與舞台
		saveData.bunkerGUID = TempData.bunkerGUID;
		saveData.bizGUID = TempData.bizGUID;
		saveData.maxHP = TempData.maxHP;
		saveData.attack = TempData.attack;
		saveData.defense = TempData.defense;
		saveData.gold = TempData.gold;
		saveData.sp = TempData.sp;
	}

	public void SaveTempCitizenDataByValue(S_TempCitizenData saveData, S_TempCitizenData TempData)
	{
        saveData.hp = TempData.hp;
        saveData.citizenAttr.final.maxHP = TempData.citizenAttr.final.maxHP;
        saveData.citizenAttr.final.attack = TempData.citizenAttr.final.attack;
        saveData.citizenAttr.final.defense = TempData.citizenAttr.final.defense;
        saveData.citizenAttr.final.physicalAtk_Per = TempData.citizenAttr.final.physicalAtk_Per;
        saveData.citizenAttr.final.magicAtk_Per = TempData.citizenAttr.final.magicAtk_Per;
        saveData.citizenAttr.final.groundAtk_Per = TempData.citizenAttr.final.groundAtk_Per;
        saveData.citizenAttr.final.airAtk_Per = TempData.citizenAttr.final.airAtk_Per;
        saveData.citizenAttr.final.physicalDef_Per = TempData.citizenAttr.final.physicalDef_Per;
        saveData.citizenAttr.final.magicDef_Per = TempData.citizenAttr.final.magicDef_Per;
        saveData.citizenAttr.final.groundDef_Per = TempData.citizenAttr.final.groundDef_Per;
        saveData.citizenAttr.final.airDef_Per = TempData.citizenAttr.final.airDef_Per;
        saveData.citizenAttr.final.attackSpeed = TempData.citizenAttr.final.attackSpeed;
        saveData.citizenAttr.final.moveSpeed = TempData.citizenAttr.final.moveSpeed;
        saveData.citizenAttr.final.sightRange = TempData.citizenAttr.final.sightRange;
        saveData.citizenAttr.final.attackRange = TempData.citizenAttr.final.attackRange;
        saveData.citizenAttr.final.gold = TempData.citizenAttr.final.gold;
        saveData.citizenAttr.final.sp = TempData.citizenAttr.final.sp;
	}

	//依據會收到的總AddExp來計算玩家強化完後會達到多少等級 主要是資料搬移 目前client目前沒有存所有需要資料 先clone一份用來計算資料
	public int GetCitizenIntensifyLv(int citizenGUID, int AddExp)
	{
		// Predicts the level reached with AddExp more experience. A missing citizen gives 0, and a
		// missing template or intensify row gives the current level unchanged. The function also
		// updates the limit text and the two limit flags as a side effect.
		S_CitizenData CitizenData = null;
		Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(citizenGUID, out CitizenData);
		if(CitizenData == null)
			return 0;

        #region 星等 + 當前等級 取得對應強化等級資料
        int LvCache = CitizenData.normalLV;
        S_Citizen_Tmp DataCopy = GameDataDB.CitizenDB.GetData(CitizenData.tmpID);
        if (DataCopy == null)
            return LvCache;

        // Intensify rows are keyed by star level times 100 plus level. A 3-star citizen at level
        // 12 reads row 312, and its max-level row is 3 × 100 + maxLv.
        S_Intensify_Tmp ReferenceIntensify = GameDataDB.IntensifyDB.GetData((DataCopy.StarLV * 100) + CitizenData.normalLV);
        if (ReferenceIntensify == null)
            return LvCache;

        int maxLv = Project2App.instance.roleSystem.GetRoleData().GetCitizenMaxNormalLV(CitizenData.tmpID);
        S_Intensify_Tmp MaxIntensifyData = GameDataDB.IntensifyDB.GetData((DataCopy.StarLV * 100) + maxLv);
        if (MaxIntensifyData == null)
            return LvCache;
        #endregion

		//會增加的Exp 先算出總和
		int TempExp = CitizenData.exp + AddExp;
		S_Intensify_Tmp CurIntensifyData = null;
		int DataSize = GameDataDB.IntensifyDB.GetDataSize();
		// The walk relies on GetDataByOrder returning rows in ascending GUID order: it skips rows
		// below the current level's row and stops past the max row. Each row in range becomes the
		// candidate level (GUID % 100) until one has a MaxLvExp above the total. For example, with
		// exp 100 + AddExp 500 = 600 and rows 205/206/207 at 300/500/800, the walk passes 205 and
		// 206 and stops at 207, giving level 7.
		GameDataDB.IntensifyDB.ResetByOrder ();
		for(int i = 0 ; i < DataSize ; i++)
		{
			CurIntensifyData = GameDataDB.IntensifyDB.GetDataByOrder();
			if (CurIntensifyData.GUID < ReferenceIntensify.GUID)
                continue;

			if (CurIntensifyData.GUID > MaxIntensifyData.GUID)
                break;

			LvCache = CurIntensifyData.GUID % 100;
			//小於就過 直到更大
			if(TempExp >= CurIntensifyData.MaxLvExp)
                continue;
			else
				break;
		}

		// The star cap is checked before the account-wide limit. A prediction at or above both is
		// clamped to the star maximum and shows the star message.
		int limitationValue = Project2App.instance.roleSystem.GetRoleData().GetCitizenIntensifyLvLimitation();
		if (LvCache >= maxLv)
		{
			LvCache = maxLv;
			m_LvLimitationText.gameObject.SetActive(true);
			m_LvLimitationText.text = GameDataDB.StrID(3618);
			m_ReachStarLvLimitation = true;
		}
		else if (LvCache >= limitationValue)
		{
			LvCache = limitationValue;
			m_LvLimitationText.gameObject.SetActive(true);
			m_LvLimitationText.text = GameDataDB.StrID(3615);
			m_ReachLvLimitation = true;
			m_ReachStarLvLimitation = false;
		}
		else
		{
			m_LvLimitationText.gameObject.SetActive(false);
			// Only this branch clears both flags. The star branch sets its flag and leaves the
			// other as it was; the account branch also clears the star flag.
			m_ReachStarLvLimitation = m_ReachLvLimitation = false;
		}

		
		return LvCache;
	}

	//依據會收到的總AddExp來計算玩家強化完後會達到多少屬性 依Type讀取 主要是資料搬移 目前client目前沒有存所有需要資料 先clone一份用來計算資料
	public int GetCitizenIntensifyValueByType(int citizenGUID, int Type)
	{
		// Returns the stat value after enhancement, with Type 0 for max HP, 1 for attack and 2 for
		// defense. It returns 0 when there is no citizen, template or row, when the sacrifice exp
		// is 0, or when the level would not change, so callers must treat 0 as "no gain". Any
		// other Type also yields 0.
		S_CitizenData CitizenData = null;
		Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(citizenGUID, out CitizenData);
		if(CitizenData == null)
			return 0;

        #region 星等 + 當前等級 取得對應強化等級資料
        S_Citizen_Tmp DataCopy = GameDataDB.CitizenDB.GetData(CitizenData.tmpID);
        if (DataCopy == null)
            return 0;

        S_Intensify_Tmp ReferenceIntensify = GameDataDB.IntensifyDB.GetData((DataCopy.StarLV * 100) + CitizenData.normalLV);
        if (ReferenceIntensify == null)
            return 0;
        #endregion

		//會增加的Exp 先算出總和
		int TempExp = Singleton<GUICitizenList_Min>.instance.GetAllOblationExp();
		//當Exp是0的話根本就不需要算 直接return 
		if(TempExp == 0)
			return 0;
		//上限Exp
		TempExp = Mathf.Min(TempExp, 1000000000);
		//強化後的Lv
		int LvCache = GetCitizenIntensifyLv(citizenGUID, TempExp);
		//如果強化後的Lv跟原來Lv相同就不需要算 直接return
		if(LvCache == CitizenData.normalLV)
			return 0;
		
		#region 取得強化後的Lv對應的資料
        S_Intensify_Tmp AfterIntensifyData = GameDataDB.IntensifyDB.GetData((DataCopy.StarLV * 100) + LvCache);
		if(AfterIntensifyData == null)
			return 0;
		#endregion
		

		S_Intensify_Tmp CurIntensifyData = null;
		int DataSize = GameDataDB.IntensifyDB.GetDataSize();
		GameDataDB.IntensifyDB.ResetByOrder ();

        //基準值
        float BaseMaxHP = CitizenData.maxHP;
		float BaseAttack = CitizenData.attack;
        float BaseDefense = CitizenData.defense;

        int Result = 0;

		// Compounds one growth step per row, from the current level's row up to but not including
		// the predicted level's row. For example, attack 100 with AddAtk 50 on rows 205 and 206
		// gives ceil(100 × 1050 / 1000) = 105, then ceil(105 × 1050 / 1000) = ceil(110.25) = 111.
		// The rounding up happens at each step, not once at the end.
		for(int i = 0 ; i < DataSize ; i++)
		{
			CurIntensifyData = GameDataDB.IntensifyDB.GetDataByOrder();
			
			if (CurIntensifyData.GUID < ReferenceIntensify.GUID)
                continue;
			
			//大於以後就可以直接跳出了
			if (CurIntensifyData.GUID >= AfterIntensifyData.GUID)
                break;
            
			//依達到的強化等級與基準值算出數值 依找到的類別只計算一種值
			if(Type == 0)
			{
				BaseMaxHP = Mathf.Ceil((float)((1000 + CurIntensifyData.AddHP) * BaseMaxHP) / 1000.0f);
                Result = (int)BaseMaxHP;
			}
			else if (Type == 1)
			{
				BaseAttack = Mathf.Ceil((float)((1000 + CurIntensifyData.AddAtk) * BaseAttack) / 1000.0f);
                Result = (int)BaseAttack;
			}
			else if (Type == 2)
			{
				BaseDefense = Mathf.Ceil((float)((1000 + CurIntensifyData.AddDef) * BaseDefense) / 1000.0f);
                Result = (int)BaseDefense;
			}
		}

        return Result;
	}

    public void RefreshCitizenData()
	{
		// Rebuilds every figure in the window for m_CitizneGUID from the role data and the current
		// sacrifice selection. It stops without changing anything if the citizen, template, temp
		// record or final attributes are missing.
		S_CitizenData CitizenData = null;
		Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_CitizneGUID, out CitizenData);
		if(CitizenData == null)
			return;

        S_Citizen_Tmp Data = GameDataDB.CitizenDB.GetData(CitizenData.tmpID);
        if (Data == null)
            return;

        S_TempCitizenData TempCitizenData = null;
        Project2App.instance.roleSystem.GetRoleData().tempCitizenData.TryGetValue(m_CitizneGUID, out TempCitizenData);
        if (TempCitizenData == null)
            return;

        S_CharAttr_Final CitizenAttr = TempCitizenData.citizenAttr.final;
        if (CitizenAttr == null)
            return;

        m_LockSprite.gameObject.SetActive(CitizenData.optionFlag.StuffLock);

		m_NameText.text = string.Format("{0}", GUICitizenListNew_Full.GetCitizenName(CitizenData.nameID));
		m_NameText.GetComponent<MitOutlineText>().UpdateFont();
		m_TypeNameText.text = string.Format("{0}",Data.VocName_CH);
		m_TypeNameText.GetComponent<MitOutlineText>().UpdateFont();

		// The predicted level computed here also sets the limit flags that the progress bar code
		// below depends on.
		int AllOblationExp = Singleton<GUICitizenList_Min>.instance.GetAllOblationExp();
		int NewLv = GetCitizenIntensifyLv(m_CitizneGUID, AllOblationExp);

		m_FinalLv = NewLv;

		//如果總共的經驗量大於0就可以進行模擬 且不超過最大強化等級
		m_IntensifyButton.enabled = false;
		m_IntensifyButton_DisableSprite.gameObject.SetActive(true);	
		m_IntensifyText.color = Color.white;
		if(AllOblationExp > 0 && CitizenData.normalLV < Project2App.instance.roleSystem.GetRoleData().GetCitizenIntensifyLvLimitation() && CitizenData.normalLV < Project2App.instance.roleSystem.GetRoleData().GetCitizenMaxNormalLV(CitizenData.tmpID))
		{
			m_IntensifyButton.enabled = true;
			m_IntensifyButton_DisableSprite.gameObject.SetActive(false);	
			m_IntensifyText.color = Mit2DUtility.ConvertRGBToColor(241, 213, 171);
		}
		
		m_LvText.text = string.Format("{0:N0}", CitizenData.normalLV);
		m_LvFinalText.text = string.Format("→ {0:N0}",NewLv);

		m_ExpText.text = string.Format("{0:N0}", CitizenData.exp);
		m_ExpFinalText.text = string.Format("+ {0:N0}", AllOblationExp);

		// Gains are the previewed value minus the current final attribute, clamped at 0. A "no
		// gain" result of 0 therefore shows as +0 and not as a negative number.
		int TempHP = Mathf.Max(GetCitizenIntensifyValueByType(m_CitizneGUID, 0) - (int)CitizenAttr.maxHP, 0);

		m_HPText.text = string.Format("{0:N0}", CitizenAttr.maxHP);
		m_HPFinalText.text = string.Format("+ {0:N0}", TempHP);

		int BeforeAttack = GUICitizenListNew_Full.GetCitizenAttackDPS(CitizenData.guid);
		// Attack is shown as DPS. The difference between the DPS with the previewed attack and the
		// current DPS is clamped at 0 in the same way.
		int AfterAttack = GUICitizenListNew_Full.GetCitizenAttackDPS(CitizenData.guid, GetCitizenIntensifyValueByType(m_CitizneGUID, 1));
		int TempAttack = AfterAttack - BeforeAttack;
		if(TempAttack < 0)
			TempAttack = 0;

		m_AttackText.text = string.Format("{0:N0}/s", BeforeAttack);
		m_AttackFinalText.text = string.Format("+ {0:N0}/s", TempAttack);

		int TempDefense = Mathf.Max(GetCitizenIntensifyValueByType(m_CitizneGUID, 2) - (int)CitizenAttr.defense, 0);
		m_DefenseText.text = string.Format("{0:N0}", CitizenAttr.defense);
		m_DefenseFinalText.text = string.Format("+ {0:N0}",TempDefense);

		// 自訂的品質大小階級
		m_HPQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(CitizenData.quility_MaxHP));
		m_AttackQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(CitizenData.quility_Attack));
		m_DefenseQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(CitizenData.quility_Defense));

        int cost = Singleton<GUICitizenList_Min>.instance.GetIntensifyCost();

        m_CostText.text = string.Format("{0:N0}", cost);
        TMPro.VertexGradient gradient = m_CostText.colorGradient;
        // Affordable costs get a grey-white gradient, and unaffordable ones a red gradient.
        if (Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold >= cost)
        {
            gradient.topLeft = new Color32(234, 234, 234, 255);
            gradient.topRight = new Color32(255, 255, 255, 255);
            gradient.bottomLeft = new Color32(157, 157, 157, 255);
            gradient.bottomRight = new Color32(158, 158, 158, 255);

            m_CostText.colorGradient = gradient;
        }
        else
        {
            gradient.topLeft = new Color32(254, 61, 29, 255);
            gradient.topRight = new Color32(254, 61, 29, 255);
            gradient.bottomLeft = new Color32(208, 25, 5, 255);
            gradient.bottomRight = new Color32(208, 25, 5, 255);

            m_CostText.colorGradient = gradient;
        }

        //需集結的居民圖示
        string SpriteName = SpriteHelper.GetCitizenWholeSpriteName(Data.ResID, Data.StarLV);
        // The icon stays hidden until the texture manager calls SetTexture with the loaded
        // texture.
        m_CitizenIcon.gameObject.SetActive(false);
        Project2App.instance.m_TextureManager.DoPreLoadTexture(SpriteName, SetTexture);
        string starname = "Icon_Star" + Data.StarLV;
        m_StarIcon.SetSprite(starname);
		
        m_LVText.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), NewLv);
		//前一階段的Exp
		int PrevLvExp = 0;
		//目前強化等級對應需強化的Exp
		int NeedLvExp = 0;
		// Bar bounds come from the MaxLvExp of the rows before and at the predicted level. When a
		// limit flag is set, the predicted level is a clamped value, so both rows move back by
		// one. For example, with star 2 and level 7 unclamped, rows 206 and 207 are used; clamped,
		// rows 205 and 206 are used. Level 1 keeps the lower bound at 0.
		if(NewLv > 1)
		{
			if (m_ReachLvLimitation || m_ReachStarLvLimitation)
			{
                PrevLvExp = GameDataDB.IntensifyDB.GetData((Data.StarLV * 100) + NewLv - 2).MaxLvExp;
			}
			else
			{
				PrevLvExp = GameDataDB.IntensifyDB.GetData((Data.StarLV * 100) + NewLv - 1).MaxLvExp;
			}
		}
		
		if (m_ReachLvLimitation || m_ReachStarLvLimitation)
		{
            NeedLvExp = GameDataDB.IntensifyDB.GetData((Data.StarLV * 100) + NewLv - 1).MaxLvExp;
		}
		else
		{
            NeedLvExp = GameDataDB.IntensifyDB.GetData((Data.StarLV * 100) + NewLv).MaxLvExp;
		}
		

		//(當前Exp + 模擬強化可增加的Exp - 前一階段的Exp) / 目前強化等級對應需強化的Exp
		int CurExpRange = CitizenData.exp + AllOblationExp - PrevLvExp;
		int CitizenMaxLv = Project2App.instance.roleSystem.GetRoleData().GetCitizenMaxNormalLV(CitizenData.tmpID);
		
		// At or above the citizen's max level, the bar is forced full and the max label shown. The
		// exp text below still uses the computed band.
		if (NewLv >= CitizenMaxLv)
		{
			m_ExpProgressBar.Value = 1.0f;
			m_LVMaxText.gameObject.SetActive(true);
		}
		else
		{
			m_ExpProgressBar.Value = (float)CurExpRange/(float)(NeedLvExp - PrevLvExp);
			m_LVMaxText.gameObject.SetActive(false);
		}
		
		m_NeedExpText.text = CurExpRange + " / " + (NeedLvExp - PrevLvExp);
	}	

	private void SetTexture(Texture texture)
	{
	    // Builds the sprite from the loaded texture at 1 pixel per meter, centred, before showing
	    // it.
	    m_CitizenIcon.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1), texture, tk2dBaseSprite.Anchor.MiddleCenter);
        m_CitizenIcon.gameObject.SetActive(true);
	}

	/// <summary>
	/// 強化
	/// </summary>
	public void ProcessIntensify(int citizenGUID)
	{
		//如果強化動作還沒完成就先return
		if(!Singleton<GUICitizenList_Min>.instance.CheckCollectOblationValid())
			return;

		//可能玩家選0存0人 需要強化
		if(!CheckCanIntensify(citizenGUID))
			return;

		// Compares the formatted current-level label with the predicted level. Any difference
		// marks this enhancement as a level-up for the delayed effect in IntensifySuccssProcess.
		m_ifLevelUp = false;
		if (!m_LvText.text.Equals(m_FinalLv.ToString()))
			m_ifLevelUp = true;
		
		// Copies the selected sacrifice GUIDs into an array for the request. The wait screen
		// appears only when CitizenIntensify reports that it sent the request.
		int[] CollectSelectList = new int[Singleton<GUICitizenList_Min>.instance.m_SelectCitizenGUID.Count];
		for (int i = 0 ; i < CollectSelectList.Length ; i ++)
		{
			CollectSelectList[i] = Singleton<GUICitizenList_Min>.instance.m_SelectCitizenGUID[i];
		}

		bool result = JsonSlot_Farm.CitizenIntensify(citizenGUID, CollectSelectList);
		if(result)
		{
			//開始等候伺服器回應
			Singleton<GUIWaitServerResponse>.instance.Show();
		}
	}
	
	public void IntensifySuccssProcess()
	{
		// Clears the selection before RefreshCitizenData below, so the refreshed preview is
		// computed from the selection as it stands after the cancel.
		Singleton<GUICitizenList_Min>.instance.OnCancelAll();
		m_IntensifyButton.enabled = false;
		m_IntensifyButton_DisableSprite.gameObject.SetActive(true);	
		m_IntensifyText.color = Mit2DUtility.ConvertRGBToColor(241, 213, 171);

		// Turning the effect off then on restarts it each time. The level-up effect is switched
		// off and, for a level-up, brought back 1.2 seconds later by PlayLvUpEffect.
		m_UpgradeEffect.SetActive(false);
		m_UpgradeEffect.SetActive(true);
		m_LvUpEffect.SetActive(false);
		if(m_ifLevelUp)
		{
			Invoke("PlayLvUpEffect", 1.2F);
		}

		float time = 0.5f;
		Vector3 endValue = new Vector3(1.5f, 1.5f, 1.0f);
		Vector3 endValueReturn = new Vector3(1, 1, 1);
		// The icon grows to 1.5× over 0.5 s with an elastic ease-in, then returns to 1× over 0.5 s
		// with an elastic ease-out.
		DOTween.Sequence().Append(
			m_CitizenIcon.transform.DOScale(endValue, time).SetEase(Ease.InElastic, 0.3f, 0f)).Append(
				m_CitizenIcon.transform.DOScale(endValueReturn, time).SetEase(Ease.OutElastic, 0.3f, 0f));

		//重整等級等屬性
		RefreshCitizenData();
        Singleton<GUICitizenListNew_Full>.instance.RefreshCitizenListAll();

        Project2App.PlaySoundEffectOneShotByGUID(20121);

		if (Project2App.instance.mapManager.AgentManager != null)
		{
			Project2App.instance.mapManager.AgentManager.CitizenIntensifyDone();
		}

		//要求拖拉教學的時候
		if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(4))
		{
			tk2dUIItem.SetLockButton(true);
			Invoke("UserGuideFinish", 4.0f);
		}

		//UserGuide教到這個階段
		if(m_ReachStarLvLimitation && !Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(41))
		{
			Singleton<GUIUserGuide>.instance.PlayByGUID(41);
		}
	}
	
	private void UserGuideFinish()
	{
		tk2dUIItem.SetLockButton(false);
		Singleton<GUIUserGuide>.instance.ShowUserGuide(208);			
	}
	
	private void PlayLvUpEffect()
	{
		m_LvUpEffect.SetActive(true);
        Project2App.PlaySoundEffectOneShotByGUID(20122);
	}

	public void CheckIfIntensifyMaxLV()
	{
		S_CitizenData CitizenData = null;
		Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_CitizneGUID, out CitizenData);
		if (CitizenData == null)
			return;
		// At the citizen's max level, the max-level message is shown after 2 seconds. Its OK
		// button closes this window through OnCloseButtonClick.
		if (CitizenData.normalLV >= Project2App.instance.roleSystem.GetRoleData().GetCitizenMaxNormalLV(CitizenData.tmpID))
		{
			Invoke ("ShowMaxLvMessage", 2.0f);
		}
	}
	
	void ShowMaxLvMessage()
	{
		Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3609), GameDataDB.StrID(3607), ENUM_MessageBoxType.OK, OnCloseButtonClick);
		CancelInvoke("ShowMaxLvMessage");
	}

	/// <summary>
	/// 強化檢查
	/// </summary>
	public static bool CheckCanIntensify(int citizenGUID)
	{
		// Checks run in order and the first failure shows its own message box. The checks are: at
		// or above the citizen's max level, level 99 or above, and exp at or above 1,000,000,000.
		// A missing citizen fails with no message.
		S_CitizenData CitizenData = null;
		Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(citizenGUID, out CitizenData);
		if(CitizenData == null)
			return false;

		int CitizenMaxLv = Project2App.instance.roleSystem.GetRoleData().GetCitizenMaxNormalLV(CitizenData.tmpID);
		if(CitizenData.normalLV >= CitizenMaxLv)
		{
			Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3608), GameDataDB.StrID(3607), ENUM_MessageBoxType.OK);
			return false;
		}
		
		if(CitizenData.normalLV >= 99)
		{
			Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3609), GameDataDB.StrID(3607), ENUM_MessageBoxType.OK);
			return false;
		}
		
		if(CitizenData.exp >= 1000000000)
		{
			Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3610), GameDataDB.StrID(3607), ENUM_MessageBoxType.OK);
			return false;
		}
		
		return true;
	}

	#region click event process
	void OnCloseButtonClick(tk2dUIItem uiItem)
	{	
		// Stops both effects and cancels any pending level-up effect so it cannot fire after the
		// window closes.
		m_UpgradeEffect.SetActive(false);
		m_LvUpEffect.SetActive(false);
		CancelInvoke("PlayLvUpEffect");
		Singleton<GUICitizenListNew_Full>.instance.UpdateSelectedCitizenByGUID();
		//脫離節點後要開啟的GUI
        m_WaitOpenUIList.Add(Singleton<GUICitizenListNew_Full>.instance);
		Close();
		Project2App.instance.m_TextureManager.UnLoadTexture(BrabeRix.ENUM_TextureType.ENUM_TextureType_Character);
		//要求拖拉教學的時候 如果直接在該步驟關閉強化視窗 需一併關掉上層視窗
		if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(4))
		{
			// While guide 4 has not been played, the full list that Close just reopened is closed
			// again and the map selection is dropped.
			Singleton<GUICitizenListNew_Full>.instance.CloseEX();
			Project2App.instance.mapManager.DeSelectSelectingUnit();
		}
	}
		
	void OnIntensifyButtonClick(tk2dUIItem uiItem)
	{		
		// The star limit takes precedence over the account limit. Either one asks for confirmation
		// and routes OK to LvLimitationConfirmOK, while no limit goes there directly with a null
		// item.
		if (m_ReachStarLvLimitation)
		{
			Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(3601)));
			Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(3619)));
			Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(LvLimitationConfirmOK);
			Singleton<GUIOKCancelBox>.instance.OpenEX();
		}
		else if(m_ReachLvLimitation)
		{
			Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(3601)));
			Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(3616)));
			Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(LvLimitationConfirmOK);
			Singleton<GUIOKCancelBox>.instance.OpenEX();
		}
		else
		{
			LvLimitationConfirmOK(null);
		}

	}

	void LvLimitationConfirmOK(tk2dUIItem uiItem)
	{
		// Each failure is logged only through the editor debug helper and ends the flow with the
		// enhance button unchanged.
		if(!Singleton<GUICitizenList_Min>.instance.CheckCollectOblationValid())
		{
			Mit2DUtility.DebugErrorLogForUnityEditor("祭品收集錯誤");
			return;
		}

		S_CitizenData CitizenData = null;
		Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_CitizneGUID, out CitizenData);
		if(CitizenData == null)
		{
			Mit2DUtility.DebugErrorLogForUnityEditor("居民資料錯誤");
			return;
		}

        S_Citizen_Tmp Data = GameDataDB.CitizenDB.GetData(CitizenData.tmpID);
        if (Data == null)
        {
            Mit2DUtility.DebugErrorLogForUnityEditor("樣板錯誤");
            return;
        }

		if(!CheckCanIntensify(m_CitizneGUID))
			return;

		// Disabled while the confirmation box is open. OnIntensifyConfirmBoxCancel restores the
		// enabled look.
		m_IntensifyButton.enabled = false;
		m_IntensifyButton_DisableSprite.gameObject.SetActive(true);	
		m_IntensifyText.color = Color.white;

		int Cost = Singleton<GUICitizenList_Min>.instance.GetIntensifyCost();
		//居民強化的Gold是使用Gold 先算出所需的量 如果不夠的話 就幫玩家換過去
		if(Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold >= Cost)
		{
			Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(3601));
            Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(3605), Cost, GameDataDB.StrID(901), Data.VocName_CH, GUICitizenListNew_Full.GetCitizenName(CitizenData.nameID)));
			Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnIntensifyConfirmBoxOK);
			Singleton<GUIItemMallConfirmBox>.instance.SetExitButtonOnClick(OnIntensifyConfirmBoxCancel);

			Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_Gold, Cost);
		}
		else
		{
			int BuyEnergyCount = Cost - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
			//組字串會用到要買多少energy資訊
			Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(3601));
			int CostCache = 0;
			C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, BuyEnergyCount, ref CostCache);
			Singleton<GUIItemMallConfirmBox>.instance.SetMessage(string.Format(GameDataDB.StrID(3606), BuyEnergyCount, GameDataDB.StrID(901),  CostCache, GameDataDB.StrID(903), Data.VocName_CH));
			Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnIntensifyConfirmBoxOK);
			Singleton<GUIItemMallConfirmBox>.instance.SetExitButtonOnClick(OnIntensifyConfirmBoxCancel);
			Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, CostCache);
		}
	}
	
	void OnIntensifyConfirmBoxOK(tk2dUIItem uiItem)
	{
		//不能強化的話 就return 不進行強化
		if(!Singleton<GUICitizenList_Min>.instance.CheckCollectOblationValid())
			return;
		
		// Gold is read again here, as it may have changed since the box opened.
		int Cost = Singleton<GUICitizenList_Min>.instance.GetIntensifyCost();
		if(Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold >= Cost)
		{
			ProcessIntensify(m_CitizneGUID);
		}
		else
		{
			int BuyEnergyCount = Cost - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
			
			int Price = 0;
			C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, BuyEnergyCount, ref Price);
			int ItemMallPoint = (int)Price;
			// Only a positive price the player cannot cover opens the purchase prompt and queues
			// this window to close with the item mall. A price of 0, or enough points, goes on to
			// ProcessIntensify.
			bool PriceValid = ItemMallPoint > 0;
			bool ItemMallPointValid = Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() >= ItemMallPoint;
			if(PriceValid && !ItemMallPointValid)
			{
				Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUICitizenIntensify>.instance);
				Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
				Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
				Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
				Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
				Singleton<GUIOKCancelBox>.instance.OpenEX ();
				return;
			}
			
			ProcessIntensify(m_CitizneGUID);
		}
	}
	
	void OnIntensifyConfirmBoxCancel(tk2dUIItem uiItem)
	{
		m_IntensifyButton.enabled = true;
		m_IntensifyButton_DisableSprite.gameObject.SetActive(false);	
		m_IntensifyText.color = Mit2DUtility.ConvertRGBToColor(241, 213, 171);
	}	

	void OnStarChipClick(tk2dUIItem uiItem)
	{
		//如果tip有顯示的話 就不作任何事
		if(m_tipScript.GetShow() == false)
		{
			// Shows tip 30002, wrapped at width 999, at the clicked item's position. Nothing
			// happens while a tip is already shown.
			S_Tip_Tmp tmpdata = GameDataDB.TipDB.GetData(30002);
			string words = TextMeshHelper.WarpWord(tmpdata.TipText, 999);
			m_tipScript.ShowTip(words, uiItem.transform.position);
		}
	}
	#endregion
}
