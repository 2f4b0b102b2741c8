/*
 * Holds the game's long-lived services and a stack of named game states, and survives scene loads.
 * Awake builds the message service, GUI manager and notification system and publishes the
 * instance; Start then runs the initialize hook. Each Update first delivers messages queued from
 * other threads, then updates only the state on top of the stack. States must be registered with
 * AddGameState before ChangeState or PopState can reach them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameFramework
{
	/// <summary>
	/// 遊戲程式的根物件：持有訊息服務、介面管理與遊戲狀態。
	/// 物件在換場景時保留；Start 時呼叫 initialize()，每個 frame 先送出非同步訊息，再更新目前的狀態
	/// </summary>
	public class GameApplication : MonoBehaviour
	{
		/// <summary>
		/// Points at the most recently awoken instance; set in Awake.
		/// </summary>
		public static GameApplication _instance;

		public IMessageService messageService { get; private set; }
		public MitGUIManager guiManager { get; private set; }
		public LocalNotificationSystem LocalNotificationSys { get; private set; }

		// 舊版的名稱，與 Project2App.mit2DSystem 是同一個物件
		public Mit2DSystem minoLinSystem { get { return GetMit2DSystem(); } }
		/// <summary>
		/// Both legacy names go through GetMit2DSystem, so they return null unless this is a
		/// Project2App.
		/// </summary>
		public Mit2DSystem dalvitix2DSystem { get { return GetMit2DSystem(); } }

		/// <summary>
		/// Kept as the concrete type because DispatchAsynMessages is not part of IMessageService.
		/// </summary>
		private MessageService m_MessageService;

		// 所有加入的狀態，依名稱查詢
		private Dictionary<string, GameState> m_GameStates = new Dictionary<string, GameState>();
		// 狀態堆疊，最上面的是目前的狀態
		private List<GameState> m_StateStack = new List<GameState>();

		protected virtual void Awake()
		{
			_instance = this;
			// 換場景時保留這個物件
			DontDestroyOnLoad(gameObject);

			m_MessageService = new MessageService();
			messageService = m_MessageService;
			guiManager = new MitGUIManager();
			LocalNotificationSys = new LocalNotificationSystem();
		}

		protected void Start()
		{
			initialize();
		}

		/// <summary>
		/// Empty hook for subclasses, run once from Start, after Awake has created the services.
		/// </summary>
		protected virtual void initialize()
		{
		}

		public virtual void Update()
		{
			// 連線執行緒送來的訊息在主執行緒處理
			m_MessageService.DispatchAsynMessages();

			GameState current = GetCurrentGameState();
			if (current != null)
			{
				current.update();
			}
		}

		protected void OnApplicationPause(bool pauseStatus)
		{
			LocalNotificationSys.OnApplicationPause(pauseStatus);
		}

		#region 遊戲狀態
		public void AddGameState(GameState state)
		{
			// A second state with the same name is ignored; the first one stays registered.
			if (m_GameStates.ContainsKey(state.name))
			{
				Debug.LogWarning("GameState已經加入過:" + state.name);
				return;
			}
			m_GameStates.Add(state.name, state);
		}

		public GameState GetGameStateByName(string stateName)
		{
			GameState state;
			// The null check is needed because Dictionary.TryGetValue throws on a null key.
			if (stateName != null && m_GameStates.TryGetValue(stateName, out state))
			{
				return state;
			}
			return null;
		}

		public GameState GetCurrentGameState()
		{
			if (m_StateStack.Count == 0)
				return null;
			return m_StateStack[m_StateStack.Count - 1];
		}

		/// <summary>
		/// 結束目前的狀態，換成指定的狀態。名稱找不到(包括空字串)時只記錄警告，狀態不變
		/// </summary>
		public void ChangeState(string stateName)
		{
			GameState next = GetGameStateByName(stateName);
			if (next == null)
			{
				Debug.LogWarning("ChangeState:找不到GameState[" + stateName + "]");
				return;
			}

			GameState current = GetCurrentGameState();
			if (current != null)
			{
				// The old state is off the stack before end() runs. Example: with stack [A, B],
				// ChangeState("C") calls B.end and then C.begin, leaving [A, C]. Changing to the
				// current state ends it and begins it again.
				m_StateStack.RemoveAt(m_StateStack.Count - 1);
				current.end();
			}

			m_StateStack.Add(next);
			next.begin();
		}

		/// <summary>
		/// 移除疊在上面的狀態，回到下面的狀態；只剩一個狀態時不動
		/// </summary>
		public void PopState()
		{
			// The bottom state is never popped, so a current state always remains after a pop.
			if (m_StateStack.Count <= 1)
				return;

			GameState top = m_StateStack[m_StateStack.Count - 1];
			m_StateStack.RemoveAt(m_StateStack.Count - 1);
			top.end();

			// The uncovered state gets resume, not begin.
			GetCurrentGameState().resume();
		}
		#endregion

		private Mit2DSystem GetMit2DSystem()
		{
			Project2App app = this as Project2App;
			if (app == null)
				return null;
			return app.mit2DSystem;
		}
	}
}
