/*
 * Wraps the Unity Facebook SDK in a static class that caches the player's profile, friend profiles
 * keyed by ID, and pictures for any user ID. Most requests either answer at once from a cache or
 * send FB.Login or FB.API. Their outcome, whether cached, successful or failed, goes through
 * FunctionFinish to the one registered finish callback as a command, a success flag and an
 * optional parameter. Progress text goes through DebugMsg to the message callback. FBInit comes
 * first, the player and friend calls need a logged-in session, and the friend lists fill
 * m_pFriendProfile, which the friend-picture and lookup methods read. JSON replies are parsed with
 * LitJson into the FB_* types.
 */
using Facebook;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// FaceBook登入使用範例和Paser範例
/// FB有許多權限的問題,可能會造成系統不穩定,多包一層做控制
/// 注意：需要引用LitJson
/// </summary>
static public class FacebookLogin
{
	/// <summary>
	/// Set only in OnInitComplete and never cleared here, so every FBInit after the first skips
	/// FB.Init and reports Init success straight away.
	/// </summary>
	static bool m_isFBInit = false; //FB是否已經初始化

	/// <summary>
	/// One shared player record. FBInit resets it, the /me callback refills Id and Name while
	/// keeping Picture, and GetPlayerProfile hands out this same instance.
	/// </summary>
	static FacebookRole m_pPlayerProfile = new FacebookRole();	//玩家的FB帳號資訊
	/// <summary>
	/// Keyed by Facebook ID. Both friend-list callbacks and the debug adder fill it, and each skips
	/// IDs already present.
	/// </summary>
	static Dictionary<string, FacebookRole> m_pFriendProfile = new Dictionary<string, FacebookRole>();	//朋友的FB帳號資訊
	/// <summary>
	/// Picture cache used only by FBGetUserPicture, separate from FacebookRole.Picture; FBInit does
	/// not clear it.
	/// </summary>
	static Dictionary<string, Texture> m_pUserPicture = new Dictionary<string, Texture>();

	/// <summary>
	/// Receives every DebugMsg text, whether or not it is also printed to the Unity console.
	/// </summary>
	static private FBResultMessage	m_pMsgCB = null;			// 資訊回報
	/// <summary>
	/// Receives (command, success, param) from FunctionFinish; while it is null, results are
	/// dropped, so set it before calling any FB* method.
	/// </summary>
	static private FBFunctionFinish	m_pFinishCB = null;			// 執行任務回報

	/// <summary>
	/// 設定資訊回報
	/// </summary>
	static public void SetFBResultMessageCB(FBResultMessage pMsgCB){
		m_pMsgCB = pMsgCB;
	}
	
	/// <summary>
	/// 設定任務回報
	/// </summary>
	static public void SetFBFunctionFinishCB(FBFunctionFinish pFinishCB){
		m_pFinishCB = pFinishCB;
	}

	#region 登入執行

	/// <summary>
	/// 初始化FaceBook
	/// </summary>
	static public void FBInit(){
		// The reset runs before the already-initialised check, so every FBInit discards the cached
		// player and friend data.
		m_pPlayerProfile.Reset();
		m_pFriendProfile.Clear();
		if(m_isFBInit){
			// Reports through the same path as the SDK callback, so callers see Init finish either
			// way; here it happens synchronously inside FBInit.
			OnInitComplete();
			return;
		}
		FB.Init(OnInitComplete, OnHideUnity);  
	}

	//當初始化完成
	static void OnInitComplete(){
		string Msg = "FB.Init 成功 : 使用者是否登入 "  + FB.IsLoggedIn;
		// Set here rather than in FBInit, so the flag only turns true once the SDK has actually
		// called back.
		m_isFBInit = true;
		DebugMsg(Msg , true);
		FunctionFinish(ENUM_FaceBookCmd.Init , true);
	}

	/// <summary>
	///  FB.Init 通知遊戲是否顯示
	/// </summary>
	/// <param name="isGameShown"></param>
	static void OnHideUnity(bool isGameShown){
		DebugMsg("FB.Init 通知遊戲是否顯示:" + isGameShown , true);
	}
	
	/// <summary>
	/// 檢查是否已登入
	/// </summary>
	/// <returns></returns>
	static public bool IsLoggedIn(){
		return FB.IsLoggedIn;
	}

