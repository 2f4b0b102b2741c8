/*
 * Temporary role state: game state, worker count, the current PVE and event choices, account and
 * bind strings, and a visitor citizen.
 */
using UnityEngine;

public class S_TempRoleData{
    public ENUM_RoleGameState gameState;  //記錄現在Role的狀態，NOTE可以記錄，不能使用
    public int leftWorkerCount;  //玩家還能派幾個工人
    public int pveTmpID;         //NOTE可以記錄，不能使用
    public int pveHardLv;
    public int eventPos;    // 進入Event時設定，離開Event時需重置index
    public int eventHardLv;
    public string retrievedAccountName;
    public string bindID;    //手機驗證碼
    public int gachaNewbieFreeProgress;
    public S_CitizenData visitorData = new S_CitizenData();

    /// <summary>
    /// Starts the PVE template and hard level at -1; the other ints start at 0.
    /// </summary>
    public S_TempRoleData(){
        this.pveTmpID = -1;
        this.pveHardLv = -1;
    }
}
