/*
 * Drives a worker agent through going to a building, working, finishing, wandering and idling,
 * chaining the steps with Invoke timers. StartGotoWorking walks to buildings that are connected to
 * a teleport and starts work directly otherwise. ReachDestination then starts work after one
 * second. FinishWorking plays a happy animation and hides the sprite, then either wanders or walks
 * away from the building. Idle and wander alternate, and most steps call CancelInvoke first so
 * only one timer chain is pending.
 */
using Utility;
using UnityEngine;
using System;

/// <summary>
/// 工人小類別
/// </summary>
public class Worker : Agent {
    // Worker 動畫名稱表：
    private string[] m_IdleAnimationNames = new string[] {
        "nHappy",
        "nTalk",
        "nIdle"
    };
    
    // 是否正在前往工作的對象建築物(因為要等待傳送門開啟)
    private bool m_IsGoingToWorking = false;

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="guid">全域編號</param>
    public override void Init(int guid) {
        base.Init(guid);

        // Assigns this worker's inherited working-animation list.
        m_WorkingAnimationNames = new string[]{
            "nWork", "nTalk" };
        // Routes frame events to AnimationEventHandler, which turns "hit" frames into building
        // dust.
        this.GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered += AnimationEventHandler;

    }
    
    /// <summary>
    /// 當物件從物件池被取回來重復使用時，部分數值須重新設定。
    /// </summary>
    public override void Reset() {
        base.Reset();
        // Clears the in-transit flag so a pooled worker does not carry a pending teleport trip
        // into its next use.
        m_IsGoingToWorking = false;
    }

    /// <summary>
    /// 停止當前行為
    /// </summary>
    public override void Stop() {
        base.Stop();
        // Also cancels every pending Invoke on this worker, ending any idle, walk, work or finish
        // timer chain.
        this.CancelInvoke();
    }
    
    /// <summary>
    /// 動畫的事件處理
    /// </summary>
    private void AnimationEventHandler(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNum) {
        tk2dSpriteAnimationFrame frame = clip.GetFrame(frameNum);
 
        switch(frame.eventInfo) {
            // 撞擊
            case "hit":
                // Dust appears only while a building is assigned and the worker is visible.
                if(m_WorkingBuilding != null && m_MeshRenderer.enabled) {
                    m_WorkingBuilding.ShowConstructionDustEffect();
                }
                break;
        }
    }

    /// <summary>
    /// 到達目的地以後的後續行為
    /// </summary>
    public override void ReachDestination() {
        
        // 確認工作目標遺失，則變成待機狀態
        if(m_WorkingBuilding == null) {
            // With nothing to work on, the worker falls back into the idle and wander loop.
            StartIdle();
            return;
        }
        
        this.CancelInvoke();
        // Cancels earlier timers first so none can fire before the parameterless StartWorking runs
        // one second later.
        this.Invoke("StartWorking", 1.0f);
    }
    
    /// <summary>
    /// 前往工作
    /// </summary>
    public void StartGotoWorking(Building building) {
        // 如果不是連接傳送門 則直接前往工作
        if(!building.isConnectTeleport) {
            // Buildings without a teleport skip the walk, and work starts at once.
            StartWorking(building);
            return;
        }

        // 設定工作對象
        m_WorkingBuilding = building;
        
        // 檢查工人的坐落地
        Tile tile = null;
        // With no known tile the walk starts from a random road tile. If none is found, the method
        // returns with m_WorkingBuilding set but no trip started.
        if(m_LocatedTile == null) {
            tile = FindRandomRoadTile();    // 隨機找尋區塊
        } else {
            tile = m_LocatedTile;
        }
        
        // 路徑更改
        if(tile == null || building == null) {
            return;
        }
        
        Stop();
        Goto(tile, building, 0.0f, true);
        // Marks the trip in progress; StartWorking clears it and FinishWorking_Step3 reads it to
        // choose the exit path.
        m_IsGoingToWorking = true;
    }
    
    /// <summary>
    /// 開始工作
    /// </summary>
    public override void StartWorking(Building building) {
        m_IsGoingToWorking = false;
        base.StartWorking(building);
    }
    
