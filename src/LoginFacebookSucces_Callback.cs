/// <summary>
/// FacebookSystem login success: the player's Facebook ID and name.
/// </summary>
public delegate void LoginFacebookSucces_Callback(string facebookID, string facebookName);
