/*
 * Wraps a ServerConnection socket for one named server. The constructor routes all six connection
 * callbacks to virtual methods that log by default, and subclasses override those methods to
 * react. Callers set host, port and poll delay with SetConnectServerInfo before calling Connect.
 * Send, IsConnected and Disconnect forward straight to the connection. GetMD5 gives subclasses a
 * hex digest of account plus password.
 */
using GameFramework;
using AlvaVia;
using SDAutoMakeSys;
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
public class BaseClient
{
    protected String m_ConnectName;
    protected String m_HostName;
    protected Int32 m_Port;
    protected ServerConnection m_ServerConnection;
    protected IMessageService m_MessageService;

    public BaseClient(IMessageService pMessageService)
    {
        m_MessageService = pMessageService;
        m_ServerConnection = new ServerConnection();
        // Callbacks are bound once here, so each event reaches the most-derived override of these
        // virtual methods.
        m_ServerConnection.OnConnection = OnConnection;
        m_ServerConnection.OnConnectionLost = OnConnectionLost;
        m_ServerConnection.OnConnectionError = OnConnectionError;
        m_ServerConnection.OnIOError = OnIOError;
        m_ServerConnection.OnReceiveServerData = OnReceiveServerData;
        m_ServerConnection.OnDebugMessage = OnLogEvent;
    }

    /// <summary>
    /// Only stores the target; nothing connects until Connect, which reads m_HostName and m_Port.
    /// </summary>
    public void SetConnectServerInfo(String ConnectName, String hostName, Int32 port, Int32 delay)
    {
        m_ConnectName = ConnectName;
        m_HostName = hostName;
        m_Port = port;
        m_ServerConnection.SetSocketPollDelay(delay);
        if (Debug.isDebugBuild == true)
        {
            Debug.Log(m_ConnectName + "設定登入Server:IP[" + hostName + "] Port[" + port + "]");
        }
    }

    public virtual void Connect()
    {
        m_ServerConnection.Connect(m_HostName, m_Port, true);
    }

    public void Disconnect()
    {
        m_ServerConnection.Disconnect();
    }

    public Boolean IsConnected()
    {
        return m_ServerConnection.IsConnected();
    }

    public void Send(byte[] bodyBuffer)
    {
        m_ServerConnection.Send(bodyBuffer);
    }

    /// <summary>
    /// Hashes account and password joined and encoded with Encoding.Default, then appends each of
    /// the 16 MD5 bytes as two lowercase hex digits, giving 32 characters; e.g. a byte of 10 adds
    /// "0a".
    /// </summary>
    protected String GetMD5(String Account, String Password)
    {
        String str = Account + Password;
        Byte[] Strbyte = Encoding.Default.GetBytes(str);
        MD5 md5 = MD5.Create();
        Byte[] result = md5.ComputeHash(Strbyte);
        String buffer = string.Empty;
        foreach (Byte b in result)
        {
            buffer += b.ToString("x2");
        }
        return buffer;
    }

    protected virtual void OnConnection()
    {
        Debug.Log(m_ConnectName + "連線成功");
    }

    protected virtual void OnConnectionLost(String message)
    {
        Debug.Log(m_ConnectName + "連線失敗:" + message);
    }

    protected virtual void OnConnectionError(String message)
    {
        Debug.Log(m_ConnectName + "發生錯誤:" + message);
    }

    protected virtual void OnIOError(String message)
    {
        Debug.Log(m_ConnectName + "發生IO錯誤:" + message);
    }

    protected virtual void OnReceiveServerData(byte[] dataBuf)
    {
        Debug.LogWarning(m_ConnectName + "是BaseClient的子類別,需要實作OnReceiveServerData函式");
    }

    protected virtual void OnLogEvent(String msgStr)
    {
        Debug.Log(m_ConnectName + " OnLogEvent:" + msgStr);
    }

}
