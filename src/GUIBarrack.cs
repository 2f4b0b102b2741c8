/*
 * Builds a fixed 2×8 grid of barrack slot objects once, then fills it from one role's data every
 * time the menu opens. OpenEXWithRoleData chooses that role. With no argument it shows the
 * player's own barrack, which can be edited and shows the add-star button. Otherwise it shows
 * another role's barrack read-only, with slot buttons disabled. Clicks, drags and drops on slots
 * update a selected slot index, check the barrack star limit and send deploy requests through
 * JsonSlot_Farm, showing a wait overlay after each successful add or switch send. m_WaitOpenUIList
 * holds menus to reopen when this one closes, and m_WaitCloseUIList holds menus that GoToBarrack
 * closes.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 兵營面版
/// </summary>
[PrefabAttribute("Prefabs/HUD/Menu/BarrackMenu")]
public class GUIBarrack : Singleton<GUIBarrack>
{
	#region Prefab

	public tk2dUIItem m_CloseButton;
	public GameObject m_InputMaskCollider;
	public tk2dSlicedSprite m_BG_Left;
	public tk2dSlicedSprite m_BG_Right;
	public TextMesh m_TitleText;
	public tk2dSlicedSprite m_Title1Sprite;
	public TMPro.TextMeshPro m_StarText;
    public tk2dUIItem m_addStarButton;	///<增加星級按鈕

	public tk2dCameraAnchor m_CameraAnchorUpperLeft;
	public tk2dCameraAnchor m_CameraAnchorUpperRight;

	public GameObject m_BarrackSlotRefObj;
	public GameObject m_TeamRefObj;
	public GameObject m_SmallTeamRefObj;
	public GameObject m_TeamContentRefObj;

	public tk2dSlicedSprite m_MercenaryFrame;
	public tk2dSprite m_MercenaryTextContent;
	public TMPro.TextMeshPro m_MercenaryText;

    #endregion


    ///<選中的ID
    public int m_SelectSlotID
    {
        // Index 0–15 into m_BarrackSlotList. Start resets it to 0, slot clicks and drops set it
        // from the slot's name, and AssignByAssignButton and RemoveCitizenFromSelectSlot act on
        // whichever slot it names.
        get;
        private set;
    }

    /// <summary>
    /// CreateSlot fills this in row-major order, so a list index equals row * COL_SIZE + col. That
    /// is also the number appended to each slot object's name.
    /// </summary>
    List<cUI_BarrackSlot> m_BarrackSlotList = new List<cUI_BarrackSlot>();

    /// <summary>
    /// COL_SIZE * ROW_SIZE gives the 16 slots that the literal 16 bounds throughout this class
    /// assume.
    /// </summary>
    const int COL_SIZE = 8;
    const int ROW_SIZE = 2;

    /// <summary>
    /// Holds one entry per row created in CreateSlot. Close resets each row from the original
    /// position stored here.
    /// </summary>
    public List<S_BarrackTeam> m_TeamList = new List<S_BarrackTeam>();
    /// <summary>
    /// Only m_OriLocalPos is filled, taken from the mercenary frame in CreateSlot.
    /// </summary>
    public S_BarrackTeam m_MercenaryTeamData = new S_BarrackTeam();

    /// <summary>
    /// The role being displayed. Every refresh and star check reads it, so OpenEXWithRoleData must
    /// set it before any of them run.
    /// </summary>
    C_RoleDataEx m_RoleDataEx;

    /// <summary>
    /// Indexed by mercenary position. RefreshMercenarySlots uses the keys of mercenaryIn directly
    /// as indexes into this list.
    /// </summary>
    public List<cUI_BarrackMercenarySlot> m_MercenarySlot = new List<cUI_BarrackMercenarySlot>();

    //點介面内其他按鈕時可以回去
	[HideInInspector]	//戰鬥系統搬家專用暫存數據
	public List<cSingleton> m_WaitCloseUIList = new List<cSingleton>();
	[HideInInspector]	//戰鬥系統搬家專用暫存數據
	public List<cSingleton> m_WaitOpenUIList = new List<cSingleton>();

    /// <summary>
    /// True only when OpenEXWithRoleData received null and loaded the player's own data. It
    /// controls the add-star button, whether slot buttons are enabled, and the selection highlight.
    /// </summary>
    bool        m_MyOwnBarrack;             //是否是自己的兵營

#region Init

    protected virtual void Awake()
    {
        // The slots are built here, so m_BarrackSlotList and m_TeamList are already filled when
        // Start and any later refresh run.
        CreateSlot();
        this.m_MercenaryText.text = GameDataDB.StrID(3503);
	}

    /// <summary>
    /// Binds both upper camera anchors to the GUI screen camera. Sizes the title bar, the
    /// input-mask collider and the two background halves to the UI screen, and subscribes the close
    /// and add-star handlers.
    /// </summary>
    void Start()
    {
        InitPos();

        m_SelectSlotID = 0;
        Camera pCam = Project2App.instance.mit2DSystem.GetGUICamera().ScreenCamera;
        m_CameraAnchorUpperLeft.AnchorCamera = pCam;
        // The title bar width is 80% of the UI screen width, and its height is kept.
        m_Title1Sprite.dimensions = new Vector3( SpriteHelper.GetScreenWidthForUI() * 0.8f, m_Title1Sprite.dimensions.y);
        m_CameraAnchorUpperRight.AnchorCamera = pCam;
        m_TitleText.text = GameDataDB.StrID(3201);//兵營
        m_CloseButton.OnClickUIItem += OnCloseButtonClick;
        m_addStarButton.OnClickUIItem += PressAddStarBtn;
        BoxCollider box = m_InputMaskCollider.GetComponent<BoxCollider>();
        // The mask collider is sized to cover the whole UI screen, with a depth of 1.
        box.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(),1);
        // Each background half is half the screen wide and the full screen high, so the two halves
        // together cover the screen.
        m_BG_Left.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() /2, SpriteHelper.GetScreenHeightForUI());
        m_BG_Right.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() /2, SpriteHelper.GetScreenHeightForUI());
    }
    void Update()
    {

    }

#endregion


#region Function

    /// <summary>
    /// Adds the menu to the translucent-mask and input-lock lists, which Close removes it from
    /// again. It reads m_MyOwnBarrack and m_RoleDataEx, so those must already be set.
    /// </summary>
    public override void Open()
    {
        Project2App.instance.PlayBGMusicByGUID(10012);

        Project2App.instance.AddShowTranslucentMaskMenuList(gameObject);
        Project2App.instance.mapManager.AddLockInputMenuList(gameObject);

        m_addStarButton.gameObject.SetActive(m_MyOwnBarrack);
        RefreshSlot();
        RefreshMercenarySlots();

        base.Open();
    }

    public override void OpenEX()
    {
        OpenEXWithRoleData(null);
    }

    /// <summary>
    /// A null argument loads the player's own role data from roleSystem and allows editing. Any
    /// other argument shows that role read-only. Both paths then continue to base.OpenEX.
    /// </summary>
    public void OpenEXWithRoleData(C_RoleDataEx roleDataEx = null)
    {
        if ( roleDataEx == null )
        {
            m_RoleDataEx = Project2App.instance.roleSystem.GetRoleData();
            m_MyOwnBarrack = true;
        }
        else
        {
            m_RoleDataEx = roleDataEx;
            m_MyOwnBarrack = false;
        }

        base.OpenEX();
    }

    public override void Close()
    {
        base.Close();
        // CloseEX disables this button component, so Close turns it back on here.
        m_CloseButton.enabled = true;
        GameObject teamObj = m_TeamContentRefObj;
        float oriY = 0;
        float MoveY = 0;
        // Resets each row to unit scale and its saved original position, and repositions its
        // TeamContent separately.
        for (int i = 0; i < Singleton<GUIBarrack>.instance.m_TeamList.Count; i++)
        {
			S_BarrackTeam teamData = Singleton<GUIBarrack>.instance.m_TeamList[i];
            teamData.m_Team.gameObject.transform.localScale = new Vector3(1, 1, 1);
            teamData.m_Team.gameObject.transform.localPosition = new Vector3(teamData.m_OriLocalPos.x, teamData.m_OriLocalPos.y, teamData.m_OriLocalPos.z);
            if (i == 0)
                oriY = teamData.m_OriLocalPos.y;
            
            // oriY holds the previous row's original y, so MoveY is the difference between the two
            // rows' y values multiplied by i. For row 1, placed moveY lower than row 0 in
            // CreateSlot, MoveY = -moveY * 1. Row 0 always gets 0.
            MoveY = (teamData.m_OriLocalPos.y - oriY) * i;
			// CreateSlot moved TeamContent out to the row's parent, so it does not follow the row.
			// It is therefore placed relative to m_TeamContentRefObj instead.
			teamData.m_TeamContent.gameObject.transform.localPosition = new Vector3(teamObj.transform.localPosition.x, teamObj.transform.localPosition.y + MoveY, teamObj.transform.localPosition.z);  
            oriY = teamData.m_OriLocalPos.y;
        }

        Project2App.instance.RemoveShowTranslucentMaskMenuList(gameObject);
        Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);

        Project2App.instance.PlayBGMusicByGUID(10010);

        // Marks user-guide step 4 as played only when step 11 is already played, then lets the
        // guide pick its next flag.
        if (Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(11) &&
            Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(4) == false)
        {
            Singleton<GUIUserGuide>.instance.SetUserGuidePlayed(4);
            Singleton<GUIUserGuide>.instance.UpdateNextTypeCheckFlagGuideGUID();
        }

        //重整一次市民存放資料
        Mit2DUtility.InitAssignedCitizenCount();
    }

    public override void CloseEX()
    {
        // Unlike Close, CloseEX leaves the mask, input lock and music untouched.
        base.CloseEX();
        //1.為了讓browser可以按到返回鍵
        m_CloseButton.enabled = false;
    }

	/// <summary>
	/// Hides the barrack with CloseEX before sending the player to item-mall goods 2.
	/// </summary>
	void PressAddStarBtn(tk2dUIItem uiItem)
	{
		CloseEX();
        Singleton<GUIItemMall>.instance.GoToGoods(2);
	}

    /// <summary>
    /// Clones one row object per team and eight slot buttons per row from the reference objects,
    /// then hides the references so only the clones appear.
    /// </summary>
    void CreateSlot()
    {                        

        Vector2 size = m_TeamRefObj.GetComponent<tk2dSlicedSprite>().dimensions;
        // Rows are spaced by the team sprite height plus 5, and columns by the slot button width
        // plus 9.
        float movYDist = 5f;
        float moveY = movYDist + size.y;

        float axisSpace = 9f;
        Vector2 BtnSize = m_BarrackSlotRefObj.transform.Find("ButtonGraphic").GetComponent<tk2dSlicedSprite>().dimensions;
        float moveX = BtnSize.x + axisSpace;



        // Keeps the GUID of each ResourceMax record whose Castle[5] value is higher than any seen
        // before. For example, Castle[5] values 0, 1, 1, 2 at GUIDs 1–4 give teamLv {2, 4}.
        int maxLv = 0;
        List<int> teamLv = new List<int>();
        S_ResourceMax_Tmp _ResourceMaxData = null;
        int _ResourceMaxCount = GameDataDB.ResourceMaxDB.GetDataSize();
		GameDataDB.ResourceMaxDB.ResetByOrder(); 
        for(int i =0; i < _ResourceMaxCount; i++)
        {
            _ResourceMaxData = GameDataDB.ResourceMaxDB.GetDataByOrder();
			// A null record is skipped but still uses up one of the _ResourceMaxCount iterations.
			if(_ResourceMaxData == null) continue;

        	int tmpInt = _ResourceMaxData.Castle[5];

            if (maxLv < tmpInt)
            {
                maxLv = tmpInt;
                int tmp = _ResourceMaxData.GetGUID();
                teamLv.Add(tmp);
            }
        }


        for (int index = 0; index < ROW_SIZE; index++)
        {
            GameObject team = (GameObject)Instantiate(m_TeamRefObj);
            team.name = m_TeamRefObj.name.ToString() + index.ToString();
            team.transform.parent = m_TeamRefObj.transform.parent;
            team.transform.localScale = m_TeamRefObj.transform.localScale;
            // Each row sits moveY lower than the one before it. The z offset (2 - index) * 2 puts
            // row 0 at reference z − 4 and row 1 at reference z − 2.
            team.transform.localPosition = new Vector3(m_TeamRefObj.transform.localPosition.x, m_TeamRefObj.transform.localPosition.y - moveY * index, m_TeamRefObj.transform.localPosition.z - (2 - index) * 2);
 
            S_BarrackTeam TeamData = new S_BarrackTeam();
            TeamData.m_TeamID = index;
            TeamData.m_Team = team;
			TeamData.m_TeamContent = team.transform.Find("TeamContent").GetComponent<tk2dSprite>();
            TeamData.m_TeamText = team.transform.Find("TeamContent/TeamText").GetComponent<TMPro.TextMeshPro>();
            // The label is StrID(3214) inside sub tags, followed by the 1-based team number.
            TeamData.m_TeamText.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(3214), index + 1);//隊伍2

            // Rows with no matching teamLv entry unlock at level 1.
            int lv = 1;
            if ( index < teamLv.Count)
                lv = teamLv[index];

            TeamData.m_UnlockLv = lv;
            TeamData.m_UnlockLvText = team.transform.Find("UnlockText").GetComponent<TextMesh>();
			TeamData.m_UnlockLvText.text = string.Format(GameDataDB.StrID(168), lv);
            TeamData.m_OriLocalPos = team.transform.localPosition;
            m_TeamList.Add(TeamData);

            // Moves the team content out of the row, so Close must position it on its own.
            TeamData.m_TeamContent.transform.parent = TeamData.m_Team.transform.parent;

            for (int col = 0; col < COL_SIZE; col++)
            {
                // With 2×8, curSlot tops out at 15, so the break below never fires at these sizes.
                int curSlot = index * COL_SIZE + col;

                if (curSlot + 1 > 16)
                {
                    break;
                }

                GameObject barrack = (GameObject)Instantiate(m_BarrackSlotRefObj);
                // The number appended to the name is the slot index. The click, drag and drop
                // handlers recover it with Substring after the reference name's length, so the
                // reference name must not end in digits.
                barrack.name = m_BarrackSlotRefObj.name.ToString() + curSlot.ToString();
                barrack.transform.parent = team.transform;
                barrack.transform.localScale = m_BarrackSlotRefObj.transform.localScale;
                barrack.transform.localPosition = new Vector3(m_BarrackSlotRefObj.transform.localPosition.x + moveX * col, 0, 0);


                cUI_BarrackSlot _Slot = new cUI_BarrackSlot();
                _Slot.Init(barrack);

                // Each slot's button raises click, drag and drop events on this class.
                _Slot.m_Base.OnClickUIItem += OnSlotButtonClick;
                _Slot.m_Base.OnDragUIItem  += OnSlotButtonDrag;
                _Slot.m_Base.OnDropUIItem += OnSlotButtonDrop;
                m_BarrackSlotList.Add(_Slot);
            }
        }
        
        m_MercenaryTeamData.m_OriLocalPos = m_MercenaryFrame.transform.localPosition;

        // The reference objects stay as hidden templates after cloning.
        m_TeamRefObj.SetActive(false);
        m_BarrackSlotRefObj.SetActive(false);
    }

    /// <summary>
    /// Rebuilds all 16 slot states from m_RoleDataEx. With a barrack size of 10, for example, slots
    /// 10–15 become Lock. Slots 0–9 become Normal when their citizen GUID is found in citizenData,
    /// and Add otherwise.
    /// </summary>
    public void RefreshSlot()
    {
		int maxBarrackSlotCount = m_RoleDataEx.GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackSize);

        for (int index = 0; index < ROW_SIZE; index++)
        {
            for (int col = 0; col < COL_SIZE ; col++)
            {
                int curSlot = index * COL_SIZE + col;

                if (curSlot + 1 > 16)
                {
                    break;
                }

                // Clears the slot first, so no earlier citizen data remains before its type is
                // set.
                m_BarrackSlotList[curSlot].SetEmpty();

				if (curSlot >= maxBarrackSlotCount)
				{
					m_BarrackSlotList[curSlot].SetSlotType(ENUM_BarrackNewSlotType.Lock);
				}			
                else 
                {
                    // barrackData.citizenGUID is indexed by slot number. A GUID missing from
                    // citizenData, such as -1, leaves the slot as Add.
                    int tmp = m_RoleDataEx.barrackData.citizenGUID[curSlot];
                    S_CitizenData tmpData = null;
                    m_RoleDataEx.citizenData.TryGetValue(tmp, out tmpData);


                    if ( tmpData == null )
                    {
                        m_BarrackSlotList[curSlot].SetSlotType(ENUM_BarrackNewSlotType.Add);
                    }
                    else
                    {
                        m_BarrackSlotList[curSlot].SetSlotType(ENUM_BarrackNewSlotType.Normal);
                        m_BarrackSlotList[curSlot].SetData(tmp, m_RoleDataEx);
                    }

                    // Only unlocked slots have their button enabled or disabled here. Locked slots
                    // keep whatever enabled state they had before.
                    if (m_MyOwnBarrack)
                    {
                        m_BarrackSlotList[curSlot].m_Base.enabled = true;
                    }
                    else
                    {
                        m_BarrackSlotList[curSlot].m_Base.enabled = false;
                    }
                }
            }
        }

        RefreshStarLv();

        if (m_MyOwnBarrack)
        {
            // The selection highlight is applied only in the player's own barrack.
            RefreshSelectContent();
        }


		S_BuildingData _BarrackData = m_RoleDataEx.GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Barrack);
		// Without a barrack building, the method returns before the row unlock texts are updated.
		if ( _BarrackData == null )
		{
			Debug.Log("無法取得兵營建築物資料");
			return;
		}
        int barrackLv = m_RoleDataEx.GetBuildingLv(_BarrackData); //目前兵營的Lv
        foreach( S_BarrackTeam TeamData in m_TeamList)
        {
            // Shows the unlock text, then hides it once the barrack building level reaches the
            // row's m_UnlockLv.
            TeamData.m_UnlockLvText.gameObject.SetActive(true);

            if (barrackLv >= TeamData.m_UnlockLv)
            {
                TeamData.m_UnlockLvText.gameObject.SetActive(false);
            }
        }
    }

    public void RefreshStarLv()
    {
        // Fills StrID(3211) with the current and maximum barrack star levels.
        int nowStarLv = m_RoleDataEx.GetBarrackNowStarLv();
        int maxStarLv = m_RoleDataEx.GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackStarLv);
        string txt = string.Empty;

        txt += string.Format(GameDataDB.StrID(3211), nowStarLv, maxStarLv);

        m_StarText.text = txt;
    }


    /// <summary>
    /// Slots below the guild building level become ADD, and the rest become LOCK, labelled i + 1.
    /// With guild level 2 and four slots, for example, slots 0–1 are ADD and slots 2–3 show 3 and
    /// 4. Each hired mercenary whose key is below the level then turns its slot HIRED and disables
    /// its button.
    /// </summary>
    void RefreshMercenarySlots()
    {
        int mMemMaxGuild = m_RoleDataEx.GetBuildingLv(m_RoleDataEx.GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Guild));
        for (int i = 0; i < m_MercenarySlot.Count; i++)
        {
            cUI_BarrackMercenarySlot tmpMercenarySlot = m_MercenarySlot[i];
            if (i < mMemMaxGuild)
            {
                tmpMercenarySlot.SetSlotType(ENUM_BARRACK_MERCENARY_SLOT_TYPE.ADD); //類型：新增
            }
            else
            {
                tmpMercenarySlot.SetSlotType(ENUM_BARRACK_MERCENARY_SLOT_TYPE.LOCK);//類型：鎖定
                tmpMercenarySlot.SetLockTextLv(i + 1);
            }
        }

        foreach (KeyValuePair<int, S_MercenaryIn> mMemInfoIn in m_RoleDataEx.mercenaryIn)
        {
            if (mMemInfoIn.Key < mMemMaxGuild)
            {
                // The key is used directly as a list index, so it must also be below
                // m_MercenarySlot.Count.
                cUI_BarrackMercenarySlot tmpMercenarySlotIn = m_MercenarySlot[mMemInfoIn.Key];
                tmpMercenarySlotIn.SetSlotType(ENUM_BARRACK_MERCENARY_SLOT_TYPE.HIRED); //類型：已雇用
                tmpMercenarySlotIn.SetData(mMemInfoIn.Value);
                tmpMercenarySlotIn.m_ItemButton.enabled = false;
            }
            else
            {
                Mit2DUtility.DebugErrorLogForUnityEditor(
                    "SetSlotData - 等級與資料 key 值不符"
                );
            }
        }
    }
#endregion


    public void RemoveCitizenFromSelectSlot()
    {
        // Returns when no slot is selected or the selected slot holds no known citizen. Otherwise
        // it sends a delete deploy for that slot.
        if (m_SelectSlotID < 0)
        {
            return;
        }


        int tmp = m_BarrackSlotList[m_SelectSlotID].m_GUID;
        if (!m_RoleDataEx.citizenData.ContainsKey(tmp))
        {
            return;
        }


        JsonSlot_Farm.BarrackDeploy(ENUM_BarrackDeployType.ENUM_BarrackDeployType_Del, m_SelectSlotID, tmp);
    }

    public void SetSelectSlotIDByGUID(int GUID)
    {
        // Finds the first slot whose m_GUID matches. When nothing matches, the selection stays
        // unchanged.
        int idx = m_BarrackSlotList.FindIndex(
            delegate(cUI_BarrackSlot r) { return r.m_GUID.Equals(GUID); }
            );

        if (idx < 0 || idx >= m_BarrackSlotList.Count)
        {
            return;
        }

        m_SelectSlotID = idx;
        RefreshSelectContent();
    }

    /// <summary>
    /// Highlights only the selected slot among unlocked slots. Locked slots are passed to SetEmpty
    /// again instead.
    /// </summary>
    void RefreshSelectContent()
    {
        int selectSlotId = m_SelectSlotID;

        if (selectSlotId < 0 || selectSlotId >= 16)
        {
            return;
        }


        //======================== 兵營各隊中新增高亮效果最大上限
		int maxBarrackSlotCount = m_RoleDataEx.GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackSize);

        for (int index = 0; index < ROW_SIZE; index++)
        {
            for (int col = 0; col < COL_SIZE; col++)
            {
                int curSlot = index * COL_SIZE + col;

                if (curSlot >= 16)
                {
                    break;
                }

				if (curSlot >= maxBarrackSlotCount)
				{
					m_BarrackSlotList[curSlot].SetEmpty();
				}
                else if (selectSlotId == curSlot)
				{
					m_BarrackSlotList[curSlot].m_SelectContent.SetActive(true);
				}
				else
				{
					m_BarrackSlotList[curSlot].m_SelectContent.SetActive(false);
				}
            }
        }
    }

	/// <summary>
	/// Returns false when either citizen's data or template is missing, or when the new star total
	/// would exceed the maximum. Incoming stars are capped at 5 and count as 0 if the citizen is
	/// already in the barrack. For a swap, the outgoing template's StarLV is subtracted uncapped.
	/// Example: now 20, max 22, an incoming 4-star and an outgoing 3-star give 21 and pass. Alone,
	/// the 4-star gives 24 and fails, showing a message box when bShowMessage is set.
	/// </summary>
	bool CheckStarLimit(int inCitizenGUID, int outCitizenGUID, bool bShowMessage)//檢查居民進出兵營時,兵營星數是否足夠
	{
		S_CitizenData inCitizenData = null;
		m_RoleDataEx.citizenData.TryGetValue(inCitizenGUID, out inCitizenData);
		if (inCitizenData == null)
		{
			Debug.Log("找不到居民的資料，CitizenGUID: " + inCitizenGUID);
			return false;
		}
		
		S_Citizen_Tmp inCitizenTempData = GameDataDB.CitizenDB.GetData(inCitizenData.tmpID);
		if (inCitizenTempData == null)
		{
			Debug.Log("找不到居民的樣板資料，TemplateID: " + inCitizenData.tmpID);
			return false;
		}
		
		int starlv = m_RoleDataEx.GetBarrackNowStarLv();
		int maxstarlv = m_RoleDataEx.GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackStarLv);
		
		// A negative posInBarrack means the incoming citizen is not yet in the barrack.
		int posInBarrack = m_RoleDataEx.GetPosInBarrack(inCitizenGUID); //先取得即將被置入的居民將會進入的隊伍號碼
		
		int inCitizenStarLv = inCitizenTempData.StarLV; //準備要加入的居民的星數
		// Any StarLV of 6 or more is counted as 5.
		if(inCitizenStarLv >= 6) // 6星即為狗蛋
			inCitizenStarLv = 5; // 站算為5星
		
		// -1 marks a single add with no citizen leaving.
		if (outCitizenGUID == -1)     //控制兵營時,加入的星數用士兵正常計算(以在兵營/不在兵營區別).
		{
			Debug.LogWarning("CheckStarLimit - outCitizenGUID == GameDefine.INVALID_GUID");
			Debug.LogWarning("BarrackPos:" + posInBarrack + ", AddStar:" + inCitizenStarLv);
			
			if (posInBarrack >= 0) // 若該士兵存在於兵營,則移入士兵後的兵星星數不變
				inCitizenStarLv = 0;
			
			
			Debug.LogWarning("NowStarLv:" + starlv + ", AddStar:" + inCitizenStarLv + ", MaxStarLv:" + maxstarlv);
			if( starlv + inCitizenStarLv > maxstarlv) //計算後總星數若超過兵營星數上限,則傳回false 
			{
				if (bShowMessage) //檢查是否要tooltip,依呼叫來源決定
					Singleton<GUIMessageBox>.instance.Show(
						GameDataDB.StrID(3212),	//訊息
						GameDataDB.StrID(3213),  //加入後您的兵營星數超過上限，無法加入兵營，建議您到訓練委員會購買新科技來提升兵營星數上限
						ENUM_MessageBoxType.OK
					);
				return false;
			}
		}
		else  //交換兵營使用：同時兵營加入 與 出去 兩名士兵時，只算入兩人星數差
		{
			S_CitizenData outCitizenData = null;
			m_RoleDataEx.citizenData.TryGetValue(outCitizenGUID, out outCitizenData);
			if (outCitizenData == null)
			{
				Debug.LogError("找不到居民的資料，CitizenGUID: " + outCitizenGUID);
				return false;
			}
			
			S_Citizen_Tmp outCitizenTempData = GameDataDB.CitizenDB.GetData(outCitizenData.tmpID);
			if (outCitizenTempData == null)
			{
				Debug.LogError("找不到居民的樣板資料，TemplateID: " + outCitizenData.tmpID);
				return false;
			}
			
			// Swap case: a citizen already in the barrack adds nothing, so only the outgoing stars
			// are subtracted.
			if (posInBarrack >= 0)
				inCitizenStarLv = 0;
			
			if (starlv + inCitizenStarLv - outCitizenTempData.StarLV > maxstarlv)
			{
				if (bShowMessage)
					Singleton<GUIMessageBox>.instance.Show(
						GameDataDB.StrID(3212),
						GameDataDB.StrID(3213),
						ENUM_MessageBoxType.OK
					);
				return false;
			}
		}
		
		return true;
	}
    

#region Event
    /// <summary>
    /// While guide step 11 is played, step 4 is not, and the star level is below 8, closing is
    /// refused with a message box. Otherwise there are two paths: with queued menus it reopens them
    /// and fully Closes, and without them it only hides the menu with CloseEX.
    /// </summary>
    void OnCloseButtonClick(tk2dUIItem uiItem)
    {
		if (Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(11) &&
			Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(4) == false &&
			m_RoleDataEx.GetBarrackNowStarLv() < 8)//兵營星等最大值
		{
			Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3216), GameDataDB.StrID(3215), ENUM_MessageBoxType.OK);
			return;
		}


        //戰鬥系統搬家專用 ,通常為空
        if ( m_WaitOpenUIList.Count >0 )
        {
            // The list is cleared after reopening its menus, so they are not opened again on the
            // next close.
            foreach (cSingleton _menu in m_WaitOpenUIList)
            {
                _menu.Open();
            }
            m_WaitOpenUIList.Clear();

            //2.如果畫面上存在市民列表,把它關起來
            if (Singleton<GUICitizenListNew_Mini>.instance.gameObject.activeInHierarchy)
            {                
                Singleton<GUICitizenListNew_Mini>.instance.Close();                                
            }

            Close();            
        }
        //一般系統樣式
        else
        {
            if (Singleton<GUICitizenListNew_Mini>.instance.gameObject.activeInHierarchy)
            {
                // The mini citizen list is hidden the same way as this menu, with CloseEX.
                Singleton<GUICitizenListNew_Mini>.instance.CloseEX();
            }
            CloseEX();
        }

    }

    /// <summary>
    /// The selection is set before any check, so even Lock slots become selected. For Normal or Add
    /// slots with an editable barrack building, the mini citizen list opens in Battle mode if it is
    /// hidden. The list's selection then follows this slot's citizen, and -1 clears it.
    /// </summary>
    void OnSlotButtonClick(tk2dUIItem uiItem)
    {
        // A name made of the reference name plus "12" gives index 12. Convert.ToInt32 throws if
        // the suffix is not numeric.
        int index = System.Convert.ToInt32(uiItem.gameObject.name.Substring(m_BarrackSlotRefObj.name.Length));
        if (index < 0 || index >= 16)
        {
            return;
        }

        int citizenGuid = m_RoleDataEx.barrackData.citizenGUID[index];

        m_SelectSlotID = index;

        if (m_BarrackSlotList[index].m_SlotType == ENUM_BarrackNewSlotType.Normal || 
		    m_BarrackSlotList[index].m_SlotType == ENUM_BarrackNewSlotType.Add)
        {
            //2.如果市民列表沒有開啓,自動幫玩家把市民列表打開
            S_BuildingData Building_Barrack = m_RoleDataEx.GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Barrack);
            if (Building_Barrack != null)
            {            
                if (GUIBuilding.CheckCanEdit(Building_Barrack.guid))
                {
					Singleton<GUICitizenListNew_Mini>.instance.SetBuildingGUID(Building_Barrack.guid);

                    if (Singleton<GUICitizenListNew_Mini>.instance.gameObject.activeInHierarchy==false)
                    {
						Singleton<GUICitizenListNew_Mini>.instance.CustomOpen(false,    //修改市民列表顯示方式（武器介面）
							ENUM_CitizenListNewShowType.Battle);
						Singleton<GUICitizenListNew_Mini>.instance.RefreshPosForBarrackNew(true);   //市民設定指令消除
                    }
                }
            }
        }


        if (citizenGuid == -1)
        {            
            //2.如果一個市民都沒選,把所有市民都關閉高亮
            Singleton<GUICitizenListNew_Mini>.instance.SetNonSelected();
        }
        else
        {
            //1.先把市民github跳過去列表顯示的地方在列表上由下到上
            Singleton<GUICitizenListNew_Mini>.instance.m_CitizenListDynamicListController.SetSelectSlotIDByGUID(citizenGuid);
        }

        RefreshSelectContent();
    }

    /// <summary>
    /// A drag starts an exchange only from a slot whose citizen is in citizenData. It records
    /// BARRACK as the source, along with the slot index.
    /// </summary>
    void OnSlotButtonDrag(tk2dUIItem uiItem)
    {
        if ( uiItem == null )
            return;

        int index = System.Convert.ToInt32(uiItem.gameObject.name.Substring(m_BarrackSlotRefObj.name.Length));
        if (index < 0 || index >= 16)
        {
            return;
        }

        int tmp = m_RoleDataEx.barrackData.citizenGUID[index];
        if (!m_RoleDataEx.citizenData.ContainsKey(tmp))
        {
            return;
        }


        S_ExchangeData tmpData = new S_ExchangeData();
        tmpData.m_From_type = ENUM_EXCHANGE_TYPE.BARRACK;
        tmpData.m_GUID = tmp;
        tmpData.m_SlotID = index;
        if (Singleton<GUIExchangeInfo>.instance != null)
        {
            Singleton<GUIExchangeInfo>.instance.Drag(tmpData);
        }
    }

    /// <summary>
    /// Does nothing when no exchange is active. Every other path ends in Drop, which clears the
    /// exchange even when nothing was sent.
    /// </summary>
    void OnSlotButtonDrop(tk2dUIItem uiItem)
    {
        if (Singleton<GUIExchangeInfo>.instance.m_Info.m_From_type == ENUM_EXCHANGE_TYPE.NONE)
        {
            return;
        }

        if (uiItem == null) //放入div以外區域
        {
            Singleton<GUIExchangeInfo>.instance.Drop();
            return;
        }



        int index = System.Convert.ToInt32(uiItem.gameObject.name.Substring(m_BarrackSlotRefObj.name.Length));
        if (index < 0 || index >= 16)
        {
            Singleton<GUIExchangeInfo>.instance.Drop();
            return;
        }


        S_ExchangeData tmpData = Singleton<GUIExchangeInfo>.instance.m_Info;
        if (tmpData == null)
        {
            Singleton<GUIExchangeInfo>.instance.Drop();
            return;
        }


        // Dropping a citizen back onto its own slot only ends the drag.
        int tmpInt = m_RoleDataEx.GetPosInBarrack(tmpData.m_GUID);
        if (tmpInt == index)
        {
            Singleton<GUIExchangeInfo>.instance.Drop();
            return;
        }

        m_SelectSlotID = index;

        switch (tmpData.m_From_type)
        {
            // Between barrack slots, an empty target (m_GUID < 0) gets an Add, and an occupied one
            // gets a Switch. No star check runs on this path.
            case ENUM_EXCHANGE_TYPE.BARRACK:                
                if (m_BarrackSlotList[index].m_GUID < 0)
                {
                    if (JsonSlot_Farm.BarrackDeploy(ENUM_BarrackDeployType.ENUM_BarrackDeployType_Add, index, tmpData.m_GUID))
                    {
                        Singleton<GUIWaitServerResponse>.instance.Show();
                    }
                }
                else
                {
                    if (JsonSlot_Farm.BarrackDeploy(ENUM_BarrackDeployType.ENUM_BarrackDeployType_Switch, index, tmpData.m_GUID))
                    {
                        Singleton<GUIWaitServerResponse>.instance.Show();
                    }
                }
                break;

            case ENUM_EXCHANGE_TYPE.CITIZENLIST_MINI:
				// The target slot's GUID is passed as the outgoing citizen, so replacing an
				// occupant counts only the star difference.
				if (CheckStarLimit(tmpData.m_GUID, m_BarrackSlotList[index].m_GUID, true) == false) //檢查出入兵營後星數是否超過
					break;

				if (JsonSlot_Farm.BarrackDeploy(ENUM_BarrackDeployType.ENUM_BarrackDeployType_Add, index, tmpData.m_GUID))
				{
					Singleton<GUIWaitServerResponse>.instance.Show();
					// The staff lock is set only when the deploy request was actually sent.
					JsonSlot_Farm.SetCitizenStaffLock(tmpData.m_GUID, 1);
				}
                break;
            default:
                break;
        }

        Singleton<GUIExchangeInfo>.instance.Drop();
    }
#endregion


    /// <summary>
    /// Deploys into the current m_SelectSlotID after a single-add star check. The wait overlay and
    /// staff lock follow only a successful send.
    /// </summary>
    public void AssignByAssignButton(int GUID)
    {		
        if (CheckStarLimit(GUID, -1, true) == false) //檢查入兵營後星數是否超過
            return;

        if (JsonSlot_Farm.BarrackDeploy(ENUM_BarrackDeployType.ENUM_BarrackDeployType_Add, m_SelectSlotID, GUID))
		{
			Singleton<GUIWaitServerResponse>.instance.Show();
			JsonSlot_Farm.SetCitizenStaffLock(GUID, 1);
		}
    }

    #region UILink

    /// <summary>
    /// 為了UILink而做的函式
    /// </summary>
    /// <param name="uiItem"></param>
    public void OnOpenButtonClick(tk2dUIItem uiItem)
    {
        // UILink opens go through GoToBarrack, so queued menus are closed first.
        GoToBarrack();
    }
    #endregion

    #region 戰鬥系統

    /// <summary>
    /// 戰鬥系統搬家搶救檔  ,初始化用
    /// </summary>
    public class S_BarrackTeam
    {
        public int m_TeamID;
        public GameObject m_Team;
        public TMPro.TextMeshPro m_TeamText;
		public tk2dSprite m_TeamContent;
        /// <summary>
        /// Compared against the barrack building level in RefreshSlot to hide the unlock text.
        /// </summary>
        public int m_UnlockLv;
        public TextMesh m_UnlockLvText;
        /// <summary>
        /// Saved in CreateSlot after the row is placed. Close restores the row from it and also
        /// uses it to space the team contents.
        /// </summary>
        public Vector3 m_OriLocalPos;

    }

    public void GoToBarrack()
    {

        // Closes the queued menus and clears the list, so each one is closed only once.
        if (m_WaitCloseUIList.Count > 0)
        {
            foreach (cSingleton _menu in m_WaitCloseUIList)
            {
                _menu.Close();
            }
            m_WaitCloseUIList.Clear();
        }

        //點軍隊功能
        if (gameObject.activeInHierarchy == false)
        {
            // Opens only when the menu is inactive. OpenEX passes null, so the player's own
            // barrack is shown.
            OpenEX();
        }
    }
    #endregion
}

//插入建築等級升級提示備用
public class S_BuildNewTypeFilter
{
	public ENUM_BuildNewType m_Type;
	public S_BuildNewTypeFilter()
	{
		// A new filter starts as Gold until a caller changes m_Type.
		m_Type = ENUM_BuildNewType.Gold;
	}
}
