/// <summary>
/// 設定檔中 DBF、語言檔、AssetBundle 的網址
/// </summary>
public class DataSetting
{
	public string DBF_URL;
	public string Language_URL;
	public string Assertbundles_URL;
}

/// <summary>
/// 設定檔中的使用者帳號與密碼
/// </summary>
public class UserSetting
{
	public string AccountName;
	public string Password;
}

/// <summary>
/// 設定檔中的模板：名稱與路徑
/// </summary>
public struct VELDAVELTemplateSetting
{
	public string name;
	public string path;
}
