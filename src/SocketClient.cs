/*
 * Wraps a ServerConnection for a plain-text policy exchange: it sends ASCII strings and collects
 * the reply into one byte buffer. Each connection callback is re-posted as an asynchronous
 * policy-server message, and the listeners registered here handle those messages. A connected
 * event empties the buffer, and each received-data event appends a copy of the bytes. The
 * connection-lost event decodes the whole buffer as UTF-8 and logs it as the server list.
 */
using UnityEngine;
using System;
using GameFramework;
using System.Text;

/// <summary>
/// Socket連線類別
/// </summary>
public class SocketClient
{
	private IMessageService m_MessageService;

	ServerConnection m_ServerConnection = new ServerConnection();

	/// <summary>
	/// Holds all bytes received since the last connect. It starts empty so the append in
	/// MsgHandle_RecvPolicyData never sees null.
	/// </summary>
	private byte[] m_ServerListBuff = new byte[0];

	public SocketClient( IMessageService pMessageService )
	{
		// Every ServerConnection callback is redirected to a method here, which posts a message
		// instead of handling the event inline.
		m_ServerConnection.OnConnection			= OnConnectionServer;
		m_ServerConnection.OnConnectionLost		= OnConnectionLostServer;
		m_ServerConnection.OnConnectionError	= OnConnectionErrorServer;
		m_ServerConnection.OnIOError			= OnIOErrorServer;
		m_ServerConnection.OnReceiveServerData	= OnReceiveServerData;
		m_ServerConnection.OnDebugMessage		= OnLogEvent;

		m_MessageService = pMessageService;

		// 設定監聽
		m_MessageService.RegisterListener( ENUM_MessageID.POLICYSERVER_CONNECTED_SUCCESS_EVENT , MsgHandle_ConnectPolicyHandler );		
		m_MessageService.RegisterListener( ENUM_MessageID.POLICYSERVER_IO_ERROR_EVENT , MsgHandle_ConnectPolicyErrorHandler );		
		m_MessageService.RegisterListener( ENUM_MessageID.POLICYSERVER_RECEIVED_DATA_EVENT , MsgHandle_RecvPolicyData );		
		// The connection-lost event is treated as the end of the reply, which is when the buffer
		// gets decoded.
		m_MessageService.RegisterListener( ENUM_MessageID.POLICYSERVER_CONNECTION_LOST_EVENT , MsgHandle_RecvPolicyDataSuccess );
	}

	/// <summary>
	/// 連接到PolicyServer
	/// </summary>
	/// <param name="hostName"></param>
	/// <param name="port"></param>
	public void ConnectToPolicyServer( string hostName , int port )
	{
        m_ServerConnection.Connect( hostName, port, true );
    }

    public void disConnectPolicyServer()
    {
        m_ServerConnection.Disconnect();
    }

	public bool IsConnectToPolicyServer()
	{
        return m_ServerConnection.IsConnected();
	}

	

	public void SendToServer( string PolicyString )
	{
        // Encoding.ASCII turns any non-ASCII character into '?', so only ASCII text arrives
        // intact.
        byte[] data = System.Text.Encoding.ASCII.GetBytes(PolicyString);
        m_ServerConnection.Send(data);
	}

	#region Private Methods
	/// <summary>
	/// 連接伺服器
	/// </summary>
	private void OnConnectionServer() 
	{
		UnityEngine.Debug.Log("連接Policy Server");
		ServerMessage netMsg = new ServerMessage( ENUM_MessageID.POLICYSERVER_CONNECTED_SUCCESS_EVENT, this );
		m_MessageService.SendAsynMessage( netMsg );
    }

    private void OnConnectionLostServer(string message)
    {
        UnityEngine.Debug.Log("與Policy Server斷線");
		ServerMessage netMsg = new ServerMessage( ENUM_MessageID.POLICYSERVER_CONNECTION_LOST_EVENT, this ,message );
		m_MessageService.SendAsynMessage( netMsg );
    }
    /// <summary>
	/// 連線錯誤
	/// </summary>
	private void OnConnectionErrorServer( string message ) 
	{
        // Connection errors and I/O errors both end up posting the same IO_ERROR event.
        OnIOErrorServer(message);
	}
	/// <summary>
	/// Socket IO錯誤
	/// </summary>
	private void OnIOErrorServer( string message ) 
	{
        UnityEngine.Debug.LogWarning("PolicyClient.OnIOErrorServer:" + message);
		ServerMessage netMsg = new ServerMessage( ENUM_MessageID.POLICYSERVER_IO_ERROR_EVENT, this, message );
		m_MessageService.SendAsynMessage( netMsg );
	}
	/// <summary>
	/// 收到伺服器的資料
	/// </summary>
	/// <param name="dataBuf"></param>
    private void OnReceiveServerData( byte[] dataBuf ) 
	{
		// 複製陣列內容
		int size = dataBuf.Length;
		
		// The bytes are copied so that the posted message keeps its own array.
		byte[] receiveData = new byte[ size ];
		
		for ( int i = 0 ; i < size ; i++ )
		{
			receiveData[ i ] = dataBuf[ i ];
		}

		ServerMessage netMsg = new ServerMessage( ENUM_MessageID.POLICYSERVER_RECEIVED_DATA_EVENT, this, receiveData );
		m_MessageService.SendAsynMessage( netMsg );
	}

    private void OnLogEvent(string msgStr)
    {
        UnityEngine.Debug.Log("PolicyClient.OnLogEvent:" + msgStr);
    }
	#endregion
		
		/// <summary>
	/// 連線到PolicyServer
	/// </summary>
	void MsgHandle_ConnectPolicyHandler( Message m )
	{
		// 清空 Policy的交換資料緩衝區
		UnityEngine.Debug.Log("Connect To PolicyServer 成功!\n要求取得ServerList");
		// Reset on connect so bytes from an earlier exchange are not mixed into the new reply.
		m_ServerListBuff = new byte[0];		
	}
	/// <summary>
	/// 接收到Policy資料
	/// </summary>
	void MsgHandle_RecvPolicyData( Message m )
	{
		ServerMessage svrMsg = m as ServerMessage;
		byte[] recvData = svrMsg.data as byte[];
		
		int byteLength = recvData.Length;
		// Grows the buffer by the size of each chunk. With 10 bytes stored and 4 received, the new
		// array has 14 bytes and the chunk lands at offset 10.
		byte[] newBuff = new byte[ m_ServerListBuff.Length + byteLength ];
		
		Buffer.BlockCopy( m_ServerListBuff , 0 			, newBuff , 0 						, m_ServerListBuff.Length );
		Buffer.BlockCopy( recvData , 0 					, newBuff , m_ServerListBuff.Length , byteLength );

		m_ServerListBuff = newBuff;
	}
	
	/// <summary>
	/// 結束連線
	/// </summary>
	void MsgHandle_RecvPolicyDataSuccess( Message m )
	{
		// The whole accumulated buffer is decoded at once, so multi-byte UTF-8 characters split
		// across chunks still come out whole.
		string ServerListXML = Encoding.UTF8.GetString( m_ServerListBuff,0,m_ServerListBuff.Length );
		UnityEngine.Debug.Log("ServerListXML:"+ ServerListXML);
	}
	
	void MsgHandle_ConnectPolicyErrorHandler( Message m )
	{
	}
}