	/// <summary>
	/// 登出
	/// </summary>
	static public void FBLogout(){
		FB.Logout();
	}

	/// <summary>
	/// 執行登入
	/// </summary>
	static public void FBLogin(){
		// An existing session reports Login success at once without asking for permissions again.
		if(IsLoggedIn()){
			Debug.Log("FBLogin:已經登入過了");
			FunctionFinish(ENUM_FaceBookCmd.Login , true);
			return;
		}
		Debug.Log("FBLogin:執行登入");
		// All four scopes are requested in one dialog; the outcome arrives in OnLoginCallback.
		FB.Login("public_profile,email,user_friends,publish_actions" , OnLoginCallback);
	}
	
	/// <summary>
	/// 執行登入新增Publish權限，暫時只是測試
	/// </summary>
	static private void CallFBLoginForPublish()
	{
		FB.Login("publish_actions" , OnLoginCallback);
	}

	/// <summary>
	/// 登入結果
	/// </summary>
	/// <param name="result"></param>
	static void OnLoginCallback(FBResult result)
	{	
		string Msg = string.Empty;
		bool bRslt = false;
		// Only Error is checked: any result without an Error counts as success, whatever Text
		// holds.
		if (result.Error != null){
			Msg = "登入錯誤:" + result.Error;
			bRslt = false;
		}
		else{
			Msg = "登入成功:" + result.Text + "\n";
			bRslt = true;
		}
		DebugMsg(Msg , true);
		FunctionFinish(ENUM_FaceBookCmd.Login , bRslt);
	}

	#endregion

	#region 玩家本身

	/// <summary>
	///	取得玩家個人ID
	///	注意:在FBLogin成功後才可取得玩家個人ID
	///	API: /me
	/// </summary>
	static public void FBGetPlayerProfile(){
		UnityEngine.Debug.Log( "FBGetPlayerProfile是否已經登入:" + IsLoggedIn());
		// A non-empty Id means the /me data is already cached, so GetPlayerInfo is reported
		// without a request.
		if(m_pPlayerProfile.Id.Length > 0){
			FunctionFinish(ENUM_FaceBookCmd.GetPlayerInfo , true);
		}
		else{
			FB.API("/me?fields=id,name", HttpMethod.GET, OnGetPlayerProfileCallback);
		}
		
		// This check is independent of the Id check, so one call yields two finish reports,
		// GetPlayerInfo and GetPlayerPicture, in whichever order the replies arrive.
		if(m_pPlayerProfile.Picture != null){
			FunctionFinish(ENUM_FaceBookCmd.GetPlayerPicture , true);
		}
		else{
			// Traced through GetPictureURL, ("me", 72, 72) becomes
			// "/me/picture?g&width=72&height=72".
			FB.API(GetPictureURL("me" , 72 , 72) , HttpMethod.GET , OnPlayerPictureCallback);
		}
	}

	/// <summary>
	/// 玩家個人ID 回傳解析
	/// </summary>
	/// <param name="result"></param>
	static void OnGetPlayerProfileCallback(FBResult result)
	{
		if (result.Error != null){
			DebugMsg("取得玩家本身資料錯誤:" + result.Error , true);
			FunctionFinish(ENUM_FaceBookCmd.GetPlayerInfo , false);
			return;
		}
		else{
			DebugMsg("玩家Profile:" + result.Text , true);
			// Only id and name of the parsed FB_RoleProfile are used.
			FB_RoleProfile info = LitJson.JsonMapper.ToObject<FB_RoleProfile>(result.Text);
			// The profile is reset before the new values are assigned, keeping any stored picture.
			// AppInstalled is always true for the player, since they are running the app.
			Texture pPicture = m_pPlayerProfile.Picture;
			m_pPlayerProfile.Reset();
			m_pPlayerProfile.Picture = pPicture;
			m_pPlayerProfile.Id = info.id;
			m_pPlayerProfile.Name = info.name;
			m_pPlayerProfile.AppInstalled = true;
			FunctionFinish(ENUM_FaceBookCmd.GetPlayerInfo , true);
		}
	}
	
