/*
 * Sends quest requests to the server and handles the server's replies. The static methods check a
 * quest slot in the local role data, then send a reward, refresh or update request. The listeners
 * registered in initServerHandler receive the matching results. Every result handler first closes
 * the wait-for-response panel. A failed reward or refresh shows a message box with the numeric
 * result code; a success updates the mission list menu if it is shown and opens the first citizen
 * dialogue. A request method returns false without sending when a local check fails, so callers
 * can tell whether a reply is expected.
 */
using GameFramework;
using UnityEngine;

public class JsonSlot_Quest : BaseHandler
{
    //-------------------------------------------------------------------

    public JsonSlot_Quest(NetGameApplication gameApplication) : base(gameApplication) {
    }

    //-------------------------------------------------------------------

    protected override void initServerHandler()
    {
        // Each registration binds a packet ID to the type the payload is read as and to the
        // handler that receives it as object; every handler below casts back to that same type.
        registerServerListener(PacketID.ENUM_JSONPG_StoC_GetQuestRewardResult, typeof(JSONPG_StoC_GetQuestRewardResult), _JSONPG_StoC_GetQuestRewardResult);
		registerServerListener(PacketID.ENUM_JSONPG_StoC_RefreshDailyRandomQuestResult, typeof(JSONPG_StoC_RefreshDailyRandomQuestResult), _JSONPG_StoC_RefreshDailyRandomQuestResult);
		registerServerListener(PacketID.ENUM_JSONPG_StoC_UpdateQuestDataResult, typeof(JSONPG_StoC_UpdateQuestDataResult), _JSONPG_StoC_UpdateQuestDataResult);
	}


    //-------------------------------------------------------------------

    private void _JSONPG_StoC_GetQuestRewardResult(object data)
    {
        JSONPG_StoC_GetQuestRewardResult rep = data as JSONPG_StoC_GetQuestRewardResult;
		
		// The panel is closed before the result is checked, so it goes away on failure as well as
		// on success.
		Singleton<GUIWaitServerResponse>.instance.CloseEX();
        
		if( rep.emResult != ENUM_GetQuestRewardResult.ENUM_GetQuestRewardRs_Success )
        {
			// The message is the text for ID 7181 followed by the 7106 text formatted with the
			// result code as an int; a code of 3 puts 3 into that format's {0} placeholder.
			string debugText = GameDataDB.StrID(7181) + string.Format(GameDataDB.StrID(7106), (int)rep.emResult );

			Singleton<GUIMessageBox>.instance.Show( debugText, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK );
			// Returning here skips the citizen dialogue at the end, so that dialogue runs only on
			// success.
			return;
        }
		else
		{
			if(Singleton<GUIMissionListMenu>.instance.gameObject.activeInHierarchy)
			{
				// Only one list is told about the reward: the main mission list if its scroll area
				// is active, otherwise the daily list. If neither scroll area is active, no list
				// is updated.
				if(Singleton<GUIMissionListMenu>.instance.m_MissionDynamicListController.m_ScrollableArea.gameObject.activeInHierarchy)
					Singleton<GUIMissionListMenu>.instance.m_MissionDynamicListController.GetRewardSuccess();
				else if(Singleton<GUIMissionListMenu>.instance.m_DailyMissionDynamicListController.m_ScrollableArea.gameObject.activeInHierarchy)
					Singleton<GUIMissionListMenu>.instance.m_DailyMissionDynamicListController.GetRewardSuccess();
			}
		}

        // This line runs on every success, whether or not the mission list menu is open.
        Singleton<GUIDialogue>.instance.ShowFirstCitizenDialogue();
    }


	//-------------------------------------------------------------------
	
	private void _JSONPG_StoC_RefreshDailyRandomQuestResult(object data)
	{
		JSONPG_StoC_RefreshDailyRandomQuestResult rep = data as JSONPG_StoC_RefreshDailyRandomQuestResult;
		
		Singleton<GUIWaitServerResponse>.instance.CloseEX();
		
		if( rep.emResult != ENUM_RefreshDailyRandomQuestResult.ENUM_RefreshDRQuestRs_Success )
		{
			string debugText = GameDataDB.StrID(7182) + string.Format(GameDataDB.StrID(7106), (int)rep.emResult );

			Singleton<GUIMessageBox>.instance.Show( debugText, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK );
		}
		else
		{
            // The dialogue opens before the list update, which is the reverse of the order in the
            // reward handler.
            Singleton<GUIDialogue>.instance.ShowFirstCitizenDialogue();
            
            if(Singleton<GUIMissionListMenu>.instance.gameObject.activeInHierarchy)
			{
				// The refreshed mission is in the daily list.
				Singleton<GUIMissionListMenu>.instance.m_DailyMissionDynamicListController.RemoveQuest();
			}
		}
	}

	
	//-------------------------------------------------------------------

