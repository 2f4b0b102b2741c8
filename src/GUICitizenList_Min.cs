/*
 * Shows the player's citizens that can be picked as material for the citizen held in
 * GUICitizenIntensify's m_CitizneGUID. Open calls RefreshCitizenListAll. That method sorts the
 * collected citizens by total experience, drops locked citizens and the target, and hands the rest
 * to the nested list controller. It also updates the count label and the info button. The
 * controller wraps each pooled list item in a slot, fills slots as rows are bound, and sends
 * checkbox changes into the outer m_SelectCitizenGUID. That shared GUID list feeds the experience,
 * star chip and cost sums, and Close or cancel-all clears it.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

//此界面為 Lv.投入


[Prefab("Prefabs/HUD/Menu/CitizenList_MinMenu")]
public class GUICitizenList_Min : Singleton<GUICitizenList_Min>
{
  //----External Referent----
  public tk2dUIItem m_CloseButton;
  public tk2dUIItem m_SelectAllButton;
  public tk2dUIItem m_CancelAllButton;
  public tk2dUIItem m_InfoButton;
  /// <summary>
  /// Shown over the info button when there is nothing to list; UpdateButtonState switches it
  /// together with m_InfoButton.enabled.
  /// </summary>
  public tk2dSprite m_InfoDisableSprite;
  public TextMesh m_MaxCitizenText;
  public CitizenListNewDynamicListController m_CitizenListDynamicListController;

  /// <summary>
  /// Marked Serializable so the nested controller and its sprite references can be assigned as a
  /// field of the panel in the Unity inspector.
  /// </summary>
  [Serializable]
  public class CitizenListNewDynamicListController : DynamicListController
  {
    //----External Referent----
    public tk2dSprite m_Arrow_L;
    public tk2dSprite m_Arrow_R;
    /// <summary>
    /// One slot wrapper per pooled content item, appended by CreateListGraphics; handlers find the
    /// slot for a transform by searching this list.
    /// </summary>
    public List<cUI_CitizenList_MinSlot> m_SlotList = new List<cUI_CitizenList_MinSlot>();
    /// <summary>
    /// RefreshCitizenListAll replaces this with a reference to the panel's m_TempCitizenData, so
    /// both names then point at the same list.
    /// </summary>
    public List<S_CitizenData> m_DisplayData = new List<S_CitizenData>();

    //----Attribute----
    public int m_NowClickID { get; private set; }
    //不是顯示的DB ID ，是人的ID
    public int m_NowClickCitizenGUID { get; private set; }

    /// <summary>
    /// Row 0 is the initial highlighted row; a GUID of -1 means no citizen has been picked until
    /// InitCitizenGUID or a click sets it.
    /// </summary>
    public CitizenListNewDynamicListController()
    {
      m_NowClickID = 0;
      m_NowClickCitizenGUID = -1;
    }

    /// <summary>
    /// Brings the GUID in line with the row index after the data changes. If the list shrank past
    /// the old index, it falls back to row 0; for example, index 5 with 3 rows becomes 0. An empty
    /// list returns early and leaves the previous GUID in place.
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
      S_CitizenData DisPlayCitizen = m_DisplayData[m_NowClickID];
      if (DisPlayCitizen == null)
      {
        return;
      }
      m_NowClickCitizenGUID = DisPlayCitizen.guid;
    }//初始化第一個 GUID
    
    public override int GetDisplayDataCount()
    {
      return m_DisplayData.Count;
    }

    //--- 產生物件實體 ----
    public override void CreateListGraphics()
    {
      // The base call runs first so m_UnusedContentItems exists to wrap; each call appends to
      // m_SlotList without clearing it, and Awake is the only caller here.
      base.CreateListGraphics();

      int count = 0;
      foreach (Transform control in m_UnusedContentItems)
      {
        //建立元件
        cUI_CitizenList_MinSlot newSlot = new cUI_CitizenList_MinSlot();
        newSlot.Init(control.gameObject);
        // Every slot shares the same two handlers; each handler finds its row from the sender's
        // transform.
        newSlot.m_Base.OnClickUIItem += OnSlotButtonClick;
        newSlot.m_ToggleControlSelect.OnToggle += OnSelectToggleButtonToggle;
        m_SlotList.Add(newSlot);
        count = count + 1;
      }
    }

    /// <summary>
    /// Runs when a pooled item is bound to data row itemId. It resets the slot to the unhighlighted
    /// colour, highlights it only if itemId is m_NowClickID, and then sets the checkbox from the
    /// outer selected-GUID list. This keeps checkbox state correct as items are reused while
    /// scrolling.
    /// </summary>
    protected override void CustomizeListObject(Transform contentRoot, int itemId)
    {
      base.CustomizeListObject(contentRoot, itemId);

      int CurrentSlot = m_SlotList.FindIndex(r => r.m_Base.transform.Equals(contentRoot));

      // The transform does not belong to any wrapped slot, so there is nothing to fill.
      if (CurrentSlot < 0) return;

      m_SlotList[CurrentSlot].SetData(m_DisplayData[itemId]);

      ///不同的紅綠色文字
      m_SlotList[CurrentSlot].m_NameText.color = Mit2DUtility.ConvertRGBToColor(185, 207, 223);
      m_SlotList[CurrentSlot].m_SelectContent.SetActive(false);

      if (m_NowClickID != -1 && itemId == m_NowClickID) //表示被選的選項 !!!
      {
        m_SlotList[CurrentSlot].m_SelectContent.SetActive(true);
        m_SlotList[CurrentSlot].m_NameText.color = Mit2DUtility.ConvertRGBToColor(10, 32, 55);
      }


      ///判斷CheckBox狀態
      //判斷選擇
      int SelectCitizenTostuff = Singleton<GUICitizenList_Min>.instance.m_SelectCitizenGUID.IndexOf(m_SlotList[CurrentSlot].m_GUID);
      bool IsSelect = true;
      if (SelectCitizenTostuff == -1)
      {
        //沒選到
        IsSelect = false;
      }

      if (IsSelect == true)
      {
        m_SlotList[CurrentSlot].m_ToggleControlSelect.IsOn = true;
      }
      else
      {
        m_SlotList[CurrentSlot].m_ToggleControlSelect.IsOn = false;
      }

    }

    /// <summary>
    /// Both arrows start visible. Both are hidden when the content fits the visible area. Only the
    /// left one is hidden at the start (Value &lt;= 0), and only the right one at the end (Value
    /// &gt;= 1).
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
      else if (m_ScrollableArea.Value <= 0)
      {
        m_Arrow_L.gameObject.SetActive(false);
      }
      else if (m_ScrollableArea.Value >= 1)
      {
        m_Arrow_R.gameObject.SetActive(false);
      }
    }

    /// <summary>
    /// An item leaving the visible range has its slot emptied so it shows no old citizen.
    /// </summary>
    protected override void ClearListObject(Transform contentRoot)
    {
      base.ClearListObject(contentRoot);

      int CurrentSlot = m_SlotList.FindIndex(r => r.m_Base.transform.Equals(contentRoot));

      if (CurrentSlot < 0) return;

      m_SlotList[CurrentSlot].SetEmpty();
    }

    /// <summary>
    /// Follows a row click. It clears the highlight on every slot, highlights the slot whose GUID
    /// matches the clicked citizen, and flips that slot's checkbox, so clicking a row also toggles
    /// its selection.
    /// </summary>
    private void RefreshSelectContent()
    {
      if (m_DisplayData == null || m_DisplayData.Count == 0)
      {
        return;
      }
      if (m_NowClickID >= m_DisplayData.Count)
      {
        m_NowClickID = 0;
      }
      S_CitizenData DisPlayCitizen = m_DisplayData[m_NowClickID];
      if (DisPlayCitizen == null)
      {
        return;
      }
      int CurrentSlot = m_SlotList.FindIndex(r => r.m_GUID.Equals(DisPlayCitizen.guid));
      // Returns when no bound slot currently holds that citizen's GUID.
      if (CurrentSlot < 0 || CurrentSlot >= m_SlotList.Count) return;
      
      ///一定要全部選完再去打開SelectContent
      foreach (cUI_CitizenList_MinSlot s in m_SlotList)
      {
        s.m_SelectContent.SetActive(false);
        s.m_NameText.color = Mit2DUtility.ConvertRGBToColor(185, 207, 223);
      }
      m_SlotList[CurrentSlot].m_SelectContent.SetActive(true);
      m_SlotList[CurrentSlot].m_NameText.color = Mit2DUtility.ConvertRGBToColor(10, 32, 55);

      if (m_SlotList[CurrentSlot].m_ToggleControlSelect.IsOn)
      {
        m_SlotList[CurrentSlot].m_ToggleControlSelect.IsOn = false;

      }
      else
      {
        m_SlotList[CurrentSlot].m_ToggleControlSelect.IsOn = true;
      }
    }

    /// <summary>
    /// Skipped for an empty list; otherwise it asks GUICitizenIntensify to refresh its citizen data
    /// after a selection change.
    /// </summary>
    public void RefreshSelectToggle()
    {
      if (m_DisplayData == null || m_DisplayData.Count == 0)
      {
        return;
      }
      Singleton<GUICitizenIntensify>.instance.RefreshCitizenData();
    }

    /// <summary>
    /// 全選或全取消
    /// </summary>
    public void SetAllSlotToggle(bool toogleState)
    {
      // Only touches the checkboxes of wrapped slots; callers update m_SelectCitizenGUID
      // themselves (select-all adds GUIDs, OnCancelAll clears them).
      foreach (cUI_CitizenList_MinSlot slot in m_SlotList)
      {
        slot.m_ToggleControlSelect.IsOn = toogleState;
      }
    }



    ///------ 按鈕事件----
    private void OnSlotButtonClick(tk2dUIItem uiItem)
    {
      // The data row is the clicked item's position among the cached items plus m_FirstCachedItem.
      // For example, cached position 2 with first cached row 10 gives row 12.
      int i = 0;
      int findIdex = -1;
      foreach (Transform contentItem in m_CachedContentItems)
      {
        if (uiItem.transform.IsChildOf(contentItem))
        {
          findIdex = i;
          break;
        }
        i++;
      }
      m_NowClickID = m_FirstCachedItem + findIdex;
      if (m_NowClickID < 0 || m_NowClickID >= m_DisplayData.Count) return;

      S_CitizenData DisPlayCitizen = m_DisplayData[m_NowClickID];
      if (DisPlayCitizen == null)
      {
        return;
      }
      m_NowClickCitizenGUID = DisPlayCitizen.guid;

      // Highlight and checkbox flip come first, then the info button pulses to draw attention.
      RefreshSelectContent();

      Singleton<GUICitizenList_Min>.instance.ScaleButton();

    }

    /// <summary>
    /// Maps the toggle to its data row the same way as a click. A checked box adds the citizen's
    /// GUID to the selection and an unchecked box removes it.
    /// </summary>
    private void OnSelectToggleButtonToggle(tk2dUIToggleButton toggledUIToggleButton)
    {
      int i = 0;
      int findIdex = -1;
      foreach (Transform contentItem in m_CachedContentItems)
      {
        if (toggledUIToggleButton.transform.IsChildOf(contentItem))
        {
          findIdex = i;
          break;
        }
        i++;
      }
      // Returns when the toggle is not under any cached item, so no row can be derived.
      if (findIdex == -1) return;
      int TempNowClickID = m_FirstCachedItem + findIdex;
      if (TempNowClickID < 0 || TempNowClickID >= m_DisplayData.Count) return;

      S_CitizenData DisPlayCitizen = m_DisplayData[TempNowClickID];
      if (DisPlayCitizen == null)
      {
        return;
      }

      if (toggledUIToggleButton.IsOn)
      {
        Singleton<GUICitizenList_Min>.instance.AddSelectCitizenData(DisPlayCitizen.guid);
      }
      else
      {
        Singleton<GUICitizenList_Min>.instance.DelSelectCitizenData(DisPlayCitizen.guid);
      }

      RefreshSelectToggle();

    }
  }
  
  //----Attribute----
  private static Predicate<S_CitizenData> mm;
  /// <summary>
  /// Filled once by CollectCitizen and kept current by UpdateRoleCitizenData; sorted in place on
  /// every refresh.
  /// </summary>
  private List<S_CitizenData> m_CollectCitizenData = new List<S_CitizenData>();  /// 收集的公民們 ，「隨著其他UI變動更新」
  private List<S_CitizenData> m_TempCitizenData = new List<S_CitizenData>();  /// 暫時公民們，過濾後顯示的公民

  //- Item（用來跟 Server通訊）
  public List<int> m_SelectCitizenGUID = new List<int>();

  //----Singleton/Awake/Start/Destory/Update----
  //declare in Singleton

  public class TopPriorityComparer : IComparer<S_CitizenData>
  {
    /// <summary>
    /// Orders citizens by exp plus their template's BaseExp. A larger total first yields -1 and is
    /// then negated, so it sorts later. For example, x at 500 and y at 300 gives -1, which becomes
    /// 1 and places x after y. A null argument, a missing tempCitizenData entry, or null attributes
    /// return 0 and leave the pair's order alone.
    /// </summary>
    public int Compare(S_CitizenData x, S_CitizenData y)
    {
      int comparisonResult;
      double xExp = 0;
      double yExp = 0;

      // The loop runs at most once and only serves as a block that break can leave.
      while (x != null && x is S_CitizenData && y != null && y is S_CitizenData)
      {
        //Compare Normal Level
        if (!Project2App.instance.roleSystem.GetRoleData().tempCitizenData.ContainsKey(x.guid) || !Project2App.instance.roleSystem.GetRoleData().tempCitizenData.ContainsKey(y.guid))
        {
          return 0;
        }

        S_TempCitizenData TempCitizenDataX = Project2App.instance.roleSystem.GetRoleData().tempCitizenData[x.guid];
        S_TempCitizenData TempCitizenDataY = Project2App.instance.roleSystem.GetRoleData().tempCitizenData[y.guid];

        if (TempCitizenDataX == null || TempCitizenDataY == null)
        {
          return 0;
        }

        S_CharAttr_Final xAttr = TempCitizenDataX.citizenAttr.final;
        S_CharAttr_Final yAttr = TempCitizenDataY.citizenAttr.final;
        
        if (xAttr == null || yAttr == null) return 0;

        S_CitizenData xData = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(x.guid, out xData);

        S_CitizenData yData = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(y.guid, out yData);

        S_Citizen_Tmp xTmp = GameDataDB.CitizenDB.GetData(xData.tmpID);
        S_Citizen_Tmp yTmp = GameDataDB.CitizenDB.GetData(yData.tmpID);

        xExp = xData.exp + xTmp.BaseExp;
        yExp = yData.exp + yTmp.BaseExp;

        break;
      }

      if (xExp > yExp) comparisonResult = -1;
      else if (xExp < yExp) comparisonResult = 1;
      else comparisonResult = 0;

      comparisonResult = -comparisonResult;

      return comparisonResult;
    }
  }

  /// <summary>
  /// Slots are built before any refresh can bind rows, and the citizen collection is seeded from
  /// role data.
  /// </summary>
  protected virtual void Awake()
  {
    m_CitizenListDynamicListController.CreateListGraphics();
    
    /// Update今天要顯示的人名
    CollectCitizen();
  }

  private void Start()
  {
    // The panel is reparented under GUICitizenIntensify's anchor, and the prefab's local position
    // is reapplied with z forced to 0.
    this.gameObject.transform.parent = Singleton<GUICitizenIntensify>.instance.m_CitizenList_MinMenu_RefPos.transform;

    if (Singleton<GUICitizenList_Min>.m_Prefab != null)
    {
      this.transform.localPosition = Singleton<GUICitizenList_Min>.m_Prefab.transform.localPosition;
      this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, 0);
    }
    
    // Button handlers are added once here rather than in OnEnable, so reopening the panel does not
    // stack them.
    m_CloseButton.OnClickUIItem += OnCloseButtonClick;
    m_SelectAllButton.OnClickUIItem += OnSelectAllButtonClick;
    m_CancelAllButton.OnClickUIItem += OnCancelAllButtonClick;
    m_InfoButton.OnClickUIItem += OnInfoButtonClick;
  }

  private void Update()
  {
  }

  private void OnEnable()
  {
    // The scroll handler is added here and removed in OnDisable, so it is attached only while the
    // panel is enabled.
    m_CitizenListDynamicListController.m_ScrollableArea.OnScroll += m_CitizenListDynamicListController.OnScroll;
  }

  private void OnDisable()
  {
    m_CitizenListDynamicListController.m_ScrollableArea.OnScroll -= m_CitizenListDynamicListController.OnScroll;
  }
  //----API----
  public override void Open()
  {
    // Input is locked and the list is rebuilt before the base Open shows the panel.
    Project2App.instance.mapManager.AddLockInputMenuList(this.gameObject); //UIlock
    RefreshCitizenListAll();
    base.Open();
  }

  public override void Close()
  {
    // Closing drops the whole selection and unticks the slots, releases the input lock, and
    // unloads character textures.
    base.Close();
    OnCancelAll();
    Project2App.instance.mapManager.RemoveLockInputMenuList(this.gameObject); //UIlock
    /// 釋放
    Project2App.instance.m_TextureManager.UnLoadTexture(BrabeRix.ENUM_TextureType.ENUM_TextureType_Character);
  }

  //----API per instance----

  public override void CloseEX()
  {
    base.CloseEX();
  }

  /// <summary>
  /// -----Singleton-----
  /// 此 Function ，一次性的，初始化資料，進去該視窗即刷新資料
  /// </summary>
  public void CollectCitizen()
  {
    // Returns immediately once the list holds anything, so later roster changes must arrive
    // through UpdateRoleCitizenData.
    if (m_CollectCitizenData.Count > 0)
    {
      return;
    }

    foreach (var a in Project2App.instance.roleSystem.GetRoleData().citizenData)
    {
      m_CollectCitizenData.Add(a.Value);
    }
  }

  /// <summary>
  /// - 更新城鎮公民的 Data
  /// </summary>
  /// <param name="roleDBID">角色的 DB ID，用以辨識是否為自己</param>
  /// <param name="citizenData">新的公民資訊</param>
  public void UpdateRoleCitizenData(int roleDBID, S_CitizenData citizenData)
  {
    S_RoleData roleData = Project2App.instance.roleSystem.GetRoleData();
    // Only applies updates for the player's own role. A tmpID of -1 on a known citizen removes it,
    // other known citizens are replaced, and unknown GUIDs are appended.
    if (roleData.roleDBID == roleDBID)
    {
      int citizenDataIndex = m_CollectCitizenData.FindIndex(r => r.guid.Equals(citizenData.guid));
      if (citizenDataIndex >= 0)
      {
        if (citizenData.tmpID == -1)
        {
          m_CollectCitizenData.RemoveAt(citizenDataIndex);
        }
        else
        {
          m_CollectCitizenData[citizenDataIndex] = citizenData;
        }
      }
      else
      {
        m_CollectCitizenData.Add(citizenData);
      }
    }
  }//更新 m_CollectCitizenData.List ; 

  /// <summary>
  /// Works in place and returns nothing. Locked citizens are gathered first and removed afterwards,
  /// so InData is not modified while it is being enumerated.
  /// </summary>
  public static void GetCitizenDataByLockFilter(List<S_CitizenData> InData)
  {
    List <S_CitizenData> RemoveList = new List<S_CitizenData>();
    foreach (S_CitizenData citizen in InData)
    {
      if (citizen.optionFlag.StuffLock == false) continue;
      RemoveList.Add(citizen);
    }
    foreach (S_CitizenData citizen in RemoveList)
    {
      InData.Remove(citizen);
    }
  }

  /// <summary>
  /// 刷新志工的列表
  /// 
  /// 執行步驟
  /// 1.將 m_CollectCitizenData 排序
  /// 2.處理 m_TempCitizenData
  /// 3.產生列表 m_TempCitizenData
  /// 4.更新 m_CitizenListDynamicListController.m_DisplayData
  /// 5.更新 m_CitizenListDynamicListController 
  /// 6.初始化第一個顯示的 citizenGUID
  /// </summary>
  public void RefreshCitizenListAll()
  {
    //1.將 m_CollectCitizenData 排序
    Mit2DUtility.InsertionSort(m_CollectCitizenData, new TopPriorityComparer().Compare);

    //2.處理 m_TempCitizenData
    //紀錄 m_CollectCitizenData 和 剔除不能顯示的 stuff 
    m_TempCitizenData.Clear();
    foreach (S_CitizenData cit in m_CollectCitizenData)
    {
      m_TempCitizenData.Add(cit);
    }

    /// 鎖住的人為「不應該露出」的
    GetCitizenDataByLockFilter(m_TempCitizenData);

    /// 過濾掉自已
    int fistindex = m_TempCitizenData.FindIndex(r => r.guid.Equals(Singleton<GUICitizenIntensify>.instance.m_CitizneGUID));
    if (fistindex != -1)
    {
      m_TempCitizenData.RemoveAt(fistindex);
    }

    //3.產生列表 m_TempCitizenData
    //4.更新 m_CitizenListDynamicListController.m_DisplayData
    m_CitizenListDynamicListController.m_DisplayData = m_TempCitizenData;

    //5.更新 m_CitizenListDynamicListController
    m_CitizenListDynamicListController.UpdateListGraphics();

    //刷新物件
    m_CitizenListDynamicListController.RefreshAllListObject();

    //6.初始化第一個顯示的 citizenGUID
    m_CitizenListDynamicListController.InitCitizenGUID();

    //目前人數和預設人數更新
    int targetResourceMax = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen);
    int targetCitizenCount = Project2App.instance.roleSystem.GetRoleData().GetCitizenCount();
    m_MaxCitizenText.text = String.Format("{0} / {1}", targetCitizenCount, targetResourceMax);
    m_MaxCitizenText.gameObject.GetComponent<MitShadowText>().UpdateFont();

    Singleton<GUICitizenIntensify>.instance.RefreshCitizenData(); 
    
    
    UpdateButtonState();
  }

  /// <summary>
  /// The info button is enabled only when at least one citizen is listed.
  /// </summary>
  private void UpdateButtonState()
  {
    if (m_TempCitizenData.Count > 0)
    {
      m_InfoDisableSprite.gameObject.SetActive(false);
      m_InfoButton.enabled = true;
    }
    else
    {
      m_InfoDisableSprite.gameObject.SetActive(true);
      m_InfoButton.enabled = false;
    }
  }

  //----API Per Instance----
  public void ScaleButton()
  {
    // Scales to 1.1 by 1.2 over 0.1 seconds. iTween then calls OnScaleComplete by name on this
    // object, so that method name must not change.
    iTween.ScaleTo(m_InfoButton.gameObject, iTween.Hash("x", 1.1f, "y", 1.2f, "time", 0.1f, "easetype", iTween.EaseType.linear, "oncomplete", "OnScaleComplete", "oncompletetarget", this.gameObject));
  }
  public void OnScaleComplete()
  {
    iTween.ScaleTo(m_InfoButton.gameObject, iTween.Hash("x", 1f, "y", 1f, "time", 0.1f, "easetype", iTween.EaseType.linear));
  }

  /// <summary>
  /// Returns 0 when the target citizen is no longer in the role's citizen data.
  /// </summary>
  public int GetSelectCitizenLv()
  {
    S_CitizenData DisPlayCitizen = null;
    Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(Singleton<GUICitizenIntensify>.instance.m_CitizneGUID, out DisPlayCitizen);
    if (DisPlayCitizen == null)
    {
      return 0;
    }
    return DisPlayCitizen.normalLV;
  }

  
  /// <summary>
  /// 總共犧牲的經驗
  /// </summary>
  public int GetAllOblationExp()
  {
    // Sums exp plus template BaseExp for each selected citizen and skips missing ones. For
    // example, exp 100 with base 50 and exp 0 with base 80 gives 230.
    int nExp = 0;
    foreach (int GUID in m_SelectCitizenGUID)
    {
      S_CitizenData DisPlayCitizen = null;
      Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(GUID, out DisPlayCitizen);
      if (DisPlayCitizen == null)
      {
        continue;
      }
      S_Citizen_Tmp tmpMasterData = GameDataDB.CitizenDB.GetData(DisPlayCitizen.tmpID);
      if (tmpMasterData == null)
      {
        continue;
      }
      nExp = nExp + DisPlayCitizen.exp + tmpMasterData.BaseExp;
    }
    return nExp;
  }
  
  public int GetAllOblationStarDebris()
  {
    // Adds each selected citizen's template StarChip, skipping citizens or templates that cannot
    // be found.
    int nStarDebris = 0;
    foreach (int GUID in m_SelectCitizenGUID)
    {
      S_CitizenData DisPlayCitizen = null;
      Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(GUID, out DisPlayCitizen);
      if (DisPlayCitizen == null)
      {
        continue;
      }
      S_Citizen_Tmp tmpMasterData = GameDataDB.CitizenDB.GetData(DisPlayCitizen.tmpID);
      if (tmpMasterData == null)
      {
        continue;
      }
      nStarDebris = nStarDebris + tmpMasterData.StarChip;
    }
    return nStarDebris;
  }
  
  public int GetIntensifyCost()
  {
    int normalLV = GetSelectCitizenLv();
    int StuffExp = GetAllOblationExp();

    //资本 = 200 + StuffExp * 2.5 * (1 + 0.025 * lv)
    int Money = (int)(200f + StuffExp * 2.5f * (1f + 0.025f * normalLV));
    return Money;
  }
  
  //----tk2dUI----
  private void OnCloseButtonClick(tk2dUIItem uiItem)
  {
    // GUICitizenListNew_Full is queued to open before the parent closes.
    Singleton<GUICitizenIntensify>.instance.m_WaitOpenUIList.Add(Singleton<GUICitizenListNew_Full>.instance);
    Singleton<GUICitizenIntensify>.instance.Close();
  }
  
  /// <summary>
  /// 全選
  /// </summary>
  private void OnSelectAllButtonClick(tk2dUIItem uiItem)
  {
    // Adds every listed citizen, including rows not currently bound to a slot, and then ticks all
    // slot checkboxes.
    foreach (S_CitizenData CitizenData in m_TempCitizenData)
    {
      AddSelectCitizenData(CitizenData.guid);
    }
    m_CitizenListDynamicListController.SetAllSlotToggle(true);
  }


  /// <summary>
  /// 按一次全取消
  /// </summary>
  private void OnCancelAllButtonClick(tk2dUIItem uiItem)
  {
    OnCancelAll();
  }

  private void OnInfoButtonClick(tk2dUIItem uiItem)
  {
    // Opens the info panel for the highlighted citizen, with GUICitizenIntensify registered
    // through AddOpenUI.
    Singleton<GUIInfoCitizen>.instance.AddOpenUI(Singleton<GUICitizenIntensify>.instance);
    Singleton<GUIInfoCitizen>.instance.SetData(m_CitizenListDynamicListController.m_NowClickCitizenGUID);
    Singleton<GUIInfoCitizen>.instance.OpenEX();
  }

  public void AddSelectCitizenData(int citizenGUID)
  {
    // A GUID that is already selected is ignored, which keeps the list free of duplicates.
    int findIndex = m_SelectCitizenGUID.IndexOf(citizenGUID);
    if (findIndex != -1) return;

    m_SelectCitizenGUID.Add(citizenGUID);
  }

  public void DelSelectCitizenData(int citizenGUID)
  {
    // Removing a GUID that is not selected does nothing.
    int findIndex = m_SelectCitizenGUID.IndexOf(citizenGUID);
    if (findIndex == -1) return;

    m_SelectCitizenGUID.RemoveAt(findIndex);
  }

  public bool CheckCollectOblationValid()
  {
    // Returns false if the target is gone, if nothing is selected, or if any selected citizen is
    // no longer owned; only the empty case shows a message box.
    if (!Project2App.instance.roleSystem.GetRoleData().citizenData.ContainsKey(Singleton<GUICitizenIntensify>.instance.m_CitizneGUID))
    {
      return false;
    }
    
    if (m_SelectCitizenGUID.Count == 0)
    {
        Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3611), GameDataDB.StrID(3607), ENUM_MessageBoxType.OK);
        return false;
    }

    foreach (int citizenGUID in m_SelectCitizenGUID)
    {
      if (!Project2App.instance.roleSystem.GetRoleData().citizenData.ContainsKey(citizenGUID))
      {
        return false;
      }
    }
    return true;
  }
  public void OnCancelAll()
  {
    // The selection list and the checkboxes are cleared together so they stay in step.
    m_SelectCitizenGUID.Clear();
    m_CitizenListDynamicListController.SetAllSlotToggle(false);
  }

}
