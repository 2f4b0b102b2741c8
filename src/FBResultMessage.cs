/// <summary>
/// FacebookLogin message report (資訊回報).
/// </summary>
public delegate void FBResultMessage(string Msg);
