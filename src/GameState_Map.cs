/*
 * Runs three scene states of the game loop together with the bookkeeping for scene downloads.
 * FightState turns touch pinches, mouse drags, release flings and the scroll wheel into camera
 * zoom and pan, clamped to map bounds that scale with the zoom, and it does so only while combat
 * is in a state that allows camera input. The Enter key toggles a GM command window. LoadingState
 * first downloads and shows its own loading scene, then downloads the scenes listed in a
 * DungeonLoadingData and loads them. When all of them are done and no level load is running, it
 * asks through an async message to switch to the next state, and its own handler performs the
 * switch.
 */
using UnityEngine;
using System.Collections.Generic;
using tk2dRuntime.TileMap;
using GameFramework;

public class FightState : SceneState
{
	MapManager mapManager;
	/// <summary>
	/// Cached in begin(), and update() calls it directly, so begin() must run before the first
	/// update().
	/// </summary>
	CombatManager combatManager;

	/// <summary>
	/// Screen position where the current drag was anchored; drag offsets are measured from here,
	/// not frame to frame.
	/// </summary>
	int mouseDownX = 0;
	int mouseDownY = 0;
	/// <summary>
	/// Camera position taken at the drag anchor, so each drag frame sets the camera to this
	/// position minus the scaled offset and rounding errors never build up.
	/// </summary>
	Vector3 mouseDownCameraPosition;
	/// <summary>
	/// Set while the left button is held, and cleared on release or by a pinch frame; the release
	/// fling runs only when it is set.
	/// </summary>
	bool m_IsCameraMoving = false;
    /// <summary>
    /// Set when a press anchors a drag or when a pinch ends on one finger, and cleared after the
    /// release branch runs.
    /// </summary>
    bool m_IsCameraBeginMove = false;
    /// <summary>
    /// True once a pinch has a baseline; the first pinch frame only records lastTouchDist and
    /// lastTouchCenter.
    /// </summary>
    bool m_IsCameraZooming = false;
    /// <summary>
    /// Last drag-frame pointer position, updated each drag frame, so the release fling sees only
    /// the movement since the previous drag frame.
    /// </summary>
    int mouseHoldX = 0;
	int mouseHoldY = 0;
	/// <summary>
	/// Set on a press or re-anchor and not during a drag, so it measures time since the drag began.
	/// </summary>
	float lastMouseHoldTime = 0;
    /// <summary>
    /// Pinch midpoint and finger distance from the previous pinch frame, used to get per-frame
    /// deltas.
    /// </summary>
    Vector2 lastTouchCenter;
    float lastTouchDist;

	public bool IsCameraMoving { get { return m_IsCameraMoving; } }

	/// <summary>
	/// Flipped on every Enter or keypad Enter press in update().
	/// </summary>
	bool isGMMode = false;
    public FightState( string name, string sceneName, GameApplication gameApplication )
	: base( name, sceneName, gameApplication )
    {
        
    }

    protected override List<string> getRequireMusics()
    {
		return null;
    }

    public override void suspend()
    {
        Debug.Log( "FightState.suspend" );
        base.suspend();
    }

    public override void resume()
    {
        Debug.Log( "FightState.resume" );
        base.resume();
    }

	/// <summary>
	/// Caches the managers, resets the zoom, saves game data, and marks the current role as
	/// attacking before the fight input loop starts.
	/// </summary>
	public override void begin()
	{
		mapManager = Project2App.instance.mapManager;
		combatManager = Project2App.instance.combatManager;

        // 0.5 is the smallest value the pinch and wheel clamps in update() allow.
        Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor = 0.5f;
        Project2App.instance.m_GameDataManager.SaveData();

        Project2App.instance.roleSystem.SetTemp_GameState(Project2App.instance.roleSystem.GetRoleData().roleDBID, ENUM_RoleGameState.ENUM_RoleGameState_Attack);

        Project2App.Inittk2dUIAudioManager();  //桌機版不用
		
 
    }


