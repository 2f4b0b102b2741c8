/*
 * Defines the JSON packets for account data, role login and Facebook open-ID binding, plus a
 * handler that turns the server's replies into game state. Each packet class carries a PKID
 * default that is serialized with it. initServerHandler ties each server-to-client PacketID to its
 * class and method, so incoming JSON arrives already deserialized into that class. The two static
 * senders post a request and then open the wait dialog, and the matching result handlers close it
 * before acting on the result code. Failures show a message box built from string-table entries
 * with the numeric result code appended.
 */
using System;
using UnityEngine;
using GameFramework;

[Serializable]
public class JSONPG_StoC_GameServerInfo
{
	public string	Version_Android ;
	public string	Version_IOS ;
	public string	ServerName ;
	public int		WorldID ;
	public string	IP ;
	public int		Port ;
	public string	AccountID ;
	public string	SID ;
	/// <summary>
	/// Serialized with the packet. SwdServerService reads this "PKID" number from received JSON to
	/// pick a listener, so it has to equal the PacketID under which this class is registered.
	/// </summary>
	public int PKID = 51;
}

[Serializable]
public class JSONPG_StoC_AccountData
{
	public	int					iAccountDBID	;
	public	ENUM_AccountType	emAccountType	;
	public	string				strAccountName	;
	public	uint				uiSupportCode	;
	public	int					iMaxRoleCount	;
	public	int					iRoleSize		;
	public	int					iMainPlayer		;
	public int PKID = 100;
}


[Serializable]
public class JSONPG_StoC_LoadRoleDataResult
{
	public	ENUM_LoadRoleDataResult	emResult		;	// 開啟角色結果(成功或各種失敗原因)
	public	int						iTimeZone		;
	public int PKID = 101;
}

[Serializable]
public class JSONPG_StoC_RoleLoginData
{	
	public int			iAccountDBID	;	// 帳號編號
	public int			iRoleDBID		;	// 角色編號
	public string		strRoleName		;	// 角色名稱
	public int			iWorldID		;
	public int PKID = 102;
}




#region FaceBook綁定-綁定
[Serializable]
public class JSONPG_CtoS_BindOpenID
{
	public ENUM_OpenIDType	emOpenIDType;	//	開放平台類型	
	public string			strOpenID;		//	開放平台編號
	public int PKID = 110;
}

[Serializable]
public class JSONPG_StoC_BindOpenIDResult
{
	public ENUM_BindOpenIDResult emResult;	//	綁定結果
	public int PKID = 111;
}
#endregion



#region FaceBook綁定-解除
[Serializable]
public class JSONPG_CtoS_RemoveBindOpenID
{
	public int PKID = 112;
}

[Serializable]
public class JSONPG_StoC_RemoveBindOpenIDResult
{
	public ENUM_RemoveBindOpenIDResult emResult;	//	解除綁定結果
	public int PKID = 113;
}

#endregion



public class JsonSlot_AccountManager : BaseHandler {
	
	public JsonSlot_AccountManager(NetGameApplication gameApplication) : base( gameApplication ) {
		
	}		

