/*
 * Wraps the FacebookLogin helper in a login flow and a set of queries for the game.
 * FBLoginFacebook stores the caller's callbacks and starts SDK init. FacebookLogin reports each
 * finished command back through FunctionFinish, which advances m_emFBLoginState. Update, when the
 * owner calls it, turns InitSuccess and LoginSuccess into the next request: login, then the player
 * profile, then app-installed friends. Initialize must run first so that FunctionFinish and
 * ResultMessage are registered. Until CheckLogin sees both an SDK session and a profile with a
 * non-empty Id, the query methods return null or 0, or do nothing.
 */
using Facebook;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

/// <summary>
/// FacebookSystem系統
/// </summary>
public class FacebookSystem{
	/// <summary>
	/// Wait means nothing is pending. FunctionFinish sets InitSuccess and LoginSuccess, and
	/// Update_FaceLoginState consumes them and puts the state back to Wait after acting on them.
	/// </summary>
	private enum ENUM_FBLoginState
	{
		Wait = 0,
		InitSuccess = 1,
		LoginSuccess = 2,
	};
	
	private LoginFacebookSucces_Callback	m_LoginSuccessCB;	//登入成功的回報函式
	private LoginFacebookFaile_Callback		m_LoginFailCB;		//登入失敗的回報函式
	private int								m_LoginErrorTimes;	//登入失敗次數
	/// <summary>
	/// When true, a successful init stays in InitSuccess without logging in; Update_FaceLoginState
	/// acts on it once the flag is cleared.
	/// </summary>
	private bool							m_NotAutoLoginAfterInit;	//Init成功後是否不自動登入
	
	private ENUM_FBLoginState				m_emFBLoginState;
	public FacebookSystem()
	{
	}
	/// <summary>
	/// 系統初始化
	/// </summary>
	public void Initialize(){
		// These registrations are how init, login and query results reach this class, so they must
		// be in place before FBLoginFacebook.
		FacebookLogin.SetFBResultMessageCB(ResultMessage);		//設定收取訊息回報
		FacebookLogin.SetFBFunctionFinishCB(FunctionFinish);	//設定收取任務回報
	}
	
	/// <summary>
	/// 釋放系統
	/// </summary>
	public void Release(){
	}

	/// <summary>
	///	是否有登入
	///	注意:FB已登入不表示遊戲有登入成功，尤其剛登入時未呼叫API by callback
	/// </summary>
	/// <returns></returns>
	public bool IsLoggedIn(){
		return FacebookLogin.IsLoggedIn();
	}
	
	/// <summary>
	/// 系統更新
	/// </summary>
	public void Update(){
		//檢查FB功能狀態
		Update_FaceLoginState();
	}

	#region 功能結果執行

	/// <summary>
	/// 登入FB，登入成功後會自動執行=>獲取"個人資料"&"安裝遊戲的朋友"
	/// </summary>
	public void FBLoginFacebook(LoginFacebookSucces_Callback pSuccessCB , LoginFacebookFaile_Callback pFailCB){
		UnityEngine.Debug.Log("Facebook登入...");
		m_LoginSuccessCB = pSuccessCB;
		m_LoginFailCB = pFailCB;
		// Resets auto-login and the state so that a repeated login call starts from Wait. The init
		// result arrives later through FunctionFinish.
		m_NotAutoLoginAfterInit = false;
		m_emFBLoginState = ENUM_FBLoginState.Wait;
		FacebookLogin.FBInit();
	}

	
	/// <summary>
	/// 登出FB
	/// </summary>
	public void FBLogoutFacebook(){
		UnityEngine.Debug.Log("Facebook登出");
		FacebookLogin.FBLogout();
	}

	/// <summary>
	/// 撈FB朋友列表
	/// </summary>
	public void FBFriendList(int Limit)
	{
		// When CheckLogin fails, this returns quietly, and no result or error callback follows.
		if(!CheckLogin())	return;
		FacebookLogin.FBGetFriendList(Limit);
	}
	
	/// <summary>
	/// 取得好友大頭照
	/// </summary>
	/// <param name="FriendID"></param>
	public void FBUserPicture(string FriendID)
	{
		if (!CheckLogin())	return;
		FacebookLogin.FBGetUserPicture(FriendID);
	}

	/// <summary>
	/// 撈好友玩過的 list	會呼叫用app_installed回傳 而不是powered by backgound all freinds connected to current users
	/// </summary>
	public void FBAppInstalledFriend(int Limit)
	{
		if(!CheckLogin())	return;
		FacebookLogin.FBGetAppInstalledFriend(Limit);
	}