	/// <summary>
	/// Camera input is handled only while the main camera is not locked, no lock-input menu is
	/// open, no god power or tactical skill is being cast, the fight HUD is not taking the input,
	/// and combat data exists whose state is neither End nor OpenningBattle. Outside those
	/// conditions only the Enter key check runs.
	/// </summary>
	public override void update()
	{

        //防止進入多點觸控三帶一
        int x = (int)Input.mousePosition.x;
        int y = (int)Input.mousePosition.y;
        
        //鎖定相機不讓拉
        if (!Project2App.instance.mit2DSystem.m_LockMainCamera
            && !Project2App.instance.mapManager.IsLockInputMenuOpen()
            && !combatManager.IsGodPowerCasting()
            && !combatManager.IsTacticalCasting()
			&& !GUIHUDFight.instance.IsOnEatInputCollider()
            && Project2App.instance.combatManager.GetCombatData() != null
            && Project2App.instance.combatManager.GetCombatData().state != ENUM_CombatState.ENUM_CombatState_End
            && Project2App.instance.combatManager.GetCombatData().state != ENUM_CombatState.ENUM_CombatState_OpenningBattle)
        {
            // Two touches mean pinch zoom; one or no touch falls to the mouse branch below.
            if (Input.touchCount == 2)
            {
                // Zoom is applied only on frames where both fingers moved.
                if (Input.GetTouch(0).phase == TouchPhase.Moved && Input.GetTouch(1).phase == TouchPhase.Moved)
                {

                    //O 僅縮放: 放大縮小地圖
                    //O 同時縮放和移動: 目前測試是縮放
                    Touch recentTouch0 = Input.GetTouch(0);
                    Touch recentTouch1 = Input.GetTouch(1);
                    float dist = Vector2.Distance(recentTouch0.position, recentTouch1.position);
                    Vector2 center = (recentTouch0.position + recentTouch1.position) / 2f;

                    // Skipped on the first pinch frame, because there is no baseline distance yet.
                    if (m_IsCameraZooming)
                    {

                        // Positive when the fingers spread apart, which raises ZoomFactor.
                        float delta = dist - lastTouchDist;

                        // World point under the pinch midpoint before zooming; the camera is
                        // shifted afterward so this point stays under the fingers.
                        Vector3 oldPos = Project2App.instance.mit2DSystem.GetMainCamera().camera.ScreenToWorldPoint(center);

                        // Example: fingers spread 100 px gives 0.3; at ZoomFactor 0.5 the rate is
                        // 2, giving 0.6; at ResolutionRatio 1 it stays 0.6, so ZoomFactor goes
                        // from 0.5 to 1.1.
                        float zoomStep = delta * 0.003f;
                        float cameraMapZoomRate = 1f / Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor;
                        zoomStep *= cameraMapZoomRate;
                        //camera相機校正
                        float resolutionRatio = 1f / (Project2App.instance.mit2DSystem.ResolutionRatio);
                        zoomStep *= resolutionRatio;


                        Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor += zoomStep;
                        // Keeps ZoomFactor within 0.5 to 1.5, the same range the wheel and begin()
                        // use.
                        if (Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor > 1.5f)
                            Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor = 1.5f;
                        else if (Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor < 0.5f)
                            Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor = 0.5f;

                        // The matrix must be rebuilt before the second ScreenToWorldPoint, or
                        // newPos would still use the old zoom and match oldPos.
                        Project2App.instance.mit2DSystem.GetMainCamera().UpdateCameraMatrix();

                        Vector3 newPos = Project2App.instance.mit2DSystem.GetMainCamera().camera.ScreenToWorldPoint(center);

                        Vector3 changeOffset = newPos - oldPos;

                        // Moving the camera back by how far the point drifted puts the same world
                        // point under the midpoint again.
                        Vector3 tmpPos = Project2App.instance.mit2DSystem.GetMainCameraObject().transform.position - changeOffset;

                        Project2App.instance.mit2DSystem.GetMainCameraObject().transform.position = tmpPos;

                        // Stops the mouse branch from treating this as a drag that ends in a
                        // fling.
                        m_IsCameraMoving = false;

                        // If the midpoint moved more than 5 px, the camera also pans. It moves by
                        // lastTouchCenter minus center, so the content follows the fingers.
                        if (Vector2.Distance(lastTouchCenter, center) > 5)
                        {
                            int xx = (int)(lastTouchCenter.x - center.x);
                            int yy = (int)(lastTouchCenter.y - center.y);

                            //camera相機校正
                            xx = (int)(xx * cameraMapZoomRate);
                            yy = (int)(yy * cameraMapZoomRate);
                            
                            //resolution校正
                            xx = (int)(xx * resolutionRatio);
                            yy = (int)(yy * resolutionRatio);


                            // Every clamp in this method scales the same bounds by this
                            // zoom-dependent factor: x from -1200 to 1470 and y from -230 to 1800.
                            float posCamCorrFactor = Mit2DUtility.GetCameraPosCorrFactor(Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor);

                            float tmp_x = Project2App.instance.mit2DSystem.GetMainCameraObject().transform.position.x + xx;
							if (tmp_x > 1470f * posCamCorrFactor)
                                tmp_x = 1470f * posCamCorrFactor;
							else if (tmp_x < -1200f * posCamCorrFactor)
                                tmp_x = -1200f * posCamCorrFactor;

                            float tmp_y = Project2App.instance.mit2DSystem.GetMainCameraObject().transform.position.y + yy;
							if (tmp_y > 1800f * posCamCorrFactor)
                                tmp_y = 1800f * posCamCorrFactor;
							else if (tmp_y < -230f * posCamCorrFactor)
                                tmp_y = -230f * posCamCorrFactor;

                            // This path keeps the camera's current z, while the mouse paths force
                            // z to -1000.
                            Project2App.instance.mit2DSystem.GetMainCameraObject().transform.position = new Vector3(tmp_x, tmp_y, Project2App.instance.mit2DSystem.GetMainCameraObject().transform.position.z);

                        }

                    }

                    // Set after the zoom step, so the next pinch frame has a baseline to measure
                    // against.
                    m_IsCameraZooming = true;

                    lastTouchDist = dist;
                    lastTouchCenter = center;
                }
                // When one finger lifts, the drag is re-anchored on the finger that remains, so
                // one-finger panning continues without a jump.
                if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(1).phase == TouchPhase.Ended)
                {

                    mouseDownCameraPosition = Project2App.instance.mit2DSystem.GetMainCameraObject().transform.position;
                    if (Input.GetTouch(0).phase == TouchPhase.Ended)
                    {
                        mouseDownX = (int)Input.GetTouch(1).position.x;
                        mouseDownY = (int)Input.GetTouch(1).position.y;
                    }
                    else
                    {
                        mouseDownX = (int)Input.GetTouch(0).position.x;
                        mouseDownY = (int)Input.GetTouch(0).position.y;
                    }
                    // Cancels a running fling tween so it does not overwrite the new drag.
                    iTween.Stop(Project2App.instance.mit2DSystem.GetMainCameraObject());

                    if (Input.GetTouch(0).phase == TouchPhase.Ended)
                    {
                        mouseHoldX = (int)Input.GetTouch(1).position.x;
                        mouseHoldY = (int)Input.GetTouch(1).position.y;
                    }
                    else
                    {
                        mouseHoldX = (int)Input.GetTouch(0).position.x;
                        mouseHoldY = (int)Input.GetTouch(0).position.y;
                    }
                    lastMouseHoldTime = Time.time;
                    m_IsCameraBeginMove = true;
                    m_IsCameraZooming = false;
                }
            }
            else if (Input.touchCount < 2)
            {
				// A press anchors a new drag and cancels any fling in progress.
				if ( Input.GetKeyDown( KeyCode.Mouse0 ) )
                {
                    mouseDownCameraPosition = Project2App.instance.mit2DSystem.GetMainCameraObject().transform.position;
					mouseDownX = x;
					mouseDownY = y;
					iTween.Stop( Project2App.instance.mit2DSystem.GetMainCameraObject() );
					mouseHoldX = x;
					mouseHoldY = y;
					lastMouseHoldTime = Time.time;
                    m_IsCameraBeginMove = true;
                    m_IsCameraZooming = false;
				}
				
				// Drag movement starts 0.05 s after the press. Because lastMouseHoldTime is not
				// updated during the drag, the camera follows on every later frame.
				if ( Input.GetKey( KeyCode.Mouse0 ) )
				{
                    
					if ( Time.time - lastMouseHoldTime > 0.05f )
					{
                        // If a pinch was still marked active, the drag is re-anchored here so the
                        // pan does not jump from the pinch's old anchor.
                        if (m_IsCameraZooming)
                        {
                            mouseDownCameraPosition = Project2App.instance.mit2DSystem.GetMainCameraObject().transform.position;
                            mouseDownX = x;
                            mouseDownY = y;
                            iTween.Stop(Project2App.instance.mit2DSystem.GetMainCameraObject());
                            mouseHoldX = x;
                            mouseHoldY = y;
                            lastMouseHoldTime = Time.time;
                            m_IsCameraBeginMove = true;
                            m_IsCameraZooming = false;
                        }

						
                        // Example: a drag of 100 px right at ZoomFactor 0.5 and ResolutionRatio 1
                        // gives offsetX 200, so the camera x becomes the anchor x minus 200 and
                        // the map follows the pointer.
                        int offsetX = x - mouseDownX;
                        int offsetY = y - mouseDownY;

                        //camera相機校正
                        float cameraMapZoomRate = 1f / Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor;
                        offsetX = (int)(offsetX * cameraMapZoomRate);
                        offsetY = (int)(offsetY * cameraMapZoomRate);

                        //resolution校正
                        float resolutionRatio = 1f / (Project2App.instance.mit2DSystem.ResolutionRatio);
                        offsetX = (int)(offsetX * resolutionRatio);
                        offsetY = (int)(offsetY * resolutionRatio);

                        float posCamCorrFactor = Mit2DUtility.GetCameraPosCorrFactor(Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor);

                        float tmp_x = mouseDownCameraPosition.x - offsetX;
						if (tmp_x > 1470f * posCamCorrFactor)
                            tmp_x = 1470f * posCamCorrFactor;
						else if (tmp_x < -1200f * posCamCorrFactor)
                            tmp_x = -1200f * posCamCorrFactor;
                        
                        float tmp_y = mouseDownCameraPosition.y - offsetY;
						if (tmp_y > 1800f * posCamCorrFactor)
                            tmp_y = 1800f * posCamCorrFactor;
						else if (tmp_y < -230f * posCamCorrFactor)
                            tmp_y = -230f * posCamCorrFactor;

                        Project2App.instance.mit2DSystem.GetMainCameraObject().transform.position = new Vector3(tmp_x, tmp_y, -1000);
                        mouseHoldX = x;
						mouseHoldY = y;
					}
					// Set even before the 0.05 s delay has passed, so a short hold still counts as
					// moving.
					m_IsCameraMoving = true;
				}
				
                // A fling happens only on release, only for a drag that began with a press, and
                // only when no pinch is active.
                if (m_IsCameraMoving && Input.GetKeyUp(KeyCode.Mouse0) && m_IsCameraBeginMove && !m_IsCameraZooming)
				{
					// A release within 0.05 s of the press produces no fling, but the flags are
					// still cleared.
					if ( Time.time - lastMouseHoldTime > 0.05f )
					{
						// The last drag-frame delta is doubled. Example: 10 px at ZoomFactor 1 and
						// ResolutionRatio 1 gives a 20-unit fling.
						int offsetX = ( x - mouseHoldX ) * 2;
						int offsetY = ( y - mouseHoldY ) * 2;

                        float cameraMapZoomRate = 1f / Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor;
                        offsetX = (int)(offsetX * cameraMapZoomRate);
                        offsetY = (int)(offsetY * cameraMapZoomRate);

                        //resolution校正
                        float resolutionRatio = 1f / (Project2App.instance.mit2DSystem.ResolutionRatio);
                        offsetX = (int)(offsetX * resolutionRatio);
                        offsetY = (int)(offsetY * resolutionRatio);

                        float posCamCorrFactor = Mit2DUtility.GetCameraPosCorrFactor(Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor);

						float tmp_x = Project2App.instance.mit2DSystem.GetMainCameraObject().transform.position.x - offsetX;
						// The fling target is clamped 200 times the factor inside each edge; with
						// a factor of 1, x stays within -1000 to 1270 and y within -30 to 1600.
						if ( tmp_x > 1470f * posCamCorrFactor - 200f * posCamCorrFactor )
							tmp_x = 1470f * posCamCorrFactor - 200f * posCamCorrFactor;
						else if ( tmp_x < -1200f * posCamCorrFactor + 200f * posCamCorrFactor )
							tmp_x = -1200f * posCamCorrFactor + 200f * posCamCorrFactor;
                        
						float tmp_y = Project2App.instance.mit2DSystem.GetMainCameraObject().transform.position.y - offsetY;
						if ( tmp_y > 1800f * posCamCorrFactor - 200f * posCamCorrFactor )
							tmp_y = 1800f * posCamCorrFactor - 200f * posCamCorrFactor;
						else if ( tmp_y < -230f * posCamCorrFactor + 200f * posCamCorrFactor )
							tmp_y = -230f * posCamCorrFactor + 200f * posCamCorrFactor;
                        // The tween eases the camera to the target over 0.5 s; the next press or
                        // pinch end stops it through iTween.Stop.
                        iTween.MoveTo(Project2App.instance.mit2DSystem.GetMainCameraObject(), iTween.Hash("name", "MoveCamera", "x", tmp_x, "y", tmp_y, "time", 0.5f, "easetype", iTween.EaseType.easeOutCirc));
                        
					}
                    m_IsCameraMoving = false;
                    m_IsCameraBeginMove = false;

					
				}
				
                // The wheel steps zoom by 0.1 around the point under the cursor. The limit is
                // checked before the step, so a value such as 1.45 left by a pinch becomes 1.55.
                if (Input.GetAxis("Mouse ScrollWheel") > 0.0f )
                {

                    Vector3 oldPos = Project2App.instance.mit2DSystem.GetMainCamera().camera.ScreenToWorldPoint(Input.mousePosition);

                    if (Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor < 1.5f)
                        Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor += 0.1f;

                    // The camera matrix is rebuilt before the second ScreenToWorldPoint for the
                    // same reason as in the pinch path.
                    Project2App.instance.mit2DSystem.GetMainCamera().UpdateCameraMatrix();

                    Vector3 newPos = Project2App.instance.mit2DSystem.GetMainCamera().camera.ScreenToWorldPoint(Input.mousePosition);

                    Vector3 changeOffset = newPos - oldPos;

                    Vector3 tmpPos = Project2App.instance.mit2DSystem.GetMainCameraObject().transform.position - changeOffset;

                    
                    float posCamCorrFactor = Mit2DUtility.GetCameraPosCorrFactor(Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor);

                    float tmp_x = tmpPos.x;
                    if (tmp_x > 1470f * posCamCorrFactor)
                        tmp_x = 1470f * posCamCorrFactor;
                    else if (tmp_x < -1200f * posCamCorrFactor)
                        tmp_x = -1200f * posCamCorrFactor;

                    float tmp_y = tmpPos.y;
                    if (tmp_y > 1800f * posCamCorrFactor)
                        tmp_y = 1800f * posCamCorrFactor;
                    else if (tmp_y < -230f * posCamCorrFactor)
                        tmp_y = -230f * posCamCorrFactor;

                    Project2App.instance.mit2DSystem.GetMainCameraObject().transform.position = new Vector3(tmp_x, tmp_y, -1000);



                }
                if (Input.GetAxis("Mouse ScrollWheel") < 0.0f)
                {

                    Vector3 oldPos = Project2App.instance.mit2DSystem.GetMainCamera().camera.ScreenToWorldPoint(Input.mousePosition);

                    // Zooming out by wheel has the same check-before-step order, so 0.55 becomes
                    // 0.45.
                    if (Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor > 0.5f)
                        Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor -= 0.1f;

                    Project2App.instance.mit2DSystem.GetMainCamera().UpdateCameraMatrix();

                    Vector3 newPos = Project2App.instance.mit2DSystem.GetMainCamera().camera.ScreenToWorldPoint(Input.mousePosition);

                    Vector3 changeOffset = newPos - oldPos;

                    Vector3 tmpPos = Project2App.instance.mit2DSystem.GetMainCameraObject().transform.position - changeOffset;

                    float posCamCorrFactor = Mit2DUtility.GetCameraPosCorrFactor(Project2App.instance.mit2DSystem.GetMainCamera().ZoomFactor);
                    float tmp_x = tmpPos.x;
					if ( tmp_x > 1470f * posCamCorrFactor )
                        tmp_x = 1470f * posCamCorrFactor;
					else if ( tmp_x < -1200f * posCamCorrFactor )
                        tmp_x = -1200f * posCamCorrFactor;

                    float tmp_y = tmpPos.y;
					if ( tmp_y > 1800f * posCamCorrFactor )
                        tmp_y = 1800f * posCamCorrFactor;
					else if ( tmp_y < -230f * posCamCorrFactor )
                        tmp_y = -230f * posCamCorrFactor;

                    Project2App.instance.mit2DSystem.GetMainCameraObject().transform.position = new Vector3(tmp_x, tmp_y, -1000);

                }
            }
        }

