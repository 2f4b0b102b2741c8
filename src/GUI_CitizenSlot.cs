/*
 * Fills reusable slot widgets for the game UI: citizen entries in a list and in a grid, daily
 * reward cells, event list rows, GM command rows and god power slots. The plain classes
 * cUI_CitizenList_MinSlot, cUI_GMCommandSlot and cUI_GodPowerPraySlot bind their child objects by
 * path in Init, which must run before SetData or SetEmpty. The MonoBehaviour classes get their
 * references from the scene instead. Several SetData methods look up a template in GameDataDB by
 * an id from the passed data, then build sprite names, texts and visibility from it, and return
 * early on missing data. Role data from Project2App.instance.roleSystem supplies citizen
 * assignments and god power levels and timers. cUI_EventListSlot keeps its own end time and
 * selection flag and refreshes a countdown every second.
 */
using System;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Plain wrapper around a citizen list slot object; every field stays null until Init binds it, so
/// SetData and SetEmpty must only be called after Init.
/// </summary>
public class cUI_CitizenList_MinSlot {
    public tk2dUIItem m_Base;
    public GameObject m_MainContent;
    public tk2dSprite m_frame;
    public tk2dSprite m_CitizenIcon;
    public tk2dSprite m_StarIcon;
    public TMPro.TextMeshPro m_LVText;
    /// <summary>
    /// SetData uses index 0 for barrack, 1 for bunker and 2 for the work building; Init binds one
    /// child per entry, so the array length fixes how many StatusIcon children the prefab must
    /// have.
    /// </summary>
    public tk2dSprite[] m_StatusIcon = new tk2dSprite[3];

    public tk2dTextMesh m_DebugGUIDText;
    public GameObject m_SelectContent;
    public tk2dUIToggleControl m_ToggleControlSelect;

    public TextMesh m_NameText;

    public S_CitizenData m_CitizenData;    // 公民資料

    /// <summary>
    /// SetEmpty sets this to -1 as the no-citizen marker.
    /// </summary>
    public int m_GUID;                     // GUI的ID用來跟公民資料mapping

    /// <summary>
    /// Each path under ButtonGraphic must exist in the prefab: Find returns null for a missing path
    /// and the following GetComponent call then throws. It also resets the selection overlay and
    /// toggle to off and writes placeholder texts that SetData replaces.
    /// </summary>
    public void Init(GameObject GameObjectParent)
    {
        m_Base = GameObjectParent.GetComponent<tk2dUIItem>();
        m_frame = GameObjectParent.transform.Find("ButtonGraphic/MainContent/Frame").GetComponent<tk2dSprite>();
        m_CitizenIcon = GameObjectParent.transform.Find("ButtonGraphic/MainContent/SpriteIcon").GetComponent<tk2dSprite>();
        m_StarIcon = GameObjectParent.transform.Find("ButtonGraphic/MainContent/SpriteStar").GetComponent<tk2dSprite>();
        m_LVText = GameObjectParent.transform.Find("ButtonGraphic/MainContent/LvText").GetComponent<TMPro.TextMeshPro>();

        for (int i = 0; i < (m_StatusIcon.Length); i++) {
            // The child name is built from the index, so i = 2 looks up
            // "ButtonGraphic/MainContent/StatusContent/StatusIcon2".
            m_StatusIcon[i] = GameObjectParent.transform.Find("ButtonGraphic/MainContent/StatusContent/StatusIcon" + i).GetComponent<tk2dSprite>();
        }

        m_DebugGUIDText = GameObjectParent.transform.Find("ButtonGraphic/MainContent/TextDebugGUID").GetComponent<tk2dTextMesh>();
        m_DebugGUIDText.text = "GUID 0";

        // Select
        m_SelectContent = GameObjectParent.transform.Find("ButtonGraphic/SelectContent").gameObject;
        m_SelectContent.SetActive(false);

        m_ToggleControlSelect = GameObjectParent.transform.Find("ButtonGraphic/NameContent/CheckboxControlSelect").GetComponent<tk2dUIToggleControl>();
        m_ToggleControlSelect.IsOn=false;

        m_NameText = GameObjectParent.transform.Find("ButtonGraphic/NameContent/NameText").GetComponent<TextMesh>();
        // Placeholder name shown until SetData writes the citizen's real name.
        m_NameText.text = "一二三四五\n六七八九十";
    }

