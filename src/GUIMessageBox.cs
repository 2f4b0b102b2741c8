/*
 * Shows modal message boxes with a caption, body text and OK button, queued so only one is visible
 * at a time. Show appends a MessageData, and OpenDlg pops the head, fills the texts and attaches
 * the entry's callback to the OK button, close button and full-screen tap collider. Close runs any
 * callbacks still attached, opens the next queued box and releases the MainState input lock. If
 * the closed box asked for it, Close then disconnects from the game server. m_OKActionStore
 * records the attached callbacks so they can be detached from all three click sources.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[PrefabAttribute("Prefabs/HUD/Menu/MessageBox")]
public class GUIMessageBox : Singleton<GUIMessageBox>
{

	
	public tk2dSlicedSprite     m_MsgBG;
	public tk2dUIItem		    m_CloseButton;
    public TextMesh			    m_CaptionText;
    public SmartTextMesh			m_MessageText;

    public tk2dUIItem		m_OKButton;
    public TextMesh m_OKButtonText;
    public List<MessageData> m_MessageDataList = new List<MessageData>();

    public GameObject m_InputMaskCollider;
    public tk2dUIItem m_InputItemCollider;

    /// <summary>
    /// Disconnect request of the box now on screen; OpenDlg sets it from each dequeued entry and
    /// Close consumes it.
    /// </summary>
    private bool m_DisconnectOnClose = false;
    public class MessageData
    {
        public string m_Caption;
        public string m_Message;
        public ENUM_MessageBoxType  m_Type;
        public Action<tk2dUIItem> m_Action;
        public bool m_NeedDisconnect;
    }
    public event Action<tk2dUIItem> m_OKActionStore;

    protected virtual void Awake()
    {
        
    }


	// Use this for initialization
	void Start () 
	{
		InitPos();

        // OK button, close button and a tap anywhere all take the same path through
        // OnOKButtonClick.
        m_OKButton.OnClickUIItem += OnOKButtonClick;
		m_CloseButton.OnClickUIItem += OnOKButtonClick;
        m_InputItemCollider.OnClickUIItem += OnOKButtonClick;
        m_OKButtonText.text = GameDataDB.StrID(101);

		
		BoxCollider collider = (BoxCollider)m_InputMaskCollider.GetComponent<BoxCollider>();
        collider.size = new Vector3( SpriteHelper.GetScreenWidthForUI() , SpriteHelper.GetScreenHeightForUI() , 1.0f);

		m_MsgBG.dimensions = new Vector2(SpriteHelper.GetScreenWidthForUI(), m_MsgBG.dimensions.y);

        tk2dSlicedSprite sprite = (tk2dSlicedSprite)m_InputMaskCollider.GetComponent<tk2dSlicedSprite>();
        sprite.dimensions = new Vector2(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI());
		
	}

    public override void OpenEX(float scaleTime)
    {
        base.OpenEX();
        // Taps are blocked during the open animation and re-enabled in OpenDone.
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
        bool disconnect = m_DisconnectOnClose;
        m_DisconnectOnClose = false;
        // Runs every callback still attached, once, with the OK button as sender. A box closed
        // without an OK tap, such as a PopUp timer or an outside CloseDlg call, still fires its
        // action.
        ClearAllAction();
        // OpenDlg overwrites m_DisconnectOnClose with the next entry's flag, which is why the old
        // value was saved above.
        OpenDlg();

        if (Project2App.instance.GetCurrentGameState().name == "MainState")
            Project2App.instance.mapManager.RemoveLockInputMenuList(this.gameObject);

        // Captured before the callbacks run, so a Show call made from a callback cannot change it.
        if (disconnect)
        {
            Project2App.instance.serverSevice.DisconnectGameServer();
        }
    }

    public override void CloseEX()
    {

        base.CloseEX();
        m_InputItemCollider.enabled = false;

    }

    /// <summary>
    /// Detaches each stored callback from all three click sources and from the store without
    /// calling it, leaving ClearAllAction nothing to run.
    /// </summary>
    void ClearOKAction()
    {
        if(m_OKActionStore != null)
        {
            List<Delegate> removeList = new List<Delegate>();
            foreach (Delegate action in m_OKActionStore.GetInvocationList())
            {
                m_OKButton.OnClickUIItem -= (Action<tk2dUIItem>)action;
                m_CloseButton.OnClickUIItem -= (Action<tk2dUIItem>)action;
                m_InputItemCollider.OnClickUIItem -= (Action<tk2dUIItem>)action;
                removeList.Add(action);
            }

            foreach (Delegate action in removeList)
            {
                m_OKActionStore -= (Action<tk2dUIItem>)action;
            }
        }
        
    }
    void ClearAllAction()
    {
        if (m_OKActionStore != null)
        {
            List<Delegate> removeList = new List<Delegate>();
            foreach( Delegate action in m_OKActionStore.GetInvocationList())
            {
                Action<tk2dUIItem> actionInterface = (Action<tk2dUIItem>)action;
                // Each callback runs once here, with the OK button as sender, as an OK tap runs it.
                actionInterface(m_OKButton);
				m_OKButton.OnClickUIItem -= actionInterface;
				m_CloseButton.OnClickUIItem -= actionInterface;

                m_InputItemCollider.OnClickUIItem -= actionInterface;

                removeList.Add(action);
            }
            
            foreach( Delegate action in removeList)
            {
                m_OKActionStore -= (Action<tk2dUIItem>)action;
            }
        }
        
        
    }

    public void Show(string message, string caption, ENUM_MessageBoxType type = ENUM_MessageBoxType.OK)
    {
        Show(message, caption, type, null);
    }
    public void DebugShow(string message, string caption, ENUM_MessageBoxType type = ENUM_MessageBoxType.OK)
    {
        // Only when Debug.isDebugBuild is true, as in the editor and development builds; otherwise
        // the message is dropped, not queued.
        if (Debug.isDebugBuild)
        {
            Show(message, caption, type, null);
        }
    }

    public void PopUp(string message, string caption, float duration)
    {
        // The popup has no OK button and closes itself through CloseDlg after duration seconds.
        m_OKButton.gameObject.SetActive( false );
        Invoke( "CloseDlg", duration);
        Show(message, caption, ENUM_MessageBoxType.POPUP, null);
    }
    public void Show(string message, string caption, ENUM_MessageBoxType type , Action<tk2dUIItem> action )
    {
        // Each message carries its own disconnect request, applied when OpenDlg shows it.
        MessageData data = new MessageData();

        data.m_Caption = caption;
        data.m_Message = message;
        data.m_Type = type;
        data.m_Action = action;
        m_MessageDataList.Add(data);


        // If a box is already showing, the entry only waits; Close opens it later.
        if (!this.gameObject.activeInHierarchy)
                OpenDlg();
      

    }

    public void Show(string message, string caption, ENUM_MessageBoxType type, Action<tk2dUIItem> action, bool needDisconnect)
    {
       // Read before Show, because Show activates the object when nothing was showing.
       bool queued = this.gameObject.activeInHierarchy;
       Show( message,  caption,  type,  action);
       // Queued case: the flag travels with the entry and OpenDlg copies it when the entry is
       // shown. Idle case: Show already displayed the entry and set m_DisconnectOnClose to false,
       // so the flag goes straight to the live box. E.g. with no box open, passing true
       // disconnects when this box closes.
       if (queued)
           m_MessageDataList[m_MessageDataList.Count - 1].m_NeedDisconnect = needDisconnect;
       else
           m_DisconnectOnClose = needDisconnect;
    }

    public void OpenDlg()
    {
        if(m_MessageDataList.Count > 0)
        {
            MessageData data = m_MessageDataList[0];
            m_MessageDataList.RemoveAt(0);
            m_DisconnectOnClose = data.m_NeedDisconnect;

            m_CaptionText.text = data.m_Caption;
			// Caption is wrapped at 24 by TextMeshHelper.WarpWord, and the shadow text's font is
			// refreshed after the text change.
			m_CaptionText.text = TextMeshHelper.WarpWord( m_CaptionText.text , 24 );
			m_CaptionText.GetComponent<DalvitixShadowText>().UpdateFont();
            m_MessageText.UnwrappedText = data.m_Message;
            m_MessageText.NeedsLayout = true;

            this.gameObject.SetActive(true);
            m_MessageText.ForceUpdate();

            // Entries without an action leave the click sources with only OnOKButtonClick.
            if (data.m_Action != null )
            {
                
                SetOKButtonOnClick( data.m_Action );
            }

            // 打開動畫
            OpenEX();
        }
        
    }

    public void CloseDlg()
    {
        Close();
    }

    void OnOKButtonClick(tk2dUIItem clickedUIItem)
    {
        // Detaches stored callbacks first so ClearAllAction in Close does not call them.
        ClearOKAction();
        CloseDlg();

		
		
    }

    /// <summary>
    /// The callback goes on all three click sources and into m_OKActionStore, which is how both
    /// clear methods find it again.
    /// </summary>
    void SetOKButtonOnClick(Action<tk2dUIItem> action)
    {
        m_OKButton.OnClickUIItem += action;
		m_CloseButton.OnClickUIItem += action;
        m_InputItemCollider.OnClickUIItem += action;
        m_OKActionStore += action;

    }

    public void SetOKButtonText(string text)
    {
        // Replaces the label; nothing here restores string 101 set in Start.
        m_OKButtonText.text = text;

    }
}