	/// <summary>
	/// Each entry pairs a PacketID with the class its JSON is deserialized into and the method that
	/// receives the resulting object.
	/// </summary>
	protected override void initServerHandler()
	{
        registerServerListener(PacketID.ENUM_JSONPG_StoC_GameServerInfo, typeof(JSONPG_StoC_GameServerInfo), _JSONPG_StoC_GameServerInfo);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_AccountData, typeof(JSONPG_StoC_AccountData), _JSONPG_StoC_AccountData);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_LoadRoleDataResult, typeof(JSONPG_StoC_LoadRoleDataResult), _JSONPG_StoC_LoadRoleDataResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RoleLoginData, typeof(JSONPG_StoC_RoleLoginData), _JSONPG_StoC_RoleLoginData);        
        registerServerListener(PacketID.ENUM_JSONPG_StoC_BindOpenIDResult, typeof(JSONPG_StoC_BindOpenIDResult), _JSONPG_StoC_BindOpenIDResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_RemoveBindOpenIDResult, typeof(JSONPG_StoC_RemoveBindOpenIDResult), _JSONPG_StoC_RemoveBindOpenIDResult);
	}

	private void _JSONPG_StoC_GameServerInfo(object data)
	{
		JSONPG_StoC_GameServerInfo revPack = data as JSONPG_StoC_GameServerInfo;

        // The argument order here (Android version, iOS version, world, server name, IP, port,
        // account, SID) differs from the field order of the packet.
        LoginState.OnJson_CheckVersionAndLogin(revPack.Version_Android, revPack.Version_IOS, revPack.WorldID, revPack.ServerName, revPack.IP, revPack.Port, revPack.AccountID, revPack.SID); 
	}	
	private void _JSONPG_StoC_AccountData(object data)
	{
		JSONPG_StoC_AccountData revPack = data as JSONPG_StoC_AccountData;

		Project2App.instance.roleSystem.UpdateAccountData( 
		    revPack.iAccountDBID											,
			(ENUM_AccountType)revPack.emAccountType							,
			revPack.strAccountName											,
			        revPack.uiSupportCode                                   ,
			revPack.iMaxRoleCount											,
			revPack.iRoleSize												, 
			revPack.iMainPlayer												);
        // Only PVE accounts get the two temporary PVE settings applied, and only after
        // UpdateAccountData has stored the account.
        if( revPack.emAccountType == ENUM_AccountType.ENUM_AccountType_PVE )
		{
			Project2App.instance.roleSystem.SetTemp_PveTmpID();
			Project2App.instance.roleSystem.SetTemp_PveHardLv();
		}
	}

	private void _JSONPG_StoC_LoadRoleDataResult(object data)
	{
		JSONPG_StoC_LoadRoleDataResult revPack = data as JSONPG_StoC_LoadRoleDataResult;
		if ( (ENUM_LoadRoleDataResult)revPack.emResult == ENUM_LoadRoleDataResult.ENUM_LoadRoleDataRs_Success )
		{
			Debug.Log("資料傳送中,請稍候");
		}
		else
		{
			// The message is a failure prefix (7107) followed by format 7106 filled with the
			// numeric result. A result of 3, for example, shows that prefix followed by the text
			// of 7106 with 3 substituted.
			string Msg = string.Empty;

			Msg = GameDataDB.StrID(7107);
			Msg += string.Format( GameDataDB.StrID(7106), (int)(ENUM_LoadRoleDataResult)revPack.emResult );
			
			Singleton<GUIMessageBox>.instance.Show( Msg , GameDataDB.StrID(7101) ,	ENUM_MessageBoxType.OK );
		}
		// The time zone is stored whether or not the role data loaded successfully.
		Project2App.instance.m_ServerTimeZone = revPack.iTimeZone;
		
		// Turns the server's offset into the local daily reset hour. An offset of 8 gives 16. An
		// offset of 0 gives 24, and 24 % 24 is 0. An offset of -5 gives 29, which is above 24, so
		// 24 is subtracted and the result is 5.
		int TmpTimeZone = 24 - Project2App.instance.m_ServerTimeZone;
		if( TmpTimeZone > 24 ) 
		{
			TmpTimeZone -= 24;
		}
		else
		{
			TmpTimeZone %= 24;
		}		
		Project2App.instance.m_GameSysDailyResetHour = TmpTimeZone;
	}

	private void _JSONPG_StoC_RoleLoginData(object data)
	{
		JSONPG_StoC_RoleLoginData revPack = data as JSONPG_StoC_RoleLoginData;
		Project2App.instance.roleSystem.UpdateRoleSimpleData( 
		                                                       revPack.iAccountDBID 									,
															   revPack.iRoleDBID 										,
															   revPack.strRoleName 										,
															   revPack.iWorldID											);
	}
    #region FaceBook綁定
    private void _JSONPG_StoC_BindOpenIDResult(object data)
    {
        // Closes the wait dialog that BindOpenID opened, before any branch runs.
        Singleton<GUIWaitServerResponse>.instance.CloseEX();
        JSONPG_StoC_BindOpenIDResult revPack = data as JSONPG_StoC_BindOpenIDResult;
		ENUM_BindOpenIDResult EnumRevPack = (ENUM_BindOpenIDResult)revPack.emResult;
        if (EnumRevPack != ENUM_BindOpenIDResult.ENUM_BindOpenIDRs_Success)
        {
			if(EnumRevPack == ENUM_BindOpenIDResult.ENUM_BindOpenIDRs_OpenIDUsed)
			{
				
				// The open ID is already bound to another account, so that account is requested
				// from the game server using the pending bindID. The stored bindID is then
				// cleared.
				JsonSlot_ClientLogin.RetrieveAccount_FromGameServer( ENUM_OpenIDType.ENUM_OpenID_Facebook , Project2App.instance.roleSystem.GetRoleData().tempRoleData.bindID );
				Project2App.instance.roleSystem.GetRoleData().tempRoleData.bindID = String.Empty;
				
				
			}
			else
			{
	            // Any other failure shows the error and logs out of Facebook if a session is open.
	            string Msg = GameDataDB.StrID(7108) + string.Format(GameDataDB.StrID(7106), (int)revPack.emResult);
	            Singleton<GUIMessageBox>.instance.Show(Msg, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
				if( Project2App.instance.FacebookSys.IsLoggedIn() == true)
				{
					Project2App.instance.FacebookSys.FBLogoutFacebook();
				}
			}
        }
        else
        {
            // On success the role system is told first, then the confirmation box (text 1827,
            // title 1826) is shown.
            Project2App.instance.roleSystem.OnBindOpenIDSuccess();
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1827),GameDataDB.StrID(1826), ENUM_MessageBoxType.OK);
        }

    }
    /// <summary>
    /// 送出BindOpenID
    /// </summary>
    /// <param name="openIDType">Open id type.</param>
    /// <param name="openID">Open ID.</param>
    public static void BindOpenID(ENUM_OpenIDType openIDType, string openID)
    {
        JSONPG_CtoS_BindOpenID package = new JSONPG_CtoS_BindOpenID()
        {
            emOpenIDType = openIDType,
            strOpenID = openID
        };
        // Sends before showing the wait dialog. _JSONPG_StoC_BindOpenIDResult closes the dialog
        // when the reply arrives.
        SwdServerService.send(package);
        Singleton<GUIWaitServerResponse>.instance.Show();
    }
    #endregion
    #region FaceBook解除綁定
    private void _JSONPG_StoC_RemoveBindOpenIDResult(object data)
    {
        Singleton<GUIWaitServerResponse>.instance.CloseEX();
        JSONPG_StoC_RemoveBindOpenIDResult revPack = data as JSONPG_StoC_RemoveBindOpenIDResult;
        // A failure only shows the error. Success hands off to the role system without showing a
        // message.
        if ((ENUM_RemoveBindOpenIDResult)revPack.emResult != ENUM_RemoveBindOpenIDResult.ENUM_RemoveBindOpenIDRs_Success)
        {
            string Msg = GameDataDB.StrID(7110) + string.Format(GameDataDB.StrID(7106), (int)revPack.emResult);
            Singleton<GUIMessageBox>.instance.Show(Msg, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
        }
        else
        {
            Project2App.instance.roleSystem.OnRemoveBindOpenIDSuccess();
        }
        
    }
    /// <summary>
    /// 送出RemoveBindOpenID
    /// </summary>
    public static void RemoveBindOpenID()
    {
        // Carries no data besides its PKID.
        JSONPG_CtoS_RemoveBindOpenID package = new JSONPG_CtoS_RemoveBindOpenID() { };
        SwdServerService.send(package);
        Singleton<GUIWaitServerResponse>.instance.Show();
    }
    #endregion
}
