/*
 * Downloads ResourcePath.xml from the configured web server root and builds one C_ResourceWebPath
 * per fixed category, stored by category name. The three lookups read that table and fall back to
 * an empty string or 0 for a category that is absent. Until the coroutine finishes, every lookup
 * returns those fallbacks.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// RunTime 模式下各類資源在網路上的路徑與版本。
/// 路徑表是 Web Server 上的 ResourcePath.xml：根節點下每類資源一個節點(dbf、language、sound、texture、character、scenes)，
/// 其下每個檔案一個節點，屬性 Name、Dir(版本目錄)、Time；檔案網址為 Web Server/類別/Dir/Name
/// </summary>
public static class ResourceWebPathMgr
{
	private static readonly string[] RESOURCE_NAMES = { "dbf", "language", "sound", "texture", "character", "scenes" };

	// key:資源類別名稱
	private static Dictionary<string, C_ResourceWebPath> m_ResourcePaths = new Dictionary<string, C_ResourceWebPath>();

	public static IEnumerator LoadAllResourcePath(Project2ConfigReader ConfigReader)
	{
		// Cleared first so that a repeated load rebuilds the table instead of throwing on Add with
		// a duplicate key; each early exit below leaves the table empty.
		m_ResourcePaths.Clear();

		string rootUrl = ConfigReader.GetWebServerConfig().ServerURL;
		if (rootUrl == null || rootUrl.Length == 0)
		{
			Debug.LogError("ResourceWebPathMgr:沒有WebServer的設定資訊");
			yield break;
		}
		// Without the trim, a root ending in '/' would give a URL containing '//ResourcePath.xml'.
		rootUrl = rootUrl.TrimEnd('/');

		WWW www = new WWW(rootUrl + "/ResourcePath.xml");
		yield return www;

		if (www.error != null)
		{
			Debug.LogError("ResourceWebPathMgr:無法載入資源路徑表[" + www.url + "] Error:" + www.error);
			yield break;
		}

		XmlDocument xmlDoc = new XmlDocument();
		// With no resolver, any external entities or DTDs named by the downloaded XML are not
		// fetched.
		xmlDoc.XmlResolver = null;
		xmlDoc.LoadXml(www.text);

		foreach (string resourceName in RESOURCE_NAMES)
		{
			C_ResourceWebPath webPath = new C_ResourceWebPath();
			// SelectSingleNode yields null when the root has no child named after the category,
			// and that null is passed on as is.
			webPath.ParserFromXmlNode(xmlDoc.DocumentElement.SelectSingleNode(resourceName), rootUrl, resourceName);
			m_ResourcePaths.Add(resourceName, webPath);
		}
	}

	/// <summary>
	/// 檔案的網址，找不到傳回空字串
	/// </summary>
	public static string GetPath(string ResourceName, string FileName)
	{
		C_ResourceWebPath webPath;
		// A category is found only if it is one of RESOURCE_NAMES and the last load got past
		// parsing.
		if (!m_ResourcePaths.TryGetValue(ResourceName, out webPath))
			return string.Empty;
		return webPath.GetPath(FileName);
	}

	/// <summary>
	/// 檔案的版本，找不到傳回 0
	/// </summary>
	public static int GetVersionInt(string ResourceName, string FileName)
	{
		C_ResourceWebPath webPath;
		if (!m_ResourcePaths.TryGetValue(ResourceName, out webPath))
			return 0;
		return webPath.GetVersionInt(FileName);
	}

	/// <summary>
	/// 這類資源的檔案數
	/// </summary>
	public static int GetResourceSize(string ResourceName)
	{
		C_ResourceWebPath webPath;
		if (!m_ResourcePaths.TryGetValue(ResourceName, out webPath))
			return 0;
		return webPath.GetSize();
	}
}
