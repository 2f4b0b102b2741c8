/*
 * Keeps a store of owned buildings, traps and decorations that are not placed on the map, shows
 * them as a scrollable list split into type tabs, and asks the map manager to place one when its
 * slot is clicked. GUIBuildingStorage owns the full store in m_BuildingStorageList; RefreshSlotAll
 * sorts it by template Order, filters it by the selected tab into m_TempUBuindingStorageList, and
 * groups it by template into counted BuildingShowData rows. Those rows are handed by reference to
 * the list controller, which fills the slots. A slot click turns the visible slot back into a row
 * index and then into a storage GUID through GetBuildingGUIDByUnitTmp, which reads the filtered
 * list, so that list must match what is on screen. Add, upgrade and remove calls edit the store
 * and refresh the per-tab count badges, but they do not rebuild the visible list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using System;

/// <summary>
/// Connects the pooled slot objects of DynamicListController to the rows in m_DisplayData. The base
/// class decides which row goes into which pooled transform. This subclass fills or empties the
/// matching cUI_BuildingStorageSlot, keeps the two scroll arrows in step, and turns a slot click
/// into a placement request.
/// </summary>
[System.Serializable]
public class BuilingListDynamicListController : DynamicListController
{
    /// <summary>
    /// 目前點擊的項目,0為第一個內容,1為第二個內容..以此類推 !!!!!它服從"手動排序"的遊戲邏輯
    /// </summary>
    public int m_NowClickID { get; private set; }
    /// <summary>
    /// 列表實體物件
    /// </summary>
    public List<cUI_BuildingStorageSlot> m_SlotList = new List<cUI_BuildingStorageSlot>();
    /// <summary>
    /// 在此列表裡顯示的資料,依照不同方式製作不同的列表!!!!!它服從"手動排序"的遊戲邏輯
    /// </summary>
    public List<BuildingShowData> m_DisplayData = new List<BuildingShowData>();
    /// <summary>
    /// 阻止快速雙擊
    /// </summary>
    float m_LastSlotButtonClickTime = 0;
    /// <summary>
    /// 左navigation
    /// </summary>
    public tk2dSprite m_Arrow_L;
    /// <summary>
    /// 右navigation
    /// </summary>
    public tk2dSprite m_Arrow_R;

    public BuilingListDynamicListController()
    {
        this.m_NowClickID = 0;
    }

    /// <summary>
    /// 設置 NowClickID,含範圍檢查
    /// </summary>
    public void SetNowClickID( int ClickID )
    {
        // Only negative values are rejected. A value is not checked against m_DisplayData.Count
        // here.
        if (ClickID < 0)
        {
            return;
        }
        this.m_NowClickID = ClickID;
    }
    /// <summary>
    /// 多載,回傳顯示資料項目數量
    /// </summary>
    /// <returns></returns>
    public override int GetDisplayDataCount()
    {
        return this.m_DisplayData.Count;
    }

    /// <summary>
    /// 製作暫存於UI顯示的昂貴組件
    /// </summary>
    public override void CreateListGraphics()
    {
        // After the base call, each transform in m_UnusedContentItems must carry a
        // cUI_BuildingStorageSlot. Its click is routed to OnSlotButtonClick and the slot is kept
        // in m_SlotList for later lookups. Awake calls this once; a second call would add every
        // slot again and subscribe its handler twice.
        base.CreateListGraphics();
        int index = 0;
        foreach (Transform trans in this.m_UnusedContentItems)
        {
            cUI_BuildingStorageSlot result = trans.GetComponent<cUI_BuildingStorageSlot>();
            result.m_SlotButton.OnClickUIItem += this.OnSlotButtonClick;
            this.m_SlotList.Add(result);
            index++;
        }
    }

    protected override void CustomizeListObject(Transform contentRoot, int itemId)
    {
        base.CustomizeListObject(contentRoot, itemId);
        // The slot is found by comparing its button's own transform with contentRoot, so the
        // button must sit on the pooled item root. If nothing matches, the item is left unfilled.
        // itemId indexes m_DisplayData directly.
        int index = m_SlotList.FindIndex(r => r.m_SlotButton.transform.Equals(contentRoot));
        if (index < 0)
            return;
        m_SlotList[index].SetData(m_DisplayData[itemId]);
    }

    protected override void ClearListObject(Transform contentRoot)
    {
        base.ClearListObject(contentRoot);
        // Uses the same button-transform match as CustomizeListObject, so the slot filled there is
        // the one emptied here.
        int index = m_SlotList.FindIndex(r => r.m_SlotButton.transform.Equals(contentRoot));
        if (index < 0)
            return;
        m_SlotList[index].SetEmpty();
    }

    /// <summary>
    /// 製作UI顯示的元件
    /// </summary>
    public override void UpdateListGraphics()
    {
        base.UpdateListGraphics();

        // Both arrows are shown first and then hidden case by case. If the content fits, both are
        // hidden (for example, content 300 long in a 400-long view). At scroll value 0 only the
        // left arrow is hidden, and at 1 only the right arrow is hidden.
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
    /// 被NowClickID更新時,需要呼叫此Function,因為GUIBuilding中點擊Button時,會主動不透過NowClickID方式直接更新目前的Content
    /// </summary>
    public void RefreshSelectContent()
    {
        // Returns at once when nothing is listed, so an empty tab never indexes m_DisplayData with
        // m_NowClickID.
        if (null == m_DisplayData || m_DisplayData.Count == 0)
            return;

        S_Unit_Tmp pUnitTemplete = m_DisplayData[m_NowClickID].Tmp;
        if (null == pUnitTemplete)
            return;

        int index = m_SlotList.FindIndex(r => r.m_GUID.Equals(pUnitTemplete.GUID));
        if (index < 0 || index >= m_SlotList.Count)
            return;
    }

    /// <summary>
    /// 互動,單項按鈕按下
    /// </summary>
    /// <param name="uiItem"></param>
    void OnSlotButtonClick(tk2dUIItem uiItem)
    {
        #region 阻止雙擊
        // 取得現在時間值
        float NowTime = Time.realtimeSinceStartup;
        // 確認上一次觸碰是在時間窗口之內(2次點擊過近)時,則中斷本次Buy按鈕的觸碰動作並且不呼叫一般化的Buy Function
        if (0 != m_LastSlotButtonClickTime && (NowTime - m_LastSlotButtonClickTime) < cSingleton.m_BlockDoubleClickTime)
        {
            // 阻止雙擊
            return;
        }
        // The time is stored only for clicks that pass the check, so the window is measured from
        // the last accepted click. A stamp of zero means no click has happened yet, which lets the
        // first click through.
        m_LastSlotButtonClickTime = NowTime;
        #endregion

        Debug.Log("GUIBuildNew::OnSlotButtonClick()");

        // 找到點擊項目的實際ClickID,最後存在m_NowClickID中
        int index = 0;
        // Stays -1 if the clicked item lies under none of the cached visible items.
        int NowVisibleID = -1;
        foreach (Transform trans in this.m_CachedContentItems)
        {
            // 因為事件呼叫(Call Back)時,顯示圖像已完成拆裝,故此時需要用Cached Visible Content來反查目前使用者點到的項目
            if (uiItem.transform.IsChildOf(trans))
            {
                NowVisibleID = index;
                break;
            }
            index++;
        }
        // The visible position is offset by the first cached row. For example, m_FirstCachedItem 5
        // plus a click in the third cached item (index 2) gives row 7. The value is stored before
        // the range check, so a rejected value stays in m_NowClickID.
        this.m_NowClickID = this.m_FirstCachedItem + NowVisibleID;
        if (m_NowClickID < 0 || m_NowClickID >= m_DisplayData.Count)
            return;

        // 設置目前選定的Content所攜帶的致能
        RefreshSelectContent();

        S_Unit_Tmp pUnitTemplete = m_DisplayData[m_NowClickID].Tmp;
        if (null == pUnitTemplete)
            return;

        // Looks up the GUID in the owner's filtered list, which RefreshSlotAll built from the same
        // tab as m_DisplayData. The result is -1 when no entry uses this template.
        int tmpBuildingGUID = Singleton<GUIBuildingStorage>.instance.GetBuildingGUIDByUnitTmp(pUnitTemplete);

        // Traps go to PlaceStorageTrap and every other type goes to PlaceStorageUnit. This method
        // does not remove the entry from storage itself.
        if (pUnitTemplete.Type == ENUM_UnitType.ENUM_UnitType_Trap)
        {
            Project2App.instance.mapManager.PlaceStorageTrap(tmpBuildingGUID);
        }
        else
        {
            Project2App.instance.mapManager.PlaceStorageUnit(tmpBuildingGUID);
        }
    }
}

/// <summary>
/// The singleton panel that owns the storage data. It loads from the given prefab path, slides up
/// and down on its Up button and tab buttons, and shows per-tab counts of unplaced items.
/// </summary>
[PrefabAttribute("Prefabs/HUD/Menu/BuildingStorage")]
public class GUIBuildingStorage : Singleton<GUIBuildingStorage>
{
    public const int m_RoadUnit_TmpGUID = 2000001;
    /// <summary>
    /// 主開關,選單按鈕
    /// </summary>
    public tk2dUIItem m_FrameButton;
    /// <summary>
    /// 上開關
    /// </summary>
    public tk2dUIItem m_UpButton;

    public GameObject m_InputMaskCollider;
    /// <summary>
    /// Tag Toggle Button Group
    /// </summary>
    public tk2dUIToggleButtonGroup m_TagToggleButtonGroup;

    /// <summary>
    /// Set when a slide tween starts and cleared by FrameMoveEnd. While it is set, the Up and tab
    /// buttons are ignored.
    /// </summary>
    bool m_FrameMoving = false;
    /// <summary>
    /// 翻開時位移的距離
    /// </summary>
    public float m_MoveGap;
    /// <summary>
    /// 翻開時進行的時間
    /// </summary>
    public float m_MoveTime;
    /// <summary>
    /// 原始Frame的Y位置,小數點表示法
    /// </summary>
    private float m_FrameOriginalY;

    /// <summary>
    /// Set only at the end of Start. Tab clicks are ignored before then, so no slide can start
    /// before m_FrameOriginalY has been captured.
    /// </summary>
    bool m_AlreadyAwake = false;

    /// <summary>
    /// 列表
    /// </summary>
    public BuilingListDynamicListController m_BuilingListDynamicListController;

    /// <summary>
    /// 類別選項
    /// </summary>
    private S_BuildNewTypeFilter m_TypeFilter = new S_BuildNewTypeFilter();

    /// <summary>
    /// UpdateCountContent indexes both arrays from 0 through (int)ENUM_BuildNewType.Decoration, so
    /// each array must hold that many entries plus one.
    /// </summary>
    public tk2dSlicedSprite[] m_countContent = new tk2dSlicedSprite[1];
    public TMPro.TextMeshPro[] m_countText = new TMPro.TextMeshPro[1];

    /// <summary>
    /// Every stored entry, one per building or trap GUID. The temp list holds the sorted subset for
    /// the current tab, and the show list holds that subset grouped by template.
    /// </summary>
    List<BuildingStorageData> m_BuildingStorageList = new List<BuildingStorageData>();
    List<BuildingStorageData> m_TempUBuindingStorageList = new List<BuildingStorageData>();
    List<BuildingShowData> m_BuildingShowDataList = new List<BuildingShowData>();

    /// <summary>
    /// True while the frame rests at m_FrameOriginalY. False once it has slid up by m_MoveGap.
    /// </summary>
    private bool m_IsDown = true;

    protected virtual void Awake()
    {
        // Registers the tab and Up handlers and builds the slot pool once. It then adds both
        // buttons to GUIHUD's m_EatInputUIItems and hooks every tab button to the slide-up
        // handler.
        InitPos();
        // 主開關翻動
        m_TagToggleButtonGroup.OnChange += OnTagToggleButtonGroupChange;
        m_UpButton.OnClickUIItem += OnUpButtonClick;

        m_BuilingListDynamicListController.CreateListGraphics();

        GUIHUD.instance.m_EatInputUIItems.Add(m_FrameButton);
        GUIHUD.instance.m_EatInputUIItems.Add(m_UpButton);
        //把每一個Button加入無動畫開啟的功能
        foreach (tk2dUIToggleButton Button in m_TagToggleButtonGroup.ToggleBtns)
        {
            Button.uiItem.OnClickUIItem += OnTabButtonClick;
        }
    }
    // Use this for initialization
    void Start()
    {
        // Initial button state must be selected!
        m_TagToggleButtonGroup.SelectedIndex = (int)ENUM_BuildNewType.Gold;
        // This is the rest height used by both slide handlers and by CloseEX. It is read after the
        // tab is selected and before the m_AlreadyAwake flag is set.
        this.m_FrameOriginalY = transform.localPosition.y;

        //一定要呼叫最後一個
        m_AlreadyAwake = true;
    }

    void OnEnable()
    {
        // Adding on enable and removing on disable keeps exactly one scroll subscription while the
        // panel is active.
        this.m_BuilingListDynamicListController.m_ScrollableArea.OnScroll += this.m_BuilingListDynamicListController.OnScroll;
    }

    void OnDisable()
    {
        this.m_BuilingListDynamicListController.m_ScrollableArea.OnScroll -= this.m_BuilingListDynamicListController.OnScroll;
    }
    public override void OpenEX()
    {
        m_IsDown = true;
        m_TempUBuindingStorageList.Clear();
        // Trap and decoration entries are dropped and then collected again from role data on every
        // open. Other building entries stay as they were added through AddBuildingData.
        m_BuildingStorageList.RemoveAll(x => x.Tmp.Type == ENUM_UnitType.ENUM_UnitType_Trap || x.Tmp.Type == ENUM_UnitType.ENUM_UnitType_Deco);
        //readTrapData
        CollectTrapData();
        CollectDecoData();

        Open();
    }
    /// <summary>
    /// 開啟視窗,並依照顯示DynaList
    /// </summary>
    public override void Open()
    {
        base.Open();
        // The visible list and the badges are rebuilt each time the panel opens.
        RefreshSlotAll();
        UpdateCountContent();
    }
    /// <summary>
    /// 關閉視窗
    /// </summary>
    public override void Close()
    {
        base.Close();
    }

    public override void CloseEX()
    {
        Close();

        // Snaps the frame back to its rest height without a tween. m_IsDown is not touched here;
        // OpenEX sets it to true again.
        Vector3 OriPos = transform.localPosition;
        OriPos.y = this.m_FrameOriginalY;
        transform.localPosition = OriPos;
    }

    /// <summary>
    /// 重設所有的UnitSlot,會更動List
    /// </summary>
    public void RefreshSlotAll()
    {
        // Sorts the full store in ascending template Order, then filters it into the temp list for
        // the current tab. The show list object is reused, so the controller's m_DisplayData sees
        // it cleared and refilled.
        Mit2DUtility.InsertionSort<BuildingStorageData>(m_BuildingStorageList, new TopPriorityComparer().Compare);
        GetUnitTempleteByTypeFilter(m_BuildingStorageList, ref m_TempUBuindingStorageList, m_TypeFilter);

        ProduceBuildingShowData(m_TempUBuindingStorageList, m_BuildingShowDataList);

        m_BuilingListDynamicListController.m_DisplayData = m_BuildingShowDataList;
        // 更新編輯List
        m_BuilingListDynamicListController.UpdateListGraphics();
        // 資料全部重新蓋過
        m_BuilingListDynamicListController.RefreshAllListObject();
    }

    /// <summary>
    /// Tag Menu
    /// </summary>
    /// <param name="toggleButtonGroup"></param>
    void OnTagToggleButtonGroupChange(tk2dUIToggleButtonGroup toggleButtonGroup)
    {
        int Index = toggleButtonGroup.SelectedIndex;
        // Indices outside 0 to Max-1 are ignored. A valid change refilters the list and moves the
        // selection back to the first row.
        if (Index < 0 || Index >= (int)ENUM_BuildNewType.Max)
            return;

        if ((int)m_TypeFilter.m_Type != toggleButtonGroup.SelectedIndex)
        {
            m_TypeFilter.m_Type = (ENUM_BuildNewType)toggleButtonGroup.SelectedIndex;
        }

        // 刷新所有內容
        RefreshSlotAll();
        // 跳到第一個位置,也可能找到以前輛坦克上次的位置
        m_BuilingListDynamicListController.SetNowClickID(0);
        m_BuilingListDynamicListController.RefreshSelectContent();
    }

    void OnUpButtonClick(tk2dUIItem uiItem)
    {
        // 如果移動中,則不允許移動,反正按鈕也query不到.
        if (this.m_FrameMoving)
        {
            return;
        }

        // Toggles between the rest height and the raised height. For example, rest Y -300 with gap
        // 200 moves to -100, and the next press returns to -300. The true argument makes DOTween
        // snap the position to whole values. m_IsDown is flipped when the tween starts, not when
        // it ends.
        float EndLocalPos;
        if (this.m_IsDown)
        {
            EndLocalPos = this.m_FrameOriginalY + this.m_MoveGap;
        }
        else
        {
            EndLocalPos = this.m_FrameOriginalY;
        }

        transform.DOLocalMoveY(EndLocalPos, this.m_MoveTime, true).SetEase(Ease.OutCubic).OnComplete(this.FrameMoveEnd);
        this.m_FrameMoving = true;
        this.m_IsDown = !this.m_IsDown;
    }
    void FrameMoveEnd()
    {
        this.m_FrameMoving = false;
    }

    void OnTabButtonClick(tk2dUIItem uiItem)
    {
        // 如果移動中或根本連OnAwake都沒被呼叫,則中斷
        if (this.m_FrameMoving || !this.m_AlreadyAwake)
        {
            return;
        }
        // A tab click only raises the frame. If the frame is already up, it returns, so tabs never
        // lower the panel.
        float EndLocalPos;
        if (this.m_IsDown)
        {
            EndLocalPos = this.m_FrameOriginalY + this.m_MoveGap;
        }
        else
        {
            return;
        }

        transform.DOLocalMoveY(EndLocalPos, this.m_MoveTime, true).SetEase(Ease.OutCubic).OnComplete(this.FrameMoveEnd);
        this.m_FrameMoving = true;
        this.m_IsDown = !this.m_IsDown;
    }

    /// <summary>
    /// 讀取陷阱數據
    /// </summary>
    void CollectTrapData()
    {
        // Only traps with a non-negative tmpID and a roadGUID of -1 are added as stored.
        Dictionary<int, S_TrapData> trapDatas = Project2App.instance.roleSystem.GetRoleData().trapData;
        foreach (KeyValuePair<int, S_TrapData> kValue in trapDatas)
        {
            if (kValue.Value.tmpID < 0)
            {
                continue;
            }

            if (kValue.Value.roadGUID == -1)
            {
                AddTrapData(kValue.Value);
            }
        }
    }

    void CollectDecoData()
    {
        // Only decoration-type buildings whose x and y are both -1 count as unplaced and are
        // added.
        Dictionary<int, S_BuildingData> buildingDatas = Project2App.instance.roleSystem.GetRoleData().buildingData;
        foreach (KeyValuePair<int, S_BuildingData> kValue in buildingDatas)
        {
            S_Unit_Tmp tmp = GameDataDB.UnitDB.GetData(kValue.Value.tmpID);
            if (tmp.Type == ENUM_UnitType.ENUM_UnitType_Deco)
            {
                if (kValue.Value.x == -1
                    && kValue.Value.y == -1)
                {
                    AddBuildingData(kValue.Value);
                }

            }
        }
    }

    public void AddBuildingData(S_BuildingData buildingData)
    {
        if (null != buildingData)
        {
            int SlotUnitTmpGUID = buildingData.tmpID;

            // An upgrading building is stored under the previous template. For example, tmpID 1005
            // in the upgrade state is stored as template 1004, and UpgradeBuildingData later steps
            // it up by one.
            if (buildingData.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
                SlotUnitTmpGUID--;

            S_Unit_Tmp pSlotUnitTmp = GameDataDB.UnitDB.GetData(SlotUnitTmpGUID);
            if (null == pSlotUnitTmp)
            {

                Mit2DUtility.DebugErrorLogForUnityEditor("無法取得單位樣板:" + buildingData.tmpID.ToString());
                return;
            }

            BuildingStorageData newStorageData = new BuildingStorageData();
            newStorageData.BuindingGUID = buildingData.guid;
            newStorageData.Tmp = pSlotUnitTmp;


            m_BuildingStorageList.Add(newStorageData);

            UpdateCountContent();
        }
    }

    public void UpgradeBuildingData(int buildingDataGUID)
    {
        //找到該單位並更該資料
        BuildingStorageData StorageData = m_BuildingStorageList.Find(x => x.BuindingGUID.Equals(buildingDataGUID));
        if (StorageData != null)
        {
            //找到該筆資料
            int SlotUnitTmpGUID = StorageData.Tmp.GetGUID();
            SlotUnitTmpGUID++;
            S_Unit_Tmp pSlotUnitTmp = GameDataDB.UnitDB.GetData(SlotUnitTmpGUID);
            if (null == pSlotUnitTmp)
            {

                Mit2DUtility.DebugErrorLogForUnityEditor("無法取得單位樣板:" + SlotUnitTmpGUID.ToString());
                return;
            }


            StorageData.Tmp = pSlotUnitTmp;

            UpdateCountContent();
        }

    }

    public void AddTrapData(S_TrapData trapData)
    {
        if (null != trapData)
        {
            S_Unit_Tmp pSlotUnitTmp = null;
            //使用這個方法遍歷整個DB才能拿到這個只能拿到的物件?真的假的
            GameDataDB.UnitDB.ResetByOrder();
            int datasize = GameDataDB.UnitDB.GetDataSize();
            for (int i = 0; i < datasize; i++)
            {
                S_Unit_Tmp unitTemp = GameDataDB.UnitDB.GetDataByOrder();

                if (unitTemp.Type != ENUM_UnitType.ENUM_UnitType_Trap)
                {
                    continue;
                }
                if (unitTemp.GetGUID() == trapData.tmpID)
                {
                    pSlotUnitTmp = unitTemp;
                    break;
                }

            }

            if (null == pSlotUnitTmp)
            {

                Mit2DUtility.DebugErrorLogForUnityEditor("無法取得陷阱的單位樣板:" + trapData.tmpID.ToString());
                return;
            }

            BuildingStorageData newStorageData = new BuildingStorageData();
            newStorageData.BuindingGUID = trapData.guid;
            newStorageData.Tmp = pSlotUnitTmp;


            m_BuildingStorageList.Add(newStorageData);

            UpdateCountContent();
        }
    }

    public void RemoveBuildingData(int buildingGUID)
    {
        int index = -1;
        for (int i = 0; i < m_BuildingStorageList.Count; i++)
        {
            BuildingStorageData data = m_BuildingStorageList[i];
            if (data.BuindingGUID == buildingGUID)
            {
                // Matches only building-unit or decoration types, so a trap entry carrying the
                // same number is left in place. Only the first match is removed.
                if (C_RoleDataEx.IsBuildingUnit(data.Tmp.Type) || data.Tmp.Type == ENUM_UnitType.ENUM_UnitType_Deco)
                {
                    index = i;
                    break;
                }
            }
        }
        if (index >= 0)
        {
            m_BuildingStorageList.RemoveAt(index);

            UpdateCountContent();
        }
    }

    public void RemoveTrapData(int buildingGUID)
    {
        int index = -1;
        for (int i = 0; i < m_BuildingStorageList.Count; i++)
        {
            BuildingStorageData data = m_BuildingStorageList[i];
            // The mirror of RemoveBuildingData: it removes only the first trap-type entry with
            // this GUID.
            if (data.BuindingGUID == buildingGUID && data.Tmp.Type == ENUM_UnitType.ENUM_UnitType_Trap)
            {

                index = i;
                break;

            }
        }
        if (index >= 0)
        {
            m_BuildingStorageList.RemoveAt(index);

            UpdateCountContent();
        }
    }

    public void ClearBuildingData()
    {
        // Clears every type, including traps and decorations, and sets all badges hidden.
        m_BuildingStorageList.Clear();

        UpdateCountContent();
    }

    /// <summary>
    /// 確認是否有該GUID
    /// </summary>
    public bool CheckHaveBuildingDataByGUID(int GUID)
    {
        // Matches an entry of any type with this GUID.
        int index = m_BuildingStorageList.FindIndex(x => x.BuindingGUID.Equals(GUID));
        if (index == -1)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 根據過濾器取得單位模板列表
    /// </summary>
    /// <param name="InData">原始生成列表</param>
    /// <param name="Filter">過濾器設置</param>
    public void GetUnitTempleteByTypeFilter(List<BuildingStorageData> InData, ref List<BuildingStorageData> OutData, S_BuildNewTypeFilter Filter)
    {
        // The output is cleared and then filled in the input's order, so the Order sort from
        // RefreshSlotAll carries through.
        OutData.Clear();

        //可以在這裡過濾要顯示的單位
        foreach (BuildingStorageData StorageData in InData)
        {
            // 過濾建築類型不合的建築(選單切換)
            if (!CheckBuildNewType(Filter.m_Type, StorageData.Tmp.Type))
            {
                continue;
            }


            OutData.Add(StorageData);
        }
    }

    /// <summary>
    /// 類別設置
    /// </summary>
    public bool CheckBuildNewType(ENUM_BuildNewType BuildNewType, ENUM_UnitType UnitType)
    {
        // Gold, Soul, Trap and Decoration each match one unit type. Defense and Function are
        // decided by C_RoleDataEx. Any other tab matches nothing.
        switch (BuildNewType)
        {
            case ENUM_BuildNewType.Gold:

                if (UnitType == ENUM_UnitType.ENUM_UnitType_Gold)
                {
                    return true;
                }
                break;
            case ENUM_BuildNewType.Soul:

                if (UnitType == ENUM_UnitType.ENUM_UnitType_SP)
                {
                    return true;
                }
                break;
            case ENUM_BuildNewType.Defense:

                if (C_RoleDataEx.IsDefBuildingUnit(UnitType))
                {
                    return true;
                }
                break;
            case ENUM_BuildNewType.Function:

                if (C_RoleDataEx.IsFunctionBuildingUnit(UnitType))
                {
                    return true;
                }
                break;
            case ENUM_BuildNewType.Trap:

                if (UnitType == ENUM_UnitType.ENUM_UnitType_Trap)
                {
                    return true;
                }
                break;

            case ENUM_BuildNewType.Decoration:

                if (UnitType == ENUM_UnitType.ENUM_UnitType_Deco)
                {
                    return true;
                }
                break;

            default:

                break;

        }
        return false;
    }

    /// <summary>
    /// 把建築庫裡的建築樣板統計成指定格式
    /// </summary>
    private void ProduceBuildingShowData(List<BuildingStorageData> inData, List<BuildingShowData> outData)
    {
        outData.Clear();

        for (int i = 0; i < inData.Count; i++)
        {
            BuildingStorageData storageData = inData[i];

            // Groups entries by template, keeping the order in which each template first appears.
            // For example, entries A, B, A give rows A×2 and B×1.
            BuildingShowData foundStorageData = outData.Find(x => x.Tmp.Equals(storageData.Tmp));
            if (foundStorageData == null)
            {
                foundStorageData = new BuildingShowData();
                foundStorageData.Tmp = storageData.Tmp;
                foundStorageData.Amount = 1;
                outData.Add(foundStorageData);
            }
            else
            {
                foundStorageData.Amount++;
            }
        }
    }

    public int GetBuildingGUIDByUnitTmp(S_Unit_Tmp unitTmp)
    {
        int tmpBuildingGUID = -1;
        // The loop does not stop at a match, so the last matching entry wins. For example,
        // template T stored under GUIDs 11 then 14 returns 14. The result is -1 when nothing
        // matches.
        for (int i = 0; i < m_TempUBuindingStorageList.Count; i++)
        {
            BuildingStorageData data = m_TempUBuindingStorageList[i];
            if (unitTmp == data.Tmp)
            {
                tmpBuildingGUID = data.BuindingGUID;
            }
        }
        return tmpBuildingGUID;
    }

    private void UpdateCountContent()
    {
        int amount = 0;
        // Covers each tab value from 0 through Decoration. A badge is shown with its count only
        // when that count is above zero.
        for (int i = 0; i <= (int)ENUM_BuildNewType.Decoration; i++)
        {
            amount = GetNotSetCount((ENUM_BuildNewType)i);
            if (amount > 0)
            {
                m_countContent[i].gameObject.SetActive(true);
                m_countText[i].text = string.Format("{0}", amount);
            }
            else
            {
                m_countContent[i].gameObject.SetActive(false);
            }
        }

    }

    public int GetNotSetCount(ENUM_BuildNewType buildingType)
    {
        int amount = 0;

        // Counts across the full store rather than the filtered list. It uses
        // GUIBuildNew.CheckBuildNewType, not this class's own CheckBuildNewType.
        foreach (BuildingStorageData data in m_BuildingStorageList)
        {
            if (GUIBuildNew.CheckBuildNewType(buildingType, data.Tmp.Type))
            {
                amount++;
            }
        }

        return amount;

    }

    /// <summary>
    /// 比較
    /// </summary>
    public class TopPriorityComparer : IComparer<BuildingStorageData>
    {
        /// <summary>
        /// Orders entries by ascending template Order. Equal orders compare as 0.
        /// </summary>
        public int Compare(BuildingStorageData x, BuildingStorageData y)
        {
            int Result = 0;

            //排序
            double nowOrder = 0;
            double Order = 0;
            nowOrder = x.Tmp.Order;
            Order = y.Tmp.Order;

            if (nowOrder > Order)
            {
                Result = 1;
            }
            else if (nowOrder < Order)
            {
                Result = -1;
            }
            else
            {
                Result = 0;
            }

            return Result;
        }
    }
}
