/// <summary>
/// Paging part of the app-installed JSON (FB_AppInstalled.paging).
/// </summary>
public class FB_app_installed_paging
{
}
