/*
 * Runs the name-entry menu. Start sizes a full-screen mask, sets the localized texts, starts a
 * pulsing fade on the error banner and fills the field with a random name built from two
 * CitizenNameDB ranges. Open adds the menu to the map manager's input-lock list and re-enables OK,
 * and Close removes it from that list. OK with an unchanged name finishes the menu at once. A new
 * name goes to JsonSlot_RoleSync, and GetSetNameResult applies a result code either to the HUD
 * name text or to the error banner.
 */
using UnityEngine;
using Net.Lobby;
using System;
using DG.Tweening;

[Prefab("Prefabs/HUD/Menu/NameInput")]
public class NameInput : Singleton<NameInput>
{
    public tk2dUIItem m_RandomButton;
    public tk2dUIItem m_OKButton;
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

    protected virtual void Awake()
    {
        this.InitDefaultUIData();
    }

    void Start()
    {
        this.InitPos();

        BoxCollider box = m_inputMaskCollider.GetComponent<BoxCollider>();
        // The collider and mask sprite both take the UI screen width and height, so the mask spans
        // the whole screen whatever the resolution.
        box.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1.0f);
        tk2dSlicedSprite maskSprite = m_inputMaskCollider.GetComponent<tk2dSlicedSprite>();
        maskSprite.dimensions = new Vector2(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI());

        m_OKButton.OnClickUIItem += this.OnOKButtonClick;
        m_RandomButton.OnClickUIItem += this.OnRandomButtonClick;

        m_titleText.text = GameDataDB.StrID(8001);
        m_titleText.GetComponent<MitShadowText>().UpdateFont();
        m_inputErrorText.text = GameDataDB.StrID(8002);
        m_textInput.emptyDisplayText = GameDataDB.StrID(8003);
        
        // Alpha goes from 0 to 1 over one second; a loop count of -1 with Yoyo repeats the tween
        // back and forth, so the banner keeps pulsing while it is active.
        SetFadeEffect(m_inputErrorMsg.transform, 1.0f, 1.0f, -1, DG.Tweening.LoopType.Yoyo);

        m_focusControl = "MyTextField";

        // The handler ignores its uiItem argument, so passing null just prefills the field with a
        // random name.
        OnRandomButtonClick(null);
    }

    public void ShowErrorMsg(bool isShow)
    {
        m_inputErrorMsg.gameObject.SetActive(isShow);
    }

    void SetFadeEffect(Transform objectRef, float alphaTo, float time, int loopTimes, DG.Tweening.LoopType loopType)
    {
        // The returned array includes objectRef itself as well as inactive descendants, because of
        // the true argument.
        Transform[] trans = objectRef.GetComponentsInChildren<Transform>(true);

        foreach (Transform t in trans)
        {
            var comp = t.GetComponents<Component>();
            // Only the object passed in is faded here; every other transform is sent back into
            // SetFadeEffect, where it becomes objectRef and is faded in turn.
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

                        // The sprite is forced to alpha 0 first so the tween always starts from
                        // invisible; FadeEffectFinish is its completion callback.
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

        // Paired with RemoveLockInputMenuList in Close.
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
    }

    /// <summary>
    /// Disabling OK blocks further presses until Open enables it again.
    /// </summary>
    public override void CloseEX()
    {
        base.CloseEX();
        
        // block
        m_OKButton.enabled = false;
        m_enableEdit = false;
    }

    void InitDefaultUIData()
    {

    }

    void OnOKButtonClick(tk2dUIItem uiItem)
    {
        Singleton<NameInput>.instance.ShowErrorMsg(false);

        // Comparing with the name the HUD already shows lets an unchanged name skip the server
        // request.
        bool isSame = m_textInput.Text.Equals(GUIHUD.instance.m_PlayerNameText.text);

        if (isSame == false)
        {
            // A true return only means the request was accepted for sending, so the wait overlay
            // is shown; a false return shows the error banner at once.
            if (JsonSlot_RoleSync.RoleSetString(ENUM_RoleSyncType.ENUM_RoleSyncType_RoleName, m_textInput.Text) == true)
            {
                Singleton<GUIWaitServerResponse>.instance.Show();
            }
            else
            {
                ShowErrorMsg(true);
            }
        }
        else
        {
            // Guide 0 is marked played only once, and the next guide check is updated right after,
            // the same steps GetSetNameResult takes on success.
            if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(0))
            {
                Singleton<GUIUserGuide>.instance.SetUserGuidePlayed(0);
                Singleton<GUIUserGuide>.instance.UpdateNextTypeCheckFlagGuideGUID();
            }
            
            GUIHUD.instance.m_PlayerNameText.gameObject.SetActive(true);
            GUIHUD.instance.m_PlayerNameText.GetComponent<MitShadowText>().UpdateFont();
            CloseEX();
        }
    }

    void OnRandomButtonClick(tk2dUIItem uiItem)
    {
        // The seed mixes the clock with the tick count cast to int, which keeps only its low 32
        // bits; at 10:20:30 the product part is 10*20*30 = 6000.
        UnityEngine.Random.seed = System.DateTime.Now.Hour * System.DateTime.Now.Minute * System.DateTime.Now.Second + (int)System.DateTime.Now.Ticks;

        string strName, strName_Sur = null;
        S_CitizenName_Tmp name_data = null;

        do
        {
            // Range with int arguments excludes the maximum, so indices 30000 to 30998 are tried;
            // the loop repeats until an index has a data entry.
            int randomIndex = UnityEngine.Random.Range(30000, 30999);
            name_data = GameDataDB.CitizenNameDB.GetData(randomIndex);
        } while (name_data == null);
        strName = name_data.Name_CH;

        name_data = null;
        do
        {
            int randomIndex = UnityEngine.Random.Range(31000, 31999);
            name_data = GameDataDB.CitizenNameDB.GetData(randomIndex);
        } while (name_data == null);
        strName_Sur = name_data.Name_CH;

        // The two parts are joined with no separator, the entry from the 30000 range first.
        m_textInput.Text = strName + strName_Sur;
    }

    /// <summary>
    /// A result of 1 is success: it marks guide 0, shows roleName on the HUD and closes; any other
    /// value leaves the menu open with the error banner.
    /// </summary>
    public void GetSetNameResult(int result, string roleName)
    {
        if (result == 1)
        {
            if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(0))
            {
                Singleton<GUIUserGuide>.instance.SetUserGuidePlayed(0);
                Singleton<GUIUserGuide>.instance.UpdateNextTypeCheckFlagGuideGUID();
            }

            // ok
            GUIHUD.instance.m_PlayerNameText.text = string.Format("{0}", roleName);
            GUIHUD.instance.m_PlayerNameText.gameObject.SetActive(true);
            GUIHUD.instance.m_PlayerNameText.GetComponent<MitShadowText>().UpdateFont();
            this.CloseEX();
        }
        else
        {
            ShowErrorMsg(true);
        }
    }
}