	/// <summary>
	/// 玩家照片解析
	/// </summary>
	/// <param name="result"></param>
	static void OnPlayerPictureCallback(FBResult result)
	{
		if (result.Error != null){
			DebugMsg("取得玩家照片錯誤:" + result.Error , true);
			FunctionFinish(ENUM_FaceBookCmd.GetPlayerPicture , false);
			return;
		}
		else{
			// Sent only to the message callback, not to the Unity console.
			DebugMsg("玩家照片:" + result.Text , false);
			// Only Picture is touched, so this reply and the /me reply can arrive in either order
			// without overwriting each other.
			m_pPlayerProfile.Picture = result.Texture;
			FunctionFinish(ENUM_FaceBookCmd.GetPlayerPicture , true);
		}
	}

	/// <summary>
	/// 查詢玩家個人Profile
	/// </summary>
	/// <returns></returns>
	static public FacebookRole GetPlayerProfile(){
		// Returns the live shared object; later callbacks change what the caller holds.
		return m_pPlayerProfile;
	}

	#endregion

	#region 玩家朋友

	/// <summary>
	/// 取得玩家朋友列表
	/// API:/me/friends
	/// </summary>
	static public void FBGetFriendList(int Limit){
		/*
		{  
		  "data": [
		  	{
		      "id": "1234567890",
		      "name": "AAA BBB"
		    },
		    {
		      "id": "1234567891",
		      "name": "CCC DDD"
		    },
		    ...
		   ],
		  "paging": {
		    "cursors": {
		      "after": "A1B2C3...",
		      "before":"Z1Y2X3..."
		    },
		    "next":"..."
		  },
		  "previous":"..."
		  "summary":{
		    "total_count":“數字"
		  }
		}
		*/
		string Path = string.Format("/me/friends?fields=id,name&limit={0}" , Limit);
		// Only the first page of up to Limit friends is read; the paging block is not followed.
		FB.API(Path, HttpMethod.GET, OnGetFriendListCallback);
	}
	
	/// <summary>
	/// 取得朋友列表結果解析
	/// </summary>
	/// <param name="result"></param>
	static void OnGetFriendListCallback(FBResult result)
	{ 
		if (result.Error != null){
			DebugMsg("取得玩家好友列表錯誤:" + result.Error , true);
			FunctionFinish(ENUM_FaceBookCmd.GetFriendList , false);
			return;
		}
		else{
			DebugMsg("取得玩家好友列表:" + result.Text, false);

			FB_FriendList pObject =  LitJson.JsonMapper.ToObject<FB_FriendList>(result.Text);
			// Two guards tell a failed parse apart from a reply without a data array; both report
			// GetFriendList failure.
			if(pObject == null){
				DebugMsg("轉換玩家好友列表失敗" , true);
				FunctionFinish(ENUM_FaceBookCmd.GetFriendList , false);
				return;
			}

			if(pObject.data == null){
				DebugMsg("轉換玩家好友列表失敗,data為空" , true);
				FunctionFinish(ENUM_FaceBookCmd.GetFriendList , false);
				return;
			}

			int TotalCount = pObject.data.Length;
			for(int Index = 0 ; Index < TotalCount ; ++Index){
				FB_friends_data pData = pObject.data[Index];
				// Friends already cached are left as they are, including any AppInstalled value
				// set earlier.
				if(m_pFriendProfile.ContainsKey(pData.id)){
					continue;
				}
				// New entries from this list start with AppInstalled false until
				// FBGetAppInstalledFriend updates them.
				AddNewFriendProfile(pData.id , pData.name , false);
			}
			
			FunctionFinish(ENUM_FaceBookCmd.GetFriendList , true);
		}
	}


	#region 增加朋友Profile

	static void AddNewFriendProfile(string ID , string Name , bool AppInstalled , bool bForDebug = false){
		// Duplicates are ignored rather than replaced, so the first entry stored for an ID keeps
		// its name and flags.
		if(m_pFriendProfile.ContainsKey(ID)){
			return;
		}
		FacebookRole pNewData = new FacebookRole();
		pNewData.Id = ID;
		pNewData.Name = Name;
		pNewData.Picture = null;
		pNewData.AppInstalled = AppInstalled;
		pNewData.bDebugData = bForDebug;	//設定是否為Debug資料
		m_pFriendProfile.Add(ID , pNewData);
	}

