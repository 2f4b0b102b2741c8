/*
 * Message subtype carrying an optional payload, set once at construction.
 */
using GameFramework;
public class ServerMessage : Message
{
    public ServerMessage(ENUM_MessageID emMessageID, object sender, object data = null)
        : base(emMessageID, sender)
    {
        this.data = data;
    }

    public object data { get; private set; }
}
