/*
 * Runs a tutorial overlay. It loads guide records keyed by GUID from the UserGuideFS table, and
 * each record's played flag is mirrored into role data and JsonSlot_RoleSync. The play entry
 * points (by name, by type and condition, by GUID, or the queued CheckFlag guide) pick a record.
 * They skip it when its relative guide was already played or the player already has the building
 * it checks for; otherwise they pass its UserGuide template ID to ShowUserGuide. ShowUserGuide
 * instantiates the template's prefab, wires its click targets and stores NextID. Close then chains
 * to that ID, either at once or after LinkDelayTime counted down in Update, and only really closes
 * when no next ID remains. Open locks tk2d buttons and joins the map manager's input-lock list,
 * and the final Close undoes both.
 */
using DG.Tweening;
using GameFramework;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[PrefabAttribute("Prefabs/HUD/Menu/UserGuideMenu")]
public class GUIUserGuide : Singleton<GUIUserGuide>
{
    /// <summary>
    /// Full-screen catch-all button sized to the screen in Start. A click on it advances the guide
    /// only when no specific click target is wired.
    /// </summary>
    public tk2dUIItem m_BaseGUI;

    /// <summary>
    /// Instance of the current template's prefab under m_UserGuideContent. DelUIGameObject destroys
    /// it before the next guide is shown and on Close.
    /// </summary>
    private GameObject m_GuideUIGameObj;

    /// <summary>
    /// Map guide parented to a building's tile by ShowMapGuide. DelMapGuideUIGameObject removes it
    /// when its building target is clicked.
    /// </summary>
    private GameObject m_MapGuideUIGameObj;

    /// <summary>
    /// UserGuide template ID now on screen, or 0 when none. Close and DoEndAction read it to find
    /// LinkDelayTime, DialogueID and EndAction.
    /// </summary>
    private int m_NowGuideID;

    /// <summary>
    /// NextID of the current template. Any value above 0 makes Close chain to that guide instead of
    /// closing the overlay.
    /// </summary>
    private int m_NextGuideID;

    /// <summary>
    /// Guide to show once the map guide's building target is clicked. While it is nonzero,
    /// ShowNextTypeCheckFlagGuide does nothing.
    /// </summary>
    private int m_ClickNextGuideID;

    /// <summary>
    /// Building found by the last ShowMapGuide. The building click handler and the OpenUI
    /// GUIInfoAndUpgrade end action both use it.
    /// </summary>
    private Building m_Building;

    public tk2dSlicedSprite m_Background;

    /// <summary>
    /// Seconds left before Update shows m_NextGuideID. While it is above zero, clicks on the base
    /// button are ignored.
    /// </summary>
    private float m_DelayShow;

    /// <summary>
    /// Set when ShowUserGuide replaces a guide that is still on screen. The next
    /// OnDeviceReturnBtnPress then clears it instead of closing, so the new guide stays up.
    /// </summary>
    private bool m_bNoHide;

    /// <summary>
    /// This and the next two flags are true while the current prefab has a wired target of that
    /// kind. While any of them is true, the base button click does nothing.
    /// </summary>
    private bool m_bClickHere;

    private bool m_bClickBuilding;

    private bool m_bClickButton;

    /// <summary>
    /// Record GUID taken from the template's UserGuideFlag, which Close marks as played. -1 means
    /// nothing to mark.
    /// </summary>
    private int m_userGuideFlag;

    /// <summary>
    /// True from ShowUserGuide (or prefab creation) until the final Close. It keeps
    /// ShowNextTypeCheckFlagGuide from starting a guide over this one.
    /// </summary>
    private bool m_isShowingGuide;

    private bool m_pauseUserGuide;

    private string m_SaveFunctionName = string.Empty;

    public GameObject m_UserGuideContent;

    public GameObject m_InputMaskCollider;

    /// <summary>
    /// Holds the pending CheckFlag record's userGuideID, which is a template ID rather than a
    /// record key; -1 means nothing is pending.
    /// </summary>
    private int m_typeOneGuideGUID = -1;

    /// <summary>
    /// Record key of that pending CheckFlag guide, used for the unit check and for marking it
    /// played.
    /// </summary>
    private int m_typeOneUserGuideRecordID = -1;

    /// <summary>
    /// Guide records keyed by the GUID from UserGuideFS data.
    /// </summary>
    private Dictionary<int, UserGuideRecord> m_UserGuideDB = new Dictionary<int, UserGuideRecord>();

    protected virtual void Awake()
    {
        // Open locks every tk2d button, so the catch-all button must ignore that lock or the
        // overlay could never be dismissed.
        this.m_BaseGUI.SetIgnoreLock(ignoreLock: true);
        this.m_BaseGUI.OnClickUIItem += OnBaseBtn_Click;
        // Builds the record table at Awake, so role data must already be loaded, because each
        // record's played flag is read from it.
        this.ResetUserGuideData();
    }

    private void Start()
    {
        // Both colliders and the background get the full UI screen size, so the overlay catches a
        // touch anywhere and shades the whole screen.
        this.InitPos();
        BoxCollider component = this.m_BaseGUI.GetComponent<BoxCollider>();
        component.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1f);

