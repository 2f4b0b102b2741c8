/*
 * Routes messages by ID to registered listener delegates, either at once or through a queue.
 * RegisterListener creates one Publisher per ID on demand. SendSynMessage calls that ID's
 * listeners immediately, while SendAsynMessage only enqueues under a lock so other threads can
 * post. DispatchAsynMessages, called each frame by GameApplication.Update, empties the queue and
 * delivers each message on the calling thread.
 */
using System.Collections.Generic;

namespace GameFramework
{
	/// <summary>
	/// 訊息編號：程式內部訊息(狀態切換、訊息佇列)與三條連線(Policy/Game/Chat)的事件
	/// </summary>
	public enum ENUM_MessageID
	{
		/// <summary>
		/// Later members take consecutive values after 0, so inserting one shifts the value of
		/// every member below it.
		/// </summary>
		CHANGE_STATE = 0,

		// 訊息佇列
		MESSAGE_QUEUE_SHOW_MESSAGE,
		MESSAGE_QUEUE_CLOSE_UI,
		MESSAGE_QUEUE_IS_EMPTY,

		// Policy Server
		POLICYSERVER_CONNECTED_SUCCESS_EVENT,
		POLICYSERVER_CONNECTION_LOST_EVENT,
		POLICYSERVER_IO_ERROR_EVENT,
		POLICYSERVER_RECEIVED_DATA_EVENT,

		// Game Server
		GAMESERVER_CONNECTED_SUCCESS_EVENT,
		GAMESERVER_CONNECTION_LOST_EVENT,
		GAMESERVER_IO_ERROR_EVENT,
		GAMESERVER_RECEIVED_DATA_EVENT,

		// Chat Server
		CHATSERVER_CONNECTED_SUCCESS_EVENT,
		CHATSERVER_CONNECTION_LOST_EVENT,
		CHATSERVER_RECEIVED_DATA_EVENT,
	}

	/// <summary>
	/// 訊息的基底：編號與送出者
	/// </summary>
	public class Message
	{
		public ENUM_MessageID messageID { get; private set; }
		public object sender { get; private set; }

		public Message(ENUM_MessageID emMessageID, object sender)
		{
			this.messageID = emMessageID;
			this.sender = sender;
		}
	}

	/// <summary>
	/// 一個訊息編號的發佈者，持有該編號所有的監聽者
	/// </summary>
	public class Publisher
	{
		public delegate void SendMessageDelegate(Message message);

		private SendMessageDelegate m_Listeners;

		public void AddListener(SendMessageDelegate listener)
		{
			// Listeners are combined into one multicast delegate. They run in the order they were
			// added, and adding the same delegate twice makes it run twice.
			m_Listeners += listener;
		}

		public void Publish(Message message)
		{
			if (m_Listeners != null)
				m_Listeners(message);
		}
	}

	/// <summary>
	/// 訊息服務：同步訊息立即送給監聽者；非同步訊息(可從連線的執行緒送出)先排入佇列，
	/// 等主執行緒呼叫 DispatchAsynMessages 時才送出
	/// </summary>
	public interface IMessageService
	{
		void RegisterListener(ENUM_MessageID id, Publisher.SendMessageDelegate listener);
		void SendSynMessage(Message message);
		void SendAsynMessage(Message message);
	}

	public class MessageService : IMessageService
	{
		private Dictionary<ENUM_MessageID, Publisher> m_Publishers = new Dictionary<ENUM_MessageID, Publisher>();
		private Queue<Message> m_AsynMessages = new Queue<Message>();

		public void RegisterListener(ENUM_MessageID id, Publisher.SendMessageDelegate listener)
		{
			Publisher publisher;
			if (!m_Publishers.TryGetValue(id, out publisher))
			{
				publisher = new Publisher();
				m_Publishers.Add(id, publisher);
			}
			publisher.AddListener(listener);
		}

		public void SendSynMessage(Message message)
		{
			Publisher publisher;
			// A message whose ID has no listener is dropped without notice.
			if (m_Publishers.TryGetValue(message.messageID, out publisher))
			{
				publisher.Publish(message);
			}
		}

		// 可由任何執行緒呼叫
		public void SendAsynMessage(Message message)
		{
			lock (m_AsynMessages)
			{
				m_AsynMessages.Enqueue(message);
			}
		}

		/// <summary>
		/// 主執行緒每個 frame 呼叫：送出目前佇列中的訊息；處理中才送進來的訊息留到下一次
		/// </summary>
		public void DispatchAsynMessages()
		{
			Message[] messages;
			lock (m_AsynMessages)
			{
				if (m_AsynMessages.Count == 0)
					return;

				// The queue is copied and cleared inside the lock and delivered outside it, so
				// listeners can send asynchronous messages without blocking. Those messages wait
				// for the next call.
				messages = m_AsynMessages.ToArray();
				m_AsynMessages.Clear();
			}

			foreach (Message message in messages)
			{
				SendSynMessage(message);
			}
		}
	}
}