    /// <summary>
    /// 設定公民資料
    /// </summary>
    /// <param name="sData">S_CitizenData</param>
    public void SetData(S_CitizenData sData)
    {
        // Null input changes nothing, so the slot keeps showing and holding its previous citizen.
        if (sData == null) { return; }

        // GUID and data are stored before the lookups below, so if a later check returns early the
        // slot holds the new citizen while its sprites and texts still show the previous one.
        m_GUID = sData.guid;
        m_CitizenData = sData;

        //↓↓ ＝=以下用icon id取得圖表 且 輸出icon頭像及狀態icon ===↓↓↓

        S_Citizen_Tmp Citizen_Temp = GameDataDB.CitizenDB.GetData(sData.tmpID);
        if (Citizen_Temp == null) { return; }

        S_TempCitizenData tempData = null;
        // TryGetValue leaves tempData null when the guid has no entry; the method then logs and
        // stops before any visual is updated, so this entry acts as a gate for the whole display.
        Project2App.instance.roleSystem.GetRoleData().tempCitizenData.TryGetValue(sData.guid, out tempData);
        if (tempData == null)
        {
            Debug.Log("GUID: " + sData.guid + "S_TempCitizenData not Find!");
            return;
        }

        C_RoleDataEx roleData = Project2App.instance.roleSystem.GetRoleData();
        if (roleData == null) { return; }

        // SetSprite returns false when the name is not in the sprite collection; the miss is only
        // logged and the rest of the slot is still filled.
        if (!m_CitizenIcon.SetSprite(Citizen_Temp.ResID)) {
            Debug.LogWarning("Resources can't find! CitizenTempleteID: " + Citizen_Temp.GUID + ", ResID: " + Citizen_Temp.ResID);
        }

        // Frame and star sprite names come from the template's star level, e.g. StarLV 3 gives
        // "Frame1_Star3" and "Icon_Star3".
        string tmpString = "Frame1_Star" + Citizen_Temp.StarLV.ToString();
        m_frame.SetSprite(tmpString);

        tmpString = "Icon_Star" + Citizen_Temp.StarLV.ToString();
        m_StarIcon.SetSprite(tmpString);

        // 設定LV等級
        m_LVText.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), sData.normalLV);

        // GetPosInBarrack, bizGUID and bunkerGUID all use -1 for "not assigned"; when all three
        // are -1 the citizen is idle and every status icon is hidden.
        int isInBarrack = roleData.GetPosInBarrack(m_CitizenData.guid);
        if (m_CitizenData.bizGUID == -1 && m_CitizenData.bunkerGUID == -1 && isInBarrack == -1)
        {
            for (int i = 0; i < (m_StatusIcon.Length); i++) {
                m_StatusIcon[i].gameObject.SetActive(false);
            }
        }
        else {
            // All icons are hidden first so one left on by the previous citizen in this reused
            // slot is cleared; each assignment then turns its own icon back on, and several can
            // show at once.
            for (int i = 0; i < (m_StatusIcon.Length); i++) {
                m_StatusIcon[i].gameObject.SetActive(false);
            }
            if (isInBarrack != -1) {
                m_StatusIcon[0].gameObject.SetActive(true);    //演習
            }
            if (m_CitizenData.bunkerGUID != -1)
            {
                m_StatusIcon[1].gameObject.SetActive(true);    //行動值
            }

            if (m_CitizenData.bizGUID != -1)
            {
                // The building found by bizGUID picks the work icon: a gold-type building shows
                // the gold production icon and any other type shows the soul production icon.
                S_Unit_Tmp unit = Project2App.instance.mapManager.FindBuilding(m_CitizenData.bizGUID).m_BuildingTemplete;
                if (unit.Type == ENUM_UnitType.ENUM_UnitType_Gold) {
                    m_StatusIcon[2].SetSprite("Icon_GoldProductionStatus");
                }
                else
                {
                    m_StatusIcon[2].SetSprite("Icon_SoulProductionStatus");
                }
                m_StatusIcon[2].gameObject.SetActive(true);    //工作狀態
            }           
        }

        //+++debugtext+++
        m_DebugGUIDText.text = string.Empty;
        // The debug GUID text is cleared and hidden for every citizen that reaches this point.
        m_DebugGUIDText.gameObject.SetActive(false);
        
        // The name comes from nameID through GetCitizenName and is passed through
        // TextMeshHelper.WarpWord with 10 before display.
        m_NameText.text = TextMeshHelper.WarpWord(GUICitizenListNew_Full.GetCitizenName(sData.nameID), 10);

        //↑↑ ＝=設定公民資料 =========================
    }

    /// <summary>
    /// 設定成Slot內沒有公民
    /// </summary>
    public void SetEmpty()
    {
        // Only the identity and the selection overlay are reset; icons, level and name texts keep
        // the last citizen's values.
        m_GUID = -1;
        m_CitizenData = null;
        m_SelectContent.SetActive(false);
    }

}

/// <summary>
/// Inspector-wired citizen slot; unlike the list slot it shows no status icons or name, and it
/// hides the whole main content when empty.
/// </summary>
public class cUI_CitizenSlot : MonoBehaviour {
    public GameObject m_MainContent;

    public tk2dSprite m_Frame;

    // 頭像
    public tk2dSprite m_IconSprite;

    // 星數
    public tk2dSprite m_StarIcon;

    public TMPro.TextMeshPro m_LVText;

    public tk2dUIItem m_ItemButton;
    public tk2dSprite m_SelectFrame;

    public tk2dTextMesh m_DebugText;    // for show citizen information

