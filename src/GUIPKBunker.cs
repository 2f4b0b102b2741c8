/*
 * Drives the three-slot panel for assigning citizens to one building's PK defense or attack
 * formation. Open records the formation type and building id, resets every slot, then fills the
 * slots from the role's defense records or the account's attack list, storing each slot's occupant
 * in the button's GameObject name. The click, drag and drop handlers parse that name back into a
 * slot index and a citizen guid. Click selects a slot and opens the mini citizen list, drag hands
 * a citizen to GUIExchangeInfo, and drop turns the dragged data into a deploy request. A position
 * is always building id times ten plus slot index, so slots must stay within 0–9 for the encoding
 * to round-trip.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Singleton panel whose button handlers are only subscribed inside Open, so m_Type and m_GUID are
/// always set before any click, drag or drop reaches them.
/// </summary>
[Prefab("Prefabs/HUD/Menu/PKBunkerMenu")]
public class GUIPKBunker : Singleton<GUIPKBunker>
{
    /// <summary>
    /// Citizen guid held by each of the three slots, or -1 when empty; the drop handler treats 0 or
    /// more as occupied, which picks Switch over Add and bypasses the max-citizen check.
    /// </summary>
    private int[] m_AssignCitizenGUID = new int[3];

    public tk2dUIItem[] m_AssignButtons = new tk2dUIItem[3];

    /// <summary>
    /// Guards the one-time parenting under the HUD anchor and the position copy from the prefab, so
    /// later Open calls only refresh slot content.
    /// </summary>
    private bool m_IsFirstInit = false;

    public TextMesh m_BunkerDescText = null;

    private int m_Type = 0; /// 0: 為防禦陣型 1: 為進攻陣型

    public int Type { get { return m_Type; } }

    private int m_GUID = 0; /// 建築物的ID

    public int GUID { get { return m_GUID; } }

    private void Start()
    {
        // Set once at start; Open never changes this text.
        m_BunkerDescText.text = GameDataDB.StrID(3703);
    }

    public void Open(int type, int guid)
    {
        m_Type = type;
        m_GUID = guid;

        if (!m_IsFirstInit)
        {
            SetParent(GUIHUD.instance.m_LowerCenterAnchor);
            if (Singleton<GUIPKBunker>.m_Prefab != null)
                this.transform.localPosition = Singleton<GUIPKBunker>.m_Prefab.transform.localPosition;
            m_IsFirstInit = true;
        }

        this.gameObject.SetActive(true);

        //清除Citizen資料
        for (int i = 0; i < 3; i++)
        {
            // The name doubles as data: "AssignButton" + slot digit + guid, with -1 meaning empty,
            // e.g. a cleared slot 1 becomes "AssignButton1-1", which the handlers parse back as
            // slot 1 and guid -1.
            m_AssignButtons[i].gameObject.name = "AssignButton" + i.ToString() + "-1"; //清除GUID
            m_AssignButtons[i].transform.Find("ButtonGraphic/Portrait").gameObject.SetActive(false);
            m_AssignButtons[i].transform.Find("ButtonGraphic/StarIcon").gameObject.SetActive(false);
            m_AssignButtons[i].transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().SetSprite("Frame1_new");
            m_AssignButtons[i].transform.Find("ButtonGraphic/LevelText").gameObject.SetActive(false);

            //設定點擊Event
            m_AssignButtons[i].OnClickUIItem -= OnAssignButtonClick;
            m_AssignButtons[i].OnDragUIItem -= OnAssignButtonDrag;
            m_AssignButtons[i].OnDropUIItem -= OnAssignButtonDrop;
            m_AssignButtons[i].OnClickUIItem += OnAssignButtonClick;
            m_AssignButtons[i].OnDragUIItem += OnAssignButtonDrag;
            m_AssignButtons[i].OnDropUIItem += OnAssignButtonDrop;

            m_AssignCitizenGUID[i] = -1;
        }

        if (type == (int)ENUM_PK_MATCH_TYPE.DEFENSE) //防禦陣列
        {
            // Defense records cover every building; only those whose position encodes this
            // building's id are shown.
            foreach (KeyValuePair<int, S_PKDefCitizen> each in Project2App.instance.roleSystem.GetRoleData().pkDefCitizen)
            {
                if (each.Value.citizenGUID == -1) /// 沒有派任人
                    continue;

                // defPos packs building id and slot as id*10+slot, e.g. defPos 121 belongs to
                // building 12, slot 1.
                if (each.Value.defPos / 10 == guid) // 1 0
                {
                    int slotID = each.Value.defPos % 10;

                    S_CitizenData citizenData = Project2App.instance.roleSystem.GetRoleData().citizenData[each.Value.citizenGUID];
                    // A missing citizen or template stops the fill at once, leaving any later
                    // slots in their cleared state.
                    if (citizenData == null)
                        return;

                    S_Citizen_Tmp citizenData_tmp = GameDataDB.CitizenDB.GetData(Project2App.instance.roleSystem.GetRoleData().citizenData[each.Value.citizenGUID].tmpID);
                    if (citizenData_tmp == null)
                        return;

                    // Slot digit and guid are joined with no separator, e.g. slot 2 and guid 57
                    // give "AssignButton257".
                    m_AssignButtons[slotID].gameObject.name = "AssignButton" + slotID.ToString() + citizenData.guid.ToString(); //設定GUID
                    m_AssignCitizenGUID[slotID] = citizenData.guid;

                    m_AssignButtons[slotID].transform.Find("ButtonGraphic/Portrait").gameObject.SetActive(true);
                    m_AssignButtons[slotID].transform.Find("ButtonGraphic/Portrait").GetComponent<tk2dSprite>().SetSprite(citizenData_tmp.ResID);

                    // The template's star level picks both the star icon and the frame sprite by
                    // name suffix.
                    m_AssignButtons[slotID].transform.Find("ButtonGraphic/StarIcon").gameObject.SetActive(true);
                    m_AssignButtons[slotID].transform.Find("ButtonGraphic/StarIcon").GetComponent<tk2dSprite>().SetSprite("Icon_Star" + citizenData_tmp.StarLV.ToString());

                    m_AssignButtons[slotID].transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().SetSprite("Frame1_Star" + citizenData_tmp.StarLV.ToString());

                    m_AssignButtons[slotID].transform.Find("ButtonGraphic/LevelText").gameObject.SetActive(true);
                    m_AssignButtons[slotID].transform.Find("ButtonGraphic/LevelText").GetComponent<TMPro.TextMeshPro>().text = "<sub>Lv </sub>" + citizenData.normalLV.ToString();
                }
            }
        }
        else if (type == (int)ENUM_PK_MATCH_TYPE.ATTACK) //為進攻陣列
        {
            // Attack formations are stored per account name in the game system data; with no entry
            // for this account all slots stay empty.
            string username = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;
            List<S_PKAtkCitizen> tempList = null;
            Project2App.GetGameSystemData().PKAttackCitizens.TryGetValue(username, out tempList);

            if (tempList != null)
            {
                for (int i = 0; i < tempList.Count; i++) //S_PKAtkCitizen
                {
                    if (tempList[i].citizenGUID == -1) /// 沒有派任人
                        continue;

                    // Same packing as defense: atkPos / 10 is the building id and atkPos % 10 the
                    // slot.
                    if (tempList[i].atkPos / 10 == guid) // 1 0
                    {
                        int slotID = tempList[i].atkPos % 10;

                        S_CitizenData citizenData = Project2App.instance.roleSystem.GetRoleData().citizenData[tempList[i].citizenGUID];
                        if (citizenData == null)
                            return;

                        S_Citizen_Tmp citizenData_tmp = GameDataDB.CitizenDB.GetData(Project2App.instance.roleSystem.GetRoleData().citizenData[tempList[i].citizenGUID].tmpID);
                        if (citizenData_tmp == null)
                            return;

                        m_AssignButtons[slotID].gameObject.name = "AssignButton" + slotID.ToString() + citizenData.guid.ToString(); //設定GUID
                        m_AssignCitizenGUID[slotID] = citizenData.guid;
                        m_AssignButtons[slotID].transform.Find("ButtonGraphic/Portrait").gameObject.SetActive(true);
                        m_AssignButtons[slotID].transform.Find("ButtonGraphic/Portrait").GetComponent<tk2dSprite>().SetSprite(citizenData_tmp.ResID);
                        m_AssignButtons[slotID].transform.Find("ButtonGraphic/StarIcon").gameObject.SetActive(true);
                        m_AssignButtons[slotID].transform.Find("ButtonGraphic/StarIcon").GetComponent<tk2dSprite>().SetSprite("Icon_Star" + citizenData_tmp.StarLV.ToString());
                        m_AssignButtons[slotID].transform.Find("ButtonGraphic").GetComponent<tk2dSprite>().SetSprite("Frame1_Star" + citizenData_tmp.StarLV.ToString());
                        m_AssignButtons[slotID].transform.Find("ButtonGraphic/LevelText").gameObject.SetActive(true);
                        m_AssignButtons[slotID].transform.Find("ButtonGraphic/LevelText").GetComponent<TMPro.TextMeshPro>().text = "<sub>Lv </sub>" + citizenData.normalLV.ToString();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Inverse of the /10 and %10 split used in Open: building 12 with slot 2 gives position 122.
    /// </summary>
    private int GetPosIndex(int slotID)
    {
        return m_GUID * 10 + slotID;
    }

    //--------------------------------
    //防禦按鈕Clicked EVENT
    //--------------------------------
    private void OnAssignButtonClick(tk2dUIItem clickedUIItem)
    {
        // Reads the single character after the prefix, so only slots 0–9 parse; for
        // "AssignButton257" this is 2.
        int SlotID = System.Convert.ToInt32(clickedUIItem.gameObject.name.Substring("AssignButton".Length, 1));

        //先清掉防禦按鈕的狀態
        for (int i = 0; i < m_AssignButtons.Length; i++)
        {
            // Clearing every highlight first leaves only the clicked slot marked.
            m_AssignButtons[i].transform.Find("ButtonGraphic/SelectContent").gameObject.SetActive(false);
        }

        m_AssignButtons[SlotID].transform.Find("ButtonGraphic/SelectContent").gameObject.SetActive(true);

        // The mini list is pointed at the PK manager's arena building, not at m_GUID.
        Singleton<GUICitizenListNew_Mini>.instance.SetBuildingGUID(Project2App.instance.pkManager.BuildingArena.m_GUID);

        // Opening and repositioning happen only while the list is hidden, so repeated clicks just
        // change the selection.
        if (!Singleton<GUICitizenListNew_Mini>.instance.gameObject.activeInHierarchy)
        {
            Singleton<GUICitizenListNew_Mini>.instance.CustomOpen(false, ENUM_CitizenListNewShowType.Battle);
            Singleton<GUICitizenListNew_Mini>.instance.RefreshPosForBuildingMenu(true);
        }

        //設定預設選擇的市民，GUID是AssignButton + 該槽的GUID
        int defaultGUID = System.Convert.ToInt32(clickedUIItem.gameObject.name.Substring("AssignButton0".Length));
        // The text after the prefix and slot digit is the slot's guid (57 for "AssignButton257");
        // for an empty slot it is -1, so the first citizen shown in the mini list becomes the
        // selection.
        if (defaultGUID == -1)
        {
            defaultGUID = Singleton<GUICitizenListNew_Mini>.instance.m_CitizenListDynamicListController.m_DisplayData[0].guid;
        }

        Singleton<GUICitizenListNew_Mini>.instance.m_CitizenListDynamicListController.SetSelectSlotIDByGUID(defaultGUID);
    }

    //--------------------------------
    //防禦按鈕Drag EVENT
    //--------------------------------
    private void OnAssignButtonDrag(tk2dUIItem clickedUIItem)
    {
        int SlotID = System.Convert.ToInt32(clickedUIItem.gameObject.name.Substring("AssignButton".Length, 1));
        int guid = System.Convert.ToInt32(clickedUIItem.gameObject.name.Substring("AssignButton0".Length));

        // An empty slot parses to guid -1, which is no citizen key, so nothing is dragged from it.
        if (!Project2App.instance.roleSystem.GetRoleData().citizenData.ContainsKey(guid))
            return;

        S_ExchangeData newExchangeData = new S_ExchangeData();
        // The source type tells the drop target which formation the citizen is leaving.
        if (m_Type == (int)ENUM_PK_MATCH_TYPE.DEFENSE) /// 防禦陣型列表
        {
            newExchangeData.m_From_type = ENUM_EXCHANGE_TYPE.PK_DEFENSE;
        }
        else ///進攻陣型列表
        {
            newExchangeData.m_From_type = ENUM_EXCHANGE_TYPE.PK_ATTACK;
        }

        newExchangeData.m_GUID = guid;
        // The slot field carries the packed building-and-slot position, not the raw slot index.
        newExchangeData.m_SlotID = GetPosIndex(SlotID);

        if (Singleton<GUIExchangeInfo>.instance != null)
        {
            Singleton<GUIExchangeInfo>.instance.Drag(newExchangeData);
        }
    }

    //--------------------------------------
    //防禦&遊覽按鈕Drop EVENT... 派任PKDefCitizenDeploy
    //--------------------------------------
    private void OnAssignButtonDrop(tk2dUIItem clickedUIItem)
    {
        ///如果是把建築物移動回原建築物的話，則直接放掉
        if (Singleton<GUIExchangeInfo>.instance.m_Info != null &&
            Singleton<GUIExchangeInfo>.instance.m_Info.m_From_type == ENUM_EXCHANGE_TYPE.BUILDING_LIST)
        {
            // A drag that started in the building list ends here without deploying.
            Singleton<GUIExchangeInfo>.instance.Drop();
            return;
        }

        S_ExchangeData newExchangeData = Singleton<GUIExchangeInfo>.instance.m_Info;

        //防呆.... 在send slot之前都沒有放過東西
        if (newExchangeData == null)
        {
            Singleton<GUIExchangeInfo>.instance.Drop();
            return;
        }

        int SlotID = System.Convert.ToInt32(clickedUIItem.gameObject.name.Substring("AssignButton".Length, 1));
        int guid = System.Convert.ToInt32(clickedUIItem.gameObject.name.Substring("AssignButton0".Length));

        S_CitizenData citizenData = null;
        // guid is the target slot's occupant, or -1 when empty, which finds no citizen.
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(guid, out citizenData);

        ///放在自己身上不理他
        if ((citizenData != null) && (guid == newExchangeData.m_GUID))
        {
            Singleton<GUIExchangeInfo>.instance.Drop();
            return;
        }

        S_CitizenData citizenData2 = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(newExchangeData.m_GUID, out citizenData2);
        // The dragged guid must still name one of the role's citizens, otherwise the drag is
        // ended.
        if (citizenData2 == null)
        {
            Singleton<GUIExchangeInfo>.instance.Drop();
            return;
        }

        if (m_Type == (int)ENUM_PK_MATCH_TYPE.DEFENSE)
        {
            int position = GetPosIndex(SlotID);
            // Every deploy request sends the packed target position together with the dragged
            // citizen's guid.
            switch (newExchangeData.m_From_type)
            {
                case ENUM_EXCHANGE_TYPE.PK_DEFENSE: /// 防禦陣型列表 (代表兩個想交換順序)
                    {
                        // Within the defense formation, an occupied target means a Switch and an
                        // empty one an Add.
                        if (m_AssignCitizenGUID[SlotID] >= 0)
                        {
                            if (JsonSlot_PK.PKDefCitizenDeploy(ENUM_PKDefCitizenDeployType.ENUM_PKDefCitizenDeployType_Switch, position, newExchangeData.m_GUID))
                            {
                                // The wait indicator appears only when the deploy call returns
                                // true; the slots are not redrawn here.
                                Singleton<GUIWaitServerResponse>.instance.Show();
                            }
                        }
                        else
                        {
                            if (JsonSlot_PK.PKDefCitizenDeploy(ENUM_PKDefCitizenDeployType.ENUM_PKDefCitizenDeployType_Add, position, newExchangeData.m_GUID))
                            {
                                Singleton<GUIWaitServerResponse>.instance.Show();
                            }
                        }
                        break;
                    }
                case ENUM_EXCHANGE_TYPE.CITIZENLIST_MINI: /// Mini市民列表
                    {
                        // From the mini list, Add goes through when the defense limit is not
                        // reached or the target slot is occupied, so replacing an occupant is
                        // allowed even at the limit.
                        if (!Project2App.instance.pkManager.IsDefenseCitizenReachMax() || m_AssignCitizenGUID[SlotID] >= 0)
                        {
                            if (JsonSlot_PK.PKDefCitizenDeploy(ENUM_PKDefCitizenDeployType.ENUM_PKDefCitizenDeployType_Add, position, newExchangeData.m_GUID))
                            {
                                Singleton<GUIWaitServerResponse>.instance.Show();
                            }
                        }
                        break;
                    }
                default: //assign時，不該是這兩種類型
                    {
                        Debug.LogError("OnAssignButtonDrop assign error!!!");
                        break;
                    }
            }

            // Every defense branch, including the error case, ends the drag.
            Singleton<GUIExchangeInfo>.instance.Drop();
        }
        else if (m_Type == (int)ENUM_PK_MATCH_TYPE.ATTACK) //進攻陣型
        {
            // Moves within the attack formation skip the limit check; citizens from elsewhere need
            // room under the limit or an occupied target.
            if (Singleton<GUIExchangeInfo>.instance.m_Info.m_From_type == ENUM_EXCHANGE_TYPE.PK_ATTACK ||
                 (!Project2App.instance.pkManager.IsAttackCitizenReachMax() || m_AssignCitizenGUID[SlotID] >= 0))
            {
                int position = GetPosIndex(SlotID);
                // Attack deployment goes through the PK manager rather than a JsonSlot_PK call.
                Project2App.instance.pkManager.PKAtkCitizenDeploy(position, newExchangeData.m_GUID);

                // Reopening re-reads the attack list and redraws all three slots.
                Close();
                Open(m_Type, m_GUID);
            }

            // The drag ends whether or not a deployment was made.
            Singleton<GUIExchangeInfo>.instance.Drop();
        }
    }
}
