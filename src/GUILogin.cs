/*
 * Runs the login screen: a timed message queue shown one message at a time, a scripted load of the
 * Main scene, and a tweened progress bar. Update advances the queue once the head message's span
 * has passed. Two marker messages act as signals: a single space starts the level load, and two
 * spaces start a six-minute countdown. The load is held before activation until its progress
 * reaches 0.9; then the bar is tweened and the scene is allowed to activate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One queued message. beginTime stays 0 until the entry reaches the front of the queue.
/// </summary>
class S_ShowMessage
{
	public string message;
	public float span;
	public float beginTime;
}

/// <summary>
/// GUI 登入畫面
/// </summary>
public class GUILogin : MonoBehaviour
{
	////////////////////////////////////////////////////////////
#region Const
	/// <summary>
	/// 刷新時間
	/// </summary>
	public const float LOGIN_UPDATETIME = 5f;
#endregion
#region Instance
	protected static GUILogin _instance;
#endregion

	AsyncOperation async;
	int m_CountDown = 360;

	// 訊息顯示
	public TMPro.TextMeshPro m_MessageText;
	List<S_ShowMessage> m_Messages;
	
	// 讀取條
	public	tk2dUIProgressBar m_LoadingProgressBar;
	float m_LoadingProgress;

	public GameObject m_MiddleCenterAnchor;

	// 其他
	public float m_TimeStamp = 0f;
	public float m_LoadingBeginTime = 0f;
	
	#region Instance


	public static GUILogin instance
	{
		get
		{
			return _instance;
		}
		set
		{
			_instance = value;
		}
	}
	#endregion

	public TextMesh m_VersionText = null;
	public TextMesh m_SupportCodeText = null;


	
	#region Function




	////////////////////////////////////////////////////////////

	#region Init
	protected virtual void Awake()
	{
		_instance = this;
		m_Messages = new List<S_ShowMessage>();
	}

	// Use this for initialization
	void Start()
	{
		Project2App.instance.mit2DSystem.SetGUICamera( GameObject.Find( "tk2dCamera" ) );


		// 文字設定
		ShowMessage( GameDataDB.StrID( 60 ), 1f );

		// 讀取進度條歸零
		m_TimeStamp = Time.realtimeSinceStartup;
		instance.DynamicUpdateLoadingProgressBar( 0.1f, 1f );


		//顯示版本號
		m_VersionText.text = Project2ConfigReader.ClientVersion;
		m_VersionText.GetComponent<MitOutlineText> ().UpdateFont ();

		//顯示支援碼
		m_SupportCodeText.text = string.Empty;//目前不顯示,僅供看其他頁面還需不需要消除
		m_SupportCodeText.GetComponent<MitOutlineText> ().UpdateFont ();
	}
	// Update is called once per frame
	void Update()
	{
		if( m_Messages.Count > 0 )
		{
			if( Time.time - m_Messages[0].beginTime > m_Messages[0].span )
			{
				if( m_Messages[0].message == " " )
				{
					// After the one-space marker, string 62 is queued with a tiny span and the
					// Main load begins.
					m_Messages.RemoveAt(0);// 顯示FILL
					ShowMessage( GameDataDB.StrID( 62 ), 0.01f );
					StartCoroutine( LoadLevel_CR() );
				}
				else if( m_Messages[0].message == "  " )
				{
					m_Messages.RemoveAt(0);
					m_CountDown = 360;
					// The countdown starts at 360 and WaitFightEnd subtracts 5 every 5 seconds. It
					// reaches 0 after 72 calls, which is 360 seconds.
					InvokeRepeating("WaitFightEnd",LOGIN_UPDATETIME,LOGIN_UPDATETIME);
					// 顯示倒數6分鐘
					ShowMessage( string.Format(GameDataDB.StrID( 65 ),m_CountDown), LOGIN_UPDATETIME );
				}
				else
				{
					m_Messages.RemoveAt( 0 );
				
					if( m_Messages.Count > 0 )
					{
						// The next message's span is measured from when it becomes visible, not
						// from when it was queued.
						m_Messages[0].beginTime = Time.time;
						ShowMessage( m_Messages[0].message );
					}
				}
			}
		}

		if( async != null )
		{
			// With allowSceneActivation off, Unity holds the progress at 0.9, so reaching 0.9
			// means only activation remains. Clearing async stops this branch from running twice.
			if( async.progress < 0.9f )
			{
				float value = async.progress;
			}
			else
			{
				Debug.Log( "關卡載入完成, 所耗時間: " + (Time.realtimeSinceStartup - m_LoadingBeginTime) );
				DynamicUpdateLoadingProgressBar( 0.5f, 0 );
				async.allowSceneActivation = true;
				async = null;
			}
		}
	}

	/// <summary>
	/// 請玩家先離開戰鬥,否則將被踢出
	/// </summary>
	void WaitFightEnd()
	{
		m_CountDown-=5;
		if(m_CountDown < 0)
		{
			m_CountDown = 0;
		}

		if( m_CountDown > 0 )
		{
			ShowMessage( string.Format(GameDataDB.StrID( 65 ),m_CountDown), LOGIN_UPDATETIME );
		}
		else
		{
			// 計時器暫停
			CancelInvoke("WaitFightEnd");

			// 顯示倒數恐怕 到0秒立刻被T下線
			ShowMessage( string.Format(GameDataDB.StrID( 65 ),0), LOGIN_UPDATETIME );
		}
	}

	#endregion

	#region 顯示訊息
	/// <summary>
	/// Only a message added to an empty queue is shown at once. Later ones wait with beginTime 0
	/// until Update promotes them.
	/// </summary>
	public void ShowMessage( string text, float span )
	{
		S_ShowMessage s = new S_ShowMessage();
		s.message = text;
		s.span = span;
		
		if( m_Messages.Count == 0 )
		{
			s.beginTime = Time.time;
			ShowMessage( text );
		}
		else
		{
			s.beginTime = 0;
		}
		
		m_Messages.Add( s );
	}	
	public void ShowMessage( string text )
	{
		m_MessageText.text = text;
	}
	#endregion
	#region 讀取關卡
	IEnumerator LoadLevel_CR( )
	{
		Debug.Log( "關卡載入開始" );

		m_LoadingBeginTime = Time.realtimeSinceStartup;
		async = Application.LoadLevelAdditiveAsync( "Main" );
		async.allowSceneActivation = false;
		yield return async;
	}
	#endregion

	


	public void UpdateLoadingProgressBar( float value )
	{
		m_LoadingProgressBar.Value = value;
		
		if( value >= 1f )
		{
		}
	}
	public void DynamicUpdateLoadingProgressBar( float value, float tweenTime )
	{
		Debug.Log("DynamicUpdateLoadingProgressBar" + value);
		
		if( tweenTime == 0 )
		{
			// A tweenTime of 0 means the time since the previous call is used. Example: if the
			// load ends 3 seconds after the last call, the bar moves from its current value to 0.5
			// over 3 seconds.
			tweenTime = Time.realtimeSinceStartup - m_TimeStamp;
		}
		
		// Existing tweens are stopped first so that two ValueTo tweens never drive the bar at
		// once.
		iTween.Stop( gameObject );
		iTween.ValueTo( gameObject, iTween.Hash( "name", "TweenLoadingProgressBar",
												"from", m_LoadingProgressBar.Value,
												"to", value,
												"time", tweenTime,
												"onupdate", "UpdateLoadingProgressBar" ) );
		
		m_TimeStamp = Time.realtimeSinceStartup;
		Debug.Log("DynamicUpdateLoadingProgressBar end");
	}


	////////////////////////////////////////////////////////////
	#endregion
}