        component = this.m_InputMaskCollider.GetComponent<BoxCollider>();
        component.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1f);

        this.m_Background.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI());
    }

    private void Update()
    {
        // The countdown runs only while positive and fires once, when it crosses zero. For
        // example, LinkDelayTime 1500 sets 1.5, which is reached after 1.5 s of frames.
        if (!(this.m_DelayShow <= 0f))
        {
            this.m_DelayShow -= Time.deltaTime;
            if (this.m_DelayShow <= 0f)
            {
                this.ShowUserGuide(this.m_NextGuideID);
            }
        }
    }

    private void OnDestroy()
    {
        // Releases the global button lock so the rest of the UI is not left frozen if the overlay
        // is destroyed mid-guide.
        tk2dUIItem.SetLockButton(lockButton: false);
    }

    public override void Open()
    {
        // Joins the map manager's input-lock list before opening, then locks tk2d buttons; after
        // this only items set to ignore the lock respond.
        Project2App.instance.mapManager.AddLockInputMenuList(base.gameObject);
        base.Open();
        tk2dUIItem.SetLockButton(lockButton: true);
    }

    public int GetNowGuideID()
    {
        return this.m_NowGuideID;
    }

    public int GetNextGuideID()
    {
        return this.m_NextGuideID;
    }

    public void InitNextGuideID()
    {
        // Clearing this makes the next Close a final close rather than a chain.
        this.m_NextGuideID = 0;
    }

    public override void Close()
    {
        // The previous prefab goes first, whether the guide chains or ends.
        this.DelUIGameObject();

        // The ID is kept locally because m_NowGuideID is reset before the template is read again
        // for delay and dialogue.
        int nowGuideID = this.m_NowGuideID;
        this.m_NowGuideID = 0;

        // The record named by the template's UserGuideFlag is marked played before chaining, so it
        // counts even if the chain is cut short.
        if (this.m_userGuideFlag >= 0)
        {
            this.SetUserGuidePlayed(this.m_userGuideFlag);
            this.m_userGuideFlag = -1;
        }
        // Chaining leaves the overlay open and the input lock held; only the final branch releases
        // them.
        if (this.m_NextGuideID > 0)
        {
            S_UserGuide_Tmp data = GameDataDB.UserGuideDB.GetData(nowGuideID);
            if (data != null && data.LinkDelayTime > 0)
            {
                // Milliseconds to seconds, for example 2000 becomes 2.0. Update calls
                // ShowUserGuide when this runs out.
                this.m_DelayShow = (float)data.LinkDelayTime * 0.001f;
            }
            else
            {
                this.ShowUserGuide(this.m_NextGuideID);
            }
        }
        else
        {
            // Final close: the button lock, the GUI and the lock-list entry are released together.
            tk2dUIItem.SetLockButton(lockButton: false);
            base.Close();

            if (this.m_SaveFunctionName.Length > 0)
            {
                this.m_SaveFunctionName = string.Empty;
            }

            Project2App.instance.mapManager.RemoveLockInputMenuList(base.gameObject);

            // After the last guide of a chain, the dialogue named by that last template's
            // DialogueID is shown if it exists.
            S_UserGuide_Tmp guideData = GameDataDB.UserGuideDB.GetData(nowGuideID);
            if (guideData != null)
            {
                int dialogueID = guideData.DialogueID;
                S_Dialogue_Tmp dialogueData = GameDataDB.DialogueDB.GetData(dialogueID);
                if (dialogueData != null)
                {
                    Singleton<GUIDialogue>.instance.ShowDialogue(dialogueID, -1);
                }
            }

            // Played flags may have changed, so the next pending CheckFlag guide is recomputed.
            // Clearing m_isShowingGuide lets ShowNextTypeCheckFlagGuide start it.
            this.m_typeOneGuideGUID = this.GetNextTypeCheckFlagGuideGUID();
            this.m_isShowingGuide = false;
        }
    }

    public override void CloseEX()
    {
        base.CloseEX();
    }

    public override bool OnDeviceReturnBtnPress()
    {
        // The current guide's end action runs before the close, so anything it opens appears under
        // whatever guide follows. The method returns true in every case, consuming the press.
        this.DoEndAction();
        if (!this.m_bNoHide)
        {
            this.Close();
        }
        else
        {
            this.m_bNoHide = false;
        }
        return true;
    }

    private void DelUIGameObject()
    {
        if (this.m_GuideUIGameObj != null)
        {
            UnityEngine.Object.Destroy(this.m_GuideUIGameObj);
            this.m_GuideUIGameObj = null;
        }
    }

    private void DelMapGuideUIGameObject()
    {
        if (this.m_MapGuideUIGameObj != null)
        {
            // Re-enables the HUD controls that ShowMapGuide disabled for the current game mode.
            if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_City)
            {
                GUIHUD.instance.EnableHUDMenu(true);
            }
            else if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Combat)
            {
                GUIHUDFight.instance.m_BackToMapMenuButton.enabled = true;
                GUIHUDFight.instance.m_FightButton.enabled = true;
            }
            Project2App.instance.mapManager.RemoveLockInputMenuList(this.m_MapGuideUIGameObj);
            UnityEngine.Object.Destroy(this.m_MapGuideUIGameObj);
            this.m_MapGuideUIGameObj = null;
        }
    }

    public void ResetUserGuideData()
    {
        // Rebuilds the table from data and role flags, then queues the first eligible CheckFlag
        // guide.
        this.CreateDB();
        this.m_typeOneGuideGUID = this.GetNextTypeCheckFlagGuideGUID();
    }

    public void UpdateNextTypeCheckFlagGuideGUID()
    {
        this.m_typeOneGuideGUID = this.GetNextTypeCheckFlagGuideGUID();
    }

    private void CreateDB()
    {
        // The table is cleared first, so repeated calls do not leave stale records.
        this.m_UserGuideDB.Clear();
        int dataSize = GameDataDB.UserGuideFSDB.GetDataSize();
        // Rewinds the ordered reader so the GetDataByOrder calls in the loop read the rows from
        // the first, dataSize times; null rows are skipped.
        GameDataDB.UserGuideFSDB.ResetByOrder();
        for (int i = 0; i < dataSize; i++)
        {
            S_UserGuideFS_Tmp dataByOrder = GameDataDB.UserGuideFSDB.GetDataByOrder();
            if (dataByOrder != null)
            {
                this.AddRecrodToUserGuideDB(dataByOrder.GUID, dataByOrder.Name, dataByOrder.CondType, dataByOrder.Cond, dataByOrder.UnitCheck, dataByOrder.UserGuideID, dataByOrder.RelativeGUID);
            }
        }
    }

    private void AddRecrodToUserGuideDB(int GUID, string name, int condType, int condition, int unitCheck, int userGuideID, int relativeGUID)
    {
        // On a duplicate GUID the first record is kept and the later one only logs a warning.
        if (this.m_UserGuideDB.ContainsKey(GUID))
        {
            Debug.LogWarning("AddRecrodToUserGuideDB:有重複的GUID[" + GUID + "]");
        }
        else
        {
            UserGuideRecord userGuideRecord = new UserGuideRecord();
            // Played state is taken from the saved role flag for this GUID.
            userGuideRecord.bPlayed = Project2App.instance.roleSystem.GetRoleData().GetUserGuideFlag(GUID);
            userGuideRecord.name = name;
            userGuideRecord.condType = (ENUM_UserGuideType)condType;
            userGuideRecord.cond = condition;
            userGuideRecord.unitCheck = unitCheck;
            userGuideRecord.userGuideID = userGuideID;
            userGuideRecord.relativeGUID = relativeGUID;
            this.m_UserGuideDB.Add(GUID, userGuideRecord);
        }
    }

    public void PlayWinPVEGuide(string pveID)
    {
        // The record name is built from the stage ID, for example pveID "3" looks up the record
        // named "WinPVE3".
        string name = "WinPVE" + pveID;
        this.PlayByName(name);
    }

    public bool PlayByTypeAndCondition(ENUM_UserGuideType type, int condition)
    {
        UserGuideRecord userGuideRecord = null;
        int num = -1;
        // Takes the first record in dictionary enumeration order whose type and condition both
        // match.
        foreach (KeyValuePair<int, UserGuideRecord> item in this.m_UserGuideDB)
        {
            if (item.Value.condType == type && item.Value.cond == condition)
            {
                userGuideRecord = item.Value;
                num = item.Key;
                break;
            }
        }
        if (userGuideRecord == null)
        {
            return false;
        }
        // An already played record does nothing and returns false.
        if (!userGuideRecord.bPlayed)
        {
            // If its relative guide was already played, this guide is written back as unplayed and
            // not shown.
            if (this.UserGuidePlayedCheckByGUID(userGuideRecord.relativeGUID))
            {
                this.SetUserGuideUnplayed(num);
            }
            else if (this.UserGuideUnitCheck(num))
            {
                this.SetUserGuidePlayed(num);
            }
            else
            {
                // True is returned only on this branch, where the guide is actually shown.
                this.ShowUserGuide(userGuideRecord.userGuideID);
                return true;
            }
        }
        return false;
    }

    public void PlayByName(string name)
    {
        UserGuideRecord userGuideRecord = null;
        int num = -1;
        foreach (KeyValuePair<int, UserGuideRecord> item in this.m_UserGuideDB)
        {
            // Records with no name are skipped, so a null name never matches.
            if (item.Value.name != null && item.Value.name.Equals(name))
            {
                userGuideRecord = item.Value;
                num = item.Key;
                break;
            }
        }
        // Same three outcomes as PlayByTypeAndCondition: relative played means mark unplayed, unit
        // already owned means mark played, otherwise show.
        if (userGuideRecord != null && !userGuideRecord.bPlayed)
        {
            if (this.UserGuidePlayedCheckByGUID(userGuideRecord.relativeGUID))
            {
                this.SetUserGuideUnplayed(num);
            }
            else if (this.UserGuideUnitCheck(num))
            {
                this.SetUserGuidePlayed(num);
            }
            else
            {
                this.ShowUserGuide(userGuideRecord.userGuideID);
            }
        }
    }

    public void PlayByGUID(int userGuideID)
    {
        UserGuideRecord userGuideRecord = null;
        int num = -1;
        foreach (KeyValuePair<int, UserGuideRecord> item in this.m_UserGuideDB)
        {
            // The argument is compared with the record key (the FS GUID), not with the record's
            // userGuideID.
            if (item.Key == userGuideID)
            {
                userGuideRecord = item.Value;
                num = item.Key;
                break;
            }
        }
        if (userGuideRecord != null && !userGuideRecord.bPlayed)
        {
            if (this.UserGuidePlayedCheckByGUID(userGuideRecord.relativeGUID))
            {
                this.SetUserGuideUnplayed(num);
            }
            else if (this.UserGuideUnitCheck(num))
            {
                this.SetUserGuidePlayed(num);
            }
            else
            {
                this.ShowUserGuide(userGuideRecord.userGuideID);
            }
        }
    }

    private bool UserGuideUnitCheck(int userGuideFSGUID)
    {
        UserGuideRecord userGuideRecord = null;
        int num = -1;
        foreach (KeyValuePair<int, UserGuideRecord> item in this.m_UserGuideDB)
        {
            if (item.Key == userGuideFSGUID)
            {
                userGuideRecord = item.Value;
                num = item.Key;
                break;
            }
        }
        // A negative unitCheck means the record has no unit condition.
        if (userGuideRecord.unitCheck < 0)
        {
            return false;
        }
        // Returns true when the map already holds a building of the unit type named by unitCheck.
        S_Unit_Tmp data = GameDataDB.UnitDB.GetData(userGuideRecord.unitCheck);
        if (Project2App.instance.mapManager.CheckHaveBuildingType(data))
        {
            return true;
        }
        return false;
    }

    public void PauseCheckFlagUserGuide()
    {
        m_pauseUserGuide = true;
    }

    public void ResumeCheckFlagUserGuide()
    {
        m_pauseUserGuide = false;
    }

    public void ShowNextTypeCheckFlagGuide()
    {
        // While paused, pending CheckFlag guides wait, but m_typeOneGuideGUID keeps its value for
        // later.
        if (m_pauseUserGuide)
        {
            return;
        }
        // Starts the pending guide only when nothing blocks it: no lock-list menu open, no guide
        // showing, not in road edit mode, and no map-guide follow-up waiting.
        if (this.m_typeOneGuideGUID != -1 && !Project2App.instance.mapManager.IsLockInputMenuOpen() && !this.m_isShowingGuide && !Project2App.instance.mapManager.RoadEditMode && this.m_ClickNextGuideID == 0)
        {
            // If the player already has the building the guide checks for, it is marked played
            // instead of shown.
            if (this.UserGuideUnitCheck(this.m_typeOneUserGuideRecordID))
            {
                this.SetUserGuidePlayed(this.m_typeOneUserGuideRecordID);
            }
            else
            {
                this.ShowUserGuide(this.m_typeOneGuideGUID);
            }
            // The pending slot is cleared in both branches; it is refilled by Close,
            // ResetUserGuideData or UpdateNextTypeCheckFlagGuideGUID.
            this.m_typeOneGuideGUID = -1;
            this.m_typeOneUserGuideRecordID = -1;
        }
    }

    private int GetNextTypeCheckFlagGuideGUID()
    {
        UserGuideRecord userGuideRecord = null;
        // Walks CheckFlag records in enumeration order and stops at the first eligible one.
        foreach (KeyValuePair<int, UserGuideRecord> item in this.m_UserGuideDB)
        {
            if (item.Value.condType != ENUM_UserGuideType.CheckFlag)
            {
                continue;
            }
            if (!item.Value.bPlayed)
            {
                // An unplayed record with cond -1 is eligible at once. Otherwise cond names the
                // key of a prerequisite record: for example, a record with cond 11 becomes
                // eligible only after record 11 is played.
                if (item.Value.cond == -1)
                {
                    userGuideRecord = item.Value;
                }
                else
                {
                    // cond must be an existing record key here, since the dictionary indexer
                    // throws on a missing key.
                    userGuideRecord = this.m_UserGuideDB[item.Value.cond];
                    userGuideRecord = ((!userGuideRecord.bPlayed) ? null : item.Value);
                }
            }
            if (userGuideRecord == null)
            {
                continue;
            }
            // A candidate whose relative guide was already played is written back as unplayed and
            // skipped, and the search goes on.
            if (this.UserGuidePlayedCheckByGUID(userGuideRecord.relativeGUID))
            {
                this.SetUserGuideUnplayed(item.Key);
                userGuideRecord = null;
                continue;
            }
            // Remembers which record key the returned template ID belongs to, for
            // ShowNextTypeCheckFlagGuide.
            this.m_typeOneUserGuideRecordID = item.Key;
            break;
        }
        if (userGuideRecord == null)
        {
            return -1;
        }
        return userGuideRecord.userGuideID;
    }

    public List<UserGuideRecord> GetRecordByType(ENUM_UserGuideType type)
    {
        List<UserGuideRecord> list = new List<UserGuideRecord>();
        foreach (KeyValuePair<int, UserGuideRecord> item in this.m_UserGuideDB)
        {
            if (item.Value.condType == ENUM_UserGuideType.FirstTimeFinishStage)
            {
                list.Add(item.Value);
            }
        }
        return list;
    }

    public void SetUserGuidePlayed(int GUID)
    {
        // Unknown GUIDs are ignored.
        if (this.m_UserGuideDB.ContainsKey(GUID))
        {
            this.m_UserGuideDB[GUID].bPlayed = true;

            // Writes the flag to role data and the sync slot as well as to the in-memory record,
            // so it persists.
            Project2App.instance.roleSystem.GetRoleData().SetUserGuideFlag(GUID, true);
            JsonSlot_RoleSync.SetUserGuideFlag(GUID, true);

            // Each completion is reported to the analytics manager as the pair begin/complete,
            // named "UserGuide" plus the GUID, for example "UserGuide35".
            Project2App.instance.m_TalkingDataManager.OnMissionBegin("UserGuide" + GUID.ToString());
            Project2App.instance.m_TalkingDataManager.OnMissionCompleted("UserGuide" + GUID.ToString());
            Debug.LogWarning("Send Talking Data: UserGuide" + GUID.ToString());

            // GUIDs 0 and 35 also report a Tapjoy action completion.
            if (GUID == 0)
                TapjoyUnity.Tapjoy.ActionComplete("YOUR_TAPJOY_ACTION_ID_1");
            else if (GUID == 35)
                TapjoyUnity.Tapjoy.ActionComplete("YOUR_TAPJOY_ACTION_ID_2");
        }
    }

    public void SetUserGuideUnplayed(int GUID)
    {
        // Unknown GUIDs are ignored; known ones are cleared in memory, role data and the sync
        // slot.
        if (this.m_UserGuideDB.ContainsKey(GUID))
        {
            this.m_UserGuideDB[GUID].bPlayed = false;
            Project2App.instance.roleSystem.GetRoleData().SetUserGuideFlag(GUID, false);
            JsonSlot_RoleSync.SetUserGuideFlag(GUID, false);
        }
    }

    /// <summary>
    /// 檢查某教學是否有完成過
    /// </summary>
    public bool UserGuidePlayedCheckByGUID(int GUID)
    {
        // A negative GUID means no relative guide, which counts as not played.
        if (GUID < 0)
        {
            return false;
        }
        UserGuideRecord userGuideRecord;
        this.m_UserGuideDB.TryGetValue(GUID, out userGuideRecord);
        if (userGuideRecord == null)
        {
            Debug.LogWarning("無法取得[" + GUID + "]的指導記錄");
            return false;
        }
        return userGuideRecord.bPlayed;
    }

    /// <summary>
    /// 檢查某教學是否有完成過
    /// </summary>
    public bool UserGuidePlayedCheckCommon(ENUM_UserGuideType type, int condition)
    {
        UserGuideRecord userGuideRecord = null;
        foreach (KeyValuePair<int, UserGuideRecord> item in this.m_UserGuideDB)
        {
            if (item.Value.condType == type && item.Value.cond == condition)
            {
                userGuideRecord = item.Value;
                break;
            }
        }
        // When no record matches, true is returned, so callers treat a guide that does not exist
        // as already done.
        if (userGuideRecord == null)
        {
            return true;
        }
        return userGuideRecord.bPlayed;
    }

    public void SkipUserGuide()
    {
        // Marks every record as played in memory, role data and the sync slot.
        foreach (int key in this.m_UserGuideDB.Keys)
        {
            this.m_UserGuideDB[key].bPlayed = true;
            Project2App.instance.roleSystem.GetRoleData().SetUserGuideFlag(key, true);
            JsonSlot_RoleSync.SetUserGuideFlag(key, true);
        }
    }

    public void UnskipUserGuide()
    {
    }

    public void ShowUserGuide(int UserGuildID)
    {
        Debug.Log("目前教學編號:" + UserGuildID);
        // This is set first, so no CheckFlag guide can start while this one is being built.
        this.m_isShowingGuide = true;

        // A guide still on screen is being replaced. For example, an end action run from
        // OnDeviceReturnBtnPress shows another guide, and the flag makes that same press skip its
        // Close.
        if (this.m_NowGuideID != 0)
        {
            this.m_bNoHide = true;
        }
        // An inactive overlay is opened, which takes the input lock; an active one only drops its
        // old prefab.
        if (!base.gameObject.activeInHierarchy)
        {
            this.Open();
        }
        else
        {
            this.DelUIGameObject();
        }
        // State is reset first, so the failure paths below close as a final close with nothing to
        // chain or mark.
        this.m_NowGuideID = 0;
        this.m_NextGuideID = 0;
        this.m_GuideUIGameObj = null;
        this.m_userGuideFlag = -1;
        S_UserGuide_Tmp data = GameDataDB.UserGuideDB.GetData(UserGuildID);
        if (data == null)
        {
            Debug.LogWarning("要開啟的教學[" + UserGuildID + "]檔案不存在");
            this.Close();
            return;
        }
        this.m_NowGuideID = UserGuildID;
        this.m_userGuideFlag = data.UserGuideFlag;
        this.m_Background.gameObject.SetActive(data.UseBG != 0);
        this.m_NextGuideID = data.NextID;
        // A template with no prefab name is used only for its end action and NextID. Close then
        // chains straight on or ends.
        if (data.GUIName == null || data.GUIName == string.Empty)
        {
            if (data.EndAction != null && data.EndAction.Length > 0)
            {
                this.DoEndAction();
                this.Close();
            }
            else
            {
                this.Close();
            }
            return;
        }
        this.m_GuideUIGameObj = this.CreateUserGuideGameObject(data);
        // If the prefab cannot be created, the template is handled like one without a prefab: its
        // end action still runs before Close.
        if (this.m_GuideUIGameObj == null)
        {
            Debug.LogError("教學UI[" + data.GUIName + "]生成失敗");
            if (data.EndAction != null && data.EndAction.Length > 0)
            {
                this.DoEndAction();
                this.Close();
            }
            else
            {
                this.Close();
            }
        }
        else
        {
            // Wires any tap targets in the prefab. The building flag is cleared because map guides
            // are set up separately by ShowMapGuide.
            this.Check_ClickHere(data);
            this.Check_ClickHereForButton(data);
            this.m_bClickBuilding = false;
        }
    }

    private void Check_ClickHere(S_UserGuide_Tmp pUserGuideTmp)
    {
        this.m_bClickHere = false;
        // A child named "ClickHere" that has a tk2dUIItem becomes the only thing that advances
        // this guide; the base button click is then ignored.
        GameObject gameObject = MitCustomTools.GetGameObject(this.m_GuideUIGameObj, "ClickHere", showError: false);
        if (!(gameObject == null))
        {
            tk2dUIItem component = gameObject.GetComponent<tk2dUIItem>();
            if (component == null)
            {
                Debug.LogWarning("教程中有ClickHere物件要指定給\uE181OButton元件");
            }
            else
            {
                this.m_bClickHere = true;
                component.OnClickUIItem += this.OnClickHereBtn_Click;
                component.SetIgnoreLock(ignoreLock: true);
            }
        }
    }

    private void Check_ClickHereForBuilding(S_UserGuide_Tmp pUserGuideTmp, GameObject guideUIGameObj)
    {
        this.m_bClickBuilding = false;
        // Same pattern for the map guide: its "ClickHereForBuilding" child, if it is a tk2dUIItem,
        // is wired to the building click handler.
        GameObject gameObject = MitCustomTools.GetGameObject(guideUIGameObj, "ClickHereForBuilding", showError: false);
        if (!(gameObject == null))
        {
            tk2dUIItem component = gameObject.GetComponent<tk2dUIItem>();
            if (component == null)
            {
                Debug.LogWarning("教程中有ClickHere物件要指定給\uE181OButton元件");
            }
            else
            {
                this.m_bClickBuilding = true;
                component.OnClickUIItem += this.OnClickHereForBuildingBtn_Click;
                component.SetIgnoreLock(ignoreLock: true);
            }
        }
    }

    private void Check_ClickHereForButton(S_UserGuide_Tmp pUserGuideTmp)
    {
        this.m_bClickButton = false;
        bool flag = false;
        // The flag records whether the template names a base UI, only so a missing marker object
        // can be reported.
        if (pUserGuideTmp.BaseUIName != null && pUserGuideTmp.BaseUIName != string.Empty)
        {
            flag = true;
        }
        // "ClickHereForButton" in the prefab only marks the guide type; the real target is a
        // button on another UI named by BaseUIName and UIElementName.
        GameObject gameObject = MitCustomTools.GetGameObject(this.m_GuideUIGameObj, "ClickHereForButton", showError: false);
        if (gameObject == null)
        {
            if (flag)
            {
                Debug.LogWarning("Prefab名稱: " + pUserGuideTmp.GUIName + "有Button類型但名稱可能錯誤");
            }
            return;
        }
        tk2dUIItem component = gameObject.GetComponent<tk2dUIItem>();
        if (component == null)
        {
            Debug.LogWarning("教程中有ClickHereForButton物件要指定給\uE181OButton元件");
            return;
        }
        if (pUserGuideTmp.BaseUIName == null || pUserGuideTmp.BaseUIName == string.Empty)
        {
            Debug.LogWarning("");
            return;
        }
        if (pUserGuideTmp.UIElementName == null || pUserGuideTmp.UIElementName == string.Empty)
        {
            Debug.LogWarning("教つき有ClickHereForButtonで、要記入 底板介面的名稱 UIElementName");
            return;
        }
        GameObject gameObject2 = null;
        // GUIHUD and GUIHUDFight are taken from their own instances; any other name is looked up
        // through the GUI manager.
        if (pUserGuideTmp.BaseUIName == "GUIHUD")
        {
            gameObject2 = GUIHUD.instance.gameObject;
        }
        else if (pUserGuideTmp.BaseUIName == "GUIHUDFight")
        {
            gameObject2 = GUIHUDFight.instance.gameObject;
        }
        else
        {
            cSingleton baseGUI = Project2App.instance.guiManager.GetGUI(pUserGuideTmp.BaseUIName);
            if (baseGUI == null)
            {
                Debug.Log(string.Format("指定的UI找不到:{0}", pUserGuideTmp.BaseUIName));
                return;
            }
            gameObject2 = baseGUI.gameObject;
        }
        if (!(gameObject2 == null))
        {
            GameObject gameObject4 = MitCustomTools.GetGameObject(gameObject2, pUserGuideTmp.UIElementName, showError: false);
            if (gameObject4 == null)
            {
                Debug.LogWarning(string.Format("找不到教學中指定的Button物件:{0}", pUserGuideTmp.UIElementName));
            }
            else
            {
                tk2dUIItem component2 = gameObject4.GetComponent<tk2dUIItem>();
                if (component2 == null)
                {
                    Debug.LogWarning("教學中指定物件並非\uE181OButton元件");
                }
                else
                {
                    // The real button gets the handler and ignores the lock, and the catch-all
                    // button is hidden so touches reach it. OnClickHereForButtonBtn_Click undoes
                    // all three.
                    this.m_bClickButton = true;
                    component2.OnClickUIItem += this.OnClickHereForButtonBtn_Click;
                    component2.SetIgnoreLock(ignoreLock: true);
                    this.m_BaseGUI.gameObject.SetActive(false);
                }
            }
        }
    }

    public GameObject CreateUserGuideGameObject(S_UserGuide_Tmp pUserGuideTmp)
    {
        if (pUserGuideTmp == null)
        {
            Debug.LogWarning("CreateUserGuideGameObject:傳入的指導檔案的是空的");
            return null;
        }
        // Map guides also pass through here, so creating one also marks a guide as showing.
        this.m_isShowingGuide = true;
        string path = "Prefabs/HUD/UserGuideUI/" + pUserGuideTmp.GUIName;
        GameObject original = Resources.Load(path, typeof(GameObject)) as GameObject;
        if (original == null)
        {
            Debug.LogWarning("CreateUserGuideGameObject:要使用的Prefab:[" + pUserGuideTmp.GUIName + "]不存在");
            return null;
        }
        GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(original);
        if (gameObject == null)
        {
            return null;
        }
        // New guides are placed under the content node with zero local position and unit scale;
        // ShowMapGuide reparents map guides afterwards.
        gameObject.transform.parent = Singleton<GUIUserGuide>.instance.m_UserGuideContent.transform;
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
        // Any of these anchor children present in the prefab are bound to the GUI screen camera;
        // absent names are skipped.
        SetCameraAnchor(gameObject, "Anchor (LowerCenter)");
        SetCameraAnchor(gameObject, "Anchor (MiddleCenter)");
        SetCameraAnchor(gameObject, "Anchor (MiddleRight)");
        SetCameraAnchor(gameObject, "Anchor (MiddleLeft)");
        SetCameraAnchor(gameObject, "Anchor (UpperLeft)");
        SetCameraAnchor(gameObject, "Anchor (LowerRight)");
        SetCameraAnchor(gameObject, "Anchor (LowerLeft)");
        SetCameraAnchor(gameObject, "Anchor (UpperRight)");
        SetCameraAnchor(gameObject, "Anchor (UpperCenter)");
        // Desc1 to Desc10 fill the groups Guild_1 to Guild_10; an empty description leaves that
        // group's prefab text unchanged.
        SetDescLab(gameObject, pUserGuideTmp.Desc1, "Guild_1");
        SetDescLab(gameObject, pUserGuideTmp.Desc2, "Guild_2");
        SetDescLab(gameObject, pUserGuideTmp.Desc3, "Guild_3");
        SetDescLab(gameObject, pUserGuideTmp.Desc4, "Guild_4");
        SetDescLab(gameObject, pUserGuideTmp.Desc5, "Guild_5");
        SetDescLab(gameObject, pUserGuideTmp.Desc6, "Guild_6");
        SetDescLab(gameObject, pUserGuideTmp.Desc7, "Guild_7");
        SetDescLab(gameObject, pUserGuideTmp.Desc8, "Guild_8");
        SetDescLab(gameObject, pUserGuideTmp.Desc9, "Guild_9");
        SetDescLab(gameObject, pUserGuideTmp.Desc10, "Guild_10");
        return gameObject;
    }

    private static void SetCameraAnchor(GameObject GuideUIGameObj, string CameraAnchorName)
    {
        // Each missing step (empty name, missing child, no anchor component, no camera) makes the
        // call a no-op.
        if (!(CameraAnchorName == null) && CameraAnchorName.Length != 0)
        {
            GameObject gameObject = MitCustomTools.GetGameObject(GuideUIGameObj, CameraAnchorName, showError: false);
            if (!(gameObject == null))
            {
                tk2dCameraAnchor component = gameObject.GetComponent<tk2dCameraAnchor>();
                if (!(component == null))
                {
                    Camera screenCamera = Project2App.instance.mit2DSystem.GetGUICamera().ScreenCamera;
                    if (!(screenCamera == null))
                    {
                        component.AnchorCamera = screenCamera;
                    }
                }
            }
        }
    }

    private static void SetDescLab(GameObject GuideUIGameObj, string strDesc, string GuideGroupName)
    {
        // Empty text is skipped before the lookup, so unused description slots never log a missing
        // group.
        if (strDesc == null || strDesc.Length == 0)
        {
            return;
        }
        if (GuideGroupName == null || GuideGroupName.Length == 0)
        {
            return;
        }
        GameObject gameObject = MitCustomTools.GetGameObject(GuideUIGameObj, GuideGroupName);
        if (gameObject == null)
        {
            Debug.LogWarning("教學畫面[" + GuideUIGameObj.name + "]中沒有包含物件[" + GuideGroupName + "]");
            return;
        }
        // The group is expected to hold a child "DescLab" with a TextMesh that receives the text.
        TextMesh component = gameObject.transform.Find("DescLab").GetComponent<TextMesh>();
        if (component == null)
        {
            return;
        }
        component.text = strDesc;
    }

    private void DoEndAction()
    {
        S_UserGuide_Tmp data = GameDataDB.UserGuideDB.GetData(this.m_NowGuideID);
        if (data == null)
        {
            Debug.LogWarning("DoEndAction:要開啟的教學[" + this.m_NowGuideID + "]檔案不存在");
        }
        else
        {
            if (data.EndAction == null || data.EndAction.Length == 0)
            {
                return;
            }
            // The command is matched by substring in the order CloseUI, OpenUI, OpenMapGuide,
            // Callback, and the first match wins.
            if (data.EndAction.IndexOf("CloseUI") >= 0)
            {
                this.DoEndAction_CloseUI(data.EndAction);
            }
            else if (data.EndAction.IndexOf("OpenUI") >= 0)
            {
                this.DoEndAction_OpenUI(data.EndAction);
            }
            else if (data.EndAction.IndexOf("OpenMapGuide") >= 0)
            {
                this.DoEndAction_OpenMapGuide(data.EndAction);
            }
            else if (data.EndAction.IndexOf("Callback") >= 0)
            {
                this.DoEndAction_Callback(data.EndAction);
            }
            else
            {
                Debug.LogWarning("教學結束:沒有針對命令[" + data.EndAction + "]設置結束動作");
            }
        }
    }

    private void DoEndAction_CloseUI(string Command)
    {
        string[] cmdWords = ConsoleCommand.GetCmdWords(Command);
        if (cmdWords.Length > 0)
        {
            // The second word is the GUI to hide, as in "CloseUI SomeGUI".
            string GUIName = cmdWords[1];
            if (!Project2App.instance.guiManager.HideGUI(GUIName))
            {
                Debug.LogWarning("教學結束:無法關閉指定的界面[" + GUIName + "]");
            }
        }
    }

    private void DoEndAction_OpenUI(string Command)
    {
        string[] cmdWords = ConsoleCommand.GetCmdWords(Command);
        if (cmdWords.Length > 0)
        {
            string GUIName = cmdWords[1];
            // GUIInfoAndUpgrade is opened in Upgrade mode if needed and filled from m_Building, so
            // an earlier map guide must have set that building.
            if (GUIName == typeof(GUIInfoAndUpgrade).Name)
            {
                if (!Singleton<GUIInfoAndUpgrade>.instance.gameObject.activeInHierarchy)
                {
                    Singleton<GUIInfoAndUpgrade>.instance.CustomOpen(false, ENUM_InfoAndUpgradeShowType.Upgrade);
                }
                Singleton<GUIInfoAndUpgrade>.instance.SetDataByBuildingGUID(this.m_Building.m_GUID);
            }
            else if (!Project2App.instance.guiManager.ShowGUI(GUIName))
            {
                Debug.LogWarning("教學結束:無法開起指定的界面[" + GUIName + "]");
            }
        }
    }

    private void DoEndAction_OpenMapGuide(string Command)
    {
        string[] cmdWords = ConsoleCommand.GetCmdWords(Command);
        if (cmdWords.Length > 0)
        {
            // Word 1 is the map guide's template ID and optional word 2 is the guide shown after
            // the building is clicked. For example, "OpenMapGuide 120 121" places template 120 on
            // its building and shows 121 after the tap.
            int result = 0;
            int.TryParse(cmdWords[1], out result);
            this.m_ClickNextGuideID = 0;
            if (cmdWords.Length >= 3)
            {
                int.TryParse(cmdWords[2], out this.m_ClickNextGuideID);
            }
            // A missing, non-numeric or zero ID is logged and nothing is shown.
            if (result == 0)
            {
                Debug.LogWarning("DoEndAction_OpenMapGuide:無法從指令[" + Command + "]取得指定MapGuideID");
            }
            else
            {
                // The map guide ID also serves as the building template ID used to find the
                // player's building.
                int buildingGUID = this.GetBuildingGUID(result, bShowMessage: true);
                this.ShowMapGuide(result, buildingGUID);
                // With a building the camera pans to it; without one the follow-up is dropped, so
                // it cannot hold back CheckFlag guides.
                Building building = Project2App.instance.mapManager.FindBuilding(buildingGUID);
                if (building != null)
                {
                    Mit2DCamera.MoveToBuilding(buildingGUID, (TweenCallback)null);
                }
                else
                {
                    this.m_ClickNextGuideID = 0;
                }
            }
        }
    }

    private void DoEndAction_Callback(string Command)
    {
        string[] cmdWords = ConsoleCommand.GetCmdWords(Command);
        // Expects exactly "Callback Target Method" and calls the named public parameterless method
        // on the target; unknown targets or other word counts do nothing.
        if (cmdWords.Length == 3)
        {
            if (cmdWords[1] == "GUIHUD")
            {
                MethodInfo method = GUIHUD.instance.GetType().GetMethod(cmdWords[2]);
                method.Invoke(GUIHUD.instance, null);
            }
            else if (cmdWords[1] == "GUIUserGuide")
            {
                MethodInfo method2 = this.GetType().GetMethod(cmdWords[2]);
                method2.Invoke(this, null);
            }
            else if (cmdWords[1] == "GUIHUDFight")
            {
                MethodInfo method3 = GUIHUDFight.instance.GetType().GetMethod(cmdWords[2]);
                method3.Invoke(GUIHUDFight.instance, null);
            }
            else if (cmdWords[1] == "MapManager")
            {
                MethodInfo method4 = Project2App.instance.mapManager.GetType().GetMethod(cmdWords[2]);
                method4.Invoke(Project2App.instance.mapManager, null);
            }
            else if (cmdWords[1] == "GUIOption")
            {
                MethodInfo method5 = Singleton<GUIOption>.instance.GetType().GetMethod(cmdWords[2]);
                method5.Invoke(Singleton<GUIOption>.instance, null);
            }
            else if (cmdWords[1] == "Mit2DUtility")
            {
                // Mit2DUtility methods are static, so the object passed to Invoke is not used as a
                // receiver.
                MethodInfo method6 = typeof(Mit2DUtility).GetMethod(cmdWords[2]);
                method6.Invoke(typeof(Mit2DUtility), null);
            }
        }
    }

    public int GetBuildingGUID(int MapGuideID, bool bShowMessage)
    {
        int num = -1;
        // In City mode the building is one of the player's own; in Combat mode it is a
        // defense-side building. Any other mode returns -1.
        if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_City)
        {
            num = GUIBuildingList.GetBuildingGUIDByTemplateID(MapGuideID);
        }
        else if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Combat)
        {
            num = GUIBuildingList.GetDefenseSideBuildingGUIDByTemplateID(MapGuideID);
        }
        if (num == -1)
        {
            Debug.LogWarning("GetBuildingGUID:無法取得指定的自己建築物:[" + MapGuideID + "]");
        }
        return num;
    }

    public void ShowMapGuide(int MapGuideID, int buildingGUID)
    {
        S_UserGuide_Tmp data = GameDataDB.UserGuideDB.GetData(MapGuideID);
        if (data == null)
        {
            Debug.LogWarning("ShowMapGuide:無法取得UserGuide[" + MapGuideID + "]的檔案");
        }
        else
        {
            // Without a matching building, no map guide is created.
            this.m_Building = Project2App.instance.mapManager.FindBuilding(buildingGUID);
            if (this.m_Building != null)
            {
                // A building already selected is deselected and selected again on its tile.
                if (this.m_Building.IsOnSelect)
                {
                    this.m_Building.LocatedTile.DeSelect();
                    this.m_Building.LocatedTile.OnSelect();
                }
                Tile locatedTile = this.m_Building.LocatedTile;
                this.m_MapGuideUIGameObj = this.CreateUserGuideGameObject(data);
                if (this.m_MapGuideUIGameObj == null)
                {
                    Debug.LogWarning("ShowMapGuide:無法產生教學介面[" + data.GUIName + "]");
                }
                else
                {
                    this.Check_ClickHereForBuilding(data, this.m_MapGuideUIGameObj);
                    // Hangs the guide from the building's tile, half the sprite height up. For
                    // example, a sprite 200 units tall puts it at local y 100.
                    this.m_MapGuideUIGameObj.transform.parent = locatedTile.transform;
                    this.m_MapGuideUIGameObj.transform.localPosition = new Vector3(0f, this.m_Building.GetComponent<tk2dSpriteAnimator>().Sprite.GetBounds().size.y * 0.5f, this.m_MapGuideUIGameObj.transform.localPosition.z);
                    this.m_MapGuideUIGameObj.transform.localScale = new Vector3(1f, 1f, 1f);
                    // Moves the guide and all of its children to the Default layer, since it now
                    // sits in the map rather than under the GUI content node.
                    Mit2DUtility.ChangeLayersRecursively(this.m_MapGuideUIGameObj.transform, "Default");
                    // HUD controls are disabled while the map guide is up; DelMapGuideUIGameObject
                    // re-enables them.
                    if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_City)
                    {
                        GUIHUD.instance.EnableHUDMenu(false);
                    }
                    else if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Combat)
                    {
                        GUIHUDFight.instance.m_BackToMapMenuButton.enabled = false;
                        GUIHUDFight.instance.m_FightButton.enabled = false;
                    }
                    Project2App.instance.mapManager.AddLockInputMenuList(this.m_MapGuideUIGameObj);
                }
            }
        }
    }

    private void OnBaseBtn_Click(tk2dUIItem uiItem)
    {
        // Ignored during a LinkDelayTime wait and whenever a specific tap target is wired.
        if (!(this.m_DelayShow > 0f) && !this.m_bClickHere && !this.m_bClickBuilding && !this.m_bClickButton)
        {
            this.OnDeviceReturnBtnPress();
        }
    }

    private void OnClickHereBtn_Click(tk2dUIItem uiItem)
    {
        this.OnDeviceReturnBtnPress();
    }

    private void OnClickHereForBuildingBtn_Click(tk2dUIItem uiItem)
    {
        // Selects the building's tile as if the player had tapped it, removes the map guide, then
        // shows the queued follow-up once.
        this.m_Building.LocatedTile.OnSelect();
        this.DelMapGuideUIGameObject();
        if (this.m_ClickNextGuideID > 0)
        {
            this.ShowUserGuide(this.m_ClickNextGuideID);
            this.m_ClickNextGuideID = 0;
        }
    }

    private void OnClickHereForButtonBtn_Click(tk2dUIItem uiItem)
    {
        // Restores the lock and the catch-all button. Unsubscribing keeps later presses of this
        // real button from advancing future guides.
        uiItem.SetIgnoreLock(ignoreLock: false);
        this.m_BaseGUI.gameObject.SetActive(true);
        this.OnDeviceReturnBtnPress();
        uiItem.OnClickUIItem -= this.OnClickHereForButtonBtn_Click;
    }
}
