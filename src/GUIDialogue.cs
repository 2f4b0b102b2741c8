/*
 * Shows a full-screen dialogue menu in which each template line supplies a portrait, a speaker
 * name, text, a background and effects, and names the next line through NextID. PlayDialogue sets
 * up a line. When the speaker changes it first loads the portrait asynchronously, and then
 * SetAndPlayEffect queues the entry, effect and text tweens in m_Effect1. EndDialogue plays an
 * exit tween whose callback, EndDialogueEffect, starts the next line. A line advances on a tap of
 * the screen-wide Next button or when the template's WaitTime, counted down in Update, runs out.
 * Citizen dialogues wait in a queue that CloseDialogue empties before the menu really closes, and
 * after that the last line's template may open a user guide.
 */
using System;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

// 對話選單頁
[Prefab("Prefabs/HUD/Menu/DialogueMenu")]
public class GUIDialogue : Singleton<GUIDialogue>
{
    /// <summary>
    /// Its BoxCollider is resized to the whole UI screen in Start.
    /// </summary>
    public GameObject m_InputMaskCollider;

    /// <summary>
    /// Start points all nine anchors at the GUI screen camera.
    /// </summary>
    public tk2dCameraAnchor m_CameraAnchorUpperLeft;
    public tk2dCameraAnchor m_CameraAnchorUpperRight;
    public tk2dCameraAnchor m_CameraAnchorUpperCenter;
    public tk2dCameraAnchor m_CameraAnchorMiddleLeft;
    public tk2dCameraAnchor m_CameraAnchorMiddleRight;
    public tk2dCameraAnchor m_CameraAnchorMiddleCenter;
    public tk2dCameraAnchor m_CameraAnchorLowerLeft;
    public tk2dCameraAnchor m_CameraAnchorLowerRight;
    public tk2dCameraAnchor m_CameraAnchorLowerCenter;

    public tk2dSlicedSprite m_UpLine;
    public tk2dSlicedSprite m_DownLine;
    public tk2dSlicedSprite m_Background;
    public tk2dSlicedSprite m_SharkSprite;
    public tk2dSpriteFromTexture m_ImageIconLeft;
    public tk2dSpriteFromTexture m_ImageIconRight;
    public tk2dSprite m_ImageIconLeftForColor;
    public tk2dSprite m_ImageIconRightForColor;
    public tk2dUIItem m_NextBtn;
    public tk2dUIItem m_SkipBtn;
    public tk2dUIItem m_DebugBtn;
    public TextMesh m_SkipBtnLab;
    public TextMesh m_PressToContinueLab;

    public tk2dSlicedSprite m_dialogFrame;
    public TextMesh m_dialogText;
    public SmartTextMesh m_SmartTextMesh;

    public tk2dSlicedSprite m_nameFrameRight;
    public TextMesh m_nameTextRight;

    public tk2dSlicedSprite m_nameFrameLeft;
    public TextMesh m_nameTextLeft;

    public tk2dSprite m_dialogClickHere;

    public tk2dSlicedSprite m_dialogBGLeft;
    public tk2dSlicedSprite m_dialogBGRight;

    /// <summary>
    /// Animation curves taken in Awake from the left icon's HOTweenComponent. They stay null when
    /// the matching tween is missing or does not use the AnimationCurve ease. SetDialogueEffect
    /// reuses them for the shake and color effects.
    /// </summary>
    private AnimationCurve m_OrgImageColorAnimtionCurve;
    private AnimationCurve m_OrgImagePositionAnimtionCurve;
    // ------------------------------------------------------------------------------
    private System.Action m_CallBack;
    
    /// <summary>
    /// Queue of pending citizen dialogue IDs. m_CitizenStarLV holds the matching star level at the
    /// same index, so the two lists must always be added to and removed from together.
    /// </summary>
    private List<int> m_CitizenDialogueList = new List<int>();
    private List<int> m_CitizenStarLV = new List<int>();

    /// <summary>
    /// Resting local positions of the two portraits, captured in Awake. EndDialogue and
    /// ResetGUIElement restore them after a move or shake tween has shifted a portrait.
    /// </summary>
    private Vector3 m_OrgImageLeftlocalPos = Vector3.zero;
    private Vector3 m_OrgImageRightlocalPos = Vector3.zero;
    /// <summary>
    /// Holds every tween of the current line under integer IDs. PlayDialogue and EndDialogue clear
    /// it before they queue new tweens.
    /// </summary>
    private GUISlideEffect m_Effect1 = new GUISlideEffect();
    /// <summary>
    /// Seconds left before the current line ends by itself. It is set from WaitTime, and Update
    /// only counts it down while it is positive.
    /// </summary>
    private float m_EndTimer;

    /// <summary>
    /// Template ID of the line on screen. It starts at -1, so taps are ignored until a dialogue has
    /// been played.
    /// </summary>
    private int m_NowDialogueID = -1;
    /// <summary>
    /// Tap cooldown in seconds. PlayDialogue resets it to 0.5, and a tap only moves on to the next
    /// line once it drops to zero or below.
    /// </summary>
    private float m_NextDialogueTimer = 0.5f;
    private ENUM_MoveType m_emMoveType;
    /// <summary>
    /// True while the exit tween of a line is running. It stops EndDialogue and PlayDialogue from
    /// running a second time before EndDialogueEffect clears it.
    /// </summary>
    private bool m_bWaithFinish;
    private bool m_IgnoreDialogueTime;
    /// <summary>
    /// True when this line has the same HeadImage and Position as the previous one. In that case
    /// the portrait is not reloaded and the name is not animated again.
    /// </summary>
    private bool m_samePerson;
    /// <summary>
    /// Both buttons are disabled from the start of PlayDialogue until SetAndPlayEffect has queued
    /// all of the line's effects.
    /// </summary>
    private bool m_ButtonClickEnable;
    /// <summary>
    /// Head image and position of the line that just ended, set in EndDialogueEffect. Close resets
    /// them so that the first line of a new dialogue never counts as the same person.
    /// </summary>
    private string m_lastHeadImage = string.Empty;
    private int m_lastPosition = -1;

