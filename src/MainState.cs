/*
 * A scene state that updates the role system every frame after the base update. When CanMoveCamera
 * allows it, the same frame drives the scene camera from the mouse: a press records an anchor,
 * holding drags the camera relative to that anchor, releasing flings it with an iTween glide, and
 * the scroll wheel zooms about the cursor. The two drag flags are shared by update, UpdateCamera
 * and the public SetIsCameraMovingFlag and SetMouseDown, so other code can cancel or re-anchor a
 * drag. Every camera position passes through ClampCameraPosition.
 */
using UnityEngine;
using System.Collections.Generic;
using GameFramework;

/// <summary>
/// 主城(管理/拜訪)狀態。MapManager 建好地圖後切換進來；
/// 每個 frame 更新角色系統，並處理拖曳與滾輪移動、縮放主城的相機
/// </summary>
public class MainState : SceneState
{
	#region property
	protected Project2App gameApplication
	{
		// Yields null when qn is not a Project2App, and the members below use the result without
		// checking.
		get { return qn as Project2App; }
	}
	#endregion

	/// <summary>
	/// Screen point of the press; hold offsets are measured from it, so per-frame truncation never
	/// builds up.
	/// </summary>
	int mouseDownX = 0;
	int mouseDownY = 0;
	Vector3 mouseDownCameraPosition;
	/// <summary>
	/// A fling needs both flags: m_IsCameraBeginMove is set by a press the HUD did not eat, and
	/// m_IsCameraMoving is set while the button stays down.
	/// </summary>
	bool m_IsCameraMoving = false;
	bool m_IsCameraBeginMove = false;
	/// <summary>
	/// Last sampled hold point; the fling uses the distance from here to the release point.
	/// </summary>
	int mouseHoldX = 0;
	int mouseHoldY = 0;
	/// <summary>
	/// Only set on press, so both 0.05 s gates measure time since the press.
	/// </summary>
	float lastMouseHoldTime = 0;

	public bool IsCameraMoving { get { return m_IsCameraMoving; } }

	public MainState(string name, string sceneName, GameApplication gameApplication)
	: base(name, sceneName, gameApplication)
	{
	}

	protected override List<string> getRequireMusics()
	{
		return null;
	}

	public override void suspend()
	{
		Debug.Log("MainState.suspend");
		base.suspend();
	}

	public override void resume()
	{
		Debug.Log("MainState.resume");
		base.resume();
	}

	public override void begin()
	{
		base.begin();

		// Reads the role data without a null check, so it must be loaded before this state begins.
		Debug.Log("進入主城 MainState.begin 角色[" + gameApplication.roleSystem.GetRoleData().baseRoleData.roleName + "]");

		// Clears any drag left from before the state was entered.
		m_IsCameraMoving = false;
		m_IsCameraBeginMove = false;

		Project2App.Inittk2dUIAudioManager();
	}

	public override void update()
	{
		base.update();

		gameApplication.roleSystem.Update();

		if (CanMoveCamera())
		{
			UpdateCamera();
		}
		else
		{
			// 相機不能動的期間放開滑鼠，不接著滑動
			m_IsCameraMoving = false;
			m_IsCameraBeginMove = false;
		}
	}

	public override void end()
	{
		base.end();
	}

	/// <summary>
	/// 建築物搬移、放置結束時呼叫，放開滑鼠時相機不再接著滑動
	/// </summary>
	public void SetIsCameraMovingFlag(bool flag)
	{
		m_IsCameraMoving = flag;
		m_IsCameraBeginMove = flag;
	}

	/// <summary>
	/// 重新記錄按下的座標，之後的拖曳從這裡算起，相機不會跳動
	/// </summary>
	public void SetMouseDown(int x, int y)
	{
		mouseDownX = x;
		mouseDownY = y;
		mouseHoldX = x;
		mouseHoldY = y;
		// Restarts the 0.05 s gate from this moment.
		lastMouseHoldTime = Time.time;
		GameObject cameraObject = gameApplication.mit2DSystem.GetMainCameraObject();
		// With no camera object, the previous anchor position is kept.
		if (cameraObject != null)
		{
			mouseDownCameraPosition = cameraObject.transform.position;
		}
	}

	// 地圖完成、沒有鎖住輸入的介面，且不在搬移建築物、拖曳市民或點在 HUD 上時，相機才能動
	private bool CanMoveCamera()
	{
		MapManager mapManager = gameApplication.mapManager;
		if (mapManager == null || GUIHUD.instance == null)
			return false;

		if (gameApplication.mit2DSystem.GetMainCamera() == null || gameApplication.mit2DSystem.m_LockMainCamera)
			return false;

		if (mapManager.IsLockInputMenuOpen() || mapManager.IsBuildingMoving() || mapManager.DragingBunkerCitizen)
			return false;

		// 道路編輯中，只有 HUD 允許時才移動相機
		if (mapManager.RoadEditMode && !GUIHUD.instance.IsCameraMoveInRoadEdit)
			return false;

		if (GUIHUD.instance.IsDragLeftRightMenu())
			return false;

		return true;
	}

