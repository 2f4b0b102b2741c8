/*
 * A single shared modal confirmation box with a title, a message, and OK, Cancel and Exit buttons.
 * Callers set the texts, attach click handlers through the SetXButtonOnClick methods, and then
 * call Open or OpenEX. Each handler is subscribed to the button and also recorded in a matching
 * store event, so it can later be unsubscribed without touching the box's own handlers, which
 * Start attaches. OK ends in Close, which restores the default texts and removes every stored
 * handler. Cancel and Exit remove only their own stored handlers and end in CloseEX.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[PrefabAttribute("Prefabs/HUD/Menu/OKCancelBox")]
public class GUIOKCancelBox : Singleton<GUIOKCancelBox>
{
    public tk2dUIItem m_ExitButton;
    public tk2dUIItem m_OKButton;
    public tk2dUIItem m_CancelButton;
    public TextMesh m_OKText;
    public TextMesh m_CancelText;
    public tk2dSprite m_OKIcon;
    public tk2dSprite m_CancelIcon;
    public TextMesh m_TitleText;
    public SmartTextMesh m_MessageText;
    public GameObject m_InputMaskCollider;
    public GameObject m_InputItemCollider;
    /// <summary>
    /// These three events mirror the caller handlers attached to each button. The clear methods use
    /// them to know exactly which delegates to remove from the button's click event.
    /// </summary>
    public event Action<tk2dUIItem> m_ExitActionStore;
    public event Action<tk2dUIItem> m_OKActionStore;
    public event Action<tk2dUIItem> m_CancelActionStore;
	

    #region 物件生命週期
    /// <summary>
    /// The default texts and the start position are set before first use, and Close sets them again
    /// later.
    /// </summary>
    protected virtual void Awake()
    {
        InitDefaultUIData();
        InitPos();
    }
    /// <summary>
    /// Both colliders span the whole UI screen, and the item collider is deeper (10 against 1). The
    /// box's own click handlers are attached here once, so they outlive every Close.
    /// </summary>
    void Start()
    {
        BoxCollider tempBox = m_InputMaskCollider.GetComponent<BoxCollider>();
        tempBox.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1.0f);
        tempBox = m_InputItemCollider.GetComponent<BoxCollider>();
        tempBox.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 10.0f);

        tk2dSlicedSprite tempSprite = m_InputMaskCollider.GetComponent<tk2dSlicedSprite>();
        tempSprite.dimensions = new Vector2(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI());
       
        m_ExitButton.OnClickUIItem += OnExitButtonClick;
        m_OKButton.OnClickUIItem += OnOKButtonClick;
        m_CancelButton.OnClickUIItem += OnCancelButtonClick;

    }
  

    void Update()
    {

    }
    #endregion
    #region 介面
    /// <summary>
    /// The message is laid out before the base open runs, so wrapped text is current when the box
    /// appears.
    /// </summary>
    public override void OpenEX()
    {
        gameObject.SetActive(true);
        m_MessageText.ForceUpdate();
        base.OpenEX();
    }

    /// <summary>
    /// Re-enables OK and Cancel, which CloseEX disables, and adds the box to the map manager's
    /// input-lock list.
    /// </summary>
    public override void Open()
    {
        Project2App.instance.mapManager.AddLockInputMenuList(gameObject);
        m_OKButton.enabled = true;
        m_CancelButton.enabled = true;

        gameObject.SetActive(true);
        base.Open();
    }
    /// <summary>
    /// The order is: base close, then reset the texts and position, then clear handlers, then
    /// release the input lock. In this class only Close releases the lock; CloseEX does not.
    /// </summary>
    public override void Close()
    {
        base.Close();
        InitPos();
        InitDefaultUIData();
        ClearAllAction();
        Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);
    }
    public override void CloseEX()
    {
        base.CloseEX();
        m_OKButton.enabled = false;
        m_CancelButton.enabled = false;
    }
    #endregion
    /// <summary>
    /// The title is empty, wrapped at width 44. The message is format string 103 filled with an
    /// empty argument. The OK and Cancel labels and the OK icon are reset, but the Cancel icon is
    /// not.
    /// </summary>
    private void InitDefaultUIData()
    {
        m_TitleText.text = TextMeshHelper.WarpWord(string.Empty, 44);
        m_TitleText.GetComponent<MitShadowText>().UpdateFont();

        m_MessageText.UnwrappedText = string.Format(GameDataDB.StrID(103), string.Empty);
        m_OKText.text = GameDataDB.StrID(101);
        m_OKText.GetComponent<MitShadowText>().UpdateFont();
        m_CancelText.text = GameDataDB.StrID(102);
        m_CancelText.GetComponent<MitShadowText>().UpdateFont();
        m_OKIcon.SetSprite("Icon_OK_new");

    }
    /// <summary>
    /// Each delegate in the store is removed from the exit button's click event and then from the
    /// store, which leaves the store null. A null store means nothing was registered, so nothing is
    /// done.
    /// </summary>
    private void ClearExitAction()
    {
        if (m_ExitActionStore != null)
        {
            List<Delegate> tempRemoveList = new List<Delegate>();
            foreach (Delegate tempAction in m_ExitActionStore.GetInvocationList())
            {
                m_ExitButton.OnClickUIItem -= (tempAction as Action<tk2dUIItem>);
                tempRemoveList.Add(tempAction);
            }
            foreach (Delegate tempRemoveAction in tempRemoveList)
            {
                m_ExitActionStore -= (tempRemoveAction as Action<tk2dUIItem>);
            }
        }
    }
    private void ClearOKAction()
    {
        if (m_OKActionStore != null)
        {
            List<Delegate> tempRemoveList = new List<Delegate>();
            foreach (Delegate tempAction in m_OKActionStore.GetInvocationList())
            {
                m_OKButton.OnClickUIItem -= (tempAction as Action<tk2dUIItem>);
                tempRemoveList.Add(tempAction);
            }
            foreach (Delegate tempRemoveAction in tempRemoveList)
            {
                m_OKActionStore -= (tempRemoveAction as Action<tk2dUIItem>);
            }
        }
    }
    private void ClearCancelAction()
    {
        if (m_CancelActionStore != null)
        {
            List<Delegate> tempRemoveList = new List<Delegate>();
            foreach (Delegate tempAction in m_CancelActionStore.GetInvocationList())
            {
                m_CancelButton.OnClickUIItem -= (tempAction as Action<tk2dUIItem>);
                tempRemoveList.Add(tempAction);
            }
            foreach (Delegate tempRemoveAction in tempRemoveList)
            {
                m_CancelActionStore -= (tempRemoveAction as Action<tk2dUIItem>);
            }
        }
    }
    /// <summary>
    /// Unlike the single clear methods, each stored exit handler is first invoked once with the
    /// exit button and then removed. A box closed through Close therefore also runs any registered
    /// exit action. OK and Cancel handlers are only removed.
    /// </summary>
    private void ClearAllAction()
    {
        if (m_ExitActionStore != null)
        {
            List<Delegate> tempRemoveList = new List<Delegate>();
            foreach (Delegate tempAction in m_ExitActionStore.GetInvocationList())
            {
                Action<tk2dUIItem> tempExitAction = (tempAction as Action<tk2dUIItem>);
                tempExitAction(m_ExitButton);
                
                m_ExitButton.OnClickUIItem -= tempExitAction;
                tempRemoveList.Add(tempAction);
            }
            foreach (Delegate tempRemoveAction in tempRemoveList)
            {
                m_ExitActionStore -= (tempRemoveAction as Action<tk2dUIItem>);
            }
        }

        if (m_OKActionStore != null)
        {
            List<Delegate> tempRemoveList = new List<Delegate>();
            foreach (Delegate tempAction in m_OKActionStore.GetInvocationList())
            {
                m_OKButton.OnClickUIItem -= (tempAction as Action<tk2dUIItem>);
                tempRemoveList.Add(tempAction);
            }
            foreach (Delegate tempRemoveAction in tempRemoveList)
            {
                m_OKActionStore -= (tempRemoveAction as Action<tk2dUIItem>);
            }
        }
        if (m_CancelActionStore != null)
        {
            List<Delegate> tempRemoveList = new List<Delegate>();
            foreach (Delegate tempAction in m_CancelActionStore.GetInvocationList())
            {
                m_CancelButton.OnClickUIItem -= (tempAction as Action<tk2dUIItem>);
                tempRemoveList.Add(tempAction);
            }
            foreach (Delegate tempRemoveAction in tempRemoveList)
            {
                m_CancelActionStore -= (tempRemoveAction as Action<tk2dUIItem>);
            }
        }
    }

    /// <summary>
    /// UpdateFont refreshes the shadow text so it matches the new title.
    /// </summary>
    public void SetTitle(string title)
    {
        m_TitleText.text = title;
        m_TitleText.GetComponent<MitShadowText>().UpdateFont();
    }
    /// <summary>
    /// NeedsLayout makes the message wrap again for the new text.
    /// </summary>
    public void SetMessage(string message)
    {
        m_MessageText.UnwrappedText = message;
        m_MessageText.NeedsLayout = true;
    }

    public void SetOKButtonText(string text)
    {
        m_OKText.text = text;
        m_OKText.GetComponent<MitShadowText>().UpdateFont();
    }
    public void SetOKButtonIcon(string imageName)
    {
        m_OKIcon.SetSprite(imageName);
    }
    public void SetCancelButtonText(string text)
    {
        m_CancelText.text = text;
        m_CancelText.GetComponent<MitShadowText>().UpdateFont();
    }
    public void SetCancelButtonIcon(string imageName)
    {
        m_CancelIcon.SetSprite(imageName);
        m_CancelIcon.GetComponent<MitShadowText>().UpdateFont();
    }
    /// <summary>
    /// Registering the same action twice adds two entries. The clear walks the whole invocation
    /// list, so both entries are removed.
    /// </summary>
    public void SetExitButtonOnClick(Action<tk2dUIItem> action)
    {
        m_ExitButton.OnClickUIItem += action;
        m_ExitActionStore += action;
    }
    void OnExitButtonClick(tk2dUIItem uiItem)
    {
        ClearExitAction();
        CloseEX();
    }
    public void SetOKButtonOnClick(Action<tk2dUIItem> action)
    {
        m_OKButton.OnClickUIItem += action;
        m_OKActionStore += action;
        
    }
    /// <summary>
    /// OK goes through the full Close, so the box returns to its defaults for the next caller.
    /// </summary>
    void OnOKButtonClick(tk2dUIItem uiItem)
    {
        ClearOKAction();
        Close();
    }
    public void SetCancelButtonOnClick(Action<tk2dUIItem> action)
    {
        m_CancelButton.OnClickUIItem += action;
        m_CancelActionStore += action;
        
    }
    /// <summary>
    /// Cancel, like Exit, only hides the box through CloseEX; the texts and the other stored
    /// handlers stay until a later Close.
    /// </summary>
    void OnCancelButtonClick(tk2dUIItem uiItem)
    {
        ClearCancelAction();
        CloseEX();
    }
}
