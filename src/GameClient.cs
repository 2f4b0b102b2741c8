/*
 * Game-server client that logs in once the socket connects and moves the game to a disconnect
 * state when the link drops or fails. Each socket callback posts an asynchronous message, and a
 * listener registered in the constructor does the work. On connect it sends a login with the MD5
 * of name and password, the SID and world ID, and the latest combat record time. On loss or error
 * it sets Project2App's disconnect type and switches state. SetNameAndPassword must be called
 * before the connection succeeds, since the login reads those fields.
 */
using GameFramework;
using AlvaVia;
using SDAutoMakeSys;
using System;
using UnityEngine;
using clientlogin = JsonSlot_ClientLogin;

public class GameClient : BaseClient
{

    private String m_Name;
    private String m_Password;
    private String m_SID;
    private Int32 m_WorldID;
    /// <summary>
    /// Set on the first handled loss and cleared in OnConnection, so repeated loss messages for one
    /// disconnect act only once.
    /// </summary>
    private Boolean m_bDisconnected;

    public GameClient(IMessageService pMessageService) : 
        base(pMessageService)
    {
        m_MessageService.RegisterListener(ENUM_MessageID.GAMESERVER_CONNECTED_SUCCESS_EVENT, Handle_ConnectHandler);
        m_MessageService.RegisterListener(ENUM_MessageID.GAMESERVER_CONNECTION_LOST_EVENT, Handle_GameServerConnectionLose);
        m_MessageService.RegisterListener(ENUM_MessageID.GAMESERVER_IO_ERROR_EVENT, Handle_ConnectErrorHandler);
        m_MessageService.RegisterListener(ENUM_MessageID.GAMESERVER_RECEIVED_DATA_EVENT, Handle_ReceiveServerDataHandler);
    }

    public void SetNameAndPassword(String Name, String Password, String SID, Int32 WorldID)
    {
        m_Name = Name;
        m_Password = Password;
        m_SID = SID;
        m_WorldID = WorldID;
    }

    #region Receiving data from server
    /// <summary>
    /// Adds nothing to base.Connect; credentials must already be set.
    /// </summary>
    public override void Connect()
    {
        base.Connect();
    }

    protected override void OnConnection()
    {
        base.OnConnection();
        m_bDisconnected = false;
        ServerMessage message = new ServerMessage(ENUM_MessageID.GAMESERVER_CONNECTED_SUCCESS_EVENT, this, null);
        m_MessageService.SendAsynMessage(message);
    }

    void Handle_ConnectHandler(Message m)
    {
        // The login carries a digest of name plus password, not m_Password itself.
        String MD5str = GetMD5(m_Name, m_Password);
        
        //////////////////////////////////////////
        DateTime datetime = Project2App.instance.m_CombatHistoryManager.GetLatestDefTime(m_Name);
        clientlogin.LoginToGameServer(m_Name, MD5str, m_SID, m_WorldID, datetime);  // 登入命令也要帶出目前戰鬥記錄時間
        GUILogin.instance.DynamicUpdateLoadingProgressBar(0.2f, 0.0f);
    }

    protected override void OnConnectionLost(String message)
    {
        base.OnConnectionLost(message);
        ServerMessage msg = new ServerMessage(ENUM_MessageID.GAMESERVER_CONNECTION_LOST_EVENT, this, message);
        m_MessageService.SendAsynMessage(msg);
    }

    void Handle_GameServerConnectionLose(Message m)
    {
        if (m_bDisconnected == true) return;

        m_bDisconnected = true;
        GameState state = null;
        state = Project2App.instance.GetCurrentGameState();
        // With no current state nothing happens, though m_bDisconnected stays set until the next
        // connect.
        if (state!=null)
        {
            if (state.name != "LoginState")
			{

                // Outside the login screen, a set DePauseFlag restarts the game instead of showing
                // the disconnect state.
                if (Project2App.instance.DePauseFlag == true)
                {//對換皮的處理
                    Project2App.instance.GameReStart();
                }else{
                // DuplicateLoginFlag is consumed here, so only this disconnect is reported as a
                // duplicate login and the next one as normal.
                if (Project2App.instance.DuplicateLoginFlag == true)
                {
                    Project2App.instance.m_DisconnectType = ENUM_DisconnectType.ENUM_DisconnectType_DuplicateLogin;
                    Project2App.instance.DuplicateLoginFlag = false;  //reset flag
                }
                else
                {
                    Project2App.instance.m_DisconnectType = ENUM_DisconnectType.ENUM_DisconnectType_Normal;
                }
                    Project2App.instance.ChangeStateByLoading("DisconnectState");
                }
            }
			else
			{
                LoginState loginState = Project2App.instance.GetGameStateByName("LoginState") as LoginState;
                // On the login screen a loss only matters after login succeeded; before that the
                // drop is ignored.
                if (loginState != null && loginState.m_IsLoginSucess)
				{
                    if (Project2App.instance.DuplicateLoginFlag == true)
                    {
                        Project2App.instance.m_DisconnectType = ENUM_DisconnectType.ENUM_DisconnectType_DuplicateLogin;
                        Project2App.instance.DuplicateLoginFlag = false;  //reset flag
                    }
                    else
                    {
                        Project2App.instance.m_DisconnectType = ENUM_DisconnectType.ENUM_DisconnectType_Normal;
                    }
					Project2App.instance.ChangeStateByLoading("DisconnectState");
				}
			}
        }
    }

    protected override void OnConnectionError(String message)
    {
        base.OnConnectionError(message);
        Debug.LogWarning(message);
        // A null message becomes empty, so the posted message always carries a string.
        if (message == null)
        {
            message = String.Empty;
        }

        ServerMessage msg = new ServerMessage(ENUM_MessageID.GAMESERVER_IO_ERROR_EVENT, this, message);
        m_MessageService.SendAsynMessage(msg);
    }

    /// <summary>
    /// Posted from OnConnectionError; OnIOError is not overridden here, so IO errors only log.
    /// </summary>
    void Handle_ConnectErrorHandler(Message m)
    {
        // Any connection error is reported as no game server and sends the player to
        // DisconnectState.
        Project2App.instance.m_DisconnectType = ENUM_DisconnectType.ENUM_DisconnectType_NoGameServer;
		Project2App.instance.ChangeStateByLoading("DisconnectState");
    }

    protected override void OnReceiveServerData(byte[] dataBuf)
    {
        Int32 dataBufLength = dataBuf.Length;

        // Copies the payload so the queued message owns its bytes, independent of later changes to
        // dataBuf.
        Byte[] buffer = new Byte[dataBufLength];
        for (Int32 i = 0; i < dataBufLength; ++i)
        {
            buffer[i] = dataBuf[i];
        }

        ServerMessage message = new ServerMessage(ENUM_MessageID.GAMESERVER_RECEIVED_DATA_EVENT, this, buffer);
        m_MessageService.SendAsynMessage(message);
    }

    void Handle_ReceiveServerDataHandler(Message m)
    {
        ServerMessage message = m as ServerMessage;
        SwdServerService.ReceiveServerDataHandler(message.data);
    }
    #endregion

    public String GetGameServerIP()
    {
        return m_HostName;
    }

    public Int32 GetWorldID()
    {
        return m_WorldID;
    }
}
