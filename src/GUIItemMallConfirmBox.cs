/*
 * Shows a modal confirmation box for an item-mall purchase, with a money type and price set by
 * CustomOpen. Callers attach click handlers through SetOKButtonOnClick and SetExitButtonOnClick.
 * Each handler is subscribed to its button and also recorded in a matching event store, so it can
 * be detached later. Clicking OK clears the OK handlers and closes, while Exit or Cancel clears
 * the exit and cancel handlers and runs CloseEX, which disables the buttons. Close resets the
 * texts, detaches every stored handler and removes the box from the map manager's input-lock list
 * that Open added it to.
 */
using UnityEngine;
using System.Collections.Generic;

#region using
#endregion

[PrefabAttribute("Prefabs/HUD/Menu/ItemMallConfirmBox")]
public class GUIItemMallConfirmBox : Singleton< GUIItemMallConfirmBox >
{
	#region Member

	//[觸發事件] OnOKButtonClick 時候觸發
	public event System.Action<tk2dUIItem> m_OKActionStore;

	//[觸發事件] OnExitButtonClick 時候觸發
	public event System.Action<tk2dUIItem> m_ExitActionStore;

	//[觸發事件] OnCancelButtonClick 時候觸發
	public event System.Action<tk2dUIItem> m_CancelActionStore;

	/// <summary>
	/// m_MoneyType and m_Price are set only by CustomOpen and are not reset by Close, so they keep
	/// the values of the last CustomOpen.
	/// </summary>
	public ENUM_MoneyType m_MoneyType { get; private set; }
	public int m_Price { get; private set; }
	#endregion

	#region UI
	//離開按鈕
	public tk2dUIItem m_ExitButton = null;

	//對話框標題
	public TextMesh m_TitleText = null;

	//對話框內容
	public SmartTextMesh m_MessageText = null;

	//確定按鈕
	public tk2dUIItem m_OKButton	  = null;

	//價格
	public tk2dTextMesh m_PriceText = null;

	//按鈕文字
	public TextMesh m_ButtonTitle = null;
	//所需物件
	public tk2dSprite m_GoldIcon = null;
	public tk2dSprite m_SPIcon = null;
	public tk2dSprite m_ItemMallPointIcon = null;

	public tk2dUIItem m_CancelButton	= null;
	//取消按鈕文字
	public TextMesh m_CancelButtonTitle = null;

	public GameObject m_InputMaskCollider = null;
	public GameObject m_InputItemCollider = null;

	#endregion

	#region Function
	////////////////////////////////////////////////////////////

	#region Init
	protected virtual void Awake()
	{
		InitUI();
	}

	// Use this for initialization
	void Start () 
	{
		InitPos(); 

		// The mask collider, the item collider and the mask sprite are all sized to the full UI
		// screen, so they span the whole view at any resolution. The item collider gets depth 10
		// against the mask's depth of 1.
		BoxCollider InputboxCollider = m_InputMaskCollider.GetComponent<BoxCollider>();
		InputboxCollider.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1f);