    /// <summary>
    /// 設定公民資料
    /// </summary>
    /// <param name="sData">S_CitizenData</param>
    public void SetData(S_CitizenData sData) {

        // Null input returns before m_MainContent is touched, so an emptied slot stays hidden.
        if (sData == null) { return; }

        // 尋找模板
        S_Citizen_Tmp Citizen_Temp = GameDataDB.CitizenDB.GetData(sData.tmpID);
        if (Citizen_Temp == null)
        {
            return;
        }

        // A missing sprite is only logged; the frame, star and level are still set.
        if (!m_IconSprite.SetSprite(Citizen_Temp.ResID)) {
            Debug.LogWarning("Resources can't find! CitizenTempleteID: " + Citizen_Temp.GUID + ", ResID: " + Citizen_Temp.ResID);
        }

        // Same naming rule as the list slot: StarLV 5 selects "Frame1_Star5" and "Icon_Star5".
        string tmpString = "Frame1_Star" + Citizen_Temp.StarLV.ToString();
        m_Frame.SetSprite(tmpString);

        tmpString = "Icon_Star" + Citizen_Temp.StarLV.ToString();
        m_StarIcon.SetSprite(tmpString);

        // 設定LV等級
        m_LVText.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), sData.normalLV);

        // SetEmpty hides the main content, so it is switched back on here; the early returns above
        // skip this, leaving an emptied slot hidden when the template is missing.
        m_MainContent.SetActive(true);
        m_DebugText.text = string.Empty;
    }

    /// <summary>
    /// 設定成Slot內沒有公民
    /// </summary>
    public void SetEmpty() {
        m_SelectFrame.gameObject.SetActive(false);
        m_MainContent.SetActive(false);
        // SetData replaces the frame with a star-level frame, so emptying restores the plain frame
        // sprite.
        m_Frame.SetSprite("Frame1_new");
    }


    /// <summary>
    /// 設定成被選取
    /// </summary>
    /// <param name="isSelected"></param>
    public void SetSelected(bool isSelected) {
        // Same effect as SetActive(isSelected) on the selection frame.
        if (isSelected) {
            m_SelectFrame.gameObject.SetActive(true);
        }
        else {
            m_SelectFrame.gameObject.SetActive(false);
        }
    }

}

/// <summary>
/// One day's cell in a daily reward row: SetData shows the first gift of a gift box and styles the
/// cell as a past, today or future day.
/// </summary>
public class cUI_DailyRewardItem : MonoBehaviour {

    public tk2dUIItem m_gameObject;

    public tk2dSlicedSprite m_passBG;
    public tk2dSprite m_futureBG;
    public tk2dSprite m_flare;

    public tk2dSprite m_icon;
    public tk2dSprite m_frameLight;
    public tk2dSprite m_frame;

    public TMPro.TextMeshPro m_amountText;

    public tk2dSprite m_GotIcon;

    protected virtual void Awake()
    {
    }

    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Recurses through every descendant of gameObj; gameObj itself keeps its own active state.
    /// </summary>
    private void SetAllActive(GameObject gameObj, bool active)
    {
        foreach(Transform child in gameObj.transform)
        {
            child.gameObject.SetActive(active);
            SetAllActive(child.gameObject, active);
        }
    }

    /// <summary>
    /// Recursively sets only the alpha on each tk2dBaseSprite and tk2dTextMesh below gameObj,
    /// keeping their RGB; gameObj's own components and other renderer types keep their alpha.
    /// </summary>
    private void SetAllAlpha(GameObject gameObj, float alpha)
    {
        Color tempColor;
        tk2dBaseSprite child_base = null;
        tk2dTextMesh child_text = null;
        foreach (Transform child in gameObj.transform)
        {
            child_base = child.GetComponent<tk2dBaseSprite>();
            if (child_base)
            {
                tempColor = child_base.color;
                tempColor.a = alpha;
                child_base.color = tempColor;
            }
            child_text = child.GetComponent<tk2dTextMesh>();
            if (child_text)
            {
                tempColor = child_text.color;
                tempColor.a = alpha;
                child_text.color = tempColor;
            }
            SetAllAlpha(child.gameObject, alpha);
        }
    }