	/// <summary>
	/// 傳送信件
	/// </summary>
	public void FBAppRequest(FacebookDelegate callBack)
	{
		if(!CheckLogin())	return;
		FacebookLogin.FBAppRequest( callBack);
	}

	#endregion

	#region 功能結果查詢

	/// <summary>
	/// Before opening the page, this completes the FB-liked achievement at most once. That needs
	/// user guide 42 to have been played, stage 7 completed or a PVP refresh count of at least 2,
	/// and both the reward stage and the finish stage of that achievement still at 0.
	/// </summary>
	public void FBOpenFanPage(tk2dUIItem uiItem)
	{
		#region 執行"Facebook連結"任務成就
		if (Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(42))
		{
			if (  Mit2DUtility.CheckIfStageCompleted(7) ||  Project2App.instance.m_GameDataManager.m_GameSystemData.GetPVPRefreshTimes() >= 2 )
			{
				S_Achievement achievement = Project2App.instance.roleSystem.GetRoleData().achievement;
                int rewardStage = achievement.rewardStage[(int)ENUM_AchievementType.ENUM_Achievement_FBLiked];
                int finishStage = achievement.finishStage[(int)ENUM_AchievementType.ENUM_Achievement_FBLiked];
                if (rewardStage == finishStage && rewardStage == 0)	// FaceBook連結
				{
					JsonSlot_Achievement.CompleteAchievement(ENUM_AchievementType.ENUM_Achievement_FBLiked);
				}
			}
		}
		#endregion
		
		// Uses the Facebook app's page scheme when the share service reports Facebook as
		// available; otherwise it opens the web page in the browser.
		if (NPBinding.Sharing.IsFBShareServiceAvailable())
		{
            Application.OpenURL("fb://page/000000000000000");
		}
		else
		{
			Application.OpenURL("https://www.facebook.com/example-fan-page-000000000000000/");
		}
	}


	/// <summary>
	/// 查詢玩家個人Profile
	/// </summary>
	/// <returns></returns>
	public FacebookRole GetPlayerProfile(){
		// Returns null, not a partly filled profile, when CheckLogin fails.
		if(!CheckLogin()) 	return null;
		return FacebookLogin.GetPlayerProfile();
	}

	/// <summary>
	///	取得好友數量
	/// </summary>
	/// <returns></returns>
	public int GetFriendListCount(){
		if(!CheckLogin())	return 0;
		return FacebookLogin.GetFriendListCount();
	}

	/// <summary>
	/// 取得朋友ID列表
	/// </summary>
	/// <returns></returns>
	public List<string>	 GetAllFriendID(){
		if(!CheckLogin())	return null;
		return FacebookLogin.GetFriendID(string.Empty);
	}

	/// <summary>
	///	取得朋友詳細資料
	/// </summary>
	/// <returns></returns>
	public 	Dictionary<string , FacebookRole> GetFriendProfile(){
		if(!CheckLogin())	return null;
		return FacebookLogin.GetFriendProfile();
	}

	/// <summary>
	/// 以ID取得好友Profile
	/// </summary>
	/// <returns></returns>
	public FacebookRole	GetFriendProfileByID(string id){
		if(!CheckLogin()) 	return null;
		return FacebookLogin.GetFriendProfileByID(id);
	}

	/// <summary>
	/// 取得大頭照(72*72像素)
	///	注意:取得照片失敗的話，靜靜的不吭聲
	///	因為目前不影響遊戲功能，使用者應該也不會注意那麼仔細
	/// </summary>
	/// <returns></returns>
	public Texture GetUsetPictureByID(string id)
	{
		if (!CheckLogin()) 	return null;
		return FacebookLogin.FBGetUserPictureTexture(id);
	}
	#endregion

	#region FBAPP

	/// <summary>
	/// v2.0 要求已在遊戲中遊玩的Facebook好友數量
	/// </summary>
	public void RequestPlayedFriendsCount(){
		if(!CheckLogin()){ 
			return;
		}
		// Graph request for the user's friends; OnRequestPlayedFriendsCountDone counts the reply.
		FB.API("/me/friends",HttpMethod.GET,OnRequestPlayedFriendsCountDone); 
	}