		//enter或數字鍵盤enter做作弊視窗開關
		if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
		{
			// The window is opened and focused only if it is inactive, but isGMMode flips on every
			// press.
			if (!Singleton<GUIGMCommand>.instance.gameObject.activeSelf)
			{
				Singleton<GUIGMCommand>.instance.Open();
				Singleton<GUIGMCommand>.instance.m_TextInput.SetFocus(); //直接cursor到輸入
			}
			isGMMode = !isGMMode;
		}
		
    }

	public override void end()
	{
		base.end();
	}
}

/// <summary>
/// Message that LoadingState sends to itself through messageService, so the state change happens
/// asynchronously.
/// </summary>
public class LoadingStateMessage : Message
{
    public LoadingStateMessage(ENUM_MessageID emMessageID, object sender)
        : base(emMessageID, sender)
    {

    }

    public static string CHANGE_STATE = "LoadingStateMessageChangeState";

}
/// <summary>
/// Holds the download progress and done flag of one named scene; progress starts at 0.
/// </summary>
public class LoadingRequest
{
    public string loadingName { get; private set; }
    public float progress { get; private set; }
    public bool bFinish { get; private set; }

    public LoadingRequest(string loadingName)
    {
        this.loadingName = loadingName;
        bFinish = false;
    }

    public bool Isfinish()
    {
        return bFinish;
    }

