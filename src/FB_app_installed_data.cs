/// <summary>
/// One friend of the app-installed JSON (FB_AppInstalled.data).
/// </summary>
public class FB_app_installed_data
{
    public string id;
    public string name;
    public bool installed;
}