	/// <summary>
	/// Injects a friend into the same dictionary as real ones, so it is counted by
	/// GetFriendListCount and returned by lookups.
	/// </summary>
	static public void AddNewFriendProfile_ForDebug(string ID , string Name , bool AppInstalled){
		UnityEngine.Debug.Log("加入Debug用FriendProfile:ID[" + ID + "] Name[" + Name + "] AppInstalled[" + AppInstalled + "]");
		AddNewFriendProfile(ID , Name , AppInstalled , true);
	}

	#endregion

	#region 取得好友Profile

	/// <summary>
	/// 取得好友數量
	/// </summary>
	/// <returns></returns>
	static public int GetFriendListCount(){
		return m_pFriendProfile.Count;
	}
	
	/// <summary>
	/// 查詢FriendProfile
	/// </summary>
	/// <returns></returns>
	static public List<string> GetFriendID(string id){
		// Builds a fresh list of every cached friend Id, so callers can change it without touching
		// the cache.
		List<string> pFriendIDList = new List<string>();
		foreach(FacebookRole pInfo in m_pFriendProfile.Values){
			pFriendIDList.Add(pInfo.Id);
		}
		return pFriendIDList;
	}

	/// <summary>
	/// 取得所有Profile
	/// </summary>
	/// <returns></returns>
	static public Dictionary<string , FacebookRole> GetFriendProfile(){
		// Returns the live dictionary, not a copy; changes made through it change the cache.
		return m_pFriendProfile;
	}

	/// <summary>
	/// 以ID取得好友Profile
	/// </summary>
	/// <returns></returns>
	static public FacebookRole	GetFriendProfileByID(string id){
		// An unknown ID gives null rather than an exception.
		if(m_pFriendProfile.ContainsKey(id)){
			return m_pFriendProfile[id];
		}
		return null;
	}

	#endregion

	#region 取得好友照片

	/// <summary>
	/// 取得好友照片
	/// </summary>
	/// <param name="FriendID"></param>
	static public void FBGetFriendPicture(string FriendID){

		//看看此ID是否存在FriendProfile
		if(m_pFriendProfile.ContainsKey(FriendID) == false){
			//如果ID是玩家，則取得玩家照片
			if(FriendID == m_pPlayerProfile.Id){
				// The player is not in m_pFriendProfile, so their picture comes through the player
				// path and is reported as GetPlayerPicture, not GetFriendPicture.
				FB.API(GetPictureURL("me" , 72 , 72) , HttpMethod.GET , OnPlayerPictureCallback);
			}
			//否則就是此ID在FriendProfile中不存在
			else{
				DebugMsg("FriendProfile中沒有這位好友:"+ FriendID , true );
				// The requested ID is passed as the parameter so the handler knows which friend
				// failed.
				FunctionFinish(ENUM_FaceBookCmd.GetFriendPicture , false , FriendID);
			}
			return;
		}

		//看此好友是否已經有取得照片			
		if(m_pFriendProfile[FriendID].Picture != null){
			// A cached picture is reported without a new request.
			FunctionFinish(ENUM_FaceBookCmd.GetFriendPicture , true , FriendID);
			return;
		}

		string PictureURL = GetPictureURL(FriendID , 72 , 72 );
		DebugMsg("取得好友照片URL:" + PictureURL , true );
		// The delegate captures FriendID, so each of several overlapping requests reports its own
		// ID.
		FB.API(PictureURL, HttpMethod.GET, delegate(FBResult pictureResult)
		       {
			if (pictureResult.Error != null){
				DebugMsg("取得好友照片錯誤:" + pictureResult.Error , true );
				FunctionFinish(ENUM_FaceBookCmd.GetFriendPicture , false , FriendID);
				return;
			}
			else{
				// Stored on the cached FacebookRole, so later calls for this friend answer from
				// cache.
				m_pFriendProfile[FriendID].Picture = pictureResult.Texture;
				FunctionFinish(ENUM_FaceBookCmd.GetFriendPicture , true , FriendID);
			}
		});
	}
	#endregion