    public void SetProgress(float progress)
    {
        this.progress = progress;
    }

    /// <summary>
    /// Sets the flag that Isfinish() returns.
    /// </summary>
    public void SetDown(bool value)
    {
        bFinish = value;
    }
}

/// <summary>
/// Tracks scene downloads by name, so the loading-data checks use the dictionary keys.
/// </summary>
public class DungeonLoadingData
{
    public Dictionary<string, LoadingRequest> scenes { get; private set; }
    public DungeonLoadingData()
    {
        scenes = new Dictionary<string, LoadingRequest>();
    }

    /// <summary>
    /// Returns true when no requests are registered.
    /// </summary>
    public bool IsLoadingFinish()
    {
        foreach (LoadingRequest request in scenes.Values)
        {
            if (!request.Isfinish())
                return false;
        }
        return true;
    }

    /// <summary>
    /// Dictionary.Add throws if a request with the same name is already registered.
    /// </summary>
    public void AddSceneLoadingRequest(string loadingName)
    {
        LoadingRequest request = new LoadingRequest(loadingName);
        scenes.Add(request.loadingName, request);
    }

    /// <summary>
    /// Names that were never registered are ignored here and in SetSceneDone.
    /// </summary>
    public void SetSceneProgress(string loadingName, float progress)
    {
        if (scenes.ContainsKey(loadingName))
        {
            scenes[loadingName].SetProgress(progress);
        }
    }

