/*
 * Shows a floating card for a citizen or mercenary being dragged between UI slots and decides what
 * its release does. Drag fills the card from role or guild data according to the source type,
 * places it at the pointer and opens it; Update then makes it follow the pointer while m_on_drag
 * is set. For barrack and building sources, holding over empty space shows a cancel sprite after
 * half a second. Releasing over nothing runs OnRootMouseClick, which sends the removal request for
 * the source and drops. Releasing over a disabled or scrollable item just drops. Drop closes the
 * card and clears the shared S_ExchangeData and drag flags.
 */
using UnityEngine;

//交換資料
public class S_ExchangeData
{
    public ENUM_EXCHANGE_TYPE m_From_type;              //從何處來
    public int m_GUID;                                  //GUID
    public int m_RoleDBID;                              //傭兵DBID
    public int m_SlotID;                                //原本的Slot位置，用來看是否要移掉
    /// <summary>
    /// A new record starts in the cleared state, with no source and all ids at -1.
    /// </summary>
    public S_ExchangeData()
    {
        init();
    }
    
    /// <summary>
    /// -1 marks an unset id, and the Drag branches test for &gt;= 0. NULL means no source, which
    /// OnRootMouseClick treats as the default case (drop only).
    /// </summary>
    public void init()
    {
        m_From_type = ENUM_EXCHANGE_TYPE.NULL;
        m_GUID = -1;
        m_RoleDBID = -1;
        m_SlotID = -1;
    }
}

[PrefabAttribute("Prefabs/HUD/Menu/ExchangeInfoMenu")]
public class GUIExchangeInfo : Singleton<GUIExchangeInfo>
{
    public GameObject MainConten;
    public tk2dSprite m_IconSprite;
    public tk2dSprite m_Frame;
    public TMPro.TextMeshPro m_LVText;
    public tk2dSprite m_StarSprite;
    public tk2dTextMesh m_DebugGUIDText;
    public tk2dTextMesh m_SlotNumText;

    //CoolDown
    public GameObject m_CoolDownContent;
    public tk2dUIProgressBar m_CoolDownProgressBar;
    public tk2dTextMesh m_CoolDownTimeText;

    //mask
    public tk2dSlicedSprite m_MaskSprite;

    //cancel
    public tk2dSprite m_CancelSprite;

    /// <summary>
    /// Compared against TotalMilliseconds, so the cancel sprite appears after 0.5 s outside all UI
    /// items.
    /// </summary>
    private const float m_DragOutDuration = 500f;

    private bool m_on_drag = false;
    public S_ExchangeData m_Info = new S_ExchangeData();

    private int m_mouse_offset_x = 0;
    /// <summary>
    /// The card is drawn 25 world units above the pointer, with no horizontal shift.
    /// </summary>
    private int m_mouse_offset_y = 25;

    /// <summary>
    /// Set while the button is held and the pointer is over no UI item. m_LastDragOutTime records
    /// when that started.
    /// </summary>
    private bool m_DragOut;
    private System.DateTime m_LastDragOutTime;

    //單例初始化
    protected virtual void Awake()
    {
        InitUI();
    }

    //UI初始化
    private void InitUI()
    {
        m_LVText.text = "1";
        m_DebugGUIDText.text = "-1";
        m_SlotNumText.text = "-1";
        m_CoolDownContent.SetActive(false);
        m_CoolDownProgressBar.Value = 0;
        m_CoolDownTimeText.text = string.Empty;
        m_CancelSprite.gameObject.SetActive(false);
    }