    /// <summary>
    /// This overload exists so Invoke, which calls by name without arguments, can start work; it
    /// passes null to StartWorking.
    /// </summary>
    public void StartWorking() {
        StartWorking(null);
    }

    /// <summary>
    /// 工作第一步。
    /// （該函示保留此形式，是為了提供工作流程模組化，方便閱讀。）
    /// </summary>
    protected override void WorkingStep1() {
        base.WorkingStep1();
    }

    /// <summary>
    /// 工作第二步。
    /// （該函示保留此形式，是為了提供工作流程模組化，方便閱讀。）
    /// </summary>
    protected override void WorkingStep2() {
        // 取消先前計時，重新設定新的時間再次動作
        base.WorkingStep2();
        
        this.CancelInvoke();
        // Integer Range(3, 5) gives 3 or 4 seconds before WorkingStep1 runs again, which keeps the
        // step loop going.
        this.Invoke("WorkingStep1", UnityEngine.Random.Range(3, 5));
    }
    
    /// <summary>
    /// 結束當前工作
    /// </summary>
    public void FinishWorking() {
        // Stop cancels pending timers. The worker then shows nHappy facing south-east for 3
        // seconds, step two hides it, and step three runs one second later.
        Stop();
        PlayAnimation("nHappy", eDirection.DIR_SE);
        this.Invoke("FinishWorking_Step2", 3);
    }

    /// <summary>
    /// 結束當前工作（步驟二）
    /// </summary>
    public void FinishWorking_Step2() {
        m_MeshRenderer.enabled = false;
        this.Invoke("FinishWorking_Step3", 1);
    }
    
    /// <summary>
    /// 結束當前工作（步驟三）
    /// </summary>
    public void FinishWorking_Step3() {
        // 則回到原先的區塊
        if(!m_WorkingBuilding.isConnectTeleport || m_IsGoingToWorking) {
            // Without a teleport, or while the worker is still on its way, it resumes wandering
            // from where it stands.
            StartTakeWalk();
        } 
        // 有連接到傳送門
        else {
            Tile tileDest = FindRandomRoadTile();
            // With a teleport, the worker walks from the building out to a random road tile.
            Goto(m_WorkingBuilding, tileDest, 0.0f, false);
        }
        // Cleared last because the condition and the Goto above still read it.
        m_WorkingBuilding = null;
    }
    
    /// <summary>
    /// 閒晃
    /// </summary>
    public void StartTakeWalk() {
    	
       	// The worker stays hidden in deploy mode. Otherwise it becomes visible again after
       	// FinishWorking_Step2 hid it.
       	if(!Project2App.instance.mapManager.IsDeployMode()){
	 	m_MeshRenderer.enabled = true;
      }
	
        Tile tileSrc = null;
        Tile tileDest = null;
        
        if(m_LocatedTile == null) {
            tileSrc = FindRandomRoadTile();
        } else {
            tileSrc = m_LocatedTile;
        }
        tileDest = FindRandomRoadTile();     // 隨機找尋區塊

        if(tileSrc == null || tileDest == null) {
            return;
        }

        // When both tiles are the same there is no walk; the worker idles instead, and idling
        // schedules another walk.
        if(tileSrc != tileDest) {
            Goto(tileSrc, tileDest, 0.0f, false);
        } else {
            StartIdle();
        }
    }
    
    /// <summary>
    /// 待機
    /// </summary>
    public void StartIdle() {
    	
        if(!Project2App.instance.mapManager.IsDeployMode()){
	    	m_MeshRenderer.enabled = true;
     	 }
		
        // With fewer than two path nodes there is no last step to face, so the worker faces
        // south-west. Otherwise it faces the direction stored on the second-to-last node.
        if(m_PathNodes.Count < 2) {
            PlayAnimation(m_IdleAnimationNames[UnityEngine.Random.Range(0, 3)], eDirection.DIR_SW);
        } else {
            PlayAnimation(m_IdleAnimationNames[UnityEngine.Random.Range(0, 3)], m_PathNodes[m_PathNodes.Count-2].dir);
        }
        
        this.CancelInvoke();
        // Integer Range(5, 15) idles for 5 to 14 seconds before the next walk.
        this.Invoke("StartTakeWalk", UnityEngine.Random.Range(5, 15));
    }
}
