/*
 * Sends the requests to claim or refresh the slot bonus and handles the claim result. The result
 * handler first closes the wait panel. On failure it shows an error built from string 7202 and
 * stops. On success it marks the returned index as claimed in the role data and in the reward
 * window. Both senders return true whatever happens.
 */
using GameFramework;
using UnityEngine;

public class JsonSlot_SlotBonus : BaseHandler
{
	public JsonSlot_SlotBonus(NetGameApplication gameApplication):base(gameApplication)
	{

	}

	protected override void initServerHandler()
	{
		registerServerListener(PacketID.ENUM_JSONPG_StoC_GetSlotBonusResult, typeof(JSONPG_StoC_GetSlotBonusResult),_JSONPG_StoC_GetSlotBonusResult);
	}

	//收到 領取洗牌獎勵結果
	private void _JSONPG_StoC_GetSlotBonusResult(object data)
	{
		JSONPG_StoC_GetSlotBonusResult pkData = data as JSONPG_StoC_GetSlotBonusResult;

		// Closed before the result check, so the panel goes away on both success and failure.
		Singleton<GUIWaitServerResponse>.instance.CloseEX();
		
		//檢查結果
		if(pkData.emResult != ENUM_GetSlotBonusResult.ENUM_GetSlotBonusRs_Success)
		{
			string msg = string.Empty;
			switch(pkData.emResult)
			{
			case ENUM_GetSlotBonusResult.ENUM_GetSlotBonusRs_ProgressError:
				msg = GameDataDB.StrID(7202);//未知領取錯誤，請重新啟動遊戲
				break;
			default:
				// Any failure other than ProgressError appends the numeric result code through
				// format string 7106, so different codes give different messages.
				msg = GameDataDB.StrID(7202)+string.Format(GameDataDB.StrID(7106), (int)pkData.emResult);
				break;
			}
			Singleton<GUIMessageBox>.instance.Show(msg,GameDataDB.StrID(7101));
            return;
		}

		Project2App.instance.roleSystem.SetRoleSlotBonusData_state(pkData.iIndex);
		Singleton<GUISlotReward>.instance.SetRewardItemGot(pkData.iIndex);
	}
	/// <summary>
	/// 發送請求領取幸運洗牌獎勵封包
	/// </summary>
	/// <returns></returns>
	public static bool GetSlotBonus()
	{
		JSONPG_CtoS_GetSlotBonus pkData = new JSONPG_CtoS_GetSlotBonus();
		SwdServerService.send(pkData);
		return true;
	}
	
	/// <summary>
	/// 發送請求刷新洗牌獎勵封包
	/// </summary>
	/// <returns></returns>
	public static bool RefreshSlotBonus()
	{
		JSONPG_CtoS_RefreshSlotBonus pkData = new JSONPG_CtoS_RefreshSlotBonus();
		SwdServerService.send(pkData);
		return true;
	}
}