    /// <summary>
    /// Widgets picked for the current line by its Position in PlayDialogue. CB_ShowFinish and
    /// OnNextBtn_Click read them later.
    /// </summary>
    private tk2dSpriteFromTexture m_pTargetImageIcon;
    private TextMesh m_pDialogueLabel;
    private TextMesh m_pNameLabel;
    private tk2dBaseSprite m_pBackground;
    private tk2dBaseSprite m_pClickHere;
    /// <summary>
    /// Template of the line on screen. CloseDialogue reads its UserGuideID after the menu closes.
    /// </summary>
    private S_Dialogue_Tmp m_pDialogueTmp;

    protected virtual void Awake()
    {
        // Stores the portraits' resting positions before any tween can move them.
        m_OrgImageLeftlocalPos = m_ImageIconLeft.transform.localPosition;
        m_OrgImageRightlocalPos = m_ImageIconRight.transform.localPosition;
        //改變顏色用的元件需要事先拿掉
        HOTweenComponent eff_color = m_ImageIconLeft.transform.GetComponent<HOTweenComponent>();
        // Removing the color tween from tweenDatas keeps the component from using it on its own,
        // while the curve is kept for the color effect. The curve is only taken when the entry
        // uses the AnimationCurve ease.
        int eff_color_remove_index = eff_color.tweenDatas.FindIndex(r => r.id == "TweenColor");
        if(eff_color_remove_index == -1)
        {
            Debug.LogWarning("[" + m_ImageIconLeft.name + "]上沒有TweenColor元件");
        }
        else
        {
            HOTweenManager.HOTweenData tweenData = eff_color.tweenDatas[eff_color_remove_index];
            if(tweenData != null && tweenData.easeType == Holoville.HOTween.EaseType.AnimationCurve)
            {
                m_OrgImageColorAnimtionCurve = tweenData.animationCurve;
                eff_color.tweenDatas.RemoveAt(eff_color_remove_index);
            }
        }
        //改變位置用的元件需要事先拿掉
        HOTweenComponent eff_position = m_ImageIconLeft.transform.GetComponent<HOTweenComponent>();
        // Same treatment for the local-position tween, whose curve drives the portrait shake. It
        // is also looked up on the left icon.
        int eff_position_remove_index = eff_position.tweenDatas.FindIndex(r => r.id == "TweenLocalPosition");
        if (eff_position_remove_index == -1)
        {
            Debug.LogWarning("[" + m_ImageIconLeft.name + "]上沒有TweenLocalPosition元件");
        }
        else
        {
            HOTweenManager.HOTweenData tweenData = eff_position.tweenDatas[eff_position_remove_index];
            if (tweenData != null && tweenData.easeType == Holoville.HOTween.EaseType.AnimationCurve)
            {
                m_OrgImagePositionAnimtionCurve = tweenData.animationCurve;
                eff_position.tweenDatas.RemoveAt(eff_position_remove_index);
            }
        }
    }

