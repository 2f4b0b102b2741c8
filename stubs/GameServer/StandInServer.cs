// Stand-in for the game's login ("policy") and game servers: two plain TCP listeners on 127.0.0.1 that
// speak the client's framing (GameFramework.ServerConnection) and answer its JSON packets (see Answers.cs).
// It holds no game rules and no state beyond what its answers need.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace GameServer
{
	/// <summary>
	/// The listening part, usable in-process: Start(loginPort, gamePort) (0 = a free port), LoginPort and
	/// GamePort after Start, Stop().
	/// </summary>
	public class StandInServer
	{
		// Frame: [uint16 LE length = body + 4][int32 LE type][body]; the client sends type 12, the server 11.
		const int HEAD_SIZE = 6;
		const int TYPE_C_TO_S = 12;
		const int TYPE_S_TO_C = 11;
		const int MAX_BODY = 65535 - 4;

		static readonly Regex s_PKID = new Regex("\"PKID\":(\\d+)");

		TcpListener m_LoginListener;
		TcpListener m_GameListener;
		readonly List<TcpClient> m_Clients = new List<TcpClient>();
		readonly List<Thread> m_Threads = new List<Thread>();
		Answers m_Answers;
		volatile bool m_Running;
		NetworkStream m_GameStream;

		public int LoginPort { get; private set; }
		public int GamePort { get; private set; }

		/// <summary>Writes one line per packet in and out when set (Program sets it to Console.WriteLine).</summary>
		public Action<string> Log;

		public void Start(int loginPort, int gamePort)
		{
			m_LoginListener = new TcpListener(IPAddress.Loopback, loginPort);
			m_GameListener = new TcpListener(IPAddress.Loopback, gamePort);
			m_LoginListener.Start();
			m_GameListener.Start();
			LoginPort = ((IPEndPoint)m_LoginListener.LocalEndpoint).Port;
			GamePort = ((IPEndPoint)m_GameListener.LocalEndpoint).Port;
			m_Answers = new Answers(GamePort, Write);
			m_Running = true;
			StartThread(() => AcceptLoop(m_LoginListener, false), "login accept");
			StartThread(() => AcceptLoop(m_GameListener, true), "game accept");
		}

		public void Stop()
		{
			m_Running = false;
			m_LoginListener?.Stop();
			m_GameListener?.Stop();
			lock (m_Clients)
			{
				foreach (TcpClient client in m_Clients)
					client.Close();
				m_Clients.Clear();
			}
			List<Thread> threads;
			lock (m_Threads)
				threads = new List<Thread>(m_Threads);
			foreach (Thread thread in threads)
				if (thread != Thread.CurrentThread)
					thread.Join(2000);
		}

		void StartThread(ThreadStart body, string name)
		{
			var thread = new Thread(body) { IsBackground = true, Name = "StandInServer " + name };
			lock (m_Threads)
				m_Threads.Add(thread);
			thread.Start();
		}

		void AcceptLoop(TcpListener listener, bool isGame)
		{
			while (m_Running)
			{
				TcpClient client;
				try
				{
					client = listener.AcceptTcpClient();
				}
				catch (Exception)
				{
					return; // listener stopped
				}
				lock (m_Clients)
					m_Clients.Add(client);
				StartThread(() => Serve(client, isGame), isGame ? "game" : "login");
			}
		}

		// Reads the client's frames one by one and writes the answers of each in order.
		void Serve(TcpClient client, bool isGame)
		{
			string side = isGame ? "game" : "login";
			try
			{
				NetworkStream stream = client.GetStream();
				if (isGame)
					m_GameStream = stream;
				byte[] head = new byte[HEAD_SIZE];
				while (m_Running)
				{
					if (!ReadFully(stream, head, HEAD_SIZE))
						break;
					int length = BitConverter.ToUInt16(head, 0) - 4;
					int type = BitConverter.ToInt32(head, 2);
					if (length < 0)
						break;
					byte[] body = new byte[length];
					if (!ReadFully(stream, body, length))
						break;
					if (type != TYPE_C_TO_S)
						continue;

					string json = Encoding.UTF8.GetString(body);
					Match match = s_PKID.Match(json);
					if (!match.Success)
					{
						Write(side + " <- (no PKID) " + json);
						continue;
					}
					int pkid = int.Parse(match.Groups[1].Value);
					Write(side + " <- " + json);

					List<object> answers = isGame ? m_Answers.Game(pkid, json) : m_Answers.Login(pkid, json);
					foreach (object answer in answers)
					{
						string text = Answers.Serialize(answer);
						Write(side + " -> " + text);
						lock (stream)
							Send(stream, text);
					}
				}
			}
			catch (Exception e)
			{
				if (m_Running)
					Write(side + " connection closed: " + e.Message);
			}
			finally
			{
				client.Close();
				lock (m_Clients)
					m_Clients.Remove(client);
			}
		}

		/// <summary>
		/// Sends a packet to the game client connected last, as the game server pushes one (a test's own call).
		/// </summary>
		public void Push(object packet)
		{
			NetworkStream stream = m_GameStream;
			string text = Answers.Serialize(packet);
			Write("game -> " + text);
			lock (stream)
				Send(stream, text);
		}

		static bool ReadFully(Stream stream, byte[] buffer, int count)
		{
			int read = 0;
			while (read < count)
			{
				int n = stream.Read(buffer, read, count - read);
				if (n <= 0)
					return false;
				read += n;
			}
			return true;
		}

		static void Send(Stream stream, string json)
		{
			byte[] body = Encoding.UTF8.GetBytes(json);
			if (body.Length > MAX_BODY)
				throw new IOException("packet too long: " + body.Length);
			byte[] frame = new byte[HEAD_SIZE + body.Length];
			Buffer.BlockCopy(BitConverter.GetBytes((ushort)(body.Length + 4)), 0, frame, 0, 2);
			Buffer.BlockCopy(BitConverter.GetBytes(TYPE_S_TO_C), 0, frame, 2, 4);
			Buffer.BlockCopy(body, 0, frame, HEAD_SIZE, body.Length);
			stream.Write(frame, 0, frame.Length);
		}

		void Write(string line)
		{
			Log?.Invoke(line);
		}
	}
}
