/*
 * Runs the redeem-code menu. OK accepts only non-empty letters and digits, refuses a new request
 * within 10 seconds of the last one sent, and otherwise sends the code through JsonSlot_Mail and
 * shows a wait overlay. GetRedeemSuccess sets a flag that Close reads, so closing after a success
 * jumps to the message menu, while any other close opens the login reward menu. Open and Close add
 * and remove the menu from the map manager's input-lock list.
 */
using UnityEngine;
using Net.Lobby;
using System;
using System.Text.RegularExpressions;
using DG.Tweening;

[Prefab("Prefabs/HUD/Menu/RedeemInput")]
public class RedeemInput : Singleton<RedeemInput>
{
    public tk2dUIItem m_CloseButton;
    public tk2dUIItem m_OKButton;
    public tk2dUIItem m_DelButton;
    public TextMesh m_titleText;
    public GameObject m_inputMaskCollider;
    public tk2dSlicedSprite m_inputErrorMsg;
    public TextMesh m_inputErrorText;
    public GUITextInput m_textInput;

    bool m_enableEdit = false;

    // TextInput
    private Vector2 m_textFieldPos;
    public string m_stringToEdit;
    int m_fontSize = 0;
    string m_focusControl;

    public bool m_OpenMessageMenu = false;

    /// <summary>
    /// Starts as DateTime.MinValue, so the first request is never blocked; it is compared with
    /// UtcNow, so both sides use UTC.
    /// </summary>
    System.DateTime m_CDTime;

    protected virtual void Awake()
    {
        m_titleText.text = GameDataDB.StrID(8030);
        m_titleText.GetComponent<MitShadowText>().UpdateFont();
        m_textInput.emptyDisplayText = GameDataDB.StrID(8003);
        m_inputErrorText.text = GameDataDB.StrID(8031);

   
    }

    void Start()
    {
        this.InitPos();

        BoxCollider box = m_inputMaskCollider.GetComponent<BoxCollider>();
        box.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1.0f);
        tk2dSlicedSprite maskSprite = m_inputMaskCollider.GetComponent<tk2dSlicedSprite>();
        maskSprite.dimensions = new Vector2(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI());

        m_CloseButton.OnClickUIItem += this.OnCloseButtonClick;
        m_OKButton.OnClickUIItem += this.OnOKButtonClick;
        m_DelButton.OnClickUIItem += this.OnDelButtonClick;
        

        // Alpha goes from 0 to 1 in one second and repeats back and forth, so the error banner
        // pulses while it is shown.
        SetFadeEffect(m_inputErrorMsg.transform, 1.0f, 1.0f, -1, DG.Tweening.LoopType.Yoyo);
        m_focusControl = "MyTextField";
    }

    public void ShowErrorMsg(bool isShow)
    {
        m_inputErrorMsg.gameObject.SetActive(isShow);
    }

    void SetFadeEffect(Transform objectRef, float alphaTo, float time, int loopTimes, DG.Tweening.LoopType loopType)
    {
        // The result includes objectRef itself and inactive descendants.
        Transform[] trans = objectRef.GetComponentsInChildren<Transform>(true);

        foreach (Transform t in trans)
        {
            var comp = t.GetComponents<Component>();
            // Only objectRef is faded here; every other transform goes through a recursive call
            // where it is the objectRef.
            if (t == objectRef)
            {
                if (t.GetComponent<tk2dBaseSprite>() != null
                    || t.GetComponent<TextMesh>() != null)
                {
                    tk2dBaseSprite tk2dSprite = t.GetComponent<tk2dBaseSprite>();
                    if (tk2dSprite != null)
                    {
                        Color color = tk2dSprite.color;
                        color.a = 0f;
                        tk2dSprite.color = color;

                        DG.Tweening.DOTween.ToAlpha(() => tk2dSprite.color, x => tk2dSprite.color = x, alphaTo, time).SetLoops(loopTimes, loopType).SetEase(DG.Tweening.Ease.Linear).OnComplete(this.FadeEffectFinish);
                    }
                    else
                    {
                        TextMesh textMesh = t.GetComponent<TextMesh>();
                        Color color = textMesh.color;
                        color.a = 0f;
                        textMesh.color = color;

                        DG.Tweening.DOTween.ToAlpha(() => textMesh.color, x => textMesh.color = x, alphaTo, time).SetLoops(loopTimes, loopType).SetEase(DG.Tweening.Ease.Linear);
                    }
                }

                continue;
            }

            SetFadeEffect(t, alphaTo, time, loopTimes, loopType);
        }
    }

    void FadeEffectFinish()
    {
        this.ShowErrorMsg(false);
    }

    public override void Open()
    {
        base.Open();

        Project2App.instance.mapManager.AddLockInputMenuList(this.gameObject);

        m_OKButton.enabled = true;

        this.gameObject.SetActive(true);

        m_textInput.Text = string.Empty;
    }

    public override void Close()
    {
        base.Close();

        ShowErrorMsg(false);
        Project2App.instance.mapManager.RemoveLockInputMenuList(this.gameObject);

        // The flag is cleared before jumping, so a later close without a new success opens the
        // login reward menu.
        if (m_OpenMessageMenu)
        {
            m_OpenMessageMenu = false;
            Singleton<GUIMessage>.instance.JumpToMessage(0.0f);
        }
        else
        {
            GUILoginReward.instance.OpenEX();
        }
    }

    public override void CloseEX()
    {
        base.CloseEX();

        // block
        m_OKButton.enabled = false;
        // OK stays disabled until Open enables it again.
        m_enableEdit = false;
    }

    void OnCloseButtonClick(tk2dUIItem uiItem)
    {
        CloseEX();
    }

    void OnOKButtonClick(tk2dUIItem uiItem)
    {
        ShowErrorMsg(false);

        // The pattern allows an empty string, so the separate empty check is what rejects it;
        // "AB12" passes, "AB-12" shows the error banner.
        if ( string.IsNullOrEmpty(m_textInput.Text) == true || Regex.IsMatch(m_textInput.Text, @"^[a-zA-Z0-9]*$") == false )
        {
            ShowErrorMsg(true);
            return ;
        }

        // A request sent at 12:00:00 UTC sets the limit to 12:00:10, and presses before then only
        // show the message box.
        if( m_CDTime > System.DateTime.UtcNow )
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3565), GameDataDB.StrID(3564), ENUM_MessageBoxType.OK);
            return;
        }

        // The cooldown starts only when the request is sent; a false return leaves the timer
        // unchanged and shows nothing.
        if (JsonSlot_Mail.GetSerialReward(m_textInput.Text) == true)
        {
            Singleton<GUIWaitServerResponse>.instance.Show();
            m_CDTime = System.DateTime.UtcNow;
            m_CDTime = m_CDTime.AddMilliseconds(10000);
        }
    }

    void OnDelButtonClick(tk2dUIItem uiItem)
    {
        m_textInput.Text = string.Empty;
    }

    public void GetRedeemSuccess()
    {
        // Set before CloseEX so that Close sees it and opens the message menu.
        m_OpenMessageMenu = true;
        CloseEX();
    }
}
