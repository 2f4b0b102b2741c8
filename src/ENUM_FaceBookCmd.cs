//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_FaceBookCmd
{
    /// <summary>
    /// Init is 0 and each later command counts up by one, so AppRequest is 7; FBFunctionFinish
    /// reports these values as emCmd.
    /// </summary>
    Init = 0,
    Login,
    GetPlayerInfo,
    GetPlayerPicture,
    GetFriendList,
    GetFriendPicture,
    GetAppInstalledFriend,
    AppRequest,
}
