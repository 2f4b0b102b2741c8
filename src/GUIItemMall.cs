using System;
using System.Collections.Generic;
using UnityEngine;

[PrefabAttribute("Prefabs/HUD/Menu/ItemMallMenu")]
public class GUIItemMall : Singleton<GUIItemMall> {
    //=============================
    //  要置頂要關閉的介面清單
    //=============================
    [HideInInspector]
    public List<cSingleton> m_WaitCloseUIList = new List<cSingleton>();
    //=============================
    //  一開始的類型
    //=============================
    public ENUM_ItemMallSellType m_Type = ENUM_ItemMallSellType.Goods;
    private bool m_FirstOpen = false;
    //=============================
    //  各類別商城道具資料
    //=============================
    private S_ItemMallData[] m_ItemMallData = new S_ItemMallData[(int)ENUM_ItemMallSellType.Special + 1];
    //=============================
    //  各類別商城篩選條件
    //=============================
    private S_ItemMallFilter[] m_Filter = new S_ItemMallFilter[(int)ENUM_ItemMallSellType.Special + 1];
    public class S_ItemMallFilter {
        public S_ItemMallFilter() {
        }
    }
    //=============================
    //  有更新的 IAP、道具 Item GUID 清單
    //=============================
    private S_NewDiscountItemList[] m_NewDiscountItemList = new S_NewDiscountItemList[(int)ENUM_ItemMallSellType.Special + 1];
    //=============================
    //  是否又新折扣物品
    //=============================
    public bool m_HaveDiscountItem { get; private set; }
    //=============================
    //  是否有 IAP 道具
    //=============================
    public PurchasableItem[] m_IAP_Items { get; private set; }

    //=============================
    //
    //  IAP
    //
    //=============================

    //==========================================================================
    //  IAP 各選項的按鈕參考物件
    public GameObject m_IAPListItemRefObj;
    public GameObject m_IAPListItemRefObj_Big;
    //  IAP 的 ScrollableArea
    public tk2dUIScrollableArea m_ScrollableAreaIAPList;
    //  IAP 左右鍵
    public tk2dSprite m_IPAArrowL;
    public tk2dSprite m_IPAArrowR;
    //==========================================================================
    //    IAP 選項清單
    //==========================================================================
    private List<cUI_ItemMallIAPSlot> m_IAPListItems = new List<cUI_ItemMallIAPSlot>();
    //==========================================================================
    //    IAP 目前點選的ItemMallData索引值，固定0不會捲動
    //==========================================================================
    private int m_IAPNowClickDataIndex;
    //==========================================================================
    //    IAP 目前點選的ItemMallData GUID，固定0不會捲動
    //==========================================================================
    private int m_IAPNowClickDataGUID;
    //==========================================================================
    //    IAP 目前點選的ItemMallData local ID，固定0不會捲動
    //==========================================================================
    private string m_IAPNowClickLocalID;
    //==========================================================================
    //    IAP 間距大小
    //==========================================================================
    private float m_IAPSpacingX;
    private float m_IAPButtonX;
    private float m_IAPBigButtonX;
    //==========================================================================
    //    IAP 按鈕 CD
    //==========================================================================
    private System.DateTime m_CDTime_IAP;

    //=============================
    //
    //  股店
    //
    //=============================

    //==========================================================================
    //  股店各選項的按鈕參考物件
    public GameObject m_GoodsListItemRefObj;
    public GameObject m_GoodsListItemRefObj_Big;
    //  股店的 ScrollableArea
    public tk2dUIScrollableArea m_ScrollableAreaGoodsList;
    //  股店左右鍵
    public tk2dSprite m_GoodsArrowL;
    public tk2dSprite m_GoodsArrowR;
    //==========================================================================
    //    股店選項清單
    //==========================================================================
    private List<cUI_ItemMallGoodsSlot> m_GoodsListItems = new List<cUI_ItemMallGoodsSlot>();
    //==========================================================================
    //    股店目前點選的ItemMallData索引值，固定0不會捲動
    //==========================================================================
    private int m_GoodsNowClickDataIndex;
    //==========================================================================
    //    股店目前點選的ItemMallData GUID，固定0不會捲動
    //==========================================================================
    private int m_GoodsNowClickDataGUID;
    //==========================================================================
    //    股店目前點選的ItemMallData local ID，固定0不會捲動
    //==========================================================================
    private string m_GoodsNowClickLocalID;
    //==========================================================================
    //    股店間距大小
    //==========================================================================
    private float m_GoodsSpacingX;
    private float m_GoodsButtonX;
    private float m_GoodsBigButtonX;

    //==========================================================================
    //    關閉按鈕
    //==========================================================================
    public tk2dUIItem m_CloseButton;
    //==========================================================================
    //    輸入遮罩
    //==========================================================================
    public GameObject m_InputMaskCollider;
    //==========================================================================
    //    切換類別按鈕組
    //==========================================================================
    public tk2dUIToggleButtonGroup m_TagToggleButtonGroup;
    //==========================================================================
    //    使用按鈕
    //==========================================================================
    public tk2dUIItem m_GoodsUseButton;
    //==========================================================================
    //    購買按鈕
    //==========================================================================
    public tk2dUIItem m_GoodsBuyButton;
    public tk2dUIItem m_ProtectBuyButton;
    public tk2dUIItem m_IAPBuyButton;
    //==========================================================================
    //    無法點擊的時候使用按鈕
    //==========================================================================
    public tk2dBaseSprite m_GoodsUseButton_Disable;
    //==========================================================================
    //    無法點擊的時候購買按鈕
    //==========================================================================
    public tk2dBaseSprite m_GoodsBuyButton_Disable;
    public tk2dBaseSprite m_ProtectBuyButton_Disable;
    public tk2dBaseSprite m_IAPBuyButton_Disable;
    //==========================================================================
    //    使用按鈕的文字
    //==========================================================================
    public TextMesh m_GoodsUseText;
    //==========================================================================
    //    股店購買按鈕的文字
    //==========================================================================
    public TextMesh m_GoodsBuyText;
    public TextMesh m_ProtectBuyText;
    public TextMesh m_IAPBuyText;
    public TextMesh m_SpecialBuyText;
    //==========================================================================
    //    說明文字
    //==========================================================================
    public SmartTextMesh m_DescText;
    //==========================================================================
    //    物件資訊
    //==========================================================================
    public TextMesh[] m_TagText = new TextMesh[(int)ENUM_ItemMallSellType.Special + 1];
    //==========================================================================
    //    特惠產品動態清單物件
    //==========================================================================
    public SpecialItemDynamicListController m_SpecialItemDynamicListController;
    //==========================================================================
    //    護盾動態清單物件
    //==========================================================================
    public ProtectDynamicListController m_ProtectDynamicListController;
    //==========================================================================
    //    新折扣數量圖示
    //==========================================================================
    public tk2dBaseSprite[] m_NewDiscountCountSprite = new tk2dBaseSprite[(int)ENUM_ItemMallSellType.Special + 1];
    public TMPro.TextMeshPro[] m_NewDiscountCountText = new TMPro.TextMeshPro[(int)ENUM_ItemMallSellType.Special + 1];

    //=============================
    //    新折扣物品 GUID 清單
    //=============================
    public class S_NewDiscountItemList {
        public List<int> m_ItemGUIDList = new List<int>();
        public S_NewDiscountItemList() {
        }

        public void AddItemGUIDList(int ItemGUID) {
            int index = m_ItemGUIDList.FindIndex((int r) => { return r.Equals(ItemGUID); });
            if (index == -1) {
                m_ItemGUIDList.Add(ItemGUID);
            }
        }
    }

    protected virtual void Awake() {
        //=============================
        //    以可視裝訂格來計算間距
        //=============================
        m_IAPButtonX = m_IAPListItemRefObj.GetComponent<BoxCollider>().size.x + m_IAPSpacingX;
        m_IAPBigButtonX = m_IAPListItemRefObj_Big.GetComponent<BoxCollider>().size.x + m_IAPSpacingX;
        m_GoodsButtonX = m_GoodsListItemRefObj.GetComponent<BoxCollider>().size.x + m_GoodsSpacingX;
        m_GoodsBigButtonX = m_GoodsListItemRefObj_Big.GetComponent<BoxCollider>().size.x + m_GoodsSpacingX;
        //=============================
        //    initial
        //=============================
        for (int c = 0; c < m_ItemMallData.Length; c++) {
            m_ItemMallData[c] = new S_ItemMallData();
        }
        for (int c = 0; c < m_Filter.Length; c++) {
            m_Filter[c] = new S_ItemMallFilter();
        }
        for (int c = 0; c < m_NewDiscountItemList.Length; c++) {
            m_NewDiscountItemList[c] = new S_NewDiscountItemList();
        }
        //===================================
        //    Tag 文字設定
        //===================================
        for (int c = 0; c < (int)ENUM_ItemMallSellType.Special + 1; c++) {
            m_TagText[c].text = GameDataDB.StrID(1410 + c);
        }
        //===================================
        //    按鈕文字設定
        //===================================
        m_GoodsUseText.text = GameDataDB.StrID(1402);
        m_GoodsBuyText.text = GameDataDB.StrID(1403);
        m_ProtectBuyText.text = GameDataDB.StrID(1403);
        m_IAPBuyText.text = GameDataDB.StrID(1403);
        m_SpecialBuyText.text = GameDataDB.StrID(1403);

        m_IAP_Items = IAPSystem.GetAllPurchasableItems();
    }

