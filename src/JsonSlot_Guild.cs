/*
 * Handles the guild and guild-mercenary protocol on the client. initServerHandler maps each server
 * packet ID to a payload type and a handler, and static request methods build client packets and
 * send them through VeldavelServerService. Each result handler first closes the
 * GUIWaitServerResponse overlay. It then either shows a message box built from string-table text
 * plus a numeric error code, or calls the matching success method on a GUIGuildMenu panel. Data
 * packets are converted into S_ structs and stored in Project2App's guild, channel or visit
 * systems. CreateGuild and HireMercenary arm SetItemMallPointTransfer before their reply arrives,
 * and their success handlers call LogItemMallPointTransfer.
 */
using UnityEngine;

public class JsonSlot_Guild : BaseHandler
{
	public JsonSlot_Guild(GameFramework.NetGameApplication gameApplication) : base(gameApplication) {}
	
	/// <summary>
	/// Each handler casts its object back with as, so the type given in each registration must
	/// match the cast in that handler.
	/// </summary>
	protected override void initServerHandler()
	{
		registerServerListener(PacketID.ENUM_JSONPG_StoC_FindGuildResult,typeof(JSONPG_StoC_FindGuildResult),_JSONPG_StoC_FindGuildResult);
		registerServerListener(PacketID.ENUM_JSONPG_StoC_GetGuildListResult,typeof(JSONPG_StoC_GetGuildListResult),_JSONPG_StoC_GetGuildListResult);
		registerServerListener(PacketID.ENUM_JSONPG_StoC_GetGuildMemberDataResult,typeof(JSONPG_StoC_GetGuildMemberDataResult),_JSONPG_StoC_GetGuildMemberDataResult);
		registerServerListener(PacketID.ENUM_JSONPG_StoC_CreateGuildResult,typeof(JSONPG_StoC_CreateGuildResult),_JSONPG_StoC_CreateGuildResult);
		registerServerListener(PacketID.ENUM_JSONPG_StoC_JoinGuildResult,typeof(JSONPG_StoC_JoinGuildResult),_JSONPG_StoC_JoinGuildResult);
		registerServerListener(PacketID.ENUM_JSONPG_StoC_LeaveGuildResult,typeof(JSONPG_StoC_LeaveGuildResult),_JSONPG_StoC_LeaveGuildResult);
		registerServerListener(PacketID.ENUM_JSONPG_StoC_DismissGuildResult,typeof(JSONPG_StoC_DismissGuildResult),_JSONPG_StoC_DismissGuildResult);
		registerServerListener(PacketID.ENUM_JSONPG_StoC_SetMemberTitleResult,typeof(JSONPG_StoC_SetMemberTitleResult),_JSONPG_StoC_SetMemberTitleResult);
		registerServerListener(PacketID.ENUM_JSONPG_StoC_ModifySettingResult,typeof(JSONPG_StoC_ModifySettingResult),_JSONPG_StoC_ModifySettingResult);
		registerServerListener(PacketID.ENUM_JSONPG_StoC_SendGuildMsgResult,typeof(JSONPG_StoC_SendGuildMsgResult),_JSONPG_StoC_SendGuildMsgResult);
		registerServerListener(PacketID.ENUM_JSONPG_StoC_SetupMercenaryOutResult,typeof(JSONPG_StoC_SetupMercenaryOutResult),_JSONPG_StoC_SetupMercenaryOutResult);
		registerServerListener(PacketID.ENUM_JSONPG_StoC_HireMercenaryResult,typeof(JSONPG_StoC_HireMercenaryResult),_JSONPG_StoC_HireMercenaryResult);
		registerServerListener(PacketID.ENUM_JSONPG_StoC_SetMercenaryPosResult,typeof(JSONPG_StoC_SetMercenaryPosResult),_JSONPG_StoC_SetMercenaryPosResult);
		registerServerListener(PacketID.ENUM_JSONPG_StoC_GetMercenaryBonusResult,typeof(JSONPG_StoC_GetMercenaryBonusResult),_JSONPG_StoC_GetMercenaryBonusResult);
		registerServerListener(PacketID.ENUM_JSONPG_StoC_GuildBaseData,typeof(JSONPG_StoC_GuildBaseData),_JSONPG_StoC_GuildBaseData);
		registerServerListener(PacketID.ENUM_JSONPG_StoC_GuildMemberData,typeof(JSONPG_StoC_GuildMemberData),_JSONPG_StoC_GuildMemberData);
		registerServerListener(PacketID.ENUM_JSONPG_StoC_GuildMessageData,typeof(JSONPG_StoC_GuildMessageData),_JSONPG_StoC_GuildMessageData);
		registerServerListener(PacketID.ENUM_JSONPG_StoC_GuildHireHistory,typeof(JSONPG_StoC_GuildHireHistory),_JSONPG_StoC_GuildHireHistory);
		registerServerListener(PacketID.ENUM_JSONPG_StoC_SendGuildDataDone,typeof(JSONPG_StoC_SendGuildDataDone),_JSONPG_StoC_SendGuildDataDone);
		registerServerListener(PacketID.ENUM_JSONPG_StoC_GuildSync_Value,typeof(JSONPG_StoC_GuildSync_Value),_JSONPG_StoC_GuildSync_Value);
		registerServerListener(PacketID.ENUM_JSONPG_StoC_GuildSync_String,typeof(JSONPG_StoC_GuildSync_String),_JSONPG_StoC_GuildSync_String);
		registerServerListener(PacketID.ENUM_JSONPG_StoC_NoticeMercenaryOut,typeof(JSONPG_StoC_NoticeMercenaryOut),_JSONPG_StoC_NoticeMercenaryOut);
		registerServerListener(PacketID.ENUM_JSONPG_StoC_GuildSimpleData,typeof(JSONPG_StoC_GuildSimpleData),_JSONPG_StoC_GuildSimpleData);
	}

	
	// S for server and C for client
	// ----------------------------------------------------------------------------------------
	void _JSONPG_StoC_FindGuildResult(object data)
	{
		JSONPG_StoC_FindGuildResult msg = data as JSONPG_StoC_FindGuildResult;
		
		// 關閉伺服器回應等待畫面
		Singleton<GUIWaitServerResponse>.instance.CloseEX();
		
		// A missing guild gets its own message. Success tells the search list panel to show its
		// result.
		switch (msg.emResult)
		{
		case ENUM_FindGuildResult.ENUM_FindGuildRs_GuildNotExist_CS:
			Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3555), GameDataDB.StrID(3554));
			break;
		case ENUM_FindGuildResult.ENUM_FindGuildRs_Success:
			Singleton<GUIGuildMenu>.instance.m_SearchGuildList.SearchGuildListSuccess();
			break;
		default:
			string errorMessageA = GameDataDB.StrID(7156); // 搜尋公會資料時發生錯誤\n
			// Only result codes 10 and 11 get the formatted code appended; every other failure
			// shows just StrID(7156). For example, code 10 shows StrID(7156) followed by
			// StrID(7106) formatted with 10, titled StrID(7101).
			if ((int)msg.emResult >= 10 &&
				(int)msg.emResult <= 11)
			{
				//(上級單位尚未開放此功能，或系統異常。請稍候再試 /  與收費系統通訊失敗，無法提供服務。請稍候再試)
				errorMessageA += string.Format(GameDataDB.StrID(7106), (int)msg.emResult); 
			}
				