	private void UpdateCamera()
	{
		int x = (int)Input.mousePosition.x;
		int y = (int)Input.mousePosition.y;

		Mit2DSystem mit2DSystem = gameApplication.mit2DSystem;
		GameObject cameraObject = mit2DSystem.GetMainCameraObject();

		// 按下：記錄起點，停止正在滑動的相機
		if (Input.GetKeyDown(KeyCode.Mouse0))
		{
			// Returning here also skips the scroll wheel for this frame.
			if (GUIHUD.instance.EatInput())
				return;

			SetMouseDown(x, y);
			// Stops the running fling so it does not fight the new drag.
			iTween.Stop(cameraObject);
			m_IsCameraBeginMove = true;
		}

		// 按著：相機跟著手指移動(以按下時的位置計算，不累積誤差)
		if (Input.GetKey(KeyCode.Mouse0) && m_IsCameraBeginMove)
		{
			if (Time.time - lastMouseHoldTime > 0.05f)
			{
				// Example: ZoomFactor 1.25 gives 0.8 and ResolutionRatio 2 gives 0.5, so a 100 px
				// drag moves the camera (int)(100*0.8*0.5) = 40 units.
				float cameraMapZoomRate = 1f / mit2DSystem.GetMainCamera().ZoomFactor;
				float resolutionRatio = 1f / mit2DSystem.ResolutionRatio;
				int offsetX = (int)((x - mouseDownX) * cameraMapZoomRate * resolutionRatio);
				int offsetY = (int)((y - mouseDownY) * cameraMapZoomRate * resolutionRatio);

				// Subtracting the offset makes the map follow the finger, so dragging right moves
				// the camera left.
				cameraObject.transform.position = ClampCameraPosition(mouseDownCameraPosition.x - offsetX, mouseDownCameraPosition.y - offsetY, 0f);
				mouseHoldX = x;
				mouseHoldY = y;
			}
			m_IsCameraMoving = true;
		}

		// 放開：相機往拖曳的方向再滑一段
		if (m_IsCameraMoving && m_IsCameraBeginMove && Input.GetKeyUp(KeyCode.Mouse0))
		{
			if (Time.time - lastMouseHoldTime > 0.05f)
			{
				float cameraMapZoomRate = 1f / mit2DSystem.GetMainCamera().ZoomFactor;
				float resolutionRatio = 1f / mit2DSystem.ResolutionRatio;
				// The fling is twice the movement since the last sample: 15 px at zoom 1 and ratio
				// 1 gives 30 units.
				int offsetX = (int)((x - mouseHoldX) * 2 * cameraMapZoomRate * resolutionRatio);
				int offsetY = (int)((y - mouseHoldY) * 2 * cameraMapZoomRate * resolutionRatio);

				// A margin of 200 keeps the fling target 200 units (times the zoom correction)
				// inside the drag bounds.
				Vector3 target = ClampCameraPosition(cameraObject.transform.position.x - offsetX, cameraObject.transform.position.y - offsetY, 200f);
				iTween.MoveTo(cameraObject, iTween.Hash("name", "MoveCamera", "x", target.x, "y", target.y, "time", 0.5f, "easetype", iTween.EaseType.easeOutCirc));
			}
			// Cleared even when the gate fails, so a tap shorter than 0.05 s does not fling.
			m_IsCameraMoving = false;
			m_IsCameraBeginMove = false;
		}

		// 滾輪：以游標位置為中心縮放(0.5 ~ 1.5)
		float wheel = Input.GetAxis("Mouse ScrollWheel");
		if (wheel != 0.0f)
		{
			Vector3 oldPos = mit2DSystem.GetMainCamera().camera.ScreenToWorldPoint(Input.mousePosition);

			// The limit is tested before the 0.1 step, so the value can pass it by up to one step,
			// for example 1.45 becomes 1.55.
			if (wheel > 0.0f && mit2DSystem.GetMainCamera().ZoomFactor < 1.5f)
				mit2DSystem.GetMainCamera().ZoomFactor += 0.1f;
			else if (wheel < 0.0f && mit2DSystem.GetMainCamera().ZoomFactor > 0.5f)
				mit2DSystem.GetMainCamera().ZoomFactor -= 0.1f;

			// The matrix must be rebuilt before the second ScreenToWorldPoint, or newPos would
			// equal oldPos.
			mit2DSystem.GetMainCamera().UpdateCameraMatrix();

			Vector3 newPos = mit2DSystem.GetMainCamera().camera.ScreenToWorldPoint(Input.mousePosition);
			// Moving the camera by the shift keeps the world point under the cursor fixed while
			// zooming.
			Vector3 tmpPos = cameraObject.transform.position - (newPos - oldPos);
			cameraObject.transform.position = ClampCameraPosition(tmpPos.x, tmpPos.y, 0f);
		}
	}

	// 相機範圍 x:-1200~1470, y:-230~1800，依縮放修正；margin 為往內縮的距離
	private Vector3 ClampCameraPosition(float x, float y, float margin)
	{
		float posCamCorrFactor = Mit2DUtility.GetCameraPosCorrFactor(gameApplication.mit2DSystem.GetMainCamera().ZoomFactor);

		// Example: margin 200 with factor 1 limits x to -1000..1270.
		float maxX = (1470f - margin) * posCamCorrFactor;
		float minX = (-1200f + margin) * posCamCorrFactor;
		float maxY = (1800f - margin) * posCamCorrFactor;
		float minY = (-230f + margin) * posCamCorrFactor;

		return new Vector3(Mathf.Clamp(x, minX, maxX), Mathf.Clamp(y, minY, maxY), -1000);
	}
}