    public void SetSceneDone(string loadingName)
    {
        if (scenes.ContainsKey(loadingName))
        {
            scenes[loadingName].SetDown(true);
        }
    }
}

/// <summary>
/// Shows a loading scene while it downloads and loads the next scene, then hands over to the next
/// state.
/// </summary>
public class LoadingState : SceneState
{
    private const string TEMP_DUNGEON_LEVEL_NAME = "ST";

    private string m_NextStateName;
    private string m_NextSceneName;
    /// <summary>
    /// Created only in SetNextSceneState; update() and the download callbacks use it without a null
    /// check, so SetNextSceneState must be called before begin().
    /// </summary>
    private DungeonLoadingData m_CurrentLoadingData;

    public LoadingState(string name, string sceneName, GameApplication gameApplication)
    : base(name, sceneName, gameApplication)
    {
        // Registered once per instance in the constructor, so every CHANGE_STATE message sent
        // through this service runs ChangeStateHandler.
        GetGameApplication().messageService.RegisterListener(ENUM_MessageID.CHANGE_STATE, ChangeStateHandler);
    }

    public override void suspend()
    {
        Debug.Log("LoadingState.suspend");
        base.suspend();
    }

    public override void resume()
    {
        Debug.Log("LoadingState.resume");
        base.resume();
    }

