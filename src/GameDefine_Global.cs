/*
 * Holds the state of a visit to another player's home, a queue that shows popup messages one at a
 * time through a message service, and plain records for visitors. For a visit, StartReciveData
 * resets the host data, StartVisit moves to the visit scene, and EndVisit clears state and returns
 * to the manage scene. For messages, the queue head is only peeked and announced with
 * SHOW_MESSAGE. It is dequeued when the UI reports CLOSE_UI, and IS_EMPTY is sent once the queue
 * drains. Show uses the static instance directly, so getInstance and initialize must run first.
 */
using UnityEngine;
using System.Collections.Generic;
using GameFramework;


#region 游客信息
public class VisitSystem
{
    public bool BeginReciveDataFlag { get { return m_BeginReciveDataFlag; } }
    public bool Visiting { get { return m_VisitingFlag; } }
    public bool VisitToManageFlag { get { return m_VisitToManageFlag; } set { m_VisitToManageFlag = value; } }
    public C_RoleDataEx HostRoleData { get { return m_HostRoleData; } }
    public string GuildName { get { return m_GuildName; } set { m_GuildName = value; } }
    public int GuildIcon1 { get { return m_GuildIcon1; } set { m_GuildIcon1 = value; } }
    public int GuildIcon2 { get { return m_GuildIcon2; } set { m_GuildIcon2 = value; } }
    public int GuildIcon3 { get { return m_GuildIcon3; } set { m_GuildIcon3 = value; } }

    /// <summary>
    /// True from StartReciveData until EndReciveData or EndVisit clears it.
    /// </summary>
    private bool m_BeginReciveDataFlag = false;
    private bool m_VisitingFlag = false;
    private bool m_VisitToManageFlag = false;

    private C_RoleDataEx m_HostRoleData = null;
    private string m_GuildName;
    private int m_GuildIcon1;
    private int m_GuildIcon2;
    private int m_GuildIcon3;

    public ENUM_VISIT_FROM m_VisitFrom;
    public int m_TagIndex = 0;
    public S_GuildBaseData m_GuildBaseData = null; //工会基本信息

    public void StartReciveData()
    {
        m_BeginReciveDataFlag = true;
        // Each call makes fresh host role data and drops any earlier object. The guild name
        // becomes empty and all three icons become zero.
        m_HostRoleData = new C_RoleDataEx();
        m_GuildName = string.Empty; m_GuildIcon1=m_GuildIcon2=m_GuildIcon3 = 0;
    }

    public void EndReciveData(bool success)
    {
        // Only the flag is cleared. The host data gathered since StartReciveData stays readable
        // through HostRoleData until EndVisit.
        m_BeginReciveDataFlag = false;
    }

    public void StartVisit()
    {
        // Set before the scene transfer, so Visiting already reads true while the visit scene
        // loads.
        m_VisitingFlag = true;
        Project2App.instance.TransferToVisitScene();
    }

    public void EndVisit()
    {
        m_VisitingFlag = false;
        m_BeginReciveDataFlag = false;
        // The guild name and icons are not reset here. They keep their last values until the next
        // StartReciveData.
        m_HostRoleData = null;
        // Marks that the manage scene is being entered from a visit.
        m_VisitToManageFlag = true;
        Project2App.instance.VisitToManageScene();
    }
}
#endregion
//Tourist END

#region MessageQueue
public class MessageQueueSystem
{
	/// <summary>
	/// Created lazily by getInstance and never replaced afterwards.
	/// </summary>
	private static MessageQueueSystem instance;

	private IMessageService messageService;
	private	Queue<MessageData>	messageQueue;
	private MessageData			currentMessage;

	private MessageQueueSystem() {}

	public static void Show(MessageData messageData)
	{
		instance.addNewMessage( messageData );
	}


	public static MessageQueueSystem getInstance()
	{
		if (instance == null)
		{
			instance = new MessageQueueSystem();
		}
		return instance;
	}

	public void initialize( IMessageService messageService )
	{
		this.messageService = messageService;
		messageQueue = new Queue<MessageData>();

		// Closing the UI is the only event that removes the head of the queue. Without this
		// listener, the first message would stay current forever.
		messageService.RegisterListener( ENUM_MessageID.MESSAGE_QUEUE_CLOSE_UI, new Publisher.SendMessageDelegate( closeUIHandler ) );
	}


	private void addNewMessage( MessageData messageObject )
	{
        Debug.Log("addNewMessage");
		// Only starts the display when nothing is current. Otherwise the message waits until
		// earlier ones are closed.
		messageQueue.Enqueue( messageObject );

		// Auto-start if necessary
		if ( currentMessage == null )
			this.nextMessage();
	}

	/// <summary>
	/// Clearing also drops the message on screen, so nextMessage sends IS_EMPTY; a close arriving
	/// afterwards finds an empty queue and removes nothing.
	/// </summary>
	public void removeAll()
	{
		messageQueue.Clear();
		this.nextMessage();
	}

	public void update()
	{
		// Resumes the display whenever messages are queued but none is current.
		if ( messageQueue != null && messageQueue.Count > 0 && currentMessage == null )
			this.nextMessage();
	}

	private void nextMessage()
	{
		if ( messageQueue.Count == 0 )
		{
			currentMessage = null;
			messageService.SendSynMessage(new MessageQueueMessage(ENUM_MessageID.MESSAGE_QUEUE_IS_EMPTY, this));
		}
		else
		{
			currentMessage = messageQueue.Peek();
			// The message stays at the head of the queue while it is shown. Cancel is sent as the
			// result placeholder.
			messageService.SendSynMessage(new MessageQueueMessage(ENUM_MessageID.MESSAGE_QUEUE_SHOW_MESSAGE, this, MessageData.CallbackResult.Cancel, currentMessage));
		}
	}

	private void closeUIHandler( Message message )
	{
		// The message shown is only peeked in nextMessage, so it is removed here when its UI
		// closes; a close with an empty queue removes nothing.
		if ( messageQueue.Count > 0 )
			messageQueue.Dequeue();
		currentMessage = null;
		this.nextMessage();
	}
}

public class MessageData {
    public enum DataType {
        NormalMessage
    }
    public enum CallbackResult {
        Cancel,
        OK
    }
    public delegate void Callback(CallbackResult result, MessageData message);

    public MessageData(DataType type, string message, Callback callback) {
        this.type = type;
        this.message = message;
        this.callback = callback;
    }

    public DataType type { get; private set; }

    public string message { get; private set; }

    public Callback callback { get; private set; }
}

public class MessageQueueMessage : Message
{
    /// <summary>
    /// Leaves result at Cancel, the enum's zero value, and messageData null. nextMessage uses this
    /// form for IS_EMPTY.
    /// </summary>
    public MessageQueueMessage(ENUM_MessageID emMessageID, object sender) : base( emMessageID, sender )
	{
    }

    public MessageQueueMessage(ENUM_MessageID emMessageID, object sender, MessageData.CallbackResult result, MessageData messageData) : base( emMessageID, sender ) {
        this.messageData = messageData;
        this.result = result;
    }

    public MessageData.CallbackResult result { get; private set; }

    public MessageData messageData { get; private set; }
}

#endregion
//MessageQueue END

#region 游客数据与模板
public class TouristData
{
    public int GUID;
    public int TempleteID;
}

public class TouristTemplete
{
    public int TempleteID;
    public string ResourceID;
}
#endregion