    /// <summary>
    /// Only Gifts[0] is shown, so the gift box must exist and hold at least one gift. state is
    /// passed only to the Past case, where 0 means not claimed and any other value means claimed.
    /// </summary>
    public void SetData(DailyRewardType type, int giftID, int state )
    {
        S_GiftBox_Tmp giftBox = GameDataDB.GiftBoxDB.GetData(giftID);

        S_GiftData gift = giftBox.Gifts[0];

        SpriteHelper.SetGiftIconSprite(m_icon, null, gift.Type, gift.ID);

        // Stops any flare rotation left from an earlier "today" setup and resets the angle to 180,
        // so a reused cell showing a past or future day does not keep spinning.
        m_flare.transform.DOKill();
        m_flare.transform.localEulerAngles = new Vector3(0, 0, 180);

        switch (type)
        {
            case DailyRewardType.Past:
                SetItemPast(state);
                break;
            case DailyRewardType.Today:
                SetItemToday();
                break;
            case DailyRewardType.Future:
                SetItemFuture();
                break;
        }
        // The state setup deactivates every descendant of m_gameObject, so the amount text is
        // enabled again after it.
        m_amountText.text = string.Format("x{0}", gift.Count);
        m_amountText.gameObject.SetActive(true);

        // Starts from the transform's scale and replaces only x and y per gift type; z is kept,
        // and types not listed here use the transform's own x and y.
        Vector3 tempScale = m_icon.transform.localScale;
        switch (gift.Type)
        {
            case ENUM_GiftType.ENUM_GiftType_ItemmallPoint:
                tempScale.x = 1.1f;
                tempScale.y = 1.1f;
                break;
            case ENUM_GiftType.ENUM_GiftType_Gold:
                tempScale.x = 1.1f;
                tempScale.y = 1.1f;
                break;
            case ENUM_GiftType.ENUM_GiftType_SP:
                tempScale.x = 1.1f;
                tempScale.y = 1.1f;
                break;
            case ENUM_GiftType.ENUM_GiftType_Citizen:
                tempScale.x = 0.65f;
                tempScale.y = 0.65f;
                break;
            case ENUM_GiftType.ENUM_GiftType_GachaTicket:
                // Gacha tickets choose by the item mall icon name: the "Icon_Ticket_new" icon uses
                // 1.0 and any other ticket icon uses 1.2.
                S_ItemMall_Tmp itemMall_Tmp = GameDataDB.ItemMallDB.GetData(gift.ID);
                if (itemMall_Tmp.IconResID == "Icon_Ticket_new")
                {
                    tempScale.x = 1.0f;
                    tempScale.y = 1.0f;
                }
                else
                {
                    tempScale.x = 1.2f;
                    tempScale.y = 1.2f;
                }
                break;
            case ENUM_GiftType.ENUM_GiftType_Item:
                tempScale.x = 1.2f;
                tempScale.y = 1.2f;
                break;
        }

        // The result goes to the sprite's scale property, not the transform, so the transform
        // scale read above stays the base for the next call.
        tk2dSprite tempSprite = m_icon.transform.GetComponent<tk2dSprite>();
        tempSprite.scale = tempScale;
    }

    /// <summary>
    /// Common reset for all three states: deactivates every descendant and disables the click
    /// component, then turns the gift icon back on.
    /// </summary>
    private void ItemObjectInit()
    {
        SetAllActive(m_gameObject.gameObject, false);
        m_gameObject.enabled = false;
        m_icon.gameObject.SetActive(true);
    }

    public void SetItemPast(int isGot)
    {
        ItemObjectInit();
        m_passBG.gameObject.SetActive(true);
        // 0 hides the claimed mark; any other value shows it.
        if (isGot == 0)
            m_GotIcon.gameObject.SetActive(false);
        else
            m_GotIcon.gameObject.SetActive(true);

        // The whole cell is dimmed to 0.3, then the past background is set to 0.4 and the claimed
        // mark to full alpha; the order matters because SetAllAlpha would overwrite these values
        // if they are descendants.
        SetAllAlpha(m_gameObject.gameObject, 0.3f);
        Color tempColor = m_passBG.color;
        tempColor.a = 0.4f;
        m_passBG.color = tempColor;

        tempColor = m_GotIcon.color;
        tempColor.a = 1.0f;
        m_GotIcon.color = tempColor;
    }

    public void SetItemToday()
    {
        ItemObjectInit();
        // Only the today cell is clickable.
        m_gameObject.enabled = true;
        m_frame.gameObject.SetActive(true);
        m_frameLight.gameObject.SetActive(true);
        m_flare.gameObject.SetActive(true);
        
        Vector3 newEuler = new Vector3(0, 0, 360.0f);
        // Rotates from the 180 set in SetData to 360 in 2 s; Incremental looping adds another 180
        // degrees each cycle, so the flare turns steadily at 90 degrees per second until the
        // DOKill in SetData.
        m_flare.transform.DOLocalRotate(newEuler, 2.0f).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);
        // Logs how many tweens are playing after this one starts.
        Debug.Log(string.Format("Tweener Count:{0}", DOTween.PlayingTweens().Count));
        SetAllAlpha(m_gameObject.gameObject, 1.0f);
    }

    public void SetItemFuture()
    {
        ItemObjectInit();
        m_futureBG.gameObject.SetActive(true);
        // Full alpha is restored first to undo any dimming from an earlier past-day setup, then
        // the future background alone is set to 0.4.
        SetAllAlpha(m_gameObject.gameObject, 1.0f);
        Color tempColor = m_futureBG.color;
        tempColor.a = 0.4f;
        m_futureBG.color = tempColor;
    }
}

/// <summary>
/// Event list row: Awake sets fixed titles and hooks the click, SetData fills the row and starts a
/// per-second countdown, and the selection flag picks the colors.
/// </summary>
public class cUI_EventListSlot : MonoBehaviour {

