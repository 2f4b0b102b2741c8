/// <summary>
/// Paging part of the friend-list JSON (FB_FriendList.paging).
/// </summary>
public class FB_friends_paging
{
}
