/// <summary>
/// One friend of the friend-list JSON (FB_FriendList.data).
/// </summary>
public class FB_friends_data
{
    public string id;
    public string name;
}