    public tk2dSpriteFromTexture m_Icon;
    public tk2dSlicedSprite m_BG;
    public TextMesh m_EventNameText;
    public tk2dSprite m_NewSprite;
    public TextMesh m_StartTitle;
    public TextMesh m_StartDetail;
    public TextMesh m_StartTimeTitle;
    public TextMesh m_StartTime;
    public TextMesh m_RemainTime;
    public TextMesh m_ProgressText;
    public tk2dUIItem m_ItemButton;
    public tk2dSprite m_CompletedIcon;

    /// <summary>
    /// Compared each tick against UtcNow plus Project2App.instance.CorrectionTime.
    /// </summary>
    private DateTime m_EndTime;
    private bool m_Selected;

    protected virtual void Awake()
    {
        m_Selected = false;
        m_StartTitle.text = GameDataDB.StrID(2404);
        m_StartTimeTitle.text = GameDataDB.StrID(2405);
        // A click only selects this row; nothing in this class calls SetSelected(false), so
        // deselecting is up to the owner.
        m_ItemButton.OnClickUIItem += SlotOnClick;
    }

    public void SetData(EventSlotData slotData)
    {
        m_EventNameText.text = slotData.m_Name;
        
        // The icon stays hidden until SetIconTexture receives the texture, so the previous event's
        // icon is not shown in the meantime.
        m_Icon.gameObject.SetActive(false);
        Project2App.instance.m_TextureManager.DoPreLoadTexture(slotData.m_IconID, SetIconTexture);

        S_PvpLv_Tmp PvpLvData = GameDataDB.PvpLvDB.GetData(slotData.m_PveLv);
        // Progress packs world and stage as tens and units, e.g. 23 shows "3-4" above the level
        // name; a negative value shows only the level name.
        if (slotData.m_PveProgress >= 0)
        {
            int WorldLv = (slotData.m_PveProgress / 10)+1;
            int StageLv = (slotData.m_PveProgress % 10) + 1;
            m_StartDetail.text = string.Format("{0}\"{1}-{2}\"\n", GameDataDB.StrID(1024), WorldLv, StageLv);
            m_StartDetail.text += PvpLvData.Name_CH;
        }
        else
        {
            m_StartDetail.text = PvpLvData.Name_CH;
        }

        DateTime now = DateTime.UtcNow;
        // Maps DayOfWeek to 1–7 with Sunday as 7, then walks back one day at a time until it
        // equals m_Cycle. For example, Wednesday (3) with cycle 1 goes 3→2→1, giving a difference
        // of 2 and a start date two days ago. m_Cycle must be 1–7, otherwise the loop never
        // matches.
        int DayInWeek = (int)now.DayOfWeek;
        if (DayInWeek == 0) { DayInWeek = 7; }      // DayOfWeek: Sun~Sat: 0~6
        int Difference = 0;
        while(DayInWeek != slotData.m_Cycle)
        {
            DayInWeek--;
            if(DayInWeek == 0) { DayInWeek = 7; }
            Difference++;
        }
        if(Difference > 0)  { now = now.AddDays(-Difference); }
        // Shows year/month/day and the begin hour without zero padding, e.g. hour 9 prints "9:00".
        m_StartTime.text = string.Format("{0}/{1}/{2} {3}:00", now.Year, now.Month, now.Day, slotData.m_BeginHour);

        m_EndTime = slotData.m_EndTime;
        // Called once now so the text is correct before the first tick; CancelInvoke runs before
        // InvokeRepeating so reusing the row does not stack a second timer.
        UpdateRemainTime();
        CancelInvoke("UpdateRemainTime");
        InvokeRepeating("UpdateRemainTime", 1.0f, 1.0f);

        // Completed only when current progress exceeds the maximum; equal values still show "n/n".
        if (slotData.m_NowProgress > slotData.m_MaxProgress)
        {
            m_ProgressText.text = string.Format("{0} {1}", GameDataDB.StrID(2407), GameDataDB.StrID(2417));
            m_CompletedIcon.gameObject.SetActive(true);
        }
        else
        {
            m_ProgressText.text = string.Format("{0} {1}/{2}", GameDataDB.StrID(2407), slotData.m_NowProgress, slotData.m_MaxProgress);
            m_CompletedIcon.gameObject.SetActive(false);
        }

        m_NewSprite.gameObject.SetActive(slotData.m_IsNew);
    }

