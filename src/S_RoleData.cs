/*
 * In-memory record of one role. It combines account data, the profile record, sub-records for
 * barracks, achievements, PVE, events and bonuses, and int-keyed dictionaries of roads, buildings,
 * citizens, history, quests, items, mail, friends, traps and temporary data. Every reference
 * member is created with the instance, so a new role has empty dictionaries and lists rather than
 * null ones. The constructor also sets all five offline-finished-building slots to -1.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class S_RoleData{
    public int gameObjID;                 //遊戲gameObj的address
    public int roleDBID;                  //資料庫中的 primary key
    /// <summary>
    /// Struct field: copying it into a local gives a separate value, so changes must be written
    /// back here. Its strings stay null until its init is called.
    /// </summary>
    public S_AccountData accountData;     //包含accountDBID
    public S_BaseRoleData baseRoleData = new S_BaseRoleData();      //角色資料
    public S_BarrackData barrackData = new S_BarrackData();         //軍營資料
    public S_Achievement achievement = new S_Achievement();  //成就資料
    public S_PveData pveData = new S_PveData();
    public S_EventData eventData = new S_EventData();              //event混醋資料
    public S_LoginBonusData loginBonusData = new S_LoginBonusData(); //登入獎勵資料
    public S_SlotBonusData slotBonusData = new S_SlotBonusData();    //幸運洗牌資料
    /// <summary>
    /// Each dictionary maps an index to one record. Assigning through the indexer replaces an
    /// existing key, while Add with a duplicate key throws.
    /// </summary>
    public Dictionary<int, S_RoadData> roadData = new Dictionary<int, S_RoadData>();        //道路資料::KEY:roadIndex
    public Dictionary<int, S_BuildingData> buildingData = new Dictionary<int, S_BuildingData>();        //建築資料::KEY:buildingIndex
    public Dictionary<int, S_DecoData> decoData = new Dictionary<int, S_DecoData>();   //佈置物資料::KEY:decoIndex
    public Dictionary<int, S_CitizenData> citizenData = new Dictionary<int, S_CitizenData>();        //市民資料::KEY:citizenIndex
    public Dictionary<int, S_CombatHistory> combatHistoryDef = new Dictionary<int, S_CombatHistory>();    //戰鬥記錄資料::KEY:combatIndex
    public Dictionary<int, S_QuestData> questData = new Dictionary<int, S_QuestData>();                //任務資料::KEY:questIndex
    /// <summary>
    /// Keys are expected from 1 to 64, not from 0.
    /// </summary>
    public Dictionary<int, S_ItemData> itemData = new Dictionary<int, S_ItemData>();               //道具資料::KEY:順序(1~64)
    public Dictionary<int, S_PveLevelData> pveLevelData = new Dictionary<int,S_PveLevelData>();

    public Dictionary<int, S_GodPower> godPower = new Dictionary<int, S_GodPower>();                   //能力值建築物生產資料

    public Dictionary<int, S_PvpRivalData> pvpRivalData = new Dictionary<int,S_PvpRivalData>();       //PVP Rival List data

    public Dictionary<int, S_PKDefCitizen> pkDefCitizen = new Dictionary<int,S_PKDefCitizen>();       //PK 防禦Citizen Array 

    public Dictionary<int, S_MercenaryIn> mercenaryIn = new Dictionary<int,S_MercenaryIn>();          //租入神獸種族
    public Dictionary<int, S_MailData> mailData = new Dictionary<int,S_MailData>();  //Mail資料
    public Dictionary<int, S_FriendData> friendData = new Dictionary<int, S_FriendData>(); 
    public Dictionary<int, S_TrapData> trapData = new Dictionary<int,S_TrapData>();                    //Trap資料
    public Dictionary<int, S_TempBuildingData> tempBuildingData = new Dictionary<int,S_TempBuildingData>(); //這個角色的，暫存建築物資訊。
    public Dictionary<int, S_TempCitizenData> tempCitizenData = new Dictionary<int,S_TempCitizenData>();    //暫存住民資訊(DB上門訪客為-1是唯一的例外)

    public S_TempRoleData tempRoleData = new S_TempRoleData();

    /// <summary>
    /// A growing list rather than a keyed dictionary, created empty.
    /// </summary>
    public List<S_ItemMallBuyHistory> itemMallBuyHistory = new List<S_ItemMallBuyHistory>();

    public int[] offlineFinishBuildings = new int[5];

    public S_RoleData()
    {
        // Starts each of the five slots at -1 instead of the array default of 0.
        for (int i = 0; i < 5; i++)
        {
            this.offlineFinishBuildings[i] = -1;
        }
    }
}
