/*
 * Shows text messages one at a time in a full-width bar. Each message closes after its own delay
 * or on a tap anywhere on screen. Show appends to m_MessageDataList and, when the bar is inactive,
 * OpenDlg pops the head and displays it. Close calls OpenDlg again, so the queue drains in order.
 * In MainState the bar holds a map-manager input lock while open, and its tap collider works only
 * between OpenDone and CloseEX.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[PrefabAttribute("Prefabs/HUD/Menu/MessageBar")]
public class GUIMessageBar : Singleton<GUIMessageBar>
{

	public tk2dSlicedSprite     m_MsgBG;

	public SmartTextMesh			m_MessageOnlyText;
	public GameObject		    m_IconMessage;
	/// <summary>
	/// First-in, first-out queue; index 0 is the next message OpenDlg shows.
	/// </summary>
	public List<MessageData> m_MessageDataList = new List<MessageData>();
	public GameObject           m_InputMaskCollider;
    public tk2dUIItem m_InputItemCollider;

    public class MessageData
    {
        public string iconName;
        public string message;
        public float duration;
    }
  
    public event Action<tk2dUIItem> m_OKActionStore;

    protected virtual void Awake()
    {

    }


	// Use this for initialization
	void Start () 
	{
		InitPos();

        BoxCollider collider = (BoxCollider)m_InputMaskCollider.GetComponent<BoxCollider>();
        collider.size = new Vector3( SpriteHelper.GetScreenWidthForUI() , SpriteHelper.GetScreenHeightForUI() , 1.0f);

		m_MsgBG.dimensions = new Vector2(SpriteHelper.GetScreenWidthForUI(), m_MsgBG.dimensions.y);
        collider = (BoxCollider)m_InputItemCollider.GetComponent<BoxCollider>();
        // Both colliders span the whole UI screen, so a tap anywhere reaches OnClickSreen; this
        // one is deeper (z 10) than the mask's (z 1).
        collider.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 10.0f);
        m_InputItemCollider.OnClickUIItem += OnClickSreen;

        tk2dSlicedSprite sprite = (tk2dSlicedSprite)m_InputMaskCollider.GetComponent<tk2dSlicedSprite>();
        sprite.dimensions = new Vector2(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI());
		
	}

    public override void OpenEX(float scaleTime)
    {
        base.OpenEX();
        // Taps are ignored while the open animation runs; OpenDone re-enables the collider.
        m_InputItemCollider.enabled = false;

    }

    public override void OpenDone()
    {
        base.OpenDone();
        m_InputItemCollider.enabled = true;
    }


    public override void Open()
    {

        // 被選單暫
        if (Project2App.instance.GetCurrentGameState().name == "MainState")
            Project2App.instance.mapManager.AddLockInputMenuList(this.gameObject);

		m_InputMaskCollider.SetActive(true);
		
		base.Open();
        
    }

   

    public override void Close()
    {
        base.Close();

		m_InputMaskCollider.GetComponent<tk2dSlicedSprite>().color = new Color(1, 1, 1, 1); 
        // Closing immediately shows the next queued message; with an empty queue OpenDlg does
        // nothing.
        OpenDlg();

        if (Project2App.instance.GetCurrentGameState().name == "MainState")
            Project2App.instance.mapManager.RemoveLockInputMenuList(this.gameObject);



    }

    public override void CloseEX()
    {
        base.CloseEX();
        m_InputItemCollider.enabled = false;

    }

   
  
    public void Show(string message)
    {
        Show(message, 2.0f);
    }
    public void Show(string message , float duration)
    {
        MessageData data = new MessageData();
        data.iconName = null;
        data.message = message;
        data.duration = duration;
        m_MessageDataList.Add(data);

        // While a message is on screen the new one only waits; e.g. Show("a") then Show("b") shows
        // "a" for 2 s, then "b".
        if (!this.gameObject.activeInHierarchy)
                OpenDlg();
    }

    public void OpenDlg()
    {
        if (m_MessageDataList.Count > 0)
        {
            MessageData data = m_MessageDataList[0];
            m_MessageDataList.RemoveAt(0);

            // Only entries without an icon name are displayed; Show always sets it to null, so
            // every message from Show takes this branch.
            if (data.iconName == null)
            {
                m_MessageOnlyText.gameObject.SetActive(true);
                m_IconMessage.SetActive(false);
                m_MessageOnlyText.UnwrappedText = data.message;
                m_MessageOnlyText.NeedsLayout = true;

                // A duration of -1 sets no timer, so the message stays until a screen tap.
                if (data.duration != -1.0f)
                    Invoke("CloseDlg", data.duration);

                this.gameObject.SetActive(true);
				m_MessageOnlyText.ForceUpdate();

				OpenEX();
            }
        }
    }

    public void CloseDlg()
    {
        // Cancels a pending timer so an earlier message's delay cannot close the next message
        // early.
        CancelInvoke("CloseDlg");
        Close();
    }


    void OnClickSreen(tk2dUIItem clickedUIItem)
    {
        CloseDlg();
	

    }
}