	#region 使用者照片
	/// <summary>
	/// 取得使用者照片
	/// </summary>
	/// <param name="facebookID"></param>
	static public void FBGetUserPicture(string facebookID)
	{
		// Works for any ID, friend or not, with its own cache, but reports under the
		// GetFriendPicture command, the same as FBGetFriendPicture.
		if (m_pUserPicture.ContainsKey(facebookID))
		{
			FunctionFinish(ENUM_FaceBookCmd.GetFriendPicture, true, facebookID);
			return;
		}

		string PictureURL = GetPictureURL(facebookID, 72, 72);
		DebugMsg("取得使用者照片URL:" + PictureURL, true);


		FB.API(PictureURL, HttpMethod.GET, delegate(FBResult pictureResult)
		{
			if (pictureResult.Error != null)
			{
				DebugMsg("取得使用者照片錯誤:" + pictureResult.Error, true);
				FunctionFinish(ENUM_FaceBookCmd.GetFriendPicture, false, facebookID);
				return;
			}

			// Checked again because two requests for one ID can both miss the cache before either
			// reply; the first reply is kept and Add cannot throw on a duplicate.
			if (!m_pUserPicture.ContainsKey(facebookID))
			{
				m_pUserPicture.Add(facebookID,pictureResult.Texture);
			}

			FunctionFinish(ENUM_FaceBookCmd.GetFriendPicture, true, facebookID);
			return;
		});
	}

	static public Texture FBGetUserPictureTexture(string facebookID)
	{
		// Gives null until a request for this ID has succeeded.
		if (m_pUserPicture.ContainsKey(facebookID))
		{
			return m_pUserPicture[facebookID];
		}

		return null;
	}
	#endregion
	#endregion

	#region 安裝遊戲的朋友

	/// <summary>
	/// 要求玩家帳號中 installed_App Friend數量
	/// </summary>
	static public void FBGetAppInstalledFriend(int Limit){
		// Like FBGetFriendList, reads a single page of up to Limit friends.
		string IDList = string.Format("/me/friends?fields=name,installed&limit={0}",  Limit);
		FB.API(IDList, HttpMethod.GET, OnGetAppInstalledFriendCallback);
	}
	
	/// <summary>
	/// 取得安裝遊戲的朋友列表結果解析
	/// </summary>
	/// <param name="result"></param>
	static void OnGetAppInstalledFriendCallback(FBResult result)
	{
		if (result.Error != null){
			DebugMsg("取得安裝同樣App的好友錯誤:" + result.Error , true );
			FunctionFinish(ENUM_FaceBookCmd.GetAppInstalledFriend , false );
			return;
		}
		else{
			DebugMsg( "取得安裝同樣App的好友:" + result.Text , false );

			FB_AppInstalled pObject =  LitJson.JsonMapper.ToObject<FB_AppInstalled>(result.Text);
			if(pObject == null){
				DebugMsg( "取得安裝同樣App的好友錯誤" , true );
				FunctionFinish(ENUM_FaceBookCmd.GetAppInstalledFriend , false );
				return;
			}

			if(pObject.data == null){
				DebugMsg("轉換安裝同樣App的好友失敗,data為空" , true);
				FunctionFinish(ENUM_FaceBookCmd.GetAppInstalledFriend , false);
				return;
			}
			
			//先檢查installed的數量
			int InstalledInfriendCount = 0;
			int TotalCount = pObject.data.Length;
			for(int Index = 0 ; Index < TotalCount ; ++Index){
				FB_app_installed_data pData = pObject.data[Index];
				
				//如果是true
				if(pData.installed ){
					InstalledInfriendCount++;
				}

				//如果此ID已經在FriendProfile中
				if(m_pFriendProfile.ContainsKey(pData.id)){
					// Cached entries have their flag overwritten, debug entries included.
					m_pFriendProfile[pData.id].AppInstalled = pData.installed;
				}
				//如果還沒加入
				else{
					AddNewFriendProfile(pData.id , pData.name , pData.installed);
				}
			}
			// Example: three entries with installed true, false, true report success with
			// parameter 2.
			FunctionFinish(ENUM_FaceBookCmd.GetAppInstalledFriend , true , InstalledInfriendCount);
		}
	}
	
	#endregion

	#region 邀請好友
	/// <summary>
	///  邀請好友
	/// </summary>
	/// <param name="callBack"></param>
	static public void FBAppRequest(FacebookDelegate callBack){
		List<object> filters = new List<object>();
		// The app_non_users filter limits the picker to friends who do not use the app yet.
		filters.Add("app_non_users");

		// The result goes straight to the caller's callBack and not through FunctionFinish.
		FB.AppRequest(
			"xxxxxx" ,
			null ,
			filters ,
			null ,
			null , 
			string.Empty ,
			string.Empty ,
			callBack
			);
	}

