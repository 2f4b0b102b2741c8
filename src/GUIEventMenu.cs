/*
 * Drives the event menu popup. Start sizes the input mask collider to the screen, titles the tabs
 * and wires the tab and close handlers, then selects tab 0 so the tab handler runs once. OpenEX
 * activates the object, loads the normal event list, refreshes the new-event badges and redraws
 * the current tab before the base open. Open moves the menu onto the GUI layer and registers it
 * with the translucent mask, the map's input lock and GUIRoot's open list; Close undoes those
 * registrations and unloads event textures. CloseEX then moves the menu to the TouchDisabled
 * layer.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

[PrefabAttribute("Prefabs/HUD/Menu/EventMenu ")]
public class GUIEventMenu : Singleton<GUIEventMenu>
{
    public GameObject m_InputMaskCollider;
    public tk2dUIItem m_CloseButton;
    public tk2dUIToggleButtonGroup m_ToggleButtonGroupTag;
    public EventList m_NormalEventList;
   
    public List<TextMeshPro> m_EventCountText;
    public List<tk2dSlicedSprite> m_EventCountFrame;

    public cSingleton m_Parent;

    protected virtual void Awake()
    {
    }

    void Start()
    {
        //重置到預設位置
        InitPos();

        BoxCollider m_BoxCollider = m_InputMaskCollider.GetComponent<BoxCollider>();
        // The collider spans the full UI screen width and height with depth 1, so the mask covers
        // the whole view rather than only the panel.
        m_BoxCollider.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1);

        //初始化 兩個頁籤名稱
        InitToogleTagTitle();

        m_ToggleButtonGroupTag.OnChange += OnPressTagBtn;
        m_CloseButton.OnClickUIItem += OnCloseButtonClick;
        m_ToggleButtonGroupTag.SelectedIndex = 0;//如果這行放在上一行之前，將不會執行onPressTagBtn


    }

    void Update()
    {
    }

    //初始化 兩個頁籤名稱
    public void InitToogleTagTitle()
    {
        // Tab i gets string ID 2408 + i, so tab 0 reads 2408 and tab 1 reads 2409. ToggleBtns must
        // hold at least ENUM_EventType_Max buttons, and each needs a child named "Text" with a
        // TextMesh.
        for (int i = 0; i < (int)ENUM_EventType.ENUM_EventType_Max; ++i)
        {
            TextMesh tmp = m_ToggleButtonGroupTag.ToggleBtns[i].transform.Find("Text").GetComponent<TextMesh>();
            tmp.text = GameDataDB.StrID(2408 + i);
        }
    }

    public virtual void OpenEX()
    {
        gameObject.SetActive(true);

        m_NormalEventList.GetDataToShow();

        InitNewEventCount();

        // Passing the group makes the handler read its current SelectedIndex. On the normal tab
        // the handler calls GetDataToShow again after the load above.
        OnPressTagBtn(m_ToggleButtonGroupTag);

        base.OpenEX();
    }

    public override void Open()
    {
        base.Open();

        Mit2DUtility.ChangeLayersRecursively(transform, "GUI");

        //加到顯示擋版開啟列表中
        Project2App.instance.AddShowTranslucentMaskMenuList(this.gameObject);
        // The mask's z is set 10 units beyond the menu's local z. Close restores it with
        // ResetTranslucentMaskZValue.
        Project2App.instance.SetTranslucentMaskZValue(transform.localPosition.z + 10);

        //加到地圖阻擋列表中
        Project2App.instance.mapManager.AddLockInputMenuList(gameObject);

        Singleton<GUIRoot>.instance.AddOpenUI(this);

        //for TalkingData 2014.04.21
        System.Collections.Generic.Dictionary<string, object> kvp = new System.Collections.Generic.Dictionary<string, object>();
        // The player's game level is sent as a string parameter with the EnterEventMenu event.
        kvp.Add("Level", Project2App.instance.roleSystem.GetRoleData().baseRoleData.gameLv.ToString());
        Project2App.instance.m_TalkingDataManager.OnEvent("EnterEventMenu", kvp);
    }

    public override void OpenDone()
    {
    }

    public override void Close()
    {
        base.Close();

        gameObject.transform.localScale = new Vector3(1, 1, 1);

        //從顯示擋版開啟列表中拿掉
        Project2App.instance.RemoveShowTranslucentMaskMenuList(this.gameObject);
        Project2App.instance.ResetTranslucentMaskZValue();

        //從地圖阻擋列表中拿掉
        Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);

        Singleton<GUIRoot>.instance.RemoveOpenUI(this);

        //15.07.23 add
        Project2App.instance.m_TextureManager.UnLoadTexture(BrabeRix.ENUM_TextureType.ENUM_TextureType_Event);
    }

    public override void CloseEX()
    {
        base.CloseEX();

        // This reverses the GUI layer set in Open, so a closed menu sits on the TouchDisabled
        // layer.
        Mit2DUtility.ChangeLayersRecursively(transform, "TouchDisabled");
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    void UpdateNewEventCount(int index)
    {
        int NewEventCount = 0;
        // The count covers every entry in the normal list flagged m_IsNew, whatever the index. The
        // index only picks which badge to update. For example, 3 new entries show the badge with
        // "3", and 0 hides it.
        foreach (var data in m_NormalEventList.m_EventShowDataList)
        {
            if (data.m_SlotData.m_IsNew) ++NewEventCount;
        }

        if(NewEventCount > 0)
        {
            m_EventCountFrame[index].gameObject.SetActive(true);
            m_EventCountText[index].text = System.Convert.ToString(NewEventCount);
        }
        else
        {
            m_EventCountFrame[index].gameObject.SetActive(false);
        }
    }

    void InitNewEventCount()
    {
        for (int i = 0; i < (int)ENUM_EventType.ENUM_EventType_Max; ++i)
        {
            // The break stops one short of ENUM_EventType_Max, so only indices 0 to Max-2 get a
            // badge update.
            if (i >= (int)ENUM_EventType.ENUM_EventType_Max - 1)
            {
                break;
            }

            UpdateNewEventCount(i);
        }
    }

    public void UpdateEventList()
    {
        // Reruns the tab handler, which reloads and reshows the list when the normal tab is
        // selected.
        OnPressTagBtn(m_ToggleButtonGroupTag);
    }

    //按下X按鈕
    void OnCloseButtonClick(tk2dUIItem uiItem)
    {
        CloseEX();
    }

    //按下頁籤按鈕
    void OnPressTagBtn(tk2dUIToggleButtonGroup toggleButtonGroup)
    {
        //設定顯示文字的顏色
        for (int i = 0; i < (int)ENUM_EventType.ENUM_EventType_Max; ++i)
        {
            // Same cut-off as the badge loop: the last event type's tab label is never recoloured
            // here.
            if (i >= (int)ENUM_EventType.ENUM_EventType_Max - 1)
            {
                break;
            }

            // Unselected labels are grey (130,145,150) and the selected label is light
            // (235,230,220).
            if (i != toggleButtonGroup.SelectedIndex)
            {
                toggleButtonGroup.ToggleBtns[i].transform.Find("Text").GetComponent<TextMesh>().color = Mit2DUtility.ConvertRGBToColor(130, 145, 150);
            }
            else
            {
                toggleButtonGroup.ToggleBtns[i].transform.Find("Text").GetComponent<TextMesh>().color = Mit2DUtility.ConvertRGBToColor((235), (230), (220));
            }
        }

        //顯示出來以後清空這個List 再把列表隱藏
        m_NormalEventList.Hide();

        // The list was hidden just before this switch. Only the normal tab reloads, recounts and
        // shows it; the play tab leaves it hidden.
        switch (toggleButtonGroup.SelectedIndex)
        {
            //一般事件
            case (int)ENUM_EventType.ENUM_EventType_Normal:

                m_NormalEventList.GetDataToShow();

                UpdateNewEventCount(toggleButtonGroup.SelectedIndex);

                m_NormalEventList.Show();

                break;
            //活動事件
            case (int)ENUM_EventType.ENUM_EventType_Play:

                break;

            default:
                break;
        }
    }
}
