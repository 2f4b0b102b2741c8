/*
 * Init must run first. It builds m_ResourceDBs with one IResourceDB per resource type, and
 * GetResourceDB logs and returns null for a type it lacks. PreLoadResource initialises one DB and
 * downloads its preload assets one after another. PrepareDownloadNewResource collects outdated
 * assets from all DBs into the shared m_NeedDownLoad. The ten coroutine wrappers then split that
 * list by index stride. Every download goes through StartDownLoad and FinishDownLoad.
 * FinishDownLoad stores the version in PlayerPrefs and passes the bundle to the asset type's
 * loader by reflection.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// 資源管理：每類資源一個資源庫(IResourceDB)。
/// DBF、語言在讀表前 PreLoadResource 時建立；音效、貼圖、角色、場景要等 DBF 讀完才能建立(InitResourceDB)。
/// RunTime 模式下需要更新的 AssetBundle 由 10 個 coroutine 分頭下載
/// </summary>
public static class ResourceMgr
{
	/// <summary>
	/// Null until Init; ResetResourceDB, InitResourceDB and PrepareDownloadNewResource iterate it
	/// without a check.
	/// </summary>
	private static Dictionary<ENUM_GameResourceType, IResourceDB> m_ResourceDBs = null;

	// 需要重新下載的資源
	private static List<IAssetElement> m_NeedDownLoad = new List<IAssetElement>();
	/// <summary>
	/// Must match the ten wrapper coroutines, because it is the stride that splits the list between
	/// them.
	/// </summary>
	private const int DOWNLOAD_COROUTINE_COUNT = 10;

	public static void Init()
	{
		// A fresh dictionary on each call, so calling Init again does not hit duplicate keys in
		// Add.
		m_ResourceDBs = new Dictionary<ENUM_GameResourceType, IResourceDB>();
		m_ResourceDBs.Add(ENUM_GameResourceType.DBF, new DBFTextAssetDB());
		m_ResourceDBs.Add(ENUM_GameResourceType.Language, new LanguageTextDB());
		m_ResourceDBs.Add(ENUM_GameResourceType.Sound, new SoundClipDB());
		m_ResourceDBs.Add(ENUM_GameResourceType.Texture, new TextureDB());
		m_ResourceDBs.Add(ENUM_GameResourceType.Character, new CharacterDB());
		m_ResourceDBs.Add(ENUM_GameResourceType.Scene, new SceneDataDB());
	}

	// 清空所有資源庫，之後要重新 InitDB
	public static void ResetResourceDB()
	{
		foreach (IResourceDB db in m_ResourceDBs.Values)
		{
			db.ResetDB();
		}
	}

	/// <summary>
	/// 建立 DBF 讀完後才能建立的資源庫 (已建立的不動)
	/// </summary>
	public static void InitResourceDB()
	{
		foreach (IResourceDB db in m_ResourceDBs.Values)
		{
			db.InitDB(C_ResourceControl.NowResourceType);
		}
	}

	/// <summary>
	/// 建立這類資源的資源庫，並下載放在 AssetBundle 的資源
	/// </summary>
	public static IEnumerator PreLoadResource(ENUM_GameResourceType emType)
	{
		IResourceDB db = GetResourceDB(emType);
		if (db == null)
			yield break;

		// InitDB runs before GetPreLoadAsset so the list comes from the newly built DB.
		db.InitDB(C_ResourceControl.NowResourceType);

		List<IAssetElement> preLoadList = new List<IAssetElement>();
		db.GetPreLoadAsset(preLoadList);
		foreach (IAssetElement asset in preLoadList)
		{
			if (asset.IsLoaded())
				continue;

			WWW www = StartDownLoad(asset);
			if (www == null)
				continue;
			// Waits for each download before the next, so this preload is sequential.
			yield return www;
			FinishDownLoad(asset, www);
		}
	}

	public static T GetResource<T>(ENUM_GameResourceType emType, ResourceQuery Query) where T : IAssetElement
	{
		IResourceDB db = GetResourceDB(emType);
		if (db == null)
			return null;

		// The as cast gives null when the element is not a T.
		return db.GetResource(Query) as T;
	}

	public static void ReleaseAssetBundle(ENUM_GameResourceType emType)
	{
		IResourceDB db = GetResourceDB(emType);
		if (db != null)
		{
			db.ReleaseAssetBundle();
		}
	}

	public static void ReleaseAssetBundleAll()
	{
		if (m_ResourceDBs == null)
			return;

		foreach (IResourceDB db in m_ResourceDBs.Values)
		{
			db.ReleaseAssetBundle();
		}
	}

	#region 下載新版資源
	/// <summary>
	/// 找出所有版本比本機新的資源
	/// </summary>
	public static void PrepareDownloadNewResource()
	{
		// Cleared so a second preparation does not queue assets twice. The coroutines must start
		// after this.
		m_NeedDownLoad.Clear();
		foreach (IResourceDB db in m_ResourceDBs.Values)
		{
			db.GetNeedReDownLoadAsset(m_NeedDownLoad);
		}
		Debug.Log("需要更新的資源數:" + m_NeedDownLoad.Count);
	}

	public static IEnumerator DownloadNewResourceCoroutine1() { return DownloadNewResource(0); }
	public static IEnumerator DownloadNewResourceCoroutine2() { return DownloadNewResource(1); }
	public static IEnumerator DownloadNewResourceCoroutine3() { return DownloadNewResource(2); }
	public static IEnumerator DownloadNewResourceCoroutine4() { return DownloadNewResource(3); }
	public static IEnumerator DownloadNewResourceCoroutine5() { return DownloadNewResource(4); }
	public static IEnumerator DownloadNewResourceCoroutine6() { return DownloadNewResource(5); }
	public static IEnumerator DownloadNewResourceCoroutine7() { return DownloadNewResource(6); }
	public static IEnumerator DownloadNewResourceCoroutine8() { return DownloadNewResource(7); }
	public static IEnumerator DownloadNewResourceCoroutine9() { return DownloadNewResource(8); }
	public static IEnumerator DownloadNewResourceCoroutine10() { return DownloadNewResource(9); }

	// 第 slot 個 coroutine 下載清單中第 slot、slot+10、slot+20... 個資源
	private static IEnumerator DownloadNewResource(int slot)
	{
		// Example with 25 assets: slot 0 takes 0, 10, 20; slot 4 takes 4, 14, 24; slot 9 takes 9,
		// 19. Together the ten slots cover each index once.
		for (int i = slot; i < m_NeedDownLoad.Count; i += DOWNLOAD_COROUTINE_COUNT)
		{
			IAssetElement asset = m_NeedDownLoad[i];
			WWW www = StartDownLoad(asset);
			if (www == null)
				continue;
			yield return www;
			FinishDownLoad(asset, www);
		}
	}
	#endregion

	// 開始下載一個 AssetBundle 資源，沒有下載位址時傳回 null
	private static WWW StartDownLoad(IAssetElement asset)
	{
		string path = asset.GetAssetPath();
		if (path == null || path.Length == 0)
		{
			Debug.LogWarning("ResourceMgr:資源[" + asset.GetName() + "]沒有下載位址");
			return null;
		}
		// The version number lets Unity reuse a cached bundle of the same version instead of
		// downloading again.
		return WWW.LoadFromCacheOrDownload(path, asset.GetAssetVersionInt());
	}

	/// <summary>
	/// 下載成功時記下版本，並交給該類資源的 AssetBundleLoader
	/// </summary>
	private static void FinishDownLoad(IAssetElement asset, WWW www)
	{
		// On failure the stored version and the asset's download flag stay as they were.
		if (www.error != null)
		{
			Debug.LogError("ResourceMgr:資源[" + asset.GetName() + "]下載失敗 Error:" + www.error);
			return;
		}

		C_ResourceControl.DownLoadSize += www.size;
		// The version is stored under the asset path as the key.
		PlayerPrefs.SetInt(asset.GetAssetPath(), asset.GetAssetVersionInt());
		asset.SetNeedDownLoadFromServer(false);

		// 每種 TDataAsset<D,T> 有自己的 AssetBundleLoader
		MethodInfo addData = asset.GetType().GetMethod("AddDataToAssetBundleLoader", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
		if (addData != null)
		{
			addData.Invoke(null, new object[] { asset.GetName(), www });
		}
	}

	private static IResourceDB GetResourceDB(ENUM_GameResourceType emType)
	{
		IResourceDB db;
		if (m_ResourceDBs == null || !m_ResourceDBs.TryGetValue(emType, out db))
		{
			Debug.LogWarning("ResourceMgr:沒有[" + emType + "]的資源庫");
			return null;
		}
		return db;
	}
}
