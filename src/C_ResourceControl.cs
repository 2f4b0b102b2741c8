/// <summary>
/// 資源的讀取方式：
/// Resource(Developer) 模式從 Resources/ 讀取，RunTime 模式依 ResourceWebPathMgr 的路徑從網路下載
/// </summary>
public static class C_ResourceControl
{
	public static ENUM_ResourceType NowResourceType = ENUM_ResourceType.Resource;

	// 目前的語系，讀入本機存檔時設定(GameDataManager)
	public static ENUM_LanguageType NowLanguageType = ENUM_LanguageType.ENUM_LanguageType_EN;

	// 營運商，"My"、"TEST" 使用 DBF 目錄，其他用 DBF_營運商
	public static string NowOperatorType = "My";

	// DBF 檔是否有編碼
	public static bool DBF_Encode = false;

	// 從網路下載的資料量(bytes)
	public static int DownLoadSize = 0;

	/// <summary>
	/// 在網址後加上版本(檔案時間)，檔案更新後網址就不同，不會讀到快取
	/// </summary>
	public static string TransferURL_ForVerion(string url, string time)
	{
		if (time == null || time.Length == 0)
			return url;

		if (url.IndexOf("?") >= 0)
			return url + "&v=" + time;
		return url + "?v=" + time;
	}
}
