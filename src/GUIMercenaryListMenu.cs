/*
 * Slides a mercenary list panel up into the guild menu and back down, and hires the selected
 * mercenary into the selected slot. Awake builds the pooled list graphics once and keeps a
 * reference to the guild system's mercenary list. Each Open refreshes that data, copies and sorts
 * it by cost, and hands the copy to the list controller for display. Selection lives in the list
 * controller, while the target slot and the hiring go through GUIGuildMenu's mercenary view.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

[Prefab("Prefabs/HUD/Menu/MercenryListMenu")]
public class GUIMercenaryListMenu : Singleton<GUIMercenaryListMenu>
{
    public tk2dUIItem m_CloseButton;
    public tk2dUIItem m_AddButton;
    public tk2dSprite m_AddButtonDisableSprite;

    private tk2dCamera m_tk2dCamera;
    /// <summary>
    /// Local y where the panel rests when hidden, set to minus half the camera's native height;
    /// Close snaps back here.
    /// </summary>
    private float m_StartY;

    public MercenaryListDynamicListController m_MercenaryListDynamicListController;

    private List<MercenaryData> m_MercenaryList = new List<MercenaryData>();


    Vector2[] m_MiniSize = new Vector2[3];
    Vector3[] m_MiniStartLocalPosForMiddleCenterAnchor = new Vector3[3];
    Vector3[] m_MiniStartLocalPosForLowerCenterAnchor = new Vector3[3];
    protected virtual void Awake()
    {
        InitPos();
        m_tk2dCamera = Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<tk2dCamera>();
        Vector2 tmpNativeResolution = m_tk2dCamera.NativeResolution;
        m_StartY = -(tmpNativeResolution.y / 2);

        // Slot objects are created once here; later opens only refill them.
        m_MercenaryListDynamicListController.CreateListGraphics();

        m_MercenaryList = Project2App.instance.m_GuildSystem.m_MercenaryDataList;

        Vector3 localPos;
        localPos = gameObject.transform.localPosition;
        localPos.y = m_StartY;
        gameObject.transform.localPosition = localPos;

    }

    private void Start()
    {
        m_CloseButton.OnClickUIItem += OnCloseButtonClick;
        m_AddButton.OnClickUIItem += OnAddButtonClick;
    }

    private void Update()
    {
        // Forces a re-layout of each visible slot's role name every frame and skips inactive
        // slots.
        for (int i = 0; i < m_MercenaryListDynamicListController.m_SlotList.Count; ++i)
        {
            cUI_GuildMercenaryListSlot slot = m_MercenaryListDynamicListController.m_SlotList[i];
            if (!slot.gameObject.activeInHierarchy)
                continue;
            slot.m_RoleName.NeedsLayout = true;
            slot.m_RoleName.ForceUpdate();
        }
    }

    private void OnEnable()
    {
        // Subscribing on enable and unsubscribing on disable keeps a single scroll handler
        // attached while the panel is active.
        m_MercenaryListDynamicListController.m_ScrollableArea.OnScroll += m_MercenaryListDynamicListController.OnScroll;
    }

    private void OnDisable()
    {
        m_MercenaryListDynamicListController.m_ScrollableArea.OnScroll -= m_MercenaryListDynamicListController.OnScroll;
    }

    public void Show(bool moveIn)
    {
        float endLocalPosY = 0.0f;
        if (moveIn)
        {
            // Slides to the y of the guild menu's reference object over 0.15 seconds while Open
            // refreshes the list.
            endLocalPosY = Singleton<GUIGuildMenu>.instance.m_MercenaryListPosRef.transform.localPosition.y;

            transform.DOLocalMoveY(endLocalPosY, 0.15f).SetEase(Ease.Linear);
            Open();
        }
        else
        {
            Singleton<GUIGuildMenu>.instance.m_GuildMercenary.UnselectMercenarySlot();

            // The close button stays disabled during the 0.15 second slide-out so it cannot start
            // another one; Close re-enables it when the tween completes.
            m_CloseButton.enabled = false;

            transform.DOLocalMoveY(m_StartY, 0.15f).SetEase(Ease.Linear).OnComplete(Close);
        }
    }

    public override void Open()
    {
        RefreshListAll();
        base.Open();
    }

    public override void Close()
    {
        base.Close();

        m_CloseButton.enabled = true;

        Vector3 localPos;
        localPos = gameObject.transform.localPosition;
        localPos.y = m_StartY;
        gameObject.transform.localPosition = localPos;
    }

    public override void CloseEX()
    {
        Singleton<GUIGuildMenu>.instance.m_GuildMercenary.UnselectMercenarySlot();
        m_CloseButton.enabled = false;
        base.CloseEX();
    }

    public void SetNonSelected()
    {
        SetAddButtonEnable(false);
        m_MercenaryListDynamicListController.UnselectAll();
    }

    private void SetAddButtonEnable(bool enable)
    {
        m_AddButton.enabled = enable;
        m_AddButtonDisableSprite.gameObject.SetActive(!enable);
    }

    public void RefreshListAll()
    {
        Project2App.instance.m_GuildSystem.RefreshMercenaryList();
        // The sort runs on a new list, so the guild system's own list keeps its order.
        List<MercenaryData> v = new List<MercenaryData>();

        foreach (MercenaryData data in m_MercenaryList)
            v.Add(data);

        Mit2DUtility.InsertionSort<MercenaryData>(v, Compare);//按Cost排順序
        m_MercenaryListDynamicListController.m_DisplayData = v;

        m_MercenaryListDynamicListController.UpdateListGraphics();
        m_MercenaryListDynamicListController.RefreshAllListObject();
    }

    public void ScalemAddButton()
    {
        // Pulses the add button to 1.1 scale, enables it at the peak, then scales it back, taking
        // 0.1 seconds each way.
        m_AddButton.transform.DOScale(new Vector3(1.1f, 1.1f, 1f), 0.1f).SetEase(Ease.Linear)
            .OnComplete(OnScaleAddButtonComplete);
    }

    public void OnScaleAddButtonComplete()
    {
        SetAddButtonEnable(true);
        m_AddButton.transform.DOScale(new Vector3(1f, 1f, 1f), 0.1f).SetEase(Ease.Linear);
    }

    private void OnCloseButtonClick(tk2dUIItem uiItem)
    {
        Show(false);
    }

    private void OnAddButtonClick(tk2dUIItem uiItem)
    {
        int roleDBID = m_MercenaryListDynamicListController.GetNowClickMercenaryRoleDBID();
        int selectedSlotIndex = Singleton<GUIGuildMenu>.instance.m_GuildMercenary.m_SelectedSlotIndex;

        // Slot availability is checked before the ids, so an unavailable slot shows the message
        // even when no mercenary is picked.
        if (!Singleton<GUIGuildMenu>.instance.m_GuildMercenary.CheckIfSlotAvaliable(selectedSlotIndex))
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3569), GameDataDB.StrID(3568), ENUM_MessageBoxType.OK);
            return;
        }

        // A -1 on either side means no mercenary or no slot is selected.
        if (roleDBID != -1 && selectedSlotIndex != -1)
        {
            Singleton<GUIGuildMenu>.instance.m_GuildMercenary.HireMercenary(roleDBID, selectedSlotIndex);
        }
    }



    /// <summary>
    /// Orders by cost from high to low: costs 5 and 3 return -1, which puts the 5 first. If either
    /// argument is null, both costs stay 0 and the pair counts as equal.
    /// </summary>
    public int Compare(MercenaryData x, MercenaryData y)
    {
        int result = 0;

        int xCost = 0;
        int yCost = 0;

        if (x != null && x is MercenaryData && y != null && y is MercenaryData)
        {
            xCost = x.cost;
            yCost = y.cost;
        }


        if (xCost > yCost)
            result = -1;
        else if (xCost < yCost)
            result = 1;
        else
        {

            result = 0;
        }

        return result;
    }
}