	private void _JSONPG_StoC_UpdateQuestDataResult(object data)
	{
		JSONPG_StoC_UpdateQuestDataResult rep = data as JSONPG_StoC_UpdateQuestDataResult;
		
		// This handler only closes the panel; it does not inspect the reply's result.
		Singleton<GUIWaitServerResponse>.instance.CloseEX();
	}


	//-------------------------------------------------------------------
	public static bool GetQuestReward( int pos )
	{
		S_QuestData temp = null;
		// TryGetValue leaves temp null when the role has no quest at pos, and the next check turns
		// that into a false return.
		Project2App.instance.roleSystem.GetRoleData().questData.TryGetValue(pos, out temp);

		if( temp == null )
		{
			Singleton<GUIMessageBox>.instance.DebugShow("無法取得任務資料", "JSONPG_CtoS_GetQuestReward Failed!", ENUM_MessageBoxType.OK);
			return false;
		}

        // check state
        S_Quest_Tmp quest_tmp = GameDataDB.QuestDB.GetData(temp.tmpID);
		if( quest_tmp == null )
		{
			Singleton<GUIMessageBox>.instance.DebugShow("無法取得任務樣版", "JSONPG_CtoS_GetQuestReward Failed!", ENUM_MessageBoxType.OK);
			return false;
		}

        // Only a quest in the Finish state can claim its reward; any other state stops the request
        // before anything is sent.
        if( temp.state != ENUM_QuestState.ENUM_QuestState_Finish )
		{
			Singleton<GUIMessageBox>.instance.DebugShow("任務狀態不正確", "JSONPG_CtoS_GetQuestReward Failed!", ENUM_MessageBoxType.OK);
			return false;
        }
        
        JSONPG_CtoS_GetQuestReward req = new JSONPG_CtoS_GetQuestReward();
        req.iPos = pos;
        // The server's reply arrives at _JSONPG_StoC_GetQuestRewardResult.
        SwdServerService.send(req);
		return true;
	}

	//-------------------------------------------------------------------
	public static bool RefreshDailyRandomQuest( int pos )
	{
		S_QuestData temp = null;
		Project2App.instance.roleSystem.GetRoleData().questData.TryGetValue(pos, out temp);
		
		if( temp == null )
		{
			Singleton<GUIMessageBox>.instance.DebugShow("無法取得任務資料", "JSONPG_CtoS_RefreshDailyRandomQuest Failed!", ENUM_MessageBoxType.OK);
			return false;
		}
		
		S_Quest_Tmp quest_tmp = GameDataDB.QuestDB.GetData(temp.tmpID);
		if( quest_tmp == null )
		{
			Singleton<GUIMessageBox>.instance.DebugShow("無法取得任務樣版", "JSONPG_CtoS_RefreshDailyRandomQuest Failed!", ENUM_MessageBoxType.OK);
			return false;
		}
		
		// Unlike the reward request, this does not check the quest state. Only quests whose
		// template type is DailyRandom can be refreshed.
		if( quest_tmp.QuestType != ENUM_QuestType.ENUM_QuestType_DailyRandom )
		{
			Singleton<GUIMessageBox>.instance.DebugShow("任務類型不正確", "JSONPG_CtoS_RefreshDailyRandomQuest Failed!", ENUM_MessageBoxType.OK);
			return false;
		}
        
		JSONPG_CtoS_RefreshDailyRandomQuest req = new JSONPG_CtoS_RefreshDailyRandomQuest();
		req.iPos = pos;
		SwdServerService.send(req);
		return true;
	}


	//-------------------------------------------------------------------
	public static bool UpdateQuestData( int pos, int progress, ENUM_QuestState state )
	{
		// There is no lookup or validation here: the values go to the server as given, and the
		// method always returns true.
		JSONPG_CtoS_UpdateQuestData req = new JSONPG_CtoS_UpdateQuestData();
		req.iPos = pos;
		req.iProgress = progress;
		req.emState = state;
		
		SwdServerService.send(req);
		return true;
	}



}