    /// <summary>
    /// Starts the chain: the loading scene downloads first, and its callback starts the next-scene
    /// downloads.
    /// </summary>
    public override void begin()
    {
        StartDownload_LoadingScene();
    }

    /// <summary>
    /// On every frame where the loads are over, an empty next state name restarts the game; any
    /// other name sends a change-state message.
    /// </summary>
    public override void update()
    {
        base.update();
        if (CheckIsLoadOver())
        {
            if (m_NextStateName == string.Empty)
            {
                Project2App.instance.GameReStart();
            }
            else
            {
                Debug.Log("切換State:" + m_NextStateName);
                GetGameApplication().messageService.SendAsynMessage(new LoadingStateMessage(ENUM_MessageID.CHANGE_STATE, this));
            }
        }

		foreach ( LoadingRequest request in m_CurrentLoadingData.scenes.Values )
		{
			if ( request.Isfinish())
			{

			}
		}
    }

    /// <summary>
    /// Clears the target names but keeps m_CurrentLoadingData.
    /// </summary>
    public override void end()
    {
        base.end();
        m_NextStateName = string.Empty;
        m_NextSceneName = string.Empty;
    }

    /// <summary>
    /// Replaces any earlier loading data with a single request for nextSceneName.
    /// </summary>
    public void SetNextSceneState(string nextStateName, string nextSceneName, object Param)
    {
        m_NextStateName = nextStateName;
        m_NextSceneName = nextSceneName;
        m_CurrentLoadingData = new DungeonLoadingData();
        m_CurrentLoadingData.AddSceneLoadingRequest(nextSceneName);
    }

