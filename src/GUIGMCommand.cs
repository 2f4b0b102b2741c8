/*
 * Runs a developer command console menu: a text input, send and close buttons, and a scrolling
 * list of known slash commands. AddGMCommand fills a fixed master list once in Awake. Each refresh
 * sorts that list by descending order value, keeps only the entries whose command text contains
 * the first word typed so far, and hands the result to the nested list controller, which binds
 * rows to slot widgets. Clicking a row copies its command into the input. Enter or the send button
 * first tries the text through ClientCommand, forwards unhandled slash commands to the server, and
 * appends the text to a history that Ctrl+Up and Ctrl+Down walk through.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


using UnityEngine;

[PrefabAttribute("Prefabs/HUD/Menu/GMCommandMenu")]
public class GUIGMCommand : Singleton<GUIGMCommand>
{
	PrefabAttribute Temp = new PrefabAttribute();

	[Serializable]
	public class GMCommandListDynamicListController : DynamicListController
	{
		/// <summary>
		/// One wrapper per content item, appended in CreateListGraphics, so an entry's index in
		/// this list equals the m_SlotGUID it was given.
		/// </summary>
		public List<cUI_GMCommandSlot> m_SlotList = new List<cUI_GMCommandSlot>();
		/// <summary>
		/// Replaced on every RefreshGMCommandAll by the outer filtered list, so it refers to the
		/// same list object the outer class clears and refills; item ids from the base class index
		/// into it.
		/// </summary>
		public List<S_GMCommand> m_DisplayData = new List<S_GMCommand>();
	
		public GMCommandListDynamicListController() : base()
		{
			m_NowClickID = 0;
			m_SpacingY = 2f;
			m_SpacingBuffer = 6f;
		}
	
		/// <summary>
		/// Data index of the most recently clicked row; written before the range check in
		/// OnSlotButtonClick, so it keeps the computed value even when the click is then ignored.
		/// </summary>
		public int m_NowClickID
		{
			get;
			private set;
		}
	
		public override int GetDisplayDataCount()
		{
			return m_DisplayData.Count;
		}
	
		/// <summary>
		/// Lets the base class build its content items first, then wraps each unused item in a
		/// cUI_GMCommandSlot; this must run once before any CustomizeListObject call, because that
		/// method can only fill items found in m_SlotList.
		/// </summary>
		public override void CreateListGraphics()
		{
			base.CreateListGraphics();
	
			int NowGUID = 0;
			foreach(Transform temp in m_UnusedContentItems)
			{
				cUI_GMCommandSlot tempGUI = new cUI_GMCommandSlot();
				tempGUI.Init(temp.gameObject);
				// GUIDs count up from 0 in iteration order, e.g. three unused items get 0, 1 and
				// 2.
				tempGUI.m_SlotGUID = NowGUID;
				// Every slot shares one click handler, which works out which row was hit from the
				// clicked transform rather than from the slot.
				tempGUI.m_Base.OnClickUIItem += OnSlotButtonClick;
				m_SlotList.Add(tempGUI);
				NowGUID ++;
			}
		}
	
		/// <summary>
		/// Called with a recycled content root and the data index it should now show; the slot is
		/// looked up by comparing its root transform with contentRoot.
		/// </summary>
		protected override void CustomizeListObject(Transform contentRoot, int itemId)
		{
			base.CustomizeListObject(contentRoot, itemId);
			
			int temp = m_SlotList.FindIndex(r => contentRoot.Equals(r.m_Base.transform));
			// A root that was never wrapped in CreateListGraphics gets no data and keeps whatever
			// it showed before.
			if(temp < 0)
				return;
			
			m_SlotList[temp].SetData(m_DisplayData[itemId]);
			
			return;
		}
	
		/// <summary>
		/// Maps a click back to a data row: finds the position of the cached content item that
		/// contains the clicked transform, then offsets it by the first data index currently
		/// cached.
		/// </summary>
		void OnSlotButtonClick(tk2dUIItem uiItem)
		{
			int tempContentIndex = 0;
			int tempResultIndex = -1;
			foreach(Transform temp in m_CachedContentItems)
			{
				// Transform.IsChildOf also returns true when the transform is the item root
				// itself, so a click on the root or on any nested child counts.
				if(uiItem.transform.IsChildOf(temp))
				{
					tempResultIndex = tempContentIndex;
					break;
				}
				tempContentIndex ++;
			}
			
			// Example: if m_FirstCachedItem is 5 and the hit is the third cached item (position
			// 2), the row is data index 7.
			m_NowClickID = m_FirstCachedItem + tempResultIndex;
			// Rejects indices outside the current filtered list, e.g. after a refresh has shrunk
			// it.
			if(m_NowClickID < 0 || m_NowClickID >= m_DisplayData.Count)
				return;
			
			S_GMCommand tempData = m_DisplayData[m_NowClickID];
			if(tempData == null)
				return;
			
			// Writes into the outer singleton's input, so the command string, including its
			// trailing space, becomes the start of the line the user edits.
			GUIGMCommand.instance.m_TextInput.Text = tempData.Command;
			GUIGMCommand.instance.m_TextInput.SetFocus();
		}
	}
	
	/// <summary>
	/// Full-screen mask object whose BoxCollider and sliced sprite are resized to the UI screen
	/// size in Start.
	/// </summary>
	public GameObject m_InputMaskCollider;
	
	public tk2dUIItem m_ButtonClose;
	public tk2dUIItem m_ButtonSend;
	
	public tk2dUITextInput m_TextInput;
	
	public GMCommandListDynamicListController m_GMCommandListDynamicListController;

	/// <summary>
	/// Master list of every known command, filled once by AddGMCommand and re-sorted in place on
	/// each refresh.
	/// </summary>
	List<S_GMCommand> m_GMCommandList = new List<S_GMCommand>();
	/// <summary>
	/// Reused output buffer for StringFilter; the list controller holds this same object as its
	/// display data.
	/// </summary>
	List<S_GMCommand> m_TempGMCommandList = new List<S_GMCommand>();

	/// <summary>
	/// History of every non-empty line sent, oldest first.
	/// </summary>
	List<string> m_TypeCommandList = new List<string>();
	/// <summary>
	/// History cursor; a value equal to the history count means the caret is past the newest entry
	/// on an empty line, which is where SendGmCommand leaves it.
	/// </summary>
	int m_NowCommandIndex;

	List<cUI_GMCommandSlot> m_GMCommandSlot = new List<cUI_GMCommandSlot>();
	
	// Use this for initialization
	void Awake()
	{
		// Wires the button and input events, builds the command catalogue and creates the list
		// items; the list shows no rows until RefreshGMCommandAll assigns display data.
		this.InitPos();
		
		this.m_ButtonClose.OnClickUIItem += this.OnCloseButtonClick;
		// The close, send and input-selection buttons are marked with SetIgnoreLock(true),
		// matching the fact that Open places this menu's object on the map manager's lock-input
		// list.
		this.m_ButtonClose.SetIgnoreLock(true);
		this.m_ButtonSend.OnClickUIItem += this.OnSendButtonClick;
		this.m_ButtonSend.SetIgnoreLock(true);
		
		this.m_TextInput.selectionBtn.OnClickUIItem += this.OnTextInputTextButtonClick;
		this.m_TextInput.selectionBtn.SetIgnoreLock(true);
		// Every text change, whether typed or set in code, refilters the list through
		// RefreshGMCommandAll.
		this.m_TextInput.OnTextChange += this.OnTextInputTextChange;

		this.AddGMCommand();
		this.m_GMCommandListDynamicListController.CreateListGraphics();
	}
	
	void Start()
	{
		var tempCollider = this.m_InputMaskCollider.GetComponent<BoxCollider>();
		// Sizes the mask to the UI screen width and height so it spans the whole screen; the depth
		// of 1 only gives the collider thickness.
		tempCollider.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1f);
		
		var tempSprite = this.m_InputMaskCollider.GetComponent<tk2dSlicedSprite>();

		tempSprite.dimensions = new Vector2(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI());
	}
	
	// Update is called once per frame
	void Update()
	{
	}
	
	void OnEnable()
	{
		// Subscribing here and unsubscribing in OnDisable keeps exactly one scroll subscription
		// across repeated enable and disable cycles.
		this.m_GMCommandListDynamicListController.m_ScrollableArea.OnScroll += this.m_GMCommandListDynamicListController.OnScroll;
	}
	
	void OnDisable()
	{
		this.m_GMCommandListDynamicListController.m_ScrollableArea.OnScroll -= this.m_GMCommandListDynamicListController.OnScroll;
	}

	void OnGUI()
	{
		// All keyboard handling happens only while the text input has focus, so keys pressed
		// elsewhere do nothing here.
		if(m_TextInput != null && m_TextInput.IsFocus == true)
		{
			// Enter, on either the main keyboard or the keypad, sends the current line just as the
			// send button does.
			if(Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
			{
				SendGmCommand();
			}

			bool tempUpdateFlag = false;

			Event tempEvent = Event.current;

			// Ctrl+V appends the clipboard text to the end of the current line rather than
			// inserting it at the caret.
			if(tempEvent.type == EventType.KeyDown && tempEvent.control == true && tempEvent.keyCode == KeyCode.V)
			{
				string tempClipboardText = ClipboardHelper.clipBoard;
				m_TextInput.Text = m_TextInput.Text + tempClipboardText;
				tempUpdateFlag = true;
			}else if(tempEvent.type == EventType.KeyDown && tempEvent.control == true && tempEvent.keyCode == KeyCode.UpArrow)
			{
				int tempTypeCommandListCount = m_TypeCommandList.Count;

				if(tempTypeCommandListCount > 0)
				{
					// Ctrl+Up steps back through history and clamps at the oldest entry. With
					// history ["/a", "/b"] and cursor 2: the first press gives 1 and shows "/b",
					// the second gives 0 and shows "/a", and any further press stays at 0.
					m_NowCommandIndex = m_NowCommandIndex - 1;

					if(m_NowCommandIndex < 0)
					{
						m_NowCommandIndex = 0;
					}else if(m_NowCommandIndex >= tempTypeCommandListCount)
					{
						// Defensive clamp for a cursor already beyond the list; the cursor set by
						// SendGmCommand never exceeds the history count.
						m_NowCommandIndex = tempTypeCommandListCount -1;
					}

					m_TextInput.Text = m_TypeCommandList[m_NowCommandIndex];
					tempUpdateFlag = true;
				}
			}else if(tempEvent.type == EventType.KeyDown && tempEvent.control == true && tempEvent.keyCode == KeyCode.DownArrow)
			{
				int tempTypeCommandListCount = m_TypeCommandList.Count;
				
				if(tempTypeCommandListCount > 0)
				{
					m_NowCommandIndex = m_NowCommandIndex + 1;
					
					// Ctrl+Down steps forward; moving past the newest entry clears the line and
					// parks the cursor at the history count. Example: history of 2 with cursor 1
					// moves to 2, so the text becomes empty.
					if(m_NowCommandIndex >= tempTypeCommandListCount)
					{
						m_TextInput.Text = "";
						m_NowCommandIndex = tempTypeCommandListCount;
					}else
					{
						m_TextInput.Text = m_TypeCommandList[m_NowCommandIndex];
					}
					
					tempUpdateFlag = true;
				}
			}

			// Text set through history or paste is refiltered here explicitly, in addition to any
			// OnTextChange callback.
			if(tempUpdateFlag == true)
			{
				RefreshGMCommandAll();
			}
		}
	}

	#region override function
	/// <summary>
	/// Locks map input for this menu, fills the list for the current text and registers the menu
	/// with GUIRoot before the base class opens it.
	/// </summary>
	public override void Open()
	{
		Project2App.instance.mapManager.AddLockInputMenuList(this.gameObject);
		
		RefreshGMCommandAll();
	
		Singleton<GUIRoot>.instance.AddOpenUI(this);
	
		base.Open();
	}
	
	public override void Close()
	{
		// Mirrors Open in reverse: the base close runs first, then the input lock and GUIRoot
		// registration are removed and the input loses focus.
		base.Close ();
		
		Project2App.instance.mapManager.RemoveLockInputMenuList(this.gameObject);
	
		Singleton<GUIRoot>.instance.RemoveOpenUI(this);

		this.m_TextInput.SetFocus(false);
	}

	public override void CloseEX()
	{
		base.CloseEX();
	}
	#endregion

	#region AddGMCommand
	/// <summary>
	/// Fills m_GMCommandList with the fixed command catalogue. Each entry has a guid, a sort order
	/// (higher values are listed first), a command string ending in a space, a parameter hint and a
	/// description.
	/// </summary>
	void AddGMCommand()
	{
		S_GMCommand tempData = new S_GMCommand();
		int TempGmCommandGuid = 0;

		#region 通用
		tempData = new S_GMCommand();
		// The first group uses a pre-increment from 0, so its guids run 1 to 6.
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 9999;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/userguide ";
		tempData.Parameter = "GUID";
		tempData.Description = "新手導引";
		m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 9999;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/resetuserguidefw ";
		tempData.Parameter = "GUID";
		tempData.Description = "重置教學FW,讓它變成未完成狀態";
		m_GMCommandList.Add(tempData);
		
		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 9999;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/showdialogue ";
		tempData.Parameter = "GUID";
		tempData.Description = "劇情界面";
		m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 9999;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/skipuserguide ";
		tempData.Parameter = "";
		tempData.Description = "跳過新手導引";
		m_GMCommandList.Add(tempData);
		
		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 9999;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/reloadobj ";
		tempData.Parameter = "";
		tempData.Description = "重新載入Server端 DBF";
		m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 9999;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/reloadobjc ";
		tempData.Parameter = "";
		tempData.Description = "重新載入Client端 DBF(含Language檔)";
		m_GMCommandList.Add(tempData);
		#endregion

		#region 帳號
		// Later groups restart the counter at a multiple of 100: the first entry takes the base
		// value directly and the rest pre-increment, e.g. /delrole 100, /resetall 101,
		// /additemmall 102.
		TempGmCommandGuid = 100;

		tempData = new S_GMCommand();
		tempData.guid = TempGmCommandGuid;
		// An order of -1 ranks below every other entry, so these two commands sort to the bottom
		// of the list.
		tempData.order = -1;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/delrole ";
		tempData.Parameter = "[帳號名稱]";
		tempData.Description = "刪除角色(會斷線)";
		m_GMCommandList.Add(tempData);
		
		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = -1;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/resetall ";
		tempData.Parameter = "[帳號名稱]";
		tempData.Description = "將遊戲重置至初始狀態(會斷線)";
		m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		// Orders 9999, 9998 and 9990 rank above the many entries at 0, so those commands appear
		// near the top.
		tempData.order = 9998;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/additemmall ";
		tempData.Parameter = "增減值 [帳號名稱]";
		tempData.Description = "增減商城點數";
		m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 9990;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/addstarchip ";
		tempData.Parameter = "增減值 [帳號名稱]";
		tempData.Description = "增減星星碎片";
		m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 9999;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/addgold ";
		tempData.Parameter = "增減值 [帳號名稱]";
		tempData.Description = "增減金幣";
		m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 9999;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/addsp ";
		tempData.Parameter = "增減值 [帳號名稱]";
		tempData.Description = "增減靈魂能量";
		m_GMCommandList.Add(tempData);
		
		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 9999;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/addgameexp ";
		tempData.Parameter = "增加值 [帳號名稱]";
		tempData.Description = "增加建設經驗值(不可填負值)";
		m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 9999;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/addpvpexp ";
		tempData.Parameter = "增減值 [帳號名稱]";
		tempData.Description = "增減戰績";
		m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 9990;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/setgachalv ";
		tempData.Parameter = "類型 值 [帳號名稱]";
		tempData.Description = "設定轉蛋階級 類型(0=鑽石 1=靈魂)";
		m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 9990;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/addgachascore ";
		tempData.Parameter = "類型 位置 增減值 [帳號名稱]";
		tempData.Description = "增減轉蛋分數 類型(0=鑽石 1=靈魂),位置(也就是第幾層)";
		m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/resetlimititem ";
		tempData.Parameter = "[帳號名稱]";
		tempData.Description = "重置限量商品購買數量";
		m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/resetprotect ";
		tempData.Parameter = "[帳號名稱]";
		tempData.Description = "結束戰鬥保護(包含重置CD)";
		m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/resetrivallistcd ";
		tempData.Parameter = "[帳號名稱]";
		tempData.Description = "重置CD-刷新PVP對手列表";
		m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/setachieve ";
		tempData.Parameter = "GUID 領獎階段(0~4) 完成階段(0~4) 進度值 [帳號名稱]";
		tempData.Description = "設定成就資料";
		m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/resetachieve ";
		tempData.Parameter = "[帳號名稱]";
		tempData.Description = "重置成就資料";
		m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/setpveleveldata ";
		tempData.Parameter = "GUID 分數 已獲得金幣 已獲得SP [帳號名稱]";
		tempData.Description = "設定PVE關卡資料";
		m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/setpvehardlv ";
		tempData.Parameter = "地圖編號 難度等級 [帳號名稱]";
		tempData.Description = "設定PVE地圖難度等級 地圖編號(ex:第1大關=0, 第2大關=1)";
		m_GMCommandList.Add(tempData);
		#endregion

		#region 居民
		TempGmCommandGuid = 200;

		tempData = new S_GMCommand();
		tempData.guid = TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/getcitizen ";
		tempData.Parameter = "樣版編號 一般等級";
		tempData.Description = "取得居民";
		m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/setcitizen ";
		tempData.Parameter = "居民GUID 屬性名稱 最終值 [帳號名稱]";
		tempData.Description = "設定居民資料";
		m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/delcitizen ";
		tempData.Parameter = "居民GUID [帳號名稱]";
		tempData.Description = "刪除居民";
		m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 9999;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/addcitizenexp ";
		tempData.Parameter = "居民GUID 增加值 [帳號名稱]";
		tempData.Description = "增加居民經驗值(不可填負值)";
		m_GMCommandList.Add(tempData);
		#endregion

		#region 建築物
		TempGmCommandGuid = 300;
		
		tempData = new S_GMCommand();
		tempData.guid = TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/build ";
		tempData.Parameter = "建築物樣版編號";
		tempData.Description = "建築物建造(指定樣版,意即可指定等級)";
		m_GMCommandList.Add(tempData);
		
		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/bcreate ";
		tempData.Parameter = "建築物GUID 樣版編號 X座標 Y座標";
		tempData.Description = "建築物建造(指定樣版,意即可指定等級)";
		m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/releaseassign ";
		tempData.Parameter = "建築物GUID [帳號名稱]";
		tempData.Description = "解除某一建築所有已指派居民";
		m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/setbuildingstate ";
		tempData.Parameter = "建築物GUID 狀態 [帳號名稱]";
		tempData.Description = "強制設定建築物狀態";
		m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/cleanbarrack ";
		tempData.Parameter = "[帳號名稱]";
		tempData.Description = "清空兵營";
		m_GMCommandList.Add(tempData);

		#endregion

		#region 一般道具
		TempGmCommandGuid = 400;

		tempData = new S_GMCommand();
		tempData.guid = TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/additem ";
		tempData.Parameter = "商城道具樣版編號 數量 [帳號名稱]";
		tempData.Description = "給予道具";
		m_GMCommandList.Add(tempData);
		#endregion

		#region 神力
		TempGmCommandGuid = 500;

		tempData = new S_GMCommand();
		tempData.guid = TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/cleangp ";
		tempData.Parameter = "[帳號名稱]";
		tempData.Description = "清空所有神力(包含生產中及待生產)";
		m_GMCommandList.Add(tempData);
		#endregion

		#region 戰鬥
		TempGmCommandGuid = 600;

		tempData = new S_GMCommand();
		tempData.guid = TempGmCommandGuid;
		tempData.order = 9999;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/combat ";
		tempData.Parameter = "[對手帳號名稱] [帳號名稱]";
		tempData.Description = "進入戰鬥準備(預覽)";
		m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 9999;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/practise ";
		tempData.Parameter = "";
		tempData.Description = "演習";
		m_GMCommandList.Add(tempData);
		#endregion

		#region 任務
		TempGmCommandGuid = 700;

		tempData = new S_GMCommand();
		tempData.guid = TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/getquest ";
		tempData.Parameter = "任務樣版編號 [帳號名稱]";
		tempData.Description = "取得任務";
		m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/getquestdr ";
		tempData.Parameter = "[帳號名稱]";
		tempData.Description = "取得每日隨機任務";
		m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/delquest ";
		tempData.Parameter = "任務樣版編號 [帳號名稱]";
		tempData.Description = "刪除任務";
		m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/resetdrquesttime ";
		tempData.Parameter = "[帳號名稱]";
		tempData.Description = "重置每日隨機任務刷新時間";
		m_GMCommandList.Add(tempData);
		#endregion

		#region 禮盒
		TempGmCommandGuid = 800;

		tempData = new S_GMCommand();
		tempData.guid = TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/getgiftbox ";
		tempData.Parameter = "禮盒樣版編號 [帳號名稱]";
		tempData.Description = "獲得&開啟禮盒";
		m_GMCommandList.Add(tempData);
		#endregion

		#region 轉蛋
		// This group does not reset the counter, so it continues from the gift box guid 800 and
		// gets 801; the next group follows with 802 and 803.
		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/gachatest ";
		tempData.Parameter = "商城樣版編號 測試次數";
		tempData.Description = "轉蛋機率測試";
		m_GMCommandList.Add(tempData);
		#endregion
		
		#region CastleSpace
		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/addcastlespace ";
		tempData.Parameter = "增加值 [帳號名稱]";
		tempData.Description = "增加主堡居民空間(不可填負值)";
		m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 9999;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/addworker ";
		tempData.Parameter = "增減值 [帳號名稱]";
		tempData.Description = "增減工人數";
		m_GMCommandList.Add(tempData);
		#endregion

		#region PVE 副本
		TempGmCommandGuid = 900;

		tempData = new S_GMCommand();
		tempData.guid = TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/setpvescore ";
		tempData.Parameter = "GUID Value";
		tempData.Description = "Set Pve Score";
		m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/startpve ";
		tempData.Parameter = "GUID";
		tempData.Description = "Start PVE Combat";
		m_GMCommandList.Add(tempData);

		#endregion

		#region 拆除
		// The groups after this base also keep counting, giving 1001 through 1006, until the next
		// base of 2000.
		TempGmCommandGuid = 1000;
		
		tempData = new S_GMCommand();
		tempData.guid = TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/destroy ";
		tempData.Parameter = "場景單位GUID";
		tempData.Description = "場景單位拆除";
		m_GMCommandList.Add(tempData);
		#endregion

		#region 商城購買物件
		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/itemmallbuy ";
		tempData.Parameter = "商品樣版編號 [參數1 參數2 參數3]";
		tempData.Description = "購買商城商品";
		m_GMCommandList.Add(tempData);
		#endregion

		#region 使用神力
		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/usegodpower ";
		tempData.Parameter = "神力類型 [帳號名稱]";
		tempData.Description = "使用神力(現有數量減1)";
		m_GMCommandList.Add(tempData);
		#endregion

		#region 登入介面
		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/logout ";
		tempData.Parameter = "";
		tempData.Description = "登出重進帳號登入介面";
		m_GMCommandList.Add(tempData);
		#endregion

		#region 呼叫浪人
		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/callronin ";
		// This entry and several later ones set no Parameter, so they keep whatever default
		// S_GMCommand gives that field.
		tempData.Description = "呼叫浪人";
		m_GMCommandList.Add(tempData);
		#endregion

		#region AD
		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/resetad ";
		tempData.Description = "重置廣告設定";
		m_GMCommandList.Add(tempData);
		
		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/resetadnextshowtime ";
		tempData.Description = "重置廣告下次顯示時間";
		m_GMCommandList.Add(tempData);
		#endregion

		#region 客戶端開發者需求
		TempGmCommandGuid = 2000;
		
		tempData = new S_GMCommand();
		tempData.guid = TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/CombatDebugGraph ";
		tempData.Parameter = "show";
		tempData.Description = "顯示戰鬥除錯圖形";
		m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/GetStr ";
		tempData.Parameter = "StrID";
		tempData.Description = "取得Language檔中的字串";
		m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/PlaySoundEffect ";
		tempData.Parameter = "SoundName";
		tempData.Description = "播放音效";
		m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/replay ";
		tempData.Description = "重播";
		m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/saveOpenningBattle ";
		tempData.Description = "儲存至開場戰鬥";
		m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/playOpenningBattle ";
		tempData.Description = "播放開場戰鬥";
		m_GMCommandList.Add(tempData);

		tempData = new S_GMCommand();
		tempData.guid = ++TempGmCommandGuid;
		tempData.order = 0;
		tempData.type = ENUM_GMCommandType.Common;
		tempData.Command = "/setlanguage ";
		tempData.Description = "設定語系";
		m_GMCommandList.Add(tempData);
		#endregion
	}
	#endregion

	/// <summary>
	/// Sorts the master list, rebuilds the filtered list from the first word of the input, binds it
	/// to the list controller and refreshes every visible row; it is called on open, after each
	/// send and on every text change.
	/// </summary>
	public void RefreshGMCommandAll()
	{
		// Re-sorting on every call keeps higher order values first; the entries are fixed after
		// Awake, so repeated sorts produce the same order each time.
		Mit2DUtility.InsertionSort<S_GMCommand>(m_GMCommandList, new TopPriorityComparer().Compare);

		// Filters by only the first word, so adding arguments after a command does not hide that
		// command.
		StringFilter(m_GMCommandList, ref m_TempGMCommandList, GetFirstString(m_TextInput.Text));

		// Assigns the list object itself, so later StringFilter calls refill the list the
		// controller already holds.
		this.m_GMCommandListDynamicListController.m_DisplayData = m_TempGMCommandList;
		this.m_GMCommandListDynamicListController.UpdateListGraphics();
		
		this.m_GMCommandListDynamicListController.RefreshAllListObject();
	}

	/// <summary>
	/// Does nothing for an empty line. Otherwise it tries the text as a client-side command, falls
	/// back to the server for unhandled slash commands, records the text in history and clears the
	/// input.
	/// </summary>
	void SendGmCommand()
	{
		if(m_TextInput.Text.Length > 0)
		{
			// ClientCommand gets the first chance; a true result means the command was handled on
			// the client and nothing is sent to the server.
			bool tempRunCommandResult = ClientCommand.RunCommand(m_TextInput.Text);
			if(tempRunCommandResult == false)
			{
				// Only text starting with "/" is sent; other unhandled text is still recorded in
				// history but goes nowhere else.
				if(m_TextInput.Text.Substring(0, 1) == "/")
				{
					JsonSlot_SystemCmd.SendGMCommand(m_TextInput.Text);
				}

				// A plain substring test, so any unhandled line containing "resetall" or "delrole"
				// anywhere, even without a leading slash, clears the locally saved per-account
				// lists for the current account name and saves.
				if(m_TextInput.Text.Contains("resetall") == true ||
				   m_TextInput.Text.Contains("delrole") == true
				   )
				{
					// 重置目前帳號的本地資料
					string tempTargetName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;
					List<int> tempQuestList = null;
	
					// 重置任務新的
					Project2App.instance.m_GameDataManager.m_GameSystemData.NewQuestList.TryGetValue(tempTargetName, out tempQuestList);
					// Each TryGetValue leaves the out value null when the account has no entry, so
					// the null checks skip missing lists instead of creating them.
					if(tempQuestList != null)
					{
						tempQuestList.Clear();
					}
	
					// 重置所有顯示過任務
					Project2App.instance.m_GameDataManager.m_GameSystemData.QuestShow.TryGetValue(tempTargetName, out tempQuestList);
					if(tempQuestList != null)
					{
						tempQuestList.Clear();
					}
	
					// 重置成就新的
					Project2App.instance.m_GameDataManager.m_GameSystemData.AchievementShow.TryGetValue(tempTargetName, out tempQuestList);
					if(tempQuestList != null)
					{
						tempQuestList.Clear();
					}

					// Message data is stored as strings, so it needs its own list variable; the
					// other lookups reuse the int list variable.
					List<string> tempMessageToShowData = null;
					Project2App.instance.m_GameDataManager.m_GameSystemData.MessageToShowList.TryGetValue(tempTargetName, out tempMessageToShowData);
					if(tempMessageToShowData != null)
					{
						tempMessageToShowData.Clear();
					}

					Project2App.instance.m_GameDataManager.m_GameSystemData.SummonedCitizen.TryGetValue(tempTargetName, out tempQuestList);
					if(tempQuestList != null)
					{
						tempQuestList.Clear();
					}

					// Persists the cleared lists right away.
					Project2App.instance.m_GameDataManager.SaveData();
				}
			}

			// History keeps every non-empty line, including lines that ClientCommand handled and
			// lines without a slash.
			m_TypeCommandList.Add(m_TextInput.Text);
			m_TextInput.Text = "";

			// Parks the history cursor past the newest entry, so the next Ctrl+Up recalls the line
			// just sent.
			m_NowCommandIndex = m_TypeCommandList.Count;

			// The input is empty by now, so this refresh restores the full command list.
			RefreshGMCommandAll();
		}
	}
	
	/// <summary>
	/// Returns the first word produced by ConsoleCommand.GetCmdWords, or an empty string when there
	/// are no words. For example, if "/addgold 100" splits into two words, only "/addgold" is used
	/// to filter.
	/// </summary>
	public string GetFirstString(string Str)
	{
		string[] TempResult = ConsoleCommand.GetCmdWords(Str, false);

		if(TempResult.Length <= 0)
			return "";

		return TempResult[0];
	}

	/// <summary>
	/// Clears OutData and copies into it, in their sorted order, the InData entries whose Command
	/// contains Filter as a substring.
	/// </summary>
	void StringFilter(List<S_GMCommand> InData, ref List<S_GMCommand> OutData, string Filter)
	{
		OutData.Clear();
		foreach(var TempData in InData)
		{
			// String.IndexOf with an empty filter returns 0, so an empty input keeps every
			// command. The match is case-sensitive, so typing "/getstr" does not match "/GetStr ".
			if(TempData.Command.IndexOf(Filter) < 0)
				continue;

			OutData.Add(TempData);
		}

		return ;
	}

	#region event function
	void OnCloseButtonClick(tk2dUIItem uiItem)
	{
		this.Close();
	}

	void OnSendButtonClick(tk2dUIItem uiItem)
	{
		SendGmCommand();
	}

	void OnTextInputTextButtonClick(tk2dUIItem uiItem)
	{

	}
	
	/// <summary>
	/// Every edit refilters the list, so the visible rows narrow as the first word is typed.
	/// </summary>
	void OnTextInputTextChange(tk2dUITextInput uiItem)
	{
		RefreshGMCommandAll();
	}
	#endregion

	#region TopPriorityComparer
	/// <summary>
	/// Comparer that ranks entries by descending order, e.g. 9999 before 9990 before 0 before -1.
	/// </summary>
	public class TopPriorityComparer : IComparer<S_GMCommand>
	{
		public int Compare(S_GMCommand x, S_GMCommand y)
		{
			int TempResult = 0;
			
			// A null on either side returns 0 and is treated as equal to the other value; the
			// casts that follow cannot fail, because both parameters are already typed as
			// S_GMCommand.
			if(x != null && x is S_GMCommand && y != null && y is S_GMCommand)
			{
				var TempGMCommandx = x as S_GMCommand;
				var TempGMCommandy = y as S_GMCommand;
				
				// A larger order returns -1 so that it sorts earlier; equal orders return 0,
				// leaving the final position of tied entries to the sort routine.
				if(TempGMCommandx.order > TempGMCommandy.order)
				{
					TempResult = -1;
				}else if(TempGMCommandx.order < TempGMCommandy.order) 
				{
					TempResult = 1;
				}else
				{
					TempResult = 0;
				}
			}
			
			return TempResult;
		}
	}
	#endregion
}
