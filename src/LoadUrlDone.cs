/// <summary>
/// Result of Project2App.LoadURL: (true, body) on success, (false, error text) on failure.
/// </summary>
public delegate void LoadUrlDone(bool bSuccess, string Text);