    void Start ()
    {
        InitPos();
    }
	void Update ()
    {  
        // Held-button branch. On the release frame GetKey is false, so control reaches the
        // GetKeyUp branch.
        if (Input.GetKey(KeyCode.Mouse0))
        {
            switch (m_Info.m_From_type)
            {
                case ENUM_EXCHANGE_TYPE.BARRACK:
                case ENUM_EXCHANGE_TYPE.BUILDING_ASSIGNJOBBUTTON:
                case ENUM_EXCHANGE_TYPE.BUILDING_GUARDBUTTON:
                    tk2dUIItem coll_list = RaycastForUIItem();
                    if (coll_list == null)
                    {
                        if (!m_DragOut)
                        {
                            // Stamps the first frame outside any item, using UtcNow plus the app's
                            // CorrectionTime.
                            m_LastDragOutTime = System.DateTime.UtcNow + Project2App.instance.CorrectionTime;
                            m_DragOut = true;
                        }
                        else
                        {
                            var elapsedSec = Mit2DUtility.ElapsedTime(m_LastDragOutTime);

                            // For example, after 600 ms outside, 600 > 500 shows the cancel
                            // sprite. Moving back over any item clears m_DragOut, which restarts
                            // the timer and hides the sprite.
                            if (elapsedSec.TotalMilliseconds > m_DragOutDuration)
                            {
                                m_CancelSprite.gameObject.SetActive(true);
                            }
                        }
                    }
                    else
                    {
                        m_DragOut = false;
                        m_CancelSprite.gameObject.SetActive(false);
                    }
                break;

            //以下放開始後處理，比較方便
            case ENUM_EXCHANGE_TYPE.CITIZENLIST_MINI:
                // Mini citizen list drags need nothing while held; their release is handled in
                // OnRootMouseClick.
                break;

            default:
                break;
            }
        }
        else if (Input.GetKeyUp(KeyCode.Mouse0))
        {
            tk2dUIItem coll_list = RaycastForUIItem();

            // Release over empty space counts as dropping outside a target and triggers the
            // source-specific removal.
            if (coll_list == null)
            {
                OnRootMouseClick();
            }
            else if (!(coll_list.enabled) ||                        //如果這個物件不能被碰撞，既脫放
                coll_list.GetComponent<tk2dUIScrollableArea>())   //或這個物件是一個滾輪
            {
                // Releasing over an enabled, non-scrollable item does nothing here and leaves the
                // drag active.
                Drop();
            }
        }

        // The card only follows the pointer between Drag and Drop.
        if (!m_on_drag) { return; }

        UpdateDragPos();
    }

    public static tk2dUIItem RaycastForUIItem()
    {
        tk2dUICamera t_UICamera = Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<tk2dUICamera>();
        Ray ray = t_UICamera.HostCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hitInfo;

        // The ray is limited to the camera's far clip plane and its filtered layer mask. The
        // result is null on no hit, or when the hit collider has no tk2dUIItem. Holding Left
        // Control logs the hit name.
        if (Physics.Raycast(ray, out hitInfo, t_UICamera.HostCamera.farClipPlane, t_UICamera.FilteredMask) && hitInfo.collider != null)
        {
            if (Input.GetKey(KeyCode.LeftControl))
                Debug.Log("hit object is " + hitInfo.collider.gameObject.name);
            
            return hitInfo.collider.GetComponent<tk2dUIItem>();
        }

        return null;
    }

    //做這個的用意是，在Pk屏障扣血期間，屏障會有被觸控限制的風險，所以將他關閉
    public static tk2dUIItem RaycastForUIItemIgnoreUIMask()
    {
        //比較快速的作法，因為UI上不會有很遠的計算
        Ray ray = Project2App.instance.mit2DSystem.GetGUICamera().camera.ScreenPointToRay(Input.mousePosition);

        RaycastHit hitInfo;
        // First finds the nearest collider on any layer at unlimited range. If it carries a
        // tk2dUIMask, its GameObject is disabled so the filtered raycast below can reach items
        // behind it, and it is re-enabled afterwards.
        if (Physics.Raycast(ray, out hitInfo, float.PositiveInfinity) && hitInfo.collider != null)
        {
            tk2dUIMask i_tk2dUIMask = hitInfo.collider.gameObject.GetComponent<tk2dUIMask>();

            if (i_tk2dUIMask != null)
            {
                hitInfo.collider.gameObject.SetActive(false);
            }
        }
               
        tk2dUIItem coll_list = RaycastForUIItem();
        if (coll_list != null)
        {
            if (Input.GetKey(KeyCode.LeftControl))
                Debug.Log("hit UIItem is " + coll_list.gameObject.name);
        }

        if (hitInfo.collider != null)
        {
            tk2dUIMask i_tk2dUIMask = hitInfo.collider.gameObject.GetComponent<tk2dUIMask>();

            if (i_tk2dUIMask != null)
            {
                hitInfo.collider.gameObject.SetActive(true);
            }
        }

        return coll_list;
    }

