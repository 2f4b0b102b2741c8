/*
 * Handles four server packet types and sends GM commands. initServerHandler registers each handler
 * with the type its packet is decoded into, and each handler casts its data and ignores anything
 * of another type. The server-time packet sets Project2App.CorrectionTime, which the bulletin and
 * world-chat handlers add to UTC now to stamp messages. Bulletins and world-chat messages both go
 * through AddZoneMessage, while fixed messages go to the broadcast marquee.
 */
using System;
using UnityEngine;
using GameFramework;

/// <summary>
/// 系統指令: 送出 GM 指令，處理伺服器時間、系統訊息、固定系統訊息 (跑馬燈) 與世界頻道訊息。
/// 封包類別在 JSONPacket_CS.cs。
/// </summary>
public class JsonSlot_SystemCmd : BaseHandler
{
	public JsonSlot_SystemCmd(NetGameApplication gameApplication)
		: base(gameApplication)
	{
	}

	protected override void initServerHandler()
	{
		registerServerListener(PacketID.ENUM_JSONPG_StoC_ServerNowTime, typeof(JSONPG_StoC_ServerNowTime), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_ServerNowTime));
		registerServerListener(PacketID.ENUM_JSONPG_StoC_SystemMsg, typeof(JSONPG_StoC_SystemMsg), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_SystemMsg));
		registerServerListener(PacketID.ENUM_JSONPG_StoC_FixSystemMsg, typeof(JSONPG_StoC_FixSystemMsg), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_FixSystemMsg));
		registerServerListener(PacketID.ENUM_JSONPG_StoC_ZoneMsg, typeof(JSONPG_StoC_ZoneMsg), new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_ZoneMsg));
	}

	/// <summary>
	/// [JSONPG_StoC_ServerNowTime] 伺服器現在時間 (UTC 秒)，更新本地與伺服器的時間差
	/// </summary>
	private void _JSONPG_StoC_ServerNowTime(object data)
	{
		JSONPG_StoC_ServerNowTime jsonOB = data as JSONPG_StoC_ServerNowTime;
		if (jsonOB == null)
			return;

		// Example: iNowTime 100 is 100 seconds after the epoch. If the device's UTC clock is 5
		// seconds ahead of the server, CorrectionTime comes out as -5 seconds, and UtcNow plus
		// that value gives server time.
		DateTime serverNow = new DateTime(1970, 1, 1).AddSeconds(jsonOB.iNowTime);
		Project2App.instance.CorrectionTime = serverNow - DateTime.UtcNow;
	}

	/// <summary>
	/// [JSONPG_StoC_SystemMsg] 系統訊息: debug 記錄、debug 視窗或公告 (放到世界頻道)
	/// </summary>
	private void _JSONPG_StoC_SystemMsg(object data)
	{
		JSONPG_StoC_SystemMsg jsonOB = data as JSONPG_StoC_SystemMsg;
		if (jsonOB == null)
			return;

		// Message types other than these three are ignored.
		switch (jsonOB.emType)
		{
			case ENUM_SystemMsgType.ENUM_SystemMsg_Debug_Log:
				Debug.Log("[SystemMsg] " + jsonOB.SystemMsg);
				break;
			case ENUM_SystemMsgType.ENUM_SystemMsg_Debug_MessageBox:
				Debug.LogWarning("[SystemMsg] " + jsonOB.SystemMsg);
				Singleton<GUIMessageBox>.instance.Show(jsonOB.SystemMsg, "System", ENUM_MessageBoxType.OK);
				break;
			case ENUM_SystemMsgType.ENUM_SystemMsg_Bulletin:
				S_ZoneMessageData message = new S_ZoneMessageData();
				message.roleDBID = 0;
				message.roleName = "System";
				// Stamped with server-corrected time, because the packet carries no send time.
				message.CreateTime = DateTime.UtcNow + Project2App.instance.CorrectionTime;
				message.content = jsonOB.SystemMsg;
				AddZoneMessage(message);
				break;
		}
	}

	/// <summary>
	/// [JSONPG_StoC_FixSystemMsg] 固定系統訊息: 以伺服器給的字串組成，放到跑馬燈
	/// </summary>
	private void _JSONPG_StoC_FixSystemMsg(object data)
	{
		JSONPG_StoC_FixSystemMsg jsonOB = data as JSONPG_StoC_FixSystemMsg;
		if (jsonOB == null)
			return;

		string message = JoinText(jsonOB.str1, jsonOB.str2, jsonOB.str3);
		// JoinText drops null or empty parts, so when all three are empty the result is an empty
		// string and nothing is shown.
		if (message.Length == 0)
			return;

		Singleton<BroadcastMessage>.instance.AddMessage(message, jsonOB.emType);
	}

	/// <summary>
	/// [JSONPG_StoC_ZoneMsg] 世界頻道訊息
	/// </summary>
	private void _JSONPG_StoC_ZoneMsg(object data)
	{
		JSONPG_StoC_ZoneMsg jsonOB = data as JSONPG_StoC_ZoneMsg;
		if (jsonOB == null)
			return;

		S_ZoneMessageData message = new S_ZoneMessageData();
		message.roleDBID = jsonOB.iRoleDBID;
		message.roleName = jsonOB.strRoleName;
		DateTime sendTime;
		// A SendTime that is null or cannot be parsed falls back to the server-corrected current
		// time.
		if (!DateTime.TryParse(jsonOB.SendTime, out sendTime))
		{
			sendTime = DateTime.UtcNow + Project2App.instance.CorrectionTime;
		}
		message.CreateTime = sendTime;
		message.content = jsonOB.strContent;
		AddZoneMessage(message);
	}

	// 世界頻道訊息存入 ChannelSystem，頻道介面已建立時也加到介面上
	private static void AddZoneMessage(S_ZoneMessageData message)
	{
		Project2App.instance.m_ChannelSystem.AddZoneMessage(message);
		// The ChannelSystem always keeps the message; the guild channel GUI gets it only if it has
		// already woken.
		if (Singleton<GUIGuildChannel>.m_IsAwake)
		{
			Singleton<GUIGuildChannel>.instance.AddZoneMessage(message);
		}
	}

	private static string JoinText(params string[] parts)
	{
		string text = string.Empty;
		// Non-empty parts are joined with single spaces: ("A", null, "B") gives "A B".
		for (int i = 0; i < parts.Length; i++)
		{
			if (string.IsNullOrEmpty(parts[i]))
				continue;
			if (text.Length > 0)
				text += " ";
			text += parts[i];
		}
		return text;
	}

	#region Json send function

	/// <summary>
	/// [JSONPG_CtoS_GMCommand] 送出 GM 指令 (含開頭的 "/")
	/// </summary>
	public static void SendGMCommand(string command)
	{
		JSONPG_CtoS_GMCommand req = new JSONPG_CtoS_GMCommand();
		// The command text goes out unchanged; no slash is added here.
		req.CMCommand = command;
		SwdServerService.send(req);
	}

	#endregion
}
