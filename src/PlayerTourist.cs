/*
 * Runs a visiting player's avatar that wanders between random road tiles with a name-and-photo
 * panel above its head, and leaves after a limited time. Init builds the panel, schedules Exit
 * after EXIST_TIME seconds, and either starts walking where it stands or enters through the map's
 * teleport. ReachDestination branches on m_State: walking and responding tourists go idle, waiting
 * 5 seconds before the next walk, while an exiting tourist is destroyed. Clicking the panel shows
 * a visit button, and clicking that button requests a visit to this player's openID.
 */
using UnityEngine;

public class PlayerTourist : Agent {
    /// <summary>
    /// Lifetime in seconds, passed directly to Invoke.
    /// </summary>
    public const int EXIST_TIME = 300;

    private ENUM_PlayerTouristState m_State;

    private string m_OpenID;
    private string m_PlayerName;

    private GameObject m_PlayerTouristInfoPanel;
    private TextMesh m_PlayerTouristNameText;
    private UserHeadPicture m_PlayerTouristPhoto;
    private BoxCollider m_PlayerTouristPhotoCollider;
    public tk2dUIItem m_PlayerTouristVisitButton;
    private BoxCollider m_PlayerTouristVisitButtonCollider;

    private float m_InitTime;

    public ENUM_PlayerTouristState State {
        get {
            return m_State;
        }
    }

    public string OpenID {
        get {
            return m_OpenID;
        }
    }

    public string PlayerName {
        get {
            return m_PlayerName;
        }
    }

    public BoxCollider PlayerTouristPhotoCollider {
        get {
            return m_PlayerTouristPhotoCollider;
        }
    }

    public BoxCollider PlayerTouristVisitButtonCollider {
        get {
            return m_PlayerTouristVisitButtonCollider;
        }
    }

    public void Init(int guid, bool onMap, string openID) {
        base.Init(guid);

        m_OpenID = openID;

        // PlayerTouristOpenIDs and PlayerTouristNames are parallel lists; with no match,
        // m_PlayerName stays null.
        for(int i=0;i<Project2App.instance.m_GameDataManager.m_GameSystemData.PlayerTouristOpenIDs.Count;i++) {
            if(Project2App.instance.m_GameDataManager.m_GameSystemData.PlayerTouristOpenIDs[i] == openID) {
                m_PlayerName = Project2App.instance.m_GameDataManager.m_GameSystemData.PlayerTouristNames[i];
                break;
            }
        }

        //名稱、頭貼板。
        GameObject PlayerTouristInfoPanelPrefab = Resources.Load("Prefabs/Agent/PlayerTouristInfoPanel") as GameObject;
        m_PlayerTouristInfoPanel = GameObject.Instantiate(PlayerTouristInfoPanelPrefab) as GameObject;
        m_PlayerTouristInfoPanel.transform.parent = transform.Find("AP_HeadUp");
        m_PlayerTouristInfoPanel.transform.localPosition = new Vector3(0, 0, -50);
        m_PlayerTouristInfoPanel.SetActive(true);
        m_PlayerTouristInfoPanel.GetComponent<tk2dUIItem>().OnClickUIItem += OnClickPlayerTourist;
        m_PlayerTouristPhotoCollider = m_PlayerTouristInfoPanel.GetComponent<BoxCollider>();
        m_PlayerTouristNameText = m_PlayerTouristInfoPanel.transform.Find("PlayerTouristNameText").GetComponent<TextMesh>();
        m_PlayerTouristNameText.text = m_PlayerName;
        m_PlayerTouristNameText.GetComponent<MitOutlineText>().UpdateFont();
        m_PlayerTouristPhoto = m_PlayerTouristInfoPanel.transform.Find("PlayerTouristPhoto/UserHeadPicture").GetComponent<UserHeadPicture>();
        m_PlayerTouristPhoto.SetFacebookID(Mit2DUtility.GetRealOpenID(m_OpenID));

        m_PlayerTouristVisitButton = m_PlayerTouristInfoPanel.transform.Find("PlayerTouristVisitButtonBackground/PlayerTouristVisitButton").GetComponent<tk2dUIItem>();
        // The visit button starts hidden; clicking the panel reveals it.
        m_PlayerTouristVisitButton.transform.parent.gameObject.SetActive(false);
        m_PlayerTouristVisitButton.OnClickUIItem += OnClickPlayerTouristVisitButton;
        m_PlayerTouristVisitButtonCollider = m_PlayerTouristVisitButton.GetComponent<BoxCollider>();

        m_State = ENUM_PlayerTouristState.ENUM_PlayerTouristState_None;
        
        m_InitTime = Time.time;

        // StartIdle cancels this call along with the other invokes and then reschedules it, so
        // both places enforce the lifetime.
        Invoke("Exit", PlayerTourist.EXIST_TIME);

        if(onMap) {
            StartTakeWalk();
        }else{
            Enter();
        }
    }