    private void StartDownload_LoadingScene()
    {
        SceneDataGenerator.DownLoadScene(m_SceneName, CB_UpdateDownload_LoadingScene_Progress);
    }
    private void StartDownload_NextScene()
    {
        foreach (LoadingRequest request in m_CurrentLoadingData.scenes.Values)
        {
            SceneDataGenerator.DownLoadScene(request.loadingName, CB_UpdateDownload_NextScene_Progress);
        }
    }

    /// <summary>
    /// The main scene replaces the current level. If more than one request exists, only the first
    /// other scene in key order is loaded additively, because of the break.
    /// </summary>
    private void Load_NextLevel()
    {
        Debug.Log("載入主場景:" + m_NextSceneName);
        Application.LoadLevel(m_NextSceneName);

        if (m_CurrentLoadingData.scenes.Count > 1)
        {
            foreach (string sceneName in m_CurrentLoadingData.scenes.Keys)
            {
                if (m_NextSceneName == sceneName)
                    continue;

                Debug.Log("要載入的副本場景:" + sceneName);
                Application.LoadLevelAdditive(sceneName);
                break;
            }
        }
    }

    /// <summary>
    /// Progress is ignored here. On completion of this state's own scene, that scene is loaded and
    /// the next-scene downloads start.
    /// </summary>
    private void CB_UpdateDownload_LoadingScene_Progress(string name, bool isDone, float progress, System.Object data)
    {
		if ( isDone && name == m_SceneName	)
        {
            Application.LoadLevel(m_SceneName);
            StartDownload_NextScene();
        }
    }

    /// <summary>
    /// Records progress and the done flag; when every request is done, it loads the next level.
    /// </summary>
    private void CB_UpdateDownload_NextScene_Progress(string name, bool isDone, float progress, System.Object data)
    {
        m_CurrentLoadingData.SetSceneProgress(name, progress);
        if (isDone)
        {
            m_CurrentLoadingData.SetSceneDone(name);
        }
        if (m_CurrentLoadingData.IsLoadingFinish())
        {
            Load_NextLevel();
        }
    }

    /// <summary>
    /// Reads m_NextStateName when the message is handled, not when it was sent.
    /// </summary>
    private void ChangeStateHandler(Message m)
    {		
        qn.ChangeState(m_NextStateName);
    }	

    /// <summary>
    /// Both conditions are needed: the downloads may be finished while Application.LoadLevel is
    /// still loading.
    /// </summary>
    private bool CheckIsLoadOver()
    {
        if (!m_CurrentLoadingData.IsLoadingFinish())
            return false;

        if (Application.isLoadingLevel)
            return false;

        return true;
    }

    protected override List<string> getRequireMusics()
    {
		return null;
    }

    private Project2App GetGameApplication()
    {
        return qn as Project2App;
    }
}
