/*
 * Static helpers that move and zoom the main scene camera, which they take from
 * Project2App.instance.mit2DSystem, using DOTween. MoveToBuilding looks up a building through
 * mapManager and hands its position to MoveTo. MoveTo calls onComplete on each early return (no
 * camera, or a time of zero or less) and otherwise passes it to the tween.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 場景相機的移動與縮放 (Mit2DSystem 的場景相機)。也以 MinoLinCamera 之名使用。
/// </summary>
public static class Mit2DCamera
{
	/// <summary>
	/// 相機移到 (x, y)，time 秒；time 為 0 時立即到位。z 不變。
	/// </summary>
	public static void MoveTo(float x, float y, float time, TweenCallback onComplete = null)
	{
		GameObject cameraObject = Project2App.instance.mit2DSystem.GetMainCameraObject();
		if (cameraObject == null)
		{
			if (onComplete != null)
				onComplete();
			return;
		}

		Vector3 target = new Vector3(x, y, cameraObject.transform.position.z);
		// Kills earlier moves without completing them, so their callbacks never run and the newest
		// move wins.
		cameraObject.transform.DOKill(false);
		if (time <= 0.0f)
		{
			cameraObject.transform.position = target;
			if (onComplete != null)
				onComplete();
			return;
		}

		Tweener tween = cameraObject.transform.DOMove(target, time, false).SetEase(Ease.OutCubic);
		if (onComplete != null)
			tween.OnComplete(onComplete);
	}

	/// <summary>
	/// 縮放到 zoomFactor，time 秒
	/// </summary>
	public static void ZoomTo(float zoomFactor, float time)
	{
		tk2dCamera camera = Project2App.instance.mit2DSystem.GetMainCamera();
		if (camera == null)
			return;

		if (time <= 0.0f)
		{
			camera.ZoomFactor = zoomFactor;
			return;
		}

		// The tween reads and writes ZoomFactor through closures over this camera.
		DOTween.To(() => camera.ZoomFactor, v => camera.ZoomFactor = v, zoomFactor, time).SetEase(Ease.OutCubic);
	}

	/// <summary>
	/// 相機移到建築物上 (0.5 秒)；找不到建築時直接回呼。
	/// </summary>
	public static void MoveToBuilding(int buildingGUID, TweenCallback onComplete)
	{
		// A missing mapManager is treated like a missing building.
		Building building = Project2App.instance.mapManager != null ? Project2App.instance.mapManager.FindBuilding(buildingGUID) : null;
		if (building == null)
		{
			if (onComplete != null)
				onComplete();
			return;
		}

		MoveTo(building.transform.position.x, building.transform.position.y, 0.5f, onComplete);
	}
}
