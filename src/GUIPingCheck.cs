/*
 * Checks that the game server still answers. Every 20 s it sends a ping stamped with real time and
 * schedules a warning slide-in at 5 s and a disconnect at 20 s. ServerBack cancels both pending
 * calls and slides the warning back out. Start does nothing while combat is in its opening-battle
 * state.
 */
using UnityEngine;
using DG.Tweening;
public class GUIPingCheck : MonoBehaviour {
	protected static GUIPingCheck _instance;
	public static GUIPingCheck instance
	{
		get { return _instance; }
	}
	
	void Awake()
	{
		_instance = this;
	
	}
    //============================
    public GameObject messageObject;
    public TextMesh messageText;
    /// <summary>
    /// The ping interval equals the disconnect wait, so an unanswered ping's disconnect falls due
    /// just as the next ping is sent.
    /// </summary>
    private const float PING_SERVER_TIME = 20f;
    private const float WAIT_SERVER_BACKTIME1 = 5f;
    private const float WAIT_SERVER_BACKTIME2 = 20f;
    // Use this for initialization
    void Start () {
        if (Project2App.instance.combatManager != null && Project2App.instance.combatManager.GetCombatData() != null && Project2App.instance.combatManager.GetCombatData().state == ENUM_CombatState.ENUM_CombatState_OpenningBattle)
        {
            return;
        }
        messageText.text = GameDataDB.StrID(66);
        InvokeRepeating("PingServer", PING_SERVER_TIME, PING_SERVER_TIME);
	}

    private void PingServer()
    {
        JsonSlot_PingCheck.PingServer(Time.realtimeSinceStartup);
        Invoke("ShowMessage", WAIT_SERVER_BACKTIME1);
        Invoke("DisConnect", WAIT_SERVER_BACKTIME2);
    }

    public void ServerBack()
    {
        // The warning moves to x = -180, its hidden position. ShowMessage moves it to 80.
        DG.Tweening.ShortcutExtensions.DOLocalMoveX(messageObject.transform, -180, 3f, false);
        CancelInvoke("ShowMessage");
        CancelInvoke("DisConnect");
    }
    private void ShowMessage()
    {
        DG.Tweening.ShortcutExtensions.DOLocalMoveX(messageObject.transform, 80, 3f, false);
    }
    private void DisConnect()
    {
        Project2App.instance.serverSevice.DisconnectGameServer();
    }
    public void Stop()
    {
        // Cancels every pending Invoke on this component, including the repeating ping.
        CancelInvoke();
    }
}
