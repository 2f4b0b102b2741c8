using System.Collections.Generic;

namespace GameFramework
{
	/// <summary>
	/// 遊戲狀態的基底：名稱與所屬的 GameApplication。
	/// GameApplication 切換狀態時呼叫 begin/end，疊在上面的狀態被移除時呼叫下面的 resume，
	/// 目前的狀態每個 frame 呼叫 update
	/// </summary>
	public abstract class GameState
	{
		public string name { get; private set; }

		// 所屬的 Application
		protected GameApplication qn;

		public GameState(string name, GameApplication gameApplication)
		{
			this.name = name;
			this.qn = gameApplication;
		}

		// 啟動時呼叫
		public virtual void begin()
		{
		}

		// 狀態 Update
		public virtual void update()
		{
		}

		// 結束時呼叫
		public virtual void end()
		{
		}

		// 被別的狀態蓋住時呼叫
		public virtual void suspend()
		{
		}

		// 蓋住的狀態移除後呼叫
		public virtual void resume()
		{
		}

		public virtual void onGUI()
		{
		}

		// 這個狀態需要的音樂，null 表示不需要
		protected abstract List<string> getRequireMusics();
	}

	/// <summary>
	/// 對應一個場景的遊戲狀態
	/// </summary>
	public abstract class SceneState : GameState
	{
		protected string m_SceneName;

		public SceneState(string name, string sceneName, GameApplication gameApplication)
			: base(name, gameApplication)
		{
			m_SceneName = sceneName;
		}

		public string getSceneName()
		{
			return m_SceneName;
		}
	}
}
