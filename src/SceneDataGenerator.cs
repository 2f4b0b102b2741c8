/*
 * Reports a scene's readiness through the callback. It reports at once when the resource store has
 * no such scene or the scene is already loaded. Otherwise a coroutine on Project2App reports
 * progress every frame, followed by one final completion.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 取得場景資料。打包在程式裡的場景立刻回報完成；放在 AssetBundle 的場景每個 frame 回報進度直到下載完成。
/// 回呼參數：場景名稱、是否完成、進度、附帶資料
/// </summary>
public static class SceneDataGenerator
{
	public static void DownLoadScene(string SceneName, Action<string, bool, float, object> CallBack)
	{
		ISceneData sceneData = ResourceMgr.GetResource<ISceneData>(ENUM_GameResourceType.Scene, new ResourceQuery(SceneName));
		if (sceneData == null)
		{
			// 資源庫中沒有的場景視為打包在程式裡
			CallBack(SceneName, true, 1.0f, null);
			return;
		}

		if (sceneData.IsLoaded())
		{
			// This path passes the scene's current progress, while the other completion paths pass
			// a fixed 1.0.
			CallBack(SceneName, true, sceneData.GetProgress(), null);
			return;
		}

		Project2App.instance.StartCoroutine(WaitScene(SceneName, sceneData, CallBack));
	}

	private static IEnumerator WaitScene(string SceneName, ISceneData sceneData, Action<string, bool, float, object> CallBack)
	{
		// Polled once per frame, because yield return null resumes on the next frame. The last
		// call always passes true and 1.0.
		while (!sceneData.IsLoaded())
		{
			CallBack(SceneName, false, sceneData.GetProgress(), null);
			yield return null;
		}
		CallBack(SceneName, true, 1.0f, null);
	}
}