	/// <summary>
	/// 邀請玩家回報
	/// </summary>
	/// <param name="result"></param>
	static void OnAppRequestCallback(FBResult result)
	{
		if (result.Error != null){
			DebugMsg("邀請好友錯誤:" + result.Error , true );
			FunctionFinish(ENUM_FaceBookCmd.AppRequest , false );
		}
		else{
			DebugMsg( "邀請好友:" + result.Text , false );
			FB_AppRequest pRequest = LitJson.JsonMapper.ToObject<FB_AppRequest>(result.Text);
			// The parsed 'to' field of the reply becomes the finish parameter.
			FunctionFinish(ENUM_FaceBookCmd.AppRequest , true , pRequest.to );
		}
	}

	#endregion

	/// <summary>
	/// Call when the app is activated.
	/// </summary>
	static public void ActivateApp(){
		FB.ActivateApp();
	}

	#region 回報狀態

	/// <summary>
	/// 訊息回報
	/// </summary>
	/// <param name='Msg'>
	/// Message
	/// </param>
	static private void DebugMsg(string Msg , bool bShowOnUnityDebug)
	{
		// Console output is chosen per message; the message callback, when set, gets every
		// message.
		if(bShowOnUnityDebug)
		{
			Debug.Log(Msg);
		}
		if(m_pMsgCB != null)
		{
			m_pMsgCB(Msg);
		}
	}
	
	
	/// <summary>
	/// 任務回報
	/// </summary>
	static private void FunctionFinish(ENUM_FaceBookCmd emCmd , bool bResult , object Param = null)
	{
		// With no callback registered, the result is discarded.
		if(m_pFinishCB != null)
		{
			m_pFinishCB(emCmd , bResult ,Param);
		}
	}

	/// <summary>
	/// 圖片URL
	/// </summary>
	/// <returns>The picture URL.</returns>
	/// <param name='facebookID'>
	/// Facebook ID
	/// </param>
	/// <param name='width'>
	/// Width.
	/// </param>
	/// <param name='height'>
	/// Height.
	/// </param>
	/// <param name='type'>
	/// Type（small（50 x 50），square（50 x 50），normal（100 x 100），large（200x 200））
	/// </param>
	static private string GetPictureURL(string facebookID, int? width = null, int? height = null, string type = null)
	{
		// Every query piece starts with "&", and "?g" is prepended only if some piece exists:
		// GetPictureURL("123") returns "/123/picture", while ("123", 72, 72) returns
		// "/123/picture?g&width=72&height=72".
		string url = string.Format("/{0}/picture", facebookID);
		string query = string.Empty;
		query = width != null ? "&width=" + width : string.Empty;
		query += height != null ? "&height=" + height : string.Empty;
		query += type != null ? "&type=" + type : string.Empty;
		if (query != string.Empty)
		{
			url += ("?g" + query);
		}
		return url;
	}
	#endregion


    #region 解析範例

	static private void FB_PaserExample(){
		string jsonData = @"{
								""id"": ""100000000000001"", 
	  							""friends"": 
	  							{
	    						""data"": [
	      								{
	        								""name"": ""BBB"",
	        								""id"": ""100000000000002""
	      								}, 
	      								{
	        								""name"": ""XXX"",
	        								""id"": ""100000000000003""
	      								}
	    								]
	  							}
							}";
		
		// Parses into LitJson's untyped JsonData and walks it by key and index instead of mapping
		// it to a class.
		LitJson.JsonData pData = LitJson.JsonMapper.ToObject(jsonData);

		// The length checks come before indexing into data; Count then gives the array size, 2 for
		// this sample, and each id and name is read by position.
		if(pData["friends"].ToString().Length > 0 && pData["friends"]["data"].ToString().Length > 0){
			int TotalCount = pData["friends"]["data"].Count;
			for(int Index = 0 ; Index < TotalCount ; ++Index){
				string id =  (string)pData["friends"]["data"][Index]["id"];
				string name =  (string)pData["friends"]["data"][Index]["name"];
			}
		}
	}
	#endregion
}
