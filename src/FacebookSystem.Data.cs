/*
 * Plain data holders for Facebook data. FacebookRole keeps one user's id, name, picture texture
 * and app-installed flag. The FB_ classes mirror the JSON replies for a profile, friend lists,
 * app-installed friends and app requests, and each list class carries its data array and its
 * paging object.
 */
using UnityEngine;

/// <summary>
/// Facebook使用者角色個人資料
/// </summary>
public class FacebookRole
{
    public string Id;
    public string Name;
    public Texture Picture;
    public bool AppInstalled;

    public bool bDebugData;
    
    /// <summary>
    /// Reset leaves Id and Name as empty strings rather than null, so Length checks on a reset role
    /// stay valid.
    /// </summary>
    public void Reset()
    {
        Id = string.Empty;
        Name = string.Empty;
        Picture = null;
        AppInstalled = false;
        bDebugData = false;
    }
}

/// <summary>
/// 小角色個人資料 JSON
/// </summary>
public class FB_RoleProfile
{
    public string id;
    public string name;

    public void Reset()
    {
        id = string.Empty;
        name = string.Empty;
    }
}

/// <summary>
/// 小角色朋友列表 JSON
/// </summary>
public class FB_FriendList
{
    public FB_friends_data[] data;
    public FB_friends_paging paging;
}

/// <summary>
/// 小角色有安裝同遊戲的朋友 JSON
/// </summary>
public class FB_AppInstalled
{
    public FB_app_installed_data[] data;
    public FB_app_installed_paging paging;
}

/// <summary>
/// Facebook邀請送禮物JSON
/// </summary>
public class FB_AppRequest
{
    public string request;
    public string[] to;
}