	/// <summary>
	/// v2.0 取得已在遊戲中遊玩的Facebook好友數量
	/// </summary>
	private void OnRequestPlayedFriendsCountDone(FBResult result){
		// Counts through Project2App.instance.FacebookSys rather than this. A result of -1 means
		// the request failed, and then nothing is recorded.
		int FBFriendInGame = Project2App.instance.FacebookSys.GetPlayedFriendsCount(result);
		if (FBFriendInGame > -1) {
			// An orgFBFriendInGame of -1 means no baseline exists yet, so the first count is
			// stored with a first argument of 0.
			if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.orgFBFriendInGame == -1) {
				// 記錄下目前遊戲中FB玩家有幾位
				JsonSlot_RoleSync.SetSocialFriendInGame(0, FBFriendInGame);
			} else {
				// 增加多少位遊戲中FB玩家
				S_Achievement achievement = Project2App.instance.roleSystem.GetRoleData().achievement;
				// Adds the baseline and the friends already credited to the achievement, and only
				// a larger count is sent, with a first argument of 1. Example: baseline 3 plus
				// achievement value 2 gives 5; a reply with 7 friends gives 5 < 7, so 7 is sent.
				int accessValue = Project2App.instance.roleSystem.GetRoleData().baseRoleData.orgFBFriendInGame + achievement.value[(int)ENUM_AchievementType.ENUM_Achievement_FBFriendCount];
				if (accessValue < FBFriendInGame) {
					JsonSlot_RoleSync.SetSocialFriendInGame(1, FBFriendInGame);
				}
			}
		}
	}

	/// <summary>
	/// v2.0 取得已在遊戲中遊玩的Facebook好友數量
	/// </summary>
	public int GetPlayedFriendsCount(FBResult result){
		//取得FB好友數失敗
		if(result.Error != null){
			Debug.LogWarning("取得Facebook已玩此遊戲的朋友數失敗! Facebook錯誤代碼: "+result.Error);
			return -1;
		}
		
		// Only the length of data is used and paging is ignored, so the count covers just the
		// friends in this one reply.
		FBResult_AppInstalled FBObj = LitJson.JsonMapper.ToObject<FBResult_AppInstalled>(result.Text);
		
		return FBObj.data.Length;
	}
	#endregion


	private void ResultMessage(string Msg){
	}
	#region 登入FaceBook

	/// <summary>
	/// 檢查FB登入狀態
	/// </summary>
	public void Update_FaceLoginState(){
		// Each pending state is handled once and replaced by Wait, so one init or login result
		// triggers one follow-up request. The exception is InitSuccess while
		// m_NotAutoLoginAfterInit is set, which keeps waiting.
		switch(m_emFBLoginState){
			case ENUM_FBLoginState.InitSuccess:{
				//Init成功後看看是否要登入並取得玩家資料?
				if(!m_NotAutoLoginAfterInit){
					// Init can find an existing session. In that case the login dialog is skipped
					// and the profile is fetched directly.
					if(!FacebookLogin.IsLoggedIn()){
						FacebookLogin.FBLogin();
					}else{
						FacebookLogin.FBGetPlayerProfile();
					}
					m_emFBLoginState = ENUM_FBLoginState.Wait;
				}
			}break;
			case ENUM_FBLoginState.LoginSuccess:{
				// A Login command can report success without a session. In that case this shows
				// the failure box and calls the fail callback.
				if(!FacebookLogin.IsLoggedIn()){
					Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(812) , GameDataDB.StrID(1701),ENUM_MessageBoxType.OK);
					if(m_LoginFailCB != null){
						m_LoginFailCB();
					}
				}else{
					FacebookLogin.FBGetPlayerProfile();
				}
				m_emFBLoginState = ENUM_FBLoginState.Wait;
			}break;
		}
	}
	#endregion
	/// <summary>
	/// 結果回報
	/// </summary>
	/// <param name="emCmd"></param>
	/// <param name="bResult"></param>
	/// <param name="Param"></param>
	void FunctionFinish(ENUM_FaceBookCmd emCmd , bool bResult , object Param)
	{
		// Entry point for every FacebookLogin result. Param carries command-specific data, such as
		// the friend id for GetFriendPicture.
		UnityEngine.Debug.Log("Facebook功能["+ emCmd +"]執行完成,執行結果["+ bResult+"]");
		
		//如果任務失敗
		if(!bResult){
			ShowFBError(emCmd);
			// Only Init and Login failures reach the caller's fail callback. A failure of a later
			// step, such as GetPlayerInfo, shows a message, and neither callback runs.
			if((emCmd == ENUM_FaceBookCmd.Init || emCmd == ENUM_FaceBookCmd.Login) && m_LoginFailCB != null){
				m_LoginFailCB();
			}
			return;
		}
		
		switch(emCmd){
			case ENUM_FaceBookCmd.Init:{
				// Init success only records the state; the next Update_FaceLoginState call issues
				// the login or the profile fetch.
				FacebookLogin.ActivateApp();
				UnityEngine.Debug.Log("FBInit成功:目前是否已經登入:"+FacebookLogin.IsLoggedIn());
				m_emFBLoginState = ENUM_FBLoginState.InitSuccess;
			}break;
			case ENUM_FaceBookCmd.Login:{
				m_emFBLoginState = ENUM_FBLoginState.LoginSuccess;
			}break;
			//	=====      以下為FB基本功能 	==========
			case ENUM_FaceBookCmd.GetPlayerInfo:{
				// This is the last step of FBLoginFacebook. The success callback receives the
				// profile Id and Name, then up to 100 app-installed friends are requested, and
				// that result runs Mit2DUtility.CheckFriendList.
				FacebookRole pProfile = FacebookLogin.GetPlayerProfile();
				// A missing profile after a successful fetch shows string 810 and stops, so
				// neither the success callback nor the friend request runs.
				if(pProfile == null){
					ShowError(GameDataDB.StrID(810));
					return;
				}

				//執行登入成功的回報函式
				if(m_LoginSuccessCB != null) m_LoginSuccessCB(pProfile.Id , pProfile.Name);

				//取得安裝遊戲的FB好友列表
				FBAppInstalledFriend(100);
			}break;

			case ENUM_FaceBookCmd.GetPlayerPicture:{
			}break;
			
			case ENUM_FaceBookCmd.GetFriendList:{
			}break;
			
			case ENUM_FaceBookCmd.GetFriendPicture:{
				string FriendID = (string)Param;
			}break;
				
			case ENUM_FaceBookCmd.GetAppInstalledFriend:{
				Mit2DUtility.CheckFriendList();
			}break;
			
			//	=====      以下為功能練習區域  	==========
			case ENUM_FaceBookCmd.AppRequest:{
			}break;
			
		}
	}
	
	/// <summary>
	/// 確認登入狀態
	/// </summary>
	/// <returns></returns>
	bool CheckLogin(){
		FacebookRole pProfile = FacebookLogin.GetPlayerProfile();
		// Needs all three: an SDK session, a cached profile and a non-empty Id. Right after login,
		// before GetPlayerInfo completes, every query method therefore treats the player as not
		// logged in.
		if(!FacebookLogin.IsLoggedIn() || pProfile == null || pProfile.Id.Length <= 0 ) 	return false;
		return true;
	}

	/// <summary>
	/// 顯示錯誤訊息
	/// </summary>
	void ShowFBError(ENUM_FaceBookCmd emCmd){
		// Picture failures return without a message. Each listed command picks its own string id,
		// which is inserted into format string 809. Any other command keeps StrID 0.
		int StrID = 0;
		switch(emCmd){
		case ENUM_FaceBookCmd.Login:				StrID = 801;	break;
		case ENUM_FaceBookCmd.Init:					StrID = 802;	break;
		case ENUM_FaceBookCmd.GetPlayerInfo:		StrID = 803;	break;
		case ENUM_FaceBookCmd.GetFriendList:		StrID = 805;	break;
		case ENUM_FaceBookCmd.GetAppInstalledFriend:StrID = 807;	break;
		case ENUM_FaceBookCmd.AppRequest:			StrID = 808;	break;
		
		case ENUM_FaceBookCmd.GetPlayerPicture:
		case ENUM_FaceBookCmd.GetFriendPicture:
			return;
		}
		
		string Msg = string.Format(GameDataDB.StrID(809) , GameDataDB.StrID(StrID));
		Singleton<GUIMessageBox>.instance.Show(Msg , GameDataDB.StrID(1701),ENUM_MessageBoxType.OK);
	}
		
	void ShowError(string Msg){
		Singleton<GUIMessageBox>.instance.Show(Msg , GameDataDB.StrID(1701),ENUM_MessageBoxType.OK);
	}

	/// <summary>
	/// 設定Init成功後就不自動登入
	/// </summary>
	/// <param name="value"></param>
	public void SetNotAutoLoginAfterInit(bool value){
		m_NotAutoLoginAfterInit = value;
	}
}