    public Collider RaycastForUICollider()
    {
        //140803, GUICamera是orthographic的, 用ScreenPointToRay會錯誤
        tk2dUICamera t_UICamera = Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<tk2dUICamera>();
        // Returns whatever collider the filtered ray hits, without requiring a tk2dUIItem.
        Ray ray = t_UICamera.HostCamera.ScreenPointToRay(Input.mousePosition);

        RaycastHit hitInfo;
        // hit something above the btn 
        if (Physics.Raycast(ray, out hitInfo, t_UICamera.HostCamera.farClipPlane, t_UICamera.FilteredMask))
        {
            return hitInfo.collider;
        }

        return null;
    }

    // private function that do camera dragging.
    void UpdateDragPos()
    {
        Vector3 new_pos = Project2App.instance.mit2DSystem.GetGUICamera().camera.ScreenToWorldPoint(Input.mousePosition);
        // The card is pinned at z = -300 and offset from the pointer's world position.
        gameObject.transform.position = new Vector3(new_pos.x + m_mouse_offset_x, new_pos.y + m_mouse_offset_y, -300);
    }

    /// <summary>
    /// Map input is locked before the base open and released after the base close.
    /// </summary>
    public override void Open()
    {
        //加到地圖阻擋列表中
        Project2App.instance.mapManager.AddLockInputMenuList(gameObject);

        base.Open();
    }