    void Start() {
        //======================================
        //  初始化位置
        //======================================
        InitPos();
        //======================================
        //  輸入遮罩
        //======================================
        var iCollider = m_InputMaskCollider.GetComponent<BoxCollider>();
        iCollider.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1);
        var iSprite = m_InputMaskCollider.GetComponent<tk2dSlicedSprite>();
        iSprite.dimensions = new Vector2(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI());
        //=============================
        //  按鈕點選事件註冊
        //=============================
        //==========================================================
        //    關閉按鈕
        //==========================================================
        m_CloseButton.OnClickUIItem += new System.Action<tk2dUIItem>(OnCloseButtonClick);
        //    排序按鈕點選事件註冊
        m_TagToggleButtonGroup.OnChange += new System.Action<tk2dUIToggleButtonGroup>(OnTagToggleButtonGroupChange);
        //==========================================================
        //    使用按鈕點選事件註冊
        //==========================================================
        m_GoodsUseButton.OnClickUIItem += new System.Action<tk2dUIItem>(OnGoodsUseButtonClick);
        //==========================================================
        //    股店購買按鈕點選事件註冊
        //==========================================================
        m_GoodsBuyButton.OnClickUIItem += new System.Action<tk2dUIItem>(OnGoodsBuyButtonClick);
        m_ProtectBuyButton.OnClickUIItem += new System.Action<tk2dUIItem>(OnProtectBuyButtonClick);
        m_IAPBuyButton.OnClickUIItem += new System.Action<tk2dUIItem>(OnIAPBuyButtonClick);
    }

    void Update() {
        //==========================================================
        //    IAP favorate左右箭頭
        //==========================================================
        m_IPAArrowL.gameObject.SetActive(true);
        m_IPAArrowR.gameObject.SetActive(true);
        if (m_ScrollableAreaIAPList.ContentLength <= m_ScrollableAreaIAPList.VisibleAreaLength) {
            m_IPAArrowL.gameObject.SetActive(false);
            m_IPAArrowR.gameObject.SetActive(false);
        }
        else {
            if (m_ScrollableAreaIAPList.Value <= 0) {
                m_IPAArrowL.gameObject.SetActive(false);
            }
            else if (m_ScrollableAreaIAPList.Value >= 1) {
                m_IPAArrowR.gameObject.SetActive(false);
            }
        }
        //==========================================================
        //    股店 favorate左右箭頭
        //==========================================================
        m_GoodsArrowL.gameObject.SetActive(true);
        m_GoodsArrowR.gameObject.SetActive(true);
        if (m_ScrollableAreaGoodsList.ContentLength <= m_ScrollableAreaGoodsList.VisibleAreaLength) {
            m_GoodsArrowL.gameObject.SetActive(false);
            m_GoodsArrowR.gameObject.SetActive(false);
        }
        else {
            if (m_ScrollableAreaGoodsList.Value <= 0) {
                m_GoodsArrowL.gameObject.SetActive(false);
            }
            else if (m_ScrollableAreaGoodsList.Value >= 1) {
                m_GoodsArrowR.gameObject.SetActive(false);
            }
        }
    }

    void OnEnable() {
        m_ProtectDynamicListController.m_ScrollableArea.OnScroll += m_ProtectDynamicListController.OnScroll;
        m_SpecialItemDynamicListController.m_ScrollableArea.OnScroll += m_SpecialItemDynamicListController.OnScroll;
    }
    void OnDisable() {
        m_ProtectDynamicListController.m_ScrollableArea.OnScroll -= m_ProtectDynamicListController.OnScroll;
        m_SpecialItemDynamicListController.m_ScrollableArea.OnScroll -= m_SpecialItemDynamicListController.OnScroll;
    }
    //==========================================================
    //    OpenEX
    //==========================================================
    public override void OpenEX() {
        //=================================================
        //    收集資料
        //=================================================
        CollectItemMallData();
        //=================================================
        //    過慮IAP繳閃者
        //=================================================
        FilterIAPData();
        //=================================================
        //    過慮不能被顯示的道具
        //=================================================
        RefreshItemMallData();
        //=================================================
        //    商店 UI 初始待選狀態
        //=================================================
        m_HaveDiscountItem = false;
        //=================================================
        //    依序檢查各個類別的IAP、道具有沒有是 "更新的折扣物品"
        //=================================================
        CollectNewDiscountItem();
        RefreshNewDiscountItem();
        //=================================================
        //    未開啟過
        //=================================================
        this.gameObject.SetActive(true);
        m_Type = (ENUM_ItemMallSellType)m_TagToggleButtonGroup.SelectedIndex;
        if (!m_FirstOpen) {
            IAPInitClickGUID();
        }
        RefreshDescText();
        base.OpenEX();
    }
    //===========================================================
    //    Open
    //===========================================================
    public override void Open() {
        //===============================
        //    開啟記錄
        //===============================
        Project2App.instance.mapManager.AddLockInputMenuList(this.gameObject);
        //===============================
        //    第一次開啟
        //===============================
        if (!m_FirstOpen) {
            //===================================================================
            //    分類按鈕狀態設定
            //===================================================================
            OnTagToggleButtonGroupChange(m_TagToggleButtonGroup);
            m_FirstOpen = true;
        }
        else {
            //===================================================================
            //    刷新商品
            //===================================================================
            RefreshSlotAll();
            RefreshUIForType();
            //===================================================================
            //    商店 UI 初始待選狀態
            //===================================================================
            RefreshNewDiscountItem();
        }
        //=================================================
        //    自動收到置頂UI列
        //=================================================
        Singleton<GUIRoot>.instance.AddOpenUI(this);
        //========================================
        //  DA
        //========================================
        Dictionary<String, System.Object> pParameters = new Dictionary<string, object>();
        pParameters.Add("Level", Project2App.instance.roleSystem.GetRoleData().baseRoleData.gameLv.ToString());
        Project2App.instance.m_TalkingDataManager.OnEvent("EnterStore", pParameters);
        base.Open();
    }
    //===========================================================
    //    Close
    //===========================================================
    public override void Close() {
        base.Close();
        m_CloseButton.enabled = true;
        //===============================
        //    關閉紀錄
        //===============================
        Project2App.instance.mapManager.RemoveLockInputMenuList(this.gameObject);
        //===============================
        //    取消定時刷新
        //===============================
        if (IsInvoking("InvokeAllItem")) {
            CancelInvoke("InvokeAllItem");
        }
        //=================================================
        //    自動移出置頂UI列
        //=================================================
        Singleton<GUIRoot>.instance.RemoveOpenUI(this);
    }
    //===========================================================
    //    CloseEX
    //===========================================================
    public override void CloseEX() {
        base.CloseEX();

        m_CloseButton.enabled = false;
    }

    //==========================================================
    //
    //  新解鎖折扣產品
    //
    //  Collect & Refresh
    //==========================================================
    public void CollectNewDiscountItem() {
        bool bDataChange = false;
        for (int c = 0; c < (int)ENUM_ItemMallSellType.Special + 1; c++) {
            S_ItemMallData pItemMallDatas = m_ItemMallData[c];
            if (pItemMallDatas == null) {
                continue;
            }
            foreach (S_ItemMall_Tmp pItemMallTemplate in pItemMallDatas.m_TempShowData) {
                if (pItemMallTemplate.DiscountPrice != -1) {
                    if (!Project2App.instance.m_GameDataManager.m_GameSystemData.IsInNewDiscountItemMallItem(pItemMallTemplate.GetGUID())) {
                        m_NewDiscountItemList[c].AddItemGUIDList(pItemMallTemplate.GetGUID());
                    }
                    m_HaveDiscountItem = true;
                }
                else {
                    if (Project2App.instance.m_GameDataManager.m_GameSystemData.IsInNewDiscountItemMallItem(pItemMallTemplate.GetGUID())) {
                        Project2App.instance.m_GameDataManager.m_GameSystemData.RemoveNewDiscountItemMallItem(pItemMallTemplate.GetGUID());
                        bDataChange = true;
                    }
                }
            }
        }
        if (bDataChange) {
            //========================================
            //  資料有更動時存檔
            //========================================
            Project2App.instance.m_GameDataManager.SaveData();
        }
    }
    public void RefreshNewDiscountItem() {
        for (int c = 0; c < (int)ENUM_ItemMallSellType.Special + 1; c++) {
            m_NewDiscountCountText[c].text = string.Format("{0:N0}", m_NewDiscountItemList[c].m_ItemGUIDList.Count);
            m_NewDiscountCountSprite[c].gameObject.SetActive(false);
            if (m_NewDiscountItemList[c].m_ItemGUIDList.Count > 0) {
                m_NewDiscountCountSprite[c].gameObject.SetActive(true);
            }
        }
    }

    //==========================================================
    //
    //  收集商城道具資料
    //
    //==========================================================
    private void CollectItemMallData() {
        //    清除掉
        for (int c = 0; c < m_ItemMallData.Length; c++) {
            m_ItemMallData[c].m_CollectData.Clear();
        }
        ENUM_ItemMallSellType eType = ENUM_ItemMallSellType.Goods;
        S_ItemMall_Tmp pItemMallTemp;
        for (int c = 1000; c <= 1002; c++) {
            pItemMallTemp = GameDataDB.ItemMallDB.GetData(c);
            if (pItemMallTemp == null) {
                continue;
            }
            if (pItemMallTemp.Show == 0) {
                continue;
            }
            if (pItemMallTemp.ServiceType != ENUM_ItemMallServiceType.ENUM_IMService_AddMax_Worker) {
                continue;
            }
            m_ItemMallData[(int)eType].m_CollectData.Add(pItemMallTemp);
        }
        for (int c = 1100; c <= 1109; c++) {
            pItemMallTemp = GameDataDB.ItemMallDB.GetData(c);
            if (pItemMallTemp == null) {
                continue;
            }
            if (pItemMallTemp.Show == 0) {
                continue;
            }
            if (pItemMallTemp.ServiceType != ENUM_ItemMallServiceType.ENUM_IMService_AddMax_Citizen) {
                continue;
            }
            m_ItemMallData[(int)eType].m_CollectData.Add(pItemMallTemp);
        }
        for (int c = 1200; c <= 1217; c++) {
            pItemMallTemp = GameDataDB.ItemMallDB.GetData(c);
            if (pItemMallTemp == null) {
                continue;
            }
            if (pItemMallTemp.Show == 0) {
                continue;
            }
            if (pItemMallTemp.ServiceType != ENUM_ItemMallServiceType.ENUM_IMService_AddMax_BarrackStarLv) {
                continue;
            }
            m_ItemMallData[(int)eType].m_CollectData.Add(pItemMallTemp);
        }
        for (int c = 10000; c <= 10099; c++) {
            pItemMallTemp = GameDataDB.ItemMallDB.GetData(c);
            if (pItemMallTemp == null) {
                continue;
            }
            if (pItemMallTemp.Show == 0) {
                continue;
            }
            if (pItemMallTemp.ServiceType != ENUM_ItemMallServiceType.ENUM_IMService_NormalItem) {
                continue;
            }
            m_ItemMallData[(int)eType].m_CollectData.Add(pItemMallTemp);
        }
        int iListCount = GameDataDB.ItemMallDB.GetDataSize();
        GameDataDB.ItemMallDB.ResetByOrder();
        for (int c = 0; c < iListCount; c++) {
            pItemMallTemp = GameDataDB.ItemMallDB.GetDataByOrder();
            if (pItemMallTemp.GUID < 13000) {
                continue;
            }
            if (pItemMallTemp.Show == 0) {
                continue;
            }
            if (
                pItemMallTemp.ServiceType != ENUM_ItemMallServiceType.ENUM_IMService_NormalItem &&
                pItemMallTemp.ServiceType != ENUM_ItemMallServiceType.ENUM_IMService_GiftBox) {
                continue;
            }
            m_ItemMallData[(int)eType].m_CollectData.Add(pItemMallTemp);
        }

        eType = ENUM_ItemMallSellType.Protect;
        GameDataDB.ItemMallDB.ResetByOrder();
        for (int c = 0; c < iListCount; c++) {
            pItemMallTemp = GameDataDB.ItemMallDB.GetDataByOrder();
            if (pItemMallTemp.GUID < 2000 || pItemMallTemp.GUID > 2003) {
                continue;
            }
            if (pItemMallTemp.Show == 0) {
                continue;
            }
            if (pItemMallTemp.ServiceType != ENUM_ItemMallServiceType.ENUM_IMService_CombatProtect) {
                continue;
            }
            m_ItemMallData[(int)eType].m_CollectData.Add(pItemMallTemp);
        }

        eType = ENUM_ItemMallSellType.IAP;
        Debug.LogWarning("==== CollectItemMallData start ====");
        Debug.LogWarning("CollectItemMallData -listCount:" + iListCount.ToString());
        GameDataDB.ItemMallDB.ResetByOrder();
        for (int c = 0; c < iListCount; c++) {
            pItemMallTemp = GameDataDB.ItemMallDB.GetDataByOrder();
            if (pItemMallTemp.GUID < 0 || pItemMallTemp.GUID > 99) {
                continue;
            }
            if (pItemMallTemp.Show == 0) {
                continue;
            }
            if (pItemMallTemp.ServiceType != ENUM_ItemMallServiceType.ENUM_IMService_PaymentItemmallPoint) {
                continue;
            }
            m_ItemMallData[(int)eType].m_CollectData.Add(pItemMallTemp);
        }
        Debug.LogWarning("CollectItemMallData - IAP data count:" + m_ItemMallData[(int)eType].m_CollectData.Count.ToString());
        Debug.LogWarning("==== CollectItemMallData end ====");
    }
    //==========================================================
    //    刷新商城道具資料
    //==========================================================
    public void RefreshItemMallData() {
        for (int c = 0; c < (int)ENUM_ItemMallSellType.Special + 1; c++) {
            GetShowDataByFilter(m_ItemMallData[c].m_CollectData, ref m_ItemMallData[c].m_TempShowData, m_Filter[c]);
            Mit2DUtility.InsertionSort<S_ItemMall_Tmp>(m_ItemMallData[c].m_TempShowData, new TopPriorityComparer().Compare);
        }
    }
    public class TopPriorityComparer : IComparer<S_ItemMall_Tmp> {
        public int Compare(S_ItemMall_Tmp x, S_ItemMall_Tmp y) {
            int fReturn = 0;
            if (x != null && (object)x is S_ItemMall_Tmp && y != null && (object)y is S_ItemMall_Tmp) {
                //=============================
                //    兩個有一樣MaxBuyCount(限購)時排序
                //=============================
                if (x.MaxBuyCount == -1 && y.MaxBuyCount == -1) {
                    fReturn = 0;
                    //=============================
                    //    [有設定 MaxBuyCount(限購)]的放在上面
                    //=============================
                }
                else if (x.MaxBuyCount != -1 && y.MaxBuyCount == -1) {
                    //=============================
                    //    x子滿足上排
                    //=============================
                    if (x.TopPriority > 0) {
                        fReturn = -1;
                    }
                }
                else if (x.MaxBuyCount == -1 && y.MaxBuyCount != -1) {
                    //=============================
                    //    y子滿足上排
                    //=============================
                    if (y.TopPriority > 0) {
                        fReturn = 1;
                    }
                }
                else {
                    fReturn = -(x.TopPriority.CompareTo(y.TopPriority));
                }
            }
            return fReturn;
        }
    }

    //==========================================================
    //
    //  IAP 項目
    //
    //==========================================================
    public void IAPInitClickGUID() {
        List<S_ItemMall_Tmp> pItemData = m_ItemMallData[(int)ENUM_ItemMallSellType.IAP].m_TempShowData;

        if (pItemData == null || pItemData.Count == 0) {
            return;
        }
        if (m_IAPNowClickDataIndex >= pItemData.Count) {
            m_IAPNowClickDataIndex = 0;
        }
        S_ItemMall_Tmp pItemMallTemplate = pItemData[m_IAPNowClickDataIndex];
        if (pItemMallTemplate == null) {
            return;
        }
        m_IAPNowClickDataGUID = pItemMallTemplate.GetGUID();
    }
    //==========================================================
    //    Filter 出可以賣的 IAP
    //==========================================================
    public void FilterIAPData() {
        PrintPurchasableItem();
        PrintIAPData();
        Debug.LogWarning("==== FilterIAPData start ====");
        List<S_ItemMall_Tmp> filteredCollectData = new List<S_ItemMall_Tmp>();
        bool foundMatched;
        int collectDataCount = m_ItemMallData[(int)ENUM_ItemMallSellType.IAP].m_CollectData.Count;
        Debug.LogWarning("IAP data count:" + collectDataCount.ToString());
        foreach (PurchasableItem iap_item in m_IAP_Items) {
            for (int i = 0; i < collectDataCount; ++i) {
                foundMatched = false;
                S_ItemMall_Tmp itemMallTmp = m_ItemMallData[(int)ENUM_ItemMallSellType.IAP].m_CollectData[i];
                string itemMallTmpLocalId = String.Empty;
#if UNITY_ANDROID || UNITY_IPHONE
                itemMallTmpLocalId = itemMallTmp.GooglePlayID;
#endif
                if (iap_item.LocalId == itemMallTmpLocalId && !String.IsNullOrEmpty(iap_item.localizedPriceString)) {
                    foundMatched = true;
                }
                if (iap_item.LocalId == itemMallTmpLocalId) {
                    Debug.LogWarning("same ID:" + iap_item.LocalId);
                    if (!String.IsNullOrEmpty(iap_item.localizedPriceString)) {
                        Debug.LogWarning("price string:" + iap_item.localizedPriceString);
                    }
                    else {
                        Debug.LogWarning("price string is null or empty");
                    }
                }
                if (foundMatched) {
                    filteredCollectData.Add(itemMallTmp);
                    Debug.LogWarning("add data, GUID:" + itemMallTmp.GUID);
                }
            }
        }

        m_ItemMallData[(int)ENUM_ItemMallSellType.IAP].m_CollectData = filteredCollectData;
        Debug.LogWarning("==== FilterIAPData end ====");
    }
    //==========================================================
    //    遠程drawable console debug 輸出搜有的 PurchasableItem
    //==========================================================
    public void PrintPurchasableItem() {
        Debug.LogWarning("==== PrintPurchasableItem start ====");
        Debug.LogWarning("m_IAP_Items count:" + m_IAP_Items.Length.ToString());
        foreach (PurchasableItem iap_item in m_IAP_Items) {
            Debug.LogWarning("item ID:" + iap_item.LocalId + ", price string:" + iap_item.localizedPriceString);
        }
        Debug.LogWarning("m_ItemMallData count:" + m_ItemMallData[(int)ENUM_ItemMallSellType.IAP].m_CollectData.Count);
        Debug.LogWarning("==== PrintPurchasableItem end ====");
    }
    //==========================================================
    //    遠程drawable console debug 輸出搜有的 IAP tmp
    //==========================================================
    public void PrintIAPData() {
        Debug.LogWarning("==== PrintIAPData start ====");
        int listCount = m_ItemMallData[(int)ENUM_ItemMallSellType.IAP].m_CollectData.Count;
        Debug.LogWarning("IAP data count:" + listCount.ToString());
        for (int i = 0; i < listCount; ++i) {
            S_ItemMall_Tmp itemMallTmp = m_ItemMallData[(int)ENUM_ItemMallSellType.IAP].m_CollectData[i];
            Debug.LogWarning("Tmp ID:" + itemMallTmp.GUID.ToString());
        }
        Debug.LogWarning("==== PrintIAPData end ====");
    }
    //==========================================================
    //    建立 IAP 項目 UI 視覺
    //==========================================================
    public void CreateIAPSlot() {
        if (m_IAPListItems.Count > 0) {
            return;
        }
        float fSpacingX = 0;
        for (int c = 0, fMax = m_ItemMallData[(int)ENUM_ItemMallSellType.IAP].m_TempShowData.Count; c < fMax; c++) {
            S_ItemMall_Tmp pTemplateItemMall = m_ItemMallData[(int)ENUM_ItemMallSellType.IAP].m_TempShowData[c];
            if (pTemplateItemMall == null) {
                continue;
            }
            bool bIsBigSlot = false;
            float fScaleX = m_IAPButtonX;
            GameObject pGameObjReference = m_IAPListItemRefObj;
            if (pTemplateItemMall.MaxBuyCount >= 0) {
                bIsBigSlot = true;
                pGameObjReference = m_IAPListItemRefObj_Big;
                fScaleX = m_IAPBigButtonX;
            }
            //========================================
            //    產生 Slot
            //========================================
            UnityEngine.GameObject pGameObjectSlot = Instantiate(pGameObjReference) as GameObject;
            pGameObjectSlot.name = pGameObjReference.name.ToString() + c;
            pGameObjectSlot.transform.parent = pGameObjReference.transform.parent;
            pGameObjectSlot.transform.localScale = pGameObjReference.transform.localScale;
            pGameObjectSlot.transform.localPosition = new Vector3(pGameObjReference.transform.localPosition.x + fSpacingX, pGameObjReference.transform.localPosition.y, pGameObjReference.transform.localPosition.z);
            cUI_ItemMallIAPSlot pSlotTemp = new cUI_ItemMallIAPSlot();
            pSlotTemp.Init(pGameObjectSlot);
            pSlotTemp.m_IsBigSlot = bIsBigSlot;
            int iBuyCount = Mit2DUtility.GetItemMallBuyCount(pTemplateItemMall);
            pSlotTemp.SetData(pTemplateItemMall, iBuyCount);
            pSlotTemp.m_Base.gameObject.SetActive(true);
            //===============================
            //    按鈕點選事件註冊
            //===============================
            pSlotTemp.m_Base.OnClickUIItem += new System.Action<tk2dUIItem>(OnIAPSlotButtonClick);
            //=============================
            //    加入
            //=============================
            m_IAPListItems.Add(pSlotTemp);

            fSpacingX += fScaleX;
        }
        m_ScrollableAreaIAPList.ContentLength = fSpacingX;
        m_IAPListItemRefObj.SetActive(false);
        m_IAPListItemRefObj_Big.SetActive(false);
    }
    //==========================================================
    //    移除 IAP 項目 UI 視覺
    //==========================================================
    public void RemoveIAPSlot() {
        while (m_IAPListItems.Count != 0) {
            cUI_ItemMallIAPSlot pSlotTemp = m_IAPListItems[0];
            m_IAPListItems.RemoveAt(0);

            Destroy(pSlotTemp.m_Base.gameObject);
        }
    }
    //==========================================================
    //    準備重新整裡商城資料時,OpenEX和第二秒時會用到
    //==========================================================
    public void InvokeAllItem() {
        RefreshSlotAll();
        RefreshIAPSlot();
        RefreshDescText();
        OnScaleButtonCompleteRefreshData();
    }
    //==========================================================
    //    依搜集資料刷新 IAP 項目 UI 視覺
    //==========================================================
    public void RefreshIAPSlot() {
        int iTempShowDataCount = m_ItemMallData[(int)ENUM_ItemMallSellType.IAP].m_TempShowData.Count;
        foreach (var s in m_IAPListItems) {
            bool bRemove = true;
            for (int c = 0; c < iTempShowDataCount; c++) {
                S_ItemMall_Tmp pItemMallTemplate = m_ItemMallData[(int)ENUM_ItemMallSellType.IAP].m_TempShowData[c];
                if (pItemMallTemplate == null) {
                    continue;
                }
                if (s.m_GUID == pItemMallTemplate.GetGUID()) {
                    bRemove = false;
                    break;
                }
            }
            if (bRemove) {
                s.m_Base.gameObject.SetActive(false);
            }
        }
        float fSpacingX = 0;
        for (int c = 0; c < iTempShowDataCount; c++) {
            S_ItemMall_Tmp pItemMallTemplate = m_ItemMallData[(int)ENUM_ItemMallSellType.IAP].m_TempShowData[c];
            if (pItemMallTemplate == null) {
                continue;
            }

            int iIndexOfSlot = m_IAPListItems.FindIndex((cUI_ItemMallIAPSlot r) => {
                return r.m_GUID.Equals(pItemMallTemplate.GetGUID());
            });
            if (iIndexOfSlot < 0) {
                continue;
            }

            float fScaleX = m_IAPButtonX;
            GameObject pGameObjReference = m_IAPListItemRefObj;
            if (pItemMallTemplate.MaxBuyCount >= 0) {
                pGameObjReference = m_IAPListItemRefObj_Big;
                fScaleX = m_IAPBigButtonX;
            }

            int iPurchasedCount = Mit2DUtility.GetItemMallBuyCount(pItemMallTemplate);
            m_IAPListItems[iIndexOfSlot].SetData(pItemMallTemplate, iPurchasedCount);
            m_IAPListItems[iIndexOfSlot].m_Base.gameObject.SetActive(true);
            m_IAPListItems[iIndexOfSlot].m_Base.transform.localPosition = new Vector3(pGameObjReference.transform.localPosition.x + fSpacingX, pGameObjReference.transform.localPosition.y, pGameObjReference.transform.localPosition.z);

            fSpacingX += fScaleX;
        }
        m_ScrollableAreaIAPList.ContentLength = fSpacingX;
    }
    //==========================================================
    //    刷新 IAP 項目目前選擇
    //==========================================================
    private void RefreshIAPSelectContent() {
        if (m_IAPListItems == null || m_IAPListItems.Count == 0) {
            return;
        }
        if (m_IAPNowClickDataIndex >= m_IAPListItems.Count) {
            m_IAPNowClickDataIndex = 0;
        }
        int iIndex = m_IAPListItems.FindIndex((cUI_ItemMallIAPSlot r) => {
            return r.m_GUID.Equals(m_IAPNowClickDataGUID);
        });
        if (iIndex < 0 || iIndex >= m_IAPListItems.Count) {
            return;
        }
        foreach (cUI_ItemMallIAPSlot pSlot in m_IAPListItems) {
            pSlot.m_SelectContent.SetActive(false);
        }

        m_IAPListItems[iIndex].m_SelectContent.SetActive(true);
    }
    //==========================================================
    //    滾動 IAP 項目到第一選
    //==========================================================
    public void ScrollIAPSlot(S_ItemMall_Tmp itemMallTmp) {
        //====================================
        //    從這找出 Index
        //====================================
        int iIndex = m_ItemMallData[(int)ENUM_ItemMallSellType.IAP].m_TempShowData.FindIndex((S_ItemMall_Tmp x) => {
            return x.GetGUID().Equals(itemMallTmp.GetGUID());
        });
        if (iIndex == -1) {
            iIndex = 0;
        }
        //====================================
        //    計算一下要一個一個捲到 index 要算幾 1/N
        //====================================
        float fNow = 0;
        for (int c = 0; c < iIndex; c++) {
            S_ItemMall_Tmp pItemMallTemplate = m_ItemMallData[(int)ENUM_ItemMallSellType.IAP].m_TempShowData[c];
            //    如果有設定動態按鈕
            if (pItemMallTemplate.MaxBuyCount > 0) {
                fNow += m_IAPBigButtonX;
            }
            else {
                fNow += m_IAPButtonX;
            }
        }
        //====================================
        //    設定當前值
        //====================================
        m_IAPNowClickDataGUID = itemMallTmp.GetGUID();
        m_IAPNowClickDataIndex = iIndex;
        //====================================
        //    執行捲動到 N
        //====================================
        m_ScrollableAreaIAPList.Value = fNow / m_ScrollableAreaIAPList.ContentLength;
    }
    //==========================================================
    //    觸發 IAP 項目按鈕被按下
    //==========================================================
    private void OnIAPSlotButtonClick(tk2dUIItem uiItem) {
        //====================================
        //    從這找出 Index
        //====================================
        int iIndexViewItem = 0;
        foreach (cUI_ItemMallIAPSlot pSlot in m_IAPListItems) {
            if (uiItem.transform.IsChildOf(pSlot.m_Base.transform)) {
                break;
            }
            iIndexViewItem++;
        }
        cUI_ItemMallIAPSlot pItemMallSlot = m_IAPListItems[iIndexViewItem];
        if (pItemMallSlot == null) {
            return;
        }
        List<S_ItemMall_Tmp> pItemData = m_ItemMallData[(int)ENUM_ItemMallSellType.IAP].m_TempShowData;
        if (pItemData == null || pItemData.Count == 0) {
            return;
        }
        int iIndexTemp = pItemData.FindIndex((S_ItemMall_Tmp r) => {
            return r.GUID.Equals(pItemMallSlot.m_GUID);
        });
        if (iIndexTemp < 0 || iIndexTemp >= pItemData.Count) {
            return;
        }

        m_IAPNowClickDataGUID = pItemMallSlot.m_GUID;
        m_IAPNowClickDataIndex = iIndexTemp;
        m_IAPNowClickLocalID = pItemMallSlot.m_LocalID;
        RefreshIAPSelectContent();

        ScaleButton();
    }

    //==========================================================
    //
    //  道具 股店 項目
    //
    //==========================================================
    public void GoodsInitClickGUID() {
        List<S_ItemMall_Tmp> pItemData = m_ItemMallData[(int)ENUM_ItemMallSellType.Goods].m_TempShowData;

        if (pItemData == null || pItemData.Count == 0) {
            return;
        }
        if (m_GoodsNowClickDataIndex >= pItemData.Count) {
            m_GoodsNowClickDataIndex = 0;
        }
        S_ItemMall_Tmp pItemMallTemplate = pItemData[m_GoodsNowClickDataIndex];
        if (pItemMallTemplate == null) {
            return;
        }
        m_GoodsNowClickDataGUID = pItemMallTemplate.GetGUID();
    }
    //==========================================================
    //    建立股店項目UI視覺
    //==========================================================
    public void CreateGoodsSlot() {
        if (m_GoodsListItems.Count > 0) {
            return;
        }
        float fSpacingX = 0;
        for (int c = 0, fMax = m_ItemMallData[(int)ENUM_ItemMallSellType.Goods].m_TempShowData.Count; c < fMax; c++) {
            S_ItemMall_Tmp pTemplateItemMall = m_ItemMallData[(int)ENUM_ItemMallSellType.Goods].m_TempShowData[c];
            if (pTemplateItemMall == null) {
                continue;
            }
            bool bIsBigSlot = false;
            float fScaleX = m_GoodsButtonX;
            GameObject pGameObjReference = m_GoodsListItemRefObj;
            if (pTemplateItemMall.MaxBuyCount >= 0) {
                bIsBigSlot = true;
                pGameObjReference = m_GoodsListItemRefObj_Big;
                fScaleX = m_GoodsBigButtonX;
            }
            //========================================
            //    產生 Slot
            //========================================
            UnityEngine.GameObject pGameObjectSlot = Instantiate(pGameObjReference) as GameObject;
            pGameObjectSlot.name = pGameObjReference.name.ToString() + c;
            pGameObjectSlot.transform.parent = pGameObjReference.transform.parent;
            pGameObjectSlot.transform.localScale = pGameObjReference.transform.localScale;
            pGameObjectSlot.transform.localPosition = new Vector3(pGameObjReference.transform.localPosition.x + fSpacingX, pGameObjReference.transform.localPosition.y, pGameObjReference.transform.localPosition.z);
            cUI_ItemMallGoodsSlot pSlotTemp = new cUI_ItemMallGoodsSlot();
            pSlotTemp.Init(pGameObjectSlot);
            pSlotTemp.m_IsBigSlot = bIsBigSlot;
            int iBuyCount = Mit2DUtility.GetItemMallBuyCount(pTemplateItemMall);
            pSlotTemp.SetData(pTemplateItemMall, iBuyCount);
            pSlotTemp.m_Base.gameObject.SetActive(true);
            //===============================
            //    按鈕點選事件註冊
            //===============================
            pSlotTemp.m_Base.OnClickUIItem += new System.Action<tk2dUIItem>(OnGoodsSlotButtonClick);
            //=============================
            //    加入
            //=============================
            m_GoodsListItems.Add(pSlotTemp);

            fSpacingX += fScaleX;
        }
        m_ScrollableAreaGoodsList.ContentLength = fSpacingX;
        m_GoodsListItemRefObj.SetActive(false);
        m_GoodsListItemRefObj_Big.SetActive(false);
    }
    //==========================================================
    //    移除股店項目UI視覺
    //==========================================================
    public void RemoveGoodsSlot() {
        while (m_GoodsListItems.Count != 0) {
            cUI_ItemMallGoodsSlot pSlotTemp = m_GoodsListItems[0];
            m_GoodsListItems.RemoveAt(0);

            Destroy(pSlotTemp.m_Base.gameObject);
        }
    }
    //==========================================================
    //    依搜集資料刷新股店項目 UI 視覺
    //==========================================================
    public void RefreshGoodsSlot() {
        int iTempShowDataCount = m_ItemMallData[(int)ENUM_ItemMallSellType.Goods].m_TempShowData.Count;
        foreach (var s in m_GoodsListItems) {
            bool bRemove = true;
            for (int c = 0; c < iTempShowDataCount; c++) {
                S_ItemMall_Tmp pItemMallTemplate = m_ItemMallData[(int)ENUM_ItemMallSellType.Goods].m_TempShowData[c];
                if (pItemMallTemplate == null) {
                    continue;
                }
                if (s.m_GUID == pItemMallTemplate.GetGUID()) {
                    bRemove = false;
                    break;
                }
            }
            if (bRemove) {
                s.m_Base.gameObject.SetActive(false);
            }
        }
        float fSpacingX = 0;
        for (int c = 0; c < iTempShowDataCount; c++) {
            S_ItemMall_Tmp pItemMallTemplate = m_ItemMallData[(int)ENUM_ItemMallSellType.Goods].m_TempShowData[c];
            if (pItemMallTemplate == null) {
                continue;
            }
            int iIndexOfSlot = m_GoodsListItems.FindIndex((cUI_ItemMallGoodsSlot r) => {
                return r.m_GUID.Equals(pItemMallTemplate.GetGUID());
            });
            if (iIndexOfSlot < 0) {
                continue;
            }

            float fScaleX = m_GoodsButtonX;
            GameObject pGameObjReference = m_GoodsListItemRefObj;
            if (pItemMallTemplate.MaxBuyCount >= 0) {
                pGameObjReference = m_GoodsListItemRefObj_Big;
                fScaleX = m_GoodsBigButtonX;
            }

            m_GoodsListItems[iIndexOfSlot].SetData(pItemMallTemplate);
            m_GoodsListItems[iIndexOfSlot].m_Base.gameObject.SetActive(true);
            m_GoodsListItems[iIndexOfSlot].m_Base.transform.localPosition = new Vector3(pGameObjReference.transform.localPosition.x + fSpacingX, pGameObjReference.transform.localPosition.y, pGameObjReference.transform.localPosition.z);

            fSpacingX += fScaleX;
        }
        m_ScrollableAreaGoodsList.ContentLength = fSpacingX;
    }
    //==========================================================
    //    刷新股店項目目前選擇
    //==========================================================
    private void RefreshGoodsSelectContent() {
        if (m_GoodsListItems == null || m_GoodsListItems.Count == 0) {
            return;
        }
        if (m_GoodsNowClickDataIndex >= m_GoodsListItems.Count) {
            m_GoodsNowClickDataIndex = 0;
        }
        int iIndex = m_GoodsListItems.FindIndex((cUI_ItemMallGoodsSlot r) => {
            return r.m_GUID.Equals(m_GoodsNowClickDataGUID);
        });
        if (iIndex < 0 || iIndex >= m_GoodsListItems.Count) {
            return;
        }
        foreach (cUI_ItemMallGoodsSlot pSlot in m_GoodsListItems) {
            pSlot.m_SelectContent.SetActive(false);
        }
        m_GoodsListItems[iIndex].m_SelectContent.SetActive(true);
    }
    //==========================================================
    //    觸發股店項目按鈕被按下
    //==========================================================
    void OnGoodsSlotButtonClick(tk2dUIItem uiItem) {
        //====================================
        //    從這找出 Index
        //====================================
        int iIndexViewItem = 0;
        foreach (cUI_ItemMallGoodsSlot pSlot in m_GoodsListItems) {
            if (uiItem.transform.IsChildOf(pSlot.m_Base.transform)) {
                break;
            }
            iIndexViewItem++;
        }
        cUI_ItemMallGoodsSlot pItemMallSlot = m_GoodsListItems[iIndexViewItem];
        if (pItemMallSlot == null) {
            return;
        }
        List<S_ItemMall_Tmp> pItemData = m_ItemMallData[(int)ENUM_ItemMallSellType.Goods].m_TempShowData;
        if (pItemData == null || pItemData.Count == 0) {
            return;
        }
        int iIndexTemp = pItemData.FindIndex((S_ItemMall_Tmp r) => {
            return r.GUID.Equals(pItemMallSlot.m_GUID);
        });
        if (iIndexTemp < 0 || iIndexTemp >= pItemData.Count) {
            return;
        }

        m_GoodsNowClickDataGUID = pItemMallSlot.m_GUID;
        m_GoodsNowClickDataIndex = iIndexTemp;
        m_GoodsNowClickLocalID = pItemMallSlot.m_LocalID;
        RefreshGoodsSelectContent();

        ScaleButton();
    }
    //==========================================================
    //    滾動股店項目到第一選
    //==========================================================
    public void ScrollGoodsSlot(S_ItemMall_Tmp itemMallTmp) {
        //====================================
        //    從這找出 Index
        //====================================
        int iIndex = m_ItemMallData[(int)ENUM_ItemMallSellType.Goods].m_TempShowData.FindIndex((S_ItemMall_Tmp x) => {
            return x.GetGUID().Equals(itemMallTmp.GetGUID());
        });
        if (iIndex == -1) {
            iIndex = 0;
        }
        //====================================
        //    計算一下要一個一個捲到 index 要算幾 1/N
        //====================================
        float fNow = 0;
        for (int c = 0; c < iIndex; c++) {
            S_ItemMall_Tmp pItemMallTemplate = m_ItemMallData[(int)ENUM_ItemMallSellType.Goods].m_TempShowData[c];
            //    如果有設定動態按鈕
            if (pItemMallTemplate.MaxBuyCount > 0) {
                fNow += m_GoodsBigButtonX;
            }
            else {
                fNow += m_GoodsButtonX;
            }
        }
        //====================================
        //    設定當前值
        //====================================
        m_GoodsNowClickDataGUID = itemMallTmp.GetGUID();
        m_GoodsNowClickDataIndex = iIndex;
        //====================================
        //    執行捲動到 N
        //====================================
        m_ScrollableAreaGoodsList.Value = fNow / m_ScrollableAreaGoodsList.ContentLength;
    }

    //==========================================================
    //
    //  刷新商城項目
    //
    //==========================================================
    public void RefreshSlotAll() {
        RefreshItemMallData();
        if (m_Type == ENUM_ItemMallSellType.Special) {
            if (!m_SpecialItemDynamicListController.m_Created) {
                m_SpecialItemDynamicListController.CreateListGraphics();
            }
            m_SpecialItemDynamicListController.UpdateListGraphics();
            m_SpecialItemDynamicListController.RefreshAllListObject();
            m_SpecialItemDynamicListController.InitClickGUID();
        }
        if (m_Type == ENUM_ItemMallSellType.Protect) {
            m_ProtectDynamicListController.m_DisplayData = m_ItemMallData[(int)ENUM_ItemMallSellType.Protect].m_TempShowData;
            if (!m_ProtectDynamicListController.m_Created) {
                m_ProtectDynamicListController.CreateListGraphics();
            }

            //==============================
            //    當類別為護盾時更新...
            //==============================
            m_ProtectDynamicListController.UpdateListGraphics();
            m_ProtectDynamicListController.RefreshAllListObject();
            m_ProtectDynamicListController.InitClickGUID();
        }
        if (m_Type == ENUM_ItemMallSellType.IAP) {
            IAPInitClickGUID();
            //=======================================
            //    刷新 IAP 項目
            //=======================================
            RemoveIAPSlot();
            CreateIAPSlot();
            RefreshIAPSelectContent();
            RefreshIAPSlot();
        }
        //    股店
        if (m_Type == ENUM_ItemMallSellType.Goods) {
            GoodsInitClickGUID();
            //=======================================
            //    刷新股店項目
            //=======================================
            RemoveGoodsSlot();
            CreateGoodsSlot();
            RefreshGoodsSelectContent();
            RefreshGoodsSlot();
        }
    }

    //==========================================================
    //    Filter 出以篩選後的商城資料
    //==========================================================
    public void GetShowDataByFilter(List<S_ItemMall_Tmp> InData, ref List<S_ItemMall_Tmp> OutData, S_ItemMallFilter Filter) {
        OutData.Clear();
        //  如果城堡沒有建立直接不顯示
        S_BuildingData pBuildingData_Castle = Project2App.instance.roleSystem.GetRoleData().GetBuildingData_Castle();
        if (pBuildingData_Castle == null) {
            return;
        }
        foreach (S_ItemMall_Tmp pItemMallTmp in InData) {
            if (pItemMallTmp.Show == 0) {
                continue;
            }
            //    時間限制
            if (pItemMallTmp.BeginTime != "-1" && pItemMallTmp.EndTime != "-1") {
                DateTime pBeginTime = pItemMallTmp.GetBeginTime();
                DateTime pEndTime = pItemMallTmp.GetEndTime();
                DateTime pDateTimeNow = System.DateTime.UtcNow;
                pDateTimeNow = Mit2DUtility.DateTimeAddCorrectionTime(pDateTimeNow);
                if (pDateTimeNow.Ticks < pBeginTime.Ticks || pDateTimeNow.Ticks > pEndTime.Ticks) {
                    continue;
                }
            }
            else if (pItemMallTmp.BeginTime != "-1") {
                DateTime pBeginTime = pItemMallTmp.GetBeginTime();
                DateTime pDateTimeNow = System.DateTime.UtcNow;
                pDateTimeNow = Mit2DUtility.DateTimeAddCorrectionTime(pDateTimeNow);
                if (pDateTimeNow.Ticks < pBeginTime.Ticks) {
                    continue;
                }
            }
            else if (pItemMallTmp.EndTime != "-1") {
                DateTime pEndTime = pItemMallTmp.GetEndTime();
                DateTime pDateTimeNow = System.DateTime.UtcNow;
                pDateTimeNow = Mit2DUtility.DateTimeAddCorrectionTime(pDateTimeNow);
                if (pDateTimeNow.Ticks > pEndTime.Ticks) {
                    continue;
                }
            }
            if (pItemMallTmp.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_Worker ||
                pItemMallTmp.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_Citizen ||
                pItemMallTmp.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_BarrackStarLv) {
                int iSpaceLv = pItemMallTmp.GUID % 100 + 1;
                int iSpaceNowLv = 1;
                if (pItemMallTmp.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_Worker) {
                    iSpaceNowLv = GUIBuildNew.GetCanBuySpaceExpandLv(ENUM_ResourceMaxType.ENUM_ResourceMax_Worker);
                }
                else if (pItemMallTmp.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_Citizen) {
                    iSpaceNowLv = GUIBuildNew.GetCanBuySpaceExpandLv(ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen);
                }
                else if (pItemMallTmp.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_BarrackStarLv) {
                    iSpaceNowLv = GUIBuildNew.GetCanBuySpaceExpandLv(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackStarLv);
                }
                if (iSpaceLv < iSpaceNowLv) {
                    continue;
                }
                else if (iSpaceLv > iSpaceNowLv) {
                    continue;
                }
            }
            if (Mit2DUtility.IfItemMallBuyCountAvailable(pItemMallTmp) == false) {
                continue;
            }
            OutData.Add(pItemMallTmp);
        }
    }

    //==========================================================
    //    取得前半段
    //==========================================================
    public PurchasableItem GetIAPItem(S_ItemMall_Tmp itemMallTmp) {
        PurchasableItem itemResult = null;
        for (int c = 0; c < m_IAP_Items.Length; c++) {
#if UNITY_ANDROID
            if (m_IAP_Items[c].LocalId != itemMallTmp.GooglePlayID) {
                continue;
            }
#elif UNITY_IPHONE && !UNITY_EDITOR
            if (m_IAP_Items[c].LocalId != itemMallTmp.iOSAppStoreID) {
                continue;
            }
#endif
            itemResult = m_IAP_Items[c];
            break;
        }
        return itemResult;
    }

    //====================================
    //
    //    Refresh UI for type
    //
    //====================================
    private void RefreshUIForType() {
        //=========================================
        //    全關閉
        //=========================================
        m_ProtectDynamicListController.m_ScrollableArea.gameObject.SetActive(false);
        m_SpecialItemDynamicListController.m_ScrollableArea.gameObject.SetActive(false);
        m_ScrollableAreaIAPList.gameObject.SetActive(false);
        m_ScrollableAreaGoodsList.gameObject.SetActive(false);
        switch (m_Type) {
            case ENUM_ItemMallSellType.Goods: {
                    //    股店
                    m_ScrollableAreaGoodsList.gameObject.SetActive(true);
                    break;
                }
            case ENUM_ItemMallSellType.Protect: {
                    m_ProtectDynamicListController.m_ScrollableArea.gameObject.SetActive(true);
                    break;
                }
            case ENUM_ItemMallSellType.IAP: {
                    //    IAP
                    m_ScrollableAreaIAPList.gameObject.SetActive(true);
                    break;
                }
            case ENUM_ItemMallSellType.Special: {
                    m_SpecialItemDynamicListController.m_ScrollableArea.gameObject.SetActive(true);
                    break;
                }
            default: {
                    break;
                }
        }
    }
    //==========================================================
    //    道具限購
    //==========================================================
    public bool CheckItemMaxHeapCanBuy(int itemGUID, bool bShowMessage) {
        S_ItemMall_Tmp pItemMallTemplate = GameDataDB.ItemMallDB.GetData(itemGUID);
        if (pItemMallTemplate == null) {
            return false;
        }
        if (pItemMallTemplate.ServiceType != ENUM_ItemMallServiceType.ENUM_IMService_NormalItem) {
            return false;
        }
        if (pItemMallTemplate.MaxHeap == -1) {
            return true;
        }
        int iHeapNow = 0;
        S_ItemData pItemData = Project2App.instance.roleSystem.GetRoleData().GetItemData_ByItemDBFID(pItemMallTemplate.GetGUID());
        if (pItemData != null) {
            iHeapNow += pItemData.count;
        }
        if (iHeapNow >= pItemMallTemplate.MaxHeap) {
            if (bShowMessage) {
                Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1407), GameDataDB.StrID(149), ENUM_MessageBoxType.OK);
            }
            return false;
        }
        return true;
    }

    //==========================================================
    //    檢查是否可以購買或使用
    //==========================================================
    public bool CheckCanBuy(int itemGUID, bool bShowMessage) {
        S_ItemMall_Tmp pItemMallTemplate = GameDataDB.ItemMallDB.GetData(itemGUID);
        if (pItemMallTemplate == null) {
            Debug.Log(String.Format("無法取得道具樣板 GUID: {0}", itemGUID));
            return false;
        }
        //    到達兵營等級之後
        if (pItemMallTemplate.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_BarrackStarLv) {
            //========================================
            //    要解開的兵營等級
            //========================================
            int iBarrackDestLv = Project2App.instance.roleSystem.GetRoleData().GetBarrackLv();
            //========================================
            //    要兵營等級夠才可以
            //========================================
            if (iBarrackDestLv < pItemMallTemplate.RequireLV) {
                if (bShowMessage) {
                    Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID((uint)3205), GameDataDB.StrID(149), ENUM_MessageBoxType.OK);
                }
                return false;
            }
        }
        else if (pItemMallTemplate.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_PaymentItemmallPoint) {
            //    儲值積分限制1000萬
            int iNow = pItemMallTemplate.Count + Project2App.instance.roleSystem.m_PlayerRoleData.GetItemMallPoint();
            if (iNow > 10000000) {
                if (bShowMessage) {
                    string sString = string.Format(GameDataDB.StrID(1451), GameDataDB.StrID((uint)903), 10000000);
                    Singleton<GUIMessageBox>.instance.Show(sString, GameDataDB.StrID(1450), ENUM_MessageBoxType.OK);
                }
                return false;
            }
        }
        else {
            //========================================
            //    要城堡等級夠才可以
            //========================================
            int iCastleLVNow = Project2App.instance.roleSystem.GetRoleData().GetCastleLv();
            if (iCastleLVNow < pItemMallTemplate.RequireLV) {
                if (bShowMessage) {
                    Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(147), GameDataDB.StrID(149), ENUM_MessageBoxType.OK);
                }
                return false;
            }
        }
        //=============================
        //    在販賣時間過後
        //=============================
        if (Project2App.instance.roleSystem.GetRoleData().CheckSellTime(pItemMallTemplate) == false) {
            if (bShowMessage) {
                Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1421), GameDataDB.StrID(149), ENUM_MessageBoxType.OK);
            }
            return false;
        }
        //=============================
        //    不能無價
        //=============================
        if (pItemMallTemplate.MoneyType == ENUM_MoneyType.ENUM_MoneyType_Priceless) {
            if (bShowMessage) {
                Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1422), GameDataDB.StrID(149), ENUM_MessageBoxType.OK);
            }
            return false;
        }
        return true;
    }

    //===================================
    ///    是否可以獲得禮包內容物
    //===================================
    public bool CheckGiftboxSpace(int itemGUID) {
        S_ItemMall_Tmp pItemMallTemplate = GameDataDB.ItemMallDB.GetData(itemGUID);
        if (pItemMallTemplate == null) {
            Debug.Log(String.Format("無法取得道具樣板 GUID: {0}", itemGUID));
            return false;
        }
        int iCountLimit = 0;
        string iCountLimitString = string.Empty;

        if (pItemMallTemplate.RelationGUID != -1) {
            S_GiftBox_Tmp pGiftTemplate = GameDataDB.GiftBoxDB.GetData(pItemMallTemplate.RelationGUID);
            if (pGiftTemplate == null) {
                Debug.LogError(String.Format("取不到IAP禮包資料,ID:{0}", pItemMallTemplate.RelationGUID));
                return false;
            }
            for (int i = 0; i < pGiftTemplate.Gifts.Count; i++) {
                S_GiftData gift_tmp = pGiftTemplate.Gifts[i];
                if (Mit2DUtility.CheckRewardLimitEnough(gift_tmp.Type, gift_tmp.Count, gift_tmp.ID) == false) {
                    switch (gift_tmp.Type) {
                        case ENUM_GiftType.ENUM_GiftType_ItemmallPoint: {
                                iCountLimit = 10000000;
                                iCountLimitString = GameDataDB.StrID((uint)903);
                                break;
                            }
                        case ENUM_GiftType.ENUM_GiftType_Gold: {
                                iCountLimit = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resGoldMax;
                                iCountLimitString = GameDataDB.StrID((uint)901);
                                if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(GameDefine.USERGUIDE_40)) {
                                    Singleton<GUIUserGuide>.instance.PlayByGUID(GameDefine.USERGUIDE_40);
                                }
                            }
                            break;
                        case ENUM_GiftType.ENUM_GiftType_SP: {
                                iCountLimit = Project2App.instance.roleSystem.GetRoleData().baseRoleData.resSPMax;
                                iCountLimitString = GameDataDB.StrID((uint)902);
                                if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(GameDefine.USERGUIDE_40)) {
                                    Singleton<GUIUserGuide>.instance.PlayByGUID(GameDefine.USERGUIDE_40);
                                }
                            }
                            break;
                        case ENUM_GiftType.ENUM_GiftType_Citizen: {
                                iCountLimit = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen);
                                iCountLimitString = GameDataDB.StrID((uint)909);
                                break;
                            }
                        case ENUM_GiftType.ENUM_GiftType_GachaTicket:
                        case ENUM_GiftType.ENUM_GiftType_Item: {
                                iCountLimit = GameDataDB.ItemMallDB.GetData(gift_tmp.ID).MaxHeap;
                                iCountLimitString = GameDataDB.ItemMallDB.GetData(gift_tmp.ID).Name_CH;
                                break;
                            }
                        case ENUM_GiftType.ENUM_GiftType_EP_STR:
                        case ENUM_GiftType.ENUM_GiftType_EP_AGI:
                        case ENUM_GiftType.ENUM_GiftType_EP_INT:
                        case ENUM_GiftType.ENUM_GiftType_EP_ETC: {
                                iCountLimit = 100000;
                                iCountLimitString = GameDataDB.StrID(1432 + ((int)gift_tmp.Type - (int)ENUM_GiftType.ENUM_GiftType_EP_STR));
                                break;
                            }
                    }
                    string sString = string.Format(GameDataDB.StrID((uint)1451), iCountLimitString, iCountLimit);
                    Singleton<GUIMessageBox>.instance.Show(sString, GameDataDB.StrID((uint)1450), ENUM_MessageBoxType.OK);
                    return false;
                }
            }
        }
        return true;

    }

    //===================================
    //    縮放物件
    //===================================
    public void ScaleButton() {
        switch (m_Type) {
            case ENUM_ItemMallSellType.Goods: {
                    m_GoodsUseButton.enabled = false;
                    m_GoodsBuyButton.enabled = false;
                    iTween.ScaleTo(m_GoodsUseButton.gameObject, iTween.Hash(
                        "x", 1.1f, "y", 1.2f, "time", 0.1f,
                        "easetype", iTween.EaseType.linear));
                    iTween.ScaleTo(m_GoodsBuyButton.gameObject, iTween.Hash(
                        "x", 1.1f, "y", 1.2f, "time", 0.1f,
                        "easetype", iTween.EaseType.linear));
                    break;
                }
            case ENUM_ItemMallSellType.Protect: {
                    m_ProtectBuyButton.enabled = false;
                    iTween.ScaleTo(m_ProtectBuyButton.gameObject, iTween.Hash(
                        "x", 1.1f, "y", 1.2f, "time", 0.1f,
                        "easetype", iTween.EaseType.linear));
                    break;
                }
            case ENUM_ItemMallSellType.IAP: {
                    m_IAPBuyButton.enabled = false;
                    iTween.ScaleTo(m_IAPBuyButton.gameObject, iTween.Hash(
                        "x", 1.1f, "y", 1.2f, "time", 0.1f,
                        "easetype", iTween.EaseType.linear));
                    break;
                }
            case ENUM_ItemMallSellType.Special: {
                    m_GoodsUseButton.enabled = false;
                    m_GoodsBuyButton.enabled = false;
                    m_ProtectBuyButton.enabled = false;
                    break;
                }
            default: {
                    break;
                }
        }
        iTween.ScaleTo(m_DescText.gameObject, iTween.Hash(
            "x", 1.1f, "y", 1.2f, "time", 0.1f,
            "easetype", iTween.EaseType.linear,
            "oncomplete", "OnScaleComplete", "oncompletetarget", this.gameObject));
        OnScaleButtonCompleteRefreshData();
        RefreshDescText();
    }
    public void OnScaleComplete() {
        switch (m_Type) {
            case ENUM_ItemMallSellType.Goods: {
                    iTween.ScaleTo(m_GoodsUseButton.gameObject, iTween.Hash(
                        "x", 1.0f, "y", 1.0f, "time", 0.1f,
                        "easetype", iTween.EaseType.linear));
                    iTween.ScaleTo(m_GoodsBuyButton.gameObject, iTween.Hash(
                        "x", 1.0f, "y", 1.0f, "time", 0.1f,
                        "easetype", iTween.EaseType.linear));
                    break;
                }
            case ENUM_ItemMallSellType.Protect: {
                    iTween.ScaleTo(m_ProtectBuyButton.gameObject, iTween.Hash(
                        "x", 1.0f, "y", 1.0f, "time", 0.1f,
                        "easetype", iTween.EaseType.linear));
                    break;
                }
            case ENUM_ItemMallSellType.IAP: {
                    iTween.ScaleTo(m_IAPBuyButton.gameObject, iTween.Hash(
                        "x", 1.0f, "y", 1.0f, "time", 0.1f,
                        "easetype", iTween.EaseType.linear));
                    break;
                }
            default: {
                    break;
                }
        }
        iTween.ScaleTo(m_DescText.gameObject, iTween.Hash(
            "x", 1.0f, "y", 1.0f, "time", 0.1f,
            "easetype", iTween.EaseType.linear));
    }
    public void OnScaleButtonCompleteRefreshData() {
        switch (m_Type) {
            case ENUM_ItemMallSellType.Goods: {
                    m_GoodsUseButton_Disable.gameObject.SetActive(true);
                    m_GoodsBuyButton_Disable.gameObject.SetActive(true);
                    bool bIsValid = true;
                    int pItemGUID_Global = m_GoodsNowClickDataGUID;
                    S_ItemMall_Tmp pItemMallTemplate = GameDataDB.ItemMallDB.GetData(pItemGUID_Global);
                    if (pItemMallTemplate == null) {
                        bIsValid = false;
                    }
                    else if (pItemMallTemplate.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_NormalItem) {
                        if (!CheckItemMaxHeapCanBuy(pItemGUID_Global, false) || !CheckCanBuy(pItemGUID_Global, false)) {
                            bIsValid = false;
                        }
                    }
                    else {
                        if (!CheckCanBuy(pItemGUID_Global, false)) {
                            bIsValid = false;
                        }
                    }
                    //    存在可以使用或使用的商品，設定購買按鈕可視性
                    if (bIsValid) {
                        m_GoodsUseButton.enabled = true;
                        m_GoodsBuyButton.enabled = true;
                        m_GoodsUseButton_Disable.gameObject.SetActive(false);
                        m_GoodsBuyButton_Disable.gameObject.SetActive(false);
                        m_GoodsBuyText.color = Mit2DUtility.ConvertRGBToColor(212, 197, 175);
                    }
                    else {
                        m_GoodsBuyText.color = Color.white;
                    }
                    break;
                }
            case ENUM_ItemMallSellType.Protect: {
                    m_ProtectBuyButton_Disable.gameObject.SetActive(true);
                    System.TimeSpan timeSpan = Mit2DUtility.RemainTime(Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.protectCD);
                    if (timeSpan.TotalSeconds <= 0) {
                        m_ProtectBuyButton.enabled = true;
                        m_ProtectBuyButton_Disable.gameObject.SetActive(false);
                        m_ProtectBuyText.color = Mit2DUtility.ConvertRGBToColor(212, 197, 175);
                    }
                    else {
                        m_ProtectBuyText.color = Color.white;
                    }
                    break;
                }
            case ENUM_ItemMallSellType.IAP: {
                    m_IAPBuyButton.enabled = true;
                    break;
                }
            default: {
                    break;
                }
        }
    }
    public void RefreshDescText() {
        int pItemGUID_Global = -1;
        switch (m_Type) {
            case ENUM_ItemMallSellType.Goods: {
                    pItemGUID_Global = m_GoodsNowClickDataGUID;
                    break;
                }
            case ENUM_ItemMallSellType.Protect: {
                    pItemGUID_Global = m_ProtectDynamicListController.m_NowClickGUID;
                    break;
                }
            case ENUM_ItemMallSellType.IAP: {
                    pItemGUID_Global = m_IAPNowClickDataGUID;
                    break;
                }
            default: {
                    break;
                }
        }
        if (m_Type == ENUM_ItemMallSellType.Special) {
            m_DescText.UnwrappedText = m_SpecialItemDynamicListController.GetDescription();
        }
        else {
            S_ItemMall_Tmp pItemMallTemplate = GameDataDB.ItemMallDB.GetData(pItemGUID_Global);
            if (pItemMallTemplate == null) {
                return;
            }
            if (pItemMallTemplate.Note_CH != null) {
                m_DescText.UnwrappedText = pItemMallTemplate.Note_CH;
            }
            else {
                m_DescText.UnwrappedText = string.Empty;
            }
        }
        m_DescText.NeedsLayout = true;
        m_DescText.ForceUpdate();
    }

    //==========================================================
    //    "確定關閉按鈕"點選事件
    //==========================================================
    void OnCloseButtonClick(tk2dUIItem uiItem) {
        CloseEX();
    }
    //==========================================================
    //    "分類按鈕"點選事件
    //==========================================================
    void OnTagToggleButtonGroupChange(tk2dUIToggleButtonGroup toggleButtonGroup) {
        if (toggleButtonGroup.SelectedIndex < 0 || toggleButtonGroup.SelectedIndex >= ((int)ENUM_ItemMallSellType.Special + 1)) {
            return;
        }
        for (int c = 0; c < (int)ENUM_ItemMallSellType.Special + 1; c++) {
            if (c != toggleButtonGroup.SelectedIndex) {
                toggleButtonGroup.ToggleBtns[c].transform.Find("Text").GetComponent<TextMesh>().color = Mit2DUtility.ConvertRGBToColor(130, 145, 150);
            }
            else {
                toggleButtonGroup.ToggleBtns[c].transform.Find("Text").GetComponent<TextMesh>().color = Mit2DUtility.ConvertRGBToColor(235, 230, 220);
            }

        }
        m_Type = (ENUM_ItemMallSellType)toggleButtonGroup.SelectedIndex;
        //======================================
        //    商店 UI 根目前分類更新
        //======================================
        RefreshNewDiscountItem();
        //======================================
        //    刷新 New Discount 消息，如果在裡面就從GameData移除
        //======================================
        bool bDataChange = false;
        foreach (int iItemGUID in m_NewDiscountItemList[(int)m_Type].m_ItemGUIDList) {
            Project2App.instance.m_GameDataManager.m_GameSystemData.AddNewDiscountItemMallItem(iItemGUID);
            bDataChange = true;
        }
        m_NewDiscountItemList[(int)m_Type].m_ItemGUIDList.Clear();
        if (bDataChange) {
            //========================================
            //  資料有更動時存檔
            //========================================
            Project2App.instance.m_GameDataManager.SaveData();
        }
        //======================================
        //    重置狀態
        //======================================
        RefreshUIForType();
        RefreshSlotAll();
        if (m_FirstOpen == false) {
            return;
        }
        ScaleButton();
    }
    //==========================================================
    //    股店"使用按鈕"點選事件
    //==========================================================
    void OnGoodsUseButtonClick(tk2dUIItem uiItem) {
        Debug.Log("OnGoodsUseButtonClick()");
    }
    //==========================================================
    //    股店"購買按鈕"點選事件
    //==========================================================
    void OnGoodsBuyButtonClick(tk2dUIItem uiItem) {

        int itemGUID = m_GoodsNowClickDataGUID;
        S_ItemMall_Tmp pItemMallTemplate = GameDataDB.ItemMallDB.GetData(itemGUID);
        if (pItemMallTemplate == null) {
            return;
        }

        if (pItemMallTemplate.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_NormalItem) {
            if (!CheckItemMaxHeapCanBuy(itemGUID, true)) {
                return;
            }
        }
        //資源
        int iHeapNow = 0;
        S_ItemData pItemData = Project2App.instance.roleSystem.GetRoleData().GetItemData_ByItemDBFID(pItemMallTemplate.GetGUID());
        if (pItemData != null) {
            iHeapNow += pItemData.count;
        }
        int iPriceNow = pItemMallTemplate.Price;
        if (pItemMallTemplate.DiscountPrice != -1) {
            iPriceNow = pItemMallTemplate.DiscountPrice;
        }
        //    加上之後超過最大值
        if (pItemMallTemplate.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_NormalItem &&
            pItemMallTemplate.MaxHeap > 0 && iHeapNow + pItemMallTemplate.Count > pItemMallTemplate.MaxHeap) {
            string sString = string.Format(GameDataDB.StrID((uint)1408), pItemMallTemplate.Name_CH, pItemMallTemplate.MaxHeap);
            Singleton<GUIMessageBox>.instance.Show(sString, GameDataDB.StrID((uint)181), ENUM_MessageBoxType.OK);
            return;
        }
        if (!CheckGiftboxSpace(itemGUID)) {
            return;
        }
        switch (pItemMallTemplate.MoneyType) {
            case ENUM_MoneyType.ENUM_MoneyType_Gold: {
                    OnBuyGoodsUseGold();
                    break;
                }
            case ENUM_MoneyType.ENUM_MoneyType_SP: {
                    OnBuyGoodsUseSoul();
                    break;
                }
            case ENUM_MoneyType.ENUM_MoneyType_Coupon: {
                    break;
                }
            case ENUM_MoneyType.ENUM_MoneyType_Cash: {
                    break;
                }
            case ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint: {
                    OnBuyGoodsUseGem();
                    break;
                }
            default: {
                    break;
                }
        }
    }
    protected void OnBuyGoodsOKClick(tk2dUIItem uiItem) {
        int itemGUID = m_GoodsNowClickDataGUID;

        S_ItemMall_Tmp pItemMallTemplate = GameDataDB.ItemMallDB.GetData(itemGUID);
        if (pItemMallTemplate == null) {
            return;
        }
        JsonSlot_ItemMall.ItemMallBuy(itemGUID, 1, 0, 0, 0, 0);
    }
    private void OnBuyGoodsUseGold() {
        int itemGUID = m_GoodsNowClickDataGUID;

        S_ItemMall_Tmp pItemMallTemplate = GameDataDB.ItemMallDB.GetData(itemGUID);
        if (pItemMallTemplate == null) {
            return;
        }
        if (pItemMallTemplate.MoneyType != ENUM_MoneyType.ENUM_MoneyType_Gold) {
            return;
        }

        int iPriceNow = pItemMallTemplate.Price;
        if (pItemMallTemplate.DiscountPrice != -1) {
            iPriceNow = pItemMallTemplate.DiscountPrice;
        }

        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold >= iPriceNow) {
            Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(103), (string.Empty)));
            Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1409), iPriceNow, Mit2DUtility.GetMoneyStringByType(pItemMallTemplate.MoneyType), pItemMallTemplate.Name_CH));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnBuyGoodsOKClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
        }
        else {
            int iLackValue = iPriceNow - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
            Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(1403));
            int iNeedITEM = 0;
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, iLackValue, ref iNeedITEM);

            Singleton<GUIItemMallConfirmBox>.instance.SetMessage(
                string.Format(GameDataDB.StrID(1510), iLackValue, Mit2DUtility.GetMoneyStringByType(pItemMallTemplate.MoneyType),
                iNeedITEM, GameDataDB.StrID(903), pItemMallTemplate.Name_CH));
            Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnBuyGoldGoodsByGemOKClick);
            Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, iNeedITEM);
        }
    }
    private void OnBuyGoldGoodsByGemOKClick(tk2dUIItem uiItem) {
        int itemGUID = m_GoodsNowClickDataGUID;

        S_ItemMall_Tmp pItemMallTemplate = GameDataDB.ItemMallDB.GetData(itemGUID);
        if (pItemMallTemplate == null) {
            return;
        }
        if (pItemMallTemplate.MoneyType != ENUM_MoneyType.ENUM_MoneyType_Gold) {
            return;
        }
        int iPriceNow = pItemMallTemplate.Price;
        if (pItemMallTemplate.DiscountPrice != -1) {
            iPriceNow = pItemMallTemplate.DiscountPrice;
        }
        int iLackValue = iPriceNow - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
        int iNeedITEM = 0;
        C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Gold, iLackValue, ref iNeedITEM);
        int iItemCount = iNeedITEM;
        if (iItemCount > 0) {
            if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < iItemCount) {
                Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
                Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
                Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnGoToIAPOKClick);
                Singleton<GUIOKCancelBox>.instance.OpenEX();
            }
            else {
                Project2App.instance.m_ItemMallManager.AddUseDataAndItemMallBuy(2400, 1, itemGUID, iLackValue, ENUM_ItemMallUseType.ItemMallBuyGoldGoods);
            }
        }
    }
    private void OnBuyGoodsUseSoul() {
        int itemGUID = m_GoodsNowClickDataGUID;

        S_ItemMall_Tmp pItemMallTemplate = GameDataDB.ItemMallDB.GetData(itemGUID);
        if (pItemMallTemplate == null) {
            return;
        }
        if (pItemMallTemplate.MoneyType != ENUM_MoneyType.ENUM_MoneyType_SP) {
            return;
        }

        int iPriceNow = pItemMallTemplate.Price;
        if (pItemMallTemplate.DiscountPrice != -1) {
            iPriceNow = pItemMallTemplate.DiscountPrice;
        }

        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.sp >= iPriceNow) {
            Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(103), (string.Empty)));
            Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1409), iPriceNow, Mit2DUtility.GetMoneyStringByType(pItemMallTemplate.MoneyType), pItemMallTemplate.Name_CH));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnBuyGoodsOKClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
        }
        else {
            int iLackValue = iPriceNow - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp;
            Singleton<GUIItemMallConfirmBox>.instance.SetTitle(GameDataDB.StrID(1403));
            int iNeedITEM = 0;
            C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_SP, iLackValue, ref iNeedITEM);

            Singleton<GUIItemMallConfirmBox>.instance.SetMessage(
                string.Format(GameDataDB.StrID(1510), iLackValue, Mit2DUtility.GetMoneyStringByType(pItemMallTemplate.MoneyType),
                iNeedITEM, GameDataDB.StrID(903), pItemMallTemplate.Name_CH));
            Singleton<GUIItemMallConfirmBox>.instance.SetOKButtonOnClick(OnBuySoulGoodsByGemOKClick);
            Singleton<GUIItemMallConfirmBox>.instance.CustomOpen(true, ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint, iNeedITEM);
        }
    }
    private void OnBuySoulGoodsByGemOKClick(tk2dUIItem uiItem) {
        int itemGUID = m_GoodsNowClickDataGUID;

        S_ItemMall_Tmp pItemMallTemplate = GameDataDB.ItemMallDB.GetData(itemGUID);
        if (pItemMallTemplate == null) {
            return;
        }
        if (pItemMallTemplate.MoneyType != ENUM_MoneyType.ENUM_MoneyType_SP) {
            return;
        }

        int iPriceNow = pItemMallTemplate.Price;
        if (pItemMallTemplate.DiscountPrice != -1) {
            iPriceNow = pItemMallTemplate.DiscountPrice;
        }
        int iLackValue = iPriceNow - Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp;
        int iNeedITEM = 0;
        C_RoleDataEx.GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_SP, iLackValue, ref iNeedITEM);
        int iItemCount = iNeedITEM;
        if (iItemCount > 0) {
            if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < iItemCount) {
                Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
                Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
                Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnGoToIAPOKClick);
                Singleton<GUIOKCancelBox>.instance.OpenEX();
            }
            else {
                Project2App.instance.m_ItemMallManager.AddUseDataAndItemMallBuy(2401, 1, itemGUID, iLackValue, ENUM_ItemMallUseType.ItemMallBuySoulGoods);
            }
        }
    }

    private void OnBuyGoodsUseGem() {
        int itemGUID = m_GoodsNowClickDataGUID;

        S_ItemMall_Tmp pItemMallTemplate = GameDataDB.ItemMallDB.GetData(itemGUID);
        if (pItemMallTemplate == null) {
            return;
        }

        if (pItemMallTemplate.MoneyType != ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint) {
            return;
        }

        int iPriceNow = pItemMallTemplate.Price;
        if (pItemMallTemplate.DiscountPrice != -1) {
            iPriceNow = pItemMallTemplate.DiscountPrice;
        }

        if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() >= iPriceNow) {
            Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(103), (string.Empty)));
            Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1409), iPriceNow, Mit2DUtility.GetMoneyStringByType(pItemMallTemplate.MoneyType), pItemMallTemplate.Name_CH));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnBuyGoodsOKClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
        }
        else {
            Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
            Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnGoToIAPOKClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
        }
    }
    //==========================================================
    //    護盾"購買按鈕"點選事件
    //==========================================================
    void OnProtectBuyButtonClick(tk2dUIItem uiItem) {
        int itemGUID = m_ProtectDynamicListController.m_NowClickGUID;
        S_ItemMall_Tmp pItemMallTemplate = GameDataDB.ItemMallDB.GetData(itemGUID);
        if (pItemMallTemplate == null) {
            return;
        }
        TimeSpan ts = Mit2DUtility.RemainTime(Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.protectCD);
        if (ts.TotalSeconds > 0) {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID( 1418), GameDataDB.StrID(149), ENUM_MessageBoxType.OK);
            return;
        }
        if (!CheckCanBuy(itemGUID, true)) {
            return;
        }
        int iPriceNow = pItemMallTemplate.Price;
        if (pItemMallTemplate.DiscountPrice != -1) {
            iPriceNow = pItemMallTemplate.DiscountPrice;
        }
        if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() >= iPriceNow) {
            Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(103), (string.Empty)));
            Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1409), iPriceNow, Mit2DUtility.GetMoneyStringByType(pItemMallTemplate.MoneyType), pItemMallTemplate.Name_CH));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnProtectBuyOKClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
        }
        else {
            Singleton<GUIOKCancelBox>.instance.SetTitle(string.Format(GameDataDB.StrID(144)));
            Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(1419)));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnGoToIAPOKClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
        }

    }
    protected void OnProtectBuyOKClick(tk2dUIItem uiItem) {
        int itemGUID = m_ProtectDynamicListController.m_NowClickGUID;
        S_ItemMall_Tmp pItemMallTemplate = GameDataDB.ItemMallDB.GetData(itemGUID);
        if (pItemMallTemplate == null) {
            return;
        }
        JsonSlot_ItemMall.ItemMallBuy(itemGUID, 1, 0, 0, 0, 0);
    }
    public void OnGoToIAPOKClick(tk2dUIItem uiItem) {
        GoToIAP();
    }
    public void GoToIAP() {
        m_TagToggleButtonGroup.SelectedIndex = (int)ENUM_ItemMallSellType.IAP;

        if (m_WaitCloseUIList.Count > 0) {
            foreach (var s in m_WaitCloseUIList) {
                s.Close();
            }
            m_WaitCloseUIList.Clear();
        }
        //=================================================
        //    未開啟過
        //=================================================
        if (!this.gameObject.activeInHierarchy) {
            OpenEX();
        }
    }
    public void GoToGoods(int index = -1) {
        if (index < 0) {
            return;
        }
        //=================================================
        //    收集資料
        //=================================================
        CollectItemMallData();
        //=================================================
        //    過慮IAP繳閃者
        //=================================================
        FilterIAPData();
        //=================================================
        //    過慮不能被顯示的道具
        //=================================================
        RefreshItemMallData();
        S_ItemMall_Tmp itemMallTmp = m_ItemMallData[(int)ENUM_ItemMallSellType.Goods].m_TempShowData[index];
        GoToItem(itemMallTmp);
        
        m_TagToggleButtonGroup.SelectedIndex = (int)ENUM_ItemMallSellType.Goods;

        if (m_WaitCloseUIList.Count > 0) {
            foreach (var s in m_WaitCloseUIList) {
                s.Close();
            }
            m_WaitCloseUIList.Clear();
        }
        //=================================================
        //    未開啟過
        //=================================================
        if (!this.gameObject.activeInHierarchy) {
            OpenEX();
        }
    }
    public void GoToItem(S_ItemMall_Tmp itemMallTmp) {
        //===================================
        //    先收集商店有這道具的類別可以自動判讀類型去開啟分類
        //===================================
        bool bFound = false;
        int iTypeIndex;
        //=================================================
        //    收集資料
        //=================================================
        CollectItemMallData();
        //=================================================
        //    過慮IAP繳閃者
        //=================================================
        FilterIAPData();
        //=================================================
        //    過慮不能被顯示的道具
        //=================================================
        RefreshItemMallData();
        //===================================
        //    Find Index
        //===================================
        for (iTypeIndex = 0; iTypeIndex < (int)ENUM_ItemMallSellType.Special + 1; iTypeIndex++) {
            for (int i = 0; i < m_ItemMallData[iTypeIndex].m_CollectData.Count; i++) {
                if (itemMallTmp.GetGUID() == m_ItemMallData[iTypeIndex].m_CollectData[i].GetGUID()) {
                    bFound = true;
                    break;
                }
            }
            if (bFound) {
                break;
            }
        }
        if (iTypeIndex >= (int)ENUM_ItemMallSellType.Special + 1) {
            iTypeIndex = 0;
        }
        m_TagToggleButtonGroup.SelectedIndex = iTypeIndex;
        RefreshSlotAll();
        switch ((ENUM_ItemMallSellType)iTypeIndex) {
            case ENUM_ItemMallSellType.IAP: {
                    ScrollIAPSlot(itemMallTmp);
                    break;
                }
            case ENUM_ItemMallSellType.Goods: {
                    ScrollGoodsSlot(itemMallTmp);
                    break;
                }
            default: {
                    Mit2DUtility.DebugErrorLogForUnityEditor("GoToItem Type 錯誤");
                    break;
                }
        }
        if (m_WaitCloseUIList.Count > 0) {
            foreach (var s in m_WaitCloseUIList) {
                s.Close();
            }
            m_WaitCloseUIList.Clear();
        }
        //=================================================
        //    未開啟過
        //=================================================
        if (!this.gameObject.activeInHierarchy) {
            OpenEX();
        }
    }

    public void OnGoToIAPCancelClick(tk2dUIItem uiItem) {
        m_WaitCloseUIList.Clear();
    }

    //==========================================================
    //    IAP "購買按鈕"點選事件
    //==========================================================
    void OnIAPBuyButtonClick(tk2dUIItem uiItem) {
        Debug.Log("OnIAPBuyButtonClick()");
        int itemGUID = m_IAPNowClickDataGUID;

        if (m_CDTime_IAP > System.DateTime.UtcNow) {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3565), GameDataDB.StrID(3564), ENUM_MessageBoxType.OK);
            return;
        }

        S_ItemMall_Tmp pItemMallTemplate = GameDataDB.ItemMallDB.GetData(itemGUID);
        if (pItemMallTemplate == null) {
            return;
        }

        //========================================
        //  記錄 DA 資料
        //========================================        
        Dictionary<String, System.Object> pParameters = new Dictionary<string, object>();
        pParameters.Add("Item", pItemMallTemplate.Name_EN);
        Project2App.instance.m_TalkingDataManager.OnEvent("ClickIAPBuyButton", pParameters);

        if (!CheckCanBuy(itemGUID, true)) {
            return;
        }
        if (!CheckGiftboxSpace(itemGUID)) {
            return;
        }
        Project2App.instance.itemmallSystem.DoPayment(ENUM_PaymentType.Normal, itemGUID);

        m_CDTime_IAP = System.DateTime.UtcNow;
        m_CDTime_IAP = m_CDTime_IAP.AddSeconds(10); //十秒之內強制玩家停留
    }

    [Serializable]
    public class GoodsDynamicListController : DynamicListController {
        public tk2dSprite m_Arrow_L;
        public tk2dSprite m_Arrow_R;
        public int m_NowClickDataIndex { get; private set; }
        public int m_NowClickDataGUID { get; private set; }

        public List<cUI_ItemMallGoodsSlot> m_SlotList = new List<cUI_ItemMallGoodsSlot>();
        public List<S_ItemMall_Tmp> m_DisplayData = new List<S_ItemMall_Tmp>();
        //============================================
        //    初始化
        //============================================
        public GoodsDynamicListController() {
            m_NowClickDataIndex = 0;
            m_NowClickDataGUID = -1;
        }
        //============================================
        //  以外部指定 GUID方式初始化起始值
        //============================================
        public void InitClickGUID() {
            //============================================
            //  沒有顯示資料不作事情
            //============================================
            if (m_DisplayData == null || m_DisplayData.Count == 0) {
                return;
            }
            //============================================
            //    確保顯示值範圍
            //============================================
            if (m_NowClickDataIndex >= m_DisplayData.Count) {
                m_NowClickDataIndex = 0;
            }
            //============================================
            //    初始化資料GUID
            //============================================
            S_ItemMall_Tmp pItemMallTemplate = m_DisplayData[m_NowClickDataIndex];
            if (pItemMallTemplate == null) {
                return;
            }
            m_NowClickDataGUID = pItemMallTemplate.GetGUID();
        }
        //============================================
        //    取得要顯示的物品總數
        //============================================
        public override int GetDisplayDataCount() {
            return (m_DisplayData.Count);
        }

        public override void CreateListGraphics() {
            base.CreateListGraphics();
            int iIndex = 0;
            foreach (Transform trans in m_UnusedContentItems) {
                //===================================
                //  建立出介面元件處理類別存在陣列
                //===================================
                cUI_ItemMallGoodsSlot pSlot = new cUI_ItemMallGoodsSlot();
                pSlot.Init(trans.gameObject);
                //===================================
                //  註冊按下事件
                //===================================
                pSlot.m_Base.OnClickUIItem += OnSlotButtonClick;
                m_SlotList.Add(pSlot);
                ++iIndex;
            }
        }

        protected override void CustomizeListObject(Transform contentRoot, int itemId) {
            base.CustomizeListObject(contentRoot, itemId);
            int iIndex = m_SlotList.FindIndex((cUI_ItemMallGoodsSlot r) => { return r.m_Base.transform.Equals(contentRoot); });
            if (iIndex < 0) {
                return;
            }
            m_SlotList[iIndex].SetData(m_DisplayData[itemId]);
            m_SlotList[iIndex].m_SelectContent.SetActive(false);
            if (m_NowClickDataIndex != -1 && itemId == m_NowClickDataIndex) {
                m_SlotList[iIndex].m_SelectContent.SetActive(true);
            }
        }

        protected override void ClearListObject(Transform contentRoot) {
            base.ClearListObject(contentRoot);
            int iIndex = m_SlotList.FindIndex((cUI_ItemMallGoodsSlot r) => { return r.m_Base.transform.Equals(contentRoot); });
            if (iIndex < 0) {
                return;
            }
            m_SlotList[iIndex].SetEmpty();
        }

        public override void UpdateListGraphics() {
            base.UpdateListGraphics();
            m_Arrow_L.gameObject.SetActive(true);
            m_Arrow_R.gameObject.SetActive(true);
            if (m_ScrollableArea.ContentLength <= m_ScrollableArea.VisibleAreaLength) {
                m_Arrow_L.gameObject.SetActive(false);
                m_Arrow_R.gameObject.SetActive(false);
            }
            else {
                if (m_ScrollableArea.Value <= 0) {
                    m_Arrow_L.gameObject.SetActive(false);
                }
                else if (m_ScrollableArea.Value >= 1) {
                    m_Arrow_R.gameObject.SetActive(false);
                }
            }
        }

        public void SetClickIndex(int index) {
            //============================================
            //    同步資訊
            //============================================
            m_NowClickDataIndex = index;
            //============================================
            //    捲動 UI
            //============================================
            m_ScrollableArea.Value = (float)(index + 1) / (float)m_DisplayData.Count;
        }

        //==========================================================
        //    刷新目前選擇
        //==========================================================
        private void RefreshSelectContent() {
            //============================================
            //  沒有顯示資料不作事情
            //============================================
            if (m_DisplayData == null || m_DisplayData.Count == 0) {
                return;
            }
            //============================================
            //    確保顯示值範圍
            //============================================
            if (m_NowClickDataIndex >= m_DisplayData.Count) {
                m_NowClickDataIndex = 0;
            }
            S_ItemMall_Tmp pItemMallTemplate = m_DisplayData[m_NowClickDataIndex];
            if (pItemMallTemplate == null) {
                return;
            }
            int iIndex = m_SlotList.FindIndex((cUI_ItemMallGoodsSlot r) => {
                return r.m_GUID.Equals(pItemMallTemplate.GetGUID());
            });
            if (iIndex < 0 || iIndex >= m_SlotList.Count) {
                return;
            }
            foreach (cUI_ItemMallGoodsSlot pSlot in m_SlotList) {
                pSlot.m_SelectContent.SetActive(false);
            }
            m_SlotList[iIndex].m_SelectContent.SetActive(true);
        }
        //==========================================================
        //    觸發按鈕被按下
        //==========================================================
        protected void OnSlotButtonClick(tk2dUIItem uiItem) {
            //initial
            int c = 0;
            int fReturnKey = -1;
            foreach (Transform trans in m_CachedContentItems) {
                if (uiItem.transform.IsChildOf(trans)) {
                    fReturnKey = c;
                    break;
                }
                c++;
            }
            m_NowClickDataIndex = m_FirstCachedItem + fReturnKey;
            if (m_NowClickDataIndex < 0 || m_NowClickDataIndex >= m_DisplayData.Count) {
                return;
            }
            S_ItemMall_Tmp pItemMallTemplate = m_DisplayData[m_NowClickDataIndex];
            if (pItemMallTemplate == null) {
                return;
            }
            m_NowClickDataGUID = pItemMallTemplate.GetGUID();
            RefreshSelectContent();
            Singleton<GUIItemMall>.instance.ScaleButton();
        }
    }
    [Serializable]
    public class ProtectDynamicListController : DynamicListController {
        public tk2dSprite m_Arrow_L;
        public tk2dSprite m_Arrow_R;
        public int m_NowClickID { get; private set; }
        public int m_NowClickGUID { get; private set; }
        //===============================
        //    List item
        //===============================
        public List<cUI_ItemMallProtectSlot> m_SlotList = new List<cUI_ItemMallProtectSlot>();
        public List<S_ItemMall_Tmp> m_DisplayData = new List<S_ItemMall_Tmp>();
        //============================================
        //    初始化
        //============================================
        public ProtectDynamicListController() {
            m_NowClickID = 0;
            m_NowClickGUID = -1;
        }
        //============================================
        //  以外部指定 GUID方式初始化起始值
        //============================================
        public void InitClickGUID() {
            //============================================
            //  沒有顯示資料不作事情
            //============================================
            if (m_DisplayData == null || m_DisplayData.Count == 0) {
                return;
            }
            //============================================
            //    確保顯示值範圍
            //============================================
            if (m_NowClickID >= m_DisplayData.Count) {
                m_NowClickID = 0;
            }
            //============================================
            //    初始化資料GUID
            //============================================
            S_ItemMall_Tmp pItemMallTemplate = m_DisplayData[m_NowClickID];
            if (pItemMallTemplate == null) {
                return;
            }
            m_NowClickGUID = pItemMallTemplate.GetGUID();
        }
        //============================================
        //    取得要顯示的物品總數
        //============================================
        public override int GetDisplayDataCount() {
            return (m_DisplayData.Count);
        }

        public override void CreateListGraphics() {
            base.CreateListGraphics();
            int iIndex = 0;
            foreach (Transform trans in m_UnusedContentItems) {
                //===================================
                //  建立出介面元件處理類別存在陣列
                //===================================
                cUI_ItemMallProtectSlot pSlot = new cUI_ItemMallProtectSlot();
                pSlot.Init(trans.gameObject);
                //===================================
                //  註冊按下事件
                //===================================
                pSlot.m_Base.OnClickUIItem += OnSlotButtonClick;
                m_SlotList.Add(pSlot);
                ++iIndex;
            }
        }

        protected override void CustomizeListObject(Transform contentRoot, int itemId) {
            base.CustomizeListObject(contentRoot, itemId);
            int iIndex = m_SlotList.FindIndex((cUI_ItemMallProtectSlot r) => { return r.m_Base.transform.Equals(contentRoot); });
            if (iIndex < 0) {
                return;
            }
            m_SlotList[iIndex].SetData(m_DisplayData[itemId]);
            m_SlotList[iIndex].m_SelectContent.SetActive(false);
            if (m_NowClickID != -1 && itemId == m_NowClickID) {
                m_SlotList[iIndex].m_SelectContent.SetActive(true);
            }
        }

        protected override void ClearListObject(Transform contentRoot) {
            base.ClearListObject(contentRoot);
            int iIndex = m_SlotList.FindIndex((cUI_ItemMallProtectSlot r) => { return r.m_Base.transform.Equals(contentRoot); });
            if (iIndex < 0) {
                return;
            }
            m_SlotList[iIndex].SetEmpty();
        }

        public override void UpdateListGraphics() {
            base.UpdateListGraphics();
            m_Arrow_L.gameObject.SetActive(true);
            m_Arrow_R.gameObject.SetActive(true);
            if (m_ScrollableArea.ContentLength <= m_ScrollableArea.VisibleAreaLength) {
                m_Arrow_L.gameObject.SetActive(false);
                m_Arrow_R.gameObject.SetActive(false);
            }
            else {
                if (m_ScrollableArea.Value <= 0) {
                    m_Arrow_L.gameObject.SetActive(false);
                }
                else if (m_ScrollableArea.Value >= 1) {
                    m_Arrow_R.gameObject.SetActive(false);
                }
            }
        }

        public void SetClickIndex(int index) {
            //============================================
            //    同步資訊
            //============================================
            m_NowClickID = index;
            //============================================
            //    捲動 UI
            //============================================
            m_ScrollableArea.Value = (float)(index + 1) / (float)m_DisplayData.Count;
        }

        //==========================================================
        //    刷新目前選擇
        //==========================================================
        private void RefreshSelectContent() {
            //============================================
            //  沒有顯示資料不作事情
            //============================================
            if (m_DisplayData == null || m_DisplayData.Count == 0) {
                return;
            }
            //============================================
            //    確保顯示值範圍
            //============================================
            if (m_NowClickID >= m_DisplayData.Count) {
                m_NowClickID = 0;
            }
            S_ItemMall_Tmp pItemMallTemplate = m_DisplayData[m_NowClickID];
            if (pItemMallTemplate == null) {
                return;
            }
            int iIndex = m_SlotList.FindIndex((cUI_ItemMallProtectSlot r) => {
                return r.m_GUID.Equals(pItemMallTemplate.GetGUID());
            });
            if (iIndex < 0 || iIndex >= m_SlotList.Count) {
                return;
            }
            foreach (cUI_ItemMallProtectSlot pSlot in m_SlotList) {
                pSlot.m_SelectContent.SetActive(false);
            }
            m_SlotList[iIndex].m_SelectContent.SetActive(true);
        }
        //==========================================================
        //    觸發按鈕被按下
        //==========================================================
        protected void OnSlotButtonClick(tk2dUIItem uiItem) {
            //initial
            int c = 0;
            int fReturnKey = -1;
            foreach (Transform trans in m_CachedContentItems) {
                if (uiItem.transform.IsChildOf(trans)) {
                    fReturnKey = c;
                    break;
                }
                c++;
            }
            m_NowClickID = m_FirstCachedItem + fReturnKey;
            if (m_NowClickID < 0 || m_NowClickID >= m_DisplayData.Count) {
                return;
            }
            S_ItemMall_Tmp pItemMallTemplate = m_DisplayData[m_NowClickID];
            if (pItemMallTemplate == null) {
                return;
            }
            m_NowClickGUID = pItemMallTemplate.GetGUID();
            RefreshSelectContent();
            Singleton<GUIItemMall>.instance.ScaleButton();
        }
    }
    //===============================
    //    IAP
    //===============================
    [Serializable]
    public class IAPDynamicListController : DynamicListController {
        public tk2dSprite m_Arrow_L;
        public tk2dSprite m_Arrow_R;
        public int m_NowClickID { get; private set; }
        public int m_NowClickGUID { get; private set; }
        //===============================
        //    List item
        //===============================
        public List<cUI_ItemMallIAPSlot> m_SlotList = new List<cUI_ItemMallIAPSlot>();
        public List<S_ItemMall_Tmp> m_DisplayData = new List<S_ItemMall_Tmp>();
        //============================================
        //    初始化
        //============================================
        public IAPDynamicListController() {
            m_NowClickID = 0;
            m_NowClickGUID = -1;
        }
        //============================================
        //  以外部指定 GUID方式初始化起始值
        //============================================
        public void InitClickGUID() {
            //============================================
            //  沒有顯示資料不作事情
            //============================================
            if (m_DisplayData == null || m_DisplayData.Count == 0) {
                return;
            }
            //============================================
            //    確保顯示值範圍
            //============================================
            if (m_NowClickID >= m_DisplayData.Count) {
                m_NowClickID = 0;
            }
            //============================================
            //    初始化資料GUID
            //============================================
            S_ItemMall_Tmp pItemMallTemplate = m_DisplayData[m_NowClickID];
            if (pItemMallTemplate == null) {
                return;
            }
            m_NowClickGUID = pItemMallTemplate.GetGUID();
        }
        //============================================
        //    取得要顯示的物品總數
        //============================================
        public override int GetDisplayDataCount() {
            return (m_DisplayData.Count);
        }

        public override void CreateListGraphics() {
            base.CreateListGraphics();
            int iIndex = 0;
            foreach (Transform trans in m_UnusedContentItems) {
                //===================================
                //  建立出介面元件處理類別存在陣列
                //===================================
                cUI_ItemMallIAPSlot pSlot = new cUI_ItemMallIAPSlot();
                pSlot.Init(trans.gameObject);
                //===================================
                //  註冊按下事件
                //===================================
                pSlot.m_Base.OnClickUIItem += OnSlotButtonClick;
                m_SlotList.Add(pSlot);
                ++iIndex;
            }
        }

        protected override void CustomizeListObject(Transform contentRoot, int itemId) {
            base.CustomizeListObject(contentRoot, itemId);
            int iIndex = m_SlotList.FindIndex((cUI_ItemMallIAPSlot r) => { return r.m_Base.transform.Equals(contentRoot); });
            if (iIndex < 0) {
                return;
            }
            m_SlotList[iIndex].SetData(m_DisplayData[itemId]);
            m_SlotList[iIndex].m_SelectContent.SetActive(false);
            if (m_NowClickID != -1 && itemId == m_NowClickID) {
                m_SlotList[iIndex].m_SelectContent.SetActive(true);
            }
        }

        protected override void ClearListObject(Transform contentRoot) {
            base.ClearListObject(contentRoot);
            int iIndex = m_SlotList.FindIndex((cUI_ItemMallIAPSlot r) => { return r.m_Base.transform.Equals(contentRoot); });
            if (iIndex < 0) {
                return;
            }
            m_SlotList[iIndex].SetEmpty();
        }

        public override void UpdateListGraphics() {
            base.UpdateListGraphics();
            m_Arrow_L.gameObject.SetActive(true);
            m_Arrow_R.gameObject.SetActive(true);
            if (m_ScrollableArea.ContentLength <= m_ScrollableArea.VisibleAreaLength) {
                m_Arrow_L.gameObject.SetActive(false);
                m_Arrow_R.gameObject.SetActive(false);
            }
            else {
                if (m_ScrollableArea.Value <= 0) {
                    m_Arrow_L.gameObject.SetActive(false);
                }
                else if (m_ScrollableArea.Value >= 1) {
                    m_Arrow_R.gameObject.SetActive(false);
                }
            }
        }

        //==========================================================
        //    刷新目前選擇
        //==========================================================
        private void RefreshSelectContent() {
            //============================================
            //  沒有顯示資料不作事情
            //============================================
            if (m_DisplayData == null || m_DisplayData.Count == 0) {
                return;
            }
            //============================================
            //    確保顯示值範圍
            //============================================
            if (m_NowClickID >= m_DisplayData.Count) {
                m_NowClickID = 0;
            }
            S_ItemMall_Tmp pItemMallTemplate = m_DisplayData[m_NowClickID];
            if (pItemMallTemplate == null) {
                return;
            }
            int iIndex = m_SlotList.FindIndex((cUI_ItemMallIAPSlot r) => {
                return r.m_GUID.Equals(pItemMallTemplate.GetGUID());
            });
            if (iIndex < 0 || iIndex >= m_SlotList.Count) {
                return;
            }
            foreach (cUI_ItemMallIAPSlot pSlot in m_SlotList) {
                pSlot.m_SelectContent.SetActive(false);
            }
            m_SlotList[iIndex].m_SelectContent.SetActive(true);
        }
        //==========================================================
        //    觸發按鈕被按下
        //==========================================================
        protected void OnSlotButtonClick(tk2dUIItem uiItem) {
            //initial
            int c = 0;
            int fReturnKey = -1;
            foreach (Transform trans in m_CachedContentItems) {
                if (uiItem.transform.IsChildOf(trans)) {
                    fReturnKey = c;
                    break;
                }
                c++;
            }
            m_NowClickID = m_FirstCachedItem + fReturnKey;
            if (m_NowClickID < 0 || m_NowClickID >= m_DisplayData.Count) {
                return;
            }
            S_ItemMall_Tmp pItemMallTemplate = m_DisplayData[m_NowClickID];
            if (pItemMallTemplate == null) {
                return;
            }
            m_NowClickGUID = pItemMallTemplate.GetGUID();
            RefreshSelectContent();
            Singleton<GUIItemMall>.instance.ScaleButton();
        }
    }
}
