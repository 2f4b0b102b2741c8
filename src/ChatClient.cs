/*
 * Chat-server client that turns socket callbacks into asynchronous messages on the message
 * service, handled by listeners registered in the constructor. Connect and connection-lost events
 * are posted to empty handlers. Received bytes are copied and handed to
 * SwdServerService.ReceiveServerDataHandler when the message is handled. Errors only reach the
 * base class logging.
 */
using GameFramework;
using AlvaVia;
using SDAutoMakeSys;
using System;
using UnityEngine;
using clientlogin = JsonSlot_ClientLogin;
using JsonClassLib;
public class ChatClient : BaseClient
{
    public ChatClient(IMessageService pMessageService) : 
        base(pMessageService)
    {
        m_MessageService.RegisterListener(ENUM_MessageID.CHATSERVER_CONNECTED_SUCCESS_EVENT, Handle_ConnectHandler);
        m_MessageService.RegisterListener(ENUM_MessageID.CHATSERVER_CONNECTION_LOST_EVENT, Handle_ConnectLoseHandler);
        m_MessageService.RegisterListener(ENUM_MessageID.CHATSERVER_RECEIVED_DATA_EVENT, Handle_ReceiveServerDataHandler);
    }

    #region Receiving data from server
    protected override void OnConnection()
    {
        base.OnConnection();
        OnLogEvent("OnConnectionChatServer");

        ServerMessage message = new ServerMessage(ENUM_MessageID.CHATSERVER_CONNECTED_SUCCESS_EVENT, this, null);
        m_MessageService.SendAsynMessage(message);
    }

    void Handle_ConnectHandler(Message m)
    {
    }

    protected override void OnConnectionLost(String message)
    {
        base.OnConnectionLost(message);
        ServerMessage msg = new ServerMessage(ENUM_MessageID.CHATSERVER_CONNECTION_LOST_EVENT, this, message);
        m_MessageService.SendAsynMessage(msg);
    }

    void Handle_ConnectLoseHandler(Message m)
    {
    }

    protected override void OnReceiveServerData(byte[] dataBuf)
    {
        Int32 dataBufLength = dataBuf.Length;

        // Copies the payload into a new array so the queued message keeps its own bytes,
        // independent of later changes to dataBuf.
        Byte[] buffer = new Byte[dataBufLength];
        for (Int32 i = 0; i < dataBufLength; ++i)
        {
            buffer[i] = dataBuf[i];
        }

        ServerMessage message = new ServerMessage(ENUM_MessageID.CHATSERVER_RECEIVED_DATA_EVENT, this, buffer);
        m_MessageService.SendAsynMessage(message);
    }

    void Handle_ReceiveServerDataHandler(Message m)
    {
        // The cast relies on this event being posted as a ServerMessage holding the byte array, as
        // OnReceiveServerData does.
        ServerMessage message = m as ServerMessage;
        SwdServerService.ReceiveServerDataHandler(message.data);
    }
    #endregion
}