    public override void Close()
    {
        base.Close();

        //從地圖阻擋列表中拿掉
        Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);
    }

    public override void CloseEX()
    {
        base.CloseEX();
    }

    public void Drag(S_ExchangeData info)
    {
        // A second Drag while one is active is ignored, as is a Drag when no role data exists.
        if (m_on_drag) { return; }

        C_RoleDataEx roleData = Project2App.instance.roleSystem.GetRoleData();
        if (roleData == null) { return; }

        m_on_drag = true;
        // Only the reference is stored, so Drop's init() clears the caller's S_ExchangeData object
        // too.
        m_Info = info;

        int templeteID = 0;
        string resID = string.Empty;
        string frameSprite = string.Empty;

        // The source is chosen by id. GUID >= 0 means an own citizen. Otherwise RoleDBID >= 0
        // means a listed mercenary, the player's own guild mercenary or an incoming mercenary.
        // With both ids at -1 the labels keep their previous text.
        if (info.m_GUID >= 0)
        {
            S_CitizenData citizenData = null;
            if (roleData.citizenData.TryGetValue(info.m_GUID, out citizenData))
            {
                templeteID = citizenData.tmpID;

                S_Citizen_Tmp data = GameDataDB.CitizenDB.GetData(templeteID);
                if (data != null)
                {
                    resID = data.ResID;
                    // The star level picks both sprites; StarLV 3 gives "Frame1_Star3" and
                    // "Icon_Star3".
                    frameSprite = "Frame1_Star" + data.StarLV;

                    string starSprite = "Icon_Star" + data.StarLV;
                    m_StarSprite.SetSprite(starSprite);
                }

                // The level label is string 164 in subscript followed by the level number.
                m_LVText.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), citizenData.normalLV);
                m_DebugGUIDText.text = "GUID " + citizenData.guid;
                m_SlotNumText.text = string.Empty;
            }
        }
        else if (info.m_RoleDBID >= 0)
        {
            if (info.m_From_type == ENUM_EXCHANGE_TYPE.MERCENARY_LIST)
            {
                MercenaryData t_MercenaryData = Project2App.instance.m_GuildSystem.GetMercenaryDataWithRoleDBID(info.m_RoleDBID);
     
                if (t_MercenaryData != null)
                {
                    templeteID = t_MercenaryData.tmpID;

                    S_Citizen_Tmp data = GameDataDB.CitizenDB.GetData(templeteID);
                    if (data != null)
                    {
                        resID = data.ResID;
                        frameSprite = "Frame1_Star" + data.StarLV;

                        string starSprite = "Icon_Star" + data.StarLV;
                        m_StarSprite.SetSprite(starSprite);
                    }

                    m_LVText.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), t_MercenaryData.normalLV);
                    m_DebugGUIDText.text = "DBID " + t_MercenaryData.roleDBID;
                    m_SlotNumText.text = string.Empty;
                }
            }
            else if (info.m_From_type == ENUM_EXCHANGE_TYPE.MY_MERCENARY)
            {
                S_GuildMemberData t_MyMemberData = Project2App.instance.m_GuildSystem.m_MyMemberData;

                if (t_MyMemberData != null)
                {
                    templeteID = t_MyMemberData.tmpID;

                    S_Citizen_Tmp data = GameDataDB.CitizenDB.GetData(templeteID);
                    if (data != null)
                    {
                        resID = data.ResID;
                        frameSprite = "Frame1_Star" + data.StarLV;

                        string starSprite = "Icon_Star" + data.StarLV;
                        m_StarSprite.SetSprite(starSprite);
                    }

                    m_LVText.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), t_MyMemberData.normalLV);
                    m_DebugGUIDText.text = "GUID " + t_MyMemberData.citizenGUID;
                    m_SlotNumText.text = string.Empty;
                }
            }
            else
            {
                S_MercenaryIn t_MercenaryInData = null;
                // Linear search for the first incoming mercenary whose fromRoleDBID matches.
                foreach (var kvp in Project2App.instance.roleSystem.GetRoleData().mercenaryIn)
                {
                    if (kvp.Value.fromRoleDBID == info.m_RoleDBID)
                    {
                        t_MercenaryInData = kvp.Value;
                        break;
                    }
                }

                if (t_MercenaryInData != null)
                {
                    templeteID = t_MercenaryInData.tmpID;

                    S_Citizen_Tmp data = GameDataDB.CitizenDB.GetData(templeteID);
                    if (data != null)
                    {
                        resID = data.ResID;
                        frameSprite = "Frame1_Star" + data.StarLV;

                        string starSprite = "Icon_Star" + data.StarLV;
                        m_StarSprite.SetSprite(starSprite);
                    }

                    m_LVText.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), t_MercenaryInData.normalLV);
                    m_DebugGUIDText.text = "DBID " + t_MercenaryInData.fromRoleDBID;
                    m_SlotNumText.text = string.Empty;
                }
            }
        }

        switch (info.m_From_type)
        {
            case ENUM_EXCHANGE_TYPE.BARRACK:
                if (info.m_GUID >= 0)
                {
                    // Slots show 1-based, so SlotID 0 displays "No.1".
                    m_SlotNumText.text = "No." + (m_Info.m_SlotID + 1);
                }
                break;
            case ENUM_EXCHANGE_TYPE.CITIZENLIST_MINI:
                if (info.m_GUID >= 0)
                {
                    string pos_str = string.Empty;
                    // A negative index means the citizen is not in the barrack, so the slot label
                    // is left empty.
                    int index = roleData.GetPosInBarrack(info.m_GUID);

                    if (index >= 0)
                    {
                        pos_str = "No." + (index + 1);
                    }
                    else
                    {
                        pos_str = string.Empty;
                    }

                    m_SlotNumText.text = pos_str;
                }
                break;

            default:
                break;
        }

        // Sprites are set only when a name was found. A missing sprite logs a warning and leaves
        // the old image in place.
        if (resID != null && resID != string.Empty)
        {
            if (!m_IconSprite.SetSprite(resID))
            {
                Debug.LogWarning("Resources can't find! TempleteID: " + templeteID + ", ResID: " + resID); 
            }
        }
        if (frameSprite != null && frameSprite != string.Empty)
        {
            if (!m_Frame.SetSprite(frameSprite))
            {
                Debug.LogWarning("Resources can't find! TempleteID: " + templeteID + ", ResID: " + frameSprite);
            }
        }

        // The card is positioned before opening so it appears at the pointer on its first frame.
        UpdateDragPos();
        Open();
    }

    public void Drop()
    {       
        // Closing first releases the map input lock. The resets that follow make the next Drag
        // accepted.
        Close();

        m_Info.init();
        m_on_drag = false;
        m_DragOut = false;
        m_CancelSprite.gameObject.SetActive(false);
    }
    
    void OnCloseButtonClick(tk2dUIItem uiItem)
    {
        CloseEX();
    }

    public void OnRootMouseClick()
    {
        // Every case ends in Drop. The server waiting overlay appears only when a request call
        // returns true.
        switch(m_Info.m_From_type)
        {
            case ENUM_EXCHANGE_TYPE.BARRACK:
                // Requests removal of this citizen from its barrack slot.
                if (JsonSlot_Farm.BarrackDeploy(ENUM_BarrackDeployType.ENUM_BarrackDeployType_Del, m_Info.m_SlotID, m_Info.m_GUID))
                {
                     Singleton<GUIWaitServerResponse>.instance.Show();
                }
                Drop();
                break;

            case ENUM_EXCHANGE_TYPE.CITIZENLIST_MINI:
            case ENUM_EXCHANGE_TYPE.MERCENARY_LIST:
            case ENUM_EXCHANGE_TYPE.HIRED_MERCENARY:
                Drop();
                break;
            case ENUM_EXCHANGE_TYPE.BUILDING_ASSIGNJOBBUTTON:
                S_CitizenData assingedData = null;
                Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_Info.m_GUID, out assingedData);
                if (assingedData == null)
                {
                    Drop();
                    break;
                }

                // A citizen of -1 clears the building job slot. The building is the citizen's
                // bizGUID here and bunkerGUID in the guard case.
                JsonSlot_Farm.BuildingAssign(assingedData.bizGUID, m_Info.m_SlotID, -1);
                Drop();

                break;
            case ENUM_EXCHANGE_TYPE.BUILDING_GUARDBUTTON:
                S_CitizenData guardData = null;
                Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_Info.m_GUID, out guardData);
                if (guardData == null)
                {
                    Drop();
                    break;
                }

                JsonSlot_Farm.BuildingAssign(guardData.bunkerGUID, m_Info.m_SlotID, -1);
                Drop();

                break;

            //做掉即拿掉PK守備兵
            case ENUM_EXCHANGE_TYPE.PK_DEFENSE:              
                if (JsonSlot_PK.PKDefCitizenDeploy(ENUM_PKDefCitizenDeployType.ENUM_PKDefCitizenDeployType_Del, m_Info.m_SlotID, m_Info.m_GUID))
                {
                    Singleton<GUIWaitServerResponse>.instance.Show();
                }
                Drop();
                break;

            //攻擊方:custom deploy
            case ENUM_EXCHANGE_TYPE.PK_ATTACK:
                Project2App.instance.pkManager.PKAtkCitizenDeploy(m_Info.m_SlotID, -1); //Drop 此時會Close;下接開啟介面會有錯誤
                Singleton<GUIPKBunker>.instance.Close();
                // The slot id divided by 10 is passed as the second argument, so slot 23 passes 2.
                Singleton<GUIPKBunker>.instance.Open((int)ENUM_BattleType.Attck, m_Info.m_SlotID / 10);
                Drop();
                break;

            case ENUM_EXCHANGE_TYPE.MY_MERCENARY:
                // While the guild mercenary cooldown is in the future, only a message box appears.
                // Otherwise SetupMercenaryOut(-1) is sent, and on success the cooldown restarts.
                if (Singleton<GUIGuildMenu>.instance.m_GuildMercenary.m_CDTime > System.DateTime.UtcNow)
                {
                    //You can use your mercenary again once the cooldown period is over.
                    Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3565), GameDataDB.StrID(3564), ENUM_MessageBoxType.OK);
                }
                else if (JsonSlot_Guild.SetupMercenaryOut(-1))
                {
                    Singleton<GUIWaitServerResponse>.instance.Show();

                    Singleton<GUIGuildMenu>.instance.m_GuildMercenary.SetCDTime();
                }
                
                Drop();
                break;

            default:
                Drop();
                break;
        }
    }
}
