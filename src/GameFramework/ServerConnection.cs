/*
 * Runs a TCP client connection with one background thread for connecting and another for reading.
 * Connect resolves the host on the caller's thread and then leaves the socket connect to
 * HandleConnectThread, which opens the stream and starts a reader. With header encoding on, Send
 * runs the body through PacketCodec and frames it with a 2-byte length and a 4-byte packet type.
 * The reader gathers bytes into m_messageBuffer and cuts them back into packet bodies with
 * SplitBufferMessages. With encoding off, raw bytes go out and each read chunk comes back as is.
 * Results reach callers only through the public delegates, which run on whichever thread raises
 * them, often a background thread.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

namespace GameFramework
{
    public class ServerConnection
    {
        #region 公開變數

        // Delegate/event for outgoing communication
        public OnConnectionDelegate OnConnection = null;
        public OnConnectionErrorDelegate OnConnectionError = null;
        public OnConnectionLostDelegate OnConnectionLost = null;
        public OnIOErrorDelegate OnIOError = null;
        public OnDebugDelegate OnDebugMessage = null;
        public OnRecieveDataDelegate OnReceiveServerData = null;

        #endregion

        /// <summary>
        /// Sizes both the receive scratch buffer and the encode buffer EnTempBuf.
        /// </summary>
        const int READ_BUFFER_SIZE = 65535;
        const int HEAD_BYTE_SIZE = 2;
        const int PK_TYPE_BUFFER_SIZE = 4;
        bool m_bConnected = false;
        bool m_bConnecting = false;
        Thread m_thrConnect;
        Thread m_thrSocketReader;
        /// <summary>
        /// Reused by every Read, so each received chunk is copied out before the next Read.
        /// </summary>
        byte[] m_byteBuffer = new byte[READ_BUFFER_SIZE];
        /// <summary>
        /// Holds received bytes that do not yet form a complete packet, kept between reads.
        /// </summary>
        byte[] m_messageBuffer = new byte[0];
        object m_disconnectionLocker = new object();
        /// <summary>
        /// Chooses the framed or raw path for both sending and receiving. It is set on each
        /// Connect.
        /// </summary>
        bool m_bEncodeHeader = true;

        TcpClient m_socketConnection = null;
        NetworkStream m_networkStream = null;

        public IPAddress ipAddress { get; private set; }
        public int port { get; private set; }

        /// <summary>
        /// A value in milliseconds, read by both reader loops before each Read.
        /// </summary>
        int m_socketPollSleep = 0; // 0 delay do not sleep the polling thread

        public void SetSocketPollDelay(int delay)
        {
            m_socketPollSleep = delay;
        }

        /// <summary>
        /// Does nothing but log if a connection is already up or in progress. On success it returns
        /// before the socket is connected; the outcome arrives later via OnConnection or
        /// OnConnectionError.
        /// </summary>
        public void Connect(string hostName, int port, bool bEncodeHeader)
        {
            if (UnityEngine.Debug.isDebugBuild)
            {
                Debug.Log("連線 Server[" + hostName + ":" + port + "]");
            }

            DebugMessage("Trying to connect");
            if ((m_bConnected == false) && (m_bConnecting == false))
            {

                try
                {
                    DebugMessage("*** CONNECTING ***");
                    m_bConnecting = true;

                    // Lookup the IP address of the host
                    IPAddress[] ipAddressTemp = Dns.GetHostAddresses(hostName);
                    // Any exception from the lookup or from starting the thread is caught below,
                    // clears m_bConnecting so Connect can be retried, and raises
                    // OnConnectionError.
                    if (ipAddressTemp[0] == null)
                    {
                        throw (new ArgumentException("Hostname did not resolve to address"));
                    }
                    ipAddress = ipAddressTemp[0];
                    this.port = port;
                    m_bEncodeHeader = bEncodeHeader;

                    // Have the threads handle connecting so that if it takes awhile the app will not pause
                    m_thrConnect = new Thread(HandleConnectThread);
                    // Once started, the thread owns ipAddress and port, which is why both are
                    // stored on the instance first.
                    m_thrConnect.Start();
                }
                catch (Exception ex)
                {
                    m_bConnecting = false;

                    FireSocketConnectionErrorEvent(ex.Message);
                }
            }
            else
            {
                DebugMessage("*** ALREADY CONNECTED ***");
            }
        }

        /// <summary>
        /// Can be called from the reader thread, from failed writes and by callers. The lock keeps
        /// two calls from shutting the socket at once.
        /// </summary>
        public void Disconnect()
        {
            // obtain lock so that we ensure we do not try to disconnect multiple times
            lock (m_disconnectionLocker)
            {
                // Only the socket is shut down here. The reader's blocked Read then returns or
                // throws, and that thread calls Disconnect again.
                if (m_bConnected == true)
                {
                    try
                    {
                        // Stop data being sent
                        m_socketConnection.Client.Shutdown(SocketShutdown.Both);
                    }
                    catch (Exception ex)
                    {
                        FireIOErrorEvent(ex.Message);
                    }

                    m_bConnected = false;
                }

                // Raised on every call, even when already disconnected, so OnConnectionLost can
                // fire more than once for a single loss.
                FireSocketDisconnectionEvent(string.Empty);
            }
        }

        public bool IsConnected()
        {
            return m_bConnected;
        }

        /// <summary>
        /// Does nothing beyond a debug message when not connected, because both write paths check
        /// m_bConnected.
        /// </summary>
        public void Send(byte[] bodyBuffer)
        {
            // 服務器發送的字節流要加密 
            if (this.m_bEncodeHeader)
            {
                bool bDataEncodeToServer = true;
                if (bDataEncodeToServer)
                {
                    // Oversized bodies are only warned about, not rejected. The encoded result is
                    // written into the shared EnTempBuf, and its returned length, not the array
                    // length, says how much to send.
                    if (bodyBuffer.Length > 30 * 1024)//30K
                    {
                        UnityEngine.Debug.LogWarning("封包長度大於30720");
                    }
    
                    // 加密字節流到發送給伺服器的自定義封包格式（含封包長度Header和PK Header）
                    int _EncodedLen = PacketCodec._Encode_ToServer(bodyBuffer.Length, bodyBuffer, EnTempBuf);

                    // 寫進Socket
                    WriteToSocket(EnTempBuf, _EncodedLen);
                }
                else
                {
                    WriteToSocket(bodyBuffer, bodyBuffer.Length);
                }
            }
            else
            {
                WriteToSocket_no_header(bodyBuffer, bodyBuffer.Length);
            }

        }

        private void ReceivedData(byte[] bodyData, int DataLen)
        {
            FireReceiveServerDataEvent(bodyData);
        }

        /// <summary>
        /// One encode buffer is shared by every Send, so concurrent Send calls from different
        /// threads would overwrite each other.
        /// </summary>
        byte[] EnTempBuf = new byte[READ_BUFFER_SIZE];

        #region 訊息緩衝區 Functions
        /// <summary>
        /// Each append allocates a new array of old length plus count. For example, 4 leftover
        /// bytes plus a 100-byte read give a 104-byte buffer.
        /// </summary>
        void AddToMessageBuffer(byte[] buf, int count)
        {
            // Join
            byte[] TempBuf = new byte[m_messageBuffer.Length + count];
            Buffer.BlockCopy(m_messageBuffer, 0, TempBuf, 0, m_messageBuffer.Length);
            Buffer.BlockCopy(buf, 0, TempBuf, m_messageBuffer.Length, count);
            m_messageBuffer = TempBuf;
        }

        void ClearMessageBuffer()
        {
            m_messageBuffer = new byte[0];
        }
        #endregion

        #region 對話緒 methods
        /// <summary>
        /// Writes supplied buffer to the socket
        /// </summary>
        /// <param name="bufferToSend">data buffer</param>
        private void WriteToSocket(byte[] bodyBuffer, int BufferLength)
        {
            // Writing before HandleConnectThread sets m_bConnected, or after Disconnect, silently
            // drops the data apart from this debug message.
            if (m_bConnected == false)
            {
                DebugMessage("WriteToSocket: Not Connected.");
                return;
            }

            try
            {
                // Nothing is written through this writer. The bytes go straight to
                // m_networkStream, and writer.Flush only flushes that stream.
                StreamWriter writer = new StreamWriter(m_networkStream);

                // header: 2 bytes(int16), packet length
                byte[] _packLength = BitConverter.GetBytes(BufferLength + DataLenToPkLenAdd);

                // Pk Type: 4 bytes(int32), PK類型
                int pkType = (int)PKType.C_TO_S;
                // The length field counts the 4 type bytes as well as the body. A 100-byte body
                // gives a length of 104 and a 106-byte frame. Only the first two bytes of the
                // BitConverter output, in machine byte order, are copied.
                byte[] _packPKType = BitConverter.GetBytes(pkType);

                // Frame layout: bytes 0–1 are the length, bytes 2–5 the type, and the body starts
                // at PkLenSize (6).
                byte[] _data = new byte[PkLenSize + BufferLength];
                Buffer.BlockCopy(_packLength, 0, _data, 0, HEAD_BYTE_SIZE);
                Buffer.BlockCopy(_packPKType, 0, _data, HEAD_BYTE_SIZE, PK_TYPE_BUFFER_SIZE);
                Buffer.BlockCopy(bodyBuffer, 0, _data, PkLenSize, BufferLength);

                // write out and flush stream
                m_networkStream.Write(_data, 0, _data.Length);
                // Each listed error is reported through OnIOError and then closes the connection
                // through Disconnect, which also raises OnConnectionLost.
                writer.Flush();
            }
            catch (NullReferenceException ex)
            {
                FireIOErrorEvent(ex.Message);
                Disconnect();
            }
            catch (SocketException ex)
            {
                FireIOErrorEvent(ex.Message);
                Disconnect();
            }
            catch (IOException ex)
            {
                FireIOErrorEvent(ex.Message);
                Disconnect();
            }
            catch (ObjectDisposedException ex)
            {
                FireIOErrorEvent(ex.Message);
                Disconnect();
            }
        }
        private void WriteToSocket_no_header(byte[] bodyBuffer, int BufferLength)
        {
            if (m_bConnected == false)
            {
                DebugMessage("WriteToSocket: Not Connected.");
                return;
            }

            try
            {
                // Unlike WriteToSocket, null-reference and socket errors here are only reported and
                // do not disconnect. An IOException is reported and disconnects.
                StreamWriter writer = new StreamWriter(m_networkStream);
                // The body is sent with no length or type prefix, so the receiver must find
                // message boundaries by other means.
                byte[] _data = new byte[BufferLength];
                Buffer.BlockCopy(bodyBuffer, 0, _data, 0, BufferLength);

                // write out and flush stream
                m_networkStream.Write(_data, 0, _data.Length);
                writer.Flush();
            }
            catch (NullReferenceException ex)
            {
                FireIOErrorEvent(ex.Message);
            }
            catch (SocketException ex)
            {
                FireIOErrorEvent(ex.Message);
            }
            catch (IOException ex)
            {
                FireIOErrorEvent(ex.Message);
                Disconnect();
            }
        }
        #endregion

        /// <summary>
        /// Splits byte buffer into individual TWSocket messages
        /// </summary>
        /// <returns>ArrayList containing messages</returns>
        ArrayList SplitBufferMessages()
        {
            // Loops over as many complete frames as m_messageBuffer holds, starting at pos. It
            // returns their bodies and leaves any incomplete tail in the buffer for the next read.
            ArrayList messageList = new ArrayList();
            int i = 0;
            int pos = 0;
            bool bHasMessage = true;
            int messageBufferLength = m_messageBuffer.Length;

            // Skip if message is less than minimal mesage length
            for (; i < messageBufferLength; i++)
            {
                // Fewer than 6 bytes remain, so even the header is incomplete. Those bytes are
                // kept.
                if (pos + HEAD_BYTE_SIZE + PK_TYPE_BUFFER_SIZE > messageBufferLength)
                {
                    bHasMessage = false;
                    break;
                }

                // Sized 4 even though only 2 bytes are copied in. The upper two stay zero, so
                // ToInt32 reads the 16-bit length as a value from 0 to 65535.
                byte[] bufPackLength = new byte[4];
                byte[] bufPKType = new byte[PK_TYPE_BUFFER_SIZE];

                Buffer.BlockCopy(m_messageBuffer, pos, bufPackLength, 0, HEAD_BYTE_SIZE);
                Buffer.BlockCopy(m_messageBuffer, pos + HEAD_BYTE_SIZE, bufPKType, 0, PK_TYPE_BUFFER_SIZE);

                // Subtracting the 4 type bytes gives the body length. A header of 104 gives 100.
                int packLength = BitConverter.ToInt32(bufPackLength, 0);
                packLength = packLength - DataLenToPkLenAdd;
                // The exception escapes to the reader thread's catch, which disconnects.
                if (packLength < 0)
                {
                    throw new IOException("Invalid packet length: " + (packLength + DataLenToPkLenAdd));
                }
                int pkType = (int)BitConverter.ToInt32(bufPKType, 0);

                // check message does not exceed message boundsm ie has not all bytes read from packet
                if ((pos + HEAD_BYTE_SIZE + PK_TYPE_BUFFER_SIZE + packLength) > messageBufferLength)
                {
                    // The header is complete but the body is not. The frame stays buffered from
                    // pos so it can be finished by a later read.
                    bHasMessage = false;
                    break;
                }

                // create message buffer
                byte[] bufTempMessage = new byte[packLength];

                // copy message excluding msg length bytes
                if (pkType == (int)PKType.S_TO_C)
                {
                    // The body starts after the 6 header bytes. Frames of any other type are
                    // skipped, but pos still moves past them.
                    Buffer.BlockCopy(m_messageBuffer, pos + HEAD_BYTE_SIZE + PK_TYPE_BUFFER_SIZE, bufTempMessage, 0, packLength);
                    // add to arraylist
                    messageList.Add(bufTempMessage);
                }
                else
                {
                    // This calls the delegate directly rather than through FireIOErrorEvent.
                    OnIOError("PKType Error! type == " + pkType);
                }

                //  update pos
                pos += (HEAD_BYTE_SIZE + PK_TYPE_BUFFER_SIZE + packLength);

            }

            // if no message was found trim buffer to last position
            if (bHasMessage == false)
            {

                // trim mssage buffer
                int trimLength = messageBufferLength - pos;
                // Example: with 110 bytes holding one 106-byte frame, pos ends at 106 and the 4
                // trailing bytes become the new buffer.
                byte[] bufTempMessage = new byte[trimLength];
                Buffer.BlockCopy(m_messageBuffer, pos, bufTempMessage, 0, trimLength);

                // trim m_messageBuffer
                m_messageBuffer = bufTempMessage;
            }
            else
            {
                // Reached when the loop ends without a break, for example on an empty buffer.
                ClearMessageBuffer();
            }

            return messageList;
        }

        #region Thread methods
        /// <summary>
        /// Runs on m_thrConnect. m_bConnected is set as soon as the socket connects, which is
        /// before the stream and reader exist.
        /// </summary>
        private void HandleConnectThread()
        {
            try
            {
                // Create connection to socket as a client
                m_socketConnection = new System.Net.Sockets.TcpClient();
                m_socketConnection.Connect(ipAddress, port);
                m_bConnected = true;

                // Init Threads
                m_networkStream = m_socketConnection.GetStream();
                ClearMessageBuffer();

                // The reader variant must match the Send path chosen by the same flag.
                if (this.m_bEncodeHeader)
                {
                    m_thrSocketReader = new Thread(HandleReceiveSocketDataThread);
                }
                else
                {
                    m_thrSocketReader = new Thread(HandleReceiveSocketDataThread_no_header);
                }

                m_thrSocketReader.Start();

                // OnConnection fires from this background thread only after the reader is already
                // running.
                m_bConnecting = false;

                FireSocketConnectionEvent(this, new EventArgs());
            }
            catch (SocketException ex)
            {
                m_bConnecting = false;
                FireSocketConnectionErrorEvent(ex.Message);
            }
            catch (Exception ex)
            {
                m_bConnecting = false;
                FireSocketConnectionErrorEvent(ex.Message);
            }

            // Every path, including both failures, leaves m_bConnecting false so a later Connect
            // is allowed.
            m_bConnecting = false;
        }
        /// <summary>
        /// Reads until the stream ends or throws. Any exception, such as the one from a bad length,
        /// ends the thread through Disconnect.
        /// </summary>
        private void HandleReceiveSocketDataThread()
        {
            // we will use this to get the number of bytes waiting
            int bytesAvail = 0;

            try
            {
                while (true)
                {
                    if (m_socketPollSleep > 0)
                    {
                        Thread.Sleep(m_socketPollSleep);
                    }

                    // Blocks until data arrives. A return of 0 means the peer closed the stream.
                    bytesAvail = m_networkStream.Read(m_byteBuffer, 0, READ_BUFFER_SIZE);	// Recv會阻塞，直到socket收到信息

                    if (bytesAvail < 1)
                    {	// disconnect
                        DebugMessage("Disconnect due to lost socket connection");
                        Disconnect();
                        return;
                    }

                    // handle buffering and message exctraction
                    AddToMessageBuffer(m_byteBuffer, bytesAvail);
                    // One read can yield zero, one or several bodies, depending on how TCP split
                    // the frames.
                    ArrayList messageList = SplitBufferMessages();

                    // No complete frame yet, so the partial bytes wait in m_messageBuffer for the
                    // next read.
                    if (messageList.Count == 0)
                    {
                        continue;
                    }

                    for (int pos = 0; pos < messageList.Count; pos++)
                    {
                        byte[] tempMsgBuf = (byte[])messageList[pos];
                        // Bodies are handed to OnReceiveServerData in arrival order, on this
                        // reader thread.
                        ReceivedData(tempMsgBuf, tempMsgBuf.Length);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugMessage("Disconnect due to: " + ex.Message);
                Disconnect();
            }
        }

        /// <summary>
        /// Same loop as the framed reader but with no buffering or splitting. Each read chunk,
        /// however TCP cut it, is one callback.
        /// </summary>
        private void HandleReceiveSocketDataThread_no_header()
        {
            // we will use this to get the number of bytes waiting
            int bytesAvail = 0;

            try
            {
                while (true)
                {
                    if (m_socketPollSleep > 0)
                    {
                        Thread.Sleep(m_socketPollSleep);
                    }

                    bytesAvail = m_networkStream.Read(m_byteBuffer, 0, READ_BUFFER_SIZE);	// Recv會阻塞，直到socket收到信息

                    if (bytesAvail < 1)
                    {	// disconnect
                        DebugMessage("Disconnect due to lost socket connection");
                        Disconnect();
                        return;
                    }

                    // The copy is needed because m_byteBuffer is overwritten by the next Read.
                    byte[] tempMsgBuffer = new byte[bytesAvail];
                    Buffer.BlockCopy(m_byteBuffer, 0, tempMsgBuffer, 0, bytesAvail);
                    ReceivedData(tempMsgBuffer, tempMsgBuffer.Length);
                }
            }
            catch (Exception ex)
            {
                DebugMessage("Disconnect due to: " + ex.Message);
                Disconnect();
            }
        }

        #endregion

        #region Socket state events
        private void FireSocketDisconnectionEvent(string message)
        {
            // Disconnect callback
            if (OnConnectionLost != null)
            {
                OnConnectionLost(message);
            }
        }

        private void FireSocketConnectionErrorEvent(string message)
        {
            if (OnConnectionError != null)
            {
                OnConnectionError(message);
            }
        }

        /// <summary>
        /// The sender and EventArgs arguments are not passed on to OnConnection.
        /// </summary>
        private void FireSocketConnectionEvent(object sender, EventArgs e)
        {
            // can hook this up as an EventHandler or Delegate

            if (OnConnection != null)
            {
                OnConnection();
            }
        }
        private void FireReceiveServerDataEvent(byte[] buf)
        {
            if (OnReceiveServerData != null)
            {
                OnReceiveServerData(buf);
            }
        }

        private void FireIOErrorEvent(string originalError)
        {
            // can hook this up as an EventHandler or Delegate
            if (OnIOError != null)
            {
                OnIOError(originalError);
            }
        }

        /// <summary>
        /// Every debug message goes to Console.Out as well as to the optional delegate.
        /// </summary>
        internal void DebugMessage(string message)
        {
            Console.Out.WriteLine(message);

            if (OnDebugMessage != null)
            {
                OnDebugMessage(message);
            }
        }
        #endregion

        #region 通訊的delegate相關
        /// <summary>
        /// The method that will be called when a socket connection has been made.
        /// </summary>
        public delegate void OnConnectionDelegate();

        /// <summary>
        /// The method that will be called when a socket connection has failed.
        /// </summary>
        public delegate void OnConnectionErrorDelegate(string message);


        /// <summary>
        /// The method that will be called when a socket connection is lost.
        /// </summary>
        public delegate void OnConnectionLostDelegate(string message);

        public delegate void OnDebugDelegate(string messaage);

        /// <summary>
        /// The method that will be called when there is a I/O error in the socket.
        /// </summary>
        public delegate void OnIOErrorDelegate(string messaage);
        public delegate void OnRecieveDataDelegate(byte[] dataBuf);

        #endregion

        /// <summary>
        /// Equals the type field size, the amount the on-wire length exceeds the body length.
        /// </summary>
        const int DataLenToPkLenAdd = 4;
        /// <summary>
        /// Whole header size: HEAD_BYTE_SIZE plus PK_TYPE_BUFFER_SIZE.
        /// </summary>
        const int PkLenSize = 6;
        /// <summary>
        /// C_TO_S is written on every framed send, and only S_TO_C frames are accepted on receive.
        /// </summary>
        private enum PKType
        {
            S_TO_C = 11,
            C_TO_S = 12,
        }
    }
}
