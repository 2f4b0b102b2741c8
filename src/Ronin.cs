/*
 * Runs a wandering ronin agent with a clickable hire icon, alternating random road walks and idles
 * until it is hired or dismissed. Clicking the icon shows an introduction dialogue the first time,
 * and the guest mercenary panel after that. SetHire sends the ronin to building 0 and SetGiveUp
 * sends it to the teleport. In both cases ReachDestination sees the BeHired or Exiting state and
 * asks the agent manager to destroy the ronin.
 */
using System;
using UnityEngine;

public class Ronin : Agent {
    private ENUM_RoninState m_State;

    private float m_InitTime;

    private GameObject m_HireIcon;
    private BoxCollider m_HireIconCollider;

    public ENUM_RoninState State {
        get {
            return m_State;
        }
    }

    public GameObject HireIcon {
        get {
            return m_HireIcon;
        }
    }

    public BoxCollider HireIconCollider {
        get {
            return m_HireIconCollider;
        }
    }

    public void Init(bool onMap) {
        base.Init(0);
        GameObject HireIconPrefab = Resources.Load("Prefabs/Agent/HireIcon") as GameObject;
        m_HireIcon = GameObject.Instantiate(HireIconPrefab) as GameObject;
        m_HireIcon.transform.parent = transform.Find("AP_HireIcon");
        m_HireIcon.transform.localPosition = new Vector3(0, 0, 0);
        m_HireIcon.SetActive(true);
        m_HireIcon.GetComponent<tk2dUIItem>().OnClickUIItem += OnClickHireIcon;
        m_HireIconCollider = m_HireIcon.GetComponent<BoxCollider>();

        // Set before any movement starts, because ReachDestination reads the state on arrival.
        m_State = ENUM_RoninState.ENUM_RoninState_None;
        
        if(onMap) {
            StartTakeWalk();
        }else{
            Enter();
        }

        m_InitTime = Time.time;
    }

    //也很像取代StartWalk()，進入遊戲
    private void Enter() {
        m_MeshRenderer.enabled = true;

        Tile tile = FindRandomRoadTile();
        Goto(m_MapManager.Teleport, tile, 0, false);
    }

    public void Exit() {
        m_State = ENUM_RoninState.ENUM_RoninState_Exiting;
        
        // Cancels the pending StartTakeWalk and stops iTween motion so the idle loop cannot
        // restart a walk.
        CancelInvoke();
        iTween.Stop(gameObject);
        
        Goto(m_MapManager.Teleport, 0, false);
    }

    private void HireToCastle() {
        m_State = ENUM_RoninState.ENUM_RoninState_BeHired;
        
        CancelInvoke();
        iTween.Stop(gameObject);
        
        Goto(m_MapManager.FindBuilding(0), 0, true);

    }

    public override void ReachDestination() {
        switch(m_State) {
            case ENUM_RoninState.ENUM_RoninState_None:
                StartIdle();
                break;
            case ENUM_RoninState.ENUM_RoninState_BeHired:
            case ENUM_RoninState.ENUM_RoninState_Exiting:
                // BeHired and Exiting share one path: arriving at the castle or at the teleport
                // removes the ronin.
                m_AgentManager.DestroyRonin();
                break;
        }
    }

    public void StartTakeWalk() {
        m_MeshRenderer.enabled = true;

        Tile anchorTile = null;
        // Starts from the current tile, or from a random road tile if there is none; a failed
        // lookup ends the walk-idle loop without scheduling anything.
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
            StartIdle();
        }
    }

    public void StartIdle() {
        m_MeshRenderer.enabled = true;

        if(m_PathNodes.Count < 2) {
            PlayAnimation("nIdle", eDirection.DIR_SW);
        }else{
            PlayAnimation("nIdle", m_PathNodes[m_PathNodes.Count - 2].dir);
        } //朝上一路線的方向

        CancelInvoke();

        // Integer Range(5, 15) waits 5 to 14 seconds before the next walk.
        Invoke("StartTakeWalk", UnityEngine.Random.Range(5, 15));
    }

    public void OnClickHireIcon(tk2dUIItem clickedUIItem) {
        // The flag is saved before the dialogue appears; if no VisitorEmploy record is found, this
        // first click shows nothing and later clicks go straight to the panel.
        if(Project2App.GetGameSystemData().IsRoninIntroduced == false) {
            Project2App.GetGameSystemData().IsRoninIntroduced = true;
            Project2App.instance.m_GameDataManager.SaveData();
            
            S_VisitorEmploy_Tmp tmp = GameDataDB.VisitorEmployDB.GetData(Project2App.instance.roleSystem.GetRoleData().baseRoleData.visitorEmployTmpID);
            if(tmp != null) {
                Singleton<GUIDialogue>.instance.ShowDialogue(tmp.DialogueID, -1);
                // Chains ShowGuestMercenary as the dialogue's callback.
                Singleton<GUIDialogue>.instance.SetCallBack(ShowGuestMercenary);
            }
            
        }else{
            ShowGuestMercenary();
        }
    }
    
    public void ShowGuestMercenary() {
        // Opens nothing when there is no visitor data.
        if(Project2App.instance.roleSystem.GetRoleData().tempRoleData.visitorData != null) {
            Singleton<GUIGuestMercenary>.instance.SetData(Project2App.instance.roleSystem.GetRoleData().tempRoleData.visitorData);         
            Singleton<GUIGuestMercenary>.instance.OpenEX();
        }
    }
    
    public void SetHire() {
        // The icon is hidden before leaving, so it cannot be clicked again while the ronin walks
        // away.
        m_HireIcon.SetActive(false);

        HireToCastle();
    }
    
    public void SetGiveUp() {
        m_HireIcon.SetActive(false);

        Exit();
    }
}
