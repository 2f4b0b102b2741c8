/// <summary>
/// IAPSystem message report.
/// </summary>
public delegate void IAPSystemMsgCallback(string Msg);
