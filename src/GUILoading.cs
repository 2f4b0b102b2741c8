/*
 * Drives the loading screen during resource start-up. SetStep begins a phase: it sets the top bar
 * to the phase's share of four and picks the phase's item total. AddResourceValue then advances
 * the bottom bar by one item per call against that total. When the total is unknown, the bottom
 * bar stays full and shows a raw count instead. ShowForLoginServer reuses the same screen during
 * login, hiding both bars and showing a single step label.
 */
using UnityEngine;

[PrefabAttribute( "Prefabs/HUD/Menu/LoadingMenu" )]
public class GUILoading : Singleton< GUILoading >
{
	////////////////////////////////////////////////////////////
	
	#region Member
	private int m_NowResourceValue = 0;
	/// <summary>
	/// m_NowStep, m_MaxValue and m_NowResourceValue are set together by SetStep and read by
	/// AddResourceValue. Without a SetStep call the total stays 0, so only a raw count is shown.
	/// </summary>
	private ENUM_ResourceStep m_NowStep = ENUM_ResourceStep.DownLoadDBF;
	private int m_MaxValue = 0;
	#endregion
	
	#region UI
	public GameObject	m_InputMaskCollider	= null;
	public tk2dUIProgressBar	m_ProgressBar1	= null;
	public tk2dUIProgressBar	m_ProgressBar2	= null;

	public TextMesh		m_ProgressHint1	= null;
	public TextMesh		m_ProgressHint2	= null;
	public TextMesh		m_UserNote	= null;
	public TextMesh		m_LoginStepLab = null;

	public tk2dSlicedSprite	m_BigBG	= null;
	public tk2dSlicedSprite	m_SmallBG	= null;
	#endregion
	
	#region Function
	////////////////////////////////////////////////////////////
	
	#region Init
	protected virtual void Awake()
	{
		m_UserNote.text = string.Empty;
		m_LoginStepLab.gameObject.SetActive(false);

		m_ProgressBar1.Value = 0f;
		m_ProgressBar2.Value = 0f;
		m_ProgressHint1.text = string.Empty;
		m_ProgressHint2.text = string.Empty;
	}
	
	void Start () 
	{
		InitPos();
	}
	
	void Update () 
	{	
		
	}
	
	#endregion
	
	#region Open/Close
	public override void Open()
	{
		this.gameObject.SetActive(true);
	}
	
	public override void Close()
	{
		base.Close();
	}
	
	public override void CloseEX()
	{
		base.CloseEX();
	}
	#endregion