    private void Start()
    {
        InitPos();
        m_SharkSprite.gameObject.SetActive(false);

        Camera guiCamera = Project2App.instance.mit2DSystem.GetGUICamera().ScreenCamera;
        m_CameraAnchorUpperCenter.AnchorCamera = guiCamera;
        m_CameraAnchorUpperLeft.AnchorCamera = guiCamera;
        m_CameraAnchorUpperRight.AnchorCamera = guiCamera;
        m_CameraAnchorMiddleCenter.AnchorCamera = guiCamera;
        m_CameraAnchorMiddleLeft.AnchorCamera = guiCamera;
        m_CameraAnchorMiddleRight.AnchorCamera = guiCamera;
        m_CameraAnchorLowerCenter.AnchorCamera = guiCamera;
        m_CameraAnchorLowerLeft.AnchorCamera = guiCamera;
        m_CameraAnchorLowerRight.AnchorCamera = guiCamera;

        // A full-screen collider behind the menu blocks taps from reaching anything under the
        // dialogue.
        BoxCollider col = m_InputMaskCollider.GetComponent<BoxCollider>();
        col.size = new Vector3(SpriteHelper.GetScreenWidthForUI(),
            SpriteHelper.GetScreenHeightForUI(), 1);
        // The lines and the background are stretched to the screen width, and each of the two
        // dialogue backgrounds gets half of it.
        m_UpLine.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI(), m_UpLine.dimensions.y);
        m_DownLine.dimensions  = new Vector3(SpriteHelper.GetScreenWidthForUI(), m_UpLine.dimensions.y);
        m_Background.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI());
        m_dialogBGLeft.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI()/2, m_dialogBGLeft.dimensions.y);
        m_dialogBGRight.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI()/2, m_dialogBGRight.dimensions.y);

        // The Next button's collider covers the whole screen, so a tap anywhere advances the
        // dialogue.
        col = m_NextBtn.GetComponent<BoxCollider>();
        col.size = new Vector3(SpriteHelper.GetScreenWidthForUI(),
            SpriteHelper.GetScreenHeightForUI(), 1);
        m_NextBtn.OnClickUIItem += OnNextBtn_Click;
        m_SkipBtn.OnClickUIItem += OnSkipFinishBtn_Click;
        m_DebugBtn.OnClickUIItem += OnDebugBtn_Click;
        // The debug button is hidden, so OnDebugBtn_Click is only reachable when something turns
        // it back on.
        m_DebugBtn.gameObject.SetActive(false);

        m_SkipBtnLab.text = GameDataDB.StrID(4201);
        m_PressToContinueLab.text = GameDataDB.StrID(4202);
    }

    private void Update()
    {
        // The tap cooldown counts down every frame.
        this.m_NextDialogueTimer -= Time.deltaTime;
        // A timer of zero or less means no automatic advance is armed. Reaching zero while
        // counting down ends the line just as a tap would.
        if (m_EndTimer <= 0.0f) return;

        m_EndTimer -= Time.deltaTime;
        if ( m_EndTimer <= 0 ) this.EndDialogue();
    }

	#region Open or Close
    //開啟(預設的)
    public override void Open()
    {
        // The menu is registered in the map manager's lock-input list before opening, and Close
        // removes it again.
        Project2App.instance.mapManager.AddLockInputMenuList(gameObject);
        base.Open();
    }
    //關閉(預設的)
    public override void Close()
    {
        base.Close();
        Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);
        // Game data is saved on every close.
        Project2App.instance.m_GameDataManager.SaveData();
        this.m_lastHeadImage = string.Empty;
        this.m_lastPosition = -1;
        // The callback runs at most once per SetCallBack, because it is cleared right after it is
        // called.
        if (m_CallBack != null)
        {
            m_CallBack();
            m_CallBack = null;
        }
    }
    // 關閉(帶有扭曲效果)
    public override void CloseEX()
    {
        base.CloseEX();
    }
    #endregion
    #region CallBack
    /// <summary>
    /// 設置關閉該對話選單後會呼叫的函數
    /// </summary>
    /// <param name="action">處理關閉時事件的動作</param>
    public void SetCallBack(System.Action action)
    {
        // Replaces any earlier callback, so only the most recent action runs on Close.
        m_CallBack = action;
    }
    #endregion

    #region Dialogue
    //加一段要顯示的對話資料
    public void AddCitizenDialogue(int citizenGUID)
    {
        // 取得對話劇情
        S_CitizenData citizenData = null;
        // Resolves the citizen by GUID. If the citizen data or its template is missing, an editor
        // error is logged and nothing is queued.
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(citizenGUID, out citizenData);
        if (citizenData == null)
        {
            Mit2DUtility.DebugErrorLogForUnityEditor("找不到居民資料");
            return;
        }

        S_Citizen_Tmp citizenTmp = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
        if (citizenTmp == null)
        {
            Mit2DUtility.DebugErrorLogForUnityEditor("找不到居民樣版");
            return;
        }

        // The dialogue-number template is keyed by the citizen template GUID after integer
        // division by 1000. For example, GUID 12345 gives key 12.
        int vocGUID = citizenTmp.GetGUID() / 1000;
        S_CitizenDialogueNo_Tmp citizenDialogueData = GameDataDB.CitizenDialogueNoDB.GetData(vocGUID);
        if (citizenDialogueData == null)
        {
            Debug.LogWarning("AddCitizenDialogue:找不到居民GUID:[" + citizenTmp.GetGUID() + "]的居民劇情:[" + vocGUID + "]的樣版");
            return;
        }
        // A dialogue ID that is already queued is not added again, so each dialogue ID appears in
        // the queue at most once.
        int citizenDialogueIndex = m_CitizenDialogueList.FindIndex(r => (r.Equals(citizenDialogueData.DialogueID)));
        if (citizenDialogueIndex != -1 )
        {
            return;
        }

        m_CitizenDialogueList.Add(citizenDialogueData.DialogueID);
        // STUFF citizens store -1. SetImageIcon then uses the plain "C_" sprite name instead of a
        // star-level sprite.
        if (citizenTmp.Type != ENUM_CitizenType.ENUM_CitizenType_STUFF)
        {
            m_CitizenStarLV.Add((int)citizenTmp.StarLV);
        }
        else
        {
            m_CitizenStarLV.Add(-1);
        }
    }
    public void DelCitizenDialogueByDialogueID(int DialogueID)
    {
        // Removes the first match from both lists at the same index so that dialogue IDs and star
        // levels stay paired. An ID that is not queued is ignored.
        int d_index = m_CitizenDialogueList.FindIndex(r => (r.Equals(DialogueID)));
        if (d_index == -1)
        {
            return;
        }
        m_CitizenDialogueList.RemoveAt(d_index);
        m_CitizenStarLV.RemoveAt(d_index);
    }
    /// <summary>
    /// 取得要顯示的對話資料
    /// </summary>
    /// <returns>對話檔案的樣版ID</returns>
    public int GetFirstCitizenDialogueID()
    {

        // -1 means the queue is empty, and ShowFirstCitizenDialogue relies on that value.
        if (m_CitizenDialogueList.Count == 0 )
        {
            return -1;
        }
        return m_CitizenDialogueList[0];
    }
    /// <summary>
    /// 取得要顯示的對話資料
    /// </summary>
    /// <returns>對話檔案的星等</returns>
    public int GetFirstCitizenStarLV()
    {
        if (m_CitizenStarLV.Count == 0)
        {
            return -1;
        }
        return m_CitizenStarLV[0];
    }
    //起始一段對話
    public void ShowDialogue(int ID, int starLV = -1)
    {
        // Calls the three-argument overload with bCallByStoryList set to false.
        ShowDialogue(ID, false, starLV);
    }
    //起始一段對話
    public void ShowDialogue(int ID, bool bCallByStoryList, int starLV = -1)
    {
        // Resets the widgets, opens the menu (locking map input) and then starts the first line.
        ResetGUIElement();
        this.Open();
        PlayDialogue(ID, starLV);
    }
    //嘗試顯示市民待顯示的劇情
    public bool ShowFirstCitizenDialogue()
    {
        // The star level is read before the removal so that it still belongs to the dialogue at
        // the front.
        int DialogueID = GetFirstCitizenDialogueID();
        int starLV = GetFirstCitizenStarLV();

        if (DialogueID != -1)
        {
            DelCitizenDialogueByDialogueID(DialogueID);
            ShowDialogue(DialogueID, starLV);
            return true;
        }
        return false;
    }
    //關掉對話選單，並在最後一段對話時，開啟新手狀態
    private void CloseDialogue()
    {

        // If a queued citizen dialogue exists, it plays instead of closing. Skip, the back button
        // and the end of a chain therefore close the menu only after the queue is empty.
        if (ShowFirstCitizenDialogue())
        {
            return;
        }

        // Close runs first, so any callback set with SetCallBack fires before the user guide
        // opens. The guide only opens when the last template's UserGuideID resolves to a template.
        this.Close();
        if (m_pDialogueTmp != null)
        {
            int UserGuideID = m_pDialogueTmp.UserGuideID;
            S_UserGuide_Tmp UserGuideTmp = GameDataDB.UserGuideDB.GetData(UserGuideID);
            if (UserGuideTmp != null)
            {
                Singleton<GUIUserGuide>.instance.ShowUserGuide(UserGuideID);
            }
        }
    }
    public override bool OnDeviceReturnBtnPress()
    {
        // Like Skip, the back button ends the whole chain (or moves on to the next queued citizen
        // dialogue).
        CloseDialogue();
        return true;
    }
    /// <summary>
    /// 開始撥放一段對話
    /// </summary>
    /// <param name="ID">對話樣版檔ＩＤ</param>
    /// <param name="starLV">市民的星等</param>
    private void PlayDialogue(int ID, int starLV = -1)
    {
        m_samePerson = false;
        // A new line is refused while the previous line's exit tween is still running.
        if (m_bWaithFinish)
        {
            Debug.LogWarning("上一段劇情還未結束");
            return;
        }

        m_pDialogueTmp = GameDataDB.DialogueDB.GetData(ID);
        if (m_pDialogueTmp == null)
        {
            Debug.LogWarning("PlayDialogue:找不到劇情[" + ID + "]的樣版");
            // A missing template ends the dialogue through CloseDialogue rather than leaving the
            // menu open and empty.
            CloseDialogue();
            return;
        }

        // Same person means same HeadImage and same Position as the line before. A different
        // position counts as a new speaker even with the same image.
        if (m_pDialogueTmp.HeadImage.Equals(m_lastHeadImage) && m_pDialogueTmp.Position == this.m_lastPosition)
        {
            m_samePerson = true;
        }

        m_NextDialogueTimer = 0.5f;

        m_NowDialogueID = ID;

        if (m_samePerson == false)
        {
            ResetGUIElement();
        }
        // State 1 puts the normal skip label back, and SetAndPlayEffect switches it again when
        // this is the last line.
        SetFuncBtn(1);
        m_Effect1.Clear();
        SetBackground(m_pDialogueTmp);
        //=================================================================================
        m_emMoveType = ENUM_MoveType.Null;
        m_pTargetImageIcon = null;
        m_pDialogueLabel = null;
        m_pNameLabel = null;
        m_pBackground = null;
        m_pClickHere = null;
        // Position 0 uses the left portrait, which enters left-to-right, and position 1 uses the
        // right portrait, which enters right-to-left. Any other value leaves all of these fields
        // null.
        switch (m_pDialogueTmp.Position)
        {
            case 0:
                m_nameFrameLeft.gameObject.SetActive(true);
                m_pTargetImageIcon = m_ImageIconLeft;
                m_pDialogueLabel = m_dialogText;
                m_pNameLabel = m_nameTextLeft;
                m_pBackground = m_dialogFrame;
                m_pClickHere = m_dialogClickHere;
                m_emMoveType = ENUM_MoveType.LtoR;
                break;
            case 1:
                m_nameFrameRight.gameObject.SetActive(true);
                m_pTargetImageIcon = m_ImageIconRight;
                m_pDialogueLabel = m_dialogText;
                m_pNameLabel = m_nameTextRight;
                m_pBackground = m_dialogFrame;
                m_pClickHere = m_dialogClickHere;
                m_emMoveType = ENUM_MoveType.RtoL;
                break;
            default:
                Mit2DUtility.DebugErrorLogForUnityEditor("對話種類錯誤");
                break;
        }
        m_ButtonClickEnable = false;
        // A new speaker needs its texture loaded, and SetAndPlayEffect then runs from the load
        // callback SetImageIconTexture. Until then the buttons stay disabled, and if SetImageIcon
        // returns early because the image name is empty, that callback is never reached.
        if (m_samePerson == false)
        {
            SetImageIcon(m_pTargetImageIcon, m_pDialogueTmp.HeadImage, starLV);

        }
        else
        {
            SetAndPlayEffect();
        }
    }
    private void SetAndPlayEffect()
    {
        Vector3 scale = m_pTargetImageIcon.transform.localScale;
        // A Flip of 0 shows the portrait as drawn. Any other value mirrors it by setting scale.x
        // to -1.
        if (m_pDialogueTmp.Flip == 0)
        {
            scale.x = 1;
        }
        else
        {
            scale.x = -1;
        }
        m_pTargetImageIcon.transform.localScale = scale;
        // Each Add* call increments EffNum through ref to get its own effect ID. For example, with
        // a Move entry and ImageIcon_Shark the entry tween gets 2 and the shake gets 3, and the
        // name, text and click-here tweens all share 4.
        int EffNum = 1;
        SetImageIconFadeInEffect(m_pTargetImageIcon, m_pDialogueTmp, m_emMoveType, ref EffNum);
        SetDialogueEffect(m_pTargetImageIcon, m_pDialogueTmp, ref EffNum);
        SetNameAndContend(m_pNameLabel, m_pDialogueLabel, m_pBackground, m_pClickHere, m_pDialogueTmp, ref EffNum, m_samePerson);
        m_Effect1.RunSlideEffectAll(true);
        if (m_pDialogueTmp.SoundEffect != null && m_pDialogueTmp.SoundEffect.Length > 0)
        {
            SoundEffect.PlayOneShot(m_pDialogueTmp.SoundEffect);
        }
        // Arms the automatic advance. A WaitTime of zero or less leaves the line waiting for a
        // tap.
        m_EndTimer = m_pDialogueTmp.WaitTime;
        // On the last line the skip button label switches to string 4203.
        if (m_pDialogueTmp.NextID <= 0)
        {
            SetFuncBtn(0);
        }
        m_ButtonClickEnable = true;
    }
    //結束對話，然後開啟下一段
    private void EndDialogue()
    {

        S_Dialogue_Tmp OldTmp = GameDataDB.DialogueDB.GetData(m_NowDialogueID);
        if (OldTmp == null)
        {
            Debug.LogWarning("EndDialogue:找不到劇情[" + m_NowDialogueID + "]的樣版");
            CloseDialogue();
            return;
        }

        S_Dialogue_Tmp newTmp = null;
        // The next template is looked up only to compare speaker names. A NextID below 1 leaves it
        // null.
        if (this.m_pDialogueTmp.NextID >= 1)
        {
            newTmp = GameDataDB.DialogueDB.GetData(this.m_pDialogueTmp.NextID);
        }

        // Guards against a second call while the exit tween runs, since both Update and a tap can
        // call this method.
        if (m_bWaithFinish)
        {
            return;
        }

        m_bWaithFinish = true;
        m_Effect1.Clear();
        // Zeroing the timer stops Update from ending this line again.
        m_EndTimer = 0;

        // Clears any shake offset or color tint that the line's effect left on the portraits.
        m_ImageIconLeft.transform.localPosition = m_OrgImageLeftlocalPos;
        m_ImageIconRight.transform.localPosition = m_OrgImageRightlocalPos;
        m_ImageIconLeftForColor.color = Color.white;
        m_ImageIconRightForColor.color = Color.white;

        tk2dSpriteFromTexture pTargetSprite = null;
        TextMesh pTmpLabel = null;
        TextMesh pNameLabel = null;
        ENUM_MoveType emMoveOutType = ENUM_MoveType.Null;
        // The portrait leaves the way it came. The left one entered left-to-right, so it moves out
        // right-to-left, and the right one does the opposite.
        switch (OldTmp.Position)
        {
            case 0:
                m_nameFrameLeft.gameObject.SetActive(false);
                pTargetSprite = m_ImageIconLeft;
                pTmpLabel = m_dialogText;
                emMoveOutType = ENUM_MoveType.RtoL;
                break;
            case 1:
                m_nameFrameRight.gameObject.SetActive(false);
                pTargetSprite = m_ImageIconRight;
                pTmpLabel = m_dialogText;
                emMoveOutType = ENUM_MoveType.LtoR;
                break;
            default:
                break;
        }
        pTmpLabel.text = string.Empty;

        // When the next line has the same ShowName, the portrait is not animated out and the next
        // line starts at once. Whether that line reloads the portrait still depends on HeadImage
        // and Position in PlayDialogue.
        if (newTmp != null && m_pDialogueTmp.ShowName.Equals(newTmp.ShowName))
        {
            EndDialogueEffect(0);
        }
        else
        {
            int EffNum = 1;
            // A Move or Fade exit tween calls EndDialogueEffect when it finishes. Any other exit
            // type hides the portrait immediately, so EndDialogueEffect is called directly.
            if (SetImageIconFadeOutEffect(pTargetSprite, OldTmp, emMoveOutType, ref EffNum) == true)
            {
                m_Effect1.RunSlideEffectAll(true);
            }
            else
            {
                EndDialogueEffect(0);
            }
        }
    }

    /// <summary>
    /// The ID parameter is the effect ID passed by the exit tween's callback, and the method does
    /// not read it. The line to continue from is looked up again from m_NowDialogueID.
    /// </summary>
    private void EndDialogueEffect(int ID)
    {
        S_Dialogue_Tmp pDialogueTmp = GameDataDB.DialogueDB.GetData(m_NowDialogueID);
        if (pDialogueTmp == null)
        {
            Debug.LogWarning("EndDialogueEffect:找不到劇情[" + m_NowDialogueID + "]的樣版");
            CloseDialogue();
            return;
        }
        // Clearing the flag here lets PlayDialogue accept the next line.
        m_bWaithFinish = false;

        if (pDialogueTmp.NextID <= 0)
        {
            CloseDialogue();
            return;
        }
        this.m_lastHeadImage = pDialogueTmp.HeadImage;
        // Recorded so that PlayDialogue can detect that the next line has the same speaker.
        this.m_lastPosition = pDialogueTmp.Position;
        // Later lines in the chain are played without a star level, so their portraits use the
        // "C_" sprite name.
        PlayDialogue(pDialogueTmp.NextID);
    }

    //設定背景圖
    private void SetBackground(S_Dialogue_Tmp pDialogueTmp)
    {
        if (pDialogueTmp == null)
        {
            Debug.LogWarning("傳入空的樣版");
            return;
        }

        // A null BGImage hides the background, an empty string uses the default sprite
        // "DialogueBG00", and any other value is used as the sprite name.
        if (pDialogueTmp.BGImage == null)
        {
            m_Background.gameObject.SetActive(false);
        }
        else
        {
            string SpriteNmae = string.Empty;

            if (pDialogueTmp.BGImage == null || pDialogueTmp.BGImage.Length == 0)
            {
                SpriteNmae = "DialogueBG00";
            }
            else
            {
                SpriteNmae = pDialogueTmp.BGImage;
            }

            m_Background.SetSprite(SpriteNmae);
            m_Background.gameObject.SetActive(true);
        }
    }
    //設定市民圖
    private void SetImageIcon(tk2dSpriteFromTexture ImageIcon, string SpriteName, int starLV = -1)
    {
        if (ImageIcon == null || SpriteName == null || SpriteName.Length == 0) return;

        string FileSpriteName = SpriteName;

        // A star level of 1 or more picks the citizen's star-level sprite through SpriteHelper.
        // Otherwise the name gets the "C_" prefix.
        if (starLV >= 1)
        {
            FileSpriteName = SpriteHelper.GetCitizenWholeSpriteName(SpriteName, starLV);
        }
        else
        {
            FileSpriteName = "C_" + FileSpriteName;
        }
        // The texture loads asynchronously, and SetImageIconTexture receives it.
        Project2App.instance.m_TextureManager.DoPreLoadTexture(FileSpriteName, SetImageIconTexture);
    }

    //讀取完市民圖
    private void SetImageIconTexture(Texture texture)
    {
        // The target comes from m_pTargetImageIcon rather than the argument given to SetImageIcon,
        // so it is always the portrait PlayDialogue picked for the current line.
        m_pTargetImageIcon.gameObject.SetActive(true);
        m_pTargetImageIcon.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1), texture, tk2dBaseSprite.Anchor.MiddleCenter);
        SetAndPlayEffect();
    }
    private void SetImageIconFadeInEffect(tk2dSpriteFromTexture pTargetSprite, S_Dialogue_Tmp pDialogueTmp, ENUM_MoveType emMoveType, ref int NowID)
    {
        if (pTargetSprite == null || pDialogueTmp == null)
        {
            return;
        }

        // Move slides the portrait in along the line's direction using FadeInParam, and Fade
        // tweens alpha from 0 to 1 with FadeInParam. Any other type adds an alpha tween from 1 to
        // 1 with a value of 0.01, so the portrait appears at full opacity at once while still
        // using up an effect ID.
        switch (pDialogueTmp.emHeadImageFadeInType)
        {
            case ENUM_FadeInType.Move:
                m_Effect1.AddMoveIn(++NowID, gameObject, pTargetSprite.name,
                    emMoveType, 1000f, pDialogueTmp.FadeInParam, 0f);
                break;
            case ENUM_FadeInType.Fade:
                m_Effect1.AddAlpha(++NowID, gameObject, pTargetSprite.name,
                    0f, 1f, pDialogueTmp.FadeInParam, 0f);
                break;
            default:
                m_Effect1.AddAlpha(++NowID, gameObject, pTargetSprite.name,
                    1f, 1f, 0.01f, 0f);
                break;
        }
    }

    /// <summary>
    /// Returns true only when an exit tween was queued with EndDialogueEffect as its callback. On
    /// false the caller has to continue the chain itself.
    /// </summary>
    private bool SetImageIconFadeOutEffect(tk2dSpriteFromTexture pTargetSprite, S_Dialogue_Tmp pDialogueTmp, ENUM_MoveType emMoveType, ref int NowID)
    {
        if (pTargetSprite == null || pDialogueTmp == null)
        {
            return false;
        }
        switch (pDialogueTmp.emHeadImageFadeOutType)
        {
            case ENUM_FadeInType.Move:
                m_Effect1.AddMoveOut(++NowID, gameObject, pTargetSprite.name,
                    emMoveType, 1000f, pDialogueTmp.FadeOutParam, 0f, callBack_EffectID: EndDialogueEffect);
                return true;
            case ENUM_FadeInType.Fade:
                m_Effect1.AddAlpha(++NowID, gameObject, pTargetSprite.name,
                    1f, 0f, pDialogueTmp.FadeOutParam, 0f, callBack_EffectID: EndDialogueEffect);
                return true;
            default:
                pTargetSprite.gameObject.SetActive(false);
                return false;
        }
    }

    private void SetDialogueEffect(tk2dSpriteFromTexture pTargetSprite, S_Dialogue_Tmp pDialogueTmp, ref int NowID)
    {
        if (pDialogueTmp == null)
        {
            return;
        }

        switch (pDialogueTmp.emEffectType)
        {
            case ENUM_DialogueEffect.ImageIcon_Shark:
            case ENUM_DialogueEffect.Screen_Shark:
                // A shake with no time given gets 1.0 seconds, written into the template's
                // fEffectParam_Time.
                if (pDialogueTmp.fEffectParam_Time <= 0)
                {
                    Debug.LogWarning("SetDialogueEffect:劇情[" + pDialogueTmp.GUID + "]設定特效為震動方式,但沒有指定震動的時間");
                    pDialogueTmp.fEffectParam_Time = 1.0f;
                }
                break;
            case ENUM_DialogueEffect.ImageIcon_Color:
            case ENUM_DialogueEffect.Screen_Color:
                break;
            default:
                break;
        }

        switch (pDialogueTmp.emEffectType)
        {
            // The portrait shake is a small move whose shape comes from the position curve taken
            // in Awake. The color effect below uses the color curve in the same way.
            case ENUM_DialogueEffect.ImageIcon_Shark:
                if (pTargetSprite == null)
                {
                    break;
                }
                m_Effect1.AddMoveIn(++NowID, gameObject, pTargetSprite.name,
                    ENUM_MoveType.LtoR, 10f, pDialogueTmp.fEffectParam_Time, antEaseType: DG.Tweening.Ease.INTERNAL_Custom);
                m_Effect1.SetAnimationCurve(NowID, m_OrgImagePositionAnimtionCurve);
                break;
            case ENUM_DialogueEffect.ImageIcon_Color:
                if (pTargetSprite == null)
                {
                    break;
                }
                m_Effect1.AddColor(++NowID, gameObject, pTargetSprite.name,
                    Color.white, pDialogueTmp.fEffectParam_Color, 0.4f, antEaseType: DG.Tweening.Ease.INTERNAL_Custom);
                m_Effect1.SetAnimationCurve(NowID, m_OrgImageColorAnimtionCurve);
                break;
            // The screen shake shakes the whole menu object.
            case ENUM_DialogueEffect.Screen_Shark:
                m_Effect1.AddShake(++NowID, gameObject, gameObject.name,
                    new Vector3(5.05f, 5.05f, 0), pDialogueTmp.fEffectParam_Time);
                break;
            case ENUM_DialogueEffect.Screen_Color:
                {
                    // A full-screen overlay fades from the effect color at alpha 0 to the same
                    // color at alpha 0.5. The template's color alpha is set to 0.5, and the
                    // overlay is hidden again in CB_EndFullScreenShark.
                    m_SharkSprite.gameObject.SetActive(true);
                    Color startColor = pDialogueTmp.fEffectParam_Color;
                    startColor.a = 0;
                    pDialogueTmp.fEffectParam_Color.a = 0.5f;
                    m_Effect1.AddColor(++NowID, gameObject, m_SharkSprite.name, startColor,
                                            pDialogueTmp.fEffectParam_Color, 0.4f, antEaseType: DG.Tweening.Ease.INTERNAL_Custom, callBack_EffectID: CB_EndFullScreenShark);
                    m_Effect1.SetAnimationCurve(NowID, m_OrgImageColorAnimtionCurve);
                }
                break;
            case ENUM_DialogueEffect.Null:
                // 從底部起動Dialogue
                if (pDialogueTmp.Position == 2)
                {
                    m_Effect1.AddMoveIn(++NowID, gameObject, gameObject.name,
                                 ENUM_MoveType.DtoU, 0f, 0.1f, antEaseType: DG.Tweening.Ease.Linear);
                }
                break;
            default:
                break;
        }
    }

    //設定對話樹
    public void SetNameAndContend(TextMesh pNameLabel, TextMesh pDialogueLabel, tk2dBaseSprite pBackground, tk2dBaseSprite pClickHere, S_Dialogue_Tmp pDialogueTmp, ref int NowID, bool samePerson)
    {
        // One ID is shared by the name, text and click-here tweens.
        ++NowID;
        // The name is only set and animated for a new speaker. For the same speaker the name from
        // the earlier line stays.
        if (pNameLabel != null && !samePerson)
        {
            pNameLabel.gameObject.SetActive(true);
            pNameLabel.text = pDialogueTmp.ShowName;
            m_Effect1.AddText(NowID, gameObject, pNameLabel.name, pDialogueTmp.ShowName, 1);
        }

        pDialogueLabel.gameObject.SetActive(true);
        // SmartTextMesh is enabled just long enough to lay out and wrap the speech. The wrapped
        // result is copied into the visible label and the helper is disabled again.
        m_SmartTextMesh.UnwrappedText = pDialogueTmp.SpeechContent;
        m_SmartTextMesh.gameObject.SetActive(true);
        m_SmartTextMesh.NeedsLayout = true;
        m_SmartTextMesh.ForceUpdate();
        pDialogueLabel.text = m_SmartTextMesh.TheMesh.text;
        m_SmartTextMesh.gameObject.SetActive(false);
        // The text tween receives the raw SpeechContent rather than the wrapped text.
        m_Effect1.AddText(NowID, gameObject, pDialogueLabel.name, pDialogueTmp.SpeechContent, 1);
        // The label is renamed with its parent name and the template GUID after AddText, so that
        // call receives the label's earlier name.
        pDialogueLabel.name = string.Format("{0}Label_GUID_{1}", pDialogueLabel.transform.parent.name, pDialogueTmp.GUID);

        if (!samePerson)
        {
            pClickHere.gameObject.SetActive(true);
            // The click-here prompt is activated only for this AddAlpha call and then disabled.
            // When the tween finishes it calls CB_ShowFinish.
            m_Effect1.AddAlpha(NowID, gameObject, pClickHere.name,
                0f, 1f, 0.2f, 0f, false, DG.Tweening.Ease.Linear, string.Empty, this.CB_ShowFinish);
            pClickHere.gameObject.SetActive(false);
        }
    }

    private void CB_ShowFinish(int ID)
    {
        // Makes sure the dialogue frame and text are visible once the click-here fade finishes. It
        // stops early when the line's Position gave no widgets.
        if (m_pBackground == null)
        {
            return;
        }
        if (!m_pBackground.gameObject.activeInHierarchy)

        {
            m_pBackground.gameObject.SetActive(true);
        }
        if (m_pDialogueLabel == null)
        {
            return;
        }
        if (!m_pDialogueLabel.gameObject.activeInHierarchy)
        {
            m_pDialogueLabel.gameObject.SetActive(true);
        }

        // If the label is still empty, the speech is filled in with TextMeshHelper.WarpWord using
        // a width of 40.
        if (m_pDialogueLabel.text.Length == 0)
        {
            m_pDialogueLabel.text =
                TextMeshHelper.WarpWord(m_pDialogueTmp.SpeechContent, 40);
        }
    }
    public void CB_EndFullScreenShark(int ID)
    {
        m_SharkSprite.gameObject.SetActive(false);
    }
    /// <summary>
    /// Puts every widget back to its resting state: portraits at their original positions, hidden
    /// and white, overlay hidden, name frames and prompt hidden, and texts empty.
    /// </summary>
    private void ResetGUIElement()
    {
        m_ImageIconLeft.transform.localPosition = m_OrgImageLeftlocalPos;
        m_ImageIconRight.transform.localPosition = m_OrgImageRightlocalPos;
        m_ImageIconLeft.gameObject.SetActive(false);
        m_ImageIconRight.gameObject.SetActive(false);
        m_ImageIconLeftForColor.color = Color.white;
        m_ImageIconRightForColor.color = Color.white;
        m_SharkSprite.color = Color.white;
        m_SharkSprite.gameObject.SetActive(false);
        m_nameFrameRight.gameObject.SetActive(false);
        m_nameFrameLeft.gameObject.SetActive(false);
        m_dialogClickHere.gameObject.SetActive(false);
        m_dialogText.text = string.Empty;
        m_nameTextLeft.text = string.Empty;
        m_nameTextRight.text = string.Empty;
    }

    // 按鈕用
    private void SetFuncBtn(int State)
    {
        // The Next button is always activated. State 0 (last line) and state 1 (more lines follow)
        // choose the skip label, and any other value changes only the button.
        m_NextBtn.gameObject.SetActive(true);

        switch (State)
        {
            case 0:
                m_SkipBtnLab.text = GameDataDB.StrID(4203);
                break;
            case 1:
                m_SkipBtnLab.text = GameDataDB.StrID(4201);
                break;
        }
    }

    /// <summary>
    /// 特殊情況使用(因為一進入後有短暫時間無法點擊,在多數狀況此開關必須關閉)
    /// </summary>
    /// <param name="value"></param>
    public void SetIgnoreNextDialogueTimer(bool value)
    {
        // When set, taps advance right away without waiting for the 0.5-second cooldown.
        m_IgnoreDialogueTime = value;
    }
    #endregion

    #region On Button Click
    private void OnSkipFinishBtn_Click(tk2dUIItem uiItem)
    {
        // Taps are ignored while a line is still being set up.
        if (m_ButtonClickEnable == false)
        {
            return;
        }
        // Skip ends the whole chain at once, but queued citizen dialogues still play.
        CloseDialogue();
    }
    private void OnNextBtn_Click(tk2dUIItem uiItem)
    {
        if (m_ButtonClickEnable == false)
        {
            return;
        }

        // No line has been played yet.
        if (m_NowDialogueID <= 0) return;

        // If the text or name is hidden, the first tap only reveals them. A later tap advances.
        if (m_pDialogueLabel.gameObject.activeInHierarchy == false || m_pNameLabel.gameObject.activeInHierarchy == false)
        {
            m_pDialogueLabel.gameObject.SetActive(true);
            m_pNameLabel.gameObject.SetActive(true);
        }
        else
        {
            S_Dialogue_Tmp pDialogueTmp = GameDataDB.DialogueDB.GetData(m_NowDialogueID);
            // On the last line, or if the template is missing, a tap closes at once without
            // waiting for the cooldown.
            if (pDialogueTmp == null || pDialogueTmp.NextID <= 0)
            {
                CloseDialogue();
            }
            else
            {
                // Otherwise the tap is only accepted after the 0.5-second cooldown, unless
                // SetIgnoreNextDialogueTimer turned the check off.
                if (m_NextDialogueTimer <= 0 || m_IgnoreDialogueTime == true)
                {
                    EndDialogue();
                }
            }
        }
    }
    private void OnDebugBtn_Click(tk2dUIItem uiItem)
    {
        Debug.Log("OnDebugBtn_Click");
        // Plays dialogue template 3 through the normal ShowDialogue path.
        ShowDialogue(3);
    }
    #endregion
}