		//Item Input 
		InputboxCollider = m_InputItemCollider.GetComponent<BoxCollider>();
		InputboxCollider.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 10f);

		tk2dSlicedSprite SlicedSprite = m_InputMaskCollider.GetComponent<tk2dSlicedSprite>();
		SlicedSprite.dimensions = new Vector2(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI());

		//按鈕監聽Click動作
		m_OKButton.OnClickUIItem += OnOKButtonClick;
		m_ExitButton.OnClickUIItem += OnExitButtonClick;
		// The Cancel button shares the Exit handler, so both buttons close the box the same way.
		m_CancelButton.OnClickUIItem += OnExitButtonClick;
	}
	
	// Update is called once per frame
	void Update () 
	{	
		
	}
	#endregion
	
	#region Open/Close
	/// <summary>
	/// The purchase context is stored before opening. bSmooth picks OpenEX, which activates the
	/// object and forces the message layout first, instead of the plain Open.
	/// </summary>
	public void CustomOpen(bool bSmooth, ENUM_MoneyType moneyType, int price)
	{
		m_MoneyType = moneyType;
		m_Price = price;

		if( bSmooth == true )
		{
			OpenEX();
		}
		else
		{
			Open();
		}
	}
	public override void OpenEX()
	{
		this.gameObject.SetActive(true);
		m_MessageText.ForceUpdate();  //強制做換行處理
		base.OpenEX();
	}

	public override void Open()
	{
		// Registers the box in the map manager's input-lock list, and Close is the matching call
		// that removes it.
		Project2App.instance.mapManager.AddLockInputMenuList( this.gameObject );

		//ENABLE BUTTON.
		m_OKButton.enabled = true;
		m_ExitButton.enabled = true;
		m_CancelButton.enabled = true;

		base.Open();
	}
	public override void Close()
	{
		base.Close();

		//ENABLE BUTTON.
		m_OKButton.enabled = true;
		m_ExitButton.enabled = true;
		m_CancelButton.enabled = true;
		// Texts are reset and stored handlers are detached before the input lock is released. The
		// next opening therefore starts with a blank title and message and with no caller handlers
		// left.
		InitUI();
		ClearAllAction();
		Project2App.instance.mapManager.RemoveLockInputMenuList( this.gameObject );
	}
	public override void CloseEX()
	{
		base.CloseEX();

		//DISABLE BUTTON.
		m_OKButton.enabled = false;
		m_ExitButton.enabled = false;
		m_CancelButton.enabled = false;
	}
	#endregion

	#region UI
	/// <summary>
	/// Called from Awake and again from every Close. The button captions come from string-table ids
	/// 101 and 102.
	/// </summary>
	private void InitUI()
	{
		m_TitleText.text = string.Empty;
		m_MessageText.UnwrappedText = string.Empty;

		//按鈕
		m_ButtonTitle.text = GameDataDB.StrID(101);
		m_CancelButtonTitle.text = GameDataDB.StrID(102);
	}
	/// <summary>
	/// Detaches every handler recorded in the store, first from the button and then from the store
	/// itself, leaving the store null. A handler added twice appears twice in the invocation list,
	/// so both copies are removed.
	/// </summary>
	private void ClearExitAction()
	{
		if( m_ExitActionStore != null )
		{
			List< System.Delegate > delList = new List< System.Delegate >();

			foreach( System.Delegate del in m_ExitActionStore.GetInvocationList() )
			{
				m_ExitButton.OnClickUIItem -= (System.Action<tk2dUIItem>)del;
				delList.Add( del );
			}

			foreach( System.Delegate del in delList )
			{
				m_ExitActionStore -= (System.Action<tk2dUIItem>)del;
			}
		}
	}
	/// <summary>
	/// Follows the same pattern as ClearExitAction for the Cancel button, whose store mirrors the
	/// exit handlers added by SetExitButtonOnClick.
	/// </summary>
	private void ClearCancelAction()
	{
		if( m_CancelActionStore != null )
		{
			List< System.Delegate > delList = new List< System.Delegate >();
			
			foreach( System.Delegate del in m_CancelActionStore.GetInvocationList() )
			{
				m_CancelButton.OnClickUIItem -= (System.Action<tk2dUIItem>)del;
				delList.Add( del );
			}

			foreach( System.Delegate del in delList )
			{
				m_CancelActionStore -= (System.Action<tk2dUIItem>)del;
			}
		}
	}
	private void ClearOKAction()
	{
		if( m_OKActionStore != null )
		{
			List< System.Delegate > delList = new List< System.Delegate >();
			
			foreach( System.Delegate del in m_OKActionStore.GetInvocationList() )
			{
				m_OKButton.OnClickUIItem -= (System.Action<tk2dUIItem>)del;
				delList.Add( del );
			}

			foreach( System.Delegate del in delList )
			{
				m_OKActionStore -= (System.Action<tk2dUIItem>)del;
			}
		}
	}
	/// <summary>
	/// Runs the three clear routines inline in OK, Exit, Cancel order. Close uses it so that no
	/// caller handler survives a close.
	/// </summary>
	private void ClearAllAction()
	{
		if( m_OKActionStore != null )
		{
			List< System.Delegate > delList = new List< System.Delegate >();
			
			foreach( System.Delegate del in m_OKActionStore.GetInvocationList() )
			{
				m_OKButton.OnClickUIItem -= (System.Action<tk2dUIItem>)del;
				delList.Add( del );
			}

			foreach( System.Delegate del in delList )
			{
				m_OKActionStore -= (System.Action<tk2dUIItem>)del;
			}
		}

		if( m_ExitActionStore != null )
		{
			List< System.Delegate > delList = new List< System.Delegate >();
			
			foreach( System.Delegate del in m_ExitActionStore.GetInvocationList() )
			{
				m_ExitButton.OnClickUIItem -= (System.Action<tk2dUIItem>)del;
				delList.Add( del );
			}

			foreach( System.Delegate del in delList )
			{
				m_ExitActionStore -= (System.Action<tk2dUIItem>)del;
			}
		}

		if( m_CancelActionStore != null )
		{
			List< System.Delegate > delList = new List< System.Delegate >();

			foreach( System.Delegate del in m_CancelActionStore.GetInvocationList() )
			{
				m_CancelButton.OnClickUIItem -= (System.Action<tk2dUIItem>)del;
				delList.Add( del );
			}

			foreach( System.Delegate del in delList )
			{
				m_CancelActionStore -= (System.Action<tk2dUIItem>)del;
			}
		}
	}
	public void SetTitle( string title )
	{
		//[暗影文字] 處理
		m_TitleText.text = TextMeshHelper.WarpWord( title , 24 );
		m_TitleText.GetComponent<MitShadowText>().UpdateFont();
	}
	public void SetMessage( string message )
	{
		m_MessageText.UnwrappedText = message;
		// Flags the smart text to lay out the new message again.
		m_MessageText.NeedsLayout = true;
	}
	
	private void OnOKButtonClick( tk2dUIItem uiItem )
	{
		ClearOKAction();
		Close();
	}
	/// <summary>
	/// Each action goes both to the button event and to m_OKActionStore. The store is what lets
	/// ClearOKAction find the action and remove it later.
	/// </summary>
	public void SetOKButtonOnClick( System.Action<tk2dUIItem> action )
	{
		m_OKButton.OnClickUIItem += action;
		m_OKActionStore += action;
	}
	private void OnExitButtonClick( tk2dUIItem uiItem )
	{
		ClearExitAction();
		ClearCancelAction();
		CloseEX();
	}
	/// <summary>
	/// One action is attached to both Exit and Cancel and recorded in both stores, so either button
	/// runs it and each clear routine removes it from its own button.
	/// </summary>
	public void SetExitButtonOnClick( System.Action<tk2dUIItem> action )
	{
		m_ExitButton.OnClickUIItem += action;
		m_ExitActionStore += action;
		m_CancelButton.OnClickUIItem += action;
		m_CancelActionStore += action;
	}

	#endregion

	////////////////////////////////////////////////////////////
	#endregion
}