    /// <summary>
    /// Texture manager callback: shows the icon and builds its sprite at 1 pixel per meter,
    /// anchored at the middle.
    /// </summary>
    private void SetIconTexture(Texture texture)
    {
        m_Icon.gameObject.SetActive(true);
        m_Icon.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1), texture, tk2dBaseSprite.Anchor.MiddleCenter);
    }

    /// <summary>
    /// Selection decides the background and start-time text colors, then the remaining time is
    /// refreshed because its color also depends on m_Selected.
    /// </summary>
    private void UpdateUI()
    {
        if(m_Selected)
        {
            m_BG.SetSprite("SelectedLongFrame1_new");

            m_StartTitle.color = Mit2DUtility.ConvertRGBToColor(10,75,105);
            m_StartDetail.color = Mit2DUtility.ConvertRGBToColor(255,255,255);
            m_StartTimeTitle.color = Mit2DUtility.ConvertRGBToColor(10,75,105);
            m_StartTime.color = Mit2DUtility.ConvertRGBToColor(255,255,255);
        }
        else
        {
            m_BG.SetSprite("LongFrame_GrayBlue");

            m_StartTitle.color = Mit2DUtility.ConvertRGBToColor(42, 182, 255);
            m_StartDetail.color = Mit2DUtility.ConvertRGBToColor(200, 240, 255);
            m_StartTimeTitle.color = Mit2DUtility.ConvertRGBToColor(42, 182, 255);
            m_StartTime.color = Mit2DUtility.ConvertRGBToColor(200, 240, 255);
        }

        UpdateRemainTime();
    }

    private void UpdateRemainTime()
    {
        DateTime now = DateTime.UtcNow;
        // Remaining time is the end time minus corrected server time; once it reaches zero or
        // below, the repeating call cancels itself and zero is shown.
        TimeSpan TimeLeft = m_EndTime - (now + Project2App.instance.CorrectionTime);
        TimeSpan zero = new TimeSpan(0);
        if(TimeLeft <= zero)
        {
            CancelInvoke("UpdateRemainTime");
            TimeLeft = zero;
        }

        m_RemainTime.text = string.Format("{0} {1}", GameDataDB.StrID(2406), Mit2DUtility.TimeSpanToString(TimeLeft));

        // Under one hour left, the text turns red-toned; each selection state has its own pair of
        // colors.
        if(m_Selected)
        {
            if(TimeLeft.TotalHours < 1.0)
                m_RemainTime.color = Mit2DUtility.ConvertRGBToColor(133, 0, 0);
            else
                m_RemainTime.color = Mit2DUtility.ConvertRGBToColor(0,255,240);
        }
        else
        {
            if(TimeLeft.TotalHours < 1.0)
                m_RemainTime.color = Mit2DUtility.ConvertRGBToColor(255,42,0);
            else
                m_RemainTime.color = Mit2DUtility.ConvertRGBToColor(20,235,255);
        }
    }

    /// <summary>
    /// Stores the flag and redraws immediately.
    /// </summary>
    public void SetSelected(bool isSelected)
    {
        m_Selected = isSelected;
        UpdateUI();
    }

    private void SlotOnClick(tk2dUIItem uiItem)
    {
        SetSelected(true); 
    }
}

/// <summary>
/// GM command row bound by path in Init, which sets placeholder texts; the button gets
/// SetIgnoreLock(true) before the texts are bound.
/// </summary>
public class cUI_GMCommandSlot {
    public tk2dUIItem m_Base;
    public tk2dTextMesh m_TextCommand;
    public TextMesh m_TextParameter;
    public TextMesh m_TextDescription;

    public S_GMCommand m_GMCommand;
    public int m_SlotGUID;

    public void Init(GameObject GameObjectParent)
    {
        m_Base = GameObjectParent.GetComponent<tk2dUIItem>();
        m_Base.SetIgnoreLock(true);
        m_TextCommand = GameObjectParent.transform.Find("ButtonGraphic/TextCommand").GetComponent<tk2dTextMesh>();
        m_TextCommand.text = "GM Command";

        m_TextParameter = GameObjectParent.transform.Find("ButtonGraphic/TextParameter").GetComponent<TextMesh>();
        m_TextParameter.text = "Parameter";

        m_TextDescription = GameObjectParent.transform.Find("ButtonGraphic/TextDescription").GetComponent<TextMesh>();
        m_TextDescription.text = "Description";
    }

    /// <summary>
    /// 設定GM指令資料
    /// </summary>
    public void SetData(S_GMCommand Command)
    {
        // Null input keeps the previous command and texts.
        if (Command == null) { return; }

        m_GMCommand = Command;

        m_TextCommand.text = m_GMCommand.Command;
        m_TextParameter.text = m_GMCommand.Parameter;
        m_TextDescription.text = m_GMCommand.Description;

    }
}

/// <summary>
/// God power ball slot; m_AnimContent and m_MainSprite come from cUI_BallBaseSlot after base.Init.
/// </summary>
public class cUI_GodPowerBallSlot : cUI_BallBaseSlot {
    public tk2dBaseSprite m_MainSprite_Disable;

    public GameObject m_LvContent;
    public TMPro.TextMeshPro m_LvText;
    public TMPro.TextMeshPro m_GodPowerAmount;
    public TMPro.TextMeshPro m_GodPowerMax;

    public GameObject m_NeedLvContent;
    public TextMesh m_NeedLvText;

    public S_GodPower m_GodPowerData;
    public S_GodPower_Tmp m_GodPowerTemplate;

