/*
 * Stores finished AssetBundle downloads by resource name, then hands out assets from them or
 * releases them. DoDownLoad_UnityCache is a coroutine that loads through Unity's
 * cache-or-download. It writes the outcome into the caller's DownLoadData and, on success, stores
 * the WWW under the given name. The getters and ReleaseAsset then find that entry by the element's
 * name, so nothing can be read before the download has been stored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 保存下載完成的 AssetBundle (以資源名稱為 key)，供 TDataAsset 取出資源、釋放
/// </summary>
public class AssetBundleLoader
{
	// key:資源名稱
	private Dictionary<string, WWW> m_DownLoaded = new Dictionary<string, WWW>();

	public void AddNewData_ForDownLoadSuccess(string name, WWW www)
	{
		// A repeated name replaces the entry stored earlier.
		m_DownLoaded[name] = www;
	}

	public WWW GetWWW(string name)
	{
		WWW www;
		if (m_DownLoaded.TryGetValue(name, out www))
			return www;
		return null;
	}

	/// <summary>
	/// 從已下載的 AssetBundle 取出資源，還沒下載時傳回 null
	/// </summary>
	public T GetDownLoadT_ByIAssetElement<T>(IAssetElement element) where T : Object
	{
		WWW www = GetWWW(element.GetName());
		if (www == null || www.assetBundle == null)
			return null;

		AssetBundle bundle = www.assetBundle;
		// The bundle's main asset is tried first; if it is missing or not a T, the asset with the
		// element's name is loaded instead.
		T asset = bundle.mainAsset as T;
		if (asset == null)
		{
			asset = bundle.Load(element.GetName(), typeof(T)) as T;
		}
		return asset;
	}

	/// <summary>
	/// 場景的 AssetBundle 是否已下載完成
	/// </summary>
	public bool GetDownLoadScene_ByIAssetElement(IAssetElement element)
	{
		WWW www = GetWWW(element.GetName());
		// A scene counts as ready only when the download is done and has no error.
		return www != null && www.isDone && www.error == null;
	}

	public void ReleaseAsset(string name)
	{
		WWW www = GetWWW(name);
		if (www == null)
			return;

		if (www.assetBundle != null)
		{
			// Unload(false) frees the bundle data but keeps objects already loaded from it.
			www.assetBundle.Unload(false);
		}
		m_DownLoaded.Remove(name);
	}

	/// <summary>
	/// 下載(有快取時用快取) AssetBundle，結果寫進 pLoadData，成功的加入本載入器
	/// </summary>
	public IEnumerator DoDownLoad_UnityCache(string Name, string URL, int Version, DownLoadData pLoadData)
	{
		WWW www = WWW.LoadFromCacheOrDownload(URL, Version);
		pLoadData.www = www;
		// Yielding the WWW resumes this coroutine when the download ends.
		yield return www;

		if (www.error != null)
		{
			Debug.LogError("AssetBundleLoader:下載失敗[" + URL + "] Error:" + www.error);
			pLoadData.bFaild = true;
			yield break;
		}

		pLoadData.theAssetBundle = www.assetBundle;
		pLoadData.bSuccess = true;
		AddNewData_ForDownLoadSuccess(Name, www);
	}
}
