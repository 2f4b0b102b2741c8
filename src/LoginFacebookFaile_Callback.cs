/// <summary>
/// FacebookSystem login failure.
/// </summary>
public delegate void LoginFacebookFaile_Callback();