			// 錯誤碼
			Singleton<GUIMessageBox>.instance.Show(errorMessageA, GameDataDB.StrID(7101));
			break;
		}


	}

	void _JSONPG_StoC_GetGuildListResult(object data)
	{
		JSONPG_StoC_GetGuildListResult msg = data as JSONPG_StoC_GetGuildListResult;
		
		// 關閉伺服器回應等待畫面
		Singleton<GUIWaitServerResponse>.instance.CloseEX();
		// A failed list request only clears the overlay; no message is shown.
		if (msg.emResult != ENUM_GetGuildListResult.ENUM_GetGuildListRs_Success)
			return;

		Singleton<GUIGuildMenu>.instance.m_SearchGuildList.GetDefaultGuildListSuccess();
	}

	void _JSONPG_StoC_GetGuildMemberDataResult(object data)
	{
		JSONPG_StoC_GetGuildMemberDataResult msg = data as JSONPG_StoC_GetGuildMemberDataResult;
		
		// 關閉伺服器回應等待畫面
		Singleton<GUIWaitServerResponse>.instance.CloseEX();

		if (msg.emResult != ENUM_GetGuildMemberDataResult.ENUM_GGMDRs_Success)
		{
			// Same error pattern as the other handlers: base text, then StrID(7106) formatted with
			// the numeric result, titled StrID(7101).
			string errorMessageA = GameDataDB.StrID(7157); // 取得會員資料時發生錯誤\n
			// 錯誤碼
			errorMessageA = errorMessageA + string.Format(GameDataDB.StrID(7106), (int)msg.emResult);
			Singleton<GUIMessageBox>.instance.Show(errorMessageA, GameDataDB.StrID(7101));
			return;
		}

		// The member list goes to whichever detail panel is active, and the other-guild view is
		// checked first. If neither panel is active in the hierarchy, the result is not forwarded.
		if (Singleton<GUIGuildMenu>.instance.m_GuildDetail.gameObject.activeInHierarchy)
		{
			Singleton<GUIGuildMenu>.instance.m_GuildDetail.GetMemberListSuccess();
		}
		else if (Singleton<GUIGuildMenu>.instance.m_MyGuildDetail.gameObject.activeInHierarchy)
		{
			Singleton<GUIGuildMenu>.instance.m_MyGuildDetail.GetMemberListSuccess();
		}
	}

	void _JSONPG_StoC_CreateGuildResult(object data)
	{
		JSONPG_StoC_CreateGuildResult msg = data as JSONPG_StoC_CreateGuildResult;
		// 關閉伺服器回應等待畫面
		Singleton<GUIWaitServerResponse>.instance.CloseEX();

		// The name-error result is handled ahead of the general failure branch and uses its own
		// title, StrID(3540). It formats the name stored in m_GuildSystem.m_JoinGuildName into
		// StrID(3541).
		if (msg.emResult == ENUM_CreateGuildResult.ENUM_CreateGuildRs_CS_GuildNameError)
		{
			string errorMessageA = string.Format(GameDataDB.StrID(3541), Project2App.instance.m_GuildSystem.m_JoinGuildName); // 「%s」公會名字已被使用
			Singleton<GUIMessageBox>.instance.Show(errorMessageA, GameDataDB.StrID(3540));
		}
		else if (msg.emResult != ENUM_CreateGuildResult.ENUM_CreateGuildRs_Success)
		{
			string errorMessageA = string.Empty;
			// A full guild gets plain text with no code; unlisted results get StrID(7158) plus the
			// numeric code.
			switch (msg.emResult)
			{
			case ENUM_CreateGuildResult.ENUM_CreateGuildRs_CS_GuildFull:
				errorMessageA = GameDataDB.StrID(7159);	//公會滿員
				break;
			case ENUM_CreateGuildResult.ENUM_CreateGuildRs_CS_GuildNameError:
				errorMessageA = GameDataDB.StrID(7160);	//公會名稱錯誤
				break;
			default:
				errorMessageA = GameDataDB.StrID(7158);	//申請設立公會時發生錯誤\n
				// 錯誤碼
				errorMessageA = errorMessageA + string.Format(GameDataDB.StrID(7106), (int)msg.emResult);
				break;
			}
				
			Singleton<GUIMessageBox>.instance.Show(errorMessageA, GameDataDB.StrID(7101));
			return;
		}
		else
		{
			//更新角色DBID
			Project2App.instance.roleSystem.UpdateRoleGuildDBID(msg.iGuildDBID);
			// 關閉編輯公會
			Singleton<GUIGuildMenu>.instance.m_EditGuild.CreateGuildSuccess();
            // Runs only on success, after the role's guild ID has been updated and the edit panel
            // told, and closes the item-mall transfer that CreateGuild armed.
            Singleton<GUIWaitServerResponse>.instance.LogItemMallPointTransfer(2405); // 建立公會
		}


	}	

	void _JSONPG_StoC_JoinGuildResult(object data)
	{
		JSONPG_StoC_JoinGuildResult msg = data as JSONPG_StoC_JoinGuildResult;
		
		// 關閉伺服器回應等待畫面
		Singleton<GUIWaitServerResponse>.instance.CloseEX();
		
		if (msg.emResult != ENUM_JoinGuildResult.ENUM_JoinGuildRs_Success)
		{
			string errorMessageA = string.Empty;
			// The plain, CS_ and TG_ variants of each failure share one message. For example, any
			// of the three guild-full codes shows StrID(7162) without a code number. Unlisted
			// codes fall through to StrID(7161) plus the code.
			switch (msg.emResult)
			{
			case ENUM_JoinGuildResult.ENUM_JoinGuildRs_GuildFull:
			case ENUM_JoinGuildResult.ENUM_JoinGuildRs_CS_GuildFull:
			case ENUM_JoinGuildResult.ENUM_JoinGuildRs_TG_GuildFull:
				errorMessageA = GameDataDB.StrID(7162);	//公會滿員
				break;
			case ENUM_JoinGuildResult.ENUM_JoinGuildRs_GuildNotOpen:
			case ENUM_JoinGuildResult.ENUM_JoinGuildRs_CS_GuildNotOpen:
			case ENUM_JoinGuildResult.ENUM_JoinGuildRs_TG_GuildNotOpen:
				errorMessageA = GameDataDB.StrID(7163);	//公會尚未開放
				break;
			case ENUM_JoinGuildResult.ENUM_JoinGuildRs_CheckQuilityFail:
			case ENUM_JoinGuildResult.ENUM_JoinGuildRs_CS_CheckQuilityFail:
			case ENUM_JoinGuildResult.ENUM_JoinGuildRs_TG_CheckQuilityFail:
				errorMessageA = GameDataDB.StrID(7164);	//你不符合本公會入會條件
				break;
			default:
				errorMessageA = GameDataDB.StrID(7161);	//申請加入公會時發生錯誤\n\n
				// 錯誤碼
				errorMessageA = errorMessageA + string.Format(GameDataDB.StrID(7106), (int)msg.emResult);
				break;
			}
				
			Singleton<GUIMessageBox>.instance.Show(errorMessageA, GameDataDB.StrID(7101));
			return;
		}
		else
		{
			// 成功
			Singleton<GUIGuildMenu>.instance.m_SearchGuildList.JoinGuildListSuccess();

		}
	}
	

	void _JSONPG_StoC_LeaveGuildResult(object data)
	{
		JSONPG_StoC_LeaveGuildResult msg = data as JSONPG_StoC_LeaveGuildResult;
		
		// 關閉伺服器回應等待畫面
		Singleton<GUIWaitServerResponse>.instance.CloseEX();
		
		// On success the echoed target decides the outcome: the player's own role ID means the
		// player left the guild, and any other ID means another member was removed.
		if (msg.emResult != ENUM_LeaveGuildResult.ENUM_LeaveGuildRs_Success)
		{
			string errorMessageA = GameDataDB.StrID(7165);	//處理公會成員時發生錯誤\n\n 錯誤碼
			// 錯誤碼
			errorMessageA = errorMessageA + string.Format(GameDataDB.StrID(7106), (int)msg.emResult);
			Singleton<GUIMessageBox>.instance.Show(errorMessageA, GameDataDB.StrID(7101));
			return;
		}
		else
		{
			// 成功
			if (msg.iTargetRoleDBID == Project2App.instance.roleSystem.GetRoleData().roleDBID)
			{
				Singleton<GUIGuildMenu>.instance.m_MyGuildDetail.ResignGuildSuccess();
			}
			else
			{
				Singleton<GUIGuildMenu>.instance.m_MyGuildDetail.KickOutMemberSuccess();
			}
			
		}
	}

	void _JSONPG_StoC_DismissGuildResult(object data)
	{
		JSONPG_StoC_DismissGuildResult msg = data as JSONPG_StoC_DismissGuildResult;
		// 關閉伺服器回應等待畫面
		Singleton<GUIWaitServerResponse>.instance.CloseEX();
		
		if (msg.emResult != ENUM_DismissGuildResult.ENUM_DismissGuildRs_Success)
		{
			string errorMessageA = GameDataDB.StrID(7166);	//處理公會資料時發生錯誤\n\n 錯誤碼
			// 錯誤碼
			errorMessageA = errorMessageA + string.Format(GameDataDB.StrID(7106), (int)msg.emResult);
			Singleton<GUIMessageBox>.instance.Show(errorMessageA, GameDataDB.StrID(7101));
			return;
		}
		else
		{
			// 成功
			Singleton<GUIGuildMenu>.instance.m_MyGuildDetail.DismissGuildSuccess();
		}
	}

	void _JSONPG_StoC_SetMemberTitleResult(object data)
	{
		JSONPG_StoC_SetMemberTitleResult msg = data as JSONPG_StoC_SetMemberTitleResult;
		
		// 關閉伺服器回應等待畫面
		Singleton<GUIWaitServerResponse>.instance.CloseEX();
		// Title failures follow the shared code-suffix pattern; success only tells the my-guild
		// panel.
		if (msg.emResult != ENUM_SetMemberTitleResult.ENUM_SetMemberTitleRs_Success)
		{
			string errorMessageA = GameDataDB.StrID(7167);	//設定會員職務時發生錯誤\n\n 錯誤碼
			// 錯誤碼
			errorMessageA = errorMessageA + string.Format(GameDataDB.StrID(7106), (int)msg.emResult);
			Singleton<GUIMessageBox>.instance.Show(errorMessageA, GameDataDB.StrID(7101));
			return;
		}
		else
		{
			// 成功
			Singleton<GUIGuildMenu>.instance.m_MyGuildDetail.SetMemberTitleSuccess();
		}
	}

	void _JSONPG_StoC_ModifySettingResult(object data)
	{
		JSONPG_StoC_ModifySettingResult msg = data as JSONPG_StoC_ModifySettingResult;
		
		// 關閉伺服器回應等待畫面
		Singleton<GUIWaitServerResponse>.instance.CloseEX();
		
		// Success closes the flow through the edit-guild panel, which is also the panel
		// CreateGuild success uses.
		if (msg.emResult != ENUM_ModifySettingResult.ENUM_ModifySettingRs_Success)
		{
			string errorMessageA = GameDataDB.StrID(7168);	//修改公會設定時發生錯誤\n\n 錯誤碼
			// 錯誤碼
			errorMessageA = errorMessageA + string.Format(GameDataDB.StrID(7106), (int)msg.emResult);
			Singleton<GUIMessageBox>.instance.Show(errorMessageA, GameDataDB.StrID(7101));
			return;
		}
		else
		{
			// 成功
			Singleton<GUIGuildMenu>.instance.m_EditGuild.EditGuildSuccess();
			
		}
	}

	void _JSONPG_StoC_SendGuildMsgResult(object data)
	{
		JSONPG_StoC_SendGuildMsgResult msg = data as JSONPG_StoC_SendGuildMsgResult;
		
		// 關閉伺服器回應等待畫面
		Singleton<GUIWaitServerResponse>.instance.CloseEX();
		
		// A sent guild message is confirmed to the guild chat window, not to a GUIGuildMenu panel.
		if (msg.emResult != ENUM_SendGuildMsgResult.ENUM_SendGuildMsgRs_Success)
		{
			string errorMessageA = GameDataDB.StrID(7169);	//處理公會訊息時發生錯誤\n\n 錯誤碼
			// 錯誤碼
			errorMessageA = errorMessageA + string.Format(GameDataDB.StrID(7106), (int)msg.emResult);
			Singleton<GUIMessageBox>.instance.Show(errorMessageA, GameDataDB.StrID(7101));
			return;
		}
		else
		{
			// 成功
			Singleton<GUIGuildChannel>.instance.SendGuildMessageSucceed();
		}
	}

	void _JSONPG_StoC_SetupMercenaryOutResult(object data)
	{
		JSONPG_StoC_SetupMercenaryOutResult msg = data as JSONPG_StoC_SetupMercenaryOutResult;
		
		// 關閉伺服器回應等待畫面
		Singleton<GUIWaitServerResponse>.instance.CloseEX();
		
		// Success refreshes only the player's own mercenary slot.
		if (msg.emResult != ENUM_SetupMercenaryOutResult.ENUM_SetupMCOutRs_Success)
		{
			string errorMessageA = GameDataDB.StrID(7170);	//設定出租時發生錯誤\n\n 錯誤碼
			// 錯誤碼
			errorMessageA = errorMessageA + string.Format(GameDataDB.StrID(7106), (int)msg.emResult);
			Singleton<GUIMessageBox>.instance.Show(errorMessageA, GameDataDB.StrID(7101));
			return;
		}
		else
		{
			// 成功
			Singleton<GUIGuildMenu>.instance.m_GuildMercenary.RefreshMyMercenarySlot();
		}
	}

	void _JSONPG_StoC_HireMercenaryResult(object data)
	{
		JSONPG_StoC_HireMercenaryResult msg = data as JSONPG_StoC_HireMercenaryResult;
		
		// 關閉伺服器回應等待畫面
		Singleton<GUIWaitServerResponse>.instance.CloseEX();
		
		if (msg.emResult != ENUM_HireMercenaryResult.ENUM_HireMercenaryRs_Success)
		{
			string errorMessageA = string.Empty;
			
			// FeeError shows StrID(7172) with no code number; every other failure shows
			// StrID(7171) plus the code.
			switch (msg.emResult)
			{
			case ENUM_HireMercenaryResult.ENUM_HireMercenaryRs_FeeError:
				errorMessageA = GameDataDB.StrID(7172);	//無法自動生成入隊費，請選擇其他空位
				break;
				
			default:
				errorMessageA = GameDataDB.StrID(7171);	//租借此士兵時發生錯誤\n\n 
				// 錯誤碼
				errorMessageA = errorMessageA + string.Format(GameDataDB.StrID(7106), (int)msg.emResult);
				break;
			}
			
			Singleton<GUIMessageBox>.instance.Show(errorMessageA, GameDataDB.StrID(7101));
			return;
		}
		else
		{
			// 成功
			Singleton<GUIGuildMenu>.instance.m_GuildMercenary.UpdateMercenarySlot(msg.iPos);
			
			// refresh 公會傭兵列表
			Singleton<GUIMercenaryListMenu>.instance.RefreshListAll();
			
			// 出租歷史
			Project2App.instance.m_GuildSystem.AddHireHistory(msg.iFromRoleDBID);
            // On success the slot at msg.iPos is redrawn, the full mercenary list is refreshed,
            // the lender is recorded in hire history, and the item-mall transfer armed by
            // HireMercenary is logged.
            Singleton<GUIWaitServerResponse>.instance.LogItemMallPointTransfer(2411); // 雇用傭兵
		}
	}

	void _JSONPG_StoC_SetMercenaryPosResult(object data)
	{
		JSONPG_StoC_SetMercenaryPosResult msg = data as JSONPG_StoC_SetMercenaryPosResult;
		
		// 關閉伺服器回應等待畫面
		Singleton<GUIWaitServerResponse>.instance.CloseEX();
		
		if (msg.emResult != ENUM_SetMercenaryPosResult.ENUM_SetMercenaryPosRs_Success)
		{
			string errorMessageA = GameDataDB.StrID(7173);	//安排排地點時發生錯誤\n\n 錯誤碼
			// 錯誤碼
			errorMessageA = errorMessageA + string.Format(GameDataDB.StrID(7106), (int)msg.emResult);
			Singleton<GUIMessageBox>.instance.Show(errorMessageA, GameDataDB.StrID(7101));
			return;
		}
		else
		{
			// 成功
			Singleton<GUIGuildMenu>.instance.m_GuildMercenary.SetSlotsData();
		}


	}

	void _JSONPG_StoC_GetMercenaryBonusResult(object data)
	{
		JSONPG_StoC_GetMercenaryBonusResult msg = data as JSONPG_StoC_GetMercenaryBonusResult;
		
		// 關閉伺服器回應等待畫面
		Singleton<GUIWaitServerResponse>.instance.CloseEX();
		
		if (msg.emResult != ENUM_GetMercenaryBonusResult.ENUM_GetMCBonusRs_Success)
		{
			string errorMessageA = GameDataDB.StrID(7174); //取得獎勵時發生錯誤\n\n 錯誤碼
			// 錯誤碼
			errorMessageA = errorMessageA + string.Format(GameDataDB.StrID(7106), (int)msg.emResult);
			Singleton<GUIMessageBox>.instance.Show(errorMessageA, GameDataDB.StrID(7101));
			return;
		}
		else
		{
			// 成功
			Singleton<GUIGuildMenu>.instance.m_GuildMercenary.RefreshRewardInfo();
		}
	}
	
	/// <summary>
	/// Converts one guild record into S_GuildBaseData and files it according to whether it is the
	/// player's guild and which request mode m_GuildSystem.m_GetGuildType holds.
	/// </summary>
	void _JSONPG_StoC_GuildBaseData(object data)
	{
        JSONPG_StoC_GuildBaseData msg = data as JSONPG_StoC_GuildBaseData;
        
        // 錯誤處理
        if (msg.CreateTime.Length == 0) 
        { 
            // An empty time string is replaced with a fixed early date because DateTime.Parse
            // throws on an empty string; the parse below then succeeds.
            msg.CreateTime = "1900/01/01"; 
        }
        
        S_GuildBaseData guildBaseData = new S_GuildBaseData();
        guildBaseData.worldID = msg.iWorldID;
        guildBaseData.guildDBID = msg.iGuildDBID;
        guildBaseData.guildPublicID = msg.uiGuildPublicID;
        guildBaseData.guildName = msg.strGuildName;
        guildBaseData.chiefRoleDBID = msg.iChiefRoleDBID;
        guildBaseData.chiefRoleName = msg.strChiefRoleName;
        guildBaseData.createTime = System.DateTime.Parse(msg.CreateTime);
        guildBaseData.memberSize = msg.iMemberSize;
        // Expands the packed flag integer into the S_GuildFlag struct; CreateGuild and
        // ModifySetting use BitToInt for the reverse.
        FlagConvertor.IntToBit<S_GuildFlag>(msg.iGuildFlagValue, ref guildBaseData.guildFlag);
        guildBaseData.slogan = msg.strSlogan;
        guildBaseData.icon1 = msg.iIcon1;
        guildBaseData.icon2 = msg.iIcon2;
        guildBaseData.icon3 = msg.iIcon3;
        guildBaseData.joinLimit_PvpExp = msg.iJoinLimit_PvpExp;
        guildBaseData.lv = msg.iLv;
        guildBaseData.score = msg.iScore;
        guildBaseData.power = msg.iPower;
        guildBaseData.exp = msg.iExp;
        guildBaseData.chipA = msg.iChipA;


		// The player's own guild is always stored as my-guild data. In SEARCH mode it also clears
		// the search list and becomes the search result, so searching for one's own guild still
		// shows it.
		if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.guildDBID == msg.iGuildDBID)
		{
			// 說明是自己(同公會)的基本資料
			Project2App.instance.m_GuildSystem.SetMyGuildData(guildBaseData);
			
			if (Project2App.instance.m_GuildSystem.m_GetGuildType == ENUM_GET_GUILD_TYPE.SEARCH)
			{
				// 清除資料  公會全搜尋清單
				Project2App.instance.m_GuildSystem.ClearSearchGuildList();
				Project2App.instance.m_GuildSystem.SetSearchGuildResult(guildBaseData);
			}
			
		}
		else if (Project2App.instance.m_GuildSystem.m_GetGuildType == ENUM_GET_GUILD_TYPE.DEFAULT)
		{
			Project2App.instance.m_GuildSystem.SetDefaultGuildList(guildBaseData);
		}
		else if (Project2App.instance.m_GuildSystem.m_GetGuildType == ENUM_GET_GUILD_TYPE.SEARCH)
		{
			// 清除資料  公會全搜尋清單
			Project2App.instance.m_GuildSystem.ClearSearchGuildList();
			Project2App.instance.m_GuildSystem.SetSearchGuildResult(guildBaseData);
		}
		else
		{
			Project2App.instance.m_GuildSystem.SetMyGuildData(guildBaseData);
		}
		
	}
	
	/// <summary>
	/// Converts one member record and stores it as the player's own member data when the role ID
	/// matches. It then applies the record to the member list of msg.iGuildDBID according to
	/// msg.iType.
	/// </summary>
	void _JSONPG_StoC_GuildMemberData(object data)
	{
		JSONPG_StoC_GuildMemberData msg = data as JSONPG_StoC_GuildMemberData;
		
        // 錯誤處理
        if (msg.JoinTime.Length == 0)
        {
            msg.JoinTime = "1900/01/01";
        }
        // Both time strings get the same empty-string default so neither Parse call below throws.
        if (msg.LastLoginTime.Length == 0)
        {
            msg.LastLoginTime = "1900/01/01";
        }
        
        S_GuildMemberData guildMemberData = new S_GuildMemberData();
        guildMemberData.roleDBID = msg.iRoleDBID;
        guildMemberData.roleName = msg.strRoleName;
        guildMemberData.openID = msg.strOpenID;
        guildMemberData.joinTime = System.DateTime.Parse(msg.JoinTime);
        guildMemberData.lastLoginTime = System.DateTime.Parse(msg.LastLoginTime);
        guildMemberData.gameLv = msg.iGameLv;
        guildMemberData.pvpExp = msg.iPvpExp;
        guildMemberData.title = msg.emTitle;
        guildMemberData.score = msg.iScore;
        guildMemberData.mcBonus_Got = msg.iMcBonus_Got;
        guildMemberData.mcBonus_Can = msg.iMcBonus_Can;
        guildMemberData.citizenGUID = msg.iCitizenGUID;
        guildMemberData.tmpID = msg.iTmpID;
        guildMemberData.normalLV = msg.iNormalLV;
        guildMemberData.maxHP = msg.iMaxHP;
        guildMemberData.attack = msg.iAttack;
        guildMemberData.defense = msg.iDefense;
        guildMemberData.quility_MaxHP = msg.iQuility_MaxHP;
        guildMemberData.quility_Attack = msg.iQuility_Attack;
        guildMemberData.quility_Defense = msg.iQuility_Defense;


		// This runs before the iType dispatch, so own data is stored even when the packet removes
		// the member.
		if (Project2App.instance.roleSystem.GetRoleData().roleDBID == guildMemberData.roleDBID)
		{
			// 說明是自己的資料
			Project2App.instance.m_GuildSystem.SetMyMemberData(guildMemberData);
		}


		// iType 0 sets the record into the list, 1 updates one member, and every other value
		// removes msg.iRoleDBID. For example, iType 2 takes the removal branch.
		if (msg.iType == 0)
		{
			// 全部成員資料
			Project2App.instance.m_GuildSystem.SetMemberList(guildMemberData, msg.iGuildDBID);
		}
		else if (msg.iType == 1)
		{
			// 只更新某一成員
			Project2App.instance.m_GuildSystem.UpdateMemberList(guildMemberData, msg.iGuildDBID);
		}
		else
		{
			// 移除成員
			Project2App.instance.m_GuildSystem.RemoveMemberList(msg.iRoleDBID, msg.iGuildDBID);
		}
		
	}

	/// <summary>
	/// Stores the message in the channel system first, so the history is kept even when the guild
	/// chat window is not awake. The message is pushed to that window only when it is.
	/// </summary>
	void _JSONPG_StoC_GuildMessageData(object data)
	{
		JSONPG_StoC_GuildMessageData msg = data as JSONPG_StoC_GuildMessageData;
		
        // 錯誤處理
        if (msg.CreateTime.Length == 0)
        {
            msg.CreateTime = "1900/01/01";
        }
        
        S_GuildMessageData guildMessageData = new S_GuildMessageData();
        guildMessageData.roleDBID = msg.iRoleDBID;
        guildMessageData.CreateTime = System.DateTime.Parse(msg.CreateTime);
        guildMessageData.content = msg.strContent;

		Project2App.instance.m_ChannelSystem.AddGuildMessage(guildMessageData);
		
		if (Singleton<GUIGuildChannel>.m_IsAwake)
		{
			Singleton<GUIGuildChannel>.instance.AddGuildMessage(guildMessageData);
		}
		
		
	}
		
	void _JSONPG_StoC_GuildHireHistory(object data)
	{
		
		JSONPG_StoC_GuildHireHistory msg = data as JSONPG_StoC_GuildHireHistory;
		// The whole packet, with its fifty fixed role-ID fields, is handed to the guild system
		// without conversion.
		Project2App.instance.m_GuildSystem.SetHireHistory(msg);

	}		
	
	void _JSONPG_StoC_SendGuildDataDone(object data)
	{
	}

	void _JSONPG_StoC_GuildSync_Value(object data)
	{
		JSONPG_StoC_GuildSync_Value msg = data as JSONPG_StoC_GuildSync_Value;
		
		// Passed unchanged; the guild system applies the sync.
		Project2App.instance.m_GuildSystem.SyncValueData(msg);
	}

	void _JSONPG_StoC_GuildSync_String(object data)
	{
		JSONPG_StoC_GuildSync_String msg = data as JSONPG_StoC_GuildSync_String;
		
		Project2App.instance.m_GuildSystem.SyncStringData(msg);

	}


	void _JSONPG_StoC_NoticeMercenaryOut(object data)
	{
		JSONPG_StoC_NoticeMercenaryOut msg = data as JSONPG_StoC_NoticeMercenaryOut;

		int targetID = msg.iRoleDBID;
		S_GuildMemberData meData = Project2App.instance.m_GuildSystem.m_MyMemberData;
		
		// The new claimable count is the cached m_MyMemberData value plus one, so 3 becomes 4. It
		// is written back under the player's role ID.
		Project2App.instance.m_GuildSystem.UpdateGuildMemberMcBonus_Can(Project2App.instance.roleSystem.m_PlayerRoleData.roleDBID, meData.mcBonus_Can + 1);
		// The reward panel is refreshed only when the menu singleton is awake and its mercenary
		// panel is active in the hierarchy.
		if (Singleton<GUIGuildMenu>.m_IsAwake)
		{
			if (Singleton<GUIGuildMenu>.instance.m_GuildMercenary.gameObject.activeInHierarchy)
			{
				Singleton<GUIGuildMenu>.instance.m_GuildMercenary.RefreshRewardInfo();
			}
		}
		
		// The name shown is looked up in the member list of the player's own guild by
		// msg.iRoleDBID.
		S_GuildMemberData targetData = Project2App.instance.m_GuildSystem.GetMemberData(Project2App.instance.m_GuildSystem.m_MyGuildData.guildDBID, targetID);
		
		string content = string.Format(GameDataDB.StrID(3574), targetData.roleName);
		S_GuildMessageData guildMessageData = new S_GuildMessageData();
		guildMessageData.content = content;
		// The entry is built on the client, so it gets role ID 0 and the current UTC time instead
		// of values from the server.
		guildMessageData.roleDBID = 0;
		guildMessageData.CreateTime = System.DateTime.UtcNow;

		Project2App.instance.m_ChannelSystem.AddGuildMessage(guildMessageData);
		
		if (Singleton<GUIGuildChannel>.m_IsAwake)
		{
			Singleton<GUIGuildChannel>.instance.AddGuildMessage(guildMessageData);
		}
	}

    void _JSONPG_StoC_GuildSimpleData(object data)
    {
        JSONPG_StoC_GuildSimpleData msg = data as JSONPG_StoC_GuildSimpleData;

        // 把公會資料放在App Service的臨時變數中
        // 由拜訪系統處理

        if (Project2App.instance.m_VisitSystem.BeginReciveDataFlag)
        {
            Project2App.instance.m_VisitSystem.GuildName = msg.strGuildName;
            Project2App.instance.m_VisitSystem.GuildIcon1 = msg.iIcon1;
            Project2App.instance.m_VisitSystem.GuildIcon2 = msg.iIcon2;
            Project2App.instance.m_VisitSystem.GuildIcon3 = msg.iIcon3;
        }
    }

	// c to s
	// ---------------------------
	static public bool FindGuild(uint guildPublicID)
	{
		// Request methods return true once the packet is handed to VeldavelServerService. The
		// reply comes later through the matching result handler registered above.
		JSONPG_CtoS_FindGuild msg = new JSONPG_CtoS_FindGuild();
		msg.uiGuildPublicID = guildPublicID;
		// 伺服器全域的公會搜尋
		VeldavelServerService.send(msg);
		
		return true;
	}
	
	static public bool GetGuildList()
	{
		JSONPG_CtoS_GetGuildList msg = new JSONPG_CtoS_GetGuildList();
		VeldavelServerService.send(msg);
		return true;
	}

	static public bool GetGuildMemberData(int guildDBID)
	{
		JSONPG_CtoS_GetGuildMemberData msg = new JSONPG_CtoS_GetGuildMemberData();
		msg.iGuildDBID = guildDBID;
		
		VeldavelServerService.send(msg);
		
		return true;
	}

	/// <summary>
	/// Returns false without sending when the role already has a guild ID above zero or has no
	/// guild function building. Both checks show only a debug message box.
	/// </summary>
	static public bool CreateGuild(S_GuildBaseData guildBaseData)
	{
		// 創建公會只有一次機會
		if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.guildDBID > 0) 
		{
			Singleton<GUIMessageBox>.instance.DebugShow("已有公會", "JSONPG_CtoS_CreateGuild Failed!");
			return false;
		}
		// check 公會 building
		S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Guild);
		if (buildingData == null)
		{
			//玩家未建立公會館
			Singleton<GUIMessageBox>.instance.DebugShow("無法取得公會建築資料", "JSONPG_CtoS_CreateGuild Failed!");
			return false;
		}
		
		JSONPG_CtoS_CreateGuild msg = new JSONPG_CtoS_CreateGuild();
		msg.strGuildName = guildBaseData.guildName;
		// Guild flags are packed into one integer, the inverse of IntToBit in the base-data
		// handler.
		msg.iGuildFlagValue = FlagConvertor.BitToInt<S_GuildFlag>(guildBaseData.guildFlag);
		msg.strSlogan = guildBaseData.slogan;
		msg.iIcon1 = guildBaseData.icon1;
		msg.iIcon2 = guildBaseData.icon2;
		msg.iIcon3 = guildBaseData.icon3;
		msg.iJoinLimit_PvpExp = guildBaseData.joinLimit_PvpExp;
		
		// The item-mall transfer is armed right after sending; the create-result handler logs it
		// with LogItemMallPointTransfer(2405) only on success.
		VeldavelServerService.send(msg);
        // 設定點卷流程 請看SetItemMallPointTransfer()的描述
        Singleton<GUIWaitServerResponse>.instance.SetItemMallPointTransfer();
		return true;
	}

	static public bool JoinGuild(int guildDBID)
	{
		if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.guildDBID > 0) 
		{
			Singleton<GUIMessageBox>.instance.DebugShow("已有公會", "JSONPG_CtoS_JoinGuild Failed!");
			return false;
		}
		// The cooldown is compared against UTC now after Mit2DUtility.DateTimeAddCorrectionTime.
		// Joining is refused while joinGuildCD is still later than that corrected time.
		System.DateTime temp = System.DateTime.UtcNow;
		temp = Mit2DUtility.DateTimeAddCorrectionTime(temp);
		if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.joinGuildCD > temp)
		{
			Singleton<GUIMessageBox>.instance.DebugShow("冰卻時間尚未結束", "JSONPG_CtoS_JoinGuild Failed!");
			return false;
		}
		// check 公會 building
		S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Guild);
		// The same building check as CreateGuild; a role without the guild building cannot send
		// the join request.
		if (buildingData == null)
		{
			//玩家未建立公會館
			Singleton<GUIMessageBox>.instance.DebugShow("無法取得公會建築資料", "JSONPG_CtoS_JoinGuild Failed!");
			return false;
		}	

		JSONPG_CtoS_JoinGuild msg = new JSONPG_CtoS_JoinGuild();
		msg.iGuildDBID = guildDBID;
		VeldavelServerService.send(msg);
		return true;
	}

	static public bool LeaveGuild(int targetRoleDBID)
	{
		// Passing the player's own role ID leaves the guild, and another member's ID asks the
		// server to remove that member. The result handler tells the two cases apart the same way.
		JSONPG_CtoS_LeaveGuild msg = new JSONPG_CtoS_LeaveGuild();
		msg.iTargetRoleDBID = targetRoleDBID;
		VeldavelServerService.send(msg);
		return true;
	}

	static public bool DismissGuild()
	{
		JSONPG_CtoS_DismissGuild msg = new JSONPG_CtoS_DismissGuild();

		VeldavelServerService.send(msg);

		return true;
	}

	static public bool SetMemberTitle(int targetRoleDBID, Enum_MemberTitle title)
	{
		// Changing the player's own title is refused locally and nothing is sent.
		if (targetRoleDBID == Project2App.instance.roleSystem.GetRoleData().roleDBID)
		{
			Singleton<GUIMessageBox>.instance.DebugShow("對象錯誤", "JSONPG_CtoS_SetMemberTitle Failed!");
			return false;
		}
		
		JSONPG_CtoS_SetMemberTitle msg = new JSONPG_CtoS_SetMemberTitle();
		msg.iTargetRoleDBID = targetRoleDBID;
		msg.emTitle = title;

		VeldavelServerService.send(msg);
		return true;
	}

	static public bool ModifySetting(S_GuildFlag flagValue, string slogan, int icon1, int icon2, int icon3, int joinLimit_PvpExp)
	{
		// Requires the packed flags and all three icons to be non-negative and the join limit to
		// be between 0 and 99999 inclusive. For example, 100000 or -1 returns false without
		// sending. The flag struct is packed a second time below for the packet.
		if (FlagConvertor.BitToInt<S_GuildFlag>(flagValue) < 0 || icon1 < 0 || icon2 < 0 || icon3 < 0 ||
			joinLimit_PvpExp < 0 || joinLimit_PvpExp > 99999)
		{
			Singleton<GUIMessageBox>.instance.DebugShow("參數錯誤", "JSONPG_CtoS_ModifySetting Failed!");
			return false;
		}
		
		JSONPG_CtoS_ModifySetting msg = new JSONPG_CtoS_ModifySetting();
		msg.iFlagValue = FlagConvertor.BitToInt<S_GuildFlag>(flagValue);
		msg.strSlogan = slogan;
		msg.iIcon1 = icon1;
		msg.iIcon2 = icon2;
		msg.iIcon3 = icon3;
		msg.iJoinLimit_PvpExp = joinLimit_PvpExp;
		VeldavelServerService.send(msg);
		return true;
	}

	static public bool SendGuildMsg(string content)
	{
		JSONPG_CtoS_SendGuildMsg msg = new JSONPG_CtoS_SendGuildMsg();
		msg.strContent = content;
		VeldavelServerService.send(msg);
		
		return true;
	}

	static public bool SetupMercenaryOut(int guid)
	{
		JSONPG_CtoS_SetupMercenaryOut msg = new JSONPG_CtoS_SetupMercenaryOut();
		msg.iGUID = guid;
		VeldavelServerService.send(msg);
		return true;
	}
	
	static public bool HireMercenary(int fromRoleDBID, int pos)
	{
		// Hiring one's own mercenary is refused locally.
		if (fromRoleDBID == Project2App.instance.roleSystem.GetRoleData().roleDBID)
		{
			Singleton<GUIMessageBox>.instance.DebugShow("借出者不可是自己", "JSONPG_CtoS_HireMercenary Failed!");
			return false;
		}
		
		// 計算費用
		MercenaryData toHireMercenary = Project2App.instance.m_GuildSystem.GetMercenaryData(fromRoleDBID);
		if (toHireMercenary == null)
		{
			// Returns silently when the guild system has no mercenary for this role.
			return false;
		}
		
		
		S_Citizen_Tmp citizenTmp = GameDataDB.CitizenDB.GetData(toHireMercenary.tmpID);
		if (citizenTmp == null)
		{
			Debug.Log("找不到居民的樣板資料，TemplateID: " + toHireMercenary.tmpID);
			return false;
		}
		int fee = Project2App.instance.m_GuildSystem.CalMercenaryFee(citizenTmp.StarLV, toHireMercenary.normalLV);
		
		if (fee <= 0)
		{
			Singleton<GUIMessageBox>.instance.DebugShow("費用計算錯誤", "JSONPG_CtoS_HireMercenary Failed!");
			return false;
		}
		
		JSONPG_CtoS_HireMercenary msg = new JSONPG_CtoS_HireMercenary();
		msg.iFromRoleDBID = fromRoleDBID;
		msg.iPos = pos;
		msg.iFee = fee;
		
		// The computed fee travels in iFee. After sending, the item-mall transfer is armed for the
		// success log in the hire-result handler.
		VeldavelServerService.send(msg);
        // 設定點卷流程 請看SetItemMallPointTransfer()的描述
        Singleton<GUIWaitServerResponse>.instance.SetItemMallPointTransfer();
		return true;
	}
	
	// 暫時未用到
	static public bool SetMercenaryPos(int orgPos, int newPos)
	{
		JSONPG_CtoS_SetMercenaryPos msg = new JSONPG_CtoS_SetMercenaryPos();
		msg.iOrgPos = orgPos;
		msg.iNewPos = newPos;
		VeldavelServerService.send(msg);
		
		return true;
	}

	static public bool GetMercenaryBonus()
	{

		// Carries no fields besides PKID; on success the server reply makes the mercenary panel
		// refresh its reward info.
		JSONPG_CtoS_GetMercenaryBonus msg = new JSONPG_CtoS_GetMercenaryBonus();
		
		VeldavelServerService.send(msg);
		
		return true;

	}
}