	public void SetStep(ENUM_ResourceStep Step , int MaxValue = 0 )
	{
		// An unknown step leaves the string id at 0 and logs a warning, and one of the switches
		// below logs it again.
		int nowstepstr = 0;
		switch( Step )
		{
			case ENUM_ResourceStep.DownLoadDBF:
				nowstepstr = 2;
				break;
			case ENUM_ResourceStep.InitDBF:
				nowstepstr = 3;
				break;
			case ENUM_ResourceStep.LoadUpdateResource:
				nowstepstr = 4;
				break;
			default:
				Debug.LogWarning("GUILoading.SetStep:有未知的Step["+Step+"]" );
				break;
		}

		// With runtime resources, the DBF phases are sized by the web-reported size of the dbf
		// resource; in other modes they use the number of table entries. LoadUpdateResource keeps
		// whatever MaxValue the caller passed.
		if( C_ResourceControl.NowResourceType == ENUM_ResourceType.RunTime )
		{
			switch( Step )
			{
				case ENUM_ResourceStep.DownLoadDBF:
					MaxValue = ResourceWebPathMgr.GetResourceSize( "dbf" );
					break;
				case ENUM_ResourceStep.InitDBF:
					MaxValue = ResourceWebPathMgr.GetResourceSize( "dbf" );
					break;
				case ENUM_ResourceStep.LoadUpdateResource:
					//目前不使用，改由Inner會自動偵測
					break;
				default:
					Debug.LogWarning("GUILoading.SetStep:有未知的Step["+Step+"]" );
					break;
			}
		}
		else
		{
			switch( Step )
			{
				case ENUM_ResourceStep.DownLoadDBF:
					MaxValue = GameDataDB.DBInfos.Count;
					break;
				case ENUM_ResourceStep.InitDBF:
					MaxValue = GameDataDB.DBInfos.Count;
					break;
				case ENUM_ResourceStep.LoadUpdateResource:
					//目前不使用，改由Inner會自動偵測
					break;
				default:
					Debug.LogWarning("GUILoading.SetStep:有未知的Step["+Step+"]" );
					break;
			}
		}


		m_NowStep = Step;
		m_MaxValue = MaxValue;

		this.m_ProgressBar1.gameObject.SetActive(true);
		this.m_ProgressBar2.gameObject.SetActive(true);
		this.m_ProgressHint1.gameObject.SetActive(true);
		this.m_ProgressHint2.gameObject.SetActive(true);
		this.m_LoginStepLab.gameObject.SetActive(false);
		// Dividing by 4f keeps the division in floating point, so an enum value of 2 sets the bar
		// to 0.5 instead of truncating to 0.
		this.m_ProgressBar1.Value = ((int)Step) / 4f;
		this.m_ProgressHint1.text = GameDataDB.StrID(nowstepstr);
		this.m_ProgressBar2.Value = 0;
		this.m_ProgressHint2.text = string.Empty;
		m_NowResourceValue = 0;
	}
	public void AddResourceValue( string Name )
	{
		// Example: with m_MaxValue 12, the third call gives 3/12 = 0.25 and the text 25%, since
		// the format rounds to a whole percent.
		m_NowResourceValue++;

		if( m_MaxValue > 0 )
		{
			float percent = ((float)m_NowResourceValue) / ((float)m_MaxValue);
			this.m_ProgressBar2.Value = percent;
			this.m_ProgressHint2.text = string.Format("{0:0}%",percent*100);
		}
		else
		{
			//無法得知size
			this.m_ProgressBar2.Value = 1f;
			this.m_ProgressHint2.text = string.Format("{0}",m_NowResourceValue );
		}

		// The note line gets a fixed placeholder text only during InitDBF, and only when the
		// loaded name contains UserNote.
		if( m_NowStep == ENUM_ResourceStep.InitDBF && Name.IndexOf("UserNote") >= 0 )
		{
			m_UserNote.text = "小貼士(尚未有表格)";
		}
	}


	//登入過程首次跳出顯示中
	public void ShowForLoginServer(ENUM_ShowLoginStep emStep , object Param )
	{
		// Does nothing outside the login state. Otherwise it opens the screen when needed, since
		// Open here only activates the object.
		if( Project2App.instance.GetCurrentGameState().name != "LoginState" )
			return;

		if( gameObject.activeInHierarchy == false )
			Open();

		this.m_ProgressBar1.gameObject.SetActive(false);
		this.m_ProgressBar2.gameObject.SetActive(false);
		this.m_ProgressHint1.gameObject.SetActive(false);
		this.m_ProgressHint2.gameObject.SetActive(false);
		this.m_LoginStepLab.gameObject.SetActive(true);

		// Steps not listed in the switch keep the default string id 78, the same as BeginLogin.
		int stepStrID = 78;
		switch( emStep )
		{
			case ENUM_ShowLoginStep.BeginLogin:
				stepStrID = 78;
				break;
			case ENUM_ShowLoginStep.Policy_Connect:
				stepStrID = 79;
				break;
			case ENUM_ShowLoginStep.Policy_Success:
				stepStrID = 80;
				break;
			case ENUM_ShowLoginStep.Policy_Version:
				stepStrID = 81;
				break;
			case ENUM_ShowLoginStep.Policy_WorldInfo:
				stepStrID = 82;
				break;
			case ENUM_ShowLoginStep.GameServer_Connect:
				stepStrID = 83;
				break;
			case ENUM_ShowLoginStep.GameServer_Success:
				stepStrID = 84;
				break;
			case ENUM_ShowLoginStep.GameServer_AccountInfo:
				stepStrID = 85;
				break;
			case ENUM_ShowLoginStep.GameServer_GameObjID:
				stepStrID = 86;
				break;
			case ENUM_ShowLoginStep.GameServer_RoleBaseData:
				stepStrID = 87;
				break;
			case ENUM_ShowLoginStep.GameServer_RoleDataFinish:
				stepStrID = 88;
				break;
		}
		this.m_LoginStepLab.text = GameDataDB.StrID(stepStrID);
	}





	////////////////////////////////////////////////////////////
	#endregion	
}
