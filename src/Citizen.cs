/*
 * Drives a worker agent that claims a building through its CitizenWorkingFlag, alternates between
 * two working steps, and now and then walks into the building and disappears. Init sizes an
 * attack-range collider from the citizen's attributes. StartWorking either claims a free building
 * or, if the building is taken, polls CheckReWork every 2 seconds until its flag clears. All
 * timing runs on Invoke, so Stop and each step cancel pending calls before scheduling the next
 * one.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class Citizen : Agent {
    public GameObject attackRangeCollider{get; private set;}

    public Building workingBuilding {get; private set;}

    private int workTime;
    private int offWorkTime;

    public override void Init(int guid) {
        base.Init(guid);

        m_WorkingAnimationNames = new string[]{"nWork"};
        
        // Normal mode reads the player's own citizen data; any other mode reads the visited host's
        // data, and both are indexed by guid.
        S_TempCitizenData tempCitizenData = null;
        if(Project2App.instance.mapManager.GameMode == ENUM_MapManagerMode.Normal) {
            tempCitizenData = Project2App.instance.roleSystem.GetRoleData().tempCitizenData[guid];
        }else{
            tempCitizenData = Project2App.instance.m_VisitSystem.HostRoleData.tempCitizenData[guid];
        }

        Transform APFeet = transform.Find("AP_Feet");
        if(APFeet == null) {
            Debug.Log("找不到腳下連結點: " + gameObject.name);
        }

        GameObject AttackRangeColliderPrefab = Resources.Load("Prefabs/Agent/AttackRangeCollider") as GameObject;
        attackRangeCollider = GameObject.Instantiate(AttackRangeColliderPrefab) as GameObject;
        attackRangeCollider.name = "AttackRangeCollider";
        attackRangeCollider.transform.parent = APFeet;
        attackRangeCollider.transform.localPosition = new Vector3(0, 0, 0);
        // The scale is attackRange / 8 on X and Y, so an attackRange of 16 gives a 2x collider; it
        // starts inactive.
        attackRangeCollider.transform.localScale = new Vector3((float)tempCitizenData.citizenAttr.final.attackRange / 8f, (float)tempCitizenData.citizenAttr.final.attackRange / 8f, 1);
        attackRangeCollider.SetActive(false);
    }

    public override void Reset() {
        base.Reset();
    }

    public override void Stop() {
        base.Stop();

        // Cancels pending WorkingStep1, WorkingToBuilding and CheckReWork calls so a stopped
        // citizen does not resume.
        base.CancelInvoke();
    }

    //到達目標點後處理
    public override void ReachDestination() {
            
    }
    
    //開始工作，重置狀態與動畫
    public override void StartWorking(Building building) {
        // && binds tighter than ||, so this runs when the given building is free, or when building
        // is null and the remembered m_WorkingBuilding is free, which is how CheckReWork calls it.
        if(building != null && building.CitizenWorkingFlag == false || m_WorkingBuilding != null && m_WorkingBuilding.CitizenWorkingFlag == false) {
            base.StartWorking(building);

            m_WorkingBuilding.CitizenWorkingFlag = true;
        }else if(m_WorkingBuilding != building){
            m_WorkingBuilding = building;

            CancelInvoke();
            InvokeRepeating("CheckReWork", 5f, 2f);
        }
    }

    protected override void WorkingStep1() {
        base.WorkingStep1();
    }

    protected override void WorkingStep2() {
        base.WorkingStep2();

        // Integer Range(0, 3) yields 0, 1 or 2, so one time in three the citizen walks into the
        // building; the delay is 3 or 4 seconds.
        int random = UnityEngine.Random.Range(0, 3);

        if(random == 0) {
            CancelInvoke();
            Invoke("WorkingToBuilding", UnityEngine.Random.Range(3, 5));
        }else{
            CancelInvoke();
            Invoke("WorkingStep1", UnityEngine.Random.Range(3, 5));
        }
    }

    private void WorkingToBuilding() {
        transform.DOMove(new Vector3(m_WorkingPaths[0].x, m_WorkingPaths[0].y-55, m_WorkingPaths[0].z), WALK_SPEED, false).SetSpeedBased().SetEase(Ease.Linear).OnComplete(OnWorkingToBuildingDone);
        // The walk direction uses the current node index before it is reset to 0.
        PlayAnimation("nWalk", CalcuDirection(m_WorkingPathsNodeList[m_WorkingPathNodeIdex]));
        m_WorkingPathNodeIdex = 0;

        Invoke("Hide", 0.1f);
    }

    private void OnWorkingToBuildingDone() {
        m_WorkingBuilding.CitizenWorkingFlag = false;
        m_WorkingPaths = null;
        m_WorkingPathNodeIdex = 0;

        // The flag was just cleared, so the first CheckReWork after 5 seconds restarts work unless
        // another citizen has claimed the building in the meantime.
        m_MeshRenderer.enabled = false;

        InvokeRepeating("CheckReWork", 5f, 2f);
    }

    private void CheckReWork() {
        if(m_WorkingBuilding.CitizenWorkingFlag == false)
        {
            CancelInvoke();
            StartWorking(null);
        }
    }

    //食糧不足，遣散
    public void BeDismiss() {
        Stop();

        // A non-null path means this citizen currently holds the building's flag, so the flag is
        // released for others.
        if(m_WorkingPaths != null) {
            m_WorkingBuilding.CitizenWorkingFlag = false;
        }

        m_WorkingBuilding = null;
        m_WorkingPaths = null;

        m_MeshRenderer.enabled = false;
    }
}
