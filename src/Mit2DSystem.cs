/*
 * Keeps the scene and HUD camera objects together with their tk2dCamera components, a lock flag
 * that MainState checks before letting the player move the camera, and a tap tolerance in pixels.
 * The setters look up the component once. ResolutionRatio prefers the HUD camera and falls back to
 * the scene camera.
 */
using UnityEngine;

/// <summary>
/// 2D 系統: 記住場景相機 (tk2dCamera_Scene) 與介面相機 (tk2dCamera_HUD)，相機鎖定，觸控容許值。
/// Project2App 建立一份 (mit2DSystem / minoLinSystem)。
/// </summary>
public class Mit2DSystem
{
	/// <summary>
	/// 點擊判定的容許移動量 (像素)，超過算拖曳
	/// </summary>
	public int TouchFT = 10;

	/// <summary>
	/// 鎖定時場景相機不能拖曳縮放
	/// </summary>
	public bool m_LockMainCamera = false;

	private GameObject m_MainCameraObject;
	private tk2dCamera m_MainCamera;
	private GameObject m_GUICameraObject;
	private tk2dCamera m_GUICamera;

	/// <summary>
	/// 螢幕高度與介面相機設計解析度的比值 (螢幕像素 / 設計像素)
	/// </summary>
	public float ResolutionRatio
	{
		get
		{
			// Example: Screen.height 1536 with nativeResolutionHeight 768 gives 2.0. With no
			// camera, or a height of zero or less, the result is 1 and no division happens.
			tk2dCamera cam = m_GUICamera != null ? m_GUICamera : m_MainCamera;
			if (cam == null || cam.nativeResolutionHeight <= 0 || Screen.height <= 0)
				return 1.0f;
			return (float)Screen.height / (float)cam.nativeResolutionHeight;
		}
	}

	public void SetMainCamera(GameObject cameraObject)
	{
		m_MainCameraObject = cameraObject;
		// Null when the object has no tk2dCamera; MainState treats a null camera as "do not move".
		m_MainCamera = cameraObject != null ? cameraObject.GetComponent<tk2dCamera>() : null;
	}

	public void SetGUICamera(GameObject cameraObject)
	{
		m_GUICameraObject = cameraObject;
		m_GUICamera = cameraObject != null ? cameraObject.GetComponent<tk2dCamera>() : null;
	}

	public tk2dCamera GetMainCamera()
	{
		return m_MainCamera;
	}

	public GameObject GetMainCameraObject()
	{
		return m_MainCameraObject;
	}

	public tk2dCamera GetGUICamera()
	{
		return m_GUICamera;
	}

	public GameObject GetGUICameraObject()
	{
		return m_GUICameraObject;
	}

	public void LockMainCamera()
	{
		m_LockMainCamera = true;
	}

	public void UnLockMainCamera()
	{
		m_LockMainCamera = false;
	}
}