    /// <summary>
    /// Must be set before SetData; it selects both the role data position and the template id.
    /// </summary>
    public int m_SlotGUID;      // slot的id(0~11)
    public int m_NowPos;

    public override void Init(tk2dUIItem GameObjectParent)
    {
        base.Init(GameObjectParent);

        m_MainSprite_Disable = m_AnimContent.transform.Find("MainSprite_Disable").GetComponent<tk2dBaseSprite>();
        m_MainSprite_Disable.gameObject.SetActive(false);

        m_LvContent = GameObjectParent.transform.Find("LvContent").gameObject;
        m_LvText = m_LvContent.transform.Find("LvText").GetComponent<TMPro.TextMeshPro>();
        m_GodPowerAmount = m_LvContent.transform.Find("GodPowerAmount").GetComponent<TMPro.TextMeshPro>();
        m_GodPowerMax = m_LvContent.transform.Find("GodPowerMax").GetComponent<TMPro.TextMeshPro>();

        m_NeedLvContent = GameObjectParent.transform.Find("NeedLvContent").gameObject;
        m_NeedLvText = m_NeedLvContent.transform.Find("NeedLvText").GetComponent<TextMesh>();
    }

    /// <summary>
    /// 設定slot資料
    /// </summary>
    public void SetData()
    {
        // Cleared first so a slot without data does not keep the previous power.
        m_GodPowerData = null;

        // Without a temple building, nothing visual is changed.
        S_BuildingData temple = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple);
        if(temple == null)
        {
            Debug.Log("無法取得神殿建築物資料");
            return;
        }

        bool isOwn = GUITemple.GetIsOwnGodPower(m_SlotGUID);

        // 預設lv1
        int godPowerLv = 1;
        // A slot with no entry at this position is treated as level 1.
        S_GodPower godPowerData = Project2App.instance.roleSystem.GetRoleData().GetGodPower_ByPos(m_SlotGUID);
        if(godPowerData != null)
        {
            m_GodPowerData = godPowerData;
            godPowerLv = godPowerData.lv;
        }

        // Template id is (slot + 1) * 10 + level, e.g. slot 2 at level 3 gives 33.
        int godPowerID = (m_SlotGUID + 1) * 10 + godPowerLv;
        S_GodPower_Tmp GodPowerTemplate = GameDataDB.GodPowerDB.GetData(godPowerID);
        if(GodPowerTemplate == null)
        {
            Debug.Log("無法取得神力樣版");
            return;
        }
        m_GodPowerTemplate = GodPowerTemplate;

        if(m_GodPowerTemplate.SkillIconResID != null)
        {
            m_MainSprite.SetSprite(m_GodPowerTemplate.SkillIconResID);
            // The disabled sprite name drops every "new" from the icon name and appends
            // "Disable_new", e.g. "Skill_A_new" gives "Skill_A_Disable_new".
            m_MainSprite_Disable.SetSprite(string.Format("{0}Disable_new", m_GodPowerTemplate.SkillIconResID.Replace("new", string.Empty)));
        }
        
        // Owned slots read nowCount from godPowerData, so ownership must come with a role entry at
        // this position.
        if(isOwn)
        {
            m_MainSprite.gameObject.SetActive(true);
            m_MainSprite_Disable.gameObject.SetActive(false);
            m_LvContent.SetActive(true);
            m_NeedLvContent.SetActive(false);
            
            m_LvText.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), godPowerLv);
            m_GodPowerAmount.text = godPowerData.nowCount.ToString();
            m_GodPowerMax.text = GodPowerTemplate.MaxHeap.ToString();
        }
        else
        {
            // Unowned slots fall through to the locked view, which rebuilds the level-1 template.
            SetEmpty();
        }
    }

    /// <summary>
    /// 設定成Slot內沒有資料
    /// </summary>
    public void SetEmpty()
    {
        // The locked view always uses the level-1 template, so its EnableLv is the requirement
        // shown.
        int godPowerLv = 1;
        int godPowerID = (m_SlotGUID + 1) * 10 + godPowerLv;
        S_GodPower_Tmp GodPowerTemplate = GameDataDB.GodPowerDB.GetData(godPowerID);
        if(GodPowerTemplate == null)
        {
            Debug.Log("無法取得神力樣版");
            return;
        }

        m_MainSprite.gameObject.SetActive(false);
        m_MainSprite_Disable.gameObject.SetActive(true);
        m_LvContent.SetActive(false);
        // With level 1 the id is at most 40 only for slots 0–2 (11, 21, 31); slot 3 gives 41 and
        // hides the requirement, although the text below is still set.
        if (godPowerID <= 40)
        {
            m_NeedLvContent.SetActive(true);
        }
        else {
            m_NeedLvContent.SetActive(false);
        }
        // StrID(3308) is used as a format string with EnableLv as {0}.
        m_NeedLvText.text = string.Format(GameDataDB.StrID(3308), GodPowerTemplate.EnableLv);
    }
}