    public override void Hide() {
        m_PlayerTouristInfoPanel.SetActive(false);

        base.Hide();
    }
    public override void Show() {
        m_PlayerTouristInfoPanel.SetActive(true);

        base.Show();
    }

    //也很像取代StartWalk()，進入遊戲
    private void Enter() {
        m_MeshRenderer.enabled = true;

        Tile tile = FindRandomRoadTile();
        // Appears at the teleport point and walks to a random road tile.
        Goto(m_MapManager.Teleport, tile, 0, false);
    }

    public void Exit() {
        m_State = ENUM_PlayerTouristState.ENUM_PlayerTouristState_Exiting;
        
        // Stops pending walks, idles and the lifetime timer, as well as any iTween motion, before
        // heading to the teleport; arriving in the Exiting state destroys the tourist.
        CancelInvoke();
        iTween.Stop(gameObject);
        
        Goto(m_MapManager.Teleport, 0, false);
    }

    public override void ReachDestination() {
        switch(m_State) {
            case ENUM_PlayerTouristState.ENUM_PlayerTouristState_None:
                StartIdle();
                break;
            case ENUM_PlayerTouristState.ENUM_PlayerTouristState_Responing:
                StartIdle();
                break;
            case ENUM_PlayerTouristState.ENUM_PlayerTouristState_Exiting:
                m_AgentManager.DestroyPlayerTourist(m_GUID);
                break;
        }
    }

    public void StartTakeWalk() {
        // Going back to walking hides the visit button again and leaves the Responing state.
        m_PlayerTouristVisitButton.transform.parent.gameObject.SetActive(false);
        m_State = ENUM_PlayerTouristState.ENUM_PlayerTouristState_None;

        m_MeshRenderer.enabled = true;

        Tile anchorTile = null;
        // Walks from the current tile, or from a random road tile if there is none; if either
        // lookup fails, it neither moves nor schedules anything.
        if(m_LocatedTile == null) {
            anchorTile = FindRandomRoadTile();
        }else{
            anchorTile = m_LocatedTile;
        }
        Tile tile = FindRandomRoadTile();

        if(anchorTile == null || tile == null){
            return;
        }

        if(anchorTile != tile) {
            Goto(anchorTile, tile, 0, false);
        }else{
            // Start and target are the same tile, so it idles instead of taking a zero-length
            // walk.
            StartIdle();
        }
    }

    public void StartIdle() {
        m_MeshRenderer.enabled = true;

        // Faces the direction of the second-to-last path node, which is the last step walked; with
        // fewer than two nodes it faces south-west.
        if(m_PathNodes.Count < 2) {
            PlayAnimation("nIdle", eDirection.DIR_SW);
        }else{
            PlayAnimation("nIdle", m_PathNodes[m_PathNodes.Count - 2].dir);
        } //朝上一路線的方向

        CancelInvoke();

        Invoke("StartTakeWalk", 5);

        // CancelInvoke above dropped the pending Exit, so it is rescheduled here, and each idle
        // adds 5 seconds to the lifetime. Example: Init at 100 and idle at 160 give m_InitTime 105
        // and a delay of 300 - (160 - 105) = 245, so the exit happens at 405.
        m_InitTime += 5;
        Invoke("Exit", PlayerTourist.EXIST_TIME - (Time.time - m_InitTime));
    }

    public void OnClickPlayerTourist(tk2dUIItem clickedUIItem) {
        // Acts only while the button is hidden: it sets m_ForceReachDestination and the Responing
        // state, which ReachDestination turns into idling with the button shown.
        if(m_PlayerTouristVisitButton.transform.parent.gameObject.activeInHierarchy == false) {
            m_ForceReachDestination = true;
            m_State = ENUM_PlayerTouristState.ENUM_PlayerTouristState_Responing;
            m_PlayerTouristVisitButton.transform.parent.gameObject.SetActive(true);
        }
    }

    public void OnClickPlayerTouristVisitButton(tk2dUIItem clickedUIItem) {
        JsonSlot_Farm.VisitSomeone(-1, m_OpenID);
    }
}
