/*
 * Handles generic server notices and sends generic two-parameter packets. initServerHandler binds
 * three packet IDs to their payload types and handlers. Every handler closes the wait-for-server
 * panel. The two message-box handlers first show text looked up in the string table by ID.
 * SendSimplePacket lets any caller send, under any packet ID, a request that needs at most two
 * integers.
 */
using GameFramework;
using UnityEngine;

public class JsonSlot_Common : BaseHandler
{	
	public JsonSlot_Common(NetGameApplication gameApplication):base(gameApplication)
	{
		
	}
	
	protected override void initServerHandler()
	{
		registerServerListener(PacketID.ENUM_JSONPG_StoC_SimpleMsgBox, typeof(JSONPG_StoC_SimpleMsgBox),_JSONPG_StoC_SimpleMsgBox);	
		registerServerListener(PacketID.ENUM_JSONPG_StoC_SimpleErrorMsgBox, typeof(JSONPG_StoC_SimpleErrorMsgBox),_JSONPG_StoC_SimpleErrorMsgBox);	
		registerServerListener(PacketID.ENUM_JSONPG_StoC_CloseWaitPanel, typeof(JSONPG_SimplePacketData),_JSONPG_StoC_CloseWaitPanel);	
	}

	private void _JSONPG_StoC_SimpleMsgBox(object data)
	{
		JSONPG_StoC_SimpleMsgBox pkData = data as JSONPG_StoC_SimpleMsgBox;
		Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(pkData.iMsgID),GameDataDB.StrID(pkData.iCaption));
		Singleton<GUIWaitServerResponse>.instance.CloseEX();
	}
	private void _JSONPG_StoC_SimpleErrorMsgBox(object data)
	{
		JSONPG_StoC_SimpleErrorMsgBox pkData = data as JSONPG_StoC_SimpleErrorMsgBox;
		// Appends the error code through format string 7106, which fills that string's first
		// placeholder, so an iErrorID of 12 is shown as 12. The caption comes from string 7101.
		string msg = GameDataDB.StrID(pkData.iMsgID)+string.Format(GameDataDB.StrID(7106),pkData.iErrorID);
		Singleton<GUIMessageBox>.instance.Show(msg,GameDataDB.StrID(7101));
		Singleton<GUIWaitServerResponse>.instance.CloseEX();
	}
	private void _JSONPG_StoC_CloseWaitPanel(object data)
	{
		Singleton<GUIWaitServerResponse>.instance.CloseEX();
	}
	
	/// <summary>
	/// Parameters the caller leaves out are sent as 0.
	/// </summary>
	public static void SendSimplePacket(PacketID PKID, int param1 = 0,int param2 = 0)
	{
		JSONPG_SimplePacketData pkData = new JSONPG_SimplePacketData();
		pkData.PKID = (int)PKID;
		pkData.iParam1 = param1;
		pkData.iParam2 = param2;
		SwdServerService.send(pkData);
	}
}