/// <summary>
/// Prayer queue slot: SetData shows the power's icon, its queued count and a countdown bar for
/// either production or an upgrade.
/// </summary>
public class cUI_GodPowerPraySlot {
    public tk2dUIItem m_Base;
    public GameObject m_MainContent;
    public tk2dSprite m_GodPowerSprite;
    public TMPro.TextMeshPro m_PrayNumText;
    public tk2dUIProgressBar m_RemainTimeProgressBar;
    public TextMesh m_RemainTimeText;

    public S_GodPower m_GodPowerData;
    public S_GodPower_Tmp m_GodPowerTemplate;
    /// <summary>
    /// Passed to GetGodPower_ByPos and GUITemple.GetGodPowerTemplate; SetEmpty marks it -1.
    /// </summary>
    public int m_GodPowerGUID;      // 神力球的GUID(1~12)

    public void Init(GameObject GameObjectParent)
    {
        m_Base = GameObjectParent.GetComponent<tk2dUIItem>();
        m_MainContent = GameObjectParent.transform.Find("ButtonGraphic/MainContent").gameObject;

        m_GodPowerSprite = m_MainContent.transform.Find("GodPowerSprite").GetComponent<tk2dSprite>();
        m_PrayNumText = m_MainContent.transform.Find("PrayNumText").GetComponent<TMPro.TextMeshPro>();
        m_RemainTimeProgressBar = m_MainContent.transform.Find("RemainTimeProgressBar").GetComponent<tk2dUIProgressBar>();
        m_RemainTimeText = m_MainContent.transform.Find("RemainTimeText").GetComponent<TextMesh>();
    }
    public void SetData(int godPowerGUID)
    {
        // Negative positions, including the -1 SetEmpty writes, are ignored.
        if(godPowerGUID < 0){ return; }

        m_GodPowerGUID = godPowerGUID;

        S_GodPower godPowerData = Project2App.instance.roleSystem.GetRoleData().GetGodPower_ByPos(godPowerGUID);
        // When no data exists at this position, m_GodPowerData keeps its previous value.
        if (godPowerData != null)
        {
            m_GodPowerData = godPowerData;
        }

        S_GodPower_Tmp godPowerTemplate = GUITemple.GetGodPowerTemplate(godPowerGUID);
        if(godPowerTemplate == null)
        {
            Debug.Log("無法取得神力樣版");
            return;
        }
        m_GodPowerTemplate = GUITemple.GetGodPowerTemplate(godPowerGUID);

        m_GodPowerSprite.SetSprite(godPowerTemplate.SkillIconResID);
        // The timer widgets are hidden by default and only shown when a countdown below is active.
        m_RemainTimeProgressBar.gameObject.SetActive(false);
        m_RemainTimeText.gameObject.SetActive(false);

        // Without role data only the icon is updated; the count text keeps its last value.
        if (godPowerData == null) { return; }

        // A positive createOrder means production is queued and waitCount is shown; otherwise the
        // slot shows either an upgrade or nothing.
        if (godPowerData.createOrder > 0)
        {
            m_PrayNumText.text = string.Format("x{0:N0}", godPowerData.waitCount);

            // 製作中
            if (godPowerData.createOrder == 1 && godPowerData.createTime != new DateTime(1970, 1, 1))
            {
                TimeSpan elapsedTime = Mit2DUtility.ElapsedTime(godPowerData.createTime);
                TimeSpan fillTime = new TimeSpan(0, 0, godPowerTemplate.CreateTime);
                TimeSpan remainTime = fillTime - elapsedTime;

                // The bar shows the remaining fraction, e.g. a CreateTime of 600 s with 150 s
                // elapsed gives 450/600 = 0.75.
                m_RemainTimeProgressBar.Value = (float)(remainTime.TotalSeconds / fillTime.TotalSeconds);
                m_RemainTimeText.text = Mit2DUtility.TimeSpanToString(remainTime);

                m_RemainTimeProgressBar.gameObject.SetActive(true);
                m_RemainTimeText.gameObject.SetActive(true);
            }
        }
        else
        {
            // 升級
            if (godPowerData.upgradeTime != new DateTime(1970, 1, 1))
            {
                // An upgrade always counts as one item.
                m_PrayNumText.text = string.Format("x{0:N0}", 1);

                TimeSpan elapsedTime = Mit2DUtility.ElapsedTime(godPowerData.upgradeTime);
                TimeSpan fillTime = new TimeSpan(0, 0, godPowerTemplate.UpgradeTime);
                TimeSpan remainTime = fillTime - elapsedTime;

                m_RemainTimeProgressBar.Value = (float)(remainTime.TotalSeconds / fillTime.TotalSeconds);
                m_RemainTimeText.text = Mit2DUtility.TimeSpanToString(remainTime);

                m_RemainTimeProgressBar.gameObject.SetActive(true);
                m_RemainTimeText.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// 設定成Slot內沒有神力
    /// </summary>
    public void SetEmpty()
    {
        // Only the id is reset; sprite, texts and cached data keep their values.
        m_GodPowerGUID = -1;
    }
}
